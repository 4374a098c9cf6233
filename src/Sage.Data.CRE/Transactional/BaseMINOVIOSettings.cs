using System;
using System.Data;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Base implementation of ISTOSettings.
	/// </summary>
	public abstract class BaseMINOVIOSettings : ISTOSettings
	{
		/// <summary>
		/// DataTable that holds schema and data for this class.
		/// </summary>
		protected DataTable table;

		#region Constructor
		/// <summary>
		/// Prepares this object for use with a DataTable.
		/// Caller is responsible for filling in the DataTable schema
		/// </summary>
		/// <param name="tableName">Name of derived class DataTable</param>
		public BaseMINOVIOSettings(string tableName)
		{
			table = new DataTable(tableName);
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// Use DataTable to set schema
		/// </summary>
		/// <param name="columns">Array of columns in order, e.g. {myNameCol, myTypeCol}</param>
		protected void SetTableSchema(DataColumn[] columns)
		{
			table.Columns.AddRange(columns);
		}

		/// <summary>
		/// Use DataTable to set primary key
		/// </summary>
		/// <param name="key">Array of columns in order, e.g. {myNameCol, myTypeCol}</param>
		protected void SetPrimaryKey(DataColumn[] key)
		{
			table.PrimaryKey = key;
		}
		#endregion

		#region ISTOSettings members

		/// <value>Name of the underlying DataTable.
		/// For example, "FLD_TS_FIELDS".</value>
		public string TableName
		{
			get { return table.TableName; }
		}

		/// <value>The DataTable holding this class's schema and data</value>
		public DataTable Table
		{
			get { return table; }
		}

		/// <summary>
		/// Calls derived implementation to load data from the source
		/// into the DataTable.
		/// </summary>
		public void Load()
		{
			try
			{
				table.Clear();
				table.BeginLoadData();
				LoadFromSource(table);
			}
			finally
			{
				table.EndLoadData();
			}
		}

		/// <summary>
		/// Call derived implementation to save data in the
		/// DataTable to its source.
		/// </summary>
		public void Save()
		{
			SaveToSource(table);
		}
		#endregion

		/// <summary>
		/// Load data from source into the DataTable
		/// </summary>
		/// <param name="table">A correctly configured DataTable, 
		/// just cleared, and inside a BeginLoadData() block.</param>
		protected abstract void LoadFromSource(DataTable table);

		/// <summary>
		/// Save data in the DataTable to some source.
		/// </summary>
		/// <param name="table">A correctly configured DataTable, with changed/added data.</param>
		protected abstract void SaveToSource(DataTable table);
	}
}
