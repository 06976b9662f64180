/*
 * Holds one database connection and its current transaction, and starts transactions on it. A
 * process-wide isolation level, Snapshot until SetDbIsolationLevel changes it, is used by the
 * parameterless BeginTransaction, and each FentevoTransaction returned is built around this
 * context.
 */
using System.Data;
using System.Data.Common;

namespace Fentevo.DAL;

public class DbContext
{
#region STATIC PROERTY
    private static IsolationLevel dbIsolationLevel = IsolationLevel.Snapshot;
    public static IsolationLevel DbIsolationLevel
    {
        get
        {
            return dbIsolationLevel;
        }
    }
    
    public static void SetDbIsolationLevel(IsolationLevel _DbIsolationLevel)
    {
        dbIsolationLevel = _DbIsolationLevel;
    }

#endregion

    public bool hasConnection { get; set; }
    public DbConnection? Connection {get; set;}

    public DbTransaction? Transaction {get; set;}

    public FentevoTransaction BeginTransaction()
    {
        return BeginTransaction(DbIsolationLevel);
    }
    
    public FentevoTransaction BeginTransaction(IsolationLevel isolationLevel)
    {
        // Connection must already be set; a closed one is opened here so a transaction can begin
        // on it.
        if(Connection!.State == ConnectionState.Closed)
            Connection.Open();

        // Each call replaces the stored transaction, which CreateCommand attaches to new commands.
        Transaction = Connection.BeginTransaction(isolationLevel);
        return new FentevoTransaction(this);
    }
}
