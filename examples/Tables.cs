/*
 * Opens a data connection from the connection string in the first argument and scans one table
 * through its DataBridge. It prints the column names on a tab-separated header line, then each row
 * with its values separated by tabs.
 */
using System;
using System.Data;
using Sage.Data.CRE;

namespace Examples
{
    /// <summary>A host of the data provider (parts 001, 005): opens a connection and prints its tables, or one table's rows.</summary>
    static class Tables
    {
        public static int Run(string[] args)
        {
            using (tsDbConnection connection = new tsDbConnection())
            {
                connection.ConnectionString = args[0];
                connection.Open();
                // Without a second argument, the scan reads ZZ_SCHEMA_TABLES; every filter
                // argument is passed empty or null.
                DataTable table = connection.DataBridge.ExecuteScan(args.Length > 1 ? args[1] : "ZZ_SCHEMA_TABLES", "", null, null, null, null, LockAction.None, "");
                foreach (DataColumn column in table.Columns)
                    Console.Write(column.ColumnName + "\t");
                Console.WriteLine();
                foreach (DataRow row in table.Rows)
                    Console.WriteLine(string.Join("\t", Array.ConvertAll(row.ItemArray, Convert.ToString)));
                connection.Close();
            }
            return 0;
        }
    }
}
