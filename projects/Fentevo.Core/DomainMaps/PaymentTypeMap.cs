/*
 * Maps PaymentType objects to and from rows of one database table, building each SQL statement by
 * joining SQL fragments held in static fields with the table name. SetSQLs must run first; until
 * then every fragment is an empty string and each statement built here is incomplete. Reads go
 * through MapFromReader, which expects columns in a fixed order, and writes go through
 * AddParameters, which binds six named values. Every method opens its own FentevoCommand from
 * DBManager.dbHelper and disposes it before returning, so no connection or command state is kept
 * between calls.
 */
using Fentevo.DAL;
using Fentevo.Domain.CodeRegisters;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Fentevo.DomainMaps {

    /// <summary>
    /// All members are static, so the SQL fragments set by SetSQLs are shared by every caller in
    /// the process, and a second SetSQLs call changes them for all later calls.
    /// </summary>
    public class PaymentTypeMap {

        /// <summary>
        /// Insert, Update, Select, Where, tableName
        /// </summary>
        /// <param name="insert">SQL used for inserting.</param>
        /// <param name="select">SQL used for selecting.</param>
        /// <param name="update">SQL used for updating.</param>
        /// <param name="primaryKeyWhereClause">WHERE clause on the primary key.</param>
        /// <param name="tableName">Name of the table.</param>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            // Only this method can change SelectProperties, whose setter is private; the other
            // four fragments are protected fields and may also be set by derived classes.
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// Returns the select properties prefixed with the given alias.
        /// </summary>
        /// <param name="alias">The table alias.</param>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // The alias is placed before the first column and after every ", " separator. For
            // example, "Id, Deleted, Description" with alias "p" becomes "p.Id, p.Deleted,
            // p.Description". A column list joined by a bare comma or a line break would leave
            // later columns unprefixed.
            string selectPropertiesAliased = (alias + ".") + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectPropertiesAliased;
        }

        /// <summary>
        /// Inserts the specified payment type.
        /// </summary>
        /// <param name="objPaymentType">The payment type to insert.</param>
        /// <returns>Id of the inserted record.</returns>
        public static int Insert(PaymentType objPaymentType)
        {
            // No space is added after the quoted table name, so InsertProperties must carry its
            // own leading space, column list and value placeholders named p1_Deleted to
            // p6_PaymentDelayFromPartner.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {

                dbCommand.CommandText = sql;
                AddParameters(dbCommand, objPaymentType);
                // The Id is not bound as a parameter; the value from ExecuteInsert is written back
                // onto the passed object, so the caller's instance holds the new Id after the call
                // as well as the return value.
                objPaymentType.Id = DBManager.dbHelper.ExecuteInsert(dbCommand, typeof(PaymentType));

            }
            return objPaymentType.Id;
        }

        /// <summary>
        /// Update record in database
        /// </summary>
        /// <param name="objPaymentType">The payment type to update</param>
        /// <returns>Number of affected rows</returns>
        public static int Update(PaymentType objPaymentType)
        {
            // UpdateProperties and PrimaryKeyWhereClause are joined with no separator, so each
            // fragment must supply its own spacing.
            string sql = (("UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET ") + UpdateProperties) + PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {

                dbCommand.CommandText = sql;
                // par_Id is added ahead of the six p-prefixed parameters from AddParameters, and
                // its name must match the placeholder in PrimaryKeyWhereClause.
                DbParameter par_Id = dbCommand.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objPaymentType.Id;
                dbCommand.Parameters.Add(par_Id);
                AddParameters(dbCommand, objPaymentType);

                // Returns 0 when no row carries that Id, so a caller can tell a missing row from a
                // successful update.
                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Selects the payment type with the specified identifier.
        /// </summary>
        /// <param name="id">The payment type identifier.</param>
        /// <returns>The payment type, or null when not found.</returns>
        public static PaymentType Select(int id)
        {
            // PrimaryKeyWhereClause follows the quoted table name directly, so it must begin with
            // a space; the same clause and par_Id name are reused by Update and Delete.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {

                dbCommand.CommandText = sql;
                DbParameter par_Id = dbCommand.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = id;
                dbCommand.Parameters.Add(par_Id);
                // This empty instance is only a placeholder: it is replaced by the mapped row, or
                // the method returns null before it is used.
                PaymentType objPaymentType = new PaymentType();
                using (DbDataReader dbReader = dbCommand.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    // SingleRow asks the provider for one row; only the first row is read even if
                    // several share the Id.
                    if (dbReader.HasRows && dbReader.Read())
                        objPaymentType = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objPaymentType;
            }
        }

        /// <summary>
        /// Retrieves a <see cref="T:System.Collections.Generic.List`1" /> with all results in the DB.
        /// </summary>
        /// <param name="includeDeleted">If logical deleted data should be included.</param>
        public static List<PaymentType> SelectAll(bool includeDeleted)
        {
            // Passes both optional arguments explicitly so the call binds to the three-argument
            // overload instead of calling itself.
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// Retrieves a <see cref="T:System.Collections.Generic.List`1" /> with all results in the DB.
        /// </summary>
        /// <param name="includeDeleted">If logical deleted data should be included.</param>
        /// <param name="cacheWhereClause">WHERE-like clause to be used for [prepared] cache loading.</param>
        /// <param name="dbParams">DB parameters used in [prepared] cache loading.</param>
        public static List<PaymentType> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            // The statement is built in stages: base select, then the optional cache clause, then
            // the Deleted filter, which is why CommandText is only assigned once all stages are
            // done.
            string sql = ((("SELECT " + SelectProperties) + " FROM ") + DBManager.IQC + TableName + DBManager.IQC);

            // Support for prepared cache
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                if (includeDeleted == false)
                {
                    // With no cache clause this gives "... FROM <table> where Deleted=" plus
                    // DbParamChar and "deleted"; with a clause it gives "... <clause> and
                    // Deleted=...". A whitespace-only clause is still appended but counts as
                    // absent, so " where" is used.
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter parDeleted = dbCommand.CreateParameter();
                    parDeleted.ParameterName = "deleted";
                    parDeleted.DbType = System.Data.DbType.Boolean;
                    // Only rows whose Deleted column equals false are kept; DbType.Boolean is set
                    // here directly rather than DBManager.DbBoolType, as AddParameters uses.
                    parDeleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref parDeleted);
                    dbCommand.Parameters.Add(parDeleted);
                }

                // Add DB params specific for cache preparation, when given.
                if (dbParams != null && dbParams.Count > 0)
                {
                    // Each DbMapParameter is copied by name, type and value, so its names must
                    // match the placeholders inside cacheWhereClause.
                    foreach (var param in dbParams)
                    {
                        DbParameter parDeleted = dbCommand.CreateParameter();
                        parDeleted.ParameterName = param.Name;
                        parDeleted.DbType = param.ParamType;
                        parDeleted.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parDeleted);
                        dbCommand.Parameters.Add(parDeleted);
                    }
                }

                dbCommand.CommandText = sql;
                List<PaymentType> results = new List<PaymentType>();
                using (DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    // An empty result set leaves the list empty rather than null.
                    while (dbReader.HasRows && dbReader.Read())
                        results.Add(MapFromReader(dbReader));
                }

                return results;
            }
        }


        public static List<PaymentType> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset; AddOffsetLimitClauses decides what SQL, if any,
            // those zeros produce.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Unlike SelectAll, no Deleted filter is added here, so logically deleted rows are
        /// returned unless sqlWhere excludes them.
        /// </summary>
        public static List<PaymentType> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // The prepared clause follows a single space after the quoted table name, so sqlWhere
            // must contain its own WHERE keyword if it filters.
            string sql = (((("SELECT " + SelectProperties) + " FROM ") + DBManager.IQC + TableName + DBManager.IQC + " ") + sqlWhere);
            // Paging is applied to the finished statement, after the where clause, so any ORDER BY
            // belongs inside sqlWhere.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                if (dbParams?.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter parDeleted = dbCommand.CreateParameter();
                        parDeleted.ParameterName = param.Name;
                        parDeleted.DbType = param.ParamType;
                        parDeleted.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parDeleted);
                        dbCommand.Parameters.Add(parDeleted);
                    }
                }

                List<PaymentType> results = new List<PaymentType>();
                using (DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        results.Add(MapFromReader(dbReader));
                }
                return results;
            }
        }


        /// <summary>
        /// The caller supplies the whole statement, so its select list must put columns in the
        /// order MapFromReader reads them: Id, Deleted, ExternalId, Description, PaymentKind,
        /// PaymentDelay, PaymentDelayFromPartner.
        /// </summary>
        public static List<PaymentType> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<PaymentType> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string mySql = sql;
            // The full custom statement, not just a where fragment, is passed through
            // PrepareWhereClause before paging is added.
            mySql = DBManager.dbHelper.PrepareWhereClause(mySql);
            mySql = DBManager.dbHelper.AddOffsetLimitClauses(mySql, limit, offset);

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = mySql;

                if (dbParams?.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter parDeleted = dbCommand.CreateParameter();
                        parDeleted.ParameterName = param.Name;
                        parDeleted.DbType = param.ParamType;
                        parDeleted.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parDeleted);
                        dbCommand.Parameters.Add(parDeleted);
                    }
                }

                List<PaymentType> results = new List<PaymentType>();
                using (DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        results.Add(MapFromReader(dbReader));
                }
                return results;
            }
        }


        public static PaymentType SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests a limit of 1 at offset 0, so at most one row is fetched; which row comes
            // first depends on any ordering in sqlWhere.
            List<PaymentType> results = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            // Returns null when nothing matches, matching the behaviour of Select.
            if (results != null && results.Count > 0)
                return results[0];
            else
                return null;
        }


        /// <summary>
        /// Uses the same where clause and parameter handling as SlicedSelectAllWhere, so the count
        /// matches what that method returns with no paging; the Deleted column is not filtered here
        /// either.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                if (dbParams?.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter parDeleted = dbCommand.CreateParameter();
                        parDeleted.ParameterName = param.Name;
                        parDeleted.DbType = param.ParamType;
                        parDeleted.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parDeleted);
                        dbCommand.Parameters.Add(parDeleted);
                    }
                }

                // Convert.ToInt32 accepts the scalar whatever integer type the provider returns
                // for count(*), such as a 64-bit value.
                int result = Convert.ToInt32(dbCommand.ExecuteScalar());

                return result;
            }
        }


        /// <summary>
        /// Deletes the Physicaly record in database
        /// </summary>
        /// <param name="objPaymentType">The payment type to DELETE physically</param>
        /// <returns>Number of affected rows</returns>
        public static int Delete(PaymentType objPaymentType)
        {
            // Only objPaymentType.Id is read; the row is removed outright, unlike the Deleted flag
            // that SelectAll filters on.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {

                dbCommand.CommandText = sql;

                DbParameter par_Id = dbCommand.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objPaymentType.Id;
                dbCommand.Parameters.Add(par_Id);

                // Returns 0 when no row has that Id.
                return dbCommand.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Deletes the Physicaly record in database
        /// </summary>
        /// <param name="sqlWhere">WHERE clause to delete</param>
        /// <param name="dbParams">DB parameters used in the WHERE clause</param>
        /// <returns>Number of affected rows</returns>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Every row matched by the prepared clause is removed, so the clause alone decides the
            // scope of the delete.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                if (dbParams?.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter parameter = dbCommand.CreateParameter();
                        parameter.ParameterName = param.Name;
                        parameter.DbType = param.ParamType;
                        parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        dbCommand.Parameters.Add(parameter);
                    }
                }

                // ExecuteNonQuery already returns an int, so the conversion leaves the
                // affected-row count unchanged.
                int result = Convert.ToInt32(dbCommand.ExecuteNonQuery());

                return result;
            }
        }


        /// <summary>Maps from reader.</summary>
        /// <param name="dbReader">The database reader.</param>
        public static PaymentType MapFromReader(DbDataReader dbReader)
        {
            // Columns are read by position 0 to 6, so SelectProperties and any custom SQL must
            // list them in exactly this order; a NULL column leaves that property at the value
            // PaymentType starts with.
            PaymentType objPaymentType = new PaymentType();

            if (!dbReader.IsDBNull(0))
                objPaymentType.Id = dbReader.GetInt32(0);

            // Convert.ToBoolean on the raw value accepts both boolean and numeric columns; for
            // example a stored 1 becomes true and 0 becomes false.
            if (!dbReader.IsDBNull(1))
                objPaymentType.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

            if (!dbReader.IsDBNull(2))
                objPaymentType.ExternalId = dbReader.GetInt32(2);

            if (!dbReader.IsDBNull(3))
                objPaymentType.Description = dbReader.GetString(3);

            // The integer is cast straight to PaymentKinds; C# does not check the cast, so a
            // stored number with no matching enum member still produces a value.
            if (!dbReader.IsDBNull(4))
                objPaymentType.PaymentKind = (PaymentType.PaymentKinds)dbReader.GetInt32(4);

            if (!dbReader.IsDBNull(5))
                objPaymentType.PaymentDelay = dbReader.GetInt32(5);

            if (!dbReader.IsDBNull(6))
                objPaymentType.PaymentDelayFromPartner = Convert.ToBoolean(dbReader.GetValue(6));

            return objPaymentType;
        }


        /// <summary>
        /// Adds the Insert/Update parameters to command Object
        /// </summary>
        /// <param name="command">The Command object</param>
        /// <param name="objPaymentType">The payment type.</param>
        public static void AddParameters(FentevoCommand command, PaymentType objPaymentType)
        {
            // The Id is not bound here; Insert takes it from ExecuteInsert and Update and Delete
            // bind par_Id themselves. The names p1_ to p6_ must match the placeholders in
            // InsertProperties and UpdateProperties.
            DbParameter par_Deleted = command.CreateParameter();
            par_Deleted.ParameterName = "p1_Deleted";
            // Boolean columns take their DbType from DBManager.DbBoolType, so the
            // provider-specific boolean mapping is chosen in one place.
            par_Deleted.DbType = DBManager.DbBoolType;
            par_Deleted.Value = objPaymentType.Deleted;
            DBManager.dbHelper.PrepareParameter(ref par_Deleted);
            command.Parameters.Add(par_Deleted);

            DbParameter par_ExternalId = command.CreateParameter();
            par_ExternalId.ParameterName = "p2_ExternalId";
            par_ExternalId.DbType = System.Data.DbType.Int32;
            par_ExternalId.Value = objPaymentType.ExternalId;
            DBManager.dbHelper.PrepareParameter(ref par_ExternalId);
            command.Parameters.Add(par_ExternalId);

            DbParameter par_Description = command.CreateParameter();
            par_Description.ParameterName = "p3_Description";
            par_Description.DbType = System.Data.DbType.String;
            // A null Description is stored as DBNull.Value so the column is written as SQL NULL.
            if (objPaymentType.Description != null)
                par_Description.Value = objPaymentType.Description;
            else
                par_Description.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_Description);
            command.Parameters.Add(par_Description);

            DbParameter par_PaymentKind = command.CreateParameter();
            par_PaymentKind.ParameterName = "p4_PaymentKind";
            par_PaymentKind.DbType = System.Data.DbType.Int32;
            // The enum value is assigned with DbType Int32, so the stored number is the one
            // MapFromReader casts back to PaymentKinds.
            par_PaymentKind.Value = objPaymentType.PaymentKind;
            DBManager.dbHelper.PrepareParameter(ref par_PaymentKind);
            command.Parameters.Add(par_PaymentKind);

            DbParameter par_PaymentDelay = command.CreateParameter();
            par_PaymentDelay.ParameterName = "p5_PaymentDelay";
            par_PaymentDelay.DbType = System.Data.DbType.Int32;
            // PaymentDelay is sent as given, with no range check here; a negative value reaches
            // the database unchanged.
            par_PaymentDelay.Value = objPaymentType.PaymentDelay;
            DBManager.dbHelper.PrepareParameter(ref par_PaymentDelay);
            command.Parameters.Add(par_PaymentDelay);

            DbParameter par_PaymentDelayFromPartner = command.CreateParameter();
            par_PaymentDelayFromPartner.ParameterName = "p6_PaymentDelayFromPartner";
            par_PaymentDelayFromPartner.DbType = DBManager.DbBoolType;
            // PaymentDelayFromPartner is written with the same DbBoolType as Deleted and read back
            // through Convert.ToBoolean in MapFromReader.
            par_PaymentDelayFromPartner.Value = objPaymentType.PaymentDelayFromPartner;
            DBManager.dbHelper.PrepareParameter(ref par_PaymentDelayFromPartner);
            command.Parameters.Add(par_PaymentDelayFromPartner);
        }


        /// <summary>SQL used for inserting</summary>
        protected static string InsertProperties = string.Empty;

        /// <summary>SQL used for selecting.</summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>SQL used for updating.</summary>
        protected static string UpdateProperties = string.Empty;

        /// <summary>SQL used for updating this register</summary>
        protected static string PrimaryKeyWhereClause = string.Empty;

        /// <summary>Name of used in SQLs</summary>
        protected static string TableName = string.Empty;

    }
}
