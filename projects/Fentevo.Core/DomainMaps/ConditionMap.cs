/*
 * Reads and writes Condition objects in one database table, using SQL fragments that SetSQLs
 * stores in static fields shared by every caller. SetSQLs has to run first; until then every
 * fragment is empty, so each command would be built from empty strings. Each method builds a
 * statement by joining those fragments with the table name wrapped in DBManager.IQC. It then
 * creates a command through DBManager.dbHelper and copies any DbMapParameter values into
 * DbParameters. Rows come back through MapFromReader, which reads columns by ordinal, and writes
 * fill named placeholders through AddParameters. So the select column order, the ordinals in
 * MapFromReader and the placeholder names in the insert and update fragments must all stay in
 * step.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.DAL;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.DomainMaps
{
    public class ConditionMap
    {
        /// <summary>
        /// Comma-separated column list placed after SELECT. Other code can read it, for example
        /// through SelectPropertiesWithAlias, but only SetSQLs can set it. Its column order must
        /// match the ordinals 0 to 28 read in MapFromReader.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>
        /// Insert appends this directly after the quoted table name, so it must hold the rest of
        /// the statement, including the column list and the placeholders named as in AddParameters.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Placed between " SET " and PrimaryKeyWhereClause in Update. Its placeholders must use
        /// the p1_ to p28_ names that AddParameters creates.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no leading space in Update, Select and Delete, so it must supply its own
        /// spacing and keyword. Each of these methods binds a parameter named par_Id for it.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Every statement wraps this name in DBManager.IQC on both sides.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments in one call. Because they are static, the new values apply
        /// to every later call from any caller, and nothing checks that a fragment is non-empty.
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
        /// Puts alias and a dot before the first column, then before each later column by replacing
        /// every ", " separator. Example: "Id, Deleted, Name" with alias "c" gives "c.Id,
        /// c.Deleted, c.Name". A column that follows a comma with no space after it gets no prefix,
        /// so SelectProperties must use exactly comma plus space.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string sqlProps = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sqlProps;
        }

        /// <summary>
        /// Binds the 28 field parameters but not Id. Whatever ExecuteInsert returns is written into
        /// objCondition.Id before that value is returned, so the caller's object carries the stored
        /// key afterwards.
        /// </summary>
        public static int Insert(Condition objCondition)
        {
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                AddParameters(cmd, objCondition);
                objCondition.Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(Condition));
            }
            return objCondition.Id;
        }

        /// <summary>
        /// Binds par_Id for the key clause, then the 28 field parameters, and returns the count of
        /// affected rows from ExecuteNonQuery. That count is 0 when the key clause matches nothing.
        /// </summary>
        public static int Update(Condition objCondition)
        {
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                DbParameter paramId = cmd.CreateParameter();
                paramId.DbType = DbType.Int32;
                paramId.ParameterName = "par_Id";
                paramId.Value = objCondition.Id;
                cmd.Parameters.Add(paramId);
                AddParameters(cmd, objCondition);
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null when the key matches no row; otherwise it returns a new Condition mapped
        /// from the first row. CommandBehavior.SingleRow tells the provider that only one row is
        /// expected.
        /// </summary>
        public static Condition Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                DbParameter paramId = cmd.CreateParameter();
                paramId.DbType = DbType.Int32;
                paramId.ParameterName = "par_Id";
                paramId.Value = id;
                cmd.Parameters.Add(paramId);
                Condition objCondition = new Condition();
                using (DbDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (reader.HasRows && reader.Read())
                        objCondition = MapFromReader(reader);
                    else
                        return null;
                }
                return objCondition;
            }
        }

        /// <summary>
        /// A call with just the bool binds to this overload rather than the one with optional
        /// parameters, because C# prefers the candidate that needs no default arguments. The result
        /// has no extra filter and no extra parameters.
        /// </summary>
        public static List<Condition> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// Selects the whole table. If cacheWhereClause is given, it is appended as is; then,
        /// unless includeDeleted is true, a Deleted filter is added. The deleted filter, when
        /// present, is added before any of the caller's parameters.
        /// </summary>
        public static List<Condition> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            // Only null skips the clause. An empty or whitespace string is still appended, and the
            // check below then treats it as absent, so the Deleted filter starts with " where".
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // A non-blank cacheWhereClause is taken to already contain its WHERE, so the
                    // filter is joined with " and". The placeholder is DBManager.DbParamChar
                    // followed by deleted and is always bound to false, so only rows whose Deleted
                    // is false come back.
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter paramDeleted = cmd.CreateParameter();
                    paramDeleted.ParameterName = "deleted";
                    paramDeleted.DbType = DbType.Boolean;
                    paramDeleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref paramDeleted);
                    cmd.Parameters.Add(paramDeleted);
                }

                // Each caller parameter is added after the deleted parameter. Its name must match
                // a placeholder in cacheWhereClause, and a caller parameter named deleted would
                // sit beside the built-in one.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter multiparams in dbParams)
                    {
                        DbParameter multiparam = cmd.CreateParameter();
                        multiparam.ParameterName = multiparams.Name;
                        multiparam.DbType = multiparams.ParamType;
                        multiparam.Value = multiparams.Value;
                        DBManager.dbHelper.PrepareParameter(ref multiparam);
                        cmd.Parameters.Add(multiparam);
                    }
                }

                // Assigned only here because sql keeps growing inside the block above; an earlier
                // assignment would miss the Deleted filter.
                cmd.CommandText = sql;
                List<Condition> objects = new List<Condition>();
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // For an empty result HasRows is false, so the loop ends at once and an empty
                    // list is returned rather than null.
                    while (reader.HasRows && reader.Read())
                        objects.Add(MapFromReader(reader));
                }
                return objects;
            }
        }

        /// <summary>
        /// Passes limit 0 and offset 0. How zero is handled is up to AddOffsetLimitClauses.
        /// </summary>
        public static List<Condition> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// sqlWhere goes through PrepareWhereClause and is appended after one space; the full
        /// statement then goes through AddOffsetLimitClauses with limit and offset. There is no
        /// Deleted filter here, so deleted rows are returned unless sqlWhere excludes them.
        /// </summary>
        public static List<Condition> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                // Each DbMapParameter becomes one DbParameter with its name, type and value
                // copied, passed through PrepareParameter and added. A null or empty list adds
                // nothing.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter multiparams in dbParams)
                    {
                        DbParameter multiparam = cmd.CreateParameter();
                        multiparam.ParameterName = multiparams.Name;
                        multiparam.DbType = multiparams.ParamType;
                        multiparam.Value = multiparams.Value;
                        DBManager.dbHelper.PrepareParameter(ref multiparam);
                        cmd.Parameters.Add(multiparam);
                    }
                }

                List<Condition> objects = new List<Condition>();
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        objects.Add(MapFromReader(reader));
                }
                return objects;
            }
        }

        /// <summary>
        /// Runs a full statement supplied by the caller, with no limit or offset. No table name or
        /// column list is added, yet MapFromReader still reads ordinals 0 to 28, so the query must
        /// return those columns in SelectProperties order.
        /// </summary>
        public static List<Condition> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Unlike SlicedSelectAllWhere, the whole statement, not just a where clause, goes through
        /// PrepareWhereClause and then AddOffsetLimitClauses.
        /// </summary>
        public static List<Condition> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string query = sql;
            query = DBManager.dbHelper.PrepareWhereClause(query);
            query = DBManager.dbHelper.AddOffsetLimitClauses(query, limit, offset);
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = query;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter multiparams in dbParams)
                    {
                        DbParameter multiparam = cmd.CreateParameter();
                        multiparam.ParameterName = multiparams.Name;
                        multiparam.DbType = multiparams.ParamType;
                        multiparam.Value = multiparams.Value;
                        DBManager.dbHelper.PrepareParameter(ref multiparam);
                        cmd.Parameters.Add(multiparam);
                    }
                }

                List<Condition> objects = new List<Condition>();
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        objects.Add(MapFromReader(reader));
                }
                return objects;
            }
        }

        /// <summary>
        /// Asks SlicedSelectAllWhere for limit 1 and offset 0 and returns the first item, or null
        /// when nothing matched.
        /// </summary>
        public static Condition SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<Condition> objects = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if ((objects != null) && (objects.Count > 0)) return objects[0];
            else return null;
        }

        /// <summary>
        /// Counts matching rows with count(*). Deleted rows are counted too unless sqlWhere
        /// excludes them.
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
                    foreach (DbMapParameter multiparams in dbParams)
                    {
                        DbParameter multiparam = cmd.CreateParameter();
                        multiparam.ParameterName = multiparams.Name;
                        multiparam.DbType = multiparams.ParamType;
                        multiparam.Value = multiparams.Value;
                        DBManager.dbHelper.PrepareParameter(ref multiparam);
                        cmd.Parameters.Add(multiparam);
                    }
                }

                // Convert.ToInt32 accepts the wider numeric types a provider may return for
                // count(*). It throws OverflowException if the count exceeds the int range.
                int rowsNo = Convert.ToInt32(cmd.ExecuteScalar());
                return rowsNo;
            }
        }

        /// <summary>
        /// Removes the row with DELETE, keyed by par_Id taken from objCondition.Id, and does not
        /// touch the Deleted column. Returns the number of rows removed, 0 when the key is absent.
        /// </summary>
        public static int Delete(Condition objCondition)
        {
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                DbParameter paramId = cmd.CreateParameter();
                paramId.DbType = DbType.Int32;
                paramId.ParameterName = "par_Id";
                paramId.Value = objCondition.Id;
                cmd.Parameters.Add(paramId);
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every row matching sqlWhere after it passes through PrepareWhereClause, binding
        /// the caller's parameters in the same way as the select methods. Returns the number of
        /// rows removed.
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
                    foreach (DbMapParameter multiparams in dbParams)
                    {
                        DbParameter multiparam = cmd.CreateParameter();
                        multiparam.ParameterName = multiparams.Name;
                        multiparam.DbType = multiparams.ParamType;
                        multiparam.Value = multiparams.Value;
                        DBManager.dbHelper.PrepareParameter(ref multiparam);
                        cmd.Parameters.Add(multiparam);
                    }
                }

                int rowsNo = Convert.ToInt32(cmd.ExecuteNonQuery());
                return rowsNo;
            }
        }

        /// <summary>
        /// Builds a fresh Condition from the reader's current row by column ordinal, not by name,
        /// so any query passed here must list its columns in exactly this order. A NULL column is
        /// skipped, leaving that property as a new Condition has it.
        /// </summary>
        public static Condition MapFromReader(DbDataReader dbReader)
        {
            Condition condition = new Condition();
            if (!dbReader.IsDBNull(0))
                condition.Id = dbReader.GetInt32(0);
            // Boolean columns are read with GetValue and Convert.ToBoolean, so either a native
            // bool or a number works, with any nonzero number read as true.
            if (!dbReader.IsDBNull(1))
                condition.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2))
                condition.Name = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3))
                condition.Description = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4))
                condition.ParentPlaceId = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5))
                condition.ParentAccessId = dbReader.GetInt32(5);
            if (!dbReader.IsDBNull(6))
                condition.SkipOnOldEvent = Convert.ToBoolean(dbReader.GetValue(6));
            if (!dbReader.IsDBNull(7))
                condition.Enabled = Convert.ToBoolean(dbReader.GetValue(7));
            if (!dbReader.IsDBNull(8))
                condition.AndMode = Convert.ToBoolean(dbReader.GetValue(8));
            if (!dbReader.IsDBNull(9))
                condition.CProbability = dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10))
                condition.CCounterId = dbReader.GetInt32(10);
            if (!dbReader.IsDBNull(11))
                condition.CCounterValue = dbReader.GetInt32(11);
            if (!dbReader.IsDBNull(12))
                condition.CCounterOperand = dbReader.GetString(12);
            if (!dbReader.IsDBNull(13))
                condition.CEventId = dbReader.GetInt32(13);
            if (!dbReader.IsDBNull(14))
                condition.CEventOperand = dbReader.GetString(14);
            if (!dbReader.IsDBNull(15))
                condition.CTimetableId = dbReader.GetInt32(15);
            if (!dbReader.IsDBNull(16))
                condition.OldValue = dbReader.GetInt32(16);
            if (!dbReader.IsDBNull(17))
                condition.NewValue = dbReader.GetInt32(17);
            // Integer columns are cast straight to the enum type. An integer with no named member
            // still becomes a value of that enum, with no check.
            if (!dbReader.IsDBNull(18))
                condition.OldValueOperand = (OperandTypes)dbReader.GetInt32(18);
            if (!dbReader.IsDBNull(19))
                condition.NewValueOperand = (OperandTypes)dbReader.GetInt32(19);
            if (!dbReader.IsDBNull(20))
                condition.PlaceCounterId = dbReader.GetInt32(20);
            if (!dbReader.IsDBNull(21))
                condition.CUserId = dbReader.GetInt32(21);
            if (!dbReader.IsDBNull(22))
                condition.CDepartmentId = dbReader.GetInt32(22);
            if (!dbReader.IsDBNull(23))
                condition.CGroupId = dbReader.GetInt32(23);
            if (!dbReader.IsDBNull(24))
                condition.CUserListId = dbReader.GetInt32(24);
            if (!dbReader.IsDBNull(25))
                condition.CUserType = (UserCardType)dbReader.GetInt32(25);
            if (!dbReader.IsDBNull(26))
                condition.COldTAPresence = (TAPresenceFilter)dbReader.GetInt32(26);
            if (!dbReader.IsDBNull(27))
                condition.CNewTAPresence = (TAPresenceFilter)dbReader.GetInt32(27);
            if (!dbReader.IsDBNull(28))
                condition.CounterChangeType = (CounterValueChangeType)dbReader.GetInt32(28);

            return condition;
        }

        /// <summary>
        /// Adds 28 parameters, p1_Deleted to p28_CounterChangeType, in mapping order, each passed
        /// through PrepareParameter. Id is not included: Update binds par_Id itself and Insert gets
        /// the key back from ExecuteInsert.
        /// </summary>
        public static void AddParameters(FentevoCommand command, Condition objCondition)
        {
            DbParameter paramValue = command.CreateParameter();
            paramValue.ParameterName = "p1_Deleted";
            // Boolean fields use DBManager.DbBoolType, whereas the deleted filter in SelectAll
            // uses DbType.Boolean.
            paramValue.DbType = DBManager.DbBoolType;
            paramValue.Value = objCondition.Deleted;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p2_Name";
            paramValue.DbType = DbType.String;
            // A null string is sent as DBNull.Value, the ADO.NET value for SQL NULL. It reads back
            // as null because MapFromReader skips NULL columns.
            if (objCondition.Name != null)
                paramValue.Value = objCondition.Name;
            else
                paramValue.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p3_Description";
            paramValue.DbType = DbType.String;
            if (objCondition.Description != null)
                paramValue.Value = objCondition.Description;
            else
                paramValue.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p4_ParentPlaceId";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.ParentPlaceId;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p5_ParentAccessId";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.ParentAccessId;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p6_SkipOnOldEvent";
            paramValue.DbType = DBManager.DbBoolType;
            paramValue.Value = objCondition.SkipOnOldEvent;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p7_Enabled";
            paramValue.DbType = DBManager.DbBoolType;
            paramValue.Value = objCondition.Enabled;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p8_AndMode";
            paramValue.DbType = DBManager.DbBoolType;
            paramValue.Value = objCondition.AndMode;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p9_CProbability";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.CProbability;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p10_CCounterId";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.CCounterId;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p11_CCounterValue";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.CCounterValue;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p12_CCounterOperand";
            paramValue.DbType = DbType.String;
            if (objCondition.CCounterOperand != null)
                paramValue.Value = objCondition.CCounterOperand;
            else
                paramValue.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p13_CEventId";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.CEventId;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p14_CEventOperand";
            paramValue.DbType = DbType.String;
            if (objCondition.CEventOperand != null)
                paramValue.Value = objCondition.CEventOperand;
            else
                paramValue.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p15_CTimetableId";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.CTimetableId;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p16_OldValue";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.OldValue;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p17_NewValue";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.NewValue;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p18_OldValueOperand";
            paramValue.DbType = DbType.Int32;
            // The enum value itself is assigned, with DbType.Int32 declared, which matches the
            // integer columns MapFromReader casts back to OperandTypes.
            paramValue.Value = objCondition.OldValueOperand;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p19_NewValueOperand";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.NewValueOperand;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p20_PlaceCounterId";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.PlaceCounterId;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p21_CUserId";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.CUserId;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p22_CDepartmentId";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.CDepartmentId;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p23_CGroupId";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.CGroupId;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p24_CUserListId";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.CUserListId;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p25_CUserType";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.CUserType;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p26_COldTAPresence";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.COldTAPresence;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p27_CNewTAPresence";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.CNewTAPresence;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);

            // A new column has to be added in three places: the insert and update fragments, this
            // method and MapFromReader, keeping the numbering and ordinals in step.
            paramValue = command.CreateParameter();
            paramValue.ParameterName = "p28_CounterChangeType";
            paramValue.DbType = DbType.Int32;
            paramValue.Value = objCondition.CounterChangeType;
            DBManager.dbHelper.PrepareParameter(ref paramValue);
            command.Parameters.Add(paramValue);
        }
    }
}
