// Stand-in for the accounting connection details (Sage.Data.CRE): a company data folder opened with the
// "Accounting Data" provider, and the core (system) data with the "Core" provider.
using Sage.Data.AOF;

namespace Sage.Data.CRE
{
    public class AccountingConnectionInfo : ConnectionInfo
    {
        public AccountingConnectionInfo(string connectionString) : base(connectionString) { }
    }

    public class CREPervasiveConnectionInfo : AccountingConnectionInfo
    {
        public CREPervasiveConnectionInfo(string database, string user, string password)
            : base("provider=Accounting Data;dbq=" + ConnectionStringPathEscapeTool.EscapePath(database) + ";uid=" + user + ";pwd=" + password)
        {
            Database = database;
        }

        public string Database { get; private set; }
    }
}
