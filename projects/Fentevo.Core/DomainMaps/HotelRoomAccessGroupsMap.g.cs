using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using log4net;

using Fentevo.DAL;
using Fentevo.Domain;
namespace Fentevo.DomainMaps
{
	/// <summary>
	/// Class that contains the static method for the class object.
	/// </summary>
	public class HotelRoomAccessGroupsMap
	{
		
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
			string result = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return result;
		}
		
		protected static string InsertProperties = string.Empty;
		public static string SelectProperties {get; private set;} = string.Empty;
		protected static string UpdateProperties = string.Empty;
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;

		/// <summary>
		/// Inserts a new object in the database.
		/// </summary>
		/// <param name="objHotelRoomAccessGroups">The object to be inserted.</param>
		/// <returns>The id assigned to the inserted object.</returns>
		public static int Insert(HotelRoomAccessGroups objHotelRoomAccessGroups)
		{
			string strSql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = strSql;

				AddParameters(command, objHotelRoomAccessGroups);

				objHotelRoomAccessGroups.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(HotelRoomAccessGroups));
			}

			return objHotelRoomAccessGroups.Id;
		}

		/// <summary>
		/// Updates an existing record in the database with new values.
		/// </summary>
		/// <param name="objHotelRoomAccessGroups">The object to be updated.</param>
		/// <returns>Number of rows affected.</returns>
		public static int Update(HotelRoomAccessGroups objHotelRoomAccessGroups)
		{
			string strSql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC
				+ " SET " + UpdateProperties + PrimaryKeyWhereClause;
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = strSql;
			
				DbParameter paramId = command.CreateParameter();
				paramId.DbType = DbType.Int32;
				paramId.ParameterName = "par_Id";
				paramId.Value = objHotelRoomAccessGroups.Id;
				command.Parameters.Add(paramId);

				AddParameters(command, objHotelRoomAccessGroups);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Retrieves a single object based on its 'uniqueId'.
		/// </summary>
		/// <param name="id">Unique id of the object to retrieve.</param>
		/// <returns>The retrieved object if it was found in the DB. 'null' if the object was not present in the DB.</returns>
		public static HotelRoomAccessGroups Select(int id)
		{
			string strSql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC  + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = strSql;
				
				DbParameter paramId = command.CreateParameter();
				paramId.DbType = DbType.Int32;
				paramId.ParameterName = "par_Id";
				paramId.Value = id;
				command.Parameters.Add(paramId);

				HotelRoomAccessGroups retRoomAccessGroups = new HotelRoomAccessGroups();
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					if (dbReader.HasRows && dbReader.Read())
					{
						retRoomAccessGroups = MapFromReader(dbReader);
					}
					else
					{
						return null;
					}
				}

				return retRoomAccessGroups;
			}
		}
		
		/// <summary>
		/// Retrieves all objects.
		/// </summary>
		/// <param name="includeDeleted">if set to <c>true</c> [include deleted].</param>
		/// <returns>A list of all objects in the database.</returns>
		public static List<HotelRoomAccessGroups> SelectAll(bool includeDeleted)
		{
			return SelectAll(includeDeleted, null, null);
		}

		/// <summary>
		/// Selects all.
		/// </summary>
		/// <param name="includeDeleted">if set to <c>true</c> [include deleted].</param>
		/// <param name="cacheWhereClause">The cache where clause.</param>
		/// <param name="dbParams">The database parameters.</param>
		/// <returns>A list of all objects in the database.</returns>
		public static List<HotelRoomAccessGroups> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string strSql = "SELECT " + SelectProperties
				+ " FROM " + DBManager.IQC + TableName + DBManager.IQC;

			if (cacheWhereClause != null)
				strSql += " " + cacheWhereClause;
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (!includeDeleted)
				{
					strSql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					DbParameter deletedParameter = command.CreateParameter();
					deletedParameter.ParameterName = "deleted";
					deletedParameter.DbType = DbType.Boolean;
					deletedParameter.Value = false;
					DBManager.dbHelper.PrepareParameter(ref deletedParameter);
					command.Parameters.Add(deletedParameter);
				}

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach(var param in dbParams)
					{
						DbParameter sqlParameter = command.CreateParameter();
						sqlParameter.ParameterName = param.Name;
						sqlParameter.DbType = param.ParamType;
						sqlParameter.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref sqlParameter);
						command.Parameters.Add(sqlParameter);
					}
				}

				command.CommandText = strSql;
			
				List<HotelRoomAccessGroups> list = new List<HotelRoomAccessGroups>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						list.Add(MapFromReader(dbReader));
					}
				}

				return list;
			}
		}

		/// <summary>
		/// Retrieves a list of objects based on sql query + parameters provided.
		/// </summary>
		/// <param name="sqlWhere">The SQL where.</param>
		/// <param name="dbParams">The database parameters.</param>
		public static List<HotelRoomAccessGroups> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}
		
		/// <summary>
		/// This method should be used only when pagination is needed to display data on a page.
		/// Selects all entries matching the where clause.
		/// </summary>
		/// <returns>The list of all objects in the database that are match the where clause</returns>
		public static List<HotelRoomAccessGroups> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string strSql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC  + TableName + DBManager.IQC
				+ " " + sqlWhere;

			strSql = DBManager.dbHelper.AddOffsetLimitClauses(strSql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = strSql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach(var param in dbParams)
					{
						DbParameter sqlParameter = command.CreateParameter();
						sqlParameter.ParameterName = param.Name;
						sqlParameter.DbType = param.ParamType;
						sqlParameter.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref sqlParameter);
						command.Parameters.Add(sqlParameter);
					}
				}

				List<HotelRoomAccessGroups> list = new List<HotelRoomAccessGroups>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						list.Add(MapFromReader(dbReader));
					}
				}

				return list;
			}
		}

		/// <summary>
		/// Selects a list of objects using a custom SQL query + parameters.
		/// </summary>
		/// <param name="sql">The SQL.</param>
		/// <param name="dbParams">The database parameters.</param>
		public static List<HotelRoomAccessGroups> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}
		
		/// <summary>
		/// Selects a list of objects using a custom SQL query + parameters.
		/// This method allows slicing results (limit and offset)
		/// </summary>
		/// <param name="sql">The SQL.</param>
		/// <param name="dbParams">The database parameters.</param>
		/// <param name="limit">Maximum number of 'rows' to retrieve</param>
		/// <param name="offset">Number of rows to be skipped before starting to read results from DB</param>
		public static List<HotelRoomAccessGroups> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			string strSql = sql;
			strSql = DBManager.dbHelper.PrepareWhereClause(strSql);

			strSql = DBManager.dbHelper.AddOffsetLimitClauses(strSql, limit, offset);
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = strSql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach(var param in dbParams)
					{
						DbParameter sqlParameter = command.CreateParameter();
						sqlParameter.ParameterName = param.Name;
						sqlParameter.DbType = param.ParamType;
						sqlParameter.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref sqlParameter);
						command.Parameters.Add(sqlParameter);
					}
				}

				List<HotelRoomAccessGroups> list = new List<HotelRoomAccessGroups>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						list.Add(MapFromReader(dbReader));
					}
				}

				return list;
			}
		}

		/// <summary>
		/// Selects one object from the database
		/// Same as Select, but instead of searching by id, searches based on the value
		/// of SqlWhere clause
		/// </summary>
		/// <param name="sqlWhere">The SQL where clause</param>
		/// <param name="dbParams">The Values of the Parameters</param>
		/// <returns>A single object from the database</returns>
		public static HotelRoomAccessGroups SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (list != null && list.Count > 0)
				return list[0];
			else
				return null;
		}

		/// <summary>
		/// Returns the count of all objects that match the where clause.
		/// </summary>
		/// <param name="sqlWhere">The SQL where clause</param>
		/// <param name="dbParams">The Values of the Parameters</param>
		/// <returns>Number of records that match the where clause</returns>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string strSql = "SELECT count(*) FROM "
				+ DBManager.IQC + TableName + DBManager.IQC
				+ " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = strSql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach(var param in dbParams)
					{
						DbParameter sqlParameter = command.CreateParameter();
						sqlParameter.ParameterName = param.Name;
						sqlParameter.DbType = param.ParamType;
						sqlParameter.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref sqlParameter);
						command.Parameters.Add(sqlParameter);
					}
				}

				int retVal = Convert.ToInt32(command.ExecuteScalar());
				return retVal;
			}
		}
		
		/// <summary>
		/// Deletes an object from the databse.
		/// </summary>
		/// <param name="objHotelRoomAccessGroups">The object to be deleted.</param>
		/// <returns>Number of rows affected.</returns>
		public static int Delete(HotelRoomAccessGroups objHotelRoomAccessGroups)
		{
			string strSql = "DELETE FROM "
				+ DBManager.IQC + TableName + DBManager.IQC
				+ PrimaryKeyWhereClause;
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = strSql;

				DbParameter paramId = command.CreateParameter();
				paramId.DbType = DbType.Int32;
				paramId.ParameterName = "par_Id";
				paramId.Value = objHotelRoomAccessGroups.Id;
				command.Parameters.Add(paramId);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Deletes all matching the sqlWhere clause.
		/// </summary>
		/// <param name="sqlWhere">The SQL where.</param>
		/// <param name="dbParams">The database parameters.</param>
		/// <returns>int Affected rows</returns>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string strSql = "DELETE FROM "
					+ DBManager.IQC + TableName + DBManager.IQC
					+ " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = strSql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach(var param in dbParams)
					{
						DbParameter sqlParameter = command.CreateParameter();
						sqlParameter.ParameterName = param.Name;
						sqlParameter.DbType = param.ParamType;
						sqlParameter.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref sqlParameter);
						command.Parameters.Add(sqlParameter);
					}
				}

				int retVal = Convert.ToInt32(command.ExecuteNonQuery());
				return retVal;
			}
		}


		/// <summary>
		/// Maps the table fields to the object properties (corresponding setters are called.)
		/// </summary>
		/// <param name="dbReader">Data row with values to map to object properties.</param>
		/// <returns>The HotelRoomAccessGroups with properties initialized.</returns>
		public static HotelRoomAccessGroups MapFromReader(DbDataReader dbReader)
		{
			HotelRoomAccessGroups obj = new HotelRoomAccessGroups();

			            if (!dbReader.IsDBNull(0))
                obj.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                obj.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            
            if (!dbReader.IsDBNull(2))
                obj.HotelRoomId = dbReader.GetInt32(2);
            
            if (!dbReader.IsDBNull(3))
                obj.AccessGroupId = dbReader.GetInt32(3);
            return obj;
		}

		/// <summary>
		/// Adds the parameters.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="objHotelRoomAccessGroups">The object to be inserted or updated.</param>
		public static void AddParameters(FentevoCommand command, HotelRoomAccessGroups objHotelRoomAccessGroups)
		{
			            DbParameter paramDeleted = command.CreateParameter();
            paramDeleted.ParameterName = "p1_Deleted";
            paramDeleted.DbType = DBManager.DbBoolType;
            paramDeleted.Value = objHotelRoomAccessGroups.Deleted;
            DBManager.dbHelper.PrepareParameter(ref paramDeleted);
            command.Parameters.Add(paramDeleted);
            
            DbParameter paramHotelRoomId = command.CreateParameter();
            paramHotelRoomId.ParameterName = "p2_HotelRoomId";
            paramHotelRoomId.DbType = DbType.Int32;
            paramHotelRoomId.Value = objHotelRoomAccessGroups.HotelRoomId;
            DBManager.dbHelper.PrepareParameter(ref paramHotelRoomId);
            command.Parameters.Add(paramHotelRoomId);
            
            DbParameter paramAccessGroupId = command.CreateParameter();
            paramAccessGroupId.ParameterName = "p3_AccessGroupId";
            paramAccessGroupId.DbType = DbType.Int32;
            paramAccessGroupId.Value = objHotelRoomAccessGroups.AccessGroupId;
            DBManager.dbHelper.PrepareParameter(ref paramAccessGroupId);
            command.Parameters.Add(paramAccessGroupId);
            
		}
	}
}
