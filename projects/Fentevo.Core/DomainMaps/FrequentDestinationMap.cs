/*
 * Reads and writes FrequentDestination rows in one table, building each SQL statement by joining
 * static text fragments that SetSQLs supplies with the table name quoted by DBManager.IQC. The
 * fragments start empty, so SetSQLs has to run before any method builds a query. Each method gets
 * a command from DBManager.dbHelper, sets its text, and binds parameters: par_Id for the key,
 * AddParameters for entity values, and caller-supplied DbMapParameter lists for custom filters. It
 * then executes the command, and MapFromReader turns each result row into an object by column
 * position. The unsliced variants call the sliced ones with zero limit and offset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DAL;

namespace Fentevo.DomainMaps;

public class FrequentDestinationMap
{
	/// <summary>
	/// Appended directly after the closing quote of the table name with no space added, so it must
	/// carry its own leading space, the column list and the VALUES part, using the parameter names
	/// p1_Deleted through p7_CountryCode that AddParameters binds.
	/// </summary>
	protected static string InsertProperties = string.Empty;
	/// <summary>
	/// MapFromReader reads columns by ordinal, so this list must name them in the order Id,
	/// Deleted, Address, DestinationTitle, TravelPurposeId, Purpose, CompanyId, CountryCode, and
	/// custom SQL must follow the same order.
	/// </summary>
	public static string SelectProperties { get; private set; } = string.Empty;
	/// <summary>
	/// Placed after " SET " and immediately before PrimaryKeyWhereClause, so it must refer to the
	/// same p-prefixed parameter names as AddParameters.
	/// </summary>
	protected static string UpdateProperties = string.Empty;

	/// <summary>
	/// Concatenated with no separator after the quoted table name or after UpdateProperties, so it
	/// must begin with its own space and must compare the key against the par_Id parameter.
	/// </summary>
	protected static string PrimaryKeyWhereClause = string.Empty;
	protected static string TableName = string.Empty;

	/// <summary>
	/// Overwrites all five static fragments at once; every later call of every method in this class
	/// uses the values set here.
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
		// Prefixes the first column and every column that follows ", ". With alias "f" and list
		// "Id, Deleted, Address", the result is "f.Id, f.Deleted, f.Address". A column that
		// follows a comma without a space keeps no prefix.
		string SPWA = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
		return (SPWA);
	}

	public static Int32 Insert(FrequentDestination objFrequentDestination)
	{
		string capturedQuery = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
		using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
		{
			cmd.CommandText = capturedQuery;
			AddParameters(cmd, objFrequentDestination);
			// ExecuteInsert's return value is written back into the object's Id, so the caller's
			// instance and the returned value agree.
			objFrequentDestination.Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(FrequentDestination));
		}
		return (objFrequentDestination.Id);
	}

	public static Int32 Update(FrequentDestination objFrequentDestination)
	{
		// The Id parameter is added before the entity parameters. The method returns the affected
		// row count that ExecuteNonQuery reports.
		string capturedQuery = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
		using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
		{
			cmd.CommandText = capturedQuery;
			var dbParameterId = cmd.CreateParameter();
			dbParameterId.DbType = DbType.Int32;
			dbParameterId.ParameterName = "par_Id";
			dbParameterId.Value = objFrequentDestination.Id;
			cmd.Parameters.Add(dbParameterId);
			AddParameters(cmd, objFrequentDestination);
			return cmd.ExecuteNonQuery();
		}
	}

	public static FrequentDestination Select(Int32 id)
	{
		string capturedQuery = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
		using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
		{
			cmd.CommandText = capturedQuery;
			var dbParameterId = cmd.CreateParameter();
			dbParameterId.DbType = DbType.Int32;
			dbParameterId.ParameterName = "par_Id";
			dbParameterId.Value = id;
			cmd.Parameters.Add(dbParameterId);
			// This placeholder is either replaced by the mapped row or dropped when the method
			// returns null.
			FrequentDestination obj = new FrequentDestination();
			// SingleRow tells the provider that only one row is wanted; a second matching row is
			// never read.
			using (var dbReader = cmd.ExecuteReader(CommandBehavior.SingleRow))
			{
				if (dbReader.HasRows && dbReader.Read())
					obj = MapFromReader(dbReader);
				else
					return null;
			}
			return obj;
		}
	}

	public static List<FrequentDestination> SelectAll(bool includeDeleted)
	{
		// Passes no extra clause, so the only filter is the Deleted one added when includeDeleted
		// is false.
		return SelectAll(includeDeleted, null);
	}

	public static List<FrequentDestination> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
	{
		string capturedQuery = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
		// The caller's clause goes in verbatim, so it must start with its own "where" keyword.
		if (cacheWhereClause != null)
			capturedQuery += " " + cacheWhereClause;
		using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
		{
			if (!includeDeleted)
			{
				// The filter is appended after any cacheWhereClause, joined to it with "and".
				capturedQuery += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
				var dbParamDeleted = cmd.CreateParameter();
				dbParamDeleted.ParameterName = "deleted";
				dbParamDeleted.DbType = DbType.Boolean;
				dbParamDeleted.Value = false;
				// The parameter is passed by ref, which lets the helper adjust it or swap in a
				// different object before it is added.
				DBManager.dbHelper.PrepareParameter(ref dbParamDeleted);

				cmd.Parameters.Add(dbParamDeleted);
			}
			if (dbParams != null)
				if (dbParams.Count > 0)
				{
					foreach (var param in dbParams)
					{
						var currentParam = cmd.CreateParameter();
						currentParam.ParameterName = param.Name;
						currentParam.DbType = param.ParamType;
						currentParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref currentParam);

						cmd.Parameters.Add(currentParam);
					}
				}
			// The text is assigned only here because the Deleted filter may still have been
			// appended above.
			cmd.CommandText = capturedQuery;
			List<FrequentDestination> objList = new List<FrequentDestination>();
			using (var dbReader = cmd.ExecuteReader())
			{
				while (dbReader.HasRows && dbReader.Read())
					objList.Add(MapFromReader(dbReader));
			}
			return objList;
		}
	}

	public static List<FrequentDestination> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
	{
		// Zero limit and offset are handed to AddOffsetLimitClauses, which decides how they shape
		// the query.
		return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
	}

	public static List<FrequentDestination> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, Int32 limit, Int32 offset)
	{
		// The prepared clause is placed after a single space following the quoted table name.
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string capturedQuery = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
		capturedQuery = DBManager.dbHelper.AddOffsetLimitClauses(capturedQuery, limit, offset);
		using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
		{
			cmd.CommandText = capturedQuery;
			if (dbParams != null)
				if (dbParams.Count > 0)
				{
					foreach (var param in dbParams)
					{
						var currentParam = cmd.CreateParameter();
						currentParam.ParameterName = param.Name;
						currentParam.DbType = param.ParamType;
						currentParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref currentParam);

						cmd.Parameters.Add(currentParam);
					}
				}
			List<FrequentDestination> objList = new List<FrequentDestination>();
			using (var dbReader = cmd.ExecuteReader())
			{
				while (dbReader.HasRows && dbReader.Read())
					objList.Add(MapFromReader(dbReader));
			}
			return objList;
		}
	}

	public static List<FrequentDestination> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
	{
		return SlicedSelectAllCustom(sql, dbParams, 0, 0);
	}

	public static List<FrequentDestination> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, Int32 limit, Int32 offset)
	{
		string capturedQuery = sql;
		// The caller supplies the whole statement, and PrepareWhereClause is applied to all of it.
		// Rows are still mapped by MapFromReader, so the SELECT must return the same eight columns
		// in the same order.
		capturedQuery = DBManager.dbHelper.PrepareWhereClause(capturedQuery);
		capturedQuery = DBManager.dbHelper.AddOffsetLimitClauses(capturedQuery, limit, offset);
		using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
		{
			cmd.CommandText = capturedQuery;
			if (dbParams != null)
				if (dbParams.Count > 0)
				{
					foreach (var param in dbParams)
					{
						var currentParam = cmd.CreateParameter();
						currentParam.ParameterName = param.Name;
						currentParam.DbType = param.ParamType;
						currentParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref currentParam);

						cmd.Parameters.Add(currentParam);
					}
				}
			List<FrequentDestination> objList = new List<FrequentDestination>();
			using (var dbReader = cmd.ExecuteReader())
			{
				while (dbReader.HasRows && dbReader.Read())
					objList.Add(MapFromReader(dbReader));
			}
			return objList;
		}
	}

	public static FrequentDestination SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
	{
		// Asks for at most one row starting at offset zero. The first mapped row is returned, or
		// null when nothing matches.
		List<FrequentDestination> objList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
		if (objList != null)
			if (objList.Count > 0)
				return objList[0];
		return (null);
	}

	public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
	{
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string capturedQuery = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
		using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
		{
			cmd.CommandText = capturedQuery;
			if (dbParams != null)
				if (dbParams.Count > 0)
				{
					foreach (var param in dbParams)
					{
						var currentParam = cmd.CreateParameter();
						currentParam.ParameterName = param.Name;
						currentParam.DbType = param.ParamType;
						currentParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref currentParam);

						cmd.Parameters.Add(currentParam);
					}
				}

			// Convert.ToInt32 accepts whatever integer type the provider returns for count(*), for
			// example a 64-bit value.
			var result = Convert.ToInt32(cmd.ExecuteScalar());
			return result;
		}
	}

	public static Int32 Delete(FrequentDestination objFrequentDestination)
	{
		// Only the object's Id is used. The return value is the number of rows removed, so 0 means
		// no row had that key.
		string capturedQuery = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
		using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
		{
			cmd.CommandText = capturedQuery;
			DbParameter dbParameterId = cmd.CreateParameter();
			dbParameterId.DbType = DbType.Int32;
			dbParameterId.ParameterName = "par_Id";
			dbParameterId.Value = objFrequentDestination.Id;
			cmd.Parameters.Add(dbParameterId);
			return cmd.ExecuteNonQuery();
		}
	}

	public static Int32 DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
	{
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string capturedQuery = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
		using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
		{
			cmd.CommandText = capturedQuery;
			if (dbParams != null)
				if (dbParams.Count > 0)
				{
					foreach (var param in dbParams)
					{
						var currentParam = cmd.CreateParameter();
						currentParam.ParameterName = param.Name;
						currentParam.DbType = param.ParamType;
						currentParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref currentParam);

						cmd.Parameters.Add(currentParam);
					}
				}
			// ExecuteNonQuery already returns an int, and the result is the count of deleted rows.
			return Convert.ToInt32(cmd.ExecuteNonQuery());
		}
	}

	/// <summary>
	/// Reads ordinals 0 through 7. A column holding DB null leaves that property at whatever value
	/// a new FrequentDestination starts with.
	/// </summary>
	public static FrequentDestination MapFromReader(System.Data.Common.DbDataReader dbReader)
	{
		FrequentDestination objFrequentDestination = new FrequentDestination();
		if (!dbReader.IsDBNull(0))
			objFrequentDestination.Id = dbReader.GetInt32(0);
		if (!dbReader.IsDBNull(1))
			objFrequentDestination.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
		if (!dbReader.IsDBNull(2))
			objFrequentDestination.Address = dbReader.GetString(2);
		if (!dbReader.IsDBNull(3))
			objFrequentDestination.DestinationTitle = dbReader.GetString(3);
		if (!dbReader.IsDBNull(4))
			objFrequentDestination.TravelPurposeId = dbReader.GetInt32(4);
		if (!dbReader.IsDBNull(5))
			objFrequentDestination.Purpose = dbReader.GetString(5);
		if (!dbReader.IsDBNull(6))
			objFrequentDestination.CompanyId = dbReader.GetInt32(6);
		if (!dbReader.IsDBNull(7))
			objFrequentDestination.CountryCode = dbReader.GetString(7);

		return (objFrequentDestination);
	}

	/// <summary>
	/// Binds the seven non-key columns, but not Id, in a fixed order under fixed names that
	/// InsertProperties and UpdateProperties must reference. Deleted and CompanyId are bound
	/// directly, while each of the others becomes DBNull.Value when null.
	/// </summary>
	public static void AddParameters(FentevoCommand command, FrequentDestination objFrequentDestination)
	{
		var dbParameter1 = command.CreateParameter();
		dbParameter1.ParameterName = "p1_Deleted";
		// Uses DBManager.DbBoolType, whereas the Deleted filter in SelectAll binds DbType.Boolean.
		dbParameter1.DbType = DBManager.DbBoolType;
		dbParameter1.Value = objFrequentDestination.Deleted;
		DBManager.dbHelper.PrepareParameter(ref dbParameter1);
		command.Parameters.Add(dbParameter1);
		var dbParameter2 = command.CreateParameter();
		dbParameter2.ParameterName = "p2_Address";
		dbParameter2.DbType = DbType.String;
		if (objFrequentDestination.Address != null)
			dbParameter2.Value = objFrequentDestination.Address;
		else
			dbParameter2.Value = DBNull.Value;
		DBManager.dbHelper.PrepareParameter(ref dbParameter2);
		command.Parameters.Add(dbParameter2);
		var dbParameter3 = command.CreateParameter();
		dbParameter3.ParameterName = "p3_DestinationTitle";
		dbParameter3.DbType = DbType.String;
		if (objFrequentDestination.DestinationTitle != null)
			dbParameter3.Value = objFrequentDestination.DestinationTitle;
		else
			dbParameter3.Value = DBNull.Value;
		DBManager.dbHelper.PrepareParameter(ref dbParameter3);
		command.Parameters.Add(dbParameter3);
		var dbParameter4 = command.CreateParameter();
		dbParameter4.ParameterName = "p4_TravelPurposeId";
		dbParameter4.DbType = DbType.Int32;
		// TravelPurposeId can be null, so a missing purpose is stored as a database NULL rather
		// than as a number.
		if (objFrequentDestination.TravelPurposeId != null)
			dbParameter4.Value = objFrequentDestination.TravelPurposeId;
		else
			dbParameter4.Value = DBNull.Value;
		DBManager.dbHelper.PrepareParameter(ref dbParameter4);
		command.Parameters.Add(dbParameter4);
		var dbParameter5 = command.CreateParameter();
		dbParameter5.ParameterName = "p5_Purpose";
		dbParameter5.DbType = DbType.String;
		if (objFrequentDestination.Purpose != null)
			dbParameter5.Value = objFrequentDestination.Purpose;
		else
			dbParameter5.Value = DBNull.Value;
		DBManager.dbHelper.PrepareParameter(ref dbParameter5);
		command.Parameters.Add(dbParameter5);
		var dbParameter6 = command.CreateParameter();
		dbParameter6.ParameterName = "p6_CompanyId";
		dbParameter6.DbType = DbType.Int32;
		dbParameter6.Value = objFrequentDestination.CompanyId;
		DBManager.dbHelper.PrepareParameter(ref dbParameter6);
		command.Parameters.Add(dbParameter6);
		var dbParameter7 = command.CreateParameter();
		dbParameter7.ParameterName = "p7_CountryCode";
		dbParameter7.DbType = DbType.String;
		if (objFrequentDestination.CountryCode != null)
			dbParameter7.Value = objFrequentDestination.CountryCode;
		else
			dbParameter7.Value = DBNull.Value;
		DBManager.dbHelper.PrepareParameter(ref dbParameter7);
		command.Parameters.Add(dbParameter7);
	}

}
