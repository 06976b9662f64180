/*
 * Reads and writes LunchUserDefaultMeal records in one database table, building each SQL statement
 * at run time from static fragments. SetSQLs fills the table name and column fragments that every
 * method shares, so it has to run before any query; until then they are empty strings. Each method
 * gets a command from DBManager.dbHelper, binds its parameters and runs it inside a using block.
 * Writes bind the entity's fields through AddParameters, and reads turn each row into an object
 * through MapFromReader, which reads columns by position. The Where and Custom variants take
 * caller SQL plus a DbMapParameter list and pass that SQL through the helper's where-clause and
 * offset/limit preparation.
 */
using Fentevo.DAL;
using Fentevo.Domain.Lunch;
using Fentevo.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
    public class LunchUserDefaultMealMap
    {
        #region Mapping Parameters
        /// <summary>
        /// Insert appends this directly after the table name with no space between them. It
        /// therefore has to carry its own leading text, the column list and the values part. It
        /// should use the names p1_UserId through p7_MenuSequenceNumber, because those are the only
        /// parameters AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Column list placed after SELECT. Its order must be Id, UserId, PlaceId, IntervalId,
        /// MealGroupId, AutomaticOrdering, ScheduleId, MenuSequenceNumber, because MapFromReader
        /// reads ordinals 0 to 7 in that order.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Update places this after " SET ". It should assign columns from the same p1_ to p7_
        /// parameter names that AddParameters binds.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Update, Select and Delete append this right after the table name with no space, so it
        /// needs its own leading space and keyword. Those three methods bind only a parameter named
        /// par_Id, so the clause has to compare the key against that name.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Stores all five fragments in one call. The fields are static, so a later call changes
        /// the SQL for every caller in the process.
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
        /// Prefixes the first column with the alias and rewrites every ", " separator to carry it
        /// too. For example, "Id, UserId, PlaceId" with alias "m" becomes "m.Id, m.UserId,
        /// m.PlaceId". Columns separated by a bare comma keep no prefix, because only the exact ",
        /// " sequence is replaced.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string result = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return result;
        }
        #endregion //Mapping Parameters

        #region CRUD
        public static int Insert(LunchUserDefaultMeal objLunchUserDefaultMeal)
        {
            // The table name sits between two copies of DBManager.IQC, and InsertProperties
            // follows with nothing in between.
            string sql =
                "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC +
                InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // Binds every field except Id, since the key is produced by the insert itself.
                AddParameters(command, objLunchUserDefaultMeal);
                // ExecuteInsert's result is written back onto the passed object, so the caller's
                // instance carries the new key as well as the return value.
                objLunchUserDefaultMeal.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(LunchUserDefaultMeal));
            }

            return objLunchUserDefaultMeal.Id;
        }
        public static int Update(LunchUserDefaultMeal objLunchUserDefaultMeal)
        {
            string sql =
                "UPDATE " + DBManager.IQC + TableName + DBManager.IQC +
                " SET " + UpdateProperties +
                PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // The key is not part of AddParameters, so it is bound here for
                // PrimaryKeyWhereClause, while the other fields come from AddParameters just
                // below.
                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objLunchUserDefaultMeal.Id;

                command.Parameters.Add(par_Id);

                AddParameters(command, objLunchUserDefaultMeal);

                // Returns the affected row count, which is 0 when no row has this Id.
                return command.ExecuteNonQuery();
            }
        }
        public static LunchUserDefaultMeal Select(int id)
        {
            string sql =
                "SELECT " + SelectProperties +
                " FROM " + DBManager.IQC + TableName + DBManager.IQC +
                PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = id;
                command.Parameters.Add(parId);

                LunchUserDefaultMeal objLunchUserDefaultMeal = new LunchUserDefaultMeal();

                // SingleRow asks the provider for at most one row. When nothing matches, the
                // method returns null and the placeholder object created above is discarded.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                    if (dbReader.HasRows && dbReader.Read())
                        objLunchUserDefaultMeal = MapFromReader(dbReader);
                    else
                        return null;

                return objLunchUserDefaultMeal;
            }
        }
        public static List<LunchUserDefaultMeal> SelectAll()
        {
            // The casts pick the two-argument overload. With no clause and no parameters, every
            // row in the table is read.
            return SelectAll((string)null, (List<DbMapParameter>)null);
        }
        public static List<LunchUserDefaultMeal> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql =
                "SELECT " + SelectProperties +
                " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            // Appended as given after a single space, without the PrepareWhereClause step the
            // Where methods use, so the caller supplies the complete clause text.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // A null or empty list adds no parameters. Otherwise each name must match a
                // placeholder in the clause, and each parameter goes through PrepareParameter
                // before it is added.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = dbParam.Name;
                        parameter.DbType = dbParam.ParamType;
                        parameter.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                command.CommandText = sql;

                List<LunchUserDefaultMeal> objLunchUserDefaultMealList = new List<LunchUserDefaultMeal>();

                using (DbDataReader dbReader = command.ExecuteReader())
                    while (dbReader.HasRows && dbReader.Read())
                        objLunchUserDefaultMealList.Add(MapFromReader(dbReader));

                return objLunchUserDefaultMealList;
            }
        }
        public static List<LunchUserDefaultMeal> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Forwards with limit 0 and offset 0. What zero means is decided by
            // AddOffsetLimitClauses.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }
        public static List<LunchUserDefaultMeal> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's text goes through the helper first, and its result is placed after a
            // space following the table name.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql =
                "SELECT " + SelectProperties +
                " FROM " + DBManager.IQC + TableName + DBManager.IQC +
                " " + sqlWhere;
            // Offset and limit are added to the finished statement, so they apply to the filtered
            // result.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);


            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = dbParam.Name;
                        parameter.DbType = dbParam.ParamType;
                        parameter.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                List<LunchUserDefaultMeal> objLunchUserDefaultMealList = new List<LunchUserDefaultMeal>();

                using (DbDataReader dbReader = command.ExecuteReader())
                    while (dbReader.HasRows && dbReader.Read())
                        objLunchUserDefaultMealList.Add(MapFromReader(dbReader));

                return objLunchUserDefaultMealList;
            }
        }
        public static List<LunchUserDefaultMeal> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }
        /// <summary>
        /// The caller writes the whole statement. Rows still go through MapFromReader, so its
        /// select list must return the eight columns in the SelectProperties order.
        /// </summary>
        public static List<LunchUserDefaultMeal> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string cmdTxt = sql;
            // Both helper steps run on the full statement here, not on a bare where clause.
            cmdTxt = DBManager.dbHelper.PrepareWhereClause(cmdTxt);
            cmdTxt = DBManager.dbHelper.AddOffsetLimitClauses(cmdTxt, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdTxt;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = dbParam.Name;
                        parameter.DbType = dbParam.ParamType;
                        parameter.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                List<LunchUserDefaultMeal> objLunchUserDefaultMealList = new List<LunchUserDefaultMeal>();

                using (DbDataReader dbReader = command.ExecuteReader())
                    while (dbReader.HasRows && dbReader.Read())
                        objLunchUserDefaultMealList.Add(MapFromReader(dbReader));

                return objLunchUserDefaultMealList;
            }
        }
        public static LunchUserDefaultMeal SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // A limit of 1 with offset 0 requests at most one row. The method returns the first
            // element, or null when the filter matches nothing.
            List<LunchUserDefaultMeal> objLunchUserDefaultMealList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (objLunchUserDefaultMealList != null && objLunchUserDefaultMealList.Count > 0)
                return objLunchUserDefaultMealList[0];
            else
                return null;
        }

        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Uses the same table and where-clause preparation as SlicedSelectAllWhere, but
            // applies no offset or limit.
            string sql =
                "SELECT count(*)" +
                " FROM " + DBManager.IQC + TableName + DBManager.IQC +
                " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = dbParam.Name;
                        parameter.DbType = dbParam.ParamType;
                        parameter.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                // ExecuteScalar returns whatever numeric type the provider uses for count(*), for
                // example Int64 on some providers. Convert.ToInt32 turns it into an int and throws
                // OverflowException if the count is above int.MaxValue.
                int result = Convert.ToInt32(command.ExecuteScalar());

                return result;
            }
        }
        /// <summary>
        /// Only Id is bound, so the other fields of the passed object have no effect on which row
        /// is removed. The return value is the number of rows deleted.
        /// </summary>
        public static int Delete(LunchUserDefaultMeal objLunchUserDefaultMeal)
        {
            string sql =
                "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC +
                PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objLunchUserDefaultMeal.Id;

                command.Parameters.Add(par_Id);

                return command.ExecuteNonQuery();
            }
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // The clause goes through the same helper as the select methods, and every row it
            // matches is removed.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql =
                "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC +
                " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = dbParam.Name;
                        parameter.DbType = dbParam.ParamType;
                        parameter.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                // ExecuteNonQuery already returns an int, so the value here is the number of rows
                // deleted.
                int result = Convert.ToInt32(command.ExecuteNonQuery());

                return result;
            }
        }
        #endregion

        /// <summary>
        /// Reads by ordinal, not by column name, so the select list order decides which property
        /// gets which value. A NULL column is skipped, which leaves that property at the default it
        /// has after construction.
        /// </summary>
        public static LunchUserDefaultMeal MapFromReader(DbDataReader dbReader)
        {
            LunchUserDefaultMeal objLunchUserDefaultMeal = new LunchUserDefaultMeal();
            if (!dbReader.IsDBNull(0)) objLunchUserDefaultMeal.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objLunchUserDefaultMeal.UserId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) objLunchUserDefaultMeal.PlaceId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objLunchUserDefaultMeal.IntervalId = dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) objLunchUserDefaultMeal.MealGroupId = dbReader.GetInt32(4);
            // The value goes through Convert.ToBoolean, so a column stored as a number also maps:
            // 1 becomes true and 0 becomes false.
            if (!dbReader.IsDBNull(5)) objLunchUserDefaultMeal.AutomaticOrdering = Convert.ToBoolean(dbReader.GetValue(5));
            if (!dbReader.IsDBNull(6)) objLunchUserDefaultMeal.ScheduleId = dbReader.GetInt32(6);
            if (!dbReader.IsDBNull(7)) objLunchUserDefaultMeal.MenuSequenceNumber = dbReader.GetInt32(7);
            return objLunchUserDefaultMeal;
        }

        /// <summary>
        /// Binds the seven non-key fields under the names p1_UserId to p7_MenuSequenceNumber, each
        /// passed through PrepareParameter. Insert and Update both rely on this method, so their
        /// SQL fragments must use exactly these names.
        /// </summary>
        public static void AddParameters(FentevoCommand command, LunchUserDefaultMeal objLunchUserDefaultMeal)
        {


            DbParameter p1_UserId = command.CreateParameter();
            p1_UserId.ParameterName = "p1_UserId";
            p1_UserId.DbType = DbType.Int32;
            p1_UserId.Value = objLunchUserDefaultMeal.UserId;
            DBManager.dbHelper.PrepareParameter(ref p1_UserId);
            command.Parameters.Add(p1_UserId);



            DbParameter p2_PlaceId = command.CreateParameter();
            p2_PlaceId.ParameterName = "p2_PlaceId";
            p2_PlaceId.DbType = DbType.Int32;
            p2_PlaceId.Value = objLunchUserDefaultMeal.PlaceId;
            DBManager.dbHelper.PrepareParameter(ref p2_PlaceId);
            command.Parameters.Add(p2_PlaceId);



            DbParameter p3_IntervalId = command.CreateParameter();
            p3_IntervalId.ParameterName = "p3_IntervalId";
            p3_IntervalId.DbType = DbType.Int32;
            p3_IntervalId.Value = objLunchUserDefaultMeal.IntervalId;
            DBManager.dbHelper.PrepareParameter(ref p3_IntervalId);
            command.Parameters.Add(p3_IntervalId);



            DbParameter p4_MealGroupId = command.CreateParameter();
            p4_MealGroupId.ParameterName = "p4_MealGroupId";
            p4_MealGroupId.DbType = DbType.Int32;
            p4_MealGroupId.Value = objLunchUserDefaultMeal.MealGroupId;
            DBManager.dbHelper.PrepareParameter(ref p4_MealGroupId);
            command.Parameters.Add(p4_MealGroupId);


            DbParameter p5_AutomaticOrdering = command.CreateParameter();
            p5_AutomaticOrdering.ParameterName = "p5_AutomaticOrdering";
            // The boolean's DbType comes from DBManager.DbBoolType rather than a fixed DbType, so
            // the column type it binds to is set there.
            p5_AutomaticOrdering.DbType = DBManager.DbBoolType;
            p5_AutomaticOrdering.Value = objLunchUserDefaultMeal.AutomaticOrdering;
            DBManager.dbHelper.PrepareParameter(ref p5_AutomaticOrdering);
            command.Parameters.Add(p5_AutomaticOrdering);



            DbParameter p6_ScheduleId = command.CreateParameter();
            p6_ScheduleId.ParameterName = "p6_ScheduleId";
            p6_ScheduleId.DbType = DbType.Int32;
            p6_ScheduleId.Value = objLunchUserDefaultMeal.ScheduleId;
            DBManager.dbHelper.PrepareParameter(ref p6_ScheduleId);
            command.Parameters.Add(p6_ScheduleId);



            // This is the last field bound. Adding a column means extending this method,
            // MapFromReader and the SQL fragments passed to SetSQLs together.
            DbParameter p7_MenuSequenceNumber = command.CreateParameter();
            p7_MenuSequenceNumber.ParameterName = "p7_MenuSequenceNumber";
            p7_MenuSequenceNumber.DbType = DbType.Int32;
            p7_MenuSequenceNumber.Value = objLunchUserDefaultMeal.MenuSequenceNumber;
            DBManager.dbHelper.PrepareParameter(ref p7_MenuSequenceNumber);
            command.Parameters.Add(p7_MenuSequenceNumber);

        }
    }
}
