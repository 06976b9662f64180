/*
 * Reads and writes Vehicle rows through ADO.NET commands built from SQL fragments held in static
 * fields. SetSQLs must run before any other method, because every statement is assembled by
 * concatenating those fragments with the quoted table name. The query methods share one path:
 * build the SQL, copy the caller's DbMapParameter list into DbParameters, run the command and turn
 * each row into a Vehicle through MapFromReader. Insert and Update bind the object's fields
 * through AddParameters. All state is static, so one configuration serves every caller.
 */
using System;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;
using System.Collections.Generic;
using Fentevo.FentevoLibEX;

namespace Fentevo.DomainMaps;

public class VehicleMap
{

    /// <summary>
    /// Replaces all five fragments at once. The fragments are concatenated into SQL without added
    /// spacing, so each must carry its own leading space or keyword and refer to the parameter
    /// names par_Id and p1_Deleted through p6_ServiceDate that the methods below bind.
    /// </summary>
    public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
    {
        InsertProperties = insert;
        SelectProperties = select;
        UpdateProperties = update;
        PrimaryKeyWhereClause = primaryKeyWhereClause;
        TableName = tableName;
    }

    public static string SelectPropertiesWithAlias(string alias)
    {
        // Prefixes the first column and every column after a ", " separator. For example, "Id,
        // Name, Deleted" with alias "v" gives "v.Id, v.Name, v.Deleted". Columns separated any
        // other way receive no prefix.
        string SelectPropertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return SelectPropertiesWithAlias;
    }

