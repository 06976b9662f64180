/*
 * Maps AdminDocument objects to and from one database table, with SQL text put together from
 * static fragments that SetSQLs installs. Insert and Update bind the object's values through
 * AddParameters, which encrypts several columns with DBManager.DatabaseEncryptionKey. The Select
 * and SelectAll methods read rows back through MapFromReader, which decrypts those columns by
 * ordinal position. SetSQLs must run before any other member, because every command is built from
 * the five fragments it stores. The select fragment's column order must match the ordinals 0 to 20
 * that MapFromReader reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Text;
using Fentevo.DAL;
using Fentevo.Domain;

using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Stateless apart from the static SQL fragments, so every caller in the process shares one
    /// table mapping, and a later SetSQLs call changes it for all of them.
    /// </summary>
    public class AdminDocumentMap
    {
        /// <summary>
        /// Appended directly after the quoted table name in Insert, so it has to carry the column
        /// list and the VALUES clause, naming the p1_ to p20_ parameters that AddParameters
        /// creates.
        /// </summary>
        protected static string InsertProperties = string.Empty;

        /// <summary>
        /// Comma-separated column list used by every SELECT here. Its order must match the ordinals
        /// 0 to 20 that MapFromReader reads, because columns are read by position and not by name.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>
        /// Follows " SET " in Update and must assign columns from the p1_ to p20_ parameters that
        /// AddParameters binds.
        /// </summary>
        protected static string UpdateProperties = string.Empty;

        /// <summary>
        /// Appended to UPDATE, single-row SELECT and single-row DELETE statements. It must refer to
        /// the par_Id parameter those methods bind, and it carries its own leading whitespace
        /// because no space is inserted before it.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;

        /// <summary>
        /// Wrapped in DBManager.IQC on both sides wherever it is used. Until SetSQLs runs it is
        /// empty, so the commands would name an empty identifier.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments at once. There is no locking, so a call made while other
        /// threads are building commands can mix old and new fragments.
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
        /// Qualifies every column in SelectProperties with a table alias, for use in joined
        /// queries.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Only the separator ", " is rewritten, and the first column gets the prefix by
            // concatenation. For example, "Id, AdminId, Filename" with alias "d" becomes "d.Id,
            // d.AdminId, d.Filename". A list written as "Id,AdminId" would give "d.Id,AdminId",
            // leaving the second column unqualified.
            string postConvert = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return postConvert;
        }

        /// <summary>
        /// Writes a new row and returns the key that ExecuteInsert reports. That key is also stored
        /// back into objAdminDocument.Id, so the caller's object carries its new identity
        /// afterwards.
        /// </summary>
        public static int Insert(AdminDocument objAdminDocument)
        {
            // No parameter is bound for Id, so the key is not taken from the object. The insert
            // fragment must leave the key column to the database.
            string commandString = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;
                AddParameters(command, objAdminDocument);

                // ExecuteInsert receives the entity type along with the command, and its return
                // value becomes the object's Id before the method returns it.
                objAdminDocument.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(AdminDocument));
            }

            return objAdminDocument.Id;
        }

        /// <summary>
        /// Rewrites every mapped column of the row whose key equals objAdminDocument.Id and returns
        /// ExecuteNonQuery's affected-row count. The count is 0 when no row has that Id.
        /// </summary>
        public static int Update(AdminDocument objAdminDocument)
        {
            // There is no space between UpdateProperties and PrimaryKeyWhereClause, so one of the
            // two fragments must supply it.
            string commandString = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                // The key parameter is named par_Id, the same name Select and Delete use, so one
                // PrimaryKeyWhereClause serves all three methods.
                DbParameter parameterPK = command.CreateParameter();
                parameterPK.DbType = DbType.Int32;
                parameterPK.ParameterName = "par_Id";
                parameterPK.Value = objAdminDocument.Id;

                command.Parameters.Add(parameterPK);
                // The key parameter is added before the twenty property parameters, so the
                // collection holds par_Id first, then p1_AdminId to p20_Amount in that order.
                AddParameters(command, objAdminDocument);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Loads one row by key. It returns null when no row matches; otherwise it returns a fully
        /// mapped object.
        /// </summary>
        public static AdminDocument Select(int id)
        {
            // Shares PrimaryKeyWhereClause with Update and Delete, so the same par_Id binding
            // applies here.
            string commandString = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                DbParameter parameterPK = command.CreateParameter();
                parameterPK.DbType = DbType.Int32;
                parameterPK.ParameterName = "par_Id";
                parameterPK.Value = id;

                command.Parameters.Add(parameterPK);

                AdminDocument objAdminDocument = new();

                // SingleRow tells the provider that at most one row is wanted, which suits a
                // lookup by primary key.
                using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // Both conditions must hold before MapFromReader runs, because reading
                    // ordinals without a current row would throw.
                    if (reader.HasRows && reader.Read())
                    {
                        objAdminDocument = MapFromReader(reader);
                    }
                    else
                    {
                        // A missing row gives null rather than an empty object, so callers must
                        // check for null before using the result.
                        return null;
                    }
                }

                return objAdminDocument;
            }
        }

        /// <summary>
        /// Reads the whole table with no filter and no parameters.
        /// </summary>
        public static List<AdminDocument> SelectAll()
        {
            return SelectAll(null, null);
        }

        /// <summary>
        /// Appends cacheWhereClause as raw text after a single space and binds dbParams by name.
        /// Unlike the Where variants, it does not pass the clause through PrepareWhereClause, so
        /// the text must already be in final form, including its WHERE keyword.
        /// </summary>
        public static List<AdminDocument> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string commandString = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            // A null clause means no filter. An empty string still appends a trailing space, which
            // leaves the query unchanged.
            if (cacheWhereClause != null)
            {
                commandString += " " + cacheWhereClause;
            }

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // A null or empty parameter list is accepted and simply binds nothing.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();

                        parameter.ParameterName = dbMapParameter.Name;
                        parameter.DbType = dbMapParameter.ParamType;
                        parameter.Value = dbMapParameter.Value;
                        // Each parameter goes through PrepareParameter after its name, type and
                        // value are set and before it is added. It is passed by ref, so the helper
                        // may replace the parameter object itself.
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                command.CommandText = commandString;
                List<AdminDocument> list = [];

                using (DbDataReader reader = command.ExecuteReader())
                {
                    // The loop ends at once when there are no rows, so the result is an empty list
                    // and never null.
                    while (reader.HasRows && reader.Read())
                    {
                        AdminDocument obj = MapFromReader(reader);

                        list.Add(obj);
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Unpaged form of SlicedSelectAllWhere. It passes limit 0 and offset 0 and leaves it to
        /// AddOffsetLimitClauses to decide what zeros mean.
        /// </summary>
        public static List<AdminDocument> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Filters the table by sqlWhere, lets dbHelper add paging for limit and offset, binds
        /// dbParams by name, and maps each row in reader order.
        /// </summary>
        public static List<AdminDocument> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The clause is rewritten by the helper before it is spliced in after the table name,
            // so callers pass the helper's input form rather than final SQL.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string commandString = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // Paging is added after the WHERE text, so the filter applies before the slice is
            // taken.
            commandString = DBManager.dbHelper.AddOffsetLimitClauses(commandString, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();

                        parameter.ParameterName = dbMapParameter.Name;
                        parameter.DbType = dbMapParameter.ParamType;
                        parameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                List<AdminDocument> list = [];

                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                    {
                        AdminDocument obj = MapFromReader(reader);

                        list.Add(obj);
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Unpaged form of SlicedSelectAllCustom, with limit and offset both 0.
        /// </summary>
        public static List<AdminDocument> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Runs a complete caller-written SELECT instead of one built from the fragments. Rows
        /// still go through MapFromReader, so the statement must return the same 21 columns in the
        /// same order as SelectProperties.
        /// </summary>
        public static List<AdminDocument> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string commandString = sql;

            // The whole statement, not just a WHERE clause, is passed through PrepareWhereClause
            // before paging is added.
            commandString = DBManager.dbHelper.PrepareWhereClause(commandString);
            commandString = DBManager.dbHelper.AddOffsetLimitClauses(commandString, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();

                        parameter.ParameterName = dbMapParameter.Name;
                        parameter.DbType = dbMapParameter.ParamType;
                        parameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                List<AdminDocument> list = [];

                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                    {
                        AdminDocument obj = MapFromReader(reader);

                        list.Add(obj);
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Returns the first row matching sqlWhere, or null when none match.
        /// </summary>
        public static AdminDocument SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for a slice of limit 1 at offset 0, so at most one row should be mapped. Which
            // row comes first depends on any ORDER BY inside sqlWhere.
            List<AdminDocument> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (list != null && list.Count > 0)
            {
                return list[0];
            }

            return null;
        }

        /// <summary>
        /// Counts the rows matching sqlWhere, with the clause and parameters prepared the same way
        /// as in SlicedSelectAllWhere.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string commandString = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();

                        parameter.ParameterName = dbMapParameter.Name;
                        parameter.DbType = dbMapParameter.ParamType;
                        parameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // such as Int32 or Int64. It throws OverflowException if the count exceeds
                // Int32.MaxValue.
                int count = Convert.ToInt32(command.ExecuteScalar());

                return count;
            }
        }

        /// <summary>
        /// Deletes by objAdminDocument.Id alone; no other property of the object is read. It
        /// returns the number of rows removed, which is 0 when the Id is not present.
        /// </summary>
        public static int Delete(AdminDocument objAdminDocument)
        {
            string commandString = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                DbParameter parameterPK = command.CreateParameter();
                parameterPK.DbType = DbType.Int32;
                parameterPK.ParameterName = "par_Id";
                parameterPK.Value = objAdminDocument.Id;

                command.Parameters.Add(parameterPK);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every row matching sqlWhere and returns the affected count. Whatever text
        /// PrepareWhereClause produces is used as the whole filter, so the caller's clause decides
        /// how many rows go.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string commandString = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = commandString;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();

                        parameter.ParameterName = dbMapParameter.Name;
                        parameter.DbType = dbMapParameter.ParamType;
                        parameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                int rowsAffected = Convert.ToInt32(command.ExecuteNonQuery());

                return rowsAffected;
            }
        }

        /// <summary>
        /// Builds an AdminDocument from the reader's current row by ordinal: 0 Id through 20
        /// Amount, in the order of SelectProperties. The reader must already be positioned on a
        /// row.
        /// </summary>
        public static AdminDocument MapFromReader(DbDataReader dbReader)
        {
            AdminDocument obj = new();

            // A database NULL leaves that property as the AdminDocument constructor set it, so
            // NULL and "not read" cannot be told apart afterwards.
            if (!dbReader.IsDBNull(0))
            {
                obj.Id = dbReader.GetInt32(0);
            }

            if (!dbReader.IsDBNull(1))
            {
                obj.AdminId = dbReader.GetInt32(1);
            }

            if (!dbReader.IsDBNull(2))
            {
                // When encrypted reading is switched off, the stored bytes are not decrypted and a
                // placeholder is used instead. Objects loaded this way must not be saved back with
                // Update, because AddParameters would write the placeholder in place of the real
                // value.
                if (!DBManager.ReadEncryptedProperties)
                {
                    obj.Filename = null;
                }
                else
                {
                    object output;

                    // The column must hold a byte array. Filename is stored as the AES output of
                    // its UTF-8 bytes, the reverse of what AddParameters writes for p2_Filename.
                    byte[] bytes = Crypto.JDecryptAES((byte[])dbReader[2], DBManager.DatabaseEncryptionKey);

                    output = Encoding.UTF8.GetString(bytes); // string;

                    obj.Filename = Convert.ToString(output);
                }
            }

            if (!dbReader.IsDBNull(3))
            {
                if (!DBManager.ReadEncryptedProperties)
                {
                    obj.DocumentType = UserDocumentTitle.Unknown; // 0
                }
                else
                {
                    object output;

                    byte[] bytes = Crypto.JDecryptAES((byte[])dbReader[3], DBManager.DatabaseEncryptionKey);

                    output =

                        Encoding.UTF8.GetString(bytes);

                    // Enum columns are stored encrypted as decimal text. For example, a stored
                    // value that decrypts to the bytes of "3" becomes the string "3" and then the
                    // int 3. Text that is not an integer makes Convert.ToInt32 throw
                    // FormatException.
                    int intOutput = Convert.ToInt32(output);
                    // A C# enum cast does not check range, so any decrypted integer is accepted
                    // even if UserDocumentTitle defines no such member.
                    obj.DocumentType = (UserDocumentTitle)intOutput;
                }
            }

            if (!dbReader.IsDBNull(4))
            {
                if (!DBManager.ReadEncryptedProperties)
                {
                    obj.FileType = DocumentFileType.none; // 0
                }
                else
                {
                    object output;

                    byte[] bytes = Crypto.JDecryptAES((byte[])dbReader[4], DBManager.DatabaseEncryptionKey);

                    output =

                        Encoding.UTF8.GetString(bytes);

                    int intOutput = Convert.ToInt32(output);
                    obj.FileType = (DocumentFileType)intOutput;
                }
            }

            if (!dbReader.IsDBNull(5))
            {
                obj.Version = dbReader.GetString(5);
            }

            if (!dbReader.IsDBNull(6))
            {
                if (!DBManager.ReadEncryptedProperties)
                {
                    obj.Document = null;
                }
                else
                {
                    object output;

                    // The document body is stored as encrypted raw bytes with no text step, so the
                    // decrypted array is assigned as it is.
                    byte[] bytes = Crypto.JDecryptAES((byte[])dbReader[6], DBManager.DatabaseEncryptionKey);

                    output = bytes; // byte[]

                    obj.Document = (byte[])output;
                }
            }

            if (!dbReader.IsDBNull(7))
            {
                obj.DateAdded = dbReader.GetDateTime(7);
            }

            if (!dbReader.IsDBNull(8))
            {
                obj.DateChanged = dbReader.GetDateTime(8);
            }

            if (!dbReader.IsDBNull(9))
            {
                obj.DateCanceled = dbReader.GetDateTime(9);
            }

            if (!dbReader.IsDBNull(10))
            {
                if (!DBManager.ReadEncryptedProperties)
                {
                    obj.FileStorageType = FileStorageType.FileDatabase; // 0
                }
                else
                {
                    object output;

                    byte[] bytes = Crypto.JDecryptAES((byte[])dbReader[10], DBManager.DatabaseEncryptionKey);

                    output =

                        Encoding.UTF8.GetString(bytes);

                    int intOutput = Convert.ToInt32(output);
                    obj.FileStorageType = (FileStorageType)intOutput;
                }
            }

            if (!dbReader.IsDBNull(11))
            {
                if (!DBManager.ReadEncryptedProperties)
                {
                    obj.FileSystemLocation = null;
                }
                else
                {
                    object output;

                    byte[] bytes = Crypto.JDecryptAES((byte[])dbReader[11], DBManager.DatabaseEncryptionKey);

                    output = Encoding.UTF8.GetString(bytes); // string;

                    obj.FileSystemLocation = Convert.ToString(output);
                }
            }

            if (!dbReader.IsDBNull(12))
            {
                obj.Status = (UserDocumentStatus)dbReader.GetInt32(12);
            }

            if (!dbReader.IsDBNull(13))
            {
                if (!DBManager.ReadEncryptedProperties)
                {
                    obj.DocumentId = null;
                }
                else
                {
                    object output;

                    byte[] bytes = Crypto.JDecryptAES((byte[])dbReader[13], DBManager.DatabaseEncryptionKey);

                    output = Encoding.UTF8.GetString(bytes); // string;

                    obj.DocumentId = Convert.ToString(output);
                }
            }

            if (!dbReader.IsDBNull(14))
            {
                // The index column holds a hash that AddParameters computes, not encrypted data,
                // so it is read back without any key.
                obj.DocumentIdIndex = (byte[])dbReader[14];
            }

            if (!dbReader.IsDBNull(15))
            {
                obj.ProcessingStatus = (UserDocumentProcessingStatus)dbReader.GetInt32(15);
            }

            if (!dbReader.IsDBNull(16))
            {
                obj.DocumentDateIssued = dbReader.GetDateTime(16);
            }

            if (!dbReader.IsDBNull(17))
            {
                obj.DocumentValidFrom = dbReader.GetDateTime(17);
            }

            if (!dbReader.IsDBNull(18))
            {
                obj.DocumentValidTo = dbReader.GetDateTime(18);
            }

            if (!dbReader.IsDBNull(19))
            {
                // Plain integer column read directly, alongside the encrypted DocumentType at
                // ordinal 3. The two are written from separate properties in AddParameters and are
                // not checked against each other.
                obj.DocumentTypePlain = (UserDocumentTitle)dbReader.GetInt32(19);
            }

            if (!dbReader.IsDBNull(20))
            {
                obj.Amount = dbReader.GetDecimal(20);
            }

            return obj;
        }

        /// <summary>
        /// Binds the twenty property parameters p1_AdminId to p20_Amount for both Insert and
        /// Update. It encrypts filename, document type, file type, document, storage type, location
        /// and document id with DBManager.DatabaseEncryptionKey. Each parameter is prepared with
        /// PrepareParameter before being added, and Id is never bound here.
        /// </summary>
        public static void AddParameters(FentevoCommand command, AdminDocument objAdminDocument)
        {
            DbParameter parameterAdminId = command.CreateParameter();
            parameterAdminId.ParameterName = "p1_AdminId";
            parameterAdminId.DbType = DbType.Int32;
            parameterAdminId.Value = objAdminDocument.AdminId;
            DBManager.dbHelper.PrepareParameter(ref parameterAdminId);
            command.Parameters.Add(parameterAdminId);

            DbParameter parameterFilename = command.CreateParameter();
            parameterFilename.ParameterName = "p2_Filename";
            parameterFilename.DbType = DbType.Binary;
            // Both null and "" are written as DBNull. So an empty filename does not round-trip:
            // reading it back leaves the constructor's value.
            if (objAdminDocument.Filename != null && objAdminDocument.Filename != "")
            {
                byte[] encryptedFilename = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(objAdminDocument.Filename), DBManager.DatabaseEncryptionKey);
                parameterFilename.Value = encryptedFilename;
            }
            else
            {
                parameterFilename.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref parameterFilename);
            command.Parameters.Add(parameterFilename);

            DbParameter parameterDocumentType = command.CreateParameter();
            parameterDocumentType.ParameterName = "p3_DocumentType";
            parameterDocumentType.DbType = DbType.Binary;
            // Enum values are always encrypted, including zero. For example, a DocumentType whose
            // integer value is 3 becomes the UTF-8 bytes of "3", then AES output, matching the
            // decode in MapFromReader.
            byte[] encryptedDocumentType = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(((int)objAdminDocument.DocumentType).ToString()), DBManager.DatabaseEncryptionKey);
            parameterDocumentType.Value = encryptedDocumentType;
            DBManager.dbHelper.PrepareParameter(ref parameterDocumentType);
            command.Parameters.Add(parameterDocumentType);

            DbParameter parameterFileType = command.CreateParameter();
            parameterFileType.ParameterName = "p4_FileType";
            parameterFileType.DbType = DbType.Binary;
            byte[] encryptedFileType = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(((int)objAdminDocument.FileType).ToString()), DBManager.DatabaseEncryptionKey);
            parameterFileType.Value = encryptedFileType;
            DBManager.dbHelper.PrepareParameter(ref parameterFileType);
            command.Parameters.Add(parameterFileType);

            DbParameter parameterVersion = command.CreateParameter();
            parameterVersion.ParameterName = "p5_Version";
            parameterVersion.DbType = DbType.String;
            // Version is stored in plain text. Only null becomes DBNull; an empty string is
            // written as it is.
            if (objAdminDocument.Version != null)
            {
                parameterVersion.Value = objAdminDocument.Version;
            }
            else
            {
                parameterVersion.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref parameterVersion);
            command.Parameters.Add(parameterVersion);

            DbParameter parameterDocument = command.CreateParameter();
            parameterDocument.ParameterName = "p6_Document";
            parameterDocument.DbType = DbType.Binary;
            // An empty array is treated like null and stored as DBNull, so a zero-length document
            // reads back as the constructor's value.
            if (objAdminDocument.Document != null && objAdminDocument.Document.Length > 0)
            {
                byte[] encryptedDocument = Crypto.JEncryptAES(objAdminDocument.Document, DBManager.DatabaseEncryptionKey);
                parameterDocument.Value = encryptedDocument;
            }
            else
            {
                parameterDocument.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref parameterDocument);
            command.Parameters.Add(parameterDocument);

            DbParameter parameterDateAdded = command.CreateParameter();
            parameterDateAdded.ParameterName = "p7_DateAdded";
            // All five date parameters use DBManager.DbDateType instead of a fixed DbType, and the
            // values are passed as they are, without any null check.
            parameterDateAdded.DbType = DBManager.DbDateType;
            parameterDateAdded.Value = objAdminDocument.DateAdded;
            DBManager.dbHelper.PrepareParameter(ref parameterDateAdded);
            command.Parameters.Add(parameterDateAdded);

            DbParameter parameterDateChanged = command.CreateParameter();
            parameterDateChanged.ParameterName = "p8_DateChanged";
            parameterDateChanged.DbType = DBManager.DbDateType;
            parameterDateChanged.Value = objAdminDocument.DateChanged;
            DBManager.dbHelper.PrepareParameter(ref parameterDateChanged);
            command.Parameters.Add(parameterDateChanged);

            DbParameter parameterDateCanceled = command.CreateParameter();
            parameterDateCanceled.ParameterName = "p9_DateCanceled";
            parameterDateCanceled.DbType = DBManager.DbDateType;
            parameterDateCanceled.Value = objAdminDocument.DateCanceled;
            DBManager.dbHelper.PrepareParameter(ref parameterDateCanceled);
            command.Parameters.Add(parameterDateCanceled);

            DbParameter parameterFileStorageType = command.CreateParameter();
            parameterFileStorageType.ParameterName = "p10_FileStorageType";
            parameterFileStorageType.DbType = DbType.Binary;
            byte[] encryptedFileStorageType = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(((int)objAdminDocument.FileStorageType).ToString()), DBManager.DatabaseEncryptionKey);
            parameterFileStorageType.Value = encryptedFileStorageType;
            DBManager.dbHelper.PrepareParameter(ref parameterFileStorageType);
            command.Parameters.Add(parameterFileStorageType);

            DbParameter parameterFileSystemLocation = command.CreateParameter();
            parameterFileSystemLocation.ParameterName = "p11_FileSystemLocation";
            parameterFileSystemLocation.DbType = DbType.Binary;
            if (objAdminDocument.FileSystemLocation != null && objAdminDocument.FileSystemLocation != "")
            {
                byte[] encryptedFileSystemLocation = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(objAdminDocument.FileSystemLocation), DBManager.DatabaseEncryptionKey);
                parameterFileSystemLocation.Value = encryptedFileSystemLocation;
            }
            else
            {
                parameterFileSystemLocation.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref parameterFileSystemLocation);
            command.Parameters.Add(parameterFileSystemLocation);

            DbParameter parameterStatus = command.CreateParameter();
            parameterStatus.ParameterName = "p12_Status";
            parameterStatus.DbType = DbType.Int32;
            // The enum is assigned directly while DbType is set to Int32. The same pattern is used
            // for ProcessingStatus and DocumentTypePlain.
            parameterStatus.Value = objAdminDocument.Status;
            DBManager.dbHelper.PrepareParameter(ref parameterStatus);
            command.Parameters.Add(parameterStatus);

            DbParameter parameterDocumentId = command.CreateParameter();
            parameterDocumentId.ParameterName = "p13_DocumentId";
            parameterDocumentId.DbType = DbType.Binary;
            if (objAdminDocument.DocumentId != null && objAdminDocument.DocumentId != "")
            {
                byte[] encryptedDocumentId = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(objAdminDocument.DocumentId), DBManager.DatabaseEncryptionKey);
                parameterDocumentId.Value = encryptedDocumentId;
            }
            else
            {
                parameterDocumentId.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref parameterDocumentId);
            command.Parameters.Add(parameterDocumentId);

            DbParameter parameterDocumentIdIndex = command.CreateParameter();
            parameterDocumentIdIndex.ParameterName = "p14_DocumentIdIndex";
            parameterDocumentIdIndex.DbType = DbType.Binary;
            // Uses the same null-or-empty test as p13_DocumentId, so the index is DBNull exactly
            // when the encrypted id is DBNull.
            if (objAdminDocument.DocumentId != null && objAdminDocument.DocumentId != "")
            {
                byte[] documentIdIndex = Encoding.UTF8.GetBytes(objAdminDocument.DocumentId.ToString());
                // The hash input is the key bytes followed by the UTF-8 bytes of the id. For a key
                // of length k and the id "AB", the buffer is k+2 bytes long, with 0x41 and 0x42 in
                // the last two positions.
                byte[] password = new byte[DBManager.DatabaseEncryptionKey.Length + documentIdIndex.Length];
                Array.Copy(DBManager.DatabaseEncryptionKey, 0, password, 0, DBManager.DatabaseEncryptionKey.Length);
                Array.Copy(documentIdIndex, 0, password, DBManager.DatabaseEncryptionKey.Length, documentIdIndex.Length);

                // SHA-256 is deterministic, so the same key and DocumentId always yield the same
                // index value. A query can therefore compute the same hash and compare it against
                // DocumentIdIndex without decrypting any row.
                parameterDocumentIdIndex.Value = Hashing.SHA256Hash(password);
            }
            else
            {
                parameterDocumentIdIndex.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref parameterDocumentIdIndex);
            command.Parameters.Add(parameterDocumentIdIndex);

            DbParameter parameterProcessingStatus = command.CreateParameter();
            parameterProcessingStatus.ParameterName = "p15_ProcessingStatus";
            parameterProcessingStatus.DbType = DbType.Int32;
            parameterProcessingStatus.Value = objAdminDocument.ProcessingStatus;
            DBManager.dbHelper.PrepareParameter(ref parameterProcessingStatus);
            command.Parameters.Add(parameterProcessingStatus);

            DbParameter parameterDocumentDateIssued = command.CreateParameter();
            parameterDocumentDateIssued.ParameterName = "p16_DocumentDateIssued";
            parameterDocumentDateIssued.DbType = DBManager.DbDateType;
            parameterDocumentDateIssued.Value = objAdminDocument.DocumentDateIssued;
            DBManager.dbHelper.PrepareParameter(ref parameterDocumentDateIssued);
            command.Parameters.Add(parameterDocumentDateIssued);

            DbParameter parameterDocumentValidFrom = command.CreateParameter();
            parameterDocumentValidFrom.ParameterName = "p17_DocumentValidFrom";
            parameterDocumentValidFrom.DbType = DBManager.DbDateType;
            parameterDocumentValidFrom.Value = objAdminDocument.DocumentValidFrom;
            DBManager.dbHelper.PrepareParameter(ref parameterDocumentValidFrom);
            command.Parameters.Add(parameterDocumentValidFrom);

            DbParameter parameterDocumentValidTo = command.CreateParameter();
            parameterDocumentValidTo.ParameterName = "p18_DocumentValidTo";
            parameterDocumentValidTo.DbType = DBManager.DbDateType;
            parameterDocumentValidTo.Value = objAdminDocument.DocumentValidTo;
            DBManager.dbHelper.PrepareParameter(ref parameterDocumentValidTo);
            command.Parameters.Add(parameterDocumentValidTo);

            DbParameter parameterDocumentTypePlain = command.CreateParameter();
            parameterDocumentTypePlain.ParameterName = "p19_DocumentTypePlain";
            parameterDocumentTypePlain.DbType = DbType.Int32;
            // Written unencrypted as an integer, while p3_DocumentType holds the encrypted copy
            // that MapFromReader decodes into DocumentType.
            parameterDocumentTypePlain.Value = objAdminDocument.DocumentTypePlain;
            DBManager.dbHelper.PrepareParameter(ref parameterDocumentTypePlain);
            command.Parameters.Add(parameterDocumentTypePlain);

            DbParameter parameterAmount = command.CreateParameter();
            parameterAmount.ParameterName = "p20_Amount";
            parameterAmount.DbType = DbType.Decimal;
            // Amount is bound as DbType.Decimal with no null branch, which makes it the last
            // parameter, p20_Amount.
            parameterAmount.Value = objAdminDocument.Amount;
            DBManager.dbHelper.PrepareParameter(ref parameterAmount);
            command.Parameters.Add(parameterAmount);
        }
    }
}
