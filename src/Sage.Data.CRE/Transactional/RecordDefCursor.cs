/*
 * Cursor whose rows are the record definitions in each dictionary the file manager steps through:
 * NumItems is the definition's record count, and the index selects one record definition. Each row
 * is a RecordDef stamped with the current FILE_ID and with its 1-based index as RECORD_ID, which
 * FetchEQ later reads back through the RECORD_ID field.
 */
using System.Data;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// The cursor class (not base cursor, derived back from base) for FieldDefs
	/// </summary>
	internal class RecordDefCursor : BaseDataCursor
	{
		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="con">Of type IDataConnection.</param>
		/// <param name="mgr">Of type IFileManager.</param>
		public RecordDefCursor (IDataConnection con, IFileManager mgr)
			: base (typeof (RecordDef))
		{
			// initialize internals
			_state = CursorState.Open;
			_con = con;
			_mgr = mgr;
			_numFileID = _mgr.FileBuffer.FieldSchema.GetFieldNum ("FILE_ID");
			_curIndex = 0;
			_endIndex = 0;
			_curPos = CursorPosition.AtStart;
			_indexer = "RECORD_ID";
			// initialize buffer
			Clear ();
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// NumItems property
		/// </summary>
		protected override int NumItems 
		{
			get { return _mgr.Dictionary.GetFileDef().NumRecords; }
		}

		/// <summary>
		/// GetRowBuffer method
		/// </summary>
		/// <param name="nav">Of type bool.</param>
		/// <returns>Returns a boolean response.</returns>
		protected override bool GetRowBuffer (bool nav)
		{
			if (nav)
			{
				// timing: nav = true from here means we are on an actual row
				// cursor specific code: get row
				IVirtualDictionary dict = _mgr.Dictionary;
				// Here _curIndex runs from 1 to NumRecords of the current dictionary.
				RecordDef rec = dict.GetRecordDef (_curIndex);
				rec.FileID = _mgr.FileBuffer.GetInt32 (_numFileID);
				rec.RecordID = _curIndex;
				this.InternalBufferObject = rec;
				return true;
			}
			return false;
		}
		#endregion
	}
}
