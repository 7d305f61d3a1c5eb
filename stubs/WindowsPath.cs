// Shared by the stand-ins in this folder (Excel, iText): the program builds file paths the
// Windows way.
using System.IO;

namespace BraraVel.Stubs
{
    internal static class WindowsPath
    {
        /// <summary>The code builds paths as folder + "\\" + name; where the separator is '/', the
        /// backslashes become slashes, so "/root/Desktop\\x.xlsx" is /root/Desktop/x.xlsx.</summary>
        internal static string ToLocal(string path)
        {
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }
    }
}
