// Stand-in for the data-connection COM class: a connection to one company data folder, which the objects the suite
// manager creates work on.
using System.IO;
using System.Runtime.InteropServices;
using Interop.tsDataConnection;

namespace Interop.tsGoldDataConnection
{
  [Guid("6E1B3B40-2C57-4C2E-9B1D-0A8E2F6C7D02")]
  public class DataConnectionClass : IDataConnection, IConnectionActivate
  {
    public string Database { get; private set; }

    public void Connect(string database)
    {
      if (!Directory.Exists(database))
        throw new COMException("The data folder " + database + " does not exist.");
      Database = database;
    }

    public void Activate() { }

    public void Deactivate() { }
  }
}
