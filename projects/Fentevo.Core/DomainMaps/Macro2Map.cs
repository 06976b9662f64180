/*
 * Static data mapper that moves Macro2 objects to and from one database table, building SQL text
 * from fragments kept in static fields and running it through commands created by
 * DBManager.dbHelper. SetSQLs must run before any other call, because until then every fragment is
 * an empty string and the generated statements would be incomplete. Reads go through
 * MapFromReader, which takes columns by position 0 to 23, so SelectProperties and any custom SQL
 * must list columns in that exact order. Writes go through AddParameters, which binds the 23
 * non-key fields. Update, Select and Delete also bind "par_Id" for the shared primary-key clause.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps;

public class Macro2Map
{
    /// <summary>
    /// Text appended straight after the quoted table name in Insert, with no separator added, so it
    /// must carry its own leading space or parenthesis and reference the p1_ to p23_ parameters
    /// bound by AddParameters.
    /// </summary>
    protected static string InsertProperties = string.Empty;
    /// <summary>
    /// Comma-separated column list used by every SELECT here; its order must match the ordinals
    /// read in MapFromReader.
    /// </summary>
    public static string SelectProperties { get; private set; } = string.Empty;
    /// <summary>
    /// Assignment list placed after " SET " in Update; like InsertProperties it must use the
    /// parameter names bound by AddParameters.
    /// </summary>
    protected static string UpdateProperties = string.Empty;
    /// <summary>
    /// Appended directly after the table name by Update, Select and Delete, so it needs its own
    /// leading space and must reference "par_Id", the only parameter those methods add for the key.
    /// </summary>
    protected static string PrimaryKeyWhereClause = string.Empty;
    /// <summary>
    /// Raw table name; every statement wraps it in DBManager.IQC on both sides, so it should not
    /// already be quoted.
    /// </summary>
    protected static string TableName = string.Empty;

    /// <summary>
    /// Stores all five fragments at once; later calls replace the previous set for every method,
    /// since the fields are static and shared.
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
    /// Prefixes each column with an alias by rewriting every ", " separator, e.g. SelectProperties
    /// "Id, Deleted, MacroId" with alias "m" gives "m.Id, m.Deleted, m.MacroId"; columns separated
    /// by anything else than exactly comma-space would not get the prefix.
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias)
    {
        var sqlAliasedSelectProperties =
            alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return sqlAliasedSelectProperties;
    }

    /// <summary>
    /// Writes the object as a new row and stores the key returned by ExecuteInsert into
    /// objMacro2.Id before returning it, so the caller's instance is updated in place.
    /// </summary>
    public static int Insert(Macro2 objMacro2)
    {
        var sqlString =
            "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
        using (var cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sqlString;

            // Only the 23 non-key values are bound; the key is not sent and comes back from
            // ExecuteInsert instead.
            AddParameters(cmd, objMacro2);

            objMacro2.Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(Macro2));
        }

        return objMacro2.Id;
    }

    /// <summary>
    /// Rewrites every non-key column of the row whose Id matches objMacro2.Id and returns the
    /// affected row count, 0 when no row has that Id.
    /// </summary>
    public static int Update(Macro2 objMacro2)
    {
        var sqlString =
            "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
        using (var cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sqlString;

            // Binds the key that PrimaryKeyWhereClause refers to; AddParameters then adds the
            // values for UpdateProperties.
            DbParameter parId = cmd.CreateParameter();
            parId.DbType = DbType.Int32;
            parId.ParameterName = "par_Id";
            parId.Value = objMacro2.Id;
            cmd.Parameters.Add(parId);

            AddParameters(cmd, objMacro2);

            return cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Loads one row by primary key, returning null when no row matches rather than an empty
    /// Macro2.
    /// </summary>
    public static Macro2 Select(int id)
    {
        var sqlString = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC +
                        PrimaryKeyWhereClause;

        using (var cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sqlString;

            DbParameter par_Id = cmd.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = id;
            cmd.Parameters.Add(par_Id);

            // This placeholder is either replaced by the mapped row or discarded by the early
            // return, so callers never receive it.
            var tempMacro2 = new Macro2();

            // SingleRow lets the provider stop after the first row, which fits a lookup by key.
            using (var dbReader = cmd.ExecuteReader(CommandBehavior.SingleRow))
            {
                if (dbReader.HasRows && dbReader.Read())
                    tempMacro2 = MapFromReader(dbReader);
                else
                    return null;
            }

            return tempMacro2;
        }
    }

    /// <summary>
    /// Convenience overload that passes a null cacheWhereClause, so only the Deleted filter can
    /// apply.
    /// </summary>
    public static List<Macro2> SelectAll(bool includeDeleted)
    {
        return SelectAll(includeDeleted, null);
    }

    public static List<Macro2> SelectAll(bool includeDeleted, string cacheWhereClause = null,
        List<DbMapParameter> dbParams = null)
    {
        var sqlString = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
        // A non-null cacheWhereClause is appended before the Deleted filter, which is added after
        // it with "and", or with its own "where" when the clause is empty.
        if (cacheWhereClause != null)
            sqlString = sqlString + " " + cacheWhereClause;

        using (var cmd = DBManager.dbHelper.CreateCommand())
        {
            // When deleted rows are excluded the filter compares Deleted with a Boolean parameter
            // fixed to false, named "deleted" and referenced with DBManager.DbParamChar as its
            // prefix.
            if (!includeDeleted)
            {
                sqlString = sqlString + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") +
                            " Deleted=" + DBManager.DbParamChar + "deleted";

                DbParameter deletedParameter = cmd.CreateParameter();
                deletedParameter.ParameterName = "deleted";
                deletedParameter.DbType = DbType.Boolean;

                deletedParameter.Value = false;
                DBManager.dbHelper.PrepareParameter(ref deletedParameter);

                cmd.Parameters.Add(deletedParameter);
            }

            // Parameters for placeholders inside cacheWhereClause are supplied here; each passes
            // through PrepareParameter before being added, as elsewhere in this class.
            if (dbParams != null && dbParams.Count > 0)
                foreach (var dbp in dbParams)
                {
                    DbParameter param = cmd.CreateParameter();
                    param.ParameterName = dbp.Name;
                    param.DbType = dbp.ParamType;
                    param.Value = dbp.Value;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    cmd.Parameters.Add(param);
                }

            // CommandText is assigned only now because the Deleted branch above may still extend
            // sqlString after the command is created.
            cmd.CommandText = sqlString;
            var oLst = new List<Macro2>();

            using (var dbReader = cmd.ExecuteReader())
            {
                // Reads until the reader is exhausted; an empty result yields an empty list, not
                // null.
                while (dbReader.HasRows && dbReader.Read())
                    oLst.Add(MapFromReader(dbReader));
            }

            return oLst;
        }
    }

    /// <summary>
    /// Unsliced form of SlicedSelectAllWhere, passing 0 for both limit and offset.
    /// </summary>
    public static List<Macro2> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    /// <summary>
    /// Runs a SELECT with the standard column list and a caller-supplied WHERE text, which is first
    /// passed through PrepareWhereClause and then has limit and offset clauses added by
    /// AddOffsetLimitClauses.
    /// </summary>
    public static List<Macro2> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        var sqlString = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC +
                        " " + sqlWhere;

        sqlString = DBManager.dbHelper.AddOffsetLimitClauses(sqlString, limit, offset);

        using (var cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sqlString;

            if (dbParams != null && dbParams.Count > 0)
                foreach (var dbp in dbParams)
                {
                    DbParameter param = cmd.CreateParameter();
                    param.ParameterName = dbp.Name;
                    param.DbType = dbp.ParamType;
                    param.Value = dbp.Value;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    cmd.Parameters.Add(param);
                }

            var oLst = new List<Macro2>();

            using (var dbReader = cmd.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                    oLst.Add(MapFromReader(dbReader));
            }

            return oLst;
        }
    }

    /// <summary>
    /// Unsliced form of SlicedSelectAllCustom, passing 0 for both limit and offset.
    /// </summary>
    public static List<Macro2> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
    {
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    /// <summary>
    /// Executes a complete caller-written statement; since each row goes through MapFromReader, the
    /// statement must return the same 24 columns in the same order as SelectProperties.
    /// </summary>
    public static List<Macro2> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
    {
        string sqlString = sql;

        // The whole statement, not just a WHERE part, is handed to PrepareWhereClause before the
        // limit and offset clauses are added.
        sqlString = DBManager.dbHelper.PrepareWhereClause(sqlString);
        sqlString = DBManager.dbHelper.AddOffsetLimitClauses(sqlString, limit, offset);

        using (var cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sqlString;

            if (dbParams != null && dbParams.Count > 0)
                foreach (var dbp in dbParams)
                {
                    DbParameter param = cmd.CreateParameter();
                    param.ParameterName = dbp.Name;
                    param.DbType = dbp.ParamType;
                    param.Value = dbp.Value;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    cmd.Parameters.Add(param);
                }

            var oLst = new List<Macro2>();

            using (var dbReader = cmd.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                    oLst.Add(MapFromReader(dbReader));
            }

            return oLst;
        }
    }

    /// <summary>
    /// Asks SlicedSelectAllWhere for at most one row (limit 1, offset 0) and returns it, or null
    /// when nothing matches.
    /// </summary>
    public static Macro2 SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        List<Macro2> lstObjects = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
        if (lstObjects != null && lstObjects.Count > 0)
            return lstObjects[0];
        return null;
    }

    /// <summary>
    /// Counts rows matching the prepared WHERE text; the deleted flag is not filtered here, so
    /// deleted rows are counted unless sqlWhere excludes them.
    /// </summary>
    public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        var sqlString = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC +
                        " " + sqlWhere;

        using (var cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sqlString;

            if (dbParams != null && dbParams.Count > 0)
                foreach (var dbp in dbParams)
                {
                    DbParameter param = cmd.CreateParameter();
                    param.ParameterName = dbp.Name;
                    param.DbType = dbp.ParamType;
                    param.Value = dbp.Value;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    cmd.Parameters.Add(param);
                }

            // Convert.ToInt32 turns whatever numeric type the provider returns for count(*), such
            // as a 64-bit integer, into an int.
            var result = Convert.ToInt32(cmd.ExecuteScalar());

            return result;
        }
    }

    /// <summary>
    /// Physically removes the row with objMacro2.Id instead of setting its Deleted flag, and
    /// returns the affected row count.
    /// </summary>
    public static int Delete(Macro2 objMacro2)
    {
        var sqlString = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        using (var cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sqlString;

            DbParameter parId = cmd.CreateParameter();
            parId.DbType = DbType.Int32;
            parId.ParameterName = "par_Id";
            parId.Value = objMacro2.Id;
            cmd.Parameters.Add(parId);

            return cmd.ExecuteNonQuery();
        }
    }


    /// <summary>
    /// Removes every row matching the prepared WHERE text and returns how many were deleted;
    /// dbParams may be omitted when the clause has no placeholders.
    /// </summary>
    public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        var sqlString = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC +
                        " " + sqlWhere;

        using (var cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sqlString;

            if (dbParams != null && dbParams.Count > 0)
                foreach (var dbp in dbParams)
                {
                    DbParameter param = cmd.CreateParameter();
                    param.ParameterName = dbp.Name;
                    param.DbType = dbp.ParamType;
                    param.Value = dbp.Value;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    cmd.Parameters.Add(param);
                }

            var result = Convert.ToInt32(cmd.ExecuteNonQuery());

            return result;
        }
    }

    /// <summary>
    /// Builds a Macro2 from the reader's current row by column position; any NULL column leaves
    /// that property at the value a new Macro2 has.
    /// </summary>
    public static Macro2 MapFromReader(DbDataReader dbReader)
    {
        var tempObj = new Macro2();
        if (!dbReader.IsDBNull(0))
            tempObj.Id = dbReader.GetInt32(0);
        // Read through GetValue and Convert.ToBoolean, so the flag converts whether the provider
        // returns it as a boolean or as a number (nonzero becomes true).
        if (!dbReader.IsDBNull(1))
            tempObj.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
        if (!dbReader.IsDBNull(2))
            tempObj.MacroId = dbReader.GetInt32(2);
        if (!dbReader.IsDBNull(3))
            tempObj.Name = dbReader.GetString(3);
        if (!dbReader.IsDBNull(4))
            tempObj.Description = dbReader.GetString(4);
        if (!dbReader.IsDBNull(5))
            tempObj.ControllerId = dbReader.GetInt32(5);
        if (!dbReader.IsDBNull(6))
            tempObj.SmartHomeDeviceId = dbReader.GetInt32(6);
        // The stored integer is cast straight to MacroClassTypes; a number not defined in the enum
        // still yields an enum value holding that number.
        if (!dbReader.IsDBNull(7))
            tempObj.MacroClassType = (MacroClassTypes)dbReader.GetInt32(7);
        if (!dbReader.IsDBNull(8))
            tempObj.Sequence = dbReader.GetInt32(8);
        if (!dbReader.IsDBNull(9))
            tempObj.IndexFlags = dbReader.GetInt32(9);
        if (!dbReader.IsDBNull(10))
            tempObj.Time = dbReader.GetInt32(10);
        if (!dbReader.IsDBNull(11))
            tempObj.Fi = dbReader.GetInt32(11);
        if (!dbReader.IsDBNull(12))
            tempObj.Ev = dbReader.GetInt32(12);
        if (!dbReader.IsDBNull(13))
            tempObj.Fo = dbReader.GetInt32(13);
        if (!dbReader.IsDBNull(14))
            tempObj.P0 = dbReader.GetInt32(14);
        if (!dbReader.IsDBNull(15))
            tempObj.P1 = dbReader.GetInt32(15);
        if (!dbReader.IsDBNull(16))
            tempObj.Alarm = dbReader.GetInt32(16);
        if (!dbReader.IsDBNull(17))
            tempObj.TimeB = dbReader.GetInt32(17);
        if (!dbReader.IsDBNull(18))
            tempObj.FiB = dbReader.GetInt32(18);
        if (!dbReader.IsDBNull(19))
            tempObj.EvB = dbReader.GetInt32(19);
        if (!dbReader.IsDBNull(20))
            tempObj.FoB = dbReader.GetInt32(20);
        if (!dbReader.IsDBNull(21))
            tempObj.ControllerIdB = dbReader.GetInt32(21);
        if (!dbReader.IsDBNull(22))
            tempObj.MacroClassTypeB = (MacroClassTypes)dbReader.GetInt32(22);
        if (!dbReader.IsDBNull(23))
            tempObj.IndexFlagsB = dbReader.GetInt32(23);

        return tempObj;
    }

    /// <summary>
    /// Adds the 23 non-key values as parameters p1_Deleted through p23_IndexFlagsB in a fixed
    /// order; Insert and Update both rely on these names, and the key is never added here.
    /// </summary>
    public static void AddParameters(FentevoCommand command, Macro2 objMacro2)
    {
        DbParameter parDeleted = command.CreateParameter();
        parDeleted.ParameterName = "p1_Deleted";
        // Uses DBManager.DbBoolType for the flag, while the Deleted filter in SelectAll types its
        // parameter as DbType.Boolean.
        parDeleted.DbType = DBManager.DbBoolType;
        parDeleted.Value = objMacro2.Deleted;
        DBManager.dbHelper.PrepareParameter(ref parDeleted);
        command.Parameters.Add(parDeleted);

        DbParameter parMacroId = command.CreateParameter();
        parMacroId.ParameterName = "p2_MacroId";
        parMacroId.DbType = DbType.Int32;
        parMacroId.Value = objMacro2.MacroId;
        DBManager.dbHelper.PrepareParameter(ref parMacroId);
        command.Parameters.Add(parMacroId);

        DbParameter parName = command.CreateParameter();
        parName.ParameterName = "p3_Name";
        parName.DbType = DbType.String;
        // A null Name is sent as DBNull.Value so the column is written as SQL NULL; Description
        // below does the same.
        if (objMacro2.Name != null)
            parName.Value = objMacro2.Name;
        else
            parName.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref parName);
        command.Parameters.Add(parName);

        DbParameter parDescription = command.CreateParameter();
        parDescription.ParameterName = "p4_Description";
        parDescription.DbType = DbType.String;
        if (objMacro2.Description != null)
            parDescription.Value = objMacro2.Description;
        else
            parDescription.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref parDescription);
        command.Parameters.Add(parDescription);

        DbParameter parControllerId = command.CreateParameter();
        parControllerId.ParameterName = "p5_ControllerId";
        parControllerId.DbType = DbType.Int32;
        parControllerId.Value = objMacro2.ControllerId;
        DBManager.dbHelper.PrepareParameter(ref parControllerId);
        command.Parameters.Add(parControllerId);

        DbParameter parSmartHomeDeviceId = command.CreateParameter();
        parSmartHomeDeviceId.ParameterName = "p6_SmartHomeDeviceId";
        parSmartHomeDeviceId.DbType = DbType.Int32;
        parSmartHomeDeviceId.Value = objMacro2.SmartHomeDeviceId;
        DBManager.dbHelper.PrepareParameter(ref parSmartHomeDeviceId);
        command.Parameters.Add(parSmartHomeDeviceId);

        DbParameter parMacroClassType = command.CreateParameter();
        parMacroClassType.ParameterName = "p7_MacroClassType";
        parMacroClassType.DbType = DbType.Int32;
        // The enum value itself is assigned while the parameter type is Int32, so the stored value
        // is its underlying integer, which MapFromReader casts back.
        parMacroClassType.Value = objMacro2.MacroClassType;
        DBManager.dbHelper.PrepareParameter(ref parMacroClassType);
        command.Parameters.Add(parMacroClassType);

        DbParameter parSequence = command.CreateParameter();
        parSequence.ParameterName = "p8_Sequence";
        parSequence.DbType = DbType.Int32;
        parSequence.Value = objMacro2.Sequence;
        DBManager.dbHelper.PrepareParameter(ref parSequence);
        command.Parameters.Add(parSequence);

        DbParameter parIndexFlags = command.CreateParameter();
        parIndexFlags.ParameterName = "p9_IndexFlags";
        parIndexFlags.DbType = DbType.Int32;
        parIndexFlags.Value = objMacro2.IndexFlags;
        DBManager.dbHelper.PrepareParameter(ref parIndexFlags);
        command.Parameters.Add(parIndexFlags);

        DbParameter parTime = command.CreateParameter();
        parTime.ParameterName = "p10_Time";
        parTime.DbType = DbType.Int32;
        parTime.Value = objMacro2.Time;
        DBManager.dbHelper.PrepareParameter(ref parTime);
        command.Parameters.Add(parTime);

        DbParameter parFi = command.CreateParameter();
        parFi.ParameterName = "p11_Fi";
        parFi.DbType = DbType.Int32;
        parFi.Value = objMacro2.Fi;
        DBManager.dbHelper.PrepareParameter(ref parFi);
        command.Parameters.Add(parFi);

        DbParameter parEv = command.CreateParameter();
        parEv.ParameterName = "p12_Ev";
        parEv.DbType = DbType.Int32;
        parEv.Value = objMacro2.Ev;
        DBManager.dbHelper.PrepareParameter(ref parEv);
        command.Parameters.Add(parEv);

        DbParameter parFo = command.CreateParameter();
        parFo.ParameterName = "p13_Fo";
        parFo.DbType = DbType.Int32;
        parFo.Value = objMacro2.Fo;
        DBManager.dbHelper.PrepareParameter(ref parFo);
        command.Parameters.Add(parFo);

        DbParameter parP0 = command.CreateParameter();
        parP0.ParameterName = "p14_P0";
        parP0.DbType = DbType.Int32;
        parP0.Value = objMacro2.P0;
        DBManager.dbHelper.PrepareParameter(ref parP0);
        command.Parameters.Add(parP0);

        DbParameter parP1 = command.CreateParameter();
        parP1.ParameterName = "p15_P1";
        parP1.DbType = DbType.Int32;
        parP1.Value = objMacro2.P1;
        DBManager.dbHelper.PrepareParameter(ref parP1);
        command.Parameters.Add(parP1);

        DbParameter parAlarm = command.CreateParameter();
        parAlarm.ParameterName = "p16_Alarm";
        parAlarm.DbType = DbType.Int32;
        parAlarm.Value = objMacro2.Alarm;
        DBManager.dbHelper.PrepareParameter(ref parAlarm);
        command.Parameters.Add(parAlarm);

        DbParameter parTimeB = command.CreateParameter();
        parTimeB.ParameterName = "p17_TimeB";
        parTimeB.DbType = DbType.Int32;
        parTimeB.Value = objMacro2.TimeB;
        DBManager.dbHelper.PrepareParameter(ref parTimeB);
        command.Parameters.Add(parTimeB);

        DbParameter parFiB = command.CreateParameter();
        parFiB.ParameterName = "p18_FiB";
        parFiB.DbType = DbType.Int32;
        parFiB.Value = objMacro2.FiB;
        DBManager.dbHelper.PrepareParameter(ref parFiB);
        command.Parameters.Add(parFiB);

        DbParameter parEvB = command.CreateParameter();
        parEvB.ParameterName = "p19_EvB";
        parEvB.DbType = DbType.Int32;
        parEvB.Value = objMacro2.EvB;
        DBManager.dbHelper.PrepareParameter(ref parEvB);
        command.Parameters.Add(parEvB);

        DbParameter parFoB = command.CreateParameter();
        parFoB.ParameterName = "p20_FoB";
        parFoB.DbType = DbType.Int32;
        parFoB.Value = objMacro2.FoB;
        DBManager.dbHelper.PrepareParameter(ref parFoB);
        command.Parameters.Add(parFoB);

        DbParameter parControllerIdB = command.CreateParameter();
        parControllerIdB.ParameterName = "p21_ControllerIdB";
        parControllerIdB.DbType = DbType.Int32;
        parControllerIdB.Value = objMacro2.ControllerIdB;
        DBManager.dbHelper.PrepareParameter(ref parControllerIdB);
        command.Parameters.Add(parControllerIdB);

        // Like MacroClassType, the enum is stored as its underlying integer and restored by a cast
        // in MapFromReader.
        DbParameter parMacroClassTypeB = command.CreateParameter();
        parMacroClassTypeB.ParameterName = "p22_MacroClassTypeB";
        parMacroClassTypeB.DbType = DbType.Int32;
        parMacroClassTypeB.Value = objMacro2.MacroClassTypeB;
        DBManager.dbHelper.PrepareParameter(ref parMacroClassTypeB);
        command.Parameters.Add(parMacroClassTypeB);

        DbParameter parIndexFlagsB = command.CreateParameter();
        parIndexFlagsB.ParameterName = "p23_IndexFlagsB";
        parIndexFlagsB.DbType = DbType.Int32;
        parIndexFlagsB.Value = objMacro2.IndexFlagsB;
        DBManager.dbHelper.PrepareParameter(ref parIndexFlagsB);
        command.Parameters.Add(parIndexFlagsB);
    }
}
