/*
 * Static data mapper that stores LunchUserSelectedMeal objects as rows and reads them back,
 * building each statement from SQL fragments stored by SetSQLs and a table name wrapped in
 * DBManager.IQC. SetSQLs has to run before any other method, because every fragment starts empty
 * and every statement concatenates them as given. Writes go through AddParameters, which binds the
 * entity's thirteen non-key fields under the names p1_Deleted to p13_ChangeType. Reads go through
 * MapFromReader, which reads columns by position 0 to 13, so the select column list must keep that
 * order. The where, custom, count and delete-where variants all run the where text through
 * dbHelper, copy each DbMapParameter onto the command and then execute.
 */
namespace Fentevo.DomainMaps
{
	using System;
	using System.Collections.Generic;
	using System.Data.Common;
	using Fentevo.DAL;
	using Fentevo.Domain.Lunch;


	/// <summary>
	/// Has no instance state: every member is static, so the fragments are shared by all callers,
	/// and the last SetSQLs call decides them for everyone.
	/// </summary>
	public class LunchUserSelectedMealMap
	{
		#region partial map
		/// <summary>
		/// Appended directly after the quoted table name with no space between them, so it must
		/// carry the rest of the INSERT statement, including its own leading space.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		/// <summary>
		/// Used verbatim after SELECT. MapFromReader reads by ordinal, so the columns must run Id,
		/// Deleted, UserId, Date, PlaceId, OrderedMenuId, ActualMenuId, Status, IntervalId,
		/// ScheduleId, UserType, VisitorId, TimeServed, ChangeType.
		/// </summary>
		public static string SelectProperties { get; private set; } = string.Empty;


		/// <summary>
		/// Placed after " SET " and immediately before PrimaryKeyWhereClause, so it holds only the
		/// assignments.
		/// </summary>
		protected static string UpdateProperties = string.Empty;
		/// <summary>
		/// Appended with no separating space in Update, Select and Delete, so it needs its own
		/// leading space. Those three bind the key under the name par_Id.
		/// </summary>
		protected static string PrimaryKeyWhereClause = string.Empty;
		/// <summary>
		/// Always wrapped in DBManager.IQC on both sides, so it is given unquoted.
		/// </summary>
		protected static string TableName = string.Empty;


		// Set sql queries from supplied modules (like Module class)
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		// Select properties to be used. All of them or only some: if needed - to readup incomplete entry
		public static string SelectPropertiesWithAlias(string alias)
		{
			// Prefixes the first column and every column that follows a ", " separator. For
			// example, alias "m" with "Id, Deleted, UserId" gives "m.Id, m.Deleted, m.UserId".
			// Columns separated by a bare comma get no alias, and an empty list yields "m.".
			string selectProps = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return selectProps;
		}

		#endregion

		#region Insert, Update, Select methods

