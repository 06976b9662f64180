/*
 * Maps UserDocument objects to rows of one database table and back, building INSERT, UPDATE,
 * SELECT, COUNT and DELETE statements by joining SQL fragments held in static fields with the
 * table name. SetSQLs fills those fragments and must run before any other method, because every
 * fragment starts as an empty string. Writes go through AddParameters, which turns each property
 * into a named parameter and encrypts several of them with DBManager.DatabaseEncryptionKey. Reads
 * go through MapFromReader, which reads columns by position and decrypts the same properties. Each
 * query method creates a FentevoCommand from DBManager.dbHelper, disposes it with using, and
 * passes caller-supplied where clauses and parameters through dbHelper helpers before running the
 * command.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// All members are static, so one set of SQL fragments is shared by every caller of this map.
    /// </summary>
    public class UserDocumentMap
    {
        /// <summary>
        /// Stores the five fragments that every other method concatenates. The select list must
        /// name columns in the order MapFromReader reads them, from ordinal 0 (Id) to 20 (Amount).
        /// The insert and update fragments must refer to the parameter names that AddParameters
        /// creates.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            UserDocumentMap.InsertProperties = insert;
            UserDocumentMap.SelectProperties = select;
            UserDocumentMap.UpdateProperties = update;
            UserDocumentMap.PrimaryKeyWhereClause = primaryKeyWhereClause;
            UserDocumentMap.TableName = tableName;
        }

        public static string SelectPropertiesWithAlias(string alias)
        {
            // Prefixes the first column and every column that follows a ", " separator; with
            // SelectProperties "Id, UserId" and alias "d" the result is "d.Id, d.UserId". A list
            // joined by a bare comma would get only its first column prefixed.
            string result = alias + "." + UserDocumentMap.SelectProperties.Replace(", ", ", " + alias + ".");
            return result;
        }

        public static int Insert(UserDocument objUserDocument)
        {
            // InsertProperties follows the closing DBManager.IQC with no space added, so the
            // fragment must supply its own spacing as well as the column and value lists.
            string text = string.Concat(new string[]
            {
                "INSERT INTO ",
                DBManager.IQC.ToString(),
                UserDocumentMap.TableName,
                DBManager.IQC.ToString(),
                UserDocumentMap.InsertProperties
            });
            using (FentevoCommand fentevoCommand = DBManager.dbHelper.CreateCommand())
            {
                fentevoCommand.CommandText = text;
                UserDocumentMap.AddParameters(fentevoCommand, objUserDocument);
                // The value returned by ExecuteInsert is written into the passed object's Id. The
                // caller's object is therefore changed, and the same id is also returned.
                objUserDocument.Id = DBManager.dbHelper.ExecuteInsert(fentevoCommand, typeof(UserDocument));
            }
            return objUserDocument.Id;
        }

        public static int Update(UserDocument objUserDocument)
        {
            // PrimaryKeyWhereClause is appended straight after UpdateProperties with no separator,
            // so the key clause must carry its own leading space.
            string text = string.Concat(new string[]
            {
                "UPDATE ",
                DBManager.IQC.ToString(),
                UserDocumentMap.TableName,
                DBManager.IQC.ToString(),
                " SET ",
                UserDocumentMap.UpdateProperties,
                UserDocumentMap.PrimaryKeyWhereClause
            });
            int result;
            using (FentevoCommand fentevoCommand = DBManager.dbHelper.CreateCommand())
            {
                fentevoCommand.CommandText = text;
                // par_Id is added before the twenty parameters from AddParameters. Select and
                // Delete use the same name with the same PrimaryKeyWhereClause, so that clause has
                // to refer to par_Id.
                DbParameter dbParameter = fentevoCommand.CreateParameter();
                dbParameter.DbType = DbType.Int32;
                dbParameter.ParameterName = "par_Id";
                dbParameter.Value = objUserDocument.Id;
                fentevoCommand.Parameters.Add(dbParameter);
                UserDocumentMap.AddParameters(fentevoCommand, objUserDocument);
                // The result is the number of rows the UPDATE changed, which is 0 when no row has
                // this Id.
                result = fentevoCommand.ExecuteNonQuery();
            }
            return result;
        }

        public static UserDocument Select(int id)
        {
            // This uses the same key clause as Update and Delete; only the id argument is bound,
            // as par_Id.
            string text = string.Concat(new string[]
            {
                "SELECT ",
                UserDocumentMap.SelectProperties,
                " FROM ",
                DBManager.IQC.ToString(),
                UserDocumentMap.TableName,
                DBManager.IQC.ToString(),
                UserDocumentMap.PrimaryKeyWhereClause
            });
            UserDocument result;
            using (FentevoCommand fentevoCommand = DBManager.dbHelper.CreateCommand())
            {
                fentevoCommand.CommandText = text;
                DbParameter dbParameter = fentevoCommand.CreateParameter();
                dbParameter.DbType = DbType.Int32;
                dbParameter.ParameterName = "par_Id";
                dbParameter.Value = id;
                fentevoCommand.Parameters.Add(dbParameter);
                UserDocument objUserDocument = new UserDocument();
                // SingleRow tells the provider that one row is expected, and at most one row is
                // read below.
                using (DbDataReader dbDataReader = fentevoCommand.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // When no row matches the id, the method returns null rather than an empty
                    // UserDocument.
                    if (!dbDataReader.HasRows || !dbDataReader.Read())
                    {
                        result = null;
                        return result;
                    }
                    objUserDocument = UserDocumentMap.MapFromReader(dbDataReader);
                }
                result = objUserDocument;
            }
            return result;
        }

        public static List<UserDocument> SelectAll()
        {
            // Passing null for both arguments makes the other overload run the bare SELECT with no
            // where clause and no parameters.
            return UserDocumentMap.SelectAll(null, null);
        }

        /// <summary>
        /// Unlike SlicedSelectAllWhere, this method appends cacheWhereClause exactly as given. It
        /// skips PrepareWhereClause and adds no offset or limit.
        /// </summary>
        public static List<UserDocument> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string text = string.Concat(new string[]
            {
                "SELECT ",
                UserDocumentMap.SelectProperties,
                " FROM ",
                DBManager.IQC.ToString(),
                UserDocumentMap.TableName,
                DBManager.IQC.ToString()
            });
            if (cacheWhereClause != null)
            {
                text = text + " " + cacheWhereClause;
            }
            List<UserDocument> result;
            using (FentevoCommand fentevoCommand = DBManager.dbHelper.CreateCommand())
            {
                // Each DbMapParameter is copied into a provider parameter (name, DbType, value)
                // and passed through PrepareParameter before being added. The same loop appears in
                // every method that accepts dbParams.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter dbParameter = fentevoCommand.CreateParameter();
                        dbParameter.ParameterName = dbMapParameter.Name;
                        dbParameter.DbType = dbMapParameter.ParamType;
                        dbParameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        fentevoCommand.Parameters.Add(dbParameter);
                    }
                }
                fentevoCommand.CommandText = text;
                List<UserDocument> list = new List<UserDocument>();
                using (DbDataReader dbDataReader = fentevoCommand.ExecuteReader())
                {
                    // An empty result gives an empty list, never null, so callers can iterate the
                    // result without a null check.
                    while (dbDataReader.HasRows && dbDataReader.Read())
                    {
                        list.Add(UserDocumentMap.MapFromReader(dbDataReader));
                    }
                }
                result = list;
            }
            return result;
        }

        public static List<UserDocument> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset; what AddOffsetLimitClauses does with zeros
            // decides how the statement ends.
            return UserDocumentMap.SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<UserDocument> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's clause is passed through PrepareWhereClause. It is then joined after
            // the quoted table name with one space between them.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string text = string.Concat(new string[]
            {
                "SELECT ",
                UserDocumentMap.SelectProperties,
                " FROM ",
                DBManager.IQC.ToString(),
                UserDocumentMap.TableName,
                DBManager.IQC.ToString(),
                " ",
                sqlWhere
            });
            // Slicing is applied to the whole statement after the where clause has been added, so
            // any offset or limit text comes last.
            text = DBManager.dbHelper.AddOffsetLimitClauses(text, limit, offset);
            List<UserDocument> result;
            using (FentevoCommand fentevoCommand = DBManager.dbHelper.CreateCommand())
            {
                fentevoCommand.CommandText = text;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter dbParameter = fentevoCommand.CreateParameter();
                        dbParameter.ParameterName = dbMapParameter.Name;
                        dbParameter.DbType = dbMapParameter.ParamType;
                        dbParameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        fentevoCommand.Parameters.Add(dbParameter);
                    }
                }
                List<UserDocument> list = new List<UserDocument>();
                using (DbDataReader dbDataReader = fentevoCommand.ExecuteReader())
                {
                    while (dbDataReader.HasRows && dbDataReader.Read())
                    {
                        list.Add(UserDocumentMap.MapFromReader(dbDataReader));
                    }
                }
                result = list;
            }
            return result;
        }

        public static List<UserDocument> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset to the sliced variant, in the same way as
            // SelectAllWhere.
            return UserDocumentMap.SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<UserDocument> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller supplies the whole statement. Each row goes through MapFromReader, so the
            // statement's column list must follow the same ordinal order as SelectProperties, from
            // 0 (Id) to 20 (Amount).
            string text = sql;
            // The full statement, not just a where clause, passes through PrepareWhereClause and
            // then AddOffsetLimitClauses.
            text = DBManager.dbHelper.PrepareWhereClause(text);
            text = DBManager.dbHelper.AddOffsetLimitClauses(text, limit, offset);
            List<UserDocument> result;
            using (FentevoCommand fentevoCommand = DBManager.dbHelper.CreateCommand())
            {
                fentevoCommand.CommandText = text;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter dbParameter = fentevoCommand.CreateParameter();
                        dbParameter.ParameterName = dbMapParameter.Name;
                        dbParameter.DbType = dbMapParameter.ParamType;
                        dbParameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        fentevoCommand.Parameters.Add(dbParameter);
                    }
                }
                List<UserDocument> list = new List<UserDocument>();
                using (DbDataReader dbDataReader = fentevoCommand.ExecuteReader())
                {
                    while (dbDataReader.HasRows && dbDataReader.Read())
                    {
                        list.Add(UserDocumentMap.MapFromReader(dbDataReader));
                    }
                }
                result = list;
            }
            return result;
        }

        public static UserDocument SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests limit 1 at offset 0 and returns the first row, or null when nothing
            // matches.
            List<UserDocument> list = UserDocumentMap.SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            UserDocument result;
            if (list != null && list.Count > 0)
            {
                result = list[0];
            }
            else
            {
                result = null;
            }
            return result;
        }

        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // The where clause is prepared and joined the same way as in SlicedSelectAllWhere, so
            // the same sqlWhere and dbParams can be used here to count that query's rows.
            string text = string.Concat(new string[]
            {
                "SELECT count(*) FROM ",
                DBManager.IQC.ToString(),
                UserDocumentMap.TableName,
                DBManager.IQC.ToString(),
                " ",
                sqlWhere
            });
            int result;
            using (FentevoCommand fentevoCommand = DBManager.dbHelper.CreateCommand())
            {
                fentevoCommand.CommandText = text;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter dbParameter = fentevoCommand.CreateParameter();
                        dbParameter.ParameterName = dbMapParameter.Name;
                        dbParameter.DbType = dbMapParameter.ParamType;
                        dbParameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        fentevoCommand.Parameters.Add(dbParameter);
                    }
                }
                // Convert.ToInt32 accepts whichever integer type the provider returns for
                // count(*); for example, a 64-bit 5 becomes the int 5.
                int num = Convert.ToInt32(fentevoCommand.ExecuteScalar());
                result = num;
            }
            return result;
        }

        /// <summary>
        /// Only the Id is read from the object; none of its other properties affect which row is
        /// deleted.
        /// </summary>
        public static int Delete(UserDocument objUserDocument)
        {
            string text = string.Concat(new string[]
            {
                "DELETE FROM ",
                DBManager.IQC.ToString(),
                UserDocumentMap.TableName,
                DBManager.IQC.ToString(),
                UserDocumentMap.PrimaryKeyWhereClause
            });
            int result;
            using (FentevoCommand fentevoCommand = DBManager.dbHelper.CreateCommand())
            {
                fentevoCommand.CommandText = text;
                DbParameter dbParameter = fentevoCommand.CreateParameter();
                dbParameter.DbType = DbType.Int32;
                dbParameter.ParameterName = "par_Id";
                dbParameter.Value = objUserDocument.Id;
                fentevoCommand.Parameters.Add(dbParameter);
                // The result is the number of rows removed, which is 0 when the id is not present.
                result = fentevoCommand.ExecuteNonQuery();
            }
            return result;
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Builds the statement the same way as Count, using DELETE FROM instead of SELECT
            // count(*). The result is the number of affected rows.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string text = string.Concat(new string[]
            {
                "DELETE FROM ",
                DBManager.IQC.ToString(),
                UserDocumentMap.TableName,
                DBManager.IQC.ToString(),
                " ",
                sqlWhere
            });
            int result;
            using (FentevoCommand fentevoCommand = DBManager.dbHelper.CreateCommand())
            {
                fentevoCommand.CommandText = text;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter dbParameter = fentevoCommand.CreateParameter();
                        dbParameter.ParameterName = dbMapParameter.Name;
                        dbParameter.DbType = dbMapParameter.ParamType;
                        dbParameter.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        fentevoCommand.Parameters.Add(dbParameter);
                    }
                }
                int num = Convert.ToInt32(fentevoCommand.ExecuteNonQuery());
                result = num;
            }
            return result;
        }

        /// <summary>
        /// Reads by ordinal, so the column order of SelectProperties, or of a custom query, decides
        /// which property each value goes into. A NULL column leaves that property at whatever
        /// UserDocument's constructor sets.
        /// </summary>
        public static UserDocument MapFromReader(DbDataReader dbReader)
        {
            UserDocument objUserDocument = new UserDocument();
            if (!dbReader.IsDBNull(0))
            {
                objUserDocument.Id = dbReader.GetInt32(0);
            }
            if (!dbReader.IsDBNull(1))
            {
                objUserDocument.UserId = dbReader.GetInt32(1);
            }
            if (!dbReader.IsDBNull(2))
            {
                // When ReadEncryptedProperties is off, encrypted columns are not decrypted. String
                // properties are set to null and enum properties to their default value, even
                // though the column has data.
                if (!DBManager.ReadEncryptedProperties)
                {
                    objUserDocument.Filename = null;
                }
                else
                {
                    // Filename is stored as encrypted UTF-8 bytes. It is decrypted with
                    // DatabaseEncryptionKey and then decoded back to text.
                    object value2 = Crypto.JDecryptAES((byte[])dbReader[2], DBManager.DatabaseEncryptionKey);
                    value2 = Encoding.UTF8.GetString((byte[])value2);
                    objUserDocument.Filename = Convert.ToString(value2);
                }
            }
            if (!dbReader.IsDBNull(3))
            {
                if (!DBManager.ReadEncryptedProperties)
                {
                    objUserDocument.DocumentType = default(UserDocumentTitle);
                }
                else
                {
                    // Enum columns hold the encrypted UTF-8 text of the integer value. The decoded
                    // string is parsed with Convert.ToInt32 and cast, so a stored "3" becomes
                    // (UserDocumentTitle)3.
                    object value3 = Crypto.JDecryptAES((byte[])dbReader[3], DBManager.DatabaseEncryptionKey);
                    value3 = Encoding.UTF8.GetString((byte[])value3);
                    objUserDocument.DocumentType = (UserDocumentTitle)Convert.ToInt32(value3);
                }
            }
            if (!dbReader.IsDBNull(4))
            {
                if (!DBManager.ReadEncryptedProperties)
                {
                    objUserDocument.FileType = default(DocumentFileType);
                }
                else
                {
                    object value4 = Crypto.JDecryptAES((byte[])dbReader[4], DBManager.DatabaseEncryptionKey);
                    value4 = Encoding.UTF8.GetString((byte[])value4);
                    objUserDocument.FileType = (DocumentFileType)Convert.ToInt32(value4);
                }
            }
            if (!dbReader.IsDBNull(5))
            {
                // Version is a plain text column and is read without decryption.
                objUserDocument.Version = dbReader.GetString(5);
            }
            if (!dbReader.IsDBNull(6))
            {
                if (!DBManager.ReadEncryptedProperties)
                {
                    objUserDocument.Document = null;
                }
                else
                {
                    // The document body is stored as encrypted raw bytes with no text step, so
                    // decryption gives the content directly.
                    object value5 = Crypto.JDecryptAES((byte[])dbReader[6], DBManager.DatabaseEncryptionKey);
                    objUserDocument.Document = (byte[])value5;
                }
            }
            if (!dbReader.IsDBNull(7))
            {
                objUserDocument.DateAdded = dbReader.GetDateTime(7);
            }
            if (!dbReader.IsDBNull(8))
            {
                objUserDocument.DateChanged = dbReader.GetDateTime(8);
            }
            if (!dbReader.IsDBNull(9))
            {
                objUserDocument.DateCanceled = dbReader.GetDateTime(9);
            }
            if (!dbReader.IsDBNull(10))
            {
                if (!DBManager.ReadEncryptedProperties)
                {
                    objUserDocument.FileStorageType = default(FileStorageType);
                }
                else
                {
                    // FileStorageType uses the same scheme as DocumentType: the integer is stored
                    // as encrypted text.
                    object value6 = Crypto.JDecryptAES((byte[])dbReader[10], DBManager.DatabaseEncryptionKey);
                    value6 = Encoding.UTF8.GetString((byte[])value6);
                    objUserDocument.FileStorageType = (FileStorageType)Convert.ToInt32(value6);
                }
            }
            if (!dbReader.IsDBNull(11))
            {
                if (!DBManager.ReadEncryptedProperties)
                {
                    objUserDocument.FileSystemLocation = null;
                }
                else
                {
                    object value7 = Crypto.JDecryptAES((byte[])dbReader[11], DBManager.DatabaseEncryptionKey);
                    value7 = Encoding.UTF8.GetString((byte[])value7);
                    objUserDocument.FileSystemLocation = Convert.ToString(value7);
                }
            }
            if (!dbReader.IsDBNull(12))
            {
                // Status is a plain integer column that is cast to the enum without decryption.
                objUserDocument.Status = (UserDocumentStatus)dbReader.GetInt32(12);
            }
            if (!dbReader.IsDBNull(13))
            {
                if (!DBManager.ReadEncryptedProperties)
                {
                    objUserDocument.DocumentId = null;
                }
                else
                {
                    object value8 = Crypto.JDecryptAES((byte[])dbReader[13], DBManager.DatabaseEncryptionKey);
                    value8 = Encoding.UTF8.GetString((byte[])value8);
                    objUserDocument.DocumentId = Convert.ToString(value8);
                }
            }
            if (!dbReader.IsDBNull(14))
            {
                // DocumentIdIndex is read as stored, not decrypted. It holds the digest that
                // AddParameters computes, not the id itself.
                objUserDocument.DocumentIdIndex = (byte[])dbReader[14];
            }
            if (!dbReader.IsDBNull(15))
            {
                objUserDocument.ProcessingStatus = (UserDocumentProcessingStatus)dbReader.GetInt32(15);
            }
            if (!dbReader.IsDBNull(16))
            {
                objUserDocument.DocumentDateIssued = dbReader.GetDateTime(16);
            }
            if (!dbReader.IsDBNull(17))
            {
                objUserDocument.DocumentValidFrom = dbReader.GetDateTime(17);
            }
            if (!dbReader.IsDBNull(18))
            {
                objUserDocument.DocumentValidTo = dbReader.GetDateTime(18);
            }
            if (!dbReader.IsDBNull(19))
            {
                // DocumentTypePlain is a separate unencrypted integer column, read independently
                // of the encrypted DocumentType at ordinal 3.
                objUserDocument.DocumentTypePlain = (UserDocumentTitle)dbReader.GetInt32(19);
            }
            if (!dbReader.IsDBNull(20))
            {
                objUserDocument.Amount = dbReader.GetDecimal(20);
            }
            return objUserDocument;
        }

        /// <summary>
        /// Adds twenty parameters in a fixed order, named p1_UserId to p20_Amount. Insert uses them
        /// on their own, while Update adds par_Id before them. Every encrypted property is sent as
        /// DbType.Binary, and each parameter passes through PrepareParameter before it is added.
        /// </summary>
        public static void AddParameters(FentevoCommand command, UserDocument objUserDocument)
        {
            DbParameter commandParameter = command.CreateParameter();
            commandParameter.ParameterName = "p1_UserId";
            commandParameter.DbType = DbType.Int32;
            commandParameter.Value = objUserDocument.UserId;
            DBManager.dbHelper.PrepareParameter(ref commandParameter);
            command.Parameters.Add(commandParameter);
            DbParameter commandParameter2 = command.CreateParameter();
            commandParameter2.ParameterName = "p2_Filename";
            commandParameter2.DbType = DbType.Binary;
            // Null and empty filenames are both written as NULL, so an empty string comes back
            // unset after a read.
            if (!string.IsNullOrEmpty(objUserDocument.Filename))
            {
                byte[] value = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(objUserDocument.Filename), DBManager.DatabaseEncryptionKey);
                commandParameter2.Value = value;
            }
            else
            {
                commandParameter2.Value = DBNull.Value;
            }
            DBManager.dbHelper.PrepareParameter(ref commandParameter2);
            command.Parameters.Add(commandParameter2);
            DbParameter commandParameter3 = command.CreateParameter();
            commandParameter3.ParameterName = "p3_DocumentType";
            commandParameter3.DbType = DbType.Binary;
            // Enum values are never written as NULL. The integer is turned into decimal text,
            // UTF-8 encoded and encrypted, so the value 3 becomes the single byte 0x33 before
            // encryption; MapFromReader reverses these steps.
            byte[] value2 = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(((int)objUserDocument.DocumentType).ToString()), DBManager.DatabaseEncryptionKey);
            commandParameter3.Value = value2;
            DBManager.dbHelper.PrepareParameter(ref commandParameter3);
            command.Parameters.Add(commandParameter3);
            DbParameter commandParameter4 = command.CreateParameter();
            commandParameter4.ParameterName = "p4_FileType";
            commandParameter4.DbType = DbType.Binary;
            byte[] value3 = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(((int)objUserDocument.FileType).ToString()), DBManager.DatabaseEncryptionKey);
            commandParameter4.Value = value3;
            DBManager.dbHelper.PrepareParameter(ref commandParameter4);
            command.Parameters.Add(commandParameter4);
            DbParameter commandParameter5 = command.CreateParameter();
            commandParameter5.ParameterName = "p5_Version";
            commandParameter5.DbType = DbType.String;
            // Version is stored as plain text. Only null is written as NULL, so an empty string is
            // stored as empty.
            if (objUserDocument.Version != null)
            {
                commandParameter5.Value = objUserDocument.Version;
            }
            else
            {
                commandParameter5.Value = DBNull.Value;
            }
            DBManager.dbHelper.PrepareParameter(ref commandParameter5);
            command.Parameters.Add(commandParameter5);
            DbParameter commandParameter6 = command.CreateParameter();
            commandParameter6.ParameterName = "p6_Document";
            commandParameter6.DbType = DbType.Binary;
            // An empty byte array is treated like null and written as NULL rather than being
            // encrypted.
            if (objUserDocument.Document != null && objUserDocument.Document.Length != 0)
            {
                byte[] value4 = Crypto.JEncryptAES(objUserDocument.Document, DBManager.DatabaseEncryptionKey);
                commandParameter6.Value = value4;
            }
            else
            {
                commandParameter6.Value = DBNull.Value;
            }
            DBManager.dbHelper.PrepareParameter(ref commandParameter6);
            command.Parameters.Add(commandParameter6);
            DbParameter commandParameter7 = command.CreateParameter();
            commandParameter7.ParameterName = "p7_DateAdded";
            // Date parameters take their DbType from DBManager.DbDateType rather than a fixed
            // type, and the values are passed as they are.
            commandParameter7.DbType = DBManager.DbDateType;
            commandParameter7.Value = objUserDocument.DateAdded;
            DBManager.dbHelper.PrepareParameter(ref commandParameter7);
            command.Parameters.Add(commandParameter7);
            DbParameter commandParameter8 = command.CreateParameter();
            commandParameter8.ParameterName = "p8_DateChanged";
            commandParameter8.DbType = DBManager.DbDateType;
            commandParameter8.Value = objUserDocument.DateChanged;
            DBManager.dbHelper.PrepareParameter(ref commandParameter8);
            command.Parameters.Add(commandParameter8);
            DbParameter commandParameter9 = command.CreateParameter();
            commandParameter9.ParameterName = "p9_DateCanceled";
            commandParameter9.DbType = DBManager.DbDateType;
            commandParameter9.Value = objUserDocument.DateCanceled;
            DBManager.dbHelper.PrepareParameter(ref commandParameter9);
            command.Parameters.Add(commandParameter9);
            DbParameter commandParameter10 = command.CreateParameter();
            commandParameter10.ParameterName = "p10_FileStorageType";
            commandParameter10.DbType = DbType.Binary;
            // FileStorageType is encrypted as decimal text, in the same way as p3 and p4.
            byte[] value5 = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(((int)objUserDocument.FileStorageType).ToString()), DBManager.DatabaseEncryptionKey);
            commandParameter10.Value = value5;
            DBManager.dbHelper.PrepareParameter(ref commandParameter10);
            command.Parameters.Add(commandParameter10);
            DbParameter commandParameter11 = command.CreateParameter();
            commandParameter11.ParameterName = "p11_FileSystemLocation";
            commandParameter11.DbType = DbType.Binary;
            // Like Filename, an empty FileSystemLocation is written as NULL.
            if (!string.IsNullOrEmpty(objUserDocument.FileSystemLocation))
            {
                byte[] value6 = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(objUserDocument.FileSystemLocation), DBManager.DatabaseEncryptionKey);
                commandParameter11.Value = value6;
            }
            else
            {
                commandParameter11.Value = DBNull.Value;
            }
            DBManager.dbHelper.PrepareParameter(ref commandParameter11);
            command.Parameters.Add(commandParameter11);
            DbParameter commandParameter12 = command.CreateParameter();
            commandParameter12.ParameterName = "p12_Status";
            commandParameter12.DbType = DbType.Int32;
            // The enum value is passed as it is, with DbType.Int32; it is not encrypted, which
            // matches how MapFromReader reads column 12.
            commandParameter12.Value = objUserDocument.Status;
            DBManager.dbHelper.PrepareParameter(ref commandParameter12);
            command.Parameters.Add(commandParameter12);
            DbParameter commandParameter13 = command.CreateParameter();
            commandParameter13.ParameterName = "p13_DocumentId";
            commandParameter13.DbType = DbType.Binary;
            if (!string.IsNullOrEmpty(objUserDocument.DocumentId))
            {
                byte[] value7 = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(objUserDocument.DocumentId), DBManager.DatabaseEncryptionKey);
                commandParameter13.Value = value7;
            }
            else
            {
                commandParameter13.Value = DBNull.Value;
            }
            DBManager.dbHelper.PrepareParameter(ref commandParameter13);
            command.Parameters.Add(commandParameter13);
            DbParameter commandParameter14 = command.CreateParameter();
            commandParameter14.ParameterName = "p14_DocumentIdIndex";
            commandParameter14.DbType = DbType.Binary;
            // The index uses the same condition as p13_DocumentId, so the index is NULL exactly
            // when the encrypted id is NULL.
            if (!string.IsNullOrEmpty(objUserDocument.DocumentId))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(objUserDocument.DocumentId.ToString());
                // The buffer holds the key followed by the UTF-8 id. With a 32-byte key and the id
                // "AB12" it is 36 bytes long, with the key at 0–31 and the id at 32–35.
                // Hashing.SHA256Hash of this buffer is stored without encryption.
                byte[] array = new byte[DBManager.DatabaseEncryptionKey.Length + bytes.Length];
                Array.Copy(DBManager.DatabaseEncryptionKey, 0, array, 0, DBManager.DatabaseEncryptionKey.Length);
                Array.Copy(bytes, 0, array, DBManager.DatabaseEncryptionKey.Length, bytes.Length);
                commandParameter14.Value = Hashing.SHA256Hash(array);
            }
            else
            {
                commandParameter14.Value = DBNull.Value;
            }
            DBManager.dbHelper.PrepareParameter(ref commandParameter14);
            command.Parameters.Add(commandParameter14);
            DbParameter commandParameter15 = command.CreateParameter();
            commandParameter15.ParameterName = "p15_ProcessingStatus";
            commandParameter15.DbType = DbType.Int32;
            // ProcessingStatus is passed as a plain integer, in the same way as Status.
            commandParameter15.Value = objUserDocument.ProcessingStatus;
            DBManager.dbHelper.PrepareParameter(ref commandParameter15);
            command.Parameters.Add(commandParameter15);
            DbParameter commandParameter16 = command.CreateParameter();
            commandParameter16.ParameterName = "p16_DocumentDateIssued";
            commandParameter16.DbType = DBManager.DbDateType;
            commandParameter16.Value = objUserDocument.DocumentDateIssued;
            DBManager.dbHelper.PrepareParameter(ref commandParameter16);
            command.Parameters.Add(commandParameter16);
            DbParameter commandParameter17 = command.CreateParameter();
            commandParameter17.ParameterName = "p17_DocumentValidFrom";
            commandParameter17.DbType = DBManager.DbDateType;
            commandParameter17.Value = objUserDocument.DocumentValidFrom;
            DBManager.dbHelper.PrepareParameter(ref commandParameter17);
            command.Parameters.Add(commandParameter17);
            DbParameter commandParameter18 = command.CreateParameter();
            commandParameter18.ParameterName = "p18_DocumentValidTo";
            commandParameter18.DbType = DBManager.DbDateType;
            commandParameter18.Value = objUserDocument.DocumentValidTo;
            DBManager.dbHelper.PrepareParameter(ref commandParameter18);
            command.Parameters.Add(commandParameter18);
            DbParameter commandParameter19 = command.CreateParameter();
            commandParameter19.ParameterName = "p19_DocumentTypePlain";
            commandParameter19.DbType = DbType.Int32;
            // DocumentTypePlain is sent as a plain integer, unlike the encrypted DocumentType in
            // p3.
            commandParameter19.Value = objUserDocument.DocumentTypePlain;
            DBManager.dbHelper.PrepareParameter(ref commandParameter19);
            command.Parameters.Add(commandParameter19);
            DbParameter commandParameter20 = command.CreateParameter();
            commandParameter20.ParameterName = "p20_Amount";
            commandParameter20.DbType = DbType.Decimal;
            commandParameter20.Value = objUserDocument.Amount;
            DBManager.dbHelper.PrepareParameter(ref commandParameter20);
            command.Parameters.Add(commandParameter20);
        }

        /// <summary>
        /// Column and value text for INSERT, placed directly after the quoted table name; only
        /// SetSQLs assigns it.
        /// </summary>
        protected static string InsertProperties = string.Empty;

        /// <summary>
        /// Column list used by every SELECT. It is public so that callers building custom queries
        /// can reuse the order MapFromReader needs, and only SetSQLs can set it.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>
        /// SET list for UPDATE; it must bind the p-prefixed names that AddParameters adds.
        /// </summary>
        protected static string UpdateProperties = string.Empty;

        /// <summary>
        /// Key condition shared by Update, Select and Delete. It is appended without a leading
        /// space and is bound through par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;

        /// <summary>
        /// Table name, placed between DBManager.IQC on both sides in every statement.
        /// </summary>
        protected static string TableName = string.Empty;
    }
}
