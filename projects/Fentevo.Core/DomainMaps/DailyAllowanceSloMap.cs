/*
 * Reads and writes DailyAllowanceSlo rows in one database table using SQL text built from five
 * static fragments. SetSQLs must run before any other method, because every statement joins its
 * column lists, key clause and table name, and all five start as empty strings. Insert and Update
 * bind the eight non-key fields through AddParameters. Every read turns rows into objects through
 * MapFromReader, which reads columns by position. The plain SelectAllWhere and SelectAllCustom
 * calls pass a limit and offset of zero to their sliced versions, so each query path shares one
 * way of binding DbMapParameter lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Every member is static, so the SQL fragments set through SetSQLs are shared by all callers
    /// of this map in the process.
    /// </summary>
    public class DailyAllowanceSloMap
    {
        /// <summary>
        /// Insert puts this right after the quoted table name with no separator, so it must start
        /// with its own space and hold both the column list and the VALUES part that names the p1
        /// to p8 parameters.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Each select puts these columns into its statement, so their order must match the
        /// ordinals MapFromReader reads: Id, Deleted, the six decimal fields, then ValidFrom.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Update, Select and Delete add this with no separator and bind only a parameter named
        /// par_Id, so the clause must begin with a space and refer to that parameter.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments at once. A later call swaps the SQL for every caller,
        /// including calls that run afterwards on other threads.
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
            // Prefixes the first column and each column that follows ", ". For example, "Id,
            // Deleted" with alias "d" gives "d.Id, d.Deleted". A list joined by a comma without a
            // space would get the prefix only on its first column.
            var sqlAliasProperties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sqlAliasProperties;
        }

        public static int Insert(DailyAllowanceSlo objDailyAllowanceSlo)
        {
            // Id is not among the bound parameters. The value ExecuteInsert returns is written
            // back to the passed object, so the caller's instance holds the new key after this
            // returns.
            var sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objDailyAllowanceSlo);
                objDailyAllowanceSlo.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(DailyAllowanceSlo));
            }
            return objDailyAllowanceSlo.Id;
        }

        public static int Update(DailyAllowanceSlo objDailyAllowanceSlo)
        {
            // The key clause comes after UpdateProperties, so that fragment must end where a WHERE
            // can follow. The result is the affected-row count from ExecuteNonQuery, so 0 means no
            // row had this Id.
            var sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // par_Id is added before the p1 to p8 field parameters. Providers that bind by
                // position instead of by name would need the SQL placeholders in that same order.
                var param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objDailyAllowanceSlo.Id;

                command.Parameters.Add(param);
                AddParameters(command, objDailyAllowanceSlo);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null when no row matches the id. It never returns an empty default object.
        /// </summary>
        public static DailyAllowanceSlo? Select(int id)
        {
            var sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                var param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = id;
                command.Parameters.Add(param);

                var result = new DailyAllowanceSlo();
                // SingleRow lets the provider stop after the first row. The key clause is expected
                // to match at most one row anyway.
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
        /// Same as the full overload with no extra where text or parameters. With includeDeleted
        /// false, only rows whose Deleted column is false are returned.
        /// </summary>
        public static List<DailyAllowanceSlo> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

        public static List<DailyAllowanceSlo> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
        {
            var sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // The cache clause is appended before the Deleted filter below. If both are given, the
            // Deleted filter is joined to the cache clause with " and Deleted=...".
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // When deleted rows are excluded, a false boolean is bound and the filter is
                // added. For example, cacheWhereClause "where Type=1" gives "... where Type=1 and
                // Deleted=" followed by DbParamChar and "deleted". A null or whitespace clause
                // gets " where Deleted=" instead.
                if (!includeDeleted)
                {
                    // In the SQL text the placeholder is prefixed with DBManager.DbParamChar,
                    // while the parameter object is named just "deleted".
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where Deleted=" : " and Deleted=") + DBManager.DbParamChar + "deleted";

                    var param = command.CreateParameter();
                    param.ParameterName = "deleted";
                    param.DbType = DbType.Boolean;
                    param.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    command.Parameters.Add(param);
                }

                // Caller parameters are bound after the deleted flag. Their names must match the
                // placeholders inside cacheWhereClause.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // CommandText is set only here because the Deleted filter may still be added to
                // sql inside the using block.
                command.CommandText = sql;
                var result = new List<DailyAllowanceSlo>();
                using (var dbReader = command.ExecuteReader())
                {
                    // Rows are read until Read returns false. Each row becomes a new object
                    // through MapFromReader.
                    while (dbReader.HasRows && dbReader.Read())
                        result.Add(MapFromReader(dbReader));
                }
                return result;
            }
        }

        public static List<DailyAllowanceSlo> SelectAllWhere(string? sqlWhere, List<DbMapParameter>? dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<DailyAllowanceSlo> SlicedSelectAllWhere(string? sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            // The caller's where text first goes through the helper, then is appended after the
            // table name with a space. The offset and limit clauses are added last, so they follow
            // the where text.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                var result = new List<DailyAllowanceSlo>();
                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        result.Add(MapFromReader(dbReader));
                }
                return result;
            }
        }

        /// <summary>
        /// Runs caller-written SQL with no limit or offset, by passing zero for both to
        /// SlicedSelectAllCustom.
        /// </summary>
        public static List<DailyAllowanceSlo> SelectAllCustom(string? sql, List<DbMapParameter>? dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<DailyAllowanceSlo> SlicedSelectAllCustom(string? sql, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            // The whole caller-supplied statement goes through PrepareWhereClause and
            // AddOffsetLimitClauses. Its select list must still produce columns in the order
            // MapFromReader reads them.
            var sqlCustom = sql;
            sqlCustom = DBManager.dbHelper.PrepareWhereClause(sqlCustom);
            sqlCustom = DBManager.dbHelper.AddOffsetLimitClauses(sqlCustom, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCustom;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                var result = new List<DailyAllowanceSlo>();
                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        result.Add(MapFromReader(dbReader));
                }
                return result;
            }
        }

        /// <summary>
        /// Asks for a slice of limit 1 and offset 0 and returns the first object, or null when
        /// nothing matches.
        /// </summary>
        public static DailyAllowanceSlo? SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            var result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (result != null && result.Count > 0)
                return result[0];
            else
                return null;
        }

        public static int Count(string? sqlWhere, List<DbMapParameter>? dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // Uses the same where preparation as SlicedSelectAllWhere, so a clause and parameter
            // list built for one can be reused to count the other's rows.
            var sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // ExecuteScalar returns an object. Convert.ToInt32 accepts whichever numeric type
                // the provider uses for count(*).
                int result = Convert.ToInt32(command.ExecuteScalar());
                return result;
            }
        }

        /// <summary>
        /// Removes the row itself rather than setting Deleted. Only Id is read from the object. The
        /// return value is the number of rows removed, and 0 means no row had that Id.
        /// </summary>
        public static int Delete(DailyAllowanceSlo objDailyAllowanceSlo)
        {
            var sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                var param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objDailyAllowanceSlo.Id;

                command.Parameters.Add(param);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Every row matching the prepared where text is removed. The return value is the
        /// affected-row count.
        /// </summary>
        public static int DeleteAllWhere(string? sqlWhere, List<DbMapParameter>? dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // The parameters are bound by name, so each DbMapParameter name must match a
                // placeholder in the where text.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                int result = Convert.ToInt32(command.ExecuteNonQuery());
                return result;
            }
        }

        /// <summary>
        /// Columns are read by ordinal, not by name. A NULL column leaves that property at the
        /// value a new DailyAllowanceSlo has.
        /// </summary>
        public static DailyAllowanceSlo MapFromReader(DbDataReader dbReader)
        {
            var result = new DailyAllowanceSlo();
            if (!dbReader.IsDBNull(0))
                result.Id = dbReader.GetInt32(0);

            // Deleted is read with GetValue and Convert.ToBoolean rather than GetBoolean, so a
            // provider that returns the flag as a number still maps. For example, 1 gives true and
            // 0 gives false.
            if (!dbReader.IsDBNull(1))
                result.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

            if (!dbReader.IsDBNull(2))
                result.ReducedAllowanceAmount = dbReader.GetDecimal(2);

            if (!dbReader.IsDBNull(3))
                result.HalfAllowanceAmount = dbReader.GetDecimal(3);

            if (!dbReader.IsDBNull(4))
                result.FullAllowanceAmount = dbReader.GetDecimal(4);

            if (!dbReader.IsDBNull(5))
                result.HalfAllowanceReducedPercentageForIncludedBreakfast = dbReader.GetDecimal(5);

            if (!dbReader.IsDBNull(6))
                result.FullAllowanceReducedPercentageForIncludedBreakfast = dbReader.GetDecimal(6);

            if (!dbReader.IsDBNull(7))
                result.CostPerKmForPrivateVehicle = dbReader.GetDecimal(7);

            // ValidFrom is read last, at ordinal 8, matching its place as the final parameter in
            // AddParameters.
            if (!dbReader.IsDBNull(8))
                result.ValidFrom = dbReader.GetDateTime(8);

            return result;
        }

        /// <summary>
        /// Binds the eight non-key fields as p1 to p8. Id is never bound here. Update binds it
        /// separately, and Insert takes it from the database.
        /// </summary>
        public static void AddParameters(FentevoCommand command, DailyAllowanceSlo objDailyAllowanceSlo)
        {
            // Deleted uses DBManager.DbBoolType rather than a fixed DbType. This lets each
            // database decide how the flag is stored.
            var p1_Deleted = command.CreateParameter();
            p1_Deleted.ParameterName = "p1_Deleted";
            p1_Deleted.DbType = DBManager.DbBoolType;
            p1_Deleted.Value = objDailyAllowanceSlo.Deleted;
            DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
            command.Parameters.Add(p1_Deleted);

            var p2_ReducedAllowanceAmount = command.CreateParameter();
            p2_ReducedAllowanceAmount.ParameterName = "p2_ReducedAllowanceAmount";
            p2_ReducedAllowanceAmount.DbType = DbType.Decimal;
            p2_ReducedAllowanceAmount.Value = objDailyAllowanceSlo.ReducedAllowanceAmount;
            DBManager.dbHelper.PrepareParameter(ref p2_ReducedAllowanceAmount);
            command.Parameters.Add(p2_ReducedAllowanceAmount);

            var p3_HalfAllowanceAmount = command.CreateParameter();
            p3_HalfAllowanceAmount.ParameterName = "p3_HalfAllowanceAmount";
            p3_HalfAllowanceAmount.DbType = DbType.Decimal;
            p3_HalfAllowanceAmount.Value = objDailyAllowanceSlo.HalfAllowanceAmount;
            DBManager.dbHelper.PrepareParameter(ref p3_HalfAllowanceAmount);
            command.Parameters.Add(p3_HalfAllowanceAmount);

            var p4_FullAllowanceAmount = command.CreateParameter();
            p4_FullAllowanceAmount.ParameterName = "p4_FullAllowanceAmount";
            p4_FullAllowanceAmount.DbType = DbType.Decimal;
            p4_FullAllowanceAmount.Value = objDailyAllowanceSlo.FullAllowanceAmount;
            DBManager.dbHelper.PrepareParameter(ref p4_FullAllowanceAmount);
            command.Parameters.Add(p4_FullAllowanceAmount);

            // These two parameter names are shorter than the properties they carry. The
            // placeholders in InsertProperties and UpdateProperties must use these exact names.
            var p5_HalfAllowanceReducedPercent = command.CreateParameter();
            p5_HalfAllowanceReducedPercent.ParameterName = "p5_HalfAllowanceReducedPercent";
            p5_HalfAllowanceReducedPercent.DbType = DbType.Decimal;
            p5_HalfAllowanceReducedPercent.Value = objDailyAllowanceSlo.HalfAllowanceReducedPercentageForIncludedBreakfast;
            DBManager.dbHelper.PrepareParameter(ref p5_HalfAllowanceReducedPercent);
            command.Parameters.Add(p5_HalfAllowanceReducedPercent);

            var p6_FullAllowanceReducedPercent = command.CreateParameter();
            p6_FullAllowanceReducedPercent.ParameterName = "p6_FullAllowanceReducedPercent";
            p6_FullAllowanceReducedPercent.DbType = DbType.Decimal;
            p6_FullAllowanceReducedPercent.Value = objDailyAllowanceSlo.FullAllowanceReducedPercentageForIncludedBreakfast;
            DBManager.dbHelper.PrepareParameter(ref p6_FullAllowanceReducedPercent);
            command.Parameters.Add(p6_FullAllowanceReducedPercent);

            var p7_CostPerKmForPrivateVehicle = command.CreateParameter();
            p7_CostPerKmForPrivateVehicle.ParameterName = "p7_CostPerKmForPrivateVehicle";
            p7_CostPerKmForPrivateVehicle.DbType = DbType.Decimal;
            p7_CostPerKmForPrivateVehicle.Value = objDailyAllowanceSlo.CostPerKmForPrivateVehicle;
            DBManager.dbHelper.PrepareParameter(ref p7_CostPerKmForPrivateVehicle);
            command.Parameters.Add(p7_CostPerKmForPrivateVehicle);

            // ValidFrom uses DBManager.DbDateType, so the date type in use depends on the
            // configured database, just as it does for the Deleted flag.
            var p8_ValidFrom = command.CreateParameter();
            p8_ValidFrom.ParameterName = "p8_ValidFrom";
            p8_ValidFrom.DbType = DBManager.DbDateType;
            p8_ValidFrom.Value = objDailyAllowanceSlo.ValidFrom;
            DBManager.dbHelper.PrepareParameter(ref p8_ValidFrom);
            command.Parameters.Add(p8_ValidFrom);
        }
    }
}
