/*
 * Maps SensorView objects to and from rows of one database table through hand-built SQL text.
 * SetSQLs stores the column lists, key clause and table name in static fields that every other
 * method reads, so it has to run before any statement is built. Until then each field is empty and
 * the statements carry no table name. Writes go through AddParameters, which binds five named
 * values, and reads go through MapFromReader, which copies six columns by position. The select
 * methods differ only in the text placed after FROM. Each method opens its own command from
 * DBManager.dbHelper, binds parameters, reads every returned row and disposes the command and
 * reader before returning.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Apart from the empty constructor, every member is static, so the SQL fragments are shared by
    /// all callers in the process. A later call to SetSQLs replaces them for every statement built
    /// after it.
    /// </summary>
    public class SensorViewMap
    {
        /// <summary>The SQLs needed to CRUD Sensorview</summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>The SQLs needed to CRUD Sensorview</summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>The SQLs needed to CRUD Sensorview</summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>The SQLs needed to CRUD Sensorview</summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>The SQLs needed to CRUD Sensorview</summary>
        protected static string TableName = string.Empty;

        /// <summary>Set the SQLs needed to CRUD Sensorview</summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            // Each argument is stored as given, with no check or trimming. Concatenation later
            // treats a null as empty text, but SelectPropertiesWithAlias calls Replace on
            // SelectProperties and would throw for a null select list.
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// Converts a string with ", " separated column names into a string with ", [alias]" separated column names 
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Only separators written exactly as a comma plus a space get the alias, and the first
            // column gets its prefix from the leading concatenation. For example, "Id, Deleted, X"
            // with alias "s" gives "s.Id, s.Deleted, s.X", while "Id,Deleted" would give only
            // "s.Id,Deleted".
            string props = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return props;
        }

        /// <summary>Apply SQL INSERT statement for Sensorview</summary>
        /// <param name="objSensorView">The Sensorview instance</param>
        /// <returns>the new Id</returns>
        public static int Insert(SensorView objSensorView)
        {
            // prepare the INSERT statement
            string strSQL = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            // execute the INSERT statement
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // InsertProperties follows the closing IQC with no space of its own, so that
                // stored fragment has to supply its own spacing, column list and values part.
                command.CommandText = strSQL;
                // Only the five non-key values are bound here. Id is not among them, because its
                // value comes back from ExecuteInsert instead.
                AddParameters(command, objSensorView);

                // make sure the Id will get the new value
                objSensorView.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(SensorView));
            }
            // The caller's instance is changed too: its Id now holds the value returned by
            // ExecuteInsert, which is also what this method returns.
            return objSensorView.Id;
        }

        /// <summary>Apply SQL UPDATE statement for Sensorview</summary>
        /// <param name="objSensorView">The Sensorview instance</param>
        /// <returns>number of affected rows</returns>
        public static int Update(SensorView objSensorView)
        {
            // prepare the UPDATE statement
            string strSQL = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            // execute the UPDATE statement
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // The statement joins UPDATE, the table name between IQC marks, SET,
                // UpdateProperties and PrimaryKeyWhereClause with no extra spaces.
                // PrimaryKeyWhereClause therefore has to bring its own leading space.
                command.CommandText = strSQL;

                // add primary key parameters
                DbParameter parId = command.CreateParameter();
                // The key parameter par_Id is added first, so in the collection it sits ahead of
                // p1_Deleted through p5_Y, which AddParameters appends next. Unlike those five, it
                // is not passed through PrepareParameter.
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objSensorView.Id;
                command.Parameters.Add(parId);

                AddParameters(command, objSensorView);
                // The count reported by the command is returned as is, so 0 means no row had this
                // Id and nothing changed.
                int affectedRows = command.ExecuteNonQuery();
                return affectedRows;
            }
        }

        /// <summary>Apply SQL SELECT statement of the PRIMARY KEY for Sensorview</summary>
        /// <param name="id">The primary key value</param>
        /// <returns>the newly created Sensorview instance</returns>
        public static SensorView Select(int id)
        {
            // prepare the SELECT statement
            string strSQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            // Execute the SELECT statement
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Select, Update and Delete all use the same PrimaryKeyWhereClause and the same
                // par_Id name, so one key fragment serves all three statements.
                command.CommandText = strSQL;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = id;
                command.Parameters.Add(parId);

                // This default instance is never returned. It is either replaced by the mapped
                // row, or the method leaves with null.
                SensorView objSensorView = new SensorView();
                // SingleRow asks the provider for at most one row, which fits a primary-key
                // lookup.
                using (var dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // When the key matches nothing, the method returns null rather than an empty
                    // object, so callers must check for null.
                    if (dbReader.HasRows && dbReader.Read())
                        objSensorView = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objSensorView;
            }
        }

        /// <summary>SELECTs all rows from SensorView table</summary>
        /// <param name="includeDeleted">True includes rows marked as deleted</param>
        /// <returns>list of SensorView instances</returns>
        public static List<SensorView> SelectAll(bool includeDeleted)
        {
            // Passing three arguments binds to the overload with optional parameters. A
            // one-argument call from elsewhere picks this overload, because C# prefers the
            // candidate that needs no defaulted parameters, so this method does not call itself.
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>SELECTs all rows from SensorView table</summary>
        /// <param name="includeDeleted">True includes rows marked as deleted</param>
        /// <param name="cacheWhereClause">Optional clause appended to the statement</param>
        /// <param name="dbParams">Optional parameters of the clause</param>
        /// <returns>list of SensorView instances</returns>
        public static List<SensorView> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            // When given, the caller's text follows a single space and must carry its own where
            // keyword. The deleted filter below supplies where only when this text is null or
            // whitespace.
            string strSQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if (cacheWhereClause != null)
                strSQL += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // For example, with cacheWhereClause null and includeDeleted false, the text ends
                // with " where Deleted=" + DbParamChar + "deleted". With "where PlaceId=5" it ends
                // "where PlaceId=5 and Deleted=" + DbParamChar + "deleted". A whitespace-only
                // clause is still appended before " where".
                if (!includeDeleted)
                {
                    // This filter is appended after cacheWhereClause, joined to it with "and".
                    strSQL += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter par = command.CreateParameter();
                    par.ParameterName = "deleted";
                    par.DbType = DbType.Boolean;
                    // The filter is bound to false, so rows marked deleted are left out. This
                    // parameter uses DbType.Boolean, while AddParameters binds the same column
                    // with DBManager.DbBoolType.
                    par.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref par);
                    command.Parameters.Add(par);
                }
                // Caller parameters are added after the deleted parameter. Each one is copied
                // field by field from its DbMapParameter and run through PrepareParameter before
                // it is added.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }
                // CommandText is assigned only here, because strSQL may still gain the deleted
                // filter inside the using block.
                command.CommandText = strSQL;

                // An empty result gives an empty list, never null.
                List<SensorView> aList = new List<SensorView>();
                using (var dbReader = command.ExecuteReader())
                {
                    // The loop ends when Read returns false after the last row. Each row becomes a
                    // fresh object through MapFromReader.
                    while (dbReader.HasRows && dbReader.Read())
                        aList.Add(MapFromReader(dbReader));
                }
                return aList;
            }
        }

        /// <summary>SELECTs some rows from SensorView table</summary>
        /// <returns>list of SensorView instances</returns>
        public static List<SensorView> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset, leaving it to AddOffsetLimitClauses to decide
            // what those zeros mean for the query.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>SELECTs a limited number of rows from SensorView table</summary>
        /// <returns>list of SensorView instances</returns>
        public static List<SensorView> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The where text is reshaped by PrepareWhereClause first. It is then joined after the
            // table name and one space, and only the finished statement goes through
            // AddOffsetLimitClauses with the given limit and offset.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Unlike SelectAll, this adds no Deleted filter, so rows marked deleted come back
            // unless sqlWhere excludes them.
            string strSQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            strSQL = DBManager.dbHelper.AddOffsetLimitClauses(strSQL, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }

                List<SensorView> aList = new List<SensorView>();
                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        aList.Add(MapFromReader(dbReader));
                }
                return aList;
            }
        }

        /// <summary>SELECTs some rows from SensorView table</summary>
        /// <returns>list of SensorView instances</returns>
        public static List<SensorView> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>SELECTs a limited number of rows from SensorView table</summary>
        /// <returns>list of SensorView instances</returns>
        public static List<SensorView> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // sql is a whole statement rather than a where clause, yet it still passes through
            // PrepareWhereClause and then gets paging. Because MapFromReader reads by position,
            // its select list has to return Id, Deleted, the TableName value, PlaceId, X and Y, in
            // that order, as columns 0 to 5.
            string strSQL = sql;

            strSQL = DBManager.dbHelper.PrepareWhereClause(strSQL);
            strSQL = DBManager.dbHelper.AddOffsetLimitClauses(strSQL, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }

                List<SensorView> aList = new List<SensorView>();
                using (var dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        aList.Add(MapFromReader(dbReader));
                }
                return aList;
            }
        }

        /// <summary>SELECTs one row from SensorView table</summary>
        /// <returns>SensorView instance</returns>
        public static SensorView SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for a slice with limit 1 and offset 0, then returns the first element, or null
            // when the list is empty.
            List<SensorView> aList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (aList != null && aList.Count > 0)
                return aList[0];
            else
                return null;
        }

        /// <summary>Counts SensorView rows from database</summary>
        /// <returns>Number of matching rows in SensorView table</returns>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Handles the where text the same way as SlicedSelectAllWhere, but selects count(*)
            // and adds no paging. Convert.ToInt32 turns the scalar into an int, and it would give
            // 0 if ExecuteScalar returned null.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string strSQL = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }
                int count = Convert.ToInt32(command.ExecuteScalar());
                return count;
            }
        }

        /// <summary>Delete SensorView instance from database</summary>
        /// <param name="objSensorView">The SensorView instance</param>
        /// <returns>number of affected rows</returns>
        public static int Delete(SensorView objSensorView)
        {
            // prepare the DELETE statement
            string strSQL = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            // execute the DELETE statement
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Only the Id of the passed object is used and every other field is ignored. The
                // method returns 0 when no row has that Id.
                command.CommandText = strSQL;

                // add primary key parameters
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objSensorView.Id;
                command.Parameters.Add(parId);

                int affectedRows = command.ExecuteNonQuery();
                return affectedRows;
            }
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Removes every row matched by the prepared where text in one statement and returns
            // the count from ExecuteNonQuery. Rows marked deleted are removed too, since no filter
            // on that column is added.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string strSQL = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // execute the DELETE statement
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSQL;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        DbParameter par = command.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        command.Parameters.Add(par);
                    }
                }
                int count = Convert.ToInt32(command.ExecuteNonQuery());
                return count;
            }
        }

        public static SensorView MapFromReader(DbDataReader dbReader)
        {
            // Columns are read by position, so the select list must be ordered Id, Deleted,
            // TableName, PlaceId, X, Y. A NULL column leaves that property as new SensorView() set
            // it.
            SensorView objSensorView = new SensorView();
            if (!dbReader.IsDBNull(0))
                objSensorView.Id = dbReader.GetInt32(0);
            // Deleted goes through Convert.ToBoolean on the raw value, so a numeric column works
            // as well as a boolean one: 0 becomes false and any other number becomes true.
            if (!dbReader.IsDBNull(1))
                objSensorView.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            // The stored integer is cast to PelmeRia.MeasuringQuantities with no range check, so a
            // number with no named member still yields a value of that enum type.
            if (!dbReader.IsDBNull(2))
                objSensorView.TableName = (PelmeRia.MeasuringQuantities)dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3))
                objSensorView.PlaceId = dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4))
                objSensorView.X = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5))
                objSensorView.Y = dbReader.GetInt32(5);
            return objSensorView;
        }

        /// <summary>
        /// Binds five values, p1_Deleted to p5_Y, each run through PrepareParameter before it is
        /// added. Id is not among them, so Insert and Update each handle the key themselves.
        /// </summary>
        public static void AddParameters(FentevoCommand command, SensorView objSensorView)
        {
            // the INSERT and UPDATE statement parameters must be set in the order treated by DataAccessLayer!!!
            DbParameter parDeleted = command.CreateParameter();
            parDeleted.ParameterName = "p1_Deleted";
            // This flag takes its database type from DBManager.DbBoolType rather than a fixed
            // DbType.
            parDeleted.DbType = DBManager.DbBoolType;
            parDeleted.Value = objSensorView.Deleted;
            DBManager.dbHelper.PrepareParameter(ref parDeleted);
            command.Parameters.Add(parDeleted);
            DbParameter parTableName = command.CreateParameter();
            parTableName.ParameterName = "p2_TableName";
            parTableName.DbType = DbType.Int32;
            // The enum value itself is assigned with DbType Int32, which matches MapFromReader
            // reading this column back with GetInt32.
            parTableName.Value = objSensorView.TableName;
            DBManager.dbHelper.PrepareParameter(ref parTableName);
            command.Parameters.Add(parTableName);
            DbParameter parPlaceId = command.CreateParameter();
            parPlaceId.ParameterName = "p3_PlaceId";
            parPlaceId.DbType = DbType.Int32;
            parPlaceId.Value = objSensorView.PlaceId;
            DBManager.dbHelper.PrepareParameter(ref parPlaceId);
            command.Parameters.Add(parPlaceId);
            DbParameter parX = command.CreateParameter();
            parX.ParameterName = "p4_X";
            parX.DbType = DbType.Int32;
            parX.Value = objSensorView.X;
            DBManager.dbHelper.PrepareParameter(ref parX);
            command.Parameters.Add(parX);
            DbParameter parY = command.CreateParameter();
            parY.ParameterName = "p5_Y";
            parY.DbType = DbType.Int32;
            parY.Value = objSensorView.Y;
            DBManager.dbHelper.PrepareParameter(ref parY);
            command.Parameters.Add(parY);
        }

        /// <summary>
        /// The public constructor creates an object with no state of its own, since every other
        /// member is static.
        /// </summary>
        public SensorViewMap() { }
    }
}
