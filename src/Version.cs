/*
 * Plugin version record with number, info text and a raw byte payload in Data.
 */
namespace BraraVel
{
    using System;
    
    public partial class Version
    {
        public string Plugin { get; set; }
        public string Number { get; set; }
        public string Info { get; set; }
        public int ID { get; set; }
        public byte[] Data { get; set; }
    }
}
