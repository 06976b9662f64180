/*
 * Maps TADailySum objects to and from rows of one database table, building SQL text at run time
 * from static fragments that SetSQLs must store before any other call. Each operation joins those
 * fragments with TableName, which is wrapped in DBManager.IQC on both sides. It then creates a
 * command through DBManager.dbHelper, binds values as DbParameters and runs the command inside
 * using blocks, so the command and reader are disposed even on exceptions. Rows become objects
 * through MapFromReader, which reads columns by position. Objects become parameters through
 * AddParameters, while the key is bound separately as par_Id.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DAL;
using Fentevo.Domain.TA;

namespace Fentevo.DomainMaps
{ 

    public class TADailySumMap
    { 

        /// <summary>
        /// The SQL fragments are static, so one configuration serves every call in the process.
        /// Until SetSQLs runs, they are empty strings, and the built statements then contain no
        /// table name or column list.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// This is public and read-only from outside, so callers can build their own SELECT lists
        /// for SlicedSelectAllCustom. The column order must match the ordinals that MapFromReader
        /// reads.
        /// </summary>
        public static string SelectProperties
            { get; private set; }
            = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended straight after the table name or UpdateProperties with no space, so this
        /// fragment must begin with its own whitespace and WHERE keyword. It must refer to a
        /// parameter named par_Id, because that is the only key parameter Update, Select and Delete
        /// bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments together, and later calls use whatever was stored last.
        /// InsertProperties must contain everything after the quoted table name, such as the column
        /// list and VALUES, using the p1_ to p11_ names from AddParameters.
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
        /// Prefixes the first column with the alias and every later column by rewriting each ", "
        /// separator. For example, SelectProperties "Id, UserId, startDay" with alias "t" gives
        /// "t.Id, t.UserId, t.startDay". Columns separated by a bare comma without a space keep no
        /// prefix.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string selWithAlias = alias + "." +
                SelectProperties.Replace(", ", ", " + alias + ".");
            return selWithAlias;
        }

        /// <summary>
        /// Returns the new key and also writes it into objTADailySum.Id, so the caller's object
        /// reflects the stored row.
        /// </summary>
        public static int Insert(TADailySum objTADailySum)
        {
            string sql =
                "INSERT INTO " + DBManager.IQC.ToString() + TableName +
                DBManager.IQC.ToString() + InsertProperties;
            using (FentevoCommand iCmd = DBManager.dbHelper.CreateCommand())
            {
                iCmd.CommandText = sql;
                // AddParameters binds no Id value, so the insert text can only use the eleven
                // p-prefixed parameters.
                AddParameters(iCmd, objTADailySum);
                // The key comes from ExecuteInsert, which is given the entity type, rather than
                // from any value the command text supplies.
                objTADailySum.Id = DBManager.dbHelper.ExecuteInsert(iCmd, typeof(TADailySum));
            }
            return objTADailySum.Id;
        }

        /// <summary>
        /// Returns the count of affected rows from ExecuteNonQuery, which is 0 when no row has the
        /// object's Id.
        /// </summary>
        public static int Update(TADailySum objTADailySum)
        {
            string sql =
                "UPDATE " + DBManager.IQC.ToString() + TableName +
                DBManager.IQC.ToString() + " SET " + UpdateProperties +
                PrimaryKeyWhereClause;
            using (FentevoCommand uCmd = DBManager.dbHelper.CreateCommand())
            {
                uCmd.CommandText = sql;
                // par_Id is added before the eleven value parameters, so the collection lists the
                // key first, followed by p1_ to p11_.
                DbParameter par_Id = uCmd.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objTADailySum.Id;
                uCmd.Parameters.Add(par_Id);
                AddParameters(uCmd, objTADailySum);
                return uCmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null when no row matches id, so callers must check the result before using it.
        /// </summary>
        public static TADailySum Select(int id)
        {

            string sql =
                "SELECT " + SelectProperties +
                " FROM " + DBManager.IQC.ToString() + TableName +
                DBManager.IQC.ToString() + PrimaryKeyWhereClause;
            using (FentevoCommand sCmd = DBManager.dbHelper.CreateCommand())
            {
                sCmd.CommandText = sql;
                DbParameter par_Id = sCmd.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = id;
                sCmd.Parameters.Add(par_Id);
                // This placeholder object is only returned if it has been replaced by a mapped
                // row; the not-found branch returns null instead.
                TADailySum objTADailySum = new TADailySum();
                // SingleRow asks the provider for at most one row, which suits a lookup by primary
                // key.
                using (System.Data.Common.DbDataReader dbReader = sCmd.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        objTADailySum = MapFromReader(dbReader);
                    else
                        return null;           // Not found
                }
                return objTADailySum;
            }
        }

        /// <summary>
        /// The explicit null casts route the call to the two-argument overload. A bare SelectAll()
        /// here would bind back to this parameterless method and recurse endlessly.
        /// </summary>
        public static List<TADailySum> SelectAll()
        {
            return SelectAll((string)null, (List<DbMapParameter>)null);
        }

        /// <summary>
        /// cacheWhereClause is appended as given, after one space, and unlike the Where methods it
        /// does not pass through PrepareWhereClause. It must therefore already be complete SQL,
        /// including its WHERE keyword if one is needed.
        /// </summary>
        public static List<TADailySum> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql =
                "SELECT " + SelectProperties +
                " FROM " + DBManager.IQC.ToString() +
                TableName + DBManager.IQC.ToString();
            if (cacheWhereClause != null) sql += " " + cacheWhereClause;
            using (FentevoCommand sCmd = DBManager.dbHelper.CreateCommand())
            {
                // A null or empty parameter list skips binding, so the query must then contain no
                // parameter placeholders.
                if (dbParams != null)
                    if (dbParams.Count > 0)
                    {

                        foreach (DbMapParameter prm in dbParams)
                        {
                            DbParameter dbP = sCmd.CreateParameter();
                            dbP.ParameterName = prm.Name;
                            dbP.DbType = prm.ParamType;
                            dbP.Value = prm.Value;
                            // Each caller parameter passes through PrepareParameter before it is
                            // added, the same step AddParameters applies to entity values.
                            DBManager.dbHelper.PrepareParameter(ref dbP);
                            sCmd.Parameters.Add(dbP);
                        }
                    }
                sCmd.CommandText = sql;

                List<TADailySum> listTADailySum = new List<TADailySum>();

                using (System.Data.Common.DbDataReader dbReader = sCmd.ExecuteReader())
                {
                    // Yields an empty list, never null, when the query returns no rows.
                    while (dbReader.HasRows && dbReader.Read())
                        listTADailySum.Add(MapFromReader(dbReader));
                }
                return listTADailySum;
            }
        }

        /// <summary>
        /// Passes 0 for both limit and offset. How those zeros affect the SQL is decided by
        /// AddOffsetLimitClauses.
        /// </summary>
        public static List<TADailySum> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return (SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0));
        }

        /// <summary>
        /// The where text goes through PrepareWhereClause first. The limit and offset clauses are
        /// added to the whole statement afterwards, so they follow the where text.
        /// </summary>
        public static List<TADailySum> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql =
                "SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString()
                + TableName + DBManager.IQC.ToString() + " " + sqlWhere;
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand sCmd = DBManager.dbHelper.CreateCommand())
            {
                sCmd.CommandText = sql;
                if (dbParams != null)
                    if (dbParams.Count > 0)
                    {
                        foreach (DbMapParameter prm in dbParams)
                        {
                            DbParameter dbP = sCmd.CreateParameter();
                            dbP.ParameterName = prm.Name;
                            dbP.DbType = prm.ParamType;
                            dbP.Value = prm.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbP);
                            sCmd.Parameters.Add(dbP);
                        }
                    }
                List<TADailySum> listTADailySum = new List<TADailySum>();

                using (System.Data.Common.DbDataReader dbReader = sCmd.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        listTADailySum.Add(MapFromReader(dbReader));
                }
                return listTADailySum;
            }
        }

        /// <summary>
        /// The caller supplies the entire statement. Its selected columns must appear in the order
        /// MapFromReader expects, from ordinal 0 (Id) through 11 (TADailySumPeriodId).
        /// </summary>
        public static List<TADailySum> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<TADailySum> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's statement is copied into sql2 and then goes through the same
            // PrepareWhereClause and AddOffsetLimitClauses steps as the Where methods.
            string sql2 = sql;
            sql2 = DBManager.dbHelper.PrepareWhereClause(sql2);
            sql2 = DBManager.dbHelper.AddOffsetLimitClauses(sql2, limit, offset);
            using (FentevoCommand sCmd = DBManager.dbHelper.CreateCommand())
            {
                sCmd.CommandText = sql2;
                if (dbParams != null)
                    if (dbParams.Count > 0)
                    {
                        foreach (DbMapParameter prm in dbParams)
                        {
                            DbParameter dbP = sCmd.CreateParameter();
                            dbP.ParameterName = prm.Name;
                            dbP.DbType = prm.ParamType;
                            dbP.Value = prm.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbP);
                            sCmd.Parameters.Add(dbP);
                        }
                    }
                List<TADailySum> listTADailySum = new List<TADailySum>();

                using (System.Data.Common.DbDataReader dbReader = sCmd.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        listTADailySum.Add(MapFromReader(dbReader));
                }
                return listTADailySum;
            }
        }

        /// <summary>
        /// Asks for one row at offset 0 and returns it, or null when the list comes back empty.
        /// When several rows match, the one returned depends on the ordering in sqlWhere.
        /// </summary>
        public static TADailySum SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<TADailySum> listTADailySum = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (listTADailySum != null)
                if (listTADailySum.Count > 0)
                    return listTADailySum[0];
                else
                    return null;
            else
                return null;
        }

        /// <summary>
        /// Counts rows matching sqlWhere after the same where preparation and parameter binding
        /// used by SlicedSelectAllWhere.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql =
                "SELECT count(*) FROM " +
                DBManager.IQC.ToString() + TableName +
                DBManager.IQC.ToString() + " " + sqlWhere;
            using (FentevoCommand cCmd = DBManager.dbHelper.CreateCommand())
            {
                cCmd.CommandText = sql;
                if (dbParams != null)
                    if (dbParams.Count > 0)
                    {

                        foreach (DbMapParameter prm in dbParams)
                        {
                            DbParameter dbP = cCmd.CreateParameter();
                            dbP.ParameterName = prm.Name;
                            dbP.DbType = prm.ParamType;
                            dbP.Value = prm.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbP);
                            cCmd.Parameters.Add(dbP);
                        }
                    }
                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*).
                // A count above int.MaxValue throws OverflowException.
                int count = Convert.ToInt32(cCmd.ExecuteScalar());
                return count;
            }
        }

        /// <summary>
        /// Only objTADailySum.Id is read, so the other properties have no effect on which row is
        /// removed. The return value is the number of rows deleted.
        /// </summary>
        public static int Delete(TADailySum objTADailySum)
        {
            string sql =
                "DELETE FROM " + DBManager.IQC.ToString() + TableName +
                DBManager.IQC.ToString() + PrimaryKeyWhereClause;
            using (FentevoCommand dCmd = DBManager.dbHelper.CreateCommand())
            {
                dCmd.CommandText = sql;
                DbParameter par_Id = dCmd.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objTADailySum.Id;
                dCmd.Parameters.Add(par_Id);
                return dCmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every row matching the prepared sqlWhere. dbParams is optional, so a where
        /// clause with no placeholders can be passed without a list.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql =
                "DELETE FROM " + DBManager.IQC.ToString() + TableName +
                DBManager.IQC.ToString() + " " + sqlWhere;
            using (FentevoCommand dCmd = DBManager.dbHelper.CreateCommand())
            {
                dCmd.CommandText = sql;
                if (dbParams != null)
                    if (dbParams.Count > 0)
                    {

                        foreach (DbMapParameter prm in dbParams)
                        {
                            DbParameter dbP = dCmd.CreateParameter();
                            dbP.ParameterName = prm.Name;
                            dbP.DbType = prm.ParamType;
                            dbP.Value = prm.Value;
                            DBManager.dbHelper.PrepareParameter(ref dbP);
                            dCmd.Parameters.Add(dbP);
                        }
                    }
                int resCount = Convert.ToInt32(dCmd.ExecuteNonQuery());
                return resCount;
            }
        }

        /// <summary>
        /// Reads fixed ordinals 0 to 11, so it only works with readers whose column order matches
        /// SelectProperties. A NULL column is skipped and leaves that property at the value a new
        /// TADailySum already holds.
        /// </summary>
        public static TADailySum MapFromReader(System.Data.Common.DbDataReader dbReader)
        {
            TADailySum d = new TADailySum();
            if (!dbReader.IsDBNull(0)) d.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) d.UserId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) d.startDay = dbReader.GetDateTime(2);
            // The stored integer is cast to TADailySumRecordType without any range check. A number
            // with no matching enum member still produces a value instead of an error.
            if (!dbReader.IsDBNull(3)) d.RecordType = (TADailySumRecordType)dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) d.TADailySumSettingId = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) d.DayCount = dbReader.GetInt32(5);
            if (!dbReader.IsDBNull(6)) d.DayMinutes = dbReader.GetInt32(6);
            if (!dbReader.IsDBNull(7)) d.InitialCount = dbReader.GetInt32(7);
            if (!dbReader.IsDBNull(8)) d.InitialMinutes = dbReader.GetInt32(8);
            if (!dbReader.IsDBNull(9)) d.ClosingCount = dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10)) d.ClosingMinutes = dbReader.GetInt32(10);
            if (!dbReader.IsDBNull(11)) d.TADailySumPeriodId = dbReader.GetInt32(11);
            return d;
        }

        /// <summary>
        /// Binds the eleven non-key properties as p1_UserId through p11_TADailySumPeriodId.
        /// InsertProperties and UpdateProperties must refer to these exact names. Each parameter
        /// goes through PrepareParameter before it is added, and Update adds them after par_Id.
        /// </summary>
        public static void AddParameters(FentevoCommand command, TADailySum objTADailySum)
        {
            DbParameter p1_UserId = command.CreateParameter();
            p1_UserId.ParameterName = "p1_UserId";
            p1_UserId.DbType = System.Data.DbType.Int32;
            p1_UserId.Value = objTADailySum.UserId;
            DBManager.dbHelper.PrepareParameter(ref p1_UserId);
            command.Parameters.Add(p1_UserId);
            DbParameter p2_startDay = command.CreateParameter();
            p2_startDay.ParameterName = "p2_startDay";
            // startDay takes its DbType from DBManager.DbDateType rather than a fixed
            // System.Data.DbType, so the date mapping follows that DBManager setting.
            p2_startDay.DbType = DBManager.DbDateType;
            p2_startDay.Value = objTADailySum.startDay;
            DBManager.dbHelper.PrepareParameter(ref p2_startDay);
            command.Parameters.Add(p2_startDay);
            DbParameter p3_RecordType = command.CreateParameter();
            p3_RecordType.ParameterName = "p3_RecordType";
            p3_RecordType.DbType = System.Data.DbType.Int32;
            // The value stored is the enum itself, while the declared DbType is Int32.
            p3_RecordType.Value = objTADailySum.RecordType;
            DBManager.dbHelper.PrepareParameter(ref p3_RecordType);
            command.Parameters.Add(p3_RecordType);
            DbParameter p4_TADailySumSettingId = command.CreateParameter();
            p4_TADailySumSettingId.ParameterName = "p4_TADailySumSettingId";
            p4_TADailySumSettingId.DbType = System.Data.DbType.Int32;
            p4_TADailySumSettingId.Value = objTADailySum.TADailySumSettingId;
            DBManager.dbHelper.PrepareParameter(ref p4_TADailySumSettingId);
            command.Parameters.Add(p4_TADailySumSettingId);
            DbParameter p5_DayCount = command.CreateParameter();
            p5_DayCount.ParameterName = "p5_DayCount";
            p5_DayCount.DbType = System.Data.DbType.Int32;
            p5_DayCount.Value = objTADailySum.DayCount;
            DBManager.dbHelper.PrepareParameter(ref p5_DayCount);
            command.Parameters.Add(p5_DayCount);
            DbParameter p6_DayMinutes = command.CreateParameter();
            p6_DayMinutes.ParameterName = "p6_DayMinutes";
            p6_DayMinutes.DbType = System.Data.DbType.Int32;
            p6_DayMinutes.Value = objTADailySum.DayMinutes;
            DBManager.dbHelper.PrepareParameter(ref p6_DayMinutes);
            command.Parameters.Add(p6_DayMinutes);
            DbParameter p7_InitialCount = command.CreateParameter();
            p7_InitialCount.ParameterName = "p7_InitialCount";
            p7_InitialCount.DbType = System.Data.DbType.Int32;
            p7_InitialCount.Value = objTADailySum.InitialCount;
            DBManager.dbHelper.PrepareParameter(ref p7_InitialCount);
            command.Parameters.Add(p7_InitialCount);
            DbParameter p8_InitialMinutes = command.CreateParameter();
            p8_InitialMinutes.ParameterName = "p8_InitialMinutes";
            p8_InitialMinutes.DbType = System.Data.DbType.Int32;
            p8_InitialMinutes.Value = objTADailySum.InitialMinutes;
            DBManager.dbHelper.PrepareParameter(ref p8_InitialMinutes);
            command.Parameters.Add(p8_InitialMinutes);
            DbParameter p9_ClosingCount = command.CreateParameter();
            p9_ClosingCount.ParameterName = "p9_ClosingCount";
            p9_ClosingCount.DbType = System.Data.DbType.Int32;
            p9_ClosingCount.Value = objTADailySum.ClosingCount;
            DBManager.dbHelper.PrepareParameter(ref p9_ClosingCount);
            command.Parameters.Add(p9_ClosingCount);
            DbParameter p10_ClosingMinutes = command.CreateParameter();
            p10_ClosingMinutes.ParameterName = "p10_ClosingMinutes";
            p10_ClosingMinutes.DbType = System.Data.DbType.Int32;
            p10_ClosingMinutes.Value = objTADailySum.ClosingMinutes;
            DBManager.dbHelper.PrepareParameter(ref p10_ClosingMinutes);
            command.Parameters.Add(p10_ClosingMinutes);
            DbParameter p11_TADailySumPeriodId = command.CreateParameter();
            p11_TADailySumPeriodId.ParameterName = "p11_TADailySumPeriodId";
            p11_TADailySumPeriodId.DbType = System.Data.DbType.Int32;
            p11_TADailySumPeriodId.Value = objTADailySum.TADailySumPeriodId;
            DBManager.dbHelper.PrepareParameter(ref p11_TADailySumPeriodId);
            command.Parameters.Add(p11_TADailySumPeriodId);
        }

    }
}
