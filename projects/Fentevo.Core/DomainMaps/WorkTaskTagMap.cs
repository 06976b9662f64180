/*
 * Stores WorkTaskTag rows in a database table and reads them back, using SQL fragments held in
 * static fields. SetSQLs must fill those fields before any other method runs, because every
 * statement is built by joining them to the table name wrapped in DBManager.IQC. Insert and Update
 * take their column values from AddParameters. Each list read builds a command, adds any caller
 * DbMapParameter values through PrepareParameter, and turns each reader row into a new object with
 * MapFromReader. The where-based and custom reads go through sliced variants, which pass the SQL
 * through PrepareWhereClause and AddOffsetLimitClauses first. All state is static and shared by
 * every caller in the process.
 */
using Fentevo.DAL;
using Fentevo.Domain.Crm;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
namespace Fentevo.DomainMaps;
public partial class WorkTaskTagMap
{
    /// <summary>
    /// Appended straight after the quoted table name, so it must carry its own column list and
    /// values part, using the parameter names p1_TagDefinitionId and p2_WorkTaskId that
    /// AddParameters creates.
    /// </summary>
    protected static string InsertProperties = string.Empty;
    /// <summary>
    /// Column order here must match the ordinals MapFromReader reads: 0 for Id, 1 for
    /// TagDefinitionId, 2 for WorkTaskId.
    /// </summary>
    public static string SelectProperties { get; private set; } = string.Empty;
    protected static string UpdateProperties = string.Empty;
    /// <summary>
    /// Appended with no added space, so it must begin with its own leading space and refer to the
    /// parameter par_Id, which Update, Select and Delete bind.
    /// </summary>
    protected static string PrimaryKeyWhereClause = string.Empty;
    protected static string TableName = string.Empty;

