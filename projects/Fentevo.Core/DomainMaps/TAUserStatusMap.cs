/*
 * Maps TAUserStatus objects to and from rows of one database table, using SQL text assembled at
 * run time from five static fragments. SetSQLs stores those fragments and must run before any
 * other method, because most statements are built by splicing them around the quoted table name;
 * SlicedSelectAllCustom is the exception and takes its statement whole from the caller. Reads go
 * through MapFromReader, which takes columns by position 0 to 49. Writes go through AddParameters,
 * which binds 49 named values p1 to p49, so the stored select list and the insert and update
 * fragments must agree with both. Each method that runs SQL creates its own command from
 * DBManager.dbHelper and disposes it, along with any reader, before returning.
 */
using Fentevo.DAL;
using Fentevo.Domain.TA;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// All members are static, so the fragments set by SetSQLs are shared by every caller in the
    /// process, and a second SetSQLs call replaces them for everyone.
    /// </summary>
    public class TAUserStatusMap
    {
        /// <summary>
        /// Appended directly after the quoted table name in Insert with no space added, so it must
        /// carry its own leading space and the rest of the INSERT statement, using the p1_ to p49_
        /// parameter names.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Column list used after SELECT. The public getter lets callers build joined queries. Its
        /// order must match the ordinals MapFromReader reads: Id first and
        /// OvertimeAnnounceIntervalId last.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Placed after SET in Update and followed directly by PrimaryKeyWhereClause; it names the
        /// same p-prefixed parameters that AddParameters binds.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no separator after the table name, or after the update list, in Update,
        /// Select and Delete. Those methods bind only par_Id, so this text needs a leading space
        /// and should filter on that parameter.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Wrapped in DBManager.IQC on both sides wherever it is used, so it holds the bare name
        /// without quoting characters.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// Stores all five fragments at once. Until this runs they stay empty strings, and the
        /// generated statements lack their column lists and filters. Nothing is checked here, so a
        /// mismatch with MapFromReader or AddParameters shows up only when a query runs.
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
        /// Prefixes each column of SelectProperties with an alias for use in joined queries. The
        /// first column gets the prefix by concatenation and the rest by replacing every
        /// comma-space separator. For example, 'Id, Deleted, userId' with alias 's' gives 's.Id,
        /// s.Deleted, s.userId'. Only the exact two-character separator is matched, so the list
        /// must put comma-space between columns.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string properties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return properties;
        }

        /// <summary>
        /// Inserts a new row from the object's values and writes the key returned by ExecuteInsert
        /// back into objTAUserStatus.Id. The caller's instance is therefore changed, and the same
        /// key is also returned.
        /// </summary>
        public static int Insert(TAUserStatus objTAUserStatus)
        {
            // No column list is generated here; the whole column-and-value part of the statement
            // comes from InsertProperties.
            string sql = $@"INSERT INTO {DBManager.IQC}{TableName}{DBManager.IQC}{InsertProperties}";
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objTAUserStatus);
                // ExecuteInsert receives the entity type together with the command. Its result
                // becomes the object's Id, overwriting whatever Id the object held before.
                objTAUserStatus.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TAUserStatus));
                return objTAUserStatus.Id;
            }
        }

        /// <summary>
        /// Rewrites the mapped columns of the row whose key equals objTAUserStatus.Id. Returns the
        /// affected-row count from ExecuteNonQuery, which is 0 when no row has that Id.
        /// </summary>
        public static int Update(TAUserStatus objTAUserStatus)
        {
            // SET is written here, so UpdateProperties holds only the assignments, and
            // PrimaryKeyWhereClause follows them with no space added.
            string sql = $@"UPDATE {DBManager.IQC}{TableName}{DBManager.IQC} SET {UpdateProperties}{PrimaryKeyWhereClause}";
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // par_Id is created and added before the 49 value parameters and, unlike them, is
                // not passed through PrepareParameter.
                DbParameter paramId = command.CreateParameter();
                paramId.DbType = System.Data.DbType.Int32;
                paramId.ParameterName = "par_Id";
                paramId.Value = objTAUserStatus.Id;
                command.Parameters.Add(paramId);

                // Every value parameter is bound, including p1_Deleted, so whatever columns the
                // update list names are taken from the object's current state.
                AddParameters(command, objTAUserStatus);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Loads one row by key, or returns null when the table has no row with that id.
        /// </summary>
        public static TAUserStatus Select(int id)
        {
            // The filter comes entirely from PrimaryKeyWhereClause, which is bound to the id
            // argument through par_Id.
            string sql = $@"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter paramId = command.CreateParameter();
                paramId.DbType = System.Data.DbType.Int32;
                paramId.ParameterName = "par_Id";
                paramId.Value = id;
                command.Parameters.Add(paramId);
                // This fresh instance is only a placeholder. It is replaced by MapFromReader's
                // result, and when nothing is read the method returns null instead.
                TAUserStatus item = new TAUserStatus();
                // CommandBehavior.SingleRow tells the provider that only one row is expected; any
                // further rows with the same key are not read.
                using (DbDataReader dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    // HasRows is checked before Read. If either is false there is no match, and
                    // the method returns null without mapping anything.
                    if (dbReader.HasRows && dbReader.Read())
                        item = MapFromReader(dbReader);
                    else
                        return null;
                }

                return item;
            }
        }

        /// <summary>
        /// Shortcut with no extra where clause and no parameters. Passing true returns every row;
        /// passing false returns only rows whose Deleted column is false.
        /// </summary>
        public static List<TAUserStatus> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null);
        }

        /// <summary>
        /// Builds a SELECT of all mapped columns, optionally followed by cacheWhereClause, and
        /// appends the Deleted filter when includeDeleted is false. cacheWhereClause is pasted in
        /// verbatim. When it is not blank it must begin with its own WHERE keyword, because the
        /// filter is then joined with AND. The result is an empty list, not null, when nothing
        /// matches.
        /// </summary>
        public static List<TAUserStatus> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = $@"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}";
            // An empty string still adds a space here, but the IsNullOrWhiteSpace test below then
            // treats it as absent and starts a new WHERE.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause + "";

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // Chooses the joining keyword. With cacheWhereClause null or blank, the text
                    // ends in ' where Deleted=' plus the marker; with 'where userId=5' it ends in
                    // 'where userId=5 and Deleted=' plus the marker. The marker is
                    // DBManager.DbParamChar followed by deleted, matching the parameter name set
                    // below.
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + $" Deleted={DBManager.DbParamChar}deleted";
                    // The value is always false, so rows with Deleted true, or NULL, fail the
                    // comparison and are left out.
                    var paramDeleted = command.CreateParameter();
                    paramDeleted.ParameterName = "deleted";
                    paramDeleted.DbType = DbType.Boolean;
                    paramDeleted.Value = false;
                    // PrepareParameter takes the parameter by reference, so it can adjust or
                    // replace it before it is added. Every parameter in this class except par_Id
                    // passes through it.
                    DBManager.dbHelper.PrepareParameter(ref paramDeleted);
                    command.Parameters.Add(paramDeleted);
                }

                // Caller parameters are added after the deleted parameter. Each DbMapParameter
                // supplies a name, type and value, meant to satisfy markers inside
                // cacheWhereClause.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var dbParam = command.CreateParameter();
                        dbParam.ParameterName = p.Name;
                        dbParam.DbType = p.ParamType;
                        dbParam.Value = p.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbParam);

                        command.Parameters.Add(dbParam);
                    }
                }

                // CommandText is assigned only now because sql was still being extended by the
                // Deleted filter above.
                command.CommandText = sql;
                List<TAUserStatus> list = new List<TAUserStatus>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // Each row read becomes a new object through MapFromReader. The loop ends when
                    // Read returns false, and an empty result leaves the list empty.
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }

                return list;
            }
        }

        /// <summary>
        /// Unpaged form of SlicedSelectAllWhere. It passes 0 for both limit and offset, leaving
        /// AddOffsetLimitClauses to decide how zeros are handled.
        /// </summary>
        public static List<TAUserStatus> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Runs a SELECT of all mapped columns with a caller-supplied where clause, then adds
        /// paging through AddOffsetLimitClauses. sqlWhere reaches the statement only through
        /// PrepareWhereClause and is appended after a single space. Unlike SelectAll, no Deleted
        /// filter is added, so deleted rows are returned unless the caller filters them.
        /// </summary>
        public static List<TAUserStatus> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The where text is prepared before the statement is assembled, and paging is applied
            // to the complete statement afterwards.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = $@"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Here the statement is complete before any parameter is created, so CommandText
                // can be set first.
                command.CommandText = sql;

                // dbParams may be null or empty. Each entry is copied into a new provider
                // parameter and passed through PrepareParameter before being added.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var dbParam = command.CreateParameter();
                        dbParam.ParameterName = p.Name;
                        dbParam.DbType = p.ParamType;
                        dbParam.Value = p.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbParam);

                        command.Parameters.Add(dbParam);
                    }
                }

                List<TAUserStatus> list = new List<TAUserStatus>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }

                return list;
            }
        }

        /// <summary>
        /// Unpaged form of SlicedSelectAllCustom, with limit and offset both 0.
        /// </summary>
        public static List<TAUserStatus> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Runs a full statement supplied by the caller, with paging added, and maps each row
        /// through MapFromReader. Because mapping is by position 0 to 49, the statement must return
        /// the same columns in the same order as SelectProperties. SelectPropertiesWithAlias helps
        /// build such a list for joins.
        /// </summary>
        public static List<TAUserStatus> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string mySql = sql;
            // The whole statement, not just a where clause, is passed through PrepareWhereClause
            // before paging is added.
            mySql = DBManager.dbHelper.PrepareWhereClause(mySql);
            mySql = DBManager.dbHelper.AddOffsetLimitClauses(mySql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = mySql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var dbParam = command.CreateParameter();
                        dbParam.ParameterName = p.Name;
                        dbParam.DbType = p.ParamType;
                        dbParam.Value = p.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbParam);

                        command.Parameters.Add(dbParam);
                    }
                }

                List<TAUserStatus> list = new List<TAUserStatus>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }

                return list;
            }
        }

        /// <summary>
        /// Requests at most one row (limit 1, offset 0) through SlicedSelectAllWhere and returns
        /// it, or null when nothing matches. No ordering is added here, so which row comes first
        /// depends on the where text.
        /// </summary>
        public static TAUserStatus SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<TAUserStatus> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (list != null && list.Count > 0)
                return list[0];
            else
                return null;
        }

        /// <summary>
        /// Counts rows matching the prepared where clause. Deleted rows are included, since no
        /// Deleted filter is added.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = $@"SELECT count(*) FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var dbParam = command.CreateParameter();
                        dbParam.ParameterName = p.Name;
                        dbParam.DbType = p.ParamType;
                        dbParam.Value = p.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbParam);

                        command.Parameters.Add(dbParam);
                    }
                }

                // ExecuteScalar returns the provider's own numeric type for count(*), and
                // Convert.ToInt32 normalizes it. A count above Int32.MaxValue would throw
                // OverflowException.
                int count = Convert.ToInt32(command.ExecuteScalar());
                return count;
            }
        }

        /// <summary>
        /// Removes the row whose key equals objTAUserStatus.Id outright, rather than setting its
        /// Deleted column. Returns the number of rows removed, which is 0 when the key is not
        /// found.
        /// </summary>
        public static int Delete(TAUserStatus objTAUserStatus)
        {
            // Only par_Id is bound; the object's other properties play no part in the delete.
            string sql = $@"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter paramId = command.CreateParameter();
                paramId.DbType = System.Data.DbType.Int32;
                paramId.ParameterName = "par_Id";
                paramId.Value = objTAUserStatus.Id;
                command.Parameters.Add(paramId);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every row matched by the prepared where clause and returns the affected-row
        /// count. Parameter handling is the same as in the select methods, and no paging is
        /// applied.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = $@"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var dbParam = command.CreateParameter();
                        dbParam.ParameterName = p.Name;
                        dbParam.DbType = p.ParamType;
                        dbParam.Value = p.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbParam);

                        command.Parameters.Add(dbParam);
                    }
                }

                int count = Convert.ToInt32(command.ExecuteNonQuery());
                return count;
            }
        }

        /// <summary>
        /// Builds one TAUserStatus from the reader's current row by ordinal, which fixes the column
        /// order of every SELECT used with it. Index 0 is Id, 1 is Deleted, 2 is userId, and so on
        /// up to 49, OvertimeAnnounceIntervalId. A NULL column is skipped, leaving that property at
        /// the value a new TAUserStatus starts with. The caller must already have positioned the
        /// reader with Read.
        /// </summary>
        public static TAUserStatus MapFromReader(DbDataReader dbReader)
        {
            TAUserStatus item = new TAUserStatus();
            
            if (!dbReader.IsDBNull(0))
                item.Id = dbReader.GetInt32(0);
            
            // Boolean columns are read through GetValue and Convert.ToBoolean, so a column
            // returned as a number works as well as a native boolean; for a number, any nonzero
            // value becomes true.
            if (!dbReader.IsDBNull(1))
                item.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            
            // Integer, date and string columns use typed getters, which generally do no
            // conversion. Those columns must therefore come back as Int32, DateTime and String
            // respectively.
            if (!dbReader.IsDBNull(2)) 
                item.userId = dbReader.GetInt32(2);

            if (!dbReader.IsDBNull(3))
                item.DayEntry = dbReader.GetDateTime(3);
            
            if (!dbReader.IsDBNull(4))
                item.DayLastEntry = dbReader.GetDateTime(4);
            
            // A NULL string column leaves the property at its initial value rather than turning it
            // into an empty string.
            if (!dbReader.IsDBNull(5))
                item.DayEntryText = dbReader.GetString(5);
            
            if (!dbReader.IsDBNull(6))
                item.isDayEntryError = Convert.ToBoolean(dbReader.GetValue(6));
            
            if (!dbReader.IsDBNull(7))
                item.DayEntryEvent = dbReader.GetDateTime(7);
            
            if (!dbReader.IsDBNull(8))
                item.StatisticId = dbReader.GetInt32(8);
            
            if (!dbReader.IsDBNull(9))
                item.DayExit = dbReader.GetDateTime(9);
            
            if (!dbReader.IsDBNull(10))
                item.isExitError = Convert.ToBoolean(dbReader.GetValue(10));
            
            if (!dbReader.IsDBNull(11))
                item.DayExitText = dbReader.GetString(11);
            
            if (!dbReader.IsDBNull(12))
                item.DayExitEvent = dbReader.GetDateTime(12);
            
            if (!dbReader.IsDBNull(13))
                item.LastUserEvent = dbReader.GetDateTime(13);
            
            if (!dbReader.IsDBNull(14))
                item.IsFirstEvent = Convert.ToBoolean(dbReader.GetValue(14));
            
            if (!dbReader.IsDBNull(15))
                item.IsPresent = Convert.ToBoolean(dbReader.GetValue(15));
            
            if (!dbReader.IsDBNull(16))
                item.IsInHouse = Convert.ToBoolean(dbReader.GetValue(16));
            
            // AddParameters writes DBNull for interval ids of 0 or less. So a value saved as 0
            // reads back as NULL here, and the property keeps its initial value.
            if (!dbReader.IsDBNull(17))
                item.IntervalId = dbReader.GetInt32(17);
            
            if (!dbReader.IsDBNull(18))
                item.InTime = dbReader.GetDateTime(18);
            
            if (!dbReader.IsDBNull(19))
                item.DayEntryIntervalId = dbReader.GetInt32(19);
            
            if (!dbReader.IsDBNull(20))
                item.DayExitIntervalId = dbReader.GetInt32(20);
            
            if (!dbReader.IsDBNull(21))
                item.DayEntryPlaceId = dbReader.GetInt32(21);
            
            if (!dbReader.IsDBNull(22))
                item.DayExitPlaceId = dbReader.GetInt32(22);
            
            if (!dbReader.IsDBNull(23))
                item.isInMultiDay = Convert.ToBoolean(dbReader.GetValue(23));
            
            if (!dbReader.IsDBNull(24))
                item.isInNightShift = Convert.ToBoolean(dbReader.GetValue(24));
            
            if (!dbReader.IsDBNull(25))
                item.PairInTime = dbReader.GetDateTime(25);
            
            if (!dbReader.IsDBNull(26))
                item.PairOutTime = dbReader.GetDateTime(26);
            
            if (!dbReader.IsDBNull(27))
                item.PairEntryEvent = dbReader.GetDateTime(27);
            
            if (!dbReader.IsDBNull(28))
                item.PairExitEvent = dbReader.GetDateTime(28);
            
            if (!dbReader.IsDBNull(29))
                item.PairEventText = dbReader.GetString(29);
            
            if (!dbReader.IsDBNull(30))
                item.PairIntervalId = dbReader.GetInt32(30);
            
            if (!dbReader.IsDBNull(31))
                item.PairStatisticId = dbReader.GetInt32(31);
            
            if (!dbReader.IsDBNull(32))
                item.PairEntryPlaceId = dbReader.GetInt32(32);
            
            if (!dbReader.IsDBNull(33))
                item.PairExitPlaceId = dbReader.GetInt32(33);
            
            if (!dbReader.IsDBNull(34))
                item.isTemp = Convert.ToBoolean(dbReader.GetValue(34));
            
            if (!dbReader.IsDBNull(35))
                item.DayEntryAccessId = dbReader.GetInt32(35);     
            
            if (!dbReader.IsDBNull(36))
                item.DayQuotaPlaceId = dbReader.GetInt32(36);
            
            if (!dbReader.IsDBNull(37))
                item.IsDaySumCondition = Convert.ToBoolean(dbReader.GetValue(37));
            
            if (!dbReader.IsDBNull(38))
                item.DayEntryCardNumber = dbReader.GetString(38);
            
            if (!dbReader.IsDBNull(39))
                item.DayExitCardNumber = dbReader.GetString(39);
            
            if (!dbReader.IsDBNull(40))
                item.DayLastEntryCardNumber = dbReader.GetString(40);

            if (!dbReader.IsDBNull(41))
                item.DayLastEntryEvent = dbReader.GetDateTime(41);
            
            if (!dbReader.IsDBNull(42))
                item.DayLastEntryPlaceId = dbReader.GetInt32(42);
            
            if (!dbReader.IsDBNull(43))
                item.DayLastEntryAccessId = dbReader.GetInt32(43);
            
            if (!dbReader.IsDBNull(44))
                item.DayLastEntryIntervalId = dbReader.GetInt32(44);
            
            if (!dbReader.IsDBNull(45))
                item.DayLastEntryText = dbReader.GetString(45);
            
            if (!dbReader.IsDBNull(46))
                item.isDayLastEntryError = Convert.ToBoolean(dbReader.GetValue(46));
            
            if (!dbReader.IsDBNull(47))
                item.PermitIntervalId = dbReader.GetInt32(47);
            
            if (!dbReader.IsDBNull(48))
                item.StartDay = dbReader.GetDateTime(48);
            
            if (!dbReader.IsDBNull(49))
                item.OvertimeAnnounceIntervalId = dbReader.GetInt32(49);

            return item;
        }

        /// <summary>
        /// Creates the 49 value parameters, p1_Deleted to p49_OvertimeAnnounceInterval, from the
        /// object. Each is passed through PrepareParameter and added in numbered order. Insert and
        /// Update share this method, so InsertProperties and UpdateProperties must use these exact
        /// names. Id is not among them: Insert gets it from the database, and Update binds it
        /// separately as par_Id.
        /// </summary>
        public static void AddParameters(FentevoCommand command, TAUserStatus objTAUserStatus)
        {
            var param1_Deleted = command.CreateParameter();
            param1_Deleted.ParameterName = "p1_Deleted";
            // Boolean columns use DBManager.DbBoolType and date columns use DBManager.DbDateType,
            // rather than fixed DbType values. The Deleted filter in SelectAll differs, using
            // DbType.Boolean.
            param1_Deleted.DbType = DBManager.DbBoolType;
            param1_Deleted.Value = objTAUserStatus.Deleted;
            DBManager.dbHelper.PrepareParameter(ref param1_Deleted);
            command.Parameters.Add(param1_Deleted);
            
            var param2_userId = command.CreateParameter();
            param2_userId.ParameterName = "p2_userId";
            param2_userId.DbType = System.Data.DbType.Int32;
            // userId is sent as Int32 as it stands, without the zero-to-NULL mapping applied to
            // interval ids.
            param2_userId.Value = objTAUserStatus.userId;
            DBManager.dbHelper.PrepareParameter(ref param2_userId);
            command.Parameters.Add(param2_userId);
            
            var param3_DayEntry = command.CreateParameter();
            param3_DayEntry.ParameterName = "p3_DayEntry";
            param3_DayEntry.DbType = DBManager.DbDateType;
            param3_DayEntry.Value = objTAUserStatus.DayEntry;
            DBManager.dbHelper.PrepareParameter(ref param3_DayEntry);
            command.Parameters.Add(param3_DayEntry);
            
            var param4_DayLastEntry = command.CreateParameter();
            param4_DayLastEntry.ParameterName = "p4_DayLastEntry";
            param4_DayLastEntry.DbType = DBManager.DbDateType;
            param4_DayLastEntry.Value = objTAUserStatus.DayLastEntry;
            DBManager.dbHelper.PrepareParameter(ref param4_DayLastEntry);
            command.Parameters.Add(param4_DayLastEntry);
            
            var param5_DayEntryText = command.CreateParameter();
            param5_DayEntryText.ParameterName = "p5_DayEntryText";
            param5_DayEntryText.DbType = System.Data.DbType.String;
            // A null string is sent as DBNull.Value, so the column becomes NULL; an empty string
            // is still sent as an empty string.
            if (objTAUserStatus.DayEntryText != null)
                param5_DayEntryText.Value = objTAUserStatus.DayEntryText;
            else
                param5_DayEntryText.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param5_DayEntryText);
            command.Parameters.Add(param5_DayEntryText);
            
            var param6_isDayEntryError = command.CreateParameter();
            param6_isDayEntryError.ParameterName = "p6_isDayEntryError";
            param6_isDayEntryError.DbType = DBManager.DbBoolType;
            param6_isDayEntryError.Value = objTAUserStatus.isDayEntryError;
            DBManager.dbHelper.PrepareParameter(ref param6_isDayEntryError);
            command.Parameters.Add(param6_isDayEntryError);
            
            var param7_DayEntryEvent = command.CreateParameter();
            param7_DayEntryEvent.ParameterName = "p7_DayEntryEvent";
            param7_DayEntryEvent.DbType = DBManager.DbDateType;
            // Date values are assigned as they are, with no null or minimum-value check, so
            // whatever the property holds is written.
            param7_DayEntryEvent.Value = objTAUserStatus.DayEntryEvent;
            DBManager.dbHelper.PrepareParameter(ref param7_DayEntryEvent);
            command.Parameters.Add(param7_DayEntryEvent);
            
            var param8_StatisticId = command.CreateParameter();
            param8_StatisticId.ParameterName = "p8_StatisticId";
            param8_StatisticId.DbType = System.Data.DbType.Int32;
            param8_StatisticId.Value = objTAUserStatus.StatisticId;
            DBManager.dbHelper.PrepareParameter(ref param8_StatisticId);
            command.Parameters.Add(param8_StatisticId);
            
            var param9_DayExit = command.CreateParameter();
            param9_DayExit.ParameterName = "p9_DayExit";
            param9_DayExit.DbType = DBManager.DbDateType;
            param9_DayExit.Value = objTAUserStatus.DayExit;
            DBManager.dbHelper.PrepareParameter(ref param9_DayExit);
            command.Parameters.Add(param9_DayExit);
            
            var param10_isExitError = command.CreateParameter();
            param10_isExitError.ParameterName = "p10_isExitError";
            param10_isExitError.DbType = DBManager.DbBoolType;
            param10_isExitError.Value = objTAUserStatus.isExitError;
            DBManager.dbHelper.PrepareParameter(ref param10_isExitError);
            command.Parameters.Add(param10_isExitError);
            
            var param11_DayExitText = command.CreateParameter();
            param11_DayExitText.ParameterName = "p11_DayExitText";
            param11_DayExitText.DbType = System.Data.DbType.String;
            if (objTAUserStatus.DayExitText != null)
                param11_DayExitText.Value = objTAUserStatus.DayExitText;
            else
                param11_DayExitText.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param11_DayExitText);
            command.Parameters.Add(param11_DayExitText);
            
            var param12_DayExitEvent = command.CreateParameter();
            param12_DayExitEvent.ParameterName = "p12_DayExitEvent";
            param12_DayExitEvent.DbType = DBManager.DbDateType;
            param12_DayExitEvent.Value = objTAUserStatus.DayExitEvent;
            DBManager.dbHelper.PrepareParameter(ref param12_DayExitEvent);
            command.Parameters.Add(param12_DayExitEvent);
            
            var param13_LastUserEvent = command.CreateParameter();
            param13_LastUserEvent.ParameterName = "p13_LastUserEvent";
            param13_LastUserEvent.DbType = DBManager.DbDateType;
            param13_LastUserEvent.Value = objTAUserStatus.LastUserEvent;
            DBManager.dbHelper.PrepareParameter(ref param13_LastUserEvent);
            command.Parameters.Add(param13_LastUserEvent);
            
            var param14_IsFirstEvent = command.CreateParameter();
            param14_IsFirstEvent.ParameterName = "p14_IsFirstEvent";
            param14_IsFirstEvent.DbType = DBManager.DbBoolType;
            param14_IsFirstEvent.Value = objTAUserStatus.IsFirstEvent;
            DBManager.dbHelper.PrepareParameter(ref param14_IsFirstEvent);
            command.Parameters.Add(param14_IsFirstEvent);
            
            var param15_IsPresent = command.CreateParameter();
            param15_IsPresent.ParameterName = "p15_IsPresent";
            param15_IsPresent.DbType = DBManager.DbBoolType;
            param15_IsPresent.Value = objTAUserStatus.IsPresent;
            DBManager.dbHelper.PrepareParameter(ref param15_IsPresent);
            command.Parameters.Add(param15_IsPresent);
            
            var param16_IsInHouse = command.CreateParameter();
            param16_IsInHouse.ParameterName = "p16_IsInHouse";
            param16_IsInHouse.DbType = DBManager.DbBoolType;
            param16_IsInHouse.Value = objTAUserStatus.IsInHouse;
            DBManager.dbHelper.PrepareParameter(ref param16_IsInHouse);
            command.Parameters.Add(param16_IsInHouse);
            
            var param17_Interval = command.CreateParameter();
            param17_Interval.ParameterName = "p17_Interval";
            param17_Interval.DbType = System.Data.DbType.Int32;
            // Interval ids of 0 or less are written as NULL: IntervalId 0 becomes DBNull, while
            // IntervalId 7 is written as 7. The parameter name p17_Interval drops the Id suffix
            // the property carries, and the insert and update fragments must use it in that form.
            if (objTAUserStatus.IntervalId > 0)
                param17_Interval.Value = objTAUserStatus.IntervalId;
            else
                param17_Interval.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param17_Interval);
            command.Parameters.Add(param17_Interval);
            
            var param18_InTime = command.CreateParameter();
            param18_InTime.ParameterName = "p18_InTime";
            param18_InTime.DbType = DBManager.DbDateType;
            param18_InTime.Value = objTAUserStatus.InTime;
            DBManager.dbHelper.PrepareParameter(ref param18_InTime);
            command.Parameters.Add(param18_InTime);
            
            var param19_DayEntryInterval = command.CreateParameter();
            param19_DayEntryInterval.ParameterName = "p19_DayEntryInterval";
            param19_DayEntryInterval.DbType = System.Data.DbType.Int32;
            // p19 and p20 apply the same rule to the entry and exit interval ids: 0 or less
            // becomes NULL. Their names also lack the Id suffix.
            if (objTAUserStatus.DayEntryIntervalId > 0)
                param19_DayEntryInterval.Value = objTAUserStatus.DayEntryIntervalId;
            else
                param19_DayEntryInterval.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param19_DayEntryInterval);
            command.Parameters.Add(param19_DayEntryInterval);
            
            var param20_DayExitInterval = command.CreateParameter();
            param20_DayExitInterval.ParameterName = "p20_DayExitInterval";
            param20_DayExitInterval.DbType = System.Data.DbType.Int32;
            if (objTAUserStatus.DayExitIntervalId > 0)
                param20_DayExitInterval.Value = objTAUserStatus.DayExitIntervalId;
            else
                param20_DayExitInterval.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param20_DayExitInterval);
            command.Parameters.Add(param20_DayExitInterval);
            
            var param21_DayEntryPlaceId = command.CreateParameter();
            param21_DayEntryPlaceId.ParameterName = "p21_DayEntryPlaceId";
            param21_DayEntryPlaceId.DbType = System.Data.DbType.Int32;
            // Place ids are sent unchanged, so 0 is stored as 0 rather than NULL, unlike the
            // interval ids.
            param21_DayEntryPlaceId.Value = objTAUserStatus.DayEntryPlaceId;
            DBManager.dbHelper.PrepareParameter(ref param21_DayEntryPlaceId);
            command.Parameters.Add(param21_DayEntryPlaceId);
            
            var param22_DayExitPlaceId = command.CreateParameter();
            param22_DayExitPlaceId.ParameterName = "p22_DayExitPlaceId";
            param22_DayExitPlaceId.DbType = System.Data.DbType.Int32;
            param22_DayExitPlaceId.Value = objTAUserStatus.DayExitPlaceId;
            DBManager.dbHelper.PrepareParameter(ref param22_DayExitPlaceId);
            command.Parameters.Add(param22_DayExitPlaceId);
            
            var param23_isInMultiDay = command.CreateParameter();
            param23_isInMultiDay.ParameterName = "p23_isInMultiDay";
            param23_isInMultiDay.DbType = DBManager.DbBoolType;
            param23_isInMultiDay.Value = objTAUserStatus.isInMultiDay;
            DBManager.dbHelper.PrepareParameter(ref param23_isInMultiDay);
            command.Parameters.Add(param23_isInMultiDay);
            
            var param24_isInNightShift = command.CreateParameter();
            param24_isInNightShift.ParameterName = "p24_isInNightShift";
            param24_isInNightShift.DbType = DBManager.DbBoolType;
            param24_isInNightShift.Value = objTAUserStatus.isInNightShift;
            DBManager.dbHelper.PrepareParameter(ref param24_isInNightShift);
            command.Parameters.Add(param24_isInNightShift);
            
            var param25_PairInTime = command.CreateParameter();
            param25_PairInTime.ParameterName = "p25_PairInTime";
            param25_PairInTime.DbType = DBManager.DbDateType;
            param25_PairInTime.Value = objTAUserStatus.PairInTime;
            DBManager.dbHelper.PrepareParameter(ref param25_PairInTime);
            command.Parameters.Add(param25_PairInTime);
            
            var param26_PairOutTime = command.CreateParameter();
            param26_PairOutTime.ParameterName = "p26_PairOutTime";
            param26_PairOutTime.DbType = DBManager.DbDateType;
            param26_PairOutTime.Value = objTAUserStatus.PairOutTime;
            DBManager.dbHelper.PrepareParameter(ref param26_PairOutTime);
            command.Parameters.Add(param26_PairOutTime);
            
            var param27_PairEntryEvent = command.CreateParameter();
            param27_PairEntryEvent.ParameterName = "p27_PairEntryEvent";
            param27_PairEntryEvent.DbType = DBManager.DbDateType;
            param27_PairEntryEvent.Value = objTAUserStatus.PairEntryEvent;
            DBManager.dbHelper.PrepareParameter(ref param27_PairEntryEvent);
            command.Parameters.Add(param27_PairEntryEvent);
            
            var param28_PairExitEvent = command.CreateParameter();
            param28_PairExitEvent.ParameterName = "p28_PairExitEvent";
            param28_PairExitEvent.DbType = DBManager.DbDateType;
            param28_PairExitEvent.Value = objTAUserStatus.PairExitEvent;
            DBManager.dbHelper.PrepareParameter(ref param28_PairExitEvent);
            command.Parameters.Add(param28_PairExitEvent);
            
            var param29_PairEventText = command.CreateParameter();
            param29_PairEventText.ParameterName = "p29_PairEventText";
            param29_PairEventText.DbType = System.Data.DbType.String;
            if (objTAUserStatus.PairEventText != null)
                param29_PairEventText.Value = objTAUserStatus.PairEventText;
            else
                param29_PairEventText.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param29_PairEventText);
            command.Parameters.Add(param29_PairEventText);
            
            var param30_PairInterval = command.CreateParameter();
            param30_PairInterval.ParameterName = "p30_PairInterval";
            param30_PairInterval.DbType = System.Data.DbType.Int32;
            // Same zero-or-less to NULL rule as p17, under the name p30_PairInterval.
            if (objTAUserStatus.PairIntervalId > 0)
                param30_PairInterval.Value = objTAUserStatus.PairIntervalId;
            else
                param30_PairInterval.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param30_PairInterval);
            command.Parameters.Add(param30_PairInterval);
            
            var param31_PairStatisticId = command.CreateParameter();
            param31_PairStatisticId.ParameterName = "p31_PairStatisticId";
            param31_PairStatisticId.DbType = System.Data.DbType.Int32;
            // Statistic ids are sent unchanged, 0 included.
            param31_PairStatisticId.Value = objTAUserStatus.PairStatisticId;
            DBManager.dbHelper.PrepareParameter(ref param31_PairStatisticId);
            command.Parameters.Add(param31_PairStatisticId);
            
            var param32_PairEntryPlaceId = command.CreateParameter();
            param32_PairEntryPlaceId.ParameterName = "p32_PairEntryPlaceId";
            param32_PairEntryPlaceId.DbType = System.Data.DbType.Int32;
            param32_PairEntryPlaceId.Value = objTAUserStatus.PairEntryPlaceId;
            DBManager.dbHelper.PrepareParameter(ref param32_PairEntryPlaceId);
            command.Parameters.Add(param32_PairEntryPlaceId);
            
            var param33_PairExitPlaceId = command.CreateParameter();
            param33_PairExitPlaceId.ParameterName = "p33_PairExitPlaceId";
            param33_PairExitPlaceId.DbType = System.Data.DbType.Int32;
            param33_PairExitPlaceId.Value = objTAUserStatus.PairExitPlaceId;
            DBManager.dbHelper.PrepareParameter(ref param33_PairExitPlaceId);
            command.Parameters.Add(param33_PairExitPlaceId);
            
            var param34_isTemp = command.CreateParameter();
            param34_isTemp.ParameterName = "p34_isTemp";
            param34_isTemp.DbType = DBManager.DbBoolType;
            param34_isTemp.Value = objTAUserStatus.isTemp;
            DBManager.dbHelper.PrepareParameter(ref param34_isTemp);
            command.Parameters.Add(param34_isTemp);

            var param35_DayEntryAccessId = command.CreateParameter();
            param35_DayEntryAccessId.ParameterName = "p35_DayEntryAccessId";
            // Access ids are sent unchanged, 0 included.
            param35_DayEntryAccessId.DbType = DbType.Int32;
            param35_DayEntryAccessId.Value = objTAUserStatus.DayEntryAccessId;
            DBManager.dbHelper.PrepareParameter(ref param35_DayEntryAccessId);
            command.Parameters.Add(param35_DayEntryAccessId);
            
            var param36_DayQuotaPlaceId = command.CreateParameter();
            param36_DayQuotaPlaceId.ParameterName = "p36_DayQuotaPlaceId";
            param36_DayQuotaPlaceId.DbType = System.Data.DbType.Int32;
            param36_DayQuotaPlaceId.Value = objTAUserStatus.DayQuotaPlaceId;
            DBManager.dbHelper.PrepareParameter(ref param36_DayQuotaPlaceId);
            command.Parameters.Add(param36_DayQuotaPlaceId);
            
            var param37_IsDaySumCondition = command.CreateParameter();
            param37_IsDaySumCondition.ParameterName = "p37_IsDaySumCondition";
            param37_IsDaySumCondition.DbType = DBManager.DbBoolType;
            param37_IsDaySumCondition.Value = objTAUserStatus.IsDaySumCondition;
            DBManager.dbHelper.PrepareParameter(ref param37_IsDaySumCondition);
            command.Parameters.Add(param37_IsDaySumCondition);
            
            var param38_DayEntryCardNumber = command.CreateParameter();
            param38_DayEntryCardNumber.ParameterName = "p38_DayEntryCardNumber";
            param38_DayEntryCardNumber.DbType = DbType.String;
            // Card number strings follow the same null-to-DBNull rule as the other text columns.
            if (objTAUserStatus.DayEntryCardNumber != null)
                param38_DayEntryCardNumber.Value = objTAUserStatus.DayEntryCardNumber;
            else
                param38_DayEntryCardNumber.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param38_DayEntryCardNumber);
            command.Parameters.Add(param38_DayEntryCardNumber);
            
            var param39_DayExitCardNumber = command.CreateParameter();
            param39_DayExitCardNumber.ParameterName = "p39_DayExitCardNumber";
            param39_DayExitCardNumber.DbType = DbType.String;
            if (objTAUserStatus.DayExitCardNumber != null)
                param39_DayExitCardNumber.Value = objTAUserStatus.DayExitCardNumber;
            else
                param39_DayExitCardNumber.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param39_DayExitCardNumber);
            command.Parameters.Add(param39_DayExitCardNumber);
            
            var param40_DayLastEntryCardNumber = command.CreateParameter();
            param40_DayLastEntryCardNumber.ParameterName = "p40_DayLastEntryCardNumber";
            param40_DayLastEntryCardNumber.DbType = DbType.String;
            if (objTAUserStatus.DayLastEntryCardNumber != null)
                param40_DayLastEntryCardNumber.Value = objTAUserStatus.DayLastEntryCardNumber;
            else
                param40_DayLastEntryCardNumber.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param40_DayLastEntryCardNumber);
            command.Parameters.Add(param40_DayLastEntryCardNumber);
            
            var param41_DayLastEntryEvent = command.CreateParameter();
            param41_DayLastEntryEvent.ParameterName = "p41_DayLastEntryEvent";
            param41_DayLastEntryEvent.DbType = DBManager.DbDateType;
            param41_DayLastEntryEvent.Value = objTAUserStatus.DayLastEntryEvent;
            DBManager.dbHelper.PrepareParameter(ref param41_DayLastEntryEvent);
            command.Parameters.Add(param41_DayLastEntryEvent);
            
            var param42_DayLastEntryPlaceId = command.CreateParameter();
            param42_DayLastEntryPlaceId.ParameterName = "p42_DayLastEntryPlaceId";
            param42_DayLastEntryPlaceId.DbType = DbType.Int32;
            param42_DayLastEntryPlaceId.Value = objTAUserStatus.DayLastEntryPlaceId;
            DBManager.dbHelper.PrepareParameter(ref param42_DayLastEntryPlaceId);
            command.Parameters.Add(param42_DayLastEntryPlaceId);
            
            var param43_DayLastEntryAccessId = command.CreateParameter();
            param43_DayLastEntryAccessId.ParameterName = "p43_DayLastEntryAccessId";
            param43_DayLastEntryAccessId.DbType = DbType.Int32;
            param43_DayLastEntryAccessId.Value = objTAUserStatus.DayLastEntryAccessId;
            DBManager.dbHelper.PrepareParameter(ref param43_DayLastEntryAccessId);
            command.Parameters.Add(param43_DayLastEntryAccessId);
            
            var param44_DayLastEntryInterval = command.CreateParameter();
            param44_DayLastEntryInterval.ParameterName = "p44_DayLastEntryInterval";
            param44_DayLastEntryInterval.DbType = DbType.Int32;
            // As with the other interval ids, 0 or less becomes NULL, and the name
            // p44_DayLastEntryInterval has no Id suffix.
            if (objTAUserStatus.DayLastEntryIntervalId > 0)
                param44_DayLastEntryInterval.Value = objTAUserStatus.DayLastEntryIntervalId;
            else
                param44_DayLastEntryInterval.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param44_DayLastEntryInterval);
            command.Parameters.Add(param44_DayLastEntryInterval);
            
            var param45_DayLastEntryText = command.CreateParameter();
            param45_DayLastEntryText.ParameterName = "p45_DayLastEntryText";
            param45_DayLastEntryText.DbType = DbType.String;
            if (objTAUserStatus.DayLastEntryText != null)
                param45_DayLastEntryText.Value = objTAUserStatus.DayLastEntryText;
            else
                param45_DayLastEntryText.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param45_DayLastEntryText);
            command.Parameters.Add(param45_DayLastEntryText);
            
            var param46_isDayLastEntryError = command.CreateParameter();
            param46_isDayLastEntryError.ParameterName = "p46_isDayLastEntryError";
            param46_isDayLastEntryError.DbType = DBManager.DbBoolType;
            param46_isDayLastEntryError.Value = objTAUserStatus.isDayLastEntryError;
            DBManager.dbHelper.PrepareParameter(ref param46_isDayLastEntryError);
            command.Parameters.Add(param46_isDayLastEntryError);
            
            var param47_PermitInterval = command.CreateParameter();
            param47_PermitInterval.ParameterName = "p47_PermitInterval";
            param47_PermitInterval.DbType = DbType.Int32;
            // PermitIntervalId follows the same zero-or-less to NULL rule, under the name
            // p47_PermitInterval.
            if (objTAUserStatus.PermitIntervalId > 0)
                param47_PermitInterval.Value = objTAUserStatus.PermitIntervalId;
            else
                param47_PermitInterval.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param47_PermitInterval);
            command.Parameters.Add(param47_PermitInterval);
            
            var param48_StartDay = command.CreateParameter();
            param48_StartDay.ParameterName = "p48_StartDay";
            param48_StartDay.DbType = DBManager.DbDateType;
            // StartDay is written unchanged, like the other date values.
            param48_StartDay.Value = objTAUserStatus.StartDay;
            DBManager.dbHelper.PrepareParameter(ref param48_StartDay);
            command.Parameters.Add(param48_StartDay);
            
            var param49_OvertimeAnnounceInterval = command.CreateParameter();
            param49_OvertimeAnnounceInterval.ParameterName = "p49_OvertimeAnnounceInterval";
            param49_OvertimeAnnounceInterval.DbType = DbType.Int32;
            // The last parameter applies the interval rule as well, so OvertimeAnnounceIntervalId
            // 0 is stored as NULL under the name p49_OvertimeAnnounceInterval.
            if (objTAUserStatus.OvertimeAnnounceIntervalId > 0)
                param49_OvertimeAnnounceInterval.Value = objTAUserStatus.OvertimeAnnounceIntervalId;
            else
                param49_OvertimeAnnounceInterval.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param49_OvertimeAnnounceInterval);
            command.Parameters.Add(param49_OvertimeAnnounceInterval);
        }
    }
}
