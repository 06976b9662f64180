/*
 * Reads and writes Command objects in one database table using SQL text assembled from static
 * fragments. SetSQLs stores the fragments, and every other member reads them. Each operation
 * builds its statement, creates a command through DBManager.dbHelper, binds parameters and
 * executes it. Rows are turned into objects only by MapFromReader, which reads columns by
 * position, so the select column list must follow that order. Insert and Update bind values
 * through AddParameters, whose parameter names must match the placeholders in the insert and
 * update fragments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain.TA;

namespace Fentevo.DomainMaps
{
    public class CommandMap
    {
        /// <summary>
        /// These five fragments are static, so every caller shares them, and SetSQLs replaces all
        /// of them together. Until it runs they are empty strings and every statement built here is
        /// incomplete. InsertProperties and PrimaryKeyWhereClause are appended directly after the
        /// closing quote of the table name with no added space, so each must carry its own leading
        /// text. PrimaryKeyWhereClause must refer to the parameter named par_Rec, which Update,
        /// Select and Delete bind.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// The column order here must match the ordinals 0 to 11 read in MapFromReader. The setter
        /// is private, so only SetSQLs can change it.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five shared fragments with no locking. A call made while another thread is
        /// building a statement can mix old and new fragments.
        /// </summary>
        public static void SetSQLs(string insert,
                              string select,
                              string update,
                              string primaryKeyWhereClause,
                              string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        public static string SelectPropertiesWithAlias(string alias)
        {
            // Prefixes the alias to the first column and after every ", " separator. For example,
            // alias "c" with "Rec, Operation, Status" gives "c.Rec, c.Operation, c.Status".
            // Columns separated by a bare comma with no space get no prefix. An empty column list
            // gives just "c.".
            string str = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return str;
        }

        /// <summary>
        /// Adds the specified 'Command' object into the DataSource
        /// </summary>
        /// <returns>The key assigned to the inserted record</returns>
        public static int Insert(Fentevo.Domain.TA.Command objCommand)
        {
            // The statement is the keyword, the table name wrapped in DBManager.IQC, and the
            // insert fragment appended verbatim. Rec is not bound here; its value comes back from
            // ExecuteInsert.
            string sqlCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlCommand;
                // Binds the eleven non-key fields as p1_Operation to p11_IgnoreInTA.
                CommandMap.AddParameters(dbCommand, objCommand);

                // The key returned by ExecuteInsert is written back onto the caller's object, so
                // that object carries its new Rec after the call as well as returning it.
                objCommand.Rec = DBManager.dbHelper.ExecuteInsert(dbCommand, typeof(Fentevo.Domain.TA.Command));
                return objCommand.Rec;
            }
        }

        /// <summary>
        /// Updates the current 'Command' object into the DataSource.
        /// </summary>
        /// <returns>
        /// The number of affected rows
        /// </returns>
        public static int Update(Fentevo.Domain.TA.Command objCommand)
        {
            // UpdateProperties is followed directly by the key clause, so only the row whose Rec
            // matches par_Rec is changed.
            string sqlCommand = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlCommand;

                // The key parameter is added before the eleven column parameters, so par_Rec is
                // first in the collection. It is bound from the object's current Rec, so that
                // value must already identify an existing row.
                DbParameter par_Rec = dbCommand.CreateParameter();
                par_Rec.DbType = DbType.Int32;
                par_Rec.ParameterName = "par_Rec";
                par_Rec.Value = objCommand.Rec;
                dbCommand.Parameters.Add(par_Rec);

                CommandMap.AddParameters(dbCommand, objCommand);

                // Returns the provider's affected-row count, which is 0 when no row has that Rec.
                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Selects the object from the DS using the provided parameters
        /// </summary>
        /// <returns>The 'Command' object, otherwise <c>null</c></returns>
        public static Fentevo.Domain.TA.Command Select(int id)
        {
            // Uses the same key clause as Update and Delete, so at most the row with the given id
            // is expected.
            string sqlCommand = "SELECT " + SelectProperties +
                                " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlCommand;
                // The id is bound under the fixed name par_Rec, which PrimaryKeyWhereClause must
                // reference.
                DbParameter par_Rec = dbCommand.CreateParameter();
                par_Rec.DbType = DbType.Int32;
                par_Rec.ParameterName = "par_Rec";
                par_Rec.Value = id;
                dbCommand.Parameters.Add(par_Rec);

                // This placeholder object is replaced when a row is read and discarded when none
                // is. The caller therefore gets either a mapped object or null, never an empty
                // Command.
                Fentevo.Domain.TA.Command objCommand = new Fentevo.Domain.TA.Command();
                // CommandBehavior.SingleRow tells the provider only the first row is needed; at
                // most one row is mapped here.
                using (DbDataReader dbReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // An empty result returns null from inside the using blocks, which still
                    // dispose the reader and the command.
                    if (dbReader.HasRows && dbReader.Read())
                        objCommand = CommandMap.MapFromReader(dbReader);
                    else
                        return null;
                }

                return objCommand;
            }
        }

        /// <summary>
        /// Gets all Command objects from the DataSource.
        /// </summary>
        /// <returns>The <c>List</c> containing the selected objects</returns>
        public static List<Fentevo.Domain.TA.Command> SelectAll()
        {
            // With no arguments C# resolves to this parameterless overload rather than the one
            // with optional parameters, and this overload forwards explicit nulls to it.
            return SelectAll(null, null);
        }

        /// <summary>
        /// Gets all Command objects from the DataSource.
        /// </summary>
        /// <returns>The <c>List</c> containing the selected objects</returns>
        public static List<Fentevo.Domain.TA.Command> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            // The caller's clause is appended verbatim after a space. Unlike the Where methods, it
            // does not go through PrepareWhereClause and gets no offset or limit clauses.
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if (cacheWhereClause != null)
            {
                sqlCommand = sqlCommand + " " + cacheWhereClause;
            }
            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {

                // Parameters are created only for a non-empty list. Each one passes through
                // PrepareParameter before it is added, the same per-parameter steps used in every
                // list-based query here.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var par in dbParams)
                    {
                        var parameter = dbCommand.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        dbCommand.Parameters.Add(parameter);
                    }
                }
                // CommandText is set after binding, which is fine because nothing runs until
                // ExecuteReader.
                dbCommand.CommandText = sqlCommand;
                List<Fentevo.Domain.TA.Command> objCommandArrList = new List<Fentevo.Domain.TA.Command>();
                using (DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    // Each row is mapped by position through MapFromReader. No rows gives an empty
                    // list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        objCommandArrList.Add(CommandMap.MapFromReader(dbReader));
                }
                return objCommandArrList;
            }
        }

        /// <summary>
        /// Forwards zeros for both limit and offset; how they are applied is left to
        /// AddOffsetLimitClauses.
        /// </summary>
        public static List<Fentevo.Domain.TA.Command> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<Fentevo.Domain.TA.Command> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's clause is first rewritten by PrepareWhereClause and then appended after
            // a space.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "SELECT " + SelectProperties +
                                " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // Offset and limit are added to the full statement after the where clause, so paging
            // applies to the filtered rows.
            sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlCommand;
                // Each DbMapParameter supplies name, DbType and value, which are copied onto a new
                // provider parameter and then adjusted by PrepareParameter.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var par in dbParams)
                    {
                        var parameter = dbCommand.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        dbCommand.Parameters.Add(parameter);
                    }
                }

                // Returns an empty list when nothing matches.
                List<Fentevo.Domain.TA.Command> objCommandArrList = new List<Fentevo.Domain.TA.Command>();
                using (DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objCommandArrList.Add(CommandMap.MapFromReader(dbReader));
                }
                return objCommandArrList;
            }
        }

        /// <summary>
        /// Same as the sliced version with zero limit and offset passed on.
        /// </summary>
        public static List<Fentevo.Domain.TA.Command> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller supplies the whole statement. Its result columns must still appear in
        /// MapFromReader's order, 0 to 11, because every row is mapped through it.
        /// </summary>
        public static List<Fentevo.Domain.TA.Command> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string sqlCommand = sql;
            // Even a complete statement is passed through PrepareWhereClause before paging clauses
            // are added.
            sqlCommand = DBManager.dbHelper.PrepareWhereClause(sqlCommand);
            sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var par in dbParams)
                    {
                        var parameter = dbCommand.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        dbCommand.Parameters.Add(parameter);
                    }
                }

                List<Fentevo.Domain.TA.Command> objCommandArrList = new List<Fentevo.Domain.TA.Command>();
                using (DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objCommandArrList.Add(CommandMap.MapFromReader(dbReader));
                }
                return objCommandArrList;
            }
        }

        public static Fentevo.Domain.TA.Command SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // A limit of 1 and offset of 0 request only the first matching row. Which row is first
            // depends on any ordering in sqlWhere.
            var result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            // Returns null when no row matches.
            if (result != null && result.Count > 0)
                return result[0];
            return null;
        }

        /// <summary>
        /// Uses the same PrepareWhereClause step as the select and delete methods, so a clause
        /// written for SelectAllWhere counts the same rows.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlCommand;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var par in dbParams)
                    {
                        var parameter = dbCommand.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        dbCommand.Parameters.Add(parameter);
                    }
                }

                // ExecuteScalar returns whatever numeric type the provider gives for count(*), and
                // Convert.ToInt32 handles several types. A count above int.MaxValue throws
                // OverflowException.
                int result = System.Convert.ToInt32(dbCommand.ExecuteScalar());
                return result;
            }
        }

        /// <summary>
        /// Deletes the current 'Command' object from the DataSource
        /// </summary>
        /// <returns>The number of affected rows</returns>
        public static int Delete(Fentevo.Domain.TA.Command objCommand)
        {
            // Only the object's Rec is used; every other field is ignored.
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlCommand;

                // Bound as par_Rec to match the key clause. The result is 0 if no row has that
                // key.
                DbParameter par_Rec = dbCommand.CreateParameter();
                par_Rec.DbType = DbType.Int32;
                par_Rec.ParameterName = "par_Rec";
                par_Rec.Value = objCommand.Rec;
                dbCommand.Parameters.Add(par_Rec);

                return dbCommand.ExecuteNonQuery();
            }
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // The statement deletes whatever rows the prepared clause selects. The filter depends
            // entirely on the text PrepareWhereClause returns.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sqlCommand;

                // Binds the caller's parameters by name, in the same way as the query methods.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var par in dbParams)
                    {
                        var parameter = dbCommand.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        dbCommand.Parameters.Add(parameter);
                    }
                }

                // Returns the provider's affected-row count.
                var result = System.Convert.ToInt32(dbCommand.ExecuteNonQuery());
                return result;
            }
        }

        /// <summary>
        /// The reader must already be positioned on a row. Columns are read by ordinal 0 to 11, so
        /// SelectProperties or a custom query must list them in this order. A NULL column leaves
        /// that property at whatever value a new Command holds.
        /// </summary>
        public static Fentevo.Domain.TA.Command MapFromReader(DbDataReader dbReader)
        {
            Fentevo.Domain.TA.Command objCommand = new Fentevo.Domain.TA.Command();
            // Each Get call requires a compatible column type. For example, a 64-bit Rec column
            // would make GetInt32 throw rather than convert.
            if (!dbReader.IsDBNull(0)) objCommand.Rec = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objCommand.Operation = dbReader.GetString(1);
            if (!dbReader.IsDBNull(2)) objCommand.Input_Date = dbReader.GetDateTime(2);
            if (!dbReader.IsDBNull(3)) objCommand.Execution_Date = dbReader.GetDateTime(3);
            if (!dbReader.IsDBNull(4)) objCommand.Parameters = dbReader.GetString(4);
            if (!dbReader.IsDBNull(5)) objCommand.Status = dbReader.GetString(5);
            if (!dbReader.IsDBNull(6)) objCommand.ParsedUserId = dbReader.GetInt32(6);
            if (!dbReader.IsDBNull(7)) objCommand.ParsedDateFrom = dbReader.GetDateTime(7);
            if (!dbReader.IsDBNull(8)) objCommand.ParsedDateTo = dbReader.GetDateTime(8);
            if (!dbReader.IsDBNull(9)) objCommand.ParsedStatId = dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10)) objCommand.ParsedPlaceId = dbReader.GetInt32(10);
            // Reads the raw value and converts it, so both boolean and numeric columns work: 1
            // gives true and 0 gives false.
            if (!dbReader.IsDBNull(11)) objCommand.IgnoreInTA = System.Convert.ToBoolean(dbReader.GetValue(11));
            return objCommand;
        }

        /// <summary>
        /// Adds the parameter properties and values of the 
        /// 'Command' object to the DbCommand object.
        /// </summary>
        public static void AddParameters(FentevoCommand command, Fentevo.Domain.TA.Command objCommand)
        {
            // Parameters are named p1 to p11 in field order, and the insert and update fragments
            // must use these names. Only the three string fields (Operation, Parameters and
            // Status) swap null for DBNull.Value so the column receives SQL NULL. Every parameter
            // passes through PrepareParameter before it is added.
            DbParameter par_Operation = command.CreateParameter();
            par_Operation.ParameterName = "p1_Operation";
            par_Operation.DbType = DbType.String;

            if (objCommand.Operation != null)
                par_Operation.Value = objCommand.Operation;
            else
                par_Operation.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref par_Operation);
            command.Parameters.Add(par_Operation);

            // Date parameters take their DbType from DBManager.DbDateType, so DBManager decides
            // the type instead of this class. The value is assigned as is.
            DbParameter par_Input_Date = command.CreateParameter();
            par_Input_Date.ParameterName = "p2_Input_Date";
            par_Input_Date.DbType = DBManager.DbDateType;
            par_Input_Date.Value = objCommand.Input_Date;
            DBManager.dbHelper.PrepareParameter(ref par_Input_Date);
            command.Parameters.Add(par_Input_Date);

            DbParameter par_Execution_Date = command.CreateParameter();
            par_Execution_Date.ParameterName = "p3_Execution_Date";
            par_Execution_Date.DbType = DBManager.DbDateType;
            par_Execution_Date.Value = objCommand.Execution_Date;
            DBManager.dbHelper.PrepareParameter(ref par_Execution_Date);
            command.Parameters.Add(par_Execution_Date);

            DbParameter par_Parameters = command.CreateParameter();
            par_Parameters.ParameterName = "p4_Parameters";
            par_Parameters.DbType = DbType.String;

            if (objCommand.Parameters != null)
                par_Parameters.Value = objCommand.Parameters;
            else
                par_Parameters.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref par_Parameters);
            command.Parameters.Add(par_Parameters);

            DbParameter par_Status = command.CreateParameter();
            par_Status.ParameterName = "p5_Status";
            par_Status.DbType = DbType.String;

            if (objCommand.Status != null)
                par_Status.Value = objCommand.Status;
            else
                par_Status.Value = DBNull.Value;

            DBManager.dbHelper.PrepareParameter(ref par_Status);
            command.Parameters.Add(par_Status);

            // Integer fields are assigned directly as Int32 values.
            DbParameter par_ParsedUserId = command.CreateParameter();
            par_ParsedUserId.ParameterName = "p6_ParsedUserId";
            par_ParsedUserId.DbType = DbType.Int32;
            par_ParsedUserId.Value = objCommand.ParsedUserId;
            DBManager.dbHelper.PrepareParameter(ref par_ParsedUserId);
            command.Parameters.Add(par_ParsedUserId);

            DbParameter par_ParsedDateFrom = command.CreateParameter();
            par_ParsedDateFrom.ParameterName = "p7_ParsedDateFrom";
            par_ParsedDateFrom.DbType = DBManager.DbDateType;
            par_ParsedDateFrom.Value = objCommand.ParsedDateFrom;
            DBManager.dbHelper.PrepareParameter(ref par_ParsedDateFrom);
            command.Parameters.Add(par_ParsedDateFrom);

            DbParameter par_ParsedDateTo = command.CreateParameter();
            par_ParsedDateTo.ParameterName = "p8_ParsedDateTo";
            par_ParsedDateTo.DbType = DBManager.DbDateType;
            par_ParsedDateTo.Value = objCommand.ParsedDateTo;
            DBManager.dbHelper.PrepareParameter(ref par_ParsedDateTo);
            command.Parameters.Add(par_ParsedDateTo);

            DbParameter par_ParsedStatId = command.CreateParameter();
            par_ParsedStatId.ParameterName = "p9_ParsedStatId";
            par_ParsedStatId.DbType = DbType.Int32;
            par_ParsedStatId.Value = objCommand.ParsedStatId;
            DBManager.dbHelper.PrepareParameter(ref par_ParsedStatId);
            command.Parameters.Add(par_ParsedStatId);

            DbParameter par_ParsedPlaceId = command.CreateParameter();
            par_ParsedPlaceId.ParameterName = "p10_ParsedPlaceId";
            par_ParsedPlaceId.DbType = DbType.Int32;
            par_ParsedPlaceId.Value = objCommand.ParsedPlaceId;
            DBManager.dbHelper.PrepareParameter(ref par_ParsedPlaceId);
            command.Parameters.Add(par_ParsedPlaceId);

            // The boolean type comes from DBManager.DbBoolType, and MapFromReader's
            // Convert.ToBoolean reads back either a boolean or a numeric column.
            DbParameter par_IgnoreInTA = command.CreateParameter();
            par_IgnoreInTA.ParameterName = "p11_IgnoreInTA";
            par_IgnoreInTA.DbType = DBManager.DbBoolType;
            par_IgnoreInTA.Value = objCommand.IgnoreInTA;
            DBManager.dbHelper.PrepareParameter(ref par_IgnoreInTA);
            command.Parameters.Add(par_IgnoreInTA);
        }
    }

}
