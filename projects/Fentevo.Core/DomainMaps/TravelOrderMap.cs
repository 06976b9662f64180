/*
 * Maps TravelOrder objects to and from one database table through static methods. Each method
 * builds SQL text by concatenation and runs it on a command from DAL.DBManager.dbHelper. SetSQLs
 * stores the insert, select, update, key-filter and table-name fragments in static fields that
 * every call shares, so it must run before any other method; otherwise the statements are
 * assembled from empty strings. Reads end in MapFromReader, which reads columns by position.
 * Writes go through AddParameters, which binds twelve p-prefixed values, while the key-based
 * methods add a separate par_Id parameter. The shorter select overloads delegate to the Sliced
 * variants with zero limit and offset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Fentevo.Domain;
using DAL = Fentevo.DAL;

namespace Fentevo.DomainMaps
    {
    /// <summary>
    /// Has no instance state: every member is static, so all callers in the process share the same
    /// SQL fragments and go through the same dbHelper.
    /// </summary>
    public class TravelOrderMap
        {

        #region Constructs Querry
        // zmienne obsługujące budowanie zapytań
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// Column list used by every SELECT here. Its order must match the ordinals 0 to 12 that
        /// MapFromReader reads, or values land in the wrong properties or fail their typed Get
        /// calls.
        /// </summary>
        public static string SelectProperties { get; private set;} = String.Empty;
        /// <summary>
        /// Appended after " SET " by Update. It is expected to assign columns from the p1 to p12
        /// parameters that AddParameters creates.
        /// </summary>
        protected static string UpdateProperties = String.Empty;
        /// <summary>
        /// Appended straight after the closing IQC of the table name with no separator, so it must
        /// carry its own leading space. Update, Select and Delete all expect it to refer to the
        /// parameter named par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = String.Empty;
        /// <summary>
        /// Wrapped in DBManager.IQC on both sides each time it is used; the stored value itself
        /// carries no such quoting.
        /// </summary>
        protected static string TableName = String.Empty;

        /// <summary>
        /// Overwrites all five shared fragments at once. A later call replaces them for every
        /// subsequent query, and nothing here checks that the values are non-empty or consistent
        /// with each other.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
            {
            // Used right after the quoted table name in Insert, so it must supply its own leading
            // space, column list and values part.
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
            }

        /// <summary>
        /// Funkcja służąca zmianie selecta w szybki sposób
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
            {
            // Puts the alias before the first column, then after every ", " separator. For
            // example, with SelectProperties "Id, UserId, Cost" and alias "t", the result is
            // "t.Id, t.UserId, t.Cost". Commas without a following space are not matched, so later
            // columns would keep no alias.
            string prop = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return prop;
            }
            #endregion

        #region Operations on database
        #region Insert
        /// <summary>
        /// Method inserts object to database
        /// </summary>
        /// <param name="objTravelOrder">source object for insert</param> 
        public static Int32 Insert(TravelOrder objTravelOrder)
            {
            // InsertProperties is appended directly, with no space or keyword added here.
            string sql = "INSERT INTO " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + InsertProperties;
            using (DAL.FentevoCommand command = DAL.DBManager.dbHelper.CreateCommand())
                {
                command.CommandText = sql;
                // Binds only p1 to p12; Id is not sent, so the key value comes from the database
                // through ExecuteInsert.
                AddParameters(command, objTravelOrder);
                // The object passed in is changed in place: its Id becomes whatever ExecuteInsert
                // returns for the TravelOrder type, and that same value is returned.
                objTravelOrder.Id = DAL.DBManager.dbHelper.ExecuteInsert(command, typeof(TravelOrder));
                }
            return objTravelOrder.Id;
            }
        #endregion

        #region Update
        /// <summary>
        /// Method updates object in database
        /// </summary>
        /// <param name="objTravelOrder">object for update</param>    
        public static Int32 Update(TravelOrder objTravelOrder)
            {
            // Resulting shape: UPDATE, quoted table, SET, UpdateProperties, then
            // PrimaryKeyWhereClause. The row is chosen only by the par_Id value bound below.
            string sql = "UPDATE " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (DAL.FentevoCommand command = DAL.DBManager.dbHelper.CreateCommand())
                {
                command.CommandText = sql;
                // par_Id is added before the twelve field parameters, so the command's parameter
                // collection holds par_Id first, then p1 to p12.
                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objTravelOrder.Id;
                command.Parameters.Add(par_Id);
                AddParameters(command, objTravelOrder);
                // Returns the affected row count from ExecuteNonQuery, so 0 means no row had the
                // given Id.
                return command.ExecuteNonQuery();
                }
            }
        #endregion

        #region Select
        /// <summary>
        /// Method selects TravelOrder class by ID
        /// </summary>    
        #pragma warning disable CS8603 // Possible null reference return.
        public static TravelOrder Select(Int32 id)
            {
            // Same key filter as Update and Delete, with par_Id bound to the id argument.
            string sql = "SELECT " + SelectProperties + " FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + PrimaryKeyWhereClause;
            using (DAL.FentevoCommand command = DAL.DBManager.dbHelper.CreateCommand())
                {
                command.CommandText = sql;
                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = id;
                command.Parameters.Add(par_Id);
                // This instance is either replaced by the mapped row or discarded when null is
                // returned.
                TravelOrder objTravelOrder = new TravelOrder();
                // SingleRow asks the provider for at most one row, since the key filter should
                // match one record.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                    {
                    // With no rows the method returns null instead of an empty TravelOrder, so
                    // callers must check for null.
                    if (dbReader.HasRows == true && dbReader.Read() == true)
                        objTravelOrder = MapFromReader(dbReader);
                    else
                        return null;
                    }
                return objTravelOrder;
                }
            }
        #endregion

        #region SelectAll            
        //Method prepares all available TravelOrders from table
        public static List<TravelOrder> SelectAll()
            {
            // The single null argument resolves to the two-parameter overload, giving a SELECT
            // with no filter and no parameters.
            return SelectAll(null);
            }

        #pragma warning disable CS8625 // Cannot convert null literal to non-nullable reference type.
        /// <summary>
        /// Unlike SlicedSelectAllWhere, cacheWhereClause is appended verbatim after one space and
        /// does not go through PrepareWhereClause, so it must already be complete SQL text,
        /// including any WHERE keyword.
        /// </summary>
        public static List<TravelOrder> SelectAll(string? cacheWhereClause = null, List<DAL.DbMapParameter>? dbParams = null)
            {
            string sql = "SELECT " + SelectProperties + " FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC;
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;
            using (DAL.FentevoCommand command = DAL.DBManager.dbHelper.CreateCommand())
                {
                // Parameters are attached before CommandText is set; they are matched by name, so
                // the order of these two steps does not matter here.
                if (dbParams != null && dbParams.Count > 0)
                    {
                    foreach (DAL.DbMapParameter item in dbParams)
                        {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = item.Name;
                        param.DbType = item.ParamType;
                        param.Value = item.Value;
                        // Each parameter goes through PrepareParameter by reference before it is
                        // added, so the helper may adjust or replace it.
                        DAL.DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                        }
                    }
                command.CommandText = sql;
                List<TravelOrder> listOfAllTravelOrders = new List<TravelOrder>();
                using (DbDataReader dbReader = command.ExecuteReader())
                    {
                    // HasRows is tested on every pass. An empty result leaves the loop at once and
                    // returns an empty list, never null.
                    while (dbReader.HasRows == true && dbReader.Read() == true)
                        listOfAllTravelOrders.Add(MapFromReader(dbReader));
                    }
                return listOfAllTravelOrders;
                }
            }
        #endregion

        #region SelectAllWhere
        /// <summary>
        /// Selects objects from database that matched the condition sqlWhere
        /// Parameters should be named {1..n}_{basetypename_whichever_you_want}
        /// </summary>
        /// <param name="sqlWhere">The sql where clause</param>
        /// <param name="dbParams">The database parameters.</param>
        public static List<TravelOrder> SelectAllWhere(string sqlWhere, List<DAL.DbMapParameter> dbParams = null)
            {
            // Zero limit and zero offset are passed on; how AddOffsetLimitClauses treats zero
            // decides whether any paging text is added.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
            }

        /// <summary>
        /// Selects objects from database that matched the condition sqlWhere
        /// Parameters should be named {1..n}_{basetypename_whichever_you_want}
        /// </summary>
        /// <param name="sqlWhere">The sql where clause</param>
        /// <param name="limit">Allows to limit how many records will be returned</param>
        /// <param name="offset">What record offset is to be applied</param>
        /// <param name="dbParams">The database parameters.</param>
        public static List<TravelOrder> SlicedSelectAllWhere(string sqlWhere, List<DAL.DbMapParameter> dbParams, int limit, int offset)
            {
            // The caller's clause is normalised by the helper first; its output is joined to the
            // table name with one space.
            sqlWhere = DAL.DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " " + sqlWhere;
            // Limit and offset are applied to the full statement text, after the filter.
            sql = DAL.DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (DAL.FentevoCommand command = DAL.DBManager.dbHelper.CreateCommand())
                {
                // Unlike SelectAll, this method sets CommandText before binding parameters; either
                // order works because the bound names must match the names used in sqlWhere.
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                    {
                    foreach (DAL.DbMapParameter item in dbParams)
                        {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = item.Name;
                        param.DbType = item.ParamType;
                        param.Value = item.Value;
                        DAL.DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                        }
                    }
                // Rows are mapped in reader order; the code adds no ORDER BY, so any ordering must
                // be supplied inside sqlWhere.
                List<TravelOrder> listOfTravelOrders = new List<TravelOrder>();
                using (DbDataReader dbReader = command.ExecuteReader())
                    {
                    while (dbReader.HasRows == true && dbReader.Read() == true)
                        listOfTravelOrders.Add(MapFromReader(dbReader));
                    }
                return listOfTravelOrders;
                }
            }
        #endregion

        #region SelectAllCustom
        /// <summary>
        /// Selects objects from database with custom sql and parameters.
        /// </summary>
        public static List<TravelOrder> SelectAllCustom(string sql, List<DAL.DbMapParameter> dbParams)
            {
            // Wraps the sliced version with zero limit and offset, as SelectAllWhere does.
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
            }

        /// <summary>
        /// Selects objects from database with custom sql and parameters.
        /// </summary>
        /// <param name="limit">Max number of records to be returned.</param>
        /// <param name="offset">Record offset to be applied.</param>
        public static List<TravelOrder> SlicedSelectAllCustom(string sql, List<DAL.DbMapParameter> dbParams, int limit, int offset)
            {
            // The whole statement, not just a filter, goes through PrepareWhereClause and then
            // AddOffsetLimitClauses.
            string prepSql = sql;
            prepSql = DAL.DBManager.dbHelper.PrepareWhereClause(prepSql);
            prepSql = DAL.DBManager.dbHelper.AddOffsetLimitClauses(prepSql, limit, offset);
            using (DAL.FentevoCommand command = DAL.DBManager.dbHelper.CreateCommand())
                {
                // Because rows are read through MapFromReader, the custom SQL must return the same
                // thirteen columns in the same order as SelectProperties.
                command.CommandText = prepSql;
                if (dbParams != null && dbParams.Count > 0)
                    {
                    foreach (DAL.DbMapParameter item in dbParams)
                        {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = item.Name;
                        param.DbType = item.ParamType;
                        param.Value = item.Value;
                        DAL.DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                        }
                    }
                // Empty results give an empty list, as in the other list-returning selects.
                List<TravelOrder> listOfAllTravelOrders = new List<TravelOrder>();
                using (DbDataReader dbReader = command.ExecuteReader())
                    {
                    while (dbReader.HasRows == true && dbReader.Read() == true)
                        listOfAllTravelOrders.Add(MapFromReader(dbReader));
                    }
                return listOfAllTravelOrders;
                }
            }
        #endregion

        #region SelectOneWhere
        /// <summary>
        /// Selects the first record from database that matches conditions.
        /// </summary>
        /// <param name="sqlWhere">The sql where.</param>
        /// <param name="dbParams">The database parameters.</param>
        public static TravelOrder SelectOneWhere(string sqlWhere, List<DAL.DbMapParameter> dbParams)
            {
            // Asks for at most one row at offset 0, so which row counts as first depends on any
            // ordering in sqlWhere.
            List<TravelOrder> resultsList = SlicedSelectAllWhere(sqlWhere, dbParams, 1,0);
            // Returns null when nothing matches; otherwise the first and only element.
            if (resultsList != null && resultsList.Count > 0)
                return resultsList[0];
            else
                return null;
            }
        #endregion

        #region Count
        /// <summary>
        /// Performs count of records of this type in the table.
        /// or performs count on a selection defined by sqlWhere condition.
        /// Parameters should be named {1..n}_{basetypename_whichever_you_want}
        /// </summary>
        /// <param name="sqlWhere">Optionally provide sqlWhere condition for counting.</param>
        /// <param name="dbParams">Optionally any list of parameters that will be used in the where clause.</param>
        public static int Count(string sqlWhere, List<DAL.DbMapParameter> dbParams)
            {
            // The clause passes through the same helper as the select methods, so a filter that
            // works with SelectAllWhere gives a matching count here.
            sqlWhere = DAL.DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT count(*) FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " " + sqlWhere;
            using (DAL.FentevoCommand command = DAL.DBManager.dbHelper.CreateCommand())
                {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                    {
                    foreach (DAL.DbMapParameter item in dbParams)
                        {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = item.Name;
                        param.DbType = item.ParamType;
                        param.Value = item.Value;
                        DAL.DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                        }
                    }
                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // for example a 64-bit value, and throws only if the count exceeds Int32 range.
                int numOfRecords = Convert.ToInt32(command.ExecuteScalar());
                return numOfRecords;
                }
            }
        #endregion

        #region Delete
        /// <summary>
        /// Method deletes object from database
        /// </summary>
        /// <param name="objTravelOrder">object for delete</param>    
        public static int Delete(TravelOrder objTravelOrder)
            {
            // Only objTravelOrder.Id is read; all other fields of the object are ignored.
            string sql = "DELETE FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + PrimaryKeyWhereClause;
            using (DAL.FentevoCommand command = DAL.DBManager.dbHelper.CreateCommand())
                {
                command.CommandText = sql;
                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objTravelOrder.Id;
                command.Parameters.Add(par_Id);
                // Returns the affected row count, so 0 means no row had that Id.
                return command.ExecuteNonQuery();
                }
            }
        #endregion

        #region DeleteAllWhere
        /// <summary>
        /// Deletes objects from database that matched the condition sqlWhere
        /// Parameters should be named {1..n}_{basetypename_whichever_you_want}
        /// </summary>
        /// <param name="sqlWhere">The sql where clause</param>
        /// <param name="dbParams">The database parameters.</param>
        public static int DeleteAllWhere(string sqlWhere, List<DAL.DbMapParameter> dbParams = null)
            {
            // The prepared clause is joined with one space after the table name. An empty result
            // would leave no filter, and every row in the table would be deleted.
            sqlWhere = DAL.DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "DELETE FROM " + DAL.DBManager.IQC + TableName + DAL.DBManager.IQC + " " + sqlWhere;
            using (DAL.FentevoCommand command = DAL.DBManager.dbHelper.CreateCommand())
                {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                    {
                    foreach (DAL.DbMapParameter item in dbParams)
                        {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = item.Name;
                        param.DbType = item.ParamType;
                        param.Value = item.Value;
                        DAL.DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                        }
                    }
                // ExecuteNonQuery already returns an int, so this conversion leaves the count
                // unchanged.
                int numOfRecordsDeleted = Convert.ToInt32(command.ExecuteNonQuery());
                return numOfRecordsDeleted;
                }
            }
        #endregion

        #endregion

        #region Additional functions

        #region MapFromReader
        /// <summary>
        /// Reads by column ordinal, not by name, so it relies on the SELECT list order used by
        /// every read path. A NULL column leaves that property at the value a new TravelOrder
        /// starts with. The integer columns 2 and 6 are cast straight to their enum types, so a
        /// stored number that no enum member defines still becomes an enum value without error.
        /// </summary>
        public static TravelOrder MapFromReader(DbDataReader dbReader)
            {
            TravelOrder objTravelOrder = new TravelOrder();
            if (!dbReader.IsDBNull(0)) objTravelOrder.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objTravelOrder.TravelOrderNumber = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) objTravelOrder.TravelOrderState = (TravelOrderStates)dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objTravelOrder.UserId = dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) objTravelOrder.VehicleId = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) objTravelOrder.Vehicle = dbReader.GetString(5);
            if (!dbReader.IsDBNull(6)) objTravelOrder.TransportTypeId = (TransportTypesEnum)dbReader.GetInt32(6);
            if (!dbReader.IsDBNull(7)) objTravelOrder.DistanceTraveled = dbReader.GetInt32(7);
            if (!dbReader.IsDBNull(8)) objTravelOrder.InitialMileage = dbReader.GetInt32(8);
            if (!dbReader.IsDBNull(9)) objTravelOrder.FinalMileage = dbReader.GetInt32(9);
            // Columns 10 and 11 must hold values the provider can return as decimal.
            if (!dbReader.IsDBNull(10)) objTravelOrder.Cost = dbReader.GetDecimal(10);
            if (!dbReader.IsDBNull(11)) objTravelOrder.GrantedAdvance = dbReader.GetDecimal(11);
            if (!dbReader.IsDBNull(12)) objTravelOrder.GrantedAdvanceReceivedDate = dbReader.GetDateTime(12);
            return objTravelOrder;
            }
        #endregion

        #region AddParameters
        /// <summary>
        /// Adds p1 to p12 in a fixed order and leaves out Id: Insert gets the key back from
        /// ExecuteInsert, and Update binds it separately as par_Id. Every nullable field that is
        /// empty is sent as DBNull.Value.
        /// </summary>
        public static void AddParameters(DAL.FentevoCommand command, TravelOrder objTravelOrder)
            {
            DbParameter p1_TravelOrderNumber = command.CreateParameter();
            p1_TravelOrderNumber.ParameterName = "p1_TravelOrderNumber";
            p1_TravelOrderNumber.DbType = DbType.Int32;
            if (objTravelOrder.TravelOrderNumber.HasValue)
                p1_TravelOrderNumber.Value = objTravelOrder.TravelOrderNumber ?? (object)DBNull.Value;
            else
                p1_TravelOrderNumber.Value = DBNull.Value;
            // As in the select methods, every parameter passes through PrepareParameter by
            // reference before it joins the command.
            DAL.DBManager.dbHelper.PrepareParameter(ref p1_TravelOrderNumber);
            command.Parameters.Add(p1_TravelOrderNumber);

            DbParameter p2_TravelOrderState = command.CreateParameter();
            p2_TravelOrderState.ParameterName = "p2_TravelOrderState";
            p2_TravelOrderState.DbType = DbType.Int32;
            // The enum value is assigned as is while DbType is set to Int32.
            p2_TravelOrderState.Value = objTravelOrder.TravelOrderState;
            DAL.DBManager.dbHelper.PrepareParameter(ref p2_TravelOrderState);
            command.Parameters.Add(p2_TravelOrderState);

            DbParameter p3_UserId = command.CreateParameter();
            p3_UserId.ParameterName = "p3_UserId";
            p3_UserId.DbType = DbType.Int32;
            // UserId has no null check, so its value is assigned directly.
            p3_UserId.Value = objTravelOrder.UserId;
            DAL.DBManager.dbHelper.PrepareParameter(ref p3_UserId);
            command.Parameters.Add(p3_UserId);

            DbParameter p4_VehicleId = command.CreateParameter();
            p4_VehicleId.ParameterName = "p4_VehicleId";
            p4_VehicleId.DbType = DbType.Int32;
            if (objTravelOrder.VehicleId.HasValue)
                p4_VehicleId.Value = objTravelOrder.VehicleId ?? (object)DBNull.Value;
            else
                p4_VehicleId.Value = DBNull.Value;
            DAL.DBManager.dbHelper.PrepareParameter(ref p4_VehicleId);
            command.Parameters.Add(p4_VehicleId);

            DbParameter p5_Vehicle = command.CreateParameter();
            p5_Vehicle.ParameterName = "p5_Vehicle";
            p5_Vehicle.DbType = DbType.String;
            // A null string becomes DBNull.Value; an empty string is passed as it is.
            if (objTravelOrder.Vehicle != null)
                p5_Vehicle.Value = objTravelOrder.Vehicle ?? (object)DBNull.Value;
            else
                p5_Vehicle.Value = DBNull.Value;
            DAL.DBManager.dbHelper.PrepareParameter(ref p5_Vehicle);
            command.Parameters.Add(p5_Vehicle);

            DbParameter p6_TransportTypeId = command.CreateParameter();
            p6_TransportTypeId.ParameterName = "p6_TransportTypeId";
            p6_TransportTypeId.DbType = DbType.Int32;
            // The enum value is passed directly, like TravelOrderState, with DbType set to Int32.
            p6_TransportTypeId.Value = objTravelOrder.TransportTypeId;
            DAL.DBManager.dbHelper.PrepareParameter(ref p6_TransportTypeId);
            command.Parameters.Add(p6_TransportTypeId);

            DbParameter p7_DistanceTraveled = command.CreateParameter();
            p7_DistanceTraveled.ParameterName = "p7_DistanceTraveled";
            p7_DistanceTraveled.DbType = DbType.Int32;
            if (objTravelOrder.DistanceTraveled.HasValue)
                p7_DistanceTraveled.Value = objTravelOrder.DistanceTraveled ?? (object)DBNull.Value;
            else
                p7_DistanceTraveled.Value = DBNull.Value;
            DAL.DBManager.dbHelper.PrepareParameter(ref p7_DistanceTraveled);
            command.Parameters.Add(p7_DistanceTraveled);

            DbParameter p8_InitialMileage = command.CreateParameter();
            p8_InitialMileage.ParameterName = "p8_InitialMileage";
            p8_InitialMileage.DbType = DbType.Int32;
            if (objTravelOrder.InitialMileage.HasValue)
                p8_InitialMileage.Value = objTravelOrder.InitialMileage ?? (object)DBNull.Value;
            else
                p8_InitialMileage.Value = DBNull.Value;
            DAL.DBManager.dbHelper.PrepareParameter(ref p8_InitialMileage);
            command.Parameters.Add(p8_InitialMileage);

            DbParameter p9_FinalMileage = command.CreateParameter();
            p9_FinalMileage.ParameterName = "p9_FinalMileage";
            p9_FinalMileage.DbType = DbType.Int32;
            if (objTravelOrder.FinalMileage.HasValue)
                p9_FinalMileage.Value = objTravelOrder.FinalMileage ?? (object)DBNull.Value;
            else
                p9_FinalMileage.Value = DBNull.Value;
            DAL.DBManager.dbHelper.PrepareParameter(ref p9_FinalMileage);
            command.Parameters.Add(p9_FinalMileage);

            DbParameter p10_Cost = command.CreateParameter();
            p10_Cost.ParameterName = "p10_Cost";
            p10_Cost.DbType = DbType.Decimal;
            if (objTravelOrder.Cost.HasValue)
                p10_Cost.Value = objTravelOrder.Cost ?? (object)DBNull.Value;
            else
                p10_Cost.Value = DBNull.Value;
            DAL.DBManager.dbHelper.PrepareParameter(ref p10_Cost);
            command.Parameters.Add(p10_Cost);

            DbParameter p11_GrantedAdvance = command.CreateParameter();
            p11_GrantedAdvance.ParameterName = "p11_GrantedAdvance";
            p11_GrantedAdvance.DbType = DbType.Decimal;
            if (objTravelOrder.GrantedAdvance.HasValue)
                p11_GrantedAdvance.Value = objTravelOrder.GrantedAdvance ?? (object)DBNull.Value;
            else
                p11_GrantedAdvance.Value = DBNull.Value;
            DAL.DBManager.dbHelper.PrepareParameter(ref p11_GrantedAdvance);
            command.Parameters.Add(p11_GrantedAdvance);

            DbParameter p12_GrantedAdvanceReceivedDate = command.CreateParameter();
            p12_GrantedAdvanceReceivedDate.ParameterName = "p12_GrantedAdvanceReceivedDate";
            // The date type comes from DBManager.DbDateType rather than a fixed DbType value, so
            // it follows whatever that setting holds.
            p12_GrantedAdvanceReceivedDate.DbType = DAL.DBManager.DbDateType;
            if (objTravelOrder.GrantedAdvanceReceivedDate.HasValue)
                p12_GrantedAdvanceReceivedDate.Value = objTravelOrder.GrantedAdvanceReceivedDate ?? (object)DBNull.Value;
            else
                p12_GrantedAdvanceReceivedDate.Value = DBNull.Value;
            DAL.DBManager.dbHelper.PrepareParameter(ref p12_GrantedAdvanceReceivedDate);
            command.Parameters.Add(p12_GrantedAdvanceReceivedDate);

            }
        #endregion

        #endregion
        }
    }
