using Sage.Data.CRE.Exceptions;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// The key definition cursor for the Provider.
	/// </summary>
	/// <remarks></remarks>
	internal class KeyDefCursor : BaseDataCursor
	{
		/// <summary>
		/// Initializes a new instance of the KeyDefCursor class.
		/// </summary>
		/// <param name="con">The connection associated with this cursor.</param>
		/// <param name="mgr">The file manager associated with this cursor.</param>
		/// <remarks></remarks>
		public KeyDefCursor(IDataConnection con, IFileManager mgr) : base (typeof(KeyDef))
		{
			/*
			 * Initialize critical member fields
			 */
			_state							= CursorState.Virtual;
			_con							= con;
			_mgr							= mgr;
			_numFileID						= _mgr.FileBuffer.FieldSchema.GetFieldNum("FILE_ID");
			_curIndex						= 0;
			_endIndex						= 0;
			_curPos							= CursorPosition.AtStart;
			_indexer						= "KEY_ID";

			Clear();
		}

		protected override int NumItems
		{
			get
			{
				return _mgr.Dictionary.GetFileDef().NumAltKeys;
			}
		}

		protected override bool GetRowBuffer(bool nav)
		{
			if(nav)
			{
				IVirtualDictionary dct	= _mgr.Dictionary;
				KeyDef key				= dct.GetKeyDef(_curIndex);
				key.FileID				= this._mgr.FileBuffer.GetInt32(_numFileID);
				key.KeyID				= _curIndex;
				InternalBufferObject	= key;
				return true;
			}
			else
				return false;
		}
	}
}
