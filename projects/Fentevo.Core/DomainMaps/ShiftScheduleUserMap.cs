/*
 * Stores ShiftScheduleUser records in a table whose name and SQL fragments live in static fields
 * set by SetSQLs, so one configuration is shared by every caller in the process. Each operation
 * joins those fragments to the quoting string DBManager.IQC to build a statement. It then gets a
 * command from DBManager.dbHelper, attaches parameters and runs the command inside a using block
 * that disposes it. Writes bind the three non-key columns through AddParameters, and reads turn
 * each row into an object through MapFromReader, which depends on column position. The filtered
 * queries pass their where text through PrepareWhereClause and their paging values through
 * AddOffsetLimitClauses before they run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain.TA;

namespace Fentevo.DomainMaps;

/// <summary>
/// Maps ShiftScheduleUser objects to a table that is configured at runtime. It follows the same
/// pattern as ShiftScheduleMap, so SetSQLs must run before any query.
/// </summary>
public class ShiftScheduleUserMap
{
    /// <summary>
    /// These fields start as empty strings, so until SetSQLs runs every statement is built with an
    /// empty table name and empty column lists.
    /// </summary>
    protected static string InsertProperties = string.Empty;
    /// <summary>
    /// The getter is public so other code can read the column list, and the private setter leaves
    /// SetSQLs as the only place that changes it.
    /// </summary>
    public static string SelectProperties { get; private set; } = string.Empty;
    protected static string UpdateProperties = string.Empty;
    protected static string PrimaryKeyWhereClause = string.Empty;
    protected static string TableName = string.Empty;

    /// <summary>
    /// The fragments are spliced in verbatim. Their placeholders must match par_Id,
    /// p1_ShiftScheduleId, p2_UserId and p3_IntervalId, and the where fragment must supply its own
    /// leading space.
    /// </summary>
    public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
    {
        // The fields are overwritten one by one, and a later call replaces all five for every
        // caller.
        InsertProperties = insert;
        SelectProperties = select;
        UpdateProperties = update;
        PrimaryKeyWhereClause = primaryKeyWhereClause;
        TableName = tableName;
    }

    /// <summary>
    /// With alias "u" and "Id, UserId" the result is "u.Id, u.UserId". Only ", " separators are
    /// rewritten, so any other spacing leaves columns without the alias.
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias)
    {
        // If SelectProperties is still empty, the result is only the alias followed by a dot, for
        // example "u.".
        var sql = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return sql;
    }


    public static int Insert(ShiftScheduleUser objShiftScheduleUser)
    {
        // InsertProperties is appended straight after the closing quote string with nothing
        // between them, so it must begin with its own space or parenthesis.
        string sqlCmd =
            "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC +
            InsertProperties;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sqlCmd;
            // AddParameters binds only p1, p2 and p3, so the insert fragment cannot refer to
            // par_Id. ExecuteInsert receives the entity type along with the command, and how it
            // obtains the key is decided there.
            AddParameters(command, objShiftScheduleUser);
            // The key returned by ExecuteInsert overwrites the Id on the passed object.
            objShiftScheduleUser.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ShiftScheduleUser));
        }
        // This is the same value that now sits in the object's Id.
        return objShiftScheduleUser.Id;
    }

    public static int Update(ShiftScheduleUser objShiftScheduleUser)
    {
        // A space is placed after the quoted table name and after SET, but not between
        // UpdateProperties and the where fragment.
        string sqlCmd =
            "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " " +
             "SET " + UpdateProperties +
            PrimaryKeyWhereClause;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sqlCmd;
            // The key parameter goes in first, and the column parameters follow in p1, p2, p3
            // order. Positional providers depend on this order.
            DbParameter par_Id = command.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = objShiftScheduleUser.Id;
            command.Parameters.Add(par_Id);
            AddParameters(command, objShiftScheduleUser);
            // ExecuteNonQuery returns the number of affected rows, so 0 means no row had this Id,
            // and the call does not throw in that case.
            return command.ExecuteNonQuery();
        }
    }

    public static Fentevo.Domain.TA.ShiftScheduleUser Select(int id)
    {
        // The where fragment is appended directly after the quoted table name and must refer to
        // par_Id, the only parameter bound here.
        string sqlCmd =
            "SELECT " + SelectProperties + " " +
            "FROM " + DBManager.IQC + TableName + DBManager.IQC +
            PrimaryKeyWhereClause;

        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sqlCmd;
            DbParameter par_Id = cmd.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = id;
            cmd.Parameters.Add(par_Id);

            Fentevo.Domain.TA.ShiftScheduleUser objShiftScheduleUser = new Fentevo.Domain.TA.ShiftScheduleUser();
            // Returns null when no row has this key.
            using (DbDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
            {
                // CommandBehavior.SingleRow asks the provider for at most one row, so if the key
                // fragment matched several rows, only the first one read becomes the result.
                if (reader.HasRows && reader.Read())
                    objShiftScheduleUser = MapFromReader(reader);
                else return null;
            }
            return objShiftScheduleUser;
        }
    }

    public static List<ShiftScheduleUser> SelectAll()
    {
        // The null argument selects the two-parameter overload with no where clause and no
        // parameters, so every row in the table is returned.
        return SelectAll(null);
    }
    

    /// <summary>
    /// The clause is appended without PrepareWhereClause, so it must already be in the final SQL
    /// form for the database in use.
    /// </summary>
    public static List<ShiftScheduleUser> SelectAll(string cacheWhereClause = null,
        List<DbMapParameter> dbParams = null)
    {
        string sqlCmd =
            "SELECT " + SelectProperties + " " +
            "FROM " + DBManager.IQC + TableName + DBManager.IQC;
        // Only null skips the clause. An empty string appends a single trailing space.
        if (cacheWhereClause != null)
            sqlCmd += " " + cacheWhereClause;

        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            // PrepareParameter takes dbP by ref, so it may replace the parameter object, and
            // whatever it leaves in dbP is what joins the command.
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter par in dbParams)
                {
                    DbParameter dbP = cmd.CreateParameter();
                    dbP.ParameterName = par.Name;
                    dbP.DbType = par.ParamType;
                    dbP.Value = par.Value;
                    DBManager.dbHelper.PrepareParameter(ref dbP);
                    cmd.Parameters.Add(dbP);
                }
            }
            cmd.CommandText = sqlCmd;

            List<ShiftScheduleUser> list = new List<ShiftScheduleUser>();
            using (DbDataReader dbReader = cmd.ExecuteReader())
            {
                // An empty result set makes HasRows false and ends the loop at once, so the method
                // returns an empty list rather than null.
                while (dbReader.HasRows && dbReader.Read())
                {
                    list.Add(MapFromReader(dbReader));
                }
            }

            return list;
        }
    }

    public static List<ShiftScheduleUser> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
    {
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    /// <summary>
    /// SelectAllWhere calls this with a limit and offset of 0 and 0 to mean a query with no paging.
    /// </summary>
    public static List<ShiftScheduleUser> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
    {
        // Whatever PrepareWhereClause returns is placed after a single space, so an empty result
        // leaves a statement with no WHERE.
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        string sqlCmd =
            "SELECT " +
            SelectProperties + " " +
            "FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

        // The helper receives the whole SELECT and returns the statement that is run, so any
        // paging syntax is its choice for the database in use.
        sqlCmd = DBManager.dbHelper.AddOffsetLimitClauses(sqlCmd, limit, offset);

        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sqlCmd;
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter par in dbParams)
                {
                    DbParameter dbP = cmd.CreateParameter();
                    dbP.ParameterName = par.Name;
                    dbP.DbType = par.ParamType;
                    dbP.Value = par.Value;
                    DBManager.dbHelper.PrepareParameter(ref dbP);
                    cmd.Parameters.Add(dbP);
                }
            }

            // Rows are added in the order the reader yields them; no ordering is added here beyond
            // what sqlWhere contains.
            List<ShiftScheduleUser> list = new List<ShiftScheduleUser>();
            using (DbDataReader dbReader = cmd.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                {
                    list.Add(MapFromReader(dbReader));
                }
            }
            return list;
        }
    }

    public static List<ShiftScheduleUser> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
    {
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    /// <summary>
    /// The statement is caller-built. The columns it selects must come back in the order Id,
    /// ShiftScheduleId, UserId, IntervalId, because MapFromReader reads them by position.
    /// </summary>
    public static List<ShiftScheduleUser> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
    {
        string sqlCmd = sql;

        // The complete caller statement, not just a where clause, goes through PrepareWhereClause,
        // so it is open to the same rewriting.
        sqlCmd = DBManager.dbHelper.PrepareWhereClause(sqlCmd);

        // The paging values are applied to the caller's statement as a whole, and the 0 and 0 from
        // SelectAllCustom take the unpaged path.
        sqlCmd = DBManager.dbHelper.AddOffsetLimitClauses(sqlCmd, limit, offset);

        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sqlCmd;
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter par in dbParams)
                {
                    DbParameter dbP = cmd.CreateParameter();
                    dbP.ParameterName = par.Name;
                    dbP.DbType = par.ParamType;
                    dbP.Value = par.Value;
                    DBManager.dbHelper.PrepareParameter(ref dbP);
                    cmd.Parameters.Add(dbP);
                }
            }

            List<ShiftScheduleUser> list = new List<ShiftScheduleUser>();
            using (DbDataReader dbReader = cmd.ExecuteReader())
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
    /// When several rows match, only the first one returned under limit 1 is kept, and it is null
    /// when none match.
    /// </summary>
    public static ShiftScheduleUser SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        // With limit 1 and offset 0, the helper returns at most one element, which is read at
        // index 0.
        List<ShiftScheduleUser> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

        if (list != null && list.Count > 0)
            return list[0];
        else
            return null;
    }


    /// <summary>
    /// Unlike the other filtered methods, dbParams has no default here, so callers must pass it
    /// explicitly, even if only as null.
    /// </summary>
    public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        // count(*) counts every row that matches the filter, so the result is 0 when none match.
        string sqlCmd =
            "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sqlCmd;
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter par in dbParams)
                {
                    DbParameter dbP = cmd.CreateParameter();
                    dbP.ParameterName = par.Name;
                    dbP.DbType = par.ParamType;
                    dbP.Value = par.Value;
                    DBManager.dbHelper.PrepareParameter(ref dbP);
                    cmd.Parameters.Add(dbP);
                }
            }

            // The count is converted to int whatever numeric type the provider returns.
            int i = Convert.ToInt32(cmd.ExecuteScalar());

            // The result is the number of matching rows, not a list.
            return i;
        }
    }

    /// <summary>
    /// Only the Id is used to find the row, and every other property on the object is ignored.
    /// </summary>
    public static int Delete(ShiftScheduleUser objShiftScheduleUser)
    {
        string sqlCmd =
            "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC +
            PrimaryKeyWhereClause;
        using (FentevoCommand comand = DBManager.dbHelper.CreateCommand())
        {
            comand.CommandText = sqlCmd;
            DbParameter par_Id = comand.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = objShiftScheduleUser.Id;
            comand.Parameters.Add(par_Id);
            return comand.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Whether an empty filter deletes every row depends on how PrepareWhereClause handles it.
    /// </summary>
    public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
    {
        // The prepared text follows a single space after the table name, so whatever
        // PrepareWhereClause returns decides how many rows are removed.
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        string sqlCmd =
            "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
        using (FentevoCommand comand = DBManager.dbHelper.CreateCommand())
        {
            comand.CommandText = sqlCmd;
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter par in dbParams)
                {
                    DbParameter dbP = comand.CreateParameter();
                    dbP.ParameterName = par.Name;
                    dbP.DbType = par.ParamType;
                    dbP.Value = par.Value;
                    DBManager.dbHelper.PrepareParameter(ref dbP);
                    comand.Parameters.Add(dbP);
                }
            }
            // The returned value is the number of rows deleted.
            int i = Convert.ToInt32(comand.ExecuteNonQuery());
            return i;
        }
    }

    /// <summary>
    /// Columns are read by position 0 to 3. A NULL value keeps the property's default, for example
    /// 0 for an int id.
    /// </summary>
    public static ShiftScheduleUser MapFromReader(DbDataReader dbReader)
    {
        ShiftScheduleUser objShiftScheduleUser = new ShiftScheduleUser();
        // Each column is read with GetInt32, so the table's four columns must be readable as
        // 32-bit integers.
        if (!dbReader.IsDBNull(0)) objShiftScheduleUser.Id = dbReader.GetInt32(0);
        if (!dbReader.IsDBNull(1)) objShiftScheduleUser.ShiftScheduleId = dbReader.GetInt32(1);
        if (!dbReader.IsDBNull(2)) objShiftScheduleUser.UserId = dbReader.GetInt32(2);
        if (!dbReader.IsDBNull(3)) objShiftScheduleUser.IntervalId = dbReader.GetInt32(3);
        return objShiftScheduleUser;
    }

    /// <summary>
    /// Binds the three non-key columns in p1, p2, p3 order, all as DbType.Int32 and each passed
    /// through PrepareParameter. Insert relies on these alone, while Update adds them after par_Id,
    /// which skips PrepareParameter.
    /// </summary>
    public static void AddParameters(FentevoCommand command, ShiftScheduleUser objShiftScheduleUser)
    {
        DbParameter par_ShiftScheduleId = command.CreateParameter();
        par_ShiftScheduleId.ParameterName = "p1_ShiftScheduleId";
        par_ShiftScheduleId.DbType = DbType.Int32;
        par_ShiftScheduleId.Value = objShiftScheduleUser.ShiftScheduleId;
        DBManager.dbHelper.PrepareParameter(ref par_ShiftScheduleId);
        command.Parameters.Add(par_ShiftScheduleId);
        DbParameter par_UserId = command.CreateParameter();
        par_UserId.ParameterName = "p2_UserId";
        par_UserId.DbType = DbType.Int32;
        par_UserId.Value = objShiftScheduleUser.UserId;
        DBManager.dbHelper.PrepareParameter(ref par_UserId);
        command.Parameters.Add(par_UserId);
        // IntervalId is bound last, so a positional provider needs its placeholder last in the
        // insert and update fragments.
        DbParameter par_IntervalId = command.CreateParameter();
        par_IntervalId.ParameterName = "p3_IntervalId";
        par_IntervalId.DbType = DbType.Int32;
        par_IntervalId.Value = objShiftScheduleUser.IntervalId;
        DBManager.dbHelper.PrepareParameter(ref par_IntervalId);
        command.Parameters.Add(par_IntervalId);
    }
}
