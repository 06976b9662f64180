/*
 * Maps Controller objects to and from rows of one database table, using SQL fragments held in
 * static fields. SetSQLs must run before any other method, because every command text is built by
 * joining those fragments with the table name, which is wrapped in DBManager.IQC on both sides.
 * Each query method creates a command from DBManager.dbHelper, adds parameters, and runs it.
 * AddParameters binds the seven entity values as p1_ to p7_ for Insert and Update. MapFromReader
 * turns each returned row into a Controller by column position. The Sliced variants send paging
 * values through dbHelper.AddOffsetLimitClauses, and the unsliced ones delegate to them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using PelmeRia;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Every member is static, so the SQL fragments set once through SetSQLs are shared by every
    /// caller in the process.
    /// </summary>
    public class ControllerMap
    {
        /// <summary>
        /// Column list used in every SELECT. Its column order must match the positions that
        /// MapFromReader reads, from Id at index 0 to NeedTableSend at index 7.
        /// </summary>
        public
            static string SelectProperties { get; private set; } = string.Empty;


        // These properties are generated dynamically, depending on class which uses this generalised map
        protected static string InsertProperties = string.Empty;

        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended to the command text by Update, Select and Delete. Each of those binds only a
        /// parameter named par_Id, so this clause must refer to that name.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Always placed between two DBManager.IQC characters, so it should hold the bare table
        /// name without quoting.
        /// </summary>
        protected static string TableName = string.Empty;


        /// <summary>
        /// Replaces all five fragments at once. Because they are static, a later call changes the
        /// SQL for every later query of this class.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            ControllerMap.InsertProperties = insert;
            ControllerMap.SelectProperties = select;
            ControllerMap.UpdateProperties = update;
            ControllerMap.PrimaryKeyWhereClause = primaryKeyWhereClause;
            ControllerMap.TableName = tableName;
        }

        /// <summary>
        /// Returns selectProperites with table alias (when merge inheritance this table alias is used because of unique column names
        /// (but without this element ambiguity errors).
        /// </summary>
        /// <param name="alias"></param>
        /// <returns></returns>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Puts the alias before the first column and after every ", " separator. For alias "c"
            // and SelectProperties "Id, Deleted, Name", the result is "c.Id, c.Deleted, c.Name". A
            // separator written without the space after the comma is not prefixed.
            string extendedAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");

            return extendedAlias;
        }

        /// <summary>
        /// InsertProperties is appended straight after the quoted table name. It must therefore
        /// hold the column list and VALUES part, using the p1_ to p7_ names that AddParameters
        /// binds. Id is not bound here.
        /// </summary>
        public static int Insert(Controller objController)
        {
            string globalCommandText = "INSERT INTO " + DBManager.IQC + ControllerMap.TableName + DBManager.IQC + ControllerMap.InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = globalCommandText;

                // and now read all parameters and create new instances for command
                ControllerMap.AddParameters(command, objController);

                // save a new value to the table
                objController.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Controller));
            }

            return objController.Id;
        }

        public static int Update(Controller objController)
        {
            // The UPDATE text is the quoted table, then " SET ", then UpdateProperties, then
            // PrimaryKeyWhereClause. The row to change is chosen by par_Id, and the new values
            // come from the seven p-parameters.
            string globalCommandText = "UPDATE " + DBManager.IQC + ControllerMap.TableName + DBManager.IQC + " SET " + ControllerMap.UpdateProperties + ControllerMap.PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = globalCommandText;
                DbParameter param_Id = command.CreateParameter(); param_Id.DbType = System.Data.DbType.Int32; param_Id.ParameterName = "par_Id"; param_Id.Value = objController.Id;
                command.Parameters.Add(param_Id);
                ControllerMap.AddParameters(command, objController);
                // ExecuteNonQuery returns the number of affected rows, so 0 means no row had this
                // Id.
                int ret = command.ExecuteNonQuery();
                return ret;
            }
        }

        /// <summary>
        /// Select one specific record
        /// </summary>
        /// <param name="id"></param>
        /// <returns>One Controller instance. When is not found, null is returned.</returns>
        public static Controller Select(int id)
        {
            string globalCommandText = "SELECT " + ControllerMap.SelectProperties + " FROM " + DBManager.IQC + ControllerMap.TableName + DBManager.IQC + ControllerMap.PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = globalCommandText;
                DbParameter param_Id = command.CreateParameter(); param_Id.DbType = System.Data.DbType.Int32; param_Id.ParameterName = "par_Id"; param_Id.Value = id;
                command.Parameters.Add(param_Id);

                // This placeholder is replaced by MapFromReader when a row is found. When no row
                // is found, the method returns null instead.
                Controller controller = new Controller();
                using (DbDataReader dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    // SingleRow asks the reader for at most one row. If HasRows is false or Read
                    // fails, the method returns null rather than an empty Controller.
                    if (dbReader.HasRows && dbReader.Read())
                        controller = ControllerMap.MapFromReader(dbReader);
                    else return null;
                }

                return controller;
            }
        }

        public static List<Controller> SelectAll(bool includeDeleted)
        {
            // Calls the overload with no extra where clause and no parameters, so only the deleted
            // filter can apply.
            return ControllerMap.SelectAll(includeDeleted, null);
        }


        /// <summary>
        /// cacheWhereClause, when given, is appended as raw SQL and must include its own "where"
        /// keyword. Its parameters come in dbParams.
        /// </summary>
        public static List<Controller> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string globalCommandText = "SELECT " + ControllerMap.SelectProperties + " FROM " + DBManager.IQC + ControllerMap.TableName + DBManager.IQC;

            if (cacheWhereClause != null)
                globalCommandText = globalCommandText + " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // With a null cacheWhereClause and includeDeleted false, the text ends in " where
                // Deleted=" + DbParamChar + "deleted", bound to false. A clause like "where
                // Parent=@p" instead gets " and Deleted=…" added. A whitespace-only clause is
                // still appended, but it is treated as absent, so " where" is used.
                if (!includeDeleted)
                {
                    // The deleted filter is appended after any cacheWhereClause, joined to it with
                    // "and".
                    globalCommandText = globalCommandText + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter dbParam_deleted = command.CreateParameter();
                    dbParam_deleted.ParameterName = "deleted"; dbParam_deleted.DbType = System.Data.DbType.Boolean; dbParam_deleted.Value = false;
                    // Each parameter goes through PrepareParameter before it is added to the
                    // command. The other query methods follow the same order.
                    DBManager.dbHelper.PrepareParameter(ref dbParam_deleted);
                    command.Parameters.Add(dbParam_deleted);
                }

                // Add any where clause parameters!!!
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter item in dbParams)
                    {
                        DbParameter dbParam_sql = command.CreateParameter();
                        dbParam_sql.ParameterName = item.Name; dbParam_sql.DbType = item.ParamType; dbParam_sql.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam_sql);
                        command.Parameters.Add(dbParam_sql);
                    }
                }

                // The command text is set only after the deleted filter has been appended, because
                // that step changes globalCommandText.
                command.CommandText = globalCommandText;

                List<Controller> controllerList = new List<Controller>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // A row is mapped only while Read returns true, so an empty result gives an
                    // empty list, not null.
                    while ((dbReader.HasRows && dbReader.Read()))
                        controllerList.Add(ControllerMap.MapFromReader(dbReader));
                }

                return controllerList;
            }
        }

        /// <summary>
        /// Limit and offset of 0 are passed on unchanged. How AddOffsetLimitClauses treats them is
        /// up to dbHelper.
        /// </summary>
        public static List<Controller> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            return ControllerMap.SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<Controller> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            // The where text goes through dbHelper.PrepareWhereClause before it is appended after
            // the quoted table name and a single space.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string globalCommandText = "SELECT " + ControllerMap.SelectProperties + " FROM " + DBManager.IQC + ControllerMap.TableName + DBManager.IQC + " " + sqlWhere;

            // Paging is applied to the full SELECT text after the where clause has been added.
            globalCommandText = DBManager.dbHelper.AddOffsetLimitClauses(globalCommandText, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = globalCommandText;

                // Add any where clause parameters!!!
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter item in dbParams)
                    {
                        DbParameter dbParam_sql = command.CreateParameter();
                        dbParam_sql.ParameterName = item.Name; dbParam_sql.DbType = item.ParamType; dbParam_sql.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam_sql);
                        command.Parameters.Add(dbParam_sql);
                    }
                }

                List<Controller> controllerList = new List<Controller>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while ((dbReader.HasRows && dbReader.Read()))
                        controllerList.Add(ControllerMap.MapFromReader(dbReader));
                }

                return controllerList;
            }
        }

        public static List<Controller> SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
        {
            return ControllerMap.SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller supplies the whole SQL statement. It still goes through PrepareWhereClause
        /// and the paging step. Its selected columns must follow the order that MapFromReader
        /// reads, or values will land in the wrong fields.
        /// </summary>
        public static List<Controller> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit, int offset)
        {

            string globalCommandText = sql;

            globalCommandText = DBManager.dbHelper.PrepareWhereClause(globalCommandText);

            globalCommandText = DBManager.dbHelper.AddOffsetLimitClauses(globalCommandText, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = globalCommandText;

                // Add any where clause parameters!!!
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter item in dbParams)
                    {
                        DbParameter dbParam_sql = command.CreateParameter();
                        dbParam_sql.ParameterName = item.Name; dbParam_sql.DbType = item.ParamType; dbParam_sql.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam_sql);
                        command.Parameters.Add(dbParam_sql);
                    }
                }

                List<Controller> controllerList = new List<Controller>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while ((dbReader.HasRows && dbReader.Read()))
                        controllerList.Add(ControllerMap.MapFromReader(dbReader));
                }

                return controllerList;
            }
        }


        /// <summary>
        /// Asks for limit 1 and offset 0, then returns the first mapped row, or null when nothing
        /// matched.
        /// </summary>
        public static Controller? SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            List<Controller> contList = ControllerMap.SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (contList != null && contList.Count > 0) return contList[0];
            else return null;
        }

        /// <summary>
        /// Builds "SELECT count(*) FROM" the quoted table plus the prepared where text. Unlike
        /// SelectAll, it adds no deleted filter.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter>? dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string globalCommandText = "SELECT count(*) FROM " + DBManager.IQC + ControllerMap.TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = globalCommandText;

                // Add any where clause parameters!!!
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter item in dbParams)
                    {
                        DbParameter dbParam_sql = command.CreateParameter();
                        dbParam_sql.ParameterName = item.Name; dbParam_sql.DbType = item.ParamType; dbParam_sql.Value = item.Value;

                        DBManager.dbHelper.PrepareParameter(ref dbParam_sql);

                        command.Parameters.Add(dbParam_sql);
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // such as Int64. It throws if the count exceeds Int32.MaxValue.
                int countOfSelected = Convert.ToInt32(command.ExecuteScalar());

                return countOfSelected;
            }
        }

        /// <summary>
        /// Physically removes the row whose key equals objController.Id through par_Id, rather than
        /// setting Deleted. Returns the number of affected rows.
        /// </summary>
        public static int Delete(Controller objController)
        {
            string globalCommandText = "DELETE FROM " + DBManager.IQC + ControllerMap.TableName + DBManager.IQC + ControllerMap.PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = globalCommandText;
                DbParameter param_Id = command.CreateParameter(); param_Id.DbType = System.Data.DbType.Int32; param_Id.ParameterName = "par_Id"; param_Id.Value = objController.Id;
                command.Parameters.Add(param_Id);

                int ret = command.ExecuteNonQuery();

                return ret;
            }
        }

        /// <summary>
        /// Removes every row matching the prepared where clause and returns the affected-row count.
        /// Passing a clause that matches everything deletes the whole table.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string globalCommandText = "DELETE FROM " + DBManager.IQC + ControllerMap.TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = globalCommandText;

                // Add any where clause parameters!!!
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter item in dbParams)
                    {
                        DbParameter dbParam_sql = command.CreateParameter();
                        dbParam_sql.ParameterName = item.Name; dbParam_sql.DbType = item.ParamType; dbParam_sql.Value = item.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam_sql);
                        command.Parameters.Add(dbParam_sql);
                    }
                }

                int countOfRowsDeleted = Convert.ToInt32(command.ExecuteNonQuery());

                return countOfRowsDeleted;
            }
        }

        /// <summary>
        /// Reads by column position, not by name. Any column that is NULL leaves that property at
        /// the value the new Controller starts with.
        /// </summary>
        public static Controller MapFromReader(DbDataReader dbReader)
        {
            Controller controller = new Controller();

            if (!dbReader.IsDBNull(0)) controller.Id = dbReader.GetInt32(0); // id is in First column
            // Deleted and NeedTableSend are read with GetValue and Convert.ToBoolean. This accepts
            // either a boolean column or a numeric one, where any nonzero value becomes true.
            if (!dbReader.IsDBNull(1)) controller.Deleted = Convert.ToBoolean(dbReader.GetValue(1)); // flag deleted is in second column

            if (!dbReader.IsDBNull(2)) controller.Name = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3)) controller.Parent = dbReader.GetInt32(3);
            // The stored integer is cast straight to PelmeRia.ControllerType, and a value with no
            // matching member is kept without an error.
            if (!dbReader.IsDBNull(4)) controller.Type = (PelmeRia.ControllerType)dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) controller.LastTableSend = dbReader.GetDateTime(5);
            if (!dbReader.IsDBNull(6)) controller.LastHardwareChange = dbReader.GetDateTime(6);
            if (!dbReader.IsDBNull(7)) controller.NeedTableSend = Convert.ToBoolean(dbReader.GetValue(7));

            return controller;
        }

        /// <summary>
        /// Binds the seven non-key properties in a fixed order, p1_Deleted to p7_NeedTableSend. The
        /// fragments for Insert and Update must use exactly these names. The Id is not bound here.
        /// </summary>
        public static void AddParameters(FentevoCommand command, Controller objController)
        {
            DbParameter param;

            // Boolean and date parameters take their DbType from DBManager.DbBoolType and
            // DBManager.DbDateType, while strings and integers use fixed System.Data types.
            param = command.CreateParameter(); param.ParameterName = "p1_Deleted"; param.DbType = DBManager.DbBoolType; param.Value = objController.Deleted; DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            // A null Name is sent as DBNull.Value so that the column is stored as NULL.
            param = command.CreateParameter(); param.ParameterName = "p2_Name"; param.DbType = System.Data.DbType.String; if (objController.Name != null) param.Value = objController.Name; else param.Value = DBNull.Value; DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter(); param.ParameterName = "p3_Parent"; param.DbType = System.Data.DbType.Int32; param.Value = objController.Parent; DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            // The Type enum value itself is assigned as the parameter value, with DbType Int32
            // declared for it.
            param = command.CreateParameter(); param.ParameterName = "p4_Type"; param.DbType = System.Data.DbType.Int32; param.Value = objController.Type; DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter(); param.ParameterName = "p5_LastTableSend"; param.DbType = DBManager.DbDateType; param.Value = objController.LastTableSend; DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter(); param.ParameterName = "p6_LastHardwareChange"; param.DbType = DBManager.DbDateType; param.Value = objController.LastHardwareChange; DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter(); param.ParameterName = "p7_NeedTableSend"; param.DbType = DBManager.DbBoolType; param.Value = objController.NeedTableSend; DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

        }
    }
}
