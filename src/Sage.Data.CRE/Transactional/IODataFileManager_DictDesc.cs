using System;
using System.Collections;
using System.IO;
using Sage.Data.AOF;

namespace Sage.Data.CRE.Transactional {
	#region IODataFileManager_DictDesc class

	internal class IODataFileManager_DictDesc : IODataFileManager {
		private Hashtable _nonStandardFileLocationTables = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);
		private IVirtualDataFolder _folder;

		public IODataFileManager_DictDesc(IDataConnection con, IVirtualDataFolder folder, string dataType, bool standardLookup) : base(con) {
			_folder = folder;
			string fileScanTableName = "ZZ_FILE_SCAN_" + dataType;
			IDataCursor fileScanCursor = Connection.CreateCursor(fileScanTableName);
			string dictFileScanTableName = "ZZ_DICT_FILE_SCAN_" + dataType;
			IDataCursor dictFileScanCursor = Connection.CreateCursor(dictFileScanTableName);
			try {
				Hashtable files = new Hashtable();
				// Iterate through record definitions
				string tableName = String.Format("ZZ_{0}_DCT_RECORD_DEFS", dataType);
				IDataCursor recDefCursor = Connection.CreateCursor(tableName);
				try {
					for(bool more = recDefCursor.FetchFirst(); more; more = recDefCursor.FetchNext()) {
						// Get dict info
						dictFileScanCursor.RecordBuffer["FILE_ID"] = recDefCursor.RecordBuffer["FILE_ID"];
						if(!dictFileScanCursor.FetchEQ())
							throw new ApplicationException("Unable to join with dictionary file scanner");
						Object[] dictTag = (Object[])dictFileScanCursor.RecordBuffer["TAG"];
						fileScanCursor.RecordBuffer["FILE_ID"] = (int)dictTag[2];
						if(!fileScanCursor.FetchEQ())
							throw new ApplicationException("Unable to join with data file scanner");
						// Get info
						int fileID = (int)fileScanCursor.RecordBuffer["FILE_ID"];
						TableInfo info = MakeRecTableInfo(fileScanCursor.RecordBuffer, recDefCursor.RecordBuffer, folder, standardLookup);
						// Get file if already loaded
						IODataFileCache file = files[fileID] as IODataFileCache;
						// Load new file
						if(file == null) {
							string fullName = (string)fileScanCursor.RecordBuffer["FULLNAME"];
							Object[] tag = (Object[])fileScanCursor.RecordBuffer["TAG"];
							System.Type fileType = (System.Type)tag[0];
							file = new IODataFileCache(folder, fullName, fileType, Connection.TransactionGroup);
							files.Add(fileID, file);
						}
						// Add table
						AddTableFileInfo(new TableFileInfo(info, file));
					}
				}
				finally {
					recDefCursor.Close();
				}
				// Iterate through header definitions
				string tableName2 = String.Format("ZZ_{0}_DCT_HEAD_DEFS", dataType);
				IDataCursor headDefCursor = Connection.CreateCursor(tableName2);
				try {
					for(bool more = headDefCursor.FetchFirst(); more; more = headDefCursor.FetchNext()) {
						// Get dict info
						dictFileScanCursor.RecordBuffer["FILE_ID"] = headDefCursor.RecordBuffer["FILE_ID"];
						if(!dictFileScanCursor.FetchEQ())
							throw new ApplicationException("Unable to join with dictionary file scanner");
						Object[] dictTag = (Object[])dictFileScanCursor.RecordBuffer["TAG"];
						fileScanCursor.RecordBuffer["FILE_ID"] = (int)dictTag[2];
						if(!fileScanCursor.FetchEQ())
							throw new ApplicationException("Unable to join with data file scanner");
						// Get info
						int fileID = (int)fileScanCursor.RecordBuffer["FILE_ID"];
						TableInfo info = MakeHeadTableInfo(fileScanCursor.RecordBuffer, headDefCursor.RecordBuffer, folder, standardLookup);
						// Get file if already loaded
						IODataFileCache file = files[fileID] as IODataFileCache;
						// Load new file
						if(file == null) {
							string fullName = (string)fileScanCursor.RecordBuffer["FULLNAME"];
							Object[] tag = (Object[])fileScanCursor.RecordBuffer["TAG"];
							System.Type fileType = (System.Type)tag[0];
							file = new IODataFileCache(folder, fullName, fileType, Connection.TransactionGroup);
							files.Add(fileID, file);
						}
						// Add table
						AddTableFileInfo(new TableFileInfo(info, file));
					}
				}
				finally {
					headDefCursor.Close();
				}
			}
			finally {
				fileScanCursor.Close();
				dictFileScanCursor.Close();
			}

		}

