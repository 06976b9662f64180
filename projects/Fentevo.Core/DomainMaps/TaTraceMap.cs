/*
 * Reads and writes rows of the table set through SetSQLs as TaTrace objects. Each statement is
 * built by joining static SQL fragments with the table name, which is wrapped in DBManager.IQC on
 * both sides. SetSQLs must be called first, because the fragments start empty and every statement
 * here reads them. Reads flow from a DBManager.dbHelper command through a data reader into
 * MapFromReader, which reads eleven columns by position. Insert and Update share AddParameters,
 * whose ten names, from p1_EditorAdminId to p10_Notes, must match the placeholders in the insert
 * and update fragments. Nullable ids and strings become SQL NULL on the way in and stay at their
 * defaults on the way out.
 */
namespace Fentevo.DomainMaps;
using System;
using System.Collections.Generic;
                                    using System.Text;
                                    using System.Data;
                                    using System.Data.Common;
                                        using Fentevo.Domain;
                                    using Fentevo.DAL;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;

// -----------------------------------------------------------------
// FentevoMap Class for table 'TaTrace'
// -----------------------------------------------------------------

public class TaTraceMap
{
    /// <summary>
    /// Follows the closing DBManager.IQC in Insert with no separator, so it holds everything after
    /// the table name in the INSERT, starting with its own whitespace.
    /// </summary>
    protected static string InsertProperties = String.Empty;
    /// <summary>
    /// Public so callers can reuse it. Its column order must give, by position, Id, EditorAdminId,
    /// EditorUserId, CallerType, ActionTime, ChangeAction, RemoteAddress, UserId, DateFrom, DateTo
    /// and Notes, as MapFromReader expects.
    /// </summary>
    public static string SelectProperties { get; private set; } = String.Empty;
    /// <summary>
    /// Inserted after " SET " and followed directly by PrimaryKeyWhereClause in Update. The ten
    /// parameters from AddParameters are available to it.
    /// </summary>
    protected static string UpdateProperties = String.Empty;
    /// <summary>
    /// Appended without a separator in Select, Update and Delete. Each of them binds the key under
    /// the name par_Id.
    /// </summary>
    protected static string PrimaryKeyWhereClause = String.Empty;
    protected static string TableName = String.Empty;

    // set SQLs when we get the provider
    public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
    {
        // All five values are static and shared, so a second call changes the SQL used by every
        // later caller.
        InsertProperties = insert;
        SelectProperties = select;
        UpdateProperties = update;
        PrimaryKeyWhereClause = primaryKeyWhereClause;
        TableName = tableName;
    }

    // -----------------------------------------------------------------
    public static string SelectPropertiesWithAlias(string alias)
    {
        // For SelectProperties "Id, Notes" and alias "t", the first column and the one after ", "
        // are prefixed, giving "t.Id, t.Notes". The replace looks for a comma followed by a space,
        // so columns joined by a bare comma are left unprefixed.
        string SelectPropertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return SelectPropertiesWithAlias;
    }


