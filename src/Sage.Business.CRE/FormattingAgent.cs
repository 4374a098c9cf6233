using System;
using System.Data;
using Sage.Data.CRE;
using Sage.Diagnostics;
using Sage.Data.MetaData;
using System.ComponentModel;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Data.AOF;

namespace Sage.Business.CRE
{
	/// <summary>
	/// Listens for column changing events in the specified data table and formats/validates the change.
	/// </summary>	
	/// <remarks>
	/// Attach this to a data table AOF event in order to listen for 
	/// column changing events in real-time while the user is entering/editing data.
	/// </remarks>
	[Category("Business"), Description("Listens for column changing events in the specified data table and formats/validates the change.")]	
	public class FormattingAgent : Agent
	{        
        private Sage.Business.CRE.FormattingService _formattingService;
        private bool _dataAreFormatted;
        private DataColumnChangeEventArgs _formattingInformation;

        /// <summary>
        /// This agent performs the following:
        /// 1)  Wires up the Column's changing event    
        /// </summary>
        /// <remarks>
        /// Creates the FormattingService.
        /// </remarks>
        protected override void OnActivate()
        {
            this._formattingService = new Sage.Business.CRE.FormattingService();
            
            DataTable table = null;
            if (this._dataSetWorkingSetName == null || this._dataSetWorkingSetName.Length == 0)
            {
                table = (DataTable)base.workingSet.GetValue(this._dataTableWorkingSetName);
            }
            else
            {
                DataSet ds = (DataSet)base.workingSet.GetValue(this._dataSetWorkingSetName);                
                table = ds.Tables[this._dataTableWorkingSetName];
            }

            table.ColumnChanging += new DataColumnChangeEventHandler(table_ColumnChanging);
            table.ColumnChanged += new DataColumnChangeEventHandler(table_ColumnChanged);

        }

        #region Public properties

        private string _dataSetWorkingSetName = "";
        /// <summary>
        /// The working set name of the data set
        /// </summary>        
        [Description("The working set name of the data set (for data table retrieval)")]
        public string DataSetWorkingSetName
        {
            get { return _dataSetWorkingSetName; }
            set { this._dataSetWorkingSetName = value; }
        }

        private string _dataTableWorkingSetName = "DataTable";
        /// <summary>
        /// The working set name of the data table
        /// </summary>
        [Description("The working set name of the data table")]
        public string DataTableWorkingSetName
        {
            get { return _dataTableWorkingSetName; }
            set { this._dataTableWorkingSetName = value; }
        }

        private string _sourceTableName = "";
        /// <summary>
        /// Used to access metadata by the formating service
        /// </summary>
        [Description("e source table name")]
        public string SourceTableName
        {
            get { return _sourceTableName; }
            set { this._sourceTableName = value; }
        }

        /// <summary>
        /// The data source (and therefore, relative connection string) to use when
        /// accessing metadata.
        /// </summary>
        public enum MetaDataSource
        {
            /// <summary>
            /// System database
            /// </summary>
            System = 0,
            /// <summary>
            /// Data folder database using [ACCOUNTING]
            /// </summary>
            Accounting = 1,
            /// <summary>
            /// Data folder database using [ESTIMATING_EST]
            /// </summary>
            EstimatingEstimate = 2,
            /// <summary>
            /// Data folder database using [ESTIMATING]
            /// </summary>
            EstimatingDatabase = 3
        }

        #endregion
        
