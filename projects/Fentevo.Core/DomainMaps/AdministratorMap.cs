/*
 * Maps Administrator objects to and from one database table. Static methods build SQL text by
 * joining the fragments stored through SetSQLs with the quoted table name, then run it through
 * commands from DBManager.dbHelper. SetSQLs has to run before any other method: until then every
 * fragment and the table name are empty strings, so each statement comes out incomplete. Rows come
 * back through MapFromReader, which reads columns by position, and values go out through
 * AddParameters, which binds the p1 to p13 parameters. The fields are static and shared by every
 * caller, so a later SetSQLs call changes the SQL for all methods at once.
 */
using System.Data.Common;
using System.Data;
using System.Collections.Generic;
using System;
using Fentevo.Domain;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
    public class AdministratorMap
    {
        /// <summary>
        /// Appended straight after the closing quote of the table name in Insert, with no space
        /// between them, so it holds all of the statement that follows the table name.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Anyone can read this but only SetSQLs can set it. Its column order must match the
        /// ordinals 0 to 13 that MapFromReader reads.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no separating space in Update, Select and Delete, so it has to start with
        /// its own space and refer to the par_Id parameter those methods bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Every statement wraps this between two DBManager.IQC quote characters.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// Overwrites all five shared fragments without checking them. A null argument would be
        /// kept as null, and each later concatenation would then treat it as an empty string.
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
        /// Prefixes the first column and each column after a ", " separator. For example, "Id,
        /// Name" with alias "a" gives "a.Id, a.Name". Columns separated by a bare comma are not
        /// prefixed, and an empty list gives just "a.".
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string result = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return result;
        }

        /// <summary>
        /// Binds all thirteen field parameters, runs the insert, then writes the id returned by
        /// ExecuteInsert back into the passed object's Id before returning that same value.
        /// </summary>
        public static int Insert(Administrator objAdministrator)
        {
            string sqlCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                AddParameters(command, objAdministrator);
                objAdministrator.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Administrator));
            }
            return objAdministrator.Id;
        }

        /// <summary>
        /// Returns the affected row count from ExecuteNonQuery, so 0 means no row matched the
        /// object's Id. The Id itself is only used to find the row and is never among the updated
        /// values.
        /// </summary>
        public static int Update(Administrator objAdministrator)
        {
            string sqlCommand = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                // par_Id is added ahead of the thirteen field parameters. The primary key clause
                // refers to it, while AddParameters supplies the SET values.
                var inputParam = command.CreateParameter();
                inputParam.DbType = DbType.Int32;
                inputParam.ParameterName = "par_Id";
                inputParam.Value = objAdministrator.Id;
                command.Parameters.Add(inputParam);
                AddParameters(command, objAdministrator);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null when no row matches the id; otherwise it returns the single row mapped by
        /// MapFromReader.
        /// </summary>
        public static Administrator Select(int id)
        {
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                var inputParam = command.CreateParameter();
                inputParam.DbType = DbType.Int32;
                inputParam.ParameterName = "par_Id";
                inputParam.Value = id;
                command.Parameters.Add(inputParam);
                // This empty instance is never returned: a row replaces it, and the no-row branch
                // returns null instead.
                Administrator objAdministrator = new Administrator();
                // SingleRow tells the provider only one row is needed, which matches reading at
                // most one row below.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                    {
                        objAdministrator = MapFromReader(dbReader);
                    }
                    else
                    {
                        return null;
                    }
                }
                return objAdministrator;
            }
        }

        /// <summary>
        /// A call with one argument binds to this overload rather than the one below, because C#
        /// prefers the candidate that needs no omitted optional parameters. The two-argument form
        /// passes a null clause, so no extra filter is added and no caller parameters are bound.
        /// </summary>
        public static List<Administrator> SelectAll(bool includeDeleted) {
            return SelectAll(includeDeleted, null);
        }

        public static List<Administrator> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if (cacheWhereClause != null)
                sqlCommand += " " + cacheWhereClause;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                // The soft-delete filter adds its own "where", or joins with "and" when a non-null
                // cacheWhereClause already holds a where clause.
                if (!includeDeleted)
                {
                    // Any case-insensitive occurrence of "where" anywhere in the clause selects "
                    // and". A null clause, or one without that word, gets " where" instead.
                    sqlCommand += (cacheWhereClause != null && cacheWhereClause.IndexOf("where", StringComparison.OrdinalIgnoreCase) >= 0 ? " and" : " where") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    var pm = command.CreateParameter();
                    // The name is set without DbParamChar, whereas the SQL text puts that
                    // character in front of it; PrepareParameter is still called on it next.
                    pm.ParameterName = "deleted";
                    pm.DbType = DbType.Boolean;
                    // Binding false keeps only rows not marked as deleted.
                    pm.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref pm);
                    command.Parameters.Add(pm);
                }

                // Caller parameters are added after the deleted parameter, in list order. A null
                // or empty list adds none.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        var pm = command.CreateParameter();
                        pm.ParameterName = param.Name;
                        pm.DbType = param.ParamType;
                        pm.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref pm);
                        command.Parameters.Add(pm);
                    }
                }

                // The text is set only here, because the soft-delete filter could still extend
                // sqlCommand after the command was created.
                command.CommandText = sqlCommand;
                List<Administrator> resultList = new List<Administrator>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // The loop stops at the first failed Read. With no rows the method returns an
                    // empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        resultList.Add(MapFromReader(dbReader));
                    }
                }

                return resultList;
            }
        }

        /// <summary>
        /// Runs the query with limit and offset both 0. Unlike SelectAll, it adds no soft-delete
        /// filter, so deleted rows are returned unless sqlWhere excludes them.
        /// </summary>
        public static List<Administrator> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// The where text passes through PrepareWhereClause first and is joined to the table with
        /// one space. AddOffsetLimitClauses then gets the whole statement, so paging is applied to
        /// the statement as built.
        /// </summary>
        public static List<Administrator> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        var pm = command.CreateParameter();
                        pm.ParameterName = param.Name;
                        pm.DbType = param.ParamType;
                        pm.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref pm);
                        command.Parameters.Add(pm);
                    }
                }

                List<Administrator> resultList = new List<Administrator>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        resultList.Add(MapFromReader(dbReader));
                    }
                }

                return resultList;
            }
        }

        /// <summary>
        /// Passes the caller's whole statement on with limit and offset both 0.
        /// </summary>
        public static List<Administrator> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller writes the entire statement, and PrepareWhereClause is run over all of it,
        /// not just a where part. Its select list must still return columns in the positions
        /// MapFromReader reads, or the mapping breaks.
        /// </summary>
        public static List<Administrator> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string sqlCommand = sql;
            sqlCommand = DBManager.dbHelper.PrepareWhereClause(sqlCommand);
            sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        var pm = command.CreateParameter();
                        pm.ParameterName = param.Name;
                        pm.DbType = param.ParamType;
                        
                        pm.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref pm);
                        command.Parameters.Add(pm);
                    }
                }

                List<Administrator> resultList = new List<Administrator>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        resultList.Add(MapFromReader(dbReader));
                    }
                }
                return resultList;
            }
        }

        /// <summary>
        /// Asks for a slice of limit 1 and offset 0, then returns the first element, or null when
        /// the list is empty.
        /// </summary>
        public static Administrator SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<Administrator> ret = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (ret != null && ret.Count > 0)
                return ret[0];
            return null;
        }

        /// <summary>
        /// Counts matching rows with the same where handling as SlicedSelectAllWhere, but adds no
        /// paging and no soft-delete filter.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        var pm = command.CreateParameter();
                        pm.ParameterName = param.Name;
                        pm.DbType = param.ParamType;
                        pm.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref pm);
                        command.Parameters.Add(pm);
                    }
                }

                // ExecuteScalar returns an object. Convert.ToInt32 turns the numeric type the
                // provider returns into an int, and a null result becomes 0.
                int result = Convert.ToInt32(command.ExecuteScalar());
                return result;
            }
        }

        /// <summary>
        /// Removes the row outright instead of setting Deleted. Only the object's Id is used.
        /// </summary>
        public static int Delete(Administrator objAdministrator)
        {
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                var inputParam = command.CreateParameter();
                inputParam.DbType = DbType.Int32;
                inputParam.ParameterName = "par_Id";
                inputParam.Value = objAdministrator.Id;
                command.Parameters.Add(inputParam);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every row that matches the prepared where text and returns the affected row
        /// count. An empty where text leaves the statement with no condition.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        var pm = command.CreateParameter();
                        pm.ParameterName = param.Name;
                        pm.DbType = param.ParamType;
                        pm.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref pm);
                        command.Parameters.Add(pm);
                    }
                }

                // ExecuteNonQuery already returns an int, so this conversion does not change the
                // value.
                int result = Convert.ToInt32(command.ExecuteNonQuery());
                return result;
            }
        }

        /// <summary>
        /// Reads by position, not by name. The order is 0 Id, 1 Deleted, 2 Name, 3 Lastname, 4
        /// Username, 5 Email, 6 Password, 7 Type, 8 Language, 9 Memo, 10 ValidFor, 11 Created, 12
        /// LastLogin, 13 SuperHero. A NULL column leaves that property at the value a new
        /// Administrator starts with.
        /// </summary>
        public static Administrator MapFromReader(DbDataReader dbReader)
        {

            Administrator objAdministrator = new Administrator();
            if (!dbReader.IsDBNull(0))
            {
                objAdministrator.Id = dbReader.GetInt32(0);
            }
            if (!dbReader.IsDBNull(1))
            {
                // GetValue with Convert.ToBoolean accepts a stored boolean and also a numeric
                // value, where 0 means false and any other number means true.
                objAdministrator.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            }
            if (!dbReader.IsDBNull(2))
            {
                objAdministrator.Name = dbReader.GetString(2);
            }
            if (!dbReader.IsDBNull(3))
            {
                objAdministrator.Lastname = dbReader.GetString(3);
            }
            if (!dbReader.IsDBNull(4))
            {
                objAdministrator.Username = dbReader.GetString(4);
            }
            if (!dbReader.IsDBNull(5))
            {
                objAdministrator.Email = dbReader.GetString(5);
            }
            if (!dbReader.IsDBNull(6))
            {
                objAdministrator.Password = dbReader.GetString(6);
            }
            if (!dbReader.IsDBNull(7))
            {
                objAdministrator.Type = dbReader.GetInt32(7);
            }
            if (!dbReader.IsDBNull(8))
            {
                objAdministrator.Language = dbReader.GetString(8);
            }
            if (!dbReader.IsDBNull(9))
            {
                objAdministrator.Memo = dbReader.GetString(9);
            }
            if (!dbReader.IsDBNull(10))
            {
                objAdministrator.ValidFor = dbReader.GetInt32(10);
            }
            if (!dbReader.IsDBNull(11))
            {
                // GetDateTime expects the provider to return a DateTime for this column; another
                // stored type would make the call throw.
                objAdministrator.Created = dbReader.GetDateTime(11);
            }
            if (!dbReader.IsDBNull(12))
            {
                objAdministrator.LastLogin = dbReader.GetDateTime(12);
            }
            if (!dbReader.IsDBNull(13))
            {
                objAdministrator.SuperHero = Convert.ToBoolean(dbReader.GetValue(13));
            }
            return objAdministrator;
        }

        /// <summary>
        /// Adds the thirteen field parameters in a fixed order, p1_Deleted to p13_SuperHero. Their
        /// names must match the placeholders in the insert and update fragments given to SetSQLs.
        /// </summary>
        public static void AddParameters(FentevoCommand command, Administrator objAdministrator)
        {
            var parameterDeleted = command.CreateParameter();
            parameterDeleted.ParameterName = "p1_Deleted";
            // The boolean DbType comes from DBManager here, while SelectAll's deleted filter uses
            // DbType.Boolean directly.
            parameterDeleted.DbType = DBManager.DbBoolType;
            parameterDeleted.Value = objAdministrator.Deleted;
            DBManager.dbHelper.PrepareParameter(ref parameterDeleted);
            command.Parameters.Add(parameterDeleted);
            var parameterName = command.CreateParameter();
            parameterName.ParameterName = "p2_Name";
            parameterName.DbType = DbType.String;
            // A parameter whose Value is a C# null is not sent as SQL NULL by ADO.NET providers,
            // so each null string property is bound as DBNull.Value.
            if (objAdministrator.Name != null)
                parameterName.Value = objAdministrator.Name;
            else
                parameterName.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterName);
            command.Parameters.Add(parameterName);
            var parameterLastname = command.CreateParameter();
            parameterLastname.ParameterName = "p3_Lastname";
            parameterLastname.DbType = DbType.String;
            if (objAdministrator.Lastname != null)
                parameterLastname.Value = objAdministrator.Lastname;
            else
                parameterLastname.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterLastname);
            command.Parameters.Add(parameterLastname);
            var parameterUsername = command.CreateParameter();
            // This name uses a lowercase "username", unlike the capitalised names around it, so
            // the matching placeholder in the SQL fragments must be spelled the same way.
            parameterUsername.ParameterName = "p4_username";
            parameterUsername.DbType = DbType.String;
            if (objAdministrator.Username != null)
                parameterUsername.Value = objAdministrator.Username;
            else
                parameterUsername.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterUsername);
            command.Parameters.Add(parameterUsername);
            var parameterEmail = command.CreateParameter();
            parameterEmail.ParameterName = "p5_Email";
            parameterEmail.DbType = DbType.String;
            if (objAdministrator.Email != null)
                parameterEmail.Value = objAdministrator.Email;
            else
                parameterEmail.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterEmail);
            command.Parameters.Add(parameterEmail);
            var parameterPassword = command.CreateParameter();
            parameterPassword.ParameterName = "p6_Password";
            parameterPassword.DbType = DbType.String;
            if (objAdministrator.Password != null)
                parameterPassword.Value = objAdministrator.Password;
            else
                parameterPassword.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterPassword);
            command.Parameters.Add(parameterPassword);
            var parameterType = command.CreateParameter();
            parameterType.ParameterName = "p7_Type";
            parameterType.DbType = DbType.Int32;
    
            // Type is bound directly, without the null branch used for the string properties.
            parameterType.Value = objAdministrator.Type;
            DBManager.dbHelper.PrepareParameter(ref parameterType);
            command.Parameters.Add(parameterType);
            var parameterLanguage = command.CreateParameter();
            parameterLanguage.ParameterName = "p8_Language";
            parameterLanguage.DbType = DbType.String;
            if (objAdministrator.Language != null)
                parameterLanguage.Value = objAdministrator.Language;
            else
                parameterLanguage.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterLanguage);
            command.Parameters.Add(parameterLanguage);
            var parameterMemo = command.CreateParameter();
            parameterMemo.ParameterName = "p9_Memo";
            parameterMemo.DbType = DbType.String;
            if (objAdministrator.Memo != null)
                parameterMemo.Value = objAdministrator.Memo;
            else
                parameterMemo.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterMemo);
            command.Parameters.Add(parameterMemo);
            var parameterValidFor = command.CreateParameter();
            parameterValidFor.ParameterName = "p10_ValidFor";
            parameterValidFor.DbType = DbType.Int32;
    
            // ValidFor is bound directly, like Type.
            parameterValidFor.Value = objAdministrator.ValidFor;
            DBManager.dbHelper.PrepareParameter(ref parameterValidFor);
            command.Parameters.Add(parameterValidFor);
            var parameterCreated = command.CreateParameter();
            parameterCreated.ParameterName = "p11_Created";
            // The date DbType comes from DBManager, and Created is bound directly without a DBNull
            // branch.
            parameterCreated.DbType = DBManager.DbDateType;
            parameterCreated.Value = objAdministrator.Created;
            DBManager.dbHelper.PrepareParameter(ref parameterCreated);
            command.Parameters.Add(parameterCreated);
            var parameterLastLogin = command.CreateParameter();
            parameterLastLogin.ParameterName = "p12_LastLogin";
            // LastLogin uses the same DBManager date type as Created, and it too is bound
            // directly.
            parameterLastLogin.DbType = DBManager.DbDateType;
            parameterLastLogin.Value = objAdministrator.LastLogin;
            DBManager.dbHelper.PrepareParameter(ref parameterLastLogin);
            command.Parameters.Add(parameterLastLogin);
            var parameterSuperHero = command.CreateParameter();
            parameterSuperHero.ParameterName = "p13_SuperHero";
            // SuperHero uses DBManager's boolean type, like p1_Deleted, and is the last of the
            // thirteen parameters.
            parameterSuperHero.DbType = DBManager.DbBoolType;
            parameterSuperHero.Value = objAdministrator.SuperHero;
            DBManager.dbHelper.PrepareParameter(ref parameterSuperHero);
            command.Parameters.Add(parameterSuperHero);
            
        }
    }
}
