// Stand-in for the path helpers (Sage.IO).
using System.IO;

namespace Sage.IO
{
    public static class PathUtils
    {
        public static void AddTrailingSeparator(ref string path)
        {
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                path += Path.DirectorySeparatorChar;
        }
    }
}
