/*
 * Maps LunchGuest objects to rows of one table, using static SQL fragments that SetSQLs stores
 * once and every method then splices into INSERT, UPDATE, SELECT, COUNT and DELETE commands. Each
 * method builds its text, gets a command from DBManager.dbHelper, binds values as parameters and
 * runs the command. Reads pass every row through MapFromReader, and writes bind the entity through
 * AddParameters. The fragments are static and shared by all callers, so SetSQLs must run before
 * any other member. The select list must also put Id first and Deleted second to match the reader
 * ordinals.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;


namespace Fentevo.DomainMaps
{
    public class LunchGuestMap
    {
        #region SQL Commands
        /// <summary>
        /// Appended directly after the quoted table name in Insert. Insert binds nothing but what
        /// AddParameters adds, so this fragment can only refer to p1_Deleted.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Column list placed after SELECT. It can be read from outside so callers can build their
        /// own queries, and its order decides which column MapFromReader takes as Id and which as
        /// Deleted.
        /// </summary>
        public static string SelectProperties {get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no separator to the UPDATE, SELECT and DELETE texts, so it must bring its
        /// own leading space. Those methods bind the key as par_Id, so this clause must use that
        /// name.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments at once. Until it runs, each fragment is empty and every
        /// command is built with an empty table name and column list.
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
        /// Prefixes each column with the alias by inserting the alias after every ", " separator.
        /// For example, SelectProperties "Id, Deleted" with alias "g" gives "g.Id, g.Deleted". A
        /// column after a bare comma with no space gets no prefix.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string sqlSelectProperties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sqlSelectProperties;
        }
        #endregion


        /// <summary>
        /// Writes the key that ExecuteInsert returns into objLunchGuest.Id, so the passed object is
        /// changed as well as the key being returned.
        /// </summary>
        public static int Insert(LunchGuest objLunchGuest)
        {
            var insertCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = insertCommand;
                AddParameters(command, objLunchGuest); //add Lunch Guest to the command object
                objLunchGuest.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(LunchGuest));
            }
            return objLunchGuest.Id;
        }

        /// <summary>
        /// Binds the key as par_Id for PrimaryKeyWhereClause and the rest through AddParameters for
        /// UpdateProperties. It returns ExecuteNonQuery's affected-row count, which is zero when no
        /// row matches the key. Id itself is never among the values written.
        /// </summary>
        public static int Update(LunchGuest objLunchGuest)
        {
            var updateCommand = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = updateCommand;
                var param_Id = command.CreateParameter();
                param_Id.DbType = System.Data.DbType.Int32;
                param_Id.ParameterName = "par_" + "Id";
                param_Id.Value = objLunchGuest.Id;
                command.Parameters.Add(param_Id);
                AddParameters(command, objLunchGuest); //add Lunch Guest to the command object
                return command.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Returns null when no row has the key; otherwise it maps the first row. SingleRow tells
        /// the provider that only one row is wanted.
        /// </summary>
        public static LunchGuest? Select(int id)
        {
            var selectCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectCommand;
                var param_id = command.CreateParameter();
                param_id.DbType = System.Data.DbType.Int32;
                param_id.ParameterName = "par_" + "Id";
                param_id.Value = id;
                command.Parameters.Add(param_id);
                // This placeholder object is either replaced by the mapped row or dropped by the
                // null return.
                LunchGuest res = new LunchGuest();
                using (DbDataReader dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        res = MapFromReader(dbReader);
                    else
                        return null;
                }
                return res;
            }
        }


        /// <summary>
        /// Shorthand with no extra WHERE text and no caller parameters.
        /// </summary>
        public static List<LunchGuest> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }


        /// <summary>
        /// When includeDeleted is false, the Deleted filter is added with "where", or with "and"
        /// after a cacheWhereClause, which then holds the WHERE.
        /// </summary>
        public static List<LunchGuest> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
        {
            // The caller's clause is appended before the Deleted filter, so the filter lands after
            // the caller's condition. For example, with includeDeleted false and a null clause,
            // the text becomes "SELECT <cols> FROM <quoted table> where Deleted=" followed by
            // DbParamChar and "deleted". An empty or blank non-null clause adds a space and still
            // takes the " where" branch.
            string selectCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if (cacheWhereClause != null)
                selectCommand += " " + cacheWhereClause;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // The placeholder in the text carries DbParamChar, while the ParameterName
                    // below is the bare "deleted". It is bound to false, so only rows whose flag
                    // is false come back.
                    selectCommand += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    var param = command.CreateParameter();
                    param.ParameterName = "deleted";
                    param.DbType = System.Data.DbType.Boolean;
                    param.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    command.Parameters.Add(param);
                }
                // Caller parameters are bound after the deleted flag and go through
                // PrepareParameter like it. Their names must match the placeholders in
                // cacheWhereClause.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                command.CommandText = selectCommand;
                List<LunchGuest> res = new List<LunchGuest>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // HasRows is checked on every pass, and Read returning false ends the loop. A
                    // query with no rows gives an empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        res.Add(MapFromReader(dbReader));
                }
                return res;
            }
        }


        /// <summary>
        /// Passes zero as both limit and offset to the sliced form; how zero is treated is left to
        /// AddOffsetLimitClauses.
        /// </summary>
        public static List<LunchGuest> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<LunchGuest> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            // The clause goes through PrepareWhereClause before being appended after a space.
            // AddOffsetLimitClauses then rewrites the whole statement, not just the clause. The
            // dbParams names must match the placeholders in sqlWhere.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var selectCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            
            selectCommand = DBManager.dbHelper.AddOffsetLimitClauses(selectCommand, limit, offset); 
            
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                List<LunchGuest> res = new List<LunchGuest>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        res.Add(MapFromReader(dbReader));
                }
                return res;
            }
        }


        public static List<LunchGuest> SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }


        /// <summary>
        /// The caller's sql is the whole statement, yet it still goes through PrepareWhereClause
        /// and AddOffsetLimitClauses. Its result columns must follow the order MapFromReader reads.
        /// </summary>
        public static List<LunchGuest> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            string selectCommand = sql;
            
            selectCommand = DBManager.dbHelper.PrepareWhereClause(selectCommand);
            selectCommand = DBManager.dbHelper.AddOffsetLimitClauses(selectCommand, limit, offset); 

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                List<LunchGuest> res = new List<LunchGuest>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        res.Add(MapFromReader(dbReader));
                }
                return res;
            }
        }


        /// <summary>
        /// Asks the sliced form for limit 1 and offset 0, then returns the first element, or null
        /// when the list is empty.
        /// </summary>
        public static LunchGuest? SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            var l = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (l != null && l.Count > 0)
            {
                return l[0];
            }
            return null;
        }


        public static int Count(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var cntCommand = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cntCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                // Convert.ToInt32 accepts the 64-bit counts that some providers return, but it
                // throws OverflowException above Int32.MaxValue.
                var num = Convert.ToInt32(command.ExecuteScalar());
                return num;
            }
        }


        /// <summary>
        /// Only objLunchGuest.Id is read; the row goes through PrimaryKeyWhereClause, and the
        /// affected-row count is returned.
        /// </summary>
        public static int Delete(LunchGuest objLunchGuest)
        {
            var deleteCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = deleteCommand;
                var param = command.CreateParameter();
                param.DbType = System.Data.DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objLunchGuest.Id;
                command.Parameters.Add(param);
                return command.ExecuteNonQuery();
            }
        }


        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // The filter is prepared as in SlicedSelectAllWhere, and it alone decides which rows
            // are removed. The return value is the count from ExecuteNonQuery.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var deleteCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = deleteCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                var num = Convert.ToInt32(command.ExecuteNonQuery());
                return num;
            }
        }


        /// <summary>
        /// Reads by ordinal, taking column 0 as Id and column 1 as Deleted, and a NULL column
        /// leaves the property at its LunchGuest default. Deleted goes through Convert.ToBoolean,
        /// so a flag stored as a number such as 1 still maps to true.
        /// </summary>
        public static LunchGuest MapFromReader(DbDataReader dbReader)
        {
            LunchGuest obj = new LunchGuest();
            if (!dbReader.IsDBNull(0)) obj.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) obj.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            return obj;
        }


        /// <summary>
        /// Binds only Deleted, as p1_Deleted, with its type taken from DBManager.DbBoolType. Insert
        /// and Update both call this, so InsertProperties and UpdateProperties must both use that
        /// name.
        /// </summary>
        public static void AddParameters(FentevoCommand command, LunchGuest objLunchGuest)
        {
            var param_p1_Deleted = command.CreateParameter();
            param_p1_Deleted.ParameterName = "p1_" + "Deleted";
            param_p1_Deleted.DbType = DBManager.DbBoolType;
            param_p1_Deleted.Value = objLunchGuest.Deleted;
            DBManager.dbHelper.PrepareParameter(ref param_p1_Deleted);
            command.Parameters.Add(param_p1_Deleted);
        }
    }
}
