/*
 * Maps TravelPurpose objects to and from one database table by building SQL strings from static
 * fragments and running them through commands from DBManager.dbHelper. SetSQLs must be called
 * first, because every method joins those fragments with the table name wrapped in DBManager.IQC.
 * Insert and Update bind the object's fields through AddParameters. Update, Select and Delete also
 * bind the key as par_Id. Each query method turns its rows into objects with MapFromReader, which
 * reads columns by position. The filtered methods hand caller-supplied WHERE text and
 * DbMapParameter lists to the helper.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
    public class TravelPurposeMap
    {
        /// <summary>
        /// These static fragments start empty and are shared by every call in the process. Until
        /// SetSQLs fills them, the statements lack their column lists, clauses and table name.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Stores all five fragments at once; a later call replaces every earlier value.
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
        /// Prefixes the alias to the first column and to each column after a ", " separator. For
        /// example, SelectProperties "Id, Deleted, Name" with alias "t" gives "t.Id, t.Deleted,
        /// t.Name". A column after a plain "," with no space gets no prefix.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string result = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return result;
        }

        /// <summary>
        /// InsertProperties is appended straight after the quoted table name, so it has to carry
        /// the column list and VALUES part that use p1_Deleted and p2_Name.
        /// </summary>
        public static int Insert(TravelPurpose objTravelPurpose)
        {
            string sql =
                "INSERT INTO " + DBManager.IQC +
                TableName + DBManager.IQC +
                InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objTravelPurpose);
                // The value ExecuteInsert returns is written into objTravelPurpose.Id, so the
                // caller's object is changed as well as the value returned.
                objTravelPurpose.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TravelPurpose));
            }
            return objTravelPurpose.Id;
        }

        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery, so 0 means no row matched the Id.
        /// UpdateProperties supplies the SET assignments and PrimaryKeyWhereClause the condition on
        /// par_Id.
        /// </summary>
        public static int Update(TravelPurpose objTravelPurpose)
        {
            string sql =
                "UPDATE " + DBManager.IQC +
                TableName + DBManager.IQC +
                " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // par_Id is added before the field parameters from AddParameters, so it comes
                // first in the parameter collection.
                DbParameter parameter = command.CreateParameter();

                parameter.DbType = DbType.Int32;
                parameter.ParameterName = "par_Id";
                parameter.Value = objTravelPurpose.Id;
                command.Parameters.Add(parameter);

                AddParameters(command, objTravelPurpose);

                int res = command.ExecuteNonQuery();

                return res;
            }
        }

        /// <summary>
        /// Returns null when no row matches the id; otherwise returns the first row, mapped by
        /// MapFromReader.
        /// </summary>
        public static TravelPurpose Select(int id)
        {
            string sql = "SELECT "
                + SelectProperties +
                " FROM " + DBManager.IQC + TableName + DBManager.IQC +
                PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter parameter = command.CreateParameter();

                parameter.DbType = DbType.Int32;
                parameter.ParameterName = "par_Id";
                parameter.Value = id;
                command.Parameters.Add(parameter);
                // This placeholder object is never returned: the code either replaces it with the
                // mapped row or returns null.
                TravelPurpose item = new TravelPurpose();
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read()) item = MapFromReader(dbReader);
                    else return null;
                }
                return item;
            }
        }

        /// <summary>
        /// Passes null for both the extra clause and the parameter list, so only the Deleted filter
        /// can apply.
        /// </summary>
        public static List<TravelPurpose> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }
        /// <summary>
        /// When cacheWhereClause is given and includeDeleted is false, the Deleted filter is joined
        /// to the caller's clause with "and".
        /// </summary>
        public static List<TravelPurpose> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            // With includeDeleted false and no clause, the SQL ends as " where Deleted=" followed
            // by DBManager.DbParamChar and "deleted". With the clause "where Name=x", it ends as
            // "where Name=x and Deleted=" and so on. A whitespace-only clause is still appended,
            // yet it gets " where".
            string sql = "SELECT " + SelectProperties
                + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // The parameter is named "deleted" without DbParamChar, while the SQL text
                    // uses the prefixed form.
                    sql = sql + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "deleted";
                    parameter.DbType = DbType.Boolean;
                    // Only rows whose Deleted column equals false are kept. Its DbType is
                    // DbType.Boolean, whereas AddParameters uses DBManager.DbBoolType for the same
                    // column.
                    parameter.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref parameter);
                    command.Parameters.Add(parameter);
                }
                
                // Caller parameters are added after the "deleted" parameter, so names must not
                // clash with it.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = mapParam.Name;
                        parameter.DbType = mapParam.ParamType;
                        parameter.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                // The text is assigned only after the Deleted condition has been appended, because
                // that condition is added inside the using block.
                command.CommandText = sql;
                List<TravelPurpose> list = new List<TravelPurpose>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read()) list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        /// <summary>
        /// Passes a limit of 0 and an offset of 0. How those are rendered depends on
        /// AddOffsetLimitClauses.
        /// </summary>
        public static List<TravelPurpose> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// The WHERE text goes through PrepareWhereClause before being appended after the quoted
        /// table. AddOffsetLimitClauses then works on the whole statement, so paging follows the
        /// filter and any ordering in sqlWhere.
        /// </summary>
        public static List<TravelPurpose> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql =
                "SELECT " + SelectProperties +
                " FROM " + DBManager.IQC + TableName + DBManager.IQC +
                " " + sqlWhere;

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = mapParam.Name;
                        parameter.DbType = mapParam.ParamType;
                        parameter.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                List<TravelPurpose> list = new List<TravelPurpose>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read()) list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        /// <summary>
        /// Takes a complete statement, not just a WHERE clause. Its columns must come in the order
        /// MapFromReader expects.
        /// </summary>
        public static List<TravelPurpose> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The whole statement passes through PrepareWhereClause, not only a WHERE part, and then
        /// gets the limit and offset clauses.
        /// </summary>
        public static List<TravelPurpose> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string sqlWhere = sql;
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            sqlWhere = DBManager.dbHelper.AddOffsetLimitClauses(sqlWhere, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlWhere;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = mapParam.Name;
                        parameter.DbType = mapParam.ParamType;
                        parameter.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                List<TravelPurpose> list = new List<TravelPurpose>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read()) list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        /// <summary>
        /// Asks for one row at offset 0 and returns it, or null when nothing matches. Without an
        /// ORDER BY in sqlWhere, the database picks which row comes back.
        /// </summary>
        public static TravelPurpose SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<TravelPurpose> items = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (items != null && items.Count > 0)
                return items[0];
            return null;
        }

        /// <summary>
        /// Runs count(*) with the same WHERE handling as SlicedSelectAllWhere, so the two line up
        /// for paging. Convert.ToInt32 turns the scalar, whose type depends on the provider, into
        /// an int.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT count(*) FROM " + DBManager.IQC
                + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = mapParam.Name;
                        parameter.DbType = mapParam.ParamType;
                        parameter.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                int recordsCount = Convert.ToInt32(command.ExecuteScalar());
                return recordsCount;
            }
        }

        /// <summary>
        /// Removes the row outright by Id rather than setting the Deleted flag that SelectAll
        /// filters on. Returns the number of rows removed.
        /// </summary>
        public static int Delete(TravelPurpose objTravelPurpose)
        {
            string sql =
                "DELETE FROM " + DBManager.IQC +
                TableName + DBManager.IQC +
                PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter parameter = command.CreateParameter();

                parameter.DbType = DbType.Int32;
                parameter.ParameterName = "par_Id";
                parameter.Value = objTravelPurpose.Id;
                command.Parameters.Add(parameter);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every row matching the prepared WHERE text. An empty clause would leave no
        /// filter.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql =
                "DELETE FROM " + DBManager.IQC +
                TableName + DBManager.IQC +
                " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = mapParam.Name;
                        parameter.DbType = mapParam.ParamType;
                        parameter.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                // ExecuteNonQuery already returns an int; the conversion leaves it unchanged.
                return Convert.ToInt32(command.ExecuteNonQuery());
            }
        }

        /// <summary>
        /// Reads columns by position: 0 is Id, 1 is Deleted, 2 is Name. SelectProperties and any
        /// custom SQL must list them in that order. A NULL column leaves that property at whatever
        /// the TravelPurpose constructor set.
        /// </summary>
        public static TravelPurpose MapFromReader(DbDataReader dbReader)
        {
            TravelPurpose item = new TravelPurpose();

            if (!dbReader.IsDBNull(0))
                item.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                item.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2))
                item.Name = dbReader.GetString(2);

            return item;
        }

        /// <summary>
        /// Binds Deleted as p1_Deleted and Name as p2_Name, the names the insert and update
        /// fragments must use. It does not bind Id, which Update adds itself.
        /// </summary>
        public static void AddParameters(FentevoCommand command, TravelPurpose objTravelPurpose)
        {
            //Deleted
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = "p1_Deleted";
            parameter.DbType = DBManager.DbBoolType;
            parameter.Value = objTravelPurpose.Deleted;
            DBManager.dbHelper.PrepareParameter(ref parameter);
            command.Parameters.Add(parameter);

            //Name
            parameter = command.CreateParameter();
            parameter.ParameterName = "p2_Name";
            parameter.DbType = DbType.String;
            // A null Name is sent as DBNull.Value so that the column is written as NULL.
            if (objTravelPurpose.Name != null)
                parameter.Value = objTravelPurpose.Name;
            else
                parameter.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameter);
            command.Parameters.Add(parameter);
        }

    }
}
