/*
 * Maps rows of the table named by TableName to KeypadButtonText objects and back, building each
 * statement by joining the quoted table name with SQL fragments held in static fields. Writes flow
 * from the object through AddParameters into named parameters. Every row-returning read, whether
 * by Id, by filter or by custom SQL, ends in MapFromReader, which fills a fresh object per row by
 * column position. The fragments are shared process-wide, so a later SetSQLs call changes the SQL
 * of every call that follows. Each method that runs SQL creates its command through
 * DBManager.dbHelper and disposes it before returning.
 */
using Fentevo.DAL;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Fentevo.Domain;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Static mapper for region-specific button labels. It mirrors KeypadButtonMap and uses its own
    /// fragments, which SetSQLs must set before any other call.
    /// </summary>
    public class KeypadButtonTextMap
    {
        /// <summary>
        /// Only SetSQLs assigns this. It is public so callers can build custom statements or joins
        /// whose column list, and therefore column order, matches what MapFromReader reads.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>
        /// Used only by Insert, where it is appended straight after the closing quote of the table
        /// name.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Used only by Update, where it is placed after "SET " and immediately followed by
        /// PrimaryKeyWhereClause.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Shared by Select, Update and Delete, which all bind par_Id for it. In Select and Delete
        /// it directly follows the closing quote of the table name, so it needs its own leading
        /// space.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Every statement wraps this in DBManager.IQC on both sides, so it holds the bare table
        /// name without quote characters.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// The fragments must reference par_Id and p1_Deleted, p2_KeypadButtonId, p3_RegionId and
        /// p4_ButtonText, because those are the only names this class binds.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            // The strings are stored as given, without checks, so a mistake in any of them shows
            // up only when a statement built from it runs.
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// For example, alias "t" and select "Id, RegionId" give "t.Id, t.RegionId". Only a comma
        /// followed by a single space is recognised as a separator.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // With other spacing the prefix is partly lost: alias "t" and "Id,RegionId" give
            // "t.Id,RegionId".
            string selectWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectWithAlias;
        }

        /// <summary>
        /// Only the four column values are bound. Any Id already on the object is not sent and is
        /// replaced by the value ExecuteInsert returns.
        /// </summary>
        public static int Insert(KeypadButtonText objKeypadButtonText)
        {
            // InsertProperties follows the quoted table name with no separator added.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            // If ExecuteInsert throws, the command is still disposed and the object keeps whatever
            // Id it had before the call.
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                AddParameters(command, objKeypadButtonText);

                // The generated Id is stored on the passed object and also returned.
                objKeypadButtonText.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(KeypadButtonText));
            }

            return objKeypadButtonText.Id;
        }

        /// <summary>
        /// AddParameters binds all four column values, so properties the caller left at their
        /// defaults are sent along with the changed ones.
        /// </summary>
        public static int Update(KeypadButtonText objKeypadButtonText)
        {
            // The statement is UPDATE, the quoted table, a space, SET, then UpdateProperties and
            // PrimaryKeyWhereClause with nothing between them, so the where fragment must supply
            // its own leading space.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " "
                + "SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // par_Id precedes the column parameters, which matters for providers that bind by
                // position.
                DbParameter pId = command.CreateParameter();
                pId.DbType = DbType.Int32;
                pId.ParameterName = "par_Id";
                pId.Value = objKeypadButtonText.Id;
                command.Parameters.Add(pId);

                AddParameters(command, objKeypadButtonText);

                // Returns the affected row count. Zero means no row has the Id, so callers can
                // detect a missing row without a separate Select.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null when no row has the given Id.
        /// </summary>
        public static KeypadButtonText Select(int id)
        {
            // PrimaryKeyWhereClause is appended right after the closing quote, with no space in
            // between.
            string sql = "SELECT " + SelectProperties + " "
                + "FROM " + DBManager.IQC + TableName + DBManager.IQC
                + PrimaryKeyWhereClause;

            using(FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // Unlike the column parameters, par_Id is added without going through
                // PrepareParameter, here as in Update and Delete.
                DbParameter pId = command.CreateParameter();
                pId.DbType = DbType.Int32;
                pId.ParameterName = "par_Id";
                pId.Value = id;
                command.Parameters.Add(pId);

                // This placeholder is replaced by the mapped row when one exists. When none does,
                // the method returns null from inside the reader's using block, which still
                // disposes the reader and the command.
                KeypadButtonText objKeypadButtonText = new KeypadButtonText();

                // CommandBehavior.SingleRow asks the provider for at most one row, which is all a
                // lookup by primary key can match.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        objKeypadButtonText = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objKeypadButtonText;
            }
        }

        /// <summary>
        /// A call with just the flag binds to this overload rather than the one with optional
        /// parameters, because C# prefers a candidate that needs no default arguments. Both end in
        /// the same query.
        /// </summary>
        public static List<KeypadButtonText> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// The soft-delete filter adds its own "where", or "and" after a cacheWhereClause, which
        /// then holds the WHERE.
        /// </summary>
        public static List<KeypadButtonText> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            // No trailing space is added here. A supplied cacheWhereClause gets one in front of
            // it.
            string sql = "SELECT " + SelectProperties + " "
                + "FROM " + DBManager.IQC + TableName + DBManager.IQC;

            // Only null skips this step. An empty or whitespace clause still adds a space, and the
            // filter below then treats it as absent and starts its own where.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Example: includeDeleted false with cacheWhereClause null appends " where
                // Deleted=" followed by DbParamChar and "deleted", which selects only rows whose
                // flag is false.
                if (!includeDeleted)
                {
                    // DbParamChar prefixes the placeholder so it matches the "deleted" parameter.
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    // The parameter always carries false, typed as DbType.Boolean, and is prepared
                    // the same way as the caller's parameters.
                    DbParameter param = command.CreateParameter();
                    param.ParameterName = "deleted";
                    param.DbType = DbType.Boolean;
                    param.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    command.Parameters.Add(param);
                }
                // Caller parameters are bound by their own names after the filter parameter, so
                // they must match placeholders in cacheWhereClause. They are added even when
                // cacheWhereClause is null.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter sqlParam = command.CreateParameter();
                        sqlParam.ParameterName = param.Name;
                        sqlParam.DbType = param.ParamType;
                        sqlParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref sqlParam);
                        command.Parameters.Add(sqlParam);
                    }
                }

                // CommandText is assigned only after the optional filter has been appended.
                command.CommandText = sql;

                List<KeypadButtonText> resultList = new List<KeypadButtonText>();
            
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // HasRows is rechecked on every pass. An empty result leaves the list empty
                    // rather than null.
                    while (dbReader.HasRows && dbReader.Read())
                        resultList.Add(MapFromReader(dbReader));
                }

                return resultList;
            }
        }

        /// <summary>
        /// A limit and offset of 0 go unchanged to AddOffsetLimitClauses, which decides what zero
        /// means.
        /// </summary>
        public static List<KeypadButtonText> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// The where clause goes through PrepareWhereClause before concatenation, and paging is
        /// added to the finished statement.
        /// </summary>
        public static List<KeypadButtonText> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The prepared clause follows the quoted table name and a space. No Deleted filter is
            // added, so soft-deleted rows are included unless the clause excludes them.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT " + SelectProperties + " "
                + "FROM " + DBManager.IQC + TableName + DBManager.IQC + " "
                + sqlWhere;

            // limit and offset are passed as given, with no range check here.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // Each DbMapParameter becomes a provider parameter with its Name, ParamType and
                // Value, in list order.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter sqlParam = command.CreateParameter();
                        sqlParam.ParameterName = param.Name;
                        sqlParam.DbType = param.ParamType;
                        sqlParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref sqlParam);
                        command.Parameters.Add(sqlParam);
                    }
                }

                List<KeypadButtonText> resultList = new List<KeypadButtonText>();
            
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        resultList.Add(MapFromReader(dbReader));
                }

                return resultList;
            }
        }

        /// <summary>
        /// Forwards with a limit and offset of 0, like SelectAllWhere.
        /// </summary>
        public static List<KeypadButtonText> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The full statement is passed through PrepareWhereClause and then paged. Its selected
        /// columns must follow the MapFromReader order.
        /// </summary>
        public static List<KeypadButtonText> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's statement is copied into sqlWhere so PrepareWhereClause can rewrite it.
            // The sql parameter is then reused to hold the paged result.
            string sqlWhere = sql;
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sqlWhere, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter sqlParam = command.CreateParameter();
                        sqlParam.ParameterName = param.Name;
                        sqlParam.DbType = param.ParamType;
                        sqlParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref sqlParam);
                        command.Parameters.Add(sqlParam);
                    }
                }

                List<KeypadButtonText> resultList = new List<KeypadButtonText>();
            
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        resultList.Add(MapFromReader(dbReader));
                }

                return resultList;
            }
        }

        /// <summary>
        /// Limit 1 at offset 0. Returns null if no row matches.
        /// </summary>
        public static KeypadButtonText SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Unless sqlWhere orders the rows, which row comes back first is up to the database,
            // so callers that need a particular match should order or narrow the clause.
            List<KeypadButtonText> lstTemp = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            
            if (lstTemp != null && lstTemp.Count > 0)
                return lstTemp[0];
            else
                return null;
        }

        /// <summary>
        /// Counts every matching row, soft-deleted ones included, because no Deleted filter is
        /// added. Paging plays no part in the count.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // count(*) takes the place of the column list, so SelectProperties is not used here.
            string sql = "SELECT count(*) "
                + "FROM " + DBManager.IQC + TableName + DBManager.IQC + " "
                + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter sqlParam = command.CreateParameter();
                        sqlParam.ParameterName = param.Name;
                        sqlParam.DbType = param.ParamType;
                        sqlParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref sqlParam);
                        command.Parameters.Add(sqlParam);
                    }
                }

                // Convert.ToInt32 normalises whatever numeric type the provider returns for
                // count(*).
                int iCount = System.Convert.ToInt32(command.ExecuteScalar());

                return iCount;
            }
        }

        /// <summary>
        /// A physical delete by Id that does not consult Deleted.
        /// </summary>
        public static int Delete(KeypadButtonText objKeypadButtonText)
        {
            // Only the object's Id is read. After the delete the object still holds all its
            // values, including that Id.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC
                + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter pId = command.CreateParameter();
                pId.DbType = DbType.Int32;
                pId.ParameterName = "par_Id";
                pId.Value = objKeypadButtonText.Id;
                command.Parameters.Add(pId);

                // Zero means no row had that Id.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// An empty prepared clause would delete all rows.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Rows are removed whatever their Deleted flag, and no paging applies, so every row
            // the clause matches is removed.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " "
                + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter sqlParam = command.CreateParameter();
                        sqlParam.ParameterName = param.Name;
                        sqlParam.DbType = param.ParamType;
                        sqlParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref sqlParam);
                        command.Parameters.Add(sqlParam);
                    }
                }

                int iRows = System.Convert.ToInt32(command.ExecuteNonQuery());

                return iRows;
            }
        }

        /// <summary>
        /// Positional mapping: 0 Id, 1 Deleted, 2 KeypadButtonId, 3 RegionId, 4 ButtonText. NULL
        /// columns keep their default values.
        /// </summary>
        public static KeypadButtonText MapFromReader(DbDataReader dbReader)
        {
            // A new object per row means properties of NULL columns keep the defaults
            // KeypadButtonText gives them, not values from an earlier row.
            KeypadButtonText objKeypadButtonText = new KeypadButtonText();

            // Id, KeypadButtonId and RegionId use GetInt32, and ButtonText uses GetString, rather
            // than Convert, so the provider must return types those getters accept at these
            // positions.
            if (!dbReader.IsDBNull(0)) objKeypadButtonText.Id = dbReader.GetInt32(0);
            // Convert.ToBoolean accepts a flag stored as either a boolean or a number.
            if (!dbReader.IsDBNull(1)) objKeypadButtonText.Deleted = System.Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objKeypadButtonText.KeypadButtonId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objKeypadButtonText.RegionId = dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) objKeypadButtonText.ButtonText = dbReader.GetString(4);

            return objKeypadButtonText;
        }

        /// <summary>
        /// Parameter names p1 to p4 are fixed and must match the placeholders in the insert and
        /// update fragments.
        /// </summary>
        public static void AddParameters(FentevoCommand command, KeypadButtonText objKeypadButtonText)
        {
            // The flag's DbType comes from DBManager.DbBoolType, so writes from both Insert and
            // Update use whichever type that setting names.
            DbParameter p1_Deleted = command.CreateParameter();
            p1_Deleted.ParameterName = "p1_Deleted";
            p1_Deleted.DbType = DBManager.DbBoolType;
            p1_Deleted.Value = objKeypadButtonText.Deleted;
            DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
            command.Parameters.Add(p1_Deleted);

            // Both ids are bound as Int32 straight from the object, with no check here that they
            // refer to existing rows.
            DbParameter p2_KeypadButtonId = command.CreateParameter();
            p2_KeypadButtonId.ParameterName = "p2_KeypadButtonId";
            p2_KeypadButtonId.DbType = DbType.Int32;
            p2_KeypadButtonId.Value = objKeypadButtonText.KeypadButtonId;
            DBManager.dbHelper.PrepareParameter(ref p2_KeypadButtonId);
            command.Parameters.Add(p2_KeypadButtonId);

            DbParameter p3_RegionId = command.CreateParameter();
            p3_RegionId.ParameterName = "p3_RegionId";
            p3_RegionId.DbType = DbType.Int32;
            p3_RegionId.Value = objKeypadButtonText.RegionId;
            DBManager.dbHelper.PrepareParameter(ref p3_RegionId);
            command.Parameters.Add(p3_RegionId);

            // Each of the four parameters passes through PrepareParameter before being added. They
            // are always added in the fixed order p1 to p4, after par_Id when Update calls this.
            DbParameter p4_ButtonText = command.CreateParameter();
            p4_ButtonText.ParameterName = "p4_ButtonText";
            p4_ButtonText.DbType = DbType.String;
            // A null label is sent as DBNull so that it is written as SQL NULL.
            if (objKeypadButtonText.ButtonText != null)
                p4_ButtonText.Value = objKeypadButtonText.ButtonText;
            else
                p4_ButtonText.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p4_ButtonText);
            command.Parameters.Add(p4_ButtonText);

        }
    }
}
