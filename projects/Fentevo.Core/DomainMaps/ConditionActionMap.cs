/*
 * Reads and writes ConditionAction records in one database table through static methods that build
 * SQL text from five fragments stored by SetSQLs. Each operation creates a command from
 * DBManager.dbHelper, binds named parameters, then runs it. Writes bind the record's fields
 * through AddParameters, and reads turn each row into an object through MapFromReader. Both depend
 * on a fixed column order: reader ordinal n from 1 to 16 holds the same field as parameter pn_,
 * and ordinal 0 is Id. SetSQLs must run before any other method, because every statement is
 * assembled from the fragments it stores.
 */
namespace Fentevo.DomainMaps
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using Fentevo.Domain;
	using Fentevo.DAL;
	using Fentevo.DomainMapper;
	using Fentevo.FentevoLibEX;
	using Fentevo.FentevoLib;
	using Fentevo.FentevoLib.Definitions;
	using DomainMapper;
    /// <summary>
    /// All state is static, so every caller in the process shares one set of SQL fragments. A later
    /// SetSQLs call changes the text of every statement built after it.
    /// </summary>
    public class ConditionActionMap
    {

        /// <summary>
        /// Appended directly after the quoted table name, so it must hold the column list and the
        /// VALUES part, using the parameter names p1_Deleted through p16_FunctionGroupId that
        /// AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;

        /// <summary>
        /// The column list for every generated SELECT. It must list Id first and then the other
        /// fields in the order MapFromReader reads ordinals 0 to 16, and its items must be
        /// separated by exactly ", " for SelectPropertiesWithAlias to work.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>
        /// Placed after " SET " and followed immediately by PrimaryKeyWhereClause. It must assign
        /// columns from the p1_ to p16_ parameters.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no separator after the table name or the SET list, so it needs its own
        /// leading space. It must refer to par_Id, the only name under which Update, Select and
        /// Delete bind the key.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Wrapped on both sides with DBManager.IQC in every statement, so it should be the bare
        /// table name without quote characters.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// Stores the five fragments exactly as given, with no checks. Statements built before this
        /// call use whatever values were stored earlier.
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
            // alias "c" with "Id, Deleted, ConditionId" gives "c.Id, c.Deleted, c.ConditionId". A
            // separator without the space would leave the following column unprefixed.
            var s = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return s;
        }

        /// <summary>
        /// Builds "INSERT INTO" plus the quoted table plus InsertProperties, binds the 16 field
        /// parameters, and returns the key produced by the database.
        /// </summary>
        public static int Insert(ConditionAction objConditionAction)
        {
            var sql = "INSERT INTO " +
	        DBManager.IQC + TableName + DBManager.IQC +
                InsertProperties;
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;

                // Add parameters
                AddParameters(cmd, objConditionAction);
                // The Id of the passed object is overwritten with the value from ExecuteInsert, so
                // the caller's object carries the new key after the call. Any Id it had before is
                // never bound, because AddParameters skips Id.
                objConditionAction.Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(ConditionAction));
            }
            return objConditionAction.Id;
        }

        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery. A result of 0 means no row matched
        /// the object's Id.
        /// </summary>
        public static int Update(ConditionAction objConditionAction)
        {
            var sql = "UPDATE " +
		DBManager.IQC + TableName + DBManager.IQC +
                 " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                // The key is bound as par_Id ahead of the field parameters. Unlike the field
                // parameters, it is not passed through PrepareParameter.
                var parameter = cmd.CreateParameter();
                parameter.DbType = System.Data.DbType.Int32;
                parameter.ParameterName = "par_Id";
                parameter.Value = objConditionAction.Id;
                cmd.Parameters.Add(parameter);

                // Add parameters
                AddParameters(cmd, objConditionAction);
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null when no row matches the id. Otherwise it returns a new object filled by
        /// MapFromReader.
        /// </summary>
        public static ConditionAction Select(int id)
        {
            var sql = "SELECT " + SelectProperties + " FROM " +
	        DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                var parameter = cmd.CreateParameter();
                parameter.DbType = System.Data.DbType.Int32;
                parameter.ParameterName = "par_Id";
                parameter.Value = id;
                cmd.Parameters.Add(parameter);

                var objConditionAction = new ConditionAction();
                // SingleRow tells the provider only one row is needed. The primary-key clause is
                // expected to match at most one row anyway.
                using (var dbReader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    // Returning from inside the using blocks still disposes both the reader and
                    // the command.
                    if (dbReader.HasRows && dbReader.Read())
                        objConditionAction = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objConditionAction;
            }
        }

        public static List<ConditionAction> SelectAll(bool includeDeleted)
        {
            // Delegates with no cache clause and no extra parameters. With includeDeleted false,
            // the only filter is therefore Deleted equal to false.
            return SelectAll(includeDeleted, ((string)null));
        }

        /// <summary>
        /// The cache clause is appended before the Deleted filter, which is joined to it with
        /// "and". dbParams are bound whether or not a clause uses them.
        /// </summary>
        public static List<ConditionAction> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = default)
        {
            var sql = "SELECT " + SelectProperties + " FROM " +
	        DBManager.IQC + TableName + DBManager.IQC;
            // The clause is added as given. It must begin with its own "where", because the
            // Deleted filter below joins it with "and" whenever it is non-blank.
            if (cacheWhereClause is not null)
                sql += " " + cacheWhereClause;

            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // With clause "where ConditionId=1" and includeDeleted false, the text ends
                    // "where ConditionId=1 and Deleted=" followed by DbParamChar and "deleted". A
                    // null or whitespace-only clause gets " where Deleted=..." instead.
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    var deletedParameter = cmd.CreateParameter();
                    deletedParameter.ParameterName = "deleted";
                    deletedParameter.DbType = DbType.Boolean;
                    deletedParameter.Value = false;
                    // This filter parameter gets DbType.Boolean and goes through PrepareParameter,
                    // like every parameter bound from dbParams.
                    DBManager.dbHelper.PrepareParameter(ref deletedParameter);
                    cmd.Parameters.Add(deletedParameter);
                }

                // Each DbMapParameter becomes a command parameter with its name, type and value.
                // Names must match the placeholders in cacheWhereClause.
                if (dbParams != null && dbParams.Count>0)
                {
                    foreach (var p in dbParams)
                    {
                        var parameter = cmd.CreateParameter();
                        parameter.ParameterName = p.Name;
                        parameter.DbType = p.ParamType;
                        parameter.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        cmd.Parameters.Add(parameter);
                    }
                }

                cmd.CommandText = sql;
                var lstConditionActions = new List<ConditionAction>();
                using (var dbReader = cmd.ExecuteReader())
                {
                    // An empty result gives an empty list, never null. Rows are mapped in the
                    // order the reader returns them.
                    while (dbReader.HasRows && dbReader.Read())
                
                        lstConditionActions.Add(MapFromReader(dbReader));
                }
                return lstConditionActions;
            }
        }

        /// <summary>
        /// Passes zero for both limit and offset. How zero is treated is decided by
        /// AddOffsetLimitClauses.
        /// </summary>
        public static List<ConditionAction> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }


        /// <summary>
        /// The caller's where text is normalized by the helper, placed after the table name, and
        /// then wrapped with paging clauses.
        /// </summary>
        public static List<ConditionAction> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The text is passed through PrepareWhereClause before use, and the statement is built
            // from its result.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var sql = "SELECT " + SelectProperties + " FROM " +
	        DBManager.IQC + TableName + DBManager.IQC +
                 " " + sqlWhere;

            // Paging is added after the where clause, so any ordering the caller wants must
            // already be in sqlWhere.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                if (dbParams != null && dbParams.Count>0)
                {
                    foreach (var p in dbParams)
                    {
                        var parameter = cmd.CreateParameter();
                        parameter.ParameterName = p.Name;
                        parameter.DbType = p.ParamType;
                        parameter.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        cmd.Parameters.Add(parameter);
                    }
                }

                // Every row goes through MapFromReader, which reads columns by position 0 to 16.
                var lstConditionActions = new List<ConditionAction>();
                using (var dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                
                        lstConditionActions.Add(MapFromReader(dbReader));
                }
                return lstConditionActions;
            }
        }

        /// <summary>
        /// Passes zero for both limit and offset, leaving their meaning to AddOffsetLimitClauses.
        /// </summary>
        public static List<ConditionAction> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller supplies the whole statement. Its select list must still produce the 17
        /// columns in the order MapFromReader reads, or fields will be read from the wrong columns.
        /// </summary>
        public static List<ConditionAction> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // instead of parameter where clause, raw sql is obtained
            sql = DBManager.dbHelper.PrepareWhereClause(sql);
            // Paging clauses are added to the end of the caller's complete statement.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                if (dbParams != null && dbParams.Count>0)
                {
                    foreach (var p in dbParams)
                    {
                        var parameter = cmd.CreateParameter();
                        parameter.ParameterName = p.Name;
                        parameter.DbType = p.ParamType;
                        parameter.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        cmd.Parameters.Add(parameter);
                    }
                }

                var lstConditionActions = new List<ConditionAction>();
                using (var dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                
                        lstConditionActions.Add(MapFromReader(dbReader));
                }

                return lstConditionActions;
            }
        }

        /// <summary>
        /// Requests a limit of 1 at offset 0 and returns the first element, or null when nothing
        /// matches. Which row counts as first depends on any ordering in sqlWhere.
        /// </summary>
        public static ConditionAction SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            var lst = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (lst != null && lst.Count>0)
                return lst[0];
            return null;
        }

        /// <summary>
        /// Uses the same where handling as SlicedSelectAllWhere, without paging, and counts every
        /// matching row.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var sql = "SELECT count(*) FROM " +
	        DBManager.IQC + TableName + DBManager.IQC +
                 " " + sqlWhere;
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                if (dbParams != null && dbParams.Count>0)
                {
                    foreach (var p in dbParams)
                    {
                        var parameter = cmd.CreateParameter();
                        parameter.ParameterName = p.Name;
                        parameter.DbType = p.ParamType;
                        parameter.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        cmd.Parameters.Add(parameter);
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*).
                // It throws if that value exceeds the Int32 range.
                var rowsCount = Convert.ToInt32(cmd.ExecuteScalar());
                return rowsCount;
            }
        }

        /// <summary>
        /// Removes the row physically by Id, rather than setting the Deleted column that SelectAll
        /// filters on. Returns the number of rows removed.
        /// </summary>
        public static int Delete(ConditionAction objConditionAction)
        {
            var sql = "DELETE FROM " +
	        DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                var parameter = cmd.CreateParameter();
                parameter.DbType = System.Data.DbType.Int32;
                parameter.ParameterName = "par_Id";
                parameter.Value = objConditionAction.Id;
                cmd.Parameters.Add(parameter);
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every row matched by the prepared where text and returns the count. Parameter
        /// names in dbParams must match the placeholders in sqlWhere.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var sql = "DELETE FROM " +
	        DBManager.IQC + TableName + DBManager.IQC +
                 " " + sqlWhere;
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                // Add parameters
                if (dbParams != null && dbParams.Count>0)
                {
                    foreach (var p in dbParams)
                    {
                        var parameter = cmd.CreateParameter();
                        parameter.ParameterName = p.Name;
                        parameter.DbType = p.ParamType;
                        parameter.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        cmd.Parameters.Add(parameter);
                    }
                }

                // ExecuteNonQuery already returns an int, so the conversion leaves the value
                // unchanged.
                var rowAff = Convert.ToInt32(cmd.ExecuteNonQuery());
                return rowAff;
            }
        }


        /// <summary>
        /// Reads the current row by column position: 0 is Id, and 1 to 16 follow the pn_ order of
        /// AddParameters. A NULL column leaves that property at the value a new ConditionAction
        /// starts with.
        /// </summary>
        public static ConditionAction MapFromReader(System.Data.Common.DbDataReader dbReader)
        {
            var objConditionAction = new ConditionAction();
            if(!dbReader.IsDBNull(0)) objConditionAction.Id = dbReader.GetInt32(0);
            // Convert.ToBoolean accepts whatever type the provider returns for the flag column, so
            // an integer column also works: 0 becomes false and any other number true.
            if(!dbReader.IsDBNull(1)) objConditionAction.Deleted = System.Convert.ToBoolean(dbReader.GetValue(1));
            if(!dbReader.IsDBNull(2)) objConditionAction.ConditionId = dbReader.GetInt32(2);
            if(!dbReader.IsDBNull(3)) objConditionAction.ConditionResult = System.Convert.ToBoolean(dbReader.GetValue(3));
            if(!dbReader.IsDBNull(4)) objConditionAction.NewEventId = dbReader.GetInt32(4);
            if(!dbReader.IsDBNull(5)) objConditionAction.AccessFunction = dbReader.GetInt32(5);
            if(!dbReader.IsDBNull(6)) objConditionAction.MacroId = dbReader.GetInt32(6);
            if(!dbReader.IsDBNull(7)) objConditionAction.TargetPlaceId = dbReader.GetInt32(7);
            if(!dbReader.IsDBNull(8)) objConditionAction.RequireConfirmation = System.Convert.ToBoolean(dbReader.GetValue(8));
            if(!dbReader.IsDBNull(9)) objConditionAction.BlockUser = System.Convert.ToBoolean(dbReader.GetValue(9));
            if(!dbReader.IsDBNull(10)) objConditionAction.UnblockUser = System.Convert.ToBoolean(dbReader.GetValue(10));
            if(!dbReader.IsDBNull(11)) objConditionAction.BlockLocaly = System.Convert.ToBoolean(dbReader.GetValue(11));
            if(!dbReader.IsDBNull(12)) objConditionAction.CounterId = dbReader.GetInt32(12);
            // GetString requires a text column here. NULL is already handled by the IsDBNull test.
            if(!dbReader.IsDBNull(13)) objConditionAction.CounterOperand = dbReader.GetString(13);
            if(!dbReader.IsDBNull(14)) objConditionAction.ActionKeyword = dbReader.GetString(14);
            if(!dbReader.IsDBNull(15)) objConditionAction.AddCounterToActionString = System.Convert.ToBoolean(dbReader.GetValue(15));
            if(!dbReader.IsDBNull(16)) objConditionAction.FunctionGroupId = dbReader.GetInt32(16);
            return objConditionAction;
        }

        /// <summary>
        /// Binds the 16 non-key fields as p1_Deleted to p16_FunctionGroupId. The number in each
        /// name matches the field's reader ordinal in MapFromReader. Id is not bound here, so
        /// Insert lets the database assign it and Update binds it separately as par_Id.
        /// </summary>
        public static void AddParameters(FentevoCommand command, ConditionAction objConditionAction)
        {
            // Every flag parameter uses DBManager.DbBoolType, while the Deleted filter in
            // SelectAll uses DbType.Boolean.
            var p1_Deleted = command.CreateParameter();
            p1_Deleted.ParameterName = "p1_Deleted";
            p1_Deleted.DbType = DBManager.DbBoolType;
            p1_Deleted.Value = objConditionAction.Deleted;
            DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
            command.Parameters.Add(p1_Deleted);
            var p2_ConditionId = command.CreateParameter();
            p2_ConditionId.ParameterName = "p2_ConditionId";
            p2_ConditionId.DbType = System.Data.DbType.Int32;
            p2_ConditionId.Value = objConditionAction.ConditionId;
            DBManager.dbHelper.PrepareParameter(ref p2_ConditionId);
            command.Parameters.Add(p2_ConditionId);
            var p3_ConditionResult = command.CreateParameter();
            p3_ConditionResult.ParameterName = "p3_ConditionResult";
            p3_ConditionResult.DbType = DBManager.DbBoolType;
            p3_ConditionResult.Value = objConditionAction.ConditionResult;
            DBManager.dbHelper.PrepareParameter(ref p3_ConditionResult);
            command.Parameters.Add(p3_ConditionResult);
            var p4_NewEventId = command.CreateParameter();
            p4_NewEventId.ParameterName = "p4_NewEventId";
            p4_NewEventId.DbType = System.Data.DbType.Int32;
            p4_NewEventId.Value = objConditionAction.NewEventId;
            DBManager.dbHelper.PrepareParameter(ref p4_NewEventId);
            command.Parameters.Add(p4_NewEventId);
            var p5_AccessFunction = command.CreateParameter();
            p5_AccessFunction.ParameterName = "p5_AccessFunction";
            p5_AccessFunction.DbType = System.Data.DbType.Int32;
            p5_AccessFunction.Value = objConditionAction.AccessFunction;
            DBManager.dbHelper.PrepareParameter(ref p5_AccessFunction);
            command.Parameters.Add(p5_AccessFunction);
            var p6_MacroId = command.CreateParameter();
            p6_MacroId.ParameterName = "p6_MacroId";
            p6_MacroId.DbType = System.Data.DbType.Int32;
            p6_MacroId.Value = objConditionAction.MacroId;
            DBManager.dbHelper.PrepareParameter(ref p6_MacroId);
            command.Parameters.Add(p6_MacroId);
            var p7_TargetPlaceId = command.CreateParameter();
            p7_TargetPlaceId.ParameterName = "p7_TargetPlaceId";
            p7_TargetPlaceId.DbType = System.Data.DbType.Int32;
            p7_TargetPlaceId.Value = objConditionAction.TargetPlaceId;
            DBManager.dbHelper.PrepareParameter(ref p7_TargetPlaceId);
            command.Parameters.Add(p7_TargetPlaceId);
            var p8_RequireConfirmation = command.CreateParameter();
            p8_RequireConfirmation.ParameterName = "p8_RequireConfirmation";
            p8_RequireConfirmation.DbType = DBManager.DbBoolType;
            p8_RequireConfirmation.Value = objConditionAction.RequireConfirmation;
            DBManager.dbHelper.PrepareParameter(ref p8_RequireConfirmation);
            command.Parameters.Add(p8_RequireConfirmation);
            var p9_BlockUser = command.CreateParameter();
            p9_BlockUser.ParameterName = "p9_BlockUser";
            p9_BlockUser.DbType = DBManager.DbBoolType;
            p9_BlockUser.Value = objConditionAction.BlockUser;
            DBManager.dbHelper.PrepareParameter(ref p9_BlockUser);
            command.Parameters.Add(p9_BlockUser);
            var p10_UnblockUser = command.CreateParameter();
            p10_UnblockUser.ParameterName = "p10_UnblockUser";
            p10_UnblockUser.DbType = DBManager.DbBoolType;
            p10_UnblockUser.Value = objConditionAction.UnblockUser;
            DBManager.dbHelper.PrepareParameter(ref p10_UnblockUser);
            command.Parameters.Add(p10_UnblockUser);
            var p11_BlockLocaly = command.CreateParameter();
            p11_BlockLocaly.ParameterName = "p11_BlockLocaly";
            p11_BlockLocaly.DbType = DBManager.DbBoolType;
            p11_BlockLocaly.Value = objConditionAction.BlockLocaly;
            DBManager.dbHelper.PrepareParameter(ref p11_BlockLocaly);
            command.Parameters.Add(p11_BlockLocaly);
            var p12_CounterId = command.CreateParameter();
            p12_CounterId.ParameterName = "p12_CounterId";
            p12_CounterId.DbType = System.Data.DbType.Int32;
            p12_CounterId.Value = objConditionAction.CounterId;
            DBManager.dbHelper.PrepareParameter(ref p12_CounterId);
            command.Parameters.Add(p12_CounterId);
            var p13_CounterOperand = command.CreateParameter();
            p13_CounterOperand.ParameterName = "p13_CounterOperand";
            p13_CounterOperand.DbType = System.Data.DbType.String;
            // A null reference would not be sent as SQL NULL by ADO.NET, so DBNull.Value is bound
            // explicitly for a missing string.
            if(objConditionAction.CounterOperand != null)
            p13_CounterOperand.Value = objConditionAction.CounterOperand;
            else
            p13_CounterOperand.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p13_CounterOperand);
            command.Parameters.Add(p13_CounterOperand);
            var p14_ActionKeyword = command.CreateParameter();
            p14_ActionKeyword.ParameterName = "p14_ActionKeyword";
            p14_ActionKeyword.DbType = System.Data.DbType.String;
            // Same null handling as p13_CounterOperand. An empty string is still bound as an empty
            // string, not as NULL.
            if(objConditionAction.ActionKeyword != null)
            p14_ActionKeyword.Value = objConditionAction.ActionKeyword;
            else
            p14_ActionKeyword.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p14_ActionKeyword);
            command.Parameters.Add(p14_ActionKeyword);
            var p15_AddCounterToActionString = command.CreateParameter();
            p15_AddCounterToActionString.ParameterName = "p15_AddCounterToActionString";
            p15_AddCounterToActionString.DbType = DBManager.DbBoolType;
            p15_AddCounterToActionString.Value = objConditionAction.AddCounterToActionString;
            DBManager.dbHelper.PrepareParameter(ref p15_AddCounterToActionString);
            command.Parameters.Add(p15_AddCounterToActionString);
            // The last parameter, p16. A field added to ConditionAction needs a matching parameter
            // here, a column in the SQL fragments, and a read in MapFromReader at the next
            // ordinal.
            var p16_FunctionGroupId = command.CreateParameter();
            p16_FunctionGroupId.ParameterName = "p16_FunctionGroupId";
            p16_FunctionGroupId.DbType = System.Data.DbType.Int32;
            p16_FunctionGroupId.Value = objConditionAction.FunctionGroupId;
            DBManager.dbHelper.PrepareParameter(ref p16_FunctionGroupId);
            command.Parameters.Add(p16_FunctionGroupId);
        }
	}
}
