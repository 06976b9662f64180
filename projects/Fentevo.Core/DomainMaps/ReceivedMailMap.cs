/*
 * Maps ReceivedMail objects to and from one database table. Static methods build SQL text from
 * fragments supplied once through SetSQLs and run it through commands created by
 * DBManager.dbHelper. Every statement takes its table name, column lists and key clause from the
 * shared static fields, so SetSQLs has to run before any other call; until then each fragment is
 * an empty string. Writes go through AddParameters, which binds the eighteen non-key fields by
 * name. Every read hands each row to MapFromReader, which reads columns by position, so the
 * configured select list and any custom SQL must return columns in that order.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Fentevo.Domain;
using Fentevo.Domain.Mail;
using Fentevo.DAL;
using System;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// All members are static, so a single set of SQL fragments is shared by every caller in the
    /// process.
    /// </summary>
    public class ReceivedMailMap
    {
        #region ----- static SQLs -----
        /// <summary>
        /// Appended straight after the quoted table name in Insert, so it has to hold the whole
        /// rest of the INSERT statement.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Column list used by every SELECT built here. Its order must match the ordinals 0 to 18
        /// read in MapFromReader. It is publicly readable so other code can reuse it, with
        /// SelectPropertiesWithAlias for joins.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Placed after SET in Update. It can refer to the p1_ to p18_ names bound by
        /// AddParameters.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Key filter appended to Update, Select and Delete. Each of those binds the id under the
        /// name par_Id, which this clause is run with.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Stored unquoted; every statement wraps it in DBManager.IQC on both sides.
        /// </summary>
        protected static string TableName = string.Empty;



        /// <summary>
        /// Values are stored without any check and apply to every later call in the process.
        /// </summary>
        public static void SetSQLs(
            string insert,
            string select,
            string update,
            string primaryKeyWhereClause,
            string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }



        // JOIN esetén szükséges lehet Alias megadása, mert csak a 'SelectProperties'-re van rákérdezés
        public static string SelectPropertiesWithAlias(string alias)
        {
            // The first column gets the prefix directly, and each later one gets it by rewriting
            // every ", " separator. With alias "m" and SelectProperties "Id, Message, Status", the
            // result is "m.Id, m.Message, m.Status". A column that follows a comma with no space
            // after it is not prefixed.
            string str = alias + '.' + SelectProperties.Replace(", ", ", " + alias + ".");

            return str;
        }
        #endregion




        /// <summary>
        /// Binds the field parameters and runs the statement through ExecuteInsert. The key it
        /// returns is written back into objReceivedMail.Id, so the caller's object carries its new
        /// id after the call, and the same value is returned.
        /// </summary>
        public static int Insert(ReceivedMail objReceivedMail)
        {
            string strSql =
                "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC +
                InsertProperties;

            using(var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSql;

                AddParameters(command, objReceivedMail);

                // ExecuteInsert also receives the entity type. Its result overwrites any Id the
                // object held before.
                objReceivedMail.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ReceivedMail));
            }

            return objReceivedMail.Id;
        }



        /// <summary>
        /// Updates the row whose key equals objReceivedMail.Id and returns the affected-row count
        /// from ExecuteNonQuery, which is 0 when no row has that key.
        /// </summary>
        public static int Update(ReceivedMail objReceivedMail)
        {
            string strSql =
                "UPDATE " + DBManager.IQC + TableName + DBManager.IQC +
                " SET " + UpdateProperties +
                PrimaryKeyWhereClause;

            using(var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSql;

                // The key is bound first under par_Id and the field parameters follow. Id is not
                // among the parameters AddParameters adds, so this is the only place it enters the
                // statement.
                DbParameter oPar99 = command.CreateParameter();
                oPar99.DbType = DbType.Int32;
                oPar99.ParameterName = "par_Id";
                oPar99.Value = objReceivedMail.Id;
                command.Parameters.Add(oPar99);

                AddParameters(command, objReceivedMail);

                return command.ExecuteNonQuery();
            }
        }



        /// <summary>
        /// Reads one row by key. Returns null when no row matches; otherwise returns the mapped
        /// object.
        /// </summary>
        public static ReceivedMail Select(int id)
        {
            string strSql =
                "SELECT " + SelectProperties +
                " FROM " + DBManager.IQC + TableName + DBManager.IQC +
                PrimaryKeyWhereClause;

            using(var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSql;

                DbParameter oPar1 = command.CreateParameter();
                oPar1.DbType = DbType.Int32;
                oPar1.ParameterName = "par_Id";
                oPar1.Value = id;
                command.Parameters.Add(oPar1);

                // This instance is either replaced by MapFromReader's result or discarded when
                // null is returned.
                ReceivedMail objReceivedMail = new ReceivedMail();

                // SingleRow asks the provider for just one row, matching the single Read below.
                using(var dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if(dbReader.HasRows && dbReader.Read())
                    {
                        objReceivedMail = MapFromReader(dbReader);
                    }
                    else
                    {
                        return null;
                    }
                }

                return objReceivedMail;
            }
        }



        #region ----- AFFIX -----

        // Caching
        public static List<ReceivedMail> SelectAll()
        {
            // Passes the nulls explicitly. A bare SelectAll() call resolves to this parameterless
            // overload rather than the optional-parameter one, so this delegation does not call
            // itself.
            return SelectAll(null, null);
        }
        /// <summary>
        /// Loads every row, or only the rows matching cacheWhereClause when one is given. Unlike
        /// the other filtered queries, the clause is appended as written, without
        /// PrepareWhereClause, so a filter has to bring its own WHERE keyword.
        /// </summary>
        public static List<ReceivedMail> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string strSql =
                "SELECT " + SelectProperties +
                " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if(cacheWhereClause != null)
            {
                strSql += " " + cacheWhereClause;
            }

            using(var command = DBManager.dbHelper.CreateCommand())
            {

                // Each DbMapParameter becomes a provider parameter. It is passed by reference to
                // PrepareParameter so dbHelper can alter or replace it before it is added. A null
                // or empty list adds nothing.
                if(dbParams != null && dbParams.Count > 0)
                {
                    foreach(var item in dbParams)
                    {
                        DbParameter oPar11 = command.CreateParameter();
                        oPar11.ParameterName = item.Name;
                        oPar11.DbType = item.ParamType;
                        oPar11.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref oPar11);
                        command.Parameters.Add(oPar11);
                    }
                }

                command.CommandText = strSql;

                List<ReceivedMail> list = new List<ReceivedMail>();

                using(var dbReader = command.ExecuteReader())
                {
                    // HasRows is checked on each pass, but Read is what ends the loop once rows
                    // run out. An empty result gives an empty list, never null.
                    while(dbReader.HasRows && dbReader.Read())
                    {
                        list.Add(MapFromReader(dbReader));
                    }
                }

                return list;
            }
        }



        /// <summary>
        /// Delegates with limit and offset both 0, so every matching row comes back.
        /// </summary>
        public static List<ReceivedMail> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // "limit 0" == nem limitáljuk
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Returns a slice of matching rows. sqlWhere goes through PrepareWhereClause before it is
        /// appended after the quoted table name. AddOffsetLimitClauses then receives the whole
        /// statement; for example, limit 10 with offset 20 asks dbHelper for ten rows after
        /// skipping twenty.
        /// </summary>
        public static List<ReceivedMail> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string strSql =
                "SELECT " + SelectProperties +
                " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " +
                sqlWhere;

            // Only if there is a limit set
            strSql = DBManager.dbHelper.AddOffsetLimitClauses(strSql, limit, offset);

            using(var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSql;

                // Parameter handling is the same as in SelectAll: each item is converted, prepared
                // by reference and added, and a null or empty list adds none.
                if(dbParams != null && dbParams.Count > 0)
                {
                    foreach(var item in dbParams)
                    {
                        DbParameter oPar11 = command.CreateParameter();
                        oPar11.ParameterName = item.Name;
                        oPar11.DbType = item.ParamType;
                        oPar11.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref oPar11);
                        command.Parameters.Add(oPar11);
                    }
                }

                List<ReceivedMail> list = new List<ReceivedMail>();

                using(var dbReader = command.ExecuteReader())
                {
                    while(dbReader.HasRows && dbReader.Read())
                    {
                        // Each row is mapped by ordinal, so the select list must keep the order
                        // MapFromReader expects.
                        list.Add(MapFromReader(dbReader));
                    }
                }

                return list;
            }
        }



        /// <summary>
        /// Runs caller-written SQL with no limit; the slice variant below describes what the
        /// statement must return.
        /// </summary>
        public static List<ReceivedMail> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            // "limit 0" == nem limitáljuk
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Takes a complete statement rather than a filter. It still passes through
        /// PrepareWhereClause and then AddOffsetLimitClauses, and nothing from SelectProperties or
        /// TableName is added. Rows are mapped by ordinal, so the statement must return Id first
        /// and MailStoragePath nineteenth, as MapFromReader reads them.
        /// </summary>
        public static List<ReceivedMail> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string strSql = sql;
            strSql = DBManager.dbHelper.PrepareWhereClause(strSql);
            strSql = DBManager.dbHelper.AddOffsetLimitClauses(strSql, limit, offset);

            using(var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSql;

                if(dbParams != null && dbParams.Count > 0)
                {
                    foreach(var item in dbParams)
                    {
                        DbParameter oPar11 = command.CreateParameter();
                        oPar11.ParameterName = item.Name;
                        oPar11.DbType = item.ParamType;
                        oPar11.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref oPar11);
                        command.Parameters.Add(oPar11);
                    }
                }

                List<ReceivedMail> list = new List<ReceivedMail>();

                using(var dbReader = command.ExecuteReader())
                {
                    while(dbReader.HasRows && dbReader.Read())
                    {
                        list.Add(MapFromReader(dbReader));
                    }
                }

                return list;
            }
        }



        /// <summary>
        /// Requests one row with limit 1 and offset 0 and returns it, or null when nothing matches.
        /// Unless sqlWhere orders the rows, the database decides which matching row comes back.
        /// </summary>
        public static ReceivedMail SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<ReceivedMail> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if(list != null && list.Count > 0)
            {
                return list[0];
            }
            else
            {
                return null;
            }
        }



        /// <summary>
        /// Counts matching rows with count(*), using the same where-clause preparation and
        /// parameter binding as SlicedSelectAllWhere. No rows are mapped.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string strSql =
                "SELECT count(*)" +
                " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " +
                sqlWhere;

            using(var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSql;

                if(dbParams != null && dbParams.Count > 0)
                {
                    foreach(var item in dbParams)
                    {
                        DbParameter oPar11 = command.CreateParameter();
                        oPar11.ParameterName = item.Name;
                        oPar11.DbType = item.ParamType;
                        oPar11.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref oPar11);
                        command.Parameters.Add(oPar11);
                    }
                }

                // Convert.ToInt32 turns whichever numeric type the provider returns for count(*)
                // into an int.
                int count = Convert.ToInt32(command.ExecuteScalar());

                return count;
            }
        }



        /// <summary>
        /// Only objReceivedMail.Id is read. Returns the affected-row count, which is 0 when no row
        /// had that key.
        /// </summary>
        public static int Delete(ReceivedMail objReceivedMail)
        {
            string strSql =
                "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC +
                PrimaryKeyWhereClause;

            using(var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSql;

                // Bound as par_Id, the name PrimaryKeyWhereClause is run with in Select and Update
                // as well.
                DbParameter oPar99 = command.CreateParameter();
                oPar99.DbType = DbType.Int32;
                oPar99.ParameterName = "par_Id";
                oPar99.Value = objReceivedMail.Id;
                command.Parameters.Add(oPar99);

                return command.ExecuteNonQuery();
            }
        }



        /// <summary>
        /// Deletes the rows matched by the prepared where clause and returns how many were removed.
        /// The clause is prepared and the parameters are bound the same way as in
        /// SlicedSelectAllWhere.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string strSql =
                "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " +
                sqlWhere;

            using(var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSql;

                if(dbParams != null && dbParams.Count > 0)
                {
                    foreach(var item in dbParams)
                    {
                        DbParameter oPar11 = command.CreateParameter();
                        oPar11.ParameterName = item.Name;
                        oPar11.DbType = item.ParamType;
                        oPar11.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref oPar11);
                        command.Parameters.Add(oPar11);
                    }
                }

                int result = Convert.ToInt32(command.ExecuteNonQuery());

                return result;
            }
        }

        #endregion




        /// <summary>
        /// Builds a ReceivedMail from the reader's current row, reading columns by position rather
        /// than by name. The caller must already have called Read. A NULL column leaves the
        /// property at the value new ReceivedMail() gave it.
        /// </summary>
        public static ReceivedMail MapFromReader(DbDataReader dbReader)
        {
            var item = new ReceivedMail();

            if(!dbReader.IsDBNull(0)) item.Id = dbReader.GetInt32(0); // Id;
            // The binary column is read through the indexer and cast, so the provider must return
            // it as a byte array.
            if(!dbReader.IsDBNull(1)) item.Message = (byte[])dbReader[1]; // Message
            // The stored integer is cast to MailStatus without a range check, so a number that
            // matches no enum member is kept as it is.
            if(!dbReader.IsDBNull(2)) item.Status = (MailStatus)dbReader.GetInt32(2); // Status;
            if(!dbReader.IsDBNull(3)) item.TransferredOn = dbReader.GetDateTime(3); // TransferredOn
            if(!dbReader.IsDBNull(4)) item.ProcessedOn = dbReader.GetDateTime(4); // ProcessedOn
            if(!dbReader.IsDBNull(5)) item.ArchivedOn = dbReader.GetDateTime(5); // ArchivedOn
            if(!dbReader.IsDBNull(6)) item.DeletedOn = dbReader.GetDateTime(6); // DeletedOn
            if(!dbReader.IsDBNull(7)) item.CodeksUserId = dbReader.GetInt32(7); // CodeksUserId
            if(!dbReader.IsDBNull(8)) item.PartnerId = dbReader.GetInt32(8); // PartnerId
            if(!dbReader.IsDBNull(9)) item.WorkTaskId = dbReader.GetInt32(9); // WorkTaskId
            if(!dbReader.IsDBNull(10)) item.SentDate = dbReader.GetDateTime(10); // SentDate
            if(!dbReader.IsDBNull(11)) item.Sender = dbReader.GetString(11); // Sender
            if(!dbReader.IsDBNull(12)) item.MailTo = dbReader.GetString(12); // MailTo
            if(!dbReader.IsDBNull(13)) item.MailCc = dbReader.GetString(13); // MailCc
            if(!dbReader.IsDBNull(14)) item.Subject = dbReader.GetString(14); // Subject
            if(!dbReader.IsDBNull(15)) item.TextContent = dbReader.GetString(15); // TextContent
            if(!dbReader.IsDBNull(16)) item.HtmlContent = dbReader.GetString(16); // HtmlContent
            // Column 17 fills AttachmentCount, paired with the p17_AttachmentCount parameter on
            // the write side.
            if(!dbReader.IsDBNull(17)) item.AttachmentCount = dbReader.GetInt32(17); // Attachments
            if(!dbReader.IsDBNull(18)) item.MailStoragePath = dbReader.GetString(18); // MailStoragePath

            return item;
        }



        /// <summary>
        /// Adds the eighteen non-key parameters, p1_Message to p18_MailStoragePath, for both Insert
        /// and Update, each passed through PrepareParameter. Null references become DBNull, and the
        /// three ids become DBNull when they are not positive. Dates, Status and AttachmentCount
        /// are bound as they are.
        /// </summary>
        public static void AddParameters(FentevoCommand command, ReceivedMail objReceivedMail)
        {
            /* Message             */
            DbParameter oPar11 = command.CreateParameter();
            oPar11.ParameterName = "p1_Message";
            oPar11.DbType = DbType.Binary;
            // Only a null array becomes DBNull; an empty array is passed unchanged.
            if(objReceivedMail.Message != null)
                oPar11.Value = objReceivedMail.Message;
            else
                oPar11.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref oPar11);
            command.Parameters.Add(oPar11);

            /* Status              */
            DbParameter oPar12 = command.CreateParameter();
            oPar12.ParameterName = "p2_Status";
            oPar12.DbType = DbType.Int32;
            // Status goes in as the enum value itself under DbType Int32, the same integer form
            // MapFromReader casts back.
            oPar12.Value = objReceivedMail.Status;
            DBManager.dbHelper.PrepareParameter(ref oPar12);
            command.Parameters.Add(oPar12);

            /* TransferredOn       */
            DbParameter oPar13 = command.CreateParameter();
            oPar13.ParameterName = "p3_TransferredOn";
            // Every date parameter takes its type from the shared DBManager.DbDateType setting.
            // The value is assigned without a null check.
            oPar13.DbType = DBManager.DbDateType;
            oPar13.Value = objReceivedMail.TransferredOn;
            DBManager.dbHelper.PrepareParameter(ref oPar13);
            command.Parameters.Add(oPar13);

            /* ProcessedOn         */
            DbParameter oPar14 = command.CreateParameter();
            oPar14.ParameterName = "p4_ProcessedOn";
            oPar14.DbType = DBManager.DbDateType;
            oPar14.Value = objReceivedMail.ProcessedOn;
            DBManager.dbHelper.PrepareParameter(ref oPar14);
            command.Parameters.Add(oPar14);

            /* ArchivedOn          */
            DbParameter oPar15 = command.CreateParameter();
            oPar15.ParameterName = "p5_ArchivedOn";
            oPar15.DbType = DBManager.DbDateType;
            oPar15.Value = objReceivedMail.ArchivedOn;
            DBManager.dbHelper.PrepareParameter(ref oPar15);
            command.Parameters.Add(oPar15);

            /* DeletedOn           */
            DbParameter oPar16 = command.CreateParameter();
            oPar16.ParameterName = "p6_DeletedOn";
            oPar16.DbType = DBManager.DbDateType;
            oPar16.Value = objReceivedMail.DeletedOn;
            DBManager.dbHelper.PrepareParameter(ref oPar16);
            command.Parameters.Add(oPar16);

            /* CodeksUserId        */
            DbParameter oPar17 = command.CreateParameter();
            oPar17.ParameterName = "p7_CodeksUserId";
            oPar17.DbType = DbType.Int32;
            // Zero or negative ids are written as NULL: a CodeksUserId of 0 stores NULL, and 42
            // stores 42. When read back, NULL leaves the property at its default.
            if(objReceivedMail.CodeksUserId > 0)
                oPar17.Value = objReceivedMail.CodeksUserId;
            else
                oPar17.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref oPar17);
            command.Parameters.Add(oPar17);

            /* PartnerId           */
            DbParameter oPar18 = command.CreateParameter();
            oPar18.ParameterName = "p8_PartnerId";
            oPar18.DbType = DbType.Int32;
            // Same rule as CodeksUserId: a positive PartnerId is stored, anything else becomes
            // NULL.
            if(objReceivedMail.PartnerId > 0)
                oPar18.Value = objReceivedMail.PartnerId;
            else
                oPar18.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref oPar18);
            command.Parameters.Add(oPar18);

            /* WorkTaskId          */
            DbParameter oPar19 = command.CreateParameter();
            oPar19.ParameterName = "p9_WorkTaskId";
            oPar19.DbType = DbType.Int32;
            // Same positive-or-NULL rule as the other two ids.
            if(objReceivedMail.WorkTaskId > 0)
                oPar19.Value = objReceivedMail.WorkTaskId;
            else
                oPar19.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref oPar19);
            command.Parameters.Add(oPar19);

            /* SentDate            */
            DbParameter oPar10 = command.CreateParameter();
            oPar10.ParameterName = "p10_SentDate";
            oPar10.DbType = DBManager.DbDateType;
            // Bound without a null check, like the other date fields.
            oPar10.Value = objReceivedMail.SentDate;
            DBManager.dbHelper.PrepareParameter(ref oPar10);
            command.Parameters.Add(oPar10);

            /* Sender              */
            DbParameter oPar111 = command.CreateParameter();
            oPar111.ParameterName = "p11_Sender";
            oPar111.DbType = DbType.String;
            // A string becomes NULL only when the reference is null; the code passes an empty
            // string unchanged.
            if(objReceivedMail.Sender != null)
                oPar111.Value = objReceivedMail.Sender;
            else
                oPar111.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref oPar111);
            command.Parameters.Add(oPar111);

            /* MailTo              */
            DbParameter oPar12_1 = command.CreateParameter();
            oPar12_1.ParameterName = "p12_MailTo";
            oPar12_1.DbType = DbType.String;
            if(objReceivedMail.MailTo != null)
                oPar12_1.Value = objReceivedMail.MailTo;
            else
                oPar12_1.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref oPar12_1);
            command.Parameters.Add(oPar12_1);

            /* MailCc              */
            DbParameter oPar13_1 = command.CreateParameter();
            oPar13_1.ParameterName = "p13_MailCc";
            oPar13_1.DbType = DbType.String;
            if(objReceivedMail.MailCc != null)
                oPar13_1.Value = objReceivedMail.MailCc;
            else
                oPar13_1.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref oPar13_1);
            command.Parameters.Add(oPar13_1);

            /* Subject             */
            DbParameter oPar14_1 = command.CreateParameter();
            oPar14_1.ParameterName = "p14_Subject";
            oPar14_1.DbType = DbType.String;
            if(objReceivedMail.Subject != null)
                oPar14_1.Value = objReceivedMail.Subject;
            else
                oPar14_1.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref oPar14_1);
            command.Parameters.Add(oPar14_1);

            /* TextContent         */
            DbParameter oPar15_1 = command.CreateParameter();
            oPar15_1.ParameterName = "p15_TextContent";
            oPar15_1.DbType = DbType.String;
            if(objReceivedMail.TextContent != null)
                oPar15_1.Value = objReceivedMail.TextContent;
            else
                oPar15_1.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref oPar15_1);
            command.Parameters.Add(oPar15_1);

            /* HtmlContent         */
            DbParameter oPar16_1 = command.CreateParameter();
            oPar16_1.ParameterName = "p16_HtmlContent";
            oPar16_1.DbType = DbType.String;
            if(objReceivedMail.HtmlContent != null)
                oPar16_1.Value = objReceivedMail.HtmlContent;
            else
                oPar16_1.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref oPar16_1);
            command.Parameters.Add(oPar16_1);

            /* AttachmentCount     */
            DbParameter oPar17_1 = command.CreateParameter();
            oPar17_1.ParameterName = "p17_AttachmentCount";
            oPar17_1.DbType = DbType.Int32;
            // Always bound, including 0, unlike the ids above.
            oPar17_1.Value = objReceivedMail.AttachmentCount;
            DBManager.dbHelper.PrepareParameter(ref oPar17_1);
            command.Parameters.Add(oPar17_1);

            /* MailStoragePath     */
            DbParameter oPar18_1 = command.CreateParameter();
            oPar18_1.ParameterName = "p18_MailStoragePath";
            oPar18_1.DbType = DbType.String;
            // Last of the eighteen parameters; its p18_ name pairs with column 18 in
            // MapFromReader.
            if(objReceivedMail.MailStoragePath != null)
                oPar18_1.Value = objReceivedMail.MailStoragePath;
            else
                oPar18_1.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref oPar18_1);
            command.Parameters.Add(oPar18_1);
        }
    }
}
