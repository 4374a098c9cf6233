/*
 * Rejects edits that would give a row in a working-set DataTable a key that another row already
 * uses, either in memory or in the source database table. OnActivate finds the table and hooks its
 * ColumnChanging event. Each change to a key column that leaves all required key segments filled
 * triggers a check. The check first searches the in-memory table using the proposed value. When
 * the key really changed and in-memory-only mode is off, it then asks the database through
 * EntityService, either with a configured service command or with a generated COUNT query. A
 * duplicate is posted to the working set's message board and then thrown out of the event handler.
 */
using System;

using System.Collections;

using System.Data;

using System.ComponentModel;

using System.Collections.Specialized;

using Sage.AOF;
using Sage.Data.AOF;
using Sage.Diagnostics;
using Sage.Data.CRE;
using Sage.Data.MetaData;
using Sage.Messaging;
using Sage.Business.AOF;

namespace Sage.Business.CRE
{
	public class UniqueIDValidationAgent : Sage.AOF.Agent
	{
		public UniqueIDValidationAgent(): base()
		{
		}

		/// <summary>
		/// SourceTableName must be set before activation, because the metadata lookups and the
		/// generated SQL both depend on it.
		/// </summary>
		protected override void OnActivate()
		{
            ArgumentValidator.ValidateNonEmptyString(this.SourceTableName,
                "SourceTableName", GetType().ToString());

            DataTable table = GetDataTable();
            
            // The agent only reacts to later edits through this handler, so a table missing from
            // the working set leaves table null and makes this line throw.
            table.ColumnChanging += new DataColumnChangeEventHandler(ColumnChanging);
        }

		#region Private Members

        /// <summary>
        /// ColumnChanging fires before the new value is stored, so the row still holds the old
        /// value and the candidate key must be built from e.ProposedValue.
        /// </summary>
        private void ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            // Non-key columns are ignored. A partially filled key is not checked yet, so entering
            // a multi-column key one segment at a time does not raise errors early.
            if (IsKeyColumn(e.Column.ColumnName) &&
                AllRequiredKeySegmentsAreSpecified(GetKeySegments(), e.Row, e))
            {
                ValidateUniqueKey(e.Row, DataRowAction.Nothing, e);
            }
        }

		/// <summary>
		/// DataRowAction.Nothing is passed from ColumnChanging; action only travels into the
		/// RowColumnException.
		/// </summary>
		private void ValidateUniqueKey(DataRow row, DataRowAction action,
            DataColumnChangeEventArgs colChangeEvents)
		{
			StringCollection keySegments = GetKeySegments();

			if (keySegments != null && keySegments.Count > 0)
			{
                bool uniqueID = true;

				// The in-memory form of the clause turns a DBNull segment into "IS NULL", so rows
				// with a null segment can still be matched by DataTable.Select.
				string whereClause = BuildWhereClause(keySegments, row, colChangeEvents, true);

                // Select with only a filter searches current rows. Because the edited row still
                // carries its old value, it usually does not match unless the proposed value
                // equals the current one.
                DataRow[] rows = row.Table.Select(whereClause);

                // A single match is allowed only when it is this same row object, which happens
                // when a key column is set to the value it already has.
                if (rows.Length == 1)
                {
                    if (!ReferenceEquals(rows[0], row))
                    {
                        uniqueID = false;
                    }
                }
                else if (rows.Length > 1)
                {
                    uniqueID = false;
                }

                // The database is consulted only for an actually changed key. For example,
                // re-entering the original value on an existing row skips the query.
                if (uniqueID && KeyHasBeenModified(keySegments, row, colChangeEvents)
                    && !InMemoryTableValidationOnly)
                {
                    // If any row in the table originally carried this key, the database query is
                    // skipped and the in-memory result stands.
                    rows = row.Table.Select(whereClause, "", DataViewRowState.OriginalRows);
                    if (rows.Length == 0)
                    {
                        EntityService entityService = new EntityService(ConnectionInfo);
                        // A configured Command replaces the generated SQL. Its inputs come from
                        // ParameterMap and its result is read from ReturnParamName.
                        if (Command.Length > 0)
                        {
                            Hashtable htParams = entityService.ExecuteAndReturn(Service + ":" + Command,
                                                        PrepareInputParams(row, 
                                                        colChangeEvents), 
                                                        ReturnParamName);

                            // The returned count is converted with Convert.ToInt16, so a value
                            // outside -32768..32767 raises an OverflowException instead of a
                            // result.
                            int nCount = System.Convert.ToInt16(htParams[ReturnParamName]);

                            if (nCount > 0)
                            {
                                uniqueID = false;
                            }
                        }
                        else
                        {
                            // COUNT is taken over the first key segment. The WHERE clause is built
                            // with bForMemorySet false, so DBNull values are not turned into IS
                            // NULL here.
                            string sql = "SELECT COUNT(" + keySegments[0] + ")" +
                                                " FROM " + SourceTableName +
                                                " WHERE " + BuildWhereClause(keySegments, row, colChangeEvents, false);

                            Hashtable htParams = entityService.ExecuteAndReturn(Service + ":" + sql, "NewDataTable");
                            DataTable newTable = (DataTable)htParams["NewDataTable"];
                            // The single cell of the first result row is unboxed directly as an
                            // int.
                            if ((int)newTable.Rows[0][0] > 0)
                            {
                                uniqueID = false;
                            }
                        }
                    }
                }
				// Every failure path above ends here, whether from an in-memory duplicate, a
				// command count, or a SQL count.
				if (!uniqueID)
				{
					RowColumnException e = new RowColumnException(row, colChangeEvents.Column.ColumnName,
						"A unique key value is required", action);

					// Listeners registered for the "Validator" message type get the exception
					// before it is thrown.
					workingSet.MessageBoard(WorkingSetScope.Default).SendMessage(new MessageTypeDescriptor("Validator").Xml, e);

					// Still throw the exception so Entity Service will know that Save failed.
					throw e;
				}
			}
		}

