using System;
using System.Data;
using System.Collections;
using System.Collections.Specialized;

namespace Sage.Data.CRE
{
	/// <summary>
	/// In BAAN, the lock action can be NONE, LOCK or UNLOCK.
	/// </summary>
	public enum LockAction
	{
      /// <summary>
      /// No Lock
      /// </summary>
		None = 0,
      /// <summary>
      /// LockAction lock
      /// </summary>
		Lock = 1,
	 /// <summary>
	 /// LockAction unlock
	 /// </summary>
		Unlock = 2,
		NoAction = None,
		BeginTransaction = Lock, LockOnRead = Lock, ManualLock = Lock,
		UnlockRecords = Unlock,
		NoLock = 3, HqTransRead = NoLock
	}

	/// <summary>
    /// Query type for ExecuteNonQuery
	/// </summary>
	public enum QueryType
	{
		INSERT = 0,

		UPDATE = 1,

		DELETE = 2,

		Insert = INSERT, Update = UPDATE, Delete = DELETE
	}

    /// <summary>
    /// Options controlling settings while in use for the data bridge at the OpenConnection
    /// </summary>
    [Flags]
    public enum OpenOptions
    {
        /// <summary>
        /// Sets all flags to default positions
        /// </summary>
        NoOptions = 0,
        /// <summary>
        /// Sets control FILE record rls On value to true
        /// </summary>
        RlsOn = 1,

        /// <summary>
        /// Opens the connection and sets it control file into Open Compatible mode.
        /// Open compatible mode is a mode in which, the control file is completely ignored.
        /// In all other modes the Control FILE record is checked for rls authentication.
        /// </summary>
        /// <remarks>
        ///  If OpenCompatible is not set then a connection is denied when its value is EXCLUSIVE and already exists and it will block if its value is GROUP and already exists..
        /// </remarks>
        OpenCompatible = 2,

        /// <summary>
        ///  If CanWrite is set the connection has write permissions.  If its not set then
        ///  BAAN creates a connection with no write permissions.  Currently not used by CE if using a valid license.
        /// </summary>
        CanWrite = 4,


	    /// <summary>
	    /// Disables cache coherency manager. In WF its good to disable ccMgr if our BOV/BOE executes in connection blocking mode.
	    /// Currently used in OAData project since we know our BOV works in connection blocking.
	    /// </summary>
	    /// <remarks>
	    /// Make sure that TransactionAhead = true and FlushCacheOnTransactionEnd = true in BOVCursor.prg
	    /// when using this option
	    /// </remarks>
	    DisableCacheCoherencyManager = 8,

        /// <summary>
        /// Dont update the control file if the version in the control file is not compatible with CE Bridge version.
        /// Decision not to update the control file has to be taken by the user. (Note: Its not set by default by CE Bridge)
        /// </summary>
        DisableControlFileUpgrade = 16,

        None = NoOptions, Public = NoOptions,
        RLSOn = RlsOn, RecordLevelSecurity = RlsOn,
        CheckCompatibility = OpenCompatible,
        CanWriteOn = CanWrite, AllowWrite = CanWrite,
        DisableCacheCoherencyServices = DisableCacheCoherencyManager, DisableCursorCaching = DisableCacheCoherencyManager
    }

   /// <summary>
   /// Delegate for the a datasource Objects ConnectionRefreshedEventHandler
   /// </summary>
   /// <param name="sender">The original sender.</param>
   /// <param name="e">The event</param>
   public delegate void ConnectionRefreshedEventHandler(object sender, System.EventArgs e);

   /// <summary>
   /// This event has arguemnts of which table name was used by (sender.) and signals that the data
   /// in that table has changed 
   /// </summary>
   /// <param name="sender">The original sender.</param>
   /// <param name="tableName">The tablename used by the event.</param>
   public delegate void TableChangedHandler(object sender, string tableName);

	/// <summary>
	/// The IDataBridge is the root interface for all legacy file access in the Data Bridge.  This
	/// interface communicates directly to the legacy data base and provides methods for finding record
	/// types, executing scans, adding deleting records, etc.
	/// 
	/// To use this interface, first instantiate it via data bridge hook provided in the BootStrapper
	/// - Sage.Data.CRE.DataBridgeCOMBootStrapper.GetDataBridge.
	/// Then call the OpenConnection method
	/// Next call ExecuteScan() or ExecuteNonQuery() methods
	/// Then call the CloseConnection();
	/// </summary>
	public interface IDataBridge
	{
      /// <summary>
      /// Opens a BAAN connection.
      /// </summary>
      /// <param name="datafolder">The TS Data Folder (Path to the files).  Must include
      /// the trailing slash "\"</param>
      /// <param name="connectiontype">Connection type. Can be PRIVATE, EXCLUSIVE or GROUP</param>
      /// <param name="username">Username to login to the connection with.</param>
      /// <param name="password">Password to login to the connection with.</param>
      /// <param name="options">Bitmap of options for the open statement</param>
      void OpenConnection(string datafolder,
         string connectiontype,
         string username,
         string password,
         OpenOptions options);

		/// <summary>
		/// This method does not return a value.  It closes the current connection whether it is system, transaction,
		/// or data source.   If a transaction is pending, it will be rolled back.
		/// </summary>
		void CloseConnection();

      /// <summary>
      /// Returns a system layer bridge object.
      /// </summary>
      /// <returns>System layer bridge object.</returns>
      IDataBridge GetSystemConnection();


