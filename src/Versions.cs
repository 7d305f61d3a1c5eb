/*
 * Separate entity type like Version, minus the Data byte payload.
 */
namespace BraraVel
{
    public partial class Versions
    {
        public int ID { get; set; }
        public string Plugin { get; set; }
        public string Number { get; set; }
        public string Info { get; set; }
    }
}
