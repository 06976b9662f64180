/*
 * Adapts the shared database helper to Oracle through ODP.NET. It supplies Oracle parameter and
 * quoting characters, SQL fragments for paging, dates, concatenation and string aggregation, and
 * inserts that return the new key. Initialize reads the schema owner from the connection string,
 * CheckVersion records whether the server's major version is 12 or higher, and CheckSchema then
 * loads table, column, index and sequence metadata once and compares each table from
 * GetOrderedTables against it. The version flag and the presence of HIBERNATE_SEQUENCE together
 * set usesIdentityColumn, which decides how ExecuteInsert and GetNextSequenceValueExpression
 * obtain keys. Missing tables, columns, indexes and, on older servers, the sequence are created,
 * while type, length and precision mismatches are only logged.
 */
using System.Data;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.DAL;
using Fentevo.DAL.DbHelper;
using Fentevo.DAL.DbHelper.Compatibility;
using static Fentevo.DAL.DbHelper.Compatibility.MessageConsts;
using Fentevo.DomainMapper.ModelData;
using System.Globalization;

namespace Fentevo.DAL.DbHelper
{
    /// <summary>
    /// Keeps the schema owner, the cached metadata tables and two flags between calls, so one
    /// instance carries the state that Initialize, CheckVersion and CheckSchema build up for later
    /// inserts and paging.
    /// </summary>
    public class DbHelperOracle : DbHelperBase<OracleConnection>, IDbHelper
    {
        readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(DbHelperOracle), "");

        /// <summary>
        /// Id sequence used when identity columns are not in use; both the NEXTVAL expression and
        /// the create statement prefix it with the schema owner.
        /// </summary>
        const string idSequenceName = "HIBERNATE_SEQUENCE";

        /// <summary>
        /// Upper-cased user from the connection string, used as the OWNER filter in every metadata
        /// lookup and as the schema prefix of the sequence.
        /// </summary>
        string schemaOwner = "";

        /// <summary>
        /// Filled by CheckSchema from the Sequences metadata collection and read only by
        /// CheckSequenceDefinition.
        /// </summary>
        protected DataTable sequencesShemaInfo;

        /// <summary>
        /// Set by CheckVersion; until it runs the value stays false, which selects ROWNUM paging
        /// and keeps the sequence path open for ids.
        /// </summary>
        bool isVersion12cOrGreater = false;
        
        /// <summary>
        /// Becomes true only when CheckSequenceDefinition finds the id sequence missing on a server
        /// of version 12 or newer.
        /// </summary>
        bool usesIdentityColumn = false;

        /// <summary>
        /// Declared with new, so these members hide the base ones rather than override them: a
        /// caller holding a base-typed reference gets the base result. Oracle bind variables use a
        /// colon prefix, as ExecuteInsert and PrepareWhereClause write them.
        /// </summary>
        public new char GetDbParamChar()
        {
            return ':';
        }

        public new char GetIdentifierQuoteCharacter()
        {
            return '"';
        }

        public new DbType GetDbDateType()
        {
            return DbType.DateTime;
        }

        public new DbType GetDbBoolType()
        {
            // Booleans are stored as Int32, which is why PrepareParameter turns bool values into 0
            // or 1.
            return DbType.Int32;
        }

        public override IsolationLevel GetDbIsolationLevel()
        {
            return IsolationLevel.ReadCommitted;
        }

        public override string GetLastInsertIdCommand()
        {
            // Empty because ExecuteInsert gets new ids from a RETURNING clause or a separate
            // sequence query, not from a follow-up command.
            return string.Empty;
        }

        public new void Initialize(string pConnectionString, int pDatabaseTimeout, int pExtendedDatabaseTimeout, Dictionary<Type, DbObjectData> pTables)
        {
            base.Initialize(pConnectionString, pDatabaseTimeout, pExtendedDatabaseTimeout, pTables);

            // Takes the first segment that contains "User ID=" and keeps the text after
            // "User ID=", so "Data Source=x; User ID=scott" yields " User ID=scott" and then
            // "SCOTT". With no such segment the owner stays empty, and every later schema lookup
            // filters on that empty owner.
            List<string> connectionStringParams = connectionString.Split(';').ToList();
            string userID = connectionStringParams.Find(x => x.IndexOf("User ID=", StringComparison.OrdinalIgnoreCase) >= 0);
            if (!string.IsNullOrWhiteSpace(userID))
            {
                schemaOwner = userID.Substring(userID.IndexOf("User ID=", StringComparison.OrdinalIgnoreCase) + 8).ToUpper();
            }
        }

