/*
 * Builds SQL for one table from text fragments injected through SetSQLs, runs it through commands
 * created by DBManager.dbHelper, and turns each result row into a SmartRoutineControl by column
 * position. Every query concatenates the static fragments, which start out empty, so SetSQLs has
 * to run before any other member is used. Writes bind entity fields through AddParameters, and
 * every read funnels its rows into MapFromReader. The SelectAllWhere and SelectAllCustom overloads
 * delegate to their Sliced counterparts with a limit and offset of zero, and SelectOneWhere asks
 * SlicedSelectAllWhere for one row. All state is static and shared by every caller in the process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Fentevo.DomainMapper;
using Fentevo.DAL;
using Fentevo.Domain.Shared;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Data access class for objSmartRoutineControl objects.
    /// </summary>
    public class SmartRoutineControlMap
    {
        /// <summary>
        /// Appended directly after the closing quote of the table name in Insert, with no space
        /// added. It must therefore supply its own leading space, the column list and a VALUES part
        /// that uses the p1_ to p8_ parameter names that AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Its column order must match the fixed positions 0 to 8 read by MapFromReader, because
        /// rows are mapped by index and not by name. It can be read from outside the class, but
        /// only SetSQLs can change it.
        /// </summary>
        public static string SelectProperties { get; private set; }  = string.Empty;
        
        /// <summary>
        /// Placed right after " SET " in Update and followed directly by PrimaryKeyWhereClause. Its
        /// placeholders must use the same p1_ to p8_ names that AddParameters creates.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Update, Select and Delete append this with no separating space, so it must begin with
        /// its own space. Each of those methods binds only a parameter named par_Id, so the clause
        /// has to reference that name.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Every statement wraps this name in DBManager.IQC on both sides, so it should be given
        /// without quote characters.
        /// </summary>
        protected static string TableName = string.Empty;
    
        /// <summary>
        /// Prepares property string representations, to be used in SQL operations
        /// </summary>
        /// <param name="insert"></param>
        /// <param name="select"></param>
        /// <param name="update"></param>
        /// <param name="primaryKeyWhereClause"></param>
        /// <param name="tableName"></param>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            // These assignments replace the fragments for every later call from any caller.
            // Calling SetSQLs again retargets the whole map.
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause=primaryKeyWhereClause;
            TableName = tableName;
         }
    
    
        /// <summary>
        /// Returns an object propery string representation, using a given table alias
        /// </summary>
        /// <param name="alias"></param>
        /// <returns></returns>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Only separators written exactly as ", " receive the prefix. For example,
            // SelectProperties "Id, Deleted, RoutineId" with alias "t" gives "t.Id, t.Deleted,
            // t.RoutineId". A column after a bare comma or a line break would stay unprefixed, and
            // an empty SelectProperties yields just "t.".
            string propertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return propertiesWithAlias;
        }

        /// <summary>
        /// Inserts an object in its table.
        /// </summary>
        /// <param name="objSmartRoutineControl"></param>
        /// <returns>The id of the inserted object</returns>
        public static int Insert(SmartRoutineControl objSmartRoutineControl)
        {
            // InsertProperties supplies everything after the quoted table name, including its
            // values placeholders.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using(FentevoCommand objCommand = DBManager.dbHelper.CreateCommand())
            {
                objCommand.CommandText = sql;
                // Adds the eight field parameters p1_ to p8_. No Id parameter is added, because
                // the database supplies the new key.
                AddParameters(objCommand, objSmartRoutineControl);
                //execute query in database and return the new id.
                objSmartRoutineControl.Id = DBManager.dbHelper.ExecuteInsert(objCommand, typeof(SmartRoutineControl));
            }
            // ExecuteInsert's result has already been written onto the caller's object, so the
            // argument comes back carrying its new Id as well as returning it.
            return objSmartRoutineControl.Id;
        }

        /// <summary>
        /// Updates an object, in its table, filtering by id.
        /// </summary>
        /// <param name="objSmartRoutineControl"></param>
        public static int Update(SmartRoutineControl objSmartRoutineControl)
        {
            // The statement is UPDATE, the quoted table, " SET ", UpdateProperties and then
            // PrimaryKeyWhereClause, with no space added between the last two fragments.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using(FentevoCommand objCommand = DBManager.dbHelper.CreateCommand())
            {
                objCommand.CommandText = sql;
                // par_Id is created here by hand and is not passed through PrepareParameter,
                // unlike the field parameters that AddParameters adds next.
                DbParameter idParameter = objCommand.CreateParameter();
                idParameter.DbType = DbType.Int32;
                idParameter.ParameterName = "par_Id";
                idParameter.Value = objSmartRoutineControl.Id;
                objCommand.Parameters.Add(idParameter);
                AddParameters(objCommand, objSmartRoutineControl);
                // Returns the affected row count, which is 0 when no row has this Id. Nothing is
                // thrown in that case.
                return objCommand.ExecuteNonQuery();
            }
        }
    
		/// <summary>
		/// Selects one object from its table in database.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
        public static SmartRoutineControl Select(int id)
        {
            // Filters by primary key through PrimaryKeyWhereClause. No Deleted filter is applied,
            // so a soft-deleted row is still returned.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using(FentevoCommand objCommand = DBManager.dbHelper.CreateCommand())
            {
                objCommand.CommandText = sql;
                DbParameter idParameter = objCommand.CreateParameter();
                idParameter.DbType = DbType.Int32;
                idParameter.ParameterName = "par_Id";
                idParameter.Value = id;
                objCommand.Parameters.Add(idParameter);

                // This placeholder object is replaced by MapFromReader when a row exists. It is
                // never returned for a missing row, because that branch returns null.
                SmartRoutineControl objSmartRoutineControl = new SmartRoutineControl();
                // SingleRow tells the provider that at most one row is expected for the key
                // lookup.
                using (DbDataReader reader = objCommand.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // A missing Id gives null rather than an empty object, so callers must check
                    // the result.
                    if (reader.HasRows && reader.Read())
			            objSmartRoutineControl = MapFromReader(reader);
                    else
                        return null;
                }
                return objSmartRoutineControl;
            }
        }

		#region documented
		/// <summary>
		/// Selects all objects from its table in database.
		/// </summary>
		/// <param name="includeDeleted"></param>
		/// <returns></returns>
		#endregion
        public static List<SmartRoutineControl> SelectAll(bool includeDeleted)
        {
			// The null clause makes the three-argument overload run with no extra filter and no
			// extra parameters.
			return SelectAll(includeDeleted, null);
        }

        /// <summary>
        /// Selects all objects from its table in database, optionally with an extra clause and parameters.
        /// </summary>
        /// <param name="includeDeleted"></param>
        /// <param name="cacheWhereClause"></param>
        /// <param name="dbParams"></param>
        /// <returns></returns>
        public static List<SmartRoutineControl> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            // No space separates the closing quote from the optional clause added next, so that
            // clause gets a leading space.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            // cacheWhereClause is appended verbatim. It must therefore be a complete clause
            // starting with "where", because the Deleted filter below is joined to it with " and".
            if (cacheWhereClause != null)
                sql = sql + " " + cacheWhereClause;

            using (FentevoCommand objCommand = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // " where" is chosen when the clause is null, empty or whitespace, and " and"
                    // otherwise. For example, the clause "where RoutineId=x" becomes "... where
                    // RoutineId=x and Deleted=" followed by DbParamChar and "deleted".
                    sql = sql + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";

                    // The bound value is always false, so with includeDeleted false only rows not
                    // flagged as deleted are returned.
                    DbParameter delParameter = objCommand.CreateParameter();
                    delParameter.ParameterName = "deleted";
                    delParameter.DbType = System.Data.DbType.Boolean;
                    delParameter.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref delParameter);
                    objCommand.Parameters.Add(delParameter);
                }

                // The caller's parameters are added after the deleted parameter. Their names must
                // match the placeholders written into cacheWhereClause.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter pTmp = objCommand.CreateParameter();
                        pTmp.ParameterName = dbMapParameter.Name;
                        pTmp.DbType = dbMapParameter.ParamType;
                        pTmp.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref pTmp);
                        objCommand.Parameters.Add(pTmp);
                    }
                }

                // CommandText is assigned only now, because the Deleted filter may still have been
                // appended to sql above.
                objCommand.CommandText = sql;
                List<SmartRoutineControl> objSmartRoutineControlList = new List<SmartRoutineControl>();
                using (DbDataReader reader = objCommand.ExecuteReader())
                {
                    // An empty result set yields an empty list, never null.
                    while (reader.HasRows && reader.Read())
                        objSmartRoutineControlList.Add(MapFromReader(reader));
                }
                return objSmartRoutineControlList;
            }
        }

        /// <summary>
        /// Selects all objects from database with a where clause.
        /// </summary>
        /// <param name="sqlWhere"></param>
        /// <returns></returns>
        public static List<SmartRoutineControl> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
			//Limit of zero = no limit
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }


        /// <summary>
        /// Selects all objects from database with a where clause.
        /// </summary>
        /// <param name="sqlWhere"></param>
        /// <returns></returns>
        public static List<SmartRoutineControl> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's where text goes through PrepareWhereClause before being appended after
            // the table name with a single space.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // The limit and offset are passed on unchanged to AddOffsetLimitClauses.
            // SelectAllWhere passes 0 and 0, and SelectOneWhere passes 1 and 0.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand objCommand = DBManager.dbHelper.CreateCommand())
            {
                objCommand.CommandText = sql;
                // Every DbMapParameter becomes a provider parameter with the given name, type and
                // value, and is passed through PrepareParameter. Names must match the placeholders
                // in sqlWhere.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter pTmp = objCommand.CreateParameter();
                        pTmp.ParameterName = dbMapParameter.Name;
                        pTmp.DbType = dbMapParameter.ParamType;
                        pTmp.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref pTmp);
                        objCommand.Parameters.Add(pTmp);
                    }
                }
                // Unlike SelectAll, no Deleted filter is added here, so soft-deleted rows appear
                // unless sqlWhere excludes them.
                List<SmartRoutineControl> objSmartRoutineControlList = new List<SmartRoutineControl>();
                using (DbDataReader reader = objCommand.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        objSmartRoutineControlList.Add(MapFromReader(reader));
                }
                return objSmartRoutineControlList;
            }
        }

        /// <summary>
        /// Executes arbitrary SQL and returns a list of SmartRoutineControl objects.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static List<SmartRoutineControl> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            //Limit of zero = no limit
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Executes arbitrary SQL, limited and offset, and returns a list of SmartRoutineControl objects.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static List<SmartRoutineControl> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller supplies the whole statement, which goes through PrepareWhereClause just
            // like the where-only variants. Its selected columns must follow MapFromReader's
            // positions 0 to 8, or values will land in the wrong properties.
            sql = DBManager.dbHelper.PrepareWhereClause(sql);
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand objCommand = DBManager.dbHelper.CreateCommand())
            {
                objCommand.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter pTmp = objCommand.CreateParameter();
                        pTmp.ParameterName = dbMapParameter.Name;
                        pTmp.DbType = dbMapParameter.ParamType;
                        pTmp.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref pTmp);
                        objCommand.Parameters.Add(pTmp);
                    }
                }
                // Every row of the custom statement is mapped into a SmartRoutineControl, whatever
                // table it came from.
                List<SmartRoutineControl> objSmartRoutineControlList = new List<SmartRoutineControl>();
                using (DbDataReader reader = objCommand.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        objSmartRoutineControlList.Add(MapFromReader(reader));
                }
                return objSmartRoutineControlList;
            }
        }


        /// <summary>
        /// Selects one objects from database with a where clause.
        /// </summary>
        /// <param name="sqlWhere"></param>
        /// <returns></returns>
        public static SmartRoutineControl SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests at most one row at offset 0. Which row comes first depends on any ordering
            // written into sqlWhere.
            List<SmartRoutineControl> objSmartRoutineControlList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            // Returns the first mapped row, or null when nothing matched.
            if (objSmartRoutineControlList != null && objSmartRoutineControlList.Count > 0)
                return objSmartRoutineControlList[0];
            return null;
        }

        /// <summary>
        /// Counts all objects from database with a where clause.
        /// </summary>
        /// <param name="sqlWhere"></param>
        /// <returns></returns>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Counts rows matching the prepared where text. No Deleted filter is added, so
            // soft-deleted rows are counted unless sqlWhere excludes them.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand objCommand = DBManager.dbHelper.CreateCommand())
            {
                objCommand.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter pTmp = objCommand.CreateParameter();
                        pTmp.ParameterName = dbMapParameter.Name;
                        pTmp.DbType = dbMapParameter.ParamType;
                        pTmp.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref pTmp);
                        objCommand.Parameters.Add(pTmp);
                    }
                }
                // Convert.ToInt32 accepts the scalar whether the provider returns a 32-bit or
                // 64-bit count. A count above int.MaxValue would throw an OverflowException.
                int size = Convert.ToInt32(objCommand.ExecuteScalar());
                return size;
            }
        }
    
        /// <summary>
        /// Delete object from database.
        /// </summary>
        /// <param name="objSmartRoutineControl"></param>
        public static int Delete(SmartRoutineControl objSmartRoutineControl)
        {
            // Physically removes the row instead of setting Deleted. Only the object's Id is used
            // to find it.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using(FentevoCommand objCommand = DBManager.dbHelper.CreateCommand())
            {
                objCommand.CommandText = sql;
                DbParameter idParameter = objCommand.CreateParameter();
                idParameter.DbType = DbType.Int32;
                idParameter.ParameterName = "par_Id";
                idParameter.Value = objSmartRoutineControl.Id;
                objCommand.Parameters.Add(idParameter);
                // Returns the number of rows removed, which is 0 when the Id is not found.
                return objCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Delete objects from database using a where clause.
        /// </summary>
        /// <param name="sqlWhere"></param>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // The where text is prepared the same way as in SlicedSelectAllWhere. Whatever
            // PrepareWhereClause returns is the only filter on the delete.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand objCommand = DBManager.dbHelper.CreateCommand())
            {
                objCommand.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbMapParameter in dbParams)
                    {
                        DbParameter pTmp = objCommand.CreateParameter();
                        pTmp.ParameterName = dbMapParameter.Name;
                        pTmp.DbType = dbMapParameter.ParamType;
                        pTmp.Value = dbMapParameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref pTmp);
                        objCommand.Parameters.Add(pTmp);
                    }
                }
                // ExecuteNonQuery already returns an int, so the conversion leaves the affected
                // row count unchanged.
                var value = Convert.ToInt32(objCommand.ExecuteNonQuery());
                return value;
            }
        }

        /// <summary>
        /// Converts a <see cref="DbDataReader"/> into a <see cref="SmartRoutineControl"/>
        /// </summary>
        /// <param name="dbReader"></param>
        /// <returns>A <see cref="SmartRoutineControl"/></returns>
        public static SmartRoutineControl MapFromReader(DbDataReader dbReader)
        {
            // Columns are read by position, not by name. Any column that is DB null leaves the
            // property at the default of a freshly constructed object.
            SmartRoutineControl objSmartRoutineControl = new SmartRoutineControl();

			if (!dbReader.IsDBNull(0))
                objSmartRoutineControl.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objSmartRoutineControl.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2))
                objSmartRoutineControl.RoutineId = dbReader.GetInt32(2);
			if (!dbReader.IsDBNull(3))
                objSmartRoutineControl.SmartDeviceControlId = dbReader.GetInt32(3);
			if (!dbReader.IsDBNull(4))
                objSmartRoutineControl.Action = (PelmeRia.MacroActionTypes)dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5))
                objSmartRoutineControl.Time = dbReader.GetInt32(5);
            if (!dbReader.IsDBNull(6))
                objSmartRoutineControl.Delay = dbReader.GetInt32(6);
			if (!dbReader.IsDBNull(7))
                objSmartRoutineControl.RoutineIdToExecute = dbReader.GetInt32(7);
            if (!dbReader.IsDBNull(8))
                objSmartRoutineControl.Position = dbReader.GetInt32(8);
            return objSmartRoutineControl;
        }

        /// <summary>
        /// Creates a <see cref="DbParameter"/> of each property in the given <see cref="SmartRoutineControl"/> and adds it to the given <see cref="DbCommand"/>
        /// </summary>
        /// <param name="command"></param>
        /// <param name="objSmartRoutineControl"></param>
        public static void AddParameters(FentevoCommand command, SmartRoutineControl objSmartRoutineControl)
        {
            // Parameter names p1_ to p8_ must match the placeholders in InsertProperties and
            // UpdateProperties. Id is not bound here, because Update and Delete add par_Id
            // themselves and Insert receives the Id from ExecuteInsert.
            DbParameter objp1_Deleted = command.CreateParameter();
            objp1_Deleted.ParameterName = "p1_Deleted";
            // Deleted uses DBManager.DbBoolType here, whereas SelectAll types its deleted filter
            // as DbType.Boolean.
            objp1_Deleted.DbType = DBManager.DbBoolType;
            objp1_Deleted.Value = objSmartRoutineControl.Deleted;
            DBManager.dbHelper.PrepareParameter(ref objp1_Deleted);
            command.Parameters.Add(objp1_Deleted);
            DbParameter objp2_RoutineId = command.CreateParameter();
            objp2_RoutineId.ParameterName = "p2_RoutineId";
            objp2_RoutineId.DbType = System.Data.DbType.Int32;
            objp2_RoutineId.Value = objSmartRoutineControl.RoutineId;
            DBManager.dbHelper.PrepareParameter(ref objp2_RoutineId);
            command.Parameters.Add(objp2_RoutineId);
            DbParameter objp3_SmartDeviceControlId = command.CreateParameter();
            objp3_SmartDeviceControlId.ParameterName = "p3_SmartDeviceControlId";
            objp3_SmartDeviceControlId.DbType = System.Data.DbType.Int32;
            // A missing value is sent as DBNull.Value, so the column is stored as SQL NULL and
            // later read back as an unset value by MapFromReader.
            if (objSmartRoutineControl.SmartDeviceControlId.HasValue)
                objp3_SmartDeviceControlId.Value = objSmartRoutineControl.SmartDeviceControlId;
            else
                objp3_SmartDeviceControlId.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objp3_SmartDeviceControlId);
            command.Parameters.Add(objp3_SmartDeviceControlId);
            DbParameter objp4_Action = command.CreateParameter();
            objp4_Action.ParameterName = "p4_Action";
            objp4_Action.DbType = System.Data.DbType.Int32;
            // The enum is written as its integer value, which is the same form MapFromReader casts
            // back from column 4.
            objp4_Action.Value = (int)objSmartRoutineControl.Action;
            DBManager.dbHelper.PrepareParameter(ref objp4_Action);
            command.Parameters.Add(objp4_Action);
            DbParameter objp5_Time = command.CreateParameter();
            objp5_Time.ParameterName = "p5_Time";
            objp5_Time.DbType = System.Data.DbType.Int32;
            objp5_Time.Value = objSmartRoutineControl.Time;
            DBManager.dbHelper.PrepareParameter(ref objp5_Time);
            command.Parameters.Add(objp5_Time);
            DbParameter objp6_Delay = command.CreateParameter();
            objp6_Delay.ParameterName = "p6_Delay";
            objp6_Delay.DbType = System.Data.DbType.Int32;
            objp6_Delay.Value = objSmartRoutineControl.Delay;
            DBManager.dbHelper.PrepareParameter(ref objp6_Delay);
            command.Parameters.Add(objp6_Delay);
            DbParameter objp7_RoutineIdToExecute = command.CreateParameter();
            objp7_RoutineIdToExecute.ParameterName = "p7_RoutineIdToExecute";
            objp7_RoutineIdToExecute.DbType = System.Data.DbType.Int32;
            // A null RoutineIdToExecute is bound as DBNull.Value rather than as a default integer.
            if (objSmartRoutineControl.RoutineIdToExecute.HasValue)
                objp7_RoutineIdToExecute.Value = objSmartRoutineControl.RoutineIdToExecute;
            else
                objp7_RoutineIdToExecute.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objp7_RoutineIdToExecute);
            command.Parameters.Add(objp7_RoutineIdToExecute);
            DbParameter objp8_Position = command.CreateParameter();
            objp8_Position.ParameterName = "p8_Position";
            objp8_Position.DbType = System.Data.DbType.Int32;
            // Position is written as given, with no check on its range or on duplicates among
            // rows.
            objp8_Position.Value = objSmartRoutineControl.Position;
            DBManager.dbHelper.PrepareParameter(ref objp8_Position);
            command.Parameters.Add(objp8_Position);
        }
    }
}
