namespace BraraVel
{
    using System;
    
    /// <summary>
    /// A named binary value of a company, such as its logo.
    /// </summary>
    public partial class Serialized
    {
        public int ID { get; set; }
        public int CompanyID { get; set; }
        public string Name { get; set; }
        public byte[] Data { get; set; }
    }
}
