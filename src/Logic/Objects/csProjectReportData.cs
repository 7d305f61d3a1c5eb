using System;
using System.Collections.Generic;

namespace BraraVel.Logic.Objects
{
    /// <summary>
    /// A project report: the project, the period and the rows of each work, keyed by work name.
    /// </summary>
    class csProjectReportData
    {
        public string projectName { get; set; }
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public Dictionary<string, List<csWorkReportItem>> WorkEmployeePairs { get; set; }
    }
}
