/*
 * Base cursor that walks rows spread over a sequence of files. The file manager moves between
 * files, and inside the current file a 1-based index runs from 1 to NumItems, with _endIndex one
 * past the last row. Subclasses supply NumItems and GetRowBuffer, which fills the row for the
 * current index; the base versions report nothing. MoveFile skips empty files so that fetches land
 * only on real rows. FetchNext also applies an optional filter list and takes a shortcut straight
 * to one file when the first filter is an equality test on FILE_ID.
 */
using System;
using System.Collections;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Base cursor class for Estimating. Handles cursor-to-file iteration, no storage!
	/// </summary>
	internal class BaseDataCursor : DataBuffer, IDataCursor, IDisposable, IDataFilter
	{
		#region Protected vars / elements
		/// <summary>
		/// CursorPosition enumeration
		/// </summary>
		protected enum CursorPosition
		{
			AtStart = 0,
			Normal = 1,
			AtEnd = 2
		}
		protected CursorState _state;
		protected IDataConnection _con;
		/// <summary>
		/// Field number of FILE_ID in the file manager's buffer; filter field numbers are also
		/// compared against it.
		/// </summary>
		protected int _numFileID;
		/// <summary>
		/// 1-based position inside the current file; a row is current when 1 &lt;= _curIndex &lt;
		/// _endIndex.
		/// </summary>
		protected int _curIndex;
		/// <summary>
		/// NumItems + 1 for the current file, so a value of 1 means the file has no rows.
		/// </summary>
		protected int _endIndex;
		/// <summary>
		/// Where navigation stands in the whole file sequence; AtStart and AtEnd mean that no row
		/// is current.
		/// </summary>
		protected CursorPosition _curPos;
		protected IFileManager _mgr;
		/// <summary>
		/// Name of the field that holds the row's index; FetchEQ reads it to restore _curIndex.
		/// </summary>
		protected string _indexer;
		/// <summary>
		/// Set while the FILE_ID shortcut keeps FetchNext inside one file; reaching that file's end
		/// clears it and ends the walk.
		/// </summary>
		protected bool _navSpecial;
		/// <summary>
		/// ValueFilter entries applied by FetchNext; null lets every row through.
		/// </summary>
		protected ArrayList _filterList;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="type">Of type Type.</param>
		public BaseDataCursor (Type type) : base (type) {}
		#endregion

		#region Protected methods
		/// <summary>
		/// NumItems property
		/// </summary>
		protected virtual int NumItems 
		{
			get 
			{ 
				// With zero rows per file, MoveFile treats every file as empty in the base class.
				return 0; 
			}
		}

		/// <summary>
		/// GetRowBuffer method
		/// </summary>
		/// <param name="nav">Of type bool.</param>
		/// <returns>Returns a boolean response.</returns>
		protected virtual bool GetRowBuffer (bool nav)
		{
			// don't have to throw exception - by definition no pseudo files
			return false;
		}

		/// <summary>
		/// MoveFile method
		/// </summary>
		/// <param name="forward">Of type bool.</param>
		/// <returns>Returns a boolean response.</returns>
		protected bool MoveFile (bool forward)
		{
			// Keeps stepping while the file it lands on has no rows (_endIndex == 1). Moving
			// forward lands on index 1 and moving back lands on the last index; for example,
			// moving back into a file of 4 rows gives _endIndex 5 and _curIndex 4. Running off
			// either end sets AtEnd or AtStart and returns false.
			bool ret = false;
			if (forward)
			{
				// loop handles pseudo (empty) files
				do 
				{
					if (ret = _mgr.Files.FetchNext ())
					{
						_curPos = CursorPosition.Normal;
						_endIndex = this.NumItems+1;
						_curIndex = 1;
					}
					else
					{
						_curPos = CursorPosition.AtEnd;
					}
						
				} while (ret && _endIndex == 1);
			}
			else
			{
				// loop handles pseudo (empty) files
				do 
				{
					if (ret = _mgr.Files.FetchPrevious ())
					{
						_curPos = CursorPosition.Normal;
						_endIndex = this.NumItems+1;
						_curIndex = _endIndex-1;
					}
					else
					{
						_curPos = CursorPosition.AtStart;
					}
						
				} while (ret && _endIndex == 1);
			}
			return ret;
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Connection property
		/// </summary>
		public IDataConnection Connection 
		{
			get { return _con; }
		}

		/// <summary>
		/// RecordBuffer property, satisfies IDataRecordBuffer implementation
		/// </summary>
		public IDataRecordBuffer RecordBuffer 
		{
			get { return this; }
		}

		/// <summary>
		/// IndexSchema property, satisfies IDataIndexSchema implementation
		/// </summary>
		public IDataIndexSchema IndexSchema 
		{
			get
			{
				Validations.OpenCursorState (_state);
				return this;
			}
		}
		
		/// <summary>
		/// State property
		/// </summary>
		public CursorState State 
		{
			get { return _state; }
		}

		/// <summary>
		/// RecordCount property
		/// </summary>
		public int RecordCount 
		{
			get 
			{
				// don't have to handle no pseudo files - by definition no pseudo files
				
				// test cursor state
				Validations.OpenCursorState (_state);
				
				// save current position, need to restore later
				int id = GetInt32 (1), index = GetInt32 (2);
				// Sums NumItems over all files without applying any filter; files of 3, 0 and 5
				// rows give 8.
				int count = 0;
				// navigate to file
				bool hit = _mgr.Files.FetchFirst ();
				while (hit)
				{
					count += this.NumItems;
					hit = _mgr.Files.FetchNext ();
				}
				// restore cursor to original state
				PutInt32 (1, id);
				PutInt32 (2, index);
				this.FetchEQ ();
				// return count
				return count;
			}
		}

		/// <summary>
		/// Index property.
		/// </summary>
		public int Index 
		{
			get 
			{
				Validations.OpenCursorState (_state);
				return this.GetIndexNumByOrdinal (0);
			}
			set
			{
				Validations.OpenCursorState (_state);
				this.GetIndexName (value);
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Close method. Closes resources associated with this cursor.
		/// </summary>
		public void Close ()
		{
			// Only an open cursor is closed, so a second call does nothing and Closed is raised
			// once.
			if (_state == CursorState.Open) 
			{
				// set state
				_state = CursorState.Closed;
				// close file manager resources
				_mgr.Close ();
				_mgr = null;
				// close buffer resources
				this.CloseBuffer ();
				// raise event on list of breakable cursors to close
				if (Closed != null) Closed (this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Closed method, event
		/// </summary>
		public event EventHandler Closed = null;
		
		
		/// <summary>
		/// FetchNext method
		/// </summary>
		/// <returns>Returns a boolean response.</returns>
		public bool FetchNext ()
		{
			// File Ids are special, handle here:
			int tempId = 0;
			// When SetFileIdMode finds an equality filter on FILE_ID, the cursor jumps straight to
			// that file with FetchEQ and sets _navSpecial so the walk stops at that file's end.
			if (!_navSpecial && SetFileIdMode(ref tempId))
			{
				// FetchEQ reads both FILE_ID and the index field from this buffer, so both are set
				// here to start at the first row of that file.
				this["FILE_ID"] = tempId;
				this[_indexer] = 1;
				// If the first row reached fails the filter, the recursive FetchNext goes on
				// inside the same file, because _navSpecial is now set.
				_navSpecial = true;

				// Attempt to fetch it, because we know it is the only result we need
				return (FetchEQ() && (PassesFilter(true) || FetchNext()));
			}

			bool result = false;
			do
			{
				Validations.OpenCursorState (_state);
				// Repeats until a row passes the filter or movement fails.
				switch (_curPos)
				{
					case CursorPosition.AtStart:
						result = this.MoveFile (true);
						break;
					case CursorPosition.Normal:
						_curIndex++;
						if (_curIndex < _endIndex)
						{
							result = true;
						}
						else if (_navSpecial)
						{
							// In the FILE_ID shortcut, the end of the one file ends the walk
							// instead of moving on, and the flag is cleared for the next pass.
							result = false;
							_navSpecial = false;
						}
						else
						{
							result = MoveFile (true);
						}
						break;
					// Nothing moves past the end, so result stays false.
					case CursorPosition.AtEnd:
						// do nothing
						break;
				}
			}
			while (result && !PassesFilter(result));

			// return whether or not movement worked (record found or not)
			return GetRowBuffer(result);
		}

		/// <summary>
		/// FetchPrevious method
		/// </summary>
		/// <returns>Returns a boolean response.</returns>
		public bool FetchPrevious ()
		{
			// Unlike FetchNext, moving backward applies no filter.
			bool result = false;
			Validations.OpenCursorState (_state);
			switch (_curPos)
			{
				case CursorPosition.AtStart:
					result = this.MoveFile (false);
					break;
				case CursorPosition.Normal:
					_curIndex--;
					// Index 1 is the first row, so 0 means the cursor has left this file.
					if (_curIndex > 0)
					{
						result = true;
					}
					else
					{
						result = MoveFile (false);
					}
					break;
				// Once the cursor is AtEnd, stepping back enters the last file again.
				case CursorPosition.AtEnd: 
					result = MoveFile (false);
					break;
			}
			// return whether or not movement worked (record found or not)
			return GetRowBuffer (result);
		}

		/// <summary>
		/// FetchCurrent method
		/// </summary>
		/// <returns>Returns a boolean response.</returns>
		public bool FetchCurrent ()
		{
			Validations.OpenCursorState (_state);
			// don't move anywhere, just
			bool result = _mgr.Files.FetchCurrent ();
			// return whether or not movement worked (record found or not)
			return GetRowBuffer (result);
		}

		/// <summary>
		/// FetchFirst method
		/// </summary>
		/// <returns>Returns a boolean response.</returns>
		public bool FetchFirst ()
		{
			Validations.OpenCursorState (_state);
			// jump to first position
			bool result = _mgr.Files.FetchFirst ();
			_navSpecial = false;
			// turn on cursor stuff
			if (result)
			{
				_curPos = CursorPosition.Normal;
				_endIndex = this.NumItems + 1;
				// For a first file with 3 rows this gives _endIndex 4 and _curIndex 1.
				_curIndex = 1;
				// handle no up towards zero record case with a skip to first move down
				if (_endIndex == 1)
				{
					result = this.MoveFile (true);
				}
			}
			else
			{
				// An empty file sequence leaves the cursor AtEnd.
				_curPos = CursorPosition.AtEnd;
			}
			// return whether or not movement worked (record found or not)
			return GetRowBuffer (result);
		}

		/// <summary>
		/// FetchLast method
		/// </summary>
		/// <returns>Returns a boolean response.</returns>
		public bool FetchLast ()
		{
			Validations.OpenCursorState (_state);
			// jump to last position
			bool result = _mgr.Files.FetchLast ();
			// turn on cursor stuff
			if (result)
			{
				_curPos = CursorPosition.Normal;
				_endIndex = this.NumItems+1;
				// Lands on the last row: 3 rows give _endIndex 4 and _curIndex 3.
				_curIndex = _endIndex - 1;
				// handle no downwards towards zero record case with a skip to last step down
				if (_endIndex == 1)
				{
					result = this.MoveFile (false);
				}
			}
			else
			{
				_curPos = CursorPosition.AtEnd;
			}
			// return whether or not movement worked (record found or not)
			return GetRowBuffer (result);
		}

		/// <summary>
		/// FetchEQ method
		/// </summary>
		/// <returns>Returns a boolean response.</returns>
		public bool FetchEQ ()
		{
			// Looks a file up by the FILE_ID held in this cursor's own buffer, copying it into the
			// file manager's buffer first, then restores the position from the _indexer field.
			Validations.OpenCursorState (_state);
			// assign file id
			_mgr.FileBuffer[_numFileID] = this["FILE_ID"];
			// jump to first position
			bool result = _mgr.Files.FetchEQ ();
			// turn on cursor stuff
			if (result)
			{
				_curPos = CursorPosition.Normal;
				_endIndex = this.NumItems + 1;
				_curIndex = (int) this[_indexer];
				// handle pseudo files
				if (_endIndex == 1)
				{
					// An empty file moves forward to the next file that has rows instead of
					// failing.
					result = this.MoveFile (true);
				}
			}
			else
			{
				_curPos = CursorPosition.AtEnd;
			}
			// return whether or not movement worked (record found or not)
			return GetRowBuffer (result);
		}

		/// <summary>
		/// Dispose method.
		/// </summary>
		public void Dispose()
		{
			this.Close ();
		}

		/// <summary>
		/// ClearFilter
		/// </summary>
		public void ClearFilter()
		{
			_filterList = null;
			_navSpecial = false;
		}
		/// <summary>
		/// SetFilter method.
		/// </summary>
		/// <param name="filterList">Of type ArrayList.</param>
		/// <param name="pushDown">Of type bool.</param>
		public void SetFilter(ArrayList filterList, bool pushDown)
		{
			// The list is kept by reference, so later changes the caller makes to it affect
			// FetchNext.
			_filterList = filterList;
		}

		/// <summary>
		/// SetFileIdMode method. Determines if file ID mode is ON by adding 1) Filter exists, 2) the "Equals" filter exists as the first filter on the file ID field, and 3) no other filter exists on the file ID field.
		/// </summary>
		/// <param name="fileId"></param>
		/// <returns>True if FILE_ID filtering mode is True, False if FILE_ID filtering mode is False</returns>
		private bool SetFileIdMode(ref int fileId)
		{
			if (_filterList == null)
				return false;

			bool result = false;

			// The first filter qualifies only if it tests FILE_ID for equality with a literal
			// value rather than another field; that value is cast to int.
			if (_filterList.Count >= 1 && ((ValueFilter)_filterList[0])._fieldNumber == _numFileID)
			{
				if (((ValueFilter)_filterList[0])._compareOperator == FilterCompareOperator.Equals && !((ValueFilter)_filterList[0])._valueIsFieldNumber)
				{
					fileId = (int)((ValueFilter)_filterList[0])._value;
					result = true;
				}
			}

			// Any later filter on FILE_ID cancels the mode; for example, FILE_ID = 7 followed by
			// FILE_ID < 9 gives false and fileId 0.
			for (int i = 1; i < _filterList.Count; i++)
			{
				ValueFilter filter = (ValueFilter) _filterList[i];
				if (filter._fieldNumber == _numFileID)
				{
					result = false;
					fileId = 0;
				}
			}

			return result;
		}

		/// <summary>
		/// PassesFilter method. Sets individual filtering rules when proceeding thorugh a cursor.
		/// </summary>
		/// <param name="nav">If true then we are pulling the row data from the appropriate .dat file, else we are manually populating the row with File ID values.</param>
		/// <returns>True if the filter parameters passes, False otherwise.</returns>
		private bool PassesFilter(bool nav)
		{
			// Return true if null
			if (_filterList == null)
				return true;

			// A filter's And connector joins it to the next filter, and the groups that result are
			// ORed; for example, A(And) B(Or) C means (A and B) or C. The method returns as soon
			// as a group is true, and an empty list that is not null lets no row through.
			bool result = false;

			for (int i = 0; i < _filterList.Count; i++)
			{
				ValueFilter filter = (ValueFilter) _filterList[i];
				if (filter._connector == FilterConnector.And)
				{
					bool innerResult = EvaluateFilter(filter, nav);
					while (filter._connector == FilterConnector.And && ((i = i + 1) < (_filterList.Count)))
					{
						filter = (ValueFilter) _filterList[i];
						innerResult &= EvaluateFilter(filter, nav);
					}
					result |= innerResult;

					if (result)
						break; // This is to avoid iterating through filters that don't matter
					else
						continue; // This is to continue to parse through filters
				}
				else
				{
					result |= EvaluateFilter(filter, nav);
				}

				if (result)
					break; // This is to avoid iterating through filters that don't matter
			}

			return result;
		}

		/// <summary>
		/// EvaluateFilter method. Apply filter equality tests.
		/// </summary>
		/// <param name="filter"></param>
		/// <param name="nav">If true then we are pulling the row data from the appropriate .dat file, else we are manually populating the row with File ID values.</param>
		/// <returns>Returns a boolean response.</returns>
		private bool EvaluateFilter(ValueFilter filter, bool nav)
		{
			bool result = false;

			// Each evaluation calls GetRowBuffer again, so the row is filled before its fields are
			// read.
			if (GetRowBuffer(nav))
			{
				var pieceA = this[filter._fieldNumber];
				var pieceB = filter._value;
				if (filter._valueIsFieldNumber)
				{
					// With this flag set, _value holds a second field number, so the row's field
					// is compared with another field of the same row.
					pieceB = this[(int)filter._value];
				}

				int compareResult = 0;

				string pieceATypeString = pieceA.GetType().ToString();

				// The comparison follows the row field's runtime type and converts the filter
				// value to that type. For example, an Int16 field of 5 against the string "7"
				// gives -1, which passes Less. A type not listed here leaves compareResult at 0,
				// which counts as equal.
				switch (pieceATypeString)
				{
					case "System.String":
						// String.CompareTo compares using the current culture and takes case into
						// account.
						compareResult = ((String)pieceA).CompareTo(pieceB.ToString());
						break;
					case "System.Int32":
						compareResult = ((Int32)pieceA).CompareTo(Convert.ToInt32(pieceB));
						break;
					case "System.UInt32":
						compareResult = ((UInt32)pieceA).CompareTo(Convert.ToUInt32(pieceB));
						break;
					case "System.Int16":
						compareResult = ((Int16)pieceA).CompareTo(Convert.ToInt16(pieceB));
						break;
					case "System.UInt16":
						compareResult = ((UInt16)pieceA).CompareTo(Convert.ToUInt16(pieceB));
						break;
					case "System.Int64":
						compareResult = ((Int64)pieceA).CompareTo(Convert.ToInt64(pieceB));
						break;
					case "System.UInt64":
						compareResult = ((UInt64)pieceA).CompareTo(Convert.ToUInt64(pieceB));
						break;
					case "System.Double":
						compareResult = ((Double)pieceA).CompareTo(Convert.ToDouble(pieceB));
						break;
					case "System.Decimal":
						compareResult = ((Decimal)pieceA).CompareTo(Convert.ToDecimal(pieceB));
						break;
					case "System.Byte":
						compareResult = ((Byte)pieceA).CompareTo(Convert.ToByte(pieceB));
						break;
					case "System.SByte":
						compareResult = ((SByte)pieceA).CompareTo(Convert.ToSByte(pieceB));
						break;
					case "System.Boolean":
						compareResult = ((Boolean)pieceA).CompareTo(Convert.ToBoolean(pieceB));
						break;
					case "System.DateTime":
						compareResult = ((DateTime)pieceA).CompareTo(Convert.ToDateTime(pieceB));
						break;
				}

				switch (filter._compareOperator)
				{
					case FilterCompareOperator.Equals:
						result = (compareResult == 0);
						break;
					case FilterCompareOperator.GreaterOrEqual:
						result = (compareResult >= 0);
						break;
					case FilterCompareOperator.Greater:
						result = (compareResult > 0);
						break;
					case FilterCompareOperator.NotEquals:
						result = (compareResult != 0);
						break;
					case FilterCompareOperator.LessOrEqual:
						result = (compareResult <= 0);
						break;
					case FilterCompareOperator.Less:
						result = (compareResult < 0);
						break;
					case FilterCompareOperator.Like:
						// Like is rejected as soon as any row is evaluated against it.
						throw new Exception("Like not available on system tables.");
				}
			}

			return result;
		}
		#endregion
	}
}
