/*
 * Reads and writes Shift records in one table, using SQL fragments held in static fields. SetSQLs
 * fills those fields, and every other method builds its statement from them, so SetSQLs has to run
 * first; before that each fragment is an empty string. All commands come from DBManager.dbHelper.
 * Insert and Update share AddParameters, which binds the values under the names p1_Name through
 * p7_ForUserId. Every query method sends its rows through MapFromReader, which reads columns by
 * position. Because the fragments are static, one SetSQLs call affects every caller in the
 * process, and a later call replaces them for everyone.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Holds no instance state: every member is static and works through the shared fragments and
    /// DBManager.
    /// </summary>
    public class ShiftMap
    {
        /// <summary>
        /// Insert pastes this text straight after the quoted table name with no space in between,
        /// so it has to supply its own leading space, column list and VALUES part, using the p1_ to
        /// p7_ parameter names.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// The column order here must match the ordinals in MapFromReader (0 Id, 1 Name, 2
        /// Description, 3 Position, 4 ShiftType, 5 SendMail, 6 UseForTACalculations, 7 ForUserId),
        /// or values land in the wrong properties or fail to convert.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Select, Update and Delete append this directly after the table name or SET list with no
        /// separator, and they bind only one key parameter, an Int32 named par_Id, for it to refer
        /// to.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Assigns all five fragments with no checks; null or malformed text only surfaces when a
        /// later statement is built or executed.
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
            // Prefixes the first column and every column that follows ", " with the alias. With
            // SelectProperties "Id, Name, Position" and alias "s", the result is "s.Id, s.Name,
            // s.Position". Columns separated by a comma without a space get no prefix.
            var selProperties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");

            return selProperties;
        }

        /// <summary>
        /// Binds the seven value parameters and runs the insert through dbHelper.ExecuteInsert. The
        /// id it returns is written back into objShift.Id and also returned, so the caller's object
        /// is changed in place.
        /// </summary>
        public static int Insert(Domain.TA.Shift objShift)
        {
            var sqlInsert = $"INSERT INTO {DBManager.IQC}{TableName}{DBManager.IQC}{InsertProperties}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlInsert;

                AddParameters(dbCommand, objShift);

                objShift.Id = DBManager.dbHelper.ExecuteInsert(dbCommand, typeof(Domain.TA.Shift));
            }

            return objShift.Id;
        }

        /// <summary>
        /// Sets every mapped column from objShift for the row whose Id equals objShift.Id. It
        /// returns the number of affected rows, so 0 means no row had that Id.
        /// </summary>
        public static int Update(Domain.TA.Shift objShift)
        {
            var sqlUpdate = $"UPDATE {DBManager.IQC}{TableName}{DBManager.IQC} SET {UpdateProperties}{PrimaryKeyWhereClause}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlUpdate;

                // par_Id is added before the value parameters; the SQL refers to each parameter by
                // name, as placed in UpdateProperties and PrimaryKeyWhereClause.
                var param = dbCommand.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objShift.Id;
                dbCommand.Parameters.Add(param);

                AddParameters(dbCommand, objShift);

                int iRes = dbCommand.ExecuteNonQuery();

                return iRes;
            }
        }

        /// <summary>
        /// Returns the row whose key equals id, or null when there is none.
        /// CommandBehavior.SingleRow tells the provider that only the first row is needed.
        /// </summary>
        public static Domain.TA.Shift Select(int id)
        {
            var sqlSelect = $"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlSelect;

                var param = dbCommand.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = id;
                dbCommand.Parameters.Add(param);

                var objShift = new Domain.TA.Shift();

                using (var dbReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // An empty result returns null from inside the using blocks, so the reader and
                    // the command are still disposed.
                    if (dbReader.HasRows && dbReader.Read())
                        objShift = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objShift;
            }
        }

        /// <summary>
        /// Passes no clause and no parameters, so the query has no filter and returns every row of
        /// the table.
        /// </summary>
        public static List<Domain.TA.Shift> SelectAll()
        {
            return SelectAll(null, null);
        }

        /// <summary>
        /// cacheWhereClause is added verbatim after one space and is not passed through
        /// PrepareWhereClause. It therefore has to carry its own WHERE keyword and use placeholder
        /// names that match dbParams.
        /// </summary>
        public static List<Domain.TA.Shift> SelectAll(string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
        {
            var sqlSelectAll = $"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}";
            if (cacheWhereClause != null)
                sqlSelectAll += $" {cacheWhereClause}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                // Parameters are attached before CommandText is set; the order does not matter,
                // since nothing runs until ExecuteReader.
                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (var currParam in dbParams)
                        {
                            var dbParam = dbCommand.CreateParameter();
                            dbParam.ParameterName = currParam.Name;
                            dbParam.DbType = currParam.ParamType;
                            dbParam.Value = currParam.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbParam);
                            dbCommand.Parameters.Add(dbParam);
                        }
                    }
                }

                dbCommand.CommandText = sqlSelectAll;

                var oAllShiftsList = new List<Domain.TA.Shift>();

                using (var dbReader = dbCommand.ExecuteReader())
                {
                    // When there are no rows, HasRows is false and the loop ends at once, so the
                    // caller gets an empty list rather than null.
                    while (dbReader.HasRows && dbReader.Read())
                        oAllShiftsList.Add(MapFromReader(dbReader));
                }

                return oAllShiftsList;
            }
        }

        /// <summary>
        /// Select all records from the mapped table with given where clause and params
        /// 
        /// </summary>
        /// <param name="sqlWhere">SQL WHERE clause contains all clauses after the "FROM xxx WHERE", e.g PK_id = @id</param>
        /// <param name="dbParams">Parameters for the where clause, in in the above example - [new DbMapParameter("id", System.Data.DbType.Int32, 355)]</param>
        /// <returns></returns>
        public static List<Domain.TA.Shift> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams = null)
        {
            // Passes limit and offset as 0; how a zero is applied depends on
            // AddOffsetLimitClauses.
            return SlicedSelectAllWhere(sqlWhere, dbParams);
        }

        /// <summary>
        /// Select sliced records from the mapped table with given where clause and params
        /// 
        /// </summary>
        /// <param name="sqlWhere">SQL WHERE clause contains all clauses after the "FROM xxx WHERE", e.g PK_id = @id</param>
        /// <param name="dbParams">Parameters for the where clause, in in the above example - [new DbMapParameter("id", System.Data.DbType.Int32, 355)]</param>
        /// <param name="limit">How many records to select</param>
        /// <param name="offset">From which record to start take records</param>
        /// <returns></returns>
        public static List<Domain.TA.Shift> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit = 0, int offset = 0)
        {
            // The caller's clause is rewritten by dbHelper before it is placed after the quoted
            // table name and a single space.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            var sqlSelectAll = $"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";

            // Paging is added to the whole statement once the clause is in place, so the limit and
            // offset act on the filtered result.
            sqlSelectAll = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelectAll, limit, offset);

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlSelectAll;

                // Each DbMapParameter becomes a provider parameter with the same name, DbType and
                // value, then goes through PrepareParameter. The names must match the placeholders
                // in sqlWhere. A null or empty list adds nothing.
                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (var currParam in dbParams)
                        {
                            var dbParam = dbCommand.CreateParameter();
                            dbParam.ParameterName = currParam.Name;
                            dbParam.DbType = currParam.ParamType;
                            dbParam.Value = currParam.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbParam);
                            dbCommand.Parameters.Add(dbParam);
                        }
                    }
                }

                var oAllShiftsList = new List<Domain.TA.Shift>();

                using (var dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        oAllShiftsList.Add(MapFromReader(dbReader));
                }

                return oAllShiftsList;
            }
        }

        /// <summary>
        /// Select all records from the mapped table with given custom SQL and params
        /// 
        /// </summary>
        /// <param name="sql">Custom SQL statement</param>
        /// <param name="dbParams">Parameters for the SQL, if any</param>
        /// <returns></returns>
        public static List<Domain.TA.Shift> SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams);
        }

        /// <summary>
        /// Select sliced records from the mapped table with given custom SQL and params
        /// 
        /// </summary>
        /// <param name="sql">Custom SQL statement</param>
        /// <param name="dbParams">Parameters for the SQL, if any</param>
        /// <param name="limit">How many records to select</param>
        /// <param name="offset">From which record to start take records</param>
        /// <returns></returns>
        public static List<Domain.TA.Shift> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit = 0, int offset = 0)
        {
            // The caller's SQL is the whole statement. It should select the eight columns in the
            // order MapFromReader reads them, because each row passes through that method.
            string sqlSelectAll = sql;

            // The full statement, not just a WHERE part, goes through PrepareWhereClause here
            // before paging is added.
            sqlSelectAll = DBManager.dbHelper.PrepareWhereClause(sqlSelectAll);

            sqlSelectAll = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelectAll, limit, offset);

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlSelectAll;

                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (var currParam in dbParams)
                        {
                            var dbParam = dbCommand.CreateParameter();
                            dbParam.ParameterName = currParam.Name;
                            dbParam.DbType = currParam.ParamType;
                            dbParam.Value = currParam.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbParam);
                            dbCommand.Parameters.Add(dbParam);
                        }
                    }
                }

                var oAllShiftsList = new List<Domain.TA.Shift>();

                using (var dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        oAllShiftsList.Add(MapFromReader(dbReader));
                }

                return oAllShiftsList;
            }
        }

        /// <summary>
        /// Select first record from the mapped table with given where clause and params
        /// 
        /// </summary>
        /// <param name="sqlWhere">SQL WHERE clause contains all clauses after the "FROM xxx WHERE", e.g PK_id = @id</param>
        /// <param name="dbParams">Parameters for the where clause, in in the above example - [new DbMapParameter("id", System.Data.DbType.Int32, 355)]</param>
        /// <returns></returns>
        public static Domain.TA.Shift SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // Asks for at most one row (limit 1, offset 0) and returns it, or null when no row
            // matches. Which row comes first depends on any ORDER BY in sqlWhere.
            var records = SlicedSelectAllWhere(sqlWhere, dbParams, 1);

            if (records != null)
                if (records.Count > 0)
                    return records[0];

            return null;
        }

        /// <summary>
        /// Count records from the mapped table with given where clause and params
        /// 
        /// </summary>
        /// <param name="sqlWhere">SQL WHERE clause contains all clauses after the "FROM xxx WHERE", e.g PK_id = @id</param>
        /// <param name="dbParams">Parameters for the where clause, in in the above example - [new DbMapParameter("id", System.Data.DbType.Int32, 355)]</param>
        /// <returns></returns>
        public static int Count(string sqlWhere, List<DbMapParameter>? dbParams = null)
        {
            // Uses the same clause handling as SlicedSelectAllWhere, so a clause that works there
            // gives the matching row count here.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            var sqlCount = $"SELECT count(*) FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlCount;

                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (var currParam in dbParams)
                        {
                            var dbParam = dbCommand.CreateParameter();
                            dbParam.ParameterName = currParam.Name;
                            dbParam.DbType = currParam.ParamType;
                            dbParam.Value = currParam.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbParam);
                            dbCommand.Parameters.Add(dbParam);
                        }
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // such as a 64-bit count, as long as it fits in an int.
                int iResult = Convert.ToInt32(dbCommand.ExecuteScalar());

                return iResult;
            }
        }

        /// <summary>
        /// Delete the record from the mapped table accordings the id of given object
        /// </summary>
        /// <param name="objShift">Domain object to delete, id property is mandatory</param>
        /// <returns>Number of affected rows</returns>
        public static int Delete(Domain.TA.Shift objShift)
        {
            // Removes the row for good by objShift.Id and returns the affected-row count, so 0
            // means nothing matched. Only Id is read from objShift.
            var clause = $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = clause;

                var param = dbCommand.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objShift.Id;
                dbCommand.Parameters.Add(param);

                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Delete records from the mapped table with given where clause and params
        /// 
        /// </summary>
        /// <param name="sqlWhere">SQL WHERE clause contains all clauses after the "FROM xxx WHERE", e.g PK_id = @id</param>
        /// <param name="dbParams">Parameters for the where clause, in in the above example - [new DbMapParameter("id", System.Data.DbType.Int32, 355)]</param>
        /// <returns></returns>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Removes every row that the prepared clause matches. A clause matching all rows
            // empties the table, and the return value is the number of rows removed.
            var clause = $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = clause;

                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (var currParam in dbParams)
                        {
                            var dbParam = dbCommand.CreateParameter();
                            dbParam.ParameterName = currParam.Name;
                            dbParam.DbType = currParam.ParamType;
                            dbParam.Value = currParam.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbParam);
                            dbCommand.Parameters.Add(dbParam);
                        }
                    }
                }

                int iResult = Convert.ToInt32(dbCommand.ExecuteNonQuery());

                return iResult;
            }
        }

        /// <summary>
        /// Starts from a new Shift and sets only the columns that are not DBNull, so a NULL column
        /// leaves that property at the default a new Shift has.
        /// </summary>
        public static Domain.TA.Shift MapFromReader(System.Data.Common.DbDataReader dbReader)
        {
            var objShift = new Domain.TA.Shift();

            if (!dbReader.IsDBNull(0)) objShift.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objShift.Name = dbReader.GetString(1);
            if (!dbReader.IsDBNull(2)) objShift.Description = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3)) objShift.Position = dbReader.GetInt32(3);
            // The stored integer is cast to ShiftTypes without a range check; a value of 2, for
            // example, becomes (ShiftTypes)2 whether or not that member is named.
            if (!dbReader.IsDBNull(4)) objShift.ShiftType = (Domain.TA.ShiftTypes)dbReader.GetInt32(4);
            // Convert.ToBoolean on GetValue accepts a native boolean column as well as a numeric
            // one, where any nonzero number gives true, so both storage styles read correctly.
            if (!dbReader.IsDBNull(5)) objShift.SendMail = Convert.ToBoolean(dbReader.GetValue(5));
            if (!dbReader.IsDBNull(6)) objShift.UseForTACalculations = Convert.ToBoolean(dbReader.GetValue(6));
            if (!dbReader.IsDBNull(7)) objShift.ForUserId = dbReader.GetInt32(7);

            return objShift;
        }

        /// <summary>
        /// Insert and Update both call this. The seven names it binds, p1_Name to p7_ForUserId,
        /// must match the placeholders in InsertProperties and UpdateProperties. Id is not among
        /// them.
        /// </summary>
        public static void AddParameters(FentevoCommand command, Domain.TA.Shift objShift)
        {
            var p1_Name = command.CreateParameter();
            p1_Name.ParameterName = "p1_Name";
            p1_Name.DbType = DbType.String;
            // A null string is sent as DBNull.Value, so the column is stored as NULL.
            if (objShift.Name != null)
                p1_Name.Value = objShift.Name;
            else
                p1_Name.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p1_Name);
            command.Parameters.Add(p1_Name);

            var p2description = command.CreateParameter();
            p2description.ParameterName = "p2_Description";
            p2description.DbType = DbType.String;
            if (objShift.Description != null)
                p2description.Value = objShift.Description;
            else
                p2description.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p2description);
            command.Parameters.Add(p2description);

            var p3Position = command.CreateParameter();
            p3Position.ParameterName = "p3_Position";
            p3Position.DbType = DbType.Int32;
            // Position is bound as it is, with no null handling, unlike the two string fields.
            p3Position.Value = objShift.Position;
            DBManager.dbHelper.PrepareParameter(ref p3Position);
            command.Parameters.Add(p3Position);

            var p4ShiftType = command.CreateParameter();
            p4ShiftType.ParameterName = "p4_ShiftType";
            p4ShiftType.DbType = DbType.Int32;
            // The enum value is assigned with DbType Int32 declared, matching the integer that
            // MapFromReader casts back into ShiftTypes.
            p4ShiftType.Value = objShift.ShiftType;
            DBManager.dbHelper.PrepareParameter(ref p4ShiftType);
            command.Parameters.Add(p4ShiftType);

            var p5SendMail = command.CreateParameter();
            p5SendMail.ParameterName = "p5_SendMail";
            // The storage type for boolean columns comes from DBManager.DbBoolType, not a fixed
            // DbType, and MapFromReader's Convert.ToBoolean reads it back either way.
            p5SendMail.DbType = DBManager.DbBoolType;
            p5SendMail.Value = objShift.SendMail;
            DBManager.dbHelper.PrepareParameter(ref p5SendMail);
            command.Parameters.Add(p5SendMail);

            var p6UseForTACalculations = command.CreateParameter();
            p6UseForTACalculations.ParameterName = "p6_UseForTACalculations";
            p6UseForTACalculations.DbType = DBManager.DbBoolType;
            p6UseForTACalculations.Value = objShift.UseForTACalculations;
            DBManager.dbHelper.PrepareParameter(ref p6UseForTACalculations);
            command.Parameters.Add(p6UseForTACalculations);

            var p7ForUserId = command.CreateParameter();
            p7ForUserId.ParameterName = "p7_ForUserId";
            p7ForUserId.DbType = DbType.Int32;
            // ForUserId is bound directly, so whatever it holds, including 0, is written as the
            // stored value; it is not converted to NULL here.
            p7ForUserId.Value = objShift.ForUserId;
            DBManager.dbHelper.PrepareParameter(ref p7ForUserId);
            command.Parameters.Add(p7ForUserId);
        }
    }
}
