/*
 * Reads and writes TravelOrderDailyAllowance objects as rows of one table through static methods
 * that build SQL text and run it on commands from DBManager.dbHelper. The table name and SQL
 * fragments sit in static fields that stay empty until SetSQLs runs, so SetSQLs must be called
 * before any query method, and every caller in the process shares the values it sets. Writes bind
 * the object's fields through AddParameters, and reads turn each row into an object through
 * MapFromReader, which reads columns by position 0 to 11. The filtered, custom and count queries
 * pass caller SQL through PrepareWhereClause, optionally add a limit and offset, and bind the
 * caller's DbMapParameter list before running.
 */
using System.Data;
using System;
using System.Collections.Generic;
using log4net;
using System.Transactions;
using System.Data.Common;
using Fentevo.Models;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLibEX;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using PelmeRia.Definitions;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{

    /// <summary>
    /// Static-only mapper: it keeps no per-instance state, and all configuration lives in the five
    /// static SQL fields below.
    /// </summary>
    public class TravelOrderDailyAllowanceMap
    {
        /// <summary>
        /// Appended directly after the closing quote character of the table name in Insert, so it
        /// carries the column list and VALUES part itself; any placeholders in it must match the
        /// p1_ to p11_ names that AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Comma-separated column list used by every SELECT; its column order must match the
        /// positions MapFromReader reads, and it must use ", " separators for
        /// SelectPropertiesWithAlias to prefix each column.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended directly after the table name or the SET list with no space added, so it must
        /// begin with its own leading space; Update, Select and Delete bind only a parameter named
        /// par_Id for it.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments at once without checking them; a second call changes the SQL
        /// of every later call.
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
        /// Prefixes the first column and every column after a ", " separator with the alias.
        /// Example: alias "t" and SelectProperties "Id, Date, Amount" give "t.Id, t.Date,
        /// t.Amount".
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string propertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return propertiesWithAlias;
        }

        public static int Insert(TravelOrderDailyAllowance objTravelOrderDailyAllowance)
        {
            // DBManager.IQC is placed on both sides of TableName, and InsertProperties follows the
            // closing character with no space.
            string sql = "INSERT INTO " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + InsertProperties;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;
                // Binds the eleven non-key fields; Id is not bound, so the new key comes from the
                // insert call below.
                AddParameters(dbCommand, objTravelOrderDailyAllowance);

                // The key returned by ExecuteInsert is written back into the passed object, so the
                // caller's instance carries its new Id after the call.
                objTravelOrderDailyAllowance.Id = DBManager.dbHelper.ExecuteInsert(dbCommand, typeof(TravelOrderDailyAllowance));
                
            }

            return objTravelOrderDailyAllowance.Id;
        }


        public static int Update(TravelOrderDailyAllowance objTravelOrderDailyAllowance)
        {
            // Layout is quoted table, " SET ", the UpdateProperties text, then
            // PrimaryKeyWhereClause with nothing between the last two, so the where clause
            // supplies its own spacing.
            string sql = "UPDATE " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                // Binds the key that PrimaryKeyWhereClause refers to; the remaining fields follow
                // from AddParameters.
                DbParameter param = dbCommand.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objTravelOrderDailyAllowance.Id;
                dbCommand.Parameters.Add(param);

                AddParameters(dbCommand, objTravelOrderDailyAllowance);

                // Returns the value ExecuteNonQuery gives; 0 rows means no row had the object's
                // Id.
                return dbCommand.ExecuteNonQuery();
            }
        }


        public static Domain.TravelOrderDailyAllowance Select(int id)
        {
            // Looks up a single row by primary key through the par_Id placeholder in
            // PrimaryKeyWhereClause.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                DbParameter param = dbCommand.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = id;
                dbCommand.Parameters.Add(param);

                // This instance is discarded either way: it is replaced by the mapped row or the
                // method returns null.
                TravelOrderDailyAllowance objTravelOrderDailyAllowance = new TravelOrderDailyAllowance();

                // SingleRow asks the provider for at most one row, matching the single key lookup.
                using (DbDataReader reader = dbCommand.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // A missing row yields null rather than an empty object, so callers must check
                    // the result.
                    if (reader.HasRows && reader.Read())
                        objTravelOrderDailyAllowance = MapFromReader(reader);
                    else
                        return null;
                }

                return objTravelOrderDailyAllowance;
            }
        }

        public static List<TravelOrderDailyAllowance> SelectAll()
        {
            // For a call with no arguments C# chooses this overload over the one whose parameters
            // are all optional, and it forwards nulls to it.
            return SelectAll(null, null);
        }


        /// <summary>
        /// cacheWhereClause is appended after a single space exactly as given, without
        /// PrepareWhereClause, so it must be a complete clause in the target SQL dialect.
        /// </summary>
        public static List<TravelOrderDailyAllowance> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString();

            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                // A null or empty list binds nothing; each given parameter passes through
                // PrepareParameter by reference, which may replace it before it is added.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter sqlParam in dbParams)
                    {
                        DbParameter param = dbCommand.CreateParameter();
                        param.ParameterName = sqlParam.Name;
                        param.DbType = sqlParam.ParamType;
                        param.Value = sqlParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref param);

                        dbCommand.Parameters.Add(param);
                    }
                }

                // CommandText is set after the parameters here; the command runs only at
                // ExecuteReader, so the order has no effect.
                dbCommand.CommandText = sql;

                List<Domain.TravelOrderDailyAllowance> TravelOrderDailyAllowanceCollection = new List<Domain.TravelOrderDailyAllowance>();

                using (DbDataReader reader = dbCommand.ExecuteReader())
                {
                    // The loop stops at the first failed Read, so an empty result returns an empty
                    // list, never null.
                    while (reader.HasRows && reader.Read())
                        TravelOrderDailyAllowanceCollection.Add(MapFromReader(reader));
                }

                return TravelOrderDailyAllowanceCollection;
            }
        }

        public static List<TravelOrderDailyAllowance> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Shared worker for SelectAllWhere and SelectOneWhere: SelectAllWhere passes limit 0 and
        /// offset 0, SelectOneWhere passes limit 1 and offset 0.
        /// </summary>
        public static List<TravelOrderDailyAllowance> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's where text goes through the helper before concatenation and is then
            // placed one space after the quoted table name.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;
            // Limit and offset are applied to the finished statement text, after the where clause
            // is in place.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter sqlParam in dbParams)
                    {
                        DbParameter param = dbCommand.CreateParameter();
                        param.ParameterName = sqlParam.Name;
                        param.DbType = sqlParam.ParamType;
                        param.Value = sqlParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref param);

                        dbCommand.Parameters.Add(param);
                    }
                }

                List<Domain.TravelOrderDailyAllowance> TravelOrderDailyAllowanceCollection = new List<Domain.TravelOrderDailyAllowance>();

                using (DbDataReader reader = dbCommand.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        TravelOrderDailyAllowanceCollection.Add(MapFromReader(reader));
                }

                return TravelOrderDailyAllowanceCollection;
            }
        }

        public static List<TravelOrderDailyAllowance> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller supplies the whole statement, yet it still goes through PrepareWhereClause
        /// and AddOffsetLimitClauses; since rows are mapped by position, its select list must
        /// return the columns in MapFromReader's order.
        /// </summary>
        public static List<TravelOrderDailyAllowance> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sql = DBManager.dbHelper.PrepareWhereClause(sql);
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter sqlParam in dbParams)
                    {
                        DbParameter param = dbCommand.CreateParameter();
                        param.ParameterName = sqlParam.Name;
                        param.DbType = sqlParam.ParamType;
                        param.Value = sqlParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref param);

                        dbCommand.Parameters.Add(param);
                    }
                }

                List<Domain.TravelOrderDailyAllowance> TravelOrderDailyAllowanceCollection = new List<Domain.TravelOrderDailyAllowance>();

                using (DbDataReader reader = dbCommand.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        TravelOrderDailyAllowanceCollection.Add(MapFromReader(reader));
                }

                return TravelOrderDailyAllowanceCollection;
            }
        }

        public static Domain.TravelOrderDailyAllowance SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests at most one row starting at offset 0, so with several matches the row
            // returned depends on the caller's where text and any ordering in it.
            List<TravelOrderDailyAllowance> TravelOrderDailyAllowanceCollection = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            // Returns the first row, or null when nothing matched.
            if (TravelOrderDailyAllowanceCollection != null && TravelOrderDailyAllowanceCollection.Count > 0)
                return TravelOrderDailyAllowanceCollection[0];
            else
                return null;
        }

        /// <summary>
        /// Uses the same where preparation as SlicedSelectAllWhere but no limit or offset, so the
        /// count covers all matching rows.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT count(*) FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter sqlParam in dbParams)
                    {
                        DbParameter param = dbCommand.CreateParameter();
                        param.ParameterName = sqlParam.Name;
                        param.DbType = sqlParam.ParamType;
                        param.Value = sqlParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref param);

                        dbCommand.Parameters.Add(param);
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // such as a 64-bit value, and throws OverflowException if the count exceeds the
                // int range.
                int count = Convert.ToInt32(dbCommand.ExecuteScalar());

                return count;
            }
        }

        /// <summary>
        /// Only the object's Id is used; its other fields do not affect which row is removed.
        /// </summary>
        public static int Delete(TravelOrderDailyAllowance objTravelOrderDailyAllowance)
        {
            string sql = "DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                DbParameter param = dbCommand.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objTravelOrderDailyAllowance.Id;
                dbCommand.Parameters.Add(param);

                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// dbParams may be omitted for a where clause without placeholders; the return value is the
        /// affected row count.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter sqlParam in dbParams)
                    {
                        DbParameter param = dbCommand.CreateParameter();
                        param.ParameterName = sqlParam.Name;
                        param.DbType = sqlParam.ParamType;
                        param.Value = sqlParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref param);

                        dbCommand.Parameters.Add(param);
                    }
                }

                int count = Convert.ToInt32(dbCommand.ExecuteNonQuery());

                return count;
            }
        }

        /// <summary>
        /// Reads columns strictly by position 0 to 11, so the select list order is a hard rule; a
        /// NULL column leaves the property at the value the new object starts with, and Id 0 stays
        /// 0 when column 0 is NULL.
        /// </summary>
        public static Domain.TravelOrderDailyAllowance MapFromReader(DbDataReader dbReader)
        {
            Domain.TravelOrderDailyAllowance objTravelOrderDailyAllowance = new Domain.TravelOrderDailyAllowance();

            if (!dbReader.IsDBNull(0))
                objTravelOrderDailyAllowance.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objTravelOrderDailyAllowance.TravelOrderDestinationId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2))
                objTravelOrderDailyAllowance.DailyAllowanceId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3))
                objTravelOrderDailyAllowance.DurationInHours = dbReader.GetInt32(3);
            // Any stored integer is cast to the enum, including values with no named member.
            if (!dbReader.IsDBNull(4))
                objTravelOrderDailyAllowance.DailyAllowanceType = (Domain.DailyAllowanceType)dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5))
                objTravelOrderDailyAllowance.Date = dbReader.GetDateTime(5);
            // GetValue with Convert.ToBoolean accepts providers that store flags either as
            // booleans or as numbers, where any nonzero number becomes true.
            if (!dbReader.IsDBNull(6))
                objTravelOrderDailyAllowance.Breakfast = Convert.ToBoolean(dbReader.GetValue(6));
            if (!dbReader.IsDBNull(7))
                objTravelOrderDailyAllowance.Lunch = Convert.ToBoolean(dbReader.GetValue(7));
            if (!dbReader.IsDBNull(8))
                objTravelOrderDailyAllowance.Dinner = Convert.ToBoolean(dbReader.GetValue(8));
            if (!dbReader.IsDBNull(9))
                objTravelOrderDailyAllowance.AmountInCurrency = dbReader.GetDecimal(9);
            if (!dbReader.IsDBNull(10))
                objTravelOrderDailyAllowance.CurrencyCode = dbReader.GetString(10);
            if (!dbReader.IsDBNull(11))
                objTravelOrderDailyAllowance.Amount = dbReader.GetDecimal(11);

            return objTravelOrderDailyAllowance;
        }

		/// <summary>
		/// Adds parameters p1_ to p11_ for every field except Id, in the order MapFromReader reads
		/// columns 1 to 11; Insert and Update both rely on these names, and Update adds par_Id
		/// before calling this.
		/// </summary>
		public static void AddParameters(FentevoCommand command, TravelOrderDailyAllowance objTravelOrderDailyAllowance)
		{
            DbParameter paramTravelOrderDestinationId = command.CreateParameter();
            paramTravelOrderDestinationId.ParameterName = "p1_TravelOrderDestinationId";
            paramTravelOrderDestinationId.DbType = DbType.Int32;
            paramTravelOrderDestinationId.Value = objTravelOrderDailyAllowance.TravelOrderDestinationId;

            // PrepareParameter takes the parameter by reference, so the helper can replace it and
            // the possibly new object is what gets added.
            DBManager.dbHelper.PrepareParameter(ref paramTravelOrderDestinationId);

            command.Parameters.Add(paramTravelOrderDestinationId);

            DbParameter paramDailyAllowanceId = command.CreateParameter();
            paramDailyAllowanceId.ParameterName = "p2_DailyAllowanceId";
            paramDailyAllowanceId.DbType = DbType.Int32;
            paramDailyAllowanceId.Value = objTravelOrderDailyAllowance.DailyAllowanceId;

            DBManager.dbHelper.PrepareParameter(ref paramDailyAllowanceId);

            command.Parameters.Add(paramDailyAllowanceId);

            DbParameter paramDurationInHours = command.CreateParameter();
            paramDurationInHours.ParameterName = "p3_DurationInHours";
            paramDurationInHours.DbType = DbType.Int32;
            paramDurationInHours.Value = objTravelOrderDailyAllowance.DurationInHours;

            DBManager.dbHelper.PrepareParameter(ref paramDurationInHours);

            command.Parameters.Add(paramDurationInHours);

            DbParameter paramDailyAllowanceType = command.CreateParameter();
            paramDailyAllowanceType.ParameterName = "p4_DailyAllowanceType";
            paramDailyAllowanceType.DbType = DbType.Int32;
            // The enum value itself is assigned while DbType is Int32, leaving the conversion to
            // the provider or to PrepareParameter.
            paramDailyAllowanceType.Value = objTravelOrderDailyAllowance.DailyAllowanceType;

            DBManager.dbHelper.PrepareParameter(ref paramDailyAllowanceType);

            command.Parameters.Add(paramDailyAllowanceType);

            DbParameter paramDate = command.CreateParameter();
            paramDate.ParameterName = "p5_Date";
            // The date and the three meal flags take their DbType from DBManager rather than a
            // fixed DbType, unlike the integer and decimal fields.
            paramDate.DbType = DBManager.DbDateType;
            paramDate.Value = objTravelOrderDailyAllowance.Date;

            DBManager.dbHelper.PrepareParameter(ref paramDate);

            command.Parameters.Add(paramDate);

            DbParameter paramBreakfast = command.CreateParameter();
            paramBreakfast.ParameterName = "p6_Breakfast";
            paramBreakfast.DbType = DBManager.DbBoolType;
            paramBreakfast.Value = objTravelOrderDailyAllowance.Breakfast;

            DBManager.dbHelper.PrepareParameter(ref paramBreakfast);

            command.Parameters.Add(paramBreakfast);

            DbParameter paramLunch = command.CreateParameter();
            paramLunch.ParameterName = "p7_Lunch";
            paramLunch.DbType = DBManager.DbBoolType;
            paramLunch.Value = objTravelOrderDailyAllowance.Lunch;

            DBManager.dbHelper.PrepareParameter(ref paramLunch);

            command.Parameters.Add(paramLunch);

            DbParameter paramDinner = command.CreateParameter();
            paramDinner.ParameterName = "p8_Dinner";
            paramDinner.DbType = DBManager.DbBoolType;
            paramDinner.Value = objTravelOrderDailyAllowance.Dinner;

            DBManager.dbHelper.PrepareParameter(ref paramDinner);

            command.Parameters.Add(paramDinner);

            DbParameter paramAmountInCurrency = command.CreateParameter();
            paramAmountInCurrency.ParameterName = "p9_AmountInCurrency";
            paramAmountInCurrency.DbType = DbType.Decimal;
            paramAmountInCurrency.Value = objTravelOrderDailyAllowance.AmountInCurrency;

            DBManager.dbHelper.PrepareParameter(ref paramAmountInCurrency);

            command.Parameters.Add(paramAmountInCurrency);

            DbParameter paramCurrencyCode = command.CreateParameter();
            paramCurrencyCode.ParameterName = "p10_CurrencyCode";
            paramCurrencyCode.DbType = DbType.String;
            // A null currency code is sent as DBNull.Value so the column receives NULL; no other
            // field here gets this check.
            if (objTravelOrderDailyAllowance.CurrencyCode != null)
                paramCurrencyCode.Value = objTravelOrderDailyAllowance.CurrencyCode;
            else
                paramCurrencyCode.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref paramCurrencyCode);

            command.Parameters.Add(paramCurrencyCode);

            DbParameter paramAmount = command.CreateParameter();
            paramAmount.ParameterName = "p11_Amount";
            paramAmount.DbType = DbType.Decimal;
            paramAmount.Value = objTravelOrderDailyAllowance.Amount;

            DBManager.dbHelper.PrepareParameter(ref paramAmount);

            command.Parameters.Add(paramAmount);
		}
    }
}
