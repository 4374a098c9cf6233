// Stand-in for the Sage.Data.AOF connection details: an IConnectionInfo names a data-provider connection string;
// ConnectionInfo keeps the connection's flags (e.g. "rls", record-level security) and can be copied.
using System;
using System.Collections;

namespace Sage.Data.AOF
{
    public interface IConnectionInfo
    {
        string ConnectionString { get; }
    }

    public abstract class ConnectionInfo : IConnectionInfo, ICloneable
    {
        Hashtable _flags = new Hashtable();

        public abstract string ConnectionString { get; }

        public void SetFlag(string name, bool value) { _flags[name] = value; }

        public object Clone()
        {
            ConnectionInfo copy = (ConnectionInfo)MemberwiseClone();
            copy._flags = (Hashtable)_flags.Clone();
            return copy;
        }
    }
}
