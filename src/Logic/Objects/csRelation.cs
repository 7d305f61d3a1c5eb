namespace BraraVel.Logic.Objects
{
    /// <summary>
    /// A master and child pair of users with the child's name and role.
    /// </summary>
    class csRelation
    {
        public int HierarchyID { get; set; }
        public int ChildID { get; set; }
        public int MasterID { get; set; }
        public string ChildName { get; set; }
        public string ChildStatus { get; set; }
    }
}
