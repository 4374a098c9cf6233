using System;
using System.IO;
using System.Data;
using Sage.Data;
using Sage.Configuration;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Implementation of IDataConnection for Estimating.
	/// </summary>
	/// <remarks></remarks>
	internal class EstimatingDatabaseConnection : IDataConnection, IDisposable
	{
		#region Private Constants

		private const string					InternalPrefix							= "ZZ";
		private const string					Data_DataTypeSuffix						= "DATA";
		private const string					InternalData_DataTypeSuffix				= "ZZ_DATA";
		private const string					TableName_FileScan_Data					= "ZZ_FILE_SCAN_DATA";
		private const string					TableName_TableFileScan_Data			= "ZZ_TABLE_FILE_SCAN_DATA";
		private const string					TableName_DictFileScan_Data				= "ZZ_DICT_FILE_SCAN_DATA";

		#endregion // Private Constants

		#region Private Fields

		private ConnectState					_state;
		private string							_dbq;
		private NameMode						_naming;
		private string							_uid;
		private string							_pwd;
		private TransactionGroup				_tg;
		private DatabaseManager					_db;
		private IDataTransaction				_txn;

		#endregion // Private Fields

		/// <summary>
		/// Initializes a new instance of the EstimatingDatabaseConnection class.
		/// </summary>
		/// <remarks></remarks>
		public EstimatingDatabaseConnection()
		{
			_state							= ConnectState.Closed;
			_dbq							= String.Empty;
			_naming							= NameMode.External;
			_uid							= String.Empty;
			_pwd							= String.Empty;
			_tg								= null;
			_db								= null;
		}

		/// <summary>
		/// Releases the unmanaged resources used by the EstimatingDatabaseConnection class and optionally releases the managed resources.
		/// </summary>
		/// <remarks></remarks>
		~EstimatingDatabaseConnection()
		{
			Close();
		}

		#region IDataConnection Members

		/// <summary>
		/// Testing the connection is not supported for EstimatingDatabaseConnection.
		/// </summary>
		/// <remarks></remarks>
		public void TestConnection()
		{
		}

		/// <summary>
		/// Security check: rejects databases that are activated or require activation.
		/// </summary>
		/// <remarks></remarks>
		private void SecurityCheck()
		{
			IDataCursor cur			= _db.Tables();
			IDataCursor bos			= null;
			try
			{
				bool success			= cur.FetchFirst();
				while (success)
				{
					bos					= CreateCursor(cur.RecordBuffer["TABLE_NAME"].ToString());

					if (bos is IOHeaderCursor)
					{
						bos.FetchFirst();
						string serial	= GetValue(bos, ((DataRecordBufferBase)bos).FieldSchema, "serial");
						string copyright = GetValue(bos, ((DataRecordBufferBase)bos).FieldSchema, "cpyrght");
						if ((serial.Length > 0) || (copyright.Length > 0))
							throw new DataException("Activated databases or databases that require activation " +
								"are not supported through this interface.");
						bos.Close();
					}

					success	= cur.FetchNext();
				}
			}
			finally
			{
				if (cur != null)
					cur.Close();
				if (bos != null)
					bos.Close();
			}
		}

		/// <summary>
		/// Gets the serial and copyright values.
		/// </summary>
        /// <param name="cursor"></param>
        /// <param name="schema"></param>
		/// <returns></returns>
        /// <remarks></remarks>
		private string GetValue(IDataCursor cursor, IDataFieldSchema schema, string fieldName)
		{
			int start		= schema.GetFieldNumByOrdinal(0);
			int end			= schema.GetFieldNumByOrdinal(0) + schema.FieldCount;
			string sRet		= "";

			for(int i=start;i<end;i++)
			{
				string field	= schema.GetFieldName(i);
				
				if (field.ToUpper() == fieldName.ToUpper())
				{
					sRet		= cursor.RecordBuffer[field].ToString();
					break;
				}
			}

			return sRet;
		}

		/// <summary>
		/// Performs cleanups and setup needed for proper operation.
		/// </summary>
		/// <remarks></remarks>
		private void OpenInitialization()
		{
			// For storing file scan results longer than a single function call.
			FileScanner.UseScannerCache();
			try
			{
				InitFileScanFactory();
				InitTableFileScanFactory();
				InitDctCursorFactory();
				InitIOCursorFactory();
				InitEmbedded();
			}
			finally
			{
				// Release all data instances.
				FileScanner.ClearScannerCache();
			}
		}

		/// <summary>
		/// Initialize the cursor factory for file scans.
		/// </summary>
		/// <remarks></remarks>
		private void InitFileScanFactory()
		{
			FileScanCursorFactory factory	= new FileScanCursorFactory(this);

			// Add scanner for data files.
			FileScanner dataFileScanner		= new FileScanner();
			string databasePath				= PathRegistrar.ResolveUrl(_dbq);
			dataFileScanner.AddSpecification(databasePath, "*.DAT", new object[] { typeof(TsioDataFile), false});
			dataFileScanner.AddSpecification(databasePath, "*.OPT", new object[] { typeof(TsioDataFile), true});
			factory.Add(TableName_FileScan_Data, dataFileScanner);

			_db.AddFactory(factory);
		}

		/// <summary>
		/// Initialize the cursor factory for table file scans.
		/// </summary>
		/// <remarks></remarks>
		private void InitTableFileScanFactory()
		{
			TableFileScanCursorFactory factory = new TableFileScanCursorFactory(this);
			factory.Add	(TableName_TableFileScan_Data, TableName_FileScan_Data, true);
			factory.Add(TableName_DictFileScan_Data, TableName_FileScan_Data, false);
			_db.AddFactory(factory);
		}

		/// <summary>
		/// Initialize the cursor factory for the Dictionary Tables.
		/// </summary>
		/// <remarks></remarks>
		private void InitDctCursorFactory()
		{
			DictionaryCursorFactory factory	= new DictionaryCursorFactory((IDataConnection)this);
			factory.Add("Data", TableName_FileScan_Data, typeof(DictionaryFileManager));
			factory.Add(InternalPrefix + "_Data", TableName_DictFileScan_Data, typeof(DictionaryFileManager));
			_db.AddFactory(factory);
		}

		/// <summary>
		/// Initialize the cursor factory for the DATA (data file) Tables.
		/// </summary>
		/// <remarks></remarks>
		private void InitIOCursorFactory()
		{
			IOCursorFactory factory			= new IOCursorFactory((IDataConnection)this);
			factory.Add(Data_DataTypeSuffix);
			_db.AddFactory(factory);
		}

		/// <summary>
		/// Initialize the cursor factory for the Embedded Tables.
		/// </summary>
		/// <remarks></remarks>
		private void InitEmbedded()
		{
			ConnectionCursorFactory factory = new ConnectionCursorFactory();
			try
			{
				IDataConnection connection		= new Sage.Data.CRE.Transactional.AccountingDataConnection();
				connection.DatabaseQualifier	= System.IO.Path.Combine(
					PathRegistrar.ResolveUrl(_dbq), "PVData\\BOS_DAT\\AttachedFiles"); 
				connection.Open();
				factory.Add("Embed_Bos", connection);
			}
			catch {}
			try
			{
				IDataConnection connection		= new Sage.Data.CRE.Transactional.AccountingDataConnection();
				connection.DatabaseQualifier	= System.IO.Path.Combine(
					PathRegistrar.ResolveUrl(_dbq), "PVData\\PES_DAT\\AttachedFiles"); 
				connection.Open();
				factory.Add("Embed_Pes", connection);
			}
			catch {}

			_db.AddFactory(factory);
		}

		#region Public Interface Members

		public event ConnectionRefreshedEventHandler	ConnectionRefreshed;

		/// <summary>
		/// Gets and sets the Database qualifier. This is the path to the directory holding
		/// the database files.
		/// </summary>
		/// <exception cref="InvalidOperationException">Setting this method while this connection is open.</exception>
		/// <exception cref="ArgumentException">The input path is a null reference or an empty string.</exception>
		/// <remarks>Estimating can use a database name or a path (eg "E:\Db\Estimating")</remarks>
		public string							DatabaseQualifier
		{
			get
			{
				return _dbq;
			}
			set
			{
				Validations.ClosedConnectState(_state);
				_dbq							= value;
			}
		}

		/// <summary>
		/// Gets and sets Naming mode for databases. Default is External.
		/// </summary>
		/// <exception cref="InvalidOperationException">Setting while opened.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Setting this to an unspecified value.</exception>
		/// <remarks>Not applicable to Transactional providers. The file name determines the name mode.</remarks>
		public NameMode							NamingMode
		{
			get
			{
				return _naming;
			}
			set
			{
				Validations.ClosedConnectState(_state);
				_naming							= value;
			}
		}

		/// <summary>
		/// Gets and sets the User ID used when opening connection.
		/// </summary>
		/// <exception cref="InvalidOperationException">This connection is open.</exception>
		/// <remarks>Not applicable to Estimating Transactional.</remarks>
		public string							UserID
		{
			get
			{
				return _uid;
			}
			set
			{
				Validations.ClosedConnectState(_state);
				_uid							= value;
			}
		}

		/// <summary>
		/// Gets and sets the Password used when opening connection.
		/// </summary>
		/// <exception cref="InvalidOperationException">This connection is open.</exception>
		/// <remarks>Not applicable to Estimating Transactional.</remarks>
		public string							Password
		{
			get
			{
				return _pwd;
			}
			set
			{
				Validations.ClosedConnectState(_state);
				_pwd							= value;
			}
		}

		/// <summary>
		/// Gets the current connection state.
		/// </summary>
		/// <remarks></remarks>
		public ConnectState						State
		{
			get
			{
				return _state;
			}
		}

		/// <summary>
		/// Gets the current database schema.
		/// </summary>
		/// <exception cref="InvalidOperationException">This connection is closed.</exception>
		/// <remarks></remarks>
		public IDataSchema						Schema
		{
			get
			{
				Validations.OpenConnectState(_state);
				return _db;
			}
		}

		/// <summary>
		/// Gets the current transaction group. Useful if performing multiple operations simultaneously.
		/// </summary>
		/// <exception cref="InvalidOperationException">This connection is not open.</exception>
		/// <remarks></remarks>
		public int								TransactionGroup
		{
			get
			{
				Validations.OpenConnectState(_state);
				return _tg.Number;
			}
		}

		/// <summary>
		/// Gets the current transaction for the current transaction group.
		/// </summary>
		/// <exception cref="InvalidOperationException">There is no open transaction,</exception>
		/// <remarks></remarks>
		public IDataTransaction					CurrentTransaction
		{
			get
			{
				Validations.OpenConnectState(_state);
				return _txn;
			}
		}

		/// <summary>
		/// Open the connection.
		/// </summary>
		/// <exception cref="InvalidOperationException">This connection was open.</exception>
		/// <exception cref="ArgumentException">DatabaseQualifier is empty or does not exist.</exception>
		/// <remarks></remarks>
		public void								Open()
		{
			Validations.ClosedConnectState(_state);
			bool cleanup					= true;
			try
			{
				_state						= ConnectState.Opened;
				string url					= PathRegistrar.ResolveUrl(_dbq);
				if (!Directory.Exists(url))
					throw new ArgumentException(String.Format(
						"Estimating Database Connection\n" +
						"Directory does not exist:\n  DatabaseQualifier={0}",
						_dbq));
				_tg							= new TransactionGroup();
				_db							= new DatabaseManager("Estimating Database", this);
				OpenInitialization();
				SecurityCheck();
				cleanup						= false;
			}
			finally
			{
				if (cleanup)
				{
					try
					{
						Close();
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Close the connection.
		/// </summary>
		/// <remarks></remarks>
		public void								Close()
		{
			if (_state == ConnectState.Opened)
			{
				if (_tg != null)
					_tg.Close();
				if (_db != null)
					_db.Close();
				_state						= ConnectState.Closed;
			}
		}

		/// <summary>
		/// Creates the requested data file using the specified Dictionary and fileCode. When specifying the path,
		/// you can use keywords defined in the Sage.Configuration.PathRegistrar.
		/// 
		/// If only the name of the file is specified, the file will be relative to the path that is currently stored on
		/// the Connection's DatabaseQualifierProperty.
		/// </summary>
		/// <param name="filename">The full path to the data file.</param>
		/// <param name="dictionaryname">The full path to the source dictionary.</param>
		/// <param name="fileCode">The FILE_CODE coordinated with the file.</param>
		public void								CreateFile(
			string filename, string dictionaryname, int fileCode)
		{
			Validations.OpenConnectState(_state);
			filename						= Sage.Configuration.Paths.ResolveUrl(filename);
			string dataDir					= PathRegistrar.ResolveUrl(_dbq);
			if (filename.IndexOf("\\") == -1)
				filename					= Path.Combine(dataDir, filename);
			dictionaryname					= Paths.EstimatingPaths.DictionariesFolderItem(dictionaryname);

			TsioDataFile data				= new TsioDataFile((IVirtualDataFolder)null);
			try
			{
				data.Create(filename, dictionaryname, 0, 0, this.TransactionGroup, CursorMode.ReadWrite);
			}
			finally
			{
				data.Close();
			}
			ResetConnection();
		}

		/// <summary>
		/// Create a IDataFormat instance.
		/// </summary>
		/// <exception cref="InvalidOperationException">The connection is closed.</exception>
		/// <remarks></remarks>
		public IDataFormat						CreateFormatter()
		{
			Validations.OpenConnectState(_state);
			return null;
		}

		/// <summary>
		/// Create a IDataCursor using the specified name.
		/// </summary>
		/// <exception cref="InvalidOperationException">The connection is closed.</exception>
		/// <remarks></remarks>
		public IDataCursor						CreateCursor(string name)
		{
			return CreateCursor(name, CursorMode.ReadOnly, true);
		}

		/// <summary>
		/// Create a IDataCursor using the specified name, mode, and open_incompatible values.
		/// </summary>
		/// <exception cref="InvalidOperationException">The connection is closed.</exception>
		/// <remarks></remarks>
		public IDataCursor						CreateCursor(
			string name, CursorMode mode, bool open_incompatible)
		{
			Validations.OpenConnectState(_state);
			return _db.CursorFactory(name, mode, open_incompatible);
		}

		/// <summary>
		/// Create an IDataTransaction object.
		/// </summary>
		/// <exception cref="InvalidOperationException">The connection is closed.</exception>
		/// <remarks></remarks>
		public IDataTransaction					BeginTransaction()
		{
			Validations.OpenConnectState(_state);
			if (_txn != null)
				if (_txn.Mode == TransactionMode.Updating)
					_txn.Rollback();
			return _txn						= new TsioTransaction(this);
		}

		/// <summary>
		/// The transactional data provider allows for file locking, transactional updating, and ttl settings.
		/// To enable file locking and permit multiple operations on the same file to run either
		/// simulatenously or one after the other, this option needs to be set. In the case of tax updating,
		/// this is typically done at the beginning of the update and then restored to the previous
		/// value before returning to the calling program.
		/// </summary>
		/// <param name="bKeepDataFilesOpen">Whether or not to keep data files open.</param>
		public void								SetKeepDataFilesOpen(bool bKeepDataFilesOpen)
		{
			Validations.OpenConnectState(_state);
			this._db.SetKeepDataFilesOpen(bKeepDataFilesOpen);
		}
		#endregion // Public Interface Members

		#endregion  // #region IDataConnection Members

		private void ResetConnection()
		{
			this._db.ClearAll();
			OpenInitialization();
			if (this.ConnectionRefreshed != null)
				this.ConnectionRefreshed(this,new EventArgs());
		}

		public void Dispose()
		{
			this.Close();
		}
	}
}
