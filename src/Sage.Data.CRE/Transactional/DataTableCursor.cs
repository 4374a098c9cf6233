/*
 * Presents a DataTable that has a primary key as a record cursor over a DataView, moving forward,
 * backward, to either end or to a key. Each fetch moves a row position in the view and copies that
 * row's values into a detached buffer row. The indexers read and write only that buffer, so the
 * table changes only when a derived cursor writes the buffer back. Index 0 sorts the view by
 * primary key, and filters become DataView row-filter expressions. Close or Break ends the open
 * state once and raises Closed.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;

namespace Sage.Data.CRE.Transactional {

	/// <summary>
	/// DataTable Cursor
	/// </summary>
	internal class DataTableCursor : DataRecordBufferBase, IDataCursor, IBreakableCursor, IDataFilter {

		/// <summary>
		/// Opened until the first Close or Break; after that the view and both schemas are null.
		/// </summary>
		private CursorState _state;

		private IDataConnection _con;
		private DataView _view;
		private int _index;
		/// <summary>
		/// Position in the view: -1 is before the first row and view.Count is past the last;
		/// ValidRowIndex keeps it inside that range.
		/// </summary>
		private int _curRowIndex;

		/// <summary>
		/// Detached row from NewRow that holds the current record's values; edits to it don't reach
		/// the table.
		/// </summary>
		private DataRow _curRowBuffer;

		private DataIndexSchema _indexSchema;
		private DataTableFieldSchema _fieldSchema;

		private EventHandler _closedEvent;

		public DataTableCursor(IDataConnection con, DataTable dt) {
			// FetchEQ's key lookup and the default sort both depend on the primary key, so a table
			// without one is refused.
			if (dt.PrimaryKey.Length == 0) throw new ArgumentException("DataTable requires a primary key.");

			_state = CursorState.Opened;
			_con = con;
			_view = new DataView(dt);
			// With no Sort set, ApplyDefaultSort orders the view by the primary key, and
			// DataView.Find in FetchEQ searches on that order.
			_view.ApplyDefaultSort = true;
			_fieldSchema = new DataTableFieldSchema(_view.Table);

			string[] keyNames = new string[dt.PrimaryKey.Length];
			int[] keyNums = new int[dt.PrimaryKey.Length];
			for (int i = 0; i < keyNames.Length; i++) {
				keyNames[i] = dt.PrimaryKey[i].ColumnName;
				keyNums[i] = _fieldSchema.GetFieldNum(keyNames[i]);
			}
			_indexSchema = DataIndexSchema.PrimaryKeyAndNoKey(keyNames, keyNums);

			_index = 0;
			_curRowIndex = -1;
			// Clear reads _view.Table, so it runs after the view exists, giving the buffer a blank
			// row with the table's columns.
			Clear();
		}

		~DataTableCursor() {
			Close();
		}

		protected DataRow RowBuffer {
			get { return _curRowBuffer; }
		}

		protected DataRow CurrentRow {
			get { return _view[_curRowIndex].Row; }
		}

		/// <summary>
		/// Only the first call made while Opened has any effect, so Close, Break, Dispose and the
		/// finalizer never raise Closed twice; the state passed in tells a normal close from a
		/// break.
		/// </summary>
		private void Close(CursorState state) {
			if (_state == CursorState.Opened) {
				_state = state;
				_indexSchema = null;
				_fieldSchema = null;
				_view = null;
				if (_closedEvent != null) _closedEvent(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns true when the position is on a row; otherwise clamps it to -1 or Count so
		/// navigation can step back in. With 3 rows, FetchNext from row 2 moves to 3, a further
		/// FetchNext gives 4, which is clamped to 3, and one FetchPrevious lands on row 2 again.
		/// </summary>
		private bool ValidRowIndex() {
			int vc = _view.Count;
			if (_curRowIndex > -1 && _curRowIndex < vc)
				return true;

			//Fix index range
			if (_curRowIndex > vc) _curRowIndex = vc; else if (_curRowIndex < -1) _curRowIndex = -1;
			return false;
		}

		/// <summary>
		/// Copies the row's values into the buffer through ItemArray; on an invalid position the
		/// buffer keeps whatever it held before.
		/// </summary>
		private bool GetRowBuffer() {
			if (ValidRowIndex()) {
				_curRowBuffer.ItemArray = CurrentRow.ItemArray;
				return true;
			}
			return false;
		}


		#region IDataCursor Members

		public IDataConnection Connection {
			get { return _con; }
		}

		public IDataRecordBuffer RecordBuffer {
			get { return this; }
		}

		/// <summary>
		/// IndexDefinition of this cursor.
		/// </summary>
		public IDataIndexSchema IndexSchema {
			get {
				Validations.OpenCursorState(_state);
				return _indexSchema;
			}
		}

		public CursorState State {
			get { return _state; }
		}

		/// <summary>
		/// Index number being used on this cursor.
		/// </summary>
		public int Index {
			get {
				Validations.OpenCursorState(_state);
				return _index;
			}
			set {
				Validations.OpenCursorState(_state);
				// The lookup's result is discarded; the call runs against the schema before the
				// new index number is stored.
				_indexSchema.GetIndexName(value);
				_index = value;
				// Index 0 sorts the view by primary key; any other index turns the default sort
				// off, so rows appear in table order.
				if (_index == 0) _view.ApplyDefaultSort = true; else _view.ApplyDefaultSort = false;
			}
		}

		public int RecordCount {
			get {
				Validations.OpenCursorState(_state);
				return _view.Count;
			}
		}

		/// <summary>
		/// Close the cursor.  Removes underlying data coupling,
		/// Cursor object is still valid, just not the data.
		/// </summary>
		public void Close() {
			Close(CursorState.Closed);
		}

		public event EventHandler Closed {
			add { _closedEvent += value; }
			remove { _closedEvent -= value; }
		}

		/// <summary>
		/// Fetch next record, Ignore to current record inclusive.
		/// </summary>
		/// <returns>True if there is some data after Fetching, False if Eof</returns>
		public bool FetchNext() {
			Validations.OpenCursorState(_state);
			// The position starts at -1, so the first FetchNext on a new cursor lands on the first
			// row, like FetchFirst.
			_curRowIndex++;
			return GetRowBuffer();
		}

		/// <summary>
		/// Fetch previous record.
		/// </summary>
		/// <returns>True if there is some data after Fetching, False if Bof</returns>
		public bool FetchPrevious() {
			Validations.OpenCursorState(_state);
			_curRowIndex--;
			return GetRowBuffer();
		}

		/// <summary>
		/// Fetch the current record.
		/// </summary>
		/// <returns>True if there is some data after Fetching, False if Eof</returns>
		/// <remarks>Typically used only after lookup on the key field.</remarks>
		public bool FetchCurrent() {
			Validations.OpenCursorState(_state);
			// Re-reads the row at the current position, such as the one FetchEQ found, overwriting
			// any unsaved edits in the buffer.
			return GetRowBuffer();
		}

		/// <summary>
		/// Fetch first record.
		/// </summary>
		public bool FetchFirst() {
			Validations.OpenCursorState(_state);
			_curRowIndex = 0;
			return GetRowBuffer();
		}

		/// <summary>
		/// Fetch last record.
		/// </summary>
		public bool FetchLast() {
			Validations.OpenCursorState(_state);
			// On an empty view this is -1, so GetRowBuffer returns false.
			_curRowIndex = _view.Count - 1;
			return GetRowBuffer();
		}

		/// <summary>
		/// Fetch record with matching key.
		/// </summary>
		public bool FetchEQ() {
			Validations.OpenCursorState(_state);
			Validations.NoKeyNotAllowed(_index);

			// Key values come from the buffer, so callers set the key fields through the indexer
			// first. Find returns -1 when nothing matches, which leaves the position before the
			// first row and returns false.
			DataColumn[] cols = _view.Table.PrimaryKey;
			object[] keys = new object[cols.Length];
			for (int i = 0; i < cols.Length; i++) {
				keys[i] = this[cols[i].Ordinal];
			}
			_curRowIndex = _view.Find(keys);
			return GetRowBuffer();
		}

		#endregion


		#region IDisposable Members

		public void Dispose() {
			Close();
		}

		#endregion


		#region IDataRecord Members

		public override IDataFieldSchema FieldSchema {
			get { return _fieldSchema; }
		}

		/// <summary>
		/// Field access always goes to the buffer, never to the table row.
		/// </summary>
		public override object this[int i] {
			get { return _curRowBuffer[i]; }
			set { _curRowBuffer[i] = value; }
		}

		public override object this[string name] {
			get { return _curRowBuffer[name]; }
			set { _curRowBuffer[name] = value; }
		}

		public override void Clear() {
			// A fresh row with the table's column defaults; it is not added to the table.
			_curRowBuffer = _view.Table.NewRow();
		}

		#endregion

		#region IBreakableCursor Members

		public void Break() {
			// Ends the cursor like Close but records the Broken state.
			Close(CursorState.Broken);
		}

		#endregion


		#region IDataFilter Members

		public void ClearFilter() {
			// An empty RowFilter shows every row again.
			_view.RowFilter = string.Empty;
		}

		public void SetFilter(ArrayList filterList, bool pushDown) {
			// Builds a RowFilter expression from ValueFilter terms in list order: field, operator,
			// value, then the term's connector. Strings are single-quoted with embedded quotes
			// doubled, dates are wrapped in #, and other values are appended as text. For fields
			// QTY and NAME, the terms (QTY GreaterThan 5, And) and (NAME NotLike "O'B*", None)
			// give QTY > 5 AND NOT NAME LIKE 'O''B*'.
			StringBuilder filter = new StringBuilder();
			int count = filterList.Count;
			for (int i = 0; i < count; i++) {
				ValueFilter value = (ValueFilter)filterList[i];
				// NotLike puts NOT in front of the field name and then uses the same LIKE operator
				// as Like.
				if (value.Operator == FilterCompareOperator.NotLike)
					filter.Append("NOT ");
				filter.Append(_fieldSchema.GetFieldName(value.FieldNumber));
				switch (value.Operator) {
					case FilterCompareOperator.Equal:
						filter.Append(" = ");
						break;
					case FilterCompareOperator.GreaterThanOrEqual:
						filter.Append(" >= ");
						break;
					case FilterCompareOperator.GreaterThan:
						filter.Append(" > ");
						break;
					case FilterCompareOperator.LessThanOrEqual:
						filter.Append(" <= ");
						break;
					case FilterCompareOperator.Like:
					case FilterCompareOperator.NotLike:
						filter.Append(" LIKE ");
						break;
					case FilterCompareOperator.LessThan:
						filter.Append(" < ");
						break;
					case FilterCompareOperator.NotEqual:
						filter.Append(" <> ");
						break;
				}
				// A value that is a field number compares two columns, such as QTY > MINQTY.
				if (value.ValueIsFieldNumber) {
					filter.Append(_fieldSchema.GetFieldName((int)value.Value));
				}
				else {
					switch (value.Value.GetType().ToString()) {
						case "System.String":
							filter.AppendFormat("'{0}'", value.Value.ToString().Replace("'", "''"));
							break;

						case "System.DateTime":
							filter.AppendFormat(CultureInfo.InvariantCulture, "#{0}#", value.Value);	// Note: For some reason, DataView doesn't need escape characters
							break;

						default:
							filter.Append(Convert.ToString(value.Value, CultureInfo.InvariantCulture));
							break;
					}
				}
				// Terms are not parenthesised, so DataView's usual precedence of AND over OR
				// decides how mixed connectors group.
				switch (value.Connector) {
					case FilterConnector.None:
						break;

					case FilterConnector.And:
						filter.Append(" AND ");
						break;

					case FilterConnector.Or:
						filter.Append(" OR ");
						break;
				}
			}
			// Setting RowFilter re-evaluates the view, so RecordCount and the meaning of each
			// position change, while the current position itself is not reset.
			_view.RowFilter = filter.ToString();
		}

		#endregion
	}
}
