using System.Data;
using System.Data.Common;
using System.Transactions;
using Fentevo.DomainMapper;
using Fentevo.DomainMapper.ModelData;

namespace Fentevo.DAL.DbHelper
{
  public abstract class DbHelperBase<T> where T : DbConnection, new()
  {
    protected const string fieldSeparator = ", ";

    protected string connectionString = "";
    protected int commandTimeout = 30;
    protected int databaseTimeout = 30;
    protected int extendedDatabaseTimeout = 10800;
    protected Dictionary<Type, DbObjectData> tables;
    protected DataTable tablesShemaInfo;
    protected DataTable columnsShemaInfo;
    protected DataTable indexesShemaInfo;

    public abstract System.Data.IsolationLevel GetDbIsolationLevel();
    public abstract string GetLastInsertIdCommand();

    /// <summary>
    /// The extended timeout is never below the normal one: for example 30 and 10 give 30 for both.
    /// </summary>
    public void Initialize(string pConnectionString, int pDatabaseTimeout, int pExtendedDatabaseTimeout, Dictionary<Type, DbObjectData> pTables)
    {
      this.connectionString = pConnectionString;
      this.commandTimeout = this.databaseTimeout = pDatabaseTimeout;
      this.extendedDatabaseTimeout = Math.Max(pExtendedDatabaseTimeout, pDatabaseTimeout);
      this.tables = pTables;
      // Raised to the extended timeout in seconds so transactions with long-running commands are
      // not cut off at the machine-wide maximum.
#if NET
      TransactionManager.MaximumTimeout = TimeSpan.FromSeconds(this.extendedDatabaseTimeout);
#endif
    }

    /// <summary>
    /// Affects only commands created afterwards, because the timeout is copied into each command
    /// when it is built.
    /// </summary>
    public void ExtendCommandTimeout()
    {
      this.commandTimeout = this.extendedDatabaseTimeout;
    }

    public void RevertCommandTimeout()
    {
      this.commandTimeout = this.databaseTimeout;
    }

    public FentevoTransaction BeginTransaction()
    {
      return this.BeginTransaction(this.GetDbIsolationLevel());
    }

    public FentevoTransaction BeginTransaction(System.Data.IsolationLevel isolationLevel)
    {
      return new FentevoTransaction<T>(isolationLevel, this.connectionString);
    }

    /// <summary>
    /// Inside a transaction started through this class the transaction's connection is reused;
    /// otherwise a new connection opens, which the command closes when disposed.
    /// </summary>
    public FentevoConnection GetConnection()
    {
      var transaction = FentevoTransaction.GetTransaction();
      if (transaction != null)
      {
        return transaction.Connection;
      }
      else
      {
        return new FentevoConnection<T>(null, this.connectionString);
      }
    }

    public FentevoCommand CreateCommand()
    {
      var connection = this.GetConnection();
      return new FentevoCommand(connection, this.commandTimeout);
    }

    public string GetNextSequenceValueExpression()
    {
      return string.Empty;
    }

    public void PrepareParameter(ref DbParameter parameter)
    {
    }

    public string CreateMod(string a, string b)
    {
      return $"({a}) % ({b})";
    }

    public int ExecuteInsert(FentevoCommand command, Type domainType)
    {
      // Appends the dialect's last-insert-id query after the insert, so one round trip returns the
      // generated key as the scalar result.
      command.CommandText = $"{command.CommandText}; SELECT {this.GetLastInsertIdCommand()}";
      var identity = command.ExecuteScalar();
      // Convert.ToInt32 throws if the identity exceeds the int range; a null result converts to 0.
      var id = Convert.ToInt32(identity);
      return id;
    }

    /// <summary>
    /// Tables without foreign keys come first; the rest are added only once no table still waiting
    /// is among their referenced types. For example, with A referencing B and B referencing C, the
    /// order is C, B, A.
    /// </summary>
    protected List<DbObjectData> GetOrderedTables()
    {
      var result = new List<DbObjectData>();
      result.AddRange(this.tables.Values.Where(x => !x.hasForeignKeys));
      var tablesWithForeignKeys = new List<DbObjectData>(this.tables.Values.Where(x => x.hasForeignKeys));
      var swapList = new List<DbObjectData>();
      var i = 0;
      bool foreignTableFound;
      while (tablesWithForeignKeys.Count > 0)
      {
        foreignTableFound = false;
        foreach (var fk in tablesWithForeignKeys[i].ForeignKeys)
        {
          // Only tables still waiting block a table; tables already placed satisfy the reference.
          if (tablesWithForeignKeys.Count(x => x.GetDbObjectType() == fk.PropertyAtt.ForeignKey) > 0)
          {
            foreignTableFound = true;
            break;
          }
        }

        if (!foreignTableFound)
        {
          swapList.Add(tablesWithForeignKeys[i]);
          tablesWithForeignKeys.RemoveAt(i);
          // After each placement the scan restarts from the first waiting table, because the
          // removal may unblock earlier ones.
          i = 0;
        }
        else
          i++;

        // A full pass placing nothing means a circular reference, including a table referencing
        // itself, so sorting cannot finish.
        if (i >= tablesWithForeignKeys.Count && tablesWithForeignKeys.Count > 0)
          throw new Exception("Unable to sort DbObjectData");
      }

      result.AddRange(swapList);
      return result;
    }
  }
}
