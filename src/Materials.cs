/*
 * Separate entity type with Material's three fields, reached through the generalEntities Materials
 * set.
 */
namespace BraraVel
{
    public partial class Materials
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public double Density { get; set; }
    }
}
