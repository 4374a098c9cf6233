/*
 * Stores file scanners by table name, ignoring case. When asked for a table of type FILE_SCANNER,
 * it hands out a cursor over that scanner. GetTables lists the registered names, and Close drops
 * both the scanners and the connection, so Close must be the last call.
 */
using System.Collections;

namespace Sage.Data.CRE.Transactional
{
	internal class FileScanCursorFactory : ICursorFactory
	{
		private const string TableType = "FILE_SCANNER";

		private IDataConnection _con;

		private System.Collections.Hashtable _scanners;

		public FileScanCursorFactory(IDataConnection con)
		{
			_con = con;
			// The case-insensitive hash provider and comparer make "Jobs" and "JOBS" the same key.
			_scanners = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);
		}

		public void Add(string tableName, FileScanner scanner)
		{
			// Hashtable.Add throws ArgumentException when the name is already registered in any
			// casing.
			_scanners.Add(tableName, scanner);
		}

		#region ICursorFactory Members

		public TableSchemaInfo[] GetTables()
		{			
			// TableSchemaInfo is a struct, so every array element already exists and is filled in
			// place.
			TableSchemaInfo[] infos = new TableSchemaInfo[_scanners.Count];
			int i = 0;
			foreach(string name in _scanners.Keys)
			{
				infos[i].TableName = name;
				infos[i].TableType = TableType;
				i++;
			}
			return infos;
		}

		public IDataCursor CursorFactory(string tableName, string tableType, CursorMode mode, bool open_incompatible)
		{
			// The type comparison is ordinal and case-sensitive. A wrong type or unknown table
			// gives null, not an exception.
			if(tableType != TableType)
				return null;

			FileScanner scanner = _scanners[tableName] as FileScanner;
			if(scanner == null)
				return null;

			return new FileScanCursor(_con, scanner);
		}

		public void Close()
		{
			_scanners = null;
			_con = null;
		}

		#endregion
	}

	internal struct TableSchemaInfo
	{
		public string TableName;
		public string TableType;

		public TableSchemaInfo(string name, string type)
		{
			TableName = name;
			TableType = type;
		}
	}
}
