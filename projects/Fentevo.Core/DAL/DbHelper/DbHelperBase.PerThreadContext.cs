/*
 * Builds and runs database commands through a per-thread DbContext kept in a ThreadStatic field,
 * so each thread uses its own connection and transaction. The methods here read that field but
 * never assign it, and CreateCommand and BeginTransaction require it and its Connection to be
 * non-null. Initialize stores the connection string, timeouts and table map. GetOrderedTables
 * orders that map so referenced tables precede the tables that reference them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Fentevo.DomainMapper.ModelData;

namespace Fentevo.DAL.DbHelper
{
	public abstract class DbHelperBase
	{
		protected const string fieldSeparator = ", ";
		protected string connectionString = "";
		protected int commandTimeout = 30;
		protected int databaseTimeout = 30;
		/// <summary>
		/// The default is three hours (10800 seconds).
		/// </summary>
		protected int extendedDatabaseTimeout = 3 * 3600;
		protected Dictionary<Type, DbObjectData> tables;
		protected DataTable tablesShemaInfo = null;
		protected DataTable columnsShemaInfo = null;
		protected DataTable indexesShemaInfo = null;

/// <summary>
/// Each thread has its own copy, which stays null until it is assigned on that thread.
/// </summary>
[ThreadStatic]
protected static DbContext dbContext = null;

public abstract string GetLastInsertIdCommand();

public void Initialize(string pConnectionString, 
                        int pDatabaseTimeout, int pExtendedDatabaseTimeout, 
                        Dictionary<Type, DbObjectData> pTables)
{
    connectionString = pConnectionString;
    commandTimeout = pDatabaseTimeout;
    databaseTimeout = pDatabaseTimeout;
    // For example, Initialize(…, 30, 10, …) sets the extended timeout to 30, so
    // ExtendCommandTimeout never shortens the timeout.
    extendedDatabaseTimeout = Math.Max(pExtendedDatabaseTimeout, pDatabaseTimeout);
    tables = pTables;
}
#region PROVIDERS
        #region Db related provider methods
        public void ExtendCommandTimeout()
        {
            commandTimeout = extendedDatabaseTimeout;
        }

        public void RevertCommandTimeout()
        {
            commandTimeout = databaseTimeout;
        }

		public DbConnection GetConnectionObject()
		{
			return dbContext?.Connection;
		}  

		public DbCommand CreateCommand()
		{
			DbCommand command = dbContext!.Connection!.CreateCommand();
			command.CommandTimeout = commandTimeout;
			if(dbContext!.Transaction != null)
				command.Transaction = dbContext!.Transaction;
			
			return command;
		}

		public FentevoTransaction BeginTransaction()
		{
			return dbContext!.BeginTransaction();
		}

		public FentevoTransaction BeginTransaction(IsolationLevel isolationLevel)
		{
			return dbContext!.BeginTransaction(isolationLevel);
		}

		public string GetNextSequenceValueExpression()
		{
			return string.Empty; 
		}

		public void PrepareParameter(ref DbParameter parameter)
		{}

		public string CreateMod(string a, string b)
		{
			return "(" + a + ") % (" + b + ")";
		}

		public int ExecuteInsert(DbCommand command)
		{
			// The id query is appended to the same batch so that ExecuteScalar returns the new id;
			// a null result gives 0, and DBNull makes Convert.ToInt32 throw.
			command.CommandText += "; SELECT " + GetLastInsertIdCommand();

			var result = command.ExecuteScalar();
			int id = Convert.ToInt32(result);
			return id;
		}       
        #endregion
#endregion

#region PRIVATE

protected List<DbObjectData> GetOrderedTables()
{
    List<DbObjectData> tmpLst = new List<DbObjectData>();

    tmpLst.AddRange(tables.Values.Where(x => x.hasForeignKeys == false));

    List<DbObjectData> leftOver = 
        new List<DbObjectData>(tables.Values.Where(x => x.hasForeignKeys));
    List<DbObjectData> sorted = new List<DbObjectData>();

    // Repeatedly scans leftOver for a table whose foreign keys point at no type still in leftOver,
    // moves it to sorted and restarts at 0. Example: A references B, B references C, and C has no
    // keys; A is skipped, then B is taken, then A, giving C, B, A.
    int index = 0;
    while (leftOver.Count > 0)
    {
        bool found = false;
        foreach (var fk in leftOver[index].ForeignKeys)
        {
            if (leftOver.Count(x => x.GetDbObjectType() == 
            fk.PropertyAtt!.ForeignKey) > 0)
            {
                found = true;
                break;
            }
        }
        if (!found)
        {
            sorted.Add(leftOver[index]);
            leftOver.RemoveAt(index);
            index = 0;
        }
        else
            ++index;

        // Running past the end means every remaining table references one still left (a cycle or a
        // self-reference), so sorting fails.
        if(leftOver.Count > 0)
            if (!(index < leftOver.Count))
                throw new Exception("Unable to sort DbObjectData");
    }

    tmpLst.AddRange(sorted);
    return tmpLst;
}
#endregion
	}
}
