/*
 * Maps ProvidedMeal objects to and from one database table through static methods, building each
 * SQL statement by concatenating SQL fragments held in static fields. SetSQLs must fill those
 * fields before any query runs, and every caller shares them. Each operation creates a
 * FentevoCommand from DBManager.dbHelper, binds parameters and executes it. Rows are read back
 * through MapFromReader, which reads columns by position. Insert and Update bind the object's
 * values through AddParameters, and the filtered methods pass caller WHERE text through
 * PrepareWhereClause and caller DbMapParameter lists through PrepareParameter.
 */
#pragma warning disable IDE0130
namespace Fentevo.DomainMaps
{
    #region ClassDemarcation

    using System;
    using System.Collections.Generic;

    using System.Data;
    using System.Data.Common;
    using System.Linq;

    using Fentevo.Domain;
    using Fentevo.DAL;
    using Fentevo.FentevoLib.Definitions;
    using Fentevo.DomainMapper;

    #endregion
    public class ProvidedMealMap
    {
    
        #region DbLogic
        #region Constants
 
        /// <summary>
        /// These fragments stay empty until SetSQLs runs. InsertProperties is appended straight
        /// after the quoted table name with no separator, so it must carry everything that follows
        /// the table name, including any leading space.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// The column order here must match the fixed indices read in MapFromReader: 0 Id, 1
        /// TravelOrderId, 2 Date, 3 Breakfast, 4 Lunch, 5 Dinner.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// This clause is appended with no separator after the table name in Select and Delete, and
        /// after UpdateProperties in Update. It must refer to the parameter par_Id, because that is
        /// the only key parameter those methods bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;
        #endregion
        #region BASE DB Operations

        /// <summary>
        /// Set the SQL statements
        /// </summary>        
        public static void SetSQLs(String insert, String select, String update, String primaryKeyWhereClause, string tableName)
        {
            // These are static, so a later call replaces the SQL for every caller of this map.
            ProvidedMealMap.InsertProperties = insert;
            ProvidedMealMap.SelectProperties = select;
            ProvidedMealMap.UpdateProperties = update;
            ProvidedMealMap.PrimaryKeyWhereClause = primaryKeyWhereClause;
            ProvidedMealMap.TableName = tableName;
        }

        /// <summary>
        /// Returns the select properties prefixed with a table alias.
        /// </summary>
        /// <param name="alias">Table alias</param>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Only separators written exactly as ", " get the alias. For alias "pm" and
            // SelectProperties "Id, Date, Lunch" the result is "pm.Id, pm.Date, pm.Lunch". A list
            // joined by "," alone would get the prefix only on its first column.
            string selectWithAlias = alias + "." + ProvidedMealMap.SelectProperties.Replace(", ", ", " + alias + ".");
            return selectWithAlias;
        }

