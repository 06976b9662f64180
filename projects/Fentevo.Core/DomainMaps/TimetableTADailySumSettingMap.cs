using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Data mapper between TimetableTADailySumSetting objects (the daily sums a timetable shows) and
    /// their table: what FentevoObjectCollection and the importers' DeleteAllWhere call.
    /// </summary>
    public class TimetableTADailySumSettingMap
    {
        /// <summary>
        /// These statements start empty and are filled only by SetSQLs, so SetSQLs must run before
        /// any other member here, or every command is built with no table name and no column lists.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Sets the SQL fragments for the whole process, because the fields are static.
        /// InsertProperties is appended straight after the quoted table name. UpdateProperties and
        /// PrimaryKeyWhereClause must refer to par_Id and the p1_ to p4_ names of AddParameters.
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
        /// This method inserts an instance of TimetableTADailySumSetting in to the Database.
        /// </summary>
        /// <param name="objTimetableTADailySumSetting">An instance of TimetableTADailySumSetting that we want to insert in to the Database.</param>
        /// <returns>The ID of the inserted row.</returns>
        public static int Insert(TimetableTADailySumSetting objTimetableTADailySumSetting)
        {
            // InsertProperties follows the closing quote character with nothing added between, so
            // any needed leading space must be inside that fragment.
            string sqlCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                AddParameters(command, objTimetableTADailySumSetting);
                // The key the database generated is written back onto the passed object, so the
                // caller's instance and the return value always agree.
                objTimetableTADailySumSetting.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TimetableTADailySumSetting));
            }
            return objTimetableTADailySumSetting.Id;
        }

        /// <summary>
        /// This method updates the specified instance of TimetableTADailySumSetting in the DataBase.
        /// </summary>
        /// <param name="objTimetableTADailySumSetting">An instance of TimetableTADailySumSetting that we want to update in the Database.</param>
        /// <returns>The number of affected rows.</returns>
        public static int Update(TimetableTADailySumSetting objTimetableTADailySumSetting)
        {
            // UpdateProperties is followed directly by PrimaryKeyWhereClause with no space added,
            // so one of the two fragments must supply it.
            string sqlCommand = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                // The key parameter is added before the value parameters, so the command holds
                // par_Id first and then p1 to p4.
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = objTimetableTADailySumSetting.Id;
                command.Parameters.Add(objPar_Id);

                AddParameters(command, objTimetableTADailySumSetting);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This method selects an instance of TimetableTADailySumSetting from the DataBase.
        /// </summary>
        /// <param name="id">The ID of the row we want to select.</param>
        /// <returns>An instance of TimetableTADailySumSetting.</returns>
        public static TimetableTADailySumSetting Select(int id)
        {
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = id;
                command.Parameters.Add(objPar_Id);
                // This default object is never returned. It is either replaced by the mapped row
                // or the method returns null.
                TimetableTADailySumSetting objTimetableTADailySumSetting = new TimetableTADailySumSetting();

                // SingleRow lets the provider stop after the first row, because a key lookup needs
                // only one.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // Returns null, not an empty object, when no row has this id. Callers must
                    // check for null.
                    if (dbReader.HasRows && dbReader.Read())
                        objTimetableTADailySumSetting = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objTimetableTADailySumSetting;
            }
        }

        /// <summary>
        /// This method selects all instances of TimetableTADailySumSetting from the DataBase.
        /// </summary>
        /// <param name="includeDeleted">If it's true then set Deleted=true will not be included in the WHERE clause of the select statement.</param>
        /// <returns>An collection of instances of TimetableTADailySumSetting.</returns>
        public static List<TimetableTADailySumSetting> SelectAll(bool includeDeleted)
        {
            // Runs without an extra clause and without extra parameters.
            return SelectAll(includeDeleted, null);
        }

        /// <summary>
        /// This method selects all instances of TimetableTADailySumSetting from the DataBase.
        /// </summary>
        /// <param name="includeDeleted">If it's true then set Deleted=true will not be included in the WHERE clause of the select statement.</param>
        /// <param name="cacheWhereClause">Optional WHERE clause to filter the results.</param>
        /// <returns>An collection of instances of TimetableTADailySumSetting.</returns>
        public static List<TimetableTADailySumSetting> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter> ?dbParams=null)
        {
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // A caller clause is appended as given, before the soft-delete filter is added below.
            if (cacheWhereClause != null)
                sqlCommand = sqlCommand + " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Unless includeDeleted is true, only rows whose Deleted flag is false are
                // returned.
                if (!includeDeleted)
                {
                    sqlCommand = sqlCommand + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted="+ DBManager.DbParamChar + "deleted";
                    DbParameter par = command.CreateParameter();
                    par.ParameterName = "deleted";
                    par.DbType = DbType.Boolean;
                    par.Value = false;

                    DBManager.dbHelper.PrepareParameter(ref par);

                    command.Parameters.Add(par);
                }
                // Caller parameters are added after the "deleted" parameter, so their names must
                // not repeat "deleted".
                if (dbParams != null && dbParams.Count > 0 ){
                    foreach (var param in dbParams)
                    {
                        DbParameter objPar_param = command.CreateParameter();
                        objPar_param.ParameterName = param.Name;
                        objPar_param.DbType = param.ParamType;
                        objPar_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref objPar_param);
                        command.Parameters.Add(objPar_param);
                    }
                    
                }
                // The text is assigned only now because the soft-delete branch above may still
                // change it.
                command.CommandText = sqlCommand;
                List<TimetableTADailySumSetting> TimetableTADailySumSettingCollection = new List<TimetableTADailySumSetting>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        TimetableTADailySumSettingCollection.Add(MapFromReader(dbReader));
                }

                return TimetableTADailySumSettingCollection;
            }
        }




        /// <summary>
        /// This method deletes an instance of TimetableTADailySumSetting from the Database.
        /// </summary>
        /// <param name="objTimetableTADailySumSetting">An instance of TimetableTADailySumSetting that we want to delete.</param>
        /// <returns>The number of affected rows.</returns>
        public static int Delete(TimetableTADailySumSetting objTimetableTADailySumSetting)
        {
            // Removes the row physically. It does not set the Deleted flag. Only Id is read from
            // the object.
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = objTimetableTADailySumSetting.Id;
                command.Parameters.Add(objPar_Id);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This method deletes all TimetableTADailySumSetting instances that satisfy specified condition.
        /// </summary>
        /// <param name="sqlWhere">The WHERE parameter of the sql statement we want to execute.</param>
        /// <returns>The number of affected rows.</returns>
        public static int DeleteAllWhere(string sqlWhere,List<DbMapParameter> dbParams)
        {
            // Physically removes every matching row, including rows already flagged Deleted.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand()){
                command.CommandText = sqlCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter objPar_param = command.CreateParameter();
                        objPar_param.ParameterName = param.Name;
                        objPar_param.DbType = param.ParamType;
                        objPar_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref objPar_param);
                        command.Parameters.Add(objPar_param);
                    }
                }
                int numberOfRows = Convert.ToInt32(command.ExecuteNonQuery());
                return numberOfRows;
            }
        }

        /// <summary>
        /// This method creates an instance of TimetableTADailySumSetting mapped with the current row of the DbDataReader.
        /// </summary>
        /// <param name="dbReader">The DbDataReader that holds the results of an sql statement from the DataBase.</param>
        /// <returns>An instance of TimetableTADailySumSetting created from the DbDataReader.</returns>
        public static TimetableTADailySumSetting MapFromReader(DbDataReader dbReader)
        {
            // Reads by column position, in the order Mapper lists the columns: Id, then the
            // properties. A NULL column leaves the property at its default value.
            TimetableTADailySumSetting objTimetableTADailySumSetting = new TimetableTADailySumSetting();
            if (!dbReader.IsDBNull(0)) objTimetableTADailySumSetting.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objTimetableTADailySumSetting.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objTimetableTADailySumSetting.TimetableId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objTimetableTADailySumSetting.TADailySumSettingId = dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) objTimetableTADailySumSetting.Position = dbReader.GetInt32(4);
            return objTimetableTADailySumSetting;
        }

        /// <summary>
        /// Insert and Update both use these parameter names and this order, so the stored INSERT
        /// and UPDATE fragments must refer to them.
        /// </summary>
        public static void AddParameters(FentevoCommand command, TimetableTADailySumSetting objTimetableTADailySumSetting)
        {
            DbParameter objPar_Deleted = command.CreateParameter();
            objPar_Deleted.ParameterName = "p1_Deleted";
            objPar_Deleted.DbType = DBManager.DbBoolType;
            objPar_Deleted.Value = objTimetableTADailySumSetting.Deleted;
            DBManager.dbHelper.PrepareParameter(ref objPar_Deleted);
            command.Parameters.Add(objPar_Deleted);

            DbParameter objPar_TimetableId = command.CreateParameter();
            objPar_TimetableId.ParameterName = "p2_TimetableId";
            objPar_TimetableId.DbType = DbType.Int32;
            objPar_TimetableId.Value = objTimetableTADailySumSetting.TimetableId;
            DBManager.dbHelper.PrepareParameter(ref objPar_TimetableId);
            command.Parameters.Add(objPar_TimetableId);

            DbParameter objPar_TADailySumSettingId = command.CreateParameter();
            objPar_TADailySumSettingId.ParameterName = "p3_TADailySumSettingId";
            objPar_TADailySumSettingId.DbType = DbType.Int32;
            objPar_TADailySumSettingId.Value = objTimetableTADailySumSetting.TADailySumSettingId;
            DBManager.dbHelper.PrepareParameter(ref objPar_TADailySumSettingId);
            command.Parameters.Add(objPar_TADailySumSettingId);

            DbParameter objPar_Position = command.CreateParameter();
            objPar_Position.ParameterName = "p4_Position";
            objPar_Position.DbType = DbType.Int32;
            objPar_Position.Value = objTimetableTADailySumSetting.Position;
            DBManager.dbHelper.PrepareParameter(ref objPar_Position);
            command.Parameters.Add(objPar_Position);
        }
    }
}
