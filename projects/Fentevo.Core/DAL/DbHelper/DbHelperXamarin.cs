/*
 * Supplies the SQLite dialect to the shared database layer. The small getters fix the ':'
 * parameter prefix, the identifier quoting, the date and bool types and the isolation level. The
 * Create methods return SQL fragments that callers splice into larger queries. CheckSchema walks
 * the mapped tables through ReadColumns: it creates a table whole when no columns come back, and
 * otherwise adds each mapped column the table lacks, running every statement through Execute.
 */
using System.Data;
using System.Data.Common;
using Fentevo.DomainMapper;
using Fentevo.DomainMapper.ModelData;
using Microsoft.Data.Sqlite;

namespace Fentevo.DAL.DbHelper
{
  /// <summary>
  /// The SQLite helper of the mobile build, which DBManager creates itself instead of loading it
  /// from a file; the connection string is "Data Source=" and the database file. It speaks the same
  /// SQL as the SQLite helper; CheckSchema creates the missing tables and adds the missing columns.
  /// </summary>
  public class DbHelperXamarin : DbHelperBase<SqliteConnection>, IDbHelper
  {
    public char GetDbParamChar() => ':';
    public char GetIdentifierQuoteCharacter() => '"';
    public DbType GetDbDateType() => DbType.DateTime;
    public DbType GetDbBoolType() => DbType.Boolean;
    /// <summary>
    /// DomainInitializer passes this level to SplitSingleGroupToMultiple.
    /// </summary>
    public override System.Data.IsolationLevel GetDbIsolationLevel() => System.Data.IsolationLevel.Serializable;
    public override string GetLastInsertIdCommand() => "last_insert_rowid()";
    /// <summary>
    /// No version requirement applies, so any SQLite version is accepted.
    /// </summary>
    public bool CheckVersion() => true;

    public string AddOffsetLimitClauses(string sql, int limit, int offset)
    {
      // A limit or offset of zero or less adds no clause, so (10, 0) appends only " LIMIT 10".
      if (limit > 0) sql += " LIMIT " + limit;
      if (offset > 0) sql += " OFFSET " + offset;
      return sql;
    }

    /// <summary>Rewrites "@name" after a comparison into the ':' form, as the SQLite helper does.</summary>
    public string PrepareWhereClause(string sql)
    {
      // Only an '@' directly after an operator, or after exactly one space, is rewritten: "Id =
      // @id" becomes "Id = :id", but "Id =  @id" with two spaces stays unchanged.
      foreach (string op in new[] { "<=", ">=", "=", "<", ">" })
      {
        sql = sql.Replace(op + "@", op + ":").Replace(op + " @", op + " :");
      }
      return sql;
    }

    /// <summary>
    /// Casting to INTEGER drops the fraction towards zero, so 7.9 gives 7 and -7.9 gives -7.
    /// </summary>
    public string CreateTruncate(string number) => "CAST(" + number + " AS INTEGER)";
    /// <summary>
    /// Pads the year to four digits and starts from January 1 of it, then adds month−1 months and
    /// day−1 days; month 3, day 15 adds 2 months and 14 days and gives the 15th of March.
    /// </summary>
    public string CreateDate(string year, string month, string day) =>
      "date(printf('%04d-01-01', " + year + "), '+' || ((" + month + ") - 1) || ' months', '+' || ((" + day + ") - 1) || ' days')";
    public string CreateYear(string date) => "CAST(strftime('%Y', " + date + ") AS INTEGER)";
    /// <summary>
    /// strftime returns text such as '03'; the cast turns it into the number 3 so it can be
    /// compared as a number.
    /// </summary>
    public string CreateMonth(string date) => "CAST(strftime('%m', " + date + ") AS INTEGER)";
    public string CreateDay(string date) => "CAST(strftime('%d', " + date + ") AS INTEGER)";
    /// <summary>
    /// No parts gives an empty string rather than "()"; the parts are joined with SQLite's ||
    /// operator.
    /// </summary>
    public string CreateConcat(params string[] str) => str.Length == 0 ? "" : "(" + string.Join(" || ", str) + ")";

    public string CreateStringAggregation(string aggregationTableName, string aggregationColumnName, string identificationColumnName, string externalIdentification)
    {
      // A correlated subquery that yields the comma-joined values of the rows whose identification
      // column equals the outer expression.
      return " (SELECT GROUP_CONCAT(" + aggregationColumnName + ") FROM " + aggregationTableName
        + " WHERE " + identificationColumnName + " = " + externalIdentification + ")";
    }

    public void CheckSchema()
    {
      foreach (DbObjectData table in this.GetOrderedTables())
      {
        List<string> columns = this.ReadColumns(table.GetTableName());
        if (columns.Count == 0)
        {
          foreach (string sql in Mapper.MakeSQLCreateTable(table, ""))
            this.Execute(sql);
          continue;
        }

        foreach (PropertyData property in table.GetProperties().Values)
        {
          // Names are compared ignoring case; columns that already exist are never altered or
          // dropped.
          if (!columns.Contains(property.Column, StringComparer.OrdinalIgnoreCase))
            this.Execute("ALTER TABLE " + Mapper.GetFullTableName(table, "") + " ADD COLUMN " + Mapper.GetPropertyCreate(property));
        }
      }
    }

    public bool CheckColumn(string table, string column)
    {
      return this.ReadColumns(table).Contains(column, StringComparer.OrdinalIgnoreCase);
    }

    public bool CheckIndex(string table, string index)
    {
      using (FentevoCommand command = this.CreateCommand())
      {
        // Any count above zero means an index of this name exists on this table.
        command.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'index' AND tbl_name = :table AND name = :index";
        command.AddParameter("table", DbType.String, table);
        command.AddParameter("index", DbType.String, index);
        return Convert.ToInt32(command.ExecuteScalar()) > 0;
      }
    }

    private List<string> ReadColumns(string table)
    {
      var columns = new List<string>();
      using (FentevoCommand command = this.CreateCommand())
      {
        command.CommandText = "SELECT name FROM pragma_table_info(:table)";
        command.AddParameter("table", DbType.String, table);
        using (DbDataReader reader = command.ExecuteReader())
        {
          while (reader.Read())
            columns.Add(reader.GetString(0));
        }
      }
      return columns;
    }

    private void Execute(string sql)
    {
      using (FentevoCommand command = this.CreateCommand())
      {
        command.CommandText = sql;
        // Schema statements run with the extended timeout rather than the default one.
        command.CommandTimeout = this.extendedDatabaseTimeout;
        command.ExecuteNonQuery();
      }
    }
  }
}
