/*
 * Stores WorkTaskType rows, which carry a Deleted flag and a Name, in a database table and reads
 * them back, using SQL fragments that SetSQLs must place in static fields before any other call.
 * Statements are built by joining those fragments to the table name quoted with DBManager.IQC.
 * Values go in through AddParameters and rows come out through MapFromReader, by column position.
 * SelectAll can leave out rows whose Deleted flag is set by adding its own bound filter. The
 * where-based and custom reads pass through PrepareWhereClause and AddOffsetLimitClauses on
 * DBManager.dbHelper. All state is static and shared process-wide.
 */
using Fentevo.DAL;
using Fentevo.Domain.Crm;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
namespace Fentevo.DomainMaps;
public partial class WorkTaskTypeMap
{
    /// <summary>
    /// Appended right after the quoted table name, so it must hold the column list and values part
    /// and use the names p1_Deleted and p2_Name from AddParameters.
    /// </summary>
    protected static string InsertProperties = string.Empty;
    /// <summary>
    /// Column order must match MapFromReader: 0 for Id, 1 for Deleted, 2 for Name.
    /// </summary>
    public static string SelectProperties { get; private set; } = string.Empty;
    protected static string UpdateProperties = string.Empty;
    /// <summary>
    /// Joined with no separator, so it needs a leading space and must refer to par_Id.
    /// </summary>
    protected static string PrimaryKeyWhereClause = string.Empty;
    protected static string TableName = string.Empty;

