/*
 * Maps Permit records to and from one database table through static SQL fragments. SetSQLs must
 * run first, because every statement is built by joining those fragments with the quoted table
 * name. Insert and Update bind the entity's fields through AddParameters. Every read path returns
 * rows through MapFromReader, which reads columns by position. The Where, Custom, Count and
 * DeleteAllWhere paths take caller SQL plus a list of DbMapParameter values and bind each one the
 * same way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Fentevo.Domain.TA;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
    public class PermitMap
    {
        /// <summary>
        /// Static state shared by every caller in the process. These fields stay empty until
        /// SetSQLs assigns them, so any query built before then has no column list, table name or
        /// key condition.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments together; a later call changes the SQL for every method from
        /// then on. The select list must name columns in the order MapFromReader reads them, and
        /// the key clause must refer to the parameter par_Id.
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
        /// Prefixes each column with the alias by putting it before the first name and after every
        /// ", " separator. For example, SelectProperties "Id, UserId, fromTime" with alias "p"
        /// gives "p.Id, p.UserId, p.fromTime". A column joined with a different separator, such as
        /// a bare comma, keeps no prefix.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string selectPropertiesAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectPropertiesAlias;
        }

        /// <summary>
        /// Builds "INSERT INTO " plus the quoted table name plus the stored insert text. The
        /// parameters come from AddParameters, so the insert text has to use the names p1_UserId
        /// through p19_IcsSequence.
        /// </summary>
        public static int Insert(Permit objPermit)
        {
            string sql_Insert = "INSERT INTO " +
                DBManager.IQC + TableName + DBManager.IQC +
                InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql_Insert;
                AddParameters(command, objPermit);

                // The value returned by ExecuteInsert is written back into the passed object, so
                // the caller's Permit carries its new Id as well as the return value.
                objPermit.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Permit));
            }

            return objPermit.Id;
        }

        /// <summary>
        /// Updates one row chosen by Id. The statement joins the SET fragment and the key clause,
        /// so the key clause has to begin with its own WHERE keyword.
        /// </summary>
        public static int Update(Permit objPermit)
        {
            string sql_Update = "UPDATE " +
                DBManager.IQC + TableName + DBManager.IQC +
                " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql_Update;

                // par_Id is added before the column parameters. The Id itself is not part of
                // AddParameters, so it needs its own parameter here.
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32; parId.ParameterName = "par_Id"; parId.Value = objPermit.Id;
                command.Parameters.Add(parId);

                AddParameters(command, objPermit);

                // Returns the provider's affected-row count, which is 0 when no row has this Id.
                int res = command.ExecuteNonQuery();
                return res;
            }
        }

        /// <summary>
        /// Loads the single row whose key equals id and returns null when no row matches.
        /// </summary>
        public static Permit Select(int id)
        {
            string sql_Select = "SELECT " +
                SelectProperties +
                " FROM " +
                DBManager.IQC + TableName + DBManager.IQC +
                PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql_Select;

                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32; parId.ParameterName = "par_Id"; parId.Value = id;
                command.Parameters.Add(parId);

                // This default instance is replaced on a hit and dropped on a miss, so a caller
                // never receives an unread, empty Permit.
                Permit objPermit = new Permit();

                // SingleRow asks the provider for at most one row, because the key clause is
                // expected to match only one.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        objPermit = MapFromReader(dbReader);
                    else
                        return null;

                    return objPermit;
                }
            }
        }

		/// <summary>
		/// The parameterless overload hands two explicit nulls to the overload below, which then
		/// runs the query with no condition and no parameters.
		/// </summary>
		public static List<Permit> SelectAll()
        {
            return SelectAll(null, null);
        }

        /// <summary>
        /// Appends cacheWhereClause exactly as given, after a single space. Unlike the Where
        /// methods, it does not pass the clause through PrepareWhereClause, so the clause must
        /// already be in the form the provider expects.
        /// </summary>
        public static List<Permit> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sqlClause = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if (cacheWhereClause != null)
                sqlClause += " " + cacheWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                // Each DbMapParameter becomes a provider parameter with its name, DbType and value
                // copied over. PrepareParameter then receives it by ref, so it may change or
                // replace the object before it is added.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter dbParam = dbCommand.CreateParameter();
                        dbParam.ParameterName = mapParam.Name;
                        dbParam.DbType = mapParam.ParamType;
                        dbParam.Value = mapParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbParam);

                        dbCommand.Parameters.Add(dbParam);
                    }
                }

                dbCommand.CommandText = sqlClause;

                List<Permit> objList = new List<Permit>();

                using (DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    // The loop stops when Read returns false; on an empty result the list comes
                    // back empty rather than null.
                    while (dbReader.HasRows && dbReader.Read())
                        objList.Add(MapFromReader(dbReader));
                }

                return objList;
            }
        }

		/// <summary>
		/// Delegates with limit 0 and offset 0; what those zeros mean in the query is decided by
		/// AddOffsetLimitClauses.
		/// </summary>
		public static List<Permit> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// sqlWhere is rewritten by PrepareWhereClause only when it is non-empty, then appended
        /// after a space. Because it is appended directly, it has to contain its own WHERE keyword
        /// and may also carry ORDER BY. A null or empty value leaves a plain select of the whole
        /// table before paging is added.
        /// </summary>
        public static List<Permit> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            if (!String.IsNullOrEmpty(sqlWhere))
                sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sqlClause = "SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC +
                               " " + sqlWhere;

            // Paging is applied to the finished statement text, so any ordering that decides which
            // rows fall into a slice must already be in sqlWhere.
            sqlClause = DBManager.dbHelper.AddOffsetLimitClauses(sqlClause, limit, offset);

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlClause;

                if (dbParams != null && dbParams.Count > 0)
                {
                    //--create parameters
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter dbParam = dbCommand.CreateParameter();
                        dbParam.ParameterName = mapParam.Name;
                        dbParam.DbType = mapParam.ParamType;
                        dbParam.Value = mapParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbParam);

                        dbCommand.Parameters.Add(dbParam);
                    }
                }

                List<Permit> objList = new List<Permit>();
                using (DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objList.Add(MapFromReader(dbReader));
                }

                return objList;
            }
        }

		public static List<Permit> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Unlike SlicedSelectAllWhere, the caller supplies the whole statement, and
        /// PrepareWhereClause is applied to all of it, not only to a condition. Its column order
        /// must still match MapFromReader, because every row is mapped by position.
        /// </summary>
        public static List<Permit> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string sqlClause = sql;

            if (!String.IsNullOrEmpty(sqlClause))
                sqlClause = DBManager.dbHelper.PrepareWhereClause(sqlClause);

            sqlClause = DBManager.dbHelper.AddOffsetLimitClauses(sqlClause, limit, offset);

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlClause;

                if (dbParams != null && dbParams.Count > 0)
                {
                    //--create parameters
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter dbParam = dbCommand.CreateParameter();
                        dbParam.ParameterName = mapParam.Name;
                        dbParam.DbType = mapParam.ParamType;
                        dbParam.Value = mapParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbParam);

                        dbCommand.Parameters.Add(dbParam);
                    }
                }

                List<Permit> objList = new List<Permit>();
                using (DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objList.Add(MapFromReader(dbReader));
                }

                return objList;
            }
        }

		/// <summary>
		/// Requests a slice of limit 1 at offset 0 and returns its first element, or null when the
		/// list is empty. Without an ordering in sqlWhere, which matching row comes back is up to
		/// the database.
		/// </summary>
		public static Permit SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<Permit> objList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (objList != null && objList.Count > 0)
                return objList[0];
            else
                return null;
        }

        /// <summary>
        /// Uses the same where handling as SlicedSelectAllWhere but selects count(*) with no
        /// paging.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            if (!String.IsNullOrEmpty(sqlWhere))
                sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sqlClause = "SELECT count(*) FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC +
                               " " + sqlWhere;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlClause;

                if (dbParams != null && dbParams.Count > 0)
                {
                    //--create parameters
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter dbParam = dbCommand.CreateParameter();
                        dbParam.ParameterName = mapParam.Name;
                        dbParam.DbType = mapParam.ParamType;
                        dbParam.Value = mapParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbParam);

                        dbCommand.Parameters.Add(dbParam);
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // and turns a null scalar into 0. A count above Int32.MaxValue throws
                // OverflowException.
                int count = Convert.ToInt32(dbCommand.ExecuteScalar());
                return count;
            }
        }

        /// <summary>
        /// Only objPermit.Id is read. The other fields do not affect which row is removed.
        /// </summary>
        public static int Delete(Permit objPermit)
        {
            string sql_Delete = "DELETE FROM " +
                DBManager.IQC.ToString() + TableName + DBManager.IQC +
                PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql_Delete;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32; parId.ParameterName = "par_Id"; parId.Value = objPermit.Id;
                command.Parameters.Add(parId);

                int res = command.ExecuteNonQuery();
                return res;
            }
        }

        /// <summary>
        /// sqlWhere is prepared and appended as in the select paths. With a null or empty sqlWhere
        /// the statement has no condition, so it applies to every row of the table.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            if (!String.IsNullOrEmpty(sqlWhere))
                sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sqlClause = "DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC +
                                " " + sqlWhere;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlClause;

                if (dbParams != null && dbParams.Count > 0)
                {
                    //--create parameters
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter dbParam = dbCommand.CreateParameter();
                        dbParam.ParameterName = mapParam.Name;
                        dbParam.DbType = mapParam.ParamType;
                        dbParam.Value = mapParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbParam);

                        dbCommand.Parameters.Add(dbParam);
                    }
                }

                // ExecuteNonQuery already returns an int, so the result is returned unchanged as
                // the number of deleted rows.
                int rowsAffected = Convert.ToInt32(dbCommand.ExecuteNonQuery());
                return rowsAffected;
            }
        }

		/// <summary>
		/// Reads columns by position 0 to 19, so the select list must have exactly this order; a
		/// shorter list fails once an ordinal is past its end. A NULL column leaves that property
		/// at the value a new Permit starts with.
		/// </summary>
		public static Permit MapFromReader(DbDataReader dbReader)
        {
            Permit objPermit = new Permit();

            if (!dbReader.IsDBNull(0))
                objPermit.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objPermit.UserId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2))
                objPermit.fromTime = dbReader.GetDateTime(2);
            if (!dbReader.IsDBNull(3))
                objPermit.toTime = dbReader.GetDateTime(3);
            if (!dbReader.IsDBNull(4))
                objPermit.location = dbReader.GetInt32(4);
            // Convert.ToBoolean on the raw value lets this column hold either a boolean or a
            // number, where any non-zero number means true; GetBoolean would accept only a true
            // boolean column.
            if (!dbReader.IsDBNull(5))
                objPermit.Used = Convert.ToBoolean(dbReader.GetValue(5));
            if (!dbReader.IsDBNull(6))
                objPermit.PermitComment = dbReader.GetString(6);
            // The stored integer is cast straight to AnnounceStatus, so a number with no matching
            // member still becomes a value of that enum type without error.
            if (!dbReader.IsDBNull(7))
                objPermit.Status = (AnnounceStatus)dbReader.GetInt32(7);
            if (!dbReader.IsDBNull(8))
                objPermit.ProcessedBy = dbReader.GetInt32(8);
            if (!dbReader.IsDBNull(9))
                objPermit.DateRequested = dbReader.GetDateTime(9);
            if (!dbReader.IsDBNull(10))
                objPermit.DateProcesed = dbReader.GetDateTime(10);
            // Same integer-to-enum cast as Status, here into ExitReasonType.
            if (!dbReader.IsDBNull(11))
                objPermit.Reason = (ExitReasonType)dbReader.GetInt32(11);
            if (!dbReader.IsDBNull(12))
                objPermit.Notes = dbReader.GetString(12);
            if (!dbReader.IsDBNull(13))
                objPermit.KeyCode = dbReader.GetInt32(13);
            if (!dbReader.IsDBNull(14))
                objPermit.ThirdAddresseeId = dbReader.GetInt32(14);
            if (!dbReader.IsDBNull(15))
                objPermit.RequestedBy = dbReader.GetInt32(15);
            if (!dbReader.IsDBNull(16))
                objPermit.Recipients = dbReader.GetString(16);
            // Read through Convert.ToBoolean for the same reason as Used at column 5.
            if (!dbReader.IsDBNull(17))
                objPermit.IgnoreInTA = Convert.ToBoolean(dbReader.GetValue(17));
            if (!dbReader.IsDBNull(18))
                objPermit.IcsGuid = dbReader.GetString(18);
            if (!dbReader.IsDBNull(19))
                objPermit.IcsSequence = dbReader.GetInt32(19);

            return objPermit;
        }

		/// <summary>
		/// Binds nineteen parameters named p1_UserId through p19_IcsSequence for Insert and Update;
		/// the Id is bound separately. Each parameter is created, typed, filled, handed to
		/// PrepareParameter by ref, then added. The order they are added in is fixed here.
		/// </summary>
		public static void AddParameters(FentevoCommand command, Permit objPermit)
        {
            DbParameter par1 = command.CreateParameter();
            par1.ParameterName = "p1_UserId"; par1.DbType = System.Data.DbType.Int32; par1.Value = objPermit.UserId;
            DBManager.dbHelper.PrepareParameter(ref par1);
            command.Parameters.Add(par1);

            DbParameter par2 = command.CreateParameter();
            // Date and boolean columns take their DbType from DBManager.DbDateType and
            // DBManager.DbBoolType, while integer and string columns name the DbType directly.
            par2.ParameterName = "p2_fromTime"; par2.DbType = DBManager.DbDateType; par2.Value = objPermit.fromTime;
            DBManager.dbHelper.PrepareParameter(ref par2);
            command.Parameters.Add(par2);

            DbParameter par3 = command.CreateParameter();
            par3.ParameterName = "p3_toTime"; par3.DbType = DBManager.DbDateType; par3.Value = objPermit.toTime;
            DBManager.dbHelper.PrepareParameter(ref par3);
            command.Parameters.Add(par3);

            DbParameter par4 = command.CreateParameter();
            par4.ParameterName = "p4_location"; par4.DbType = System.Data.DbType.Int32; par4.Value = objPermit.location;
            DBManager.dbHelper.PrepareParameter(ref par4);
            command.Parameters.Add(par4);

            DbParameter par5 = command.CreateParameter();
            par5.ParameterName = "p5_Used"; par5.DbType = DBManager.DbBoolType; par5.Value = objPermit.Used;
            DBManager.dbHelper.PrepareParameter(ref par5);
            command.Parameters.Add(par5);

            DbParameter par6 = command.CreateParameter();
            par6.ParameterName = "p6_PermitComment"; par6.DbType = System.Data.DbType.String;
            // A null string is bound as DBNull.Value so the column is written as SQL NULL. Notes,
            // Recipients and IcsGuid are handled the same way below.
            if (objPermit.PermitComment == null)
                par6.Value = DBNull.Value;
            else
                par6.Value = objPermit.PermitComment;
            DBManager.dbHelper.PrepareParameter(ref par6);
            command.Parameters.Add(par6);

            DbParameter par7 = command.CreateParameter();
            // Status is bound as the enum value itself with DbType Int32, so the provider converts
            // it to its integer form. Reason at p11 works the same way.
            par7.ParameterName = "p7_Status"; par7.DbType = System.Data.DbType.Int32; par7.Value = objPermit.Status;
            DBManager.dbHelper.PrepareParameter(ref par7);
            command.Parameters.Add(par7);

            DbParameter par8 = command.CreateParameter();
            par8.ParameterName = "p8_ProcessedBy"; par8.DbType = System.Data.DbType.Int32; par8.Value = objPermit.ProcessedBy;
            DBManager.dbHelper.PrepareParameter(ref par8);
            command.Parameters.Add(par8);

            DbParameter par9 = command.CreateParameter();
            par9.ParameterName = "p9_DateRequested"; par9.DbType = DBManager.DbDateType; par9.Value = objPermit.DateRequested;
            DBManager.dbHelper.PrepareParameter(ref par9);
            command.Parameters.Add(par9);

            DbParameter par10 = command.CreateParameter();
            par10.ParameterName = "p10_DateProcesed"; par10.DbType = DBManager.DbDateType; par10.Value = objPermit.DateProcesed;
            DBManager.dbHelper.PrepareParameter(ref par10);
            command.Parameters.Add(par10);

            DbParameter par11 = command.CreateParameter();
            par11.ParameterName = "p11_Reason"; par11.DbType = System.Data.DbType.Int32; par11.Value = objPermit.Reason;
            DBManager.dbHelper.PrepareParameter(ref par11);
            command.Parameters.Add(par11);

            DbParameter par12 = command.CreateParameter();
            par12.ParameterName = "p12_Notes"; par12.DbType = System.Data.DbType.String;
            if (objPermit.Notes == null)
                par12.Value = DBNull.Value;
            else
                par12.Value = objPermit.Notes;
            DBManager.dbHelper.PrepareParameter(ref par12);
            command.Parameters.Add(par12);

            DbParameter par13 = command.CreateParameter();
            par13.ParameterName = "p13_KeyCode"; par13.DbType = System.Data.DbType.Int32; par13.Value = objPermit.KeyCode;
            DBManager.dbHelper.PrepareParameter(ref par13);
            command.Parameters.Add(par13);

            DbParameter par14 = command.CreateParameter();
            par14.ParameterName = "p14_ThirdAddresseeId"; par14.DbType = System.Data.DbType.Int32; par14.Value = objPermit.ThirdAddresseeId;
            DBManager.dbHelper.PrepareParameter(ref par14);
            command.Parameters.Add(par14);

            DbParameter par15 = command.CreateParameter();
            par15.ParameterName = "p15_RequestedBy"; par15.DbType = System.Data.DbType.Int32; par15.Value = objPermit.RequestedBy;
            DBManager.dbHelper.PrepareParameter(ref par15);
            command.Parameters.Add(par15);

            DbParameter par16 = command.CreateParameter();
            par16.ParameterName = "p16_Recipients"; par16.DbType = System.Data.DbType.String;
            if (objPermit.Recipients == null)
                par16.Value = DBNull.Value;
            else
                par16.Value = objPermit.Recipients;
            DBManager.dbHelper.PrepareParameter(ref par16);
            command.Parameters.Add(par16);

            DbParameter par17 = command.CreateParameter();
            par17.ParameterName = "p17_IgnoreInTA"; par17.DbType = DBManager.DbBoolType; par17.Value = objPermit.IgnoreInTA;
            DBManager.dbHelper.PrepareParameter(ref par17);
            command.Parameters.Add(par17);

            DbParameter par18 = command.CreateParameter();
            par18.ParameterName = "p18_IcsGuid"; par18.DbType = System.Data.DbType.String;
            if (objPermit.IcsGuid == null)
                par18.Value = DBNull.Value;
            else
                par18.Value = objPermit.IcsGuid;
            DBManager.dbHelper.PrepareParameter(ref par18);
            command.Parameters.Add(par18);

            DbParameter par19 = command.CreateParameter();
            par19.ParameterName = "p19_IcsSequence"; par19.DbType = System.Data.DbType.Int32;
            // IcsSequence is compared with null, so it can hold no value; in that case it is
            // stored as SQL NULL and otherwise as an Int32. When read back, a NULL column leaves
            // the property at its starting value.
            if (objPermit.IcsSequence == null)
                par19.Value = DBNull.Value;
            else
                par19.Value = objPermit.IcsSequence;
            DBManager.dbHelper.PrepareParameter(ref par19);
            command.Parameters.Add(par19);

        }
    }
}
