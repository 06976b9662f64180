/*
 * Maps TimeZone objects to rows of one table through static methods that build SQL text, bind
 * parameters and read results. The SQL pieces (insert tail, column list, SET list, key WHERE
 * clause and table name) live in static fields that start empty, so SetSQLs must run before any
 * query method or the statements lack a table and columns. Every read turns rows into objects
 * through MapFromReader, which reads columns by position. Insert and Update bind values through
 * AddParameters, whose p1_…p13_ names the insert and update fragments must reference. Select,
 * Update and Delete bind the key as par_Id, which PrimaryKeyWhereClause must use.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using TimeZone = Fentevo.Domain.TimeZone;


namespace Fentevo.DomainMaps {
/// <summary>
/// All state is static and shared by every caller in the process, so one SetSQLs call changes the
/// SQL used by all later calls.
/// </summary>
public class TimeZoneMap {

	//	Inserts a record into TimeZone based on the object passed in

    protected static string InsertProperties = string.Empty;
    /// <summary>
    /// Holds the column list as text separated by ", "; SelectPropertiesWithAlias relies on that
    /// exact separator, and MapFromReader relies on the column order.
    /// </summary>
    public static string SelectProperties {get; private set;} = string.Empty;
    protected static string UpdateProperties = string.Empty;
    protected static string PrimaryKeyWhereClause = string.Empty;
    protected static string TableName = string.Empty;

    /// <summary>
    /// Overwrites all five fragments at once with no checks; an empty or malformed fragment only
    /// shows up when a statement built from it runs.
    /// </summary>
    public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName) {
        InsertProperties = insert;
        SelectProperties = select;
        UpdateProperties = update;
        PrimaryKeyWhereClause = primaryKeyWhereClause;
        TableName = tableName;
    }

    /// <summary>
    /// Prefixes the alias to the first column and after every ", " separator, e.g. "Id, Name, Code"
    /// with alias "t" becomes "t.Id, t.Name, t.Code"; a list separated by "," alone would get only
    /// its first column prefixed.
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias) {
        string selProp = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        return(selProp);
    }
	public static int Insert(TimeZone objTimeZone) {
        // InsertProperties is appended directly after the table name, which is wrapped in
        // DBManager.IQC on both sides, so the fragment must start with its own space and carry the
        // column list and the values with the p1_…p13_ names.
        string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties; 
        using (var command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            AddParameters(command, objTimeZone);
            // The key returned by ExecuteInsert is written back into the caller's object as well
            // as returned, so the same object can be passed to Update or Delete afterwards.
            objTimeZone.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TimeZone));
        }
        return(objTimeZone.Id); 
    }

	// Update a record in TimeZone based on the object passed in
	
	public static int Update(TimeZone objTimeZone) {
        // Nothing separates UpdateProperties from PrimaryKeyWhereClause, so the WHERE fragment
        // must begin with its own space and compare the key to par_Id.
        string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            // The key parameter is added before the thirteen field parameters from AddParameters.
            DbParameter parId = command.CreateParameter();
            parId.DbType = DbType.Int32;
            parId.ParameterName = "par_Id";
            parId.Value = objTimeZone.Id;
            command.Parameters.Add(parId);                    				
            AddParameters(command, objTimeZone);

            // The count of changed rows is returned as is; 0 means no row had this Id.
            int rowsAffected = command.ExecuteNonQuery();
            return(rowsAffected);
        }
    }

	//	SELECT returning a TimeZone object, populated with a record pulled from TimeZone based on the Primary key(s)
	
	public static TimeZone? Select(int id) {
        // Uses the same key WHERE fragment and par_Id name as Update and Delete.
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            DbParameter parId = command.CreateParameter();
            parId.DbType = DbType.Int32;
            parId.ParameterName = "par_Id";
            parId.Value = id;
            command.Parameters.Add(parId);                    				

            // This placeholder is replaced by the mapped row or discarded when no row is found, so
            // callers get null rather than an empty object.
            var timeZone = new TimeZone(); 

            // SingleRow tells the provider that only one row is wanted; only the first row is read
            // even if the key matched more.
            using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow)) {
                if (dbReader.HasRows && dbReader.Read())
                    timeZone = MapFromReader(dbReader);
                else
                    return null;
            }
            
            return timeZone;
        }
    }

	//	SELECTALL returning a List of TimeZone objects, populated with records 
	//	pulled from TimeZone
	
	public static List<TimeZone> SelectAll(bool includeDeleted) {
        // Passing null for both leaves the query with no extra filter beyond the optional Deleted
        // check.
        return(SelectAll(includeDeleted, null, null));
    }

	public static List<TimeZone> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null) {
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC; 
        if (cacheWhereClause != null)
            sql += " " + cacheWhereClause; 

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
            
            // The filter keeps only rows whose Deleted equals false, bound as a parameter named
            // "deleted".
            if (!includeDeleted) {
                sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                var parDeleted = command.CreateParameter();
                parDeleted.ParameterName = "deleted";
                parDeleted.DbType = DbType.Boolean;
                parDeleted.Value = false;
                DBManager.dbHelper.PrepareParameter(ref parDeleted);
                command.Parameters.Add(parDeleted);                    				
            }

            if (dbParams != null && dbParams.Count > 0) {
                foreach (var param in dbParams) {
                    var parDbParam = command.CreateParameter();
                    parDbParam.ParameterName = param.Name;
                    parDbParam.DbType = param.ParamType;
                    parDbParam.Value = param.Value;
                    DBManager.dbHelper.PrepareParameter(ref parDbParam);
                    command.Parameters.Add(parDbParam);
                }
            }

            // CommandText is assigned only here because the Deleted filter above may still extend
            // sql after the command is created.
            command.CommandText = sql;
    		var rtList = new List<TimeZone>();
            
            using (DbDataReader dbReader = command.ExecuteReader()) {
                // An empty result gives an empty list, never null; the loop stops once Read
                // returns false.
                while (dbReader.HasRows && dbReader.Read()) 
                    rtList.Add(MapFromReader(dbReader));
            }
            
            return rtList;
        }
    }	

	public static List<TimeZone> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams) {
        // Passes 0 for both limit and offset; AddOffsetLimitClauses decides what those zeros mean
        // for the statement.
        return(SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0));
    }

	public static List<TimeZone> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset) {
        // The caller's filter goes through PrepareWhereClause first. Paging clauses are then added
        // to the whole statement, so they follow the filter text.
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere); 
        string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere; 
        sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset); 

        using (var command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            if (dbParams != null && dbParams.Count > 0) {
                foreach (var param in dbParams) {
                    var parDbParam = command.CreateParameter();
                    parDbParam.ParameterName = param.Name;
                    parDbParam.DbType = param.ParamType;
                    parDbParam.Value = param.Value;
                    DBManager.dbHelper.PrepareParameter(ref parDbParam);
                    command.Parameters.Add(parDbParam);
                }
            }

    		var rtList = new List<TimeZone>();
            
            using (var dbReader = command.ExecuteReader()) {
                while (dbReader.HasRows && dbReader.Read()) 
                    rtList.Add(MapFromReader(dbReader));
            }
            
            return rtList;
        }
    }	

	public static List<TimeZone> SelectAllCustom(string sql, List<DbMapParameter> dbParams) {
        return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }
    
	/// <summary>
	/// Runs a complete caller-written statement and ignores TableName and SelectProperties. Its
	/// rows still pass through MapFromReader, so its columns must follow the same fourteen-column
	/// order.
	/// </summary>
	public static List<TimeZone> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset) {
  		string mySql = sql; 

        // This has to be done because of potentially missing WHERE clause 
        mySql = DBManager.dbHelper.PrepareWhereClause(mySql); 

        // Add OFFSET and LIMIT to the SQL 
        mySql = DBManager.dbHelper.AddOffsetLimitClauses(mySql, limit, offset); 

        using (var command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = mySql;
            if (dbParams != null && dbParams.Count > 0) {
                foreach (var param in dbParams) {
                    var parDbParam = command.CreateParameter();
                    parDbParam.ParameterName = param.Name;
                    parDbParam.DbType = param.ParamType;
                    parDbParam.Value = param.Value;
                    DBManager.dbHelper.PrepareParameter(ref parDbParam);
                    command.Parameters.Add(parDbParam);
                }
            }

    		var rtList = new List<TimeZone>();
            
            using (var dbReader = command.ExecuteReader()) {
                while (dbReader.HasRows && dbReader.Read()) 
                    rtList.Add(MapFromReader(dbReader));
            }
            return rtList;
        }
    }	

    public static TimeZone? SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams) {
        // Asks for at most one row at offset 0; unless sqlWhere sets an order, which row comes
        // first is up to the database.
        var rtList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0); 
        if (rtList != null && rtList.Count > 0)
            return(rtList[0]);
        else
            return null;
    }

	//	COUNT records in TimeZone 

	public static int Count(string sqlWhere, List<DbMapParameter> dbParams) {
        // The filter text is prepared the same way as in SlicedSelectAllWhere, so a where fragment
        // written for one works for the other.
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere); 
        string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere; 
        using (var command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            if (dbParams != null && dbParams.Count > 0) {
                foreach (var param in dbParams) {
                    var parDbParam = command.CreateParameter();
                    parDbParam.ParameterName = param.Name;
                    parDbParam.DbType = param.ParamType;
                    parDbParam.Value = param.Value;
                    DBManager.dbHelper.PrepareParameter(ref parDbParam);
                    command.Parameters.Add(parDbParam);
                }
            }

            // ExecuteScalar returns the single count value as an object, which Convert.ToInt32
            // turns into the int result.
            var count = Convert.ToInt32(command.ExecuteScalar());
            return count;
        }
    }

	//	DELETE from TimeZone based on the object passed in
	
	public static int Delete(TimeZone objTimeZone) {
        // Removes the row outright rather than setting Deleted; only the object's Id is used.
        string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            DbParameter parId = command.CreateParameter();
            parId.DbType = DbType.Int32;
            parId.ParameterName = "par_Id";
            parId.Value = objTimeZone.Id;
            command.Parameters.Add(parId);

            int rowsAffected = command.ExecuteNonQuery();
            return(rowsAffected);
        }
    }

	/// <summary>
	/// Removes every row matching the prepared filter and returns how many were removed; the filter
	/// text decides the scope, so a filter that matches everything removes all rows.
	/// </summary>
	public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams) {
        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere); 
        string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere; 
        using (var command = DBManager.dbHelper.CreateCommand()) {
            command.CommandText = sql;
            if (dbParams != null && dbParams.Count > 0) {
                foreach (var param in dbParams) {
                    var parDbParam = command.CreateParameter();
                    parDbParam.ParameterName = param.Name;
                    parDbParam.DbType = param.ParamType;
                    parDbParam.Value = param.Value;
                    DBManager.dbHelper.PrepareParameter(ref parDbParam);
                    command.Parameters.Add(parDbParam);
                }
            }

            var rowsAffected = Convert.ToInt32(command.ExecuteNonQuery());
            return rowsAffected;
        }
    }
    


	//	Map results from TimeZone SQLs into the TimeZone object

	public static TimeZone MapFromReader(DbDataReader dbReader) {
        // Columns are read by position: 0 Id, 1 Deleted, 2 Name, 3 Code, 4 UTCOffset, 5 DSTDelta,
        // 6–9 DST start month, week, day and time, 10–13 DST end month, week, day and time. A NULL
        // column leaves that property at the value a new TimeZone has.
        var mappedObj = new TimeZone();
        if (!dbReader.IsDBNull(0))
            mappedObj.Id = dbReader.GetInt32(0);
        // Deleted is read with GetValue and Convert.ToBoolean, so a numeric column also maps, e.g.
        // 1 gives true and 0 gives false.
        if (!dbReader.IsDBNull(1))mappedObj.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

        if (!dbReader.IsDBNull(2))
            mappedObj.Name = dbReader.GetString(2);

        if (!dbReader.IsDBNull(3))
            mappedObj.Code = dbReader.GetString(3);

        if (!dbReader.IsDBNull(4))
            mappedObj.UTCOffset = dbReader.GetInt32(4);

        if (!dbReader.IsDBNull(5))
            mappedObj.DSTDelta = dbReader.GetInt32(5);

        if (!dbReader.IsDBNull(6))
            mappedObj.DSTStartMonth = dbReader.GetInt32(6);

        if (!dbReader.IsDBNull(7))
            mappedObj.DSTStartWeek = dbReader.GetInt32(7);

        if (!dbReader.IsDBNull(8))
            mappedObj.DSTStartDay = dbReader.GetInt32(8);

        if (!dbReader.IsDBNull(9))
            mappedObj.DSTStartTime = dbReader.GetInt32(9);

        if (!dbReader.IsDBNull(10))
            mappedObj.DSTEndMonth = dbReader.GetInt32(10);

        if (!dbReader.IsDBNull(11))
            mappedObj.DSTEndWeek = dbReader.GetInt32(11);

        if (!dbReader.IsDBNull(12))
            mappedObj.DSTEndDay = dbReader.GetInt32(12);

        if (!dbReader.IsDBNull(13))
            mappedObj.DSTEndTime = dbReader.GetInt32(13);
        return(mappedObj);
    }   

    /// <summary>
    /// Binds thirteen parameters, p1_Deleted through p13_DSTEndTime, in a fixed order. Each passes
    /// through PrepareParameter before it is added. Insert and Update share this method, so their
    /// SQL fragments must use these exact names.
    /// </summary>
    public static void AddParameters(FentevoCommand command, TimeZone objTimeZone) {
        var par1_Deleted = command.CreateParameter();
        par1_Deleted.ParameterName = "p1_Deleted";
        // Deleted uses DBManager.DbBoolType here, while the filter in SelectAll uses
        // DbType.Boolean.
        par1_Deleted.DbType = DBManager.DbBoolType;
        par1_Deleted.Value = objTimeZone.Deleted; 
        DBManager.dbHelper.PrepareParameter(ref par1_Deleted);
        command.Parameters.Add(par1_Deleted);

        var par2_Name = command.CreateParameter();
        par2_Name.ParameterName = "p2_Name";
        par2_Name.DbType = DbType.String;
        // A null string is sent as DBNull.Value so the column is stored as SQL NULL; the same rule
        // applies to Code below.
        if (objTimeZone.Name != null)
            par2_Name.Value = objTimeZone.Name;
        else
            par2_Name.Value = DBNull.Value;

        DBManager.dbHelper.PrepareParameter(ref par2_Name);
        command.Parameters.Add(par2_Name);

        var par3_Code = command.CreateParameter();
        par3_Code.ParameterName = "p3_Code";
        par3_Code.DbType = DbType.String;
        if (objTimeZone.Code != null)
            par3_Code.Value = objTimeZone.Code;
        else
            par3_Code.Value = DBNull.Value;

        DBManager.dbHelper.PrepareParameter(ref par3_Code);
        command.Parameters.Add(par3_Code);

        // The integer fields are bound straight from the object with no null check.
        var par4_UTCOffset = command.CreateParameter();
        par4_UTCOffset.ParameterName = "p4_UTCOffset";
        par4_UTCOffset.DbType = DbType.Int32;
        par4_UTCOffset.Value = objTimeZone.UTCOffset; 
        DBManager.dbHelper.PrepareParameter(ref par4_UTCOffset);
        command.Parameters.Add(par4_UTCOffset);

        var par5_DSTDelta = command.CreateParameter();
        par5_DSTDelta.ParameterName = "p5_DSTDelta";
        par5_DSTDelta.DbType = DbType.Int32;
        par5_DSTDelta.Value = objTimeZone.DSTDelta; 
        DBManager.dbHelper.PrepareParameter(ref par5_DSTDelta);
        command.Parameters.Add(par5_DSTDelta);

        var par6_DSTStartMonth = command.CreateParameter();
        par6_DSTStartMonth.ParameterName = "p6_DSTStartMonth";
        par6_DSTStartMonth.DbType = DbType.Int32;
        par6_DSTStartMonth.Value = objTimeZone.DSTStartMonth; 
        DBManager.dbHelper.PrepareParameter(ref par6_DSTStartMonth);
        command.Parameters.Add(par6_DSTStartMonth);

        var par7_DSTStartWeek = command.CreateParameter();
        par7_DSTStartWeek.ParameterName = "p7_DSTStartWeek";
        par7_DSTStartWeek.DbType = DbType.Int32;
        par7_DSTStartWeek.Value = objTimeZone.DSTStartWeek; 
        DBManager.dbHelper.PrepareParameter(ref par7_DSTStartWeek);
        command.Parameters.Add(par7_DSTStartWeek);

        var par8_DSTStartDay = command.CreateParameter();
        par8_DSTStartDay.ParameterName = "p8_DSTStartDay";
        par8_DSTStartDay.DbType = DbType.Int32;
        par8_DSTStartDay.Value = objTimeZone.DSTStartDay; 
        DBManager.dbHelper.PrepareParameter(ref par8_DSTStartDay);
        command.Parameters.Add(par8_DSTStartDay);

        var par9_DSTStartTime = command.CreateParameter();
        par9_DSTStartTime.ParameterName = "p9_DSTStartTime";
        par9_DSTStartTime.DbType = DbType.Int32;
        par9_DSTStartTime.Value = objTimeZone.DSTStartTime; 
        DBManager.dbHelper.PrepareParameter(ref par9_DSTStartTime);
        command.Parameters.Add(par9_DSTStartTime);

        var par10_DSTEndMonth = command.CreateParameter();
        par10_DSTEndMonth.ParameterName = "p10_DSTEndMonth";
        par10_DSTEndMonth.DbType = DbType.Int32;
        par10_DSTEndMonth.Value = objTimeZone.DSTEndMonth; 
        DBManager.dbHelper.PrepareParameter(ref par10_DSTEndMonth);
        command.Parameters.Add(par10_DSTEndMonth);

        var par11_DSTEndWeek = command.CreateParameter();
        par11_DSTEndWeek.ParameterName = "p11_DSTEndWeek";
        par11_DSTEndWeek.DbType = DbType.Int32;
        par11_DSTEndWeek.Value = objTimeZone.DSTEndWeek; 
        DBManager.dbHelper.PrepareParameter(ref par11_DSTEndWeek);
        command.Parameters.Add(par11_DSTEndWeek);

        var par12_DSTEndDay = command.CreateParameter();
        par12_DSTEndDay.ParameterName = "p12_DSTEndDay";
        par12_DSTEndDay.DbType = DbType.Int32;
        par12_DSTEndDay.Value = objTimeZone.DSTEndDay; 
        DBManager.dbHelper.PrepareParameter(ref par12_DSTEndDay);
        command.Parameters.Add(par12_DSTEndDay);

        // This is the last of the thirteen parameters; adding or removing a column means changing
        // this list, the SQL fragments and MapFromReader together.
        var par13_DSTEndTime = command.CreateParameter();
        par13_DSTEndTime.ParameterName = "p13_DSTEndTime";
        par13_DSTEndTime.DbType = DbType.Int32;
        par13_DSTEndTime.Value = objTimeZone.DSTEndTime; 
        DBManager.dbHelper.PrepareParameter(ref par13_DSTEndTime);
        command.Parameters.Add(par13_DSTEndTime);

	}

}
}
