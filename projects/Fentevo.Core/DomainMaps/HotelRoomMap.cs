/*
 * Saves and loads hotel room records in one database table. Its static methods build SQL text from
 * configured fragments and bind values as command parameters. SetSQLs must run first, because it
 * fills the shared static strings for the column lists, the primary-key filter and the table name,
 * and every other method reads them. Writes bind the eight non-key fields through AddParameters,
 * and every read turns rows into objects through MapFromReader, which reads columns by position.
 * Filtered queries take caller-supplied WHERE text and a DbMapParameter list, and copy each entry
 * into a prepared DbParameter.
 */
using Fentevo.DAL;
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
	public class HotelRoomMap
	{
		/// <summary>
		/// These fragments are shared by all callers and start empty, so until SetSQLs runs, every
		/// statement built here has no table name or column list.
		/// </summary>
		protected static string InsertProperties = String.Empty;
		public static string SelectProperties { get; private set; } = String.Empty;
		protected static string UpdateProperties = String.Empty;
		protected static string PrimaryKeyWhereClause = String.Empty;
		protected static string TableName = String.Empty;

		/// <summary>
		/// Overwrites all five fragments at once. A later call changes the SQL for every method
		/// from then on.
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
		/// Prefixes the alias to each column by rewriting every ", " separator, so a select list of
		/// "Id, Deleted, Name" with alias "r" becomes "r.Id, r.Deleted, r.Name". Separators written
		/// without a following space are left unprefixed.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
			string propertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return propertiesWithAlias;
		}

		public static int Insert(Domain.HotelRoom objHotelRoom)
		{
			// InsertProperties is appended directly after the quoted table name, so it has to
			// carry its own leading space, column list and VALUES part.
			string psql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
			using (FentevoCommand insertCommand = DBManager.dbHelper.CreateCommand())
			{
				insertCommand.CommandText = psql;
				// Id is not among the bound values, so the stored key comes from the database.
				// Whatever ExecuteInsert returns is written back onto the object and also
				// returned.
				AddParameters(insertCommand, objHotelRoom);
				objHotelRoom.Id = DBManager.dbHelper.ExecuteInsert(insertCommand, typeof(Domain.HotelRoom));
			}
			return objHotelRoom.Id;
		}

		public static int Update(Domain.HotelRoom objHotelRoom)
		{
			// UpdateProperties is followed directly by PrimaryKeyWhereClause, so the clause must
			// begin with its own separator.
			string psql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			using (FentevoCommand updateCommand = DBManager.dbHelper.CreateCommand())
			{
				updateCommand.CommandText = psql;
				DbParameter primaryKeyParameter = updateCommand.CreateParameter();
				primaryKeyParameter.DbType = DbType.Int32;
				// The key is bound under the name par_Id, so the primary-key clause given to
				// SetSQLs has to use that name for the binding to match. Select and Delete use the
				// same name.
				primaryKeyParameter.ParameterName = "par_Id";
				primaryKeyParameter.Value = objHotelRoom.Id;
				updateCommand.Parameters.Add(primaryKeyParameter);
				AddParameters(updateCommand, objHotelRoom);
				int rowsAffected = updateCommand.ExecuteNonQuery();
				return rowsAffected;
			}
		}

		/// <summary>
		/// Returns null when no row has the given id, not an empty object.
		/// </summary>
		public static Domain.HotelRoom Select(int id)
		{
			string psql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand selectCommand = DBManager.dbHelper.CreateCommand())
			{
				selectCommand.CommandText = psql;
				DbParameter primaryKeyParameter = selectCommand.CreateParameter();
				primaryKeyParameter.DbType = DbType.Int32;
				primaryKeyParameter.ParameterName = "par_Id";
				primaryKeyParameter.Value = id;
				selectCommand.Parameters.Add(primaryKeyParameter);
				Domain.HotelRoom selectedObj = new Domain.HotelRoom();
				// SingleRow tells the provider that only the first row is needed, which suits a
				// lookup by key.
				using (DbDataReader dbReader = selectCommand.ExecuteReader(CommandBehavior.SingleRow))
				{
					if (dbReader.HasRows && dbReader.Read()) selectedObj = MapFromReader(dbReader);
					else return null;
				}
				return selectedObj;
			}
		}

		public static List<Domain.HotelRoom> SelectAll(bool includeDeleted)
		{
			return SelectAll(includeDeleted, null, null);
		}

		/// <summary>
		/// The optional clause is appended after a single space. When deleted rows are excluded,
		/// the Deleted filter is joined with " where" if the clause is blank and with " and"
		/// otherwise. For example, a null clause gives "... FROM &lt;table&gt; where
		/// Deleted=&lt;param char&gt;deleted".
		/// </summary>
		public static List<Domain.HotelRoom> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string psql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			if (cacheWhereClause != null) psql = psql + " " + cacheWhereClause;
			using (FentevoCommand selectCommand = DBManager.dbHelper.CreateCommand())
			{
				if (includeDeleted == false)
				{
					psql = psql + (String.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					// The parameter name has no prefix character, while the SQL text carries
					// DbParamChar in front of it.
					DbParameter deletedParameter = selectCommand.CreateParameter();
					deletedParameter.ParameterName = "deleted";
					deletedParameter.DbType = DbType.Boolean;
					deletedParameter.Value = false;
					DBManager.dbHelper.PrepareParameter(ref deletedParameter);
					selectCommand.Parameters.Add(deletedParameter);
				}

				// Each caller entry is copied into a new provider parameter. PrepareParameter
				// receives it by ref, so the instance it leaves behind is the one added to the
				// command.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = selectCommand.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						selectCommand.Parameters.Add(dbParam);
					}
				}

				// CommandText is assigned only here because the deleted-filter step above can
				// still extend the SQL.
				selectCommand.CommandText = psql;
				List<Domain.HotelRoom> resultList = new List<Domain.HotelRoom>();
				using (DbDataReader dbReader = selectCommand.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read()) resultList.Add(MapFromReader(dbReader));
				}
				return resultList;
			}
		}

		public static List<Domain.HotelRoom> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Passes 0 for both limit and offset and leaves their meaning to
			// AddOffsetLimitClauses.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		public static List<Domain.HotelRoom> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The WHERE text goes through PrepareWhereClause before it is concatenated after the
			// table name and a space, and before any paging is added.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string psql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			psql = DBManager.dbHelper.AddOffsetLimitClauses(psql, limit, offset);
			using (FentevoCommand selectCommand = DBManager.dbHelper.CreateCommand())
			{
				selectCommand.CommandText = psql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = selectCommand.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						selectCommand.Parameters.Add(dbParam);
					}
				}

				List<Domain.HotelRoom> resultList = new List<Domain.HotelRoom>();
				using (DbDataReader dbReader = selectCommand.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read()) resultList.Add(MapFromReader(dbReader));
				}
				return resultList;
			}
		}

		public static List<Domain.HotelRoom> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// The caller's SQL is used whole, with no select list added here. Its columns must still
		/// come in the order MapFromReader reads them.
		/// </summary>
		public static List<Domain.HotelRoom> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			string psql = sql; //Do not append anything before preparing the where clause and concat it with a string that ends with " ", otherwise a query with where below will crash: "SELECT Table FROM Table Where..."
			psql = DBManager.dbHelper.PrepareWhereClause(psql);
			psql = DBManager.dbHelper.AddOffsetLimitClauses(psql, limit, offset);
			using (FentevoCommand selectCommand = DBManager.dbHelper.CreateCommand())
			{
				selectCommand.CommandText = psql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = selectCommand.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						selectCommand.Parameters.Add(dbParam);
					}
				}

				List<Domain.HotelRoom> resultList = new List<Domain.HotelRoom>();
				using (DbDataReader dbReader = selectCommand.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read()) resultList.Add(MapFromReader(dbReader));
				}
				return resultList;
			}
		}

		/// <summary>
		/// Asks for a slice of one row at offset 0 and returns that row, or null when nothing
		/// matches.
		/// </summary>
		public static Domain.HotelRoom SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			List<Domain.HotelRoom> foundItemsOnList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (foundItemsOnList != null && foundItemsOnList.Count > 0) return foundItemsOnList[0];
			else return null;
		}

		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string psql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand selectCommand = DBManager.dbHelper.CreateCommand())
			{
				selectCommand.CommandText = psql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = selectCommand.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						selectCommand.Parameters.Add(dbParam);
					}
				}

				// Convert.ToInt32 accepts whichever numeric type the provider returns for
				// count(*), such as a 64-bit value.
				int count = Convert.ToInt32(selectCommand.ExecuteScalar());
				return count;
			}
		}

		public static int Delete(Domain.HotelRoom objHotelRoom)
		{
			// Removes one row by key. The result is the provider's affected-row count, so 0 means
			// no row had that Id.
			string psql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand deleteCommand = DBManager.dbHelper.CreateCommand())
			{
				deleteCommand.CommandText = psql;
				DbParameter primaryKeyParameter = deleteCommand.CreateParameter();
				primaryKeyParameter.DbType = DbType.Int32;
				primaryKeyParameter.ParameterName = "par_Id";
				primaryKeyParameter.Value = objHotelRoom.Id;
				deleteCommand.Parameters.Add(primaryKeyParameter);
				int rowsAffected = deleteCommand.ExecuteNonQuery();
				return rowsAffected;
			}
		}

		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// The number of rows removed depends entirely on the prepared WHERE text and its
			// parameters.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string psql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand deleteCommand = DBManager.dbHelper.CreateCommand())
			{
				deleteCommand.CommandText = psql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = deleteCommand.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						deleteCommand.Parameters.Add(dbParam);
					}
				}

				int affectedRows = Convert.ToInt32(deleteCommand.ExecuteNonQuery());
				return affectedRows;
			}
		}

		/// <summary>
		/// Reads by ordinal, so the select list must give columns in this order: Id, Deleted, Name,
		/// PlaceId, Description, CategoryId, NumberOfBeds, Clasification, RoomNumber. A NULL column
		/// leaves the property at the value a new HotelRoom starts with.
		/// </summary>
		public static Domain.HotelRoom MapFromReader(DbDataReader dbReader)
		{
			Domain.HotelRoom obj = new Domain.HotelRoom();
			if (!dbReader.IsDBNull(0)) obj.Id = dbReader.GetInt32(0);
			// Reads Deleted through GetValue and Convert.ToBoolean, so a boolean column and a
			// numeric one both map, with any nonzero number becoming true.
			if (!dbReader.IsDBNull(1)) obj.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2)) obj.Name = dbReader.GetString(2);
			if (!dbReader.IsDBNull(3)) obj.PlaceId = dbReader.GetInt32(3);
			if (!dbReader.IsDBNull(4)) obj.Description = dbReader.GetString(4);
			if (!dbReader.IsDBNull(5)) obj.CategoryId = dbReader.GetInt32(5);
			if (!dbReader.IsDBNull(6)) obj.NumberOfBeds = dbReader.GetInt32(6);
			if (!dbReader.IsDBNull(7)) obj.Clasification = dbReader.GetInt32(7);
			if (!dbReader.IsDBNull(8)) obj.RoomNumber = dbReader.GetString(8);
			return obj;
		}

		/// <summary>
		/// Binds the eight non-key fields as p1_Deleted through p8_RoomNumber. Insert and Update
		/// share these names, so InsertProperties and UpdateProperties must refer to them.
		/// </summary>
		public static void AddParameters(FentevoCommand command, Domain.HotelRoom objHotelRoom)
		{
			DbParameter deletedParameter = command.CreateParameter();
			deletedParameter.ParameterName = "p1_Deleted";
			// Uses the manager's boolean type here rather than DbType.Boolean, which the deleted
			// filter in SelectAll uses.
			deletedParameter.DbType = DBManager.DbBoolType;
			deletedParameter.Value = objHotelRoom.Deleted;
			DBManager.dbHelper.PrepareParameter(ref deletedParameter);
			command.Parameters.Add(deletedParameter);
			DbParameter nameParameter = command.CreateParameter();
			nameParameter.ParameterName = "p2_Name";
			nameParameter.DbType = DbType.String;
			// A null string is sent as DBNull.Value, so the column is stored as NULL rather than
			// left without a value. Name, Description and RoomNumber all follow this rule.
			if (objHotelRoom.Name != null) nameParameter.Value = objHotelRoom.Name;
			else nameParameter.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref nameParameter);
			command.Parameters.Add(nameParameter);
			DbParameter placeIdParameter = command.CreateParameter();
			placeIdParameter.ParameterName = "p3_PlaceId";
			placeIdParameter.DbType = DbType.Int32;
			// Integer fields are bound directly with no null check, because the values are passed
			// as they stand.
			placeIdParameter.Value = objHotelRoom.PlaceId;
			DBManager.dbHelper.PrepareParameter(ref placeIdParameter);
			command.Parameters.Add(placeIdParameter);
			DbParameter descriptionParameter = command.CreateParameter();
			descriptionParameter.ParameterName = "p4_Description";
			descriptionParameter.DbType = DbType.String;
			if (objHotelRoom.Description != null) descriptionParameter.Value = objHotelRoom.Description;
			else descriptionParameter.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref descriptionParameter);
			command.Parameters.Add(descriptionParameter);
			DbParameter categoryIdParameter = command.CreateParameter();
			categoryIdParameter.ParameterName = "p5_CategoryId";
			categoryIdParameter.DbType = DbType.Int32;
			categoryIdParameter.Value = objHotelRoom.CategoryId;
			DBManager.dbHelper.PrepareParameter(ref categoryIdParameter);
			command.Parameters.Add(categoryIdParameter);
			DbParameter numberOfBedsParameter = command.CreateParameter();
			numberOfBedsParameter.ParameterName = "p6_NumberOfBeds";
			numberOfBedsParameter.DbType = DbType.Int32;
			numberOfBedsParameter.Value = objHotelRoom.NumberOfBeds;
			DBManager.dbHelper.PrepareParameter(ref numberOfBedsParameter);
			command.Parameters.Add(numberOfBedsParameter);
			DbParameter clasificationParameter = command.CreateParameter();
			clasificationParameter.ParameterName = "p7_Clasification";
			clasificationParameter.DbType = DbType.Int32;
			clasificationParameter.Value = objHotelRoom.Clasification;
			DBManager.dbHelper.PrepareParameter(ref clasificationParameter);
			command.Parameters.Add(clasificationParameter);
			DbParameter roomNumberParameter = command.CreateParameter();
			roomNumberParameter.ParameterName = "p8_RoomNumber";
			roomNumberParameter.DbType = DbType.String;
			if (objHotelRoom.RoomNumber != null) roomNumberParameter.Value = objHotelRoom.RoomNumber;
			else roomNumberParameter.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref roomNumberParameter);
			command.Parameters.Add(roomNumberParameter);
		}
	}
}
