using System;
using System.Data;

namespace Sage.Business.CRE
{
    /// <summary>
    /// Event args used by the LogBuilder to get a formatted column value.
    /// </summary>
    public class LogBuilderValueLookUpEventArgs : System.EventArgs
    {

        private string _tableName;
        private string _colName;
        private string _valueToLookUp;
        private string _returnValue;

        private LogBuilderValueLookUpEventArgs() {}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tableName">The name of the DataTable.</param>
        /// <param name="colName">The column name.</param>
        /// <param name="valueToLookUp">The value to look up and retrieve its formatted value.</param>
        public LogBuilderValueLookUpEventArgs(string tableName, string colName, string valueToLookUp)
        {
            this._tableName = tableName;
            this._colName = colName;
            this._valueToLookUp = valueToLookUp;
        }

        /// <summary>
        /// The DataTable name.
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
        /// The value to look up.
        /// </summary>
        public string ValueToLookUp 
        {
            get { return this._valueToLookUp; }
        }

        /// <summary>
        /// The formatted return value.
        /// </summary>
        public string ReturnValue 
        {
            get { return this._returnValue; }
            set { this._returnValue = value; }
        }
    }
}
