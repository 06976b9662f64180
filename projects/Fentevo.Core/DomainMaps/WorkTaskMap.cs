/*
 * Maps WorkTask objects to rows of one database table through static methods that build SQL text,
 * bind parameters and run commands on DBManager.dbHelper. SetSQLs must run first: it stores the
 * column lists, primary-key clause and table name that every statement is built from. Writes go
 * through AddParameters, which binds twenty column values in a fixed order. Reads go through
 * MapFromReader, which reads 21 columns by position. Because of this, the column order in the
 * configured SQL fragments must match both methods.
 */
namespace Fentevo.DomainMaps;

using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using System.Data;
using System.Data.Common;

public class WorkTaskMap
{
    /// <summary>
    /// These static fragments are shared by every caller and start empty. Until SetSQLs fills them,
    /// each statement lacks its columns, key clause and table name.
    /// </summary>
    protected static string InsertProperties = string.Empty;
    public static string SelectProperties { get; private set; } = string.Empty;
    protected static string UpdateProperties = string.Empty;
    protected static string PrimaryKeyWhereClause = string.Empty;
    protected static string TableName = string.Empty;

    /// <summary>
    /// Overwrites all five fragments at once. Calling it again changes the SQL for every later call
    /// across the process.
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
    /// to avoid ambiguous column error when there is subselect
    /// </summary>
    /// <param name="alias">do not include quotes characters here</param>
    /// <returns></returns>
    public static string SelectPropertiesWithAlias(string alias)
    {
        // Prefixes the first column and every column after a ", " separator with the alias. For
        // example, alias "t" and SelectProperties "Id, Name, Description" give "t.Id, t.Name,
        // t.Description". A column separated without the space after the comma gets no prefix.
        string s = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return s;
    }

