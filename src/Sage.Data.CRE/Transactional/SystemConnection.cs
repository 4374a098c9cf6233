/*
 * Every SystemConnection wrapper forwards its calls to one shared SystemConnectionImpl, created
 * lazily under a lock, so all wrappers see the same state. Opening the implementation creates a
 * transaction group, a data folder and a database manager. It then registers cursor factories that
 * expose text files and scanned program, dictionary, default-data, screen, report-menu, inquiry,
 * tree and formula files as tables by name. CreateCursor passes a table name to the database
 * manager to build the cursor. The qualifier, naming mode and credentials must be set before the
 * shared connection is opened.
 */
using System;
using System.Data;
using System.IO;

using Sage.Configuration;
using Sage.MINOVIO;

namespace Sage.Data.CRE.Transactional {
	/// <summary>
	/// This connection class is in here to force a load of the SystemConnectionImpl
	/// singleton instance.  It must be created externally prior to any other connection
	/// specific activities happening on this appdomain.
	/// </summary>
	internal class SystemConnection : IDataConnection {

		/// <summary>
		/// The lock guards only the one-time creation of the shared implementation; later calls on
		/// it are not locked.
		/// </summary>
		private static object _implLock = new object();
		private static SystemConnectionImpl _staticImpl;

		public SystemConnection() {
			lock (_implLock) {
				if (_staticImpl == null) _staticImpl = new SystemConnectionImpl();
			}
			// Each wrapper subscribes on its own and re-raises refresh notifications with itself
			// as the sender.
			_staticImpl.ConnectionRefreshed += new ConnectionRefreshedEventHandler(_staticImpl_ConnectionRefreshed);
		}

		#region IDataConnection Members

		void _staticImpl_ConnectionRefreshed(object sender, EventArgs e) {
			if (_connRefEvent != null) _connRefEvent(this, e);
		}

		private ConnectionRefreshedEventHandler _connRefEvent;
		public event ConnectionRefreshedEventHandler ConnectionRefreshed {
			add { _connRefEvent += value; }
			remove { _connRefEvent -= value; }
		}

		public string DatabaseQualifier {
			get { return _staticImpl.DatabaseQualifier; }
			// Once the shared connection is open, the wrapper setters skip the change without
			// reaching the implementation's state check.
			set { if (State != ConnectState.Opened) _staticImpl.DatabaseQualifier = value; }
		}

		public NameMode NamingMode {
			get { return _staticImpl.NamingMode; }
			set { if (State != ConnectState.Opened) _staticImpl.NamingMode = value; }
		}

		public string UserID {
			get { return _staticImpl.UserID; }
			set { if (State != ConnectState.Opened) _staticImpl.UserID = value; }
		}

		public string Password {
			get { return _staticImpl.Password; }
			set { if (State != ConnectState.Opened) _staticImpl.Password = value; }
		}

		public ConnectState State {
			get { return _staticImpl.State; }
		}

		public IDataSchema Schema {
			get { return _staticImpl.Schema; }
		}

		public int TransactionGroup {
			get { return _staticImpl.TransactionGroup; }
		}

		public IDataTransaction CurrentTransaction {
			get { return _staticImpl.CurrentTransaction; }
		}

		public void Open() {
			// Skipped when another wrapper has already opened the shared connection, so several
			// wrappers can each call Open.
			if (State != ConnectState.Opened) _staticImpl.Open();
		}

		public void TestConnection() {
			_staticImpl.TestConnection();
		}

		public void Close() {
			// Only detaches this wrapper's refresh handler, and the shared connection stays open.
			// A new delegate with the same target and method removes the subscription made in the
			// constructor.
			_staticImpl.ConnectionRefreshed -= new ConnectionRefreshedEventHandler(_staticImpl_ConnectionRefreshed);
		}

		public void CreateFile(string fileName, string dictionaryName, int fileCode) {
			_staticImpl.CreateFile(fileName, dictionaryName, fileCode);
		}

		public IDataCursor CreateCursor(string name) {
			return _staticImpl.CreateCursor(name);
		}

		public IDataFormat CreateFormatter() {
			return _staticImpl.CreateFormatter();
		}

		public IDataCursor CreateCursor(string name, CursorMode mode, bool open_incompatible) {
			return _staticImpl.CreateCursor(name, mode, open_incompatible);
		}

