/*
 * Separate entity type with Shipyard's four fields, exposed by the generalEntities Shipyards set.
 */
namespace BraraVel
{
    public partial class Shipyards
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int ServerID { get; set; }
        public string UiName { get; set; }
    }
}
