namespace BraraVel
{
    using System;
    
    /// <summary>
    /// Links a scheduler project (SchedulerID) to an analytics yacht (WeightID).
    /// </summary>
    public partial class ProjectLink
    {
        public int ID { get; set; }
        public Nullable<int> SchedulerID { get; set; }
        public Nullable<int> WeightID { get; set; }
    }
}
