using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain.Crm;

namespace Fentevo.DomainMaps;

/// <summary>
/// Static data mapper for RecordedTime rows. All SQL fragments start empty and must be set through
/// SetSQLs before any query method runs, otherwise the statements are built without columns, table
/// name or key condition.
/// </summary>
public class RecordedTimeMap
{
    protected static string InsertProperties = string.Empty;

    public static string SelectProperties { get; private set; } = string.Empty;

    protected static string UpdateProperties = string.Empty;

    protected static string PrimaryKeyWhereClause = string.Empty;

    protected static string TableName = string.Empty;

    /// <summary>
    /// Replaces all five SQL fragments at once. The state is static, so the values are shared by
    /// every caller of this class.
    /// </summary>
    public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
    {
        InsertProperties = insert;
        SelectProperties = select;
        UpdateProperties = update;
        PrimaryKeyWhereClause = primaryKeyWhereClause;
        TableName = tableName;
    }

    #region Methods
    /// <summary>
    /// Prepends a table alias to each column name in SelectProperties and returns the result.
    /// E.g. "Id, Name" -> "alias.Id, alias.Name"
    /// </summary>
    /// <param name="alias">The table alias to prepend</param>
    /// <returns>SelectProperties string with each column prefixed by the alias</returns>
    public static string SelectPropertiesWithAlias(string alias)
    {
        // Only ", " is treated as a separator. For example, "Id, WorkTaskId" with alias "r"
        // becomes "r.Id, r.WorkTaskId", while "Id,WorkTaskId" becomes "r.Id,WorkTaskId" and only
        // the first column gets the alias.
        string result = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return result;
    }

