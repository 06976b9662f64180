/*
 * Maps TravelOrderDestination objects to rows of one database table and back, through static
 * methods that build SQL text from fragments stored in shared static fields. SetSQLs must run
 * before any other method, because every statement is built from those fragments. Writes bind the
 * object's fields with AddParameters. Reads run a command through DBManager.dbHelper and turn each
 * row into an object with MapFromReader. The Where, Custom and Count variants take a caller's SQL
 * fragment and DbMapParameter list, pass the fragment through PrepareWhereClause, and bind each
 * parameter after PrepareParameter has seen it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Fentevo.DAL;
using Fentevo.Domain;

namespace Fentevo.DomainMaps
{
    public class TravelOrderDestinationMap
    {
        /// <summary>
        /// These fragments are static, so all callers in the process share them. SetSQLs replaces
        /// all five at once, and every later statement uses the new values.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Stores the SQL fragments that every later statement is built from. InsertProperties is
        /// appended right after the quoted table name, so it must carry its own leading text, such
        /// as the column list and VALUES part. The insert and update fragments must use the
        /// parameter names p1_TravelOrderId to p9_Note that AddParameters binds. The primary-key
        /// clause must use par_Id.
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
        /// Prefixes each column with the alias by putting the alias before the first name and after
        /// every ", " separator. For example, alias "t" and SelectProperties "Id, Note" give "t.Id,
        /// t.Note". A column that follows a separator other than exactly ", " gets no prefix.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string aliasedProperties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");

            return aliasedProperties;
        }

        #region INSERT, UPDATE, SELECT, SELECTALL, DELETE, MAPFROMREADER

        /// <summary>
        /// The command binds only the p1 to p9 values from AddParameters and no Id. The Id returned
        /// by ExecuteInsert is written back onto the passed object and also returned, so the
        /// caller's instance holds its new key afterwards.
        /// </summary>
        public static int Insert(TravelOrderDestination objTravelOrderDestination)
        {
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objTravelOrderDestination);
                objTravelOrderDestination.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TravelOrderDestination));
            }

            return objTravelOrderDestination.Id;
        }

        /// <summary>
        /// par_Id is added before the ten field parameters, so the collection order is par_Id, then
        /// p1 to p9. Returns the affected row count from ExecuteNonQuery, which is 0 when no row
        /// has that Id.
        /// </summary>
        public static int Update(TravelOrderDestination objTravelOrderDestination)
        {
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objTravelOrderDestination.Id;
                command.Parameters.Add(parId);
                AddParameters(command, objTravelOrderDestination);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null when no row matches the id. CommandBehavior.SingleRow asks the provider for
        /// at most one row, so only the first match is mapped.
        /// </summary>
        public static TravelOrderDestination Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM "
                + DBManager.IQC + TableName + DBManager.IQC
                + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = id;
                command.Parameters.Add(parId);
                // This placeholder instance is replaced by MapFromReader on a hit. On a miss the
                // method returns null before it is used.
                TravelOrderDestination objTravelOrderDestination = new TravelOrderDestination();
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        objTravelOrderDestination = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objTravelOrderDestination;
            }
        }

        /// <summary>
        /// Passes explicit nulls, so the call goes to the two-argument overload and the query has
        /// no WHERE part and no parameters.
        /// </summary>
        public static List<TravelOrderDestination> SelectAll()
        {
            return SelectAll(null, null);
        }

        /// <summary>
        /// cacheWhereClause is appended verbatim after a single space and does not go through
        /// PrepareWhereClause, unlike the other filtered reads. Any parameters it names must be
        /// supplied in dbParams. Returns an empty list when no rows come back.
        /// </summary>
        public static List<TravelOrderDestination> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM "
                + DBManager.IQC + TableName + DBManager.IQC;

            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mp in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mp.Name;
                        param.DbType = mp.ParamType;
                        param.Value = mp.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                command.CommandText = sql;
                List<TravelOrderDestination> details = new List<TravelOrderDestination>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // HasRows stays true for the whole read, so the loop actually ends when Read
                    // returns false after the last row.
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        details.Add(MapFromReader(dbReader));
                    }
                }

                return details;
            }
        }

        /// <summary>
        /// Passes limit 0 and offset 0 to the sliced variant. What a zero limit means is up to
        /// AddOffsetLimitClauses.
        /// </summary>
        public static List<TravelOrderDestination> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 
                0, 0);
        }

        /// <summary>
        /// The fragment goes through PrepareWhereClause first. It is then appended after a space to
        /// the SELECT over the configured columns, and the paging clauses are added last, so they
        /// apply to the whole filtered query. For example, SelectOneWhere calls this with limit 1
        /// and offset 0.
        /// </summary>
        public static List<TravelOrderDestination> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, 
            int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT " + SelectProperties + " FROM "
                + DBManager.IQC + TableName + DBManager.IQC
                + " " + sqlWhere;

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mp in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mp.Name;
                        param.DbType = mp.ParamType;
                        param.Value = mp.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                List<TravelOrderDestination> objTravelOrderDestinations = new List<TravelOrderDestination>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        objTravelOrderDestinations.Add(MapFromReader(dbReader));
                    }
                }

                return objTravelOrderDestinations;
            }
        }

        /// <summary>
        /// Like SelectAllWhere, this passes limit 0 and offset 0, but the caller supplies the whole
        /// statement.
        /// </summary>
        public static List<TravelOrderDestination> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams,
                0, 0);
        }
        /// <summary>
        /// The caller's full SQL goes through PrepareWhereClause and AddOffsetLimitClauses just as
        /// a WHERE fragment would. Because every row is read by MapFromReader, the statement must
        /// return the same ten columns in the same order as SelectProperties.
        /// </summary>
        public static List<TravelOrderDestination> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams,
            int limit, int offset)
        {
            sql = DBManager.dbHelper.PrepareWhereClause(sql);

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mp in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mp.Name;
                        param.DbType = mp.ParamType;
                        param.Value = mp.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                List<TravelOrderDestination> objTravelOrderDestinations = new List<TravelOrderDestination>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        objTravelOrderDestinations.Add(MapFromReader(dbReader));
                    }
                }

                return objTravelOrderDestinations;
            }
        }
        /// <summary>
        /// Asks for a single row through limit 1 and offset 0. Returns that row, or null when the
        /// list is empty. Without an ORDER BY in sqlWhere, which matching row comes back is up to
        /// the database.
        /// </summary>
        public static TravelOrderDestination SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<TravelOrderDestination> objTravelOrderDestinations = SlicedSelectAllWhere(sqlWhere, dbParams,
                1, 0);

            if (objTravelOrderDestinations != null && objTravelOrderDestinations.Count > 0) return objTravelOrderDestinations[0];
            return null;
        }

        /// <summary>
        /// Uses the same fragment handling as SlicedSelectAllWhere but selects count(*), so a
        /// filter tested with Count matches what that method would return before paging.
        /// Convert.ToInt32 turns the provider's scalar, which may be a 64-bit value, into an int.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT count(*) FROM "
                + DBManager.IQC + TableName + DBManager.IQC
                + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mp in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mp.Name;
                        param.DbType = mp.ParamType;
                        param.Value = mp.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                int retVal = Convert.ToInt32(command.ExecuteScalar());
                return retVal;
            }
        }

        /// <summary>
        /// Only the object's Id is read, so a stale object still deletes the row with that key.
        /// Returns 0 when no row has that Id.
        /// </summary>
        public static int Delete(TravelOrderDestination objTravelOrderDestination)
        {
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objTravelOrderDestination.Id;
                command.Parameters.Add(parId);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every row matching the prepared fragment and returns the number of rows deleted.
        /// An empty dbParams and a null dbParams are handled the same way, since no parameters are
        /// added in either case.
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
                    foreach (DbMapParameter mp in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mp.Name;
                        param.DbType = mp.ParamType;
                        param.Value = mp.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                int retVal = Convert.ToInt32(command.ExecuteNonQuery());
                return retVal;
            }
        }

        /// <summary>
        /// Reads columns by position, so the column order in SelectProperties and in any custom SQL
        /// must be Id, TravelOrderId, DestinationTitle, DateBegin, DateEnd, TravelPurposeId,
        /// CompanyId, Purpose, Address, Note. Each column is checked with IsDBNull before its typed
        /// getter. A NULL column leaves that property at the value a new TravelOrderDestination
        /// gives it.
        /// </summary>
        public static TravelOrderDestination MapFromReader(DbDataReader dbReader)
        {
            TravelOrderDestination obj = new TravelOrderDestination();
            if (!dbReader.IsDBNull(0))
                    obj.Id = dbReader.GetInt32(0);
        if (!dbReader.IsDBNull(1))
                    obj.TravelOrderId = dbReader.GetInt32(1);
        if (!dbReader.IsDBNull(2))
                    obj.DestinationTitle = dbReader.GetString(2);
        if (!dbReader.IsDBNull(3))
                    obj.DateBegin = dbReader.GetDateTime(3);
        if (!dbReader.IsDBNull(4))
                    obj.DateEnd = dbReader.GetDateTime(4);
        if (!dbReader.IsDBNull(5))
                    obj.TravelPurposeId = dbReader.GetInt32(5);
        if (!dbReader.IsDBNull(6))
                    obj.CompanyId = dbReader.GetInt32(6);
        if (!dbReader.IsDBNull(7))
                    obj.Purpose = dbReader.GetString(7);
        if (!dbReader.IsDBNull(8))
                    obj.Address = dbReader.GetString(8);
        if (!dbReader.IsDBNull(9))
                    obj.Note = dbReader.GetString(9);

            return obj;
        }

    /// <summary>
    /// Binds all nine fields except Id, with names p1 to p9, in table column order. Insert and
    /// Update both rely on this, so adding a column means changing this method, MapFromReader and
    /// the SQL fragments together. Each null reference or nullable value is sent as DBNull.Value.
    /// Each parameter passes through PrepareParameter before it is added.
    /// </summary>
    public static void AddParameters(FentevoCommand command, TravelOrderDestination objTravelOrderDestination)
    {
            DbParameter param = command.CreateParameter();
            param.ParameterName = "p1_TravelOrderId";
            param.DbType = DbType.Int32;
            if (objTravelOrderDestination.TravelOrderId != null)
                        param.Value = objTravelOrderDestination.TravelOrderId;
                    else
                        param.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
		    command.Parameters.Add(param);
            param = command.CreateParameter();
            param.ParameterName = "p2_DestinationTitle";
            param.DbType = DbType.String;
            if (objTravelOrderDestination.DestinationTitle != null)
                        param.Value = objTravelOrderDestination.DestinationTitle;
                    else
                        param.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
		    command.Parameters.Add(param);
            param = command.CreateParameter();
            param.ParameterName = "p3_DateBegin";
            // The date parameters use the type from DBManager.DbDateType instead of a fixed
            // DbType, and their values are assigned without a null check, unlike the other fields.
            param.DbType = DBManager.DbDateType;
             
					param.Value = objTravelOrderDestination.DateBegin;
            DBManager.dbHelper.PrepareParameter(ref param);
		    command.Parameters.Add(param);
            param = command.CreateParameter();
            param.ParameterName = "p4_DateEnd";
            param.DbType = DBManager.DbDateType;
             
					param.Value = objTravelOrderDestination.DateEnd;
            DBManager.dbHelper.PrepareParameter(ref param);
		    command.Parameters.Add(param);
            param = command.CreateParameter();
            param.ParameterName = "p5_TravelPurposeId";
            param.DbType = DbType.Int32;
            if (objTravelOrderDestination.TravelPurposeId != null)
                        param.Value = objTravelOrderDestination.TravelPurposeId;
                    else
                        param.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
		    command.Parameters.Add(param);
            param = command.CreateParameter();
            // CompanyId, like the two dates, is assigned directly with no DBNull fallback.
            // TravelOrderId and TravelPurposeId above are checked for null first.
            param.ParameterName = "p6_CompanyId";
            param.DbType = DbType.Int32;
             
					param.Value = objTravelOrderDestination.CompanyId;
            DBManager.dbHelper.PrepareParameter(ref param);
		    command.Parameters.Add(param);
            param = command.CreateParameter();
            param.ParameterName = "p7_Purpose";
            param.DbType = DbType.String;
            if (objTravelOrderDestination.Purpose != null)
                        param.Value = objTravelOrderDestination.Purpose;
                    else
                        param.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
		    command.Parameters.Add(param);
            param = command.CreateParameter();
            param.ParameterName = "p8_Address";
            param.DbType = DbType.String;
            if (objTravelOrderDestination.Address != null)
                        param.Value = objTravelOrderDestination.Address;
                    else
                        param.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
		    command.Parameters.Add(param);
            param = command.CreateParameter();
            param.ParameterName = "p9_Note";
            param.DbType = DbType.String;
            if (objTravelOrderDestination.Note != null)
                        param.Value = objTravelOrderDestination.Note;
                    else
                        param.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
		    command.Parameters.Add(param);
    }

        #endregion
    }
}