        /// <summary>
        /// Insert one object item.
        /// </summary>
        /// <param name="objProvidedMeal">Object item</param>
        public static int Insert(ProvidedMeal objProvidedMeal)
        {
            // No space or keyword is inserted between the closing quote and InsertProperties; the
            // fragment supplies the rest of the statement.
            string sql = "INSERT INTO " + DBManager.IQC + ProvidedMealMap.TableName + DBManager.IQC + ProvidedMealMap.InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // AddParameters binds p1_TravelOrderId through p5_Dinner. The key is not bound
                // here, because ExecuteInsert supplies it.
                ProvidedMealMap.AddParameters(command, objProvidedMeal);

                // The key returned by ExecuteInsert is written back onto the caller's object, so
                // the caller's instance carries its new Id after the call.
                objProvidedMeal.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ProvidedMeal));
            }

            return objProvidedMeal.Id;
        }

        /// <summary>
        /// Update one object item.
        /// </summary>
        /// <param name="objProvidedMeal">Object item</param>
        public static int Update(ProvidedMeal objProvidedMeal)
        {
            // The statement is built as table name, " SET ", the update assignments and then the
            // key clause.
            String sql = "UPDATE " + DBManager.IQC + ProvidedMealMap.TableName + DBManager.IQC + " SET " + ProvidedMealMap.UpdateProperties + ProvidedMealMap.PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // set id PrimaryKey parameter
                DbParameter param = command.CreateParameter();
                // par_Id is added before the p1 to p5 parameters, so the collection holds the key
                // parameter first.
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objProvidedMeal.Id;
              
                command.Parameters.Add(param);
                ProvidedMealMap.AddParameters(command, objProvidedMeal);

                // Returns the number of affected rows, which is 0 when no row has this Id.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Select one object item.
        /// </summary>
        /// <param name="id">Id item</param>
        public static ProvidedMeal Select(int id)
        {
            string sql = "SELECT " + ProvidedMealMap.SelectProperties + " FROM " + DBManager.IQC + ProvidedMealMap.TableName + DBManager.IQC + ProvidedMealMap.PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // set ID parameter
                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = id;
           
                command.Parameters.Add(param);

                ProvidedMeal retObj = new ProvidedMeal();
                // SingleRow makes the reader return at most the first matching row.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // When no row matches, the method returns null rather than an empty
                    // ProvidedMeal.
                    if (dbReader.HasRows && dbReader.Read())
                        retObj = ProvidedMealMap.MapFromReader(dbReader);
                    else
                        return null;
                } // using dbReader

                return retObj;
            }
        }

        /// <summary>
        /// Select all items.
        /// </summary>
        public static List<ProvidedMeal> SelectAll()
        {
            // Passing two nulls means no WHERE text is appended and no parameters are bound.
            return ProvidedMealMap.SelectAll(null, null);
        }

        /// <summary>
        /// Select all items.
        /// </summary>
        /// <param name="cacheWhereClause">Optional where clause for caching</param>
        public static List<ProvidedMeal> SelectAll(String cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            String sql = "SELECT " + ProvidedMealMap.SelectProperties + " FROM " + DBManager.IQC + ProvidedMealMap.TableName + DBManager.IQC;

            // Unlike the other filtered methods, this text is not passed through
            // PrepareWhereClause. It is appended verbatim after one space, so it must be complete
            // SQL that can follow the table name.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Each DbMapParameter becomes a provider parameter with its name, type and value,
                // adjusted by PrepareParameter before it is added.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mPar in dbParams)
                    {
                        var dbPar = command.CreateParameter();
                        dbPar.ParameterName = mPar.Name;
                        dbPar.DbType = mPar.ParamType;
                        dbPar.Value = mPar.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbPar);
                        command.Parameters.Add(dbPar);
                    }
                }

                command.CommandText = sql;

                List<ProvidedMeal> retList = new List<ProvidedMeal>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // An empty result leaves the list empty, so callers always get a list and
                    // never null.
                    while (dbReader.HasRows && dbReader.Read())
                        retList.Add(ProvidedMealMap.MapFromReader(dbReader));
                } // using dbReader

                return retList;
            }
        }

        /// <summary>
        /// Selects all filtered items.
        /// </summary>
        /// <param name="sqlWhere">"WHERE portion of sql clause combined with logical operators."</param>
        /// <param name="dbParams">Database parameters.</param>
        public static List<ProvidedMeal> SelectAllWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            // Delegates with limit and offset both 0. The sliced method hands these values
            // unchanged to AddOffsetLimitClauses.
            return ProvidedMealMap.SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Selects all filtered items with pagin.
        /// </summary>
        /// <param name="sqlWhere">"WHERE portion of sql clause combined with logical operators."</param>
        /// <param name="dbParams">Database parameters.</param> 
        /// <param name="limit">Optional limited row in the result.</param>
        /// <param name="offset">Optional offset of rows.</param> 
        public static List<ProvidedMeal> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's text is normalised by PrepareWhereClause before it is appended, after
            // one space, to the quoted table name.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + ProvidedMealMap.SelectProperties + " FROM " + DBManager.IQC + ProvidedMealMap.TableName + DBManager.IQC + " " + sqlWhere;
            // Paging is applied to the whole statement, after the WHERE text, so it limits the
            // filtered rows.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                #region add data base parameters
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mPar in dbParams)
                    {
                        var dbPar = command.CreateParameter();
                        dbPar.ParameterName = mPar.Name;
                        dbPar.DbType = mPar.ParamType;
                        dbPar.Value = mPar.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbPar);
                        command.Parameters.Add(dbPar);
                    }
                }
                #endregion

                List<ProvidedMeal> retList = new List<ProvidedMeal>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        retList.Add(ProvidedMealMap.MapFromReader(dbReader));
                } // using dbReader
                return retList;
            }
        }

        /// <summary>
        /// Selects all filtered items with a complete SQL.
        /// </summary>
        /// <param name="sql"> The SQL with an optional WHERE clause with logical operators</param>
        /// <param name="dbParams">Database parameters.</param>        
        public static List<ProvidedMeal> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return ProvidedMealMap.SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Selects all filtered items with pagin with a complete SQL.
        /// </summary>
        /// <param name="sql"> The SQL with an optional WHERE clause with logical operators</param>
        /// <param name="dbParams">Database parameters.</param> 
        /// <param name="limit">Optional limited row in the result.</param>
        /// <param name="offset">Optional offset of rows.</param>
        public static List<ProvidedMeal> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {            
            // The caller supplies the whole statement, and none of the stored fragments are used.
            // MapFromReader still reads columns 0 to 5 by position, so the custom SELECT must
            // return the same columns in the same order.
            string newSql = sql;
            // PrepareWhereClause is given the entire statement here, not only a WHERE fragment.
            newSql = DBManager.dbHelper.PrepareWhereClause(newSql);
            newSql = DBManager.dbHelper.AddOffsetLimitClauses(newSql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = newSql;
                #region add data base parameters
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mPar in dbParams)
                    {
                        var dbPar = command.CreateParameter();
                        dbPar.ParameterName = mPar.Name;
                        dbPar.DbType = mPar.ParamType;
                        dbPar.Value = mPar.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbPar);
                        command.Parameters.Add(dbPar);
                    }
                }
                #endregion

                List<ProvidedMeal> retList = new List<ProvidedMeal>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        retList.Add(ProvidedMealMap.MapFromReader(dbReader));
                } // using dbReader
                return retList;
            }
        }

        /// <summary>
        /// Selects the first found item that matches the sql WHERE clause
        /// </summary>
        /// <param name="sqlWhere">"WHERE portion of sql clause combined with logical operators."</param>
        /// <param name="dbParams">Database parameters.</param> 
        public static ProvidedMeal SelectOneWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests at most one row from offset 0. No ORDER BY is added here, so the sqlWhere
            // text decides which row comes first.
            List<ProvidedMeal> retList = ProvidedMealMap.SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            // An empty result list is turned into null.
            if (retList != null && retList.Count > 0)
            {
                return retList[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Returns number of items that matches sql statement cluase.
        /// </summary>
        /// <param name="sqlWhere">"WHERE portion of sql clause combined with logical operators."</param>
        /// <param name="dbParams">Database parameters.</param> 
        /// <returns></returns>
        public static int Count(String sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // Uses the same WHERE preparation as SlicedSelectAllWhere, so the same filter and
            // parameters give a count that matches that method's unpaged result.
            String sql = "SELECT count(*) FROM " + DBManager.IQC + ProvidedMealMap.TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                #region add data base parameters
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mPar in dbParams)
                    {
                        var dbPar = command.CreateParameter();
                        dbPar.ParameterName = mPar.Name;
                        dbPar.DbType = mPar.ParamType;
                        dbPar.Value = mPar.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbPar);
                        command.Parameters.Add(dbPar);
                    }
                }
                #endregion

                // ExecuteScalar's result type for count(*) depends on the provider, so
                // Convert.ToInt32 is used. It throws OverflowException if the count exceeds
                // int.MaxValue.
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Delete one object item.
        /// </summary>
        /// <param name="objProvidedMeal">Object item</param>
        public static int Delete(ProvidedMeal objProvidedMeal)
        {
            // Only the object's Id is used to find the row; its other properties are ignored.
            String sql = "DELETE FROM " + DBManager.IQC + ProvidedMealMap.TableName + DBManager.IQC + ProvidedMealMap.PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // set id PrimaryKey parameter
                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objProvidedMeal.Id;
                command.Parameters.Add(param);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Delete all filtered items
        /// </summary>
        /// <param name="sqlWhere">"WHERE portion of sql clause combined with logical operators."</param>
        /// <param name="dbParams">Database parameters.</param> 
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // The WHERE text is prepared the same way as in Count, so both methods match the same
            // rows for a given filter and parameters.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            String sql = "DELETE FROM " + DBManager.IQC + ProvidedMealMap.TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                #region add data base parameters
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mPar in dbParams)
                    {
                        var dbPar = command.CreateParameter();
                        dbPar.ParameterName = mPar.Name;
                        dbPar.DbType = mPar.ParamType;
                        dbPar.Value = mPar.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbPar);
                        command.Parameters.Add(dbPar);
                    }
                }
                #endregion

                // Returns the number of rows removed.
                return Convert.ToInt32(command.ExecuteNonQuery());
            }
        }
        #endregion
        #region Copy Data

        /// <summary>
        /// Prepares the object by reading one row from the db reader.
        /// </summary>
        /// <param name="dbReader">Database reader</param>
        /// <returns></returns>
        public static ProvidedMeal MapFromReader(DbDataReader dbReader)
        {
            // Columns are read by index. A NULL column leaves that property at whatever value a
            // new ProvidedMeal holds.
            ProvidedMeal objProvidedMeal = new ProvidedMeal();

            if (!dbReader.IsDBNull(0))
                objProvidedMeal.Id = dbReader.GetInt32(0);


            if (!dbReader.IsDBNull(1))
                objProvidedMeal.TravelOrderId = dbReader.GetInt32(1);


            // GetDateTime requires the provider to return this column as a date-time value. Any
            // other type makes the read throw.
            if (!dbReader.IsDBNull(2))
                objProvidedMeal.Date = dbReader.GetDateTime(2);


            // Reading the raw value and converting it accepts both a native boolean and a numeric
            // flag. For example, 1 gives true and 0 gives false.
            if (!dbReader.IsDBNull(3))
                objProvidedMeal.Breakfast = Convert.ToBoolean(dbReader.GetValue(3));


            if (!dbReader.IsDBNull(4))
                objProvidedMeal.Lunch = Convert.ToBoolean(dbReader.GetValue(4));


            if (!dbReader.IsDBNull(5))
                objProvidedMeal.Dinner = Convert.ToBoolean(dbReader.GetValue(5));


            return objProvidedMeal;
        }

        /// <summary>
        /// Adds parameters for update and insert statements.
        /// </summary>
        /// <param name="command">Database command</param>
        /// <param name="objProvidedMeal">Business object</param>
        public static void AddParameters(FentevoCommand command, ProvidedMeal objProvidedMeal)
        {
            // The names p1_TravelOrderId to p5_Dinner must match the placeholders used in
            // InsertProperties and UpdateProperties. Id is never bound here.
            DbParameter param = command.CreateParameter();
            param.ParameterName = "p1_TravelOrderId";
            param.DbType = DbType.Int32;

            // ADO.NET needs DBNull.Value, not null, to send SQL NULL, so a missing TravelOrderId
            // is translated here.
            if (objProvidedMeal.TravelOrderId != null)
                param.Value = objProvidedMeal.TravelOrderId;
            else
                param.Value = DBNull.Value;

            // PrepareParameter takes the parameter by ref, so the object added next is whatever
            // the helper leaves in the variable.
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            DbParameter param2 = command.CreateParameter();
            param2.ParameterName = "p2_Date";
            // The date and boolean DbTypes come from DBManager, so they follow the configured
            // provider rather than being fixed here. Unlike TravelOrderId, these four values are
            // assigned directly with no null translation.
            param2.DbType = DBManager.DbDateType;            
            param2.Value = objProvidedMeal.Date;

            DBManager.dbHelper.PrepareParameter(ref param2);
            command.Parameters.Add(param2);

            DbParameter param3 = command.CreateParameter();
            param3.ParameterName = "p3_Breakfast";
            param3.DbType = DBManager.DbBoolType;            
            param3.Value = objProvidedMeal.Breakfast;

            DBManager.dbHelper.PrepareParameter(ref param3);
            command.Parameters.Add(param3);

            DbParameter param4 = command.CreateParameter();
            param4.ParameterName = "p4_Lunch";
            param4.DbType = DBManager.DbBoolType;            
            param4.Value = objProvidedMeal.Lunch;

            DBManager.dbHelper.PrepareParameter(ref param4);
            command.Parameters.Add(param4);

            DbParameter param5 = command.CreateParameter();
            param5.ParameterName = "p5_Dinner";
            param5.DbType = DBManager.DbBoolType;            
            param5.Value = objProvidedMeal.Dinner;

            DBManager.dbHelper.PrepareParameter(ref param5);
            command.Parameters.Add(param5);
        }
        #endregion
        #endregion
    }
}
#pragma warning restore IDE0130