        /// <summary>
        /// Comparison is by exact column name as held in the StringCollection.
        /// </summary>
        private bool IsKeyColumn(string columnName)
        {
            StringCollection keySegments = GetKeySegments();

            return keySegments.Contains(columnName);
        }

        /// <summary>
        /// Only segments that the metadata marks Required, or that are listed in
        /// AdditionalRequiredKeySegments, must be non-empty. Other segments may be blank and still
        /// be validated.
        /// </summary>
        private bool AllRequiredKeySegmentsAreSpecified(StringCollection keySegments, DataRow row,
            DataColumnChangeEventArgs colChangeEvents)
        {
            bool allSpecifed = true;

            foreach (string keySegment in keySegments)
            {
                IDataField fieldInfo = MetaDataTable[keySegment];
                if ((fieldInfo != null && fieldInfo.Required) ||
                    _additionalRequiredKeySegments.Contains(keySegment))
                {
                    // For the column being edited, the proposed value is tested, because the row
                    // still holds the old one. DBNull, null, and a value whose text is empty all
                    // count as missing.
                    if (keySegment == colChangeEvents.Column.ColumnName)
                    {
                        if (colChangeEvents.ProposedValue == System.DBNull.Value ||
                            colChangeEvents.ProposedValue == null || 
                            colChangeEvents.ProposedValue.ToString().Length == 0)
                        {
                            allSpecifed = false;
                        }
                    }
                    else if (row[keySegment] == System.DBNull.Value ||
                        row[keySegment] == null || 
                        row[keySegment].ToString().Length == 0)
                    {
                        allSpecifed = false;
                    }
                }
            }
            return allSpecifed;
        }

        /// <summary>
        /// Returns true when the proposed key differs from the row's original key in any segment.
        /// </summary>
        private static bool KeyHasBeenModified(StringCollection keySegments, DataRow row,
            DataColumnChangeEventArgs colChangeEventArgs)
        {
            // A row without an Original version has never been loaded or accepted, so its key is
            // treated as new.
            if (!row.HasVersion(DataRowVersion.Original))
                return true;

            bool modified = false;

            foreach (string keySegment in keySegments)
            {
                if (colChangeEventArgs != null &&
                    keySegment == colChangeEventArgs.Column.ColumnName)
                {
                    // Object.Equals compares both value and boxed type. For example, an Original
                    // Int32 5 against a proposed Int32 5 continues to the next segment.
                    if (row[keySegment, DataRowVersion.Original].Equals(
                        colChangeEventArgs.ProposedValue))
                    {
                        continue;
                    }
                    modified = true;
                    break;
                }
                else if (!row[keySegment, DataRowVersion.Original].Equals(
                    row[keySegment]))
                {
                    modified = true;
                    break;
                }
            }

            return modified;
        }

