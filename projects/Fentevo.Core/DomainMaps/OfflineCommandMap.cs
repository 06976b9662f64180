/*
 * Static data mapper that moves OfflineCommand objects to and from one database table, using SQL
 * fragments stored once through SetSQLs and shared process-wide. Each data method builds its SQL
 * text by joining those fragments around the table name, which is wrapped in DBManager.IQC on both
 * sides. It then creates a command from DBManager.dbHelper, binds parameters and runs it. Reads
 * turn each row into an object through MapFromReader, which reads columns by position; writes bind
 * field values through AddParameters. SetSQLs has to run before any query method, because every
 * statement is assembled from the fragments it stores.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
    public class OfflineCommandMap
    {
		#region Protected members
		/// <summary>
		/// Appended right after the closing quote of the table name with no separator, so it has to
		/// supply everything that follows in the INSERT, using the p1_ to p18_ parameter names that
		/// AddParameters binds.
		/// </summary>
		protected static string InsertProperties =  string.Empty;
		/// <summary>
		/// Comma-and-space separated column list whose order must match ordinals 0 to 18 in
		/// MapFromReader; only SetSQLs can write it.
		/// </summary>
		public static string SelectProperties {get; private set;} = string.Empty;
		/// <summary>
		/// Placed between " SET " and PrimaryKeyWhereClause with nothing in between, so it needs
		/// its own trailing whitespace if the clause lacks a leading one.
		/// </summary>
		protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no space in Update, Select and Delete, each of which binds the Id as
        /// par_Id for this clause to use.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;
        #endregion

		/// <summary>
		/// Overwrites all five fragments together with no checks; as they are static, the new
		/// values apply to every later call from any caller.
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
        /// Prefixes the first column and every column after a ", " separator, e.g. alias "o" with
        /// "Id, Deleted, SystemId" gives "o.Id, o.Deleted, o.SystemId"; a list separated by ","
        /// without the space would get only its first column prefixed.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string query = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return query;
        }

		#region Data access methods

		/// <summary>
		/// Binds the 18 non-key fields but not Id, and stores the key returned by ExecuteInsert
		/// back into the passed object before also returning it.
		/// </summary>
		public static int Insert(OfflineCommand objOfflineCommand)
        {
            string query = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;

                AddParameters(command, objOfflineCommand);
                // The caller's object is changed here, so after Insert it carries its new key.
                objOfflineCommand.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(OfflineCommand));
            }
            return objOfflineCommand.Id;
        }

		/// <summary>
		/// Writes every non-key field, including Deleted, so setting Deleted on the object and
		/// calling Update is the way to flag a row without removing it; returns what
		/// ExecuteNonQuery reports.
		/// </summary>
		public static int Update(OfflineCommand objOfflineCommand)
        {
            string query = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;
                // The key parameter is bound before the field parameters that AddParameters
                // appends.
                DbParameter dbParam_Id = command.CreateParameter();
                dbParam_Id.DbType = System.Data.DbType.Int32;
                dbParam_Id.ParameterName = "par_Id";
                dbParam_Id.Value = objOfflineCommand.Id;
                command.Parameters.Add(dbParam_Id);
                AddParameters(command, objOfflineCommand);
                return command.ExecuteNonQuery();
            }
        }

		/// <summary>
		/// Reads at most one row matching the key; no Deleted filter is added here, so flagged rows
		/// are returned as well.
		/// </summary>
		public static OfflineCommand Select(int id)
        {
            string query = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;
                DbParameter dbParam_Id = command.CreateParameter();
                dbParam_Id.DbType = System.Data.DbType.Int32;
                dbParam_Id.ParameterName = "par_Id";
                dbParam_Id.Value = id;
                command.Parameters.Add(dbParam_Id);
                OfflineCommand t = new OfflineCommand();

                using (System.Data.Common.DbDataReader dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    // Returns null when the key matches no row; otherwise the first row is mapped
                    // and returned.
                    if (dbReader.HasRows && dbReader.Read()) t = MapFromReader(dbReader); else return null;

                    return t;
                }
            }
        }

		/// <summary>
		/// Passing null for both extras yields the whole table, optionally limited to rows with
		/// Deleted false.
		/// </summary>
		public static List<OfflineCommand> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// cacheWhereClause is appended before the soft-delete filter, which begins with its own
        /// "where", or with "and" after a clause that holds the WHERE.
        /// </summary>
        public static List<OfflineCommand> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            List<OfflineCommand> Forms;

            // Starts from the base select; any caller text and the soft-delete filter are appended
            // in that order.
            string sqlWhere = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            // The clause is appended as raw text; an empty or whitespace clause is still appended,
            // and the test below then treats it as absent and opens its own where.
            if (cacheWhereClause != null)
                sqlWhere += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if(!includeDeleted)
                {
                    // E.g. cacheWhereClause "where SystemId=x", includeDeleted false gives "...
                    // where SystemId=x and Deleted=" followed by DbParamChar and "deleted"; with
                    // no clause it becomes "... where Deleted=...".
                    sqlWhere += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + $" Deleted={DBManager.DbParamChar}deleted";
                    DbParameter param = command.CreateParameter();
                    // A caller parameter also named "deleted" would give the command two
                    // parameters with the same name.
                    param.ParameterName = "deleted";
                    param.DbType = System.Data.DbType.Boolean;
                    param.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    command.Parameters.Add(param);
                }

                // Caller parameters are bound after the Deleted one; their names must match
                // placeholders in cacheWhereClause, which is not inspected.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                command.CommandText = sqlWhere;
                Forms = new List<OfflineCommand>();

                // Reads until the reader is exhausted; an empty result gives an empty list, never
                // null.
                using (System.Data.Common.DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read()) Forms.Add(MapFromReader(dbReader));
                }
            }
            return Forms;
        }

        public static List<OfflineCommand> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes limit 0 and offset 0 to the sliced version, leaving it to
            // AddOffsetLimitClauses how zeros are handled.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller's clause, after PrepareWhereClause, is appended after a single space, so it
        /// must carry its own WHERE keyword; unlike SelectAll no Deleted filter is added.
        /// </summary>
        public static List<OfflineCommand> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string query = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // Paging is added by the database helper after the where clause, so any ORDER BY must
            // sit inside sqlWhere.
            query = DBManager.dbHelper.AddOffsetLimitClauses(query, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                List<OfflineCommand> list = new List<OfflineCommand>();

                using (System.Data.Common.DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read()) list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static List<OfflineCommand> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller writes the whole statement, so its column list and order must still match
        /// ordinals 0 to 18 in MapFromReader, for example by building it from SelectProperties or
        /// SelectPropertiesWithAlias.
        /// </summary>
        public static List<OfflineCommand> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string query = sql;
            // PrepareWhereClause runs over the full statement here, not just a where clause.
            query = DBManager.dbHelper.PrepareWhereClause(query);
            query = DBManager.dbHelper.AddOffsetLimitClauses(query, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                List<OfflineCommand> data = new List<OfflineCommand>();

                using (System.Data.Common.DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read()) data.Add(MapFromReader(dbReader));
                }
                return data;
            }
        }

        /// <summary>
        /// Asks for one row at offset 0; which row comes first depends only on any ordering inside
        /// sqlWhere, and null is returned when nothing matches.
        /// </summary>
        public static OfflineCommand SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<OfflineCommand> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (list != null && list.Count > 0) return list[0];
            else return null;
        }

        /// <summary>
        /// Counts rows matching the caller's clause; as in SlicedSelectAllWhere, rows with Deleted
        /// true are included unless the clause excludes them.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string query = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // Convert.ToInt32 takes whatever numeric type the provider returns for count(*),
                // such as a 64-bit integer, and throws if the value exceeds the Int32 range.
                Int32 t = Convert.ToInt32(command.ExecuteScalar());

                return t;
            }
        }

        /// <summary>
        /// Removes the row outright rather than setting Deleted; only the object's Id is read.
        /// </summary>
        public static int Delete(OfflineCommand objOfflineCommand)
        {
            string query = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;
                DbParameter dbParam_Id = command.CreateParameter();
                dbParam_Id.DbType = System.Data.DbType.Int32;
                dbParam_Id.ParameterName = "par_Id";
                dbParam_Id.Value = objOfflineCommand.Id;
                command.Parameters.Add(dbParam_Id);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every row the clause matches; if the prepared clause holds no condition, the
        /// DELETE has none either and applies to the whole table.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string query = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = query;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                Int32 t = Convert.ToInt32(command.ExecuteNonQuery());

                return t;
            }
        }
		#endregion

		#region Utility methods

		/// <summary>
		/// Reads strictly by ordinal, so the select list must follow the order below; a NULL column
		/// leaves that property at the default a new OfflineCommand gives it.
		/// </summary>
		public static OfflineCommand MapFromReader(DbDataReader dbReader)
        {
            OfflineCommand result = new OfflineCommand();

			if (!dbReader.IsDBNull(0)) result.Id = dbReader.GetInt32(0);
			// Reads the raw value and converts it, so a boolean column or a numeric one works
			// alike: 1 maps to true, 0 to false.
			if (!dbReader.IsDBNull(1)) result.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2)) result.SystemId = dbReader.GetInt32(2);
			if (!dbReader.IsDBNull(3)) result.CommandId = dbReader.GetInt32(3);
			// Casting an int to an enum does not validate it, so a stored number with no named
			// member is kept as is.
			if (!dbReader.IsDBNull(4)) result.Type = (OfflineCommandType)dbReader.GetInt32(4);
			if (!dbReader.IsDBNull(5)) result.Status = (OfflineCommandStatus)dbReader.GetInt32(5);
			if (!dbReader.IsDBNull(6)) result.CreatedAt = dbReader.GetDateTime(6);
			if (!dbReader.IsDBNull(7)) result.EnqueuedAt = dbReader.GetDateTime(7);
			if (!dbReader.IsDBNull(8)) result.DequeuedAt = dbReader.GetDateTime(8);
			if (!dbReader.IsDBNull(9)) result.ExecutedAt = dbReader.GetDateTime(9);
			if (!dbReader.IsDBNull(10)) result.CanceledAt = dbReader.GetDateTime(10);
			if (!dbReader.IsDBNull(11)) result.ErrorAt = dbReader.GetDateTime(11);
			if (!dbReader.IsDBNull(12)) result.CommunicationAddress = dbReader.GetInt32(12);
			if (!dbReader.IsDBNull(13)) result.ControllerAddress = dbReader.GetInt32(13);
			if (!dbReader.IsDBNull(14)) result.ReturnedAddress = dbReader.GetInt32(14);
			if (!dbReader.IsDBNull(15)) result.NewSystemId = dbReader.GetInt32(15);
			if (!dbReader.IsDBNull(16)) result.FunctionNumber = dbReader.GetInt32(16);
			// CardNumber is the only text column; the others are integers, dates or the flag.
			if (!dbReader.IsDBNull(17)) result.CardNumber = dbReader.GetString(17);
			if (!dbReader.IsDBNull(18)) result.TimetableId = dbReader.GetInt32(18);
			return result;
		}

		/// <summary>
		/// Binds the 18 non-key fields in column order; the names p1_Deleted to p18_TimetableId
		/// must match the placeholders in InsertProperties and UpdateProperties, and each parameter
		/// goes through PrepareParameter before it is added.
		/// </summary>
		public static void AddParameters(FentevoCommand command, OfflineCommand objOfflineCommand)
        {
            DbParameter p1 = command.CreateParameter();
			p1.ParameterName = "p1_Deleted";
			// Boolean and date types come from DBManager rather than a fixed DbType, so each
			// database can map them its own way.
			p1.DbType = DBManager.DbBoolType;
			p1.Value = objOfflineCommand.Deleted;
            DBManager.dbHelper.PrepareParameter(ref p1);
            command.Parameters.Add(p1);
            DbParameter p2 = command.CreateParameter();
			p2.ParameterName = "p2_SystemId";
			p2.DbType = System.Data.DbType.Int32;
			p2.Value = objOfflineCommand.SystemId;
            DBManager.dbHelper.PrepareParameter(ref p2);
            command.Parameters.Add(p2);
            DbParameter p3 = command.CreateParameter();
			p3.ParameterName = "p3_CommandId";
			p3.DbType = System.Data.DbType.Int32;
			p3.Value = objOfflineCommand.CommandId;
            DBManager.dbHelper.PrepareParameter(ref p3);
            command.Parameters.Add(p3);
            DbParameter p4 = command.CreateParameter();
			p4.ParameterName = "p4_Type";
			p4.DbType = System.Data.DbType.Int32;
			// The enum value is assigned as is under an Int32 type; the provider does the
			// conversion.
			p4.Value = objOfflineCommand.Type;
            DBManager.dbHelper.PrepareParameter(ref p4);
            command.Parameters.Add(p4);
            DbParameter p5 = command.CreateParameter();
			p5.ParameterName = "p5_Status";
			p5.DbType = System.Data.DbType.Int32;
			p5.Value = objOfflineCommand.Status;
            DBManager.dbHelper.PrepareParameter(ref p5);
            command.Parameters.Add(p5);
            DbParameter p6 = command.CreateParameter();
			p6.ParameterName = "p6_CreatedAt";
			// All six timestamps use the same DBManager date type and are assigned directly from
			// the object.
			p6.DbType = DBManager.DbDateType;
			p6.Value = objOfflineCommand.CreatedAt;
            DBManager.dbHelper.PrepareParameter(ref p6);
            command.Parameters.Add(p6);
            DbParameter p7 = command.CreateParameter();
			p7.ParameterName = "p7_EnqueuedAt";
			p7.DbType = DBManager.DbDateType;
			p7.Value = objOfflineCommand.EnqueuedAt;
            DBManager.dbHelper.PrepareParameter(ref p7);
            command.Parameters.Add(p7);
            DbParameter p8 = command.CreateParameter();
			p8.ParameterName = "p8_DequeuedAt";
			p8.DbType = DBManager.DbDateType;
			p8.Value = objOfflineCommand.DequeuedAt;
            DBManager.dbHelper.PrepareParameter(ref p8);
            command.Parameters.Add(p8);
            DbParameter p9 = command.CreateParameter();
			p9.ParameterName = "p9_ExecutedAt";
			p9.DbType = DBManager.DbDateType;
			p9.Value = objOfflineCommand.ExecutedAt;
            DBManager.dbHelper.PrepareParameter(ref p9);
            command.Parameters.Add(p9);
            DbParameter p10 = command.CreateParameter();
			p10.ParameterName = "p10_CanceledAt";
			p10.DbType = DBManager.DbDateType;
			p10.Value = objOfflineCommand.CanceledAt;
            DBManager.dbHelper.PrepareParameter(ref p10);
            command.Parameters.Add(p10);
            DbParameter p11 = command.CreateParameter();
			p11.ParameterName = "p11_ErrorAt";
			p11.DbType = DBManager.DbDateType;
			p11.Value = objOfflineCommand.ErrorAt;
            DBManager.dbHelper.PrepareParameter(ref p11);
            command.Parameters.Add(p11);
            DbParameter p12 = command.CreateParameter();
			p12.ParameterName = "p12_CommunicationAddress";
			p12.DbType = System.Data.DbType.Int32;
			p12.Value = objOfflineCommand.CommunicationAddress;
            DBManager.dbHelper.PrepareParameter(ref p12);
            command.Parameters.Add(p12);
            DbParameter p13 = command.CreateParameter();
			p13.ParameterName = "p13_ControllerAddress";
			p13.DbType = System.Data.DbType.Int32;
			p13.Value = objOfflineCommand.ControllerAddress;
            DBManager.dbHelper.PrepareParameter(ref p13);
            command.Parameters.Add(p13);
            DbParameter p14 = command.CreateParameter();
			p14.ParameterName = "p14_ReturnedAddress";
			p14.DbType = System.Data.DbType.Int32;
			p14.Value = objOfflineCommand.ReturnedAddress;
            DBManager.dbHelper.PrepareParameter(ref p14);
            command.Parameters.Add(p14);
            DbParameter p15 = command.CreateParameter();
			p15.ParameterName = "p15_NewSystemId";
			p15.DbType = System.Data.DbType.Int32;
			p15.Value = objOfflineCommand.NewSystemId;
            DBManager.dbHelper.PrepareParameter(ref p15);
            command.Parameters.Add(p15);
            DbParameter p16 = command.CreateParameter();
			p16.ParameterName = "p16_FunctionNumber";
			p16.DbType = System.Data.DbType.Int32;
			p16.Value = objOfflineCommand.FunctionNumber;
            DBManager.dbHelper.PrepareParameter(ref p16);
            command.Parameters.Add(p16);
            DbParameter p17 = command.CreateParameter();
			p17.ParameterName = "p17_CardNumber";
			p17.DbType = System.Data.DbType.String;
			// CardNumber is the one field whose null is explicitly turned into DBNull.Value; every
			// other value is assigned directly.
			if (objOfflineCommand.CardNumber != null)p17.Value = objOfflineCommand.CardNumber; else p17.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p17);
            command.Parameters.Add(p17);
            DbParameter p18 = command.CreateParameter();
			p18.ParameterName = "p18_TimetableId";
			p18.DbType = System.Data.DbType.Int32;
			p18.Value = objOfflineCommand.TimetableId;
            DBManager.dbHelper.PrepareParameter(ref p18);
            command.Parameters.Add(p18);
        }
		#endregion
    }
}
