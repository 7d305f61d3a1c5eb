namespace BraraVel
{
    using System;
    
    /// <summary>
    /// A drawing listed in a transmittal letter.
    /// </summary>
    public partial class TransmittalDwg
    {
        public int ID { get; set; }
        public int TransmittalID { get; set; }
        public string Name { get; set; }
        public string No { get; set; }
    }
}
