/*
 * Stores and loads View objects in one database table through static methods that build SQL text
 * and run commands from DAL.DBManager.dbHelper. SetSQLs fills the shared static SQL fragments and
 * table name, and every other method except SlicedSelectAllCustom splices them into its statement.
 * Until SetSQLs is called they are empty, so statements lack columns and a table name. Reads turn
 * each row into a View with MapFromReader, which reads columns by position. Insert and Update bind
 * the object's fields with AddParameters. All state is static, so every caller shares one
 * configuration.
 */
namespace Fentevo.DomainMaps;

public class ViewMap
{
    /// <summary>
    /// Column list separated by ", " that SELECT statements use; its order must match the ordinals
    /// MapFromReader reads: Id, Deleted, X, Y, Zoom, Rotation, File, Name, ViewType,
    /// OriginalViewId.
    /// </summary>
    public static string SelectProperties { get; private set; } = string.Empty;
    /// <summary>
    /// Appended straight after the closing quote of the table name with no space added, so it
    /// carries the whole column and VALUES part of the INSERT.
    /// </summary>
    protected static string InsertProperties = string.Empty;
    protected static string UpdateProperties = string.Empty;
    /// <summary>
    /// Appended with no separating space after the table name or SET list; Update, Select and
    /// Delete bind its parameter as "par_Id".
    /// </summary>
    protected static string PrimaryKeyWhereClause = string.Empty;
    protected static string TableName = string.Empty;

