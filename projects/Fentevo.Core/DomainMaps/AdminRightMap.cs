/*
 * Maps AdminRight objects to and from rows of one database table through static methods that build
 * SQL text and run it with commands from DBManager.dbHelper. SetSQLs stores the column lists,
 * primary-key WHERE clause and table name in static fields, and every query method concatenates
 * those fields, so it has to run before any other call. Column values travel into commands through
 * AddParameters and come back through MapFromReader. Most list-returning and delete methods take a
 * caller-supplied WHERE clause plus DbMapParameter entries, which are copied one by one into
 * command parameters.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
	public class AdminRightMap
	{
		/// <summary>
		/// These fields are shared by every caller in the process and start empty; until SetSQLs
		/// runs, Insert would build just "INSERT INTO " followed by DBManager.IQC twice.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;

		/// <summary>
		/// Replaces all five SQL fragments at once; the insert and update fragments must refer to
		/// the parameter names AddParameters creates (p1_Deleted to p5_AdminId), and the key clause
		/// to par_Id.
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
			// Prefixes the first column and each column after a ", " separator, so "Id, Deleted,
			// AdminId" with alias "a" becomes "a.Id, a.Deleted, a.AdminId"; a column list
			// separated differently would get only the first column prefixed.
			string selectPropertiesWithAlias = alias + '.' + SelectProperties.Replace(", ", ", " + alias + ".");
			return selectPropertiesWithAlias;
		}

		public static int Insert(AdminRight objAdminRight)
		{
			// Id is not bound as a parameter here; the value ExecuteInsert returns is written back
			// into the object as well as returned.
			string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				AddParameters(command, objAdminRight);

				objAdminRight.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(AdminRight));
			}
			return objAdminRight.Id;
		}

		public static int Update(AdminRight objAdminRight)
		{
			// The key clause follows the SET list directly, so UpdateProperties and
			// PrimaryKeyWhereClause must carry their own spacing.
			string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// primarni klic do where klauzulce

				DbParameter par = command.CreateParameter();
				par.DbType = DbType.Int32;
				par.ParameterName = "par_Id";
				par.Value = objAdminRight.Id;
				command.Parameters.Add(par);

				// Adds the five column parameters after par_Id, so the command ends up with six
				// parameters in total.
				AddParameters(command, objAdminRight);

				// Returns the affected row count, which is 0 when no row has the object's Id.
				int result = command.ExecuteNonQuery();
				return result;
			}
		}

		public static AdminRight Select(int id)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				DbParameter par = command.CreateParameter();
				par.DbType = DbType.Int32;
				par.ParameterName = "par_Id";
				par.Value = id;
				command.Parameters.Add(par);

				// This fresh instance is replaced by MapFromReader when a row exists; with no row
				// the method returns null instead.
				AdminRight objAdminRight = new AdminRight();
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					if (dbReader.HasRows && dbReader.Read())
						objAdminRight = MapFromReader(dbReader);
					else
						return null;
				}
				return objAdminRight;
			}
		}

		/// <summary>
		/// Select all rows, optionally including deleted ones
		/// </summary>
		public static List<AdminRight> SelectAll(bool includeDeleted)
		{
			// With two arguments only the three-parameter overload fits, so this resolves to it
			// with no extra clause and no extra parameters.
			return SelectAll(includeDeleted, null);
		}

		public static List<AdminRight> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			// cacheWhereClause is appended as raw SQL and is expected to begin with its own WHERE
			// keyword.
			if (cacheWhereClause != null)
				sql = sql + " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (!includeDeleted)
				{
					// Joined with "and" to a given cacheWhereClause, which holds the WHERE.
					sql = sql + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = "deleted";
					parameter.DbType = System.Data.DbType.Boolean;
					parameter.Value = false;
					DBManager.dbHelper.PrepareParameter(ref parameter);
					command.Parameters.Add(parameter);
				}

				// Caller parameters are added after the deleted flag, so a caller entry also named
				// "deleted" would be a second parameter with the same name.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter p in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				
				command.CommandText = sql;

				
				List<AdminRight> results = new List<AdminRight>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					// Reads every row the query returns; an empty result gives an empty list, not
					// null.
					while (dbReader.HasRows && dbReader.Read())
						results.Add(MapFromReader(dbReader));
				}

				return results;
			}
		}

		public static List<AdminRight> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Passes limit 0 and offset 0, leaving it to AddOffsetLimitClauses how zero values
			// affect the query.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}
		public static List<AdminRight> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller's clause goes through PrepareWhereClause before it is appended after a
			// single space following the table name.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);


			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter p in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}


				List<AdminRight> results = new List<AdminRight>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						results.Add(MapFromReader(dbReader));
				}

				return results;
			}
		}

		public static List<AdminRight> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}
		public static List<AdminRight> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// Unlike SlicedSelectAllWhere, the whole statement passes through PrepareWhereClause
			// and the limit step, so the caller supplies the complete SELECT, whose columns must
			// follow the order MapFromReader reads.
			sql = DBManager.dbHelper.PrepareWhereClause(sql);
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter p in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}


				List<AdminRight> results = new List<AdminRight>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						results.Add(MapFromReader(dbReader));
				}

				return results;
			}
		}

		public static AdminRight SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Asks for at most one row starting at offset 0 and returns the first mapped object,
			// or null when nothing matched.
			var res = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (res != null && res.Count > 0)
				return res[0];
			else
				return null;
		}

		/// <summary>
		/// Returns a count of records for specified WHERE clause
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
					foreach (DbMapParameter p in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}
				

				// ExecuteScalar returns whatever type the provider uses for count(*), so it is
				// converted to int before being returned.
				int totalRecords = Convert.ToInt32(command.ExecuteScalar());
				return totalRecords;
			}
		}

		public static int Delete(AdminRight objAdminRight)
		{
			// Removes the row physically; only the object's Id is used, and the Deleted column is
			// not involved.
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				DbParameter par = command.CreateParameter();
				par.DbType = DbType.Int32;
				par.ParameterName = "par_Id";
				par.Value = objAdminRight.Id;
				command.Parameters.Add(par);

				int result = command.ExecuteNonQuery();
				return result;
			}
		}
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			// Every row matching the prepared clause is removed; the returned value is the
			// provider's affected row count.
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter p in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = p.Name;
						param.DbType = p.ParamType;
						param.Value = p.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				int result = Convert.ToInt32(command.ExecuteNonQuery());
				return result;
			}
		}


		/// <summary>
		/// Reads by column position, so columns 0 to 5 must come in the order Id, Deleted,
		/// ObjectType, Action, ObjectId, AdminId, as SelectProperties lists them; a NULL column
		/// leaves that property at the value a new AdminRight has.
		/// </summary>
		public static AdminRight MapFromReader(DbDataReader dbReader)
		{
			AdminRight objAdminRight = new AdminRight();
			if (!dbReader.IsDBNull(0)) { objAdminRight.Id = dbReader.GetInt32(0); }
			// Going through GetValue and Convert.ToBoolean accepts any value Convert can turn into
			// a boolean, such as an integer 0 or 1.
			if (!dbReader.IsDBNull(1)) { objAdminRight.Deleted = Convert.ToBoolean(dbReader.GetValue(1)); }
			// The stored integer is cast straight to the enum without checking that it names a
			// defined member.
			if (!dbReader.IsDBNull(2)) { objAdminRight.ObjectType = (AdminRight.ObjectTypeEnum)dbReader.GetInt32(2); }
			if (!dbReader.IsDBNull(3)) { objAdminRight.Action = (AdminRight.ActionsEnum)dbReader.GetInt32(3); }
			if (!dbReader.IsDBNull(4)) { objAdminRight.ObjectId = dbReader.GetString(4); }
			if (!dbReader.IsDBNull(5)) { objAdminRight.AdminId = dbReader.GetInt32(5); }
			return objAdminRight;
		}

		/// <summary>
		/// Creates the five parameters used by both Insert and Update, each passed through
		/// PrepareParameter before being added.
		/// </summary>
		public static void AddParameters(FentevoCommand command, AdminRight objAdminRight)
		{
			DbParameter par = command.CreateParameter();
			par.ParameterName = "p1_Deleted";
			// Uses DBManager.DbBoolType here, while SelectAll binds its deleted filter as
			// DbType.Boolean.
			par.DbType = DBManager.DbBoolType;
			par.Value = objAdminRight.Deleted;
			DBManager.dbHelper.PrepareParameter(ref par);
			command.Parameters.Add(par);

			par = command.CreateParameter();
			par.ParameterName = "p2_ObjectType";
			par.DbType = DbType.Int32;
			// The enum value itself is assigned, with DbType.Int32 telling the provider to send it
			// as an integer.
			par.Value = objAdminRight.ObjectType;
			DBManager.dbHelper.PrepareParameter(ref par);
			command.Parameters.Add(par);

			par = command.CreateParameter();
			par.ParameterName = "p3_Action";
			par.DbType = DbType.Int32;
			par.Value = objAdminRight.Action;
			DBManager.dbHelper.PrepareParameter(ref par);
			command.Parameters.Add(par);

			par = command.CreateParameter();
			par.ParameterName = "p4_ObjectId";
			par.DbType = DbType.String;
			// A null ObjectId is sent as DBNull.Value, so the column stores NULL, which
			// MapFromReader later leaves as null.
			if (objAdminRight.ObjectId != null)
				par.Value = objAdminRight.ObjectId;
			else
				par.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref par);
			command.Parameters.Add(par);

			par = command.CreateParameter();
			par.ParameterName = "p5_AdminId";
			par.DbType = DbType.Int32;
			par.Value = objAdminRight.AdminId;
			DBManager.dbHelper.PrepareParameter(ref par);
			command.Parameters.Add(par);
		}
	}
}