		private TableInfo MakeRecTableInfo(IDataRecordBuffer dataFile, IDataRecordBuffer def, IVirtualDataFolder folder, bool standardLookup) {
			TableInfo info = new TableInfo();
			// Get table num
			info.TableNum = (int)def["RECORD_ID"];
			info.TableType = TableTypes.Record;
			// Get table name
			string tableName = LookupDescription((string)def["RECORD_DESCRIPTION"], folder, standardLookup);
			if(tableName == String.Empty)
				tableName = String.Format("RECORD_{0}", info.TableNum);
			Object[] nameArgs = new Object[3] { dataFile["EXTENSION"], dataFile["FILENAME"], tableName };
			// The metadata about the file is stored in the TAG in the form of ordered pairs.
			// Element 0 is the description of the file (System.Type)
			// Element 1 is a bool indicating whether the the file data has been promoted at the beginning of the name or has an added extension notation.
			Object[] tagData = (Object[])dataFile["TAG"];
			bool promoted = (bool)tagData[1];
			string tempTableName;
			if(promoted) tempTableName = String.Format("{0}_{1}_{2}", nameArgs);
			else tempTableName = String.Format("{1}_{0}_{2}", nameArgs);
			info.TableName = TableNameServices.ConvertName(tempTableName);
			return info;
		}

		private TableInfo MakeHeadTableInfo(IDataRecordBuffer dataFile, IDataRecordBuffer def, IVirtualDataFolder folder, bool standardLookup) {
			TableInfo info = new TableInfo();
			// Get table num
			info.TableNum = (int)def["HEADER_ID"];
			info.TableType = TableTypes.Header;
			// Get table name
			string tableName = LookupDescription((string)def["HEADER_DESCRIPTION"], folder, standardLookup);
			if(tableName == String.Empty)
				tableName = String.Format("HEADER_{0}", info.TableNum);
			Object[] nameArgs = new Object[3] { dataFile["EXTENSION"], dataFile["FILENAME"], tableName };
			// The metadata about the file is stored in the TAG in the form of ordered pairs.
			// Element 0 is the description of the file (System.Type)
			// Element 1 is a bool indicating whether the the file data has been promoted at the beginning of the name or has an added extension notation.
			Object[] tagData = (Object[])dataFile["TAG"];
			bool promoted = (bool)tagData[1];
			string tempTableName;
			if(promoted) tempTableName = String.Format("{0}_{1}_{2}", nameArgs);
			else tempTableName = String.Format("{1}_{0}_{2}", nameArgs);
			info.TableName = TableNameServices.ConvertName(tempTableName);
			return info;
		}

		public IDataCursor CreateCursor(string tableName, CursorMode mode, bool open_incompatible, string nonStandardFileLocation) {
			string nonStandardFileLocationTableKey = string.Format("{0}_{1}", tableName, nonStandardFileLocation);
			TableFileInfo fileInfo = _nonStandardFileLocationTables[nonStandardFileLocationTableKey] as TableFileInfo;
			if (fileInfo == null) {
				fileInfo = GetNonStandardFileLocationTableFileInfo(tableName, nonStandardFileLocation);
				if (fileInfo == null)
					return null;
				_nonStandardFileLocationTables.Add(nonStandardFileLocationTableKey, fileInfo);
			}
			IDataCursor cursor = null;
			Object tableRef = fileInfo.GetTableRef(mode, open_incompatible);
			switch (fileInfo.TableType) {
				case TableTypes.Header:
					cursor = new IOHeaderCursor(Connection, tableRef);
					break;
				case TableTypes.Record:
					cursor = new IORecordCursor(Connection, tableRef);
					break;
				case TableTypes.Unknown:
					// no implementation really needed just don't want the warning.
					break;
			}
			AddCursorReference(cursor, fileInfo, tableRef);
			return cursor;
		}

