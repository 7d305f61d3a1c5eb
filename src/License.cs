/*
 * Holds one license record: product, email, generation date, day count, active flag and Base64
 * text, queried through the generalEntities License set.
 */
namespace BraraVel
{
    using System;
    
    public partial class License
    {
        public string UID { get; set; }
        public int DurationInDays { get; set; }
        public string Email { get; set; }
        public System.DateTime GenerateDate { get; set; }
        public string Product { get; set; }
        public string LicBase64 { get; set; }
        public int ID { get; set; }
        public bool isActive { get; set; }
    }
}
