/*
 * Maps FingerTemplate objects to and from one database table by concatenating SQL fragments held
 * in static fields with fixed keywords and the quote character DBManager.IQC. SetSQLs must run
 * before any other method, because until then every fragment is empty and the statements hold no
 * table name, columns or key clause. Writes bind the object's properties through AddParameters
 * under the fixed names p1_Deleted to p13_TemplateType, with par_Id for the key. Reads turn each
 * row into an object through MapFromReader, which reads columns by position. The query methods
 * copy caller-supplied DbMapParameter lists onto the command and let DBManager.dbHelper adapt
 * where clauses, paging and parameters to the database in use.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Holds no instance state; all configuration lives in static fields, so one SetSQLs call
    /// configures every caller in the process.
    /// </summary>
    public class FingerTemplateMap
    {
        /// <summary>
        /// Text placed directly after the quoted table name in Insert, with no space added, so it
        /// must supply its own leading space, column list and VALUES part using the p1_ to p13_
        /// parameter names.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Readable from outside so other mappers can reuse the column list; its column order must
        /// match the ordinals read in MapFromReader.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no separator in Update, Select and Delete, so it must carry its own
        /// leading space and where keyword, and it must refer to the par_Id parameter those methods
        /// bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments at once; later calls overwrite earlier ones for every user
        /// of this class.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        public static string SelectPropertiesWithAlias(string alias)
        {
            // Prefixes the first column and every column after a ", " separator, so "Id, Deleted,
            // UserId" with alias "f" becomes "f.Id, f.Deleted, f.UserId"; columns separated by a
            // comma without a following space get no prefix.
            string properties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return properties;
        }

        /// <summary>
        /// Create an entry in the database for the current object
        /// </summary>
        /// <param name="objFingerTemplate">Object to persist.</param>
        /// <returns>Id of the new entry</returns>
        public static int Insert(FingerTemplate objFingerTemplate)
        {
            string sql =
                "INSERT INTO " +
                DBManager.IQC + TableName + DBManager.IQC +
                InsertProperties
                ;

            // The command is disposed when the block ends, after ExecuteInsert has returned the
            // new key.
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objFingerTemplate);
                // Id is not among the bound parameters; the key comes back from ExecuteInsert and
                // is written onto the passed object as well as returned.
                objFingerTemplate.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(FingerTemplate));
            }
            return objFingerTemplate.Id;
        }

        /// <summary>
        /// Update the current entry in the database.
        /// </summary>
        /// <param name="objFingerTemplate">object to persist.</param>
        /// <returns>Number of affected rows.</returns>
        public static int Update(FingerTemplate objFingerTemplate)
        {
            // UpdateProperties is expected to assign columns from the p1_ to p13_ parameters, and
            // the key clause selects the row through par_Id.
            string sql =
                "UPDATE " + DBManager.IQC + TableName + DBManager.IQC +
                " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter param;
                // The key parameter is added before the column parameters and, unlike them, is not
                // passed through PrepareParameter.
                param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objFingerTemplate.Id;
                command.Parameters.Add(param);

                //add set params
                AddParameters(command, objFingerTemplate);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Select one entry based on primary key.
        /// </summary>
        /// <param name="id">Entry Id.</param>
        /// <returns>FingerTemplate if found, null otherwise.</returns>
        public static FingerTemplate Select(int id)
        {
            // Shares PrimaryKeyWhereClause with Update and Delete, so one par_Id parameter serves
            // all three statements.
            string sql =
                "SELECT " + SelectProperties +
                " FROM " + DBManager.IQC + TableName + DBManager.IQC +
                PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter param;
                param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = id;
                command.Parameters.Add(param);

                FingerTemplate objFingerTemplate = new FingerTemplate();
                // SingleRow tells the provider that at most one row is needed, which fits a lookup
                // by primary key.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // With no matching row the method returns null, and the empty object created
                    // above is discarded.
                    if (dbReader.HasRows && dbReader.Read())
                    {
                        objFingerTemplate = MapFromReader(dbReader);
                    }
                    else
                        return null;
                }
                return objFingerTemplate;
            }
        }
        /// <summary>
        /// Passing only the flag binds to this overload rather than the one with optional
        /// arguments; it forwards with no extra clause and no parameters.
        /// </summary>
        public static List<FingerTemplate> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }
        /// <summary>
        /// Select multiple entries from the database
        /// </summary>
        /// <param name="dbParams">Query Params.</param>
        public static List<FingerTemplate> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            // Any cacheWhereClause must include its own where keyword, because one is added below
            // only when the clause is null or blank.
            string sql =
                "SELECT " + SelectProperties +
                " FROM " + DBManager.IQC + TableName + DBManager.IQC
                ;
            // The clause is appended before the Deleted filter, which is joined to it with "and".
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // With includeDeleted false, rows whose Deleted column is true are filtered out;
                // with true, no filter is added.
                if (!includeDeleted)
                {
                    // For example, a clause "where UserId=" plus a user parameter yields "...
                    // where UserId=... and Deleted=" followed by DbParamChar and "deleted"; with
                    // no clause it yields " where Deleted=...". A blank but non-null clause is
                    // appended first and then gets " where".
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";

                    DbParameter param = command.CreateParameter();
                    param.ParameterName = "deleted";
                    param.DbType = DbType.Boolean;
                    param.Value = false;
                    // The Deleted parameter is added before the caller's parameters, so any caller
                    // parameter named "deleted" would be a second parameter under the same name.
                    DBManager.dbHelper.PrepareParameter(ref param);
                    command.Parameters.Add(param);
                }
                //we need to add db specific params, like @USER / :1
                if (dbParams != null && dbParams.Count > 0)
                {
                    // Caller parameters are copied as given; their names must match the
                    // placeholders inside cacheWhereClause.
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // CommandText is set only here because the Deleted filter above may still extend
                // the statement after the command was created.
                command.CommandText = sql;
                List<FingerTemplate> allEntries = new List<FingerTemplate>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // Each row is mapped in reader order; an empty result set yields an empty
                    // list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        allEntries.Add(MapFromReader(dbReader));
                    }
                }
                return allEntries;
            }
        }

        /// <summary>
        /// Select multiple entries from the database
        /// </summary>
        /// <param name="sqlWhere">Optional Where Clause.</param>
        /// <param name="dbParams">Query Params.</param>
        /// <returns>List of matching entries</returns>
        public static List<FingerTemplate> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes zero for both limit and offset and leaves it to AddOffsetLimitClauses how
            // zero is handled.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Select multiple entries from the database sliced to
        /// chunks of i and j size where i is the size of the chunk and j the offset.
        /// Ideal for paging.
        /// </summary>
        /// <param name="sqlWhere">Optional Where Clause.</param>
        /// <param name="dbParams">Query Params.</param>
        /// <returns>List of matching entries</returns>
        public static List<FingerTemplate> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's clause is normalised by the helper before it is spliced after the table
            // name, so it may be passed with or without the form the helper expects.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql =
                "SELECT " + SelectProperties +
                " FROM " + DBManager.IQC + TableName + DBManager.IQC +
                " " + sqlWhere;
            // Paging is added to the finished statement, so the limit and offset apply after the
            // where clause.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                //we need to add db specific params, like @USER / :1
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                List<FingerTemplate> allEntries = new List<FingerTemplate>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        allEntries.Add(MapFromReader(dbReader));
                    }
                }
                return allEntries;
            }
        }
        /// <summary>
        /// Same as SelectAllWhere, but the caller supplies the whole statement rather than only its
        /// where part.
        /// </summary>
        public static List<FingerTemplate> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Select multiple entries from the database sliced to
        /// chunks of i and j size where i is the size of the chunk and j the offset.
        /// Ideal for paging.
        /// </summary>
        /// <param name="sql">Custom SQL statement.</param>
        /// <param name="dbParams">Query Params.</param>
        /// <returns>List of matching entries</returns>
        public static List<FingerTemplate> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The full statement is passed through the same where-clause preparation, then paged;
            // it must return the columns in the order MapFromReader reads them.
            sql = DBManager.dbHelper.PrepareWhereClause(sql);
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                //we need to add db specific params, like @USER / :1
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                List<FingerTemplate> allEntries = new List<FingerTemplate>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        allEntries.Add(MapFromReader(dbReader));
                    }
                }
                return allEntries;
            }
        }

        /// <summary>
        /// Select one entry from the database
        /// </summary>
        /// <param name="sqlWhere">Optional Where Clause.</param>
        /// <param name="dbParams">Query Params.</param>
        /// <returns>First matching entry, null otherwise</returns>
        public static FingerTemplate SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests a single row at offset zero, so at most one object is mapped even when many
            // rows match.
            List<FingerTemplate> objs = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            // An empty result returns null rather than throwing.
            if (objs != null && 0 < objs.Count)
                return objs[0];
            else
                return null;
        }

        /// <summary>
        /// Counts from the database
        /// </summary>
        /// <param name="sqlWhere">Optional Where Clause.</param>
        /// <param name="dbParams">Query Params.</param>
        /// <returns>Integer matching entries</returns>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql =
                "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC +
                " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                //we need to add db specific params, like @USER / :1
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // such as a 64-bit integer, and fails only if the count exceeds the Int32 range.
                int nEntries = Convert.ToInt32(command.ExecuteScalar());
                return nEntries;
            }
        }

        /// <summary>
        /// Deletes the objFingerTemplate from the database.
        /// </summary>
        /// <param name="objFingerTemplate">Entry to delete.</param>
        /// <returns>Number of affected rows.</returns>
        public static int Delete(FingerTemplate objFingerTemplate)
        {
            // Issues a real DELETE by key rather than setting the Deleted column; only the
            // object's Id is used.
            string sql =
                "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC +
                PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter param;
                param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objFingerTemplate.Id;
                command.Parameters.Add(param);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes all Entries in the Table matching the where clause.
        /// </summary>
        /// <param name="sqlWhere">Optional Where Clause.</param>
        /// <param name="dbParams">Query Params.</param>
        /// <returns>Number of affected rows.</returns>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // The prepared clause decides which rows are removed, so the statement's scope rests
            // entirely on sqlWhere and its parameters.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql =
                "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC +
                " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                //we need to add db specific params, like @USER / :1
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                int nRows = Convert.ToInt32(command.ExecuteNonQuery());
                return nRows;
            }
        }

        #region Intenal Helper functions
        /// <summary>
        /// Reads by ordinal, not by column name, so SelectProperties and any custom statement must
        /// list Id, Deleted, FingerTemplateNumber, UserId, Finger, Template, TemplateSize, Quality,
        /// Content, Changed, ValidFrom, ValidTill, Validator and TemplateType in exactly that
        /// order.
        /// </summary>
        public static FingerTemplate MapFromReader(DbDataReader dbReader)
        {
            FingerTemplate objFingerTemplate = new FingerTemplate();

            // A database NULL in any column leaves that property at the value a new FingerTemplate
            // starts with.
            if (!dbReader.IsDBNull(0))
                objFingerTemplate.Id = dbReader.GetInt32(0);  //Id
            // Convert.ToBoolean on the raw value accepts both boolean columns and numeric ones, so
            // 0 maps to false and any other number to true.
            if (!dbReader.IsDBNull(1))
                objFingerTemplate.Deleted = Convert.ToBoolean(dbReader.GetValue(1));  //Deleted
            if (!dbReader.IsDBNull(2))
                objFingerTemplate.FingerTemplateNumber = dbReader.GetInt32(2);  //FingerTemplateNumber
            if (!dbReader.IsDBNull(3))
                objFingerTemplate.UserId = dbReader.GetInt32(3);  //UserId
            if (!dbReader.IsDBNull(4))
                objFingerTemplate.Finger = (FingerNames)dbReader.GetInt32(4);  //Finger
            if (!dbReader.IsDBNull(5))
                objFingerTemplate.Template = dbReader.GetString(5);  //Template
            if (!dbReader.IsDBNull(6))
                objFingerTemplate.TemplateSize = dbReader.GetInt32(6);  //TemplateSize
            if (!dbReader.IsDBNull(7))
                objFingerTemplate.Quality = dbReader.GetInt32(7);  //Quality
            if (!dbReader.IsDBNull(8))
                objFingerTemplate.Content = dbReader.GetInt32(8);  //Content
            if (!dbReader.IsDBNull(9))
                objFingerTemplate.Changed = Convert.ToBoolean(dbReader.GetValue(9));  //Changed
            if (!dbReader.IsDBNull(10))
                objFingerTemplate.ValidFrom = dbReader.GetDateTime(10);  //ValidFrom
            if (!dbReader.IsDBNull(11))
                objFingerTemplate.ValidTill = dbReader.GetDateTime(11);  //ValidTill
            if (!dbReader.IsDBNull(12))
                objFingerTemplate.Validator = dbReader.GetString(12);  //Validator
            // Cast the same way as Finger, to PelmeRia.FingerTemplateType, with no range check.
            if (!dbReader.IsDBNull(13))
                objFingerTemplate.TemplateType = (PelmeRia.FingerTemplateType)dbReader.GetInt32(13);  //TemplateType

            return objFingerTemplate;
        }

        /// <summary>
        /// Adds thirteen parameters in the fixed order p1 to p13; Insert and Update rely on their
        /// fragments using exactly these names, and Id is bound separately where needed.
        /// </summary>
        public static void AddParameters(FentevoCommand command, FingerTemplate objFingerTemplate)
        {
            DbParameter param;
            param = command.CreateParameter();
            // Booleans use DBManager.DbBoolType instead of a fixed DbType, so the database type
            // follows the configured provider.
            param.ParameterName = "p1_Deleted";
            param.DbType = DBManager.DbBoolType;
            param.Value = objFingerTemplate.Deleted;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p2_FingerTemplateNumber";
            param.DbType = DbType.Int32;
            param.Value = objFingerTemplate.FingerTemplateNumber;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p3_UserId";
            param.DbType = DbType.Int32;
            param.Value = objFingerTemplate.UserId;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p4_Finger";
            param.DbType = DbType.Int32;
            param.Value = objFingerTemplate.Finger;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p5_Template";
            param.DbType = DbType.String;
            // Reference-typed string properties are sent as DBNull when null, so the column is
            // stored as NULL rather than failing on a null value.
            if (objFingerTemplate.Template != null)
                param.Value = objFingerTemplate.Template;
            else
                param.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p6_TemplateSize";
            param.DbType = DbType.Int32;
            param.Value = objFingerTemplate.TemplateSize;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p7_Quality";
            param.DbType = DbType.Int32;
            param.Value = objFingerTemplate.Quality;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p8_Content";
            param.DbType = DbType.Int32;
            param.Value = objFingerTemplate.Content;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p9_Changed";
            param.DbType = DBManager.DbBoolType;
            param.Value = objFingerTemplate.Changed;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p10_ValidFrom";
            // Dates use DBManager.DbDateType, chosen centrally like the boolean type, for both
            // ValidFrom and ValidTill.
            param.DbType = DBManager.DbDateType;
            param.Value = objFingerTemplate.ValidFrom;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p11_ValidTill";
            param.DbType = DBManager.DbDateType;
            param.Value = objFingerTemplate.ValidTill;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p12_Validator";
            param.DbType = DbType.String;
            if (objFingerTemplate.Validator != null)
                param.Value = objFingerTemplate.Validator;
            else
                param.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            // The enum value is assigned as is with type Int32, matching the integer read back and
            // cast in MapFromReader.
            param.ParameterName = "p13_TemplateType";
            param.DbType = DbType.Int32;
            param.Value = objFingerTemplate.TemplateType;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

        }
        #endregion
    }
}
