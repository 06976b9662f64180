/*
 * Maps TraceMessage objects to and from rows of one database table, using SQL fragments that
 * SetSQLs stores in static fields shared by every method. Each operation joins those fragments
 * with the table name quoted by DBManager.IQC, creates a command through DBManager.dbHelper, binds
 * parameters and executes it. Reads turn each row into an object through MapFromReader, which
 * reads columns by position, and writes bind values through AddParameters, whose parameter names
 * the stored insert and update fragments must use. SetSQLs has to run before any other method,
 * because until then each fragment keeps its empty initial value and the built SQL is incomplete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.DomainMaps
{
    public class TraceMessageMap
    {
        /// <summary>
        /// Stores the five fragments process-wide, so a later call replaces them for every caller.
        /// Insert appends the insert fragment straight after the quoted table name, and Select,
        /// Update and Delete do the same with the key clause, so both need their own leading space.
        /// The key clause must refer to a parameter named par_Id.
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
        /// Prepend Properties with a table alias (select clause)
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Prefixes the first column and every column after a comma-space separator. Example:
            // alias "t" with SelectProperties "Id, AdminId" gives "t.Id, t.AdminId". A list
            // written as "Id,AdminId" would only become "t.Id,AdminId".
            string ret = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return ret;
        }


        /// <summary>
        /// The column order here must match the ordinals 0 to 14 that MapFromReader reads, or
        /// values land in the wrong properties.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string InsertProperties = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Insert new TraceMessage data to database
        /// </summary>
        public static int Insert(TraceMessage objTraceMessage)
        {
            // No space is added between the quoted table name and InsertProperties, so that
            // fragment supplies the column list, the values and its own spacing.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objTraceMessage);
                // The value returned by ExecuteInsert is written back into the passed object, so
                // the caller's instance carries the new Id as well as the return value.
                objTraceMessage.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TraceMessage));
            }
            return objTraceMessage.Id;
        }

        /// <summary>
        /// Update TraceMessage to database by primary key
        /// </summary>
        public static int Update(TraceMessage objTraceMessage)
        {
            // Returns the affected row count from ExecuteNonQuery, so 0 means no row had the given
            // Id.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // par_Id is bound before the p1 to p14 values that AddParameters adds, and it
                // carries the key used by PrimaryKeyWhereClause.
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objTraceMessage.Id;
                command.Parameters.Add(parId);
                AddParameters(command, objTraceMessage);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Select one TraceMessage from database by primary key
        /// </summary>
        public static TraceMessage Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = id;
                command.Parameters.Add(parId);
                // This placeholder is replaced when a row is read. When there is no row, the
                // method returns null instead of an empty object.
                TraceMessage objTraceMessage = new TraceMessage();
                // SingleRow tells the provider that only one row is expected, which fits a
                // primary-key lookup.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        objTraceMessage = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objTraceMessage;
            }
        }

        public static List<TraceMessage> SelectAll()
        {
            // Resolves to the overload with optional parameters, passing a null where clause and
            // no parameters, so every row of the table is read.
            return SelectAll(null);
        }


        public static List<TraceMessage> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // The clause is appended verbatim after a space and does not go through
            // PrepareWhereClause as the other filtered queries do, so it must already be in its
            // final form.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // A null or empty list simply adds no parameters. Binding them before CommandText
                // is set makes no difference to execution.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = mapParam.Name;
                        dbParam.DbType = mapParam.ParamType;
                        dbParam.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }
                command.CommandText = sql;
                List<TraceMessage> list = new List<TraceMessage>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // Read returns false after the last row, which ends the loop. An empty result
                    // gives an empty list rather than null.
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static List<TraceMessage> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Takes the same path as the sliced variant with limit 0 and offset 0, leaving
            // AddOffsetLimitClauses to decide how a zero limit is written.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<TraceMessage> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset = 0)
        {
            // The where clause is normalised by the helper before it is concatenated. The result
            // follows a single space after the quoted table name.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // Limit and offset are applied to the complete statement, after the where clause is in
            // place.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = mapParam.Name;
                        dbParam.DbType = mapParam.ParamType;
                        dbParam.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }
                List<TraceMessage> list = new List<TraceMessage>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }

        }

        public static List<TraceMessage> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller supplies the whole statement, yet the helper's where-clause preparation still
        /// runs over all of it. Its selected columns must follow the order MapFromReader expects,
        /// because rows are mapped by ordinal.
        /// </summary>
        public static List<TraceMessage> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string finalSql = sql;
            // The statement is prepared first and then given offset and limit clauses, the same
            // order SlicedSelectAllWhere uses.
            finalSql = DBManager.dbHelper.PrepareWhereClause(finalSql);
            finalSql = DBManager.dbHelper.AddOffsetLimitClauses(finalSql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = finalSql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = mapParam.Name;
                        dbParam.DbType = mapParam.ParamType;
                        dbParam.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }

                List<TraceMessage> list = new List<TraceMessage>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static TraceMessage SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for at most one row, limit 1 from offset 0, and returns the first match or null
            // when nothing matches.
            List<TraceMessage> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (list != null && list.Count > 0)
                return list[0];
            else
                return null;
        }

        /// <summary>
        /// Uses the same where-clause preparation and parameter binding as SlicedSelectAllWhere,
        /// but applies no limit or offset, so it counts every matching row.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = mapParam.Name;
                        dbParam.DbType = mapParam.ParamType;
                        dbParam.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }
                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // such as a 64-bit value, as long as the count fits in an int.
                int result = Convert.ToInt32(command.ExecuteScalar());
                return result;
            }
        }

        /// <summary>
        /// Delete single TraceMessage record from database
        /// </summary>
        public static int Delete(TraceMessage objTraceMessage)
        {
            // Only the Id of the passed object is used. The return value is the affected row
            // count, so 0 means the row was not found.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objTraceMessage.Id;
                command.Parameters.Add(parId);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Delete multiple TraceMessage records from database
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Builds its filter with the same PrepareWhereClause step as Count and
            // SlicedSelectAllWhere, and returns how many rows were removed.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = mapParam.Name;
                        dbParam.DbType = mapParam.ParamType;
                        dbParam.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }
                }
                int result = Convert.ToInt32(command.ExecuteNonQuery());
                return result;
            }
        }


        /// <summary>
        /// Create filled TraceMessage object from database data
        /// </summary>
        public static TraceMessage MapFromReader(DbDataReader dbReader)
        {
            // Reads columns by fixed ordinal, so the order in SelectProperties decides which value
            // goes where. A NULL column is skipped and leaves that property at the default a new
            // TraceMessage has.
            TraceMessage objTraceMessage = new TraceMessage();
            if (!dbReader.IsDBNull(0)) objTraceMessage.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objTraceMessage.AdminId = dbReader.GetInt32(1);
            // Enum properties are stored as integers and cast back here. A C# enum cast does not
            // check the value, so a stored 7 becomes (TraceAction)7 even if no member has that
            // value.
            if (!dbReader.IsDBNull(2)) objTraceMessage.Action = (TraceAction)dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objTraceMessage.ObjectType = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4)) objTraceMessage.ObjectId = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) objTraceMessage.Time = dbReader.GetDateTime(5);
            if (!dbReader.IsDBNull(6)) objTraceMessage.Message = dbReader.GetString(6);
            // ServiceId, CallerType and TraceType are also read as Int32 and cast, mirroring how
            // AddParameters binds them with DbType.Int32.
            if (!dbReader.IsDBNull(7)) objTraceMessage.ServiceId = (ServiceIds)dbReader.GetInt32(7);
            if (!dbReader.IsDBNull(8)) objTraceMessage.CallerType = (ServiceCallerTypes)dbReader.GetInt32(8);
            if (!dbReader.IsDBNull(9)) objTraceMessage.UserId = dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10)) objTraceMessage.RemoteAddress = dbReader.GetString(10);
            if (!dbReader.IsDBNull(11)) objTraceMessage.TraceType = (ServiceTraceTypes)dbReader.GetInt32(11);
            if (!dbReader.IsDBNull(12)) objTraceMessage.Referer = dbReader.GetString(12);
            if (!dbReader.IsDBNull(13)) objTraceMessage.DateParamFrom = dbReader.GetDateTime(13);
            if (!dbReader.IsDBNull(14)) objTraceMessage.DateParamTo = dbReader.GetDateTime(14);
            return objTraceMessage;
        }

        /// <summary>
        /// Set command parameters from given TraceMessage object
        /// </summary>
        public static void AddParameters(FentevoCommand command, TraceMessage objTraceMessage)
        {
            // Binds p1 to p14 for every column except Id, so InsertProperties and UpdateProperties
            // must use exactly these names. Update adds par_Id itself, and Insert gets Id back
            // from ExecuteInsert.
            DbParameter parAdminId = command.CreateParameter();
            parAdminId.ParameterName = "p1_AdminId";
            parAdminId.DbType = DbType.Int32;
            parAdminId.Value = objTraceMessage.AdminId;
            // PrepareParameter receives each parameter by ref, so the helper can adjust or replace
            // it before it is added to the command.
            DBManager.dbHelper.PrepareParameter(ref parAdminId);
            command.Parameters.Add(parAdminId);
            DbParameter parAction = command.CreateParameter();
            parAction.ParameterName = "p2_Action";
            parAction.DbType = DbType.Int32;
            // The enum value is assigned as is while DbType is set to Int32, leaving the
            // conversion to an integer to the parameter.
            parAction.Value = objTraceMessage.Action;
            DBManager.dbHelper.PrepareParameter(ref parAction);
            command.Parameters.Add(parAction);
            DbParameter parObjectType = command.CreateParameter();
            parObjectType.ParameterName = "p3_ObjectType";
            parObjectType.DbType = DbType.String;
            // A null string would not give a database NULL, so it is replaced with DBNull.Value.
            // Value-typed properties such as the Int32 fields are always assigned directly.
            if (objTraceMessage.ObjectType != null)
                parObjectType.Value = objTraceMessage.ObjectType;
            else
                parObjectType.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parObjectType);
            command.Parameters.Add(parObjectType);
            DbParameter parObjectId = command.CreateParameter();
            parObjectId.ParameterName = "p4_ObjectId";
            parObjectId.DbType = DbType.Int32;
            parObjectId.Value = objTraceMessage.ObjectId;
            DBManager.dbHelper.PrepareParameter(ref parObjectId);
            command.Parameters.Add(parObjectId);
            DbParameter parTime = command.CreateParameter();
            parTime.ParameterName = "p5_Time";
            // The date type comes from DBManager.DbDateType rather than a fixed DbType, so the
            // date parameters here all follow whatever type that setting holds.
            parTime.DbType = DBManager.DbDateType;
            parTime.Value = objTraceMessage.Time;
            DBManager.dbHelper.PrepareParameter(ref parTime);
            command.Parameters.Add(parTime);
            DbParameter parMessage = command.CreateParameter();
            parMessage.ParameterName = "p6_Message";
            parMessage.DbType = DbType.String;
            if (objTraceMessage.Message != null)
                parMessage.Value = objTraceMessage.Message;
            else
                parMessage.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parMessage);
            command.Parameters.Add(parMessage);
            DbParameter parServiceId = command.CreateParameter();
            parServiceId.ParameterName = "p7_ServiceId";
            parServiceId.DbType = DbType.Int32;
            parServiceId.Value = objTraceMessage.ServiceId;
            DBManager.dbHelper.PrepareParameter(ref parServiceId);
            command.Parameters.Add(parServiceId);
            DbParameter parCallerType = command.CreateParameter();
            parCallerType.ParameterName = "p8_CallerType";
            parCallerType.DbType = DbType.Int32;
            parCallerType.Value = objTraceMessage.CallerType;
            DBManager.dbHelper.PrepareParameter(ref parCallerType);
            command.Parameters.Add(parCallerType);
            DbParameter parUserId = command.CreateParameter();
            parUserId.ParameterName = "p9_UserId";
            parUserId.DbType = DbType.Int32;
            parUserId.Value = objTraceMessage.UserId;
            DBManager.dbHelper.PrepareParameter(ref parUserId);
            command.Parameters.Add(parUserId);
            DbParameter parRemoteAddress = command.CreateParameter();
            parRemoteAddress.ParameterName = "p10_RemoteAddress";
            parRemoteAddress.DbType = DbType.String;
            if (objTraceMessage.RemoteAddress != null)
                parRemoteAddress.Value = objTraceMessage.RemoteAddress;
            else
                parRemoteAddress.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parRemoteAddress);
            command.Parameters.Add(parRemoteAddress);
            DbParameter parTraceType = command.CreateParameter();
            parTraceType.ParameterName = "p11_TraceType";
            parTraceType.DbType = DbType.Int32;
            // The trace type goes through the same enum-as-Int32 binding as Action, ServiceId and
            // CallerType.
            parTraceType.Value = objTraceMessage.TraceType;
            DBManager.dbHelper.PrepareParameter(ref parTraceType);
            command.Parameters.Add(parTraceType);
            DbParameter parReferer = command.CreateParameter();
            parReferer.ParameterName = "p12_Referer";
            parReferer.DbType = DbType.String;
            if (objTraceMessage.Referer != null)
                parReferer.Value = objTraceMessage.Referer;
            else
                parReferer.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parReferer);
            command.Parameters.Add(parReferer);
            DbParameter parDateParamFrom = command.CreateParameter();
            parDateParamFrom.ParameterName = "p13_DateParamFrom";
            // DateParamFrom and DateParamTo are bound even when left at their default values. Only
            // the string properties are mapped to NULL.
            parDateParamFrom.DbType = DBManager.DbDateType;
            parDateParamFrom.Value = objTraceMessage.DateParamFrom;
            DBManager.dbHelper.PrepareParameter(ref parDateParamFrom);
            command.Parameters.Add(parDateParamFrom);
            DbParameter parDateParamTo = command.CreateParameter();
            parDateParamTo.ParameterName = "p14_DateParamTo";
            parDateParamTo.DbType = DBManager.DbDateType;
            parDateParamTo.Value = objTraceMessage.DateParamTo;
            DBManager.dbHelper.PrepareParameter(ref parDateParamTo);
            command.Parameters.Add(parDateParamTo);
        }
    }
}
