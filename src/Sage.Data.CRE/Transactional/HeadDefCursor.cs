/*
 * A cursor over header definitions from a file manager's dictionary. Each navigating read fetches
 * the HeadDef at the current index and stamps it with that index and the FILE_ID read from the
 * file buffer. The item count comes from the dictionary's file definition on every access.
 */
using System.Data;

namespace Sage.Data.CRE.Transactional
{
	internal class HeadDefCursor : BaseDataCursor
	{
		public HeadDefCursor(IDataConnection con, IFileManager mgr) : base(typeof(HeadDef))
		{			
			// Initialize Cursor
			_state = default(CursorState);
			_con = con;
			_mgr = mgr;
											
			// The field number is resolved once here and reused on every read.
			_numFileID = _mgr.FileBuffer.FieldSchema.GetFieldNum("FILE_ID");
			
			// Determine the "last" record			
            _curIndex = 0;
			_endIndex = 0;			
			
			// Set Cursor Position
			_curPos = BaseDataCursor.CursorPosition.AtStart;
			// Set Default Indexer
			_indexer = "HEADER_ID";

			Clear();
		}

		#region BaseDataCursor Overrides
		override protected int NumItems
		{
			get
			{
                // Read fresh on each access, so changes to the dictionary are reflected.
                return _mgr.Dictionary.GetFileDef().NumHeaders;
			}
		}
	
		override protected bool GetRowBuffer(bool nav)
		{
            if (nav)
            {
                IVirtualDictionary dict = _mgr.Dictionary;

                HeadDef def = dict.GetHeadDef(_curIndex);
                // The FILE_ID comes from the current file buffer, not from the dictionary entry.
                def.FileID = _mgr.FileBuffer.GetInt32(_numFileID);
                def.HeaderID = _curIndex;
                this.InternalBufferObject = def;
                return true;
            }
            else
            {
                // Without navigation, nothing is loaded and the cursor reports no row.
                return false;
            }
		}
		#endregion
	}
}
