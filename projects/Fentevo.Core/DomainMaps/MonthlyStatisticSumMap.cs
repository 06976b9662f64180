/*
 * Reads and writes MonthlyStatisticSum rows through a static, table-configurable mapper. SetSQLs
 * must run first: every method builds its SQL by joining the static fragments it stores with the
 * table name wrapped in DBManager.IQC, so unset fragments leave the statements empty or broken.
 * Each method gets a command from DBManager.dbHelper, binds values as named parameters, executes
 * it, and turns each result row into an object with MapFromReader. Insert and Update share
 * AddParameters for the twelve non-key columns, while Update, Select and Delete bind the key
 * separately as par_Id.
 */
namespace Fentevo.DomainMaps
{
	using System;
	using System.Collections.Generic;
	using System.Data.Common;
	using Fentevo.DAL;
	using Fentevo.Domain.TA;

	/// <summary>
	/// All members are static, so the five SQL fragments are shared by every caller in the process,
	/// and a later SetSQLs call changes the SQL for all of them.
	/// </summary>
	public class MonthlyStatisticSumMap
	{
		/// <summary>
		/// Concatenated directly after the closing quote of the table name with no separator, so it
		/// must begin with its own spacing and carry the column list and VALUES part that use the
		/// p1_ to p12_ parameter names.
		/// </summary>
		protected static string InsertProperties = string.Empty;

		/// <summary>
		/// Comma-plus-space separated column list. Its order must match the column positions 0 to
		/// 12 that MapFromReader reads, because columns are read by index, not by name.
		/// </summary>
		public static string SelectProperties { get; private set; } = string.Empty;

		/// <summary>
		/// Placed after " SET " and immediately followed by PrimaryKeyWhereClause, so it must
		/// assign the columns from the p1_ to p12_ parameters and leave no trailing separator
		/// problem for the clause after it.
		/// </summary>
		protected static string UpdateProperties = string.Empty;

		/// <summary>
		/// Appended with no added space after the table name or UpdateProperties, so it needs its
		/// own leading space and must use the par_Id parameter that Update, Select and Delete bind.
		/// </summary>
		protected static string PrimaryKeyWhereClause = string.Empty;

		/// <summary>
		/// Wrapped in DBManager.IQC on both sides by every statement builder, so it is given
		/// without quoting characters.
		/// </summary>
		protected static string TableName = string.Empty;

		/// <summary>
		/// Overwrites all five fragments at once without checking them; later calls replace the
		/// earlier values for every caller.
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
		/// Makes alias.[SelectProperties], alias.[SelectProperties]
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
			// Only the ", " separator is replaced. For example, SelectProperties "Id, Deleted,
			// UserId" with alias "m" becomes "m.Id, m.Deleted, m.UserId"; a list joined by bare
			// commas would get the alias only on its first column.
			string ret = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return ret;
		}

