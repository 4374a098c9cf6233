/*
 * Adapts an engine transaction to the ADO.NET IDbTransaction interface. BeginTransaction maps the
 * isolation level to a LockAction, stores the level and the connection, and starts an engine
 * transaction, taken from the connection's DataBridge, only when the connection is a
 * tsDbConnection. Commit and Rollback forward to that engine transaction, so BeginTransaction must
 * first have run with such a connection.
 */
using System;
using System.Data;

namespace Sage.Data.CRE
{
    public class tsDbTransaction : IDbTransaction
    {
        private ITSTransaction _transaction;
        private IDbConnection _associatedConnection;
        /// <summary>
        /// Reported by IsolationLevel until BeginTransaction stores the requested level; this
        /// default is itself a level that BeginTransaction rejects.
        /// </summary>
        private IsolationLevel _isolationLevel = IsolationLevel.ReadUncommitted;

        public void BeginTransaction(IDbConnection assocConnection, IsolationLevel level)
        {
             LockAction lockAct = this.GetLockActionFromLevel(level);
             _isolationLevel = level;
             _associatedConnection = assocConnection;

             if(_associatedConnection is tsDbConnection)
             {
                 _transaction = ((tsDbConnection)_associatedConnection).DataBridge.GetTransaction();
                 _transaction.BeginTransaction(lockAct);
             }
        }
        
        public void Rollback()
        {
            _transaction.RollbackTransaction();
        }
        
        public void Commit()
        {
            _transaction.CommitTransaction();
        }
        
        public IDbConnection Connection
        {
            get
            {
                return _associatedConnection;
            }
        }

        public System.Data.IsolationLevel IsolationLevel
        {
            get{return _isolationLevel;}	
        }

        public void Dispose()
        {
            
        }

        /// <summary>
        /// Only ReadCommitted, which gives NoLock, and RepeatableRead, which gives ManualLock, are
        /// accepted. The five other listed levels throw ArgumentException, and because
        /// BeginTransaction calls this first, nothing has been stored when that happens. A value
        /// outside the listed cases falls through and yields NoLock.
        /// </summary>
        private LockAction GetLockActionFromLevel(System.Data.IsolationLevel level)
        {
            LockAction lockAct = LockAction.NoLock;
            switch(level)
            {
                case System.Data.IsolationLevel.ReadUncommitted:
                case System.Data.IsolationLevel.Chaos:
                case System.Data.IsolationLevel.Unspecified:
                case System.Data.IsolationLevel.Serializable:
                case System.Data.IsolationLevel.Snapshot:
                    throw new ArgumentException(ProviderResources.UnsupportedIsolationLevel);

                case System.Data.IsolationLevel.ReadCommitted:
                    lockAct = LockAction.NoLock;
                    break;

                case System.Data.IsolationLevel.RepeatableRead:
                    lockAct = LockAction.ManualLock;
                    break;
            }
            return lockAct;
        }
    }
}
