/*
 * Maps WorkTaskAttachment objects to and from rows of one database table by joining SQL fragments
 * held in static fields, with the table name wrapped in DBManager.IQC on both sides. Each database
 * method creates a command through DBManager.dbHelper, binds values as named parameters and runs
 * it. Rows are turned into objects by MapFromReader, and writes bind their column values through
 * AddParameters. The fragments start as empty strings, so SetSQLs has to run before the statements
 * mean anything. Because the fragments are static, a later SetSQLs call changes the SQL for every
 * caller.
 */
namespace Fentevo.DomainMaps
{
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using Fentevo.DAL;
    using Fentevo.Domain.Crm;

    public class WorkTaskAttachmentMap
    {
        /// <summary>
        /// Column list used by every SELECT built here. MapFromReader reads columns by position, so
        /// the order must be Id, WorkTaskId, WorkTaskMessageId, CodeksUserId, UploadTime,
        /// ContentId, FileName, MimeType, Content.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Appended straight after the quoted table name in Insert, with no space or keyword
        /// between them. It must therefore carry everything that follows the table name, using the
        /// parameter names p1_WorkTaskId to p8_Content that AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Placed after " SET " in Update and followed directly by PrimaryKeyWhereClause with no
        /// separator, so any needed spacing must be inside one of the two fragments.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended directly after the quoted table name in Select and Delete, and after
        /// UpdateProperties in Update. All three bind the key under the name par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Stores the five fragments exactly as given, with no checks, so a null or malformed
        /// fragment only shows up when a statement is built or executed. Calling it again replaces
        /// all five values.
        /// </summary>
        public static void SetSQLs(
            string insert,
            string select,
            string update,
            string primaryKeyWhereClause,
            string tableName)
        {
            WorkTaskAttachmentMap.InsertProperties = insert;
            WorkTaskAttachmentMap.SelectProperties = select;
            WorkTaskAttachmentMap.UpdateProperties = update;
            WorkTaskAttachmentMap.PrimaryKeyWhereClause = primaryKeyWhereClause;
            WorkTaskAttachmentMap.TableName = tableName;
        }

        public static string SelectPropertiesWithAlias(string alias)
        {
            // Prefixes the first column and every column that follows ", ". For example, "Id,
            // WorkTaskId, FileName" with alias "a" becomes "a.Id, a.WorkTaskId, a.FileName". A
            // column separated only by "," or by a line break gets no alias.
            string selectWithAlias = alias + "." + WorkTaskAttachmentMap.SelectProperties.Replace(", ", ", " + alias + ".");
            return selectWithAlias;
        }

