/*
 * Maps SaldoTransferRequest objects to and from rows of one database table through static methods
 * only. The table name, column lists and primary-key clause live in static fields that stay empty
 * until SetSQLs fills them, so SetSQLs must run before any statement built from them. Insert and
 * Update bind the object's fields through AddParameters. The read methods build a command from
 * DBManager.dbHelper, bind the caller's DbMapParameter list and turn each row into an object with
 * MapFromReader, which reads columns by position. The Sliced variants pass limit and offset to
 * AddOffsetLimitClauses, and SelectOneWhere and the unsliced methods build on them.
 */
using Fentevo.DAL;
using Fentevo.Domain.TA;
using Fentevo.FentevoLibEX;
using Fentevo.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Fentevo.DomainMaps
{
    public class SaldoTransferRequestMap
    {
        /// <summary>
        /// Column list for every SELECT built here. Only SetSQLs can write it. MapFromReader reads
        /// by position, so its columns must come in this order: Id, UserId, Month, Year,
        /// RequestedTransfer, ApprovedTransfer, Status, ProcessedBy, RequestComment,
        /// ProcessComment.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Appended directly after the closing IQC of the table name with no space added, so it
        /// must carry its own leading text. It must use the p1_ to p9_ parameter names that
        /// AddParameters creates.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no space after the table name in Update, Select and Delete. Each of those
        /// binds only a "par_Id" parameter for it, so it must refer to that name.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;
        /// <summary>
        /// Overwrites all five shared fields without checking them. The fields are static, so a
        /// later call changes the SQL for every caller of this class.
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
        /// Prefixes the first column and every column that follows a comma-plus-space separator.
        /// With alias "t" and SelectProperties "Id, UserId, Month", it returns "t.Id, t.UserId,
        /// t.Month". A separator written without the space gets no prefix.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string sql = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sql;
        }
        public static int Insert(SaldoTransferRequest objSaldoTransferRequest)
        {
            // InsertProperties follows the quoted table name with no space between them.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                AddParameters(cmd, objSaldoTransferRequest);
                // The value returned by ExecuteInsert is stored into the passed object's Id. That
                // same value is the method's result, so the caller's object is changed as well.
                objSaldoTransferRequest.Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(SaldoTransferRequest));
            }
            return objSaldoTransferRequest.Id;
        }
        public static int Update(SaldoTransferRequest objSaldoTransferRequest)
        {
            // UpdateProperties is placed after " SET ", and the key clause follows it with no
            // separator added.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET "
            + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                // "par_Id" is added before the nine field parameters, so the command holds par_Id
                // first and then p1 to p9.
                var param_Id = cmd.CreateParameter();
                param_Id.DbType = System.Data.DbType.Int32;
                param_Id.ParameterName = "par_Id";
                param_Id.Value = objSaldoTransferRequest.Id;
                cmd.Parameters.Add(param_Id);
                AddParameters(cmd, objSaldoTransferRequest);
                // Returns the affected-row count from ExecuteNonQuery. It is 0 when no row has
                // that Id.
                return cmd.ExecuteNonQuery();
            }
        }
        public static SaldoTransferRequest Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                var param_Id = cmd.CreateParameter();
                param_Id.DbType = System.Data.DbType.Int32;
                param_Id.ParameterName = "par_Id";
                param_Id.Value = id;
                cmd.Parameters.Add(param_Id);
                // This placeholder is replaced when a row is read. When no row is read, the method
                // returns null instead.
                SaldoTransferRequest objSaldoTransferRequest = new SaldoTransferRequest();
                // SingleRow asks the provider for at most one row, since the key clause should
                // match only one.
                using (DbDataReader dbReader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                    {
                        objSaldoTransferRequest = MapFromReader(dbReader);
                    }
                    else
                        return null;
                }
                return objSaldoTransferRequest;
            }
        }
        public static List<SaldoTransferRequest> SelectAll()
        {
            // Passing nulls means no where clause and no parameters, so every row of the table is
            // returned.
            return SelectAll(null, null);
        }
        public static List<SaldoTransferRequest> SelectAll(string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // The clause is appended as given after one space. It does not pass through
            // PrepareWhereClause, unlike the Where and Count methods.
            if (cacheWhereClause != null)
                sql = sql + " " + cacheWhereClause;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var param = cmd.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        // PrepareParameter takes the parameter by ref, so the object added on the
                        // next line may be one it replaced.
                        DBManager.dbHelper.PrepareParameter(ref param);
                        cmd.Parameters.Add(param);
                    }
                }
                cmd.CommandText = sql;
                List<SaldoTransferRequest> list = new List<SaldoTransferRequest>();
                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    // HasRows stays true after rows are consumed, so the loop ends only when Read
                    // returns false. An empty result skips the loop and yields an empty list.
                    while (dbReader.HasRows)
                        if (dbReader.Read())
                        {
                            list.Add(MapFromReader(dbReader));
                        }
                        else
                            break;
                }
                return list;
            }
        }
        public static List<SaldoTransferRequest> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Hands zero for both limit and offset to SlicedSelectAllWhere, which passes them on
            // to AddOffsetLimitClauses.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }
        public static List<SaldoTransferRequest> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The where text goes through PrepareWhereClause before it is placed after the table
            // name. The limit and offset clauses are then added to the whole statement.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                // Parameters are bound by the names in dbParams, so those names must match the
                // placeholders in sqlWhere.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var param = cmd.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;

                        DBManager.dbHelper.PrepareParameter(ref param);

                        cmd.Parameters.Add(param);
                    }
                }
                List<SaldoTransferRequest> list = new List<SaldoTransferRequest>();
                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.HasRows)
                        if (dbReader.Read())
                        {
                            list.Add(MapFromReader(dbReader));
                        }
                        else
                            break;
                }
                return list;
            }
        }
        public static List<SaldoTransferRequest> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }
        /// <summary>
        /// The caller supplies the whole statement, and no table name or column list is added. Its
        /// select list must still return columns in the order MapFromReader expects, or fields get
        /// the wrong values.
        /// </summary>
        public static List<SaldoTransferRequest> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // PrepareWhereClause is applied to the entire statement here, not just to a where
            // clause.
            sql = DBManager.dbHelper.PrepareWhereClause(sql);
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var param = cmd.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);

                        cmd.Parameters.Add(param);
                    }
                }
                List<SaldoTransferRequest> list = new List<SaldoTransferRequest>();
                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.HasRows)
                        if (dbReader.Read())
                        {
                            list.Add(MapFromReader(dbReader));
                        }
                        else
                            break;
                }
                return list;
            }
        }
        public static SaldoTransferRequest? SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests a slice of limit 1 at offset 0 and then returns the first record, or null
            // if there is none.
            var records = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (records != null && records.Count > 0)
                return records[0];
            else
                return null;
        }
        /// <summary>
        /// Builds "SELECT count(*)" over the same table and prepared where clause as
        /// SlicedSelectAllWhere, so both see the same rows for the same filter.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var param = cmd.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;

                        DBManager.dbHelper.PrepareParameter(ref param);

                        cmd.Parameters.Add(param);
                    }
                }
                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*).
                // For example, a long value of 5 becomes the int 5.
                int count = Convert.ToInt32(cmd.ExecuteScalar());
                return count;
            }
        }
        public static int Delete(SaldoTransferRequest objSaldoTransferRequest)
        {
            // Only the object's Id is bound. No other field affects which row is removed.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                var param_Id = cmd.CreateParameter();
                param_Id.DbType = System.Data.DbType.Int32;
                param_Id.ParameterName = "par_Id";
                param_Id.Value = objSaldoTransferRequest.Id;
                cmd.Parameters.Add(param_Id);
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Deletes every row matching the prepared where clause. With an empty where clause, that
        /// can be the whole table.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var p in dbParams)
                    {
                        var param = cmd.CreateParameter();
                        param.ParameterName = p.Name;
                        param.DbType = p.ParamType;
                        param.Value = p.Value;

                        DBManager.dbHelper.PrepareParameter(ref param);

                        cmd.Parameters.Add(param);
                    }
                }
                // ExecuteNonQuery already returns an int, so Convert.ToInt32 passes the
                // affected-row count through unchanged.
                int count = Convert.ToInt32(cmd.ExecuteNonQuery());
                return count;
            }
        }
        /// <summary>
        /// Reads columns 0 to 9 by position into a new object. A NULL column is skipped, so that
        /// field keeps the value the new object started with.
        /// </summary>
        public static SaldoTransferRequest MapFromReader(DbDataReader dbReader)
        {
            SaldoTransferRequest objSaldoTransferRequest = new SaldoTransferRequest();
            if (!dbReader.IsDBNull(0))
                objSaldoTransferRequest.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objSaldoTransferRequest.UserId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2))
                objSaldoTransferRequest.Month = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3))
                objSaldoTransferRequest.Year = dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4))
                objSaldoTransferRequest.RequestedTransfer = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5))
                objSaldoTransferRequest.ApprovedTransfer = dbReader.GetInt32(5);
            // The stored int is cast straight to SaldoTransferRequestStatus. The cast does not
            // check whether that number names a defined member.
            if (!dbReader.IsDBNull(6))
                objSaldoTransferRequest.Status = (SaldoTransferRequestStatus)dbReader.GetInt32(6);
            if (!dbReader.IsDBNull(7))
                objSaldoTransferRequest.ProcessedBy = dbReader.GetInt32(7);
            if (!dbReader.IsDBNull(8))
                objSaldoTransferRequest.RequestComment = dbReader.GetString(8);
            if (!dbReader.IsDBNull(9))
                objSaldoTransferRequest.ProcessComment = dbReader.GetString(9);
            return objSaldoTransferRequest;
        }
        /// <summary>
        /// Adds nine parameters, p1_UserId through p9_ProcessComment, in fixed order, and leaves Id
        /// out. Insert and Update both rely on these names. Update adds par_Id separately before
        /// calling this method.
        /// </summary>
        public static void AddParameters(FentevoCommand command, SaldoTransferRequest objSaldoTransferRequest)
        {
            var param_UserId = command.CreateParameter();
            param_UserId.ParameterName = "p1_UserId";
            param_UserId.DbType = System.Data.DbType.Int32;
            param_UserId.Value = objSaldoTransferRequest.UserId;
            // Each parameter passes through PrepareParameter by ref before it is added, the same
            // as the caller-supplied parameters elsewhere in this class.
            DBManager.dbHelper.PrepareParameter(ref param_UserId);
            command.Parameters.Add(param_UserId);
            var param_Month = command.CreateParameter();
            param_Month.ParameterName = "p2_Month";
            param_Month.DbType = System.Data.DbType.Int32;
            param_Month.Value = objSaldoTransferRequest.Month;
            DBManager.dbHelper.PrepareParameter(ref param_Month);
            command.Parameters.Add(param_Month);
            var param_Year = command.CreateParameter();
            param_Year.ParameterName = "p3_Year";
            param_Year.DbType = System.Data.DbType.Int32;
            param_Year.Value = objSaldoTransferRequest.Year;
            DBManager.dbHelper.PrepareParameter(ref param_Year);
            command.Parameters.Add(param_Year);
            var param_RequestedTransfer = command.CreateParameter();
            param_RequestedTransfer.ParameterName = "p4_RequestedTransfer";
            param_RequestedTransfer.DbType = System.Data.DbType.Int32;
            param_RequestedTransfer.Value = objSaldoTransferRequest.RequestedTransfer;
            DBManager.dbHelper.PrepareParameter(ref param_RequestedTransfer);
            command.Parameters.Add(param_RequestedTransfer);
            var param_ApprovedTransfer = command.CreateParameter();
            param_ApprovedTransfer.ParameterName = "p5_ApprovedTransfer";
            param_ApprovedTransfer.DbType = System.Data.DbType.Int32;
            param_ApprovedTransfer.Value = objSaldoTransferRequest.ApprovedTransfer;
            DBManager.dbHelper.PrepareParameter(ref param_ApprovedTransfer);
            command.Parameters.Add(param_ApprovedTransfer);
            var param_Status = command.CreateParameter();
            param_Status.ParameterName = "p6_Status";
            param_Status.DbType = System.Data.DbType.Int32;
            // The value is the enum itself while DbType is Int32, so the provider receives the
            // enum's numeric value.
            param_Status.Value = objSaldoTransferRequest.Status;
            DBManager.dbHelper.PrepareParameter(ref param_Status);
            command.Parameters.Add(param_Status);
            var param_ProcessedBy = command.CreateParameter();
            param_ProcessedBy.ParameterName = "p7_ProcessedBy";
            param_ProcessedBy.DbType = System.Data.DbType.Int32;
            param_ProcessedBy.Value = objSaldoTransferRequest.ProcessedBy;
            DBManager.dbHelper.PrepareParameter(ref param_ProcessedBy);
            command.Parameters.Add(param_ProcessedBy);
            var param_RequestComment = command.CreateParameter();
            param_RequestComment.ParameterName = "p8_RequestComment";
            param_RequestComment.DbType = System.Data.DbType.String;
            // A null comment is sent as DBNull.Value, which is how ADO.NET marks a database NULL.
            // MapFromReader skips NULL columns, so it leaves the field unset when reading it back.
            if (objSaldoTransferRequest.RequestComment != null)
                param_RequestComment.Value = objSaldoTransferRequest.RequestComment;
            else
                param_RequestComment.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param_RequestComment);
            command.Parameters.Add(param_RequestComment);
            var param_ProcessComment = command.CreateParameter();
            param_ProcessComment.ParameterName = "p9_ProcessComment";
            param_ProcessComment.DbType = System.Data.DbType.String;
            // Handles ProcessComment the same way as RequestComment: null becomes DBNull.Value,
            // otherwise the string is sent unchanged.
            if (objSaldoTransferRequest.ProcessComment != null)
                param_ProcessComment.Value = objSaldoTransferRequest.ProcessComment;
            else
                param_ProcessComment.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param_ProcessComment);
            command.Parameters.Add(param_ProcessComment);
        }
    }
}
