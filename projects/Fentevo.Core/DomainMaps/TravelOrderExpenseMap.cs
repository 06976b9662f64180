/*
 * Maps expense rows for travel orders between the database and the TravelOrderExpense domain
 * object through static, hand-built SQL. SetSQLs must run first, because every query method
 * assembles its statement from the static column lists, table name and key clause it stores. Reads
 * go through ExecuteReader and MapFromReader, which reads columns by position. Writes build their
 * values through AddParameters. Filtered methods run the caller's WHERE text through
 * DBManager.dbHelper.PrepareWhereClause and copy each DbMapParameter into a provider parameter
 * before running the command.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
    public class TravelOrderExpenseMap
    {
        /// <summary>
        /// Static state shared by every caller of this class; each starts as an empty string, so a
        /// query built before SetSQLs runs has no column list, table name or key clause.
        /// </summary>
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// Readable from outside so other code can build joins from it, for example through
        /// SelectPropertiesWithAlias; only SetSQLs writes it.
        /// </summary>
        public static string SelectProperties { get; private set; } = String.Empty;
        protected static string UpdateProperties = String.Empty;
        /// <summary>
        /// Appended directly after the table name in Update, Select and Delete, so it must carry
        /// its own leading space and refer to the parameter named par_Id that those methods add.
        /// </summary>
        protected static string PrimaryKeyWhereClause = String.Empty;
        protected static string TableName = String.Empty;

        /// <summary>
        /// Replaces all five SQL fragments at once; calling it again later changes the SQL of every
        /// following call, since nothing is cached per command.
        /// </summary>
        public static void SetSQLs(string insert,
                            string select,
                            string update,
                            string primaryKeyWhereClause,
                            string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        public static string SelectPropertiesWithAlias(String alias)
        {
            // Prefixes the first column and every column that follows a ", " separator. Example:
            // SelectProperties "Id, Price, CurrencyCode" with alias "e" gives "e.Id, e.Price,
            // e.CurrencyCode". Columns separated by a bare comma or a line break keep no prefix.
            var selectProps = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectProps;
        }

        public static Int32 Insert(Fentevo.Domain.TravelOrderExpense objTravelOrderExpense)
        {
            // InsertProperties is appended right after the table name, so it must hold the whole
            // column list and VALUES part, using the p1_ to p8_ names that AddParameters creates.
            var sql = ( "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties );

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objTravelOrderExpense);
                // The key returned by ExecuteInsert is written back onto the passed object, so the
                // caller's instance holds its new Id after the call as well as in the return
                // value.
                objTravelOrderExpense.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TravelOrderExpense));
            }
            return objTravelOrderExpense.Id;
        }

        public static Int32 Update(Fentevo.Domain.TravelOrderExpense objTravelOrderExpense)
        {
            // UpdateProperties is expected to assign columns from the p1_ to p8_ parameters, and
            // PrimaryKeyWhereClause to limit the update to the row whose key matches par_Id.
            var sql = ( "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause );

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // The key parameter is added before the eight value parameters; Id itself is never
                // part of AddParameters, so the primary key is never rewritten by Update.
                DbParameter param4 = command.CreateParameter();
                param4.DbType = System.Data.DbType.Int32;
                param4.ParameterName = "par_Id";
                param4.Value = objTravelOrderExpense.Id;
                command.Parameters.Add(param4);

                AddParameters(command, objTravelOrderExpense);
                // Returns the number of affected rows, which is 0 when no row has this Id.
                return command.ExecuteNonQuery();
            }
        }

        public static TravelOrderExpense Select(Int32 id)
        {
            // Column order in SelectProperties must match the ordinals MapFromReader reads, 0
            // through 8.
            var sql = ( "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause );

            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
            {
                command.CommandText = sql;

                DbParameter param4 = command.CreateParameter();
                param4.DbType = System.Data.DbType.Int32;
                param4.ParameterName = "par_Id";
                param4.Value = id;
                command.Parameters.Add(param4);

                Fentevo.Domain.TravelOrderExpense obj = new Fentevo.Domain.TravelOrderExpense();

                // SingleRow lets the provider stop after the first row, since the lookup is by
                // primary key.
                using ( DbDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow) )
                {
                    // Returns null rather than an empty object when no row matches, so callers
                    // must check for null.
                    if ( reader.HasRows && reader.Read() )
                        obj = MapFromReader(reader);
                    else
                        return null;
                }

                return obj;
            }
        }

        public static List<TravelOrderExpense> SelectAll()
        {
            // Calls the two-argument overload with no clause and no parameters, which selects
            // every row of the table.
            return SelectAll(null, null);
        }
        public static List<TravelOrderExpense> SelectAll(string cacheWhereClause = null,
                                                          List<DbMapParameter> dbParams = null)
        {
            var sql = ( "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC);
            // The clause is appended as given, without PrepareWhereClause and without offset or
            // limit handling, unlike SlicedSelectAllWhere.
            if (cacheWhereClause != null)
                sql = sql + " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;

                        // PrepareParameter takes the parameter by ref, so the helper may replace
                        // or adjust it before it is added to the command.
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    };
                }

                command.CommandText = sql;
                var _objs = new List<Fentevo.Domain.TravelOrderExpense>();
                using ( DbDataReader reader = command.ExecuteReader() )
                {
                    // An empty result gives an empty list; this method never returns null.
                    while ( reader.HasRows && reader.Read() )
                        _objs.Add(MapFromReader(reader));
                }
                return _objs;
            }
        }

        public static List<TravelOrderExpense> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset; what zero means is decided by
            // AddOffsetLimitClauses.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }
        public static List<TravelOrderExpense> SlicedSelectAllWhere(string sqlWhere,
                                                         List<DbMapParameter> dbParams,
                                                         int limit, int offset)
        {
            // The caller's WHERE text is run through PrepareWhereClause before it is joined to the
            // SELECT, with a single space between the table name and the clause.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            var sql = ( "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere);
            // Paging is added by the helper after the full statement is built, so any ordering the
            // caller wants must already be in sqlWhere.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
            {
                command.CommandText = sql;

                if ( dbParams != null && dbParams.Count > 0 )
                {
                    foreach ( DbMapParameter par in dbParams )
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;

                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    };
                }

                var _objs = new List<Fentevo.Domain.TravelOrderExpense>();
                using ( DbDataReader reader = command.ExecuteReader() )
                {
                    while ( reader.HasRows && reader.Read() )
                        _objs.Add(MapFromReader(reader));
                }
                return _objs;
            }
        }

        public static List<TravelOrderExpense> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }
        public static List<TravelOrderExpense> SlicedSelectAllCustom(string sql,
                                                                     List<DbMapParameter> dbParams,
                                                                     int limit, int offset)
        {
            // The caller supplies the whole statement; its selected columns must follow the same
            // order as MapFromReader, or the values land in the wrong properties or fail to
            // convert.
            sql = DBManager.dbHelper.PrepareWhereClause(sql);

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;

                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    };
                }

                var _objs = new List<Fentevo.Domain.TravelOrderExpense>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        _objs.Add(MapFromReader(reader));
                }
                return _objs;
            }
        }

        public static TravelOrderExpense SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests one row with limit 1 and offset 0, then returns it, or null when nothing
            // matches.
            var _objs = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (_objs != null && _objs.Count > 0)
                return _objs[0];
            else
                return null;
        }

        /// <summary>
        /// Uses the same WHERE preparation and parameter copying as SlicedSelectAllWhere but
        /// without paging, so its count covers every matching row.
        /// </summary>
        public static Int32 Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            var sql = ( "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere );

            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
            {
                command.CommandText = sql;

                if ( dbParams != null && dbParams.Count > 0 )
                {
                    foreach ( DbMapParameter par in dbParams )
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;

                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    };
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*).
                Int32 _count = Convert.ToInt32(command.ExecuteScalar());
                return _count;
            }
        }

        /// <summary>
        /// Deletes one object from the database, using the objects primary key.
        /// </summary>
        /// <param name="objTravelOrderExpense">The object to delete.</param>
        /// <returns>Integer with the number of objects deleted. Should be 1 in normal operation.</returns>
        public static Int32 Delete(TravelOrderExpense objTravelOrderExpense)
        {
            // Only the Id of the passed object is used; none of its other fields affect which row
            // is deleted.
            var sql = ( "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause );

            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
            {
                command.CommandText = sql;

                DbParameter param4 = command.CreateParameter();
                param4.DbType = System.Data.DbType.Int32;
                param4.ParameterName = "par_Id";
                param4.Value = objTravelOrderExpense.Id;
                command.Parameters.Add(param4);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// dbParams is optional, so a WHERE clause with literal values and no parameters also
        /// works.
        /// </summary>
        public static Int32 DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            var sql = ( "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere );

            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
            {
                command.CommandText = sql;

                if ( dbParams != null && dbParams.Count > 0 )
                {
                    foreach ( DbMapParameter par in dbParams )
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;

                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    };
                }

                // Returns the number of rows the provider reports as deleted, which may be zero.
                Int32 affectedRows = Convert.ToInt32(command.ExecuteNonQuery());
                return affectedRows;
            }
        }

        #region HELPERS

        /// <summary>
        /// Maps a DbDataReader into an object (Fentevo.Domain.TravelOrderExpense)
        /// </summary>
        public static TravelOrderExpense MapFromReader(DbDataReader dbReader)
        {
            // Columns that are DBNull are skipped, so the matching properties keep whatever values
            // a new TravelOrderExpense starts with.
            Fentevo.Domain.TravelOrderExpense objTravelOrderExpense = new Fentevo.Domain.TravelOrderExpense();

            // Reads by ordinal, not by column name: 0 Id, 1 TravelOrderId, 2 DestinationId, 3
            // ExpenseDate, 4 TravelExpenseTypeId, 5 Price, 6 CurrencyCode, 7 ConvertedPrice, 8
            // AttachmentFilename.
            if (dbReader.IsDBNull(0) == false)
                objTravelOrderExpense.Id = dbReader.GetInt32(0);
            if (dbReader.IsDBNull(1) == false)
                objTravelOrderExpense.TravelOrderId = dbReader.GetInt32(1);
            if (dbReader.IsDBNull(2) == false)
                objTravelOrderExpense.DestinationId = dbReader.GetInt32(2);
            if (dbReader.IsDBNull(3) == false)
                objTravelOrderExpense.ExpenseDate = dbReader.GetDateTime(3);
            if (dbReader.IsDBNull(4) == false)
                objTravelOrderExpense.TravelExpenseTypeId = dbReader.GetInt32(4);
            if (dbReader.IsDBNull(5) == false)
                objTravelOrderExpense.Price = dbReader.GetDecimal(5);
            if (dbReader.IsDBNull(6) == false)
                objTravelOrderExpense.CurrencyCode = dbReader.GetString(6);
            if (dbReader.IsDBNull(7) == false)
                objTravelOrderExpense.ConvertedPrice = dbReader.GetDecimal(7);
            if (dbReader.IsDBNull(8) == false)
                objTravelOrderExpense.AttachmentFilename = dbReader.GetString(8);

            return objTravelOrderExpense;
        }

        /// <summary>
        /// Adds eight value parameters named p1_ to p8_, without Id; Insert and Update both rely on
        /// this, and their SQL fragments must use these exact names.
        /// </summary>
        public static void AddParameters(FentevoCommand command, TravelOrderExpense objTravelOrderExpense)
        {
            DbParameter param1 = command.CreateParameter();
            param1.ParameterName = "p1_TravelOrderId";
            param1.DbType = System.Data.DbType.Int32;
            param1.Value = objTravelOrderExpense.TravelOrderId;
            DBManager.dbHelper.PrepareParameter(ref param1);
            command.Parameters.Add(param1);
            DbParameter param2 = command.CreateParameter();
            param2.ParameterName = "p2_DestinationId";
            param2.DbType = System.Data.DbType.Int32;
            param2.Value = objTravelOrderExpense.DestinationId;
            DBManager.dbHelper.PrepareParameter(ref param2);
            command.Parameters.Add(param2);
            DbParameter param3 = command.CreateParameter();
            param3.ParameterName = "p3_ExpenseDate";
            // The date type comes from DBManager.DbDateType instead of a fixed DbType, so the
            // configured database decides how dates are sent.
            param3.DbType = DBManager.DbDateType;
            param3.Value = objTravelOrderExpense.ExpenseDate;
            DBManager.dbHelper.PrepareParameter(ref param3);
            command.Parameters.Add(param3);
            DbParameter param4 = command.CreateParameter();
            param4.ParameterName = "p4_TravelExpenseTypeId";
            param4.DbType = System.Data.DbType.Int32;
            param4.Value = objTravelOrderExpense.TravelExpenseTypeId;
            DBManager.dbHelper.PrepareParameter(ref param4);
            command.Parameters.Add(param4);
            DbParameter param5 = command.CreateParameter();
            param5.ParameterName = "p5_Price";
            param5.DbType = System.Data.DbType.Decimal;
            param5.Value = objTravelOrderExpense.Price;
            DBManager.dbHelper.PrepareParameter(ref param5);
            command.Parameters.Add(param5);
            DbParameter param6 = command.CreateParameter();
            param6.ParameterName = "p6_CurrencyCode";
            param6.DbType = System.Data.DbType.String;
            // A null string is sent as DBNull.Value, so the column is stored as NULL instead of
            // the parameter being left without a value.
            if (objTravelOrderExpense.CurrencyCode != null) param6.Value = objTravelOrderExpense.CurrencyCode; else param6.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param6);
            command.Parameters.Add(param6);
            DbParameter param7 = command.CreateParameter();
            param7.ParameterName = "p7_ConvertedPrice";
            param7.DbType = System.Data.DbType.Decimal;
            param7.Value = objTravelOrderExpense.ConvertedPrice;
            DBManager.dbHelper.PrepareParameter(ref param7);
            command.Parameters.Add(param7);
            DbParameter param8 = command.CreateParameter();
            param8.ParameterName = "p8_AttachmentFilename";
            param8.DbType = System.Data.DbType.String;
            // AttachmentFilename gets the same null-to-DBNull handling as CurrencyCode; the
            // numeric and date fields are assigned directly without this check.
            if (objTravelOrderExpense.AttachmentFilename != null) param8.Value = objTravelOrderExpense.AttachmentFilename; else param8.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param8);
            command.Parameters.Add(param8);
        }

        #endregion
    }
}
