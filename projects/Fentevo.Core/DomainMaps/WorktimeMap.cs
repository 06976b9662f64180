/*
 * Reads and writes Worktime rows through hand-built SQL. The table name, column lists and
 * primary-key clause are static strings set once through SetSQLs and then shared by every later
 * call in the process. Each query method joins those fragments, wrapping the table name on both
 * sides with DBManager.IQC. Where the caller supplies SQL, it may pass it through
 * dbHelper.PrepareWhereClause and AddOffsetLimitClauses, then binds parameters and runs a command
 * from DBManager.dbHelper.CreateCommand inside a using block. Rows are read back by MapFromReader
 * using column ordinals 0 to 44, and writes go out through AddParameters under the names p1_UserId
 * to p44_UserDocumentId, so the configured fragments must match both that column order and those
 * names. The unsliced and single-row variants delegate to the sliced methods, so paging for each
 * query shape is built in one place.
 */
namespace Fentevo.DomainMaps
{
    using Fentevo.DAL;
    using Fentevo.Domain.TA;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System;

    /// <summary>
    /// All members are static. Subclasses can reach the protected SQL fragments directly, while
    /// SelectProperties can only be set through SetSQLs.
    /// </summary>
    public class WorktimeMap
    {
        /// <summary>
        /// Stores the five SQL fragments that every other method joins into its statements. Because
        /// they are static, calling this again changes the SQL for all later calls in the process.
        /// Before the first call each fragment is an empty string, so Select would send "SELECT
        /// FROM " followed only by DBManager.IQC twice and the key clause would be missing.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            // The values are assigned without checks. A null fragment is treated as empty by the
            // string concatenations elsewhere, except that a null select list makes
            // SelectPropertiesWithAlias throw on Replace.
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }
    
        
        /// <summary>
        /// Puts the alias and a dot in front of each column in SelectProperties. It relies on
        /// columns being separated by exactly a comma and a space. With "Id, UserId, startDay" and
        /// alias "w", the first column gets "w." from the leading concatenation, and Replace turns
        /// each ", " into ", w.", giving "w.Id, w.UserId, w.startDay". A column separated by a bare
        /// comma or a line break would get no alias.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string selectPropertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectPropertiesWithAlias;
        }
        
        /// <summary>
        /// In Insert this text is appended straight after the closing DBManager.IQC with nothing in
        /// between. It has to carry the column list and values part, using the placeholders that
        /// match the p1_ to p44_ names bound by AddParameters.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Readable from outside so other code can reuse the column list. Its order defines the
        /// ordinals MapFromReader reads, so the first column must be Id and the forty-fifth
        /// UserDocumentId.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// In Update this follows " SET " and is followed directly by PrimaryKeyWhereClause. The
        /// assignments must therefore use the p1_ to p44_ names, and any spacing between this text
        /// and the key clause has to come from the fragments themselves.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended directly after the table name in Update, Select and Delete. Each of those binds
        /// only a parameter named par_Id for it, so the clause has to refer to the key under that
        /// name.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Wrapped on both sides by DBManager.IQC in every statement built here.
        /// </summary>
        protected static string TableName = string.Empty;
    
        /// <summary>
        /// Inserts a new row and writes the key returned by dbHelper.ExecuteInsert back into
        /// objWorktime.Id, so the caller's object is changed as well as the value returned. Id is
        /// not bound here; only the 44 non-key properties are sent, through AddParameters.
        /// </summary>
        public static int Insert(Worktime objWorktime)
        {
            string prepCmd = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
    
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = prepCmd;
                AddParameters(command, objWorktime);
                // The returned key overwrites any Id the object held before the call.
                objWorktime.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Worktime));
            }
    
            return objWorktime.Id;
        }
    
        /// <summary>
        /// Updates the row whose key equals objWorktime.Id, writing all 44 non-key properties. It
        /// returns the row count from ExecuteNonQuery, which is 0 when no row has that Id.
        /// </summary>
        public static int Update(Worktime objWorktime)
        {
            string prepCmd = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
    
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = prepCmd;
    
                // par_Id is added before the AddParameters set. Unlike those parameters, it is not
                // passed through PrepareParameter.
                DbParameter param_Id = command.CreateParameter();
                param_Id.DbType = DbType.Int32;
                param_Id.ParameterName = "par_Id";
                param_Id.Value = objWorktime.Id;
                command.Parameters.Add(param_Id);
                
                AddParameters(command, objWorktime);
            
                return command.ExecuteNonQuery();
            }
        }
    
        /// <summary>
        /// Loads one Worktime by primary key, or returns null when no row matches.
        /// </summary>
        public static Worktime Select(int id)
        {
            string prepCmd = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
    
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = prepCmd;
    
                DbParameter param_Id = command.CreateParameter();
                param_Id.DbType = DbType.Int32;
                param_Id.ParameterName = "par_Id";
                param_Id.Value = id;
                command.Parameters.Add(param_Id);
                
                // This instance is replaced by MapFromReader's result when a row is found and
                // discarded otherwise, so it never reaches the caller.
                Worktime objWorktime = new Worktime();
    
                // CommandBehavior.SingleRow tells the provider that one row is expected. Only one
                // Read is made, so if PrimaryKeyWhereClause matched several rows only the first
                // would be mapped.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        objWorktime = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objWorktime;
            }
        }
    
        /// <summary>
        /// Returns every row in the table. It forwards null so the other overload appends no clause
        /// and binds no parameters.
        /// </summary>
        public static List<Worktime> SelectAll()
        {
            return SelectAll(null);
        }

        /// <summary>
        /// Returns all rows, optionally filtered by cacheWhereClause. Unlike the Where, Count and
        /// DeleteAllWhere methods, this clause is appended as given after one space and is not
        /// passed through PrepareWhereClause. It must therefore already be complete SQL for the
        /// database, including any WHERE keyword.
        /// </summary>
        public static List<Worktime> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string prepCmd = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // A null clause leaves the statement unfiltered, while an empty string still appends a
            // trailing space.
            if (cacheWhereClause != null)
                prepCmd += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                //Add parameters
                if (dbParams != null)
                {
                    // Parameters are created only for a non-null, non-empty list. A null or empty
                    // list leaves the command without parameters, which works only if the clause
                    // has no placeholders. The same rule applies in the other methods that take
                    // dbParams.
                    if (dbParams.Count > 0)
                    {
                        foreach (DbMapParameter parItem in dbParams)
                        {
                            DbParameter dbPar = command.CreateParameter();
                            dbPar.ParameterName = parItem.Name;
                            dbPar.DbType = parItem.ParamType;
                            dbPar.Value = parItem.Value;
                            // PrepareParameter takes the DbParameter by ref, so it may change or
                            // replace the instance. The variable is read again after the call, and
                            // that is what gets added to the command.
                            DBManager.dbHelper.PrepareParameter(ref dbPar);
                            command.Parameters.Add(dbPar);
                        }
                    }
                }

                // CommandText is set after the parameters here. Nothing runs until ExecuteReader,
                // so the order does not matter.
                command.CommandText = prepCmd;

                List<Worktime> retValue = new List<Worktime>();
    
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // An empty result leaves retValue as an empty list, never null. Each row goes
                    // through MapFromReader, so the column order of SelectProperties must match
                    // its ordinals.
                    while (dbReader.HasRows && dbReader.Read())
                        retValue.Add(MapFromReader(dbReader));
                }
                return retValue;
            }
        }
    
        /// <summary>
        /// Filters by sqlWhere without slicing, by passing 0 as both limit and offset to
        /// SlicedSelectAllWhere. What those zeros add to the statement is up to
        /// AddOffsetLimitClauses.
        /// </summary>
        public static List<Worktime> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Builds a SELECT of SelectProperties from the table, appends the prepared where clause,
        /// and then hands the whole statement to AddOffsetLimitClauses. Paging is therefore applied
        /// to the complete filtered query, and any ORDER BY in sqlWhere comes before it.
        /// </summary>
        public static List<Worktime> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The clause goes through PrepareWhereClause before being joined. The result is placed
            // after a single space that follows the table name.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string prepCmd = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            //Add offset limit clauses
            prepCmd = DBManager.dbHelper.AddOffsetLimitClauses(prepCmd, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = prepCmd;

                //Add parameters
                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (DbMapParameter parItem in dbParams)
                        {
                            DbParameter dbPar = command.CreateParameter();
                            dbPar.ParameterName = parItem.Name;
                            dbPar.DbType = parItem.ParamType;
                            dbPar.Value = parItem.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbPar);
                            command.Parameters.Add(dbPar);
                        }
                    }
                }

                // Results keep the order the database returns them in. Only an ORDER BY inside
                // sqlWhere fixes that order.
                List<Worktime> retValue = new List<Worktime>();
    
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        retValue.Add(MapFromReader(dbReader));
                }
                return retValue;
            }
        }

        /// <summary>
        /// Runs a full caller-supplied statement rather than a where clause, passing 0 for limit
        /// and offset just as SelectAllWhere does.
        /// </summary>
        public static List<Worktime> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The SQL is used as the whole statement, and each row is mapped by ordinal in
        /// MapFromReader. Its select list must therefore return the same 45 columns in the same
        /// order as SelectProperties. A result with fewer columns makes the reader's indexer throw
        /// on the first missing ordinal.
        /// </summary>
        public static List<Worktime> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            //Prepare full SQL
            string prepCmd = sql;
            // Here the whole statement, not just a where clause, is passed to PrepareWhereClause,
            // the same helper the Where methods apply to their clause.
            prepCmd = DBManager.dbHelper.PrepareWhereClause(prepCmd);

            //Add offset limit clauses
            prepCmd = DBManager.dbHelper.AddOffsetLimitClauses(prepCmd, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = prepCmd;

                //Add parameters
                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (DbMapParameter parItem in dbParams)
                        {
                            DbParameter dbPar = command.CreateParameter();
                            dbPar.ParameterName = parItem.Name;
                            dbPar.DbType = parItem.ParamType;
                            dbPar.Value = parItem.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbPar);
                            command.Parameters.Add(dbPar);
                        }
                    }
                }

                List<Worktime> retValue = new List<Worktime>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        retValue.Add(MapFromReader(dbReader));
                }
                return retValue;
            }
        }

        /// <summary>
        /// Asks SlicedSelectAllWhere for a limit of 1 at offset 0 and returns that row, or null
        /// when nothing matched. Which row comes first depends on any ORDER BY in sqlWhere; without
        /// one the database picks.
        /// </summary>
        public static Worktime SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<Worktime> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (list != null && list.Count > 0)
                return list[0];
            else
                return null;
        }

        /// <summary>
        /// Counts matching rows with the same clause and parameter handling as
        /// SlicedSelectAllWhere, but without paging and without reading any Worktime columns.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string prepCmd = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = prepCmd;

                //Add parameters
                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (DbMapParameter parItem in dbParams)
                        {
                            DbParameter dbPar = command.CreateParameter();
                            dbPar.ParameterName = parItem.Name;
                            dbPar.DbType = parItem.ParamType;
                            dbPar.Value = parItem.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbPar);
                            command.Parameters.Add(dbPar);
                        }
                    }
                }
                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // such as a 64-bit integer or a decimal, and narrows it to int. A count above
                // int.MaxValue would throw OverflowException.
                int retValue =  Convert.ToInt32(command.ExecuteScalar());
                return retValue;
            }
        }
    
        /// <summary>
        /// Deletes by objWorktime.Id alone and ignores the other properties. The object itself,
        /// including its Id, is left unchanged. Returns the number of rows removed, which is 0 if
        /// the key no longer exists.
        /// </summary>
        public static int Delete(Worktime objWorktime)
        {
            string prepCmd = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
    
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = prepCmd;
    
                DbParameter param_Id = command.CreateParameter();
                param_Id.DbType = DbType.Int32;
                param_Id.ParameterName = "par_Id";
                param_Id.Value = objWorktime.Id;
                command.Parameters.Add(param_Id);
                
                return command.ExecuteNonQuery();
            }
        }
    
        /// <summary>
        /// Deletes every row matching the prepared sqlWhere and returns how many were removed.
        /// dbParams defaults to null, so a clause without placeholders needs no list.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string prepCmd = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
    
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = prepCmd;
    
                //Add parameters
                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (DbMapParameter parItem in dbParams)
                        {
                            DbParameter dbPar = command.CreateParameter();
                            dbPar.ParameterName = parItem.Name;
                            dbPar.DbType = parItem.ParamType;
                            dbPar.Value = parItem.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbPar);
                            command.Parameters.Add(dbPar);
                        }
                    }
                }

                int retValue = Convert.ToInt32(command.ExecuteNonQuery());
                return retValue;
            }
        }
    
        /// <summary>
        /// Builds a Worktime from the reader's current row by fixed ordinal. It must be called only
        /// after Read has returned true, on a result whose columns follow the SelectProperties
        /// order. A NULL column skips its assignment and leaves the value that new Worktime() gives
        /// that property.
        /// </summary>
        public static Worktime MapFromReader(DbDataReader dbReader)
        {
            Worktime objWorktime = new Worktime();
    
            // Compared by reference against DBNull.Value, the single instance providers return for
            // NULL. The typed Get call that follows would throw on a NULL column, so each ordinal
            // is checked first.
            if (dbReader[0] != DBNull.Value)
                objWorktime.Id = dbReader.GetInt32(0);
                    
            if (dbReader[1] != DBNull.Value)
                objWorktime.UserId = dbReader.GetInt32(1);
                    
            if (dbReader[2] != DBNull.Value)
                objWorktime.startDay = dbReader.GetDateTime(2);
                    
            if (dbReader[3] != DBNull.Value)
                objWorktime.InTime = dbReader.GetDateTime(3);
                    
            if (dbReader[4] != DBNull.Value)
                objWorktime.InTimeText = dbReader.GetString(4);
                    
            // Flag columns are read with GetValue and Convert.ToBoolean rather than GetBoolean.
            // This way a numeric column works as well as a native boolean: a stored 1 becomes
            // true, 0 becomes false, and any non-zero number is true.
            if (dbReader[5] != DBNull.Value)
                objWorktime.InTimeError = Convert.ToBoolean(dbReader.GetValue(5));
                    
            if (dbReader[6] != DBNull.Value)
                objWorktime.InChanged = Convert.ToBoolean(dbReader.GetValue(6));
                    
            if (dbReader[7] != DBNull.Value)
                objWorktime.OutTime = dbReader.GetDateTime(7);
                    
            if (dbReader[8] != DBNull.Value)
                objWorktime.OutTimeText = dbReader.GetString(8);
                    
            if (dbReader[9] != DBNull.Value)
                objWorktime.OutTimeError = Convert.ToBoolean(dbReader.GetValue(9));
                    
            if (dbReader[10] != DBNull.Value)
                objWorktime.OutChanged = Convert.ToBoolean(dbReader.GetValue(10));
                    
            if (dbReader[11] != DBNull.Value)
                objWorktime.EventInTime = dbReader.GetDateTime(11);
                    
            if (dbReader[12] != DBNull.Value)
                objWorktime.EventOutTime = dbReader.GetDateTime(12);
                    
            if (dbReader[13] != DBNull.Value)
                objWorktime.EventInHweId = dbReader.GetInt32(13);
                    
            if (dbReader[14] != DBNull.Value)
                objWorktime.EventOutHweId = dbReader.GetInt32(14);
                    
            if (dbReader[15] != DBNull.Value)
                objWorktime.EventInPlaceId = dbReader.GetInt32(15);
                    
            if (dbReader[16] != DBNull.Value)
                objWorktime.EventOutPlaceId = dbReader.GetInt32(16);
                    
            if (dbReader[17] != DBNull.Value)
                objWorktime.IntervalId = dbReader.GetInt32(17);
                    
            if (dbReader[18] != DBNull.Value)
                objWorktime.TimetableId = dbReader.GetInt32(18);
                    
            if (dbReader[19] != DBNull.Value)
                objWorktime.sumtime = dbReader.GetInt32(19);
                    
            if (dbReader[20] != DBNull.Value)
                objWorktime.StatId = dbReader.GetInt32(20);
                    
            if (dbReader[21] != DBNull.Value)
                objWorktime.StatChanged = Convert.ToBoolean(dbReader.GetValue(21));
                    
            // The stored integer is cast straight to WorktimesRecordType without a range check. A
            // number that matches no enum member still yields an enum value holding that number.
            if (dbReader[22] != DBNull.Value)
                objWorktime.master = (WorktimesRecordType)dbReader.GetInt32(22);
                    
            // The same unchecked integer cast as the record type above, here to
            // WorktimesDataSource.
            if (dbReader[23] != DBNull.Value)
                objWorktime.datasource = (WorktimesDataSource)dbReader.GetInt32(23);
                    
            if (dbReader[24] != DBNull.Value)
                objWorktime.DayTotal = dbReader.GetInt32(24);
                    
            if (dbReader[25] != DBNull.Value)
                objWorktime.PresentSumTime = dbReader.GetInt32(25);
                    
            if (dbReader[26] != DBNull.Value)
                objWorktime.HandTime = dbReader.GetInt32(26);
                    
            if (dbReader[27] != DBNull.Value)
                objWorktime.DriveCount = dbReader.GetInt32(27);
                    
            if (dbReader[28] != DBNull.Value)
                objWorktime.HandDriveCount = dbReader.GetInt32(28);
                    
            if (dbReader[29] != DBNull.Value)
                objWorktime.isHandDriveCount = Convert.ToBoolean(dbReader.GetValue(29));
                    
            if (dbReader[30] != DBNull.Value)
                objWorktime.LunchCount = dbReader.GetInt32(30);
                    
            if (dbReader[31] != DBNull.Value)
                objWorktime.HandLunchCount = dbReader.GetInt32(31);
                    
            if (dbReader[32] != DBNull.Value)
                objWorktime.isHandLunchCount = Convert.ToBoolean(dbReader.GetValue(32));
                    
            if (dbReader[33] != DBNull.Value)
                objWorktime.Lunch2Count = dbReader.GetInt32(33);
                    
            if (dbReader[34] != DBNull.Value)
                objWorktime.HandLunch2Count = dbReader.GetInt32(34);
                    
            if (dbReader[35] != DBNull.Value)
                objWorktime.isHandLunch2Count = Convert.ToBoolean(dbReader.GetValue(35));
                    
            if (dbReader[36] != DBNull.Value)
                objWorktime.Lunch2Minutes = dbReader.GetInt32(36);
                    
            if (dbReader[37] != DBNull.Value)
                objWorktime.WorkObligation = dbReader.GetInt32(37);
                    
            if (dbReader[38] != DBNull.Value)
                objWorktime.SaldoOnDay = dbReader.GetInt32(38);
                    
            // LastChange is read only when not NULL, although AddParameters always writes it
            // without a null check.
            if (dbReader[39] != DBNull.Value)
                objWorktime.LastChange = dbReader.GetDateTime(39);
                    
            if (dbReader[40] != DBNull.Value)
                objWorktime.hasConfirmedStatistic = Convert.ToBoolean(dbReader.GetValue(40));
                    
            if (dbReader[41] != DBNull.Value)
                objWorktime.ComparativeSaldoOnDay = dbReader.GetInt32(41);
                    
            if (dbReader[42] != DBNull.Value)
                objWorktime.ComparativeWorkObligation = dbReader.GetInt32(42);
                    
            if (dbReader[43] != DBNull.Value)
                objWorktime.IntervalsChanged = Convert.ToBoolean(dbReader.GetValue(43));

            // This pairs with AddParameters, which writes NULL for a UserDocumentId of 0 or less.
            // Reading that NULL back skips this assignment, so an object saved with -1 comes back
            // holding the Worktime default, not -1.
            if (dbReader[44] != DBNull.Value)
                objWorktime.UserDocumentId = dbReader.GetInt32(44);

            return objWorktime;
        }
    
        /// <summary>
        /// Binds the 44 non-key properties as p1_UserId through p44_UserDocumentId, in the same
        /// order as MapFromReader's ordinals 1 to 44, and runs each through
        /// dbHelper.PrepareParameter before adding it. Insert and Update both use it, so
        /// InsertProperties and UpdateProperties must use exactly these names. Renaming one here
        /// without changing the SQL fragments leaves a placeholder unbound.
        /// </summary>
        public static void AddParameters(FentevoCommand command, Worktime objWorktime)
        {
            DbParameter param_p1_UserId = command.CreateParameter();
            param_p1_UserId.ParameterName = "p1_UserId";
            param_p1_UserId.DbType = DbType.Int32;
            param_p1_UserId.Value = objWorktime.UserId;
            DBManager.dbHelper.PrepareParameter(ref param_p1_UserId);
            command.Parameters.Add(param_p1_UserId);
            
            // Date parameters take their DbType from DBManager.DbDateType rather than a fixed
            // DbType, so every date here follows that one setting. startDay is bound without the
            // null check used for the in and out times.
            DbParameter param_p2_startDay = command.CreateParameter();
            param_p2_startDay.ParameterName = "p2_startDay";
            param_p2_startDay.DbType = DBManager.DbDateType;
            param_p2_startDay.Value = objWorktime.startDay;
            DBManager.dbHelper.PrepareParameter(ref param_p2_startDay);
            command.Parameters.Add(param_p2_startDay);
            
            DbParameter param_p3_InTime = command.CreateParameter();
            param_p3_InTime.ParameterName = "p3_InTime";
            param_p3_InTime.DbType = DBManager.DbDateType;
            
            // A null time is sent as DBNull.Value, because ADO.NET needs DBNull rather than null
            // on a parameter to send SQL NULL. The same pattern covers the two text fields,
            // OutTime, EventInTime and EventOutTime.
            if (objWorktime.InTime != null)
                param_p3_InTime.Value = objWorktime.InTime;
            else
                param_p3_InTime.Value = DBNull.Value;
            
            DBManager.dbHelper.PrepareParameter(ref param_p3_InTime);
            command.Parameters.Add(param_p3_InTime);
            
            DbParameter param_p4_InTimeText = command.CreateParameter();
            param_p4_InTimeText.ParameterName = "p4_InTimeText";
            param_p4_InTimeText.DbType = DbType.String;
            
            if (objWorktime.InTimeText != null)
                param_p4_InTimeText.Value = objWorktime.InTimeText;
            else
                param_p4_InTimeText.Value = DBNull.Value;
            
            DBManager.dbHelper.PrepareParameter(ref param_p4_InTimeText);
            command.Parameters.Add(param_p4_InTimeText);
            
            // Flag parameters take DBManager.DbBoolType. They are the write side of the
            // Convert.ToBoolean reads in MapFromReader.
            DbParameter param_p5_InTimeError = command.CreateParameter();
            param_p5_InTimeError.ParameterName = "p5_InTimeError";
            param_p5_InTimeError.DbType = DBManager.DbBoolType;
            param_p5_InTimeError.Value = objWorktime.InTimeError;
            DBManager.dbHelper.PrepareParameter(ref param_p5_InTimeError);
            command.Parameters.Add(param_p5_InTimeError);
            
            DbParameter param_p6_InChanged = command.CreateParameter();
            param_p6_InChanged.ParameterName = "p6_InChanged";
            param_p6_InChanged.DbType = DBManager.DbBoolType;
            param_p6_InChanged.Value = objWorktime.InChanged;
            DBManager.dbHelper.PrepareParameter(ref param_p6_InChanged);
            command.Parameters.Add(param_p6_InChanged);
            
            DbParameter param_p7_OutTime = command.CreateParameter();
            param_p7_OutTime.ParameterName = "p7_OutTime";
            param_p7_OutTime.DbType = DBManager.DbDateType;
            
            if (objWorktime.OutTime != null)
                param_p7_OutTime.Value = objWorktime.OutTime;
            else
                param_p7_OutTime.Value = DBNull.Value;
            
            DBManager.dbHelper.PrepareParameter(ref param_p7_OutTime);
            command.Parameters.Add(param_p7_OutTime);
            
            DbParameter param_p8_OutTimeText = command.CreateParameter();
            param_p8_OutTimeText.ParameterName = "p8_OutTimeText";
            param_p8_OutTimeText.DbType = DbType.String;
            
            if (objWorktime.OutTimeText != null)
                param_p8_OutTimeText.Value = objWorktime.OutTimeText;
            else
                param_p8_OutTimeText.Value = DBNull.Value;
            
            DBManager.dbHelper.PrepareParameter(ref param_p8_OutTimeText);
            command.Parameters.Add(param_p8_OutTimeText);
            
            DbParameter param_p9_OutTimeError = command.CreateParameter();
            param_p9_OutTimeError.ParameterName = "p9_OutTimeError";
            param_p9_OutTimeError.DbType = DBManager.DbBoolType;
            param_p9_OutTimeError.Value = objWorktime.OutTimeError;
            DBManager.dbHelper.PrepareParameter(ref param_p9_OutTimeError);
            command.Parameters.Add(param_p9_OutTimeError);
            
            DbParameter param_p10_OutChanged = command.CreateParameter();
            param_p10_OutChanged.ParameterName = "p10_OutChanged";
            param_p10_OutChanged.DbType = DBManager.DbBoolType;
            param_p10_OutChanged.Value = objWorktime.OutChanged;
            DBManager.dbHelper.PrepareParameter(ref param_p10_OutChanged);
            command.Parameters.Add(param_p10_OutChanged);
            
            DbParameter param_p11_EventInTime = command.CreateParameter();
            param_p11_EventInTime.ParameterName = "p11_EventInTime";
            param_p11_EventInTime.DbType = DBManager.DbDateType;
            
            if (objWorktime.EventInTime != null)
                param_p11_EventInTime.Value = objWorktime.EventInTime;
            else
                param_p11_EventInTime.Value = DBNull.Value;
            
            DBManager.dbHelper.PrepareParameter(ref param_p11_EventInTime);
            command.Parameters.Add(param_p11_EventInTime);
            
            DbParameter param_p12_EventOutTime = command.CreateParameter();
            param_p12_EventOutTime.ParameterName = "p12_EventOutTime";
            param_p12_EventOutTime.DbType = DBManager.DbDateType;
            
            if (objWorktime.EventOutTime != null)
                param_p12_EventOutTime.Value = objWorktime.EventOutTime;
            else
                param_p12_EventOutTime.Value = DBNull.Value;
            
            DBManager.dbHelper.PrepareParameter(ref param_p12_EventOutTime);
            command.Parameters.Add(param_p12_EventOutTime);
            
            // The Hwe, place, interval and timetable ids are bound as plain Int32 values with no
            // null or zero check. A 0 is stored as 0, not as NULL, unlike UserDocumentId.
            DbParameter param_p13_EventInHweId = command.CreateParameter();
            param_p13_EventInHweId.ParameterName = "p13_EventInHweId";
            param_p13_EventInHweId.DbType = DbType.Int32;
            param_p13_EventInHweId.Value = objWorktime.EventInHweId;
            DBManager.dbHelper.PrepareParameter(ref param_p13_EventInHweId);
            command.Parameters.Add(param_p13_EventInHweId);
            
            DbParameter param_p14_EventOutHweId = command.CreateParameter();
            param_p14_EventOutHweId.ParameterName = "p14_EventOutHweId";
            param_p14_EventOutHweId.DbType = DbType.Int32;
            param_p14_EventOutHweId.Value = objWorktime.EventOutHweId;
            DBManager.dbHelper.PrepareParameter(ref param_p14_EventOutHweId);
            command.Parameters.Add(param_p14_EventOutHweId);
            
            DbParameter param_p15_EventInPlaceId = command.CreateParameter();
            param_p15_EventInPlaceId.ParameterName = "p15_EventInPlaceId";
            param_p15_EventInPlaceId.DbType = DbType.Int32;
            param_p15_EventInPlaceId.Value = objWorktime.EventInPlaceId;
            DBManager.dbHelper.PrepareParameter(ref param_p15_EventInPlaceId);
            command.Parameters.Add(param_p15_EventInPlaceId);
            
            DbParameter param_p16_EventOutPlaceId = command.CreateParameter();
            param_p16_EventOutPlaceId.ParameterName = "p16_EventOutPlaceId";
            param_p16_EventOutPlaceId.DbType = DbType.Int32;
            param_p16_EventOutPlaceId.Value = objWorktime.EventOutPlaceId;
            DBManager.dbHelper.PrepareParameter(ref param_p16_EventOutPlaceId);
            command.Parameters.Add(param_p16_EventOutPlaceId);
            
            DbParameter param_p17_IntervalId = command.CreateParameter();
            param_p17_IntervalId.ParameterName = "p17_IntervalId";
            param_p17_IntervalId.DbType = DbType.Int32;
            param_p17_IntervalId.Value = objWorktime.IntervalId;
            DBManager.dbHelper.PrepareParameter(ref param_p17_IntervalId);
            command.Parameters.Add(param_p17_IntervalId);
            
            DbParameter param_p18_TimetableId = command.CreateParameter();
            param_p18_TimetableId.ParameterName = "p18_TimetableId";
            param_p18_TimetableId.DbType = DbType.Int32;
            param_p18_TimetableId.Value = objWorktime.TimetableId;
            DBManager.dbHelper.PrepareParameter(ref param_p18_TimetableId);
            command.Parameters.Add(param_p18_TimetableId);
            
            DbParameter param_p19_sumtime = command.CreateParameter();
            param_p19_sumtime.ParameterName = "p19_sumtime";
            param_p19_sumtime.DbType = DbType.Int32;
            param_p19_sumtime.Value = objWorktime.sumtime;
            DBManager.dbHelper.PrepareParameter(ref param_p19_sumtime);
            command.Parameters.Add(param_p19_sumtime);
            
            DbParameter param_p20_StatId = command.CreateParameter();
            param_p20_StatId.ParameterName = "p20_StatId";
            param_p20_StatId.DbType = DbType.Int32;
            param_p20_StatId.Value = objWorktime.StatId;
            DBManager.dbHelper.PrepareParameter(ref param_p20_StatId);
            command.Parameters.Add(param_p20_StatId);
            
            DbParameter param_p21_StatChanged = command.CreateParameter();
            param_p21_StatChanged.ParameterName = "p21_StatChanged";
            param_p21_StatChanged.DbType = DBManager.DbBoolType;
            param_p21_StatChanged.Value = objWorktime.StatChanged;
            DBManager.dbHelper.PrepareParameter(ref param_p21_StatChanged);
            command.Parameters.Add(param_p21_StatChanged);
            
            // The enum value itself is assigned to Value, with DbType.Int32 set on the parameter.
            // MapFromReader casts the stored integer back to WorktimesRecordType.
            DbParameter param_p22_master = command.CreateParameter();
            param_p22_master.ParameterName = "p22_master";
            param_p22_master.DbType = DbType.Int32;
            param_p22_master.Value = objWorktime.master;
            DBManager.dbHelper.PrepareParameter(ref param_p22_master);
            command.Parameters.Add(param_p22_master);
            
            // Handled the same way as master, with MapFromReader casting back to
            // WorktimesDataSource.
            DbParameter param_p23_datasource = command.CreateParameter();
            param_p23_datasource.ParameterName = "p23_datasource";
            param_p23_datasource.DbType = DbType.Int32;
            param_p23_datasource.Value = objWorktime.datasource;
            DBManager.dbHelper.PrepareParameter(ref param_p23_datasource);
            command.Parameters.Add(param_p23_datasource);
            
            DbParameter param_p24_DayTotal = command.CreateParameter();
            param_p24_DayTotal.ParameterName = "p24_DayTotal";
            param_p24_DayTotal.DbType = DbType.Int32;
            param_p24_DayTotal.Value = objWorktime.DayTotal;
            DBManager.dbHelper.PrepareParameter(ref param_p24_DayTotal);
            command.Parameters.Add(param_p24_DayTotal);
            
            DbParameter param_p25_PresentSumTime = command.CreateParameter();
            param_p25_PresentSumTime.ParameterName = "p25_PresentSumTime";
            param_p25_PresentSumTime.DbType = DbType.Int32;
            param_p25_PresentSumTime.Value = objWorktime.PresentSumTime;
            DBManager.dbHelper.PrepareParameter(ref param_p25_PresentSumTime);
            command.Parameters.Add(param_p25_PresentSumTime);
            
            DbParameter param_p26_HandTime = command.CreateParameter();
            param_p26_HandTime.ParameterName = "p26_HandTime";
            param_p26_HandTime.DbType = DbType.Int32;
            param_p26_HandTime.Value = objWorktime.HandTime;
            DBManager.dbHelper.PrepareParameter(ref param_p26_HandTime);
            command.Parameters.Add(param_p26_HandTime);
            
            DbParameter param_p27_DriveCount = command.CreateParameter();
            param_p27_DriveCount.ParameterName = "p27_DriveCount";
            param_p27_DriveCount.DbType = DbType.Int32;
            param_p27_DriveCount.Value = objWorktime.DriveCount;
            DBManager.dbHelper.PrepareParameter(ref param_p27_DriveCount);
            command.Parameters.Add(param_p27_DriveCount);
            
            DbParameter param_p28_HandDriveCount = command.CreateParameter();
            param_p28_HandDriveCount.ParameterName = "p28_HandDriveCount";
            param_p28_HandDriveCount.DbType = DbType.Int32;
            param_p28_HandDriveCount.Value = objWorktime.HandDriveCount;
            DBManager.dbHelper.PrepareParameter(ref param_p28_HandDriveCount);
            command.Parameters.Add(param_p28_HandDriveCount);
            
            DbParameter param_p29_isHandDriveCount = command.CreateParameter();
            param_p29_isHandDriveCount.ParameterName = "p29_isHandDriveCount";
            param_p29_isHandDriveCount.DbType = DBManager.DbBoolType;
            param_p29_isHandDriveCount.Value = objWorktime.isHandDriveCount;
            DBManager.dbHelper.PrepareParameter(ref param_p29_isHandDriveCount);
            command.Parameters.Add(param_p29_isHandDriveCount);
            
            DbParameter param_p30_LunchCount = command.CreateParameter();
            param_p30_LunchCount.ParameterName = "p30_LunchCount";
            param_p30_LunchCount.DbType = DbType.Int32;
            param_p30_LunchCount.Value = objWorktime.LunchCount;
            DBManager.dbHelper.PrepareParameter(ref param_p30_LunchCount);
            command.Parameters.Add(param_p30_LunchCount);
            
            DbParameter param_p31_HandLunchCount = command.CreateParameter();
            param_p31_HandLunchCount.ParameterName = "p31_HandLunchCount";
            param_p31_HandLunchCount.DbType = DbType.Int32;
            param_p31_HandLunchCount.Value = objWorktime.HandLunchCount;
            DBManager.dbHelper.PrepareParameter(ref param_p31_HandLunchCount);
            command.Parameters.Add(param_p31_HandLunchCount);
            
            DbParameter param_p32_isHandLunchCount = command.CreateParameter();
            param_p32_isHandLunchCount.ParameterName = "p32_isHandLunchCount";
            param_p32_isHandLunchCount.DbType = DBManager.DbBoolType;
            param_p32_isHandLunchCount.Value = objWorktime.isHandLunchCount;
            DBManager.dbHelper.PrepareParameter(ref param_p32_isHandLunchCount);
            command.Parameters.Add(param_p32_isHandLunchCount);
            
            DbParameter param_p33_Lunch2Count = command.CreateParameter();
            param_p33_Lunch2Count.ParameterName = "p33_Lunch2Count";
            param_p33_Lunch2Count.DbType = DbType.Int32;
            param_p33_Lunch2Count.Value = objWorktime.Lunch2Count;
            DBManager.dbHelper.PrepareParameter(ref param_p33_Lunch2Count);
            command.Parameters.Add(param_p33_Lunch2Count);
            
            DbParameter param_p34_HandLunch2Count = command.CreateParameter();
            param_p34_HandLunch2Count.ParameterName = "p34_HandLunch2Count";
            param_p34_HandLunch2Count.DbType = DbType.Int32;
            param_p34_HandLunch2Count.Value = objWorktime.HandLunch2Count;
            DBManager.dbHelper.PrepareParameter(ref param_p34_HandLunch2Count);
            command.Parameters.Add(param_p34_HandLunch2Count);
            
            DbParameter param_p35_isHandLunch2Count = command.CreateParameter();
            param_p35_isHandLunch2Count.ParameterName = "p35_isHandLunch2Count";
            param_p35_isHandLunch2Count.DbType = DBManager.DbBoolType;
            param_p35_isHandLunch2Count.Value = objWorktime.isHandLunch2Count;
            DBManager.dbHelper.PrepareParameter(ref param_p35_isHandLunch2Count);
            command.Parameters.Add(param_p35_isHandLunch2Count);
            
            DbParameter param_p36_Lunch2Minutes = command.CreateParameter();
            param_p36_Lunch2Minutes.ParameterName = "p36_Lunch2Minutes";
            param_p36_Lunch2Minutes.DbType = DbType.Int32;
            param_p36_Lunch2Minutes.Value = objWorktime.Lunch2Minutes;
            DBManager.dbHelper.PrepareParameter(ref param_p36_Lunch2Minutes);
            command.Parameters.Add(param_p36_Lunch2Minutes);
            
            DbParameter param_p37_WorkObligation = command.CreateParameter();
            param_p37_WorkObligation.ParameterName = "p37_WorkObligation";
            param_p37_WorkObligation.DbType = DbType.Int32;
            param_p37_WorkObligation.Value = objWorktime.WorkObligation;
            DBManager.dbHelper.PrepareParameter(ref param_p37_WorkObligation);
            command.Parameters.Add(param_p37_WorkObligation);
            
            DbParameter param_p38_SaldoOnDay = command.CreateParameter();
            param_p38_SaldoOnDay.ParameterName = "p38_SaldoOnDay";
            param_p38_SaldoOnDay.DbType = DbType.Int32;
            param_p38_SaldoOnDay.Value = objWorktime.SaldoOnDay;
            DBManager.dbHelper.PrepareParameter(ref param_p38_SaldoOnDay);
            command.Parameters.Add(param_p38_SaldoOnDay);
            
            // LastChange is written exactly as the object holds it, since nothing here sets the
            // current time. Callers must set it before Insert or Update if it is meant to change.
            DbParameter param_p39_LastChange = command.CreateParameter();
            param_p39_LastChange.ParameterName = "p39_LastChange";
            param_p39_LastChange.DbType = DBManager.DbDateType;
            param_p39_LastChange.Value = objWorktime.LastChange;
            DBManager.dbHelper.PrepareParameter(ref param_p39_LastChange);
            command.Parameters.Add(param_p39_LastChange);
            
            DbParameter param_p40_hasConfirmedStatistic = command.CreateParameter();
            param_p40_hasConfirmedStatistic.ParameterName = "p40_hasConfirmedStatistic";
            param_p40_hasConfirmedStatistic.DbType = DBManager.DbBoolType;
            param_p40_hasConfirmedStatistic.Value = objWorktime.hasConfirmedStatistic;
            DBManager.dbHelper.PrepareParameter(ref param_p40_hasConfirmedStatistic);
            command.Parameters.Add(param_p40_hasConfirmedStatistic);
            
            DbParameter param_p41_ComparativeSaldoOnDay = command.CreateParameter();
            param_p41_ComparativeSaldoOnDay.ParameterName = "p41_ComparativeSaldoOnDay";
            param_p41_ComparativeSaldoOnDay.DbType = DbType.Int32;
            param_p41_ComparativeSaldoOnDay.Value = objWorktime.ComparativeSaldoOnDay;
            DBManager.dbHelper.PrepareParameter(ref param_p41_ComparativeSaldoOnDay);
            command.Parameters.Add(param_p41_ComparativeSaldoOnDay);
            
            DbParameter param_p42_ComparativeWorkObligation = command.CreateParameter();
            param_p42_ComparativeWorkObligation.ParameterName = "p42_ComparativeWorkObligation";
            param_p42_ComparativeWorkObligation.DbType = DbType.Int32;
            param_p42_ComparativeWorkObligation.Value = objWorktime.ComparativeWorkObligation;
            DBManager.dbHelper.PrepareParameter(ref param_p42_ComparativeWorkObligation);
            command.Parameters.Add(param_p42_ComparativeWorkObligation);
            
            DbParameter param_p43_IntervalsChanged = command.CreateParameter();
            param_p43_IntervalsChanged.ParameterName = "p43_IntervalsChanged";
            param_p43_IntervalsChanged.DbType = DBManager.DbBoolType;
            param_p43_IntervalsChanged.Value = objWorktime.IntervalsChanged;
            DBManager.dbHelper.PrepareParameter(ref param_p43_IntervalsChanged);
            command.Parameters.Add(param_p43_IntervalsChanged);

            DbParameter param_p44_UserDocumentId = command.CreateParameter();
            param_p44_UserDocumentId.ParameterName = "p44_UserDocumentId";
            param_p44_UserDocumentId.DbType = DbType.Int32;
            // Only positive ids are stored. For example, 15 is written as 15, while 0 or any
            // negative value is written as NULL.
            if (objWorktime.UserDocumentId > 0)
                param_p44_UserDocumentId.Value = objWorktime.UserDocumentId;
            else
                param_p44_UserDocumentId.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param_p44_UserDocumentId);
            command.Parameters.Add(param_p44_UserDocumentId);
        }
    }
}
