/*
 * Builds a temporary company folder for a test. It creates empty TS.CTL and JOBS.JCM files from
 * their dictionaries, then opens a connection and fills them through Insert. Open and Insert are
 * public, so tests can change a folder after it is built.
 */
using System;
using System.IO;
using Sage.Data.CRE;
using Sage.Data.CRE.Transactional;

namespace Tests
{
    /// <summary>A company data folder made for a test: control file TS.CTL and job file JOBS.JCM with three jobs.</summary>
    static class CompanyFolder
    {
        public static string Create()
        {
            // A new directory per call, named by a GUID, so folders never collide.
            string dir = Path.Combine(Path.GetTempPath(), "company-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Each pair is a file name and the dictionary that defines its tables.
            foreach (string[] file in new[] { new[] { "TS.CTL", "CTL.DCT" }, new[] { "JOBS.JCM", "JCM.DCT" } })
            {
                XioDataFile data = new XioDataFile(null);
                data.Create(Path.Combine(dir, file[0]), file[1], 0, 0, 0, CursorMode.ReadWrite);
                // Each file is closed before Open below connects to the folder.
                data.Close();
            }
            using (tsDbConnection con = Open(dir))
            {
                Insert(con, "CTL_TS_SECTIONS", "FLDCODE", 1, "SECTION", 1, "CSLEN", 4, "CNDESC", "Account");
                Insert(con, "CTL_TS_SECTIONS", "FLDCODE", 1, "SECTION", 2, "CSLEN", 3, "CNDESC", "Department");
                // The jobs are inserted out of order: 200, then 100, then 300.
                Insert(con, "JCM_JOBS_MASTER_JOB", "JOB", "200", "JOBDESC", "Bridge", "STATUS", 2, "CONTRACT", 2500.5, "GLACCT", "4000100");
                Insert(con, "JCM_JOBS_MASTER_JOB", "JOB", "100", "JOBDESC", "Tower", "STATUS", 1, "CONTRACT", 1000.0, "GLACCT", "4000200");
                Insert(con, "JCM_JOBS_MASTER_JOB", "JOB", "300", "JOBDESC", "Airport", "STATUS", 3, "CONTRACT", 9000.0, "GLACCT", "4100100");
            }
            return dir;
        }

        public static tsDbConnection Open(string dir, string more = "")
        {
            tsDbConnection con = new tsDbConnection();
            // The path is escaped before it goes into dbq, and more is appended after pwd= as
            // extra connection-string text.
            con.ConnectionString = "provider=Accounting Data;dbq=" + ConnectionStringPathEscapeTool.EscapePath(dir) + ";uid=;pwd=" + more;
            con.Open();
            return con;
        }

        public static void Insert(tsDbConnection con, string table, params object[] namesAndValues)
        {
            using (IDataCursor cursor = con.Transactional.CreateCursor(table, CursorMode.ReadWrite, true))
            {
                // Clearing the buffer means any field that is not named keeps its cleared value,
                // not a value from an earlier record.
                cursor.RecordBuffer.Clear();
                // Names sit at even indexes with their values right after them. An odd count
                // indexes past the end and throws IndexOutOfRangeException.
                for (int i = 0; i < namesAndValues.Length; i += 2)
                    cursor.RecordBuffer[(string)namesAndValues[i]] = namesAndValues[i + 1];
                ((IDataChange)cursor).Insert();
            }
        }
    }
}
