/*
 * Maps Partner objects to rows of one database table and back, using SQL fragments held in static
 * fields and commands created through DBManager.dbHelper. SetSQLs fills those fields, and every
 * method builds its SQL from them, so it has to run before any other call. Reads go through
 * MapFromReader, which takes columns by position. Writes go through AddParameters, which binds the
 * Partner's fields as named parameters; Update, Select and Delete also bind the key as par_Id. The
 * filter, paging and custom-SQL methods pass caller text through the helper's PrepareWhereClause
 * and AddOffsetLimitClauses, and bind caller-supplied DbMapParameter values in list order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain.Crm;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// All state is static, so every caller in the process shares one table configuration, and a
    /// later SetSQLs call replaces it for all of them.
    /// </summary>
    public class PartnerMap
    {
        /// <summary>
        /// Appended straight after the closing DBManager.IQC with no space. It must therefore start
        /// with its own separator and carry both the column list and the values part, with
        /// placeholders matching the names AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;

        /// <summary>
        /// The column list used by every SELECT here. Its order must match the ordinals 0 to 29
        /// that MapFromReader reads, starting with Id, then Deleted, then ExternalId.
        /// </summary>
        public static string SelectProperties { get; private set; } =
            string.Empty;

        /// <summary>
        /// Placed after " SET " in Update and followed directly by PrimaryKeyWhereClause, so the
        /// two fragments must join into valid SQL without an added space.
        /// </summary>
        protected static string UpdateProperties = string.Empty;

        /// <summary>
        /// Concatenated with no separator in Update, Select and Delete, and it must reference the
        /// par_Id parameter those methods bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Overwrites all five fragments at once, with no checks. Until it runs, each fragment is
        /// an empty string, so Insert, for example, would send just "INSERT INTO " followed by
        /// DBManager.IQC twice.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause,
            string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// e.g. SelectPropertiesWithAlias("wmst") -> "wmst.Id, wmst.Deleted, wmst.ExternalId, ..., wmst.DateLastChanged". It can be used in SELECTs with joined tables to fetch rows from a specific map table.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Only the ", " separator is rewritten. With SelectProperties "Id, Deleted" and alias
            // "p", the result is "p.Id, p.Deleted". A list joined by a bare "," would get the
            // alias on its first column only.
            var sql = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sql;
        }

        public static int Insert(Partner objPartner)
        {
            // For example, with TableName Partner the command reads "INSERT INTO " + IQC +
            // "Partner" + IQC, followed at once by InsertProperties.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                // Binds p1 to p29 but not Id, because the key comes back from ExecuteInsert
                // instead.
                AddParameters(cmd, objPartner);

                // The new key is written onto the caller's object, so the passed Partner carries
                // its Id afterwards, and the method returns that same number.
                objPartner.Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(Partner));
            }

            return objPartner.Id;
        }


        public static int Update(Partner objPartner)
        {
            // Resulting shape: UPDATE, the table name wrapped in DBManager.IQC, " SET ",
            // UpdateProperties, then PrimaryKeyWhereClause. No other spacing is added.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " +
                         UpdateProperties + PrimaryKeyWhereClause;
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                // The row is located by objPartner.Id through par_Id. It is bound before the 29
                // column values.
                DbParameter param = cmd.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objPartner.Id;
                cmd.Parameters.Add(param);

                AddParameters(cmd, objPartner);

                // Returns the affected-row count reported by the provider, which is 0 when no row
                // has this Id.
                int ret = cmd.ExecuteNonQuery();

                return ret;
            }
        }


        public static Partner Select(int id)
        {
            // Selects SelectProperties from the table, limited by PrimaryKeyWhereClause, which has
            // to consume the par_Id bound below.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC +
                         PrimaryKeyWhereClause;
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                DbParameter param = cmd.CreateParameter();

                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = id;
                cmd.Parameters.Add(param);

                Partner objPartner = new Partner();
                // SingleRow asks the provider for at most one row. When HasRows or Read is false,
                // the method returns null rather than an empty Partner, so callers must check for
                // null.
                using (var reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (reader.HasRows && reader.Read())
                        objPartner = MapFromReader(reader);
                    else
                        return null;
                }

                return objPartner;
            }
        }

        /// <summary>
        /// Passes null for both extras and so reaches the overload below, which then adds only the
        /// Deleted filter.
        /// </summary>
        public static List<Partner> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// Selects all rows of the table.
        /// </summary>
        /// <param name="cacheWhereClause">Optional clause appended to the query.</param>
        public static List<Partner> SelectAll(bool includeDeleted, string cacheWhereClause = null,
            List<DbMapParameter> dbParams = null)
        {
            // No WHERE clause yet. The Deleted filter and the cache clause are appended below, and
            // CommandText is set only once both are in place.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;


            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                if (includeDeleted == false)
                {
                    // The SQL text carries the DBManager.DbParamChar prefix, while the
                    // ParameterName set below is plain "deleted".
                    sql += " where Deleted=" + DBManager.DbParamChar + "deleted";

                    DbParameter delParam = cmd.CreateParameter();
                    delParam.ParameterName = "deleted";
                    delParam.DbType = DbType.Boolean;
                    // Binds false with DbType.Boolean, so only rows whose Deleted column equals
                    // false are returned. AddParameters binds the same column with
                    // DBManager.DbBoolType instead.
                    delParam.Value = false;

                    DBManager.dbHelper.PrepareParameter(ref delParam);
                    cmd.Parameters.Add(delParam);
                }

                if (cacheWhereClause != null)
                {
                    // Trace with includeDeleted false and cacheWhereClause "  WHERE
                    // PartnerTypeId=x": TrimStart gives "WHERE PartnerTypeId=x", which matches
                    // "where " regardless of case. Substring(6) drops those six characters, giving
                    // "and PartnerTypeId=x", so the query ends "where Deleted=…deleted and
                    // PartnerTypeId=x". A clause such as "ORDER BY x" does not match and is
                    // appended unchanged, and so is any clause when includeDeleted is true.
                    string extra = cacheWhereClause.TrimStart();
                    if (includeDeleted == false && extra.StartsWith("where ", StringComparison.OrdinalIgnoreCase))
                        extra = "and " + extra.Substring(6);
                    sql += " " + extra;
                }

                // Each DbMapParameter keeps its own name, type and value, and its name has to
                // match a placeholder in cacheWhereClause. An empty list adds nothing.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter p = cmd.CreateParameter();
                        p.ParameterName = param.Name;
                        p.DbType = param.ParamType;
                        p.Value = param.Value;

                        DBManager.dbHelper.PrepareParameter(ref p);
                        cmd.Parameters.Add(p);
                    }
                }

                cmd.CommandText = sql;

                var objPartner = new List<Partner>();

                using (var reader = cmd.ExecuteReader())
                {
                    // HasRows is tested on every pass, and the loop stops at the first Read that
                    // returns false.
                    while (reader.HasRows && reader.Read())
                        objPartner.Add(MapFromReader(reader));
                }

                // An empty result gives an empty list, never null.
                return objPartner;
            }
        }

        /// <summary>
        /// Passes 0 for both limit and offset, so whether any paging clause is emitted depends
        /// entirely on AddOffsetLimitClauses.
        /// </summary>
        public static List<Partner> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<Partner> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit,
            int offset)
        {
            // The caller's clause is rewritten by the helper first, then appended after a single
            // space following the table name.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " +
                         sqlWhere;

            // Paging is added to the finished statement, so it comes after any WHERE or ORDER BY
            // text in sqlWhere.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter p = cmd.CreateParameter();
                        p.ParameterName = param.Name;
                        p.DbType = param.ParamType;
                        p.Value = param.Value;

                        DBManager.dbHelper.PrepareParameter(ref p);
                        cmd.Parameters.Add(p);
                    }
                }

                var objPartner = new List<Partner>();

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        objPartner.Add(MapFromReader(reader));
                }

                return objPartner;
            }
        }

        /// <summary>
        /// The caller supplies the whole statement. Its columns must come back in the order
        /// MapFromReader expects, or values land in the wrong properties or fail to convert.
        /// </summary>
        public static List<Partner> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<Partner> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit,
            int offset)
        {
            // The full statement, not just a WHERE clause, goes through PrepareWhereClause before
            // paging is added.
            sql = DBManager.dbHelper.PrepareWhereClause(sql);

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter p = cmd.CreateParameter();
                        p.ParameterName = param.Name;
                        p.DbType = param.ParamType;
                        p.Value = param.Value;

                        DBManager.dbHelper.PrepareParameter(ref p);
                        cmd.Parameters.Add(p);
                    }
                }

                var objPartner = new List<Partner>();

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        objPartner.Add(MapFromReader(reader));
                }

                return objPartner;
            }
        }

        public static Partner SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests at most one row through limit 1 and offset 0, and returns that row or null.
            var objPartner = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (objPartner != null && objPartner.Count > 0)
                return objPartner[0];
            else
                return null;
        }

        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Same FROM and WHERE construction as SlicedSelectAllWhere, but no paging is applied.
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter p = cmd.CreateParameter();
                        p.ParameterName = param.Name;
                        p.DbType = param.ParamType;
                        p.Value = param.Value;

                        DBManager.dbHelper.PrepareParameter(ref p);
                        cmd.Parameters.Add(p);
                    }
                }

                // Convert.ToInt32 accepts whatever integer type the provider returns for count(*),
                // such as Int64, and throws OverflowException above Int32.MaxValue.
                int numberOfRow = Convert.ToInt32(cmd.ExecuteScalar());

                return numberOfRow;
            }
        }

        public static int Delete(Partner objPartner)
        {
            // Removes the row from the table, unlike the Deleted flag that SelectAll filters on.
            // Only objPartner.Id is read from the object.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                DbParameter param = cmd.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objPartner.Id;
                cmd.Parameters.Add(param);

                int ret = cmd.ExecuteNonQuery();

                return ret;
            }
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Deletes every row the prepared clause matches, and returns the number of rows the
            // provider reports as affected.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter p = cmd.CreateParameter();
                        p.ParameterName = param.Name;
                        p.DbType = param.ParamType;
                        p.Value = param.Value;

                        DBManager.dbHelper.PrepareParameter(ref p);
                        cmd.Parameters.Add(p);
                    }
                }

                int numberOfAffectedRows = Convert.ToInt32(cmd.ExecuteNonQuery());

                return numberOfAffectedRows;
            }
        }

        /// <summary>
        /// Reads columns by position 0 to 29, not by name. Any NULL column is skipped, leaving that
        /// property at the value a new Partner gets.
        /// </summary>
        public static Partner MapFromReader(DbDataReader dbReader)
        {
            var objPartner = new Partner();

            if (!dbReader.IsDBNull(0))
            {
                objPartner.Id = dbReader.GetInt32(0);
            }

            if (!dbReader.IsDBNull(1))
            {
                // Going through GetValue and Convert.ToBoolean accepts either a boolean column or
                // a numeric one, so 1 reads as true and 0 as false.
                objPartner.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            }

            if (!dbReader.IsDBNull(2))
            {
                objPartner.ExternalId = dbReader.GetInt32(2);
            }

            if (!dbReader.IsDBNull(3))
            {
                objPartner.FullName = dbReader.GetString(3);
            }

            if (!dbReader.IsDBNull(4))
            {
                objPartner.ShortName = dbReader.GetString(4);
            }

            if (!dbReader.IsDBNull(5))
            {
                objPartner.RegistrationNumber = dbReader.GetString(5);
            }

            if (!dbReader.IsDBNull(6))
            {
                objPartner.CompanySeat = dbReader.GetString(6);
            }

            if (!dbReader.IsDBNull(7))
            {
                objPartner.TaxID = dbReader.GetString(7);
            }

            if (!dbReader.IsDBNull(8))
            {
                objPartner.TaxNumber = dbReader.GetString(8);
            }

            if (!dbReader.IsDBNull(9))
            {
                objPartner.TaxPerson = Convert.ToBoolean(dbReader.GetValue(9));
            }

            if (!dbReader.IsDBNull(10))
            {
                // The cast does not check that the number is a defined TaxPersonTypes member, so
                // an unknown value such as 99 is kept as that number.
                objPartner.TaxPersonType = (Partner.TaxPersonTypes)dbReader.GetInt32(10);
            }

            if (!dbReader.IsDBNull(11))
            {
                objPartner.ExternalCode = dbReader.GetString(11);
            }

            if (!dbReader.IsDBNull(12))
            {
                objPartner.PartnerInternalCode = dbReader.GetString(12);
            }

            if (!dbReader.IsDBNull(13))
            {
                objPartner.PartnerTypeId = dbReader.GetInt32(13);
            }

            if (!dbReader.IsDBNull(14))
            {
                objPartner.Notes = dbReader.GetString(14);
            }

            if (!dbReader.IsDBNull(15))
            {
                objPartner.SalesStatus = (Partner.SalesStatuses)dbReader.GetInt32(15);
            }

            if (!dbReader.IsDBNull(16))
            {
                objPartner.CurrencyCode = dbReader.GetInt32(16);
            }

            if (!dbReader.IsDBNull(17))
            {
                objPartner.UnderLawsuit = Convert.ToBoolean(dbReader.GetValue(17));
            }

            if (!dbReader.IsDBNull(18))
            {
                objPartner.PaymentTypeId = dbReader.GetInt32(18);
            }

            if (!dbReader.IsDBNull(19))
            {
                objPartner.PaymentReminder = Convert.ToBoolean(dbReader.GetValue(19));
            }

            if (!dbReader.IsDBNull(20))
            {
                objPartner.DeliveryTypeId = dbReader.GetInt32(20);
            }

            if (!dbReader.IsDBNull(21))
            {
                objPartner.PaymentDeadline = dbReader.GetInt32(21);
            }

            if (!dbReader.IsDBNull(22))
            {
                // The three rebate columns must be readable with GetDecimal; the other numeric
                // columns are read as Int32.
                objPartner.Rebate = dbReader.GetDecimal(22);
            }

            if (!dbReader.IsDBNull(23))
            {
                objPartner.RebateSuper = dbReader.GetDecimal(23);
            }

            if (!dbReader.IsDBNull(24))
            {
                objPartner.RebatePurchase = dbReader.GetDecimal(24);
            }

            if (!dbReader.IsDBNull(25))
            {
                objPartner.RebateConfirmation = Convert.ToBoolean(dbReader.GetValue(25));
            }

            if (!dbReader.IsDBNull(26))
            {
                objPartner.PartnerAdmin = dbReader.GetInt32(26);
            }

            if (!dbReader.IsDBNull(27))
            {
                // DateLastSync, DateInitialEntry and DateLastChanged all use GetDateTime at
                // positions 27 to 29.
                objPartner.DateLastSync = dbReader.GetDateTime(27);
            }

            if (!dbReader.IsDBNull(28))
            {
                objPartner.DateInitialEntry = dbReader.GetDateTime(28);
            }

            if (!dbReader.IsDBNull(29))
            {
                objPartner.DateLastChanged = dbReader.GetDateTime(29);
            }

            return objPartner;
        }

        /// <summary>
        /// Binds 29 parameters named p1_ to p29_ followed by the property name, in the same column
        /// order as MapFromReader minus Id. Insert and Update both rely on these names matching
        /// placeholders in their SQL fragments.
        /// </summary>
        public static void AddParameters(FentevoCommand command, Partner objPartner)
        {
            DbParameter param0 = command.CreateParameter();
            param0.ParameterName = "p1_Deleted";
            param0.DbType = DBManager.DbBoolType;
            param0.Value = objPartner.Deleted;
            DBManager.dbHelper.PrepareParameter(ref param0);
            command.Parameters.Add(param0);

            DbParameter param1 = command.CreateParameter();
            param1.ParameterName = "p2_ExternalId";
            param1.DbType = DbType.Int32;
            param1.Value = objPartner.ExternalId;
            DBManager.dbHelper.PrepareParameter(ref param1);
            command.Parameters.Add(param1);

            DbParameter param2 = command.CreateParameter();
            param2.ParameterName = "p3_FullName";
            param2.DbType = DbType.String;
            // A null string is sent as DBNull.Value so the column is written as NULL. The same
            // branch repeats for every string property below.
            if (objPartner.FullName != null)
            {
                param2.Value = objPartner.FullName;
            }
            else
            {
                param2.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param2);
            command.Parameters.Add(param2);

            DbParameter param3 = command.CreateParameter();
            param3.ParameterName = "p4_ShortName";
            param3.DbType = DbType.String;
            if (objPartner.ShortName != null)
            {
                param3.Value = objPartner.ShortName;
            }
            else
            {
                param3.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param3);
            command.Parameters.Add(param3);

            DbParameter param4 = command.CreateParameter();
            param4.ParameterName = "p5_RegistrationNumber";
            param4.DbType = DbType.String;
            if (objPartner.RegistrationNumber != null)
            {
                param4.Value = objPartner.RegistrationNumber;
            }
            else
            {
                param4.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param4);
            command.Parameters.Add(param4);

            DbParameter param5 = command.CreateParameter();
            param5.ParameterName = "p6_CompanySeat";
            param5.DbType = DbType.String;
            if (objPartner.CompanySeat != null)
            {
                param5.Value = objPartner.CompanySeat;
            }
            else
            {
                param5.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param5);
            command.Parameters.Add(param5);

            DbParameter param6 = command.CreateParameter();
            param6.ParameterName = "p7_TaxID";
            param6.DbType = DbType.String;
            if (objPartner.TaxID != null)
            {
                param6.Value = objPartner.TaxID;
            }
            else
            {
                param6.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param6);
            command.Parameters.Add(param6);

            DbParameter param7 = command.CreateParameter();
            param7.ParameterName = "p8_TaxNumber";
            param7.DbType = DbType.String;
            if (objPartner.TaxNumber != null)
            {
                param7.Value = objPartner.TaxNumber;
            }
            else
            {
                param7.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param7);
            command.Parameters.Add(param7);

            DbParameter param8 = command.CreateParameter();
            param8.ParameterName = "p9_TaxPerson";
            param8.DbType = DBManager.DbBoolType;
            param8.Value = objPartner.TaxPerson;
            DBManager.dbHelper.PrepareParameter(ref param8);
            command.Parameters.Add(param8);

            DbParameter param9 = command.CreateParameter();
            param9.ParameterName = "p10_TaxPersonType";
            param9.DbType = DbType.Int32;
            // The enum value is assigned as it is, with DbType.Int32 declaring the column type,
            // and the same applies to SalesStatus.
            param9.Value = objPartner.TaxPersonType;
            DBManager.dbHelper.PrepareParameter(ref param9);
            command.Parameters.Add(param9);

            DbParameter param10 = command.CreateParameter();
            param10.ParameterName = "p11_ExternalCode";
            param10.DbType = DbType.String;
            if (objPartner.ExternalCode != null)
            {
                param10.Value = objPartner.ExternalCode;
            }
            else
            {
                param10.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param10);
            command.Parameters.Add(param10);

            DbParameter param11 = command.CreateParameter();
            param11.ParameterName = "p12_PartnerInternalCode";
            param11.DbType = DbType.String;
            if (objPartner.PartnerInternalCode != null)
            {
                param11.Value = objPartner.PartnerInternalCode;
            }
            else
            {
                param11.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param11);
            command.Parameters.Add(param11);

            DbParameter param12 = command.CreateParameter();
            param12.ParameterName = "p13_PartnerTypeId";
            param12.DbType = DbType.Int32;
            // PartnerTypeId gets a null branch, as do PaymentTypeId, DeliveryTypeId and
            // PartnerAdmin. ExternalId, CurrencyCode, PaymentDeadline and the rebates are bound
            // directly.
            if (objPartner.PartnerTypeId != null)
            {
                param12.Value = objPartner.PartnerTypeId;
            }
            else
            {
                param12.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param12);
            command.Parameters.Add(param12);

            DbParameter param13 = command.CreateParameter();
            param13.ParameterName = "p14_Notes";
            param13.DbType = DbType.String;
            if (objPartner.Notes != null)
            {
                param13.Value = objPartner.Notes;
            }
            else
            {
                param13.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param13);
            command.Parameters.Add(param13);

            DbParameter param14 = command.CreateParameter();
            param14.ParameterName = "p15_SalesStatus";
            param14.DbType = DbType.Int32;
            param14.Value = objPartner.SalesStatus;
            DBManager.dbHelper.PrepareParameter(ref param14);
            command.Parameters.Add(param14);

            DbParameter param15 = command.CreateParameter();
            param15.ParameterName = "p16_CurrencyCode";
            param15.DbType = DbType.Int32;
            param15.Value = objPartner.CurrencyCode;
            DBManager.dbHelper.PrepareParameter(ref param15);
            command.Parameters.Add(param15);

            DbParameter param16 = command.CreateParameter();
            param16.ParameterName = "p17_UnderLawsuit";
            param16.DbType = DBManager.DbBoolType;
            param16.Value = objPartner.UnderLawsuit;
            DBManager.dbHelper.PrepareParameter(ref param16);
            command.Parameters.Add(param16);

            DbParameter param17 = command.CreateParameter();
            param17.ParameterName = "p18_PaymentTypeId";
            param17.DbType = DbType.Int32;
            if (objPartner.PaymentTypeId != null)
            {
                param17.Value = objPartner.PaymentTypeId;
            }
            else
            {
                param17.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param17);
            command.Parameters.Add(param17);

            DbParameter param18 = command.CreateParameter();
            param18.ParameterName = "p19_PaymentReminder";
            param18.DbType = DBManager.DbBoolType;
            param18.Value = objPartner.PaymentReminder;
            DBManager.dbHelper.PrepareParameter(ref param18);
            command.Parameters.Add(param18);

            DbParameter param19 = command.CreateParameter();
            param19.ParameterName = "p20_DeliveryTypeId";
            param19.DbType = DbType.Int32;
            if (objPartner.DeliveryTypeId != null)
            {
                param19.Value = objPartner.DeliveryTypeId;
            }
            else
            {
                param19.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param19);
            command.Parameters.Add(param19);

            DbParameter param20 = command.CreateParameter();
            param20.ParameterName = "p21_PaymentDeadline";
            param20.DbType = DbType.Int32;
            param20.Value = objPartner.PaymentDeadline;
            DBManager.dbHelper.PrepareParameter(ref param20);
            command.Parameters.Add(param20);

            DbParameter param21 = command.CreateParameter();
            param21.ParameterName = "p22_Rebate";
            param21.DbType = DbType.Decimal;
            param21.Value = objPartner.Rebate;
            DBManager.dbHelper.PrepareParameter(ref param21);
            command.Parameters.Add(param21);

            DbParameter param22 = command.CreateParameter();
            param22.ParameterName = "p23_RebateSuper";
            param22.DbType = DbType.Decimal;
            param22.Value = objPartner.RebateSuper;
            DBManager.dbHelper.PrepareParameter(ref param22);
            command.Parameters.Add(param22);

            DbParameter param23 = command.CreateParameter();
            param23.ParameterName = "p24_RebatePurchase";
            param23.DbType = DbType.Decimal;
            param23.Value = objPartner.RebatePurchase;
            DBManager.dbHelper.PrepareParameter(ref param23);
            command.Parameters.Add(param23);

            DbParameter param24 = command.CreateParameter();
            param24.ParameterName = "p25_RebateConfirmation";
            param24.DbType = DBManager.DbBoolType;
            param24.Value = objPartner.RebateConfirmation;
            DBManager.dbHelper.PrepareParameter(ref param24);
            command.Parameters.Add(param24);

            DbParameter param25 = command.CreateParameter();
            param25.ParameterName = "p26_PartnerAdmin";
            param25.DbType = DbType.Int32;
            if (objPartner.PartnerAdmin != null)
            {
                param25.Value = objPartner.PartnerAdmin;
            }
            else
            {
                param25.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param25);
            command.Parameters.Add(param25);

            DbParameter param26 = command.CreateParameter();
            param26.ParameterName = "p27_DateLastSync";
            param26.DbType = DBManager.DbDateType;
            // The three dates have no null branch and are bound as DBManager.DbDateType, after
            // PrepareParameter has had a chance to adjust them like every other parameter.
            param26.Value = objPartner.DateLastSync;
            DBManager.dbHelper.PrepareParameter(ref param26);
            command.Parameters.Add(param26);

            DbParameter param27 = command.CreateParameter();
            param27.ParameterName = "p28_DateInitialEntry";
            param27.DbType = DBManager.DbDateType;
            param27.Value = objPartner.DateInitialEntry;
            DBManager.dbHelper.PrepareParameter(ref param27);
            command.Parameters.Add(param27);

            DbParameter param28 = command.CreateParameter();
            param28.ParameterName = "p29_DateLastChanged";
            param28.DbType = DBManager.DbDateType;
            param28.Value = objPartner.DateLastChanged;
            DBManager.dbHelper.PrepareParameter(ref param28);
            command.Parameters.Add(param28);
        }
    }
}
