/*
 * Maps PlaceCounter objects to and from one database table through hand-built SQL strings and
 * ADO.NET parameters. The SQL fragments live in static fields that SetSQLs fills, and every other
 * method reads them, so SetSQLs has to run first and any later call to it changes the statements
 * for all callers. Each query method builds its text, opens a command from DBManager.dbHelper,
 * binds parameters, and runs it. Read paths turn each row into an object through MapFromReader,
 * and write paths bind values through AddParameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
    public class PlaceCounterMap
    {
        /// <summary>
        /// Comma-separated column list used after SELECT; MapFromReader reads by position, so it
        /// must name Id, Deleted, PlaceId, CounterId, Operation and CounterConditionFormula in that
        /// order.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Everything that follows the quoted table name in an INSERT; Insert adds no space or
        /// keyword of its own, so this must carry the column list and VALUES part, using the p1_ to
        /// p5_ names from AddParameters.
        /// </summary>
        protected  static string InsertProperties = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended directly to UPDATE, SELECT and DELETE statements; those methods bind the key
        /// only under the name par_Id, so this clause has to refer to that name.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;
        /// <summary>
        /// Overwrites all five shared fragments at once. Until it runs they are empty, and Select
        /// would produce "SELECT  FROM " followed by two IQC quotes with nothing between them.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            PlaceCounterMap.InsertProperties = insert;
            PlaceCounterMap.SelectProperties = select;
            PlaceCounterMap.UpdateProperties = update;
            PlaceCounterMap.PrimaryKeyWhereClause = primaryKeyWhereClause;
            PlaceCounterMap.TableName = tableName;
        }
        /// <summary>
        /// Prefixes every column with the alias by replacing each ", " separator. With
        /// SelectProperties "Id, Deleted" and alias "pc" it returns "pc.Id, pc.Deleted". A list
        /// joined by a bare "," would get only its first column prefixed, and an empty list gives
        /// just "pc.".
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string properties = "" + alias + ".";
            properties += PlaceCounterMap.SelectProperties.Replace(", ", ", " + alias + ".");
            return properties;
        }
        /// <summary>
        /// Stores the value returned by ExecuteInsert as the object's Id, so the caller's instance
        /// carries the new key afterwards as well as getting it back.
        /// </summary>
        public static int Insert(PlaceCounter objPlaceCounter)
        {
            string sql = "INSERT INTO " + DBManager.IQC + PlaceCounterMap.TableName + DBManager.IQC +
                      PlaceCounterMap.InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                PlaceCounterMap.AddParameters(command, objPlaceCounter);
                objPlaceCounter.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(PlaceCounter));
            }
            return objPlaceCounter.Id;
        }
        /// <summary>
        /// Returns the affected row count from ExecuteNonQuery, so 0 means no row matched the
        /// object's Id.
        /// </summary>
        public static int Update(PlaceCounter objPlaceCounter)
        {
            string sql = "UPDATE " + DBManager.IQC + PlaceCounterMap.TableName + DBManager.IQC + " SET " +
                      PlaceCounterMap.UpdateProperties + PlaceCounterMap.PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // The key is bound as par_Id for PrimaryKeyWhereClause, and AddParameters then
                // adds the values for UpdateProperties.
                DbParameter dbParameter = command.CreateParameter();
                dbParameter.DbType = DbType.Int32;
                dbParameter.ParameterName = "par_Id";
                dbParameter.Value = objPlaceCounter.Id;
                command.Parameters.Add(dbParameter);
                PlaceCounterMap.AddParameters(command, objPlaceCounter);
                return command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Returns null when no row matches; otherwise returns the single mapped row.
        /// </summary>
        public static PlaceCounter Select(int id)
        {
            string sql = "SELECT " + PlaceCounterMap.SelectProperties + " FROM " + DBManager.IQC + PlaceCounterMap.TableName + DBManager.IQC +
                      PlaceCounterMap.PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter dbParameter = command.CreateParameter();
                dbParameter.DbType = DbType.Int32;
                dbParameter.ParameterName = "par_Id";
                dbParameter.Value = id;
                command.Parameters.Add(dbParameter);
                PlaceCounter objPlaceCounter = new PlaceCounter();
                // SingleRow tells the provider only one row is wanted, which fits a lookup on the
                // key.
                using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (reader.HasRows && reader.Read())
                    {
                        objPlaceCounter = PlaceCounterMap.MapFromReader(reader);
                    }
                    else
                        return null;
                }
                return objPlaceCounter;
            }
        }
        /// <summary>
        /// Calls the three-argument overload with no extra clause and no parameters.
        /// </summary>
        public static List<PlaceCounter> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }
        /// <summary>
        /// cacheWhereClause is inserted verbatim, and dbParams are bound as given for any
        /// placeholders it holds. When includeDeleted is false, only rows whose Deleted column is
        /// false come back.
        /// </summary>
        public static List<PlaceCounter> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
        {
            string sql = "SELECT " + PlaceCounterMap.SelectProperties + " FROM " + DBManager.IQC + PlaceCounterMap.TableName + DBManager.IQC;
            // The caller's clause has to come before the Deleted filter, because the filter is
            // joined to it with AND.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // A non-blank cacheWhereClause is expected to contain WHERE already, so the
                    // flag filter is joined to it with AND; otherwise it starts its own WHERE.
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter dbParameter = command.CreateParameter();
                    // The name carries no DbParamChar, while the SQL text above places DbParamChar
                    // in front of "deleted".
                    dbParameter.ParameterName = "deleted";
                    dbParameter.DbType = DbType.Boolean;
                    dbParameter.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref dbParameter);
                    command.Parameters.Add(dbParameter);
                }
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter dbParameter = command.CreateParameter();
                        dbParameter.ParameterName = dbMapParameter.Name;
                        dbParameter.DbType = dbMapParameter.ParamType;
                        dbParameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        command.Parameters.Add(dbParameter);
                    }
                }
                // CommandText is set only after every piece of SQL has been appended, including
                // the optional Deleted filter.
                command.CommandText = sql;
                List<PlaceCounter> objPlaceCounterList = new List<PlaceCounter>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    // An empty result leaves the loop at once, so the caller gets an empty list
                    // rather than null.
                    while (reader.HasRows && reader.Read())
                        objPlaceCounterList.Add(PlaceCounterMap.MapFromReader(reader));
                }
                return objPlaceCounterList;
            }
        }
        /// <summary>
        /// Calls the sliced version with limit 0 and offset 0.
        /// </summary>
        public static List<PlaceCounter> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }
        /// <summary>
        /// The where text passes through PrepareWhereClause and is then appended after the table
        /// name with one space. AddOffsetLimitClauses gets the whole statement, so the slicing
        /// comes after the condition.
        /// </summary>
        public static List<PlaceCounter> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + PlaceCounterMap.SelectProperties + " FROM " + DBManager.IQC + PlaceCounterMap.TableName + DBManager.IQC +
                      " " + sqlWhere;
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter dbParameter = command.CreateParameter();
                        dbParameter.ParameterName = dbMapParameter.Name;
                        dbParameter.DbType = dbMapParameter.ParamType;
                        dbParameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        command.Parameters.Add(dbParameter);
                    }
                }
                List<PlaceCounter> objPlaceCounterList = new List<PlaceCounter>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        objPlaceCounterList.Add(PlaceCounterMap.MapFromReader(reader));
                }
                return objPlaceCounterList;
            }
        }
        /// <summary>
        /// Calls the sliced version with limit 0 and offset 0.
        /// </summary>
        public static List<PlaceCounter> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }
        /// <summary>
        /// The caller writes the whole statement, and it goes through PrepareWhereClause and
        /// AddOffsetLimitClauses unchanged otherwise. Its columns must come in MapFromReader's
        /// order, because rows are mapped by position.
        /// </summary>
        public static List<PlaceCounter> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string sql2 = sql;
            sql2 = DBManager.dbHelper.PrepareWhereClause(sql2);
            sql2 = DBManager.dbHelper.AddOffsetLimitClauses(sql2, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql2;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter dbParameter = command.CreateParameter();
                        dbParameter.ParameterName = dbMapParameter.Name;
                        dbParameter.DbType = dbMapParameter.ParamType;
                        dbParameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        command.Parameters.Add(dbParameter);
                    }
                }
                List<PlaceCounter> objPlaceCounterList = new List<PlaceCounter>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        objPlaceCounterList.Add(PlaceCounterMap.MapFromReader(reader));
                }
                return objPlaceCounterList;
            }
        }
        /// <summary>
        /// Asks SlicedSelectAllWhere for limit 1 at offset 0 and returns that first row, or null
        /// when nothing matches.
        /// </summary>
        public static PlaceCounter SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<PlaceCounter> objPlaceCounterList = PlaceCounterMap.SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (objPlaceCounterList != null && objPlaceCounterList.Count > 0)
            {
                PlaceCounter element = objPlaceCounterList[0];
                return element;
            }
            else
                return null;
        }
        /// <summary>
        /// Runs count(*) with the same prepared where clause and parameter binding as
        /// SlicedSelectAllWhere, so a count and a later select with the same arguments describe the
        /// same rows.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT count(*) FROM " + DBManager.IQC + PlaceCounterMap.TableName + DBManager.IQC +
                      " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter dbParameter = command.CreateParameter();
                        dbParameter.ParameterName = dbMapParameter.Name;
                        dbParameter.DbType = dbMapParameter.ParamType;
                        dbParameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        command.Parameters.Add(dbParameter);
                    }
                }
                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // including a 64-bit value. It throws OverflowException above Int32.MaxValue.
                int count = Convert.ToInt32(command.ExecuteScalar());
                return count;
            }
        }
        /// <summary>
        /// Removes the row with the object's Id instead of setting its Deleted flag, and returns
        /// how many rows were affected.
        /// </summary>
        public static int Delete(PlaceCounter objPlaceCounter)
        {
            string sql = "DELETE FROM " + DBManager.IQC + PlaceCounterMap.TableName + DBManager.IQC +
                       PlaceCounterMap.PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter dbParameter = command.CreateParameter();
                dbParameter.DbType = DbType.Int32;
                dbParameter.ParameterName = "par_Id";
                dbParameter.Value = objPlaceCounter.Id;
                command.Parameters.Add(dbParameter);
                int retVal = command.ExecuteNonQuery();
                return retVal;
            }
        }
        /// <summary>
        /// The prepared clause is the only condition on the DELETE. If it comes back empty, the
        /// statement has no WHERE and applies to every row in the table. Returns the affected row
        /// count.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "DELETE FROM " + DBManager.IQC + PlaceCounterMap.TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter dbParameter = command.CreateParameter();
                        dbParameter.ParameterName = dbMapParameter.Name;
                        dbParameter.DbType = dbMapParameter.ParamType;
                        dbParameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        command.Parameters.Add(dbParameter);
                    }
                }
                int retVal = Convert.ToInt32(command.ExecuteNonQuery());
                return retVal;
            }
        }
        /// <summary>
        /// Reads columns by ordinal 0 to 5 and skips any that are DBNull, so those properties keep
        /// whatever a new PlaceCounter starts with.
        /// </summary>
        public static PlaceCounter MapFromReader(DbDataReader dbReader)
        {
            PlaceCounter objPlaceCounter = new PlaceCounter();
            if (dbReader.IsDBNull(0) == false)
                objPlaceCounter.Id = dbReader.GetInt32(0);
            // Deleted goes through GetValue and Convert.ToBoolean, so a column stored as a true
            // boolean or as a number both work; for example, 0 maps to false and 1 to true.
            if (dbReader.IsDBNull(1) == false)
                objPlaceCounter.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (dbReader.IsDBNull(2) == false)
                objPlaceCounter.PlaceId = dbReader.GetInt32(2);
            if (dbReader.IsDBNull(3) == false)
                objPlaceCounter.CounterId = dbReader.GetInt32(3);
            // The int is cast straight to PlaceCounterAction. A C# enum cast does not check the
            // value, so a number with no named member is kept as it is.
            if (dbReader.IsDBNull(4) == false)
                objPlaceCounter.Operation = (PlaceCounterAction)dbReader.GetInt32(4);
            if (dbReader.IsDBNull(5) == false)
                objPlaceCounter.CounterConditionFormula = dbReader.GetString(5);
            return objPlaceCounter;
        }
        /// <summary>
        /// Binds the five non-key columns under the names p1_Deleted to p5_CounterConditionFormula,
        /// which InsertProperties and UpdateProperties must use. Insert and Update both depend on
        /// this, and Id is never bound here.
        /// </summary>
        public static void AddParameters(FentevoCommand command, PlaceCounter objPlaceCounter)
        {
            DbParameter dbParameter1 = command.CreateParameter();
            dbParameter1.ParameterName = "p1_Deleted";
            // Deleted uses the configured DBManager.DbBoolType here, while SelectAll binds its
            // Deleted filter as DbType.Boolean.
            dbParameter1.DbType = DBManager.DbBoolType;
            dbParameter1.Value = objPlaceCounter.Deleted;
            DBManager.dbHelper.PrepareParameter(ref dbParameter1);
            command.Parameters.Add(dbParameter1);
            DbParameter dbParameter2 = command.CreateParameter();
            dbParameter2.ParameterName = "p2_PlaceId";
            dbParameter2.DbType = DbType.Int32;
            dbParameter2.Value = objPlaceCounter.PlaceId;
            DBManager.dbHelper.PrepareParameter(ref dbParameter2);
            command.Parameters.Add(dbParameter2);
            DbParameter dbParameter3 = command.CreateParameter();
            dbParameter3.ParameterName = "p3_CounterId";
            dbParameter3.DbType = DbType.Int32;
            dbParameter3.Value = objPlaceCounter.CounterId;
            DBManager.dbHelper.PrepareParameter(ref dbParameter3);
            command.Parameters.Add(dbParameter3);
            DbParameter dbParameter4 = command.CreateParameter();
            dbParameter4.ParameterName = "p4_Operation";
            // The enum object itself is stored as the value, and DbType.Int32 tells the provider
            // to send it as an integer.
            dbParameter4.DbType = DbType.Int32;
            dbParameter4.Value = objPlaceCounter.Operation;
            DBManager.dbHelper.PrepareParameter(ref dbParameter4);
            command.Parameters.Add(dbParameter4);
            DbParameter dbParameter5 = command.CreateParameter();
            dbParameter5.ParameterName = "p5_CounterConditionFormula";
            dbParameter5.DbType = DbType.String;
            // A null formula is sent as DBNull.Value, which is how ADO.NET passes SQL NULL; a
            // plain null Value is not treated the same way by providers.
            if (objPlaceCounter.CounterConditionFormula != null)
                dbParameter5.Value = objPlaceCounter.CounterConditionFormula;
            else
                dbParameter5.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref dbParameter5);
            command.Parameters.Add(dbParameter5);
        }
    }
}
