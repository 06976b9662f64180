/*
 * Reads and writes SlotData records in one database table through static methods that build SQL
 * text and parameterized commands. The SQL fragments live in static fields that start empty and
 * are filled by SetSQLs, so SetSQLs has to run before any query builds its text. Each method
 * creates a command from DBManager.dbHelper, adds parameters, and executes it. Read paths turn
 * each row into a SlotData with MapFromReader, which reads columns by position. Insert and Update
 * share AddParameters, so the p1_ to p5_ names it adds must match the names used in the configured
 * insert and update fragments.
 */
using Fentevo.DAL;
using Fentevo.Domain.Shared.Fifo;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
    public class SlotDataMap
    {
        /// <summary>
        /// These fragments are static, so every caller shares one set, and SetSQLs replaces all
        /// five together.
        /// </summary>
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// Unlike the other fragments, this one can be read from outside the class. Its column
        /// order must match the ordinals read in MapFromReader.
        /// </summary>
        public static string SelectProperties { get; private set; } = String.Empty;
        protected static string UpdateProperties = String.Empty;
        /// <summary>
        /// This is appended directly after the quoted table name with no space, so it must supply
        /// its own leading space. It must also use the par_Id parameter that Update, Select and
        /// Delete add.
        /// </summary>
        protected static string PrimaryKeyWhereClause = String.Empty;
        protected static string TableName = String.Empty;

        /// <summary>
        /// Overwrites every fragment, so a call with an empty argument clears that fragment for all
        /// later queries.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        public static string SelectPropertiesWithAlias(string alias)
        {
            // Prefixes the first column and every column after a ", " separator. For example,
            // alias "s" and "Id, Deleted, PlaceId" give "s.Id, s.Deleted, s.PlaceId". A list
            // separated any other way only gets its first column prefixed.
            var result = $"{alias}.{SelectProperties.Replace(", ", ", " + alias + ".")}";

            return result;
        }

        public static int Insert(SlotData objSlotData)
        {
            // InsertProperties follows the closing quote character directly, so it must start with
            // its own spacing and column/values text.
            string strInsertClause =
                $"INSERT INTO {DBManager.IQC}{TableName}{DBManager.IQC}{InsertProperties}";
            using (FentevoCommand cmdInsert = DBManager.dbHelper.CreateCommand())
            {
                cmdInsert.CommandText = strInsertClause;
                AddParameters(cmdInsert, objSlotData);
                // ExecuteInsert's return value becomes the object's Id, so the caller's instance
                // is updated in place as well as being returned.
                objSlotData.Id = DBManager.dbHelper.ExecuteInsert(cmdInsert, typeof(SlotData));
            }
            return objSlotData.Id;
        }

        public static int Update(SlotData objSlotData)
        {
            // The where clause requires par_Id, so it is added before the five value parameters
            // from AddParameters.
            string strUpdateClause = $"UPDATE {DBManager.IQC}{TableName}{DBManager.IQC} SET {UpdateProperties}{PrimaryKeyWhereClause}";
            using (FentevoCommand cmdUpdate = DBManager.dbHelper.CreateCommand())
            {
                cmdUpdate.CommandText = strUpdateClause;
                DbParameter dbParId = cmdUpdate.CreateParameter();
                dbParId.DbType = DbType.Int32;
                dbParId.ParameterName = "par_Id";
                dbParId.Value = objSlotData.Id;
                cmdUpdate.Parameters.Add(dbParId);

                AddParameters(cmdUpdate, objSlotData);

                // Returns the affected row count, so 0 means no row had this Id.
                int result = cmdUpdate.ExecuteNonQuery();
                return result;
            }
        }

        public static SlotData Select(int id)
        {
            string selectStr =
                $"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";
            using (FentevoCommand cmdSelect = DBManager.dbHelper.CreateCommand())
            {                
                cmdSelect.CommandText = selectStr;
                DbParameter dbParId = cmdSelect.CreateParameter();
                dbParId.DbType = DbType.Int32;
                dbParId.ParameterName = "par_Id";
                dbParId.Value = id;
                cmdSelect.Parameters.Add(dbParId);

                // This placeholder instance is replaced by the mapped row, or discarded when the
                // method returns null for a missing Id.
                SlotData slotData = new();
                using (DbDataReader dbReader = cmdSelect.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        slotData = MapFromReader(dbReader);
                    else
                        return null;
                }
                return slotData;
            }
        }
        /// <summary>
        /// Passes nulls for both optional arguments, so only the Deleted filter can apply.
        /// </summary>
        public static List<SlotData> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// A non-null cacheWhereClause is appended after one space and must begin with its own
        /// "where". Its parameters arrive in dbParams.
        /// </summary>
        public static List<SlotData> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string selectStr = 
                $"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC}";

            if (cacheWhereClause != null )
            {
                selectStr += $" {cacheWhereClause}";
            }

            using (FentevoCommand cmdSelect = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // Chooses the joining keyword from whether a clause was given. A null clause
                    // yields "... FROM t where Deleted=<char>deleted". "where PlaceId=5" yields
                    // "... where PlaceId=5 and Deleted=...". A whitespace-only clause is appended
                    // and then followed by "where".
                    selectStr += $" {(string.IsNullOrWhiteSpace(cacheWhereClause) ? "where" : "and")} Deleted={DBManager.DbParamChar}deleted";
                    DbParameter dbParDeleted = cmdSelect.CreateParameter();
                    dbParDeleted.ParameterName = "deleted";
                    dbParDeleted.DbType = DbType.Boolean;
                    dbParDeleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref dbParDeleted);
                    cmdSelect.Parameters.Add(dbParDeleted);
                }

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dmp in dbParams)
                    {
                        DbParameter dbPar = cmdSelect.CreateParameter();
                        dbPar.ParameterName = dmp.Name;
                        dbPar.DbType = dmp.ParamType;
                        dbPar.Value = dmp.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbPar);

                        cmdSelect.Parameters.Add(dbPar);
                    }
                }

                // The text is assigned only now because the Deleted branch above may still extend
                // selectStr.
                cmdSelect.CommandText = selectStr;
                List<SlotData> entireList = new();
                using (DbDataReader dbReader = cmdSelect.ExecuteReader())
                {
                    // Reading stops at the first false Read, and no rows gives an empty list
                    // rather than null.
                    while (dbReader.HasRows && dbReader.Read())
                        entireList.Add(MapFromReader(dbReader));
                }
                return entireList;
            }
        }

        /// <summary>
        /// Delegates with limit and offset both 0.
        /// </summary>
        public static List<SlotData> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<SlotData> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's clause goes through the helper before being placed after the table name
            // and one space.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string selectStr = $"SELECT {SelectProperties} FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";
            // The helper receives the whole statement, so any slicing text it adds comes after the
            // where clause.
            selectStr = DBManager.dbHelper.AddOffsetLimitClauses(selectStr, limit, offset);
            using (FentevoCommand cmdSelect = DBManager.dbHelper.CreateCommand())
            {
                cmdSelect.CommandText = selectStr;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dmp in dbParams)
                    {
                        DbParameter dbPar = cmdSelect.CreateParameter();
                        dbPar.ParameterName = dmp.Name;
                        dbPar.DbType = dmp.ParamType;
                        dbPar.Value = dmp.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbPar);

                        cmdSelect.Parameters.Add(dbPar);
                    }
                }

                List<SlotData> entireList = new();
                using (DbDataReader dbReader = cmdSelect.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        entireList.Add(MapFromReader(dbReader));
                }
                return entireList;
            }
        }

        public static List<SlotData> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The full caller-supplied statement is passed through both helpers. Its select list must
        /// follow MapFromReader's column order, because rows are mapped by position.
        /// </summary>
        public static List<SlotData> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string selectStr = sql;
            selectStr = DBManager.dbHelper.PrepareWhereClause(selectStr);
            selectStr = DBManager.dbHelper.AddOffsetLimitClauses(selectStr, limit, offset);
            using (FentevoCommand cmdSelect = DBManager.dbHelper.CreateCommand())
            {
                cmdSelect.CommandText = selectStr;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dmp in dbParams)
                    {
                        DbParameter dbPar = cmdSelect.CreateParameter();
                        dbPar.ParameterName = dmp.Name;
                        dbPar.DbType = dmp.ParamType;
                        dbPar.Value = dmp.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbPar);

                        cmdSelect.Parameters.Add(dbPar);
                    }
                }

                List<SlotData> entireList = new();
                using (DbDataReader dbReader = cmdSelect.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        entireList.Add(MapFromReader(dbReader));
                }
                return entireList;
            }
        }

        public static SlotData SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for at most one row at offset 0. SlicedSelectAllWhere always returns a list, so
            // the count check is what decides between the first row and null.
            List<SlotData> entireList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (entireList != null && entireList.Count > 0)
                return entireList[0];
            else
                return null;
        }

        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Uses the same where preparation as the select methods, so a clause and parameters
            // can be reused between Count and SlicedSelectAllWhere.
            string selectStr = $"SELECT count(*) FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";
            using (FentevoCommand cmdSelect = DBManager.dbHelper.CreateCommand())
            {
                cmdSelect.CommandText = selectStr;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dmp in dbParams)
                    {
                        DbParameter dbPar = cmdSelect.CreateParameter();
                        dbPar.ParameterName = dmp.Name;
                        dbPar.DbType = dmp.ParamType;
                        dbPar.Value = dmp.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbPar);

                        cmdSelect.Parameters.Add(dbPar);
                    }
                }

                // ExecuteScalar's boxed result is converted, which accepts whichever numeric type
                // the provider returns for count(*).
                int tst = Convert.ToInt32(cmdSelect.ExecuteScalar());

                return tst;
            }
        }

        /// <summary>
        /// Removes the row physically by Id rather than setting Deleted. Only objSlotData.Id is
        /// used, and the affected row count is returned.
        /// </summary>
        public static int Delete(SlotData objSlotData)
        {
            string strDeleteClause =
                $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC}{PrimaryKeyWhereClause}";
            using (FentevoCommand cmdDelete = DBManager.dbHelper.CreateCommand())
            {
                cmdDelete.CommandText = strDeleteClause;
                DbParameter dbParId = cmdDelete.CreateParameter();
                dbParId.DbType = DbType.Int32;
                dbParId.ParameterName = "par_Id";
                dbParId.Value = objSlotData.Id;
                cmdDelete.Parameters.Add(dbParId);
                return cmdDelete.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Every row matching the prepared clause is removed, and the count of affected rows is
        /// returned.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string strDeleteClause =
                $"DELETE FROM {DBManager.IQC}{TableName}{DBManager.IQC} {sqlWhere}";
            using (FentevoCommand cmdDelete = DBManager.dbHelper.CreateCommand())
            {
                cmdDelete.CommandText = strDeleteClause;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dmp in dbParams)
                    {
                        DbParameter dbPar = cmdDelete.CreateParameter();
                        dbPar.ParameterName = dmp.Name;
                        dbPar.DbType = dmp.ParamType;
                        dbPar.Value = dmp.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbPar);

                        cmdDelete.Parameters.Add(dbPar);
                    }
                }

                int result = Convert.ToInt32(cmdDelete.ExecuteNonQuery());
                return result;
            }
        }

        /// <summary>
        /// Maps by ordinal in this order: 0 Id, 1 Deleted, 2 PlaceId, 3 Status, 4 LastUserId, 5
        /// LastChange. A NULL column leaves that property at the value new() gave it.
        /// </summary>
        public static SlotData MapFromReader(DbDataReader dbReader)
        {
            SlotData newRecord = new ();
            if (!dbReader.IsDBNull(0))
                newRecord.Id = dbReader.GetInt32(0);

            if (!dbReader.IsDBNull(1))
                newRecord.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

            if (!dbReader.IsDBNull(2))
                newRecord.PlaceId = dbReader.GetInt32(2);

            if (!dbReader.IsDBNull(3))
                newRecord.Status = (FifoSlotStatuses)dbReader.GetInt32(3);

            if (!dbReader.IsDBNull(4))
                newRecord.LastUserId = dbReader.GetInt32(4);

            if (!dbReader.IsDBNull(5))
                newRecord.LastChange = dbReader.GetDateTime(5);

            return newRecord;
        }

        /// <summary>
        /// Adds the five value parameters in a fixed order and with fixed names. Each one goes
        /// through PrepareParameter before being added, so provider-specific adjustments apply to
        /// all of them.
        /// </summary>
        public static void AddParameters(FentevoCommand command, SlotData objSlotData)
        {
            DbParameter dbParDeleted = command.CreateParameter();
            dbParDeleted.ParameterName = "p1_Deleted";
            // Deleted and LastChange take their DbType from DBManager, so the column types can
            // differ by database. The other parameters use Int32.
            dbParDeleted.DbType = DBManager.DbBoolType;
            dbParDeleted.Value = objSlotData.Deleted;
            DBManager.dbHelper.PrepareParameter(ref dbParDeleted);
            command.Parameters.Add(dbParDeleted);

            DbParameter dbParPlaceId = command.CreateParameter();
            dbParPlaceId.ParameterName = "p2_PlaceId";
            dbParPlaceId.DbType = DbType.Int32;
            dbParPlaceId.Value = objSlotData.PlaceId;
            DBManager.dbHelper.PrepareParameter(ref dbParPlaceId);
            command.Parameters.Add(dbParPlaceId);

            DbParameter dbParStatus = command.CreateParameter();
            dbParStatus.ParameterName = "p3_Status";
            dbParStatus.DbType = DbType.Int32;
            // The enum value is set directly with DbType Int32.
            dbParStatus.Value = objSlotData.Status;
            DBManager.dbHelper.PrepareParameter(ref dbParStatus);
            command.Parameters.Add(dbParStatus);

            DbParameter dbParLastUserId = command.CreateParameter();
            dbParLastUserId.ParameterName = "p4_LastUserId";
            dbParLastUserId.DbType = DbType.Int32;
            // A null LastUserId is sent as DBNull.Value, which is how ADO.NET passes SQL NULL
            // through a parameter.
            if (objSlotData.LastUserId != null)
                dbParLastUserId.Value = objSlotData.LastUserId;
            else
                dbParLastUserId.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref dbParLastUserId);
            command.Parameters.Add(dbParLastUserId);

            DbParameter dbParLastChange = command.CreateParameter();
            dbParLastChange.ParameterName = "p5_LastChange";
            dbParLastChange.DbType = DBManager.DbDateType;
            dbParLastChange.Value = objSlotData.LastChange;
            DBManager.dbHelper.PrepareParameter(ref dbParLastChange);
            command.Parameters.Add(dbParLastChange);

        }
    }
}
