using System;
using System.Collections.Generic;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
  /// <summary>
  /// Mapper for Access rules. All SQL fragments live in static fields shared by every caller, so
  /// SetSQLs must run once before any query, or the statements are built from empty strings.
  /// </summary>
  public class AccessMap
  {
    /// <summary>
    /// Gets the full list of column names used by the SQL SELECT statements.
    /// Example: "Id, Deleted, Name, Description"
    /// </summary>
    public static string SelectProperties { get; private set; } = string.Empty;

    /// <summary>
    /// These strings are stored as given and pasted into the SQL text. Placeholder and column names
    /// inside them must match the parameter names that this class adds.
    /// </summary>
    protected static string InsertProperties = string.Empty;
    protected static string UpdateProperties = string.Empty;
    protected static string PrimaryKeyWhereClause = string.Empty;
    protected static string TableName = string.Empty;
    /// <summary>
    /// Sets SQL statements that use the Access column names.
    /// should be called before any call to SelectAll* methods 
    /// to set the actual SQL column names used in the record
    /// mapping.
    /// </summary>
    /// <param name="insert">A list of all column names used in the insert, in the same used
    /// generated from the Code Generator.</param>
    /// <param name="select">A list of all column names used in the select, in the same used
    /// generated from the Code Generator.</param>
    /// <param name="update">A list of all column names used in the update, in the same used
    /// generated from the Code Generator.</param>
    /// <param name="tableName">The name of the table.</param>
    public static void SetSQLs(string insert,
      string select,
      string update,
      string primaryKeyWhereClause,
      string tableName)
    {
      // This overwrites the previous values for every caller at once. There is no locking, so it
      // should be called before any query runs.
      InsertProperties = insert;
      SelectProperties = select;
      UpdateProperties = update;
      PrimaryKeyWhereClause = primaryKeyWhereClause;
      TableName = tableName;
    }

    /// <summary>
    /// Returns a string containing all properties in the class
    /// prefixed by the table alias defined in the where clause of the main select.
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias)
    {
      // Prefixes the alias to the first column and to each column after a ", " separator. For
      // example, alias "a" and "Id, Deleted, Action" give "a.Id, a.Deleted, a.Action". Only the
      // exact ", " separator is recognised, so a column after a bare comma keeps no prefix.
      string selectPropertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
      return selectPropertiesWithAlias;
    }

    /// <summary>
    /// Map a class Access to database row on table Access.
    /// </summary>
    /// <param name="objAccess">The Access object to save.</param>
    /// <returns></returns>
    public static int Insert(Domain.Access objAccess)
    {
      // InsertProperties supplies the column list and VALUES part, so its placeholders must use
      // the p1_ to p14_ names that AddParameters adds. Id is not among them.
      string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        AddParameters(command, objAccess);
        // The Id returned by ExecuteInsert is written back into the passed object, and that object
        // is changed even though it is also returned.
        objAccess.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Domain.Access));
      }
      return objAccess.Id;
    }

    /// <summary>
    /// Map a class Access to database row on table Access.
    /// </summary>
    /// <param name="objAccess">The Access object to save.</param>
    /// <returns></returns>
    public static int Update(Domain.Access objAccess)
    {
      // PrimaryKeyWhereClause is appended directly after the SET list, so it must start with its
      // own leading space and WHERE, and refer to the key as par_Id.
      string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;

        // primary key is the last parameter because it's the where clause.
        var dbPar1 = command.CreateParameter();
        dbPar1.DbType = System.Data.DbType.Int32;
        dbPar1.ParameterName = "par_Id";
        dbPar1.Value = objAccess.Id;
        command.Parameters.Add(dbPar1);

        // This adds the same p1_ to p14_ parameters as Insert, so UpdateProperties must use those
        // names.
        AddParameters(command, objAccess);
        // Returns the number of rows affected. Zero means no row had this Id.
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Selects one row in Access table mapped to a class.
    /// </summary>
    /// <param name="id">The id of the Access to retrieve.</param>
    /// <returns></returns>
    public static Domain.Access Select(int id)
    {
      // This uses the same key clause as Update and Delete, with par_Id as the only parameter.
      // Deleted rows are not filtered out here.
      string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        var dbPar1 = command.CreateParameter();
        dbPar1.DbType = System.Data.DbType.Int32;
        dbPar1.ParameterName = "par_Id";
        dbPar1.Value = id;
        command.Parameters.Add(dbPar1);

        // This placeholder is replaced by the mapped row, or discarded when no row is found.
        Domain.Access objAccess = new();
        using (System.Data.Common.DbDataReader dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
        {
          // With no matching row the method returns null, never an empty object, so callers must
          // check for null.
          if (dbReader.HasRows && dbReader.Read())
            objAccess = MapFromReader(dbReader);
          else
            return null;
        }
        return objAccess;
      }
    }	// Select


    /// <summary>                        
    /// Returns a List of all records in Access table.                     
    /// Makes use of the Select property to generate a SQL                   
    /// based on the columns defined in the order of the constructor.       
    /// The columns must also exist in the MapFromReader mapping method.    
    /// </summary>                                                           
    public static List<Domain.Access> SelectAll(bool includeDeleted)
    {
      // No extra clause and no extra parameters; only the Deleted filter applies when
      // includeDeleted is false.
      return SelectAll(includeDeleted, null, null);
    }

    /// <summary>                        
    /// Returns a List of all Accesses defined in database.                     
    /// Makes use of the Select property to generate a SQL                   
    /// based on the columns defined in the order of the constructor.       
    /// The columns must also exist in the MapFromReader mapping method.    
    /// </summary>            
    /// <param name="includeDeleted">Flag indicating to include or not 'deleted' records</param>                                               
    /// <param name="cacheWhereClause">The SQL where clause to be used in cache mode.</param>   
    /// <param name="dbParams">The list of parameters passed to the query and used by the where clause. 
    /// Pass null when not in use.</param>                                                                                         
    public static List<Domain.Access> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
    {
      string sql = "SELECT " + SelectProperties +
                    " FROM " + DBManager.IQC + TableName + DBManager.IQC;
      // The caller's clause goes straight after the table name, before any Deleted filter that is
      // added below.
      if (cacheWhereClause != null)
        sql += " " + cacheWhereClause;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        // no deleted rows 
        if (!includeDeleted)
        {
          // In the SQL text the parameter name carries the provider prefix from DbParamChar. The
          // parameter object itself is named plain "deleted".
          sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
          var dbPar = command.CreateParameter();
          dbPar.ParameterName = "deleted";
          dbPar.DbType = System.Data.DbType.Boolean;
          // Rows whose Deleted value is false are kept, so soft-deleted rows are hidden. A row
          // with NULL in Deleted does not match the filter either.
          dbPar.Value = false;
          DBManager.dbHelper.PrepareParameter(ref dbPar);
          command.Parameters.Add(dbPar);
        }

        // Caller parameters are added after "deleted", so no caller parameter may also be named
        // "deleted".
        if (dbParams != null && dbParams.Count > 0)
        {
          // add 'in runtime' list parameters
          foreach (DbMapParameter param in dbParams)
          {
            var dbPar = command.CreateParameter();
            dbPar.ParameterName = param.Name;
            dbPar.DbType = param.ParamType;
            dbPar.Value = param.Value;
            DBManager.dbHelper.PrepareParameter(ref dbPar);
            command.Parameters.Add(dbPar);
          }
        }

        command.CommandText = sql;
        var access = new List<Domain.Access>();

        using (System.Data.Common.DbDataReader dbReader = command.ExecuteReader())
        {
          // HasRows guards the first Read, so an empty result gives an empty list, never null.
          while (dbReader.HasRows && dbReader.Read())
            access.Add(MapFromReader(dbReader));
        }
        return access;
      }
    }

    /// <summary>                                    
    /// Returns a List of all Access in the database. Unlike the original                             
    /// the where clause is coded in runtime, not by the code generator.
    /// </summary>      
    /// <param name="sqlWhere">A SQL 'where' pseudo code including parameters names.
    /// e.g. 'where a.Id = @Id and Title = @Title'</param>
    /// <param name="dbParams">The list of parameters passed to the query and used by the where clause.
    /// Pass null when not in use.</param>                                        
    public static List<Domain.Access> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
    {
      // Limit 0 and offset 0 mean the whole result, with no paging.
      return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    /// <summary>                                    
    /// Returns a List of all Access in the database. Unlike the original                             
    /// the where clause is coded in runtime, not in the code generator.
    /// </summary>      
    /// <param name="sqlWhere">A SQL 'where' pseudo code including parameters names.
    /// e.g. 'where a.Id = @Id and Title = @Title'</param>
    /// <param name="dbParams">The list of parameters passed to the query and used by the where clause.
    /// Pass null when not in use.</param>                                       
    /// <param name="limit">The maximum number of rows returned by the query.
    /// This value is be zero 0 to include no limit.</param>
    /// <param name="offset">The starting row to be returned by the query.
    /// This value is be zero 0 to return from the start)

    public static List<Domain.Access> SlicedSelectAllWhere(string sqlWhere,
     List<DbMapParameter> dbParams, int limit, int offset)
    {
      // The where text passes through the helper before use, so the parameter markers written in
      // it may be converted for the current provider. An empty clause selects every row, deleted
      // ones included, because no Deleted filter is added here.
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
      string sql = "SELECT " + SelectProperties +
                    " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
      // add limit and offset clauses, and/or convert syntax  
      sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

      // Each caller parameter is added under its own name and type. PrepareParameter may adjust it
      // for the provider before it is attached.
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter param in dbParams)
          {
            var dbPar = command.CreateParameter();
            dbPar.ParameterName = param.Name;
            dbPar.DbType = param.ParamType;
            dbPar.Value = param.Value;
            DBManager.dbHelper.PrepareParameter(ref dbPar);
            command.Parameters.Add(dbPar);
          }
        }
        var access = new List<Domain.Access>();
        // Rows are mapped by column position, not by name, so the select list must match the order
        // used by MapFromReader.
        using (System.Data.Common.DbDataReader dbReader = command.ExecuteReader())
        {
          while (dbReader.HasRows && dbReader.Read())
            access.Add(MapFromReader(dbReader));
        }
        return access;
      }
    }

    /// <summary>                                    
    /// Returns a List of Access in the database based on a custom SQL.                             
    /// The SQL can include joins, alias, where clause, subqueries      
    /// group by, or group functions and also parameters for the where clause.                               
    /// </summary>      
    /// <param name="sql">A SQL string. Where clause, if any, must use parameters name.
    /// e.g. 'select * from table where a.Id = @Id and Title = @Title'</param>
    /// <param name="dbParams">The list of parameters passed to the query and used by the where clause.
    /// Pass null when not in use.</param>
    public static List<Domain.Access> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
    {
      // Unpaged form; 0, 0 means no limit and no offset.
      return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    /// <summary>                                    
    /// Returns a List of Access in the database based on a custom SQL.                             
    /// The SQL can include joins, alias, where clause, subqueries      
    /// group by, or group functions and also parameters for the where clause.                               
    /// </summary>      
    /// <param name="sql">A SQL string. Where clause, if any, must use parameters name.
    /// e.g. 'select * from table where a.Id = @Id and Title = @Title'</param>                                       
    /// <param name="dbParams">The list of parameters passed to the query and used by the where clause.
    /// Pass null when not in use.</param>                                       
    /// <param name="limit">The maximum number of rows returned by the query.
    /// This value is be zero 0 to include no limit.</param>
    /// <param name="offset">The starting row to be returned by the query.
    /// This value is be zero 0 to return from the start)
    public static List<Domain.Access> SlicedSelectAllCustom(string sql,
      List<DbMapParameter> dbParams, int limit, int offset)
    {

      string theSql = sql;
      // The whole statement passes through the where-clause helper, so markers anywhere in the
      // text are treated the same way.
      theSql = DBManager.dbHelper.PrepareWhereClause(theSql);
      // add limit and offset clauses, and/or convert syntax  
      theSql = DBManager.dbHelper.AddOffsetLimitClauses(theSql, limit, offset);

      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = theSql;
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter param in dbParams)
          {
            var dbPar = command.CreateParameter();
            dbPar.ParameterName = param.Name;
            dbPar.DbType = param.ParamType;
            dbPar.Value = param.Value;
            DBManager.dbHelper.PrepareParameter(ref dbPar);
            command.Parameters.Add(dbPar);
          }
        }
        var access = new List<Domain.Access>();
        using (System.Data.Common.DbDataReader dbReader = command.ExecuteReader())
        {
          while (dbReader.HasRows && dbReader.Read())
            access.Add(MapFromReader(dbReader));
        }
        return access;
      }
    }


    /// <summary>                                    
    /// Returns the first object that matches filter.                               
    /// </summary>      
    /// <param name="sqlWhere">A SQL where pseudo code including parameters names.
    /// e.g. 'where a.Id = @Id and Title = @Title'</param>
    /// <param name="dbParams">The list of parameters passed to the query and used by the where clause.
    /// Pass null when not in use.</param>    
    /// <returns></returns>
    public static Domain.Access? SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
      // Limit 1 and offset 0 fetch at most one row. Without an ORDER BY in sqlWhere, which row
      // comes first is up to the database.
      List<Domain.Access> arrayList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
      // An empty result gives null rather than an exception.
      if (arrayList != null && arrayList.Count > 0)
        return arrayList[0];
      else
        return null;
    }


    /// <summary>                                    
    /// Count rows from table Access.                               
    /// </summary>      
    /// <param name="sqlWhere">A SQL where pseudo code including parameters names.
    /// e.g. 'where a.Id = @Id and Title = @Title'</param>
    /// <param name="dbParams">The list of parameters passed to the query and used by the where clause.
    /// Pass null when not in use.</param>
    /// <returns></returns>
    public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
    {
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
      // No Deleted filter is added, so soft-deleted rows are counted unless sqlWhere excludes
      // them.
      string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter param in dbParams)
          {
            var dbPar = command.CreateParameter();
            dbPar.ParameterName = param.Name;
            dbPar.DbType = param.ParamType;
            dbPar.Value = param.Value;
            DBManager.dbHelper.PrepareParameter(ref dbPar);
            command.Parameters.Add(dbPar);
          }
        }
        // Convert.ToInt32 also accepts the 64-bit count that some providers return. A result above
        // int.MaxValue throws an OverflowException.
        int result = Convert.ToInt32(command.ExecuteScalar());
        return result;
      }
    }

    /// <summary>
    /// Delete the passed object Access.
    /// </summary>
    /// <param name="objAccess">The Access object to be deleted.</param>
    /// <returns>The number of rows affected (should be 1 or zero if not found).</returns>
    public static int Delete(Domain.Access objAccess)
    {
      // This removes the row physically. The Deleted flag is neither checked nor set, and only
      // objAccess.Id is used.
      string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        var dbPar1 = command.CreateParameter();
        dbPar1.DbType = System.Data.DbType.Int32;
        dbPar1.ParameterName = "par_Id";
        dbPar1.Value = objAccess.Id;
        command.Parameters.Add(dbPar1);

        return command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Delete Access all rows that matches the sqlWhere filter.
    /// </summary>
    /// <param name="sqlWhere">A SQL where pseudo code including parameters names.
    /// e.g. 'where a.Id = @Id and Title = @Title'</param>
    /// <param name="dbParams">The list of parameters passed to the query and used by the where clause.
    /// Pass null when not in use.</param>
    /// <returns>The number of rows affected.</returns>
    public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
    {
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
      // The row is removed physically, so an empty filter clause applies the delete to every row
      // of the table.
      string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter param in dbParams)
          {
            var dbPar = command.CreateParameter();
            dbPar.ParameterName = param.Name;
            dbPar.DbType = param.ParamType;
            dbPar.Value = param.Value;
            DBManager.dbHelper.PrepareParameter(ref dbPar);
            command.Parameters.Add(dbPar);
          }
        }
        int retInt = Convert.ToInt32(command.ExecuteNonQuery());
        return retInt;
      }
    }


    /// <summary>
    /// Return a single Access containing the data obtained
    /// from a open DbDataReader.
    /// </summary>
    /// <param name="dbReader">A open and valid DbDataReader.</param>
    /// <returns>An Access object containing the data of the current row.</returns>
    public static Domain.Access MapFromReader(System.Data.Common.DbDataReader dbReader)
    {
      // Ordinals are fixed: 0 Id, 1 Deleted, then Action to AccessRevisionId at 2 to 14. A NULL
      // column leaves that property at its default value.
      Domain.Access objAccess = new();
      if (!dbReader.IsDBNull(0)) objAccess.Id = dbReader.GetInt32(0);
      // Boolean columns are read through GetValue and Convert.ToBoolean, so numeric 0/1 values as
      // well as real booleans map correctly.
      if (!dbReader.IsDBNull(1)) objAccess.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
      if (!dbReader.IsDBNull(2)) objAccess.Action = dbReader.GetInt32(2);
      if (!dbReader.IsDBNull(3)) objAccess.Macro = dbReader.GetInt32(3);
      if (!dbReader.IsDBNull(4)) objAccess.Place = dbReader.GetInt32(4);
      if (!dbReader.IsDBNull(5)) objAccess.Timetable = dbReader.GetInt32(5);
      if (!dbReader.IsDBNull(6)) objAccess.AccessGroup = dbReader.GetInt32(6);
      if (!dbReader.IsDBNull(7)) objAccess.UserId = dbReader.GetInt32(7);
      if (!dbReader.IsDBNull(8)) objAccess.DisableAccess = Convert.ToBoolean(dbReader.GetValue(8));
      if (!dbReader.IsDBNull(9)) objAccess.DynamicAccess = dbReader.GetInt32(9);
      if (!dbReader.IsDBNull(10)) objAccess.ClearDynamicAccess = Convert.ToBoolean(dbReader.GetValue(10));
      if (!dbReader.IsDBNull(11)) objAccess.EnableAlternativeAction = Convert.ToBoolean(dbReader.GetValue(11));
      if (!dbReader.IsDBNull(12)) objAccess.AlternativeAction = dbReader.GetInt32(12);
      if (!dbReader.IsDBNull(13)) objAccess.AlternativeMacro = dbReader.GetInt32(13);
      if (!dbReader.IsDBNull(14)) objAccess.AccessRevisionId = dbReader.GetInt32(14);

      return objAccess;
    }

    /// <summary>
    /// This adds the fourteen non-key values named p1_ to p14_. Their numbering runs one behind the
    /// dbParN variable names. Boolean values use DBManager.DbBoolType, not DbType.Boolean, so they
    /// follow the provider's setting.
    /// </summary>
    public static void AddParameters(FentevoCommand command, Domain.Access objAccess)
    {
      var dbPar2 = command.CreateParameter();
      dbPar2.ParameterName = "p1_Deleted";
      dbPar2.DbType = DBManager.DbBoolType;
      dbPar2.Value = objAccess.Deleted;
      DBManager.dbHelper.PrepareParameter(ref dbPar2);
      command.Parameters.Add(dbPar2);
      var dbPar3 = command.CreateParameter();
      dbPar3.ParameterName = "p2_Action";
      dbPar3.DbType = System.Data.DbType.Int32;
      dbPar3.Value = objAccess.Action;
      DBManager.dbHelper.PrepareParameter(ref dbPar3);
      command.Parameters.Add(dbPar3);
      var dbPar4 = command.CreateParameter();
      dbPar4.ParameterName = "p3_Macro";
      dbPar4.DbType = System.Data.DbType.Int32;
      dbPar4.Value = objAccess.Macro;
      DBManager.dbHelper.PrepareParameter(ref dbPar4);
      command.Parameters.Add(dbPar4);
      var dbPar5 = command.CreateParameter();
      dbPar5.ParameterName = "p4_Place";
      dbPar5.DbType = System.Data.DbType.Int32;
      dbPar5.Value = objAccess.Place;
      DBManager.dbHelper.PrepareParameter(ref dbPar5);
      command.Parameters.Add(dbPar5);
      var dbPar6 = command.CreateParameter();
      dbPar6.ParameterName = "p5_Timetable";
      dbPar6.DbType = System.Data.DbType.Int32;
      dbPar6.Value = objAccess.Timetable;
      DBManager.dbHelper.PrepareParameter(ref dbPar6);
      command.Parameters.Add(dbPar6);
      var dbPar7 = command.CreateParameter();
      dbPar7.ParameterName = "p6_AccessGroup";
      dbPar7.DbType = System.Data.DbType.Int32;
      dbPar7.Value = objAccess.AccessGroup;
      DBManager.dbHelper.PrepareParameter(ref dbPar7);
      command.Parameters.Add(dbPar7);
      var dbPar8 = command.CreateParameter();
      dbPar8.ParameterName = "p7_UserId";
      dbPar8.DbType = System.Data.DbType.Int32;
      dbPar8.Value = objAccess.UserId;
      DBManager.dbHelper.PrepareParameter(ref dbPar8);
      command.Parameters.Add(dbPar8);
      var dbPar9 = command.CreateParameter();
      dbPar9.ParameterName = "p8_DisableAccess";
      dbPar9.DbType = DBManager.DbBoolType;
      dbPar9.Value = objAccess.DisableAccess;
      DBManager.dbHelper.PrepareParameter(ref dbPar9);
      command.Parameters.Add(dbPar9);
      var dbPar10 = command.CreateParameter();
      dbPar10.ParameterName = "p9_DynamicAccess";
      dbPar10.DbType = System.Data.DbType.Int32;
      dbPar10.Value = objAccess.DynamicAccess;
      DBManager.dbHelper.PrepareParameter(ref dbPar10);
      command.Parameters.Add(dbPar10);
      var dbPar11 = command.CreateParameter();
      dbPar11.ParameterName = "p10_ClearDynamicAccess";
      dbPar11.DbType = DBManager.DbBoolType;
      dbPar11.Value = objAccess.ClearDynamicAccess;
      DBManager.dbHelper.PrepareParameter(ref dbPar11);
      command.Parameters.Add(dbPar11);
      var dbPar12 = command.CreateParameter();
      dbPar12.ParameterName = "p11_EnableAlternativeAction";
      dbPar12.DbType = DBManager.DbBoolType;
      dbPar12.Value = objAccess.EnableAlternativeAction;
      DBManager.dbHelper.PrepareParameter(ref dbPar12);
      command.Parameters.Add(dbPar12);
      var dbPar13 = command.CreateParameter();
      dbPar13.ParameterName = "p12_AlternativeAction";
      dbPar13.DbType = System.Data.DbType.Int32;
      dbPar13.Value = objAccess.AlternativeAction;
      DBManager.dbHelper.PrepareParameter(ref dbPar13);
      command.Parameters.Add(dbPar13);
      var dbPar14 = command.CreateParameter();
      dbPar14.ParameterName = "p13_AlternativeMacro";
      dbPar14.DbType = System.Data.DbType.Int32;
      dbPar14.Value = objAccess.AlternativeMacro;
      DBManager.dbHelper.PrepareParameter(ref dbPar14);
      command.Parameters.Add(dbPar14);
      var dbPar15 = command.CreateParameter();
      dbPar15.ParameterName = "p14_AccessRevisionId";
      dbPar15.DbType = System.Data.DbType.Int32;
      dbPar15.Value = objAccess.AccessRevisionId;
      DBManager.dbHelper.PrepareParameter(ref dbPar15);
      command.Parameters.Add(dbPar15);
    }
  }	// class
} //namespace