		// Insert method
		public static int Insert(LunchUserSelectedMeal objLunchUserSelectedMeal)
		{
			string sqlCommandText = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommandText;
				AddParameters(command, objLunchUserSelectedMeal);
				// The key returned by ExecuteInsert is written back into the caller's object, so
				// that instance carries its new Id after the call.
				objLunchUserSelectedMeal.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(LunchUserSelectedMeal));
			}
			return objLunchUserSelectedMeal.Id;
		}

		// Update method
		public static int Update(LunchUserSelectedMeal objLunchUserSelectedMeal)
		{

			string sqlCommandText = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommandText;
				// The key is bound separately as par_Id because AddParameters binds only the
				// non-key fields.
				DbParameter dbPrm = command.CreateParameter();
				dbPrm.DbType = System.Data.DbType.Int32;
				dbPrm.ParameterName = "par_Id"; dbPrm.Value = objLunchUserSelectedMeal.Id;
				command.Parameters.Add(dbPrm);
				AddParameters(command, objLunchUserSelectedMeal);
				// Returns the affected-row count, which is 0 when no row has this Id.
				return command.ExecuteNonQuery();

			}
		}

		// Select method
		public static LunchUserSelectedMeal Select(int id)
		{
			string sqlCommandText = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommandText;
				DbParameter dbPrm = command.CreateParameter();
				dbPrm.DbType = System.Data.DbType.Int32;
				dbPrm.ParameterName = "par_Id";
				dbPrm.Value = id;
				command.Parameters.Add(dbPrm);

				// This instance is replaced by MapFromReader when a row exists. When none is found
				// the method returns null instead, so callers must check for null.
				LunchUserSelectedMeal objLunchUserSelectedMeal = new LunchUserSelectedMeal();

				// SingleRow tells the provider at most one row is wanted.
				using (DbDataReader dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
				{
					if (dbReader.HasRows && dbReader.Read())
						objLunchUserSelectedMeal = MapFromReader(dbReader);
					else
						return null;
				}
				return objLunchUserSelectedMeal;
			}
		}

		// Select All method without parameter
		public static List<LunchUserSelectedMeal> SelectAll(bool includeDeleted)
		{
			// A null cacheWhereClause adds no clause and no extra parameters, leaving only the
			// optional Deleted filter.
			return SelectAll(includeDeleted, null);
		}

		// Select All method
		public static List<LunchUserSelectedMeal> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string sqlCommandText = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			// Appended raw, so a non-empty cacheWhereClause must bring its own WHERE keyword.
			if (cacheWhereClause != null)
				sqlCommandText += " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{

				// Filters to Deleted bound as false. A null, empty or whitespace-only clause gets
				// " where" instead of " and", so "  " produces "...   where Deleted=" plus the
				// parameter.
				if (!includeDeleted)
				{
					// Joined with "and" to a given cacheWhereClause, which holds the WHERE.
					sqlCommandText += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					DbParameter deletedPrm = command.CreateParameter();
					deletedPrm.ParameterName = "deleted";
					deletedPrm.DbType = System.Data.DbType.Boolean;
					deletedPrm.Value = false;
					DBManager.dbHelper.PrepareParameter(ref deletedPrm);
					command.Parameters.Add(deletedPrm);

				}

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var prm in dbParams)
					{
						DbParameter dbPrm = command.CreateParameter();
						dbPrm.ParameterName = prm.Name; dbPrm.DbType = prm.ParamType; dbPrm.Value = prm.Value;
						DBManager.dbHelper.PrepareParameter(ref dbPrm);
						command.Parameters.Add(dbPrm);
					}
				}

				// Assigned only after the Deleted filter may have been appended inside this block,
				// so the command receives the final text.
				command.CommandText = sqlCommandText;

				List<LunchUserSelectedMeal> objLunchUserSelectedMealList = new List<LunchUserSelectedMeal>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					// An empty result leaves the list empty; this method never returns null.
					while (dbReader.HasRows && dbReader.Read())
						objLunchUserSelectedMealList.Add(MapFromReader(dbReader));
					return objLunchUserSelectedMealList;
				}
			}
		}

		// select by parameters - inside model: fill string for where clause, list of parameters and returns list of entries
		public static List<LunchUserSelectedMeal> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Shares all query building with the sliced variant, asking for no slicing.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}


		// Sliced select by parameters - limit+offset results set. Set limit to 0 and offset to 0 for no restrictions
		public static List<LunchUserSelectedMeal> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The where text passes through PrepareWhereClause before being appended after a
			// single space.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sqlCommandText = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			// dbHelper appends limit and offset to the finished statement, so the slicing syntax
			// is decided there.
			sqlCommandText = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommandText, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommandText;

				// Each DbMapParameter is copied by name, type and value and passed through
				// PrepareParameter. The names must match the placeholders used in sqlWhere.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var prm in dbParams)
					{
						DbParameter dbPrm = command.CreateParameter();
						dbPrm.ParameterName = prm.Name; dbPrm.DbType = prm.ParamType; dbPrm.Value = prm.Value;
						DBManager.dbHelper.PrepareParameter(ref dbPrm);
						command.Parameters.Add(dbPrm);
					}
				}

				List<LunchUserSelectedMeal> objLunchUserSelectedMealList = new List<LunchUserSelectedMeal>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						objLunchUserSelectedMealList.Add(MapFromReader(dbReader));
				}
				return objLunchUserSelectedMealList;
			}
		}


		// custom select: pass complete sql and the list of parameters - simple but not so DRY (not recommended)
		public static List<LunchUserSelectedMeal> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		// Sliced custom select (not recommended): pass complete sql and the list of parameters - limit+offset results set. Set limit to 0 and offset to 0 for no restrictions
		public static List<LunchUserSelectedMeal> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller supplies the whole statement, so its columns must still follow the
			// ordinal layout MapFromReader expects.
			string sqlCommandText = sql;
			// The entire custom statement, not just a where fragment, goes through
			// PrepareWhereClause.
			sqlCommandText = DBManager.dbHelper.PrepareWhereClause(sqlCommandText);
			sqlCommandText = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommandText, limit, offset);


			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommandText;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var prm in dbParams)
					{
						DbParameter dbPrm = command.CreateParameter();
						dbPrm.ParameterName = prm.Name; dbPrm.DbType = prm.ParamType; dbPrm.Value = prm.Value;
						DBManager.dbHelper.PrepareParameter(ref dbPrm);
						command.Parameters.Add(dbPrm);
					}
				}

				List<LunchUserSelectedMeal> objLunchUserSelectedMealList = new List<LunchUserSelectedMeal>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						objLunchUserSelectedMealList.Add(MapFromReader(dbReader));
				}
				return objLunchUserSelectedMealList;
			}
		}

		// Select one by parameters - merely a limit 1 clause - ok for long lists
		public static LunchUserSelectedMeal SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Requests limit 1, offset 0, and returns the first item or null when nothing matches.
			// Which row comes first depends on any ORDER BY inside sqlWhere.
			var items = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (items != null && items.Count > 0)
			{
				return items[0];
			}
			return null;
		}

		// Select count -for easiness of selects with where clause: fill string for where clause, list of parameters and show count number
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			// Counts rows of the table matching the prepared where text; an empty condition counts
			// every row.
			string sqlCommand = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var prm in dbParams)
					{
						DbParameter dbPrm = command.CreateParameter();
						dbPrm.ParameterName = prm.Name; dbPrm.DbType = prm.ParamType; dbPrm.Value = prm.Value;
						DBManager.dbHelper.PrepareParameter(ref dbPrm);
						command.Parameters.Add(dbPrm);
					}
				}

				// Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
				// such as a long.
				int cnt = Convert.ToInt32(command.ExecuteScalar());
				return cnt;
			}
		}

		// Delete method
		public static int Delete(LunchUserSelectedMeal objLunchUserSelectedMeal)
		{

			// Deletes by key only; the passed object is left as it was, Id included.
			string sqlCommandText = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommandText;
				DbParameter dbPrm = command.CreateParameter();
				dbPrm.DbType = System.Data.DbType.Int32;
				dbPrm.ParameterName = "par_Id";
				dbPrm.Value = objLunchUserSelectedMeal.Id;
				command.Parameters.Add(dbPrm);

				return command.ExecuteNonQuery();

			}
		}

		// Delete method simple: fill string for where clause, list of parameters and delete
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Whatever sqlWhere does not filter out is deleted, so a clause with no condition
			// covers the whole table.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sqlCommandText = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommandText;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var prm in dbParams)
					{
						DbParameter dbPrm = command.CreateParameter();
						dbPrm.ParameterName = prm.Name; dbPrm.DbType = prm.ParamType; dbPrm.Value = prm.Value;
						DBManager.dbHelper.PrepareParameter(ref dbPrm);
						command.Parameters.Add(dbPrm);
					}
				}
				// Returns the number of rows removed.
				int cnt = Convert.ToInt32(command.ExecuteNonQuery());
				return cnt;

			}
		}


		#endregion Insert, Update, Select methods

		#region Mapping Methods

		// Method to fill Mapped LunchUserSelectedMeal instance from SELECT query.
		public static LunchUserSelectedMeal MapFromReader(DbDataReader dbReader)
		{
			// Columns are read by ordinal. A NULL column leaves that property at the value the new
			// instance already has.
			LunchUserSelectedMeal objLunchUserSelectedMeal = new LunchUserSelectedMeal();
			if (!dbReader.IsDBNull(0)) objLunchUserSelectedMeal.Id = dbReader.GetInt32(0);
			// Read with GetValue and Convert.ToBoolean, so both boolean and numeric columns map;
			// for example, 1 becomes true.
			if (!dbReader.IsDBNull(1)) objLunchUserSelectedMeal.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2)) objLunchUserSelectedMeal.UserId = dbReader.GetInt32(2);
			if (!dbReader.IsDBNull(3)) objLunchUserSelectedMeal.Date = dbReader.GetDateTime(3);
			if (!dbReader.IsDBNull(4)) objLunchUserSelectedMeal.PlaceId = dbReader.GetInt32(4);
			if (!dbReader.IsDBNull(5)) objLunchUserSelectedMeal.OrderedMenuId = dbReader.GetInt32(5);
			if (!dbReader.IsDBNull(6)) objLunchUserSelectedMeal.ActualMenuId = dbReader.GetInt32(6);
			// Status, UserType and ChangeType are stored as integers and cast to their enums. The
			// cast does not validate, so an unknown number becomes an undefined enum value.
			if (!dbReader.IsDBNull(7)) objLunchUserSelectedMeal.Status = (LunchUserSelectedMeal.LunchStatus)dbReader.GetInt32(7);
			if (!dbReader.IsDBNull(8)) objLunchUserSelectedMeal.IntervalId = dbReader.GetInt32(8);
			if (!dbReader.IsDBNull(9)) objLunchUserSelectedMeal.ScheduleId = dbReader.GetInt32(9);
			if (!dbReader.IsDBNull(10)) objLunchUserSelectedMeal.UserType = (LunchUserSelectedMeal.LunchUserType)dbReader.GetInt32(10);
			if (!dbReader.IsDBNull(11)) objLunchUserSelectedMeal.VisitorId = dbReader.GetInt32(11);
			if (!dbReader.IsDBNull(12)) objLunchUserSelectedMeal.TimeServed = dbReader.GetDateTime(12);
			if (!dbReader.IsDBNull(13)) objLunchUserSelectedMeal.ChangeType = (LunchUserSelectedMeal.LunchUserChangeType)dbReader.GetInt32(13);
			return objLunchUserSelectedMeal;
		}

		// Method to prepare object query parameters
		public static void AddParameters(FentevoCommand command, LunchUserSelectedMeal objLunchUserSelectedMeal)
		{

			// Binds Deleted through ChangeType in that order but never Id, which Insert takes from
			// ExecuteInsert and Update binds itself.
			DbParameter p1 = command.CreateParameter();
			// Deleted and both date fields use DBManager's configured types instead of fixed
			// DbTypes.
			p1.ParameterName = "p1_Deleted"; p1.DbType = DBManager.DbBoolType; p1.Value = objLunchUserSelectedMeal.Deleted;
			DBManager.dbHelper.PrepareParameter(ref p1);
			command.Parameters.Add(p1);
			DbParameter p2 = command.CreateParameter();
			p2.ParameterName = "p2_UserId"; p2.DbType = System.Data.DbType.Int32; p2.Value = objLunchUserSelectedMeal.UserId;
			DBManager.dbHelper.PrepareParameter(ref p2);
			command.Parameters.Add(p2);
			DbParameter p3 = command.CreateParameter();
			p3.ParameterName = "p3_Date"; p3.DbType = DBManager.DbDateType; p3.Value = objLunchUserSelectedMeal.Date;
			DBManager.dbHelper.PrepareParameter(ref p3);
			command.Parameters.Add(p3);
			DbParameter p4 = command.CreateParameter();
			p4.ParameterName = "p4_PlaceId"; p4.DbType = System.Data.DbType.Int32; p4.Value = objLunchUserSelectedMeal.PlaceId;
			DBManager.dbHelper.PrepareParameter(ref p4);
			command.Parameters.Add(p4);
			DbParameter p5 = command.CreateParameter();
			p5.ParameterName = "p5_OrderedMenuId"; p5.DbType = System.Data.DbType.Int32; p5.Value = objLunchUserSelectedMeal.OrderedMenuId;
			DBManager.dbHelper.PrepareParameter(ref p5);
			command.Parameters.Add(p5);
			DbParameter p6 = command.CreateParameter();
			p6.ParameterName = "p6_ActualMenuId"; p6.DbType = System.Data.DbType.Int32; p6.Value = objLunchUserSelectedMeal.ActualMenuId;
			DBManager.dbHelper.PrepareParameter(ref p6);
			command.Parameters.Add(p6);
			DbParameter p7 = command.CreateParameter();
			// The enum value is assigned directly under DbType Int32, matching the integer read
			// back in MapFromReader.
			p7.ParameterName = "p7_Status"; p7.DbType = System.Data.DbType.Int32; p7.Value = objLunchUserSelectedMeal.Status;
			DBManager.dbHelper.PrepareParameter(ref p7);
			command.Parameters.Add(p7);
			DbParameter p8 = command.CreateParameter();
			p8.ParameterName = "p8_IntervalId"; p8.DbType = System.Data.DbType.Int32; p8.Value = objLunchUserSelectedMeal.IntervalId;
			DBManager.dbHelper.PrepareParameter(ref p8);
			command.Parameters.Add(p8);
			DbParameter p9 = command.CreateParameter();
			p9.ParameterName = "p9_ScheduleId"; p9.DbType = System.Data.DbType.Int32; p9.Value = objLunchUserSelectedMeal.ScheduleId;
			DBManager.dbHelper.PrepareParameter(ref p9);
			command.Parameters.Add(p9);
			DbParameter p10 = command.CreateParameter();
			// Bound the same way as Status, as an enum value under Int32.
			p10.ParameterName = "p10_UserType"; p10.DbType = System.Data.DbType.Int32; p10.Value = objLunchUserSelectedMeal.UserType;
			DBManager.dbHelper.PrepareParameter(ref p10);
			command.Parameters.Add(p10);
			DbParameter p11 = command.CreateParameter();
			p11.ParameterName = "p11_VisitorId"; p11.DbType = System.Data.DbType.Int32; p11.Value = objLunchUserSelectedMeal.VisitorId;
			DBManager.dbHelper.PrepareParameter(ref p11);
			command.Parameters.Add(p11);
			DbParameter p12 = command.CreateParameter();
			// TimeServed uses DbDateType like Date, the only other date field.
			p12.ParameterName = "p12_TimeServed"; p12.DbType = DBManager.DbDateType; p12.Value = objLunchUserSelectedMeal.TimeServed;
			DBManager.dbHelper.PrepareParameter(ref p12);
			command.Parameters.Add(p12);
			DbParameter p13 = command.CreateParameter();
			// The last of the thirteen parameters; its name must match the one used in the insert
			// and update fragments.
			p13.ParameterName = "p13_ChangeType"; p13.DbType = System.Data.DbType.Int32; p13.Value = objLunchUserSelectedMeal.ChangeType;
			DBManager.dbHelper.PrepareParameter(ref p13);
			command.Parameters.Add(p13);
		}
		#endregion
		
	}

}
