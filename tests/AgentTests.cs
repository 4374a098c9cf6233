/*
 * Runs the job agents against a jobs table scanned from a newly created company folder. The
 * constructor points the accounting connection at that folder, scans the whole jobs file into
 * _table, accepts its changes and stores it in the working set under "Table", the name each agent
 * is given. Each test then activates one agent on that working set, edits rows or columns, and
 * checks what the agent throws, writes into the row or leaves in the working set. xUnit builds a
 * new instance for every test, so each test gets its own folder and table.
 */
using System.Data;
using System.IO;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Business.CRE;
using Sage.Data.AOF;
using Sage.Data.CRE;
using Xunit;


namespace Tests
{
    /// <summary>The part 007 agents, activated as the framework host activates them, on the jobs of a company folder.</summary>
    public class AgentTests
    {
        /// <summary>
        /// Dictionary name of the jobs file, passed to the scans and as SourceTableName to the
        /// agents.
        /// </summary>
        const string Jobs = "JCM_JOBS_MASTER_JOB";
        readonly string _folder = CompanyFolder.Create();
        readonly WorkingSet _ws = new WorkingSet();
        readonly DataTable _table;

        public AgentTests()
        {
            CurrentConnectionInfo.SetAccountingInfo(new AccountingConnectionInfo(_folder, "", ""));
            using (tsDbConnection con = CompanyFolder.Open(_folder))
                _table = con.DataBridge.ExecuteScan(Jobs, "", null, null, null, null, LockAction.None, "");
            // Marks every scanned row Unchanged, so the validator and change-log tests see only
            // their own edits as changes.
            _table.AcceptChanges();
            _ws.SetValue("Table", _table);
        }

        [Fact]
        public void EventValidatorRefusesTooLongTextAndOnlyWhileSwitchedOn()
        {
            DataTableValidationController controller = new DataTableValidationController();
            _ws.SetValue("DataTableValidationController", controller);
            new MetaDataTableEventValidatorAgent { DataTableName = "Table", SourceTableName = Jobs }.Activate(_ws);
            // A 31-character description is refused while the value is being set, and the
            // exception names the offending column.
            RowColumnException e = Assert.Throws<RowColumnException>(() => _table.Rows[0]["JOBDESC"] = new string('x', 31));
            Assert.Equal("JOBDESC", e.ColumnName);
            // Status 7, a contract of 1e10 and job 999 are each refused as they are set, while a
            // contract of 3000.0 goes through.
            Assert.Throws<RowColumnException>(() => _table.Rows[0]["STATUS"] = 7);
            _table.Rows[0]["CONTRACT"] = 3000.0;
            Assert.Throws<RowColumnException>(() => _table.Rows[0]["CONTRACT"] = 1e10);
            Assert.Throws<RowColumnException>(() => _table.Rows[0]["JOB"] = "999");
            // The flag is switched off after activation on the same controller object the agent
            // found in the working set, and the next change is let through, so the flag takes
            // effect on each change and not only at activation.
            controller.EnableColumnChangingValidation = false;
            _table.Rows[0]["JOBDESC"] = new string('x', 31);
            Assert.Equal(new string('x', 31), _table.Rows[0]["JOBDESC"]);
        }

        [Fact]
        public void ValidatorAgentChecksAllChangedFieldsBeforeSaving()
        {
            // The 40-character text is set without error; only Activate of the validator agent
            // throws, so this agent checks changed rows at activation and not during edits.
            _table.Rows[1]["JOBDESC"] = new string('y', 40);
            Assert.Throws<RowColumnException>(() => new MetaDataTableValidatorAgent { DataTableName = "Table", SourceTableName = Jobs }.Activate(_ws));
            _table.Rows[1]["JOBDESC"] = "Short";
            new MetaDataTableValidatorAgent { DataTableName = "Table", SourceTableName = Jobs }.Activate(_ws);
            // An added row's untouched default is no change and is not validated.
            _table.Columns["STATUS"].DefaultValue = 9;
            DataRow added = _table.NewRow();
            added["JOB"] = "400";
            _table.Rows.Add(added);
            new MetaDataTableValidatorAgent { DataTableName = "Table", SourceTableName = Jobs }.Activate(_ws);
        }

        [Fact]
        public void FormattingAgentFormatsAnAccountAsTyped()
        {
            // The agent formats GLACCT as soon as a value is set, and the formatting service can
            // strip the mask off again.
            new FormattingAgent { DataTableWorkingSetName = "Table", SourceTableName = Jobs }.Activate(_ws);
            _table.Rows[0]["GLACCT"] = "4000555";
            Assert.Equal("4000-555", _table.Rows[0]["GLACCT"]);
            Assert.Equal("4000555", new FormattingService().UnformatText(Jobs, "GLACCT", "4000-555"));
            // Typed separators are dropped and the mask is applied again to the digits: 400-05556
            // has the digits 40005556, which are shown as 4000-5556.
            _table.Rows[1]["GLACCT"] = "400-05556";
            Assert.Equal("4000-5556", _table.Rows[1]["GLACCT"]);
            // DBNull is stored as it is and is not turned into formatted text.
            _table.Rows[1]["GLACCT"] = System.DBNull.Value;
            Assert.Equal(System.DBNull.Value, _table.Rows[1]["GLACCT"]);
        }

