namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// The API extensions to IDataCursor.
	/// </summary>
	public interface IDataCursorEx
	{
		/// <returns>Accepts current key value, restores any existing cursor position, locks
		/// associated record, seeks record whose key value is greater than or equal to the
		/// current key buffer, and fills field buffer with associated data. If no record matches
		/// the current key buffer, no record is retrieved and current cursor record remains
		/// unchanged. FetchGE does not affect cursor position, but does establish a starting
		/// point for subsequent FetchNext or FetchPrevious calls.</returns>
		bool FetchGE();

		/// <returns>Accepts current key value, restores any existing cursor position, locks
		/// associated record, seeks record whose key value is greater than the current key
		/// buffer, and fills field buffer with associated data. If no record matches the current
		/// key buffer, no record is retrieved and current cursor record remains unchanged.
		/// FetchGT does not affect cursor position, but does establish a starting point for
		/// subsequent FetchNext or FetchPrevious calls.</returns>
		bool FetchGT();
		
		/// <returns>Either locks the current record in the table or fetches the default record
		/// according to the ISAM library. Defaults the cursor index position to zero.</returns>
		bool FetchDefaults();
		
		/// <summary>
		/// Given the presently established key in the table, this method will count the number
		/// of records that match the key.
		/// </summary>
		/// <returns>The total number of records that match the currently established key.</returns>
		int FetchCount();
	}
}