    /// <summary>
    /// Replaces all five fragments at once for the whole process; until this is called they stay
    /// empty, and every statement built from them is incomplete.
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
    /// Prefixes the alias to the first column and to every column that follows the exact separator
    /// ", ". If SelectProperties is "Id, TagDefinitionId, WorkTaskId" and the alias is "t", the
    /// result is "t.Id, t.TagDefinitionId, t.WorkTaskId".
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias)
    {
        String result = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return result;
    }

    /// <summary>
    /// Writes the new key from ExecuteInsert back onto the passed object, so the caller's instance
    /// holds the key afterwards, and also returns it.
    /// </summary>
    public static int Insert(WorkTaskTag objWorkTaskTag)
    {
        string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;

            AddParameters(command, objWorkTaskTag);

            objWorkTaskTag.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkTaskTag));
        }
        return objWorkTaskTag.Id;
    }

    /// <summary>
    /// Binds par_Id for the key and the two value parameters, so UpdateProperties and
    /// PrimaryKeyWhereClause between them must use exactly these names. Returns the affected row
    /// count from ExecuteNonQuery.
    /// </summary>
    public static int Update(WorkTaskTag objWorkTaskTag)
    {
        string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;

            DbParameter dbPar_Id = command.CreateParameter();
            dbPar_Id.DbType = DbType.Int32;
            dbPar_Id.ParameterName = "par_Id";
            dbPar_Id.Value = objWorkTaskTag.Id;
            command.Parameters.Add(dbPar_Id);

            AddParameters(command, objWorkTaskTag);

            return command.ExecuteNonQuery();
        }
    }

    public static WorkTaskTag Select(int id)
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

            // This instance is replaced by the one MapFromReader returns, or dropped when no row
            // matches.
            WorkTaskTag objWorkTaskTag = new WorkTaskTag();
            using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
            {
                // Returns null instead of an empty object when no row has the given key.
                if (dbReader.HasRows && dbReader.Read())
                    objWorkTaskTag = MapFromReader(dbReader);
                else
                    return null;
            }
            return objWorkTaskTag;
        }
    }

    public static List<WorkTaskTag> SelectAll()
    {
        // Passing null selects the overload with optional arguments, so no where clause is added
        // and every row is returned.
        return SelectAll(null);
    }

    public static List<WorkTaskTag> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
    {
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
        // Unlike the other reads, this clause is appended verbatim with no PrepareWhereClause
        // call, so it must already be complete SQL text.
        if (cacheWhereClause is not null)
            sql = sql + " " + cacheWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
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
            command.CommandText = sql;

            List<WorkTaskTag> listWorkTaskTag = new List<WorkTaskTag>();
            using (DbDataReader dbReader = command.ExecuteReader())
            {
                // Each row becomes a separate object, and an empty result yields an empty list,
                // not null.
                while (dbReader.HasRows && dbReader.Read())
                    listWorkTaskTag.Add(MapFromReader(dbReader));
            }
            return listWorkTaskTag;
        }
    }

    /// <summary>
    /// Passes zero for both limit and offset, leaving it to AddOffsetLimitClauses to decide what a
    /// zero slice means.
    /// </summary>
    public static List<WorkTaskTag> SelectAllWhere(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams = null)
    {
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }
    public static List<WorkTaskTag> SlicedSelectAllWhere(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams, int limit, int offset)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

        // Paging is added after the where clause, so sqlWhere must not contain its own limit or
        // offset.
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

            List<WorkTaskTag> listWorkTaskTag = new List<WorkTaskTag>();
            using (DbDataReader dbReader = command.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                    listWorkTaskTag.Add(MapFromReader(dbReader));
            }
            return listWorkTaskTag;
        }
    }

    /// <summary>
    /// The caller writes the whole statement, and SelectProperties is not used. The caller's column
    /// order must therefore match the ordinals in MapFromReader.
    /// </summary>
    public static List<WorkTaskTag> SelectAllCustom(string sql, List<Fentevo.DAL.DbMapParameter> dbParams)
    {
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    public static List<WorkTaskTag> SlicedSelectAllCustom(string sql, List<Fentevo.DAL.DbMapParameter> dbParams, int limit, int offset)
    {

        string sqlmod = sql;

        // The full statement, not only a where clause, goes through PrepareWhereClause here.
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

            List<WorkTaskTag> listWorkTaskTag = new List<WorkTaskTag>();
            using (DbDataReader dbReader = command.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                    listWorkTaskTag.Add(MapFromReader(dbReader));
            }
            return listWorkTaskTag;
        }
    }

    public static WorkTaskTag SelectOneWhere(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams)
    {
        // Asks for a slice of one row at offset zero and returns null when nothing matches.
        List<WorkTaskTag> lstWorkTaskTag = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
        if (lstWorkTaskTag != null && lstWorkTaskTag.Count > 0)
            return lstWorkTaskTag[0];
        else
            return null;
    }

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

            // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*).
            Int32 count = Convert.ToInt32(command.ExecuteScalar());
            return count;
        }
    }

    /// <summary>
    /// Only the object's Id is used; its other values do not affect which row is removed.
    /// </summary>
    public static int Delete(WorkTaskTag objWorkTaskTag)
    {
        string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sql;

            DbParameter dbpar_Id = command.CreateParameter();
            dbpar_Id.DbType = DbType.Int32;
            dbpar_Id.ParameterName = "par_Id";
            dbpar_Id.Value = objWorkTaskTag.Id;
            command.Parameters.Add(dbpar_Id);

            return command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Removes every row that matches the prepared clause and returns how many rows were affected.
    /// </summary>
    public static int DeleteAllWhere(string sqlWhere, List<Fentevo.DAL.DbMapParameter> dbParams = null)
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

    /// <summary>
    /// Each column is read by its position, so the select text decides which value lands in which
    /// property. A NULL column leaves the new object's default in place.
    /// </summary>
    public static WorkTaskTag MapFromReader(DbDataReader dbReader)
    {
        WorkTaskTag objWorkTaskTag = new WorkTaskTag();

        if (!dbReader.IsDBNull(0))
            objWorkTaskTag.Id = dbReader.GetInt32(0);
        // nenastavuj pokud je null
        if (!dbReader.IsDBNull(1))
            objWorkTaskTag.TagDefinitionId = dbReader.GetInt32(1);
        // nenastavuj pokud je null
        if (!dbReader.IsDBNull(2))
            objWorkTaskTag.WorkTaskId = dbReader.GetInt32(2);

        return objWorkTaskTag;
    }

    public static void AddParameters(FentevoCommand command, WorkTaskTag objWorkTaskTag)
    {
        // Only the two foreign-key values are bound. Id is left out because it is either generated
        // on insert or bound separately as par_Id.
        DbParameter dbPar_TagDefinitionId = command.CreateParameter();
        dbPar_TagDefinitionId.ParameterName = "p1_TagDefinitionId";
        dbPar_TagDefinitionId.DbType = DbType.Int32;
        // A value of zero or less is stored as NULL. For example, an unset TagDefinitionId of 0 is
        // written as NULL rather than as 0.
        if (objWorkTaskTag.TagDefinitionId > 0) dbPar_TagDefinitionId.Value = objWorkTaskTag.TagDefinitionId;
        else dbPar_TagDefinitionId.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref dbPar_TagDefinitionId);
        command.Parameters.Add(dbPar_TagDefinitionId);
        DbParameter dbPar_WorkTaskId = command.CreateParameter();
        dbPar_WorkTaskId.ParameterName = "p2_WorkTaskId";
        dbPar_WorkTaskId.DbType = DbType.Int32;
        // The same rule applies here: a WorkTaskId of 0 or less becomes NULL.
        if (objWorkTaskTag.WorkTaskId > 0) dbPar_WorkTaskId.Value = objWorkTaskTag.WorkTaskId;
        else dbPar_WorkTaskId.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref dbPar_WorkTaskId);
        command.Parameters.Add(dbPar_WorkTaskId);
    }
}