    /// <summary>
    /// Inserts into the DB an object of type <see cref="RecordedTime">RecordedTime</see>
    /// </summary>
    /// <param name="objRecordedTime">An instance of <see cref="RecordedTime">RecordedTime</see> to be inserted</param>
    /// <returns>If successful, the Id of the inserted record</returns>
    public static int Insert(RecordedTime objRecordedTime)
    {
        // InsertProperties is appended straight after the quoted table name, so it must supply its
        // own leading space, column list and values that use the p1_ to p7_ parameter names from
        // AddParameters.
        string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC +InsertProperties;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;
            AddParameters(command, objRecordedTime);
            // The Id returned by ExecuteInsert is written back onto the object, so the caller's
            // instance carries the new key after this call.
            objRecordedTime.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(RecordedTime));
        }
        return objRecordedTime.Id;
    }

    /// <summary>
    /// Updates the DB with the data from a certain instance of type <see cref="RecordedTime">RecordedTime</see>
    /// </summary>
    /// <param name="objRecordedTime">An instance of <see cref="RecordedTime">RecordedTime</see> containing the data to be updated</param>
    /// <returns>The number of updated records</returns>
    public static int Update(RecordedTime objRecordedTime)
    {
        // UpdateProperties and PrimaryKeyWhereClause are joined with no separator between them, so
        // the key clause must begin with its own space. It is expected to refer to par_Id.
        string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;

            // par_Id is added before the column parameters. Providers that bind parameters by
            // position depend on this order matching the placeholders in the statement.
            DbParameter par_Id = command.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = objRecordedTime.Id;
            command.Parameters.Add(par_Id);

            AddParameters(command, objRecordedTime);
                  
            return command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Retrieves a record from DB as an instance of <see cref="RecordedTime">RecordedTime</see>
    /// </summary>
    /// <param name="id">The id of the requested record</param>
    /// <returns>An instance of <see cref="RecordedTime">RecordedTime</see> built from DB data, or null when the record was not found</returns>
    public static RecordedTime Select(int id)
    {
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;

            DbParameter par_Id = command.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = id;
            command.Parameters.Add(par_Id);

            // This instance is replaced by MapFromReader on a hit and is never returned on a miss.
            RecordedTime objRecordedTime = new RecordedTime();
            using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
            {
                // A missing id returns null rather than an empty object.
                if (dbReader.HasRows && dbReader.Read())
                    objRecordedTime = MapFromReader(dbReader);
                else
                    return null;
            }
            return objRecordedTime;
        }

    }

    /// <summary>
    /// Selects all available records for the database table linked to <see cref="RecordedTime">RecordedTime</see>
    /// </summary>
    /// <returns>A list with instances of the <see cref="RecordedTime">RecordedTime</see> class</returns>
    public static List<RecordedTime> SelectAll()
    {
        // Passing nulls selects every row with no filter and no parameters.
        return SelectAll(null, null);
    }

    /// <summary>
    /// Selects all available records for the database table linked to <see cref="RecordedTime">RecordedTime</see>
    /// </summary>
    /// <param name="cacheWhereClause">Optional part of the query used by the cache. No need to include "order by".</param><param name="dbParams">Optional parameters for cacheWhereClause</param>
    /// <returns>A list with instances of the <see cref="RecordedTime">RecordedTime</see> class</returns>
    public static List<RecordedTime> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
    {
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
        // The clause is appended after a single space, so it must start with its own keyword, such
        // as "where".
        if (cacheWhereClause != null)
            sql = sql + " " + cacheWhereClause;
        
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter dbp in dbParams)
                {
                    DbParameter par = command.CreateParameter();
                    par.ParameterName = dbp.Name;
                    par.DbType = dbp.ParamType;
                    par.Value = dbp.Value;

                    DBManager.dbHelper.PrepareParameter(ref par);
                    command.Parameters.Add(par);
                }
            }
            
            // The text is set after the parameters are added. Both must be in place before
            // ExecuteReader runs.
            command.CommandText = sql;
            List<RecordedTime> list = new List<RecordedTime>();
            using (DbDataReader dbReader = command.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                {
                    list.Add(MapFromReader(dbReader));
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Selects all available records for the database table linked to <see cref="RecordedTime">RecordedTime</see> that fit the condition described by sqlWhere
    /// </summary>
    /// <param name="sqlWhere">Query used to filter the results.</param><param name="dbParams">Parameters for above query. Can be null for no parameters</param>
    /// <returns>A list with instances of the <see cref="RecordedTime">RecordedTime</see> class</returns>
    public static List<RecordedTime> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
    {
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    /// <summary>
    /// Selects all available records for the database table linked to <see cref="RecordedTime">RecordedTime</see> that fit the condition described by sqlWhere
    /// </summary>
    /// <param name="sqlWhere">Query used to filter the results.</param><param name="dbParams">Parameters for above query. Can be null for no parameters</param>
    /// <param name="limit">Optional limit</param><param name="offset">Optional offset. Is ignored if limit is 0 or both are 0.</param>
    /// <returns>A list with instances of the <see cref="RecordedTime">RecordedTime</see> class</returns>
    public static List<RecordedTime> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
    {
        // The where text goes through the helper before use, and the limit and offset clauses are
        // appended last so they follow the filter.
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

        // A limit of 0 means no slicing, which is how SelectAllWhere passes 0, 0 to fetch every
        // matching row.
        sql = DBManager.dbHelper.AddOffsetLimitClauses(sql,limit,offset);

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;
          
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter dbp in dbParams)
                {
                    DbParameter par = command.CreateParameter();
                    par.ParameterName = dbp.Name;
                    par.DbType = dbp.ParamType;
                    par.Value = dbp.Value;

                    DBManager.dbHelper.PrepareParameter(ref par);
                    command.Parameters.Add(par);
                }
            }
            
            List<RecordedTime> list = new List<RecordedTime>();
            using (DbDataReader dbReader = command.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                {
                    list.Add(MapFromReader(dbReader));
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Selects all available records for the database table linked to <see cref="RecordedTime">RecordedTime</see>. The query to be executed must be a simple SELECT query (no fancy stuff and no ORDER BY!)
    /// </summary>
    /// <param name="sql">The SQL SELECT statement to be executed against the database</param><param name="dbParams">Parameters for above query. Can be null for no parameters</param>
    /// <returns>A list with instances of the <see cref="RecordedTime">RecordedTime</see> class</returns>
    public static List<RecordedTime> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
    {
        return SlicedSelectAllCustom(sql,dbParams,0,0);
    }

    /// <summary>
    /// Selects all available records for the database table linked to <see cref="RecordedTime">RecordedTime</see>. The query to be executed must be a simple SELECT query (no fancy stuff and no ORDER BY!)
    /// </summary>
    /// <param name="sql">The SQL SELECT statement to be executed against the database</param><param name="dbParams">Parameters for above query. Can be null for no parameters</param>
    /// <param name="limit">Optional limit</param><param name="offset">Optional offset. Is ignored if limit is 0 or both are 0.</param>
    /// <returns>A list with instances of the <see cref="RecordedTime">RecordedTime</see> class</returns>
    public static List<RecordedTime> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
    {
        // The caller provides the whole statement, so its column order must match what
        // MapFromReader reads by position.
        string sqlCom = sql;
        sqlCom = DBManager.dbHelper.PrepareWhereClause(sqlCom);
        sqlCom = DBManager.dbHelper.AddOffsetLimitClauses(sqlCom,limit,offset);

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sqlCom;

            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter dbp in dbParams)
                {
                    DbParameter par = command.CreateParameter();
                    par.ParameterName = dbp.Name;
                    par.DbType = dbp.ParamType;
                    par.Value = dbp.Value;

                    DBManager.dbHelper.PrepareParameter(ref par);
                    command.Parameters.Add(par);
                }
            }
            
            List<RecordedTime> list = new List<RecordedTime>();
            using (DbDataReader dbReader = command.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                {
                    list.Add(MapFromReader(dbReader));
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Selects one available record for the database table linked to <see cref="RecordedTime">RecordedTime</see> that fits the condition described by sqlWhere.
    /// /// </summary>
    /// <param name="sqlWhere">Query used to filter the results.</param><param name="dbParams">Parameters for above query. Can be null for no parameters</param>
    /// <returns>An instance of the <see cref="RecordedTime">RecordedTime</see> class</returns>
    public static RecordedTime SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
       // A limit of 1 with offset 0 fetches at most one row. Without an ORDER BY in sqlWhere,
       // which row comes back when several match depends on the database.
       List<RecordedTime> wl = SlicedSelectAllWhere(sqlWhere, dbParams, 1,0);
       if (wl!=null && wl.Count>0)
          return wl[0];
       return null;
    }

	/// <summary>
    /// Counts how many records are in the database corresponding to a certain query and with specific parameters
    /// /// </summary>
    /// <param name="sqlWhere">Query used to filter the results.</param><param name="dbParams">Parameters for above query. Can be null for no parameters</param>
    /// <returns> an int with the result of count(*), i.e. the number of records which fulfil the condition defined by sqlWhere</returns>
    public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere); 
        string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter dbp in dbParams)
                {
                    DbParameter par = command.CreateParameter();
                    par.ParameterName = dbp.Name;
                    par.DbType = dbp.ParamType;
                    par.Value = dbp.Value;

                    DBManager.dbHelper.PrepareParameter(ref par);
                    command.Parameters.Add(par);
                }
            }
            // Convert.ToInt32 turns the provider's scalar into an int, since count(*) can come
            // back as a wider integer type.
            int res = Convert.ToInt32(command.ExecuteScalar());
            return res;
        }
    }

    /// <summary>
    /// Deletes a record from the database corresponding to a specific instance of type <see cref="RecordedTime">RecordedTime</see>
    /// </summary>
    /// <param name="objRecordedTime">The instance of RecordedTime containing the data of the record that will be deleted from the database</param>
    /// <returns>The number of deleted records</returns>
    public static int Delete(RecordedTime objRecordedTime)
    {
        string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;

            DbParameter par_Id = command.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = objRecordedTime.Id;
            command.Parameters.Add(par_Id);
            
            // Returns 0 when no row has the object's Id.
            int count = command.ExecuteNonQuery();
            return count;
        }
    }
    
	 /// <summary>
   /// Deletes the records from the database corresponding to a certain query
   /// </summary>
   /// <param name="sqlWhere">The condition to be fulfilled by the deleted records</param>
   /// <param name="dbParams">The parameters of the sqlWhere query</param>
   /// <returns>The number of deleted records</returns>
    public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
      // An empty or missing condition may delete every row in the table, depending on what
      // PrepareWhereClause returns.
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere); 
      string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
         command.CommandText = sql;
         
         if (dbParams != null && dbParams.Count > 0)
         {foreach(DbMapParameter dbp in dbParams)
           {
            DbParameter par=command.CreateParameter();
            par.ParameterName=dbp.Name;
            par.DbType=dbp.ParamType;
            par.Value=dbp.Value;
            
            DBManager.dbHelper.PrepareParameter(ref par);
            command.Parameters.Add(par);
           }
         }
         int count = Convert.ToInt32(command.ExecuteNonQuery());
         return count;
      }
    }
    
    #endregion

    #region Helper Methods
    /// <summary>
    /// Maps a <see cref="DbDataReader">DbDataReader</see> instance to a <see cref="RecordedTime">RecordedTime</see> instance
    /// </summary>
    /// <param name="dbReader">The DbDataReader instance containing the data from the database</param>
    /// <returns>A mapped <see cref="RecordedTime">RecordedTime</see> instance </returns>
    public static RecordedTime MapFromReader(DbDataReader dbReader)
    {
        RecordedTime objRecordedTime = new RecordedTime();

        if (!dbReader.IsDBNull(0))
           objRecordedTime.Id = dbReader.GetInt32(0);
        if (!dbReader.IsDBNull(1))
           objRecordedTime.WorkTaskId = dbReader.GetInt32(1);
        if (!dbReader.IsDBNull(2))
           objRecordedTime.UserId = dbReader.GetInt32(2);
        if(!dbReader.IsDBNull(3))
            objRecordedTime.RecordedStart = dbReader.GetDateTime(3);
        if (!dbReader.IsDBNull(4))
            objRecordedTime.RecordedEnd = dbReader.GetDateTime(4);
        // GetValue with Convert is used so that boolean columns stored as numbers also map to
        // bool.
        if (!dbReader.IsDBNull(5))
            objRecordedTime.Ongoing = Convert.ToBoolean(dbReader.GetValue(5)); 
        if (!dbReader.IsDBNull(6))
            objRecordedTime.RecordedTimeSource = (RecordedTimeSource)dbReader.GetInt32(6);
        if (!dbReader.IsDBNull(7))
           objRecordedTime.WorkTaskMessageId = dbReader.GetInt32(7);
        return objRecordedTime;
    }

    /// <summary>
    /// Adds to a database command the necessary parameters for Insert and Update operations
    /// </summary>
    /// <param name="command">The database command</param>
    /// <param name="objRecordedTime">A instance of <see cref="RecordedTime">RecordedTime</see> containing the data which will be sent to the database</param>
    public static void AddParameters(FentevoCommand command, RecordedTime objRecordedTime)
    {
        DbParameter par_WorkTaskId = command.CreateParameter();
        par_WorkTaskId.ParameterName = "p1_WorkTaskId";
        par_WorkTaskId.DbType = DbType.Int32;
        // Ids of zero or below are stored as NULL, so an unset reference becomes NULL instead of a
        // foreign key value of 0.
        if (objRecordedTime.WorkTaskId > 0)
            par_WorkTaskId.Value = objRecordedTime.WorkTaskId;
        else
            par_WorkTaskId.Value = System.DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref par_WorkTaskId);
        command.Parameters.Add(par_WorkTaskId);
        DbParameter par_UserId = command.CreateParameter();
        par_UserId.ParameterName = "p2_UserId";
        par_UserId.DbType = DbType.Int32;
        if (objRecordedTime.UserId > 0)
            par_UserId.Value = objRecordedTime.UserId;
        else
            par_UserId.Value = System.DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref par_UserId);
        command.Parameters.Add(par_UserId);
        DbParameter par_RecordedStart = command.CreateParameter();
        par_RecordedStart.ParameterName = "p3_RecordedStart";
        // The date and bool types come from DBManager so that each database engine gets the type
        // it expects.
        par_RecordedStart.DbType = DBManager.DbDateType;
        par_RecordedStart.Value = objRecordedTime.RecordedStart; 
        DBManager.dbHelper.PrepareParameter(ref par_RecordedStart);
        command.Parameters.Add(par_RecordedStart);
        DbParameter par_RecordedEnd = command.CreateParameter();
        par_RecordedEnd.ParameterName = "p4_RecordedEnd";
        par_RecordedEnd.DbType = DBManager.DbDateType;
        par_RecordedEnd.Value = objRecordedTime.RecordedEnd; 
        DBManager.dbHelper.PrepareParameter(ref par_RecordedEnd);
        command.Parameters.Add(par_RecordedEnd);
        DbParameter par_Ongoing = command.CreateParameter();
        par_Ongoing.ParameterName = "p5_Ongoing";
        par_Ongoing.DbType = DBManager.DbBoolType;
        par_Ongoing.Value = objRecordedTime.Ongoing; 
        DBManager.dbHelper.PrepareParameter(ref par_Ongoing);
        command.Parameters.Add(par_Ongoing);
        DbParameter par_RecordedTimeSource = command.CreateParameter();
        par_RecordedTimeSource.ParameterName = "p6_RecordedTimeSource";
        par_RecordedTimeSource.DbType = DbType.Int32;
        // The enum value is passed as-is with an Int32 type, and MapFromReader casts the stored
        // int back to the enum.
        par_RecordedTimeSource.Value = objRecordedTime.RecordedTimeSource; 
        DBManager.dbHelper.PrepareParameter(ref par_RecordedTimeSource);
        command.Parameters.Add(par_RecordedTimeSource);
        DbParameter par_WorkTaskMessageId = command.CreateParameter();
        par_WorkTaskMessageId.ParameterName = "p7_WorkTaskMessageId";
        par_WorkTaskMessageId.DbType = DbType.Int32;
        if (objRecordedTime.WorkTaskMessageId > 0)
            par_WorkTaskMessageId.Value = objRecordedTime.WorkTaskMessageId;
        else
            par_WorkTaskMessageId.Value = System.DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref par_WorkTaskMessageId);
        command.Parameters.Add(par_WorkTaskMessageId);
    }
    #endregion
}