        [Fact]
        public void UniqueIdAgentRefusesADuplicateKey()
        {
            // With InMemoryTableValidationOnly, only the loaded rows are checked: job 200 is
            // already in the table, so giving it to a new row, even one not yet added, throws,
            // while 150 is free.
            new UniqueIDValidationAgent { DataTableName = "Table", SourceTableName = Jobs, InMemoryTableValidationOnly = true }.Activate(_ws);
            DataRow row = _table.NewRow();
            Assert.Throws<RowColumnException>(() => row["JOB"] = "200");
            _table.Rows[0]["JOB"] = "150";
        }

        [Fact]
        public void UniqueIdAgentAsksTheDatabaseForKeysNotInMemory()
        {
            using (tsDbConnection con = CompanyFolder.Open(_folder))
                _ws.SetValue("Job", con.DataBridge.ExecuteScan(Jobs, "JOB = '100'", null, null, null, null, LockAction.None, ""));
            DataTable job = (DataTable)_ws.GetValue("Job");
            job.AcceptChanges();
            new UniqueIDValidationAgent { DataTableName = "Job", SourceTableName = Jobs }.Activate(_ws);
            Assert.Throws<RowColumnException>(() => job.Rows[0]["JOB"] = "300");
            job.Rows[0]["JOB"] = "700";
        }

        [Fact]
        public void ValidatorsActivatedAsEntityRulesTakeTheirConfiguration()
        {
            // Activated as entity rules, the agents take their settings from the XML string under
            // "Configuration" and receive the table directly instead of by working-set name.
            _ws.SetValue("Configuration", "<MetaDataTableValidatorAgent><SourceTableName>" + Jobs + "</SourceTableName></MetaDataTableValidatorAgent>");
            _table.Rows[2]["JOBDESC"] = new string('y', 40);
            Assert.Throws<RowColumnException>(() => ((IEntityRulesAgent)new MetaDataTableValidatorAgent()).Activate(_ws, _table));
            _table.Rows[2]["JOBDESC"] = "Renamed";
            ((IEntityRulesAgent)new MetaDataTableValidatorAgent()).Activate(_ws, _table);
            // The configuration is replaced before the event validator is activated, since it
            // reads its own root element.
            _ws.SetValue("Configuration", "<MetaDataTableEventValidatorAgent><SourceTableName>" + Jobs + "</SourceTableName></MetaDataTableEventValidatorAgent>");
            ((IEntityRulesAgent)new MetaDataTableEventValidatorAgent()).Activate(_ws, _table);
            Assert.Throws<RowColumnException>(() => _table.Rows[0]["JOBDESC"] = new string('x', 31));
        }

        [Fact]
        public void RowManagementAgentSetsDefaultsAndRefusesDeletingASavedRow()
        {
            // AllowNew lets only unsaved rows be deleted; the agent also fills a new row with
            // blank defaults instead of DBNull.
            new RowManagementAgent { TableName = "Table", SourceTableName = Jobs, ManageRowDeletion = RowManagementAgent.RowDeletionManagement.AllowNew }.Activate(_ws);
            DataRow row = _table.NewRow();
            Assert.Equal("", row["JOBDESC"]);
            Assert.Equal(0.0, row["CONTRACT"]);
            // Deleting a saved, Unchanged row throws and leaves an error text on the row.
            Assert.Throws<RowColumnException>(() => _table.Rows[0].Delete());
            Assert.StartsWith("This record has been previously saved.", _table.Rows[0].RowError);
            _table.Rows.Add(row);
            // Deleting an Added row removes it from the table, so the count falls back to the
            // three rows that were loaded.
            row.Delete();
            Assert.Equal(3, _table.Rows.Count);
        }

        [Fact]
        public void ChangeLogListsChangedAddedAndDeletedRows()
        {
            // Only JOB and JOBDESC are logged, each row headed by its JOB, and the detail XML goes
            // to "Detail".
            TableChangeLogBuilderAgent agent = new TableChangeLogBuilderAgent { DataTableName = "Table", SourceTableName = Jobs, ReturnParamName = "Log", ReturnParamNameDetail = "Detail" };
            agent.Columns.AddRange(new[] { "JOB", "JOBDESC" });
            agent.RowHeadingColumns.Add("JOB");
            _table.Rows[0]["JOBDESC"] = "Renamed";
            _table.Rows[2].Delete();
            agent.Activate(_ws);
            string xml = (string)_ws.GetValue("Detail");
            // The changed row shows its old and new description; the deleted row shows its old one
            // with an empty new value, and the untouched Bridge job is left out.
            Assert.Contains("<Old>Tower</Old><New>Renamed</New>", xml);
            Assert.Contains("<Old>Airport</Old><New></New>", xml);
            Assert.DoesNotContain("Bridge", xml);
        }

