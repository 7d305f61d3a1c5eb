/*
 * Holds one text message posted on an assignment, with the owning user, that owner's status text
 * and the creation time.
 */
namespace BraraVel
{
    using System;
    
    public class AssignmentMessage
    {
        public int OwnerID { get; set; }
        public string OwnerStatus { get; set; }
        public string Text { get; set; }
        public System.DateTime CreateDate { get; set; }
        public int AssignmentID { get; set; }
        public int ID { get; set; }
    
        public virtual Assignment Assignment { get; set; }
        public virtual User User { get; set; }
    }
}
