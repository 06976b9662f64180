/*
 * Implements IDbHelper for Oracle on top of DbHelperBase, adding Oracle SQL syntax, connection
 * sharing and schema repair. Initialize must run first, because it sets the schema owner that
 * every metadata filter, sequence name and DDL statement below depends on. GetConnection opens one
 * OracleConnection per shared dbContext: the first caller receives the connection itself, and
 * later callers receive an EmptyDisposable until the connection's disposal clears the shared flag
 * through OnDbConnectionDisposed. CheckSchema loads the Tables, Columns, Indexes and Sequences
 * metadata into DataTables, compares each mapped table against them, and issues DDL for missing
 * tables, columns, indexes and the id sequence. ExecuteInsert takes row ids from that sequence
 * rather than from an identity column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Fentevo.DomainMapper;
using Fentevo.DomainMapper.ModelData;
using Fentevo.FentevoLib.Logger;
using Oracle.ManagedDataAccess.Client;

namespace Fentevo.DAL.DbHelper
{
    public class DbHelperOracle : DbHelperBase, IDbHelper
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(DbHelperOracle), "");

        /// <summary>
        /// Filled by CheckSchema and read by CheckSequenceDefinition; it is null until CheckSchema
        /// has run.
        /// </summary>
        protected DataTable sequencesShemaInfo;

        /// <summary>
        /// Upper-cased owner set by Initialize, used in every metadata filter and as the prefix of
        /// the id sequence name.
        /// </summary>
        private string schemaOwner = "";

        /// <summary>
        /// Single sequence that supplies every id in ExecuteInsert; CheckSequenceDefinition creates
        /// it when it is absent.
        /// </summary>
        private string idSequenceName = "HIBERNATE_SEQUENCE";

        public char GetDbParamChar()
        {
            // Parameters are written with a colon prefix, as in :par_Id, which is Oracle's bind
            // syntax.
            return ':';
        }

        public char GetIdentifierQuoteCharacter()
        {
            return '\"';
        }

        public DbType GetDbDateType()
        {
            return System.Data.DbType.DateTime;
        }

        public DbType GetDbBoolType()
        {
            // Booleans are stored as numbers; PrepareParameter converts Boolean parameters to
            // match.
            return System.Data.DbType.Int32;
        }

        public IsolationLevel GetDbIsolationLevel()
        {
            return System.Data.IsolationLevel.ReadCommitted;
        }

        public string GetLastInsertIdCommand()
        {
            // Empty because ids come from the sequence in ExecuteInsert, not from a last-insert-id
            // query.
            return String.Empty;
        }

        public new void Initialize(string pConnectionString, Dictionary<Type, DbObjectData> pTables)
        {
            base.Initialize(pConnectionString, pTables);

            // connectionString is set by base.Initialize; it is split into its key=value parts on
            // ';'.
            List<string> parts = connectionString.Split(';').ToList();
            string s = parts.Find(x => x.IndexOf("User ID=", StringComparison.OrdinalIgnoreCase) >= 0);
            if (!string.IsNullOrWhiteSpace(s))
            {
                // Takes everything after "User ID=" and upper-cases it,
                // because Oracle stores unquoted owner names in upper case. For example "User
                // ID=scott" gives "SCOTT". A key
                // like "Proxy User ID=" also matches the case-insensitive search.
                schemaOwner = s.Substring(s.IndexOf("User ID=", StringComparison.OrdinalIgnoreCase) + "User ID=".Length).ToUpper();
            }
        }

        public IDisposable GetConnection()
        {
            // The shared context is created on first use and reused by every later call.
            if (dbContext == null)
                dbContext = new DbContext();

            // Returning the open connection again would let an inner using dispose it under the
            // outer caller.
            if (dbContext.hasConnection)
                return new EmptyDisposable();

            var conn = new OracleConnection(connectionString);
            dbContext.Connection = conn;
            // The handler resets hasConnection, so the next GetConnection after disposal opens a
            // fresh connection.
            conn.Disposed += OnDbConnectionDisposed;
            conn.Open();
            dbContext.hasConnection = true;

            return conn;
        }

        public DbCommand CreateCommand()
        {
            DbCommand command = base.CreateCommand();
            // OracleCommand binds parameters by position by default; setting BindByName to true
            // binds them by name, so the order of Parameters need not follow the placeholders.
            // This throws if the command type has no BindByName property.
            command.GetType().GetProperty("BindByName").SetValue(command, true, null);
            return command;
        }

        public void OnDbConnectionDisposed(object sender, EventArgs e)
        {
            dbContext.Connection.Close();
            dbContext.hasConnection = false;
        }

        /// <summary>
        /// The caller's command is expected to reference a :par_Id placeholder, which receives the
        /// new id.
        /// </summary>
        public int ExecuteInsert(DbCommand command)
        {
            int id;

            // The next sequence value is fetched with a separate command before the caller's
            // insert runs.
            using (var cmd = CreateCommand())
            {
                // With owner SCOTT this yields "select SCOTT.HIBERNATE_SEQUENCE.NEXTVAL from
                // DUAL".
                cmd.CommandText = "select " + schemaOwner + "." + this.idSequenceName + ".NEXTVAL from DUAL";
                var res = cmd.ExecuteScalar();
                id = Convert.ToInt32(res);
            }

            DbParameter par = command.CreateParameter();
            par.DbType = System.Data.DbType.Int32;
            par.ParameterName = "par_Id";
            par.Value = id;
            command.Parameters.Add(par);
            command.ExecuteNonQuery();

            // Returns the id the row was inserted with; the affected-row count from
            // ExecuteNonQuery is discarded.
            return id;
        }

        public string AddOffsetLimitClauses(string sql, int limit, int offset)
        {
            // When both values are 0 the query is returned without paging.
            if (limit == 0 && offset == 0)
            {
                return sql;
            }

            // ROWNUM paging: the inner query is numbered, rows up to offset+limit are kept, then
            // the first offset rows are dropped. For example, limit 10 and offset 20 give "rownum
            // <= 30" and "rnum > 20", which is rows 21 to 30. With limit 0 and offset 5 the two
            // bounds leave no rows.
            var array = new[]
            {
                "select * from ",
                "( select a.*, ROWNUM rnum FROM ",
                "(",
                sql,
                ") a",
                "where rownum <= " + (offset + limit),
                ")",
                "where rnum > " + offset,
            };

            // Joining with spaces also separates the ") a" alias from the following where clause.
            var newSql = string.Join(" ", array);
            return newSql;
        }

        public string PrepareWhereClause(string sql)
        {
            // Rewrites @name placeholders to :name only where they directly follow a comparison
            // operator, with or without one space. For example, "Id = @id" becomes "Id = :id".
            // Placeholders after other tokens, such as IN or LIKE, are left unchanged.
            sql = sql.Replace("=@", "=:");
            sql = sql.Replace("= @", "= :");

            sql = sql.Replace("<=@", "<=:");
            sql = sql.Replace("<= @", "<= :");

            sql = sql.Replace(">=@", ">=:");
            sql = sql.Replace(">= @", ">= :");

            sql = sql.Replace(">@", ">:");
            sql = sql.Replace("> @", "> :");

            sql = sql.Replace("< @", "< :");
            return sql.Replace("<@", "<:");
        }

        public void PrepareParameter(ref DbParameter parameter)
        {
            // Booleans are stored as 0/1 numbers, which matches GetDbBoolType. A null Value is
            // passed as a database null.
            if (parameter.DbType == System.Data.DbType.Boolean)
            {
                // For example, true becomes 1 and false becomes 0.
                parameter.DbType = System.Data.DbType.Int32;
                parameter.Value = (parameter.Value == null || parameter.Value == DBNull.Value)
                    ? (object)DBNull.Value
                    : ((bool)parameter.Value ? 1 : 0);
            }
        }

        public void CheckSchema()
        {
            // The connection is held only while the metadata is read; each DDL step later opens
            // its own.
            using (GetConnection())
            {
                var conn = GetConnectionObject();
                tablesShemaInfo = conn.GetSchema("Tables");
                columnsShemaInfo = conn.GetSchema("Columns");
                indexesShemaInfo = conn.GetSchema("Indexes");
                sequencesShemaInfo = conn.GetSchema("Sequences");
                // Writes the sequence metadata to SequenceCollection.xml, a path relative to the
                // current directory.
                sequencesShemaInfo.WriteXml("SequenceCollection.xml");
            }

            var orderedTables = GetOrderedTables();
            foreach (var table in orderedTables)
            {
                CheckTableDefinition(table);
            }
            // The id sequence is checked only after all tables have been checked.
            CheckSequenceDefinition(this.idSequenceName);

        }

        public bool CheckColumn(string table, string column)
        {
            // Names are upper-cased because Oracle stores unquoted identifiers in upper case; the
            // lookup uses DataTable.Select filter syntax, not SQL.
            DataRow[] rows = columnsShemaInfo.Select("OWNER = '" + schemaOwner + "' AND TABLE_NAME = '" + table.ToUpper() + "' AND COLUMN_NAME = '" + column.ToUpper() + "'");

            return rows.Length != 0;
        }

        public bool CheckIndex(string table, string index)
        {
            DataRow[] rows = indexesShemaInfo.Select("OWNER = '" + schemaOwner + "' AND TABLE_NAME = '" + table.ToUpper() + "' AND INDEX_NAME = '" + index.ToUpper() + "'");

            return rows.Length != 0;
        }

        private void CheckTableDefinition(DbObjectData table)
        {
            StringBuilder sb = new StringBuilder();
            // This owner-and-table filter is reused as the prefix for the column and index lookups
            // below.
            sb.Append(" OWNER = '" + schemaOwner + "' AND TABLE_NAME = '" + table.GetTableName() + "'");

            DataRow[] rows = tablesShemaInfo.Select(sb.ToString());
            if (rows.Count() > 0)
            {
                log.LogMessage(Message.DatabaseInfo, "Check table structure: " + table.GetTableName(), "", "CheckTableDefinition", null, 10);
                if (table.hasPrimaryKey)
                {
                    PrimaryKeyData primaryKey = table.GetPrimaryKey();
                    string condition = sb + " and COLUMN_NAME = '" + primaryKey.Column.ToUpper() + "'";
                    DataRow[] columnRows = columnsShemaInfo.Select(condition);
                    if (columnRows.Count() > 0)
                    {
                        // The metadata reports NULLABLE as text, so it is compared with the string
                        // "TRUE".
                        if (columnRows[0]["NULLABLE"].ToString().ToUpper() == "TRUE")
                        {
                            log.LogMessage(Message.DatabaseError, "Primary key is nullable!", null, "CheckTableDefinition");
                        }
                    }
                    else
                    {
                        log.LogMessage(Message.DatabaseError, "Missing primary key, table: " + table.GetTableName(), null, "CheckTableDefinition");
                    }
                }
                foreach (PropertyData column in table.GetProperties().Values)
                {
                    DataRow[] columnRows = columnsShemaInfo.Select(sb + " and COLUMN_NAME = '" + column.Column.ToUpper() + "'");
                    if (columnRows.Count() > 0)
                    {
                        string type = columnRows[0]["DATATYPE"].ToString().ToUpper().Trim();

                        bool ok = false;
                        var strippedType = type;
                        // An exact match is tried first. Otherwise the database type is compared
                        // with any parenthesized size stripped: "NUMBER(10)" becomes NUMBER and is
                        // accepted when the model type starts with NUMBER, and a database FLOAT is
                        // accepted for a BINARY_FLOAT model type.
                        if (type == column.SqlType.ToUpper())
                            ok = true;
                        else
                        {
                            if (strippedType.IndexOf('(') > 0)
                                strippedType = strippedType.Substring(0, strippedType.IndexOf('('));

                            switch (strippedType.ToUpper())
                            {
                                case "NUMBER":
                                    if (column.SqlType.StartsWith("NUMBER"))
                                        ok = true;
                                    break;
                                case "TIMESTAMP":
                                    if (column.SqlType.StartsWith("TIMESTAMP"))
                                        ok = true;
                                    break;
                                case "FLOAT":
                                    if (column.SqlType.StartsWith("BINARY_FLOAT"))
                                        ok = true;
                                    break;
                            }
                        }

                        // A type mismatch is only logged; the column is not altered.
                        if (!ok)
                            log.LogMessage(Message.DatabaseError, "Column type doesn't match: " + column.Column.ToUpper() + " db type: " + type + " model type: " + column.SqlType.ToUpper(), null, "CheckTableDefinition");
                        else
                        {
                            // Only NVARCHAR2 columns get a length check, against LENGTHINCHARS; a
                            // mismatch produces a warning and no change.
                            switch (column.SqlType.ToUpper())
                            {

                                case "NVARCHAR2":
                                    if (!(Convert.ToInt32(columnRows[0]["LENGTHINCHARS"]) == column.Length))
                                    log.LogMessage(Message.DatabaseWarning, "Column length doesn't match: " + column.Column.ToUpper() + " db: " + columnRows[0]["LENGTHINCHARS"].ToString() + " model len: " + column.Length.ToString(), null, "CheckTableDefinition");
                                    break;
                            }
                        }
                    }
                    else
                    {
                        log.LogMessage(Message.DatabaseChange, "Column doesn't exist, adding: " + column.Column.ToUpper(), null, "CheckTableDefinition");
                        // A missing column is added with ALTER TABLE ... ADD, built from the model
                        // property and run with extendedDatabaseTimeout.
                        string sql = "ALTER TABLE " + Fentevo.DomainMapper.Mapper.GetFullTableName(table, "") + " ADD ";
                        sql = sql + Fentevo.DomainMapper.Mapper.GetPropertyCreate(column);
                        using (GetConnection())
                        {
                            using (DbCommand command = CreateCommand())
                            {
                                command.CommandText = sql;
                                command.CommandTimeout = extendedDatabaseTimeout;
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }

                // check indexes
                foreach (IndexData index in table.Indexes)
                {
                    // Only missing indexes are created; the columns of existing indexes are not
                    // compared.
                    string condition = sb + " and INDEX_NAME = '" + index.Name + "'";
                    DataRow[] indexRows = indexesShemaInfo.Select(condition);
                    if (indexRows.Count() == 0)
                    {
                        log.LogMessage(Message.DatabaseChange, "Missing index " + index.Name + ", create...", "", "CheckTableDefinition", null, -1);
                        using (GetConnection())
                        {
                            using (DbCommand command = CreateCommand())
                            {
                                command.CommandText = Fentevo.DomainMapper.Mapper.MakeSQLCreateIndex(table, "", index);
                                command.CommandTimeout = extendedDatabaseTimeout;
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
            else
            {
                log.LogMessage(Message.DatabaseError, "Table doesn't exist, creating: " + table.GetTableName(), null, "CheckTableDefinition");
                using (GetConnection())
                {
                    using (DbCommand command = CreateCommand())
                    {
                        // Table creation may need several statements, which run in order on the
                        // same command.
                        var statements = Fentevo.DomainMapper.Mapper.MakeSQLCreateTable(table, "");
                        if (statements.Count > 0)
                        {
                            foreach (string sql in statements)
                            {
                                command.CommandText = sql;
                                command.CommandTimeout = extendedDatabaseTimeout;
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
        }

        private void CheckSequenceDefinition(string sequenceName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" SEQUENCE_OWNER = '" + schemaOwner + "' AND SEQUENCE_NAME = '" + sequenceName + "'");

            DataRow[] rows = sequencesShemaInfo.Select(sb.ToString());
            // An existing sequence is left untouched; only its presence is checked.
            if (rows.Count() == 0)
            {
                log.LogMessage(Message.DatabaseError, "Missing sequence: " + sequenceName, null, "CheckSequenceDefinition");
                using (GetConnection())
                {
                    using (DbCommand command = CreateCommand())
                    {
                        // Starts at 1 with step 1, so the first ExecuteInsert after creation gets
                        // id 1.
                        command.CommandText = "create sequence " + schemaOwner + "." + sequenceName + " increment by 1 start with 1";
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
