/*
 * Reads and writes LunchMenu objects against one database table, building each SQL statement by
 * joining static fragments with the table name quoted by DBManager.IQC. SetSQLs must run first,
 * because until then every fragment and the table name are empty strings. Statements run through
 * commands created by DBManager.dbHelper. Rows are turned into objects by MapFromReader, which
 * reads columns by position, so the column order of SelectProperties (or of a caller's custom
 * query) must match it. Writes get their field values from AddParameters. The Where, Custom, Count
 * and DeleteAllWhere methods take caller SQL text plus a list of DbMapParameter values, which are
 * copied one by one into command parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain.Lunch;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Every member is static, so the fragments set through SetSQLs are shared by all callers of
    /// this map.
    /// </summary>
    public class LunchMenuMap
    {
        /// <summary>
        /// Appended directly after the quoted table name in Insert, with nothing in between, so it
        /// has to carry its own leading space and the column and VALUES part referencing the p1_ to
        /// p12_ parameters that AddParameters adds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Columns separated by a comma and a space; the position of each column must line up with
        /// ordinals 0 to 12 in MapFromReader (Id, Deleted, Date, SupplierId and so on).
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Placed between " SET " and PrimaryKeyWhereClause in Update, so it lists the assignments
        /// for the parameters AddParameters adds.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no separator in Update, Select and Delete, so it must start with its own
        /// space and refer to the parameter named par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Overwrites all five fragments at once; a later call replaces them for every caller.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        public static string SelectPropertiesWithAlias(string alias)
        {
            // Prefixes the first column and every column following an exact ", " separator. For
            // example, with alias "m" and SelectProperties "Id, Deleted, Date" the result is
            // "m.Id, m.Deleted, m.Date"; a column after a bare "," would keep no alias.
            string selectWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectWithAlias;
        }

        /// <summary>
        /// The Id is not sent as a parameter; only the twelve other fields go through
        /// AddParameters, and the key comes back from ExecuteInsert.
        /// </summary>
        public static int Insert(Fentevo.Domain.Lunch.LunchMenu objLunchMenu)
        {
            string sqlInsert = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlInsert;
                AddParameters(command, objLunchMenu);

                // The new key is written onto the passed object as well as returned, so the
                // caller's instance is changed.
                objLunchMenu.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Fentevo.Domain.Lunch.LunchMenu));
            }

            return objLunchMenu.Id;
        }

        /// <summary>
        /// Returns the affected row count from ExecuteNonQuery; the row is matched by Id through
        /// par_Id, and the remaining fields come from AddParameters.
        /// </summary>
        public static int Update(Fentevo.Domain.Lunch.LunchMenu objLunchMenu)
        {
            string sqlUpdate = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlUpdate;

                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objLunchMenu.Id;
                command.Parameters.Add(par_Id);

                AddParameters(command, objLunchMenu);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null when no row matches the id, otherwise a new object filled by MapFromReader.
        /// </summary>
        public static Fentevo.Domain.Lunch.LunchMenu Select(int id)
        {
            string sqlSelect = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlSelect;

                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = id;
                command.Parameters.Add(par_Id);

                // This instance is replaced by the result of MapFromReader when a row is found,
                // and is never returned otherwise.
                Fentevo.Domain.Lunch.LunchMenu objLunchMenu = new Fentevo.Domain.Lunch.LunchMenu();
                // SingleRow tells the provider only one row is wanted; only the first row is read
                // in any case.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // An empty result takes the else branch and returns null before the reader
                    // scope ends.
                    if (dbReader.HasRows && dbReader.Read())
                    {
                        objLunchMenu = MapFromReader(dbReader);
                    }
                    else return null;
                }
                return objLunchMenu;
            }
        }

        /// <summary>
        /// A call with only a bool binds here rather than to the overload below, since C# prefers
        /// the candidate that needs no defaulted arguments.
        /// </summary>
        public static List<Fentevo.Domain.Lunch.LunchMenu> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// The caller's clause is appended verbatim after a space; when includeDeleted is false, a
        /// filter on the Deleted column is added to it.
        /// </summary>
        public static List<Fentevo.Domain.Lunch.LunchMenu> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if (cacheWhereClause != null)
            {
                sql = sql + " " + cacheWhereClause;
            }

            using (Fentevo.DAL.FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // Only a clause that begins with "where" (ignoring case and leading spaces)
                    // gets the filter joined with " and "; for null, or anything else, " where "
                    // is appended. For example, "WHERE PlaceId=..." becomes "WHERE PlaceId=... and
                    // Deleted=" followed by the parameter marker.
                    bool hasWhere = cacheWhereClause != null && cacheWhereClause.TrimStart().StartsWith("where", StringComparison.OrdinalIgnoreCase);
                    // In the SQL text the marker is DBManager.DbParamChar followed by "deleted",
                    // while the parameter object itself is named "deleted" without that prefix.
                    sql = sql + (hasWhere ? " and " : " where ") + "Deleted=" + DBManager.DbParamChar + "deleted";

                    DbParameter par_Deleted = command.CreateParameter();
                    par_Deleted.ParameterName = "deleted";
                    par_Deleted.DbType = DbType.Boolean;
                    par_Deleted.Value = false;
                    // PrepareParameter takes the parameter by ref, so it may change or replace it;
                    // the parameter is added only after that call.
                    DBManager.dbHelper.PrepareParameter(ref par_Deleted);

                    command.Parameters.Add(par_Deleted);
                }

                // SET PARAMS
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var item in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = item.Name;
                        par.DbType = item.ParamType;
                        par.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);

                        command.Parameters.Add(par);
                    }
                }

                command.CommandText = sql;

                List<Fentevo.Domain.Lunch.LunchMenu> objectList = new List<Fentevo.Domain.Lunch.LunchMenu>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // A result with no rows produces an empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        objectList.Add(MapFromReader(dbReader));
                    }
                }
                return objectList;
            }
        }

        /// <summary>
        /// Runs the sliced variant with a limit and offset of zero.
        /// </summary>
        public static List<Fentevo.Domain.Lunch.LunchMenu> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller's clause passes through PrepareWhereClause before being joined to the SELECT,
        /// and AddOffsetLimitClauses then works on the whole statement. Unlike SelectAll, no
        /// Deleted filter is added, so rows flagged Deleted come back unless the clause excludes
        /// them.
        /// </summary>
        public static List<Fentevo.Domain.Lunch.LunchMenu> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The prepared text replaces sqlWhere, and that result is what gets joined into the
            // statement.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (Fentevo.DAL.FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // SET PARAMS
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var item in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = item.Name;
                        par.DbType = item.ParamType;
                        par.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);

                        command.Parameters.Add(par);
                    }
                }

                List<Fentevo.Domain.Lunch.LunchMenu> objectList = new List<Fentevo.Domain.Lunch.LunchMenu>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        objectList.Add(MapFromReader(dbReader));
                    }
                }
                return objectList;
            }
        }

        /// <summary>
        /// Runs the sliced custom variant with a limit and offset of zero.
        /// </summary>
        public static List<Fentevo.Domain.Lunch.LunchMenu> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller writes the entire statement, yet results still go through MapFromReader, so
        /// its select list must give the thirteen columns in the same order as SelectProperties.
        /// PrepareWhereClause is applied to the whole statement here, not only to a WHERE part.
        /// </summary>
        public static List<Fentevo.Domain.Lunch.LunchMenu> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sql = DBManager.dbHelper.PrepareWhereClause(sql);
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (Fentevo.DAL.FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // SET PARAMS
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var item in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = item.Name;
                        par.DbType = item.ParamType;
                        par.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);

                        command.Parameters.Add(par);
                    }
                }

                List<Fentevo.Domain.Lunch.LunchMenu> objectList = new List<Fentevo.Domain.Lunch.LunchMenu>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        objectList.Add(MapFromReader(dbReader));
                    }
                }
                return objectList;
            }
        }

        /// <summary>
        /// Asks the sliced query for a limit of 1 and offset 0 and returns the first item, or null
        /// when the list is empty.
        /// </summary>
        public static LunchMenu SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<Fentevo.Domain.Lunch.LunchMenu> objCol = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (objCol != null && objCol.Count > 0)
            {
                return objCol[0];
            }
            else return null;
        }

        /// <summary>
        /// Returns the number of rows matching the prepared clause, including rows flagged Deleted
        /// unless the clause filters them.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql =
                "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (Fentevo.DAL.FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // SET PARAMS
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var item in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = item.Name;
                        par.DbType = item.ParamType;
                        par.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);

                        command.Parameters.Add(par);
                    }
                }

                // ExecuteScalar returns an object, so Convert.ToInt32 turns the provider's count
                // value into an int.
                int rowCount = Convert.ToInt32(command.ExecuteScalar());
                return rowCount;
            }
        }

        /// <summary>
        /// Removes the row physically rather than setting Deleted; only the Id of the passed object
        /// is used, and the affected row count is returned.
        /// </summary>
        public static int Delete(Fentevo.Domain.Lunch.LunchMenu objLunchMenu)
        {
            string sqlDelete = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlDelete;

                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objLunchMenu.Id;
                command.Parameters.Add(par_Id);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every row matching the prepared clause, including rows flagged Deleted, and
        /// returns the affected row count.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sqlDelete =
                "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (Fentevo.DAL.FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlDelete;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var item in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = item.Name;
                        par.DbType = item.ParamType;
                        par.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }

                int rowCount = Convert.ToInt32(command.ExecuteNonQuery());
                return rowCount;
            }
        }

        /// <summary>
        /// Reads by ordinal, so it depends on the select list order. A NULL column leaves that
        /// property at whatever value a new LunchMenu holds.
        /// </summary>
        public static LunchMenu MapFromReader(DbDataReader dbReader)
        {
            LunchMenu objLunchMenu = new LunchMenu();

            if (!dbReader.IsDBNull(0)) { objLunchMenu.Id = dbReader.GetInt32(0); }
            // Read through GetValue and Convert.ToBoolean rather than GetBoolean, so a column
            // stored as a number such as 0 or 1 also converts.
            if (!dbReader.IsDBNull(1)) { objLunchMenu.Deleted = Convert.ToBoolean(dbReader.GetValue(1)); }
            if (!dbReader.IsDBNull(2)) { objLunchMenu.Date = dbReader.GetDateTime(2); }
            if (!dbReader.IsDBNull(3)) { objLunchMenu.SupplierId = dbReader.GetInt32(3); }
            if (!dbReader.IsDBNull(4)) { objLunchMenu.TimeFrom = dbReader.GetDateTime(4); }
            if (!dbReader.IsDBNull(5)) { objLunchMenu.TimeTo = dbReader.GetDateTime(5); }
            if (!dbReader.IsDBNull(6)) { objLunchMenu.Price = dbReader.GetDecimal(6); }
            if (!dbReader.IsDBNull(7)) { objLunchMenu.LunchDesc = dbReader.GetString(7); }
            if (!dbReader.IsDBNull(8)) { objLunchMenu.Title = dbReader.GetString(8); }
            if (!dbReader.IsDBNull(9)) { objLunchMenu.PlaceId = dbReader.GetInt32(9); }
            if (!dbReader.IsDBNull(10)) { objLunchMenu.IntervalId = dbReader.GetInt32(10); }
            if (!dbReader.IsDBNull(11)) { objLunchMenu.MenuGroupId = dbReader.GetInt32(11); }
            if (!dbReader.IsDBNull(12)) { objLunchMenu.MenuSequenceNumber = dbReader.GetInt32(12); }
            return objLunchMenu;
        }

        /// <summary>
        /// Adds twelve parameters named p1_Deleted to p12_MenuSequenceNumber, numbered in the same
        /// order as MapFromReader columns 1 to 12; Id is left out, so Update and Select add par_Id
        /// themselves.
        /// </summary>
        public static void AddParameters(FentevoCommand command, LunchMenu objLunchMenu)
        {
            DbParameter par_Deleted = command.CreateParameter();
            par_Deleted.ParameterName = "p1_Deleted";
            // The boolean and date types come from DBManager rather than a fixed DbType, so they
            // follow whatever DBManager is set to; the other fields use fixed DbType values.
            par_Deleted.DbType = DBManager.DbBoolType;
            par_Deleted.Value = objLunchMenu.Deleted;
            DBManager.dbHelper.PrepareParameter(ref par_Deleted);
            command.Parameters.Add(par_Deleted);
            DbParameter par_Date = command.CreateParameter();
            par_Date.ParameterName = "p2_Date";
            par_Date.DbType = DBManager.DbDateType;
            par_Date.Value = objLunchMenu.Date;
            DBManager.dbHelper.PrepareParameter(ref par_Date);
            command.Parameters.Add(par_Date);
            DbParameter par_SupplierId = command.CreateParameter();
            par_SupplierId.ParameterName = "p3_SupplierId";
            par_SupplierId.DbType = DbType.Int32;
            par_SupplierId.Value = objLunchMenu.SupplierId;
            DBManager.dbHelper.PrepareParameter(ref par_SupplierId);
            command.Parameters.Add(par_SupplierId);
            DbParameter par_TimeFrom = command.CreateParameter();
            par_TimeFrom.ParameterName = "p4_TimeFrom";
            par_TimeFrom.DbType = DBManager.DbDateType;
            par_TimeFrom.Value = objLunchMenu.TimeFrom;
            DBManager.dbHelper.PrepareParameter(ref par_TimeFrom);
            command.Parameters.Add(par_TimeFrom);
            DbParameter par_TimeTo = command.CreateParameter();
            par_TimeTo.ParameterName = "p5_TimeTo";
            par_TimeTo.DbType = DBManager.DbDateType;
            par_TimeTo.Value = objLunchMenu.TimeTo;
            DBManager.dbHelper.PrepareParameter(ref par_TimeTo);
            command.Parameters.Add(par_TimeTo);
            DbParameter par_Price = command.CreateParameter();
            par_Price.ParameterName = "p6_Price";
            par_Price.DbType = DbType.Decimal;
            par_Price.Value = objLunchMenu.Price;
            DBManager.dbHelper.PrepareParameter(ref par_Price);
            command.Parameters.Add(par_Price);
            DbParameter par_LunchDesc = command.CreateParameter();
            par_LunchDesc.ParameterName = "p7_LunchDesc";
            par_LunchDesc.DbType = DbType.String;
            // ADO.NET treats DBNull.Value, not a null reference, as SQL NULL, so a null
            // description is stored as NULL.
            if (objLunchMenu.LunchDesc != null) { par_LunchDesc.Value = objLunchMenu.LunchDesc; }
            else { par_LunchDesc.Value = DBNull.Value; }
            DBManager.dbHelper.PrepareParameter(ref par_LunchDesc);
            command.Parameters.Add(par_LunchDesc);
            DbParameter par_Title = command.CreateParameter();
            par_Title.ParameterName = "p8_Title";
            par_Title.DbType = DbType.String;
            // Title gets the same null handling as LunchDesc; the value-type fields are always
            // sent as they are, so a zero id is sent as 0 rather than NULL.
            if (objLunchMenu.Title != null) { par_Title.Value = objLunchMenu.Title; }
            else { par_Title.Value = DBNull.Value; }
            DBManager.dbHelper.PrepareParameter(ref par_Title);
            command.Parameters.Add(par_Title);
            DbParameter par_PlaceId = command.CreateParameter();
            par_PlaceId.ParameterName = "p9_PlaceId";
            par_PlaceId.DbType = DbType.Int32;
            par_PlaceId.Value = objLunchMenu.PlaceId;
            DBManager.dbHelper.PrepareParameter(ref par_PlaceId);
            command.Parameters.Add(par_PlaceId);
            DbParameter par_IntervalId = command.CreateParameter();
            par_IntervalId.ParameterName = "p10_IntervalId";
            par_IntervalId.DbType = DbType.Int32;
            par_IntervalId.Value = objLunchMenu.IntervalId;
            DBManager.dbHelper.PrepareParameter(ref par_IntervalId);
            command.Parameters.Add(par_IntervalId);
            DbParameter par_MenuGroupId = command.CreateParameter();
            par_MenuGroupId.ParameterName = "p11_MenuGroupId";
            par_MenuGroupId.DbType = DbType.Int32;
            par_MenuGroupId.Value = objLunchMenu.MenuGroupId;
            DBManager.dbHelper.PrepareParameter(ref par_MenuGroupId);
            command.Parameters.Add(par_MenuGroupId);
            DbParameter par_MenuSequenceNumber = command.CreateParameter();
            par_MenuSequenceNumber.ParameterName = "p12_MenuSequenceNumber";
            par_MenuSequenceNumber.DbType = DbType.Int32;
            par_MenuSequenceNumber.Value = objLunchMenu.MenuSequenceNumber;
            DBManager.dbHelper.PrepareParameter(ref par_MenuSequenceNumber);
            command.Parameters.Add(par_MenuSequenceNumber);
        }
    }
}
