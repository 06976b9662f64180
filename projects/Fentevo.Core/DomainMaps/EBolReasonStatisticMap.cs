/*
 * Reads and writes EBolReasonStatistic records in one database table through static methods that
 * build SQL text at call time from five static fragments. SetSQLs must run before any other call,
 * because every fragment starts as an empty string and the statements are assembled only from
 * those fragments. Insert and Update bind the twelve non-key properties through AddParameters.
 * Every read maps rows by column position through MapFromReader. The where-clause, custom and
 * count methods pass their clause and parameters through DBManager.dbHelper, and SelectAllWhere,
 * SelectAllCustom and SelectOneWhere delegate to the sliced variants.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// DomainMap for EBolReasonStatistic
    /// </summary>
    public class EBolReasonStatisticMap
    {
        #region Fields

        /// <summary>
        /// Appended directly after the table name in Insert with no separator, so any spacing,
        /// column list and VALUES part must be inside this string.
        /// </summary>
        protected static string InsertProperties = string.Empty;

        /// <summary>
        /// Column list shared by every generated SELECT; its order must match the ordinals 0 to 12
        /// that MapFromReader reads, or values land in the wrong properties.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        
        /// <summary>
        /// Placed between " SET " and PrimaryKeyWhereClause with no separator; its placeholders are
        /// filled by the p1_Deleted to p12_PartialExtended2StatId2 parameters from AddParameters.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended directly after the table name in Update, Select and Delete, which each bind one
        /// Int32 parameter named par_Id for it to refer to.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;
        #endregion

        #region SQL
        /// <summary>
        /// Sets sqls statements for insert, select and update
        /// </summary>
        public static void SetSQLs(string insert,
                                   string select,
                                   string update,
                                   string primaryKeyWhereClause,
                                   string tableName)
        {
            // The fields are static, so one call reconfigures the SQL of every later call in the
            // process, and calling it again replaces all five fragments at once.
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Each comma-space separator gets the alias after it and the first column gets it in
            // front, so "Id, Deleted, Reason" with alias "t" gives "t.Id, t.Deleted, t.Reason"; a
            // list separated by a bare comma would prefix only the first column.
            var res = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return res;
        }


        #endregion

        #region Insert
        /// <summary>
        /// Insert entity in database
        /// </summary>
        static public int Insert(EBolReasonStatistic objEBolReasonStatistic)
        {
            //Create insert statement
            string query = "INSERT INTO " + Fentevo.DAL.DBManager.IQC + TableName + Fentevo.DAL.DBManager.IQC + InsertProperties;

            //Create the command
            using (FentevoCommand command = Fentevo.DAL.DBManager.dbHelper.CreateCommand())
            {
                // The statement text is complete before AddParameters runs, because the INSERT
                // fragment holds all placeholders and only the values are bound afterwards.
                command.CommandText = query;

                //Create the parameters
                AddParameters(command, objEBolReasonStatistic);

                //Insert the record and set the Id
                objEBolReasonStatistic.Id = Fentevo.DAL.DBManager.dbHelper.ExecuteInsert(command, typeof(EBolReasonStatistic));
            }

            // The key returned by ExecuteInsert has already been written into the passed object,
            // so the caller's instance carries the new Id as well as receiving it as the result.
            return objEBolReasonStatistic.Id;
        }
        #endregion

        #region Update
        /// <summary>
        /// Update entity in database
        /// </summary>
        static public int Update(EBolReasonStatistic objEBolReasonStatistic)
        {
            // Both fragments are concatenated without spaces, so the UPDATE fragment must end and
            // the key clause begin with their own separators.
            string query = "UPDATE " + Fentevo.DAL.DBManager.IQC + TableName + Fentevo.DAL.DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = Fentevo.DAL.DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;

                //Add parameters from Table PrimaryKeys to command and set the value from enitity
                DbParameter param = command.CreateParameter();
                // par_Id is added without PrepareParameter, unlike the column parameters, and it
                // enters the collection before the twelve from AddParameters.
                param.DbType = System.Data.DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objEBolReasonStatistic.Id;
                command.Parameters.Add(param);


                //Add parameters from Table Columns to command and set the value from enitity
                AddParameters(command, objEBolReasonStatistic);

                // Returns the affected row count, which is 0 when no row has the object's Id;
                // nothing is thrown in that case.
                return command.ExecuteNonQuery();
            }
        }
        #endregion

        #region Select
        /// <summary>
        /// Select entity from database
        /// </summary>
        static public EBolReasonStatistic Select(int id)
        {
            //Create select statement
            string query = "SELECT " + SelectProperties + " FROM " + Fentevo.DAL.DBManager.IQC + TableName + Fentevo.DAL.DBManager.IQC + PrimaryKeyWhereClause;

            //Create the command
            using (FentevoCommand command = Fentevo.DAL.DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;

                //Add parameters from Table PrimaryKeys to command and set the value from enitity
                DbParameter param = command.CreateParameter();
                // The key is bound from the id argument rather than from an entity, using the same
                // par_Id name that PrimaryKeyWhereClause refers to.
                param.DbType = System.Data.DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = id;
                command.Parameters.Add(param);

                // This placeholder object is returned only if a row is read, in which case
                // MapFromReader replaces it, so the caller never receives an unmapped instance.
                EBolReasonStatistic objEBolReasonStatistic = new EBolReasonStatistic();

                //Read from reader
                using (DbDataReader dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    // SingleRow asks the provider for at most one row, and only the first row read
                    // is mapped.
                    if (dbReader.HasRows && dbReader.Read())
                    {
                        objEBolReasonStatistic = MapFromReader(dbReader);
                    }
                    else
                    {
                        // No matching row gives null rather than an empty object, so callers must
                        // check the result.
                        return null;
                    }
                }

                return objEBolReasonStatistic;
            }
        }

        #endregion

        #region Select all
        /// <summary>
        /// Select all entities from database
        /// </summary>
        static public List<EBolReasonStatistic> SelectAll(bool includeDeleted)
        {
            // Passes null for both optional arguments, so the only possible condition is the
            // Deleted filter.
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// Select all entities from database
        /// </summary>
        static public List<EBolReasonStatistic> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
        {
            //Create select statement
            string query = "SELECT " + SelectProperties + " FROM " + Fentevo.DAL.DBManager.IQC + TableName + Fentevo.DAL.DBManager.IQC;

            // The cache clause is appended verbatim after a space and is expected to contain its
            // own WHERE keyword, since the Deleted filter below joins it with " and" when it is
            // not blank.
            if (cacheWhereClause != null) query += " " + cacheWhereClause;

            using (FentevoCommand command = Fentevo.DAL.DBManager.dbHelper.CreateCommand())
            {
                // With includeDeleted false, only rows whose Deleted column equals the bound false
                // value are returned; for example, clause "where StatId = 5" becomes "... where
                // StatId = 5 and Deleted=" followed by DbParamChar and "deleted".
                if (!includeDeleted)
                {
                    //Filter out deleted entities
                    query += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + Fentevo.DAL.DBManager.DbParamChar + "deleted";
                    DbParameter param = command.CreateParameter();
                    param.ParameterName = "deleted";
                    param.DbType = System.Data.DbType.Boolean;
                    param.Value = false;

                    // PrepareParameter takes the parameter by ref, so the object added to the
                    // command is whatever the helper leaves in the variable.
                    Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
                    command.Parameters.Add(param);
                }

                // Caller parameters are added after the deleted parameter; their names must match
                // the placeholders in cacheWhereClause.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;

                        Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // The text is assigned only here because the Deleted filter may still extend the
                // query after the command is created.
                command.CommandText = query;

                List<EBolReasonStatistic> listEBolReasonStatistic = new List<EBolReasonStatistic>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // Each row is mapped independently; a query with no rows yields an empty list,
                    // not null.
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        listEBolReasonStatistic.Add(MapFromReader(dbReader));
                    }
                }
                return listEBolReasonStatistic;
            }
        }
        #endregion

        #region Select with custom where
        /// <summary>
        /// Select entities from database based on sql where clause
        /// </summary>
        static public List<EBolReasonStatistic> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // Delegates with limit 0 and offset 0; what zero means for the query is decided by
            // AddOffsetLimitClauses.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        static public List<EBolReasonStatistic> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            // No WHERE keyword is added here: the prepared clause is appended after a single
            // space, so the clause text carries its own keyword and conditions.
            sqlWhere = Fentevo.DAL.DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            //Create select statement
            string query = "SELECT " + SelectProperties + " FROM " + Fentevo.DAL.DBManager.IQC + TableName + Fentevo.DAL.DBManager.IQC + " " + sqlWhere;
            // Limit and offset are applied to the finished statement, after the where clause is in
            // place.
            query = Fentevo.DAL.DBManager.dbHelper.AddOffsetLimitClauses(query, limit, offset);

            using (FentevoCommand command = Fentevo.DAL.DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;

                        Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                List<EBolReasonStatistic> listEBolReasonStatistic = new List<EBolReasonStatistic>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        listEBolReasonStatistic.Add(MapFromReader(dbReader));
                    }
                }
                return listEBolReasonStatistic;
            }
        }

        #endregion

        #region CustomSql
        /// <summary>
        /// Select entities from database based on custom sql clause
        /// </summary>
        static public List<EBolReasonStatistic> SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller supplies the whole statement, so its columns must come back in the order
        /// MapFromReader expects, because every row is mapped by position.
        /// </summary>
        static public List<EBolReasonStatistic> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            string query = sql;
            // The complete statement, not only a where clause, is passed through
            // PrepareWhereClause before limit and offset are added.
            query = Fentevo.DAL.DBManager.dbHelper.PrepareWhereClause(query);

            query = Fentevo.DAL.DBManager.dbHelper.AddOffsetLimitClauses(query, limit, offset);

            using (FentevoCommand command = Fentevo.DAL.DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;


                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;

                        Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                List<EBolReasonStatistic> listEBolReasonStatistic = new List<EBolReasonStatistic>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        listEBolReasonStatistic.Add(MapFromReader(dbReader));
                    }
                }
                return listEBolReasonStatistic;
            }
        }
        #endregion

        #region SelectOneWhere
        /// <summary>
        /// Select one entity based on where clause
        /// </summary>
        static public EBolReasonStatistic SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {

            // Requests at most one row with offset 0 and returns the first element, or null when
            // nothing matches.
            List<EBolReasonStatistic> lstRes= SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (lstRes != null && lstRes.Count > 0)
                return lstRes[0];
            else
                return null;
        }
        #endregion

        #region Count
        /// <summary>
        /// Count entities in database based on sql where clause
        /// </summary>
        static public int Count(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // Uses the same clause preparation as SlicedSelectAllWhere, so a clause that works
            // there yields the matching row count here.
            sqlWhere = Fentevo.DAL.DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            //Create select statement
            string query = "SELECT count(*) FROM " + Fentevo.DAL.DBManager.IQC + TableName + Fentevo.DAL.DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = Fentevo.DAL.DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;

                        Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // Convert.ToInt32 normalises the scalar returned by count(*) whatever integer type
                // the provider uses, and throws OverflowException if the count exceeds
                // Int32.MaxValue.
                int numididi = Convert.ToInt32(command.ExecuteScalar());

                return numididi;
            }
        }
        #endregion

        #region Delete
        /// <summary>
        /// Delete entity from database
        /// </summary>
        static public int Delete(EBolReasonStatistic objEBolReasonStatistic)
        {
            // Removes the row physically by Id alone and ignores every other property, unlike the
            // Deleted flag that SelectAll filters on.
            string query = "DELETE FROM " + Fentevo.DAL.DBManager.IQC + TableName + Fentevo.DAL.DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = Fentevo.DAL.DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;

                //Add parameters from Table PrimaryKeys to command and set the value from enitity
                DbParameter param = command.CreateParameter();
                param.DbType = System.Data.DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objEBolReasonStatistic.Id;
                command.Parameters.Add(param);

                // Returns 0 when no row has that Id.
                return command.ExecuteNonQuery();
            }
        }
        #endregion

        #region Delete WHERE
        /// <summary>
        /// Delete entities from database based on sql where clause
        /// </summary>
        static public int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // The prepared clause is appended after a space with no keyword added; if it comes
            // back empty, the statement has no condition and affects every row of the table.
            sqlWhere = Fentevo.DAL.DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            //Create delete statement
            string query = "DELETE FROM " + Fentevo.DAL.DBManager.IQC + TableName + Fentevo.DAL.DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = Fentevo.DAL.DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;

                        Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // The affected row count from ExecuteNonQuery is returned as is.
                int numididi = Convert.ToInt32(command.ExecuteNonQuery());

                return numididi;
            }
        }

        #endregion

        #region Mapper for filling the business object from database

        /// <summary>
        /// Map business object from a database record.
        /// </summary>
        static public EBolReasonStatistic MapFromReader(DbDataReader dbReader)
        {
            // Columns are read by position: 0 Id, 1 Deleted, 2 Reason, 3 StatId, then the four
            // Extended ids at 4 to 7 and the five Partial ids at 8 to 12. A NULL column leaves the
            // property at the value set by the new object.
            EBolReasonStatistic objEBolReasonStatistic = new EBolReasonStatistic();

            if (!dbReader.IsDBNull(0)) objEBolReasonStatistic.Id = dbReader.GetInt32(0);
            // Deleted goes through Convert.ToBoolean on the raw value, so a boolean column or a
            // numeric one holding 0 or 1 both map correctly.
            if (!dbReader.IsDBNull(1)) objEBolReasonStatistic.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            // The stored integer is cast to the enum without validation, so a number with no named
            // member still becomes an enum value.
            if (!dbReader.IsDBNull(2)) objEBolReasonStatistic.Reason = (Fentevo.eVem.RazlogiZadrzanosti)dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objEBolReasonStatistic.StatId = dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) objEBolReasonStatistic.Extended1StatId1 = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) objEBolReasonStatistic.Extended1StatId2 = dbReader.GetInt32(5);
            if (!dbReader.IsDBNull(6)) objEBolReasonStatistic.Extended2StatId1 = dbReader.GetInt32(6);
            if (!dbReader.IsDBNull(7)) objEBolReasonStatistic.Extended2StatId2 = dbReader.GetInt32(7);
            if (!dbReader.IsDBNull(8)) objEBolReasonStatistic.PartialStatId = dbReader.GetInt32(8);
            if (!dbReader.IsDBNull(9)) objEBolReasonStatistic.PartialExtended1StatId1 = dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10)) objEBolReasonStatistic.PartialExtended1StatId2 = dbReader.GetInt32(10);
            if (!dbReader.IsDBNull(11)) objEBolReasonStatistic.PartialExtended2StatId1 = dbReader.GetInt32(11);
            if (!dbReader.IsDBNull(12)) objEBolReasonStatistic.PartialExtended2StatId2 = dbReader.GetInt32(12);

            return objEBolReasonStatistic;
        }
        #endregion

        #region Add parameters to command
        /// <summary>
        /// Adds parameters to the command
        /// </summary>
        public static void AddParameters(FentevoCommand command, EBolReasonStatistic objEBolReasonStatistic)
        {
            // Binds the twelve non-key columns as p1 to p12 in column order; Id is not bound here,
            // so Insert gets the key from ExecuteInsert and Update binds par_Id itself.
            DbParameter param = command.CreateParameter();
            param.ParameterName = "p1_Deleted";
            // Deleted uses DBManager.DbBoolType rather than a fixed DbType.Boolean, so the boolean
            // type follows the database in use.
            param.DbType = Fentevo.DAL.DBManager.DbBoolType;
            param.Value = objEBolReasonStatistic.Deleted;

            Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p2_Reason";
            param.DbType = System.Data.DbType.Int32;
            // Reason is assigned as the enum value itself while the declared DbType is Int32.
            param.Value = objEBolReasonStatistic.Reason;

            Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            // Each of the remaining columns follows the same pattern: create, name, type as Int32,
            // assign, pass through PrepareParameter by ref, then add.
            param = command.CreateParameter();
            param.ParameterName = "p3_StatId";
            param.DbType = System.Data.DbType.Int32;
            param.Value = objEBolReasonStatistic.StatId;

            Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p4_Extended1StatId1";
            param.DbType = System.Data.DbType.Int32;
            param.Value = objEBolReasonStatistic.Extended1StatId1;

            Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p5_Extended1StatId2";
            param.DbType = System.Data.DbType.Int32;
            param.Value = objEBolReasonStatistic.Extended1StatId2;

            Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p6_Extended2StatId1";
            param.DbType = System.Data.DbType.Int32;
            param.Value = objEBolReasonStatistic.Extended2StatId1;

            Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p7_Extended2StatId2";
            param.DbType = System.Data.DbType.Int32;
            param.Value = objEBolReasonStatistic.Extended2StatId2;

            Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            // The five Partial parameters, p8 to p12, mirror StatId and the four Extended ids and
            // are named to match placeholders in the INSERT and UPDATE fragments.
            param = command.CreateParameter();
            param.ParameterName = "p8_PartialStatId";
            param.DbType = System.Data.DbType.Int32;
            param.Value = objEBolReasonStatistic.PartialStatId;

            Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p9_PartialExtended1StatId1";
            param.DbType = System.Data.DbType.Int32;
            param.Value = objEBolReasonStatistic.PartialExtended1StatId1;

            Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p10_PartialExtended1StatId2";
            param.DbType = System.Data.DbType.Int32;
            param.Value = objEBolReasonStatistic.PartialExtended1StatId2;

            Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p11_PartialExtended2StatId1";
            param.DbType = System.Data.DbType.Int32;
            param.Value = objEBolReasonStatistic.PartialExtended2StatId1;

            Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            // The last parameter binds column 12 of MapFromReader, so adding a column means
            // extending this list, the SQL fragments and the reader ordinals together.
            param = command.CreateParameter();
            param.ParameterName = "p12_PartialExtended2StatId2";
            param.DbType = System.Data.DbType.Int32;
            param.Value = objEBolReasonStatistic.PartialExtended2StatId2;

            Fentevo.DAL.DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);


        }


        #endregion
    }
}
