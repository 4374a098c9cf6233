/*
 * Reads settings held in an ISTOSettings table through DataTableCursor navigation and writes them
 * through insert, update and delete. Each write commits the table change with AcceptChanges and
 * then saves the settings.
 */
namespace Sage.Data.CRE.Transactional {
	/// <summary>
	/// DataCursor interface for the MINOVIOSettings.</summary>
	/// <remarks>
	/// By inheriting from DataTableCursor we get a Read-Only cursor.  
	/// We then implement IDataChange interface for Write oper.
	/// </remarks>
	internal class MINOVIOSettingsCursor : DataTableCursor, IDataChange {

		private ISTOSettings MINOVIOSettings;

		public MINOVIOSettingsCursor(IDataConnection con, ISTOSettings MINOVIOSettingsType) : base(con, MINOVIOSettingsType.Table) {
			MINOVIOSettings = MINOVIOSettingsType;
		}

		public void Insert() {
			MINOVIOSettings.Table.Rows.Add(RowBuffer.ItemArray);
			MINOVIOSettings.Table.AcceptChanges();
			MINOVIOSettings.Save();
		}

		public void Update() {
			// Update and Delete act on the row at the last fetched position, not on a row found by
			// key.
			CurrentRow.ItemArray = RowBuffer.ItemArray;
			MINOVIOSettings.Table.AcceptChanges();
			MINOVIOSettings.Save();
		}

		public void Delete() {
			CurrentRow.Delete();
			MINOVIOSettings.Table.AcceptChanges();
			MINOVIOSettings.Save();
		}
	}
}
