// Stand-in for the system security data that the sign-in, security and company services keep (whether security
// is on, users, roles, the users' roles and the companies with their data folders): read from the Core tables
// QXM_SECURITY_* (the data file security.qxm of tsPath://Accounting.ApplicationData/Accounting/Global), the same
// records the core stored procedures read, through the repo's own data provider.
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Sage.Data.CRE;

namespace Sage.Business.Security
{
    internal static class SystemSecurityData
    {
        /// <summary>The security data as one element: Security (Enabled) holding Role (Id, Name), User (Name, Password,
        /// Roles, Disabled, Locked, PasswordExpires) and Company (Name) with DataFolder (Path) elements.</summary>
        public static XElement Load()
        {
            using (tsDbConnection connection = new tsDbConnection())
            {
                connection.ConnectionString = "provider=Core";
                connection.Open();
                Func<string, DataRow[]> rows = table => connection.DataBridge.ExecuteScan("QXM_SECURITY_" + table, "", null, null, null, null, LockAction.None, "").Select();
                DataRow[] settings = rows("SETTINGS"), userRoles = rows("USER_ROLE");
                return new XElement("Security", new XAttribute("Enabled", settings.Length > 0 && (bool)settings[0]["SRENABLE"]),
                    rows("ROLE").Select(r => new XElement("Role", new XAttribute("Id", r["SRRLID"]), new XAttribute("Name", r["SRRLNAME"]))),
                    rows("USER").Select(u => new XElement("User", new XAttribute("Name", u["SRUSNAME"]), new XAttribute("Password", u["SRUSPWD"]),
                        new XAttribute("Roles", string.Join(",", userRoles.Where(r => string.Equals((string)r["SRURUSR"], (string)u["SRUSNAME"], StringComparison.OrdinalIgnoreCase)).Select(r => r["SRURRID"]))),
                        new XAttribute("Disabled", u["SRUSDIS"]), new XAttribute("Locked", u["SRUSLCK"]),
                        (DateTime)u["SRUSEXP"] == DateTime.MinValue ? null : new XAttribute("PasswordExpires", u["SRUSEXP"]))),
                    rows("COMPANY").GroupBy(c => (string)c["SRCONAME"]).Select(c => new XElement("Company", new XAttribute("Name", c.Key),
                        c.Select(f => new XElement("DataFolder", new XAttribute("Path", f["SRCOPATH"]))))));
            }
        }

        public static XElement User(string name)
        {
            return Load().Elements("User").FirstOrDefault(u => string.Equals((string)u.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
