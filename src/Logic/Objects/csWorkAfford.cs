/*
 * A plain carrier of one time entry, with settable properties and no logic, that puts the entry's
 * ids beside names for display.
 */
using System;

namespace BraraVel.Logic.Objects
{
    /// <summary>
    /// A time entry with the names of its project, person, folder, work and discipline.
    /// </summary>
    class csWorkAfford
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public int WorkID { get; set; }
        public int PersonID { get; set; }
        public string ProjectName { get; set; }
        public string PersonName { get; set; }
        public string FolderName { get; set; }
        public string WorkName { get; set; }
        public string DisciplineName { get; set; }
        public string DrawingNumber { get; set; }
        public string ActivationId { get; set; }
        public string Details { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// A double, so fractional entries such as 1.5 hours are kept.
        /// </summary>
        public double Hours { get; set; }
        /// <summary>
        /// Not nullable, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime Date { get; set; }
        public bool isRevision { get; set; }
    }
}
