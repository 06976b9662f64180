/*
 * Maps TARule objects to rows of one database table and back, using SQL fragments held in static
 * fields that SetSQLs fills. Each statement is built by concatenating those fragments with the
 * table name wrapped in DBManager.IQC, then run on a FentevoCommand from DBManager.dbHelper.
 * Writes bind the ten non-key properties through AddParameters under fixed names, and reads turn
 * each row into a TARule through MapFromReader, which reads columns by ordinal. SetSQLs must
 * therefore run before any other call, and its fragments must agree with those ordinals and
 * parameter names.
 */
using System;
using System.Collections.Generic;
using Fentevo.Domain;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
    public class TARuleMap
    {
        /// <summary>
        /// The five fragments are static, so one set is shared by every caller in the process and a
        /// later SetSQLs call replaces it for all of them; until the first call each is empty and
        /// every built statement would lack its columns, table name or key condition.
        /// </summary>
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// Readable from outside so other code can embed this table's column list; its column order
        /// fixes the ordinals MapFromReader reads: Id, Name, Button, then Monday through Sunday and
        /// Holiday.
        /// </summary>
        public static string SelectProperties { get; private set; } = String.Empty;
        protected static string UpdateProperties = String.Empty;
        /// <summary>
        /// Appended directly after the table name or the SET list, so it must carry its own leading
        /// space and a condition on par_Id, the only parameter Select, Update and Delete bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = String.Empty;
        protected static string TableName = String.Empty;

        /// <summary>
        /// InsertProperties is concatenated straight after the quoted table name with no space, so
        /// it must supply the column list, the VALUES part and its own spacing, naming the
        /// parameters p1_Name to p10_Holiday that AddParameters binds.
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
        /// Prefixes each column with the alias by replacing every ", " separator; for example
        /// SelectProperties "Id, Name, Button" with alias "r" gives "r.Id, r.Name, r.Button".
        /// Columns separated any other way, such as by a bare comma, leave only the first column
        /// prefixed.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string cols = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return cols;
        }

        /// <summary>
        /// Binds the ten properties through AddParameters, lets dbHelper.ExecuteInsert run the
        /// statement and return the new key for the TARule type, and writes that key back into the
        /// passed object, so the caller's instance holds its Id as well as receiving it.
        /// </summary>
        public static Int32 Insert(TARule objTARule)
        {
            string cmdText = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                AddParameters(command, objTARule);
                objTARule.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TARule));
            }
            return objTARule.Id;
        }

        public static Int32 Update(TARule objTARule)
        {
            // UpdateProperties follows " SET " and must name the same p1_ to p10_ parameters that
            // AddParameters binds; the key is bound separately as par_Id for
            // PrimaryKeyWhereClause.
            string cmdText = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objTARule.Id;
                command.Parameters.Add(parId);
                AddParameters(command, objTARule);
                // The result is the count ExecuteNonQuery reports, so 0 indicates that no row had
                // the given Id.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the row whose key equals id, or null when none matches; SingleRow asks the
        /// provider for at most one row.
        /// </summary>
        public static TARule Select(Int32 id)
        {
            string cmdText = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = id;
                command.Parameters.Add(parId);
                // This instance is always replaced by MapFromReader or dropped by the null return,
                // so it never reaches the caller.
                TARule tARule = new TARule();

                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // HasRows is checked first so an empty result returns null without attempting
                    // a read; any further rows are not read.
                    if (dbReader.HasRows && dbReader.Read())
                        tARule = MapFromReader(dbReader);
                    else
                        return null;
                }
                return tARule;
            }
        }

        public static List<TARule> SelectAll()
        {
            return SelectAll(null, null);
        }

        /// <summary>
        /// cacheWhereClause is appended after one space exactly as given, without the
        /// PrepareWhereClause pass the other filtered methods apply, so it must be ready-to-run SQL
        /// including any keyword it needs, using the parameter names in dbParams.
        /// </summary>
        public static List<TARule> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string cmdText = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            if (cacheWhereClause != null)
                cmdText = cmdText + " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Each DbMapParameter is copied into a provider parameter with its name, type and
                // value and passed to PrepareParameter before joining the command; a null or empty
                // list adds nothing. The same loop recurs in every filtered method below.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter command_param = command.CreateParameter();
                        command_param.ParameterName = param.Name;
                        command_param.DbType = param.ParamType;
                        command_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref command_param);
                        command.Parameters.Add(command_param);
                    }
                }
                command.CommandText = cmdText;
                List<TARule> tARuleCollection = new List<TARule>();

                // Each row becomes one TARule through MapFromReader; an empty result yields an
                // empty list rather than null.
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        tARuleCollection.Add(MapFromReader(dbReader));
                }
                return tARuleCollection;
            }
        }

        /// <summary>
        /// Passes 0 for both limit and offset; how zero is treated is left to
        /// dbHelper.AddOffsetLimitClauses.
        /// </summary>
        public static List<TARule> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Builds "SELECT columns FROM table " followed by the clause returned by
        /// PrepareWhereClause, then lets AddOffsetLimitClauses add paging for the given limit and
        /// offset before any parameter is bound.
        /// </summary>
        public static List<TARule> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string cmdText = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            cmdText = DBManager.dbHelper.AddOffsetLimitClauses(cmdText, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter command_param = command.CreateParameter();
                        command_param.ParameterName = param.Name;
                        command_param.DbType = param.ParamType;
                        command_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref command_param);
                        command.Parameters.Add(command_param);
                    }
                }

                List<TARule> tARuleCollection = new List<TARule>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        tARuleCollection.Add(MapFromReader(dbReader));
                }
                return tARuleCollection;
            }
        }

        public static List<TARule> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller's sql is the entire statement, with neither table name nor column list
        /// prepended, yet it still passes through PrepareWhereClause and paging; its result columns
        /// must follow the ordinals MapFromReader reads, or values land in the wrong properties or
        /// the typed reads fail.
        /// </summary>
        public static List<TARule> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string cmdText = sql;
            cmdText = DBManager.dbHelper.PrepareWhereClause(cmdText);
            cmdText = DBManager.dbHelper.AddOffsetLimitClauses(cmdText, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter command_param = command.CreateParameter();
                        command_param.ParameterName = param.Name;
                        command_param.DbType = param.ParamType;
                        command_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref command_param);
                        command.Parameters.Add(command_param);
                    }
                }

                List<TARule> tARuleCollection = new List<TARule>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        tARuleCollection.Add(MapFromReader(dbReader));
                }
                return tARuleCollection;
            }
        }

        /// <summary>
        /// Reuses SlicedSelectAllWhere with limit 1 and offset 0 and returns the first element, or
        /// null when the list is empty; which row comes first depends on any ordering in sqlWhere.
        /// </summary>
        public static TARule SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<TARule> result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (result != null && result.Count > 0)
                return result[0];
            return null;
        }

        /// <summary>
        /// Counts rows matching the prepared clause; the boxed result of ExecuteScalar goes through
        /// Convert.ToInt32 because its numeric type depends on the provider, and a count above
        /// Int32.MaxValue would throw OverflowException.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string cmdText = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter command_param = command.CreateParameter();
                        command_param.ParameterName = param.Name;
                        command_param.DbType = param.ParamType;
                        command_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref command_param);
                        command.Parameters.Add(command_param);
                    }
                }

                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Only objTARule.Id is read, bound as par_Id; the object itself, including its Id, is left
        /// unchanged.
        /// </summary>
        public static Int32 Delete(TARule objTARule)
        {
            string cmdText = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objTARule.Id;
                command.Parameters.Add(parId);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every row matching the prepared clause and returns the ExecuteNonQuery count;
        /// the clause is built the same way as in Count, so a filter checked with Count matches the
        /// same rows here.
        /// </summary>
        public static Int32 DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string cmdText = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter command_param = command.CreateParameter();
                        command_param.ParameterName = param.Name;
                        command_param.DbType = param.ParamType;
                        command_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref command_param);
                        command.Parameters.Add(command_param);
                    }
                }
                return Convert.ToInt32(command.ExecuteNonQuery());
            }
        }

        /// <summary>
        /// Reads purely by ordinal, 0 for Id through 10 for Holiday, so SelectProperties and any
        /// custom SQL must keep that order; a NULL column is skipped and leaves the property at the
        /// value a new TARule holds.
        /// </summary>
        public static TARule MapFromReader(DbDataReader dbReader)
        {
            TARule objTARule = new TARule();
            if (!dbReader.IsDBNull(0))
                objTARule.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objTARule.Name = dbReader.GetString(1);
            if (!dbReader.IsDBNull(2))
                objTARule.Button = dbReader.GetInt32(2);
            // Day and holiday flags go through GetValue and Convert.ToBoolean, so the column may
            // hold a boolean or a number, where 0 gives false and any other number, for example 1,
            // gives true.
            if (!dbReader.IsDBNull(3))
                objTARule.Monday = Convert.ToBoolean(dbReader.GetValue(3));
            if (!dbReader.IsDBNull(4))
                objTARule.Tuesday = Convert.ToBoolean(dbReader.GetValue(4));
            if (!dbReader.IsDBNull(5))
                objTARule.Wednesday = Convert.ToBoolean(dbReader.GetValue(5));
            if (!dbReader.IsDBNull(6))
                objTARule.Thursday = Convert.ToBoolean(dbReader.GetValue(6));
            if (!dbReader.IsDBNull(7))
                objTARule.Friday = Convert.ToBoolean(dbReader.GetValue(7));
            if (!dbReader.IsDBNull(8))
                objTARule.Saturday = Convert.ToBoolean(dbReader.GetValue(8));
            if (!dbReader.IsDBNull(9))
                objTARule.Sunday = Convert.ToBoolean(dbReader.GetValue(9));
            if (!dbReader.IsDBNull(10))
                objTARule.Holiday = Convert.ToBoolean(dbReader.GetValue(10));
            return objTARule;
        }

        /// <summary>
        /// Binds the ten non-key properties as p1_Name through p10_Holiday, each passed through
        /// PrepareParameter before being added; Insert and Update rely on these exact names, and Id
        /// is never among them.
        /// </summary>
        public static void AddParameters(FentevoCommand command, TARule objTARule)
        {
            DbParameter prm_Name = command.CreateParameter();
            prm_Name.ParameterName = "p1_Name";
            prm_Name.DbType = DbType.String;
            // A null Name is sent as DBNull.Value, because in ADO.NET a parameter whose Value is
            // null is not treated as SQL NULL.
            if (objTARule.Name != null)
                prm_Name.Value = objTARule.Name;
            else
                prm_Name.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref (prm_Name));
            command.Parameters.Add(prm_Name);
            DbParameter prm_Button = command.CreateParameter();
            prm_Button.ParameterName = "p2_Button";
            prm_Button.DbType = DbType.Int32;
            prm_Button.Value = objTARule.Button;
            DBManager.dbHelper.PrepareParameter(ref (prm_Button));
            command.Parameters.Add(prm_Button);
            DbParameter prm_Monday = command.CreateParameter();
            prm_Monday.ParameterName = "p3_Monday";
            // The flag parameters take their DbType from DBManager.DbBoolType rather than a fixed
            // DbType, while the bool values are passed unchanged.
            prm_Monday.DbType = DBManager.DbBoolType;
            prm_Monday.Value = objTARule.Monday;
            DBManager.dbHelper.PrepareParameter(ref (prm_Monday));
            command.Parameters.Add(prm_Monday);
            DbParameter prm_Tuesday = command.CreateParameter();
            prm_Tuesday.ParameterName = "p4_Tuesday";
            prm_Tuesday.DbType = DBManager.DbBoolType;
            prm_Tuesday.Value = objTARule.Tuesday;
            DBManager.dbHelper.PrepareParameter(ref (prm_Tuesday));
            command.Parameters.Add(prm_Tuesday);
            DbParameter prm_Wednesday = command.CreateParameter();
            prm_Wednesday.ParameterName = "p5_Wednesday";
            prm_Wednesday.DbType = DBManager.DbBoolType;
            prm_Wednesday.Value = objTARule.Wednesday;
            DBManager.dbHelper.PrepareParameter(ref (prm_Wednesday));
            command.Parameters.Add(prm_Wednesday);
            DbParameter prm_Thursday = command.CreateParameter();
            prm_Thursday.ParameterName = "p6_Thursday";
            prm_Thursday.DbType = DBManager.DbBoolType;
            prm_Thursday.Value = objTARule.Thursday;
            DBManager.dbHelper.PrepareParameter(ref (prm_Thursday));
            command.Parameters.Add(prm_Thursday);
            DbParameter prm_Friday = command.CreateParameter();
            prm_Friday.ParameterName = "p7_Friday";
            prm_Friday.DbType = DBManager.DbBoolType;
            prm_Friday.Value = objTARule.Friday;
            DBManager.dbHelper.PrepareParameter(ref (prm_Friday));
            command.Parameters.Add(prm_Friday);
            DbParameter prm_Saturday = command.CreateParameter();
            prm_Saturday.ParameterName = "p8_Saturday";
            prm_Saturday.DbType = DBManager.DbBoolType;
            prm_Saturday.Value = objTARule.Saturday;
            DBManager.dbHelper.PrepareParameter(ref (prm_Saturday));
            command.Parameters.Add(prm_Saturday);
            DbParameter prm_Sunday = command.CreateParameter();
            prm_Sunday.ParameterName = "p9_Sunday";
            prm_Sunday.DbType = DBManager.DbBoolType;
            prm_Sunday.Value = objTARule.Sunday;
            DBManager.dbHelper.PrepareParameter(ref (prm_Sunday));
            command.Parameters.Add(prm_Sunday);
            DbParameter prm_Holiday = command.CreateParameter();
            prm_Holiday.ParameterName = "p10_Holiday";
            prm_Holiday.DbType = DBManager.DbBoolType;
            prm_Holiday.Value = objTARule.Holiday;
            DBManager.dbHelper.PrepareParameter(ref (prm_Holiday));
            command.Parameters.Add(prm_Holiday);
        }
    }
}
