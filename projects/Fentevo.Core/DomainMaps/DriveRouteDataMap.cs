/*
 * Maps DriveRouteData objects to and from rows of one database table, using static SQL fragments
 * and commands built by DBManager.dbHelper. SetSQLs must run first to supply the table name and
 * the insert, select, update and primary-key clauses; until then they are empty strings and every
 * statement built here lacks its table and column parts. Insert and Update bind the object's
 * fields through AddParameters, and every read turns rows back into objects through MapFromReader,
 * which depends on the column order in SelectProperties. The variants that take a where clause
 * pass it through PrepareWhereClause and bind each DbMapParameter before running the command.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using Fentevo.DAL;
using Fentevo.Domain;

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// All members are static, so the five SQL strings set by SetSQLs form one configuration shared
	/// by every caller in the process.
	/// </summary>
	public class DriveRouteDataMap
	{
	/// <summary>
	/// Method setting the SQL statements over code
	/// </summary>
	/// <param name="insert">Insert Statement</param>
	/// <param name="select">Select Statement</param>
	/// <param name="update">Update Statement</param>
	/// <param name="primaryKeyWhereClause">Primary key Where Clause</param>
	/// <param name="tableName">Table name</param>
	public static void SetSQLs(String insert, String select, String update, String primaryKeyWhereClause, String tableName)
	{
		// Each value replaces the previous one unchecked; insert and primaryKeyWhereClause are
		// appended straight after the quoted table name (or the SET list), so they need their own
		// leading space, and Update, Select and Delete bind only a parameter named par_Id for the
		// key clause.
		InsertProperties = insert;
		SelectProperties = select;
		UpdateProperties = update;
		PrimaryKeyWhereClause = primaryKeyWhereClause;
		TableName = tableName;
	}

	public static string SelectPropertiesWithAlias(string alias)
	{
		// Prefixes the first column here and every later column after a comma plus one space, e.g.
		// alias t with "Id, Name" gives "t.Id, t.Name"; columns separated any other way get no
		// alias.
		string selectProperties = alias + ".";
		selectProperties += SelectProperties.Replace(", ", ", " + alias + ".");

		return selectProperties;
	}
		
		/// <summary>
		/// Method for DriveRouteData insert
		/// </summary>
		/// <returns>Inserted row identity value</returns>
		public static int Insert(DriveRouteData objDriveRouteData)
		{
			// The table name is wrapped in DBManager.IQC on both sides, and InsertProperties
			// follows with no separator, so it must carry its own column and VALUES parts using
			// the p1 to p8 parameter names.
			string sqlInsert = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC +
			                   InsertProperties;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlInsert;
				AddParameters(command, objDriveRouteData);
				// The identity returned by ExecuteInsert is written back into the passed object,
				// so the caller's instance holds the new Id after this call.
				objDriveRouteData.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(DriveRouteData));
			}
			return objDriveRouteData.Id;
		}
		/// <summary>
		/// Method for DriveRouteData update
		/// </summary>
		public static int Update(DriveRouteData objDriveRouteData)
		{
			// UpdateProperties must name the p1 to p8 parameters that AddParameters binds, and
			// PrimaryKeyWhereClause must use par_Id.
			string sqlUpdate = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlUpdate;
				// The key parameter is added before the eight field parameters, so the collection
				// holds par_Id first and then p1 to p8.
				var objId = command.CreateParameter();
				objId.DbType = System.Data.DbType.Int32;
				objId.ParameterName = "par_Id";
				objId.Value = objDriveRouteData.Id;
				command.Parameters.Add(objId);
				AddParameters(command, objDriveRouteData);
				// Returns the affected row count, which is 0 when no row has the object's Id.
				return command.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Method provide select of all object values
		/// </summary>
		public static DriveRouteData Select(Int32 id)
		{
			string select = "SELECT " + SelectProperties +
			                " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = select;
				DbParameter paramId = command.CreateParameter();
				paramId.DbType = System.Data.DbType.Int32;
				paramId.ParameterName = "par_Id";
				paramId.Value = id;
				command.Parameters.Add(paramId);
				// This empty instance is replaced by the mapped row, or discarded when no row
				// matches.
				DriveRouteData objDriveRouteData = new DriveRouteData();
				// SingleRow lets the provider fetch just one row, since a primary key lookup
				// should match at most one.
				using (DbDataReader dataReaderDriveRouteData = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
				{
					// When nothing matches, null is returned rather than an empty object, so
					// callers must check for null.
					if (dataReaderDriveRouteData.HasRows && dataReaderDriveRouteData.Read())
						objDriveRouteData = MapFromReader(dataReaderDriveRouteData);
                    else
                        return null;
                }
				return objDriveRouteData;
			}
		}
		/// <summary>
		/// Method provide select of all rows
		/// </summary>
		public static List<DriveRouteData> SelectAll()
		{
			// Passing no where clause and no parameters returns every row of the table.
			return SelectAll(null, null);
		}
		/// <summary>
		/// Method provide select of all rows
		/// </summary>
		public static List<DriveRouteData> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string selectAll = "SELECT " + SelectProperties +
			                   " FROM " + DBManager.IQC + TableName + DBManager.IQC;

			// The clause is appended verbatim after a space; unlike SlicedSelectAllWhere it is not
			// passed through PrepareWhereClause and gets no limit or offset.
			if (cacheWhereClause != null)
				selectAll += " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
	       {
				// Each DbMapParameter becomes a command parameter with its own name, type and
				// value; PrepareParameter adjusts it for the database before it is added.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var dbParam in dbParams)
					{
						DbParameter objAN = command.CreateParameter();
						objAN.ParameterName = dbParam.Name;
						objAN.DbType = dbParam.ParamType;
						objAN.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref objAN);
						command.Parameters.Add(objAN);
					}
				}
				command.CommandText = selectAll;

				List<DriveRouteData> objDriveRouteDataList = new List<DriveRouteData>();
				using (DbDataReader dataReaderDriveRouteData = command.ExecuteReader())
				{
					// A reader with no rows ends the loop at once, so an empty result is an empty
					// list, never null.
					while (dataReaderDriveRouteData.HasRows && dataReaderDriveRouteData.Read())
					{
						objDriveRouteDataList.Add(MapFromReader(dataReaderDriveRouteData));
					}
				}
				return objDriveRouteDataList;
			}
		}
		
		/// <summary>
		/// Method provides select of rows matching the provided sql where clause and parameters.
		/// </summary>
		public static List<DriveRouteData> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Limit and offset of zero are handed to AddOffsetLimitClauses, which decides what
			// SQL, if any, they produce.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}
		/// <summary>
		/// Method provides select of rows matching the provided sql where clause and parameters.
		/// </summary>
		public static List<DriveRouteData> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller's clause is prepared by dbHelper before being appended after a space to
			// the select over all mapped columns.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			var selectAll = "SELECT " + SelectProperties +
			                " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			// Limit and offset are added to the whole statement after the where clause, e.g.
			// SelectOneWhere passes limit 1 and offset 0.
			selectAll = DBManager.dbHelper.AddOffsetLimitClauses(selectAll, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
	       {
				command.CommandText = selectAll;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var dbParam in dbParams)
					{
						DbParameter objAN = command.CreateParameter();
						objAN.ParameterName = dbParam.Name;
						objAN.DbType = dbParam.ParamType;
						objAN.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref objAN);
						command.Parameters.Add(objAN);
					}
				}
				
				List<DriveRouteData> objDriveRouteDataList = new List<DriveRouteData>();
				using (DbDataReader dataReaderDriveRouteData = command.ExecuteReader())
				{
					while (dataReaderDriveRouteData.HasRows && dataReaderDriveRouteData.Read())
						objDriveRouteDataList.Add(MapFromReader(dataReaderDriveRouteData));
				}
				return objDriveRouteDataList;
			}
		}
		
		/// <summary>
		/// Method provides select of rows matching the provided sql statement and parameters.
		/// </summary>
		public static List<DriveRouteData> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}
		/// <summary>
		/// Method provides select of rows matching the provided sql statement and parameters.
		/// </summary>
		public static List<DriveRouteData> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller supplies the entire statement, so its column list must match the order
			// and types MapFromReader reads at ordinals 0 to 8; PrepareWhereClause is applied to
			// the whole text here.
			string selectAll = sql;

			selectAll = DBManager.dbHelper.PrepareWhereClause(selectAll);
			selectAll = DBManager.dbHelper.AddOffsetLimitClauses(selectAll, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
	       {
				command.CommandText = selectAll;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var dbParam in dbParams)
					{
						DbParameter objAN = command.CreateParameter();
						objAN.ParameterName = dbParam.Name;
						objAN.DbType = dbParam.ParamType;
						objAN.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref objAN);
						command.Parameters.Add(objAN);
					}
				}
				
				List<DriveRouteData> objDriveRouteDataList = new List<DriveRouteData>();
				using (DbDataReader dataReaderDriveRouteData = command.ExecuteReader())
				{
					while (dataReaderDriveRouteData.HasRows && dataReaderDriveRouteData.Read())
						objDriveRouteDataList.Add(MapFromReader(dataReaderDriveRouteData));
				}
				return objDriveRouteDataList;
			}
		}
		
		/// <summary>
		/// Method provides select of rows matching the provided sql where clause and parameters. Returns only single item.
		/// </summary>
		public static DriveRouteData SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
			// Limit 1 fetches at most one row; if several match, which one comes back depends on
			// any ordering in the where clause.
			List<DriveRouteData> resList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (resList != null && resList.Count > 0)
				return resList[0];

			return null;
        }
		
		/// <summary>
		/// Counts the number of rows in the result of the SQL select statement. Performs optimized count operation that is faster than selecting all and calling count on it.
		/// </summary>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			// Uses the same prepared where clause as SlicedSelectAllWhere, so the count matches
			// the rows that method would return without limit or offset.
			var selectCount = "SELECT count(*)" +
			                " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = selectCount;
				
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var dbParam in dbParams)
					{
						DbParameter objAN = command.CreateParameter();
						objAN.ParameterName = dbParam.Name;
						objAN.DbType = dbParam.ParamType;
						objAN.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref objAN);
						command.Parameters.Add(objAN);
					}
				}
				
				// Convert.ToInt32 accepts whatever numeric type the provider returns for count(*);
				// a count above Int32.MaxValue would throw OverflowException.
				int res =  Convert.ToInt32(command.ExecuteScalar());
				

				return res;
			}
		}
		/// <summary>
		/// Method provide delete of row in DriveRouteData table
		/// </summary>
		public static int Delete(DriveRouteData objDriveRouteData)
		{
			// Only the object's Id is used to find the row; its other fields are ignored.
			string sqlDelete = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlDelete;
				DbParameter objId = command.CreateParameter();
				objId.DbType = System.Data.DbType.Int32;
				objId.ParameterName = "par_Id";
				objId.Value = objDriveRouteData.Id;
				command.Parameters.Add(objId);
				// Returns the affected row count, 0 when no row has that Id.
				return command.ExecuteNonQuery();
			}
		}
		
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// The where clause is prepared the same way as in Count and SlicedSelectAllWhere, so a
			// clause tested with Count removes the rows it counted.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			var sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var dbParam in dbParams)
					{
						DbParameter objAN = command.CreateParameter();
						objAN.ParameterName = dbParam.Name;
						objAN.DbType = dbParam.ParamType;
						objAN.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref objAN);
						command.Parameters.Add(objAN);
					}
				}
				
				// ExecuteNonQuery already returns an int, the number of deleted rows as reported
				// by the provider.
				int res =  Convert.ToInt32(command.ExecuteNonQuery());
				

				return res;
			}
		}

		/// <summary>
		/// Method creates object from reprocesing dataReadered data.
		/// Data has to be read sequentialy and types has to match.
		/// </summary>
		public static DriveRouteData MapFromReader(DbDataReader dbReader)
        {
				// Columns are read by ordinal, so SelectProperties must list Id, DriveRouteId,
				// FromPassageId, FromName, DestinationPassageId, DestinationName, Distance,
				// IsDefault, IsByPublicTransport in that order; a NULL column leaves that property
				// at the value a new DriveRouteData has.
				DriveRouteData objDriveRouteData = new DriveRouteData();
				
				if(!dbReader.IsDBNull(0))
					objDriveRouteData.Id = dbReader.GetInt32(0);
				if(!dbReader.IsDBNull(1))
					objDriveRouteData.DriveRouteId = dbReader.GetInt32(1);
				if(!dbReader.IsDBNull(2))
					objDriveRouteData.FromPassageId = dbReader.GetInt32(2);
				if(!dbReader.IsDBNull(3))
					objDriveRouteData.FromName = dbReader.GetString(3);
				if(!dbReader.IsDBNull(4))
					objDriveRouteData.DestinationPassageId = dbReader.GetInt32(4);
				if(!dbReader.IsDBNull(5))
					objDriveRouteData.DestinationName = dbReader.GetString(5);
				if(!dbReader.IsDBNull(6))
					objDriveRouteData.Distance = dbReader.GetDecimal(6);
				// Reading through GetValue and Convert.ToBoolean accepts both native booleans and
				// numeric flags, e.g. 0 gives false and 1 gives true.
				if(!dbReader.IsDBNull(7))
					objDriveRouteData.IsDefault = Convert.ToBoolean(dbReader.GetValue(7));
				if(!dbReader.IsDBNull(8))
					objDriveRouteData.IsByPublicTransport = Convert.ToBoolean(dbReader.GetValue(8));
                return objDriveRouteData;
        }
		/// <summary>
		/// Parameters assembling code segment. Should be used castomly for adjusting the SQLs from code.
		/// </summary>
		public static void AddParameters(FentevoCommand command, DriveRouteData objDriveRouteData)
		{
			// Names p1_DriveRouteId to p8_IsByPublicTransport are fixed here, so InsertProperties
			// and UpdateProperties must refer to exactly these names.
			DbParameter objDriveRouteId = command.CreateParameter();
			objDriveRouteId.ParameterName = "p1_DriveRouteId";
			objDriveRouteId.DbType = System.Data.DbType.Int32;
			// An id of zero or less is sent as NULL, e.g. DriveRouteId 0 becomes NULL while 5 is
			// sent as 5.
			if (objDriveRouteData.DriveRouteId > 0)
				objDriveRouteId.Value = objDriveRouteData.DriveRouteId;
			else
				objDriveRouteId.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref objDriveRouteId);
			command.Parameters.Add(objDriveRouteId);

			DbParameter objFromPassageId = command.CreateParameter();
			objFromPassageId.ParameterName = "p2_FromPassageId";
			objFromPassageId.DbType = System.Data.DbType.Int32;
			if (objDriveRouteData.FromPassageId > 0)
				objFromPassageId.Value = objDriveRouteData.FromPassageId;
			else
				objFromPassageId.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref objFromPassageId);
			command.Parameters.Add(objFromPassageId);

			DbParameter objFromName = command.CreateParameter();
			objFromName.ParameterName = "p3_FromName";
			objFromName.DbType = System.Data.DbType.String;
			// A null string is sent as DBNull, since a parameter value of null is not accepted as
			// a database NULL.
			if (objDriveRouteData.FromName != null)
				objFromName.Value = objDriveRouteData.FromName;
			else
				objFromName.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref objFromName);
			command.Parameters.Add(objFromName);

			DbParameter objDestinationPassageId = command.CreateParameter();
			objDestinationPassageId.ParameterName = "p4_DestinationPassageId";
			objDestinationPassageId.DbType = System.Data.DbType.Int32;
			if (objDriveRouteData.DestinationPassageId > 0)
				objDestinationPassageId.Value = objDriveRouteData.DestinationPassageId;
			else
				objDestinationPassageId.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref objDestinationPassageId);
			command.Parameters.Add(objDestinationPassageId);

			DbParameter objDestinationName = command.CreateParameter();
			objDestinationName.ParameterName = "p5_DestinationName";
			objDestinationName.DbType = System.Data.DbType.String;
			if (objDriveRouteData.DestinationName != null)
				objDestinationName.Value = objDriveRouteData.DestinationName;
			else
				objDestinationName.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref objDestinationName);
			command.Parameters.Add(objDestinationName);

			DbParameter objDistance = command.CreateParameter();
			objDistance.ParameterName = "p6_Distance";
			objDistance.DbType = System.Data.DbType.Decimal;
			// Distance and the two flags are always sent as given and are never turned into NULL.
			objDistance.Value = objDriveRouteData.Distance;
			DBManager.dbHelper.PrepareParameter(ref objDistance);
			command.Parameters.Add(objDistance);

			DbParameter objIsDefault = command.CreateParameter();
			objIsDefault.ParameterName = "p7_IsDefault";
			// The parameter type comes from DBManager.DbBoolType instead of a fixed Boolean,
			// matching how the database stores flags.
			objIsDefault.DbType = DBManager.DbBoolType;
			objIsDefault.Value = objDriveRouteData.IsDefault;
			DBManager.dbHelper.PrepareParameter(ref objIsDefault);
			command.Parameters.Add(objIsDefault);

			DbParameter objIsByPublicTransport = command.CreateParameter();
			objIsByPublicTransport.ParameterName = "p8_IsByPublicTransport";
			objIsByPublicTransport.DbType = DBManager.DbBoolType;
			objIsByPublicTransport.Value = objDriveRouteData.IsByPublicTransport;
			DBManager.dbHelper.PrepareParameter(ref objIsByPublicTransport);
			command.Parameters.Add(objIsByPublicTransport);
		}
		/// <summary>
		/// These fragments start empty and are filled only by SetSQLs.
		/// </summary>
		protected static String InsertProperties = "";
		/// <summary>
		/// Public so that other code can read the column list, e.g. through
		/// SelectPropertiesWithAlias, but only this class can set it.
		/// </summary>
		public static String SelectProperties { get; private set; } = "";
		protected static String UpdateProperties = "";
		protected static String PrimaryKeyWhereClause = "";
		protected static String TableName = "";
	}
}