        public new FentevoCommand CreateCommand()
        {
            FentevoCommand command = base.CreateCommand();
            // According to https://docs.oracle.com/en/database/oracle/oracle-data-access-components/23/odpnt/featOracleCommand.html#GUID-F0FA87C5-0786-4FD4-9C09-FAE221802881,
            // 'BindByName' is available in ODP.NET, Managed Driver
            command.Command.GetType().GetProperty("BindByName").SetValue(command.Command, true, null);
            return command;
        }

        public int ExecuteInsert(FentevoCommand command, Type domainType)
        {
            // The dictionary indexer throws KeyNotFoundException when domainType was not among the
            // tables passed to Initialize.
            PrimaryKeyData key = tables[domainType].GetPrimaryKey();

            DbParameter newIdParameter = command.CreateParameter();
            newIdParameter.DbType = DbType.Int32;
            // For key column ID the parameter is par_ID; on the sequence path the caller's insert
            // text must already contain the placeholder :par_ID for the value to bind.
            newIdParameter.ParameterName = "par_" + key.Column;

            int newId = 0;

            if (usesIdentityColumn)
            {
                // Identity path: the database generates the key and RETURNING ... INTO writes it
                // into the output parameter, so insert and key retrieval take one statement.
                command.CommandText += $" RETURNING {Mapper.PrepareColumnName(key)} INTO {GetDbParamChar()}{newIdParameter.ParameterName}";
                newIdParameter.Direction = ParameterDirection.Output;
                command.Parameters.Add(newIdParameter);
                command.ExecuteNonQuery();

                newId = Convert.ToInt32(newIdParameter.Value);
            }
            else
            {
                // Sequence path: a separate command reads NEXTVAL first, so the key is known
                // before the insert and is bound as an ordinary input value.
                using (FentevoCommand idCommand = CreateCommand())
                {
                    // For owner SCOTT this runs select SCOTT.HIBERNATE_SEQUENCE.NEXTVAL from DUAL.
                    idCommand.CommandText = "select " + GetNextSequenceValueExpression() + " from DUAL";
                    object idObject = idCommand.ExecuteScalar();
                    newId = Convert.ToInt32(idObject);
                }

                newIdParameter.Value = newId;
                command.Parameters.Add(newIdParameter);
                command.ExecuteNonQuery();
            }

            return newId;
        }

        public String GetNextSequenceValueExpression()
        {
            // Returns an empty string when identity columns are in use, so callers get no sequence
            // expression to embed.
            return usesIdentityColumn ? String.Empty : $"{schemaOwner}.{idSequenceName}.NEXTVAL";
        }

        public String AddOffsetLimitClauses(String sql, int limit, int offset)
        {
            if ((limit == 0 && offset == 0))
                return sql;

            if (isVersion12cOrGreater)
            {
                // On 12c and newer, limit 10 with offset 20 appends OFFSET 20 ROWS FETCH NEXT 10
                // ROWS ONLY; a zero limit with a positive offset appends only the OFFSET part.
                if (offset > 0 || limit > 0)
                    sql = sql + " OFFSET " + offset + " ROWS";
                if (limit > 0)
                    sql = sql + " FETCH NEXT " + limit + " ROWS ONLY";
                return sql;
            }

            // Older servers: the query is wrapped twice so ROWNUM is numbered over the inner
            // result. With limit 10 and offset 20 the middle level keeps rownum <= 30 and the
            // outer level keeps rnum > 20, giving rows 21 to 30; the result also carries the extra
            // rnum column.
            string result = string.Join(" ",
                "select * from ",
                "( select a.*, ROWNUM rnum FROM ",
                "(",
                sql,
                ") a",
                limit > 0 ? "where rownum <= " + (offset + limit) : "",
                ")",
                "where rnum > " + offset);
            return result;
        }

