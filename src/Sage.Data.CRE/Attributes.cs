using System;
using System.Collections;
using System.Collections.Generic;

namespace Sage.Data.CRE
{
    /// <summary>
    /// Method attribute for storing the original query in source code.
    /// Allows defining the stored procedure method for one query but processing
    /// an entirely different query. For example, EXTERNAL_LAST_SORT that queries
    /// memory but can be handled correctly by being passed to the database.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class StoredProcedureOriginalQueryAttribute : Attribute
    {
        private string _sourceProcedureOriginalQuery = "";

        /// <summary>
        /// inherited from System.Attribute
        /// </summary>
        /// <param name="query"></param>
        public StoredProcedureOriginalQueryAttribute(string query)
        {
            _sourceProcedureOriginalQuery = query;
        }

        /// <summary>
        /// The original query used to generate this method
        /// </summary>
        public string OriginalQuery
        {
            get
            {
                return _sourceProcedureOriginalQuery;
            }
        }
    }

    /// <summary>
    /// Method attribute for storing the name of the xSQL table that this method is
    /// implemented for. (for validation while throwing exceptions)
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class StoredProcedureTableNameAttribute : Attribute
    {
        private string _storedProcedureTableName = "";

        /// <summary>
        /// inherited from System.Attribute
        /// </summary>
        /// <param name="name"></param>
        public StoredProcedureTableNameAttribute(string name)
        {
            _storedProcedureTableName = name;
        }

        /// <summary>
        /// The name of a table used in an SQL query for this method.
        /// </summary>
        public string StoredProcedureTableName
        {
            get
            {
                return _storedProcedureTableName;
            }
        }
    }

    /// <summary>
    /// Method attribute for storing the aliased columns in a stored procedure query
    /// and the columns they are aliased to
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class StoredProcedureAliasInformationAttribute : Attribute
    {
        private Dictionary<string, string> _aliasColumnsToActualColumns = new Dictionary<string, string>();
        private Dictionary<string, string> _aliasTablesToActualTables = new Dictionary<string, string>();

        /// <summary>
        /// inherited from System.Attribute
        /// </summary>
        /// <param name="aliasedColumns"></param>
        /// <param name="originalColumns"></param>
        /// <param name="aliasTableNames"></param>
        /// <param name="originalTableNames"></param>
        public StoredProcedureAliasInformationAttribute(string[] aliasedColumns, string[] originalColumns,
            string[] aliasTableNames, string[] originalTableNames)
        {
            if (aliasedColumns == null)
                throw new ArgumentNullException("aliasedColumns");

            if (originalColumns == null)
                throw new ArgumentNullException("originalColumns");

            if (aliasTableNames == null)
                throw new ArgumentNullException("aliasTableNames");

            if (originalTableNames == null)
                throw new ArgumentNullException("originalTableNames");

            if (aliasedColumns.Length != originalColumns.Length)
                throw new ArgumentOutOfRangeException("aliasedColumns or originalColumns");

            if (aliasTableNames.Length != originalTableNames.Length)
                throw new ArgumentOutOfRangeException("aliasTableNames or originalTableNames");

            for (int i = 0; i < aliasedColumns.Length; ++i)
            {
                _aliasColumnsToActualColumns.Add(aliasedColumns[i], originalColumns[i]);
            }

            for (int i = 0; i < aliasTableNames.Length; ++i)
            {
                _aliasTablesToActualTables.Add(aliasTableNames[i], originalTableNames[i]);
            }
        }

        /// <summary>
        /// The actual column collection for the stored procedure
        /// </summary>
        public Dictionary<string, string> AliasToActualColumnNames
        {
            get { return _aliasColumnsToActualColumns; }
        }

        /// <summary>
        /// The actual tables collection for the stored procedure
        /// </summary>
        public Dictionary<string, string> AliasToActualTableNames
        {
            get { return _aliasTablesToActualTables; }
        }

        /// <summary>
        /// Gets the actual column name
        /// </summary>
        /// <param name="aliasColumnName">The alias column name to get back the actual column name</param>
        /// <returns>The actual column name from the real stored procedure</returns>
        public string GetActualColumnName(string aliasColumnName)
        {
            string actualColumn = aliasColumnName;

            if (_aliasColumnsToActualColumns.ContainsKey(aliasColumnName))
                actualColumn = _aliasColumnsToActualColumns[aliasColumnName];

            return actualColumn;
        }

        /// <summary>
        /// Gets the actual table name
        /// </summary>
        /// <param name="aliasedTableName">The aliased table name</param>
        /// <returns>The actual table name</returns>
        public string GetActualTableName(string aliasedTableName)
        {
            string actualTable = aliasedTableName;

            if (_aliasTablesToActualTables.ContainsKey(aliasedTableName))
                actualTable = _aliasTablesToActualTables[aliasedTableName];

            return actualTable;
        }

        /// <summary>
        /// Gets the actual column name minus the table name. Example: ARCUS.NAME -> NAME
        /// </summary>
        /// <param name="aliasColumnName">The alias column name to get back the actual column name</param>
        /// <returns>The actual column name from the real stored procedure</returns>
        public string GetOnlyActualColumnName(string aliasColumnName)
        {
            string actualColumn = aliasColumnName;

            if (_aliasColumnsToActualColumns.ContainsKey(aliasColumnName))
            {
                actualColumn = _aliasColumnsToActualColumns[aliasColumnName];

                if (actualColumn.Contains("."))
                    actualColumn = actualColumn.Split('.')[1];
            }

            return actualColumn;
        }

        /// <summary>
        /// Gets the actual table name with the aliased coolumn name
        /// </summary>
        /// <param name="aliasedColumnName">The column name. Must be in form ARCUS.NAME</param>
        /// <returns>The table name related to the column</returns>
        public string GetTrueActualTableName(string aliasedColumnName)
        {
            string returnValue = "";

            if (_aliasColumnsToActualColumns.ContainsKey(aliasedColumnName))
            {
                string columnName = _aliasColumnsToActualColumns[aliasedColumnName];
                if (columnName.Contains("."))
                {
                    returnValue = GetActualTableName(columnName.Split('.')[0]);
                }
            }

            return returnValue;
        }
    }

    /// <summary>
    /// Method attribute for storing the format of the call string to the stored procedure
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class StoredProcedureCallAttribute : Attribute
    {
        private string _callFormat;

        /// <summary>
        /// inherited from System.Attriute
        /// </summary>
        /// <param name="callformat">The format of the call string to the stored procedure</param>
        public StoredProcedureCallAttribute(string callformat)
        {
            _callFormat = callformat;
        }

        /// <summary>
        /// The format of the call to the stored procedure
        /// </summary>
        public string CallFormat
        {
            get
            {
                return _callFormat;
            }
        }
    }

    /// <summary>
    /// Method attribute for storing the list of columns that a stored procedure returns
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class StoredProcedureColumnsAttribute : Attribute
    {
        private ArrayList _columns;

        /// <summary>
        /// inherited from System.Attribute
        /// </summary>
        /// <param name="columnNames">The list of columns to store</param>
        public StoredProcedureColumnsAttribute(string[] columnNames)
        {
            _columns = new ArrayList(columnNames);
        }
        
        /// <summary>
        /// The arraylist of columns returned by the stored procedure
        /// </summary>
        public ArrayList Columns
        {
            get
            {
                return _columns;
            }
        }
    }
}
