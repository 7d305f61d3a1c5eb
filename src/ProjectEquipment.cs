namespace BraraVel
{
    using System;
    
    /// <summary>
    /// A catalog equipment item placed on a project. Source tells where the row came from
    /// ("Scheduler" or "Analytics").
    /// </summary>
    public partial class ProjectEquipment
    {
        public int ID { get; set; }
        public int EquipmentID { get; set; }
        public int ProjectID { get; set; }
        public int Quantity { get; set; }
        public string PoseNumber { get; set; }
        public string Position { get; set; }
        public string SillHeightAbFinishedDeck { get; set; }
        public bool HasDrawing { get; set; }
        public bool IsOrdered { get; set; }
        public string Source { get; set; }
    
        public virtual Equipment Equipment { get; set; }
        public virtual Project Project { get; set; }
    }
}
