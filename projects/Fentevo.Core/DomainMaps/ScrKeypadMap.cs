/*
 * Maps ScrKeypad objects to and from rows of one table, using ADO.NET commands created by
 * DBManager.dbHelper. SetSQLs stores the table name and SQL fragments in static fields, and every
 * query method concatenates those fields into its statement, so SetSQLs has to run before any of
 * them. Insert and Update bind the object's values through AddParameters. Reads hand each row to
 * MapFromReader, which reads columns by position. The where-based methods copy caller-supplied
 * DbMapParameter values into the command by name and type, and the sliced and single-row variants
 * pass limit and offset to the helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Fentevo.Domain;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using static log4net.Appender.RollingFileAppender;

namespace Fentevo.DomainMaps {
	/// <summary>
	/// Every member is static, so one SetSQLs call configures the mapper for all callers in the
	/// process at once.
	/// </summary>
	public class ScrKeypadMap {
		/// <summary>
		/// Appended straight after the closing quote of the table name with no space, so it must
		/// supply everything that follows the table name in the INSERT statement.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		/// <summary>
		/// The column order here has to match the ordinals in MapFromReader: 0 Id, 1 Deleted, 2
		/// KeypadName, 3 DisplayRes.
		/// </summary>
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		/// <summary>
		/// Appended with no separator after the table name or the SET list; Select, Update and
		/// Delete bind only par_Id for it, so the clause has to use that parameter.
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
            // Until this runs every fragment is an empty string, so Select, for example, would
            // send SELECT with no column list and an empty quoted table name.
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
			// The alias goes in front of the first column and after each ", " separator, e.g. "Id,
			// Deleted" with alias "k" gives "k.Id, k.Deleted"; columns joined by a bare comma
			// would not get the prefix.
			string selectPropertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return selectPropertiesWithAlias;
		}

		/// <summary>
		/// Inserts a ScrKeypad object and sets it's Id as identity field From the database
		/// </summary>
		public static int Insert(ScrKeypad objScrKeypad) {
			// The identifier quote character goes on both sides of the table name, so table names
			// with reserved words or odd characters still parse.
			string qi = DBManager.IQC.ToString();
			string sqlCommand = "INSERT INTO " + qi + TableName + qi + InsertProperties;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
				command.CommandText = sqlCommand;

				AddParameters(command, objScrKeypad);
				// The value that ExecuteInsert returns is written back into the object, so the
				// caller's instance carries its new Id as well as the return value.
				objScrKeypad.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ScrKeypad));
			}

			return objScrKeypad.Id;
		}

		
		public static int Update(ScrKeypad objScrKeypad) {			
			string qi = DBManager.IQC.ToString();
			string sqlCommand = "UPDATE " + qi + TableName + qi + " SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
				command.CommandText = sqlCommand;
				DbParameter dbParam;
				dbParam = command.CreateParameter();
				dbParam.DbType = DbType.Int32;
				dbParam.ParameterName = "par_Id";
				// The key comes from the object itself, so an object that has never been inserted
				// updates whatever row matches its current Id, and zero rows if none match.
				dbParam.Value = objScrKeypad.Id;
				command.Parameters.Add(dbParam);

				// Adds p1 to p3 after par_Id; Id is not among them, so the key can only be changed
				// through this parameter.
				AddParameters(command, objScrKeypad);

				return command.ExecuteNonQuery();
			}
		}


		/// <summary>
		/// Selects a single ScrKeypad object from the database
		/// </summary>
		public static ScrKeypad Select(int id) {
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

				ScrKeypad scrKeypad = new ScrKeypad();

				// SingleRow lets the provider stop after the first row, which is enough for a
				// primary-key lookup.
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow)) {

					// With no matching row the method returns null rather than the empty object
					// created above.
					if (dbReader.HasRows && dbReader.Read() == true) {
						scrKeypad = MapFromReader(dbReader);
					} else
						return null;
				}

				return scrKeypad;
			}
		}

		public static List<ScrKeypad> SelectAll(bool includeDeleted) {
			// Passes null for both the clause and the parameters, so only the Deleted filter, if
			// any, is applied.
			return SelectAll(includeDeleted, null, null);
		}

		/// <summary>
		/// When includeDeleted is false, a Deleted condition is added after cacheWhereClause,
		/// joined to it with "and".
		/// </summary>
		public static List<ScrKeypad> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
			string qi = DBManager.IQC.ToString();
			string sqlCommand = "SELECT " + SelectProperties + " FROM " + qi + TableName + qi;
			// The clause is appended verbatim after a space, so a non-null cacheWhereClause has to
			// start with its own WHERE keyword.
			if (cacheWhereClause != null) sqlCommand = sqlCommand + " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
				if (includeDeleted == false) {
					// A null or blank clause gets " where Deleted=" followed by DbParamChar and
					// "deleted"; a clause such as "where KeypadName=x" becomes "where KeypadName=x
					// and Deleted=" plus the parameter, which is bound to false below.
					sqlCommand = sqlCommand + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					var dbp = command.CreateParameter();
					dbp.ParameterName = "deleted";
					dbp.DbType = DbType.Boolean;
					dbp.Value = false;
					DBManager.dbHelper.PrepareParameter(ref dbp);
					command.Parameters.Add(dbp);
				}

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
				// Assigned only here because the Deleted condition may have been appended inside
				// the using block.
				command.CommandText = sqlCommand;
				
				List<ScrKeypad> scrKeypads = new List<ScrKeypad>();
				using (DbDataReader dbReader = command.ExecuteReader()) {
					// Read returns false after the last row, which ends the loop; an empty result
					// gives an empty list, not null.
					while (dbReader.HasRows && dbReader.Read() == true) {
						scrKeypads.Add(MapFromReader(dbReader));
					}
				}
				return scrKeypads;
			}
		}
		
		 
		public static List<ScrKeypad> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams) {
			// Passes limit and offset as 0; the helper's handling of zeros decides whether any
			// clause is added.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		public static List<ScrKeypad> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset) {
			// The helper's output replaces the caller's text before it is appended after the table
			// name.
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

				List<ScrKeypad> scrKeypads = new List<ScrKeypad>();
				using (DbDataReader dbReader = command.ExecuteReader()) {
					while (dbReader.HasRows && dbReader.Read() == true) {
						scrKeypads.Add(MapFromReader(dbReader));
					}
				}
				return scrKeypads;
			}
		}

		public static List<ScrKeypad> SelectAllCustom(string sql, List<DbMapParameter> dbParams) {
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<ScrKeypad> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // sql is a complete statement, not a clause, so its column list must follow
            // MapFromReader's ordinal order.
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

                List<ScrKeypad> scrKeypads = new List<ScrKeypad>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read() == true)
                    {
                        scrKeypads.Add(MapFromReader(dbReader));
                    }
                }
                return scrKeypads;

            }
        }

        public static ScrKeypad SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests one row at offset 0 and returns it, or null when nothing matches.
            List<ScrKeypad> scrKeypads = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (scrKeypads != null && scrKeypads.Count > 0) return scrKeypads[0];
			else return null;
        }

		public static int Count(string sqlWhere, List<DbMapParameter> dbParams) {
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string qi = DBManager.IQC.ToString();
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
				// Convert.ToInt32 accepts whatever integer type the provider returns for count(*),
				// such as a 64-bit value, provided it fits in an int.
				int count = Convert.ToInt32(command.ExecuteScalar());

				return count;
			}
		}

		public static int Delete(ScrKeypad objScrKeypad) {
			string qi = DBManager.IQC.ToString();
			// This removes the row outright; it does not set the Deleted column that SelectAll
			// filters on.
			string sqlCommand = "DELETE FROM " + qi + TableName + qi + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
				command.CommandText = sqlCommand;

				DbParameter dbParam;
				dbParam = command.CreateParameter();
				dbParam.DbType = DbType.Int32;
				dbParam.ParameterName = "par_Id";
				dbParam.Value = objScrKeypad.Id;
				command.Parameters.Add(dbParam);

				// Returns the number of rows removed, which is 0 when no row has that Id.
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

				// Returns the number of affected rows; a clause that matches everything empties
				// the table.
				int nRowsAffected = Convert.ToInt32(command.ExecuteNonQuery());

				return nRowsAffected;
			}
		}

		/// <summary>
		/// Reads by ordinal, not by column name, so it works with any query whose first four
		/// columns follow SelectProperties' order; a NULL column leaves that property at its
		/// default value.
		/// </summary>
		public static ScrKeypad MapFromReader(DbDataReader dbReader)
		{
			ScrKeypad scrKeypad = new ScrKeypad();
			if (!dbReader.IsDBNull(0)) scrKeypad.Id = dbReader.GetInt32(0);
			// Convert.ToBoolean handles both boolean and numeric storage, where any nonzero number
			// reads as true.
			if (!dbReader.IsDBNull(1)) scrKeypad.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2)) scrKeypad.KeypadName = dbReader.GetString(2);
			// The stored integer is cast directly to the enum, so values with no named member are
			// kept unchanged.
			if (!dbReader.IsDBNull(3)) scrKeypad.DisplayRes = (PelmeRia.ScreenResoluton)dbReader.GetInt32(3);
			return scrKeypad;
		}

		/// <summary>
		/// Adds the ScrKeypad parameters to a sql-command.
		/// </summary>
		public static void AddParameters(FentevoCommand command, ScrKeypad objScrKeypad) {
			// The names p1_ to p3_ are the ones the insert and update fragments refer to; Id is
			// not bound here, because Insert gets it from the database and Update binds it
			// separately.
			var dbp = command.CreateParameter();
			dbp.ParameterName = "p1_Deleted";
			dbp.DbType = DBManager.DbBoolType;
			dbp.Value = objScrKeypad.Deleted;
			DBManager.dbHelper.PrepareParameter(ref dbp);
			command.Parameters.Add(dbp);

			dbp = command.CreateParameter();
			dbp.ParameterName = "p2_KeypadName";
			dbp.DbType = DbType.String;
			// A null name is sent as DBNull.Value so that the column receives SQL NULL.
			dbp.Value = (objScrKeypad.KeypadName == null ? (object)DBNull.Value : objScrKeypad.KeypadName);
			DBManager.dbHelper.PrepareParameter(ref dbp);
			command.Parameters.Add(dbp);

			dbp = command.CreateParameter();
			dbp.ParameterName = "p3_DisplayRes";
			dbp.DbType = DbType.Int32;
			// The enum value is bound with DbType.Int32 and is read back in MapFromReader with
			// GetInt32.
			dbp.Value = objScrKeypad.DisplayRes;
			DBManager.dbHelper.PrepareParameter(ref dbp);
			command.Parameters.Add(dbp);

		}
	}
}
