using Fentevo.Domain.Crm;
using Fentevo.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// Static mapper between TagDefinition objects and one table. All SQL comes from the fragments
	/// set through SetSQLs, so that must be called before any other member is used.
	/// </summary>
	public class TagDefinitionMap
	{
		/// <summary>
		/// Insert ... values (...)
		/// </summary>
		protected static string InsertProperties = string.Empty;

		/// <summary>
		/// SELECT ...
		/// </summary>
		public static string SelectProperties { get; private set; } = string.Empty;

		/// <summary>
		/// SET  ...
		/// </summary>
		protected static string UpdateProperties = string.Empty;

		/// <summary>
		/// Primarni klic. Zobecneni. Muze jit o klic slozeny i T1.par_id=T2.par_id
		/// </summary>
		protected static string PrimaryKeyWhereClause = string.Empty;

		protected static string TableName = string.Empty;
		/// <summary>
		/// Replaces the fragments for every caller at once, because they are static and shared.
		/// MapFromReader reads by column index, so the select fragment must list columns in the
		/// order Id, Deleted, Name, ColorHex.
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
		/// Puts the alias before every column name. For "Id, Deleted, Name" and alias "t", this
		/// gives "t.Id, t.Deleted, t.Name". Only columns separated by exactly ", " get the prefix,
		/// so a list joined by "," without a space prefixes only the first column.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
			string selProp = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return selProp;
		}

		/// <summary>
		/// Method <c>Insert</c> Create Insert Query by objTagDefinition. 
		/// </summary>
		/// <param name="objTagDefinition">Object with values.</param>
		public static int Insert(TagDefinition objTagDefinition)
		{
			// The table name is wrapped in the identifier quote character. InsertProperties holds
			// the column list and the values list, and their parameter names must match those
			// added by AddParameters.
			string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				AddParameters(command, objTagDefinition);
				// The helper runs the insert and returns the new key. That key is written back
				// into the object so the caller's instance matches the stored row.
				objTagDefinition.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TagDefinition));
			}
			return objTagDefinition.Id;
		}
		/// <summary>
		/// Method <c>Update</c> Create Update Query by objTagDefinition. 
		/// </summary>
		/// <param name="objTagDefinition">Object with values.</param>
		/// <returns>Number of rows affected</returns>
		public static int Update(TagDefinition objTagDefinition)
		{
			// UpdateProperties is followed directly by PrimaryKeyWhereClause with no separator, so
			// the where fragment must carry its own leading space and "where" keyword.
			string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " " +
							 "SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// Parameters for where clause
				DbParameter param = command.CreateParameter();
				// The key parameter is named par_Id, so the primary key fragment must refer to
				// that name.
				param.DbType = DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = objTagDefinition.Id;
				command.Parameters.Add(param);

				// The value parameters come from the same method as in Insert, so the update
				// fragment must use the names p1_Deleted, p2_Name and p3_ColorHex.
				AddParameters(command, objTagDefinition);

				return command.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Method <c>Select(int id)</c> Create Select Query which will return TagDefinition filled by values of selected row. 
		/// </summary>
		/// <param name="id">Primary key of selected row.</param>
		public static TagDefinition Select(int id)
		{
			// The key fragment is appended with no space, as in Update.
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC +
				PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// Parameters for where clause
				DbParameter param = command.CreateParameter();
				param.DbType = DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = id;
				command.Parameters.Add(param);

				TagDefinition objTagDefinition = new TagDefinition();
				// SingleRow lets the provider stop after the first row, because the key should
				// match at most one.
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// Returns null when no row has the given key, and the object is mapped
					// otherwise. Callers must check for null.
					if (dbReader.HasRows && dbReader.Read())
						objTagDefinition = MapFromReader(dbReader);
					else
						return null;
				}
				return objTagDefinition;
			}
		}
		/// <summary>
		/// Method <c>SelectAll(bool includeDeleted)</c> Create Select Query which will return List of TagDefinition filled by values of selected rows. 
		/// </summary>
		/// <param name="includeDeleted">Query includes deleted items.</param>
		public static List<TagDefinition> SelectAll(bool includeDeleted)
		{
			// Without a filter or parameters, this returns every row not marked deleted unless
			// includeDeleted is true.
			return SelectAll(includeDeleted, null, null);
		}
		/// <summary>
		/// Method <c>SelectAll(bool includeDeleted, string cacheWhereClause=null, List<DbMapParameter> dbParams=null)</c> Create Select Query which will return List of TagDefinition filled by values of selected rows. 
		/// </summary>
		/// <param name="includeDeleted">Query includes deleted items.</param>
		/// <param name="cacheWhereClause">If not null, cacheWhereClause is added to query.</param>
		/// <param name="dbParams">If not null, Parameters from this list are added to query.</param>
		public static List<TagDefinition> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			// The fragment is appended as given after a single space, so it must already hold any
			// keyword it needs.
			if (cacheWhereClause != null)
				sql += " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				// Parameters for where clause
				if (includeDeleted == false)
				{
					// The deleted filter is bound as a Boolean parameter set to false, so only
					// rows not marked deleted are returned.
					sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					DbParameter param = command.CreateParameter();
					param.ParameterName = "deleted";
					param.DbType = DbType.Boolean;
					param.Value = false;
					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}
				// Parameters DbParams for where clause, optional
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbParam.Name;
						param.DbType = dbParam.ParamType;
						param.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}
				// The command text is set only after the text has been fully built, because the
				// deleted filter may still be appended inside the using block.
				command.CommandText = sql;
				List<TagDefinition> lTagDefinition = new List<TagDefinition>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					// An empty result yields an empty list, never null.
					while (dbReader.HasRows && dbReader.Read())
						lTagDefinition.Add(MapFromReader(dbReader));
				}
				return lTagDefinition;
			}
		}
		/// <summary>
		/// Method <c>SelectAllWhere(string where, List<DbMapParameter> dbParams)</c> Create Select Query which will return List of TagDefinition filled by values of selected rows. 
		/// </summary>
		/// <param name="where">Where clause without 'where'. Can contains offset and limit clauses (use <c>DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);</c> or sliced version).</param>
		/// <param name="dbParams">Parameters for query. Can use with DBManager.dbHelper.PrepareWhereClause(sqlWhere);.</param>
		public static List<TagDefinition> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
		{
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}
		/// <summary>
		/// Method <c>SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)</c> Create Select Query which will return List of TagDefinition filled by values of selected rows. 
		/// </summary>
		/// <param name="where">Where clause without 'where'. Can contains offset and limit clauses (use <c>DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);</c> or sliced version).</param>
		/// <param name="dbParams">Parameters for query. Can use with DBManager.dbHelper.PrepareWhereClause(sqlWhere);.</param>
		/// <param name="limit">Sql  LIMIT or TOP === number of lines to return.</param>
		/// <param name="offset">Sql OFFSET === how many lines to skip.</param>
		public static List<TagDefinition> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The helper prepares the where text before it is embedded, so callers pass the clause
			// as described above and the helper decides its final form.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			// Paging is added by the helper according to the database in use. SelectAllWhere
			// passes 0 and 0 here.
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// Parameters
				if (dbParams != null && dbParams.Count > 0)
				{
					// Each supplied parameter is bound by name, so names in dbParams must match
					// the placeholders in the where text. A null or empty list binds nothing.
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbParam.Name;
						param.DbType = dbParam.ParamType;
						param.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				List<TagDefinition> lTagDefinition = new List<TagDefinition>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						lTagDefinition.Add(MapFromReader(dbReader));
				}
				return lTagDefinition;
			}
		}
		public static List<TagDefinition> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}
		/// <summary>
		/// Method <c>SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)</c> Create Select Query which will return List of TagDefinition filled by values of selected rows. 
		/// </summary>
		/// <param name="sql">Sql query with SELECT ... .</param>
		/// <param name="dbParams">Parameters for query. Can use with DBManager.dbHelper.PrepareWhereClause(sql);.</param>
		/// <param name="limit">Sql  LIMIT or TOP === number of lines to return.</param>
		/// <param name="offset">Sql OFFSET === how many lines to skip.</param>
		public static List<TagDefinition> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller supplies the whole statement, so its column order must still match what
			// MapFromReader expects by index.
			string sqlS = sql;
			sqlS = DBManager.dbHelper.PrepareWhereClause(sqlS);
			sqlS = DBManager.dbHelper.AddOffsetLimitClauses(sqlS, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlS;
				// Parameters
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbParam.Name;
						param.DbType = dbParam.ParamType;
						param.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				List<TagDefinition> lTagDefinition = new List<TagDefinition>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						lTagDefinition.Add(MapFromReader(dbReader));
				}
				return lTagDefinition;
			}
		}
		/// <summary>
		/// Method <c>SelectOneWhere(string where, List<DbMapParameter> dbParams)</c> Create Select Query which will return the first TagDefinition filled by values of selected rows. 
		/// </summary>
		/// <param name="where">Where clause without 'where'.</param>
		/// <param name="dbParams">Parameters for query.</param>
		public static TagDefinition? SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Asks for a page of one row from offset 0, so the result is the first row in the
			// order the where text gives. Null means nothing matched.
			List<TagDefinition>? lTagDefinition = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (lTagDefinition != null && lTagDefinition.Count > 0)
				return (lTagDefinition[0]);
			return null;
		}
		/// <summary>
		/// Method <c>Count(string sqlWhere, List<DbMapParameter>? dbParams)</c> Create Select Query wich will return Count of relevant rows. 
		/// </summary>
		/// <param name="where">Where clause without 'where'.</param>
		/// <param name="dbParams">Parameters for query.</param>
		public static int Count(string sqlWhere, List<DbMapParameter>? dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			// This counts rows directly and does not apply the deleted filter used by SelectAll.
			string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				// Parameters for where clause
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbParam.Name;
						param.DbType = dbParam.ParamType;
						param.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}
				// Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
				// for example a 64-bit value.
				int cnt = Convert.ToInt32(command.ExecuteScalar());
				return cnt;
			}
		}
		/// <summary>
		/// Method <c>Delete(TagDefinition objTagDefinition)</c> Create Delete Query 
		/// </summary>
		/// <param name="objTagDefinition">Object for delete. Only Id property is relevant.</param>
		/// <returns>Number of rows affected</returns>
		public static int Delete(TagDefinition objTagDefinition)
		{
			// Deletes by primary key only. Any other values on the object have no effect.
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC +
							 PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				// Parameters for where clause
				DbParameter param = command.CreateParameter();
				param.DbType = DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = objTagDefinition.Id;
				command.Parameters.Add(param);

				return command.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Method <c>DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)</c> Create Delete Query 
		/// </summary>
		/// <param name="sqlWhere">Where clause without 'where'.</param>
		/// <param name="dbParams">Parameters for query.</param>
		/// <returns>Number of rows affected</returns>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// An empty where text after preparation would leave a DELETE with no condition,
			// affecting every row of the table.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				// Parameters for where clause
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbParam.Name;
						param.DbType = dbParam.ParamType;
						param.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}
				int rows = Convert.ToInt32(command.ExecuteNonQuery());
				return rows;
			}
		}

		/// <summary>
		/// Method <c>MapFromReader</c> Fill TagDefinition object by values from DbDataReader on current position. 
		/// </summary>
		/// <param name="dbReader">DbDataReader.</param>
		public static TagDefinition MapFromReader(DbDataReader dbReader)
		{
			// A NULL column leaves the matching property at its default. Columns are read by
			// position: 0 Id, 1 Deleted, 2 Name, 3 ColorHex.
			TagDefinition objTagDefinition = new TagDefinition();

			if (!dbReader.IsDBNull(0))
				objTagDefinition.Id = dbReader.GetInt32(0);

			if (!dbReader.IsDBNull(1))
				objTagDefinition.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

			if (!dbReader.IsDBNull(2))
				objTagDefinition.Name = dbReader.GetString(2);

			if (!dbReader.IsDBNull(3))
				objTagDefinition.ColorHex = dbReader.GetString(3);

			return objTagDefinition;
		}

		/// <summary>
		/// Method <c>AddParameters</c> Add parameters to command object.
		/// </summary>
		/// <param name="command">FentevoCommand to add parameters</param>
		/// <param name="objTagDefinition">Object for source parameters values.</param>
		public static void AddParameters(FentevoCommand command, TagDefinition objTagDefinition)
		{
			DbParameter param = command.CreateParameter();
			param.ParameterName = "p1_Deleted";
			// The boolean type comes from DBManager, so it follows the database in use rather than
			// a fixed DbType.
			param.DbType = DBManager.DbBoolType;
			param.Value = objTagDefinition.Deleted;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p2_Name";
			param.DbType = DbType.String;
			// A null Name is bound as DBNull so that the column is stored as SQL NULL.
			if (objTagDefinition.Name != null)
				param.Value = objTagDefinition.Name;
			else
				param.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p3_ColorHex";
			param.DbType = DbType.String;
			if (objTagDefinition.ColorHex != null)
				param.Value = objTagDefinition.ColorHex;
			else
				param.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);
		}
	}
}
