/*
 * Stores and loads AccessRevision objects in one database table through static methods that build
 * SQL by joining text fragments kept in static fields. SetSQLs must run before any other call,
 * because until then every fragment is an empty string and the statements have no table name or
 * column lists. Rows are turned into objects by MapFromReader, which reads columns by position.
 * Writes bind field values through AddParameters, under names the insert and update fragments must
 * use. Every method gets its command from DBManager.dbHelper and disposes it before returning.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
  public class AccessRevisionMap
  {
    /// <summary>
    /// Comma-separated column list used by every SELECT built here. It can be read publicly so
    /// other queries can embed it, but only SetSQLs can change it.
    /// </summary>
    public static string SelectProperties { get; private set; } = string.Empty;
    /// <summary>
    /// Appended directly after the quoted table name, so it must hold its own column list and
    /// VALUES clause and use the p1_ to p8_ names bound by AddParameters.
    /// </summary>
    protected static string InsertProperties = string.Empty;
    protected static string UpdateProperties = string.Empty;
    /// <summary>
    /// Appended with no separating space in Select, Update and Delete, so it must start with its
    /// own whitespace and use the par_Id parameter.
    /// </summary>
    protected static string PrimaryKeyWhereClause = string.Empty;
    protected static string TableName = string.Empty;

    /// <summary>
    /// All five fields are static, so one call configures this map for the whole process, and a
    /// later call replaces the SQL for every caller.
    /// </summary>
    public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
    {
      InsertProperties = insert;
      SelectProperties = select;
      UpdateProperties = update;
      PrimaryKeyWhereClause = primaryKeyWhereClause;
      TableName = tableName;
    }

    /// <summary>
    /// Adds the alias before the first column and after each ", " separator. For example, select
    /// "Id, GroupId, UserId" with alias "a" gives "a.Id, a.GroupId, a.UserId". A list joined by
    /// bare commas would get the alias only on its first column.
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias)
    {
      string sql = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
      return sql;
    }

    public static int Insert(AccessRevision objAccessRevision)
    {
      // IQC is placed on both sides of the table name to quote it as an identifier.
      string sql = "INSERT INTO " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + InsertProperties;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand()
      )
      {
        command.CommandText = sql;
        AddParameters(command, objAccessRevision);
        // The key returned by ExecuteInsert is written back into the object, so the caller's
        // instance holds the new Id as well as the return value.
        objAccessRevision.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(AccessRevision));
      }
      return objAccessRevision.Id;
    }
    public static int Update(AccessRevision objAccessRevision)
    {
      // UpdateProperties is expected to hold the assignments using the p1_ to p8_ names. The key
      // clause follows it and selects the row by par_Id.
      string sql = "UPDATE " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " SET " + UpdateProperties + PrimaryKeyWhereClause;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        // The row is chosen by the object's current Id, so an object that was never inserted or
        // loaded updates whichever row has that Id value.
        DbParameter par_Id = command.CreateParameter();
        par_Id.DbType = DbType.Int32;
        par_Id.ParameterName = "par_Id";
        par_Id.Value = objAccessRevision.Id;
        command.Parameters.Add(par_Id);
        // Returns the number of affected rows, which is 0 when no row has that Id.
        AddParameters(command, objAccessRevision); return command.ExecuteNonQuery();
      }
    }
    public static AccessRevision Select(int id)
    {
      string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + PrimaryKeyWhereClause;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        DbParameter par_Id = command.CreateParameter();
        par_Id.DbType = DbType.Int32;
        par_Id.ParameterName = "par_Id";
        par_Id.Value = id;
        command.Parameters.Add(par_Id);

        // This empty instance never reaches the caller. It is either replaced by the mapped row or
        // the method returns null.
        AccessRevision objAccessRevision = new AccessRevision();
        // SingleRow tells the provider that at most one row is wanted.
        using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
        {
          if (reader.HasRows && reader.Read())
            objAccessRevision = AccessRevisionMap.MapFromReader(reader);
          else
            return null;
        }
        return objAccessRevision;
      }
    }
    public static List<AccessRevision> SelectAll()
    {
      // Passes a null clause and no parameters, so the query reads every row in the table.
      return SelectAll(null);
    }
    /// <summary>
    /// Unlike SelectAllWhere, the clause here is appended as-is after a space and never goes
    /// through PrepareWhereClause. Any placeholders in it must match names in dbParams.
    /// </summary>
    public static List<AccessRevision> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
    {
      string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString();
      if (cacheWhereClause != null)
        sql += " " + cacheWhereClause;

      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter p in dbParams)
          {
            // Each caller-supplied parameter is adjusted by PrepareParameter before it is added,
            // just like the field parameters in AddParameters.
            DbParameter param = command.CreateParameter();
            param.ParameterName = p.Name;
            param.DbType = p.ParamType;
            param.Value = p.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
          }
        }

        command.CommandText = sql;

        List<AccessRevision> objList = new List<AccessRevision>();
        using (DbDataReader reader = command.ExecuteReader())
        {
          // An empty result ends the loop at once, so callers get an empty list, never null.
          while (reader.HasRows && reader.Read())
            objList.Add(AccessRevisionMap.MapFromReader(reader));
        }

        return objList;
      }
    }
    public static List<AccessRevision> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
      // Forwards limit 0 and offset 0, so unsliced and sliced reads share one code path.
      return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }
    public static List<AccessRevision> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
    {
      // The clause is adjusted by the helper first and then appended after a space, so callers
      // pass the clause text and do not need a leading space.
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

      string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;
      // Paging is applied to the complete statement, after the where clause is in place.
      sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter p in dbParams)
          {
            DbParameter param = command.CreateParameter();
            param.ParameterName = p.Name;
            param.DbType = p.ParamType;
            param.Value = p.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
          }
        }
        List<AccessRevision> objList = new List<AccessRevision>();
        using (DbDataReader reader = command.ExecuteReader())
        {
          while (reader.HasRows && reader.Read())
            objList.Add(AccessRevisionMap.MapFromReader(reader));
        }
        return objList;
      }
    }
    public static List<AccessRevision> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
    {
      return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }
    public static List<AccessRevision> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
    {
      // The caller supplies the whole statement. It must select columns in the order MapFromReader
      // reads them, or values land in the wrong properties or fail to convert.
      sql = DBManager.dbHelper.PrepareWhereClause(sql);
      sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter p in dbParams)
          {
            DbParameter param = command.CreateParameter();
            param.ParameterName = p.Name;
            param.DbType = p.ParamType;
            param.Value = p.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
          }
        }
        List<AccessRevision> objList = new List<AccessRevision>();
        using (DbDataReader reader = command.ExecuteReader())
        {
          while (reader.HasRows && reader.Read())
            objList.Add(AccessRevisionMap.MapFromReader(reader));
        }
        return objList;
      }
    }
    public static AccessRevision SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
      // Asks for a slice of one row from offset 0. When nothing matches, the empty list leads to a
      // null return.
      List<AccessRevision> objList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
      if (objList != null && objList.Count > 0)
        return objList[0];
      return null;
    }
    public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
    {
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
      // The count query uses the same prepared clause as SlicedSelectAllWhere, so both can be
      // given the same clause and parameters.
      string sql = "SELECT count(*) FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter p in dbParams)
          {
            DbParameter param = command.CreateParameter();
            param.ParameterName = p.Name;
            param.DbType = p.ParamType;
            param.Value = p.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
          }
        }
        // ExecuteScalar returns an object whose numeric type depends on the provider, so
        // Convert.ToInt32 is used rather than a direct cast.
        int cnt = Convert.ToInt32(command.ExecuteScalar());
        return cnt;
      }
    }
    public static int Delete(AccessRevision objAccessRevision)
    {
      // Only the Id of the object is used. Its other fields do not affect which row is deleted.
      string sql = "DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + PrimaryKeyWhereClause;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        DbParameter par_Id = command.CreateParameter();
        par_Id.DbType = DbType.Int32;
        par_Id.ParameterName = "par_Id";
        par_Id.Value = objAccessRevision.Id;
        command.Parameters.Add(par_Id);
        return command.ExecuteNonQuery();
      }
    }
    public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
      string sql = "DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter p in dbParams)
          {
            DbParameter param = command.CreateParameter();
            param.ParameterName = p.Name;
            param.DbType = p.ParamType;
            param.Value = p.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
          }
        }
        // Returns the number of rows the prepared clause removed.
        int rowsAffected = Convert.ToInt32(command.ExecuteNonQuery());
        return rowsAffected;
      }
    }
    /// <summary>
    /// Reads the reader's current row, so the caller must already have called Read. Columns are
    /// read by position 0 to 8: Id, GroupId, UserId, TimetableId, CalendarId, RevisionDate,
    /// RevisionMessage, RegionId, ShiftId. A NULL column leaves that property at the value the new
    /// object starts with.
    /// </summary>
    public static AccessRevision MapFromReader(DbDataReader dbReader)
    {
      AccessRevision objAccessRevision = new AccessRevision();
      if (!dbReader.IsDBNull(0))
        objAccessRevision.Id = dbReader.GetInt32(0);
      if (!dbReader.IsDBNull(1))
        objAccessRevision.GroupId = dbReader.GetInt32(1);
      if (!dbReader.IsDBNull(2))
        objAccessRevision.UserId = dbReader.GetInt32(2);
      if (!dbReader.IsDBNull(3))
        objAccessRevision.TimetableId = dbReader.GetInt32(3);
      if (!dbReader.IsDBNull(4))
        objAccessRevision.CalendarId = dbReader.GetInt32(4);
      if (!dbReader.IsDBNull(5))
        objAccessRevision.RevisionDate = dbReader.GetDateTime(5);
      if (!dbReader.IsDBNull(6))
        objAccessRevision.RevisionMessage = dbReader.GetString(6);
      if (!dbReader.IsDBNull(7))
        objAccessRevision.RegionId = dbReader.GetInt32(7);
      if (!dbReader.IsDBNull(8))
        objAccessRevision.ShiftId = dbReader.GetInt32(8);
      return objAccessRevision;
    }
    /// <summary>
    /// Binds the eight non-key fields as p1_ to p8_. Id is left out, so Update adds par_Id on its
    /// own and Insert relies on ExecuteInsert for the key. Each parameter goes through
    /// PrepareParameter before it is added to the command.
    /// </summary>
    public static void AddParameters(FentevoCommand command, AccessRevision objAccessRevision)
    {
      DbParameter p1_GroupId = command.CreateParameter();
      p1_GroupId.ParameterName = "p1_GroupId";
      p1_GroupId.DbType = DbType.Int32;
      p1_GroupId.Value = objAccessRevision.GroupId;
      DBManager.dbHelper.PrepareParameter(ref p1_GroupId);
      command.Parameters.Add(p1_GroupId);

      DbParameter p2_UserId = command.CreateParameter();
      p2_UserId.ParameterName = "p2_UserId";
      p2_UserId.DbType = DbType.Int32;
      p2_UserId.Value = objAccessRevision.UserId;
      DBManager.dbHelper.PrepareParameter(ref p2_UserId);
      command.Parameters.Add(p2_UserId);

      DbParameter p3_TimetableId = command.CreateParameter();
      p3_TimetableId.ParameterName = "p3_TimetableId";
      p3_TimetableId.DbType = DbType.Int32;
      p3_TimetableId.Value = objAccessRevision.TimetableId;
      DBManager.dbHelper.PrepareParameter(ref p3_TimetableId);
      command.Parameters.Add(p3_TimetableId);

      DbParameter p4_CalendarId = command.CreateParameter();
      p4_CalendarId.ParameterName = "p4_CalendarId";
      p4_CalendarId.DbType = DbType.Int32;
      p4_CalendarId.Value = objAccessRevision.CalendarId;
      DBManager.dbHelper.PrepareParameter(ref p4_CalendarId);
      command.Parameters.Add(p4_CalendarId);

      DbParameter p5_RevisionDate = command.CreateParameter();
      p5_RevisionDate.ParameterName = "p5_RevisionDate";
      // The date type comes from DBManager.DbDateType rather than a fixed DbType.
      p5_RevisionDate.DbType = DBManager.DbDateType;
      p5_RevisionDate.Value = objAccessRevision.RevisionDate;
      DBManager.dbHelper.PrepareParameter(ref p5_RevisionDate);
      command.Parameters.Add(p5_RevisionDate);

      DbParameter p6_RevisionMessage = command.CreateParameter();
      p6_RevisionMessage.ParameterName = "p6_RevisionMessage";
      p6_RevisionMessage.DbType = DbType.String;
      // Only this string field is checked for null. A null message is sent as DBNull.Value so the
      // column is written as NULL.
      if (objAccessRevision.RevisionMessage != null)
        p6_RevisionMessage.Value = objAccessRevision.RevisionMessage;
      else
        p6_RevisionMessage.Value = DBNull.Value;
      DBManager.dbHelper.PrepareParameter(ref p6_RevisionMessage);
      command.Parameters.Add(p6_RevisionMessage);

      DbParameter p7_RegionId = command.CreateParameter();
      p7_RegionId.ParameterName = "p7_RegionId";
      p7_RegionId.DbType = DbType.Int32;
      p7_RegionId.Value = objAccessRevision.RegionId;
      DBManager.dbHelper.PrepareParameter(ref p7_RegionId);
      command.Parameters.Add(p7_RegionId);

      DbParameter p8_ShiftId = command.CreateParameter();
      p8_ShiftId.ParameterName = "p8_ShiftId";
      p8_ShiftId.DbType = DbType.Int32;
      p8_ShiftId.Value = objAccessRevision.ShiftId;
      DBManager.dbHelper.PrepareParameter(ref p8_ShiftId);
      command.Parameters.Add(p8_ShiftId);
    }
  }
}
