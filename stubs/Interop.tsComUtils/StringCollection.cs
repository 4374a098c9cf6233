// Stand-in for the COM utility string collection: the messages a transaction manager hands back.
using System.Collections;
using System.Collections.Generic;

namespace Interop.tsComUtils
{
  public interface IStringCollection : IEnumerable
  {
    int Count { get; }
  }

  public interface StringCollection : IStringCollection { }

  public class StringCollectionClass : StringCollection
  {
    List<string> _items = new List<string>();

    public int Count { get { return _items.Count; } }

    public void Add(string item) { _items.Add(item); }

    public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
  }
}
