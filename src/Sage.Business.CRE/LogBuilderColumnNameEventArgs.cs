using System;

namespace Sage.Business.CRE
{
    /// <summary>
    /// Event args used by the LogBuilder to get a column's description.
    /// </summary>	
    public class LogBuilderColumnNameEventArgs : System.EventArgs
    {
        private string _tableName;
        private string _colName;
        private string _colDescription;

        private LogBuilderColumnNameEventArgs() {}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tableName">The table name.</param>
        /// <param name="colName">The column name.</param>
        public LogBuilderColumnNameEventArgs(string tableName, string colName)
        {
            this._tableName = tableName;
            this._colName = colName;
        }

        /// <summary>
        /// The table name.
        /// </summary>
        public string TableName 
        {
            get { return this._tableName; }
        }

        /// <summary>
        /// The column name.
        /// </summary>
        public string ColumnName 
        {
            get { return this._colName; }
        }

        /// <summary>
        /// The column description.
        /// </summary>
        public string ColumnDescription 
        {
            get { return this._colDescription; }
            set { this._colDescription = value; }
        }
    }
}
