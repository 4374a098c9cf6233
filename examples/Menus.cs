/*
 * Points TS_APPDATA at the given application data folder and then takes one of two paths. By
 * default it prints each installed design collection from the .mnu and .inq providers, with one
 * line per design. In sync mode it synchronizes report and inquiry security and dumps five
 * security tables through the entity service.
 */
using System;
using System.Data;
using System.IO;
using Sage.Business.AOF;
using Sage.Business.Reporting;

namespace Examples
{
    /// <summary>A host of the report and inquiry menus (part 003): lists the installed designs through the two design
    /// providers, or synchronizes security with them and prints the security tables it wrote.
    /// The folder is the application data folder (Accounting/Report/*.mnu, Accounting/Inquiry/*.inq, Security/).</summary>
    static class Menus
    {
        public static int Run(string[] args)
        {
            // Sync mode needs both the word and a folder: "sync data" synchronizes, while a lone
            // "sync" is taken as the folder name and lists designs.
            bool sync = args.Length > 1 && args[0] == "sync";
            // Made absolute so that a relative folder is resolved against the current directory
            // once, before any provider or synchronizer reads the variable.
            Environment.SetEnvironmentVariable("TS_APPDATA", Path.GetFullPath(args[sync ? 1 : 0]));
            if (sync)
            {
                SecuritySynchronizer.SynchronizeReports();
                SecuritySynchronizer.SynchronizeInquiries();
                // The cast gives access to GetTable, which reads back the rows the two synchronize
                // calls above left in each table.
                EntityService service = (EntityService)EntityServiceFactory.Create(SessionFactoryLoader.GetSession());
                foreach (string table in new[] { "Activities", "ActivityCategories", "CategoryActivities", "RoleActivities", "RoleCategories" })
                    Print(service.GetTable(table));
                return 0;
            }
            foreach (DesignInfoProvider provider in new DesignInfoProvider[] { new MnuDesignProvider(), new InqDesignProvider() })
                foreach (IAppDesignInfoCollection app in provider.InstalledDesigns())
                {
                    IDesignInfoCollection designs = app.DesignInfoCollection;
                    Console.WriteLine("{0} ({1}): {2}, version {3}, {4} designs", app.AppAbbrev, app.DisplayName, designs.FileNameAndPath, designs.Version, designs.Count);
                    foreach (IDesignInfo design in designs)
                        Console.WriteLine("  {0} | {1} | type {2} | {3}", design.SubMenu, design.Title, design.ReportType, design.ReportPath);
                }
            return 0;
        }

        /// <summary>
        /// Writes the table name, then each row as its values joined by " | "; Convert.ToString
        /// turns a DBNull value into an empty field.
        /// </summary>
        static void Print(DataTable table)
        {
            Console.WriteLine(table.TableName + ":");
            foreach (DataRow row in table.Rows)
                Console.WriteLine("  " + string.Join(" | ", Array.ConvertAll(row.ItemArray, Convert.ToString)));
        }
    }
}
