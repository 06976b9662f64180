/*
 * Stores and loads LunchPlaceData rows, each holding a place id, a timetable id and a Deleted flag
 * alongside its key. SetSQLs supplies the table name and SQL fragments as shared static strings,
 * and every other method depends on them having been set first. Writes bind the key as par_Id and
 * the three value columns through AddParameters. Reads map each row by position in MapFromReader.
 * Id and Deleted are always reached through a FentevoObject cast. Only the SelectAll overloads
 * filter out rows whose Deleted flag is set; every other query, count and delete sees all rows.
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
    public class LunchPlaceDataMap
    {
		/// <summary>
		/// Spliced in exactly as given. PrimaryKeyWhereClause is joined to the table name or
		/// UpdateProperties with no separator, so it needs a leading space and must use par_Id.
		/// </summary>
		protected static string InsertProperties = string.Empty;
        /// <summary>
        /// MapFromReader expects this list in the order Id, Deleted, PlaceId, TimetableId.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

		/// <summary>
		/// Must run before any query. Since the fields are static, a second call changes the SQL
		/// for every caller.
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
            // Adds the alias before the first column and after each ", ". For example, "Id,
            // Deleted, PlaceId, TimetableId" with alias "lp" becomes "lp.Id, lp.Deleted,
            // lp.PlaceId, lp.TimetableId".
            string retVal = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return retVal;
        }


        /// <summary>
        /// Insert row in the database.
        /// </summary>
		public static int Insert(LunchPlaceData objLunchPlaceData)
        {
            // InsertProperties must contain the column list and VALUES placeholders p1_Deleted,
            // p2_PlaceId and p3_TimetableId, matching the names AddParameters binds.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                // Binds the three value columns. The key returned by ExecuteInsert is then stored
                // on the object and returned.
                AddParameters(cmd, objLunchPlaceData);
                ((FentevoObject)objLunchPlaceData).Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(LunchPlaceData));
            }
            
            return ((FentevoObject)objLunchPlaceData).Id;
        }

        /// <summary>
        /// Update object in the database.
        /// </summary>
		public static int Update(LunchPlaceData objLunchPlaceData)
        {
            // UpdateProperties and PrimaryKeyWhereClause are concatenated directly, so the spacing
            // between them must come from the fragments themselves.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                DbParameter pId = cmd.CreateParameter();
                pId.DbType = DbType.Int32;
                pId.ParameterName = "par_Id";
                // Id and Deleted are read through the FentevoObject cast, the same way Insert and
                // MapFromReader reach them.
                pId.Value = ((FentevoObject)objLunchPlaceData).Id;
                cmd.Parameters.Add(pId);
                // Binds the Deleted flag along with both ids. Setting Deleted on the object and
                // calling Update is how the flag reaches the row, provided UpdateProperties uses
                // p1_Deleted.
                AddParameters(cmd, objLunchPlaceData);

                // Number of rows changed; 0 when no row has this Id.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Select one record.
        /// </summary>
		public static LunchPlaceData Select(int id)
        {
            // No Deleted filter is applied, so a soft-deleted row is still returned by its Id.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                DbParameter pId = cmd.CreateParameter();

                pId.DbType = DbType.Int32;
                pId.ParameterName = "par_Id";
                pId.Value = id;
                cmd.Parameters.Add(pId);

                // Replaced by MapFromReader when a row is found; never returned otherwise.
                LunchPlaceData retObj = new LunchPlaceData();
                using (DbDataReader dbReader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                    {
                        retObj = MapFromReader(dbReader);
                    }
                    else
                    {
                        // A missing Id yields null, not an empty object.
                        return (null);
                    }
                }

                return retObj;
            }
        }

        /// <summary>
        /// Select all records.
        /// </summary>
        public static List<LunchPlaceData> SelectAll(bool includeDeleted)
        {
            // With a single argument this overload is chosen, passing no extra clause or
            // parameters.
            return SelectAll(includeDeleted, null, null);
        }
		/// <summary>
		/// When includeDeleted is false, the soft-delete filter is appended after cacheWhereClause,
		/// joined to it with "and".
		/// </summary>
		public static List<LunchPlaceData> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {

            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC; ;

            // The clause is appended verbatim, so it must start with its own WHERE.
            if (cacheWhereClause != null)
                sql = $"{sql} {cacheWhereClause}";

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
				if (!includeDeleted)
				{
                    // For example, with includeDeleted false and a null clause, the SQL becomes
                    // "SELECT <columns> FROM <table> where Deleted=" followed by DbParamChar and
                    // "deleted". With the clause "where PlaceId=..." it becomes "... where
                    // PlaceId=... and Deleted=...". A whitespace-only clause is still appended but
                    // counts as absent, so "where" is chosen. Any clause given must end in a
                    // condition that "and" can extend.
                    sql = $"{sql} {(string.IsNullOrWhiteSpace(cacheWhereClause) ? "where" : "and")} Deleted={DBManager.DbParamChar}deleted";
					DbParameter pDeleted = cmd.CreateParameter();
                    // A dbParams entry also named deleted would be bound a second time on the same
                    // command.
                    pDeleted.ParameterName = "deleted";
					pDeleted.DbType = DbType.Boolean;
					// false keeps only rows that are not flagged as deleted.
					pDeleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref pDeleted);
                    cmd.Parameters.Add(pDeleted);
				}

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

                // Set only here because sql may still gain the Deleted suffix inside the using
                // block; assigning earlier would lose it.
                cmd.CommandText = sql;
				var retVal = new List<LunchPlaceData>();
                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    // No matching rows gives an empty list, never null.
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
		public static List<LunchPlaceData> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for limit and offset; AddOffsetLimitClauses decides what 0 means.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
		/// Select record(s) by custom WHERE clause(with all columns) and apply the limit and offset.
        /// </summary>
        /// <param name="sqlWhere">'WHERE' should not be included, since is generated, but needs to be specified in place.</param>
		public static List<LunchPlaceData> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The helper's rewritten clause, not the raw argument, follows the table name.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // The limit and offset text is added to the complete statement.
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

				var retVal = new List<LunchPlaceData>();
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
		public static List<LunchPlaceData> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            // Same as SlicedSelectAllCustom with 0 for limit and offset.
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
		/// Select all record(s) by custom SQL(with all columns) and apply limit and offset clause to the SQL. 
        /// </summary>
		public static List<LunchPlaceData> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller writes the whole statement, so its columns must come in MapFromReader's
            // order: Id, Deleted, PlaceId, TimetableId. The text still goes through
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

				var retVal = new List<LunchPlaceData>();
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
		public static LunchPlaceData SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Limit 1, offset 0. Returns the first match or null, with no ordering added here.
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
            // No Deleted filter: soft-deleted rows are counted unless the caller's clause excludes
            // them.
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

                // Convert.ToInt32 handles a provider returning a wider integer for count(*),
                // throwing only if the value exceeds Int32.
                int count = Convert.ToInt32(cmd.ExecuteScalar());
                return count;
            }
        }


        /// <summary>
        /// Delete row in the database.
        /// </summary>
		public static int Delete(LunchPlaceData objLunchPlaceData)
        {
            // Removes the row outright, whatever its Deleted flag; only the Id is read from the
            // object.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                DbParameter pId = cmd.CreateParameter();

                pId.DbType = DbType.Int32;
                pId.ParameterName = "par_Id";
                pId.Value = ((FentevoObject)objLunchPlaceData).Id;
                cmd.Parameters.Add(pId);

                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Delete rows by WHERE clause.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // If the prepared clause is empty, the DELETE has no condition and removes every row,
            // including those not flagged as deleted.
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

                // Number of rows removed.
                int deleted = Convert.ToInt32(cmd.ExecuteNonQuery());
                return deleted;
            }
        }

        /// <summary>
        /// Use dbReader data and create a LunchPlaceData instance.
        /// </summary>
		public static LunchPlaceData MapFromReader(DbDataReader dbReader)
        {
            // Reads by ordinal. A NULL column leaves the property at its default rather than
            // throwing.
            var retVal = new LunchPlaceData();
            if (!dbReader.IsDBNull(0)) ((FentevoObject)retVal).Id = dbReader.GetInt32(0);
            // Uses GetValue with Convert.ToBoolean instead of GetBoolean, so a numeric column also
            // maps: 0 becomes false and any other number true.
            if (!dbReader.IsDBNull(1)) ((FentevoObject)retVal).Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            // PlaceId and TimetableId are read as Int32 from positions 2 and 3.
            if (!dbReader.IsDBNull(2)) retVal.PlaceId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) retVal.TimetableId = dbReader.GetInt32(3);	
            return retVal;
        }

        /// <summary>
        /// Add paramters (one by one) from protrected object.
        /// </summary>
        public static void AddParameters(FentevoCommand command, LunchPlaceData objLunchPlaceData)
        {
            DbParameter pDeleted = command.CreateParameter();
            // The type comes from DBManager.DbBoolType, not the DbType.Boolean used by the
            // SelectAll filter.
            pDeleted.ParameterName = "p1_Deleted"; pDeleted.DbType = DBManager.DbBoolType; pDeleted.Value = ((FentevoObject)objLunchPlaceData).Deleted;
            DBManager.dbHelper.PrepareParameter(ref pDeleted);
            command.Parameters.Add(pDeleted);
            DbParameter pPlaceId = command.CreateParameter();
            // The p1_, p2_, p3_ prefixes number the parameters; each name must match its
            // placeholder in InsertProperties and UpdateProperties.
            pPlaceId.ParameterName = "p2_PlaceId"; pPlaceId.DbType = System.Data.DbType.Int32; pPlaceId.Value = objLunchPlaceData.PlaceId;
            DBManager.dbHelper.PrepareParameter(ref pPlaceId);
            command.Parameters.Add(pPlaceId);
            DbParameter pTimetableId = command.CreateParameter();
            pTimetableId.ParameterName = "p3_TimetableId"; pTimetableId.DbType = System.Data.DbType.Int32; pTimetableId.Value = objLunchPlaceData.TimetableId;
            // PrepareParameter takes each parameter by ref and may replace it, so it always runs
            // before the Add.
            DBManager.dbHelper.PrepareParameter(ref pTimetableId);
            command.Parameters.Add(pTimetableId);
		}
    }
}
