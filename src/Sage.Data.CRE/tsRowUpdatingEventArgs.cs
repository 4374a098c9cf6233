/*
 * Subclasses the ADO.NET RowUpdatingEventArgs without adding any members.
 */
namespace Sage.Data.CRE
{
	using System.Data;
	using System.Data.Common;

	/// <summary>
	/// Summary description for RowUpdatingEventArgs.
	/// </summary>
	public class tsRowUpdatingEventArgs : RowUpdatingEventArgs
	{		
		/// <summary>
		/// Passes all four arguments unchanged to the base constructor and keeps no extra state.
		/// </summary>
		public tsRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType type, DataTableMapping tableMapping) : base(row, command, type, tableMapping)
		{
		}
	}
}
