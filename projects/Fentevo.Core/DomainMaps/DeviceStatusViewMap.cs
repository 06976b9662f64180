/*
 * Reads and writes DeviceStatusView rows with hand-built SQL. The SQL pieces are held in static
 * strings that SetSQLs fills: insert text, column list, SET list, primary-key filter and table
 * name. Each operation joins these pieces around the table name quoted with DBManager.IQC, runs
 * the statement through a FentevoCommand from DBManager.dbHelper, and binds values as
 * DbParameters. Rows come back through MapFromReader, which reads three columns by position, and
 * both Insert and Update bind the Deleted and Name fields through AddParameters. Caller-supplied
 * where-clauses and full statements receive their values as a list of DbMapParameter objects.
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
    /// Every member is static, so all callers share one set of SQL pieces, and each SetSQLs call
    /// replaces them for all later queries.
    /// </summary>
    public class DeviceStatusViewMap
    {
        /// <summary>
        /// Appended right after the quoted table name, so this text needs its own leading space,
        /// column list and VALUES part.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Positions 0 to 2 must be Id, Deleted and Name, because MapFromReader reads by position;
        /// the getter is public so other code can reuse the list.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Sits between " SET " and PrimaryKeyWhereClause and must refer to p1_Deleted and p2_Name.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Joined with no separator, so it needs a leading space; the key is bound under the name
        /// par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;
        /// <summary>
        /// Must run before any query; until then every statement is built from empty strings. The
        /// values are stored without checks.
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
        /// For example, "Id, Deleted, Name" with alias "v" gives "v.Id, v.Deleted, v.Name". The
        /// prefix is inserted only after the exact separator ", ".
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias) { return alias + "." + SelectProperties.Replace(", ", ", " + alias + "."); }
        /// <summary>
        /// ExecuteInsert's return value is written into Id and also returned, so the passed object
        /// holds its new key afterwards.
        /// </summary>
        public static int Insert(DeviceStatusView objDeviceStatusView)
        {
            var strSQL = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                AddParameters(command, objDeviceStatusView);
                objDeviceStatusView.Id = DBManager.dbHelper.ExecuteInsert(command, (typeof(DeviceStatusView)));
            }
            return objDeviceStatusView.Id;
        }
        /// <summary>
        /// par_Id is added before the field parameters. The result is the affected-row count, which
        /// is 0 when the Id is not found.
        /// </summary>
        public static int Update(DeviceStatusView objDeviceStatusView)
        {
            string command = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = command;
                DbParameter par_objDeviceStatusView_Id = cmd.CreateParameter();
                par_objDeviceStatusView_Id.DbType = DbType.Int32;
                par_objDeviceStatusView_Id.ParameterName = "par_Id";
                par_objDeviceStatusView_Id.Value = objDeviceStatusView.Id;
                cmd.Parameters.Add(par_objDeviceStatusView_Id);
                AddParameters(cmd, objDeviceStatusView);
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// A miss returns null; the instance made before reading is used only when a row is found.
        /// </summary>
        public static DeviceStatusView Select(int id)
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
                var ret = new DeviceStatusView();
                // SingleRow limits the reader to one row, which is all the key filter can match.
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
        /// <summary>
        /// Calls the full overload with no clause and no parameters, so with includeDeleted false
        /// the statement gets its own " where Deleted=" filter.
        /// </summary>
        public static List<DeviceStatusView> SelectAll(bool includeDeleted) { return SelectAll(includeDeleted, null, null); }
        /// <summary>
        /// The Deleted filter is joined with "and" to a given cacheWhereClause, which holds the
        /// WHERE.
        /// </summary>
        public static List<DeviceStatusView> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            var strSQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // Appended as it is after one space, so a given clause must contain its own WHERE
            // keyword.
            if (cacheWhereClause != null)
                strSQL += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (includeDeleted == false)
                {
                    // An empty or whitespace-only clause counts as absent, so " where" is used.
                    // For example, cacheWhereClause " " gives "… where Deleted=…".
                    strSQL += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    var par_Deleted = command.CreateParameter();
                    par_Deleted.ParameterName = "deleted";
                    par_Deleted.DbType = DbType.Boolean;
                    par_Deleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref par_Deleted);
                    command.Parameters.Add(par_Deleted);
                }
                // Caller parameters are added after the Deleted one, and their names must match
                // the placeholders in cacheWhereClause.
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
                // Set last because the Deleted text is appended inside this block.
                command.CommandText = strSQL;
                var ret = new List<DeviceStatusView>();
                using (var dataReader = command.ExecuteReader())
                {
                    // A query with no matching rows returns an empty list rather than null.
                    while (dataReader.HasRows && dataReader.Read())
                        ret.Add(MapFromReader(dataReader));
                }
                return ret;
            }
        }
        public static List<DeviceStatusView> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams) { return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0); }
        /// <summary>
        /// sqlWhere must include WHERE, because it is appended after a single space.
        /// dbHelper.AddOffsetLimitClauses rewrites the whole statement for limit and offset.
        /// </summary>
        public static List<DeviceStatusView> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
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
                var ret = new List<DeviceStatusView>();
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.HasRows && dataReader.Read())
                        ret.Add(MapFromReader(dataReader));
                }
                return ret;
            }
        }
        public static List<DeviceStatusView> SelectAllCustom(string sql, List<DbMapParameter> dbParams) { return SlicedSelectAllCustom(sql, dbParams, 0, 0); }
        /// <summary>
        /// The caller's complete statement must return Id, Deleted and Name at positions 0 to 2,
        /// the order MapFromReader expects. PrepareWhereClause runs over the entire text.
        /// </summary>
        public static List<DeviceStatusView> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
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
                var ret = new List<DeviceStatusView>();
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.HasRows && dataReader.Read())
                        ret.Add(MapFromReader(dataReader));
                }
                return ret;
            }
        }
        /// <summary>
        /// Asks for one row at offset 0 and returns it, or null when nothing matched.
        /// </summary>
        public static DeviceStatusView SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (list != null && list.Count > 0)
                return list[0];
            return null;
        }
        /// <summary>
        /// ExecuteScalar's count is converted with Convert.ToInt32, which throws OverflowException
        /// for counts above int.MaxValue.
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
        /// Physically removes the row by Id instead of setting Deleted, and returns the
        /// affected-row count.
        /// </summary>
        public static int Delete(DeviceStatusView objDeviceStatusView)
        {
            var strSQL = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                var par_Id = command.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objDeviceStatusView.Id;
                command.Parameters.Add(par_Id);
                return command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// The caller's sqlWhere is the only filter on this DELETE, so it alone decides which rows
        /// go. The affected-row count is returned.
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
        /// Columns are read by position. A DBNull column leaves the property at whatever the new
        /// instance holds, so a NULL Name is never written.
        /// </summary>
        public static DeviceStatusView MapFromReader(DbDataReader dbReader)
        {
            var objDeviceStatusView = new DeviceStatusView();
            if (!dbReader.IsDBNull(0))
                objDeviceStatusView.Id = dbReader.GetInt32(0);
            // Convert.ToBoolean takes a boolean or a number from this column; 0 maps to false and
            // any other number maps to true.
            if (!dbReader.IsDBNull(1))
                objDeviceStatusView.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2))
                objDeviceStatusView.Name = dbReader.GetString(2);
            return objDeviceStatusView;
        }
        /// <summary>
        /// Binds only Deleted and Name, as p1_Deleted and p2_Name. Id is bound separately by Update
        /// and filled by Insert.
        /// </summary>
        public static void AddParameters(FentevoCommand command, DeviceStatusView objDeviceStatusView)
        {
            DbParameter par_Deleted = command.CreateParameter();
            par_Deleted.ParameterName = "p1_Deleted";
            // Uses DBManager.DbBoolType, while the SelectAll filter binds its Deleted value as
            // DbType.Boolean.
            par_Deleted.DbType = DBManager.DbBoolType;
            par_Deleted.Value = objDeviceStatusView.Deleted;
            DBManager.dbHelper.PrepareParameter(ref par_Deleted);
            command.Parameters.Add(par_Deleted);
            DbParameter par_Name = command.CreateParameter();
            par_Name.ParameterName = "p2_Name";
            par_Name.DbType = DbType.String;
            // A null Name is sent as DBNull.Value, so the database stores SQL NULL.
            if (objDeviceStatusView.Name != null)
                par_Name.Value = objDeviceStatusView.Name;
            else
                par_Name.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_Name);
            command.Parameters.Add(par_Name);
        }
    }
}