        /// <summary>
        /// AddParameters binds the eight non-key columns, and Id is left out. The value returned by
        /// ExecuteInsert is written back into the passed object before being returned, so the
        /// caller's instance carries the new key afterwards.
        /// </summary>
        public static int Insert(WorkTaskAttachment objWorkTaskAttachment)
        {
            string sql = "INSERT INTO " + DBManager.IQC + WorkTaskAttachmentMap.TableName + DBManager.IQC + WorkTaskAttachmentMap.InsertProperties;
            int id;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                WorkTaskAttachmentMap.AddParameters(command, objWorkTaskAttachment);
                objWorkTaskAttachment.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkTaskAttachment));
            }

            id = objWorkTaskAttachment.Id;
            return id;
        }

        public static int Update(WorkTaskAttachment objWorkTaskAttachment)
        {
            // Binds par_Id first and then the eight column parameters from AddParameters. Returns
            // the affected row count, which is zero when no row has the object's Id.
            string sql = "UPDATE " + DBManager.IQC + WorkTaskAttachmentMap.TableName + DBManager.IQC + " SET " + WorkTaskAttachmentMap.UpdateProperties +
                         WorkTaskAttachmentMap.PrimaryKeyWhereClause;
            int affectedRows;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter workTaskAttachmentParameter = command.CreateParameter();
                workTaskAttachmentParameter.DbType = DbType.Int32;
                workTaskAttachmentParameter.ParameterName = "par_Id";
                workTaskAttachmentParameter.Value = objWorkTaskAttachment.Id;
                command.Parameters.Add(workTaskAttachmentParameter);

                WorkTaskAttachmentMap.AddParameters(command, objWorkTaskAttachment);

                affectedRows = command.ExecuteNonQuery();
            }

            return affectedRows;
        }

        public static WorkTaskAttachment Select(int id)
        {
            // Looks up a single row by key. CommandBehavior.SingleRow lets the provider stop after
            // the first row.
            string sql = "SELECT " + WorkTaskAttachmentMap.SelectProperties + " FROM " + DBManager.IQC + WorkTaskAttachmentMap.TableName +
                         DBManager.IQC + WorkTaskAttachmentMap.PrimaryKeyWhereClause;
            WorkTaskAttachment objWorkTaskAttachment;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter workTaskAttachmentParameter = command.CreateParameter();
                workTaskAttachmentParameter.DbType = DbType.Int32;
                workTaskAttachmentParameter.ParameterName = "par_Id";
                workTaskAttachmentParameter.Value = id;
                command.Parameters.Add(workTaskAttachmentParameter);

                // This instance is replaced by MapFromReader when a row is found and discarded
                // otherwise.
                objWorkTaskAttachment = new WorkTaskAttachment();
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // With no row, null is returned from inside both using blocks, and the reader
                    // and command are still disposed on the way out.
                    if (dbReader.HasRows && dbReader.Read())
                        objWorkTaskAttachment = WorkTaskAttachmentMap.MapFromReader(dbReader);
                    else
                        return null;
                }
            }

            return objWorkTaskAttachment;
        }

        public static List<WorkTaskAttachment> SelectAll()
        {
            // Passing null picks the two-parameter overload with no filter and no parameters, so
            // every row of the table is returned.
            return WorkTaskAttachmentMap.SelectAll(null);
        }

        /// <summary>
        /// Unlike the other filtered methods, cacheWhereClause is appended after a single space
        /// exactly as given and is not passed through PrepareWhereClause. It must therefore be
        /// complete SQL text in the form the database expects.
        /// </summary>
        public static List<WorkTaskAttachment> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + WorkTaskAttachmentMap.SelectProperties + " FROM " + DBManager.IQC + WorkTaskAttachmentMap.TableName + DBManager.IQC;

            if (cacheWhereClause != null)
                sql = sql + " " + cacheWhereClause;

            List<WorkTaskAttachment> objWorkTaskAttachmentList;
            using (var command = DBManager.dbHelper.CreateCommand())
            {

                if (dbParams != null && dbParams.Count > 0)
                {
                    // Each DbMapParameter is copied into a fresh provider parameter with its name,
                    // type and value, then handed to PrepareParameter by reference, so the helper
                    // can adjust or replace it before it is added.
                    foreach (DbMapParameter par in dbParams)
                    {
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                command.CommandText = sql;
                objWorkTaskAttachmentList = new List<WorkTaskAttachment>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // When no rows match, the loop never adds anything, so callers get an empty
                    // list rather than null.
                    while (dbReader.HasRows && dbReader.Read())
                        objWorkTaskAttachmentList.Add(WorkTaskAttachmentMap.MapFromReader(dbReader));
                }
            }

            return objWorkTaskAttachmentList;
        }

        /// <summary>
        /// Passes zero for both limit and offset. How the helper treats zeros is decided in
        /// AddOffsetLimitClauses.
        /// </summary>
        public static List<WorkTaskAttachment> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            return WorkTaskAttachmentMap.SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<WorkTaskAttachment> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The filter goes through PrepareWhereClause before being appended after a space. The
            // limit and offset are then applied to the whole statement, not just the filter.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + WorkTaskAttachmentMap.SelectProperties + " FROM " + DBManager.IQC + WorkTaskAttachmentMap.TableName + DBManager.IQC + " " + sqlWhere;
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            List<WorkTaskAttachment> objWorkTaskAttachmentList;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                // The parameter-binding steps above mirror SelectAll, so the same names given in
                // dbParams must appear in sqlWhere.
                objWorkTaskAttachmentList = new List<WorkTaskAttachment>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objWorkTaskAttachmentList.Add(WorkTaskAttachmentMap.MapFromReader(dbReader));
                }
            }

            return objWorkTaskAttachmentList;
        }

        /// <summary>
        /// The caller supplies the entire statement. Only zero limit and offset are added here.
        /// </summary>
        public static List<WorkTaskAttachment> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return WorkTaskAttachmentMap.SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The full custom statement, not just a WHERE part, goes through PrepareWhereClause and
        /// AddOffsetLimitClauses. Because MapFromReader reads by position, the statement must
        /// return the nine columns in SelectProperties order.
        /// </summary>
        public static List<WorkTaskAttachment> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string limitedSql = sql;
            limitedSql = DBManager.dbHelper.PrepareWhereClause(limitedSql);
            limitedSql = DBManager.dbHelper.AddOffsetLimitClauses(limitedSql, limit, offset);

            List<WorkTaskAttachment> objWorkTaskAttachmentList;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = limitedSql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                objWorkTaskAttachmentList = new List<WorkTaskAttachment>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objWorkTaskAttachmentList.Add(WorkTaskAttachmentMap.MapFromReader(dbReader));
                }
            }

            return objWorkTaskAttachmentList;
        }

        /// <summary>
        /// Reuses SlicedSelectAllWhere with limit 1 and offset 0 and returns the first row, or null
        /// when the list is empty.
        /// </summary>
        public static WorkTaskAttachment SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<WorkTaskAttachment> objWorkTaskAttachmentList = WorkTaskAttachmentMap.SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (objWorkTaskAttachmentList != null && objWorkTaskAttachmentList.Count > 0)
                return objWorkTaskAttachmentList[0];
            else
                return null;
        }

        /// <summary>
        /// Builds "SELECT count(*)" over the same prepared filter that SelectAllWhere would use, so
        /// both see the same rows for the same arguments.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT count(*) FROM " + DBManager.IQC + WorkTaskAttachmentMap.TableName + DBManager.IQC + " " + sqlWhere;
            int count;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // such as a 64-bit value. It throws OverflowException if the count exceeds
                // Int32.MaxValue.
                count = System.Convert.ToInt32(command.ExecuteScalar());
            }

            return count;
        }

        /// <summary>
        /// Only the object's Id is used. Its other fields are ignored, so an object holding a stale
        /// key deletes whatever row now has that key.
        /// </summary>
        public static int Delete(WorkTaskAttachment objWorkTaskAttachment)
        {
            string sql = "DELETE FROM " + DBManager.IQC + WorkTaskAttachmentMap.TableName + DBManager.IQC + WorkTaskAttachmentMap.PrimaryKeyWhereClause;
            int affectedRows;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter primaryKeyParameter = command.CreateParameter();
                primaryKeyParameter.DbType = DbType.Int32;
                primaryKeyParameter.ParameterName = "par_Id";
                primaryKeyParameter.Value = objWorkTaskAttachment.Id;
                command.Parameters.Add(primaryKeyParameter);

                affectedRows = command.ExecuteNonQuery();
            }

            return affectedRows;
        }

        /// <summary>
        /// Removes every row matching the prepared filter and returns how many were removed. The
        /// filter and parameters follow the same rules as SelectAllWhere.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "DELETE FROM " + DBManager.IQC + WorkTaskAttachmentMap.TableName + DBManager.IQC + " " + sqlWhere;

            int affectedRows;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                affectedRows = System.Convert.ToInt32(command.ExecuteNonQuery());
            }

            return affectedRows;
        }

        /// <summary>
        /// Reads the current row by column position, not by name. A NULL column is skipped, leaving
        /// that property at whatever value a new WorkTaskAttachment holds.
        /// </summary>
        public static WorkTaskAttachment MapFromReader(DbDataReader dbReader)
        {
			WorkTaskAttachment objWorkTaskAttachment = new WorkTaskAttachment();

            if (!dbReader.IsDBNull(0))
    			objWorkTaskAttachment.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
    			objWorkTaskAttachment.WorkTaskId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2))
    			objWorkTaskAttachment.WorkTaskMessageId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3))
    			objWorkTaskAttachment.CodeksUserId = dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4))
    			objWorkTaskAttachment.UploadTime = dbReader.GetDateTime(4);
            if (!dbReader.IsDBNull(5))
    			objWorkTaskAttachment.ContentId = dbReader.GetString(5);
            if (!dbReader.IsDBNull(6))
    			objWorkTaskAttachment.FileName = dbReader.GetString(6);
            if (!dbReader.IsDBNull(7))
    			objWorkTaskAttachment.MimeType = dbReader.GetString(7);
            // Content is read through the indexer and cast, so a column whose provider value is
            // not a byte array throws InvalidCastException here.
            if (!dbReader.IsDBNull(8))
    			objWorkTaskAttachment.Content = (byte[])dbReader[8];

            return objWorkTaskAttachment;
        }

        /// <summary>
        /// Binds the eight non-key columns as p1_ to p8_ parameters, in column order. Insert and
        /// Update share it, and Update adds par_Id before calling it. Each parameter goes through
        /// PrepareParameter before being added.
        /// </summary>
        public static void AddParameters(FentevoCommand command, WorkTaskAttachment objWorkTaskAttachment)
        {
            var parameterWorkTaskId = command.CreateParameter();
            parameterWorkTaskId.ParameterName = "p1_WorkTaskId";
            parameterWorkTaskId.DbType = DbType.Int32;
            // Zero or negative ids are stored as NULL. For example, WorkTaskId 0 writes NULL, and
            // a later read leaves the property at its default. WorkTaskId 17 writes 17.
            if (objWorkTaskAttachment.WorkTaskId > 0)
                parameterWorkTaskId.Value = objWorkTaskAttachment.WorkTaskId;
            else
                parameterWorkTaskId.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterWorkTaskId);
            command.Parameters.Add(parameterWorkTaskId);

            var parameterWorkTaskMessageId = command.CreateParameter();
            parameterWorkTaskMessageId.ParameterName = "p2_WorkTaskMessageId";
            parameterWorkTaskMessageId.DbType = DbType.Int32;
            if (objWorkTaskAttachment.WorkTaskMessageId > 0)
                parameterWorkTaskMessageId.Value = objWorkTaskAttachment.WorkTaskMessageId;
            else
                parameterWorkTaskMessageId.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterWorkTaskMessageId);
            command.Parameters.Add(parameterWorkTaskMessageId);

            var parameterCodeksUserId = command.CreateParameter();
            parameterCodeksUserId.ParameterName = "p3_CodeksUserId";
            parameterCodeksUserId.DbType = DbType.Int32;
            if (objWorkTaskAttachment.CodeksUserId > 0)
                parameterCodeksUserId.Value = objWorkTaskAttachment.CodeksUserId;
            else
                parameterCodeksUserId.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterCodeksUserId);
            command.Parameters.Add(parameterCodeksUserId);

            // UploadTime is always sent as a value, with no NULL case. Its database type comes
            // from DBManager.DbDateType instead of a fixed DbType.
            var parameterUploadTime = command.CreateParameter();
            parameterUploadTime.ParameterName = "p4_UploadTime";
            parameterUploadTime.DbType = DBManager.DbDateType;
            parameterUploadTime.Value = objWorkTaskAttachment.UploadTime;
            DBManager.dbHelper.PrepareParameter(ref parameterUploadTime);
            command.Parameters.Add(parameterUploadTime);

            var parameterContentId = command.CreateParameter();
            parameterContentId.ParameterName = "p5_ContentId";
            parameterContentId.DbType = DbType.String;
            // Only null becomes DBNull. An empty ContentId is written as an empty string, and
            // FileName and MimeType below follow the same rule.
            if (objWorkTaskAttachment.ContentId != null)
                parameterContentId.Value = objWorkTaskAttachment.ContentId;
            else
                parameterContentId.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterContentId);
            command.Parameters.Add(parameterContentId);

            var parameterFileName = command.CreateParameter();
            parameterFileName.ParameterName = "p6_FileName";
            parameterFileName.DbType = DbType.String;
            if (objWorkTaskAttachment.FileName != null)
                parameterFileName.Value = objWorkTaskAttachment.FileName;
            else
                parameterFileName.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterFileName);
            command.Parameters.Add(parameterFileName);

            var parameterMimeType = command.CreateParameter();
            parameterMimeType.ParameterName = "p7_MimeType";
            parameterMimeType.DbType = DbType.String;
            if (objWorkTaskAttachment.MimeType != null)
                parameterMimeType.Value = objWorkTaskAttachment.MimeType;
            else
                parameterMimeType.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterMimeType);
            command.Parameters.Add(parameterMimeType);

            var parameterContent = command.CreateParameter();
            parameterContent.ParameterName = "p8_Content";
            parameterContent.DbType = DbType.Binary;
            // A null Content array is stored as NULL. An empty array is sent as a zero-length
            // binary value.
            if (objWorkTaskAttachment.Content != null)
                parameterContent.Value = objWorkTaskAttachment.Content;
            else
                parameterContent.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameterContent);
            command.Parameters.Add(parameterContent);
        }
    }
}
