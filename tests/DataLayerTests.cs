using System;
using System.Data;
using System.IO;
using Sage.Data.CRE;
using Sage.Data.CRE.Transactional;
using Xunit;

namespace Tests
{
    public class DataLayerTests
    {
        [Fact]
        public void AccountingConnectionListsItsTablesWithTheirTypes()
        {
            using (tsDbConnection con = CompanyFolder.Open(CompanyFolder.Create()))
            {
                DataTable tables = con.DataBridge.ExecuteScan("ZZ_SCHEMA_TABLES", "", null, null, null, null, LockAction.None, "");
                foreach (DataRow r in tables.Rows) Console.WriteLine(r[0] + " " + r[1]);
                Assert.Single(tables.Select("TABLE_NAME = 'JCM_JOBS_MASTER_JOB'"));
            }
        }
    }
}
