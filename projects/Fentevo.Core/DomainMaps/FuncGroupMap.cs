/*
 * Loads and stores FuncGroup rows through SQL assembled from static fragments that SetSQLs
 * supplies, so that call has to come first. Each operation takes a command from
 * DBManager.dbHelper, binds values as DbParameters and executes it. Readers are turned into
 * FuncGroup objects by MapFromReader, which depends on column order. Writes share AddParameters
 * for every column except the key. Keyed reads, updates and deletes bind that key as par_Id.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;


namespace Fentevo.DomainMaps
{
public class FuncGroupMap
{

	/// <summary>
	/// Empty until SetSQLs runs. Every statement below concatenates these values, including the
	/// table name quoted with DBManager.IQC.
	/// </summary>
	protected static string InsertProperties = string.Empty;
	public static String SelectProperties { get; private set; } = string.Empty;
    
	protected static String UpdateProperties = string.Empty;
    

    protected static String PrimaryKeyWhereClause= string.Empty;
    protected static String TableName = string.Empty;

    
    /// <summary>
    /// Overwrites all five static fragments at once, and the new values apply to every later call
    /// from any caller.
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
    /// Adds the alias before every column, for example "Id, Deleted, Name" with alias "fg" becomes
    /// "fg.Id, fg.Deleted, fg.Name". Columns separated by a comma without a following space do not
    /// get the alias.
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias)
    {
	    string selectWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
	    return selectWithAlias;
    }
	
	/// <summary>
	/// The insert fragment must reference p1_Deleted through p4_GenerateEventId. The key is not
	/// bound but is returned by ExecuteInsert.
	/// </summary>
	public static int Insert(FuncGroup objFuncGroup)
	{
		string sql = $"INSERT INTO {DBManager.IQC}{TableName}{DBManager.IQC}" + InsertProperties;
			   
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;
			 
			AddParameters(command, objFuncGroup);
			// The generated key is stored on the caller's object as well as returned.
			objFuncGroup.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(FuncGroup));
		}
		return objFuncGroup.Id;
	}

	/// <summary>
	/// Binds the key as par_Id and then the four data columns, and returns how many rows
	/// ExecuteNonQuery reports as changed.
	/// </summary>
	public static Int32 Update(FuncGroup objFuncGroup)
	{
		string sql = $"UPDATE {DBManager.IQC}{TableName}{DBManager.IQC}"+
		             $" SET {UpdateProperties}" +
		             $"{PrimaryKeyWhereClause}";
		
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;

			// The key parameter is added first. Providers that match parameters by position need
			// the placeholders in the update and key fragments in this same order.
			DbParameter par_Id = command.CreateParameter();
			par_Id.DbType = DbType.Int32;
			par_Id.ParameterName = "par_Id";
			par_Id.Value = objFuncGroup.Id;
			command.Parameters.Add(par_Id);
			AddParameters(command, objFuncGroup);
			return command.ExecuteNonQuery();
		}
	}


	/// <summary>
	/// Returns the single row with the given key, or null when the reader has none.
	/// </summary>
	public static FuncGroup Select(int id)
	{
		string sql = $"SELECT {SelectProperties}" +
		             $" FROM {DBManager.IQC}{TableName}{DBManager.IQC}"+
		             $"{PrimaryKeyWhereClause}";
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;

			DbParameter par_Id = command.CreateParameter();
			par_Id.DbType = DbType.Int32;
			par_Id.ParameterName = "par_Id";
			par_Id.Value = id;
			command.Parameters.Add(par_Id);
			FuncGroup objFuncGroup = new FuncGroup();
			// The placeholder FuncGroup is discarded either way: it is replaced by the mapped row
			// or the method returns null.
			using (var dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
			{
				if (dbReader.HasRows && dbReader.Read())
					objFuncGroup = MapFromReader(dbReader);
				else
					return null;
			}
			return objFuncGroup;
		}
	}

	/// <summary>
	/// Calls the full overload with no cache clause and no parameters.
	/// </summary>
	public static List<FuncGroup> SelectAll(bool includeDeleted)
	{
		return SelectAll(includeDeleted, null, null);
	}
	/// <summary>
	/// The soft-delete filter is joined with "and" when cacheWhereClause is given, which then
	/// carries its own WHERE.
	/// </summary>
	public static List<FuncGroup> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
	{
		// A non-null cacheWhereClause is appended as is and must supply its own WHERE.
		string sql = $"SELECT {SelectProperties}" +
			$" FROM {DBManager.IQC}{TableName}{DBManager.IQC}";
			if (cacheWhereClause != null)
				sql += " " + cacheWhereClause;

		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			if (!includeDeleted)
			{
				// The condition here is written the other way round from the item map, but it
				// gives the same result. A non-blank clause gets " and", and a null or blank one
				// gets " where". The bound value false keeps rows whose Deleted flag is false.
				sql += (!string.IsNullOrWhiteSpace(cacheWhereClause) ? " and" : " where") + $" Deleted={DBManager.DbParamChar}deleted";
				DbParameter deleted = command.CreateParameter();
				deleted.ParameterName = "deleted";
				deleted.DbType = DbType.Boolean;
				deleted.Value = false;
				DBManager.dbHelper.PrepareParameter(ref deleted);
				command.Parameters.Add(deleted);
			}
			
			// Binds caller values for placeholders used by cacheWhereClause, and does nothing when
			// the list is null or empty.
			if (dbParams != null && dbParams.Count > 0)
			{
				foreach (DbMapParameter dbParam in dbParams)
				{
					DbParameter param = command.CreateParameter();
					param.ParameterName = dbParam.Name;
					param.DbType = dbParam.ParamType;
					param.Value = dbParam.Value;
					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}
			}

			// The text is assigned only after the optional filter has been appended.
			command.CommandText = sql;
			List<FuncGroup> listFuncGroup = new List<FuncGroup>();
			using (var dbReader = command.ExecuteReader())
			{
				// Maps each row in turn, so no match yields an empty list.
				while (dbReader.HasRows && dbReader.Read())
					listFuncGroup.Add(MapFromReader(dbReader));
			}
			return listFuncGroup;
		}
	}

	public static List<FuncGroup> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
	{
		return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
	}

	/// <summary>
	/// The clause is prepared by PrepareWhereClause and placed after the quoted table name.
	/// AddOffsetLimitClauses then applies limit and offset, and SelectAllWhere uses 0 for both.
	/// </summary>
	public static List<FuncGroup> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
	{
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string sql = $"SELECT {SelectProperties}" +
		             $" FROM {DBManager.IQC}{TableName}{DBManager.IQC}"+
		             $" {sqlWhere}";
		sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;
			
			if (dbParams != null && dbParams.Count > 0)
			{
				foreach (DbMapParameter dbParam in dbParams)
				{
					DbParameter param = command.CreateParameter();
					param.ParameterName = dbParam.Name;
					param.DbType = dbParam.ParamType;
					param.Value = dbParam.Value;
					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}
			}
			
			List<FuncGroup> listFuncGroup = new List<FuncGroup>();
			using (var dbReader = command.ExecuteReader())
			{
				while (dbReader.HasRows && dbReader.Read())
					listFuncGroup.Add(MapFromReader(dbReader));
			}
			return listFuncGroup;
		}
	}
	
	public static List<FuncGroup> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
	{
		return SlicedSelectAllCustom(sql, dbParams, 0, 0);
	}
	
	/// <summary>
	/// Runs a caller-written statement through the same preparation and slicing. Its columns must
	/// match MapFromReader's positions.
	/// </summary>
	public static List<FuncGroup> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
	{
		string sqlStatement = sql;
		sqlStatement = DBManager.dbHelper.PrepareWhereClause(sqlStatement);
		sqlStatement = DBManager.dbHelper.AddOffsetLimitClauses(sqlStatement, limit, offset);
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sqlStatement;
			
			if (dbParams != null && dbParams.Count > 0)
			{
				foreach (DbMapParameter dbParam in dbParams)
				{
					DbParameter param = command.CreateParameter();
					param.ParameterName = dbParam.Name;
					param.DbType = dbParam.ParamType;
					param.Value = dbParam.Value;
					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}
			}

			List<FuncGroup> listFuncGroup = new List<FuncGroup>();
			using (var dbReader = command.ExecuteReader())
			{
				while (dbReader.HasRows && dbReader.Read())
					listFuncGroup.Add(MapFromReader(dbReader));
			}
			return listFuncGroup;
		}
	}
	
	/// <summary>
	/// Returns the first row of a limit-1 slice, or null if the slice is empty.
	/// </summary>
	public static FuncGroup SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
	{
		var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
		if (list != null && list.Count > 0) return list[0];
		return null;
	}

	/// <summary>
	/// Returns the number of matching rows. Deleted rows are counted unless the where clause
	/// excludes them.
	/// </summary>
	public static int Count (string sqlWhere, List<DbMapParameter> dbParams)
	{
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string sql = $"SELECT count(*) FROM {DBManager.IQC}{TableName}{DBManager.IQC}"+
		             $" {sqlWhere}";
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;
			
			if (dbParams != null && dbParams.Count > 0)
			{
				foreach (DbMapParameter dbParam in dbParams)
				{
					DbParameter param = command.CreateParameter();
					param.ParameterName = dbParam.Name;
					param.DbType = dbParam.ParamType;
					param.Value = dbParam.Value;
					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}
			}

			// The scalar is converted to int whatever numeric type the provider gives for
			// count(*).
			int res = Convert.ToInt32(command.ExecuteScalar());
			
			return res;
		}
	}

	/// <summary>
	/// Physically deletes by Id, ignoring every other field of the object.
	/// </summary>
	public static int Delete (FuncGroup objFuncGroup)
	{
        string sql = $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC}"+
                     $"{PrimaryKeyWhereClause}";
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;

			DbParameter par_Id = command.CreateParameter();
			par_Id.DbType = DbType.Int32;
			par_Id.ParameterName = "par_Id";
			par_Id.Value = objFuncGroup.Id;
			command.Parameters.Add(par_Id);
			return command.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// Removes all rows the prepared clause matches and returns the count from ExecuteNonQuery.
	/// </summary>
	public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
	{
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string sql = $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;
			
			if (dbParams != null && dbParams.Count > 0)
			{
				foreach (DbMapParameter dbParam in dbParams)
				{
					DbParameter param = command.CreateParameter();
					param.ParameterName = dbParam.Name;
					param.DbType = dbParam.ParamType;
					param.Value = dbParam.Value;
					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}
			}

			int res = Convert.ToInt32(command.ExecuteNonQuery());
			
			return res;
		}
	}

	/// <summary>
	/// Columns are read by position: Id, Deleted, Name, RequireDescription, GenerateEventId. Any
	/// NULL column keeps the default from the new FuncGroup.
	/// </summary>
	public static FuncGroup MapFromReader (DbDataReader dbReader)
	{
		FuncGroup objFuncGroup = new FuncGroup();
		if (!dbReader.IsDBNull(0))
			objFuncGroup.Id = dbReader.GetInt32(0);
		if (!dbReader.IsDBNull(1))
			objFuncGroup.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
		if (!dbReader.IsDBNull(2))
			objFuncGroup.Name = dbReader.GetString(2);
		if (!dbReader.IsDBNull(3))
			objFuncGroup.RequireDescription = Convert.ToBoolean(dbReader.GetValue(3));
		if (!dbReader.IsDBNull(4))
			objFuncGroup.GenerateEventId = dbReader.GetInt32(4);

		return objFuncGroup;
	}

	/// <summary>
	/// Binds p1_Deleted through p4_GenerateEventId for the insert and update fragments. Both
	/// boolean columns use DBManager.DbBoolType, and every parameter passes through
	/// PrepareParameter.
	/// </summary>
	public static void AddParameters(FentevoCommand command, FuncGroup objFuncGroup)
	{
		DbParameter p1_Deleted = command.CreateParameter();
		p1_Deleted.ParameterName = "p1_Deleted";
		p1_Deleted.DbType = DBManager.DbBoolType;
		p1_Deleted.Value = objFuncGroup.Deleted;
		DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
		command.Parameters.Add(p1_Deleted);
		DbParameter p2_Name = command.CreateParameter();
		p2_Name.ParameterName = "p2_Name";
		p2_Name.DbType = DbType.String;
		// A parameter whose Value is null is treated by ADO.NET as not supplied rather than as SQL
		// NULL, so a null Name is sent as DBNull.Value.
		if (objFuncGroup.Name != null)
			p2_Name.Value = objFuncGroup.Name;
		else
			p2_Name.Value = DBNull.Value;
		DBManager.dbHelper.PrepareParameter(ref p2_Name);
		command.Parameters.Add(p2_Name);
		DbParameter p3_RequireDescription = command.CreateParameter();
		p3_RequireDescription.ParameterName = "p3_RequireDescription";
		p3_RequireDescription.DbType = DBManager.DbBoolType;
		p3_RequireDescription.Value = objFuncGroup.RequireDescription;
		DBManager.dbHelper.PrepareParameter(ref p3_RequireDescription);
		command.Parameters.Add(p3_RequireDescription);
		DbParameter p4_GenerateEventId = command.CreateParameter();
		p4_GenerateEventId.ParameterName = "p4_GenerateEventId";
		p4_GenerateEventId.DbType = DbType.Int32;
		p4_GenerateEventId.Value = objFuncGroup.GenerateEventId;
		DBManager.dbHelper.PrepareParameter(ref p4_GenerateEventId);
		command.Parameters.Add(p4_GenerateEventId);
	}
}
}