		public IDataTransaction BeginTransaction() {
			return _staticImpl.BeginTransaction();
		}

		public void SetKeepDataFilesOpen(bool bKeepDataFilesOpen) {
			_staticImpl.SetKeepDataFilesOpen(bKeepDataFilesOpen);
		}

		#endregion


		#region IDisposable Members

		public void Dispose() {
			Close();
		}

		#endregion
	}


	/// <summary>
	/// System Connection
	/// </summary>
	internal class SystemConnectionImpl : IDataConnection, IDisposable {

		private const string DBQ_Local = "local";			// The only DatabaseQualifier recognized.
		private const string InternalPrefix = "ZZ";             // Table names with this prefix are never accessable through
																// the MINOVIOModelAccess interface.

		//Dictionary is the data structure for dictionary files CrecystN.dct
		private const string SystemDct_DataTypeSuffix = "SYSTEM";		// The suffix on a DataType that specifies a System Dictionary.
		/// <summary>
		/// Names are built by concatenation; this one is ZZ_FILE_SCAN_SYSTEM.
		/// </summary>
		private const string TableName_FileScan_Dictionary = InternalPrefix + "_FILE_SCAN_" + SystemDct_DataTypeSuffix;

		//Default is for customer defined default records
		private const string Default_DataTypeSuffix = "DEFAULT";		// The suffix on a DataType that specifies Users File information.
		/// <summary>
		/// ZZ_DEFAULT, a data-type suffix that the dictionary factory maps to the DICT file-scan
		/// table.
		/// </summary>
		private const string InternalDefault_DataTypeSuffix = InternalPrefix + "_" + Default_DataTypeSuffix;
		private const string TableName_FileScan_Default = InternalPrefix + "_FILE_SCAN_" + Default_DataTypeSuffix;
		private const string TableName_TableFileScan_Default = InternalPrefix + "_TABLE_FILE_SCAN_" + Default_DataTypeSuffix;
		private const string TableName_DictFileScan_Default = InternalPrefix + "_DICT_FILE_SCAN_" + Default_DataTypeSuffix;

		private const string TableName_FileScan_Applications = InternalPrefix + "_FILE_SCAN_APPLICATIONS";
		private const string TableName_FileScan_Screen = InternalPrefix + "_FILE_SCAN_SCREEN";
		private const string TableName_FileScan_ReportMenu = InternalPrefix + "_FILE_SCAN_REPORT_MENU";
		private const string TableName_FileScan_Inquiry = InternalPrefix + "_FILE_SCAN_INQUIRY";
		private const string TableName_FileScan_Tree = InternalPrefix + "_FILE_SCAN_TREE";
		private const string TableName_FileScan_Formula = InternalPrefix + "_FILE_SCAN_FORMULA";


		#region Misc Files

		private const string TableName_AcctMisc_FileTypes = "NAM_TS_FILE_TYPES";

		#endregion


		private ConnectState _state;
		private string _dbq;
		private NameMode _naming;
		private string _uid;
		private string _pwd;

		private TransactionGroup _tg;
		private DataFolder _df;
		private DatabaseManager _db;
		private IDataTransaction _txn;

		public SystemConnectionImpl() {
			_state = ConnectState.Closed;
			_dbq = DBQ_Local;
			_naming = NameMode.Dictionary;
			_uid = string.Empty;
			_pwd = string.Empty;
			// Starting with an EmptyTransaction gives CurrentTransaction a value before
			// BeginTransaction is ever called.
			_txn = new EmptyTransaction(this);
		}


		~SystemConnectionImpl() {
			Close();
		}

		public void TestConnection() {
			return;
		}

		#region Stuff

		/// <summary>
		/// Sets up the factories with FileScanner's cache turned on and clears the cache in
		/// finally, even if setup throws. The table-file-scan and dictionary factories refer to
		/// file-scan table names that InitFileScanFactory registers, and each factory is added to
		/// the database manager in this order.
		/// </summary>
		private void OpenInitialization() {
			FileScanner.UseScannerCache();
			try {
				InitAcctMiscTables();
				InitFileScanFactory();
				InitTableFileScanFactory();
				InitDctCursorFactory();
				InitIOCursorFactory();
			}
			finally {
				FileScanner.ClearScannerCache();
			}
		}