    public static int Insert(Vehicle objVehicle)
    {
        // InsertProperties is appended right after the closing quote of the table name, so it must
        // hold the column list and the VALUES part.
        string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
        using (var command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;
            AddParameters(command, objVehicle);

            // ExecuteInsert returns the new key, and that key is written back onto the passed
            // object as well as returned.
            objVehicle.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Vehicle));
            return (objVehicle.Id);
        }
    }

    public static int Update(Vehicle objVehicle)
    {
        // PrimaryKeyWhereClause is appended directly and is expected to test the key against
        // par_Id, which is bound next.
        string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
        using (var command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;
            DbParameter parId = command.CreateParameter();
            parId.DbType = DbType.Int32;
            parId.ParameterName = "par_Id";
            parId.Value = objVehicle.Id;
            command.Parameters.Add(parId);
            // par_Id is added before the six field parameters, so the command carries seven
            // parameters in total.
            AddParameters(command, objVehicle);
            // Returns the affected-row count that the provider reports.
            return command.ExecuteNonQuery();
        }
    }

    public static Vehicle Select(int id)
    {
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        using (var command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;
            DbParameter parId = command.CreateParameter();
            parId.DbType = DbType.Int32;
            parId.ParameterName = "par_Id";
            parId.Value = id;
            command.Parameters.Add(parId);
            var updatedVehicle = new Vehicle();
            // SingleRow asks the provider for at most one row, because the key lookup should match
            // no more than one.
            using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
            {
                // If no row matches, the method returns null instead of an empty Vehicle. The
                // Vehicle created above is discarded in either case.
                if (dbReader.HasRows && dbReader.Read()) updatedVehicle = MapFromReader(dbReader);
                else return null;
            }
            return updatedVehicle;
        }
    }

    public static List<Vehicle> SelectAll(bool includeDeleted)
    {
        // Passing three explicit arguments makes overload resolution choose the three-parameter
        // version and not this one.
        return SelectAll(includeDeleted, null, null);
    }

    public static List<Vehicle> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
    {
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
        // The cache clause is appended as given. It must therefore start with its own "where" or
        // other keyword, and its placeholders must match the names in dbParams.
        if (cacheWhereClause != null) sql += " " + cacheWhereClause;
        using (var command = DBManager.dbHelper.CreateCommand())
        {
            // When includeDeleted is false, only rows whose Deleted column is false are returned.
            // If cacheWhereClause is non-null but blank, the SQL gets a stray space and still
            // starts the filter with " where".
            if (!includeDeleted)
            {
                // Adds its own "where", or "and" after a given cacheWhereClause.
                sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                DbParameter parDeleted = command.CreateParameter();
                parDeleted.ParameterName = "deleted";
                parDeleted.DbType = DbType.Boolean;
                parDeleted.Value = false;
                // PrepareParameter takes the parameter by ref, so the helper may adjust or replace
                // it before it is added.
                DBManager.dbHelper.PrepareParameter(ref parDeleted);
                command.Parameters.Add(parDeleted);
            }
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter dbParam in dbParams)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = dbParam.Name;
                    parameter.DbType = dbParam.ParamType;
                    parameter.Value = dbParam.Value;
                    DBManager.dbHelper.PrepareParameter(ref parameter);
                    command.Parameters.Add(parameter);
                }
            }
            // CommandText is set only after the optional Deleted filter has been appended.
            command.CommandText = sql;
            List<Vehicle> prodOrdList = new List<Vehicle>();
            using (DbDataReader dbReader = command.ExecuteReader())
            {
                // When the query matches nothing, the result is an empty list, never null.
                while (dbReader.HasRows && dbReader.Read())
                    prodOrdList.Add(MapFromReader(dbReader));
            }
            return prodOrdList;
        }
    }

    public static List<Vehicle> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        // Limit 0 and offset 0 are handed to AddOffsetLimitClauses, which decides how those values
        // affect the SQL.
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    public static List<Vehicle> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
    {
        // The helper normalizes the caller's where text before it is appended after the table
        // name.
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
        // Paging is added after the where clause, so the clauses follow the order the helper
        // expects at the end of a statement.
        sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
        using (var command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter dbParam in dbParams)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = dbParam.Name;
                    parameter.DbType = dbParam.ParamType;
                    parameter.Value = dbParam.Value;
                    DBManager.dbHelper.PrepareParameter(ref parameter);
                    command.Parameters.Add(parameter);
                }
            }
            List<Vehicle> prodOrdList = new List<Vehicle>();
            using (DbDataReader dbReader = command.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                    prodOrdList.Add(MapFromReader(dbReader));
            }
            return prodOrdList;
        }
    }

    public static List<Vehicle> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
    {
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    public static List<Vehicle> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
    {
        // The caller supplies the whole statement. Its select list must still follow
        // MapFromReader's column order, because every row is mapped by position.
        string fullSql = sql; // NOTE: hackish wrapper approach, don't prepend anything
        // PrepareWhereClause runs on the entire statement here, not just on a where fragment.
        fullSql = DBManager.dbHelper.PrepareWhereClause(fullSql);
        fullSql = DBManager.dbHelper.AddOffsetLimitClauses(fullSql, limit, offset);
        using (var command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = fullSql;
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter dbParam in dbParams)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = dbParam.Name;
                    parameter.DbType = dbParam.ParamType;
                    parameter.Value = dbParam.Value;
                    DBManager.dbHelper.PrepareParameter(ref parameter);
                    command.Parameters.Add(parameter);
                }
            }
            List<Vehicle> prodOrdList = new List<Vehicle>();
            using (DbDataReader dbReader = command.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                    prodOrdList.Add(MapFromReader(dbReader));
            }
            return prodOrdList;
        }
    }

    public static Vehicle SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        // Requests a page of one row starting at offset 0. The method returns that row, or null
        // when nothing matches.
        List<Vehicle> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
        if (list != null && list.Count > 0) return list[0];
        else return null;
    }

    public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        // Uses the same where handling as SlicedSelectAllWhere but without paging, so the count
        // covers every matching row.
        string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
        using (var command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter dbParam in dbParams)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = dbParam.Name;
                    parameter.DbType = dbParam.ParamType;
                    parameter.Value = dbParam.Value;
                    DBManager.dbHelper.PrepareParameter(ref parameter);
                    command.Parameters.Add(parameter);
                }
            }
            // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*) and
            // yields 0 for a null scalar.
            int result = Convert.ToInt32(command.ExecuteScalar());
            return result;
        }
    }

    public static int Delete(Vehicle objVehicle)
    {
        // Removes the row by key, whereas SelectAll only filters on the Deleted flag. The return
        // value is the affected-row count.
        string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        using (var command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;
            DbParameter parId = command.CreateParameter();
            parId.DbType = DbType.Int32;
            parId.ParameterName = "par_Id";
            parId.Value = objVehicle.Id;
            command.Parameters.Add(parId);
            return command.ExecuteNonQuery();
        }
    }

    public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        // Every row matching the prepared where text is deleted, and the return value is the
        // number of rows the provider reports.
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
        using (var command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter dbParam in dbParams)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = dbParam.Name;
                    parameter.DbType = dbParam.ParamType;
                    parameter.Value = dbParam.Value;
                    DBManager.dbHelper.PrepareParameter(ref parameter);
                    command.Parameters.Add(parameter);
                }
            }
            int result = Convert.ToInt32(command.ExecuteNonQuery());
            return result;
        }
    }

    /// <summary>
    /// Reads columns by position: 0 Id, 1 Deleted, 2 Name, 3 RegistrationPlate, 4 LastMileage, 5
    /// RegistrationDate, 6 ServiceDate. SelectProperties, and any custom SQL, must list its columns
    /// in exactly this order. A NULL column leaves the property at the default of a new Vehicle.
    /// </summary>
    public static Vehicle MapFromReader(DbDataReader dbReader)
    {
        Vehicle objVehicle = new Vehicle();

        if (!dbReader.IsDBNull(0)) objVehicle.Id = dbReader.GetInt32(0);
        // Deleted goes through Convert.ToBoolean on the raw value, so both a native boolean and a
        // numeric column can be read.
        if (!dbReader.IsDBNull(1)) objVehicle.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
        if (!dbReader.IsDBNull(2)) objVehicle.Name = dbReader.GetString(2);
        if (!dbReader.IsDBNull(3)) objVehicle.RegistrationPlate = dbReader.GetString(3);
        if (!dbReader.IsDBNull(4)) objVehicle.LastMileage = dbReader.GetInt32(4);
        if (!dbReader.IsDBNull(5)) objVehicle.RegistrationDate = dbReader.GetDateTime(5);
        if (!dbReader.IsDBNull(6)) objVehicle.ServiceDate = dbReader.GetDateTime(6);

        return objVehicle;
    }

    /// <summary>
    /// Adds six parameters, p1 to p6, in column order. Reference and nullable values that are empty
    /// become DBNull, while Deleted and LastMileage are always bound with their current values.
    /// </summary>
    public static void AddParameters(FentevoCommand command, Vehicle objVehicle)
    {
        DbParameter parDeleted = command.CreateParameter();
        parDeleted.ParameterName = "p1_Deleted";
        // The boolean and date types come from DBManager, not from fixed DbType values, so they
        // follow the configured database.
        parDeleted.DbType = DBManager.DbBoolType;
        parDeleted.Value = objVehicle.Deleted;
        DBManager.dbHelper.PrepareParameter(ref parDeleted);
        command.Parameters.Add(parDeleted);
        DbParameter parName = command.CreateParameter();
        parName.ParameterName = "p2_Name";
        parName.DbType = DbType.String;
        if (objVehicle.Name != null) parName.Value = objVehicle.Name;
        else parName.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref parName);
        command.Parameters.Add(parName);
        DbParameter parRegistrationPlate = command.CreateParameter();
        parRegistrationPlate.ParameterName = "p3_RegistrationPlate";
        parRegistrationPlate.DbType = DbType.String;
        if (objVehicle.RegistrationPlate != null) parRegistrationPlate.Value = objVehicle.RegistrationPlate;
        else parRegistrationPlate.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref parRegistrationPlate);
        command.Parameters.Add(parRegistrationPlate);
        DbParameter parLastMileage = command.CreateParameter();
        parLastMileage.ParameterName = "p4_LastMileage";
        parLastMileage.DbType = DbType.Int32;
        parLastMileage.Value = objVehicle.LastMileage;
        DBManager.dbHelper.PrepareParameter(ref parLastMileage);
        command.Parameters.Add(parLastMileage);
        DbParameter parRegistrationDate = command.CreateParameter();
        parRegistrationDate.ParameterName = "p5_RegistrationDate";
        parRegistrationDate.DbType = DBManager.DbDateType;
        // A nullable date without a value is stored as NULL, not as a default date.
        if (objVehicle.RegistrationDate.HasValue) parRegistrationDate.Value = objVehicle.RegistrationDate;
        else parRegistrationDate.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref parRegistrationDate);
        command.Parameters.Add(parRegistrationDate);

        DbParameter parServiceDate = command.CreateParameter();
        parServiceDate.ParameterName = "p6_ServiceDate";
        parServiceDate.DbType = DBManager.DbDateType;
        if (objVehicle.ServiceDate.HasValue) parServiceDate.Value = objVehicle.ServiceDate;
        else parServiceDate.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref parServiceDate);
        command.Parameters.Add(parServiceDate);

    }


    /// <summary>
    /// These fields start as empty strings and stay that way until SetSQLs runs. They are static,
    /// so the latest configuration is shared by all callers.
    /// </summary>
    protected static string InsertProperties = string.Empty;
    /// <summary>
    /// SelectProperties is readable from outside, for example to build aliased column lists, but
    /// only SetSQLs can change it.
    /// </summary>
    public static string SelectProperties { get; private set; } = string.Empty;
    protected static string UpdateProperties = string.Empty;
    protected static string PrimaryKeyWhereClause = string.Empty;
    protected static string TableName = string.Empty;
}
