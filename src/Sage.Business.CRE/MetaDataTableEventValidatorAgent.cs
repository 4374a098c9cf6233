using System;
using System.Collections.Specialized;
using System.Collections;
using System.Data;
using System.ComponentModel;
using System.Xml.Serialization;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Data;
using Sage.Data.CRE;
using Sage.Diagnostics;
using Sage.Messaging;

namespace Sage.Business.CRE
{
	/// <summary>
	/// Attaches to data table events (column and row changes) to enforce validation based on dictionary information
	/// </summary>
	/// <remarks>
	/// Attach this to a DataTable AOF event in order to listen for column changing 
	/// events (to validate data types and max lengths) and row changing events
	/// (to validate required fields).
	/// </remarks>
	[Description("Attaches to data table events (column and row changes) to enforce validation based on dictionary information")]
	public class MetaDataTableEventValidatorAgent : Agent, IEntityRulesAgent
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public MetaDataTableEventValidatorAgent()		{}

		/// <summary>
		/// Instantiates event property values
		/// </summary>
		/// <param name="sourceTableName">Name of a view or table that is sitting on top of a table with the dictionary information</param>
		/// <param name="dataSetName">Optional name of a data set in the working set</param>
		/// <param name="dataTableName">Name of a data table in the working set or data set</param>
		public MetaDataTableEventValidatorAgent(string sourceTableName, string dataSetName, string dataTableName)
		{
			this.SourceTableName = sourceTableName;
			_dataSetName = dataSetName;
			_dataTableName = dataTableName;
		}

        private DataTableValidationController _validationController = new DataTableValidationController();
        private MetaDataTableValidator _validator = new MetaDataTableValidator();

        private string _dataSetName = "";
        /// <summary>
        /// Optional: The name of a data set to be found in the working set
        /// </summary>        
        [Description("Optional: The name of a data set to be found in the working set")]        
        public string DataSetName
        {
            get { return _dataSetName; }
            set { this._dataSetName = value; }
        }

        private string _dataTableName = "";
        /// <summary>
        /// The name of a data table to be found in the working set or data set
        /// </summary>
        [Description("The name of a data table to be found in the working set or data set")]        
        public string DataTableName
        {
            get { return _dataTableName; }
            set { this._dataTableName = value; }
        }

        /// <summary>
        /// The name of the database table whose metadata will be used in validating the DataTable
        /// </summary>
        [Description("The name of the database table whose metadata will be used in validating the DataTable")]
        public string SourceTableName
        {
            get { return _validator.SourceTableName; }
            set { _validator.SourceTableName = value; }
        }

        private string _validationControllerName = "DataTableValidationController";
        /// <summary>
        /// Optional: The name of a DataTableValidationController that is to be found int the working set
        /// </summary>
        [Description("Optional: The name of a DataTableValidationController that is to be found int the working set")]     
        public string ValidationControllerName
        {
            get { return _validationControllerName; }
            set { this._validationControllerName = value; }
        }

        [XmlIgnore, Browsable(false), Description("Require additional fields beyond what the dictionary says is required")]
        /// <summary>
        /// Require additional fields beyond what the dictionary says is required
        /// </summary>      
        public StringCollection AdditionalRequiredFields
        {
            get { return _validator.AdditionalRequiredFields; }
        }

        [XmlIgnore, Browsable(false), Description("Clients can override dictionary settings for signed/unsigned nature of numeric fields")]
        /// <summary>
        /// Client can override signedness of numeric types.
        /// </summary>      
        public Hashtable SignedNumericOverrides
        {
            get { return _validator.SignedNumericOverrides; }
        }

        [XmlIgnore, Browsable(false), Description("override the minimum value for a numeric field")]
        /// <summary>
        /// override the minimum value for a numeric field        
        /// </summary>
        public Hashtable MinimumValueOverrides
        {
            get { return _validator.MinimumValueOverrides; }
        }

        [XmlIgnore, Browsable(false), Description("override the maximum value for a numeric field")]
        /// <summary>
        /// override the maximum value for a numeric field        
        /// </summary>                                       
        public Hashtable MaximumValueOverrides
        {
            get { return _validator.MaximumValueOverrides; }
        }

        ///<summary>
        /// Agent's activation which attaches the data table changing event handler
        ///</summary>
        protected override void OnActivate()
        {
            ArgumentValidator.ValidateNonEmptyString(this.DataTableName, "DataTableName", this.GetType().Name);
            ArgumentValidator.ValidateNonEmptyString(this.SourceTableName, "SourceTableName", this.GetType().Name);
        
            DataTable table = this.GetDataTable();
            table.ColumnChanging +=new DataColumnChangeEventHandler(table_ColumnChanging);
            table.RowChanging +=new DataRowChangeEventHandler(table_RowChanging);

            if (this.ValidationControllerName.Length > 0 && base.workingSet.Contains(this.ValidationControllerName) )
            {
                if (base.workingSet.GetValue(this.ValidationControllerName) != null)
                {
                    _validationController = (DataTableValidationController)base.workingSet.GetValue(this.ValidationControllerName);
                }
            }
        }

