using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Tests
{
    /// <summary>An application data folder (TS_APPDATA) whose Core security file Accounting/Global/security.qxm holds the
    /// records given, in the record engine stand-in's format: "record|field|field…" with record 1 user (name, password,
    /// disabled, locked, password expires), 2 role (id, name), 3 user role (user, role), 4 role company (role, company
    /// name, folder), 5 company (name, folder), 6 report (activity id, description, alternate id, task: the report's title),
    /// 7 role report (role, activity id); the settings header says whether security is on.</summary>
    static class CloudSecurity
    {
        public static string Create(string appData, bool enabled, params string[] records)
        {
            string folder = Path.Combine(appData, "Accounting", "Global", "PVData", "security_qxm");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(appData, "Accounting", "Global", "security.qxm"), "<Gateway/>");
            File.Copy(Sage.Configuration.PathRegistrar.ResolveUrl("tsPath://Accounting.Dictionaries/QXM.DCT"), Path.Combine(folder, "qxm.DCT"), true);
            int[] start = { 1, 6, 8, 10, 13, 16, 20 };
            for (int r = 1; r <= start.Length; r++)
                new XElement("Records", records.Select(line => line.Split('|')).Where(f => f[0] == r.ToString())
                    .Select(f => new XElement("R", f.Skip(1).Select((v, i) => new XElement("F", new XAttribute("n", start[r - 1] + i), v)))))
                    .Save(Path.Combine(folder, "qxm_R00" + r + ".MKD"));
            new XElement("Header", new XElement("F", new XAttribute("n", 15), enabled)).Save(Path.Combine(folder, "qxm_H001.MKD"));
            return appData;
        }

    }
}
