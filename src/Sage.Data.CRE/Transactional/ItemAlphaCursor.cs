/*
 * Presents the items of every field record as one flat sequence of ItemAlpha rows. It walks an
 * underlying field cursor and, for each field record, steps an item index from 1 up to that
 * record's NUM_ITEMS. Navigation keeps a position (before start, inside a field, past end), the
 * current item index and one past the last index. MoveFile moves the field cursor and skips fields
 * that have zero items. After each successful move, GetRowBuffer asks the field record's
 * dictionary for the item and installs it as this buffer's record, stamping the file, field and
 * item IDs onto it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;

namespace Sage.Data.CRE.Transactional
{
    internal class ItemAlphaCursor : DataBuffer, IDataCursor, Sage.Data.CRE.IFileFilter
    {
        /// <summary>
        /// AtStart means before the first row and AtEnd means past the last. Normal means _curIndex
        /// lies in the range 1 to _endIndex-1.
        /// </summary>
        private enum CursorPosition
        {
            AtStart, Normal, AtEnd
        };

        private CursorState _state;
        private IDataConnection _con;
        private IDataCursor _fieldCursor;
        private IDataRecordBuffer _fieldBuffer;
        private int _numFileID;
        /// <summary>
        /// Field numbers in the field cursor's schema, resolved once in the constructor. _numItems
        /// is a field number, not a count.
        /// </summary>
        private int _numFieldID;
        private int _numItems;
        private int _curIndex;
        /// <summary>
        /// One past the last valid item index. For NUM_ITEMS 3 the valid indexes are 1 to 3 and
        /// _endIndex is 4, so a field with no items gives 1.
        /// </summary>
        private int _endIndex;
        private CursorPosition _curPos;
        private EventHandler _eventhandler;

        public ItemAlphaCursor(IDataConnection con, IDataCursor fieldCursor) :
            base(typeof(ItemAlpha))
        {
            _state = CursorState.Open;
            _con = con;

            _fieldCursor = fieldCursor;
            // If fieldCursor does not implement IDataRecordBuffer, the cast yields null and
            // reading FieldSchema on the next line throws.
            _fieldBuffer = fieldCursor as IDataRecordBuffer;

            IDataFieldSchema schema = _fieldBuffer.FieldSchema;

            _numFileID = schema.GetFieldNum("FILE_ID");
            _numFieldID = schema.GetFieldNum("FIELD_ID");
            _numItems = schema.GetFieldNum("NUM_ITEMS");

            _curIndex = 0;
            _endIndex = 0;
            _curPos = CursorPosition.AtStart;

            Clear();
        }

        /// <summary>
        /// Read from the record currently loaded in the field cursor, so the value is only
        /// meaningful after the field cursor has fetched a record.
        /// </summary>
        private int NumItems
        {
            get
            {
                return (_fieldBuffer.GetInt32(_numItems));
            }
        }
        /// <summary>
        /// Loops while the fetched field has zero items. Going forward over fields with counts 0,
        /// 0, 2, it passes the first two and stops on the third with _curIndex 1 and _endIndex 3.
        /// Going backward it lands on the field's last item. Running off either end sets AtEnd or
        /// AtStart and returns false.
        /// </summary>
        private bool MoveFile(bool forward)
        {
            bool result = false;

            if (forward == true)
            {
                do
                {
                    result = _fieldCursor.FetchNext();

                    if (result == true)
                    {
                        _curPos = CursorPosition.Normal;

                        _endIndex = NumItems + 1;
                        _curIndex = 1;
                    }
                    else
                    {
                        _curPos = CursorPosition.AtEnd;
                    }
                }
                while (result == true && _endIndex == 1);
            }
            else
            {
                do
                {
                    result = _fieldCursor.FetchPrevious();

                    if (result == true)
                    {
                        _curPos = CursorPosition.Normal;

                        _endIndex = NumItems + 1;
                        _curIndex = _endIndex - 1;
                    }
                    else
                    {
                        _curPos = CursorPosition.AtStart;
                    }
                }
                while (result == true && _endIndex == 1);
            }

            return (result);
        }

        /// <summary>
        /// A false nav leaves the previous record in place and simply reports false. The item is
        /// looked up through the file manager stored in the field record's internal field.
        /// </summary>
        private bool GetRowBuffer(bool nav)
        {
            if (nav == true)
            {
                IFileManager fileMgr = (IFileManager)_fieldBuffer["INTERNAL_IFileManager"];
                IVirtualDictionary dict = fileMgr.Dictionary;
                int fieldID = _fieldBuffer.GetInt32(_numFieldID);
                ItemAlpha obj = dict.GetItemAlpha(fieldID, _curIndex);

                obj.FileID = _fieldBuffer.GetInt32(_numFileID);
                obj.FieldID = fieldID;
                // Stamping ItemID with _curIndex lets FetchEQ later resume at the same item.
                obj.ItemID = _curIndex;

                InternalBufferObject = obj;

                return (true);
            }

            return (false);
        }

        #region ICursor Members

        public IDataConnection Connection
        {
            get
            {
                return (_con);
            }
        }

        public IDataRecordBuffer RecordBuffer
        {
            get
            {
                return (this);
            }
        }

        public IDataIndexSchema IndexSchema
        {
            get
            {
                Validations.OpenCursorState(_state);

                return (this);
            }
        }

        public CursorState State
        {
            get
            {
                return (_state);
            }
        }

        /// <summary>
        /// Summing NUM_ITEMS over every field record moves the field cursor. Values 1 and 2 of the
        /// current row are put back, and FetchEQ then repositions the cursor using this buffer's
        /// FILE_ID, FIELD_ID and ITEM_ID.
        /// </summary>
        public int RecordCount
        {
            get
            {
                Validations.OpenCursorState(_state);

                int oldFileID = GetInt32(1);
                int oldFieldID = GetInt32(2);
                int count = 0;
                bool result = _fieldCursor.FetchFirst();

                while (result == true)
                {
                    count += NumItems;
                    result = _fieldCursor.FetchNext();
                }

                PutInt32(1, oldFileID);
                PutInt32(2, oldFieldID);
                FetchEQ();

                return (count);
            }
        }

        public int Index
        {
            get
            {
                Validations.OpenCursorState(_state);

                return (GetIndexNumByOrdinal(0));
            }
            // The setter only checks the value: GetIndexName throws for anything other than 0, and
            // 0 changes nothing.
            set
            {
                Validations.OpenCursorState(_state);

                GetIndexName(value);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the first call acts. It closes the field cursor, drops the buffer state and raises
        /// Closed once, and later calls do nothing.
        /// </summary>
        public void Close()
        {
            if (_state == CursorState.Open)
            {
                _state = CursorState.Closed;

                _fieldCursor.Close();

                CloseBuffer();

                if (_eventhandler != null)
                {
                    _eventhandler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Adding and removing handlers is lock-free: each pass combines with a snapshot, publishes
        /// it only if _eventhandler still equals that snapshot, and otherwise retries with the
        /// newer value.
        /// </summary>
        public event EventHandler Closed
        {
            add
            {
                EventHandler handler = _eventhandler;
                EventHandler prev;

                do
                {
                    prev = handler;
                    EventHandler next = (EventHandler)Delegate.Combine(prev, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _eventhandler, next, prev);
                }
                while (handler != prev);
            }
            remove
            {
                EventHandler handler = _eventhandler;
                EventHandler prev;

                do
                {
                    prev = handler;
                    EventHandler next = (EventHandler)Delegate.Remove(prev, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _eventhandler, next, prev);
                }
                while (handler != prev);
            }
        }

        #endregion

        #region ICursorNavigation Members

        /// <summary>
        /// From AtStart this goes to the first item of the first field that has items. Within a
        /// field it steps the index, and after the last item it moves on to the next field. At
        /// AtEnd it returns false.
        /// </summary>
        public bool FetchNext()
        {
            Validations.OpenCursorState(_state);

            bool result = false;

            switch (_curPos)
            {
                case CursorPosition.AtStart:
                    result = MoveFile(true);
                    break;

                case CursorPosition.Normal:
                    _curIndex++;

                    if (_curIndex < _endIndex)
                    {
                        result = true;
                    }
                    else
                    {
                        result = MoveFile(true);
                    }
                    break;

                case CursorPosition.AtEnd:
                    break;
            }

            return (GetRowBuffer(result));
        }

        /// <summary>
        /// Mirrors FetchNext. From AtEnd it steps back to the last item of a field with items, and
        /// stepping below index 1 moves to the previous field.
        /// </summary>
        public bool FetchPrevious()
        {
            Validations.OpenCursorState(_state);

            bool result = false;

            switch (_curPos)
            {
                case CursorPosition.AtStart:
                    break;

                case CursorPosition.Normal:
                    _curIndex--;

                    if (_curIndex > 0)
                    {
                        result = true;
                    }
                    else
                    {
                        result = MoveFile(false);
                    }
                    break;

                case CursorPosition.AtEnd:
                    result = MoveFile(false);
                    break;
            }

            return (GetRowBuffer(result));
        }

        /// <summary>
        /// Re-fetches the field record and reloads the item at _curIndex without changing the index
        /// state.
        /// </summary>
        public bool FetchCurrent()
        {
            Validations.OpenCursorState(_state);

            bool result = _fieldCursor.FetchCurrent();

            return (GetRowBuffer(result));
        }

        /// <summary>
        /// If the first field has zero items, MoveFile(true) carries on to the next field that has
        /// items. With no field records at all the position becomes AtEnd.
        /// </summary>
        public bool FetchFirst()
        {
            Validations.OpenCursorState(_state);

            bool result = _fieldCursor.FetchFirst();

            if (result == true)
            {
                _curPos = CursorPosition.Normal;

                _endIndex = NumItems + 1;
                _curIndex = 1;

                if (_endIndex == 1)
                {
                    result = MoveFile(true);
                }
            }
            else
            {
                _curPos = CursorPosition.AtEnd;
            }

            return (GetRowBuffer(result));
        }

        /// <summary>
        /// When the field cursor has no records the position becomes AtEnd, so a later
        /// FetchPrevious calls MoveFile(false).
        /// </summary>
        public bool FetchLast()
        {
            Validations.OpenCursorState(_state);

            bool result = _fieldCursor.FetchLast();

            if (result == true)
            {
                _curPos = CursorPosition.Normal;

                _endIndex = NumItems + 1;
                _curIndex = _endIndex - 1;

                if (_endIndex == 1)
                {
                    result = MoveFile(false);
                }
            }
            else
            {
                _curPos = CursorPosition.AtEnd;
            }

            return (GetRowBuffer(result));
        }

        /// <summary>
        /// Copies FILE_ID and FIELD_ID from this buffer into the field cursor's record as the
        /// search key, and on a match resumes at this buffer's ITEM_ID. If the matched field has
        /// zero items, it moves to the next field's first item.
        /// </summary>
        public bool FetchEQ()
        {
            Validations.OpenCursorState(_state);

            _fieldBuffer[_numFileID] = this["FILE_ID"];
            _fieldBuffer[_numFieldID] = this["FIELD_ID"];

            bool result = _fieldCursor.FetchEQ();

            if (result == true)
            {
                _curPos = CursorPosition.Normal;

                _endIndex = NumItems + 1;
                _curIndex = (Int32)this["ITEM_ID"];

                if (_endIndex == 1)
                {
                    result = MoveFile(true);
                }
            }
            else
            {
                _curPos = CursorPosition.AtEnd;
            }

            return (GetRowBuffer(result));
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Close();
        }

        #endregion

        #region IFileFilter Members

        /// <summary>
        /// For text such as "FILE_ID = 12", this sets an equal-to-12 filter on the field cursor's
        /// FILE_ID. The match is not anchored, so surrounding text is allowed. Text that does not
        /// match leaves any filter unchanged. "FILE_ID =" with no digits gives an empty group, and
        /// Convert.ToInt32 then throws FormatException.
        /// </summary>
        public void FilterOnFile(string filterInformation)
        {
            string pattern = "FILE_ID[ ]*=[ ]*(?'filenumber'[0-9]*)";
            Regex r = new Regex(pattern);
            Match m = r.Match(filterInformation.Trim());

            if (m.Success)
            {
                ValueFilter filter = new ValueFilter();
                filter._fieldNumber = this._numFileID;
                filter._value = Convert.ToInt32(m.Groups["filenumber"].Value);
                filter._compareOperator = FilterCompareOperator.EqualTo;
                object[] filters = new object[] { filter };
                ArrayList filterList = new ArrayList(filters);
                (this._fieldCursor as IDataFilter).SetFilter(filterList, false);
            }
        }

        /// <summary>
        /// The filter lives on the field cursor, so clearing it there affects which fields this
        /// cursor walks.
        /// </summary>
        public void ClearFilter()
        {
            (_fieldCursor as IDataFilter).ClearFilter();
        }

        #endregion
    }
}
