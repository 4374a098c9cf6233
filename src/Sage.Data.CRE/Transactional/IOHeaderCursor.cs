/*
 * Presents one virtual header record as a single-row cursor. Field reads and writes go straight to
 * the header by number. Names are resolved through a field schema built from the header's
 * dictionary and header number. Update, ClearFilter and SetFilter are forwarded to the header. A
 * private position of AtStart, Normal or AtEnd decides whether a fetch reaches the header, and
 * only Normal does. The fetch, index, count and change members first require the cursor to be
 * open, and closing drops the header reference.
 */
namespace Sage.Data.CRE.Transactional {

	using System;
	using System.Collections;

	internal class IOHeaderCursor : DataRecordBufferBase, IDataCursor, IDataFilter, IDataChange, IBreakableCursor {
		#region Member Variables

		private IDataConnection _con;
		private CursorState _state;

		private IVirtualHeader _vhead;
		private IOHeaderFieldSchema _fieldSchema;
		private DataIndexSchema _indexSchema;
		
		private CursorPosition _pos;
		#endregion
		
		#region Constructors

		/// <summary>
		/// Casts the object to IVirtualHeader, so any other type fails the cast.
		/// </summary>
		public IOHeaderCursor(IDataConnection con, object o) : this(con, (IVirtualHeader) o) {
		}

		public IOHeaderCursor(IDataConnection con, IVirtualHeader vhead) {
			_con = con;
			_state = CursorState.Normal;
			_vhead = vhead;
			_fieldSchema = new IOHeaderFieldSchema(_vhead.Dictionary, _vhead.HeaderNum);
			// The cursor has no key index; Index reports ordinal 0 of this schema.
			_indexSchema = DataIndexSchema.NoKey();
			_pos = CursorPosition.AtStart;
		}

		#endregion
		#region Helpers

		/// <summary>
		/// Acts only while the state is Normal. It records the new state, drops the header and
		/// raises Closed, so later calls do nothing.
		/// </summary>
		private void Close(CursorState state) {
			if (_state == CursorState.Normal) {
				_state = state;
				_vhead = null;
				if (Closed != null) {
					Closed(this, EventArgs.Empty);
				}
			}
		}

		#endregion

		#region IDataRecordBuffer Members

		public override IDataFieldSchema FieldSchema {
			get { return _fieldSchema; }
		}

		public override Object this[int num] {
			get { return _vhead.GetField(num); }
			set { _vhead.PutField(num, value); }
		}

		public override Object this[String name] {
			get {
				int num = _fieldSchema.GetFieldNum(name);
				return _vhead.GetField(num);
			}
			set {
				int num = _fieldSchema.GetFieldNum(name);
				_vhead.PutField(num, value);
			}
		}

		public override void Clear() {
			// no-op
		}

		#endregion

		#region IDataCursor Members

		public IDataConnection Connection {
			get { return _con; }
		}

		public IDataRecordBuffer RecordBuffer {
			get { return this; }
		}

		public IDataIndexSchema IndexSchema {
			get {
				Validations.OpenCursorState(_state);
				return _indexSchema;
			}
		}

		public CursorState State {
			get { return _state; }
		}

		public int RecordCount {
			get {
				Validations.OpenCursorState(_state);
				return 1;
			}
		}

		public event EventHandler Closed;
		public void Close() {
			Close(CursorState.Closed);
		}

		public int Index {
			get {
				Validations.OpenCursorState(_state);

				return _indexSchema.GetIndexNumByOrdinal(0);
			}
			set {
				Validations.OpenCursorState(_state);
				_indexSchema.GetIndexName(value);
			}
		}

		/// <summary>
		/// From AtStart it moves onto the record and returns the header's fetch result. From Normal
		/// it moves past the end and returns false, and at the end it stays there.
		/// </summary>
		public bool FetchNext() {
			Validations.OpenCursorState(_state);

			switch (_pos) {
				case CursorPosition.AtStart:
					_pos = CursorPosition.Normal;
					return FetchCurrent();
				case CursorPosition.Normal:
					_pos = CursorPosition.AtEnd;
					return false;
				case CursorPosition.AtEnd:
					return false;
				default:
					throw new ApplicationException("Bad cursor position.");
			}
		}

		/// <summary>
		/// Mirrors FetchNext: from AtEnd it moves back onto the record, and from Normal it moves
		/// before it.
		/// </summary>
		public bool FetchPrevious() {
			Validations.OpenCursorState(_state);

			switch (_pos) {
				case CursorPosition.AtStart:
					return false;
				case CursorPosition.Normal:
					_pos = CursorPosition.AtStart;
					return false;
				case CursorPosition.AtEnd:
					_pos = CursorPosition.Normal;
					return FetchCurrent();
				default:
					throw new ApplicationException("Bad cursor position.");
			}
		}

		public bool FetchCurrent() {
			Validations.OpenCursorState(_state);

			switch (_pos) {
				case CursorPosition.AtStart:
					return false;
				case CursorPosition.Normal:
					return _vhead.FetchCurrent(false);
				case CursorPosition.AtEnd:
					return false;
				default:
					throw new ApplicationException("Bad cursor position.");
			}
		}

		/// <summary>
		/// First, last and equal all land on the one record.
		/// </summary>
		public bool FetchFirst() {
			Validations.OpenCursorState(_state);

			_pos = CursorPosition.Normal;
			return FetchCurrent();
		}

		public bool FetchLast() {
			Validations.OpenCursorState(_state);

			_pos = CursorPosition.Normal;
			return FetchCurrent();
		}

		public bool FetchEQ() {
			Validations.OpenCursorState(_state);

			_pos = CursorPosition.Normal;
			return FetchCurrent();
		}

		public void Dispose() {
			Close();
		}

		#endregion

		#region IDataChange Members

		/// <summary>
		/// Only checks that the cursor is open, so no record is added here.
		/// </summary>
		public void Insert() {
			Validations.OpenCursorState(_state);
		}

		public void Update() {
			Validations.OpenCursorState(_state);

			_vhead.Update();
		}

		public void Delete() {
			Validations.OpenCursorState(_state);
		}

		#endregion

		#region IBreakableCursor Members

		public void Break() {
			Close(CursorState.Closed);
		}

		#endregion

		#region IDataFilter Members

		public void ClearFilter() {
			((IVirtualBaseRecord)_vhead).ClearFilter();
		}

		public void SetFilter(ArrayList filters, bool pushDown) {
			((IVirtualBaseRecord)_vhead).SetFilter(filters, pushDown);
		}

		#endregion

		#region Inner Types

		private enum CursorPosition {
			AtStart,
			Normal,
			AtEnd
		}

		#endregion
	}
}
