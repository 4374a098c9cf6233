/*
 * Sits between callers and one transactional data connection. OpenConnection stores the options
 * and builds the connection, and ExecuteScan and ExecuteNonQuery turn a table list, a filter
 * string and parameter hashes into cursor scans. Those scans fill DataTables or insert, update and
 * delete records. Each public call sets per-call fields (action, parameters, lock action, sort,
 * filter type, update mode); the private helpers read them, and ResetCallState clears them in a
 * finally block, so the helpers only make sense inside such a call. Multi-table requests scan each
 * table on its own and join the results in memory. Field metadata, field-name lists and, when
 * enabled, cursors are cached per instance. The two event delegates are static and shared by every
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

using Sage.Configuration;
using Sage.Data.CRE.Transactional;
using Sage.Data.CRE.Transactional.LocalCall;
using Sage.Data.CRE.Marshal;
using Sage.Data.CRE.Marshal.Routines;

namespace Sage.Data.CRE {
	/// <summary>
	/// Per-call state lives in instance fields that the helpers read. Two overlapping calls on one
	/// instance would therefore overwrite each other's action, parameters and filter settings.
	/// </summary>
	internal sealed class DataBridge : IDataBridge, IDataBridgeFormatting, ITransactional,
        IDataBridgeKeys, IDataBridgeCacheManagement {

        #region Constant Declarations

		private const int XIO_RECORD = 2;
		private const int XIO_HEADER = 1;
		/// <summary>
		/// Sentinel stored in _rnfSettings.Key meaning no record-number range applies to the
		/// current scan. ResetCallState puts it back after every public call.
		/// </summary>
		private const int UNINITIALIZED = -100;
        /// <summary>
        /// Prefix and separator of values written as ___COMMAND___data. ResolveValue hands these to
        /// ProcessCommand, but only during updates.
        /// </summary>
        private const string COMMANDLEADER = "___";
        /// <summary>
        /// Parameter-hash key whose non-empty string value ProcessWhereClause appends to the
        /// caller's filter.
        /// </summary>
        private const string whereClause = "__paramWhereClause";
        /// <summary>
        /// Matches the -1 that String.IndexOf returns when the text is absent.
        /// </summary>
        private const int NOTFOUND = -1;
        /// <summary>
        /// A change to this table makes OnTableChanged reset the connection caches and raise
        /// ConnectionRefreshed.
        /// </summary>
        private const string CustomDescriptionAndSectionsTable = "CTL_TS_SECTIONS";
        /// <summary>
        /// Key under which every DataColumn built by SetupSelectFields holds its TSFieldInfo.
        /// AddRow's column-by-column path reads it back, so it must be set on every column that
        /// path sees.
        /// </summary>
        private const string FIELDINFO_EXTENDEDPROPERTY = "FieldInfo";

        #endregion

        #region Variable Declarations

        /// <summary>
        /// Created by SetupConnectionAndState or TestConnection. It is null before opening and
        /// again after CloseConnection, and most members dereference it without a check.
        /// </summary>
        private Sage.Data.CRE.Transactional.IDataConnection _connection;
        /// <summary>
        /// Read-only cursor over ZZ_SCHEMA_TABLES, used by ValidTableName and GetTableNames.
        /// CreateFile, RaiseConnectionRefreshed and the TableCursor getter recreate it.
        /// </summary>
        private Sage.Data.CRE.Transactional.IDataCursor _tableCursor;

        // assistant classes
        private TSTransaction _transaction;

        // open properties
        private bool _rlsOn = false;
        /// <summary>
        /// Set from OpenOptions.OpenCompatible. Its negation is passed as the third argument of
        /// every CreateCursor call.
        /// </summary>
        private bool _open_compatible = false;
        /// <summary>
        /// Set from OpenOptions.DisableControlFileUpgrade. Its negation becomes UpgradeControlFile
        /// before the connection opens.
        /// </summary>
        private bool _disable_cf_up = false;
        /// <summary>
        /// Set only from OpenOptions.CanWriteOn. ExecuteNonQuery refuses every insert, update and
        /// delete while it is false.
        /// </summary>
        private bool _can_write = false;

        /// <summary>
        /// Remembered so GetSystemConnection can open its second bridge with the same options as
        /// this one.
        /// </summary>
        private OpenOptions _cachedOptions = OpenOptions.None;
        /// <summary>
        /// Created lazily by GetSystemConnection and closed and cleared by CloseConnection.
        /// </summary>
        private IDataBridge _cachedSystemConnection = null;

        /// <summary>
        /// Credentials, folder and connection type are kept by Initialize. SetupConnectionAndState
        /// or TestConnection later copy them onto the new connection.
        /// </summary>
        private string _connectionType = "";
        private string _connectionid = "";
        private string _connectpwd = "";
        private string _dataFolder = "";

        /// <summary>
        /// While true, ExecuteNonQuery queues changed table names in _delayFlushTables instead of
        /// raising TableChanged; FlushCache raises the queued names later.
        /// </summary>
        private bool _delayFlush = false;
        /// <summary>
        /// Each table name is queued at most once, since ExecuteNonQuery checks Contains before
        /// adding; FlushCache empties the queue.
        /// </summary>
        private StringCollection _delayFlushTables = new StringCollection();

		/// <summary>
		/// Static, so one delegate list serves every DataBridge. A handler added through any
		/// instance hears refreshes raised by all of them.
		/// </summary>
		private static ConnectionRefreshedEventHandler _delegateConnectionRefreshed = null;
		/// <summary>
		/// Static locks guard the static delegates. The TableChanged handlers run while
		/// _tableChangedLock is held.
		/// </summary>
		private static readonly object _connectionRefreshedLock = new object();
        private static TableChangedHandler _delegateTableChanged = null;
        private static readonly object _tableChangedLock = new object();

        //cache coherency
        private bool _connectionCacheCoherencyManagerEnabled = true;

        // cursor caching
        private bool _caching = false;
        /// <summary>
        /// Keyed "ReadOnly:" or "Update:" plus the table name, so a select and a write on one table
        /// use different cursors. Filled only while caching is on.
        /// </summary>
        private Hashtable _cachedTableCursors = new Hashtable();

        // field caching
        private Dictionary<string, Dictionary<string, TSFieldInfo>> _cachedFieldInfo = new Dictionary<string, Dictionary<string, TSFieldInfo>>();

        // general variables, have to be cleared out on every run
		private ArrayList _rlsSettings = null;
        /// <summary>
        /// Key is the first and Value the last zero-based scan position to accept, both inclusive;
        /// FilterBuilder.BuildFilters sets them. With Key 2 and Value 4, records 2, 3 and 4 are
        /// accepted. Record 5 is still fetched and rejected before the loop in ExecuteScan breaks.
        /// </summary>
        private DictionaryEntry _rnfSettings = new DictionaryEntry(UNINITIALIZED, 0);
		/// <summary>
		/// Parameter values for the current call, used to substitute table names, filter parameters
		/// and join values; null between calls.
		/// </summary>
		private Hashtable _parameterHash = null;
        /// <summary>
        /// Lock behaviour for the current call after DetermineLockAction has merged in the
        /// transaction's state.
        /// </summary>
        private LockAction _lockAction = LockAction.None;

        // state variables
        private ActionType _action = ActionType.SELECT;
        /// <summary>
        /// Switched to BYKEY_CHANGESONLY by SetupDataFilter when a non-select filter addresses the
        /// record by key. In that mode a record that fails the local filters throws
        /// DataConflictException.
        /// </summary>
        private RecordUpdateMode _updateMode = RecordUpdateMode.NORMAL;
        /// <summary>
        /// PREFILTERING when the cursor took the filter; POSTFILTERING when the filter is applied
        /// afterwards to the filled DataTable with DataTable.Select.
        /// </summary>
        private FilterType _filterType = FilterType.NONE;
        private string _sortClause = "";
        /// <summary>
        /// Derived from the sort clause. It makes StartScan, CorrectScanning and ScanNext walk from
        /// the last record backwards.
        /// </summary>
        private bool _descending = false;

        //selectback variable
        private DataTable _selectBackColumns;


        // table fields cache
        private Dictionary<string, List<string>> _tableFieldsCache = new Dictionary<string, List<string>>();

        #endregion

        #region Nesting Enumerator Declarations

        private enum ActionType { SELECT, INSERT, UPDATE, DELETE };
        private enum RecordUpdateMode { NORMAL, BYKEY_CHANGESONLY };
        private enum FilterType { NONE, PREFILTERING, POSTFILTERING };
        /// <summary>
        /// TestFilterCapability prefers DataFilter when a cursor supports both kinds. DataFilter
        /// and None both go through SetupDataFilter, where None ends up post-filtering.
        /// </summary>
        private enum FilterCapability { FileFilter, DataFilter, None };

        #endregion

        #region Accessor Methods

        /// <summary>
        /// The folder the connection works on, or an empty string when there is no connection.
        /// </summary>
        public string DataFolder {
            get {
                if (_connection != null) {
                    return _connection.DatabaseQualifier;
                }
                return "";
            }
        }

        /// <summary>
        /// Null before OpenConnection and after CloseConnection. OnTableChanged uses it to decide
        /// whether this bridge is open.
        /// </summary>
        public Sage.Data.CRE.Transactional.IDataConnection Transactional {
            get {
                return _connection;
            }
        }

        private Sage.Data.CRE.Transactional.IDataCursor TableCursor {
            get {
                // Reopens the schema cursor whenever it is no longer open, for instance after the
                // connection closed it. It needs _tableCursor to be non-null, so it works only
                // after OpenConnection.
                if (_tableCursor.State != Sage.Data.CRE.Transactional.CursorState.Open) {
                    _tableCursor = _connection.CreateCursor("ZZ_SCHEMA_TABLES", Sage.Data.CRE.Transactional.CursorMode.ReadOnly, !_open_compatible);
                }
                return _tableCursor;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Adding a handler that is already in the invocation list does nothing. Delegate equality
        /// compares target and method, so repeated OpenConnection calls never register
        /// OnTableChanged twice.
        /// </summary>
        public event ConnectionRefreshedEventHandler ConnectionRefreshed {
			add {
				lock(_connectionRefreshedLock) {
					if (_delegateConnectionRefreshed == null) {
						_delegateConnectionRefreshed = value;
					} else {
                        // Snapshot of the current handlers, used only for the Contains check
                        // against the delegate being added.
                        ArrayList currentList = new ArrayList(_delegateConnectionRefreshed.GetInvocationList());
						if (!currentList.Contains(value))
                            _delegateConnectionRefreshed += value;
					}
				}
			}
			remove {
				if (_delegateConnectionRefreshed != null) {
					lock(_connectionRefreshedLock) {
						_delegateConnectionRefreshed -= value;
					}
				}			
			}
		}

        /// <summary>
        /// Same duplicate-suppressing add and locked remove as ConnectionRefreshed, over the static
        /// table-changed delegate.
        /// </summary>
        public event TableChangedHandler TableChanged {
            add {
                lock (_tableChangedLock) {
                    if (_delegateTableChanged == null) {
                        _delegateTableChanged = value;
                    } else {
                        ArrayList currentList = new ArrayList(_delegateTableChanged.GetInvocationList());
                        if (!currentList.Contains(value))
                            _delegateTableChanged += value;
                    }
                }
            }
            remove {
                if (_delegateTableChanged != null) {
                    lock (_tableChangedLock) {
                        _delegateTableChanged -= value;
                    }
                }
            }
        }

        #endregion

        #region IDataBridgeCacheManagement Members

        /// <summary>
        /// Only sets the flag. Tables queued while it was true are raised when FlushCache is
        /// called, whatever the flag is at that point.
        /// </summary>
        public void DelayCacheFlush(bool delay) {
            _delayFlush = delay;
        }

        /// <summary>
        /// Refreshes this bridge's cursors and raises ConnectionRefreshed first. It then raises
        /// TableChanged once per queued table and empties the queue, even when no handler is
        /// subscribed.
        /// </summary>
        public void FlushCache() {
            RaiseConnectionRefreshed();
            lock (_tableChangedLock) {
                if (_delegateTableChanged != null) {
                    foreach (string table in _delayFlushTables) {
                        _delegateTableChanged(this, table);
                    }
                }
            }
            _delayFlushTables.Clear();
        }

        #endregion

        #region Public Methods

        public string GetTableName(string path, string recordType) {
            return TableNameServices.GetTableName(path, recordType);
        }

        /// <summary>
        /// Builds a connection the same way SetupConnectionAndState does, but only calls
        /// TestConnection on it. It does not open it, create the schema cursor or transaction
        /// helper, or apply the control-file and cache-coherency settings. _connection stays set
        /// afterwards.
        /// </summary>
        public void TestConnection(string datafolder, string connectiontype, string username, string password, OpenOptions options) {
            Initialize(datafolder, connectiontype, username, password, options);

            _connection = ConnectionFactory.CreateConnection(_connectionType);
            _connection.DatabaseQualifier = PathRegistrar.ResolveUrl(_dataFolder);
            _connection.Password = _connectpwd;
            _connection.UserID = _connectionid;

            _connection.TestConnection();
        }
            
        /// <summary>
        /// Sets up an open connection with the properties passed in. If the TSMarshal_x86.dll cannot set the properties,
        /// such as build number, an exception is thrown. Once the connection is made, all operations
        /// using the OpenConnection()-returned connection will operate as flagged within the open common properties.
        /// </summary>
        /// <param name="datafolder">The relative data path.</param>
        /// <param name="connectiontype">.NET, QA, etc. .NET by default.</param>
        /// <param name="username">A username to connect with.</param>
        /// <param name="password">Password of the user.</param>
        /// <param name="options">Open options of connection</param>
        public void OpenConnection(string datafolder, string connectiontype, string username, string password, OpenOptions options) {
            // Initialize must run first because SetupConnectionAndState reads the folder, type,
            // credentials and option flags it stores.
            Initialize(datafolder, connectiontype, username, password, options);
            
            SetupConnectionAndState();
			// Subscribes only after the connection exists, since OnTableChanged compares
			// DataFolder. The event is static, so this bridge reacts to table changes raised by
			// any bridge.
			TableChanged += new TableChangedHandler(OnTableChanged);
		}

        /// <summary>
        /// The first call opens a second bridge on folder "local" with connection type "System". It
        /// reuses this connection's user, password and open options, and later calls return that
        /// same instance until CloseConnection.
        /// </summary>
        public IDataBridge GetSystemConnection() {
            if (_cachedSystemConnection == null) {
                _cachedSystemConnection = new DataBridge();
                _cachedSystemConnection.OpenConnection("local", "System", _connection.UserID, _connection.Password, _cachedOptions);
            }
            return _cachedSystemConnection;
        }

        /// <summary>
        /// From now on GetCursor keeps the cursors it creates and CloseCursor leaves them open for
        /// reuse by later scans of the same table and mode.
        /// </summary>
        public void StartCursorCaching() {
            _caching = true;
        }

        /// <summary>
        /// Turning caching off also closes and forgets every cached cursor.
        /// </summary>
        public void StopCursorCaching() {
            _caching = false;
            CloseCachedCursors();
        }

		/// <summary>
		/// Closes an open connection to a database. Writes go through at write time, so no commits are necessary. Bascially,
		/// all it does is close out the connection that we have lying open.
		/// </summary>
		public void CloseConnection() {
            // Removal matches the delegate added in OpenConnection because delegates compare equal
            // by target and method.
            TableChanged -= new TableChangedHandler(OnTableChanged);
            if (_tableCursor != null) {
                _tableCursor.Close();
                _tableCursor = null;
            }
            // Cached cursors are closed before the connection they belong to is closed further
            // down.
            StopCursorCaching();
            if (_cachedSystemConnection != null) {
                _cachedSystemConnection.CloseConnection();
                _cachedSystemConnection = null;
            }
            if (_connection != null) {
                _connection.Close();
                _connection = null;
            }
		}

        /// <summary>
        /// After the file is created, the schema cursor is reopened and the transaction helper
        /// replaced, both on the current connection.
        /// </summary>
        public void CreateFile(string fileName, string dictionaryName, int fileCode) {
            _connection.CreateFile(fileName, dictionaryName, fileCode);

            _tableCursor.Close();
            _tableCursor = _connection.CreateCursor("ZZ_SCHEMA_TABLES", Sage.Data.CRE.Transactional.CursorMode.ReadOnly, !_open_compatible);
            _transaction = new TSTransaction(_connection, _open_compatible);
        }

		/// <summary>
		/// Formats a field, if the connection has enabled it. Otherwise, just returns the text passed in.
		/// </summary>
		/// <param name="code">Code of the field to format.</param>
        /// <param name="sectionnumber">Number of sections for the field.</param>
		/// <param name="text">Data to send to the formatter.</param>
		/// <returns>A string of the now correctly formatted field.</returns>
        public string FormatField(int code, int sectionnumber, string text, bool format) {
            string fieldtext = text;
            // A formatter is requested from the connection on every call. When it returns null the
            // text comes back unchanged, and format false calls UnformatField instead of
            // FormatField.
            Sage.Data.CRE.Transactional.IDataFormat formatter = _connection.CreateFormatter();
				
            if (formatter != null) {
                fieldtext = format ? formatter.FormatField(code, sectionnumber, text) : formatter.UnformatField(code, sectionnumber, text);
            }
			
            return fieldtext;
		}				

        public string GetSection(int fieldCode, int sectionNumber, int section, string text) {
			string fieldtext = text;
            // Returns the input text unchanged when the connection supplies no formatter.
            Sage.Data.CRE.Transactional.IDataFormat formatter = _connection.CreateFormatter();
				
            if (formatter != null) {
                fieldtext = formatter.GetSection(fieldCode, sectionNumber, section, text);
            }
			
            return fieldtext;
		}

        public int GetSectionCount(int fieldCode) {
			int sectionNum = 0;
            // Returns 0 when the connection supplies no formatter.
            Sage.Data.CRE.Transactional.IDataFormat formatter = _connection.CreateFormatter();
				
            if (formatter != null) {
                sectionNum = formatter.GetNumSections(fieldCode);
            }
			
            return sectionNum;
        }

        public bool ValidTableName(string tablename) {
            // Positions the shared schema cursor with an exact-match fetch on TABLE_NAME. Every
            // check therefore moves that cursor, which GetTableNames also walks.
            TableCursor.RecordBuffer["TABLE_NAME"] = tablename;
            return TableCursor.FetchEQ();
        }

        /// <summary>
        /// Always returns a one-column COUNT table: with no rows for an unknown table name,
        /// otherwise with a single row holding the count.
        /// </summary>
        public DataTable GetRecordCount(string tableName) {
            DataTable myTable = new DataTable(tableName);
            myTable.Columns.Add("COUNT", typeof(int));

            if (! ValidTableName(tableName)) {
                return myTable;
            }

            int recordcount = 0;
            
            using (Sage.Data.CRE.Transactional.IDataCursor tableCursor = _connection.CreateCursor(tableName, Sage.Data.CRE.Transactional.CursorMode.ReadOnly, !_open_compatible)) {
                Sage.Data.CRE.Transactional.IDataCursorEx cursorEx = tableCursor as Sage.Data.CRE.Transactional.IDataCursorEx;
                if (cursorEx != null) {
                    // FetchCount is used when the cursor offers it; otherwise the records are
                    // counted one by one from FetchFirst to the end.
                    recordcount = cursorEx.FetchCount();
                } else {
                    bool hasData = tableCursor.FetchFirst();
                    recordcount = 0;
                    while (hasData) {
                        recordcount++;
                        hasData = tableCursor.FetchNext();
                    }
                }

                tableCursor.Close();
                myTable.Rows.Add(new Object[]{recordcount});
            }

            return myTable;
        }

        public ArrayList GetFields(string tablename) {
            ArrayList retval = new ArrayList();
            // A temporary read-only cursor is opened only to read the schema; the cached GetFields
            // overload does the work.
            using (Sage.Data.CRE.Transactional.IDataCursor tableCursor = _connection.CreateCursor(tablename, Sage.Data.CRE.Transactional.CursorMode.ReadOnly, !_open_compatible)) { 
                retval = GetFields(tableCursor, tablename);
                tableCursor.Close();
            }
            return retval;
        }

        public void GetFieldDefSchema(DataTable table) {
            // Reads the public fields of FieldDef through reflection. Each must carry exactly one
            // FieldAttribute, or the method throws. Fields whose attribute is marked Internal are
            // skipped, and the others become columns captioned with the attribute's Name.
            FieldInfo[] fields = (new FieldDef()).GetType().GetFields();
            FieldAttribute[] customattributes;
            DataColumn column;

            foreach(FieldInfo field in fields) {
                customattributes = (FieldAttribute[]) field.GetCustomAttributes(typeof(FieldAttribute), false);

                if ((customattributes.Length == 1) && (! customattributes[0].Internal)) {
                    column = table.Columns.Add(field.Name, field.FieldType);
                    column.Caption = customattributes[0].Name;
                } else if (customattributes.Length != 1) {
                    throw new SystemStoredProcedureException("Illegal number of attributes per field");
                }
            }
        }

        /// <summary>
        /// Gets data about a table field, including name, length, decimals, data type, and CSort.
        /// This is used to build the field data tables.
        /// </summary>
        /// <returns>A TSFieldInfo describing the properties of the field name.</returns>
        public ITSFieldInfo GetFieldObject(string tableName, string fieldName) {
            return GetFieldObject(null, tableName, fieldName);
        }
        /// <summary>
        /// Results are cached per table and field name. DEFAULT_VALUES gets an empty TSFieldInfo,
        /// and NOTES and LINKS get a string field of length 100000 with a resource description.
        /// Other names are read from the schema of the given cursor, or of a temporary cursor when
        /// none is given.
        /// </summary>
        private TSFieldInfo GetFieldObject(Sage.Data.CRE.Transactional.IDataCursor cursor, string tableName, string fieldName) {
            if (!_cachedFieldInfo.ContainsKey(tableName)) {
                _cachedFieldInfo.Add(tableName, new Dictionary<string, TSFieldInfo>());
            }
            Dictionary<string, TSFieldInfo> fieldHash = _cachedFieldInfo[tableName];

            if (!fieldHash.ContainsKey(fieldName)) {
                TSFieldInfo fieldInfo = null;
                if (fieldName == DataProviderConstants.DEFAULT_VALUES) {
                    fieldInfo = new TSFieldInfo();
                } else if (fieldName == DataProviderConstants.NOTES || fieldName == DataProviderConstants.LINKS) {
                    fieldInfo = new TSFieldInfo();
                    fieldInfo.DataType = typeof(string);
                    fieldInfo.Name = fieldName;
                    fieldInfo.Description = fieldName == DataProviderConstants.LINKS ? ProviderResources.Links : ProviderResources.Notes;
                    fieldInfo.Length = 100000;
                } else if (cursor == null) {
                    try {
                        using (Sage.Data.CRE.Transactional.IDataCursor tableCursor = _connection.CreateCursor(tableName, Sage.Data.CRE.Transactional.CursorMode.ReadOnly, !_open_compatible)) {
                            // With a temporary cursor an unknown field yields null. Null is not
                            // cached, so the next request for that name opens a cursor again.
                            if (tableCursor.RecordBuffer.FieldSchema.IsValidFieldName(fieldName)) {
                                fieldInfo = new TSFieldInfo(tableCursor.RecordBuffer.FieldSchema, string.Empty, fieldName);
                            }
                            tableCursor.Close();
                        }
                    } catch (Exception e) {
                        // Any failure while opening the cursor or reading the schema is rethrown
                        // with the table, the field and the inner message.
                        throw new DataBridgeBaseException(string.Format(ProviderResources.UnableToRetrieveFieldInformation, tableName, fieldName, e.Message), e);
                    }
                } else {
                    // With a caller-supplied cursor no validity check is made; an unknown name
                    // surfaces as whatever the TSFieldInfo constructor throws.
                    fieldInfo = new TSFieldInfo(cursor.RecordBuffer.FieldSchema, string.Empty, fieldName);
                }
                if (fieldInfo != null) {
                    fieldHash.Add(fieldName, fieldInfo);
                }
            }
            if (!fieldHash.ContainsKey(fieldName)) {
                return null;
            }

            return fieldHash[fieldName];
        }

        public DataTable ExecuteScan(string tablename, string filters, 
            Hashtable parameterHash, Hashtable tableAliases, StringCollection selectFields, Hashtable fieldAliases, 
            LockAction lockAction) {
            // Same scan with an empty sort clause, which leaves the index choice to the filters
            // and scans in ascending order.
            return this.ExecuteScan(tablename, filters, parameterHash, tableAliases, selectFields, fieldAliases, lockAction, "");
        }

        public DataTable ExecuteScan(string tablename, string filters, 
            Hashtable parameterHash, Hashtable tableAliases, StringCollection selectFields, Hashtable fieldAliases,
			LockAction lockAction, string sortClause) {

            DataTable dataTable = null;

            // These per-call fields must be set before any helper runs; the finally block below
            // clears them through ResetCallState.
            _parameterHash = parameterHash;
            _lockAction = DetermineLockAction(lockAction);
            _action = ActionType.SELECT;
            _sortClause = sortClause;
            // The __paramWhereClause parameter is merged in before the sort direction and any
            // table split are worked out.
            filters = ProcessWhereClause(filters, parameterHash);

            _descending = FilterBuilder.DescendingSort(_sortClause);

            try {
                int recordsAffected = 0;

                // no tablename, call for multiple tables (joins)
                string[] tableList = tablename.Split(',');
                // Collects the result tables' names after alias renaming, in scan order, for
                // JoinTables.
                ArrayList joinedTables = new ArrayList();
                
                // two tables means we have a join
                if (tableList.Length >= 2) {
                    // adjust the filters in case we are joining tables together - this makes joins faster
                    // by adding clause that we are are setting the other table's column to a constant value
                    string smartJoinFilters = filters;
                    // Any " OR " in the filter turns off the constant-value rewrite. The empty
                    // smartJoinFilters then also makes JoinTables take the cross-join path. An
                    // empty filter has the same effect.
                    if (smartJoinFilters.ToUpper().Contains(" OR ")) {
                        smartJoinFilters = "";
                    }

                    ArrayList resultSets = new ArrayList();
                    Dictionary<string, DataTable> tempResultHash = new Dictionary<string, DataTable>();
                    // Tables are scanned in the listed order, so a later table's filter can use a
                    // value from an earlier table that returned at most one row.
                    foreach (string table in tableList) {
                        dataTable = ExecuteModifiedScan(table, 
                            RewriteJoinFilters(table, tempResultHash, smartJoinFilters), 
                            new ArrayList(tableList), tableAliases, selectFields, out recordsAffected);
                        SetAliasTableName(dataTable, table, tableAliases);
                        resultSets.Add(dataTable);
                        // Keyed by the result table's name after alias renaming. Listing the same
                        // name twice makes Dictionary.Add throw an ArgumentException.
                        tempResultHash.Add(dataTable.TableName, dataTable);
                        joinedTables.Add(dataTable.TableName);
                    }
                    // JoinTables replaces the first two result sets with their join on each pass,
                    // so an ordinary join needs one pass less than there are tables. The
                    // cross-join path reduces everything in its first pass.
                    while (resultSets.Count > 1) {
                        dataTable = JoinTables(resultSets, filters, smartJoinFilters.Length == 0, joinedTables, selectFields, out recordsAffected);
                    }

                // one table means we have a single table search	
                } else if (tableList.Length == 1) {
                    string realTableName = tablename;
                    if (tableAliases != null) {
                        // An alias with no entry in tableAliases is used as the real table name.
                        realTableName = tableAliases[tablename] == null ? tablename : (string)tableAliases[tablename];
                    }
                    dataTable = ExecuteScan(realTableName, filters, selectFields, null, out recordsAffected);
                }

            } catch (Sage.Data.CRE.Transactional.TSMarshalDataException e) {
                // These do not wrap exceptions because they work against the subclasses of
                // SecurityException.	
                if( e.GetErrorCode() == tsErrorCodes.NO_ACCESS_TO_FILE ) {
                    // A missing file permission and an out-of-memory code become SecurityException
                    // and OutOfMemoryException. Every other code is rethrown as it is.
                    throw new SecurityException( e.Message, e );
                }
                if( e.GetErrorCode() == tsErrorCodes.NO_MEMORY ) {
                    throw new OutOfMemoryException(e.Message, e);
                }

                throw e;

            } finally {
                // change column names that are just "aliases" of global column names.
                if (fieldAliases != null && fieldAliases.Count > 0 && dataTable != null) {
                    foreach (DataColumn column in dataTable.Columns) {
                        if (fieldAliases.ContainsKey(column.ColumnName)) {
                            column.ColumnName = fieldAliases[column.ColumnName].ToString();
                        }
                    }
                }

                // Clears the per-call fields after the alias renaming, whatever the outcome of the
                // call.
                ResetCallState();

            }

            return dataTable;
        }

        public void ExecuteNonQuery(string tablename, string filters, 
            Hashtable parameterHash, Hashtable values, QueryType querytype, out int recordsAffected) {
            // Same call without a select-back table, so nothing is read back after inserts and
            // updates.
            ExecuteNonQuery(tablename, filters, parameterHash, values, querytype, null, out recordsAffected);
        }

        public void ExecuteNonQuery(string tablename, string filters,
            Hashtable parameterHash, Hashtable values, QueryType querytype, DataTable selectBackColumns, out int recordsAffected) {

            string[] tableList = tablename.Split(',');
            recordsAffected = 0;

            _parameterHash = parameterHash;
            // The select-back table is filled by SetValues and cleared again by ResetCallState at
            // the end of the call.
            _selectBackColumns = selectBackColumns;

            try {
                recordsAffected = 0;

                // Starts from SELECT so that any query type other than Insert, Delete or Update is
                // caught by the check below.
                _action = ActionType.SELECT;

                switch (querytype) {
                    case QueryType.Insert:
                        _action = ActionType.INSERT;
                        break;
                    case QueryType.Delete:
                        _action = ActionType.DELETE;
                        break;
                    case QueryType.Update:
                        _action = ActionType.UPDATE;
                        break;
                }

                if (_action == ActionType.SELECT) {
                    throw new InvalidOperationException("Invalid argument, ACTIONTYPE.SELECT");
                }
                // Write permission comes only from the CanWriteOn open option, so the check fails
                // before any cursor is opened.
                if (!_can_write) {
                    throw new InvalidOperationException("You do not have write permission.");
                }
                if (tableList.Length >= 2) {
                    int tableRecordsAffected;
                    foreach (string table in tableList) {
                        // Each listed table gets its own pass with the filter and values that
                        // belong to it, and the affected counts are added up.
                        ExecuteModifiedNonQuery(table, filters, new ArrayList(tableList), 
                            values, out tableRecordsAffected);
                        recordsAffected += tableRecordsAffected;
                    }
                } else if (tableList.Length == 1) {
                    // A single table goes straight to the scan without alias lookup or select
                    // fields, using the caller's values.
                    ExecuteScan(tablename, filters, null, values, out recordsAffected);
                }

            } catch (Sage.Data.CRE.Transactional.TSMarshalDataException e) {
                // These do not wrap exceptions because they work against the subclasses of
                // SecurityException.	
                if (e.GetErrorCode() == tsErrorCodes.NO_ACCESS_TO_FILE) {
                    throw new SecurityException(e.Message, e);
                }
                if (e.GetErrorCode() == tsErrorCodes.NO_MEMORY) {
                    throw new OutOfMemoryException(e.Message, e);
                }

                throw e;
            } finally {
                // Call state is cleared before handlers run, so a handler that calls back into
                // this bridge starts from a clean state.
                ResetCallState();

                lock (_tableChangedLock) {
                    // Raised only when at least one record changed, and then for every table named
                    // in the request, not only those actually modified.
                    if (recordsAffected > 0 && _delegateTableChanged != null) {
                        foreach (string table in tableList) {
                            // With delayed flushing each table name is queued once for FlushCache
                            // instead of being raised now.
                            if (_delayFlush) {
                                if (!_delayFlushTables.Contains(table)) {
                                    _delayFlushTables.Add(table);
                                }
                            } else {
                                _delegateTableChanged(this, table);
                            }
                        }
                    }
                }
            }
        }

        public ITSTransaction GetTransaction() {
            return _transaction;
        }

        /// <summary>
        /// Walks the whole schema table through the TableCursor property, which reopens the cursor
        /// if it has been closed.
        /// </summary>
        public string[] GetTableNames() {
            ArrayList tableNames = new ArrayList();
            for (bool continueRead = TableCursor.FetchFirst(); continueRead; continueRead = TableCursor.FetchNext()) {
                tableNames.Add(TableCursor.RecordBuffer["TABLE_NAME"]);
            }
            return tableNames.ToArray(typeof(string)) as string[];
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Examples: filters "A = 1" with a where-clause parameter "B = 2" gives "A = 1 and (B =
        /// 2)". An empty filter gives "B = 2", and a missing or empty parameter returns the filter
        /// unchanged. filters must not be null.
        /// </summary>
        private string ProcessWhereClause(string filters, Hashtable parameterHash) {
            string returnVal = filters;
            if (parameterHash != null && parameterHash.ContainsKey(whereClause) && parameterHash[whereClause] != null && parameterHash[whereClause].ToString().Length > 0) {
                if (filters.Length > 0) {
                    returnVal = string.Format(CultureInfo.CurrentCulture, "{0} and ({1})", filters, parameterHash[whereClause].ToString());
                } else {
                    returnVal = parameterHash[whereClause].ToString();
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Central per-table worker. On SELECT it returns a filled DataTable. On INSERT, UPDATE and
        /// DELETE it writes through the same cursor and counts the records changed, and the caller
        /// gets null. The filter, range and lock decisions come from the per-call fields.
        /// </summary>
        private DataTable ExecuteScan(string tablename, string filters, StringCollection selectFields, Hashtable values, out int recordsAffected) {
            recordsAffected = 0;
            bool pushDown = false;

            // The table name is passed through FilterBuilder.GetValue with the call's parameters
            // before it is used anywhere.
            tablename = (string)FilterBuilder.GetValue(tablename, _parameterHash);

            // manage locking through IDataRecordLock, as far as transactional control is concernted
            if (_action == ActionType.SELECT && _transaction.InTransaction() && _transaction.LockAction == LockAction.BeginTransaction) {
                // add this cursor to seminfo 
                _transaction.AddTableCursor(tablename);
            }

            // determine if we are getting default values or just plain data
            bool gettingDefaults = GettingDefaults(selectFields);
            // Worked out before the defaults case clears the list, so a DEFAULT_VALUES request
            // fills its row column by column.
            bool allColumns = AllColumns(selectFields);
            // Clears the caller's collection, so SetupTable builds columns for every field of the
            // table.
            if (gettingDefaults) {
                selectFields.Clear();
            }

            // this means we are inserting into a nonactive range - but we still setup the table because we are going to call SelectBack
            // to get this row back in the application
            DataTable returnTable = null;
            // Comes from the cache or is freshly created; either way StartScan repositions it
            // before the loop.
            Sage.Data.CRE.Transactional.IDataCursor cursor = GetCursor(tablename);

            try {
                if (_action == ActionType.SELECT) {
                    // Only selects build a result table; write actions run with returnTable null
                    // and ExecuteScan returns null for them.
                    returnTable = SetupTable(cursor, tablename, selectFields);
                }

                // if we have no records in a non-insert, this method should return empty
                Sage.Data.CRE.Transactional.IDataCursorEx cursorEx = cursor as Sage.Data.CRE.Transactional.IDataCursorEx;
                // A select on an empty table returns the column-only table at once. Default-value
                // requests are exempt because they need no stored record.
                if (cursorEx != null && _action == ActionType.SELECT && ! gettingDefaults && cursorEx.FetchCount() == 0) {
                    return returnTable;
                }
                
                // if lock action is UnlockRecords, note that this should only be instantiated via the 
                // SelectRecordsWithUnlock extended stored procedure
                Sage.Data.CRE.Transactional.IDataRecordLock recordLock = cursor as Sage.Data.CRE.Transactional.IDataRecordLock;
                // The unlock path releases every record lock on the cursor and frees its note and
                // link attachments without scanning. It returns the column-only table.
                if (_lockAction == LockAction.UnlockRecords && recordLock != null) {
                    recordLock.UnlockAllRecords();
                    Sage.Data.CRE.Transactional.IDataAttachments dataAttachments = cursor as Sage.Data.CRE.Transactional.IDataAttachments;
                    if (dataAttachments != null) {
                        dataAttachments.FreeAttachment(Sage.Data.CRE.Transactional.AttachmentType.Notes);
                        dataAttachments.FreeAttachment(Sage.Data.CRE.Transactional.AttachmentType.Links);
                    }
                    return returnTable;
                }

                // certain optimized functions
                if (cursorEx != null)  {
                    // defaults (getting this from SelectBack)
                    if (gettingDefaults) {
                        // With IDataCursorEx the defaults are fetched into the buffer and returned
                        // as a single row. Without it, the scan below stops after its first record
                        // instead.
                        cursorEx.FetchDefaults();
                        AddRow(ref returnTable, cursor, allColumns);
                        return returnTable;
                    }
                }
                
                // set up filters if necessary
                _filterType = FilterType.NONE;

                ArrayList localFilters;
                Hashtable currentValues;
                bool moreData;
                int recnum;
                try {
                    // The index is first picked from the sort clause; SetupDataFilter may change
                    // it again based on the filters.
                    ChooseInitialIndex(cursor);

                    localFilters = new ArrayList();
                    currentValues = new Hashtable();
                    SetupFilters(cursor, filters, ref currentValues, ref localFilters, ref values, ref returnTable, ref pushDown);

                    // Record-level security is enabled only for the scan and switched off in the
                    // finally block below.
                    EnableSecurity(cursor);

                    // start the acceptance loop
                    moreData = StartScan(cursor);
                    // Zero-based position in scan order, compared against the _rnfSettings range.
                    recnum = 0;

                    // An insert ignores the scanned position: it loads defaults when the cursor
                    // can, writes the values, inserts and reports exactly one record.
                    if (_action == ActionType.INSERT) {
                        if (cursorEx != null) {
                            cursorEx.FetchDefaults();
                        }
                        SetValues(cursor, values);
                        recordsAffected = 1;
                    } else {
                        // double fetch necessary for local filtering
                        if (_filterType == FilterType.PREFILTERING) {
                            // Prefiltering needs the current record fetched again through the
                            // filter before the first test.
                            moreData = CorrectScanning(cursor);
                        }

                        while (moreData) {
                            switch (_action) {
                                case ActionType.SELECT:
                                    if (MeetsCriteria(cursor, recnum)) {
                                        // Records accepted inside a transaction that locks records
                                        // are locked one by one as they are added.
                                        if (_lockAction == LockAction.BeginTransaction && recordLock != null) {
                                            recordLock.LockRecord();
                                        }
                                        AddRow(ref returnTable, cursor, allColumns);
                                        recordsAffected++;
                                    }
                                    break;
                                case ActionType.DELETE:
                                    Hashtable localCurrentValues = new Hashtable();
                                    // In key mode, localCurrentValues receives the record's values
                                    // as the local filters saw them.
                                    if (MeetsCriteria(cursor, recnum, localFilters, ref localCurrentValues)) {
                                        DeleteRow(cursor);
                                        recordsAffected++;
                                    } else if (_updateMode == RecordUpdateMode.BYKEY_CHANGESONLY) {
                                        // A keyed record that fails the local filter throws
                                        // DataConflictException. It carries the record's current
                                        // values, the requested values and the key values taken
                                        // from the filter.
                                        throw new DataConflictException(localCurrentValues, values, currentValues);
                                    }
                                    break;
                                case ActionType.UPDATE:
                                    Hashtable localCurrentValuesforupdate = new Hashtable();
                                    if (MeetsCriteria(cursor, recnum, localFilters, ref localCurrentValuesforupdate)) {
                                        SetValues(cursor, values);
                                        recordsAffected++;
                                    } else if (_updateMode == RecordUpdateMode.BYKEY_CHANGESONLY) {
                                        throw new DataConflictException(localCurrentValuesforupdate, values, currentValues);
                                    }
                                    break;
                            }
                            // Stops once the position passes the range end. With Value 4 the scan
                            // halts after testing position 5, which MeetsCriteria has already
                            // rejected.
                            if ((int)_rnfSettings.Key != UNINITIALIZED && recnum > (int)_rnfSettings.Value) {
                                break;
                            }
                            // common statement
                            moreData = ScanNext(cursor);
                            recnum++;
                            // Only reached for default requests on cursors without IDataCursorEx,
                            // where the first record alone supplies the row.
                            if (gettingDefaults) {
                                break;
                            }
                        }
                    }
                } finally {
                    // Security is turned off even when the scan threw. Post-filtering then
                    // replaces the table with a filtered copy whose extra filter columns have been
                    // removed.
                    DisableSecurity(cursor);

                    // reset view to view local table changes
                    if (returnTable != null) {
                        returnTable.AcceptChanges();
                        if (_filterType == FilterType.POSTFILTERING) {
                            returnTable = PerformPostFiltering(returnTable, selectFields, filters);
                        }
                    }
                }
            } finally {
                // Closes the BeginLoadData started in SetupTable. The cursor is released unless
                // caching keeps it.
                if (returnTable != null) {
                    returnTable.EndLoadData();
                }
                CloseCursor(cursor);
            }

            return returnTable;
        }

        /// <summary>
        /// With caching on, the cursor stays open in _cachedTableCursors. It is closed later by
        /// StopCursorCaching or by a connection refresh.
        /// </summary>
        private void CloseCursor(Sage.Data.CRE.Transactional.IDataCursor cursor) {
            if (!_caching) {
                cursor.Close();
                cursor.Dispose();
                cursor = null;
            }
        }

        private Sage.Data.CRE.Transactional.IDataCursor GetCursor(string tableName) {
            Sage.Data.CRE.Transactional.IDataCursor cursor = null;

            // Separate cache entries for read-only and update modes, because CreateCursor opens
            // the cursor in the mode of the current action.
            string cacheKey = (_action == ActionType.SELECT ? "ReadOnly:" : "Update:") + tableName;
            if (_caching) {
                cursor = _cachedTableCursors[cacheKey] as Sage.Data.CRE.Transactional.IDataCursor;
            }

            if (cursor == null) {
                cursor = CreateCursor(tableName);
                if (_caching) {
                    _cachedTableCursors.Add(cacheKey, cursor);
                }
            }
            
            return cursor;
        }

        /// <summary>
        /// Takes the table as ref but never reassigns it, so the caller's reference is unchanged.
        /// </summary>
        private void AddRow(ref DataTable sourceTable, Sage.Data.CRE.Transactional.IDataCursor cursor, bool allColumns) {
            if (allColumns) {
                // The whole record buffer is copied by position into an array sized to the table's
                // column count. Notes and links are then filled by name when those columns exist.
                object[] values = new object[sourceTable.Columns.Count];
                cursor.RecordBuffer.GetValues(values);
                DataRow newRow = sourceTable.Rows.Add(values);

                Sage.Data.CRE.Transactional.IDataAttachments dataAttachments = cursor as Sage.Data.CRE.Transactional.IDataAttachments;
                if (dataAttachments != null && dataAttachments.HasAttachments()) {
                    if (sourceTable.Columns.Contains(DataProviderConstants.LINKS)) {
                        GetAttachment(cursor, newRow, sourceTable.Columns[DataProviderConstants.LINKS]);
                    }
                    if (sourceTable.Columns.Contains(DataProviderConstants.NOTES)) {
                        GetAttachment(cursor, newRow, sourceTable.Columns[DataProviderConstants.NOTES]);
                    }
                }

            } else {
                // The per-column path reads each column's TSFieldInfo. Attachment columns are
                // filled through GetAttachment and the others by field name from the record
                // buffer.
                DataRow newRow = sourceTable.NewRow();

                foreach (DataColumn column in sourceTable.Columns) {
                    if (((TSFieldInfo)column.ExtendedProperties[FIELDINFO_EXTENDEDPROPERTY]).IsAttachmentOrLink) {
                        GetAttachment(cursor, newRow, column);
                    } else {
                        newRow[column] = cursor.RecordBuffer[column.ColumnName];
                    }
                }
                if (newRow != null) {
                    sourceTable.Rows.Add(newRow);
                }
            }
        }

        private void GetAttachment(Sage.Data.CRE.Transactional.IDataCursor cursor, DataRow row, DataColumn column) {
            Sage.Data.CRE.Transactional.IDataAttachments attachments = cursor as Sage.Data.CRE.Transactional.IDataAttachments;
            if (attachments != null) {
                // The attachment is requested with locking when the call runs with
                // BeginTransaction.
                ArrayList attachmentData = attachments.GetAttachment(GetAttachmentType(column.ColumnName), _lockAction == LockAction.BeginTransaction);
                if (GetAttachmentType(column.ColumnName) == Sage.Data.CRE.Transactional.AttachmentType.Links) {
                    // Link entries are joined with '|', so a record with links a and b yields
                    // "a|b".
                    row[column] = string.Join("|", (string[])attachmentData.ToArray(typeof(string)));
                } else if (GetAttachmentType(column.ColumnName) == Sage.Data.CRE.Transactional.AttachmentType.Notes && attachmentData.Count > 0) {
                    // Only the first notes entry is stored; with no entries the cell keeps its
                    // current value.
                    row[column] = attachmentData[0];
                }
            }
       }

        /// <summary>
        /// Reverses GetAttachment's link format: "a|b" becomes "a", NUL, "b" before PutAttachment.
        /// A null value is written as an empty string, and on updates the result passes through
        /// ResolveValue first.
        /// </summary>
        private void SetAttachment(Sage.Data.CRE.Transactional.IDataCursor cursor, string key, Hashtable values) {
            Sage.Data.CRE.Transactional.IDataAttachments attachments = cursor as Sage.Data.CRE.Transactional.IDataAttachments;
            if (attachments != null) {
                string attachmentData = values[key] == null ? "" : values[key].ToString();

                if (GetAttachmentType(key) == Sage.Data.CRE.Transactional.AttachmentType.Links) {
                    attachmentData = string.Join("\0", attachmentData.Split('|'));
                }
                
                attachments.PutAttachment(GetAttachmentType(key), ResolveValue(cursor, attachmentData).ToString());
            } else {
                throw new DataBridgeBaseException(ProviderResources.AttachmentsNotSupportedOnTable);
            }
        }
       
        private void SetValues(Sage.Data.CRE.Transactional.IDataCursor cursor, Hashtable values) {
            bool setAttachment = false;
            // The cast requires the cursor to implement IDataChange; CreateCursor opens write
            // actions in Update mode for this.
            Sage.Data.CRE.Transactional.IDataChange dataChange = (Sage.Data.CRE.Transactional.IDataChange)cursor;

            foreach (string key in values.Keys) {
                if (key == DataProviderConstants.NOTES || key == DataProviderConstants.LINKS) {
                    SetAttachment(cursor, key, values);
                    setAttachment = true;
                } else {
                    // Each value passes through ResolveValue, which leaves it alone unless the
                    // action is UPDATE and it carries the command prefix.
                    cursor.RecordBuffer[key] = ResolveValue(cursor, values[key]);
                }
            }

            if (_action == ActionType.INSERT) {
                dataChange.Insert();
                // After the insert, notes and links are put once more; this second pass runs only
                // when the first loop wrote any.
                if (setAttachment) {
                    foreach (string key in values.Keys) {
                        if (key == DataProviderConstants.NOTES || key == DataProviderConstants.LINKS) {
                            SetAttachment(cursor, key, values);
                        }
                    }
                }

                // One select-back row is appended per written record, read after the insert or
                // update so it shows the stored values.
                if (_selectBackColumns != null) {
                    FillSelectBackColumns(cursor);
                }

            } else if (_action == ActionType.UPDATE) {
                dataChange.Update();

                if (_selectBackColumns != null) {
                    FillSelectBackColumns(cursor);
                }    
            } 
        }

        private void DeleteRow(Sage.Data.CRE.Transactional.IDataCursor cursor) {
            Sage.Data.CRE.Transactional.IDataChange dataChange = (Sage.Data.CRE.Transactional.IDataChange)cursor;
            dataChange.Delete();
        }

        /// <summary>
        /// Every select-back column name must be a field of the record buffer, since values are
        /// read by name.
        /// </summary>
        private void FillSelectBackColumns(Sage.Data.CRE.Transactional.IDataCursor cursor) {
            if (_selectBackColumns != null) {
                DataRow row = _selectBackColumns.NewRow();
                foreach (DataColumn column in _selectBackColumns.Columns) {
                    row[column] = cursor.RecordBuffer[column.ColumnName];
                }
                _selectBackColumns.Rows.Add(row);
            }
        }

        /// <summary>
        /// Only NOTES and LINKS map to an attachment type; any other name throws.
        /// </summary>
        private Sage.Data.CRE.Transactional.AttachmentType GetAttachmentType(string type) {
            if (type == DataProviderConstants.NOTES) {
                return Sage.Data.CRE.Transactional.AttachmentType.Notes;
            } else if (type == DataProviderConstants.LINKS) {
                return Sage.Data.CRE.Transactional.AttachmentType.Links;
            } else {
                throw new DataBridgeBaseException("Internal Error: Illegal attachment type");
            }
        }

        /// <summary>
        /// Sets up the select, update, and since the properties of the DataTable are depending on the query,
        /// insert, tables properly.
        /// </summary>
        /// <param name="cursor">The cursor being used to access the data.</param>
        /// <param name="dataTable">The table whose columns are being altered.</param>
        /// <param name="selectFields">The fields to add as columns; all fields when empty.</param>
        private void SetupSelectFields(Sage.Data.CRE.Transactional.IDataCursor cursor, DataTable dataTable, StringCollection selectFields) {
            // Empty names are skipped and fields for which GetFieldObject returns null are left
            // out. Any exception while building a column is reported as the field not existing in
            // the table.
            if (selectFields != null && selectFields.Count > 0) {
                foreach (string field in selectFields) {
                    try {
                        if (field.Length == 0) {
                            continue;
                        }
                        TSFieldInfo info = GetFieldObject(cursor, dataTable.TableName, field);
                        if (info != null) {
                            DataColumn column = dataTable.Columns.Add(info.Name, info.DataType);
                            column.ExtendedProperties[FIELDINFO_EXTENDEDPROPERTY] = info;
                            column.Caption = info.Description;
                        }
                    } catch {
                        throw new DataBridgeBaseException(string.Format(CultureInfo.CurrentCulture, "Field {0} does not exist in table {1}.", field, dataTable.TableName));
                    }
                }
            } else {
                // With no explicit list, GetFields supplies every field in its sorted order,
                // followed by notes and links when the table has attachments.
                ArrayList fields = GetFields(cursor, dataTable.TableName);
                foreach (TSFieldInfo info in fields) {
                    DataColumn column = dataTable.Columns.Add(info.Name, info.DataType);
                    column.ExtendedProperties[FIELDINFO_EXTENDEDPROPERTY] = info;
                    column.Caption = info.Description;
                }
            }
        }

        /// <summary>
        /// Sets up the select, update, and since the properties of the DataTable are depending on the query,
        /// insert, tables' properties.
        /// </summary>
        /// <param name="cursor">The cursor being used to access the data.</param>
        /// <param name="dataTable">The table being altered.</param>
        private void SetupTableMetaData(Sage.Data.CRE.Transactional.IDataCursor cursor, DataTable dataTable) {
            // Description and FileName are added only when the cursor exposes IRecordMetaData.
            // SetupTable always passes a fresh table, so the Add calls meet no existing keys.
            IRecordMetaData recordMetaData = cursor as IRecordMetaData;

            if (recordMetaData != null) {
                dataTable.ExtendedProperties.Add("Description", recordMetaData.Description());
                dataTable.ExtendedProperties.Add("FileName", recordMetaData.FileName());
            }
        }

        private bool MeetsCriteria(Sage.Data.CRE.Transactional.IDataCursor cursor, int count) {
            Hashtable hash = null;
            return MeetsCriteria(cursor, count, null, ref hash);
        }

        /// <summary>
        /// Accepts when no range is set or the position lies within it inclusively. With Key 0 and
        /// Value 9 the first ten records pass. In key mode the local filters must also pass, and
        /// they fill currentValues.
        /// </summary>
        private bool MeetsCriteria(Sage.Data.CRE.Transactional.IDataCursor cursor, int count, ArrayList localFilters, ref Hashtable currentValues) {
            bool accepted = ((int)_rnfSettings.Key == UNINITIALIZED 
                || (((int)_rnfSettings.Key != UNINITIALIZED) 
                    && (count >= (int)_rnfSettings.Key && count <= (int)_rnfSettings.Value)));

            if (_updateMode == RecordUpdateMode.BYKEY_CHANGESONLY) {
                if (accepted) {
                    accepted = FilterBuilder.MeetsFilterCriteria(cursor, localFilters, _parameterHash, ref currentValues);
                }
            }

            return accepted;
        }

        /// <summary>
        /// Parameter names in the filter are replaced by their values as plain text. String and
        /// DateTime values are quoted with single quotes doubled, so O'Neil becomes 'O''Neil'. The
        /// expression then runs through DataTable.Select and matching rows are copied into a clone.
        /// </summary>
        private DataTable PerformPostFiltering(DataTable dataTable, StringCollection selectFields, string filters) {
            try {
                DataTable workingTable = dataTable.Clone();
                StringBuilder workingFilter = new StringBuilder(filters);

                // the Select function for DataTables can do local, or post filtering, once data has been fetched
                // so check to see if anything has parameters and adjust the filters accordingly
                if (_parameterHash != null) {
                    string replacement;

                    foreach (DictionaryEntry entry in _parameterHash) {
                        replacement = entry.Value.ToString();
                        if (entry.Value is string || entry.Value is DateTime) {
                            replacement = string.Format(CultureInfo.CurrentCulture, "'{0}'", entry.Value.ToString().Replace("'", "''"));
                        }

                        workingFilter.Replace((string)entry.Key, replacement);
                    }
                }

                DataRow[] selectedRows = dataTable.Select(workingFilter.ToString());
                foreach (DataRow row in selectedRows) {
                    workingTable.Rows.Add(row.ItemArray);
                }

                // Removes the filter-only columns that ResetTable added, leaving the caller's
                // selection.
                RemoveExtraColumns(workingTable, selectFields);

                return workingTable;

            } catch (Exception e) {
                // Any failure in substitution, selection or copying comes back as an
                // ApplicationException carrying the original message.
                throw new System.ApplicationException(string.Format(CultureInfo.CurrentCulture, "Error in post-filtering step: {0}", e.Message));
            }
        }

        /// <summary>
        /// Does nothing when no fields were selected, since then every column is wanted. Columns
        /// are collected first and removed afterwards because a collection cannot change while it
        /// is being enumerated.
        /// </summary>
        private void RemoveExtraColumns(DataTable table, StringCollection selectFields) {
            if (selectFields != null && selectFields.Count > 0) {
                ArrayList columnsToRemove = new ArrayList();
                foreach (DataColumn column in table.Columns) {
                    if (!selectFields.Contains(column.ColumnName)) {
                        columnsToRemove.Add(column);
                    }
                }
                foreach (DataColumn column in columnsToRemove) {
                    table.Columns.Remove(column);
                }
            }
        }

        private void EnableSecurity(Sage.Data.CRE.Transactional.IDataCursor cursor) {
            if (cursor is Sage.Data.CRE.Transactional.IDataRecordSecurity) {
                // check for RLS
                Sage.Data.CRE.Transactional.IDataRecordSecurity recordSecurity = (Sage.Data.CRE.Transactional.IDataRecordSecurity)cursor;
                // RLS is applied when the open options asked for it or when the filter produced
                // RLS settings.
                if (_rlsSettings != null || _rlsOn) {
                    recordSecurity.EnableRLS(_rlsSettings);
                }
            }
        }

        private void DisableSecurity(Sage.Data.CRE.Transactional.IDataCursor cursor) {
            if (cursor is Sage.Data.CRE.Transactional.IDataRecordSecurity) {
                // check for RLS
                Sage.Data.CRE.Transactional.IDataRecordSecurity recordSecurity = cursor as Sage.Data.CRE.Transactional.IDataRecordSecurity;
                if (recordSecurity != null) {
                    // Uses the same condition as EnableSecurity, so only what was enabled gets
                    // disabled.
                    if (_rlsSettings != null || _rlsOn) {
                        recordSecurity.DisableRLS(_rlsSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Example: "___ITSFieldInfo___abc" gives command "ITSFieldInfo" and data "abc". Values
        /// without a second "___" after the leading one, non-strings and every non-update action
        /// pass through unchanged.
        /// </summary>
        private object ResolveValue(Sage.Data.CRE.Transactional.IDataCursor cursor, object currentValue) {
            // these patterns only happen on updates, and this is easier than to do the 
            // conversion in the CONNECTION.
            if (_action != ActionType.UPDATE) {
                return currentValue;
            }
            object returnValue = currentValue;
            if (currentValue != null && currentValue.GetType() == typeof(string)) {
                string returnString = (string)currentValue;
                if (returnString.Length > COMMANDLEADER.Length && returnString.Substring(0, COMMANDLEADER.Length) == COMMANDLEADER) {
                    int index = returnString.IndexOf(COMMANDLEADER, COMMANDLEADER.Length);
                    if (index != NOTFOUND) {
                        string command = returnString.Substring(COMMANDLEADER.Length, index - COMMANDLEADER.Length);
                        string data = returnString.Substring(index + COMMANDLEADER.Length);
                        returnValue = ProcessCommand(cursor, command, data);
                    }
                }

            }
            return returnValue;
        }

        private void ChooseInitialIndex(Sage.Data.CRE.Transactional.IDataCursor cursor) {
            int indexnum = 0;
            // The index changes only when FilterBuilder finds one eligible for the sort clause.
            if (FilterBuilder.DetermineIndexEligability(_sortClause, cursor, cursor.Index, ref indexnum)) {
                cursor.Index = indexnum;
            }
        }

        private void SetupFilters(Sage.Data.CRE.Transactional.IDataCursor cursor, string filters, ref Hashtable primaryKeys, ref ArrayList localFilters,
            ref Hashtable values, ref DataTable returnTable, ref bool pushDown) {

            // A file filter is used only when the cursor lacks IDataFilter; every other cursor
            // goes through SetupDataFilter.
            FilterCapability filterCap = TestFilterCapability(cursor);

            if (filterCap == FilterCapability.FileFilter) {
                SetupFileFilter(cursor, filters);
            } else {
                SetupDataFilter(cursor, filters, ref primaryKeys, ref localFilters, ref values, ref returnTable, ref pushDown);
            }
        }

        /// <summary>
        /// The whole filter string goes to the cursor as it is. _filterType stays NONE, so there is
        /// neither a re-fetch nor post-filtering.
        /// </summary>
        private void SetupFileFilter(Sage.Data.CRE.Transactional.IDataCursor cursor, string filters) {
            IFileFilter fileFilter = cursor as IFileFilter;

            if (fileFilter == null) {
                return;
            }

            fileFilter.FilterOnFile(filters);
        }

        private FilterCapability TestFilterCapability(Sage.Data.CRE.Transactional.IDataCursor cursor) {
            if (cursor is Sage.Data.CRE.Transactional.IDataFilter) {
                return FilterCapability.DataFilter;
            } else if (cursor is IFileFilter) {
                return FilterCapability.FileFilter;
            } else {
                return FilterCapability.None;
            }
        }

        private void SetupDataFilter(Sage.Data.CRE.Transactional.IDataCursor cursor, string filters, ref Hashtable primaryKeys, 
            ref ArrayList localFilters, ref Hashtable values, ref DataTable returnTable, ref bool pushDown) {

            Sage.Data.CRE.Transactional.IDataFilter dataFilter = cursor as Sage.Data.CRE.Transactional.IDataFilter;
            if (dataFilter != null) {
                // Cleared first because a cached cursor still holds the filter of its previous
                // use.
                dataFilter.ClearFilter();
            }

            _filterType = DataBridge.FilterType.NONE;
            ArrayList filterList = new ArrayList();
            if (filters.Length != 0) {
                // get push down override
                FilterBuilder.PushDownOverride pushOverride = FilterBuilder.PushDownOverride.NOOVERRIDE;

                // break out paren'd expressions
                ParenRemover remover = new ParenRemover();
                ArrayList parenfilters = remover.Process(filters);
                // determine if this is a by-key query or not
                if (_action != ActionType.SELECT) {
                    // Key detection applies only to write actions; selects keep the NORMAL mode
                    // set by ResetCallState.
                    _updateMode = (FilterBuilder.KeyedQuery(cursor, parenfilters, values)) ? RecordUpdateMode.BYKEY_CHANGESONLY : RecordUpdateMode.NORMAL;
                }
                if (_updateMode == RecordUpdateMode.BYKEY_CHANGESONLY) {
                    // In key mode the filters are split into key values, gathered in primaryKeys,
                    // and local filters checked per record. The values may be adjusted as well.
                    parenfilters = FilterBuilder.AdjustFilters(cursor, parenfilters, _parameterHash, ref primaryKeys, ref localFilters, ref values);
                }

                // go through and make the list of filters
                filterList = FilterBuilder.BuildFilters(parenfilters, cursor.RecordBuffer.FieldSchema, _parameterHash, ref _rlsSettings, ref _rnfSettings, ref pushOverride);

                if (dataFilter != null) {
                    int indexToSet = 0;
                    // The index may be changed once more to suit the filter fields.
                    if (FilterBuilder.DetermineIndexEligability(filterList, cursor.IndexSchema, cursor.Index, ref indexToSet)) {
                        cursor.Index = indexToSet;
                    }

                    pushDown = FilterBuilder.CanPushDown(filterList, cursor);
                    // An explicit override from the filter wins over FilterBuilder.CanPushDown.
                    switch (pushOverride) {
                        case FilterBuilder.PushDownOverride.PUSHDOWN_OFF:
                            pushDown = false;
                            break;
                        case FilterBuilder.PushDownOverride.PUSHDOWN_ON:
                            pushDown = true;
                            break;
                    }

                    dataFilter.SetFilter(filterList, pushDown);
                    // Marks prefiltering when a filter, a record range or key mode is present;
                    // otherwise the check below may choose post-filtering.
                    if (filterList.Count != 0 || (int)_rnfSettings.Key != UNINITIALIZED || _updateMode == RecordUpdateMode.BYKEY_CHANGESONLY) {
                        _filterType = DataBridge.FilterType.PREFILTERING;
                    }
                }
            }

            // if there are filters, but the cursor cannot take them, we must post-filter
            if (_filterType == DataBridge.FilterType.NONE && filters.Length != 0) {
                // Filters the cursor could not take are applied to the DataTable after the scan.
                _filterType = DataBridge.FilterType.POSTFILTERING;
            }

            // if the cursor must post-filter, we must reset the return-table's columns to make sure the testing values are in the table
            // but only for a select action, we throw an exception on update or delete
            if (_filterType == DataBridge.FilterType.POSTFILTERING && _action == ActionType.SELECT) {
                // Only selects can post-filter, because the filter has to run over a filled
                // DataTable.
                returnTable = ResetTable(cursor, filterList, returnTable);
            } else if (_filterType == DataBridge.FilterType.POSTFILTERING && _action != ActionType.SELECT) {
                // Writes cannot post-filter, so a filter the cursor cannot take stops the update
                // or delete before any record changes.
                throw new DataBridgeBaseException("Unable to post-filter on an update query.");
            }
        }

        /// <summary>
        /// Rebuilds the result table with the original columns plus every field the filters
        /// mention, so DataTable.Select can test them. PerformPostFiltering strips the extra
        /// columns again.
        /// </summary>
        private DataTable ResetTable(Sage.Data.CRE.Transactional.IDataCursor cursor, ArrayList filterList, DataTable initialTable) {
            StringCollection fields = new StringCollection();
            foreach (DataColumn column in initialTable.Columns) {
                fields.Add(column.ColumnName);
            }
            StringCollection filterFields = FilterBuilder.GetFieldNamesFromFilters(filterList, cursor.RecordBuffer.FieldSchema);
            foreach (string field in filterFields) {
                if (!fields.Contains(field)) {
                    fields.Add(field);
                }
            }
            return SetupTable(cursor, initialTable.TableName, fields);
        }

        private bool GettingDefaults(StringCollection selectFields) {
            bool retval = false;
            // DEFAULT_VALUES must be the only field requested; mixed with other fields it throws.
            if (selectFields != null && selectFields.Count == 1 && selectFields[0] == DataProviderConstants.DEFAULT_VALUES) {
                retval = true;
            } else if (selectFields != null && selectFields.Contains(DataProviderConstants.DEFAULT_VALUES)) {
                throw new DataBridgeBaseException(string.Format(CultureInfo.CurrentCulture, "Illegal syntax, cannot include {0} with other fields.", DataProviderConstants.DEFAULT_VALUES));
            }

            return retval;
        }
        
        private bool AllColumns(StringCollection selectFields) {
            bool retval = false;

            // All columns means no list, an empty list or a single "*".
            if (selectFields == null 
                || (selectFields != null && selectFields.Count == 0) 
                || (selectFields != null &&selectFields.Count == 1 && selectFields[0] == "*")) {
                retval = true;
            }
            return retval;
        }

        private DataTable SetupTable(Sage.Data.CRE.Transactional.IDataCursor cursor, string tablename, StringCollection selectFields) {
            DataTable returnTable = null;

            // prevent arbitrary connections to system file folders
            if (!ValidTableName(tablename)) {
                throw new DataBridgeBaseException("Invalid table specified.");
            }

            // select: set up class variables, setup return datatable, get first row
            returnTable = new DataTable(tablename);
            // Left in load mode until ExecuteScan's outer finally calls EndLoadData.
            returnTable.BeginLoadData();
            // these have to be up here because we stop the df right away in 
            // insert and delete queries (and we just return the schema of
            // the table when doing an insert)
            SetupSelectFields(cursor, returnTable, selectFields);

            SetupTableMetaData(cursor, returnTable);
            return returnTable;
        }

        /// <summary>
        /// Creates a cursor to use with TS.Data, read-only for selects and updatable otherwise,
        /// and positions it on the first record.
        /// </summary>
        private Sage.Data.CRE.Transactional.IDataCursor CreateCursor(string tablename) {
            Sage.Data.CRE.Transactional.IDataCursor cursor = null;
            
            // With __paramNonStandardFileLocation the cursor comes from the
            // AccountingDataConnection overload that takes that location. Both branches open
            // read-only for selects and updatable otherwise.
            if (_parameterHash != null && _parameterHash.ContainsKey("__paramNonStandardFileLocation")) {
                Sage.Data.CRE.Transactional.CursorMode cursorMode = _action == ActionType.SELECT ? Sage.Data.CRE.Transactional.CursorMode.ReadOnly : Sage.Data.CRE.Transactional.CursorMode.Update;
                Sage.Data.CRE.Transactional.AccountingDataConnection accountingConnection = _connection as Sage.Data.CRE.Transactional.AccountingDataConnection;
                if (accountingConnection != null) {
                    cursor = accountingConnection.CreateCursor(tablename, cursorMode, !_open_compatible, _parameterHash["__paramNonStandardFileLocation"].ToString());
                    cursor.FetchFirst();
                }
            } else {
                Sage.Data.CRE.Transactional.CursorMode cursorMode = _action == ActionType.SELECT ? Sage.Data.CRE.Transactional.CursorMode.ReadOnly : Sage.Data.CRE.Transactional.CursorMode.Update;
                cursor = _connection.CreateCursor(tablename, cursorMode, !_open_compatible);
                cursor.FetchFirst();
            }

            return cursor;
        }

        /// <summary>
        /// Handles values passed in as ___COMMAND___data. Enables special
        /// handling from the front end: the ITSFieldInfo command reads the current
        /// value of the field described by the data.
        /// </summary>
        private object ProcessCommand(Sage.Data.CRE.Transactional.IDataCursor cursor, string command, string data) {
            object retval = null;

            if (command == "ITSFieldInfo") {
                // The data part is parsed into a TSFieldInfo, and the current record's value of
                // the field it names is written in place of the command.
                TSFieldInfo info = new TSFieldInfo(data);
                retval = cursor.RecordBuffer[info.Name];
            } else {
                throw new DataBridgeBaseException("Unknown processing command");
            }

            return retval;
        }

        private string RemoveSpaces(string source) {
            return source.Replace(" ", "_");
        }

        private ArrayList GetFields(Sage.Data.CRE.Transactional.IDataCursor cursor, string tableName) {
            // Field names are read from the schema once per table name. Later calls reuse them and
            // build each TSFieldInfo through the GetFieldObject cache.
            if (!_tableFieldsCache.ContainsKey(tableName)) {
                List<string> fields = new List<string>();
                _tableFieldsCache.Add(tableName, fields);

                Sage.Data.CRE.Transactional.IDataFieldSchema schema = cursor.RecordBuffer.FieldSchema;
                for (int i = 0; i < schema.FieldCount; i++) {
                    fields.Add(schema.GetFieldName(schema.GetFieldNumByOrdinal(i)));
                }
            }
            ArrayList returnList = new ArrayList();
            foreach (string fieldName in _tableFieldsCache[tableName]) {
                returnList.Add(GetFieldObject(cursor, tableName, fieldName));
            }
            // ArrayList.Sort orders by the elements' IComparable implementation, so TSFieldInfo
            // must provide one.
            returnList.Sort();

            Sage.Data.CRE.Transactional.IDataAttachments dataAttachments = cursor as Sage.Data.CRE.Transactional.IDataAttachments;
            // Notes and links are added after sorting, so they always come last.
            if (dataAttachments != null && dataAttachments.HasAttachments()) {
                returnList.Add(GetFieldObject(tableName, DataProviderConstants.NOTES));
                returnList.Add(GetFieldObject(tableName, DataProviderConstants.LINKS));
            }

            return returnList;
        }

        private bool StartScan(Sage.Data.CRE.Transactional.IDataCursor cursor) {
            bool retval = false;
            // A descending sort starts from the last record and an ascending one from the first.
            if (_descending) {
                retval = cursor.FetchLast();
            } else {
                retval = cursor.FetchFirst();
            }
            return retval;
        }

        private bool CorrectScanning(Sage.Data.CRE.Transactional.IDataCursor cursor) {
            bool retval = false;
            // Steps one record away from the start and back again, so the start record is
            // re-fetched through the filter. The step back decides whether there is data.
            if (_descending) {
                cursor.FetchNext();
                retval = cursor.FetchPrevious();
            } else {
                cursor.FetchPrevious();
                retval = cursor.FetchNext();
            }
            return retval;
        }

        private bool ScanNext(Sage.Data.CRE.Transactional.IDataCursor cursor) {
            bool retval = false;
            if (_descending) {
                retval = cursor.FetchPrevious();
            } else {
                retval = cursor.FetchNext();
            }
            return retval;
        }

        private string RewriteJoinFilters(string table, Dictionary<string, DataTable> resultsSet, string filters) {
            string returnVal = filters;

            // Finds conditions such as "A.BID = B.ID" in which this table is on the left. The
            // table name goes into the pattern unescaped.
            Regex regex = new Regex(string.Format("(?'firsttable'{0})\\.(?'column'[\\w\\d]*)[ ]*\\=[ ]*(?'othertable'[\\w\\d]*)\\.(?'othercolumn'[\\w\\d]*)", table));
            MatchCollection matches = regex.Matches(filters);
            string otherTable, otherColumn, column;
            DataTable otherResults;

            foreach (Match match in matches) {
                if (match.Success) {
                    otherTable = match.Groups["othertable"].Value;
                    otherColumn = match.Groups["othercolumn"].Value;
                    column = match.Groups["column"].Value;
                    
                    if (resultsSet.ContainsKey(otherTable)) {
                        otherResults = resultsSet[otherTable];
                        // A constant is added only when the other table returned zero or one rows.
                        // If B returned one row with ID 7, scanning A appends " AND A.BID=7";
                        // string and date values are quoted.
                        if (otherResults.Rows.Count <= 1) {
                            bool isStringOrTime = otherResults.Columns[otherColumn].DataType == typeof(string) || otherResults.Columns[otherColumn].DataType == typeof(DateTime);
                            string replaceValue = isStringOrTime ? "''" : "";
                            if (otherResults.Rows.Count == 1) {
                                replaceValue = isStringOrTime ? string.Format("'{0}'", otherResults.Rows[0][otherColumn].ToString().Replace("'", "''")) : otherResults.Rows[0][otherColumn].ToString();
                            }
                            // With zero rows a string or date column appends an empty quoted
                            // value, while a numeric column appends nothing.
                            if (replaceValue.Length > 0) {
                                string newFilter = string.Format("{0}.{1}={2}", table, column, replaceValue);
                                returnVal = returnVal + " AND " + newFilter;
                            }
                        }
                    }
                }
            }

            return returnVal;
        }

        private void SetAliasTableName(DataTable table, string aliasName, Hashtable aliasHash) {
            if (aliasHash == null) {
                return; 
            }
            
            // The scanned table takes the alias name when the alias maps to it, after parameter
            // substitution and compared case-insensitively.
            if (aliasHash.Contains(aliasName)) {
                string actualTable = aliasHash[aliasName].ToString();
                actualTable = _parameterHash != null && _parameterHash.Contains(actualTable) ? _parameterHash[actualTable].ToString() : actualTable;
                if (string.Compare(table.TableName, actualTable, true) == 0) {
                    table.TableName = aliasName;
                }
            }
        }

        /// <summary>
        /// Narrows the filter to this table and collects into otherFields the fields of this table
        /// used by join conditions.
        /// </summary>
        private DataTable ExecuteModifiedScan(string tablename, string filters, ArrayList allTables, 
            Hashtable aliasHash, StringCollection selectFields, out int recordsAffected) {

            // letting otherFields be references in index determination will decrease speed of target table on join.
            StringCollection otherFields = new StringCollection();
            string localFilters = GetFiltersForTable(tablename, filters, allTables, ref otherFields);

            // this choose only the select fields that apply to this table
            StringCollection localSelectFields = GetSelectFieldsForTable(tablename, selectFields, otherFields);

            string realTableName = tablename;
            if (aliasHash != null) {
                realTableName = aliasHash[tablename] == null ? tablename : aliasHash[tablename].ToString();
            }
            
            return ExecuteScan(realTableName, localFilters, localSelectFields, null, out recordsAffected);
        }

        /// <summary>
        /// Narrows the filter and the values to one table of a multi-table write. An update with no
        /// values for this table is skipped, while a delete always runs.
        /// </summary>
        private void ExecuteModifiedNonQuery(string tablename, string filters, ArrayList allTables, 
            Hashtable values, out int recordsAffected) {

            recordsAffected = 0;

            // letting otherFields be references in index determination will decrease speed of target table on join.
            StringCollection localFieldNames = new StringCollection();
            string localFilters = GetFiltersForTable(tablename, filters, allTables, ref localFieldNames);

            // get local values for update, too
            Hashtable localValues = new Hashtable();
            if (values != null) {
                string field, foreignTable, foreignColumn;
                object value;
                foreach (string key in values.Keys) {
                    field = key;
                    value = values[key];
                    foreignTable = "";
                    foreignColumn = "";
                    string tempValue = "";

                    // Splits a key such as "A.Name" into its table and field parts.
                    FilterBuilder.FromForeignTable(field, allTables, false, ref foreignTable, ref field);
                    if (value != null && value.GetType() == typeof(string) && FilterBuilder.FromForeignTable((string)value, allTables, true, ref foreignColumn, ref tempValue)) {
                        value = tempValue;
                    }

                    // A value is kept only when its key belongs to this table. If FromForeignTable
                    // recognises the value string, the table it yields must be empty or this table
                    // as well.
                    if (foreignTable == tablename) {
                        if (foreignColumn == tablename || foreignColumn.Length == 0) {
                            localValues.Add(field, value);
                        }
                    }
                }
            }
            
            if (localValues.Count > 0 || _action == ActionType.DELETE) {
                ExecuteScan(tablename, localFilters, null, localValues, out recordsAffected);
            }
        }

        /// <summary>
        /// Joins the first two result sets on conditions taken from the filter, row by row. Each
        /// inner row's values are substituted into the condition, which then runs through Select on
        /// the outer table. The cost grows with inner rows times outer rows.
        /// </summary>
        private DataTable JoinTables(ArrayList resultSets, string filters, bool crossJoin, ArrayList allTables, StringCollection selectFields, out int recordsAffected) {
            if (crossJoin) {
                return CrossJoinTables(resultSets, filters, allTables, selectFields, out recordsAffected);
            }
            recordsAffected = 0;

            DataTable outer = (DataTable)resultSets[0];
            DataTable inner = (DataTable)resultSets[1];
            StringCollection innerParameterValues = new StringCollection();
            ParenRemover remover = new ParenRemover();
            ArrayList splitFilter = remover.Process(filters);

            // grab filters in the opposite grouping
            ArrayList fieldFilter = new ArrayList(outer.TableName.Split(','));
            fieldFilter.Add(inner.TableName);
            // The last argument is true only on the final join, when the two sides together cover
            // every listed table.
            string innerFilters = FilterBuilder.ExtractJoinCriteria(inner.TableName, fieldFilter, _parameterHash, splitFilter, (fieldFilter.Count == allTables.Count), ref innerParameterValues);

            DataTable localGroup = new DataTable();

            // set up combined view
            DataColumn localColumn;
            // Inner columns come first in the combined table and get a "table." prefix unless they
            // already carry a dot from an earlier join.
            foreach (DataColumn column in inner.Columns) {
                localColumn = column.ColumnName.IndexOf(".") == -1 ?
                                        new DataColumn(string.Format("{0}.{1}", inner.TableName, column.ColumnName), column.DataType) :
                                        new DataColumn(column.ColumnName, column.DataType);
                localColumn.Caption = column.Caption;
                localGroup.Columns.Add(localColumn);
            }

            foreach (DataColumn column in outer.Columns) {
                if (column.ColumnName.IndexOf(".") == -1) {
                    // Outer columns are renamed in place, so the outer result table itself
                    // changes.
                    column.ColumnName = string.Format("{0}.{1}", outer.TableName, column.ColumnName);
                }

                localColumn = new DataColumn(column.ColumnName, column.DataType);
                localColumn.Caption = column.Caption;
                localGroup.Columns.Add(localColumn);
            }
            
            // DataTable.Select expressions use AND, not &&.
            innerFilters = innerFilters.Replace("&&", "AND");

            // join
            foreach (DataRow row in inner.Rows) {
                string localInnerFilter = innerFilters;
                foreach (string field in innerParameterValues) {
                    // Each inner field reference is replaced by that row's value in quotes with
                    // single quotes doubled. So B.ID on a row with ID 7 becomes '7'.
                    localInnerFilter = localInnerFilter.Replace(string.Format("{0}.{1}", inner.TableName, field), string.Format("'{0}'", row[field].ToString().Replace("'", "''")));
                }
                DataRow[] results = outer.Select(localInnerFilter);

                // The list starts with the inner row's values. Each matching outer row is
                // appended, added as a combined row and removed again, so the list is reused.
                ArrayList values = new ArrayList(row.ItemArray);
                int startIndex = values.Count;
                int joinCount = outer.Columns.Count;

                foreach (DataRow joinRow in results) {
                    values.AddRange(joinRow.ItemArray);
                    localGroup.Rows.Add(values.ToArray());
                    values.RemoveRange(startIndex, joinCount);
                }
            }
            recordsAffected = localGroup.Rows.Count;
            // The joined table is named "outer,inner", so the next pass treats it as a
            // comma-separated list of the tables already joined.
            localGroup.TableName = string.Format("{0},{1}", outer.TableName, inner.TableName);
            
            // make the change
            resultSets.RemoveAt(0);
            resultSets.RemoveAt(0);
            resultSets.Insert(0, localGroup);

            // Only after the last merge are the columns cut to the selection and put in its order.
            if (resultSets.Count == 1 && selectFields.Count > 0) {
                CleanUpSelectedColumns(localGroup, selectFields);
                localGroup = RearrangeColumns(localGroup, selectFields);

                resultSets.RemoveAt(0);
                resultSets.Insert(0, localGroup);
            }

            localGroup.AcceptChanges();


            // return populated template table
            return localGroup;
        }

        /// <summary>
        /// Prefixes every column with its table name, builds the full Cartesian product and only
        /// then applies the whole filter with DataTable.Select. Tables of 10, 20 and 5 rows produce
        /// 1000 rows before filtering.
        /// </summary>
        private DataTable CrossJoinTables(ArrayList resultSets, string filters, ArrayList allTables, StringCollection selectFields, out int recordsAffected) {

            recordsAffected = 0;
            // need to add table name reference
            foreach (DataTable table in resultSets) {
                foreach (DataColumn column in table.Columns) {
                    column.ColumnName = string.Format("{0}.{1}", table.TableName, column.ColumnName);
                }
            }

            // join everything - at this point we should have just have two columns to join
            DataTable resultTable = null;
            while (resultSets.Count != 1) {
                resultTable = Join(resultSets);
            }

            // The filtered copy keeps the combined column layout. With no filter a full copy is
            // taken.
            DataTable retTable = resultTable.Clone();
            if (filters.Length > 0) {
                // select into tablesink - filter applied here
                DataRow[] resultRows = resultTable.Select(filters);
                foreach (DataRow row in resultRows) {
                    retTable.Rows.Add(row.ItemArray);
                }
            } else {
                retTable = resultTable.Copy();
            }

            // eliminate extra fields
            if (selectFields.Count > 0) {
                List<string> columnsToRemove = new List<string>();
                foreach (DataColumn column in retTable.Columns) {
                    if (!selectFields.Contains(column.ColumnName)) {
                        columnsToRemove.Add(column.ColumnName);
                    }
                }
                foreach (string columnName in columnsToRemove) {
                    retTable.Columns.Remove(columnName);
                }
            }
            return retTable;
        }

        /// <summary>
        /// Pairs every row of the first result set with every row of the second, so sets of n and m
        /// rows give n times m rows. It then replaces both sets with the product.
        /// </summary>
        private DataTable Join(ArrayList resultSets) {
            DataTable combinedTables = new DataTable();

            // set up combined view
            DataColumn localColumn;
            foreach (DataColumn column in ((DataTable)resultSets[0]).Columns) {
                localColumn = combinedTables.Columns.Add(column.ColumnName, column.DataType);
                localColumn.Caption = column.Caption;
            }
            foreach (DataColumn column in ((DataTable)resultSets[1]).Columns) {
                localColumn = combinedTables.Columns.Add(column.ColumnName, column.DataType);
                localColumn.Caption = column.Caption;
            }

            // join
            foreach (DataRow row in ((DataTable)resultSets[0]).Rows) {

                ArrayList values = new ArrayList(row.ItemArray);
                int startIndex = values.Count;

                foreach (DataRow joinRow in ((DataTable)resultSets[1]).Rows) {
                    values.AddRange(joinRow.ItemArray);
                    int joinCount = joinRow.ItemArray.Length;
                    combinedTables.Rows.Add(values.ToArray());
                    // The second table's values are removed after each row so the first table's
                    // values can be reused for the next pairing.
                    values.RemoveRange(startIndex, joinCount);
                }
            }

            // make the change
            resultSets.RemoveAt(0);
            resultSets.RemoveAt(0);
            resultSets.Insert(0, combinedTables);

            // return populated template table
            return combinedTables;
        }

        /// <summary>
        /// Builds a table whose columns follow the selection order, with names passed through
        /// parameter substitution. Any selected name missing from the joined table throws.
        /// </summary>
        private DataTable RearrangeColumns(DataTable newTable, StringCollection selectedFields) {
            DataTable sortedTable = new DataTable();
            Hashtable columnExchange = new Hashtable();
            int columnMover = 0;
            
            foreach (string field in selectedFields) {
                string workingField = FilterBuilder.ReplaceTableParameter(field, _parameterHash);
                if (newTable.Columns.Contains(workingField)) {
                    DataColumn sourceColumn = newTable.Columns[workingField];
                    DataColumn sortedColumn = sortedTable.Columns.Add(sourceColumn.ColumnName, sourceColumn.DataType);
                    sortedColumn.Caption = sourceColumn.Caption;

                    // Maps each new position to its source ordinal. Selecting "B.Name" then "A.ID"
                    // with source ordinals 3 and 0 stores 0→3 and 1→0.
                    columnExchange.Add(columnMover++, sourceColumn.Ordinal);
                } else {
                    throw new DataBridgeBaseException(string.Format(CultureInfo.CurrentCulture, ProviderResources.FieldNotFoundInTargetTable, workingField));
                }
            }

            // One array is reused for every row; each Rows.Add takes the values it holds at that
            // moment.
            object[] items = new object[selectedFields.Count];
            foreach (DataRow row in newTable.Rows) {
                // set up new order
                foreach (int columnMapping in columnExchange.Keys) {
                    items[columnMapping] = row[(int)columnExchange[columnMapping]];
                }

                sortedTable.Rows.Add(items);
            }

            return sortedTable;
        }

        private string GetFiltersForTable(string tablename, string filters, ArrayList allTables, ref StringCollection otherFields) {
            ParenRemover remover = new ParenRemover();
            ArrayList splitFilter = remover.Process(filters);
            // FilterBuilder keeps only the parts of the filter that concern this table and returns
            // this table's join fields through otherFields.
            return FilterBuilder.ModifyFiltersForTable(tablename, allTables, splitFilter, ref otherFields);
        }

        private StringCollection GetSelectFieldsForTable(string tablename, StringCollection selectFields, StringCollection otherFields) {
            StringCollection localSelectFields = new StringCollection();
            foreach (string fullField in selectFields) {
                // Takes entries whose text before the first dot equals the table name exactly and
                // strips that prefix. "A.ID" gives "ID" for table A, while "AB.ID" does not match
                // table A.
                if (fullField.Length > tablename.Length && fullField.IndexOf(".") != -1 && fullField.Substring(0, fullField.IndexOf(".")) == tablename) {
                    string field = fullField.Substring(tablename.Length + 1);
                    localSelectFields.Add(field);
                }
            }

            // Join fields are added only to a non-empty selection. An empty result means every
            // column is scanned anyway.
            if (localSelectFields.Count > 0) {
                foreach (string field in otherFields) {
                    if (!localSelectFields.Contains(field)) {
                        localSelectFields.Add(field);
                    }
                }
            }

            return localSelectFields;
        }

        private void CleanUpSelectedColumns(DataTable newTable, StringCollection selectedFields) {
            ArrayList values = new ArrayList();

            // Selected names pass through the same parameter substitution used by
            // RearrangeColumns, so both agree on column names.
            foreach (string field in selectedFields) {
                values.Add(FilterBuilder.ReplaceTableParameter(field, _parameterHash));
            }

            List<DataColumn> columnsToRemove = new List<DataColumn>();
            foreach (DataColumn column in newTable.Columns) {
                if (!values.Contains(column.ColumnName)) {
                    columnsToRemove.Add(column);
                }
            }

            foreach (DataColumn column in columnsToRemove) {
                newTable.Columns.Remove(column);
            }
        }

		/// <summary>
		/// Initializes the connection with the properties passed in.
		/// </summary>
		private void Initialize(string datafolder, string connectiontype, string username, string password, OpenOptions options) {
            _cachedOptions = options;
			// The flags are recomputed only for options other than None. With None they keep their
			// previous values, which on a new instance means all off and cache coherency on.
			if (options != OpenOptions.None) {
				OpenOptions mixed = options;
                _rlsOn = (mixed & OpenOptions.RLSOn) == OpenOptions.RLSOn;
                _open_compatible = (mixed & OpenOptions.OpenCompatible) == OpenOptions.OpenCompatible;
				_can_write = (mixed & OpenOptions.CanWriteOn) == OpenOptions.CanWriteOn;
                _connectionCacheCoherencyManagerEnabled = (mixed & OpenOptions.DisableCacheCoherencyServices) != OpenOptions.DisableCacheCoherencyServices;
                _disable_cf_up = (mixed & OpenOptions.DisableControlFileUpgrade) == OpenOptions.DisableControlFileUpgrade;
			}

            _connectionid = username;
			_connectpwd = password;
			_dataFolder = datafolder;
			_connectionType = connectiontype;
		}

		/// <summary>
		/// Clears out per-run variables.
		/// </summary>
		private void ResetCallState() {
            // Returns every per-call field to its starting value: no RLS settings, no record
            // range, NORMAL mode, no parameters or lock, SELECT, no filter type, ascending and no
            // select-back table.
            _rlsSettings = null;
            _rnfSettings = new DictionaryEntry(UNINITIALIZED, 0);
            _updateMode = RecordUpdateMode.NORMAL;
            _parameterHash = null;
            _lockAction = LockAction.None;
            _action = ActionType.SELECT;
			_filterType = FilterType.NONE;
            _sortClause = "";
            _descending = false;
            _selectBackColumns = null;
		}

		/// <summary>
		/// Reacts to changed tables. When the custom descriptions and sections table changes on this
		/// bridge or on one working on the same folder, the caches are reset and the connection is refreshed.
		/// </summary>
        private void OnTableChanged(object sender, string tablename) {
            // Reacts only to senders that are DataBridge instances, whether this bridge or another
            // open one.
            DataBridge dataBridge = sender as DataBridge;
            if (dataBridge != null) {
                // make sure to compare transactional, in case
                // we have different managers using different folders
                if (dataBridge == this || (this.Transactional != null && dataBridge.DataFolder.ToUpper() == this.DataFolder.ToUpper())) {
                    if (tablename == CustomDescriptionAndSectionsTable) {
                        ICacheCoherencyControl connectionCacheControl = this.Transactional as ICacheCoherencyControl;
                        if (connectionCacheControl != null) {
                            // The connection's coherency cache is reset before ConnectionRefreshed
                            // is raised and the related connections are reset.
                            connectionCacheControl.Reset();
                        }
                        RaiseConnectionRefreshed();
                        ConnectionManager.ResetRelatedConnections(this.Transactional);
                    }
			    }
            }
		}

        // used in OpenConnection
        private void SetupConnectionAndState() {
            // Every connection property and option is set before Open is called.
            _connection = ConnectionFactory.CreateConnection(_connectionType);
            _connection.DatabaseQualifier = PathRegistrar.ResolveUrl(_dataFolder);
            _connection.Password = _connectpwd;
            _connection.UserID = _connectionid;

            IControlFileManagement controlFileManager = _connection as IControlFileManagement;
            if (controlFileManager != null) {
                // Control-file upgrade and cache coherency are configured only when the connection
                // supports those interfaces.
                controlFileManager.UpgradeControlFile = !_disable_cf_up;
            }

            ICacheCoherencyControl cacheCoherencyControl = _connection as ICacheCoherencyControl;
            if (cacheCoherencyControl != null) {
                cacheCoherencyControl.Enabled = _connectionCacheCoherencyManagerEnabled;
            }

            _connection.Open();
            // Refreshes reported by the connection reuse RaiseConnectionRefreshed, so cursors are
            // rebuilt before listeners are told.
            _connection.ConnectionRefreshed += new ConnectionRefreshedEventHandler(_connection_ConnectionRefreshed);

            // Any earlier schema cursor from a previous open is closed before a new one is made on
            // this connection.
            if (_tableCursor != null) {
                _tableCursor.Close();
            }
            _tableCursor = _connection.CreateCursor("ZZ_SCHEMA_TABLES", Sage.Data.CRE.Transactional.CursorMode.ReadOnly, !_open_compatible);
            _transaction = new TSTransaction(_connection, _open_compatible);
        }

        void _connection_ConnectionRefreshed(object sender, EventArgs e) {
            RaiseConnectionRefreshed();
        }

        /// <summary>
        /// Closes the cached cursors and reopens the schema cursor before notifying. It needs an
        /// open connection, and the static delegate delivers the event to listeners of every
        /// instance with this bridge as sender.
        /// </summary>
        private void RaiseConnectionRefreshed() {
            CloseCachedCursors();
            if (_tableCursor != null) {
                _tableCursor.Close();
            }
            _tableCursor = _connection.CreateCursor("ZZ_SCHEMA_TABLES", Sage.Data.CRE.Transactional.CursorMode.ReadOnly, !_open_compatible);
            lock (_connectionRefreshedLock) {
                if (_delegateConnectionRefreshed != null) {
                    _delegateConnectionRefreshed(this, new EventArgs());
                }
            }
        }

        private void CloseCachedCursors() {
            // The cursors are only closed; the cache is emptied afterwards so later scans create
            // fresh ones.
            foreach (Sage.Data.CRE.Transactional.IDataCursor cursor in _cachedTableCursors.Values) {
                cursor.Close();
            }
            _cachedTableCursors.Clear();
        }

        /// <summary>
        /// An active transaction that locks records forces BeginTransaction for the call, so a call
        /// asking for None still locks. Asking for UnlockRecords inside such a transaction throws
        /// ArgumentException.
        /// </summary>
        private LockAction DetermineLockAction(LockAction currentCall) {
            LockAction lockAction = currentCall;
            if (currentCall == LockAction.BeginTransaction) {
                lockAction = currentCall;
            }
            if (_transaction != null && _transaction.InTransaction()) {
                if (_transaction.LockAction == LockAction.BeginTransaction) {
                    lockAction = LockAction.BeginTransaction;
                }
            }
            if (currentCall == LockAction.UnlockRecords && _transaction != null && _transaction.InTransaction() 
                && _transaction.LockAction == LockAction.BeginTransaction) {
                throw new ArgumentException(ProviderResources.ConflictingLockStates, "LockAction");
            }
            return lockAction;
        }

        #endregion

        #region IDataBridgeKeys Members

        public bool IsKeyActive(string fileType, string filename, int keyNumber)
        {
            // Passes the request to the connection's IKeyActivation and throws DataException when
            // the connection lacks it.
            IKeyActivation keyActivation = _connection as IKeyActivation;
            if (keyActivation != null)
            {
                return keyActivation.IsKeyActive(fileType, filename, keyNumber);
            }

            throw new DataException("Connection does not implement IDataFolder");
        } 

        public void DeactivateKey(string fileType, string filename, int keyNumber )
        {
            IKeyActivation keyActivation = _connection as IKeyActivation;
            if (keyActivation != null)
            {
                // Deactivation is ActivateKey with false.
                keyActivation.ActivateKey(fileType, filename, keyNumber, false);
                return;
            }

            throw new DataException("Connection does not implement IDataFolder");
        }

        public void ActivateKey(string fileType, string filename, int keyNumber)
        {
            IKeyActivation keyActivation = _connection as IKeyActivation;
            if (keyActivation != null)
            {
                // Activation is ActivateKey with true; as with the other key members, a connection
                // without IKeyActivation makes this throw DataException.
                keyActivation.ActivateKey(fileType, filename, keyNumber, true);
                return;
            }

            throw new DataException("Connection does not implement IDataFolder");
        }


        #endregion
    }
}
