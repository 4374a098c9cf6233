/*
 * Hands out cursors for data-file tables grouped by data type, each type backed by one
 * IODataFileManager chosen from the connection's naming mode. Add registers a type under the key
 * dataType plus "_IO_FILE". GetTables lists every manager's table names under that key, and
 * CursorFactory looks the key up and passes cursor creation to the manager.
 */
using System.Collections;

namespace Sage.Data.CRE.Transactional
{
	internal class IOCursorFactory : ICursorFactory
	{
		//
		// Static types
		//

		private class TableTypeInfo
		{
			public string TableType;
			public IODataFileManager DataFileManager;

			public TableTypeInfo(string dataType)
			{
				TableType = dataType + "_IO_FILE";
				DataFileManager = null;
			}

			public void SetKeepDataFilesOpen(bool bKeepDataFilesOpen)
			{
				if (DataFileManager != null)
				{
					DataFileManager.SetKeepDataFilesOpen(bKeepDataFilesOpen);
				}
			}
		}

		//
		// Class members
		//

		private IDataConnection _con;
		private IVirtualDataFolder _folder;
		private Hashtable _tableTypes;

		//
		// Construction and initialization
		//

		public IOCursorFactory(IDataConnection con) : this(con, null)
		{
		}

		public IOCursorFactory(IDataConnection con, IVirtualDataFolder folder)
		{
			_con = con;
			_folder = folder;
			_tableTypes = new Hashtable();
		}

		//
		// Public methods
		//

		public void Add(string dataType)
		{
			TableTypeInfo info = new TableTypeInfo(dataType);

			// File mode uses dictionary names; Proper and Custom both use descriptions and differ
			// only in the flag passed. For any other mode, DataFileManager stays null.
			switch (_con.NamingMode)
			{
			case NameMode.File:
				info.DataFileManager = new IODataFileManager_DictName(_con, _folder, dataType);
				break;
			case NameMode.Proper:
				info.DataFileManager = new IODataFileManager_DictDesc(_con, _folder, dataType, true);
				break;
			case NameMode.Custom:
				info.DataFileManager = new IODataFileManager_DictDesc(_con, _folder, dataType, false);
				break;
			}

			// Hashtable.Add throws if the same data type is added twice.
			_tableTypes.Add(info.TableType, info);
		}

		public void SetKeepDataFilesOpen(bool bKeepDataFilesOpen)
		{
			foreach (TableTypeInfo info in _tableTypes.Values)
			{
				info.SetKeepDataFilesOpen(bKeepDataFilesOpen);
			}
		}

		//
		// ICursorFactory implementation
		//

		public TableSchemaInfo[] GetTables()
		{
			ArrayList tables = new ArrayList();

			foreach (TableTypeInfo info in _tableTypes.Values)
			{
				foreach (string tableName in info.DataFileManager.TableNames)
				{
					tables.Add(new TableSchemaInfo(tableName, info.TableType));
				}
			}

			return (TableSchemaInfo[])tables.ToArray(typeof(TableSchemaInfo));
		}

		public IDataCursor CursorFactory(string tableName, string tableType, CursorMode mode, bool open_incompatible)
		{
			TableTypeInfo info = _tableTypes[tableType] as TableTypeInfo;

			// An unknown table type yields null instead of an exception.
			if (info == null)
			{
				return null;
			}

			return info.DataFileManager.CreateCursor(tableName, mode, open_incompatible);
		}

		public void Close()
		{
			_con = null;
			_tableTypes = null;
		}
		public IDataCursor CursorFactory(string tableName, string tableType, CursorMode mode, bool open_incompatible, string nonStandardFileLocation)
		{
			IDataCursor retCursor = null;
			TableTypeInfo info = _tableTypes[tableType] as TableTypeInfo;

			if (info == null)
			{
				return null;
			}

			// Only description-based managers accept a nonstandard file location, so for a
			// File-mode type this overload returns null.
			IODataFileManager_DictDesc dictDescMgr = info.DataFileManager as IODataFileManager_DictDesc;

			if (dictDescMgr != null)
			{
				retCursor = dictDescMgr.CreateCursor(tableName, mode, open_incompatible, nonStandardFileLocation);
			}

			return retCursor;
		}
	}
}
