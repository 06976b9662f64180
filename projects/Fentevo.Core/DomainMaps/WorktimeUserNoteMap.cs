/*
 * Maps WorktimeUserNote objects to and from one database table through static methods that build
 * SQL text and run it with commands from DBManager.dbHelper. The table name and SQL fragments sit
 * in static fields shared by every caller and stay empty until SetSQLs fills them, so SetSQLs has
 * to run before any query. Every read sends rows through MapFromReader, which reads columns by
 * position, and inserts and updates bind values through AddParameters. Single-row operations add
 * an Int32 parameter named par_Id for the primary-key clause, and filtered queries pass caller
 * text through PrepareWhereClause.
 */
namespace Fentevo.DomainMaps
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using Fentevo.DAL;
    using Fentevo.Domain.TA;
    using Fentevo.FentevoLib.Definitions;

    public class WorktimeUserNoteMap
    {
        /// <summary>
        /// Appended straight after the closing DBManager.IQC with no separator, so this fragment
        /// has to bring its own leading text, such as the column list and the VALUES clause
        /// referencing the p1_ to p11_ parameter names that AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Comma-plus-space separated column list. Its order has to match the ordinals 0 to 11 that
        /// MapFromReader reads, and SelectPropertiesWithAlias splits on exactly ", ".
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Placed after " SET " and followed directly by PrimaryKeyWhereClause. Its placeholders
        /// must use the p1_ to p11_ names from AddParameters.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no separator in Update, Select and Delete, so it needs its own leading
        /// space. It must reference par_Id, the only parameter those methods bind for the key.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Wrapped in DBManager.IQC on both sides in every statement this class builds.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// Overwrites all five fields together without checking them. Because they are static, a
        /// later call changes the SQL for every caller in the process.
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
        /// Prefixes each column with the alias. For example, alias "n" and "Id, UserId, Note" give
        /// "n.Id, n.UserId, n.Note". A column that follows a separator other than ", " keeps no
        /// prefix, and an empty list yields just "n.".
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string sResult = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sResult;
        }

        public static int Insert(WorktimeUserNote objWorktimeUserNote)
        {
            // No separator is added between the table and InsertProperties.
            string sqlCmdIns = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand cmdIns = DBManager.dbHelper.CreateCommand())
            {
                cmdIns.CommandText = sqlCmdIns;
                // Only the eleven non-key values are bound. The key comes back from ExecuteInsert
                // instead.
                AddParameters(cmdIns, objWorktimeUserNote);
                // The returned key is written into the caller's object, so the passed instance is
                // changed in place as well as the key being returned.
                objWorktimeUserNote.Id = DBManager.dbHelper.ExecuteInsert(cmdIns, typeof(WorktimeUserNote));
            }

            return objWorktimeUserNote.Id;
        }

        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery, which is 0 when no row has the
        /// object's Id. Every non-key column is rewritten from the object.
        /// </summary>
        public static int Update(WorktimeUserNote objWorktimeUserNote)
        {
            int iResult = 0;

            string sqlCmdUp = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand cmdUp = DBManager.dbHelper.CreateCommand())
            {
                cmdUp.CommandText = sqlCmdUp;

                // Binds the key that PrimaryKeyWhereClause refers to; AddParameters then adds p1_
                // to p11_ for the SET list.
                var par_Id = cmdUp.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objWorktimeUserNote.Id;
                cmdUp.Parameters.Add(par_Id);

                AddParameters(cmdUp, objWorktimeUserNote);
                iResult = cmdUp.ExecuteNonQuery();
            }

            return iResult;
        }

        /// <summary>
        /// Returns null when no row matches the key, otherwise a freshly mapped object.
        /// </summary>
        public static WorktimeUserNote? Select(int id)
        {
            WorktimeUserNote objWorktimeUserNote = new WorktimeUserNote();

            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                var par_Id = cmd.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = id;
                cmd.Parameters.Add(par_Id);

                // SingleRow tells the provider only one row is wanted, and only the first row is
                // read even if the clause matched several.
                using (var dbReader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                    {
                        objWorktimeUserNote = MapFromReader(dbReader);
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            return objWorktimeUserNote;
        }

        public static List<WorktimeUserNote> SelectAll()
        {
            // Both arguments null means no filter and no parameters, so every row in the table is
            // returned.
            return SelectAll(null, null);
        }

        /// <summary>
        /// Unlike SelectAllWhere, cacheWhereClause skips PrepareWhereClause and paging. It is
        /// appended verbatim after one space, so it has to be complete SQL text. A null or empty
        /// dbParams binds nothing.
        /// </summary>
        public static List<WorktimeUserNote> SelectAll(string cacheWhereClause = null!, List<DbMapParameter> dbParams = null!)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if (cacheWhereClause != null) sql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Each DbMapParameter is copied into a provider parameter by name, type and value,
                // then passed to PrepareParameter before being added.
                if (dbParams is not null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParamSent in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbParamSent.Name;
                        dbParam.DbType = dbParamSent.ParamType;
                        dbParam.Value = dbParamSent.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                command.CommandText = sql;
                var result = new List<WorktimeUserNote>();

                using (var dbReader = command.ExecuteReader())
                {
                    // Reading stops when Read returns false, so an empty result gives an empty
                    // list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        result.Add(MapFromReader(dbReader));
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Passes 0 for both limit and offset. What that means for paging is decided by
        /// AddOffsetLimitClauses.
        /// </summary>
        public static List<WorktimeUserNote> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<WorktimeUserNote> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's where text is normalized by the helper before it is appended after a
            // single space.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // Paging is applied to the whole statement after the WHERE text, so the helper sees
            // the final SQL. For example, SelectOneWhere asks for limit 1, offset 0.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams is not null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParamSent in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbParamSent.Name;
                        dbParam.DbType = dbParamSent.ParamType;
                        dbParam.Value = dbParamSent.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                var result = new List<WorktimeUserNote>();

                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        result.Add(MapFromReader(dbReader));
                    }
                }

                return result;
            }
        }

        public static List<WorktimeUserNote> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller supplies the full statement. Its select list must return the same twelve
        /// columns in MapFromReader's order, or mapping reads the wrong positions.
        /// </summary>
        public static List<WorktimeUserNote> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string sqlPreparedCustom = sql;
            // The whole custom statement, not just a where clause, goes through PrepareWhereClause
            // before paging is added.
            sqlPreparedCustom = DBManager.dbHelper.PrepareWhereClause(sqlPreparedCustom);
            sqlPreparedCustom = DBManager.dbHelper.AddOffsetLimitClauses(sqlPreparedCustom, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlPreparedCustom;

                if (dbParams is not null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParamSent in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbParamSent.Name;
                        dbParam.DbType = dbParamSent.ParamType;
                        dbParam.Value = dbParamSent.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                var result = new List<WorktimeUserNote>();

                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        result.Add(MapFromReader(dbReader));
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Requests a slice of one row at offset 0 and returns it, or null when nothing matches.
        /// Without an ORDER BY in sqlWhere, which matching row comes first is up to the database.
        /// </summary>
        public static WorktimeUserNote? SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (list != null && list.Count > 0) return list[0];

            return null;
        }

        /// <summary>
        /// Uses the same prepared where text and parameter binding as the select methods, but runs
        /// count(*) and reads a single scalar.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams is not null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParamSent in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbParamSent.Name;
                        dbParam.DbType = dbParamSent.ParamType;
                        dbParam.Value = dbParamSent.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                // Convert.ToInt32 accepts either a 32-bit or 64-bit count from the provider. It
                // throws OverflowException if the count exceeds int range.
                int result = Convert.ToInt32(command.ExecuteScalar());
                return result;
            }
        }

        /// <summary>
        /// Only the object's Id is used to pick the row; its other fields are ignored and the
        /// object is left unchanged. Returns rows affected, 0 if the key is absent.
        /// </summary>
        public static int Delete(WorktimeUserNote objWorktimeUserNote)
        {
            int iResult = 0;

            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                var par_Id = cmd.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objWorktimeUserNote.Id;
                cmd.Parameters.Add(par_Id);

                iResult = cmd.ExecuteNonQuery();
            }

            return iResult;
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // The prepared sqlWhere is the only filter on this DELETE, so whatever condition it
            // leaves decides how many rows are removed.
            var sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams is not null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParamSent in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbParamSent.Name;
                        dbParam.DbType = dbParamSent.ParamType;
                        dbParam.Value = dbParamSent.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                int result = Convert.ToInt32(command.ExecuteNonQuery());
                return result;
            }
        }

        /// <summary>
        /// Reads by ordinal, not by column name, so the query's column order is what ties values to
        /// properties. A NULL column leaves the property at whatever the WorktimeUserNote
        /// constructor set.
        /// </summary>
        public static WorktimeUserNote MapFromReader(DbDataReader dbReader)
        {
            var tmpWorktimeUserNote = new WorktimeUserNote();

            if (!dbReader.IsDBNull(0)) tmpWorktimeUserNote.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) tmpWorktimeUserNote.UserId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) tmpWorktimeUserNote.startDay = dbReader.GetDateTime(2);
            if (!dbReader.IsDBNull(3)) tmpWorktimeUserNote.LastChanged = dbReader.GetDateTime(3);
            // An integer outside the enum's defined members still casts without error. For
            // example, 99 becomes (WorktimeUserNoteTypes)99.
            if (!dbReader.IsDBNull(4)) tmpWorktimeUserNote.NoteType = (WorktimeUserNoteTypes)dbReader.GetInt32(4);
            // Going through Convert.ToBoolean handles both real boolean columns and numeric ones:
            // a stored 1 maps to true and 0 to false.
            if (!dbReader.IsDBNull(5)) tmpWorktimeUserNote.NeedsAdminReview = Convert.ToBoolean(dbReader.GetValue(5));
            if (!dbReader.IsDBNull(6)) tmpWorktimeUserNote.IsAdminReviewed = Convert.ToBoolean(dbReader.GetValue(6));
            if (!dbReader.IsDBNull(7)) tmpWorktimeUserNote.AdminId = dbReader.GetInt32(7);
            if (!dbReader.IsDBNull(8)) tmpWorktimeUserNote.UserAdminId = dbReader.GetInt32(8);
            if (!dbReader.IsDBNull(9)) tmpWorktimeUserNote.AdminReviedOn = dbReader.GetDateTime(9);
            if (!dbReader.IsDBNull(10)) tmpWorktimeUserNote.Note = dbReader.GetString(10);
            if (!dbReader.IsDBNull(11)) tmpWorktimeUserNote.UserNoteType = (UserDocumentTitle)dbReader.GetInt32(11);

            return tmpWorktimeUserNote;
        }

        /// <summary>
        /// Binds eleven parameters, p1_UserId through p11_UserNoteType, and never the key. Insert
        /// relies on ExecuteInsert for the key, and Update binds par_Id itself.
        /// </summary>
        public static void AddParameters(FentevoCommand command, WorktimeUserNote objWorktimeUserNote)
        {
            var par_UserId = command.CreateParameter();
            par_UserId.ParameterName = "p1_UserId";
            par_UserId.DbType = DbType.Int32;
            par_UserId.Value = objWorktimeUserNote.UserId;
            DBManager.dbHelper.PrepareParameter(ref par_UserId);
            command.Parameters.Add(par_UserId);

            var par_startDay = command.CreateParameter();
            par_startDay.ParameterName = "p2_startDay";
            // Date and boolean parameter types come from DBManager.DbDateType and
            // DBManager.DbBoolType rather than fixed DbType values.
            par_startDay.DbType = DBManager.DbDateType;
            par_startDay.Value = objWorktimeUserNote.startDay;
            DBManager.dbHelper.PrepareParameter(ref par_startDay);
            command.Parameters.Add(par_startDay);

            var par_LastChanged = command.CreateParameter();
            par_LastChanged.ParameterName = "p3_LastChanged";
            par_LastChanged.DbType = DBManager.DbDateType;
            par_LastChanged.Value = objWorktimeUserNote.LastChanged;
            DBManager.dbHelper.PrepareParameter(ref par_LastChanged);
            command.Parameters.Add(par_LastChanged);

            var par_NoteType = command.CreateParameter();
            par_NoteType.ParameterName = "p4_NoteType";
            par_NoteType.DbType = DbType.Int32;
            // The enum value is assigned as-is with an Int32 DbType.
            par_NoteType.Value = objWorktimeUserNote.NoteType;
            DBManager.dbHelper.PrepareParameter(ref par_NoteType);
            command.Parameters.Add(par_NoteType);

            var par_NeedsAdminReview = command.CreateParameter();
            par_NeedsAdminReview.ParameterName = "p5_NeedsAdminReview";
            par_NeedsAdminReview.DbType = DBManager.DbBoolType;
            par_NeedsAdminReview.Value = objWorktimeUserNote.NeedsAdminReview;
            DBManager.dbHelper.PrepareParameter(ref par_NeedsAdminReview);
            command.Parameters.Add(par_NeedsAdminReview);

            var par_IsAdminReviewed = command.CreateParameter();
            par_IsAdminReviewed.ParameterName = "p6_IsAdminReviewed";
            par_IsAdminReviewed.DbType = DBManager.DbBoolType;
            par_IsAdminReviewed.Value = objWorktimeUserNote.IsAdminReviewed;
            DBManager.dbHelper.PrepareParameter(ref par_IsAdminReviewed);
            command.Parameters.Add(par_IsAdminReviewed);

            var par_AdminId = command.CreateParameter();
            par_AdminId.ParameterName = "p7_AdminId";
            par_AdminId.DbType = DbType.Int32;
            par_AdminId.Value = objWorktimeUserNote.AdminId;
            DBManager.dbHelper.PrepareParameter(ref par_AdminId);
            command.Parameters.Add(par_AdminId);

            var par_UserAdminId = command.CreateParameter();
            par_UserAdminId.ParameterName = "p8_UserAdminId";
            par_UserAdminId.DbType = DbType.Int32;
            par_UserAdminId.Value = objWorktimeUserNote.UserAdminId;
            DBManager.dbHelper.PrepareParameter(ref par_UserAdminId);
            command.Parameters.Add(par_UserAdminId);

            var par_AdminReviedOn = command.CreateParameter();
            par_AdminReviedOn.ParameterName = "p9_AdminReviedOn";
            par_AdminReviedOn.DbType = DBManager.DbDateType;
            par_AdminReviedOn.Value = objWorktimeUserNote.AdminReviedOn;
            DBManager.dbHelper.PrepareParameter(ref par_AdminReviedOn);
            command.Parameters.Add(par_AdminReviedOn);

            var par_Note = command.CreateParameter();
            par_Note.ParameterName = "p10_Note";
            par_Note.DbType = DbType.String;
            // Note is the only value given an explicit DBNull.Value when it is null. Every other
            // property is passed exactly as the object holds it.
            if (objWorktimeUserNote.Note != null) 
                par_Note.Value = objWorktimeUserNote.Note;
            else 
                par_Note.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_Note);
            command.Parameters.Add(par_Note);

            var par_UserNoteType = command.CreateParameter();
            par_UserNoteType.ParameterName = "p11_UserNoteType";
            par_UserNoteType.DbType = DbType.Int32;
            par_UserNoteType.Value = objWorktimeUserNote.UserNoteType;
            DBManager.dbHelper.PrepareParameter(ref par_UserNoteType);
            command.Parameters.Add(par_UserNoteType);
        }
    }
}
