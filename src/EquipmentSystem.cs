/*
 * An equipment system is a named group owned by one company, holding its equipment items and
 * subcategories. The constructor starts both collections as empty HashSets, so a new system can
 * take items without first creating them.
 */
using System.Collections.Generic;

namespace BraraVel
{
    public class EquipmentSystem
    {
        public EquipmentSystem()
        {
            this.Equipment = new HashSet<Equipment>();
            this.EquipmentSubCategory = new HashSet<EquipmentSubCategory>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        public int CompanyID { get; set; }
    
        public virtual Company Company { get; set; }
        public virtual ICollection<Equipment> Equipment { get; set; }
        public virtual ICollection<EquipmentSubCategory> EquipmentSubCategory { get; set; }
    }
}
