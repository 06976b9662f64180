using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Supporting class for performing operations on the AccessesCollection ADO.NET DataBase.
    /// </summary>
    public class AccessesCollectionMap
    {
        /// <summary>
        /// These statements start empty and are filled only by SetSQLs, so SetSQLs must run before
        /// any other member here, or every command is built with no table name and no column lists.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Sets the SQL fragments for the whole process, because the fields are static.
        /// InsertProperties is appended straight after the quoted table name. UpdateProperties and
        /// PrimaryKeyWhereClause must refer to par_Id and the p1_ to p6_ names of AddParameters.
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
        /// Puts the alias before every column. For example, alias "u" with "Id, Name" gives
        /// "u.Id, u.Name". Only the exact ", " separator is rewritten.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            return alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        }

        /// <summary>
        /// This method inserts an instance of AccessesCollection in to the Database.
        /// </summary>
        /// <param name="objAccessesCollection">An instance of AccessesCollection that we want to insert in to the Database.</param>
        /// <returns>The ID of the inserted row.</returns>
        public static int Insert(AccessesCollection objAccessesCollection)
        {
            // InsertProperties follows the closing quote character with nothing added between, so
            // any needed leading space must be inside that fragment.
            string sqlCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                AddParameters(command, objAccessesCollection);
                // The key the database generated is written back onto the passed object, so the
                // caller's instance and the return value always agree.
                objAccessesCollection.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(AccessesCollection));
            }
            return objAccessesCollection.Id;
        }

        /// <summary>
        /// This method updates the specified instance of AccessesCollection in the DataBase.
        /// </summary>
        /// <param name="objAccessesCollection">An instance of AccessesCollection that we want to update in the Database.</param>
        /// <returns>The number of affected rows.</returns>
        public static int Update(AccessesCollection objAccessesCollection)
        {
            // UpdateProperties is followed directly by PrimaryKeyWhereClause with no space added,
            // so one of the two fragments must supply it.
            string sqlCommand = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                // The key parameter is added before the value parameters, so the command holds
                // par_Id first and then p1 to p4.
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = objAccessesCollection.Id;
                command.Parameters.Add(objPar_Id);

                AddParameters(command, objAccessesCollection);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This method selects an instance of AccessesCollection from the DataBase.
        /// </summary>
        /// <param name="id">The ID of the row we want to select.</param>
        /// <returns>An instance of AccessesCollection.</returns>
        public static AccessesCollection Select(int id)
        {
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = id;
                command.Parameters.Add(objPar_Id);
                // This default object is never returned. It is either replaced by the mapped row
                // or the method returns null.
                AccessesCollection objAccessesCollection = new AccessesCollection();

                // SingleRow lets the provider stop after the first row, because a key lookup needs
                // only one.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // Returns null, not an empty object, when no row has this id. Callers must
                    // check for null.
                    if (dbReader.HasRows && dbReader.Read())
                        objAccessesCollection = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objAccessesCollection;
            }
        }

        /// <summary>
        /// This method selects all instances of AccessesCollection from the DataBase.
        /// </summary>
        /// <param name="includeDeleted">If it's true then set Deleted=true will not be included in the WHERE clause of the select statement.</param>
        /// <returns>An collection of instances of AccessesCollection.</returns>
        public static List<AccessesCollection> SelectAll(bool includeDeleted)
        {
            // Runs without an extra clause and without extra parameters.
            return SelectAll(includeDeleted, null);
        }

        /// <summary>
        /// This method selects all instances of AccessesCollection from the DataBase.
        /// </summary>
        /// <param name="includeDeleted">If it's true then set Deleted=true will not be included in the WHERE clause of the select statement.</param>
        /// <param name="cacheWhereClause">Optional WHERE clause to filter the results.</param>
        /// <returns>An collection of instances of AccessesCollection.</returns>
        public static List<AccessesCollection> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter> ?dbParams=null)
        {
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // A caller clause is appended as given, before the soft-delete filter is added below.
            if (cacheWhereClause != null)
                sqlCommand = sqlCommand + " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Unless includeDeleted is true, only rows whose Deleted flag is false are
                // returned.
                if (!includeDeleted)
                {
                    sqlCommand = sqlCommand + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted="+ DBManager.DbParamChar + "deleted";
                    DbParameter par = command.CreateParameter();
                    par.ParameterName = "deleted";
                    par.DbType = DbType.Boolean;
                    par.Value = false;

                    DBManager.dbHelper.PrepareParameter(ref par);

                    command.Parameters.Add(par);
                }
                // Caller parameters are added after the "deleted" parameter, so their names must
                // not repeat "deleted".
                if (dbParams != null && dbParams.Count > 0 ){
                    foreach (var param in dbParams)
                    {
                        DbParameter objPar_param = command.CreateParameter();
                        objPar_param.ParameterName = param.Name;
                        objPar_param.DbType = param.ParamType;
                        objPar_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref objPar_param);
                        command.Parameters.Add(objPar_param);
                    }
                    
                }
                // The text is assigned only now because the soft-delete branch above may still
                // change it.
                command.CommandText = sqlCommand;
                List<AccessesCollection> AccessesCollectionCollection = new List<AccessesCollection>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        AccessesCollectionCollection.Add(MapFromReader(dbReader));
                }

                return AccessesCollectionCollection;
            }
        }


        /// <summary>
        /// This method selects a collection of AccessesCollection instances from the DataBase.
        /// </summary>
        /// <param name="sqlWhere">The WHERE parameter of the sql statement we want to execute.</param>
        /// <returns>An collection of AccessesCollection instances.</returns>
        public static List<AccessesCollection> SelectAllWhere(string sqlWhere,List<DbMapParameter> dbParams = null)
        {
            // Passes 0 for both limit and offset, the same pair the other unsliced wrappers use.
            return SlicedSelectAllWhere(sqlWhere,dbParams,0, 0);
        }
        
        /// <summary>
        /// This method selects a collection of AccessesCollection instances from the DataBase.
        /// </summary>
        /// <param name="sqlWhere">The WHERE parameter of the sql statement we want to execute.</param>
        /// <returns>An collection of AccessesCollection instances.</returns>
        public static List<AccessesCollection> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's clause passes through the helper before it is joined to the SELECT
            // text.
            sqlWhere= DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // Paging is applied to the full statement after the filter.
            sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                if (dbParams !=  null && dbParams.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter objPar_param = command.CreateParameter();
                        objPar_param.ParameterName = param.Name;
                        objPar_param.DbType = param.ParamType;
                        objPar_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref objPar_param);
                        command.Parameters.Add(objPar_param);
                    }
                }
                List<AccessesCollection> objAccessesCollectionCollection = new List<AccessesCollection>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objAccessesCollectionCollection.Add(MapFromReader(dbReader));
                }

                return objAccessesCollectionCollection;
            }
        }

        /// <summary>
        /// This method selects a collection of AccessesCollection instances from the DataBase.
        /// </summary>
        /// <param name="sql">The SQL statement we want to execute.</param>
        /// <returns>An collection of AccessesCollection instances.</returns>
        public static List<AccessesCollection> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset, as SelectAllWhere does.
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }
        /// <summary>
        /// This method selects a collection of AccessesCollection instances from the DataBase.
        /// </summary>
        /// <param name="sql">The SQL statement we want to execute.</param>
        /// <returns>An collection of AccessesCollection instances.</returns>
        public static List<AccessesCollection> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller supplies the whole statement here. Its columns must still come back in
            // the order MapFromReader reads them.
            string sqlCommand = sql;
            sqlCommand= DBManager.dbHelper.PrepareWhereClause(sqlCommand);
            sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter objPar_param = command.CreateParameter();
                        objPar_param.ParameterName = param.Name;
                        objPar_param.DbType = param.ParamType;
                        objPar_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref objPar_param);
                        command.Parameters.Add(objPar_param);
                    }
                }
                List<AccessesCollection> objAccessesCollectionCollection = new List<AccessesCollection>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objAccessesCollectionCollection.Add(MapFromReader(dbReader));
                }

                return objAccessesCollectionCollection;
            }
        }

        /// <summary>
        /// Asks for at most one row at offset 0. It returns null when nothing matches, and the
        /// first row as the database orders it when several match.
        /// </summary>
        public static AccessesCollection SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            var lst = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            return (lst != null && lst.Count > 0) ? lst[0] : null;
        }



        /// <summary>
        /// This method retrieves count of all records that satisfy specified parameters.
        /// </summary>
        /// <param name="sqlWhere">Where parameters of sql statement that we want to execute.</param>
        /// <returns></returns>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // Counts every matching row, including soft-deleted ones, unless the caller's clause
            // filters on Deleted.
            string sqlCommand = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter objPar_param = command.CreateParameter();
                        objPar_param.ParameterName = param.Name;
                        objPar_param.DbType = param.ParamType;
                        objPar_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref objPar_param);
                        command.Parameters.Add(objPar_param);
                    }
                }
                // ExecuteScalar returns an object whose numeric type depends on the provider.
                // Convert.ToInt32 accepts it but throws OverflowException above Int32.MaxValue.
                int numberOfRows = Convert.ToInt32(command.ExecuteScalar());
                return numberOfRows;
            }
        }

        /// <summary>
        /// This method deletes an instance of AccessesCollection from the Database.
        /// </summary>
        /// <param name="objAccessesCollection">An instance of AccessesCollection that we want to delete.</param>
        /// <returns>The number of affected rows.</returns>
        public static int Delete(AccessesCollection objAccessesCollection)
        {
            // Removes the row physically. It does not set the Deleted flag. Only Id is read from
            // the object.
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = objAccessesCollection.Id;
                command.Parameters.Add(objPar_Id);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This method deletes all AccessesCollection instances that satisfy specified condition.
        /// </summary>
        /// <param name="sqlWhere">The WHERE parameter of the sql statement we want to execute.</param>
        /// <returns>The number of affected rows.</returns>
        public static int DeleteAllWhere(string sqlWhere,List<DbMapParameter> dbParams)
        {
            // Physically removes every matching row, including rows already flagged Deleted.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand()){
                command.CommandText = sqlCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter objPar_param = command.CreateParameter();
                        objPar_param.ParameterName = param.Name;
                        objPar_param.DbType = param.ParamType;
                        objPar_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref objPar_param);
                        command.Parameters.Add(objPar_param);
                    }
                }
                int numberOfRows = Convert.ToInt32(command.ExecuteNonQuery());
                return numberOfRows;
            }
        }

        /// <summary>
        /// This method creates an instance of AccessesCollection mapped with the current row of the DbDataReader.
        /// </summary>
        /// <param name="dbReader">The DbDataReader that holds the results of an sql statement from the DataBase.</param>
        /// <returns>An instance of AccessesCollection created from the DbDataReader.</returns>
        public static AccessesCollection MapFromReader(DbDataReader dbReader)
        {
            // Reads by column position, in the order Mapper lists the columns: Id, then the
            // properties. A NULL column leaves the property at its default value.
            AccessesCollection objAccessesCollection = new AccessesCollection();
            if (!dbReader.IsDBNull(0)) objAccessesCollection.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objAccessesCollection.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objAccessesCollection.Name = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3)) objAccessesCollection.Type = (AccessCollectionType)dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) objAccessesCollection.DynamicAccessEnabled = Convert.ToBoolean(dbReader.GetValue(4));
            if (!dbReader.IsDBNull(5)) objAccessesCollection.KeypadId = dbReader.GetInt32(5);
            if (!dbReader.IsDBNull(6)) objAccessesCollection.TimetableId = dbReader.GetInt32(6);
            return objAccessesCollection;
        }

        /// <summary>
        /// Insert and Update both use these parameter names and this order, so the stored INSERT
        /// and UPDATE fragments must refer to them.
        /// </summary>
        public static void AddParameters(FentevoCommand command, AccessesCollection objAccessesCollection)
        {
            DbParameter objPar_Deleted = command.CreateParameter();
            objPar_Deleted.ParameterName = "p1_Deleted";
            objPar_Deleted.DbType = DBManager.DbBoolType;
            objPar_Deleted.Value = objAccessesCollection.Deleted;
            DBManager.dbHelper.PrepareParameter(ref objPar_Deleted);
            command.Parameters.Add(objPar_Deleted);

            DbParameter objPar_Name = command.CreateParameter();
            objPar_Name.ParameterName = "p2_Name";
            objPar_Name.DbType = DbType.String;
            if (objAccessesCollection.Name != null)
                objPar_Name.Value = objAccessesCollection.Name;
            else
                objPar_Name.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Name);
            command.Parameters.Add(objPar_Name);

            DbParameter objPar_Type = command.CreateParameter();
            objPar_Type.ParameterName = "p3_Type";
            objPar_Type.DbType = DbType.Int32;
            objPar_Type.Value = (int)objAccessesCollection.Type;
            DBManager.dbHelper.PrepareParameter(ref objPar_Type);
            command.Parameters.Add(objPar_Type);

            DbParameter objPar_DynamicAccessEnabled = command.CreateParameter();
            objPar_DynamicAccessEnabled.ParameterName = "p4_DynamicAccessEnabled";
            objPar_DynamicAccessEnabled.DbType = DBManager.DbBoolType;
            objPar_DynamicAccessEnabled.Value = objAccessesCollection.DynamicAccessEnabled;
            DBManager.dbHelper.PrepareParameter(ref objPar_DynamicAccessEnabled);
            command.Parameters.Add(objPar_DynamicAccessEnabled);

            DbParameter objPar_KeypadId = command.CreateParameter();
            objPar_KeypadId.ParameterName = "p5_KeypadId";
            objPar_KeypadId.DbType = DbType.Int32;
            objPar_KeypadId.Value = objAccessesCollection.KeypadId;
            DBManager.dbHelper.PrepareParameter(ref objPar_KeypadId);
            command.Parameters.Add(objPar_KeypadId);

            DbParameter objPar_TimetableId = command.CreateParameter();
            objPar_TimetableId.ParameterName = "p6_TimetableId";
            objPar_TimetableId.DbType = DbType.Int32;
            objPar_TimetableId.Value = objAccessesCollection.TimetableId;
            DBManager.dbHelper.PrepareParameter(ref objPar_TimetableId);
            command.Parameters.Add(objPar_TimetableId);
        }
    }
}
