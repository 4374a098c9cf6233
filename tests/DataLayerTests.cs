/*
 * Runs the data layer against throwaway company folders, covering connection strings, providers,
 * cursors, bridge scans, dictionary tables, writes, locks, formatting, keys, refresh and
 * transactions. Most tests build a folder with CompanyFolder.Create and open it with
 * CompanyFolder.Open. They read through Scan, which returns the bridge's result as a DataTable,
 * and walk records with cursors from con.Transactional.CreateCursor. Expected values rest on the
 * folder's job master rows: job 100 is Tower, 200 is Bridge and 300 is Airport.
 */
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
        /// <summary>
        /// Fills every optional argument of ExecuteScan with null, no locking and an empty sort
        /// string, so only the table name and the filter text shape the result.
        /// </summary>
        static DataTable Scan(tsDbConnection con, string table, string filter = "")
        {
            return con.DataBridge.ExecuteScan(table, filter, null, null, null, null, LockAction.None, "");
        }

        /// <summary>
        /// Builds the one-element list SetFilter takes, resolving the field name to its number
        /// through the cursor's own schema, so the filter only fits cursors on that table.
        /// </summary>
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
            // A database path holding ';' and '=' must survive the round trip: Value escapes it as
            // <semi-colon> and <equal>, and parsing Value restores the raw path.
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
            // The Provider setter rejects an unknown name at once, while the same name in a raw
            // string is only refused when Open is called.
            Assert.Throws<ArgumentOutOfRangeException>(() => cs.Provider = "Spreadsheet");
            // The value splits at the first '=' only, so "pwd=a=b" yields the password "a=b".
            Assert.Equal("a=b", new tsDbConnectionString("provider=Core;pwd=a=b").Password);

            tsDbConnection con = new tsDbConnection();
            con.ConnectionString = "provider=Spreadsheet;dbq=/tmp";
            Assert.Throws<ArgumentException>(() => con.Open());
        }

        /// <summary>
        /// Each provider must open on the folder and list its sample table in ZZ_SCHEMA_TABLES
        /// exactly once with a non-empty TABLE_TYPE.
        /// </summary>
        [Theory]
        [InlineData("Accounting Data", "JCM_JOBS_MASTER_JOB")]
        [InlineData("Core", "ZZ_FILE_SCAN_DATA")]
        [InlineData("Estimating Database", "ITEM_DAT_ITEM")]
        [InlineData("Estimating Estimate", "PEE_BRIDGE_ESTIMATE_LINE")]
        [InlineData("System", "NAM_TS_FILE_TYPES")]
        public void EachProviderOpensTestsClosesAndListsItsTables(string provider, string table)
        {
            string dir = CompanyFolder.Create();
            // Creates ITEM.DAT and BRIDGE.PEE from their dictionaries, so the two estimating
            // providers find a data file behind their sample tables.
            foreach (string[] file in new[] { new[] { "ITEM.DAT", "ITEM.DCT" }, new[] { "BRIDGE.PEE", "PEE.DCT" } })
            {
                TsioDataFile data = new TsioDataFile(null);
                data.Create(Path.Combine(dir, file[0]), file[1], 0, 0, 0, CursorMode.ReadWrite);
                data.Close();
            }
            tsDbConnection con = new tsDbConnection();
            // The System provider is pointed at "local" rather than at the company folder.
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
                // Traces key order 100, 200, 300. FetchLast lands on 300, and FetchPrevious lands
                // on 200 with contract 2500.5.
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
                // Stepping past the last record returns false and leaves the cursor on 300, which
                // the following FetchPrevious confirms.
                Assert.False(jobs.FetchNext());
                Assert.True(jobs.FetchPrevious());
                Assert.Equal("300", job["JOB"]);

                IDataCursorEx ex = (IDataCursorEx)jobs;
                // The key value goes into the record buffer before FetchEQ, which seeks the record
                // with that key.
                job["JOB"] = "300";
                Assert.True(jobs.FetchEQ());
                Assert.Equal("Airport", job["JOBDESC"]);
                job["JOB"] = "150";
                // No job 150 exists, so FetchEQ fails. FetchGE then takes the next key, 200, and
                // FetchGT moves past it to 300.
                Assert.False(jobs.FetchEQ());
                Assert.True(ex.FetchGE());
                Assert.Equal("200", job["JOB"]);
                Assert.True(ex.FetchGT());
                Assert.Equal("300", job["JOB"]);
                // FetchCount still reports all three records after the cursor was positioned by
                // key.
                Assert.Equal(3, ex.FetchCount());

                // Index 1 orders by description, so Airport (job 300) comes before Bridge (job
                // 200).
                jobs.Index = 1;
                Assert.True(jobs.FetchFirst());
                Assert.Equal("Airport", job["JOBDESC"]);
                Assert.True(jobs.FetchNext());
                Assert.Equal("Bridge", job["JOBDESC"]);

                // The filter is set back on the primary key; STATUS NE 1 drops job 100 and leaves
                // 200 and 300.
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
            string dir = CompanyFolder.Create();
            string dct = Path.Combine(dir, "PVData", "JOBS_JCM", "JCM.DCT");
            // Appends two duplicate-allowing keys on fields 3 and 2 in opposite orders before the
            // closing tag, then reopens the folder so the bridge sees them.
            File.WriteAllText(dct, File.ReadAllText(dct).Replace("</Dictionary>", "<Key RECORD_NUM=\"1\" NUM_FIELDS=\"2\" FIELD_NUM_1=\"3\" FIELD_NUM_2=\"2\" DUPLICATES=\"1\" />"
                + "<Key RECORD_NUM=\"1\" NUM_FIELDS=\"2\" FIELD_NUM_1=\"2\" FIELD_NUM_2=\"3\" DUPLICATES=\"1\" /></Dictionary>"));
            using (tsDbConnection con = CompanyFolder.Open(dir))
            {
                // Each filter string is checked against the three jobs. For example, '%o%' matches
                // Tower and Airport but not Bridge, giving two rows for like and one for not like.
                Assert.Equal(2, Scan(con, "JCM_JOBS_MASTER_JOB", "CONTRACT > 2000").Rows.Count);
                Assert.Equal("Bridge", Scan(con, "JCM_JOBS_MASTER_JOB", "JOB = '200'").Rows[0]["JOBDESC"]);
                Assert.Equal(2, Scan(con, "JCM_JOBS_MASTER_JOB", "JOBDESC like '%o%'").Rows.Count);
                Assert.Equal(1, Scan(con, "JCM_JOBS_MASTER_JOB", "JOBDESC not like '%o%'").Rows.Count);
                Assert.Equal(2, Scan(con, "JCM_JOBS_MASTER_JOB", "STATUS = 1 OR STATUS = 3").Rows.Count);
                Assert.Equal(1, Scan(con, "JCM_JOBS_MASTER_JOB", "STATUS >= 2 AND CONTRACT < 5000").Rows.Count);
                Assert.Single(Scan(con, "JCM_JOBS_CONTROL").Rows);
                // A filter whose parentheses do not balance throws a plain Exception with this
                // message rather than returning rows.
                Assert.Equal("Invalid filters - unable to validate.", Assert.Throws<Exception>(() => Scan(con, "JCM_JOBS_MASTER_JOB", "JOB = '100' ) OR ( JOB = '200'")).Message);
                // The sort string keeps its trailing spaces. Ascending description gives Airport,
                // Bridge, Tower, which is jobs 300, 200, 100.
                DataTable sorted = con.DataBridge.ExecuteScan("JCM_JOBS_MASTER_JOB", "", null, null, null, null, LockAction.None, "JOBDESC ASC  ");
                Assert.Equal(new object[] { "300", "200", "100" }, Array.ConvertAll(sorted.Select(), r => r["JOB"]));
                // Of two keys on STATUS and JOBDESC, the sort takes the one in its own order.
                sorted = con.DataBridge.ExecuteScan("JCM_JOBS_MASTER_JOB", "", null, null, null, null, LockAction.None, "JOBDESC, STATUS");
                Assert.Equal(new object[] { "300", "200", "100" }, Array.ConvertAll(sorted.Select(), r => r["JOB"]));
            }
        }

        [Fact]
        public void DictionaryDirectoryAndSystemTextTablesAreRead()
        {
            using (tsDbConnection con = CompanyFolder.Open(CompanyFolder.Create()))
            {
                // Each dictionary-definition table is scanned for file 2, the job master file,
                // whose definitions the fixture dictionary supplies.
                Assert.Equal("Job master", Scan(con, "DATA_DCT_FILE_DEFS", "FILE_ID = 2").Rows[0]["FILE_DESCRIPTION"]);
                Assert.Equal("Master Job", Scan(con, "DATA_DCT_RECORD_DEFS", "FILE_ID = 2").Rows[0]["RECORD_DESCRIPTION"]);
                Assert.Equal("Control", Scan(con, "DATA_DCT_HEAD_DEFS", "FILE_ID = 2").Rows[0]["HEADER_DESCRIPTION"]);
                Assert.Equal(44, Scan(con, "DATA_DCT_FIELD_DEFS", "FILE_ID = 2").Rows.Count);
                Assert.Equal("Description", Scan(con, "DATA_DCT_ALT_KEY_DEFS").Rows[0]["KEY_DESCRIPTION"]);
                Assert.Equal(3, Scan(con, "DATA_DCT_ITEM_ALPHAS").Rows.Count);
                Assert.Equal("Job security", Scan(con, "DATA_DCT_SECURE_DEFS").Rows[0]["SECURE_DESCRIPTION"]);
                Assert.Equal("Job access", Scan(con, "DATA_DCT_AUTH_DEFS").Rows[0]["AUTH_DESCRIPTION"]);
                Assert.Equal(2, Scan(con, "ZZ_FILE_SCAN_DATA").Rows.Count);
                Assert.Single(Scan(con, "ZZ_TABLE_FILE_SCAN_DATA").Select("FILENAME = 'JCM_R001'"));
                // A filter set after some rows were read walks its file from the first row.
                using (IDataCursor fields = con.Transactional.CreateCursor("DATA_DCT_FIELD_DEFS", CursorMode.ReadOnly, true))
                {
                    // Three records are read first so that the filter is set on a cursor that has
                    // already moved.
                    Assert.True(fields.FetchFirst() && fields.FetchNext() && fields.FetchNext());
                    ((IDataFilter)fields).SetFilter(Filter(fields, "FILE_ID", FilterCompareOperator.EQ, 2), true);
                    // The loop uses FetchNext without a fresh FetchFirst and still must count the
                    // same 44 rows as the file 2 scan above.
                    int count = 0;
                    while (fields.FetchNext())
                        count++;
                    Assert.Equal(44, count);
                }
            }
            // The System provider needs no company folder, and this connection is outside a using
            // block, so it is closed by hand at the end.
            tsDbConnection system = new tsDbConnection();
            system.ConnectionString = "provider=System;dbq=local";
            system.Open();
            Assert.True((bool)Scan(system, "NAM_TS_FILE_TYPES", "FILE_TYPE = 'CTL'").Rows[0]["NO_DICTIONARY"]);
            Assert.Equal("General Ledger", Scan(system, "DST_TS_INTERFACES", "SOURCE_APPL = 'AR'").Rows[0]["DESTINATION_NAME"]);
            Assert.Equal("Accounts Receivable", Scan(system, "APL_TS_APPLICATIONS", "APPL_ABBR = 'AR'").Rows[0]["APPL_NAME"]);
            Assert.Single(Scan(system, "SYSTEM_DCT_FILE_DEFS", "FILE_DESCRIPTION = 'Job master'").Rows);
            system.Close();
        }

        /// <summary>
        /// Opens a read-write cursor positioned on the given job and asserts that the job exists.
        /// The caller owns the cursor and must dispose it.
        /// </summary>
        static IDataCursor Job(tsDbConnection con, string job)
        {
            IDataCursor cursor = con.Transactional.CreateCursor("JCM_JOBS_MASTER_JOB", CursorMode.ReadWrite, true);
            cursor.RecordBuffer["JOB"] = job;
            Assert.True(cursor.FetchEQ());
            return cursor;
        }

        [Fact]
        public void CursorsInsertUpdateDeleteRecordsUpdateHeadersKeepAttachmentsAndLockRecords()
        {
            using (tsDbConnection con = CompanyFolder.Open(CompanyFolder.Create()))
            {
                // Job 400 is added first, so key order after the delete below is 200, 300, 400.
                CompanyFolder.Insert(con, "JCM_JOBS_MASTER_JOB", "JOB", "400", "JOBDESC", "Dam");
                using (IDataCursor job = Job(con, "200"))
                {
                    // The description change and both attachments are written by the single Update
                    // call. Links are passed as one NUL-separated string and read back as a list
                    // of two names.
                    job.RecordBuffer["JOBDESC"] = "Bridge west";
                    ((IDataAttachments)job).PutAttachment(AttachmentType.Notes, "Call the owner");
                    ((IDataAttachments)job).PutAttachment(AttachmentType.Links, "plan.pdf\0site.jpg");
                    ((IDataChange)job).Update();
                }
                using (IDataCursor job = Job(con, "100"))
                    ((IDataChange)job).Delete();
                // Rows come back in key order, confirming that the delete removed job 100 and the
                // insert added job 400.
                Assert.Equal(new object[] { "200", "300", "400" }, Array.ConvertAll(Scan(con, "JCM_JOBS_MASTER_JOB").Select(), r => r["JOB"]));
                using (IDataCursor job = Job(con, "200"))
                {
                    Assert.Equal("Bridge west", job.RecordBuffer["JOBDESC"]);
                    Assert.Equal("Call the owner", ((IDataAttachments)job).GetAttachment(AttachmentType.Notes, false)[0]);
                    Assert.Equal(new object[] { "plan.pdf", "site.jpg" }, ((IDataAttachments)job).GetAttachment(AttachmentType.Links, false).ToArray());
                }

                // The control header is updated through a cursor like a record, and a separate
                // scan then sees the new NEXTJOB value.
                using (IDataCursor control = con.Transactional.CreateCursor("JCM_JOBS_CONTROL", CursorMode.ReadWrite, true))
                {
                    control.FetchFirst();
                    control.RecordBuffer["NEXTJOB"] = "500";
                    ((IDataChange)control).Update();
                }
                Assert.Equal("500", Scan(con, "JCM_JOBS_CONTROL").Rows[0]["NEXTJOB"]);

                // A second connection to the same database stands in for another user. Its lock on
                // job 300 throws while the first connection holds that lock, and succeeds once
                // that lock is released.
                using (tsDbConnection other = CompanyFolder.Open(con.Database))
                using (IDataCursor mine = Job(con, "300"))
                using (IDataCursor theirs = Job(other, "300"))
                {
                    ((IDataRecordLock)mine).LockRecord();
                    Assert.Throws<TSMarshalDataException>(() => ((IDataRecordLock)theirs).LockRecord());
                    ((IDataRecordLock)mine).UnlockAllRecords();
                    ((IDataRecordLock)theirs).LockRecord();
                    ((IDataRecordLock)theirs).UnlockAllRecords();
                }
            }
        }

        [Fact]
        public void WriteWithoutDeveloperKeyIsRefused()
        {
            using (tsDbConnection con = CompanyFolder.Open(CompanyFolder.Create(), ";devid=0000-0000-0000"))
            {
                int affected;
                Hashtable values = new Hashtable { { "JOBDESC", "Renamed" } };
                // The bridge refuses the update with this message, and the follow-up scan shows
                // job 100 still described as Tower.
                InvalidOperationException e = Assert.Throws<InvalidOperationException>(() =>
                    con.DataBridge.ExecuteNonQuery("JCM_JOBS_MASTER_JOB", "JOB = '100'", null, values, QueryType.UPDATE, out affected));
                Assert.Equal("You do not have write permission.", e.Message);
                Assert.Equal("Tower", Scan(con, "JCM_JOBS_MASTER_JOB", "JOB = '100'").Rows[0]["JOBDESC"]);
            }
        }

        [Fact]
        public void CreateFileMakesANewEmptyDataFileFromItsDictionary()
        {
            using (tsDbConnection con = CompanyFolder.Open(CompanyFolder.Create()))
            {
                // Creates a new data file named NEWJOBS from the JCM dictionary. Its master table,
                // JCM_NEWJOBS_MASTER_JOB, starts empty.
                con.DataBridge.CreateFile("NEWJOBS", "JCM", 0);
                Assert.Empty(Scan(con, "JCM_NEWJOBS_MASTER_JOB").Rows);
                CompanyFolder.Insert(con, "JCM_NEWJOBS_MASTER_JOB", "JOB", "1", "JOBDESC", "First");
                Assert.Equal("First", Scan(con, "JCM_NEWJOBS_MASTER_JOB").Rows[0]["JOBDESC"]);
                // The insert into the new file leaves the existing JOBS file at its three jobs.
                Assert.Equal(3, Scan(con, "JCM_JOBS_MASTER_JOB").Rows.Count);
            }
        }

        [Fact]
        public void FormatterFormatsUnformatsAndSplitsSectionedFields()
        {
            using (tsDbConnection con = CompanyFolder.Open(CompanyFolder.Create()))
            {
                IDataBridgeFormatting format = (IDataBridgeFormatting)con.DataBridge;
                // Format 1 inserts a dash between two sections, "4000100" becoming "4000-100", and
                // unformatting strips it again.
                Assert.Equal("4000-100", format.FormatField(1, 0, "4000100", true));
                Assert.Equal("4000100", format.FormatField(1, 0, "4000-100", false));
                Assert.Equal(2, format.GetSectionCount(1));
                // Asking for section 2 of "4000-100" returns its second part, "100".
                Assert.Equal("100", format.GetSection(1, 0, 2, "4000-100"));
                // Format 2 leaves the same digits unchanged.
                Assert.Equal("4000100", format.FormatField(2, 0, "4000100", true));

                int count;
                Assert.Equal("4000-100", SystemStoredProcedures.sp_getFormattedText("JCM_JOBS_MASTER_JOB", "GLACCT", "4000100", con.DataBridge, out count).Tables[0].Rows[0][0]);
                Assert.Equal("4000100", SystemStoredProcedures.sp_getUnformattedText("JCM_JOBS_MASTER_JOB", "GLACCT", "4000-100", con.DataBridge, out count).Tables[0].Rows[0][0]);
                // The stored procedure's row order is not relied on; Select sorts the jobs before
                // joining, and both 100 and 200 match the prefix "40".
                Assert.Equal("100,200", string.Join(",", Array.ConvertAll(SystemStoredProcedures.sp_getRecordsLikeSectioned("JCM_JOBS_MASTER_JOB", "GLACCT", "JOB", "40",
                    con.DataBridge, out count).Tables[0].Select("", "JOB"), r => r["JOB"])));
            }
        }

        [Fact]
        public void DataFileAddedFromOutsideRefreshesTheOpenConnection()
        {
            string dir = CompanyFolder.Create();
            using (tsDbConnection con = CompanyFolder.Open(dir))
            {
                bool refreshed = false;
                // The handler only records that the event fired; it is attached before the new
                // file is created so no refresh is missed.
                con.ConnectionRefreshed += delegate { refreshed = true; };
                XioDataFile data = new XioDataFile(null);
                data.Create(Path.Combine(dir, "MORE.JCM"), "JCM.DCT", 0, 0, 0, CursorMode.ReadWrite);
                data.Close();
                // Polls for up to 100 passes of 100 ms, about ten seconds. Each pass opens and
                // closes a cursor on the connection, and the loop stops as soon as the flag is
                // set.
                for (int i = 0; i < 100 && !refreshed; i++)
                {
                    Thread.Sleep(100);
                    con.Transactional.CreateCursor("CTL_TS_SECTIONS").Close();
                }
                Assert.True(refreshed);
                // After the refresh, the schema lists the new file's master table under the file
                // name MORE.
                Assert.Single(Scan(con, "ZZ_SCHEMA_TABLES").Select("TABLE_NAME = 'JCM_MORE_MASTER_JOB'"));
            }
        }

        [Fact]
        public void AlternateKeyIsDeactivatedAndActivated()
        {
            using (tsDbConnection con = CompanyFolder.Open(CompanyFolder.Create()))
            {
                IDataBridgeKeys keys = (IDataBridgeKeys)con.DataBridge;
                // Key 1 of JOBS.JCM starts active; deactivating and then activating it flips what
                // IsKeyActive reports.
                Assert.True(keys.IsKeyActive("JCM", "JOBS.JCM", 1));
                keys.DeactivateKey("JCM", "JOBS.JCM", 1);
                Assert.False(keys.IsKeyActive("JCM", "JOBS.JCM", 1));
                keys.ActivateKey("JCM", "JOBS.JCM", 1);
                Assert.True(keys.IsKeyActive("JCM", "JOBS.JCM", 1));
            }
        }

        [Fact]
        public void TransactionLockLevelsMeetTheBridge()
        {
            string dir = CompanyFolder.Create();
            using (tsDbConnection con = CompanyFolder.Open(dir))
            using (tsDbConnection other = CompanyFolder.Open(dir))
            {
                // Under ReadCommitted a scan holds no record locks, so the other connection can
                // still lock job 100 before the commit.
                IDbTransaction plain = con.BeginTransaction(IsolationLevel.ReadCommitted);
                Scan(con, "JCM_JOBS_MASTER_JOB");
                using (IDataCursor theirs = Job(other, "100"))
                    ((IDataRecordLock)theirs).LockRecord();
                plain.Commit();

                // Under RepeatableRead the scan of job 200 holds its lock until commit. The other
                // connection's lock throws before the commit and succeeds after it.
                IDbTransaction locking = con.BeginTransaction(IsolationLevel.RepeatableRead);
                Scan(con, "JCM_JOBS_MASTER_JOB", "JOB = '200'");
                using (IDataCursor theirs = Job(other, "200"))
                {
                    Assert.Throws<TSMarshalDataException>(() => ((IDataRecordLock)theirs).LockRecord());
                    locking.Commit();
                    ((IDataRecordLock)theirs).LockRecord();
                }
                // Serializable is not accepted and throws ArgumentException when the transaction
                // is begun.
                Assert.Throws<ArgumentException>(() => con.BeginTransaction(IsolationLevel.Serializable));
            }
        }
    }
}
