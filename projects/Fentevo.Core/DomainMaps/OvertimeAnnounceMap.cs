/*
 * Reads and writes OvertimeAnnounce records in one database table, using SQL assembled from static
 * text fragments. SetSQLs must run before anything else: it supplies the table name, the column
 * lists and the primary key clause, and until then every statement is built from empty strings.
 * Each method that runs SQL creates a command from DBManager.dbHelper, binds parameters by name,
 * executes the command and turns rows into objects through MapFromReader, which reads columns by
 * position. Insert and Update bind the same sixteen field parameters through AddParameters.
 * Update, Select and Delete also bind par_Id for the primary key clause, and the WHERE-based
 * methods pass caller text through PrepareWhereClause and optional paging through
 * AddOffsetLimitClauses.
 */
namespace Fentevo.DomainMaps
{
   using System;
   using System.Collections.Generic;
   using System.Data;
   using System.Data.Common;
   using Fentevo.Domain.TA;
   using Fentevo.DAL;

    /// <summary>
    /// All state here is static, so it is shared by every caller in the process, and calling
    /// SetSQLs again changes the SQL of every later call.
    /// </summary>
    public class OvertimeAnnounceMap 
    { 

        /// <summary>
        /// Stores the fragments exactly as given. Each one is concatenated with no separator added:
        /// insert follows the quoted table name directly, update follows " SET ", and
        /// primaryKeyWhereClause follows either the table name or the SET body, so each fragment's
        /// own leading text must supply any needed space or keyword. The primary key clause is
        /// expected to use the parameter name par_Id.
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
        /// Puts the alias before the first column and after every ", " separator, so
        /// SelectProperties "Id, UserId, FromTime" with alias "oa" gives "oa.Id, oa.UserId,
        /// oa.FromTime". A column preceded by a comma with no space after it does not get the
        /// prefix.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias) 
        {
            string selectWithAlias = String.Empty;
            selectWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectWithAlias;
        }

        /// <summary>
        /// Text placed right after the quoted table name in INSERT. It must name the placeholders
        /// p1_UserId through p16_IgnoreInTA that AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty; 
        /// <summary>
        /// Column list used by every built-in SELECT. Its order must match the positions 0 to 16
        /// that MapFromReader reads. Callers outside the class can read it but not set it.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty; 
        /// <summary>
        /// SET body for Update. It refers to the same p1 to p16 parameter names as the insert text.
        /// </summary>
        protected static string UpdateProperties = string.Empty; 
        /// <summary>
        /// Shared by Update, Select and Delete, each of which binds only par_Id for it.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty; 
        protected static string TableName = string.Empty; 

