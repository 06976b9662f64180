/*
 * Reads and writes HotelReservationGuest rows through DBManager.dbHelper, building each statement
 * by joining the quoted table name to the static fragments that SetSQLs stores. Those fields are
 * shared by every caller, so SetSQLs has to run before any other member here. Insert and Update
 * bind the 21 column values through AddParameters as p1_ to p21_, and Update, Select and Delete
 * also bind the key as par_Id for PrimaryKeyWhereClause. Every read goes through MapFromReader,
 * whose reader ordinals use the same numbers as those parameter names, with Id at ordinal 0.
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
    /// Data mapper between HotelReservationGuest objects (the guests named on a hotel or front-desk reservation) and their table.
    /// The SQL fragments come from SetSQLs (DbCollectionsInitializer, from the Mapper's table data);
    /// columns are read by position: Id, then the properties in declaration order.
    /// </summary>
    public class HotelReservationGuestMap
    {
        /// <summary>
        /// Holds string.Empty until SetSQLs runs. Insert appends it straight after the closing
        /// quote of the table name with no separator, so this fragment supplies everything after
        /// the table name, including the p1_ to p21_ placeholders that AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Public so other code can read the column list. Its order must match the ordinals that
        /// MapFromReader reads, from Id at 0 to VisitorId at 21, or values land in the wrong
        /// properties or fail to cast.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Update places this between SET and PrimaryKeyWhereClause with nothing added between
        /// them, so one of the two fragments must provide the separating space.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Update, Select and Delete append this as-is, and each of them binds only par_Id for it.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Each statement wraps this in DBManager.IQC on both sides, so it should hold the bare
        /// name. A name that already carried those quote characters would be quoted twice.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments in one call. Because the fields are static, calling it again
        /// changes the SQL for every later call in the process.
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
        public static int Insert(HotelReservationGuest objHotelReservationGuest)
        {
            // Id is not among the bound values, so the key for the new row comes back from
            // ExecuteInsert rather than from the object.
            string sqlCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                AddParameters(command, objHotelReservationGuest);
                // Id is assigned only after ExecuteInsert returns. If that call throws, the object
                // keeps its previous Id.
                objHotelReservationGuest.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(HotelReservationGuest));
            }
            return objHotelReservationGuest.Id;
        }

        /// <summary>Updates the row with the object's Id; returns the number of rows changed.</summary>
        public static int Update(HotelReservationGuest objHotelReservationGuest)
        {
            // The text is built in this order: UPDATE, the quoted table, SET, the column
            // assignments, then the key condition.
            string sqlCommand = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                // The key is bound as par_Id ahead of the column values. The where clause uses
                // par_Id, and the SET list uses the p1_ to p21_ names that AddParameters adds
                // next.
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = objHotelReservationGuest.Id;
                command.Parameters.Add(objPar_Id);
                AddParameters(command, objHotelReservationGuest);
                // Returns 0 when no row has this Id, so a caller can detect a missing row from the
                // count.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>The row with this id, or null.</summary>
        public static HotelReservationGuest Select(int id)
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
                // SingleRow asks the provider for at most one row. Read is still checked because
                // an Id with no match yields an empty reader.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // Only the first row is mapped. With no match the result is null, not an empty
                    // object.
                    if (dbReader.HasRows && dbReader.Read())
                        return MapFromReader(dbReader);
                    return null;
                }
            }
        }

        /// <summary>All rows of the table.</summary>
        public static List<HotelReservationGuest> SelectAll()
        {
            // Takes the same path as a filtered query, with an empty clause and no parameters, so
            // every row is loaded into memory at once.
            return SelectAllWhere(string.Empty, null);
        }

        /// <summary>The rows that the WHERE clause (with its parameters) selects; it may end with an ORDER BY.</summary>
        public static List<HotelReservationGuest> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            // Apart from what PrepareWhereClause does, the clause goes into the SQL text
            // unchanged. Values therefore belong in dbParams, not written into the string.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // A space is inserted between the table name and the clause, so sqlWhere needs no
            // leading space.
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                // The names in dbParams must match the placeholders written in sqlWhere. A null
                // list adds no parameters.
                AddWhereParameters(command, dbParams);
                List<HotelReservationGuest> result = new List<HotelReservationGuest>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // HasRows is rechecked on every pass, but Read returning false is what ends
                    // the loop. With no rows the method returns an empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        result.Add(MapFromReader(dbReader));
                }
                return result;
            }
        }

        /// <summary>Deletes the row with the object's Id; returns the number of rows removed.</summary>
        public static int Delete(HotelReservationGuest objHotelReservationGuest)
        {
            // Only the object's Id reaches the statement; its other properties are ignored.
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = objHotelReservationGuest.Id;
                command.Parameters.Add(objPar_Id);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Each DbMapParameter's name, type and value are copied onto a new provider parameter
        /// before PrepareParameter runs. PrepareParameter takes the parameter by ref, so the
        /// instance added is whatever it leaves in the variable.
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
        /// Fills a new object by column ordinal, so SelectProperties must list the columns in
        /// exactly this order. A NULL column leaves its property at whatever the constructor set.
        /// For example, a row whose Company is NULL gives an object with Company untouched while
        /// every other column is copied.
        /// </summary>
        public static HotelReservationGuest MapFromReader(DbDataReader dbReader)
        {
            HotelReservationGuest objHotelReservationGuest = new HotelReservationGuest();
            if (!dbReader.IsDBNull(0)) objHotelReservationGuest.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objHotelReservationGuest.ReservationId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) objHotelReservationGuest.TimeIn = dbReader.GetDateTime(2);
            if (!dbReader.IsDBNull(3)) objHotelReservationGuest.TimeOut = dbReader.GetDateTime(3);
            if (!dbReader.IsDBNull(4)) objHotelReservationGuest.Firstname = dbReader.GetString(4);
            if (!dbReader.IsDBNull(5)) objHotelReservationGuest.Lastname = dbReader.GetString(5);
            if (!dbReader.IsDBNull(6)) objHotelReservationGuest.Company = dbReader.GetString(6);
            if (!dbReader.IsDBNull(7)) objHotelReservationGuest.Email = dbReader.GetString(7);
            if (!dbReader.IsDBNull(8)) objHotelReservationGuest.Phone = dbReader.GetString(8);
            if (!dbReader.IsDBNull(9)) objHotelReservationGuest.Address = dbReader.GetString(9);
            if (!dbReader.IsDBNull(10)) objHotelReservationGuest.PostalCode = dbReader.GetString(10);
            if (!dbReader.IsDBNull(11)) objHotelReservationGuest.Country = dbReader.GetString(11);
            // Enum columns are stored as integers and cast back here, mirroring the (int) casts in
            // AddParameters. A C# cast to an enum does not check the number, so a stored value
            // with no matching member still loads.
            if (!dbReader.IsDBNull(12)) objHotelReservationGuest.Document = (DocumentType)dbReader.GetInt32(12);
            if (!dbReader.IsDBNull(13)) objHotelReservationGuest.DocumentNumber = dbReader.GetString(13);
            if (!dbReader.IsDBNull(14)) objHotelReservationGuest.HotelRoomId = dbReader.GetInt32(14);
            if (!dbReader.IsDBNull(15)) objHotelReservationGuest.Comment = dbReader.GetString(15);
            if (!dbReader.IsDBNull(16)) objHotelReservationGuest.City = dbReader.GetString(16);
            if (!dbReader.IsDBNull(17)) objHotelReservationGuest.ActiveVisitorId = dbReader.GetInt32(17);
            if (!dbReader.IsDBNull(18)) objHotelReservationGuest.ReservationGuestType = (HotelReservationGuest.GuestType)dbReader.GetInt32(18);
            if (!dbReader.IsDBNull(19)) objHotelReservationGuest.UserId = dbReader.GetInt32(19);
            if (!dbReader.IsDBNull(20)) objHotelReservationGuest.Status = (HotelReservationGuest.GuestStatus)dbReader.GetInt32(20);
            if (!dbReader.IsDBNull(21)) objHotelReservationGuest.VisitorId = dbReader.GetInt32(21);
            return objHotelReservationGuest;
        }

        /// <summary>Binds the column values under the names (p1_ ... ) that the insert and update fragments use.</summary>
        public static void AddParameters(FentevoCommand command, HotelReservationGuest objHotelReservationGuest)
        {
            // Each p-number equals the reader ordinal of the same column in MapFromReader; for
            // example, p12_Document pairs with ordinal 12. Keep both in step when adding or
            // reordering columns.
            DbParameter objPar_ReservationId = command.CreateParameter();
            objPar_ReservationId.ParameterName = "p1_ReservationId";
            objPar_ReservationId.DbType = DbType.Int32;
            objPar_ReservationId.Value = objHotelReservationGuest.ReservationId;
            DBManager.dbHelper.PrepareParameter(ref objPar_ReservationId);
            command.Parameters.Add(objPar_ReservationId);

            // Dates take their type from DBManager.DbDateType rather than a fixed DbType, so all
            // date parameters follow that one setting.
            DbParameter objPar_TimeIn = command.CreateParameter();
            objPar_TimeIn.ParameterName = "p2_TimeIn";
            objPar_TimeIn.DbType = DBManager.DbDateType;
            objPar_TimeIn.Value = objHotelReservationGuest.TimeIn;
            DBManager.dbHelper.PrepareParameter(ref objPar_TimeIn);
            command.Parameters.Add(objPar_TimeIn);

            DbParameter objPar_TimeOut = command.CreateParameter();
            objPar_TimeOut.ParameterName = "p3_TimeOut";
            objPar_TimeOut.DbType = DBManager.DbDateType;
            objPar_TimeOut.Value = objHotelReservationGuest.TimeOut;
            DBManager.dbHelper.PrepareParameter(ref objPar_TimeOut);
            command.Parameters.Add(objPar_TimeOut);

            DbParameter objPar_Firstname = command.CreateParameter();
            objPar_Firstname.ParameterName = "p4_Firstname";
            objPar_Firstname.DbType = DbType.String;
            // A null string is sent as DBNull.Value because ADO.NET treats a parameter whose Value
            // is null as not supplied. Every string column below repeats this pattern.
            objPar_Firstname.Value = (object)objHotelReservationGuest.Firstname ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Firstname);
            command.Parameters.Add(objPar_Firstname);

            DbParameter objPar_Lastname = command.CreateParameter();
            objPar_Lastname.ParameterName = "p5_Lastname";
            objPar_Lastname.DbType = DbType.String;
            objPar_Lastname.Value = (object)objHotelReservationGuest.Lastname ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Lastname);
            command.Parameters.Add(objPar_Lastname);

            DbParameter objPar_Company = command.CreateParameter();
            objPar_Company.ParameterName = "p6_Company";
            objPar_Company.DbType = DbType.String;
            objPar_Company.Value = (object)objHotelReservationGuest.Company ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Company);
            command.Parameters.Add(objPar_Company);

            DbParameter objPar_Email = command.CreateParameter();
            objPar_Email.ParameterName = "p7_Email";
            objPar_Email.DbType = DbType.String;
            objPar_Email.Value = (object)objHotelReservationGuest.Email ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Email);
            command.Parameters.Add(objPar_Email);

            DbParameter objPar_Phone = command.CreateParameter();
            objPar_Phone.ParameterName = "p8_Phone";
            objPar_Phone.DbType = DbType.String;
            objPar_Phone.Value = (object)objHotelReservationGuest.Phone ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Phone);
            command.Parameters.Add(objPar_Phone);

            DbParameter objPar_Address = command.CreateParameter();
            objPar_Address.ParameterName = "p9_Address";
            objPar_Address.DbType = DbType.String;
            objPar_Address.Value = (object)objHotelReservationGuest.Address ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Address);
            command.Parameters.Add(objPar_Address);

            DbParameter objPar_PostalCode = command.CreateParameter();
            objPar_PostalCode.ParameterName = "p10_PostalCode";
            objPar_PostalCode.DbType = DbType.String;
            objPar_PostalCode.Value = (object)objHotelReservationGuest.PostalCode ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_PostalCode);
            command.Parameters.Add(objPar_PostalCode);

            DbParameter objPar_Country = command.CreateParameter();
            objPar_Country.ParameterName = "p11_Country";
            objPar_Country.DbType = DbType.String;
            objPar_Country.Value = (object)objHotelReservationGuest.Country ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Country);
            command.Parameters.Add(objPar_Country);

            DbParameter objPar_Document = command.CreateParameter();
            objPar_Document.ParameterName = "p12_Document";
            objPar_Document.DbType = DbType.Int32;
            // Enums are bound as their integer value to match DbType.Int32, which is the same
            // integer that MapFromReader casts back.
            objPar_Document.Value = (int)objHotelReservationGuest.Document;
            DBManager.dbHelper.PrepareParameter(ref objPar_Document);
            command.Parameters.Add(objPar_Document);

            DbParameter objPar_DocumentNumber = command.CreateParameter();
            objPar_DocumentNumber.ParameterName = "p13_DocumentNumber";
            objPar_DocumentNumber.DbType = DbType.String;
            objPar_DocumentNumber.Value = (object)objHotelReservationGuest.DocumentNumber ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_DocumentNumber);
            command.Parameters.Add(objPar_DocumentNumber);

            DbParameter objPar_HotelRoomId = command.CreateParameter();
            objPar_HotelRoomId.ParameterName = "p14_HotelRoomId";
            objPar_HotelRoomId.DbType = DbType.Int32;
            objPar_HotelRoomId.Value = objHotelReservationGuest.HotelRoomId;
            DBManager.dbHelper.PrepareParameter(ref objPar_HotelRoomId);
            command.Parameters.Add(objPar_HotelRoomId);

            DbParameter objPar_Comment = command.CreateParameter();
            objPar_Comment.ParameterName = "p15_Comment";
            objPar_Comment.DbType = DbType.String;
            objPar_Comment.Value = (object)objHotelReservationGuest.Comment ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Comment);
            command.Parameters.Add(objPar_Comment);

            DbParameter objPar_City = command.CreateParameter();
            objPar_City.ParameterName = "p16_City";
            objPar_City.DbType = DbType.String;
            objPar_City.Value = (object)objHotelReservationGuest.City ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_City);
            command.Parameters.Add(objPar_City);

            DbParameter objPar_ActiveVisitorId = command.CreateParameter();
            objPar_ActiveVisitorId.ParameterName = "p17_ActiveVisitorId";
            objPar_ActiveVisitorId.DbType = DbType.Int32;
            objPar_ActiveVisitorId.Value = objHotelReservationGuest.ActiveVisitorId;
            DBManager.dbHelper.PrepareParameter(ref objPar_ActiveVisitorId);
            command.Parameters.Add(objPar_ActiveVisitorId);

            DbParameter objPar_ReservationGuestType = command.CreateParameter();
            objPar_ReservationGuestType.ParameterName = "p18_ReservationGuestType";
            objPar_ReservationGuestType.DbType = DbType.Int32;
            objPar_ReservationGuestType.Value = (int)objHotelReservationGuest.ReservationGuestType;
            DBManager.dbHelper.PrepareParameter(ref objPar_ReservationGuestType);
            command.Parameters.Add(objPar_ReservationGuestType);

            DbParameter objPar_UserId = command.CreateParameter();
            objPar_UserId.ParameterName = "p19_UserId";
            objPar_UserId.DbType = DbType.Int32;
            objPar_UserId.Value = objHotelReservationGuest.UserId;
            DBManager.dbHelper.PrepareParameter(ref objPar_UserId);
            command.Parameters.Add(objPar_UserId);

            DbParameter objPar_Status = command.CreateParameter();
            objPar_Status.ParameterName = "p20_Status";
            objPar_Status.DbType = DbType.Int32;
            objPar_Status.Value = (int)objHotelReservationGuest.Status;
            DBManager.dbHelper.PrepareParameter(ref objPar_Status);
            command.Parameters.Add(objPar_Status);

            // This is the last parameter, p21, matching ordinal 21, the final column MapFromReader
            // reads.
            DbParameter objPar_VisitorId = command.CreateParameter();
            objPar_VisitorId.ParameterName = "p21_VisitorId";
            objPar_VisitorId.DbType = DbType.Int32;
            objPar_VisitorId.Value = objHotelReservationGuest.VisitorId;
            DBManager.dbHelper.PrepareParameter(ref objPar_VisitorId);
            command.Parameters.Add(objPar_VisitorId);
        }
    }
}
