// Stand-in for the system security data that the sign-in, security and company services keep (users, roles,
// companies and the data folders each role may use): read from one XML file, the SECURITY_DATA setting
// (environment), by default tsPath://Accounting.ApplicationData/Accounting/Global/Security.xml.
// Folder paths in it are taken relative to the file's own folder.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sage.Configuration;

namespace Sage.Business.Security
{
    internal static class SystemSecurityData
    {
        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("SECURITY_DATA");
                return string.IsNullOrEmpty(path) ? PathRegistrar.ResolveUrl("tsPath://Accounting.ApplicationData/Accounting/Global/Security.xml") : path;
            }
        }

        public static XElement Load() { return XDocument.Load(FilePath).Root; }

        public static XElement User(string name)
        {
            return Load().Elements("User").FirstOrDefault(u => string.Equals((string)u.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A folder named in the file, as a full path.</summary>
        public static string FullPath(string folder)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(FilePath)), folder));
        }
    }
}
