/*
 * Keeps a DataSet whose schema table maps each table name to a type string, and sends each cursor
 * request to the registered cursor factories by that type. Factories publish their tables through
 * GetTables when they are added and again on Refresh. Plain DataTables added directly are listed
 * with the DATA_TABLE type and get a DataTableCursor when no factory claims them. Breakable
 * cursors are tracked until they raise Closed, so Close can break any still open before closing
 * the factories. The schema table must exist before Refresh runs, which is why both the
 * constructor and ClearAll rebuild it first.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	///  Internal class to manage settings, files, and factory.
	///  Works only within EstimatingDataConnection.
	/// </summary>
	internal class DatabaseManager : IDataSchema
	{
		/// <summary>
		/// Name of the in-memory table that lists every table name with its type; after Refresh it
		/// also lists itself with the DATA_TABLE type.
		/// </summary>
		public const string Schema_Tables = "ZZ_SCHEMA_TABLES";
		public const string Schema_Tables_TableName = "TABLE_NAME";
		public const string Schema_Tables_TableType = "TABLE_TYPE";
		
		/// <summary>
		/// Type string for tables held directly in the DataSet; CursorFactory serves these with a
		/// DataTableCursor when no factory returns a cursor for them.
		/// </summary>
		public const string Schema_Tables_TableType_DataTable = "DATA_TABLE";

		// internal members
		private IDataConnection _con;
		/// <summary>
		/// Searched in registration order by CursorFactory, and the first factory to return a
		/// cursor wins.
		/// </summary>
		private List<ICursorFactory> _factories;
		/// <summary>
		/// Open cursors that can be broken; CursorClose removes an entry when its cursor raises
		/// Closed.
		/// </summary>
		private List<IBreakableCursor> _breakableCursors;
		private DataSet _data;

		/// <summary>
		///  Constructor to build the manager.
		/// </summary>
		/// <param name="con">Unique owning EstimatingDataConnection.</param>
		public DatabaseManager(string name, IDataConnection con)
		{
			_con = con;
			_factories = new List<ICursorFactory>();
			_breakableCursors = new List<IBreakableCursor>();
			_data = new DataSet(name);
            // The schema table has to exist before Refresh, which clears and refills it; at this
            // point it holds only its own row.
            CreateSchemaTables();
			this.Refresh();
		}

		/// <summary>
		///  Close manager.
		/// </summary>
		public void Close ()
		{
            // Iterates over a copy because CursorClose removes entries from this list whenever a
            // tracked cursor raises Closed, which may happen during the loop.
            foreach (IBreakableCursor cursor in _breakableCursors.ToArray())
            {
                cursor.Break();
            }
            // After these fields are cleared the manager cannot be used again, because the lists
            // and the DataSet it works on are gone.
            _breakableCursors = null;
			foreach (ICursorFactory factory in _factories) 
			{
				factory.Close();			
			}
			_factories = null;
            _data = null;
			_con = null;
		}

        private void CreateSchemaTables ()
        {
            DataTable dtschema = new DataTable(Schema_Tables);
            DataColumn tablename = dtschema.Columns.Add (Schema_Tables_TableName, typeof (string));
            dtschema.Columns.Add (Schema_Tables_TableType, typeof (string));
            // The key on TABLE_NAME lets CursorFactory look rows up with Rows.Find and rejects a
            // second row with the same name.
            dtschema.PrimaryKey = new DataColumn[] {tablename};
            _data.Tables.Add (dtschema);
        }

		/// <summary>
		/// Add table to DataSchema DataSet table.
		/// </summary>
		/// <param name="table">DataTable to add.</param>
		private void AddTableToSchema (DataTable table)
		{
			// get schema table
			DataTable dtschema =_data.Tables [Schema_Tables];
			// add table to schema
			try {
				// Constraint checks are suspended until EndLoadData, so a duplicate table name is
				// reported by EndLoadData in the finally block rather than by Rows.Add.
				dtschema.BeginLoadData ();
				DataRow row = dtschema.NewRow ();
				row [0] = table.TableName;
                row[1] = Schema_Tables_TableType_DataTable;
				dtschema.Rows.Add (row);
			} 
			finally {
				dtschema.EndLoadData ();
			}
		}

		/// <summary>
		/// Add info defined by storage type to DataSchema DataSet table.
		/// </summary>
		/// <param name="tableInfo">TableSchemaInfo to add.</param>
		private void AddTableInfoToSchema (TableSchemaInfo[] tableInfo)
		{
			// get schema table
			DataTable dtschema =_data.Tables [Schema_Tables];
			// add table to schema
            try
            {
                dtschema.BeginLoadData();
                // All entries from one factory load under a single BeginLoadData, so a name that
                // repeats within them or matches an existing row fails the whole call at
                // EndLoadData.
                foreach (TableSchemaInfo info in tableInfo)
                {
                    DataRow row = dtschema.NewRow();
                    row[0] = info.TableName;
                    row[1] = info.TableType;
                    dtschema.Rows.Add(row);
                }
            }
			finally 
			{
				dtschema.EndLoadData ();
			}
		}

		/// <summary>
		/// Add DataTable to DataSet.
		/// </summary>
		/// <param name="table">Table to add.</param>
		public void AddTable (DataTable table)
		{
			// The schema row is written first, so a name that is already listed fails the call
			// before the table reaches the DataSet.
			this.AddTableToSchema (table);
			_data.Tables.Add (table);
		}

		/// <summary>
		/// Add cursor factory and its tables to the schema.
		/// </summary>
		/// <param name="factory">Factory to add.</param>
		public void AddFactory (ICursorFactory factory)
		{
			// The factory's tables are listed before it is registered, so a name clash keeps the
			// factory out of the search list.
			this.AddTableInfoToSchema (factory.GetTables ());
			_factories.Add (factory);
		}

		/// <summary>
		/// Find the required factory for the given table and create the requested cursor.
		/// </summary>
		/// <param name="tableName">Name of the table to open.</param>
		/// <param name="mode">Open mode for the table.</param>
		/// <returns>Returns a data cursor of the required format.</returns>
		public IDataCursor CursorFactory (string tableName, CursorMode mode, bool open_incompatible) 
		{
			IDataCursor curs = null;

			// find the table info
			DataTable schemaTable = _data.Tables [Schema_Tables];
			// Lookup goes through the primary key on TABLE_NAME; a name that is not listed is
			// rejected before any factory is asked.
			DataRow schemaRow = schemaTable.Rows.Find (tableName);
			if (schemaRow == null) 
			{
				string msg = string.Format ("The table {0} is not available in this Sage CRE data provider connection.", tableName);
				throw new DataException (msg);
			}
			string type = (string) schemaRow [Schema_Tables_TableType];
			// see if any factory is willing to handle it.
			foreach (ICursorFactory factory in _factories) 
			{
				// A factory returns null for a table it does not handle, which lets the next one
				// try; the type string from the schema row is what it decides by.
				curs = factory.CursorFactory (tableName, type, mode, open_incompatible);
                if (curs != null)
                {
                    break;
                }
			}

			// create a cursor for the DataTable, if required.
			if (curs == null) 
			{
				// Only DATA_TABLE rows fall back to the DataSet; any other type that no factory
				// claimed ends in a DataException.
				switch (type) 
				{
					case Schema_Tables_TableType_DataTable :
						DataTable table = _data.Tables [tableName];
						curs = new DataTableCursor (_con, table);
						break;

					default:
						string msg = string.Format ("Sage CRE Data Provider unable to find handler for table {0} with table type of {1}.", tableName, type);
						throw new DataException (msg);
				}
			}

            // Only breakable cursors are tracked, and their Closed handler removes them again, so
            // Close breaks only those still open.
            IBreakableCursor bcurs = curs as IBreakableCursor;
            if (bcurs != null)
            {
                curs.Closed += new EventHandler(this.CursorClose);
                _breakableCursors.Add(bcurs);
            }

			// return cursor
			return (curs);
		}

		/// <summary>
		/// Find the required factory for the given table and create the requested cursor.
		/// </summary>
		/// <param name="tableName">Name of the table to open.</param>
		/// <param name="mode">Open mode for the table.</param>
		/// <param name="nonStandardFileLocation">User defined path to data file location</param>
		/// <returns>Returns a data cursor of the required format.</returns>
		public IDataCursor CursorFactory (string tableName, CursorMode mode, bool open_incompatible, string nonStandardFileLocation) 
		{
			IDataCursor curs = null;
			// Unlike the other overload, a name missing from the schema is allowed here and gets
			// recorded once a factory opens it.
			bool fileAlreadyExists = false;

			// find the table info
			DataTable schemaTable = _data.Tables [Schema_Tables];
			DataRow schemaRow = schemaTable.Rows.Find (tableName);
			if (schemaRow != null) 
			{
				fileAlreadyExists = true;
			}

			// Tables opened from a location the caller gives are always requested with this type
			// string, whatever type an existing schema row records.
			string nonStandardTableType = "DATA_IO_FILE";

			// see if any factory is willing to handle it.
			foreach (ICursorFactory factory in _factories) 
			{

                // Only IOCursorFactory's can handle the cursor
                IOCursorFactory ioFactory = factory as IOCursorFactory;
                // Other factory kinds are skipped, so only an IOCursorFactory can produce the
                // cursor here.
                if (ioFactory != null)
                    curs = ioFactory.CursorFactory(tableName, nonStandardTableType, mode, open_incompatible, nonStandardFileLocation);
                
                if (curs != null)
                {
                    // Registering the name lets later lookups, including the other CursorFactory
                    // overload, find it; a name that is already listed keeps its original row and
                    // type.
                    if (!fileAlreadyExists)
                    {
                        // Add new table to schema table

                        TableSchemaInfo[] info = new TableSchemaInfo[1];
                        info[0] = new TableSchemaInfo(tableName, nonStandardTableType);

                        this.AddTableInfoToSchema(info);
                    }
                    break;
                }
			}

			// Note: Shouldn't get here. But if we do create a cursor for the DataTable, if required.
			if (curs == null) 
			{
				switch (nonStandardTableType) 
				{
					case Schema_Tables_TableType_DataTable:
					{
						DataTable table = _data.Tables [tableName];
						curs = new DataTableCursor (_con, table);
						break;
					}
					default:
					{
						string error = string.Format ("Sage CRE Data Provider unable to find handler for table {0} with table type of {1}.", tableName, nonStandardTableType);
						throw new DataException (error);
					}
				}
			}

			IBreakableCursor bcurs = curs as IBreakableCursor;
			if (bcurs != null)
			{
				curs.Closed += new EventHandler(this.CursorClose);
                _breakableCursors.Add(bcurs);
			}
			
			// return cursor
			return (curs);
	 	}

		
		
		/// <summary>
		/// Call the XioDataFile.SetKeepDataFilesOpen method for any XioDatafile that is open
		/// </summary>
		/// <param name="bKeepDataFilesOpen">true=>Estimating file stays open when connection is closed</param>
		public void SetKeepDataFilesOpen(bool bKeepDataFilesOpen)
		{
			// Only IO factories receive the setting; factories of other kinds are left unchanged.
			foreach (ICursorFactory factory in _factories) 
			{
				// Only IOCursorFactory's can use this function
				IOCursorFactory ioFactory = factory as IOCursorFactory;
				if (ioFactory != null)
					ioFactory.SetKeepDataFilesOpen(bKeepDataFilesOpen);
			}
		}

		/// <summary>
		/// Connection property.
		/// </summary>
		public IDataConnection Connection 
		{
			get { return _con; }
		}

		/// <summary>
		/// Clears manager of any tables or factories.
		/// </summary>
		public void ClearAll ()
		{
			// Clearing the tables also drops the schema table, so it is recreated before Refresh,
			// which looks it up by name.
			_data.Tables.Clear ();
			foreach (ICursorFactory factory in _factories)
			{
				factory.Close();
			}
			_factories.Clear ();
            this.CreateSchemaTables();
			this.Refresh ();
		}

		/// <summary>
		/// Clears schema table, and re-populates for any tables and factories.
		/// </summary>
		public void Refresh ()
		{
			// Only the rows are cleared and the table itself is kept, so its primary key on
			// TABLE_NAME stays in place.
			_data.Tables [Schema_Tables].Clear ();

			// refresh file list
			foreach (DataTable table in _data.Tables) 
			{
				// This also covers the schema table itself, so it appears in its own listing with
				// the DATA_TABLE type.
				this.AddTableToSchema (table);
			}
			// fresh factory list
			foreach (ICursorFactory factory in _factories) 
			{
				this.AddTableInfoToSchema (factory.GetTables ());
			}
		}

		/// <summary>
		/// Get a cursor of the tables available.
		/// </summary>
		/// <returns>Returns a cursor based on the schema DataTable.</returns>
		public IDataCursor Tables ()
		{
			// Each call builds a new cursor over the schema table; this cursor does not pass
			// through CursorFactory, so Close does not track or break it.
			return new DataTableCursor (_con, _data.Tables [Schema_Tables]);
		}

        public void CursorClose(Object sender, System.EventArgs args)
        {
            lock (_breakableCursors)
            {
                // Removes the closing cursor so that Close does not break it again; the sender
                // must be the cursor that was added in CursorFactory.
                _breakableCursors.Remove((IBreakableCursor)sender);
            }
        }
	}
}
