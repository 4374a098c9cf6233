using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Implements the ICursorFactory
	/// interface to instantiate cursors
	/// that serve file schema data from the Table Protocol
	/// based DBMS virtual dictionary manager.
	/// </summary>
	internal class TableFileScanCursorFactory : ICursorFactory
	{
		private IDataConnection _con;
		private Hashtable _scanners;
		private Dictionary<string, FileScanner> _cachedFileScanners = new Dictionary<string, FileScanner>();

		private const string TableType = "TABLE_FILE_SCANNER";		

		public TableFileScanCursorFactory(IDataConnection con) 
		{
			_con = con;
			_scanners = 
				new Hashtable(
				StringComparer.CurrentCultureIgnoreCase);		
		}

		/// <summary>
		/// Adds file scanner object to a collection based on table name.
		/// </summary>
		/// <param name="tableName">table name to match later when GetTables called</param>
		/// <param name="fileScanTableName">Name of the file scan table (vdict_fiofiles or vdict_xiofiles)</param>
		/// <param name="dataFiles">True when ScanForFiles, false when ScanForDicts</param>
		public void Add(string tableName, string fileScanTableName, bool dataFiles)
		{
			Add(tableName, fileScanTableName, dataFiles, false);
		}

		/// <summary>
		/// Adds file scanner object to a collection based on table name.
		/// </summary>
		/// <param name="tableName">table name to match later when GetTables called</param>
		/// <param name="fileScanTableName">Name of the file scan table (vdict_fiofiles or vdict_xiofiles)</param>
		/// <param name="dataFiles">True when ScanForFiles, false when ScanForDicts</param>
		/// <param name="useXioDict">true when using XioDictionaryFile (ScannedFiles, ScannedDicts)</param>		
		public void Add(string tableName, string fileScanTableName, 
			bool dataFiles, bool useXioDict)
		{
			_scanners.Add(tableName, 
				new Object[] {fileScanTableName, dataFiles, useXioDict, false});
		}

		/// <summary>
		/// Adds file scanner object to a collection based on table name.
		/// </summary>
		/// <param name="tableName">table name to match later when GetTables called</param>
		/// <param name="fileScanTableName">Name of the file scan table (vdict_fiofiles or vdict_xiofiles)</param>
		/// <param name="dataFiles">True when ScanForFiles, false when ScanForDicts</param>
		public void AddCached(string tableName, string fileScanTableName, bool dataFiles)
		{
			AddCached(tableName, fileScanTableName, dataFiles, false);
		}

		/// <summary>
		/// Adds file scanner object to a collection based on table name.
		/// </summary>
		/// <param name="tableName">table name to match later when GetTables called</param>
		/// <param name="fileScanTableName">Name of the file scan table (vdict_fiofiles or vdict_xiofiles)</param>
		/// <param name="dataFiles">True when ScanForFiles, false when ScanForDicts</param>
		/// <param name="useXioDict">true when using XioDictionaryFile (ScannedFiles, ScannedDicts)</param>		
		public void AddCached(string tableName, string fileScanTableName,
			bool dataFiles, bool useXioDict)
		{			
			_scanners.Add(tableName,
				new Object[] {fileScanTableName,dataFiles, useXioDict, true});
		}

		private void AddDataFileSpecs(FileScanner scanner, 
										IDataRecordBuffer buffer)
		{
			string fileName = (string)buffer["FILENAME"];
			string ext = (string)buffer["EXTENSION"];
			string dir = (string)buffer["DIRECTORY"];
			object[] tag = (object[])buffer["TAG"];
			
			bool isAuxType = (bool)tag[1];
			
			// parent meta-data
			object[] meta = new object[1];
			meta[0] = buffer["FILE_ID"];
			
			string parentPath = string.Format("{0}_{1}", fileName, ext);
			string dataPath = Path.Combine(Path.Combine(dir, "PVData"),
				parentPath);

			// file specification
			scanner.AddSpecification(dataPath,
				string.Format("{0}_H???.MKD", isAuxType ? ext : fileName),
				meta);
			
			// record specification
			scanner.AddSpecification(dataPath,
				string.Format("{0}_R???.MKD", isAuxType ? ext : fileName),
				meta);
			
		}

		private void AddDictFileSpecs(FileScanner scanner, 
										IDataRecordBuffer buffer,
										bool useXioDict)
		{
			string fileName = (string)buffer["FILENAME"];
			string ext = (string)buffer["EXTENSION"];
			string dir = (string)buffer["DIRECTORY"];
			object[] tag = (object[])buffer["TAG"];
			
			bool isAuxType = (bool)tag[1];						

			// parent meta-data
			Type dict = useXioDict ?
							typeof(XioDictionaryFile) : typeof(TsioDictionaryFile);

			object[] meta = new object[]
				{
					dict,
					false, // not user info
					buffer["FILE_ID"]
				};
			
			string parentPath = string.Format("{0}_{1}", fileName, ext);
			string dataPath = Path.Combine(Path.Combine(dir, "PVData"), 
											parentPath);

			// file specification
			scanner.AddSpecification(dataPath,
				string.Format("{0}.DCT", isAuxType ? ext : fileName),
				meta);

		}		

		#region ICursorFactory members

		/// <include file='Interfaces.doc.xml' path='doc/members[@name="ICursorFactory"]/GetTables/*' />
		public TableSchemaInfo[] GetTables()
		{						
			TableSchemaInfo[] info = 
				new TableSchemaInfo[_scanners.Count];

			int i=0;
			foreach(string s in _scanners.Keys)
			{
				info[i].TableName = s;
				info[i].TableType = TableType;
				i++;
			}

			return info;
		}

		/// <include file='Interfaces.doc.xml' path='doc/members[@name="ICursorFactory"]/CursorFactory/*' />
		public IDataCursor CursorFactory(string tableName, string tableType, 
			CursorMode mode, bool open_incompatible)
		{						
			if (tableType != TableType)
				return null;

			Object[] scanInfo = (Object[])_scanners[tableName];

			if (scanInfo == null) return null;

			string fileScanTableName = (string)scanInfo[0];
			bool dataFiles = (bool)scanInfo[1];
			bool useXioDict = (bool)scanInfo[2];
			bool cached = (bool)scanInfo[3];

			// Return a previously commited scan, if it exists (from cache).
			if (cached && _cachedFileScanners.ContainsKey(tableName))
			{
				return new FileScanCursor(_con, _cachedFileScanners[tableName]);
			}			

			IDataCursor cur = _con.CreateCursor(fileScanTableName, mode, 
				open_incompatible);

			try
			{
				IDataRecordBuffer buffer = cur.RecordBuffer;
				FileScanner scanner = new FileScanner(cached);

                if (cached)
                {
                    _cachedFileScanners.Add(tableName, scanner);
                }

				bool fetch = cur.FetchFirst();
				while(fetch)
				{				
					if (dataFiles) // schema info from data file row
					{
						AddDataFileSpecs(scanner, buffer);
					}
					else // schema info from dictionary row
					{
						AddDictFileSpecs(scanner, buffer, useXioDict);
					}
				
					fetch = cur.FetchNext();
				}				

				return new FileScanCursor(_con, scanner);
			}
			catch
			{
				if (cached)
					_cachedFileScanners.Remove(tableName);
				throw;
			}
			finally
			{
				cur.Close();
			}
		}

		/// <include file='Interfaces.doc.xml' path='doc/members[@name="ICursorFactory"]/Close/*' />
		public void Close()
		{
			_con = null;
			_scanners = null;
		}
		#endregion
	}
}
