/*
 * Reads and writes WorkPlanTemplate rows through DBManager.dbHelper, building each SQL statement
 * by joining text fragments held in static fields. SetSQLs must run first; until it does, the
 * table name and column lists are empty strings and every statement comes out incomplete. Insert
 * and Update bind the five non-key values through AddParameters as p1_ to p5_ parameters, while
 * Select, Update and Delete bind the key as par_Id for PrimaryKeyWhereClause. Every read passes
 * its rows to MapFromReader, which reads columns by position, so the select list must keep Id,
 * Deleted, Name, FileName, PeriodMode, TemplateFile in that order.
 */
using Fentevo.DAL;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLibEX;
using Fentevo.FentevoLib.Definitions;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// All members are static, so every caller in the process shares the fragments last passed to
    /// SetSQLs.
    /// </summary>
    public class WorkPlanTemplateMap
    {
        /// <summary>
        /// Stores the fragments each statement is built from. insert is appended directly after the
        /// quoted table name, update follows " SET ", and primaryKeyWhereClause is appended with no
        /// separator to SELECT, UPDATE and DELETE, so it must begin with its own space and refer to
        /// par_Id. Calling this again replaces the fragments for all later calls.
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
        /// Prefixes each column in SelectProperties with alias: with "Id, Deleted, Name" and alias
        /// "t" the result is "t.Id, t.Deleted, t.Name". Only a comma followed by one space counts
        /// as a separator, so a list written as "Id,Deleted" gets only its first column prefixed.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string sql = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sql;
        }

        /// <summary>
        /// Appended straight after the quoted table name, so it must carry everything that follows
        /// it in the INSERT and may use only the parameters that AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Readable from outside but set only through SetSQLs; its column order must match the
        /// ordinals that MapFromReader reads.
        /// </summary>
        public static string SelectProperties { get; private set;  } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Binds only the five values from AddParameters, not Id. dbHelper.ExecuteInsert runs the
        /// command and returns the key, which is written back into objWorkPlanTemplate.Id before
        /// being returned, so the caller's object is changed.
        /// </summary>
        public static int Insert(WorkPlanTemplate objWorkPlanTemplate)
        {
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                AddParameters(command, objWorkPlanTemplate);

                objWorkPlanTemplate.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkPlanTemplate));
            }
            return objWorkPlanTemplate.Id;
        }

        /// <summary>
        /// Binds par_Id first, then the same five values as Insert. The result is the affected row
        /// count from ExecuteNonQuery, so 0 means no row had that key.
        /// </summary>
        public static int Update(WorkPlanTemplate objWorkPlanTemplate)
        {
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objWorkPlanTemplate.Id;
                command.Parameters.Add(param);

                AddParameters(command, objWorkPlanTemplate);

                return command.ExecuteNonQuery();
            }
        }

        public static WorkPlanTemplate Select(int id)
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

                // Placeholder only: it is replaced by MapFromReader's result, or the method
                // returns null when no row matches the id.
                WorkPlanTemplate item = new WorkPlanTemplate();
                // SingleRow tells the provider that one row is enough, since the key identifies at
                // most one.
                using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (reader.HasRows && reader.Read())
                        item = WorkPlanTemplateMap.MapFromReader(reader);
                    else
                        return null;
                }
                return item;
            }
        }

        /// <summary>
        /// Forwards no extra clause and no extra parameters, so only the Deleted filter can
        /// restrict the rows.
        /// </summary>
        public static List<WorkPlanTemplate> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// With a cache clause and includeDeleted false, the Deleted filter follows the cache clause,
        /// joined to it with " and".
        /// </summary>
        public static List<WorkPlanTemplate> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // A null clause adds nothing. Any non-null clause, even a blank one, is appended after
            // a space and must bring its own where keyword, because only the Deleted filter below
            // decides between " where" and " and".
            if (cacheWhereClause != null) sql += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Deleted rows are left out by binding a literal false. A whitespace-only clause
                // counts as absent here, so " where" is used even though the blank text was
                // already appended. Example: with no clause the text ends "FROM <table> where
                // Deleted=<DbParamChar>deleted".
                if (!includeDeleted)
                {
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter param = command.CreateParameter();
                    param.ParameterName = "deleted";
                    param.DbType = DbType.Boolean;
                    param.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    command.Parameters.Add(param);
                }
                // Caller parameters are added after the deleted parameter; their names must match
                // the placeholders in cacheWhereClause.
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
                // CommandText is set only here because the Deleted filter above may still extend
                // sql.
                command.CommandText = sql;
                var items = new List<WorkPlanTemplate>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    // When nothing matches, the loop never runs and an empty list is returned, not
                    // null.
                    while (reader.HasRows && reader.Read())
                        items.Add(WorkPlanTemplateMap.MapFromReader(reader));
                }
                return items;
            }
        }

        /// <summary>
        /// Passes zero for both limit and offset; AddOffsetLimitClauses decides what that does to
        /// the SQL.
        /// </summary>
        public static List<WorkPlanTemplate> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<WorkPlanTemplate> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The prepared text is appended after a single space, so it must be a whole clause,
            // keyword included, whose placeholders match the names in dbParams.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // The slice clauses are added to the finished statement, after the where clause.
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

                var items = new List<WorkPlanTemplate>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        items.Add(WorkPlanTemplateMap.MapFromReader(reader));
                }
                return items;
            }
        }

        public static List<WorkPlanTemplate> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<WorkPlanTemplate> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // sql is a whole statement from the caller, not just a where clause, but it still
            // passes through PrepareWhereClause. Its column list must line up with MapFromReader's
            // ordinals, for example by using SelectPropertiesWithAlias.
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

                var items = new List<WorkPlanTemplate>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        items.Add(WorkPlanTemplateMap.MapFromReader(reader));
                }
                return items;
            }
        }

        /// <summary>
        /// Asks for a slice of one row at offset zero and returns that row, or null when the list
        /// is empty.
        /// </summary>
        public static WorkPlanTemplate SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<WorkPlanTemplate> result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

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

                // Convert.ToInt32 accepts whichever numeric type the provider returns for
                // count(*), including a 64-bit value.
                int amount = Convert.ToInt32(command.ExecuteScalar());
                return amount;
            }
        }

        /// <summary>
        /// Removes the row by key only. Returns the number of rows removed, which is 0 when the Id
        /// has no row.
        /// </summary>
        public static int Delete(WorkPlanTemplate objWorkPlanTemplate)
        {
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objWorkPlanTemplate.Id;
                command.Parameters.Add(param);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every row matched by the prepared where clause, binding parameters the same way
        /// as Count, and returns the affected row count.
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
        /// Reads columns by ordinal 0 to 5, so the order of the select list decides which value
        /// lands in which property. A NULL column leaves that property at the value the new
        /// WorkPlanTemplate starts with.
        /// </summary>
        public static WorkPlanTemplate MapFromReader(DbDataReader dbReader)
        {
            WorkPlanTemplate item = new WorkPlanTemplate();
            if (!dbReader.IsDBNull(0)) item.Id = dbReader.GetInt32(0);
            // Convert.ToBoolean takes the raw value, so a native boolean works, and a numeric
            // Deleted column maps nonzero to true and zero to false.
            if (!dbReader.IsDBNull(1)) item.Deleted = System.Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) item.Name = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3)) item.FileName = dbReader.GetString(3);
            // The stored integer is cast to PeriodModes without a range check, so a number with no
            // named member still comes through as that number.
            if (!dbReader.IsDBNull(4)) item.PeriodMode = (PeriodModes)dbReader.GetInt32(4);
            // The indexer returns object, which is cast to a byte array, so this column must hold
            // binary data.
            if (!dbReader.IsDBNull(5)) item.TemplateFile = (Byte[])dbReader[5];

            return item;
        }

        /// <summary>
        /// Binds the non-key properties in a fixed order as p1_Deleted to p5_TemplateFile. Update
        /// calls it after adding par_Id, and Insert calls it alone. The names must match those used
        /// in InsertProperties and UpdateProperties.
        /// </summary>
        public static void AddParameters(FentevoCommand command, WorkPlanTemplate objWorkPlanTemplate)
        {
            DbParameter param1 = command.CreateParameter();
            param1.ParameterName = "p1_Deleted";
            // The type comes from DBManager.DbBoolType, not DbType.Boolean as in the Deleted
            // filter of SelectAll.
            param1.DbType = DBManager.DbBoolType;
            param1.Value = objWorkPlanTemplate.Deleted;
            DBManager.dbHelper.PrepareParameter(ref param1);
            command.Parameters.Add(param1);

            DbParameter param2 = command.CreateParameter();
            param2.ParameterName = "p2_Name";
            param2.DbType = DbType.String;
            // A null Name is sent as DBNull.Value so that the column receives NULL; FileName and
            // TemplateFile get the same treatment below.
            if (objWorkPlanTemplate.Name != null)
                param2.Value = objWorkPlanTemplate.Name;
            else
                param2.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param2);
            command.Parameters.Add(param2);

            DbParameter param3 = command.CreateParameter();
            param3.ParameterName = "p3_FileName";
            param3.DbType = DbType.String;
            if (objWorkPlanTemplate.FileName != null)
                param3.Value = objWorkPlanTemplate.FileName;
            else
                param3.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param3);
            command.Parameters.Add(param3);

            DbParameter param4 = command.CreateParameter();
            param4.ParameterName = "p4_PeriodMode";
            param4.DbType = DbType.Int32;
            // The enum is bound as DbType.Int32, matching the integer read in MapFromReader.
            param4.Value = objWorkPlanTemplate.PeriodMode;
            DBManager.dbHelper.PrepareParameter(ref param4);
            command.Parameters.Add(param4);

            DbParameter param5 = command.CreateParameter();
            param5.ParameterName = "p5_TemplateFile";
            param5.DbType = DbType.Binary;
            if (objWorkPlanTemplate.TemplateFile != null)
                param5.Value = objWorkPlanTemplate.TemplateFile;
            else
                param5.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param5);
            command.Parameters.Add(param5);

        }
    }
}
