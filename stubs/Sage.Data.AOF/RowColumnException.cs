// Stand-in for Sage.Data.AOF.RowColumnException: the error a business rule raises on a row (and column) of a DataTable.
using System;
using System.Data;

namespace Sage.Data.AOF
{
    public class RowColumnException : Exception
    {
        public enum MessageType { Error, Warning }

        public enum MessageHint { None, ProceedCancel }

        public RowColumnException(DataRow row, DataRowAction action)
            : this(row, "", row.RowError, action)
        {
        }

        public RowColumnException(DataRow row, string columnName, string message, DataRowAction action)
            : this(row, columnName, message, action, MessageType.Error, MessageHint.None)
        {
        }

        public RowColumnException(DataRow row, string columnName, string message, DataRowAction action, MessageType type, MessageHint hint)
            : base(message)
        {
            Row = row;
            ColumnName = columnName;
            Action = action;
            Type = type;
            Hint = hint;
        }

        public DataRow Row { get; private set; }
        public string ColumnName { get; private set; }
        public DataRowAction Action { get; private set; }
        public MessageType Type { get; private set; }
        public MessageHint Hint { get; private set; }
    }
}
