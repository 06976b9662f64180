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
    /// Static mapper between UserRight objects and their table. Every SQL fragment is empty until
    /// SetSQLs is called, so no method here can build a usable statement before that call.
    /// </summary>
    public class UserRightMap
    {

        //=== Mapper: MapperSQLs ========================

        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string InsertProperties = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;


        /// <summary>
        /// Replaces all fragments at once. The statements concatenate them with no separator, so
        /// insert and primaryKeyWhereClause must carry their own leading space or keyword.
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
            // Prefixes every column with the alias, so "Id, Deleted" with alias "r" gives "r.Id,
            // r.Deleted". It splits only on a comma followed by exactly one space.
            var sql = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sql;
        }

        //=== Mapper: MapperInsert ========================

        /// <summary>
        /// Inserts the object to database.
        /// </summary>
        /// <param name="objUserRight">Instance of Fentevo.Domain.UserRight</param>
        /// <returns>(int) Id of the inserted object.</returns>
        public static int Insert(UserRight objUserRight)
        {
            // InsertProperties must supply the column list and VALUES, with placeholders that
            // match the names set in AddParameters.
            var sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // Add the parameters
                AddParameters(command, objUserRight);
                // The generated key is written back onto the passed object as well as returned.
                objUserRight.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(UserRight));
            }
            return objUserRight.Id;
        }

        //=== Mapper: MapperUpdate ========================

        /// <summary>
        /// Updates the object in database.
        /// </summary>
        /// <param name="objUserRight">Instance of Fentevo.Domain.UserRight</param>
        public static int Update(UserRight objUserRight)
        {
            // No separator is added between the update fragment and the where fragment. An empty
            // where fragment would update every row.
            var sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // Add parameters
                var par1 = command.CreateParameter();
                par1.DbType = DbType.Int32;
                par1.ParameterName = "par_Id";
                par1.Value = objUserRight.Id;
                command.Parameters.Add(par1);
                AddParameters(command, objUserRight);
                return command.ExecuteNonQuery();
            }
        }

        //=== Mapper: MapperSelect ========================


        /// <summary>
        ///  Selects one object from the database, based on the primary key
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>Instance of Fentevo.Domain.UserRight</returns>
        public static UserRight Select(int id)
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
                var objUserRight = new UserRight();
                // Returns null when no row has the id, so callers must check for null.
                using (var dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        objUserRight = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objUserRight;
            }
        }

        //=== Mapper: MapperSelectAll ========================


        /// <summary>
        /// Auxiliary Method
        /// </summary>
        public static List<UserRight> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null);
        }

        /// <summary>
        /// Selects all the object instances from the database
        /// </summary>
        /// <returns>(List&lt;Fentevo.Domain.UserRight&gt;) List of instances.</returns>
        public static List<UserRight> SelectAll(bool includeDeleted,
                                              string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            var sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // Appended verbatim, without PrepareWhereClause.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // Appends its own " where" when there is no cacheWhereClause, otherwise joins
                    // the caller's clause with " and".
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    var parDeleted = command.CreateParameter();
                    parDeleted.ParameterName = "deleted";
                    parDeleted.DbType = DbType.Boolean;
                    parDeleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref parDeleted);
                    command.Parameters.Add(parDeleted);
                }
                // Caller parameters must not reuse the name "deleted".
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

                // CommandText is set last because the deleted filter may still extend sql.
                command.CommandText = sql;
                var objectList = new List<UserRight>();
                using (var dbReader = command.ExecuteReader())
                {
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
        public static List<UserRight> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Limit and offset are passed through to AddOffsetLimitClauses. The deleted flag is not
        /// filtered here, so soft-deleted rows are returned unless sqlWhere excludes them.
        /// </summary>
        public static List<UserRight> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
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

                var objectList = new List<UserRight>();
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

        public static List<UserRight> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<UserRight> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The whole custom statement goes through PrepareWhereClause. Its column order must
            // match what MapFromReader expects.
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

                var objectList = new List<UserRight>();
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
        public static UserRight SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // At most one row comes back. Without an ORDER BY, which matching row is returned is
            // up to the database.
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
            // Soft-deleted rows are counted unless sqlWhere excludes them.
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
        /// <param name="objUserRight">Instance of Fentevo.Domain.UserRight</param>
        /// <returns>Result from command Execute() method</returns>
        public static int Delete(UserRight objUserRight)
        {
            // This is a physical delete, not a soft delete, by the object's current Id.
            var sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // Add parameters
                var par1 = command.CreateParameter();
                par1.DbType = DbType.Int32;
                par1.ParameterName = "par_Id";
                par1.Value = objUserRight.Id;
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
            // An empty where clause after preparation deletes every row in the table.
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

                var deletedObjects = Convert.ToInt32(command.ExecuteNonQuery());

                return deletedObjects;
            }
        }

        //=== Mapper: MapperMapFromReader ========================


        /// <summary>
        /// Auxiliary function to map a DbReader field to an instance.
        /// </summary>
        /// <param name="dbReader">DbReader while reading</param>
        /// <returns>Fentevo.Domain.UserRight instance corresponding to the current DbReader row</returns>
        public static UserRight MapFromReader(DbDataReader dbReader)
        {
            // Reads by ordinal in the order Id, Deleted, ObjectType, Action, ObjectId, UserId, and
            // SelectProperties must list the columns that way. NULL columns keep their default
            // values.
            var objUserRight = new UserRight();
            if (!dbReader.IsDBNull(0)) objUserRight.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objUserRight.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            // The stored integers are cast straight to the enums without any range check, so an
            // unknown value becomes an undefined enum member rather than an error.
            if (!dbReader.IsDBNull(2)) objUserRight.ObjectType = (AdminRight.ObjectTypeEnum)dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objUserRight.Action = (AdminRight.ActionsEnum)dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) objUserRight.ObjectId = dbReader.GetString(4);
            if (!dbReader.IsDBNull(5)) objUserRight.UserId = dbReader.GetInt32(5);
            return objUserRight;
        }

        //=== Mapper: MapperAddParameters ========================

        /// <summary>
        /// Auxiliary function to add the parameters from an instance to a Command Object.
        /// </summary>
        /// <param name="command">Command whose parameter collection will be added</param>
        /// <param name="objUserRight">Fentevo.Domain.UserRight instance</param>
        public static void AddParameters(FentevoCommand command, UserRight objUserRight)
        {
            // Parameter names p1 to p5 must match the placeholders in InsertProperties and
            // UpdateProperties. The Id is left to the database.
            var par1 = command.CreateParameter();
            par1.ParameterName = "p1_Deleted";
            par1.DbType = DBManager.DbBoolType;
            par1.Value = objUserRight.Deleted;
            DBManager.dbHelper.PrepareParameter(ref par1);
            command.Parameters.Add(par1);
            var par2 = command.CreateParameter();
            par2.ParameterName = "p2_ObjectType";
            par2.DbType = DbType.Int32;
            // The enum is assigned as is, with DbType Int32, so the provider has to convert it to
            // its underlying number.
            par2.Value = objUserRight.ObjectType;
            DBManager.dbHelper.PrepareParameter(ref par2);
            command.Parameters.Add(par2);
            var par3 = command.CreateParameter();
            par3.ParameterName = "p3_Action";
            par3.DbType = DbType.Int32;
            par3.Value = objUserRight.Action;
            DBManager.dbHelper.PrepareParameter(ref par3);
            command.Parameters.Add(par3);
            var par4 = command.CreateParameter();
            par4.ParameterName = "p4_ObjectId";
            par4.DbType = DbType.String;
            // A null ObjectId is sent as DBNull so that the column is stored as SQL NULL.
            if (objUserRight.ObjectId != null)
                par4.Value = objUserRight.ObjectId;
            else
                par4.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par4);
            command.Parameters.Add(par4);
            var par5 = command.CreateParameter();
            par5.ParameterName = "p5_UserId";
            par5.DbType = DbType.Int32;
            par5.Value = objUserRight.UserId;
            DBManager.dbHelper.PrepareParameter(ref par5);
            command.Parameters.Add(par5);
        }
    }
}
