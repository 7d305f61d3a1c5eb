/*
 * A folder is a named container owned by one company, holding Work items in a collection that the
 * constructor starts as an empty set.
 */
using System.Collections.Generic;

namespace BraraVel
{
    public class Folder
    {
        public Folder()
        {
            this.Work = new HashSet<Work>();
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public int CompanyID { get; set; }
    
        public virtual Company Company { get; set; }
        public virtual ICollection<Work> Work { get; set; }
    }
}
