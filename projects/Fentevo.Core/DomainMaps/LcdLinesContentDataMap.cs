/*
 * Reads and writes LcdLinesContentData rows through parameterized ADO.NET commands built from SQL
 * fragments held in static fields. SetSQLs fills those fragments once for every caller, and every
 * other method joins them with the quoted table name, so it has to run before any statement is
 * built. Each method creates a command from DBManager.dbHelper, binds parameters and executes it.
 * Select methods turn each row into an object through MapFromReader, and Insert and Update bind
 * row values through AddParameters. MapFromReader reads columns by position, so every select text,
 * including caller-written SQL, must return its columns in the order it expects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.DomainMaps
{
    public class LcdLinesContentDataMap
    {
        /// <summary>
        /// Follows the closing quote of the table name with no separator, so it must begin with its
        /// own space or parenthesis and use the parameter names that AddParameters binds.
        /// </summary>
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// Column list used by every select; its order must match the ordinals 0 to 5 that
        /// MapFromReader reads.
        /// </summary>
        public static string SelectProperties { get; private set; } = String.Empty;
        /// <summary>
        /// Placed after " SET " and must refer to p1_Deleted through p5_Content.
        /// </summary>
        protected static string UpdateProperties = String.Empty;
        /// <summary>
        /// Appended straight after the quoted table name with no space, so it must carry its own
        /// leading space and refer to par_Id, which Update, Select and Delete bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = String.Empty;
        /// <summary>
        /// Wrapped in DBManager.IQC on both sides wherever a statement names the table.
        /// </summary>
        protected static string TableName = String.Empty;


        /// <summary>
        /// Overwrites all five fragments at once; because the fields are static, a later call
        /// changes the SQL for every caller in the process.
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
        /// Prefixes the alias to the first column and to each column that follows a comma and a
        /// space. For example, "Id, Deleted, LineNumber" with alias "d" gives "d.Id, d.Deleted,
        /// d.LineNumber"; a column after a comma without a space gets no prefix.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            var sl = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sl;
        }


        /// <summary>
        /// Binds the five value parameters and lets dbHelper.ExecuteInsert run the command. The id
        /// it returns is written into the passed object before being returned, so the caller's
        /// instance changes too.
        /// </summary>
        public static int Insert(Fentevo.Domain.TA.LcdLinesContentData objLcdLinesContentData)
        {
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objLcdLinesContentData);
                objLcdLinesContentData.Id = DBManager.dbHelper.ExecuteInsert(command
                    , typeof(Fentevo.Domain.TA.LcdLinesContentData));
            }
            return objLcdLinesContentData.Id;

        }


        /// <summary>
        /// Binds par_Id for the primary key clause first, then the five value parameters. It
        /// returns the affected-row count, which is 0 when no row has that id.
        /// </summary>
        public static int Update(Fentevo.Domain.TA.LcdLinesContentData objLcdLinesContentData)
        {

            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties
                + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {

                command.CommandText = sql;

                DbParameter p = command.CreateParameter();
                p.DbType = DbType.Int32;
                p.ParameterName = "par_Id";
                p.Value = objLcdLinesContentData.Id;
                command.Parameters.Add(p);

                AddParameters(command, objLcdLinesContentData);

                return command.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Reads at most one row and returns null when the id matches nothing; the object created
        /// before the read is either replaced by MapFromReader's result or dropped.
        /// </summary>
        public static Fentevo.Domain.TA.LcdLinesContentData Select(Int32 id)
        {

            String sql = "SELECT " + LcdLinesContentDataMap.SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC
                + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {

                command.CommandText = sql;

                DbParameter p = command.CreateParameter();
                p.DbType = DbType.Int32;
                p.ParameterName = "par_Id";
                p.Value = id;
                command.Parameters.Add(p);

                Fentevo.Domain.TA.LcdLinesContentData objLcdLinesContentData = new Fentevo.Domain.TA.LcdLinesContentData();

                using (DbDataReader r = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (r.HasRows && r.Read())
                        objLcdLinesContentData = MapFromReader(r);
                    else
                        return null;
                }
                return objLcdLinesContentData;
            }
        }


        /// <summary>
        /// Shortcut that calls the overload below with no extra clause and no extra parameters.
        /// </summary>
        public static List<Fentevo.Domain.TA.LcdLinesContentData> SelectAll(Boolean includeDeleted)
        {
            return SelectAll(includeDeleted, null);
        }


        /// <summary>
        /// A non-null cacheWhereClause is appended after a space and must start with its own
        /// "where", because the deleted filter then joins it with "and". For example, with
        /// includeDeleted false and "where LineNumber=..." the text ends "where LineNumber=... and
        /// Deleted=", then DbParamChar and "deleted". dbParams fill placeholders in that clause.
        /// </summary>
        public static List<Fentevo.Domain.TA.LcdLinesContentData> SelectAll(Boolean includeDeleted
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
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";

                    // Bound to false, so unless includeDeleted is set only rows whose Deleted is
                    // false come back.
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

                // Assigned only now because the deleted filter may have extended sql after the
                // command was created.
                command.CommandText = sql;
                List<Fentevo.Domain.TA.LcdLinesContentData> results = new List<Fentevo.Domain.TA.LcdLinesContentData>();
                using (DbDataReader r = command.ExecuteReader())
                {
                    // Reads until the last row; no rows gives an empty list, never null.
                    while (r.HasRows && r.Read())
                        results.Add(MapFromReader(r));
                }
                return results;
            }
        }


        /// <summary>
        /// Passes zero for both limit and offset; what zero means is decided by
        /// AddOffsetLimitClauses.
        /// </summary>
        public static List<Fentevo.Domain.TA.LcdLinesContentData> SelectAllWhere(String sqlWhere
            , List<DbMapParameter> dbParams)
        {
            return LcdLinesContentDataMap.SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }


        /// <summary>
        /// The caller's clause goes through PrepareWhereClause and is appended after a space, then
        /// AddOffsetLimitClauses adjusts the whole statement. Unlike SelectAll, no Deleted filter
        /// is added, so rows with Deleted set come back unless the clause excludes them.
        /// </summary>
        public static List<Fentevo.Domain.TA.LcdLinesContentData> SlicedSelectAllWhere(String sqlWhere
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

                List<Fentevo.Domain.TA.LcdLinesContentData> results = new List<Fentevo.Domain.TA.LcdLinesContentData>();

                using (DbDataReader r = command.ExecuteReader())
                {
                    while (r.HasRows && r.Read())
                        results.Add(MapFromReader(r));
                }

                return results;
            }
        }


        /// <summary>
        /// Takes a complete statement from the caller, not just a where clause.
        /// </summary>
        public static List<Fentevo.Domain.TA.LcdLinesContentData> SelectAllCustom(String sql, List<DbMapParameter> dbParams)
        {
            return LcdLinesContentDataMap.SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }


        /// <summary>
        /// Passes the whole caller statement through PrepareWhereClause and AddOffsetLimitClauses.
        /// Rows are mapped by position, so it must select Id, Deleted, LcdLinesContentId,
        /// ForInterval, LineNumber and Content in that order.
        /// </summary>
        public static List<Fentevo.Domain.TA.LcdLinesContentData> SlicedSelectAllCustom(String sql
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

                List<Fentevo.Domain.TA.LcdLinesContentData> results = new List<Fentevo.Domain.TA.LcdLinesContentData>();

                using (DbDataReader r = command.ExecuteReader())
                {
                    while (r.HasRows && r.Read())
                        results.Add(MapFromReader(r));
                }

                return results;
            }
        }


        /// <summary>
        /// Asks for a slice with limit 1 and offset 0 and returns its first element, or null when
        /// the list is empty.
        /// </summary>
        public static Fentevo.Domain.TA.LcdLinesContentData SelectOneWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            List<Fentevo.Domain.TA.LcdLinesContentData> results =
                LcdLinesContentDataMap.SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (results != null && results.Count > 0)
                return results[0];
            else
                return null;
        }


        /// <summary>
        /// Uses the same prepared where clause as the select methods and converts the scalar
        /// count(*) result to Int32.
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
        /// Removes the row by primary key rather than setting Deleted. Only the object's Id is
        /// read, and the affected-row count is returned.
        /// </summary>
        public static Int32 Delete(Fentevo.Domain.TA.LcdLinesContentData objLcdLinesContentData)
        {
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter p = command.CreateParameter();
                p.DbType = DbType.Int32;
                p.ParameterName = "par_Id";
                p.Value = objLcdLinesContentData.Id;
                command.Parameters.Add(p);

                return command.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Removes the rows that match the prepared clause whatever their Deleted value and returns
        /// how many were affected.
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
        /// Reads columns by ordinal 0 to 5; a NULL column leaves that property as the new object
        /// holds it.
        /// </summary>
        public static Domain.TA.LcdLinesContentData MapFromReader(DbDataReader dbReader)
        {
            var objLcdLinesContentData = new Fentevo.Domain.TA.LcdLinesContentData();

            if (!dbReader.IsDBNull(0))
                objLcdLinesContentData.Id = dbReader.GetInt32(0);

            // Read through GetValue and Convert.ToBoolean so a numeric column also works, for
            // example 1 becomes true and 0 false.
            if (!dbReader.IsDBNull(1))
                objLcdLinesContentData.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

            if (!dbReader.IsDBNull(2))
                objLcdLinesContentData.LcdLinesContentId = dbReader.GetInt32(2);

            // The integer is cast straight to the enum; C# does no range check, so a value with no
            // named member still becomes an enum value.
            if (!dbReader.IsDBNull(3))
                objLcdLinesContentData.ForInterval = (LcdLineContentInterval)dbReader.GetInt32(3);

            if (!dbReader.IsDBNull(4))
                objLcdLinesContentData.LineNumber = dbReader.GetInt32(4);

            if (!dbReader.IsDBNull(5))
                objLcdLinesContentData.Content = (LcdLineContent)dbReader.GetInt32(5);
            return objLcdLinesContentData;
        }

        /// <summary>
        /// Binds the value columns under the names p1_Deleted to p5_Content, which the insert and
        /// update fragments must use. Id is not bound here; Update and Delete add it as par_Id.
        /// </summary>
        public static void AddParameters(FentevoCommand command
            , Fentevo.Domain.TA.LcdLinesContentData objLcdLinesContentData)
        {
            DbParameter p1 = command.CreateParameter();
            p1.ParameterName = "p1_Deleted";
            p1.DbType = DBManager.DbBoolType;
            // Typed with DBManager.DbBoolType, while the four other values are typed Int32.
            p1.Value = objLcdLinesContentData.Deleted;
            DBManager.dbHelper.PrepareParameter(ref p1);
            command.Parameters.Add(p1);

            DbParameter p2 = command.CreateParameter();
            p2.ParameterName = "p2_LcdLinesContentId";
            p2.DbType = DbType.Int32;
            p2.Value = objLcdLinesContentData.LcdLinesContentId;
            DBManager.dbHelper.PrepareParameter(ref p2);
            command.Parameters.Add(p2);

            DbParameter p3 = command.CreateParameter();
            p3.ParameterName = "p3_ForInterval";
            p3.DbType = DbType.Int32;
            // Assigned as the enum value itself with DbType Int32.
            p3.Value = objLcdLinesContentData.ForInterval;
            DBManager.dbHelper.PrepareParameter(ref p3);
            command.Parameters.Add(p3);

            DbParameter p4 = command.CreateParameter();
            p4.ParameterName = "p4_LineNumber";
            p4.DbType = DbType.Int32;
            p4.Value = objLcdLinesContentData.LineNumber;
            DBManager.dbHelper.PrepareParameter(ref p4);
            command.Parameters.Add(p4);

            DbParameter p5 = command.CreateParameter();
            p5.ParameterName = "p5_Content";
            p5.DbType = DbType.Int32;
            p5.Value = objLcdLinesContentData.Content;
            DBManager.dbHelper.PrepareParameter(ref p5);
            command.Parameters.Add(p5);
        }
    }
}
