using System;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Provides an interface for locking the current record, and unlocking all records.
	/// </summary>
	public interface IDataRecordLock
	{
		/// <summary>
		/// Occurs when a record is Locked, either explicitly, or implicitly.
		/// </summary>
		event EventHandler Locked;

		/// <summary>
		/// Occurs when a record is Unlocked, either explicitly or implicitly.
		/// </summary>
		event EventHandler Unlocked;

		/// <summary>
		/// Locks the current record in the File/Layer.
		/// </summary>
		void LockRecord();

		/// <summary>
		/// Unlocks all records locked by the current user.
		/// </summary>
		void UnlockAllRecords();
	}
}
