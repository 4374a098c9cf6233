/*
 * Exposes each registered dictionary type as eight virtual tables and builds the matching
 * definition cursor when one of them is opened. Add records a type under the key
 * "<name>_DCT_FILES". GetTables then lists "<NAME>_DCT_FILE_DEFS" and its seven siblings, each
 * tagged with that key. CursorFactory takes that key back as the table type, picks the cursor
 * class from the table-name suffix, and gives each cursor its own file manager, which reads from a
 * cursor opened on the connection.
 */
namespace Sage.Data.CRE.Transactional
{
	using System;
	using System.Collections;


    internal class DictionaryCursorFactory : ICursorFactory
    {
		const string TableName_FileDefs   = "_DCT_FILE_DEFS";
		const string TableName_RecordDefs = "_DCT_RECORD_DEFS";
		const string TableName_HeadDefs   = "_DCT_HEAD_DEFS";
		const string TableName_AltKeyDefs = "_DCT_ALT_KEY_DEFS";
		const string TableName_FieldDefs  = "_DCT_FIELD_DEFS";
		const string TableName_ItemAlphas = "_DCT_ITEM_ALPHAS";
		const string TableName_SecureDefs = "_DCT_SECURE_DEFS";
		const string TableName_AuthDefs   = "_DCT_AUTH_DEFS";
		/// <summary>
		/// Must equal the number of suffix constants above, since GetTables sizes its array from it
		/// and fills exactly that many entries per type.
		/// </summary>
		const int NumTablesPerType = 8;
		class DctType
		{
			public string Key;
			public string Name;
			public string CursorName;
			public Type   ManagerType;

			public DctType(string key, string name, string cursorName, Type type)
			{
				this.Key = key;
				this.Name = name;
				this.CursorName = cursorName;
				this.ManagerType = type;
			}
		}
		IDataConnection     _con;
		IVirtualDataFolder     _folder;
		Hashtable           _dctTypes;

		public DictionaryCursorFactory(IDataConnection con) : this (con, null)
		{
		}

		public DictionaryCursorFactory(IDataConnection con, IVirtualDataFolder folder)
		{
			_con      = con;
			_folder   = folder;
			// Keys are case-insensitive, so a table type passed in any letter case still finds its
			// entry.
			_dctTypes = new Hashtable(CaseInsensitiveHashCodeProvider.Default, 
				CaseInsensitiveComparer.Default);
		}

		/// <summary>
		/// Hashtable.Add throws on a duplicate key, so registering the same type name twice, even
		/// in a different case, fails.
		/// </summary>
		public void Add(string dctTypeName, string fileScanCursorName, Type type)
		{
            string key = string.Format("{0}_DCT_FILES", dctTypeName);
			_dctTypes.Add(key, new DctType(key, dctTypeName.ToUpper(), fileScanCursorName, type));
		}

		IFileManager CreateFileManager(DctType dctType, CursorMode mode, bool open_incompatible)
		{
			IDataCursor cursor = _con.CreateCursor(dctType.CursorName, mode, open_incompatible);
            // The manager type must have a constructor that accepts the folder and the new cursor,
            // or Activator.CreateInstance throws.
            return ((IFileManager)(System.Activator.CreateInstance(dctType.ManagerType, new object[] { _folder, cursor })));
		}

		public TableSchemaInfo[] GetTables()
		{
			// For two registered types this gives 16 entries, filled in groups of eight per type.
			TableSchemaInfo[] tables = new TableSchemaInfo[_dctTypes.Count * NumTablesPerType];

			int j = 0;
			foreach(DctType dctType in _dctTypes.Values)
			{
				tables[j].TableName = dctType.Name + TableName_FileDefs;
				tables[j].TableType = dctType.Key;
				j++;

				tables[j].TableName = dctType.Name + TableName_RecordDefs;
				tables[j].TableType = dctType.Key;
				j++;

				tables[j].TableName = dctType.Name + TableName_HeadDefs;
				tables[j].TableType = dctType.Key;
				j++;

				tables[j].TableName = dctType.Name + TableName_AltKeyDefs;
				tables[j].TableType = dctType.Key;
				j++;

				tables[j].TableName = dctType.Name + TableName_FieldDefs;
				tables[j].TableType = dctType.Key;
				j++;

				tables[j].TableName = dctType.Name + TableName_ItemAlphas;
				tables[j].TableType = dctType.Key;
				j++;

				tables[j].TableName = dctType.Name + TableName_SecureDefs;
				tables[j].TableType = dctType.Key;
				j++;

				tables[j].TableName = dctType.Name + TableName_AuthDefs;
				tables[j].TableType = dctType.Key;
				j++;
			}

			return tables;
		}

        // *******************************************************************
        public IDataCursor CursorFactory(string tableName,
                                         string tableType,
                                         CursorMode mode,
                                         bool open_incompatible)
        {
            DctType dctType = _dctTypes[tableType] as DctType;

            // Returning null tells the caller this factory does not serve the requested table
            // type.
            if ( dctType == null ) return null;

            // The suffix constants are upper case, so the name is upper-cased first and
            // "data_dct_field_defs" still matches.
            tableName = tableName.ToUpper();

            if ( tableName.EndsWith(TableName_FileDefs) )
            {
                // No suffix ends another suffix, so the order of these checks does not change
                // which branch is taken.
                return new FileDefCursor(_con, CreateFileManager(dctType, mode, open_incompatible));
            }
            else if ( tableName.EndsWith(TableName_RecordDefs) )
            {
                return new RecordDefCursor(_con, CreateFileManager(dctType, mode, open_incompatible));
            }
            else if ( tableName.EndsWith(TableName_FieldDefs) )
            {
                return new FieldDefCursor(_con, CreateFileManager(dctType, mode, open_incompatible));
            }
            else if ( tableName.EndsWith(TableName_HeadDefs) )
            {
                return new HeadDefCursor(_con, CreateFileManager(dctType, mode, open_incompatible));
            }
            else if ( tableName.EndsWith(TableName_AltKeyDefs) )
            {
                return new KeyDefCursor(_con, CreateFileManager(dctType, mode, open_incompatible));
            }
            else if ( tableName.EndsWith(TableName_ItemAlphas) )
            {
                // create a cursor on the manager and pass the IDataCursor
                // as a parameter to ItemAlphaCursor.
                IDataCursor fieldCursor = new FieldDefCursor(_con, CreateFileManager(dctType, mode, open_incompatible));
                // Item alphas are not read directly; the item alpha cursor wraps a
                // field-definition cursor over the same dictionary.
                return new ItemAlphaCursor(_con, fieldCursor);
            }
            else if ( tableName.EndsWith(TableName_SecureDefs) )
            {
                return new SecureDefCursor(_con, CreateFileManager(dctType, mode, open_incompatible));
            }
            else if ( tableName.EndsWith(TableName_AuthDefs) )
            {
                return new AuthDefCursor(_con, CreateFileManager(dctType, mode, open_incompatible));
            }

            // Reached for a name with none of the eight suffixes.
            return null;
        }

		public void Close()
		{
			// After Close the factory cannot be used again, because lookups and cursor creation go
			// through these cleared references.
			_con = null;
			_dctTypes = null;
		}
	}
}
