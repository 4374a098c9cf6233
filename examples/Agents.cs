/*
 * Reads one table from a data folder and runs a sequence of agents over it, all sharing a single
 * WorkingSet. The scanned DataTable is stored under the key "Table" and the validation controller
 * under its own key, and every agent below finds them there. The command-line edits after the
 * first two arguments are applied one at a time, and each is reported as ok or refused. The run
 * then prints the rows and exercises, in order, a validation pass, a change log and its writer, a
 * built table, a foreign-key default, a file-exists check and two file openers.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Business.CRE;
using Sage.Data.CRE;
using Sage.Data.CRE.Transactional;
using Sage.Data.MetaData;

namespace Examples
{
    /// <summary>
    /// Plays the business-object framework host of part 007: opens the data folder, reads the table, creates and
    /// activates the agents as the host would, makes the edits given (row:COLUMN=value, new:COLUMN=value, row:delete)
    /// and prints what each agent did.
    /// </summary>
    static class Agents
    {
        public static int Run(string[] args)
        {
            // args[0] is the data folder and args[1] the table name; with fewer than two arguments
            // this throws before anything is opened.
            string folder = args[0], source = args[1];
            // The connection string two lines down is read back from this setting, so it has to be
            // set before the connection is opened.
            CurrentConnectionInfo.SetAccountingInfo(new AccountingConnectionInfo(folder, "", ""));
            DataTable table;
            using (tsDbConnection connection = new tsDbConnection())
            {
                connection.ConnectionString = CurrentConnectionInfo.GetAccountingInfo().ConnectionString;
                connection.Open();
                // The connection is disposed as soon as the scan returns; the DataTable stays
                // usable in memory afterwards.
                table = connection.DataBridge.ExecuteScan(source, "", null, null, null, null, LockAction.None, "");
            }
            table.TableName = source;
            // AcceptChanges marks every scanned row Unchanged, so the RowState values, the
            // validator and the change log below only see the edits made by this run.
            table.AcceptChanges();
            WorkingSet ws = new WorkingSet();
            ws.SetValue("Table", table);
            DataTableValidationController controller = new DataTableValidationController();
            ws.SetValue("DataTableValidationController", controller);

            // These three agents are activated before any edit, so whatever they attach to the
            // table is already in place when the edits below run.
            new MetaDataTableEventValidatorAgent { DataTableName = "Table", SourceTableName = source }.Activate(ws);
            new FormattingAgent { DataTableWorkingSetName = "Table", SourceTableName = source }.Activate(ws);
            new UniqueIDValidationAgent { DataTableName = "Table", SourceTableName = source, InMemoryTableValidationOnly = true }.Activate(ws);
            try
            {
                // A failure here is printed and the run carries on; the column defaults are
                // printed only when activation succeeds.
                new RowManagementAgent { TableName = "Table", SourceTableName = source, ManageRowDeletion = RowManagementAgent.RowDeletionManagement.AllowNew }.Activate(ws);
                Console.WriteLine("defaults: " + string.Join(", ", Array.ConvertAll(ToArray(table.Columns), c => c.ColumnName + "=" + c.DefaultValue)));
            }
            catch (Exception e)
            {
                Console.WriteLine("row management: " + e.Message);
            }

            for (int i = 2; i < args.Length; i++)
            {
                // The split limit of 2 keeps later colons in the value: "3:NAME=a:b" gives "3" and
                // "NAME=a:b". An argument with no colon leaves one element, so reading edit[1]
                // throws and the catch reports it as refused.
                string[] edit = args[i].Split(new[] { ':' }, 2);
                try
                {
                    // "validation:on" switches both column and row changing validation on; any
                    // other value after the colon switches both off.
                    if (edit[0] == "validation")
                        controller.EnableColumnChangingValidation = controller.EnableRowChangingValidation = edit[1] == "on";
                    else if (edit[1] == "delete")
                        table.Rows[int.Parse(edit[0])].Delete();
                    else
                    {
                        string[] set = edit[1].Split(new[] { '=' }, 2);
                        // For "new" a detached row is filled first and added only afterwards, so a
                        // refused value keeps it out of the table. Any other prefix indexes
                        // table.Rows by position.
                        DataRow row = edit[0] == "new" ? table.NewRow() : table.Rows[int.Parse(edit[0])];
                        row[set[0]] = set[1];
                        if (row.RowState == DataRowState.Detached)
                            table.Rows.Add(row);
                    }
                    Console.WriteLine(args[i] + ": ok");
                }
                catch (Exception e)
                {
                    Console.WriteLine(args[i] + ": refused: " + e.Message);
                    int n;
                    // After a refusal on an existing row, CancelEdit drops any pending edit so
                    // later edits start from that row's last accepted values. For "new" or an
                    // index past the end nothing is cancelled.
                    if (int.TryParse(edit[0], out n) && n < table.Rows.Count)
                        table.Rows[n].CancelEdit();
                }
            }
            // Deleted rows are skipped because reading the ItemArray of a deleted DataRow throws.
            foreach (DataRow row in table.Rows)
                if (row.RowState != DataRowState.Deleted)
                    Console.WriteLine(row.RowState + "\t" + string.Join("\t", Array.ConvertAll(row.ItemArray, Convert.ToString)));

            try
            {
                new MetaDataTableValidatorAgent { DataTableName = "Table", SourceTableName = source }.Activate(ws);
                Console.WriteLine("validator: all changed fields valid");
            }
            catch (Exception e)
            {
                Console.WriteLine("validator: " + e.Message);
            }

            // The column names are collected once. Both the change-log builder and the table
            // builder use them, and the first column serves as the log's row heading.
            StringCollection columns = new StringCollection();
            foreach (DataColumn c in table.Columns)
                columns.Add(c.ColumnName);
            TableChangeLogBuilderAgent log = new TableChangeLogBuilderAgent { DataTableName = "Table", SourceTableName = source, Description = source, ReturnParamName = "Log", ReturnParamNameDetail = "LogDetail" };
            log.Columns.AddRange(ToArray(columns));
            log.RowHeadingColumns.Add(columns[0]);
            log.Activate(ws);
            Console.WriteLine("change log: " + ws.GetValue("Log") + "\n" + ws.GetValue("LogDetail"));
            // The log file's length is compared before and after the writer agent. Length gives 0
            // for a missing file, so a newly created file also counts as written.
            long logged = Length(Sage.Logging.LogEntry.LogFile);
            new SolvinorLogWriterAgent { LogWorkingSetKey = "Log", LogDetailWorkingSetKey = "LogDetail" }.Activate(ws);
            Console.WriteLine((Length(Sage.Logging.LogEntry.LogFile) > logged ? "log entry written to " : "no log entry written to ") + Sage.Logging.LogEntry.LogFile);

            MetaDataTableBuilderAgent builder = new MetaDataTableBuilderAgent { DataTableName = "Built", SourceTableName = source };
            builder.Columns.AddRange(ToArray(columns));
            builder.Activate(ws);
            // The built table is read back from the working set under the name given as
            // DataTableName.
            Console.WriteLine("built: " + string.Join(", ", Array.ConvertAll(ToArray(((DataTable)ws.GetValue("Built")).Columns), c => c.ColumnName + ":" + c.DataType.Name)));

            StringCollection keys = new StringCollection();
            // Only the first primary key column is used below; a table with no primary keys makes
            // keys[0] throw.
            new MetaDataLoader().GetMetaData(source).GetPrimaryKeys(keys);
            DataSet family = new DataSet();
            // Parent copies every column of the scanned table. Child has a Line column plus the
            // key column, and the relation ties the parent key to child column 1.
            DataTable parent = family.Tables.Add("Parent"), child = family.Tables.Add("Child");
            foreach (DataColumn c in table.Columns)
                parent.Columns.Add(c.ColumnName, c.DataType);
            child.Columns.Add("Line", typeof(int));
            child.Columns.Add(keys[0], table.Columns[keys[0]].DataType);
            family.Relations.Add(parent.Columns[keys[0]], child.Columns[1]);
            ((IEntityRulesAgent)new ForeignKeyNewRowAssignmentAgent()).Activate(ws, child);
            // The focus row is a copy of the first scanned row; the printed value shows what the
            // new child row's key column holds once that row is in place.
            parent.ExtendedProperties["FOCUS_ROW"] = parent.Rows.Add(table.Rows[0].ItemArray);
            Console.WriteLine("new child row gets " + keys[0] + "=" + child.NewRow()[keys[0]]);

            new DataFolderConfigurationAgentFactory();
            // Gateway's file name is split into name and extension, with the leading dot trimmed,
            // for the "@filename" and "@extension" keys the file-exists agent reads.
            string file = System.IO.Path.GetFileName(Gateway(folder, source));
            ws.SetValue("@filename", System.IO.Path.GetFileNameWithoutExtension(file));
            ws.SetValue("@extension", System.IO.Path.GetExtension(file).TrimStart('.'));
            new FileExistsAgent().Activate(ws);
            Console.WriteLine("file " + file + " taken: " + ws.GetValue("FileExists"));

            // Both openers open the same file in turn, so the second status shows how the first,
            // exclusive-mode open affects it. After ReleaseFiles the second opener tries a name
            // that has no file.
            PervasiveFileOpener opener = new PervasiveFileOpener(true), other = new PervasiveFileOpener(false);
            opener.SetExclusiveSharedFileMode(true);
            foreach (PervasiveFileOpener o in new[] { opener, other })
            {
                o.OpenDataFile(file, false);
                Console.WriteLine("open " + file + ": " + o.GetStatus + " " + o.GetErrorTitle + " " + o.GetError.Replace("\r\n", " "));
            }
            opener.ReleaseFiles();
            other.OpenDataFile("MISSING.XYZ", false);
            Console.WriteLine("open MISSING.XYZ: " + other.GetStatus + " " + other.GetErrorTitle + " " + other.GetError.Replace("\r\n", " "));
            return 0;
        }

        static string Gateway(string folder, string source)
        {
            // The extension pattern is the first three characters of the source: "ABCDEF" searches
            // "*.ABC". The first match is returned, or the source name when none matches; a source
            // shorter than three characters throws.
            foreach (string f in System.IO.Directory.GetFiles(folder, "*." + source.Substring(0, 3)))
                return f;
            return source;
        }

        static long Length(string file)
        {
            // A missing file counts as length 0 rather than throwing.
            return System.IO.File.Exists(file) ? new System.IO.FileInfo(file).Length : 0;
        }

        static DataColumn[] ToArray(DataColumnCollection c)
        {
            // The collection is copied into an array so that Array.ConvertAll and AddRange can
            // take it.
            DataColumn[] a = new DataColumn[c.Count];
            c.CopyTo(a, 0);
            return a;
        }

        static string[] ToArray(StringCollection c)
        {
            string[] a = new string[c.Count];
            c.CopyTo(a, 0);
            return a;
        }
    }
}
