namespace BraraVel
{
    using System;
    
    /// <summary>
    /// A named resource of a company that works can be given to.
    /// </summary>
    public partial class Resource
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int CompanyID { get; set; }
    }
}
