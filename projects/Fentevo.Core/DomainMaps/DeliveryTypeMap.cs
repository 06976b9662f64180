/*
 * Gives DeliveryType rows their database access: static SQL fragments set once through SetSQLs are
 * joined with the quoted table name into INSERT, UPDATE, SELECT, COUNT and DELETE commands, run
 * through DBManager.dbHelper. DbCollectionsInitializer.Init feeds SetSQLs from Mapper and hooks
 * Insert, Update, Delete, Select(int) and SelectAll(bool) into
 * FentevoObjectCollection<DeliveryType>. Every read funnels rows through MapFromReader, and every
 * write binds the object's values through AddParameters. The SQL fragments are shared static
 * state, so SetSQLs has to run before any query method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using Fentevo.Domain.CodeRegisters;
using Fentevo.DAL;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
    public class DeliveryTypeMap
    {
        /// <summary>
        /// Each fragment starts empty and is filled only by SetSQLs; every command below is built
        /// by concatenating them as they stand at call time.
        /// </summary>
        protected static string InsertProperties = string.Empty;

        /// <summary>
        /// Public so other queries can reuse the column list, for example through
        /// SelectPropertiesWithAlias.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Used by Update, Select and Delete, which bind the key under the name par_Id, so this
        /// clause has to refer to that name for a row to match.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Set DeliveryType SQL Commands
        /// </summary>
        /// <param name="primaryKeyWhereClause">Set this input to string.Empty is you don't need</param>
        public static void SetSQLs(string insert, string select,
                                                    string update, string primaryKeyWhereClause,
                                                    string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties =  update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// Prefixes each column with the alias by putting it at the front and after every ", ". For
        /// example, "Id, Deleted, Code" with alias "d" gives "d.Id, d.Deleted, d.Code"; a column
        /// separated only by "," without a space would keep no prefix.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string propertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");

            return propertiesWithAlias;
        }

        public static int Insert(DeliveryType objDeliveryType)
        {
            // InsertProperties follows the quoted table name directly, so it has to carry the
            // column list and the VALUES part together.
            string insertQuery = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = insertQuery;
                AddParameters(command, objDeliveryType);

                // The id that ExecuteInsert returns is written back to the object as well as being
                // returned.
                objDeliveryType.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(DeliveryType));
            }

            return objDeliveryType.Id;
        }

        public static int Update(DeliveryType objDeliveryType)
        {
            // UPDATE table1 SET field1=new-value1, field2=new-value2 [WHERE Clause]
            string updateQuery =
                "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " +
                UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = updateQuery;

                // The key is bound separately from AddParameters because AddParameters binds only
                // the non-key columns.
                var par2 = command.CreateParameter();
                par2.DbType = DbType.Int32;
                par2.ParameterName = "par_Id";
                par2.Value = objDeliveryType.Id;
                command.Parameters.Add(par2);

                AddParameters(command, objDeliveryType);

                // Returns the affected row count, so 0 means no row had this Id.
                return command.ExecuteNonQuery();
            }
        }

        public static DeliveryType Select(int id)
        {
            string selectQuery = "SELECT " + SelectProperties + " FROM " + DBManager.IQC +
                                    TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectQuery;

                var par1 = command.CreateParameter();
                par1.DbType = DbType.Int32;
                par1.ParameterName = "par_Id";
                par1.Value = id;
                command.Parameters.Add(par1);

                DeliveryType objDeliveryType = new DeliveryType();

                // SingleRow lets the provider stop after the first row, since the primary key
                // selects at most one.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // When no row matches, null is returned and the object made above is thrown
                    // away.
                    if (dbReader.HasRows && dbReader.Read())
                        objDeliveryType = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objDeliveryType;
            }
        }

        /// <summary>
        /// This exact one-bool signature is the one DbCollectionsInitializer looks up with
        /// GetMethod for DbSelectAllProcedure; the three-parameter overload does not match that
        /// lookup.
        /// </summary>
        public static List<DeliveryType> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// cacheWhereClause has to include its own "where" keyword, because it is appended as-is;
        /// dbParams supplies values for any placeholders in it.
        /// </summary>
        public static List<DeliveryType> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string fullSelect = "SELECT " + SelectProperties + " FROM " +
                                    DBManager.IQC + TableName + DBManager.IQC;

            // This clause is placed before the soft-delete filter, which is joined to it with
            // "and".
            if (cacheWhereClause != null)
                fullSelect += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // With no usable clause the filter opens with " where", otherwise it adds "
                    // and". For example, the clause "where Code=x" becomes "... where Code=x and
                    // Deleted=" plus the placeholder. A whitespace-only clause is appended but
                    // still counts as empty here.
                    fullSelect += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";

                    DbParameter parameter1 = command.CreateParameter();
                    {
                        // The name carries no DbParamChar, even though the SQL text uses one in
                        // front of "deleted".
                        parameter1.ParameterName = "deleted";
                        parameter1.DbType = DbType.Boolean;
                        parameter1.Value = false;

                        // Passed by ref, so the helper may replace the parameter; whatever
                        // instance comes back is what gets added.
                        DBManager.dbHelper.PrepareParameter(ref parameter1);

                        command.Parameters.Add(parameter1);
                    }
                }

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParameter in dbParams)
                    {
                        var par = command.CreateParameter();
                        par.ParameterName = mapParameter.Name;
                        par.DbType = mapParameter.ParamType;
                        par.Value = mapParameter.Value;

                        DBManager.dbHelper.PrepareParameter(ref par);

                        command.Parameters.Add(par);
                    }
                }

                command.CommandText = fullSelect;

                List<DeliveryType> fentevoObjects = new List<DeliveryType>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // An empty result leaves the list empty instead of returning null.
                    while (dbReader.HasRows && dbReader.Read())
                        fentevoObjects.Add(MapFromReader(dbReader));
                }

                return fentevoObjects;
            }
        }

        /// <summary>
        /// Select Fentevo objects according to a specific where clause (sql)
        /// </summary>
        public static List<DeliveryType> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset; what those zeros produce is up to
            // AddOffsetLimitClauses.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Where: sql where clause
        /// Limit: Select this count only
        /// Offset: Skip this count first
        /// </summary>
        public static List<DeliveryType> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // where'i kontrol et
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // The prepared sqlWhere goes after a single space, so it has to begin with its own
            // "where" keyword when it filters.
            string selectQuery =
                "SELECT " + SelectProperties + " FROM " +
                DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // Paging is added after the where clause, so it ends up at the tail of the final
            // query.
            selectQuery = DBManager.dbHelper.AddOffsetLimitClauses(selectQuery, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectQuery;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParameter in dbParams)
                    {
                        var par = command.CreateParameter();
                        par.ParameterName = mapParameter.Name;
                        par.DbType = mapParameter.ParamType;
                        par.Value = mapParameter.Value;

                        DBManager.dbHelper.PrepareParameter(ref par);

                        command.Parameters.Add(par);
                    }
                }

                List<DeliveryType> fentevoObjects = new List<DeliveryType>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        fentevoObjects.Add(MapFromReader(dbReader));
                }

                return fentevoObjects;
            }
        }

        /// <summary>
        /// Select Fentevo objects according to a customized SQL 
        /// </summary>
        public static List<DeliveryType> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Select Fentevo objects according to a customized SQL 
        /// Where clause is optional
        /// Limit: Select this count only
        /// Offset: Skip this count first
        /// </summary>
        public static List<DeliveryType> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller supplies the whole statement; because rows are read by position in
            // MapFromReader, it must return Id, Deleted, Code and Description as columns 0 to 3.
            string selectQuery = sql;

            // where'i kontrol et
            selectQuery = DBManager.dbHelper.PrepareWhereClause(selectQuery);

            // The whole statement, not only its where part, goes through PrepareWhereClause before
            // paging is appended.
            selectQuery = DBManager.dbHelper.AddOffsetLimitClauses(selectQuery, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectQuery;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParameter in dbParams)
                    {
                        var par = command.CreateParameter();
                        par.ParameterName = mapParameter.Name;
                        par.DbType = mapParameter.ParamType;
                        par.Value = mapParameter.Value;

                        DBManager.dbHelper.PrepareParameter(ref par);

                        command.Parameters.Add(par);
                    }
                }

                List<DeliveryType> fentevoObjects = new List<DeliveryType>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        fentevoObjects.Add(MapFromReader(dbReader));
                }

                return fentevoObjects;
            }
        }

        /// <summary>
        /// Select Fentevo objects according to a specific where clause (sql)
        /// </summary>
        public static DeliveryType SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for a page of one row at offset 0 and returns null when nothing matches.
            List<DeliveryType> objs = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (objs != null && objs.Count > 0)
                return objs[0];
            else
                return null;
        }

        /// <summary>
        /// Count Fentevo objects according to a specific where clause (sql)
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // where'i kontrol et
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // No soft-delete filter is added, so rows marked Deleted are counted unless sqlWhere
            // excludes them.
            string selectQuery =
                "SELECT count(*) FROM " +
                DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectQuery;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParameter in dbParams)
                    {
                        var par = command.CreateParameter();
                        par.ParameterName = mapParameter.Name;
                        par.DbType = mapParameter.ParamType;
                        par.Value = mapParameter.Value;

                        DBManager.dbHelper.PrepareParameter(ref par);

                        command.Parameters.Add(par);
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*).
                int count = Convert.ToInt32(command.ExecuteScalar());

                return count;
            }
        }

        public static int Delete(DeliveryType objDeliveryType)
        {
            // This is a physical DELETE, unlike the Deleted flag that SelectAll filters on; the
            // row is removed whatever that flag holds.
            string deleteQuery = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = deleteQuery;

                var par1 = command.CreateParameter();
                par1.DbType = DbType.Int32;
                par1.ParameterName = "par_Id";
                par1.Value = objDeliveryType.Id;
                command.Parameters.Add(par1);

                // Returns the affected row count, so 0 means no row had this Id.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Where satırındaki Ids alanında, birden fazla tanımlayıcı girilmesi durumu için IN clause kullanın
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // where'i kontrol et
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Soft-deleted rows are not treated differently; every row matching sqlWhere is
            // removed.
            string deleteQuery =
                "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = deleteQuery;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParameter in dbParams)
                    {
                        var par = command.CreateParameter();
                        par.ParameterName = mapParameter.Name;
                        par.DbType = mapParameter.ParamType;
                        par.Value = mapParameter.Value;

                        DBManager.dbHelper.PrepareParameter(ref par);

                        command.Parameters.Add(par);
                    }
                }

                // Gives the number of rows removed.
                return Convert.ToInt32(command.ExecuteNonQuery());
            }
        }

        /// <summary>
        /// Reads by column position, so the order of SelectProperties has to stay Id, Deleted,
        /// Code, Description; any NULL column leaves the property at its default.
        /// </summary>
        public static DeliveryType MapFromReader(DbDataReader dbReader)
        {
            DeliveryType fentevoObject = new DeliveryType();

            //Id=0, Deleted=1, Code=2, Description=3
            if (!dbReader.IsDBNull(0)) fentevoObject.Id = dbReader.GetInt32(0);
            // Convert.ToBoolean takes either a boolean or a numeric value, so 1 maps to true and 0
            // to false.
            if (!dbReader.IsDBNull(1)) fentevoObject.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

            if (!dbReader.IsDBNull(2)) fentevoObject.Code = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3)) fentevoObject.Description = dbReader.GetString(3);

            return fentevoObject;
        }

        public static void AddParameters(FentevoCommand command, DeliveryType objDeliveryType)
        {
            // The names p1_Deleted, p2_Code and p3_Description have to match the placeholders in
            // InsertProperties and UpdateProperties, which both Insert and Update rely on.
            var par1 = command.CreateParameter();
            par1.ParameterName = "p1_Deleted";
            // Its type comes from DBManager.DbBoolType instead of a fixed DbType.
            par1.DbType = DBManager.DbBoolType;
            par1.Value = objDeliveryType.Deleted;

            DBManager.dbHelper.PrepareParameter(ref par1);

            command.Parameters.Add(par1);

            var par2 = command.CreateParameter();
            par2.ParameterName = "p2_Code";
            par2.DbType = DbType.String;

            // In ADO.NET a null Value is not sent as SQL NULL, so a null Code is sent as
            // DBNull.Value.
            if (objDeliveryType.Code != null)
                par2.Value = objDeliveryType.Code;
            else
                par2.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref par2);

            command.Parameters.Add(par2);

            var par3 = command.CreateParameter();
            par3.ParameterName = "p3_Description";
            par3.DbType = DbType.String;

            // A null Description is sent as DBNull.Value for the same reason as Code.
            if (objDeliveryType.Description != null)
                par3.Value = objDeliveryType.Description;
            else
                par3.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref par3);

            command.Parameters.Add(par3);
        }
    }
}