		/// <summary>
		/// Joins one condition per segment with " AND ", using the proposed value for the changing
		/// column. For example, keys {Part, Rev} with Part 'X' while Rev changes to 'B' gives
		/// "Part='X' AND Rev='B'".
		/// </summary>
		private string BuildWhereClause(StringCollection keySegments, DataRow currentRow, 
            DataColumnChangeEventArgs colChangeEvents, bool bForMemorySet)
		{
            string changeColumnName = "";
            if (colChangeEvents != null)
            {
                changeColumnName = colChangeEvents.Column.ColumnName;
            }

			StringCollection statements = new StringCollection();

            foreach (string keySegment in keySegments)
            {
                if (keySegment == changeColumnName)
                {
                    statements.Add(BuildStatement(keySegment, currentRow, 
                        colChangeEvents.ProposedValue, bForMemorySet));
                }
                else
                {
                    statements.Add(BuildStatement(keySegment, currentRow, 
                        currentRow[keySegment], bForMemorySet));
                }
            }

            string whereClause = "";
            if (statements.Count > 0)
            {
                string[] array = new string[statements.Count];
                statements.CopyTo(array, 0);
                whereClause = String.Join(" AND ", array, 0, array.Length);
            }
            return whereClause;
        }

        /// <summary>
        /// Chooses a format by column type. String and DateTime values are quoted, other types are
        /// written bare, and a DBNull value gives an IS NULL test, but only for the in-memory
        /// clause.
        /// </summary>
        private string BuildStatement(string keySeg, DataRow currentRow, object value,
            bool bForMemorySet)
        {
            string colValue = "";
            if (value == System.DBNull.Value && bForMemorySet != false)
            {
                colValue = String.Format(nullFormat, keySeg);
            }
            else if (currentRow.Table.Columns[keySeg].DataType.Equals(
                System.Type.GetType("System.String")) || 
                currentRow.Table.Columns[keySeg].DataType.Equals(
                System.Type.GetType("System.DateTime")))
            {
                // For formatted columns, the raw, unformatted, and formatted text are all matched.
                // This way a key stored in any of these forms is found, giving "(Col='raw' OR
                // Col='unf' OR Col='fmt')".
                if (Formatter.NeedsFormatting(SourceTableName, keySeg))
                {
                    try
                    {
                        colValue = String.Format(formattedStringFormat,
                                    keySeg,
                                    EscapeSingleQuotes(keySeg, currentRow, value.ToString()),
                                    EscapeSingleQuotes(keySeg, currentRow, Formatter.UnformatText(
                                        SourceTableName, keySeg, value.ToString())),
                                    EscapeSingleQuotes(keySeg, currentRow, Formatter.FormatText(
                                        SourceTableName, keySeg, value.ToString())));
                    }
                    catch
                    {
                        // If formatting or unformatting throws, the plain quoted comparison on the
                        // raw value is used.
                        colValue = String.Format(stringFormat, keySeg,
                                    EscapeSingleQuotes(keySeg, currentRow, value));
                    }
                }
                else
                {
                    colValue = String.Format(stringFormat, keySeg, 
                        EscapeSingleQuotes(keySeg, currentRow, value));
                }
            }
            else
            {
                // The value goes through String.Format, so it is written using its default
                // ToString text.
                colValue = String.Format(nonStringFormat, keySeg, value);
            }
            return colValue;
        }

        /// <summary>
        /// Only String columns are escaped. DateTime and other values are returned unchanged.
        /// </summary>
        private static object EscapeSingleQuotes(string keySeg, DataRow currentRow, 
            object value)
        {
            object escapedValue = value;
            if (currentRow.Table.Columns[keySeg].DataType.Equals(
                System.Type.GetType("System.String")))
            {
                // Doubles each quote, so O'Neil becomes O''Neil inside the quoted literal.
                escapedValue = value.ToString().Replace("'", "''");
            }
            return escapedValue;
        }

        /// <summary>
        /// Builds the command's inputs by reading each mapped column and storing its value under
        /// the mapped parameter name.
        /// </summary>
        private Hashtable PrepareInputParams(DataRow currentRow,
            DataColumnChangeEventArgs colChangeEvent)
        {
            Hashtable inputTable = new Hashtable();
            
            foreach (object colName in ParameterMap.Keys)
            {
                string inputColName = (string)colName;
                string inputParamName = (string)ParameterMap[colName];
                object prepedValue; 

                // The column being edited supplies its proposed value, since the row does not hold
                // it yet.
                if (colChangeEvent != null &&
                    colChangeEvent.Column.ColumnName == inputColName)
                {
                    prepedValue = colChangeEvent.ProposedValue;
                }
                else
                {
                    prepedValue = currentRow[inputColName];
                }

                // Formatted columns are sent in formatted text form rather than as the raw row
                // value.
                if (Formatter.NeedsFormatting(SourceTableName, colName.ToString()))
                {
                    prepedValue = Formatter.FormatText(SourceTableName, colName.ToString(), prepedValue.ToString());
                }
                
                // Hashtable.Add throws if two columns map to the same parameter name.
                inputTable.Add(inputParamName, prepedValue);
            }
            return inputTable;
        }

