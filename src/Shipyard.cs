/*
 * Entity with ID, name, server ID and UI name, exposed by the generalEntities Shipyard set.
 */
namespace BraraVel
{
    public partial class Shipyard
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int ServerID { get; set; }
        public string UiName { get; set; }
    }
}
