/*
 * Persists LunchMenuGroup rows holding Id, PlaceId, IntervalId and MenuTypeId, following the same
 * scheme as LunchGuestMap. Five static fragments set once through SetSQLs feed every command,
 * values travel as parameters, and each result row passes through MapFromReader. Unlike
 * LunchGuestMap.SelectAll, SelectAll here applies no deleted-row filter and appends its optional
 * clause exactly as given. Writes bind the three reference ids through AddParameters, while the
 * key is bound separately as par_Id only by Update, Select and Delete.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;


namespace Fentevo.DomainMaps
{
    public class LunchMenuGroupMap
    {
        #region SQL Commands
        /// <summary>
        /// Appended straight after the quoted table name on insert. It can refer only to
        /// p1_PlaceId, p2_IntervalId and p3_MenuTypeId, the sole parameters Insert binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// The order of this list fixes the ordinals MapFromReader reads: Id, PlaceId, IntervalId
        /// and MenuTypeId, in that sequence from column 0.
        /// </summary>
        public static string SelectProperties {get; private set; } = string.Empty;
        /// <summary>
        /// Follows " SET " in Update with no separator before PrimaryKeyWhereClause, so the key
        /// clause has to begin with its own space.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Wrapped in DBManager.IQC on both sides in every command, so the name is given here
        /// without quoting.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// The fields are static, so one call configures this map for the whole process. A later
        /// call swaps all five fragments for every command built afterwards.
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
            // For example, "Id, PlaceId, IntervalId, MenuTypeId" with alias "mg" yields "mg.Id,
            // mg.PlaceId, mg.IntervalId, mg.MenuTypeId", ready for a joined query.
            string sqlSelectProperties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sqlSelectProperties;
        }
        #endregion


        /// <summary>
        /// The key from ExecuteInsert is stored in objLunchMenuGroup.Id before being returned, so a
        /// caller holding the object sees the new key without using the return value.
        /// </summary>
        public static int Insert(LunchMenuGroup objLunchMenuGroup)
        {
            var insertCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = insertCommand;
                AddParameters(command, objLunchMenuGroup); //add Lunch Menu Group to the command object
                objLunchMenuGroup.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(LunchMenuGroup));
            }
            return objLunchMenuGroup.Id;
        }

        /// <summary>
        /// Binds par_Id first to pick the row, then the three reference ids through AddParameters.
        /// It returns how many rows ExecuteNonQuery reports as changed.
        /// </summary>
        public static int Update(LunchMenuGroup objLunchMenuGroup)
        {
            var updateCommand = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = updateCommand;
                var param_Id = command.CreateParameter();
                param_Id.DbType = System.Data.DbType.Int32;
                param_Id.ParameterName = "par_" + "Id";
                param_Id.Value = objLunchMenuGroup.Id;
                command.Parameters.Add(param_Id);
                AddParameters(command, objLunchMenuGroup); //add Lunch Menu Group to the command object
                return command.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Reads at most one row and returns null on no match, never an empty group. The object
        /// created before reading is overwritten by the mapped row.
        /// </summary>
        public static LunchMenuGroup? Select(int id)
        {
            var selectCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectCommand;
                var param_id = command.CreateParameter();
                param_id.DbType = System.Data.DbType.Int32;
                param_id.ParameterName = "par_" + "Id";
                param_id.Value = id;
                command.Parameters.Add(param_id);
                LunchMenuGroup res = new LunchMenuGroup();
                using (DbDataReader dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        res = MapFromReader(dbReader);
                    else
                        return null;
                }
                return res;
            }
        }


        /// <summary>
        /// Equivalent to SelectAll with no clause and no parameters.
        /// </summary>
        public static List<LunchMenuGroup> SelectAll()
        {
            return SelectAll(null, null);
        }


        public static List<LunchMenuGroup> SelectAll(string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
        {
            string selectCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // The clause gets only a leading space and no keyword, so the caller's text must
            // contain its own WHERE. An empty string adds just the space and returns every row.
            if (cacheWhereClause != null)
                selectCommand += " " + cacheWhereClause;

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                command.CommandText = selectCommand;
                List<LunchMenuGroup> res = new List<LunchMenuGroup>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // No rows leaves the list empty; the method never returns null.
                    while (dbReader.HasRows && dbReader.Read())
                        res.Add(MapFromReader(dbReader));
                }
                return res;
            }
        }


        public static List<LunchMenuGroup> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<LunchMenuGroup> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            // The steps run in this order: prepare the clause, append it, let
            // AddOffsetLimitClauses add the slice, bind dbParams, then map every row read.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var selectCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            
            selectCommand = DBManager.dbHelper.AddOffsetLimitClauses(selectCommand, limit, offset); 
            
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                List<LunchMenuGroup> res = new List<LunchMenuGroup>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        res.Add(MapFromReader(dbReader));
                }
                return res;
            }
        }


        public static List<LunchMenuGroup> SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }


        public static List<LunchMenuGroup> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            // Here the caller writes the full statement, which still passes through both helper
            // rewrites. Its columns must match the four ordinals MapFromReader expects.
            string selectCommand = sql;
            
            selectCommand = DBManager.dbHelper.PrepareWhereClause(selectCommand);
            selectCommand = DBManager.dbHelper.AddOffsetLimitClauses(selectCommand, limit, offset); 

            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                List<LunchMenuGroup> res = new List<LunchMenuGroup>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        res.Add(MapFromReader(dbReader));
                }
                return res;
            }
        }


        public static LunchMenuGroup? SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // Limit 1 with offset 0 keeps the query to one row, and an empty result gives null.
            var l = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (l != null && l.Count > 0)
            {
                return l[0];
            }
            return null;
        }


        public static int Count(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var cntCommand = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cntCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                // ExecuteScalar's value is narrowed to int by Convert.ToInt32, whatever numeric
                // type the provider returns.
                var num = Convert.ToInt32(command.ExecuteScalar());
                return num;
            }
        }


        /// <summary>
        /// Reads only Id from the object and ignores the other properties when picking the row.
        /// </summary>
        public static int Delete(LunchMenuGroup objLunchMenuGroup)
        {
            var deleteCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = deleteCommand;
                var param = command.CreateParameter();
                param.DbType = System.Data.DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objLunchMenuGroup.Id;
                command.Parameters.Add(param);
                return command.ExecuteNonQuery();
            }
        }


        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // The prepared sqlWhere alone decides which rows are removed. The result is
            // ExecuteNonQuery's count.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            var deleteCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = deleteCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                var num = Convert.ToInt32(command.ExecuteNonQuery());
                return num;
            }
        }


        /// <summary>
        /// Maps ordinals 0 to 3 onto Id, PlaceId, IntervalId and MenuTypeId, each read with
        /// GetInt32. A NULL column skips its assignment, so the property keeps the default from the
        /// LunchMenuGroup constructor.
        /// </summary>
        public static LunchMenuGroup MapFromReader(DbDataReader dbReader)
        {
            LunchMenuGroup obj = new LunchMenuGroup();
            if (!dbReader.IsDBNull(0)) obj.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) obj.PlaceId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) obj.IntervalId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) obj.MenuTypeId = dbReader.GetInt32(3);
            return obj;
        }


        /// <summary>
        /// Adds three Int32 parameters, p1_PlaceId, p2_IntervalId and p3_MenuTypeId, each passed
        /// through PrepareParameter. Id is not bound here, so Insert never sends an Id and Update
        /// leaves the key unchanged.
        /// </summary>
        public static void AddParameters(FentevoCommand command, LunchMenuGroup objLunchMenuGroup)
        {
            var param_p1_PlaceId = command.CreateParameter();
            param_p1_PlaceId.ParameterName = "p1_" + "PlaceId";
            param_p1_PlaceId.DbType = System.Data.DbType.Int32;
            param_p1_PlaceId.Value = objLunchMenuGroup.PlaceId;
            DBManager.dbHelper.PrepareParameter(ref param_p1_PlaceId);
            command.Parameters.Add(param_p1_PlaceId);
            var param_p2_IntervalId = command.CreateParameter();
            param_p2_IntervalId.ParameterName = "p2_" + "IntervalId";
            param_p2_IntervalId.DbType = System.Data.DbType.Int32;
            param_p2_IntervalId.Value = objLunchMenuGroup.IntervalId;
            DBManager.dbHelper.PrepareParameter(ref param_p2_IntervalId);
            command.Parameters.Add(param_p2_IntervalId);
            var param_p3_MenuTypeId = command.CreateParameter();
            param_p3_MenuTypeId.ParameterName = "p3_" + "MenuTypeId";
            param_p3_MenuTypeId.DbType = System.Data.DbType.Int32;
            param_p3_MenuTypeId.Value = objLunchMenuGroup.MenuTypeId;
            DBManager.dbHelper.PrepareParameter(ref param_p3_MenuTypeId);
            command.Parameters.Add(param_p3_MenuTypeId);
        }
    }
}