		/// <summary>
		/// Configured KeySegments win. Otherwise, a new collection of the primary keys from
		/// metadata is built on every call.
		/// </summary>
		private StringCollection GetKeySegments()
		{
			if (KeySegments.Count > 0)
			{
				return KeySegments;
			}

            StringCollection primaryKeys = new StringCollection();

            MetaDataTable.GetPrimaryKeys(primaryKeys);
            
            return primaryKeys;
        }

		/// <summary>
		/// DataTableName is required. DataSetName, when given, names a DataSet in the working set
		/// that holds the table. Otherwise the table itself is the working-set value.
		/// </summary>
		private DataTable GetDataTable()
		{
			DataTable table = null;
            
            ArgumentValidator.ValidateNonEmptyString(this.DataTableName, "DataTableName", GetType().ToString());

            if (DataSetName.Length > 0)
            {
                DataSet dataSet = (DataSet)this.workingSet.GetValue(this.DataSetName);
                table = dataSet.Tables[this.DataTableName];
            }
            else
            {
                table = (DataTable)this.workingSet.GetValue(this.DataTableName);
            }
            return table;
		}

        /// <summary>
        /// Creates the loader lazily and asks it for SourceTableName metadata over the Company
        /// connection on every access.
        /// </summary>
        private IMetaDataTable MetaDataTable
        {
            get
            {
                if (_metaDataLoader == null)
                {
                    _metaDataLoader = new MetaDataLoader();
                }

                return _metaDataLoader.GetMetaData(this.SourceTableName, MetaDataLoader.ConnectionType.Company);
            }
        }

        private FormattingService Formatter
        {
            get
            {
                if (_formatter == null)
                {
                    _formatter = new FormattingService();
                }

                return _formatter;
            }
        }

        /// <summary>
        /// The connection is resolved once from the working set on first use and then cached for
        /// the agent's lifetime.
        /// </summary>
        private Sage.Data.AOF.IConnectionInfo ConnectionInfo
        {
            get
            {
                if (_connectionInfo == null)
                {
                    _connectionInfo = EntityService.GetDefaultConnection(
                        base.workingSet);

                    AccountingConnectionInfo accountingConnectionInfo = _connectionInfo
                        as AccountingConnectionInfo;

                    // Ensure that we do not reset the row level security flag for the accounting service.
                    if (accountingConnectionInfo != null)
                    {
                        // The rls flag is set on the object returned by Clone, which then becomes
                        // the cached connection, rather than on the object returned by
                        // GetDefaultConnection.
                        accountingConnectionInfo = (AccountingConnectionInfo)
							accountingConnectionInfo.Clone();

                        _connectionInfo = accountingConnectionInfo;

                        accountingConnectionInfo.SetFlag(
                            "rls", false);
                    }
                }
                return _connectionInfo;
            }
        }

		#endregion Private Members
		
		#region Designer Members

        /// <summary>
        /// Optional: Set the name of the data set to be found in the working set containing the specified data table.
        /// </summary>
        [
        Category("Agent properties"),
        Description("Optional: Set the name of the data set to be found in the working set containing the specified data table.")
        ]
        public string DataSetName
        {
            get { return _dataSetName; }
            set { _dataSetName = value; }
        }

        /// <summary>
        /// <inheritDoc/>
        /// </summary>
        [
        Category("Agent properties"),
        Description("Set the name of the data table to be found in the named data set or the working set if no data set is named.")
        ]
        public string DataTableName
        {
            get { return _dataTableName; }
            set { _dataTableName = value; }
        }

        /// <summary>
        /// Set the name of the source database table
        /// </summary>
        [
        Category("Agent properties"),
        Description("Set the name of the source database table")
        ]
        public string SourceTableName
        {
            get { return _sourceTableName; }
            set { _sourceTableName = value; }
        }

        /// <summary>
        /// Name the columns that should form a unique ID for all records in the database table.
        /// If none are specified, the primary key will be used. 
        /// </summary>
        [
        Browsable(false),
        Category("Agent properties"),
        Description("Name the columns that should form a unique ID for all records in the database table.  If none are specified, the primary key will be used.")
        ]
        public StringCollection KeySegments
        {
            get { return _keySegments; }
        }

