// Stand-in for the record engine's transactions. The stand-in writes each change to its file at once; a
// transaction on a data folder keeps the first content of each record and header file written under that folder
// while it is active, and puts it back when it is rolled back. Its state: active from creation, committed or
// cancelled at its end.
using System.Collections.Generic;
using System.IO;

namespace Sage.Data.CRE.Transactional
{
    public class XioTransaction : IDataTransaction
    {
        static List<XioTransaction> _active = new List<XioTransaction>();
        IDataConnection _con;
        TransactionMode _mode = TransactionMode.Active;
        string _folder;
        Dictionary<string, byte[]> _journal = new Dictionary<string, byte[]>();

        public XioTransaction(IDataConnection con, DataFolder df) : this(con)
        {
            if (df != null && df.Path != null)
            {
                _folder = Path.GetFullPath(df.Path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                lock (_active) _active.Add(this);
            }
        }

        /// <summary>Called before a record or header file is written: each active transaction on its folder keeps the
        /// file's content from before the first write.</summary>
        internal static void Journal(string path)
        {
            path = Path.GetFullPath(path);
            lock (_active)
                foreach (XioTransaction t in _active)
                    if (path.StartsWith(t._folder) && !t._journal.ContainsKey(path))
                        t._journal[path] = File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        protected XioTransaction(IDataConnection con) { _con = con; }

        public IDataConnection Connection { get { return _con; } }

        public virtual TransactionMode Mode { get { return _mode; } }

        public void Commit() { End(TransactionMode.Committed); }

        public void Rollback()
        {
            lock (_active)
                foreach (KeyValuePair<string, byte[]> file in _journal)
                    if (file.Value == null)
                        File.Delete(file.Key);
                    else
                        File.WriteAllBytes(file.Key, file.Value);
            End(TransactionMode.Cancelled);
        }

        void End(TransactionMode mode)
        {
            _mode = mode;
            lock (_active)
            {
                _active.Remove(this);
                _journal.Clear();
            }
        }
    }

    public class TsioTransaction : XioTransaction
    {
        public TsioTransaction(IDataConnection con) : base(con) { }
    }

    public class NoOpTransaction : XioTransaction
    {
        public NoOpTransaction(IDataConnection con) : base(con) { }
    }

    /// <summary>The connection's transaction before any has begun: never active.</summary>
    public class EmptyTransaction : XioTransaction
    {
        public EmptyTransaction(IDataConnection con) : base(con) { }

        public override TransactionMode Mode { get { return TransactionMode.None; } }
    }
}
