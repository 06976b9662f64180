/*
 * Maps SentMailAttachment objects (a sent-mail id, a content id, a file name, a MIME type and
 * binary content) to and from one database table, building SQL text around stored fragments.
 * SetSQLs fills static fields that every statement reads, so it must run before the first query;
 * before that the fragments are empty. Writes bind five values through AddParameters, which turns
 * null strings, null content and a non-positive SentMailId into database NULL. Reads copy six
 * columns by position through MapFromReader. Each method opens its own command from
 * DBManager.dbHelper and disposes it, along with its reader, before returning.
 */
using Fentevo.DAL;
using Fentevo.Domain.Mail;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Apart from its empty constructor, the class holds only static state. The fragments set by
    /// SetSQLs are therefore shared by every caller, and a later call replaces them for all of
    /// them.
    /// </summary>
    public class SentMailAttachmentMap
    {
        /// <summary>The SQLs needed to CRUD SentMailAttachment</summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>The SQLs needed to CRUD SentMailAttachment</summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>The SQLs needed to CRUD SentMailAttachment</summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>The SQLs needed to CRUD SentMailAttachment</summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>The SQLs needed to CRUD SentMailAttachment</summary>
        protected static string TableName = string.Empty;

        /// <summary>Set the SQLs needed to CRUD SentMailAttachment</summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            // Each argument is stored as passed, with no check. Concatenation later treats a null
            // as empty, but a null select list would make SelectPropertiesWithAlias throw when it
            // calls Replace.
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// Converts a string with ", " separated column names into a string with ", [alias]" separated column names 
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Example: with SelectProperties "Id, SentMailId, FileName" and alias "a", the result
            // is "a.Id, a.SentMailId, a.FileName". A list separated by bare commas would get the
            // alias only on its first column.
            string props = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return props;
        }

        /// <summary>Apply SQL INSERT statement for SentMailAttachment</summary>
        /// <param name="objSentMailAttachment">The SentMailAttachment instance</param>
        /// <returns>the new Id</returns>
        public static int Insert(SentMailAttachment objSentMailAttachment)
        {
            // prepare the INSERT statement
            string strSQL = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            // execute the INSERT statement
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // The statement is INSERT INTO, the table name between IQC marks, and then
                // InsertProperties with nothing between. That fragment carries its own spacing,
                // column list and values part, and its placeholders must match the p1 to p5 names
                // bound next.
                command.CommandText = strSQL;
                AddParameters(command, objSentMailAttachment);

                // make sure the Id will get the new value
                objSentMailAttachment.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(SentMailAttachment));
            }
            // Returns the same Id that was written into the caller's object, so after Insert the
            // instance can be passed on to Update or Delete.
            return objSentMailAttachment.Id;
        }

        /// <summary>Apply SQL UPDATE statement for SentMailAttachment</summary>
        /// <param name="objSentMailAttachment">The SentMailAttachment instance</param>
        /// <returns>number of affected rows</returns>
        public static int Update(SentMailAttachment objSentMailAttachment)
        {
            // prepare the UPDATE statement
            string strSQL = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            // execute the UPDATE statement
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // UpdateProperties and PrimaryKeyWhereClause are joined with no separator, so the
                // key fragment needs its own leading space.
                command.CommandText = strSQL;

                // add primary key parameters
                DbParameter parId = command.CreateParameter();
                // par_Id is bound before the value parameters, so it comes first in the
                // collection, followed by p1_SentMailId to p5_Content. It is set directly and not
                // sent through PrepareParameter.
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objSentMailAttachment.Id;
                command.Parameters.Add(parId);

                AddParameters(command, objSentMailAttachment);
                // The affected-row count is returned as is; 0 means no row carried this Id.
                int affectedRows = command.ExecuteNonQuery();
                return affectedRows;
            }
        }

        /// <summary>Apply SQL SELECT statement of the PRIMARY KEY for SentMailAttachment</summary>
        /// <param name="id">The primary key value</param>
        /// <returns>the newly created SentMailAttachment instance</returns>
        public static SentMailAttachment Select(int id)
        {
            // prepare the SELECT statement
            string strSQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            // Execute the SELECT statement
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Shares the par_Id name and PrimaryKeyWhereClause with Update and Delete, so one
                // key fragment fits all three statements.
                command.CommandText = strSQL;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = id;
                command.Parameters.Add(parId);

                SentMailAttachment objSentMailAttachment = new SentMailAttachment();
                // SingleRow limits the read to one row. A miss makes the method return null
                // instead of the placeholder created just above; otherwise MapFromReader replaces
                // that placeholder.
                using (var dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        objSentMailAttachment = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objSentMailAttachment;
            }
        }

        /// <summary>SELECTs all rows from SentMailAttachment table</summary>
        /// <returns>list of SentMailAttachment instances</returns>
        public static List<SentMailAttachment> SelectAll()
        {
            // Calls the two-parameter overload explicitly. A call with no arguments from elsewhere
            // lands here, because C# prefers the overload that needs no default values, so this
            // method does not call itself.
            return SelectAll(null, null);
        }

        /// <summary>SELECTs all rows from SentMailAttachment table</summary>
        /// <param name="cacheWhereClause">Optional clause appended to the statement</param>
        /// <param name="dbParams">Optional parameters of the clause</param>
        /// <returns>list of SentMailAttachment instances</returns>
        public static List<SentMailAttachment> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            // There is no Deleted filter in this map, so the optional clause, appended after one
            // space, is the only restriction. When it is null, the whole table is read.
            string strSQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if (cacheWhereClause != null)
                strSQL += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Each DbMapParameter is copied into a provider parameter and passed through
                // PrepareParameter. A null or empty list adds none.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }
                // CommandText is assigned after the parameters are added, which works because
                // nothing runs until ExecuteReader.
                command.CommandText = strSQL;

                // Rows are mapped one by one in reader order, and no rows gives an empty list
                // rather than null.
                List<SentMailAttachment> aList = new List<SentMailAttachment>();
                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        aList.Add(MapFromReader(dbReader));
                }
                return aList;
            }
        }

        /// <summary>SELECTs some rows from SentMailAttachment table</summary>
        /// <returns>list of SentMailAttachment instances</returns>
        public static List<SentMailAttachment> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Delegates with limit 0 and offset 0, leaving it to AddOffsetLimitClauses to decide
            // what those zeros do.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>SELECTs a limited number of rows from SentMailAttachment table</summary>
        /// <returns>list of SentMailAttachment instances</returns>
        public static List<SentMailAttachment> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's where text is reshaped by PrepareWhereClause and then placed after the
            // table name and one space. Only the complete statement goes to AddOffsetLimitClauses.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string strSQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            strSQL = DBManager.dbHelper.AddOffsetLimitClauses(strSQL, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }

                // An empty result gives an empty list, so callers can iterate without a null
                // check.
                List<SentMailAttachment> aList = new List<SentMailAttachment>();
                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        aList.Add(MapFromReader(dbReader));
                }
                return aList;
            }
        }

        /// <summary>SELECTs some rows from SentMailAttachment table</summary>
        /// <returns>list of SentMailAttachment instances</returns>
        public static List<SentMailAttachment> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>SELECTs a limited number of rows from SentMailAttachment table</summary>
        /// <returns>list of SentMailAttachment instances</returns>
        public static List<SentMailAttachment> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // sql is the caller's own full statement; it still goes through PrepareWhereClause and
            // then gets paging. Because MapFromReader reads by position, the statement must return
            // Id, SentMailId, ContentId, FileName, MimeType and Content as columns 0 to 5, with
            // Content as binary.
            string strSQL = sql;

            strSQL = DBManager.dbHelper.PrepareWhereClause(strSQL);
            strSQL = DBManager.dbHelper.AddOffsetLimitClauses(strSQL, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }

                List<SentMailAttachment> aList = new List<SentMailAttachment>();
                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        aList.Add(MapFromReader(dbReader));
                }
                return aList;
            }
        }

        /// <summary>SELECTs one row from SentMailAttachment table</summary>
        /// <returns>SentMailAttachment instance</returns>
        public static SentMailAttachment SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests at most one row through limit 1 and offset 0, then returns that row, or
            // null when nothing matched.
            List<SentMailAttachment> aList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (aList != null && aList.Count > 0)
                return aList[0];
            else
                return null;
        }

        /// <summary>Counts SentMailAttachment rows from database</summary>
        /// <returns>Number of matching rows in SentMailAttachment table</returns>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Builds SELECT count(*) over the prepared where text with no paging. The scalar is
            // converted to int, and Convert.ToInt32 would give 0 for a null result.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string strSQL = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }
                int count = Convert.ToInt32(command.ExecuteScalar());
                return count;
            }
        }

        /// <summary>Delete SentMailAttachment instance from database</summary>
        /// <param name="objSentMailAttachment">The SentMailAttachment instance</param>
        /// <returns>number of affected rows</returns>
        public static int Delete(SentMailAttachment objSentMailAttachment)
        {
            // prepare the DELETE statement
            string strSQL = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            // execute the DELETE statement
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Only Id is read from the object. The row with that key is removed, and the
                // affected-row count is returned, 0 when none matched.
                command.CommandText = strSQL;

                // add primary key parameters
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objSentMailAttachment.Id;
                command.Parameters.Add(parId);

                int affectedRows = command.ExecuteNonQuery();
                return affectedRows;
            }
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Removes every row that the prepared where text matches, binding the caller's
            // parameters first. ExecuteNonQuery already returns an int, so Convert.ToInt32 leaves
            // the count unchanged.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string strSQL = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // execute the DELETE statement
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }
                int count = Convert.ToInt32(command.ExecuteNonQuery());
                return count;
            }
        }

        public static SentMailAttachment MapFromReader(DbDataReader dbReader)
        {
            // Reads columns 0 to 5 by position. A NULL column is skipped, so that property keeps
            // whatever new SentMailAttachment() gave it.
            SentMailAttachment objSentMailAttachment = new SentMailAttachment();
            if (!dbReader.IsDBNull(0))
                objSentMailAttachment.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objSentMailAttachment.SentMailId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2))
                objSentMailAttachment.ContentId = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3))
                objSentMailAttachment.FileName = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4))
                objSentMailAttachment.MimeType = dbReader.GetString(4);
            // The indexer returns the raw object, which is cast to byte[]. The provider has to
            // deliver the binary column as a byte array, or the cast throws InvalidCastException.
            if (!dbReader.IsDBNull(5))
                objSentMailAttachment.Content = (byte[])dbReader[5];
            return objSentMailAttachment;
        }

        /// <summary>
        /// Binds five values, p1_SentMailId to p5_Content, in that order, each passed through
        /// PrepareParameter. Id is never bound here: Insert gets its key back from ExecuteInsert,
        /// and Update adds par_Id itself.
        /// </summary>
        public static void AddParameters(FentevoCommand command, SentMailAttachment objSentMailAttachment)
        {
            // the INSERT and UPDATE statement parameters must be set in the order treated by DataAccessLayer!!!
            DbParameter parSentMailId = command.CreateParameter();
            parSentMailId.ParameterName = "p1_SentMailId";
            parSentMailId.DbType = DbType.Int32;
            // A SentMailId of 0 or below is written as NULL, so 0 is stored as NULL while 42 is
            // stored as 42. A row read back with NULL there skips the SentMailId assignment in
            // MapFromReader.
            if (objSentMailAttachment.SentMailId > 0)
                parSentMailId.Value = objSentMailAttachment.SentMailId;
            else
                parSentMailId.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parSentMailId);
            command.Parameters.Add(parSentMailId);
            DbParameter parContentId = command.CreateParameter();
            parContentId.ParameterName = "p2_ContentId";
            parContentId.DbType = DbType.String;
            // Only null becomes DBNull; an empty string is sent as an empty string, so null and
            // empty stay distinct in the table.
            if (objSentMailAttachment.ContentId != null)
                parContentId.Value = objSentMailAttachment.ContentId;
            else
                parContentId.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parContentId);
            command.Parameters.Add(parContentId);
            DbParameter parFileName = command.CreateParameter();
            parFileName.ParameterName = "p3_FileName";
            parFileName.DbType = DbType.String;
            // Same rule as ContentId: a null file name becomes DBNull, and any other string,
            // including an empty one, is sent as is.
            if (objSentMailAttachment.FileName != null)
                parFileName.Value = objSentMailAttachment.FileName;
            else
                parFileName.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parFileName);
            command.Parameters.Add(parFileName);
            DbParameter parMimeType = command.CreateParameter();
            parMimeType.ParameterName = "p4_MimeType";
            parMimeType.DbType = DbType.String;
            // A null MIME type is stored as NULL, which MapFromReader later skips, leaving the
            // property at its default.
            if (objSentMailAttachment.MimeType != null)
                parMimeType.Value = objSentMailAttachment.MimeType;
            else
                parMimeType.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parMimeType);
            command.Parameters.Add(parMimeType);
            DbParameter parContent = command.CreateParameter();
            parContent.ParameterName = "p5_Content";
            parContent.DbType = DbType.Binary;
            // Content is bound as Binary, and a null array becomes DBNull, while an empty array is
            // sent as a zero-length value rather than NULL.
            if (objSentMailAttachment.Content != null)
                parContent.Value = objSentMailAttachment.Content;
            else
                parContent.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parContent);
            command.Parameters.Add(parContent);
        }

        /// <summary>
        /// The public constructor sets nothing, since every other member is static.
        /// </summary>
        public SentMailAttachmentMap() { }
    }
}
