using System;
using System.Collections.Generic;

namespace BraraVel.Logic.Objects
{
    /// <summary>
    /// A person report: the period and each person's rows, keyed by person name.
    /// </summary>
    class csPersonReportData
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public Dictionary<string, List<csWorkReportItem>> Pairs { get; set; }
    }
}
