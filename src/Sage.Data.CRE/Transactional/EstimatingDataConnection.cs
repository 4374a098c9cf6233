/*
 * Connects to one folder of estimate files and exposes its tables through a DatabaseManager.
 * Settings such as the folder path can be changed only while the connection is closed. Open checks
 * that the folder exists, creates a transaction group and a manager, then registers four cursor
 * factories in a fixed order; if any step throws, the connection closes itself again. Cursor
 * requests and file creation need an open connection, and creating a file rebuilds the manager's
 * factories and raises ConnectionRefreshed. Close, Dispose and the finalizer all end in the same
 * Close, which acts only while the state is Opened.
 */
using System;
using System.IO;
using Sage.Data.CRE.Resources;
using Sage.Configuration;
using Sage.Data.CRE.Marshal;

namespace Sage.Data.CRE.Transactional
{
	//
	// NOTES:
	// 1.   The ZZ_FILE_SCAN_DATA, ZZ_TABLE_FILE_SCAN_DATA, and ZZ_DICT_FILE_SCAN_DATA description/comments
	//		in the code below are confusing to knowledge engineers that continue to maintain this module.
	//		This DataProvider class below does not use any "database", therefore making the "ZZ_" in the cursor
	//		name description confusing. Also, there is not a real "internal" data (e.g. "scratch" or "temp" directory),
	//		so the fact that the description/comment names begin with "ZZ_" is confusing.
	// 
	// 2.	Because of the confusion surrounding the database-verbage the names of the cursors should not change.
	//
	//
	// EstimatingDataConnection class
	// This is the class that connects to the Estimating Database and provides access to the cursors
	internal class EstimatingDataConnection : IDataConnection, IDisposable
	{
		#region Private Consts
        // If you change any of these constants, please check the Sage/LS1/Core/Resources/DictionaryDefinition.cs
        // for any impacts as well.
		// This is done so that the tables are found by a DictionaryDefinition (Type=XioFileDefinition)
		// with the TableColumn(Name=DictionaryDefinition.QUERY, Type=ColumnType.String, Default= "ZZ_FILE_SCAN_DATA")
		private const string TableName_FileScan_Data = "ZZ_FILE_SCAN_DATA";
		private const string TableName_TableFileScan_Data = "ZZ_TABLE_FILE_SCAN_DATA";
		private const string TableName_DictFileScan_Data = "ZZ_DICT_FILE_SCAN_DATA";
		/// <summary>
		/// Suffix registered with the IO cursor factory in InitIOCursorFactory.
		/// </summary>
		private const string Data_DataTypeSuffix = "DATA";
		private const string InternalData_DataTypeSuffix = "ZZ_DATA";
		private const string InternalPrefix = "ZZ";
		#endregion

		#region Private Fields
		/// <summary>
		/// Starts as Closed; the setters check it with ClosedConnectState and the working members
		/// check it with OpenConnectState.
		/// </summary>
		private ConnectState _state;
		/// <summary>
		/// Folder of the estimate files; Open fails if it does not exist, the file scans search it,
		/// and CreateFile resolves relative names against it.
		/// </summary>
		private string _dbq;
		private NameMode _naming;
		private string _uid;
		private string _pwd;
		/// <summary>
		/// Created on each Open and closed by Close; the TransactionGroup property reads its
		/// Number.
		/// </summary>
		private TransactionGroup _tg;
		/// <summary>
		/// Holds the factories and the schema; a new one is created on each Open.
		/// </summary>
		private DatabaseManager _db;
		/// <summary>
		/// Set in the constructor to an EmptyTransaction and returned by CurrentTransaction.
		/// </summary>
		private IDataTransaction _txn;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor, does initialization work
		/// </summary>
		public EstimatingDataConnection ()
		{
			_state = ConnectState.Closed;
			// set defaults
			_dbq = string.Empty;
			_naming = NameMode.Default;
			_uid = string.Empty;
			_pwd = string.Empty;
			_txn = new EmptyTransaction (this);
		}
		
		public void TestConnection() {}

		#endregion

