using System;

namespace BraraVel.Logic.Objects
{
    /// <summary>
    /// An assignment with the names of its people, project and department, and the id of its last
    /// message (-1 when it has none).
    /// </summary>
    class csAssignment
    {
        public int ID { get; set; }
        public int? AssignedToID { get; set; }
        public int AssignedByID { get; set; }
        public int? ControllerID { get; set; }
        public int ProjectID { get; set; }
        public int? WorkID { get; set; }
        public int DepartmentID { get; set; }
        public int Priority { get; set; }
        public string AssignedByName { get; set; }
        public string AssignedToName { get; set; }
        public string ControllerName { get; set; }
        public string ProjectName { get; set; }
        public string DepartmentName { get; set; }
        public string WorkName { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
        public DateTime? Deadline { get; set; }
        public DateTime? InProgressDate { get; set; }
        public int LastMessageID { get; set; }
    }
}
