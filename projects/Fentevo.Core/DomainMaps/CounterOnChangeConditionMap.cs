/*
 * Maps CounterOnChangeCondition objects to and from the rows of one database table through static
 * read, write and delete helpers. SetSQLs stores the table name and SQL fragments in static fields
 * that every method reads, so it has to run before any statement is built; until then each
 * fragment is an empty string. Each method joins those fragments into a statement, binds values as
 * named parameters on a command from DBManager.dbHelper, and then either executes it for a count
 * or reads rows through MapFromReader. Insert and Update bind the entity's fields through
 * AddParameters, and every list read goes through the same reader loop.
 */
using Fentevo.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Dynamic;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
	public class CounterOnChangeConditionMap
	{
		/// <summary>
		/// These fragments are static, so one table configuration is shared by every caller in the
		/// process, and a later SetSQLs call replaces it for all of them.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;
		
		/// <summary>
		/// Stores the fragments as given, without checking them. InsertProperties and
		/// PrimaryKeyWhereClause are appended directly after other text with no space added, so
		/// they must bring their own leading space and keywords.
		/// </summary>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause,
			string tableName)
		{
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}
		
		
		

		/// <summary>
		/// Adds the alias to each column by rewriting every ", " separator. With SelectProperties
		/// "Id, Deleted, Name" and alias "c", the result is "c.Id, c.Deleted, c.Name". Columns
		/// separated in any other way get the alias only on the first one.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
			var sp = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return sp;
		}

		/// <summary>
		/// Binds the non-key fields through AddParameters and lets dbHelper.ExecuteInsert run the
		/// command. The value it returns is written back to the object's Id, so the caller's
		/// instance holds the new key after the call, as well as the return value.
		/// </summary>
		public static int Insert(CounterOnChangeCondition objCounterOnChangeCondition)
		{
			var sqlInsert = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlInsert;
				AddParameters(command, objCounterOnChangeCondition);

				objCounterOnChangeCondition.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(CounterOnChangeCondition));
			}

			return objCounterOnChangeCondition.Id;
		}

		/// <summary>
		/// Update objekta u bazi na osnovu
		/// njegovog primarnog kljuca
		/// </summary>
		/// <param name="objCounterOnChangeCondition">Objekat</param>
		/// <returns>broj redova</returns>
		public static int Update(CounterOnChangeCondition objCounterOnChangeCondition)
		{
			// PrimaryKeyWhereClause follows UpdateProperties directly, so it must supply its own
			// leading space and WHERE.
			var sqlUpdate = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlUpdate;
				// par_Id is added before the field parameters, so the collection order is par_Id,
				// p1_Deleted, p2_Name, p3_CounterId, p4_ConditionId.
				var param = command.CreateParameter();
				param.DbType = DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = objCounterOnChangeCondition.Id;
				command.Parameters.Add(param);


				AddParameters(command, objCounterOnChangeCondition);

				// Returns the affected-row count reported by the provider; 0 means no row had that
				// Id.
				var row = command.ExecuteNonQuery();
				return row;
			}
		}

		/// <summary>
		/// Vraca instancu objekta na osnovu datog primarnog kljuca
		/// </summary>
		/// <param name="id">Primarni kljuc</param>
		/// <returns>objekat</returns>
		public static CounterOnChangeCondition Select(int id)
		{
			var sqlSelect = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC +
							PrimaryKeyWhereClause;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlSelect;
				var param = command.CreateParameter();
				param.DbType = DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = id;
				command.Parameters.Add(param);

				// This placeholder is replaced by MapFromReader when a row is found. When no row
				// matches, the method returns null instead, so callers have to check for null.
				var objCounterOnChangeCondition = new CounterOnChangeCondition();
				// SingleRow tells the provider that only the first row is wanted.
				using (var dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
				{
					if (dbReader.HasRows && dbReader.Read())
						objCounterOnChangeCondition = MapFromReader(dbReader);
					else
						return null;
				}
				return objCounterOnChangeCondition;
			}
		}

		/// <summary>
		/// Vraca listu instanci objekta u bazi
		/// </summary>
		/// <param name="includeDeleted">Uklucuju se i deaktivirani objekti ili ne</param>
		/// <returns>Lista objekata</returns>
		public static List<CounterOnChangeCondition> SelectAll(bool includeDeleted)
		{
			// Passes null for the extra clause and the parameters, so the query covers the whole
			// table and is filtered by Deleted only when includeDeleted is false.
			return SelectAll(includeDeleted, null, null);
		}
		
		/// <summary>
		/// cacheWhereClause is appended as written. If it already contains a WHERE, the
		/// soft-delete filter below is joined to it with AND.
		/// </summary>
		public static List<CounterOnChangeCondition> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			var sqlSelectAll = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			if (cacheWhereClause != null)
				sqlSelectAll += " " + cacheWhereClause;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				if (includeDeleted == false)
				{
					
					// Example: with cacheWhereClause "where CounterId=5", the text becomes "...
					// where CounterId=5 and Deleted=" + DbParamChar + "deleted". With a null
					// clause it becomes "... where Deleted=...". The bound value is always false,
					// so only rows with Deleted false are returned.
					var hasWhere = cacheWhereClause != null && cacheWhereClause.IndexOf("where", StringComparison.OrdinalIgnoreCase) >= 0;
					sqlSelectAll += (hasWhere ? " and" : " where") + " Deleted=" + DBManager.DbParamChar + "deleted"; 
					var param = command.CreateParameter();
					param.ParameterName = "deleted";
					param.DbType = DbType.Boolean;
					param.Value = false;
					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						var param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				// The command text is assigned only here, after the Deleted filter has been
				// appended inside the using block; setting it earlier would leave the filter out
				// of the query.
				command.CommandText = sqlSelectAll;
				
				List<CounterOnChangeCondition> resultCounterOnChangeConditionList = new List<CounterOnChangeCondition>();
				using (var dbReader = command.ExecuteReader())
				{
					// HasRows guards Read on an empty result. Rows are mapped in the order the
					// database returns them, and an empty result gives an empty list rather than
					// null.
					while (dbReader.HasRows && dbReader.Read())
					{
						resultCounterOnChangeConditionList.Add(MapFromReader(dbReader));
					}
				}
				return resultCounterOnChangeConditionList;
			}
		}

		/// <summary>
		/// Vraca listu instanci objekta u bazi
		/// </summary>
		/// <param name="sqlWhere">Where deo WHERE .. cause</param>
		/// <param name="dbParams">lista parametara (mogu se videti gore u metodi AddParameters</param>
		/// <returns>Lista objekata</returns>
		public static List<CounterOnChangeCondition> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Forwards with limit 0 and offset 0; what those zeros mean is decided by
			// dbHelper.AddOffsetLimitClauses.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// Vraca listu instanci objekta u bazi
		/// </summary>
		/// <param name="sqlWhere">Where deo WHERE .. cause</param>
		/// <param name="dbParams">lista parametara (mogu se videti gore u metodi AddParameters</param>
		/// <param name="limit">Limit upita</param>
		/// <param name="offset">Offset upita</param>
		/// <returns>Lista objekata</returns>
		public static List<CounterOnChangeCondition> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// sqlWhere passes through dbHelper.PrepareWhereClause before it is appended after the
			// table name. The paging clauses are then added to the finished statement.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			var sqlSlicedSelectAllWhere = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			sqlSlicedSelectAllWhere = DBManager.dbHelper.AddOffsetLimitClauses(sqlSlicedSelectAllWhere, limit, offset);

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlSlicedSelectAllWhere;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						var param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				var counterOnChangeConditionList = new List<CounterOnChangeCondition>();
				using (var dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						counterOnChangeConditionList.Add(MapFromReader(dbReader));
					}
				}
				return counterOnChangeConditionList; 
			}
		}

		/// <summary>
		/// Vraca listu instanci objekta u bazi
		/// </summary>
		/// <param name="sql">Sql</param>
		/// <param name="dbParams">lista parametara (mogu se videti gore u metodi AddParameters</param>
		/// <returns>Lista objekata</returns>
		public static List<CounterOnChangeCondition> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		public static List<CounterOnChangeCondition> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// Unlike SlicedSelectAllWhere, sql here is a whole statement from the caller, yet it
			// still goes through PrepareWhereClause and gets paging added at its end. Because rows
			// are read by MapFromReader, its column list must follow the same ordinal layout as
			// SelectProperties.
			var sqlSlicedSelectAllWhere = sql;
			sqlSlicedSelectAllWhere = DBManager.dbHelper.PrepareWhereClause(sqlSlicedSelectAllWhere);
			sqlSlicedSelectAllWhere = DBManager.dbHelper.AddOffsetLimitClauses(sqlSlicedSelectAllWhere, limit, offset);

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlSlicedSelectAllWhere;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						var param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				var counterOnChangeConditionList = new List<CounterOnChangeCondition>();
				using (var dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						counterOnChangeConditionList.Add(MapFromReader(dbReader));
					}
				}
				return counterOnChangeConditionList; 
			}
		}

		/// <summary>
		/// Izdvaja jedan objekat na osnovu prosledjenih
		/// parametara. Metodu cesto koriste generatori
		/// za selekciju i insert objekata (insert v_.. into)
		/// </summary>
		/// <param name="sqlWhere">Where deo WHERE .. cause</param>
		/// <param name="dbParams">lista parametara (mogu se videti gore u metodi AddParameters</param>
		/// <returns>Vraca objekat do koga se selektuje</returns>
		public static CounterOnChangeCondition SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Requests a single row with limit 1 and offset 0, and returns the first result, or
			// null when nothing matches.
			var counterOnChangeConditions = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (counterOnChangeConditions != null && counterOnChangeConditions.Count > 0)
				return counterOnChangeConditions[0]; 
			return null;
		}

		/// <summary>
		/// Vraca rekorde na osnovu prosledjenog where deo upita + parametre koji se prosledjuju
		/// </summary>
		/// <param name="sqlWhere">SQL Where deo upita</param>
		/// <param name="dbParams">Lista DbParams parametara</param>
		/// <returns>int</returns>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// No Deleted filter is added, so soft-deleted rows are counted unless sqlWhere
			// excludes them. Convert.ToInt32 turns whatever numeric type the provider returns for
			// count(*) into an int.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			var sqlCount = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCount;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						var param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}
				
				var res = Convert.ToInt32(command.ExecuteScalar());
				return res;
			}
		}

		/// <summary>
		/// Brisanje objekta u bazi na osnovu
		/// njegovog primarnog kljuca
		/// </summary>
		/// <param name="objCounterOnChangeCondition">Objekat</param>
		/// <returns>broj redova koji su modifikovani</returns>
		public static int Delete(CounterOnChangeCondition objCounterOnChangeCondition)
		{
			// Removes the row by Id instead of setting its Deleted flag; only the Id of the passed
			// object is used.
			var sqlDelete = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlDelete;
				var param = command.CreateParameter();
				param.DbType = DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = objCounterOnChangeCondition.Id;
				command.Parameters.Add(param);

				int count = command.ExecuteNonQuery();
				return count; 
			}
		}

		/// <summary>
		/// Brisanje objekata u bazi na osnovu
		/// whereClause parametra
		/// </summary>
		/// <param name="sqlWhere">Where deo WHERE .. cause</param>
		/// <returns>broj redova koji su modifikovani</returns>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Only the caller's clause decides which rows are removed, since no Deleted filter is
			// added here. The affected-row count is returned.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			var sqlDelete = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (var command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlDelete;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						var param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				int count = Convert.ToInt32(command.ExecuteNonQuery());
				return count; 
			}
		}

		#region Custom Methods - UserCode

		/// <summary>
		/// Reads columns by ordinal, so SelectProperties must list Id, Deleted, Name, CounterId and
		/// ConditionId in exactly that order. A NULL column leaves the property at its default from
		/// the new object. Deleted goes through Convert.ToBoolean, so a numeric flag column holding
		/// 0 or 1 maps to false or true.
		/// </summary>
		public static CounterOnChangeCondition MapFromReader(DbDataReader dbReader)
		{
			var objCounterOnChangeCondition = new CounterOnChangeCondition();
			if (!dbReader.IsDBNull(0)) objCounterOnChangeCondition.Id = dbReader.GetInt32(0);
			if (!dbReader.IsDBNull(1)) objCounterOnChangeCondition.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2)) objCounterOnChangeCondition.Name = dbReader.GetString(2);
			if (!dbReader.IsDBNull(3)) objCounterOnChangeCondition.CounterId = dbReader.GetInt32(3);
			if (!dbReader.IsDBNull(4)) objCounterOnChangeCondition.ConditionId = dbReader.GetInt32(4);
			return objCounterOnChangeCondition;
		}
		
		/// <summary>
		/// Binds the four non-key fields under the names p1_Deleted to p4_ConditionId, so the
		/// placeholders in InsertProperties and UpdateProperties have to use these names. Id is not
		/// bound here, which is why Update and Delete add par_Id themselves.
		/// </summary>
		public static void AddParameters(FentevoCommand command, CounterOnChangeCondition objCounterOnChangeCondition)
		{
			// Deleted takes its DbType from DBManager.DbBoolType, while the filter in SelectAll
			// uses DbType.Boolean.
			var param_DeleteP = command.CreateParameter();
			param_DeleteP.ParameterName = "p1_Deleted";
			param_DeleteP.DbType = DBManager.DbBoolType;
			param_DeleteP.Value = objCounterOnChangeCondition.Deleted;
			DBManager.dbHelper.PrepareParameter(ref param_DeleteP);
			command.Parameters.Add(param_DeleteP);
			var param_NameP = command.CreateParameter();
			param_NameP.ParameterName = "p2_Name";
			param_NameP.DbType = DbType.String;
			// A null Name is sent as DBNull.Value, so the column receives SQL NULL. CounterId and
			// ConditionId are bound as their values with no such check.
			if (objCounterOnChangeCondition.Name != null)
				param_NameP.Value = objCounterOnChangeCondition.Name;
			else
				param_NameP.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param_NameP);
			command.Parameters.Add(param_NameP);
			var param_CounterIdP = command.CreateParameter();
			param_CounterIdP.ParameterName = "p3_CounterId";
			param_CounterIdP.DbType = DbType.Int32;
			param_CounterIdP.Value = objCounterOnChangeCondition.CounterId;
			DBManager.dbHelper.PrepareParameter(ref param_CounterIdP);
			command.Parameters.Add(param_CounterIdP);
			var param_ConditionIdP = command.CreateParameter();
			param_ConditionIdP.ParameterName = "p4_ConditionId";
			param_ConditionIdP.DbType = DbType.Int32;
			param_ConditionIdP.Value = objCounterOnChangeCondition.ConditionId;
			DBManager.dbHelper.PrepareParameter(ref param_ConditionIdP);
			command.Parameters.Add(param_ConditionIdP);
		}

		#endregion
	}
}