		/// <summary>
		/// Destructor (garbage collector requirement)
		/// </summary>
		~EstimatingDataConnection ()
		{
			// Close acts only when the state is still Opened, so a connection that was already
			// closed is left alone here.
			this.Close ();
		}

		/// <summary>
		/// OpenInitialization method. Initializes data structures for database connection that is about to be opened.
		/// </summary>
		private void OpenInitialization()
		{
			// Use the scanner cache, which gets cleared by this method in the finally step
			Sage.Data.CRE.Transactional.FileScanner.UseScannerCache ();
			// The finally block clears the scanner cache, so it lasts for only one round of
			// registrations, even when a factory fails partway.
			try
			{
				// Order matters: DatabaseManager asks factories in registration order and takes
				// the first cursor returned. The table scan and dictionary factories also refer to
				// the ZZ_FILE_SCAN_DATA table that the first call registers.
				this.InitFileScanFactory();
				this.InitTableFileScanFactory ();
				this.InitDctCursorFactory();
                this.InitIOCursorFactory();
		}
			finally
			{
				// Clear the scanner cache because we are done using it
				Sage.Data.CRE.Transactional.FileScanner.ClearScannerCache();
			}
		}

		#region Initializaiton of File Scanners and CursorFactories
		/// <summary>
		/// Initializes the FileScanner File cursor factory for use with this connection.
		/// </summary>
		private void InitFileScanFactory ()
		{
			// build file scanner factory
			FileScanCursorFactory fileFactory = new FileScanCursorFactory (this);
			// build file scanner for data cursors
			FileScanner fileScan = new FileScanner ();
			// One argument array is shared by the three specifications below, each pairing its
			// matches with TsioDataFile and the flag true.
			object[] extra = new object[]{typeof(TsioDataFile), true};
			// Files with these three extensions in the connection folder make up the
			// ZZ_FILE_SCAN_DATA table.
			fileScan.AddSpecification (_dbq, "*.PEE", extra);
			fileScan.AddSpecification (_dbq, "*.PWT", extra);
			fileScan.AddSpecification (_dbq, "*.BOW", extra);
			fileFactory.Add (TableName_FileScan_Data, fileScan);
            _db.AddFactory(fileFactory);
		}
        
		/// <summary>
		/// Initializes the table factory for use with this connection.
		/// </summary>
		private void InitTableFileScanFactory ()
		{
			// build file scanner factory
			TableFileScanCursorFactory fileFactory = new TableFileScanCursorFactory (this);
			// build file scanner for data cursors
			fileFactory.Add ("ZZ_TABLE_FILE_SCAN_DATA", "ZZ_FILE_SCAN_DATA", true);
			// build file scanner for dictionary cursors
			fileFactory.Add ("ZZ_DICT_FILE_SCAN_DATA", "ZZ_FILE_SCAN_DATA", false);
			// add to database manager
            _db.AddFactory(fileFactory);
		}

		/// <summary>
		/// Initializes the FileScanner Dictionary cursor factory for use with this connection.
		/// </summary>
		private void InitDctCursorFactory ()
		{
			// build cursor factory
			DictionaryCursorFactory dctFactory = new DictionaryCursorFactory(this);
			
			// add known extensions
			dctFactory.Add ("DATA", "ZZ_FILE_SCAN_DATA", typeof (DictionaryFileManager));
			// Each suffix is paired with the scan table it draws from: DATA with the data file
			// scan, and ZZ_DATA with the dictionary file scan.
			dctFactory.Add ("ZZ_DATA", "ZZ_DICT_FILE_SCAN_DATA", typeof (DictionaryFileManager));
			// add to db manager
			_db.AddFactory(dctFactory);
		}

		/// <summary>
		/// Initializes the XioFile factory for use with this connection.
		/// </summary>
		private void InitIOCursorFactory()
		{
			// build cursor factory
			Sage.Data.CRE.Transactional.IOCursorFactory ioFactory = new Sage.Data.CRE.Transactional.IOCursorFactory (this);
			// Only the DATA suffix is registered with the IO factory.
			ioFactory.Add(Data_DataTypeSuffix);

			// add to db manager
			_db.AddFactory(ioFactory);
		}
		#endregion

