/*
 * Maps KeypadButton objects to rows of one database table through static methods that build SQL
 * text, bind parameters and turn result rows back into objects. All SQL fragments and the table
 * name live in static fields filled by SetSQLs, so that call has to happen before any query method
 * runs, and every caller shares the same configuration. Writes go through AddParameters to bind
 * the field values, and reads go through MapFromReader, which reads columns by position. The Where
 * and Custom variants pass caller SQL through the helper's PrepareWhereClause and, for the sliced
 * forms, AddOffsetLimitClauses before running it.
 */
using Fentevo.DAL;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Fentevo.Domain;

namespace Fentevo.DomainMaps
{
    public class KeypadButtonMap
    {
        /// <summary>
        /// Column list used by every SELECT here; MapFromReader reads by ordinal, so its first four
        /// columns must be Id, Deleted, KeyCode and ButtonText in that order.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>
        /// Each fragment starts as an empty string, so until SetSQLs runs, the built SQL has no
        /// column list and no table name between the quote characters.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five shared fragments at once; a later call changes the SQL for every
        /// subsequent call on this class.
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
            // Prefixes the first column and every column after a ", " separator; for
            // SelectProperties "Id, Deleted, KeyCode" and alias "k" the result is "k.Id,
            // k.Deleted, k.KeyCode". A list joined by a bare comma gets only its first column
            // prefixed.
            string selectWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectWithAlias;
        }

