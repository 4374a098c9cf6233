/*
 * Presents the dictionary file's security definitions as cursor rows. NumItems gives their count,
 * and GetRowBuffer builds the row for _curIndex.
 */
namespace Sage.Data.CRE.Transactional {
	#region SecureDefCursor: BaseDataCursor

	internal class SecureDefCursor: BaseDataCursor {
		#region Constructor

		public SecureDefCursor(IDataConnection con, IFileManager mgr): base(typeof(SecureDef)) {
			_state    = CursorState.Open;
			_con      = con;
			_mgr      = mgr;
			_numFileID= _mgr.FileBuffer.FieldSchema.GetFieldNum("FILE_ID");
			_curIndex = 0;
			_endIndex = 0;
			_curPos   = CursorPosition.AtStart;
			_indexer  = "SECURE_ID";
			Clear();
		}

		#endregion

		#region Protected/Private Methods

		protected override int NumItems {
			get {
				return _mgr.Dictionary.GetFileDef().NumSecureDefs;
			}
		}

		protected override bool GetRowBuffer(bool nav) {
			if(nav) {
				IVirtualDictionary	iDct= _mgr.Dictionary;
				SecureDef			sDef= iDct.GetSecureDef(_curIndex);
				// Each row gets the file id from the manager's file buffer, and its index becomes
				// the SecureID.
				sDef.FileID   = _mgr.FileBuffer.GetInt32(_numFileID);
				sDef.SecureID = _curIndex;
				InternalBufferObject = sDef;
				return true;
			}
			return false;
		}

		#endregion
	}

	#endregion
}
