/*
 * Declares a disposable connection that holds naming, qualifier and credential settings and
 * reports its state, schema, transaction group and current transaction. Open, TestConnection and
 * Close manage its lifetime, and it creates cursors, formatters and transactions.
 */
using System;

namespace Sage.Data.CRE.Transactional
{
	/// <summary>
	/// Summary description for IDataConnection.
	/// </summary>
	public interface IDataConnection : IDisposable
	{
		event ConnectionRefreshedEventHandler ConnectionRefreshed;

		string DatabaseQualifier
		{
			get;set;
		}

		NameMode NamingMode
		{
			get;set;
		}
		
		string UserID
		{
			get;set;
		}
		
		string Password
		{
			get;set;
		}
		
		ConnectState State
		{
			get;
		}
		
		IDataSchema	Schema
		{
			get;
		}
		
		int TransactionGroup
		{
			get;
		}
		
		IDataTransaction CurrentTransaction
		{
			get;
		}

		void Open();
		
		void TestConnection();
		
		void Close();
		
		void CreateFile(string fileName, string dictionaryName, int fileCode);
		
		IDataCursor CreateCursor(string name);

		IDataFormat CreateFormatter();

		/// <summary>
		/// Adds a CursorMode and an incompatible-open flag to the name-only overload.
		/// </summary>
		IDataCursor CreateCursor(string name, CursorMode mode, bool open_incompatible);
		
		IDataTransaction BeginTransaction();

		void SetKeepDataFilesOpen(bool bKeepDataFilesOpen);
	}
}