    /// <summary>
    /// Overwrites all five fragments for every caller at once; until this runs they are empty and
    /// no statement is complete.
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
    /// Adds the alias before the first column and after each ", " separator. For example, "Id,
    /// Deleted, Name" with alias "w" becomes "w.Id, w.Deleted, w.Name".
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias)
    {
        String result = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return result;
    }

    /// <summary>
    /// The key returned by ExecuteInsert is stored on the passed object as well as returned.
    /// </summary>
    public static int Insert(WorkTaskType objWorkTaskType)
    {
        string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;

            AddParameters(command, objWorkTaskType);

            objWorkTaskType.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkTaskType));
        }
        return objWorkTaskType.Id;
    }

    /// <summary>
    /// Binds par_Id and the p1_/p2_ value parameters, so UpdateProperties must refer to those
    /// names. Returns the number of affected rows.
    /// </summary>
    public static int Update(WorkTaskType objWorkTaskType)
    {
        string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;

            DbParameter dbPar_Id = command.CreateParameter();
            dbPar_Id.DbType = DbType.Int32;
            dbPar_Id.ParameterName = "par_Id";
            dbPar_Id.Value = objWorkTaskType.Id;
            command.Parameters.Add(dbPar_Id);

            AddParameters(command, objWorkTaskType);

            return command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Returns null when no row has this key. Deleted rows are still returned, because no Deleted
    /// filter is applied here.
    /// </summary>
    public static WorkTaskType Select(int id)
    {
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;

            DbParameter dbPar_Id = command.CreateParameter();
            dbPar_Id.DbType = DbType.Int32;
            dbPar_Id.ParameterName = "par_Id";
            dbPar_Id.Value = id;
            command.Parameters.Add(dbPar_Id);

            WorkTaskType objWorkTaskType = new WorkTaskType();
            using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
            {
                if (dbReader.HasRows && dbReader.Read())
                    objWorkTaskType = MapFromReader(dbReader);
                else
                    return null;
            }
            return objWorkTaskType;
        }
    }

    /// <summary>
    /// Passing null for the clause means the only possible condition is the Deleted filter.
    /// </summary>
    public static List<WorkTaskType> SelectAll(bool includeDeleted)
    {
        return SelectAll(includeDeleted, null);
    }

    public static List<WorkTaskType> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
    {
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
        // This test treats an empty string as present, so an empty clause is still appended, after
        // a space.
        if (cacheWhereClause is not null)
            sql = sql + " " + cacheWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            // The Deleted filter is appended after cacheWhereClause, joined to it with "and". The name
            // "deleted" is taken, so dbParams must not reuse it.
            if (!includeDeleted)
            {
                // Because this test uses IsNullOrWhiteSpace, an empty or blank clause gets "
                // where". With no clause, includeDeleted false gives "SELECT … FROM table where
                // Deleted=" + DbParamChar + "deleted". With a clause "where Name=…", the filter is
                // joined to it with " and".
                sql = sql + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                var dbParamDel = command.CreateParameter();
                dbParamDel.ParameterName = "deleted";
                dbParamDel.DbType = DbType.Boolean;
                // The filter is bound as a parameter, not written into the SQL text, so only rows
                // whose Deleted column equals false are returned.
                dbParamDel.Value = false;
                DBManager.dbHelper.PrepareParameter(ref dbParamDel);
                command.Parameters.Add(dbParamDel);
            }
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter par in dbParams)
                {
                    var dbParam = command.CreateParameter();
                    dbParam.ParameterName = par.Name;
                    dbParam.DbType = par.ParamType;
                    dbParam.Value = par.Value;
                    DBManager.dbHelper.PrepareParameter(ref dbParam);
                    command.Parameters.Add(dbParam);
                }
            }
            // CommandText is set only after the Deleted filter may have extended sql, so the
            // command runs the final text.
            command.CommandText = sql;

            List<WorkTaskType> listWorkTaskType = new List<WorkTaskType>();
            using (DbDataReader dbReader = command.ExecuteReader())
            {
                // An empty result gives an empty list; each row becomes a new WorkTaskType.
                while (dbReader.HasRows && dbReader.Read())
                    listWorkTaskType.Add(MapFromReader(dbReader));
            }
            return listWorkTaskType;
        }
    }

    /// <summary>
    /// Passes zero for both limit and offset, so AddOffsetLimitClauses decides what an unsliced
    /// call produces. Unlike SelectAll, no Deleted filter is applied.
    /// </summary>
    public static List<WorkTaskType> SelectAllWhere(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams)
    {
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }
    public static List<WorkTaskType> SlicedSelectAllWhere(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams, int limit, int offset)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

        // Paging is added after the where clause, so sqlWhere must not carry its own.
        sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;

            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (Fentevo.DAL.DbMapParameter par in dbParams)
                {
                    var dbParam = command.CreateParameter();
                    dbParam.ParameterName = par.Name;
                    dbParam.DbType = par.ParamType;
                    dbParam.Value = par.Value;
                    DBManager.dbHelper.PrepareParameter(ref dbParam);
                    command.Parameters.Add(dbParam);
                }
            }

            List<WorkTaskType> listWorkTaskType = new List<WorkTaskType>();
            using (DbDataReader dbReader = command.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                    listWorkTaskType.Add(MapFromReader(dbReader));
            }
            return listWorkTaskType;
        }
    }

    public static List<WorkTaskType> SelectAllCustom(string sql, List<Fentevo.DAL.DbMapParameter> dbParams)
    {
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    /// <summary>
    /// The caller supplies the whole statement. Its column order must follow MapFromReader, since
    /// SelectProperties is not used.
    /// </summary>
    public static List<WorkTaskType> SlicedSelectAllCustom(string sql, List<Fentevo.DAL.DbMapParameter> dbParams, int limit, int offset)
    {

        string sqlmod = sql;

        sqlmod = DBManager.dbHelper.PrepareWhereClause(sqlmod);
        sqlmod = DBManager.dbHelper.AddOffsetLimitClauses(sqlmod, limit, offset);

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sqlmod;

            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter par in dbParams)
                {
                    var dbParam = command.CreateParameter();
                    dbParam.ParameterName = par.Name;
                    dbParam.DbType = par.ParamType;
                    dbParam.Value = par.Value;
                    DBManager.dbHelper.PrepareParameter(ref dbParam);
                    command.Parameters.Add(dbParam);
                }
            }

            List<WorkTaskType> listWorkTaskType = new List<WorkTaskType>();
            using (DbDataReader dbReader = command.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                    listWorkTaskType.Add(MapFromReader(dbReader));
            }
            return listWorkTaskType;
        }
    }

    /// <summary>
    /// Requests one row at offset zero and returns null when no row matches.
    /// </summary>
    public static WorkTaskType SelectOneWhere(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams)
    {
        List<WorkTaskType> lstWorkTaskType = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
        if (lstWorkTaskType != null && lstWorkTaskType.Count > 0)
            return lstWorkTaskType[0];
        else
            return null;
    }

    /// <summary>
    /// Counts every row that matches, including rows marked Deleted, unless sqlWhere excludes them.
    /// </summary>
    public static int Count(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (Fentevo.DAL.DbMapParameter par in dbParams)
                {
                    var dbParam = command.CreateParameter();
                    dbParam.ParameterName = par.Name;
                    dbParam.DbType = par.ParamType;
                    dbParam.Value = par.Value;
                    DBManager.dbHelper.PrepareParameter(ref dbParam);
                    command.Parameters.Add(dbParam);
                }
            }

            Int32 count = Convert.ToInt32(command.ExecuteScalar());
            return count;
        }
    }

    /// <summary>
    /// Removes the row with the object's Id outright; it does not set the Deleted flag.
    /// </summary>
    public static int Delete(WorkTaskType objWorkTaskType)
    {
        string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;

            DbParameter dbpar_Id = command.CreateParameter();
            dbpar_Id.DbType = DbType.Int32;
            dbpar_Id.ParameterName = "par_Id";
            dbpar_Id.Value = objWorkTaskType.Id;
            command.Parameters.Add(dbpar_Id);

            return command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Removes every matching row, whatever its Deleted flag, and returns the affected count.
    /// </summary>
    public static int DeleteAllWhere(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (Fentevo.DAL.DbMapParameter par in dbParams)
                {
                    var dbParam = command.CreateParameter();
                    dbParam.ParameterName = par.Name;
                    dbParam.DbType = par.ParamType;
                    dbParam.Value = par.Value;
                    DBManager.dbHelper.PrepareParameter(ref dbParam);
                    command.Parameters.Add(dbParam);
                }
            }

            int result = Convert.ToInt32(command.ExecuteNonQuery());
            return result;
        }
    }

    public static WorkTaskType MapFromReader(DbDataReader dbReader)
    {
        // Deleted is read with Convert.ToBoolean on the raw value, so a numeric column also maps:
        // for example, 1 gives true and 0 gives false. A NULL column leaves the default value.
        WorkTaskType objWorkTaskType = new WorkTaskType();

        if (!dbReader.IsDBNull(0))
            objWorkTaskType.Id = dbReader.GetInt32(0);
        // nenastavuj pokud je null
        if (!dbReader.IsDBNull(1))
            objWorkTaskType.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
        // nenastavuj pokud je null
        if (!dbReader.IsDBNull(2))
            objWorkTaskType.Name = dbReader.GetString(2);

        return objWorkTaskType;
    }

    public static void AddParameters(FentevoCommand command, WorkTaskType objWorkTaskType)
    {
        // Deleted is always bound with its current value. Its DbType comes from
        // DBManager.DbBoolType, which PrepareParameter may adjust further.
        DbParameter dbPar_Deleted = command.CreateParameter();
        dbPar_Deleted.ParameterName = "p1_Deleted";
        dbPar_Deleted.DbType = DBManager.DbBoolType;
        dbPar_Deleted.Value = objWorkTaskType.Deleted;
        DBManager.dbHelper.PrepareParameter(ref dbPar_Deleted);
        command.Parameters.Add(dbPar_Deleted);
        DbParameter dbPar_Name = command.CreateParameter();
        dbPar_Name.ParameterName = "p2_Name";
        dbPar_Name.DbType = DbType.String;
        // A null Name is sent as DBNull; an empty string is sent as it is.
        if (objWorkTaskType.Name != null) dbPar_Name.Value = objWorkTaskType.Name;
        else dbPar_Name.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref dbPar_Name);
        command.Parameters.Add(dbPar_Name);
    }
}
