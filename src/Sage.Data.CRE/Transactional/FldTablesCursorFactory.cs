/*
 * Serves four fixed system-field tables as cursors. GetTables reports each of the four names with
 * the type SYSTEM_FIELDS, and CursorFactory maps a matching name to a DataTable that is built on
 * first use and kept in a static field. Every factory instance, and every cursor it hands out,
 * therefore shares the same four tables. Only the connection belongs to an instance; it is passed
 * to each new DataTableCursor.
 */
namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Implements the ICursorFactory
	/// interface to instantiate cursors
	/// that serve schema data from the FLD_TS_ and FLD_STANDARD
	/// tables.
	/// </summary>
	internal class FldTablesCursorFactory : ICursorFactory
	{
		/// <summary>
		/// The TableSchemaInfo returned by GetTables.
		/// </summary>
		private static TableSchemaInfo[] _tableSchemas =
			new TableSchemaInfo[]
			{
				new TableSchemaInfo(TableName_AcctMisc_Fields, TableType),
				new TableSchemaInfo(TableName_AcctStandard_Fields, TableType),
				new TableSchemaInfo(TableName_AcctMisc_Sections, TableType),
				new TableSchemaInfo(TableName_AcctMisc_CustomLists, TableType),
			};

		/// <summary>
		/// Table type every request must carry; CursorFactory returns null for any other type
		/// before it looks at the name.
		/// </summary>
		private const string TableType = "SYSTEM_FIELDS";

		private const string TableName_AcctMisc_Fields = "FLD_TS_FIELDS";
		private const string TableName_AcctStandard_Fields = "FLD_STANDARD_FIELDS";
		private const string TableName_AcctMisc_Sections = "FLD_TS_SECTIONS";
		private const string TableName_AcctMisc_CustomLists = "FLD_TS_CUSTOM_LISTS";
		/// <summary>
		/// Lazily built tables: each stays null until its property is first read, then is kept for
		/// the life of the process and shared by all instances.
		/// </summary>
		private static System.Data.DataTable _tsFieldsTable = null;
		private static System.Data.DataTable _stdFieldsTable = null;
		private static System.Data.DataTable _tsSectionsTable = null;
		private static System.Data.DataTable _tsCustomListsTable = null;

		private IDataConnection _conn;

		public FldTablesCursorFactory(IDataConnection conn) { _conn = conn; }

		public TableSchemaInfo[] GetTables()
		{
			return _tableSchemas;
		}

		private static System.Data.DataTable TSFieldsTable
		{
			get
			{
				if (_tsFieldsTable == null)
				{
					// The second argument is true here and false for the standard fields table;
					// its meaning rests with SystemFieldsTable.
					_tsFieldsTable = Sage.Data.CRE.Transactional.Tables.SystemFieldsTable(TableName_AcctMisc_Fields, true);
				}
				return _tsFieldsTable;
			}
		}

		private static System.Data.DataTable StdFieldsTable
		{
			get
			{
				if (_stdFieldsTable == null)
				{
					_stdFieldsTable = Sage.Data.CRE.Transactional.Tables.SystemFieldsTable(TableName_AcctStandard_Fields, false);
				}
				return _stdFieldsTable;
			}
		}

		private static System.Data.DataTable TSSectionsTable
		{
			get
			{
				if (_tsSectionsTable == null)
				{
					_tsSectionsTable = Sage.Data.CRE.Transactional.Tables.SystemSectionsTable(TableName_AcctMisc_Sections);
				}
				return _tsSectionsTable;
			}
		}

		private static System.Data.DataTable TSCustomListsTable
		{
			get
			{
				if (_tsCustomListsTable == null)
				{
					_tsCustomListsTable = Sage.Data.CRE.Transactional.Tables.SystemCustomListsTable(TableName_AcctMisc_CustomLists);
				}
				return _tsCustomListsTable;
			}
		}


		public IDataCursor CursorFactory(string tableName, string tableType, CursorMode mode, bool open_incompatible)
		{
			if (tableType != TableType) { return null; }

			System.Data.DataTable dt = null;
			// A name outside the four constants leaves dt null, so the method returns null rather
			// than throwing.
			switch(tableName)
			{
				case TableName_AcctMisc_Fields:
					dt = TSFieldsTable;
					break;
				case TableName_AcctStandard_Fields:
					dt = StdFieldsTable;
					break;
				case TableName_AcctMisc_Sections:
					dt = TSSectionsTable;
					break;
				case TableName_AcctMisc_CustomLists:
					dt = TSCustomListsTable;
					break;
			}

			IDataCursor cur = null;

			// Each call yields a new cursor over the same shared table.
			if (dt != null)
				cur = new DataTableCursor(_conn, dt);

			return cur;
		}

		/// <summary>
		/// Nothing to release: the cached tables are static and outlive the factory.
		/// </summary>
		public void Close() { }
	}
}
