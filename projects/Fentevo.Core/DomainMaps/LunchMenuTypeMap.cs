/*
 * Stores and loads LunchMenuType objects in one database table using SQL assembled from strings.
 * The table name and column fragments sit in static fields that SetSQLs fills. Until SetSQLs runs
 * they are empty and every statement is malformed; because they are static, all callers share
 * them. Each operation builds its SQL and creates a FentevoCommand from DBManager.dbHelper. It
 * then binds parameters (par_Id for the key, p1_Name through AddParameters, and any caller
 * DbMapParameter list), executes, and turns each row into an object through MapFromReader. The
 * where-clause and paged queries all pass their SQL through the helper's PrepareWhereClause and
 * AddOffsetLimitClauses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain.Lunch;
using Fentevo.DomainMapper;
using log4net;
namespace Fentevo.DomainMaps
{
    public class LunchMenuTypeMap
    {
		/// <summary>
		/// These fragments are spliced in exactly as given. InsertProperties follows the quoted
		/// table name directly, and PrimaryKeyWhereClause follows the table name or
		/// UpdateProperties with no separator, so each must bring its own leading space. The key
		/// clause must use the par_Id placeholder.
		/// </summary>
		protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Public so other code can reuse the column list. MapFromReader reads by position, so this
        /// list must put Id first and Name second.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

		/// <summary>
		/// Must be called before any other method. Calling it again replaces the fragments for
		/// every caller at once, since the fields are static.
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
		/// Prefixes the alias to the first column and after each ", " separator. For example,
		/// SelectProperties "Id, Name" with alias "m" gives "m.Id, m.Name". Columns separated any
		/// other way, such as a comma with no space, get no prefix after the first.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
        {
            string retVal = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return retVal;
        }


        /// <summary>
        /// Insert row in the database.
        /// </summary>
		public static int Insert(LunchMenuType objLunchMenuType)
        {
            // DBManager.IQC is placed on both sides of the table name to quote it.
            // InsertProperties must hold the column list and a VALUES part that uses the p1_Name
            // placeholder bound by AddParameters.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                AddParameters(cmd, objLunchMenuType);
                // ExecuteInsert takes the type along with the command and returns the new key. The
                // key is written back into the object, so the caller's instance carries its Id as
                // well as the return value.
                objLunchMenuType.Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(LunchMenuType));
            }
            
            return objLunchMenuType.Id;
        }

        /// <summary>
        /// Update object in the database.
        /// </summary>
		public static int Update(LunchMenuType objLunchMenuType)
        {
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                // par_Id feeds PrimaryKeyWhereClause and is bound before AddParameters adds
                // p1_Name for the SET list. One command therefore carries both the key and the new
                // value.
                DbParameter pId = cmd.CreateParameter();
                pId.DbType = DbType.Int32;
                pId.ParameterName = "par_Id";
                pId.Value = objLunchMenuType.Id;
                cmd.Parameters.Add(pId);
                AddParameters(cmd, objLunchMenuType);

                // Returns the number of affected rows; 0 means no row had this Id and nothing was
                // written.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Select one record.
        /// </summary>
		public static LunchMenuType Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                DbParameter pId = cmd.CreateParameter();

                pId.DbType = DbType.Int32;
                pId.ParameterName = "par_Id";
                pId.Value = id;
                cmd.Parameters.Add(pId);

                // This empty instance never reaches the caller: a found row replaces it, and a
                // missing row returns null.
                LunchMenuType retObj = new LunchMenuType();
                // SingleRow asks the provider for one row, and the code reads at most one, so only
                // the first match is mapped.
                using (DbDataReader dbReader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                    {
                        retObj = MapFromReader(dbReader);
                    }
                    else
                    {
                        return (null);
                    }
                }

                return retObj;
            }
        }

        /// <summary>
        /// Select all records.
        /// </summary>
        public static List<LunchMenuType> SelectAll()
        {
            // Passes no clause and no parameters, so every row in the table is returned.
            return SelectAll(null, null);
        }
		public static List<LunchMenuType> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {

            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC; ;

            // cacheWhereClause is appended verbatim after one space and does not go through
            // PrepareWhereClause, so it must carry its own WHERE keyword. An empty string only
            // adds a trailing space.
            if (cacheWhereClause != null)
                sql = $"{sql} {cacheWhereClause}";

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        // Each DbMapParameter is copied into a provider parameter and run through
                        // PrepareParameter before being added. Its name must match a placeholder
                        // in the clause.
                        DbParameter pWhere = cmd.CreateParameter();
                        pWhere.ParameterName = p.Name;
                        pWhere.DbType = p.ParamType;
                        pWhere.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref pWhere);
                        cmd.Parameters.Add(pWhere);
                    }
                }

                // CommandText is assigned after binding; the text is only used when ExecuteReader
                // runs.
                cmd.CommandText = sql;
				var retVal = new List<LunchMenuType>();
                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    // No rows leaves the list empty rather than null, since Read returns false at
                    // once.
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        retVal.Add(MapFromReader(dbReader));
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// Select record(s) by custom WHERE clause(with all columns).
        /// </summary>
        /// <param name="sqlWhere">'WHERE' should not be included, since is generated, but needs to be specified in place.</param>
		public static List<LunchMenuType> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset. How 0 is treated is decided by
            // AddOffsetLimitClauses.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
		/// Select record(s) by custom WHERE clause(with all columns) and apply the limit and offset.
        /// </summary>
        /// <param name="sqlWhere">'WHERE' should not be included, since is generated, but needs to be specified in place.</param>
		public static List<LunchMenuType> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The helper's output, not the raw argument, is placed after the table name and one
            // space.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // Limit and offset are applied as text to the finished statement, after the where
            // clause.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        DbParameter pWhere = cmd.CreateParameter();
                        pWhere.ParameterName = p.Name;
                        pWhere.DbType = p.ParamType;
                        pWhere.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref pWhere);
                        cmd.Parameters.Add(pWhere);
                    }
                }

				var retVal = new List<LunchMenuType>();
                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        retVal.Add(MapFromReader(dbReader));
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// Select record(s) by custom SQL(with all columns).
        /// </summary>
		public static List<LunchMenuType> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            // Passes 0 for limit and offset, the same as SelectAllWhere does.
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
		/// Select all record(s) by custom SQL(with all columns) and apply limit and offset clause to the SQL. 
        /// </summary>
		public static List<LunchMenuType> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // Here the whole statement comes from the caller, so its select list must put Id and
            // Name at positions 0 and 1 for MapFromReader. The full text still goes through
            // PrepareWhereClause and the limit/offset rewrite.
            string s = sql;

            s = DBManager.dbHelper.PrepareWhereClause(s);
            s = DBManager.dbHelper.AddOffsetLimitClauses(s, limit, offset);

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = s;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        DbParameter pWhere = cmd.CreateParameter();
                        pWhere.ParameterName = p.Name;
                        pWhere.DbType = p.ParamType;
                        pWhere.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref pWhere);
                        cmd.Parameters.Add(pWhere);
                    }
                }

				var retVal = new List<LunchMenuType>();
                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        retVal.Add(MapFromReader(dbReader));
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// Select one record by custom WHERE clause(with all columns).
        /// </summary>
        /// <param name="sqlWhere">'WHERE' should not be included, since is generated, but needs to be specified in place.</param>
		public static LunchMenuType SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests one row at offset 0 and returns it, or null when nothing matches. No ORDER
            // BY is added here, so with several matches the caller's clause decides which row
            // comes back.
            var retVal = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (retVal != null && retVal.Count > 0)
                return retVal[0];
            else
                return null;
        }

        /// <summary>
        /// Get COUNT(*) of rows by WHERE clause.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        DbParameter pWhere = cmd.CreateParameter();
                        pWhere.ParameterName = p.Name;
                        pWhere.DbType = p.ParamType;
                        pWhere.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref pWhere);
                        cmd.Parameters.Add(pWhere);
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // such as a 64-bit integer. It throws if the value exceeds Int32.
                int count = Convert.ToInt32(cmd.ExecuteScalar());
                return count;
            }
        }


        /// <summary>
        /// Delete row in the database.
        /// </summary>
		public static int Delete(LunchMenuType objLunchMenuType)
        {
            // Only the object's Id is used; its other properties are ignored.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                DbParameter pId = cmd.CreateParameter();

                pId.DbType = DbType.Int32;
                pId.ParameterName = "par_Id";
                pId.Value = objLunchMenuType.Id;
                cmd.Parameters.Add(pId);

                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Delete rows by WHERE clause.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // The prepared clause is the only filter. If PrepareWhereClause yields an empty
            // string, the DELETE has no condition and removes every row in the table.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        DbParameter pWhere = cmd.CreateParameter();
                        pWhere.ParameterName = p.Name;
                        pWhere.DbType = p.ParamType;
                        pWhere.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref pWhere);
                        cmd.Parameters.Add(pWhere);
                    }
                }

                // The result is the number of rows removed.
                int deleted = Convert.ToInt32(cmd.ExecuteNonQuery());
                return deleted;
            }
        }

        /// <summary>
        /// Use dbReader data and create a LunchMenuType instance.
        /// </summary>
		public static LunchMenuType MapFromReader(DbDataReader dbReader)
        {
            // Reads by ordinal, not by column name, so the select list order matters. A NULL
            // column leaves the property at its default instead of throwing.
            var retVal = new LunchMenuType();
            if (!dbReader.IsDBNull(0)) retVal.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) retVal.Name = dbReader.GetString(1);	
            return retVal;
        }

        /// <summary>
        /// Add paramters (one by one) from protrected object.
        /// </summary>
        public static void AddParameters(FentevoCommand command, LunchMenuType objLunchMenuType)
        {
            DbParameter pName = command.CreateParameter();
            pName.ParameterName = "p1_Name"; pName.DbType = System.Data.DbType.String; 
			// A null Name is sent as DBNull.Value, which is how ADO.NET passes SQL NULL. The name
			// p1_Name must match the placeholder in both InsertProperties and UpdateProperties.
			if (objLunchMenuType.Name != null)
				pName.Value = objLunchMenuType.Name;
            else
                pName.Value = DBNull.Value;

            // PrepareParameter takes the parameter by ref and may replace it, so it runs before
            // the Add.
            DBManager.dbHelper.PrepareParameter(ref pName);
            command.Parameters.Add(pName);
		}
    }
}
