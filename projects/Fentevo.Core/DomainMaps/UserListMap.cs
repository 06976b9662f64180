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
	/// Static mapper between the UserList table and UserList objects. All SQL is built from the
	/// static fragments set through SetSQLs, so every method depends on SetSQLs having been called
	/// first; until then the fragments are empty strings.
	/// </summary>
	public class UserListMap
	{
		/// <summary>
		/// This method sets the Inmsert,Select,Update,PrimaryKeyWhereClause,TableName values.
		/// It's intended to help configure the UserListMap dynamically.
		/// This would be very useful in case we would start supporting multiple tenants (connections/data & db schema sets) in the future, therefore dynamically switching Sqls would be a pre-requisite.
		/// </summary>
		/// <param name="insert">Insert columns expression at the end of an insert SQL statement e.g. (...) VALUES (...)</param>
		/// <param name="select">Select columns list expression at the beginning of a select SQL-statement e.g. SELECT (...) FROM...</param>
		/// <param name="update">Update SET columns expression at the end of an update SQL-statement e.g. UPDATE table SET (...)</param>
		/// <param name="primaryKeyWhereClause">Select/Delete/Update statement's WHERE expression for the primary key column</param>
		/// <param name="tableName">Table/view name</param>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
			// The fragments are stored as given and pasted into SQL text unchanged, so they must
			// carry their own leading spaces and keywords, e.g. " WHERE Id=..." for the key
			// clause.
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
		/// <returns>"u.Id, u.Deleted, u.Name ..etc</returns>
		public static string SelectPropertiesWithAlias(string alias)
		{
			// Only ", " (comma plus one space) is treated as a separator. With SelectProperties
			// "Id, Deleted, Name" and alias "u" the result is "u.Id, u.Deleted, u.Name"; a list
			// written as "Id,Deleted" would get the alias on its first column only.
			return alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
		}

		public static int Insert(UserList objUserList)
		{
			// No space is added before InsertProperties, so that fragment has to begin with its
			// own space or column list, e.g. " (...) VALUES (...)".
			string sqlCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				AddParameters(command, objUserList);

				// The id returned by ExecuteInsert is written back onto the passed object, so the
				// caller's instance holds the new key afterwards.
				objUserList.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(UserList));
			}
			return objUserList.Id;
		}

		public static int Update(UserList objUserList)
		{
			// The key parameter is named "par_Id", so PrimaryKeyWhereClause must refer to that
			// name. The other values come from AddParameters, so UpdateProperties must use the
			// names p1_Deleted through p5_ListType.
			string sqlCommand = "UPDATE " + DBManager.IQC + TableName + @DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				DbParameter parameter;

				parameter = command.CreateParameter();
				parameter.DbType = DbType.Int32;
				parameter.ParameterName = "par_Id";
				parameter.Value = objUserList.Id;
				command.Parameters.Add(parameter);

				AddParameters(command, objUserList);

				return command.ExecuteNonQuery();
			}
		}

		public static UserList Select(int id)
		{
			// The statement selects by key through the same "par_Id" parameter used by Update and
			// Delete.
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

				UserList objUserList = new UserList();

				// SingleRow tells the provider to read one row only. If several rows match, only
				// the first is mapped.
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// Returns null when no row matches, rather than an empty object.
					if (dbReader.HasRows && dbReader.Read())
						objUserList = MapFromReader(dbReader);
					else return null;
				}
				return objUserList;
			}
		}
		public static List<UserList> SelectAll(bool includeDeleted)
		{
			return SelectAll(includeDeleted, null, null);
		}
		/// <summary>
		/// This method selects all the objects in the UserList table that are not marked as deleted.
		/// </summary>
		/// <param name="includeDeleted">TRUE-> SELECT returns deleted objects with the others too</param>
		/// <param name="cacheWhereClause">If this method is used by the cache loader then it may be a special where clause appended to all the queries used for retrieval</param>
		/// <param name="dbParams">parameter name/value pairs to be added to the command</param>
		public static List<UserList> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			// The cache where clause is appended before the Deleted filter below. If both are
			// given, the Deleted filter is joined to the cache where clause with AND.
			string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			if (cacheWhereClause != null)
				sqlCommand += " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (includeDeleted == false)
				{
					// The Deleted filter is added as a parameter named "deleted", built from
					// DbParamChar, instead of a literal.
					sqlCommand += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";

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

				// The command text is set only after every filter is appended, because sqlCommand
				// is still being extended above.
				command.CommandText = sqlCommand;

				List<UserList> retval = new List<UserList>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					// HasRows is checked again on each pass, but Read alone ends the loop. An
					// empty result gives an empty list, not null.
					while (dbReader.HasRows && dbReader.Read())
						retval.Add(MapFromReader(dbReader));
				}
				return retval;
			}
		}

		/// <summary>
		/// This method selects all the UserList objects
		/// </summary>
		/// <param name="sqlWhere">where clause</param>
		/// <param name="parameters">SqlParameter parameter collection for the statement provided</param>
		public static List<UserList> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// A limit and offset of 0 mean no paging; AddOffsetLimitClauses receives both values.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// This method selects all the UserList objects
		/// </summary>
		/// <param name="sqlWhere">where clause</param>
		/// <param name="dbParams">DbParameter parameter collection for the statement provided</param>
		/// <param name="limit">Limit the number of returned records to this number. Set 0 for unlimited result set.</param>
		/// <param name="offset">Offset by this many rows from the top. This purely means data retireved skipping the first 'offset' number of rows</param>
		public static List<UserList> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller's where text goes through PrepareWhereClause before it is placed after
			// the table name.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			// Paging is added after the where clause, so it applies to the filtered rows.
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

				List<UserList> retval = new List<UserList>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						retval.Add(MapFromReader(dbReader));
				}
				return retval;
			}
		}

		public static List<UserList> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}
		/// <param name="limit">Limit the number of returned records to this number. Set 0 for unlimited result set.</param>
		/// <param name="offset">Offset by this many rows from the top. This purely means data retireved skipping the first 'offset' number of rows</param>
		public static List<UserList> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			string sqlCommand = sql;
			// The whole caller-supplied statement goes through PrepareWhereClause, not just a
			// where fragment. Its column order must match MapFromReader's ordinal positions 0 to
			// 5.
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

				List<UserList> retval = new List<UserList>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						retval.Add(MapFromReader(dbReader));
				}
				return retval;
			}
		}

		/// <summary>
		/// This method selects one UserList bject matching the where clause.
		/// </summary>
		/// <param name="sqlWhere">Where clause e.g. where id=@id</param>
		/// <param name="parameters">SqlParameter parameter collection for the statement provided</param>
		public static UserList SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Asks for at most one row through a limit of 1 and returns null when nothing matches.
			List<UserList> result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (result != null && result.Count > 0)
				return result[0];
			return null;
		}

		/// <summary>
		/// This method counts UserList objects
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

		public static int Delete(UserList objUserList)
		{
			// Deletes the row physically by "par_Id"; this does not set the Deleted flag.
			string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				DbParameter parameter = command.CreateParameter();
				parameter.DbType = DbType.Int32;
				parameter.ParameterName = "par_Id";
				parameter.Value = objUserList.Id;
				command.Parameters.Add(parameter);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// This method deletes UserList objects based on the where clause. Its intended usage is to delete "usually smaller amount of" records.
		/// </summary>
		/// <param name="sqlWhere">where clause</param>
		/// <param name="DbParameter">SqlParameter parameter collection for the statement provided</param>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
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
		/// Reads columns by position: Id, Deleted, Name, Description, Owner, ListType.
		/// SelectProperties must list them in that order. A NULL column leaves the property at its
		/// default.
		/// </summary>
		public static UserList MapFromReader(DbDataReader dbReader)
		{
			UserList result = new UserList();

			if (!dbReader.IsDBNull(0))	result.Id = dbReader.GetInt32(0);
			// Deleted goes through Convert.ToBoolean, so a bit column or a numeric 0/1 column can
			// both be read.
			if (!dbReader.IsDBNull(1))	result.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2))	result.Name = dbReader.GetString(2);
			if (!dbReader.IsDBNull(3))	result.Description = dbReader.GetString(3);
			if (!dbReader.IsDBNull(4))	result.Owner = dbReader.GetInt32(4);
			// The stored integer is cast directly to UserListType. Values that have no named
			// member are still kept.
			if (!dbReader.IsDBNull(5))	result.ListType = (UserListType)dbReader.GetInt32(5);
			

			return result;
		}

		/// <summary>
		/// Adds the parameters shared by Insert and Update. Their names, p1_Deleted to p5_ListType,
		/// must match the names used in the Insert and Update fragments.
		/// </summary>
		public static void AddParameters(FentevoCommand command, UserList objUserList)
		{
			DbParameter parameter;

			parameter = command.CreateParameter();
			parameter.ParameterName = "p1_Deleted";
			// The boolean type comes from DBManager.DbBoolType rather than being fixed to
			// DbType.Boolean.
			parameter.DbType = DBManager.DbBoolType;
			parameter.Value = objUserList.Deleted;

			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p2_Name";
			parameter.DbType = DbType.String;
			// A null string is sent as DBNull.Value so the column is stored as NULL.
			if (objUserList.Name != null)
				parameter.Value = objUserList.Name;
			else
				parameter.Value = DBNull.Value;

			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p3_Description";
			parameter.DbType = DbType.String;
			if (objUserList.Description != null)
				parameter.Value = objUserList.Description;
			else
				parameter.Value = DBNull.Value;

			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p4_Owner";
			parameter.DbType = DbType.Int32;
			parameter.Value = objUserList.Owner;

			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p5_ListType";
			parameter.DbType = DbType.Int32;
			// The enum is assigned as the parameter value, and DbType Int32 sets the type it is
			// sent as.
			parameter.Value = objUserList.ListType;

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
