/*
 * Maps TaCorrectionDetail objects to and from rows of one table, using SQL strings assembled by
 * concatenation from static fragments. SetSQLs must run first to fill in the column lists, the key
 * where clause and the table name. Until it does, every fragment is an empty string and the
 * statements are built from nothing. Reads funnel through MapFromReader, which takes columns by
 * position 0 to 8. Writes funnel through AddParameters, which binds eight named parameters. Every
 * method that runs SQL creates its own command from DBManager.dbHelper and disposes it in a using
 * block before returning.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Collections.Generic;
using Fentevo.DAL;
using Fentevo.Domain.TA;

namespace Fentevo.DomainMaps;

public class TaCorrectionDetailMap
{
	/// <summary>
	/// Appended directly after the quoted table name with no separator, so it must supply its own
	/// leading space and everything that follows the table name in an INSERT.
	/// </summary>
	protected static string InsertProperties = String.Empty;
	/// <summary>
	/// A comma-and-space separated column list whose order must match the ordinals MapFromReader
	/// reads: Id first, EventTime ninth.
	/// </summary>
	public static string SelectProperties { get; private set; } = String.Empty;
	protected static string UpdateProperties = String.Empty;
	/// <summary>
	/// Appended with no space after the table name by Update, Select and Delete, so it needs its
	/// own leading space. It must refer to the parameter those methods add as par_Id.
	/// </summary>
	protected static string PrimaryKeyWhereClause = String.Empty;
	protected static string TableName = String.Empty;
	/// <summary>
	/// Overwrites all five static fields at once; the values are shared by every caller in the
	/// process until the next call.
	/// </summary>
	public static void SetSQLs (string insert, string select, string update, string primaryKeyWhereClause, string tableName)
	{
		InsertProperties = insert;
		SelectProperties = select;

		UpdateProperties = update;
		PrimaryKeyWhereClause = primaryKeyWhereClause;

		TableName = tableName;
	}

	public static string SelectPropertiesWithAlias(string alias)
	{
		// Prefixes the first column and every column after a ", " separator, e.g. alias "t" with
		// "Id, TaCorrectionId" gives "t.Id, t.TaCorrectionId". A column joined by a bare comma
		// would not get the prefix.
		string selectPropertiesWithAlias	= alias + "." + SelectProperties.Replace (", ", ", " + alias + ".");
		return selectPropertiesWithAlias;
	}

	public static int Insert(TaCorrectionDetail objTaCorrectionDetail)
{
		// DBManager.IQC is placed on both sides of the table name in every statement in this
		// class.
		string	cmdText	= "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = cmdText;
			AddParameters(command, objTaCorrectionDetail);
			// The value returned by ExecuteInsert replaces whatever Id the object carried, so the
			// caller's object and the return value agree afterwards.
			objTaCorrectionDetail.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TaCorrectionDetail));
			
		}
		return objTaCorrectionDetail.Id;
}
	
	public static int Update(TaCorrectionDetail objTaCorrectionDetail)
	{
		string	cmdText	= "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = cmdText;

			// AddParameters binds every property except Id, so the key for the where clause is
			// bound here. It is added before the other parameters.
			DbParameter paramId = command.CreateParameter();
			paramId.DbType = System.Data.DbType.Int32;
			paramId.ParameterName = "par_Id";
			paramId.Value = objTaCorrectionDetail.Id;
			command.Parameters.Add(paramId);

			AddParameters(command, objTaCorrectionDetail);
			
			// Returns the affected row count; 0 means no row had this Id, and the update fails
			// silently.
			return command.ExecuteNonQuery();
		}
	}

	public static TaCorrectionDetail Select(int id)
	{
		string	cmdText	= "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = cmdText;
			
			DbParameter paramId = command.CreateParameter();
			paramId.DbType = System.Data.DbType.Int32;
			paramId.ParameterName = "par_Id";
			paramId.Value = id;
			command.Parameters.Add(paramId);
			TaCorrectionDetail objTaCorrectionDetail = new TaCorrectionDetail();
			// SingleRow tells the provider at most one row is wanted, matching a lookup by key.
			using (DbDataReader rdr = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
			{
				// On a hit, the object created above is replaced by the one MapFromReader builds;
				// on a miss the method returns null rather than an empty object.
				if (rdr.HasRows && rdr.Read())
					objTaCorrectionDetail = MapFromReader(rdr);
				else
					return null;
			}
			return objTaCorrectionDetail;
		}
	}

	public static List<TaCorrectionDetail> SelectAll()
	{
		// Both arguments null, so no where clause and no parameters: the whole table is read.
		return SelectAll(null, null);
	}

	/// <summary>
	/// Gets data according to optional parameters used for cache refreshing
	/// </summary>
	/// <param name="cacheWhereClause">set of data to cache</param>
	/// <param name="dbParams">possible parameters</param>
	/// <returns></returns>
	public static List<TaCorrectionDetail> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
	{
		string	cmdText = $@"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}";
		// The clause is appended raw after a space; unlike the Where methods it skips
		// PrepareWhereClause and gets no offset or limit.
		if(cacheWhereClause != null)
			cmdText += " " + cacheWhereClause;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			// Parameters may be added before CommandText is set, since the collection does not
			// depend on the text.
			if (dbParams != null && dbParams.Count > 0)
				foreach (DbMapParameter kvp in dbParams)
				{
					DbParameter param = command.CreateParameter();
					param.ParameterName = kvp.Name;
					param.DbType = kvp.ParamType;
					param.Value = kvp.Value;
					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}
			command.CommandText = cmdText;
			List<TaCorrectionDetail> taCorrectionDetailList = new List<TaCorrectionDetail>();
			using (DbDataReader rdr = command.ExecuteReader())
			{
				// Once HasRows is true it stays true, so the loop ends only when Read returns
				// false after the last row.
				while (rdr.HasRows && rdr.Read())
					taCorrectionDetailList.Add(MapFromReader(rdr));
			}
			return taCorrectionDetailList;
		}
	}

	/// <summary>
	/// Gets data according to criteria string
	/// </summary>
	/// <param name="sqlWhere">where clause ex. "WHERE Ism = @ism"</param>
	/// <param name="dbParams"></param>
	/// <returns></returns>
	public static List<TaCorrectionDetail> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
	{
		// Delegates with limit 0 and offset 0, leaving what those values mean to
		// AddOffsetLimitClauses.
		return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
	}

	/// <summary>
	/// Gets data according to criteria string in small parts
	/// </summary>
	/// <param name="sqlWhere">where clause ex. "WHERE Ism = @ism"</param>
	/// <param name="dbParams"></param>
	/// <param name="limit">How many rows you want to select</param>
	/// <param name="offset">from the given position</param>
	/// <returns></returns>
	public static List<TaCorrectionDetail> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
	{
		// The caller's clause is passed through PrepareWhereClause and then appended after a
		// space. The finished statement goes through AddOffsetLimitClauses, so paging wraps the
		// whole query.
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string	cmdText	= "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
		cmdText = DBManager.dbHelper.AddOffsetLimitClauses(cmdText, limit, offset);
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = cmdText;
			if (dbParams != null && dbParams.Count > 0)
				foreach (DbMapParameter kvp in dbParams)
				{
					DbParameter param = command.CreateParameter();
					param.ParameterName = kvp.Name;
					param.DbType = kvp.ParamType;
					param.Value = kvp.Value;
					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}
			List<TaCorrectionDetail> taCorrectionDetailList = new List<TaCorrectionDetail>();
			using (DbDataReader rdr = command.ExecuteReader())
			{
				while (rdr.HasRows && rdr.Read())
					taCorrectionDetailList.Add(MapFromReader(rdr));
			}
			return taCorrectionDetailList;
		}
	}

	/// <summary>
	/// Gets data according to criteria string
	/// </summary>
	/// <param name="sql">SQL select statement</param>
	/// <param name="dbParams"></param>
	/// <returns></returns>
	public static List<TaCorrectionDetail> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
	{
		return SlicedSelectAllCustom(sql, dbParams, 0, 0);
	}

	/// <summary>
	/// Gets data according to criteria string
	/// </summary>
	/// <param name="sql">SQL select statement</param>
	/// <param name="dbParams"></param>
	/// <param name="limit">How many rows you want to select</param>
	/// <param name="offset">from the given position</param>
	/// <returns></returns>
	public static List<TaCorrectionDetail> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
	{
		string	cmdText = sql;
		// Here the whole statement, not just a where clause, passes through PrepareWhereClause.
		// The caller's SELECT must still return columns in the order MapFromReader expects, or
		// values land in the wrong properties or the casts throw.
		cmdText = DBManager.dbHelper.PrepareWhereClause(cmdText);
		cmdText = DBManager.dbHelper.AddOffsetLimitClauses(cmdText, limit, offset);
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = cmdText;
			if (dbParams != null && dbParams.Count > 0)
				foreach (DbMapParameter kvp in dbParams)
				{
					DbParameter param = command.CreateParameter();
					param.ParameterName = kvp.Name;
					param.DbType = kvp.ParamType;
					param.Value = kvp.Value;
					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}
			List<TaCorrectionDetail> taCorrectionDetailList = new List<TaCorrectionDetail>();
			using (DbDataReader rdr = command.ExecuteReader())
			{
				while (rdr.HasRows && rdr.Read())
					taCorrectionDetailList.Add(MapFromReader(rdr));
			}
			return taCorrectionDetailList;
		}
	}

	/// <summary>
	/// Each select returns all objects
	/// This method adds LIMIT 1 command for system databases and returns first anywhere where clause fit object
	/// </summary>
	/// <param name="sqlWhere">where clause ex. "WHERE Ism = @ism"</param>
	/// <param name="dbParams"></param>
	/// <returns></returns>
	public static TaCorrectionDetail SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
	{
		// Requests limit 1 at offset 0, then returns the first element, or null when nothing
		// matched.
		List<TaCorrectionDetail> taCorrectionDetail = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
		if(taCorrectionDetail != null && taCorrectionDetail.Count > 0)
			return taCorrectionDetail[0];
		
		return null;
	}

	/// <summary>
	/// Counts obects in table according to where clause
	/// </summary>
	/// <param name="sqlWhere"></param>
	/// <param name="dbParams"></param>
	public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
	{
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		// Uses count(*) instead of the column list. Convert.ToInt32 turns the provider's scalar,
		// which may be a wider integer type, into int and throws OverflowException above
		// int.MaxValue.
		string	cmdText	= "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = cmdText;
			if (dbParams != null && dbParams.Count > 0)
				foreach (DbMapParameter kvp in dbParams)
				{
					DbParameter param = command.CreateParameter();
					param.ParameterName = kvp.Name;
					param.DbType = kvp.ParamType;
					param.Value = kvp.Value;
					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}

			int resultInt = Convert.ToInt32(command.ExecuteScalar());
			return resultInt;
		}
	}

	public static int Delete(TaCorrectionDetail objTaCorrectionDetail)
	{
		// Only the object's Id is used; other properties play no part in which row is removed.
		string	cmdText	= "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = cmdText;
			
			DbParameter paramId = command.CreateParameter();
			paramId.DbType = System.Data.DbType.Int32;
			paramId.ParameterName = "par_Id";
			paramId.Value = objTaCorrectionDetail.Id;
			command.Parameters.Add(paramId);
			
			// Returns the number of rows removed, 0 when the Id was not found.
			return command.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// Deletes all obects in table according to where clause
	/// </summary>
	/// <param name="sqlWhere"></param>
	/// <param name="dbParams"></param>
	public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
	{
		// Whatever PrepareWhereClause returns alone decides which rows are removed, so its result
		// governs how much of the table goes.
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string	cmdText	= "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = cmdText;
			if (dbParams != null && dbParams.Count > 0)
				foreach (DbMapParameter kvp in dbParams)
				{
					DbParameter param = command.CreateParameter();
					param.ParameterName = kvp.Name;
					param.DbType = kvp.ParamType;
					param.Value = kvp.Value;
					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}

			int resultInt = Convert.ToInt32(command.ExecuteNonQuery());
			return resultInt;
		}
	}

	/// <summary> 
	/// Properly maps data reader values to class properties.
	/// </summary>
	/// <param name="dbReader"></param>
	public static TaCorrectionDetail MapFromReader(DbDataReader dbReader)
	{
		// Columns are read by ordinal, not by name. A NULL column leaves the matching property at
		// whatever value the new object starts with.
		TaCorrectionDetail objTaCorrectionDetail = new TaCorrectionDetail();
		if(!dbReader.IsDBNull(0))
			objTaCorrectionDetail.Id = dbReader.GetInt32(0);
		if (!dbReader.IsDBNull(1))
			objTaCorrectionDetail.TaCorrectionId = dbReader.GetInt32(1);
		if (!dbReader.IsDBNull(2))
			objTaCorrectionDetail.Action = (TaCorrectionDetailAction)dbReader.GetInt32(2);
		if (!dbReader.IsDBNull(3))
			objTaCorrectionDetail.OldHardwareEventId = dbReader.GetInt32(3);
		if (!dbReader.IsDBNull(4))
			objTaCorrectionDetail.NewHardwareEventId = dbReader.GetInt32(4);
		if (!dbReader.IsDBNull(5))
			objTaCorrectionDetail.PlaceId = dbReader.GetInt32(5);
		if (!dbReader.IsDBNull(6))
			objTaCorrectionDetail.KeyCode = dbReader.GetInt32(6);
		if (!dbReader.IsDBNull(7))
			objTaCorrectionDetail.CardNumber = dbReader.GetString(7);
		// Read with GetDateTime, so the ninth column must come back as a date/time type from the
		// provider.
		if (!dbReader.IsDBNull(8))
			objTaCorrectionDetail.EventTime = dbReader.GetDateTime(8);
		
		return objTaCorrectionDetail;
	}
	
	/// <summary> 
	/// Properly adds command parameters.
	/// </summary>
    public static void AddParameters(FentevoCommand command, TaCorrectionDetail objTaCorrectionDetail)
    {
		
		// The p1_ to p8_ names bound here must be the ones the insert and update fragments use.
		// Insert and Update both rely on this one method for every non-key column.
		DbParameter param_TaCorrectionId = command.CreateParameter();
		param_TaCorrectionId.ParameterName = "p1_TaCorrectionId";
		param_TaCorrectionId.DbType = System.Data.DbType.Int32;
		param_TaCorrectionId.Value = objTaCorrectionDetail.TaCorrectionId;
		DBManager.dbHelper.PrepareParameter(ref param_TaCorrectionId);
		command.Parameters.Add(param_TaCorrectionId);
		
		DbParameter param_Action = command.CreateParameter();
		param_Action.ParameterName = "p2_Action";
		param_Action.DbType = System.Data.DbType.Int32;
		// Action is assigned as its enum value under DbType Int32. Like TaCorrectionId and KeyCode
		// it is never sent as NULL.
		param_Action.Value = objTaCorrectionDetail.Action;
		DBManager.dbHelper.PrepareParameter(ref param_Action);
		command.Parameters.Add(param_Action);
		
		DbParameter param_OldHardwareEventId = command.CreateParameter();
		param_OldHardwareEventId.ParameterName = "p3_OldHardwareEventId";
		param_OldHardwareEventId.DbType = System.Data.DbType.Int32;
		// A missing value is sent as DBNull.Value because ADO.NET treats a null reference as an
		// unset parameter, not as SQL NULL.
		if(objTaCorrectionDetail.OldHardwareEventId.HasValue)
			param_OldHardwareEventId.Value = objTaCorrectionDetail.OldHardwareEventId;
		else
			param_OldHardwareEventId.Value = DBNull.Value;		
		DBManager.dbHelper.PrepareParameter(ref param_OldHardwareEventId);
		command.Parameters.Add(param_OldHardwareEventId);
		
		DbParameter param_NewHardwareEventId = command.CreateParameter();
		param_NewHardwareEventId.ParameterName = "p4_NewHardwareEventId";
		param_NewHardwareEventId.DbType = System.Data.DbType.Int32;
		// Same rule as OldHardwareEventId: no value becomes DBNull, so the column is written as
		// NULL.
		if(objTaCorrectionDetail.NewHardwareEventId.HasValue)
			param_NewHardwareEventId.Value = objTaCorrectionDetail.NewHardwareEventId;
		else
			param_NewHardwareEventId.Value = DBNull.Value;		
		DBManager.dbHelper.PrepareParameter(ref param_NewHardwareEventId);
		command.Parameters.Add(param_NewHardwareEventId);
		
		DbParameter param_PlaceId = command.CreateParameter();
		param_PlaceId.ParameterName = "p5_PlaceId";
		param_PlaceId.DbType = System.Data.DbType.Int32;
		// PlaceId follows the same no-value-to-DBNull rule.
		if(objTaCorrectionDetail.PlaceId.HasValue)
			param_PlaceId.Value = objTaCorrectionDetail.PlaceId;
		else
			param_PlaceId.Value = DBNull.Value;		
		DBManager.dbHelper.PrepareParameter(ref param_PlaceId);
		command.Parameters.Add(param_PlaceId);
		
		DbParameter param_KeyCode = command.CreateParameter();
		param_KeyCode.ParameterName = "p6_KeyCode";
		param_KeyCode.DbType = System.Data.DbType.Int32;
		// KeyCode is bound directly with no null branch.
		param_KeyCode.Value = objTaCorrectionDetail.KeyCode;
		DBManager.dbHelper.PrepareParameter(ref param_KeyCode);
		command.Parameters.Add(param_KeyCode);
		
		DbParameter param_CardNumber = command.CreateParameter();
		param_CardNumber.ParameterName = "p7_CardNumber";
		param_CardNumber.DbType = System.Data.DbType.String;
		// Only a null reference becomes DBNull; an empty string is stored as an empty string, not
		// as NULL.
		if(objTaCorrectionDetail.CardNumber != null)
			param_CardNumber.Value = objTaCorrectionDetail.CardNumber;
		else
			param_CardNumber.Value = DBNull.Value;		
		DBManager.dbHelper.PrepareParameter(ref param_CardNumber);
		command.Parameters.Add(param_CardNumber);
		
		DbParameter param_EventTime = command.CreateParameter();
		param_EventTime.ParameterName = "p8_EventTime";
		// The DbType comes from DBManager.DbDateType rather than a fixed value. EventTime is bound
		// without a null check.
		param_EventTime.DbType = DBManager.DbDateType;
		param_EventTime.Value = objTaCorrectionDetail.EventTime;
		DBManager.dbHelper.PrepareParameter(ref param_EventTime);
		command.Parameters.Add(param_EventTime);
		
	}

}