    /// <summary>
    /// Replaces all five fragments together; because they are static, a second call changes the SQL
    /// for every later caller.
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
    /// Prefixes every column with the alias by rewriting each ", " separator, e.g. "Id, X, Y" with
    /// alias "v" gives "v.Id, v.X, v.Y"; columns joined by a bare comma miss the prefix, and an
    /// empty list gives just "v.".
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias)
    {
        var o = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return o;
    }

    public static int Insert(Fentevo.Domain.View objView)
    {
        string sql = "INSERT INTO " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + InsertProperties;
        using (var cmd = DAL.DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sql;
            AddParameters(cmd, objView);

            // The value ExecuteInsert returns is written into the caller's object, so the argument
            // is changed as well as its Id returned.
            objView.Id = DAL.DBManager.dbHelper.ExecuteInsert(cmd, typeof(Fentevo.Domain.View));

        }
        return objView.Id;

    }

    public static int Update(Fentevo.Domain.View objView)
    {
        // Yields "UPDATE <table> SET " + UpdateProperties + PrimaryKeyWhereClause; the row is
        // matched by par_Id, so an object whose Id was never set updates whatever row has that Id.
        string sql = "UPDATE " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
        using (var cmd = DAL.DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sql;
            var p7 = cmd.CreateParameter();
            p7.DbType = System.Data.DbType.Int32;
            // Added before AddParameters' nine parameters, so par_Id is first in the collection.
            p7.ParameterName = "par_Id"; p7.Value = objView.Id;
            cmd.Parameters.Add(p7);           
            AddParameters(cmd, objView);
            // Returns the affected-row count, so 0 means no row had this Id.
            return cmd.ExecuteNonQuery();
        }


    }

    public static Fentevo.Domain.View? Select(int id)
    {
        // Yields "SELECT <columns> FROM <table>" + PrimaryKeyWhereClause, with the id bound as
        // par_Id below.
        string sql = "SELECT " + SelectProperties + " FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + PrimaryKeyWhereClause;

        using var cmd = DAL.DBManager.dbHelper.CreateCommand();
        {
            cmd.CommandText = sql;

            var p7 = cmd.CreateParameter();
            p7.DbType = System.Data.DbType.Int32;
            p7.ParameterName = "par_Id"; p7.Value = id;
            cmd.Parameters.Add(p7);

            Fentevo.Domain.View obj = new Fentevo.Domain.View();

            // SingleRow tells the provider at most one row is wanted.
            using (var dataReader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow))
            {
                // With no matching row the method returns null rather than an empty View.
                if (dataReader.HasRows && dataReader.Read())
                    obj = MapFromReader(dataReader);
                else return null;
            }
            return obj;
        }


    }

    public static System.Collections.Generic.List<Fentevo.Domain.View> SelectAll(bool includeDeleted)
    {
        // Passes no extra clause and no extra parameters.
        return SelectAll(includeDeleted, null);
    }

    /// <summary>
    /// The parameters in dbParams are bound by name and must match placeholders used in
    /// cacheWhereClause.
    /// </summary>
    public static System.Collections.Generic.List<Fentevo.Domain.View> SelectAll(bool includeDeleted, string? cacheWhereClause = null, System.Collections.Generic.List<Fentevo.DAL.DbMapParameter>? dbParams = null)
    {
        string sql = "SELECT " + SelectProperties + " FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC;
        // The caller's clause is placed before the Deleted filter, which is then joined to it with
        // "and".
        if (cacheWhereClause != null)
            sql += " " + cacheWhereClause;

        using var cmd = DAL.DBManager.dbHelper.CreateCommand();
        {

            if (includeDeleted == false)
            {
                // A clause that is null, empty or only whitespace gets " where"; any other gets "
                // and". E.g. clause "where X=" + DbParamChar + "x" with includeDeleted false
                // becomes "... where X=" + DbParamChar + "x and Deleted=" + DbParamChar +
                // "deleted", with that parameter bound to false.
                sql = sql + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DAL.DBManager.DbParamChar + "deleted";
                var p8 = cmd.CreateParameter();
                p8.ParameterName = "deleted"; p8.DbType = System.Data.DbType.Boolean;
                p8.Value = false;
                DAL.DBManager.dbHelper.PrepareParameter(ref p8);
                cmd.Parameters.Add(p8);
            }

            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (var dbParam in dbParams)
                {
                    var p8 = cmd.CreateParameter();
                    p8.ParameterName = dbParam.Name;
                    p8.DbType = dbParam.ParamType;
                    p8.Value = dbParam.Value;
                    DAL.DBManager.dbHelper.PrepareParameter(ref p8);
                    cmd.Parameters.Add(p8);
                }
            }



            // Set only now because the Deleted branch above may still have appended to sql.
            cmd.CommandText = sql;
            var list = new System.Collections.Generic.List<Fentevo.Domain.View>();
            using (var dataReader = cmd.ExecuteReader())
            {
                while (dataReader.HasRows && dataReader.Read())
                    list.Add(MapFromReader(dataReader));
            }
            return list;
        }

    }

    /// <param name="sqlWhere">Where cluase starting with keyword</param>
    public static System.Collections.Generic.List<Fentevo.Domain.View> SelectAllWhere(string sqlWhere, System.Collections.Generic.List<Fentevo.DAL.DbMapParameter> dbParams)
    {
        // Delegates with limit and offset both 0.
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }
    /// <param name="sqlWhere">Where cluase starting with keyword</param>
    public static System.Collections.Generic.List<Fentevo.Domain.View> SlicedSelectAllWhere(string sqlWhere, System.Collections.Generic.List<Fentevo.DAL.DbMapParameter> dbParams, int limit, int offset)
    {
        // The caller's clause goes through the helper before it is spliced into the statement.
        sqlWhere = DAL.DBManager.dbHelper.PrepareWhereClause(sqlWhere);

        string sql = "SELECT " + SelectProperties + " FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " " + sqlWhere;
        // Paging is applied to the finished statement, after the where clause.
        sql = DAL.DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

        using var cmd = DAL.DBManager.dbHelper.CreateCommand();
        {
            cmd.CommandText = sql;

            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (var dbParam in dbParams)
                {
                    var p8 = cmd.CreateParameter();
                    p8.ParameterName = dbParam.Name;
                    p8.DbType = dbParam.ParamType;
                    p8.Value = dbParam.Value;
                    DAL.DBManager.dbHelper.PrepareParameter(ref p8);
                    cmd.Parameters.Add(p8);
                }
            }

            var list = new System.Collections.Generic.List<Fentevo.Domain.View>();

            using (var dataReader = cmd.ExecuteReader())
            {
                while (dataReader.HasRows && dataReader.Read())
                    list.Add(MapFromReader(dataReader));
            }

            return list;
        }
    }

    /// <param name="sql">Full sql</param>
    public static System.Collections.Generic.List<Fentevo.Domain.View> SelectAllCustom(string sql, System.Collections.Generic.List<Fentevo.DAL.DbMapParameter> dbParams)
    {
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }
    /// <param name="sql">Full sql</param>
    public static System.Collections.Generic.List<Fentevo.Domain.View> SlicedSelectAllCustom(string sql, System.Collections.Generic.List<Fentevo.DAL.DbMapParameter> dbParams, int limit, int offset)
    {
        // The caller's statement replaces the built SELECT entirely, yet rows are still read by
        // MapFromReader's fixed ordinals, so it must return the same columns in the same order as
        // SelectProperties.
        string LocalSql = sql;
        LocalSql = DAL.DBManager.dbHelper.PrepareWhereClause(LocalSql);
        LocalSql = DAL.DBManager.dbHelper.AddOffsetLimitClauses(LocalSql, limit, offset);

        using var cmd = DAL.DBManager.dbHelper.CreateCommand();
        {
            cmd.CommandText = LocalSql;

            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (var dbParam in dbParams)
                {
                    var p8 = cmd.CreateParameter();
                    p8.ParameterName = dbParam.Name;
                    p8.DbType = dbParam.ParamType;
                    p8.Value = dbParam.Value;
                    DAL.DBManager.dbHelper.PrepareParameter(ref p8);
                    cmd.Parameters.Add(p8);
                }
            }

            var list = new System.Collections.Generic.List<Fentevo.Domain.View>();

            using (var dataReader = cmd.ExecuteReader())
            {
                while (dataReader.HasRows && dataReader.Read())
                    list.Add(MapFromReader(dataReader));
            }

            return list;
        }
    }

    public static Fentevo.Domain.View? SelectOneWhere(string sqlWhere, System.Collections.Generic.List<Fentevo.DAL.DbMapParameter> dbParams)
    {
        // Asks for one row at offset 0 and returns it, or null when none matched.
        var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
        if (list != null && list.Count > 0)
            return list[0];
        return null;
    }
    public static int Count(string sqlWhere, System.Collections.Generic.List<Fentevo.DAL.DbMapParameter> dbParams)
    {

        sqlWhere = DAL.DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        // Counts over the same where clause the select methods accept, so dbParams are bound the
        // same way.
        string sql = "SELECT count(*) FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " " + sqlWhere;

        using var cmd = DAL.DBManager.dbHelper.CreateCommand();
        {
            cmd.CommandText = sql;
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (var dbParam in dbParams)
                {
                    var p8 = cmd.CreateParameter();
                    p8.ParameterName = dbParam.Name;
                    p8.DbType = dbParam.ParamType;
                    p8.Value = dbParam.Value;
                    DAL.DBManager.dbHelper.PrepareParameter(ref p8);
                    cmd.Parameters.Add(p8);
                }
            }
            // The scalar is converted to int whatever numeric type the provider returns for
            // count(*).
            int count = System.Convert.ToInt32(cmd.ExecuteScalar());

            return count;
        }


    }

    public static int Delete(Fentevo.Domain.View objView)
    {
        // Removes the row outright by par_Id; the Deleted column that SelectAll filters on is not
        // touched here.
        string sql = "DELETE FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + PrimaryKeyWhereClause;
        using (var cmd = DAL.DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = sql;
            var p7 = cmd.CreateParameter();
            p7.DbType = System.Data.DbType.Int32;
            p7.ParameterName = "par_Id"; p7.Value = objView.Id;
            cmd.Parameters.Add(p7);
            return cmd.ExecuteNonQuery();
        }


    }
    public static int DeleteAllWhere(string sqlWhere, System.Collections.Generic.List<Fentevo.DAL.DbMapParameter> dbParams)
    {
        sqlWhere = DAL.DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        // Every row matching the prepared clause is removed; the return value is the affected-row
        // count.
        string sql = "DELETE FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " " + sqlWhere;

        using var cmd = DAL.DBManager.dbHelper.CreateCommand();
        {
            cmd.CommandText = sql;
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (var dbParam in dbParams)
                {
                    var p8 = cmd.CreateParameter();
                    p8.ParameterName = dbParam.Name;
                    p8.DbType = dbParam.ParamType;
                    p8.Value = dbParam.Value;
                    DAL.DBManager.dbHelper.PrepareParameter(ref p8);
                    cmd.Parameters.Add(p8);
                }
            }
            int count = System.Convert.ToInt32(cmd.ExecuteNonQuery());

            return count;
        }


    }

    /// <summary>
    /// Reads columns strictly by position, starting at 0, so the SELECT column order is part of
    /// this method's contract.
    /// </summary>
    public static Fentevo.Domain.View MapFromReader(System.Data.Common.DbDataReader dbReader)
    {
        Fentevo.Domain.View obj = new Fentevo.Domain.View();
        int ordId = 0;

        // The ordId++ follows the if on the same line and runs whether or not the column is null,
        // so a null leaves the property at its default without shifting later ordinals.
        if (!dbReader.IsDBNull(ordId)) obj.Id = dbReader.GetInt32(ordId); ordId++;
        // Converts through GetValue so a numeric column also maps, with any non-zero value
        // becoming true.
        if (!dbReader.IsDBNull(ordId)) obj.Deleted = System.Convert.ToBoolean(dbReader.GetValue(ordId)); ordId++;
        if (!dbReader.IsDBNull(ordId)) obj.X = dbReader.GetInt32(ordId); ordId++;
        if (!dbReader.IsDBNull(ordId)) obj.Y = dbReader.GetInt32(ordId); ordId++;
        if (!dbReader.IsDBNull(ordId)) obj.Zoom = dbReader.GetInt32(ordId); ordId++;
        if (!dbReader.IsDBNull(ordId)) obj.Rotation = dbReader.GetInt32(ordId); ordId++;
        if (!dbReader.IsDBNull(ordId)) obj.File = dbReader.GetString(ordId); ordId++;
        if (!dbReader.IsDBNull(ordId)) obj.Name = dbReader.GetString(ordId); ordId++;
        // The stored integer is cast to the enum without checking, so a value with no named member
        // still comes through.
        if (!dbReader.IsDBNull(ordId)) obj.ViewType = (Fentevo.Domain.ViewTypes)dbReader.GetInt32(ordId); ordId++;
        if (!dbReader.IsDBNull(ordId)) obj.OriginalViewId = dbReader.GetInt32(ordId); ordId++;

        return obj;
    }

    /// <summary>
    /// Binds nine parameters, p1_Deleted to p9_OriginalViewId, in a fixed order; Id is not among
    /// them, which is why Update adds par_Id itself. The Insert and Update fragments must use these
    /// exact names.
    /// </summary>
    public static void AddParameters(DAL.FentevoCommand command, Fentevo.Domain.View objView)
    {
        var par = command.CreateParameter();
        par.ParameterName = "p1_Deleted";
        // Deleted uses the DbBoolType chosen by DBManager, unlike the DbType.Boolean filter in
        // SelectAll.
        par.DbType = DAL.DBManager.DbBoolType;
        par.Value = objView.Deleted;
        DAL.DBManager.dbHelper.PrepareParameter(ref par);
        command.Parameters.Add(par);

        var p2 = command.CreateParameter();
        p2.ParameterName = "p2_X";
        p2.DbType = System.Data.DbType.Int32;
        p2.Value = objView.X;
        DAL.DBManager.dbHelper.PrepareParameter(ref p2);
        command.Parameters.Add(p2);

        var p3 = command.CreateParameter();
        p3.ParameterName = "p3_Y";
        p3.DbType = System.Data.DbType.Int32;
        p3.Value = objView.Y;
        DAL.DBManager.dbHelper.PrepareParameter(ref p3);
        command.Parameters.Add(p3);

        var p4 = command.CreateParameter();
        p4.ParameterName = "p4_Zoom";
        p4.DbType = System.Data.DbType.Int32;
        p4.Value = objView.Zoom;
        DAL.DBManager.dbHelper.PrepareParameter(ref p4);
        command.Parameters.Add(p4);

        var p5 = command.CreateParameter();
        p5.ParameterName = "p5_Rotation";
        p5.DbType = System.Data.DbType.Int32;
        p5.Value = objView.Rotation;
        DAL.DBManager.dbHelper.PrepareParameter(ref p5);
        command.Parameters.Add(p5);

        var p6 = command.CreateParameter();
        // The File property is bound under the name "p6_sourcefile", not "p6_File", so the SQL
        // fragments must use that name.
        p6.ParameterName = "p6_sourcefile";
        p6.DbType = System.Data.DbType.String;
        // A null File is sent as DBNull; a null reference would not be accepted as a parameter
        // value.
        if (objView.File != null)
            p6.Value = objView.File;
        else p6.Value = System.DBNull.Value;
        DAL.DBManager.dbHelper.PrepareParameter(ref p6);
        command.Parameters.Add(p6);

        var p7 = command.CreateParameter();
        p7.ParameterName = "p7_Name";
        p7.DbType = System.Data.DbType.String;
        if (objView.Name != null)
            p7.Value = objView.Name;
        else p7.Value = System.DBNull.Value;
        DAL.DBManager.dbHelper.PrepareParameter(ref p7);
        command.Parameters.Add(p7);

        var p8 = command.CreateParameter();
        p8.ParameterName = "p8_ViewType";
        p8.DbType = System.Data.DbType.Int32;
        // The enum value is assigned directly, with DbType Int32 declaring how it is sent.
        p8.Value = objView.ViewType;
        DAL.DBManager.dbHelper.PrepareParameter(ref p8);
        command.Parameters.Add(p8);

        var p9 = command.CreateParameter();
        p9.ParameterName = "p9_OriginalViewId";
        p9.DbType = System.Data.DbType.Int32;
        p9.Value = objView.OriginalViewId;
        DAL.DBManager.dbHelper.PrepareParameter(ref p9);
        command.Parameters.Add(p9);
    }
}
