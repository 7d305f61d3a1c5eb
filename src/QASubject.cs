namespace BraraVel
{
    using System;
    
    /// <summary>
    /// A QA checklist subject of a company.
    /// </summary>
    public partial class QASubject
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int CompanyID { get; set; }
    }
}
