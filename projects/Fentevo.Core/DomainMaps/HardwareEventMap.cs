/*
 * Maps HardwareEvent objects to and from one database table through static methods that build SQL
 * text at run time. SetSQLs must run first. It stores the insert, select, update and primary-key
 * fragments and the table name in static fields, and every query method concatenates those fields.
 * Until SetSQLs runs, each field is an empty string. Insert and Update push the object's values
 * through AddParameters, and read paths turn each row into an object with MapFromReader. Filtered
 * reads, counts and deletes bind caller-supplied DbMapParameter lists after DBManager.dbHelper
 * adapts the where text. Because the fragments are static, one SetSQLs call configures every
 * caller in the process.
 */
using Fentevo.DAL;
using PelmeRia;
using Fentevo.Domain;
using Fentevo.FentevoLibEX;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;


namespace Fentevo.DomainMaps
{

	/// <summary>
	/// Holds no instance state; every member is static, so the SQL fragments below are shared by
	/// all callers.
	/// </summary>
	public class HardwareEventMap
	{
		/// <summary>
		/// Appended directly after the closing quote of the table name in Insert with no space
		/// added, so this fragment must supply its own leading space along with the column list and
		/// the values part.
		/// </summary>
		protected static string InsertProperties	= string.Empty;
		/// <summary>
		/// Comma-separated column list used by every built SELECT. Its column order must match the
		/// ordinals 0 to 56 that MapFromReader reads, and SelectPropertiesWithAlias relies on the
		/// items being separated by exactly a comma and a space. Only SetSQLs can change it,
		/// because the setter is private.
		/// </summary>
		public static string SelectProperties	{ get; private set; } = string.Empty;
		/// <summary>
		/// Assignment list placed after SET in Update. PrimaryKeyWhereClause follows it immediately
		/// with no separator in between.
		/// </summary>
		protected static string UpdateProperties	= string.Empty;
		/// <summary>
		/// Appended with no added space in Update, Select and Delete, so it has to carry its own
		/// leading space and WHERE keyword. Those three methods bind a parameter named par_Id for
		/// it.
		/// </summary>
		protected static string PrimaryKeyWhereClause = string.Empty;
		/// <summary>
		/// Bare table name; each method wraps it in DBManager.IQC on both sides before use.
		/// </summary>
		protected static string TableName 			= string.Empty;



		/// <summary>
		/// Set sqls for table namespace Fentevo.Domain;.HardwareEvent
		/// </summary>
		/// <param name="insert">Insert sqls</param>
		/// <param name="select">Select sqls</param>
		/// <param name="update">Update sqls</param>
		/// <param name="primaryKeyWhereClause">Primary Key Where sqls</param>
		/// <param name="tableName">Table name</param>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
			// Overwrites all five shared fragments at once. Calling this again later changes the
			// SQL for every subsequent call from any caller.
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}



		/// <summary>
		/// Helper method, to make an sql queury for Select with alias column names, e.g. tableAlias.SelectProperties
		/// </summary>
		/// <param name="alias">Table alias</param>
		/// <returns></returns>
		public static string SelectPropertiesWithAlias(string alias)
		{
			// Puts the alias before the first column, then before every column that follows a
			// comma-space separator. For example, alias h with the list Id, ControllerId, EventId
			// gives h.Id, h.ControllerId, h.EventId. A separator written without the space leaves
			// the column after it unprefixed.
			string str = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");

			return str;
		}



