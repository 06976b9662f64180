/*
 * Maps UserAccess objects to and from one database table, building SQL from fragments stored in
 * static fields. SetSQLs must run before any other method, since every statement is assembled from
 * those fragments plus the quote character DBManager.IQC and the table name. Reads go through
 * MapFromReader, which takes columns by position. Writes go through AddParameters, which binds the
 * five non-key values. Filtered queries, counts and deletes take caller-supplied WHERE text and
 * DbMapParameter lists, pass the text through PrepareWhereClause and bind each parameter through
 * PrepareParameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using log4net;
using System.Data;
using Fentevo.FentevoLibEX;
using Fentevo.FentevoLib;

namespace Fentevo.DomainMaps
{
    public class UserAccessMap
    {

        /// <summary>
        /// Shared by every call in the process; all five start empty, so any statement built before
        /// SetSQLs is only a keyword and the quoted empty table name.
        /// </summary>
        protected static String InsertProperties = String.Empty;
        public static String SelectProperties { get; private set; } = String.Empty;
        protected static String UpdateProperties = String.Empty;
        protected static String PrimaryKeyWhereClause = String.Empty;

        protected static String TableName = String.Empty;

        /// <summary>
        /// Overwrites all five fragments at once. The named parameters used elsewhere (par_Id,
        /// p1_Action to p5_Type) must appear in the fragments for the bound values to be used.
        /// </summary>
        public static void SetSQLs(String insert, String select, String update, String primaryKeyWhereClause, String tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// Prefixes the alias to the first column and to every column after a ", " separator; e.g.
        /// alias "u" with "Id, Action, Place" gives "u.Id, u.Action, u.Place". Columns separated by
        /// a bare comma would keep no prefix.
        /// </summary>
        public static String SelectPropertiesWithAlias(String alias)
        {
            String alias1 = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return alias1;
        }

        public static Int32 Insert(UserAccess objUserAccess)
        {
            // InsertProperties is appended right after the quoted table name, so it must carry the
            // column list and the VALUES part with p1_Action to p5_Type.
            String sql = String.Concat("INSERT INTO ", DBManager.IQC, TableName, DBManager.IQC, InsertProperties);

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                AddParameters(cmd, objUserAccess);
                // The key returned by ExecuteInsert is written back onto the passed object as well
                // as returned, so the caller's instance carries its new Id.
                objUserAccess.Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(UserAccess));
            }
            return objUserAccess.Id;
        }

        public static Int32 Update(UserAccess objUserAccess)
        {
            // UpdateProperties follows SET directly and PrimaryKeyWhereClause follows it, so the
            // latter must supply its own leading space and WHERE keyword with par_Id.
            String sql = String.Concat("UPDATE ", DBManager.IQC, TableName, DBManager.IQC, " SET ", UpdateProperties, PrimaryKeyWhereClause);
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                // par_Id is added before the five value parameters, giving the command six
                // parameters in all.
                DbParameter par_Id = cmd.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objUserAccess.Id;
                cmd.Parameters.Add(par_Id);
                AddParameters(cmd, objUserAccess);
                // Returns the affected row count, so 0 means no row had this Id.
                return cmd.ExecuteNonQuery();
            }
        }

        public static UserAccess Select(Int32 id)
        {
            // Same key clause as Update and Delete, so it must reference par_Id.
            String sql = String.Concat("SELECT ", SelectProperties, " FROM ", DBManager.IQC, TableName, DBManager.IQC, PrimaryKeyWhereClause);

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                DbParameter par_Id = cmd.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = id;
                cmd.Parameters.Add(par_Id);

                // A row that is found replaces this instance. When no row is found the method
                // returns null, not an empty object.
                UserAccess objUserAccess = new UserAccess();
                using (DbDataReader dbReader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                    {
                        objUserAccess = MapFromReader(dbReader);
                    }
                    else
                    {
                        return null;
                    }
                }
                return objUserAccess;
            }
        }

        /// <summary>
        /// Forwards to the two-argument overload with no extra clause and no parameters, reading
        /// the whole table.
        /// </summary>
        public static List<UserAccess> SelectAll()
        {
            return SelectAll(null);
        }

        /// <summary>
        /// cacheWhereClause is appended as given after a space, without PrepareWhereClause, unlike
        /// the Where variants.
        /// </summary>
        public static List<UserAccess> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            if (cacheWhereClause != null)
                sql = sql + " " + cacheWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                // параметры
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter par = cmd.CreateParameter();
                        par.ParameterName = param.Name;
                        par.DbType = param.ParamType;
                        par.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        cmd.Parameters.Add(par);
                    }
                }

                cmd.CommandText = sql;
                List<UserAccess> userAccesses = new List<UserAccess>();

                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    // Each row becomes one object through MapFromReader; an empty result gives an
                    // empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        UserAccess userAccess = MapFromReader(dbReader);
                        userAccesses.Add(userAccess);
                    }
                }
                return userAccesses;
            }
        }

        public static List<UserAccess> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Gets its rows the same way as SelectAll, but first passes the WHERE text through
        /// PrepareWhereClause and wraps the statement with AddOffsetLimitClauses. SelectAllWhere
        /// passes 0 for both limit and offset; SelectOneWhere passes limit 1.
        /// </summary>
        public static List<UserAccess> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // подготовка WHERE
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere); 

            string sql = "SELECT " + SelectProperties+" FROM "+ DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // добавляем ограничения на выборку
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                // параметры
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter par = cmd.CreateParameter();
                        par.ParameterName = param.Name;
                        par.DbType = param.ParamType;
                        par.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        cmd.Parameters.Add(par);
                    }
                }
                
                List<UserAccess> userAccesss = new List<UserAccess>();

                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    // Reading runs on the open command, so the list is filled before the command
                    // is disposed.
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        UserAccess userAccess = MapFromReader(dbReader);
                        userAccesss.Add(userAccess);
                    }
                }
                return userAccesss;
            }
        }

        public static List<UserAccess> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }


        /// <summary>
        /// sql is the whole statement here, not only a clause, but it still passes through
        /// PrepareWhereClause and AddOffsetLimitClauses. Its column order must match what
        /// MapFromReader expects.
        /// </summary>
        public static List<UserAccess> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // подготовка SQL
            sql = DBManager.dbHelper.PrepareWhereClause(sql);

            // добавляем ограничения на выборку
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                // параметры
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter par = cmd.CreateParameter();
                        par.ParameterName = param.Name;
                        par.DbType = param.ParamType;
                        par.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        cmd.Parameters.Add(par);
                    }
                }

                List<UserAccess> userAccesss = new List<UserAccess>();

                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        UserAccess userAccess = MapFromReader(dbReader);
                        userAccesss.Add(userAccess);
                    }
                }
                return userAccesss;
            }
        }

        /// <summary>
        /// Asks for at most one row with offset 0 and returns the first element, or null when the
        /// list is empty.
        /// </summary>
        public static UserAccess SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            var items = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (items != null && items.Count > 0)
                return items.ElementAt(0);

            return null;
        }

        /// <summary>
        /// Builds a count(*) over the same prepared WHERE text as the Where selects, so the same
        /// clause and parameters give the row total before slicing.
        /// </summary>
        public static Int32 Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // подготовка WHERE
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                // параметры
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter par = cmd.CreateParameter();
                        par.ParameterName = param.Name;
                        par.DbType = param.ParamType;
                        par.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        cmd.Parameters.Add(par);
                    }
                }
                // ExecuteScalar returns an object, so Convert.ToInt32 turns the provider's count
                // value into Int32.
                Int32 res = Convert.ToInt32(cmd.ExecuteScalar());
                return res;
            }
        }

        /// <summary>
        /// Only objUserAccess.Id is read; the other fields play no part in which row is removed.
        /// </summary>
        public static Int32 Delete(UserAccess objUserAccess)
        {
            String sql = String.Concat("DELETE FROM ", DBManager.IQC, TableName, DBManager.IQC, PrimaryKeyWhereClause);

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                DbParameter par_Id = cmd.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objUserAccess.Id;
                cmd.Parameters.Add(par_Id);
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every row matching the prepared clause and returns how many were affected. Its
        /// result depends only on the WHERE text the caller passes in.
        /// </summary>
        public static Int32 DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // подготовка WHERE
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                // параметры
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter par = cmd.CreateParameter();
                        par.ParameterName = param.Name;
                        par.DbType = param.ParamType;
                        par.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        cmd.Parameters.Add(par);
                    }
                }
                Int32 res = Convert.ToInt32(cmd.ExecuteNonQuery());

                return res;
            }
        }

        /// <summary>
        /// Reads columns by ordinal, so SelectProperties must list them as Id, Action, Place,
        /// Timetable, Parent, Type. A NULL column leaves that property at the value new
        /// UserAccess() gives it.
        /// </summary>
        public static UserAccess MapFromReader(DbDataReader dbReader)
        {
            UserAccess objUserAccess = new UserAccess();

            if (!dbReader.IsDBNull(0)) objUserAccess.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objUserAccess.Action = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) objUserAccess.Place = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objUserAccess.Timetable = dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) objUserAccess.Parent = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) objUserAccess.Type = dbReader.GetInt32(5);

            return objUserAccess;
        }

        /// <summary>
        /// Binds the five non-key values under fixed names. Insert and Update both rely on these
        /// names matching their SQL fragments.
        /// </summary>
        public static void AddParameters(FentevoCommand command, UserAccess objUserAccess)
        {
            DbParameter p1_Action = command.CreateParameter();
            p1_Action.ParameterName = "p1_Action";
            p1_Action.DbType = DbType.Int32;
            // Action is always sent as its integer value, including zero or negatives.
            p1_Action.Value = objUserAccess.Action;
            DBManager.dbHelper.PrepareParameter(ref p1_Action);
            command.Parameters.Add(p1_Action);

            DbParameter p2_Place = command.CreateParameter();
            p2_Place.ParameterName = "p2_Place";
            p2_Place.DbType = DbType.Int32;
            // Place values of zero or below are stored as NULL; e.g. Place 0 writes NULL, Place 7
            // writes 7. Reading that NULL back leaves Place at its default.
            if (objUserAccess.Place > 0)
                p2_Place.Value = objUserAccess.Place;
            else
                p2_Place.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p2_Place);
            command.Parameters.Add(p2_Place);

            DbParameter p3_Timetable = command.CreateParameter();
            p3_Timetable.ParameterName = "p3_Timetable";
            p3_Timetable.DbType = DbType.Int32;
            // Timetable follows the same rule as Place: only positive values are written, anything
            // else becomes NULL.
            if (objUserAccess.Timetable > 0)
                p3_Timetable.Value = objUserAccess.Timetable;
            else
                p3_Timetable.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p3_Timetable);
            command.Parameters.Add(p3_Timetable);

            DbParameter p4_Parent = command.CreateParameter();
            p4_Parent.ParameterName = "p4_Parent";
            p4_Parent.DbType = DbType.Int32;
            // Parent also becomes NULL when it is zero or negative.
            if (objUserAccess.Parent > 0)
                p4_Parent.Value = objUserAccess.Parent;
            else
                p4_Parent.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p4_Parent);
            command.Parameters.Add(p4_Parent);

            DbParameter p5_Type = command.CreateParameter();
            p5_Type.ParameterName = "p5_Type";
            p5_Type.DbType = DbType.Int32;
            // Type, like Action, is sent unchanged with no NULL substitution.
            p5_Type.Value = objUserAccess.Type;
            DBManager.dbHelper.PrepareParameter(ref p5_Type);
            command.Parameters.Add(p5_Type);
        }
    }
}
