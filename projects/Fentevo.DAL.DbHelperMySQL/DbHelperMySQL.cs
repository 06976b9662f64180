/*
 * Adapts the shared database helper to MySQL by supplying dialect pieces (@ parameters, backtick
 * quoting, LIMIT/OFFSET paging, and date, concat and GROUP_CONCAT expressions) and by checking the
 * live schema against the mapped model. The explicit IDbHelper members only forward to
 * DbHelperBase. Initialize must run first, because it reads the database name from the stored
 * connection string into connectionSchema. CheckSchema then loads the INFORMATION_SCHEMA tables,
 * columns and indexes into DataTables and walks each mapped table, creating missing tables,
 * columns and indexes and logging type or size differences. CheckColumn and CheckIndex read those
 * DataTables, so they depend on CheckSchema having filled them.
 */
using System;
using System.Globalization;
using System.Data;
using System.Data.Common;
using MySqlConnector;
using Fentevo.DAL;
using System.Collections.Generic;
using Fentevo.DomainMapper;
using Fentevo.DomainMapper.ModelData;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.DAL.DbHelper
{
  internal class DbHelperMySQL : DbHelperBase<MySqlConnection>, IDbHelper
  {
    /// <summary>
    /// Receives the schema errors, warnings and changes reported by CheckTableDefinition.
    /// </summary>
    readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(DbHelperMySQL), "");

    string connectionSchema = "";

    public DbHelperMySQL() 
    {
    }

    /// <summary>
    /// The explicit interface members like this one add no logic and pass straight through to the
    /// DbHelperBase member of the same name.
    /// </summary>
    void IDbHelper.ExtendCommandTimeout()
    {
      ExtendCommandTimeout();
    }

    void IDbHelper.RevertCommandTimeout()
    {
      RevertCommandTimeout();
    }

    FentevoTransaction IDbHelper.BeginTransaction()
    {
      return base.BeginTransaction();
    }

    FentevoTransaction IDbHelper.BeginTransaction(IsolationLevel isolationLevel)
    {
      return base.BeginTransaction(isolationLevel);
    }

    FentevoConnection IDbHelper.GetConnection()
    {
      return base.GetConnection();
    }

    FentevoCommand IDbHelper.CreateCommand()
    {
      return base.CreateCommand();
    }

    public char GetDbParamChar()
    {
      return '@';
    }

    public char GetIdentifierQuoteCharacter()
    {
      return '`';
    }

    public DbType GetDbDateType()
    {
      return System.Data.DbType.DateTime;
    }

    public DbType GetDbBoolType()
    {
      return System.Data.DbType.Boolean;
    }

    /// <summary>
    /// RepeatableRead is the InnoDB default, so transactions use the same level MySQL would pick on
    /// its own.
    /// </summary>
    public override System.Data.IsolationLevel GetDbIsolationLevel()
    {
      return IsolationLevel.RepeatableRead;
    }

    /// <summary>
    /// Only the expression is returned, to be embedded in a SELECT. LAST_INSERT_ID() is tracked per
    /// connection, so it must run on the connection that did the insert.
    /// </summary>
    public override string GetLastInsertIdCommand()
    {
      return "LAST_INSERT_ID()";
    }

    public void Initialize(string pConnectionString, int pDatabaseTimeout, int pExtendedDatabaseTimeout, Dictionary<Type, DbObjectData> pTables)
    {
      // The base call has to come first, because it stores the connection string that the builder
      // below parses.
      base.Initialize(pConnectionString, pDatabaseTimeout, pExtendedDatabaseTimeout, pTables);

      // Get name current shema
      MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connectionString);
      connectionSchema = builder.Database;
    }

    string IDbHelper.GetNextSequenceValueExpression()
    {
      return base.GetNextSequenceValueExpression();
    }

    public string AddOffsetLimitClauses(string sql, int limit, int offset)
    {
      // Zero or negative values mean no clause. MySQL rejects OFFSET without LIMIT, so an offset
      // with limit 0 gets the largest LIMIT value.
      if (limit > 0) sql += " LIMIT " + limit.ToString();
      else if (offset > 0) sql += " LIMIT 18446744073709551615";
      // Example: limit 10 and offset 20 give " LIMIT 10 OFFSET 20"; limit 0 and offset 5 give "
      // LIMIT 18446744073709551615 OFFSET 5"; when both are 0, sql is returned unchanged.
      if (offset > 0) sql += " OFFSET " + offset.ToString();

      return sql;
    }

    /// <summary>Replace "=:" with "=@" etc.</summary>
    public string PrepareWhereClause(string sql)
    {
      // A colon placeholder directly after =, <=, >=, > or <, with zero or one space between, gets
      // the @ prefix, so "a >= :x" becomes "a >= @x". With two spaces, or in other places such as
      // "IN (:x", the placeholder is left as it is.
      sql = sql.Replace("=:", "=@");
      sql = sql.Replace("= :", "= @");

      sql = sql.Replace("<=:", "<=@");
      sql = sql.Replace("<= :", "<= @");

      sql = sql.Replace(">=:", ">=@");
      sql = sql.Replace(">= :", ">= @");

      sql = sql.Replace(">:", ">@");
      sql = sql.Replace("> :", "> @");

      sql = sql.Replace("< :", "< @");

      return sql.Replace("<:", "<@");
    }

    public string CreateTruncate(string number)
    {
      // TRUNCATE with 0 decimals drops the fraction toward zero, so 7.9 gives 7 and -7.9 gives -7.
      return "TRUNCATE(" + number + ", 0)";
    }

    public string CreateDate(string year, string month, string day)
    {
      // Starts from the first day of the year and adds (month - 1) months, then (day - 1) days, so
      // month 3 and day 15 give the 15th of March. Out-of-range parts roll over instead of
      // failing, so month 13 lands in January of the next year.
      return "DATE_ADD(DATE_ADD(MAKEDATE(" + year + ", 1), INTERVAL (" + month + ") - 1 MONTH), INTERVAL (" + day + ") - 1 DAY)";
    }

    public string CreateYear(string date)
    {
      return "YEAR(" + date + ")";
    }

    public string CreateMonth(string date)
    {
      return "MONTH(" + date + ")";
    }

    public string CreateDay(string date)
    {
      return "DAY(" + date + ")";
    }

    public string CreateConcat(params string[] values)
    {
      // CONCAT_WS with an empty separator joins like CONCAT but skips NULL arguments instead of
      // making the whole result NULL. For example, (a, b) gives "CONCAT_WS('', a, b)"; no values
      // give an empty string, and a single value is returned unwrapped.
      if (values.Length == 0)
        return string.Empty;
      else if (values.Length == 1)
        return values[0];
      else
        return "CONCAT_WS('', " + string.Join(", ", values) + ")";
    }

    public string CreateStringAggregation(string aggregationTableName, string aggregationColumnName, string identificationColumnName, string externalIdentification)
    {
      // Emits a parenthesised scalar subquery that joins, with GROUP_CONCAT's default comma
      // separator, every aggregation column value whose identification column equals
      // externalIdentification.
      return string.Join("\n", new string[] {
        " (",
        "  SELECT GROUP_CONCAT(" + aggregationColumnName + ")",
        "  FROM " + aggregationTableName,
        "  WHERE " + identificationColumnName + " = " + externalIdentification,
        ")"});
    }

    public bool CheckVersion()
    {
      return true;
    }


    public void CheckSchema()
    {
      // One command serves all three queries, and the @schema parameter added once stays bound for
      // each of them.
      using (FentevoCommand cmd = CreateCommand())
      {
        // Info about tables and columns
        DbParameter param = cmd.CreateParameter();
        param.DbType = System.Data.DbType.String;
        param.ParameterName = "schema";
        param.Value = connectionSchema;
        cmd.Parameters.Add(param);
        cmd.CommandText = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = @schema ORDER BY TABLE_NAME";

        var reader = cmd.ExecuteReader(CommandBehavior.Default);
        tablesShemaInfo = new DataTable("Tables");
        tablesShemaInfo.Load(reader);
        // Setting the invariant locale makes the later Select filters compare table and column
        // names regardless of the current culture.
        tablesShemaInfo.Locale = CultureInfo.InvariantCulture;
        cmd.CommandText = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = @schema ORDER BY TABLE_NAME, COLUMN_NAME";
        reader = cmd.ExecuteReader(CommandBehavior.Default);
        columnsShemaInfo = new DataTable("Columns");
        columnsShemaInfo.Load(reader);
        columnsShemaInfo.Locale = CultureInfo.InvariantCulture;

        // Indexes
        cmd.CommandText = "SELECT * FROM INFORMATION_SCHEMA.STATISTICS WHERE TABLE_SCHEMA = @schema ORDER BY TABLE_NAME, COLUMN_NAME, INDEX_NAME";
        reader = cmd.ExecuteReader(CommandBehavior.Default);
        indexesShemaInfo = new DataTable("Indexes");
        indexesShemaInfo.Load(reader);
        indexesShemaInfo.Locale = CultureInfo.InvariantCulture;
      }

      // Voláme pre konkrétne tabuľky
      List<DbObjectData> tables = GetOrderedTables();
      foreach (DbObjectData table in tables)
      {
        CheckTableDefinition(table);
      }
    }

    public bool CheckColumn(string table, string column)
    {
      // Runs a DataTable.Select filter over the loaded COLUMNS rows and returns true when at least
      // one row matches both names.
      DataRow[] rows = columnsShemaInfo.Select("TABLE_NAME = '" + table + "' AND COLUMN_NAME = '" + column + "'");

      return rows.Length > 0;
    }

    public bool CheckIndex(string table, string index)
    {
      // STATISTICS holds one row per indexed column, so a multi-column index yields several rows;
      // any one match counts.
      DataRow[] rows = indexesShemaInfo.Select("TABLE_NAME = '" + table + "' AND INDEX_NAME = '" + index + "'");

      return rows.Length > 0;
    }

    private void CheckTableDefinition(DbObjectData table)
    {
      string sqlFilter = "TABLE_NAME = '" + table.GetTableName() + "'";

      // Check if table exists
      DataRow[] rows = tablesShemaInfo.Select(sqlFilter);
      // An existing table is compared and extended, while a missing one is created from the model
      // in the else branch.
      if (rows.Length > 0)
      {
        Console.WriteLine("Check table structure: " + table.GetTableName());

        DataRow[] rowsColumns;

        // Primary key
        if (table.hasPrimaryKey)
        {
          PrimaryKeyData pk = table.GetPrimaryKey();
          rowsColumns = columnsShemaInfo.Select(sqlFilter + " and COLUMN_NAME = '" + pk.Column + "'");
          if (rowsColumns.Length > 0)
          {
            if (rowsColumns[0]["IS_NULLABLE"].ToString().ToUpper() == "TRUE")
            {
              log.LogMessage(Message.DbSchemaError, "Primary key is nullable, table: " + table.GetTableName(), "", "CheckTableDefinition", null, -1);
            }
          }
          else
          {
            log.LogMessage(Message.DbSchemaError, "Missing primary key, table: " + table.GetTableName(), "", "CheckTableDefinition", null, -1);
          }
        }

        // Columns
        foreach (PropertyData prop in table.GetProperties().Values)
        {
          rowsColumns = columnsShemaInfo.Select(sqlFilter + " and COLUMN_NAME = '" + prop.Column + "'");
          if (rowsColumns.Length > 0)
          {
            string dbType = rowsColumns[0]["DATA_TYPE"].ToString().ToUpper().Trim();
            bool match = false;

            // Types are compared in upper case. An exact match wins; otherwise the switch accepts
            // the listed aliases, so a model BOOLEAN matches a database TINYINT, the type MySQL
            // stores BOOLEAN as. Model types without a case here match only exactly.
            if (dbType == prop.SqlType.ToUpper()) match = true;
            else
            {
              switch (prop.SqlType.ToUpper())
              {
                case "INTEGER":
                  if ((dbType == "INT") || (dbType == "INTEGER")) match = true;
                  break;
                case "BIGINT":
                  if (dbType == "BIGINT") match = true;
                  break;
                case "UNSIGNED BIG INT":
                  if (dbType == "UNSIGNED BIG INT") match = true;
                  break;
                case "BOOLEAN":
                  if ((dbType == "BOOL") || (dbType == "BOOLEAN") || (dbType == "INT") || (dbType == "INTEGER") || (dbType == "TINYINT")) match = true;
                  break;
                case "VARCHAR":
                  if ((dbType == "NVARCHAR") || (dbType == "NTEXT") || (dbType == "VARCHAR") || (dbType == "TEXT")) match = true;
                  break;
                case "TEXT":
                  if (dbType == "TEXT") match = true;
                  break;
                case "DATETIME":
                  if (dbType == "DATETIME") match = true;
                  break;
                case "NUMERIC":
                  if (dbType == "NUMERIC") match = true;
                  break;
                case "REAL":
                  if (dbType == "REAL") match = true;
                  break;
              }
            }

            // A type mismatch is only logged and the column is left unchanged.
            if (!match) log.LogMessage(Message.DbSchemaError, table.GetTableName() + " Column type doesn't match: " + prop.Column + " db type: " + dbType + " model type: " + prop.SqlType.ToUpper(), "", "CheckTableDefinition", null, -1);
            else
            {
              if (prop.SqlType.ToUpper() == "VARCHAR")
              {
                // A length difference is only a warning: a database VARCHAR(50) against a model
                // length of 100 logs it and leaves the column as it is.
                if (Convert.ToInt32(rowsColumns[0]["CHARACTER_MAXIMUM_LENGTH"]) != prop.Length) log.LogMessage(Message.DbSchemaWarning, table.GetTableName() + " Column length doesn't match: " + prop.Column + " db: " + rowsColumns[0]["CHARACTER_MAXIMUM_LENGTH"].ToString() + " model len: " + prop.Length, "", "CheckTableDefinition", null, -1);
              }
              else if (prop.SqlType.ToUpper() == "DECIMAL")
              {
                int prec = Convert.ToInt32(rowsColumns[0]["NUMERIC_PRECISION"]);
                int scale = Convert.ToInt32(rowsColumns[0]["NUMERIC_SCALE"]);
                if ((prec != prop.Precision) || (scale != prop.Scale)) log.LogMessage(Message.DbSchemaWarning, table.GetTableName() + " Column precision/scale doesn't match: " + prop.Column + " db: (" + prec + ", " + scale + ") model: (" + prop.Precision + ", " + prop.Scale + ")", "", "CheckTableDefinition", null, -1);
              }
            }
          }
          else
          {
            // A mapped column missing from the database is added with ALTER TABLE under the
            // extended timeout, because altering a large table can take long.
            log.LogMessage(Message.DbSchemaChange, table.GetTableName() + " Column doesn't exist, adding: " + prop.Column, "", "CheckTableDefinition", null, -1);
            string sql = "ALTER TABLE " + Mapper.GetFullTableName(table, "") + " ADD COLUMN ";
            sql += Mapper.GetPropertyCreate(prop);
            using (FentevoCommand cmd = CreateCommand())
            {
              cmd.CommandText = sql;
              cmd.CommandTimeout = extendedDatabaseTimeout;
              cmd.ExecuteNonQuery();
            }
          }
        }

        // Indexes
        foreach (IndexData index in table.Indexes)
        {
          string sqlFilterIndex = sqlFilter + " and INDEX_NAME = '" + index.Name + "'";
          DataRow[] rowsIndexes = indexesShemaInfo.Select(sqlFilterIndex);
          // If no STATISTICS row has this table and index name, the index is created. An index
          // that exists is not compared column by column.
          if (rowsIndexes.Length == 0)
          {
            log.LogMessage(Message.DbSchemaChange, "Missing index " + index.Name + ", create...", "", "CheckTableDefinition", null, -1);
            // Create index SQL
            using (FentevoCommand cmd = CreateCommand())
            {
              cmd.CommandText = Mapper.MakeSQLCreateIndex(table, "", index);
              cmd.CommandTimeout = extendedDatabaseTimeout;
              cmd.ExecuteNonQuery();
            }
          }
        }
      }
      else
      {
        // Create table SQL
        log.LogMessage(Message.DbSchemaChange, "Create table: " + table.GetTableName(), "", "CheckTableDefinition", null, -1);

        using (FentevoCommand cmd = CreateCommand())
        {
          // The mapper may return several statements, which run in order on one command, each with
          // the extended timeout.
          List<string> sql = Mapper.MakeSQLCreateTable(table, "");
          if (sql.Count > 0)
          {
            foreach (string s in sql)
            {
              cmd.CommandText = s;
              cmd.CommandTimeout = extendedDatabaseTimeout;
              cmd.ExecuteNonQuery();
            }
          }
        }
      }
    }

    void IDbHelper.PrepareParameter(ref DbParameter parameter)
    {
      base.PrepareParameter(ref parameter);
    }

    string IDbHelper.CreateMod(string a, string b)
    {
      return base.CreateMod(a, b);
    }

    int IDbHelper.ExecuteInsert(FentevoCommand command, Type domainType)
    {
      return base.ExecuteInsert(command, domainType);
    }
  }
}
