/*
 * Property bag for one work item shown in a grid, holding its id and descriptive text, estimated
 * and actual figures, a completion flag and optional values that may stay unset.
 */
using System;

namespace BraraVel.Logic.Dto
{
    class WorkGridDto
    {

        public int WorkId { get; set; }

        public string Name { get; set; }
        public string Phase { get; set; }
        public string Discipline { get; set; }
        public string DrawingNo { get; set; }
        public double Estimated { get; set; }
        public double Actual { get; set; }
        public bool Completed { get; set; }
        public DateTime? StartDate{ get; set; }
        public DateTime? EndDate { get; set; }

        public double? EstFromActual { get; set; }
    }
}
