/*
 * Provides a transactional data connection rooted at a database folder. Open creates the folder,
 * builds the DataFolder, TransactionGroup and DatabaseManager, registers four cursor factories on
 * the manager and adds itself to ConnectionManager. The factories are linked by table name: the
 * file-scan factory lists .qxm, .qym and .qlm files under the root, the table-scan factory builds
 * tables over that scan, and the dictionary factory binds type suffixes to those tables. Schema,
 * cursors, formatters and transactions are only available while the state is Open. Close or
 * Dispose closes the objects and removes the connection from ConnectionManager.
 */
using System;
using System.IO;
using Sage.Configuration;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Implements the IDataConnection interface for the Transactional Connection.
	/// </summary>
	internal class CoreConnection : IDataConnection, IDisposable
	{
		private ConnectState _state = ConnectState.Closed;		// current connection state (open/closed)
		/// <summary>
		/// Default root folder, resolved through PathRegistrar when the object is created; Open
		/// creates it on disk if it is missing.
		/// </summary>
		private string _dbq = PathRegistrar.ResolveUrl("tspath://accounting.applicationdata/Accounting/Global");
		private NameMode _naming = NameMode.Normal;
		private string _uid = string.Empty;
		private string _pwd = string.Empty;
		private bool _ccmEnabled = true;
		private const string InternalPrefix="ZZ";
		private const string Data_DataTypeSuffix="DATA";
		private const string InternalData_DataTypeSuffix="ZZ_DATA";
		/// <summary>
		/// These names link the factories: the file-scan entry is the source for each table-scan
		/// entry, and the table-scan names are in turn the sources for the dictionary factory.
		/// </summary>
		private const string TableName_FileScan_Data="ZZ_FILE_SCAN_DATA";
		private const string TableName_TableFileScan_Data="ZZ_TABLE_FILE_SCAN_DATA";
		private const string TableName_DictFileScan_Data="ZZ_DICT_FILE_SCAN_DATA";
		private const string TableName_X_DictFileScan_Data="ZZ_X_DICT_FILE_SCAN_DATA";
		private TransactionGroup _tg;
		private DataFolder _df;
		private DatabaseManager _db;
		/// <summary>
		/// Starts as an EmptyTransaction, so CurrentTransaction has an object before any
		/// BeginTransaction call.
		/// </summary>
		private IDataTransaction _txn;

		public CoreConnection()
		{
			_txn = new EmptyTransaction(this);
		}
	
		//--------------------------------------------------------
		// Helper functions
		//--------------------------------------------------------

		private void OpenInitialization()
		{
			// Later factories refer by name to tables that earlier ones register. All of them use
			// _db, and the dictionary and IO factories also use _df, so this runs only after Open
			// or ResetConnection has those objects.
			InitFileScanFactory();
			InitTableFileScanFactory();
			InitDctCursorFactory();
			InitIOCursorFactory();
		}
		private void InitFileScanFactory()
		{
			// Define the file scan cursor factory to return xIO files starting
			// at the root database directory
			FileScanCursorFactory xFileScanCF = new FileScanCursorFactory(this);
			FileScanner xf = new FileScanner();
			string rootDir = PathRegistrar.ResolveUrl(_dbq);
			// Tag attached to every match: the data-file type and a flag, shared by all three
			// patterns.
			object[] types = {typeof(XioDataFile), true};
			xf.AddSpecification(rootDir, "*.qxm", types);
			xf.AddSpecification(rootDir, "*.qym", types);
			xf.AddSpecification(rootDir, "*.qlm", types);
			xFileScanCF.Add(TableName_FileScan_Data, xf);
			_db.AddFactory(xFileScanCF);
		}
		private void InitTableFileScanFactory()
		{
			// Tables available for data
			TableFileScanCursorFactory ctf = new TableFileScanCursorFactory(this);
			// All three tables draw on the same file-scan table and differ only in the flags
			// passed.
			ctf.Add(TableName_TableFileScan_Data, TableName_FileScan_Data, true);
			ctf.Add(TableName_DictFileScan_Data, TableName_FileScan_Data, false);
			ctf.Add(TableName_X_DictFileScan_Data, TableName_FileScan_Data, false, true);
			_db.AddFactory(ctf);
		}
		private void InitDctCursorFactory()
		{
			// Dictionary access cursor factory
			DictionaryCursorFactory dcf = new DictionaryCursorFactory(this,_df);
			// Each data-type suffix is bound to one scan table, and every suffix is handled by
			// DictionaryFileManager.
			dcf.Add(Data_DataTypeSuffix, TableName_FileScan_Data, typeof(DictionaryFileManager));
			dcf.Add(InternalData_DataTypeSuffix, TableName_DictFileScan_Data, typeof(DictionaryFileManager));
			dcf.Add("ZZ_DATA_X", TableName_X_DictFileScan_Data, typeof(DictionaryFileManager));
			_db.AddFactory(dcf);
		}
		private void InitIOCursorFactory()
		{
			// IO Cursor for file operations
			IOCursorFactory icf = new IOCursorFactory(this,_df);
			icf.Add(Data_DataTypeSuffix);
			_db.AddFactory(icf);
		}
		public event ConnectionRefreshedEventHandler ConnectionRefreshed;

		//-----------------------------------------------------------
		// Properties
		//-----------------------------------------------------------
		public string DatabaseQualifier { get {return _dbq; } set { Validations.ClosedConnectState(_state); } }
		/// <summary>
		/// The setters throw through Validations unless the connection is closed. The getters of
		/// Schema, TransactionGroup and CurrentTransaction throw unless it is open.
		/// </summary>
		public NameMode NamingMode { get {return _naming; } set { Validations.ClosedConnectState(_state); _naming = value; } }
		public string UserID { get {return _uid; } set { Validations.ClosedConnectState(_state); _uid = value; } }
		public string Password { get { return _pwd; } set { Validations.ClosedConnectState(_state); _pwd = value; } }
		public ConnectState State { get { return _state; } }
		public IDataSchema Schema { get { Validations.OpenConnectState(_state); return _db; } }
		public int TransactionGroup { get { Validations.OpenConnectState(_state);  return _tg.Number; } }
		public IDataTransaction CurrentTransaction { get { Validations.OpenConnectState(_state); return _txn; } }

		//-----------------------------------------------------------
		// Actions
		//-----------------------------------------------------------
		public void Open()
		{
			// Open on a connection that is already open is rejected here, before any state
			// changes.
			Validations.ClosedConnectState(_state);

			// Stays true until every step has succeeded, so the finally block undoes a partial
			// open.
			bool cleanupNeeded = true;
			try
			{
				// If the database directory does not exist, create it.
				Directory.CreateDirectory(_dbq);		// Creates all directories that do not exist.

				// Construct objects of the database.
				_state = ConnectState.Open;
				// The state is set to Open before the objects are built. If a constructor throws,
				// Close, which acts only when the state is Open, still runs and closes whatever
				// was created.
				_df = new DataFolder(_dbq);				//NOTE: DataFolder must be created before TransactionGroup
				_tg = new TransactionGroup();			//NOTE: DataFolder is needed for TransactionGroup constructor
				_db = new DatabaseManager("Core Data",this);
				// Initialize the database
				OpenInitialization();
				// Add the connection to the list of active connections
				ConnectionManager.AddConnection(this);
				// Reached only when no step threw; ConnectionManager now holds this connection
				// until Close removes it.
				cleanupNeeded = false;
			}
			finally
			{
				if (cleanupNeeded)
					Close();
			}
		}
		public void Close()
		{
			// Does nothing when the connection is already closed, so repeated Close or Dispose
			// calls have no effect.
			if (_state == ConnectState.Open) 
			{
				// Each object is null-checked because a failed Open may have built only some of
				// them.
				if (_df != null)
					_df.Close();												
				if (_tg != null)
					_tg.Close();												
				if (_db != null)
					_db.Close();												

				_state = ConnectState.Closed;
				ConnectionManager.RemoveConnection(this);
			}
		}
		public IDataCursor CreateCursor(string name)
		{
			// Default overload: an unlocked cursor, with open_incompatible set to true.
			return CreateCursor(name, CursorMode.Unlocked, true);
		}
		public IDataCursor CreateCursor(string name, CursorMode mode, bool open_incompatible)
		{
			Validations.OpenConnectState(_state);
			return _db.CursorFactory(name, mode, open_incompatible);
		}
		public IDataTransaction BeginTransaction()
		{
			Validations.OpenConnectState(_state);
			// Only one transaction is tracked. An active one is rolled back, not committed, before
			// it is replaced.
			if (_txn != null && _txn.Mode == TransactionMode.On)
				_txn.Rollback();
			// The new transaction becomes CurrentTransaction and is also returned to the caller.
			return _txn = new XioTransaction(this,_df);
		}
		public IDataFormat CreateFormatter()
		{
			Validations.OpenConnectState(_state);
			// A new formatter is built on each call, over the shared DataFolder.
			return new DataFormatter(_df);
		}
		public void TestConnection()
		{
		}
		//Testing and Debugging
		public void CreateFile(string filename, string dictionaryname, int fileCode)
		{
			// Creates the root folder if it is missing. Reading TransactionGroup below throws
			// unless the connection is open.
			if (!Directory.Exists( _dbq )) 
			{
				Directory.CreateDirectory( _dbq );
			}
			FileCreationServices.CreateFile(filename, dictionaryname, fileCode, TransactionGroup, _df, Path.Combine(_dbq, filename) );

			// Once the file exists, every factory is cleared and registered again, and
			// ConnectionRefreshed is raised.
			ResetConnection();
		}
		
		public void SetKeepDataFilesOpen(bool bKeepDataFilesOpen)
		{
			Validations.OpenConnectState(_state);
			_db.SetKeepDataFilesOpen(bKeepDataFilesOpen);
		}

		private void ResetConnection()
		{
			// All registered factories are dropped first, so OpenInitialization registers them
			// again starting from an empty set.
			_db.ClearAll();
			OpenInitialization();
				
			// Raised only when at least one handler is attached.
			if (ConnectionRefreshed != null)
			{
				ConnectionRefreshed(this, new EventArgs());
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Close();
		}

		#endregion
		#region IDataConnection Members


		/// <summary>
		/// Needs the connection to have been opened at least once, because _df is assigned only in
		/// Open.
		/// </summary>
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
