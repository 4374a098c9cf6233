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

        [Fact]
        public void CursorsFetchRecordsInKeyOrderByKeyWithFilterAndCount()
        {
            using (tsDbConnection con = CompanyFolder.Open(CompanyFolder.Create()))
            using (IDataCursor jobs = con.Transactional.CreateCursor("JCM_JOBS_MASTER_JOB", CursorMode.ReadOnly, true))
            {
                IDataRecordBuffer job = jobs.RecordBuffer;
                Assert.True(jobs.FetchFirst());
                Assert.Equal("100", job["JOB"]);
                Assert.True(jobs.FetchNext());
                Assert.Equal("200", job["JOB"]);
                Assert.True(jobs.FetchLast());
                Assert.Equal("300", job["JOB"]);
                Assert.True(jobs.FetchPrevious());
                Assert.Equal("Bridge", job["JOBDESC"]);
                Assert.Equal(2500.5, job["CONTRACT"]);
                Assert.True(jobs.FetchNext());
                Assert.False(jobs.FetchNext());
                Assert.True(jobs.FetchPrevious());
                Assert.Equal("300", job["JOB"]);

                IDataCursorEx ex = (IDataCursorEx)jobs;
                job["JOB"] = "300";
                Assert.True(jobs.FetchEQ());
                Assert.Equal("Airport", job["JOBDESC"]);
                job["JOB"] = "150";
                Assert.False(jobs.FetchEQ());
                Assert.True(ex.FetchGE());
                Assert.Equal("200", job["JOB"]);
                Assert.True(ex.FetchGT());
                Assert.Equal("300", job["JOB"]);
                Assert.Equal(3, ex.FetchCount());

                jobs.Index = 1;
                Assert.True(jobs.FetchFirst());
                Assert.Equal("Airport", job["JOBDESC"]);
                Assert.True(jobs.FetchNext());
                Assert.Equal("Bridge", job["JOBDESC"]);

                jobs.Index = 0;
                ((IDataFilter)jobs).SetFilter(Filter(jobs, "STATUS", FilterCompareOperator.NE, 1), true);
                Assert.True(jobs.FetchFirst());
                Assert.Equal("200", job["JOB"]);
                Assert.True(jobs.FetchNext());
                Assert.Equal("300", job["JOB"]);
                Assert.False(jobs.FetchNext());
            }
        }

        [Fact]
        public void BridgeScansApplyFiltersAndReadHeaders()
        {
            using (tsDbConnection con = CompanyFolder.Open(CompanyFolder.Create()))
            {
                Assert.Equal(2, Scan(con, "JCM_JOBS_MASTER_JOB", "CONTRACT > 2000").Rows.Count);
                Assert.Equal("Bridge", Scan(con, "JCM_JOBS_MASTER_JOB", "JOB = '200'").Rows[0]["JOBDESC"]);
                Assert.Equal(2, Scan(con, "JCM_JOBS_MASTER_JOB", "JOBDESC like '%o%'").Rows.Count);
                Assert.Equal(1, Scan(con, "JCM_JOBS_MASTER_JOB", "JOBDESC not like '%o%'").Rows.Count);
                Assert.Equal(2, Scan(con, "JCM_JOBS_MASTER_JOB", "STATUS = 1 OR STATUS = 3").Rows.Count);
                Assert.Equal(1, Scan(con, "JCM_JOBS_MASTER_JOB", "STATUS >= 2 AND CONTRACT < 5000").Rows.Count);
                Assert.Single(Scan(con, "JCM_JOBS_CONTROL").Rows);
            }
        }

        [Fact]
        public void DictionaryDirectoryAndSystemTextTablesAreRead()
        {
            using (tsDbConnection con = CompanyFolder.Open(CompanyFolder.Create()))
            {
                Assert.Equal("Job master", Scan(con, "DATA_DCT_FILE_DEFS", "FILE_ID = 2").Rows[0]["FILE_DESCRIPTION"]);
                Assert.Equal("Master Job", Scan(con, "DATA_DCT_RECORD_DEFS", "FILE_ID = 2").Rows[0]["RECORD_DESCRIPTION"]);
                Assert.Equal("Control", Scan(con, "DATA_DCT_HEAD_DEFS", "FILE_ID = 2").Rows[0]["HEADER_DESCRIPTION"]);
                Assert.Equal(8, Scan(con, "DATA_DCT_FIELD_DEFS", "FILE_ID = 2").Rows.Count);
                Assert.Equal("Description", Scan(con, "DATA_DCT_ALT_KEY_DEFS").Rows[0]["KEY_DESCRIPTION"]);
                Assert.Equal(3, Scan(con, "DATA_DCT_ITEM_ALPHAS").Rows.Count);
                Assert.Equal("Job security", Scan(con, "DATA_DCT_SECURE_DEFS").Rows[0]["SECURE_DESCRIPTION"]);
                Assert.Equal("Job access", Scan(con, "DATA_DCT_AUTH_DEFS").Rows[0]["AUTH_DESCRIPTION"]);
                Assert.Equal(2, Scan(con, "ZZ_FILE_SCAN_DATA").Rows.Count);
                Assert.Single(Scan(con, "ZZ_TABLE_FILE_SCAN_DATA").Select("FILENAME = 'JCM_R001'"));
            }
            tsDbConnection system = new tsDbConnection();
            system.ConnectionString = "provider=System;dbq=local";
            system.Open();
            Assert.True((bool)Scan(system, "NAM_TS_FILE_TYPES", "FILE_TYPE = 'CTL'").Rows[0]["NO_DICTIONARY"]);
            Assert.Equal("General Ledger", Scan(system, "DST_TS_INTERFACES", "SOURCE_APPL = 'AR'").Rows[0]["DESTINATION_NAME"]);
            Assert.Equal("Accounts Receivable", Scan(system, "APL_TS_APPLICATIONS", "APPL_ABBR = 'AR'").Rows[0]["APPL_NAME"]);
            Assert.Single(Scan(system, "SYSTEM_DCT_FILE_DEFS", "FILE_DESCRIPTION = 'Job master'").Rows);
            system.Close();
        }
    }
}