        public static int Insert(KeypadButton objKeypadButton)
        {
            // InsertProperties follows the quoted table name directly, so it must supply the
            // column list and values clause, naming the parameters p1_Deleted, p2_KeyCode and
            // p3_ButtonText that AddParameters binds.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                AddParameters(command, objKeypadButton);

                // The key returned by the helper is written back onto the passed object as well as
                // returned, so the caller's instance carries its new Id.
                objKeypadButton.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(KeypadButton));
            }

            return objKeypadButton.Id;
        }

        public static int Update(KeypadButton objKeypadButton)
        {
            // UpdateProperties holds the SET assignments and PrimaryKeyWhereClause is expected to
            // refer to par_Id, which is bound below.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " "
                + "SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // par_Id is added ahead of the field parameters from AddParameters and is not
                // passed through PrepareParameter, unlike those.
                DbParameter pId = command.CreateParameter();
                pId.DbType = DbType.Int32;
                pId.ParameterName = "par_Id";
                pId.Value = objKeypadButton.Id;
                command.Parameters.Add(pId);

                AddParameters(command, objKeypadButton);

                // Returns the affected row count, so 0 means no row had this Id.
                return command.ExecuteNonQuery();
            }
        }

        public static KeypadButton Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " "
                + "FROM " + DBManager.IQC + TableName + DBManager.IQC
                + PrimaryKeyWhereClause;

            using(FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter pId = command.CreateParameter();
                pId.DbType = DbType.Int32;
                pId.ParameterName = "par_Id";
                pId.Value = id;
                command.Parameters.Add(pId);

                KeypadButton objKeypadButton = new KeypadButton();

                // SingleRow asks the provider for at most one row, because the lookup is by
                // primary key.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // With no matching row the method returns null rather than the empty object
                    // created above.
                    if (dbReader.HasRows && dbReader.Read())
                        objKeypadButton = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objKeypadButton;
            }
        }

        public static List<KeypadButton> SelectAll(bool includeDeleted)
        {
            // Passing all three arguments explicitly selects the overload with the optional filter
            // and parameters.
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// When includeDeleted is false, the soft-delete filter is appended with its own "where".
        /// If cacheWhereClause already holds a where clause, the filter is joined to it with "and".
        /// </summary>
        public static List<KeypadButton> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " "
                + "FROM " + DBManager.IQC + TableName + DBManager.IQC;

            // The caller's clause is appended before the soft-delete filter, so it must be a
            // complete "where ..." fragment for the "and" join to form valid SQL.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // For cacheWhereClause "where KeyCode=5" and includeDeleted false the text
                    // becomes "... where KeyCode=5 and Deleted=" followed by DbParamChar and
                    // "deleted". A whitespace-only clause is still appended but is treated as
                    // empty here, so " where" is used.
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and")
                        + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter param = command.CreateParameter();
                    param.ParameterName = "deleted";
                    // This filter binds as DbType.Boolean with value false, while AddParameters
                    // writes Deleted using DBManager.DbBoolType.
                    param.DbType = DbType.Boolean;
                    param.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    command.Parameters.Add(param);
                }
                // Caller parameters are bound after the deleted flag, and their names must match
                // the placeholders in cacheWhereClause.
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

                // CommandText is set only after the filter text has been appended, since the SQL
                // is still being built inside this block.
                command.CommandText = sql;

                List<KeypadButton> resultList = new List<KeypadButton>();
            
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // HasRows is checked on each pass, but Read alone ends the loop; an empty
                    // result gives an empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        resultList.Add(MapFromReader(dbReader));
                }

                return resultList;
            }
        }

        public static List<KeypadButton> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset, leaving to AddOffsetLimitClauses what paging, if
            // any, that produces.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<KeypadButton> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's clause goes through the helper before it is placed after the table
            // name; unlike SelectAll, no soft-delete filter is added, so deleted rows are returned
            // unless sqlWhere excludes them.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT " + SelectProperties + " "
                + "FROM " + DBManager.IQC + TableName + DBManager.IQC + " "
                + sqlWhere;

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // Each DbMapParameter becomes a provider parameter with its name, type and value
                // copied over, then prepared by the helper.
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

                List<KeypadButton> resultList = new List<KeypadButton>();
            
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        resultList.Add(MapFromReader(dbReader));
                }

                return resultList;
            }
        }

        public static List<KeypadButton> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<KeypadButton> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The whole statement is treated as the where text, so the caller supplies the full
            // SELECT, which must still return the four columns in the order MapFromReader expects.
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

                List<KeypadButton> resultList = new List<KeypadButton>();
            
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        resultList.Add(MapFromReader(dbReader));
                }

                return resultList;
            }
        }

        public static KeypadButton SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for a slice of one row at offset 0 and returns the first element, or null when
            // nothing matches.
            List<KeypadButton> lstTemp = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            
            if (lstTemp != null && lstTemp.Count > 0)
                return lstTemp[0];
            else
                return null;
        }

        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Counts rows matching the prepared clause; no soft-delete filter is applied here
            // either.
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

                // Convert.ToInt32 accepts the scalar whatever integer type the provider returns
                // for count(*).
                int iCount = System.Convert.ToInt32(command.ExecuteScalar());

                return iCount;
            }
        }

        public static int Delete(KeypadButton objKeypadButton)
        {
            // Removes the row outright by primary key; only the object's Id is used.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC
                + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter pId = command.CreateParameter();
                pId.DbType = DbType.Int32;
                pId.ParameterName = "par_Id";
                pId.Value = objKeypadButton.Id;
                command.Parameters.Add(pId);

                return command.ExecuteNonQuery();
            }
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // With an empty clause the statement has no condition of its own, so what gets deleted
            // then depends on what PrepareWhereClause returns.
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

        public static KeypadButton MapFromReader(DbDataReader dbReader)
        {
            KeypadButton objKeypadButton = new KeypadButton();

            // A NULL column leaves the property at its default, so a NULL Id maps to 0, a NULL
            // Deleted to false and a NULL ButtonText to null.
            if (!dbReader.IsDBNull(0)) objKeypadButton.Id = dbReader.GetInt32(0);
            // Convert.ToBoolean on the raw value accepts either a boolean column or a numeric one,
            // where nonzero becomes true.
            if (!dbReader.IsDBNull(1)) objKeypadButton.Deleted = System.Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objKeypadButton.KeyCode = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objKeypadButton.ButtonText = dbReader.GetString(3);

            return objKeypadButton;
        }

        /// <summary>
        /// Binds the three non-key fields only; Id is left to the caller, added as par_Id by Update
        /// and returned by the insert helper for Insert.
        /// </summary>
        public static void AddParameters(FentevoCommand command, KeypadButton objKeypadButton)
        {
            DbParameter p1_Deleted = command.CreateParameter();
            p1_Deleted.ParameterName = "p1_Deleted";
            p1_Deleted.DbType = DBManager.DbBoolType;
            p1_Deleted.Value = objKeypadButton.Deleted;
            DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
            command.Parameters.Add(p1_Deleted);

            DbParameter p2_KeyCode = command.CreateParameter();
            p2_KeyCode.ParameterName = "p2_KeyCode";
            p2_KeyCode.DbType = DbType.Int32;
            p2_KeyCode.Value = objKeypadButton.KeyCode;
            DBManager.dbHelper.PrepareParameter(ref p2_KeyCode);
            command.Parameters.Add(p2_KeyCode);

            DbParameter p3_ButtonText = command.CreateParameter();
            p3_ButtonText.ParameterName = "p3_ButtonText";
            p3_ButtonText.DbType = DbType.String;
            // A null ButtonText is sent as DBNull.Value so the column stores NULL, which
            // MapFromReader reads back as null.
            if (objKeypadButton.ButtonText != null)
                p3_ButtonText.Value = objKeypadButton.ButtonText;
            else
                p3_ButtonText.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p3_ButtonText);
            command.Parameters.Add(p3_ButtonText);

        }
    }
}
