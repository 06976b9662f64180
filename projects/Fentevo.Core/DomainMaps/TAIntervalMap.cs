using Fentevo.Domain;
using Fentevo.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// Static mapper between TAInterval objects and one table. It works the same way as the tag
	/// mapper, and the fragments from SetSQLs must be set before use.
	/// </summary>
	public class TAIntervalMap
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
		/// The fragments are shared by all callers. The select fragment must list columns in the
		/// order Id, Owner, EventStart, EventEnd, PlaceStart, PlaceEnd, TimeStart, TimeEnd, because
		/// MapFromReader reads by index.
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
		/// Prefixes each column with the alias. For "Id, Owner" and alias "i", this gives "i.Id,
		/// i.Owner". Only the separator ", " is recognised.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
			string selProp = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return selProp;
		}

		/// <summary>
		/// Method <c>Insert</c> Create Insert Query by objTAInterval. 
		/// </summary>
		/// <param name="objTAInterval">Object with values.</param>
		public static int Insert(TAInterval objTAInterval)
		{
			// InsertProperties must use the parameter names p1_Owner through p7_TimeEnd from
			// AddParameters.
			string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				AddParameters(command, objTAInterval);
				// The key returned by the helper replaces the object's Id and is also returned.
				objTAInterval.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TAInterval));
			}
			return objTAInterval.Id;
		}
		/// <summary>
		/// Method <c>Update</c> Create Update Query by objTAInterval. 
		/// </summary>
		/// <param name="objTAInterval">Object with values.</param>
		/// <returns>Number of rows affected</returns>
		public static int Update(TAInterval objTAInterval)
		{
			// The where fragment is appended directly after the set list and must bring its own
			// spacing and keyword.
			string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " " +
							 "SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// Parameters for where clause
				DbParameter param = command.CreateParameter();
				param.DbType = DbType.Int32;
				// The name par_Id must match the placeholder in the primary key fragment.
				param.ParameterName = "par_Id";
				param.Value = objTAInterval.Id;
				command.Parameters.Add(param);

				// The set fragment binds the same seven named values used by Insert.
				AddParameters(command, objTAInterval);

				return command.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Method <c>Select(int id)</c> Create Select Query which will return TAInterval filled by values of selected row. 
		/// </summary>
		/// <param name="id">Primary key of selected row.</param>
		public static TAInterval Select(int id)
		{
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

				TAInterval objTAInterval = new TAInterval();
				// At most one row is expected for a key, so the reader is limited to a single row.
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// Null is returned when no row has the id.
					if (dbReader.HasRows && dbReader.Read())
						objTAInterval = MapFromReader(dbReader);
					else
						return null;
				}
				return objTAInterval;
			}
		}
		/// <summary>
		/// Method <c>SelectAll</c> Create Select Query which will return List of TAInterval filled by values of selected rows. 
		/// </summary>
		public static List<TAInterval> SelectAll()
		{
			// Unlike the tag mapper, this has no deleted filter, so every row is returned.
			return SelectAll(null, null);
		}
		/// <summary>
		/// Method <c>SelectAll(string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)</c> Create Select Query which will return List of TAInterval filled by values of selected rows. 
		/// </summary>
		/// <param name="cacheWhereClause">If not null, cacheWhereClause is added to query.</param>
		/// <param name="dbParams">If not null, Parameters from this list are added to query.</param>
		public static List<TAInterval> SelectAll(string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			// The caller's fragment is appended as is after a space and must contain its own
			// keyword.
			if (cacheWhereClause != null)
				sql += " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				// Parameters DbParams for where clause, optional
				if (dbParams != null && dbParams.Count > 0)
				{
					// Parameters are bound by name and must match placeholders in the fragment. A
					// null or empty list binds nothing.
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
				command.CommandText = sql;
				List<TAInterval> lTAInterval = new List<TAInterval>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					// An empty result gives an empty list.
					while (dbReader.HasRows && dbReader.Read())
						lTAInterval.Add(MapFromReader(dbReader));
				}
				return lTAInterval;
			}
		}
		/// <summary>
		/// Method <c>SelectAllWhere(string where, List<DbMapParameter> dbParams)</c> Create Select Query which will return List of TAInterval filled by values of selected rows. 
		/// </summary>
		/// <param name="where">Where clause without 'where'. Can contains offset and limit clauses (use <c>DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);</c> or sliced version).</param>
		/// <param name="dbParams">Parameters for query. Can use with DBManager.dbHelper.PrepareWhereClause(sqlWhere);.</param>
		public static List<TAInterval> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}
		/// <summary>
		/// Method <c>SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)</c> Create Select Query which will return List of TAInterval filled by values of selected rows. 
		/// </summary>
		/// <param name="where">Where clause without 'where'. Can contains offset and limit clauses (use <c>DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);</c> or sliced version).</param>
		/// <param name="dbParams">Parameters for query. Can use with DBManager.dbHelper.PrepareWhereClause(sqlWhere);.</param>
		/// <param name="limit">Sql  LIMIT or TOP === number of lines to return.</param>
		/// <param name="offset">Sql OFFSET === how many lines to skip.</param>
		public static List<TAInterval> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The where text is passed through the helper before being embedded after the table
			// name.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			// Paging comes from the helper. The unsliced form passes limit 0 and offset 0.
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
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

				List<TAInterval> lTAInterval = new List<TAInterval>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						lTAInterval.Add(MapFromReader(dbReader));
				}
				return lTAInterval;
			}
		}
		public static List<TAInterval> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}
		/// <summary>
		/// Method <c>SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)</c> Create Select Query which will return List of TAInterval filled by values of selected rows. 
		/// </summary>
		/// <param name="sql">Sql query with SELECT ... .</param>
		/// <param name="dbParams">Parameters for query. Can use with DBManager.dbHelper.PrepareWhereClause(sql);.</param>
		/// <param name="limit">Sql  LIMIT or TOP === number of lines to return.</param>
		/// <param name="offset">Sql OFFSET === how many lines to skip.</param>
		public static List<TAInterval> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The full statement is the caller's, and its columns must follow the index order read
			// by MapFromReader.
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

				List<TAInterval> lTAInterval = new List<TAInterval>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						lTAInterval.Add(MapFromReader(dbReader));
				}
				return lTAInterval;
			}
		}
		/// <summary>
		/// Method <c>SelectOneWhere(string where, List<DbMapParameter> dbParams)</c> Create Select Query which will return the first TAInterval filled by values of selected rows. 
		/// </summary>
		/// <param name="where">Where clause without 'where'.</param>
		/// <param name="dbParams">Parameters for query.</param>
		public static TAInterval? SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Fetches at most one row from offset 0, so the first row by the query's ordering is
			// returned. Null means no match.
			List<TAInterval>? lTAInterval = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (lTAInterval != null && lTAInterval.Count > 0)
				return (lTAInterval[0]);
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

			// Counts every matching row, with no extra filter.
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
				// Convert.ToInt32 handles whichever numeric type the provider returns for
				// count(*).
				int cnt = Convert.ToInt32(command.ExecuteScalar());
				return cnt;
			}
		}
		/// <summary>
		/// Method <c>Delete(TAInterval objTAInterval)</c> Create Delete Query 
		/// </summary>
		/// <param name="objTAInterval">Object for delete. Only Id property is relevant.</param>
		/// <returns>Number of rows affected</returns>
		public static int Delete(TAInterval objTAInterval)
		{
			// Only the Id of the object is used to pick the row.
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC +
							 PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// Parameters for where clause
				DbParameter param = command.CreateParameter();
				param.DbType = DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = objTAInterval.Id;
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
			// If the prepared where text is empty, the DELETE carries no condition and affects all
			// rows.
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
		/// Method <c>MapFromReader</c> Fill TAInterval object by values from DbDataReader on current position. 
		/// </summary>
		/// <param name="dbReader">DbDataReader.</param>
		public static TAInterval MapFromReader(DbDataReader dbReader)
		{
			// A NULL column leaves the property at its default value.
			TAInterval objTAInterval = new TAInterval();

			if (!dbReader.IsDBNull(0))
				objTAInterval.Id = dbReader.GetInt32(0);

			if (!dbReader.IsDBNull(1))
			{
				// Only the Owner's Id is loaded. Every other member of the User stays at its
				// default until loaded elsewhere. When the column is NULL, Owner is not assigned
				// by this method.
				objTAInterval.Owner = new User();
				objTAInterval.Owner.Id = dbReader.GetInt32(1);
			}

			if (!dbReader.IsDBNull(2))
				objTAInterval.EventStart = dbReader.GetInt32(2);

			if (!dbReader.IsDBNull(3))
				objTAInterval.EventEnd = dbReader.GetInt32(3);

			if (!dbReader.IsDBNull(4))
				objTAInterval.PlaceStart = dbReader.GetInt32(4);

			if (!dbReader.IsDBNull(5))
				objTAInterval.PlaceEnd = dbReader.GetInt32(5);

			// GetDateTime needs a date-typed column at index 6, and the same applies at index 7.
			if (!dbReader.IsDBNull(6))
				objTAInterval.TimeStart = dbReader.GetDateTime(6);

			if (!dbReader.IsDBNull(7))
				objTAInterval.TimeEnd = dbReader.GetDateTime(7);

			return objTAInterval;
		}

		/// <summary>
		/// Method <c>AddParameters</c> Add parameters to command object.
		/// </summary>
		/// <param name="command">FentevoCommand to add parameters</param>
		/// <param name="objTAInterval">Object for source parameters values.</param>
		public static void AddParameters(FentevoCommand command, TAInterval objTAInterval)
		{
			DbParameter param = command.CreateParameter();
			param.ParameterName = "p1_Owner";
			param.DbType = DbType.Int32;
			// A missing Owner is stored as SQL NULL. Otherwise only its Id is written.
			if (objTAInterval.Owner != null)
				param.Value = objTAInterval.Owner.Id;
			else
				param.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p2_EventStart";
			param.DbType = DbType.Int32;
			// The event and place values are bound as they are, with no NULL case, so a default of
			// 0 is written as 0.
			param.Value = objTAInterval.EventStart;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p3_EventEnd";
			param.DbType = DbType.Int32;
			param.Value = objTAInterval.EventEnd;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p4_PlaceStart";
			param.DbType = DbType.Int32;
			param.Value = objTAInterval.PlaceStart;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p5_PlaceEnd";
			param.DbType = DbType.Int32;
			param.Value = objTAInterval.PlaceEnd;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p6_TimeStart";
			// The date type comes from DBManager so it follows the database in use. The same type
			// is used for TimeEnd.
			param.DbType = DBManager.DbDateType;
			param.Value = objTAInterval.TimeStart;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p7_TimeEnd";
			param.DbType = DBManager.DbDateType;
			param.Value = objTAInterval.TimeEnd;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);
		}
	}
}
