namespace BraraVel
{
    using System;
    
    /// <summary>
    /// A meeting held on a project.
    /// </summary>
    public partial class Meeting
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public System.DateTime Date { get; set; }
        public int ProjectID { get; set; }
        public string Note { get; set; }
    
        public virtual Project Project { get; set; }
    }
}
