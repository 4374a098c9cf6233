namespace Sage.Data.CRE.Transactional
{
    using System;
    using System.Collections.Specialized;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Configuration;
    using System.IO;

    using Sage.Data.AOF;
    using Sage.Data.CRE.Resources;

	using IControlFileManagement = Sage.Data.CRE.IControlFileManagement;

    /// <summary>
	/// This implementation of the IDataConnection interface provides access
	/// to data files in the DataStream XIO format. Dictionaries are also
	/// read from DataStream .dct files.
	/// </summary>
	internal class AccountingDataConnection :
		IDataConnection,
		IDisposable,
		IKeyActivation, ICacheCoherencyControl, IControlFileManagement
	{
		/// <summary>
		/// To get around a case discrepancy in the value returned by the FileScan and
		/// the value returned by the FileScanFilter, DataData and FileScanData/CorruptFileScanData
		/// tables must be separated. Because the DespiteConfiguration class depends upon both the FileScan and 
		/// FileScanFilter to validate - i.e., to be effective - the FileScanData table and CorruptFileScanData table
		/// must be given distintive names so they may be differentiated, and so the InternalPrefix is used.
		/// </summary>
		const string InternalPrefix = "ZZ";
		const string Data_DataTypeSuffix = "DATA";
		const string InternalData_DataTypeSuffix = InternalPrefix + "_" + Data_DataTypeSuffix;
		const string TableName_FileScan_Data = InternalPrefix + "_FILE_SCAN_DATA";
		const string TableName_FileScan_CorruptData = InternalPrefix + "_FILE_SCAN_CORRUPT_DATA";
		const string TableName_TableFileScan_Data = InternalPrefix + "_TABLE_FILE_SCAN_DATA";
		const string TableName_DictFileScan_Data = InternalPrefix + "_DICT_FILE_SCAN_DATA";
		const string TableName_X_DictFileScan_Data = InternalPrefix + "_X_DICT_FILE_SCAN_DATA";

		const string ControlPrefix = "ZZ_CTL_XCF_";
		const string TableName_Control_FileLocations = ControlPrefix + "FILE_LOCATIONS";

		ConnectState		  _state;
		bool				  _reset = false; // flag to be checked by a factory to determine whether or not to reset
		bool				  _resetting = false; // flag to indicate that the connection is in the process of resetting
		bool				  _resetCacheOverride = false; // flag to indicate whether or not the call to reset should be ignored when 
														  // cache coherency management system is enabled (useful for file creations)
		bool				  _upgradeControlFile;
		string                _dbq;                   // The pathname of the DataStream XIO DBQ to open.
		NameMode              _naming;                // The name mode used to open databases.
		string				  _uid;					  // The user id used to access data.
		string				  _pwd;					  // The password used to access data.
		TransactionGroup      _tg;
		DataFolder            _df;
		DatabaseManager       _db;
		IDataTransaction      _txn;
		CorruptDataFilesTable _corruptFiles;

		// #################################
		// Cache Coherency Management System
        // #################################
		bool                                _ccmEnabled = true;
        CacheCoherencyManagementUpdater     _cacheWatchListManager = null;
        List<CacheCoherencyManager>         _cacheCoherencyManagers = new List<CacheCoherencyManager>(); // all of the watch list cache coherency managers, 
																		                                 // including the root data folder
        StringCollection                    _watchList = new StringCollection(); // contains the associated paths

		public event ConnectionRefreshedEventHandler ConnectionRefreshed;

		// *******************************************************************
		public AccountingDataConnection()
		{
			_state           = ConnectState.Closed;
			_dbq             = String.Empty;
			_naming          = NameMode.Invalid;
			_uid			 = String.Empty;
			_pwd			 = String.Empty;
			_upgradeControlFile = true;
			_txn             = new EmptyTransaction(this);
			_corruptFiles    = new CorruptDataFilesTable(TableName_FileScan_CorruptData);
		}

        // *******************************************************************
        void OpenInitialization()
        {
            // At this point we can add the table cursor factory adding TABLEFS
            // Otherwise open initialization is the same for data and indexed data.
            FileScanner.UseScannerCache();

            try
            {
                InitTables();
                InitFileScanFactory();
                InitTableFileScanFactory();
                InitDctCursorFactory();
                InitIOCursorFactory();
                InitCorruptDataFilesTable();
            }
            finally
            {
                FileScanner.ClearScannerCache();
            }
        }

		// *******************************************************************
		void InitTables()
		{
			_db.AddTable(_df.Files(TableName_Control_FileLocations));
		}

		// *******************************************************************
		void InitFileScanFactory()
		{
			FileScanCursorFactory factory = new FileScanCursorFactory(this);
			FileScanner sc = new FileScanner(true);
            IDataConnection con = new SystemConnection();
            con.Open();
            
            //Path.Resolve doesn't resolve host portion of SQLXML Virtual Directory paths
            string dbq = Sage.Configuration.PathRegistrar.ResolveUrl(_dbq);
            object[] parms = new object[2] { typeof(XioDataFile), true };
            DataFileFilter filter = new DataFileFilter(dbq);
            filter.ExcludedFound = new DataFileFilter.ExcludedFileFoundHandler(CorruptFileFound); 
			sc.Filter = filter;
			sc.AddSpecification(dbq, "TS.CTL", parms);

            IDataCursor fileCsr = null;
            IDataCursor locCsr = null;

            try
            {
                fileCsr = con.CreateCursor("NAM_TS_FILE_TYPES");
                int fileTypePos = fileCsr.RecordBuffer.FieldSchema.GetFieldNum("FILE_TYPE");
                int noDictPos = fileCsr.RecordBuffer.FieldSchema.GetFieldNum("NO_DICTIONARY");

                locCsr = CreateCursor(TableName_Control_FileLocations);
                int fileAbbrPos = locCsr.RecordBuffer.FieldSchema.GetFieldNum("FILE_ABBR");
                int dataPathPos = locCsr.RecordBuffer.FieldSchema.GetFieldNum("DATA_PATH");


                for (bool hasRow = fileCsr.FetchFirst(); hasRow; hasRow = fileCsr.FetchNext())
                {
                    if (!fileCsr.RecordBuffer.GetBoolean(noDictPos))
                    {
                        string fileExt = fileCsr.RecordBuffer.GetString(fileTypePos);
                        string fileSpec = string.Format("*.{0}", fileExt);

                        locCsr.RecordBuffer.PutString(fileAbbrPos, fileExt);
                        bool hasLoc = locCsr.FetchEQ();
                        string dataPath = dbq;
                        if (hasLoc)
                        {
                            string loc = locCsr.RecordBuffer.GetString(dataPathPos);
                            if (loc != string.Empty)
                            {
                                dataPath = loc;
                            }
                        }
                        sc.AddSpecification(dataPath, fileSpec, parms);

                        _corruptFiles.AddFolderSpec(dataPath, fileSpec);
                    }
                }
            }
            finally
            {
                if (fileCsr != null) fileCsr.Close();
                if (locCsr != null) locCsr.Close();
                con.Close();
            }


            factory.Add(TableName_FileScan_Data, sc);
            _db.AddFactory(factory);
		}

		// *******************************************************************
		void InitTableFileScanFactory()
		{
			TableFileScanCursorFactory factory = new TableFileScanCursorFactory(this);
			factory.Add(TableName_TableFileScan_Data, TableName_FileScan_Data, true);
			factory.AddCached(TableName_DictFileScan_Data, TableName_FileScan_Data, false);
			factory.AddCached(TableName_X_DictFileScan_Data, TableName_FileScan_Data, false, true);
			_db.AddFactory(factory);
		}

		// *******************************************************************
		void InitDctCursorFactory()
		{
			DictionaryCursorFactory factory = new DictionaryCursorFactory(this, _df);
			factory.Add(Data_DataTypeSuffix, TableName_FileScan_Data, typeof(DictionaryFileManager));
			factory.Add(InternalData_DataTypeSuffix, TableName_DictFileScan_Data, typeof(DictionaryFileManager));
			factory.Add(InternalPrefix + "_" + "DATA_X", TableName_X_DictFileScan_Data, typeof(DictionaryFileManager));

			_db.AddFactory(factory);
		}

		// *******************************************************************
		void InitIOCursorFactory()
		{
			IOCursorFactory factory = new IOCursorFactory(this, _df);
			factory.Add(Data_DataTypeSuffix);
			_db.AddFactory(factory);
		}

		// *******************************************************************
		void CorruptFileFound(string fileName, CorruptionStatus status)
		{
			_corruptFiles.AddRow(fileName, status);
		}

		// *******************************************************************
		void InitCorruptDataFilesTable()
		{
			_corruptFiles.ScanForCorruptFiles();
			_db.AddTable(_corruptFiles.Table);
		}

		// *******************************************************************
		public string DatabaseQualifier
		{
			get { return _dbq; }
			set { Validations.ClosedConnectState(_state); _dbq = value; }
		}

		// *******************************************************************
		public NameMode NamingMode
		{
			get { return _naming; }
			set { Validations.ClosedConnectState(_state); _naming = value; }
		}

		// *******************************************************************
		public string UserID
		{
			get { return _uid; }
			set { Validations.ClosedConnectState(_state); _uid = value; }
		}

		// *******************************************************************
		public string Password
		{
			get { return _pwd; }
			set { Validations.ClosedConnectState(_state); _pwd = value; }
		}

		// *******************************************************************
		public ConnectState State
		{
			get { return _state; }
		}

		// *******************************************************************
		public bool UpgradeControlFile
		{
		    get { return _upgradeControlFile; }
		    set { _upgradeControlFile = value; }
		}

		// *******************************************************************
		public IDataSchema Schema
		{
			get { Validations.OpenConnectState (_state); return _db; }
		}

		public int TransactionGroup
		{
			get { Validations.OpenConnectState (_state); return _tg.Number; }
		}

		public IDataTransaction CurrentTransaction
		{
			get { Validations.OpenConnectState (_state); return _txn; }
		}



		// *******************************************************************
		public void TestConnection()
		{
			string dbq = Sage.Configuration.PathRegistrar.ResolveUrl(_dbq);
			DataFolder df = new DataFolder(dbq, CursorMode.Normal, _uid, _pwd, _upgradeControlFile);
			df.Close();
		}

		// *******************************************************************
		public void Open()
		{
			Validations.ClosedConnectState(_state);

			bool ok = true;

			try
			{
				_state = ConnectState.Open;
				string dbq = Sage.Configuration.PathRegistrar.ResolveUrl(_dbq);
				_df     = new DataFolder(dbq, CursorMode.Normal, _uid, _pwd, _upgradeControlFile);
				// This name is misleading - it may make you think there is a database 
				// transaction. It is simply a way to lock multiple files so they may 
				// be written to as a group.
				_tg     = new TransactionGroup();
                _db = new DatabaseManager("Accounting Data", this);
				_corruptFiles = new CorruptDataFilesTable(TableName_FileScan_CorruptData);

                OpenInitialization();
                ResetCacheCoherencyManagers();
				ConnectionManager.AddConnection(this);
				
				ok = false;
			}
			finally
			{
				if (ok)
				{
					Close();
				}
			}
		}

		// ******************************************************************
        public void Close()
        {
            if (_state == ConnectState.Open)
            {
                if (_df != null) _df.Close();
                if (_tg != null) _tg.Close();
                if (_db != null) _db.Close();
                _corruptFiles = null;
                _state = ConnectState.Closed;

                // unhook all advise oriented cache managers
                ClearCacheManagementSystem();
                ConnectionManager.RemoveConnection(this);
            }
        }

		// ******************************************************************
		public void CreateFile(string filename, string dictionaryname, int fileCode)
		{
			
			try
			{
				// As a general rule the reset flag will be triggered after a create file completes
				// because any factories involved in the file creation should clean up their resources.
				// resetCacheOverride has to be used in order to ignore the clean up event 
				// and prevent the data connection from having all of its management services abruptly stopped
				// and flawed (particularly worry about file locks when the management services
				// open files internally).
				_resetCacheOverride = true;
				// The IDataConnection.CreateFile expects the warehouse XIO database engine 
				// to do create the file. Only the IO technology is needed to create files,
				// as in the past.
				Validations.OpenConnectState(_state);

				// create the file...
				FileCreationServices.CreateFile(filename, dictionaryname, fileCode, this.TransactionGroup, _df, GetFilePath(filename, dictionaryname));

				// now "reset the connection" to make the new file accessible
				ResetConnection();
			}
			finally
			{
				_resetCacheOverride = false;
				_reset = false;
			}
		}

		// *******************************************************************
		public IDataFormat CreateFormatter()
		{
			CheckResetFlag();
			Validations.OpenConnectState(_state); return new DataFormatter(_df);
		}

		// *******************************************************************
		public IDataCursor CreateCursor(string name)
		{
			return CreateCursor(name, CursorMode.Normal, true);
		}

		// *******************************************************************
		public IDataCursor CreateCursor(string name,
										CursorMode mode,
										bool open_incompatible)
		{
			CheckResetFlag();
			Validations.OpenConnectState(_state);
			return _db.CursorFactory(name, mode, open_incompatible);
		}

        // *******************************************************************
        public IDataCursor CreateCursor(string name,
                                        CursorMode mode,
                                        bool open_incompatible,
                                        string nonStandardFileLocation)
        {
            CheckResetFlag();
            Validations.OpenConnectState(_state);
            return _db.CursorFactory(name, mode, open_incompatible, nonStandardFileLocation);
        }

		// *******************************************************************
		public IDataTransaction BeginTransaction()
		{
			CheckResetFlag();
			Validations.OpenConnectState(_state);

			if(_txn != null && _txn.Mode == TransactionMode.Manual)
			{
				_txn.Rollback();
			}
			return _txn = new XioTransaction(this, _df);
		}

		public void SetKeepDataFilesOpen(bool bKeepDataFilesOpen)
		{
			Validations.OpenConnectState (_state);
			_db.SetKeepDataFilesOpen(bKeepDataFilesOpen);
		}

		// *******************************************************************
		public void Reset()
		{
			_reset = true;
		}

		// *******************************************************************
		public bool Enabled
		{
		    get { return _ccmEnabled; }
		    set { _ccmEnabled = value; }
		}
		// *******************************************************************
        // note: this gets called after the DataFolder has been refreshed (when under the circumstances where the cache coherency manager system is enabled).
        private void UpdateWatchList()
        {
            using (IDataCursor cursor = CreateCursor("CTL_TS_FILE_LOCATIONS"))
            {
                try
                {
                    for (bool hasRow = cursor.FetchFirst(); hasRow; hasRow = cursor.FetchNext())
                    {
                        string locationPath = (string)cursor.RecordBuffer["DATAPTH"];
                        
                        if (!string.IsNullOrEmpty(locationPath) && !(_watchList.Contains(locationPath.ToLower())))
                        {
                            _cacheCoherencyManagers.Add(new CacheCoherencyManager(locationPath, this));
                            _watchList.Add(locationPath.ToLower());
                        }
                    }
                }
                finally
                {
                    cursor.Close();
                }
            }                        
        }


        // *******************************************************************
        private void ClearCacheManagementSystem()
        {
            foreach (CacheCoherencyManager manager in _cacheCoherencyManagers)
            {
                manager.Dispose();            
            }
            _cacheCoherencyManagers.Clear();

            if (_cacheWatchListManager != null)  _cacheWatchListManager.Dispose();

            _watchList.Clear();
        }

		// *******************************************************************
		private void ResetConnection()
		{
			_db.ClearAll();
			_df.Refresh();
			OpenInitialization();

            // this sites after the refresh so that the CTL_TS_FILE_LOCATIONS file used for the watch list properties, 
			// is guaranteed to be accurate
            if (Enabled) UpdateWatchList();


			if(null != ConnectionRefreshed)
			{
				ConnectionRefreshed(this, new EventArgs());
			}
		}

        private void ResetCacheCoherencyManagers()
        {
			// the cache coherency managers should only be reloaded (from the ctor) and unhooked (from the Close method)
			if (!Enabled) return;

			// the ClearCacheManagementSystem method removes all existing CCMs from the watch list 
            // (the UpdateWatchList method to follow will paint the watch list with a fresh coat of CCMs)
            ClearCacheManagementSystem();

            string dbq = Sage.Configuration.PathRegistrar.ResolveUrl(_dbq);
            _cacheWatchListManager = new CacheCoherencyManagementUpdater(System.IO.Path.Combine(dbq, "pvdata\\ts_ctl\\CTL_R1.MKD"), this);

            // note: the root level data folder gets watched too
            _cacheCoherencyManagers.Add(new CacheCoherencyManager(dbq, this)); // all 'mkd' dat files go here
            _watchList.Add(dbq.ToLower());
            UpdateWatchList();
        }

		// *******************************************************************
		private void CheckResetFlag()
		{
			// Indicates: essentially, a reentrant state (an underlying cursor such as
			// fileScan that may get run along side a parent cursor such as TableFileScan)
			if (_resetting)
			{
				return;
			}

			// Indicates: if the cache coherency system is enabled the connection should
			// forego a reset request (reset flag should be shut off)
			if (_resetCacheOverride)
			{
				_reset = false;
			}

			// Indicates: a reset event was received from the data folder or one of the cache coherency managers.
			if(_reset)
			{
				// _resetting will signal any other reentrant calls to this method to forego any operations.
				_resetting = true;
				_reset = false;

				try
				{
					ResetConnection();
				}
				finally
				{
					_resetting = false;
				}
			}
		}

		// *******************************************************************
		private string GetFilePath(string fileName, string dictionaryName)
		{
			dictionaryName = (dictionaryName.ToUpper().EndsWith(".DCT")) ? dictionaryName.ToUpper().Remove(dictionaryName.ToUpper().IndexOf(".DCT")).Trim() : dictionaryName.ToUpper().Trim();
			string path = Sage.Configuration.PathRegistrar.ResolveUrl(fileName);
			string dbq = Sage.Configuration.PathRegistrar.ResolveUrl(_dbq);

			fileName = Path.GetFileName(fileName);
			path = Path.Combine(dbq, fileName);

            using (IDataCursor cursor = CreateCursor("CTL_TS_FILE_LOCATIONS"))
			{
				try
				{
					cursor.FetchFirst();
					cursor.RecordBuffer["FILEABR"] = dictionaryName;
					if(cursor.FetchEQ())
					{
						string dataPath = (string)cursor.RecordBuffer["DATAPTH"];
						if(dataPath.Length > 0)
						{
							path = Path.Combine(dataPath, fileName);
						}
					}
				}
				finally
				{
                    cursor.Close();
				}
			}

			if(path.Substring((path.Length - dictionaryName.Length), dictionaryName.Length).ToUpper() != dictionaryName.ToUpper())
			{
				return String.Format("{0}.{1}", path, dictionaryName);
			}
			else
			{
				return path;
			}
		}

        
        
        // *******************************************************************
        public void Dispose()
        {
            Close();
        }

		#region IKeyActivation Members

		public bool IsKeyActive(string abbr, string filename, int keyNumber)
		{
			return _df.IsKeyActive(abbr, filename, keyNumber);
		}

		public void ActivateKey(string abbr, string filename, int keyNumber, bool activate)
		{
			_df.ActivateKey(abbr, filename, keyNumber, activate);
		}

		#endregion
	}
}
