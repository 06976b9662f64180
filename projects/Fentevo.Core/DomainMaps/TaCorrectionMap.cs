/*
 * Saves and loads TaCorrection objects as rows of one database table, using the command factory,
 * quoting character and helpers on DBManager. The column attributes describe the mapping, but the
 * SQL text itself comes from five static string fragments. These start empty and are filled only
 * by SetSQLs, so SetSQLs must run before any database method, or the statements are built with no
 * table name or column list. Writes bind the entity's fields through AddParameters, calls by key
 * bind "par_Id", and filtered calls bind the caller's DbMapParameter list. Every read turns each
 * row into an object through MapFromReader, which reads columns by position, so the select list
 * must keep the order that method expects.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Data;
using System.Data.Common;
using Fentevo.Domain.TA;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
    // The key column CorrectionId is autoincremented by the database and maps to the Id property,
    // and the column named ThirdUserId maps to the ThirdAddresseeId property. The thirteen field
    // attributes appear in the same order as the ordinals 0 to 12 read by MapFromReader.
    [DAL.DbMap(TableName = "TA_Corrections", PrimaryKeyName = "CorrectionId", PrimaryKeyAutoincremented = true, PrimaryKeyType = DbType.Int32,
        PrimaryKeyClrType = typeof(int), PrimaryKeyClassPropertyName = "Id")]
    [DAL.DbMapField(DbFieldName = "CorrectionId", DbType = DbType.Int32, ClassPropertyName = nameof(TaCorrection.Id))]
    [DAL.DbMapField(DbFieldName = "UserId", DbType = DbType.Int32, ClassPropertyName = nameof(TaCorrection.UserId))]
    [DAL.DbMapField(DbFieldName = "ThirdUserId", DbType = DbType.Int32, ClassPropertyName = nameof(TaCorrection.ThirdAddresseeId))]
    [DAL.DbMapField(DbFieldName = "StartDay", DbType = DbType.DateTime, ClassPropertyName = nameof(TaCorrection.StartDay))]
    [DAL.DbMapField(DbFieldName = "Status", DbType = DbType.Int32, ClassPropertyName = nameof(TaCorrection.Status))]
    [DAL.DbMapField(DbFieldName = "RequestedBy", DbType = DbType.Int32, ClassPropertyName = nameof(TaCorrection.RequestedBy))]
    [DAL.DbMapField(DbFieldName = "RequestedAt", DbType = DbType.DateTime, ClassPropertyName = nameof(TaCorrection.RequestedAt))]
    [DAL.DbMapField(DbFieldName = "RequestedComment", DbType = DbType.String, ClassPropertyName = nameof(TaCorrection.RequestedComment))]
    [DAL.DbMapField(DbFieldName = "RequestedRecipients", DbType = DbType.String, ClassPropertyName = nameof(TaCorrection.RequestedRecipients))]
    [DAL.DbMapField(DbFieldName = "ProcessedBy", DbType = DbType.Int32, ClassPropertyName = nameof(TaCorrection.ProcessedBy))]
    [DAL.DbMapField(DbFieldName = "ProcessedAt", DbType = DbType.DateTime, ClassPropertyName = nameof(TaCorrection.ProcessedAt))]
    [DAL.DbMapField(DbFieldName = "ProcessedComment", DbType = DbType.String, ClassPropertyName = nameof(TaCorrection.ProcessedComment))]
    [DAL.DbMapField(DbFieldName = "ProcessedRecipients", DbType = DbType.String, ClassPropertyName = nameof(TaCorrection.ProcessedRecipients))]
    public class TaCorrectionMap
    {
        // Holds everything that follows the quoted table name in an INSERT statement, so it has to
        // carry both the column list and the VALUES part that names the p1 to p12 parameters.
        protected static string InsertProperties = string.Empty;
        // The comma-separated column list used by every SELECT here. Its column order must match
        // the ordinals in MapFromReader, since rows are read by position and not by name.
        public static string SelectProperties { get; private set; } = string.Empty;

        // Replaces all five SQL fragments in one call, with no checks on their content. The fields
        // are static, so the new values apply to every later call in the process.
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        // Prefixes each column with an alias by replacing every ", " separator. For example, alias
        // "c" and "UserId, Status" give "c.UserId, c.Status". This depends on the columns being
        // separated by exactly a comma and a single space.
        public static string SelectPropertiesWithAlias(string alias)
        {
            string selectPropertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectPropertiesWithAlias;
        }

        // The SET body for Update, which must name the same p1 to p12 parameters that
        // AddParameters creates.
        protected static string UpdateProperties = string.Empty;
        // Appended directly after the table name in Update, Select and Delete, so it must start
        // with its own leading space and WHERE keyword and refer to the "par_Id" parameter those
        // methods bind.
        protected static string PrimaryKeyWhereClause = string.Empty;
        // Every statement wraps this name in DBManager.IQC on both sides, so it should hold the
        // bare table name with no quoting of its own.
        protected static string TableName = string.Empty;

        #region DB Operations
        // The Id is not bound here because the key is autoincremented. ExecuteInsert returns the
        // new key, which is written back into the passed object before it is returned, so the
        // caller's instance changes as a side effect.
        public static int Insert(TaCorrection objTaCorrection)
        {
            string sql =
            "INSERT INTO " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + InsertProperties;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                AddParameters(cmd, objTaCorrection);
                objTaCorrection.Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(TaCorrection));

                return objTaCorrection.Id;
            }
        }

        // Binds "par_Id" for the key condition first, then the twelve entity parameters for the
        // SET part. The return value is the number of affected rows from ExecuteNonQuery, so 0
        // means no row had that Id.
        public static int Update(TaCorrection objTaCorrection)
        {
            string sql =
                "UPDATE " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() +
                    " SET " + UpdateProperties +
                PrimaryKeyWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                DbParameter prm = cmd.CreateParameter();
                prm.DbType = DbType.Int32;
                prm.ParameterName = "par_Id";
                prm.Value = objTaCorrection.Id;
                cmd.Parameters.Add(prm);

                AddParameters(cmd, objTaCorrection);

                return cmd.ExecuteNonQuery();
            }
        }

        // Returns null when no row matches the key. The empty TaCorrection created below is only a
        // placeholder and is always either replaced or discarded.
        public static TaCorrection Select(int id)
        {
            string sql =
                "SELECT " + SelectProperties +
                    " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() +
                PrimaryKeyWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                DbParameter prm = cmd.CreateParameter();
                prm.DbType = DbType.Int32;
                prm.ParameterName = "par_Id";
                prm.Value = id;
                cmd.Parameters.Add(prm);

                TaCorrection deTaCorrection = new TaCorrection();
                // CommandBehavior.SingleRow tells the provider that only the first row is needed,
                // since the key condition matches at most one row.
                using (DbDataReader dbReader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        deTaCorrection = MapFromReader(dbReader);
                    else
                        return null;
                }

                return deTaCorrection;
            }
        }

        // Passes nulls to the two-argument overload, so no condition is appended and the whole
        // table is read.
        public static List<TaCorrection> SelectAll()
        {
            return SelectAll(null, null);
        }

        // The cacheWhereClause text is appended as it stands after a single space, without going
        // through PrepareWhereClause as the other filtered methods do. The caller must therefore
        // supply the full clause text, including its keyword.
        public static List<TaCorrection> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql =
                "SELECT " + SelectProperties +
                    " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString();

            if (cacheWhereClause != null)
                sql = sql + " " + cacheWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                if(dbParams != null && dbParams.Count > 0)
                {
                    foreach(DbMapParameter par in dbParams)
                    {
                        DbParameter prm = cmd.CreateParameter();
                        prm.ParameterName = par.Name;
                        prm.DbType = par.ParamType;
                        // A parameter whose Value is null is not sent as SQL NULL by ADO.NET
                        // providers, so null is replaced with DBNull.Value. The same replacement
                        // is repeated in every parameter loop below.
                        prm.Value = (par.Value != null ? par.Value : DBNull.Value);
                        DBManager.dbHelper.PrepareParameter(ref prm);
                        cmd.Parameters.Add(prm);
                    }
                }
                cmd.CommandText = sql;

                List<TaCorrection> deList = new List<TaCorrection>();
                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    // When no rows match, HasRows is false, the loop never runs, and the result is
                    // an empty list rather than null.
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        deList.Add(MapFromReader(dbReader));
                    }
                }

                return deList;
            }
        }

        // Forwards a limit and offset of 0 and 0. How those zeros affect the query is decided by
        // AddOffsetLimitClauses.
        public static List<TaCorrection> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        // The WHERE text is first normalised by PrepareWhereClause and appended after a space. The
        // paging clauses are then added to the finished statement. Parameters can be added after
        // CommandText is set because nothing runs until ExecuteReader.
        public static List<TaCorrection> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql =
                "SELECT " + SelectProperties +
                    " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
           
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter prm = cmd.CreateParameter();
                        prm.ParameterName = par.Name;
                        prm.DbType = par.ParamType;
                        prm.Value = (par.Value != null ? par.Value : DBNull.Value);
                        DBManager.dbHelper.PrepareParameter(ref prm);
                        cmd.Parameters.Add(prm);
                    }
                }

                List<TaCorrection> deList = new List<TaCorrection>();
                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        deList.Add(MapFromReader(dbReader));
                }

                return deList;
            }
        }

        public static List<TaCorrection> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        // The caller supplies the whole statement. It still has to return the thirteen columns in
        // MapFromReader's order, because every row is mapped by position. PrepareWhereClause and
        // AddOffsetLimitClauses are applied to the full statement, not to a WHERE fragment.
        public static List<TaCorrection> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string sql_ = sql;
            sql_ = DBManager.dbHelper.PrepareWhereClause(sql_);
            sql_ = DBManager.dbHelper.AddOffsetLimitClauses(sql_, limit, offset);

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql_;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter prm = cmd.CreateParameter();
                        prm.ParameterName = par.Name;
                        prm.DbType = par.ParamType;
                        prm.Value = (par.Value != null ? par.Value : DBNull.Value);
                        DBManager.dbHelper.PrepareParameter(ref prm);
                        cmd.Parameters.Add(prm);
                    }
                }

                List<TaCorrection> deList = new List<TaCorrection>();
                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        deList.Add(MapFromReader(dbReader));
                }

                return deList;
            }
        }

        // Requests one row with offset 0 and returns it, or null when nothing matches. Without an
        // ORDER BY in sqlWhere, which row comes first depends on the database.
        public static TaCorrection SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<TaCorrection> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (list != null && list.Count > 0)
                return list[0];
            else
                return null;
        }

        // The filter text and parameters are handled as in SlicedSelectAllWhere, but count(*) is
        // selected instead of the columns. Convert.ToInt32 accepts the scalar whether the provider
        // returns it as an int or a long. A count above 2,147,483,647 would throw
        // OverflowException.
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql =
                "SELECT count(*) FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter prm = cmd.CreateParameter();
                        prm.ParameterName = par.Name;
                        prm.DbType = par.ParamType;
                        prm.Value = (par.Value != null ? par.Value : DBNull.Value);
                        DBManager.dbHelper.PrepareParameter(ref prm);
                        cmd.Parameters.Add(prm);
                    }
                }

                int count = Convert.ToInt32(cmd.ExecuteScalar());

                return count;
            }
        }

        // Only objTaCorrection.Id is used, so the other fields of the object do not matter. The
        // result is the number of rows removed, which is 0 when the Id is not found.
        public static int Delete(TaCorrection objTaCorrection)
        {
            string sql =
                "DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() +
                PrimaryKeyWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                DbParameter prm = cmd.CreateParameter();
                prm.DbType = DbType.Int32;
                prm.ParameterName = "par_Id";
                prm.Value = objTaCorrection.Id;
                cmd.Parameters.Add(prm);

                return cmd.ExecuteNonQuery();
            }
        }

        // The filter and the optional parameters are processed as in Count. The return value is
        // the affected row count from ExecuteNonQuery.
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql =
                "DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter prm = cmd.CreateParameter();
                        prm.ParameterName = par.Name;
                        prm.DbType = par.ParamType;
                        prm.Value = (par.Value != null ? par.Value : DBNull.Value);
                        DBManager.dbHelper.PrepareParameter(ref prm);
                        cmd.Parameters.Add(prm);
                    }
                }

                int count = Convert.ToInt32(cmd.ExecuteNonQuery());

                return count;
            }
        }

        // Reads columns by ordinal, 0 to 12, matching the order of the mapping attributes. A NULL
        // column is skipped, so that property keeps whatever the TaCorrection constructor set.
        // Status is cast from the stored integer, and any integer, even one that is not a named
        // member, becomes an AnnounceStatus value.
        public static TaCorrection MapFromReader(DbDataReader dbReader)
        {
            TaCorrection objTaCorrection = new TaCorrection();

            if (!dbReader.IsDBNull(0)) objTaCorrection.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objTaCorrection.UserId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) objTaCorrection.ThirdAddresseeId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objTaCorrection.StartDay = dbReader.GetDateTime(3);
            if (!dbReader.IsDBNull(4)) objTaCorrection.Status = (AnnounceStatus)dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) objTaCorrection.RequestedBy = dbReader.GetInt32(5);
            if (!dbReader.IsDBNull(6)) objTaCorrection.RequestedAt = dbReader.GetDateTime(6);
            if (!dbReader.IsDBNull(7)) objTaCorrection.RequestedComment = dbReader.GetString(7);
            if (!dbReader.IsDBNull(8)) objTaCorrection.RequestedRecipients = dbReader.GetString(8);
            if (!dbReader.IsDBNull(9)) objTaCorrection.ProcessedBy = dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10)) objTaCorrection.ProcessedAt = dbReader.GetDateTime(10);
            if (!dbReader.IsDBNull(11)) objTaCorrection.ProcessedComment = dbReader.GetString(11);
            if (!dbReader.IsDBNull(12)) objTaCorrection.ProcessedRecipients = dbReader.GetString(12);

            return objTaCorrection;
        }

        // Adds the twelve non-key fields as p1_UserId to p12_ProcessedRecipients, in that order.
        // The numbered names must match those used in the insert and update fragments given to
        // SetSQLs. Each parameter goes through PrepareParameter before it is added, so
        // DBManager.dbHelper can adjust it for the current database.
        public static void AddParameters(FentevoCommand command, TaCorrection objTaCorrection)
        {
            DbParameter prm = command.CreateParameter();
            prm.ParameterName = "p1_UserId";
            prm.DbType = DbType.Int32;
            prm.Value = objTaCorrection.UserId;
            DBManager.dbHelper.PrepareParameter(ref prm);
            command.Parameters.Add(prm);

            prm = command.CreateParameter();
            prm.ParameterName = "p2_ThirdAddresseeId";
            prm.DbType = DbType.Int32;
            // ThirdAddresseeId is nullable, and an empty value is stored as DBNull so that the
            // column becomes NULL.
            if (objTaCorrection.ThirdAddresseeId.HasValue)
                prm.Value = objTaCorrection.ThirdAddresseeId;
            else
                prm.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref prm);
            command.Parameters.Add(prm);

            prm = command.CreateParameter();
            prm.ParameterName = "p3_StartDay";
            // Date columns take their DbType from DBManager.DbDateType rather than a fixed
            // DbType.DateTime. This lets the configured database choose the date type, and the
            // same applies to RequestedAt and ProcessedAt below.
            prm.DbType = DBManager.DbDateType;
            prm.Value = objTaCorrection.StartDay;
            DBManager.dbHelper.PrepareParameter(ref prm);
            command.Parameters.Add(prm);

            prm = command.CreateParameter();
            prm.ParameterName = "p4_Status";
            prm.DbType = DbType.Int32;
            // The enum value is assigned without an explicit cast, while MapFromReader reads the
            // column back with GetInt32 and casts it to AnnounceStatus.
            prm.Value = objTaCorrection.Status;
            DBManager.dbHelper.PrepareParameter(ref prm);
            command.Parameters.Add(prm);

            prm = command.CreateParameter();
            prm.ParameterName = "p5_RequestedBy";
            prm.DbType = DbType.Int32;
            if (objTaCorrection.RequestedBy.HasValue)
                prm.Value = objTaCorrection.RequestedBy;
            else
                prm.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref prm);
            command.Parameters.Add(prm);

            prm = command.CreateParameter();
            prm.ParameterName = "p6_RequestedAt";
            prm.DbType = DBManager.DbDateType;
            prm.Value = objTaCorrection.RequestedAt;
            DBManager.dbHelper.PrepareParameter(ref prm);
            command.Parameters.Add(prm);

            prm = command.CreateParameter();
            prm.ParameterName = "p7_RequestedComment";
            prm.DbType = DbType.String;
            // A null comment is written as DBNull. An empty string is not null, so it is stored as
            // an empty string, and the same rule holds for the other three string fields.
            if (objTaCorrection.RequestedComment != null)
                prm.Value = objTaCorrection.RequestedComment;
            else
                prm.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref prm);
            command.Parameters.Add(prm);

            prm = command.CreateParameter();
            prm.ParameterName = "p8_RequestedRecipients";
            prm.DbType = DbType.String;
            if (objTaCorrection.RequestedRecipients != null)
                prm.Value = objTaCorrection.RequestedRecipients;
            else
                prm.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref prm);
            command.Parameters.Add(prm);

            prm = command.CreateParameter();
            prm.ParameterName = "p9_ProcessedBy";
            prm.DbType = DbType.Int32;
            // The processing fields follow the same pattern as the requesting fields, with a
            // nullable ProcessedBy mapped to DBNull when it has no value.
            if (objTaCorrection.ProcessedBy.HasValue)
                prm.Value = objTaCorrection.ProcessedBy;
            else
                prm.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref prm);
            command.Parameters.Add(prm);

            prm = command.CreateParameter();
            prm.ParameterName = "p10_ProcessedAt";
            prm.DbType = DBManager.DbDateType;
            prm.Value = objTaCorrection.ProcessedAt;
            DBManager.dbHelper.PrepareParameter(ref prm);
            command.Parameters.Add(prm);

            prm = command.CreateParameter();
            prm.ParameterName = "p11_ProcessedComment";
            prm.DbType = DbType.String;
            if (objTaCorrection.ProcessedComment != null)
                prm.Value = objTaCorrection.ProcessedComment;
            else
                prm.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref prm);
            command.Parameters.Add(prm);

            prm = command.CreateParameter();
            prm.ParameterName = "p12_ProcessedRecipients";
            prm.DbType = DbType.String;
            if (objTaCorrection.ProcessedRecipients != null)
                prm.Value = objTaCorrection.ProcessedRecipients;
            else
                prm.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref prm);
            command.Parameters.Add(prm);
        }
        #endregion

    }
}
