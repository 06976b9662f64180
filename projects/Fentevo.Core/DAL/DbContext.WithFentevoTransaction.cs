/*
 * Holds the open connection and current transaction for one unit of database work, and wraps that
 * transaction in a disposable handle. Commit, Rollback and Dispose act on whatever transaction the
 * context holds when they are called. Dispose also clears Transaction, so commands made afterwards
 * by DbHelperBase.CreateCommand are no longer enlisted.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Fentevo.DAL
{
    public class DbContext
    {
        public bool hasConnection { get; set; }
        public DbConnection Connection { get; set; }
        public DbTransaction Transaction { get; set; }

        public FentevoTransaction BeginTransaction() // use default IsolationLevel from DBManager
        {
            return BeginTransaction(DBManager.DbIsolationLevel);
        }
        
        public FentevoTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            // Connection must already be assigned and open; the new transaction replaces whatever
            // Transaction held before.
            Transaction = Connection.BeginTransaction(isolationLevel);
            return new FentevoTransaction(this);
        }
    } // end DbContext

    public class FentevoTransaction : IDisposable
    {
        private DbContext dbContext = null;

        public FentevoTransaction(DbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public void Rollback()
        {
            dbContext.Transaction.Rollback();
        }

        public void Commit()
        {
            dbContext.Transaction.Commit();
        }

        public void Dispose()
        {
            dbContext.Transaction.Dispose();
            dbContext.Transaction = null;
        }
    } // end FentevoTransaction

    public class EmptyDisposable : IDisposable
    {
        public void Dispose()
        { }
    }
} // end namespace
