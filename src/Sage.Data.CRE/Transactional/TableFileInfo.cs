/*
 * Pairs a table's dictionary information with a data-file cache and routes table-reference and
 * lock bookkeeping to that cache. IODataFileManager keeps these per table name in a
 * case-insensitive map. Its CreateCursor gets a table reference, builds a header or record cursor,
 * and records the cursor together with that reference. The manager then listens to each cursor's
 * Closed, Locked and Unlocked events and forwards them to the cache, so a reference is released
 * when its cursor closes. Subclasses fill the map through AddTableFileInfo.
 */
using System;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Basic table information and methods of opening Pervasive Db data files.
	/// </summary>
	/// 
	internal class TableFileInfo : ICloneable
	{
		private TableInfo _info;
		private IODataFileCache _cache;

		public TableFileInfo(TableInfo info, IODataFileCache cache)
		{
			_info = info;
			_cache = cache;
		}

		public string TableName
		{
			get { return _info.TableName; }
			// Writes through to the TableInfo, so a rename done by AddTableFileInfo changes that
			// object too.
			set { _info.TableName = value; }
		}
		public int TableNum
		{
			get { return _info.TableNum; }
		}
		public TableTypes TableType
		{
			get { return _info.TableType; }
		}

		public bool KeepDataFilesOpen
		{
			get { return _cache.KeepDataFilesOpen; }
			set { _cache.KeepDataFilesOpen = value; }
		}

		public string FileFullName
		{
			get { return _cache.FullName; }
			set { _cache.FullName = value; }
		}

		public object GetTableRef(CursorMode mode, bool open_incompatible)
		{
			return _cache.GetTableRef(mode, _info, open_incompatible);
		}

		public void ReleaseTableRef(object tableRef)
		{
			_cache.ReleaseTableRef(tableRef);
		}

		public void SetLockReference(object tableRef)
		{
			_cache.SetLockReference(tableRef);
		}

		public void RemoveLockReference(object tableRef)
		{
			_cache.RemoveLockReference(tableRef);
		}

		//
		// ICloneable implementation
		//

		public object Clone()
		{
			// MemberwiseClone alone would share the cache and TableInfo with the original; both
			// are replaced by the results of their own Clone.
			TableFileInfo obj = (TableFileInfo)MemberwiseClone();
			obj._cache = (IODataFileCache)_cache.Clone();
			obj._info = (TableInfo)_info.Clone();
			return obj;
		}
	}

	/// <summary>
	/// Structure used to identify the data file information associated
	/// with an IDataCursor that has been created by an IODataFileManager.
	/// </summary>
	/// 
	internal class CursorCacheInfo
	{
		public TableFileInfo Info;
		public object TableRef;

		public CursorCacheInfo(TableFileInfo info, object tableRef)
		{
			Info = info;
			TableRef = tableRef;
		}
	}

	/// <summary>
	/// Base class for IODataFileManagers.
	/// </summary>
	/// 
	internal abstract class IODataFileManager
	{
		private IDataConnection _con;
		private System.Collections.Hashtable _tables;
		/// <summary>
		/// Keyed by cursor instance; the event handlers find the entry through the event's sender.
		/// </summary>
		private System.Collections.Hashtable _cursors;

		public IODataFileManager(IDataConnection con)
		{
			_con = con;
			// Table names are matched without regard to case, so Orders and ORDERS are the same
			// key.
			_tables = new System.Collections.Hashtable(
				System.Collections.CaseInsensitiveHashCodeProvider.Default,
				System.Collections.CaseInsensitiveComparer.Default);
			_cursors = new System.Collections.Hashtable();
		}

		public System.Collections.ICollection TableNames
		{
			get { return _tables.Keys; }
		}

		public void SetKeepDataFilesOpen(bool bKeepFilesOpen)
		{
			foreach (TableFileInfo info in _tables.Values)
			{
				info.KeepDataFilesOpen = bKeepFilesOpen;
			}
		}

		public IDataCursor CreateCursor(string tableName, CursorMode mode, bool open_incompatible)
		{
			TableFileInfo info = _tables[tableName] as TableFileInfo;

			if (info == null)
			{
				return null;
			}

			IDataCursor cursor = null;
			// The reference is taken before the type check. A table type other than Header or
			// Record gives a null cursor, which is returned without being registered.
			object tableRef = info.GetTableRef(mode, open_incompatible);

			switch (info.TableType)
			{
				case TableTypes.Header:
					cursor = new IOHeaderCursor(_con, tableRef);
					break;
				case TableTypes.Record:
					cursor = new IORecordCursor(_con, tableRef);
					break;
			}

			AddCursorReference(cursor, info, tableRef);
			return cursor;
		}

		protected void AddCursorReference(IDataCursor cursor, TableFileInfo info, object tableRef)
		{
			if (cursor != null)
			{
				cursor.Closed += new EventHandler(OnCursorClose);
				IDataRecordLock lck = cursor as IDataRecordLock;
				if (lck != null)
				{
					lck.Locked += new EventHandler(OnCursorLocked);
					lck.Unlocked += new EventHandler(OnCursorUnlocked);
				}
				_cursors.Add(cursor, new CursorCacheInfo(info, tableRef));
			}
		}

		protected TableFileInfo GetTableFileInfo(string tableName)
		{
			TableFileInfo info = _tables[tableName] as TableFileInfo;
			return info;
		}

		private void OnCursorClose(object sender, EventArgs args)
		{
			// The entry is removed only after its table reference has been released.
			CursorCacheInfo cacheInfo = (CursorCacheInfo)_cursors[sender];
			cacheInfo.Info.ReleaseTableRef(cacheInfo.TableRef);
			_cursors.Remove(sender);
		}

		private void OnCursorLocked(object sender, EventArgs args)
		{
			CursorCacheInfo cacheInfo = (CursorCacheInfo)_cursors[sender];
			cacheInfo.Info.SetLockReference(cacheInfo.TableRef);
		}

		private void OnCursorUnlocked(object sender, EventArgs args)
		{
			CursorCacheInfo cacheInfo = (CursorCacheInfo)_cursors[sender];
			cacheInfo.Info.RemoveLockReference(cacheInfo.TableRef);
		}

		protected IDataConnection Connection
		{
			get { return _con; }
		}

		protected void AddTableFileInfo(TableFileInfo info)
		{
			if (_tables.Contains(info.TableName))
			{
				// A name clash gets the table number appended; for example, a second Orders with
				// number 7 becomes Orders_7. If that name is also taken, Add throws.
				info.TableName = string.Format("{0}_{1}", info.TableName, info.TableNum);
			}

			_tables.Add(info.TableName, info);
		}

		protected string LookupDescription(string desc, IVirtualDataFolder folder, bool standardLookup)
		{
			// With no virtual folder, the description is returned unchanged; otherwise the flag
			// picks the standard or the custom lookup.
			if (folder == null)
			{
				return desc;
			}
			else if (standardLookup)
			{
				return folder.StandardDescription(desc);
			}
			else
			{
				return folder.CustomDescription(desc);
			}
		}
	}
}