        #region Column changing event
        /// <summary>
        /// Listener for column changing events
        /// </summary>
        /// <param name="sender">e sender object (normally, the data table itself)</param>
        /// <param name="e">information on the data row and column, along with the original and proposed values</param>                
        /// <exception cref="Sage.Data.AOF.RowColumnException">Thrown when validation fails.</exception>
        private void table_ColumnChanging(object sender, DataColumnChangeEventArgs e) 
        {
        
            if (e.ProposedValue == null || e.ProposedValue == DBNull.Value)
            {
                this._dataAreFormatted = false;
                this._formattingInformation = null;
                return;
            }
            if (!this._formattingService.NeedsFormatting(this.SourceTableName, e.Column.ColumnName))
            {
                return;
            }
                                
            if (this.IsPerformingUndo(e.Row.Table))
            {
                this._dataAreFormatted = false;
                this._formattingInformation = null;
                return;
            }
                 
            if (this._dataAreFormatted && this._formattingInformation != null)
            {
                if (this._formattingInformation.Row == e.Row  &&
                    this._formattingInformation.Column == e.Column  &&
                    this._formattingInformation.Row[this._formattingInformation.Column].ToString() == e.ProposedValue.ToString())
                {
                    // this looks like the change event that was called as a result of our formatting a value in the last call to this proc.
                    // we have to stop further handling of this change event in order to prevent additional changing events
                    this._dataAreFormatted = false;
                    this._formattingInformation = null;
                    return;
                }
            }

            try 
            {
                this._dataAreFormatted = false;
                this._formattingInformation = null;

                if (e.Column.DataType == System.Type.GetType("System.String"))
                {
                    string textFormatted = this._formattingService.FormatText(
                        this.SourceTableName, e.Column.ColumnName, e.ProposedValue.ToString());

                    e.ProposedValue = textFormatted;
                    this._formattingInformation = new DataColumnChangeEventArgs(e.Row, e.Column, textFormatted);
                    this._formattingInformation.ProposedValue = textFormatted;
                    this._dataAreFormatted = true;
                }
            }
            catch (Exception exc)
            {
                RowColumnException rce = new RowColumnException(e.Row, e.Column.ColumnName, exc.Message, DataRowAction.Change);
                base.workingSet.MessageBoard(WorkingSetScope.Global).SendMessage(new Sage.Messaging.MessageTypeDescriptor("Validator").Xml, rce);
                throw rce;

            }

        }

        /// <summary>
        /// Asks subscribers (such as the Undo Agent) if we are performing an Undo.
        /// </summary>
        /// <param name="t">the data table (this is passed to the subscriber so it only responds if it's referrring to the same DataTable)</param>
        /// <returns>true if a subscriber reports that an Undo is being performed</returns>
        private bool IsPerformingUndo(DataTable t)
        {
            bool blnIsPerformingUndo = false;

            Sage.Messaging.MessageResponseCollection queryResponse = 
                new Sage.Messaging.MessageResponseCollection(
                base.workingSet.MessageBoard(WorkingSetScope.Global).SendMessage(new Sage.Messaging.MessageTypeDescriptor("IsPerformingUndo").Xml, t));
        
            if (queryResponse.SuccessCount>0 && queryResponse.Successes != null)
            {
                foreach (Sage.Messaging.SuccessResponse sr in queryResponse.Successes)
                {                    
                    Sage.Messaging.IReturnParam rp = sr.ReturnParams.Find("IsPerformingUndo");
                    
                    if (rp!=null)
                    {
                        try
                        {
                            bool blnReturn = System.Convert.ToBoolean(rp.Value);
    
                            if (blnReturn)
                            {
                                blnIsPerformingUndo = true;
                                break;
                            }
                        }
                        catch
                        {
                            // do nothing - the subscriber responds incorrectly
                        }
                    }
                }
    

            }
            return blnIsPerformingUndo;
        }


        private void table_ColumnChanged(object sender, DataColumnChangeEventArgs e) 
        {
            if (this._formattingInformation == null || !this._dataAreFormatted)
                return;

            // only effect the change for the original Row/Column
            if (e.Row == this._formattingInformation.Row  &&
                e.Column == this._formattingInformation.Column)
            {                
                // send the Formatted message to subscribers
                base.workingSet.MessageBoard(WorkingSetScope.Global).SendMessage(
                    new Sage.Messaging.MessageTypeDescriptor("Formatted").Xml, this._formattingInformation);

                e.Row[e.Column] = this._formattingInformation.ProposedValue;
            }
        }
        #endregion
	}
}
