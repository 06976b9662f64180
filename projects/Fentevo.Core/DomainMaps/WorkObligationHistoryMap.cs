/*
 * Stores and loads WorkObligationHistory records, holding UserId, startDay, Type and WOId, through
 * static methods that concatenate table-specific SQL fragments kept in static fields. SetSQLs
 * supplies those fragments and has to be called before the first query or write. Insert and Update
 * bind the four non-key values through AddParameters, and every read path ends in MapFromReader,
 * which maps columns by position. Unlike the calendar map, this table has no soft-delete column,
 * so SelectAll filters only on what the caller passes and both delete methods remove rows
 * outright.
 */
#nullable disable
using Fentevo.DAL;
using Fentevo.Domain.TA;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{

    /// <summary>
    /// Every member is static, so one set of SQL fragments serves all callers.
    /// </summary>
    public class WorkObligationHistoryMap
    {
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// The column order must be Id, UserId, startDay, Type, WOId to line up with
        /// MapFromReader's ordinals 0 to 4.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended directly after the SET list or the quoted table name with no space added, and
        /// must refer to par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments together; commands built afterwards use the new values.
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
        /// E.g. "Id, UserId, WOId" with alias "h" becomes "h.Id, h.UserId, h.WOId"; the replacement
        /// keys on a comma plus a space, so a list written without spaces keeps only the first
        /// prefix.
        /// </summary>
        public static String SelectPropertiesWithAlias(String alias)
        {
            var selectProperties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectProperties;
        }


        /// <summary>
        /// The key comes back from dbHelper.ExecuteInsert and is written onto the passed object,
        /// which is how callers learn the new Id.
        /// </summary>
        public static int Insert(WorkObligationHistory objWorkObligationHistory)
        {

            string commandString = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;
                AddParameters(command, objWorkObligationHistory);

                objWorkObligationHistory.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkObligationHistory));
            }
            return objWorkObligationHistory.Id;
        }

        public static int Update(WorkObligationHistory objWorkObligationHistory)
        {
            // par_Id is added ahead of the AddParameters values, and the fragments must use
            // exactly these parameter names.
            string commandString = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objWorkObligationHistory.Id;
                command.Parameters.Add(param);

                AddParameters(command, objWorkObligationHistory);

                // Returns rows affected; 0 means no row with that Id existed.
                return command.ExecuteNonQuery();
            }
        }

        public static WorkObligationHistory Select(Int32 id)
        {
            string commandString = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = id;
                command.Parameters.Add(param);

                // Replaced by the mapped row, or abandoned for a null return when the Id matches
                // nothing.
                var result = new WorkObligationHistory();
                using (var dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        result = MapFromReader(dbReader);
                    else
                        return null;
                }
                return result;
            }
        }

        /// <summary>
        /// With both arguments null the query has no where clause and no parameters, so it returns
        /// every row.
        /// </summary>
        public static List<WorkObligationHistory> SelectAll()
        {
            return SelectAll(null, null);
        }

        /// <summary>
        /// There is no includeDeleted flag; the optional clause is appended after a space exactly
        /// as given, and the parameters are bound by name to placeholders inside it.
        /// </summary>
        public static List<WorkObligationHistory> SelectAll(String cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            var commandString = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if (cacheWhereClause != null)
                commandString = commandString + " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {

                if (dbParams != null && dbParams.Count > 0)
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }

                command.CommandText = commandString;

                var results = new List<WorkObligationHistory>();

                using (var dbReader = command.ExecuteReader())
                {
                    // No rows yields an empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        results.Add(MapFromReader(dbReader));
                }

                return results;
            }
        }

        /// <summary>
        /// dbParams is optional here; a null list binds no parameters, so the clause must then
        /// contain no placeholders.
        /// </summary>
        public static List<WorkObligationHistory> SelectAllWhere(String sqlWhere, List<DbMapParameter> dbParams = null)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<WorkObligationHistory> SlicedSelectAllWhere(String sqlWhere, List<DbMapParameter> dbParams, Int32 limit, Int32 offset)
        {
            // The clause passes through PrepareWhereClause and is placed after the table and a
            // space, then the whole statement gets offset and limit from AddOffsetLimitClauses.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var commandString = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            commandString = DBManager.dbHelper.AddOffsetLimitClauses(commandString, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                if (dbParams != null && dbParams.Count > 0)
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }

                var results = new List<WorkObligationHistory>();

                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        results.Add(MapFromReader(dbReader));
                }

                return results;
            }
        }


        public static List<WorkObligationHistory> SelectAllCustom(String sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The SQL is taken whole from the caller but still goes through PrepareWhereClause and
        /// paging; its columns must come back in the order MapFromReader reads.
        /// </summary>
        public static List<WorkObligationHistory> SlicedSelectAllCustom(String sql, List<DbMapParameter> dbParams, Int32 limit, Int32 offset)
        {
            var commandString = sql;
            commandString = DBManager.dbHelper.PrepareWhereClause(commandString);
            commandString = DBManager.dbHelper.AddOffsetLimitClauses(commandString, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                if (dbParams != null && dbParams.Count > 0)
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }

                var results = new List<WorkObligationHistory>();

                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        results.Add(MapFromReader(dbReader));
                }

                return results;
            }
        }

        /// <summary>
        /// Requests limit 1 at offset 0 and unwraps the single result, returning null when nothing
        /// matches.
        /// </summary>
        public static WorkObligationHistory SelectOneWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            var results = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (results != null && results.Count > 0)
                return results[0];
            else
                return null;
        }

        /// <summary>
        /// dbParams has no default here, though a null list is still handled by the guard below;
        /// the count is converted with Convert.ToInt32.
        /// </summary>
        public static Int32 Count(String sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var commandString = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                if (dbParams != null && dbParams.Count > 0)
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }

                Int32 results = Convert.ToInt32(command.ExecuteScalar());

                return results;
            }
        }

        /// <summary>
        /// Only Id is read from the object to fill par_Id; returns the number of rows removed.
        /// </summary>
        public static int Delete(WorkObligationHistory objWorkObligationHistory)
        {
            string commandString = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objWorkObligationHistory.Id;
                command.Parameters.Add(param);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// dbParams may be omitted; returns the affected-row count from ExecuteNonQuery.
        /// </summary>
        public static int DeleteAllWhere(String sqlWhere, List<DbMapParameter> dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var commandString = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                if (dbParams != null && dbParams.Count > 0)
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }

                Int32 results = Convert.ToInt32(command.ExecuteNonQuery());

                return results;
            }
        }

        /// <summary>
        /// Ordinals 0 to 4 must match the select list; a NULL column leaves the property at its
        /// initial value. Type is read as Int32 and cast to WOHistoryType, so a stored number with
        /// no named member still yields an enum value without error.
        /// </summary>
        public static WorkObligationHistory MapFromReader(DbDataReader dbReader)
        {
            var result = new WorkObligationHistory();
            if (!dbReader.IsDBNull(0)) result.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) result.UserId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) result.startDay = dbReader.GetDateTime(2);
            if (!dbReader.IsDBNull(3)) result.Type = (WOHistoryType)dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) result.WOId = dbReader.GetInt32(4);
            return result;
        }

        /// <summary>
        /// Binds four parameters, p1_UserId to p4_WOId in that order, each passed through
        /// PrepareParameter; none is swapped for DBNull, so every value is written as given.
        /// </summary>
        public static void AddParameters(FentevoCommand command, WorkObligationHistory objWorkObligationHistory)
        {
            DbParameter param = command.CreateParameter();

            param.ParameterName = "p1_UserId";
            param.DbType = DbType.Int32;
            param.Value = objWorkObligationHistory.UserId;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
            param = command.CreateParameter();

            param.ParameterName = "p2_startDay";
            // The date type comes from DBManager.DbDateType rather than a fixed DbType.
            param.DbType = DBManager.DbDateType;
            param.Value = objWorkObligationHistory.startDay;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
            param = command.CreateParameter();

            param.ParameterName = "p3_Type";
            param.DbType = DbType.Int32;
            // The WOHistoryType value is handed over as is, with the parameter declared Int32 to
            // match the integer column MapFromReader reads back.
            param.Value = objWorkObligationHistory.Type;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
            param = command.CreateParameter();

            param.ParameterName = "p4_WOId";
            param.DbType = DbType.Int32;
            param.Value = objWorkObligationHistory.WOId;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
        }
    }
}
