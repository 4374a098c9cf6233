using System;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Summary description for IDataCursor.
	/// </summary>
	public interface IDataCursor : IDisposable
	{
		/// <summary>
		/// Returns the data connection associated with this cursor.
		/// </summary>
		IDataConnection Connection
		{
			get;
		}

		/// <summary>
		/// Returns the field buffer for the associated table.
		/// </summary>
		IDataRecordBuffer RecordBuffer
		{
			get;
		}

		/// <summary>
		/// Returns the index structure for the associated table.
		/// </summary>
		IDataIndexSchema IndexSchema
		{
			get;
		}

		/// <summary>
		/// Returns/sets the value of the index cursor.
		/// </summary>
		int Index
		{
			get;set;
		}

		CursorState State
		{
			get;
		}

		/// <summary>
		/// Returns the number of records in the table to which the cursor
		/// has been opened.
		/// </summary>
		/// <remarks>
		/// This should return the number of records in the underlying table. This is determined at the time
		/// the cursor is opened, and doesn't account for changes to this value made by FetchFirst or FetchLast.
		/// </remarks>
		int RecordCount
		{
			get;
		}

		void Close();
		
		event EventHandler Closed;

		// In general, the FetchXXX methods mimic the corresponding
		// ISAMxxx APIs of the underlying data engine.
		
		/// <returns>Accepts current key value, locks associated record, increments cursor to
		/// point to the next ordered logical record (according to the currently selected key),
		/// and fills field buffer with associated data. In multi thread environment: if cursor
		/// is already positioned at the end of the file no record is retrieved and the current
		/// cursor record remains unchanged.</returns>
		bool FetchNext();
		
		/// <returns>Accepts current key value, locks associated record, decrements cursor to
		/// point to the previous ordered logical record (according to the currently selected
		/// key), and fills field buffer with associated data. In multi thread environment: if
		/// cursor is already positioned at the beginning of the file no record is retrieved and
		/// the current cursor record remains unchanged.</returns>
		bool FetchPrevious();
		
		/// <summary>
		/// Accepts current key value, locks associated record and fills field buffer with
		/// associated data.
		/// </summary>
		/// <returns>true if current record exists, false otherwise.</returns>
		bool FetchCurrent();
		
		/// <returns>Accepts current key value, offsets cursor position to the beginning of the
		/// file, locks associated record, and fills field buffer with associated data.</returns>
		bool FetchFirst();
		
		/// <returns>Accepts current key value, offsets cursor position to the end of the file,
		/// locks associated record, and fills field buffer with associated data.</returns>
		bool FetchLast();
		
		/// <returns>Accepts current key value, restores any existing cursor position, locks
		/// associated record, seeks record whose key value equals the current key buffer, and
		/// fills field buffer with associated data. If no record matches the current key buffer,
		/// no record is retrieved and current cursor record remains unchanged. FetchEQ does not
		/// affect cursor position, but does establish a starting point for subsequent FetchNext
		/// or FetchPrevious calls.</returns>
		bool FetchEQ();
	}
}