		#region Public Events
		/// <summary>
		/// Connection Refreshed Event
		/// </summary>
		public event ConnectionRefreshedEventHandler ConnectionRefreshed = null;
		#endregion

		#region Public Properties
		/// <summary>
		/// DatabaseQualifier property
		/// </summary>
		public string DatabaseQualifier 
		{
			get { return _dbq; }
			set 
			{ 
				// The value is stored only after ClosedConnectState accepts the current state; the
				// other setters follow the same rule.
				Validations.ClosedConnectState (_state);
				_dbq = value; 
			}
		}

		/// <summary>
		/// NamingMode property
		/// </summary>
		public NameMode NamingMode 
		{
			get { return _naming; }
			set 
			{ 
				Validations.ClosedConnectState (_state);
				_naming = value; 
			}
		}

		/// <summary>
		/// UserID property
		/// </summary>
		public string UserID 
		{
			get { return _uid; }
			set 
			{ 
				Validations.ClosedConnectState (_state);
				_uid = value; 
			}
		}

		/// <summary>
		/// Password property
		/// </summary>
		public string Password 
		{
			get { return _pwd; }
			set 
			{ 
				Validations.ClosedConnectState (_state);
				_pwd = value; 
			}
		}

		/// <summary>
		/// State property
		/// </summary>
		public ConnectState State 
		{
			get { return _state; }
		}

		/// <summary>
		/// Schema property
		/// </summary>
		public IDataSchema Schema 
		{
			get 
			{ 
				// Returns the live manager, so callers see the schema that later CreateFile calls
				// rebuild.
				Validations.OpenConnectState (_state);
				return _db; 
			}
		}

		/// <summary>
		/// TransactionGroup property
		/// </summary>
		public int TransactionGroup 
		{
			get 
			{
				Validations.OpenConnectState (_state);
				return _tg.Number;
			}
		}

