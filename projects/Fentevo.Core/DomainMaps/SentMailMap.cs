/*
 * Maps SentMail objects to and from rows of one table, using hand-built SQL text and provider
 * parameters. The SQL fragments live in static fields that every caller shares, and SetSQLs can
 * replace them as a set. Insert and Update bind their values through AddParameters, which creates
 * the 18 non-key parameters p1..p18. Every read ends in MapFromReader, which fills a SentMail by
 * column position, so the select list and the reader positions must stay in step. The filtered
 * reads, the count and the filtered delete take caller-written WHERE text and DbMapParameter
 * lists, pass them through DBManager.dbHelper, and each method creates and disposes its own
 * command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain.Mail;

namespace Fentevo.DomainMaps {

    /// <summary>
    /// The class holds no instance state: every member is static, so the SQL fragments below are
    /// shared by all callers in the process.
    /// </summary>
    public class SentMailMap {

        /// <summary>
        /// Column list and VALUES placeholders used by Insert. Each :pN_Name placeholder must match
        /// a ParameterName that AddParameters creates, which is the same name without the colon.
        /// The numbering runs from p1 to p18 in the same order as the columns, and Id is not among
        /// them.
        /// </summary>
        protected static string InsertProperties = "(Message, Status, TransferredOn, ProcessedOn, ArchivedOn, DeletedOn, CodeksUserId, PartnerId, WorkTaskId, SentDate, Sender, MailTo, MailCc, Subject, TextContent, HtmlContent, AttachmentCount, MailStoragePath) VALUES ( :p1_Message,  :p2_Status,  :p3_TransferredOn,  :p4_ProcessedOn,  :p5_ArchivedOn,  :p6_DeletedOn,  :p7_CodeksUserId,  :p8_PartnerId,  :p9_WorkTaskId,  :p10_SentDate,  :p11_Sender,  :p12_MailTo,  :p13_MailCc,  :p14_Subject,  :p15_TextContent,  :p16_HtmlContent,  :p17_AttachmentCount,  :p18_MailStoragePath)";
        /// <summary>
        /// Column list used by every SELECT built here. MapFromReader reads by position, so the
        /// order matters: Id must stay at 0, Message at 1, and so on up to MailStoragePath at 18.
        /// The setter is private, so code outside this class can change the list only through
        /// SetSQLs.
        /// </summary>
        public static string SelectProperties { get; private set; } = "Id, Message, Status, TransferredOn, ProcessedOn, ArchivedOn, DeletedOn, CodeksUserId, PartnerId, WorkTaskId, SentDate, Sender, MailTo, MailCc, Subject, TextContent, HtmlContent, AttachmentCount, MailStoragePath";
        /// <summary>
        /// SET list for Update. It reuses the same p1..p18 names as the insert text, so a single
        /// AddParameters call serves both statements.
        /// </summary>
        protected static string UpdateProperties = "Message =  :p1_Message, Status =  :p2_Status, TransferredOn =  :p3_TransferredOn, ProcessedOn =  :p4_ProcessedOn, ArchivedOn =  :p5_ArchivedOn, DeletedOn =  :p6_DeletedOn, CodeksUserId =  :p7_CodeksUserId, PartnerId =  :p8_PartnerId, WorkTaskId =  :p9_WorkTaskId, SentDate =  :p10_SentDate, Sender =  :p11_Sender, MailTo =  :p12_MailTo, MailCc =  :p13_MailCc, Subject =  :p14_Subject, TextContent =  :p15_TextContent, HtmlContent =  :p16_HtmlContent, AttachmentCount =  :p17_AttachmentCount, MailStoragePath =  :p18_MailStoragePath";
        /// <summary>
        /// Update, Select and Delete append this directly after the table name. The :par_Id
        /// placeholder binds to the par_Id parameter that each of those methods adds itself.
        /// </summary>
        protected static string PrimaryKeyWhereClause = "WHERE (Id =  :par_Id)";
        /// <summary>
        /// Wherever a statement names this table, it wraps the name in DBManager.IQC on both sides.
        /// </summary>
        protected static string TableName = "codeks_mail_sent_mails";

        /// <summary>
        /// Replaces all five SQL fragments at once, for every later call in the process. None of
        /// the values is checked. The new select list must keep the 19-column order that
        /// MapFromReader expects, and the new insert and update texts must keep the pN_ names that
        /// AddParameters binds.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName) {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// Adds the alias to each column by putting it before the first name and after every
        /// comma-space separator. Example: alias "m" gives "m.Id, m.Message, m.Status, ...". If a
        /// select list set through SetSQLs uses any other separator, such as a bare comma, only its
        /// first column gets the alias.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias) {
            string retVal = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return retVal;
        }

        #region CRUD

        /// <summary>
        /// Builds the INSERT, binds the 18 column values and runs the statement through
        /// ExecuteInsert. The int that ExecuteInsert returns is written into objSentMail.Id and
        /// also returned, so the caller's object is changed by this call.
        /// </summary>
        public static int Insert(SentMail objSentMail) {

            string sqlCommandText = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            int retValInsert;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
                command.CommandText = sqlCommandText;

                AddParameters(command, objSentMail);
                retValInsert = DBManager.dbHelper.ExecuteInsert(command, typeof(SentMail));
                objSentMail.Id = retValInsert;
            }

            return retValInsert;
        }

        /// <summary>
        /// Overwrites all 18 non-key columns of the row whose Id equals objSentMail.Id and returns
        /// the number of affected rows; zero means no row had that Id. Null fields are written as
        /// NULL rather than skipped, and so are the three id columns when their value is zero or
        /// below.
        /// </summary>
        public static int Update(SentMail objSentMail) {

            string sqlCommandText = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            int rowsAffected;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
                command.CommandText = sqlCommandText;

                // The key parameter is added first, before AddParameters appends the 18 column
                // parameters.
                DbParameter p_Id = command.CreateParameter();
                p_Id.DbType = System.Data.DbType.Int32;
                p_Id.ParameterName = "par_Id";
                p_Id.Value = objSentMail.Id;
                command.Parameters.Add(p_Id);

                AddParameters(command, objSentMail);
                rowsAffected = command.ExecuteNonQuery();
                return rowsAffected;
            }
        }

        /// <summary>
        /// Loads one row by primary key, or returns null when no row matches.
        /// </summary>
        public static SentMail Select(int id) {

            string sqlCommandText = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            // This instance is never returned as it stands. A row that is read replaces it with
            // the MapFromReader result, and a miss returns null instead.
            SentMail objSentMail = new SentMail();

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
                command.CommandText = sqlCommandText;

                DbParameter p_Id = command.CreateParameter();
                p_Id.DbType = System.Data.DbType.Int32;
                p_Id.ParameterName = "par_Id";
                p_Id.Value = id;
                command.Parameters.Add(p_Id);

                // SingleRow lets the provider stop after the first row, since the filter is on the
                // primary key.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow)) {
                    if (dbReader.HasRows && dbReader.Read())
                        objSentMail = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objSentMail;
            }
        }

        //SELECT ALL 1st version
        public static List<SentMail> SelectAll() {
            // Passes explicit nulls, so this call resolves to the two-parameter overload. A caller
            // who writes SelectAll() with no arguments lands here, because C# prefers the overload
            // that needs no defaulted arguments.
            return SelectAll(null, null);
        }
        #region SELECT ALL
        //SELECT ALL 2nd version
        public static List<SentMail> SelectAll(string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null) {
            string sqlCommandText = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            if (cacheWhereClause != null)
                sqlCommandText += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
                // Each DbMapParameter becomes one provider parameter with its name, type and value
                // copied over, and is passed through PrepareParameter before being added. A null
                // or empty list adds nothing. The same loop appears in the other filtered methods
                // below.
                if (dbParams != null && dbParams.Count > 0) {
                    foreach (DbMapParameter par in dbParams) {
                        DbParameter p = command.CreateParameter();
                        p.ParameterName = par.Name;
                        p.DbType = par.ParamType;
                        p.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref p);
                        command.Parameters.Add(p);
                    }
                }
                command.CommandText = sqlCommandText;
                List<SentMail> result = new List<SentMail>();
                using (DbDataReader dbReader = command.ExecuteReader()) {
                    // When the result is empty, the loop adds nothing and the method returns an
                    // empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        result.Add(MapFromReader(dbReader));
                }
                return result;
            }
        }

        #endregion

        /// <summary>
        /// Unsliced form: passes 0 for both limit and offset to SlicedSelectAllWhere.
        /// </summary>
        public static List<SentMail> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams) {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }
        #region WHERE
        /// <summary>
        /// The WHERE text goes through PrepareWhereClause and is appended after the table name and
        /// a space. The finished statement then goes to AddOffsetLimitClauses with the given limit
        /// and offset. SelectOneWhere calls this method with limit 1 and offset 0.
        /// </summary>
        public static List<SentMail> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset) {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommandText = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            sqlCommandText = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommandText, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
                command.CommandText = sqlCommandText;

                if (dbParams != null && dbParams.Count > 0) {
                    foreach (DbMapParameter par in dbParams) {
                        DbParameter p = command.CreateParameter();
                        p.ParameterName = par.Name;
                        p.DbType = par.ParamType;
                        p.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref p);
                        command.Parameters.Add(p);
                    }
                }
                List<SentMail> result = new List<SentMail>();
                using (DbDataReader dbReader = command.ExecuteReader()) {
                    while (dbReader.HasRows && dbReader.Read())
                        result.Add(MapFromReader(dbReader));
                }
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Unsliced form of SlicedSelectAllCustom, passing 0 for both limit and offset.
        /// </summary>
        public static List<SentMail> SelectAllCustom(string sql, List<DbMapParameter>? dbParams) {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }
        #region SQL
        /// <summary>
        /// Runs the caller's SQL as a whole statement, after PrepareWhereClause and
        /// AddOffsetLimitClauses. Each row is mapped by MapFromReader, so the query must return the
        /// 19 columns in SelectProperties order. When the table is aliased in a join,
        /// SelectPropertiesWithAlias can build that list.
        /// </summary>
        public static List<SentMail> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit, int offset) {
            string sqlCommandText = sql;
            sqlCommandText = DBManager.dbHelper.PrepareWhereClause(sqlCommandText);
            sqlCommandText = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommandText, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
                command.CommandText = sqlCommandText;

                if (dbParams != null && dbParams.Count > 0) {
                    foreach (DbMapParameter par in dbParams) {
                        DbParameter p = command.CreateParameter();
                        p.ParameterName = par.Name;
                        p.DbType = par.ParamType;
                        p.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref p);
                        command.Parameters.Add(p);
                    }
                }
                List<SentMail> result = new List<SentMail>();
                using (DbDataReader dbReader = command.ExecuteReader()) {
                    while (dbReader.HasRows && dbReader.Read())
                        result.Add(MapFromReader(dbReader));
                }
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Asks for at most one row with limit 1 and offset 0, then returns the first entry, or
        /// null when the list is empty. If sqlWhere has no ORDER BY, the database decides which row
        /// comes first.
        /// </summary>
        public static SentMail? SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams) {
            List<SentMail> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (list != null && list.Count > 0)
                return list[0];
            return null;
        }

        /// <summary>
        /// Counts the matching rows with count(*). It prepares the WHERE text and binds parameters
        /// the same way as SlicedSelectAllWhere, but applies no limit or offset.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter>? dbParams) {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommandText = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
                command.CommandText = sqlCommandText;

                if (dbParams != null && dbParams.Count > 0) {
                    foreach (DbMapParameter par in dbParams) {
                        DbParameter p = command.CreateParameter();
                        p.ParameterName = par.Name;
                        p.DbType = par.ParamType;
                        p.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref p);
                        command.Parameters.Add(p);
                    }
                }
                // Convert.ToInt32 accepts whichever numeric type the provider returns for
                // count(*), such as a 64-bit integer, and throws OverflowException if the count is
                // above int.MaxValue.
                int result = Convert.ToInt32(command.ExecuteScalar());
                return result;
            }
        }

        /// <summary>
        /// Deletes by primary key only and ignores every other field of objSentMail. Returns the
        /// number of affected rows, which is zero when no row had that Id.
        /// </summary>
        public static int Delete(SentMail objSentMail) {

            string sqlCommandText = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            int rowsAffected;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
                command.CommandText = sqlCommandText;

                DbParameter p_Id = command.CreateParameter();
                p_Id.DbType = System.Data.DbType.Int32;
                p_Id.ParameterName = "par_Id";
                p_Id.Value = objSentMail.Id;
                command.Parameters.Add(p_Id);

                rowsAffected = command.ExecuteNonQuery();
                return rowsAffected;
            }
        }

        /// <summary>
        /// Deletes every row that the prepared WHERE text matches and returns the row count that
        /// the provider reports.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams) {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommandText = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) {
                command.CommandText = sqlCommandText;

                if (dbParams != null && dbParams.Count > 0) {
                    foreach (DbMapParameter par in dbParams) {
                        DbParameter p = command.CreateParameter();
                        p.ParameterName = par.Name;
                        p.DbType = par.ParamType;
                        p.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref p);
                        command.Parameters.Add(p);
                    }
                }
                int result = Convert.ToInt32(command.ExecuteNonQuery());
                return result;
            }
        }

        #endregion

        /// <summary>
        /// Builds a SentMail from the reader's current row, reading fixed positions 0 to 18 that
        /// match SelectProperties. A NULL column is skipped, so that member keeps whatever a new
        /// SentMail starts with. The caller must already have moved the reader onto a row with
        /// Read.
        /// </summary>
        public static SentMail MapFromReader(DbDataReader dbReader) {

            SentMail objSentMail = new SentMail();

            if (!dbReader.IsDBNull(0)) objSentMail.Id = dbReader.GetInt32(0);

            // Message is taken through the indexer and cast to a byte array, rather than read with
            // a typed getter.
            if (!dbReader.IsDBNull(1)) objSentMail.Message = (byte[])dbReader[1];

            // The stored integer is cast straight to MailStatus. A number that has no named member
            // still becomes that enum value without an error.
            if (!dbReader.IsDBNull(2)) objSentMail.Status = (MailStatus)dbReader.GetInt32(2);

            if (!dbReader.IsDBNull(3)) objSentMail.TransferredOn = dbReader.GetDateTime(3);

            if (!dbReader.IsDBNull(4)) objSentMail.ProcessedOn = dbReader.GetDateTime(4);

            if (!dbReader.IsDBNull(5)) objSentMail.ArchivedOn = dbReader.GetDateTime(5);

            if (!dbReader.IsDBNull(6)) objSentMail.DeletedOn = dbReader.GetDateTime(6);

            if (!dbReader.IsDBNull(7)) objSentMail.CodeksUserId = dbReader.GetInt32(7);

            if (!dbReader.IsDBNull(8)) objSentMail.PartnerId = dbReader.GetInt32(8);

            if (!dbReader.IsDBNull(9)) objSentMail.WorkTaskId = dbReader.GetInt32(9);

            if (!dbReader.IsDBNull(10)) objSentMail.SentDate = dbReader.GetDateTime(10);

            if (!dbReader.IsDBNull(11)) objSentMail.Sender = dbReader.GetString(11);

            if (!dbReader.IsDBNull(12)) objSentMail.MailTo = dbReader.GetString(12);

            if (!dbReader.IsDBNull(13)) objSentMail.MailCc = dbReader.GetString(13);

            if (!dbReader.IsDBNull(14)) objSentMail.Subject = dbReader.GetString(14);

            if (!dbReader.IsDBNull(15)) objSentMail.TextContent = dbReader.GetString(15);

            if (!dbReader.IsDBNull(16)) objSentMail.HtmlContent = dbReader.GetString(16);

            if (!dbReader.IsDBNull(17)) objSentMail.AttachmentCount = dbReader.GetInt32(17);

            if (!dbReader.IsDBNull(18)) objSentMail.MailStoragePath = dbReader.GetString(18);

            return objSentMail;

        }

        /// <summary>
        /// Appends the parameters p1..p18 that both the insert and the update texts reference,
        /// passing each one through PrepareParameter before adding it. Null strings and a null
        /// Message become DBNull. The three id columns become DBNull when zero or below. Status,
        /// AttachmentCount and the five date columns are assigned as they are.
        /// </summary>
        public static void AddParameters(FentevoCommand command, SentMail objSentMail) {

            // par_Message
            DbParameter p1_Message = command.CreateParameter();
            p1_Message.ParameterName = "p1_Message";
            p1_Message.DbType = System.Data.DbType.Binary;

            if (objSentMail.Message != null)
                p1_Message.Value = objSentMail.Message;
            else
                p1_Message.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref p1_Message);
            command.Parameters.Add(p1_Message);

            // par_Status
            DbParameter p2_Status = command.CreateParameter();
            p2_Status.ParameterName = "p2_Status";
            p2_Status.DbType = System.Data.DbType.Int32;
            p2_Status.Value = objSentMail.Status;

            DBManager.dbHelper.PrepareParameter(ref p2_Status);
            command.Parameters.Add(p2_Status);

            // par_TransferredOn
            DbParameter p3_TransferredOn = command.CreateParameter();
            p3_TransferredOn.ParameterName = "p3_TransferredOn";
            // The date columns take their DbType from DBManager.DbDateType rather than a fixed
            // DbType, so all five follow one shared setting.
            p3_TransferredOn.DbType = DBManager.DbDateType;
            p3_TransferredOn.Value = objSentMail.TransferredOn;

            DBManager.dbHelper.PrepareParameter(ref p3_TransferredOn);
            command.Parameters.Add(p3_TransferredOn);

            // par_ProcessedOn
            DbParameter p4_ProcessedOn = command.CreateParameter();
            p4_ProcessedOn.ParameterName = "p4_ProcessedOn";
            p4_ProcessedOn.DbType = DBManager.DbDateType;
            p4_ProcessedOn.Value = objSentMail.ProcessedOn;

            DBManager.dbHelper.PrepareParameter(ref p4_ProcessedOn);
            command.Parameters.Add(p4_ProcessedOn);

            // par_ArchivedOn
            DbParameter p5_ArchivedOn = command.CreateParameter();
            p5_ArchivedOn.ParameterName = "p5_ArchivedOn";
            p5_ArchivedOn.DbType = DBManager.DbDateType;
            p5_ArchivedOn.Value = objSentMail.ArchivedOn;

            DBManager.dbHelper.PrepareParameter(ref p5_ArchivedOn);
            command.Parameters.Add(p5_ArchivedOn);

            // par_DeletedOn
            DbParameter p6_DeletedOn = command.CreateParameter();
            p6_DeletedOn.ParameterName = "p6_DeletedOn";
            p6_DeletedOn.DbType = DBManager.DbDateType;
            p6_DeletedOn.Value = objSentMail.DeletedOn;

            DBManager.dbHelper.PrepareParameter(ref p6_DeletedOn);
            command.Parameters.Add(p6_DeletedOn);

            // par_CodeksUserId
            DbParameter p7_CodeksUserId = command.CreateParameter();
            p7_CodeksUserId.ParameterName = "p7_CodeksUserId";
            p7_CodeksUserId.DbType = System.Data.DbType.Int32;

            // Ids of zero or below are stored as NULL. Example: PartnerId 0 is written as NULL and
            // PartnerId 42 as 42. When the row is read back, the NULL column is skipped and the
            // member keeps its starting value.
            if (objSentMail.CodeksUserId > 0)
                p7_CodeksUserId.Value = objSentMail.CodeksUserId;
            else
                p7_CodeksUserId.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref p7_CodeksUserId);
            command.Parameters.Add(p7_CodeksUserId);

            // par_PartnerId
            DbParameter p8_PartnerId = command.CreateParameter();
            p8_PartnerId.ParameterName = "p8_PartnerId";
            p8_PartnerId.DbType = System.Data.DbType.Int32;

            if (objSentMail.PartnerId > 0)
                p8_PartnerId.Value = objSentMail.PartnerId;
            else
                p8_PartnerId.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref p8_PartnerId);
            command.Parameters.Add(p8_PartnerId);

            // par_WorkTaskId
            DbParameter p9_WorkTaskId = command.CreateParameter();
            p9_WorkTaskId.ParameterName = "p9_WorkTaskId";
            p9_WorkTaskId.DbType = System.Data.DbType.Int32;

            if (objSentMail.WorkTaskId > 0)
                p9_WorkTaskId.Value = objSentMail.WorkTaskId;
            else
                p9_WorkTaskId.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref p9_WorkTaskId);
            command.Parameters.Add(p9_WorkTaskId);

            // par_SentDate
            DbParameter p10_SentDate = command.CreateParameter();
            p10_SentDate.ParameterName = "p10_SentDate";
            p10_SentDate.DbType = DBManager.DbDateType;
            p10_SentDate.Value = objSentMail.SentDate;

            DBManager.dbHelper.PrepareParameter(ref p10_SentDate);
            command.Parameters.Add(p10_SentDate);

            // par_Sender
            DbParameter p11_Sender = command.CreateParameter();
            p11_Sender.ParameterName = "p11_Sender";
            p11_Sender.DbType = System.Data.DbType.String;

            if (objSentMail.Sender != null)
                p11_Sender.Value = objSentMail.Sender;
            else
                p11_Sender.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref p11_Sender);
            command.Parameters.Add(p11_Sender);

            // par_MailTo
            DbParameter p12_MailTo = command.CreateParameter();
            p12_MailTo.ParameterName = "p12_MailTo";
            p12_MailTo.DbType = System.Data.DbType.String;

            if (objSentMail.MailTo != null)
                p12_MailTo.Value = objSentMail.MailTo;
            else
                p12_MailTo.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref p12_MailTo);
            command.Parameters.Add(p12_MailTo);

            // par_MailCc
            DbParameter p13_MailCc = command.CreateParameter();
            p13_MailCc.ParameterName = "p13_MailCc";
            p13_MailCc.DbType = System.Data.DbType.String;

            if (objSentMail.MailCc != null)
                p13_MailCc.Value = objSentMail.MailCc;
            else
                p13_MailCc.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref p13_MailCc);
            command.Parameters.Add(p13_MailCc);

            // par_Subject
            DbParameter p14_Subject = command.CreateParameter();
            p14_Subject.ParameterName = "p14_Subject";
            p14_Subject.DbType = System.Data.DbType.String;

            if (objSentMail.Subject != null)
                p14_Subject.Value = objSentMail.Subject;
            else
                p14_Subject.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref p14_Subject);
            command.Parameters.Add(p14_Subject);

            // par_TextContent
            DbParameter p15_TextContent = command.CreateParameter();
            p15_TextContent.ParameterName = "p15_TextContent";
            p15_TextContent.DbType = System.Data.DbType.String;

            if (objSentMail.TextContent != null)
                p15_TextContent.Value = objSentMail.TextContent;
            else
                p15_TextContent.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref p15_TextContent);
            command.Parameters.Add(p15_TextContent);

            // par_HtmlContent
            DbParameter p16_HtmlContent = command.CreateParameter();
            p16_HtmlContent.ParameterName = "p16_HtmlContent";
            p16_HtmlContent.DbType = System.Data.DbType.String;

            if (objSentMail.HtmlContent != null)
                p16_HtmlContent.Value = objSentMail.HtmlContent;
            else
                p16_HtmlContent.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref p16_HtmlContent);
            command.Parameters.Add(p16_HtmlContent);

            // par_AttachmentCount
            DbParameter p17_AttachmentCount = command.CreateParameter();
            p17_AttachmentCount.ParameterName = "p17_AttachmentCount";
            p17_AttachmentCount.DbType = System.Data.DbType.Int32;
            // AttachmentCount has no NULL mapping, so 0 is written as 0, unlike the id columns.
            p17_AttachmentCount.Value = objSentMail.AttachmentCount;

            DBManager.dbHelper.PrepareParameter(ref p17_AttachmentCount);
            command.Parameters.Add(p17_AttachmentCount);

            // par_MailStoragePath
            DbParameter p18_MailStoragePath = command.CreateParameter();
            p18_MailStoragePath.ParameterName = "p18_MailStoragePath";
            p18_MailStoragePath.DbType = System.Data.DbType.String;

            if (objSentMail.MailStoragePath != null)
                p18_MailStoragePath.Value = objSentMail.MailStoragePath;
            else
                p18_MailStoragePath.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref p18_MailStoragePath);
            command.Parameters.Add(p18_MailStoragePath);
        }
    }
}
