/*
 * Maps Interval objects to rows of one database table and back, using SQL fragments that SetSQLs
 * stores in static fields shared by every caller in the process. SetSQLs has to run before the
 * other methods, because each statement is built by joining those fragments to the quoted table
 * name. Writes go through AddParameters, which binds the object's 73 settings as parameters p1 to
 * p73. Reads turn each result row into an Interval with MapFromReader, which reads columns by
 * position. The query methods differ only in how the statement text is built; each then adds the
 * caller's parameters, runs the command and maps every row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;

using Fentevo.DAL;
using Fentevo.Domain;

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// Holds no instance state: every member is static, so fragments set through SetSQLs apply to
	/// all callers at once, and changing them affects every statement built afterwards.
	/// </summary>
	public class IntervalMap
	{

		/// <summary>
		/// Replaces all five fragments in one call, and each is pasted in verbatim. insert follows
		/// the quoted table name directly, update follows " SET ", and the primary-key clause
		/// follows the table name or the assignment list with nothing in between, so these strings
		/// carry their own leading spaces and keywords. Update, Select and Delete pair the
		/// primary-key clause with a parameter named par_Id.
		/// </summary>
		public static void SetSQLs(
			string insert, string select, string update,
			string primaryKeyWhereClause, string tableName)
		{
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		/// <summary>
		/// Qualifies every column for use in joins by putting the alias before the first column and
		/// after every ", " separator. For SelectProperties "Id, Deleted, Name" and alias "i" the
		/// result is "i.Id, i.Deleted, i.Name". A column separated any other way, such as by a
		/// comma with no space, does not get the prefix.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
			return alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
		}

		#region "Insert/Update/Select methods"

		/// <summary>
		/// Placed right after the quoted table name in Insert, so it has to supply both the column
		/// list and the value placeholders, named after AddParameters' p1 to p73.
		/// </summary>
		protected static string InsertProperties = "";

		/// <summary>
		/// Column list used by every SELECT built here. Its order has to match the ordinals
		/// MapFromReader reads, 0 for Id through 73 for WorkSchedule. It can be read from outside
		/// but is set only through SetSQLs.
		/// </summary>
		public static string SelectProperties { get; private set; } = "";

		/// <summary>
		/// Assignment list placed after " SET " in Update and followed directly by
		/// PrimaryKeyWhereClause; its placeholders use the p1 to p73 names.
		/// </summary>
		protected static string UpdateProperties = "";
		/// <summary>
		/// Appended with no separator in Update, Select and Delete, each of which binds the row key
		/// as par_Id.
		/// </summary>
		protected static string PrimaryKeyWhereClause = "";

		/// <summary>
		/// Wrapped in DBManager.IQC on both sides in every statement.
		/// </summary>
		protected static string TableName = "";

		/// <summary>
		/// Adds a row from objInterval, then writes the key that ExecuteInsert returns back into
		/// objInterval.Id, so the caller's object is changed as well as the key being returned. No
		/// Id parameter is bound; the key comes only from ExecuteInsert, which is given
		/// typeof(Interval).
		/// </summary>
		public static int Insert(Interval objInterval)
		{
			// If IQC were a double quote and TableName were Interval, the text would start INSERT
			// INTO "Interval" and continue with InsertProperties unchanged.
			String sql = "INSERT INTO " +
				DBManager.IQC + TableName + DBManager.IQC +
				InsertProperties;

			using (FentevoCommand tCmd = DBManager.dbHelper.CreateCommand())
			{
				tCmd.CommandText = sql;
				AddParameters(tCmd, objInterval);

				objInterval.Id = DBManager.dbHelper.ExecuteInsert(tCmd, typeof(Interval));
			}

			return objInterval.Id;
		}

		/// <summary>
		/// Rewrites all 73 mapped settings of the row whose key equals objInterval.Id. It returns
		/// the ExecuteNonQuery count, so 0 means no row had that Id.
		/// </summary>
		public static int Update(Interval objInterval)
		{
			// The text comes out as UPDATE, the quoted table, " SET ", the assignments, then the
			// key clause.
			String sql = "UPDATE " +
				DBManager.IQC + TableName + DBManager.IQC +
				" SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand tCmd = DBManager.dbHelper.CreateCommand())
			{
				tCmd.CommandText = sql;
				// par_Id is added before the p1 to p73 parameters that AddParameters appends.
				DbParameter tIDPar = tCmd.CreateParameter();
				tIDPar.DbType = DbType.Int32;
				tIDPar.ParameterName = "par_Id";
				tIDPar.Value = objInterval.Id;
				tCmd.Parameters.Add(tIDPar);

				AddParameters(tCmd, objInterval);

				return tCmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Loads one Interval by key, or returns null when no row matches.
		/// CommandBehavior.SingleRow lets the provider stop after the first row, so if the key
		/// clause matched several rows only the first is mapped.
		/// </summary>
		public static Interval Select(Int32 id)
		{
			String sql = "SELECT " + SelectProperties + " FROM " +
				DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand dbCmd = DBManager.dbHelper.CreateCommand())
			{
				dbCmd.CommandText = sql;

				DbParameter tIDPar = dbCmd.CreateParameter();
				tIDPar.DbType = DbType.Int32;
				tIDPar.ParameterName = "par_Id";
				tIDPar.Value = id;
				dbCmd.Parameters.Add(tIDPar);

				var tInterval = new Interval();

				using (DbDataReader dbReader = dbCmd.ExecuteReader(CommandBehavior.SingleRow))
				{
					// HasRows is checked first, so an empty result goes straight to the null
					// return and the placeholder created above is discarded.
					if (dbReader.HasRows && dbReader.Read())
						tInterval = MapFromReader(dbReader);
					else
						return null;
				}

				return tInterval;
			}
		}

		/// <summary>
		/// Shorthand for the three-argument overload with no extra clause and no parameters. A call
		/// with one argument binds here rather than to the overload whose trailing parameters are
		/// optional.
		/// </summary>
		public static List<Interval> SelectAll(Boolean includeDeleted)
		{
			return SelectAll(includeDeleted, null, null);
		}

		/// <summary>
		/// Reads the whole table, narrowed if wanted by cacheWhereClause, which is appended after a
		/// single space and binds its placeholders through dbParams. The deleted filter and the
		/// caller's parameters go onto the same command, so the name "deleted" is already taken by
		/// the filter's parameter.
		/// </summary>
		public static List<Interval> SelectAll(
			Boolean includeDeleted, String cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			String sql = "SELECT " + SelectProperties + " FROM " +
				DBManager.IQC + TableName + DBManager.IQC;

			// Only null skips the clause. An empty or whitespace-only string is still appended,
			// and the check below treats it as absent and starts a new "where".
			if (cacheWhereClause != null)
				sql += " " + cacheWhereClause;

			using (FentevoCommand dbCmd = DBManager.dbHelper.CreateCommand())
			{
				// Excluding deleted rows appends a "Deleted=" condition, joined with "and" after a
				// non-empty cacheWhereClause and with "where" otherwise. The two filters must be
				// written so the combined SQL stays valid.
				if (includeDeleted == false)
				{
					// For example, with cacheWhereClause "where Parent=:par" and a DbParamChar of
					// ":", the statement ends "where Parent=:par and Deleted=:deleted"; with no
					// clause it ends "where Deleted=:deleted".
					sql += (String.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") +
						" Deleted=" + DBManager.DbParamChar + "deleted";

					// Binds false, so only rows whose Deleted flag is false come back. The
					// parameter's name omits DbParamChar, which appears only in the SQL text.
					DbParameter tIDPar = dbCmd.CreateParameter();
					tIDPar.ParameterName = "deleted";
					tIDPar.DbType = DbType.Boolean;
					tIDPar.Value = false;
					// PrepareParameter takes the parameter by ref and may hand back a different
					// instance, so the variable is added to the command only after this call.
					DBManager.dbHelper.PrepareParameter(ref tIDPar);
					dbCmd.Parameters.Add(tIDPar);
				}

				// Caller parameters are added after the deleted filter. Each DbMapParameter
				// supplies a name, a DbType and a value and goes through the same PrepareParameter
				// step.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						DbParameter dbPar = dbCmd.CreateParameter();
						dbPar.ParameterName = p.Name;
						dbPar.DbType = p.ParamType;
						dbPar.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref dbPar);
						dbCmd.Parameters.Add(dbPar);
					}
				}

				// The text is assigned only at this point because the deleted filter above may
				// still have extended it.
				dbCmd.CommandText = sql;
				var tIntervalList = new List<Interval>();

				using (DbDataReader dbReader = dbCmd.ExecuteReader())
				{
					// An empty result leaves the loop at once, so the method returns an empty
					// list, never null.
					while (dbReader.HasRows && dbReader.Read())
					{
						tIntervalList.Add(MapFromReader(dbReader));
					}
				}
				return tIntervalList;
			}
		}

		/// <summary>
		/// Unsliced form that passes 0 for both limit and offset, leaving it to
		/// AddOffsetLimitClauses how zeros are rendered.
		/// </summary>
		public static List<Interval> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// Builds SELECT columns FROM table, then a space and the caller's clause once
		/// PrepareWhereClause has processed it. Only after that does AddOffsetLimitClauses extend
		/// the complete statement for paging. Unlike SelectAll, it adds no deleted filter, so rows
		/// flagged deleted come back unless sqlWhere excludes them.
		/// </summary>
		public static List<Interval> SlicedSelectAllWhere(
			string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = "SELECT " + SelectProperties + " FROM " +
				DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			// Paging is applied to the finished statement, after the caller's clause, so any
			// ordering in sqlWhere decides which rows fall in the slice. With limit 10 and offset
			// 20 the helper is asked for at most ten rows after the first twenty.
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

			using (FentevoCommand dbCmd = DBManager.dbHelper.CreateCommand())
			{
				dbCmd.CommandText = sql;

				// Parameters are bound in list order, each through PrepareParameter before it is
				// added.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						DbParameter dbPar = dbCmd.CreateParameter();
						dbPar.ParameterName = p.Name;
						dbPar.DbType = p.ParamType;
						dbPar.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref dbPar);
						dbCmd.Parameters.Add(dbPar);
					}
				}

				var tIntervalList = new List<Interval>();

				using (DbDataReader dbReader = dbCmd.ExecuteReader())
				{
					// An empty result gives an empty list rather than null.
					while (dbReader.HasRows && dbReader.Read())
					{
						tIntervalList.Add(MapFromReader(dbReader));
					}
				}

				return tIntervalList;
			}
		}

		/// <summary>
		/// Runs a complete statement the caller wrote, unsliced; it still passes through
		/// PrepareWhereClause and through AddOffsetLimitClauses with zeros.
		/// </summary>
		public static List<Interval> SelectAllCustom(
			string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// PrepareWhereClause is applied to the whole statement here, not just a clause. The
		/// statement has to return the Interval columns in SelectProperties order, because
		/// MapFromReader reads them by position: a query that put Name first would have column 0
		/// read as the Id.
		/// </summary>
		public static List<Interval> SlicedSelectAllCustom(
			string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			string tSql = sql;

			tSql = DBManager.dbHelper.PrepareWhereClause(tSql);

			tSql = DBManager.dbHelper.AddOffsetLimitClauses(tSql, limit, offset);

			using (FentevoCommand dbCmd = DBManager.dbHelper.CreateCommand())
			{
				dbCmd.CommandText = tSql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						DbParameter dbPar = dbCmd.CreateParameter();
						dbPar.ParameterName = p.Name;
						dbPar.DbType = p.ParamType;
						dbPar.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref dbPar);
						dbCmd.Parameters.Add(dbPar);
					}
				}

				var tIntervalList = new List<Interval>();

				using (DbDataReader dbReader = dbCmd.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						tIntervalList.Add(MapFromReader(dbReader));
					}
				}

				return tIntervalList;
			}
		}

		/// <summary>
		/// Asks for a slice of one row at offset 0 and returns it, or null when nothing matches.
		/// Unless sqlWhere has an ORDER BY, the database decides which matching row comes first.
		/// </summary>
		public static Interval SelectOneWhere(
			string sqlWhere, List<DbMapParameter> dbParams)
		{
			List<Interval> tIntervalList =
				SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

			if (tIntervalList != null && tIntervalList.Count > 0)
				return tIntervalList[0];
			else
				return null;
		}

		/// <summary>
		/// Counts matching rows with SELECT count(*) over the same table and prepared clause as
		/// SlicedSelectAllWhere, with no paging and no deleted filter.
		/// </summary>
		public static int Count(
			string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			var sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand dbCmd = DBManager.dbHelper.CreateCommand())
			{
				dbCmd.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						DbParameter dbPar = dbCmd.CreateParameter();
						dbPar.ParameterName = p.Name;
						dbPar.DbType = p.ParamType;
						dbPar.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref dbPar);
						dbCmd.Parameters.Add(dbPar);
					}
				}

				// Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
				// such as a 64-bit or decimal value, and throws OverflowException above
				// int.MaxValue.
				var tCount = Convert.ToInt32(dbCmd.ExecuteScalar());
				return tCount;
			}
		}

		/// <summary>
		/// Removes the row itself by its key rather than setting the Deleted flag that SelectAll
		/// filters on. Only objInterval.Id is read. The return is the affected-row count, 0 when no
		/// row has that key.
		/// </summary>
		public static int Delete(Interval objInterval)
		{

			String sql = "DELETE FROM " +
				DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand tCmd = DBManager.dbHelper.CreateCommand())
			{
				tCmd.CommandText = sql;
				DbParameter tIDPar = tCmd.CreateParameter();
				tIDPar.DbType = DbType.Int32;
				tIDPar.ParameterName = "par_Id";
				tIDPar.Value = objInterval.Id;
				tCmd.Parameters.Add(tIDPar);

				return tCmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Deletes every row matching the prepared clause and returns how many were removed, with
		/// no paging and no deleted filter. If PrepareWhereClause yields an empty string, the
		/// statement has no condition and removes every row of the table.
		/// </summary>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = "DELETE FROM " +
				DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand dbCmd = DBManager.dbHelper.CreateCommand())
			{
				dbCmd.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var p in dbParams)
					{
						DbParameter dbPar = dbCmd.CreateParameter();
						dbPar.ParameterName = p.Name;
						dbPar.DbType = p.ParamType;
						dbPar.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref dbPar);
						dbCmd.Parameters.Add(dbPar);
					}
				}

				var tRowsAffected = Convert.ToInt32(dbCmd.ExecuteNonQuery());
				return tRowsAffected;
			}
		}

		/// <summary>
		/// Builds an Interval from the reader's current row by ordinal, 0 through 73, so it depends
		/// on the column order of SelectProperties or of the caller's custom SQL rather than on
		/// column names. The reader has to be on a row already, because this method never calls
		/// Read. A NULL column is skipped, and the property keeps what new Interval() gave it.
		/// </summary>
		public static Interval MapFromReader(DbDataReader dbReader)
		{
			var tInterval = new Interval();

			if (!dbReader.IsDBNull(0))
				tInterval.Id = dbReader.GetInt32(0);
			// Flags go through Convert.ToBoolean on the raw value, so both boolean and numeric
			// columns load. A numeric 0 maps to false and any non-zero number, such as 1 or 2,
			// maps to true.
			if (!dbReader.IsDBNull(1))
				tInterval.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2))
				tInterval.StartMin = dbReader.GetInt32(2);
			if (!dbReader.IsDBNull(3))
				tInterval.StopMin = dbReader.GetInt32(3);
			if (!dbReader.IsDBNull(4))
				tInterval.Name = dbReader.GetString(4);
			if (!dbReader.IsDBNull(5))
				tInterval.Button = dbReader.GetInt32(5);
			if (!dbReader.IsDBNull(6))
				tInterval.Memo = dbReader.GetString(6);
			if (!dbReader.IsDBNull(7))
				tInterval.Parent = dbReader.GetInt32(7);
			if (!dbReader.IsDBNull(8))
				tInterval.MaxDuration = dbReader.GetInt32(8);
			// Enum columns are cast from the stored integer without a range check, so a number
			// with no named member still loads as that number.
			if (!dbReader.IsDBNull(9))
				tInterval.MaxDurationModifier = (MaxDurationModifierType)dbReader.GetInt32(9);
			if (!dbReader.IsDBNull(10))
				tInterval.Monday = Convert.ToBoolean(dbReader.GetValue(10));
			if (!dbReader.IsDBNull(11))
				tInterval.Tuesday = Convert.ToBoolean(dbReader.GetValue(11));
			if (!dbReader.IsDBNull(12))
				tInterval.Wednesday = Convert.ToBoolean(dbReader.GetValue(12));
			if (!dbReader.IsDBNull(13))
				tInterval.Thursday = Convert.ToBoolean(dbReader.GetValue(13));
			if (!dbReader.IsDBNull(14))
				tInterval.Friday = Convert.ToBoolean(dbReader.GetValue(14));
			if (!dbReader.IsDBNull(15))
				tInterval.Saturday = Convert.ToBoolean(dbReader.GetValue(15));
			if (!dbReader.IsDBNull(16))
				tInterval.Sunday = Convert.ToBoolean(dbReader.GetValue(16));
			if (!dbReader.IsDBNull(17))
				tInterval.Holiday = Convert.ToBoolean(dbReader.GetValue(17));
			if (!dbReader.IsDBNull(18))
				tInterval.IsTA = Convert.ToBoolean(dbReader.GetValue(18));
			if (!dbReader.IsDBNull(19))
				tInterval.StartAt = dbReader.GetInt32(19);
			if (!dbReader.IsDBNull(20))
				tInterval.StartAtModifier = (StartAtModifierType)dbReader.GetInt32(20);
			if (!dbReader.IsDBNull(21))
				tInterval.StopAt = dbReader.GetInt32(21);
			if (!dbReader.IsDBNull(22))
				tInterval.StopAtModifier = (StopAtModifierType)dbReader.GetInt32(22);
			if (!dbReader.IsDBNull(23))
				tInterval.AutoFrom = dbReader.GetInt32(23);
			if (!dbReader.IsDBNull(24))
				tInterval.AutoTo = dbReader.GetInt32(24);
			if (!dbReader.IsDBNull(25))
				tInterval.AutoToModifier = (AutoToModifierType)dbReader.GetInt32(25);
			if (!dbReader.IsDBNull(26))
				tInterval.AddEntry = Convert.ToBoolean(dbReader.GetValue(26));
			if (!dbReader.IsDBNull(27))
				tInterval.AddExit = Convert.ToBoolean(dbReader.GetValue(27));
			if (!dbReader.IsDBNull(28))
				tInterval.UseActualTime = Convert.ToBoolean(dbReader.GetValue(28));
			if (!dbReader.IsDBNull(29))
				tInterval.Color = dbReader.GetInt32(29);
			if (!dbReader.IsDBNull(30))
				tInterval.IntervalTypeId = dbReader.GetInt32(30);
			if (!dbReader.IsDBNull(31))
				tInterval.StatisticId = dbReader.GetInt32(31);
			if (!dbReader.IsDBNull(32))
				tInterval.system = Convert.ToBoolean(dbReader.GetValue(32));
			if (!dbReader.IsDBNull(33))
				tInterval.MaxCount = dbReader.GetInt32(33);
			// Convert.ToSingle accepts whichever numeric type the provider returns here, such as
			// double or decimal, and narrows it to float.
			if (!dbReader.IsDBNull(34))
				tInterval.WoPercent = Convert.ToSingle(dbReader.GetValue(34));
			// Season dates use GetDateTime, so the provider has to return a DateTime for these two
			// columns.
			if (!dbReader.IsDBNull(35))
				tInterval.SeasonStartDate = dbReader.GetDateTime(35);
			if (!dbReader.IsDBNull(36))
				tInterval.SeasonEndDate = dbReader.GetDateTime(36);
			if (!dbReader.IsDBNull(37))
				tInterval.LatenessInterval = dbReader.GetInt32(37);
			if (!dbReader.IsDBNull(38))
				tInterval.AlwaysLate = Convert.ToBoolean(dbReader.GetValue(38));
			if (!dbReader.IsDBNull(39))
				tInterval.AddEntryInterval = dbReader.GetInt32(39);
			if (!dbReader.IsDBNull(40))
				tInterval.AddExitInterval = dbReader.GetInt32(40);
			if (!dbReader.IsDBNull(41))
				tInterval.AddEntryTime = dbReader.GetInt32(41);
			if (!dbReader.IsDBNull(42))
				tInterval.AddExitTime = dbReader.GetInt32(42);
			if (!dbReader.IsDBNull(43))
				tInterval.Action = dbReader.GetInt32(43);
			if (!dbReader.IsDBNull(44))
				tInterval.Permit = Convert.ToBoolean(dbReader.GetValue(44));
			if (!dbReader.IsDBNull(45))
				tInterval.RepeatLate = Convert.ToBoolean(dbReader.GetValue(45));
			if (!dbReader.IsDBNull(46))
				tInterval.HolidayExclusive = Convert.ToBoolean(dbReader.GetValue(46));
			if (!dbReader.IsDBNull(47))
				tInterval.Restday = Convert.ToBoolean(dbReader.GetValue(47));
			if (!dbReader.IsDBNull(48))
				tInterval.RestdayExclusive = Convert.ToBoolean(dbReader.GetValue(48));
			if (!dbReader.IsDBNull(49))
				tInterval.Plusday = Convert.ToBoolean(dbReader.GetValue(49));
			if (!dbReader.IsDBNull(50))
				tInterval.AutoFromModifier = (AutoFromModifierType)dbReader.GetInt32(50);
			if (!dbReader.IsDBNull(51))
				tInterval.MinDaySumCondition = dbReader.GetInt32(51);
			if (!dbReader.IsDBNull(52))
				tInterval.MaxDaySumCondition = dbReader.GetInt32(52);
			if (!dbReader.IsDBNull(53))
				tInterval.SplitTime = Convert.ToBoolean(dbReader.GetValue(53));
			if (!dbReader.IsDBNull(54))
				tInterval.StrictMode = Convert.ToBoolean(dbReader.GetValue(54));
			if (!dbReader.IsDBNull(55))
				tInterval.DayOffset = dbReader.GetInt32(55);
			if (!dbReader.IsDBNull(56))
				tInterval.MacroId = dbReader.GetInt32(56);
			if (!dbReader.IsDBNull(57))
				tInterval.ShowDailyIntervalSummary = Convert.ToBoolean(dbReader.GetValue(57));
			if (!dbReader.IsDBNull(58))
				tInterval.AllowLatenessCount = Convert.ToBoolean(dbReader.GetValue(58));
			if (!dbReader.IsDBNull(59))
				tInterval.CloseOpenInterval = Convert.ToBoolean(dbReader.GetValue(59));
			if (!dbReader.IsDBNull(60))
				tInterval.AddEntryInsteadOfOverwrite = Convert.ToBoolean(dbReader.GetValue(60));
			if (!dbReader.IsDBNull(61))
				tInterval.TimetableId = dbReader.GetInt32(61);
			if (!dbReader.IsDBNull(62))
				tInterval.StatisticIdCondition = dbReader.GetInt32(62);
			if (!dbReader.IsDBNull(63))
				tInterval.OvertimeAnnounce = Convert.ToBoolean(dbReader.GetValue(63));
			if (!dbReader.IsDBNull(64))
				tInterval.WoPercentFromWO = Convert.ToBoolean(dbReader.GetValue(64));
			if (!dbReader.IsDBNull(65))
				tInterval.WoPercentStartCondition = dbReader.GetInt32(65);
			if (!dbReader.IsDBNull(66))
				tInterval.WoPercentStopCondition = dbReader.GetInt32(66);
			if (!dbReader.IsDBNull(67))
				tInterval.EntryStartCondition = dbReader.GetInt32(67);
			if (!dbReader.IsDBNull(68))
				tInterval.EntryStopCondition = dbReader.GetInt32(68);
			if (!dbReader.IsDBNull(69))
				tInterval.ExitStartCondition = dbReader.GetInt32(69);
			if (!dbReader.IsDBNull(70))
				tInterval.ExitStopCondition = dbReader.GetInt32(70);
			if (!dbReader.IsDBNull(71))
				tInterval.WoPercentType = (WoPercentType)dbReader.GetInt32(71);
			// StatisticsGroupId is the one nullable integer setting. A NULL here leaves it
			// unassigned, matching the DBNull that AddParameters writes when it has no value.
			if (!dbReader.IsDBNull(72))
				tInterval.StatisticsGroupId = dbReader.GetInt32(72);
			// Ordinal 73 is the last column read, so SelectProperties needs at least 74 columns in
			// this order.
			if (!dbReader.IsDBNull(73))
				tInterval.WorkSchedule = Convert.ToBoolean(dbReader.GetValue(73));

			return tInterval;
		}

		/// <summary>
		/// Binds the 73 mapped settings, which are every column except Id, as parameters named
		/// p1_Deleted through p73_WorkSchedule, numbered in the same order as MapFromReader's
		/// ordinals 1 to 73. InsertProperties and UpdateProperties have to use these names, and
		/// Update adds par_Id on top of them. Each parameter is typed, given its value and passed
		/// by ref to PrepareParameter, which may return a different instance, and only then added
		/// to the command.
		/// </summary>
		public static void AddParameters(FentevoCommand command, Interval objInterval)
		{
			DbParameter tDeletedPar = command.CreateParameter();
			tDeletedPar.ParameterName = "p1_Deleted";
			// Flag columns take their DbType from DBManager.DbBoolType rather than a fixed type,
			// so the parameter type for every flag comes from DBManager.
			tDeletedPar.DbType = DBManager.DbBoolType;
			tDeletedPar.Value = objInterval.Deleted;
			DBManager.dbHelper.PrepareParameter(ref tDeletedPar);
			command.Parameters.Add(tDeletedPar);

			DbParameter tStartMinPar = command.CreateParameter();
			tStartMinPar.ParameterName = "p2_StartMin";
			tStartMinPar.DbType = DbType.Int32;
			tStartMinPar.Value = objInterval.StartMin;
			DBManager.dbHelper.PrepareParameter(ref tStartMinPar);
			command.Parameters.Add(tStartMinPar);

			DbParameter tStopMinPar = command.CreateParameter();
			tStopMinPar.ParameterName = "p3_StopMin";
			tStopMinPar.DbType = DbType.Int32;
			tStopMinPar.Value = objInterval.StopMin;
			DBManager.dbHelper.PrepareParameter(ref tStopMinPar);
			command.Parameters.Add(tStopMinPar);

			DbParameter tNamePar = command.CreateParameter();
			tNamePar.ParameterName = "p4_Name";
			tNamePar.DbType = DbType.String;
			// ADO.NET takes DBNull.Value as SQL NULL, so a null Name is replaced by it before
			// binding.
			if (objInterval.Name != null)
				tNamePar.Value = objInterval.Name;
			else
				tNamePar.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref tNamePar);
			command.Parameters.Add(tNamePar);

			DbParameter tButtonPar = command.CreateParameter();
			tButtonPar.ParameterName = "p5_Button";
			tButtonPar.DbType = DbType.Int32;
			tButtonPar.Value = objInterval.Button;
			DBManager.dbHelper.PrepareParameter(ref tButtonPar);
			command.Parameters.Add(tButtonPar);

			DbParameter tMemoPar = command.CreateParameter();
			tMemoPar.ParameterName = "p6_Memo";
			tMemoPar.DbType = DbType.String;
			// Memo follows the same null rule as Name.
			if (objInterval.Memo != null)
				tMemoPar.Value = objInterval.Memo;
			else
				tMemoPar.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref tMemoPar);
			command.Parameters.Add(tMemoPar);

			DbParameter tParentPar = command.CreateParameter();
			tParentPar.ParameterName = "p7_Parent";
			tParentPar.DbType = DbType.Int32;
			tParentPar.Value = objInterval.Parent;
			DBManager.dbHelper.PrepareParameter(ref tParentPar);
			command.Parameters.Add(tParentPar);

			DbParameter tMaxDurationPar = command.CreateParameter();
			tMaxDurationPar.ParameterName = "p8_MaxDuration";
			tMaxDurationPar.DbType = DbType.Int32;
			tMaxDurationPar.Value = objInterval.MaxDuration;
			DBManager.dbHelper.PrepareParameter(ref tMaxDurationPar);
			command.Parameters.Add(tMaxDurationPar);

			DbParameter tMaxDurationModifierPar = command.CreateParameter();
			tMaxDurationModifierPar.ParameterName = "p9_MaxDurationModifier";
			tMaxDurationModifierPar.DbType = DbType.Int32;
			// The enum value is bound under DbType.Int32, matching MapFromReader, which casts the
			// stored integer back to MaxDurationModifierType.
			tMaxDurationModifierPar.Value = objInterval.MaxDurationModifier;
			DBManager.dbHelper.PrepareParameter(ref tMaxDurationModifierPar);
			command.Parameters.Add(tMaxDurationModifierPar);

			DbParameter tMondayPar = command.CreateParameter();
			tMondayPar.ParameterName = "p10_Monday";
			tMondayPar.DbType = DBManager.DbBoolType;
			tMondayPar.Value = objInterval.Monday;
			DBManager.dbHelper.PrepareParameter(ref tMondayPar);
			command.Parameters.Add(tMondayPar);

			DbParameter tTuesdayPar = command.CreateParameter();
			tTuesdayPar.ParameterName = "p11_Tuesday";
			tTuesdayPar.DbType = DBManager.DbBoolType;
			tTuesdayPar.Value = objInterval.Tuesday;
			DBManager.dbHelper.PrepareParameter(ref tTuesdayPar);
			command.Parameters.Add(tTuesdayPar);

			DbParameter tWednesdayPar = command.CreateParameter();
			tWednesdayPar.ParameterName = "p12_Wednesday";
			tWednesdayPar.DbType = DBManager.DbBoolType;
			tWednesdayPar.Value = objInterval.Wednesday;
			DBManager.dbHelper.PrepareParameter(ref tWednesdayPar);
			command.Parameters.Add(tWednesdayPar);

			DbParameter tThursdayPar = command.CreateParameter();
			tThursdayPar.ParameterName = "p13_Thursday";
			tThursdayPar.DbType = DBManager.DbBoolType;
			tThursdayPar.Value = objInterval.Thursday;
			DBManager.dbHelper.PrepareParameter(ref tThursdayPar);
			command.Parameters.Add(tThursdayPar);

			DbParameter tFridayPar = command.CreateParameter();
			tFridayPar.ParameterName = "p14_Friday";
			tFridayPar.DbType = DBManager.DbBoolType;
			tFridayPar.Value = objInterval.Friday;
			DBManager.dbHelper.PrepareParameter(ref tFridayPar);
			command.Parameters.Add(tFridayPar);

			DbParameter tSaturdayPar = command.CreateParameter();
			tSaturdayPar.ParameterName = "p15_Saturday";
			tSaturdayPar.DbType = DBManager.DbBoolType;
			tSaturdayPar.Value = objInterval.Saturday;
			DBManager.dbHelper.PrepareParameter(ref tSaturdayPar);
			command.Parameters.Add(tSaturdayPar);

			DbParameter tSundayPar = command.CreateParameter();
			tSundayPar.ParameterName = "p16_Sunday";
			tSundayPar.DbType = DBManager.DbBoolType;
			tSundayPar.Value = objInterval.Sunday;
			DBManager.dbHelper.PrepareParameter(ref tSundayPar);
			command.Parameters.Add(tSundayPar);

			DbParameter tHolidayPar = command.CreateParameter();
			tHolidayPar.ParameterName = "p17_Holiday";
			tHolidayPar.DbType = DBManager.DbBoolType;
			tHolidayPar.Value = objInterval.Holiday;
			DBManager.dbHelper.PrepareParameter(ref tHolidayPar);
			command.Parameters.Add(tHolidayPar);

			DbParameter tIsTAPar = command.CreateParameter();
			tIsTAPar.ParameterName = "p18_IsTA";
			tIsTAPar.DbType = DBManager.DbBoolType;
			tIsTAPar.Value = objInterval.IsTA;
			DBManager.dbHelper.PrepareParameter(ref tIsTAPar);
			command.Parameters.Add(tIsTAPar);

			DbParameter tStartAtPar = command.CreateParameter();
			tStartAtPar.ParameterName = "p19_StartAt";
			tStartAtPar.DbType = DbType.Int32;
			tStartAtPar.Value = objInterval.StartAt;
			DBManager.dbHelper.PrepareParameter(ref tStartAtPar);
			command.Parameters.Add(tStartAtPar);

			DbParameter tStartAtModifierPar = command.CreateParameter();
			tStartAtModifierPar.ParameterName = "p20_StartAtModifier";
			tStartAtModifierPar.DbType = DbType.Int32;
			tStartAtModifierPar.Value = objInterval.StartAtModifier;
			DBManager.dbHelper.PrepareParameter(ref tStartAtModifierPar);
			command.Parameters.Add(tStartAtModifierPar);

			DbParameter tStopAtPar = command.CreateParameter();
			tStopAtPar.ParameterName = "p21_StopAt";
			tStopAtPar.DbType = DbType.Int32;
			tStopAtPar.Value = objInterval.StopAt;
			DBManager.dbHelper.PrepareParameter(ref tStopAtPar);
			command.Parameters.Add(tStopAtPar);

			DbParameter tStopAtModifierPar = command.CreateParameter();
			tStopAtModifierPar.ParameterName = "p22_StopAtModifier";
			tStopAtModifierPar.DbType = DbType.Int32;
			tStopAtModifierPar.Value = objInterval.StopAtModifier;
			DBManager.dbHelper.PrepareParameter(ref tStopAtModifierPar);
			command.Parameters.Add(tStopAtModifierPar);

			DbParameter tAutoFromPar = command.CreateParameter();
			tAutoFromPar.ParameterName = "p23_AutoFrom";
			tAutoFromPar.DbType = DbType.Int32;
			tAutoFromPar.Value = objInterval.AutoFrom;
			DBManager.dbHelper.PrepareParameter(ref tAutoFromPar);
			command.Parameters.Add(tAutoFromPar);

			DbParameter tAutoToPar = command.CreateParameter();
			tAutoToPar.ParameterName = "p24_AutoTo";
			tAutoToPar.DbType = DbType.Int32;
			tAutoToPar.Value = objInterval.AutoTo;
			DBManager.dbHelper.PrepareParameter(ref tAutoToPar);
			command.Parameters.Add(tAutoToPar);

			DbParameter tAutoToModifierPar = command.CreateParameter();
			tAutoToModifierPar.ParameterName = "p25_AutoToModifier";
			tAutoToModifierPar.DbType = DbType.Int32;
			tAutoToModifierPar.Value = objInterval.AutoToModifier;
			DBManager.dbHelper.PrepareParameter(ref tAutoToModifierPar);
			command.Parameters.Add(tAutoToModifierPar);

			DbParameter tAddEntryPar = command.CreateParameter();
			tAddEntryPar.ParameterName = "p26_AddEntry";
			tAddEntryPar.DbType = DBManager.DbBoolType;
			tAddEntryPar.Value = objInterval.AddEntry;
			DBManager.dbHelper.PrepareParameter(ref tAddEntryPar);
			command.Parameters.Add(tAddEntryPar);

			DbParameter tAddExitPar = command.CreateParameter();
			tAddExitPar.ParameterName = "p27_AddExit";
			tAddExitPar.DbType = DBManager.DbBoolType;
			tAddExitPar.Value = objInterval.AddExit;
			DBManager.dbHelper.PrepareParameter(ref tAddExitPar);
			command.Parameters.Add(tAddExitPar);

			DbParameter tUseActualTimePar = command.CreateParameter();
			tUseActualTimePar.ParameterName = "p28_UseActualTime";
			tUseActualTimePar.DbType = DBManager.DbBoolType;
			tUseActualTimePar.Value = objInterval.UseActualTime;
			DBManager.dbHelper.PrepareParameter(ref tUseActualTimePar);
			command.Parameters.Add(tUseActualTimePar);

			DbParameter tColorPar = command.CreateParameter();
			tColorPar.ParameterName = "p29_Color";
			tColorPar.DbType = DbType.Int32;
			tColorPar.Value = objInterval.Color;
			DBManager.dbHelper.PrepareParameter(ref tColorPar);
			command.Parameters.Add(tColorPar);

			DbParameter tIntervalTypeIdPar = command.CreateParameter();
			tIntervalTypeIdPar.ParameterName = "p30_IntervalTypeId";
			tIntervalTypeIdPar.DbType = DbType.Int32;
			tIntervalTypeIdPar.Value = objInterval.IntervalTypeId;
			DBManager.dbHelper.PrepareParameter(ref tIntervalTypeIdPar);
			command.Parameters.Add(tIntervalTypeIdPar);

			DbParameter tStatisticIdPar = command.CreateParameter();
			tStatisticIdPar.ParameterName = "p31_StatisticId";
			tStatisticIdPar.DbType = DbType.Int32;
			tStatisticIdPar.Value = objInterval.StatisticId;
			DBManager.dbHelper.PrepareParameter(ref tStatisticIdPar);
			command.Parameters.Add(tStatisticIdPar);

			DbParameter tsystemPar = command.CreateParameter();
			tsystemPar.ParameterName = "p32_system";
			tsystemPar.DbType = DBManager.DbBoolType;
			tsystemPar.Value = objInterval.system;
			DBManager.dbHelper.PrepareParameter(ref tsystemPar);
			command.Parameters.Add(tsystemPar);

			DbParameter tMaxCountPar = command.CreateParameter();
			tMaxCountPar.ParameterName = "p33_MaxCount";
			tMaxCountPar.DbType = DbType.Int32;
			tMaxCountPar.Value = objInterval.MaxCount;
			DBManager.dbHelper.PrepareParameter(ref tMaxCountPar);
			command.Parameters.Add(tMaxCountPar);

			DbParameter tWoPercentPar = command.CreateParameter();
			tWoPercentPar.ParameterName = "p34_WoPercent";
			// WoPercent is bound as DbType.Single, the float that MapFromReader restores with
			// Convert.ToSingle.
			tWoPercentPar.DbType = DbType.Single;
			tWoPercentPar.Value = objInterval.WoPercent;
			DBManager.dbHelper.PrepareParameter(ref tWoPercentPar);
			command.Parameters.Add(tWoPercentPar);

			DbParameter tSeasonStartDatePar = command.CreateParameter();
			tSeasonStartDatePar.ParameterName = "p35_SeasonStartDate";
			// Both season dates take their DbType from DBManager.DbDateType.
			tSeasonStartDatePar.DbType = DBManager.DbDateType;
			tSeasonStartDatePar.Value = objInterval.SeasonStartDate;
			DBManager.dbHelper.PrepareParameter(ref tSeasonStartDatePar);
			command.Parameters.Add(tSeasonStartDatePar);

			DbParameter tSeasonEndDatePar = command.CreateParameter();
			tSeasonEndDatePar.ParameterName = "p36_SeasonEndDate";
			tSeasonEndDatePar.DbType = DBManager.DbDateType;
			tSeasonEndDatePar.Value = objInterval.SeasonEndDate;
			DBManager.dbHelper.PrepareParameter(ref tSeasonEndDatePar);
			command.Parameters.Add(tSeasonEndDatePar);

			DbParameter tLatenessIntervalPar = command.CreateParameter();
			tLatenessIntervalPar.ParameterName = "p37_LatenessInterval";
			tLatenessIntervalPar.DbType = DbType.Int32;
			tLatenessIntervalPar.Value = objInterval.LatenessInterval;
			DBManager.dbHelper.PrepareParameter(ref tLatenessIntervalPar);
			command.Parameters.Add(tLatenessIntervalPar);

			DbParameter tAlwaysLatePar = command.CreateParameter();
			tAlwaysLatePar.ParameterName = "p38_AlwaysLate";
			tAlwaysLatePar.DbType = DBManager.DbBoolType;
			tAlwaysLatePar.Value = objInterval.AlwaysLate;
			DBManager.dbHelper.PrepareParameter(ref tAlwaysLatePar);
			command.Parameters.Add(tAlwaysLatePar);

			DbParameter tAddEntryIntervalPar = command.CreateParameter();
			tAddEntryIntervalPar.ParameterName = "p39_AddEntryInterval";
			tAddEntryIntervalPar.DbType = DbType.Int32;
			tAddEntryIntervalPar.Value = objInterval.AddEntryInterval;
			DBManager.dbHelper.PrepareParameter(ref tAddEntryIntervalPar);
			command.Parameters.Add(tAddEntryIntervalPar);

			DbParameter tAddExitIntervalPar = command.CreateParameter();
			tAddExitIntervalPar.ParameterName = "p40_AddExitInterval";
			tAddExitIntervalPar.DbType = DbType.Int32;
			tAddExitIntervalPar.Value = objInterval.AddExitInterval;
			DBManager.dbHelper.PrepareParameter(ref tAddExitIntervalPar);
			command.Parameters.Add(tAddExitIntervalPar);

			DbParameter tAddEntryTimePar = command.CreateParameter();
			tAddEntryTimePar.ParameterName = "p41_AddEntryTime";
			tAddEntryTimePar.DbType = DbType.Int32;
			tAddEntryTimePar.Value = objInterval.AddEntryTime;
			DBManager.dbHelper.PrepareParameter(ref tAddEntryTimePar);
			command.Parameters.Add(tAddEntryTimePar);

			DbParameter tAddExitTimePar = command.CreateParameter();
			tAddExitTimePar.ParameterName = "p42_AddExitTime";
			tAddExitTimePar.DbType = DbType.Int32;
			tAddExitTimePar.Value = objInterval.AddExitTime;
			DBManager.dbHelper.PrepareParameter(ref tAddExitTimePar);
			command.Parameters.Add(tAddExitTimePar);

			DbParameter tActionPar = command.CreateParameter();
			tActionPar.ParameterName = "p43_Action";
			tActionPar.DbType = DbType.Int32;
			tActionPar.Value = objInterval.Action;
			DBManager.dbHelper.PrepareParameter(ref tActionPar);
			command.Parameters.Add(tActionPar);

			DbParameter tPermitPar = command.CreateParameter();
			tPermitPar.ParameterName = "p44_Permit";
			tPermitPar.DbType = DBManager.DbBoolType;
			tPermitPar.Value = objInterval.Permit;
			DBManager.dbHelper.PrepareParameter(ref tPermitPar);
			command.Parameters.Add(tPermitPar);

			DbParameter tRepeatLatePar = command.CreateParameter();
			tRepeatLatePar.ParameterName = "p45_RepeatLate";
			tRepeatLatePar.DbType = DBManager.DbBoolType;
			tRepeatLatePar.Value = objInterval.RepeatLate;
			DBManager.dbHelper.PrepareParameter(ref tRepeatLatePar);
			command.Parameters.Add(tRepeatLatePar);

			DbParameter tHolidayExclusivePar = command.CreateParameter();
			tHolidayExclusivePar.ParameterName = "p46_HolidayExclusive";
			tHolidayExclusivePar.DbType = DBManager.DbBoolType;
			tHolidayExclusivePar.Value = objInterval.HolidayExclusive;
			DBManager.dbHelper.PrepareParameter(ref tHolidayExclusivePar);
			command.Parameters.Add(tHolidayExclusivePar);

			DbParameter tRestdayPar = command.CreateParameter();
			tRestdayPar.ParameterName = "p47_Restday";
			tRestdayPar.DbType = DBManager.DbBoolType;
			tRestdayPar.Value = objInterval.Restday;
			DBManager.dbHelper.PrepareParameter(ref tRestdayPar);
			command.Parameters.Add(tRestdayPar);

			DbParameter tRestdayExclusivePar = command.CreateParameter();
			tRestdayExclusivePar.ParameterName = "p48_RestdayExclusive";
			tRestdayExclusivePar.DbType = DBManager.DbBoolType;
			tRestdayExclusivePar.Value = objInterval.RestdayExclusive;
			DBManager.dbHelper.PrepareParameter(ref tRestdayExclusivePar);
			command.Parameters.Add(tRestdayExclusivePar);

			DbParameter tPlusdayPar = command.CreateParameter();
			tPlusdayPar.ParameterName = "p49_Plusday";
			tPlusdayPar.DbType = DBManager.DbBoolType;
			tPlusdayPar.Value = objInterval.Plusday;
			DBManager.dbHelper.PrepareParameter(ref tPlusdayPar);
			command.Parameters.Add(tPlusdayPar);

			DbParameter tAutoFromModifierPar = command.CreateParameter();
			tAutoFromModifierPar.ParameterName = "p50_AutoFromModifier";
			tAutoFromModifierPar.DbType = DbType.Int32;
			tAutoFromModifierPar.Value = objInterval.AutoFromModifier;
			DBManager.dbHelper.PrepareParameter(ref tAutoFromModifierPar);
			command.Parameters.Add(tAutoFromModifierPar);

			DbParameter tMinDaySumConditionPar = command.CreateParameter();
			tMinDaySumConditionPar.ParameterName = "p51_MinDaySumCondition";
			tMinDaySumConditionPar.DbType = DbType.Int32;
			tMinDaySumConditionPar.Value = objInterval.MinDaySumCondition;
			DBManager.dbHelper.PrepareParameter(ref tMinDaySumConditionPar);
			command.Parameters.Add(tMinDaySumConditionPar);

			DbParameter tMaxDaySumConditionPar = command.CreateParameter();
			tMaxDaySumConditionPar.ParameterName = "p52_MaxDaySumCondition";
			tMaxDaySumConditionPar.DbType = DbType.Int32;
			tMaxDaySumConditionPar.Value = objInterval.MaxDaySumCondition;
			DBManager.dbHelper.PrepareParameter(ref tMaxDaySumConditionPar);
			command.Parameters.Add(tMaxDaySumConditionPar);

			DbParameter tSplitTimePar = command.CreateParameter();
			tSplitTimePar.ParameterName = "p53_SplitTime";
			tSplitTimePar.DbType = DBManager.DbBoolType;
			tSplitTimePar.Value = objInterval.SplitTime;
			DBManager.dbHelper.PrepareParameter(ref tSplitTimePar);
			command.Parameters.Add(tSplitTimePar);

			DbParameter tStrictModePar = command.CreateParameter();
			tStrictModePar.ParameterName = "p54_StrictMode";
			tStrictModePar.DbType = DBManager.DbBoolType;
			tStrictModePar.Value = objInterval.StrictMode;
			DBManager.dbHelper.PrepareParameter(ref tStrictModePar);
			command.Parameters.Add(tStrictModePar);

			DbParameter tDayOffsetPar = command.CreateParameter();
			tDayOffsetPar.ParameterName = "p55_DayOffset";
			tDayOffsetPar.DbType = DbType.Int32;
			tDayOffsetPar.Value = objInterval.DayOffset;
			DBManager.dbHelper.PrepareParameter(ref tDayOffsetPar);
			command.Parameters.Add(tDayOffsetPar);

			DbParameter tMacroIdPar = command.CreateParameter();
			tMacroIdPar.ParameterName = "p56_MacroId";
			tMacroIdPar.DbType = DbType.Int32;
			tMacroIdPar.Value = objInterval.MacroId;
			DBManager.dbHelper.PrepareParameter(ref tMacroIdPar);
			command.Parameters.Add(tMacroIdPar);

			DbParameter tShowDailyIntervalSummaryPar = command.CreateParameter();
			tShowDailyIntervalSummaryPar.ParameterName = "p57_ShowDailyIntervalSummary";
			tShowDailyIntervalSummaryPar.DbType = DBManager.DbBoolType;
			tShowDailyIntervalSummaryPar.Value = objInterval.ShowDailyIntervalSummary;
			DBManager.dbHelper.PrepareParameter(ref tShowDailyIntervalSummaryPar);
			command.Parameters.Add(tShowDailyIntervalSummaryPar);

			DbParameter tAllowLatenessCountPar = command.CreateParameter();
			tAllowLatenessCountPar.ParameterName = "p58_AllowLatenessCount";
			tAllowLatenessCountPar.DbType = DBManager.DbBoolType;
			tAllowLatenessCountPar.Value = objInterval.AllowLatenessCount;
			DBManager.dbHelper.PrepareParameter(ref tAllowLatenessCountPar);
			command.Parameters.Add(tAllowLatenessCountPar);

			DbParameter tCloseOpenIntervalPar = command.CreateParameter();
			tCloseOpenIntervalPar.ParameterName = "p59_CloseOpenInterval";
			tCloseOpenIntervalPar.DbType = DBManager.DbBoolType;
			tCloseOpenIntervalPar.Value = objInterval.CloseOpenInterval;
			DBManager.dbHelper.PrepareParameter(ref tCloseOpenIntervalPar);
			command.Parameters.Add(tCloseOpenIntervalPar);

			DbParameter tAddEntryInsteadOfOverwritePar = command.CreateParameter();
			tAddEntryInsteadOfOverwritePar.ParameterName = "p60_AddEntryInsteadOfOverwrite";
			tAddEntryInsteadOfOverwritePar.DbType = DBManager.DbBoolType;
			tAddEntryInsteadOfOverwritePar.Value = objInterval.AddEntryInsteadOfOverwrite;
			DBManager.dbHelper.PrepareParameter(ref tAddEntryInsteadOfOverwritePar);
			command.Parameters.Add(tAddEntryInsteadOfOverwritePar);

			DbParameter tTimetableIdPar = command.CreateParameter();
			tTimetableIdPar.ParameterName = "p61_TimetableId";
			tTimetableIdPar.DbType = DbType.Int32;
			tTimetableIdPar.Value = objInterval.TimetableId;
			DBManager.dbHelper.PrepareParameter(ref tTimetableIdPar);
			command.Parameters.Add(tTimetableIdPar);

			DbParameter tStatisticIdConditionPar = command.CreateParameter();
			tStatisticIdConditionPar.ParameterName = "p62_StatisticIdCondition";
			tStatisticIdConditionPar.DbType = DbType.Int32;
			tStatisticIdConditionPar.Value = objInterval.StatisticIdCondition;
			DBManager.dbHelper.PrepareParameter(ref tStatisticIdConditionPar);
			command.Parameters.Add(tStatisticIdConditionPar);

			DbParameter tOvertimeAnnouncePar = command.CreateParameter();
			tOvertimeAnnouncePar.ParameterName = "p63_OvertimeAnnounce";
			tOvertimeAnnouncePar.DbType = DBManager.DbBoolType;
			tOvertimeAnnouncePar.Value = objInterval.OvertimeAnnounce;
			DBManager.dbHelper.PrepareParameter(ref tOvertimeAnnouncePar);
			command.Parameters.Add(tOvertimeAnnouncePar);

			DbParameter tWoPercentFromWOPar = command.CreateParameter();
			tWoPercentFromWOPar.ParameterName = "p64_WoPercentFromWO";
			tWoPercentFromWOPar.DbType = DBManager.DbBoolType;
			tWoPercentFromWOPar.Value = objInterval.WoPercentFromWO;
			DBManager.dbHelper.PrepareParameter(ref tWoPercentFromWOPar);
			command.Parameters.Add(tWoPercentFromWOPar);

			DbParameter tWoPercentStartConditionPar = command.CreateParameter();
			tWoPercentStartConditionPar.ParameterName = "p65_WoPercentStartCondition";
			tWoPercentStartConditionPar.DbType = DbType.Int32;
			tWoPercentStartConditionPar.Value = objInterval.WoPercentStartCondition;
			DBManager.dbHelper.PrepareParameter(ref tWoPercentStartConditionPar);
			command.Parameters.Add(tWoPercentStartConditionPar);

			DbParameter tWoPercentStopConditionPar = command.CreateParameter();
			tWoPercentStopConditionPar.ParameterName = "p66_WoPercentStopCondition";
			tWoPercentStopConditionPar.DbType = DbType.Int32;
			tWoPercentStopConditionPar.Value = objInterval.WoPercentStopCondition;
			DBManager.dbHelper.PrepareParameter(ref tWoPercentStopConditionPar);
			command.Parameters.Add(tWoPercentStopConditionPar);

			DbParameter tEntryStartConditionPar = command.CreateParameter();
			tEntryStartConditionPar.ParameterName = "p67_EntryStartCondition";
			tEntryStartConditionPar.DbType = DbType.Int32;
			tEntryStartConditionPar.Value = objInterval.EntryStartCondition;
			DBManager.dbHelper.PrepareParameter(ref tEntryStartConditionPar);
			command.Parameters.Add(tEntryStartConditionPar);

			DbParameter tEntryStopConditionPar = command.CreateParameter();
			tEntryStopConditionPar.ParameterName = "p68_EntryStopCondition";
			tEntryStopConditionPar.DbType = DbType.Int32;
			tEntryStopConditionPar.Value = objInterval.EntryStopCondition;
			DBManager.dbHelper.PrepareParameter(ref tEntryStopConditionPar);
			command.Parameters.Add(tEntryStopConditionPar);

			DbParameter tExitStartConditionPar = command.CreateParameter();
			tExitStartConditionPar.ParameterName = "p69_ExitStartCondition";
			tExitStartConditionPar.DbType = DbType.Int32;
			tExitStartConditionPar.Value = objInterval.ExitStartCondition;
			DBManager.dbHelper.PrepareParameter(ref tExitStartConditionPar);
			command.Parameters.Add(tExitStartConditionPar);

			DbParameter tExitStopConditionPar = command.CreateParameter();
			tExitStopConditionPar.ParameterName = "p70_ExitStopCondition";
			tExitStopConditionPar.DbType = DbType.Int32;
			tExitStopConditionPar.Value = objInterval.ExitStopCondition;
			DBManager.dbHelper.PrepareParameter(ref tExitStopConditionPar);
			command.Parameters.Add(tExitStopConditionPar);

			DbParameter tWoPercentTypePar = command.CreateParameter();
			tWoPercentTypePar.ParameterName = "p71_WoPercentType";
			tWoPercentTypePar.DbType = DbType.Int32;
			tWoPercentTypePar.Value = objInterval.WoPercentType;
			DBManager.dbHelper.PrepareParameter(ref tWoPercentTypePar);
			command.Parameters.Add(tWoPercentTypePar);

			DbParameter tStatisticsGroupIdPar = command.CreateParameter();
			tStatisticsGroupIdPar.ParameterName = "p72_StatisticsGroupId";
			tStatisticsGroupIdPar.DbType = DbType.Int32;
			// HasValue decides between the stored number and DBNull.Value, so a missing group is
			// written as SQL NULL and reads back unassigned.
			if (objInterval.StatisticsGroupId.HasValue)
				tStatisticsGroupIdPar.Value = objInterval.StatisticsGroupId;
			else
				tStatisticsGroupIdPar.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref tStatisticsGroupIdPar);
			command.Parameters.Add(tStatisticsGroupIdPar);

			// p73 is the last parameter and matches ordinal 73, the last column MapFromReader
			// reads.
			DbParameter tWorkSchedulePar = command.CreateParameter();
			tWorkSchedulePar.ParameterName = "p73_WorkSchedule";
			tWorkSchedulePar.DbType = DBManager.DbBoolType;
			tWorkSchedulePar.Value = objInterval.WorkSchedule;
			DBManager.dbHelper.PrepareParameter(ref tWorkSchedulePar);
			command.Parameters.Add(tWorkSchedulePar);

		}
		#endregion

	} //endof class IntervalMap
} // endof namespace Fentevo.DomainMaps
