using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;

using Sage.AOF;
using Sage.Data.CRE;
using Sage.Data.MetaData;
using Sage.Diagnostics;
using Sage.Logging.Audit;

namespace Sage.Business.CRE
{
	public class TableChangeLogBuilderAgent : Sage.AOF.Agent
	{
        private bool _logAllRowStatesAsNew = false;

        /// <summary>
        /// Event used to provide client code with a way to override the default column description.
        /// </summary>
        private event EventHandler<LogBuilderColumnNameEventArgs> _onGetColumnDescriptionEvent;

        /// <summary>
        /// Event used to provide client code with a way to get the value for the specified column.  This
        /// might be necessary if there is a layer of indirection between the data being looked up and
        /// the data being displayed.  For example, you might have a foreign key column containing
        /// a guid WorkCenterId that might represent a value of 'CNC3'.  In the event of a change to the recid
        /// column WorkCenterId, you might want to have a log message that says "changed work center from 'CNC3'
        /// to 'WLD1'.  You would use this event to look up the actual value represented by the WorkCenterId 
        /// guid.
        /// </summary>
        private event EventHandler<LogBuilderValueLookUpEventArgs> _onLookUpValueEvent;

        private MetaDataLoader _metaDataLoader;

        string _dataSetName                     = string.Empty;
        string _dataTableName                   = string.Empty;
        string _sourceTableName                 = string.Empty;
        string _description                     = string.Empty;
        string _returnParamName                 = string.Empty;
        string _returnParamNameDetail           = string.Empty;
        string _returnParamNameDetailStyleSheetid = string.Empty;

        StringCollection _columns = new StringCollection();
        StringCollection _rowHeadingColumns = new StringCollection();
        
        FormattingService _formattingService = new FormattingService();

        Hashtable _fieldLengthHash = new Hashtable();

		public TableChangeLogBuilderAgent() : base()
		{
			// The constructor for Agents is required to be public but there is really no need for the client
            // to create and manipulate Agents, thus clients should never use the defaut Agent constructor.
            // The intention is that by default Agents are to be created in xml, perhaps with the help of
            // the Customization Application (CA) which allows the Agents to be created using a Property Grid
            // which is more of a visual tool.  In either case, the client code should never need to create
            // and Agent programmatically, thus why the default constructor is not made private.
		}

