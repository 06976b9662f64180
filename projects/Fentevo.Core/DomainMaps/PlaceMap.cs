/*
 * Stores and loads Place objects in one database table using SQL text assembled at runtime and
 * lists of DbParameter. The table name and column fragments are static state set by SetSQLs, so
 * that call must come before any query, and its values then apply to every caller. Rows are read
 * by column position in MapFromReader and written through the 53 named parameters bound by
 * AddParameters. Both depend on the column order and parameter names in those fragments. Each
 * method that reaches the database either creates its own command from DBManager.dbHelper inside a
 * using block or hands off to one that does. Two camera credential columns are AES-encrypted on
 * write and decrypted on read with DBManager's database key.
 */
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.FentevoLib.Utils;
using System;
using System.Text;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib;
using Fentevo.Models;
using System.Data;
using System.Collections.Generic;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Static only: there is no instance state, and all SQL pieces live in the static fields below,
    /// so one configuration serves every caller in the process.
    /// </summary>
    public class PlaceMap
    {

        #region Properties

        /// <summary>
        /// Appended directly after the quoted table name in Insert, so it supplies its own leading
        /// space, column list and VALUES part, and the parameter names it uses must match those
        /// created by AddParameters (p1_Deleted through p53_HasExtendedKMFunctions).
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Column list separated by ", " and used by every generated SELECT. Its order must match
        /// the ordinals read in MapFromReader: the key at 0, then the 53 values in parameter order.
        /// It can be read publicly but is set only through SetSQLs.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// SET list for Update, placed after " SET ", and bound to the same p-named parameters that
        /// Insert uses.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with nothing in between after the table name in Update, Select and Delete, so
        /// it carries its own leading space and WHERE keyword. Those three methods bind the key
        /// under par_Id, so the clause must refer to that name.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Bare table name. Every statement wraps it in DBManager.IQC on both sides, so it should
        /// not carry its own quoting.
        /// </summary>
        protected static string TableName = string.Empty;

        #endregion

        /// <summary>
        /// Replaces all five fragments in one call. Until it runs, each one is an empty string, and
        /// Select builds "SELECT  FROM " followed by two IQC characters and nothing else. Because
        /// the fields are static, a later call changes the SQL for all threads and callers.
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
        /// Returns the select list with every column qualified by a table alias, for statements
        /// that refer to this table by that alias.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // The first column gets the prefix directly, and each later one gets it by rewriting
            // every ", " separator. Example: SelectProperties "Id, Deleted, Name" with alias "p"
            // gives "p.Id, p.Deleted, p.Name". A list separated by "," with no following space
            // would only have its first column prefixed.
            string definitions = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return definitions;
        }


        #region Standard functions

        /// <summary>
        /// Inserts a new row from objPlace, writes the key returned by the database into
        /// objPlace.Id and returns that same value, so the caller's object is changed. Any Id
        /// already on the object is not bound; only the 53 values from AddParameters are.
        /// </summary>
        public static int Insert(Place objPlace)
        {
            string insertSql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = insertSql;
                AddParameters(command, objPlace);

                // The new key comes from dbHelper.ExecuteInsert rather than from the object; the
                // Place type is passed through to that helper.
                objPlace.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Place));
            }
            return objPlace.Id;
        }

        /// <summary>
        /// Rewrites every mapped column of the row whose key equals objPlace.Id and returns the
        /// affected-row count from ExecuteNonQuery, so 0 means no row had that key.
        /// </summary>
        public static int Update(Place objPlace)
        {
            // UpdateProperties follows " SET " and PrimaryKeyWhereClause follows it directly, so
            // the where fragment must start with its own space.
            string updateSql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " +
                UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = updateSql;
                // The key is bound as par_Id, the same name Select and Delete use, so one
                // PrimaryKeyWhereClause serves all three statements.
                DbParameter parameter = command.CreateParameter();
                parameter.DbType = DbType.Int32;
                parameter.ParameterName = "par_Id";
                parameter.Value = objPlace.Id;
                command.Parameters.Add(parameter);
                // Deleted is among the bound values, so Update also writes the object's Deleted
                // flag along with everything else.
                AddParameters(command, objPlace);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Loads one Place by key, or returns null when no row matches.
        /// </summary>
        public static Place Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter parameter = command.CreateParameter();
                parameter.DbType = DbType.Int32;
                parameter.ParameterName = "par_Id";
                parameter.Value = id;
                command.Parameters.Add(parameter);

                // This first Place is replaced by the result of MapFromReader when a row is found
                // and dropped when none is, so callers never receive an empty Place from this
                // method.
                Place objPlace = new Place();
                // SingleRow asks the provider to return no more than one row.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // HasRows is checked before Read. With no row the method returns null from
                    // inside both using blocks, and those blocks still dispose the reader and the
                    // command.
                    if (dbReader.HasRows && dbReader.Read())
                        objPlace = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objPlace;
            }
        }

        /// <summary>
        /// Shorthand for the three-argument overload with no extra clause or parameters. C#
        /// resolves a one-argument call to this overload because it has no optional parameters.
        /// </summary>
        static public List<Place> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// Reads the whole table, optionally narrowed by cacheWhereClause and its parameters. By
        /// default it also leaves out rows whose Deleted flag is set. Rows come back in the order
        /// the database returns them unless the clause sorts them.
        /// </summary>
        static public List<Place> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // The caller's clause is appended unchanged after the table name, and any Deleted
            // filter is added after it.
            if (cacheWhereClause != null) { sql += " " + cacheWhereClause; }
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // Chooses "and" or "where" by looking for the text "where" anywhere in
                    // cacheWhereClause, ignoring case. Example: a null clause gives " where
                    // Deleted=" plus DbParamChar plus "deleted", and "WHERE Parent > 0" gives
                    // "WHERE Parent > 0 and Deleted=..." instead.
                    bool hasWhere = (cacheWhereClause != null) && (cacheWhereClause.IndexOf("where", StringComparison.OrdinalIgnoreCase) >= 0);
                    sql += (hasWhere ? " and Deleted=" : " where Deleted=") + DBManager.DbParamChar + "deleted";
                    DbParameter prm = command.CreateParameter();
                    // The filter value is the constant false with type DbType.Boolean, not the
                    // DBManager.DbBoolType that AddParameters uses. The name has no prefix and
                    // goes through PrepareParameter, the same as the caller's parameters.
                    prm.ParameterName = "deleted"; prm.DbType = DbType.Boolean; prm.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref prm);
                    command.Parameters.Add(prm);

                }
                // Each DbMapParameter is copied to a new DbParameter by name, type and value. A
                // null or empty list adds nothing.
                if ((dbParams != null) && (dbParams.Count > 0))
                {
                    foreach (DbMapParameter prmItem in dbParams)
                    {
                        DbParameter prm = command.CreateParameter();
                        prm.ParameterName = prmItem.Name; prm.DbType = prmItem.ParamType; prm.Value = prmItem.Value;
                        DBManager.dbHelper.PrepareParameter(ref prm);
                        command.Parameters.Add(prm);
                    }
                }
                // CommandText is set only here because the Deleted filter above may have extended
                // sql. Parameters added earlier are not affected by this order.
                command.CommandText = sql;

                List<Place> list = new List<Place>();
                // HasRows is false for an empty result, so the loop ends at once and an empty list
                // is returned, never null.
                using (DbDataReader dbReader = command.ExecuteReader())
                    while ((dbReader.HasRows) && (dbReader.Read()))
                        list.Add(MapFromReader(dbReader));
                return list;
            }
        }

        /// <summary>
        /// Unsliced form. It passes limit 0 and offset 0 to SlicedSelectAllWhere and leaves it to
        /// AddOffsetLimitClauses how zeros are rendered.
        /// </summary>
        public static List<Place> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Runs a SELECT with the configured column list, a condition supplied by the caller and
        /// optional paging, and maps each row through MapFromReader.
        /// </summary>
        public static List<Place> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // dbHelper rewrites the caller's clause before use, and the result is appended after
            // the table name with a single space.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT " + SelectProperties + " FROM " +
                DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // dbHelper adds paging to the finished statement, so any ORDER BY can only come from
            // sqlWhere.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // This uses the same parameter copy as SelectAll, but no Deleted filter is added
                // here, so soft-deleted rows are returned unless sqlWhere excludes them.
                if ((dbParams != null) && (dbParams.Count > 0))
                {
                    foreach (DbMapParameter prmItem in dbParams)
                    {
                        DbParameter prm = command.CreateParameter();
                        prm.ParameterName = prmItem.Name; prm.DbType = prmItem.ParamType; prm.Value = prmItem.Value;
                        DBManager.dbHelper.PrepareParameter(ref prm);
                        command.Parameters.Add(prm);

                    }
                }


                List<Place> list = new List<Place>();
                // Rows are mapped by position, so the columns must arrive in SelectProperties
                // order.
                using (DbDataReader dbReader = command.ExecuteReader())
                    while ((dbReader.HasRows) && (dbReader.Read()))
                        list.Add(MapFromReader(dbReader));
                return list;
            }
        }

        /// <summary>
        /// Unsliced form of SlicedSelectAllCustom, with limit 0 and offset 0.
        /// </summary>
        public static List<Place> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Runs a complete statement written by the caller instead of one built from the configured
        /// fragments. Its columns must come out in the order MapFromReader reads them, with the key
        /// first and then the 53 mapped values. Selecting SelectProperties or the result of
        /// SelectPropertiesWithAlias gives that order.
        /// </summary>
        public static List<Place> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string sqlSelect = sql;

            // The whole statement, not just a where part, passes through PrepareWhereClause.
            sqlSelect = DBManager.dbHelper.PrepareWhereClause(sqlSelect);

            // Paging is added to the end of the caller's statement.
            sqlSelect = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelect, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlSelect;

                if ((dbParams != null) && (dbParams.Count > 0))
                {
                    foreach (DbMapParameter prmItem in dbParams)
                    {
                        DbParameter prm = command.CreateParameter();

                        prm.ParameterName = prmItem.Name; prm.DbType = prmItem.ParamType; prm.Value = prmItem.Value;
                        DBManager.dbHelper.PrepareParameter(ref prm);
                        command.Parameters.Add(prm);

                    }
                }


                List<Place> list = new List<Place>();
                using (DbDataReader dbReader = command.ExecuteReader())
                    while ((dbReader.HasRows) && (dbReader.Read()))
                        list.Add(MapFromReader(dbReader));
                return list;
            }
        }

        /// <summary>
        /// Returns the first row that sqlWhere matches, or null. The query is sliced to limit 1 and
        /// offset 0, so at most one row is read and mapped. Which row comes first depends on any
        /// ordering in sqlWhere.
        /// </summary>
        static public Place SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<Place> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if ((list != null) && (list.Count > 0))
            { return list[0]; }
            return null;
        }

        /// <summary>
        /// Counts the rows matching sqlWhere with SELECT count(*). No Deleted filter is added, so
        /// soft-deleted rows are counted unless sqlWhere excludes them.
        /// </summary>
        static public int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {

            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT count(*) FROM " +
                DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if ((dbParams != null) && (dbParams.Count > 0))
                {
                    foreach (DbMapParameter prmItem in dbParams)
                    {
                        DbParameter prm = command.CreateParameter();
                        prm.ParameterName = prmItem.Name; prm.DbType = prmItem.ParamType; prm.Value = prmItem.Value;
                        DBManager.dbHelper.PrepareParameter(ref prm);
                        command.Parameters.Add(prm);
                    }
                }

                // The type of ExecuteScalar's result depends on the provider and may be Int32,
                // Int64 or decimal. Convert.ToInt32 turns any of these into int and throws
                // OverflowException for counts above Int32.MaxValue.
                int nr = Convert.ToInt32(command.ExecuteScalar());

                return nr;
            }
        }

        /// <summary>
        /// Removes the row with key objPlace.Id from the table, which differs from the Deleted flag
        /// that SelectAll filters on. Only Id is read from the object. Returns the affected-row
        /// count.
        /// </summary>
        public static int Delete(Place objPlace)
        {
            // Uses the same PrimaryKeyWhereClause and par_Id binding as Update and Select.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC +
                PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter parameter = command.CreateParameter();
                parameter.DbType = DbType.Int32;
                parameter.ParameterName = "par_Id";
                parameter.Value = objPlace.Id;
                command.Parameters.Add(parameter);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every row matching sqlWhere after dbHelper prepares the clause. No Deleted
        /// filter is added. Returns the affected-row count from ExecuteNonQuery.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "DELETE FROM " +
                DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if ((dbParams != null) && (dbParams.Count > 0))
                {
                    foreach (DbMapParameter prmItem in dbParams)
                    {
                        DbParameter prm = command.CreateParameter();
                        prm.ParameterName = prmItem.Name; prm.DbType = prmItem.ParamType; prm.Value = prmItem.Value;
                        DBManager.dbHelper.PrepareParameter(ref prm);
                        command.Parameters.Add(prm);
                    }
                }

                // ExecuteNonQuery already returns int, so Convert.ToInt32 leaves the value
                // unchanged.
                int nr = Convert.ToInt32(command.ExecuteNonQuery());

                return nr;
            }
        }
        #endregion
        #region Map functions

        /// <summary>
        /// Builds a Place from the reader's current row by fixed position. Column 0 is the key, and
        /// columns 1 to 53 follow the p1 to p53 order of AddParameters. A NULL column is skipped,
        /// which leaves that property at whatever value the Place constructor gives it. The reader
        /// must already be on a row.
        /// </summary>
        public static Place MapFromReader(DbDataReader dbReader)
        {
            Place objPlace = new Place();
            if (!dbReader.IsDBNull(0))
                objPlace.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objPlace.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2))
                objPlace.Name = dbReader.GetString(2);
            // The stored integer is cast straight to PlaceTypes with no range check, so a value
            // with no named member still loads.
            if (!dbReader.IsDBNull(3))
                objPlace.Type = (PlaceTypes)dbReader.GetInt32(3);
            // AddParameters writes NULL for any Parent of 0 or less, and a NULL read here leaves
            // Parent at its constructor value.
            if (!dbReader.IsDBNull(4))
                objPlace.Parent = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5))
                objPlace.ConnectedReader = dbReader.GetInt32(5);
            // Only the timetable's key is loaded. AutoOpen becomes a Timetable that holds just Id,
            // and a NULL column leaves AutoOpen at its default.
            if (!dbReader.IsDBNull(6))
            {
                objPlace.AutoOpen = new Timetable();
                objPlace.AutoOpen.Id = dbReader.GetInt32(6);
            }
            if (!dbReader.IsDBNull(7))
                objPlace.CameraUrl = dbReader.GetString(7);
            if (!dbReader.IsDBNull(8))
                objPlace.isTimeAttendance = Convert.ToBoolean(dbReader.GetValue(8));
            if (!dbReader.IsDBNull(9))
                objPlace.Position = dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10))
                objPlace.LocationTag = dbReader.GetString(10);
            if (!dbReader.IsDBNull(11))
                objPlace.removeOnExit = Convert.ToBoolean(dbReader.GetValue(11));
            if (!dbReader.IsDBNull(12))
                objPlace.isLunchLocation = Convert.ToBoolean(dbReader.GetValue(12));
            if (!dbReader.IsDBNull(13))
                objPlace.isReservationLocation = Convert.ToBoolean(dbReader.GetValue(13));
            if (!dbReader.IsDBNull(14))
                objPlace.reservationIntervalDuration = dbReader.GetInt32(14);
            if (!dbReader.IsDBNull(15))
                objPlace.reservationMinTimeBefore = dbReader.GetInt32(15);
            if (!dbReader.IsDBNull(16))
                objPlace.reservationMaxTimeBefore = dbReader.GetInt32(16);
            if (!dbReader.IsDBNull(17))
                objPlace.reservationAction = dbReader.GetInt32(17);
            if (!dbReader.IsDBNull(18))
                objPlace.reservationMinIntervalCount = dbReader.GetInt32(18);
            if (!dbReader.IsDBNull(19))
                objPlace.isHotelRoom = Convert.ToBoolean(dbReader.GetValue(19));
            if (!dbReader.IsDBNull(20))
                objPlace.HotelRoomId = dbReader.GetInt32(20);
            if (!dbReader.IsDBNull(21))
                objPlace.HasBluetooth = Convert.ToBoolean(dbReader.GetValue(21));
            if (!dbReader.IsDBNull(22))
                objPlace.BluetoothDeviceName = dbReader.GetString(22);
            if (!dbReader.IsDBNull(23))
                objPlace.BluetoothMACAddress = dbReader.GetString(23);
            if (!dbReader.IsDBNull(24))
                objPlace.HasWiFi = Convert.ToBoolean(dbReader.GetValue(24));
            if (!dbReader.IsDBNull(25))
                objPlace.AllowedSSID = dbReader.GetString(25);
            if (!dbReader.IsDBNull(26))
                objPlace.RegionId = dbReader.GetInt32(26);
            if (!dbReader.IsDBNull(27))
                objPlace.Parking = Convert.ToBoolean(dbReader.GetValue(27));
            if (!dbReader.IsDBNull(28))
                objPlace.IsCommonHotelLocation = Convert.ToBoolean(dbReader.GetValue(28));
            if (!dbReader.IsDBNull(29))
                objPlace.HotelKitId = dbReader.GetInt32(29);
            if (!dbReader.IsDBNull(30))
                objPlace.ProtocolCardRecovery = Convert.ToBoolean(dbReader.GetValue(30));
            if (!dbReader.IsDBNull(31))
                objPlace.PlaceCode = dbReader.GetString(31);
            if (!dbReader.IsDBNull(32))
                objPlace.IsHotelAdditionalService = Convert.ToBoolean(dbReader.GetValue(32));
            if (!dbReader.IsDBNull(33))
                objPlace.HotelAdditionalServiceGroupId = dbReader.GetInt32(33);
            if (!dbReader.IsDBNull(34))
                objPlace.AllowedIntervalDuration = dbReader.GetInt32(34);
            if (!dbReader.IsDBNull(35))
                objPlace.AllowedIntervalCount = dbReader.GetInt32(35);
            if (!dbReader.IsDBNull(36))
                objPlace.IsFrontDeskLocation = Convert.ToBoolean(dbReader.GetValue(36));
            if (!dbReader.IsDBNull(37))
                objPlace.PassageToPlaceId = dbReader.GetInt32(37);
            if (!dbReader.IsDBNull(38))
                objPlace.EnableSoftwareCounters = Convert.ToBoolean(dbReader.GetValue(38));
            if (!dbReader.IsDBNull(39))
                objPlace.EnableGeoLocation = Convert.ToBoolean(dbReader.GetValue(39));
            // Coordinates are read with GetDouble and written as DbType.Double, so they round-trip
            // as doubles.
            if (!dbReader.IsDBNull(40))
                objPlace.GeoLatitude = dbReader.GetDouble(40);
            if (!dbReader.IsDBNull(41))
                objPlace.GeoLongitude = dbReader.GetDouble(41);
            if (!dbReader.IsDBNull(42))
                objPlace.GeoRadius = dbReader.GetInt32(42);
            if (!dbReader.IsDBNull(43))
                objPlace.GeoLocationLicense = dbReader.GetString(43);
            if (!dbReader.IsDBNull(44))
                objPlace.UnlimitedGeoLocation = Convert.ToBoolean(dbReader.GetValue(44));
            if (!dbReader.IsDBNull(45))
                objPlace.DeviceStatusViewId = dbReader.GetInt32(45);
            if (!dbReader.IsDBNull(46))
                objPlace.hasExternalAccessCheck = Convert.ToBoolean(dbReader.GetValue(46));
            if (!dbReader.IsDBNull(47))
                objPlace.hasExternalLcdMessages = Convert.ToBoolean(dbReader.GetValue(47));
            if (!dbReader.IsDBNull(48))
                objPlace.Hidden = Convert.ToBoolean(dbReader.GetValue(48));
            if (!dbReader.IsDBNull(49))
                objPlace.IsAssemblyPoint = Convert.ToBoolean(dbReader.GetValue(49));
            // Column 50 holds encrypted binary data. When DBManager.ReadEncryptedProperties is
            // off, the username is set to null even though a value is stored, and nothing is
            // decrypted.
            if (!dbReader.IsDBNull(50))
            {
    
                if (!DBManager.ReadEncryptedProperties)
                    objPlace.CameraUsername = null;
                else
                {
                    object objCamUsername = null;
                    // The raw column is cast to byte[] and decrypted with
                    // DBManager.DatabaseEncryptionKey, the same key AddParameters uses to encrypt.
                    // The decrypted bytes are UTF-8 text.
                    byte[] decryptedCamUsername = Crypto.JDecryptAES((byte[])dbReader[50], DBManager.DatabaseEncryptionKey);
                    // Convert.ToString on the resulting string returns the same text; the object
                    // variable only carries it.
                    objCamUsername = Encoding.UTF8.GetString(decryptedCamUsername);
                    objPlace.CameraUsername = Convert.ToString(objCamUsername);
                }
            }
                

            // The password in column 51 is handled the same way. With the flag off, a Place loaded
            // here has null credentials, and passing it to Update writes NULL to both columns,
            // because AddParameters binds DBNull for null or empty text.
            if (!dbReader.IsDBNull(51))
            {
                if (!DBManager.ReadEncryptedProperties)
                    objPlace.CameraPassword = null;
                else
                {
                    object objCamPassword = null;
                    byte[] decryptedCamPassword = Crypto.JDecryptAES((byte[])dbReader[51], DBManager.DatabaseEncryptionKey);
                    objCamPassword = Encoding.UTF8.GetString(decryptedCamPassword);
                    objPlace.CameraPassword = Convert.ToString(objCamPassword);
                }
            }
            if (!dbReader.IsDBNull(52))
                objPlace.IsWorkSchedulable = Convert.ToBoolean(dbReader.GetValue(52));
            if (!dbReader.IsDBNull(53))
                objPlace.HasExtendedKMFunctions = Convert.ToBoolean(dbReader.GetValue(53));
            return objPlace;
        }

        /// <summary>
        /// Binds the 53 value parameters shared by Insert and Update, named p1_ to p53_ in the same
        /// order as MapFromReader's columns 1 to 53. Each one passes through
        /// dbHelper.PrepareParameter before it is added, and the fragments given to SetSQLs must
        /// use exactly these names. The key is not bound here; Update adds par_Id itself.
        /// </summary>
        public static void AddParameters(FentevoCommand command, Place objPlace)
        {
            DbParameter Deleted = command.CreateParameter();
            // Boolean properties use DBManager.DbBoolType rather than a fixed DbType, so DBManager
            // sets the storage type for every flag.
            Deleted.ParameterName = "p1_Deleted"; Deleted.DbType = DBManager.DbBoolType;
            Deleted.Value = objPlace.Deleted;
            DBManager.dbHelper.PrepareParameter(ref Deleted);
            command.Parameters.Add(Deleted);

            DbParameter Name = command.CreateParameter();
            Name.ParameterName = "p2_Name"; Name.DbType = DbType.String;
            // A null string becomes DBNull.Value, while an empty string is sent unchanged.
            if (objPlace.Name != null) Name.Value = objPlace.Name; else Name.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref Name);
            command.Parameters.Add(Name);

            DbParameter Type = command.CreateParameter();
            Type.ParameterName = "p3_Type"; Type.DbType = DbType.Int32;
            // The enum value goes into an Int32 parameter, and MapFromReader casts the stored
            // integer back to PlaceTypes.
            Type.Value = objPlace.Type;
            DBManager.dbHelper.PrepareParameter(ref Type);
            command.Parameters.Add(Type);

            DbParameter Parent = command.CreateParameter();
            Parent.ParameterName = "p4_Parent"; Parent.DbType = DbType.Int32;
            // Any Parent of 0 or less is written as NULL; for example, Parent 0 stores NULL and
            // Parent 12 stores 12. Other integer ids such as ConnectedReader and RegionId are
            // written unchanged, including 0.
            if (objPlace.Parent > 0) Parent.Value = objPlace.Parent; else Parent.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref Parent);
            command.Parameters.Add(Parent);

            DbParameter ConnectedReader = command.CreateParameter();
            ConnectedReader.ParameterName = "p5_ConnectedReader"; ConnectedReader.DbType = DbType.Int32;
            ConnectedReader.Value = objPlace.ConnectedReader;
            DBManager.dbHelper.PrepareParameter(ref ConnectedReader);
            command.Parameters.Add(ConnectedReader);

            DbParameter AutoOpen = command.CreateParameter();
            AutoOpen.ParameterName = "p6_AutoOpen"; AutoOpen.DbType = DbType.Int32;
            // Only AutoOpen.Id is stored. A null AutoOpen becomes NULL, and MapFromReader then
            // leaves AutoOpen unset.
            if (objPlace.AutoOpen != null) AutoOpen.Value = objPlace.AutoOpen.Id; else AutoOpen.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref AutoOpen);
            command.Parameters.Add(AutoOpen);

            DbParameter CameraUrl = command.CreateParameter();
            CameraUrl.ParameterName = "p7_CameraUrl"; CameraUrl.DbType = DbType.String;
            if (objPlace.CameraUrl != null) CameraUrl.Value = objPlace.CameraUrl; else CameraUrl.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref CameraUrl);
            command.Parameters.Add(CameraUrl);

            DbParameter isTimeAttendance = command.CreateParameter();
            isTimeAttendance.ParameterName = "p8_isTimeAttendance"; isTimeAttendance.DbType = DBManager.DbBoolType;
            isTimeAttendance.Value = objPlace.isTimeAttendance;
            DBManager.dbHelper.PrepareParameter(ref isTimeAttendance);
            command.Parameters.Add(isTimeAttendance);

            DbParameter Position = command.CreateParameter();
            Position.ParameterName = "p9_Position"; Position.DbType = DbType.Int32;
            Position.Value = objPlace.Position;
            DBManager.dbHelper.PrepareParameter(ref Position);
            command.Parameters.Add(Position);

            DbParameter LocationTag = command.CreateParameter();
            LocationTag.ParameterName = "p10_LocationTag"; LocationTag.DbType = DbType.String;
            if (objPlace.LocationTag != null) LocationTag.Value = objPlace.LocationTag; else LocationTag.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref LocationTag);
            command.Parameters.Add(LocationTag);

            DbParameter removeOnExit = command.CreateParameter();
            removeOnExit.ParameterName = "p11_removeOnExit"; removeOnExit.DbType = DBManager.DbBoolType;
            removeOnExit.Value = objPlace.removeOnExit;
            DBManager.dbHelper.PrepareParameter(ref removeOnExit);
            command.Parameters.Add(removeOnExit);

            DbParameter isLunchLocation = command.CreateParameter();
            isLunchLocation.ParameterName = "p12_isLunchLocation"; isLunchLocation.DbType = DBManager.DbBoolType;
            isLunchLocation.Value = objPlace.isLunchLocation;
            DBManager.dbHelper.PrepareParameter(ref isLunchLocation);
            command.Parameters.Add(isLunchLocation);

            DbParameter isReservationLocation = command.CreateParameter();
            isReservationLocation.ParameterName = "p13_isReservationLocation"; isReservationLocation.DbType = DBManager.DbBoolType;
            isReservationLocation.Value = objPlace.isReservationLocation;
            DBManager.dbHelper.PrepareParameter(ref isReservationLocation);
            command.Parameters.Add(isReservationLocation);

            DbParameter reservationIntervalDuration = command.CreateParameter();
            // Three names are cut to 30 characters: p14_reservationIntervalDuratio,
            // p18_reservationMinIntervalCoun and p33_HotelAdditionalServiceGrou. The SQL fragments
            // must use these shortened spellings, not the full property names.
            reservationIntervalDuration.ParameterName = "p14_reservationIntervalDuratio"; reservationIntervalDuration.DbType = DbType.Int32;
            reservationIntervalDuration.Value = objPlace.reservationIntervalDuration;
            DBManager.dbHelper.PrepareParameter(ref reservationIntervalDuration);
            command.Parameters.Add(reservationIntervalDuration);

            DbParameter reservationMinTimeBefore = command.CreateParameter();
            reservationMinTimeBefore.ParameterName = "p15_reservationMinTimeBefore"; reservationMinTimeBefore.DbType = DbType.Int32;
            reservationMinTimeBefore.Value = objPlace.reservationMinTimeBefore;
            DBManager.dbHelper.PrepareParameter(ref reservationMinTimeBefore);
            command.Parameters.Add(reservationMinTimeBefore);

            DbParameter reservationMaxTimeBefore = command.CreateParameter();
            reservationMaxTimeBefore.ParameterName = "p16_reservationMaxTimeBefore"; reservationMaxTimeBefore.DbType = DbType.Int32;
            reservationMaxTimeBefore.Value = objPlace.reservationMaxTimeBefore;
            DBManager.dbHelper.PrepareParameter(ref reservationMaxTimeBefore);
            command.Parameters.Add(reservationMaxTimeBefore);

            DbParameter reservationAction = command.CreateParameter();
            reservationAction.ParameterName = "p17_reservationAction"; reservationAction.DbType = DbType.Int32;
            reservationAction.Value = objPlace.reservationAction;
            DBManager.dbHelper.PrepareParameter(ref reservationAction);
            command.Parameters.Add(reservationAction);

            DbParameter reservationMinIntervalCount = command.CreateParameter();
            reservationMinIntervalCount.ParameterName = "p18_reservationMinIntervalCoun"; reservationMinIntervalCount.DbType = DbType.Int32;
            reservationMinIntervalCount.Value = objPlace.reservationMinIntervalCount;
            DBManager.dbHelper.PrepareParameter(ref reservationMinIntervalCount);
            command.Parameters.Add(reservationMinIntervalCount);

            DbParameter isHotelRoom = command.CreateParameter();
            isHotelRoom.ParameterName = "p19_isHotelRoom"; isHotelRoom.DbType = DBManager.DbBoolType;
            isHotelRoom.Value = objPlace.isHotelRoom;
            DBManager.dbHelper.PrepareParameter(ref isHotelRoom);
            command.Parameters.Add(isHotelRoom);

            DbParameter HotelRoomId = command.CreateParameter();
            HotelRoomId.ParameterName = "p20_HotelRoomId"; HotelRoomId.DbType = DbType.Int32;
            HotelRoomId.Value = objPlace.HotelRoomId;
            DBManager.dbHelper.PrepareParameter(ref HotelRoomId);
            command.Parameters.Add(HotelRoomId);

            DbParameter HasBluetooth = command.CreateParameter();
            HasBluetooth.ParameterName = "p21_HasBluetooth"; HasBluetooth.DbType = DBManager.DbBoolType;
            HasBluetooth.Value = objPlace.HasBluetooth;
            DBManager.dbHelper.PrepareParameter(ref HasBluetooth);
            command.Parameters.Add(HasBluetooth);

            DbParameter BluetoothDeviceName = command.CreateParameter();
            BluetoothDeviceName.ParameterName = "p22_BluetoothDeviceName"; BluetoothDeviceName.DbType = DbType.String;
            if (objPlace.BluetoothDeviceName != null) BluetoothDeviceName.Value = objPlace.BluetoothDeviceName; else BluetoothDeviceName.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref BluetoothDeviceName);
            command.Parameters.Add(BluetoothDeviceName);

            DbParameter BluetoothMACAddress = command.CreateParameter();
            BluetoothMACAddress.ParameterName = "p23_BluetoothMACAddress"; BluetoothMACAddress.DbType = DbType.String;
            if (objPlace.BluetoothMACAddress != null) BluetoothMACAddress.Value = objPlace.BluetoothMACAddress; else BluetoothMACAddress.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref BluetoothMACAddress);
            command.Parameters.Add(BluetoothMACAddress);

            DbParameter HasWiFi = command.CreateParameter();
            HasWiFi.ParameterName = "p24_HasWiFi"; HasWiFi.DbType = DBManager.DbBoolType;
            HasWiFi.Value = objPlace.HasWiFi;
            DBManager.dbHelper.PrepareParameter(ref HasWiFi);
            command.Parameters.Add(HasWiFi);

            DbParameter AllowedSSID = command.CreateParameter();
            AllowedSSID.ParameterName = "p25_AllowedSSID"; AllowedSSID.DbType = DbType.String;
            if (objPlace.AllowedSSID != null) AllowedSSID.Value = objPlace.AllowedSSID; else AllowedSSID.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref AllowedSSID);
            command.Parameters.Add(AllowedSSID);

            DbParameter RegionId = command.CreateParameter();
            RegionId.ParameterName = "p26_RegionId"; RegionId.DbType = DbType.Int32;
            RegionId.Value = objPlace.RegionId;
            DBManager.dbHelper.PrepareParameter(ref RegionId);
            command.Parameters.Add(RegionId);

            DbParameter Parking = command.CreateParameter();
            Parking.ParameterName = "p27_Parking"; Parking.DbType = DBManager.DbBoolType;
            Parking.Value = objPlace.Parking;
            DBManager.dbHelper.PrepareParameter(ref Parking);
            command.Parameters.Add(Parking);

            DbParameter IsCommonHotelLocation = command.CreateParameter();
            IsCommonHotelLocation.ParameterName = "p28_IsCommonHotelLocation"; IsCommonHotelLocation.DbType = DBManager.DbBoolType;
            IsCommonHotelLocation.Value = objPlace.IsCommonHotelLocation;
            DBManager.dbHelper.PrepareParameter(ref IsCommonHotelLocation);
            command.Parameters.Add(IsCommonHotelLocation);

            DbParameter HotelKitId = command.CreateParameter();
            HotelKitId.ParameterName = "p29_HotelKitId"; HotelKitId.DbType = DbType.Int32;
            HotelKitId.Value = objPlace.HotelKitId;
            DBManager.dbHelper.PrepareParameter(ref HotelKitId);
            command.Parameters.Add(HotelKitId);

            DbParameter ProtocolCardRecovery = command.CreateParameter();
            ProtocolCardRecovery.ParameterName = "p30_ProtocolCardRecovery"; ProtocolCardRecovery.DbType = DBManager.DbBoolType;
            ProtocolCardRecovery.Value = objPlace.ProtocolCardRecovery;
            DBManager.dbHelper.PrepareParameter(ref ProtocolCardRecovery);
            command.Parameters.Add(ProtocolCardRecovery);

            DbParameter PlaceCode = command.CreateParameter();
            PlaceCode.ParameterName = "p31_PlaceCode"; PlaceCode.DbType = DbType.String;
            if (objPlace.PlaceCode != null) PlaceCode.Value = objPlace.PlaceCode; else PlaceCode.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref PlaceCode);
            command.Parameters.Add(PlaceCode);

            DbParameter IsHotelAdditionalService = command.CreateParameter();
            IsHotelAdditionalService.ParameterName = "p32_IsHotelAdditionalService"; IsHotelAdditionalService.DbType = DBManager.DbBoolType;
            IsHotelAdditionalService.Value = objPlace.IsHotelAdditionalService;
            DBManager.dbHelper.PrepareParameter(ref IsHotelAdditionalService);
            command.Parameters.Add(IsHotelAdditionalService);

            DbParameter HotelAdditionalServiceGroupId = command.CreateParameter();
            HotelAdditionalServiceGroupId.ParameterName = "p33_HotelAdditionalServiceGrou"; HotelAdditionalServiceGroupId.DbType = DbType.Int32;
            HotelAdditionalServiceGroupId.Value = objPlace.HotelAdditionalServiceGroupId;
            DBManager.dbHelper.PrepareParameter(ref HotelAdditionalServiceGroupId);
            command.Parameters.Add(HotelAdditionalServiceGroupId);

            DbParameter AllowedIntervalDuration = command.CreateParameter();
            AllowedIntervalDuration.ParameterName = "p34_AllowedIntervalDuration"; AllowedIntervalDuration.DbType = DbType.Int32;
            AllowedIntervalDuration.Value = objPlace.AllowedIntervalDuration;
            DBManager.dbHelper.PrepareParameter(ref AllowedIntervalDuration);
            command.Parameters.Add(AllowedIntervalDuration);

            DbParameter AllowedIntervalCount = command.CreateParameter();
            AllowedIntervalCount.ParameterName = "p35_AllowedIntervalCount"; AllowedIntervalCount.DbType = DbType.Int32;
            AllowedIntervalCount.Value = objPlace.AllowedIntervalCount;
            DBManager.dbHelper.PrepareParameter(ref AllowedIntervalCount);
            command.Parameters.Add(AllowedIntervalCount);

            DbParameter IsFrontDeskLocation = command.CreateParameter();
            IsFrontDeskLocation.ParameterName = "p36_IsFrontDeskLocation"; IsFrontDeskLocation.DbType = DBManager.DbBoolType;
            IsFrontDeskLocation.Value = objPlace.IsFrontDeskLocation;
            DBManager.dbHelper.PrepareParameter(ref IsFrontDeskLocation);
            command.Parameters.Add(IsFrontDeskLocation);

            DbParameter PassageToPlaceId = command.CreateParameter();
            PassageToPlaceId.ParameterName = "p37_PassageToPlaceId"; PassageToPlaceId.DbType = DbType.Int32;
            PassageToPlaceId.Value = objPlace.PassageToPlaceId;
            DBManager.dbHelper.PrepareParameter(ref PassageToPlaceId);
            command.Parameters.Add(PassageToPlaceId);

            DbParameter EnableSoftwareCounters = command.CreateParameter();
            EnableSoftwareCounters.ParameterName = "p38_EnableSoftwareCounters"; EnableSoftwareCounters.DbType = DBManager.DbBoolType;
            EnableSoftwareCounters.Value = objPlace.EnableSoftwareCounters;
            DBManager.dbHelper.PrepareParameter(ref EnableSoftwareCounters);
            command.Parameters.Add(EnableSoftwareCounters);

            DbParameter EnableGeoLocation = command.CreateParameter();
            EnableGeoLocation.ParameterName = "p39_EnableGeoLocation"; EnableGeoLocation.DbType = DBManager.DbBoolType;
            EnableGeoLocation.Value = objPlace.EnableGeoLocation;
            DBManager.dbHelper.PrepareParameter(ref EnableGeoLocation);
            command.Parameters.Add(EnableGeoLocation);

            DbParameter GeoLatitude = command.CreateParameter();
            // Latitude and longitude are bound without a null check, so 0.0 is stored as a real
            // coordinate rather than as NULL.
            GeoLatitude.ParameterName = "p40_GeoLatitude"; GeoLatitude.DbType = DbType.Double;
            GeoLatitude.Value = objPlace.GeoLatitude;
            DBManager.dbHelper.PrepareParameter(ref GeoLatitude);
            command.Parameters.Add(GeoLatitude);

            DbParameter GeoLongitude = command.CreateParameter();
            GeoLongitude.ParameterName = "p41_GeoLongitude"; GeoLongitude.DbType = DbType.Double;
            GeoLongitude.Value = objPlace.GeoLongitude;
            DBManager.dbHelper.PrepareParameter(ref GeoLongitude);
            command.Parameters.Add(GeoLongitude);

            DbParameter GeoRadius = command.CreateParameter();
            GeoRadius.ParameterName = "p42_GeoRadius"; GeoRadius.DbType = DbType.Int32;
            GeoRadius.Value = objPlace.GeoRadius;
            DBManager.dbHelper.PrepareParameter(ref GeoRadius);
            command.Parameters.Add(GeoRadius);

            DbParameter GeoLocationLicense = command.CreateParameter();
            GeoLocationLicense.ParameterName = "p43_GeoLocationLicense"; GeoLocationLicense.DbType = DbType.String;
            if (objPlace.GeoLocationLicense != null) GeoLocationLicense.Value = objPlace.GeoLocationLicense; else GeoLocationLicense.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref GeoLocationLicense);
            command.Parameters.Add(GeoLocationLicense);

            DbParameter UnlimitedGeoLocation = command.CreateParameter();
            UnlimitedGeoLocation.ParameterName = "p44_UnlimitedGeoLocation"; UnlimitedGeoLocation.DbType = DBManager.DbBoolType;
            UnlimitedGeoLocation.Value = objPlace.UnlimitedGeoLocation;
            DBManager.dbHelper.PrepareParameter(ref UnlimitedGeoLocation);
            command.Parameters.Add(UnlimitedGeoLocation);

            DbParameter DeviceStatusViewId = command.CreateParameter();
            DeviceStatusViewId.ParameterName = "p45_DeviceStatusViewId"; DeviceStatusViewId.DbType = DbType.Int32;
            DeviceStatusViewId.Value = objPlace.DeviceStatusViewId;
            DBManager.dbHelper.PrepareParameter(ref DeviceStatusViewId);
            command.Parameters.Add(DeviceStatusViewId);

            DbParameter hasExternalAccessCheck = command.CreateParameter();
            hasExternalAccessCheck.ParameterName = "p46_hasExternalAccessCheck"; hasExternalAccessCheck.DbType = DBManager.DbBoolType;
            hasExternalAccessCheck.Value = objPlace.hasExternalAccessCheck;
            DBManager.dbHelper.PrepareParameter(ref hasExternalAccessCheck);
            command.Parameters.Add(hasExternalAccessCheck);

            DbParameter hasExternalLcdMessages = command.CreateParameter();
            hasExternalLcdMessages.ParameterName = "p47_hasExternalLcdMessages"; hasExternalLcdMessages.DbType = DBManager.DbBoolType;
            hasExternalLcdMessages.Value = objPlace.hasExternalLcdMessages;
            DBManager.dbHelper.PrepareParameter(ref hasExternalLcdMessages);
            command.Parameters.Add(hasExternalLcdMessages);

            DbParameter Hidden = command.CreateParameter();
            Hidden.ParameterName = "p48_Hidden"; Hidden.DbType = DBManager.DbBoolType;
            Hidden.Value = objPlace.Hidden;
            DBManager.dbHelper.PrepareParameter(ref Hidden);
            command.Parameters.Add(Hidden);

            DbParameter IsAssemblyPoint = command.CreateParameter();
            IsAssemblyPoint.ParameterName = "p49_IsAssemblyPoint"; IsAssemblyPoint.DbType = DBManager.DbBoolType;
            IsAssemblyPoint.Value = objPlace.IsAssemblyPoint;
            DBManager.dbHelper.PrepareParameter(ref IsAssemblyPoint);
            command.Parameters.Add(IsAssemblyPoint);

            DbParameter CameraUsername = command.CreateParameter();
            // Credentials are bound as binary ciphertext: the text is encoded as UTF-8, then
            // encrypted with JEncryptAES and DBManager.DatabaseEncryptionKey, which matches the
            // decryption in MapFromReader.
            CameraUsername.ParameterName = "p50_CameraUsername"; CameraUsername.DbType = DbType.Binary;
            // IsNullOrEmpty sends both null and "" as NULL, so an empty username reads back as the
            // Place constructor's value rather than as "".
            if (!string.IsNullOrEmpty(objPlace.CameraUsername))
            {
                byte[] encryptedCamUsername = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(objPlace.CameraUsername), DBManager.DatabaseEncryptionKey);
                CameraUsername.Value = encryptedCamUsername;
            }
            else CameraUsername.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref CameraUsername);
            command.Parameters.Add(CameraUsername);

            DbParameter CameraPassword = command.CreateParameter();
            CameraPassword.ParameterName = "p51_CameraPassword"; CameraPassword.DbType = DbType.Binary;
            // The password follows the same rule: null or empty becomes NULL, and anything else is
            // encrypted with the database key.
            if (!string.IsNullOrEmpty(objPlace.CameraPassword))
            {
                byte[] encryptedCamPassword = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(objPlace.CameraPassword), DBManager.DatabaseEncryptionKey);
                CameraPassword.Value = encryptedCamPassword;
            }
            else CameraPassword.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref CameraPassword);
            command.Parameters.Add(CameraPassword);

            DbParameter IsWorkSchedulable = command.CreateParameter();
            IsWorkSchedulable.ParameterName = "p52_IsWorkSchedulable"; IsWorkSchedulable.DbType = DBManager.DbBoolType;
            IsWorkSchedulable.Value = objPlace.IsWorkSchedulable;
            DBManager.dbHelper.PrepareParameter(ref IsWorkSchedulable);
            command.Parameters.Add(IsWorkSchedulable);

            // This is the 53rd and last parameter. Adding a column means adding a parameter here,
            // a read at the next position in MapFromReader, and the matching column and parameter
            // name in the fragments passed to SetSQLs.
            DbParameter HasExtendedKMFunctions = command.CreateParameter();
            HasExtendedKMFunctions.ParameterName = "p53_HasExtendedKMFunctions"; HasExtendedKMFunctions.DbType = DBManager.DbBoolType;
            HasExtendedKMFunctions.Value = objPlace.HasExtendedKMFunctions;
            DBManager.dbHelper.PrepareParameter(ref HasExtendedKMFunctions);
            command.Parameters.Add(HasExtendedKMFunctions);
        }

        #endregion    
    }
}
