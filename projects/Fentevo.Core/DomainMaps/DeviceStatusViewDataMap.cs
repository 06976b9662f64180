/*
 * Reads and writes DeviceStatusViewData rows with hand-built SQL. The SQL pieces are held in
 * static strings that SetSQLs fills: insert text, column list, SET list, primary-key filter and
 * table name. Each operation joins those pieces around the table name quoted with DBManager.IQC,
 * creates a FentevoCommand from DBManager.dbHelper, binds values as DbParameters and runs it.
 * Every read maps rows through MapFromReader, which works by column position, and both Insert and
 * Update bind the five non-key fields through AddParameters. The where-clause and custom queries
 * take raw SQL from the caller, plus a list of DbMapParameter values that are added to the command
 * one by one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.Domain;
using System.Data;
using System.Data.Common;
namespace Fentevo.DomainMaps
{
    /// <summary>
    /// All members are static, so every caller in the process shares one set of SQL pieces, and a
    /// later SetSQLs call changes them for all queries that follow.
    /// </summary>
    public class DeviceStatusViewDataMap
    {
        /// <summary>
        /// Appended right after the quoted table name with no separator, so this text must carry
        /// its own leading space, column list and VALUES part.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Positions 0 to 5 of this list must be Id, Deleted, DeviceStatusViewId, Name, DataType
        /// and DataNumber, because MapFromReader reads by position; the public getter lets other
        /// code build joined queries.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Placed between " SET " and PrimaryKeyWhereClause, so it must refer to the parameter
        /// names that AddParameters binds.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no separator after the table name or the SET list, so it needs a leading
        /// space; Update, Select and Delete bind the key under the name par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;
        /// <summary>
        /// Must run before any other member; until then every statement is built from empty
        /// strings. The arguments are stored as given, with no checks.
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
        /// Puts the alias in front of the first column and after every ", " separator. For example,
        /// "Id, Deleted, Name" with alias "s" gives "s.Id, s.Deleted, s.Name"; if the columns were
        /// split by "," alone, only the first would get the alias.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias) { return alias + "." + SelectProperties.Replace(", ", ", " + alias + "."); }
        /// <summary>
        /// Binds the fields via AddParameters and lets dbHelper.ExecuteInsert run the statement.
        /// The value it returns is written into Id and also returned, so the caller's object holds
        /// the new key afterwards.
        /// </summary>
        public static int Insert(DeviceStatusViewData objDeviceStatusViewData)
        {
            var strSQL = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                AddParameters(command, objDeviceStatusViewData);
                objDeviceStatusViewData.Id = DBManager.dbHelper.ExecuteInsert(command, (typeof(DeviceStatusViewData)));
            }
            return objDeviceStatusViewData.Id;
        }
        /// <summary>
        /// Binds par_Id first and then the five field parameters. It returns ExecuteNonQuery's
        /// count of affected rows, which is 0 when no row has that Id.
        /// </summary>
        public static int Update(DeviceStatusViewData objDeviceStatusViewData)
        {
            string command = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = command;
                DbParameter par_objDeviceStatusViewData_Id = cmd.CreateParameter();
                par_objDeviceStatusViewData_Id.DbType = DbType.Int32;
                par_objDeviceStatusViewData_Id.ParameterName = "par_Id";
                par_objDeviceStatusViewData_Id.Value = objDeviceStatusViewData.Id;
                cmd.Parameters.Add(par_objDeviceStatusViewData_Id);
                AddParameters(cmd, objDeviceStatusViewData);
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Returns null when no row has the given id. The instance created before the read is
        /// replaced on a hit and never returned on a miss.
        /// </summary>
        public static DeviceStatusViewData Select(int id)
        {
            var strSQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = id;
                command.Parameters.Add(par_Id);
                var ret = new DeviceStatusViewData();
                // SingleRow asks the provider for at most one row, since the key filter can match
                // only one.
                using (var dataReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dataReader.HasRows && dataReader.Read())
                        ret = MapFromReader(dataReader);
                    else
                        return null;
                }
                return ret;
            }
        }
        public static List<DeviceStatusViewData> SelectAll(bool includeDeleted) { return SelectAll(includeDeleted, null, null); }
        /// <summary>
        /// cacheWhereClause is placed before the Deleted filter. If both are given, the filter is
        /// joined to the caller's WHERE clause with "and" instead of starting its own "where".
        /// </summary>
        public static List<DeviceStatusViewData> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            var strSQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // A non-null clause is appended as it is after one space, so it has to start with its
            // own WHERE keyword.
            if (cacheWhereClause != null)
                strSQL += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // The Deleted text is still being appended inside this block, which is why
                // CommandText is set only after all parameters are added.
                if (includeDeleted == false)
                {
                    // A clause that is empty or only whitespace still gets " where". For example,
                    // cacheWhereClause "" with includeDeleted false ends in " where Deleted=…",
                    // not " and".
                    strSQL += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    var par_Deleted = command.CreateParameter();
                    par_Deleted.ParameterName = "deleted";
                    par_Deleted.DbType = DbType.Boolean;
                    par_Deleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref par_Deleted);
                    command.Parameters.Add(par_Deleted);
                }
                // Caller parameters come after the Deleted one and must match placeholders in
                // cacheWhereClause. PrepareParameter receives each one by ref, so it can swap the
                // object before it is added.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par_Param = command.CreateParameter();
                        par_Param.ParameterName = mapParam.Name;
                        par_Param.DbType = mapParam.ParamType;
                        par_Param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par_Param);
                        command.Parameters.Add(par_Param);
                    }
                }
                command.CommandText = strSQL;
                var ret = new List<DeviceStatusViewData>();
                using (var dataReader = command.ExecuteReader())
                {
                    // HasRows is checked on every pass; an empty result gives an empty list, never
                    // null.
                    while (dataReader.HasRows && dataReader.Read())
                        ret.Add(MapFromReader(dataReader));
                }
                return ret;
            }
        }
        public static List<DeviceStatusViewData> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams) { return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0); }
        /// <summary>
        /// sqlWhere is appended after one space, so it must contain WHERE itself. limit and offset
        /// go to dbHelper.AddOffsetLimitClauses, which returns the final statement text.
        /// </summary>
        public static List<DeviceStatusViewData> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // пробегаем по переданной строке, и исправляем типы, чтобы в запросе были значения
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var strSQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            strSQL = DBManager.dbHelper.AddOffsetLimitClauses(strSQL, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par_Param = command.CreateParameter();
                        par_Param.ParameterName = mapParam.Name;
                        par_Param.DbType = mapParam.ParamType;
                        par_Param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par_Param);
                        command.Parameters.Add(par_Param);
                    }
                }
                var ret = new List<DeviceStatusViewData>();
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.HasRows && dataReader.Read())
                        ret.Add(MapFromReader(dataReader));
                }
                return ret;
            }
        }
        public static List<DeviceStatusViewData> SelectAllCustom(string sql, List<DbMapParameter> dbParams) { return SlicedSelectAllCustom(sql, dbParams, 0, 0); }
        /// <summary>
        /// The caller writes the whole statement, so its columns must follow MapFromReader's
        /// positional order. Unlike the Where variant, PrepareWhereClause runs over the entire SQL
        /// text, not just a filter.
        /// </summary>
        public static List<DeviceStatusViewData> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // пробегаем по переданной строке, и исправляем типы, чтобы в запросе были значения
            string strSQL = sql;
            strSQL = DBManager.dbHelper.PrepareWhereClause(strSQL);
            strSQL = DBManager.dbHelper.AddOffsetLimitClauses(strSQL, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par_Param = command.CreateParameter();
                        par_Param.ParameterName = mapParam.Name;
                        par_Param.DbType = mapParam.ParamType;
                        par_Param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par_Param);
                        command.Parameters.Add(par_Param);
                    }
                }
                var ret = new List<DeviceStatusViewData>();
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.HasRows && dataReader.Read())
                        ret.Add(MapFromReader(dataReader));
                }
                return ret;
            }
        }
        /// <summary>
        /// Asks SlicedSelectAllWhere for limit 1 and offset 0, and returns the first mapped row, or
        /// null when nothing matched.
        /// </summary>
        public static DeviceStatusViewData SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (list != null && list.Count > 0)
                return list[0];
            return null;
        }
        /// <summary>
        /// Convert.ToInt32 accepts whatever numeric type the provider returns for count(*), so a
        /// long 42 becomes 42; a count above int.MaxValue throws OverflowException.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var strSQL = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par_Param = command.CreateParameter();
                        par_Param.ParameterName = mapParam.Name;
                        par_Param.DbType = mapParam.ParamType;
                        par_Param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par_Param);
                        command.Parameters.Add(par_Param);
                    }
                }
                int ret = Convert.ToInt32(command.ExecuteScalar());
                return ret;
            }
        }
        /// <summary>
        /// Removes the row with DELETE instead of setting Deleted, and returns the affected-row
        /// count. Only Id is read from the object.
        /// </summary>
        public static int Delete(DeviceStatusViewData objDeviceStatusViewData)
        {
            var strSQL = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                var par_Id = command.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objDeviceStatusViewData.Id;
                command.Parameters.Add(par_Id);
                return command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// sqlWhere is the only filter in the statement, so it alone decides which rows are
        /// removed. The count from ExecuteNonQuery is returned.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var strSQL = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par_Param = command.CreateParameter();
                        par_Param.ParameterName = mapParam.Name;
                        par_Param.DbType = mapParam.ParamType;
                        par_Param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par_Param);
                        command.Parameters.Add(par_Param);
                    }
                }
                int ret = Convert.ToInt32(command.ExecuteNonQuery());
                return ret;
            }
        }
        /// <summary>
        /// Reads by column position, not by name. A DBNull column leaves its property as the new
        /// instance set it, so a NULL Name never overwrites the default.
        /// </summary>
        public static DeviceStatusViewData MapFromReader(DbDataReader dbReader)
        {
            var objDeviceStatusViewData = new DeviceStatusViewData();
            if (!dbReader.IsDBNull(0))
                objDeviceStatusViewData.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objDeviceStatusViewData.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2))
                objDeviceStatusViewData.DeviceStatusViewId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3))
                objDeviceStatusViewData.Name = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4))
                objDeviceStatusViewData.DataType = (DeviceStatusDataType)dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5))
                objDeviceStatusViewData.DataNumber = dbReader.GetInt32(5);
            return objDeviceStatusViewData;
        }
        /// <summary>
        /// Binds the non-key fields as p1_Deleted through p5_DataNumber. Insert and Update both use
        /// this method, so InsertProperties and UpdateProperties must use these names; Id is never
        /// bound here.
        /// </summary>
        public static void AddParameters(FentevoCommand command, DeviceStatusViewData objDeviceStatusViewData)
        {
            DbParameter par_Deleted = command.CreateParameter();
            par_Deleted.ParameterName = "p1_Deleted";
            // Deleted is typed with DBManager.DbBoolType here, while the SelectAll filter uses
            // DbType.Boolean.
            par_Deleted.DbType = DBManager.DbBoolType;
            par_Deleted.Value = objDeviceStatusViewData.Deleted;
            DBManager.dbHelper.PrepareParameter(ref par_Deleted);
            command.Parameters.Add(par_Deleted);
            DbParameter par_DeviceStatusViewId = command.CreateParameter();
            par_DeviceStatusViewId.ParameterName = "p2_DeviceStatusViewId";
            par_DeviceStatusViewId.DbType = DbType.Int32;
            par_DeviceStatusViewId.Value = objDeviceStatusViewData.DeviceStatusViewId;
            DBManager.dbHelper.PrepareParameter(ref par_DeviceStatusViewId);
            command.Parameters.Add(par_DeviceStatusViewId);
            DbParameter par_Name = command.CreateParameter();
            par_Name.ParameterName = "p3_Name";
            par_Name.DbType = DbType.String;
            // A null Name is sent as DBNull.Value, so the column receives SQL NULL.
            if (objDeviceStatusViewData.Name != null)
                par_Name.Value = objDeviceStatusViewData.Name;
            else
                par_Name.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_Name);
            command.Parameters.Add(par_Name);
            DbParameter par_DataType = command.CreateParameter();
            par_DataType.ParameterName = "p4_DataType";
            par_DataType.DbType = DbType.Int32;
            // The enum goes out as its underlying int, the same form MapFromReader casts back.
            par_DataType.Value = (int)objDeviceStatusViewData.DataType;
            DBManager.dbHelper.PrepareParameter(ref par_DataType);
            command.Parameters.Add(par_DataType);
            DbParameter par_DataNumber = command.CreateParameter();
            par_DataNumber.ParameterName = "p5_DataNumber";
            par_DataNumber.DbType = DbType.Int32;
            par_DataNumber.Value = objDeviceStatusViewData.DataNumber;
            DBManager.dbHelper.PrepareParameter(ref par_DataNumber);
            command.Parameters.Add(par_DataNumber);
        }
    }
}