        [Fact]
        public void LogWriterWritesTheEntry()
        {
            string log = Path.Combine(_folder, "log.txt");
            // The writer takes its log path from this variable; environment variables are
            // process-wide, so it is reset right after activation.
            System.Environment.SetEnvironmentVariable("SAGE_LOG_FILE", log);
            _ws.SetValue("Log", "Jobs updated");
            new SolvinorLogWriterAgent { LogWorkingSetKey = "Log" }.Activate(_ws);
            System.Environment.SetEnvironmentVariable("SAGE_LOG_FILE", null);
            Assert.Contains("<Message>Jobs updated</Message>", File.ReadAllText(log));
        }

        [Fact]
        public void BuilderMakesATableOfTheDictionaryTypes()
        {
            MetaDataTableBuilderAgent agent = new MetaDataTableBuilderAgent { DataTableName = "Built", SourceTableName = Jobs, DataSetName = "Set" };
            // NOSUCH is not a dictionary field and is left out, giving two columns, and CONTRACT
            // gets the double type from the dictionary.
            agent.Columns.AddRange(new[] { "JOB", "CONTRACT", "NOSUCH" });
            agent.Activate(_ws);
            DataTable built = ((DataSet)_ws.GetValue("Set")).Tables["Built"];
            Assert.Equal(2, built.Columns.Count);
            Assert.Equal(typeof(double), built.Columns["CONTRACT"].DataType);
        }

        [Fact]
        public void NewChildRowGetsTheFocusedParentKey()
        {
            DataSet set = new DataSet();
            DataTable parent = set.Tables.Add("P"), child = set.Tables.Add("C");
            parent.Columns.Add("JOBDESC");
            parent.Columns.Add("JOB");
            child.Columns.Add("LINE");
            child.Columns.Add("JOB");
            // Relates the parent's JOB to the child's second column, also named JOB, which the
            // agent fills from the parent.
            set.Relations.Add(parent.Columns["JOB"], child.Columns[1]);
            ((IEntityRulesAgent)new ForeignKeyNewRowAssignmentAgent()).Activate(_ws, child);
            // With no focused parent row, creating a child row throws a DataException.
            Assert.Throws<DataException>(() => child.NewRow());
            // The parent row stored in the FOCUS_ROW extended property gives its JOB, 200, to
            // every new child row.
            parent.ExtendedProperties["FOCUS_ROW"] = parent.Rows.Add("Bridge", "200");
            Assert.Equal("200", child.NewRow()["JOB"]);
        }

        [Fact]
        public void FileExistsAgentReportsATakenName()
        {
            new DataFolderConfigurationAgentFactory();
            // @filename and @extension together name JOBS.JCM, which exists in the company folder;
            // OTHER does not.
            _ws.SetValue("@filename", "JOBS");
            _ws.SetValue("@extension", "JCM");
            new FileExistsAgent().Activate(_ws);
            Assert.Equal(true, _ws.GetValue("FileExists"));
            _ws.SetValue("@filename", "OTHER");
            new FileExistsAgent().Activate(_ws);
            Assert.Equal(false, _ws.GetValue("FileExists"));
        }

        [Fact]
        public void FileOpenerReportsMissingAndLockedFilesAndCreates()
        {
            PervasiveFileOpener reserving = new PervasiveFileOpener(_folder, "", "", true), other = new PervasiveFileOpener(false);
            // A missing required file gives FILE_NOT_FOUND and an error title; passing true marks
            // it optional and gives a separate status.
            Assert.Equal(PervasiveFileOpenerStatus.pvfoFILE_NOT_FOUND, other.OpenDataFile("NONE.JCM", false));
            Assert.Equal("File Not Found", other.GetErrorTitle);
            Assert.Equal(PervasiveFileOpenerStatus.pvfoOPTIONAL_FILE_NOT_FOUND, other.OpenDataFile("NONE.JCM", true));
            // In exclusive mode the first opener reserves JOBS.JCM, so the other opener sees it in
            // use until ReleaseFiles frees it.
            reserving.SetExclusiveSharedFileMode(true);
            Assert.Equal(PervasiveFileOpenerStatus.Success, reserving.OpenDataFile("JOBS.JCM", false));
            Assert.Equal(PervasiveFileOpenerStatus.pvfoIN_USE, other.OpenDataFile("JOBS.JCM", false));
            reserving.ReleaseFiles();
            Assert.Equal(PervasiveFileOpenerStatus.Success, other.OpenDataFile("JOBS.JCM", false));
            // The opener built without a folder still finds and creates files in the company
            // folder.
            Assert.Equal(PervasiveFileOpenerStatus.Success, other.OpenOrCreateDataFile("NEW.JCM", false, 0));
            Assert.True(File.Exists(Path.Combine(_folder, "NEW.JCM")));
            // One exclusive opener can open the same file twice, because its own reservation does
            // not block it.
            PervasiveFileOpener twice = new PervasiveFileOpener(_folder, "", "", true);
            Assert.Equal(PervasiveFileOpenerStatus.Success, twice.OpenDataFile("JOBS.JCM", false));
            Assert.Equal(PervasiveFileOpenerStatus.Success, twice.OpenDataFile("JOBS.JCM", false));
            twice.ReleaseFiles();
        }
    }
}