		/// <summary>
		/// One text-file factory serves the NamFile, DstFile and AplFile tables, and the
		/// field-table factory is added after it.
		/// </summary>
		private void InitAcctMiscTables() {
			TextFileCursorFactory factory = new TextFileCursorFactory(this);
			factory.Add(new NamFile());
			factory.Add(new DstFile());
			factory.Add(new AplFile());
			_db.AddFactory(factory);

			_db.AddFactory(new FldTablesCursorFactory(this));
		}

		/// <summary>
		/// Each FileScanner pairs a resolved folder with a file pattern and an optional tag array,
		/// and the factory publishes each scanner under a table name.
		/// </summary>
		private void InitFileScanFactory() {
			FileScanCursorFactory factory = new FileScanCursorFactory(this);

			const string ext_EXE = "*.EXE";
			const string ext_DCT = "*.DCT";
			const string ext_DEF = "*.DEF";
			const string ext_SCR = "*.SCR";
			const string ext_MNU_SYS = "??.MNU";
			const string ext_MNU_USR = "*USER.MNU";
			const string ext_INQ_SYS = "??.INQ";
			const string ext_INQ_USR = "*USER.INQ";
			const string ext_TRE = "*.TRE";
			const string ext_FRM_SYS = "??.FRM";
			const string ext_FRM_USR = "*USER.FRM";

			FileScanner apps = new FileScanner();
			apps.AddSpecification(PathRegistrar.ResolveUrl("tsPath://Accounting.Workstation"), ext_EXE);
			factory.Add(TableName_FileScan_Applications, apps);

			FileScanner dict = new FileScanner();
			// The tag's first entry is the file class that DictionaryFileManager creates for each
			// scanned file, passing the data folder to its constructor.
			object[] dictTag = new object[] { typeof(TsioDictionaryFile), false };	//not a dumpfile
			dict.AddSpecification(PathRegistrar.ResolveUrl("tsPath://Accounting.Dictionaries"), ext_DCT, dictTag);
			dict.AddSpecification(PathRegistrar.ResolveUrl("tsPath://Estimating.Dictionaries"), ext_DCT, dictTag);
			factory.Add(TableName_FileScan_Dictionary, dict);

			FileScanner defaults = new FileScanner();
			object[] defaultTag = new object[] { typeof(XioDataFile), false };		//not a dumpfile
			defaults.AddSpecification(PathRegistrar.ResolveUrl("tsPath://Accounting.DefaultData"), ext_DEF, defaultTag);
			factory.Add(TableName_FileScan_Default, defaults);

			FileScanner screens = new FileScanner();
			screens.AddSpecification(PathRegistrar.ResolveUrl("tsPath://Accounting.Screens"), ext_SCR);
			factory.Add(TableName_FileScan_Screen, screens);

			// The report, inquiry and formula scanners share these tags: files matching the *USER
			// pattern are tagged User, and files matching the ?? pattern are tagged System.
			object[] sysRptTag = new object[] { "System" };
			object[] usrRptTag = new object[] { "User" };
			FileScanner rptScanner = new FileScanner();
			string path = PathRegistrar.ResolveUrl("tsPath://Accounting.Reports");
			rptScanner.AddSpecification(path, ext_MNU_USR, usrRptTag);
			rptScanner.AddSpecification(path, ext_MNU_SYS, sysRptTag);
			factory.Add(TableName_FileScan_ReportMenu, rptScanner);

			FileScanner inqScanner = new FileScanner();
			path = PathRegistrar.ResolveUrl("tsPath://Accounting.Inquiries");
			inqScanner.AddSpecification(path, ext_INQ_USR, usrRptTag);
			inqScanner.AddSpecification(path, ext_INQ_SYS, sysRptTag);
			factory.Add(TableName_FileScan_Inquiry, inqScanner);

			FileScanner tree = new FileScanner();
			tree.AddSpecification(PathRegistrar.ResolveUrl("tsPath://Accounting.Trees"), ext_TRE);
			factory.Add(TableName_FileScan_Tree, tree);


			FileScanner frmScanner = new FileScanner();
			path = PathRegistrar.ResolveUrl("tsPath://Accounting.Formulas");
			frmScanner.AddSpecification(path, ext_FRM_USR, usrRptTag);
			frmScanner.AddSpecification(path, ext_FRM_SYS, sysRptTag);
			factory.Add(TableName_FileScan_Formula, frmScanner);

			_db.AddFactory(factory);
		}

