/*
 * Reads and writes ShiftSchedule rows through static SQL fragments. SetSQLs installs the fragments
 * and the table name, and each query wraps that name in DBManager.IQC. Every command comes from
 * DBManager.dbHelper, gets its parameters bound, and returns rows through MapFromReader. SetSQLs
 * must run before any other call, because every fragment starts empty. Insert and Update share
 * AddParameters for the p1_ShiftId, p2_ScheduleDay and p3_TimetableId values, while Select, Update
 * and Delete bind par_Id for the primary-key clause. The reader mapping goes by position, so each
 * select list must give Id, ShiftId, ScheduleDay and TimetableId in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain.TA;

namespace Fentevo.DomainMaps;

public class ShiftScheduleMap
{
    /// <summary>
    /// These fragments are process-wide static state shared by every method here, so a later
    /// SetSQLs call changes the SQL of all following calls.
    /// </summary>
    protected static string InsertProperties = string.Empty;
    public static string SelectProperties { get; private set; } = string.Empty;
    protected static string UpdateProperties = string.Empty;
    protected static string PrimaryKeyWhereClause = string.Empty;
    protected static string TableName = string.Empty;

    /// <summary>
    /// Stores the five fragments as given, with no checks. Insert, Update, Select and Delete append
    /// these fragments straight after the quoted table name with no separator, so the fragments
    /// must carry their own leading spaces and keywords.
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
    /// Puts the alias in front of the first column and after every ", " separator. For example,
    /// "Id, ShiftId" with alias "s" becomes "s.Id, s.ShiftId". A list joined by "," without a space
    /// would have only its first column prefixed.
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias)
    {
        var sql = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return sql;
    }


    /// <summary>
    /// InsertProperties must name the parameters that AddParameters binds (p1_ShiftId,
    /// p2_ScheduleDay, p3_TimetableId). The value from ExecuteInsert is written into the passed
    /// object's Id and also returned.
    /// </summary>
    public static int Insert(ShiftSchedule objShiftSchedule)
    {
        string sqlCmd =
            "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC +
            InsertProperties;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sqlCmd;
            AddParameters(command, objShiftSchedule);
            objShiftSchedule.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ShiftSchedule));
        }
        return objShiftSchedule.Id;
    }

    /// <summary>
    /// Binds par_Id for PrimaryKeyWhereClause first, then the three field parameters through
    /// AddParameters. The result is the affected-row count from ExecuteNonQuery.
    /// </summary>
    public static int Update(ShiftSchedule objShiftSchedule)
    {
        string sqlCmd =
            "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " " +
             "SET " + UpdateProperties +
            PrimaryKeyWhereClause;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sqlCmd;
            DbParameter par_Id = command.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = objShiftSchedule.Id;
            command.Parameters.Add(par_Id);
            AddParameters(command, objShiftSchedule);
            return command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Returns null when no row matches the id. SingleRow tells the provider that only one row is
    /// expected.
    /// </summary>
    public static Fentevo.Domain.TA.ShiftSchedule Select(int id)
    {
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

            // This placeholder object is either replaced by the mapped row or dropped when the
            // method returns null.
            Fentevo.Domain.TA.ShiftSchedule objShiftSchedule = new Fentevo.Domain.TA.ShiftSchedule();
            using (DbDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
            {
                if (reader.HasRows && reader.Read())
                    objShiftSchedule = MapFromReader(reader);
                else return null;
            }
            return objShiftSchedule;
        }
    }

    /// <summary>
    /// Passing null picks the overload with optional arguments, so the query has no filter and
    /// returns every row.
    /// </summary>
    public static List<ShiftSchedule> SelectAll()
    {
        return SelectAll(null);
    }
    

    /// <summary>
    /// Unlike the Where, Count and Delete methods, this method appends cacheWhereClause as is after
    /// a space, without PrepareWhereClause. The text must therefore be complete SQL that can follow
    /// the table name.
    /// </summary>
    public static List<ShiftSchedule> SelectAll(string cacheWhereClause = null,
        List<DbMapParameter> dbParams = null)
    {
        string sqlCmd =
            "SELECT " + SelectProperties + " " +
            "FROM " + DBManager.IQC + TableName + DBManager.IQC;
        if (cacheWhereClause != null)
            sqlCmd += " " + cacheWhereClause;

        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
        {
            // Each DbMapParameter becomes a provider parameter with its name, type and value, and
            // PrepareParameter runs before the parameter is added. The same loop appears in every
            // method that takes dbParams.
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

            List<ShiftSchedule> list = new List<ShiftSchedule>();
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
    /// Delegates to the sliced form with limit and offset both 0. The rows returned depend on what
    /// AddOffsetLimitClauses does with those values.
    /// </summary>
    public static List<ShiftSchedule> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
    {
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    /// <summary>
    /// Steps in order: normalise the where text, build the SELECT over the fixed column list, let
    /// the helper add paging, then bind the parameters. The parameter names in sqlWhere must match
    /// those in dbParams.
    /// </summary>
    public static List<ShiftSchedule> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        string sqlCmd =
            "SELECT " +
            SelectProperties + " " +
            "FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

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

            List<ShiftSchedule> list = new List<ShiftSchedule>();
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
    /// Delegates with limit and offset both 0, like SelectAllWhere.
    /// </summary>
    public static List<ShiftSchedule> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
    {
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    /// <summary>
    /// The caller supplies the whole statement, but it still goes through PrepareWhereClause and
    /// the paging helper. Because MapFromReader reads by position, the custom SQL must return the
    /// four columns in mapper order.
    /// </summary>
    public static List<ShiftSchedule> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
    {
        string sqlCmd = sql;

        sqlCmd = DBManager.dbHelper.PrepareWhereClause(sqlCmd);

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

            List<ShiftSchedule> list = new List<ShiftSchedule>();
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
    /// Asks for a slice with limit 1 and offset 0, then returns the first element, or null if the
    /// list is empty.
    /// </summary>
    public static ShiftSchedule SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        List<ShiftSchedule> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

        if (list != null && list.Count > 0)
            return list[0];
        else
            return null;
    }


    /// <summary>
    /// Runs count(*) with the same where handling as SlicedSelectAllWhere.
    /// </summary>
    public static int Count(string sqlWhere, List<DbMapParameter> dbParams = null)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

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

            // Convert.ToInt32 accepts the boxed scalar whatever numeric type the provider returns,
            // such as a 64-bit count. A null scalar becomes 0.
            int i = Convert.ToInt32(cmd.ExecuteScalar());

            return i;
        }
    }

    /// <summary>
    /// Reads only objShiftSchedule.Id and leaves the object itself unchanged. Returns the number of
    /// rows removed.
    /// </summary>
    public static int Delete(ShiftSchedule objShiftSchedule)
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
            par_Id.Value = objShiftSchedule.Id;
            comand.Parameters.Add(par_Id);
            return comand.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Deletes every row that the prepared where text matches and returns the affected-row count.
    /// The delete covers the whole table only if PrepareWhereClause leaves an empty clause empty.
    /// </summary>
    public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
    {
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
            int i = Convert.ToInt32(comand.ExecuteNonQuery());
            return i;
        }
    }

    /// <summary>
    /// The reader must already be on a row. A NULL column leaves that property at the default value
    /// of a new ShiftSchedule instead of throwing.
    /// </summary>
    public static ShiftSchedule MapFromReader(DbDataReader dbReader)
    {
        ShiftSchedule objShiftSchedule = new ShiftSchedule();
        if (!dbReader.IsDBNull(0)) objShiftSchedule.Id = dbReader.GetInt32(0);
        if (!dbReader.IsDBNull(1)) objShiftSchedule.ShiftId = dbReader.GetInt32(1);
        if (!dbReader.IsDBNull(2)) objShiftSchedule.ScheduleDay = dbReader.GetDateTime(2);
        if (!dbReader.IsDBNull(3)) objShiftSchedule.TimetableId = dbReader.GetInt32(3);
        return objShiftSchedule;
    }

    /// <summary>
    /// Binds only the three data fields. The key is not bound here; Update adds par_Id itself and
    /// Insert gets the id back from ExecuteInsert. The p1_/p2_/p3_ names must match the names used
    /// in InsertProperties and UpdateProperties.
    /// </summary>
    public static void AddParameters(FentevoCommand command, ShiftSchedule objShiftSchedule)
    {
        DbParameter par_ShiftId = command.CreateParameter();
        par_ShiftId.ParameterName = "p1_ShiftId";
        par_ShiftId.DbType = DbType.Int32;
        par_ShiftId.Value = objShiftSchedule.ShiftId;
        DBManager.dbHelper.PrepareParameter(ref par_ShiftId);
        command.Parameters.Add(par_ShiftId);
        DbParameter par_ScheduleDay = command.CreateParameter();
        par_ScheduleDay.ParameterName = "p2_ScheduleDay";
        // ScheduleDay takes its DbType from DBManager.DbDateType, not a fixed DbType. The two ids
        // use Int32.
        par_ScheduleDay.DbType = DBManager.DbDateType;
        par_ScheduleDay.Value = objShiftSchedule.ScheduleDay;
        DBManager.dbHelper.PrepareParameter(ref par_ScheduleDay);
        command.Parameters.Add(par_ScheduleDay);
        DbParameter par_TimetableId = command.CreateParameter();
        par_TimetableId.ParameterName = "p3_TimetableId";
        par_TimetableId.DbType = DbType.Int32;
        par_TimetableId.Value = objShiftSchedule.TimetableId;
        DBManager.dbHelper.PrepareParameter(ref par_TimetableId);
        command.Parameters.Add(par_TimetableId);
    }
}
