// Stand-in for the Sage.Configuration path registry: resolves tspath:// folders ("tsPath://Area.Item/rest")
// to folders under one root, the TSPATH_ROOT setting (environment), by default the shipped data/ folder; the area
// Accounting.ApplicationData is the TS_APPDATA setting when set (as Paths.Accounting.ApplicationDataFolder).
using System;
using System.IO;

namespace Sage.Configuration
{
    public static class PathRegistrar
    {
        const string Scheme = "tspath://";

        public static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("TSPATH_ROOT");
                if (!string.IsNullOrEmpty(root))
                    return root;
                for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, Path.Combine("data", "Accounting"))))
                        return Path.Combine(dir.FullName, "data");
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        /// <summary>Area "Accounting.Miscellaneous" is the folder Accounting/Miscellaneous under the root;
        /// each name is matched to an existing folder without regard to case. Other paths pass unchanged.</summary>
        public static string ResolveUrl(string url)
        {
            if (url == null || !url.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase))
                return url;
            string[] parts = url.Substring(Scheme.Length).Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            string path = Root, appData = Environment.GetEnvironmentVariable("TS_APPDATA");
            if (parts.Length > 0 && !string.IsNullOrEmpty(appData) && string.Equals(parts[0], "Accounting.ApplicationData", StringComparison.OrdinalIgnoreCase))
            {
                path = appData;
                parts[0] = "";
            }
            for (int i = 0; i < parts.Length; i++)
                foreach (string name in i == 0 ? parts[0].Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries) : new string[] { parts[i] })
                    path = Match(path, name);
            return path;
        }

        static string Match(string folder, string name)
        {
            if (Directory.Exists(folder))
                foreach (string entry in Directory.GetFileSystemEntries(folder))
                    if (string.Equals(Path.GetFileName(entry), name, StringComparison.OrdinalIgnoreCase))
                        return entry;
            return Path.Combine(folder, name);
        }
    }
}