		/// <summary>
		/// Add the cursor factory to open any defined default record into a TableFileScan cursor.
		/// </summary>
		private void InitTableFileScanFactory() {
			// Both tables read from the default-data scan and differ only in the flag passed to
			// Add.
			TableFileScanCursorFactory factory = new TableFileScanCursorFactory(this);

			factory.Add(TableName_TableFileScan_Default, TableName_FileScan_Default, true);
			factory.Add(TableName_DictFileScan_Default, TableName_FileScan_Default, false);

			_db.AddFactory(factory);
		}

		private void InitDctCursorFactory() {
			// Maps each data-type suffix to the file-scan table that lists its dictionary files
			// and to DictionaryFileManager, which opens them through the data folder.
			DictionaryCursorFactory factory = new DictionaryCursorFactory(this, _df);
			factory.Add(SystemDct_DataTypeSuffix, TableName_FileScan_Dictionary, typeof(DictionaryFileManager));
			factory.Add(Default_DataTypeSuffix, TableName_FileScan_Default, typeof(DictionaryFileManager));
			factory.Add(InternalDefault_DataTypeSuffix, TableName_DictFileScan_Default, typeof(DictionaryFileManager));
			_db.AddFactory(factory);
		}

		private void InitIOCursorFactory() {
			IOCursorFactory factory = new IOCursorFactory(this, _df);
			// IO cursors are registered only for the DEFAULT data type.
			factory.Add(Default_DataTypeSuffix);
			_db.AddFactory(factory);
		}

		#endregion


		#region IDataConnection Members

		private ConnectionRefreshedEventHandler _connRefEvent;
		public event ConnectionRefreshedEventHandler ConnectionRefreshed {
			add { _connRefEvent = (ConnectionRefreshedEventHandler)Delegate.Combine(_connRefEvent, value); }
			remove { _connRefEvent = (ConnectionRefreshedEventHandler)Delegate.Remove(_connRefEvent, value); }
		}

		public string DatabaseQualifier {
			get { return _dbq; }
			set {
				// These setters run the closed-state check before storing the value.
				Validations.ClosedConnectState(_state);
				_dbq = value;
			}
		}

		public NameMode NamingMode {
			get { return _naming; }
			set {
				Validations.ClosedConnectState(_state);
				_naming = value;
			}
		}

		public string UserID {
			get { return _uid; }
			set {
				Validations.ClosedConnectState(_state);
				_uid = value;
			}
		}

		public string Password {
			get { return _pwd; }
			set {
				Validations.ClosedConnectState(_state);
				_pwd = value;
			}
		}

		public ConnectState State {
			get { return _state; }
		}

		public IDataSchema Schema {
			get {
				Validations.OpenConnectState(_state);
				return _db;
			}
		}

		public int TransactionGroup {
			get {
				Validations.OpenConnectState(_state);
				return _tg.Number;
			}
		}

		public IDataTransaction CurrentTransaction {
			get {
				Validations.OpenConnectState(_state);
				return _txn;
			}
		}

		public void Open() {
			Validations.ClosedConnectState(_state);

			// The qualifier is checked before the state changes, so a rejected qualifier leaves
			// the connection closed.
			if (_dbq != DBQ_Local)
				throw new ArgumentException(string.Format("DatabaseQualifier is not valid: {0}", _dbq), "DatabaseQualifier");

			//Note: Manually open objects in an inverse order to the Model.

			/*
			 * Ensure a Clean close of objects regardless of the Exception.
			 */
			bool cleanUp = true;
			try {
				// The state is set to Opened first because Close tears down only an open
				// connection. If any later step throws, the Close in finally can then release the
				// objects already created.
				_state = ConnectState.Opened;
				_tg = new TransactionGroup();
				_df = new DataFolder();
				_db = new DatabaseManager("System", this);
				OpenInitialization();
				// Reached only when every step succeeds, which keeps the new objects alive past
				// finally.
				cleanUp = false;
			}
			finally {
				if (cleanUp) Close();
			}
		}

		public void Close() {
			// The null checks cover an Open that failed part way. The fields are not cleared, and
			// a second Close does nothing because the state is by then Closed.
			if (_state == ConnectState.Opened) {
				if (_df != null) _df.Close();
				if (_tg != null) _tg.Close();
				if (_db != null) _db.Close();
				_state = ConnectState.Closed;
			}
		}

		public IDataFormat CreateFormatter() {
			Validations.OpenConnectState(_state);
			return new DataFormatter(_df);
		}


