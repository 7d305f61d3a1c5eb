using System.Reflection;

namespace BraraVel
{
    class csMethods
    {
        /// <summary>
        /// The version of this assembly, digits and dots only (e.g. "1.0.0.0").
        /// </summary>
        internal static string getAssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
