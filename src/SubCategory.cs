namespace BraraVel
{
    using System;
    
    /// <summary>
    /// An analytics weight sub-category of a category.
    /// </summary>
    public partial class SubCategory
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public Nullable<int> CategoryID { get; set; }
    
        public virtual Category Category { get; set; }
    }
}
