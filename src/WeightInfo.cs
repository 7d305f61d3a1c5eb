/*
 * Entity for one weight item on a yacht: weight with LCG, TCG and VCG, location, category, item
 * and brand, plus optional quantity, area, density, margin and ratio values. YachtID pairs with
 * the Yacht navigation, and category is held both as text and as CategoryID with its Category1
 * navigation.
 */
namespace BraraVel
{
    using System;
    
    public partial class WeightInfo
    {
        public int YachtID { get; set; }
        public double Weight { get; set; }
        public string Location { get; set; }
        public double LCG { get; set; }
        public double TCG { get; set; }
        public double VCG { get; set; }
        public string Category { get; set; }
        public Nullable<int> SubCategoryID { get; set; }
        public string Item { get; set; }
        public string Brand { get; set; }
        public Nullable<System.DateTime> LastEdit { get; set; }
        public Nullable<double> Area { get; set; }
        public Nullable<double> Density { get; set; }
        public int ID { get; set; }
        public Nullable<double> Margin { get; set; }
        public Nullable<double> OnboardRatio { get; set; }
        public Nullable<double> ActualWeight { get; set; }
        public string Status { get; set; }
        public Nullable<int> Quantity { get; set; }
        public Nullable<int> CategoryID { get; set; }
        public Nullable<double> UnitWeight { get; set; }
    
        public virtual Yacht Yacht { get; set; }
        /// <summary>
        /// Named Category1 because the string property already takes the name Category.
        /// </summary>
        public virtual Category Category1 { get; set; }
        public virtual SubCategory SubCategory { get; set; }
    }
}
