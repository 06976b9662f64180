/*
 * Maps WorkSchedule objects to and from rows through DBManager.dbHelper, putting SQL together from
 * static fragments that SetSQLs must fill first; until then the table name and column lists are
 * empty strings. Insert and Update bind the five non-key values through AddParameters as p1_ to
 * p5_ parameters, and Select, Update and Delete bind the key as par_Id for PrimaryKeyWhereClause.
 * Every query hands its reader to MapFromReader, which reads by position, so the select list must
 * keep Id, UserId, PlaceId, StartTime, EndTime, Notes in that order. No Deleted value is read or
 * bound, so SelectAll adds no filter of its own.
 */
using Fentevo.DAL;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLibEX;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// All state is static, so every caller shares the fragments last passed to SetSQLs.
    /// </summary>
    public class WorkScheduleMap
    {
        /// <summary>
        /// insert is appended right after the quoted table name, and update follows " SET ".
        /// primaryKeyWhereClause is joined with no separator to SELECT, UPDATE and DELETE, so it
        /// must start with a space and use par_Id. A second call replaces the fragments for
        /// everyone.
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
        /// Puts alias before each column. With "Id, UserId, PlaceId" and alias "ws" the result is
        /// "ws.Id, ws.UserId, ws.PlaceId". Only a comma followed by a space is treated as a
        /// separator.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string sql = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sql;
        }

        /// <summary>
        /// Everything after the table name in the INSERT comes from here, and it may refer only to
        /// the p1_ to p5_ names that AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        public static string SelectProperties { get; private set;  } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Binds only the non-key values. ExecuteInsert's returned key overwrites
        /// objWorkSchedule.Id, so the caller's object carries the new key afterwards as well as
        /// receiving it as the return value.
        /// </summary>
        public static int Insert(WorkSchedule objWorkSchedule)
        {
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                AddParameters(command, objWorkSchedule);

                objWorkSchedule.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkSchedule));
            }
            return objWorkSchedule.Id;
        }

        /// <summary>
        /// Binds par_Id ahead of the five values from AddParameters. Returns the affected row
        /// count, so 0 means the Id matched nothing.
        /// </summary>
        public static int Update(WorkSchedule objWorkSchedule)
        {
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objWorkSchedule.Id;
                command.Parameters.Add(param);

                AddParameters(command, objWorkSchedule);

                return command.ExecuteNonQuery();
            }
        }

        public static WorkSchedule Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = id;
                command.Parameters.Add(param);

                // Discarded when a row is read; when no row matches, null is returned instead of
                // this empty object.
                WorkSchedule item = new WorkSchedule();
                using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (reader.HasRows && reader.Read())
                        item = WorkScheduleMap.MapFromReader(reader);
                    else
                        return null;
                }
                return item;
            }
        }

        /// <summary>
        /// Forwards two nulls, so the whole table is read with no clause and no parameters.
        /// </summary>
        public static List<WorkSchedule> SelectAll()
        {
            return SelectAll(null, null);
        }

        public static List<WorkSchedule> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // A null clause adds nothing. Any other clause is appended after a space, so it must
            // supply its own where keyword and placeholders matching dbParams.
            if (cacheWhereClause != null) sql += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Parameters are bound before CommandText is set; nothing runs until
                // ExecuteReader, so this order is harmless.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = par.Name;
                        param.DbType = par.ParamType;
                        param.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                command.CommandText = sql;
                var items = new List<WorkSchedule>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    // With no matching rows the loop never runs and an empty list comes back, not
                    // null.
                    while (reader.HasRows && reader.Read())
                        items.Add(WorkScheduleMap.MapFromReader(reader));
                }
                return items;
            }
        }

        /// <summary>
        /// Hands zero limit and zero offset to the sliced version; AddOffsetLimitClauses decides
        /// what zero means.
        /// </summary>
        public static List<WorkSchedule> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<WorkSchedule> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The prepared clause follows a single space after the table name, so it must include
            // its keyword, and its placeholders must match dbParams.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // Slicing is applied to the finished statement, after the where clause.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = par.Name;
                        param.DbType = par.ParamType;
                        param.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                var items = new List<WorkSchedule>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        items.Add(WorkScheduleMap.MapFromReader(reader));
                }
                return items;
            }
        }

        public static List<WorkSchedule> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<WorkSchedule> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller supplies the whole statement, which still goes through PrepareWhereClause
            // and then slicing. Its columns must follow MapFromReader's ordinal order.
            string customSql = sql;
            customSql = DBManager.dbHelper.PrepareWhereClause(customSql);
            customSql = DBManager.dbHelper.AddOffsetLimitClauses(customSql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = customSql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = par.Name;
                        param.DbType = par.ParamType;
                        param.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                var items = new List<WorkSchedule>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        items.Add(WorkScheduleMap.MapFromReader(reader));
                }
                return items;
            }
        }

        /// <summary>
        /// Requests one row at offset zero and returns it, or null when nothing matched.
        /// </summary>
        public static WorkSchedule SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<WorkSchedule> result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (result != null && result.Count > 0)
                return result[0];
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
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = par.Name;
                        param.DbType = par.ParamType;
                        param.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);

                        command.Parameters.Add(param);
                    }
                }

                // ExecuteScalar returns object; Convert.ToInt32 turns whatever numeric type the
                // provider uses for count(*) into an int.
                int amount = Convert.ToInt32(command.ExecuteScalar());
                return amount;
            }
        }

        /// <summary>
        /// Deletes by Id alone and returns the number of rows removed, which is 0 when no row had
        /// that key.
        /// </summary>
        public static int Delete(WorkSchedule objWorkSchedule)
        {
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objWorkSchedule.Id;
                command.Parameters.Add(param);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every row the prepared clause matches and returns the affected row count.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = par.Name;
                        param.DbType = par.ParamType;
                        param.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);

                        command.Parameters.Add(param);
                    }
                }

                int result = Convert.ToInt32(command.ExecuteNonQuery());
                return result;
            }
        }

        /// <summary>
        /// Ordinals 0 to 5 must match the select list. A NULL column leaves that property at the
        /// value the new WorkSchedule starts with.
        /// </summary>
        public static WorkSchedule MapFromReader(DbDataReader dbReader)
        {
            WorkSchedule item = new WorkSchedule();
            if (!dbReader.IsDBNull(0)) item.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) item.UserId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) item.PlaceId = dbReader.GetInt32(2);
            // GetDateTime requires a date/time column; a NULL StartTime or EndTime is skipped
            // rather than read.
            if (!dbReader.IsDBNull(3)) item.StartTime = dbReader.GetDateTime(3);
            if (!dbReader.IsDBNull(4)) item.EndTime = dbReader.GetDateTime(4);
            if (!dbReader.IsDBNull(5)) item.Notes = dbReader.GetString(5);

            return item;
        }

        /// <summary>
        /// Binds p1_UserId to p5_Notes in a fixed order. Update adds par_Id before calling this,
        /// and Insert calls it alone. InsertProperties and UpdateProperties must use these exact
        /// names.
        /// </summary>
        public static void AddParameters(FentevoCommand command, WorkSchedule objWorkSchedule)
        {
            DbParameter param1 = command.CreateParameter();
            param1.ParameterName = "p1_UserId";
            // UserId and PlaceId are bound as plain integers with no null branch, so whatever
            // value the properties hold is written.
            param1.DbType = DbType.Int32;
            param1.Value = objWorkSchedule.UserId;
            DBManager.dbHelper.PrepareParameter(ref param1);
            command.Parameters.Add(param1);

            DbParameter param2 = command.CreateParameter();
            param2.ParameterName = "p2_PlaceId";
            param2.DbType = DbType.Int32;
            param2.Value = objWorkSchedule.PlaceId;
            DBManager.dbHelper.PrepareParameter(ref param2);
            command.Parameters.Add(param2);

            DbParameter param3 = command.CreateParameter();
            param3.ParameterName = "p3_StartTime";
            // Both times use DBManager.DbDateType, so DBManager chooses the date type rather than
            // this method.
            param3.DbType = DBManager.DbDateType;
            param3.Value = objWorkSchedule.StartTime;
            DBManager.dbHelper.PrepareParameter(ref param3);
            command.Parameters.Add(param3);

            DbParameter param4 = command.CreateParameter();
            param4.ParameterName = "p4_EndTime";
            param4.DbType = DBManager.DbDateType;
            param4.Value = objWorkSchedule.EndTime;
            DBManager.dbHelper.PrepareParameter(ref param4);
            command.Parameters.Add(param4);

            DbParameter param5 = command.CreateParameter();
            param5.ParameterName = "p5_Notes";
            param5.DbType = DbType.String;
            // A null Notes is sent as DBNull.Value so that the column receives NULL instead of
            // failing to bind.
            if (objWorkSchedule.Notes != null)
                param5.Value = objWorkSchedule.Notes;
            else
                param5.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param5);
            command.Parameters.Add(param5);

        }
    }
}
