// Stand-in for the record engine's transactions. The stand-in writes each change to its file at once, so a
// transaction only carries its state: active from creation, committed or cancelled at its end.
namespace Sage.Data.CRE.Transactional
{
    public class XioTransaction : IDataTransaction
    {
        IDataConnection _con;
        TransactionMode _mode = TransactionMode.Active;

        public XioTransaction(IDataConnection con, DataFolder df) : this(con) { }

        protected XioTransaction(IDataConnection con) { _con = con; }

        public IDataConnection Connection { get { return _con; } }

        public virtual TransactionMode Mode { get { return _mode; } }

        public void Commit() { _mode = TransactionMode.Committed; }

        public void Rollback() { _mode = TransactionMode.Cancelled; }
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
