// Stand-in for the object-factory COM interface: the members the posting code calls (part 009).
using System;

namespace Interop.tsObjectFactory
{
  public interface IObjectFactory
  {
    string DeveloperID { set; }
    object CreateObjectEx(Guid clsid, Guid iid);
    object CreateObject(string progId);
    void SetLibraryKey(string library, string key);
  }
}
