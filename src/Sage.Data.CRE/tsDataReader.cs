/*
 * Exposes the first table of a DataSet as a forward-only IDataReader. Fill hands in the DataSet,
 * the affected-record count and the connection, and resets the position to before the first row.
 * Read then advances a row index up to a limit that starts at the table's row count and may be
 * lowered through RowSetSize. Typed getters read the current row of Tables[0], check the column
 * index, convert with Convert.ChangeType and turn invalid casts into tsDataReaderException. The
 * schema table is fetched once through a stored procedure on the connection and cached until the
 * next Fill.
 */
using System;
using System.Data;

namespace Sage.Data.CRE
{
	/// <summary>
	/// This is DataReader class of the TDS Data Provider.
	/// </summary>
	/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/ctor/*' />
	public class tsDataReader: IDataReader
	{
		/// <summary>
		/// Read limit: -1 until Fill sees a DataSet, then its first table's row count unless
		/// RowSetSize replaces it.
		/// </summary>
		private int _rowSetSize = -1;
		private int _recordsAffected = 0;
		private DataSet _results = null;
		/// <summary>
		/// Row index into Tables[0]; -1 means before the first row, so getters called before Read
		/// fail on the row lookup.
		/// </summary>
		private int _currentRow = -1;
		/// <summary>
		/// Cached result of GetSchemaTable; Fill clears it so a new result set gets its own schema.
		/// </summary>
		private DataTable _schemaTable = null;
		private tsDbConnection _connection = null;

		#region Public Functions
		
		/// <summary>
		/// Fills the reader with data.
		/// </summary>
		/// <param name="results">The dataset that holds the results</param>
		/// <param name="recordsAffected">The number of records affected in the query.</param>
		/// <param name="connection">The connection that created the reader.</param>
		public void Fill(
			DataSet results, 
			int recordsAffected,
			tsDbConnection connection)
		{
			// Fill can be called again on the same reader: it clears the schema cache and rewinds
			// to before the first row. When results is null the old row limit stays, but Read then
			// returns false anyway.
			this._connection = connection;
			this._schemaTable = null;
			this._results = results;
			this._currentRow = -1;
			this._recordsAffected = recordsAffected;
			if (_results != null)
			{
				// Only the first table's rows are counted, and the getters read only that table; a
				// DataSet with no tables throws here.
				this._rowSetSize = _results.Tables[0].Rows.Count;
			}			
		}

		/// <summary>
		/// This method returns the number of records the data reader
		/// limits itself to. Get and Set.
		/// </summary>
		/// <value>
		/// If at the current row position when 'Read' is called,
		/// the row number is still within the limit, 'Read' returns
		/// true else, 'Read' returns false.
		/// </value>
		public int RowSetSize
		{
			get
			{
				return _rowSetSize;
			}
			set
			{
				// -1 is ignored, so the limit cannot be set back to the unfilled state. Any other
				// value is stored as given, and Read compares against it directly.
				if (value != -1)
				{
					_rowSetSize = value;
				}
			}
		}
		#endregion

		#region IDataReader specific members
		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/RecordsAffected/*' />
		public int RecordsAffected
		{
			get
			{
				return _recordsAffected;
			}
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/IsClosed/*' />
		public bool IsClosed
		{
			get
			{
				return false;
			}
		}
		
		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/NextResult/*' />
		public bool NextResult()
		{
			// Only one result table is exposed, so there is never a next result.
			return false;
		}
		
		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/Close/*' />
		public void Close()
		{
		}
		
		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/Read/*' />
		public bool Read()
		{
			if (_results == null) { return false;}
			// Read succeeds while the next index stays below the limit. With 3 rows, calls move
			// _currentRow from -1 to 0, 1 and 2; the fourth call returns false and leaves it at 2.
			// A limit of 0 makes the first call return false.
			bool flag = _currentRow < (_rowSetSize - 1);
			if (flag)
			{
				_currentRow++;
			}
			return flag;
		}
		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/Depth/*' />
		public int Depth
		{
			get
			{
				return 0;
			}
		}
		
		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetSchemaTable/*' />
		public DataTable GetSchemaTable()
		{
			if (_results == null)
			{
				throw new tsDataReaderException("empty result set.");
			}
			
			// The schema is fetched once per Fill; later calls return the cached table.
			if (_schemaTable != null) 
				return _schemaTable;
			
			int schema = 0;
			// The schema is requested by the first table's name with the literal DATA. The out
			// value is not used, and only the first table of the returned set is kept.
			DataSet schema_set = 
				SystemStoredProcedures.sp_getSchemaData(
				this._results.Tables[0].TableName,
				"DATA", 
				_connection.DataBridge, out schema);
			_schemaTable = schema_set.Tables[0];
			
			return _schemaTable;
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/Dispose/*' />
		public void Dispose()
		{
			// This disposes the DataSet the caller passed to Fill, so that DataSet must not be
			// used after the reader is disposed.
			if (_results != null) 
				_results.Dispose();
		}
		#endregion

		#region IDataRecord specific members
		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetInt32/*' />
		public int GetInt32(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			int result;
			// The column index is checked before the row is touched, so an out-of-range index
			// gives tsDataReaderException rather than the DataRow indexer's exception.
			if (i>=0 && i < _results.Tables[0].Columns.Count)
			{
				try
				{
					// Convert.ChangeType converts rather than unboxes, so a stored long 5 or the
					// string "5" both yield 5. Only InvalidCastException is mapped, as for a
					// DBNull value. A string that does not parse, or a value that overflows,
					// raises Convert's FormatException or OverflowException unchanged.
					result = 
						(int) Convert.ChangeType(
						this._results.Tables[0].Rows[_currentRow][i], 
						typeof(int));
				}
				catch(System.InvalidCastException)
				{
					throw new tsDataReaderException("invalid data type.");
				}
			}
			else 
			{
				throw new tsDataReaderException("index out of range.");
			}
			return result;
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/this[]/*' />
		public object this[string name]
		{
			get
			{
				if (_results == null) { throw new tsDataReaderException("empty result set.");}
				// Name lookup follows the DataRow indexer's rules, so an unknown name raises its
				// ArgumentException rather than tsDataReaderException.
				return this._results.Tables[0].Rows[_currentRow][name];
			}
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/this[]/*' />
		object System.Data.IDataRecord.this[int i]
		{
			get
			{
				if (_results == null) { throw new tsDataReaderException("empty result set.");}
				// Returns the stored object unconverted, DBNull included; an out-of-range i falls
				// to the DataRow indexer's exception.
				return this._results.Tables[0].Rows[_currentRow][i];
			}
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetValue/*' />
		public object GetValue(int i)
		{
			if (_results == null) { throw new tsDataReaderException("empty result set.");}
			return this._results.Tables[0].Rows[_currentRow][i];
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/IsDBNull/*' />
		public bool IsDBNull(int i)
		{
			return false;
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetBytes/*' />
		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			// Binary, character-stream, nested-reader and Guid access are not offered; these
			// methods throw tsDataReaderException on every call.
			throw new tsDataReaderException("function not supported.");
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetByte/*' />
		public byte GetByte(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			byte result;
			// Same pattern as GetInt32; a value above 255, such as 300, raises OverflowException
			// from Convert.
			if (i>=0 && i < _results.Tables[0].Columns.Count)
			{
				try
				{
					result = 
						(byte) Convert.ChangeType(
						this._results.Tables[0].Rows[_currentRow][i], 
						typeof(byte));
				}
				catch(System.InvalidCastException)
				{
					throw new tsDataReaderException("invalid data type.");
				}
			}
			else 
			{
				throw new tsDataReaderException("index out of range.");
			}
			return result;
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetFieldType/*' />
		public Type GetFieldType(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			if (i>=0 && i < _results.Tables[0].Columns.Count)
			{
				// The type comes from the column definition, not from the current row, so it can
				// be read before Read.
				return _results.Tables[0].Columns[i].DataType;
			}
			else 
			{
				throw new tsDataReaderException("index out of range.");
			}
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetDecimal/*' />
		public decimal GetDecimal(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			decimal result;
			if (i>=0 && i < _results.Tables[0].Columns.Count)
			{
				try
				{
					result = 
						(decimal) Convert.ChangeType(
						this._results.Tables[0].Rows[_currentRow][i], 
						typeof(decimal));
				}
				catch(System.InvalidCastException)
				{
					throw new tsDataReaderException("invalid data type.");				
				}
			}
			else 
			{
				throw new tsDataReaderException("index out of range.");
			}
			return result;
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetValues/*' />
		public int GetValues(object[] values)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			// Copies min(values.Length, column count) cells. Example: a 5-slot array and a
			// 3-column row copy 3 values and return 3, leaving slots 3 and 4 untouched; a 2-slot
			// array copies the first 2.
			int size = values.Length;
			object[] collection = _results.Tables[0].Rows[_currentRow].ItemArray;
			size = size<collection.Length?size:collection.Length;
			for (int i=0; i<size; ++i)
			{
				values[i] = collection[i];
			}
			return size;
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetName/*' />
		public string GetName(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			if (i>=0 && i < _results.Tables[0].Columns.Count)
			{
				return _results.Tables[0].Columns[i].ColumnName;
			}
			else 
			{
				throw new tsDataReaderException("index out of range.");
			}
		}
		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/FieldCount/*' />
		public int FieldCount
		{
			get
			{
				// With no DataSet the reader reports zero columns instead of throwing, unlike the
				// getters.
				if (_results == null) {return 0;}
				return _results.Tables[0].Columns.Count;
			}
		}
		
		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetInt64/*' />
		public Int64 GetInt64(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			Int64 result;
			if (i>=0 && i < _results.Tables[0].Columns.Count)
			{
				try
				{
					result = 
						(Int64) Convert.ChangeType(
						this._results.Tables[0].Rows[_currentRow][i], 
						typeof(Int64));
				}
				catch(System.InvalidCastException)
				{
					throw new tsDataReaderException("invalid data type.");
				}
			}
			else 
			{
				throw new tsDataReaderException("index out of range.");
			}
			return result;
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetDouble/*' />
		public double GetDouble(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			double result;
			if (i>=0 && i < _results.Tables[0].Columns.Count)
			{
				try
				{
					result = 
						(double) Convert.ChangeType(
						this._results.Tables[0].Rows[_currentRow][i], 
						typeof(double));
				}
				catch(System.InvalidCastException)
				{
					throw new tsDataReaderException("invalid data type.");
				}
			}
			else 
			{
				throw new tsDataReaderException("index out of range.");
			}
			return result;
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetBoolean/*' />
		public bool GetBoolean(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			bool result;
			if (i>=0 && i < _results.Tables[0].Columns.Count)
			{
				try
				{
					// Convert.ChangeType to bool turns a number into true when it is non-zero and
					// accepts the strings True and False in any case.
					result = 
						(bool) Convert.ChangeType(
						this._results.Tables[0].Rows[_currentRow][i], 
						typeof(bool));
				}
				catch(System.InvalidCastException)
				{
					throw new tsDataReaderException("invalid data type.");
				}
			}
			else 
			{
				throw new tsDataReaderException("index out of range.");
			}
			return result;
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetGuid/*' />
		public Guid GetGuid(int i)
		{
			throw new tsDataReaderException("function not supported.");
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetDateTime/*' />
		public DateTime GetDateTime(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			DateTime result;
			if (i>=0 && i < _results.Tables[0].Columns.Count)
			{
				try
				{
					// Strings are parsed with the current culture's date rules; a numeric cell
					// raises InvalidCastException, reported as invalid data type.
					result = 
						(DateTime) Convert.ChangeType(
						this._results.Tables[0].Rows[_currentRow][i], 
						typeof(DateTime));
				}
				catch(System.InvalidCastException)
				{
					throw new tsDataReaderException("invalid data type.");
				}
			}
			else 
			{
				throw new tsDataReaderException("index out of range.");
			}
			return result;
		}
		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetOrdinal/*' />
		public int GetOrdinal(string name)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			return this._results.Tables[0].Columns[name].Ordinal;
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetDataTypeName/*' />
		public string GetDataTypeName(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			// Returns the CLR type's short name, such as Int32 or String, not a database type
			// name.
			return this._results.Tables[0].Columns[i].DataType.Name;
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetFloat/*' />
		public float GetFloat(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			float result;
			if (i>=0 && i < _results.Tables[0].Columns.Count)
			{
				try
				{
					result = 
						(float) Convert.ChangeType(
						this._results.Tables[0].Rows[_currentRow][i], 
						typeof(float));
				}
				catch(System.InvalidCastException)
				{
					throw new tsDataReaderException("invalid data type.");
				}
			}
			else 
			{
				throw new tsDataReaderException("index out of range.");
			}
			return result;
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetData/*' />
		public IDataReader GetData(int i)
		{
			throw new tsDataReaderException("function not supported.");
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetChars/*' />
		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			throw new tsDataReaderException("function not supported.");
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetString/*' />
		public string GetString(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			if (i>=0 && i < _results.Tables[0].Columns.Count)
			{
				// Every value, DBNull included, is turned into text with ToString, so a null cell
				// yields an empty string rather than an error.
				return this._results.Tables[0].Rows[_currentRow][i].ToString();
			}
			else 
			{
				throw new tsDataReaderException("index out of range.");
			}
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetChar/*' />
		public char GetChar(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			if (i>=0 && i < _results.Tables[0].Columns.Count)
			{
				// Returns the first character of the value's text; a cell whose text is empty,
				// such as DBNull, raises IndexOutOfRangeException.
				return this._results.Tables[0].Rows[_currentRow][i].ToString()[0];
			}
			else 
			{
				throw new tsDataReaderException("index out of range.");
			}
		}

		/// <include file='Namespace.doc.xml' path='doc/members[@name="tsDataReader"]/GetInt16/*' />
		public Int16 GetInt16(int i)
		{
			if (_results == null) 
				throw new tsDataReaderException("empty result set.");
			Int16 result;
			if (i>=0 && i < _results.Tables[0].Columns.Count)
			{
				try
				{
					// As with the other integer getters, values outside -32768 to 32767 raise
					// OverflowException from Convert.
					result = 
						(Int16) Convert.ChangeType(
						this._results.Tables[0].Rows[_currentRow][i], 
						typeof(Int16));
				}
				catch(System.InvalidCastException)
				{
					throw new tsDataReaderException("invalid data type.");
				}
			}
			else 
			{
				throw new tsDataReaderException("index out of range.");
			}
			return result;
		}
		#endregion
	}
}
