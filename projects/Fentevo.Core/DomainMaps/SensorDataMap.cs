/*
 * Maps SensorData objects to and from one table, using commands created by DBManager.dbHelper from
 * SQL fragments that SetSQLs stores in static fields. Every statement is built by concatenating
 * those fields, so SetSQLs has to run before any other call. Insert and Update bind the object's
 * seven non-key values through AddParameters. Each read passes its rows to MapFromReader, which
 * reads eight columns by position. Unlike the keypad mapper, SelectAll applies no Deleted filter,
 * and callers narrow results only with their own where clauses and DbMapParameter lists,
 * optionally sliced by limit and offset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using static log4net.Appender.RollingFileAppender;

namespace Fentevo.DomainMaps {
	/// <summary>
	/// All state is static, so the configured fragments are shared by every caller in the process.
	/// </summary>
	public class SensorDataMap {
		/// <summary>
		/// Concatenated immediately after the quoted table name with no space, so it must supply
		/// the rest of the INSERT statement.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		/// <summary>
		/// The column order here has to line up with MapFromReader's ordinals 0 to 7, starting with
		/// Id and ending with VariableId.
		/// </summary>
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		/// <summary>
		/// Used by Select, Update and Delete, each of which binds only par_Id, so this clause must
		/// refer to that parameter name.
		/// </summary>
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;

		/// <summary>
		/// Sets the SQL fragments from database and data providor.
		/// </summary>
		/// <param name="insert">The insert SQL.</param>
		/// <param name="select">The select SQL.</param>
		/// <param name="update">The update SQL.</param>
		/// <param name="primaryKeyWhereClause">The primary key where clause SQL.</param>
		/// <param name="tableName">Name of the table.</param>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName) { 
            // Before this runs every fragment is empty, and the generated statements would lack
            // their table name and column lists.
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;

		}


		/// <summary>
		/// SelectProperties as comma separated list, each column prefixed with the given alias.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias) {
			// For example, "Id, Value" with alias "s" becomes "s.Id, s.Value"; only a comma
			// followed by one space is treated as a separator.
			string selectPropertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return selectPropertiesWithAlias;
		}

		/// <summary>
		/// Inserts a SensorData object and sets it's Id as identity field From the database
		/// </summary>
		public static int Insert(SensorData objSensorData) {
			// The table name is wrapped on both sides in the identifier quote character from
			// DBManager.
			string qi = DBManager.IQC.ToString();
			string sqlCommand = "INSERT INTO " + qi + TableName + qi + InsertProperties;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
				command.CommandText = sqlCommand;

				AddParameters(command, objSensorData); 
				// The identity that ExecuteInsert returns is stored on the passed object before it
				// is also returned.
				objSensorData.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(SensorData));
			}

			return objSensorData.Id;
		}

		
		public static int Update(SensorData objSensorData) {			
			string qi = DBManager.IQC.ToString();
			string sqlCommand = "UPDATE " + qi + TableName + qi + " SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
				command.CommandText = sqlCommand;
				DbParameter dbParam;
				dbParam = command.CreateParameter();
				dbParam.DbType = DbType.Int32;
				dbParam.ParameterName = "par_Id";
				// The object's current Id selects the row; if no row has that Id, nothing changes
				// and 0 is returned.
				dbParam.Value = objSensorData.Id;
				command.Parameters.Add(dbParam);

				// Binds p1 to p7 after par_Id; Id is not part of them, so an update never changes
				// the key.
				AddParameters(command, objSensorData); 

				return command.ExecuteNonQuery();
			}
		}


		/// <summary>
		/// Selects a single SensorData object from the database
		/// </summary>
		public static SensorData Select(int id) {
			string qi = DBManager.IQC.ToString();

			string sqlCommand = "SELECT " + SelectProperties + " FROM " + qi + TableName + qi + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
				command.CommandText = sqlCommand;

				DbParameter dbParam;
				dbParam = command.CreateParameter();
				dbParam.DbType = DbType.Int32;
				dbParam.ParameterName = "par_Id";
				dbParam.Value = id;
				command.Parameters.Add(dbParam);

				SensorData sensorData = new SensorData();

				// SingleRow is enough because the primary-key clause can match at most one row.
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow)) {

					// When nothing matches, null is returned and the placeholder object above is
					// discarded.
					if (dbReader.HasRows && dbReader.Read() == true) {
						sensorData = MapFromReader(dbReader);
					} else
						return null;
				}

				return sensorData;
			}
		}

		public static List<SensorData> SelectAll() {
			// Calls the overload with a null clause and null parameters, which reads every row of
			// the table.
			return SelectAll(null, null);
		}

		public static List<SensorData> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
			string qi = DBManager.IQC.ToString();
			string sqlCommand = "SELECT " + SelectProperties + " FROM " + qi + TableName + qi;
			// Only a non-null clause is appended, verbatim after a space, so it has to include its
			// own WHERE keyword.
			if (cacheWhereClause != null) sqlCommand = sqlCommand + " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {

				// prepare parameters
				if (dbParams != null && dbParams.Count > 0) {
					foreach (DbMapParameter mp in dbParams) {
						var dbp = command.CreateParameter();
						dbp.ParameterName = mp.Name;
						dbp.DbType = mp.ParamType;
						dbp.Value = mp.Value;
						DBManager.dbHelper.PrepareParameter(ref dbp);
						command.Parameters.Add(dbp);
					}
				}
				// Set after the parameters are added; both only have to be in place before
				// ExecuteReader.
				command.CommandText = sqlCommand;
				
				List<SensorData> sensorDatas = new List<SensorData>();
				using (DbDataReader dbReader = command.ExecuteReader()) {
					// The loop stops when Read returns false; with no rows the result is an empty
					// list, never null.
					while (dbReader.HasRows && dbReader.Read() == true) {
						sensorDatas.Add(MapFromReader(dbReader));
					}
				}
				return sensorDatas;
			}
		}
		
		 
		public static List<SensorData> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams) {
			// Delegates with limit 0 and offset 0; whether these add a clause depends on
			// AddOffsetLimitClauses.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		public static List<SensorData> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset) {
			// The caller's clause is first run through the helper, and the result is appended
			// after the table name.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string qi = DBManager.IQC.ToString();
			string sqlCommand = "SELECT " + SelectProperties + " FROM " + qi + TableName + qi + " " + sqlWhere;
			sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
				command.CommandText = sqlCommand;


				// prepare parameters
				if (dbParams != null && dbParams.Count > 0) {
					foreach (DbMapParameter mp in dbParams) {
						var dbp = command.CreateParameter();
						dbp.ParameterName = mp.Name;
						dbp.DbType = mp.ParamType;
						dbp.Value = mp.Value;
						DBManager.dbHelper.PrepareParameter(ref dbp);
						command.Parameters.Add(dbp);
					}
				}

				List<SensorData> sensorDatas = new List<SensorData>();
				using (DbDataReader dbReader = command.ExecuteReader()) {
					while (dbReader.HasRows && dbReader.Read() == true) {
						sensorDatas.Add(MapFromReader(dbReader));
					}
				}
				return sensorDatas;
			}
		}

		public static List<SensorData> SelectAllCustom(string sql, List<DbMapParameter> dbParams) {
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<SensorData> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller provides the whole statement, whose selected columns must follow
            // MapFromReader's ordinal order for the mapping to be correct.
            string sqlCommand = sql;
			sqlCommand = DBManager.dbHelper.PrepareWhereClause(sqlCommand);
			sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;


                // prepare parameters
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mp in dbParams)
                    {
                        var dbp = command.CreateParameter();
                        dbp.ParameterName = mp.Name;
                        dbp.DbType = mp.ParamType;
                        dbp.Value = mp.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbp);
                        command.Parameters.Add(dbp);
                    }
                }

                List<SensorData> sensorDatas = new List<SensorData>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read() == true)
                    {
                        sensorDatas.Add(MapFromReader(dbReader));
                    }
                }
                return sensorDatas;

            }
        }

        public static SensorData SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for at most one row starting at offset 0, then returns that row or null when
            // the list is empty.
            List<SensorData> sensorDatas = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (sensorDatas != null && sensorDatas.Count > 0) return sensorDatas[0];
			else return null;
        }

		public static int Count(string sqlWhere, List<DbMapParameter> dbParams) {
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string qi = DBManager.IQC.ToString();
            // Uses the same prepared where clause as the select methods, so Count matches what
            // SelectAllWhere would return for the same input.
            string sqlCommand = "SELECT count(*) FROM " + qi + TableName + qi + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
				command.CommandText = sqlCommand;

				// prepare parameters
				if (dbParams != null && dbParams.Count > 0) {
					foreach (DbMapParameter mp in dbParams) {
						var dbp = command.CreateParameter();
						dbp.ParameterName = mp.Name;
						dbp.DbType = mp.ParamType;
						dbp.Value = mp.Value;
						DBManager.dbHelper.PrepareParameter(ref dbp);
						command.Parameters.Add(dbp);
					}
				}
				// Convert.ToInt32 accepts the provider's integer type for count(*), including a
				// 64-bit result, as long as it fits in an int.
				int count = Convert.ToInt32(command.ExecuteScalar());

				return count;
			}
		}

		public static int Delete(SensorData objSensorData) {
			string qi = DBManager.IQC.ToString();
			// Deletes by the object's Id; the object itself keeps its values after the call.
			string sqlCommand = "DELETE FROM " + qi + TableName + qi + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
				command.CommandText = sqlCommand;

				DbParameter dbParam;
				dbParam = command.CreateParameter();
				dbParam.DbType = DbType.Int32;
				dbParam.ParameterName = "par_Id";
				dbParam.Value = objSensorData.Id;
				command.Parameters.Add(dbParam);

				// Returns the number of rows deleted, which is 0 when the Id has no row.
				return command.ExecuteNonQuery();
			}
		}

		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams) {
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string qi = DBManager.IQC.ToString();
			string sqlCommand = "DELETE FROM " + qi + TableName + qi + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
				command.CommandText = sqlCommand;

				// prepare parameters
				if (dbParams != null && dbParams.Count > 0) {
					foreach (DbMapParameter mp in dbParams) {
						var dbp = command.CreateParameter();
						dbp.ParameterName = mp.Name;
						dbp.DbType = mp.ParamType;
						dbp.Value = mp.Value;
						DBManager.dbHelper.PrepareParameter(ref dbp);
						command.Parameters.Add(dbp);
					}
				}

				// A broad or empty where clause can remove many rows; the return value reports how
				// many.
				int nRowsAffected = Convert.ToInt32(command.ExecuteNonQuery());

				return nRowsAffected;
			}
		}

		/// <summary>
		/// Columns are read by position: a query that returns them in another order would map
		/// values to the wrong properties. Any NULL column leaves that property at the default from
		/// the constructor.
		/// </summary>
		public static SensorData MapFromReader(DbDataReader dbReader)
		{
			SensorData sensorData = new SensorData();
			if (!dbReader.IsDBNull(0)) sensorData.Id = dbReader.GetInt32(0);
			if (!dbReader.IsDBNull(1)) sensorData.ConnectedPlaceId = dbReader.GetInt32(1);
			// The integer is cast straight to the enum, so unknown codes survive as unnamed enum
			// values.
			if (!dbReader.IsDBNull(2)) sensorData.MeasuringQuantity = (PelmeRia.MeasuringQuantities)dbReader.GetInt32(2);
			if (!dbReader.IsDBNull(3)) sensorData.Timestamp = dbReader.GetDateTime(3);
			// Convert.ToSingle accepts float, double or decimal columns, and narrowing to float
			// can lose precision on wider types.
			if (!dbReader.IsDBNull(4)) sensorData.Value =  Convert.ToSingle(dbReader.GetValue(4));
			// Convert.ToBoolean accepts a boolean or numeric column value, where any nonzero
			// number becomes true.
			if (!dbReader.IsDBNull(5)) sensorData.IsInterval = Convert.ToBoolean(dbReader.GetValue(5));
			// A NULL interval end in the database leaves the property at its default rather than
			// failing.
			if (!dbReader.IsDBNull(6)) sensorData.IntervalEnd = dbReader.GetDateTime(6);
			if (!dbReader.IsDBNull(7)) sensorData.VariableId = dbReader.GetInt32(7);
			return sensorData;
		}

		/// <summary>
		/// Adds the SensorData parameters to a sql-command.
		/// </summary>
		public static void AddParameters(FentevoCommand command, SensorData objSensorData) {
			// The p1_ to p7_ parameter names are the ones the stored insert and update fragments
			// are expected to use; Id is bound elsewhere or comes back from the insert.
			var dbp = command.CreateParameter();
			dbp.ParameterName = "p1_ConnectedPlaceId";
			dbp.DbType = DbType.Int32;
			dbp.Value = objSensorData.ConnectedPlaceId;
			DBManager.dbHelper.PrepareParameter(ref dbp);
			command.Parameters.Add(dbp);

			dbp = command.CreateParameter();
			dbp.ParameterName = "p2_MeasuringQuantity";
			dbp.DbType = DbType.Int32;
			// The enum is bound under DbType.Int32, matching the GetInt32 read in MapFromReader.
			dbp.Value = objSensorData.MeasuringQuantity;
			DBManager.dbHelper.PrepareParameter(ref dbp);
			command.Parameters.Add(dbp);

			dbp = command.CreateParameter();
			dbp.ParameterName = "p3_Timestamp";
			// Date and boolean types come from DBManager rather than fixed DbType values, so the
			// database configuration decides how these columns are sent.
			dbp.DbType = DBManager.DbDateType;
			dbp.Value = objSensorData.Timestamp;
			DBManager.dbHelper.PrepareParameter(ref dbp);
			command.Parameters.Add(dbp);

			dbp = command.CreateParameter();
			dbp.ParameterName = "p4_Value";
			dbp.DbType = DbType.Single;
			dbp.Value = objSensorData.Value;
			DBManager.dbHelper.PrepareParameter(ref dbp);
			command.Parameters.Add(dbp);

			dbp = command.CreateParameter();
			dbp.ParameterName = "p5_IsInterval";
			dbp.DbType = DBManager.DbBoolType;
			dbp.Value = objSensorData.IsInterval;
			DBManager.dbHelper.PrepareParameter(ref dbp);
			command.Parameters.Add(dbp);

			dbp = command.CreateParameter();
			dbp.ParameterName = "p6_IntervalEnd";
			dbp.DbType = DBManager.DbDateType;
			// Bound on every write whatever IsInterval holds, so the column always receives the
			// object's current IntervalEnd.
			dbp.Value = objSensorData.IntervalEnd;
			DBManager.dbHelper.PrepareParameter(ref dbp);
			command.Parameters.Add(dbp);

			dbp = command.CreateParameter();
			dbp.ParameterName = "p7_VariableId";
			dbp.DbType = DbType.Int32;
			dbp.Value = objSensorData.VariableId;
			DBManager.dbHelper.PrepareParameter(ref dbp);
			command.Parameters.Add(dbp);

		}
	}
}
