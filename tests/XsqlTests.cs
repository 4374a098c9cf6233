/*
 * Runs SQL-like statements against a company data folder through an ADO.NET-style provider,
 * covering its connection, command, parameter, reader, adapter, command builder and transaction
 * types. Helpers build commands from alternating name and value pairs, copy a reader into a
 * DataTable with untyped columns, and join one column into a comma list so that a whole result can
 * be compared as one string. Each test makes its own folder with CompanyFolder.Create and reads
 * the jobs table there; tests that write use a connection opened after a private write flag is set
 * by reflection. Stored procedures are reached by built-in name, by compiled library path with
 * type and method, and by procedure text embedded as a resource. Statements the provider refuses
 * are checked against fragments of their error messages.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using Microsoft.CSharp;
using Sage.Data.CRE;
using Xunit;

// The provider keeps process-wide state (static caches, the system connection, bridge events): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class XsqlTests
    {
        const string Jobs = "JCM_JOBS_MASTER_JOB";

        /// <summary>A connection past the devid write check (the check itself is tested in DataLayerTests.WriteWithoutDeveloperKeyIsRefused).</summary>
        static tsDbConnection Writable(string dir)
        {
            tsDbConnection con = new tsDbConnection();
            // EscapePath escapes the folder so characters in the path cannot break the connection
            // string.
            con.ConnectionString = "provider=Accounting Data;dbq=" + ConnectionStringPathEscapeTool.EscapePath(dir);
            // The private field must be set before Open; if its name no longer matched, GetField
            // would return null and SetValue would throw a NullReferenceException.
            typeof(tsDbConnection).GetField("_write_capability", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(con, true);
            con.Open();
            return con;
        }

        static tsDbCommand Command(tsDbConnection con, string text, params object[] namesAndValues)
        {
            tsDbCommand cmd = con.CreateCommand();
            cmd.CommandText = text;
            // Arguments are read two at a time as name and value, so an odd count throws
            // IndexOutOfRangeException on the missing value.
            for (int i = 0; i < namesAndValues.Length; i += 2)
                cmd.Parameters.Add(new tsDbDataParameter((string)namesAndValues[i], namesAndValues[i + 1]));
            return cmd;
        }

        static DataTable Rows(tsDbCommand cmd)
        {
            DataTable table = new DataTable();
            using (IDataReader reader = cmd.ExecuteReader())
            {
                // Columns are typed object so that every value keeps the type the reader gave it,
                // such as int or double, for the asserts.
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(reader.GetName(i), typeof(object));
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
            }
            return table;
        }

        static string Column(DataTable table, string column)
        {
            // Select with no filter returns every row, and Convert.ToString turns DBNull into an
            // empty string; an empty table joins to "".
            return string.Join(",", Array.ConvertAll(table.Select(), r => Convert.ToString(r[column])));
        }

        static string KeyFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".snk");
            // A new 1024-bit RSA key pair is exported as a CSP blob that includes the private key,
            // the layout a strong-name key file uses, and is handed to Compile for signing.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
                File.WriteAllBytes(path, rsa.ExportCspBlob(true));
            return path;
        }

        [Fact]
        public void AdHocSelectsFilterSortAggregateJoinAndWindow()
        {
            using (tsDbConnection con = CompanyFolder.Open(CompanyFolder.Create()))
            {
                // Jobs with STATUS 2 or 3, in descending order, give 300 and then 200.
                Assert.Equal("300,200", Column(Rows(Command(con, "select JOB from " + Jobs + " where STATUS = @S or STATUS = 3 order by JOB desc", "@S", 2)), "JOB"));
                Assert.Equal("4000100,4000200,4100100", Column(Rows(Command(con, "select distinct GLACCT from " + Jobs + " order by GLACCT")), "GLACCT"));
                Assert.Equal(3, Command(con, "select count(*) from " + Jobs).ExecuteScalar());
                Assert.Equal(1, Command(con, "select count(*) from " + Jobs + " where STATUS = 2").ExecuteScalar());
                Assert.Equal(12500.5, Command(con, "select sum(CONTRACT) from " + Jobs).ExecuteScalar());
                Assert.Equal("Tower", Command(con, "select max(JOBDESC) from " + Jobs).ExecuteScalar());
                // The _RNF_ condition with 1,2 is expected to return jobs 200 and 300.
                Assert.Equal("200,300", Column(Rows(Command(con, "select JOB from " + Jobs + " where _RNF_=1,2")), "JOB"));
                // The join matches each job's STATUS to a section number, and result columns keep
                // their alias prefix, so the column is read as "S.CNDESC".
                DataTable joined = Rows(Command(con, "select J.JOB, S.CNDESC from " + Jobs + " as J, CTL_TS_SECTIONS as S where J.STATUS = S.SECTION"));
                Assert.Equal("Account,Department", Column(joined, "S.CNDESC"));

                // With TableDirect, the command text is just the table name and the whole table is
                // read.
                tsDbCommand direct = Command(con, Jobs);
                direct.CommandType = CommandType.TableDirect;
                using (IDataReader reader = direct.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal("100", reader["JOB"]);
                    Assert.Equal(3, reader.RecordsAffected);
                }
            }
        }

        [Fact]
        public void InsertUpdateWithSelectBackDeleteAndCreateFile()
        {
            using (tsDbConnection con = Writable(CompanyFolder.Create()))
            {
                Assert.Equal(1, Command(con, "insert into " + Jobs + " (JOB, JOBDESC, STATUS) values (@Job, 'Depot', 1)", "@Job", "400").ExecuteNonQuery());
                // The select_back_columns clause makes the update return a reader over the changed
                // row, while RecordsAffected still counts the one updated row.
                using (IDataReader reader = Command(con, "update " + Jobs + " set JOBDESC = @Desc where JOB = @Job select_back_columns = JOBDESC as String by JOB as String",
                    "@Desc", "Dock", "@Job", "400").ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal("Dock", reader["JOBDESC"]);
                    Assert.Equal(1, reader.RecordsAffected);
                }
                // A backslash and double quotes inside a single-quoted literal are stored as
                // written and can be matched again by the select that follows.
                Assert.Equal(1, Command(con, "update " + Jobs + " set JOBDESC = 'C:\\tmp \"x\"' where JOB = '400'").ExecuteNonQuery());
                Assert.Equal("400", Command(con, "select JOB from " + Jobs + " where JOBDESC = 'C:\\tmp \"x\"'").ExecuteScalar());
                // Two rows have STATUS 1: job 100 and job 400, inserted above, so only 200 and 300
                // remain.
                Assert.Equal(2, Command(con, "delete from " + Jobs + " where STATUS = 1").ExecuteNonQuery());
                Assert.Equal("200,300", Column(Rows(Command(con, "select JOB from " + Jobs)), "JOB"));

                // Creating a file with a dictionary yields a new, empty table named
                // JCM_NEWJOBS_MASTER_JOB.
                Command(con, "create file \"NEWJOBS.JCM\" with \"JCM.DCT\"").ExecuteNonQuery();
                Assert.Empty(Rows(Command(con, "select * from JCM_NEWJOBS_MASTER_JOB")).Rows);
            }
        }

        [Fact]
        public void ProceduresAreCalledBuiltInFromACompiledLibraryAndFromResourceText()
        {
            string dir = CompanyFolder.Create();
            // The library holds two procedures separated by a blank line, the second preceded by a
            // comment line, and the parser must handle both.
            string library = "CREATE PROCEDURE spJobsByStatus (@Status System.Int32) AS SELECT JOB, JOBDESC FROM " + Jobs + " WHERE STATUS = @Status\n\n" +
                "-- the count of all jobs\nCREATE PROCEDURE spJobCount () AS SELECT COUNT(*) FROM " + Jobs + "\n";
            string dll = Path.Combine(dir, "Jobs.StoredProcedures.dll");

            xSQLController controller = new xSQLController();
            controller.Initialize(xSQLController.GetDataBridge(dir, "Accounting Data"));
            // Parse, GenerateCode and Compile take the same procedure list, namespace, class name
            // and output path, and the compiled library is written to that path.
            ArrayList procedures = controller.Parse(library);
            controller.GenerateCode(procedures, "Jobs.Procedures", "JobQueries", dll);
            controller.Compile(procedures, "Jobs.Procedures", "JobQueries", dll, "1.0.0.0", "1.0.0.0", KeyFile());
            Assert.True(File.Exists(dll));

            string resourceDll = Path.Combine(dir, "Jobs.Resources.dll");
            string source = Path.Combine(dir, "Jobs.xsql");
            File.WriteAllText(source, library);
            // An empty class is compiled with the .xsql file embedded as a resource, so the stream
            // form below can read procedure text from an assembly.
            CompilerParameters parameters = new CompilerParameters { OutputAssembly = resourceDll };
            parameters.EmbeddedResources.Add(source);
            Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(parameters, "class Empty {}").Errors);

            using (tsDbConnection con = CompanyFolder.Open(dir))
            {
                tsDbCommand builtIn = Command(con, "sp_getTableNames");
                builtIn.CommandType = CommandType.StoredProcedure;
                Assert.Contains(Jobs, Column(Rows(builtIn), "TABLE_NAME"));

                // The command text names the library, the type and the method, separated by
                // semicolons; STATUS 3 selects the job described as Airport.
                tsDbCommand compiled = Command(con, dll + ";Jobs.Procedures.JobQueries;spJobsByStatus", "@Status", 3);
                compiled.CommandType = CommandType.StoredProcedure;
                Assert.Equal("Airport", Column(Rows(compiled), "JOBDESC"));
                compiled.CommandText = dll + ";Jobs.Procedures.JobQueries;spJobCount";
                // The parameters are cleared because spJobCount takes none.
                compiled.Parameters.Clear();
                Assert.Equal(3, compiled.ExecuteScalar());

                // In the stream form the second part is the word stream, followed by the resource
                // name and the procedure.
                tsDbCommand stream = Command(con, resourceDll + ";stream;Jobs.xsql;spJobCount");
                stream.CommandType = CommandType.StoredProcedure;
                Assert.Equal(3, stream.ExecuteScalar());

                // A built-in procedure name still resolves when it is given through a library
                // path.
                tsDbCommand builtInByLibrary = Command(con, dll + ";Jobs.Procedures.JobQueries;sp_getTableNames");
                builtInByLibrary.CommandType = CommandType.StoredProcedure;
                Assert.Contains(Jobs, Column(Rows(builtInByLibrary), "TABLE_NAME"));
                tsDbCommand unknown = Command(con, dll + ";Jobs.Procedures.JobQueries;spNoSuchProcedure");
                unknown.CommandType = CommandType.StoredProcedure;
                // An unknown method is reported as a DataException naming both the method and the
                // type.
                Assert.Equal("Unable to locate stored procedure method spNoSuchProcedure in Jobs.Procedures.JobQueries",
                    Assert.Throws<DataException>(() => unknown.ExecuteReader()).Message);
            }
        }
    

        static DataTable Call(tsDbConnection con, string name, params object[] namesAndValues)
        {
            tsDbCommand cmd = Command(con, name, namesAndValues);
            cmd.CommandType = CommandType.StoredProcedure;
            return Rows(cmd);
        }

        [Fact]
        public void SystemProceduresDescribeTablesAndControlCaching()
        {
            using (tsDbConnection con = Writable(CompanyFolder.Create()))
            {
                Assert.Contains(Jobs, Column(Call(con, "sp_getTableNames"), "TABLE_NAME"));
                Assert.Contains(Jobs, Column(Call(con, "sp_getDataTableNames"), "TableNames"));
                // The field list follows the table's field order, and the third field, STATUS,
                // reports the type System.Int16.
                DataTable fields = Call(con, "sp_getFieldDefinitions", "@TableName", Jobs);
                Assert.Equal("JOB,JOBDESC,STATUS,CONTRACT,GLACCT,STARTDT,JDESC,JSTATUS,JADDR1,JADDR2,JCITY,JSTATE,JZIP,JSPHN,JFPHN,JPHN", Column(fields, "Name"));
                Assert.Equal("System.Int16", fields.Rows[2]["DataType"]);
                Assert.Equal("JOB,JOBDESC,STATUS,CONTRACT,GLACCT,STARTDT,JDESC,JSTATUS,JADDR1,JADDR2,JCITY,JSTATE,JZIP,JSPHN,JFPHN,JPHN", Column(Call(con, "sp_getSchemaData", "@TableName", Jobs, "@Type", "DATA"), "ColumnName"));
                Assert.Equal("X_RADIO", Column(Call(con, "sp_getFieldSchemaData", "@TableName", Jobs, "@Type", "DATA", "@FieldName", "STATUS"), "FieldType"));
                Assert.Equal("JOB", Column(Call(con, "sp_getPrimaryKeys", "@TableName", Jobs, "@Type", "DATA"), "FieldName"));
                Assert.Equal("0", Column(Call(con, "sp_getDefaultValues", "@TableName", Jobs), "STATUS"));
                Assert.Equal("XJOB,EXTRA", Column(Call(con, "sp_getPrimaryKeys", "@TableName", "JCM_JOBS_EXTRA", "@Type", "DATA"), "FieldName"));
                Assert.Equal("FLDCODE,SECTION,CSLEN,CNDESC", Column(Call(con, "sp_getSchemaData", "@TableName", "CTL_TS_SECTIONS", "@Type", "DATA"), "ColumnName"));
                Assert.Equal("0", Column(Call(con, "sp_getDefaultValues", "@TableName", "CTL_TS_SECTIONS"), "CSLEN"));
                tsDbCommand company = Command(con, "CTL_TS_COMPANY");
                company.CommandType = CommandType.TableDirect;
                // The schema table for the company table lists a single column, COMPANY.
                using (IDataReader reader = company.ExecuteReader())
                    Assert.Equal("COMPANY", Column(reader.GetSchemaTable(), "ColumnName"));

                // The caching procedure echoes its new setting in a cursorCaching column.
                Assert.Equal("True", Column(Call(con, "sp_CursorCaching", "@On", true), "cursorCaching"));
                Call(con, "sp_DataFileCaching", "@On", true);
                // A filtered select still returns jobs 200 and 300 while both caches are switched
                // on.
                Assert.Equal("200,300", Column(Rows(Command(con, "select JOB from " + Jobs + " where STATUS > 1")), "JOB"));
                Call(con, "sp_CursorCaching", "@On", false);

                ArrayList changed = new ArrayList();
                con.TableChanged += (sender, table) => changed.Add(table);
                // While flushing is delayed, the update raises no TableChanged event;
                // sp_FlushCache then raises exactly one, for the jobs table.
                Call(con, "sp_DelayCacheFlush", "@Delay", true);
                Command(con, "update " + Jobs + " set JOBDESC = 'Spire' where JOB = '100'").ExecuteNonQuery();
                Assert.Empty(changed);
                Call(con, "sp_FlushCache");
                Assert.Equal(new object[] { Jobs }, changed.ToArray());
            }
        }
    
        [Fact]
        public void AdapterFillsADataSetAndWritesChangedRowsBack()
        {
            using (tsDbConnection con = Writable(CompanyFolder.Create()))
            {
                tsDbDataAdapter adapter = new tsDbDataAdapter();
                adapter.SelectCommand = Command(con, "select JOB, JOBDESC, STATUS from " + Jobs);
                tsDbCommandBuilder builder = new tsDbCommandBuilder();
                // Linking the builder to the adapter lets Update produce insert, update and delete
                // commands from the select command.
                builder.DataAdapter = adapter;
                DataSet data = new DataSet();
                Assert.Equal(3, adapter.Fill(data));
                DataTable table = data.Tables[0];
                table.Select("JOB = '100'")[0]["JOBDESC"] = "Spire";
                table.Select("JOB = '300'")[0].Delete();
                table.Rows.Add("500", "Depot", 1);
                // Update is expected to count three rows: one changed, one deleted and one added.
                Assert.Equal(3, adapter.Update(data));
                // The rows come back in the order 100, 200, 500, with the changed description for
                // 100 and without the deleted job 300.
                Assert.Equal("100:Spire,200:Bridge,500:Depot", string.Join(",", Array.ConvertAll(
                    Rows(Command(con, "select JOB, JOBDESC from " + Jobs)).Select(), r => r[0] + ":" + r[1])));
            }
        }

        [Fact]
        public void TransactionsCommitAndRollBack()
        {
            using (tsDbConnection con = Writable(CompanyFolder.Create()))
            {
                IDbTransaction transaction = con.BeginTransaction(IsolationLevel.ReadCommitted);
                Command(con, "update " + Jobs + " set JOBDESC = 'Spire' where JOB = '100'").ExecuteNonQuery();
                // After a rollback the original description is read back; after a commit the new
                // one is.
                transaction.Rollback();
                Assert.Equal("Tower", Command(con, "select JOBDESC from " + Jobs + " where JOB = '100'").ExecuteScalar());

                transaction = con.BeginTransaction(IsolationLevel.RepeatableRead);
                Command(con, "update " + Jobs + " set JOBDESC = 'Spire' where JOB = '100'").ExecuteNonQuery();
                transaction.Commit();
                Assert.Equal("Spire", Command(con, "select JOBDESC from " + Jobs + " where JOB = '100'").ExecuteScalar());

                // ReadCommitted and RepeatableRead are accepted, while Snapshot is refused with
                // ArgumentException.
                Assert.Throws<ArgumentException>(() => con.BeginTransaction(IsolationLevel.Snapshot));
            }
        }
    
        [Theory]
        [InlineData("selec JOB form " + Jobs, "Illformed query")]
        [InlineData("select JOB from NOPE_TABLE", "Bad Table: NOPE_TABLE")]
        [InlineData("select NOPE from " + Jobs, "Unable to locate field NOPE")]
        [InlineData("select J.JOB, CNDESC from " + Jobs + " as J, CTL_TS_SECTIONS as S", "Column 'CNDESC' must be prefixed")]
        [InlineData("select sum(JOBDESC) from " + Jobs, "JOBDESC cannot be used with SUM")]
        [InlineData("select count(JOB, STATUS) from " + Jobs, "Aggregate functions may only contain 1 parameter")]
        [InlineData("select JOB from " + Jobs + " where NOTES = 'x'", "NOTES")]
        [InlineData("update " + Jobs + " set JOBDESC = 'x' where JOB = '100' select_back_columns = JOBDESC as Integer by JOB as String", "Integer is not a valid System type")]
        public void StatementsTheParserOrGeneratorRefuse(string statement, string message)
        {
            using (tsDbConnection con = CompanyFolder.Open(CompanyFolder.Create()))
                Assert.Contains(message, Assert.Throws<xSQLParserException>(() => Command(con, statement).ExecuteReader()).Message);
        }

        [Fact]
        public void ParametersMatchByName()
        {
            using (tsDbConnection con = CompanyFolder.Open(CompanyFolder.Create()))
            {
                // The parameters are given in the opposite order to their use in the statement, so
                // a match shows they are bound by name, not by position.
                Assert.Equal("200", Command(con, "select JOB from " + Jobs + " where JOB = @Job and STATUS = @Status", "@Status", 2, "@Job", "200").ExecuteScalar());
                // A statement parameter with no parameter of the same name fails with
                // FilterBuilderException.
                Assert.Throws<FilterBuilderException>(() => Command(con, "select JOB from " + Jobs + " where STATUS = @Other", "@Status", 2).ExecuteScalar());
                tsDbCommand call = Command(con, "sp_getFieldDefinitions", "@Table", Jobs);
                call.CommandType = CommandType.StoredProcedure;
                // A procedure call missing its expected parameter name reports @TableName as not
                // found.
                Assert.Contains("@TableName not found", Assert.Throws<tsDbDataParameterException>(() => call.ExecuteReader()).Message);
                // A byte array value makes the parameter's DbType Binary.
                Assert.Equal(DbType.Binary, new tsDbDataParameter("@Data", new byte[] { 1, 2 }).DbType);
            }
        }
    }
}
