using Fentevo.DomainMapper;
using Fentevo.DomainMapper.ModelData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Fentevo.DAL.DbHelper
{
	public class DbHelperBase
	{
		protected const string fieldSeparator = ", ";
        public static int databaseTimeout = 30; // 30sec
        public static int extendedDatabaseTimeout = 600; // 10 min

        protected Dictionary<Type, DbObjectData> tables = null;
        protected DataTable tablesShemaInfo = null;
        protected DataTable columnsShemaInfo = null;
        protected DataTable indexesShemaInfo = null;

        protected string connectionString = "";
        /// <summary>
        /// One context per thread: each thread opens its own connection, and a new thread starts
        /// with null until GetConnection runs.
        /// </summary>
        [ThreadStatic]
        protected static DbContext dbContext;

        public void Initialize(string pConnectionString, Dictionary<Type, DbObjectData> pTables)
        {
            connectionString = pConnectionString;
            tables = pTables;
        }

        public DbConnection GetConnectionObject()
        {
            return dbContext?.Connection;
        }

        public DbCommand CreateCommand()
        {
            // Requires GetConnection to have run on this thread first; otherwise dbContext is null
            // and this throws.
            DbCommand cmd = dbContext.Connection.CreateCommand();
            cmd.CommandTimeout = DbHelperBase.databaseTimeout; // in seconds
            // Commands created inside a transaction must carry it, or the provider rejects them or
            // runs them outside the transaction.
            if(dbContext.Transaction != null)
                cmd.Transaction = dbContext.Transaction;
            return cmd;
        }

        public FentevoTransaction BeginTransaction() // use default IsolationLevel from DBManager
        {
            return dbContext.BeginTransaction();
        }

        public FentevoTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return dbContext.BeginTransaction(isolationLevel);
        }

        public void PrepareParameter(ref DbParameter parameter)
        {
        } // end PrepareParameter

        public int ExecuteInsert(DbCommand command)
        {
            // it appends last index command automatically for insert queries,
            // in all other cases just call command.ExecuteScalar() function.
            command.CommandText += "; SELECT " + DBManager.dbHelper.GetLastInsertIdCommand();
            object result = command.ExecuteScalar();
            // Convert.ToInt32 throws if the id does not fit in an int, and returns 0 for a DBNull
            // result.
            var tmp = Convert.ToInt32(result);
            return tmp;
        }

        /// <summary>
        /// Orders tables so a referenced table comes before the tables whose foreign keys point at
        /// it: tables without foreign keys first, then the rest as their targets are placed.
        /// </summary>
        protected List<DbObjectData> GetOrderedTables()
        {
            var response = new List<DbObjectData>();   // DbObjectData records without fk dependency first
            response.AddRange(tables.Values.Where(x => !x.hasForeignKeys));     // tables without foreign keys

            var remaining = new List<DbObjectData>(tables.Values.Where(x => x.hasForeignKeys));  // tables with foreign keys stay in remaining list
            var pullout = new List<DbObjectData>();
            int i = 0;
            while (remaining.Count > 0)
            {
                bool not_ready = false;
                foreach (var fk in remaining[i].ForeignKeys)
                {
                    // pick the one that differ from current table name
                    if (remaining.Count(x => x.GetDbObjectType() == fk.Property.PropertyType && fk.Property.PropertyType != fk.Property.DeclaringType) > 0)
                    {
                        not_ready = true;
                        break;
                    }
                }
                if (!not_ready)
                {
                    pullout.Add(remaining[i]);
                    remaining.RemoveAt(i);
                    // Restarts the scan from the front because removing a table may unblock ones
                    // already skipped.
                    i = 0; // we set this to zero to check the new table/pos again
                }
                else
                    i++; // try next record to check

                // A full pass with nothing removable means a foreign key cycle among the remaining
                // tables, so sorting stops with an exception instead of looping.
                if (remaining.Count > 0 && i >= remaining.Count)
                {
                    throw new Exception("Unable to sort DbObjectData");
                }
                
            }
            response.AddRange(pullout);
            return response;
        }

    } // end of class DbHelperBase

} // end namespace
