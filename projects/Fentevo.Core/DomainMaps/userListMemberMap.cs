using Fentevo.DAL;
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// Static mapper between the UserListMember table and UserListMember objects. Like UserListMap,
	/// it holds one set of SQL fragments for the whole process, and SetSQLs must run before any
	/// query.
	/// </summary>
	public class UserListMemberMap
	{
		/// <summary>
		/// This method sets the Inmsert,Select,Update,PrimaryKeyWhereClause,TableName values.
		/// It's intended to help configure the UserListMemberMap dynamically.
		/// This would be very useful in case we would start supporting multiple tenants (connections/data & db schema sets) in the future, therefore dynamically switching Sqls would be a pre-requisite.
		/// </summary>
		/// <param name="insert">Insert columns expression at the end of an insert SQL statement e.g. (...) VALUES (...)</param>
		/// <param name="select">Select columns list expression at the beginning of a select SQL-statement e.g. SELECT (...) FROM...</param>
		/// <param name="update">Update SET columns expression at the end of an update SQL-statement e.g. UPDATE table SET (...)</param>
		/// <param name="primaryKeyWhereClause">Select/Delete/Update statement's WHERE expression for the primary key column</param>
		/// <param name="tableName">Table/view name</param>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
			// The fragments are stored as given and concatenated without extra spacing. The key
			// clause must use "par_Id", and the insert and update fragments must use p1_Deleted,
			// p2_UserListId and p3_UserId.
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		/// <summary>
		/// builds a query part that contains the current table field names concatenated with the provided table/view alias 
		/// </summary>
		/// <param name="alias">Table/view alias e.g. "u"</param>
		/// <returns>"u.Id, u.Deleted, u.UserListId ..etc</returns>
		public static string SelectPropertiesWithAlias(string alias)
		{
			// Only ", " separators get the alias. With "Id, Deleted, UserListId" and alias "m" the
			// result is "m.Id, m.Deleted, m.UserListId".
			return alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
		}

		public static int Insert(UserListMember objUserListMember)
		{
			string sqlCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				AddParameters(command, objUserListMember);

				// The key from ExecuteInsert is stored on the passed object as well as returned.
				objUserListMember.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(UserListMember));
			}
			return objUserListMember.Id;
		}

		public static int Update(UserListMember objUserListMember)
		{
			string sqlCommand = "UPDATE " + DBManager.IQC + TableName + @DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				DbParameter parameter;

				parameter = command.CreateParameter();
				parameter.DbType = DbType.Int32;
				parameter.ParameterName = "par_Id";
				parameter.Value = objUserListMember.Id;
				command.Parameters.Add(parameter);

				AddParameters(command, objUserListMember);

				return command.ExecuteNonQuery();
			}
		}

		public static UserListMember Select(int id)
		{
			string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				DbParameter parameter;

				parameter = command.CreateParameter();
				parameter.DbType = DbType.Int32;
				parameter.ParameterName = "par_Id";
				parameter.Value = id;
				command.Parameters.Add(parameter);

				UserListMember objUserListMember = new UserListMember();

				// Only the first matching row is read, and null is returned when none matches.
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					if (dbReader.HasRows && dbReader.Read())
						objUserListMember = MapFromReader(dbReader);
					else return null;
				}
				return objUserListMember;
			}
		}
		public static List<UserListMember> SelectAll(bool includeDeleted)
		{
			return SelectAll(includeDeleted, null, null);
		}
		/// <summary>
		/// This method selects all the objects in the UserListMember table that are not marked as deleted.
		/// </summary>
		/// <param name="includeDeleted">TRUE-> SELECT returns deleted objects with the others too</param>
		/// <param name="cacheWhereClause">If this method is used by the cache loader then it may be a special where clause appended to all the queries used for retrieval</param>
		/// <param name="dbParams">parameter name/value pairs to be added to the command</param>
		public static List<UserListMember> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			// The cache clause comes before the Deleted filter that follows. If both are used, the
			// Deleted filter is joined to the cache clause with "and".
			string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			if (cacheWhereClause != null)
				sqlCommand += " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (includeDeleted == false)
				{
					// Filters out soft-deleted members through a parameter named "deleted".
					sqlCommand += (String.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";

					//key
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = "deleted";
					parameter.DbType = DbType.Boolean;
					parameter.Value = false;

					DBManager.dbHelper.PrepareParameter(ref parameter);
					command.Parameters.Add(parameter);
				}
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mp in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = mp.Name;
						parameter.DbType = mp.ParamType;
						parameter.Value = mp.Value;

						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				// The text is assigned only once all conditions have been appended.
				command.CommandText = sqlCommand;

				List<UserListMember> retval = new List<UserListMember>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						retval.Add(MapFromReader(dbReader));
				}
				return retval;
			}
		}

		/// <summary>
		/// This method selects all the UserListMember objects
		/// </summary>
		/// <param name="sqlWhere">where clause</param>
		/// <param name="parameters">SqlParameter parameter collection for the statement provided</param>
		public static List<UserListMember> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// This method selects all the UserListMember objects
		/// </summary>
		/// <param name="sqlWhere">where clause</param>
		/// <param name="dbParams">DbParameter parameter collection for the statement provided</param>
		/// <param name="limit">Limit the number of returned records to this number. Set 0 for unlimited result set.</param>
		/// <param name="offset">Offset by this many rows from the top. This purely means data retireved skipping the first 'offset' number of rows</param>
		public static List<UserListMember> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			// The where text is prepared first, and paging is then applied to the filtered
			// statement.
			string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mp in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = mp.Name;
						parameter.DbType = mp.ParamType;
						parameter.Value = mp.Value;

						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				List<UserListMember> retval = new List<UserListMember>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						retval.Add(MapFromReader(dbReader));
				}
				return retval;
			}
		}

		public static List<UserListMember> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}
		/// <param name="limit">Limit the number of returned records to this number. Set 0 for unlimited result set.</param>
		/// <param name="offset">Offset by this many rows from the top. This purely means data retireved skipping the first 'offset' number of rows</param>
		public static List<UserListMember> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			string sqlCommand = sql;
			// The custom statement must return columns in MapFromReader's order: Id, Deleted,
			// UserListId, UserId.
			sqlCommand = DBManager.dbHelper.PrepareWhereClause(sqlCommand);
			sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mp in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = mp.Name;
						parameter.DbType = mp.ParamType;
						parameter.Value = mp.Value;

						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				List<UserListMember> retval = new List<UserListMember>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						retval.Add(MapFromReader(dbReader));
				}
				return retval;
			}
		}

		/// <summary>
		/// This method selects one UserListMember bject matching the where clause.
		/// </summary>
		/// <param name="sqlWhere">Where clause e.g. where id=@id</param>
		/// <param name="parameters">SqlParameter parameter collection for the statement provided</param>
		public static UserListMember SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// A limit of 1 and offset of 0 fetch the first match; the method returns null when
			// there is none.
			List<UserListMember> result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (result != null && result.Count > 0)
				return result[0];
			return null;
		}

		/// <summary>
		/// This method counts UserListMember objects
		/// </summary>
		/// <param name="sqlWhere">where clause</param>
		/// <param name="DbParameters">DbParameter parameter collection for the statement provided</param>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sqlCommand = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mp in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = mp.Name;
						parameter.DbType = mp.ParamType;
						parameter.Value = mp.Value;

						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				// How many objects are available?
				int count = Convert.ToInt32(command.ExecuteScalar());
				return count;
			}
		}

		public static int Delete(UserListMember objUserListMember)
		{
			// This is a hard delete by key, independent of the Deleted flag.
			string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				DbParameter parameter = command.CreateParameter();
				parameter.DbType = DbType.Int32;
				parameter.ParameterName = "par_Id";
				parameter.Value = objUserListMember.Id;
				command.Parameters.Add(parameter);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// This method deletes UserListMember objects based on the where clause. Its intended usage is to delete "usually smaller amount of" records.
		/// </summary>
		/// <param name="sqlWhere">where clause</param>
		/// <param name="DbParameter">SqlParameter parameter collection for the statement provided</param>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter mp in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = mp.Name;
						parameter.DbType = mp.ParamType;
						parameter.Value = mp.Value;

						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				// How many objects were deleted?
				int result = Convert.ToInt32(command.ExecuteNonQuery());
				return result;
			}
		}


		/// <summary>
		/// Reads by ordinal: Id, Deleted, UserListId, UserId. A NULL column leaves the default
		/// value.
		/// </summary>
		public static UserListMember MapFromReader(DbDataReader dbReader)
		{
			UserListMember result = new UserListMember();

			if (!dbReader.IsDBNull(0))	result.Id = dbReader.GetInt32(0);
			// Converting through GetValue lets Deleted be read from either a bit or a numeric
			// column.
			if (!dbReader.IsDBNull(1))	result.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2))	result.UserListId = dbReader.GetInt32(2);
			if (!dbReader.IsDBNull(3))	result.UserId = dbReader.GetInt32(3);
			

			return result;
		}

		/// <summary>
		/// Parameter names must match the placeholders in both the insert and update fragments,
		/// since both methods call this.
		/// </summary>
		public static void AddParameters(FentevoCommand command, UserListMember objUserListMember)
		{
			DbParameter parameter;

			parameter = command.CreateParameter();
			parameter.ParameterName = "p1_Deleted";
			parameter.DbType = DBManager.DbBoolType;
			parameter.Value = objUserListMember.Deleted;

			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p2_UserListId";
			parameter.DbType = DbType.Int32;
			parameter.Value = objUserListMember.UserListId;

			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p3_UserId";
			parameter.DbType = DbType.Int32;
			parameter.Value = objUserListMember.UserId;

			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);
		}

		/// <summary>
		/// SQL fragments and table name used to build the statements above; they are set through SetSQLs.
		/// </summary>
		protected static string InsertProperties = String.Empty;
		public static string SelectProperties { get; private set; } = String.Empty;
		protected static string UpdateProperties = String.Empty;
		protected static string PrimaryKeyWhereClause = String.Empty;
		protected static string TableName = String.Empty;
	}
}