        /// <summary>
        /// Inserts the object.
        /// </summary>
        /// <returns>Id of the inserted object.</returns>
        /// <param name="objOvertimeAnnounce">Object of type OvertimeAnnounce which will be inserted in the database.</param>
        public static int Insert(OvertimeAnnounce objOvertimeAnnounce) 
        {             
            // DBManager.IQC is written on both sides of TableName, so the name is enclosed between
            // two copies of it. InsertProperties is appended with no space in between.
            string insert = "INSERT INTO " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = insert;
                AddParameters(command, objOvertimeAnnounce);
                // ExecuteInsert returns the new key, which is written back onto the passed object
                // before it is returned. The caller's instance then carries its database Id.
                objOvertimeAnnounce.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(OvertimeAnnounce));
            }
            return objOvertimeAnnounce.Id;
        } 
        
        /// <summary>
        /// Update an existing object.
        /// </summary>
        /// <returns>Number of affected rows.</returns>
        /// <param name="objOvertimeAnnounce">Object of type OvertimeAnnounce to be updated.</param>
        public static int Update(OvertimeAnnounce objOvertimeAnnounce) 
        {
            // The result has the form UPDATE, quoted table, " SET ", UpdateProperties, then
            // PrimaryKeyWhereClause. Id is not among the sixteen AddParameters values, so the row
            // is found only through par_Id.
            string updateWithPK = "UPDATE " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = updateWithPK;
                // par_Id takes the object's current Id, so an object that was never inserted or
                // loaded updates whatever row matches its Id value.
                DbParameter p_Id = command.CreateParameter();
                p_Id.DbType = DbType.Int32;
                p_Id.ParameterName = "par_Id";
                p_Id.Value = objOvertimeAnnounce.Id;
                command.Parameters.Add(p_Id);
                AddParameters(command, objOvertimeAnnounce);

                // Returns the provider's affected-row count, so 0 means no row had that Id.
                return command.ExecuteNonQuery();
           }
        } 
        
        /// <summary>
        /// Select the object from the database by id.
        /// </summary>
        public static OvertimeAnnounce Select(int id) 
        {
            // Same quoting as Insert, with SelectProperties as the column list and the primary key
            // clause directly after the table.
            string selectWithPK = "SELECT " + SelectProperties
                + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() 
                + PrimaryKeyWhereClause;            
                        
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectWithPK;
                DbParameter p_Id = command.CreateParameter();
                p_Id.DbType = DbType.Int32;
                p_Id.ParameterName = "par_Id";
                p_Id.Value = id;
                command.Parameters.Add(p_Id);
                // This placeholder instance is either replaced by the mapped row or discarded when
                // no row is found.
                OvertimeAnnounce outObject = new OvertimeAnnounce();
                
                // The SingleRow behavior matches the single read below, because at most one row is
                // expected for a primary key.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // When no row matches, the method returns null rather than an empty object, so
                    // callers must check for null.
                    if (dbReader.HasRows && dbReader.Read())
                    {
                        outObject = MapFromReader(dbReader);
                    }
                    else
                    {
                        return null;
                    }
                }
                return outObject;
            }       
        }
    
        /// <summary>
        /// Select all objects from the database.
        /// </summary>
        public static List<OvertimeAnnounce> SelectAll()
        {
            // Passing two nulls returns every row of the table, with no filter and no parameters.
            return SelectAll(null, null);
        }

        /// <summary>
        /// Select all objects from the database.
        /// </summary>
        public static List<OvertimeAnnounce> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            // Unlike the WHERE-based methods, cacheWhereClause is appended as given, after one
            // space, without going through PrepareWhereClause.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString(); 

            if (cacheWhereClause != null)
            {
                sql += " " + cacheWhereClause;
            }

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // A null or empty list adds no parameters. Otherwise each entry becomes a
                // parameter with its name, type and value, goes through PrepareParameter and is
                // added in list order.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbp in dbParams)
                    {
                        DbParameter p = command.CreateParameter();
                        p.ParameterName = dbp.Name;
                        p.DbType = dbp.ParamType;
                        p.Value = dbp.Value;
                        DBManager.dbHelper.PrepareParameter(ref p);
                        command.Parameters.Add(p);
                    }
                }

                command.CommandText = sql;
                var outList = new List<OvertimeAnnounce>();
                
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // The loop ends when Read returns false, so an empty result gives an empty
                    // list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        outList.Add(MapFromReader(dbReader));
                    }
                }
                return outList;
            }         
        }

        /// <summary>        
        /// Select objects from the database by the WHERE string.
        /// </summary>
        /// <param name="sqlWhere">SQL where string.</param>
        /// <param name="dbParams">List of parameters.</param>
        public static List<OvertimeAnnounce> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passing 0 for both limit and offset means neither is applied, as the sliced method
            // describes.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>        
        /// Select objects from the database by the WHERE string.
        /// </summary>
        /// <param name="sqlWhere">SQL where string.</param>
        /// <param name="dbParams">List of parameters.</param>
        /// <param name="limit">Limit the result, if less or equel to zero - ignored.</param>
        /// <param name="offset">Offset the result, if less or equel to zero - ignored.</param>
        public static List<OvertimeAnnounce> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // verify WHERE not to have to many prefix
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // compose the SQL string
            string sql = "SELECT " + SelectProperties
                + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() 
                + " " + sqlWhere;
            
            // Paging is added after the caller's WHERE text, so any ORDER BY that sqlWhere carries
            // decides which rows fall inside the slice.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            // create the command and set its properties
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // CommandText is set before the parameters are added. Both are in place before
                // ExecuteReader runs.
                command.CommandText = sql;
                // prepare parameters
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbp in dbParams)
                    {
                        DbParameter p = command.CreateParameter();
                        p.ParameterName = dbp.Name;
                        p.DbType = dbp.ParamType;
                        p.Value = dbp.Value;
                        DBManager.dbHelper.PrepareParameter(ref p);
                        command.Parameters.Add(p);
                    }
                }
                // execute
                var outList = new List<OvertimeAnnounce>();                
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        // Every row goes through the same positional mapping, so the columns come
                        // from SelectProperties in its stored order.
                        outList.Add(MapFromReader(dbReader));
                    }
                }
                return outList;
            }  
        }

        /// <summary>        
        /// Select some custom-made SQL. Just supply a statement to fetch results from the OvertimeAnnounce database - that is a very limited method. The selected columns have to be in the order expected by the mapping!
        /// </summary>
        /// <param name="sql">Custom SQL string.</param>
        /// <param name="dbParams">List of DbMapParameter parameters.</param>
        public static List<OvertimeAnnounce> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            // Forwards with limit and offset of 0, so no paging clause is applied.
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }


        /// <summary>
        /// Select some custom-made SQL. Just supply a statement to fetch results from the OvertimeAnnounce database - that is a very limited method. The selected columns have to be in the order expected by the mapping!
        /// </summary>
        /// <param name="sql">Custom SQL string.</param>
        /// <param name="dbParams">List of parameters.</param>
        /// <param name="limit">Limit the result, if less or equel to zero - ignored.</param>
        /// <param name="offset">Offset the result, if less or equel to zero - ignored.</param>
        public static List<OvertimeAnnounce> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // verify WHERE not to have to many prefix
            string sqlWhere = sql;
            // The whole caller statement, not only a WHERE clause, goes through PrepareWhereClause
            // and then AddOffsetLimitClauses. Its select list must produce the seventeen columns
            // in the order MapFromReader reads them.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            sqlWhere = DBManager.dbHelper.AddOffsetLimitClauses(sqlWhere, limit, offset);
            
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // No table name or column list is added here. The command runs the caller's text
                // exactly as prepared above.
                command.CommandText = sqlWhere;
                // prepare parameters
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbp in dbParams)
                    {
                        DbParameter p = command.CreateParameter();
                        p.ParameterName = dbp.Name;
                        p.DbType = dbp.ParamType;
                        p.Value = dbp.Value;
                        DBManager.dbHelper.PrepareParameter(ref p);
                        command.Parameters.Add(p);
                    }
                }
                // execute
                var outList = new List<OvertimeAnnounce>();                
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        // A result with fewer columns than MapFromReader reads, or with other
                        // types at those positions, fails when the row is mapped.
                        outList.Add(MapFromReader(dbReader));
                    }
                }
                return outList;
            }  
        }
 
        /// <summary>
        /// Fetches at most one matching row and returns it, or null when nothing matches. Without
        /// an ORDER BY in sqlWhere, which row counts as first is up to the database.
        /// </summary>
        public static OvertimeAnnounce SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Limit 1 with offset 0 keeps the query from reading more than the one row that is
            // used.
            var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (list != null && list.Count > 0)
            {
                return list[0];
            }
            return null;
        }


        /// <summary>
        /// Counts records according the WHERE string.
        /// </summary>
        /// <param name="sqlWhere">SQL where string.</param>
        /// <param name="dbParams">List of parameters.</param>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams) 
        {
            // verify WHERE not to have to many prefix
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // Builds the count over the same quoted table and prepared WHERE text as
            // SlicedSelectAllWhere. No paging is applied.
            string sql = "SELECT count(*) FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbp in dbParams)
                    {
                        DbParameter p = command.CreateParameter();
                        p.ParameterName = dbp.Name;
                        p.DbType = dbp.ParamType;
                        p.Value = dbp.Value;
                        DBManager.dbHelper.PrepareParameter(ref p);
                        command.Parameters.Add(p);
                    }
                }

                // ExecuteScalar returns the count as whatever numeric type the provider uses, and
                // Convert.ToInt32 turns it into an int.
                var affectedRows = Convert.ToInt32(command.ExecuteScalar());
                return affectedRows;
            }  
        }

        /// <summary>
        /// Delete object from database by primary key.
        /// </summary>
        /// <returns>Number of affected rows.</returns>
        /// <param name="objOvertimeAnnounce">Object of type OvertimeAnnounce.</param>
        public static int Delete(OvertimeAnnounce objOvertimeAnnounce) 
        {
            // Only the object's Id is used. Its other fields play no part in which row is removed.
            string deleteWithPK = "DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + PrimaryKeyWhereClause;
        
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = deleteWithPK;
                DbParameter p_Id = command.CreateParameter();
                p_Id.DbType = DbType.Int32;
                p_Id.ParameterName = "par_Id";
                p_Id.Value = objOvertimeAnnounce.Id;
                command.Parameters.Add(p_Id);

                // Returns the affected-row count, so 0 means no row had that Id.
                return command.ExecuteNonQuery();
            }
        } 

        /// <summary>
        /// Deletes object/-s from database by supplied SQL where clause.
        /// </summary>
        /// <returns>Number of affected rows.</returns>
        /// <param name="sqlWhere">SQL where clause.</param>
        /// <param name="dbParams">List of parameters.</param>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // verify WHERE not to have to many prefix
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // The prepared WHERE text is the only restriction on the DELETE. Whatever
            // PrepareWhereClause returns is appended after one space, so text without a condition
            // leaves every row of the table in scope.
            string sql = "DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;
            
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbp in dbParams)
                    {
                        DbParameter p = command.CreateParameter();
                        p.ParameterName = dbp.Name;
                        p.DbType = dbp.ParamType;
                        p.Value = dbp.Value;
                        DBManager.dbHelper.PrepareParameter(ref p);
                        command.Parameters.Add(p);
                    }
                }

                // ExecuteNonQuery already returns an int, so Convert.ToInt32 leaves the value
                // unchanged.
                var affectedRows = Convert.ToInt32(command.ExecuteNonQuery());
                return affectedRows;
            }          
        }

        /// <summary>
        /// Reads the current row by column position, 0 through 16, in the order of the assignments
        /// below, so SelectProperties and any custom SQL must keep that column order. A NULL column
        /// is skipped, which leaves that property at the value a new OvertimeAnnounce gives it.
        /// </summary>
        public static OvertimeAnnounce MapFromReader(DbDataReader dbReader)
        {
            OvertimeAnnounce outObject = new OvertimeAnnounce();
            if (!dbReader.IsDBNull(0))
                outObject.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                outObject.UserId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2))
                outObject.FromTime = dbReader.GetDateTime(2);
            if (!dbReader.IsDBNull(3))
                outObject.ToTime = dbReader.GetDateTime(3);
            if (!dbReader.IsDBNull(4))
                outObject.Duration = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5))
                outObject.KeyCode = dbReader.GetInt32(5);
            // Reading through GetValue and Convert.ToBoolean accepts both boolean and numeric
            // columns: a numeric 0 becomes false and 1 becomes true.
            if (!dbReader.IsDBNull(6))
                outObject.Used = Convert.ToBoolean(dbReader.GetValue(6));
            // The stored integer is cast straight to AnnounceStatus. A number with no named member
            // still becomes an enum value of that number, with no error.
            if (!dbReader.IsDBNull(7))
                outObject.Status = (AnnounceStatus)dbReader.GetInt32(7);
            if (!dbReader.IsDBNull(8))
                outObject.RequestedBy = dbReader.GetInt32(8);
            if (!dbReader.IsDBNull(9))
                outObject.RequestedAt = dbReader.GetDateTime(9);
            if (!dbReader.IsDBNull(10))
                outObject.RequestedComment = dbReader.GetString(10);
            if (!dbReader.IsDBNull(11))
                outObject.RequestedRecipients = dbReader.GetString(11);
            if (!dbReader.IsDBNull(12))
                outObject.ProcessedBy = dbReader.GetInt32(12);
            if (!dbReader.IsDBNull(13))
                outObject.ProcessedAt = dbReader.GetDateTime(13);
            if (!dbReader.IsDBNull(14))
                outObject.ProcessedComment = dbReader.GetString(14);
            if (!dbReader.IsDBNull(15))
                outObject.ProcessedRecipients = dbReader.GetString(15);
            // The last column read is index 16. Adding a field means appending a column to
            // SelectProperties and a new index here.
            if (!dbReader.IsDBNull(16))
                outObject.IgnoreInTA = Convert.ToBoolean(dbReader.GetValue(16));
            return outObject;
        }

        /// <summary>
        /// Binds the sixteen field values by name, from p1_UserId to p16_IgnoreInTA. Insert and
        /// Update both rely on these names appearing in their SQL fragments. Id is not bound here.
        /// Each parameter goes through PrepareParameter before it is added, and date and boolean
        /// types come from DBManager.DbDateType and DbBoolType rather than fixed DbType values.
        /// </summary>
        public static void AddParameters(FentevoCommand command, OvertimeAnnounce objOvertimeAnnounce) 
        { 
            DbParameter p1_UserId = command.CreateParameter();
            p1_UserId.ParameterName = "p1_UserId";
            p1_UserId.DbType = DbType.Int32;
            p1_UserId.Value = objOvertimeAnnounce.UserId;
            DBManager.dbHelper.PrepareParameter(ref p1_UserId);
            command.Parameters.Add(p1_UserId);
            DbParameter p2_FromTime = command.CreateParameter();
            p2_FromTime.ParameterName = "p2_FromTime";
            // The date type comes from DBManager rather than a fixed DbType, and the same setting
            // is used for every date parameter here.
            p2_FromTime.DbType = DBManager.DbDateType;
            p2_FromTime.Value = objOvertimeAnnounce.FromTime;
            DBManager.dbHelper.PrepareParameter(ref p2_FromTime);
            command.Parameters.Add(p2_FromTime);
            DbParameter p3_ToTime = command.CreateParameter();
            p3_ToTime.ParameterName = "p3_ToTime";
            p3_ToTime.DbType = DBManager.DbDateType;
            p3_ToTime.Value = objOvertimeAnnounce.ToTime;
            DBManager.dbHelper.PrepareParameter(ref p3_ToTime);
            command.Parameters.Add(p3_ToTime);
            DbParameter p4_Duration = command.CreateParameter();
            p4_Duration.ParameterName = "p4_Duration";
            p4_Duration.DbType = DbType.Int32;
            p4_Duration.Value = objOvertimeAnnounce.Duration;
            DBManager.dbHelper.PrepareParameter(ref p4_Duration);
            command.Parameters.Add(p4_Duration);
            DbParameter p5_KeyCode = command.CreateParameter();
            p5_KeyCode.ParameterName = "p5_KeyCode";
            p5_KeyCode.DbType = DbType.Int32;
            p5_KeyCode.Value = objOvertimeAnnounce.KeyCode;
            DBManager.dbHelper.PrepareParameter(ref p5_KeyCode);
            command.Parameters.Add(p5_KeyCode);
            DbParameter p6_Used = command.CreateParameter();
            p6_Used.ParameterName = "p6_Used";
            // The boolean type comes from DBManager, and MapFromReader's Convert.ToBoolean reads
            // the stored value back.
            p6_Used.DbType = DBManager.DbBoolType;
            p6_Used.Value = objOvertimeAnnounce.Used;
            DBManager.dbHelper.PrepareParameter(ref p6_Used);
            command.Parameters.Add(p6_Used);
            DbParameter p7_Status = command.CreateParameter();
            p7_Status.ParameterName = "p7_Status";
            p7_Status.DbType = DbType.Int32;
            // The enum value is assigned with DbType.Int32, so it is stored as its underlying
            // number, which the cast in MapFromReader restores.
            p7_Status.Value = objOvertimeAnnounce.Status;
            DBManager.dbHelper.PrepareParameter(ref p7_Status);
            command.Parameters.Add(p7_Status);
            DbParameter p8_RequestedBy = command.CreateParameter();
            p8_RequestedBy.ParameterName = "p8_RequestedBy";
            p8_RequestedBy.DbType = DbType.Int32;
            // A null RequestedBy is sent as DBNull.Value, because ADO.NET parameters need DBNull
            // to write SQL NULL. The same check is repeated for the comment, recipient and
            // ProcessedBy fields below.
            if(objOvertimeAnnounce.RequestedBy == null)
                p8_RequestedBy.Value = DBNull.Value;
            else
                p8_RequestedBy.Value = objOvertimeAnnounce.RequestedBy;
            DBManager.dbHelper.PrepareParameter(ref p8_RequestedBy);
            command.Parameters.Add(p8_RequestedBy);
            DbParameter p9_RequestedAt = command.CreateParameter();
            p9_RequestedAt.ParameterName = "p9_RequestedAt";
            p9_RequestedAt.DbType = DBManager.DbDateType;
            p9_RequestedAt.Value = objOvertimeAnnounce.RequestedAt;
            DBManager.dbHelper.PrepareParameter(ref p9_RequestedAt);
            command.Parameters.Add(p9_RequestedAt);
            DbParameter p10_RequestedComment = command.CreateParameter();
            p10_RequestedComment.ParameterName = "p10_RequestedComment";
            p10_RequestedComment.DbType = DbType.String;
            // A null comment becomes DBNull.Value, so it is stored as SQL NULL rather than an
            // empty string. MapFromReader then leaves the property unset when it reads the row
            // back.
            if(objOvertimeAnnounce.RequestedComment == null)
                p10_RequestedComment.Value = DBNull.Value;
            else
                p10_RequestedComment.Value = objOvertimeAnnounce.RequestedComment;
            DBManager.dbHelper.PrepareParameter(ref p10_RequestedComment);
            command.Parameters.Add(p10_RequestedComment);
            DbParameter p11_RequestedRecipients = command.CreateParameter();
            p11_RequestedRecipients.ParameterName = "p11_RequestedRecipients";
            p11_RequestedRecipients.DbType = DbType.String;
            if(objOvertimeAnnounce.RequestedRecipients == null)
                p11_RequestedRecipients.Value = DBNull.Value;
            else
                p11_RequestedRecipients.Value = objOvertimeAnnounce.RequestedRecipients;
            DBManager.dbHelper.PrepareParameter(ref p11_RequestedRecipients);
            command.Parameters.Add(p11_RequestedRecipients);
            DbParameter p12_ProcessedBy = command.CreateParameter();
            p12_ProcessedBy.ParameterName = "p12_ProcessedBy";
            p12_ProcessedBy.DbType = DbType.Int32;
            // ProcessedBy is compared with null, so a record not yet processed stores SQL NULL in
            // this column instead of a number.
            if(objOvertimeAnnounce.ProcessedBy == null)
                p12_ProcessedBy.Value = DBNull.Value;
            else
                p12_ProcessedBy.Value = objOvertimeAnnounce.ProcessedBy;
            DBManager.dbHelper.PrepareParameter(ref p12_ProcessedBy);
            command.Parameters.Add(p12_ProcessedBy);
            DbParameter p13_ProcessedAt = command.CreateParameter();
            p13_ProcessedAt.ParameterName = "p13_ProcessedAt";
            p13_ProcessedAt.DbType = DBManager.DbDateType;
            p13_ProcessedAt.Value = objOvertimeAnnounce.ProcessedAt;
            DBManager.dbHelper.PrepareParameter(ref p13_ProcessedAt);
            command.Parameters.Add(p13_ProcessedAt);
            DbParameter p14_ProcessedComment = command.CreateParameter();
            p14_ProcessedComment.ParameterName = "p14_ProcessedComment";
            p14_ProcessedComment.DbType = DbType.String;
            if(objOvertimeAnnounce.ProcessedComment == null)
                p14_ProcessedComment.Value = DBNull.Value;
            else
                p14_ProcessedComment.Value = objOvertimeAnnounce.ProcessedComment;
            DBManager.dbHelper.PrepareParameter(ref p14_ProcessedComment);
            command.Parameters.Add(p14_ProcessedComment);
            DbParameter p15_ProcessedRecipients = command.CreateParameter();
            p15_ProcessedRecipients.ParameterName = "p15_ProcessedRecipients";
            p15_ProcessedRecipients.DbType = DbType.String;
            if(objOvertimeAnnounce.ProcessedRecipients == null)
                p15_ProcessedRecipients.Value = DBNull.Value;
            else
                p15_ProcessedRecipients.Value = objOvertimeAnnounce.ProcessedRecipients;
            DBManager.dbHelper.PrepareParameter(ref p15_ProcessedRecipients);
            command.Parameters.Add(p15_ProcessedRecipients);
            // The last parameter pairs with column index 16 in MapFromReader, and its type comes
            // from DBManager.DbBoolType like p6_Used.
            DbParameter p16_IgnoreInTA = command.CreateParameter();
            p16_IgnoreInTA.ParameterName = "p16_IgnoreInTA";
            p16_IgnoreInTA.DbType = DBManager.DbBoolType;
            p16_IgnoreInTA.Value = objOvertimeAnnounce.IgnoreInTA;
            DBManager.dbHelper.PrepareParameter(ref p16_IgnoreInTA);
            command.Parameters.Add(p16_IgnoreInTA);
        } 
    } 
} 