        public string PrepareWhereClause(string sql)
        {
            // Turns an @ marker that directly follows =, <=, >=, > or < (with no space or one
            // space) into Oracle's colon form, so ID = @id becomes ID = :id. Markers elsewhere or
            // after two spaces are left unchanged.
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

        /// <summary>
        /// Booleans are sent as 0/1 Int32, matching GetDbBoolType. A null Value is passed as a
        /// database null.
        /// </summary>
        public void PrepareParameter(ref DbParameter parameter)
        {
            if (parameter.DbType == DbType.Boolean)
            {
                parameter.DbType = DbType.Int32;
                // A non-null Value must be a bool here, otherwise the cast throws.
                parameter.Value = (parameter.Value == null || parameter.Value == DBNull.Value)
                    ? (object)DBNull.Value
                    : ((bool)parameter.Value ? 1 : 0);
            }
        }

        public string CreateTruncate(string number)
        {
            // Truncates toward zero at zero decimals, e.g. TRUNC(-2.7, 0) gives -2.
            return "TRUNC(" + number + ", 0)";
        }

        public string CreateMod(string a, string b)
        {
            return "MOD(" + a + ", " + b + ")";
        }

        public string CreateDate(string year, string month, string day)
        {
            // Formats year, month and day as zero-padded numbers, so month 5 becomes 05. It joins
            // them and parses the text with the YYYYMMDD mask.
            return "TO_DATE(TO_CHAR(" + year + ", '0000') || TO_CHAR(" + month + ", '00') || TO_CHAR(" + day + ", '00'), 'YYYYMMDD')";
        }

        public string CreateYear(string date)
        {
            return "EXTRACT(YEAR FROM " + date + ")";
        }

        public string CreateMonth(string date)
        {
            return "EXTRACT(MONTH FROM " + date + ")";
        }

        public string CreateDay(string date)
        {
            return "EXTRACT(DAY FROM " + date + ")";
        }

        public string CreateConcat(params string[] values)
        {
            string result = "";

            // With no values the result is an empty string rather than empty parentheses; values a
            // and b give (a || b).
            if (values.Length > 0)
            {
                result = "(" + string.Join(" || ", values) + ")";
            }

            return result;
        }

        public string CreateStringAggregation(string aggregationTableName, string aggregationColumnName, string identificationColumnName, string externalIdentification)
        {
            // Builds a parenthesised correlated subquery that, for the row matching
            // externalIdentification, joins the column's values into one comma-separated string
            // sorted by that column and aliased with the column's own name.
            return string.Join
            (
                "\n",
                new string[]{
                    " (",
                    $"  SELECT LISTAGG({aggregationColumnName}, ',') WITHIN GROUP (ORDER BY {aggregationColumnName}) AS {aggregationColumnName}",
                    $"  FROM {aggregationTableName}",
                    $"  WHERE {identificationColumnName} = {externalIdentification}",
                    $"  GROUP BY {identificationColumnName}",
                    ")"
                }
            );
        }

        public bool CheckVersion()
        {
            using (FentevoCommand command = CreateCommand())
            {
                // ExecuteScalar returns only the first row's VERSION from this view.
                command.CommandText = "SELECT VERSION FROM PRODUCT_COMPONENT_VERSION";

                object version = command.ExecuteScalar();

                // Only the text before the first dot counts, so 19.0.0.0.0 gives 19. A null result
                // or a non-numeric prefix returns false and leaves isVersion12cOrGreater
                // unchanged.
                if (!int.TryParse(version?.ToString().Split(".")[0], out int majorVersion))
                    return false;

                isVersion12cOrGreater = majorVersion >= 12;
            }

            return true;
        }

        public void CheckSchema()
        {
            // The four metadata collections are fetched once here and cached; later checks filter
            // these snapshots, which do not show objects created during this run.
            using (FentevoConnection connection = GetConnection())
            {
                DbConnection dbConnection = connection.Connection;

                tablesShemaInfo = dbConnection.GetSchema("Tables");
                // Invariant culture on each table makes the string comparisons in the later Select
                // filters independent of the current culture.
                tablesShemaInfo.Locale = CultureInfo.InvariantCulture;

                columnsShemaInfo = dbConnection.GetSchema("Columns");
                columnsShemaInfo.Locale = CultureInfo.InvariantCulture;

                indexesShemaInfo = dbConnection.GetSchema("Indexes");
                indexesShemaInfo.Locale = CultureInfo.InvariantCulture;

                sequencesShemaInfo = dbConnection.GetSchema("Sequences");
                sequencesShemaInfo.Locale = CultureInfo.InvariantCulture;
            }

            // Must follow CheckVersion and precede the table checks: it sets usesIdentityColumn,
            // which Mapper receives before it generates any CREATE TABLE text.
            CheckSequenceDefinition(idSequenceName);
            Mapper.SetIdentityColumnSupport(usesIdentityColumn);

            List<DbObjectData> tables = GetOrderedTables();
            foreach (DbObjectData pair in tables)
            {
                CheckTableDefinition(pair);
            }
        }

        public bool CheckColumn(string table, string column)
        {
            // Names are upper-cased before matching the cached column metadata from CheckSchema,
            // so the result reflects the schema as it was when that ran.
            DataRow[] checkCol = columnsShemaInfo.Select("OWNER = '" + schemaOwner + "' AND TABLE_NAME = '" + table.ToUpper() + "' AND COLUMN_NAME = '" + column.ToUpper() + "'");
            return checkCol.Length > 0;
        }

        public bool CheckIndex(string table, string index)
        {
            DataRow[] checkCol = indexesShemaInfo.Select("OWNER = '" + schemaOwner + "' AND TABLE_NAME = '" + table.ToUpper() + "' AND INDEX_NAME = '" + index.ToUpper() + "'");
            return checkCol.Length > 0;
        }

        // Znajdz na serwerze tabele i skoryguj
        private void CheckTableDefinition(DbObjectData table)
        {
            // Domyslny schemat uzytkownika, uzywamy wszedzie, bo do insertow moze byc inny

            string schemaWhere = " OWNER = '" + schemaOwner + "' AND TABLE_NAME = '" + table.GetTableName() + "'";
            DataRow[] checkTable = tablesShemaInfo.Select(schemaWhere);
            if (checkTable.Length > 0)
            {
                log.LogMessage(MessageConsts.CHECK_TABLE_STRUCTURE, $"Check table structure: {table.GetTableName()}", addInfo, "CheckTableDefinition", null, 10);
                // tabela istnieje
                if (table.hasPrimaryKey)
                {
                    PrimaryKeyData pk = table.GetPrimaryKey();
                    string limitPK = schemaWhere + " and COLUMN_NAME = '" + pk.Column.ToUpper() + "'";
                    DataRow[] checkPK = columnsShemaInfo.Select(limitPK);
                    if (checkPK.Length > 0)
                    {
                        // Wystepuje klucz glowny
                        if (checkPK[0]["NULLABLE"].ToString().ToUpper() == "TRUE")
                            // Klucz musi byc NOT NULL
                            log.LogMessage(MessageConsts.DB_DEFINITION_WARNING, "Primary key is nullable!", null, "CheckTableDefinition");
                    }
                    else
                        log.LogMessage(MessageConsts.DB_DEFINITION_WARNING, "Missing primary key, table: " + table.GetTableName(), null, "CheckTableDefinition");
                }

                foreach (PropertyData prop in table.GetProperties().Values)
                    // Oddzielnie sprawdz kazda kolumne
                {
                    DataRow[] checkCol = columnsShemaInfo.Select(schemaWhere + " and COLUMN_NAME = '" + prop.Column.ToUpper() + "'");
                    if (checkCol.Length > 0)
                    {
                        // Kolumna istnieje, sprawdz typ
                        string dbType = checkCol[0]["DATATYPE"].ToString().ToUpper().Trim();

                        // An exact match of the full type text wins first. Otherwise the length
                        // suffix is stripped, so NUMBER(10,0) becomes NUMBER, and a family match
                        // is accepted: NUMBER and TIMESTAMP by prefix, and a database FLOAT
                        // against a model BINARY_FLOAT.
                        bool typeMatches = false;
                        string shortType = dbType;

                        if (dbType == prop.SqlType.ToUpper())
                            typeMatches = true;
                        else
                            // Obluga kompatybilnosci typow
                        {
                            if (shortType.IndexOf('(') > 0)
                                shortType = shortType.Substring(0, shortType.IndexOf('('));

                            switch (shortType.ToUpper())
                            {
                                case "NUMBER":
                                    if (prop.SqlType.StartsWith("NUMBER")) typeMatches = true;
                                    break;
                                case "TIMESTAMP":
                                    if (prop.SqlType.StartsWith("TIMESTAMP")) typeMatches = true;
                                    break;
                                case "FLOAT":
                                    if (prop.SqlType.StartsWith("BINARY_FLOAT")) typeMatches = true;
                                    break;
                            }

                        }

                        // Length and precision are compared only after a type match, and only for
                        // model types written exactly as NVARCHAR2 or NUMBER, so a model type such
                        // as NUMBER(10,0) skips this second check.
                        if (!typeMatches)
                            log.LogMessage(MessageConsts.DB_DEFINITION_WARNING, "Column type doesn't match: " + prop.Column.ToUpper() + " db type: " +
                                           dbType + " model type: " + prop.SqlType.ToUpper(), null, "CheckTableDefinition");
                        else
                            // Sprawdz typy szczegolowo, dlugosc/precision
                            switch (prop.SqlType.ToUpper())
                            {
                                case "NVARCHAR2":
                                    if (Convert.ToInt32(checkCol[0]["LENGTHINCHARS"]) != prop.Length)
                                        log.LogMessage(MessageConsts.DB_DEFINITION_LEN, "Column length doesn't match: " + prop.Column.ToUpper() + " db: " + checkCol[0]["LENGTHINCHARS"].ToString() +
                                                       " model len: " + prop.Length, null, "CheckTableDefinition");
                                    break;
                                
                                case "NUMBER":
                                    int precision = Convert.ToInt32(checkCol[0]["PRECISION"]);
                                    int scale = Convert.ToInt32(checkCol[0]["SCALE"]);
                                    // Model (10, 0) against database (10, 2) logs a
                                    // precision/scale mismatch; the column itself is not altered.
                                    if (precision != prop.Precision || scale != prop.Scale)
                                        log.LogMessage(MessageConsts.DB_DEFINITION_LEN, $"{table.GetTableName()} Column precision/scale doesn't match: {prop.Column} " +
                                                       $"db: ({precision}, {scale}) " +
                                                       $"model: ({prop.Precision}, {prop.Scale})", addInfo, "CheckTableDefinition");
                                    break;
                            }

                    }
                    else
                    {
                        // Brak kolumny, dodaj kolumne
                        log.LogMessage(MessageConsts.DB_DEFINITION_CREATE, "Column doesn't exist, adding: " + prop.Column.ToUpper(), null, "CheckTableDefinition");
                        // Mapper builds the ALTER TABLE ... ADD text from the model's property
                        // definition, and the command runs with the extended timeout.
                        string sqlCreate = "ALTER TABLE " + Mapper.GetFullTableName(table, "") + " ADD ";
                        sqlCreate += Mapper.GetPropertyCreate(prop);
                        using (FentevoCommand comm = CreateCommand())
                        {
                            comm.CommandText = sqlCreate;
                            comm.CommandTimeout = extendedDatabaseTimeout;

                            comm.ExecuteNonQuery();
                        }
                    }
                }

                foreach (var ind in table.Indexes)
                {
                    // Only missing indexes are created; an existing index with the same name is
                    // not compared further.
                    string limitInd = schemaWhere + " and INDEX_NAME = '" + ind.Name + "'";
                    DataRow[] checkInd = indexesShemaInfo.Select(limitInd);
                    if (checkInd.Length == 0)
                    {
                        log.LogMessage(MessageConsts.DB_DEFINITION_CREATE, "Missing index " + ind.Name + ", create...", addInfo, "CheckTableDefinition");
                        using (FentevoCommand comm = CreateCommand())
                        {
                            comm.CommandText = Mapper.MakeSQLCreateIndex(table, "", ind);
                            comm.CommandTimeout = extendedDatabaseTimeout;
                            comm.ExecuteNonQuery();
                        }
                    }
                }
            }
            else
            {
                // Utworz tabele
                log.LogMessage(MessageConsts.DB_DEFINITION_WARNING, "Table doesn't exist, creating: " + table.GetTableName(), null, "CheckTableDefinition");
                using (FentevoCommand command = CreateCommand())
                {
                    // MakeSQLCreateTable may return several statements; they run in list order on
                    // one command, each with the extended timeout, and an empty list executes
                    // nothing.
                    List<string> createSQLs = Mapper.MakeSQLCreateTable(table, "");
                    if (createSQLs.Count > 0)
                    {
                        foreach (string line in createSQLs)
                        {
                            command.CommandText = line;
                            command.CommandTimeout = extendedDatabaseTimeout;

                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        private void CheckSequenceDefinition(string sequenceName)
        {
            string limitSeq = $" SEQUENCE_OWNER = '{schemaOwner}' AND SEQUENCE_NAME = '{sequenceName}'";
            DataRow[] checkSeq = sequencesShemaInfo.Select(limitSeq);

            // If the sequence exists nothing changes here. If it is missing on 12c or newer,
            // identity columns are used instead. On older servers it is created, starting at 1 and
            // increasing by 1.
            if (checkSeq.Length <= 0)
            {
                if (isVersion12cOrGreater)
                {
                    usesIdentityColumn = true;
                }
                else
                {
                    log.LogMessage(MessageConsts.DB_DEFINITION_WARNING, "Missing sequence: " + sequenceName, null, "CheckSequenceDefinition");

                    using (FentevoCommand createSeq = CreateCommand())
                    {
                        createSeq.CommandText = $"create sequence {schemaOwner}.{sequenceName} increment by 1 start with 1";
                        createSeq.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
