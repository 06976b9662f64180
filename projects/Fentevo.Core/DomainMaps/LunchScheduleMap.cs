/*
 * Reads and writes LunchSchedule rows through SQL fragments that SetSQLs stores in static fields,
 * so SetSQLs must run before any other method; until then every fragment is an empty string. Each
 * operation concatenates those fragments with the DBManager quote character around the table name,
 * creates a command from DBManager.dbHelper, binds parameters, and executes it. Row results all
 * pass through MapFromReader. Insert and Update bind the four non-key columns through
 * AddParameters, while Select, Update and Delete bind the key as par_Id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;

namespace Fentevo.DomainMaps
{
    public class LunchScheduleMap
    {
        /// <summary>
        /// Appended to the quoted table name with no space between them, so this fragment has to
        /// supply the whole rest of the INSERT, column list and values included, naming the p1_ to
        /// p4_ parameters that AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// MapFromReader reads columns by position, so this list has to yield Id, Deleted, PlaceId,
        /// IntervalId and Minutes at ordinals 0 to 4, in that order.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no space in Select, Update and Delete, so it must carry its own leading
        /// whitespace and WHERE keyword and refer to the par_Id parameter those methods bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments in one call, and every later statement uses the new values.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update,
            string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Prefixes the first column and every column that follows a ", " separator. For
            // example, "Id, Deleted, PlaceId" with alias "ls" becomes "ls.Id, ls.Deleted,
            // ls.PlaceId", while a list written as "Id,Deleted" would get only the first prefix.
            var selectPropertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectPropertiesWithAlias;
        }

        /// <summary>
        /// ExecuteInsert returns the generated key. It is stored on the passed object as well as
        /// returned, so the caller's instance is changed in place.
        /// </summary>
        public static int Insert(LunchSchedule objLunchSchedule)
        {
            var sql = $"INSERT INTO {DBManager.IQC}{TableName}{DBManager.IQC}{InsertProperties}";

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objLunchSchedule);
                objLunchSchedule.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(LunchSchedule));
            }

            return objLunchSchedule.Id;
        }

        public static int Update(LunchSchedule objLunchSchedule)
        {
            var sql = $"UPDATE {DBManager.IQC}{TableName}{DBManager.IQC} SET {UpdateProperties}{PrimaryKeyWhereClause}";

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // par_Id is added before the column parameters, and the key itself is never among
                // the updated columns.
                var dbp1 = command.CreateParameter();
                dbp1.DbType = DbType.Int32;
                dbp1.ParameterName = "par_Id";
                dbp1.Value = objLunchSchedule.Id;
                command.Parameters.Add(dbp1);
                AddParameters(command, objLunchSchedule);
                // Returns the affected row count, which is 0 when no row has this Id.
                return command.ExecuteNonQuery();
            }
        }

        public static LunchSchedule Select(int id)
        {
            var sql = $"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                var dbp1 = command.CreateParameter();
                dbp1.DbType = DbType.Int32;
                dbp1.ParameterName = "par_Id";
                dbp1.Value = id;
                command.Parameters.Add(dbp1);
                LunchSchedule objLunchSchedule = new LunchSchedule();
                // SingleRow only hints to the provider that one row is expected. Any further
                // matching rows are ignored.
                using (DbDataReader dr = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // When no row matches, the method returns null instead of an empty
                    // LunchSchedule.
                    if (dr.HasRows && dr.Read()) objLunchSchedule = MapFromReader(dr);
                    else return null;
                }
                return objLunchSchedule;
            }
        }

        public static List<LunchSchedule> SelectAll(bool includeDeleted)
        {
            // A call with only the boolean argument binds to this overload, which passes no extra
            // clause and no parameters.
            return SelectAll(includeDeleted, null, null);
        }

        public static List<LunchSchedule> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            var sql = $"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}";
            // The clause is appended as given. When present, it must begin with its own WHERE,
            // because the Deleted filter below only adds "and" after it.
            if (cacheWhereClause != null)
                sql += $" {cacheWhereClause}";
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // Appended after any cache clause, joined to it with "and".
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + $" Deleted={DBManager.DbParamChar}deleted";
                    var dbDeleted = command.CreateParameter();
                    dbDeleted.ParameterName = "deleted";
                    dbDeleted.DbType = DbType.Boolean;
                    dbDeleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref dbDeleted);
                    command.Parameters.Add(dbDeleted);
                }

                // Caller parameters are added after the deleted parameter, and their names must
                // match placeholders in cacheWhereClause.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mp in dbParams)
                    {
                        var dbNewParam = command.CreateParameter();
                        dbNewParam.ParameterName = mp.Name;
                        dbNewParam.DbType = mp.ParamType;
                        dbNewParam.Value = mp.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbNewParam);
                        command.Parameters.Add(dbNewParam);
                    }
                }

                // CommandText is assigned only here, after the Deleted filter may have been
                // appended to sql.
                command.CommandText = sql;
                List<LunchSchedule> lstLunchSchedule = new List<LunchSchedule>();
                using (DbDataReader dr = command.ExecuteReader())
                {
                    while (dr.HasRows && dr.Read()) lstLunchSchedule.Add(MapFromReader(dr));
                }
                return lstLunchSchedule;
            }
        }

        public static List<LunchSchedule> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller's WHERE text goes through PrepareWhereClause first. AddOffsetLimitClauses
        /// then wraps the full statement with the given limit and offset. SelectAllWhere passes 0
        /// for both, and SelectOneWhere passes limit 1 with offset 0.
        /// </summary>
        public static List<LunchSchedule> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var sql = $"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mp in dbParams)
                    {
                        var dbNewParam = command.CreateParameter();
                        dbNewParam.ParameterName = mp.Name;
                        dbNewParam.DbType = mp.ParamType;
                        dbNewParam.Value = mp.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbNewParam);
                        command.Parameters.Add(dbNewParam);
                    }
                }

                List<LunchSchedule> lstLunchSchedule = new List<LunchSchedule>();
                using (DbDataReader dr = command.ExecuteReader())
                {
                    while (dr.HasRows && dr.Read()) lstLunchSchedule.Add(MapFromReader(dr));
                }
                return lstLunchSchedule;
            }
        }

        public static List<LunchSchedule> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<LunchSchedule> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            var customSql = sql;
            // The whole caller statement, not just a WHERE clause, goes through
            // PrepareWhereClause. Its column order must still match what MapFromReader expects.
            customSql = DBManager.dbHelper.PrepareWhereClause(customSql);
            customSql = DBManager.dbHelper.AddOffsetLimitClauses(customSql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = customSql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mp in dbParams)
                    {
                        var dbNewParam = command.CreateParameter();
                        dbNewParam.ParameterName = mp.Name;
                        dbNewParam.DbType = mp.ParamType;
                        dbNewParam.Value = mp.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbNewParam);
                        command.Parameters.Add(dbNewParam);
                    }
                }

                List<LunchSchedule> lstLunchSchedule = new List<LunchSchedule>();
                using (DbDataReader dr = command.ExecuteReader())
                {
                    while (dr.HasRows && dr.Read()) lstLunchSchedule.Add(MapFromReader(dr));
                }
                return lstLunchSchedule;
            }
        }

        public static LunchSchedule SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for at most one row at offset 0.
            var lst = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            // The property pattern also rejects a null list, so the method returns null both for
            // no match and for no list.
            if (lst is { Count: > 0 })
                return lst[0];
            return null;
        }

        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // count(*) ignores the Deleted flag unless sqlWhere filters on it.
            var sql = $"SELECT count(*) FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mp in dbParams)
                    {
                        var dbNewParam = command.CreateParameter();
                        dbNewParam.ParameterName = mp.Name;
                        dbNewParam.DbType = mp.ParamType;
                        dbNewParam.Value = mp.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbNewParam);
                        command.Parameters.Add(dbNewParam);
                    }
                }

                // Convert.ToInt32 accepts the wider numeric types some providers return for
                // count(*). It throws OverflowException when the count is above int.MaxValue.
                var count = Convert.ToInt32(command.ExecuteScalar());
                return count;
            }
        }

        public static int Delete(LunchSchedule objLunchSchedule)
        {
            // This removes the row physically by key. Only objLunchSchedule.Id is read, and the
            // Deleted flag is neither consulted nor set.
            var sql = $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                var dbp1 = command.CreateParameter();
                dbp1.DbType = DbType.Int32;
                dbp1.ParameterName = "par_Id";
                dbp1.Value = objLunchSchedule.Id;
                command.Parameters.Add(dbp1);
                return command.ExecuteNonQuery();
            }
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // Every row matching the prepared clause is removed, including rows already flagged
            // Deleted.
            var sql = $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mp in dbParams)
                    {
                        var dbNewParam = command.CreateParameter();
                        dbNewParam.ParameterName = mp.Name;
                        dbNewParam.DbType = mp.ParamType;
                        dbNewParam.Value = mp.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbNewParam);
                        command.Parameters.Add(dbNewParam);
                    }
                }

                // ExecuteNonQuery returns the affected row count, so 0 means nothing matched.
                var count = Convert.ToInt32(command.ExecuteNonQuery());
                return count;
            }
        }

        public static LunchSchedule MapFromReader(DbDataReader dbReader)
        {
            // A column that is NULL leaves its property at its default value, for example 0 for
            // PlaceId or false for Deleted.
            LunchSchedule o = new LunchSchedule();
            if (!dbReader.IsDBNull(0)) o.Id = dbReader.GetInt32(0);
            // Convert.ToBoolean accepts both boolean and numeric column values, so a stored 1 maps
            // to true and 0 to false.
            if (!dbReader.IsDBNull(1)) o.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) o.PlaceId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) o.IntervalId = dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) o.Minutes = dbReader.GetInt32(4);
            return o;
        }

        /// <summary>
        /// Binds the four non-key columns as p1_Deleted, p2_PlaceId, p3_IntervalId and p4_Minutes.
        /// Id is bound separately by Update and not at all by Insert.
        /// </summary>
        public static void AddParameters(FentevoCommand command, LunchSchedule objLunchSchedule)
        {
            var par1 = command.CreateParameter();
            par1.ParameterName = "p1_Deleted";
            // Deleted uses the database-specific DBManager.DbBoolType here, whereas SelectAll
            // binds its deleted filter as DbType.Boolean.
            par1.DbType = DBManager.DbBoolType;
            par1.Value = objLunchSchedule.Deleted;
            // Each parameter passes through PrepareParameter before it is added.
            DBManager.dbHelper.PrepareParameter(ref par1);
            command.Parameters.Add(par1);

            var par2 = command.CreateParameter();
            par2.ParameterName = "p2_PlaceId";
            par2.DbType = DbType.Int32;
            par2.Value = objLunchSchedule.PlaceId;
            DBManager.dbHelper.PrepareParameter(ref par2);
            command.Parameters.Add(par2);

            var par3 = command.CreateParameter();
            par3.ParameterName = "p3_IntervalId";
            par3.DbType = DbType.Int32;
            par3.Value = objLunchSchedule.IntervalId;
            DBManager.dbHelper.PrepareParameter(ref par3);
            command.Parameters.Add(par3);

            var par4 = command.CreateParameter();
            par4.ParameterName = "p4_Minutes";
            par4.DbType = DbType.Int32;
            par4.Value = objLunchSchedule.Minutes;
            DBManager.dbHelper.PrepareParameter(ref par4);
            command.Parameters.Add(par4);
        }
    }
}