		public TableChangeLogBuilderAgent(string instanceName) : base()
		{
			this.InstanceName = instanceName;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		
		protected override void OnActivate()
		{
            DataTable table = GetDataTable();

            if (table != null)
            {
                string desc = string.Format("{0} updated on {1} at {2}",
                        this.Description,
                        DateTime.Now.ToShortDateString(),
                        DateTime.Now.ToShortTimeString());

                AuditRowChange auditRowChange = new AuditRowChange();

                bool validChanges = BuildAuditRowChangeData(table, ref auditRowChange);

                if (validChanges)
                {
                    workingSet.AddValue(this.ReturnParamName, desc);

                    // Now save the change log details.
                    string detail = auditRowChange.CreateXml();

                    workingSet.AddValue(this.ReturnParamNameDetail, detail);

                    if (!string.IsNullOrEmpty(this.ReturnParamNameDetailStyleSheetId))
                    {
                        workingSet.AddValue(this.ReturnParamNameDetailStyleSheetId, Logging.LogDetailsStyleSheet.AuditSetup);
                    }
                }
            }
		}

        /// <summary>
        /// Optional: Set the name of the data set to be found in the working set containing the specified data table.
        /// </summary>
        public string DataSetName
        {
            get { return _dataSetName; }
            set { _dataSetName = value; }
        }

        /// <summary>
        /// Set the name of the data table to be found in the named data set or the working set if no data set is named.
        /// </summary>
        public string DataTableName
        {
            get { return _dataTableName; }
            set { _dataTableName = value; }
        }

        /// <summary>
        /// Set the name of the source database table
        /// </summary>
        public string SourceTableName
        {
            get { return _sourceTableName; }
            set { _sourceTableName = value; }
        }

        /// <summary>
        /// Specify the name of the output workingSet item that will contain the Transaction Log description.
        /// </summary>
        public string ReturnParamName
        {
            get { return _returnParamName; }
            set { _returnParamName = value; }
        }

        /// <summary>
        /// Specify the name of the output workingSet item that will contain the Transaction Log detail.
        /// </summary>
        public string ReturnParamNameDetail
        {
            get { return _returnParamNameDetail; }
            set { _returnParamNameDetail = value; }
        }

        /// <summary>
        /// Specify the name of the output workingSet item that will contain the Transaction Log stylesheet id.
        /// </summary>
        public string ReturnParamNameDetailStyleSheetId
        {
            get { return _returnParamNameDetailStyleSheetid; }
            set { _returnParamNameDetailStyleSheetid = value; }
        }

        /// <summary>
        /// The description of the table.  This is used to prepend each log message.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// The list of columns to be interrogated for changes.
        /// </summary>
        public StringCollection Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// The list of columns to be used as a heading in the table that is logged
        /// </summary>
        public StringCollection RowHeadingColumns
        {
            get { return _rowHeadingColumns; }
        }

        /// <summary>
        /// When true, all row states (changed, added, and unchanged) as logged as if they are new.
        /// Thus, the original row state (when logged) is an empty value, and the new (current) value is what
        /// it is in db currently.  This is useful when there is no original table in the working set to use
        /// to compare the new table against.  By default, this is false.
        /// </summary>
        public bool LogAllRowStatesAsNew
        {
            get { return _logAllRowStatesAsNew; }
            set { _logAllRowStatesAsNew = value; }
        }

        /// <summary>
        /// Event used to provide client code with a way to override the default column description.
        /// </summary>
        public EventHandler<LogBuilderColumnNameEventArgs> ColumnDescriptionEvent
        {
            get { return _onGetColumnDescriptionEvent; }
            set { _onGetColumnDescriptionEvent = value; }
        }

        /// <summary>
        /// Event used to provide client code with a way to get the value for the specified column.  This
        /// might be necessary if there is a layer of indirection between the data being looked up and
        /// the data being displayed.  For example, you might have a foreign key column containing
        /// a guid WorkCenterId that might represent a value of 'CNC3'.  In the event of a change to the recid
        /// column WorkCenterId, you might want to have a log message that says "changed work center from 'CNC3'
        /// to 'WLD1'.  You would use this event to look up the actual value represented by the WorkCenterId 
        /// guid.
        /// </summary>
        public EventHandler<LogBuilderValueLookUpEventArgs> LookUpValueEvent
        {
            get { return _onLookUpValueEvent; }
            set { _onLookUpValueEvent = value; }
        }

        /// <summary>
        /// Generates an XMLDocument with row headings and changed details by comparing the state of two tables.  This allows the creation
        /// of the XML document to occur at the time of need rather than only when the replenishment method is called.
        /// </summary>
        /// <param name="dt">DataTable containing the changes to be processed</param>
        /// <returns>XML representation of the changes made</returns>
        public string GetAuditRowChanges(DataTable dt)
        {
            string sXML = string.Empty;
            if (dt != null)
            {
                AuditRowChange arc = new AuditRowChange();

                bool validChanges = BuildAuditRowChangeData(dt, ref arc);

                if (validChanges)
                {
                    sXML = arc.CreateXMLWithReason();
                }
            }
            return sXML;
        }

        #region Private Members
        /// <summary>
        /// Gets the table with changes to be compared
        /// </summary>
        /// <returns>DataTable</returns>
        private DataTable GetDataTable()
        {
            DataTable table = null;

            ArgumentValidator.ValidateNonEmptyString(this.DataTableName, "DataTableName", GetType().ToString());

            if (DataSetName.Length > 0)
            {
                DataSet dataSet = (DataSet)this.workingSet.GetValue(this.DataSetName);
                table = dataSet.Tables[this.DataTableName];
            }
            else
            {
                table = (DataTable)this.workingSet.GetValue(this.DataTableName);
            }
            return table;
        }
        
        /// <summary>
        /// Build the AuditTableRow change object with the differences in the provided table
        /// </summary>
        /// <param name="dt">DataTable table with differences</param>
        /// <param name="arc">an AuditTableRow object that will contain the row changes</param>
        /// <returns>Boolean value indicating if changes were made</returns>
        private bool BuildAuditRowChangeData(DataTable dt, ref AuditRowChange arc)
        {
            bool isModified = false;
            arc.Table = MetaDataLoader.Description(dt);
            arc.FileName = MetaDataLoader.FileName(dt);

            DataView dv = SortTableByRowHeaderColumns(dt);

            foreach (DataRowView dv1 in dv)
            {
                if (!LogAllRowStatesAsNew && (dv1.Row.RowState == DataRowState.Modified || dv1.Row.RowState == DataRowState.Added || dv1.Row.RowState == DataRowState.Deleted) ||
                    LogAllRowStatesAsNew && (dv1.Row.RowState == DataRowState.Added || dv1.Row.RowState == DataRowState.Modified || dv1.Row.RowState == DataRowState.Unchanged))
                {
                    string column = string.Empty;
                    string oldValue = string.Empty;
                    string newValue = string.Empty;

                    DataRow dr = dv1.Row;

                    arc.NewRow();

                    // Add the reason for the change to the message.
                    if (dv1.Row.RowState == DataRowState.Modified)
                    {
                        arc.AddReason("changed");
                    }
                    else if (dv1.Row.RowState == DataRowState.Deleted)
                    {
                        arc.AddReason("deleted");
                    }
                    else if (dv1.Row.RowState == DataRowState.Added)
                    {
                        arc.AddReason("added");
                    }

                    // Build the unique row descriptor made up of key names/values.
                    foreach (string keyColumn in _rowHeadingColumns)
                    {
                        column = GetColumnDescription(keyColumn);

                        string rowValue = GetRowValue(dr, keyColumn, System.Data.DataRowVersion.Original);

                        arc.AddKey(column, rowValue);
                    }

                    // Build the details of the change
                    foreach (string keyColumn in Columns)
                    {
                        column = GetColumnDescription(keyColumn);

                        if (dv1.Row.RowState == DataRowState.Added || LogAllRowStatesAsNew)
                        {
                            oldValue = "";
                            newValue = GetRowValue(dr, keyColumn, System.Data.DataRowVersion.Current);
                        }
                        else if (dv1.Row.RowState == DataRowState.Modified)
                        {
                            oldValue = GetRowValue(dr, keyColumn, System.Data.DataRowVersion.Original);
                            newValue = GetRowValue(dr, keyColumn, System.Data.DataRowVersion.Current);
                        }
                        else
                        {
                            oldValue = GetRowValue(dr, keyColumn, System.Data.DataRowVersion.Original);

                            // This is a little confusing but it is how the replenishment file audit is supposed to
                            // work.  A default values would not come up in the change log because there would be no
                            // old value for it to change.  However, the new value would get reported.  So here we
                            // pretend the old table is filled and has no values so that the new table will get reported.

                            Type type = dt.Columns[keyColumn].DataType;

                            if (type == Type.GetType("System.Double") ||
                                type == Type.GetType("System.Decimal") ||
                                type == Type.GetType("System.Int16") ||
                                type == Type.GetType("System.Int32") ||
                                type == Type.GetType("System.Int64") ||
                                type == Type.GetType("System.UInt16") ||
                                type == Type.GetType("System.UInt32") ||
                                type == Type.GetType("System.UInt64"))
                            {
                                // Besides checking for type, we also need to evaluate the value to ensure that it really is 0 rather
                                // than an empty string.  A row whose numeric fields were never really initialized would otherwise
                                // report '0' as its old value.  So numeric 0 is turned into an empty string.  There is a slim chance
                                // the user actually wanted a number to change from an actual 0, however, it is more valuable to have
                                // the logging function properly.  It just isn't that much of a sacrifice.

                                try
                                {
                                    double nValue = System.Double.Parse(oldValue);
                                    if (nValue == 0)
                                    {
                                        oldValue = string.Empty;
                                    }
                                }
                                catch
                                {
                                    // nop, if we get here then oldValue wasn't set we we can't parse to a value of 0, so just move on
                                }
                            }

                            if (type == Type.GetType("System.Boolean"))
                            {
                                if (oldValue.ToUpper() == "FALSE")
                                {
                                    oldValue = string.Empty;
                                }
                            }
                            newValue = "";
                        }

                        if (string.Compare(oldValue, newValue, false, CultureInfo.InvariantCulture) != 0)
                        {
                            arc.AddChangedColumn(column, oldValue, newValue);
                            isModified = true;
                        }
                    }
                }
            }
            return isModified;
        }
        
        /// <summary>
        /// Gets the column information from the database table metadata.
        /// </summary>
        /// <param name="strColumnName">The name of the column we want information about</param>
        /// <returns>IDataField object containing column information</returns>
        private IDataField GetFieldInfo(string strColumnName) 
        {
            if (_metaDataLoader == null)
            {
                _metaDataLoader = new MetaDataLoader();
            }

            IDataField dataField = null;

            IMetaDataTable mdt = _metaDataLoader.GetMetaData(this.SourceTableName);

            if (mdt != null) 
            {
                dataField = mdt[strColumnName];
            }

            return dataField;
        }

        /// <summary>
        /// Sorts the datatable using the provided key columns to aid in building the log descriptions and details
        /// </summary>
        /// <param name="dt">DataTable to sort</param>
        /// <returns>DataView of sorted table</returns>
        private DataView SortTableByRowHeaderColumns(DataTable dt)
        {
            string sortOn = "";

            foreach (string keyColumn in RowHeadingColumns)
            {
                if (sortOn.Length > 0)
                {
                    sortOn += ", ";
                }
                
                sortOn += keyColumn;
            }

            if (sortOn.Length > 0)
            {
                sortOn += " ASC";
            }

            DataView dv = new DataView(dt, "",  sortOn, DataViewRowState.Unchanged | DataViewRowState.Added | DataViewRowState.Deleted | DataViewRowState.ModifiedCurrent);

            return dv;
        }

        /// <summary>
        /// Finds the value of the specified column in the requested row version, or
        /// the default version when the row does not have the requested one.
        /// </summary>
        /// <param name="row">The DataRow to search</param>
        /// <param name="strColumn">The name of the column in the DataRow we want the value from</param>
        /// <param name="dataVersion">The row version to read</param>
        /// <returns>The value of the column as a string</returns>
        private string GetRowValue(DataRow row, string strColumn, DataRowVersion dataVersion)
        {
            string value;

            if (row.HasVersion(dataVersion))
            {
                value = row[strColumn, dataVersion].ToString();
            }
            else
            {
                value = row[strColumn].ToString();
            }

            value = StripRTF(value);

            if (LookUpValueEvent != null)
            {
                LogBuilderValueLookUpEventArgs lookUpArgs = new LogBuilderValueLookUpEventArgs(this.DataTableName, strColumn, value);

                LookUpValueEvent(this, lookUpArgs);
                
                value = lookUpArgs.ReturnValue;
            }

            return value;
        }

        /// <summary>
        /// Gets the column description for the specified column.
        /// </summary>
        /// <param name="strColumn">The name of the column to server you the description for</param>
        /// <returns>A string containing the description of the column</returns>
        private string GetColumnDescription(string strColumn)
        {
            string description = strColumn;

            IDataField col = GetFieldInfo(strColumn);

            if (col != null)
            {
                description = _formattingService.ReplaceRawDescriptions(col.ColumnDescription);
            }
            else if (this.ColumnDescriptionEvent != null)
            {
                LogBuilderColumnNameEventArgs colDescriptionArgs = new LogBuilderColumnNameEventArgs(this.DataTableName, strColumn);

                ColumnDescriptionEvent(this, colDescriptionArgs);

                description = colDescriptionArgs.ColumnDescription;
            }

            if (description == null || description.Length == 0)
            {
                description = strColumn;
            }

            return description;
        }

        /// <summary>
        /// This method checks to see if the string in question has unwanted formatting.  For example, if the string
        /// passed in is UNFORMATTED:	\par DEFAULT HEADER:   WO:OP|The good RTF User\par \par , the return string
        /// will be DEFAULT HEADER:   WO:OP|The good RTF User
        /// </summary>
        /// <param name="unconvertedString">The string that needs all the RTF codes stripped out of it</param>
        /// <returns>The converted string sans RTF code</returns>
        private string StripRTF(string unconvertedString)
        {
            if (unconvertedString.Contains(@"\rtf"))
            {
                System.Windows.Forms.RichTextBox rtf = new System.Windows.Forms.RichTextBox();

                try
                {
                    rtf.Rtf = unconvertedString;
                    return rtf.Text;
                }
                catch
                {
                    // We don't really care if there is an exception.  We only want the text portion
                    // of the string if it contains RTF coding.  Otherwise, just pass on the string
                    // and the rest of the database application will deal with it as it always has.
                }
                finally
                {
                    rtf.Dispose();
                }
            }

            return unconvertedString;
        }

        #endregion Private Members
    }
}
