/*
 * Wraps one connection's transaction and records which tables were opened under it, so that
 * records locked on read there are unlocked on commit or rollback. AddTableCursor collects table
 * names only while a local transaction is open. Commit and Rollback clear the transaction and then
 * call UnlockRecords, which resets the lock action and the table list.
 */
using System;
using System.Collections.Generic;
using Sage.Data.CRE.Transactional;

namespace Sage.Data.CRE
{
    internal sealed class TSTransaction : ITSTransaction
    {
        // Legacy Properties:
        private IDataConnection _connection;
        /// <summary>
        /// Null when no transaction is open; every begin, commit and rollback method tests this
        /// field first.
        /// </summary>
        private IDataTransaction _internalTransaction;
        private LockAction _lockAction;
        /// <summary>
        /// Passed negated as the third argument when UnlockRecords reopens each table's cursor.
        /// </summary>
        private bool _openCompatible;      // CORE-5722: For OPEN COMPATIBLE/EXCLUSIVE, to match # locks.

        // tracking the number of inline tables...
        private List<string> _tables = new List<string>();

        public TSTransaction(IDataConnection connection, bool openCompatible)
        {
            _openCompatible = openCompatible;
            _connection = connection;
        }

        /// <summary>
        /// Each table name is kept once; cursors opened outside a local transaction are not
        /// recorded, so their locks are left alone.
        /// </summary>
        public void AddTableCursor(string tableName)
        {
            // only remember this cursor in a transaction. tells us what to unlock when the transaction goes away...
            if (this.InTransaction() && (!_tables.Contains(tableName)))
                _tables.Add(tableName);
        }

        /// <summary>
        /// Rejects NoAction, then starts a transaction; if one is already open the inner call
        /// returns false and this throws instead of replacing the current lock action.
        /// </summary>
        public bool BeginTransaction(LockAction action)
        {
            bool result = false;

            if (action == LockAction.NoAction)
                throw new ArgumentException(ProviderResources.BadTransactionLockState, "action");

            // begin a local transaction...
            result = BeginTransaction();
            if (result == true)
            {
                // user chose the action so set it here...
                _lockAction = action;
            }
            else
                throw new ArgumentException(ProviderResources.CantResetLockStateOnExistingTransaction, "action");
            return result;
        }

        public bool BeginTransaction()
        {
            if (null != _internalTransaction)
                return false;

            _internalTransaction = _connection.BeginTransaction();

            return true;
        }

        public bool CommitTransaction()
        {
            // if we have a transaction, commit it...
            if (null != _internalTransaction)
            {
                _internalTransaction.Commit();
                _internalTransaction = null;
                // The field is cleared only after Commit returns, so a Commit that throws leaves
                // the transaction set and the tables still recorded.
                UnlockRecords();
                return true;
            }
            return false;
        }

        public bool RollbackTransaction()
        {
            // if we have a transaction, roll it back...
            if (null != _internalTransaction)
            {
                _internalTransaction.Rollback();
                _internalTransaction = null;
                UnlockRecords();
                return true;
            }
            return false;
        }

        public bool InTransaction()
        {
            // A transaction in any mode other than Local counts as not in a transaction here.
            return (_internalTransaction != null) && (_internalTransaction.Mode == TransactionMode.Local);
        }

        public LockAction LockAction
        {
            get
            {
                return _lockAction;
            }
        }

        private void UnlockRecords()
        {
            // Only LockOnRead unlocks: for each recorded table a read-write cursor is opened, all
            // its record locks released, and the cursor closed.
            if (_lockAction == LockAction.LockOnRead)
            {
                foreach (string tableName in _tables)
                {
                    IDataCursor cursor = _connection.CreateCursor(tableName, CursorMode.ReadWrite, !_openCompatible);
                    IDataRecordLock lockedCursor = cursor as IDataRecordLock;
                    lockedCursor.UnlockAllRecords();
                    cursor.Close();
                }
            }
            _lockAction = default(LockAction);
            _tables.Clear();
        }
    }
}
