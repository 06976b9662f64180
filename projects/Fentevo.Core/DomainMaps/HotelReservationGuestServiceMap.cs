/*
 * Static data mapper that stores and loads HotelReservationGuestService rows through commands made
 * by DBManager.dbHelper. All methods share five static SQL fragments that SetSQLs fills; until it
 * runs, each fragment is an empty string, so SetSQLs must be called before any query. Each query
 * method joins a fragment to the table name wrapped in DBManager.IQC, binds parameters, runs the
 * command, and turns each result row into an object through MapFromReader, which reads columns by
 * position. Insert and Update bind entity fields through AddParameters, while the Where, Custom,
 * Count and DeleteAllWhere methods bind the caller's DbMapParameter list instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.DomainMaps
{
    public class HotelReservationGuestServiceMap
    {
        /// <summary>
        /// Appended straight after the closing quote character of the table name with no space
        /// added, so this fragment must bring its own leading separator plus the column list and
        /// values that use the AddParameters names p1_ReservationGuestId, p2_Type and p3_ObjectId.
        /// </summary>
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// Its column order must match the ordinals MapFromReader reads: Id at 0,
        /// ReservationGuestId at 1, Type at 2, ObjectId at 3. A different order would fill the
        /// wrong fields or fail on GetInt32.
        /// </summary>
        public static string SelectProperties { get; private set; } = String.Empty;
        /// <summary>
        /// Placed after " SET " and before PrimaryKeyWhereClause, so it must use the same parameter
        /// names that AddParameters binds.
        /// </summary>
        protected static string UpdateProperties = String.Empty;
        /// <summary>
        /// Appended with no space by Update, Select and Delete, each of which binds only par_Id, so
        /// this clause must carry its own leading space and refer to par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = String.Empty;
        protected static string TableName = String.Empty;

        /// <summary>
        /// Replaces all five fragments together; every later call on any method builds its SQL from
        /// these new values.
        /// </summary>
        public static void SetSQLs( string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// Prefixes the first column and each column that follows ", ". For example, alias "g" with
        /// SelectProperties "Id, Type" gives "g.Id, g.Type". A column after a comma with no space
        /// gets no prefix.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string res = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return res;
        }

        /// <summary>
        /// AddParameters binds no Id, so the key comes from ExecuteInsert. It is written back into
        /// the passed object and also returned.
        /// </summary>
        public static int Insert(HotelReservationGuestService objHotelReservationGuestService)
        {

            string insertString = @"INSERT INTO " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + InsertProperties;


            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = insertString;
                AddParameters(command, objHotelReservationGuestService);
                // The entity type is passed so dbHelper can work out how to obtain the new key;
                // the returned value overwrites any Id the object already had.
                objHotelReservationGuestService.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(HotelReservationGuestService));
            }
            return objHotelReservationGuestService.Id;
        }

        public static int Update(HotelReservationGuestService objHotelReservationGuestService)
        {

            string updateString = @"UPDATE " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " SET " + UpdateProperties + PrimaryKeyWhereClause;


            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = updateString;
                // par_Id is bound before the entity fields. The result is ExecuteNonQuery's
                // affected-row count, which is 0 when no row has that Id.
                DbParameter parameter = command.CreateParameter();
                parameter.DbType = DbType.Int32;
                parameter.ParameterName = "par_Id"; parameter.Value = objHotelReservationGuestService.Id;
                command.Parameters.Add(parameter);

                AddParameters(command, objHotelReservationGuestService);


                return command.ExecuteNonQuery();
            }
        }

        public static HotelReservationGuestService Select(int id)
        {

            string selectString = @"SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + PrimaryKeyWhereClause;


            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectString;
                DbParameter parameter = command.CreateParameter();
                parameter.DbType = DbType.Int32;
                parameter.ParameterName = "par_Id"; parameter.Value = id;
                command.Parameters.Add(parameter);

                // This placeholder is replaced when a row is found, and is never returned on its
                // own, because a miss returns null.
                HotelReservationGuestService objHotelReservationGuestService = new HotelReservationGuestService();
                // SingleRow lets the provider stop after the first row, because the primary-key
                // clause should match at most one.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows == true && dbReader.Read())
                        objHotelReservationGuestService = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objHotelReservationGuestService;
            }
        }

        /// <summary>
        /// With no arguments, C# picks this overload over the optional-parameter one. It then calls
        /// that one with both values null, which lists every row in the table.
        /// </summary>
        public static List<HotelReservationGuestService> SelectAll()
        {
            return SelectAll(null, null);
        }

        public static List<HotelReservationGuestService> SelectAll(string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
        {

            string selectString = @"SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString();

            // Unlike the Where methods, this text is joined after a space without passing through
            // PrepareWhereClause, so it must already be in the form the provider expects.
            if (cacheWhereClause != null)
                selectString += " " + cacheWhereClause;


            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name; parameter.DbType = param.ParamType; parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }
                command.CommandText = selectString;

                List<HotelReservationGuestService> objHotelReservationGuestServiceList = new List<HotelReservationGuestService>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // If HasRows is false, the loop never runs and an empty list is returned, not
                    // null.
                    while (dbReader.HasRows == true && dbReader.Read())
                    {
                        objHotelReservationGuestServiceList.Add(MapFromReader(dbReader));
                    }

                }

                return objHotelReservationGuestServiceList;
            }
        }

        public static List<HotelReservationGuestService> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {

            // Delegates with a limit and offset of 0. How zero is rendered is decided by
            // AddOffsetLimitClauses.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);

        }

        public static List<HotelReservationGuestService> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            // The caller's clause is normalized by dbHelper first, then joined after a space to
            // the SELECT built from SelectProperties.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);


            string selectString = @"SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;
            // Paging is added to the complete statement, after the where clause is attached.
            selectString = DBManager.dbHelper.AddOffsetLimitClauses(selectString, limit, offset);


            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectString;


                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name; parameter.DbType = param.ParamType; parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);


                        command.Parameters.Add(parameter);
                    }
                }

                List<HotelReservationGuestService> objHotelReservationGuestServiceList = new List<HotelReservationGuestService>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows == true && dbReader.Read())
                        objHotelReservationGuestServiceList.Add(MapFromReader(dbReader));
                }

                return objHotelReservationGuestServiceList;
            }
        }
        public static List<HotelReservationGuestService> SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }
        public static List<HotelReservationGuestService> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            // Here sql is the caller's whole statement. TableName and SelectProperties are not
            // used, so its column list must follow the four ordinals MapFromReader expects.
            string selectString = sql;
            selectString = DBManager.dbHelper.PrepareWhereClause(selectString);
            selectString = DBManager.dbHelper.AddOffsetLimitClauses(selectString, limit, offset);


            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectString;


                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name; parameter.DbType = param.ParamType; parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                List<HotelReservationGuestService> objHotelReservationGuestServiceList = new List<HotelReservationGuestService>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows == true && dbReader.Read())
                        objHotelReservationGuestServiceList.Add(MapFromReader(dbReader));
                }

                return objHotelReservationGuestServiceList;
            }
        }

        public static HotelReservationGuestService? SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // Asks for at most one row, at offset 0. The first element is returned, or null when
            // nothing matches.
            var lst = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (lst != null && lst.Count > 0)
                return lst[0];

            return null;
        }

        public static int Count(string sqlWhere, List<DbMapParameter>? dbParams)
        {

            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);


            // Uses the same PrepareWhereClause step as SlicedSelectAllWhere, so a clause gives
            // matching counts and selections.
            string countString = @"SELECT count(*) FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;


            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = countString;


                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name; parameter.DbType = param.ParamType; parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                // Providers may return count(*) as a wider integer type such as Int64;
                // Convert.ToInt32 turns it into int.
                int result = Convert.ToInt32(command.ExecuteScalar());
                return result;
            }
        }
        /// <summary>
        /// Only the Id of the passed object is used; its other fields do not affect which row is
        /// removed.
        /// </summary>
        public static int Delete(HotelReservationGuestService objHotelReservationGuestService)
        {

            string deleteString = @"DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + PrimaryKeyWhereClause;


            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = deleteString;
                DbParameter parameter = command.CreateParameter();
                parameter.DbType = DbType.Int32;
                parameter.ParameterName = "par_Id"; parameter.Value = objHotelReservationGuestService.Id;
                command.Parameters.Add(parameter);
                return command.ExecuteNonQuery();
            }
        }
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // The clause goes through the same PrepareWhereClause step as the select and count
            // methods before it is joined after a space.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);


            string deleteString = @"DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;


            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = deleteString;


                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name; parameter.DbType = param.ParamType; parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }
                // Returns the number of rows the provider reports as deleted, which is 0 when
                // nothing matched.
                int affectedRows = Convert.ToInt32(command.ExecuteNonQuery());
                return affectedRows;

            }
        }

        /// <summary>
        /// Reads columns by ordinal, not by name. A NULL column leaves that property at whatever
        /// the HotelReservationGuestService constructor set.
        /// </summary>
        public static HotelReservationGuestService MapFromReader(DbDataReader dbReader)
        {
            HotelReservationGuestService objHotelReservationGuestService = new HotelReservationGuestService();
            if (!dbReader.IsDBNull(0)) objHotelReservationGuestService.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objHotelReservationGuestService.ReservationGuestId = dbReader.GetInt32(1);
            // The cast accepts any integer, so a stored value with no named
            // HotelAdditionalServiceType member still yields that numeric enum value.
            if (!dbReader.IsDBNull(2)) objHotelReservationGuestService.Type = (HotelAdditionalServiceType)dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objHotelReservationGuestService.ObjectId = dbReader.GetInt32(3);
            return objHotelReservationGuestService;
        }

        /// <summary>
        /// Binds the three non-key fields under the fixed names p1_ReservationGuestId, p2_Type and
        /// p3_ObjectId. Id is bound separately by Update, and Insert does not bind it.
        /// </summary>
        public static void AddParameters(FentevoCommand command, HotelReservationGuestService objHotelReservationGuestService)
        {
            DbParameter param_ReservationGuestId = command.CreateParameter();
            param_ReservationGuestId.ParameterName = "p1_ReservationGuestId"; param_ReservationGuestId.DbType = DbType.Int32; param_ReservationGuestId.Value = objHotelReservationGuestService.ReservationGuestId;
            DBManager.dbHelper.PrepareParameter(ref param_ReservationGuestId);
            command.Parameters.Add(param_ReservationGuestId);
            DbParameter param_Type = command.CreateParameter();
            // The enum value itself is assigned while DbType is declared as Int32, so the provider
            // is left to convert the enum to its underlying integer.
            param_Type.ParameterName = "p2_Type"; param_Type.DbType = DbType.Int32; param_Type.Value = objHotelReservationGuestService.Type;
            DBManager.dbHelper.PrepareParameter(ref param_Type);
            command.Parameters.Add(param_Type);
            DbParameter param_ObjectId = command.CreateParameter();
            param_ObjectId.ParameterName = "p3_ObjectId"; param_ObjectId.DbType = DbType.Int32; param_ObjectId.Value = objHotelReservationGuestService.ObjectId;
            DBManager.dbHelper.PrepareParameter(ref param_ObjectId);
            command.Parameters.Add(param_ObjectId);
        }

    }
}
