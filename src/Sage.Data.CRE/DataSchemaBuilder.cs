/*
 * Builds and caches ADO.NET-style schema information for provider tables by reading the dictionary
 * definition tables (file, record, header, field and item-alpha definitions) through an
 * IDataBridge. GetDataTables lists each table name, formed as a file's root name followed by a
 * record or header description. GetSchemaDetails parses one such name back into a file id and
 * record name, then writes one row per matching field into a table shaped by SetupTable. Scanned
 * tables, processed file tables and the name-replacement hash live in a static cache keyed by the
 * bridge's DataFolder plus a suffix, and each bridge is subscribed to refresh and table-change
 * events that drop its folder's entries. SetupTable must run before GetSchemaDetails, since it
 * fills the static column mapping that GetSchemaDetails copies from.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
namespace Sage.Data.CRE
{
	/// <summary>
	/// Builds schema tables for provider tables from the dictionary definition tables.
	/// </summary>
	internal sealed class DataSchemaBuilder
	{
		#region Private Members
        /// <summary>
        /// Cache of pre-built tables.  These could include code tables, or other tables
        /// </summary>
        private static Hashtable _metaDataTables = new Hashtable();
        /// <summary>
        /// Table that lets us know what db connections have registered events and hashtables.
        /// </summary>
        private static Hashtable _connectionCache = new Hashtable();
        //  Hash allows us to map different column names to the actual columns in the field definition file.
        private static Hashtable _schemaMappings = null;
        //  These are tables that need to be flushed when a specific table is changed.  For
        //  example, when a TS file changes, we need to know what tables are depending on the
        //  TS stuff so we can reload it.
        private static Hashtable _reloadTableList = new Hashtable();
        //  Type overrides
        private static FieldDefinitionOverrides _fieldOverrides = new FieldDefinitionOverrides();
        /// <summary>
        /// Suffix of the cache key for the per-folder Hashtable that FixName uses to expand %codes;
        /// unlike the other cache entries, this one holds a Hashtable, not a DataTable.
        /// </summary>
        private const string FIELD_REPLACEMENTHASH = "FieldReplacementHash";
        /// <summary>
        /// Name of a marker column added to a cached definition table once its names have been
        /// rewritten, so later calls skip the rewrite and, for file tables, do not append the extra
        /// name rows again.
        /// </summary>
        private const string ALREADY_PROCESSED = "AlreadyProcessed";
        private const string DATA_TABLE_NAMES = "DataTableNames";
        private const string SYSTEM_DCT_FILE_DEFS = "SYSTEM_DCT_FILE_DEFS";
        private const string SYSTEM_DCT_RECORD_DEFS = "SYSTEM_DCT_RECORD_DEFS";
        private const string SYSTEM_DCT_HEAD_DEFS = "SYSTEM_DCT_HEAD_DEFS";
        private const string NAM_TS_FILE_TYPES = "NAM_TS_FILE_TYPES";
        private const string CTL_TS_SECTIONS = "CTL_TS_SECTIONS";
        private const string FLD_TS_SECTIONS = "FLD_TS_SECTIONS";
        private const string FLD_STANDARD_FIELDS = "FLD_STANDARD_FIELDS";
        private const string FILE_ID = "FILE_ID";
        private const string RECORD_DESCRIPTION = "RECORD_DESCRIPTION";
        private const string HEADER_DESCRIPTION = "HEADER_DESCRIPTION";
        /// <summary>
        /// Column added to file definition rows, holding the upper-case prefix, such as
        /// ARC_CUSTOMERS_, that starts every table name built for that file.
        /// </summary>
        private const string RootName = "RootName";
        private const string RECORD_ID = "RECORD_ID";
        private const string HEADER_ID = "HEADER_ID";
        private const string FIELD_ID = "FIELD_ID";
		#endregion
		#region Public Members
        #region Static methods
        public static DataTable GetDataTables(IDataBridge bridge)
        {
            // Registers this bridge for refresh and table-change events before anything is cached
            // for its folder, so the cached name list below can be flushed.
            AddToCache(bridge);
            string namesKey = string.Format("{0}_{1}", bridge.DataFolder, DATA_TABLE_NAMES);
            // The list is built once per DataFolder; later calls return the same DataTable
            // instance until a refresh or a watched table change flushes it.
            if (_metaDataTables.Contains(namesKey))
            {
                return (DataTable)_metaDataTables[namesKey];
            }
            // Only a system connection exposes SYSTEM_DCT_FILE_DEFS, so any other bridge is
            // refused here.
            if (!bridge.ValidTableName(SYSTEM_DCT_FILE_DEFS))
            {
                throw new SystemStoredProcedureException("Must be on a system connection to use this stored procedure.");
            }
            // The replacement hash must exist before FixName runs on the descriptions below, or
            // their %codes stay unexpanded.
            CreateFieldReplacementHash(bridge);
            DataTable fileTable = GetTable(bridge, SYSTEM_DCT_FILE_DEFS, SYSTEM_DCT_FILE_DEFS);
            DataTable recordTable = GetTable(bridge, SYSTEM_DCT_RECORD_DEFS, SYSTEM_DCT_RECORD_DEFS);
            DataTable headerTable = GetTable(bridge, SYSTEM_DCT_HEAD_DEFS, SYSTEM_DCT_HEAD_DEFS);
            // The result is not used here; the call registers NAM_TS_FILE_TYPES in the reload list
            // and caches it under this folder.
            GetTable(bridge, NAM_TS_FILE_TYPES, NAM_TS_FILE_TYPES);
            DataTable returnTable = new DataTable();
            returnTable.TableName = "TableNames";
            returnTable.Columns.Add("TableNames", typeof(string));
            
            // recordIndex and headerIndex walk the record and header tables in scanned order
            // alongside the sorted file rows, so those tables are taken to be grouped by FILE_ID
            // in ascending order; the new* copies remember where the current file's rows began.
            int recordIndex = 0;
            int newrecordIndex = 0;
            int headerIndex = 0;
            int newheaderIndex = 0;
            // Fills RootName and, where a file type has several names, appends extra file rows
            // sharing a FILE_ID; this must happen before the Select below so those rows are
            // included.
            ProcessFileTable(bridge, fileTable);
            // Rows with FILE_ID 0 are skipped, and the rest are sorted by FILE_ID so the repeated
            // ids from extra name rows sit next to each other.
            DataRow[] fileRows = fileTable.Select(string.Format("{0} <> 0", FILE_ID), FILE_ID);
            int currentFileId = 0;
            foreach (DataRow fileRow in fileRows)
            {
                // When a file row repeats the previous FILE_ID, the indexes rewind to where that
                // file's rows started, so each alternate root gets the same record and header
                // names; two rows for one file with roots ARC_CUST_ and ARC_VEND_ yield ARC_CUST_X
                // and ARC_VEND_X for a record X.
                if (currentFileId == (int)fileRow[FILE_ID])
                {
                    recordIndex = newrecordIndex;
                    headerIndex = newheaderIndex;
                }
                newrecordIndex = recordIndex;
                newheaderIndex = headerIndex;
                currentFileId = (int)fileRow[FILE_ID];
                string root = fileRow[RootName].ToString();
                // Consumes consecutive record rows for this file, stopping at the first row with a
                // different FILE_ID or at the end of the table.
                while (recordIndex < recordTable.Rows.Count && currentFileId == (int)recordTable.Rows[recordIndex][FILE_ID])
                {
                    string recordName = (string)recordTable.Rows[recordIndex][RECORD_DESCRIPTION];
                    // FixName expands %codes and gives lower-case underscore form; with root
                    // ARC_CUSTOMERS_ and description 'Customer Record' the name becomes
                    // ARC_CUSTOMERS_CUSTOMER_RECORD, the form GetFileId later parses.
                    recordName = FixName(bridge, recordName);

                    string tableName = string.Format("{0}{1}", root.ToUpper(), recordName.ToUpper());
                    returnTable.Rows.Add(new object[] { tableName });
                    recordIndex++;
                }
                // Header rows are walked the same way, so header tables are listed beside record
                // tables.
                while (headerIndex < headerTable.Rows.Count && currentFileId == (int)headerTable.Rows[headerIndex][FILE_ID])
                {
                    string recordName = (string)headerTable.Rows[headerIndex][HEADER_DESCRIPTION];
                    recordName = FixName(bridge, recordName);
                    string tableName = string.Format("{0}{1}", root.ToUpper(), recordName.ToUpper());
                    returnTable.Rows.Add(new object[] { tableName });
                    headerIndex++;
                }
            }
            // Sorting applies to the DefaultView only; the Rows collection keeps the build order.
            returnTable.DefaultView.Sort = "TableNames";
            _metaDataTables.Add(namesKey, returnTable);
            return returnTable;
        }

        internal static DataTable SetupTable(IDataBridge bridge, string tableName)
        {
            AddToCache(bridge);
            bool setupHash = false;
            // The column mapping is static and filled only on the first call in the process; later
            // calls add the same columns to a new table but leave the mapping as it is, so its
            // extra entries come from the first bridge's field-definition schema.
            if (_schemaMappings == null)
            {
                setupHash = true;
                // Case-insensitive keys let schema column names match regardless of case.
                _schemaMappings = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);
            }
            DataTable schemaTable = new DataTable(tableName);
            //  Setup the table
            schemaTable.Columns.Add("ColumnName");
            if (setupHash)
            {
                _schemaMappings.Add("ColumnName", "FIELD_NAME");
            }

            schemaTable.Columns.Add("ColumnDescription");
            if (setupHash)
            {
                _schemaMappings.Add("ColumnDescription", "FIELD_DESCRIPTION");
            }
            // Columns without a mapping, such as ColumnOrdinal, DataType, ProviderType,
            // AllowDBNull, BaseSchemaName, BaseCatalogName and BaseTableName, are filled directly
            // by GetSchemaDetails.
            schemaTable.Columns.Add("ColumnOrdinal", typeof(int));
            schemaTable.Columns.Add("ColumnSize", typeof(int));
            if (setupHash)
            {
                _schemaMappings.Add("ColumnSize", "BYTES");
            }

            schemaTable.Columns.Add("NumericScale", typeof(int));
            if (setupHash)
            {
                _schemaMappings.Add("NumericScale", "NUMERIC_DECIMAL_PLACES");
            }
            schemaTable.Columns.Add("DataType", typeof(Type));
            schemaTable.Columns.Add("ProviderType", typeof(DbType));
            schemaTable.Columns.Add("AllowDBNull", typeof(bool));
            
            schemaTable.Columns.Add("IsKeyColumn", typeof(bool));
            if (setupHash)
            {
                _schemaMappings.Add("IsKeyColumn", "PRIMARY_KEY_FIELD");
            }
            schemaTable.Columns.Add("BaseSchemaName");
            schemaTable.Columns.Add("BaseCatalogName");
            schemaTable.Columns.Add("BaseTableName");
            schemaTable.Columns.Add("BaseColumnName");
            if (setupHash)
            {
                // ColumnDescription and BaseColumnName both map to FIELD_DESCRIPTION, so each
                // schema row carries the description twice.
                _schemaMappings.Add("BaseColumnName", "FIELD_DESCRIPTION");
            }
            // Each row's ListData holds a DataSet with the field's code list, built in
            // GetSchemaDetails.
            schemaTable.Columns.Add("ListData", typeof(DataSet));
            DataTable tmp = new DataTable();
            // The bridge fills tmp with the field-definition columns; each is copied into the
            // schema table under its own name, and its Caption names the field-definition column
            // it is read from.
            bridge.GetFieldDefSchema(tmp);
            foreach (DataColumn col in tmp.Columns)
            {
                // A field-definition column whose name equals one added above makes Columns.Add
                // throw a DuplicateNameException.
                schemaTable.Columns.Add(col.ColumnName, col.DataType);
                if (setupHash)
                {
                    _schemaMappings.Add(col.ColumnName, col.Caption);
                }
            }
            return schemaTable;
        }

        public static DataTable GetSectionsTable(IDataBridge connection)
        {
            // Cached per DataFolder; the scan has no filter, so the whole CTL_TS_SECTIONS table is
            // held.
            string key = string.Format("{0}_{1}", connection.DataFolder, CTL_TS_SECTIONS);
            if (!_metaDataTables.Contains(key))
            {
                DataTable dataTable = connection.ExecuteScan(CTL_TS_SECTIONS, "",
                    null, null, null, null, LockAction.HqTransRead, "");
                _metaDataTables.Add(key, dataTable);
                // Registering the name lets a change to CTL_TS_SECTIONS flush this entry, but only
                // for a bridge that AddToCache has subscribed; this method does not call
                // AddToCache itself.
                AddToReloadTableList(CTL_TS_SECTIONS);
            }
            return (DataTable)_metaDataTables[key];
        }
        #endregion Static methods
        #region instance methods
        //  Read/write Methods
        public static void GetSchemaDetails(DataTable schemaTable, string tablename, string type, 
            string fieldName, IDataBridge dbConnection)
        {
            // Subscribes the bridge as passed in, before a SYSTEM type swaps dbConnection for the
            // system connection.
            AddToCache(dbConnection);
            string headerKey = string.Empty;
            //  Modify the type specified as necessary.
            if (type.ToUpper() == "DATA")
            {
                // DATA maps to the ZZ_DATA dictionary; headerKey then selects the _X variants of
                // the field and item-alpha tables, e.g. ZZ_DATA_X_DCT_FIELD_DEFS, while head and
                // record defs stay ZZ_DATA_DCT_*.
                type = "ZZ_DATA";
                headerKey = "_X";
            }
            else if (type.ToUpper() == "SYSTEM")
            {
                // SYSTEM reads the dictionary through the system connection, and every later cache
                // key then uses that connection's DataFolder.
                dbConnection = dbConnection.GetSystemConnection();
            }
            //  The record name is returned from this function as well.  We need record name
            //  because we need to know what record we are interested in the field definitions
            //  table.
            string recordName = "";
            // Throws on a table name without two underscores or with no matching file; on success
            // recordName holds the part after the file's root.
            int fileId = GetFileId(dbConnection, tablename, type, ref recordName);
            // Each definition table is scanned with a FILE_ID filter and cached per folder, label
            // and file id, so only this file's rows are loaded.
            DataTable headerTable = GetTable(dbConnection, string.Format("{0}_headerTable", type.ToUpper()),
                string.Format("{0}_DCT_HEAD_DEFS", type.ToUpper()), fileId);
            DataTable recordTable = GetTable(dbConnection, string.Format("{0}_recordTable", type.ToUpper()),
                string.Format("{0}_DCT_RECORD_DEFS", type.ToUpper()), fileId);
            DataTable fieldTable = GetTable(dbConnection, string.Format("{0}_fieldTable", type.ToUpper()),
                string.Format("{0}{1}_DCT_FIELD_DEFS", type.ToUpper(), headerKey), fileId);
            DataTable codeTable = GetTable(dbConnection, string.Format("{0}_alphaTable", type.ToUpper()),
                string.Format("{0}{1}_DCT_ITEM_ALPHAS", type.ToUpper(), headerKey), fileId);

            // Built before ProcessRecordTable so the descriptions are rewritten with %codes
            // expanded, matching the names GetDataTables produced.
            CreateFieldReplacementHash(dbConnection);
            ProcessRecordTable(recordTable, dbConnection, RECORD_DESCRIPTION);
            ProcessRecordTable(headerTable, dbConnection, HEADER_DESCRIPTION);
            // Single quotes are doubled for the filter literal. Descriptions were just rewritten
            // to lower case with underscores; DataTable comparisons ignore case unless
            // CaseSensitive is set, so an upper-case recordName still matches.
            DataRow[] recordRows = recordTable.Select(string.Format("{2}={0} and {3}='{1}'", fileId, recordName.Replace("'", "''"), FILE_ID, RECORD_DESCRIPTION));
            DataRow[] headerRows = headerTable.Select(string.Format("{2}={0} and {3}='{1}'", fileId, recordName.Replace("'", "''"), FILE_ID, HEADER_DESCRIPTION));

            DataRow[] fieldRows = null;

            //  Determine the fields for the given table.
            if ((recordRows.Length == 1) || (headerRows.Length == 1)) //  These are unique.
            {
                //  We only want to retrieve the fields for this specific table.
                int subFileNumber = -1;
                // A record match wins over a header match: CLASS_TYPE 2 with RECORD_ID for a
                // record, 1 with HEADER_ID for a header, and CLASS_NUM carries that id.
                int subFileType = 2;
                if (recordRows.Length == 1)
                {
                    subFileNumber = (int)recordRows[0][RECORD_ID];
                    subFileType = 2;
                }
                else if (headerRows.Length == 1)
                {
                    subFileNumber = (int)headerRows[0][HEADER_ID];
                    subFileType = 1;
                }
                // A non-empty fieldName narrows the result to that one field; an empty string
                // returns every field of the record or header.
                if (fieldName.Length > 0)
                {
                    fieldRows = fieldTable.Select(string.Format("FILE_ID={0} and CLASS_TYPE={3} and CLASS_NUM={2} and FIELD_NAME='{1}'",
                        fileId, fieldName.Replace("'", "''"), subFileNumber, subFileType));
                }
                else
                {
                    fieldRows = fieldTable.Select(string.Format("FILE_ID={0} and CLASS_TYPE={2} and CLASS_NUM={1}", fileId, subFileNumber, subFileType));
                }
            }
            else
            {
                //  We cannot uniquely identify the field.  We need to query for all fields.
                ArrayList fields = dbConnection.GetFields(tablename);
                // With no single record or header match, the bridge's field list for the table
                // supplies the ids, joined as FIELD_ID=3 OR FIELD_ID=8 and wrapped in parentheses
                // under the FILE_ID condition.
                ArrayList subQuery = new ArrayList();
                for (int i = 0; i < fields.Count; i++)
                {
                    ITSFieldInfo field = (ITSFieldInfo)fields[i];
                    subQuery.Add(string.Format("{1}={0}", field.FieldNumber, FIELD_ID));
                }
                string whereClause = string.Join(" OR ", (string[])subQuery.ToArray(typeof(string)));
                if (fieldName.Length > 0)
                {
                    whereClause = string.Format("{2}={0} and ({1}) and FIELD_NAME='{3}'", fileId, whereClause, FILE_ID, fieldName.Replace("'", "''"));
                }
                else
                {
                    whereClause = string.Format("{2}={0} and ({1})", fileId, whereClause, FILE_ID);
                }
                fieldRows = fieldTable.Select(whereClause);
            }
            // Overrides run before the types are read, so whatever ProcessRow changes in a row is
            // seen by the conversions below; the rows belong to the cached field table, so such
            // changes also remain in the cache.
            ProcessOverrides(tablename, fieldRows);
            // Ordinals follow the order of fieldRows, starting at 0.
            int columnOrdinal = 0;
            foreach (DataRow row in fieldRows)
            {
                // ======================================================================
                // 1. Add a new row and set the default values.
                // ======================================================================
                DataRow schemaRow = schemaTable.NewRow();
                // The row joins the table before its values are set, so each later assignment
                // writes straight into schemaTable.
                schemaTable.Rows.Add(schemaRow);
                // ToDbType takes the CLR type's full name, so System.UInt16 becomes DbType.UInt16;
                // an unsupported type raises a DataException after the row was already added.
                DbType provider = ToDbType(GetDataType(row).FullName);
                // Copies each mapped column, e.g. ColumnName from FIELD_NAME and ColumnSize from
                // BYTES; a mapped name missing from the field table makes the row indexer throw.
                foreach (string key in _schemaMappings.Keys)
                {
                    schemaRow[key] = row[_schemaMappings[key].ToString()];
                }
                schemaRow["ColumnOrdinal"] = columnOrdinal++;
                schemaRow["DataType"] = GetDataType(row);
                schemaRow["ProviderType"] = provider;
                // REQUIRED must be a non-null boolean; a required field gives AllowDBNull false.
                schemaRow["AllowDBNull"] = !(bool)row["REQUIRED"];
                schemaRow["BaseSchemaName"] = tablename;
                schemaRow["BaseCatalogName"] = "";
                schemaRow["BaseTableName"] = tablename;

                // ======================================================================
                // 2. Get the list data for this column (for tables that have a list).
                // ======================================================================
                //  First thing we need to do is get the id out so we know where to look.
                string id = row[FILE_ID].ToString();
                // FILE_ID and FIELD_ID identify this field's entries in the item-alpha table
                // loaded for the same file; both go into the filter unquoted, as numbers.
                string key2 = row[FIELD_ID].ToString();
                DataTable fieldData = new DataTable();
                fieldData.Columns.Add("FileId");
                fieldData.Columns.Add("FieldId");
                fieldData.Columns.Add("Id");
                fieldData.Columns.Add("Abbreviation");
                fieldData.Columns.Add("Description");
                DataRow[] fieldRowData = codeTable.Select(string.Format("{2}={0} and {3}={1}", id, key2, FILE_ID, FIELD_ID));
                foreach (DataRow rowData in fieldRowData)
                {
                    // Values are copied by position, so the item-alpha table's first columns are
                    // taken to line up with FileId, FieldId, Id, Abbreviation and Description; a
                    // source row with more than five values makes Rows.Add throw.
                    fieldData.Rows.Add(rowData.ItemArray);
                }
                DataSet listData = new DataSet();
                listData.Tables.Add(fieldData);
                // A field without code entries still gets a DataSet holding one empty table.
                schemaRow["ListData"] = listData;
            }
        }
        #endregion instance methods

        #region Private methods.
        //  These are connection events that we need to respond to.
        private static void AddToCache(IDataBridge bridge)
        {
            // Subscription happens once per bridge instance; the refresh and change handlers
            // remove it from this table, so the next call subscribes it again.
            if (!_connectionCache.Contains(bridge))
            {
                _connectionCache.Add(bridge, bridge);
                ((IDataBridgeCacheManagement)bridge).ConnectionRefreshed += new ConnectionRefreshedEventHandler(bridge_ConnectionRefreshed);
                ((IDataBridgeCacheManagement)bridge).TableChanged += new TableChangedHandler(bridge_TableChanged);
            }
        }
         
        private static void CreateFieldReplacementHash(IDataBridge connection)
        {
            // FLD_STANDARD_FIELDS is read through the system connection, while the site sections
            // come from the given connection.
            IDataBridge dbConnection = connection.GetSystemConnection();
            // The hash is cached under the given connection's folder, the same key FixName looks
            // up.
            string key = string.Format("{0}_{1}", connection.DataFolder, FIELD_REPLACEMENTHASH);
            string fldmisc = FLD_TS_SECTIONS;
            string fldmiscsite = FLD_TS_SECTIONS;
            // When the connection has no FLD_TS_SECTIONS, CTL_TS_SECTIONS supplies the site
            // descriptions, and the system connection's FLD_TS_SECTIONS is layered on top further
            // down.
            if (!connection.ValidTableName(fldmisc))
            {
                fldmisc = CTL_TS_SECTIONS;
            }
            // Nothing is built if the hash exists or either source table is missing; FixName then
            // only normalises spaces, hyphens and case.
            if (!_metaDataTables.Contains(key) && dbConnection.ValidTableName(FLD_STANDARD_FIELDS) && connection.ValidTableName(fldmisc))
            {
                Hashtable replacementHash = new Hashtable();
                DataTable fromStandardFields = dbConnection.ExecuteScan(FLD_STANDARD_FIELDS, "",
                    null, null, null, null, LockAction.HqTransRead, "");
                DataTable fromSiteFields = connection.ExecuteScan(fldmisc, "",
                    null, null, null, null, LockAction.HqTransRead, "");
                foreach (DataRow fromStandardRow in fromStandardFields.Rows)
                {
                    // Standard codes are keyed as %CODE, e.g. FIELD_CODE AMT gives %AMT.
                    // Hashtable.Add throws if a key occurs twice among the standard and site rows.
                    replacementHash.Add(string.Format("%{0}", fromStandardRow["FIELD_CODE"].ToString()), fromStandardRow["DESCRIPTION"]);
                }
                foreach (DataRow fromSiteRow in fromSiteFields.Rows)
                {
                    // Site codes are keyed as %FLDCODE.SECTION, e.g. FLDCODE AMT in section 2
                    // gives %AMT.2.
                    replacementHash.Add(string.Format("%{0}.{1}", fromSiteRow["FLDCODE"], fromSiteRow["SECTION"]), fromSiteRow["CNDESC"]);
                }
                //  Need to select site specific details first, then overwrite with custom if appropriate.
                if (fldmisc != fldmiscsite)
                {
                    // Uses the indexer, so custom entries replace site entries with the same key
                    // or add new ones.
                    DataTable fromCustomSiteFields = dbConnection.ExecuteScan(fldmiscsite, "",
                        null, null, null, null, LockAction.HqTransRead, "");
                    foreach (DataRow fromCustomSiteRow in fromCustomSiteFields.Rows)
                    {
                        replacementHash[string.Format("%{0}.{1}", fromCustomSiteRow["FLDCODE"], fromCustomSiteRow["SECTION"])] = fromCustomSiteRow["CNDESC"];
                    }
                }
                _metaDataTables.Add(key, replacementHash);
                // All three source tables are registered, so a change to any of them flushes the
                // folder's cache, this hash included.
                AddToReloadTableList(CTL_TS_SECTIONS);
                AddToReloadTableList(FLD_STANDARD_FIELDS);
                AddToReloadTableList(FLD_TS_SECTIONS);
            }
        }

        private static void ProcessRecordTable(DataTable recordTable, IDataBridge dbConnection, string field)
        {
            // The marker column keeps the rewrite to once per cached table, since the same
            // DataTable comes back from the cache on later calls.
            if (recordTable.Columns.Contains(ALREADY_PROCESSED))  //  We have already been processed.
            {
                return;
            }
            foreach (DataRow row in recordTable.Rows)
            {
                // Rewrites the description in place, e.g. 'Customer Record' becomes
                // customer_record, so later Select filters compare against the same form as the
                // names from GetDataTables.
                row[field] = FixName(dbConnection, row[field].ToString());
            }
            recordTable.Columns.Add(ALREADY_PROCESSED);
        }

        private static void ProcessFileTable(IDataBridge dbConnection, DataTable fileTable)
        {
            // ProcessWithTypes appends rows, so a second pass over the same cached table would add
            // them again; the marker stops that.
            if (fileTable.Columns.Contains(ALREADY_PROCESSED))
            {
                return;
            }
            if (!fileTable.Columns.Contains(RootName))
            {
                // Adding only when absent avoids a DuplicateNameException if the table already has
                // the column.
                fileTable.Columns.Add(RootName);
            }
            //  See if we can retrieve the file name types table.  If not, fall back to
            //  existing behavior.  Otherwise, do more fancy processing for specific tables.
            DataTable typesTable = GetTable(dbConnection.GetSystemConnection(), NAM_TS_FILE_TYPES,
                NAM_TS_FILE_TYPES);
            // typesTable is null when the system connection lacks NAM_TS_FILE_TYPES. Every row
            // first gets a root from its own FILENAME, and rows whose type has name entries are
            // then overwritten, so ProcessWithTypes must run second.
            if (typesTable != null)
            {
                //  First we process for all files that do not need special handling.
                ProcessWithoutTypes(dbConnection, fileTable);
                //  Now we process the files that we can get the file name types for.
                ProcessWithTypes(dbConnection, fileTable, typesTable);
            }
            else
            {
                ProcessWithoutTypes(dbConnection, fileTable);
            }
            fileTable.Columns.Add(ALREADY_PROCESSED);
        }

        private static void ProcessWithoutTypes(IDataBridge dbConnection, DataTable fileTable)
        {
            foreach (DataRow fileRow in fileTable.Rows)
            {
                // A DBNull FILENAME is not null here, but its ToString is empty, so the length
                // test catches it; such rows get a path made from description, app abbreviation
                // and file type.
                if ((fileRow["FILENAME"] == null) || (fileRow["FILENAME"].ToString().Length == 0))
                {
                    // For example description Ledger, APP_ABBR gl and FILE_TYPE m give
                    // z:\zz\Ledger.GLM.
                    fileRow["FILENAME"] = string.Format("z:\\zz\\{0}.{1}{2}",
                        fileRow["FILE_DESCRIPTION"], fileRow["APP_ABBR"].ToString().ToUpper(),
                        fileRow["FILE_TYPE"].ToString().ToUpper());
                }
                string fName = fileRow["FILENAME"].ToString();
                // Keeps only the text after the last backslash; with none, LastIndexOf returns -1
                // and the whole string is kept.
                fName = fName.Substring(fName.LastIndexOf("\\") + 1);
                // The root is the extension, then the base name, each followed by an underscore:
                // Ledger.GLM gives GLM_LEDGER_.
                fileRow[RootName] = string.Format("{0}_{1}_", Path.GetExtension(fName).TrimStart('.'), Path.GetFileNameWithoutExtension(fName)).ToUpper();

            }
        }
        private static void ProcessWithTypes(IDataBridge dbConnection, DataTable fileTable,
            DataTable types)
        {
            // Extra rows go into a clone with the same columns because rows cannot be added to
            // fileTable while its Rows are being enumerated; they are appended after the loop.
            DataTable tempTable = fileTable.Clone();
            //  First, find the ones that have multiple name references.
            foreach (DataRow row in fileTable.Rows)
            {
                // nameRow is null unless the types table has exactly one entry for this file's
                // type with NUM_NAMES above 0.
                DataRow nameRow = GetNameRow(row, types);
                if (nameRow != null)
                {
                    for (int i = 0; i < (int)nameRow["NUM_NAMES"]; i++)
                    {
                        string key = string.Format("NAME_{0}", i);
                        // NAME_0 rewrites the original row; NAME_1 onward each add a copy that
                        // keeps FILE_ID and the other fields, which GetDataTables later reads as
                        // alternate roots for the same file.
                        DataRow newRow = row;
                        if (i != 0)
                        {
                            newRow = tempTable.Rows.Add(row.ItemArray);
                        }
                        // For NUM_NAMES 2, FILE_TYPE arc and names Cust and Vend, the original row
                        // gets z:\zz\Cust.ARC with root ARC_CUST_, and the copy gets
                        // z:\zz\Vend.ARC with root ARC_VEND_.
                        newRow["FILENAME"] = string.Format("z:\\zz\\{0}.{1}",
                            nameRow[key], nameRow["FILE_TYPE"].ToString().ToUpper());
                        newRow[RootName] = string.Format("{0}_{1}_", nameRow["FILE_TYPE"], nameRow[key]).ToUpper();
                    }
                }
            }
            foreach (DataRow row in tempTable.Rows)
            {
                // Rows are re-added by their values, since a DataRow already in the clone cannot
                // be added to another table.
                fileTable.Rows.Add(row.ItemArray);
            }
        }

        private static string FixName(IDataBridge dbConnection, string name)
        {
            // Without a cached hash for this folder, %codes stay in the name and only the final
            // normalisation applies.
            string key = string.Format("{0}_{1}", dbConnection.DataFolder, FIELD_REPLACEMENTHASH);
            if (_metaDataTables.Contains(key))
            {
                int old = name.IndexOf("%");
                Hashtable fieldReplacement = (Hashtable)_metaDataTables[key];
                // Each pass takes the text from the first % up to the next space or the end, e.g.
                // %AMT.2 in '%AMT.2 Total', and replaces every occurrence with its description; a
                // code absent from the hash looks up null, and String.Replace with a null value
                // removes the code.
                for (; old != -1; old = name.IndexOf("%"))
                {
                    string newName = name.Substring(old, name.IndexOf(" ", old) != -1 ? name.IndexOf(" ", old) - old : name.Length - old);
                    name = name.Replace(newName, (string)fieldReplacement[newName]);
                }
            }
            // Spaces and hyphens become underscores and the result is lower case: 'Amount
            // Total-Net' gives amount_total_net.
            return name.Replace(" ", "_").Replace("-", "_").ToLower();
        }

        private static DbType ToDbType(string type)
        {
            // Strips the namespace so the remaining name, e.g. Int32, can be looked up as a DbType
            // member.
            if (type.IndexOf("System.") == 0)
            {
                type = type.Substring("System.".Length,
                    type.Length - "System.".Length);
            }

            Type dbType = typeof(DbType);
            try
            {
                //  Bug #5161, the regular DataTable class thinks a 'char' is 
                //  a 16 bit length string.  We need to map it to a byte.
                if (type.CompareTo("Char") == 0)
                {
                    type = "Byte";
                }
                else if (type.CompareTo("Byte[]") == 0)
                {
                    type = "Binary";
                }
                // Looks up the enum member by name through reflection; a name that is not a DbType
                // member yields no field, and the resulting exception becomes a DataException
                // naming the type.
                DbType retType = (DbType)dbType.GetField(type).GetValue(dbType);
                return retType;
            }
            catch (Exception ee)
            {
                throw new DataException(string.Format("Unsupported type: {0}.  Error: {1}",
                    type.ToString(), ee.Message));
            }
        }

        private static Type GetDataType(DataRow row)
        {
            // These three columns are read and cast for every row before FIELD_TYPE is checked, so
            // they must be non-null even for non-numeric fields.
            int decimalPlaces = (int)row["NUMERIC_DECIMAL_PLACES"];
            bool signed = (bool)row["NUMERIC_SIGNED"];
            int length = (int)row["BYTES"];
            // Any FIELD_TYPE not listed below falls back to int.
            Type dataType = typeof(int);
            switch ((string)row["FIELD_TYPE"])
            {
                case "X_ALPHA":
                case "X_PHONE":
                    dataType = typeof(string);
                    break;
                case "X_SOCSEC":
                    dataType = typeof(UInt32);
                    break;
                case "X_NUMERIC":
                    // Any decimal places make the field a double, whatever its byte size.
                    if (decimalPlaces > 0)
                    {
                        dataType = typeof(double);
                    }
                    else
                    {
                        // Without decimals, the byte size picks the width and NUMERIC_SIGNED the
                        // sign: BYTES 2 unsigned gives UInt16, and sizes other than 1 and 2 all
                        // give 32-bit types.
                        switch (length)
                        {
                            case 1:
                                dataType = (signed) ? typeof(SByte) : typeof(Byte);
                                break;
                            case 2:
                                dataType = (signed) ? typeof(Int16) : typeof(UInt16);
                                break;
                            case 4:
                            default:
                                dataType = (signed) ? typeof(Int32) : typeof(UInt32);
                                break;
                        }
                    }
                    break;
                case "X_RADIO":
                case "X_LIST":
                case "X_COMBO":
                    dataType = typeof(Int16);
                    break;
                case "X_DATE":
                case "X_TIME":
                    dataType = typeof(DateTime);
                    break;
                case "X_CHECKBOX":
                    dataType = typeof(bool);
                    break;
                case "X_BINARY":
                    dataType = typeof(Byte[]);
                    break;
                default:
                    break;
            }
            return dataType;
        }

        private static DataRow GetNameRow(DataRow fileRow, DataTable types)
        {
            DataRow retVal = null;
            // The lookup key is APP_ABBR followed by FILE_TYPE in lower case, e.g. GL and M give
            // glm.
            string type = string.Format("{0}{1}", fileRow["APP_ABBR"], fileRow["FILE_TYPE"]).ToLower();
            DataRow[] rows = types.Select(string.Format("FILE_TYPE='{0}'", type));
            // No match and several matches both give null, as does a match with NUM_NAMES 0,
            // leaving the row to ProcessWithoutTypes.
            if (rows.Length == 1)
            {
                if ((int)rows[0]["NUM_NAMES"] > 0)
                {
                    retVal = rows[0];
                }
            }
            return retVal;
        }

        private static DataTable GetTable(IDataBridge dbConnection, string name, string tableName)
        {
            // fileId 0 means an unfiltered scan of the whole table.
            return GetTable(dbConnection, name, tableName, 0);
        }

        private static void AddToReloadTableList(string tablename)
        {
            // Entries are keyed by the exact name given; bridge_TableChanged upper-cases incoming
            // names, and the names registered in this class are all built in upper case.
            if (!_reloadTableList.Contains(tablename))
            {
                _reloadTableList.Add(tablename, tablename);
            }
        }

        private static DataTable GetTable(IDataBridge dbConnection, string name,
            string tableName, int fileId)
        {
            // The cache label, not the physical table name, goes into the key with the file id, so
            // filtered and unfiltered scans are cached apart, e.g. folder_ZZ_DATA_fieldTable_7.
            string key = string.Format("{0}_{1}_{2}", dbConnection.DataFolder, name, fileId);
            // Registered before the existence check, so even a missing table's name triggers a
            // flush when it changes.
            AddToReloadTableList(tableName);
            
            DataTable retTable = (DataTable)_metaDataTables[key];
            if (retTable == null)
            {
                // A table unknown to the bridge yields null and nothing is cached, so the next
                // call tries again.
                if (dbConnection.ValidTableName(tableName))
                {
                    string where = (fileId != 0) ? string.Format("FILE_ID={0}", fileId) : "";
                    retTable = dbConnection.ExecuteScan(tableName, where,
                        null, null, null, null, LockAction.HqTransRead, "");
                    _metaDataTables.Add(key, retTable);
                }
            }
            return retTable;
        }

        private static void FlushCache(IDataBridge dbConnection)
        {
            // Keys are gathered first because a Hashtable cannot be changed while its keys are
            // enumerated; every entry whose key starts with this DataFolder and an underscore is
            // removed, including the name list, replacement hash and file tables.
            ArrayList keys = new ArrayList();
            foreach (string key in _metaDataTables.Keys)
            {
                if (key.StartsWith(string.Format("{0}_", dbConnection.DataFolder)))
                {
                    keys.Add(key);
                }
            }
            foreach (string key in keys)
            {
                _metaDataTables.Remove(key);
            }
        }

        private static void ProcessOverrides(string tableName, DataRow[] rows)
        {
            // Rows go to the overrides one at a time only when the table has any; otherwise they
            // are left as read.
            if (_fieldOverrides.HasOverrides(tableName))
            {
                foreach (DataRow row in rows)
                {
                    _fieldOverrides.ProcessRow(tableName, row);
                }
            }
        }

        /// <summary>
        /// Gets the file id by analyzing the tablename.
        /// </summary>
        /// <param name="dbConnection">The db connection.</param>
        /// <param name="tablename">The tablename.</param>
        /// <param name="type">The type.</param>
        /// <param name="recordName">Receives the record name part of the tablename.</param>
        private static int GetFileId(IDataBridge dbConnection, string tablename, string type, ref string recordName)
		{
            //  There is a dependency on the file definition defs.  If the info
            //  in the file definition defs changes, we need to update our meta data.
            string fileDefKey = string.Format("{0}_{1}_fileTable", dbConnection.DataFolder, type);
            // The file definition table is cached per folder and the type string as given, after
            // ProcessFileTable has added roots and any extra name rows.
            DataTable fileDefTable = (DataTable)_metaDataTables[fileDefKey];
            if (fileDefTable == null)
            {
                string fileTable = string.Format("{0}_DCT_FILE_DEFS", type.ToUpper());
                fileDefTable = dbConnection.ExecuteScan(fileTable, "", null, null, null, null,
                    LockAction.HqTransRead, "");
                ProcessFileTable(dbConnection, fileDefTable);
                _metaDataTables.Add(fileDefKey, fileDefTable);
                AddToReloadTableList(fileTable);
            }
            // Parsing example: ARC_CUSTOMERS_CUSTOMER_RECORD gives prefix ARC and, from between
            // the first two underscores, CUSTOMERS, combined as CUSTOMERS.ARC and compared with
            // the upper-cased last path segment of each FILENAME.
            string appPrefix = (tablename.Length < 3) ? string.Empty : tablename.Substring(0, 3); ;
            int record = tablename.IndexOf("_");
            // At least two underscores are required; a name such as ARC_CUSTOMERS fails here with
            // the resource message.
            if (record == -1 || tablename.IndexOf("_", record + 1) == -1 || tablename.Length < 3)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                    ProviderResources.TableFormatIsInvalid, tablename));
            }
            int fileTypEindex = tablename.IndexOf("_", record + 1);
            string fileTypeString = tablename.Substring(record + 1, fileTypEindex - (record + 1));
            appPrefix = string.Format("{0}.{1}", fileTypeString, appPrefix).ToUpper();
            int fileId = -1;
            // Rows are searched in table order and the first match wins; each alternate name row
            // has its own FILENAME, so it matches on its own.
            foreach (DataRow fileInfo in fileDefTable.Rows)
            {
                string fName = (string)fileInfo["FILENAME"];
                fName = fName.Substring(fName.LastIndexOf("\\") + 1);
                fName = fName.ToUpper();
                if (fName == appPrefix)
                {
                    fileId = (int)fileInfo[FILE_ID];
                    // recordName is whatever follows the matched row's root, e.g. CUSTOMER_RECORD
                    // after ARC_CUSTOMERS_; it is cut by the root's length, not by comparing the
                    // text.
                    recordName = tablename.Substring(fileInfo[RootName].ToString().Length);
                    break;
                }
            }
            //  This should never happen.  We are calling this function
            //  dispite the result of the meta data tables retrieving.
            if (fileId == -1)
            {
                throw new Exception("Unable to retrieve metadata from the database.");
            }
            return fileId;
		}


        //  Event Handlers
        private static void bridge_ConnectionRefreshed(object sender, EventArgs e)
        {
            // Removing the bridge means the next public call runs AddToCache for it again; then
            // every cache entry for its folder is removed.
            _connectionCache.Remove(sender);
            FlushCache((IDataBridge)sender);
        }

        private static void bridge_TableChanged(object sender, string tableName)
        {
            // Only a change to a table in the reload list, compared in upper case, flushes the
            // folder; other changes leave the cache as is.
            if (_reloadTableList.Contains(tableName.ToUpper()))
            {
                _connectionCache.Remove(sender);
                FlushCache((IDataBridge)sender);
            }
        }
        #endregion Private methods.
		#endregion Public Members
    }
}
