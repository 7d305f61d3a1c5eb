namespace BraraVel
{
    using System;
    
    /// <summary>
    /// A person of a company who logs in; Status is the role (Administrator, DesignManager, TeamLeader,
    /// Specialist, PME, Engineer).
    /// </summary>
    public partial class User
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public int CompanyID { get; set; }
    }
}
