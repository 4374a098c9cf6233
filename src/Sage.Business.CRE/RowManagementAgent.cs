/*
 * On activation, finds a DataTable in the working set and copies per-column default values into it
 * from a stored procedure keyed by SourceTableName. It then enforces the ManageRowDeletion policy
 * on row deletions. If a DataTableEventController is present in the working set, the agent
 * subscribes through it and rejected deletions are only marked with RowError. Otherwise it
 * subscribes to the table's own RowDeleting and RowChanging events and throws RowColumnException
 * to reject them.
 */
namespace Sage.Business.CRE
{
    using Sage.Data.CRE;
    using System;
    using System.Data;
    using Sage.Data.AOF;
    using Sage.AOF;
    using System.ComponentModel;

    [Description( "Manages the deletion of rows based on the specified criteria." )]
    [Category( "Business" )]
    public class RowManagementAgent : Agent
    {

        /// <summary>
        /// These strings are working-set keys or names, not the objects themselves. They are
        /// resolved in OnActivate and in the event handlers.
        /// </summary>
        private string _wsDataSet = "DataSetName";
        private string _wsTable = "Table";
        private string _wsSourceTable = "SourceTable";
        /// <summary>
        /// Defaults to AllowAll, so nothing is blocked until the property is changed.
        /// </summary>
        private RowDeletionManagement _deletionManagement = RowDeletionManagement.AllowAll;
        private string _dataTableEventControllerName = "DataTableEventController";
        private string _wsExceptionErrorString = "DeletionErrorString";
        private const string DEFAULT_CANNOT_DELETE_MESSAGE = "This record has been previously saved.  If you would like to delete it, please do so from within the application.";

        /// <summary>
        /// Set only in OnActivate: true when handlers are attached directly to the table, false
        /// when a controller is used.
        /// </summary>
        private bool _throwException;

        public enum RowDeletionManagement
        {
            [Description( "No rows may be deleted" )]
            AllowNone,
            [Description( "All rows may be deleted" )]
            AllowAll,
            [Description( "Only new rows may be deleted" )]
            AllowNew
        }


        protected override void OnActivate()
        {
            DataTable table = null;

            // A DataSet entry takes precedence. TableName is then the table's name inside that
            // DataSet; otherwise it is a working-set key for the table itself.
            if( workingSet.Contains( this.DataSet ) )
            {
                DataSet dataSet = ( DataSet )workingSet.GetValue( this.DataSet );
                table = dataSet.Tables[TableName];
            }
            else if( workingSet.Contains( this.TableName ) )
            {
                table = ( DataTable )workingSet.GetValue( this.TableName );
            }

            if( table == null )
            {
                // This also covers a DataSet that exists but has no table of that name, because
                // the DataTableCollection string indexer returns null for a missing name.
                throw new DataException( "Table Not Found" );
            }

            IConnectionInfo connectionInfo = DataConnection;

            DataAccessor dataAccessor = new DataAccessor( connectionInfo );

            // Temporarily placed in the working set so the command's @TableName placeholder can be
            // bound from it, then removed again.
            workingSet.AddValue( "@TableName", this.SourceTableName );
            DataTable defaultingValues = dataAccessor.GetDataTable( DataAccessor.RawCommandsGroup,
                                                      "Call sp_getDefaultValues [!string:@TableName]",
                                                      workingSet );
            workingSet.RemoveValue( "@TableName" );

            // The result must be exactly one row of defaults; zero or several rows throw.
            if( defaultingValues.Rows.Count != 1 )
            {
                throw new DataException( "Wrong number of rows returned from default record values query" );
            }

            DataRow row = defaultingValues.Rows[0];

            
            // Only columns present in both tables get a default; other columns are left untouched.
            foreach ( DataColumn column in defaultingValues.Columns )
            {
                if( table.Columns.Contains( column.ColumnName ) )
                {
                    table.Columns[column.ColumnName].DefaultValue = row[column];
                }
            }



            // Controller path: only the changing handler is registered, and violations set
            // RowError without throwing.
            if (workingSet.Contains(_dataTableEventControllerName))
            {
                this._throwException = false;
                DataTableEventController controller = (DataTableEventController)
                    workingSet.GetValue(_dataTableEventControllerName);
                controller.RowChangingHandler().RowChangingOrChanged += new DataRowChangeEventHandler(table_RowChanging);

            }
            else
            {
                this._throwException = true;
                table.RowDeleting += new DataRowChangeEventHandler(table_RowDeleting);
                table.RowChanging += new DataRowChangeEventHandler(table_RowChanging);                
            }
        }