		/// <summary>
		/// CurrentTransaction property
		/// </summary>
		public IDataTransaction CurrentTransaction 
		{
			get 
			{
				Validations.OpenConnectState (_state);
				return _txn;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Open method (opens database connection and causes all files to be available within this connection.
		/// </summary>
		public void Open ()
		{
			Validations.ClosedConnectState (_state);
			// error handling
			bool fail = true;
			try 
			{
				// The state is set to Opened before the work, so that Close in the finally block,
				// which acts only on Opened, tears down whatever was created if a later step
				// throws.
				_state = ConnectState.Opened;
                // A missing folder throws here; the finally block then calls Close, which sets the
                // state back to Closed.
                if (!Directory.Exists(_dbq))
                {
                    throw new ArgumentException(string.Format("Estimating Estimate Connection\nDirectory does not exist:\n  DatabaseQualifier={0}", _dbq));
                }

				// create transaction group
				_tg = new TransactionGroup ();
				// create database manager
				_db = new DatabaseManager ("Estimating Estimate", this);
				// call database connection initialization co-routine
				this.OpenInitialization ();
				// update state
				fail = false;
			}
			finally 
			{
				// error handling
				if (fail) this.Close ();
			}
		}

		/// <summary>
		/// Close method -- closes database and all files within
		/// </summary>
		public void Close()
		{
			// Only an open connection is torn down, so Close, Dispose and the finalizer can each
			// run without repeating the work.
			if (_state == ConnectState.Opened) 
			{
				// cleanup workspace
				if (_tg != null) _tg.Close();
                // The null checks cover an Open that failed before the group or the manager was
                // created.
                if (_db != null) _db.Close();
                _state = ConnectState.Closed;
            }
		}

		/// <summary>
		/// CreateFile method
		/// </summary>
		/// <param name="filename">Full or relative path of the .dat file to create</param>
		/// <param name="dictionaryname">Full path of the .dct dictionary that defines the description of the .dat file</param>
		/// <param name="fileCode">Defines the file code of the file to create</param>
		public void CreateFile (string filename, string dictionaryname, int fileCode)
		{
			// test state
			Validations.OpenConnectState (_state);

			// format the dat location path 
			filename = Paths.ResolveUrl (filename);
            // A name without a backslash is taken as relative to the connection folder, so
            // "est1.pee" is placed inside it, while a name that contains a backslash is used as
            // given.
            if (filename.IndexOf("\\") == -1)
            {
                filename = Path.Combine(_dbq, filename);
            }

			// format the dictionary location path 
			dictionaryname = Path.Combine (Paths.EstimatingPaths.DictionariesFolder, dictionaryname);

			TsioDataFile tf = new TsioDataFile(null);
			// open and close to create file
			try
			{
				tf.Create(filename, dictionaryname, 0, 0, this.TransactionGroup, CursorMode.ReadOnly);
			}
			finally
			{
				tf.Close();
			}
			// reset connection (this resets the schema too)
			this.ResetConnection ();
		}

		/// <summary>
		/// CreateFormatter method
		/// </summary>
		/// <returns>Returns formatter, ready to use transfer self-describing data.</returns>
		public IDataFormat CreateFormatter ()
		{
			// test state
			Validations.OpenConnectState (_state);
			// no formatters yet, return null
            return null;
		}

		/// <summary>
		/// CreateCursor method
		/// </summary>
		/// <param name="name">Full or relative path of the .dat file to create</param>
		/// <returns>Returns cursor, in read-write mode.</returns>
		public IDataCursor CreateCursor(string name)
		{
			// Uses read-write mode and passes true for open_incompatible.
			return (this.CreateCursor (name, CursorMode.ReadWrite, true));
		}

		/// <summary>
		/// CreateCursor method. Creates a cursor on a table or dictionary.
		/// </summary>
		/// <param name="name">Of type DataTableDescription.</param>
		/// <param name="mode">Of type CursorMode.</param>
		/// <param name="open_incompatible">Of type bool.</param>
		/// <returns>Returns cursor, in requested mode.</returns>
		public IDataCursor CreateCursor (string name, CursorMode mode, bool open_incompatible)
		{
			// test state
			Validations.OpenConnectState (_state);
			// A name that is not in the schema makes the manager throw a DataException.
			return (_db.CursorFactory (name, mode, open_incompatible));
		}

		/// <summary>
		/// BeginTransaction method
		/// </summary>
		/// <returns>Returns tsio transaction object.</returns>
		public IDataTransaction BeginTransaction ()
		{
			// test state
			Validations.OpenConnectState (_state);
			// rollback current transaction, if active
			if (_txn != null && _txn.Mode == TransactionMode.ReadWrite)
			{
				// Only a read-write transaction is rolled back before the new one is built.
				_txn.Rollback ();
			}
			// build transaction
			_txn = new TsioTransaction(this);
			return _txn;
		}

		/// <summary>
		/// Call the XioDataFile.SetKeepDataFilesOpen method for any XioDatafile that is open
		/// </summary>
		/// <param name="bKeepDataFilesOpen">true=>Estimating file stays open when connection is closed</param>
		public void SetKeepDataFilesOpen(bool bKeepDataFilesOpen)
		{
			// Test to see that this connection is open
			Validations.OpenConnectState (_state);

			// Tell the DatabaseManager to call the same function
			_db.SetKeepDataFilesOpen(bKeepDataFilesOpen);
		}
		#endregion

		#region Internal workers
		/// <summary>
		/// ResetConnection method. Cleanup connection on .dat file creation.
		/// </summary>
		private void ResetConnection ()
		{
			// reset management
			_db.ClearAll ();
			// re-initialize connection
			this.OpenInitialization ();
			// trigger event
			if (ConnectionRefreshed != null) ConnectionRefreshed (this, new EventArgs ());
		}

		/// <summary>
		/// Dispose method
		/// </summary>
		public void Dispose()
		{
			// Follows the same path as Close, so disposing a connection that is already closed
			// does nothing.
			this.Close();
		}
			#endregion
	}
}
