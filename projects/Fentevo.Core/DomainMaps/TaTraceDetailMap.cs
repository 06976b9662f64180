/*
 * Maps rows of the table set through SetSQLs to TaTrace objects and back, building each statement
 * by joining the static SQL fragments with the table name wrapped in DBManager.IQC on both sides.
 * SetSQLs must run before any other member, because every insert, update, select, count and delete
 * reads those fragments, and they start out empty. Read paths create a command from
 * DBManager.dbHelper, attach parameters, and turn each reader row into an object through
 * MapFromReader, which reads eleven columns by position. Insert and Update both use AddParameters,
 * so the p1 to p4 names it adds must match the placeholders in the insert and update fragments.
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
// FentevoMap Class for table 'TaTraceDetail'
// -----------------------------------------------------------------

public class TaTraceDetailMap
{
    /// <summary>
    /// Appended directly after the closing DBManager.IQC of the table name in Insert, so it must
    /// carry everything that follows the table name, including its own leading whitespace.
    /// </summary>
    protected static string InsertProperties = String.Empty;
    /// <summary>
    /// Public so callers can reuse the column list. Its order fixes the positions MapFromReader
    /// reads: Id, TaTraceMasterId, ChangedProperty, OldValue, NewValue.
    /// </summary>
    public static string SelectProperties { get; private set; } = String.Empty;
    /// <summary>
    /// Placed after " SET " in Update and followed directly by PrimaryKeyWhereClause, with the p1
    /// to p4 parameters from AddParameters available to it.
    /// </summary>
    protected static string UpdateProperties = String.Empty;
    /// <summary>
    /// Appended with no separator in Select, Update and Delete, each of which binds only the
    /// parameter named par_Id.
    /// </summary>
    protected static string PrimaryKeyWhereClause = String.Empty;
    protected static string TableName = String.Empty;

    // set SQLs when we get the provider
    public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
    {
        // These are static, so a later call replaces the SQL for every caller of this map in the
        // process.
        InsertProperties = insert;
        SelectProperties = select;
        UpdateProperties = update;
        PrimaryKeyWhereClause = primaryKeyWhereClause;
        TableName = tableName;
    }

    // -----------------------------------------------------------------
    public static string SelectPropertiesWithAlias(string alias)
    {
        // Prefixes the first column and every column that follows a ", " separator. For
        // SelectProperties "Id, OldValue" and alias "d", the result is "d.Id, d.OldValue". A
        // column that follows a comma with no space after it gets no prefix.
        string SelectPropertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return SelectPropertiesWithAlias;
    }


    public static int Insert(TaTraceDetail objTaTraceDetail)
    {
        String strSql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC 
                        + InsertProperties;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = strSql.ToString();

            // Id is not among the parameters added here. ExecuteInsert receives the entity type
            // and supplies the key, which is written onto the passed object before it is returned.
            TaTraceDetailMap.AddParameters(command, objTaTraceDetail);

            Type objType = typeof(TaTraceDetail);
            objTaTraceDetail.Id = DBManager.dbHelper.ExecuteInsert(command, objType);
        }
        return objTaTraceDetail.Id;
    }

    // -----------------------------------------------------------------
    public static int Update(TaTraceDetail objTaTraceDetail)
    {

        string strSql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " 
                        + UpdateProperties + PrimaryKeyWhereClause;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = strSql;

            // The key parameter is added first and the four column values follow, so the command
            // carries five parameters.
            DbParameter par_Id = command.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = objTaTraceDetail.Id;
            command.Parameters.Add(par_Id);
        
            TaTraceDetailMap.AddParameters(command, objTaTraceDetail);

            // Returns the number of rows affected, so 0 means no row had this Id.
            return command.ExecuteNonQuery(); 
        }
    }

    // -----------------------------------------------------------------
    public static TaTraceDetail? Select(int id)
    {
        string strSql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        TaTraceDetail objTaTraceDetail = new TaTraceDetail();
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = strSql;

            DbParameter par_Id = command.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = id;
            command.Parameters.Add(par_Id);

            // SingleRow asks the provider for at most one row. The object created above is
            // replaced by the mapped row, and when no row is found the method returns null instead
            // of that empty object.
            using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
            {
                if (dbReader.HasRows && dbReader.Read())
                {
                    objTaTraceDetail = MapFromReader(dbReader);
                }
                else
                {
                    return null;
                }

            }
        }
        return objTaTraceDetail;
    }

    // -----------------------------------------------------------------
    public static List<TaTraceDetail> SelectAll()
    {
        // Passing null for both arguments selects every row with no parameters.
        return SelectAll(null, null);
    }

    // -----------------------------------------------------------------
    public static List<TaTraceDetail> SelectAll(string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
    {
        string strSql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

        // The clause is appended as given, without PrepareWhereClause, so it must already be final
        // SQL and carry its own WHERE keyword.
        if (cacheWhereClause != null)
            strSql += " " + cacheWhereClause;

        using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
        {

            if (dbParams != null && dbParams.Count > 0)
            {
                // Each DbMapParameter becomes a provider parameter with its name, type and value.
                // PrepareParameter can adjust it through the ref before it joins the command.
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

            List<TaTraceDetail> objTaTraceDetailList = new List<TaTraceDetail>();
            using (DbDataReader? dbReader = dbCommand.ExecuteReader())
            {
                // Rows are mapped in reader order, and a query that matches nothing returns an
                // empty list, not null.
                while (dbReader.HasRows && dbReader.Read())
                {
                    objTaTraceDetailList.Add(MapFromReader(dbReader));
                }
            }
            return objTaTraceDetailList;
        }
    }

    // -----------------------------------------------------------------
    public static List<TaTraceDetail> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
    {
        // Passes zero for both limit and offset, leaving AddOffsetLimitClauses to decide how an
        // unsliced query is written.
        return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    // -----------------------------------------------------------------
    public static List<TaTraceDetail> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset)
    {
        // The where text is prepared first and joined after a single space. Limit and offset are
        // then applied to the whole statement.
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        string strSql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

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

            List<TaTraceDetail> objTaTraceDetailList = new List<TaTraceDetail>();
            using (DbDataReader? dbReader = dbCommand.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                {
                    objTaTraceDetailList.Add(MapFromReader(dbReader));
                }
            }
            return objTaTraceDetailList;
        }
    }
    
    // -----------------------------------------------------------------
    public static List<TaTraceDetail> SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
    {
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    // -----------------------------------------------------------------
    public static List<TaTraceDetail> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit, int offset)
    {
        // The caller supplies the complete statement, select list included. It goes through the
        // same where-clause preparation and offset/limit step. Because MapFromReader reads by
        // position, its first five columns must follow the order of SelectProperties.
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

            List<TaTraceDetail> objTaTraceDetailList = new List<TaTraceDetail>();
            using (DbDataReader? dbReader = dbCommand.ExecuteReader())
            {
                while (dbReader.HasRows && dbReader.Read())
                {
                    objTaTraceDetailList.Add(MapFromReader(dbReader));
                }
            }
            return objTaTraceDetailList;
        }
    }
        
    // -----------------------------------------------------------------
    public static TaTraceDetail? SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
    {
        // Runs the sliced query with limit 1 and offset 0 and returns the first row, or null when
        // none matched.
        var entityList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
        if (entityList != null && entityList.Count > 0)
            return entityList[0];
        return null;
    }

    // -----------------------------------------------------------------
    public static int Count(string sqlWhere, List<DbMapParameter>? dbParams)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        // Counts over the same prepared where clause the select methods use, with the same
        // parameter handling.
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

            // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
            // such as a 64-bit value, and throws OverflowException if the value does not fit.
            int count = Convert.ToInt32(dbCommand.ExecuteScalar());
            return count;
        }
    }

    // -----------------------------------------------------------------
    public static int Delete(TaTraceDetail objTaTraceDetail)
    {
        // Only Id is read from the passed object. Its other properties have no effect on which row
        // is removed.
        string strSql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            command.CommandText = strSql;

            DbParameter par_Id = command.CreateParameter();
            par_Id.DbType = DbType.Int32;
            par_Id.ParameterName = "par_Id";
            par_Id.Value = objTaTraceDetail.Id;
            command.Parameters.Add(par_Id);

            return command.ExecuteNonQuery();
        }
    }

    // -----------------------------------------------------------------
    public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
    {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
        // The prepared where clause alone limits which rows are deleted. The return value is the
        // row count the provider reports.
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
    public static TaTraceDetail MapFromReader(DbDataReader dbReader)
    {
        // Each column is read by position and set only when it is not DB null, so a null column
        // leaves the property at whatever default TaTraceDetail gives it.
        TaTraceDetail objTaTraceDetail = new TaTraceDetail();
        
        if (!dbReader.IsDBNull(0)) objTaTraceDetail.Id = dbReader.GetInt32(0);

        if (!dbReader.IsDBNull(1)) objTaTraceDetail.TaTraceMasterId = dbReader.GetInt32(1);

        // The stored integer is cast to TaChangeProperties without a range check, so a number with
        // no matching member still comes through unchanged.
        if (!dbReader.IsDBNull(2)) objTaTraceDetail.ChangedProperty = (TaChangeProperties)dbReader.GetInt32(2);

        if (!dbReader.IsDBNull(3)) objTaTraceDetail.OldValue = dbReader.GetString(3);

        if (!dbReader.IsDBNull(4)) objTaTraceDetail.NewValue = dbReader.GetString(4);
        
        return objTaTraceDetail;
    }

    // -----------------------------------------------------------------
    public static void AddParameters(FentevoCommand command, TaTraceDetail objTaTraceDetail)
    {
        // The names p1_TaTraceMasterId to p4_NewValue must match the placeholders in
        // InsertProperties and UpdateProperties. Each parameter goes through PrepareParameter by
        // ref before it is added.
        DbParameter par_TaTraceMasterId = command.CreateParameter();
        par_TaTraceMasterId.ParameterName = "p1_TaTraceMasterId";
        par_TaTraceMasterId.DbType = DbType.Int32;
        par_TaTraceMasterId.Value = objTaTraceDetail.TaTraceMasterId;
        DBManager.dbHelper.PrepareParameter(ref par_TaTraceMasterId);
        command.Parameters.Add(par_TaTraceMasterId);

        DbParameter par_ChangedProperty = command.CreateParameter();
        par_ChangedProperty.ParameterName = "p2_ChangedProperty";
        par_ChangedProperty.DbType = DbType.Int32;
        // The enum value itself is assigned, typed as DbType.Int32.
        par_ChangedProperty.Value = objTaTraceDetail.ChangedProperty;
        DBManager.dbHelper.PrepareParameter(ref par_ChangedProperty);
        command.Parameters.Add(par_ChangedProperty);

        DbParameter par_OldValue = command.CreateParameter();
        par_OldValue.ParameterName = "p3_OldValue";
        par_OldValue.DbType = DbType.String;
        // A null string is replaced by DBNull.Value so that the column is written as SQL NULL.
        // ADO.NET providers do not treat a null parameter Value as SQL NULL.
        if(objTaTraceDetail.OldValue!=null)
            par_OldValue.Value = objTaTraceDetail.OldValue;
        else
            par_OldValue.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref par_OldValue);
        command.Parameters.Add(par_OldValue);

        DbParameter par_NewValue = command.CreateParameter();
        par_NewValue.ParameterName = "p4_NewValue";
        par_NewValue.DbType = DbType.String;
        // Same null handling as OldValue: a missing new value is stored as SQL NULL.
        if(objTaTraceDetail.NewValue!=null)
            par_NewValue.Value = objTaTraceDetail.NewValue;
        else
            par_NewValue.Value = DBNull.Value;
        DBManager.dbHelper.PrepareParameter(ref par_NewValue);
        command.Parameters.Add(par_NewValue);
    }
}
