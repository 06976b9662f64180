/*
 * Static data mapper that moves SmartDeviceMacro2Id objects to and from one table, using commands
 * created by DBManager.dbHelper. SetSQLs has to run first, because until then the table name and
 * all SQL fragments are empty strings. Insert and Update bind the object's values through
 * AddParameters under the p1_ to p4_ names. Update, Select and Delete also bind par_Id for the
 * primary key clause. Every read maps rows through MapFromReader by column position, so the select
 * fragment's column order must match it, and SelectAll and DeleteAllWhere share their where
 * handling through SelectAllWhere and AddWhereParameters.
 */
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
    /// Data mapper between SmartDeviceMacro2Id objects (which macro2 a smart device control runs for which action) and their table.
    /// The SQL fragments come from SetSQLs (DbCollectionsInitializer, from the Mapper's table data);
    /// columns are read by position: Id, then the properties in declaration order.
    /// </summary>
    public class SmartDeviceMacro2IdMap
    {
        /// <summary>
        /// These fragments are static, so one SetSQLs call sets them for every caller in the
        /// process, and a later call replaces them for everyone.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// The getter is public so other code can read the column list; only SetSQLs writes it.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Stores the five fragments exactly as given, with no checks; the insert fragment is
        /// appended directly after the closing quote of the table name, so it must supply its own
        /// separator.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>Inserts the row; the new key is written back onto the object and returned.</summary>
        public static int Insert(SmartDeviceMacro2Id objSmartDeviceMacro2Id)
        {
            string sqlCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                AddParameters(command, objSmartDeviceMacro2Id);
                // ExecuteInsert runs the command and returns the new key, which is stored on the
                // caller's instance before being returned; if ExecuteInsert throws, Id keeps its
                // old value.
                objSmartDeviceMacro2Id.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(SmartDeviceMacro2Id));
            }
            return objSmartDeviceMacro2Id.Id;
        }

        /// <summary>Updates the row with the object's Id; returns the number of rows changed.</summary>
        public static int Update(SmartDeviceMacro2Id objSmartDeviceMacro2Id)
        {
            // No space is added between UpdateProperties and PrimaryKeyWhereClause, so the where
            // fragment must start with its own separator.
            string sqlCommand = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = objSmartDeviceMacro2Id.Id;
                command.Parameters.Add(objPar_Id);
                AddParameters(command, objSmartDeviceMacro2Id);
                // Returns the affected row count; 0 means no row had this Id and nothing changed.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>The row with this id, or null.</summary>
        public static SmartDeviceMacro2Id Select(int id)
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
                // SingleRow tells the provider only one row is wanted; at most the first matching
                // row is mapped.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // With no matching row the method returns null rather than an empty object.
                    if (dbReader.HasRows && dbReader.Read())
                        return MapFromReader(dbReader);
                    return null;
                }
            }
        }

        /// <summary>All rows, without the deleted ones unless <paramref name="includeDeleted"/> (what FentevoObjectCollection loads).</summary>
        public static List<SmartDeviceMacro2Id> SelectAll(bool includeDeleted)
        {
            // An empty where clause and null parameters make SelectAllWhere return every row,
            // deleted ones included.
            if (includeDeleted)
                return SelectAllWhere(string.Empty, null);
            // Otherwise the rows are filtered on Deleted = false through a parameter named
            // "deleted", written in the SQL with the DbParamChar prefix and typed by DbBoolType.
            return SelectAllWhere("WHERE Deleted = " + DBManager.DbParamChar + "deleted", new List<DbMapParameter> { new DbMapParameter { Name = "deleted", ParamType = DBManager.DbBoolType, Value = false } });
        }

        /// <summary>The rows that the WHERE clause (with its parameters) selects; it may end with an ORDER BY.</summary>
        public static List<SmartDeviceMacro2Id> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            // The caller's clause passes through PrepareWhereClause before it is appended after
            // the table name and a space.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                // With dbParams null, no parameters are added, so the clause must not reference
                // any.
                AddWhereParameters(command, dbParams);
                List<SmartDeviceMacro2Id> result = new List<SmartDeviceMacro2Id>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // Each row read becomes a new object; no match yields an empty list, not null.
                    while (dbReader.HasRows && dbReader.Read())
                        result.Add(MapFromReader(dbReader));
                }
                return result;
            }
        }

        /// <summary>Deletes the row with the object's Id; returns the number of rows removed.</summary>
        public static int Delete(SmartDeviceMacro2Id objSmartDeviceMacro2Id)
        {
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = objSmartDeviceMacro2Id.Id;
                command.Parameters.Add(objPar_Id);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>Deletes the rows that the WHERE clause selects; returns how many.</summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            // Same clause preparation as SelectAllWhere, so a clause and parameter list that
            // select rows there delete the same rows here.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                AddWhereParameters(command, dbParams);
                // Returns the number of rows removed as reported by the provider.
                return Convert.ToInt32(command.ExecuteNonQuery());
            }
        }

        /// <summary>
        /// Copies each DbMapParameter's name, type and value into a new command parameter and lets
        /// PrepareParameter adjust it before it is added; a null list adds nothing.
        /// </summary>
        private static void AddWhereParameters(FentevoCommand command, List<DbMapParameter> dbParams)
        {
            if (dbParams == null)
                return;
            foreach (DbMapParameter param in dbParams)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = param.Name;
                parameter.DbType = param.ParamType;
                parameter.Value = param.Value;
                DBManager.dbHelper.PrepareParameter(ref parameter);
                command.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Position 0 is Id, 1 Deleted, 2 SmartDeviceControlId, 3 MacroType, 4 Macro2Id, and a NULL
        /// column leaves the property at its default. Deleted goes through Convert.ToBoolean, so a
        /// stored 1 and a stored true both give true. MacroType is cast from the integer with no
        /// range check, so a stored 7 gives enum value 7 even if no member has that value.
        /// </summary>
        public static SmartDeviceMacro2Id MapFromReader(DbDataReader dbReader)
        {
            SmartDeviceMacro2Id objSmartDeviceMacro2Id = new SmartDeviceMacro2Id();
            if (!dbReader.IsDBNull(0)) objSmartDeviceMacro2Id.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objSmartDeviceMacro2Id.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objSmartDeviceMacro2Id.SmartDeviceControlId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objSmartDeviceMacro2Id.MacroType = (SmartDeviceMacro2Id.SmartDeviceMacroType)dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) objSmartDeviceMacro2Id.Macro2Id = dbReader.GetInt32(4);
            return objSmartDeviceMacro2Id;
        }

        /// <summary>Binds the column values under the names (p1_ ... ) that the insert and update fragments use.</summary>
        public static void AddParameters(FentevoCommand command, SmartDeviceMacro2Id objSmartDeviceMacro2Id)
        {
            // Deleted is typed with DBManager.DbBoolType rather than a fixed DbType, so the
            // boolean type follows the database setting, as in SelectAll's filter.
            DbParameter objPar_Deleted = command.CreateParameter();
            objPar_Deleted.ParameterName = "p1_Deleted";
            objPar_Deleted.DbType = DBManager.DbBoolType;
            objPar_Deleted.Value = objSmartDeviceMacro2Id.Deleted;
            DBManager.dbHelper.PrepareParameter(ref objPar_Deleted);
            command.Parameters.Add(objPar_Deleted);

            DbParameter objPar_SmartDeviceControlId = command.CreateParameter();
            objPar_SmartDeviceControlId.ParameterName = "p2_SmartDeviceControlId";
            objPar_SmartDeviceControlId.DbType = DbType.Int32;
            objPar_SmartDeviceControlId.Value = objSmartDeviceMacro2Id.SmartDeviceControlId;
            DBManager.dbHelper.PrepareParameter(ref objPar_SmartDeviceControlId);
            command.Parameters.Add(objPar_SmartDeviceControlId);

            DbParameter objPar_MacroType = command.CreateParameter();
            objPar_MacroType.ParameterName = "p3_MacroType";
            objPar_MacroType.DbType = DbType.Int32;
            // The enum is stored as its integer, the same number MapFromReader casts back when
            // reading.
            objPar_MacroType.Value = (int)objSmartDeviceMacro2Id.MacroType;
            DBManager.dbHelper.PrepareParameter(ref objPar_MacroType);
            command.Parameters.Add(objPar_MacroType);

            DbParameter objPar_Macro2Id = command.CreateParameter();
            // The p1_ to p4_ names must match the placeholders in the insert and update fragments
            // that SetSQLs received.
            objPar_Macro2Id.ParameterName = "p4_Macro2Id";
            objPar_Macro2Id.DbType = DbType.Int32;
            objPar_Macro2Id.Value = objSmartDeviceMacro2Id.Macro2Id;
            DBManager.dbHelper.PrepareParameter(ref objPar_Macro2Id);
            command.Parameters.Add(objPar_Macro2Id);
        }
    }
}
