/*
 * Stores and loads TravelExpenseType rows with SQL built from static fragments that SetSQLs fills.
 * Until SetSQLs runs, every fragment is an empty string and each method builds text from blanks.
 * Every operation creates a command through DBManager.dbHelper and binds its values as parameters:
 * AddParameters for Deleted and Name, par_Id for the key, or the caller's DbMapParameter list for
 * free-form filters. Row results pass through MapFromReader, which reads Id, Deleted and Name by
 * column position, so any custom query must return them in that order.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using Fentevo.DAL;
using Fentevo.Domain;
namespace Fentevo.DomainMaps {
    /// <summary>
    /// Represents the class TravelExpenseTypeMap
    /// </summary>
    public class  TravelExpenseTypeMap
    {
        /// <summary>
        /// Follows the quoted table name in Insert with nothing in between. It has to hold the rest
        /// of the statement and use the p1_Deleted and p2_Name names bound by AddParameters.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Shared by Select, SelectAll, SlicedSelectAllWhere and SelectPropertiesWithAlias. Because
        /// MapFromReader uses ordinals, Id, Deleted and Name must appear first, second and third.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Joined directly to the preceding text in Update, Select and Delete. Its placeholder has
        /// to be called par_Id, since that is the only name those methods bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// All fragments are static and replaced together, so calling this again retargets every
        /// later statement in the process.
        /// </summary>
        public static void SetSQLs (string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// Adds the alias in front and after every comma followed by a space. Example: alias "e"
        /// with "Id, Deleted, Name" returns "e.Id, e.Deleted, e.Name"; with "Id,Deleted,Name" only
        /// the first column would be prefixed.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string selectWithAlias = alias + "." + SelectProperties.Replace(", ",", "+ alias +".");
            return selectWithAlias;
        }

        /// <summary>
        /// The returned Id from ExecuteInsert is stored on the argument before it is returned, so
        /// the passed object carries its new key afterwards.
        /// </summary>
        public static int Insert(TravelExpenseType objTravelExpenseType)
        {
            string insertCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = (DBManager.dbHelper.CreateCommand()))
            {
                command.CommandText = insertCommand;
                AddParameters(command, objTravelExpenseType);
                objTravelExpenseType.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TravelExpenseType));
            };

            return objTravelExpenseType.Id;
        }

        public static int Update(TravelExpenseType objTravelExpenseType)
        {
            // Nothing is inserted between UpdateProperties and PrimaryKeyWhereClause, so the
            // fragments themselves provide spacing and the p1_Deleted and p2_Name placeholders.
            string updateCommand = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause ;
            using (FentevoCommand command = (DBManager.dbHelper.CreateCommand()))
            {
                command.CommandText = updateCommand;

                var par_Id = command.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objTravelExpenseType.Id;
                command.Parameters.Add(par_Id);

                // The key comes from par_Id; the values written are the Deleted and Name bound by
                // AddParameters.
                AddParameters(command, objTravelExpenseType);

                // A result of 0 means no row had the object's Id.
                int rowAffected = command.ExecuteNonQuery();

                return rowAffected;
            }
        }

        public static TravelExpenseType Select (int id)
        {
            string selectCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = (DBManager.dbHelper.CreateCommand()))
            {
                command.CommandText = selectCommand;
                var par_Id = command.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = id;
                command.Parameters.Add(par_Id);

                TravelExpenseType travelexpensetypeObj = new TravelExpenseType();

                // With SingleRow only one row is requested. If the key finds nothing, null is
                // returned and the object created above is dropped.
                using (System.Data.Common.DbDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    if (reader.HasRows && reader.Read())
                        travelexpensetypeObj = MapFromReader(reader);
                    else
                        return null;
                }
                return travelexpensetypeObj;
            }
        }

        /// <summary>
        /// With a null clause, the only possible condition is the Deleted filter that
        /// includeDeleted false adds.
        /// </summary>
        public static List<TravelExpenseType> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null);
        }
        /// <summary>
        /// cacheWhereClause goes in as raw text ahead of the Deleted filter. When includeDeleted is
        /// false the filter is joined to a caller's clause with " and".
        /// </summary>
        public static List<TravelExpenseType> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            // Example: includeDeleted false and no clause produce "... FROM <table> where
            // Deleted=" plus DbParamChar and "deleted". A caller clause "where Name=x" gives "...
            // where Name=x and Deleted=...". A clause of only spaces is appended yet still leads
            // to " where".
            string selectCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if (cacheWhereClause != null)
                selectCommand += @" " + cacheWhereClause;

            using (FentevoCommand command = (DBManager.dbHelper.CreateCommand()))
            {
                if (!includeDeleted)
                {
                    selectCommand += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + @" Deleted=" + DBManager.DbParamChar + "deleted";
                    var p0 = command.CreateParameter();
                    p0.ParameterName = "deleted";
                    // DbType.Boolean is used here, whereas AddParameters types Deleted with
                    // DBManager.DbBoolType.
                    p0.DbType = System.Data.DbType.Boolean;
                    p0.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref p0);
                    command.Parameters.Add(p0);
                }

                // Added after the Deleted parameter; their names must correspond to placeholders
                // written in cacheWhereClause.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // Assigned last because the text may have grown with the Deleted filter after the
                // command was created.
                command.CommandText = selectCommand;
                List<TravelExpenseType> travelexpensetypeList = new List<TravelExpenseType>();
                using (System.Data.Common.DbDataReader reader = command.ExecuteReader())
                {
                    // No rows means HasRows is false and the loop never runs, so the list returned
                    // is empty rather than null.
                    while (reader.HasRows && reader.Read())
                        travelexpensetypeList.Add(MapFromReader(reader));
                }
                return travelexpensetypeList;
            }
        }

        public static List<TravelExpenseType> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset; AddOffsetLimitClauses decides what zero means
            // for paging.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<TravelExpenseType> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // After PrepareWhereClause, the clause is appended one space after the table name.
            // Each entry in dbParams must match one of its placeholders.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            var DB_selectCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // The paging text is applied to the complete statement, after the filter.
            DB_selectCommand = DBManager.dbHelper.AddOffsetLimitClauses(DB_selectCommand, limit, offset);
            using (FentevoCommand command = (DBManager.dbHelper.CreateCommand()))
            {
                command.CommandText = DB_selectCommand;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                List<TravelExpenseType> travelexpensetypeList = new List<TravelExpenseType>();
                using (System.Data.Common.DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        travelexpensetypeList.Add(MapFromReader(reader));
                }
                return travelexpensetypeList;
            }
        }

        public static List<TravelExpenseType> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller supplies the full statement; PrepareWhereClause and paging still run on it.
        /// Its first three result columns must be Id, Deleted and Name, because MapFromReader reads
        /// them by ordinal.
        /// </summary>
        public static List<TravelExpenseType> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string DB_selectCommand = sql;
            DB_selectCommand = DBManager.dbHelper.PrepareWhereClause(DB_selectCommand);
            DB_selectCommand = DBManager.dbHelper.AddOffsetLimitClauses(DB_selectCommand, limit, offset);
            using (FentevoCommand command = (DBManager.dbHelper.CreateCommand()))
            {
                command.CommandText = DB_selectCommand;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                List<TravelExpenseType> travelexpensetypeList = new List<TravelExpenseType>();
                using (System.Data.Common.DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        travelexpensetypeList.Add(MapFromReader(reader));
                }
                return travelexpensetypeList;
            }
        }

        public static TravelExpenseType SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests a single row from offset 0. The first element is returned, or null when the
            // list is empty.
            List<TravelExpenseType> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (list != null && list.Count > 0)
                return list[0];
            else
                return null;
        }

        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            var DB_selectCommand = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = (DBManager.dbHelper.CreateCommand()))
            {
                command.CommandText = DB_selectCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                // count(*) may come back as different numeric types depending on the provider;
                // Convert.ToInt32 turns any of them into an int when the value fits.
                int count = Convert.ToInt32(command.ExecuteScalar());
                return count;
            }
        }

        public static int Delete(TravelExpenseType objTravelExpenseType)
        {
            // Only the Id of the argument is used. The row is removed outright, unlike marking
            // Deleted through Update.
            string deleteCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            int rowAffected = 0;
            using (FentevoCommand command = (DBManager.dbHelper.CreateCommand()))
            {
                command.CommandText = deleteCommand;
                var par_Id = command.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objTravelExpenseType.Id;
                command.Parameters.Add(par_Id);

                rowAffected = command.ExecuteNonQuery();
            }
            return rowAffected;
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // An empty prepared clause leaves the DELETE without a condition, so every row in the
            // table is removed. The number of rows deleted is returned.
            var DB_selectCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = (DBManager.dbHelper.CreateCommand()))
            {
                command.CommandText = DB_selectCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var mapParam in dbParams)
                    {
                        var param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                int rowsAffected = Convert.ToInt32(command.ExecuteNonQuery());
                return rowsAffected;
            }
        }

        /// <summary>
        /// Columns are read by position 0, 1 and 2. A NULL value leaves that property at the new
        /// object's default. Deleted uses Convert.ToBoolean on the raw value, so a numeric 1
        /// becomes true and 0 false, as does a real boolean.
        /// </summary>
        public static TravelExpenseType MapFromReader(System.Data.Common.DbDataReader dbReader)
        {
            var travelexpensetypeObj = new TravelExpenseType();
            if (!dbReader.IsDBNull(0))
                travelexpensetypeObj.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                travelexpensetypeObj.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2))
                travelexpensetypeObj.Name = dbReader.GetString(2);
            return travelexpensetypeObj;
        }

        /// <summary>
        /// Used by Insert and Update. The key is not bound here: Update adds par_Id itself and
        /// Insert receives the key from ExecuteInsert.
        /// </summary>
        public static void AddParameters(FentevoCommand command, TravelExpenseType objTravelExpenseType)
        {
            var p1_Deleted = command.CreateParameter();
            p1_Deleted.ParameterName = "p1_Deleted";
            p1_Deleted.DbType = DBManager.DbBoolType;
            p1_Deleted.Value = objTravelExpenseType.Deleted;
            DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
            command.Parameters.Add(p1_Deleted);
            var p2_Name = command.CreateParameter();
            p2_Name.ParameterName = "p2_Name";
            p2_Name.DbType = System.Data.DbType.String;
            // A null Name is replaced by DBNull.Value, since ADO.NET only sends SQL NULL for
            // DBNull, not for a null Value.
            if (objTravelExpenseType.Name != null)
                p2_Name.Value = objTravelExpenseType.Name;
            else
                p2_Name.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p2_Name);
            command.Parameters.Add(p2_Name);
        }

    }// class
}// namespace
