using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain.Crm;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Mapper class for the WorkTaskMessage domain object
    /// </summary>
    public class WorkTaskMessageMap
    {
        /// <summary>
        /// These SQL fragments are static and empty until SetSQLs runs, so every query built before
        /// that call has no column list, table name or key clause. They are shared by every caller
        /// in the process.
        /// </summary>
        protected static string InsertProperties = String.Empty;
        public static string SelectProperties { get; private set; } = String.Empty;
        protected static string UpdateProperties = String.Empty;
        protected static string PrimaryKeyWhereClause = String.Empty;
        protected static string TableName = String.Empty;

        /// <summary>
        /// Sets all the needed SQLs.
        /// IMPORTANT - the SQLs must not have all the characters in the SQL_Identifiers_Characters dictionary.
        /// Use the standard variants.
        /// </summary>
        /// <param name="insert">PartNumber, PartName</param>
        /// <param name="select">ID, PartNumber, PartName</param>
        /// <param name="update">PartNumber = @par_PartNumber, PartName = @par_PartName</param>
        /// <param name="primaryKeyWhereClause">WHERE ID = #par_Id</param>
        /// <param name="tableName">Product</param>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            // Each fragment is stored exactly as given. The query builders append InsertProperties
            // and PrimaryKeyWhereClause directly after the quoted table name with no separator, so
            // those two must carry their own leading space.
            WorkTaskMessageMap.InsertProperties = insert;
            WorkTaskMessageMap.SelectProperties = select;
            WorkTaskMessageMap.UpdateProperties = update;
            WorkTaskMessageMap.PrimaryKeyWhereClause = primaryKeyWhereClause;
            WorkTaskMessageMap.TableName = tableName;
        }

        /// <summary>
        /// Prepares properties for a Select query with a given alias (prepends the alias to all the column names)
        /// IMPORTANT - the typical class standard Select SQL properties string is not prepared with the aliases. Every time we want to use an alias - we must prepare the string with this function.
        /// </summary>
        /// <param name="alias">the alias that is to be prepended to all the needed table column names.</param>
        /// <returns>the SelectProperties - like list of column names for select, but with all column names prefixed with the specified alias.</returns>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // get the special Select properties string, with aliases
            var alialionedProps = alias + "." + WorkTaskMessageMap.SelectProperties.Replace(", ", ", " + alias + ".");
            // Only ", " separators receive the alias. For example, alias "m" and SelectProperties
            // "Id, WorkTaskId, Type" give "m.Id, m.WorkTaskId, m.Type". A list separated by ","
            // with no space would get the alias on its first column only.
            return alialionedProps;
        }

        /// <summary>
        /// Insert a new row in a table WorkTaskMessage
        /// </summary>
        /// <param name="objWorkTaskMessage">A WorkTaskMessage will values for all fields</param>
        /// <returns>Object ID of the inserted row</returns>
        public static int Insert(WorkTaskMessage objWorkTaskMessage)
        {
            // InsertProperties follows the closing identifier quote with nothing between them, so
            // it must contain the column list and the VALUES part referring to the p1_ to p14_
            // parameter names from AddParameters.
            string sql =
                @"INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // Every column parameter is added, including Type, Created, DeletedOn and
                // AttachmentCount, which are sent even at their default values.
                AddParameters(command, objWorkTaskMessage);

                // The key returned by ExecuteInsert is written back into the object as well as
                // returned, so the caller's instance holds its new Id afterwards.
                objWorkTaskMessage.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkTaskMessage));
            }

            return objWorkTaskMessage.Id;
        }

        /// <summary>
        /// Updates a row in a table WorkTaskMessage
        /// </summary>
        /// <param name="objWorkTaskMessage">A WorkTaskMessage will non-default values for the needed fields</param>
        /// <returns>Number of affected rows</returns>
        public static int Update(WorkTaskMessage objWorkTaskMessage)
        {
            // UpdateProperties goes after " SET " and PrimaryKeyWhereClause is appended straight
            // after it. The key clause must begin with a space and name par_Id.
            string sql =
                @"UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // par_Id is added before the column parameters. AddParameters adds no Id
                // parameter, so without this one the key clause would have nothing to bind to.
                DbParameter dbParam = command.CreateParameter();
                dbParam.DbType = DbType.Int32;
                dbParam.ParameterName = "par_Id";

                dbParam.Value = objWorkTaskMessage.Id;

                command.Parameters.Add(dbParam);
                AddParameters(command, objWorkTaskMessage);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Retrieves a WorkTaskMessage
        /// </summary>
        /// <param name="id">Primary Key</param>
        /// <returns>The found WorkTaskMessage (or null)</returns>
        public static WorkTaskMessage Select(int id)
        {
            // PrimaryKeyWhereClause is appended straight after the quoted table name and must
            // supply its own leading space and the par_Id placeholder.
            string sql =
                @"SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter dbParam = command.CreateParameter();
                dbParam.DbType = DbType.Int32;
                dbParam.ParameterName = "par_Id";
                dbParam.Value = id;
                command.Parameters.Add(dbParam);

                // This instance is discarded when a row is found and never returned when none is,
                // so the method returns either a mapped row or null, never an empty object.
                WorkTaskMessage objWorkTaskMessage = new WorkTaskMessage();

                // SingleRow tells the provider that only the first row is needed. Any further
                // matches for the key are ignored.
                using (DbDataReader dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows == true && dbReader.Read())
                        objWorkTaskMessage = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objWorkTaskMessage;
            }
        }

        /// <summary>
        /// Retrieves all WorkTaskMessages
        /// </summary>
        /// <returns>A list of WorkTaskMessage</returns>
        public static List<WorkTaskMessage> SelectAll()
        {
            // Passing nulls produces an unfiltered SELECT over the whole table with no limit.
            return SelectAll(null, null);
        }


        /// <summary>
        /// Retrieves all WorkTaskMessages WHERE certain fields
        /// </summary>
        /// <param name="cacheWhereClause">appended to the WHERE clause</param>
        /// <param name="dbParams">positions of the gaps should match the cacheWhereClause ordering</param>
        /// <returns>A list of WorkTaskMessage</returns>
        public static List<WorkTaskMessage> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            // Unlike the Where, Custom and Count methods, this overload does not pass the clause
            // through PrepareWhereClause. Its clause and parameter names must already be in the
            // current provider's form.
            string sql = @"SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            // A null clause adds nothing. Any non-null clause is appended after a space, so it
            // must include its own WHERE keyword.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                // Parameters are bound by name, so their order in dbParams does not affect
                // binding. Each one is still passed through PrepareParameter for the current
                // provider.
                if (dbParams is not null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        var myParam = command.CreateParameter();
                        myParam.ParameterName = param.Name;
                        myParam.DbType = param.ParamType;
                        myParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref myParam);
                        command.Parameters.Add(myParam);
                    }
                }

                command.CommandText = sql;

                List<WorkTaskMessage> retCollection = new List<WorkTaskMessage>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // When the reader has no rows, the list comes back empty, never null.
                    while (dbReader.HasRows == true && dbReader.Read())
                    {
                        retCollection.Add(MapFromReader(dbReader));
                    }
                }

                return retCollection;
            }
        }

        /// <summary>
        /// Retrieves all WorkTaskMessages WHERE certain fields.
        /// PostgreSQL specifics -
        ///     1) use "#par" instead of "@par"
        ///     2) the parameter names should be specified!
        ///     3) the indexes don't matter, parameters are added with their names!
        /// </summary>
        /// <param name="sqlWhere">appended to the WHERE clause</param>
        /// <param name="dbParams">positions of the gaps should match the cacheWhereClause ordering</param>
        /// <returns>A list of WorkTaskMessage</returns>
        public static List<WorkTaskMessage> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // calls the sliced version with no slice
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Retrieves a limited list of WorkTaskMessages WHERE certain fields.
        /// mySQL, PostgreSQL and SqlServer specifics -
        ///     1) use "#par" instead of "@par"
        ///     2) the parameter names should be specified!
        ///     3) the indexes don't matter, parameters are added with their names!
        /// </summary>
        /// <param name="sqlWhere">appended to the WHERE clause</param>
        /// <param name="dbParams">positions of the gaps should match the cacheWhereClause ordering</param>
        /// <param name="limit">Any number above 0 caps the number of records in the result.</param>
        /// <param name="offset">A non-zero causes the result to start from the given record ordering (start from 1!)</param>
        /// <returns>A list of WorkTaskMessage</returns>
        public static List<WorkTaskMessage> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams,
            int limit, int offset)
        {
            // override the clause with the appropriate identifiers
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // The prepared clause follows a single space and must hold its own WHERE keyword. An
            // empty clause selects the whole table.
            string sql = @"SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // Paging is added after the WHERE text, so sqlWhere must not contain its own limit or
            // offset. A limit of 0 adds no cap; SelectAllWhere relies on this by passing 0, 0.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams is not null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        var myParam = command.CreateParameter();
                        myParam.ParameterName = param.Name;
                        myParam.DbType = param.ParamType;
                        myParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref myParam);
                        command.Parameters.Add(myParam);
                    }
                }

                List<WorkTaskMessage> retCollection = new List<WorkTaskMessage>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows == true && dbReader.Read())
                    {
                        retCollection.Add(MapFromReader(dbReader));
                    }
                }

                return retCollection;
            }
        }
        /// <summary>
        /// Retrieves all WorkTaskMessages - with just a plain SQL. Useful for more complex operations, for example selecting only some Fields from
        /// multiple joined tables...
        /// </summary>
        /// <param name="sql">The Full SQL WITH identifiers! e.g. :Email.Id = :WorkTaskMessage.Id ...</param>
        /// <param name="dbParams">positions of the gaps should match the cacheWhereClause ordering</param>
        /// <returns>A list of WorkTaskMessage</returns>
        public static List<WorkTaskMessage> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            // calls the sliced version with no slice
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Retrieves a limited list of WorkTaskMessages - with just a plain SQL. Useful for more complex operations, for example selecting only some Fields from
        /// multiple joined tables...
        /// mySQL, PostgreSQL and SqlServer specifics -
        ///     1) use "#par" instead of "@par"
        ///     2) the parameter names should be specified!
        ///     3) the indexes don't matter, parameters are added with their names!
        /// </summary>
        /// <param name="sql">The Full SQL query, WITH placed identifiers! e.g. :Email.Id = :WorkTaskMessage.Id ...</param>
        /// <param name="dbParams">positions of the gaps should match the cacheWhereClause ordering</param>
        /// <param name="limit">Any number above 0 caps the number of records in the result.</param>
        /// <param name="offset">A non-zero causes the result to start from the given record ordering (start from 1!)</param>
        /// <returns>A list of WorkTaskMessage</returns>
        public static List<WorkTaskMessage> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams,
            int limit, int offset)
        {
            // Here the caller supplies the whole statement, including the select list.
            // MapFromReader still reads columns by position 0 to 14, so the statement must return
            // them in that same order.
            string executableSql = sql;
            executableSql = DBManager.dbHelper.PrepareWhereClause(executableSql);
            // Paging is appended to the end of the caller's statement, so the statement must end
            // where a limit or offset clause can legally follow.
            executableSql = DBManager.dbHelper.AddOffsetLimitClauses(executableSql, limit, offset);

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = executableSql;

                if (dbParams is not null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        var myParam = command.CreateParameter();
                        myParam.ParameterName = param.Name;
                        myParam.DbType = param.ParamType;
                        myParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref myParam);
                        command.Parameters.Add(myParam);
                    }
                }

                List<WorkTaskMessage> retCollection = new List<WorkTaskMessage>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows == true && dbReader.Read())
                    {
                        retCollection.Add(MapFromReader(dbReader));
                    }
                }

                return retCollection;
            }
        }

        /// <summary>
        /// Retrieves the first WorkTaskMessage WHERE sqlWhere condition is met.
        /// PostgreSQL specifics -
        ///     1) use "#par" instead of "@par"
        ///     2) the parameter names should be specified!
        ///     3) the indexes don't matter, parameters are added with their names!
        /// </summary>
        /// <param name="sqlWhere">appended to the WHERE clause</param>
        /// <param name="dbParams">positions of the gaps should match the cacheWhereClause ordering</param>
        /// <returns>The first WorkTaskMessage found - or null;</returns>
        public static WorkTaskMessage SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // A limit of 1 with offset 0 asks the database for at most one row. Without an ORDER
            // BY in sqlWhere, which row comes first depends on the database.
            List<WorkTaskMessage> foundObjects = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            // SlicedSelectAllWhere always returns a list, so an empty list is the no-match case,
            // and it yields null.
            if (foundObjects is not null && foundObjects.Count > 0)
                return foundObjects[0];

            return null;
        }

        /// <summary>
        /// Returns the count of WorkTaskMessages WHERE certain fields.
        /// PostgreSQL specifics -
        ///     1) use "#par" instead of "@par"
        ///     2) the parameter names should be specified!
        ///     3) the indexes don't matter, parameters are added with their names!
        /// </summary>
        /// <param name="sqlWhere">appended to the WHERE clause</param>
        /// <param name="dbParams">positions of the gaps should match the cacheWhereClause ordering</param>
        /// <returns>The number of matching WorkTaskMessages</returns>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // override the clause with the appropriate identifiers
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // The count uses the same prepared clause as the select methods, so the same sqlWhere
            // and parameters give matching counts.
            string sql = @"SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        var myParam = command.CreateParameter();
                        myParam.ParameterName = param.Name;
                        myParam.DbType = param.ParamType;
                        myParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref myParam);
                        command.Parameters.Add(myParam);
                    }
                }

                // Providers return count(*) as different numeric types. Convert.ToInt32 accepts
                // any of them, but throws when the count exceeds Int32.MaxValue.
                int cnt = Convert.ToInt32(command.ExecuteScalar());

                return cnt;
            }
        }

        /// <summary>
        /// Delete the row in the DB coresponding to the WorkTaskMessage
        /// </summary>
        /// <param name="objWorkTaskMessage">Object with the primary key set</param>
        /// <returns>Number of rows affected</returns>
        public static int Delete(WorkTaskMessage objWorkTaskMessage)
        {
            // The row is chosen only by Id through PrimaryKeyWhereClause. The method returns 0
            // when no row has that key.
            string sql = @"DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter dbParam = command.CreateParameter();
                dbParam.DbType = DbType.Int32;
                dbParam.ParameterName = "par_Id";
                dbParam.Value = objWorkTaskMessage.Id;
                command.Parameters.Add(dbParam);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Delete all rows coresponding to the WHERE clause and DbParams.
        /// PostgreSQL specifics -
        ///     1) use "#par" instead of "@par"
        ///     2) the parameter names should be specified!
        ///     3) the indexes don't matter, parameters are added with their names!
        /// </summary>
        /// <param name="sqlWhere">WHERE clause - can have dbParameters in it (sequential indexing, starting from zero)</param>
        /// <param name="dbParams">parameters - corresponding (by index) to the gaps in the WHERE clause</param>
        /// <returns>Number of rows affected</returns>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // override the dummy #par identifiers with the appropriate ones for the current DB Provider
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // An empty sqlWhere produces DELETE with no condition, which removes every row in the
            // table.
            string sql = @"DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        var myParam = command.CreateParameter();
                        myParam.ParameterName = param.Name;
                        myParam.DbType = param.ParamType;
                        myParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref myParam);
                        command.Parameters.Add(myParam);
                    }
                }

                // ExecuteNonQuery already returns an int. The result is the number of rows
                // deleted, as counted by the provider.
                int affectedRows = Convert.ToInt32(command.ExecuteNonQuery());

                return affectedRows;
            }
        }

        /// <summary>
        /// Maps a WorkTaskMessage from the SELECT sql (used for all Selects)
        /// </summary>
        /// <param name="dbReader"></param>
        /// <returns></returns>
        public static WorkTaskMessage MapFromReader(DbDataReader dbReader)
        {
            // Columns are read by position, not by name. SelectProperties must list them in
            // exactly this order: 0 Id, 1 WorkTaskId, 2 Type, and so on up to 14 AttachmentCount.
            // Inserting or reordering a column shifts every later field.
            WorkTaskMessage objWorkTaskMessage = new WorkTaskMessage();

            // A NULL column leaves the property at its default, so a NULL key or count reads back
            // as 0 and a NULL string as null.
            if (!dbReader.IsDBNull(0))
                objWorkTaskMessage.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objWorkTaskMessage.WorkTaskId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2))
                objWorkTaskMessage.Type = (WorkTaskMessageType)dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3))
                objWorkTaskMessage.EmailMessageId = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4))
                objWorkTaskMessage.EmailSubject = dbReader.GetString(4);
            if (!dbReader.IsDBNull(5))
                objWorkTaskMessage.UserId = dbReader.GetInt32(5);
            if (!dbReader.IsDBNull(6))
                objWorkTaskMessage.PartnerContactId = dbReader.GetInt32(6);
            if (!dbReader.IsDBNull(7))
                objWorkTaskMessage.FromEmailAddress = dbReader.GetString(7);
            if (!dbReader.IsDBNull(8))
                objWorkTaskMessage.FromEmailSender = dbReader.GetString(8);
            if (!dbReader.IsDBNull(9))
                objWorkTaskMessage.RecordedTimeId = dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10))
                objWorkTaskMessage.EmailRecipients = dbReader.GetString(10);
            if (!dbReader.IsDBNull(11))
                objWorkTaskMessage.Created = dbReader.GetDateTime(11);
            if (!dbReader.IsDBNull(12))
                objWorkTaskMessage.DeletedOn = dbReader.GetDateTime(12);
            if (!dbReader.IsDBNull(13))
                objWorkTaskMessage.Content = dbReader.GetString(13);
            if (!dbReader.IsDBNull(14))
                objWorkTaskMessage.AttachmentCount = dbReader.GetInt32(14);

            return objWorkTaskMessage;
        }

        /// <summary>
        /// Prepares all the WorkTaskMessage fields as Parameters
        /// </summary>
        /// <param name="command"></param>
        /// <param name="objWorkTaskMessage"></param>
        public static void AddParameters(FentevoCommand command, WorkTaskMessage objWorkTaskMessage)
        {
            // Parameter names here must match the placeholders in InsertProperties and
            // UpdateProperties. The numeric prefixes keep each name unique.
            DbParameter dbParamWorkTaskId = command.CreateParameter();
            dbParamWorkTaskId.ParameterName = "p1_WorkTaskId";
            dbParamWorkTaskId.DbType = DbType.Int32;

            // A key of 0 or below is written as NULL rather than 0, so an unset reference stores
            // no link.
            if (objWorkTaskMessage.WorkTaskId > 0)
                dbParamWorkTaskId.Value = objWorkTaskMessage.WorkTaskId;
            else
                dbParamWorkTaskId.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref dbParamWorkTaskId);
            command.Parameters.Add(dbParamWorkTaskId);

            DbParameter dbParamType = command.CreateParameter();
            dbParamType.ParameterName = "p2_Type";
            dbParamType.DbType = DbType.Int32;

            // Type is always sent, even at its default value. It is passed as the enum value with
            // DbType Int32, and the provider converts it.
            dbParamType.Value = objWorkTaskMessage.Type;

            DBManager.dbHelper.PrepareParameter(ref dbParamType);
            command.Parameters.Add(dbParamType);

            DbParameter dbParamEmailMessageId = command.CreateParameter();
            dbParamEmailMessageId.ParameterName = "p3_EmailMessageId";
            dbParamEmailMessageId.DbType = DbType.String;

            // A null string becomes DBNull. An empty string is sent as an empty string, not as
            // NULL.
            if (objWorkTaskMessage.EmailMessageId != null)
                dbParamEmailMessageId.Value = objWorkTaskMessage.EmailMessageId;
            else
                dbParamEmailMessageId.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref dbParamEmailMessageId);
            command.Parameters.Add(dbParamEmailMessageId);

            DbParameter dbParamEmailSubject = command.CreateParameter();
            dbParamEmailSubject.ParameterName = "p4_EmailSubject";
            dbParamEmailSubject.DbType = DbType.String;

            if (objWorkTaskMessage.EmailSubject != null)
                dbParamEmailSubject.Value = objWorkTaskMessage.EmailSubject;
            else
                dbParamEmailSubject.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref dbParamEmailSubject);
            command.Parameters.Add(dbParamEmailSubject);

            DbParameter dbParamUserId = command.CreateParameter();
            dbParamUserId.ParameterName = "p5_UserId";
            dbParamUserId.DbType = DbType.Int32;

            if (objWorkTaskMessage.UserId > 0)
                dbParamUserId.Value = objWorkTaskMessage.UserId;
            else
                dbParamUserId.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref dbParamUserId);
            command.Parameters.Add(dbParamUserId);

            DbParameter dbParamPartnerContactId = command.CreateParameter();
            dbParamPartnerContactId.ParameterName = "p6_PartnerContactId";
            dbParamPartnerContactId.DbType = DbType.Int32;

            if (objWorkTaskMessage.PartnerContactId > 0)
                dbParamPartnerContactId.Value = objWorkTaskMessage.PartnerContactId;
            else
                dbParamPartnerContactId.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref dbParamPartnerContactId);
            command.Parameters.Add(dbParamPartnerContactId);

            DbParameter dbParamFromEmailAddress = command.CreateParameter();
            dbParamFromEmailAddress.ParameterName = "p7_FromEmailAddress";
            dbParamFromEmailAddress.DbType = DbType.String;

            if (objWorkTaskMessage.FromEmailAddress != null)
                dbParamFromEmailAddress.Value = objWorkTaskMessage.FromEmailAddress;
            else
                dbParamFromEmailAddress.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref dbParamFromEmailAddress);
            command.Parameters.Add(dbParamFromEmailAddress);

            DbParameter dbParamFromEmailSender = command.CreateParameter();
            dbParamFromEmailSender.ParameterName = "p8_FromEmailSender";
            dbParamFromEmailSender.DbType = DbType.String;

            if (objWorkTaskMessage.FromEmailSender != null)
                dbParamFromEmailSender.Value = objWorkTaskMessage.FromEmailSender;
            else
                dbParamFromEmailSender.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref dbParamFromEmailSender);
            command.Parameters.Add(dbParamFromEmailSender);

            DbParameter dbParamRecordedTimeId = command.CreateParameter();
            dbParamRecordedTimeId.ParameterName = "p9_RecordedTimeId";
            dbParamRecordedTimeId.DbType = DbType.Int32;

            if (objWorkTaskMessage.RecordedTimeId > 0)
                dbParamRecordedTimeId.Value = objWorkTaskMessage.RecordedTimeId;
            else
                dbParamRecordedTimeId.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref dbParamRecordedTimeId);
            command.Parameters.Add(dbParamRecordedTimeId);

            DbParameter dbParamEmailRecipients = command.CreateParameter();
            dbParamEmailRecipients.ParameterName = "p10_EmailRecipients";
            dbParamEmailRecipients.DbType = DbType.String;

            if (objWorkTaskMessage.EmailRecipients != null)
                dbParamEmailRecipients.Value = objWorkTaskMessage.EmailRecipients;
            else
                dbParamEmailRecipients.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref dbParamEmailRecipients);
            command.Parameters.Add(dbParamEmailRecipients);

            DbParameter dbParamCreated = command.CreateParameter();
            dbParamCreated.ParameterName = "p11_Created";
            // Dates use the provider-specific date type from DBManager rather than a fixed DbType.
            dbParamCreated.DbType = DBManager.DbDateType;

            // Created is always sent with no default-to-NULL check, unlike the key columns.
            dbParamCreated.Value = objWorkTaskMessage.Created;

            DBManager.dbHelper.PrepareParameter(ref dbParamCreated);
            command.Parameters.Add(dbParamCreated);

            DbParameter dbParamDeletedOn = command.CreateParameter();
            dbParamDeletedOn.ParameterName = "p12_DeletedOn";
            dbParamDeletedOn.DbType = DBManager.DbDateType;

            // DeletedOn is assigned without a null check, so whatever value the property holds is
            // sent as is.
            dbParamDeletedOn.Value = objWorkTaskMessage.DeletedOn;

            DBManager.dbHelper.PrepareParameter(ref dbParamDeletedOn);
            command.Parameters.Add(dbParamDeletedOn);

            DbParameter dbParamContent = command.CreateParameter();
            dbParamContent.ParameterName = "p13_Content";
            dbParamContent.DbType = DbType.String;

            if (objWorkTaskMessage.Content != null)
                dbParamContent.Value = objWorkTaskMessage.Content;
            else
                dbParamContent.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref dbParamContent);
            command.Parameters.Add(dbParamContent);

            DbParameter dbParamAttachmentCount = command.CreateParameter();
            dbParamAttachmentCount.ParameterName = "p14_AttachmentCount";
            dbParamAttachmentCount.DbType = DbType.Int32;

            // The attachment count is always sent, so 0 is stored as 0, not as NULL as happens
            // with the key columns.
            dbParamAttachmentCount.Value = objWorkTaskMessage.AttachmentCount;

            DBManager.dbHelper.PrepareParameter(ref dbParamAttachmentCount);
            command.Parameters.Add(dbParamAttachmentCount);
        }
    }
}
