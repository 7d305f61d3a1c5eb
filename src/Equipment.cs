/*
 * An equipment item belongs to one company and one equipment system, both by ID and by navigation,
 * and collects its ProjectEquipment uses in a set that starts empty. Brand, model, notes and the
 * technical values are plain strings, so sizes such as ClearOpeningHxB and CutoutHxB, fire class
 * and weight are stored as free text, not as numbers.
 */
using System;
using System.Collections.Generic;

namespace BraraVel
{
    public class Equipment
    {
        public Equipment()
        {
            this.ProjectEquipment = new HashSet<ProjectEquipment>();
        }

        public int ID { get; set; }
        public int EquipmentSystemID { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public string Notes { get; set; }
        public int CompanyID { get; set; }
        public string GeneralDescription { get; set; }
        /// <summary>
        /// Nullable, so an item may have no subcategory; only the ID is kept here, with no
        /// navigation to the subcategory.
        /// </summary>
        public Nullable<int> EquipmentSubCategoryID { get; set; }
        public string Watertightness { get; set; }
        public string ClearOpeningHxB { get; set; }
        public string CutoutHxB { get; set; }
        public string FireClass { get; set; }
        public string Weight { get; set; }
    
        public virtual Company Company { get; set; }
        public virtual EquipmentSystem EquipmentSystem { get; set; }
        public virtual ICollection<ProjectEquipment> ProjectEquipment { get; set; }
    }
}
