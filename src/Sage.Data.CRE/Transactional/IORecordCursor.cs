/*
 * Wraps one virtual record as a cursor: navigation, changes, filtering, row-level security,
 * locking and attachments are forwarded to the record, and field access uses the indexers that
 * DataRecordBufferBase builds its typed accessors on. Field and index schemas are built once in
 * the constructor from the record's dictionary and record number. Navigation and change calls
 * first check through Validations that the cursor is open, and each keyed fetch passes the
 * selected index number. Closing drops the record reference and raises Closed, and only the first
 * close from the Open state does this.
 */
using System;
using System.Collections;

namespace Sage.Data.CRE.Transactional
{
    internal class IORecordCursor : DataRecordBufferBase,
        IDataCursor, IDataChange, IBreakableCursor, IDataCursorEx, IDataFilter, IDataRecordSecurity, IDataRecordLock, IDataAttachments, IRecordMetaData
    {
        private IDataConnection     _con;
        private CursorState         _state;
        private IVirtualRecord      _vrec;
        private IORecordFieldSchema _fieldSchema;
        private IORecordIndexSchema _indexSchema;
        private int                 _index;
        private EventHandler        _locked;
        public  bool                _notesLocked;
        private EventHandler        _unlocked;
        private EventHandler        _closed;

        public event EventHandler Locked
        {
            add { _locked += value; }
            remove { _locked -= value; }
        }

        public event EventHandler Unlocked
        {
            add { _unlocked += value; }
            remove { _unlocked -= value; }
        }

        /// <summary>
        /// Accepts an untyped record, such as the object returned by IODataFileCache.GetTableRef,
        /// and casts it to IVirtualRecord; any other object throws InvalidCastException.
        /// </summary>
        public IORecordCursor(IDataConnection con, object o) : this(con, (IVirtualRecord)o)
        {
        }

        public IORecordCursor(IDataConnection con, IVirtualRecord vrec)
		{
		    _con         = con;
		    _state       = CursorState.Open;
		    _vrec        = vrec;
		    _fieldSchema = new IORecordFieldSchema(_vrec.Dictionary, vrec.RecordNum);
		    _indexSchema = new IORecordIndexSchema(_vrec.Dictionary, vrec.RecordNum);
		    _index       = 0;
	    }
	    
	    /// <summary>
	    /// Only a call made while the state is Open takes effect: it stores the given final state,
	    /// releases the record and raises Closed. Later calls, including Dispose and Break, do
	    /// nothing.
	    /// </summary>
	    public void Close(CursorState state)
	    {
		    if(_state == CursorState.Open)
		    {
		        _state = state;
                _vrec  = null;

                if(_closed != null)
                    _closed(this, EventArgs.Empty);
            }
	    }

        public override IDataFieldSchema FieldSchema
	    {
		    get{ return _fieldSchema; }
	    }

	    /// <summary>
	    /// Reads and writes go directly to the record by field number; no open-state check is made
	    /// here.
	    /// </summary>
	    public override object this[int num]
	    {
		    get{ return _vrec.GetField(num); }
		    set{ _vrec.PutField(num, value); }
	    }

	    /// <summary>
	    /// The name is first turned into a field number by the field schema, then handled like the
	    /// numeric indexer.
	    /// </summary>
	    public override object this[string name]
	    {
		    get
		    {
                int num = _fieldSchema.GetFieldNum(name);
                return _vrec.GetField(num);
		    }
		    set
		    {
                int num = _fieldSchema.GetFieldNum(name);
                _vrec.PutField(num, value);
		    }
	    }

	    public override void Clear()
	    {
            _vrec.Clear();
        }

	    //IDataCursor properties

	    public IDataConnection Connection
	    {
		    get{ return _con; }
	    }
	    
	    public IDataRecordBuffer RecordBuffer
	    {
		    get{ return this; }
	    }

	    public IDataIndexSchema IndexSchema
	    {
		    get
		    {
		        Validations.OpenCursorState(_state);
		        return _indexSchema;
		    }
	    }

	    public CursorState State
	    {
		    get{ return _state; }
	    }
	    
	    public int RecordCount
	    {
            get
            {
                Validations.OpenCursorState(_state);
                return _vrec.NumRecords; 
	        }
        }

	    //IDataCursor events

	    public event EventHandler Closed
	    {
		    add{ _closed += value; }
		    remove{ _closed -= value; }
	    }

	    //IDataCursor methods

	    public void Close()
	    {
		    Close(CursorState.Closed);
	    }

	    /// <summary>
	    /// Starts at 0 and is passed to every keyed fetch. Because the name lookup runs before the
	    /// assignment, a rejected value leaves the previous index in place.
	    /// </summary>
	    public int Index
	    {
		    get
		    {
		        Validations.OpenCursorState(_state);
		        return _index;
		    }
		    set
		    {
		        Validations.OpenCursorState(_state);
                // Get the name, but don't do anything. The call will throw
                // an exception if index is out of range.
                string name = _indexSchema.GetIndexName(value);
                _index = value;
            }
	    }

	    /// <summary>
	    /// Each fetch passes the selected index and false to the record and returns the record's
	    /// result.
	    /// </summary>
	    public bool FetchNext()
	    {
		    Validations.OpenCursorState(_state);
		    return _vrec.FetchNext(_index, false);
	    }

	    public bool FetchPrevious()
	    {
		    Validations.OpenCursorState(_state);
		    return _vrec.FetchPrevious(_index, false);
	    }

	    public bool FetchCurrent()
	    {
		    Validations.OpenCursorState(_state);
		    return _vrec.FetchCurrent(_index, false);
	    }

	    public bool FetchFirst()
	    {
		    Validations.OpenCursorState(_state);
		    return _vrec.FetchFirst(_index, false);
	    }

	    public bool FetchLast()
	    {
		    Validations.OpenCursorState(_state);
		    return _vrec.FetchLast(_index, false);
	    }

	    public bool FetchEQ()
	    {
		    Validations.OpenCursorState(_state);
		    return _vrec.FetchEQ(_index, false);
	    }
	    
	    /// <summary>
	    /// Same as Close(), so disposing an already closed cursor has no effect.
	    /// </summary>
	    public void Dispose()
	    {
	        this.Close();
	    }
	    
	    // IDataChange methods

	    public void Insert()
	    {
		    Validations.OpenCursorState(_state);
		    _vrec.Insert();
	    }

	    public void Update()
	    {
		    Validations.OpenCursorState(_state);
		    _vrec.Update();
	    }

	    public void Delete()
	    {
		    Validations.OpenCursorState(_state);
		    _vrec.Delete();
	    }

	    // IBreakableCursor members

	    public void Break()
	    {
		    this.Close(CursorState.Closed);
	    }

	    //IDataCursorEx methods

	    public bool FetchGE()
	    {
		    Validations.OpenCursorState(_state);
		    return _vrec.FetchGE(_index, false);
	    }

	    public bool FetchGT()
	    {
		    Validations.OpenCursorState(_state);
		    return _vrec.FetchGT(_index, false);
	    }

	    public bool FetchDefaults()
	    {
		    Validations.OpenCursorState(_state);
		    return _vrec.FetchDefaults();
	    }

	    /// <summary>
	    /// Returns the same NumRecords value as RecordCount.
	    /// </summary>
	    public int FetchCount()
	    {
		    Validations.OpenCursorState(_state);
		    return _vrec.NumRecords;
	    }

	    /// <summary>
	    /// The filter calls cast the record to IVirtualBaseRecord and, unlike the fetches, make no
	    /// open-state check.
	    /// </summary>
	    public void ClearFilter()
	    {
		    ((IVirtualBaseRecord)_vrec).ClearFilter();
	    }

        //IDataFilter methods
        public void SetFilter(ArrayList filters, bool pushDown)
        {
            ((IVirtualBaseRecord)_vrec).SetFilter(filters, pushDown);
        }

        //IDataRecordSecurity methods.

        public void EnableRLS(ArrayList listOfFileAndAuthNumbers)
        {
            _vrec.EnableRLS(listOfFileAndAuthNumbers);
        }

        public void DisableRLS(ArrayList listOfFileAndAuthNumbers)
        {
            _vrec.DisableRLS(listOfFileAndAuthNumbers);
        }

   	    //IDataRecordLock methods.

        public void LockRecord()
        {
            // Locked is raised only after the record's lock call returns, so a lock call that
            // throws raises nothing.
            _vrec.LockRecord();
            if(_locked != null)
                _locked(this, EventArgs.Empty);
        }

        public void UnlockAllRecords()
        {
            // Unlocked is raised after the record has released its locks.
            _vrec.UnlockAllRecords();
            if(_unlocked != null)
                _unlocked(this, EventArgs.Empty);
        }

        //IDataAttachments Members

        public System.Collections.ArrayList GetAttachment(AttachmentType type, bool doLock)
        {
            // Any type other than Notes is handled as links, here and in PutAttachment and
            // FreeAttachment.
            Validations.OpenCursorState(_state);

            if(type == AttachmentType.Notes)
                return _vrec.GetNotes(doLock);
            
            return _vrec.GetLinks(doLock);
        }

        public void PutAttachment(AttachmentType type, string notes)
        {
            // Null characters are replaced with character code 1 before storing, so the stored
            // text never holds a null character. This runs before the state check, so a null notes
            // string throws NullReferenceException even on an open cursor.
            notes = notes.Replace("\0", "\x1");
            Validations.OpenCursorState(_state);
            if(type == AttachmentType.Notes)
                _vrec.PutNotes(notes);
            else
                _vrec.PutLinks(notes);
        }

        public void FreeAttachment(AttachmentType type)
        {
            Validations.OpenCursorState(_state);
            
            if(type == AttachmentType.Notes)
                _vrec.FreeNotes();
            else
                _vrec.FreeLinks();
        }
        
        /// <summary>
        /// HasAttachments and the metadata calls below go to the record without an open-state
        /// check.
        /// </summary>
        public bool HasAttachments()
        {
            return _vrec.HasAttachments();
        }

        public string Description()
        {
            return _vrec.Description();
        }

        public string FileName()
        {
            return _vrec.FileName();
        }

        public bool IsCustom()
        {
            return _vrec.IsCustom();
        }
    }
}
