/*
 * A department belongs to one company through CompanyID and its Company navigation. The Assignment
 * collection is set to an empty HashSet in the constructor, so a new instance starts with an empty
 * set rather than null.
 */
using System.Collections.Generic;

namespace BraraVel
{
    public class Department
    {
        public Department()
        {
            this.Assignment = new HashSet<Assignment>();
        }
    
        public string Name { get; set; }
        public int ID { get; set; }
        public int CompanyID { get; set; }
    
        public virtual ICollection<Assignment> Assignment { get; set; }
        public virtual Company Company { get; set; }
    }
}
