using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Threading;
using Sage.Data.CRE;
using Sage.Data.CRE.Transactional;
using Xunit;

namespace Tests
{
    public class DataLayerTests
    {
        static DataTable Scan(tsDbConnection con, string table, string filter = "")
        {
            return con.DataBridge.ExecuteScan(table, filter, null, null, null, null, LockAction.None, "");
        }

        static ArrayList Filter(IDataCursor cursor, string field, FilterCompareOperator op, object value)
        {
            ValueFilter filter = new ValueFilter();
            filter._fieldNumber = cursor.RecordBuffer.FieldSchema.GetFieldNum(field);
            filter._compareOperator = op;
            filter._value = value;
            return new ArrayList { filter };
        }

        [Fact]
        public void ConnectionStringComposesParsesAndEscapesPaths()
        {
            tsDbConnectionString cs = new tsDbConnectionString();
            cs.Provider = "accounting data";
            cs.Database = "/data/a;b=c";
            cs.UserID = "sam";
            cs.DisableCacheCoherencyManager = true;
            tsDbConnectionString parsed = new tsDbConnectionString(cs.Value);
            Assert.Equal("/data/a;b=c", parsed.Database);
            Assert.Equal("sam", parsed.UserID);
            Assert.True(parsed.DisableCacheCoherencyManager);
            Assert.Contains("dbq=/data/a<semi-colon>b<equal>c", cs.Value);
            Assert.Throws<ArgumentOutOfRangeException>(() => cs.Provider = "Spreadsheet");

            tsDbConnection con = new tsDbConnection();
            con.ConnectionString = "provider=Spreadsheet;dbq=/tmp";
            Assert.Throws<ArgumentException>(() => con.Open());
        }

        [Theory]
        [InlineData("Accounting Data", "JCM_JOBS_MASTER_JOB")]
        [InlineData("Core", "ZZ_FILE_SCAN_DATA")]
        [InlineData("Estimating Database", "ITEM_DAT_ITEM")]
        [InlineData("Estimating Estimate", "PEE_BRIDGE_ESTIMATE_LINE")]
        [InlineData("System", "NAM_TS_FILE_TYPES")]
        public void EachProviderOpensTestsClosesAndListsItsTables(string provider, string table)
        {
            string dir = CompanyFolder.Create();
            foreach (string[] file in new[] { new[] { "ITEM.DAT", "ITEM.DCT" }, new[] { "BRIDGE.PEE", "PEE.DCT" } })
            {
                TsioDataFile data = new TsioDataFile(null);
                data.Create(Path.Combine(dir, file[0]), file[1], 0, 0, 0, CursorMode.ReadWrite);
                data.Close();
            }
            tsDbConnection con = new tsDbConnection();
            con.ConnectionString = "provider=" + provider + ";dbq=" + (provider == "System" ? "local" : dir);
            con.TestConnection();
            con.Open();
            Assert.Equal(ConnectionState.Open, con.State);
            DataTable tables = Scan(con, "ZZ_SCHEMA_TABLES");
            Assert.Single(tables.Select("TABLE_NAME = '" + table + "' AND TABLE_TYPE <> ''"));
            con.Close();
            Assert.Equal(ConnectionState.Closed, con.State);
        }
    }
}
