/*
 * Ties one ProjectEquipment to a scheduler ID and a weight ID, each of which may be null.
 */
using System;

namespace BraraVel
{
    public class EquipmentLink
    {
        public int ID { get; set; }
        public Nullable<int> SchedulerID { get; set; }
        public Nullable<int> WeightID { get; set; }
    
        public virtual ProjectEquipment ProjectEquipment { get; set; }
    }
}
