/*
 * Gives a SQLite dialect to the shared database helper: SQL fragments for parameters, quoting,
 * paging, concatenation, string aggregation and dates, plus a schema check against the mapped
 * domain tables. Explicit IDbHelper members pass straight to the generic base class. CheckSchema
 * first stores snapshots of the Tables, Columns and Indexes schema collections. It then walks the
 * tables in the order the base returns and, for each, logs mismatches or creates what is missing.
 * CheckColumn and CheckIndex read the Columns and Indexes snapshots, so they reflect the database
 * as of the last CheckSchema call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.DomainMapper.ModelData;

namespace Fentevo.DAL.DbHelper
{
    public class DbHelperSQLite : DbHelperBase<SQLiteConnection>, IDbHelper
    {
        /// <summary>
        /// Schema mismatches and every schema change made by CheckTableDefinition are reported
        /// through this logger.
        /// </summary>
        readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(DbHelperSQLite), "");

        public DbHelperSQLite()
            : base()
        {
        }

        /// <summary>
        /// Hands the connection string, both timeouts and the type-to-table map to the base; the
        /// extended timeout is the one later used for DDL commands.
        /// </summary>
        void IDbHelper.Initialize(string connectionString, int databaseTimeout, int extendedDatabaseTimeout, Dictionary<Type, DbObjectData> tables)
        {
            base.Initialize(connectionString, databaseTimeout, extendedDatabaseTimeout, tables);
        }

        /// <summary>
        /// Parameter prefix for this dialect; PrepareWhereClause rewrites '@' parameters to use it.
        /// </summary>
        public char GetDbParamChar()
        {
            return ':';
        }

        /// <summary>
        /// Double quotes are the standard SQL identifier quote, which SQLite accepts.
        /// </summary>
        public char GetIdentifierQuoteCharacter()
        {
            return '"';
        }

        public DbType GetDbDateType()
        {
            return DbType.DateTime;
        }

        public DbType GetDbBoolType()
        {
            return DbType.Boolean;
        }

        /// <summary>
        /// Transactions default to Serializable here.
        /// </summary>
        public override IsolationLevel GetDbIsolationLevel()
        {
            return IsolationLevel.Serializable;
        }

        /// <summary>
        /// Returned as an SQL expression; SQLite's last_insert_rowid() gives the rowid of the
        /// latest insert on the same connection.
        /// </summary>
        public override string GetLastInsertIdCommand()
        {
            return "last_insert_rowid()";
        }

        FentevoCommand IDbHelper.CreateCommand()
        {
            return base.CreateCommand();
        }

        FentevoTransaction IDbHelper.BeginTransaction()
        {
            return base.BeginTransaction();
        }

        FentevoTransaction IDbHelper.BeginTransaction(IsolationLevel isolationLevel)
        {
            return base.BeginTransaction(isolationLevel);
        }

        void IDbHelper.PrepareParameter(ref DbParameter parameter)
        {
            base.PrepareParameter(ref parameter);
        }

        /// <summary>
        /// A zero or negative offset adds no clause; a zero or negative limit adds none unless an
        /// offset is given. With limit 0 and offset 20 the result is "... LIMIT -1 OFFSET 20",
        /// since SQLite accepts OFFSET only after a LIMIT clause.
        /// </summary>
        public string AddOffsetLimitClauses(string sql, int limit, int offset)
        {
            // A limit of -1 means no limit in SQLite, so it is used only to make room for OFFSET.
            if (limit > 0) sql += " LIMIT " + limit.ToString();
            else if (offset > 0) sql += " LIMIT -1";
            if (offset > 0) sql += " OFFSET " + offset.ToString();

            return sql;
        }

        public string PrepareWhereClause(string sql)
        {
            // Replacement runs in this order, so "=@" also covers "<=@" and ">=@", and the later
            // lines for those find nothing left. Example: "a >= @p" contains "= @" and becomes "a
            // >= :p". Only '@' right after '=', '<' or '>', with at most one space between, is
            // rewritten; "LIKE @x" stays unchanged.
            sql = sql.Replace("=@", "=:");
            sql = sql.Replace("= @", "= :");
            sql = sql.Replace("<=@", "<=:");
            sql = sql.Replace("<= @", "<= :");
            sql = sql.Replace(">=@", ">=:");
            sql = sql.Replace(">= @", ">= :");
            sql = sql.Replace(">@", ">:");
            sql = sql.Replace("> @", "> :");
            sql = sql.Replace("< @", "< :");
            sql = sql.Replace("<@", "<:");
            return sql;
        }

        public string CreateConcat(params string[] values)
        {
            // With no values the result is an empty string, not "()".
            string retVal = "";
            if (values.Length > 0)
            {
                // Example: ("a", "' '", "b") gives "(a || ' ' || b)". In SQLite, || with any NULL
                // operand yields NULL.
                retVal = "(" + string.Join(" || ", values) + ")";
            }

            return retVal;
        }

        public string CreateStringAggregation(string aggregationTableName, string aggregationColumnName, string identificationColumnName, string externalIdentification)
        {
            // Builds a scalar subquery that joins one column of matching rows with SQLite's
            // default comma separator. All four arguments are pasted in verbatim, so
            // externalIdentification may be an outer column reference, which makes the subquery
            // correlated.
            return string.Join("\n", new[] {
                " (",
                "  SELECT GROUP_CONCAT(" + aggregationColumnName + ")",
                "  FROM " + aggregationTableName,
                "  WHERE " + identificationColumnName + " = " + externalIdentification,
                ")"});
        }

        int IDbHelper.ExecuteInsert(FentevoCommand command, Type domainType)
        {
            return base.ExecuteInsert(command, domainType);
        }

        /// <summary>
        /// CAST to INTEGER drops the fraction toward zero: 2.7 gives 2 and -2.7 gives -2.
        /// </summary>
        public string CreateTruncate(string number)
        {
            // The argument is an SQL expression inserted as is, not a value.
            return "CAST(" + number + " AS INTEGER)";
        }

        /// <summary>
        /// Starts from January 1st of the year and adds month-1 months and day-1 days, so parts out
        /// of range roll over: month 13 lands in January of the next year.
        /// </summary>
        public string CreateDate(string year, string month, string day)
        {
            // Example: year 2024, month 2, day 30 gives 2024-01-01 plus 1 month, which is
            // 2024-02-01, plus 29 days, which is 2024-03-01. printf pads the year to four digits
            // so date() can parse it.
            return "date(printf('%04d-01-01', " + year + "), '+' || ((" + month + ") - 1) || ' months', '+' || ((" + day + ") - 1) || ' days')";
        }

        public string CreateYear(string date)
        {
            // strftime yields text such as '03'; the cast turns it into the integer 3, as in
            // CreateMonth and CreateDay.
            return "CAST(strftime('%Y', " + date + ") AS INTEGER)";
        }

        public string CreateMonth(string date)
        {
            return "CAST(strftime('%m', " + date + ") AS INTEGER)";
        }

        public string CreateDay(string date)
        {
            return "CAST(strftime('%d', " + date + ") AS INTEGER)";
        }

        public bool CheckVersion()
        {
            // No version check is done; the result is always true.
            return true;
        }

        public void CheckSchema()
        {

            // The snapshots are taken before any change, so columns, indexes or tables created
            // later in this run do not appear in them.
            using (FentevoConnection holder = GetConnection())
            {
                DbConnection connection = holder.Connection;

                tablesShemaInfo = connection.GetSchema("Tables");
                columnsShemaInfo = connection.GetSchema("Columns");
                indexesShemaInfo = connection.GetSchema("Indexes");
            }

            // Tables are checked one by one in the order the base supplies.
            List<DbObjectData> tables = base.GetOrderedTables();

            foreach (DbObjectData ot in tables)
            {
                CheckTableDefinition(ot);
            }
        }

        public bool CheckColumn(string table, string column)
        {
            // Uses DataTable.Select filter syntax, with the names inserted between single quotes.
            DataRow[] result = columnsShemaInfo.Select("TABLE_NAME = '" + table + "' AND COLUMN_NAME = '" + column + "'");
            return result.Length > 0;
        }

        public bool CheckIndex(string table, string index)
        {
            DataRow[] result = indexesShemaInfo.Select("TABLE_NAME = '" + table + "' AND INDEX_NAME = '" + index + "'");
            return result.Length > 0;
        }

        void CheckTableDefinition(DbObjectData table)
        {
            // The table-name filter is reused as the prefix for every column and index lookup
            // below.
            string condition = "TABLE_NAME = '" + table.GetTableName() + "'";

            DataRow[] rows = tablesShemaInfo.Select(condition);
            // An existing table is compared and patched; a missing one is created whole in the
            // else branch.
            if (rows.Count() > 0)
            {
                Console.WriteLine("Check table structure: " + table.GetTableName());

                // Check primary key
                DataRow[] schemaRows;
                if (table.hasPrimaryKey)
                {
                    PrimaryKeyData pk = table.GetPrimaryKey();
                    // The primary key is looked up among the column rows. IS_NULLABLE is compared
                    // as text, ignoring case.
                    schemaRows = columnsShemaInfo.Select(condition + " and COLUMN_NAME = '" + pk.Column + "'");

                    if (schemaRows.Count() > 0)
                    {
                        if (schemaRows[0]["IS_NULLABLE"].ToString().ToUpper() == "TRUE")
                        {
                            log.LogMessage(Message.DB_012, "Primary key is nullable, table: " + table.GetTableName());
                        }
                    }
                    else
                    {
                        // A missing primary key column is only logged; nothing is added for it.
                        log.LogMessage(Message.DB_012, "Missing primary key, table: " + table.GetTableName());
                    }

                }

                // Check columns
                foreach (PropertyData property in table.GetProperties().Values)
                {
                    // Each mapped property is matched to a schema column by name; a missing one is
                    // added by ALTER TABLE below.
                    schemaRows = columnsShemaInfo.Select(condition + " and COLUMN_NAME = '" + property.Column + "'");
                    if (schemaRows.Count() > 0)
                    {
                        // from SqlType enum to basic sql types
                        string schemaType = schemaRows[0]["DATA_TYPE"].ToString().ToUpper().Trim();
                        bool typesMatch = false;

                        // An exact match wins first. Otherwise the switch accepts known aliases;
                        // for example, model BOOLEAN matches db INTEGER. Model types not listed in
                        // the switch match only exactly.
                        if (schemaType == property.SqlType.ToUpper())
                            typesMatch = true;
                        else
                            switch (property.SqlType.ToUpper())
                            {
                                case "INTEGER":
                                    if (schemaType == "INT" || schemaType == "INTEGER")
                                        typesMatch = true;
                                    break;
                                case "BIGINT":
                                    if (schemaType == "BIGINT")
                                        typesMatch = true;
                                    break;
                                case "UNSIGNED BIG INT":
                                    if (schemaType == "UNSIGNED BIG INT")
                                        typesMatch = true;
                                    break;
                                case "BOOLEAN":
                                    if (schemaType == "BOOL" || schemaType == "BOOLEAN" || schemaType == "INT" || schemaType == "INTEGER")
                                        typesMatch = true;
                                    break;
                                case "NVARCHAR":
                                    if (schemaType == "NVARCHAR" || schemaType == "NTEXT" || schemaType == "VARCHAR" || schemaType == "TEXT")
                                        typesMatch = true;
                                    break;
                                case "TEXT":
                                    if (schemaType == "TEXT")
                                        typesMatch = true;
                                    break;
                                case "DATETIME":
                                    if (schemaType == "DATETIME")
                                        typesMatch = true;
                                    break;
                                case "NUMERIC":
                                    if (schemaType == "NUMERIC")
                                        typesMatch = true;
                                    break;
                                case "REAL":
                                    if (schemaType == "REAL")
                                        typesMatch = true;
                                    break;
                            }

                        // Type mismatches are only logged; the column is never altered.
                        if (!typesMatch)
                            log.LogMessage(Message.DB_012, table.GetTableName() + " Column type doesn't match: " + property.Column + " db type: " + schemaType + " model type: " + property.SqlType.ToUpper());
                        else
                            switch (property.SqlType.ToUpper())
                            {
                                case "NVARCHAR":
                                    // Only NVARCHAR lengths are checked, and only a database
                                    // length shorter than the model's is reported. Example: db 50
                                    // and model 100 logs DB_013, while db 200 and model 100 logs
                                    // nothing.
                                    if (Convert.ToInt32(schemaRows[0]["CHARACTER_MAXIMUM_LENGTH"]) < property.Length)
                                        log.LogMessage(Message.DB_013, table.GetTableName() + " Column length doesn't match: " + property.Column + " db: " + schemaRows[0]["CHARACTER_MAXIMUM_LENGTH"].ToString() + " model len: " + property.Length.ToString());
                                    break;
                            }

                    }
                    else
                    {
                        // add missing column
                        log.LogMessage(Message.DB_014, table.GetTableName() + " Column doesn't exists, adding: " + property.Column);

                        // The column definition comes from the mapper and is added to an existing
                        // table with an empty prefix passed for the table name.
                        string sql = "ALTER TABLE " + Mapper.GetFullTableName(table, "") + " ADD COLUMN ";
                        sql += Mapper.GetPropertyCreate(property);
                        // The connection holder stays open while the command runs and is disposed
                        // right after it.
                        using (GetConnection())
                        {
                            using(FentevoCommand command = base.CreateCommand())
                            {
                                command.CommandText = sql;
                                // Schema changes use the extended timeout rather than the normal
                                // one.
                                command.CommandTimeout = extendedDatabaseTimeout;
                                command.ExecuteNonQuery();
                            }
                        }

                    }

                }

                // check indexes
                foreach (IndexData index in table.Indexes)
                {
                    // Indexes are matched by name only; their columns are not compared.
                    string selCondition = condition + " and INDEX_NAME = '" + index.Name + "'";
                    DataRow[] idxRows = indexesShemaInfo.Select(selCondition);
                    if (idxRows.Count() == 0)
                    {
                        log.LogMessage(Message.DB_014, "Missing index " + index.Name + ", create...");

                        using (GetConnection())
                        {
                            using (FentevoCommand command = base.CreateCommand())
                            {
                                // The CREATE INDEX text comes from the mapper, with the same empty
                                // prefix.
                                command.CommandText = Mapper.MakeSQLCreateIndex(table, "", index);
                                command.CommandTimeout = extendedDatabaseTimeout;
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }


            }
            else
            {
                // create table
                log.LogMessage(Message.DB_014, "Create table: " + table.GetTableName());

                using (GetConnection())
                {
                    using(FentevoCommand command = base.CreateCommand())
                    {
                        // The mapper may return several statements. They run in list order on one
                        // command, each with the extended timeout, and an empty list runs nothing.
                        List<string> sql = Mapper.MakeSQLCreateTable(table, "");

                        if (sql.Count > 0)
                        {
                            foreach (string s in sql)
                            {
                                command.CommandText = s;
                                command.CommandTimeout = extendedDatabaseTimeout;
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
        }
    }
}