    public static int Insert(TaTrace objTaTrace)
    {
        String strSql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC 
                        + InsertProperties;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = strSql.ToString();

            // The key is not sent. ExecuteInsert, given the TaTrace type, returns the new Id,
            // which is stored on the passed object and then returned.
            TaTraceMap.AddParameters(command, objTaTrace);

            Type objType = typeof(TaTrace);
            objTaTrace.Id = DBManager.dbHelper.ExecuteInsert(command, objType);
        }
        return objTaTrace.Id;
    }

    // -----------------------------------------------------------------
    public static int Update(TaTrace objTaTrace)
    {

        string strSql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " 
                        + UpdateProperties + PrimaryKeyWhereClause;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = strSql;

            // The command ends up with eleven parameters: par_Id first, then the ten column
            // values.
            DbParameter par_Id = command.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = objTaTrace.Id;
            command.Parameters.Add(par_Id);
        
            TaTraceMap.AddParameters(command, objTaTrace);

            // The affected-row count is returned; 0 means no row carried this Id.
            return command.ExecuteNonQuery(); 
        }
    }

    // -----------------------------------------------------------------
    public static TaTrace? Select(int id)
    {
        string strSql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        TaTrace objTaTrace = new TaTrace();
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = strSql;

            DbParameter par_Id = command.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = id;
            command.Parameters.Add(par_Id);

            // SingleRow limits the read to one row. If a row is found, MapFromReader's result
            // replaces the placeholder object. If not, null is returned.
            using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
            {
                if (dbReader.HasRows && dbReader.Read())
                {
                    objTaTrace = MapFromReader(dbReader);
                }
                else
                {
                    return null;
                }

            }
        }
        return objTaTrace;
    }

    // -----------------------------------------------------------------
    public static List<TaTrace> SelectAll()
    {
        // With both arguments null, every row is selected and no parameters are bound.
        return SelectAll(null, null);
    }

    // -----------------------------------------------------------------
    public static List<TaTrace> SelectAll(string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
    {
        string strSql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

        // This clause skips PrepareWhereClause and is joined after a single space. It must
        // therefore be ready-to-run SQL that starts with its own WHERE keyword.
        if (cacheWhereClause != null)
            strSql += " " + cacheWhereClause;

        using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
        {

            if (dbParams != null && dbParams.Count > 0)
            {
                // Each caller parameter keeps its name, DbType and value, and PrepareParameter may
                // alter it through the ref before it is attached.
                foreach (DbMapParameter p in dbParams)
                {
                    DbParameter param = dbCommand.CreateParameter();
                    param.ParameterName = p.Name;
                    param.DbType = p.ParamType;
                    param.Value = p.Value;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    dbCommand.Parameters.Add(param);
                }
            }
            
            dbCommand.CommandText = strSql;

            List<TaTrace> objTaTraceList = new List<TaTrace>();
            using (DbDataReader? dbReader = dbCommand.ExecuteReader())
            {
                // Rows keep reader order, and no match yields an empty list.
                while (dbReader.HasRows && dbReader.Read())
                {
                    objTaTraceList.Add(MapFromReader(dbReader));
                }
            }
            return objTaTraceList;
        }
    }

    // -----------------------------------------------------------------
    public static List<TaTrace> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
    {
        // Limit and offset of zero are passed on, and AddOffsetLimitClauses decides what that
        // means for the final SQL.
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    // -----------------------------------------------------------------
    public static List<TaTrace> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset)
    {
        // The where text is prepared before being joined after one space. The paging clauses wrap
        // the finished statement, so they apply to the filtered result.
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        string strSql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

        strSql = DBManager.dbHelper.AddOffsetLimitClauses(strSql, limit, offset);

        using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
        {
            
            dbCommand.CommandText = strSql;

            // The same parameter copying as SelectAll. Names in dbParams must match the
            // placeholders in sqlWhere.
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter p in dbParams)
                {
                    DbParameter param = dbCommand.CreateParameter();
                    param.ParameterName = p.Name;
                    param.DbType = p.ParamType;
                    param.Value = p.Value;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    dbCommand.Parameters.Add(param);
                }
            }

            List<TaTrace> objTaTraceList = new List<TaTrace>();
            using (DbDataReader? dbReader = dbCommand.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                {
                    objTaTraceList.Add(MapFromReader(dbReader));
                }
            }
            return objTaTraceList;
        }
    }
    
    // -----------------------------------------------------------------
    public static List<TaTrace> SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
    {
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    // -----------------------------------------------------------------
    public static List<TaTrace> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit, int offset)
    {
        // The caller passes a full statement, not just a where clause, yet it still goes through
        // PrepareWhereClause and the paging step. Its first eleven columns must follow
        // SelectProperties' order, because MapFromReader reads by position.
        string strSql = sql;

        strSql = DBManager.dbHelper.PrepareWhereClause(strSql);
        strSql = DBManager.dbHelper.AddOffsetLimitClauses(strSql, limit, offset);
        
        using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
        {
            dbCommand.CommandText = strSql;

            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter p in dbParams)
                {
                    DbParameter param = dbCommand.CreateParameter();
                    param.ParameterName = p.Name;
                    param.DbType = p.ParamType;
                    param.Value = p.Value;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    dbCommand.Parameters.Add(param);
                }
            }

            List<TaTrace> objTaTraceList = new List<TaTrace>();
            using (DbDataReader? dbReader = dbCommand.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                {
                    objTaTraceList.Add(MapFromReader(dbReader));
                }
            }
            return objTaTraceList;
        }
    }
        
    // -----------------------------------------------------------------
    public static TaTrace? SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
    {
        // Asks for at most one row through the paged query and returns it, or null when the list
        // is empty.
        var entityList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
        if (entityList != null && entityList.Count > 0)
            return entityList[0];
        return null;
    }

    // -----------------------------------------------------------------
    public static int Count(string sqlWhere, List<DbMapParameter>? dbParams)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        // count(*) uses the same prepared where clause as the select methods, so counts and slices
        // agree for the same filter and parameters.
        string strSql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
        using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
        {
            dbCommand.CommandText = strSql;

            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter p in dbParams)
                {
                    DbParameter param = dbCommand.CreateParameter();
                    param.ParameterName = p.Name;
                    param.DbType = p.ParamType;
                    param.Value = p.Value;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    dbCommand.Parameters.Add(param);
                }
            }

            // Convert.ToInt32 handles a provider that returns count(*) as a wider integer, and
            // throws OverflowException above Int32.MaxValue.
            int count = Convert.ToInt32(dbCommand.ExecuteScalar());
            return count;
        }
    }

    // -----------------------------------------------------------------
    public static int Delete(TaTrace objTaTrace)
    {
        // The row to remove is chosen by the object's Id alone.
        string strSql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = strSql;

            DbParameter par_Id = command.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = objTaTrace.Id;
            command.Parameters.Add(par_Id);

            return command.ExecuteNonQuery();
        }
    }

    // -----------------------------------------------------------------
    public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        // Every row matching the prepared where clause is deleted, and the provider's affected-row
        // count is returned.
        string strSql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
        using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
        {
            dbCommand.CommandText = strSql;

            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter p in dbParams)
                {
                    DbParameter param = dbCommand.CreateParameter();
                    param.ParameterName = p.Name;
                    param.DbType = p.ParamType;
                    param.Value = p.Value;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    dbCommand.Parameters.Add(param);
                }
            }

            int numRows = Convert.ToInt32(dbCommand.ExecuteNonQuery());
            return numRows;
        }
    }


    // -----------------------------------------------------------------
    public static TaTrace MapFromReader(DbDataReader dbReader)
    {
        // Every column is checked for DB null before it is read, so nulls leave TaTrace's defaults
        // in place, for example on EditorAdminId, EditorUserId, UserId and Notes.
        TaTrace objTaTrace = new TaTrace();
        
        if (!dbReader.IsDBNull(0)) objTaTrace.Id = dbReader.GetInt32(0);

        if (!dbReader.IsDBNull(1)) objTaTrace.EditorAdminId = dbReader.GetInt32(1);

        if (!dbReader.IsDBNull(2)) objTaTrace.EditorUserId = dbReader.GetInt32(2);

        // CallerType and ChangeAction are cast straight from the stored integer. An integer with
        // no matching enum member is kept as a raw value instead of raising an error.
        if (!dbReader.IsDBNull(3)) objTaTrace.CallerType = (ServiceCallerTypes)dbReader.GetInt32(3);

        // ActionTime, DateFrom and DateTo come from GetDateTime, so their columns must hold a type
        // the provider returns as DateTime.
        if (!dbReader.IsDBNull(4)) objTaTrace.ActionTime = dbReader.GetDateTime(4);

        if (!dbReader.IsDBNull(5)) objTaTrace.ChangeAction = (TaChangeActions)dbReader.GetInt32(5);

        if (!dbReader.IsDBNull(6)) objTaTrace.RemoteAddress = dbReader.GetString(6);

        if (!dbReader.IsDBNull(7)) objTaTrace.UserId = dbReader.GetInt32(7);

        if (!dbReader.IsDBNull(8)) objTaTrace.DateFrom = dbReader.GetDateTime(8);

        if (!dbReader.IsDBNull(9)) objTaTrace.DateTo = dbReader.GetDateTime(9);

        if (!dbReader.IsDBNull(10)) objTaTrace.Notes = dbReader.GetString(10);
        
        return objTaTrace;
    }

    // -----------------------------------------------------------------
    public static void AddParameters(FentevoCommand command, TaTrace objTaTrace)
    {
        // The numbered names, from p1_EditorAdminId to p10_Notes, must match the placeholders in
        // InsertProperties and UpdateProperties. Every parameter goes through PrepareParameter by
        // ref before it is added.
        DbParameter par_EditorAdminId = command.CreateParameter();
        par_EditorAdminId.ParameterName = "p1_EditorAdminId";
        par_EditorAdminId.DbType = DbType.Int32;
        // A null EditorAdminId is sent as DBNull.Value, because a null Value on a DbParameter is
        // not read as SQL NULL.
        if(objTaTrace.EditorAdminId != null)
            par_EditorAdminId.Value = objTaTrace.EditorAdminId;
        else
            par_EditorAdminId.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref par_EditorAdminId);
        command.Parameters.Add(par_EditorAdminId);

        DbParameter par_EditorUserId = command.CreateParameter();
        par_EditorUserId.ParameterName = "p2_EditorUserId";
        par_EditorUserId.DbType = DbType.Int32;
        if(objTaTrace.EditorUserId != null)
            par_EditorUserId.Value = objTaTrace.EditorUserId;
        else
            par_EditorUserId.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref par_EditorUserId);
        command.Parameters.Add(par_EditorUserId);

        DbParameter par_CallerType = command.CreateParameter();
        par_CallerType.ParameterName = "p3_CallerType";
        par_CallerType.DbType = DbType.Int32;
        // The enum is assigned as is, with DbType.Int32 telling the provider to store it as an
        // integer.
        par_CallerType.Value = objTaTrace.CallerType;
        DBManager.dbHelper.PrepareParameter(ref par_CallerType);
        command.Parameters.Add(par_CallerType);

        DbParameter par_ActionTime = command.CreateParameter();
        par_ActionTime.ParameterName = "p4_ActionTime";
        // DBManager.DbDateType selects the date type per provider instead of a fixed DbType, and
        // the same setting is used for DateFrom and DateTo.
        par_ActionTime.DbType = DBManager.DbDateType;
        par_ActionTime.Value = objTaTrace.ActionTime;
        DBManager.dbHelper.PrepareParameter(ref par_ActionTime);
        command.Parameters.Add(par_ActionTime);

        DbParameter par_ChangeAction = command.CreateParameter();
        par_ChangeAction.ParameterName = "p5_ChangeAction";
        par_ChangeAction.DbType = DbType.Int32;
        par_ChangeAction.Value = objTaTrace.ChangeAction;
        DBManager.dbHelper.PrepareParameter(ref par_ChangeAction);
        command.Parameters.Add(par_ChangeAction);

        DbParameter par_RemoteAddress = command.CreateParameter();
        par_RemoteAddress.ParameterName = "p6_RemoteAddress";
        par_RemoteAddress.DbType = DbType.String;
        // A null address is written as SQL NULL through DBNull.Value.
        if(objTaTrace.RemoteAddress!=null)
            par_RemoteAddress.Value = objTaTrace.RemoteAddress;
        else
            par_RemoteAddress.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref par_RemoteAddress);
        command.Parameters.Add(par_RemoteAddress);

        DbParameter par_UserId = command.CreateParameter();
        par_UserId.ParameterName = "p7_UserId";
        par_UserId.DbType = DbType.Int32;
        // UserId follows the same rule as the editor ids: null becomes DBNull.Value.
        if(objTaTrace.UserId != null)
            par_UserId.Value = objTaTrace.UserId;
        else
            par_UserId.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref par_UserId);
        command.Parameters.Add(par_UserId);

        DbParameter par_DateFrom = command.CreateParameter();
        par_DateFrom.ParameterName = "p8_DateFrom";
        par_DateFrom.DbType = DBManager.DbDateType;
        par_DateFrom.Value = objTaTrace.DateFrom;
        DBManager.dbHelper.PrepareParameter(ref par_DateFrom);
        command.Parameters.Add(par_DateFrom);

        DbParameter par_DateTo = command.CreateParameter();
        par_DateTo.ParameterName = "p9_DateTo";
        par_DateTo.DbType = DBManager.DbDateType;
        par_DateTo.Value = objTaTrace.DateTo;
        DBManager.dbHelper.PrepareParameter(ref par_DateTo);
        command.Parameters.Add(par_DateTo);

        DbParameter par_Notes = command.CreateParameter();
        par_Notes.ParameterName = "p10_Notes";
        par_Notes.DbType = DbType.String;
        // Notes, like RemoteAddress, turns null into DBNull.Value before PrepareParameter sees it.
        if(objTaTrace.Notes!=null)
            par_Notes.Value = objTaTrace.Notes;
        else
            par_Notes.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref par_Notes);
        command.Parameters.Add(par_Notes);
    }
}
