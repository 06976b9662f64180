#pragma warning disable 1591

namespace Fentevo.DomainMaps;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Domain.Shared;
using DomainMapper;
using Fentevo.DAL;

/// <summary>
/// DTO SmartControlTimetable mapper
/// </summary>
public class SmartControlTimetableMap
{
    protected static string InsertProperties = string.Empty;

    public static string SelectProperties { get; private set; } = string.Empty;

    protected static string UpdateProperties = string.Empty;

    protected static string PrimaryKeyWhereClause = string.Empty;

    protected static string TableName = string.Empty;

    /// <summary>
    /// Sets the shared SQL fragments for every method of this class. Call it before any other
    /// member; until then all five are empty and the built SQL has no table name or column list.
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
    /// Prefixes each column with the alias by rewriting every ", " separator. For example, alias
    /// "t" and "Id, Deleted" give "t.Id, t.Deleted". Any column separated by a bare comma keeps no
    /// alias.
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias)
    {
        // Example, it's always {alias}.{varname}
        string messed = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return messed;
    }

    /// <summary>
    /// Insert method for DTO SmartControlTimetable
    /// </summary>
    public static int Insert(Domain.Shared.SmartControlTimetable objSmartControlTimetable)
    {
        // sql command text
        string cmd = $"INSERT INTO {DBManager.IQC.ToString()}{TableName}{DBManager.IQC.ToString()}{InsertProperties}";

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = cmd;
            // Only the three data columns are bound here. The Id comes back from ExecuteInsert and
            // is written onto the passed object as well as returned.
            AddParameters(command, objSmartControlTimetable);
            objSmartControlTimetable.Id =
                DBManager.dbHelper.ExecuteInsert(command,
                    typeof(Domain.Shared.SmartControlTimetable)
                );
        }

        return objSmartControlTimetable.Id;
    }

    /// <summary>
    /// Update method for DTO SmartControlTimetable
    /// </summary>
    public static int Update(Domain.Shared.SmartControlTimetable objSmartControlTimetable)
    {
        // sql command text
        string cmd = $"UPDATE {DBManager.IQC.ToString()}{TableName}{DBManager.IQC.ToString()} SET {UpdateProperties}{PrimaryKeyWhereClause}";

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = cmd;
            // write parameters in order
            DbParameter param = command.CreateParameter();
            param.DbType = DbType.Int32;
            param.ParameterName = "par_Id";
            param.Value = objSmartControlTimetable.Id;
            command.Parameters.Add(param);

            AddParameters(command, objSmartControlTimetable);
            // Returns the number of rows changed. Zero means no row had this Id.
            int affected = command.ExecuteNonQuery();

            return affected;
        }
    }

    /// <summary>
    /// Select method for DTO SmartControlTimetable. Returns if null if id is not found
    /// </summary>
    public static Domain.Shared.SmartControlTimetable Select(int id)
    {
        // sql command text
        string cmd = $"SELECT {SelectProperties} FROM {DBManager.IQC.ToString()}{TableName}{DBManager.IQC.ToString()}{PrimaryKeyWhereClause}";

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = cmd;

            DbParameter param = command.CreateParameter();
            param.DbType = DbType.Int32;
            param.ParameterName = "par_Id";
            param.Value = id;
            command.Parameters.Add(param);

            Domain.Shared.SmartControlTimetable objSmartControlTimetable = new ();

            // SingleRow reads at most one row. When the Id is not found, the method returns null
            // rather than the empty object made above.
            using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
            {
                if (dbReader.HasRows && dbReader.Read())
                    objSmartControlTimetable = MapFromReader(dbReader);

                else return null;
            }

            return objSmartControlTimetable;
        }
    }

    /// <summary>
    /// Select all method for DTO SmartControlTimetable
    /// <see langword="param name="includeDeleted""/>  If false, returns only non deleted</see> 
    /// </summary>
    public static List<Domain.Shared.SmartControlTimetable> SelectAll(bool includeDeleted)
    {
        return SelectAll(includeDeleted, null);
    }

    /// <summary>
    /// Select all method for DTO SmartControlTimetable with cache where clause.
    /// <see langword="param name="includeDeleted""/>  If false, returns only non deleted</see> 
    /// <seealso langword="param name="cacheWhereClause""/> WHERE clause that was used on the cache during cache loader. important for expiration.
    /// <seealso langword="param name="dbParams""/> parameters for WHERE clause. important for expiration.
    /// </summary>
    public static List<Domain.Shared.SmartControlTimetable> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
    {
        // sql command text
        string cmd = $"SELECT {SelectProperties} FROM {DBManager.IQC.ToString()}{TableName}{DBManager.IQC.ToString()}";
        // The cache clause is appended as given, before the Deleted filter below, so callers pass
        // it with the same text used when the cache was loaded.
        if (cacheWhereClause is not null) 
            cmd = $"{cmd} {cacheWhereClause}";

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) 
        {

            // The "deleted" parameter is added before any caller parameters. This matters for
            // providers that bind by position.
            if (includeDeleted == false)
            {
                string joiner = string.IsNullOrWhiteSpace(cacheWhereClause) ? "where" : "and";
                cmd = $"{cmd} {joiner} Deleted={DBManager.DbParamChar}deleted";
                DbParameter p = command.CreateParameter();
                p.ParameterName = "deleted";
                p.DbType = DbType.Boolean;
                p.Value = false;
                DBManager.dbHelper.PrepareParameter(ref p);
                command.Parameters.Add(p);
            }

            if (dbParams is not null && dbParams.Count > 0)
            {
                foreach(DbMapParameter dbp in dbParams)
                {
                    DbParameter p = command.CreateParameter();
                    p.ParameterName = dbp.Name;
                    p.DbType = dbp.ParamType;
                    p.Value = dbp.Value;
                    DBManager.dbHelper.PrepareParameter(ref p);
                    command.Parameters.Add(p);
                }
            }

            command.CommandText = cmd;
            List<Domain.Shared.SmartControlTimetable> listObjSmartControlTimetable = new ();

            // A reader with no rows ends the loop at once, giving an empty list rather than null.
            using (DbDataReader dbReader = command.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                    listObjSmartControlTimetable.Add(MapFromReader(dbReader));
            }

            return listObjSmartControlTimetable;
        }
    }

    /// <summary>
    /// SelectAllWhere method for DTO SmartControlTimetable
    /// Example:
    /// string where = "Name=?"; or "Name=@Name";
    /// List<DbMapParameter> dbParams = new();
    /// dbParams.Add(new DbMapParameter { Name = "Name", Value = txtBoxName.Text, ParamType = DbType.String });
    /// List<SmartControlTimetable> smartcontroltimetableList = SmartControlTimetableMap.SelectAllWhere(where, dbParams);
    /// </summary>
    public static List<Domain.Shared.SmartControlTimetable> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        // Passes limit 0 and offset 0. How these are turned into SQL is left to
        // AddOffsetLimitClauses.
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    /// <summary>
    /// SlicedSelectAllWhere method for DTO SmartControlTimetable
    /// Example:
    /// string where = "Name=?"; or "Name=@Name";
    /// List<DbMapParameter> dbParams = new();
    /// dbParams.Add(new DbMapParameter { Name = "Name", Value = txtBoxName.Text, ParamType = DbType.String });
    /// List<SmartControlTimetable> smartcontroltimetableList = SmartControlTimetableMap.SlicedSelectAllWhere(where, dbParams, 10, 0);
    /// </summary>
    public static List<Domain.Shared.SmartControlTimetable> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
    {
        // this is needed to correct FirebirdSql difference at least
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        string cmd = $"SELECT {SelectProperties} FROM {DBManager.IQC.ToString()}{TableName}{DBManager.IQC.ToString()} {sqlWhere}";
        // The paging clause is added after the WHERE text, so sqlWhere must not carry its own
        // ordering tail that the paging would break.
        cmd = DBManager.dbHelper.AddOffsetLimitClauses(cmd, limit, offset);
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = cmd;

            // A null or empty list adds no parameters. Any placeholders left in sqlWhere are then
            // sent unbound.
            if (dbParams is not null && dbParams.Count > 0)
            {
                foreach(DbMapParameter dbp in dbParams)
                {
                    DbParameter p = command.CreateParameter();
                    p.ParameterName = dbp.Name;
                    p.DbType = dbp.ParamType;
                    p.Value = dbp.Value;
                    DBManager.dbHelper.PrepareParameter(ref p);
                    command.Parameters.Add(p);
                }
            }

            List<Domain.Shared.SmartControlTimetable> listObjSmartControlTimetable = new ();

            using (DbDataReader dbReader = command.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                    listObjSmartControlTimetable.Add(MapFromReader(dbReader));
            }

            return listObjSmartControlTimetable;
        }
    }
        
    /// <summary>
    /// SelectAllCustom method for DTO SmartControlTimetable
    /// Example: see shared projects example for custom sql syntax, or implement your own select, if not supported.
    /// string sql = "SELECT (Id,Code,[type or what ever])) FROM myobject WHERE data > ?";  or "SELECT ...WHERE data > @datafrom";
    /// Beware that this may not work on all cases. Your Select all must be able to map to the fully initialized object.
    /// </summary>
    public static List<Domain.Shared.SmartControlTimetable> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
    {
        // Same zero limit and offset as SelectAllWhere.
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    /// <summary>
    /// SlicedSelectAllCustom method for DTO SmartControlTimetable
    /// Example: see shared projects example for custom sql syntax, or implement your own select, if not supported.
    /// string sql = "SELECT (Id,Code,[type or what ever])) FROM myobject WHERE data > ?";  or "SELECT ...WHERE data > @datafrom";
    /// Beware that this may not work on all cases. Your Select all must be able to map to the fully initialized object.
    /// </summary>
    public static List<Domain.Shared.SmartControlTimetable> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
    {
        // The whole statement is supplied by the caller. Its column list must still follow the
        // order MapFromReader reads.
        string cmd = sql;
        cmd = DBManager.dbHelper.PrepareWhereClause(cmd);
        cmd = DBManager.dbHelper.AddOffsetLimitClauses(cmd, limit, offset);
        
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = cmd;

            if (dbParams is not null && dbParams.Count > 0)
            {
                foreach(DbMapParameter dbp in dbParams)
                {
                    DbParameter p = command.CreateParameter();
                    p.ParameterName = dbp.Name;
                    p.DbType = dbp.ParamType;
                    p.Value = dbp.Value;
                    DBManager.dbHelper.PrepareParameter(ref p);
                    command.Parameters.Add(p);
                }
            }
            
            List<Domain.Shared.SmartControlTimetable> listObjSmartControlTimetable = new ();

            using (DbDataReader dbReader = command.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                    listObjSmartControlTimetable.Add(MapFromReader(dbReader));
            }

            return listObjSmartControlTimetable;
        }
    }

    /// <summary>
    /// SelectOneWhere method for mapped object SmartControlTimetable
    /// This will slice the query with 'limit 1' and if any found return the first found.
    /// </summary>
    public static Domain.Shared.SmartControlTimetable SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        // Asks for at most one row from offset 0. Which row comes first depends on any ordering in
        // sqlWhere. Returns null when nothing matches.
        List<SmartControlTimetable> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
        if (list is not null && list.Count > 0)
            return list[0];

        return null;
    }

    /// <summary>
    /// Count method for the DTO SmartControlTimetable
    /// Example: see shared projects example for sql where syntax
    /// string sqlWhere = "data > ?";  or "...data > @datefrom";
    /// </summary>
    public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
    {
        // this is needed to correct FirebirdSql difference at least
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        string cmd = $"SELECT count(*) FROM {DBManager.IQC.ToString()}{TableName}{DBManager.IQC.ToString()} {sqlWhere}";

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = cmd;

            if (dbParams is not null && dbParams.Count > 0)
            {
                foreach(DbMapParameter dbp in dbParams)
                {
                    DbParameter p = command.CreateParameter();
                    p.ParameterName = dbp.Name;
                    p.DbType = dbp.ParamType;
                    p.Value = dbp.Value;
                    DBManager.dbHelper.PrepareParameter(ref p);
                    command.Parameters.Add(p);
                }
            }

            // ExecuteScalar returns an object whose numeric type varies by provider (for example a
            // 64-bit count). Convert.ToInt32 normalises it, and fails if the count exceeds int
            // range.
            int count = Convert.ToInt32(command.ExecuteScalar());
            return count;
        }
    }

    /// <summary>
    /// Delete method for DTO SmartControlTimetable
    /// </summary>
    public static int Delete(Domain.Shared.SmartControlTimetable objSmartControlTimetable)
    {
        // sql command text
        string cmd = $"DELETE FROM {DBManager.IQC.ToString()}{TableName}{DBManager.IQC.ToString()}{PrimaryKeyWhereClause}";

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = cmd;

            DbParameter param = command.CreateParameter();
            param.DbType = DbType.Int32;
            param.ParameterName = "par_Id";
            param.Value = objSmartControlTimetable.Id;
            command.Parameters.Add(param);

            return command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Delete method for DBSet SmartControlTimetable
    /// Example: see shared projects example for sql where syntax
    /// string sqlWhere = "data > {0}";
    /// </summary>
    public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
        // this is needed to correct FirebirdSql difference at least
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        // sql command text
        string cmd = $"DELETE FROM {DBManager.IQC.ToString()}{TableName}{DBManager.IQC.ToString()} {sqlWhere}";

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = cmd;

            if (dbParams is not null && dbParams.Count > 0)
            {
                foreach(DbMapParameter dbp in dbParams)
                {
                    DbParameter p = command.CreateParameter();
                    p.ParameterName = dbp.Name;
                    p.DbType = dbp.ParamType;
                    p.Value = dbp.Value;
                    DBManager.dbHelper.PrepareParameter(ref p);
                    command.Parameters.Add(p);
                }
            }

            // Returns the number of rows removed.
            return Convert.ToInt32(command.ExecuteNonQuery());
        }
    }

    /// <summary>
    /// MapFromReader method for DTO SmartControlTimetable
    /// </summary>
    public static SmartControlTimetable MapFromReader(DbDataReader dbReader)
    {
        // Columns are read by position: 0 Id, 1 Deleted, 2 SmartDeviceControlId, 3 TimetableId.
        // SelectProperties and any custom SQL must list them in this order. A NULL column leaves
        // the property at its default.
        SmartControlTimetable objSmartControlTimetable = new ();

        if (!dbReader.IsDBNull(0)) objSmartControlTimetable.Id = dbReader.GetInt32(0);

        // Convert.ToBoolean accepts both a real boolean and a numeric column, so stores that keep
        // flags as integers map the same way.
        if (!dbReader.IsDBNull(1)) objSmartControlTimetable.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

        if (!dbReader.IsDBNull(2)) objSmartControlTimetable.SmartDeviceControlId = dbReader.GetInt32(2);

        if (!dbReader.IsDBNull(3)) objSmartControlTimetable.TimetableId = dbReader.GetInt32(3);

        return objSmartControlTimetable;
    }


    /// <summary>
    /// AddParameters method for DTO SmartControlTimetable
    /// </summary>
    public static void AddParameters(FentevoCommand command, Domain.Shared.SmartControlTimetable objSmartControlTimetable)
    {
        DbParameter param = command.CreateParameter();
        param.ParameterName = "p1_Deleted";
        // The boolean type comes from DBManager rather than DbType.Boolean, so the store's own
        // flag type is used on write.
        param.DbType = DBManager.DbBoolType;
        param.Value = objSmartControlTimetable.Deleted;
        DBManager.dbHelper.PrepareParameter(ref param);
        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p2_SmartDeviceControlId";
        param.DbType = DbType.Int32;
        // Ids of zero or below are written as NULL, so an unset link stays NULL in the database. A
        // 0 read back through MapFromReader comes back as 0 again.
        if(objSmartControlTimetable.SmartDeviceControlId > 0)
            param.Value = objSmartControlTimetable.SmartDeviceControlId;
        else
            param.Value = DBNull.Value;
    
        DBManager.dbHelper.PrepareParameter(ref param);
        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p3_TimetableId";
        param.DbType = DbType.Int32;
        if(objSmartControlTimetable.TimetableId > 0)
            param.Value = objSmartControlTimetable.TimetableId;
        else
            param.Value = DBNull.Value;
    
        DBManager.dbHelper.PrepareParameter(ref param);
        command.Parameters.Add(param);
    }


    }

#pragma warning restore 1591
