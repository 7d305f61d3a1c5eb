/*
 * Entity for one work item in a project: name, type, durations, drawing references, dates and
 * completion flags, with foreign keys to project, folder, discipline, resource and the adding
 * user. Child assignments, QA reports, WorkAfford entries and WorkDetail rows hang off its four
 * collections.
 */
namespace BraraVel
{
    using System;
    using System.Collections.Generic;
    
    public partial class Work
    {
        /// <summary>
        /// Starting each collection as an empty HashSet lets callers add children to a new Work
        /// before it is saved, without null checks.
        /// </summary>
        public Work()
        {
            this.Assignment = new HashSet<Assignment>();
            this.QAReport = new HashSet<QAReport>();
            this.WorkAfford = new HashSet<WorkAfford>();
            this.WorkDetail = new HashSet<WorkDetail>();
        }
    
        public string Name { get; set; }
        public double EstimatedDuration { get; set; }
        public bool Completed { get; set; }
        public string Type { get; set; }
        public int ProjectID { get; set; }
        public int AddedByID { get; set; }
        public int ID { get; set; }
        public string JDOC { get; set; }
        public string WBS { get; set; }
        public string Sheet { get; set; }
        public int FolderID { get; set; }
        public int DisciplineID { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string DrawingNo { get; set; }
        public Nullable<System.DateTime> StartDate { get; set; }
        public Nullable<System.DateTime> EndDate { get; set; }
        /// <summary>
        /// Nullable, unlike EstimatedDuration, so it stays null until a value is set.
        /// </summary>
        public Nullable<double> EstimatedDurationFromActual { get; set; }
        public Nullable<int> ResourceID { get; set; }
        public Nullable<bool> IsStarted { get; set; }
        public string ActivationID { get; set; }
    
        /// <summary>
        /// Virtual so EF proxies can lazy-load them.
        /// </summary>
        public virtual ICollection<Assignment> Assignment { get; set; }
        public virtual Discipline Discipline { get; set; }
        public virtual Folder Folder { get; set; }
        public virtual Project Project { get; set; }
        public virtual ICollection<QAReport> QAReport { get; set; }
        public virtual Resource Resource { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<WorkAfford> WorkAfford { get; set; }
        public virtual ICollection<WorkDetail> WorkDetail { get; set; }
    }
}
