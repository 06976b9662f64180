using System.Data;
using System.Data.Common;

namespace Fentevo.DAL
{
  /// <summary>
  /// Wraps a DbCommand bound to a FentevoConnection, so disposing the command also settles who
  /// closes the connection.
  /// </summary>
  public class FentevoCommand : IDisposable
  {
    public readonly FentevoConnection Connection;
    public readonly DbCommand Command;

    public string CommandText { get => this.Command.CommandText; set => this.Command.CommandText = value; }
    public int CommandTimeout { get => this.Command.CommandTimeout; set => this.Command.CommandTimeout = value; }
    public DbParameterCollection Parameters { get => this.Command.Parameters; }

    public DbParameter CreateParameter() => this.Command.CreateParameter();
    public int ExecuteNonQuery() => this.Command.ExecuteNonQuery();
    public DbDataReader ExecuteReader() => this.Command.ExecuteReader();
    public DbDataReader ExecuteReader(CommandBehavior behavior) => this.Command.ExecuteReader(behavior);
    public object? ExecuteScalar() => this.Command.ExecuteScalar();

    public FentevoCommand(FentevoConnection connection, int commandTimeout)
    {
      this.Connection = connection;
      // The command is created on the wrapped connection, which is already open when it comes from
      // the shown connection types.
      this.Command = connection.Connection.CreateCommand();
      this.Command.CommandTimeout = commandTimeout;
    }

    /// <summary>
    /// Creates a parameter with its name, type and value set, without adding it, so the caller can
    /// prepare it for the dialect first. A null value becomes DBNull.Value.
    /// </summary>
    public DbParameter CreateParameter(string name, DbType dbType, object? value)
    {
      var dbParameter = this.CreateParameter();
      dbParameter.ParameterName = name;
      dbParameter.DbType = dbType;
      dbParameter.Value = value ?? DBNull.Value;
      return dbParameter;
    }

    public void AddParameter(string name, DbType dbType, object? value)
    {
      var dbParameter = this.CreateParameter();
      dbParameter.ParameterName = name;
      dbParameter.DbType = dbType;
      // A null value is stored as DBNull.Value, because ADO.NET providers do not send a plain null
      // as SQL NULL.
      dbParameter.Value = value ?? DBNull.Value;
      this.Parameters.Add(dbParameter);
    }

    public void ClearParameters()
    {
      this.Parameters.Clear();
    }

    public void Dispose()
    {
      this.Command.Dispose();
      // A connection owned by a transaction is shared by every command in it, so only a standalone
      // connection is closed here; the transaction disposes its own.
      if (this.Connection.Transaction == null)
      {
        this.Connection.Dispose();
      }
    }
  }
}
