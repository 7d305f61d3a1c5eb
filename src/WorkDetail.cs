/*
 * Text row tied to one Work by WorkID, holding an email and a description.
 */
namespace BraraVel
{
    public partial class WorkDetail
    {
        public int ID { get; set; }
        public int WorkID { get; set; }
        public string Email { get; set; }
        public string Description { get; set; }
    
        public virtual Work Work { get; set; }
    }
}
