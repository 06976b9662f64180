/*
 * Maps EVemTrace objects to and from rows of one database table by joining static SQL fragments
 * with a quoted table name and binding values as named parameters. SetSQLs must run first: until
 * it does, every fragment and the table name are empty strings, so each generated statement is
 * incomplete. Insert and Update both bind the eleven non-key fields through AddParameters. Every
 * read turns each row into an object through MapFromReader, which reads columns by position. The
 * filtered methods pass caller-written WHERE text through the helper's PrepareWhereClause and bind
 * the caller's DbMapParameter list before running the command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using System.Text;

namespace Fentevo.DomainMaps
{
	public class EVemTraceMap
	{
		/// <summary>
		/// These fragments are static, so every caller in the process shares one set, and SetSQLs
		/// replaces all five together.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		/// <summary>
		/// The column order here must match the fixed positions MapFromReader reads: 0 for Id, 1
		/// for TraceAction, and so on up to 11 for MasterId.
		/// </summary>
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;
	
		/// <summary>
		/// No argument is checked, and a later call overwrites what an earlier call set.
		/// </summary>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
			InsertProperties=insert;
			SelectProperties=select;
			UpdateProperties=update;
			PrimaryKeyWhereClause=primaryKeyWhereClause;
			TableName=tableName;
		}
		
		//Used in SELECT * FROM [E_T] AS LEFT JOIN [EA_T] AS RIGHT ON([LEFT].[M_ID]=[RIGHT].[L_ID])
		//when the RIGHT and LEFT tables have the same columns to pick their respective columns
		public static string SelectPropertiesWithAlias(string alias)
		{
			// Only the first column gets its prefix from the leading alias, and each later one
			// gets it from the replaced ", " separator. With "Id, Time, Message" and alias "R" the
			// result is "R.Id, R.Time, R.Message". A list separated by "," alone would leave every
			// column after the first without the prefix.
			string newProperties = alias+"."+SelectProperties.Replace(", ", ", "+alias+".");//put alias for all other
	
			return newProperties;		
		}
		
		public static int Insert(EVemTrace objEVemTrace)
		{
			// InsertProperties follows the quoted table name directly. It must therefore carry the
			// column list and the VALUES part, with placeholders named p1_TraceAction through
			// p11_MasterId to match the parameters AddParameters creates.
			string strSql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText=strSql;
				AddParameters(command, objEVemTrace);
				// The value ExecuteInsert returns is written into the caller's object, so the
				// passed instance also carries the new Id afterwards.
				objEVemTrace.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(EVemTrace));
			}
			return objEVemTrace.Id;
		}

		public static int Update(EVemTrace objEVemTrace)
		{
			// UpdateProperties is followed directly by PrimaryKeyWhereClause. That fragment must
			// therefore supply its own leading space and WHERE keyword and refer to par_Id, the
			// name bound just below.
			string strSql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText=strSql;
				DbParameter IdParam = command.CreateParameter();
				IdParam.DbType = System.Data.DbType.Int32;
				IdParam.ParameterName="par_Id";
				IdParam.Value=objEVemTrace.Id;
				command.Parameters.Add(IdParam);
	
				AddParameters(command, objEVemTrace);
				// The affected-row count is returned, so 0 means no row had this Id.
				return command.ExecuteNonQuery();
			}
		}

		public static EVemTrace Select(int id)
		{
				// This uses the same PrimaryKeyWhereClause and par_Id convention as Update and
				// Delete.
				string strSql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
				using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
				{
					command.CommandText=strSql;
					DbParameter IdParam = command.CreateParameter();
					IdParam.DbType = System.Data.DbType.Int32;
					IdParam.ParameterName="par_Id";
					IdParam.Value=id;
					command.Parameters.Add(IdParam);
	
					EVemTrace objEVemTrace = new EVemTrace();
					// SingleRow asks the provider for at most one row, because the key lookup
					// expects a single match.
					using (var reader = command.ExecuteReader(CommandBehavior.SingleRow))
					{
						// When no row matches, the method returns null rather than the empty
						// object built above.
						if (reader.HasRows && reader.Read())
							objEVemTrace = MapFromReader(reader);
						else
							return null;
					}
					return objEVemTrace;
				}
		}

		public static List<EVemTrace> SelectAll()
		{
			// Passing both nulls gives the plain unfiltered SELECT with no parameters.
			return SelectAll(null, null);
		}
		
		public static List<EVemTrace> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string strSql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			// Unlike the Where methods, this clause is appended as written, without going through
			// PrepareWhereClause.
			if (cacheWhereClause != null) strSql += " " + cacheWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				// The parameters are bound before CommandText is set, and the command only needs
				// both in place before it executes.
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
				command.CommandText=strSql;
				var lst = new List<EVemTrace>();
				using (var reader = command.ExecuteReader())
				{
					// An empty result ends the loop at once and gives an empty list, never null.
					while (reader.HasRows && reader.Read())
						lst.Add(MapFromReader(reader));
				}
				return lst;
			}
		}
		
		public static List<EVemTrace> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Zero is passed for both limit and offset, and what that means is left to
			// AddOffsetLimitClauses.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}
		
		public static List<EVemTrace> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller's WHERE text is first adjusted by the helper, then appended after one
			// space.
			sqlWhere=DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			var strSql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			strSql=DBManager.dbHelper.AddOffsetLimitClauses(strSql, limit, offset);
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText=strSql;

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

				var lst = new List<EVemTrace>();
				using (var reader = command.ExecuteReader())
				{
					while (reader.HasRows && reader.Read())
						lst.Add(MapFromReader(reader));
				}
				return lst;
			}
		}
		
		public static List<EVemTrace> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}
		
		public static List<EVemTrace> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller supplies the whole statement here. Its selected columns must follow
			// MapFromReader's twelve positions, or values land in the wrong properties or the
			// reads fail.
			var strSql = sql;
			
			// Here PrepareWhereClause receives the full statement, not only a WHERE fragment.
			strSql=DBManager.dbHelper.PrepareWhereClause(strSql);
			strSql=DBManager.dbHelper.AddOffsetLimitClauses(strSql, limit, offset);
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText=strSql;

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

				var lst = new List<EVemTrace>();
				using (var reader = command.ExecuteReader())
				{
					while (reader.HasRows && reader.Read())
						lst.Add(MapFromReader(reader));
				}
				return lst;
			}
		}
				
		public static EVemTrace SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// A limit of 1 with offset 0 fetches at most the first matching row, and null is
			// returned when nothing matches.
			var lstRes = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (lstRes != null && lstRes.Count > 0)
				return lstRes[0];
			else
				return null;
		}

		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere=DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			// count(*) is selected instead of the mapped columns, so the same WHERE text and
			// parameters that filter SelectAllWhere give its row total.
			var strSql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText=strSql;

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

				// Convert.ToInt32 accepts whichever numeric type the provider returns for
				// count(*). A count above Int32.MaxValue would throw OverflowException.
				int iRes = Convert.ToInt32(command.ExecuteScalar());
				return iRes;
			}
		}

		public static int Delete(EVemTrace objEVemTrace)
		{
			// Only the object's Id is used; all other fields play no part in choosing the row.
			string strSql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText=strSql;
				DbParameter IdParam = command.CreateParameter();
				IdParam.DbType = System.Data.DbType.Int32;
				IdParam.ParameterName="par_Id";
				IdParam.Value=objEVemTrace.Id;
				command.Parameters.Add(IdParam);
	
				return command.ExecuteNonQuery();
			}
		}

		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere=DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			// The return value is the number of rows the helper-prepared WHERE clause matched and
			// removed.
			var strSql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText=strSql;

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

				int ret = Convert.ToInt32(command.ExecuteNonQuery());
				return ret;
			}
		}

		/// <summary>
		/// Properties are filled by column position, not by name. A NULL column leaves that
		/// property at whatever a new EVemTrace holds. The enum casts accept any integer, so a
		/// stored value with no matching member still becomes an enum value without error.
		/// </summary>
		public static EVemTrace MapFromReader(System.Data.Common.DbDataReader dbReader)
		{
			EVemTrace newEVemTrace = new EVemTrace();
			if (!dbReader.IsDBNull(0))
				newEVemTrace.Id = dbReader.GetInt32(0);
			if (!dbReader.IsDBNull(1))
				newEVemTrace.TraceAction = (Fentevo.FentevoLib.Definitions.EVemTraceAction)dbReader.GetInt32(1);
			if (!dbReader.IsDBNull(2))
				newEVemTrace.Time = dbReader.GetDateTime(2);
			if (!dbReader.IsDBNull(3))
				newEVemTrace.Message = dbReader.GetString(3);
			if (!dbReader.IsDBNull(4))
				newEVemTrace.CallerType = (Fentevo.FentevoLib.Definitions.ServiceCallerTypes)dbReader.GetInt32(4);
			if (!dbReader.IsDBNull(5))
				newEVemTrace.ObjectId = dbReader.GetInt32(5);
			if (!dbReader.IsDBNull(6))
				newEVemTrace.AdminId = dbReader.GetInt32(6);
			if (!dbReader.IsDBNull(7))
				newEVemTrace.UserId = dbReader.GetInt32(7);
			if (!dbReader.IsDBNull(8))
				newEVemTrace.DateParamFrom = dbReader.GetDateTime(8);
			if (!dbReader.IsDBNull(9))
				newEVemTrace.DateParamTo = dbReader.GetDateTime(9);
			if (!dbReader.IsDBNull(10))
				newEVemTrace.TraceType = (Fentevo.FentevoLib.Definitions.ServiceTraceTypes)dbReader.GetInt32(10);
			if (!dbReader.IsDBNull(11))
				newEVemTrace.MasterId = dbReader.GetInt32(11);
			return newEVemTrace;
		}

		/// <summary>
		/// Id is not bound here: Insert obtains it from ExecuteInsert, and Update and Delete bind
		/// it separately as par_Id. Every parameter passes through PrepareParameter before it is
		/// added.
		/// </summary>
		public static void AddParameters(FentevoCommand command, EVemTrace objEVemTrace)
		{
			DbParameter p1_TraceAction = command.CreateParameter();
			p1_TraceAction.ParameterName = "p1_TraceAction";
			p1_TraceAction.DbType = System.Data.DbType.Int32;
			// The enum is assigned as is and labelled Int32, and the provider converts it when the
			// command runs.
			p1_TraceAction.Value = objEVemTrace.TraceAction;
			DBManager.dbHelper.PrepareParameter(ref p1_TraceAction);
			command.Parameters.Add(p1_TraceAction);
	
			DbParameter p2_Time = command.CreateParameter();
			p2_Time.ParameterName = "p2_Time";
			// The date fields take their DbType from DBManager.DbDateType instead of a fixed type,
			// so one setting governs Time, DateParamFrom and DateParamTo.
			p2_Time.DbType = DBManager.DbDateType;
			p2_Time.Value = objEVemTrace.Time;
			DBManager.dbHelper.PrepareParameter(ref p2_Time);
			command.Parameters.Add(p2_Time);
	
			DbParameter p3_Message = command.CreateParameter();
			p3_Message.ParameterName = "p3_Message";
			p3_Message.DbType = System.Data.DbType.String;
			// Message is the only field converted to DBNull when null; the other values are
			// assigned unchanged.
			if (objEVemTrace.Message != null) p3_Message.Value = objEVemTrace.Message; else p3_Message.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p3_Message);
			command.Parameters.Add(p3_Message);
	
			DbParameter p4_CallerType = command.CreateParameter();
			p4_CallerType.ParameterName = "p4_CallerType";
			p4_CallerType.DbType = System.Data.DbType.Int32;
			p4_CallerType.Value = objEVemTrace.CallerType;
			DBManager.dbHelper.PrepareParameter(ref p4_CallerType);
			command.Parameters.Add(p4_CallerType);
	
			DbParameter p5_ObjectId = command.CreateParameter();
			p5_ObjectId.ParameterName = "p5_ObjectId";
			p5_ObjectId.DbType = System.Data.DbType.Int32;
			p5_ObjectId.Value = objEVemTrace.ObjectId;
			DBManager.dbHelper.PrepareParameter(ref p5_ObjectId);
			command.Parameters.Add(p5_ObjectId);
	
			DbParameter p6_AdminId = command.CreateParameter();
			p6_AdminId.ParameterName = "p6_AdminId";
			p6_AdminId.DbType = System.Data.DbType.Int32;
			p6_AdminId.Value = objEVemTrace.AdminId;
			DBManager.dbHelper.PrepareParameter(ref p6_AdminId);
			command.Parameters.Add(p6_AdminId);
	
			DbParameter p7_UserId = command.CreateParameter();
			p7_UserId.ParameterName = "p7_UserId";
			p7_UserId.DbType = System.Data.DbType.Int32;
			p7_UserId.Value = objEVemTrace.UserId;
			DBManager.dbHelper.PrepareParameter(ref p7_UserId);
			command.Parameters.Add(p7_UserId);
	
			DbParameter p8_DateParamFrom = command.CreateParameter();
			p8_DateParamFrom.ParameterName = "p8_DateParamFrom";
			p8_DateParamFrom.DbType = DBManager.DbDateType;
			p8_DateParamFrom.Value = objEVemTrace.DateParamFrom;
			DBManager.dbHelper.PrepareParameter(ref p8_DateParamFrom);
			command.Parameters.Add(p8_DateParamFrom);
	
			DbParameter p9_DateParamTo = command.CreateParameter();
			p9_DateParamTo.ParameterName = "p9_DateParamTo";
			p9_DateParamTo.DbType = DBManager.DbDateType;
			p9_DateParamTo.Value = objEVemTrace.DateParamTo;
			DBManager.dbHelper.PrepareParameter(ref p9_DateParamTo);
			command.Parameters.Add(p9_DateParamTo);
	
			DbParameter p10_TraceType = command.CreateParameter();
			p10_TraceType.ParameterName = "p10_TraceType";
			p10_TraceType.DbType = System.Data.DbType.Int32;
			p10_TraceType.Value = objEVemTrace.TraceType;
			DBManager.dbHelper.PrepareParameter(ref p10_TraceType);
			command.Parameters.Add(p10_TraceType);
	
			DbParameter p11_MasterId = command.CreateParameter();
			p11_MasterId.ParameterName = "p11_MasterId";
			p11_MasterId.DbType = System.Data.DbType.Int32;
			// MasterId is the eleventh and last parameter, matching the p11 placeholder expected
			// in the insert and update fragments.
			p11_MasterId.Value = objEVemTrace.MasterId;
			DBManager.dbHelper.PrepareParameter(ref p11_MasterId);
			command.Parameters.Add(p11_MasterId);
		}
	}
}
