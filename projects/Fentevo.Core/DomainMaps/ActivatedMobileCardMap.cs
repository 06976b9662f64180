/*
 * Stores and loads ActivatedMobileCard objects, which have an Id, a Deleted flag and a MobileCard
 * string, using the same fragment-built SQL as the other maps. SetSQLs must run first, since every
 * fragment starts empty. The one difference is that SelectAll takes includeDeleted and, when it is
 * false, adds a condition that keeps only rows whose Deleted column is false. No other read
 * applies that filter. Delete removes the row itself rather than setting the flag.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
  public class ActivatedMobileCardMap
  {
    public static string SelectProperties { get; private set; } = string.Empty;
    protected static string InsertProperties = string.Empty;
    protected static string UpdateProperties = string.Empty;
    protected static string PrimaryKeyWhereClause = string.Empty;
    protected static string TableName = string.Empty;

    /// <summary>
    /// Static storage means one call sets the SQL for every user of this map.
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
    /// For example, with select "Id, Deleted, MobileCard" and alias "c", the result is "c.Id,
    /// c.Deleted, c.MobileCard". Only ", " separators get the prefix.
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias)
    {
      string sql = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
      return sql;
    }

    public static int Insert(ActivatedMobileCard objActivatedMobileCard)
    {
      string sql = "INSERT INTO " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + InsertProperties;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand()
      )
      {
        command.CommandText = sql;
        AddParameters(command, objActivatedMobileCard);
        // The generated key is stored on the passed object and also returned.
        objActivatedMobileCard.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ActivatedMobileCard));
      }
      return objActivatedMobileCard.Id;
    }
    public static int Update(ActivatedMobileCard objActivatedMobileCard)
    {
      // The statement must use par_Id for the key and p1_Deleted and p2_MobileCard for the fields.
      string sql = "UPDATE " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " SET " + UpdateProperties + PrimaryKeyWhereClause;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        DbParameter par_Id = command.CreateParameter();
        par_Id.DbType = DbType.Int32;
        par_Id.ParameterName = "par_Id";
        par_Id.Value = objActivatedMobileCard.Id;
        command.Parameters.Add(par_Id);
        // Returns the affected row count, which is 0 if no row has the object's Id.
        AddParameters(command, objActivatedMobileCard); return command.ExecuteNonQuery();
      }
    }
    public static ActivatedMobileCard Select(int id)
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

        ActivatedMobileCard objActivatedMobileCard = new ActivatedMobileCard();
        // A missing row makes Select return null instead of the empty instance created above.
        using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
        {
          if (reader.HasRows && reader.Read())
            objActivatedMobileCard = ActivatedMobileCardMap.MapFromReader(reader);
          else
            return null;
        }
        return objActivatedMobileCard;
      }
    }
    /// <summary>
    /// Passes no clause and no parameters, so includeDeleted alone decides whether flagged rows are
    /// filtered out.
    /// </summary>
    public static List<ActivatedMobileCard> SelectAll(bool includeDeleted)
    {
      return SelectAll(includeDeleted, null);
    }
    /// <summary>
    /// cacheWhereClause is appended as-is, without PrepareWhereClause. When includeDeleted is
    /// false, more SQL is added after it, so it must end with a condition that " and ..." can
    /// extend.
    /// </summary>
    public static List<ActivatedMobileCard> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
    {
      string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString();
      if (cacheWhereClause != null)
        sql += " " + cacheWhereClause;

      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        // The filter goes after the caller's clause. For example, with "where MobileCard is not
        // null" the statement ends "where MobileCard is not null and Deleted=" followed by the
        // parameter character and "deleted". With a null or whitespace-only clause it starts with
        // " where" instead.
        if (!includeDeleted)
        {
          sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
          DbParameter param = command.CreateParameter();
          param.ParameterName = "deleted";
          param.DbType = DbType.Boolean;
          // Bound to false, so only rows not marked as deleted are returned.
          param.Value = false;
          DBManager.dbHelper.PrepareParameter(ref param);
          command.Parameters.Add(param);
        }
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

        // The text is set after both the filter and the caller's parameters are added, because the
        // filter code still changes sql above.
        command.CommandText = sql;

        List<ActivatedMobileCard> objList = new List<ActivatedMobileCard>();
        using (DbDataReader reader = command.ExecuteReader())
        {
          // If no rows match, the caller gets an empty list.
          while (reader.HasRows && reader.Read())
            objList.Add(ActivatedMobileCardMap.MapFromReader(reader));
        }

        return objList;
      }
    }
    /// <summary>
    /// Forwards limit 0 and offset 0. This path does not filter by the Deleted column, so callers
    /// who want live rows only must include that condition themselves.
    /// </summary>
    public static List<ActivatedMobileCard> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
      return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }
    public static List<ActivatedMobileCard> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
    {
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

      string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;
      // Paging is added to the finished statement, after the prepared where clause.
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
        List<ActivatedMobileCard> objList = new List<ActivatedMobileCard>();
        using (DbDataReader reader = command.ExecuteReader())
        {
          while (reader.HasRows && reader.Read())
            objList.Add(ActivatedMobileCardMap.MapFromReader(reader));
        }
        return objList;
      }
    }
    public static List<ActivatedMobileCard> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
    {
      return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }
    public static List<ActivatedMobileCard> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
    {
      // The caller's full statement goes through the same preparation and paging as the
      // where-clause reads. Its columns must follow the order MapFromReader expects.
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
        List<ActivatedMobileCard> objList = new List<ActivatedMobileCard>();
        using (DbDataReader reader = command.ExecuteReader())
        {
          while (reader.HasRows && reader.Read())
            objList.Add(ActivatedMobileCardMap.MapFromReader(reader));
        }
        return objList;
      }
    }
    public static ActivatedMobileCard SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
      // A slice of one row from offset 0. No match gives null.
      List<ActivatedMobileCard> objList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
      if (objList != null && objList.Count > 0)
        return objList[0];
      return null;
    }
    public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
    {
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
      // Counts with the same prepared clause used by SlicedSelectAllWhere, including rows marked
      // as deleted unless the clause excludes them.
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
        // Convert.ToInt32 accepts whatever numeric object the provider returns for count(*).
        int cnt = Convert.ToInt32(command.ExecuteScalar());
        return cnt;
      }
    }
    public static int Delete(ActivatedMobileCard objActivatedMobileCard)
    {
      // Physically removes the row by Id. It does not set Deleted to true.
      string sql = "DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + PrimaryKeyWhereClause;
      using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
      {
        command.CommandText = sql;
        DbParameter par_Id = command.CreateParameter();
        par_Id.DbType = DbType.Int32;
        par_Id.ParameterName = "par_Id";
        par_Id.Value = objActivatedMobileCard.Id;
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
        // Returns how many rows the prepared clause matched and removed.
        int rowsAffected = Convert.ToInt32(command.ExecuteNonQuery());
        return rowsAffected;
      }
    }
    /// <summary>
    /// Reads the current row by position: 0 Id, 1 Deleted, 2 MobileCard. Deleted is read with
    /// GetValue and Convert.ToBoolean, so a column stored as a number also works, for example 1
    /// becomes true and 0 false. NULL columns leave the new object's values unchanged.
    /// </summary>
    public static ActivatedMobileCard MapFromReader(DbDataReader dbReader)
    {
      ActivatedMobileCard objActivatedMobileCard = new ActivatedMobileCard();
      if (!dbReader.IsDBNull(0))
        objActivatedMobileCard.Id = dbReader.GetInt32(0);
      if (!dbReader.IsDBNull(1))
        objActivatedMobileCard.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
      if (!dbReader.IsDBNull(2))
        objActivatedMobileCard.MobileCard = dbReader.GetString(2);
      return objActivatedMobileCard;
    }
    /// <summary>
    /// Binds Deleted as p1_Deleted and MobileCard as p2_MobileCard. Id is left to Update's par_Id
    /// and to ExecuteInsert.
    /// </summary>
    public static void AddParameters(FentevoCommand command, ActivatedMobileCard objActivatedMobileCard)
    {
      DbParameter p1_Deleted = command.CreateParameter();
      p1_Deleted.ParameterName = "p1_Deleted";
      // The flag's parameter type comes from DBManager.DbBoolType, while SelectAll's filter uses
      // DbType.Boolean.
      p1_Deleted.DbType = DBManager.DbBoolType;
      p1_Deleted.Value = objActivatedMobileCard.Deleted;
      DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
      command.Parameters.Add(p1_Deleted);

      DbParameter p2_MobileCard = command.CreateParameter();
      p2_MobileCard.ParameterName = "p2_MobileCard";
      p2_MobileCard.DbType = DbType.String;
      // A null card string is sent as DBNull.Value, so the column is stored as NULL.
      if (objActivatedMobileCard.MobileCard != null)
        p2_MobileCard.Value = objActivatedMobileCard.MobileCard;
      else
        p2_MobileCard.Value = DBNull.Value;
      DBManager.dbHelper.PrepareParameter(ref p2_MobileCard);
      command.Parameters.Add(p2_MobileCard);
    }
  }
}
