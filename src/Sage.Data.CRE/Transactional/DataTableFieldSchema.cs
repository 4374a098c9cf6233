/*
 * Exposes a DataTable's columns as a field schema, in which a field number is the column's ordinal
 * position.
 */
using System;
using System.Data;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Implements DataFieldSchema using an ADO.NET DataTable object.
	/// </summary>
	internal sealed class DataTableFieldSchema : IDataFieldSchema
	{
		private DataTable _table;

		public DataTableFieldSchema(DataTable table)
		{
			_table = table;
		}

		public int FieldCount { get { return _table.Columns.Count; } }
		/// <summary>
		/// Ordinal and field number are the same, so this returns ord unchanged when it is in
		/// range.
		/// </summary>
		public int GetFieldNumByOrdinal( int ord ) { return _table.Columns[ ord ].Ordinal; }
		public string GetFieldTypeName( int num ) { return _table.Columns[ num ].DataType.Name; }

		public bool IsValidFieldName(string name)
		{
			// The name indexer returns null for an unknown column instead of throwing.
			DataColumn dc = _table.Columns[ name ];
			if (dc==null)
				return false;
			return true;
		}

		public int GetFieldNum(string name)
		{
			DataColumn dc = _table.Columns[ name ];
			if (dc != null) 
			{
				return dc.Ordinal;
			}
			throw new IndexOutOfRangeException( string.Format( "Field name {0} is not in this schema.", name ) );
		}

		public string GetFieldName(int num)
		{
			return _table.Columns[ num ].ColumnName;
		}

		public string GetFieldDescription(int num)
		{
			// No separate description is kept, so the column name is returned.
			return _table.Columns[ num ].ColumnName;
		}

		public Type GetFieldType(int num)
		{
			return _table.Columns[ num ].DataType;
		}
	}
}
