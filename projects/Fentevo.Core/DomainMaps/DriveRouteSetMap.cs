/*
 * Maps DriveRouteSet objects to and from one database table through commands created by
 * DBManager.dbHelper. Every statement is built from five static text fragments that SetSQLs fills,
 * and until it runs they are empty strings. Update, Select and Delete bind the key as par_Id.
 * Insert and Update share AddParameters for the remaining columns. Every method that returns
 * DriveRouteSet objects builds them with MapFromReader, which reads columns by position and so
 * depends on the column order in SelectProperties. Where-based and custom queries pass the
 * caller's text through PrepareWhereClause and optional offset/limit handling before binding
 * DbMapParameter values.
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
    public class DriveRouteSetMap
    {
        /// <summary>
        /// Appended straight after the quoted table name, so it has to supply the column list and
        /// values part itself, referring to the p1_Name to p6_UsesPublicTransport names that
        /// AddParameters binds.
        /// </summary>
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// Publicly readable so other code can reuse the column list, for example through
        /// SelectPropertiesWithAlias when building joins.
        /// </summary>
        public static string SelectProperties { get; private set; } = String.Empty;
        protected static string UpdateProperties = String.Empty;
        /// <summary>
        /// Appended with no separator after the quoted table name, so it must begin with its own
        /// leading space; par_Id is the only key parameter the single-row methods bind for it.
        /// </summary>
        protected static string PrimaryKeyWhereClause = String.Empty;
        protected static string TableName = String.Empty;

        /// <summary>
        /// Replaces all five shared fragments in one call; because they are static, the change
        /// applies to every later call in the process, so this must run before any query method.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        public static string SelectPropertiesWithAlias(string alias)
        {
            // Prefixes the first column and every column that follows a comma and one space, so
            // "Id, Name" with alias "d" gives "d.Id, d.Name", while a list written as "Id,Name"
            // would give "d.Id,Name".
            string ret = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return ret;
        }

        public static int Insert(DriveRouteSet objDriveRouteSet)
        {
            // The Id property is not bound; ExecuteInsert returns the new key, which is written
            // back into the passed object and also returned.
            String sql = @"INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objDriveRouteSet);
                objDriveRouteSet.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(DriveRouteSet));
            }

            return objDriveRouteSet.Id;
        }

        public static int Update(DriveRouteSet objDriveRouteSet)
        {
            // par_Id is added first and the other columns after it; the result is the affected row
            // count, so 0 means no row had that Id.
            String sql = @"UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter paramObj0 = command.CreateParameter();
                paramObj0.DbType = DbType.Int32;
                paramObj0.ParameterName = "par_Id";
                paramObj0.Value = objDriveRouteSet.Id;
                command.Parameters.Add(paramObj0);
                AddParameters(command, objDriveRouteSet);
                return command.ExecuteNonQuery();
            }
        }

        public static DriveRouteSet Select(int id)
        {
            String sql =
                @"SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter paramObj0 = command.CreateParameter();
                paramObj0.DbType = DbType.Int32;
                paramObj0.ParameterName = "par_Id";
                paramObj0.Value = id;
                command.Parameters.Add(paramObj0);
                // This instance is only a placeholder: it is replaced by the mapped row or
                // discarded when null is returned.
                DriveRouteSet objDriveRouteSet = new DriveRouteSet();
                // SingleRow asks the provider for at most the first row, so one Read is enough and
                // any extra matching rows are ignored.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read()) // === 1 is taken care of by CommandBehavior.SingleRow
                        objDriveRouteSet = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objDriveRouteSet;
            }
        }

        public static List<DriveRouteSet> SelectAll()
        {
            // Both parameters of the other overload are optional, so a bare SelectAll() call binds
            // to this parameterless one, which forwards nulls.
            return SelectAll(null, null);
        }

        public static List<DriveRouteSet> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            String sql = @"SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            // Appended after a space exactly as given, without the PrepareWhereClause step that
            // the Where methods apply.
            if (cacheWhereClause != null)
                sql = sql + " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter paramObj = command.CreateParameter();
                        paramObj.ParameterName = param.Name;
                        paramObj.DbType = param.ParamType;
                        paramObj.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref paramObj);
                        command.Parameters.Add(paramObj);
                    }
                }
                // Parameters are added before the text is set; the command only uses both at
                // ExecuteReader, so the order here does not matter.
                command.CommandText = sql;
                List<DriveRouteSet> objDriveRouteSetCollection = new List<DriveRouteSet>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // An empty result set leaves the loop at once, so callers get an empty list
                    // rather than null.
                    while (dbReader.HasRows && dbReader.Read())
                        objDriveRouteSetCollection.Add(MapFromReader(dbReader));
                }

                return objDriveRouteSetCollection;
            }
        }

        public static List<DriveRouteSet> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Forwards to the sliced version with limit 0 and offset 0.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }



        public static List<DriveRouteSet> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's text is rewritten by the helper first and then appended after a single
            // space.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            String sql = @"SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // limit and offset go to the helper, which produces the final SQL text including any
            // paging clause.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter paramObj = command.CreateParameter();
                        paramObj.ParameterName = param.Name;
                        paramObj.DbType = param.ParamType;
                        paramObj.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref paramObj);
                        command.Parameters.Add(paramObj);
                    }
                }
                List<DriveRouteSet> objDriveRouteSetCollection = new List<DriveRouteSet>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objDriveRouteSetCollection.Add(MapFromReader(dbReader));
                }
                return objDriveRouteSetCollection;
            }
        }

        public static List<DriveRouteSet> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller supplies the whole statement, which also passes through PrepareWhereClause;
        /// its column order must match the seven positions MapFromReader reads.
        /// </summary>
        public static List<DriveRouteSet> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sql = DBManager.dbHelper.PrepareWhereClause(sql);

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter paramObj = command.CreateParameter();
                        paramObj.ParameterName = param.Name;
                        paramObj.DbType = param.ParamType;
                        paramObj.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref paramObj);
                        command.Parameters.Add(paramObj);
                    }
                }
                List<DriveRouteSet> objDriveRouteSetCollection = new List<DriveRouteSet>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objDriveRouteSetCollection.Add(MapFromReader(dbReader));
                }
                return objDriveRouteSetCollection;
            }
        }


        public static DriveRouteSet SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests limit 1 at offset 0 and returns the first row, or null when nothing
            // matches.
            List<DriveRouteSet> objDriveRouteSetCollection = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (objDriveRouteSetCollection != null && objDriveRouteSetCollection.Count > 0) // most likely count == 1
                return objDriveRouteSetCollection[0];
            else
                return null;
        }

        /// <summary>
        /// Takes the same where text and DbMapParameter list as SlicedSelectAllWhere, so a caller
        /// can count the rows before fetching slices.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            String sql = @"SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter paramObj = command.CreateParameter();
                        paramObj.ParameterName = param.Name;
                        paramObj.DbType = param.ParamType;
                        paramObj.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref paramObj);
                        command.Parameters.Add(paramObj);
                    }
                }
                // The scalar type from count(*) varies by provider, for example a 64-bit integer,
                // so Convert.ToInt32 turns it into an int.
                var count = Convert.ToInt32(command.ExecuteScalar());
                return count;
            }
        }

        /// <summary>
        /// Only the object's Id is bound; every other field is ignored.
        /// </summary>
        public static int Delete(DriveRouteSet objDriveRouteSet)
        {
            String sql =
                @"DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter paramObj0 = command.CreateParameter();
                paramObj0.DbType = DbType.Int32;
                paramObj0.ParameterName = "par_Id";
                paramObj0.Value = objDriveRouteSet.Id;
                command.Parameters.Add(paramObj0);
                return command.ExecuteNonQuery();
            }
        }
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            String sql = @"DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter paramObj = command.CreateParameter();
                        paramObj.ParameterName = param.Name;
                        paramObj.DbType = param.ParamType;
                        paramObj.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref paramObj);
                        command.Parameters.Add(paramObj);
                    }
                }
                // Returns the number of rows the statement removed.
                var rowsAffected = Convert.ToInt32(command.ExecuteNonQuery());
                return rowsAffected;
            }
        }

        /// <summary>
        /// The caller must have positioned the reader on a row; columns are read by ordinal from 0
        /// to 6.
        /// </summary>
        public static DriveRouteSet MapFromReader(DbDataReader dbReader)
        {
            DriveRouteSet objDriveRouteSet = new DriveRouteSet();

            // A NULL column is skipped, so that property keeps whatever value a newly constructed
            // DriveRouteSet has.
            if (!dbReader.IsDBNull(0)) objDriveRouteSet.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objDriveRouteSet.Name = dbReader.GetString(1);
            if (!dbReader.IsDBNull(2)) objDriveRouteSet.UserId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objDriveRouteSet.ValidFrom = dbReader.GetDateTime(3);



            // The stored integer is cast without a range check, so a number not named in
            // DriveRouteTypes or DriveRouteStatuses still ends up in the property.
            if (!dbReader.IsDBNull(4)) objDriveRouteSet.RouteType = (DriveRouteTypes)dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) objDriveRouteSet.RouteStatus = (DriveRouteStatuses)dbReader.GetInt32(5);
            // Convert.ToBoolean over GetValue accepts a stored bool or a number, so 1 becomes true
            // and 0 becomes false.
            if (!dbReader.IsDBNull(6)) objDriveRouteSet.UsesPublicTransport = Convert.ToBoolean(dbReader.GetValue(6));

            return objDriveRouteSet;
        }

        /// <summary>
        /// Binds the six non-key columns under fixed names; Id is left to the callers, so Insert
        /// does not send it.
        /// </summary>
        public static void AddParameters(FentevoCommand command, DriveRouteSet objDriveRouteSet)
        {
            DbParameter paramObj1 = command.CreateParameter();
            paramObj1.ParameterName = "p1_Name";
            paramObj1.DbType = DbType.String;
            if (objDriveRouteSet.Name != null) paramObj1.Value = objDriveRouteSet.Name;
            else paramObj1.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref paramObj1);
            command.Parameters.Add(paramObj1);

            DbParameter paramObj2 = command.CreateParameter();
            paramObj2.ParameterName = "p2_UserId";
            paramObj2.DbType = DbType.Int32;
            // A UserId of zero or below is stored as NULL; a row read back with NULL then keeps
            // the property's default.
            if (objDriveRouteSet.UserId > 0) paramObj2.Value = objDriveRouteSet.UserId;
            else paramObj2.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref paramObj2);
            command.Parameters.Add(paramObj2);

            DbParameter paramObj3 = command.CreateParameter();
            paramObj3.ParameterName = "p3_ValidFrom";
            // The date and boolean types come from DBManager rather than fixed DbType values, so
            // the same code serves databases that store these columns differently.
            paramObj3.DbType = DBManager.DbDateType;
            paramObj3.Value = objDriveRouteSet.ValidFrom;
            DBManager.dbHelper.PrepareParameter(ref paramObj3);
            command.Parameters.Add(paramObj3);

            DbParameter paramObj4 = command.CreateParameter();
            paramObj4.ParameterName = "p4_RouteType";
            paramObj4.DbType = DbType.Int32;
            // The enum is assigned as the value while DbType is Int32; MapFromReader reads this
            // column back with GetInt32 and casts it to DriveRouteTypes.
            paramObj4.Value = objDriveRouteSet.RouteType;
            DBManager.dbHelper.PrepareParameter(ref paramObj4);
            command.Parameters.Add(paramObj4);

            DbParameter paramObj5 = command.CreateParameter();
            paramObj5.ParameterName = "p5_RouteStatus";
            paramObj5.DbType = DbType.Int32;
            paramObj5.Value = objDriveRouteSet.RouteStatus;
            DBManager.dbHelper.PrepareParameter(ref paramObj5);
            command.Parameters.Add(paramObj5);

            DbParameter paramObj6 = command.CreateParameter();
            paramObj6.ParameterName = "p6_UsesPublicTransport";
            paramObj6.DbType = DBManager.DbBoolType;
            paramObj6.Value = objDriveRouteSet.UsesPublicTransport;
            DBManager.dbHelper.PrepareParameter(ref paramObj6);
            command.Parameters.Add(paramObj6);
        }
    }
}
