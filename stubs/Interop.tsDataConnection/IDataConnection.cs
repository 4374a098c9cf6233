// Stand-in for the data-connection COM interfaces: the members the posting code calls (part 009).
using System.Runtime.InteropServices;

namespace Interop.tsDataConnection
{
  [Guid("6E1B3B40-2C57-4C2E-9B1D-0A8E2F6C7D01")]
  public interface IDataConnection
  {
    void Connect(string database);
  }

  public interface IConnectionActivate
  {
    void Activate();
    void Deactivate();
  }
}
