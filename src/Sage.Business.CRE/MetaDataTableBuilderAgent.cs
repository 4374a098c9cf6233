using System;
using System.Collections.Specialized;
using System.Data;
using Sage.AOF;
using Sage.Data.CRE;
using Sage.Diagnostics;
using System.ComponentModel;
using Sage.Data.MetaData;

namespace Sage.Business.CRE
{
	/// <summary>
	/// An agent to programattically build a DataTable based on a metadata table
	/// </summary>
	/// <remarks>
	/// Creates and hydrates a data table based on columns from a database table                
	/// The table is created based on metadata that should exist in the "System" database
	/// </remarks>
    public class MetaDataTableBuilderAgent : Agent
    {
        private MetaDataLoader _metaDataLoader;

        private string _workingSetDataSetNameKey = "";
        private string _workingSetDataTableNameKey = "";
        private string _workingSetSourceTableNameKey = "";
        private string _workingSetColumnsKey = "";

        private string _dataSetName = "";
        private string _dataTableName = "";
        private string _sourceTableName = "";
        private StringCollection _columns = new StringCollection();

        /// <summary>
        /// Constructor
        /// </summary>
        public MetaDataTableBuilderAgent() { }

        /// <summary>
        /// Gets the DataTable name, sets up the new DataTable, 
        /// then gets the source table, loops over the columns, adds 
        /// required columns to the DataTable, and copies the data over.
        /// </summary>
        protected override void OnActivate() 
        {
            string dataTableName = this.GetDataTableName();
            string sourceTableName = this.GetSourceTableName();
            StringCollection column = this.GetColumns();

            ArgumentValidator.ValidateNonEmptyString(dataTableName, "DataTableName", this.GetType().ToString());
            ArgumentValidator.ValidateNonEmptyString(sourceTableName, "SourceTableName", this.GetType().ToString());
            ArgumentValidator.ValidateMinIntegerValue(column.Count, "Columns", this.GetType().ToString(),1);


            DataTable data = new DataTable(dataTableName);
            IMetaDataTable sourceTable = this.MetaDataLoader.GetMetaData(sourceTableName, MetaDataLoader.ConnectionType.Accounting);
            
            if (sourceTable != null)
            {
                IDataField fld;
                foreach (string c in column)
                {
                    fld = sourceTable[c];
                    if (fld != null)
                    {
                        data.Columns.Add(c, fld.DataType);
                    }
                }        
            }
                     
            string dsName = this.GetDataSetName();
            if (dsName.Length>0)
            {
                DataSet set = null;
                if (base.workingSet.Contains(dsName))
                {
                    set = (DataSet)base.workingSet.GetValue(dsName);
                }
                else
                {
                    set = new DataSet(dsName);
                    base.workingSet.AddValue(dsName, set);
                }
                set.Tables.Add(data);
            }
            else
            {
                base.workingSet.AddValue(dataTableName, data);
            }
        }

        private string GetDataSetName()
        {
            string s = this.DataSetName;
            if (this.WorkingSetDataSetNameKey.Length > 0)
            {
                if (base.workingSet.Contains(this.WorkingSetDataSetNameKey))
                {
                    s = (string)base.workingSet.GetValue(this.WorkingSetDataSetNameKey);
                }
            }
            return s;
        }

        private string GetDataTableName()
        {
            string s = this.DataTableName;
            if (this.WorkingSetDataTableNameKey.Length > 0)
            {
                if (base.workingSet.Contains(this.WorkingSetDataTableNameKey))
                {
                    s = (string)base.workingSet.GetValue(this.WorkingSetDataTableNameKey);
                }
            }
            return s;
        }

        private string GetSourceTableName()
        {
            string s = this.SourceTableName;
            if (this.WorkingSetSourceTableNameKey.Length > 0)
            {
                if (base.workingSet.Contains(this.WorkingSetSourceTableNameKey))
                {
                    s = (string)base.workingSet.GetValue(this.WorkingSetSourceTableNameKey);
                }
            }
            return s;
        }

        private StringCollection GetColumns()
        {
            StringCollection c = this.Columns;
            if (this.WorkingSetColumnsKey.Length > 0)
            {
                if (base.workingSet.Contains(this.WorkingSetColumnsKey))
                {
                    c = (StringCollection)base.workingSet.GetValue(this.WorkingSetColumnsKey);
                }
            }
            return c;
        }

        private MetaDataLoader MetaDataLoader
        {
            get
            {
                if (this._metaDataLoader == null)
                {
                    this._metaDataLoader = new MetaDataLoader();
                }
                return this._metaDataLoader;
            }
        }

        /// <summary>
        /// The name of a working set key that has the SourceTableName (the name of the table in the database)
        /// </summary>
        [Description("The name of a working set key that has the SourceTableName (the name of the table in the database)"), Category("WorkingSet values")]
        public string WorkingSetSourceTableNameKey 
        {
            get { return this._workingSetSourceTableNameKey; }
            set { this._workingSetSourceTableNameKey = value; }
        }

        /// <summary>
        /// The name of a working set key that has a StringCollection of columns
        /// </summary>        
        [Description("The name of a working set key that has a StringCollection of columns"), Category("WorkingSet values")]
        public string WorkingSetColumnsKey 
        {
            get { return this._workingSetColumnsKey; }
            set { this._workingSetColumnsKey = value; }
        }

        /// <summary>
        /// Optional: the name of a working set key that contains the resulting DataSet name
        /// </summary>
        [Description("Optional: the name of a working set key that contains the resulting DataSet name"), Category("WorkingSet values")]
        public string WorkingSetDataSetNameKey 
        {
            get { return this._workingSetDataSetNameKey; }
            set { this._workingSetDataSetNameKey = value; }
        }

        /// <summary>
        /// the name of a working set key that contains the resulting DataTable name
        /// </summary>
        [Description("the name of a working set key that contains the resulting DataTable name"), Category("WorkingSet values")]
        public string WorkingSetDataTableNameKey  
        {
            get { return this._workingSetDataTableNameKey; }
            set { this._workingSetDataTableNameKey = value; }
        }

        /// <summary>
        /// the name of the table in the database whose structure is used to create the table
        /// </summary>
        [Description("the name of the table in the database whose structure is used to create the table"), Category("Static values")]
        public string SourceTableName 
        {
            get { return this._sourceTableName; }
            set { this._sourceTableName = value; }
        }

        /// <summary>
        /// a StringCollection of column names
        /// </summary>        
        [Description("a StringCollection of column names"), Category("Static values")]
        public StringCollection Columns 
        {
            get { return this._columns; }
        }

        /// <summary>
        /// Optional: the resulting DataSet name
        /// </summary>            
        [Description("Optional: the resulting DataSet name"), Category("Static values")]
        public string DataSetName 
        {
            get { return this._dataSetName; }
            set { this._dataSetName = value; }
        }

        /// <summary>
        /// the name of the resulting data table
        /// </summary>        
        [Description("the name of the resulting data table"), Category("Static values")]
        public string DataTableName 
        {
            get { return this._dataTableName; }
            set { this._dataTableName = value; }
        }
    }
}
