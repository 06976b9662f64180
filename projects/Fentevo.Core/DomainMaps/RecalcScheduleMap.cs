/*
 * Maps RecalcSchedule objects to and from one database table through static methods that build SQL
 * by joining the IQC-quoted table name with the five fragments stored by SetSQLs and, for some
 * methods, the caller's where text or whole statement. Each method opens a FentevoCommand from
 * DBManager.dbHelper and binds parameters: par_Id for key lookups, p1 to p4 from AddParameters for
 * writes, or the caller's DbMapParameter list passed through PrepareParameter. It then executes
 * the command, and every returned row becomes a RecalcSchedule through MapFromReader. The
 * fragments are static and shared, so SetSQLs must run before any query method, and every later
 * call changes the SQL for all callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.Domain.TA;
using Fentevo.DAL;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Same pattern as ReaderParameterMap: static SQL pieces set through SetSQLs, and fixed column
    /// ordinals in MapFromReader.
    /// </summary>
    public class RecalcScheduleMap
    {
        /// <summary>
        /// These stay empty until SetSQLs runs, so any query built before then has no table name.
        /// </summary>
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// The getter is public so any caller can read the configured column list, but only SetSQLs
        /// can change it.
        /// </summary>
        public static string SelectProperties { get; private set; } = String.Empty;
        protected static string UpdateProperties = String.Empty;
        protected static string PrimaryKeyWhereClause = String.Empty;
        protected static string TableName = String.Empty;

        /// <summary>
        /// All five fragments are stored as given, with no checks. A null fragment becomes nothing
        /// when concatenated into the SQL, but a null select list makes SelectPropertiesWithAlias
        /// throw when it calls Replace.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause,
            string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        public static string SelectPropertiesWithAlias(string alias)
        {
            // The alias is placed only before the first column and after each ", ", so the
            // configured select list must use that exact separator. For "s" with "Id, UserId" this
            // yields "s.Id, s.UserId".
            string selectSql = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectSql;
        }

        /// <summary>
        /// Only the four p parameters are bound here, so InsertProperties must not refer to par_Id.
        /// The Id is left to the database and ExecuteInsert.
        /// </summary>
        public static int Insert(RecalcSchedule objRecalcSchedule)
        {
            // InsertProperties must use the placeholders p1_Deleted to p4_RecalculateAt.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            // The command is disposed when the using block ends, after ExecuteInsert has returned
            // and the key has been assigned.
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objRecalcSchedule);

                // The new key is stored back on the passed schedule.
                objRecalcSchedule.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(RecalcSchedule));
            }
            // This returns the Id just written onto the object, so the caller gets the same value
            // twice.
            return objRecalcSchedule.Id;
        }

        public static int Update(RecalcSchedule objRecalcSchedule)
        {
            // PrimaryKeyWhereClause is appended directly after the SET list, so it needs its own
            // leading space and must reference par_Id.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            // The command gets five parameters: par_Id, then p1_Deleted to p4_RecalculateAt in the
            // order AddParameters adds them.
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // The key parameter is built here and not in AddParameters, which keeps the Insert
                // parameter set free of par_Id.
                DbParameter parIdppKeyNamesValuesTable = command.CreateParameter();
                parIdppKeyNamesValuesTable.DbType = DbType.Int32;
                parIdppKeyNamesValuesTable.ParameterName = "par_Id";
                parIdppKeyNamesValuesTable.Value = objRecalcSchedule.Id;
                command.Parameters.Add(parIdppKeyNamesValuesTable);

                AddParameters(command, objRecalcSchedule);

                // This is the number of affected rows, so 0 means no row had this Id. The passed
                // object is not changed.
                return command.ExecuteNonQuery();

            }
        }

        public static RecalcSchedule Select(int id)
        {
            // Soft-deleted schedules are still returned here.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter parIdppKeyNamesValuesTable = command.CreateParameter();
                parIdppKeyNamesValuesTable.DbType = DbType.Int32;
                parIdppKeyNamesValuesTable.ParameterName = "par_Id";
                parIdppKeyNamesValuesTable.Value = id;
                command.Parameters.Add(parIdppKeyNamesValuesTable);

                // This placeholder instance is never returned: a found row replaces it with the
                // MapFromReader result, and no row makes the method return null.
                RecalcSchedule objRecalcSchedule = new RecalcSchedule();

                // SingleRow lets the provider stop after one row, and HasRows is checked before
                // Read so an empty result goes straight to the null return.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        objRecalcSchedule = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objRecalcSchedule;
            }
        }

        public static List<RecalcSchedule> SelectAll(bool includeDeleted)
        {
            // The null cacheWhereClause means no extra where text and no caller parameters, so
            // only the optional Deleted filter applies.
            return SelectAll(includeDeleted, null);
        }

        /// <summary>
        /// When includeDeleted is false a Deleted filter is added after any cacheWhereClause,
        /// joined to it with "and".
        /// </summary>
        public static List<RecalcSchedule> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null )
        {
            // The base statement has no where clause, so with includeDeleted true and no
            // cacheWhereClause every row is returned.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            // An empty cacheWhereClause still adds a lone space. IsNullOrWhiteSpace then treats it
            // as absent, so the Deleted filter begins with " where".
            if (cacheWhereClause != null)
                sql = sql + " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (includeDeleted == false)
                {
                    // For example, with @ as DbParamChar and cacheWhereClause "where UserId=@u",
                    // the text ends "where UserId=@u and Deleted=@deleted". A cacheWhereClause
                    // without its own "where" would produce invalid SQL.
                    sql = sql + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";

                    // The parameter name has no prefix, while the SQL placeholder carries
                    // DbParamChar. PrepareParameter runs on it just as it does on the caller's
                    // parameters.
                    DbParameter parDeleted = command.CreateParameter();
                    parDeleted.ParameterName = "deleted";
                    parDeleted.DbType = DbType.Boolean;
                    parDeleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref parDeleted);
                    command.Parameters.Add(parDeleted);
                }

                // Caller parameters are added after "deleted", so their names must differ from it
                // and must match the placeholders in cacheWhereClause.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter newParam = command.CreateParameter();

                        newParam.ParameterName = dbMapParameter.Name;
                        newParam.DbType = dbMapParameter.ParamType;
                        newParam.Value = dbMapParameter.Value;

                        DBManager.dbHelper.PrepareParameter(ref newParam);
                        command.Parameters.Add(newParam);
                    }
                }

                // The text is set only here, once the optional filter is in sql. Adding parameters
                // earlier does not depend on CommandText.
                command.CommandText = sql;

                List<RecalcSchedule> list = new List<RecalcSchedule>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // The loop stops when Read returns false, so no matching rows gives an empty
                    // list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static List<RecalcSchedule> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // A limit and offset of 0 are handed to AddOffsetLimitClauses, which decides whether
            // that means no paging.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<RecalcSchedule> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The prepared where text is placed after a single space, so an empty where text
            // selects every row, soft-deleted ones included.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Limit and offset are applied by the helper after the where text, so any ORDER BY
            // must already be inside sqlWhere.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter newParam = command.CreateParameter();

                        newParam.ParameterName = dbMapParameter.Name;
                        newParam.DbType = dbMapParameter.ParamType;
                        newParam.Value = dbMapParameter.Value;

                        DBManager.dbHelper.PrepareParameter(ref newParam);
                        command.Parameters.Add(newParam);
                    }
                }

                List<RecalcSchedule> list = new List<RecalcSchedule>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static List<RecalcSchedule> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            // The full caller statement is run without paging values, using 0 and 0 as in
            // SelectAllWhere.
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// A caller-supplied statement must select Id, Deleted, UserId, RecalculateDate,
        /// RecalculateAt as its first five columns for MapFromReader.
        /// </summary>
        public static List<RecalcSchedule> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string cmdText = sql;

            // The whole statement, not just a where clause, goes through PrepareWhereClause.
            // AddOffsetLimitClauses then adds paging to the end of that text.
            cmdText = DBManager.dbHelper.PrepareWhereClause(cmdText);

            cmdText = DBManager.dbHelper.AddOffsetLimitClauses(cmdText, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Only the caller's parameters are bound; no Deleted filter is added, so
                // soft-deleted rows appear unless the statement excludes them.
                command.CommandText = cmdText;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter newParam = command.CreateParameter();

                        newParam.ParameterName = dbMapParameter.Name;
                        newParam.DbType = dbMapParameter.ParamType;
                        newParam.Value = dbMapParameter.Value;

                        DBManager.dbHelper.PrepareParameter(ref newParam);
                        command.Parameters.Add(newParam);
                    }
                }

                List<RecalcSchedule> list = new List<RecalcSchedule>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static RecalcSchedule SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Returns only the first row the engine yields, or null if none match.
            List<RecalcSchedule> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            // A page of one row holds either one schedule or none, so only the first element can
            // be returned.
            if (list != null && list.Count > 0)
                return list[0];
            else
                return null;
        }

        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Soft-deleted rows are counted unless the where text filters them.
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // The count ignores SelectProperties and uses only the table name and the prepared
                // where text.
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter newParam = command.CreateParameter();

                        newParam.ParameterName = dbMapParameter.Name;
                        newParam.DbType = dbMapParameter.ParamType;
                        newParam.Value = dbMapParameter.Value;

                        DBManager.dbHelper.PrepareParameter(ref newParam);
                        command.Parameters.Add(newParam);
                    }
                }

                // Convert.ToInt32 throws an OverflowException if the scalar is larger than
                // int.MaxValue.
                int count = Convert.ToInt32(command.ExecuteScalar());

                return count;
            }
        }

        public static int Delete(RecalcSchedule objRecalcSchedule)
        {
            // Hard delete by Id; the return value is 0 when no such row exists.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // PrimaryKeyWhereClause must use the par_Id placeholder, since this is the only
                // parameter bound.
                DbParameter parIdppKeyNamesValuesTable = command.CreateParameter();
                parIdppKeyNamesValuesTable.DbType = DbType.Int32;
                parIdppKeyNamesValuesTable.ParameterName = "par_Id";
                parIdppKeyNamesValuesTable.Value = objRecalcSchedule.Id;
                command.Parameters.Add(parIdppKeyNamesValuesTable);

                return command.ExecuteNonQuery();

            }
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // An empty where text removes every schedule row.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Caller parameters must match the placeholders in the where text. Rows are
                // removed physically, with no Deleted flag involved.
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter newParam = command.CreateParameter();

                        newParam.ParameterName = dbMapParameter.Name;
                        newParam.DbType = dbMapParameter.ParamType;
                        newParam.Value = dbMapParameter.Value;

                        DBManager.dbHelper.PrepareParameter(ref newParam);
                        command.Parameters.Add(newParam);
                    }
                }

                // ExecuteNonQuery returns the number of rows removed, which is 0 when nothing
                // matched.
                int countDeleted = Convert.ToInt32(command.ExecuteNonQuery());

                return countDeleted;
            }
        }

        /// <summary>
        /// Ordinals 0 to 4 are fixed. A NULL date keeps the default DateTime value rather than
        /// failing.
        /// </summary>
        public static RecalcSchedule MapFromReader(DbDataReader dbReader)
        {
            // The new object starts with constructor defaults, which stay in place for every
            // column that reads as NULL.
            RecalcSchedule objRecalcSchedule = new RecalcSchedule();

            if (!dbReader.IsDBNull(0))
                objRecalcSchedule.Id = dbReader.GetInt32(0);
            // Deleted goes through Convert.ToBoolean on the raw value, so both a boolean column
            // and a numeric 0/1 column map to it. The other columns use typed getters.
            if (!dbReader.IsDBNull(1))
                objRecalcSchedule.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

            if (!dbReader.IsDBNull(2))
                objRecalcSchedule.UserId = dbReader.GetInt32(2);
            // GetDateTime reads the stored value as is, with no time zone conversion in this
            // method.
            if (!dbReader.IsDBNull(3))
                objRecalcSchedule.RecalculateDate = dbReader.GetDateTime(3);
            if (!dbReader.IsDBNull(4))
                objRecalcSchedule.RecalculateAt = dbReader.GetDateTime(4);

            return objRecalcSchedule;
        }

        public static void AddParameters(FentevoCommand command, RecalcSchedule objRecalcSchedule)
        {
            // The four parameters are added in a fixed order with fixed names, and those names
            // must match the placeholders in both InsertProperties and UpdateProperties.
            DbParameter parDeleted = command.CreateParameter();
            parDeleted.ParameterName = "p1_Deleted";
            // DbBoolType and DbDateType come from DBManager so each engine gets its matching
            // parameter type.
            parDeleted.DbType = DBManager.DbBoolType;
            parDeleted.Value = objRecalcSchedule.Deleted;
            DBManager.dbHelper.PrepareParameter(ref parDeleted);
            command.Parameters.Add(parDeleted);

            DbParameter parUserId = command.CreateParameter();
            parUserId.ParameterName = "p2_UserId";
            parUserId.DbType = DbType.Int32;
            // UserId is a value type and is always sent as an Int32 value, so an unset schedule
            // writes the type's default.
            parUserId.Value = objRecalcSchedule.UserId;
            DBManager.dbHelper.PrepareParameter(ref parUserId);
            command.Parameters.Add(parUserId);

            DbParameter parRecalculateDate = command.CreateParameter();
            parRecalculateDate.ParameterName = "p3_RecalculateDate";
            parRecalculateDate.DbType = DBManager.DbDateType;
            // Both dates are always sent as values and never as DBNull, so a default DateTime is
            // written as is.
            parRecalculateDate.Value = objRecalcSchedule.RecalculateDate;
            DBManager.dbHelper.PrepareParameter(ref parRecalculateDate);
            command.Parameters.Add(parRecalculateDate);

            DbParameter parRecalculateAt = command.CreateParameter();
            parRecalculateAt.ParameterName = "p4_RecalculateAt";
            parRecalculateAt.DbType = DBManager.DbDateType;
            parRecalculateAt.Value = objRecalcSchedule.RecalculateAt;
            DBManager.dbHelper.PrepareParameter(ref parRecalculateAt);
            command.Parameters.Add(parRecalculateAt);
        }
    }
}
