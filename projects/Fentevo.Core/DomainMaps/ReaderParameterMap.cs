/*
 * Maps ReaderParameter objects to and from rows of one database table, using SQL fragments kept in
 * static fields. SetSQLs fills those fragments, and every later call builds its statement from
 * them, so it has to run first; until it does, each fragment is an empty string and the statements
 * come out incomplete. Each method wraps TableName in DBManager.IQC, gets a FentevoCommand from
 * DBManager.dbHelper, binds parameters, and then runs the command. Reads turn each row into an
 * object through MapFromReader, which depends on the column order of the selected list. Inserts
 * and updates bind fields through AddParameters, whose parameter names have to match the
 * placeholders in the insert and update fragments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DAL;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Every member is static, so one set of SQL fragments is shared by all callers in the process.
    /// </summary>
    public class ReaderParameterMap
    {
        /// <summary>
        /// Appended straight after the quoted table name with no space in between, so this fragment
        /// must begin with its own separator and hold the column list and VALUES part.
        /// </summary>
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// Columns separated by ", ", which SelectPropertiesWithAlias depends on; the order must be
        /// Id, Deleted, Keyword, Value, Parent to match the ordinals read in MapFromReader.
        /// </summary>
        public static string SelectProperties { get; private set; } = String.Empty;
        /// <summary>
        /// Placed after " SET " and followed at once by PrimaryKeyWhereClause, again with no
        /// separator added.
        /// </summary>
        protected static string UpdateProperties = String.Empty;
        /// <summary>
        /// Appended without a leading space by Update, Select and Delete, each of which binds only
        /// "par_Id", so the clause has to use that placeholder.
        /// </summary>
        protected static string PrimaryKeyWhereClause = String.Empty;
        protected static string TableName = String.Empty;

        /// <summary>
        /// Replaces all five fragments together without validating them; a later call overwrites an
        /// earlier one for every caller.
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
            // Only ", " separators get the alias. For example, alias "r" with "Id, Deleted,
            // Keyword" gives "r.Id, r.Deleted, r.Keyword", while columns joined by a bare ","
            // after the first one stay unprefixed.
            string selectSql = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectSql;
        }

        public static int Insert(ReaderParameter objReaderParameter)
        {
            // Id is not bound here; it comes back from ExecuteInsert.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objReaderParameter);

                // The value returned by ExecuteInsert is stored on the passed object and also
                // returned, so the caller's instance carries its new key afterwards.
                objReaderParameter.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ReaderParameter));
            }
            return objReaderParameter.Id;
        }

        public static int Update(ReaderParameter objReaderParameter)
        {
            // Binds par_Id first and then the four column parameters from AddParameters.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter parIdppKeyNamesValuesTable = command.CreateParameter();
                parIdppKeyNamesValuesTable.DbType = DbType.Int32;
                parIdppKeyNamesValuesTable.ParameterName = "par_Id";
                parIdppKeyNamesValuesTable.Value = objReaderParameter.Id;
                command.Parameters.Add(parIdppKeyNamesValuesTable);

                AddParameters(command, objReaderParameter);

                // Returns the number of affected rows, which is 0 when no row has this Id.
                return command.ExecuteNonQuery();

            }
        }

        public static ReaderParameter Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter parIdppKeyNamesValuesTable = command.CreateParameter();
                parIdppKeyNamesValuesTable.DbType = DbType.Int32;
                parIdppKeyNamesValuesTable.ParameterName = "par_Id";
                parIdppKeyNamesValuesTable.Value = id;
                command.Parameters.Add(parIdppKeyNamesValuesTable);

                // This placeholder instance is replaced by MapFromReader, or thrown away when no
                // row matches and null is returned.
                ReaderParameter objReaderParameter = new ReaderParameter();

                // SingleRow asks the provider for only one row, because the key lookup expects at
                // most one match.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // Returns null instead of an empty object when the Id is not found.
                    if (dbReader.HasRows && dbReader.Read())
                        objReaderParameter = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objReaderParameter;
            }
        }

        public static List<ReaderParameter> SelectAll(bool includeDeleted)
        {
            // With a null extra clause, the only filter is Deleted=false, and no filter is applied
            // at all when includeDeleted is true.
            return SelectAll(includeDeleted, null);
        }

        /// <summary>
        /// cacheWhereClause is appended before the Deleted filter, which adds its own "where", or
        /// "and" after a given clause.
        /// </summary>
        public static List<ReaderParameter> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null )
        {
            // cacheWhereClause is inserted as raw SQL text, so it must include its own "where".
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            if (cacheWhereClause != null)
                sql = sql + " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (includeDeleted == false)
                {
                    // For example, cacheWhereClause "where Parent=1" with DbParamChar "@" gives
                    // "... where Parent=1 and Deleted=@deleted"; a null or whitespace clause gives
                    // " where Deleted=@deleted" instead.
                    sql = sql + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";

                    DbParameter parDeleted = command.CreateParameter();
                    parDeleted.ParameterName = "deleted";
                    parDeleted.DbType = DbType.Boolean;
                    parDeleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref parDeleted);
                    command.Parameters.Add(parDeleted);
                }

                // Caller parameters are added after the deleted parameter, in list order; their
                // names must match the placeholders used in cacheWhereClause.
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

                // The text is assigned only here because the Deleted filter may have been appended
                // inside this block.
                command.CommandText = sql;

                List<ReaderParameter> list = new List<ReaderParameter>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // Every row is mapped, so no matches gives an empty list rather than null.
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static List<ReaderParameter> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset, leaving the helper to decide what zero means.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<ReaderParameter> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // Unlike SelectAll, no Deleted filter is added here, so deleted rows come back unless
            // sqlWhere excludes them.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // The helper adds its paging clause to the finished statement, after the where clause.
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

                List<ReaderParameter> list = new List<ReaderParameter>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static List<ReaderParameter> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<ReaderParameter> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller supplies the whole statement, so TableName and SelectProperties are not
            // used, but the selected columns must still follow MapFromReader's ordinal order.
            string cmdText = sql;

            // PrepareWhereClause is applied to the full statement here, not just to a where
            // fragment.
            cmdText = DBManager.dbHelper.PrepareWhereClause(cmdText);

            cmdText = DBManager.dbHelper.AddOffsetLimitClauses(cmdText, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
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

                List<ReaderParameter> list = new List<ReaderParameter>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static ReaderParameter SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Uses limit 1 and offset 0 and returns the first match, or null when there is none.
            List<ReaderParameter> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (list != null && list.Count > 0)
                return list[0];
            else
                return null;
        }

        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Like SlicedSelectAllWhere, this adds no Deleted filter, so soft-deleted rows are
            // counted too.
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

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

                // ExecuteScalar returns an object; Convert.ToInt32 accepts whatever numeric type
                // the provider returns for count(*).
                int count = Convert.ToInt32(command.ExecuteScalar());

                return count;
            }
        }

        public static int Delete(ReaderParameter objReaderParameter)
        {
            // Removes the row for good by Id rather than setting its Deleted flag, and returns the
            // number of affected rows.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter parIdppKeyNamesValuesTable = command.CreateParameter();
                parIdppKeyNamesValuesTable.DbType = DbType.Int32;
                parIdppKeyNamesValuesTable.ParameterName = "par_Id";
                parIdppKeyNamesValuesTable.Value = objReaderParameter.Id;
                command.Parameters.Add(parIdppKeyNamesValuesTable);

                return command.ExecuteNonQuery();

            }
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // No Deleted filter is added, so every row matching sqlWhere is removed whatever its
            // Deleted value.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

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

                int countDeleted = Convert.ToInt32(command.ExecuteNonQuery());

                return countDeleted;
            }
        }

        /// <summary>
        /// Reads by ordinal, not by column name, so the select list must be ordered Id, Deleted,
        /// Keyword, Value, Parent. Any NULL column leaves that property at the value a fresh
        /// ReaderParameter has.
        /// </summary>
        public static ReaderParameter MapFromReader(DbDataReader dbReader)
        {
            ReaderParameter objReaderParameter = new ReaderParameter();

            // The reader must already sit on a row, which the callers ensure by calling Read
            // first.
            if (!dbReader.IsDBNull(0))
                objReaderParameter.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objReaderParameter.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

            if (!dbReader.IsDBNull(2))
                objReaderParameter.Keyword = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3))
                objReaderParameter.Value = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4))
                objReaderParameter.Parent = dbReader.GetInt32(4);

            return objReaderParameter;
        }

        public static void AddParameters(FentevoCommand command, ReaderParameter objReaderParameter)
        {
            // The p1 to p4 names must match the placeholders in InsertProperties and
            // UpdateProperties; Update also binds par_Id before these.
            DbParameter parDeleted = command.CreateParameter();
            parDeleted.ParameterName = "p1_Deleted";
            // Uses the DBManager.DbBoolType setting rather than the fixed DbType.Boolean that
            // SelectAll uses for its own Deleted filter.
            parDeleted.DbType = DBManager.DbBoolType;
            parDeleted.Value = objReaderParameter.Deleted;
            DBManager.dbHelper.PrepareParameter(ref parDeleted);
            command.Parameters.Add(parDeleted);

            DbParameter parKeyword = command.CreateParameter();
            parKeyword.ParameterName = "p2_Keyword";
            parKeyword.DbType = DbType.String;
            // A null string is sent as DBNull.Value, so the column is written as SQL NULL.
            if (objReaderParameter.Keyword != null)
                parKeyword.Value = objReaderParameter.Keyword;
            else
                parKeyword.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parKeyword);
            command.Parameters.Add(parKeyword);

            DbParameter parValue = command.CreateParameter();
            parValue.ParameterName = "p3_Value";
            parValue.DbType = DbType.String;
            if (objReaderParameter.Value != null)
                parValue.Value = objReaderParameter.Value;
            else
                parValue.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parValue);
            command.Parameters.Add(parValue);

            DbParameter parParent = command.CreateParameter();
            parParent.ParameterName = "p4_Parent";
            parParent.DbType = DbType.Int32;
            // Parent is assigned directly, with no null-to-DBNull step like the string fields get.
            parParent.Value = objReaderParameter.Parent;
            DBManager.dbHelper.PrepareParameter(ref parParent);
            command.Parameters.Add(parParent);
        }
    }
}
