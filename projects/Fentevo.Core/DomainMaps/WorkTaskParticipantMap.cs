/*
 * Maps WorkTaskParticipant records to one database table through static commands whose SQL is
 * built by joining strings. SetSQLs must run first to set the column lists, table name and
 * primary-key clause. Until then these hold empty strings, so the statements name no table or
 * columns. Each operation gets a command from DBManager.dbHelper, binds parameters, runs it, and
 * turns each row into an object through MapFromReader. Insert and Update share AddParameters for
 * the three non-key values, while the key is bound on its own as par_Id.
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
    public class WorkTaskParticipantMap
    {
        /// <summary>
        /// Appended directly after the quoted table name in Insert with no separator, so it must
        /// carry its own leading space, the column list and the VALUES part, and it is expected to
        /// use the names AddParameters binds: p1_WorkTaskId, p2_UserId and p3_UserType.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Column list separated by ", ". MapFromReader reads by position, so the columns must come
        /// in the order Id, WorkTaskId, UserId, UserType.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>
        /// Placed after " SET " in Update and followed at once by PrimaryKeyWhereClause, so any
        /// spacing between the two must come from these strings.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended straight after the table name or SET list in Update, Select and Delete. It
        /// needs its own leading space and must use par_Id, the only name those methods bind for
        /// the key.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;
        /// <summary>
        /// Overwrites all five shared static strings with no locking. Every mapper call in the
        /// process sees the new values, so this belongs before any other call rather than between
        /// them.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            WorkTaskParticipantMap.InsertProperties = insert;
            WorkTaskParticipantMap.SelectProperties = select;
            WorkTaskParticipantMap.UpdateProperties = update;
            WorkTaskParticipantMap.PrimaryKeyWhereClause = primaryKeyWhereClause;
            WorkTaskParticipantMap.TableName = tableName;
        }

        /// <summary>
        /// Puts the alias before the first column and after every ", " separator. For example,
        /// alias "p" with "Id, WorkTaskId" gives "p.Id, p.WorkTaskId". A column joined by a bare
        /// comma without the space would be left without the alias.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            return alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        }


        /// <summary>
        /// Writes the key returned by ExecuteInsert into the passed object's Id and also returns
        /// it. Callers holding the object see the new Id without using the return value.
        /// </summary>
        public static int Insert(WorkTaskParticipant objWorkTaskParticipant)
        {
            
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objWorkTaskParticipant);
                // ExecuteInsert is given the entity type along with the command and produces the
                // Id assigned to the new row.
                objWorkTaskParticipant.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkTaskParticipant));
                
                return objWorkTaskParticipant.Id;
            }
        }

        
        /// <summary>
        /// Binds par_Id first, then the same three values Insert uses. It returns the affected row
        /// count, so 0 means no row had this Id.
        /// </summary>
        public static int Update(WorkTaskParticipant objWorkTaskParticipant)
        {
            
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter p1 = command.CreateParameter();
                p1.DbType = DbType.Int32;
                p1.ParameterName = "par_Id";
                p1.Value = objWorkTaskParticipant.Id;
                command.Parameters.Add(p1);
                AddParameters(command, objWorkTaskParticipant);
                int affectedRows = command.ExecuteNonQuery();
                
                return affectedRows;
            }
        }

        /// <summary>
        /// Returns null when no row matches the key. CommandBehavior.SingleRow tells the provider
        /// that at most one row is wanted.
        /// </summary>
        public static WorkTaskParticipant Select(int id)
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
                // This default object is never returned: it is replaced by the mapped row, or the
                // method returns null first.
                WorkTaskParticipant result = new WorkTaskParticipant();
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

        /// <summary>
        /// Passes null as the clause to the overload below, so no WHERE is appended and every row
        /// of the table is read.
        /// </summary>
        public static List<WorkTaskParticipant> SelectAll()
        {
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
        public static List<WorkTaskParticipant> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            
            // The clause is appended as given, without the PrepareWhereClause step that the Where,
            // Count and Delete variants apply.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // A null or empty list simply adds no parameters. Each parameter goes through
                // PrepareParameter before it is added, as in every other query method here.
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
                List<WorkTaskParticipant> results = new List<WorkTaskParticipant>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        results.Add(MapFromReader(reader));
                }
                
                return results;
            }
        }

        /// <summary>
        /// Delegates to the sliced variant with limit 0 and offset 0. What zero means there is
        /// decided by AddOffsetLimitClauses.
        /// </summary>
        public static List<WorkTaskParticipant> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// The clause goes through PrepareWhereClause before the statement is built. Paging is
        /// added to the whole statement afterwards, so it follows the WHERE part.
        /// </summary>
        public static List<WorkTaskParticipant> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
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
                List<WorkTaskParticipant> results = new List<WorkTaskParticipant>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    // Stops as soon as Read returns false. A query with no matches yields an empty
                    // list, not null.
                    while (reader.HasRows && reader.Read())
                        results.Add(MapFromReader(reader));
                }
                
                return results;
            }
        }

        /// <summary>
        /// Takes a complete statement rather than a WHERE clause. It still ends in MapFromReader,
        /// so its SELECT must return the four columns in the order SelectProperties uses.
        /// </summary>
        public static List<WorkTaskParticipant> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<WorkTaskParticipant> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The whole statement, not just a clause, goes through PrepareWhereClause before the
            // paging clauses are added.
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
                List<WorkTaskParticipant> results = new List<WorkTaskParticipant>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                        results.Add(MapFromReader(reader));
                }
                
                return results;
            }
        }


        /// <summary>
        /// Asks the sliced query for at most one row at offset 0. It returns that row, or null when
        /// nothing matches, so the result must be checked before use.
        /// </summary>
        public static WorkTaskParticipant SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<WorkTaskParticipant> results = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (results != null && results.Count > 0)
                return results[0];
            else
                return null;
        }

        /// <summary>
        /// Counts rows matching the prepared clause using the same parameter binding as the select
        /// methods, so one clause and parameter list can serve both. The scalar result is converted
        /// with Convert.ToInt32.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            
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
                int count = Convert.ToInt32(command.ExecuteScalar());
                
                return count;
            }
        }

        /// <summary>
        /// Only Id is read from the object; its other properties play no part in which row is
        /// removed. It returns the affected row count.
        /// </summary>
        public static int Delete(WorkTaskParticipant objWorkTaskParticipant)
        {
            
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter p1 = command.CreateParameter();
                p1.DbType = DbType.Int32;
                p1.ParameterName = "par_Id";
                p1.Value = objWorkTaskParticipant.Id;
                command.Parameters.Add(p1);
                int affectedRows = command.ExecuteNonQuery();
                
                return affectedRows;
            }
        }

        /// <summary>
        /// Deletes every row matched by the prepared clause, so which rows go depends entirely on
        /// what PrepareWhereClause returns for sqlWhere. It returns the number of rows removed.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            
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
        /// Reads the current row by column position and does not advance the reader, so the caller
        /// must already have called Read. A NULL column leaves that property at the value a new
        /// WorkTaskParticipant has.
        /// </summary>
        public static WorkTaskParticipant MapFromReader(DbDataReader dbReader)
        {
            WorkTaskParticipant objWorkTaskParticipant = new WorkTaskParticipant();
            if (!dbReader.IsDBNull(0))
                objWorkTaskParticipant.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objWorkTaskParticipant.WorkTaskId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2))
                objWorkTaskParticipant.UserId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3))
                objWorkTaskParticipant.UserType = (WorkTaskParticipantType)dbReader.GetInt32(3);

            return objWorkTaskParticipant;
        }

        /// <summary>
        /// Adds the three non-key parameters under fixed names that the insert and update SQL
        /// strings refer to.
        /// </summary>
        public static void AddParameters(FentevoCommand command, WorkTaskParticipant objWorkTaskParticipant)
        {

            DbParameter p1 = command.CreateParameter();
            p1.ParameterName = "p1_WorkTaskId";
            p1.DbType = DbType.Int32;
			// Ids of zero or below are sent as NULL. For example, WorkTaskId 0 stores NULL, and
			// MapFromReader then leaves it at the default when the row is read back, while
			// WorkTaskId 12 stores 12.
			if(objWorkTaskParticipant.WorkTaskId>0)
				p1.Value = objWorkTaskParticipant.WorkTaskId;
			else
				p1.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p1);
            command.Parameters.Add(p1);
            
            DbParameter p2 = command.CreateParameter();
            p2.ParameterName = "p2_UserId";
            p2.DbType = DbType.Int32;
			if(objWorkTaskParticipant.UserId>0)
				p2.Value = objWorkTaskParticipant.UserId;
			else
				p2.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p2);
            command.Parameters.Add(p2);
            
            DbParameter p3 = command.CreateParameter();
            p3.ParameterName = "p3_UserType";
            p3.DbType = DbType.Int32;
            // Unlike the two Ids, UserType is never replaced by NULL; its integer enum value is
            // always written.
            p3.Value = (Int32)objWorkTaskParticipant.UserType;
			DBManager.dbHelper.PrepareParameter(ref p3);
            command.Parameters.Add(p3);
        }
    }
}
