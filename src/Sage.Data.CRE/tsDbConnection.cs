namespace Sage.Data.CRE {

	using System;
	using System.Data;
	using System.IO;
	using System.ComponentModel;
    using Sage.Data.CRE.Transactional;

	/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="T:IDbConnection"]/*' />
	[ToolboxItem(false)]
	public class tsDbConnection : Component, System.Data.IDbConnection{
		#region Members

		private string _connectionString;
		private string _provider;
		private string _userid;
		private string _password;
		private IDataBridge _dataBridge;
		private string _dbName;
		private ConnectionState _connectionState;
		private bool _do_compatibility_check;
        private bool _write_capability;
        private bool _disable_cache_coherency_manager;
        private bool _disable_control_file_upgrade;
        private bool _rlsOn = true;

		// delegate member array of functions to call when
		// TableChanged event is called
		private TableChangedHandler _delegateTableChanged;
		private ConnectionRefreshedEventHandler _delegateConnectionRefreshed;

		private System.ComponentModel.Container components;

		#endregion

		#region Constructors

		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="M:IDbConnection.#ctor(Sage.Data.CRE.IDbConnection)"]/*' />
		public tsDbConnection(System.ComponentModel.IContainer container) {
			container.Add(this);
			InitializeComponent();
		}

		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="M:IDbConnection.#ctor"]/*' />
		public tsDbConnection() {
			InitializeComponent();
		}
        #endregion

        #region Public Properties
		
		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="P:IDbConnection.DataBridge"]/*' />
		public IDataBridge DataBridge {
			get { return _dataBridge; }
		}

		/** @tdoc
		 * @name Sage::Data::CRE::tsDbConnection::get_Transactional
		 * @scriptalias Sage.Data.CRE.tsDbConnection.Transactional
		 * @return Sage::Data::CRE::Transactional::IDataConnection
		 * @desc Gets the IDataConnection used for transactional support.
		 */
		public IDataConnection Transactional {
			get {
				return (_dataBridge as ITransactional)?.Transactional;
			}
		}
		#endregion

		/// <summary>
		///   Starts the connection's table caching support.
		/// </summary>
		/// <remarks>
		///   <note type="note">
		///     Cursor caching is supported throught the IDataBridgeCacheManagement interface.
		///     To learn more about caching support, see  <see href="T_Sage_Data_CRE_IDataBridgeCacheManagement.html" > IDataBridgeCacheManagement </see>
		///     and  <see href="T_Sage_Data_CRE_IDbCommand.html"> Sage.Data.CRE.IDbCommand </see>.
		///   </note>
		/// </remarks>
        public void StartTableCaching() {
            IDataBridgeCacheManagement cacheconnection =
                 this._dataBridge as IDataBridgeCacheManagement;
            if (cacheconnection != null) {
                cacheconnection.StartCursorCaching();
            }
        }
		/// <summary>
		///   Stops the connection's table caching support.
		/// </summary>
		/// <remarks>
		///   <note type="note">
		///     Cursor caching is supported throught the IDataBridgeCacheManagement interface.
		///     To learn more about caching support, see  <see href="T_Sage_Data_CRE_IDataBridgeCacheManagement.html" > IDataBridgeCacheManagement </see>
		///     and  <see href="T_Sage_Data_CRE_IDbCommand.html"> Sage.Data.CRE.IDbCommand </see> .
		///   </note>
		/// </remarks>
        public void StopTableCaching() {
            IDataBridgeCacheManagement cacheconnection =
                 this._dataBridge as IDataBridgeCacheManagement;
            if (cacheconnection != null) {
                cacheconnection.StopCursorCaching();
            }
        }

        #region Helpers

		private void InitializeComponent() {
			this.components	= new System.ComponentModel.Container();
		}

        /// <summary>
        /// Helper method that parses the semicolon delimited
        /// connection string into parameter values. Recognizes:
        /// _disable_control_file_upgrade - Disable control file upgrade on open
        /// _disable_cache_coherency_manager - Disables cache coherency on this connection.
        /// DBQ - Path to the data directory
        /// PROVIDER - Provider name
        /// UID - user ID
        /// PWD - Password
        /// RLS - Record level security
        /// DEVID - Write capability key
        /// do_compatibility_check - Check version compatibility on open
        /// </summary>
        private void ParseConnectionString() {
            Close();

            _dbName = null;
            _password = null;
            _provider = null;
            _userid = null;
            _rlsOn = true;
            _do_compatibility_check = false;
            _disable_cache_coherency_manager = false;
            _disable_control_file_upgrade = false;

            string parseString = _connectionString;

            string[] sets = parseString.Split(';');
            foreach (string set in sets) {
                string[] items = set.Split(new char[] { '=' }, 2);
                string name = items[0].Trim().ToLower();
                string val = String.Empty;

                if (items.Length > 1) {
                    val = items[1];
                }

                switch (name) {
                case "_disable_control_file_upgrade":
                    _disable_control_file_upgrade = Convert.ToBoolean(val);
                    break;
                case "dbq":
                    _dbName = ConnectionStringPathEscapeTool.DescapePath(val);
                    break;
                case "provider":
                    _provider = val;
                    break;
                case "uid":
                    _userid = val;
                    break;
                case "pwd":
                    _password = val;
                    break;
                case "_disable_cache_coherency_manager":
                    _disable_cache_coherency_manager = (bool)Convert.ChangeType(val, typeof (bool));
                    break;
                case "rls":
                    _rlsOn = (bool)Convert.ChangeType(val, typeof (bool));
                    break;
                case "do_compatibility_check":
                    _do_compatibility_check = (bool)Convert.ChangeType(val, typeof (bool));
                    break;
                case "devid":
                    _write_capability = CheckKey(val);
                    break;
                default:
                    break;
                }
            }
        }

        /// <summary>
        /// Simple checksum function to make sure we're getting
        /// a valid key.
        /// </summary>
        /// <param name="key">the key to check</param>
        /// <returns>true if the key is valid, false otherwise</returns>
        internal bool CheckKey(string key) {
            if (key == null || key.Length < 37) {
                return false;
            }

            string stamp = key.Substring(24, 6);
            string pathway = key.Substring(30, 7);
            string wins_10 = key.Substring(20, 4);
            string wins_20 = key.Substring(15, 4);
            string wins_30 = key.Substring(10, 4);

            if (key.Substring(0, 9) == "{59dd626a".ToUpper() &&
                (Convert.ToInt32(stamp) * -1) == 80792 &&
                Convert.ToInt32(pathway, 16) == 207323913 &&
                Convert.ToInt32(wins_10, 16) == 35143 &&
                Convert.ToInt32(wins_20, 16) == 20444 &&
                Convert.ToInt32(wins_30, 16) == 51715) {
                return true;
            }
            return false;
        }

        #endregion

        #region IDbConnection Members

        /** @tdoc
		 * @name Sage::Data::CRE::IDbConnection::BeginTransaction
		 * @scriptalias Sage.Data.CRE.IDbConnection.BeginTransaction
		 * @return Sage::Data::CRE::tsDbTransaction
		 * @desc See Sage::Data::CRE::IDbConnection::BeginTransaction
		 */
		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="M:IDbConnection.BeginTransaction"]/*' />
		public tsDbTransaction BeginTransaction() {
			return(tsDbTransaction)((IDbConnection)this).BeginTransaction();
		}

        /** @tdoc
		 * @name Sage::Data::CRE::IDbConnection::CreateCommand
		 * @scriptalias Sage.Data.CRE.IDbConnection.CreateCommand
		 * @return Sage::Data::CRE::tsDbCommand
		 * @desc See
		 * <a href="T_Sage_Data_CRE_IDbConnection.html#Sage_Data_CRE_IDbConnection_Sage_Data_CRE_IDbConnection_Sage_Data_CRE_IDbConnection_CreateCommand">Sage.Data.CRE.IDbConnection.CreateCommand</a>
		 */
		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="M:IDbConnection.CreateCommand"]/*' />
		public tsDbCommand CreateCommand() {
			return(tsDbCommand)((IDbConnection)this).CreateCommand();
		}

		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="M:IDbConnection.ChangeDatabase(System.String)"]/*' />
		public void ChangeDatabase(string databaseName) {
			Close();
			_dbName = databaseName;
			Open();
		}

		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="M:IDbConnection.BeginTransaction(System.Data.IsolationLevel)"]/*' />
		public IDbTransaction BeginTransaction(IsolationLevel il) {
			tsDbTransaction dbt = new tsDbTransaction();
			switch (il) {
				case IsolationLevel.Unspecified:
					dbt.BeginTransaction(this, IsolationLevel.ReadCommitted);
					break;
				case IsolationLevel.ReadCommitted:
				case IsolationLevel.RepeatableRead:
					dbt.BeginTransaction(this, il);
					break;
				case IsolationLevel.Chaos:
				case IsolationLevel.ReadUncommitted:
				case IsolationLevel.Serializable:
				case IsolationLevel.Snapshot:
					throw new ArgumentException(ProviderResources.UnsupportedIsolationLevel);
			}
			return dbt;
		}

		IDbTransaction IDbConnection.BeginTransaction() {
			return BeginTransaction(IsolationLevel.ReadCommitted);
		}

		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="P:IDbConnection.State"]/*' />
		public ConnectionState State {
			get { return _connectionState; }
		}

		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="P:IDbConnection.ConnectionString"]/*' />
		public string ConnectionString {
			get { return _connectionString; }
			set {
				_connectionString = value;
				ParseConnectionString();
			}
		}

		IDbCommand IDbConnection.CreateCommand() {
			tsDbCommand command = new tsDbCommand();
			command.Initialize(this);
			return command;
		}

		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="M:IDbConnection.Open"]/*' />
        public void Open() {
            if (State != ConnectionState.Open) {
                if (_provider == null || _provider == String.Empty) {
                    throw new tsDbConnectionException("Provider must be set for data connection.");
                }

                _dataBridge = new DataBridge();

                OpenOptions opts = 0;

                if (_rlsOn) {
                    opts |= OpenOptions.RecordLevelSecurity;
                }
                if (_do_compatibility_check) {
                    opts |= OpenOptions.CheckCompatibility;
                }
                if (_write_capability) {
                    opts |= OpenOptions.AllowWrite;
                }
                if (_disable_cache_coherency_manager) {
                    opts |= OpenOptions.DisableCursorCaching;
                }
                if (_disable_control_file_upgrade) {
                    opts |= OpenOptions.DisableControlFileUpgrade;
                }

                _dataBridge.OpenConnection(_dbName, _provider,
                                          _userid, _password, opts);

                _connectionState = ConnectionState.Open;

                ((IDataBridgeCacheManagement)_dataBridge).ConnectionRefreshed +=
                    new ConnectionRefreshedEventHandler(
                     DataBridge_ConnectionRefreshed);

                ((IDataBridgeCacheManagement)_dataBridge).TableChanged +=
                    new TableChangedHandler(DataBridge_TableChanged);
            }
        }

        /// <summary>
        /// Tests the Connection's validity without actually Opening the Connection.
        /// </summary>
        public void TestConnection()
        {
            DataBridge dataBridge = new DataBridge();

            OpenOptions opts = 0;

            if (_rlsOn)
            {
                opts |= OpenOptions.RecordLevelSecurity;
            }
            if (_do_compatibility_check)
            {
                opts |= OpenOptions.CheckCompatibility;
            }
            if (_write_capability)
            {
                opts |= OpenOptions.AllowWrite;
            }
            if (_disable_cache_coherency_manager)
            {
                opts |= OpenOptions.DisableCursorCaching;
            }
            if (_disable_control_file_upgrade)
            {
                opts |= OpenOptions.DisableControlFileUpgrade;
            }

            dataBridge.TestConnection(_dbName, _provider, _userid, _password, opts);
        }

        /// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="M:IDbConnection.Close"]/*' />
        public void Close()
		{
			try
			{	
				if (_dataBridge != null) {
					((IDataBridgeCacheManagement)_dataBridge).ConnectionRefreshed -= new ConnectionRefreshedEventHandler(DataBridge_ConnectionRefreshed);
					((IDataBridgeCacheManagement)_dataBridge).TableChanged -= new TableChangedHandler(DataBridge_TableChanged);
					_dataBridge.CloseConnection();
				}
			}
			finally
			{
				_connectionState = ConnectionState.Closed;
			}
		}

		#endregion

		#region IDbConnection Properties

		/** @tdoc
		 * @name Sage::Data::CRE::IDbConnection::get_Database
		 * @scriptalias Sage.Data.CRE.IDbConnection.GetDatabase
		 * @return System.String
		 * @desc Gets the name of the directory that houses the database.
		 */
		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="P:IDbConnection.Database"]/*' />
		public string Database {
			get { return _dbName; }
		}

		/// <summary>
		/// This property is currently unused. This is just for
		/// complete interface compliance.
		/// </summary>
		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="P:IDbConnection.ConnectionTimeout"]/*' />
		public int ConnectionTimeout {
			get { return 0; }
		}

		#endregion

		#region IDisposable's Dispose

		protected override void Dispose( bool disposing ){
			Close();
			base.Dispose( disposing );
		}

		#endregion

		#region Members

		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="E:IDbConnection.DataConnectionRefreshed"]/*' />
		public event ConnectionRefreshedEventHandler ConnectionRefreshed
		{
			add{
				if (_delegateConnectionRefreshed == null) {
					_delegateConnectionRefreshed = value;
				} else {
					System.Collections.ArrayList list = new System.Collections.ArrayList(_delegateConnectionRefreshed.GetInvocationList());
					if (!list.Contains(value)) {
						_delegateConnectionRefreshed += value;
					}
				}
			}
			remove{
				if (_delegateConnectionRefreshed != null) {
					_delegateConnectionRefreshed -= value;
				}
			}
		}

		private void DataBridge_ConnectionRefreshed(object sender, EventArgs e)	{
			if (_delegateConnectionRefreshed != null) {
				_delegateConnectionRefreshed(this, new EventArgs());
			}
		}

		/// <include file='doc/Sage/Data/CRE/IDbConnection/doc.xml' path='doc/member[@name="E:IDbConnection.TableChanged"]/*' />
		public event TableChangedHandler TableChanged {
			add {
				if (_delegateTableChanged == null) {
					_delegateTableChanged = value;
				} else {
					// first check for duplicates
					System.Collections.ArrayList list =
						new System.Collections.ArrayList(
						_delegateTableChanged.GetInvocationList());
					// if no duplicate, add it
					if (!list.Contains(value)) 
						_delegateTableChanged += value;
				}
			}
			remove {
				if (_delegateTableChanged != null)
					_delegateTableChanged -= value;
			}

		}

		private void DataBridge_TableChanged(
			object sender, string tableName){
			if (_delegateTableChanged != null)
				_delegateTableChanged(this, tableName);
		}

		#endregion

	}
}
