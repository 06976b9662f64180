/*
 * Reads and writes PartnerContactType objects in one database table, using SQL pieces kept in
 * static fields that SetSQLs fills in. Each method builds its statement from those pieces and the
 * table name, which is wrapped in DBManager.IQC on both sides. It then gets a FentevoCommand from
 * DBManager.dbHelper, binds parameters and runs it. Call SetSQLs first: until then every piece is
 * an empty string and the statements are incomplete. MapFromReader reads columns by position, so
 * every query it reads must return Id, Deleted, ExternalId and Description in that order. Insert
 * and Update bind p1_Deleted, p2_ExternalId and p3_Description through AddParameters, and Update,
 * Select and Delete bind the key as par_Id.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.Domain.CodeRegisters;
using Fentevo.DAL;
using System.Text;
using PelmeRia.Definitions;
using Fentevo.FentevoLib.Definitions;


namespace Fentevo.DomainMaps
{
	public class PartnerContactTypeMap
	{
        /// <summary>
        /// Insert appends this straight after the closing quote of the table name, with no space or
        /// keyword in between, so it must carry everything after the table name, such as the column
        /// list and the VALUES part.
        /// </summary>
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// Read as a list of column names separated by ", ". SelectPropertiesWithAlias splits on
        /// exactly that separator, and MapFromReader expects the columns in the order Id, Deleted,
        /// ExternalId, Description.
        /// </summary>
        public static string SelectProperties { get; private set; } = String.Empty;
        /// <summary>
        /// Update places this after " SET " and directly before PrimaryKeyWhereClause.
        /// </summary>
        protected static string UpdateProperties = String.Empty;
        /// <summary>
        /// Update, Select and Delete append this with no space before it, so it has to start with
        /// its own whitespace. Those methods bind the key value to it as par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = String.Empty;
        protected static string TableName = String.Empty;

        /// <summary>
        /// Replaces all five static pieces at once. They are shared by every caller in the process,
        /// so a later call changes the SQL for all later operations.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            PartnerContactTypeMap.InsertProperties = insert;
            PartnerContactTypeMap.SelectProperties = select;
            PartnerContactTypeMap.UpdateProperties = update;
            PartnerContactTypeMap.PrimaryKeyWhereClause = primaryKeyWhereClause;
            PartnerContactTypeMap.TableName = tableName;
        }

		/// <summary>
		/// Puts the alias before the first column and after every ", ". For example, alias "t" with
		/// SelectProperties "Id, Deleted, Description" gives "t.Id, t.Deleted, t.Description". A
		/// list separated by "," with no space gets the alias only on its first column.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
            string selectWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return selectWithAlias;
		}

        /// <summary>
        /// Binds the field values through AddParameters. The key comes from ExecuteInsert, which
        /// receives the command and the PartnerContactType type.
        /// </summary>
        public static int Insert(PartnerContactType objPartnerContactType)
        {
            string sqlInsert; 
            sqlInsert = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + PartnerContactTypeMap.InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlInsert;
                PartnerContactTypeMap.AddParameters(command, objPartnerContactType);
                // The object's Id is overwritten with the value ExecuteInsert returns, and that
                // same value is the method's result.
                objPartnerContactType.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(PartnerContactType));
            }

            return objPartnerContactType.Id;
        }

        /// <summary>
        /// Sets every non-key field from the object on the row whose key equals
        /// objPartnerContactType.Id. Returns the affected-row count from ExecuteNonQuery, so 0
        /// means no row had that Id.
        /// </summary>
        public static int Update(PartnerContactType objPartnerContactType)
        {
            string sqlUpdate;
            sqlUpdate = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + PartnerContactTypeMap.UpdateProperties + PartnerContactTypeMap.PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlUpdate;
                // The key parameter is added before the field parameters and is named par_Id to
                // match PrimaryKeyWhereClause. Unlike the field parameters, it is not passed
                // through PrepareParameter.
                DbParameter parPartnerContactType_Id = command.CreateParameter();
                parPartnerContactType_Id.DbType = DbType.Int32;
                parPartnerContactType_Id.ParameterName = "par_Id";
                parPartnerContactType_Id.Value = objPartnerContactType.Id;
                command.Parameters.Add(parPartnerContactType_Id);
                PartnerContactTypeMap.AddParameters(command, objPartnerContactType);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null when no row matches the id; otherwise it returns a new object filled by
        /// MapFromReader.
        /// </summary>
        public static PartnerContactType Select(int id)
        {
            string sqlSelect;

            sqlSelect = "SELECT " + PartnerContactTypeMap.SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PartnerContactTypeMap.PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlSelect;
                DbParameter parPartnerContactType_Id = command.CreateParameter();
                parPartnerContactType_Id.DbType = DbType.Int32;
                parPartnerContactType_Id.ParameterName = "par_Id";
                parPartnerContactType_Id.Value = id;
                command.Parameters.Add(parPartnerContactType_Id);
                // This instance is only a placeholder: it is replaced by the mapped row, or
                // dropped when the method returns null.
                PartnerContactType objPartnerContactType = new PartnerContactType();
                // CommandBehavior.SingleRow tells the provider that only the first row is needed.
                using (DbDataReader datareader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (datareader.HasRows && datareader.Read())
                        objPartnerContactType = MapFromReader(datareader);
                    else
                        return null;
                }

                return objPartnerContactType;
            }
        }

        /// <summary>
        /// Passes null for both the extra clause and the parameter list, so only the Deleted filter
        /// can be added.
        /// </summary>
        public static List<PartnerContactType> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// cacheWhereClause is appended to the SQL as given. When includeDeleted is false a
        /// "Deleted=..." condition is joined to it with "and".
        /// </summary>
        public static List<PartnerContactType> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sqlSelect;
            sqlSelect = "SELECT " + PartnerContactTypeMap.SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // The clause is appended as given, with a leading space. Unlike the other query
            // methods, it does not go through PrepareWhereClause, so the caller includes its own
            // "where".
            if (cacheWhereClause != null)
                sqlSelect += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // The filter starts with " where" when there is no clause, or with " and" when
                    // one was given. For example, clause "where ExternalId=" + DbParamChar + "x"
                    // becomes "... where ExternalId=" + DbParamChar + "x and Deleted=" +
                    // DbParamChar + "deleted". A clause of only whitespace is appended and then
                    // followed by " where".
                    sqlSelect += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter param = command.CreateParameter();
                    param.ParameterName = "deleted";
                    // This filter is typed DbType.Boolean with the value false, while
                    // AddParameters types Deleted as DBManager.DbBoolType.
                    param.DbType = DbType.Boolean;
                    param.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref param);
                    command.Parameters.Add(param);
                }

                // Caller parameters are added after the "deleted" parameter. Each one is copied by
                // name, type and value and passed through PrepareParameter.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // CommandText is set only now, because the Deleted condition may still be appended
                // above.
                command.CommandText = sqlSelect;
                List<PartnerContactType> parnterContactTypelList = new List<PartnerContactType>();
                using (DbDataReader datareader = command.ExecuteReader())
                {
                    // Each row read becomes one mapped object. An empty result gives an empty
                    // list, not null.
                    while (datareader.HasRows && datareader.Read())
                        parnterContactTypelList.Add(PartnerContactTypeMap.MapFromReader(datareader));
                }

                return parnterContactTypelList;
            }
        }

        /// <summary>
        /// Passes 0 for both limit and offset to SlicedSelectAllWhere.
        /// </summary>
        public static List<PartnerContactType> SelectAllWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0 , 0);
        }

        /// <summary>
        /// The condition first goes through PrepareWhereClause and is then appended after the table
        /// name with a space. AddOffsetLimitClauses then applies limit and offset to the complete
        /// statement.
        /// </summary>
        public static List<PartnerContactType> SlicedSelectAllWhere(String sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlSelect = "SELECT " + PartnerContactTypeMap.SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            sqlSelect = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelect, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Caller parameters are bound by name. Every placeholder in sqlWhere needs a
                // matching DbMapParameter.
                command.CommandText = sqlSelect;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                List<PartnerContactType> objPartnerContactTypes = new List<PartnerContactType>();
                using (DbDataReader datareader = command.ExecuteReader())
                {
                    while (datareader.HasRows && datareader.Read())
                        objPartnerContactTypes.Add(PartnerContactTypeMap.MapFromReader(datareader));
                }

                return objPartnerContactTypes;
            }
        }

        public static List<PartnerContactType> SelectAllCustom(String sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The whole statement goes through PrepareWhereClause and AddOffsetLimitClauses, not just
        /// a condition. Its select list must return the columns in MapFromReader's order, because
        /// they are read by position.
        /// </summary>
        public static List<PartnerContactType> SlicedSelectAllCustom(String sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string sqlSelect = sql;
            sqlSelect = DBManager.dbHelper.PrepareWhereClause(sqlSelect);
            sqlSelect = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelect, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlSelect;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                List<PartnerContactType> objPartnerContactTypes = new List<PartnerContactType>();
                using (DbDataReader datareader = command.ExecuteReader())
                {
                    while (datareader.HasRows && datareader.Read())
                        objPartnerContactTypes.Add(PartnerContactTypeMap.MapFromReader(datareader));
                }

                return objPartnerContactTypes;
            }
        }

        /// <summary>
        /// Asks SlicedSelectAllWhere for limit 1, offset 0, and returns the first object, or null
        /// when the list is empty.
        /// </summary>
        public static PartnerContactType SelectOneWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            List<PartnerContactType> objPartnerContactTypes = PartnerContactTypeMap.SlicedSelectAllWhere(sqlWhere, dbParams, 1 , 0);
            if (objPartnerContactTypes != null && objPartnerContactTypes.Count > 0)
                return objPartnerContactTypes[0];

            return null;
        }

        /// <summary>
        /// Counts rows that match the prepared condition, using the same table and parameter
        /// binding as SlicedSelectAllWhere.
        /// </summary>
        public static int Count(String sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sqlSelect = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlSelect;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // such as a 64-bit integer or a decimal.
                int numberOfPartnerContactTypeChars = Convert.ToInt32(command.ExecuteScalar());

                return numberOfPartnerContactTypeChars;
            }
        }

        /// <summary>
        /// Only objPartnerContactType.Id is used; the other fields are ignored. Returns the number
        /// of rows removed, which is 0 when the Id does not exist.
        /// </summary>
        public static int Delete(PartnerContactType objPartnerContactType)
        {
            string sqlDelete;
            sqlDelete = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PartnerContactTypeMap.PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlDelete;
                DbParameter parPartnerContactType_Id = command.CreateParameter();
                parPartnerContactType_Id.DbType = DbType.Int32;
                parPartnerContactType_Id.ParameterName = "par_Id";
                parPartnerContactType_Id.Value = objPartnerContactType.Id;
                command.Parameters.Add(parPartnerContactType_Id);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The prepared condition is the only restriction on this DELETE. Returns the row count
        /// from ExecuteNonQuery.
        /// </summary>
        public static int DeleteAllWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sqlDelete = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlDelete;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                int numberOfAffectedRows = Convert.ToInt32(command.ExecuteNonQuery());

                return numberOfAffectedRows;
            }
        }

        /// <summary>
        /// Reads columns 0 to 3 by position. A NULL column leaves that property at whatever value a
        /// new PartnerContactType has.
        /// </summary>
        public static PartnerContactType MapFromReader(DbDataReader dbReader)
        {
            PartnerContactType objPartnerContactType = new PartnerContactType();

            if (!dbReader.IsDBNull(0)) objPartnerContactType.Id = dbReader.GetInt32(0);
            // Deleted is read with GetValue and Convert.ToBoolean rather than GetBoolean, so a
            // numeric flag also works: 0 becomes false and any other number becomes true.
            if (!dbReader.IsDBNull(1)) objPartnerContactType.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objPartnerContactType.ExternalId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objPartnerContactType.Description = dbReader.GetString(3);

            return objPartnerContactType;
        }

        /// <summary>
        /// Adds the three non-key fields in a fixed order under the names p1_Deleted, p2_ExternalId
        /// and p3_Description. Insert and Update both use it, so a new column has to be added here
        /// and in the stored SQL pieces.
        /// </summary>
        public static void AddParameters(FentevoCommand command, PartnerContactType objPartnerContactType)
        {
            DbParameter parDeleted = command.CreateParameter();
            parDeleted.ParameterName = "p1_Deleted";
            // Uses DBManager.DbBoolType, not a fixed DbType, and the value then passes through
            // PrepareParameter.
            parDeleted.DbType = DBManager.DbBoolType;
            parDeleted.Value = objPartnerContactType.Deleted;
            DBManager.dbHelper.PrepareParameter(ref parDeleted);
            command.Parameters.Add(parDeleted);

            DbParameter parExternalId = command.CreateParameter();
            parExternalId.ParameterName = "p2_ExternalId";
            parExternalId.DbType = DbType.Int32;
            parExternalId.Value = objPartnerContactType.ExternalId;
            DBManager.dbHelper.PrepareParameter(ref parExternalId);
            command.Parameters.Add(parExternalId);

            DbParameter parDescription = command.CreateParameter();
            parDescription.ParameterName = "p3_Description";
            parDescription.DbType = DbType.String;
            // A null Description is sent as DBNull.Value, so the column is stored as NULL.
            if (objPartnerContactType.Description != null)
                parDescription.Value = objPartnerContactType.Description;
            else
                parDescription.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parDescription);
            command.Parameters.Add(parDescription);
        }
    }
}
