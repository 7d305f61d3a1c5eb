namespace BraraVel
{
    using System;
    
    /// <summary>
    /// A checklist item of a QA subject; SubjectID is the QASubject's ID.
    /// </summary>
    public partial class QAReportItemType
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int SubjectID { get; set; }
    }
}
