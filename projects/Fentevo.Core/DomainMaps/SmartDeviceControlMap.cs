/*
 * Saves SmartDeviceControl objects to a single database table and loads them back, using static
 * methods that build SQL text and bind parameters. The table name and SQL fragments live in static
 * fields that SetSQLs fills. Every statement-building method except the custom-SQL pair reads
 * those fields, so SetSQLs has to run before they are used. Writes bind the 57 non-key fields
 * through AddParameters. Reads turn each row into an object through MapFromReader, which maps
 * columns by position 0 to 57, so the fragments and these two methods must agree on column order
 * and parameter names. Filtered reads, counts and deletes take a caller-written clause plus a
 * DbMapParameter list, and paging and clause preparation are handed to DBManager.dbHelper.
 */
using System;
using System.Collections.Generic;
using System.Text;
using log4net;

using Fentevo.DAL;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using PelmeRia;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// All members are static and the SQL fields are shared across the whole process, so a later
    /// SetSQLs call changes the statements used by every caller from then on, on any thread.
    /// </summary>
    public class SmartDeviceControlMap
    {
        #region Internal Variables
        /// <summary>
        /// Appended directly after the quoted table name in Insert. It therefore carries the column
        /// list and the VALUES part, and its placeholders are what pick up the p1_Deleted to
        /// p57_InputExt parameters bound by AddParameters.
        /// </summary>
        protected static String InsertProperties = string.Empty;
        
        /// <summary>
        /// Column list for every SELECT built here. Its order must match the fixed ordinals in
        /// MapFromReader, with Id at 0 and InputExt at 57, because rows are mapped by position and
        /// not by name. It is readable from outside the class but only SetSQLs writes it.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        
        /// <summary>
        /// Placed after " SET " and before PrimaryKeyWhereClause in Update. It holds the column
        /// assignments whose placeholders refer to the p-numbered parameters from AddParameters.
        /// </summary>
        protected static String UpdateProperties = string.Empty;
        
        /// <summary>
        /// Concatenated with no separator after the table name or UpdateProperties, so it needs its
        /// own leading space and WHERE keyword. It is the clause that consumes the par_Id parameter
        /// bound by Update, Select and Delete.
        /// </summary>
        protected static String PrimaryKeyWhereClause = string.Empty;
        
        /// <summary>
        /// Bare table name. Each statement wraps it in DBManager.IQC on both sides, so the stored
        /// value should not include those quote characters.
        /// </summary>
        protected static String TableName = string.Empty;
        #endregion

        #region Methods
        /// <summary>
        /// Replaces all five fragments in one call and does no checking. Until it runs, the fields
        /// are empty strings and the statements built below are incomplete SQL; for example, Select
        /// would produce "SELECT  FROM" followed by the quote characters. The fragments passed in
        /// must already line up with MapFromReader ordinals and AddParameters names.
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
        /// Prefixes the alias to the first column and to every column that follows a comma plus a
        /// space. Columns joined by a bare comma, or by a comma and a line break, stay unprefixed.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Example: SelectProperties "Id, Deleted, Name" with alias "c" gives "c." + "Id,
            // c.Deleted, c.Name", which is "c.Id, c.Deleted, c.Name". An empty SelectProperties
            // yields just "c.".
            String aliased_sel_props = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return aliased_sel_props;
        }
        /// <summary>
        /// Inserts SmartDeviceControl objSmartDeviceControl object into datasource.
        /// </summary>
        /// <param name="objSmartDeviceControl">Persisted SmartDeviceControl object</param>
        /// <returns>Identity of inserted object</returns>
        public static int Insert(SmartDeviceControl objSmartDeviceControl)
        {
            //create SQL Statement
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            //execute command
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                //set Command.CommandText property
                command.CommandText = sql;

                //prepare parameters
                AddParameters(command, objSmartDeviceControl);

                //execute command through DBHelper class; return identity of inserted row
                objSmartDeviceControl.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(SmartDeviceControl));
            }
            // ExecuteInsert's result has already been written into the passed object's Id, so a
            // caller holding the object sees the new key even without using this return value. The
            // Id property is never bound as a parameter on insert.
            return objSmartDeviceControl.Id;
        }

        /// <summary>
        /// Updates SmartDeviceControl object in datasource.
        /// </summary>
        /// <param name="objSmartDeviceControl">Persisted SmartDeviceControl object</param>
        /// <returns>Affected rows count</returns>
        public static int Update(SmartDeviceControl objSmartDeviceControl)
        {
            //create SQL Statement
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            //execute command
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                //set Command.CommandText property
                command.CommandText = sql;

                //prepare ID primary key parameter
                DbParameter par_id = command.CreateParameter();
                // The key parameter is named par_Id, which is the name PrimaryKeyWhereClause has
                // to refer to. Unlike the field parameters, it is not passed through
                // PrepareParameter.
                par_id.DbType = DbType.Int32;
                par_id.ParameterName = "par_Id";
                // Only the object's Id selects the row to change. If no row has that Id, nothing
                // is updated and the count returned below is 0.
                par_id.Value = objSmartDeviceControl.Id;
                // par_Id goes into the collection first, ahead of the 57 parameters from
                // AddParameters, so the full set is 58 parameters.
                command.Parameters.Add(par_id);

                // Every non-key column is bound, so an update rewrites all 57 fields from the
                // object, not only the ones that changed. A property left at its default value
                // overwrites whatever the row held.
                AddParameters(command, objSmartDeviceControl);

                //return number of affected rows
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Select/load SmartDeviceControl object from database.
        /// </summary>
        /// <param name="id">Primary key - integer</param>
        /// <returns>Loaded SmartDeviceControl object; null if no record found</returns>
        public static SmartDeviceControl Select(int id)
        {
            //create SQL Statement
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            //execute command
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                //set Command.CommandText property
                command.CommandText = sql;

                //prepare ID primary key parameter
                DbParameter par_id = command.CreateParameter();
                // Same par_Id binding as Update and Delete. The id argument goes in unchanged, so
                // an id with no matching row simply produces an empty reader and the method
                // returns null.
                par_id.DbType = DbType.Int32;
                par_id.ParameterName = "par_Id";
                par_id.Value = id;
                command.Parameters.Add(par_id);

                var objSmartDeviceControl = new SmartDeviceControl();

                //initializing reader with object-loading SingleRow behavior
                using (var reader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    //If any records found
                    if (reader.HasRows && reader.Read())
                        objSmartDeviceControl = MapFromReader(reader);
                    else
                        return null;
                }
                // Reached only after a row was read and mapped. CommandBehavior.SingleRow lets the
                // provider stop after the first row, so if the key clause matched several rows,
                // only the first would be mapped.
                return objSmartDeviceControl;
            }

        }

        /// <summary>
        /// Selects/loads all SmartDeviceControl objects from database.
        /// </summary>
        /// <param name="includeDeleted">if true all records are returned, false returns Deleted=false records only.</param>
        /// <returns>Generic list of SmartDeviceControl objects; Empty List if no records found</returns>
        public static List<SmartDeviceControl> SelectAll(Boolean includeDeleted) => 
            SelectAll(includeDeleted, null, null);
        
        /// <summary>
        /// Selects/loads all SmartDeviceControl objects from database.
        /// </summary>
        /// <param name="includeDeleted">if true all records are returned, false returns Deleted=false records only.</param>
        /// <param name="cacheWhereClause">additional clause appended to the query</param>
        /// <param name="dbParams">query parameters</param>
        /// <returns>Generic list of SmartDeviceControl objects; Empty List if no records found</returns>
        public static List<SmartDeviceControl> SelectAll(Boolean includeDeleted,
            string cacheWhereClause=null, List<DbMapParameter> dbParams = null)
        {
            //create SQL Statement
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // cacheWhereClause is appended word for word after a single space, so it must carry
            // its own WHERE keyword. A whitespace-only clause is still appended here, but below it
            // counts as absent when the Deleted connector is chosen.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            //execute command
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // The Deleted filter adds its own " where", or " and" after a given cacheWhereClause.
                if (!includeDeleted)
                {
                    //set whereclause and prepapae parameter
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted="  + DBManager.DbParamChar + "deleted";
                    // Example: with includeDeleted false and cacheWhereClause "where GroupId = 5",
                    // the text becomes "... FROM table where GroupId = 5 and Deleted=" followed by
                    // DbParamChar and "deleted". With a null clause it becomes "... FROM table
                    // where Deleted=...". The clause must therefore end where another condition
                    // may follow.
                    DbParameter par_Deleted = command.CreateParameter();
                    // The parameter name has no DbParamChar prefix. That character appears only in
                    // the SQL text, where it marks the placeholder.
                    par_Deleted.ParameterName = "deleted";
                    // Typed with DbType.Boolean here, whereas AddParameters binds the same column
                    // with DBManager.DbBoolType. Both go through PrepareParameter before being
                    // added.
                    par_Deleted.DbType = DbType.Boolean;
                    par_Deleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref par_Deleted);
                    command.Parameters.Add(par_Deleted);
                }

                // CommandText is assigned only after this block because sql was still being
                // extended by the Deleted filter above. The caller's parameters, which serve
                // placeholders inside cacheWhereClause, are bound after the deleted parameter. A
                // null or empty list binds nothing.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par_Custom = command.CreateParameter();
                        // Name, DbType and Value are copied exactly as given. A null Value is
                        // passed as null, not turned into DBNull.Value as AddParameters does for
                        // strings, and duplicate names would add duplicate parameters.
                        par_Custom.ParameterName = mapParam.Name;
                        par_Custom.DbType = mapParam.ParamType;
                        par_Custom.Value = mapParam.Value;
                        // PrepareParameter takes the parameter by ref and can swap in another
                        // object, so the variable is added to the collection only after that call
                        // returns.
                        DBManager.dbHelper.PrepareParameter(ref par_Custom);
                        command.Parameters.Add(par_Custom);
                    }
                }

                //set Command.CommandText property
                command.CommandText = sql;

                //create generic list of objects
                var list = new List<SmartDeviceControl>();

                //initializing reader
                using (var reader = command.ExecuteReader())
                {
                    //If any records found
                    while (reader.HasRows && reader.Read())
                        list.Add(MapFromReader(reader));
                }

                // Returns a new list, empty when no rows match; the path shown never returns null.
                // HasRows is tested again before each Read, and the loop ends as soon as Read
                // returns false. SelectAll(includeDeleted) is this method with no extra clause or
                // parameters.
                return list;
            }

        }

        /// <summary>
        /// Selects SmartDeviceControl objects from datasource where sqlWhere is fulfilled.
        /// </summary>
        /// <param name="sqlWhere">Where Clause, for example 'a=10 and b=11 or c like "%x"'</param>
        /// <param name="dbParams">filter parameters</param>
        /// <returns>Generic list of SmartDeviceControl objects; Empty List if no records found</returns>
        public static List<SmartDeviceControl> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams) => 
            SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);

        /// <summary>
        /// Shared by SelectAllWhere, which passes 0 for both limit and offset, and SelectOneWhere,
        /// which passes limit 1 and offset 0. Unlike SelectAll it adds no Deleted filter, so rows
        /// flagged as deleted are returned unless sqlWhere excludes them.
        /// </summary>
        public static List<SmartDeviceControl> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The clause joined to the SELECT below is what PrepareWhereClause returns, not the
            // raw argument. It is joined with one space after the quoted table name.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            //create SQL Statement
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // AddOffsetLimitClauses works on the finished statement, so paging is applied after
            // sqlWhere and any ordering it contains. How zero limit or offset values are handled
            // is up to that helper.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            //execute command
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // set Command.CommandText property
                command.CommandText = sql;

                // Here CommandText is already set because the SQL is complete before any
                // parameters are bound. A null or empty dbParams binds nothing, which suits a
                // clause with no placeholders.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        // Each DbMapParameter becomes one provider parameter, with name, DbType
                        // and Value copied directly and no conversion of null to DBNull.Value.
                        var par_Custom = command.CreateParameter();
                        par_Custom.ParameterName = mapParam.Name;
                        par_Custom.DbType = mapParam.ParamType;
                        par_Custom.Value = mapParam.Value;
                        // As in every parameter loop here, the parameter is added only after
                        // PrepareParameter, since that call may replace it through the ref
                        // argument.
                        DBManager.dbHelper.PrepareParameter(ref par_Custom);
                        command.Parameters.Add(par_Custom);
                    }
                }

                //create generic list of objects
                var list = new List<SmartDeviceControl>();

                //initializing reader
                using (var reader = command.ExecuteReader())
                {
                    //If any records found
                    while (reader.HasRows && reader.Read())
                        list.Add(MapFromReader(reader));
                }

                // Each element comes from positional mapping, so the order of SelectProperties
                // decides which property each column lands in. An empty result set gives an empty
                // list.
                return list;
            }

        }
        
        /// <summary>
        /// Selects  SmartDeviceControl objects from datasource; sql argument used directly.
        /// </summary>
        /// <param name="sql">custom sql; expecting all properties to be in the output dataset</param>
        /// <param name="dbParams">query parameters</param>
        /// <returns>Generic list of SmartDeviceControl objects; Empty List if no records found</returns>
        public static List<SmartDeviceControl> SelectAllCustom(string sql, List<DbMapParameter> dbParams) => 
            SlicedSelectAllCustom(sql, dbParams, 0, 0);

        /// <summary>
        /// Runs caller-written SQL with no table name or SelectProperties added, so it does not
        /// depend on SetSQLs. The result set must still present 58 columns in MapFromReader's
        /// order, Id first and InputExt last, because mapping is by ordinal. SelectAllCustom calls
        /// this with limit and offset 0.
        /// </summary>
        public static List<SmartDeviceControl> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, 
            int limit, int offset)
        {
            string sql_sliced = sql;
            // The whole statement, not just a WHERE clause, goes through PrepareWhereClause.
            // AddOffsetLimitClauses then appends paging to the end of the caller's SQL.
            sql_sliced = DBManager.dbHelper.PrepareWhereClause(sql_sliced);
            sql_sliced = DBManager.dbHelper.AddOffsetLimitClauses(sql_sliced, limit, offset);

            //execute command
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // set Command.CommandText property
                command.CommandText = sql_sliced;

                // Parameters are bound exactly as in SlicedSelectAllWhere. The names must match
                // the placeholders the caller wrote into sql.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par_Custom = command.CreateParameter();
                        par_Custom.ParameterName = mapParam.Name;
                        par_Custom.DbType = mapParam.ParamType;
                        par_Custom.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par_Custom);
                        command.Parameters.Add(par_Custom);
                    }
                }

                //create generic list of objects
                var list = new List<SmartDeviceControl>();

                //initializing reader
                using (var reader = command.ExecuteReader())
                {
                    //If any records found
                    while (reader.HasRows && reader.Read())
                        list.Add(MapFromReader(reader));
                }

                // Returns a fresh list per call, empty if the query produced no rows. Columns
                // beyond ordinal 57 in the caller's result are ignored by MapFromReader.
                return list;
            }

        }

        /// <summary>
        /// Selects SmartDeviceControl object from datasource where sqlWhere is fulfilled.
        /// </summary>
        /// <param name="sqlWhere">Where Clause, for example 'a=10 and b=11 or c like "%x"'</param>
        /// <param name="dbParams">filter parameters</param>
        /// <returns>SmartDeviceControl object; null if no record found</returns>
        public static SmartDeviceControl SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for at most one row by passing limit 1 and offset 0. Which row comes back
            // therefore depends on any ORDER BY inside sqlWhere; without one, the database
            // chooses.
            var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            // On the paths shown, SlicedSelectAllWhere always returns a list, so the null return
            // here means the query matched no rows.
            if (list is not null && list.Count > 0)
                return list[0];
            else
                return null;
        }

        /// <summary>
        /// Counts SmartDeviceControl objects in database  filtered by where clause.
        /// </summary>
        /// <param name="sqlWhere"></param>
        /// <param name="dbParams"></param>
        /// <returns>SmartDeviceControl count</returns>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Uses the same PrepareWhereClause step as the selects and adds no Deleted filter.
            // Rows flagged as deleted are counted unless the clause itself excludes them.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // count(*) takes the place of SelectProperties and no offset or limit is added, so the
            // total covers every matching row regardless of paging used in the select methods.
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            //execute command
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                //set Command.CommandText property
                command.CommandText = sql;

                // The parameters serve the placeholders in sqlWhere. They are bound in the same
                // way as in the select methods, and a null or empty list binds nothing.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par_Custom = command.CreateParameter();
                        par_Custom.ParameterName = mapParam.Name;
                        par_Custom.DbType = mapParam.ParamType;
                        par_Custom.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par_Custom);
                        command.Parameters.Add(par_Custom);
                    }
                }

                //return number of rows in table
                int cnt = Convert.ToInt32(command.ExecuteScalar());

                // Convert.ToInt32 turns the scalar into an int whatever numeric type the provider
                // returns for count(*); for example, a 64-bit value of 12 becomes 12. A count
                // above int.MaxValue would throw OverflowException rather than wrap.
                return cnt;
            }
        }

        /// <summary>
        /// Deletes SmartDeviceControl object to datasource.
        /// </summary>
        /// <param name="objSmartDeviceControl">Persisted SmartDeviceControl object</param>
        /// <returns>Affected rows count</returns>
        public static int Delete(SmartDeviceControl objSmartDeviceControl)
        {
            //create SQL Statement
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            //execute command
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                //set Command.CommandText property
                command.CommandText = sql;

                //prepare ID primary key parameter
                DbParameter par_id = command.CreateParameter();
                // Deletes by Id alone and removes the row itself; the Deleted flag is neither
                // checked nor set. Only the object's Id is read, so a null object throws when
                // Value is assigned, before the command executes.
                par_id.DbType = DbType.Int32;
                par_id.ParameterName = "par_Id";
                par_id.Value = objSmartDeviceControl.Id;
                // par_Id is the only parameter, and it is again not passed through
                // PrepareParameter. A return value of 0 means no row had that Id.
                command.Parameters.Add(par_id);

                //return number of affected rows
                return command.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Deletes SmartDeviceControl objects in datasource by where filter
        /// </summary>
        /// <param name="sqlWhere">custom where query - where keyword is up to implementer: you can include multiple conditions or use different keyword: join, limit, in...</param>
        /// <param name="dbParams">filter parameters</param>
        /// <returns>deleted rows count</returns>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // The prepared clause is the only restriction on this DELETE, so it must select
            // exactly the rows to remove. Matching rows are removed outright whatever their
            // Deleted flag holds.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            //create SQL Statement
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            //execute command
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                //set Command.CommandText property
                command.CommandText = sql;

                // The filter parameters are bound just as in Count and the selects. A null or
                // empty list is allowed when the clause contains no placeholders.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par_Custom = command.CreateParameter();
                        par_Custom.ParameterName = mapParam.Name;
                        par_Custom.DbType = mapParam.ParamType;
                        par_Custom.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par_Custom);
                        command.Parameters.Add(par_Custom);
                    }
                }

                //return number of deleted rows
                int cnt = Convert.ToInt32(command.ExecuteNonQuery());

                // ExecuteNonQuery already returns an int, so the Convert.ToInt32 call leaves the
                // value unchanged. 0 means nothing matched the clause.
                return cnt;
            }

        }


        /// <summary>
        /// Map properties from DbReader to SmartDeviceControl object.
        /// </summary>
        /// <param name="dbReader">Positioned DbReader object.</param>
        /// <returns>Mapped SmartDeviceControl object</returns>
        public static SmartDeviceControl MapFromReader(DbDataReader dbReader)
        {
            // Starts from a new object, so any column that is NULL leaves its property at whatever
            // SmartDeviceControl's own initialisation set. Reads strictly by ordinal 0 to 57 and
            // ignores column names, so the reader must already be positioned on a row and its
            // columns must be in exactly this order.
            var objSmartDeviceControl = new SmartDeviceControl();
            // Column 0 is the key. AddParameters never binds it, because Insert gets the Id back
            // from ExecuteInsert, while Update, Select and Delete bind it separately as par_Id.
            if (!dbReader.IsDBNull(0)) objSmartDeviceControl.Id = dbReader.GetInt32(0);//internal primary key
            // Boolean columns are read through GetValue and Convert.ToBoolean, so both boolean and
            // numeric storage map: 0 becomes false and any nonzero number becomes true.
            if (!dbReader.IsDBNull(1)) objSmartDeviceControl.Deleted = Convert.ToBoolean(dbReader.GetValue(1));//deleted flag
            // Text columns use GetString, which expects the provider to hand back a string for
            // that ordinal. The five string properties are the only ones AddParameters can store
            // as NULL.
            if (!dbReader.IsDBNull(2)) objSmartDeviceControl.Name = dbReader.GetString(2);//Name
            // Enum columns are read as Int32 and cast. A stored number with no matching
            // SmartHouseControlTypes member still casts without error and gives an enum value that
            // is not one of the named members.
            if (!dbReader.IsDBNull(3)) objSmartDeviceControl.Type = (SmartHouseControlTypes)dbReader.GetInt32(3);//Type
            if (!dbReader.IsDBNull(4)) objSmartDeviceControl.ControllerId = dbReader.GetInt32(4);//ControllerId
            if (!dbReader.IsDBNull(5)) objSmartDeviceControl.PlaceId = dbReader.GetInt32(5);//PlaceId
            if (!dbReader.IsDBNull(6)) objSmartDeviceControl.ReaderId = dbReader.GetInt32(6);//ReaderId
            if (!dbReader.IsDBNull(7)) objSmartDeviceControl.Disabled = Convert.ToBoolean(dbReader.GetValue(7));//Disabled
            if (!dbReader.IsDBNull(8)) objSmartDeviceControl.Hidden = Convert.ToBoolean(dbReader.GetValue(8));//Hidden
            if (!dbReader.IsDBNull(9)) objSmartDeviceControl.IsFavorite = Convert.ToBoolean(dbReader.GetValue(9));//IsFavorite
            // Integer columns are copied as read, with no range check; a stored -5 arrives as -5.
            if (!dbReader.IsDBNull(10)) objSmartDeviceControl.ThermostatT0 = dbReader.GetInt32(10);//ThermostatT0
            if (!dbReader.IsDBNull(11)) objSmartDeviceControl.ThermostatT1 = dbReader.GetInt32(11);//ThermostatT1
            if (!dbReader.IsDBNull(12)) objSmartDeviceControl.ThermostatT2 = dbReader.GetInt32(12);//ThermostatT2
            if (!dbReader.IsDBNull(13)) objSmartDeviceControl.ThermostatPartyTempTime = dbReader.GetInt32(13);//ThermostatPartyTempTime
            if (!dbReader.IsDBNull(14)) objSmartDeviceControl.SettableValue = dbReader.GetInt32(14);//SettableValue
            if (!dbReader.IsDBNull(15)) objSmartDeviceControl.ControllerIdB = dbReader.GetInt32(15);//ControllerIdB
            if (!dbReader.IsDBNull(16)) objSmartDeviceControl.ShadesTime = dbReader.GetInt32(16);//ShadesTime
            if (!dbReader.IsDBNull(17)) objSmartDeviceControl.DoorOpenTime = dbReader.GetInt32(17);//DoorOpenTime
            if (!dbReader.IsDBNull(18)) objSmartDeviceControl.PreAlarmTime = dbReader.GetInt32(18);//PreAlarmTime
            // The DimmerTypes, MacroActionTypes, SensorTypes, SmartHouseCameraTypes,
            // SensorConditions and ContactorTypes columns follow the same pattern as Type: read as
            // Int32, then cast.
            if (!dbReader.IsDBNull(19)) objSmartDeviceControl.SelectedDimmerType = (DimmerTypes)dbReader.GetInt32(19);//SelectedDimmerType
            if (!dbReader.IsDBNull(20)) objSmartDeviceControl.DimmerValue = dbReader.GetInt32(20);//DimmerValue
            // The stored integer is cast to MacroActionTypes, so this property holds whatever
            // MacroActionTypes value carries that number.
            if (!dbReader.IsDBNull(21)) objSmartDeviceControl.SelectedThermostatType = (MacroActionTypes)dbReader.GetInt32(21);//SelectedThermostatType
            if (!dbReader.IsDBNull(22)) objSmartDeviceControl.IndexFlags = dbReader.GetInt32(22);//IndexFlags
            if (!dbReader.IsDBNull(23)) objSmartDeviceControl.IndexFlagsB = dbReader.GetInt32(23);//IndexFlagsB
            if (!dbReader.IsDBNull(24)) objSmartDeviceControl.NCInput = Convert.ToBoolean(dbReader.GetValue(24));//NCInput
            if (!dbReader.IsDBNull(25)) objSmartDeviceControl.SelectedTemperatureSensorLocation = (SensorTypes)dbReader.GetInt32(25);//SelectedTemperatureSensorLocation
            if (!dbReader.IsDBNull(26)) objSmartDeviceControl.MaskedInputs = Convert.ToBoolean(dbReader.GetValue(26));//MaskedInputs
            if (!dbReader.IsDBNull(27)) objSmartDeviceControl.SwitchDelay = dbReader.GetInt32(27);//SwitchDelay
            if (!dbReader.IsDBNull(28)) objSmartDeviceControl.ExecuteControl = dbReader.GetInt32(28);//ExecuteControl
            if (!dbReader.IsDBNull(29)) objSmartDeviceControl.ExecuteDelay = dbReader.GetInt32(29);//ExecuteDelay
            if (!dbReader.IsDBNull(30)) objSmartDeviceControl.StartMacro = Convert.ToBoolean(dbReader.GetValue(30));//StartMacro
            if (!dbReader.IsDBNull(31)) objSmartDeviceControl.CustomControlIcon = dbReader.GetString(31);//CustomControlIcon
            if (!dbReader.IsDBNull(32)) objSmartDeviceControl.ExecuteNotification = dbReader.GetInt32(32);//ExecuteNotification
            if (!dbReader.IsDBNull(33)) objSmartDeviceControl.CameraIPAddress = dbReader.GetString(33);//CameraIPAddress
            if (!dbReader.IsDBNull(34)) objSmartDeviceControl.CameraChannel = dbReader.GetInt32(34);//CameraChannel
            if (!dbReader.IsDBNull(35)) objSmartDeviceControl.CameraUsername = dbReader.GetString(35);//CameraUsername
            // Read back exactly as stored; AddParameters writes this value as an ordinary string
            // parameter.
            if (!dbReader.IsDBNull(36)) objSmartDeviceControl.CameraPassword = dbReader.GetString(36);//CameraPassword
            if (!dbReader.IsDBNull(37)) objSmartDeviceControl.SelectedCameraType = (SmartHouseCameraTypes)dbReader.GetInt32(37);//SelectedCameraType
            if (!dbReader.IsDBNull(38)) objSmartDeviceControl.ExecuteDelaySecond = dbReader.GetInt32(38);//ExecuteDelaySecond
            if (!dbReader.IsDBNull(39)) objSmartDeviceControl.SwitchDelaySecond = dbReader.GetInt32(39);//SwitchDelaySecond
            if (!dbReader.IsDBNull(40)) objSmartDeviceControl.Position = dbReader.GetInt32(40);//Position
            if (!dbReader.IsDBNull(41)) objSmartDeviceControl.MinimalDimmerValue = dbReader.GetInt32(41);//MinimalDimmerValue
            if (!dbReader.IsDBNull(42)) objSmartDeviceControl.MaximalDimmerValue = dbReader.GetInt32(42);//MaximalDimmerValue
            if (!dbReader.IsDBNull(43)) objSmartDeviceControl.IsAvailableInAndroidAuto = Convert.ToBoolean(dbReader.GetValue(43));//IsAvailableInAndroidAuto
            if (!dbReader.IsDBNull(44)) objSmartDeviceControl.SelectedTemperatureSensorCondition = (SensorConditions)dbReader.GetInt32(44);//SelectedTemperatureSensorCondition
            if (!dbReader.IsDBNull(45)) objSmartDeviceControl.ConditionVariable = dbReader.GetInt32(45);//ConditionVariable
            if (!dbReader.IsDBNull(46)) objSmartDeviceControl.SegmentValue1 = dbReader.GetInt32(46);//SegmentValue1
            if (!dbReader.IsDBNull(47)) objSmartDeviceControl.SegmentValue2 = dbReader.GetInt32(47);//SegmentValue2
            if (!dbReader.IsDBNull(48)) objSmartDeviceControl.SegmentValue3 = dbReader.GetInt32(48);//SegmentValue3
            if (!dbReader.IsDBNull(49)) objSmartDeviceControl.IsChartVisible = Convert.ToBoolean(dbReader.GetValue(49));//IsChartVisible
            if (!dbReader.IsDBNull(50)) objSmartDeviceControl.VariabeOperation = dbReader.GetInt32(50);//VariabeOperation
            if (!dbReader.IsDBNull(51)) objSmartDeviceControl.PaletteId = dbReader.GetInt32(51);//PaletteId
            if (!dbReader.IsDBNull(52)) objSmartDeviceControl.GroupId = dbReader.GetInt32(52);//GroupId
            if (!dbReader.IsDBNull(53)) objSmartDeviceControl.CarPosition = dbReader.GetInt32(53);//CarPosition
            if (!dbReader.IsDBNull(54)) objSmartDeviceControl.ContactorType = (ContactorTypes)dbReader.GetInt32(54);//ContactorType
            if (!dbReader.IsDBNull(55)) objSmartDeviceControl.SegmentValue4 = dbReader.GetInt32(55);//SegmentValue4
            if (!dbReader.IsDBNull(56)) objSmartDeviceControl.DatabaseChangeWaiting = Convert.ToBoolean(dbReader.GetValue(56));//DatabaseChangeWaiting
            // Column 57 is the last one read. Adding a column means extending SelectProperties,
            // this method and AddParameters together at the same position, or every later column
            // shifts.
            if (!dbReader.IsDBNull(57)) objSmartDeviceControl.InputExt = dbReader.GetInt32(57);//InputExt
           
            // Returned as mapped, with no check on Deleted. Whether flagged rows are excluded
            // depends entirely on the query that produced the reader.
            return objSmartDeviceControl;

        }

        /// <summary>
        /// Adds parameteres to the DbCommand. 
        /// Utility method used by INSERT and UPDATE methods for preparing command.Parameters collection.
        /// </summary>
        /// <param name="command">Command with Parameters collection.</param>
        /// <param name="objSmartDeviceControl">Object to persist.</param>
        public static void AddParameters(FentevoCommand command, SmartDeviceControl objSmartDeviceControl)
        {
            // Binds the 57 non-key fields in column order, named p1 to p57 so that each number
            // equals the MapFromReader ordinal: p1_Deleted is ordinal 1 and p57_InputExt is
            // ordinal 57. Each parameter is created, typed, given its value, passed through
            // PrepareParameter and only then added.
            DbParameter par_Deleted = command.CreateParameter();
            par_Deleted.ParameterName = "p1_Deleted";
            // Boolean fields are typed with DBManager.DbBoolType rather than a fixed DbType, so
            // DBManager decides the parameter type for every flag column in this method.
            par_Deleted.DbType = DBManager.DbBoolType;
            par_Deleted.Value = objSmartDeviceControl.Deleted;
            DBManager.dbHelper.PrepareParameter(ref par_Deleted);
            command.Parameters.Add(par_Deleted);
            DbParameter par_Name = command.CreateParameter();
            par_Name.ParameterName = "p2_Name";
            par_Name.DbType = DbType.String;
            // A null string becomes DBNull.Value because ADO.NET treats a null Value as no value
            // supplied, not as SQL NULL. The same handling applies to the five string fields:
            // Name, CustomControlIcon, CameraIPAddress, CameraUsername and CameraPassword.
            if (objSmartDeviceControl.Name != null) par_Name.Value = objSmartDeviceControl.Name;//Name
            else par_Name.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_Name);
            command.Parameters.Add(par_Name);
            DbParameter par_Type = command.CreateParameter();
            par_Type.ParameterName = "p3_Type";
            par_Type.DbType = DbType.Int32;
            // The enum is bound as DbType.Int32, so its numeric value reaches the column, and
            // MapFromReader later casts it back to SmartHouseControlTypes.
            par_Type.Value = objSmartDeviceControl.Type;
            DBManager.dbHelper.PrepareParameter(ref par_Type);
            command.Parameters.Add(par_Type);
            DbParameter par_ControllerId = command.CreateParameter();
            par_ControllerId.ParameterName = "p4_ControllerId";
            par_ControllerId.DbType = DbType.Int32;
            // Integer properties are bound directly with no null handling, so a ControllerId of 0
            // is stored as 0 rather than NULL.
            par_ControllerId.Value = objSmartDeviceControl.ControllerId;
            DBManager.dbHelper.PrepareParameter(ref par_ControllerId);
            command.Parameters.Add(par_ControllerId);
            DbParameter par_PlaceId = command.CreateParameter();
            par_PlaceId.ParameterName = "p5_PlaceId";
            par_PlaceId.DbType = DbType.Int32;
            par_PlaceId.Value = objSmartDeviceControl.PlaceId;
            DBManager.dbHelper.PrepareParameter(ref par_PlaceId);
            command.Parameters.Add(par_PlaceId);
            DbParameter par_ReaderId = command.CreateParameter();
            par_ReaderId.ParameterName = "p6_ReaderId";
            par_ReaderId.DbType = DbType.Int32;
            par_ReaderId.Value = objSmartDeviceControl.ReaderId;
            DBManager.dbHelper.PrepareParameter(ref par_ReaderId);
            command.Parameters.Add(par_ReaderId);
            DbParameter par_Disabled = command.CreateParameter();
            par_Disabled.ParameterName = "p7_Disabled";
            // Same DBManager.DbBoolType typing as Deleted. MapFromReader reads this column back
            // through Convert.ToBoolean.
            par_Disabled.DbType = DBManager.DbBoolType;
            par_Disabled.Value = objSmartDeviceControl.Disabled;
            DBManager.dbHelper.PrepareParameter(ref par_Disabled);
            command.Parameters.Add(par_Disabled);
            DbParameter par_Hidden = command.CreateParameter();
            par_Hidden.ParameterName = "p8_Hidden";
            par_Hidden.DbType = DBManager.DbBoolType;
            par_Hidden.Value = objSmartDeviceControl.Hidden;
            DBManager.dbHelper.PrepareParameter(ref par_Hidden);
            command.Parameters.Add(par_Hidden);
            DbParameter par_IsFavorite = command.CreateParameter();
            par_IsFavorite.ParameterName = "p9_IsFavorite";
            par_IsFavorite.DbType = DBManager.DbBoolType;
            par_IsFavorite.Value = objSmartDeviceControl.IsFavorite;
            DBManager.dbHelper.PrepareParameter(ref par_IsFavorite);
            command.Parameters.Add(par_IsFavorite);
            DbParameter par_ThermostatT0 = command.CreateParameter();
            par_ThermostatT0.ParameterName = "p10_ThermostatT0";
            par_ThermostatT0.DbType = DbType.Int32;
            par_ThermostatT0.Value = objSmartDeviceControl.ThermostatT0;
            DBManager.dbHelper.PrepareParameter(ref par_ThermostatT0);
            command.Parameters.Add(par_ThermostatT0);
            DbParameter par_ThermostatT1 = command.CreateParameter();
            par_ThermostatT1.ParameterName = "p11_ThermostatT1";
            par_ThermostatT1.DbType = DbType.Int32;
            par_ThermostatT1.Value = objSmartDeviceControl.ThermostatT1;
            DBManager.dbHelper.PrepareParameter(ref par_ThermostatT1);
            command.Parameters.Add(par_ThermostatT1);
            DbParameter par_ThermostatT2 = command.CreateParameter();
            par_ThermostatT2.ParameterName = "p12_ThermostatT2";
            par_ThermostatT2.DbType = DbType.Int32;
            par_ThermostatT2.Value = objSmartDeviceControl.ThermostatT2;
            DBManager.dbHelper.PrepareParameter(ref par_ThermostatT2);
            command.Parameters.Add(par_ThermostatT2);
            DbParameter par_ThermostatPartyTempTime = command.CreateParameter();
            par_ThermostatPartyTempTime.ParameterName = "p13_ThermostatPartyTempTime";
            par_ThermostatPartyTempTime.DbType = DbType.Int32;
            par_ThermostatPartyTempTime.Value = objSmartDeviceControl.ThermostatPartyTempTime;
            DBManager.dbHelper.PrepareParameter(ref par_ThermostatPartyTempTime);
            command.Parameters.Add(par_ThermostatPartyTempTime);
            DbParameter par_SettableValue = command.CreateParameter();
            par_SettableValue.ParameterName = "p14_SettableValue";
            par_SettableValue.DbType = DbType.Int32;
            par_SettableValue.Value = objSmartDeviceControl.SettableValue;
            DBManager.dbHelper.PrepareParameter(ref par_SettableValue);
            command.Parameters.Add(par_SettableValue);
            DbParameter par_ControllerIdB = command.CreateParameter();
            par_ControllerIdB.ParameterName = "p15_ControllerIdB";
            par_ControllerIdB.DbType = DbType.Int32;
            par_ControllerIdB.Value = objSmartDeviceControl.ControllerIdB;
            DBManager.dbHelper.PrepareParameter(ref par_ControllerIdB);
            command.Parameters.Add(par_ControllerIdB);
            DbParameter par_ShadesTime = command.CreateParameter();
            par_ShadesTime.ParameterName = "p16_ShadesTime";
            par_ShadesTime.DbType = DbType.Int32;
            par_ShadesTime.Value = objSmartDeviceControl.ShadesTime;
            DBManager.dbHelper.PrepareParameter(ref par_ShadesTime);
            command.Parameters.Add(par_ShadesTime);
            DbParameter par_DoorOpenTime = command.CreateParameter();
            par_DoorOpenTime.ParameterName = "p17_DoorOpenTime";
            par_DoorOpenTime.DbType = DbType.Int32;
            par_DoorOpenTime.Value = objSmartDeviceControl.DoorOpenTime;
            DBManager.dbHelper.PrepareParameter(ref par_DoorOpenTime);
            command.Parameters.Add(par_DoorOpenTime);
            DbParameter par_PreAlarmTime = command.CreateParameter();
            par_PreAlarmTime.ParameterName = "p18_PreAlarmTime";
            par_PreAlarmTime.DbType = DbType.Int32;
            par_PreAlarmTime.Value = objSmartDeviceControl.PreAlarmTime;
            DBManager.dbHelper.PrepareParameter(ref par_PreAlarmTime);
            command.Parameters.Add(par_PreAlarmTime);
            // The enum-typed properties from here on are bound the same way as Type, as
            // DbType.Int32. They are SelectedDimmerType, SelectedThermostatType,
            // SelectedTemperatureSensorLocation, SelectedCameraType,
            // SelectedTemperatureSensorCondition and ContactorType.
            DbParameter par_SelectedDimmerType = command.CreateParameter();
            par_SelectedDimmerType.ParameterName = "p19_SelectedDimmerType";
            par_SelectedDimmerType.DbType = DbType.Int32;
            par_SelectedDimmerType.Value = objSmartDeviceControl.SelectedDimmerType;
            DBManager.dbHelper.PrepareParameter(ref par_SelectedDimmerType);
            command.Parameters.Add(par_SelectedDimmerType);
            DbParameter par_DimmerValue = command.CreateParameter();
            par_DimmerValue.ParameterName = "p20_DimmerValue";
            par_DimmerValue.DbType = DbType.Int32;
            par_DimmerValue.Value = objSmartDeviceControl.DimmerValue;
            DBManager.dbHelper.PrepareParameter(ref par_DimmerValue);
            command.Parameters.Add(par_DimmerValue);
            DbParameter par_SelectedThermostatType = command.CreateParameter();
            par_SelectedThermostatType.ParameterName = "p21_SelectedThermostatType";
            par_SelectedThermostatType.DbType = DbType.Int32;
            par_SelectedThermostatType.Value = objSmartDeviceControl.SelectedThermostatType;
            DBManager.dbHelper.PrepareParameter(ref par_SelectedThermostatType);
            command.Parameters.Add(par_SelectedThermostatType);
            // Flag words are bound as plain Int32 values; no bits are masked or checked here, so
            // the whole integer is stored as held.
            DbParameter par_IndexFlags = command.CreateParameter();
            par_IndexFlags.ParameterName = "p22_IndexFlags";
            par_IndexFlags.DbType = DbType.Int32;
            par_IndexFlags.Value = objSmartDeviceControl.IndexFlags;
            DBManager.dbHelper.PrepareParameter(ref par_IndexFlags);
            command.Parameters.Add(par_IndexFlags);
            DbParameter par_IndexFlagsB = command.CreateParameter();
            par_IndexFlagsB.ParameterName = "p23_IndexFlagsB";
            par_IndexFlagsB.DbType = DbType.Int32;
            par_IndexFlagsB.Value = objSmartDeviceControl.IndexFlagsB;
            DBManager.dbHelper.PrepareParameter(ref par_IndexFlagsB);
            command.Parameters.Add(par_IndexFlagsB);
            DbParameter par_NCInput = command.CreateParameter();
            par_NCInput.ParameterName = "p24_NCInput";
            par_NCInput.DbType = DBManager.DbBoolType;
            par_NCInput.Value = objSmartDeviceControl.NCInput;
            DBManager.dbHelper.PrepareParameter(ref par_NCInput);
            command.Parameters.Add(par_NCInput);
            DbParameter par_SelectedTemperatureSensorLocation = command.CreateParameter();
            // This name stops at 30 characters: p25_ plus SelectedTemperatureSensor plus L. The
            // placeholder for this column in InsertProperties and UpdateProperties must use this
            // shortened form exactly, not the full property name.
            par_SelectedTemperatureSensorLocation.ParameterName = "p25_SelectedTemperatureSensorL";
            par_SelectedTemperatureSensorLocation.DbType = DbType.Int32;
            par_SelectedTemperatureSensorLocation.Value = objSmartDeviceControl.SelectedTemperatureSensorLocation;
            DBManager.dbHelper.PrepareParameter(ref par_SelectedTemperatureSensorLocation);
            command.Parameters.Add(par_SelectedTemperatureSensorLocation);
            DbParameter par_MaskedInputs = command.CreateParameter();
            par_MaskedInputs.ParameterName = "p26_MaskedInputs";
            par_MaskedInputs.DbType = DBManager.DbBoolType;
            par_MaskedInputs.Value = objSmartDeviceControl.MaskedInputs;
            DBManager.dbHelper.PrepareParameter(ref par_MaskedInputs);
            command.Parameters.Add(par_MaskedInputs);
            DbParameter par_SwitchDelay = command.CreateParameter();
            par_SwitchDelay.ParameterName = "p27_SwitchDelay";
            par_SwitchDelay.DbType = DbType.Int32;
            par_SwitchDelay.Value = objSmartDeviceControl.SwitchDelay;
            DBManager.dbHelper.PrepareParameter(ref par_SwitchDelay);
            command.Parameters.Add(par_SwitchDelay);
            DbParameter par_ExecuteControl = command.CreateParameter();
            par_ExecuteControl.ParameterName = "p28_ExecuteControl";
            par_ExecuteControl.DbType = DbType.Int32;
            par_ExecuteControl.Value = objSmartDeviceControl.ExecuteControl;
            DBManager.dbHelper.PrepareParameter(ref par_ExecuteControl);
            command.Parameters.Add(par_ExecuteControl);
            DbParameter par_ExecuteDelay = command.CreateParameter();
            par_ExecuteDelay.ParameterName = "p29_ExecuteDelay";
            par_ExecuteDelay.DbType = DbType.Int32;
            par_ExecuteDelay.Value = objSmartDeviceControl.ExecuteDelay;
            DBManager.dbHelper.PrepareParameter(ref par_ExecuteDelay);
            command.Parameters.Add(par_ExecuteDelay);
            DbParameter par_StartMacro = command.CreateParameter();
            par_StartMacro.ParameterName = "p30_StartMacro";
            par_StartMacro.DbType = DBManager.DbBoolType;
            par_StartMacro.Value = objSmartDeviceControl.StartMacro;
            DBManager.dbHelper.PrepareParameter(ref par_StartMacro);
            command.Parameters.Add(par_StartMacro);
            DbParameter par_CustomControlIcon = command.CreateParameter();
            par_CustomControlIcon.ParameterName = "p31_CustomControlIcon";
            par_CustomControlIcon.DbType = DbType.String;
            // CustomControlIcon follows the string rule: a null property is stored as
            // DBNull.Value, and any other value, including an empty string, is stored as given.
            if (objSmartDeviceControl.CustomControlIcon != null) par_CustomControlIcon.Value = objSmartDeviceControl.CustomControlIcon;//CustomControlIcon
            else par_CustomControlIcon.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_CustomControlIcon);
            command.Parameters.Add(par_CustomControlIcon);
            DbParameter par_ExecuteNotification = command.CreateParameter();
            par_ExecuteNotification.ParameterName = "p32_ExecuteNotification";
            par_ExecuteNotification.DbType = DbType.Int32;
            par_ExecuteNotification.Value = objSmartDeviceControl.ExecuteNotification;
            DBManager.dbHelper.PrepareParameter(ref par_ExecuteNotification);
            command.Parameters.Add(par_ExecuteNotification);
            DbParameter par_CameraIPAddress = command.CreateParameter();
            par_CameraIPAddress.ParameterName = "p33_CameraIPAddress";
            par_CameraIPAddress.DbType = DbType.String;
            // The address is bound as text exactly as the object holds it; nothing here parses or
            // checks its format.
            if (objSmartDeviceControl.CameraIPAddress != null) par_CameraIPAddress.Value = objSmartDeviceControl.CameraIPAddress;//CameraIPAddress
            else par_CameraIPAddress.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_CameraIPAddress);
            command.Parameters.Add(par_CameraIPAddress);
            DbParameter par_CameraChannel = command.CreateParameter();
            par_CameraChannel.ParameterName = "p34_CameraChannel";
            par_CameraChannel.DbType = DbType.Int32;
            par_CameraChannel.Value = objSmartDeviceControl.CameraChannel;
            DBManager.dbHelper.PrepareParameter(ref par_CameraChannel);
            command.Parameters.Add(par_CameraChannel);
            DbParameter par_CameraUsername = command.CreateParameter();
            par_CameraUsername.ParameterName = "p35_CameraUsername";
            par_CameraUsername.DbType = DbType.String;
            if (objSmartDeviceControl.CameraUsername != null) par_CameraUsername.Value = objSmartDeviceControl.CameraUsername;//CameraUsername
            else par_CameraUsername.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_CameraUsername);
            command.Parameters.Add(par_CameraUsername);
            DbParameter par_CameraPassword = command.CreateParameter();
            par_CameraPassword.ParameterName = "p36_CameraPassword";
            par_CameraPassword.DbType = DbType.String;
            // Bound as an ordinary DbType.String, like the other strings, with null turned into
            // DBNull.Value.
            if (objSmartDeviceControl.CameraPassword != null) par_CameraPassword.Value = objSmartDeviceControl.CameraPassword;//CameraPassword
            else par_CameraPassword.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref par_CameraPassword);
            command.Parameters.Add(par_CameraPassword);
            DbParameter par_SelectedCameraType = command.CreateParameter();
            par_SelectedCameraType.ParameterName = "p37_SelectedCameraType";
            par_SelectedCameraType.DbType = DbType.Int32;
            par_SelectedCameraType.Value = objSmartDeviceControl.SelectedCameraType;
            DBManager.dbHelper.PrepareParameter(ref par_SelectedCameraType);
            command.Parameters.Add(par_SelectedCameraType);
            DbParameter par_ExecuteDelaySecond = command.CreateParameter();
            par_ExecuteDelaySecond.ParameterName = "p38_ExecuteDelaySecond";
            par_ExecuteDelaySecond.DbType = DbType.Int32;
            par_ExecuteDelaySecond.Value = objSmartDeviceControl.ExecuteDelaySecond;
            DBManager.dbHelper.PrepareParameter(ref par_ExecuteDelaySecond);
            command.Parameters.Add(par_ExecuteDelaySecond);
            DbParameter par_SwitchDelaySecond = command.CreateParameter();
            par_SwitchDelaySecond.ParameterName = "p39_SwitchDelaySecond";
            par_SwitchDelaySecond.DbType = DbType.Int32;
            par_SwitchDelaySecond.Value = objSmartDeviceControl.SwitchDelaySecond;
            DBManager.dbHelper.PrepareParameter(ref par_SwitchDelaySecond);
            command.Parameters.Add(par_SwitchDelaySecond);
            DbParameter par_Position = command.CreateParameter();
            par_Position.ParameterName = "p40_Position";
            par_Position.DbType = DbType.Int32;
            par_Position.Value = objSmartDeviceControl.Position;
            DBManager.dbHelper.PrepareParameter(ref par_Position);
            command.Parameters.Add(par_Position);
            DbParameter par_MinimalDimmerValue = command.CreateParameter();
            par_MinimalDimmerValue.ParameterName = "p41_MinimalDimmerValue";
            par_MinimalDimmerValue.DbType = DbType.Int32;
            par_MinimalDimmerValue.Value = objSmartDeviceControl.MinimalDimmerValue;
            DBManager.dbHelper.PrepareParameter(ref par_MinimalDimmerValue);
            command.Parameters.Add(par_MinimalDimmerValue);
            DbParameter par_MaximalDimmerValue = command.CreateParameter();
            par_MaximalDimmerValue.ParameterName = "p42_MaximalDimmerValue";
            par_MaximalDimmerValue.DbType = DbType.Int32;
            par_MaximalDimmerValue.Value = objSmartDeviceControl.MaximalDimmerValue;
            DBManager.dbHelper.PrepareParameter(ref par_MaximalDimmerValue);
            command.Parameters.Add(par_MaximalDimmerValue);
            DbParameter par_IsAvailableInAndroidAuto = command.CreateParameter();
            par_IsAvailableInAndroidAuto.ParameterName = "p43_IsAvailableInAndroidAuto";
            par_IsAvailableInAndroidAuto.DbType = DBManager.DbBoolType;
            par_IsAvailableInAndroidAuto.Value = objSmartDeviceControl.IsAvailableInAndroidAuto;
            DBManager.dbHelper.PrepareParameter(ref par_IsAvailableInAndroidAuto);
            command.Parameters.Add(par_IsAvailableInAndroidAuto);
            DbParameter par_SelectedTemperatureSensorCondition = command.CreateParameter();
            // Also cut to 30 characters: p44_ plus SelectedTemperatureSensor plus C. The fragment
            // placeholders must use this form, and p25 and p44 differ only in that final letter
            // and their numbers.
            par_SelectedTemperatureSensorCondition.ParameterName = "p44_SelectedTemperatureSensorC";
            par_SelectedTemperatureSensorCondition.DbType = DbType.Int32;
            par_SelectedTemperatureSensorCondition.Value = objSmartDeviceControl.SelectedTemperatureSensorCondition;
            DBManager.dbHelper.PrepareParameter(ref par_SelectedTemperatureSensorCondition);
            command.Parameters.Add(par_SelectedTemperatureSensorCondition);
            DbParameter par_ConditionVariable = command.CreateParameter();
            par_ConditionVariable.ParameterName = "p45_ConditionVariable";
            par_ConditionVariable.DbType = DbType.Int32;
            par_ConditionVariable.Value = objSmartDeviceControl.ConditionVariable;
            DBManager.dbHelper.PrepareParameter(ref par_ConditionVariable);
            command.Parameters.Add(par_ConditionVariable);
            DbParameter par_SegmentValue1 = command.CreateParameter();
            par_SegmentValue1.ParameterName = "p46_SegmentValue1";
            par_SegmentValue1.DbType = DbType.Int32;
            par_SegmentValue1.Value = objSmartDeviceControl.SegmentValue1;
            DBManager.dbHelper.PrepareParameter(ref par_SegmentValue1);
            command.Parameters.Add(par_SegmentValue1);
            DbParameter par_SegmentValue2 = command.CreateParameter();
            par_SegmentValue2.ParameterName = "p47_SegmentValue2";
            par_SegmentValue2.DbType = DbType.Int32;
            par_SegmentValue2.Value = objSmartDeviceControl.SegmentValue2;
            DBManager.dbHelper.PrepareParameter(ref par_SegmentValue2);
            command.Parameters.Add(par_SegmentValue2);
            DbParameter par_SegmentValue3 = command.CreateParameter();
            par_SegmentValue3.ParameterName = "p48_SegmentValue3";
            par_SegmentValue3.DbType = DbType.Int32;
            par_SegmentValue3.Value = objSmartDeviceControl.SegmentValue3;
            DBManager.dbHelper.PrepareParameter(ref par_SegmentValue3);
            command.Parameters.Add(par_SegmentValue3);
            DbParameter par_IsChartVisible = command.CreateParameter();
            par_IsChartVisible.ParameterName = "p49_IsChartVisible";
            par_IsChartVisible.DbType = DBManager.DbBoolType;
            par_IsChartVisible.Value = objSmartDeviceControl.IsChartVisible;
            DBManager.dbHelper.PrepareParameter(ref par_IsChartVisible);
            command.Parameters.Add(par_IsChartVisible);
            DbParameter par_VariabeOperation = command.CreateParameter();
            par_VariabeOperation.ParameterName = "p50_VariabeOperation";
            par_VariabeOperation.DbType = DbType.Int32;
            par_VariabeOperation.Value = objSmartDeviceControl.VariabeOperation;
            DBManager.dbHelper.PrepareParameter(ref par_VariabeOperation);
            command.Parameters.Add(par_VariabeOperation);
            DbParameter par_PaletteId = command.CreateParameter();
            par_PaletteId.ParameterName = "p51_PaletteId";
            par_PaletteId.DbType = DbType.Int32;
            par_PaletteId.Value = objSmartDeviceControl.PaletteId;
            DBManager.dbHelper.PrepareParameter(ref par_PaletteId);
            command.Parameters.Add(par_PaletteId);
            DbParameter par_GroupId = command.CreateParameter();
            par_GroupId.ParameterName = "p52_GroupId";
            par_GroupId.DbType = DbType.Int32;
            par_GroupId.Value = objSmartDeviceControl.GroupId;
            DBManager.dbHelper.PrepareParameter(ref par_GroupId);
            command.Parameters.Add(par_GroupId);
            DbParameter par_CarPosition = command.CreateParameter();
            par_CarPosition.ParameterName = "p53_CarPosition";
            par_CarPosition.DbType = DbType.Int32;
            par_CarPosition.Value = objSmartDeviceControl.CarPosition;
            DBManager.dbHelper.PrepareParameter(ref par_CarPosition);
            command.Parameters.Add(par_CarPosition);
            DbParameter par_ContactorType = command.CreateParameter();
            par_ContactorType.ParameterName = "p54_ContactorType";
            par_ContactorType.DbType = DbType.Int32;
            par_ContactorType.Value = objSmartDeviceControl.ContactorType;
            DBManager.dbHelper.PrepareParameter(ref par_ContactorType);
            command.Parameters.Add(par_ContactorType);
            DbParameter par_SegmentValue4 = command.CreateParameter();
            par_SegmentValue4.ParameterName = "p55_SegmentValue4";
            par_SegmentValue4.DbType = DbType.Int32;
            par_SegmentValue4.Value = objSmartDeviceControl.SegmentValue4;
            DBManager.dbHelper.PrepareParameter(ref par_SegmentValue4);
            command.Parameters.Add(par_SegmentValue4);
            DbParameter par_DatabaseChangeWaiting = command.CreateParameter();
            // Written on every Insert and Update, so saving an object also saves whatever value
            // this flag currently holds on it.
            par_DatabaseChangeWaiting.ParameterName = "p56_DatabaseChangeWaiting";
            par_DatabaseChangeWaiting.DbType = DBManager.DbBoolType;
            par_DatabaseChangeWaiting.Value = objSmartDeviceControl.DatabaseChangeWaiting;
            DBManager.dbHelper.PrepareParameter(ref par_DatabaseChangeWaiting);
            command.Parameters.Add(par_DatabaseChangeWaiting);
            DbParameter par_InputExt = command.CreateParameter();
            // Last of the 57 parameters. Insert binds only these 57, while Update's set is par_Id
            // followed by p1 to p57, 58 in all.
            par_InputExt.ParameterName = "p57_InputExt";
            par_InputExt.DbType = DbType.Int32;
            par_InputExt.Value = objSmartDeviceControl.InputExt;
            DBManager.dbHelper.PrepareParameter(ref par_InputExt);
            // Nothing is executed here. The caller runs the command after this returns, so the
            // collection must be complete at this point.
            command.Parameters.Add(par_InputExt);
        }


        #endregion
    }
}
