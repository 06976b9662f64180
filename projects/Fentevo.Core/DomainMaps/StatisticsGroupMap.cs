using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Supporting class for performing operations on the StatisticsGroup ADO.NET DataBase.
    /// </summary>
    public class StatisticsGroupMap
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
        /// InsertProperties is appended straight after the quoted table name, so it must carry its
        /// own column list and VALUES part. UpdateProperties and PrimaryKeyWhereClause must refer
        /// to the parameter names used below (par_Id, p1_Deleted, p2_Name, p3_Description).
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
        /// Puts the alias before every column. For example, alias "s" with "Id, Deleted, Name"
        /// gives "s.Id, s.Deleted, s.Name". Only the exact ", " separator is rewritten, so a list
        /// written with another separator leaves later columns without the alias.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            return alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        }

        /// <summary>
        /// This method inserts an instance of StatisticsGroup in to the Database.
        /// </summary>
        /// <param name="objStatisticsGroup">An instance of StatisticsGroup that we want to insert in to the Database.</param>
        /// <returns>The ID of the inserted row.</returns>
        public static int Insert(StatisticsGroup objStatisticsGroup)
        {
            // InsertProperties follows the closing quote character with nothing added between, so
            // any needed leading space must be inside that fragment.
            string sqlCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                AddParameters(command, objStatisticsGroup);
                // The key the database generated is written back onto the passed object, so the
                // caller's instance and the return value always agree.
                objStatisticsGroup.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(StatisticsGroup));
            }
            return objStatisticsGroup.Id;
        }

        /// <summary>
        /// This method updates the specified instance of StatisticsGroup in the DataBase.
        /// </summary>
        /// <param name="objStatisticsGroup">An instance of StatisticsGroup that we want to update in the Database.</param>
        /// <returns>The number of affected rows.</returns>
        public static int Update(StatisticsGroup objStatisticsGroup)
        {
            // UpdateProperties is followed directly by PrimaryKeyWhereClause with no space added,
            // so one of the two fragments must supply it.
            string sqlCommand = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                // The key parameter is added before the value parameters, so the command holds
                // par_Id first and then p1 to p3.
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = objStatisticsGroup.Id;
                command.Parameters.Add(objPar_Id);

                AddParameters(command, objStatisticsGroup);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This method selects an instance of StatisticsGroup from the DataBase.
        /// </summary>
        /// <param name="id">The ID of the row we want to select.</param>
        /// <returns>An instance of StatisticsGroup.</returns>
        public static StatisticsGroup Select(int id)
        {
            // Reads by primary key through the same PrimaryKeyWhereClause that Update and Delete
            // use.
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
                StatisticsGroup objStatisticsGroup = new StatisticsGroup();

                // SingleRow lets the provider stop after the first row, because a key lookup needs
                // only one.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // Returns null, not an empty object, when no row has this id. Callers must
                    // check for null.
                    if (dbReader.HasRows && dbReader.Read())
                        objStatisticsGroup = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objStatisticsGroup;
            }
        }

        /// <summary>
        /// This method selects all instances of StatisticsGroup from the DataBase.
        /// </summary>
        /// <param name="includeDeleted">If it's true then set Deleted=true will not be included in the WHERE clause of the select statement.</param>
        /// <returns>An collection of instances of StatisticsGroup.</returns>
        public static List<StatisticsGroup> SelectAll(bool includeDeleted)
        {
            // Runs without an extra clause and without extra parameters.
            return SelectAll(includeDeleted, null);
        }

        /// <summary>
        /// This method selects all instances of StatisticsGroup from the DataBase.
        /// </summary>
        /// <param name="includeDeleted">If it's true then set Deleted=true will not be included in the WHERE clause of the select statement.</param>
        /// <param name="cacheWhereClause">Optional WHERE clause to filter the results.</param>
        /// <returns>An collection of instances of StatisticsGroup.</returns>
        public static List<StatisticsGroup> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter> ?dbParams=null)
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
                List<StatisticsGroup> StatisticsGroupCollection = new List<StatisticsGroup>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        StatisticsGroupCollection.Add(MapFromReader(dbReader));
                }

                return StatisticsGroupCollection;
            }
        }


        /// <summary>
        /// This method selects a collection of StatisticsGroup instances from the DataBase.
        /// </summary>
        /// <param name="sqlWhere">The WHERE parameter of the sql statement we want to execute.</param>
        /// <returns>An collection of StatisticsGroup instances.</returns>
        public static List<StatisticsGroup> SelectAllWhere(string sqlWhere,List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset, the same pair the other unsliced wrappers use.
            return SlicedSelectAllWhere(sqlWhere,dbParams,0, 0);
        }
        
        /// <summary>
        /// This method selects a collection of StatisticsGroup instances from the DataBase.
        /// </summary>
        /// <param name="sqlWhere">The WHERE parameter of the sql statement we want to execute.</param>
        /// <returns>An collection of StatisticsGroup instances.</returns>
        public static List<StatisticsGroup> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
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
                List<StatisticsGroup> objStatisticsGroupCollection = new List<StatisticsGroup>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objStatisticsGroupCollection.Add(MapFromReader(dbReader));
                }

                return objStatisticsGroupCollection;
            }
        }

        /// <summary>
        /// This method selects a collection of StatisticsGroup instances from the DataBase.
        /// </summary>
        /// <param name="sql">The SQL statement we want to execute.</param>
        /// <returns>An collection of StatisticsGroup instances.</returns>
        public static List<StatisticsGroup> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset, as SelectAllWhere does.
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }
        /// <summary>
        /// This method selects a collection of StatisticsGroup instances from the DataBase.
        /// </summary>
        /// <param name="sql">The SQL statement we want to execute.</param>
        /// <returns>An collection of StatisticsGroup instances.</returns>
        public static List<StatisticsGroup> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller supplies the whole statement here, not only a filter. Its columns must
            // still come back in the order MapFromReader reads them.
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
                List<StatisticsGroup> objStatisticsGroupCollection = new List<StatisticsGroup>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objStatisticsGroupCollection.Add(MapFromReader(dbReader));
                }

                return objStatisticsGroupCollection;
            }
        }

        /// <summary>
        /// Asks for at most one row at offset 0. It returns null when nothing matches, and the
        /// first row as the database orders it when several match.
        /// </summary>
        public static StatisticsGroup SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            var lst = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            return (lst != null && lst.Count > 0) ? lst[0] : null;
        }



        /// <summary>
        /// This method retrieves count of all records that satisfy specified parameters.
        /// </summary>
        /// <param name="sqlWhere">Where parameters of sql statement that we want to execute.</param>
        /// <returns></returns>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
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
                // ExecuteScalar returns an object whose numeric type depends on the provider, for
                // example a 64-bit value. Convert.ToInt32 accepts these types but throws
                // OverflowException above Int32.MaxValue.
                int numberOfRows = Convert.ToInt32(command.ExecuteScalar());
                return numberOfRows;
            }
        }

        /// <summary>
        /// This method deletes an instance of StatisticsGroup from the Database.
        /// </summary>
        /// <param name="objStatisticsGroup">An instance of StatisticsGroup that we want to delete.</param>
        /// <returns>The number of affected rows.</returns>
        public static int Delete(StatisticsGroup objStatisticsGroup)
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
                objPar_Id.Value = objStatisticsGroup.Id;
                command.Parameters.Add(objPar_Id);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This method deletes all StatisticsGroup instances that satisfy specified condition.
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
                // The returned count comes from the provider's affected-rows figure.
                int numberOfRows = Convert.ToInt32(command.ExecuteNonQuery());
                return numberOfRows;
            }
        }

        /// <summary>
        /// This method creates an instance of StatisticsGroup mapped with the current row of the DbDataReader.
        /// </summary>
        /// <param name="dbReader">The DbDataReader that holds the results of an sql statement from the DataBase.</param>
        /// <returns>An instance of StatisticsGroup created from the DbDataReader.</returns>
        public static StatisticsGroup MapFromReader(DbDataReader dbReader)
        {
            // Reads by column position, so SelectProperties (or the SQL given to
            // SlicedSelectAllCustom) must return Id, Deleted, Name and Description in that order.
            // A NULL column leaves the property at its default value.
            StatisticsGroup objStatisticsGroup = new StatisticsGroup();
            if (!dbReader.IsDBNull(0)) objStatisticsGroup.Id = dbReader.GetInt32(0);
            // Read through GetValue and Convert.ToBoolean, so a flag stored as a number also maps,
            // with any nonzero value read as true.
            if (!dbReader.IsDBNull(1)) objStatisticsGroup.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objStatisticsGroup.Name = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3)) objStatisticsGroup.Description = dbReader.GetString(3);
            return objStatisticsGroup;
        }

        /// <summary>
        /// Insert and Update both use these parameter names and this order, so the stored INSERT
        /// and UPDATE fragments must refer to them.
        /// </summary>
        public static void AddParameters(FentevoCommand command, StatisticsGroup objStatisticsGroup)
        {
            DbParameter objPar_Deleted = command.CreateParameter();
            objPar_Deleted.ParameterName = "p1_Deleted";
            // Uses the boolean type configured in DBManager, while the SelectAll filter uses
            // DbType.Boolean.
            objPar_Deleted.DbType = DBManager.DbBoolType;
            objPar_Deleted.Value = objStatisticsGroup.Deleted;

            DBManager.dbHelper.PrepareParameter(ref objPar_Deleted);

            command.Parameters.Add(objPar_Deleted);

            DbParameter objPar_Name = command.CreateParameter();
            objPar_Name.ParameterName = "p2_Name";
            objPar_Name.DbType = DbType.String;
            // A null string is sent as DBNull.Value because in ADO.NET a parameter whose Value is
            // null counts as not supplied, not as SQL NULL.
            if (objStatisticsGroup.Name != null)
                objPar_Name.Value = objStatisticsGroup.Name;
            else
                objPar_Name.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref objPar_Name);

            command.Parameters.Add(objPar_Name);

            DbParameter objPar_Description = command.CreateParameter();
            objPar_Description.ParameterName = "p3_Description";
            objPar_Description.DbType = DbType.String;
            // Same null-to-DBNull rule as for Name.
            if (objStatisticsGroup.Description != null)
                objPar_Description.Value = objStatisticsGroup.Description;
            else
                objPar_Description.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref objPar_Description);

            command.Parameters.Add(objPar_Description);
        }
    }
}
