using System.Data.Common;

namespace Fentevo.DAL
{
  /// <summary>
  /// Creates and opens a provider connection of type T at construction, so callers always receive
  /// an open connection.
  /// </summary>
  public class FentevoConnection<T> : FentevoConnection
    where T : DbConnection, new()
  {
    public FentevoConnection(FentevoTransaction? transaction, string connectionString)
      : base(transaction)
    {
      this.Connection = Activator.CreateInstance<T>();
      this.Connection.ConnectionString = connectionString;
      this.Connection.Open();
    }
  }

  /// <summary>
  /// Records the owning transaction, if any, which FentevoCommand uses to decide whether disposing
  /// the command closes this connection.
  /// </summary>
  public class FentevoConnection : IDisposable
  {
    public readonly FentevoTransaction? Transaction;
    public DbConnection Connection { get; protected set; }

    public FentevoConnection(FentevoTransaction? transaction)
    {
      this.Transaction = transaction;
    }
    public void Dispose()
    {
      // A transaction's connection is closed by the transaction (as FentevoCommand leaves it open), not by a using
      // of GetConnection() inside the transaction.
      if (this.Transaction == null)
        this.Connection.Dispose();
    }
  }
}
