using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps;

/// <summary>
/// Static data mapper for RegionHoliday rows. SetSQLs must be called before any query method,
/// because all SQL fragments start empty and are shared by every caller.
/// </summary>
public class RegionHolidayMap
{
    protected static string InsertProperties = string.Empty;

    public static string SelectProperties { get; private set; } = string.Empty;

    protected static string UpdateProperties = string.Empty;

    protected static string PrimaryKeyWhereClause = string.Empty;

    protected static string TableName = string.Empty;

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
        // Only ", " is treated as a separator. For example, "Id, Deleted" with alias "h" becomes
        // "h.Id, h.Deleted".
        string result = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return result;
    }

    /// <summary>
    /// Inserts a RegionHoliday and writes the generated Id back onto the passed object.
    /// InsertProperties must carry its own leading space and use the p1_ to p3_ parameter names.
    /// </summary>
    public static int Insert(Domain.RegionHoliday objRegionHoliday)
    {
        string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC +InsertProperties;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;
            AddParameters(command, objRegionHoliday);
            objRegionHoliday.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Domain.RegionHoliday));
        }
        return objRegionHoliday.Id;
    }

    /// <summary>
    /// Updates the DB with the data from a certain instance of type <see cref="Domain.RegionHoliday">RegionHoliday</see>
    /// </summary>
    /// <param name="objRegionHoliday">An instance of <see cref="Domain.RegionHoliday">RegionHoliday</see> containing the data to be updated</param>
    /// <returns>The number of updated records</returns>
    public static int Update(Domain.RegionHoliday objRegionHoliday)
    {
        // The key clause is appended with no separator, so it must start with its own space and
        // refer to par_Id.
        string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;

            // par_Id is added before the column parameters, which matters for providers that bind
            // by position.
            DbParameter par_Id = command.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = objRegionHoliday.Id;
            command.Parameters.Add(par_Id);

            AddParameters(command, objRegionHoliday);
                  
            return command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Retrieves a record from DB as an instance of <see cref="Domain.RegionHoliday">RegionHoliday</see>
    /// </summary>
    /// <param name="id">The id of the requested record</param>
    /// <returns>An instance of <see cref="Domain.RegionHoliday">RegionHoliday</see> built from DB data, or null when the record was not found</returns>
    public static Domain.RegionHoliday Select(int id)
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

            Domain.RegionHoliday objRegionHoliday = new Domain.RegionHoliday();
            using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
            {
                // A missing id returns null rather than an empty object.
                if (dbReader.HasRows && dbReader.Read())
                    objRegionHoliday = MapFromReader(dbReader);
                else
                    return null;
            }
            return objRegionHoliday;
        }

    }

    /// <summary>
    /// Selects all available records for the database table linked to <see cref="Domain.RegionHoliday">RegionHoliday</see>
    /// </summary>
    /// <param name="includeDeleted">Whether to include deleted records or not</param>
    /// <returns>A list with instances of the <see cref="Domain.RegionHoliday">RegionHoliday</see> class</returns>
    public static List<Domain.RegionHoliday> SelectAll(bool includeDeleted)
    {
        // Passing nulls applies no cache clause and no extra parameters.
        return SelectAll(includeDeleted, null, null);
    }

    /// <summary>
    /// Selects all available records for the database table linked to <see cref="Domain.RegionHoliday">RegionHoliday</see>
    /// </summary>
    /// <param name="includeDeleted">Whether to include deleted records or not</param>
    /// <param name="cacheWhereClause">Optional part of the query used by the cache. No need to include "order by".</param><param name="dbParams">Optional parameters for cacheWhereClause</param>
    /// <returns>A list with instances of the <see cref="Domain.RegionHoliday">RegionHoliday</see> class</returns>
    public static List<Domain.RegionHoliday> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
    {
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
        if (cacheWhereClause != null)
            sql = sql + " " + cacheWhereClause;
        
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            // The soft-delete filter is appended after cacheWhereClause, joined to it with "and".
            if (!includeDeleted)
            {
                sql = sql + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                DbParameter par_deleted = command.CreateParameter();
                par_deleted.ParameterName = "deleted";
                // This filter uses DbType.Boolean, while AddParameters writes Deleted with
                // DBManager.DbBoolType.
                par_deleted.DbType = DbType.Boolean;
                par_deleted.Value = false;

                DBManager.dbHelper.PrepareParameter(ref par_deleted);
                command.Parameters.Add(par_deleted);
            }
            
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
            
            // The text is set only here because the deleted filter may have extended sql after the
            // command was created.
            command.CommandText = sql;
            List<Domain.RegionHoliday> list = new List<Domain.RegionHoliday>();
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
    /// Selects all available records for the database table linked to <see cref="Domain.RegionHoliday">RegionHoliday</see> that fit the condition described by sqlWhere
    /// </summary>
    /// <param name="sqlWhere">Query used to filter the results.</param><param name="dbParams">Parameters for above query. Can be null for no parameters</param>
    /// <returns>A list with instances of the <see cref="Domain.RegionHoliday">RegionHoliday</see> class</returns>
    public static List<Domain.RegionHoliday> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    /// <summary>
    /// Selects all available records for the database table linked to <see cref="Domain.RegionHoliday">RegionHoliday</see> that fit the condition described by sqlWhere
    /// </summary>
    /// <param name="sqlWhere">Query used to filter the results.</param><param name="dbParams">Parameters for above query. Can be null for no parameters</param>
    /// <param name="limit">Optional limit</param><param name="offset">Optional offset. Is ignored if limit is 0 or both are 0.</param>
    /// <returns>A list with instances of the <see cref="Domain.RegionHoliday">RegionHoliday</see> class</returns>
    public static List<Domain.RegionHoliday> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
    {
        // The limit and offset clauses are appended after the filter. A limit of 0 returns every
        // matching row.
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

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
            
            List<Domain.RegionHoliday> list = new List<Domain.RegionHoliday>();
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
    /// Selects all available records for the database table linked to <see cref="Domain.RegionHoliday">RegionHoliday</see>. The query to be executed must be a simple SELECT query (no fancy stuff and no ORDER BY!)
    /// </summary>
    /// <param name="sql">The SQL SELECT statement to be executed against the database</param><param name="dbParams">Parameters for above query. Can be null for no parameters</param>
    /// <returns>A list with instances of the <see cref="Domain.RegionHoliday">RegionHoliday</see> class</returns>
    public static List<Domain.RegionHoliday> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
    {
        return SlicedSelectAllCustom(sql,dbParams,0,0);
    }

    /// <summary>
    /// Selects all available records for the database table linked to <see cref="Domain.RegionHoliday">RegionHoliday</see>. The query to be executed must be a simple SELECT query (no fancy stuff and no ORDER BY!)
    /// </summary>
    /// <param name="sql">The SQL SELECT statement to be executed against the database</param><param name="dbParams">Parameters for above query. Can be null for no parameters</param>
    /// <param name="limit">Optional limit</param><param name="offset">Optional offset. Is ignored if limit is 0 or both are 0.</param>
    /// <returns>A list with instances of the <see cref="Domain.RegionHoliday">RegionHoliday</see> class</returns>
    public static List<Domain.RegionHoliday> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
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
            
            List<Domain.RegionHoliday> list = new List<Domain.RegionHoliday>();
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
    /// Selects one available record for the database table linked to <see cref="Domain.RegionHoliday">RegionHoliday</see> that fits the condition described by sqlWhere.
    /// /// </summary>
    /// <param name="sqlWhere">Query used to filter the results.</param><param name="dbParams">Parameters for above query. Can be null for no parameters</param>
    /// <returns>An instance of the <see cref="Domain.RegionHoliday">RegionHoliday</see> class</returns>
    public static Domain.RegionHoliday SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
       // A limit of 1 with offset 0 fetches at most one row. Without an ORDER BY, which row comes
       // back when several match depends on the database.
       List<Domain.RegionHoliday> wl = SlicedSelectAllWhere(sqlWhere, dbParams, 1,0);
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
            // back as a wider integer type. Soft-deleted rows are counted unless sqlWhere excludes
            // them.
            int res = Convert.ToInt32(command.ExecuteScalar());
            return res;
        }
    }

    /// <summary>
    /// Deletes a record from the database corresponding to a specific instance of type <see cref="Domain.RegionHoliday">RegionHoliday</see>
    /// </summary>
    /// <param name="objRegionHoliday">The instance of RegionHoliday containing the data of the record that will be deleted from the database</param>
    /// <returns>The number of deleted records</returns>
    public static int Delete(Domain.RegionHoliday objRegionHoliday)
    {
        string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;

            DbParameter par_Id = command.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = objRegionHoliday.Id;
            command.Parameters.Add(par_Id);
            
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
    /// Maps a <see cref="DbDataReader">DbDataReader</see> instance to a <see cref="Domain.RegionHoliday">RegionHoliday</see> instance
    /// </summary>
    /// <param name="dbReader">The DbDataReader instance containing the data from the database</param>
    /// <returns>A mapped <see cref="Domain.RegionHoliday">RegionHoliday</see> instance </returns>
    public static Domain.RegionHoliday MapFromReader(DbDataReader dbReader)
    {
        Domain.RegionHoliday objRegionHoliday = new Domain.RegionHoliday();

        if (!dbReader.IsDBNull(0))
           objRegionHoliday.Id = dbReader.GetInt32(0);
        // GetValue with Convert is used so that boolean columns stored as numbers also map to
        // bool.
        if (!dbReader.IsDBNull(1))
            objRegionHoliday.Deleted = Convert.ToBoolean(dbReader.GetValue(1)); 
        if (!dbReader.IsDBNull(2))
           objRegionHoliday.RegionId = dbReader.GetInt32(2);
        if (!dbReader.IsDBNull(3))
           objRegionHoliday.HolidayId = dbReader.GetInt32(3);
        return objRegionHoliday;
    }

    /// <summary>
    /// Adds to a database command the necessary parameters for Insert and Update operations
    /// </summary>
    /// <param name="command">The database command</param>
    /// <param name="objRegionHoliday">A instance of <see cref="Domain.RegionHoliday">RegionHoliday</see> containing the data which will be sent to the database</param>
    public static void AddParameters(FentevoCommand command, Domain.RegionHoliday objRegionHoliday)
    {
        // The p1 to p3 prefixes follow column order so that positional providers bind the values
        // correctly.
        DbParameter par_Deleted = command.CreateParameter();
        par_Deleted.ParameterName = "p1_Deleted";
        par_Deleted.DbType = DBManager.DbBoolType;
        par_Deleted.Value = objRegionHoliday.Deleted; 
        DBManager.dbHelper.PrepareParameter(ref par_Deleted);
        command.Parameters.Add(par_Deleted);
        DbParameter par_RegionId = command.CreateParameter();
        par_RegionId.ParameterName = "p2_RegionId";
        par_RegionId.DbType = DbType.Int32;
        par_RegionId.Value = objRegionHoliday.RegionId; 
        DBManager.dbHelper.PrepareParameter(ref par_RegionId);
        command.Parameters.Add(par_RegionId);
        DbParameter par_HolidayId = command.CreateParameter();
        par_HolidayId.ParameterName = "p3_HolidayId";
        par_HolidayId.DbType = DbType.Int32;
        par_HolidayId.Value = objRegionHoliday.HolidayId; 
        DBManager.dbHelper.PrepareParameter(ref par_HolidayId);
        command.Parameters.Add(par_HolidayId);
    }
    #endregion
}
