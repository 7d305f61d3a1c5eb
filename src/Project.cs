namespace BraraVel
{
    using System;
    
    /// <summary>
    /// A yacht project of a company; IsComplete marks a finished project.
    /// </summary>
    public partial class Project
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int CompanyID { get; set; }
        public bool IsComplete { get; set; }
    }
}