    public static int Insert(WorkTask objWorkTask)
    {
        // InsertProperties is appended straight after the quoted table name with no space. It
        // therefore has to supply its own leading space, column list and VALUES part, naming the
        // p1..p20 parameters.
        string sqlInsert = "INSERT INTO "
        + DBManager.IQC + TableName + DBManager.IQC
        + InsertProperties;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sqlInsert;

            AddParameters(command, objWorkTask);

            // ExecuteInsert returns the new key. It is written into the caller's object, so the
            // passed WorkTask is changed as well as the value returned.
            objWorkTask.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkTask));
        }

        return objWorkTask.Id;
    }

    public static int Update(WorkTask objWorkTask)
    {
        // PrimaryKeyWhereClause is appended right after the SET list, so it carries its own
        // leading space and WHERE keyword. It has to refer to par_Id, the only key parameter bound
        // here.
        string sqlUpdate = "UPDATE "
        + DBManager.IQC + TableName + DBManager.IQC
        + " SET "
        + UpdateProperties
        + PrimaryKeyWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sqlUpdate;

            // par_Id is added ahead of the twenty column parameters, so the collection order is
            // par_Id, p1 through p20.
            DbParameter param = command.CreateParameter();
            param.DbType = DbType.Int32; param.ParameterName = "par_Id"; param.Value = objWorkTask.Id;
            command.Parameters.Add(param);

            AddParameters(command, objWorkTask);

            // Returns the affected row count, so 0 means no row had that Id.
            return command.ExecuteNonQuery();
        }
    }

    public static WorkTask? Select(int id)
    {
        // The same PrimaryKeyWhereClause used by Update and Delete selects the row, with par_Id
        // bound to the id argument.
        string sqlSelect = "SELECT "
            + SelectProperties
            + " FROM "
            + DBManager.IQC + TableName + DBManager.IQC
            + PrimaryKeyWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sqlSelect;

            // PARAMETERS
            DbParameter param = command.CreateParameter();
            param.DbType = DbType.Int32; param.ParameterName = "par_Id"; param.Value = id;
            command.Parameters.Add(param);

            // This placeholder is replaced when a row is read. The method returns null instead
            // when the key matches nothing.
            WorkTask obj = new WorkTask();

            // SingleRow tells the provider only one row is wanted. Only the first row is mapped in
            // any case.
            using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
            {
                if (reader.HasRows && reader.Read())
                    obj = MapFromReader(reader);
                else
                    return null;
            }

            return obj;
        }
    }

    public static List<WorkTask> SelectAll()
    {
        // Passing null selects the overload with the optional where clause and parameters, which
        // then runs an unfiltered select of all rows.
        return SelectAll(null);
    }

    public static List<WorkTask> SelectAll(string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
    {
        string sqlSelect = "SELECT "
            + SelectProperties
            + " FROM "
            + DBManager.IQC + TableName + DBManager.IQC;
        // cacheWhereClause is appended as given after a space. Unlike the other query methods, it
        // does not go through PrepareWhereClause, so it must already be in the form the database
        // accepts.
        if (cacheWhereClause != null)
            sqlSelect += " " + cacheWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            // PARAMETERS
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DbMapParameter p in dbParams)
                {
                    DbParameter param = command.CreateParameter();
                    param.ParameterName = p.Name;
                    param.DbType = p.ParamType;
                    param.Value = p.Value;

                    // PrepareParameter takes the parameter by ref and may replace or adjust it.
                    // The instance added below is whatever it leaves in param.
                    DBManager.dbHelper.PrepareParameter(ref param);

                    command.Parameters.Add(param);
                }
            }
            // PARAMETERS END

            command.CommandText = sqlSelect;

            List<WorkTask> results = new List<WorkTask>();

            using (DbDataReader reader = command.ExecuteReader())
            {
                // HasRows is checked on every pass but does not change. Read returning false is
                // what ends the loop, and an empty result gives an empty list, never null.
                while (reader.HasRows && reader.Read())
                {
                    results.Add(MapFromReader(reader));
                }
            }
            return results;
        }
    }

    public static List<WorkTask> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
    {
        // Limit 0 and offset 0 are passed on to AddOffsetLimitClauses. What that yields is decided
        // there, not here.
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    public static List<WorkTask> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset)
    {
        // The caller's where text is first passed through the helper and then appended after the
        // table name and a space.
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        string sqlSelect = "SELECT "
            + SelectProperties
            + " FROM "
            + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

        // The paging clauses are added to the finished statement, after the where text.
        sqlSelect = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelect, limit, offset);

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            //PARAMETERS
            command.CommandText = sqlSelect;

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
            // PARAMETERS END

            List<WorkTask> results = new List<WorkTask>();

            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.HasRows && reader.Read())
                {
                    results.Add(MapFromReader(reader));
                }
            }
            return results;
        }
    }

    public static List<WorkTask> SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
    {
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    public static List<WorkTask> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit, int offset)
    {
        // The caller writes the whole statement. Its column order has to match the positions
        // MapFromReader reads, since rows are mapped the same way as the built-in selects.
        string sqlSelect = sql;

        // The full statement, not only a where clause, goes through PrepareWhereClause before
        // paging is added.
        sqlSelect = DBManager.dbHelper.PrepareWhereClause(sqlSelect);

        sqlSelect = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelect, limit, offset);

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            //PARAMETERS
            command.CommandText = sqlSelect;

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
            // PARAMETERS END

            List<WorkTask> results = new List<WorkTask>();

            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.HasRows && reader.Read())
                {
                    results.Add(MapFromReader(reader));
                }
            }
            return results;
        }
    }

    public static WorkTask? SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
    {
        // Asks for a slice of one row from offset 0 and returns it, or null when nothing matches.
        // Any further matching rows are not read.
        List<WorkTask> results = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
        if (results != null && results.Count > 0)
            return results[0];
        else
            return null;
    }

    public static int Count(string sqlWhere, List<DbMapParameter>? dbParams = null)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        // Counts rows matching the prepared where text. No column list is used, so
        // SelectProperties does not affect the result.
        string sqlSelect = "SELECT count(*) FROM "
            + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sqlSelect;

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

            // ExecuteScalar returns whatever numeric type the provider uses for count(*).
            // Convert.ToInt32 turns it into an int and throws if the count exceeds int range.
            int count = Convert.ToInt32(command.ExecuteScalar());

            return count;
        }
    }

    public static int Delete(WorkTask objWorkTask)
    {
        // Only the Id of the passed object is used. The other fields play no part in which row is
        // removed.
        string sqlDelete = "DELETE FROM "
        + DBManager.IQC + TableName + DBManager.IQC
        + PrimaryKeyWhereClause;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sqlDelete;

            DbParameter param = command.CreateParameter();
            param.DbType = DbType.Int32; param.ParameterName = "par_Id"; param.Value = objWorkTask.Id;
            command.Parameters.Add(param);

            return command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Removes every row matching the prepared where text. An empty clause leaves "DELETE FROM
    /// table " with no filter.
    /// </summary>
    public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        string sqlDeleteAll = "DELETE FROM "
        + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = sqlDeleteAll;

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

            // ExecuteNonQuery already returns an int. The value is the number of rows deleted, not
            // an Id.
            int id = Convert.ToInt32(command.ExecuteNonQuery());

            return id;
        }
    }

    /// <summary>
    /// Reads by ordinal 0 to 20, so SelectProperties must list exactly these columns in this order.
    /// A NULL column leaves the property at the default set by the WorkTask constructor.
    /// </summary>
    public static WorkTask MapFromReader(DbDataReader dbReader)
    {
        WorkTask objWorkTask = new WorkTask();

        if (!dbReader.IsDBNull(0))
            objWorkTask.Id = dbReader.GetInt32(0);
        if (!dbReader.IsDBNull(1))
            objWorkTask.TaskTypeId = dbReader.GetInt32(1);
        // The stored integer is cast straight to the enum. A number with no matching member still
        // yields a WorkTask with that raw value.
        if (!dbReader.IsDBNull(2))
            objWorkTask.TaskStatus = (WorkTaskStatus)dbReader.GetInt32(2);
        if (!dbReader.IsDBNull(3))
            objWorkTask.Name = dbReader.GetString(3);
        if (!dbReader.IsDBNull(4))
            objWorkTask.Description = dbReader.GetString(4);
        // GetValue with Convert.ToBoolean accepts either a boolean or a numeric column. A stored 1
        // gives true and 0 gives false.
        if (!dbReader.IsDBNull(5))
            objWorkTask.IsProject = Convert.ToBoolean(dbReader.GetValue(5));
        if (!dbReader.IsDBNull(6))
            objWorkTask.ParentTaskId = dbReader.GetInt32(6);
        if (!dbReader.IsDBNull(7))
            objWorkTask.CodeksUserId = dbReader.GetInt32(7);
        if (!dbReader.IsDBNull(8))
            objWorkTask.CreatedOn = dbReader.GetDateTime(8);
        if (!dbReader.IsDBNull(9))
            objWorkTask.CreatedByEmailMessageId = dbReader.GetString(9);
        if (!dbReader.IsDBNull(10))
            objWorkTask.CreatedByEmailAddress = dbReader.GetString(10);
        if (!dbReader.IsDBNull(11))
            objWorkTask.CreatedByEmailSender = dbReader.GetString(11);
        if (!dbReader.IsDBNull(12))
            objWorkTask.AssignedUserId = dbReader.GetInt32(12);
        if (!dbReader.IsDBNull(13))
            objWorkTask.Deadline = dbReader.GetDateTime(13);
        if (!dbReader.IsDBNull(14))
            objWorkTask.ArchivedOn = dbReader.GetDateTime(14);
        if (!dbReader.IsDBNull(15))
            objWorkTask.ArchivedBy = dbReader.GetInt32(15);
        if (!dbReader.IsDBNull(16))
            objWorkTask.DeletedOn = dbReader.GetDateTime(16);
        if (!dbReader.IsDBNull(17))
            objWorkTask.DeletedBy = dbReader.GetInt32(17);
        if (!dbReader.IsDBNull(18))
            objWorkTask.PlannedStart = dbReader.GetDateTime(18);
        if (!dbReader.IsDBNull(19))
            objWorkTask.PlannedEnd = dbReader.GetDateTime(19);
        if (!dbReader.IsDBNull(20))
            objWorkTask.StoragePath = dbReader.GetString(20);

        return objWorkTask;
    }

    /// <summary>
    /// Note that the order of column addition does matter!
    /// </summary>
    /// <param name="command"></param>
    /// <param name="objWorkTask"></param>
    public static void AddParameters(FentevoCommand command, WorkTask objWorkTask)
    {
        // Binds p1 through p20 in column order and never binds the Id. Insert uses these alone,
        // while Update puts par_Id before them.
        DbParameter param;

        param = command.CreateParameter();
        param.ParameterName = "p1_TaskTypeId";
        param.DbType = DbType.Int32;
        param.Value = objWorkTask.TaskTypeId;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p2_TaskStatus";
        param.DbType = DbType.Int32;
        // The enum value itself is assigned, typed as Int32, so the provider stores its underlying
        // number.
        param.Value = objWorkTask.TaskStatus;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p3_Name";
        param.DbType = DbType.String;
        // Null strings here and in the other text columns are sent as DBNull, so the column is
        // written as SQL NULL.
        if (objWorkTask.Name != null)
            param.Value = objWorkTask.Name;
        else
            param.Value = DBNull.Value;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p4_Description";
        param.DbType = DbType.String;
        if (objWorkTask.Description != null)
            param.Value = objWorkTask.Description;
        else
            param.Value = DBNull.Value;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p5_IsProject";
        // The database type for booleans comes from DBManager rather than a fixed DbType, so it
        // can differ between databases.
        param.DbType = DBManager.DbBoolType;
        param.Value = objWorkTask.IsProject;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p6_ParentTaskId";
        param.DbType = DbType.Int32;
        // A ParentTaskId of 0 or below is written as NULL. For example, ParentTaskId 0 stores NULL
        // and 42 stores 42. CodeksUserId and AssignedUserId below follow the same rule.
        if (objWorkTask.ParentTaskId > 0)
            param.Value = objWorkTask.ParentTaskId;
        else
            param.Value = DBNull.Value;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p7_CodeksUserId";
        param.DbType = DbType.Int32;
        if (objWorkTask.CodeksUserId > 0)
            param.Value = objWorkTask.CodeksUserId;
        else
            param.Value = DBNull.Value;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p8_CreatedOn";
        // Dates use the type chosen by DBManager.DbDateType and are passed as they are, with no
        // null substitution in this method.
        param.DbType = DBManager.DbDateType;
        param.Value = objWorkTask.CreatedOn;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p9_CreatedByEmailMessageId";
        param.DbType = DbType.String;
        if (objWorkTask.CreatedByEmailMessageId != null)
            param.Value = objWorkTask.CreatedByEmailMessageId;
        else
            param.Value = DBNull.Value;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p10_CreatedByEmailAddress";
        param.DbType = DbType.String;
        if (objWorkTask.CreatedByEmailAddress != null)
            param.Value = objWorkTask.CreatedByEmailAddress;
        else
            param.Value = DBNull.Value;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p11_CreatedByEmailSender";
        param.DbType = DbType.String;
        if (objWorkTask.CreatedByEmailSender != null)
            param.Value = objWorkTask.CreatedByEmailSender;
        else
            param.Value = DBNull.Value;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p12_AssignedUserId";
        param.DbType = DbType.Int32;
        if (objWorkTask.AssignedUserId > 0)
            param.Value = objWorkTask.AssignedUserId;
        else
            param.Value = DBNull.Value;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p13_Deadline";
        param.DbType = DBManager.DbDateType;
        param.Value = objWorkTask.Deadline;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p14_ArchivedOn";
        param.DbType = DBManager.DbDateType;
        param.Value = objWorkTask.ArchivedOn;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p15_ArchivedBy";
        param.DbType = DbType.Int32;
        // Unlike the three id columns that map 0 or below to NULL, ArchivedBy is passed unchanged,
        // so 0 is stored as 0. DeletedBy below is handled the same way.
        param.Value = objWorkTask.ArchivedBy;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p16_DeletedOn";
        param.DbType = DBManager.DbDateType;
        param.Value = objWorkTask.DeletedOn;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p17_DeletedBy";
        param.DbType = DbType.Int32;
        param.Value = objWorkTask.DeletedBy;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p18_PlannedStart";
        param.DbType = DBManager.DbDateType;
        param.Value = objWorkTask.PlannedStart;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p19_PlannedEnd";
        param.DbType = DBManager.DbDateType;
        param.Value = objWorkTask.PlannedEnd;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);

        param = command.CreateParameter();
        param.ParameterName = "p20_StoragePath";
        param.DbType = DbType.String;
        // StoragePath is the last parameter and matches ordinal 20 in MapFromReader, which ends
        // the shared column order.
        if (objWorkTask.StoragePath != null)
            param.Value = objWorkTask.StoragePath;
        else
            param.Value = DBNull.Value;

        DBManager.dbHelper.PrepareParameter(ref param);

        command.Parameters.Add(param);
    }
}
