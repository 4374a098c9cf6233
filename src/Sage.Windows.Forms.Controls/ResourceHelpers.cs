/*
 * Loads an image from a named manifest resource of a given assembly, returning null when the
 * assembly is null or holds no resource of that name.
 */
using System.Reflection;
using System.Drawing;
using System.IO;

namespace Sage.Windows.Forms.Controls
{
    public static class ResourceHelpers
    {
        public static Image LoadImageFromResource(Assembly thisExe, string resourceName)
        {
            Image image = null;
            Stream manifestResourceStream;

            if (thisExe != null)
            {
                manifestResourceStream = thisExe.GetManifestResourceStream(resourceName);
                if (manifestResourceStream != null)
                {
                    image = Image.FromStream(manifestResourceStream);
                }
            }

            return image;
        }
    }
}
