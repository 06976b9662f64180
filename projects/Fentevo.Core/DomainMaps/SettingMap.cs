using System;
using System.Collections.Generic;
using System.Data;

using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Maps Setting domain objects to rows of one table. All SQL fragments are held in static
    /// fields, so the class does nothing useful until SetSQLs has been called. Every method runs on
    /// a command from DBManager.dbHelper.
    /// </summary>
    public class SettingMap
    {
        /// <summary>
        /// Text appended right after the quoted table name in the INSERT. It must carry its own
        /// leading space and the column and VALUES lists, because nothing is inserted between them.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended directly after the table name in Update, Select and Delete. It must start with
        /// a space and reference the par_Id parameter, since those methods bind only that name for
        /// the key.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five SQL fragments at once. It has no locking, and every later call reads
        /// the new values, so it is meant to run before any query.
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
        /// Prefixes each column in SelectProperties with the alias. For "Id, Key" and alias "s" it
        /// yields "s.Id, s.Key". Only a comma followed by exactly one space counts as a separator,
        /// so a list written as "Id,Key" gets just one prefix.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            var selProperties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");

            return selProperties;
        }

        public static int Insert(Domain.Setting objSetting)
        {
            // InsertProperties is concatenated with no space, so the stored fragment supplies its
            // own spacing and parameter placeholders.
            var sqlInsert = $"INSERT INTO {DBManager.IQC}{TableName}{DBManager.IQC}{InsertProperties}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlInsert;

                // The parameter names added here (p1_Deleted to p4_ExtendedValue) must match the
                // placeholders in InsertProperties and UpdateProperties.
                AddParameters(dbCommand, objSetting);

                // The returned key is written back onto the passed object, so the caller's
                // instance carries the new Id after the insert.
                objSetting.Id = DBManager.dbHelper.ExecuteInsert(dbCommand, typeof(Domain.Setting));
            }

            return objSetting.Id;
        }

        public static int Update(Domain.Setting objSetting)
        {
            var sqlUpdate = $"UPDATE {DBManager.IQC}{TableName}{DBManager.IQC} SET {UpdateProperties}{PrimaryKeyWhereClause}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlUpdate;

                // par_Id is added before the value parameters. That matters for any provider that
                // binds by position rather than by name.
                var param = dbCommand.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objSetting.Id;
                dbCommand.Parameters.Add(param);

                AddParameters(dbCommand, objSetting);

                // Returns the affected row count. A value of 0 means no row had that Id, and no
                // exception is raised for it.
                int iRes = dbCommand.ExecuteNonQuery();

                return iRes;
            }
        }

        public static Domain.Setting Select(int id)
        {
            var sqlSelect = $"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlSelect;

                var param = dbCommand.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = id;
                dbCommand.Parameters.Add(param);

                var objSetting = new Domain.Setting();

                using (var dbReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // A missing row gives null instead of an empty Setting. The Setting created
                    // above is only a placeholder that gets replaced.
                    if (dbReader.HasRows && dbReader.Read())
                        objSetting = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objSetting;
            }
        }

        public static List<Domain.Setting> SelectAll(bool includeDeleted)
        {
            // Calling SelectAll(false) with one argument resolves to this overload, so deleted
            // rows are filtered out with no extra clause.
            return SelectAll(includeDeleted, null, null);
        }

        public static List<Domain.Setting> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
        {
            var sqlSelectAll = $"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}";
            // The cache clause is appended as given, ahead of the Deleted filter.
            if (cacheWhereClause != null)
                sqlSelectAll += $" {cacheWhereClause}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // Appends a bare "where", or "and" after a given cacheWhereClause.
                    sqlSelectAll += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + $" Deleted={DBManager.DbParamChar}deleted";

                    var param = dbCommand.CreateParameter();
                    param.ParameterName = "deleted";
                    param.DbType = DbType.Boolean;
                    param.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    dbCommand.Parameters.Add(param);
                }

                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (var currParam in dbParams)
                        {
                            var dbParam = dbCommand.CreateParameter();
                            dbParam.ParameterName = currParam.Name;
                            dbParam.DbType = currParam.ParamType;
                            dbParam.Value = currParam.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbParam);
                            dbCommand.Parameters.Add(dbParam);
                        }
                    }
                }

                // CommandText is set after all parameters are added, because the Deleted filter
                // can still change the SQL inside the using block.
                dbCommand.CommandText = sqlSelectAll;

                var oAllSettingsList = new List<Domain.Setting>();

                using (var dbReader = dbCommand.ExecuteReader())
                {
                    // HasRows is checked on each pass, and Read alone ends the loop. An empty
                    // result gives an empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        oAllSettingsList.Add(MapFromReader(dbReader));
                }

                return oAllSettingsList;
            }
        }

        /// <summary>
        /// Select all records from the mapped table with given where clause and params
        /// 
        /// </summary>
        /// <param name="sqlWhere">SQL WHERE clause contains all clauses after the "FROM xxx WHERE", e.g PK_id = @id</param>
        /// <param name="dbParams">Parameters for the where clause, in in the above example - [new DbMapParameter("id", System.Data.DbType.Int32, 355)]</param>
        /// <returns></returns>
        public static List<Domain.Setting> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams);
        }

        /// <summary>
        /// Select sliced records from the mapped table with given where clause and params
        /// 
        /// </summary>
        /// <param name="sqlWhere">SQL WHERE clause contains all clauses after the "FROM xxx WHERE", e.g PK_id = @id</param>
        /// <param name="dbParams">Parameters for the where clause, in in the above example - [new DbMapParameter("id", System.Data.DbType.Int32, 355)]</param>
        /// <param name="limit">How many records to select</param>
        /// <param name="offset">From which record to start take records</param>
        /// <returns></returns>
        public static List<Domain.Setting> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit = 0, int offset = 0)
        {
            // The helper rewrites the caller's clause before it is appended after the table name.
            // Parameter placeholders in it must match the names in dbParams.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            var sqlSelectAll = $"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";

            // With limit and offset left at 0, the helper decides whether any paging text is
            // added.
            sqlSelectAll = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelectAll, limit, offset);

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlSelectAll;

                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (var currParam in dbParams)
                        {
                            var dbParam = dbCommand.CreateParameter();
                            dbParam.ParameterName = currParam.Name;
                            dbParam.DbType = currParam.ParamType;
                            dbParam.Value = currParam.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbParam);
                            dbCommand.Parameters.Add(dbParam);
                        }
                    }
                }

                var oAllSettingsList = new List<Domain.Setting>();

                using (var dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        oAllSettingsList.Add(MapFromReader(dbReader));
                }

                return oAllSettingsList;
            }
        }

        /// <summary>
        /// Select all records from the mapped table with given custom SQL and params
        /// 
        /// </summary>
        /// <param name="sql">Custom SQL statement</param>
        /// <param name="dbParams">Parameters for the SQL, if any</param>
        /// <returns></returns>
        public static List<Domain.Setting> SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams);
        }

        /// <summary>
        /// Select sliced records from the mapped table with given custom SQL and params
        /// 
        /// </summary>
        /// <param name="sql">Custom SQL statement</param>
        /// <param name="dbParams">Parameters for the SQL, if any</param>
        /// <param name="limit">How many records to select</param>
        /// <param name="offset">From which record to start take records</param>
        /// <returns></returns>
        public static List<Domain.Setting> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit = 0, int offset = 0)
        {
            string sqlSelectAll = sql;

            // The whole custom statement goes through PrepareWhereClause, so it must be a complete
            // SELECT whose columns are in the order MapFromReader expects: Id, Deleted, Key,
            // Value, ExtendedValue.
            sqlSelectAll = DBManager.dbHelper.PrepareWhereClause(sqlSelectAll);

            sqlSelectAll = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelectAll, limit, offset);

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlSelectAll;

                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (var currParam in dbParams)
                        {
                            var dbParam = dbCommand.CreateParameter();
                            dbParam.ParameterName = currParam.Name;
                            dbParam.DbType = currParam.ParamType;
                            dbParam.Value = currParam.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbParam);
                            dbCommand.Parameters.Add(dbParam);
                        }
                    }
                }

                var oAllSettingsList = new List<Domain.Setting>();

                using (var dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        oAllSettingsList.Add(MapFromReader(dbReader));
                }

                return oAllSettingsList;
            }
        }

        /// <summary>
        /// Select first record from the mapped table with given where clause and params
        /// 
        /// </summary>
        /// <param name="sqlWhere">SQL WHERE clause contains all clauses after the "FROM xxx WHERE", e.g PK_id = @id</param>
        /// <param name="dbParams">Parameters for the where clause, in in the above example - [new DbMapParameter("id", System.Data.DbType.Int32, 355)]</param>
        /// <returns></returns>
        public static Domain.Setting SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // Asks for a limit of 1, so only the first matching row is read. Without an ORDER BY
            // in sqlWhere, which row comes first is up to the database.
            var records = SlicedSelectAllWhere(sqlWhere, dbParams, 1);

            if (records != null)
                if (records.Count > 0)
                    return records[0];

            return null;
        }

        /// <summary>
        /// Count records from the mapped table with given where clause and params
        /// 
        /// </summary>
        /// <param name="sqlWhere">SQL WHERE clause contains all clauses after the "FROM xxx WHERE", e.g PK_id = @id</param>
        /// <param name="dbParams">Parameters for the where clause, in in the above example - [new DbMapParameter("id", System.Data.DbType.Int32, 355)]</param>
        /// <returns></returns>
        public static int Count(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            var sqlCount = $"SELECT count(*) FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlCount;

                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (var currParam in dbParams)
                        {
                            var dbParam = dbCommand.CreateParameter();
                            dbParam.ParameterName = currParam.Name;
                            dbParam.DbType = currParam.ParamType;
                            dbParam.Value = currParam.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbParam);
                            dbCommand.Parameters.Add(dbParam);
                        }
                    }
                }

                // Convert.ToInt32 handles count(*) results that providers return as long or
                // decimal. A count above Int32.MaxValue would throw OverflowException.
                int iResult = Convert.ToInt32(dbCommand.ExecuteScalar());

                return iResult;
            }
        }

        /// <summary>
        /// Delete the record from the mapped table accordings the id of given object
        /// </summary>
        /// <param name="objSetting">Domain object to delete, id property is mandatory</param>
        /// <returns>Number of affected rows</returns>
        public static int Delete(Domain.Setting objSetting)
        {
            var clause = $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = clause;

                var param = dbCommand.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objSetting.Id;
                dbCommand.Parameters.Add(param);

                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Delete records from the mapped table with given where clause and params
        /// 
        /// </summary>
        /// <param name="sqlWhere">SQL WHERE clause contains all clauses after the "FROM xxx WHERE", e.g PK_id = @id</param>
        /// <param name="dbParams">Parameters for the where clause, in in the above example - [new DbMapParameter("id", System.Data.DbType.Int32, 355)]</param>
        /// <returns></returns>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // An empty sqlWhere adds no condition here, so the statement removes every row in the
            // table.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            var clause = $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = clause;

                if (dbParams != null)
                {
                    if (dbParams.Count > 0)
                    {
                        foreach (var currParam in dbParams)
                        {
                            var dbParam = dbCommand.CreateParameter();
                            dbParam.ParameterName = currParam.Name;
                            dbParam.DbType = currParam.ParamType;
                            dbParam.Value = currParam.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbParam);
                            dbCommand.Parameters.Add(dbParam);
                        }
                    }
                }

                int iResult = Convert.ToInt32(dbCommand.ExecuteNonQuery());

                return iResult;
            }
        }

        public static Domain.Setting MapFromReader(System.Data.Common.DbDataReader dbReader)
        {
            var objSetting = new Domain.Setting();

            // Columns are read by position, so SelectProperties and custom SQL must list Id,
            // Deleted, Key, Value, ExtendedValue in that order. A NULL column leaves the property
            // at its default.
            if (!dbReader.IsDBNull(0)) objSetting.Id = dbReader.GetInt32(0);
            // Convert.ToBoolean accepts both bit/bool and numeric columns, so Deleted reads
            // correctly whichever type the database stores.
            if (!dbReader.IsDBNull(1)) objSetting.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objSetting.Key = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3)) objSetting.Value = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4)) objSetting.ExtendedValue = dbReader.GetString(4);

            return objSetting;
        }

        /// <summary>
        /// Adds the four value parameters shared by Insert and Update. Id is not among them; Update
        /// adds par_Id separately.
        /// </summary>
        public static void AddParameters(FentevoCommand command, Domain.Setting objSetting)
        {
            var p1_Deleted = command.CreateParameter();
            p1_Deleted.ParameterName = "p1_Deleted";
            // DbBoolType comes from DBManager, so the boolean type follows whatever the configured
            // database uses.
            p1_Deleted.DbType = DBManager.DbBoolType;
            p1_Deleted.Value = objSetting.Deleted;
            DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
            command.Parameters.Add(p1_Deleted);

            var p2codekskey = command.CreateParameter();
            p2codekskey.ParameterName = "p2_codekskey";
            p2codekskey.DbType = DbType.String;
            // Null strings become DBNull.Value because a parameter holding C# null may be treated
            // by ADO.NET providers as missing rather than as SQL NULL.
            if (objSetting.Key != null)
                p2codekskey.Value = objSetting.Key;
            else
                p2codekskey.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p2codekskey);
            command.Parameters.Add(p2codekskey);

            var p3Value = command.CreateParameter();
            p3Value.ParameterName = "p3_Value";
            p3Value.DbType = DbType.String;
            if (objSetting.Value != null)
                p3Value.Value = objSetting.Value;
            else
                p3Value.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p3Value);
            command.Parameters.Add(p3Value);

            var p4ExtendedValue = command.CreateParameter();
            p4ExtendedValue.ParameterName = "p4_ExtendedValue";
            p4ExtendedValue.DbType = DbType.String;
            if (objSetting.ExtendedValue != null)
                p4ExtendedValue.Value = objSetting.ExtendedValue;
            else
                p4ExtendedValue.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p4ExtendedValue);
            command.Parameters.Add(p4ExtendedValue);
        }
    }
}
