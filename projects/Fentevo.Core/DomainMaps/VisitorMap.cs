/*
 * Reads and writes Visitor rows through static methods that build SQL text from five fragments
 * stored by SetSQLs and bind values as command parameters. SetSQLs has to run before any other
 * call, because every statement concatenates these fields and they start out empty. Insert and
 * Update bind the eighteen non-key columns through AddParameters. Update, Select and Delete also
 * bind the key as par_Id for the primary-key clause. Select and SelectAllWhere turn each reader
 * row into a Visitor by column position in MapFromReader.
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
    /// Data mapper between Visitor objects (the people registered as visitors, front-desk, lunch or hotel guests) and their table.
    /// The SQL fragments come from SetSQLs (DbCollectionsInitializer, from the Mapper's table data);
    /// columns are read by position: Id, then the properties in declaration order.
    /// </summary>
    public class VisitorMap
    {
        /// <summary>
        /// Text that follows the quoted table name in INSERT, so it must supply the column list and
        /// VALUES placeholders named p1_Deleted through p18_IsHotelGuest; it is appended with no
        /// separating space.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Column list for every SELECT; its order must be Id, then the columns in the order
        /// MapFromReader reads them by ordinal 0 to 18. Within this class only SetSQLs assigns it.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended directly after the quoted table name or the SET list with no space, so it has
        /// to carry its own leading space and refer to the parameter par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Wrapped on both sides by DBManager.IQC in every statement, so it is given without those
        /// quoting characters.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// Stores the fragments in static fields shared by every caller; calling it again replaces
        /// them for all later statements, and no value is checked.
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
        public static int Insert(Visitor objVisitor)
        {
            string sqlCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                // Id is not among the bound values, so the key comes from the database.
                AddParameters(command, objVisitor);
                // ExecuteInsert returns the generated key, which is written onto the passed object
                // before being returned, so the caller's instance carries its new Id.
                objVisitor.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Visitor));
            }
            return objVisitor.Id;
        }

        /// <summary>Updates the row with the object's Id; returns the number of rows changed.</summary>
        public static int Update(Visitor objVisitor)
        {
            string sqlCommand = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                // par_Id binds the key for PrimaryKeyWhereClause. The eighteen value parameters
                // follow, so an update writes every column from the object, Deleted included.
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = objVisitor.Id;
                command.Parameters.Add(objPar_Id);
                AddParameters(command, objVisitor);
                // Returns 0 when no row has this Id, without raising an exception.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>The row with this id, or null.</summary>
        public static Visitor Select(int id)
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
                // SingleRow tells the provider that only the first row is wanted.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // An unknown id gives null rather than an exception, so callers must check the
                    // result.
                    if (dbReader.HasRows && dbReader.Read())
                        return MapFromReader(dbReader);
                    return null;
                }
            }
        }

        /// <summary>All rows, without the deleted ones unless <paramref name="includeDeleted"/> (what FentevoObjectCollection loads).</summary>
        public static List<Visitor> SelectAll(bool includeDeleted)
        {
            // With includeDeleted the query has no WHERE clause and no parameters, so flagged rows
            // come back too.
            if (includeDeleted)
                return SelectAllWhere(string.Empty, null);
            // The placeholder carries DBManager.DbParamChar but the parameter name does not. With
            // '@', for example, the clause reads WHERE Deleted = @deleted and binds false under
            // the name deleted, typed with DbBoolType like the Deleted column in AddParameters.
            return SelectAllWhere("WHERE Deleted = " + DBManager.DbParamChar + "deleted", new List<DbMapParameter> { new DbMapParameter { Name = "deleted", ParamType = DBManager.DbBoolType, Value = false } });
        }

        /// <summary>The rows that the WHERE clause (with its parameters) selects; it may end with an ORDER BY.</summary>
        public static List<Visitor> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            // The caller's clause passes through PrepareWhereClause and is then inserted as SQL
            // text, so only values bound through dbParams are parameters.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                // A null list adds nothing, so a clause with placeholders needs matching entries.
                AddWhereParameters(command, dbParams);
                List<Visitor> result = new List<Visitor>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // When no rows match, the result is an empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        result.Add(MapFromReader(dbReader));
                }
                return result;
            }
        }

        /// <summary>Deletes the row with the object's Id; returns the number of rows removed.</summary>
        public static int Delete(Visitor objVisitor)
        {
            // Removes the row itself. The Deleted flag is separate and only filtered in SelectAll,
            // so an Update with Deleted set keeps the row.
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = objVisitor.Id;
                command.Parameters.Add(objPar_Id);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Copies each DbMapParameter's name, type and value onto a provider parameter, in list
        /// order.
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
                // Passed by ref so PrepareParameter can replace the object; whatever it leaves in
                // the variable is what gets added.
                DBManager.dbHelper.PrepareParameter(ref parameter);
                command.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Reads the current row by ordinal, so SelectProperties must list Id and then the columns
        /// in this order. A NULL column leaves the property at the value a new Visitor has. Ordinal
        /// 6, for example, holds the int stored by p6_Document and is cast to DocumentType without
        /// checking that it is a defined member.
        /// </summary>
        public static Visitor MapFromReader(DbDataReader dbReader)
        {
            Visitor objVisitor = new Visitor();
            if (!dbReader.IsDBNull(0)) objVisitor.Id = dbReader.GetInt32(0);
            // Convert.ToBoolean over GetValue accepts either a bool or a number (1 gives true, 0
            // false), so a bit column and an integer column both read correctly.
            if (!dbReader.IsDBNull(1)) objVisitor.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objVisitor.Lastname = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3)) objVisitor.Firstname = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4)) objVisitor.Picture = dbReader.GetString(4);
            if (!dbReader.IsDBNull(5)) objVisitor.DocumentNumber = dbReader.GetString(5);
            if (!dbReader.IsDBNull(6)) objVisitor.Document = (DocumentType)dbReader.GetInt32(6);
            if (!dbReader.IsDBNull(7)) objVisitor.Address = dbReader.GetString(7);
            if (!dbReader.IsDBNull(8)) objVisitor.City = dbReader.GetString(8);
            if (!dbReader.IsDBNull(9)) objVisitor.PostCode = dbReader.GetString(9);
            if (!dbReader.IsDBNull(10)) objVisitor.Country = dbReader.GetString(10);
            if (!dbReader.IsDBNull(11)) objVisitor.BirthDate = dbReader.GetDateTime(11);
            if (!dbReader.IsDBNull(12)) objVisitor.visitoid = dbReader.GetInt32(12);
            if (!dbReader.IsDBNull(13)) objVisitor.visitto = dbReader.GetString(13);
            if (!dbReader.IsDBNull(14)) objVisitor.Company = dbReader.GetString(14);
            if (!dbReader.IsDBNull(15)) objVisitor.Comments = dbReader.GetString(15);
            if (!dbReader.IsDBNull(16)) objVisitor.IsFrontDeskVisitor = Convert.ToBoolean(dbReader.GetValue(16));
            if (!dbReader.IsDBNull(17)) objVisitor.IsLunchGuestVisitor = Convert.ToBoolean(dbReader.GetValue(17));
            if (!dbReader.IsDBNull(18)) objVisitor.IsHotelGuest = Convert.ToBoolean(dbReader.GetValue(18));
            return objVisitor;
        }

        /// <summary>Binds the column values under the names (p1_ ... ) that the insert and update fragments use.</summary>
        public static void AddParameters(FentevoCommand command, Visitor objVisitor)
        {
            // Names p1_ to p18_ follow the column order after Id, the same order MapFromReader
            // reads. Id itself is not bound here, and Update adds par_Id on its own.
            DbParameter objPar_Deleted = command.CreateParameter();
            objPar_Deleted.ParameterName = "p1_Deleted";
            // Booleans use DBManager.DbBoolType rather than a fixed DbType, as does the WHERE
            // parameter in SelectAll.
            objPar_Deleted.DbType = DBManager.DbBoolType;
            objPar_Deleted.Value = objVisitor.Deleted;
            DBManager.dbHelper.PrepareParameter(ref objPar_Deleted);
            command.Parameters.Add(objPar_Deleted);

            DbParameter objPar_Lastname = command.CreateParameter();
            objPar_Lastname.ParameterName = "p2_Lastname";
            objPar_Lastname.DbType = DbType.String;
            // A null string becomes DBNull.Value so the column is written as SQL NULL instead of
            // the parameter being left without a value.
            objPar_Lastname.Value = (object)objVisitor.Lastname ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Lastname);
            command.Parameters.Add(objPar_Lastname);

            DbParameter objPar_Firstname = command.CreateParameter();
            objPar_Firstname.ParameterName = "p3_Firstname";
            objPar_Firstname.DbType = DbType.String;
            objPar_Firstname.Value = (object)objVisitor.Firstname ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Firstname);
            command.Parameters.Add(objPar_Firstname);

            DbParameter objPar_Picture = command.CreateParameter();
            objPar_Picture.ParameterName = "p4_Picture";
            objPar_Picture.DbType = DbType.String;
            objPar_Picture.Value = (object)objVisitor.Picture ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Picture);
            command.Parameters.Add(objPar_Picture);

            DbParameter objPar_DocumentNumber = command.CreateParameter();
            objPar_DocumentNumber.ParameterName = "p5_DocumentNumber";
            objPar_DocumentNumber.DbType = DbType.String;
            objPar_DocumentNumber.Value = (object)objVisitor.DocumentNumber ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_DocumentNumber);
            command.Parameters.Add(objPar_DocumentNumber);

            DbParameter objPar_Document = command.CreateParameter();
            objPar_Document.ParameterName = "p6_Document";
            objPar_Document.DbType = DbType.Int32;
            // Stored as the enum's int value, which MapFromReader casts back to DocumentType.
            objPar_Document.Value = (int)objVisitor.Document;
            DBManager.dbHelper.PrepareParameter(ref objPar_Document);
            command.Parameters.Add(objPar_Document);

            DbParameter objPar_Address = command.CreateParameter();
            objPar_Address.ParameterName = "p7_Address";
            objPar_Address.DbType = DbType.String;
            objPar_Address.Value = (object)objVisitor.Address ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Address);
            command.Parameters.Add(objPar_Address);

            DbParameter objPar_City = command.CreateParameter();
            objPar_City.ParameterName = "p8_City";
            objPar_City.DbType = DbType.String;
            objPar_City.Value = (object)objVisitor.City ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_City);
            command.Parameters.Add(objPar_City);

            DbParameter objPar_PostCode = command.CreateParameter();
            objPar_PostCode.ParameterName = "p9_PostCode";
            objPar_PostCode.DbType = DbType.String;
            objPar_PostCode.Value = (object)objVisitor.PostCode ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_PostCode);
            command.Parameters.Add(objPar_PostCode);

            DbParameter objPar_Country = command.CreateParameter();
            objPar_Country.ParameterName = "p10_Country";
            objPar_Country.DbType = DbType.String;
            objPar_Country.Value = (object)objVisitor.Country ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Country);
            command.Parameters.Add(objPar_Country);

            DbParameter objPar_BirthDate = command.CreateParameter();
            objPar_BirthDate.ParameterName = "p11_BirthDate";
            // Dates use DBManager.DbDateType, and the value is bound without the DBNull
            // substitution the strings get.
            objPar_BirthDate.DbType = DBManager.DbDateType;
            objPar_BirthDate.Value = objVisitor.BirthDate;
            DBManager.dbHelper.PrepareParameter(ref objPar_BirthDate);
            command.Parameters.Add(objPar_BirthDate);

            DbParameter objPar_visitoid = command.CreateParameter();
            objPar_visitoid.ParameterName = "p12_visitoid";
            objPar_visitoid.DbType = DbType.Int32;
            objPar_visitoid.Value = objVisitor.visitoid;
            DBManager.dbHelper.PrepareParameter(ref objPar_visitoid);
            command.Parameters.Add(objPar_visitoid);

            DbParameter objPar_visitto = command.CreateParameter();
            objPar_visitto.ParameterName = "p13_visitto";
            objPar_visitto.DbType = DbType.String;
            objPar_visitto.Value = (object)objVisitor.visitto ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_visitto);
            command.Parameters.Add(objPar_visitto);

            DbParameter objPar_Company = command.CreateParameter();
            objPar_Company.ParameterName = "p14_Company";
            objPar_Company.DbType = DbType.String;
            objPar_Company.Value = (object)objVisitor.Company ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Company);
            command.Parameters.Add(objPar_Company);

            DbParameter objPar_Comments = command.CreateParameter();
            objPar_Comments.ParameterName = "p15_Comments";
            objPar_Comments.DbType = DbType.String;
            objPar_Comments.Value = (object)objVisitor.Comments ?? DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Comments);
            command.Parameters.Add(objPar_Comments);

            DbParameter objPar_IsFrontDeskVisitor = command.CreateParameter();
            objPar_IsFrontDeskVisitor.ParameterName = "p16_IsFrontDeskVisitor";
            objPar_IsFrontDeskVisitor.DbType = DBManager.DbBoolType;
            objPar_IsFrontDeskVisitor.Value = objVisitor.IsFrontDeskVisitor;
            DBManager.dbHelper.PrepareParameter(ref objPar_IsFrontDeskVisitor);
            command.Parameters.Add(objPar_IsFrontDeskVisitor);

            DbParameter objPar_IsLunchGuestVisitor = command.CreateParameter();
            objPar_IsLunchGuestVisitor.ParameterName = "p17_IsLunchGuestVisitor";
            objPar_IsLunchGuestVisitor.DbType = DBManager.DbBoolType;
            objPar_IsLunchGuestVisitor.Value = objVisitor.IsLunchGuestVisitor;
            DBManager.dbHelper.PrepareParameter(ref objPar_IsLunchGuestVisitor);
            command.Parameters.Add(objPar_IsLunchGuestVisitor);

            DbParameter objPar_IsHotelGuest = command.CreateParameter();
            objPar_IsHotelGuest.ParameterName = "p18_IsHotelGuest";
            objPar_IsHotelGuest.DbType = DBManager.DbBoolType;
            objPar_IsHotelGuest.Value = objVisitor.IsHotelGuest;
            DBManager.dbHelper.PrepareParameter(ref objPar_IsHotelGuest);
            command.Parameters.Add(objPar_IsHotelGuest);
        }
    }
}
