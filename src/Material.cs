/*
 * Entity with an ID, name and density, exposed by the generalEntities Material set.
 */
namespace BraraVel
{
    public partial class Material
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public double Density { get; set; }
    }
}
