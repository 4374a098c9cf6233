namespace Sage.Data.CRE
{
	using System.Data;
	using System.Data.Common;

	/// <summary>
	/// Represents the arguments of the Row Updated Event.
	/// </summary>
	public class tsRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		public tsRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType type, DataTableMapping tableMapping) : base(row, command, type, tableMapping) {}
	}
}
