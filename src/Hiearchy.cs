namespace BraraVel
{
    using System;
    
    /// <summary>
    /// A master and child pair of users; User is the master, User1 the child.
    /// </summary>
    public partial class Hiearchy
    {
        public int ID { get; set; }
        public int MasterUserID { get; set; }
        public int ChildUserID { get; set; }
    
        public virtual User User { get; set; }
        public virtual User User1 { get; set; }
    }
}
