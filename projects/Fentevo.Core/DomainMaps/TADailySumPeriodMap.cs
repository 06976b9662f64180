/*
 * Maps TADailySumPeriod objects to rows of one database table through static methods that build
 * SQL text from five fragments held in static fields and bind values as command parameters.
 * SetSQLs must run before any other method, because until then every fragment is empty and the
 * commands have no table name or column lists. Writes go through AddParameters for the four data
 * columns, with the Id bound separately as par_Id. Reads go through MapFromReader, which takes
 * columns by position. Every command comes from DBManager.dbHelper and is disposed by a using
 * block before its method returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.Domain.TA;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// Holds no instance state. The fragments are static, so one SetSQLs call configures every
	/// caller, and a later call replaces all five for every caller.
	/// </summary>
	public class TADailySumPeriodMap
	{
		/// <summary>
		/// Appended straight after the closing IQC of the table name in Insert, with no space
		/// added. It has to carry its own leading space, the column list and the values part naming
		/// the p1_ to p4_ parameters that AddParameters creates.
		/// </summary>
		protected static string InsertProperties = String.Empty;
		/// <summary>
		/// Column list for every SELECT built here. MapFromReader reads ordinals 0 to 4, so it must
		/// list Id, UserId, TADailySumSettingId, DateFrom and DateTo in that order.
		/// </summary>
		public static string SelectProperties { get; private set; } = String.Empty;
		protected static string UpdateProperties = String.Empty;
		/// <summary>
		/// Used by Update, Select and Delete, which all bind the Id as par_Id, so the clause must
		/// refer to that name. It is appended directly after the table name and must supply its own
		/// leading space.
		/// </summary>
		protected static string PrimaryKeyWhereClause = String.Empty;
		protected static string TableName = String.Empty;

		/// <summary>
		/// Sets all five fragments at once. Nothing here checks the arguments, so a bad fragment
		/// only shows up when a command built from it runs.
		/// </summary>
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
			// Prefixes the first column and every column after a ", " separator. With
			// SelectProperties "Id, UserId" and alias "t" the result is "t.Id, t.UserId"; a column
			// joined by a comma with no space would get no prefix.
			string select = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return select;
		}
        
		/// <summary>
		/// Returns the new Id that ExecuteInsert reports and also writes it back onto the passed
		/// object, so the caller's instance carries the key of the stored row.
		/// </summary>
		public static int Insert(TADailySumPeriod objTADailySumPeriod)
		{
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				AddParameters(command, objTADailySumPeriod);

				// execute the command
				objTADailySumPeriod.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TADailySumPeriod));
			}
			return objTADailySumPeriod.Id;
		}

        /// <summary>
        /// Rewrites the four data columns of the row whose Id matches the object's Id. It returns
        /// the affected row count from ExecuteNonQuery, so 0 means no row had that Id.
        /// </summary>
        public static int Update(TADailySumPeriod objTADailySumPeriod)
        {
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // Id
                DbParameter p = command.CreateParameter();
                // par_Id is added before the four data parameters, and its name must match the one
                // used in PrimaryKeyWhereClause.
                p.DbType = DbType.Int32;
                p.ParameterName = "par_Id";
                p.Value = objTADailySumPeriod.Id;
                command.Parameters.Add(p);

                AddParameters(command, objTADailySumPeriod);

                // execute the command
                return command.ExecuteNonQuery();
            }
        }

		/// <summary>
		/// Returns null when no row has the Id; otherwise it returns a freshly mapped object.
		/// </summary>
		public static TADailySumPeriod Select(int id)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				// Id
				DbParameter p = command.CreateParameter();
				p.DbType = DbType.Int32;
				p.ParameterName = "par_Id";
				p.Value = id;
				command.Parameters.Add(p);

				// This default instance is either replaced by MapFromReader or dropped by the
				// early null return, so callers never receive it.
				TADailySumPeriod o = new TADailySumPeriod();

				// SingleRow lets the provider stop after one row, since only the first row is
				// mapped.
				using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					if (reader.HasRows && reader.Read())
						o = MapFromReader(reader);
					else
						return null;
				}
				return o;
			}
		}

		public static List<TADailySumPeriod> SelectAll()
		{
			return SelectAll(null,null);
		}

		/// <summary>
		/// The clause is appended after one space exactly as given, without going through
		/// PrepareWhereClause. A null clause leaves the query unfiltered, so every row is returned.
		/// </summary>
		public static List<TADailySumPeriod> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			
			if (cacheWhereClause != null) sql += " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{

				// Each DbMapParameter becomes a provider parameter with its name, type and value
				// copied and then passed through PrepareParameter. A null or empty list adds none.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbMapParam in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = dbMapParam.Name;
						dbParam.DbType = dbMapParam.ParamType;
						dbParam.Value = dbMapParam.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}

				command.CommandText = sql;

				List<TADailySumPeriod> list = new List<TADailySumPeriod>();

				using (DbDataReader reader = command.ExecuteReader())
				{
					// An empty result ends the loop at once, and the method returns an empty list,
					// not null.
					while (reader.HasRows && reader.Read())
					{
						list.Add(MapFromReader(reader));
					}
				}

				return list;
			}
		}

        public static List<TADailySumPeriod> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset, leaving AddOffsetLimitClauses to decide what
            // that means for the query.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<TADailySumPeriod> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The where text goes through PrepareWhereClause before it is appended after one
            // space, so callers must pass the clause in the form that helper expects.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // Limit and offset are handed to the helper only after the where text is in place, so
            // they apply to the complete filtered statement.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbMapParam.Name;
                        dbParam.DbType = dbMapParam.ParamType;
                        dbParam.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                List<TADailySumPeriod> list = new List<TADailySumPeriod>();

                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                    {
                        list.Add(MapFromReader(reader));
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Selects TADailySumPeriod of the SQL argument.
        /// </summary>
        /// <param name="sql">A SELECT query, only TADailySumPeriod related columns are mapped.</param>
        /// <returns></returns>
        public static List<TADailySumPeriod> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            // Uses the same zero limit and offset as SelectAllWhere, but here the caller supplies
            // the whole statement.
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Selects TADailySumPeriod of the SQL argument.
        /// </summary>
        /// <param name="sql">A SELECT query, only TADailySumPeriod related columns are mapped.</param>
        /// <returns></returns>
        public static List<TADailySumPeriod> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string prepSql = sql;
            // The whole statement, not just a where clause, goes through PrepareWhereClause. Its
            // first five columns must follow the MapFromReader order, because columns are read by
            // position only.
            prepSql = DBManager.dbHelper.PrepareWhereClause(prepSql);

            prepSql = DBManager.dbHelper.AddOffsetLimitClauses(prepSql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = prepSql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbMapParam.Name;
                        dbParam.DbType = dbMapParam.ParamType;
                        dbParam.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                List<TADailySumPeriod> list = new List<TADailySumPeriod>();

                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                    {
                        list.Add(MapFromReader(reader));
                    }
                }

                return list;
            }
        }

        public static TADailySumPeriod SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for a limit of 1 at offset 0 and takes the first row, returning null when the
            // list is empty.
            List<TADailySumPeriod> sl = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (sl != null && sl.Count > 0)
                return sl[0];
            return null;
        }

        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
            
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbMapParam.Name;
                        dbParam.DbType = dbMapParam.ParamType;
                        dbParam.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // such as a 64-bit value, and narrows it to int.
                int typeCount = Convert.ToInt32(command.ExecuteScalar());

                return typeCount;
            }
        }

		/// <summary>
		/// Deletes by the object's Id only and ignores its other fields. The return value is the
		/// number of rows removed.
		/// </summary>
		public static int Delete(TADailySumPeriod objTADailySumPeriod)
		{
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				// Id
				DbParameter p = command.CreateParameter();
				p.DbType = DbType.Int32;
				p.ParameterName = "par_Id";
				p.Value = objTADailySumPeriod.Id;
				command.Parameters.Add(p);

				return command.ExecuteNonQuery();
			}
		}

        /// <summary>
        /// Deletes every row the prepared clause matches and returns how many went. The dbParams
        /// argument is optional, for clauses that need no values.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
            
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbMapParam.Name;
                        dbParam.DbType = dbMapParam.ParamType;
                        dbParam.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                // ExecuteNonQuery already returns an int, so the conversion leaves the affected
                // row count unchanged.
                int count = Convert.ToInt32(command.ExecuteNonQuery());

                return count;
            }
        }

		#region Other

		/// <summary>
		/// Map object from DbDataReader reader
		/// </summary>
		/// <param name="dbReader">DbReader</param>
		/// <returns>Mapped object</returns>
		public static TADailySumPeriod MapFromReader(DbDataReader dbReader)
		{

			TADailySumPeriod objTADailySumPeriod = new TADailySumPeriod();

			// Each column is checked for DBNull first. A null column leaves the property at
			// whatever a new TADailySumPeriod holds, instead of making GetInt32 or GetDateTime
			// throw.
			if (!dbReader.IsDBNull(0))
				objTADailySumPeriod.Id = dbReader.GetInt32(0);
			if (!dbReader.IsDBNull(1))
				objTADailySumPeriod.UserId = dbReader.GetInt32(1);
			if (!dbReader.IsDBNull(2))
				objTADailySumPeriod.TADailySumSettingId = dbReader.GetInt32(2);
			if (!dbReader.IsDBNull(3))
				objTADailySumPeriod.DateFrom = dbReader.GetDateTime(3);
			if (!dbReader.IsDBNull(4))
				objTADailySumPeriod.DateTo = dbReader.GetDateTime(4);

			return objTADailySumPeriod;
		}


		/// <summary>
		/// Add parameters to query
		/// </summary>
		/// <param name="command">DbCommand</param>
		/// <param name="objTADailySumPeriod">Object TADailySumPeriod </param>
		public static void AddParameters(FentevoCommand command, TADailySumPeriod objTADailySumPeriod)
		{

			// UserId
			DbParameter p1 = command.CreateParameter();
			// Parameter names here must match the placeholders in InsertProperties and
			// UpdateProperties. Id is not added, so Insert binds no key and takes it from
			// ExecuteInsert, while Update binds it separately.
			p1.ParameterName = "p1_UserId";
			p1.DbType = DbType.Int32;
			p1.Value = objTADailySumPeriod.UserId;
			DBManager.dbHelper.PrepareParameter(ref p1);
			command.Parameters.Add(p1);

			// TADailySumSettingId
			DbParameter p2 = command.CreateParameter();
			p2.ParameterName = "p2_TADailySumSettingId";
			p2.DbType = DbType.Int32;
			p2.Value = objTADailySumPeriod.TADailySumSettingId;
			DBManager.dbHelper.PrepareParameter(ref p2);
			command.Parameters.Add(p2);

			// DateFrom
			DbParameter p3 = command.CreateParameter();
			p3.ParameterName = "p3_DateFrom";
			// Both date parameters take their type from DBManager.DbDateType instead of a fixed
			// DbType, so the bound date type follows that setting.
			p3.DbType = DBManager.DbDateType;
			p3.Value = objTADailySumPeriod.DateFrom;
			DBManager.dbHelper.PrepareParameter(ref p3);
			command.Parameters.Add(p3);

			// DateTo
			DbParameter p4 = command.CreateParameter();
			p4.ParameterName = "p4_DateTo";
			p4.DbType = DBManager.DbDateType;
			p4.Value = objTADailySumPeriod.DateTo;
			DBManager.dbHelper.PrepareParameter(ref p4);
			command.Parameters.Add(p4);
		}
		#endregion
	}
}
