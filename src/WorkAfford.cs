/*
 * Hours a person logged on a work item on one date, with overwork and revision flags, status,
 * detail and reject text.
 */
namespace BraraVel
{
    using System;
    
    public partial class WorkAfford
    {
        public double Hours { get; set; }
        public System.DateTime Date { get; set; }
        public bool OVERWORK { get; set; }
        /// <summary>
        /// Nullable, so null is a third state beside true and false.
        /// </summary>
        public Nullable<bool> isRevision { get; set; }
        public int PersonID { get; set; }
        public int ProjectID { get; set; }
        public int WorkID { get; set; }
        public int ID { get; set; }
        public string Status { get; set; }
        public string Detail { get; set; }
        public string RejectDetail { get; set; }
    
        public virtual Project Project { get; set; }
        public virtual User User { get; set; }
        public virtual Work Work { get; set; }
    }
}
