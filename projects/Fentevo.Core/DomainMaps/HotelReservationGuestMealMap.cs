/*
 * Stores and reads HotelReservationGuestMeal rows through DBManager.dbHelper, building each
 * statement from the static fragments that SetSQLs installs. This map inserts one row at a time,
 * and it reads or deletes rows in bulk through a caller-supplied WHERE clause. Insert binds the
 * five column values as p1_ to p5_ through AddParameters, the bulk methods bind the caller's
 * DbMapParameter list, and MapFromReader turns each result row back into an object by column
 * position.
 */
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
    /// Data mapper between HotelReservationGuestMeal objects (the meals chosen for a reservation guest) and their table.
    /// The SQL fragments come from SetSQLs (DbCollectionsInitializer, from the Mapper's table data);
    /// columns are read by position: Id, then the properties in declaration order.
    /// </summary>
    public class HotelReservationGuestMealMap
    {
        /// <summary>
        /// Holds string.Empty until SetSQLs runs. Insert appends it right after the quoted table
        /// name, so it supplies everything that follows, including the p1_ to p5_ placeholders.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Its column order must match MapFromReader: Id at 0, then ReservationGuestId, Date,
        /// PlaceId, IntervalId and MealId at 1 to 5.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// The fields are static, so one call sets the SQL for every later use of this map in the
        /// process.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>Inserts the row; the new key is written back onto the object and returned.</summary>
        public static int Insert(HotelReservationGuestMeal objHotelReservationGuestMeal)
        {
            string sqlCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                AddParameters(command, objHotelReservationGuestMeal);
                // The object's Id changes only when ExecuteInsert returns; an exception leaves it
                // as it was.
                objHotelReservationGuestMeal.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(HotelReservationGuestMeal));
            }
            return objHotelReservationGuestMeal.Id;
        }

        /// <summary>The rows that the WHERE clause (with its parameters) selects; it may end with an ORDER BY.</summary>
        public static List<HotelReservationGuestMeal> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            // Apart from PrepareWhereClause, the clause goes into the SQL text as written. Values
            // belong in dbParams, under names that the clause references.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                AddWhereParameters(command, dbParams);
                List<HotelReservationGuestMeal> result = new List<HotelReservationGuestMeal>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // Each row becomes a new object. With no rows the result is an empty list, not
                    // null.
                    while (dbReader.HasRows && dbReader.Read())
                        result.Add(MapFromReader(dbReader));
                }
                return result;
            }
        }

        /// <summary>Deletes the rows that the WHERE clause selects; returns how many.</summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            // Uses the same clause handling and table as SelectAllWhere. A clause and parameter
            // list that SelectAllWhere returns rows for will delete those same rows, provided the
            // data has not changed in between.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                AddWhereParameters(command, dbParams);
                // Returns the count from ExecuteNonQuery, so 0 means the clause matched no rows.
                return Convert.ToInt32(command.ExecuteNonQuery());
            }
        }

        /// <summary>
        /// Copies each DbMapParameter's name, type and value into a provider parameter, and a null
        /// list binds nothing. PrepareParameter takes the parameter by ref, so the instance added
        /// is the one it leaves behind.
        /// </summary>
        private static void AddWhereParameters(FentevoCommand command, List<DbMapParameter> dbParams)
        {
            if (dbParams == null)
                return;
            foreach (DbMapParameter param in dbParams)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = param.Name;
                parameter.DbType = param.ParamType;
                parameter.Value = param.Value;
                DBManager.dbHelper.PrepareParameter(ref parameter);
                command.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Reads by ordinal into a fresh object. A NULL column leaves its property at the
        /// constructor's value; for example, a NULL PlaceId keeps whatever new
        /// HotelReservationGuestMeal() set.
        /// </summary>
        public static HotelReservationGuestMeal MapFromReader(DbDataReader dbReader)
        {
            HotelReservationGuestMeal objHotelReservationGuestMeal = new HotelReservationGuestMeal();
            if (!dbReader.IsDBNull(0)) objHotelReservationGuestMeal.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objHotelReservationGuestMeal.ReservationGuestId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) objHotelReservationGuestMeal.Date = dbReader.GetDateTime(2);
            if (!dbReader.IsDBNull(3)) objHotelReservationGuestMeal.PlaceId = dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) objHotelReservationGuestMeal.IntervalId = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) objHotelReservationGuestMeal.MealId = dbReader.GetInt32(5);
            return objHotelReservationGuestMeal;
        }

        /// <summary>Binds the column values under the names (p1_ ... ) that the insert and update fragments use.</summary>
        public static void AddParameters(FentevoCommand command, HotelReservationGuestMeal objHotelReservationGuestMeal)
        {
            // p1 to p5 follow reader ordinals 1 to 5 in MapFromReader, so p3_PlaceId and ordinal 3
            // name the same column. Keep both in step when changing columns.
            DbParameter objPar_ReservationGuestId = command.CreateParameter();
            objPar_ReservationGuestId.ParameterName = "p1_ReservationGuestId";
            objPar_ReservationGuestId.DbType = DbType.Int32;
            objPar_ReservationGuestId.Value = objHotelReservationGuestMeal.ReservationGuestId;
            DBManager.dbHelper.PrepareParameter(ref objPar_ReservationGuestId);
            command.Parameters.Add(objPar_ReservationGuestId);

            DbParameter objPar_Date = command.CreateParameter();
            objPar_Date.ParameterName = "p2_Date";
            // The date type comes from DBManager.DbDateType rather than a fixed DbType, the same
            // setting the guest map uses.
            objPar_Date.DbType = DBManager.DbDateType;
            objPar_Date.Value = objHotelReservationGuestMeal.Date;
            DBManager.dbHelper.PrepareParameter(ref objPar_Date);
            command.Parameters.Add(objPar_Date);

            DbParameter objPar_PlaceId = command.CreateParameter();
            objPar_PlaceId.ParameterName = "p3_PlaceId";
            objPar_PlaceId.DbType = DbType.Int32;
            objPar_PlaceId.Value = objHotelReservationGuestMeal.PlaceId;
            DBManager.dbHelper.PrepareParameter(ref objPar_PlaceId);
            command.Parameters.Add(objPar_PlaceId);

            DbParameter objPar_IntervalId = command.CreateParameter();
            objPar_IntervalId.ParameterName = "p4_IntervalId";
            objPar_IntervalId.DbType = DbType.Int32;
            objPar_IntervalId.Value = objHotelReservationGuestMeal.IntervalId;
            DBManager.dbHelper.PrepareParameter(ref objPar_IntervalId);
            command.Parameters.Add(objPar_IntervalId);

            DbParameter objPar_MealId = command.CreateParameter();
            objPar_MealId.ParameterName = "p5_MealId";
            objPar_MealId.DbType = DbType.Int32;
            objPar_MealId.Value = objHotelReservationGuestMeal.MealId;
            DBManager.dbHelper.PrepareParameter(ref objPar_MealId);
            command.Parameters.Add(objPar_MealId);
        }
    }
}
