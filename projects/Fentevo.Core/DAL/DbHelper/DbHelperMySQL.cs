/*
 * Supplies MySQL specifics to the shared helper: '@' parameters, backtick quoting, RepeatableRead
 * isolation, LAST_INSERT_ID for inserted ids, LIMIT/OFFSET paging and ':' to '@' parameter
 * rewriting. Initialize also extracts the schema name from the connection string. CheckSchema uses
 * that name to load the information_schema tables, columns and index statistics into cached
 * DataTables. GetConnection shares the thread-static context with the other helpers and reuses an
 * open connection through a no-op disposable. CheckTableDefinition then walks the model tables in
 * foreign-key order, logs mismatches, and adds missing columns, indexes and tables.
 */
using Fentevo.DomainMapper;
using Fentevo.DomainMapper.ModelData;
using Fentevo.FentevoLib.Logger;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Fentevo.DAL.DbHelper
{
    class DbHelperMySQL : DbHelperBase, IDbHelper
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(DbHelperMySQL));

        string connectionSchema = "";

        #region IDbHelper methods

        public char GetDbParamChar()
        {
            // Matches the '@' markers that PrepareWhereClause writes in place of ':'.
            return '@';
        }

        public char GetIdentifierQuoteCharacter()
        {
            // The identifier quote MySQL uses by default.
            return '`';
        }

        public DbType GetDbDateType()
        {
            return DbType.DateTime;
        }

        public DbType GetDbBoolType()
        {
            return DbType.Boolean;
        }

        public IsolationLevel GetDbIsolationLevel()
        {
            // InnoDB's default isolation level.
            return IsolationLevel.RepeatableRead;
        }

        public string GetLastInsertIdCommand()
        {
            // Returns the first auto-increment value that the connection's most recent INSERT
            // generated. ExecuteInsert reads it through ExecuteScalar and Convert.ToInt32.
            return "LAST_INSERT_ID()";
        }

        /// <summary>
        /// Declared with new, so it runs only when called through a DbHelperMySQL reference. A call
        /// through a DbHelperBase reference runs only the base version and leaves connectionSchema
        /// unset.
        /// </summary>
        public new void Initialize(string pConnectionString, Dictionary<Type, DbObjectData> pTables)
        {
            base.Initialize(pConnectionString, pTables);

            var connStrParts = connectionString.Split(';').ToList();
            var schemaPart = connStrParts.Find(x => x.Contains("Database="));
            if (!String.IsNullOrWhiteSpace(schemaPart))
            {
                // Example: 'Server=h;Database=shop;Uid=u' splits into three parts, and
                // 'Database=shop' yields 'shop', since 9 is the length of 'Database='. Only the
                // first part containing the key is used. The key must be spelled exactly, with no
                // space before '=', and the value is not trimmed.
                connectionSchema = schemaPart.Substring(schemaPart.IndexOf("Database=") + 9);
            }
        }

        /// <summary>
        /// Creates the thread's context on first use. While a connection is open on this thread, it
        /// returns an EmptyDisposable so nested using blocks leave it open. The opening caller gets
        /// the MySqlConnection, and disposing it resets hasConnection through
        /// OnDbConnectionDisposed.
        /// </summary>
        public IDisposable GetConnection()
        {
            if (dbContext == null)
                dbContext = new DbContext();

            if (dbContext.hasConnection)
                return new EmptyDisposable();

            MySqlConnection conn = new MySqlConnection(connectionString);

            dbContext.Connection = conn;
            conn.Disposed += OnDbConnectionDisposed;
            conn.Open();
            // Set only after Open succeeds, so a failed Open leaves the next call free to try
            // again.
            dbContext.hasConnection = true;
            return conn;
        } // end

        /// <summary>
        /// Clearing hasConnection lets the next GetConnection on this thread open a new connection.
        /// It acts on the handler thread's dbContext, not on the sender.
        /// </summary>
        public void OnDbConnectionDisposed(Object sender, EventArgs e)
        {
            dbContext.Connection.Close();
            dbContext.hasConnection = false;
        } // end OnDbConnectionDisposed

        public string AddOffsetLimitClauses(string sql, int limit, int offset)
        {
            // MySQL allows LIMIT without OFFSET. An offset with no limit gets the largest LIMIT
            // value, because MySQL does not accept OFFSET without a LIMIT.
            if (limit > 0)
                sql += " LIMIT " + limit.ToString();
            else if (offset > 0)
                sql += " LIMIT 18446744073709551615";
            // Examples: limit 10, offset 20 gives ' LIMIT 10 OFFSET 20'; limit 10, offset 0 gives
            // ' LIMIT 10'; limit 0, offset 20 gives the large LIMIT followed by ' OFFSET 20'; both
            // 0 leaves sql unchanged.
            if (offset > 0)
                sql += " OFFSET " + offset.ToString();

            return sql;
        }

        public string PrepareWhereClause(string sql)
        {
            // in sql update/insert/where etc. we use =:Parameter, for mysql we need to replace : with @
            // mysql named parameters don't need : for command parameter.

            sql = sql.Replace("=:", "=@");
            sql = sql.Replace("= :", "= @");

            sql = sql.Replace("<=:", "<=@");
            sql = sql.Replace("<= :", "<= @");

            sql = sql.Replace(">=:", ">=@");
            sql = sql.Replace(">= :", ">= @");

            sql = sql.Replace(">:", ">@");
            sql = sql.Replace("> :", "> @");

            sql = sql.Replace("< :", "< @");
            sql = sql.Replace("<:", "<@");
            return sql;
        } // end PrepareWhereClause

        /// <summary>
        /// Requires Initialize to have run first. The three schema snapshots are read once; later
        /// checks do not reread them after columns, indexes or tables are added.
        /// </summary>
        public void CheckSchema()
        {
            var sqlParameterName = "schema";
            using (GetConnection())
            {
                // One command and its single @schema parameter serve all three queries; only
                // CommandText changes between them.
                using (DbCommand command = CreateCommand())
                {
                    // use prepared statements for db get metadata
                    DbParameter parameter = command.CreateParameter();
                    parameter.DbType = DbType.String;
                    parameter.ParameterName = sqlParameterName;
                    parameter.Value = connectionSchema;
                    command.Parameters.Add(parameter);

                    command.CommandText = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = @" + sqlParameterName + " ORDER BY TABLE_NAME";
                    DbDataReader reader = command.ExecuteReader();
                    tablesShemaInfo = new DataTable("Tables");
                    // DataTable.Load reads the reader to the end and closes it when no further
                    // result set follows. That frees the connection for the next ExecuteReader on
                    // the same command.
                    tablesShemaInfo.Load(reader);

                    command.CommandText = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = @" + sqlParameterName + " ORDER BY TABLE_NAME, COLUMN_NAME";
                    reader = command.ExecuteReader();
                    columnsShemaInfo = new DataTable("Columns");
                    columnsShemaInfo.Load(reader);

                    // STATISTICS holds one row per index column, so a multi-column index appears
                    // several times; the existence checks only need one matching row.
                    command.CommandText = "SELECT * FROM INFORMATION_SCHEMA.STATISTICS WHERE TABLE_SCHEMA = @" + sqlParameterName + " ORDER BY TABLE_NAME, COLUMN_NAME, INDEX_NAME";
                    reader = command.ExecuteReader();
                    indexesShemaInfo = new DataTable("Indexes");
                    indexesShemaInfo.Load(reader);
                }
            }

            // Tables without foreign keys come first, and each referencing table follows the
            // tables it references, so CREATE TABLE runs after its targets exist. Two tables that
            // reference each other make GetOrderedTables throw.
            var orderedTables = GetOrderedTables(); // we need proper order for fk

            foreach (DbObjectData tableData in orderedTables)
            {
                CheckTableDefinition(tableData);
            }
        } // end CheckSchema

        /// <summary>
        /// Answers from the cached COLUMNS snapshot, so CheckSchema must have run first.
        /// </summary>
        public bool CheckColumn(string table, string column)
        {
            DataRow[] result = columnsShemaInfo.Select("TABLE_NAME = '" + table + "' AND COLUMN_NAME = '" + column + "'");
            if (result.Length == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Same as CheckColumn, against the cached STATISTICS snapshot.
        /// </summary>
        public bool CheckIndex(string table, string index)
        {
            DataRow[] result = indexesShemaInfo.Select("TABLE_NAME = '" + table + "' AND INDEX_NAME = '" + index + "'");
            if (result.Length == 0)
                return false;
            else
                return true;
        }

        #endregion IDbHelper methods

        /// <summary>
        /// For an existing table, it logs a nullable or absent primary-key column and type or
        /// length mismatches, and adds any missing column or index. For an absent table, it runs
        /// the MakeSQLCreateTable statements. Table names are lower-cased before lookup, while
        /// column and index names are used as the model gives them.
        /// </summary>
        private void CheckTableDefinition(DbObjectData table)
        {
            var whereClause = "TABLE_NAME = '" + table.GetTableName().ToLowerInvariant() + "'";

            DataRow[] result = tablesShemaInfo.Select(whereClause);

            if (result.Count() > 0) // table exists
            {
                Console.WriteLine("Check table structure: " + table.GetTableName());

                // check primary key
                if (table.hasPrimaryKey)
                {
                    PrimaryKeyData pk = table.GetPrimaryKey();
                    whereClause = "TABLE_NAME = '" + table.GetTableName().ToLowerInvariant() +
                                    "' and COLUMN_NAME = '" + pk.Column + "'";

                    // Only the presence and nullability of the key column are checked, not whether
                    // it is declared as the key.
                    result = columnsShemaInfo.Select(whereClause);
                    if (result.Count() > 0)
                    {
                        // check primary key is nullable?
                        if (result[0]["IS_NULLABLE"].ToString().ToUpper() == "TRUE")
                        {
                            log.LogMessage(Message.DATABASE002, "Primary key is nullable, table: " + table.GetTableName());
                        }
                    }
                    else
                    {
                        log.LogMessage(Message.DATABASE002, "Missing primary key, table: " + table.GetTableName());
                    }
                }


                // check columns
                foreach (PropertyData p in table.GetProperties().Values)
                {
                    // search table columns
                    whereClause = "TABLE_NAME = '" + table.GetTableName().ToLowerInvariant() +
                                    "' and COLUMN_NAME = '" + p.Column + "'";

                    result = columnsShemaInfo.Select(whereClause);
                    if (result.Count() > 0)
                    {
                        // DATA_TYPE is upper-cased and trimmed before comparison. A direct match
                        // with SqlType passes for any type, and the switch adds alternate
                        // spellings. Example: model NVARCHAR on a VARCHAR column passes, while
                        // model INTEGER on a BIGINT column logs DATABASE002.
                        string dataType = result[0]["DATA_TYPE"].ToString().ToUpper().Trim();
                        bool isValidType = false;
                        if (dataType == p.SqlType.ToUpper())
                        {
                            isValidType = true;
                        }
                        else
                        {
                            switch (p.SqlType.ToUpper())
                            {
                                case "INTEGER":
                                    if (dataType == "INT" || dataType == "INTEGER")
                                        isValidType = true;
                                    break;

                                case "BIGINT":
                                    if (dataType == "BIGINT")
                                        isValidType = true;
                                    break;

                                case "UNSIGNED BIG INT":
                                    if (dataType == "UNSIGNED BIG INT")
                                        isValidType = true;
                                    break;

                                case "BOOLEAN":
                                    // MySQL's BOOL and BOOLEAN are synonyms for TINYINT(1), and
                                    // information_schema reports such columns as TINYINT.
                                    // Accepting TINYINT keeps a BOOLEAN model column from being
                                    // logged as a mismatch.
                                    if (dataType == "BOOL" || dataType == "BOOLEAN" || dataType == "INT" || dataType == "INTEGER" || dataType == "TINYINT")
                                        isValidType = true;
                                    break;

                                case "NVARCHAR":
                                    if (dataType == "NVARCHAR" || dataType == "NTEXT" || dataType == "VARCHAR" || dataType == "TEXT")
                                        isValidType = true;
                                    break;

                                case "TEXT":
                                    if (dataType == "TEXT")
                                        isValidType = true;
                                    break;

                                case "DATETIME":
                                    if (dataType == "DATETIME")
                                        isValidType = true;
                                    break;

                                case "NUMERIC":
                                    if (dataType == "NUMERIC")
                                        isValidType = true;
                                    break;

                                case "REAL":
                                    if (dataType == "REAL")
                                        isValidType = true;
                                    break;
                            }
                        }

                        if (isValidType == false)
                        {
                            log.LogMessage(Message.DATABASE002, table.GetTableName() + " Column type doesn't match: " + p.Column + " db type: " + dataType + " model type: " + p.SqlType.ToUpper());
                        }
                        else
                        {
                            // Only NVARCHAR model columns get a length check. For example, model
                            // length 100 against a VARCHAR(50) column logs DATABASE003.
                            switch (p.SqlType.ToUpper())
                            {
                                case "NVARCHAR":
                                    if (Convert.ToInt32(result[0]["CHARACTER_MAXIMUM_LENGTH"]) != p.Length)
                                        log.LogMessage(Message.DATABASE003, table.GetTableName() + " Column length doesn't match: " + p.Column + " db: " + result[0]["CHARACTER_MAXIMUM_LENGTH"].ToString() + " model len: " + p.Length.ToString());

                                    break;
                            }
                        }
                    }
                    else
                    {
                        log.LogMessage(Message.DATABASE004, table.GetTableName() + " Column doesn't exists, adding: " + p.Column);
                        // MySQL syntax uses ADD COLUMN; the column definition comes from
                        // Mapper.GetPropertyCreate.
                        var sql = "ALTER TABLE " + Mapper.GetFullTableName(table) + " ADD COLUMN ";
                        sql += Mapper.GetPropertyCreate(p);
                        // Reuses the thread's open connection if there is one, and otherwise opens
                        // a new one for this single statement.
                        using (GetConnection())
                        {
                            using (DbCommand command = CreateCommand())
                            {
                                command.CommandText = sql;
                                // Replaces the 30-second default that CreateCommand assigned.
                                command.CommandTimeout = DbHelperBase.extendedDatabaseTimeout; // 10 min
                                command.ExecuteNonQuery();
                            }
                        }

                    } // end if constains

                } // end foreach

                // check indexes
                foreach (var index in table.Indexes)
                {
                    // search table indexes
                    whereClause = "TABLE_NAME = '" + table.GetTableName().ToLowerInvariant() +
                                    "' and INDEX_NAME = '" + index.Name + "'";

                    result = indexesShemaInfo.Select(whereClause);
                    // Only the index name is compared; the columns of an existing index are not
                    // checked.
                    if (result.Count() == 0)
                    {
                        log.LogMessage(Message.DATABASE004, "Missing index " + index.Name + ", create...");

                        using (GetConnection())
                        {
                            using (DbCommand command = CreateCommand())
                            {
                                command.CommandText = Mapper.MakeSQLCreateIndex(table, "", index);
                                command.CommandTimeout = DbHelperBase.extendedDatabaseTimeout; // 10 min
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
            else
            {
                // create table
                log.LogMessage(Message.DATABASE004, "Create table: " + table.GetTableName());

                using (GetConnection())
                {
                    // A single command object runs every create statement with only its text
                    // changed. The statements run in list order, and an exception stops the rest.
                    using (DbCommand command = CreateCommand())
                    {
                        var sqlCommands = Mapper.MakeSQLCreateTable(table);
                        if (sqlCommands.Count > 0)
                        {
                            foreach (var sql in sqlCommands)
                            {
                                command.CommandText = sql;
                                // Set on each pass so every statement gets the extended timeout
                                // rather than CreateCommand's 30-second default.
                                command.CommandTimeout = DbHelperBase.extendedDatabaseTimeout; // 10 min
                                command.ExecuteNonQuery();
                            }
                        } // end if sqlCommands.Count
                    }
                }
            }// end if
        }
    }
}
