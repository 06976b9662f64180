/*
 * Stores UserSaldo records in one database table and reads them back, building every SQL statement
 * at run time from five static fragments that SetSQLs supplies, plus the identifier quote
 * character DBManager.IQC. Insert and Update bind the object's fields through AddParameters.
 * Update, Select and Delete also bind the key as par_Id. Every read path turns rows into objects
 * with MapFromReader, which reads columns by position. The list queries and Count accept caller
 * SQL and DbMapParameter values, and pass the SQL through the helper's PrepareWhereClause and
 * AddOffsetLimitClauses before running it. SetSQLs has to run before any other method, because
 * each statement is assembled from the fragments it stores.
 */
using Fentevo.Domain.TA;
using Fentevo.DAL;
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

namespace Fentevo.DomainMaps {
  public class UserSaldoMap {
    /// <summary>
    /// These fields are static, so one set of fragments serves every caller in the process, and a
    /// later SetSQLs call replaces it for all of them.
    /// </summary>
    protected static string InsertProperties = string.Empty;
    /// <summary>
    /// SelectProperties is a column list separated by ", ". SelectPropertiesWithAlias depends on
    /// that separator, and MapFromReader depends on the column order.
    /// </summary>
    public static string SelectProperties { get; private set; } = string.Empty;
    protected static string UpdateProperties = string.Empty;
    /// <summary>
    /// This fragment is appended directly after the quoted table name with no space between them,
    /// so it has to carry its own leading space. It also has to reference the parameter named
    /// par_Id, which Update, Select and Delete add.
    /// </summary>
    protected static string PrimaryKeyWhereClause = string.Empty;
    protected static string TableName = string.Empty;

	/// <summary>
	/// All five fragments are replaced together and none of them is checked. Callers that later
	/// build SQL from them get whatever text was passed in.
	/// </summary>
	public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName) {
		InsertProperties = insert;
		SelectProperties = select;
		UpdateProperties = update;
		PrimaryKeyWhereClause = primaryKeyWhereClause;
		TableName = tableName;
	}
	/// <summary>
	/// Only the first column and each column that follows ", " gets the prefix. For example, alias
	/// "u" and "Id, Deleted, UserId" give "u.Id, u.Deleted, u.UserId". A list separated by ","
	/// without a space would only have its first column prefixed.
	/// </summary>
	public static string SelectPropertiesWithAlias(string alias) {
		return alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
	}

