/*
 * Declares a handler class that has no members.
 */
namespace BraraVel.Logic.Handlers
{
    class csPersonReportHandler
    {
    }
 }