        /// <summary>
        /// Input validation on the cancelEditing DataTable column.
        /// </summary>
        /// <param name="sender"><see cref="DataTable"/> instance.</param>
        /// <param name="e"><see cref="DataColumnChangeEventArgs"/> instance.</param>
        /// <exception cref="Sage.Data.AOF.RowColumnException">Thrown when validation fails.</exception>
        private void table_ColumnChanging(object sender, DataColumnChangeEventArgs e) 
        {
            if (_validationController.EnableColumnChangingValidation)
            {
                if (OkToValidate(e.Row.Table))
                {            
                    _validator.ValidateColumnCanChange(e.Row,e.Column,e.ProposedValue);
                    _validator.ValidateColumn(e.Row,e.Column,e.ProposedValue);
                }
            }
        }

        /// <summary>
        /// Input validation on the cancelEditing DataTable row.
        /// </summary>
        /// <param name="sender"><see cref="DataTable"/> instance.</param>
        /// <param name="e"><see cref="DataRowChangeEventArgs"/> instance.</param>
        /// <exception cref="Sage.Data.AOF.RowException">Thrown when validation fails.</exception>
        /// <exception cref="Sage.Data.AOF.RowColumnException">Thrown when validation fails.</exception>
        private void table_RowChanging(object sender, DataRowChangeEventArgs e)
        {
            if (_validationController.EnableRowChangingValidation)
            {
                // Only perform required field validation on 
                // new and modified rows.
                if ( e.Action == DataRowAction.Add || e.Action == DataRowAction.Change)
                {
                    if (OkToValidate(e.Row.Table))
                    {                
                        _validator.CheckRequiredFields(e.Row, e.Action);
                    }
                }
            }
        }

        private DataTable GetDataTable()
        {
            DataTable dt = null;
            if (this.DataSetName.Length>0)
            {
                DataSet ds = (DataSet)base.workingSet.GetValue(this.DataSetName);
                dt = ds.Tables[this.DataTableName];
            }
            else
            {
                dt = (DataTable)base.workingSet.GetValue(this.DataTableName);                
            }
            return dt;
        }

        private static bool OkToValidate(DataTable dt)
        {                              
            WorkingSet ws = new WorkingSet();
            MessageTypeDescriptor snd = new MessageTypeDescriptor("IsPerformingUndo");
            string xml = ws.MessageBoard(WorkingSetScope.Global).SendMessage(snd.Xml, dt);

            MessageResponseCollection mrc = new MessageResponseCollection(xml);

            bool blnOkToValidate = true;
            // it's OK to validate only if there are no undo performers... 
            if (mrc.SuccessCount > 0) 
            {
                foreach (ISuccessResponse isp in mrc.Successes)
                {
                    IReturnParam irp = isp.ReturnParams.Find("IsPerformingUndo");
                    if (irp != null)
                        blnOkToValidate = !System.Xml.XmlConvert.ToBoolean(irp.Value);
                    if (!blnOkToValidate)
                        break;
                }            
            }
            return blnOkToValidate;    
        }
        #region IEntityRulesInitialize Interface
        void IEntityRulesAgent.Activate(Sage.AOF.WorkingSet workingSet, DataTable table)
        {
            this.SetProperties(workingSet, this);

            this.DataSetName = workingSet.Contains(Business.CRE.Properties.Constants.EntityRulesAgentDataSetName) ? Business.CRE.Properties.Constants.EntityRulesAgentDataSetName : ""; 
            this.DataTableName = Business.CRE.Properties.Constants.EntityRulesAgentDataTableName; 
            workingSet.SetValue(Business.CRE.Properties.Constants.EntityRulesAgentDataTableName, table);
            
            this.Activate(workingSet);            
        }

        /// <summary>
        /// Set the agent properties based on a Hashtable if static property values
        /// </summary>
        /// <param name="workingSet">WorkingSet containing a Hashtable named "Configuration"</param> 
        /// <param name="theObject">Instance of a class from which needed properties are derived.  Note, we use the Type of the object to determine types to search for
        /// from the passed-in Stylesheet.</param> 
        protected void SetProperties(WorkingSet workingSet, object theObject)
        {            
            // get the Type of the object
            Type type = theObject.GetType();

            if (workingSet.Contains("Configuration"))
            {
                string def = workingSet.GetValue("Configuration").ToString();

                if (def.Length > 0)
                {
                    System.IO.MemoryStream stream = new System.IO.MemoryStream();
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(stream);

                    sw.Write(def);
                    sw.Flush();

                    stream.Seek(0, System.IO.SeekOrigin.Begin);

                    // deserialize from the stream
                    System.Xml.Serialization.XmlSerializer sz = new System.Xml.Serialization.XmlSerializer(type);
                    System.Xml.XmlTextReader tr = new System.Xml.XmlTextReader(stream);
                    tr.XmlResolver = null;

                    object deserializedObject = sz.Deserialize(tr);
                    tr.Close();

                    // get all of the object's Public properties (read and write)
                    System.Reflection.PropertyInfo[] infos = deserializedObject.GetType().GetProperties();

                    // we only need to work with the property to initialize from those that can be written
                    foreach(System.Reflection.PropertyInfo info in infos)
                    {
                        if (info.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0)
                        {
                            theObject.GetType().GetProperty(info.Name).SetValue(theObject, info.GetValue(deserializedObject, null), null);
                        }
                    }
                } 
            }
        }        
        #endregion
        }
}
