/*
 * Names a category, optionally tied to a company and an ordering value, and groups its
 * subcategories and weight information.
 */
namespace BraraVel
{
    using System;
    using System.Collections.Generic;
    
    public class Category
    {
        /// <summary>
        /// Both collections start empty so callers can add to them without null checks.
        /// </summary>
        public Category()
        {
            this.SubCategory = new HashSet<SubCategory>();
            this.WeightInfo = new HashSet<WeightInfo>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        public Nullable<int> CompanyID { get; set; }
        public Nullable<int> Order { get; set; }
    
        public virtual ICollection<SubCategory> SubCategory { get; set; }
        public virtual ICollection<WeightInfo> WeightInfo { get; set; }
    }
}
