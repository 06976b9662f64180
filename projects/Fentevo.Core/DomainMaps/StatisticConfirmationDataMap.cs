/*
 * Reads and writes StatisticConfirmationData rows through commands created by DBManager.dbHelper.
 * The SQL pieces (column lists, SET list, key where clause, table name) live in shared static
 * fields filled by SetSQLs, and almost every method builds its statement by joining those pieces
 * around the table name, which is wrapped in DBManager.IQC. SetSQLs must therefore run before any
 * other call, or the statements are assembled from empty strings. Every read turns rows into
 * objects through MapFromReader, which depends on a fixed column order. Insert and Update bind the
 * thirteen non-key fields through AddParameters, while the key is bound separately as par_Id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib;
using Fentevo.DAL;
using Fentevo.FentevoLib.Definitions;
using System.Data.Common;
using Fentevo.Domain;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Static mapper with no instance state, so the SQL set through SetSQLs is shared by every
    /// caller in the process.
    /// </summary>
    public class StatisticConfirmationDataMap
    {
        /// <summary>
        /// Comma-and-space separated column list used in every generated SELECT; its column order
        /// must match the ordinals read in MapFromReader.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Text appended directly after the quoted table name in Insert, so it has to supply its
        /// own leading space, the column list and a VALUES part naming p1_ to p13_.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// SET list used by Update; its placeholders must use the p1_ to p13_ names that
        /// AddParameters creates.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no separator after the table name or the SET list, so it must start with
        /// its own space and refer to par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five SQL pieces at once; a later call changes the SQL for every following
        /// query.
        /// </summary>
        public static void SetSQLs (string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        public static string SelectPropertiesWithAlias(string alias)
        {
            // Prefixes the first column and each column that follows ", ", e.g. alias "s" with
            // "Id, UserId" gives "s.Id, s.UserId". Columns separated in any other way stay
            // unprefixed, and an empty list gives just "s.".
            string propList = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return (propList);
        }

        public static int Insert(StatisticConfirmationData objStatisticConfirmationData)
        {
            // No space is added between the quoted table name and InsertProperties; the spacing
            // must come from InsertProperties itself.
            string sql = "INSERT INTO " +
            DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() +
            InsertProperties;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;
                AddParameters(dbCommand, objStatisticConfirmationData);
                // The key produced by ExecuteInsert is written back into the passed object, so the
                // caller's instance carries the new Id after the call.
                objStatisticConfirmationData.Id = DBManager.dbHelper.ExecuteInsert(dbCommand, typeof(StatisticConfirmationData));
            }
            return objStatisticConfirmationData.Id;
        }

        public static int Update(StatisticConfirmationData objStatisticConfirmationData)
        {
            // Built as UPDATE table SET list followed directly by the key clause, so only the row
            // whose Id equals the object's Id is changed.
            string sql = "UPDATE " +
            DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() +
            " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;
                // The key is bound under the name par_Id, which PrimaryKeyWhereClause has to use;
                // AddParameters then adds the other fields.
                DbParameter par_Id = dbCommand.CreateParameter(); par_Id.DbType = System.Data.DbType.Int32; par_Id.ParameterName = "par_Id"; par_Id.Value = objStatisticConfirmationData.Id;
                dbCommand.Parameters.Add(par_Id);
                AddParameters(dbCommand, objStatisticConfirmationData);
                // Returns the count of affected rows, which is 0 when no row has this Id.
                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Loads one row by primary key and returns null when no row matches.
        /// </summary>
        public static StatisticConfirmationData Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " +
            DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() +
            PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;
                DbParameter par_Id = dbCommand.CreateParameter(); par_Id.DbType = System.Data.DbType.Int32; par_Id.ParameterName = "par_Id"; par_Id.Value = id;
                dbCommand.Parameters.Add(par_Id);
                // This default instance is replaced on a hit, and null is returned on a miss, so a
                // caller never gets an empty object.
                StatisticConfirmationData objStatisticConfirmationData = new StatisticConfirmationData();
                // SingleRow tells the provider that only the first row is needed, which fits a key
                // lookup.
                using (DbDataReader dbReader = dbCommand.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        objStatisticConfirmationData = MapFromReader(dbReader);
                    else return null;
                }

                return objStatisticConfirmationData;
            }
        }

        public static List<StatisticConfirmationData> SelectAll()
        {
            // Passes two nulls, so the SQL has no filter and every row of the table is returned.
            return SelectAll(null, null);
        }

        /// <summary>
        /// Optional filter overload; with null for cacheWhereClause it behaves like SelectAll().
        /// </summary>
        public static List<StatisticConfirmationData> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " +
            DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString();

            if (cacheWhereClause != null)
                sql = sql + " " + cacheWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                // Caller parameters are passed through PrepareParameter, as in the other list
                // methods; their names must match placeholders in cacheWhereClause.
                if (dbParams != null && dbParams.Count > 0)
                    foreach(DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = dbCommand.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        dbCommand.Parameters.Add(param);
                    }
                dbCommand.CommandText = sql;
                List<StatisticConfirmationData> objStatisticConfirmationData = new List<StatisticConfirmationData>();
                // The loop stops at the first failed Read, so an empty result returns an empty
                // list, never null.
                using (DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read()) objStatisticConfirmationData.Add(MapFromReader(dbReader));
                }

                return objStatisticConfirmationData;
            }
        }

        public static List<StatisticConfirmationData> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset, leaving it to AddOffsetLimitClauses what zero
            // values mean for paging.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<StatisticConfirmationData> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's clause is normalized by PrepareWhereClause before it is added after the
            // table name and a space.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT " + SelectProperties + " FROM " +
            DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;

            // Paging is added by the helper after the WHERE part, so the limit applies to the
            // filtered rows.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            
            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                    foreach(DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = dbCommand.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        dbCommand.Parameters.Add(param);
                    }

                List<StatisticConfirmationData> objStatisticConfirmationData = new List<StatisticConfirmationData>();
                using (DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    // Each row is mapped by column position, so SelectProperties decides which
                    // fields get filled.
                    while (dbReader.HasRows && dbReader.Read())
                        objStatisticConfirmationData.Add(MapFromReader(dbReader));
                }

                return objStatisticConfirmationData;
            }
        }

        /// <summary>
        /// Runs a full statement written by the caller with no paging values, through
        /// SlicedSelectAllCustom.
        /// </summary>
        public static List<StatisticConfirmationData> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<StatisticConfirmationData> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The whole statement, not just a clause, is passed through PrepareWhereClause. Its
            // result columns must follow the ordinal layout MapFromReader expects, because
            // MapFromReader reads columns 0 to 13.
            sql = DBManager.dbHelper.PrepareWhereClause(sql);

            // Paging is added to the end of the caller's statement, so that statement must not
            // already end in its own limit or offset.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = dbCommand.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        dbCommand.Parameters.Add(param);
                    }

                List<StatisticConfirmationData> objStatisticConfirmationData = new List<StatisticConfirmationData>();
                using (DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objStatisticConfirmationData.Add(MapFromReader(dbReader));
                }

                return objStatisticConfirmationData;
            }
        }
        /// <summary>
        /// Asks for a page of one row at offset 0 and returns that row, or null when nothing
        /// matches.
        /// </summary>
        public static StatisticConfirmationData SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            List<StatisticConfirmationData> objs = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (objs != null && objs.Count > 0)
                return objs[0];
            else return null;
        }

        /// <summary>
        /// Returns how many rows match the prepared clause, using the same parameter handling as
        /// the list methods.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT count(*) FROM " +
            DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                    foreach(DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = dbCommand.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        dbCommand.Parameters.Add(param);
                    }

                // count(*) always returns a value, so a filter with no matches gives 0;
                // Convert.ToInt32 turns the provider's numeric type into an int.
                int cnt = Convert.ToInt32(dbCommand.ExecuteScalar());
                return cnt;
            }
        }

        /// <summary>
        /// Only the object's Id is used; the other fields play no part in which row is removed.
        /// </summary>
        public static int Delete(StatisticConfirmationData objStatisticConfirmationData)
        {
            string sql = "DELETE FROM " +
            DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() +
            PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;
                DbParameter par_Id = dbCommand.CreateParameter(); par_Id.DbType = System.Data.DbType.Int32; par_Id.ParameterName = "par_Id"; par_Id.Value = objStatisticConfirmationData.Id;
                dbCommand.Parameters.Add(par_Id);
                // Returns the count of deleted rows, 0 when the Id does not exist.
                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every row that matches the prepared clause and returns how many were removed.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "DELETE FROM " +
            DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                    foreach(DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = dbCommand.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        dbCommand.Parameters.Add(param);
                    }

                int cnt = Convert.ToInt32(dbCommand.ExecuteNonQuery());
                return cnt;
            }
        }

        /// <summary>
        /// Reads columns by position from 0 to 13. A NULL column is skipped, so that property keeps
        /// the value a new StatisticConfirmationData starts with.
        /// </summary>
        public static StatisticConfirmationData MapFromReader(DbDataReader dbReader)
        {
            StatisticConfirmationData objStatisticConfirmationData = new StatisticConfirmationData();
            // Ordinal 0 must be the key column, since Update and Delete later bind this value as
            // par_Id.
            if (!dbReader.IsDBNull(0)) objStatisticConfirmationData.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objStatisticConfirmationData.UserId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) objStatisticConfirmationData.StatisticId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objStatisticConfirmationData.WorktimeId = dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) objStatisticConfirmationData.ShiftId = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) objStatisticConfirmationData.DateOfStatistic = dbReader.GetDateTime(5);
            // SumTime is read as a 32-bit int, so the database column must be an integer type the
            // provider can return through GetInt32.
            if (!dbReader.IsDBNull(6)) objStatisticConfirmationData.SumTime = dbReader.GetInt32(6);
            if (!dbReader.IsDBNull(7)) objStatisticConfirmationData.Reason = dbReader.GetString(7);
            if (!dbReader.IsDBNull(8)) objStatisticConfirmationData.TravelCost = dbReader.GetDecimal(8);
            if (!dbReader.IsDBNull(9)) objStatisticConfirmationData.DateOfOrder = dbReader.GetDateTime(9);
            // The stored integer is cast straight to the enum; a number that has no named member
            // still converts without error.
            if (!dbReader.IsDBNull(10)) objStatisticConfirmationData.Status = (StatisticConfirmationStatus)dbReader.GetInt32(10);
            if (!dbReader.IsDBNull(11)) objStatisticConfirmationData.DateOfApproval = dbReader.GetDateTime(11);
            if (!dbReader.IsDBNull(12)) objStatisticConfirmationData.ApprovedBy = dbReader.GetInt32(12);
            // ApproverType is restored the same way, from an int cast to SessionTypes.
            if (!dbReader.IsDBNull(13)) objStatisticConfirmationData.ApproverType = (SessionTypes)dbReader.GetInt32(13);
            return objStatisticConfirmationData;
        }
	
        /// <summary>
        /// Binds the thirteen non-key fields under the names p1_UserId to p13_ApproverType, in
        /// column order. Each parameter passes through PrepareParameter before it is added, which
        /// lets the helper adjust it for the database in use.
        /// </summary>
        public static void AddParameters(FentevoCommand command, StatisticConfirmationData objStatisticConfirmationData )
        {
            DbParameter par_UserId = command.CreateParameter(); par_UserId.ParameterName = "p1_UserId"; par_UserId.DbType = System.Data.DbType.Int32; par_UserId.Value = objStatisticConfirmationData.UserId; DBManager.dbHelper.PrepareParameter(ref par_UserId); command.Parameters.Add(par_UserId);
            DbParameter par_StatisticId = command.CreateParameter(); par_StatisticId.ParameterName = "p2_StatisticId"; par_StatisticId.DbType = System.Data.DbType.Int32; par_StatisticId.Value = objStatisticConfirmationData.StatisticId; DBManager.dbHelper.PrepareParameter(ref par_StatisticId); command.Parameters.Add(par_StatisticId);
            DbParameter par_WorktimeId = command.CreateParameter(); par_WorktimeId.ParameterName = "p3_WorktimeId"; par_WorktimeId.DbType = System.Data.DbType.Int32; par_WorktimeId.Value = objStatisticConfirmationData.WorktimeId; DBManager.dbHelper.PrepareParameter(ref par_WorktimeId); command.Parameters.Add(par_WorktimeId);
            DbParameter par_ShiftId = command.CreateParameter(); par_ShiftId.ParameterName = "p4_ShiftId"; par_ShiftId.DbType = System.Data.DbType.Int32; par_ShiftId.Value = objStatisticConfirmationData.ShiftId; DBManager.dbHelper.PrepareParameter(ref par_ShiftId); command.Parameters.Add(par_ShiftId);
            // Date parameters take DBManager.DbDateType rather than a fixed DbType, so the date
            // type is chosen in one shared place.
            DbParameter par_DateOfStatistic = command.CreateParameter(); par_DateOfStatistic.ParameterName = "p5_DateOfStatistic"; par_DateOfStatistic.DbType = DBManager.DbDateType; par_DateOfStatistic.Value = objStatisticConfirmationData.DateOfStatistic; DBManager.dbHelper.PrepareParameter(ref par_DateOfStatistic); command.Parameters.Add(par_DateOfStatistic);
            DbParameter par_SumTime = command.CreateParameter(); par_SumTime.ParameterName = "p6_SumTime"; par_SumTime.DbType = System.Data.DbType.Int32; par_SumTime.Value = objStatisticConfirmationData.SumTime; DBManager.dbHelper.PrepareParameter(ref par_SumTime); command.Parameters.Add(par_SumTime);
            // Only Reason swaps a null value for DBNull.Value, because a null Value on a parameter
            // is not sent as SQL NULL.
            DbParameter par_Reason = command.CreateParameter(); par_Reason.ParameterName = "p7_Reason"; par_Reason.DbType = System.Data.DbType.String; if (objStatisticConfirmationData.Reason != null) par_Reason.Value = objStatisticConfirmationData.Reason; else par_Reason.Value = DBNull.Value; DBManager.dbHelper.PrepareParameter(ref par_Reason); command.Parameters.Add(par_Reason);
            // TravelCost is bound as Decimal, matching the GetDecimal read at ordinal 8.
            DbParameter par_TravelCost = command.CreateParameter(); par_TravelCost.ParameterName = "p8_TravelCost"; par_TravelCost.DbType = System.Data.DbType.Decimal; par_TravelCost.Value = objStatisticConfirmationData.TravelCost; DBManager.dbHelper.PrepareParameter(ref par_TravelCost); command.Parameters.Add(par_TravelCost);
            DbParameter par_DateOfOrder = command.CreateParameter(); par_DateOfOrder.ParameterName = "p9_DateOfOrder"; par_DateOfOrder.DbType = DBManager.DbDateType; par_DateOfOrder.Value = objStatisticConfirmationData.DateOfOrder; DBManager.dbHelper.PrepareParameter(ref par_DateOfOrder); command.Parameters.Add(par_DateOfOrder);
            // The enum value is assigned as is, with an Int32 DbType, mirroring the int-to-enum
            // cast in MapFromReader.
            DbParameter par_Status = command.CreateParameter(); par_Status.ParameterName = "p10_Status"; par_Status.DbType = System.Data.DbType.Int32; par_Status.Value = objStatisticConfirmationData.Status; DBManager.dbHelper.PrepareParameter(ref par_Status); command.Parameters.Add(par_Status);
            DbParameter par_DateOfApproval = command.CreateParameter(); par_DateOfApproval.ParameterName = "p11_DateOfApproval"; par_DateOfApproval.DbType = DBManager.DbDateType; par_DateOfApproval.Value = objStatisticConfirmationData.DateOfApproval; DBManager.dbHelper.PrepareParameter(ref par_DateOfApproval); command.Parameters.Add(par_DateOfApproval);
            DbParameter par_ApprovedBy = command.CreateParameter(); par_ApprovedBy.ParameterName = "p12_ApprovedBy"; par_ApprovedBy.DbType = System.Data.DbType.Int32; par_ApprovedBy.Value = objStatisticConfirmationData.ApprovedBy; DBManager.dbHelper.PrepareParameter(ref par_ApprovedBy); command.Parameters.Add(par_ApprovedBy);
            // ApproverType is stored the same way as Status, as the SessionTypes value under an
            // Int32 DbType.
            DbParameter par_ApproverType = command.CreateParameter(); par_ApproverType.ParameterName = "p13_ApproverType"; par_ApproverType.DbType = System.Data.DbType.Int32; par_ApproverType.Value = objStatisticConfirmationData.ApproverType; DBManager.dbHelper.PrepareParameter(ref par_ApproverType); command.Parameters.Add(par_ApproverType);
        }
    }
}