	    /// <summary>
	    /// Retrieves the current data folder
	    /// </summary>
	    string DataFolder { get; }

		/// <summary>
		/// Tells you if a file is available
		/// </summary>
		/// <param name="tableName">Name of file to search for. Some param options are Title, Abbr or Filename</param>
		/// <returns>Boolean. True if file is available.</returns>
		bool ValidTableName(string tableName);

      /// <summary>
      /// This method returns a DataTable containing the current record number, number of locked records,
      /// total number of records, total number of records including deleted records, and an estimated physical
      /// file size for the specified table.
      /// </summary>
      /// <param name="tableName">String containing the requested table</param>
      /// <returns>dataTable of record count metadata of the table specified</returns>
		DataTable GetRecordCount(string tableName);

	    /// <summary>
	    /// Retrieves the requested field's entry in the TSFLDBEG.DAT file
        /// NOTE: This does not apply to STING 2012 Or higher
	    /// </summary>
	    /// <param name="table">table to populate with column meta data</param>
	    void GetFieldDefSchema(DataTable table);

      /// <summary>
      /// Fetches the names of the tables.
      /// </summary>
      /// <returns>Collection of the tables.</returns>
		string[] GetTableNames();

      /// <summary>
      /// Fetches a field object.
      /// </summary>
      /// <param name="tableName">Table name.</param>
      /// <param name="fieldName">Field name.</param>
      /// <returns>Field object.</returns>
		ITSFieldInfo GetFieldObject(string tableName, string fieldName);

      /// <summary>
      /// Gets a collection of fields for a specified table.
      /// </summary>
      /// <param name="tablename">Table name.</param>
      /// <returns>Collection of fields.</returns>
		ArrayList GetFields(string tablename);

		/// <summary>
		/// This method will gather all the dat files that are found within the path specified
		/// and their recordtype.  It searches the path looking for idx!*.dat for
		/// record types. Afterwards, it returns a string array full of
		/// file names (Filename).
		/// </summary>
		/// <param name="path">Literal path to the files</param>
		/// <param name="recordType">Abbr of the table</param>
		/// <returns>Returns the filename of a DAT file in the specified path</returns>
		string GetTableName(string path, string recordType);

		/// <summary>
		/// Runs a full scan of a table.
		/// </summary>
		/// <param name="tablename">Table name.</param>
		/// <param name="filters">Filter clauses.</param>
		/// <param name="parameterHash">Parameter values.</param>
		/// <param name="tableAliases">Table aliases.</param>
		/// <param name="selectFields">Fields to select.</param>
		/// <param name="fieldAliases">Field aliases.</param>
		/// <param name="action">Lock or unlock record.</param>
		/// <param name="SortClause">The sortclaue for this command</param>
		/// <returns>DataTable with results of query.</returns>
		DataTable ExecuteScan(string tablename, string filters, Hashtable parameterHash, Hashtable tableAliases, StringCollection selectFields, Hashtable fieldAliases, LockAction action, string SortClause);

      /// <summary>
      /// Runs a full scan of a table.
      /// </summary>
      /// <param name="tablename">Table name.</param>
      /// <param name="filters">Filter clauses.</param>
      /// <param name="parameterHash">Parameter values.</param>
      /// <param name="tableAliases">Table aliases.</param>
      /// <param name="selectFields">Fields to select.</param>
      /// <param name="fieldAliases">Field aliases.</param>
      /// <param name="action">Lock or unlock record.</param>
      /// <returns>DataTable with results of query.</returns>
		DataTable ExecuteScan(string tablename, string filters, Hashtable parameterHash, Hashtable tableAliases, StringCollection selectFields, Hashtable fieldAliases, LockAction action);

      /// <summary>
      /// Performs specified action on records that match data.
      /// </summary>
      /// <param name="tablename">Table name.</param>
      /// <param name="filters">Filter clauses.</param>
      /// <param name="parameterHash">Parameter values.</param>
      /// <param name="fields">Fields to insert, update or delete.</param>
      /// <param name="queryType">Type of action to perform.</param>
      /// <param name="recordsAffected">Number of records affected.</param>
		void ExecuteNonQuery(string tablename, string filters, Hashtable parameterHash, Hashtable fields, QueryType queryType, out int recordsAffected);

		/// <summary>
		/// Performs specified action on records that match data. This is an Overload for the
		/// delete or any other command that needs a datatable to store its result.
		/// </summary>
		/// <param name="tablename">Table name.</param>
		/// <param name="filters">Filter clauses.</param>
		/// <param name="parameterHash">Parameter values.</param>
		/// <param name="fields">Fields to insert, update or delete.</param>
		/// <param name="queryType">Type of action to perform.</param>
		/// <param name="selectBackColumns">Table that receives the selected back columns.</param>
		/// <param name="recordsAffected">Number of records affected.</param>
		void ExecuteNonQuery(string tablename, string filters, Hashtable parameterHash, Hashtable fields, QueryType queryType, DataTable selectBackColumns, out int recordsAffected);

      /// <summary>
      /// Creates a new file.
      /// </summary>
      /// <param name="filename">File name.</param>
      /// <param name="dictionaryname">Dictionary name.</param>
      /// <param name="fileCode">File code.</param>
		void CreateFile(string filename, string dictionaryname, int fileCode);

      /// <summary>
      /// Gets a transaction object reference from the current connection. Useful for use by the BE.
      /// </summary>
      /// <returns>Transaction object.</returns>
      ITSTransaction GetTransaction();
	}
}