	#region INSERT
	/// <summary>
	/// The statement is the quoted table name followed directly by InsertProperties, so that
	/// fragment has to supply the column list and the VALUES part with the p1_ to p33_ names that
	/// AddParameters creates. Id is not bound here. The key comes back from ExecuteInsert instead.
	/// </summary>
	public static int Insert(UserSaldo objUserSaldo) {
		string sqlInsert =
			$"INSERT INTO {DBManager.IQC}{TableName}{DBManager.IQC}" + InsertProperties;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
			command.CommandText = sqlInsert;
			AddParameters(command, objUserSaldo);
			// The new key is written onto the instance that was passed in, so after the call the
			// caller's object holds the same Id that the method returns.
			objUserSaldo.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(UserSaldo));
			}
		return objUserSaldo.Id;
		}
	#endregion

	#region UPDATE
	/// <summary>
	/// The statement has the form "UPDATE &lt;table&gt; SET
	/// &lt;UpdateProperties&gt;&lt;PrimaryKeyWhereClause&gt;", with par_Id bound first and the 33
	/// field parameters after it. The result is the affected row count from ExecuteNonQuery, so it
	/// is 0 when no row has this Id.
	/// </summary>
	public static int Update(UserSaldo objUserSaldo) {
		string sqlUpdate =
			$"UPDATE {DBManager.IQC}{TableName}{DBManager.IQC} SET {UpdateProperties}{PrimaryKeyWhereClause}";
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
			command.CommandText = sqlUpdate;
			// The name par_Id has to match the placeholder in PrimaryKeyWhereClause. Update,
			// Select and Delete all use this same name.
			DbParameter parameter = command.CreateParameter();
			parameter.DbType = System.Data.DbType.Int32;
			parameter.ParameterName = "par_Id";
			parameter.Value = objUserSaldo.Id;
			command.Parameters.Add(parameter);
			AddParameters(command, objUserSaldo);
			return command.ExecuteNonQuery();
			}
		}
	#endregion

	#region SELECT
	/// <summary>
	/// Looks up a single row by key and returns null when no row matches.
	/// </summary>
	public static UserSaldo? Select(int id) {
		string sqlSelect =
		$"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
			command.CommandText = sqlSelect;
			DbParameter parameter = command.CreateParameter();
			parameter.DbType = System.Data.DbType.Int32;
			parameter.ParameterName = "par_Id";
			parameter.Value = id;
			command.Parameters.Add(parameter);
			UserSaldo objUserSaldo = new UserSaldo();
            // CommandBehavior.SingleRow tells the provider that only the first row is wanted.
            using (DbDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow)) {
                // The object created above is replaced on a hit. When no row comes back, the
                // method returns null at this point and never reaches the return below.
                if (reader.HasRows && reader.Read()) {
                    objUserSaldo = MapFromReader(reader);
					} else { return null; }
                }
            return objUserSaldo;
			}
		}

	/// <summary>
	/// Forwards with no extra clause and no caller parameters, so the only possible filter is the
	/// Deleted filter that the overload adds.
	/// </summary>
	public static List<UserSaldo> SelectAll(bool includeDeleted) {
		return SelectAll(includeDeleted, null);
	}

	/// <summary>
	/// cacheWhereClause is appended first, after a single space. When includeDeleted is false, the
	/// Deleted filter is appended after it, joined to a given clause with "and".
	/// </summary>
	public static List<UserSaldo> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null) {
		// For example, with cacheWhereClause "where UserId=x" and includeDeleted false, the text
		// becomes "SELECT ... FROM <table> where UserId=x and Deleted=" followed by DbParamChar
		// and "deleted". A given clause has to bring its own "where", because this method only
		// adds "and".
		string sqlSelect =
			$"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}";
		// Only null skips the clause. A whitespace-only clause is still appended, but the test
		// below treats it as absent and adds " where".
		if (cacheWhereClause != null) { sqlSelect += $" {cacheWhereClause}"; }
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
			if (!includeDeleted) {
				sqlSelect += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
				DbParameter pdeleted = command.CreateParameter();
				// The value false keeps only rows whose Deleted column is false. The parameter
				// name has no prefix character, while the SQL text above carries DbParamChar in
				// front of it.
				pdeleted.ParameterName = "deleted"; pdeleted.DbType = DbType.Boolean; pdeleted.Value = false;
				DBManager.dbHelper.PrepareParameter(ref pdeleted);
				command.Parameters.Add(pdeleted);
				}
			// Caller parameters are added after the Deleted parameter. Their names have to match
			// placeholders inside cacheWhereClause.
			if (dbParams != null && dbParams.Count > 0) {
				foreach (var par in dbParams) {
					DbParameter newParam = command.CreateParameter();
					newParam.ParameterName = par.Name; newParam.DbType = par.ParamType; newParam.Value = par.Value;
					DBManager.dbHelper.PrepareParameter(ref newParam);
					command.Parameters.Add(newParam);
					}
				}
			// CommandText is set only now, because the SQL string is still being extended inside
			// the using block when the Deleted filter is added.
			command.CommandText = sqlSelect;
			List<UserSaldo> UsersaldoList = new List<UserSaldo>();
			using (DbDataReader reader = command.ExecuteReader()) {
				// On an empty result HasRows is false and the list comes back empty. Otherwise the
				// loop reads until Read returns false, then breaks, since HasRows stays true after
				// the last row.
				while (reader.HasRows) {
					if (reader.Read()) {
						UserSaldo objUserSaldo = MapFromReader(reader);
						UsersaldoList.Add(objUserSaldo);
						} else { break; }
					}
				}
			return UsersaldoList;
			}
		}

	/// <summary>
	/// Passes limit 0 and offset 0. What those zeros produce is left to AddOffsetLimitClauses.
	/// </summary>
	public static List<UserSaldo> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams) {
		return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
	}

	/// <summary>
	/// The prepared sqlWhere is appended after a single space, so it has to contain its own "where"
	/// keyword if it filters. The slicing clause is added to the whole statement afterwards, so
	/// paging wraps the filtered query.
	/// </summary>
	public static List<UserSaldo> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset) {
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string sqlSelect =
				$"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";
				sqlSelect = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelect, limit, offset);
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
			command.CommandText = sqlSelect;
			if (dbParams != null && dbParams.Count > 0) {
				foreach (var par in dbParams) {
					DbParameter newParam = command.CreateParameter();
					newParam.ParameterName = par.Name; newParam.DbType = par.ParamType; newParam.Value = par.Value;
					DBManager.dbHelper.PrepareParameter(ref newParam);
					command.Parameters.Add(newParam);
					}
				}
			List<UserSaldo> UsersaldoList = new List<UserSaldo>();
			using (DbDataReader reader = command.ExecuteReader()) {
				while (reader.HasRows) {
					if (reader.Read()) {
						UserSaldo objUserSaldo = MapFromReader(reader);
						UsersaldoList.Add(objUserSaldo);
						} else { break; }
					}
				}
			return UsersaldoList;
			}
		}

	/// <summary>
	/// The caller writes the entire statement, so its result columns have to come in the order
	/// MapFromReader reads them, from position 0 through 33.
	/// </summary>
	public static List<UserSaldo> SelectAllCustom(string sql, List<DbMapParameter>? dbParams) {
		return SlicedSelectAllCustom(sql, dbParams, 0, 0);
	}

	public static List<UserSaldo> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit, int offset) {
		string sqlSelect = sql;
		// PrepareWhereClause is applied to the whole custom statement here, not to a where part
		// alone.
		sqlSelect = DBManager.dbHelper.PrepareWhereClause(sqlSelect);
		sqlSelect = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelect, limit, offset);
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
			command.CommandText = sqlSelect;
			if (dbParams != null && dbParams.Count > 0) {
				foreach (var par in dbParams) {
					DbParameter newParam = command.CreateParameter();
					newParam.ParameterName = par.Name; newParam.DbType = par.ParamType; newParam.Value = par.Value;
					DBManager.dbHelper.PrepareParameter(ref newParam);
					command.Parameters.Add(newParam);
					}
				}
			List<UserSaldo> UsersaldoList = new List<UserSaldo>();
			using (DbDataReader reader = command.ExecuteReader()) {
				while (reader.HasRows) {
					if (reader.Read()) {
						UserSaldo objUserSaldo = MapFromReader(reader);
						UsersaldoList.Add(objUserSaldo);
						} else { break; }
					}
				}
			return UsersaldoList;
			}
		}

	public static UserSaldo? SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams) {
		// Asks for at most one row, with limit 1 and offset 0. The first element is returned, or
		// null when the list is empty.
		List<UserSaldo> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
		if (list != null && list.Count > 0) return list[0]; else return null;
		}
	#endregion

	#region COUNT
	/// <summary>
	/// sqlWhere may be null and is passed through PrepareWhereClause as it is. The Deleted filter
	/// is not added, so rows that have been soft-deleted are counted unless the clause excludes
	/// them.
	/// </summary>
	public static int Count(string? sqlWhere, List<DbMapParameter>? dbParams) {
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string sqlSelect = $"SELECT count(*) FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
			command.CommandText = sqlSelect;
			if (dbParams != null && dbParams.Count > 0) {
				foreach (var par in dbParams) {
					DbParameter newParam = command.CreateParameter();
					newParam.ParameterName = par.Name; newParam.DbType = par.ParamType; newParam.Value = par.Value;
					DBManager.dbHelper.PrepareParameter(ref newParam);
					command.Parameters.Add(newParam);
					}
				}
			// Convert.ToInt32 also accepts a 64-bit count. A value above Int32.MaxValue would
			// throw OverflowException.
			int count = Convert.ToInt32(command.ExecuteScalar());
			return count;
			}
		}
	#endregion

	#region DELETE
	/// <summary>
	/// Removes the row outright instead of setting Deleted. Only the object's Id is used, and the
	/// affected row count is returned, which is 0 when the Id is not found.
	/// </summary>
	public static int Delete(UserSaldo objUserSaldo) {
		string sqlDelete =
		$"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
			command.CommandText = sqlDelete;
			DbParameter parameter = command.CreateParameter();
			parameter.DbType = System.Data.DbType.Int32;
			parameter.ParameterName = "par_Id";
			parameter.Value = objUserSaldo.Id;
			command.Parameters.Add(parameter);
			return command.ExecuteNonQuery();
			}
		}
	/// <summary>
	/// Every row matched by the prepared sqlWhere is removed, whatever its Deleted value. The
	/// return value is the number of rows the provider reports as affected.
	/// </summary>
	public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams) {
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string sqlDelete = $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
			command.CommandText = sqlDelete;
			if (dbParams != null && dbParams.Count > 0) {
				foreach (var par in dbParams) {
					DbParameter newParam = command.CreateParameter();
					newParam.ParameterName = par.Name; newParam.DbType = par.ParamType; newParam.Value = par.Value;
					DBManager.dbHelper.PrepareParameter(ref newParam);
					command.Parameters.Add(newParam);
					}
				}
			int count = Convert.ToInt32(command.ExecuteNonQuery());
			return count;
			}
		}
	#endregion

	#region UTILITY
	/// <summary>
	/// Columns are read by position, from 0 (Id) through 33, so SelectProperties and any custom SQL
	/// have to list them in exactly this order. A NULL column leaves the property at the value set
	/// by UserSaldo's constructor. Flag columns go through Convert.ToBoolean(GetValue), so both a
	/// boolean column and a numeric one work: 1 gives true and 0 gives false.
	/// </summary>
	public static UserSaldo MapFromReader(DbDataReader dbReader) {
		UserSaldo objUserSaldo = new UserSaldo();
									if (!dbReader.IsDBNull(0)) {
										objUserSaldo.Id = dbReader.GetInt32(0); }

									if (!dbReader.IsDBNull(1)) {
										objUserSaldo.Deleted = Convert.ToBoolean(dbReader.GetValue(1)); }

									if (!dbReader.IsDBNull(2)) {
										objUserSaldo.UserId = dbReader.GetInt32(2); }
									if (!dbReader.IsDBNull(3)) {
										objUserSaldo.ForYear = dbReader.GetInt32(3); }
									if (!dbReader.IsDBNull(4)) {
										objUserSaldo.Month = dbReader.GetInt32(4); }
									if (!dbReader.IsDBNull(5)) {
										objUserSaldo.Saldo = dbReader.GetInt32(5); }
									if (!dbReader.IsDBNull(6)) {
										objUserSaldo.Plus = dbReader.GetInt32(6); }

									if (!dbReader.IsDBNull(7)) {
										objUserSaldo.CanNegativePlus = Convert.ToBoolean(dbReader.GetValue(7)); }
									if (!dbReader.IsDBNull(8)) {
										objUserSaldo.HandPlus = dbReader.GetInt32(8); }

									if (!dbReader.IsDBNull(9)) {
										objUserSaldo.isHandPlus = Convert.ToBoolean(dbReader.GetValue(9)); }
									if (!dbReader.IsDBNull(10)) {
										objUserSaldo.IntSum = dbReader.GetInt32(10); }
									if (!dbReader.IsDBNull(11)) {
										objUserSaldo.Leave = dbReader.GetInt32(11); }
									if (!dbReader.IsDBNull(12)) {
										objUserSaldo.OldLeave = dbReader.GetInt32(12); }
									if (!dbReader.IsDBNull(13)) {
										objUserSaldo.Overtime = dbReader.GetInt32(13); }
									if (!dbReader.IsDBNull(14)) {
										objUserSaldo.HandOvertime = dbReader.GetInt32(14); }

									if (!dbReader.IsDBNull(15)) {
										objUserSaldo.isHandOvertime = Convert.ToBoolean(dbReader.GetValue(15)); }

									if (!dbReader.IsDBNull(16)) {
										// Position 16 is the only text column read here. A NULL
										// leaves UserRemarks unset rather than setting it to an
										// empty string.
										objUserSaldo.UserRemarks = dbReader.GetString(16); }

									if (!dbReader.IsDBNull(17)) {
										// Positions 17 and 23 are read as DateTime with
										// GetDateTime, matching the DbDateType that AddParameters
										// binds them with.
										objUserSaldo.LastCalc = dbReader.GetDateTime(17); }
									if (!dbReader.IsDBNull(18)) {
										objUserSaldo.Stimulation = dbReader.GetInt32(18); }
									if (!dbReader.IsDBNull(19)) {
										objUserSaldo.HandStimulation = dbReader.GetInt32(19); }

									if (!dbReader.IsDBNull(20)) {
										objUserSaldo.isHandStimulation = Convert.ToBoolean(dbReader.GetValue(20)); }
									if (!dbReader.IsDBNull(21)) {
										objUserSaldo.TotalLeave = dbReader.GetInt32(21); }
									if (!dbReader.IsDBNull(22)) {
										objUserSaldo.ApprovedByUserId = dbReader.GetInt32(22); }
									if (!dbReader.IsDBNull(23)) {
										objUserSaldo.ApprovalDate = dbReader.GetDateTime(23); }
									if (!dbReader.IsDBNull(24)) {
										objUserSaldo.ApprovedByAdminId = dbReader.GetInt32(24); }
									if (!dbReader.IsDBNull(25)) {
										objUserSaldo.MonthlyPlus = dbReader.GetInt32(25); }

									if (!dbReader.IsDBNull(26)) {
										objUserSaldo.AllowOldLeaveAfterExpired = Convert.ToBoolean(dbReader.GetValue(26)); }
									if (!dbReader.IsDBNull(27)) {
										objUserSaldo.DirectOvertime = dbReader.GetInt32(27); }
									if (!dbReader.IsDBNull(28)) {
										objUserSaldo.TransferCutOff = dbReader.GetInt32(28); }
									if (!dbReader.IsDBNull(29)) {
										objUserSaldo.ComparativeSaldo = dbReader.GetInt32(29); }
									if (!dbReader.IsDBNull(30)) {
										objUserSaldo.ComparativePlus = dbReader.GetInt32(30); }
									if (!dbReader.IsDBNull(31)) {
										objUserSaldo.HandComparativePlus = dbReader.GetInt32(31); }

									if (!dbReader.IsDBNull(32)) {
										objUserSaldo.IsHandComparativePlus = Convert.ToBoolean(dbReader.GetValue(32)); }

									if (!dbReader.IsDBNull(33)) {
										objUserSaldo.EnableSaldoTransferCut = Convert.ToBoolean(dbReader.GetValue(33)); }
			return objUserSaldo;
			}

	/// <summary>
	/// Binds 33 parameters, p1_Deleted through p33_EnableSaldoTransferCut, in the same order as
	/// reader positions 1 to 33; Id at position 0 is left out. Insert and Update both use this
	/// method, so their SQL fragments have to reference these exact names. Flags and dates take
	/// DBManager.DbBoolType and DBManager.DbDateType instead of a fixed DbType, and every parameter
	/// goes through PrepareParameter before it is added.
	/// </summary>
	public static void AddParameters(FentevoCommand command, UserSaldo objUserSaldo) {
		DbParameter p1_Deleted = command.CreateParameter();
		// Deleted is bound like any other field, so an Update writes the object's current Deleted
		// value back to the row.
		p1_Deleted.ParameterName = "p1_Deleted"; p1_Deleted.DbType = DBManager.DbBoolType; p1_Deleted.Value = objUserSaldo.Deleted;
		DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
		command.Parameters.Add(p1_Deleted);


		DbParameter p2_UserId = command.CreateParameter();
		p2_UserId.ParameterName = "p2_UserId"; p2_UserId.DbType = DbType.Int32; p2_UserId.Value = objUserSaldo.UserId;
		DBManager.dbHelper.PrepareParameter(ref p2_UserId);
		command.Parameters.Add(p2_UserId);
		DbParameter p3_ForYear = command.CreateParameter();
		p3_ForYear.ParameterName = "p3_ForYear"; p3_ForYear.DbType = DbType.Int32; p3_ForYear.Value = objUserSaldo.ForYear;
		DBManager.dbHelper.PrepareParameter(ref p3_ForYear);
		command.Parameters.Add(p3_ForYear);
		DbParameter p4_Month = command.CreateParameter();
		p4_Month.ParameterName = "p4_Month"; p4_Month.DbType = DbType.Int32; p4_Month.Value = objUserSaldo.Month;
		DBManager.dbHelper.PrepareParameter(ref p4_Month);
		command.Parameters.Add(p4_Month);
		DbParameter p5_Saldo = command.CreateParameter();
		p5_Saldo.ParameterName = "p5_Saldo"; p5_Saldo.DbType = DbType.Int32; p5_Saldo.Value = objUserSaldo.Saldo;
		DBManager.dbHelper.PrepareParameter(ref p5_Saldo);
		command.Parameters.Add(p5_Saldo);
		DbParameter p6_Plus = command.CreateParameter();
		p6_Plus.ParameterName = "p6_Plus"; p6_Plus.DbType = DbType.Int32; p6_Plus.Value = objUserSaldo.Plus;
		DBManager.dbHelper.PrepareParameter(ref p6_Plus);
		command.Parameters.Add(p6_Plus);

		DbParameter p7_CanNegativePlus = command.CreateParameter();
		p7_CanNegativePlus.ParameterName = "p7_CanNegativePlus"; p7_CanNegativePlus.DbType = DBManager.DbBoolType; p7_CanNegativePlus.Value = objUserSaldo.CanNegativePlus;
		DBManager.dbHelper.PrepareParameter(ref p7_CanNegativePlus);
		command.Parameters.Add(p7_CanNegativePlus);
		DbParameter p8_HandPlus = command.CreateParameter();
		p8_HandPlus.ParameterName = "p8_HandPlus"; p8_HandPlus.DbType = DbType.Int32; p8_HandPlus.Value = objUserSaldo.HandPlus;
		DBManager.dbHelper.PrepareParameter(ref p8_HandPlus);
		command.Parameters.Add(p8_HandPlus);

		DbParameter p9_isHandPlus = command.CreateParameter();
		p9_isHandPlus.ParameterName = "p9_isHandPlus"; p9_isHandPlus.DbType = DBManager.DbBoolType; p9_isHandPlus.Value = objUserSaldo.isHandPlus;
		DBManager.dbHelper.PrepareParameter(ref p9_isHandPlus);
		command.Parameters.Add(p9_isHandPlus);
		DbParameter p10_IntSum = command.CreateParameter();
		p10_IntSum.ParameterName = "p10_IntSum"; p10_IntSum.DbType = DbType.Int32; p10_IntSum.Value = objUserSaldo.IntSum;
		DBManager.dbHelper.PrepareParameter(ref p10_IntSum);
		command.Parameters.Add(p10_IntSum);
		DbParameter p11_Leave = command.CreateParameter();
		p11_Leave.ParameterName = "p11_Leave"; p11_Leave.DbType = DbType.Int32; p11_Leave.Value = objUserSaldo.Leave;
		DBManager.dbHelper.PrepareParameter(ref p11_Leave);
		command.Parameters.Add(p11_Leave);
		DbParameter p12_OldLeave = command.CreateParameter();
		p12_OldLeave.ParameterName = "p12_OldLeave"; p12_OldLeave.DbType = DbType.Int32; p12_OldLeave.Value = objUserSaldo.OldLeave;
		DBManager.dbHelper.PrepareParameter(ref p12_OldLeave);
		command.Parameters.Add(p12_OldLeave);
		DbParameter p13_Overtime = command.CreateParameter();
		p13_Overtime.ParameterName = "p13_Overtime"; p13_Overtime.DbType = DbType.Int32; p13_Overtime.Value = objUserSaldo.Overtime;
		DBManager.dbHelper.PrepareParameter(ref p13_Overtime);
		command.Parameters.Add(p13_Overtime);
		DbParameter p14_HandOvertime = command.CreateParameter();
		p14_HandOvertime.ParameterName = "p14_HandOvertime"; p14_HandOvertime.DbType = DbType.Int32; p14_HandOvertime.Value = objUserSaldo.HandOvertime;
		DBManager.dbHelper.PrepareParameter(ref p14_HandOvertime);
		command.Parameters.Add(p14_HandOvertime);

		DbParameter p15_isHandOvertime = command.CreateParameter();
		p15_isHandOvertime.ParameterName = "p15_isHandOvertime"; p15_isHandOvertime.DbType = DBManager.DbBoolType; p15_isHandOvertime.Value = objUserSaldo.isHandOvertime;
		DBManager.dbHelper.PrepareParameter(ref p15_isHandOvertime);
		command.Parameters.Add(p15_isHandOvertime);
		DbParameter p16_UserRemarks = command.CreateParameter();
		// ADO.NET treats a null Value as unset, so a null UserRemarks is sent as DBNull.Value,
		// which stores SQL NULL in the column.
		p16_UserRemarks.ParameterName = "p16_UserRemarks"; p16_UserRemarks.DbType = DbType.String; if (objUserSaldo.UserRemarks != null) { p16_UserRemarks.Value = objUserSaldo.UserRemarks; } else { p16_UserRemarks.Value = DBNull.Value; }
		DBManager.dbHelper.PrepareParameter(ref p16_UserRemarks);
		command.Parameters.Add(p16_UserRemarks);
		DbParameter p17_LastCalc = command.CreateParameter();
		// LastCalc and ApprovalDate are assigned without a null check, unlike UserRemarks.
		p17_LastCalc.ParameterName = "p17_LastCalc"; p17_LastCalc.DbType = DBManager.DbDateType; p17_LastCalc.Value = objUserSaldo.LastCalc;
		DBManager.dbHelper.PrepareParameter(ref p17_LastCalc);
		command.Parameters.Add(p17_LastCalc);
		DbParameter p18_Stimulation = command.CreateParameter();
		p18_Stimulation.ParameterName = "p18_Stimulation"; p18_Stimulation.DbType = DbType.Int32; p18_Stimulation.Value = objUserSaldo.Stimulation;
		DBManager.dbHelper.PrepareParameter(ref p18_Stimulation);
		command.Parameters.Add(p18_Stimulation);
		DbParameter p19_HandStimulation = command.CreateParameter();
		p19_HandStimulation.ParameterName = "p19_HandStimulation"; p19_HandStimulation.DbType = DbType.Int32; p19_HandStimulation.Value = objUserSaldo.HandStimulation;
		DBManager.dbHelper.PrepareParameter(ref p19_HandStimulation);
		command.Parameters.Add(p19_HandStimulation);

		DbParameter p20_isHandStimulation = command.CreateParameter();
		p20_isHandStimulation.ParameterName = "p20_isHandStimulation"; p20_isHandStimulation.DbType = DBManager.DbBoolType; p20_isHandStimulation.Value = objUserSaldo.isHandStimulation;
		DBManager.dbHelper.PrepareParameter(ref p20_isHandStimulation);
		command.Parameters.Add(p20_isHandStimulation);
		DbParameter p21_TotalLeave = command.CreateParameter();
		p21_TotalLeave.ParameterName = "p21_TotalLeave"; p21_TotalLeave.DbType = DbType.Int32; p21_TotalLeave.Value = objUserSaldo.TotalLeave;
		DBManager.dbHelper.PrepareParameter(ref p21_TotalLeave);
		command.Parameters.Add(p21_TotalLeave);
		DbParameter p22_ApprovedByUserId = command.CreateParameter();
		p22_ApprovedByUserId.ParameterName = "p22_ApprovedByUserId"; p22_ApprovedByUserId.DbType = DbType.Int32; p22_ApprovedByUserId.Value = objUserSaldo.ApprovedByUserId;
		DBManager.dbHelper.PrepareParameter(ref p22_ApprovedByUserId);
		command.Parameters.Add(p22_ApprovedByUserId);
		DbParameter p23_ApprovalDate = command.CreateParameter();
		p23_ApprovalDate.ParameterName = "p23_ApprovalDate"; p23_ApprovalDate.DbType = DBManager.DbDateType; p23_ApprovalDate.Value = objUserSaldo.ApprovalDate;
		DBManager.dbHelper.PrepareParameter(ref p23_ApprovalDate);
		command.Parameters.Add(p23_ApprovalDate);
		DbParameter p24_ApprovedByAdminId = command.CreateParameter();
		p24_ApprovedByAdminId.ParameterName = "p24_ApprovedByAdminId"; p24_ApprovedByAdminId.DbType = DbType.Int32; p24_ApprovedByAdminId.Value = objUserSaldo.ApprovedByAdminId;
		DBManager.dbHelper.PrepareParameter(ref p24_ApprovedByAdminId);
		command.Parameters.Add(p24_ApprovedByAdminId);
		DbParameter p25_MonthlyPlus = command.CreateParameter();
		p25_MonthlyPlus.ParameterName = "p25_MonthlyPlus"; p25_MonthlyPlus.DbType = DbType.Int32; p25_MonthlyPlus.Value = objUserSaldo.MonthlyPlus;
		DBManager.dbHelper.PrepareParameter(ref p25_MonthlyPlus);
		command.Parameters.Add(p25_MonthlyPlus);

		DbParameter p26_AllowOldLeaveAfterExpired = command.CreateParameter();
		p26_AllowOldLeaveAfterExpired.ParameterName = "p26_AllowOldLeaveAfterExpired"; p26_AllowOldLeaveAfterExpired.DbType = DBManager.DbBoolType; p26_AllowOldLeaveAfterExpired.Value = objUserSaldo.AllowOldLeaveAfterExpired;
		DBManager.dbHelper.PrepareParameter(ref p26_AllowOldLeaveAfterExpired);
		command.Parameters.Add(p26_AllowOldLeaveAfterExpired);
		DbParameter p27_DirectOvertime = command.CreateParameter();
		p27_DirectOvertime.ParameterName = "p27_DirectOvertime"; p27_DirectOvertime.DbType = DbType.Int32; p27_DirectOvertime.Value = objUserSaldo.DirectOvertime;
		DBManager.dbHelper.PrepareParameter(ref p27_DirectOvertime);
		command.Parameters.Add(p27_DirectOvertime);
		DbParameter p28_TransferCutOff = command.CreateParameter();
		p28_TransferCutOff.ParameterName = "p28_TransferCutOff"; p28_TransferCutOff.DbType = DbType.Int32; p28_TransferCutOff.Value = objUserSaldo.TransferCutOff;
		DBManager.dbHelper.PrepareParameter(ref p28_TransferCutOff);
		command.Parameters.Add(p28_TransferCutOff);
		DbParameter p29_ComparativeSaldo = command.CreateParameter();
		p29_ComparativeSaldo.ParameterName = "p29_ComparativeSaldo"; p29_ComparativeSaldo.DbType = DbType.Int32; p29_ComparativeSaldo.Value = objUserSaldo.ComparativeSaldo;
		DBManager.dbHelper.PrepareParameter(ref p29_ComparativeSaldo);
		command.Parameters.Add(p29_ComparativeSaldo);
		DbParameter p30_ComparativePlus = command.CreateParameter();
		p30_ComparativePlus.ParameterName = "p30_ComparativePlus"; p30_ComparativePlus.DbType = DbType.Int32; p30_ComparativePlus.Value = objUserSaldo.ComparativePlus;
		DBManager.dbHelper.PrepareParameter(ref p30_ComparativePlus);
		command.Parameters.Add(p30_ComparativePlus);
		DbParameter p31_HandComparativePlus = command.CreateParameter();
		p31_HandComparativePlus.ParameterName = "p31_HandComparativePlus"; p31_HandComparativePlus.DbType = DbType.Int32; p31_HandComparativePlus.Value = objUserSaldo.HandComparativePlus;
		DBManager.dbHelper.PrepareParameter(ref p31_HandComparativePlus);
		command.Parameters.Add(p31_HandComparativePlus);

		DbParameter p32_IsHandComparativePlus = command.CreateParameter();
		p32_IsHandComparativePlus.ParameterName = "p32_IsHandComparativePlus"; p32_IsHandComparativePlus.DbType = DBManager.DbBoolType; p32_IsHandComparativePlus.Value = objUserSaldo.IsHandComparativePlus;
		DBManager.dbHelper.PrepareParameter(ref p32_IsHandComparativePlus);
		command.Parameters.Add(p32_IsHandComparativePlus);

		DbParameter p33_EnableSaldoTransferCut = command.CreateParameter();
		p33_EnableSaldoTransferCut.ParameterName = "p33_EnableSaldoTransferCut"; p33_EnableSaldoTransferCut.DbType = DBManager.DbBoolType; p33_EnableSaldoTransferCut.Value = objUserSaldo.EnableSaldoTransferCut;
		DBManager.dbHelper.PrepareParameter(ref p33_EnableSaldoTransferCut);
		command.Parameters.Add(p33_EnableSaldoTransferCut);
		}
	#endregion
    }
} // namespace Fentevo.DomainMaps
