using System;

namespace Sage.Data.CRE.Transactional {
	#region IODataFileManager_DictName class

	internal class IODataFileManager_DictName : IODataFileManager {
		#region Constructor
		public IODataFileManager_DictName(IDataConnection con, IVirtualDataFolder folder, string dataType) : base(con) {
			// Build table files
			string fileScanTableName = "ZZ_FILE_SCAN_" + dataType;
			string tableFileScanTableName = "ZZ_TABLE_FILE_SCAN_" + dataType;
			IDataCursor fileScanCursor = null;
			IDataCursor tableFileScanCursor = null;
			try {
				// Create cursors
				fileScanCursor = Connection.CreateCursor(fileScanTableName);
				tableFileScanCursor = Connection.CreateCursor(tableFileScanTableName);
				System.Collections.Hashtable files = new System.Collections.Hashtable();
				// Iterate through table files
				for(bool more = tableFileScanCursor.FetchFirst(); more; more = tableFileScanCursor.FetchNext()) {
					Object[] tableTag = (Object[])tableFileScanCursor.RecordBuffer["TAG"];
					int fileID = (int)(int)tableTag[0];
					// Get identifying file information from the data file using the file ID
					fileScanCursor.RecordBuffer.PutInt32(1, fileID);
					if(!fileScanCursor.FetchEQ())
						throw new ApplicationException("Unable to join with file scanner");
					// Get identifying table information from the table file
					TableInfo info = MakeTableInfo(fileScanCursor.RecordBuffer, tableFileScanCursor.RecordBuffer);
					// Get file if already loaded
					IODataFileCache file = files[fileID] as IODataFileCache;
					// Load new file
					if(file == null) {
						string fullName = (string)fileScanCursor.RecordBuffer["FULLNAME"];
						Object[] tag = (Object[])fileScanCursor.RecordBuffer["TAG"];
						System.Type type = (System.Type)tag[0];
						file = new IODataFileCache(folder, fullName, type, Connection.TransactionGroup);
						files.Add(fileID, file);
					}
					// Add table
					AddTableFileInfo(new TableFileInfo(info, file));
				}
			}
			finally {
				if(fileScanCursor != null) fileScanCursor.Close();
				if(tableFileScanCursor != null) tableFileScanCursor.Close();
			}
		}
		#endregion
		#region Private Methods
		private TableInfo MakeTableInfo(IDataRecordBuffer dataFile, IDataRecordBuffer tableFile) {
			TableInfo info = new TableInfo();
			Object[] nameArgs = new Object[4] { dataFile["EXTENSION"], dataFile["FILENAME"], String.Empty, String.Empty };
			// Get table type
			string fileName = (string)tableFile["FILENAME"];
			string tableName = fileName.Split(new char[]{'_'})[1];
			switch(tableName[0]) {
				case 'H':
					nameArgs[2] = "HEADER";
					info.TableType = TableTypes.Header;
					break;
				case 'R':
					nameArgs[2] = "RECORD";
					info.TableType = TableTypes.Record;
					break;
				default:
					throw new ApplicationException(String.Format("Table type in table file name is unknown: {0}", tableName));
			}
			// Get table num
			string tableNum = tableName.Substring(1);
			nameArgs[3] = tableNum;
			info.TableNum = Int32.Parse(tableNum);
			// Get table name
			// The metadata about the file is stored in the TAG in the form of ordered pairs.
			// Element 0 is the description of the file (System.Type)
			// Element 1 is a bool indicating whether the the file data has been promoted at the beginning of the name or has an added extension notation.
			Object[] tagData = (Object[])dataFile["TAG"];
			bool promoted = (bool)tagData[1];
			string tempTableName;
			if(promoted) tempTableName = String.Format("{0}_{1}_{2}_{3}", nameArgs);
			else tempTableName = String.Format("{1}_{0}_{2}_{3}", nameArgs);
			info.TableName = TableNameServices.ConvertName(tempTableName);
			return info;
		}
		#endregion
	}

	#endregion
}
