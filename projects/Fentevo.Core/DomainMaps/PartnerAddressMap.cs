/*
 * Maps PartnerAddress objects to and from rows of one table, using SQL fragments held in static
 * fields that SetSQLs must fill before any query runs. Most methods build their statement by
 * joining these fragments around the table name, then create a FentevoCommand from
 * DBManager.dbHelper, bind parameters and execute it. Writes bind the fourteen non-key fields
 * through AddParameters as p1_ to p14_ parameters, and every read turns rows into objects through
 * MapFromReader, which reads columns 0 to 14 by position. The where-clause and custom-SQL queries
 * pass caller text through the helper's PrepareWhereClause and caller parameters through
 * PrepareParameter, and their sliced forms hand limit and offset to AddOffsetLimitClauses.
 */
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using Fentevo.DomainMapper;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// All members are static, so the SQL fragments are shared by every caller in the process, and
    /// a later SetSQLs call changes the statements built by all of them.
    /// </summary>
    public class PartnerAddressMap
    {
        /// <summary>
        /// Appended directly after the quoted table name in Insert with no separator, so it must
        /// carry its own leading space, column list and p1_ to p14_ placeholders.
        /// </summary>
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// Publicly readable so other code can reuse the column list. Its column order must match
        /// the positions MapFromReader reads, 0 being Id and 14 being PartnerId.
        /// </summary>
        public static string SelectProperties { get; private set; } = String.Empty;
        /// <summary>
        /// Appended after " SET " in Update and followed directly by PrimaryKeyWhereClause, so it
        /// must use the p1_ to p14_ placeholders that AddParameters binds.
        /// </summary>
        protected static string UpdateProperties = String.Empty;
        /// <summary>
        /// Shared by Update, Select and Delete, which each bind only a parameter named par_Id. The
        /// clause must therefore reference that placeholder and begin with its own leading space.
        /// </summary>
        protected static string PrimaryKeyWhereClause = String.Empty;
        protected static string TableName = String.Empty;

        /// <summary>
        /// Fills all five fragments at once. Until it runs, each fragment is empty and every
        /// generated statement lacks its table name and columns.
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
        /// Prefixes each column with the alias by inserting it after every ", " separator. For
        /// example, SelectProperties "Id, City" with alias "a" gives "a.Id, a.City". A column list
        /// separated in any other way gets only its first column prefixed.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias) {
            var modifiedSelect = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return modifiedSelect;
        }

        public static int Insert(PartnerAddress objPartnerAddress)
        {
                // No space is inserted between the table name and InsertProperties, so that
                // fragment supplies its own spacing.
                string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
                using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
                {
                    command.CommandText = sql;
                    AddParameters(command, objPartnerAddress);
                    // The id returned by ExecuteInsert is written back onto the passed object, so
                    // the caller's instance carries its new key after the call, and the same value
                    // is returned.
                    objPartnerAddress.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(PartnerAddress));
                }
                return objPartnerAddress.Id;

    
        }

        /// <summary>
        /// Returns the affected row count from ExecuteNonQuery, which is 0 when no row matches the
        /// object's Id.
        /// </summary>
        public static int Update(PartnerAddress objPartnerAddress)
        {
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // The key is bound as par_Id, the name PrimaryKeyWhereClause is expected to use,
                // and it is added before the field parameters that AddParameters appends.
                DbParameter idparam = command.CreateParameter();
                idparam.DbType = DbType.Int32;
                idparam.ParameterName = "par_Id";
                idparam.Value = objPartnerAddress.Id;
                command.Parameters.Add(idparam);
                AddParameters(command, objPartnerAddress);
                // Id itself is never among the SET parameters, because AddParameters binds only
                // the fourteen non-key fields.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null when no row has the given id, otherwise the single mapped row.
        /// </summary>
        public static PartnerAddress? Select(int id)
        {
            // The id placeholder comes from PrimaryKeyWhereClause, and its parameter is added
            // directly without going through PrepareParameter.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter idparam = command.CreateParameter();
                idparam.DbType = DbType.Int32;
                idparam.ParameterName = "par_Id";
                idparam.Value = id;
                command.Parameters.Add(idparam);

                var objPartnerAddress = new PartnerAddress();
                // CommandBehavior.SingleRow signals to the provider that only one row is needed.
                // Only the first row is ever read.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // When the reader has no row, the method returns null before the preallocated
                    // object is used.
                    if (dbReader.HasRows && dbReader.Read()) objPartnerAddress = MapFromReader(dbReader);
                    else return null;
                }
                return objPartnerAddress;
            }
        }

        /// <summary>
        /// Calls the full overload with no extra clause and no extra parameters, so only the
        /// optional Deleted filter applies.
        /// </summary>
        public static List<PartnerAddress> SelectAll(bool includeDeleted) => SelectAll(includeDeleted, null, null);
        /// <summary>
        /// When includeDeleted is false, a "Deleted=" condition is appended after cacheWhereClause,
        /// joined to it with "and". dbParams bind placeholders used in cacheWhereClause.
        /// </summary>
        public static List<PartnerAddress> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // A non-null cacheWhereClause is appended verbatim after the table name, so it must
            // begin with its own "where" when it filters. It does not go through
            // PrepareWhereClause.
            if (cacheWhereClause != null) sql += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // A null, empty or whitespace clause starts a new " where", while any other
                    // clause is extended with " and". For example, "where PartnerId=@p" (with
                    // DbParamChar shown as @) becomes "where PartnerId=@p and Deleted=@deleted".
                    // In the SQL the placeholder carries DbParamChar, but the parameter name
                    // itself is plain "deleted".
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    var deletedParam = command.CreateParameter();
                    deletedParam.ParameterName = "deleted";
                    deletedParam.DbType = DbType.Boolean;
                    // Only rows whose Deleted column equals false are returned.
                    deletedParam.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref deletedParam);
                    command.Parameters.Add(deletedParam);
                }

                // Caller parameters bind placeholders used in cacheWhereClause. A null or empty
                // list adds nothing.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // CommandText is assigned only after the optional Deleted condition has been
                // appended, because sql is still growing in the branch above.
                command.CommandText = sql;
                var fentevoObjects = new List<PartnerAddress>();
                // The loop stops at the first failed Read, so an empty result yields an empty
                // list, not null.
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read()) fentevoObjects.Add(MapFromReader(dbReader));
                }

                return fentevoObjects;
            }
        }

        /// <summary>
        /// Passes limit 0 and offset 0 to the sliced form, leaving their meaning to
        /// AddOffsetLimitClauses.
        /// </summary>
        public static List<PartnerAddress> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }
        /// <summary>
        /// sqlWhere is caller SQL text, adjusted by PrepareWhereClause and appended after the table
        /// name, with its placeholders bound from dbParams.
        /// </summary>
        public static List<PartnerAddress> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // Limit and offset are applied after the where clause, so any paging clause the helper
            // adds comes at the end of the statement.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                var fentevoObjects = new List<PartnerAddress>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read()) fentevoObjects.Add(MapFromReader(dbReader));
                }
                return fentevoObjects;
            }
        }

        /// <summary>
        /// Delegates with limit 0 and offset 0, like SelectAllWhere.
        /// </summary>
        public static List<PartnerAddress> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }
        /// <summary>
        /// The caller supplies the whole statement, so its select list must produce columns in the
        /// order MapFromReader expects.
        /// </summary>
        public static List<PartnerAddress> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The entire statement, not just a where clause, is run through PrepareWhereClause
            // before paging is added.
            sql = DBManager.dbHelper.PrepareWhereClause(sql);
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                var fentevoObjects = new List<PartnerAddress>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read()) fentevoObjects.Add(MapFromReader(dbReader));
                }
                return fentevoObjects;
            }
        }

        /// <summary>
        /// Requests a slice of limit 1 at offset 0 and returns the first element, or null when
        /// nothing matches.
        /// </summary>
        public static PartnerAddress? SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            var result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (result != null && result.Count > 0) return result[0];
            else return null;
        }

        /// <summary>
        /// Builds "SELECT count(*)" with the same where handling as SlicedSelectAllWhere but no
        /// paging, and binds the same kind of caller parameters.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0) {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // The scalar from ExecuteScalar is converted with Convert.ToInt32, since its
                // runtime type depends on the provider.
                int count = Convert.ToInt32(command.ExecuteScalar());
                return count;

            }
        }

        /// <summary>
        /// Removes the row by key only, using par_Id from objPartnerAddress.Id. It returns the
        /// affected row count and leaves the object unchanged.
        /// </summary>
        public static int Delete(PartnerAddress objPartnerAddress)
        {
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter idParameter = command.CreateParameter();
                idParameter.DbType = DbType.Int32;
                idParameter.ParameterName = "par_Id";
                idParameter.Value = objPartnerAddress.Id;
                command.Parameters.Add(idParameter);
                return command.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Deletes every row matched by the prepared where clause, so the clause limits what is
        /// removed.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // Returns the number of rows ExecuteNonQuery reports as deleted.
                int count = Convert.ToInt32(command.ExecuteNonQuery());
                return count;

            }


        }

        /// <summary>
        /// Reads by column position, not by name, so it depends on SelectProperties, or a custom
        /// select list, keeping this order. A NULL column leaves that property at whatever value a
        /// new PartnerAddress holds.
        /// </summary>
        public static PartnerAddress MapFromReader(DbDataReader dbReader)
        {

            var objPartnerAddress = new PartnerAddress();
            if (!dbReader.IsDBNull(0))
            {
                objPartnerAddress.Id = dbReader.GetInt32(0);
            }
            if (!dbReader.IsDBNull(1))
            {
                // Integer columns 1 and 2 are cast straight to their enums, so a stored number
                // outside the enum's defined values still produces an enum value.
                objPartnerAddress.AddressType = (AddressTypes)dbReader.GetInt32(1);
            }
            if (!dbReader.IsDBNull(2))
            {
                objPartnerAddress.AddressStatus = (AddressStatuses)dbReader.GetInt32(2);
            }
            if (!dbReader.IsDBNull(3))
            {
                objPartnerAddress.AddressLine1 = dbReader.GetString(3);
            }
            if (!dbReader.IsDBNull(4))
            {
                objPartnerAddress.AddressLine2 = dbReader.GetString(4);
            }
            if (!dbReader.IsDBNull(5))
            {
                objPartnerAddress.HouseNumber = dbReader.GetString(5);
            }
            if (!dbReader.IsDBNull(6))
            {
                objPartnerAddress.FloorLevel = dbReader.GetString(6);
            }
            if (!dbReader.IsDBNull(7))
            {
                objPartnerAddress.City = dbReader.GetString(7);
            }
            if (!dbReader.IsDBNull(8))
            {
                objPartnerAddress.PostCode = dbReader.GetString(8);
            }
            if (!dbReader.IsDBNull(9))
            {
                objPartnerAddress.Municipality = dbReader.GetString(9);
            }
            if (!dbReader.IsDBNull(10))
            {
                objPartnerAddress.RegionId = dbReader.GetInt32(10);
            }
            if (!dbReader.IsDBNull(11))
            {
                objPartnerAddress.CountryId = dbReader.GetInt32(11);
            }
            if (!dbReader.IsDBNull(12))
            {
                objPartnerAddress.StateProvince = dbReader.GetString(12);
            }
            if (!dbReader.IsDBNull(13))
            {
                // Deleted is read with GetValue and Convert.ToBoolean rather than GetBoolean, so a
                // numeric column also maps. For example, 1 becomes true and 0 becomes false.
                objPartnerAddress.Deleted = Convert.ToBoolean(dbReader.GetValue(13));
            }
            if (!dbReader.IsDBNull(14))
            {
                objPartnerAddress.PartnerId = dbReader.GetInt32(14);
            }
            return objPartnerAddress;
        }

        /// <summary>
        /// Adds exactly fourteen parameters, p1_AddressType to p14_PartnerId, in that order. These
        /// names must match the placeholders in InsertProperties and UpdateProperties, and Id is
        /// never added here.
        /// </summary>
        public static void AddParameters(FentevoCommand command, PartnerAddress objPartnerAddress)
        {
            //Add Parameters
            var param = command.CreateParameter();
            param.ParameterName = "p1_AddressType";
            param.DbType = DbType.Int32;
            // The enum value is bound with DbType.Int32, the same integer form MapFromReader casts
            // back.
            param.Value = objPartnerAddress.AddressType;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
            
            var param2 = command.CreateParameter();
            param2.ParameterName = "p2_AddressStatus";
            param2.DbType = DbType.Int32;
            param2.Value = objPartnerAddress.AddressStatus;
            DBManager.dbHelper.PrepareParameter(ref param2);
            command.Parameters.Add(param2);
            
            var param3 = command.CreateParameter();
            param3.ParameterName = "p3_AddressLine1";
            param3.DbType = DbType.String;
            // A null string is sent as DBNull.Value, so it is stored as SQL NULL. The same pattern
            // applies to each string field below.
            if (objPartnerAddress.AddressLine1 != null)
                param3.Value = objPartnerAddress.AddressLine1;
            else
                param3.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param3);
            command.Parameters.Add(param3);
            
            var param4 = command.CreateParameter();
            param4.ParameterName = "p4_AddressLine2";
            param4.DbType = DbType.String;
            if (objPartnerAddress.AddressLine2 != null)
                param4.Value = objPartnerAddress.AddressLine2;
            else
                param4.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param4);
            command.Parameters.Add(param4);
            
            var param5 = command.CreateParameter();
            param5.ParameterName = "p5_HouseNumber";
            param5.DbType = DbType.String;
            if (objPartnerAddress.HouseNumber != null)
                param5.Value = objPartnerAddress.HouseNumber;
            else
                param5.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param5);
            command.Parameters.Add(param5);
            
            var param6 = command.CreateParameter();
            param6.ParameterName = "p6_FloorLevel";
            param6.DbType = DbType.String;
            if (objPartnerAddress.FloorLevel != null)
                param6.Value = objPartnerAddress.FloorLevel;
            else
                param6.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param6);
            command.Parameters.Add(param6);
            
            var param7 = command.CreateParameter();
            param7.ParameterName = "p7_City";
            param7.DbType = DbType.String;
            if (objPartnerAddress.City != null)
                param7.Value = objPartnerAddress.City;
            else
                param7.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param7);
            command.Parameters.Add(param7);
            
            var param8 = command.CreateParameter();
            param8.ParameterName = "p8_PostCode";
            param8.DbType = DbType.String;
            if (objPartnerAddress.PostCode != null)
                param8.Value = objPartnerAddress.PostCode;
            else
                param8.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param8);
            command.Parameters.Add(param8);
            
            var param9 = command.CreateParameter();
            param9.ParameterName = "p9_Municipality";
            param9.DbType = DbType.String;
            if (objPartnerAddress.Municipality != null)
                param9.Value = objPartnerAddress.Municipality;
            else
                param9.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param9);
            command.Parameters.Add(param9);
            
            var param10 = command.CreateParameter();
            param10.ParameterName = "p10_RegionId";
            param10.DbType = DbType.Int32;
            // Any id of zero or less is sent as NULL. For example, a RegionId of 0 stores NULL,
            // and reading it back skips the column, leaving the default. CountryId follows the
            // same rule.
            if (objPartnerAddress.RegionId > 0)
                param10.Value = objPartnerAddress.RegionId;
            else
                param10.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param10);
            command.Parameters.Add(param10);
            
            var param11 = command.CreateParameter();
            param11.ParameterName = "p11_CountryId";
            param11.DbType = DbType.Int32;
            if (objPartnerAddress.CountryId > 0)
                param11.Value = objPartnerAddress.CountryId;
            else
                param11.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param11);
            command.Parameters.Add(param11);
            
            var param12 = command.CreateParameter();
            param12.ParameterName = "p12_StateProvince";
            param12.DbType = DbType.String;
            if (objPartnerAddress.StateProvince != null)
                param12.Value = objPartnerAddress.StateProvince;
            else
                param12.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param12);
            command.Parameters.Add(param12);
            
            var param13 = command.CreateParameter();
            param13.ParameterName = "p13_Deleted";
            // Unlike the hard-coded Boolean type in SelectAll, this parameter takes its type from
            // DBManager.DbBoolType.
            param13.DbType = DBManager.DbBoolType;
            param13.Value = objPartnerAddress.Deleted;
            DBManager.dbHelper.PrepareParameter(ref param13);
            command.Parameters.Add(param13);
            
            var param14 = command.CreateParameter();
            param14.ParameterName = "p14_PartnerId";
            param14.DbType = DbType.Int32;
            // PartnerId is compared with null rather than with zero, so a PartnerId of 0 is stored
            // as 0, while only a null PartnerId becomes SQL NULL.
            if (objPartnerAddress.PartnerId != null)
                param14.Value = objPartnerAddress.PartnerId;
            else
                param14.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param14);
            command.Parameters.Add(param14);
            
        }


    }
}