        /// <summary>
        /// Read at each delete event, so changing it after activation affects later deletions.
        /// </summary>
        [Description( "Tells the agent how to deal with row deletion requests on this dataTable" )]
        [Category( "Agent Properties" )]
        public RowDeletionManagement ManageRowDeletion
        {
            get
            {
                return _deletionManagement;
            }
            set
            {
                _deletionManagement = value;    
            }
        }

        [Category( "Agent Properties" )]
        [Description( "The workingset name of the data table event contoller object"  )]
        public string DataTableEventController
        {
            get { return this._dataTableEventControllerName; }
            set { this._dataTableEventControllerName = value; }
        }


        [Description( "The working set name dataset that contains the table that to watch" )]
        [Category( "Agent Properties" )]
        public string DataSet
        {
            get { return this._wsDataSet; }
            set { this._wsDataSet = value; }
        }

        [Category( "Agent Properties" )]
        [Description( "The table whose values need to be defaulted" )]
        public string TableName
        {
            get { return this._wsTable; }
            set { this._wsTable = value; }
        }

        /// <summary>
        /// Name passed to the default-values procedure; it may differ from TableName.
        /// </summary>
        [Description( "The table whose values need to be defaulted" )]
        [Category( "Agent Properties" )]
        public string SourceTableName
        {
            get { return this._wsSourceTable; }
            set { this._wsSourceTable = value; }
        }

        [Category( "Agent Properties" )]
        [Description( "The working set error string for the row deletion exception" )]
        public string DeletionExceptionString
        {
            get { return this._wsExceptionErrorString; }
            set { this._wsExceptionErrorString = value; }
        }

        /// <summary>
        /// Ignores every action other than Delete. Under AllowNew a row in the Added state may be
        /// deleted, while an Unchanged or Modified row is refused. AllowNone refuses every row.
        /// </summary>
        private void table_RowChanging( object sender, DataRowChangeEventArgs e )
        {
            if (e.Action == DataRowAction.Delete)
            {
                switch (_deletionManagement)
                {
                    case RowDeletionManagement.AllowAll:
                        break;
                    case RowDeletionManagement.AllowNew:
                        if (e.Row.RowState != DataRowState.Added)
                        {
                            e.Row.RowError = DEFAULT_CANNOT_DELETE_MESSAGE;
                            // DeletionExceptionString is a working-set key; when present, its
                            // value replaces the built-in message.
                            if (workingSet.Contains(DeletionExceptionString))
                            {
                                e.Row.RowError = workingSet.GetValue(DeletionExceptionString).ToString();
                            }
                            // Throwing from the handler makes the delete call fail with this
                            // exception.
                            if (_throwException)
                            {
                                throw new RowColumnException(e.Row, e.Action);
                            }
                        }
                        break;
                    case RowDeletionManagement.AllowNone:
                        e.Row.RowError = "Rows in this table may not be deleted at this time.";
                        if (workingSet.Contains(DeletionExceptionString))
                        {
                            e.Row.RowError = workingSet.GetValue(DeletionExceptionString).ToString();
                        }
                        if (_throwException)
                        {
                            throw new RowColumnException(e.Row, e.Action);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Applies the same rules as table_RowChanging. It is registered only on the direct table
        /// path, and the two copies must be kept in step.
        /// </summary>
        private void table_RowDeleting( object sender, DataRowChangeEventArgs e )
        {
            if ( e.Action == DataRowAction.Delete )
            {

                switch( _deletionManagement )
                {
                    case RowDeletionManagement.AllowAll:
                        break;
                    case RowDeletionManagement.AllowNew:
                        if( e.Row.RowState != DataRowState.Added )
                        {
                            e.Row.RowError = DEFAULT_CANNOT_DELETE_MESSAGE;
                            if (workingSet.Contains(DeletionExceptionString))
                            {
                                e.Row.RowError = workingSet.GetValue(DeletionExceptionString).ToString();
                            }
                            if (_throwException)
                            {
                                throw new RowColumnException( e.Row, e.Action );
                            }
                        }
                        break;
                    case RowDeletionManagement.AllowNone:
                        e.Row.RowError = "Rows in this table may not be deleted at this time.";
                        if (workingSet.Contains(DeletionExceptionString))
                        {
                            e.Row.RowError = workingSet.GetValue(DeletionExceptionString).ToString();
                        }
                        if (_throwException)
                        {
                            throw new RowColumnException( e.Row, e.Action );
                        }
                        break;
                }
            }
        }

        protected IConnectionInfo DataConnection
        {
            get
            {
                // Uses the accounting connection and falls back to the system connection when that
                // is null.
                IConnectionInfo connectionInfo = CurrentConnectionInfo.GetAccountingInfo( );
                if( connectionInfo == null )
                {
                    connectionInfo = CurrentConnectionInfo.GetSystemInfo( );
                }
                return connectionInfo;
            }
        }
    }
}
