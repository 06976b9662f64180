/*
 * Stores and loads LcdLinesContent objects, each with an Id, a Deleted flag and a Name, through
 * parameterized commands assembled from static SQL fragments. SetSQLs sets those fragments for all
 * callers and must run before any statement is built. Insert and Update bind Deleted and Name
 * through AddParameters. The select methods rebuild objects through MapFromReader, and Count and
 * the delete methods work from the same table name and prepared where clauses. MapFromReader reads
 * columns 0 to 2 by position, so any select text must list Id, Deleted and Name in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
    public class LcdLinesContentMap
    {
        /// <summary>
        /// Appended with no separator right after the quoted table name, so it supplies its own
        /// spacing and must use the names p1_Deleted and p2_Name.
        /// </summary>
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// Shared column list for all selects; its order must match ordinals 0 to 2 read by
        /// MapFromReader.
        /// </summary>
        public static string SelectProperties { get; private set; } = String.Empty;
        /// <summary>
        /// Follows " SET " and must refer to p1_Deleted and p2_Name.
        /// </summary>
        protected static string UpdateProperties = String.Empty;
        /// <summary>
        /// Appended without a space after the quoted table name; it must begin with a space and use
        /// par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = String.Empty;
        protected static string TableName = String.Empty;


        /// <summary>
        /// Replaces all five fragments together for every caller, since the fields are static.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause
            , string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }


        /// <summary>
        /// Puts the alias before the first column and after each comma-and-space. For example, "Id,
        /// Deleted, Name" with alias "c" becomes "c.Id, c.Deleted, c.Name".
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            var sl = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sl;
        }


        /// <summary>
        /// Runs the insert through dbHelper.ExecuteInsert after binding Deleted and Name. The
        /// returned id is stored on the passed object and also returned.
        /// </summary>
        public static int Insert(Fentevo.Domain.TA.LcdLinesContent objLcdLinesContent)
        {
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objLcdLinesContent);
                objLcdLinesContent.Id = DBManager.dbHelper.ExecuteInsert(command
                    , typeof(Fentevo.Domain.TA.LcdLinesContent));
            }
            return objLcdLinesContent.Id;

        }


        /// <summary>
        /// par_Id is bound before the value parameters; the result is the number of rows changed, 0
        /// when the id is absent.
        /// </summary>
        public static int Update(Fentevo.Domain.TA.LcdLinesContent objLcdLinesContent)
        {

            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties
                + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {

                command.CommandText = sql;

                DbParameter p = command.CreateParameter();
                p.DbType = DbType.Int32;
                p.ParameterName = "par_Id";
                p.Value = objLcdLinesContent.Id;
                command.Parameters.Add(p);

                AddParameters(command, objLcdLinesContent);

                return command.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Uses a single-row reader and returns null when no row has the id; otherwise
        /// MapFromReader's result replaces the placeholder object.
        /// </summary>
        public static Fentevo.Domain.TA.LcdLinesContent Select(Int32 id)
        {

            String sql = "SELECT " + LcdLinesContentMap.SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC
                + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {

                command.CommandText = sql;

                DbParameter p = command.CreateParameter();
                p.DbType = DbType.Int32;
                p.ParameterName = "par_Id";
                p.Value = id;
                command.Parameters.Add(p);

                Fentevo.Domain.TA.LcdLinesContent objLcdLinesContent = new Fentevo.Domain.TA.LcdLinesContent();

                using (DbDataReader r = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (r.HasRows && r.Read())
                        objLcdLinesContent = MapFromReader(r);
                    else
                        return null;
                }
                return objLcdLinesContent;
            }
        }


        /// <summary>
        /// Delegates to the overload below with no clause and no parameters.
        /// </summary>
        public static List<Fentevo.Domain.TA.LcdLinesContent> SelectAll(Boolean includeDeleted)
        {
            return SelectAll(includeDeleted, null);
        }


        /// <summary>
        /// A non-null cacheWhereClause follows a space and must hold its own "where", since the
        /// deleted filter is then joined with "and". The parameters in dbParams serve placeholders
        /// in that clause.
        /// </summary>
        public static List<Fentevo.Domain.TA.LcdLinesContent> SelectAll(Boolean includeDeleted
            , string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // Joins a non-empty cacheWhereClause with "and"; otherwise adds its own "where".
                    sql += (String.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted="
                        + DBManager.DbParamChar + "deleted";

                    // Its value is false, so rows with Deleted true are left out unless
                    // includeDeleted is set.
                    DbParameter pDeleted = command.CreateParameter();

                    pDeleted.ParameterName = "deleted";
                    pDeleted.DbType = DbType.Boolean;
                    pDeleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref pDeleted);
                    command.Parameters.Add(pDeleted);
                }
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter param = command.CreateParameter();

                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // Set after the filter step because sql may have grown there.
                command.CommandText = sql;
                List<Fentevo.Domain.TA.LcdLinesContent> results = new List<Fentevo.Domain.TA.LcdLinesContent>();
                using (DbDataReader r = command.ExecuteReader())
                {
                    // An empty result yields an empty list rather than null.
                    while (r.HasRows && r.Read())
                        results.Add(MapFromReader(r));
                }
                return results;
            }
        }


        /// <summary>
        /// Hands zero limit and offset to the sliced version; their meaning is left to
        /// AddOffsetLimitClauses.
        /// </summary>
        public static List<Fentevo.Domain.TA.LcdLinesContent> SelectAllWhere(String sqlWhere
            , List<DbMapParameter> dbParams)
        {
            return LcdLinesContentMap.SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }


        /// <summary>
        /// Runs the caller's clause through PrepareWhereClause, appends it after a space, then lets
        /// AddOffsetLimitClauses change the full text. No Deleted filter is applied here.
        /// </summary>
        public static List<Fentevo.Domain.TA.LcdLinesContent> SlicedSelectAllWhere(String sqlWhere
            , List<DbMapParameter> dbParams, Int32 limit, Int32 offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            String sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " "
                + sqlWhere;
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter param = command.CreateParameter();

                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                List<Fentevo.Domain.TA.LcdLinesContent> results = new List<Fentevo.Domain.TA.LcdLinesContent>();

                using (DbDataReader r = command.ExecuteReader())
                {
                    while (r.HasRows && r.Read())
                        results.Add(MapFromReader(r));
                }

                return results;
            }
        }


        /// <summary>
        /// Accepts a full statement rather than a where clause.
        /// </summary>
        public static List<Fentevo.Domain.TA.LcdLinesContent> SelectAllCustom(String sql, List<DbMapParameter> dbParams)
        {
            return LcdLinesContentMap.SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }


        /// <summary>
        /// The complete statement passes through PrepareWhereClause and AddOffsetLimitClauses.
        /// Because MapFromReader works by position, it must return Id, Deleted and Name first, in
        /// that order.
        /// </summary>
        public static List<Fentevo.Domain.TA.LcdLinesContent> SlicedSelectAllCustom(String sql
            , List<DbMapParameter> dbParams, Int32 limit, Int32 offset)
        {
            var sqlUpdated = sql;
            sqlUpdated = DBManager.dbHelper.PrepareWhereClause(sqlUpdated);
            sqlUpdated = DBManager.dbHelper.AddOffsetLimitClauses(sqlUpdated, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlUpdated;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter param = command.CreateParameter();

                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                List<Fentevo.Domain.TA.LcdLinesContent> results = new List<Fentevo.Domain.TA.LcdLinesContent>();

                using (DbDataReader r = command.ExecuteReader())
                {
                    while (r.HasRows && r.Read())
                        results.Add(MapFromReader(r));
                }

                return results;
            }
        }


        /// <summary>
        /// Requests limit 1 at offset 0 and returns the first object found or null.
        /// </summary>
        public static Fentevo.Domain.TA.LcdLinesContent SelectOneWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            List<Fentevo.Domain.TA.LcdLinesContent> results =
                LcdLinesContentMap.SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (results != null && results.Count > 0)
                return results[0];
            else
                return null;
        }


        /// <summary>
        /// Applies the prepared clause to count(*) and converts the scalar to Int32.
        /// </summary>
        public static Int32 Count(String sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            String sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter param = command.CreateParameter();

                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                Int32 results = Convert.ToInt32(command.ExecuteScalar());
                return results;
            }
        }


        /// <summary>
        /// Deletes the row by Id instead of marking it Deleted and returns the affected-row count;
        /// no other property of the object is used.
        /// </summary>
        public static Int32 Delete(Fentevo.Domain.TA.LcdLinesContent objLcdLinesContent)
        {
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter p = command.CreateParameter();
                p.DbType = DbType.Int32;
                p.ParameterName = "par_Id";
                p.Value = objLcdLinesContent.Id;
                command.Parameters.Add(p);

                return command.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Deletes the rows matching the prepared clause, whatever their Deleted value, and returns
        /// the count.
        /// </summary>
        public static Int32 DeleteAllWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            String sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter param = command.CreateParameter();

                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                Int32 results = Convert.ToInt32(command.ExecuteNonQuery());
                return results;
            }
        }


        /// <summary>
        /// Reads ordinals 0 to 2; a NULL column leaves that property unset on the new object, so a
        /// NULL Name stays null.
        /// </summary>
        public static Domain.TA.LcdLinesContent MapFromReader(DbDataReader dbReader)
        {
            var objLcdLinesContent = new Fentevo.Domain.TA.LcdLinesContent();

            if (!dbReader.IsDBNull(0))
                objLcdLinesContent.Id = dbReader.GetInt32(0);

            // GetValue with Convert.ToBoolean accepts numeric storage too, for example 0 becomes
            // false.
            if (!dbReader.IsDBNull(1))
                objLcdLinesContent.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

            if (!dbReader.IsDBNull(2))
                objLcdLinesContent.Name = dbReader.GetString(2);
            return objLcdLinesContent;
        }

        /// <summary>
        /// Binds p1_Deleted and p2_Name for the insert and update fragments; Id is bound separately
        /// as par_Id.
        /// </summary>
        public static void AddParameters(FentevoCommand command
            , Fentevo.Domain.TA.LcdLinesContent objLcdLinesContent)
        {
            DbParameter p1 = command.CreateParameter();
            p1.ParameterName = "p1_Deleted";
            p1.DbType = DBManager.DbBoolType;
            p1.Value = objLcdLinesContent.Deleted;
            DBManager.dbHelper.PrepareParameter(ref p1);
            command.Parameters.Add(p1);

            DbParameter p2 = command.CreateParameter();
            p2.ParameterName = "p2_Name";
            p2.DbType = DbType.String;
            // A null Name is sent as DBNull.Value, the ADO.NET marker for SQL NULL, so the column
            // is stored as NULL.
            if (objLcdLinesContent.Name != null)
                p2.Value = objLcdLinesContent.Name;
            else
                p2.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p2);
            command.Parameters.Add(p2);
        }
    }
}
