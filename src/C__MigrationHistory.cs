/*
 * Holds one migration history record: id, context key, model bytes and product version.
 */
namespace BraraVel
{
    public class C__MigrationHistory
    {
        public string MigrationId { get; set; }
        public string ContextKey { get; set; }
        public byte[] Model { get; set; }
        public string ProductVersion { get; set; }
    }
}
