/*
 * Maps WorkObligationCalendar objects to rows of one table through static methods that build SQL
 * text by joining fragments held in static fields, with the table name wrapped in DBManager.IQC.
 * SetSQLs fills those fields and must run before any other method, because insert, update, select,
 * count and delete all read them. Writes go through AddParameters, which binds the three non-key
 * properties, while every read path sends each row through MapFromReader, which reads columns by
 * position. The Where and Custom variants take SQL written by the caller plus a DbMapParameter
 * list, copy each entry into a command parameter, and rely on DBManager.dbHelper for clause
 * preparation and paging.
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
    /// Holds no instance state; every member is static, so the fragments set by SetSQLs are shared
    /// by all callers in the process.
    /// </summary>
    public class WorkObligationCalendarMap
    {
        /// <summary>
        /// Follows the quoted table name directly, so it has to supply the rest of the insert
        /// statement, including the p1_Deleted, p2_WoName and p3_WoDescription placeholders that
        /// AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Column order here must match the ordinals MapFromReader reads: Id, Deleted, WoName,
        /// WoDescription.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no separator after the table name or the SET list, and must refer to the
        /// par_Id parameter that Select, Update and Delete add.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Overwrites all five fragments at once; a later call changes the SQL for every command
        /// built after it.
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
        /// Prefixes each column with the alias, e.g. SelectProperties "Id, Deleted, WoName" with
        /// alias "c" gives "c.Id, c.Deleted, c.WoName". After the first column, only columns that
        /// follow a comma plus one space get the prefix.
        /// </summary>
        public static String SelectPropertiesWithAlias(String alias)
        {
            var selectProperties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectProperties;
        }


        /// <summary>
        /// Binds the non-key properties, lets dbHelper.ExecuteInsert run the command, and stores
        /// the returned key on the passed object before returning it, so the caller's instance
        /// carries its new Id.
        /// </summary>
        public static int Insert(WorkObligationCalendar objWorkObligationCalendar)
        {

            string commandString = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;
                AddParameters(command, objWorkObligationCalendar);

                objWorkObligationCalendar.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkObligationCalendar));
            }
            return objWorkObligationCalendar.Id;
        }

        public static int Update(WorkObligationCalendar objWorkObligationCalendar)
        {
            // The key parameter is added before the property parameters; the SET list must use
            // p1_Deleted, p2_WoName and p3_WoDescription, and the where clause par_Id.
            string commandString = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objWorkObligationCalendar.Id;
                command.Parameters.Add(param);

                AddParameters(command, objWorkObligationCalendar);

                // Returns the affected-row count, so 0 means no row had this Id.
                return command.ExecuteNonQuery();
            }
        }

        public static WorkObligationCalendar Select(Int32 id)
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

                // This instance is only a placeholder: MapFromReader replaces it when a row is
                // read, and the method returns null when none is.
                var result = new WorkObligationCalendar();
                // SingleRow tells the provider only one row is needed; any further matches are not
                // read.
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
        /// Passes null for both the extra clause and the parameters, so the only filter left is the
        /// Deleted one when includeDeleted is false.
        /// </summary>
        public static List<WorkObligationCalendar> SelectAll(Boolean includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// The extra clause is appended before the soft-delete filter, which is then joined to it
        /// with "and".
        /// </summary>
        public static List<WorkObligationCalendar> SelectAll(Boolean includeDeleted, String cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            var commandString = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // A non-null clause is appended even when it is blank; the where/and choice below
            // tests for blank separately, so a whitespace-only clause still gets " where".
            if (cacheWhereClause != null)
                commandString = commandString + " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // With includeDeleted false the query gains Deleted=<DbParamChar>deleted bound to
                // false, e.g. no extra clause gives "FROM <table> where Deleted=...", while "where
                // WoName=x" gives "where WoName=x and Deleted=...". The extra clause therefore has
                // to supply its own where keyword.
                if (!includeDeleted)
                {
                    commandString = commandString + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter param = command.CreateParameter();
                    param.ParameterName = "deleted";
                    param.DbType = DbType.Boolean;
                    param.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    command.Parameters.Add(param);
                }

                // Each DbMapParameter becomes a provider parameter under its own name, so the
                // names must match placeholders inside cacheWhereClause; a null or empty list adds
                // nothing.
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

                // Command text is set only after the soft-delete suffix has been appended, so the
                // filter is part of the SQL that runs.
                command.CommandText = commandString;

                var results = new List<WorkObligationCalendar>();

                using (var dbReader = command.ExecuteReader())
                {
                    // Each row is mapped on its own; a query with no matches returns an empty list
                    // rather than null.
                    while (dbReader.HasRows && dbReader.Read())
                        results.Add(MapFromReader(dbReader));
                }

                return results;
            }
        }

        /// <summary>
        /// Passes zero for both limit and offset; AddOffsetLimitClauses decides what that means for
        /// the SQL.
        /// </summary>
        public static List<WorkObligationCalendar> SelectAllWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<WorkObligationCalendar> SlicedSelectAllWhere(String sqlWhere, List<DbMapParameter> dbParams, Int32 limit, Int32 offset)
        {
            // sqlWhere is rewritten by dbHelper.PrepareWhereClause before it follows the table
            // name and one space; paging clauses are then added to the whole statement.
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

                var results = new List<WorkObligationCalendar>();

                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        results.Add(MapFromReader(dbReader));
                }

                return results;
            }
        }


        public static List<WorkObligationCalendar> SelectAllCustom(String sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Runs complete SQL supplied by the caller; its select list must return the four columns
        /// in the order MapFromReader reads them, or values land in the wrong properties or fail to
        /// convert.
        /// </summary>
        public static List<WorkObligationCalendar> SlicedSelectAllCustom(String sql, List<DbMapParameter> dbParams, Int32 limit, Int32 offset)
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

                var results = new List<WorkObligationCalendar>();

                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        results.Add(MapFromReader(dbReader));
                }

                return results;
            }
        }

        /// <summary>
        /// Asks for a one-row slice at offset zero and returns that row, or null when the filter
        /// matches nothing.
        /// </summary>
        public static WorkObligationCalendar SelectOneWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            var results = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (results != null && results.Count > 0)
                return results[0];
            else
                return null;
        }

        /// <summary>
        /// Uses the same where preparation as SlicedSelectAllWhere but no paging; the scalar goes
        /// through Convert.ToInt32, which throws OverflowException for counts above Int32.MaxValue.
        /// </summary>
        public static Int32 Count(String sqlWhere, List<DbMapParameter> dbParams = null)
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
        /// Only the object's Id is used; the other properties are ignored, and the row is removed
        /// outright instead of having Deleted set.
        /// </summary>
        public static int Delete(WorkObligationCalendar objWorkObligationCalendar)
        {
            string commandString = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objWorkObligationCalendar.Id;
                command.Parameters.Add(param);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every row the prepared clause matches and returns how many were removed.
        /// </summary>
        public static int DeleteAllWhere(String sqlWhere, List<DbMapParameter> dbParams)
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
        /// Reads by ordinal, so the column order of SelectProperties or of custom SQL decides the
        /// mapping. A NULL column leaves that property at the value a new WorkObligationCalendar
        /// starts with. Deleted goes through Convert.ToBoolean on the raw value, so a numeric
        /// column also maps, e.g. 0 to false and 1 to true.
        /// </summary>
        public static WorkObligationCalendar MapFromReader(DbDataReader dbReader)
        {
            var result = new WorkObligationCalendar();
            if (!dbReader.IsDBNull(0)) result.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) result.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) result.WoName = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3)) result.WoDescription = dbReader.GetString(3);
            return result;
        }

        /// <summary>
        /// Adds three parameters in a fixed order with fixed names; Id is not among them, so Insert
        /// takes it from the database and Update adds par_Id itself. Each parameter passes through
        /// dbHelper.PrepareParameter before it is added.
        /// </summary>
        public static void AddParameters(FentevoCommand command, WorkObligationCalendar objWorkObligationCalendar)
        {
            DbParameter param = command.CreateParameter();

            param.ParameterName = "p1_Deleted";
            // The boolean type comes from DBManager.DbBoolType, while the Deleted filter in
            // SelectAll declares DbType.Boolean.
            param.DbType = DBManager.DbBoolType;
            param.Value = objWorkObligationCalendar.Deleted;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
            param = command.CreateParameter();

            param.ParameterName = "p2_WoName";
            param.DbType = DbType.String;
            // A null string is sent as DBNull.Value, so the column is written as SQL NULL.
            if (objWorkObligationCalendar.WoName != null)
                param.Value = objWorkObligationCalendar.WoName;
            else
                param.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
            param = command.CreateParameter();

            param.ParameterName = "p3_WoDescription";
            param.DbType = DbType.String;
            if (objWorkObligationCalendar.WoDescription != null)
                param.Value = objWorkObligationCalendar.WoDescription;
            else
                param.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
        }
    }
}
