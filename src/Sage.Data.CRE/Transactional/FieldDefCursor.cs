/*
 * Presents the field definitions of the manager's dictionary file as cursor rows. NumItems gives
 * the dictionary's field count, and GetRowBuffer turns the definition at _curIndex into the
 * current row object.
 */
namespace Sage.Data.CRE.Transactional {
	#region FieldDefCursor: BaseDataCursor

	internal class FieldDefCursor: BaseDataCursor {
		#region Constructor

		public FieldDefCursor(IDataConnection con, IFileManager mgr): base(typeof(FieldDef)) {
			_state    = CursorState.Open;
			_con      = con;
			_mgr      = mgr;
			_numFileID= _mgr.FileBuffer.FieldSchema.GetFieldNum("FILE_ID");
			_curIndex = 0;
			_endIndex = 0;
			_curPos   = CursorPosition.AtStart;
			_indexer  = "FIELD_ID";
			Clear();
		}

		#endregion

		#region Protected/Private Methods

		protected override int NumItems {
			get {
				return _mgr.Dictionary.GetFileDef().NumFields;
			}
		}

		protected override bool GetRowBuffer(bool nav) {
			if(nav) {
				IVirtualDictionary	iDct= _mgr.Dictionary;
				FieldDef		fDef= iDct.GetFieldDef(_curIndex);
				// Each row is stamped with the file id read from the manager's file buffer, its
				// own index as the field id, and the owning manager.
				fDef.FileId         = _mgr.FileBuffer.GetInt32(_numFileID);
				fDef.FieldId        = _curIndex;
				fDef.FileManager    = _mgr;
				InternalBufferObject = fDef;
				return true;
			}
			return false;
		}

		#endregion
	}

	#endregion
}
