using System;
using Sage.Data.CRE.Transactional;

namespace Sage.Data.CRE
{
	/// <summary>
	/// The ITSFieldInfo describes a single field of a legacy table: its name,
	/// number, data type, description and XML description.
	/// </summary>
	public interface ITSFieldInfo
	{
		/// <summary>
		/// Retrieves the name of a field record.  Example: firstname
		/// </summary>
		string Name
		{
			get;
		}

		/// <summary>
		/// Retrieves the field number.  Example: for firstname this value
		/// is 8.
		/// </summary>
		int FieldNumber
		{
			get;
		}

		/// <summary>
		/// Retrieves the data type of the field.  Example, for firstname,
		/// this value is a String.
		/// </summary>
		Type DataType
		{
			get;
		}

		/// <summary>
		/// Retrieves a description of the field.  Some are verbose (good), and others
		/// are simply useless filler (bad).
		/// </summary>
		string Description
		{
			get;
		}

		/// <summary>
		/// Stores an XML description of the field.
		/// </summary>
		string Xml
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Interface for creating a transaction
	/// </summary>
	public interface ITSTransaction
	{
		/// <summary>
		/// Begins a transaction
		/// </summary>
		/// <param name="action">BEGIN, START, ROLLBACK, etc.</param>
		/// <returns>boolean.  True if successful.</returns>
		bool BeginTransaction(LockAction action);

		/// <summary>
		/// Commits the transaction to the legacy file
		/// </summary>
		/// <returns>boolean.  True if successful.</returns>
		bool CommitTransaction();

		/// <summary>
		/// Rolls back the transaction, leaving the legacy
		/// file in its original state.
		/// </summary>
		/// <returns>boolean.  True if successful.</returns>
		bool RollbackTransaction();
	}

	/// <summary>
	/// Interface for exposing the connection to BE users
	/// </summary>
	public interface ITransactional
	{

		/// <summary>
		/// Simply returns the connection.  This is to allow the BE's access to our exposed interfaces
		/// without using a straight Sage.Data.CRE.IDataBridge.
		/// </summary>
		Sage.Data.CRE.Transactional.IDataConnection Transactional
		{
			get;
		}
	}


	/// <summary>
	/// Represents KeyActivation Interface
	/// </summary>
	public interface IKeyActivation
	{
		/// <summary>
		/// To activate or deactivate a key
		/// </summary>
		/// <param name="abbr">File Abbr</param>
		/// <param name="filename">File Name</param>
		/// <param name="keyNumber">Key Number</param>
		/// <param name="activate">To activate or deactivate the key</param>
		void ActivateKey(string abbr, string filename, int keyNumber, bool activate);

	    /// <summary>
	    /// To check alternate key is active
	    /// </summary>
	    /// <param name="abbr">Abbr</param>
	    /// <param name="filename">File Name</param>
	    /// <param name="keyNumber">Key Number</param>
	    /// <returns>a boolean value that says if the given key is active or not</returns>
	    bool IsKeyActive(string abbr, string filename, int keyNumber);
	}

	/// <summary>
	/// Represents File Filter
	/// </summary>
	public interface IFileFilter
	{
	    /// <summary>
	    /// To filter the records of a file
	    /// </summary>
	    /// <param name="filterInformation">filter information</param>
	    void FilterOnFile(string filterInformation);

	    /// <summary>
	    /// To clear the filters
	    /// </summary>
	    void ClearFilter();
	}

	/// <summary>
	/// Represents Notification of Load Data
	/// </summary>
	public interface INotifyLoadData
	{
		/// <summary>
		/// Begin Load Data
		/// </summary>
		void BeginLoadData();

		/// <summary>
		/// End Load Data
		/// </summary>
		void EndLoadData();
	}
}
