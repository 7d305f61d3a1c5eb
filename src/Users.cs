/*
 * A bare user record: only an ID and a name, no other data.
 */
namespace BraraVel
{
    public partial class Users
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
