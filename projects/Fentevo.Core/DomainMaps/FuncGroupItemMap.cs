/*
 * Reads and writes FuncGroupItem rows with hand-built SQL, using five static SQL fragments that
 * SetSQLs fills in. Every method builds its statement from those fragments and the identifier
 * quote DBManager.IQC, gets a command from DBManager.dbHelper, binds values as DbParameters, and
 * runs it. Rows come back through MapFromReader, which reads columns by position. Insert and
 * Update share AddParameters for the non-key columns. Update, Select and Delete bind the key
 * separately as par_Id.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;


namespace Fentevo.DomainMaps
{
public class FuncGroupItemMap
{

	/// <summary>
	/// These fragments start empty and change only in SetSQLs. Every query method splices them into
	/// its SQL, so SetSQLs must run before any query, or the statements will lack a table name and
	/// column lists.
	/// </summary>
	protected static string InsertProperties = string.Empty;
	public static String SelectProperties { get; private set; } = string.Empty;
    
	protected static String UpdateProperties = string.Empty;
    

    protected static String PrimaryKeyWhereClause= string.Empty;
    protected static String TableName = string.Empty;

    
    /// <summary>
    /// All five values are static, so one call sets them for every caller in the process. Each call
    /// replaces all five together.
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
    /// Prefixes each column with the alias, for example SelectProperties "Id, Deleted, Function"
    /// with alias "g" gives "g.Id, g.Deleted, g.Function". Only the exact separator ", " is
    /// rewritten, so a list joined by a bare comma gets the alias on its first column alone.
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias)
    {
	    string selectWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
	    return selectWithAlias;
    }
	
	/// <summary>
	/// InsertProperties must hold the column list and VALUES part naming p1_Deleted to
	/// p5_FuncGroupId, since AddParameters binds those names and no Id. The Id comes from the
	/// database instead.
	/// </summary>
	public static int Insert(FuncGroupItem objFuncGroupItem)
	{
		string sql = $"INSERT INTO {DBManager.IQC}{TableName}{DBManager.IQC}" + InsertProperties;
			   
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;
			 
			AddParameters(command, objFuncGroupItem);
			// The id returned by ExecuteInsert is written back into the passed object, so the
			// caller's instance holds the new key after the call.
			objFuncGroupItem.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(FuncGroupItem));
		}
		return objFuncGroupItem.Id;
	}

	/// <summary>
	/// Returns the affected row count from ExecuteNonQuery, so 0 means no row matched the Id.
	/// </summary>
	public static Int32 Update(FuncGroupItem objFuncGroupItem)
	{
		string sql = $"UPDATE {DBManager.IQC}{TableName}{DBManager.IQC}"+
		             $" SET {UpdateProperties}" +
		             $"{PrimaryKeyWhereClause}";
		
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;

			// par_Id is added before the p1 to p5 parameters. With a provider that binds by
			// position rather than by name, the placeholders in UpdateProperties and
			// PrimaryKeyWhereClause must appear in that same order.
			DbParameter par_Id = command.CreateParameter();
			par_Id.DbType = DbType.Int32;
			par_Id.ParameterName = "par_Id";
			par_Id.Value = objFuncGroupItem.Id;
			command.Parameters.Add(par_Id);
			AddParameters(command, objFuncGroupItem);
			return command.ExecuteNonQuery();
		}
	}


	/// <summary>
	/// Looks up one row by key and returns null when no row matches.
	/// </summary>
	public static FuncGroupItem Select(int id)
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
			FuncGroupItem objFuncGroupItem = new FuncGroupItem();
			// SingleRow asks the provider for at most one row. The FuncGroupItem created above is
			// replaced by the mapped row, or the method returns null.
			using (var dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
			{
				if (dbReader.HasRows && dbReader.Read())
					objFuncGroupItem = MapFromReader(dbReader);
				else
					return null;
			}
			return objFuncGroupItem;
		}
	}

	/// <summary>
	/// Passes explicit nulls to reach the three-argument overload, which then runs with no extra
	/// clause and no extra parameters.
	/// </summary>
	public static List<FuncGroupItem> SelectAll(bool includeDeleted)
	{
		return SelectAll(includeDeleted, null, null);
	}
	/// <summary>
	/// When includeDeleted is false the soft-delete filter is appended with its own "where", or
	/// with "and" after a cacheWhereClause, which then holds the WHERE.
	/// </summary>
	public static List<FuncGroupItem> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
	{
		string sql = $"SELECT {SelectProperties}" +
			$" FROM {DBManager.IQC}{TableName}{DBManager.IQC}";
			// cacheWhereClause is appended verbatim, so it must carry its own WHERE keyword and
			// any parameter placeholders it needs.
			if (cacheWhereClause != null)
				sql += " " + cacheWhereClause;

		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			if (!includeDeleted)
			{
				// The SQL text uses the DbParamChar prefix, while the parameter is named "deleted"
				// without it. Its value is fixed at false, so this branch keeps only rows not
				// marked deleted.
				sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + $" Deleted={DBManager.DbParamChar}deleted";
				DbParameter deleted = command.CreateParameter();
				deleted.ParameterName = "deleted";
				deleted.DbType = DbType.Boolean;
				deleted.Value = false;
				DBManager.dbHelper.PrepareParameter(ref deleted);
				command.Parameters.Add(deleted);
			}
			
			// Values for placeholders inside cacheWhereClause are bound here. A null or empty list
			// adds nothing.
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

			// CommandText is set only now because the deleted-filter branch may still have
			// extended sql.
			command.CommandText = sql;
			List<FuncGroupItem> listFuncGroupItem = new List<FuncGroupItem>();
			using (var dbReader = command.ExecuteReader())
			{
				// Each row read is mapped and appended, and an empty result gives an empty list,
				// never null.
				while (dbReader.HasRows && dbReader.Read())
					listFuncGroupItem.Add(MapFromReader(dbReader));
			}
			return listFuncGroupItem;
		}
	}

	public static List<FuncGroupItem> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
	{
		return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
	}

	/// <summary>
	/// The where clause goes through PrepareWhereClause before it is placed after the table name.
	/// The finished statement is then passed to AddOffsetLimitClauses with limit and offset.
	/// SelectAllWhere passes 0 for both.
	/// </summary>
	public static List<FuncGroupItem> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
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
			
			List<FuncGroupItem> listFuncGroupItem = new List<FuncGroupItem>();
			using (var dbReader = command.ExecuteReader())
			{
				while (dbReader.HasRows && dbReader.Read())
					listFuncGroupItem.Add(MapFromReader(dbReader));
			}
			return listFuncGroupItem;
		}
	}
	
	public static List<FuncGroupItem> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
	{
		return SlicedSelectAllCustom(sql, dbParams, 0, 0);
	}
	
	/// <summary>
	/// The caller supplies the whole statement, which gets the same PrepareWhereClause and
	/// offset/limit handling. Its select list must put columns in MapFromReader's order.
	/// </summary>
	public static List<FuncGroupItem> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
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

			List<FuncGroupItem> listFuncGroupItem = new List<FuncGroupItem>();
			using (var dbReader = command.ExecuteReader())
			{
				while (dbReader.HasRows && dbReader.Read())
					listFuncGroupItem.Add(MapFromReader(dbReader));
			}
			return listFuncGroupItem;
		}
	}
	
	/// <summary>
	/// Asks for a slice with limit 1 and offset 0 and returns the first element, or null when
	/// nothing matched.
	/// </summary>
	public static FuncGroupItem SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
	{
		var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
		if (list != null && list.Count > 0) return list[0];
		return null;
	}

	/// <summary>
	/// Counts rows matching the prepared where clause with the given parameters bound, applying no
	/// deleted filter.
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

			// Convert.ToInt32 accepts whatever numeric type the provider returns for count(*), for
			// example a 64-bit 42 becomes 42.
			int res = Convert.ToInt32(command.ExecuteScalar());
			
			return res;
		}
	}

	/// <summary>
	/// Removes the row outright instead of setting Deleted. Only the object's Id is used, and the
	/// result is the number of rows removed.
	/// </summary>
	public static int Delete (FuncGroupItem objFuncGroupItem)
	{
        string sql = $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC}"+
                     $"{PrimaryKeyWhereClause}";
        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;

			DbParameter par_Id = command.CreateParameter();
			par_Id.DbType = DbType.Int32;
			par_Id.ParameterName = "par_Id";
			par_Id.Value = objFuncGroupItem.Id;
			command.Parameters.Add(par_Id);
			return command.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// Deletes every row matching the prepared clause and returns how many were removed.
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
	/// Reads by ordinal, so SelectProperties must list Id, Deleted, Function, MacroId, PlaceId,
	/// FuncGroupId in that order. A NULL column leaves that property at the value a new
	/// FuncGroupItem already has.
	/// </summary>
	public static FuncGroupItem MapFromReader (DbDataReader dbReader)
	{
		FuncGroupItem objFuncGroupItem = new FuncGroupItem();
		if (!dbReader.IsDBNull(0))
			objFuncGroupItem.Id = dbReader.GetInt32(0);
		if (!dbReader.IsDBNull(1))
			objFuncGroupItem.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
		if (!dbReader.IsDBNull(2))
			objFuncGroupItem.Function = dbReader.GetInt32(2);
		if (!dbReader.IsDBNull(3))
			objFuncGroupItem.MacroId = dbReader.GetInt32(3);
		if (!dbReader.IsDBNull(4))
			objFuncGroupItem.PlaceId = dbReader.GetInt32(4);
		if (!dbReader.IsDBNull(5))
			objFuncGroupItem.FuncGroupId = dbReader.GetInt32(5);

		return objFuncGroupItem;
	}

	/// <summary>
	/// Binds the non-key columns as p1_Deleted through p5_FuncGroupId, the names the insert and
	/// update fragments must use. Deleted uses DBManager.DbBoolType, and each parameter passes
	/// through PrepareParameter before it is added.
	/// </summary>
	public static void AddParameters(FentevoCommand command, FuncGroupItem objFuncGroupItem)
	{
		DbParameter p1_Deleted = command.CreateParameter();
		p1_Deleted.ParameterName = "p1_Deleted";
		p1_Deleted.DbType = DBManager.DbBoolType;
		p1_Deleted.Value = objFuncGroupItem.Deleted;
		DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
		command.Parameters.Add(p1_Deleted);
		DbParameter p2_Function = command.CreateParameter();
		p2_Function.ParameterName = "p2_Function";
		p2_Function.DbType = DbType.Int32;
		p2_Function.Value = objFuncGroupItem.Function;
		DBManager.dbHelper.PrepareParameter(ref p2_Function);
		command.Parameters.Add(p2_Function);
		DbParameter p3_MacroId = command.CreateParameter();
		p3_MacroId.ParameterName = "p3_MacroId";
		p3_MacroId.DbType = DbType.Int32;
		p3_MacroId.Value = objFuncGroupItem.MacroId;
		DBManager.dbHelper.PrepareParameter(ref p3_MacroId);
		command.Parameters.Add(p3_MacroId);
		DbParameter p4_PlaceId = command.CreateParameter();
		p4_PlaceId.ParameterName = "p4_PlaceId";
		p4_PlaceId.DbType = DbType.Int32;
		p4_PlaceId.Value = objFuncGroupItem.PlaceId;
		DBManager.dbHelper.PrepareParameter(ref p4_PlaceId);
		command.Parameters.Add(p4_PlaceId);
		DbParameter p5_FuncGroupId = command.CreateParameter();
		p5_FuncGroupId.ParameterName = "p5_FuncGroupId";
		p5_FuncGroupId.DbType = DbType.Int32;
		p5_FuncGroupId.Value = objFuncGroupItem.FuncGroupId;
		DBManager.dbHelper.PrepareParameter(ref p5_FuncGroupId);
		command.Parameters.Add(p5_FuncGroupId);
	}
}
}