		/// <summary>
		/// Insert a namespace Fentevo.Domain;.HardwareEvent object
		/// </summary>
		/// <param name="objHardwareEvent">An object to insert</param>
		public static int Insert(HardwareEvent objHardwareEvent)
		{

			// The table name is quoted with DBManager.IQC on both sides, and InsertProperties
			// follows the closing quote directly.
			string sqlCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;


			// The command is disposed when this block ends, after ExecuteInsert has finished with
			// it.
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;
				// Only the 56 non-key columns are bound. Id is not sent; its value comes back from
				// ExecuteInsert instead.
				AddParameters(command, objHardwareEvent);
				// The value returned by ExecuteInsert for this entity type is written onto the
				// passed object. The caller's instance therefore carries that Id after the call,
				// as well as receiving it as the return value.
				objHardwareEvent.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(HardwareEvent));
			}

			// Returns the value now stored in Id, the same one ExecuteInsert produced.
			return objHardwareEvent.Id;
		}



		/// <summary>
		/// Update a namespace Fentevo.Domain;.HardwareEvent object
		/// </summary>
		/// <param name="objHardwareEvent">An object to update</param>
		public static int Update(HardwareEvent objHardwareEvent)
		{

			// Produces UPDATE, the quoted table, SET, the assignment list and then the primary-key
			// clause. All of these share the parameters added below.
			string sqlCommand = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				// The key parameter par_Id is added before the field parameters. It carries the
				// object's current Id, which selects the row the primary-key clause targets.
				DbParameter param = command.CreateParameter();
				param.DbType = System.Data.DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = objHardwareEvent.Id;
				command.Parameters.Add(param);

				// Adds the same p1 to p56 parameters Insert uses, so UpdateProperties must refer
				// to those names.
				AddParameters(command, objHardwareEvent);

				// Returns the affected-row count reported by the provider; 0 means no row matched
				// the Id.
				int n_af = command.ExecuteNonQuery();
				return n_af;
			}
		}



		/// <summary>
		/// Select a namespace Fentevo.Domain;.HardwareEvent object by PrimaryKeyWhereClause
		/// </summary>
		/// <param name="id">HardwareEvent id</param>
		public static HardwareEvent Select(int id)
		{
			// Uses the same primary-key clause and par_Id name as Update and Delete, here bound to
			// the id argument.
			string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				DbParameter param = command.CreateParameter();
				param.DbType = System.Data.DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = id;
				command.Parameters.Add(param);

				// This placeholder object is only replaced when a row is read; otherwise the
				// method returns null and the placeholder is dropped.
				HardwareEvent objHardwareEvent = new HardwareEvent();
				// SingleRow lets the provider stop after the first result row, which is enough for
				// a key lookup.
				using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// A missing row yields null rather than an empty object, so callers must check
					// the result.
					if (reader.HasRows && reader.Read())
						objHardwareEvent = MapFromReader(reader);
					else
						return null;
				}
				return objHardwareEvent;
			}
		}



		/// <summary>
		/// Select all namespace Fentevo.Domain;.HardwareEvent objects
		/// </summary>
		/// <returns>List of namespace Fentevo.Domain;.HardwareEvent objects</returns>
		public static List<HardwareEvent> SelectAll()
		{
			// Delegates with no filter and no parameters, so the query is a plain SELECT of every
			// row in the table.
			return SelectAll(null, null);
		}


		/// <summary>
		/// Select all namespace Fentevo.Domain;.HardwareEvent objects with cacheWhereClause and aditional dbParams
		/// </summary>
		/// <param name="cacheWhereClause">cache Where Clause</param>
		/// <param name="dbParams">Other where Parameters</param>
		/// <returns>List of namespace Fentevo.Domain;.HardwareEvent objects</returns>
		public static List<HardwareEvent> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			// Unlike the Where methods, this builds the statement without PrepareWhereClause. The
			// extra clause is appended verbatim after one space, so it must be complete SQL,
			// including its own WHERE keyword when it filters.
			string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

			if (cacheWhereClause != null)
				sqlCommand += " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				// Each DbMapParameter becomes a provider parameter with its name, type and value
				// set from it. PrepareParameter then adjusts it before it is added. A null or
				// empty list adds no parameters.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbp in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbp.Name;
						param.DbType = dbp.ParamType;
						param.Value = dbp.Value;
						// The parameter is passed by reference, so the helper may adjust or
						// replace it before it is added.
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				// Setting CommandText after the parameters is harmless, because both are only used
				// when ExecuteReader runs.
				command.CommandText = sqlCommand;

				// An empty list, not null, is returned when nothing matches.
				List<HardwareEvent> itemList = new List<HardwareEvent>();
				using (DbDataReader reader = command.ExecuteReader())
				{
					// Every row is mapped in reader order. For an empty result HasRows is false,
					// so the loop ends at once.
					while (reader.HasRows && reader.Read())
						itemList.Add(MapFromReader(reader));
				}
				return itemList;
			}
		}



		/// <summary>
		/// Select all namespace Fentevo.Domain;.HardwareEvent objects filterd by sql condition
		/// </summary>
		/// <param name="sqlWhere">Where conditions in sql script</param>
		/// <param name="dbParams">Where Parameters</param>
		/// <returns>List of namespace Fentevo.Domain;.HardwareEvent objects filterd by sql condition</returns>
		public static List<HardwareEvent> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Passes zero for both limit and offset, leaving it to AddOffsetLimitClauses how those
			// zeros shape the query.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}


		/// <summary>
		/// Builds a SELECT from the quoted table followed by the caller's where text, after
		/// PrepareWhereClause has adapted that text. AddOffsetLimitClauses then adds paging from
		/// limit and offset. dbParams supply values for any placeholders in the where text.
		/// </summary>
		public static List<HardwareEvent> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			// One space separates the quoted table from the prepared where text, which is appended
			// as PrepareWhereClause returned it.
			string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			// addoffset limt
			sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				// Binds the caller's parameters exactly as SelectAll does, each passing through
				// PrepareParameter.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbp in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbp.Name;
						param.DbType = dbp.ParamType;
						param.Value = dbp.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				// Returns an empty list rather than null when the slice holds no rows.
				List<HardwareEvent> itemList = new List<HardwareEvent>();
				using (DbDataReader reader = command.ExecuteReader())
				{
					while (reader.HasRows && reader.Read())
						itemList.Add(MapFromReader(reader));
				}
				return itemList;
			}
		}


		/// <summary>
		/// Runs a caller-written statement instead of one built from SelectProperties. Rows still
		/// go through MapFromReader, so the statement must return the columns in MapFromReader's
		/// ordinal order. Zero limit and offset go to AddOffsetLimitClauses as in SelectAllWhere.
		/// </summary>
		public static List<HardwareEvent> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}


		/// <summary>
		/// The whole statement, not just a where clause, passes through PrepareWhereClause before
		/// paging clauses are added.
		/// </summary>
		public static List<HardwareEvent> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{

			string sqlCommand = sql;
			sqlCommand = DBManager.dbHelper.PrepareWhereClause(sqlCommand);

			// addoffset limt
			sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);

			// Parameter binding and row mapping below match SlicedSelectAllWhere; only the source
			// of the SQL text differs.
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbp in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbp.Name;
						param.DbType = dbp.ParamType;
						param.Value = dbp.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				List<HardwareEvent> itemList = new List<HardwareEvent>();
				using (DbDataReader reader = command.ExecuteReader())
				{
					while (reader.HasRows && reader.Read())
						itemList.Add(MapFromReader(reader));
				}
				return itemList;
			}
		}



		/// <summary>
		/// Requests at most one row at offset zero and returns it, or null when none match. If
		/// several rows match, which one comes back depends on any ORDER BY in sqlWhere, since SQL
		/// gives no order otherwise.
		/// </summary>
		public static HardwareEvent SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			List<HardwareEvent> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (list != null && list.Count > 0)
				return list[0];

			return null;
		}



		/// <summary>
		/// Select number of namespace Fentevo.Domain;.HardwareEvent objects with cacheWhereClause and aditional dbParams
		/// </summary>
		/// <param name="sqlWhere">Where conditions in sql script</param>
		/// <param name="dbParams">Where Parameters</param>
		/// <returns>Number of records</returns>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Prepares the where text and binds parameters the same way as SlicedSelectAllWhere.
			// The same sqlWhere and dbParams therefore count the rows that method would list
			// without paging.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sqlCommand = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbp in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbp.Name;
						param.DbType = dbp.ParamType;
						param.Value = dbp.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				// ExecuteScalar returns the single count value, whose boxed type depends on the
				// provider. Convert.ToInt32 turns it into an int; for example, a boxed 64-bit 42
				// becomes 42.
				int cnt = Convert.ToInt32(command.ExecuteScalar());
				return cnt;
			}
		}



		/// <summary>
		/// Delete a namespace Fentevo.Domain;.HardwareEvent object
		/// </summary>
		/// <param name="objHardwareEvent">An object to delete</param>
		public static int Delete(HardwareEvent objHardwareEvent)
		{
			// Only the object's Id is used; its other properties play no part in the delete.
			string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				DbParameter param = command.CreateParameter();
				param.DbType = System.Data.DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = objHardwareEvent.Id;
				command.Parameters.Add(param);

				// Returns the number of rows removed, which is 0 when no row has that Id.
				return command.ExecuteNonQuery();
			}
		}



		/// <summary>
		/// Delete all namespace Fentevo.Domain;.HardwareEvent objects filterd by sql condition
		/// </summary>
		/// <param name="sqlWhere">Where conditions in sql script</param>
		/// <param name="dbParams">Where Parameters</param>
		/// <returns>Deleted rows count.</returns>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// The where text is prepared and appended as in Count, so a clause with the same
			// parameters targets the rows Count would report at that moment.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlCommand;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbp in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = dbp.Name;
						param.DbType = dbp.ParamType;
						param.Value = dbp.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				// The provider's affected-row count is returned as the number of deleted rows.
				return Convert.ToInt32(command.ExecuteNonQuery());
			}
		}



		/// <summary>
		/// Map table record to a namespace Fentevo.Domain;.HardwareEvent object
		/// </summary>
		/// <param name="dbReader">DbDataReader</param>
		/// <returns>namespace Fentevo.Domain;.HardwareEvent object</returns>
		public static HardwareEvent MapFromReader(DbDataReader dbReader)
		{
			// Starts from a fresh object, so any DBNull column leaves its property at whatever
			// default HardwareEvent gives it.
			HardwareEvent objHardwareEvent = new HardwareEvent();

			// Columns are read by position, not by name. Ordinal 0 is Id and the rest follow in a
			// fixed order, so SelectProperties or a custom statement must list them in exactly
			// this sequence. Otherwise values land in the wrong properties or the typed getters
			// throw.
			if (!dbReader.IsDBNull(0)) objHardwareEvent.Id = dbReader.GetInt32(0);

			if (!dbReader.IsDBNull(1)) objHardwareEvent.ControllerId = dbReader.GetInt32(1);

			if (!dbReader.IsDBNull(2)) objHardwareEvent.EventId = dbReader.GetInt32(2);

			if (!dbReader.IsDBNull(3)) objHardwareEvent.Button = dbReader.GetInt32(3);

			if (!dbReader.IsDBNull(4)) objHardwareEvent.Reader = dbReader.GetInt32(4);

			if (!dbReader.IsDBNull(5)) objHardwareEvent.EventTime = dbReader.GetDateTime(5);

			if (!dbReader.IsDBNull(6)) objHardwareEvent.UserToken = dbReader.GetString(6);

			if (!dbReader.IsDBNull(7)) objHardwareEvent.UserTokenProtected = dbReader.GetString(7);

			// Flags are read as plain values and passed to Convert.ToBoolean, so a numeric column
			// works as well as a boolean one: 0 becomes false and 1 becomes true.
			if (!dbReader.IsDBNull(8)) objHardwareEvent.UserFollow = Convert.ToBoolean(dbReader.GetValue(8));

			if (!dbReader.IsDBNull(9)) objHardwareEvent.UserMaster = Convert.ToBoolean(dbReader.GetValue(9));

			if (!dbReader.IsDBNull(10)) objHardwareEvent.Username = dbReader.GetString(10);

			if (!dbReader.IsDBNull(11)) objHardwareEvent.UserId = dbReader.GetInt32(11);

			if (!dbReader.IsDBNull(12)) objHardwareEvent.PlaceName = dbReader.GetString(12);

			if (!dbReader.IsDBNull(13)) objHardwareEvent.PlaceId = dbReader.GetInt32(13);

			if (!dbReader.IsDBNull(14)) objHardwareEvent.Department = dbReader.GetString(14);

			if (!dbReader.IsDBNull(15)) objHardwareEvent.CameraImage = dbReader.GetString(15);

			if (!dbReader.IsDBNull(16)) objHardwareEvent.CameraImageThumb = dbReader.GetString(16);

			if (!dbReader.IsDBNull(17)) objHardwareEvent.AccessId = dbReader.GetInt32(17);

			if (!dbReader.IsDBNull(18)) objHardwareEvent.Processed = Convert.ToBoolean(dbReader.GetValue(18));

			if (!dbReader.IsDBNull(19)) objHardwareEvent.OriginalControllerId = dbReader.GetInt32(19);

			if (!dbReader.IsDBNull(20)) objHardwareEvent.OriginalEventId = dbReader.GetInt32(20);

			if (!dbReader.IsDBNull(21)) objHardwareEvent.OriginalButton = dbReader.GetInt32(21);

			if (!dbReader.IsDBNull(22)) objHardwareEvent.OriginalReader = dbReader.GetInt32(22);

			if (!dbReader.IsDBNull(23)) objHardwareEvent.OriginalEventTime = dbReader.GetDateTime(23);

			if (!dbReader.IsDBNull(24)) objHardwareEvent.OriginalUserToken = dbReader.GetString(24);

			if (!dbReader.IsDBNull(25)) objHardwareEvent.RequireConfirmation = Convert.ToBoolean(dbReader.GetValue(25));

			if (!dbReader.IsDBNull(26)) objHardwareEvent.Confirmed = Convert.ToBoolean(dbReader.GetValue(26));

			if (!dbReader.IsDBNull(27)) objHardwareEvent.ConfirmedByAdminId = dbReader.GetInt32(27);

			if (!dbReader.IsDBNull(28)) objHardwareEvent.ConfirmedOn = dbReader.GetDateTime(28);

			if (!dbReader.IsDBNull(29)) objHardwareEvent.Notes = dbReader.GetString(29);

			if (!dbReader.IsDBNull(30)) objHardwareEvent.IgnoreInTA = Convert.ToBoolean(dbReader.GetValue(30));

			// The stored integer is cast straight to the enum; a number with no matching member
			// still produces an enum value holding that number.
			if (!dbReader.IsDBNull(31)) objHardwareEvent.UserTokenType = (UserIDType)dbReader.GetInt32(31);

			if (!dbReader.IsDBNull(32)) objHardwareEvent.PermitId = dbReader.GetInt32(32);

			if (!dbReader.IsDBNull(33)) objHardwareEvent.VisitorId = dbReader.GetInt32(33);

			// Uses the same direct integer-to-enum cast as UserTokenType, as does IOSensorType at
			// ordinal 47.
			if (!dbReader.IsDBNull(34)) objHardwareEvent.EventSource = (EventSource)dbReader.GetInt32(34);

			if (!dbReader.IsDBNull(35)) objHardwareEvent.IPAddress = dbReader.GetString(35);

			if (!dbReader.IsDBNull(36)) objHardwareEvent.GeoLatitude = dbReader.GetDouble(36);

			if (!dbReader.IsDBNull(37)) objHardwareEvent.GeoLongitude = dbReader.GetDouble(37);

			if (!dbReader.IsDBNull(38)) objHardwareEvent.GeoAltitude = dbReader.GetDouble(38);

			if (!dbReader.IsDBNull(39)) objHardwareEvent.GeoAccuracy = dbReader.GetDouble(39);

			if (!dbReader.IsDBNull(40)) objHardwareEvent.LocationTag = dbReader.GetString(40);

			if (!dbReader.IsDBNull(41)) objHardwareEvent.UserLastname = dbReader.GetString(41);

			if (!dbReader.IsDBNull(42)) objHardwareEvent.OfflineCommandId = dbReader.GetInt32(42);

			if (!dbReader.IsDBNull(43)) objHardwareEvent.HasTZOffset = Convert.ToBoolean(dbReader.GetValue(43));

			if (!dbReader.IsDBNull(44)) objHardwareEvent.UTCOffset = dbReader.GetInt32(44);

			if (!dbReader.IsDBNull(45)) objHardwareEvent.DSTDelta = dbReader.GetInt32(45);

			if (!dbReader.IsDBNull(46)) objHardwareEvent.HwEventType = dbReader.GetInt32(46);

			if (!dbReader.IsDBNull(47)) objHardwareEvent.IOSensorType = (IOSensorTypes)dbReader.GetInt32(47);

			if (!dbReader.IsDBNull(48)) objHardwareEvent.Temperature = dbReader.GetDouble(48);

			if (!dbReader.IsDBNull(49)) objHardwareEvent.Humidity = dbReader.GetInt32(49);

			if (!dbReader.IsDBNull(50)) objHardwareEvent.Presure = dbReader.GetInt32(50);

			if (!dbReader.IsDBNull(51)) objHardwareEvent.NewIOState = Convert.ToBoolean(dbReader.GetValue(51));

			if (!dbReader.IsDBNull(52)) objHardwareEvent.IOPin = dbReader.GetInt32(52);

			// Ordinals 53 to 56 close the column list. Any columns after ordinal 56 in the result
			// set are never read.
			if (!dbReader.IsDBNull(53)) objHardwareEvent.FetchedTimestampUtc = dbReader.GetDateTime(53);

			if (!dbReader.IsDBNull(54)) objHardwareEvent.AlarmNewState = dbReader.GetInt32(54);

			// A stored NULL here leaves the property at its default. AddParameters writes DBNull
			// for this property when it is null.
			if (!dbReader.IsDBNull(55)) objHardwareEvent.OvertimeAnnounceId = dbReader.GetInt32(55);

			if (!dbReader.IsDBNull(56)) objHardwareEvent.EventPriorityAtPlaceId = dbReader.GetInt32(56);

			return objHardwareEvent;
		}



		/// <summary>
		/// Add namespace Fentevo.Domain;.HardwareEvent DbParameter(s) to the sql command
		/// </summary>
		/// <param name="command">Sql command</param>
		/// <param name="objHardwareEvent">An object to map</param>
		public static void AddParameters(FentevoCommand command, HardwareEvent objHardwareEvent)
		{
			// Parameters are named pN_Property, with N running from 1 to 56 in the same order as
			// MapFromReader's ordinals 1 to 56; Id is left out. The SQL stored through SetSQLs
			// needs matching placeholders for these values to reach the table.
			DbParameter param1 = command.CreateParameter();
			param1.ParameterName = "p1_ControllerId";
			param1.DbType = System.Data.DbType.Int32;
			param1.Value = objHardwareEvent.ControllerId;
			// Every parameter in this method passes through PrepareParameter by reference before
			// it is added, so the helper can adapt each one to the active database.
			DBManager.dbHelper.PrepareParameter(ref param1);
			command.Parameters.Add(param1);
			
			DbParameter param2 = command.CreateParameter();
			param2.ParameterName = "p2_EventId";
			param2.DbType = System.Data.DbType.Int32;
			param2.Value = objHardwareEvent.EventId;
			DBManager.dbHelper.PrepareParameter(ref param2);
			command.Parameters.Add(param2);
			
			DbParameter param3 = command.CreateParameter();
			param3.ParameterName = "p3_Button";
			param3.DbType = System.Data.DbType.Int32;
			param3.Value = objHardwareEvent.Button;
			DBManager.dbHelper.PrepareParameter(ref param3);
			command.Parameters.Add(param3);
			
			DbParameter param4 = command.CreateParameter();
			param4.ParameterName = "p4_Reader";
			param4.DbType = System.Data.DbType.Int32;
			param4.Value = objHardwareEvent.Reader;
			DBManager.dbHelper.PrepareParameter(ref param4);
			command.Parameters.Add(param4);
			
			DbParameter param5 = command.CreateParameter();
			param5.ParameterName = "p5_EventTime";
			// Date parameters take their DbType from DBManager.DbDateType rather than a fixed
			// type, so DBManager decides the date type used.
			param5.DbType = DBManager.DbDateType;
			param5.Value = objHardwareEvent.EventTime;
			DBManager.dbHelper.PrepareParameter(ref param5);
			command.Parameters.Add(param5);
			
			DbParameter param6 = command.CreateParameter();
			param6.ParameterName = "p6_UserToken";
			param6.DbType = System.Data.DbType.String;
			// Null strings are sent as DBNull.Value, because ADO.NET treats a parameter whose
			// Value is null as unset rather than as SQL NULL.
			if (objHardwareEvent.UserToken != null)
				param6.Value = objHardwareEvent.UserToken;
			else
				param6.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param6);
			command.Parameters.Add(param6);
			
			DbParameter param7 = command.CreateParameter();
			param7.ParameterName = "p7_UserTokenProtected";
			param7.DbType = System.Data.DbType.String;
			if (objHardwareEvent.UserTokenProtected != null)
				param7.Value = objHardwareEvent.UserTokenProtected;
			else
				param7.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param7);
			command.Parameters.Add(param7);
			
			DbParameter param8 = command.CreateParameter();
			param8.ParameterName = "p8_UserFollow";
			// The boolean type comes from DBManager.DbBoolType, the counterpart of the
			// Convert.ToBoolean read in MapFromReader that accepts numeric flags.
			param8.DbType = DBManager.DbBoolType;
			param8.Value = objHardwareEvent.UserFollow;
			DBManager.dbHelper.PrepareParameter(ref param8);
			command.Parameters.Add(param8);
			
			DbParameter param9 = command.CreateParameter();
			param9.ParameterName = "p9_UserMaster";
			param9.DbType = DBManager.DbBoolType;
			param9.Value = objHardwareEvent.UserMaster;
			DBManager.dbHelper.PrepareParameter(ref param9);
			command.Parameters.Add(param9);
			
			DbParameter param10 = command.CreateParameter();
			param10.ParameterName = "p10_Username";
			param10.DbType = System.Data.DbType.String;
			if (objHardwareEvent.Username != null)
				param10.Value = objHardwareEvent.Username;
			else
				param10.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param10);
			command.Parameters.Add(param10);
			
			DbParameter param11 = command.CreateParameter();
			param11.ParameterName = "p11_UserId";
			param11.DbType = System.Data.DbType.Int32;
			param11.Value = objHardwareEvent.UserId;
			DBManager.dbHelper.PrepareParameter(ref param11);
			command.Parameters.Add(param11);
			
			DbParameter param12 = command.CreateParameter();
			param12.ParameterName = "p12_PlaceName";
			param12.DbType = System.Data.DbType.String;
			if (objHardwareEvent.PlaceName != null)
				param12.Value = objHardwareEvent.PlaceName;
			else
				param12.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param12);
			command.Parameters.Add(param12);
			
			DbParameter param13 = command.CreateParameter();
			param13.ParameterName = "p13_PlaceId";
			param13.DbType = System.Data.DbType.Int32;
			param13.Value = objHardwareEvent.PlaceId;
			DBManager.dbHelper.PrepareParameter(ref param13);
			command.Parameters.Add(param13);
			
			DbParameter param14 = command.CreateParameter();
			param14.ParameterName = "p14_Department";
			param14.DbType = System.Data.DbType.String;
			if (objHardwareEvent.Department != null)
				param14.Value = objHardwareEvent.Department;
			else
				param14.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param14);
			command.Parameters.Add(param14);
			
			DbParameter param15 = command.CreateParameter();
			param15.ParameterName = "p15_CameraImage";
			param15.DbType = System.Data.DbType.String;
			if (objHardwareEvent.CameraImage != null)
				param15.Value = objHardwareEvent.CameraImage;
			else
				param15.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param15);
			command.Parameters.Add(param15);
			
			DbParameter param16 = command.CreateParameter();
			param16.ParameterName = "p16_CameraImageThumb";
			param16.DbType = System.Data.DbType.String;
			if (objHardwareEvent.CameraImageThumb != null)
				param16.Value = objHardwareEvent.CameraImageThumb;
			else
				param16.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param16);
			command.Parameters.Add(param16);
			
			DbParameter param17 = command.CreateParameter();
			param17.ParameterName = "p17_AccessId";
			param17.DbType = System.Data.DbType.Int32;
			// Non-string values such as this Id are assigned without a null check, unlike the
			// string fields and OvertimeAnnounceId.
			param17.Value = objHardwareEvent.AccessId;
			DBManager.dbHelper.PrepareParameter(ref param17);
			command.Parameters.Add(param17);
			
			DbParameter param18 = command.CreateParameter();
			param18.ParameterName = "p18_Processed";
			param18.DbType = DBManager.DbBoolType;
			param18.Value = objHardwareEvent.Processed;
			DBManager.dbHelper.PrepareParameter(ref param18);
			command.Parameters.Add(param18);
			
			DbParameter param19 = command.CreateParameter();
			param19.ParameterName = "p19_OriginalControllerId";
			param19.DbType = System.Data.DbType.Int32;
			param19.Value = objHardwareEvent.OriginalControllerId;
			DBManager.dbHelper.PrepareParameter(ref param19);
			command.Parameters.Add(param19);
			
			DbParameter param20 = command.CreateParameter();
			param20.ParameterName = "p20_OriginalEventId";
			param20.DbType = System.Data.DbType.Int32;
			param20.Value = objHardwareEvent.OriginalEventId;
			DBManager.dbHelper.PrepareParameter(ref param20);
			command.Parameters.Add(param20);
			
			DbParameter param21 = command.CreateParameter();
			param21.ParameterName = "p21_OriginalButton";
			param21.DbType = System.Data.DbType.Int32;
			param21.Value = objHardwareEvent.OriginalButton;
			DBManager.dbHelper.PrepareParameter(ref param21);
			command.Parameters.Add(param21);
			
			DbParameter param22 = command.CreateParameter();
			param22.ParameterName = "p22_OriginalReader";
			param22.DbType = System.Data.DbType.Int32;
			param22.Value = objHardwareEvent.OriginalReader;
			DBManager.dbHelper.PrepareParameter(ref param22);
			command.Parameters.Add(param22);
			
			DbParameter param23 = command.CreateParameter();
			param23.ParameterName = "p23_OriginalEventTime";
			param23.DbType = DBManager.DbDateType;
			param23.Value = objHardwareEvent.OriginalEventTime;
			DBManager.dbHelper.PrepareParameter(ref param23);
			command.Parameters.Add(param23);
			
			DbParameter param24 = command.CreateParameter();
			param24.ParameterName = "p24_OriginalUserToken";
			param24.DbType = System.Data.DbType.String;
			if (objHardwareEvent.OriginalUserToken != null)
				param24.Value = objHardwareEvent.OriginalUserToken;
			else
				param24.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param24);
			command.Parameters.Add(param24);
			
			DbParameter param25 = command.CreateParameter();
			param25.ParameterName = "p25_RequireConfirmation";
			param25.DbType = DBManager.DbBoolType;
			param25.Value = objHardwareEvent.RequireConfirmation;
			DBManager.dbHelper.PrepareParameter(ref param25);
			command.Parameters.Add(param25);
			
			DbParameter param26 = command.CreateParameter();
			param26.ParameterName = "p26_Confirmed";
			param26.DbType = DBManager.DbBoolType;
			param26.Value = objHardwareEvent.Confirmed;
			DBManager.dbHelper.PrepareParameter(ref param26);
			command.Parameters.Add(param26);
			
			DbParameter param27 = command.CreateParameter();
			param27.ParameterName = "p27_ConfirmedByAdminId";
			param27.DbType = System.Data.DbType.Int32;
			param27.Value = objHardwareEvent.ConfirmedByAdminId;
			DBManager.dbHelper.PrepareParameter(ref param27);
			command.Parameters.Add(param27);
			
			DbParameter param28 = command.CreateParameter();
			param28.ParameterName = "p28_ConfirmedOn";
			param28.DbType = DBManager.DbDateType;
			param28.Value = objHardwareEvent.ConfirmedOn;
			DBManager.dbHelper.PrepareParameter(ref param28);
			command.Parameters.Add(param28);
			
			DbParameter param29 = command.CreateParameter();
			param29.ParameterName = "p29_Notes";
			param29.DbType = System.Data.DbType.String;
			if (objHardwareEvent.Notes != null)
				param29.Value = objHardwareEvent.Notes;
			else
				param29.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param29);
			command.Parameters.Add(param29);
			
			DbParameter param30 = command.CreateParameter();
			param30.ParameterName = "p30_IgnoreInTA";
			param30.DbType = DBManager.DbBoolType;
			param30.Value = objHardwareEvent.IgnoreInTA;
			DBManager.dbHelper.PrepareParameter(ref param30);
			command.Parameters.Add(param30);
			
			DbParameter param31 = command.CreateParameter();
			param31.ParameterName = "p31_UserTokenType";
			param31.DbType = System.Data.DbType.Int32;
			// The same direct assignment is used for the enum-valued properties UserTokenType,
			// EventSource and IOSensorType, each declared as Int32.
			param31.Value = objHardwareEvent.UserTokenType;
			DBManager.dbHelper.PrepareParameter(ref param31);
			command.Parameters.Add(param31);
			
			DbParameter param32 = command.CreateParameter();
			param32.ParameterName = "p32_PermitId";
			param32.DbType = System.Data.DbType.Int32;
			param32.Value = objHardwareEvent.PermitId;
			DBManager.dbHelper.PrepareParameter(ref param32);
			command.Parameters.Add(param32);
			
			DbParameter param33 = command.CreateParameter();
			param33.ParameterName = "p33_VisitorId";
			param33.DbType = System.Data.DbType.Int32;
			param33.Value = objHardwareEvent.VisitorId;
			DBManager.dbHelper.PrepareParameter(ref param33);
			command.Parameters.Add(param33);
			
			DbParameter param34 = command.CreateParameter();
			param34.ParameterName = "p34_EventSource";
			param34.DbType = System.Data.DbType.Int32;
			param34.Value = objHardwareEvent.EventSource;
			DBManager.dbHelper.PrepareParameter(ref param34);
			command.Parameters.Add(param34);
			
			DbParameter param35 = command.CreateParameter();
			param35.ParameterName = "p35_IPAddress";
			param35.DbType = System.Data.DbType.String;
			if (objHardwareEvent.IPAddress != null)
				param35.Value = objHardwareEvent.IPAddress;
			else
				param35.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param35);
			command.Parameters.Add(param35);
			
			DbParameter param36 = command.CreateParameter();
			param36.ParameterName = "p36_GeoLatitude";
			param36.DbType = System.Data.DbType.Double;
			param36.Value = objHardwareEvent.GeoLatitude;
			DBManager.dbHelper.PrepareParameter(ref param36);
			command.Parameters.Add(param36);
			
			DbParameter param37 = command.CreateParameter();
			param37.ParameterName = "p37_GeoLongitude";
			param37.DbType = System.Data.DbType.Double;
			param37.Value = objHardwareEvent.GeoLongitude;
			DBManager.dbHelper.PrepareParameter(ref param37);
			command.Parameters.Add(param37);
			
			DbParameter param38 = command.CreateParameter();
			param38.ParameterName = "p38_GeoAltitude";
			param38.DbType = System.Data.DbType.Double;
			param38.Value = objHardwareEvent.GeoAltitude;
			DBManager.dbHelper.PrepareParameter(ref param38);
			command.Parameters.Add(param38);
			
			DbParameter param39 = command.CreateParameter();
			param39.ParameterName = "p39_GeoAccuracy";
			param39.DbType = System.Data.DbType.Double;
			param39.Value = objHardwareEvent.GeoAccuracy;
			DBManager.dbHelper.PrepareParameter(ref param39);
			command.Parameters.Add(param39);
			
			DbParameter param40 = command.CreateParameter();
			param40.ParameterName = "p40_LocationTag";
			param40.DbType = System.Data.DbType.String;
			if (objHardwareEvent.LocationTag != null)
				param40.Value = objHardwareEvent.LocationTag;
			else
				param40.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param40);
			command.Parameters.Add(param40);
			
			DbParameter param41 = command.CreateParameter();
			param41.ParameterName = "p41_UserLastname";
			param41.DbType = System.Data.DbType.String;
			if (objHardwareEvent.UserLastname != null)
				param41.Value = objHardwareEvent.UserLastname;
			else
				param41.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param41);
			command.Parameters.Add(param41);
			
			DbParameter param42 = command.CreateParameter();
			param42.ParameterName = "p42_OfflineCommandId";
			param42.DbType = System.Data.DbType.Int32;
			param42.Value = objHardwareEvent.OfflineCommandId;
			DBManager.dbHelper.PrepareParameter(ref param42);
			command.Parameters.Add(param42);
			
			DbParameter param43 = command.CreateParameter();
			param43.ParameterName = "p43_HasTZOffset";
			param43.DbType = DBManager.DbBoolType;
			param43.Value = objHardwareEvent.HasTZOffset;
			DBManager.dbHelper.PrepareParameter(ref param43);
			command.Parameters.Add(param43);
			
			DbParameter param44 = command.CreateParameter();
			param44.ParameterName = "p44_UTCOffset";
			param44.DbType = System.Data.DbType.Int32;
			param44.Value = objHardwareEvent.UTCOffset;
			DBManager.dbHelper.PrepareParameter(ref param44);
			command.Parameters.Add(param44);
			
			DbParameter param45 = command.CreateParameter();
			param45.ParameterName = "p45_DSTDelta";
			param45.DbType = System.Data.DbType.Int32;
			param45.Value = objHardwareEvent.DSTDelta;
			DBManager.dbHelper.PrepareParameter(ref param45);
			command.Parameters.Add(param45);
			
			DbParameter param46 = command.CreateParameter();
			param46.ParameterName = "p46_HwEventType";
			param46.DbType = System.Data.DbType.Int32;
			param46.Value = objHardwareEvent.HwEventType;
			DBManager.dbHelper.PrepareParameter(ref param46);
			command.Parameters.Add(param46);
			
			DbParameter param47 = command.CreateParameter();
			param47.ParameterName = "p47_IOSensorType";
			param47.DbType = System.Data.DbType.Int32;
			param47.Value = objHardwareEvent.IOSensorType;
			DBManager.dbHelper.PrepareParameter(ref param47);
			command.Parameters.Add(param47);
			
			DbParameter param48 = command.CreateParameter();
			param48.ParameterName = "p48_Temperature";
			param48.DbType = System.Data.DbType.Double;
			param48.Value = objHardwareEvent.Temperature;
			DBManager.dbHelper.PrepareParameter(ref param48);
			command.Parameters.Add(param48);
			
			DbParameter param49 = command.CreateParameter();
			param49.ParameterName = "p49_Humidity";
			param49.DbType = System.Data.DbType.Int32;
			param49.Value = objHardwareEvent.Humidity;
			DBManager.dbHelper.PrepareParameter(ref param49);
			command.Parameters.Add(param49);
			
			DbParameter param50 = command.CreateParameter();
			param50.ParameterName = "p50_Presure";
			param50.DbType = System.Data.DbType.Int32;
			param50.Value = objHardwareEvent.Presure;
			DBManager.dbHelper.PrepareParameter(ref param50);
			command.Parameters.Add(param50);
			
			DbParameter param51 = command.CreateParameter();
			param51.ParameterName = "p51_NewIOState";
			param51.DbType = DBManager.DbBoolType;
			param51.Value = objHardwareEvent.NewIOState;
			DBManager.dbHelper.PrepareParameter(ref param51);
			command.Parameters.Add(param51);
			
			DbParameter param52 = command.CreateParameter();
			param52.ParameterName = "p52_IOPin";
			param52.DbType = System.Data.DbType.Int32;
			param52.Value = objHardwareEvent.IOPin;
			DBManager.dbHelper.PrepareParameter(ref param52);
			command.Parameters.Add(param52);
			
			DbParameter param53 = command.CreateParameter();
			param53.ParameterName = "p53_FetchedTimestampUtc";
			param53.DbType = DBManager.DbDateType;
			param53.Value = objHardwareEvent.FetchedTimestampUtc;
			DBManager.dbHelper.PrepareParameter(ref param53);
			command.Parameters.Add(param53);

			DbParameter param54 = command.CreateParameter();
			param54.ParameterName = "p54_AlarmNewState";
			param54.DbType = System.Data.DbType.Int32;
			param54.Value = objHardwareEvent.AlarmNewState;
			DBManager.dbHelper.PrepareParameter(ref param54);
			command.Parameters.Add(param54);

			DbParameter param55 = command.CreateParameter();
			param55.ParameterName = "p55_OvertimeAnnounceId";
			param55.DbType = System.Data.DbType.Int32;
			// OvertimeAnnounceId is the only non-string property given the null-to-DBNull
			// treatment, so a null here is stored as SQL NULL.
			if (objHardwareEvent.OvertimeAnnounceId != null)
				param55.Value = objHardwareEvent.OvertimeAnnounceId;
			else
				param55.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param55);
			command.Parameters.Add(param55);

			DbParameter param56 = command.CreateParameter();
			param56.ParameterName = "p56_EventPriorityAtPlaceId";
			param56.DbType = System.Data.DbType.Int32;
			param56.Value = objHardwareEvent.EventPriorityAtPlaceId;
			DBManager.dbHelper.PrepareParameter(ref param56);
			// EventPriorityAtPlaceId is bound last as p56, matching ordinal 56 in MapFromReader.
			command.Parameters.Add(param56);
		}
	}//Map Class end
} //namespace end
