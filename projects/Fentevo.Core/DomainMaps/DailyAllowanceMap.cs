/*
 * Reads and writes DailyAllowance records in one database table through static methods that build
 * SQL text from string fragments and run it with commands from DBManager.dbHelper. SetSQLs must be
 * called before any other method, because until then every fragment is an empty string and the SQL
 * built is incomplete. Insert and Update bind the object's fields through AddParameters. All
 * readers turn each result row into a new object with MapFromReader, which reads columns by
 * position, so every select list must keep that column order. The fragments are static, so every
 * caller in the process shares one set.
 */
namespace Fentevo.DomainMaps
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Data;
	using System.Data.Common;
	using Fentevo.Domain;
	using Fentevo.DAL;

	/// <summary>
	/// Holds no per-instance state; every member is static and depends on the five SQL fragments
	/// set by SetSQLs.
	/// </summary>
	public class DailyAllowanceMap
	{
		/// <summary>
		/// Appended straight after the quoted table name with no space in between, so it must
		/// supply its own leading separator, column list and values part. Its placeholders must
		/// match the p1_ to p25_ names bound by AddParameters.
		/// </summary>
		static protected string InsertProperties = string.Empty;
		/// <summary>
		/// Column order in this list must match the positions 0 to 25 read by MapFromReader.
		/// SelectPropertiesWithAlias rewrites it by splitting on comma-space.
		/// </summary>
		static public string SelectProperties { get; private set; } = string.Empty;
		/// <summary>
		/// Placed after " SET " and followed directly by PrimaryKeyWhereClause with no space, so a
		/// separator between the two must come from one of the fragments.
		/// </summary>
		static protected string UpdateProperties = string.Empty;
		/// <summary>
		/// Appended with no separator in Update, Select and Delete. Each of those binds a single
		/// key parameter named par_Id, so this clause must refer to that name.
		/// </summary>
		static protected string PrimaryKeyWhereClause = string.Empty;
		/// <summary>
		/// Always wrapped on both sides in DBManager.IQC when SQL is built.
		/// </summary>
		static protected string TableName = string.Empty;

		/// <summary>
		/// Overwrites all five fragments at once. Because they are static, a later call changes the
		/// SQL produced for every caller from then on.
		/// </summary>
		public static void SetSQLs(string insert, string select,
									string update, string primaryKeyWhereClause, string tableName)
		{

			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		public static string SelectPropertiesWithAlias(string alias)
		{
			// Adds the alias before the first column and after each comma-space. For example,
			// alias "d" with "Id, Deleted, CountryId" gives "d.Id, d.Deleted, d.CountryId". A
			// column that follows a comma with no space, or with a line break, gets no prefix.
			string newSelectProperties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return newSelectProperties;
		}

		/// <summary>
		/// Runs the insert built from InsertProperties and stores the key returned by ExecuteInsert
		/// back into the object, so the caller's instance carries its new Id. No par_Id parameter
		/// is bound here, only the 25 from AddParameters.
		/// </summary>
		public static int Insert(DailyAllowance objDailyAllowance)
		{
			String sql;
			sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				AddParameters(command, objDailyAllowance);

				// The value returned by the helper for this type becomes the object's Id. That
				// same Id is also the method's return value.
				objDailyAllowance.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(DailyAllowance));
			}
			return objDailyAllowance.Id;
		}

		/// <summary>
		/// Returns the affected row count from ExecuteNonQuery; 0 means no row matched the Id. The
		/// key parameter is added before the 25 field parameters.
		/// </summary>
		public static int Update(DailyAllowance objDailyAllowance)
		{
			String sql;
			sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				DbParameter parId = command.CreateParameter();
				parId.DbType = System.Data.DbType.Int32;
				parId.ParameterName = "par_Id";
				parId.Value = objDailyAllowance.Id;
				command.Parameters.Add(parId);

				AddParameters(command, objDailyAllowance);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Returns null when no row has the given Id; otherwise it returns a new object built by
		/// MapFromReader.
		/// </summary>
		public static DailyAllowance Select(int id)
		{
			String sql;
			sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				DbParameter parId = command.CreateParameter();
				parId.DbType = System.Data.DbType.Int32;
				parId.ParameterName = "par_Id";
				parId.Value = id;
				command.Parameters.Add(parId);
				DailyAllowance objDailyAllowance = new DailyAllowance();
				// SingleRow lets the provider stop after the first row, because only one row is
				// read.
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// If there are no rows or Read fails, the method returns null at once, before
					// the reader is disposed by its using block.
					if (dbReader.HasRows && dbReader.Read())
						objDailyAllowance = MapFromReader(dbReader);
					else
						return null;
				}
				return objDailyAllowance;
			}
		}

		/// <summary>
		/// Селектира всички от таблицата
		/// </summary>
		/// <param name="includeDeleted"></param>
		/// <returns></returns>
		public static List<DailyAllowance> SelectAll(bool includeDeleted)
		{
			// Forwards to the full overload with no extra clause and no parameters, so only the
			// Deleted filter can apply.
			return SelectAll(includeDeleted, null, null);
		}

		/// <summary>
		/// Appends cacheWhereClause verbatim after the table name, so it must carry its own WHERE
		/// keyword. Any placeholders in it are bound from dbParams. Returns an empty list, never
		/// null, when nothing matches.
		/// </summary>
		public static List<DailyAllowance> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			// Only null is skipped here, while the Deleted filter below tests for blank text. An
			// empty or whitespace clause is appended unchanged, and the filter then still starts
			// with " where". For example, "   " gives "... FROM t    where Deleted=...".
			if (cacheWhereClause != null) sql += " " + cacheWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (!includeDeleted)
				{
					// This filter is appended after cacheWhereClause and is joined to it with AND
					// when that clause is present. The parameter name is built with DbParamChar
					// in the SQL text, but is added without it to the parameter collection.
					sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					DbParameter par = command.CreateParameter();
					par.ParameterName = "deleted";
					par.DbType = DbType.Boolean;
					// Bound as false, so when includeDeleted is false only rows whose Deleted
					// column is false are returned.
					par.Value = false;
					DBManager.dbHelper.PrepareParameter(ref par);
					command.Parameters.Add(par);
				}
				// Caller parameters are added after the deleted parameter. Their names must match
				// the placeholders written in cacheWhereClause.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = dbParam.Name;
						par.DbType = dbParam.ParamType;
						par.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}


				// The text is assigned only now because the filter above may still extend sql
				// after the command was created.
				command.CommandText = sql;
				var result = new List<DailyAllowance>();
				using (DbDataReader dataReader = command.ExecuteReader())
				{
					// HasRows is checked on each pass, and Read returning false ends the loop. An
					// empty result leaves the list empty.
					while (dataReader.HasRows && dataReader.Read())
					{
						result.Add(MapFromReader(dataReader));
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Селектира всички редове, поместени в таблицата и удовлетворяващи условието в параметъра sqlWhere
		/// </summary>
		/// <param name="sqlWhere">where условие за SQL заявката (without the 'where' key word)</param>
		/// <returns></returns>
		public static List<DailyAllowance> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Forwards with limit 0 and offset 0 to SlicedSelectAllWhere.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// Селектира всички поместени в таблицата като връща резсултата в нарязан вид
		/// </summary>
		/// <param name="sqlWhere"></param>
		/// <param name="dbParams"></param>
		/// <param name="limit"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		public static List<DailyAllowance> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// No WHERE keyword is added in this method, so any keyword in the final SQL comes from
			// the text returned by PrepareWhereClause.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			
			// The limit and offset clauses are added only after the full SELECT text is built, so
			// the helper receives the finished statement.
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = dbParam.Name;
						par.DbType = dbParam.ParamType;
						par.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}

				var result = new List<DailyAllowance>();
				using (DbDataReader dataReader = command.ExecuteReader())
				{
					while (dataReader.HasRows && dataReader.Read())
					{
						result.Add(MapFromReader(dataReader));
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Селектира всички редове, в съответствие с оставена SQL-заявка
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="dbParams"></param>
		/// <returns></returns>
		public static List<DailyAllowance> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			// Forwards with limit 0 and offset 0 to SlicedSelectAllCustom.
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// Селектира всички редове, в съответствие с оставена SQL-заявка, като връща резултата в нарязан вид
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="dbParams"></param>
		/// <param name="limit"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		public static List<DailyAllowance> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// Runs the caller's whole statement; TableName and SelectProperties are not used. The
			// caller's column list must therefore follow MapFromReader's order 0 to 25, or the
			// values land in the wrong properties.
			string objList = sql;

			// The full statement, not just a condition, is passed to PrepareWhereClause before
			// paging is added.
			objList = DBManager.dbHelper.PrepareWhereClause(objList);
			objList = DBManager.dbHelper.AddOffsetLimitClauses(objList, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = objList;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = dbParam.Name;
						par.DbType = dbParam.ParamType;
						par.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}

				var result = new List<DailyAllowance>();
				using (DbDataReader dataReader = command.ExecuteReader())
				{
					while (dataReader.HasRows && dataReader.Read())
					{
						result.Add(MapFromReader(dataReader));
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Селектира първия ред от таблицата удовлетворяващ условието в параметъра sqlWhere
		/// </summary>
		/// <param name="sqlWhere">where условие за SQL заявката (without the 'where' key word)</param>
		/// <returns></returns>
		public static DailyAllowance SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Asks for at most one row, with limit 1 and offset 0, and returns it. It returns null
			// when the list is empty.
			var result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (result != null && result.Count > 0)
				return result[0];
			return null;
		}
		
		/// <summary>
		/// Връща броя на редовете в таблицата отграничен от дадено условие sqlWhere
		/// </summary>
		/// <param name="sqlWhere"></param>
		/// <param name="dbParams"></param>
		/// <returns></returns>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Same where handling as SlicedSelectAllWhere, but with no paging, because count(*)
			// returns one row.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = dbParam.Name;
						par.DbType = dbParam.ParamType;
						par.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}


				// Convert.ToInt32 accepts whichever numeric type the provider returns for
				// count(*). A count above Int32.MaxValue throws OverflowException.
				int result = Convert.ToInt32(command.ExecuteScalar());
				return result;
			}
		}

		/// <summary>
		/// Only the object's Id is used to find the row. Returns the affected row count, which is 0
		/// when no row has that Id.
		/// </summary>
		public static int Delete(DailyAllowance objDailyAllowance)
		{
			String sql;
			sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{

				command.CommandText = sql;
				DbParameter parId = command.CreateParameter();
				parId.DbType = System.Data.DbType.Int32;
				parId.ParameterName = "par_Id";
				parId.Value = objDailyAllowance.Id;
				command.Parameters.Add(parId);
				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Изтрива всички редове удовлетворяващи условието в параметъра sqlWhere
		/// </summary>
		/// <param name="sqlWhere">where условие за SQL заявката (without the 'where' key word)</param>
		/// <returns>Брой изтрити редове</returns>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// The where text goes through PrepareWhereClause as in the other where methods. The
			// result is the number of rows removed, as reported by ExecuteNonQuery.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = dbParam.Name;
						par.DbType = dbParam.ParamType;
						par.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}


				var result = Convert.ToInt32(command.ExecuteNonQuery());
				return result;
			}
		}


		/// <summary>
		/// Reads columns by position, 0 for Id through 25 for CostPerKmForPrivateVehicle, and not
		/// by name. A NULL column leaves that property at the value the DailyAllowance constructor
		/// gave it.
		/// </summary>
		public static DailyAllowance MapFromReader(DbDataReader dbReader)
		{
			DailyAllowance objDailyAllowance = new DailyAllowance();
			if (!dbReader.IsDBNull(0)) objDailyAllowance.Id = dbReader.GetInt32(0); //Id
			// The raw value goes through Convert.ToBoolean, so both boolean and numeric columns
			// work. For example, 1 gives true and 0 gives false.
			if (!dbReader.IsDBNull(1)) objDailyAllowance.Deleted = Convert.ToBoolean(dbReader.GetValue(1)); //Deleted
			if (!dbReader.IsDBNull(2)) objDailyAllowance.CountryId = dbReader.GetInt32(2); //CountryId
			if (!dbReader.IsDBNull(3)) objDailyAllowance.Amount = dbReader.GetDecimal(3); //Amount
			if (!dbReader.IsDBNull(4)) objDailyAllowance.CurrencyCode = dbReader.GetString(4); //CurrencyCode
			if (!dbReader.IsDBNull(5)) objDailyAllowance.ValidFrom = dbReader.GetDateTime(5); //ValidFrom
			if (!dbReader.IsDBNull(6)) objDailyAllowance.HourStartReduced = dbReader.GetInt32(6); //HourStartReduced
			if (!dbReader.IsDBNull(7)) objDailyAllowance.HourStartHalf = dbReader.GetInt32(7); //HourStartHalf
			if (!dbReader.IsDBNull(8)) objDailyAllowance.HourStartFull = dbReader.GetInt32(8); //HourStartFull
			if (!dbReader.IsDBNull(9)) objDailyAllowance.AmountReduced = dbReader.GetDecimal(9); //AmountReduced
			if (!dbReader.IsDBNull(10)) objDailyAllowance.AmountHalf = dbReader.GetDecimal(10); //AmountHalf
			if (!dbReader.IsDBNull(11)) objDailyAllowance.AmountFull = dbReader.GetDecimal(11); //AmountFull
			if (!dbReader.IsDBNull(12)) objDailyAllowance.PercentReduced = dbReader.GetInt32(12); //PercentReduced
			if (!dbReader.IsDBNull(13)) objDailyAllowance.PercentHalf = dbReader.GetInt32(13); //PercentHalf
			if (!dbReader.IsDBNull(14)) objDailyAllowance.PercentFull = dbReader.GetInt32(14); //PercentFull
			if (!dbReader.IsDBNull(15)) objDailyAllowance.BreakfastPercentReduced = dbReader.GetInt32(15); //BreakfastPercentReduced
			if (!dbReader.IsDBNull(16)) objDailyAllowance.BreakfastPercentHalf = dbReader.GetInt32(16); //BreakfastPercentHalf
			if (!dbReader.IsDBNull(17)) objDailyAllowance.BreakfastPercentFull = dbReader.GetInt32(17); //BreakfastPercentFull
			if (!dbReader.IsDBNull(18)) objDailyAllowance.LunchPercentReduced = dbReader.GetInt32(18); //LunchPercentReduced
			if (!dbReader.IsDBNull(19)) objDailyAllowance.LunchPercentHalf = dbReader.GetInt32(19); //LunchPercentHalf
			if (!dbReader.IsDBNull(20)) objDailyAllowance.LunchPercentFull = dbReader.GetInt32(20); //LunchPercentFull
			if (!dbReader.IsDBNull(21)) objDailyAllowance.DinnerPercentReduced = dbReader.GetInt32(21); //DinnerPercentReduced
			if (!dbReader.IsDBNull(22)) objDailyAllowance.DinnerPercentHalf = dbReader.GetInt32(22); //DinnerPercentHalf
			if (!dbReader.IsDBNull(23)) objDailyAllowance.DinnerPercentFull = dbReader.GetInt32(23); //DinnerPercentFull
			if (!dbReader.IsDBNull(24)) objDailyAllowance.AllMealsPercent = dbReader.GetInt32(24); //AllMealsPercent
			if (!dbReader.IsDBNull(25)) objDailyAllowance.CostPerKmForPrivateVehicle = dbReader.GetDecimal(25); //CostPerKmForPrivateVehicle


			return objDailyAllowance;
		}

		/// <summary>
		/// Binds the 25 non-key fields in column order as p1_Deleted through
		/// p25_CostPerKmForPrivateVehicle, and passes each through PrepareParameter before adding
		/// it. Insert and Update both rely on it, so their SQL fragments must use exactly these
		/// names. Id is never bound here.
		/// </summary>
		public static void AddParameters(FentevoCommand command, DailyAllowance objDailyAllowance)
		{
			DbParameter par5 = command.CreateParameter();
			par5.ParameterName = "p1_Deleted";
			// The boolean and date parameters take their DbType from DBManager instead of a fixed
			// DbType value.
			par5.DbType = DBManager.DbBoolType;
			par5.Value = objDailyAllowance.Deleted;
			DBManager.dbHelper.PrepareParameter(ref par5);
			command.Parameters.Add(par5);
			
			DbParameter par7 = command.CreateParameter();
			par7.ParameterName = "p2_CountryId";
			par7.DbType = DbType.Int32;
			par7.Value = objDailyAllowance.CountryId;
			DBManager.dbHelper.PrepareParameter(ref par7);
			command.Parameters.Add(par7);
			
			DbParameter par8 = command.CreateParameter();
			par8.ParameterName = "p3_Amount";			
			par8.DbType = DbType.Decimal;			
			par8.Value = objDailyAllowance.Amount;
			DBManager.dbHelper.PrepareParameter(ref par8);
			command.Parameters.Add(par8);

			DbParameter par9 = command.CreateParameter();
			par9.ParameterName = "p4_CurrencyCode";
			par9.DbType = DbType.String;
			// When CurrencyCode is null, DBNull.Value is bound so the column is written as SQL
			// NULL. The same pattern applies to each optional field below.
			if (objDailyAllowance.CurrencyCode == null)
				par9.Value = DBNull.Value;
			else
			par9.Value = objDailyAllowance.CurrencyCode;
			DBManager.dbHelper.PrepareParameter(ref par9);
			command.Parameters.Add(par9);

			DbParameter par10 = command.CreateParameter();
			par10.ParameterName = "p5_ValidFrom";			
			par10.DbType = DBManager.DbDateType;			
			// ValidFrom, like Deleted, CountryId and Amount, is bound as is, with no null check.
			par10.Value = objDailyAllowance.ValidFrom;
			DBManager.dbHelper.PrepareParameter(ref par10);
			command.Parameters.Add(par10);

			DbParameter par11 = command.CreateParameter();
			par11.ParameterName = "p6_HourStartReduced";
			par11.DbType = DbType.Int32;
			// If HourStartReduced holds null, DBNull.Value is bound so the column is written as
			// SQL NULL rather than an empty value.
			if (objDailyAllowance.HourStartReduced == null)
				par11.Value = DBNull.Value;
			else
			par11.Value = objDailyAllowance.HourStartReduced;
			DBManager.dbHelper.PrepareParameter(ref par11);
			command.Parameters.Add(par11);

			DbParameter par12 = command.CreateParameter();
			par12.ParameterName = "p7_HourStartHalf";
			par12.DbType = DbType.Int32;
			if (objDailyAllowance.HourStartHalf == null)
				par12.Value = DBNull.Value;
			else
			par12.Value = objDailyAllowance.HourStartHalf;
			DBManager.dbHelper.PrepareParameter(ref par12);
			command.Parameters.Add(par12);

			DbParameter par13 = command.CreateParameter();
			par13.ParameterName = "p8_HourStartFull";
			par13.DbType = DbType.Int32;
			if (objDailyAllowance.HourStartFull == null)
				par13.Value = DBNull.Value;
			else
			par13.Value = objDailyAllowance.HourStartFull;
			DBManager.dbHelper.PrepareParameter(ref par13);
			command.Parameters.Add(par13);

			DbParameter par14 = command.CreateParameter();
			par14.ParameterName = "p9_AmountReduced";
			par14.DbType = DbType.Decimal;
			// The amount fields use DbType.Decimal, matching the GetDecimal reads at positions 9
			// to 11 in MapFromReader.
			if (objDailyAllowance.AmountReduced == null)
				par14.Value = DBNull.Value;
			else
			par14.Value = objDailyAllowance.AmountReduced;
			DBManager.dbHelper.PrepareParameter(ref par14);
			command.Parameters.Add(par14);

			DbParameter par15 = command.CreateParameter();
			par15.ParameterName = "p10_AmountHalf";
			par15.DbType = DbType.Decimal;
			if (objDailyAllowance.AmountHalf == null)
				par15.Value = DBNull.Value;
			else
			par15.Value = objDailyAllowance.AmountHalf;
			DBManager.dbHelper.PrepareParameter(ref par15);
			command.Parameters.Add(par15);

			DbParameter par16 = command.CreateParameter();
			par16.ParameterName = "p11_AmountFull";
			par16.DbType = DbType.Decimal;
			if (objDailyAllowance.AmountFull == null)
				par16.Value = DBNull.Value;
			else
			par16.Value = objDailyAllowance.AmountFull;
			DBManager.dbHelper.PrepareParameter(ref par16);
			command.Parameters.Add(par16);

			DbParameter par17 = command.CreateParameter();
			par17.ParameterName = "p12_PercentReduced";
			par17.DbType = DbType.Int32;
			// Percent fields are bound as Int32, matching the GetInt32 reads at positions 12 to 24
			// in MapFromReader.
			if (objDailyAllowance.PercentReduced == null)
				par17.Value = DBNull.Value;
			else
			par17.Value = objDailyAllowance.PercentReduced;
			DBManager.dbHelper.PrepareParameter(ref par17);
			command.Parameters.Add(par17);

			DbParameter par18 = command.CreateParameter();
			par18.ParameterName = "p13_PercentHalf";
			par18.DbType = DbType.Int32;
			if (objDailyAllowance.PercentHalf == null)
				par18.Value = DBNull.Value;
			else
			par18.Value = objDailyAllowance.PercentHalf;
			DBManager.dbHelper.PrepareParameter(ref par18);
			command.Parameters.Add(par18);

			DbParameter par19 = command.CreateParameter();
			par19.ParameterName = "p14_PercentFull";
			par19.DbType = DbType.Int32;
			if (objDailyAllowance.PercentFull == null)
				par19.Value = DBNull.Value;
			else
			par19.Value = objDailyAllowance.PercentFull;
			DBManager.dbHelper.PrepareParameter(ref par19);
			command.Parameters.Add(par19);

			DbParameter par20 = command.CreateParameter();
			par20.ParameterName = "p15_BreakfastPercentReduced";
			par20.DbType = DbType.Int32;
			if (objDailyAllowance.BreakfastPercentReduced == null)
				par20.Value = DBNull.Value;
			else
			par20.Value = objDailyAllowance.BreakfastPercentReduced;
			DBManager.dbHelper.PrepareParameter(ref par20);
			command.Parameters.Add(par20);

			DbParameter par21 = command.CreateParameter();
			par21.ParameterName = "p16_BreakfastPercentHalf";
			par21.DbType = DbType.Int32;
			if (objDailyAllowance.BreakfastPercentHalf == null)
				par21.Value = DBNull.Value;
			else
			par21.Value = objDailyAllowance.BreakfastPercentHalf;
			DBManager.dbHelper.PrepareParameter(ref par21);
			command.Parameters.Add(par21);

			DbParameter par22 = command.CreateParameter();
			par22.ParameterName = "p17_BreakfastPercentFull";
			par22.DbType = DbType.Int32;
			if (objDailyAllowance.BreakfastPercentFull == null)
				par22.Value = DBNull.Value;
			else
			par22.Value = objDailyAllowance.BreakfastPercentFull;
			DBManager.dbHelper.PrepareParameter(ref par22);
			command.Parameters.Add(par22);

			DbParameter par23 = command.CreateParameter();
			par23.ParameterName = "p18_LunchPercentReduced";
			par23.DbType = DbType.Int32;
			if (objDailyAllowance.LunchPercentReduced == null)
				par23.Value = DBNull.Value;
			else
			par23.Value = objDailyAllowance.LunchPercentReduced;
			DBManager.dbHelper.PrepareParameter(ref par23);
			command.Parameters.Add(par23);

			DbParameter par24 = command.CreateParameter();
			par24.ParameterName = "p19_LunchPercentHalf";
			par24.DbType = DbType.Int32;
			if (objDailyAllowance.LunchPercentHalf == null)
				par24.Value = DBNull.Value;
			else
			par24.Value = objDailyAllowance.LunchPercentHalf;
			DBManager.dbHelper.PrepareParameter(ref par24);
			command.Parameters.Add(par24);

			DbParameter par25 = command.CreateParameter();
			par25.ParameterName = "p20_LunchPercentFull";
			par25.DbType = DbType.Int32;
			if (objDailyAllowance.LunchPercentFull == null)
				par25.Value = DBNull.Value;
			else
			par25.Value = objDailyAllowance.LunchPercentFull;
			DBManager.dbHelper.PrepareParameter(ref par25);
			command.Parameters.Add(par25);

			DbParameter par26 = command.CreateParameter();
			par26.ParameterName = "p21_DinnerPercentReduced";
			par26.DbType = DbType.Int32;
			if (objDailyAllowance.DinnerPercentReduced == null)
				par26.Value = DBNull.Value;
			else
			par26.Value = objDailyAllowance.DinnerPercentReduced;
			DBManager.dbHelper.PrepareParameter(ref par26);
			command.Parameters.Add(par26);

			DbParameter par27 = command.CreateParameter();
			par27.ParameterName = "p22_DinnerPercentHalf";
			par27.DbType = DbType.Int32;
			if (objDailyAllowance.DinnerPercentHalf == null)
				par27.Value = DBNull.Value;
			else
			par27.Value = objDailyAllowance.DinnerPercentHalf;
			DBManager.dbHelper.PrepareParameter(ref par27);
			command.Parameters.Add(par27);

			DbParameter par28 = command.CreateParameter();
			par28.ParameterName = "p23_DinnerPercentFull";
			par28.DbType = DbType.Int32;
			if (objDailyAllowance.DinnerPercentFull == null)
				par28.Value = DBNull.Value;
			else
			par28.Value = objDailyAllowance.DinnerPercentFull;
			DBManager.dbHelper.PrepareParameter(ref par28);
			command.Parameters.Add(par28);

			DbParameter par29 = command.CreateParameter();
			par29.ParameterName = "p24_AllMealsPercent";
			par29.DbType = DbType.Int32;
			if (objDailyAllowance.AllMealsPercent == null)
				par29.Value = DBNull.Value;
			else
			par29.Value = objDailyAllowance.AllMealsPercent;
			DBManager.dbHelper.PrepareParameter(ref par29);
			command.Parameters.Add(par29);

			DbParameter par30 = command.CreateParameter();
			par30.ParameterName = "p25_CostPerKmForPrivateVehicle";
			par30.DbType = DbType.Decimal;
			// The last parameter, p25, matches position 25, the last column MapFromReader reads.
			if (objDailyAllowance.CostPerKmForPrivateVehicle == null)
				par30.Value = DBNull.Value;
			else
			par30.Value = objDailyAllowance.CostPerKmForPrivateVehicle;
			DBManager.dbHelper.PrepareParameter(ref par30);
			command.Parameters.Add(par30);
		}
	}
}
