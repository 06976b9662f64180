/*
 * Maps Company objects to and from rows of one database table through static methods that build
 * SQL text from five shared fragments and bind values as command parameters. SetSQLs fills those
 * fragments, and every statement is built from them, so it has to run before any query is made.
 * Each operation asks DBManager.dbHelper for a command, attaches parameters, executes it and
 * disposes it. Reads turn each row into a Company with MapFromReader, and writes take their column
 * values from AddParameters. The unsliced and single-row filtered reads reuse the sliced versions.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// All members are static, so the SQL fragments are the same for every caller in the process
    /// and there is no per-instance state.
    /// </summary>
    public class CompanyMap
    {
        /// <summary>
        /// This field and the four below hold SQL fragments that stay empty until SetSQLs assigns
        /// them; while they are empty, the statements built below have no table name and no
        /// clauses.
        /// </summary>
        protected static string InsertProperties = string.Empty; //NOSONAR : From CodeSmith. 
        public static string SelectProperties { get; private set; } = string.Empty; //NOSONAR : From CodeSmith. Must be accessible for other maps.
        protected static string UpdateProperties = string.Empty; //NOSONAR : From CodeSmith. 
        protected static string PrimaryKeyWhereClause = string.Empty; //NOSONAR : From CodeSmith. 
        protected static string TableName = string.Empty; //NOSONAR : From CodeSmith. 

        /// <summary>
        /// for task.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            // All five fragments are replaced together with no checks, so whatever text is passed
            // here is concatenated unchanged into every statement built afterwards.
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Prefixes every column in the list by replacing each ", " separator, e.g. alias "c"
            // and "Id, Deleted, Name" give "c.Id, c.Deleted, c.Name"; a list separated by commas
            // without a following space would get only its first column prefixed.
            string selectPropertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectPropertiesWithAlias;
        }

        #region BASIC CRUD

        /// <summary>
        /// Performs a INSERT operation.
        /// </summary>
        /// <param name="objCompany">persistent-object that will be inserted</param>
        /// <returns>Assigned ID</returns>
        public static int Insert(Company objCompany)
        {
            // InsertProperties is appended right after the closing quote character with no space
            // added, and its placeholders must match the names p1_Deleted to
            // p10_RegistrationNumber that AddParameters binds.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            // Each call creates and disposes its own command from dbHelper, and nothing is kept
            // between calls.
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objCompany);
                // The key returned by ExecuteInsert is written back into the passed object, so the
                // caller's Company carries the new Id as well as the return value.
                objCompany.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Company));
            }

            return objCompany.Id;
        }

        /// <summary>
        /// Performs a UPDATE operation.
        /// </summary>
        /// <param name="objCompany">persistent-object that will be updated</param>
        /// <returns>Number of rows affected.</returns>
        public static int Update(Company objCompany)
        {
            // PrimaryKeyWhereClause follows UpdateProperties directly and has to reference the
            // par_Id parameter bound below, because Id is not among the columns AddParameters
            // sets.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter par = command.CreateParameter();
                par.DbType = DbType.Int32;
                par.ParameterName = "par_Id";
                par.Value = objCompany.Id;
                command.Parameters.Add(par);
                // Adds the ten column values after par_Id, giving eleven parameters in all.
                AddParameters(command, objCompany);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Performs a SELECT operation and returns the persistent-object with specified Id.
        /// </summary>
        /// <param name="id">persistent-object Id</param>
        /// <returns>Persistent-object...</returns>
        public static Company? Select(int id)
        {
            // Uses the same key fragment as Update and Delete, so par_Id is the parameter name all
            // three bind.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter par = command.CreateParameter();
                par.DbType = DbType.Int32;
                par.ParameterName = "par_Id";
                par.Value = id;
                command.Parameters.Add(par);

                Company objCompany = new Company();
                // SingleRow lets the provider stop after the first row, and only that row is
                // mapped even if more than one matched the key.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // When no row matches, null is returned instead of the empty Company created
                    // above, so callers must check for null.
                    if (dbReader.HasRows && dbReader.Read())
                        objCompany = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objCompany;
            }
        }

        /// <summary>
        /// Performs a SELECT operation and returns the persistent-objects that
        /// are stored in the database, as a List.
        /// </summary>
        /// <returns>List of persistent-objects...</returns>
        public static List<Company?> SelectAll(bool includeDeleted)
        {
            // Passes no extra clause, so the result is every row, or only rows whose Deleted
            // column is false when includeDeleted is false.
            return SelectAll(includeDeleted, null);
        }

        public static List<Company?> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
        {
            // The caller's clause is appended as given, with no "where" added before it, so it
            // must carry its own keyword.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // The extra clause is placed before the deleted filter below, which is joined to it
            // with "and".
            if (cacheWhereClause is not null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // Example: clause "where Code=" followed by a parameter, with includeDeleted
                    // false, becomes that clause plus " and Deleted=" with the parameter marker
                    // and "deleted"; a null or blank clause makes the filter open its own "where"
                    // instead.
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter par = command.CreateParameter();
                    par.ParameterName = "deleted";
                    par.DbType = DbType.Boolean;
                    par.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref par);
                    command.Parameters.Add(par);
                }

                // Caller parameters are bound after the deleted flag and must carry the names used
                // inside cacheWhereClause.
                if (dbParams is not null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = dbMapParam.Name;
                        par.DbType = dbMapParam.ParamType;
                        par.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }

                // CommandText is set only after the optional deleted filter has been appended, so
                // the executed text includes it.
                command.CommandText = sql;

                List<Company?> objCompanyList = new List<Company?>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // Rows are mapped in reader order, and an empty result gives an empty list
                    // rather than null.
                    while (dbReader.HasRows && dbReader.Read())
                        objCompanyList.Add(MapFromReader(dbReader));
                }

                return objCompanyList;
            }
        }

        public static List<Company?> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // Zero limit and offset are handed to AddOffsetLimitClauses, which decides whether any
            // slicing clause is added.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<Company?> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            // The caller's clause goes through PrepareWhereClause before it is appended after one
            // space, and the offset and limit clauses are added to the complete statement
            // afterwards.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // Each caller parameter is bound under its own name and type and goes through
                // PrepareParameter, as in the other filtered methods.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = dbMapParam.Name;
                        par.DbType = dbMapParam.ParamType;
                        par.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }

                List<Company?> objCompanyList = new List<Company?>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objCompanyList.Add(MapFromReader(dbReader));
                }

                return objCompanyList;
            }
        }

        public static List<Company?> SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<Company?> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            string finalSql = sql;
            // The whole statement, not just a where clause, is passed to PrepareWhereClause and
            // then sliced; its select list must return columns in the order MapFromReader reads
            // them, ordinals 0 to 10.
            finalSql = DBManager.dbHelper.PrepareWhereClause(finalSql);
            finalSql = DBManager.dbHelper.AddOffsetLimitClauses(finalSql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText  = finalSql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = dbMapParam.Name;
                        par.DbType = dbMapParam.ParamType;
                        par.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }

                List<Company?> objCompanyList = new List<Company?>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objCompanyList.Add(MapFromReader(dbReader));
                }

                return objCompanyList;
            }
        }

        public static Company? SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // Requests at most one row (limit 1, offset 0) and returns it, or null when nothing
            // matches; without an order by in sqlWhere, which row comes first is left to the
            // database.
            List<Company?> objCompanyList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (objCompanyList != null && objCompanyList.Count > 0)
                return objCompanyList[0];
            return null;
        }

        public static int Count(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // Counts rows matching the prepared clause and reads no columns, so the MapFromReader
            // ordinal order does not apply here.
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = dbMapParam.Name;
                        par.DbType = dbMapParam.ParamType;
                        par.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // such as a 64-bit value, and throws an OverflowException if the count exceeds
                // Int32.MaxValue.
                int result = Convert.ToInt32(command.ExecuteScalar());
                return result;
            }
        }

        /// <summary>
        /// Performs a DELETE operation.
        /// </summary>
        /// <param name="objCompany">persistent-object that will be deleted</param>
        /// <returns>Number of rows affected.</returns>
        public static int Delete(Company objCompany)
        {
            // Removes the row itself by its key and does not read or set the Deleted flag; to mark
            // a company deleted instead, set Deleted and call Update.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter par = command.CreateParameter();
                par.DbType = DbType.Int32;
                par.ParameterName = "par_Id";
                par.Value = objCompany.Id;
                command.Parameters.Add(par);

                // Returns 0 when no row has that Id.
                return command.ExecuteNonQuery();
            }
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // Every row matched by the prepared clause is removed in one statement, and the number
            // removed is returned.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = dbMapParam.Name;
                        par.DbType = dbMapParam.ParamType;
                        par.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }

                int rowsAffected = Convert.ToInt32(command.ExecuteNonQuery());
                return rowsAffected;
            }
        }
        
        #endregion  

        /// <summary>
        /// Reads columns by ordinal 0 to 10, so every select feeding it, SelectProperties and
        /// custom SQL alike, must list Id, Deleted, Name, Code, Address1, Address3, City, PostCode,
        /// Country, VatNumber and RegistrationNumber in that order; a null column leaves that
        /// property at the value a new Company already has.
        /// </summary>
        public static Company MapFromReader(DbDataReader dbReader)
        {
            Company objCompany = new Company();
            if (!dbReader.IsDBNull(0))
                objCompany.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objCompany.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2))
                objCompany.Name = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3))
                objCompany.Code = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4))
                objCompany.Address1 = dbReader.GetString(4);
            if (!dbReader.IsDBNull(5))
                objCompany.Address3 = dbReader.GetString(5);
            if (!dbReader.IsDBNull(6))
                objCompany.City = dbReader.GetString(6);
            if (!dbReader.IsDBNull(7))
                objCompany.PostCode = dbReader.GetString(7);
            if (!dbReader.IsDBNull(8))
                objCompany.Country = dbReader.GetString(8);
            if (!dbReader.IsDBNull(9))
                objCompany.VatNumber = dbReader.GetString(9);
            if (!dbReader.IsDBNull(10))
                objCompany.RegistrationNumber = dbReader.GetString(10);
            
            return objCompany;
        }
        /// <summary>
        /// Binds the ten writable columns under names numbered p1 to p10, leaving Id out; Insert
        /// and Update both depend on it, so a new mapped column needs a parameter here, a
        /// placeholder in the SQL fragments and an ordinal in MapFromReader.
        /// </summary>
        public static void AddParameters(FentevoCommand command, Company objCompany)
        {
            // Deleted...
            DbParameter par_Deleted = command.CreateParameter();
            par_Deleted.ParameterName = "p1_Deleted";
            // Uses DBManager.DbBoolType, not the DbType.Boolean that SelectAll gives its deleted
            // filter.
            par_Deleted.DbType = DBManager.DbBoolType;
            par_Deleted.Value = objCompany.Deleted;
            DBManager.dbHelper.PrepareParameter(ref par_Deleted);
            command.Parameters.Add(par_Deleted);

            // Name...
            DbParameter par_Name = command.CreateParameter();
            par_Name.ParameterName = "p2_Name";
            par_Name.DbType = DbType.String;
            // A null string is sent as DBNull.Value so the column is written as SQL NULL, while an
            // empty string is sent unchanged.
            if (objCompany.Name != null)
                par_Name.Value = objCompany.Name;
            else
                par_Name.Value = System.DBNull.Value;
            // Each parameter goes through PrepareParameter before it is added, the same as the
            // parameters in the filtered reads.
            DBManager.dbHelper.PrepareParameter(ref par_Name);
            command.Parameters.Add(par_Name);

            // Code...
            DbParameter par_Code = command.CreateParameter();
            par_Code.ParameterName = "p3_Code";
            par_Code.DbType = DbType.String;
            if (objCompany.Code != null)
                par_Code.Value = objCompany.Code;
            else
                par_Code.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_Code);
            command.Parameters.Add(par_Code);

            // Address1...
            DbParameter par_Address1 = command.CreateParameter();
            par_Address1.ParameterName = "p4_Address1";
            par_Address1.DbType = DbType.String;
            if (objCompany.Address1 != null)
                par_Address1.Value = objCompany.Address1;
            else
                par_Address1.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_Address1);
            command.Parameters.Add(par_Address1);

            // Address3...
            DbParameter par_Address3 = command.CreateParameter();
            par_Address3.ParameterName = "p5_Address3";
            par_Address3.DbType = DbType.String;
            if (objCompany.Address3 != null)
                par_Address3.Value = objCompany.Address3;
            else
                par_Address3.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_Address3);
            command.Parameters.Add(par_Address3);

            // City...
            DbParameter par_City = command.CreateParameter();
            par_City.ParameterName = "p6_City";
            par_City.DbType = DbType.String;
            if (objCompany.City != null)
                par_City.Value = objCompany.City;
            else
                par_City.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_City);
            command.Parameters.Add(par_City);

            // PostCode...
            DbParameter par_PostCode = command.CreateParameter();
            par_PostCode.ParameterName = "p7_PostCode";
            par_PostCode.DbType = DbType.String;
            if (objCompany.PostCode != null)
                par_PostCode.Value = objCompany.PostCode;
            else
                par_PostCode.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_PostCode);
            command.Parameters.Add(par_PostCode);

            // Country...
            DbParameter par_Country = command.CreateParameter();
            par_Country.ParameterName = "p8_Country";
            par_Country.DbType = DbType.String;
            if (objCompany.Country != null)
                par_Country.Value = objCompany.Country;
            else
                par_Country.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_Country);
            command.Parameters.Add(par_Country);

            // VatNumber...
            DbParameter par_VatNumber = command.CreateParameter();
            par_VatNumber.ParameterName = "p9_VatNumber";
            par_VatNumber.DbType = DbType.String;
            if (objCompany.VatNumber != null)
                par_VatNumber.Value = objCompany.VatNumber;
            else
                par_VatNumber.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_VatNumber);
            command.Parameters.Add(par_VatNumber);

            // RegistrationNumber...
            DbParameter par_RegistrationNumber = command.CreateParameter();
            par_RegistrationNumber.ParameterName = "p10_RegistrationNumber";
            par_RegistrationNumber.DbType = DbType.String;
            if (objCompany.RegistrationNumber != null)
                par_RegistrationNumber.Value = objCompany.RegistrationNumber;
            else
                par_RegistrationNumber.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_RegistrationNumber);
            // The parameters are added in the same p1 to p10 order as their names.
            command.Parameters.Add(par_RegistrationNumber);
        }
    }
}