		private TableFileInfo GetNonStandardFileLocationTableFileInfo(string tableName, string nonStandardFileLocation) {
			TableFileInfo tableFileInfo = null;

			FileScanner scanner1 = new FileScanner(true);
			Object[] descriptionData = new Object[2] { typeof(XioDataFile), true }; // passes promoted as true, we no know the naming convention for display.dat, audit.dat, and import.dat
			string path = Path.GetDirectoryName(nonStandardFileLocation);
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(nonStandardFileLocation);
			string spec = string.Format("*{0}", Path.GetExtension(nonStandardFileLocation));
			scanner1.AddSpecification(path, spec, descriptionData);

			// Use cursor to prepare a list of files before trying to open
			// them so we can avoid the file with an open exclusive lock
			FileScanCursor fileCursor1 = new FileScanCursor(Connection, scanner1);
			try {
				for (bool more = fileCursor1.FetchFirst(); more; more = fileCursor1.FetchNext()) {
					string fileName = (string)fileCursor1.RecordBuffer["FILENAME"];
					if (fileNameWithoutExtension.Equals(fileName, StringComparison.CurrentCultureIgnoreCase)) {
						FileScanner scanner2 = new FileScanner(true);

						// Get file information using name
						string ext = (string)fileCursor1.RecordBuffer["EXTENSION"];
						string dir = (string)fileCursor1.RecordBuffer["DIRECTORY"];
						System.Type type = typeof(TsioDictionaryFile);
						Object[] tag = new Object[3] { type, false, fileCursor1.RecordBuffer["FILE_ID"] }; // passes promoted as false
						string dataSpec = string.Format("{0}_{1}", fileName, ext);
						string pvDataPath = Path.Combine(Path.Combine(dir, "PVData"), dataSpec);
						string pvSpec = string.Format("{0}.DCT", ext);
						scanner2.AddSpecification(pvDataPath, pvSpec, tag);

						// Use cursor to prepare a list of files before trying to open
						// them so we can avoid the file with an open exclusive lock
						FileScanCursor fileCursor2 = new FileScanCursor(Connection, scanner2);
						try {
							DictionaryFileManager dctMgr = new DictionaryFileManager(_folder, fileCursor2);
							RecordDefCursor recDefCursor = new RecordDefCursor(Connection, dctMgr);
							try {
								bool found = false;
								more = recDefCursor.FetchFirst();
								while (more && !found) {
									TableInfo info = MakeRecTableInfo(fileCursor1.RecordBuffer, recDefCursor.RecordBuffer, _folder, true);
									if (info.TableName.Equals(tableName, StringComparison.CurrentCultureIgnoreCase)) {
										found = true;
										// Load file
										string fullName2 = (string)fileCursor1.RecordBuffer["FULLNAME"];
										Object[] tag2 = (Object[])fileCursor1.RecordBuffer["TAG"];
										System.Type fileType2 = (System.Type)tag2[0];
										IODataFileCache file2 = new IODataFileCache(_folder, fullName2, fileType2, Connection.TransactionGroup);
										tableFileInfo = new TableFileInfo(info, file2);
									}
									else
										more = recDefCursor.FetchNext();
								}
							}
							finally {
								recDefCursor.Close();
							}
						}
						finally {
							fileCursor2.Close();
						}
						break;
					}
				}
			}
			finally {
				fileCursor1.Close();
			}

			return tableFileInfo;
		}
	}

	#endregion
}
