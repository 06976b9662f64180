/*
 * Persists EventPriorityAtPlace records through static, hand-built SQL. SetSQLs must run before
 * any other method, because every statement is assembled from the fragments it stores in static
 * fields shared by all callers. Each method then follows the same path: it concatenates a fragment
 * with the table name wrapped in DBManager.IQC, gets a command from DBManager.dbHelper, binds
 * parameters, executes, and turns each row into an object through MapFromReader by column
 * position. Insert and Update bind the object's properties through AddParameters. The Where,
 * Custom, Count and DeleteAllWhere methods bind caller-supplied DbMapParameter lists instead.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps;

public class EventPriorityAtPlaceMap
{
    /// <summary>
    /// Appended directly after the closing quote of the table name in Insert, with no space added,
    /// so it must carry its own leading text, the column list and a VALUES part using the p1_ to
    /// p7_ names that AddParameters creates.
    /// </summary>
    protected static string InsertProperties = string.Empty;
    /// <summary>
    /// The column order here must match the ordinals MapFromReader reads: 0 Id, 1 Deleted, 2
    /// PlaceId, 3 EventTypeId, 4 Priority, 5 RequiresComment, 6 EventInstructions, 7 Status.
    /// </summary>
    public static string SelectProperties { get; private set; } = string.Empty;
    /// <summary>
    /// Used after " SET " in Update and followed directly by PrimaryKeyWhereClause, so the SET list
    /// must use the p1_ to p7_ parameter names.
    /// </summary>
    protected static string UpdateProperties = string.Empty;
    /// <summary>
    /// Appended with no separating space in Update, Select and Delete, so it must begin with its
    /// own space and WHERE keyword and must refer to the par_Id parameter those methods bind.
    /// </summary>
    protected static string PrimaryKeyWhereClause = string.Empty;
    protected static string TableName = string.Empty;

    /// <summary>
    /// Replaces all five fragments at once; since they are static, the change affects every later
    /// call from any caller.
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
/// Prefixes the first column with the alias and every column that follows ", ". With
/// SelectProperties "Id, Deleted, PlaceId" and alias "e", the result is "e.Id, e.Deleted,
/// e.PlaceId". Columns separated by a bare comma or a line break are not prefixed.
/// </summary>
public static string SelectPropertiesWithAlias(string alias)
    {
        string result = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return result;
    }

    /// <summary>
    /// INSERT command. The method assigns new id value to the objEventPriorityAtPlace object.
    /// </summary>
    /// <param name="objEventPriorityAtPlace">Object for insert</param>
    /// <returns>id - inserted record id</returns>
    public static int Insert(Fentevo.Domain.EventPriorityAtPlace objEventPriorityAtPlace)
    {
        string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sql;
            AddParameters(cmd, objEventPriorityAtPlace);
            // ExecuteInsert returns the generated id, which is written back onto the passed
            // object, so the caller's object and the return value agree afterwards.
            objEventPriorityAtPlace.Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(EventPriorityAtPlace));
        }
        return objEventPriorityAtPlace.Id;
    }

    /// <summary>
    /// UPDATE command. The method assumes the EventPriorityAtPlace has been initialized with the id value. Obtain
    /// id through the object or by loading the oject from the DB earlier
    /// </summary>
    /// <param name="objEventPriorityAtPlace">Object for update</param>
    /// <returns>Nr of affected rows</returns>
    public static int Update(Fentevo.Domain.EventPriorityAtPlace objEventPriorityAtPlace)
    {
        string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " +
                     UpdateProperties + PrimaryKeyWhereClause;
        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sql;
            DbParameter paramId = cmd.CreateParameter();
            paramId.DbType = DbType.Int32;
            // The same par_Id name is used in Select and Delete, because all three share
            // PrimaryKeyWhereClause.
            paramId.ParameterName = "par_Id";
            paramId.Value = objEventPriorityAtPlace.Id;
            cmd.Parameters.Add(paramId);
            AddParameters(cmd, objEventPriorityAtPlace);
            // Returns 0 when no row has the object's Id; no exception is raised for a missing
            // record.
            return cmd.ExecuteNonQuery(); //return the nr of affected rows
        }
    }

    public static Fentevo.Domain.EventPriorityAtPlace Select(int id)
    {
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sql;
            DbParameter paramId = cmd.CreateParameter();
            paramId.DbType = DbType.Int32;
            paramId.ParameterName = "par_Id";
            paramId.Value = id;
            cmd.Parameters.Add(paramId);

            EventPriorityAtPlace objEventPriorityAtPlace = new EventPriorityAtPlace();
            // SingleRow lets the provider stop after one row; only the first row is mapped, and
            // null is returned when nothing matched the id.
            using (DbDataReader dbReader = cmd.ExecuteReader(CommandBehavior.SingleRow))
            {
                if (dbReader.HasRows && dbReader.Read())
                    objEventPriorityAtPlace = MapFromReader(dbReader);
                else
                    return null;
            }
            return objEventPriorityAtPlace;
        }
    }

    public static List<Fentevo.Domain.EventPriorityAtPlace> SelectAll(Boolean includeDeleted)
    {
        // Passes no extra clause and no parameters, so the only possible filter is the Deleted
        // check.
        return SelectAll(includeDeleted, null, null);
    }
    /// <summary>
    /// cacheWhereClause is appended verbatim after the table name, so it must include its own WHERE
    /// keyword. Its parameters arrive through dbParams.
    /// </summary>
    public static List<Fentevo.Domain.EventPriorityAtPlace> SelectAll(Boolean includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
    {
        string sql = "SELECT " + SelectProperties + " FROM "
                     + DBManager.IQC + TableName + DBManager.IQC;
        if (cacheWhereClause != null)
            sql += " " + cacheWhereClause;
        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            if (!includeDeleted)
            {
                // Adds the not-deleted condition, joining with " where " when cacheWhereClause is
                // null or blank and with " and " otherwise. For example, a clause "where
                // PlaceId=@par_p" becomes "... where PlaceId=@par_p and Deleted=" followed by
                // DbParamChar and "deleted". The SQL text carries the provider prefix while the
                // parameter itself gets the bare name "deleted".
                sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where " : " and ") + "Deleted=" + DBManager.DbParamChar + "deleted";
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = "deleted";
                p.DbType = DbType.Boolean;
                p.Value = false;
                DBManager.dbHelper.PrepareParameter(ref p);
                cmd.Parameters.Add(p);
            }
            // Process the additional SQL parameters
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter customParam in dbParams)
                {
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = customParam.Name;
                    p.DbType = customParam.ParamType;
                    p.Value = customParam.Value;
                    DBManager.dbHelper.PrepareParameter(ref p);
                    cmd.Parameters.Add(p);
                }
            }
            // CommandText is assigned only here, because the deleted branch may still extend the
            // SQL string after the command is created.
            cmd.CommandText = sql;
            List<EventPriorityAtPlace> lst = new List<EventPriorityAtPlace>();
            using (DbDataReader dbReader = cmd.ExecuteReader())
            {
                // An empty result set gives an empty list, not null; each row read is mapped and
                // added in reader order.
                while (dbReader.HasRows && dbReader.Read())
                    lst.Add(MapFromReader(dbReader));
            }
            return lst;
        }
    }

    /// <summary>
    /// Always use parametrized queries
    /// </summary>
    /// <param name="sqlWhere"></param>
    /// <param name="dbParams"> Parameters should be named starting with "par_" for SQLite, "@par_" for SQLSerever, ":par_" for Firebierd,Oracle ect.</param>
    /// <returns></returns>
    public static List<Fentevo.Domain.EventPriorityAtPlace> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        // Limit 0 and offset 0 mean no slicing, so every matching row is returned.
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    /// <summary>
    /// Implements DB Combatibility for LIMT OFFSET
    /// Always use parametrized queries
    /// </summary>
    /// <param name="sqlWhere"></param>
    /// <param name="dbParams"></param>
    /// <param name="limit"> 0 - no limit, >=1 - specific limit </param>
    /// <param name="offset"> 0 - no offset, >=1 - specific offset </param>
    /// <returns></returns>
    public static List<Fentevo.Domain.EventPriorityAtPlace> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
    {
        // The clause goes through PrepareWhereClause before being appended after the table name
        // and a space. AddOffsetLimitClauses then adds the provider's paging syntax to the whole
        // statement.
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        string sql = "SELECT " + SelectProperties + " FROM "
                     + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
        // SelectOneWhere reaches this point with limit 1 and offset 0 to fetch a single row.
        sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sql;
            // Process the SQL parameters
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter customParam in dbParams)
                {
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = customParam.Name;
                    p.DbType = customParam.ParamType;
                    p.Value = customParam.Value;
                    DBManager.dbHelper.PrepareParameter(ref p);
                    cmd.Parameters.Add(p);
                }
            }
            List<EventPriorityAtPlace> lst = new List<EventPriorityAtPlace>();
            using (DbDataReader dbReader = cmd.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                    lst.Add(MapFromReader(dbReader));
            }
            return lst;
        }
    }

    /// <summary>
    /// Always use parametrized queries
    /// </summary>
    /// <param name="sql"></param>
    /// <param name="dbParams"></param>
    /// <returns></returns>
    public static List<EventPriorityAtPlace> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
    {
        // Limit 0 and offset 0 mean the caller's statement runs without paging.
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    /// <summary>
    /// Implements DB Combatibility for LIMT OFFSET
    /// Always use parametrized queries
    /// </summary>
    /// <param name="sql"></param>
    /// <param name="dbParams"></param>
    /// <param name="limit"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    public static List<EventPriorityAtPlace> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
    {
        // The caller writes the whole statement, but rows are still mapped by position. Its select
        // list must therefore follow the same eight-column order as SelectProperties, or values
        // land in the wrong properties or fail to convert.
        sql = DBManager.dbHelper.PrepareWhereClause(sql);
        sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sql;
            // Process the SQL parameters
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter customParam in dbParams)
                {
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = customParam.Name;
                    p.DbType = customParam.ParamType;
                    p.Value = customParam.Value;
                    DBManager.dbHelper.PrepareParameter(ref p);
                    cmd.Parameters.Add(p);
                }
            }
            List<EventPriorityAtPlace> lst = new List<EventPriorityAtPlace>();
            using (DbDataReader dbReader = cmd.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                    lst.Add(MapFromReader(dbReader));
            }
            return lst;
        }
    }

    /// <summary>
    /// Always use parametrized queries
    /// the first object matching the "sqlWhere" and "dbParams" is returned
    /// </summary>
    /// <param name="sqlWhere"></param>
    /// <param name="dbParams"></param>
    /// <returns></returns>
    public static EventPriorityAtPlace SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        // Only one row is requested. Which row counts as first depends on any ORDER BY the caller
        // puts in sqlWhere; without one, the database chooses.
        List<EventPriorityAtPlace> lst = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
        if (lst != null && lst.Count > 0)
            return lst[0];
        return null;
    }

    /// <summary>
    /// Always use parametrized queries
    /// </summary>
    /// <param name="sqlWhere"></param>
    /// <param name="dbParams"></param>
    /// <returns></returns>
    public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        // Uses the same clause preparation as SlicedSelectAllWhere, so a clause and parameter list
        // that works for selecting gives the matching count.
        string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sql;
            // Process the SQL parameters
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter customParam in dbParams)
                {
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = customParam.Name;
                    p.DbType = customParam.ParamType;
                    p.Value = customParam.Value;
                    DBManager.dbHelper.PrepareParameter(ref p);
                    cmd.Parameters.Add(p);
                }
            }
            // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
            // such as a 64-bit integer or a decimal, and narrows it to int.
            int count = Convert.ToInt32(cmd.ExecuteScalar());
            return count;
        }
    }

    /// <summary>
    /// DELETE command. The method assumes the EventPriorityAtPlace has been initialized with the id value. Obtain
    /// id through the object or by loading the oject from the DB earlier
    /// </summary>
    /// <param name="objEventPriorityAtPlace">Object for deletion</param>
    /// <returns>Number of affected rows</returns>
    public static int Delete(Fentevo.Domain.EventPriorityAtPlace objEventPriorityAtPlace)
    {
        // Removes the row physically, using only the object's Id. The Deleted flag that SelectAll
        // filters on is not consulted or changed.
        string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sql;
            DbParameter paramId = cmd.CreateParameter();
            paramId.DbType = DbType.Int32;
            paramId.ParameterName = "par_Id";
            paramId.Value = objEventPriorityAtPlace.Id;
            cmd.Parameters.Add(paramId);
            return cmd.ExecuteNonQuery(); //return the nr of affected rows
        }
    }

    /// <summary>
    /// Always use parametrized queries
    /// </summary>
    /// <param name="dbParams"></param>
    public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        // Whatever text PrepareWhereClause returns is the only restriction on this DELETE; the
        // return value is the number of rows removed.
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sql;
            // Process the SQL parameters
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter customParam in dbParams)
                {
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = customParam.Name;
                    p.DbType = customParam.ParamType;
                    p.Value = customParam.Value;
                    DBManager.dbHelper.PrepareParameter(ref p);
                    cmd.Parameters.Add(p);
                }
            }
            int result = Convert.ToInt32(cmd.ExecuteNonQuery());
            return result;
        }
    }
    /// <summary>
    /// Reads columns by ordinal, so it depends on the statement's select order rather than on
    /// column names. A NULL column leaves the matching property at the default of a new
    /// EventPriorityAtPlace.
    /// </summary>
    public static Fentevo.Domain.EventPriorityAtPlace MapFromReader(DbDataReader dbReader)
    {
        EventPriorityAtPlace record = new EventPriorityAtPlace();
        if (!dbReader.IsDBNull(0))
            record.Id = dbReader.GetInt32(0);
        if (!dbReader.IsDBNull(1))
            record.Deleted = System.Convert.ToBoolean(dbReader.GetValue(1));
        if (!dbReader.IsDBNull(2))
            record.PlaceId = dbReader.GetInt32(2);
        if (!dbReader.IsDBNull(3))
            record.EventTypeId = dbReader.GetInt32(3);
        if (!dbReader.IsDBNull(4))
            record.Priority = dbReader.GetInt32(4);
        if (!dbReader.IsDBNull(5))
            record.RequiresComment = System.Convert.ToBoolean(dbReader.GetValue(5));
        if (!dbReader.IsDBNull(6))
            record.EventInstructions = dbReader.GetString(6);
        if (!dbReader.IsDBNull(7))
            record.Status = (PriorityAtPlaceStatus)dbReader.GetInt32(7);
        return record;
    }
    /// <summary>
    /// The method adds parameters to the cmd object - only the properties to be persisted.
    /// </summary>
    /// <param name="command">Command object that requires parameters</param>
    /// <param name="objEventPriorityAtPlace">Domain object for the parameters</param>
    public static void AddParameters(FentevoCommand command, Fentevo.Domain.EventPriorityAtPlace objEventPriorityAtPlace)
    {
        {
            // Binds seven persisted properties as p1_ to p7_, each in its own block so the
            // variable name can be reused. Id is not bound here: Insert lets the database assign
            // it, and Update adds par_Id separately before calling this.
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = "p1_Deleted";
            // Boolean columns use DBManager.DbBoolType instead of a fixed DbType, so the type sent
            // follows the configured database.
            parameter.DbType = DBManager.DbBoolType;
            parameter.Value = objEventPriorityAtPlace.Deleted;
            DBManager.dbHelper.PrepareParameter(ref parameter);
            command.Parameters.Add(parameter);
        }
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = "p2_PlaceId";
            parameter.DbType = DbType.Int32;
            parameter.Value = objEventPriorityAtPlace.PlaceId;
            DBManager.dbHelper.PrepareParameter(ref parameter);
            command.Parameters.Add(parameter);
        }
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = "p3_EventTypeId";
            parameter.DbType = DbType.Int32;
            parameter.Value = objEventPriorityAtPlace.EventTypeId;
            DBManager.dbHelper.PrepareParameter(ref parameter);
            command.Parameters.Add(parameter);
        }
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = "p4_Priority";
            parameter.DbType = DbType.Int32;
            parameter.Value = objEventPriorityAtPlace.Priority;
            DBManager.dbHelper.PrepareParameter(ref parameter);
            command.Parameters.Add(parameter);
        }
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = "p5_RequiresComment";
            parameter.DbType = DBManager.DbBoolType;
            parameter.Value = objEventPriorityAtPlace.RequiresComment;
            DBManager.dbHelper.PrepareParameter(ref parameter);
            command.Parameters.Add(parameter);
        }
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = "p6_EventInstructions";
            parameter.DbType = DbType.String;
            // A null Value on a DbParameter is not sent as SQL NULL, so a missing
            // EventInstructions is bound as DBNull.Value.
            if (objEventPriorityAtPlace.EventInstructions != null)
                parameter.Value = objEventPriorityAtPlace.EventInstructions;
            else
                parameter.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameter);
            command.Parameters.Add(parameter);
        }
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = "p7_Status";
            parameter.DbType = DbType.Int32;
            // The enum value is assigned as is and declared Int32, matching the integer that
            // MapFromReader casts back when reading.
            parameter.Value = objEventPriorityAtPlace.Status;
            DBManager.dbHelper.PrepareParameter(ref parameter);
            command.Parameters.Add(parameter);
        }
    }
}
