// Stand-in for the Sage.Data.MetaData registry: a table's metadata is the data layer's own schema (the rows of
// sp_getSchemaData, read from the dictionary tables), one IDataField per column, kept per connection and table.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using Sage.Data.AOF;
using Sage.Data.CRE;

namespace Sage.Data.MetaData
{
    public interface IDataField
    {
        Type DataType { get; }
        bool IsKeyColumn { get; }
        bool Required { get; }
        bool AlphaChoice { get; }
        bool AlphaCapitals { get; }
        bool NumericSigned { get; }
        int CorrespondenceCode { get; }
        int ColumnSize { get; }
        int SectionNumber { get; }
        int AlphaTextType { get; }
        int FieldLength { get; }
        int NumItems { get; }
        int NumericDecimalPlaces { get; }
        string BaseTableName { get; }
        string FieldName { get; }
        string ColumnName { get; }
        string FieldType { get; }
        string ColumnDescription { get; }
        DataSet ListData { get; }
    }

    public interface IMetaDataTable
    {
        IDataField this[string columnName] { get; }
        void GetPrimaryKeys(StringCollection fillMe);
    }

    public class MetaDataLoader
    {
        public enum ConnectionType { Accounting, Company, BestEffort }

        static Hashtable _tables = new Hashtable();

        public IMetaDataTable GetMetaData(string table)
        {
            return GetMetaData(table, ConnectionType.BestEffort);
        }

        public IMetaDataTable GetMetaData(string table, ConnectionType type)
        {
            IConnectionInfo info = CurrentConnectionInfo.GetAccountingInfo();
            if (info == null && type == ConnectionType.BestEffort)
                info = CurrentConnectionInfo.GetSystemInfo();
            if (info == null || string.IsNullOrEmpty(table))
                return null;
            string key = info.ConnectionString + "|" + table.ToUpperInvariant();
            lock (_tables)
            {
                if (!_tables.ContainsKey(key))
                {
                    using (tsDbConnection connection = new tsDbConnection())
                    {
                        connection.ConnectionString = info.ConnectionString;
                        connection.Open();
                        if (!connection.DataBridge.ValidTableName(table))
                            return null;
                        int count;
                        _tables[key] = new MetaDataTable(SystemStoredProcedures.sp_getSchemaData(table, "DATA", connection.DataBridge, out count).Tables[0]);
                    }
                }
                return (IMetaDataTable)_tables[key];
            }
        }

        public static string Description(DataTable table)
        {
            return table.TableName;
        }

        public static string FileName(DataTable table)
        {
            return table.TableName;
        }

        class MetaDataTable : IMetaDataTable
        {
            DataTable _schema;

            public MetaDataTable(DataTable schema) { _schema = schema; }

            public IDataField this[string columnName]
            {
                get
                {
                    foreach (DataRow row in _schema.Rows)
                        if (string.Equals((string)row["ColumnName"], columnName, StringComparison.OrdinalIgnoreCase))
                            return new DataField(row);
                    return null;
                }
            }

            public void GetPrimaryKeys(StringCollection fillMe)
            {
                foreach (DataRow row in _schema.Rows)
                    if (true.Equals(row["IsKeyColumn"]))
                        fillMe.Add((string)row["ColumnName"]);
            }
        }

        class DataField : IDataField
        {
            DataRow _row;

            public DataField(DataRow row) { _row = row; }

            T Get<T>(string name)
            {
                object value = _row.Table.Columns.Contains(name) ? _row[name] : DBNull.Value;
                return value == DBNull.Value ? default(T) : (T)Convert.ChangeType(value, typeof(T));
            }

            public Type DataType { get { return (Type)_row["DataType"]; } }
            public bool IsKeyColumn { get { return Get<bool>("IsKeyColumn"); } }
            public bool Required { get { return Get<bool>("Required"); } }
            public bool AlphaChoice { get { return Get<bool>("AlphaChoice"); } }
            public bool AlphaCapitals { get { return Get<bool>("AlphaCapitals"); } }
            public bool NumericSigned { get { return Get<bool>("NumericSigned"); } }
            public int CorrespondenceCode { get { return Get<int>("CorrespondenceCode"); } }
            public int ColumnSize { get { return Get<int>("ColumnSize"); } }
            public int SectionNumber { get { return Get<int>("SectionNumber"); } }
            public int AlphaTextType { get { return Get<int>("AlphaTextType"); } }
            public int FieldLength { get { return Get<int>("FieldLength"); } }
            public int NumItems { get { return Get<int>("NumItems"); } }
            public int NumericDecimalPlaces { get { return Get<int>("NumericDecimalPlaces"); } }
            public string BaseTableName { get { return Get<string>("BaseTableName"); } }
            public string FieldName { get { return Get<string>("FieldName"); } }
            public string ColumnName { get { return Get<string>("ColumnName"); } }
            public string FieldType { get { return Get<string>("FieldType"); } }
            public string ColumnDescription { get { return Get<string>("ColumnDescription"); } }
            public DataSet ListData { get { return _row["ListData"] as DataSet; } }
        }
    }
}
