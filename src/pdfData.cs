/*
 * Carries the values for one transmittal PDF: code, formatted date, drawing numbers mapped to
 * descriptions, user and project.
 */
using System.Collections.Generic;

namespace BraraVel {
    internal class pdfData {
        internal string transmittalCode;
        internal string dateWithMonthName;
        internal Dictionary<string, string> dwgNoAndDescs;
        internal string user;
        internal int projectId;
        internal int userId;
    }
}
