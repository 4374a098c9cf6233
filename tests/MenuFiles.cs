using System;
using System.IO;
using System.Text;

namespace Tests
{
    /// <summary>Writes design choice summary files in the readers' layout: a 140-byte header, then per design a 100-byte
    /// entry (title, sub-menu, report type …), in a .mnu followed by its 256-byte design path.</summary>
    static class MenuFiles
    {
        /// <summary>Each design is { title, sub-menu, report type, path }.</summary>
        public static string Write(string path, bool mnu, params object[][] designs)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            int recordSize = mnu ? 356 : 100;
            byte[] data = new byte[140 + designs.Length * recordSize];
            Text(data, 0, "2.00");
            Text(data, 6, "Accounting");
            BitConverter.GetBytes((short)designs.Length).CopyTo(data, 108);
            BitConverter.GetBytes(data.Length).CopyTo(data, 112);
            BitConverter.GetBytes(data.Length).CopyTo(data, 116);
            for (int i = 0; i < designs.Length; i++)
            {
                int at = 140 + i * recordSize;
                Text(data, at, (string)designs[i][0]);
                Text(data, at + 31, (string)designs[i][1]);
                BitConverter.GetBytes((short)(int)designs[i][2]).CopyTo(data, at + 90);
                if (mnu)
                    Text(data, at + 100, (string)designs[i][3]);
            }
            File.WriteAllBytes(path, data);
            return path;
        }

        public static object[] D(string title, string subMenu, int type = 2, string path = "")
        {
            return new object[] { title, subMenu, type, path };
        }

        static void Text(byte[] data, int at, string text)
        {
            Encoding.ASCII.GetBytes(text).CopyTo(data, at);
        }
    }
}
