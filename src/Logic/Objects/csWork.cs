/*
 * A plain carrier of one work's data, with settable properties and no logic; the ids and their
 * matching names are filled in separately, so nothing here keeps them in step.
 */
using System;

namespace BraraVel.Logic.Objects
{
    /// <summary>
    /// A work with its project, folder and discipline names. EstimatedDays is in the database's
    /// unit (days); EstimatedHours and CurrentTotalHours are hours.
    /// </summary>
    class csWork
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public int FolderID { get; set; }
        public int DisciplineID { get; set; }
        public string ProjectName { get; set; }
        public string FolderName { get; set; }
        public string DisciplineName { get; set; }
        public string DrawingNo { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string JDOC { get; set; }
        public string WBS { get; set; }
        public string Sheet { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        /// <summary>
        /// Nothing here converts between EstimatedDays and EstimatedHours, so setting one leaves
        /// the other unchanged.
        /// </summary>
        public double EstimatedDays { get; set; }
        public double EstimatedHours { get; set; }
        public double CurrentTotalHours { get; set; }
        public bool IsCompleted { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Nullable, so a work can exist without a resource id.
        /// </summary>
        public int? ResourceId { get; set; }
        /// <summary>
        /// Nullable, so it holds three states: true, false or not set.
        /// </summary>
        public bool? IsStarted { get; set; }
        public string ActivationId { get; set; }
    }
}
