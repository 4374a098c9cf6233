// Stand-in for the Sage.Data.AOF working set: named values handed to data adapters and agents.
using System.Collections;

namespace Sage.Data.AOF
{
    public class WorkingSet
    {
        Hashtable _values = new Hashtable();

        public bool Contains(string name) { return _values.ContainsKey(name); }

        public object GetValue(string name) { return _values[name]; }
    }
}
