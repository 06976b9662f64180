/*
 * Supplies SQL Server specifics to the shared helper: '@' parameters, Snapshot isolation,
 * SCOPE_IDENTITY for inserted ids, OFFSET/FETCH paging and ':' to '@' parameter rewriting.
 * GetConnection keeps one SqlConnection per thread in the thread-static context and gives nested
 * callers a no-op disposable, so only the outermost using block closes it. CheckSchema enables
 * snapshot isolation, caches the Tables, Columns and Indexes schema collections, then walks the
 * model tables in foreign-key order. CheckTableDefinition compares each model table with that
 * cache, logs mismatches, and issues ALTER or CREATE statements for missing columns, indexes and
 * tables.
 */
using Fentevo.DomainMapper;
using Fentevo.DomainMapper.ModelData;
using Fentevo.FentevoLib.Logger;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;

namespace Fentevo.DAL.DbHelper
{
	public class DbHelperMSSQL : DbHelperBase, IDbHelper
	{
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(DbHelperMSSQL));

        #region IDbHelper methods
        public char GetDbParamChar()
        {
            // Matches the '@' markers that PrepareWhereClause writes in place of ':'.
            return '@';
        }

        public char GetIdentifierQuoteCharacter()
        {
            // SQL Server treats double quotes as identifier delimiters while QUOTED_IDENTIFIER is
            // ON.
            return '"';
        }

        public DbType GetDbDateType()
        {
            // DateTime2 covers the full range and 100-nanosecond precision of .NET DateTime, which
            // SQL Server's older datetime type does not.
            return DbType.DateTime2;
        }

        public DbType GetDbBoolType()
        {
            return DbType.Boolean;
        }

        public IsolationLevel GetDbIsolationLevel()
        {
            // SQL Server starts a transaction at this level only after the database allows
            // snapshot isolation, which CheckSchema switches on.
            return IsolationLevel.Snapshot;
        }

        public string GetLastInsertIdCommand()
        {
            // ExecuteInsert appends this after '; SELECT ', so the same batch returns the identity
            // value created in that scope; ExecuteScalar yields it as a decimal, which
            // Convert.ToInt32 turns into an int.
            return "SCOPE_IDENTITY()";
        }

        /// <summary>
        /// Creates the thread's context on first use. While a connection is already open on this
        /// thread, it returns an EmptyDisposable, so a nested using block leaves the connection
        /// open. Only the caller that opened the connection gets the SqlConnection itself, and
        /// disposing it raises Disposed, which resets hasConnection through OnDbConnectionDisposed.
        /// </summary>
        public IDisposable GetConnection()
        {
            if (dbContext == null)
                dbContext = new DbContext();

            if (dbContext.hasConnection)
                return new EmptyDisposable();

            SqlConnection conn = new SqlConnection(connectionString);

            dbContext.Connection = conn;
            conn.Disposed += OnDbConnectionDisposed;
            conn.Open();
            // Set only after Open succeeds, so if Open throws, the next call tries a fresh
            // connection again.
            dbContext.hasConnection = true;
            return conn;
        } // end

        /// <summary>
        /// Clearing hasConnection lets the next GetConnection on this thread open a new connection.
        /// It reads the thread-static dbContext of the thread running the handler, not the sender.
        /// </summary>
        public void OnDbConnectionDisposed(Object sender, EventArgs e)
        {
            dbContext.Connection.Close();
            dbContext.hasConnection = false;
        } // end OnDbConnectionDisposed

        /// <summary>
        /// OFFSET must come before FETCH in T-SQL, so it is written with offset 0 when only a limit
        /// is given. Example: limit 10, offset 0 gives ' OFFSET 0 ROWS FETCH NEXT 10 ROWS ONLY';
        /// limit 0, offset 20 gives ' OFFSET 20 ROWS' with no row cap; both 0 leaves sql unchanged.
        /// SQL Server accepts OFFSET only after an ORDER BY, so sql must already end with one.
        /// </summary>
        public string AddOffsetLimitClauses(string sql, int limit, int offset)
        {
            if (offset > 0 || limit > 0)
                sql += " OFFSET " + offset.ToString() + " ROWS";
            if (limit > 0)
                sql += " FETCH NEXT " + limit.ToString() + " ROWS ONLY";

            return sql;
        }

        public string PrepareWhereClause(string sql)
        {
            // in sql update/insert/where etc. we use =:Parameter, we need to replace : with @
            // named parameters don't need : for command parameter.
            
            sql = sql.Replace("=:", "=@");
            // The spaced forms cover exactly one space; 'Id =  :x' with two spaces keeps its
            // colon.
            sql = sql.Replace("= :", "= @");

            sql = sql.Replace("<=:", "<=@");
            sql = sql.Replace("<= :", "<= @");

            sql = sql.Replace(">=:", ">=@");
            sql = sql.Replace(">= :", ">= @");

            // '>:' also matches the tail of '<>:', so 'a<>:b' becomes 'a<>@b'.
            sql = sql.Replace(">:", ">@");
            sql = sql.Replace("> :", "> @");

            sql = sql.Replace("< :", "< @");
            sql = sql.Replace("<:", "<@");
            return sql;
        } // end PrepareWhereClause