        /// <summary>
        /// Name the columns that are required  
        /// </summary>
        [
        Browsable(false),
        Category("Agent properties"),
        Description("Name the columns that should form a unique ID for all records in the database table.  If none are specified, the primary key will be used.")
        ]
        public StringCollection AdditionalRequiredKeySegments
        {
            get { return _additionalRequiredKeySegments; }
        }

        /// <summary>
        /// Optional: Override the default behavior by specifying the service to use for determining uniqueness. 
        /// </summary>
        [
        Category("Overrides"),
        Description("Optional: Override the default behavior by specifying the service to use for determining uniqueness.")
        ]
        public string Service
        {
            get { return _service; }
            // A null or empty value restores the default service name, so the "Service:Command"
            // and "Service:sql" prefixes are never empty.
            set
            {
                if (value == null || value.Length == 0)
                {
                    _service = "RAW_DB_COMMANDS";
                }
                else
                {
                    _service = value;
                }
            }
        }

        /// <summary>
        /// Optional: Override the default behavior by specifying a command to issue to check for uniqueness.
        /// This may help performance if the command evaluates to a stored procedure.
        /// </summary>
        [
        Category("Overrides"),
        Description("Optional: Override the default behavior by specifying a command to issue to check for uniqueness.  This may help performance if the command evaluates to a stored procedure.")
        ]
        public string Command
        {
            get { return _command; }
            set{ _command = value; }
        }

        /// <summary>
        /// Optional: collection of colname -> paramname pairs that is used to specify parameters 
        /// to pass into the specified service for the specified command
        /// </summary>
        [
        Category("Overrides"),
        Description("Optional: collection of colname -> paramname pairs that is used to specify parameters to pass into the specified service for the specified command")
        ]
        public System.Collections.Hashtable ParameterMap
        {
            get { return _parameterMap; }
        }

        /// <summary>
        /// Optional: specify the name of the return parameter to get from the specified 
        /// service for the specified command.  The return param is expected to be an 
        /// integer that is the COUNT of rows matching the specified key.
        /// </summary>
        [
        Category("Overrides"),
        Description("Optional: specify the name of the return parameter to get from the specified service for the specified command.  The return param is expected to be an integer that is the COUNT of rows matching the specified key.")
        ]
        public string ReturnParamName
        {
            get { return _returnParamName; }
            set { _returnParamName = value; }
        }

        /// <summary>
        /// A setting that allows the client code to dictate whether or not it should be assumed
        /// that the table has all of the changes already made to it or whether to check against
        /// database.  By default, the database is checked as well.
        /// </summary>
        [
        Category("Agent Properties"),
        Description("Enable/disable validation against the underlying database")
        ]
        public bool InMemoryTableValidationOnly
        {
            // When true, only the DataTable.Select checks run and no EntityService call is made.
            get { return _inMemoryTableValidationOnly; }
            set { _inMemoryTableValidationOnly = value; }
        }

		#endregion Designer Members
		
		#region Designer Member Variables
        string _dataSetName = "";

        string _dataTableName = "";

		string _sourceTableName = "";

        /// <summary>
        /// When empty, the table's primary keys are used as the key segments.
        /// </summary>
        StringCollection _keySegments = new StringCollection();

        StringCollection _additionalRequiredKeySegments = new StringCollection();

        /// <summary>
        /// The service prefix used for both the command form and the generated SQL form of the
        /// database check.
        /// </summary>
        string _service = "RAW_DB_COMMANDS";

        string _command = "";

        // hashtable of colname -> paramname pairs for passing to
        // a specific service / command
        Hashtable _parameterMap = new Hashtable();

        string _returnParamName = "";


		#endregion Designer Member Variables

        #region Private Member Variables
        /// <summary>
        /// The plain equality condition; {0} is the column and {1} the quoted, escaped value.
        /// </summary>
        private const string stringFormat           = "{0}='{1}'";

        /// <summary>
        /// Matches any of the raw, unformatted, and formatted forms of a value in one parenthesised
        /// condition.
        /// </summary>
        private const string formattedStringFormat  = "({0}='{1}' OR {0}='{2}' OR {0}='{3}')";

        private const string nonStringFormat        = "{0}={1}";

        private const string nullFormat             = "{0} IS NULL";

        private MetaDataLoader _metaDataLoader;

        private FormattingService _formatter;

        private Sage.Data.AOF.IConnectionInfo _connectionInfo;

        private bool _inMemoryTableValidationOnly = false;

        #endregion Private Member Variables

	}
}
