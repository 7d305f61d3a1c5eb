/*
 * A bare id and name pair with no other fields.
 */
namespace BraraVel
{
    public partial class Projects
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
