/*
 * Read-only cursor over the file list that a FileScanner returns when the cursor is built,
 * exposing each entry as a row of id, full name, directory, base name, extension and tag. The
 * fetch methods move a zero-based row index, and GetRowBuffer turns the entry at that index into
 * the DataBuffer's current record; a row's ID is its index plus one. Close drops the file list and
 * raises Closed, and Dispose just calls Close.
 */
using System;
using System.IO;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// IDataCursor implementation for retrieving directory, filename, and extension information.
	/// </summary>
	/// 
	internal class FileScanCursor : DataBuffer, IDataCursor, IDisposable
	{
		//
		// Static types
		//

		private struct FileScanBuffer
		{
			[Field("FILE_ID", 1, Key = true)]
			public int FileID;

			[Field("FULLNAME", 2)]
			public string FullName;

			[Field("DIRECTORY", 3)]
			public string Directory;

			[Field("FILENAME", 4)]
			public string FileName;

			[Field("EXTENSION", 5)]
			public string Extension;

			[Field("TAG", 6, Internal = true)]
			public object[] Tag;
		}

		//
		// Class members
		//

		private IDataConnection _con;
		private CursorState _state;
		private FileScanInfo[] _files;
		private int _curRowIndex;

		//
		// Construction and initialization
		//

		public FileScanCursor(IDataConnection con, FileScanner scanner) :
			base(typeof(FileScanBuffer))
		{
			_con = con;
			_state = CursorState.Open;
			// -1 means before the first row, so the first FetchNext lands on index 0.
			_curRowIndex = -1;
			_files = scanner.Scan();
		}

		//
		// Private methods
		//

		private bool ValidRowIndex()
		{
			int recCount = _files.Length;

			if (_curRowIndex > -1 && _curRowIndex < recCount)
			{
				return true;
			}

			// Out-of-range indexes are pulled back to one step past either end. With 3 files, an
			// index of 5 becomes 3, and a following FetchPrevious returns the last row (index 2)
			// instead of stepping through empty positions.
			if (_curRowIndex > recCount)
			{
				_curRowIndex = recCount;
			}
			else if (_curRowIndex < -1)
			{
				_curRowIndex = -1;
			}

			return false;
		}

		private bool GetRowBuffer()
		{
			if (ValidRowIndex())
			{
				string file = _files[_curRowIndex].File;
				string name = Path.GetFileName(file);
				string extension = Path.GetExtension(file);

				FileScanBuffer buf = new FileScanBuffer();
				buf.FileID = _curRowIndex + 1;						// 1-based
				buf.FullName = file;
				buf.Directory = Path.GetDirectoryName(file);
				// Removes the last occurrence of the extension, so for a.b.txt the name is a.b,
				// and Extension is txt without the dot.
				buf.FileName = name.Remove(name.LastIndexOf(extension), extension.Length);
				buf.Extension = extension.TrimStart('.');
				buf.Tag = _files[_curRowIndex].Tag;
				InternalBufferObject = buf;

				return true;
			}

			return false;
		}

		#region IDataCursor Members

		//
		// IDataCursor implementation
		//

		public IDataConnection Connection
		{
			get { return _con; }
		}

		public IDataRecordBuffer RecordBuffer
		{
			get { return this; }
		}

		public IDataIndexSchema IndexSchema
		{
			get
			{
				Validations.OpenCursorState(_state);
				return this;
			}
		}

		public CursorState State
		{
			get { return _state; }
		}

		public int RecordCount
		{
			get
			{
				Validations.OpenCursorState(_state);
				return _files.Length;
			}
		}

		public int Index
		{
			get
			{
				Validations.OpenCursorState(_state);
				return GetIndexNumByOrdinal(0);
			}

			set
			{
				Validations.OpenCursorState(_state);
				GetIndexName(value);
			}
		}

		public void Close()
		{
			// Only an open cursor changes state, so a second Close or Dispose does nothing, and
			// Closed is raised at most once.
			switch (_state)
			{
				case CursorState.Open:
					_state = CursorState.Closed;
					_files = null;
					if (Closed != null)
					{
						Closed(this, EventArgs.Empty);
					}
					break;
			}
		}

		public event EventHandler Closed;

		public bool FetchNext()
		{
			Validations.OpenCursorState(_state);
			_curRowIndex++;
			return GetRowBuffer();
		}

		public bool FetchPrevious()
		{
			Validations.OpenCursorState(_state);
			_curRowIndex--;
			return GetRowBuffer();
		}

		public bool FetchCurrent()
		{
			Validations.OpenCursorState(_state);
			return GetRowBuffer();
		}

		public bool FetchFirst()
		{
			Validations.OpenCursorState(_state);
			_curRowIndex = 0;
			return GetRowBuffer();
		}

		public bool FetchLast()
		{
			Validations.OpenCursorState(_state);
			_curRowIndex = _files.Length - 1;
			return GetRowBuffer();
		}

		public bool FetchEQ()
		{
			Validations.OpenCursorState(_state);
			// Uses the FILE_ID already placed in the record buffer, so ID 1 maps back to index 0.
			_curRowIndex = (int)this["FILE_ID"] - 1;
			return GetRowBuffer();
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Close();
		}

		#endregion
	}
}
