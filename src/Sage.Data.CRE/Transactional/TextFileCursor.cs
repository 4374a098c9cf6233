/*
 * Makes an ITextFile's table navigable through DataTableCursor and writable. Insert, update and
 * delete change the table, commit with AcceptChanges and save the file straight away.
 */
namespace Sage.Data.CRE.Transactional {
	/// <summary>
	/// Sequential file data cursor interface.
	/// </summary>
	internal class TextFileCursor : DataTableCursor, IDataChange {

		private ITextFile file;

		public TextFileCursor(IDataConnection con, ITextFile textFile) : base(con, textFile.Table) {
			file = textFile;
		}

		#region IDataChange Members

		public void Insert() {
			file.Table.Rows.Add(RowBuffer.ItemArray);
			file.Table.AcceptChanges();
			file.Save();
		}

		public void Delete() {
			// Delete followed by AcceptChanges removes the row from the table, and the view no
			// longer shows it.
			CurrentRow.Delete();
			file.Table.AcceptChanges();
			file.Save();
		}

		public void Update() {
			CurrentRow.ItemArray = RowBuffer.ItemArray;
			file.Table.AcceptChanges();
			file.Save();
		}

		#endregion
	}
}
