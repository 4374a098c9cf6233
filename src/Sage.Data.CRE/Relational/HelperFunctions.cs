
// Helper code appended to the source of every generated stored procedure (see xSQLCompiler.GetHelperCode).
// The SELECT template calls HelperFunctions; the aggregate line the code generator writes calls Aggregates.
namespace Sage.LiveCode.CodeSpace
{
	using System;
	using System.Collections;
	using System.Data;

	/// <summary>
	/// The aggregate functions of a SELECT: each turns the scanned rows into one row holding the result.
	/// </summary>
	internal sealed class Aggregates
	{
		public static void COUNT(DataSet returnvalue)
		{
			DataTable table = returnvalue.Tables[0];
			Replace(returnvalue, "COUNT", typeof(int), table.Rows.Count);
		}

		public static void SUM(DataSet returnvalue, string field)
		{
			object sum = DBNull.Value;
			foreach (object value in Values(returnvalue, field))
				sum = (sum == DBNull.Value ? 0.0 : (double)sum) + Convert.ToDouble(value);
			Replace(returnvalue, "SUM", typeof(double), sum);
		}

		public static void AVG(DataSet returnvalue, string field)
		{
			ArrayList values = Values(returnvalue, field);
			double sum = 0.0;
			foreach (object value in values)
				sum += Convert.ToDouble(value);
			Replace(returnvalue, "AVG", typeof(double), values.Count == 0 ? (object)DBNull.Value : sum / values.Count);
		}

		public static void MIN(DataSet returnvalue, string field)
		{
			Extreme(returnvalue, field, "MIN", -1);
		}

		public static void MAX(DataSet returnvalue, string field)
		{
			Extreme(returnvalue, field, "MAX", 1);
		}

		private static void Extreme(DataSet returnvalue, string field, string name, int sign)
		{
			object result = DBNull.Value;
			foreach (object value in Values(returnvalue, field))
			{
				if (result == DBNull.Value || Comparer.Default.Compare(value, result) * sign > 0)
					result = value;
			}
			DataColumn column = HelperFunctions.FindColumn(returnvalue.Tables[0], field);
			Replace(returnvalue, name, column == null ? typeof(object) : column.DataType, result);
		}

		// the non-null values of the field's column in the scanned rows
		private static ArrayList Values(DataSet returnvalue, string field)
		{
			ArrayList values = new ArrayList();
			DataTable table = returnvalue.Tables[0];
			DataColumn column = HelperFunctions.FindColumn(table, field);
			if (column == null && table.Columns.Count == 1)
				column = table.Columns[0];
			if (column == null)
				throw new DataException(string.Format("Field {0} is not in the result of the scan.", field));
			foreach (DataRow row in table.Rows)
			{
				if (row[column] != DBNull.Value)
					values.Add(row[column]);
			}
			return values;
		}

		private static void Replace(DataSet returnvalue, string name, Type type, object value)
		{
			DataTable result = new DataTable(returnvalue.Tables[0].TableName);
			result.Columns.Add(name, type);
			result.Rows.Add(new object[] { value });
			returnvalue.Tables.Clear();
			returnvalue.Tables.Add(result);
		}
	}

	/// <summary>
	/// What a SELECT does after the scan: DISTINCT, ORDER BY, and the table name a strict COUNT reads.
	/// </summary>
	internal sealed class HelperFunctions
	{
		public static string TableName(string table, Hashtable tableAliasHash, Hashtable parameterHash)
		{
			if (tableAliasHash[table] != null)
				table = (string)tableAliasHash[table];
			return parameterHash.Contains(table) ? (string)parameterHash[table] : table;
		}

		public static DataTable Distinct(DataTable table)
		{
			string[] columns = new string[table.Columns.Count];
			for (int i = 0; i < columns.Length; i++)
				columns[i] = table.Columns[i].ColumnName;
			DataTable result = table.DefaultView.ToTable(true, columns);
			result.TableName = table.TableName;
			return result;
		}

		// ORDER BY "f [ASC|DESC], …": the rows sorted on the named result columns
		public static DataTable Sort(DataTable table, string orderBy)
		{
			if (orderBy.Trim().Length == 0)
				return table;
			ArrayList sort = new ArrayList();
			foreach (string item in orderBy.Split(','))
			{
				string[] words = item.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				DataColumn column = words.Length == 0 ? null : FindColumn(table, words[0]);
				if (column == null)
					return table;
				bool descending = words.Length > 1 && string.Compare(words[words.Length - 1], "DESC", StringComparison.OrdinalIgnoreCase) == 0;
				sort.Add("[" + column.ColumnName.Replace("]", "\\]") + "]" + (descending ? " DESC" : ""));
			}
			table.DefaultView.Sort = string.Join(", ", (string[])sort.ToArray(typeof(string)));
			DataTable result = table.DefaultView.ToTable();
			result.TableName = table.TableName;
			return result;
		}

		// a column by its name, or by the name after its table prefix
		public static DataColumn FindColumn(DataTable table, string field)
		{
			if (table.Columns.Contains(field))
				return table.Columns[field];
			string name = field.Substring(field.LastIndexOf('.') + 1);
			if (table.Columns.Contains(name))
				return table.Columns[name];
			return null;
		}
	}
}
