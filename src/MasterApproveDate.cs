namespace BraraVel
{
    using System;
    
    /// <summary>
    /// The most recent approval date of a master user, one row per master.
    /// </summary>
    public partial class MasterApproveDate
    {
        public int ID { get; set; }
        public int MasterUserID { get; set; }
        public System.DateTime MostRecentApproveDate { get; set; }
    }
}
