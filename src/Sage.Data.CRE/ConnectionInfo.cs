using System;
using Sage.Data.AOF;

namespace Sage.Data.CRE
{
	/// <summary>
	/// The connection details of a data folder opened through the record-file data provider.
	/// </summary>
	public class CREPervasiveConnectionInfo : ConnectionInfo
	{
		private string _provider;
		private string _database;
		private string _userId;
		private string _password;

		public CREPervasiveConnectionInfo(string provider, string database, string userId, string password)
		{
			_provider = provider;
			_database = database;
			_userId = userId;
			_password = password;
		}

		/// <summary>The data folder path.</summary>
		public string Database
		{
			get { return _database; }
		}

		public override string ConnectionString
		{
			get
			{
				return string.Format("provider={0};dbq={1};uid={2};pwd={3}", _provider,
					ConnectionStringPathEscapeTool.EscapePath(_database ?? ""), _userId, _password);
			}
		}
	}

	/// <summary>
	/// The connection details of a company (accounting) data folder.
	/// </summary>
	public class AccountingConnectionInfo : CREPervasiveConnectionInfo
	{
		public AccountingConnectionInfo(string dataFolder, string userId, string password)
			: base("Accounting Data", dataFolder, userId, password)
		{
		}
	}

	/// <summary>
	/// The connections of the session: the company data folder the host has opened, and the system files.
	/// </summary>
	public static class CurrentConnectionInfo
	{
		private static IConnectionInfo _accounting;

		public static void SetAccountingInfo(IConnectionInfo info)
		{
			_accounting = info;
		}

		public static IConnectionInfo GetAccountingInfo()
		{
			return _accounting;
		}

		public static IConnectionInfo GetSystemInfo()
		{
			return new CREPervasiveConnectionInfo("System", "", "", "");
		}
	}
}