		public void CreateFile(string fileName, string dictionaryname, int fileCode) {
			Validations.OpenConnectState(_state);
			throw new NotImplementedException("Creating a new file is not supported on system connection.");
		}


		public IDataCursor CreateCursor(string name) {
			// Defaults to read mode with open_incompatible set to true.
			return CreateCursor(name, CursorMode.Read, true);
		}

		public IDataCursor CreateCursor(string name, CursorMode mode, bool open_incompatible) {
			Validations.OpenConnectState(_state);
			return _db.CursorFactory(name, mode, open_incompatible);
		}

		/// <summary>
		/// Create a no-op transaction on this connection.
		/// </summary>
		public IDataTransaction BeginTransaction() {
			Validations.OpenConnectState(_state);

			// A read-mode transaction is rolled back before it is replaced; one in any other mode
			// is just overwritten. _txn always has a value here because the constructor sets it.
			if (_txn != null)
				if (_txn.Mode == TransactionMode.Read) _txn.Rollback();

			return _txn = new NoOpTransaction(this);
		}

		/// <summary>
		/// Keep all data connections open during a transaction.
		/// </summary>
		public void SetKeepDataFilesOpen(bool bKeepDataFilesOpen) {
			Validations.OpenConnectState(_state);
			_db.SetKeepDataFilesOpen(bKeepDataFilesOpen);
		}

		#endregion


		#region IDisposable Members

		public void Dispose() {
			Close();
		}

		#endregion
	}

	/// <summary>
	/// Walks a file-scan cursor whose records carry FILE_ID, FULLNAME and TAG, and opens the
	/// dictionary file of the current record only when it is asked for.
	/// </summary>
	internal class DictionaryFileManager : IFileManager {
		private IVirtualDataFolder _folder;
		private IDataCursor _cursor;
		private IDataRecordBuffer _buffer;
		private int _numFileID;
		private int _numFileName;
		private int _numTag;
		private int _lastFileID;
		private IVirtualDictionaryFile _curFile;

		public DictionaryFileManager(IVirtualDataFolder folder, IDataCursor cursor) {
			_folder = folder;
			_cursor = cursor;
			_buffer = _cursor.RecordBuffer;
			// Field numbers are resolved once, so the properties below read by position.
			IDataFieldSchema fieldSchema = _buffer.FieldSchema;
			_numFileID = fieldSchema.GetFieldNum("FILE_ID");
			_numFileName = fieldSchema.GetFieldNum("FULLNAME");
			_numTag = fieldSchema.GetFieldNum("TAG");
			// -1 means no file has been opened yet; the first Dictionary call opens one unless the
			// record's FILE_ID is itself -1.
			_lastFileID = -1;
			_curFile = null;
		}

		private int FileID {
			get { return _buffer.GetInt32(_numFileID); }
		}

		private string FileName {
			get { return _buffer.GetString(_numFileName); }
		}

		private Type Tag {
			get {
				// TAG holds the scanner's tag array, and its first entry is the Type to create, as
				// set up in InitFileScanFactory.
				object[] tags = (object[])_buffer[_numTag];
				return (Type)tags[0];
			}
		}

		#region IFileManager Members

		public void Close() {
			// Closes the open dictionary file before the cursor and clears the references, so a
			// second Close does nothing.
			if (_curFile != null) { _curFile.Close(); _curFile = null; }
			if (_cursor != null) { _cursor.Close(); _cursor = null; _buffer = null; }
		}

		public IDataCursor Files {
			get { return _cursor; }
		}

		public IDataRecordBuffer FileBuffer {
			get { return _buffer; }
		}

		public IVirtualDictionary Dictionary {
			get {
				// Opens a file only when the cursor has moved to a record with a different
				// FILE_ID: records with IDs 3, 3, 7 open file 3 once, reuse it, then close it and
				// open file 7. The TAG Type is created with the folder as its only constructor
				// argument and opened read-only.
				if (_lastFileID != FileID) {
					_lastFileID = FileID;
					if (_curFile != null) _curFile.Close();
					object[] args = new object[] { _folder };
					_curFile = Activator.CreateInstance(Tag, args) as IVirtualDictionaryFile;
					_curFile.Open(FileName, CursorMode.Read);
				}
				return _curFile.Dictionary;
			}
		}

		#endregion
	}
}