        /// <summary>
        /// Requires Initialize to have set connectionString and the tables map. The schema
        /// collections are read once; CheckTableDefinition consults these snapshots and does not
        /// reread them after it adds columns, indexes or tables.
        /// </summary>
        public void CheckSchema()
        {
            // If a connection is already open on this thread, this block reuses it and leaves it
            // open on exit.
            using (GetConnection()) // open connection and read meta data tables
            {
                var conn = GetConnectionObject();
                using(var cmd = DBManager.dbHelper.CreateCommand())
                {
                    // Has to run before any transaction uses the Snapshot level from
                    // GetDbIsolationLevel. The database name is added to the statement as a
                    // bracket-quoted identifier.
                    cmd.CommandText = "ALTER DATABASE [" + conn.Database.Replace("]", "]]") + "] SET ALLOW_SNAPSHOT_ISOLATION ON";
                    cmd.ExecuteNonQuery();
                }
                tablesShemaInfo = conn.GetSchema("Tables");
                columnsShemaInfo = conn.GetSchema("Columns");
                indexesShemaInfo = conn.GetSchema("Indexes");
            }

            // Tables without foreign keys come first, and each referencing table follows the
            // tables it references, so CREATE TABLE runs after its targets exist. Self-references
            // are ignored, but two tables that reference each other make GetOrderedTables throw.
            var orderedTables = GetOrderedTables(); // we need proper order for fk

            foreach (DbObjectData tableData in orderedTables)
            {
                CheckTableDefinition(tableData);
            }
        }
        /// <summary>
        /// Answers from the cached Columns snapshot, so CheckSchema must have run first, and the
        /// result reflects the database as it was when CheckSchema read it.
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
        /// Same as CheckColumn, against the cached Indexes snapshot.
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
        /// NVARCHAR length mismatches, and adds any missing column or index. Existing columns are
        /// never altered or dropped. For an absent table, it runs every statement
        /// MakeSQLCreateTable returns.
        /// </summary>
        private void CheckTableDefinition(DbObjectData table)
        {
            var whereClause = "TABLE_NAME = '" + table.GetTableName() + "'";

            DataRow[] result = tablesShemaInfo.Select(whereClause);
            if (result.Count() > 0) // table exists
            {

                Console.WriteLine("Check table structure: " + table.GetTableName());

                // check primary key
                if (table.hasPrimaryKey)
                {
                    PrimaryKeyData pk = table.GetPrimaryKey();

                    whereClause = "TABLE_NAME = '" + table.GetTableName() +
                                    "' and COLUMN_NAME = '" + pk.Column + "'";

                    // Only the presence and nullability of the key column are checked, not whether
                    // it is declared as the key.
                    result = columnsShemaInfo.Select(whereClause);
                    if (result.Count() > 0)
                    {
                        // check primary key is nullable?
                        if (result[0]["IS_NULLABLE"].ToString().ToUpper() == "TRUE")
                        {
                            log.LogMessage(Message.DATABASE001, "Primary key is nullable, table: " + table.GetTableName());
                        }
                    }
                    else
                    {
                        log.LogMessage(Message.DATABASE001, "Missing primary key, table: " + table.GetTableName());
                    }
                }

                // check columns
                foreach (PropertyData p in table.GetProperties().Values)
                {
                    // search table columns
                    whereClause = "TABLE_NAME = '" + table.GetTableName() +
                                    "' and COLUMN_NAME = '" + p.Column + "'";

                    result = columnsShemaInfo.Select(whereClause);
                    if (result.Count() > 0)
                    {
                        // DATA_TYPE is upper-cased and trimmed before comparison. A direct match
                        // with the model's SqlType passes for any type; the switch only adds
                        // alternate spellings. Example: model NVARCHAR on a VARCHAR column passes,
                        // while model INTEGER on a BIGINT column is logged as DATABASE002.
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
                                    if (dataType == "BOOL" || dataType == "BOOLEAN" || dataType == "INT" || dataType == "INTEGER")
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
                            // length 100 against an nvarchar(50) column logs DATABASE003.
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
                        // The column definition comes entirely from Mapper.GetPropertyCreate.
                        // T-SQL's ADD takes no COLUMN keyword, unlike the MySQL helper.
                        var sql = "ALTER TABLE " + Fentevo.DomainMapper.Mapper.GetFullTableName(table) + " ADD ";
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
                    whereClause = "TABLE_NAME = '" + table.GetTableName() +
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
                    // Each statement gets its own command and runs in list order; an exception
                    // stops the remaining statements.
                    var sqlCommands = Mapper.MakeSQLCreateTable(table);
                    if (sqlCommands.Count > 0)
                    {
                        foreach (var command in sqlCommands)
                        {
                            using (DbCommand dbCommand = CreateCommand())
                            {
                                dbCommand.CommandText = command;
                                dbCommand.CommandTimeout = DbHelperBase.extendedDatabaseTimeout; // 10 min
                                dbCommand.ExecuteNonQuery();
                            }
                        }
                    } // end if sqlCommands.Count
                }

            }// end if
        }
    } // end class DbHelperMSSQL
} // end namespace
