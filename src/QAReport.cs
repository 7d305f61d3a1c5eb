namespace BraraVel
{
    using System;
    
    /// <summary>
    /// A QA check made by a user on a work of a project.
    /// </summary>
    public partial class QAReport
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public int QASubjectID { get; set; }
        public int WorkID { get; set; }
        public int UserID { get; set; }
        public System.DateTime Date { get; set; }
    
        public virtual Project Project { get; set; }
        public virtual Work Work { get; set; }
        public virtual QASubject QASubject { get; set; }
        public virtual User User { get; set; }
    }
}
