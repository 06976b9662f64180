using System.Collections.Concurrent;
using System.Data.Common;
using System.Transactions;
using Transaction = System.Transactions.Transaction;

namespace Fentevo.DAL
{
  public class FentevoTransaction<T> : FentevoTransaction
    where T : DbConnection, new()
  {
    public FentevoTransaction(System.Data.IsolationLevel isolationLevel, string connectionString)
      : base(isolationLevel)
    {
      try { this.Connection = new FentevoConnection<T>(this, connectionString); }
      catch { this.Dispose(); throw; }
    }
  }

  /// <summary>
  /// Opens a new ambient transaction and registers itself under that transaction's local
  /// identifier, so code running inside the scope can find it and reuse its single connection.
  /// </summary>
  public abstract class FentevoTransaction : IDisposable
  {
    /// <summary>
    /// Static and concurrent because lookups happen from any thread or async flow that carries the
    /// ambient transaction.
    /// </summary>
    private static readonly ConcurrentDictionary<string, FentevoTransaction> Transactions = new ConcurrentDictionary<string, FentevoTransaction>();

    private readonly TransactionScope TransactionScope;
    private readonly string LocalIdentifier;
    public FentevoConnection Connection { get; protected set; }

    protected FentevoTransaction(System.Data.IsolationLevel isolationLevel)
    {
      var transactionOptions = new TransactionOptions
      {
        IsolationLevel = ConvertIsolationLevel(isolationLevel)
      };

      // RequiresNew always starts an independent transaction, and async flow lets
      // Transaction.Current follow awaits so GetTransaction still finds this instance.
#if NET
      this.TransactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, transactionOptions, TransactionScopeAsyncFlowOption.Enabled);
#else
      // Mono (the net48 build's runtime) does not implement async flow: the transaction stays with the calling thread
      this.TransactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, transactionOptions);
#endif
      this.LocalIdentifier = Transaction.Current!.TransactionInformation.LocalIdentifier;
      // A duplicate identifier would make two instances share one registry key, so the scope just
      // opened is disposed before throwing.
      if (!Transactions.TryAdd(LocalIdentifier, this))
      {
        this.TransactionScope.Dispose();
        throw new InvalidOperationException($"LocalIdentifier {LocalIdentifier} already exists!");
      }
    }

    private static IsolationLevel ConvertIsolationLevel(System.Data.IsolationLevel isolationLevel)
    {
      switch (isolationLevel)
      {
        case System.Data.IsolationLevel.Unspecified:
          return IsolationLevel.Unspecified;
        case System.Data.IsolationLevel.Chaos:
          return IsolationLevel.Chaos;
        case System.Data.IsolationLevel.ReadUncommitted:
          return IsolationLevel.ReadUncommitted;
        case System.Data.IsolationLevel.ReadCommitted:
          return IsolationLevel.ReadCommitted;
        case System.Data.IsolationLevel.RepeatableRead:
          return IsolationLevel.RepeatableRead;
        case System.Data.IsolationLevel.Serializable:
          return IsolationLevel.Serializable;
        case System.Data.IsolationLevel.Snapshot:
          return IsolationLevel.Snapshot;
        default:
          throw new ArgumentOutOfRangeException(nameof(isolationLevel), isolationLevel, "IsolationLevel is not supported!");
      }
    }

    public static FentevoTransaction? GetTransaction()
    {
      if (Transaction.Current == null)
        return null;
      // Returns null when an ambient transaction exists but was not started through this class.
      if (Transactions.TryGetValue(Transaction.Current.TransactionInformation.LocalIdentifier, out var fentevoTransaction))
        return fentevoTransaction;
      return null;
    }

    public void Rollback()
    {
      // Disposing the scope without Complete rolls the transaction back.
      this.TransactionScope.Dispose();
    }

    public void Commit()
    {
      // Complete only marks the scope; the commit happens when Dispose ends the scope.
      this.TransactionScope.Complete();
    }

    public void Dispose()
    {
      // The shared connection is closed before the scope ends, and the registry entry is removed
      // last.
      this.Connection?.Connection.Dispose();
      this.TransactionScope.Dispose();
      Transactions.TryRemove(this.LocalIdentifier, out _);
    }
  }
}
