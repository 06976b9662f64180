/*
 * Maps Region objects to rows of one database table, building every SQL statement from SQL
 * fragments held in static fields. SetSQLs must be called first, because the insert, select,
 * update and key-filter text and the table name all start out empty and every statement is put
 * together from them. Reads turn each result row into a Region through MapFromReader, which takes
 * columns by position. Writes fill the numbered field parameters through AddParameters, and the
 * key-based calls bind the row id as par_Id. Command creation, parameter preparation and
 * where-clause handling all go through DBManager.dbHelper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using log4net;
using Fentevo.DAL;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Every member is static, so all callers share the single set of SQL fragments stored by
    /// SetSQLs.
    /// </summary>
    public class RegionMap
    {
        /// <summary>
        /// Text added straight after the quoted table name in INSERT, so it has to supply the
        /// column list and the values placeholders p1_Deleted through p6_Language.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Comma-separated column list used by every SELECT here; MapFromReader reads it by
        /// position, so the order must be Id, Deleted, CountryId, Name, Code, TimeZoneId, Language.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no space in between to the Select, Update and Delete statements, and
        /// expected to filter on the parameter named par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments at once; a later call affects every statement built
        /// afterwards by any caller.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        //Mapping Methods
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Puts the alias in front of the first column and after every ", " separator, so alias
            // "r" with "Id, Deleted, CountryId" gives "r.Id, r.Deleted, r.CountryId"; a separator
            // without exactly one space after the comma gets no prefix.
            string res = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return res;
        }

        public static int Insert(Region objRegion)
        {
            // The table name is wrapped on both sides by DBManager.IQC, and InsertProperties
            // follows directly with no space added.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objRegion);
                // The id returned by ExecuteInsert is written back into the passed object, so the
                // caller's Region carries its new key after the call.
                objRegion.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Region));
            }
            return objRegion.Id;
        }

        public static int Update(Region objRegion)
        {
            // UpdateProperties has to hold the assignments using the p1–p6 parameter names, and
            // PrimaryKeyWhereClause the par_Id filter.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties +
                         PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // The key parameter goes on ahead of the field parameters that AddParameters
                // appends.
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objRegion.Id;
                command.Parameters.Add(parId);

                AddParameters(command, objRegion);

                // Returns the affected-row count, which is 0 when no row has the id.
                return command.ExecuteNonQuery();
            }
        }

        public static Region Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC +
                         PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = id;
                command.Parameters.Add(parId);

                // This placeholder is replaced by the mapped row, and when no row comes back the
                // method returns null instead.
                Region objRegion = new Region();

                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // With SingleRow only the first matching row is read.
                    if (dbReader.HasRows && dbReader.Read())
                        objRegion = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objRegion;
            }
        }

        public static List<Region> SelectAll(bool includeDeleted)
        {
            // Lists every row, or with false only rows whose Deleted column is false, without any
            // extra clause or parameters.
            return SelectAll(includeDeleted, null, null);
        }

        public static List<Region> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // cacheWhereClause is appended as given, so it must begin with its own "where" keyword
            // if it filters.
            if (cacheWhereClause is not null)
                sql += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // The filter is appended after cacheWhereClause, joined to it with "and".
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter pardeleted = command.CreateParameter();
                    pardeleted.ParameterName = "deleted";
                    pardeleted.DbType = DbType.Boolean;
                    pardeleted.Value = false;
                    // Each parameter goes through PrepareParameter before it is added, as it does
                    // in every method here.
                    DBManager.dbHelper.PrepareParameter(ref pardeleted);

                    command.Parameters.Add(pardeleted);
                }
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter dbParameter = command.CreateParameter();
                        dbParameter.ParameterName = param.Name;
                        dbParameter.DbType = param.ParamType;
                        dbParameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        command.Parameters.Add(dbParameter);
                    }
                }
                command.CommandText = sql;
                List<Region> list = new List<Region>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // A query with no rows gives an empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static List<Region> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset, leaving AddOffsetLimitClauses to decide what
            // zero means.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<Region> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's where text is passed through PrepareWhereClause first and then appended
            // after a single space following the table name.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " +
                         sqlWhere;
            // The limit and offset are applied to the fully built statement, after the where text
            // has been appended.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // Caller parameters are copied one for one, keeping their name, DbType and value;
                // a null or empty list adds none.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        var dbParameter = command.CreateParameter();
                        dbParameter.ParameterName = param.Name;
                        dbParameter.DbType = param.ParamType;
                        dbParameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        command.Parameters.Add(dbParameter);
                    }
                }


                var list = new List<Region>();
                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static List<Region> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<Region> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // Here the caller gives the whole statement, and it still goes through
            // PrepareWhereClause and the offset/limit step before it runs.
            string sqlWhere = sql;

            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            sqlWhere = DBManager.dbHelper.AddOffsetLimitClauses(sqlWhere, limit, offset);

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlWhere;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        var dbParameter = command.CreateParameter();
                        dbParameter.ParameterName = param.Name;
                        dbParameter.DbType = param.ParamType;
                        dbParameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        command.Parameters.Add(dbParameter);
                    }
                }


                var list = new List<Region>();
                // Every row is mapped by position, so the custom statement must select the same
                // seven columns in the same order as SelectProperties.
                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static Region SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for at most one row at offset 0 and returns it, or null when none match.
            var results = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (results is { Count: > 0 }) return results[0];

            return null;
        }

        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Uses the same where preparation as SlicedSelectAllWhere, so one where text and
            // parameter list can be shared between counting and listing.
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter dbParameter = command.CreateParameter();
                        dbParameter.ParameterName = param.Name;
                        dbParameter.DbType = param.ParamType;
                        dbParameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        command.Parameters.Add(dbParameter);
                    }
                }

                // Convert.ToInt32 accepts the scalar whatever numeric type the provider returns,
                // for example a 64-bit count, and throws OverflowException when the count is
                // larger than Int32.MaxValue.
                var count = Convert.ToInt32(command.ExecuteScalar());
                return count;
            }
        }

        public static int Delete(Region objRegion)
        {
            // Only objRegion.Id is used; the other fields of the passed object have no effect on
            // which row is deleted.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objRegion.Id;
                command.Parameters.Add(parId);

                return command.ExecuteNonQuery();
            }
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Everything matching the prepared where text is deleted; the result is the number of
            // rows removed.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter dbParameter = command.CreateParameter();
                        dbParameter.ParameterName = param.Name;
                        dbParameter.DbType = param.ParamType;
                        dbParameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParameter);
                        command.Parameters.Add(dbParameter);
                    }
                }

                int result = Convert.ToInt32(command.ExecuteNonQuery());
                return result;
            }
        }


        //Mapping methods
        public static Region MapFromReader(DbDataReader dbReader)
        {
            // Columns that hold NULL leave the defaults of a new Region, so a NULL Name stays null
            // and a NULL CountryId stays 0.
            Region objRegion = new Region();

            if (!dbReader.IsDBNull(0))
                objRegion.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objRegion.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

            //Fields
            if (!dbReader.IsDBNull(2))
                objRegion.CountryId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3))
                objRegion.Name = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4))
                objRegion.Code = dbReader.GetString(4);
            if (!dbReader.IsDBNull(5))
                objRegion.TimeZoneId = dbReader.GetInt32(5);
            if (!dbReader.IsDBNull(6))
                objRegion.Language = dbReader.GetString(6);

            return objRegion;
        }

        public static void AddParameters(FentevoCommand command, Region objRegion)
        {
            // The parameter names p1_ to p6_ must match the placeholders in InsertProperties and
            // UpdateProperties; the Id is not added here, so Insert leaves it to the database and
            // Update binds it separately as par_Id.
            DbParameter parDeleted = command.CreateParameter();
            parDeleted.ParameterName = "p1_Deleted";
            // The Deleted type comes from DBManager.DbBoolType, while SelectAll's deleted filter
            // uses DbType.Boolean.
            parDeleted.DbType = DBManager.DbBoolType;
            parDeleted.Value = objRegion.Deleted;
            DBManager.dbHelper.PrepareParameter(ref parDeleted);
            command.Parameters.Add(parDeleted);

            //Fields
            DbParameter parCountryId = command.CreateParameter();
            parCountryId.ParameterName = "p2_CountryId";
            parCountryId.DbType = DbType.Int32;
            // Int32 fields are bound straight from the object, so an unset CountryId or TimeZoneId
            // is written as 0 and never as NULL.
            parCountryId.Value = objRegion.CountryId;
            DBManager.dbHelper.PrepareParameter(ref parCountryId);
            command.Parameters.Add(parCountryId);
            DbParameter parName = command.CreateParameter();
            parName.ParameterName = "p3_Name";
            parName.DbType = DbType.String;
            // Null strings are sent as DBNull.Value, so the column is stored as NULL, and
            // MapFromReader reads that back as null.
            if (objRegion.Name != null)
                parName.Value = objRegion.Name;
            else
                parName.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parName);
            command.Parameters.Add(parName);
            DbParameter parCode = command.CreateParameter();
            parCode.ParameterName = "p4_Code";
            parCode.DbType = DbType.String;
            if (objRegion.Code != null)
                parCode.Value = objRegion.Code;
            else
                parCode.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parCode);
            command.Parameters.Add(parCode);
            DbParameter parTimeZoneId = command.CreateParameter();
            parTimeZoneId.ParameterName = "p5_TimeZoneId";
            parTimeZoneId.DbType = DbType.Int32;
            parTimeZoneId.Value = objRegion.TimeZoneId;
            DBManager.dbHelper.PrepareParameter(ref parTimeZoneId);
            command.Parameters.Add(parTimeZoneId);
            DbParameter parLanguage = command.CreateParameter();
            parLanguage.ParameterName = "p6_Language";
            parLanguage.DbType = DbType.String;
            if (objRegion.Language != null)
                parLanguage.Value = objRegion.Language;
            else
                parLanguage.Value = DBNull.Value;
            // Language is the last parameter, so a command ends up with six field parameters, plus
            // par_Id when Update added it.
            DBManager.dbHelper.PrepareParameter(ref parLanguage);
            command.Parameters.Add(parLanguage);
        }
    }
}
