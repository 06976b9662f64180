/*
 * Reads and writes WorkTaskPartner rows through SQL text built from static fragments that SetSQLs
 * installs and that every caller in the process shares. Each operation joins fragments into one
 * statement, gets a command from DBManager.dbHelper and binds parameters before running it.
 * Key-based calls bind par_Id, writes add p1_WorkTaskId and p2_PartnerId through AddParameters,
 * and the where-based calls copy the caller's DbMapParameter list. Every read maps rows by column
 * position in MapFromReader, so the select fragment and any custom SQL must return Id, WorkTaskId
 * and PartnerId in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using log4net;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using PelmeRia.Definitions;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Static data mapper for WorkTaskPartner rows. It follows the same pattern as
    /// WorkTaskParticipantMap, and SetSQLs must run before any other member.
    /// </summary>
    public class WorkTaskPartnerMap
    {
        /// <summary>
        /// Appended straight after the closing DBManager.IQC of the table name with no space, so
        /// this fragment must begin with its own spacing and hold the column list and VALUES part.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Only SetSQLs writes it, but anyone can read it. SelectPropertiesWithAlias also builds on
        /// it, and its column order must match MapFromReader.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>
        /// Placed between " SET " and PrimaryKeyWhereClause with nothing in between, so the key
        /// clause supplies the separating space.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended directly after the table name in Select and Delete and after the update list in
        /// Update, so it must start with a space and bind par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Kept bare: every statement wraps it in DBManager.IQC on both sides, so it should not
        /// carry its own quoting.
        /// </summary>
        protected static string TableName = string.Empty;
        /// <summary>
        /// PrimaryKeyWhereClause must bind par_Id, and the insert and update fragments must use
        /// p1_WorkTaskId and p2_PartnerId.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            // No argument is checked. A null fragment is treated as an empty string when the
            // statements are built with the + operator.
            WorkTaskPartnerMap.InsertProperties = insert;
            WorkTaskPartnerMap.SelectProperties = select;
            WorkTaskPartnerMap.UpdateProperties = update;
            WorkTaskPartnerMap.PrimaryKeyWhereClause = primaryKeyWhereClause;
            WorkTaskPartnerMap.TableName = tableName;
        }

        /// <summary>
        /// Splits only on ", ", so columns joined by a bare comma do not get the alias prefix.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // With alias "wp" and SelectProperties "Id, WorkTaskId, PartnerId", this returns
            // "wp.Id, wp.WorkTaskId, wp.PartnerId".
            return alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        }


        /// <summary>
        /// Writes the generated key back into the passed object and returns it.
        /// </summary>
        public static int Insert(WorkTaskPartner objWorkTaskPartner)
        {
            
            // The parameter names that AddParameters binds must appear in InsertProperties,
            // because the rest of the statement is fixed text.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objWorkTaskPartner);
                // ExecuteInsert gets the entity type, and its int result overwrites any Id already
                // set on the object.
                objWorkTaskPartner.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkTaskPartner));
                
                return objWorkTaskPartner.Id;
            }
        }

        
        /// <summary>
        /// Binds par_Id before the value parameters. Returns the affected row count, so 0 means the
        /// Id was not found.
        /// </summary>
        public static int Update(WorkTaskPartner objWorkTaskPartner)
        {
            
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // Id is bound only as the key and AddParameters never includes it, so an update
                // cannot change a row's key.
                DbParameter p1 = command.CreateParameter();
                p1.DbType = DbType.Int32;
                p1.ParameterName = "par_Id";
                p1.Value = objWorkTaskPartner.Id;
                command.Parameters.Add(p1);
                AddParameters(command, objWorkTaskPartner);
                int affectedRows = command.ExecuteNonQuery();
                
                return affectedRows;
            }
        }

        /// <summary>
        /// Returns null when no row matches. With SingleRow, only the first row is mapped.
        /// </summary>
        public static WorkTaskPartner Select(int id)
        {
            
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter p1 = command.CreateParameter();
                p1.DbType = DbType.Int32;
                p1.ParameterName = "par_Id";
                p1.Value = id;
                command.Parameters.Add(p1);
                // This placeholder object is replaced when a row is read and thrown away
                // otherwise.
                WorkTaskPartner result = new WorkTaskPartner();
                using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (reader.HasRows && reader.Read())
                        result = MapFromReader(reader);
                    else
                        return null;
                }
                
                return result;
            }
        }

        public static List<WorkTaskPartner> SelectAll()
        {
            // Passing null resolves to the two-parameter overload, so the statement has no WHERE
            // and no parameters, and every row is returned.
            return SelectAll(null);
        }

        /// <summary>
        /// Select multiple elements from the database using only a cacheWhereClause, use the same dbParams
        /// as for Count and Select for caching
        /// </summary>
        /// <param name="cacheWhereClause">A custom where clause that uses named parameters
        /// starting with par_. Example - "WHERE par_a = X"</param>
        /// <param name="dbParams">The parameters that must be passed to the command that executes the query</param>
        /// <returns>A list with all selected elements</returns>
        public static List<WorkTaskPartner> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // The clause is appended after one space exactly as given. Unlike the other
            // where-based methods, it does not pass through PrepareWhereClause.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // A null or empty list adds nothing. Otherwise each entry becomes a new
                // DbParameter and goes through PrepareParameter before it is added.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param1 = command.CreateParameter();
                        param1.ParameterName = dbParam.Name;
                        param1.DbType = dbParam.ParamType;
                        param1.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param1);
                        command.Parameters.Add(param1);
                    }
                }
                command.CommandText = sql;
                List<WorkTaskPartner> results = new List<WorkTaskPartner>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    // HasRows is checked on every pass, so an empty result ends the loop without
                    // calling Read.
                    while (reader.HasRows && reader.Read())
                        results.Add(MapFromReader(reader));
                }
                
                return results;
            }
        }

        public static List<WorkTaskPartner> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            // Passes limit 0 and offset 0 to AddOffsetLimitClauses, the same values
            // SelectAllCustom uses for an unsliced read.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<WorkTaskPartner> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The prepared clause is joined to the table name with a single space, so it must
            // carry its own WHERE keyword.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // Slicing is added after the where text, so any ORDER BY in sqlWhere comes before the
            // limit and offset. SelectOneWhere calls this with limit 1 and offset 0.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param1 = command.CreateParameter();
                        param1.ParameterName = dbParam.Name;
                        param1.DbType = dbParam.ParamType;
                        param1.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param1);
                        command.Parameters.Add(param1);
                    }
                }
                List<WorkTaskPartner> results = new List<WorkTaskPartner>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        results.Add(MapFromReader(reader));
                }
                
                return results;
            }
        }

        public static List<WorkTaskPartner> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller supplies the full statement. The columns it selects must be Id, WorkTaskId,
        /// PartnerId, in that order, to match MapFromReader.
        /// </summary>
        public static List<WorkTaskPartner> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The whole caller statement goes through PrepareWhereClause here, not just a where
            // part.
            sql = DBManager.dbHelper.PrepareWhereClause(sql);
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param1 = command.CreateParameter();
                        param1.ParameterName = dbParam.Name;
                        param1.DbType = dbParam.ParamType;
                        param1.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param1);
                        command.Parameters.Add(param1);
                    }
                }
                List<WorkTaskPartner> results = new List<WorkTaskPartner>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        results.Add(MapFromReader(reader));
                }
                
                return results;
            }
        }


        /// <summary>
        /// Limits the read to one row and returns null when the list is empty.
        /// </summary>
        public static WorkTaskPartner SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // With no ORDER BY in sqlWhere, which matching row counts as first is left to the
            // database.
            List<WorkTaskPartner> results = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (results != null && results.Count > 0)
                return results[0];
            else
                return null;
        }

        /// <summary>
        /// Convert.ToInt32 normalises the scalar type the provider returns for count(*).
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            
            // Uses the same prepared clause shape as SlicedSelectAllWhere. With the same sqlWhere
            // and dbParams, it counts the rows SelectAllWhere would return, before slicing.
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param1 = command.CreateParameter();
                        param1.ParameterName = dbParam.Name;
                        param1.DbType = dbParam.ParamType;
                        param1.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param1);
                        command.Parameters.Add(param1);
                    }
                }
                // ExecuteScalar returns an object whose integer type depends on the provider.
                // Convert.ToInt32 accepts a 64-bit value up to int.MaxValue and throws
                // OverflowException above it.
                int count = Convert.ToInt32(command.ExecuteScalar());
                
                return count;
            }
        }

        public static int Delete(WorkTaskPartner objWorkTaskPartner)
        {
            
            // Only the object's Id is used and its other fields are ignored. An unsaved object
            // with Id 0 deletes nothing unless a row has key 0, and the result is then 0.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter p1 = command.CreateParameter();
                p1.DbType = DbType.Int32;
                p1.ParameterName = "par_Id";
                p1.Value = objWorkTaskPartner.Id;
                command.Parameters.Add(p1);
                int affectedRows = command.ExecuteNonQuery();
                
                return affectedRows;
            }
        }

        /// <summary>
        /// Deletes every row the caller's clause matches and returns the count.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            
            // If the prepared clause is empty, the statement ends after the table name with no
            // WHERE, and every row in the table is removed.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter param1 = command.CreateParameter();
                        param1.ParameterName = dbParam.Name;
                        param1.DbType = dbParam.ParamType;
                        param1.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param1);
                        command.Parameters.Add(param1);
                    }
                }
                int affectedRows = Convert.ToInt32(command.ExecuteNonQuery());
                
                return affectedRows;
            }
        }

        /// <summary>
        /// Columns are read by position: 0 Id, 1 WorkTaskId, 2 PartnerId. NULL columns leave the
        /// property's default value.
        /// </summary>
        public static WorkTaskPartner MapFromReader(DbDataReader dbReader)
        {
            WorkTaskPartner objWorkTaskPartner = new WorkTaskPartner();
            // GetInt32 needs each column to be an integer the reader can return as Int32. The
            // indexes follow the order of SelectProperties.
            if (!dbReader.IsDBNull(0))
                objWorkTaskPartner.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objWorkTaskPartner.WorkTaskId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2))
                objWorkTaskPartner.PartnerId = dbReader.GetInt32(2);

            return objWorkTaskPartner;
        }

        /// <summary>
        /// Unlike the participant mapper, ids of 0 or below are sent as the value 0 and are not
        /// turned into NULL.
        /// </summary>
        public static void AddParameters(FentevoCommand command, WorkTaskPartner objWorkTaskPartner)
        {

            // Adds the parameters in the order WorkTaskId, then PartnerId. In Update, par_Id is
            // already on the command before these.
            DbParameter p1 = command.CreateParameter();
            p1.ParameterName = "p1_WorkTaskId";
            p1.DbType = DbType.Int32;
            p1.Value = objWorkTaskPartner.WorkTaskId;
			// PrepareParameter runs after the value is set and before the parameter is added. The
			// par_Id parameters in Select, Update and Delete skip this step.
			DBManager.dbHelper.PrepareParameter(ref p1);
            command.Parameters.Add(p1);
            
            DbParameter p2 = command.CreateParameter();
            p2.ParameterName = "p2_PartnerId";
            p2.DbType = DbType.Int32;
            p2.Value = objWorkTaskPartner.PartnerId;
			DBManager.dbHelper.PrepareParameter(ref p2);
            command.Parameters.Add(p2);
        }
    }
}
