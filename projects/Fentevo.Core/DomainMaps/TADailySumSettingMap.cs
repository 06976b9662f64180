/*
 * Moves TADailySumSetting objects to and from one database table through static methods that build
 * SQL text and parameterized commands. The SQL fragments and the table name sit in static fields
 * that SetSQLs fills, and every other method concatenates them, so SetSQLs has to run before any
 * query or the statements are built from empty strings. Insert and Update bind the entity's values
 * through AddParameters. Select, the SelectAll variants and the where/custom queries read rows
 * back through MapFromReader, which reads by column position. Because the fields are static, every
 * caller in the process shares one set of fragments, and a later SetSQLs call replaces them for
 * everyone.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain.TA;
using System.Data;

namespace Fentevo.DomainMaps
{
	public class TADailySumSettingMap
	{
		/// <summary>
		/// Stores the five fragments as given, without checking them. The insert, update and
		/// primary-key fragments are appended to the table name with no separator, so each must
		/// carry its own leading space or keyword.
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
		/// Appended right after the quoted table name in Insert. It has to supply the column list
		/// and the VALUES part, using the p1_…p18_ parameter names that AddParameters binds.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		/// <summary>
		/// Comma-and-space separated column list. Its order must match the ordinals 0–18 that
		/// MapFromReader reads.
		/// </summary>
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		/// <summary>
		/// Puts the alias before the first column and after every ", " separator. For alias "s" and
		/// "Id, Deleted, SumType" the result is "s.Id, s.Deleted, s.SumType". A column separated by
		/// a comma with no following space gets no prefix.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{

			string tmpOldValue;
			string tmpNewValue;
			tmpNewValue = alias + ".";
			tmpOldValue = ", ";
			string sqlWithAlias = alias + "." + SelectProperties.Replace(tmpOldValue, tmpOldValue + tmpNewValue);
			return sqlWithAlias;
		}
		/// <summary>
		/// Used by Update, Select and Delete, which each bind a single parameter named par_Id. The
		/// clause therefore has to refer to that name.
		/// </summary>
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;
		/// <summary>
		/// Stores the key returned by ExecuteInsert on the passed object, so the caller's instance
		/// now carries the new Id. The same value is also returned.
		/// </summary>
		public static Int32 Insert(TADailySumSetting objTADailySumSetting)
		{

			String sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC +
				InsertProperties;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				AddParameters(command, objTADailySumSetting);
				objTADailySumSetting.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TADailySumSetting));
			}
			return objTADailySumSetting.Id;
		}

		/// <summary>
		/// par_Id is added before the value parameters from AddParameters. The result is the
		/// affected-row count from ExecuteNonQuery, so 0 means no row had this Id.
		/// </summary>
		public static Int32 Update(TADailySumSetting objTADailySumSetting)
		{

			String sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				DbParameter par_Id = command.CreateParameter();
				par_Id.DbType = DbType.Int32;
				par_Id.ParameterName = "par_Id";
				par_Id.Value = objTADailySumSetting.Id;
				command.Parameters.Add(par_Id);


				AddParameters(command, objTADailySumSetting);
				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Returns null when no row matches the Id. CommandBehavior.SingleRow tells the reader only
		/// the first row is wanted.
		/// </summary>
		public static TADailySumSetting Select(Int32 id)
		{
			string sql = "SELECT " + SelectProperties +
				" FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				DbParameter par_Id = command.CreateParameter();
				par_Id.DbType = DbType.Int32;
				par_Id.ParameterName = "par_Id";
				par_Id.Value = id;
				command.Parameters.Add(par_Id);
				TADailySumSetting item = new TADailySumSetting();
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// A row is mapped only when the reader has rows and Read succeeds. Any other
					// outcome leaves the using block through the null return.
					if (dbReader.HasRows && dbReader.Read())
						item = MapFromReader(dbReader);
					else
					{
						return null;
					}
				}
				return item;
			}
		}

		/// <summary>
		/// Same as passing no extra clause and no extra parameters, so only the Deleted filter can
		/// apply.
		/// </summary>
		public static List<TADailySumSetting> SelectAll(bool includeDeleted)
		{
			return SelectAll(includeDeleted, null, null);
		}

		/// <summary>
		/// cacheWhereClause is inserted before the Deleted filter, which is then joined to it with
		/// "and".
		/// </summary>
		public static List<TADailySumSetting> SelectAll(bool includeDeleted, string cacheWhereClause = null,
			List<DbMapParameter> dbParams = null)
		{
			// The statement starts without a where clause. The optional cache clause and the
			// Deleted filter are added below.
			string sql = "SELECT " + SelectProperties +
				" FROM " + DBManager.IQC + TableName + DBManager.IQC;
			// The clause is appended verbatim after one space. A whitespace-only clause is still
			// appended, but the Deleted filter below then treats it as absent.
			if (cacheWhereClause != null) sql += " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (!includeDeleted)
				{
					// A non-blank cacheWhereClause gets " and" appended, so it must already
					// contain its own where keyword. Example: with a null clause and
					// includeDeleted false, the SQL ends with the quoted table name followed by "
					// where Deleted=", DBManager.DbParamChar and "deleted".
					sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted"; ;
					DbParameter pr = command.CreateParameter();
					pr.ParameterName = "deleted";
					pr.DbType = DbType.Boolean;
					pr.Value = false;
					DBManager.dbHelper.PrepareParameter(ref pr);
					command.Parameters.Add(pr);
				}
				// Each DbMapParameter is copied into a provider parameter with its name, DbType
				// and value, then passed to PrepareParameter before being added.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mapPar in dbParams)
					{
						DbParameter pr = command.CreateParameter();
						pr.ParameterName = mapPar.Name;
						pr.DbType = mapPar.ParamType;
						pr.Value = mapPar.Value;
						DBManager.dbHelper.PrepareParameter(ref pr);
						command.Parameters.Add(pr);
					}
				}
				// CommandText is assigned only here because the Deleted branch above may still
				// extend sql.
				command.CommandText = sql;
				List<TADailySumSetting> items = new List<TADailySumSetting>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					// Reads every row returned, mapping each through MapFromReader. An empty
					// result gives an empty list, not null.
					while (dbReader.HasRows && dbReader.Read())
						items.Add(MapFromReader(dbReader));
				}
				return items;
			}
		}

		/// <summary>
		/// Delegates with a limit and offset of zero. The handling of those zeros is left to
		/// AddOffsetLimitClauses.
		/// </summary>
		public static List<TADailySumSetting> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// The where text goes through PrepareWhereClause and is appended after the table name with
		/// a space. AddOffsetLimitClauses then works on the complete statement, so paging is
		/// applied after filtering.
		/// </summary>
		public static List<TADailySumSetting> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT " + SelectProperties +
				" FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mapPar in dbParams)
					{
						DbParameter pr = command.CreateParameter();
						pr.ParameterName = mapPar.Name;
						pr.DbType = mapPar.ParamType;
						pr.Value = mapPar.Value;
						DBManager.dbHelper.PrepareParameter(ref pr);
						command.Parameters.Add(pr);
					}
				}
				List<TADailySumSetting> items = new List<TADailySumSetting>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						items.Add(MapFromReader(dbReader));
				}
				return items;
			}
		}

		public static List<TADailySumSetting> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// The caller supplies the whole statement. Its select list must return columns in the
		/// order MapFromReader expects, because rows are mapped by position.
		/// </summary>
		public static List<TADailySumSetting> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			string actSql = sql;
			actSql = DBManager.dbHelper.PrepareWhereClause(actSql);
			actSql = DBManager.dbHelper.AddOffsetLimitClauses(actSql, limit, offset);
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = actSql;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mapPar in dbParams)
					{
						DbParameter pr = command.CreateParameter();
						pr.ParameterName = mapPar.Name;
						pr.DbType = mapPar.ParamType;
						pr.Value = mapPar.Value;
						DBManager.dbHelper.PrepareParameter(ref pr);
						command.Parameters.Add(pr);
					}
				}
				List<TADailySumSetting> items = new List<TADailySumSetting>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						items.Add(MapFromReader(dbReader));
				}
				return items;
			}
		}

		/// <summary>
		/// Asks for one row at offset 0 and returns it, or null when nothing matches.
		/// </summary>
		public static TADailySumSetting SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			List<TADailySumSetting> items = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (items != null && items.Count > 0)
				return items[0];
			else
				return null;
		}
		/// <summary>
		/// The where text is prepared the same way as in SlicedSelectAllWhere. Convert.ToInt32
		/// takes whichever numeric type the provider returns for count(*) rather than relying on a
		/// cast.
		/// </summary>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mapPar in dbParams)
					{
						DbParameter pr = command.CreateParameter();
						pr.ParameterName = mapPar.Name;
						pr.DbType = mapPar.ParamType;
						pr.Value = mapPar.Value;
						DBManager.dbHelper.PrepareParameter(ref pr);
						command.Parameters.Add(pr);
					}
				}
				var result = Convert.ToInt32(command.ExecuteScalar());
				return result;
			}
		}

		/// <summary>
		/// Only the object's Id is read. The row is removed physically, not flagged through the
		/// Deleted column. The result is the affected-row count.
		/// </summary>
		public static int Delete(TADailySumSetting objTADailySumSetting)
		{

			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				DbParameter par = command.CreateParameter();
				par.DbType = DbType.Int32;
				par.ParameterName = "par_Id";
				par.Value = objTADailySumSetting.Id;
				command.Parameters.Add(par);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Removes every row matching the prepared where clause, binding the supplied parameters
		/// the same way as the select methods. The result is the number of rows deleted.
		/// </summary>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mapPar in dbParams)
					{
						DbParameter pr = command.CreateParameter();
						pr.ParameterName = mapPar.Name;
						pr.DbType = mapPar.ParamType;
						pr.Value = mapPar.Value;
						DBManager.dbHelper.PrepareParameter(ref pr);
						command.Parameters.Add(pr);
					}
				}
				var result = Convert.ToInt32(command.ExecuteNonQuery());
				return result;
			}
		}

		/// <summary>
		/// Reads columns by ordinal, so the select list order is the contract. A NULL column leaves
		/// the matching property at whatever value a new TADailySumSetting has.
		/// </summary>
		public static TADailySumSetting MapFromReader(DbDataReader dbReader)
		{
			TADailySumSetting task = new TADailySumSetting();
			if (!dbReader.IsDBNull(0))
				task.Id = dbReader.GetInt32(0);
			if (!dbReader.IsDBNull(1))
				task.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2))
				task.SumType = (TADailySumType)dbReader.GetInt32(2);
			if (!dbReader.IsDBNull(3))
				task.Name = dbReader.GetString(3);
			if (!dbReader.IsDBNull(4))
				task.Description = dbReader.GetString(4);
			if (!dbReader.IsDBNull(5))
				task.IconName = dbReader.GetString(5);
			if (!dbReader.IsDBNull(6))
				task.StatisticId = dbReader.GetInt32(6);
			if (!dbReader.IsDBNull(7))
				task.CountAfter = dbReader.GetInt32(7);
			if (!dbReader.IsDBNull(8))
				task.ShowCount = Convert.ToBoolean(dbReader.GetValue(8));
			if (!dbReader.IsDBNull(9))
				task.ShowMinutes = Convert.ToBoolean(dbReader.GetValue(9));
			if (!dbReader.IsDBNull(10))
				task.LowerLimitCount = dbReader.GetInt32(10);
			if (!dbReader.IsDBNull(11))
				task.LowerLimitMinutes = dbReader.GetInt32(11);
			if (!dbReader.IsDBNull(12))
				task.UpperLimitCount = dbReader.GetInt32(12);
			if (!dbReader.IsDBNull(13))
				task.UpperLimitMinutes = dbReader.GetInt32(13);
			if (!dbReader.IsDBNull(14))
				task.PeriodType = (TADailySumPeriodType)dbReader.GetInt32(14);
			if (!dbReader.IsDBNull(15))
				task.PeriodTypeFromMonths = dbReader.GetInt32(15);
			if (!dbReader.IsDBNull(16))
				task.PeriodTypeFromDays = dbReader.GetInt32(16);
			if (!dbReader.IsDBNull(17))
				task.PeriodTypeToMonths = dbReader.GetInt32(17);
			if (!dbReader.IsDBNull(18))
				task.PeriodTypeToDays = dbReader.GetInt32(18);
			return task;
		}
		/// <summary>
		/// Binds 18 parameters named p1_Deleted to p18_PeriodTypeToDays, which the insert and
		/// update fragments must reference. Every parameter passes through PrepareParameter before
		/// being added. Update adds par_Id before calling this, and Insert calls it alone.
		/// </summary>
		public static void AddParameters(FentevoCommand command, TADailySumSetting objTADailySumSetting)
		{

			DbParameter p1_Deleted = command.CreateParameter();
			p1_Deleted.ParameterName = "p1_Deleted";
			// The boolean columns use DBManager.DbBoolType rather than DbType.Boolean, unlike the
			// Deleted filter in SelectAll.
			p1_Deleted.DbType = DBManager.DbBoolType;
			p1_Deleted.Value = objTADailySumSetting.Deleted;
			DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
			command.Parameters.Add(p1_Deleted);

			DbParameter p2_SumType = command.CreateParameter();
			p2_SumType.ParameterName = "p2_SumType";
			p2_SumType.DbType = DbType.Int32;
			// The enum value itself is assigned with DbType Int32, mirroring the integer cast in
			// MapFromReader.
			p2_SumType.Value = objTADailySumSetting.SumType;
			DBManager.dbHelper.PrepareParameter(ref p2_SumType);
			command.Parameters.Add(p2_SumType);

			DbParameter p3_Name = command.CreateParameter();
			p3_Name.ParameterName = "p3_Name";
			p3_Name.DbType = DbType.String;
			// In ADO.NET a parameter whose Value is null is not sent as SQL NULL. Null strings are
			// therefore replaced with DBNull.Value explicitly, and the same pattern repeats for
			// each nullable field below.
			if ((objTADailySumSetting.Name != null))
			p3_Name.Value = objTADailySumSetting.Name;
			else
			p3_Name.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p3_Name);
			command.Parameters.Add(p3_Name);

			DbParameter p4_Description = command.CreateParameter();
			p4_Description.ParameterName = "p4_Description";
			p4_Description.DbType = DbType.String;
			if ((objTADailySumSetting.Description != null))
			p4_Description.Value = objTADailySumSetting.Description;
			else
			p4_Description.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p4_Description);
			command.Parameters.Add(p4_Description);

			DbParameter p5_IconName = command.CreateParameter();
			p5_IconName.ParameterName = "p5_IconName";
			p5_IconName.DbType = DbType.String;
			if ((objTADailySumSetting.IconName != null))
			p5_IconName.Value = objTADailySumSetting.IconName;
			else
			p5_IconName.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p5_IconName);
			command.Parameters.Add(p5_IconName);

			DbParameter p6_StatisticId = command.CreateParameter();
			p6_StatisticId.ParameterName = "p6_StatisticId";
			p6_StatisticId.DbType = DbType.Int32;
			// StatisticId gets the same null-to-DBNull treatment, as do CountAfter and the four
			// limit fields that follow.
			if ((objTADailySumSetting.StatisticId != null))
			p6_StatisticId.Value = objTADailySumSetting.StatisticId;
			else
			p6_StatisticId.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p6_StatisticId);
			command.Parameters.Add(p6_StatisticId);

			DbParameter p7_CountAfter = command.CreateParameter();
			p7_CountAfter.ParameterName = "p7_CountAfter";
			p7_CountAfter.DbType = DbType.Int32;
			if ((objTADailySumSetting.CountAfter != null))
			p7_CountAfter.Value = objTADailySumSetting.CountAfter;
			else
			p7_CountAfter.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p7_CountAfter);
			command.Parameters.Add(p7_CountAfter);

			DbParameter p8_ShowCount = command.CreateParameter();
			p8_ShowCount.ParameterName = "p8_ShowCount";
			p8_ShowCount.DbType = DBManager.DbBoolType;
			p8_ShowCount.Value = objTADailySumSetting.ShowCount;
			DBManager.dbHelper.PrepareParameter(ref p8_ShowCount);
			command.Parameters.Add(p8_ShowCount);

			DbParameter p9_ShowMinutes = command.CreateParameter();
			p9_ShowMinutes.ParameterName = "p9_ShowMinutes";
			p9_ShowMinutes.DbType = DBManager.DbBoolType;
			p9_ShowMinutes.Value = objTADailySumSetting.ShowMinutes;
			DBManager.dbHelper.PrepareParameter(ref p9_ShowMinutes);
			command.Parameters.Add(p9_ShowMinutes);

			DbParameter p10_LowerLimitCount = command.CreateParameter();
			p10_LowerLimitCount.ParameterName = "p10_LowerLimitCount";
			p10_LowerLimitCount.DbType = DbType.Int32;
			if ((objTADailySumSetting.LowerLimitCount != null))
			p10_LowerLimitCount.Value = objTADailySumSetting.LowerLimitCount;
			else
			p10_LowerLimitCount.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p10_LowerLimitCount);
			command.Parameters.Add(p10_LowerLimitCount);

			DbParameter p11_LowerLimitMinutes = command.CreateParameter();
			p11_LowerLimitMinutes.ParameterName = "p11_LowerLimitMinutes";
			p11_LowerLimitMinutes.DbType = DbType.Int32;
			if ((objTADailySumSetting.LowerLimitMinutes != null))
			p11_LowerLimitMinutes.Value = objTADailySumSetting.LowerLimitMinutes;
			else
			p11_LowerLimitMinutes.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p11_LowerLimitMinutes);
			command.Parameters.Add(p11_LowerLimitMinutes);

			DbParameter p12_UpperLimitCount = command.CreateParameter();
			p12_UpperLimitCount.ParameterName = "p12_UpperLimitCount";
			p12_UpperLimitCount.DbType = DbType.Int32;
			if ((objTADailySumSetting.UpperLimitCount != null))
			p12_UpperLimitCount.Value = objTADailySumSetting.UpperLimitCount;
			else
			p12_UpperLimitCount.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p12_UpperLimitCount);
			command.Parameters.Add(p12_UpperLimitCount);

			DbParameter p13_UpperLimitMinutes = command.CreateParameter();
			p13_UpperLimitMinutes.ParameterName = "p13_UpperLimitMinutes";
			p13_UpperLimitMinutes.DbType = DbType.Int32;
			if ((objTADailySumSetting.UpperLimitMinutes != null))
			p13_UpperLimitMinutes.Value = objTADailySumSetting.UpperLimitMinutes;
			else
			p13_UpperLimitMinutes.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p13_UpperLimitMinutes);
			command.Parameters.Add(p13_UpperLimitMinutes);

			DbParameter p14_PeriodType = command.CreateParameter();
			p14_PeriodType.ParameterName = "p14_PeriodType";
			p14_PeriodType.DbType = DbType.Int32;
			// PeriodType and the four period bounds after it are bound directly with no null
			// check. Whatever the object holds is written as is.
			p14_PeriodType.Value = objTADailySumSetting.PeriodType;
			DBManager.dbHelper.PrepareParameter(ref p14_PeriodType);
			command.Parameters.Add(p14_PeriodType);

			DbParameter p15_PeriodTypeFromMonths = command.CreateParameter();
			p15_PeriodTypeFromMonths.ParameterName = "p15_PeriodTypeFromMonths";
			p15_PeriodTypeFromMonths.DbType = DbType.Int32;
			p15_PeriodTypeFromMonths.Value = objTADailySumSetting.PeriodTypeFromMonths;
			DBManager.dbHelper.PrepareParameter(ref p15_PeriodTypeFromMonths);
			command.Parameters.Add(p15_PeriodTypeFromMonths);

			DbParameter p16_PeriodTypeFromDays = command.CreateParameter();
			p16_PeriodTypeFromDays.ParameterName = "p16_PeriodTypeFromDays";
			p16_PeriodTypeFromDays.DbType = DbType.Int32;
			p16_PeriodTypeFromDays.Value = objTADailySumSetting.PeriodTypeFromDays;
			DBManager.dbHelper.PrepareParameter(ref p16_PeriodTypeFromDays);
			command.Parameters.Add(p16_PeriodTypeFromDays);

			DbParameter p17_PeriodTypeToMonths = command.CreateParameter();
			p17_PeriodTypeToMonths.ParameterName = "p17_PeriodTypeToMonths";
			p17_PeriodTypeToMonths.DbType = DbType.Int32;
			p17_PeriodTypeToMonths.Value = objTADailySumSetting.PeriodTypeToMonths;
			DBManager.dbHelper.PrepareParameter(ref p17_PeriodTypeToMonths);
			command.Parameters.Add(p17_PeriodTypeToMonths);

			DbParameter p18_PeriodTypeToDays = command.CreateParameter();
			p18_PeriodTypeToDays.ParameterName = "p18_PeriodTypeToDays";
			p18_PeriodTypeToDays.DbType = DbType.Int32;
			p18_PeriodTypeToDays.Value = objTADailySumSetting.PeriodTypeToDays;
			DBManager.dbHelper.PrepareParameter(ref p18_PeriodTypeToDays);
			command.Parameters.Add(p18_PeriodTypeToDays);
		}
	}
}
