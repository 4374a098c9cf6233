/*
 * Cursor whose rows are the dictionary's single FileDef, one row for each position of the
 * manager's file set. Each Fetch method first moves _mgr.Files. GetRowBuffer then takes the
 * FileDef and gives it the FILE_ID from the file buffer at that position. Close releases the file
 * set and the buffer, and raises Closed.
 */
using System;

namespace Sage.Data.CRE.Transactional {
	#region FileDefCursor: DataBuffer

	internal class FileDefCursor: DataBuffer, IDataCursor, IDisposable {
		private CursorState		_state;
		private IDataConnection	_con;
		private IFileManager	_mgr;
		private int				_numFileID;

		#region Constructor

		public FileDefCursor(IDataConnection con, IFileManager mgr): base(typeof(FileDef)) {
			_state    = CursorState.Open;
			_con      = con;
			_mgr      = mgr;
			// The FILE_ID field number is resolved once here so that every fetch can read and
			// write that field by number.
			_numFileID= _mgr.FileBuffer.FieldSchema.GetFieldNum("FILE_ID");
			Clear();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// When navigation failed, the method returns false and leaves the previous row object in
		/// place.
		/// </summary>
		private bool GetRowBuffer(bool nav) {
			if(nav) {
				IVirtualDictionary	iDct= _mgr.Dictionary;
				FileDef				pDef= iDct.GetFileDef();
				pDef.FileID  = _mgr.FileBuffer.GetInt32(_numFileID);
				InternalBufferObject = pDef;
				return true;
			}
			return false;
		}

		#endregion

		#region Properties

		public IDataConnection Connection {
			get {
				return _con;
			}
		}

		public IDataRecordBuffer RecordBuffer {
			get {
				return this;
			}
		}

		public IDataIndexSchema IndexSchema {
			get {
				Validations.OpenCursorState(_state);
				return this;
			}
		}

		public CursorState State {
			get {
				return _state;
			}
		}
		
		public int RecordCount {
			get {
				Validations.OpenCursorState(_state);
				return _mgr.Files.RecordCount;
			}
		}

		public int Index {
			get {
				Validations.OpenCursorState(_state);
				// The reported index is the one at ordinal 0 of this buffer's index schema.
				return GetIndexNumByOrdinal(0);
			}
			set {
				Validations.OpenCursorState(_state);
				base.GetIndexName(value);
			}
		}
		#endregion
		#region Public Methods

		/// <summary>
		/// Only the first call does anything, so Closed fires at most once. The file set must be
		/// closed before _mgr is cleared, because that reference is the only path to it.
		/// </summary>
		public void Close() {
			if(_state == CursorState.Open) {
				_state = CursorState.Closed;
				_mgr.Files.Close();
				_mgr = null;
				CloseBuffer();
				if (Closed != null)
					Closed(this, EventArgs.Empty);
			}
		}
		public event EventHandler Closed;

		public bool FetchNext() {
			Validations.OpenCursorState(_state);
			bool more = _mgr.Files.FetchNext();
			return GetRowBuffer(more);
		}

		public bool FetchPrevious() {
			Validations.OpenCursorState(_state);
			bool more = _mgr.Files.FetchPrevious();
			return GetRowBuffer(more);
		}

		public bool FetchCurrent() {
			Validations.OpenCursorState(_state);
			bool more = _mgr.Files.FetchCurrent();
			return GetRowBuffer(more);
		}

		public bool FetchFirst() {
			Validations.OpenCursorState(_state);
			bool more = _mgr.Files.FetchFirst();
			return GetRowBuffer(more);
		}

		public bool FetchLast() {
			Validations.OpenCursorState(_state);
			bool more = _mgr.Files.FetchLast();
			return GetRowBuffer(more);
		}

		public bool FetchEQ() {
			Validations.OpenCursorState(_state);
			// The key the caller set in this cursor's own FILE_ID field is copied into the
			// manager's file buffer before the lookup, so the search uses that value.
			_mgr.FileBuffer[_numFileID] = this["FILE_ID"];
			bool more = _mgr.Files.FetchEQ();
			return GetRowBuffer(more);
		}

		/// <summary>
		/// Dispose simply calls Close, so disposing an already closed cursor has no effect.
		/// </summary>
		public void Dispose() {
			this.Close();
		}
		#endregion
	}

	#endregion
}
