/*
 * A named subcategory that points to its equipment system by ID and navigation.
 */
namespace BraraVel
{
    public class EquipmentSubCategory
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int EquipmentSystemID { get; set; }
    
        public virtual EquipmentSystem EquipmentSystem { get; set; }
    }
}
