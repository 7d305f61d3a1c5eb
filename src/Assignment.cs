/*
 * Holds one assignment of work within a project and department, with its priority, status,
 * deadline and the dates it passes through, plus navigation references to the users involved, the
 * project, department, work and its messages.
 */
namespace BraraVel
{
    using System;
    using System.Collections.Generic;
    
    public class Assignment
    {
        /// <summary>
        /// Starts the message collection as an empty HashSet so a new assignment can take messages
        /// without a null check.
        /// </summary>
        public Assignment()
        {
            this.AssignmentMessage = new HashSet<AssignmentMessage>();
        }
    
        public int ID { get; set; }
        /// <summary>
        /// Nullable, so an assignment may exist with no assignee, while the assigning user's ID is
        /// always required.
        /// </summary>
        public Nullable<int> AssignedToID { get; set; }
        public int Priority { get; set; }
        public Nullable<int> WorkID { get; set; }
        public string WorkName { get; set; }
        public string Type { get; set; }
        public Nullable<System.DateTime> Deadline { get; set; }
        public int ProjectID { get; set; }
        public int AssignedByID { get; set; }
        public string Status { get; set; }
        public int DepartmentID { get; set; }
        public Nullable<int> ControllerID { get; set; }
        public System.DateTime CreateDate { get; set; }
        public Nullable<System.DateTime> ProgressStartDate { get; set; }
        public Nullable<System.DateTime> EmployeeCompleteDate { get; set; }
        public Nullable<System.DateTime> ControllerApproveDate { get; set; }
        public Nullable<System.DateTime> CloseDate { get; set; }
    
        public virtual User User { get; set; }
        public virtual Department Department { get; set; }
        public virtual User User1 { get; set; }
        public virtual Project Project { get; set; }
        public virtual User User2 { get; set; }
        public virtual ICollection<AssignmentMessage> AssignmentMessage { get; set; }
        public virtual Work Work { get; set; }
    }
}
