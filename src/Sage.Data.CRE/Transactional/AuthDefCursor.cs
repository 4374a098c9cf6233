using System.Data;
using System.Data.SqlClient;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Summary description for AuthDefCursor.
	/// </summary>
	internal class AuthDefCursor : BaseDataCursor
	{
		// Initialize any variables we will need
		public AuthDefCursor(IDataConnection con, IFileManager mgr) : base(typeof(AuthDef))
		{
			this._state = CursorState.Open;
			this._con = con;
			this._mgr = mgr;

			/* FILE_ID index */
			_numFileID = this._mgr.FileBuffer.FieldSchema.GetFieldNum("FILE_ID");

			/*  Output AUTH_ID as the primary index  */
			this._curIndex = this._endIndex = 0;
			this._curPos = CursorPosition.AtStart;

			/* add this so AUTH_ID shows up in various UI's as the default indexer */
			this._indexer = "AUTH_ID";

			/*  Finally, initialize the row buffer  */
				this.Clear();
		}

		protected override int NumItems
		{
			get { return this._mgr.Dictionary.GetFileDef().NumAuthDefs; }
		}

		protected override bool GetRowBuffer(bool nav)
		{
			/*
				 *  Return TRUE if buffer filled with data
				 */
			if (nav)
			{
				Sage.Data.CRE.Transactional.IVirtualDictionary dict = this._mgr.Dictionary;

				AuthDef auth = (AuthDef) dict.GetAuthDef(this._curIndex);
				auth.FileID = this._mgr.FileBuffer.GetInt32(_numFileID);
				auth.AuthID = this._curIndex;

				InternalBufferObject = auth;

				return true;
			}
			return false;
		}
	}
}
