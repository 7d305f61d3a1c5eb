namespace BraraVel
{
    using System;
    
    /// <summary>
    /// A transmittal letter sent for a project.
    /// </summary>
    public partial class Transmittal
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string RefCode { get; set; }
        public System.DateTime Date { get; set; }
        public int UserID { get; set; }
    }
}
