using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using Fentevo.Domain;
using Fentevo.DAL;


namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Static mapper between UserPreference objects and their table. Every SQL fragment is empty
    /// until SetSQLs is called, so no method here can build a usable statement before that call.
    /// </summary>
    public class UserPreferenceMap
    {

        //=== Mapper: MapperSQLs ========================

        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string InsertProperties = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;


        /// <summary>
        /// Replaces all fragments at once. The statements concatenate them with no separator, so
        /// insert and primaryKeyWhereClause must carry their own leading space or keyword, for
        /// example " WHERE ..." rather than "WHERE ...".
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
            // Prefixes every column with the alias, so "Id, Deleted, UserId" with alias "u" gives
            // "u.Id, u.Deleted, u.UserId". It splits only on a comma followed by exactly one
            // space, so a list written "Id,Deleted" would alias only the first column.
            var sql = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sql;
        }

        //=== Mapper: MapperInsert ========================

        /// <summary>
        /// Inserts the object to database.
        /// </summary>
        /// <param name="objUserPreference">Instance of Fentevo.Domain.UserPreference</param>
        /// <returns>(int) Id of the inserted object.</returns>
        public static int Insert(UserPreference objUserPreference)
        {
            // InsertProperties follows the quoted table name directly, so it must supply the
            // column list and the VALUES part. Its placeholders must match the names set in
            // AddParameters.
            var sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // Add the parameters
                AddParameters(command, objUserPreference);
                // ExecuteInsert returns the new key, and the key is written back onto the passed
                // object as well as returned.
                objUserPreference.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(UserPreference));
            }
            return objUserPreference.Id;
        }

        //=== Mapper: MapperUpdate ========================

        /// <summary>
        /// Updates the object in database.
        /// </summary>
        /// <param name="objUserPreference">Instance of Fentevo.Domain.UserPreference</param>
        public static int Update(UserPreference objUserPreference)
        {
            // UpdateProperties must be followed by PrimaryKeyWhereClause with no separator added
            // here. An empty where fragment would turn this into an update of every row.
            var sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // Add parameters
                var par1 = command.CreateParameter();
                par1.DbType = DbType.Int32;
                par1.ParameterName = "par_Id";
                par1.Value = objUserPreference.Id;
                command.Parameters.Add(par1);
                AddParameters(command, objUserPreference);
                return command.ExecuteNonQuery();
            }
        }

        //=== Mapper: MapperSelect ========================


        /// <summary>
        ///  Selects one object from the database, based on the primary key
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>Instance of Fentevo.Domain.UserPreference</returns>
        public static UserPreference Select(int id)
        {
            var sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // Add parameters
                var par1 = command.CreateParameter();
                par1.DbType = DbType.Int32;
                par1.ParameterName = "par_Id";
                par1.Value = id;
                command.Parameters.Add(par1);
                var objUserPreference = new UserPreference();
                // SingleRow lets the provider stop after the first match. Returns null when no row
                // has the id, so callers must check for null rather than expect an empty object.
                using (var dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        objUserPreference = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objUserPreference;
            }
        }

        //=== Mapper: MapperSelectAll ========================


        /// <summary>
        /// Auxiliary Method
        /// </summary>
        public static List<UserPreference> SelectAll(bool includeDeleted)
        {
            // Uses no extra clause and no parameters.
            return SelectAll(includeDeleted, null);
        }

        /// <summary>
        /// Selects all the object instances from the database
        /// </summary>
        /// <returns>(List&lt;Fentevo.Domain.UserPreference&gt;) List of instances.</returns>
        public static List<UserPreference> SelectAll(bool includeDeleted,
                                              string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            var sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // The clause is appended verbatim and is not passed through PrepareWhereClause, unlike
            // the other query methods.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // Appends a " where" of its own, or " and" after a given cacheWhereClause.
                    sql +=(string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    var parDeleted = command.CreateParameter();
                    parDeleted.ParameterName = "deleted";
                    // DbType.Boolean is used here, while AddParameters uses DBManager.DbBoolType
                    // for the same column.
                    parDeleted.DbType = DbType.Boolean;
                    parDeleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref parDeleted);
                    command.Parameters.Add(parDeleted);
                }
                // Caller parameters are added after "deleted", so they must not reuse that name.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var dbParam = command.CreateParameter();
                        dbParam.ParameterName = p.Name;
                        dbParam.DbType = p.ParamType;
                        dbParam.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                // CommandText is set last because the deleted filter may still extend sql inside
                // the using block.
                command.CommandText = sql;
                var objectList = new List<UserPreference>();
                using (var dbReader = command.ExecuteReader())
                {
                    // HasRows is checked again on every pass, but it does not change while
                    // reading, so Read alone ends the loop.
                    while (dbReader.HasRows && dbReader.Read())
                        objectList.Add(MapFromReader(dbReader));
                }
                return objectList;
            }
        }

        /// <summary>
        /// Returns a list of all the objects on the database that 'fit' the where clause.
        /// Optionally, you can pass a list of parameters to pass filtering values to the where clause.
        /// </summary>
        /// <param name="sqlWhere">Where clause</param>
        /// <param name="dbParams">Parameters used in the where clause</param>
        public static List<UserPreference> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Limit and offset are passed through to AddOffsetLimitClauses. The unsliced wrappers pass
        /// 0 and 0, which appears to mean no paging. The deleted flag is not filtered here, so
        /// soft-deleted rows are returned unless sqlWhere excludes them.
        /// </summary>
        public static List<UserPreference> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The where text is normalised by the helper before the table name and a space are put
            // in front of it.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            var sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var dbParam = command.CreateParameter();
                        dbParam.ParameterName = p.Name;
                        dbParam.DbType = p.ParamType;
                        dbParam.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);

                        command.Parameters.Add(dbParam);
                    }
                }

                var objectList = new List<UserPreference>();
                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objectList.Add(MapFromReader(dbReader));
                }
                return objectList;
            }
        }

        /// <summary>
        /// Returns the result list of a custom SQL.
        /// SQL can contain :parameters that can be filled by passing a list of parameters.
        /// </summary>
        /// <param name="sql">Custom SQL</param>
        /// <param name="dbParams">Parameters used in the SQL</param>

        public static List<UserPreference> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<UserPreference> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The whole statement goes through PrepareWhereClause, so parameter markers in custom
            // SQL get the same treatment as in a where clause. Its column order must match what
            // MapFromReader expects.
            sql = DBManager.dbHelper.PrepareWhereClause(sql);
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var dbParam = command.CreateParameter();
                        dbParam.ParameterName = p.Name;
                        dbParam.DbType = p.ParamType;
                        dbParam.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                var objectList = new List<UserPreference>();
                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objectList.Add(MapFromReader(dbReader));
                }
                return objectList;
            }
        }

       

        /// <summary>
        /// Returns the object on the database that 'fit' the where clause.
        /// Optionally, you can pass a list of parameters to pass filtering values to the where clause.
        /// </summary>
        /// <param name="sqlWhere">Where clause</param>
        /// <param name="dbParams">Parameters used in the where clause</param>
        public static UserPreference SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for at most one row, limit 1 and offset 0. Without an ORDER BY in sqlWhere,
            // which matching row comes back is up to the database.
            var objList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (objList != null && objList.Count > 0)
                return objList[0];
            else
                return null;
        }

        /// <summary>
        /// Returns a (int) count of matching objects
        /// </summary>
        /// <param name="sqlWhere">Where clause</param>
        /// <param name="dbParams">Parameters used in the where clause</param>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Counts rows as stored, including soft-deleted ones, unless sqlWhere excludes them.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            var sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var dbParam = command.CreateParameter();
                        dbParam.ParameterName = p.Name;
                        dbParam.DbType = p.ParamType;
                        dbParam.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                // Convert.ToInt32 copes with providers that return count(*) as a 64-bit or decimal
                // value.
                var objectList = Convert.ToInt32(command.ExecuteScalar());
      
                return objectList;
            }
        }




        //=== Mapper: MapperDelete ========================


        /// <summary>
        /// Deletes the object from database.
        /// </summary>
        /// <param name="objUserPreference">Instance of Fentevo.Domain.UserPreference</param>
        /// <returns>Result from command Execute() method</returns>
        public static int Delete(UserPreference objUserPreference)
        {
            // This is a physical delete, not a soft delete. It only removes the row matched by the
            // object's current Id.
            var sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // Add parameters
                var par1 = command.CreateParameter();
                par1.DbType = DbType.Int32;
                par1.ParameterName = "par_Id";
                par1.Value = objUserPreference.Id;
                command.Parameters.Add(par1);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes all objects from database that fit the 'where' clause 
        /// You can send parameters in the dbParams, they must match the parameter names in the where clause
        /// </summary>
        /// <param name="sqlWhere">Where clause</param>
        /// <param name="dbParams">Parameters used in the where clause</param>
        /// <returns>Result from command Execute() method</returns>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // An empty where clause after preparation leaves a bare DELETE, which removes every
            // row in the table.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            var sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var dbParam = command.CreateParameter();
                        dbParam.ParameterName = p.Name;
                        dbParam.DbType = p.ParamType;
                        dbParam.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                // ExecuteNonQuery already returns int, so the value passes through the conversion
                // unchanged.
                var deletedObjects = Convert.ToInt32(command.ExecuteNonQuery());

                return deletedObjects;
            }
        }

        //=== Mapper: MapperMapFromReader ========================


        /// <summary>
        /// Auxiliary function to map a DbReader field to an instance.
        /// </summary>
        /// <param name="dbReader">DbReader while reading</param>
        /// <returns>Fentevo.Domain.UserPreference instance corresponding to the current DbReader row</returns>
        public static UserPreference MapFromReader(DbDataReader dbReader)
        {
            // Reads by ordinal, so SelectProperties must list Id, Deleted, UserId, PreferenceKey
            // and PreferenceValue in exactly that order. NULL columns leave the object's default
            // values in place.
            var objUserPreference = new UserPreference();
            if (!dbReader.IsDBNull(0)) objUserPreference.Id = dbReader.GetInt32(0);
            // Deleted goes through Convert.ToBoolean so that databases storing it as a number,
            // rather than a native boolean, still map.
            if (!dbReader.IsDBNull(1)) objUserPreference.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objUserPreference.UserId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objUserPreference.PreferenceKey = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4)) objUserPreference.PreferenceValue = dbReader.GetString(4);
            return objUserPreference;
        }

        //=== Mapper: MapperAddParameters ========================

        /// <summary>
        /// Auxiliary function to add the parameters from an instance to a Command Object.
        /// </summary>
        /// <param name="command">Command whose parameter collection will be added</param>
        /// <param name="objUserPreference">Fentevo.Domain.UserPreference instance</param>
        public static void AddParameters(FentevoCommand command, UserPreference objUserPreference)
        {
            // Parameter names p1 to p4 must match the placeholders in InsertProperties and
            // UpdateProperties. The Id is never added here, so inserts rely on the database to
            // generate it.
            var par1 = command.CreateParameter();
            par1.ParameterName = "p1_Deleted";
            par1.DbType = DBManager.DbBoolType;
            par1.Value = objUserPreference.Deleted;
            DBManager.dbHelper.PrepareParameter(ref par1);
            command.Parameters.Add(par1);
            var par2 = command.CreateParameter();
            par2.ParameterName = "p2_UserId";
            par2.DbType = DbType.Int32;
            par2.Value = objUserPreference.UserId;
            DBManager.dbHelper.PrepareParameter(ref par2);
            command.Parameters.Add(par2);
            var par3 = command.CreateParameter();
            par3.ParameterName = "p3_PreferenceKey";
            par3.DbType = DbType.String;
            // A null key is sent as DBNull because a parameter whose Value is null is not treated
            // as SQL NULL by ADO.NET providers.
            if (objUserPreference.PreferenceKey != null)
                par3.Value = objUserPreference.PreferenceKey;
            else
                par3.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par3);
            command.Parameters.Add(par3);
            var par4 = command.CreateParameter();
            par4.ParameterName = "p4_PreferenceValue";
            par4.DbType = DbType.String;
            if (objUserPreference.PreferenceValue != null)
                par4.Value = objUserPreference.PreferenceValue;
            else
                par4.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par4);
            command.Parameters.Add(par4);
        }
    }
}