		/// <summary>
		/// Adds a new MonthlyStatisticSum to the DataBase.
		/// </summary>
		/// <param name="objMonthlyStatisticSum"></param>
		/// <returns>The ID of the newly inserted MonthlyStatisticSum.</returns>
		public static int Insert(MonthlyStatisticSum objMonthlyStatisticSum)
		{
			// No space is inserted after the table name, so InsertProperties supplies the rest of
			// the statement, including the opening of its column list.
			string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				AddParameters(command, objMonthlyStatisticSum);
				// The Id produced by ExecuteInsert is written back into the passed object, so the
				// caller's instance carries the new key and the return value is that same Id.
				objMonthlyStatisticSum.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(MonthlyStatisticSum));
			}

			return objMonthlyStatisticSum.Id;
		}

		/// <summary>
		/// Updates MonthlyStatisticSum in DB.
		/// </summary>
		/// <param name="objMonthlyStatisticSum"></param>
		/// <returns>The number of rows affected</returns>
		public static int Update(MonthlyStatisticSum objMonthlyStatisticSum)
		{
			// UpdateProperties and PrimaryKeyWhereClause are concatenated back to back, so the row
			// is chosen by the key clause and the values come from AddParameters.
			string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// Id
				DbParameter dbParam_Id = command.CreateParameter();
				dbParam_Id.DbType = System.Data.DbType.Int32;
				dbParam_Id.ParameterName = "par_Id";
				dbParam_Id.Value = objMonthlyStatisticSum.Id;
				command.Parameters.Add(dbParam_Id);
				AddParameters(command, objMonthlyStatisticSum);
				// Returns the provider's affected-row count, which is 0 when no row has the
				// object's Id.
				return command.ExecuteNonQuery();
			}
		}
		
		/// <summary>
		/// Selects a row from the DB and parses it to a domain class.
		/// </summary>
		/// <param name="id"></param>
		/// <returns>Selected MonthlyStatisticSum; Null if Id was not found</returns>
		public static MonthlyStatisticSum Select(int id)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				DbParameter dbParam_Id = command.CreateParameter();
				dbParam_Id.DbType = System.Data.DbType.Int32;
				dbParam_Id.ParameterName = "par_Id";
				dbParam_Id.Value = id;
				command.Parameters.Add(dbParam_Id);
				// This placeholder object is replaced by MapFromReader when a row is found; when
				// no row is found the method returns null instead.
				MonthlyStatisticSum monthlyStatisticSum = new MonthlyStatisticSum();
				// SingleRow hints to the provider that only one row is needed, matching the single
				// Read below.
				using (var dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
				{
					if(dbReader.HasRows && dbReader.Read())
						monthlyStatisticSum = MapFromReader(dbReader);
					else
						return null;
				}
				return monthlyStatisticSum;
			}
		}

		public static List<MonthlyStatisticSum> SelectAll(bool includeDeleted)
		{
			// Delegates with no extra clause and no parameters, so the only possible filter is the
			// Deleted one added when includeDeleted is false.
			return SelectAll(includeDeleted, null, null);
		}

		/// <summary>
		/// Selects all MonthlyStatisticSum from the DB and parses it to a list of domain objects.
		/// </summary>
		/// <param name="includeDeleted">boolean value whether to include or not the 'Deleted' records in the return value</param>
		/// <param name="cacheWhereClause">optional WHERE clause to be used in the SQL request</param>
		/// <param name="dbParams">optional DbMapParameter list</param>
		/// <returns>List of all the MonthlyStatisticSum in the DB</returns>
		public static List<MonthlyStatisticSum> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			// The clause is appended verbatim after a space, so it must carry its own "where"
			// keyword; the Deleted filter below relies on that when it joins with "and".
			if (cacheWhereClause != null)
				sql += " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (!includeDeleted)
				{
					// The deleted filter is appended after cacheWhereClause, joined to it with
					// "and".
					sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					DbParameter dbParam_deleted = command.CreateParameter();
					dbParam_deleted.ParameterName = "deleted";
					dbParam_deleted.DbType = System.Data.DbType.Boolean;
					// Binding false keeps only rows not flagged as deleted; this filter compares
					// the Deleted column and removes nothing from the table.
					dbParam_deleted.Value = false;
					DBManager.dbHelper.PrepareParameter(ref dbParam_deleted);
					command.Parameters.Add(dbParam_deleted);
				}

				// Caller parameters are copied one by one into provider parameters and each goes
				// through PrepareParameter, the same way as in the other Where and Custom methods.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbMapParam in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();

						dbParam.ParameterName = dbMapParam.Name;
						dbParam.DbType = dbMapParam.ParamType;
						dbParam.Value = dbMapParam.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}

				// CommandText is assigned only here because the SQL string is still being extended
				// inside the using block up to this point.
				command.CommandText = sql;
				List<MonthlyStatisticSum> allMonthlyStatisticSum = new List<MonthlyStatisticSum>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					// Each row is mapped by position, so SelectProperties must keep the column
					// order MapFromReader expects.
					while (dbReader.HasRows && dbReader.Read())
					{
						allMonthlyStatisticSum.Add(MapFromReader(dbReader));
					}
				}

				return allMonthlyStatisticSum;
			}
		}

		/// <summary>
		/// Selects from the DB and parses it to a domain class.
		/// </summary>
		/// <returns>List of MonthlyStatisticSum objects</returns>
		public static List<MonthlyStatisticSum> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
		{
			// Shares the full query path with SlicedSelectAllWhere, passing 0 for both limit and
			// offset and leaving it to AddOffsetLimitClauses how zeros are treated.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		public static List<MonthlyStatisticSum> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller's clause is passed through the helper before being placed after the
			// quoted table name and a single space.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			// Paging is added after the where clause, so limit and offset apply to the filtered
			// rows.
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbMapParam in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = dbMapParam.Name;
						dbParam.DbType = dbMapParam.ParamType;
						dbParam.Value = dbMapParam.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}

				List<MonthlyStatisticSum> allMonthlyStatisticSum = new List<MonthlyStatisticSum>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						allMonthlyStatisticSum.Add(MapFromReader(dbReader));
					}
				}

				return allMonthlyStatisticSum;
			}
		}

		/// <summary>
		/// Returns the objects which corresponds to the custom sql provided.
		/// </summary>
		public static List<MonthlyStatisticSum> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			// Same delegation pattern as SelectAllWhere, with limit and offset both 0.
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		public static List<MonthlyStatisticSum> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller's text is the whole statement, yet it still passes through
			// PrepareWhereClause and AddOffsetLimitClauses. It must select the columns in
			// MapFromReader's order for the mapping to line up.
			string finalSql = sql;
			finalSql = DBManager.dbHelper.PrepareWhereClause(finalSql);
			finalSql = DBManager.dbHelper.AddOffsetLimitClauses(finalSql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = finalSql;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbMapParam in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = dbMapParam.Name;
						dbParam.DbType = dbMapParam.ParamType;
						dbParam.Value = dbMapParam.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}

				List<MonthlyStatisticSum> monthlyStatisticSum = new List<MonthlyStatisticSum>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						monthlyStatisticSum.Add(MapFromReader(dbReader));
					}
				}

				return monthlyStatisticSum;
			}
		}

		/// <summary>
		/// Selects from the DB and parses it to a domain class.
		/// </summary>
		/// <returns>MonthlyStatisticSum</returns>
		public static MonthlyStatisticSum SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
		{
			// Requests limit 1 and offset 0, so at most one row comes back; with several matches,
			// which one comes first depends on the caller's clause.
			List<MonthlyStatisticSum> objects = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (objects != null && objects.Count > 0)
				return objects[0];
			else
				return null;
		}

		/// <summary>
		/// Executes Count(*) on the specified where condition
		/// </summary>
		/// <returns>Returns the count of the objects.</returns>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Same where-clause preparation as SlicedSelectAllWhere, but with count(*) in place of
			// the column list and without paging.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbMapParam in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = dbMapParam.Name;
						dbParam.DbType = dbMapParam.ParamType;
						dbParam.Value = dbMapParam.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
				// Convert.ToInt32 accepts whichever numeric type the provider returns for
				// count(*), for example a long of 3 becomes 3.
				int retObj = Convert.ToInt32(command.ExecuteScalar());
				return retObj;
			}
		}

		/// <summary>
		/// Deletes a row from the DB.
		/// </summary>
		/// <param name="objMonthlyStatisticSum"></param>
		/// <returns>The number of rows affected.</returns>
		public static int Delete(MonthlyStatisticSum objMonthlyStatisticSum)
		{
			// Removes the row outright instead of setting the Deleted flag. Only the object's Id
			// is used to select the row.
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				DbParameter dbParam_Id = command.CreateParameter();
				dbParam_Id.DbType = System.Data.DbType.Int32;
				dbParam_Id.ParameterName = "par_Id";
				dbParam_Id.Value = objMonthlyStatisticSum.Id;
				command.Parameters.Add(dbParam_Id);
				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Deletes all rows from the DB, which suite the where condition.
		/// </summary>
		/// <returns>The number of rows affected if known; -1 or 0 if not.</returns>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// The clause is prepared the same way as in Count; the method then removes every
			// matching row in one statement.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbMapParam in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = dbMapParam.Name;
						dbParam.DbType = dbMapParam.ParamType;
						dbParam.Value = dbMapParam.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
				// The count is whatever ExecuteNonQuery reports for this provider, returned
				// unchanged.
				int rowsAffected = Convert.ToInt32(command.ExecuteNonQuery());
				return rowsAffected;
			}
		}
		
		/// <summary>
		/// Parses a row from the database to a domain class.
		/// </summary>
		/// <returns>MonthlyStatisticSum</returns>
		public static MonthlyStatisticSum MapFromReader(DbDataReader dbReader)
		{
			// Columns are read by position 0 to 12. A NULL column leaves the property at the value
			// a new MonthlyStatisticSum already has, and integer columns must hold values GetInt32
			// can read.
			MonthlyStatisticSum monthlyStatisticSum = new MonthlyStatisticSum();

			if (!dbReader.IsDBNull(0))
				monthlyStatisticSum.Id = dbReader.GetInt32(0);
			if (!dbReader.IsDBNull(1))
				monthlyStatisticSum.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2))
				monthlyStatisticSum.UserId = dbReader.GetInt32(2);
			if (!dbReader.IsDBNull(3))
				monthlyStatisticSum.StatId = dbReader.GetInt32(3);
			if (!dbReader.IsDBNull(4))
				monthlyStatisticSum.Year = dbReader.GetInt32(4);
			if (!dbReader.IsDBNull(5))
				monthlyStatisticSum.Month = dbReader.GetInt32(5);
			if (!dbReader.IsDBNull(6))
				monthlyStatisticSum.Count = dbReader.GetInt32(6);
			if (!dbReader.IsDBNull(7))
				monthlyStatisticSum.FromPrevius = dbReader.GetInt32(7);
			if (!dbReader.IsDBNull(8))
				monthlyStatisticSum.FromHours = dbReader.GetInt32(8);
			if (!dbReader.IsDBNull(9))
				monthlyStatisticSum.HandFromSaldo = dbReader.GetInt32(9);
			if (!dbReader.IsDBNull(10))
				monthlyStatisticSum.MonthSum = dbReader.GetInt32(10);
			if (!dbReader.IsDBNull(11))
				monthlyStatisticSum.IsHandFromPrevious = Convert.ToBoolean(dbReader.GetValue(11));
			if (!dbReader.IsDBNull(12))
				monthlyStatisticSum.HandFromPrevious = dbReader.GetInt32(12);

			return monthlyStatisticSum;
		}

		/// <summary>
		/// Binds the twelve non-key columns as p1_Deleted through p12_HandFromPrevious, in the same
		/// order MapFromReader reads them, and passes each through PrepareParameter. The Id is not
		/// bound here, so Insert sends no key and Update adds par_Id itself.
		/// </summary>
		public static void AddParameters(FentevoCommand command, MonthlyStatisticSum objMonthlyStatisticSum)
		{
			DbParameter dbParam_Deleted = command.CreateParameter();
			dbParam_Deleted.ParameterName = "p1_Deleted";
			// The two flag columns use DBManager.DbBoolType, while every other column here is
			// bound as Int32.
			dbParam_Deleted.DbType = DBManager.DbBoolType;
			dbParam_Deleted.Value = objMonthlyStatisticSum.Deleted;
			DBManager.dbHelper.PrepareParameter(ref dbParam_Deleted);
			command.Parameters.Add(dbParam_Deleted);

			DbParameter dbParam_UserId = command.CreateParameter();
			dbParam_UserId.ParameterName = "p2_UserId";
			dbParam_UserId.DbType = System.Data.DbType.Int32;
			dbParam_UserId.Value = objMonthlyStatisticSum.UserId;
			DBManager.dbHelper.PrepareParameter(ref dbParam_UserId);
			command.Parameters.Add(dbParam_UserId);

			DbParameter dbParam_StatId = command.CreateParameter();
			dbParam_StatId.ParameterName = "p3_StatId";
			dbParam_StatId.DbType = System.Data.DbType.Int32;
			dbParam_StatId.Value = objMonthlyStatisticSum.StatId;
			DBManager.dbHelper.PrepareParameter(ref dbParam_StatId);
			command.Parameters.Add(dbParam_StatId);

			DbParameter dbParam_Year = command.CreateParameter();
			dbParam_Year.ParameterName = "p4_Year";
			dbParam_Year.DbType = System.Data.DbType.Int32;
			dbParam_Year.Value = objMonthlyStatisticSum.Year;
			DBManager.dbHelper.PrepareParameter(ref dbParam_Year);
			command.Parameters.Add(dbParam_Year);

			DbParameter dbParam_Month = command.CreateParameter();
			dbParam_Month.ParameterName = "p5_Month";
			dbParam_Month.DbType = System.Data.DbType.Int32;
			dbParam_Month.Value = objMonthlyStatisticSum.Month;
			DBManager.dbHelper.PrepareParameter(ref dbParam_Month);
			command.Parameters.Add(dbParam_Month);

			DbParameter dbParam_Count = command.CreateParameter();
			dbParam_Count.ParameterName = "p6_Count";
			dbParam_Count.DbType = System.Data.DbType.Int32;
			dbParam_Count.Value = objMonthlyStatisticSum.Count;
			DBManager.dbHelper.PrepareParameter(ref dbParam_Count);
			command.Parameters.Add(dbParam_Count);

			DbParameter dbParam_FromPrevius = command.CreateParameter();
			dbParam_FromPrevius.ParameterName = "p7_FromPrevius";
			dbParam_FromPrevius.DbType = System.Data.DbType.Int32;
			dbParam_FromPrevius.Value = objMonthlyStatisticSum.FromPrevius;
			DBManager.dbHelper.PrepareParameter(ref dbParam_FromPrevius);
			command.Parameters.Add(dbParam_FromPrevius);

			DbParameter dbParam_FromHours = command.CreateParameter();
			dbParam_FromHours.ParameterName = "p8_FromHours";
			dbParam_FromHours.DbType = System.Data.DbType.Int32;
			dbParam_FromHours.Value = objMonthlyStatisticSum.FromHours;
			DBManager.dbHelper.PrepareParameter(ref dbParam_FromHours);
			command.Parameters.Add(dbParam_FromHours);

			DbParameter dbParam_HandFromSaldo = command.CreateParameter();
			dbParam_HandFromSaldo.ParameterName = "p9_HandFromSaldo";
			dbParam_HandFromSaldo.DbType = System.Data.DbType.Int32;
			dbParam_HandFromSaldo.Value = objMonthlyStatisticSum.HandFromSaldo;
			DBManager.dbHelper.PrepareParameter(ref dbParam_HandFromSaldo);
			command.Parameters.Add(dbParam_HandFromSaldo);

			DbParameter dbParam_MonthSum = command.CreateParameter();
			dbParam_MonthSum.ParameterName = "p10_MonthSum";
			dbParam_MonthSum.DbType = System.Data.DbType.Int32;
			dbParam_MonthSum.Value = objMonthlyStatisticSum.MonthSum;
			DBManager.dbHelper.PrepareParameter(ref dbParam_MonthSum);
			command.Parameters.Add(dbParam_MonthSum);

			DbParameter dbParam_IsHandFromPrevious = command.CreateParameter();
			dbParam_IsHandFromPrevious.ParameterName = "p11_IsHandFromPrevious";
			// Bound with DBManager.DbBoolType like Deleted, which keeps it consistent with the
			// Convert.ToBoolean read in MapFromReader.
			dbParam_IsHandFromPrevious.DbType = DBManager.DbBoolType;
			dbParam_IsHandFromPrevious.Value = objMonthlyStatisticSum.IsHandFromPrevious;
			DBManager.dbHelper.PrepareParameter(ref dbParam_IsHandFromPrevious);
			command.Parameters.Add(dbParam_IsHandFromPrevious);

			DbParameter dbParam_HandFromPrevious = command.CreateParameter();
			dbParam_HandFromPrevious.ParameterName = "p12_HandFromPrevious";
			dbParam_HandFromPrevious.DbType = System.Data.DbType.Int32;
			dbParam_HandFromPrevious.Value = objMonthlyStatisticSum.HandFromPrevious;
			DBManager.dbHelper.PrepareParameter(ref dbParam_HandFromPrevious);
			command.Parameters.Add(dbParam_HandFromPrevious);
		}

	}
}
