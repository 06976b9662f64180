/*
 * Database kinds with values 0 to 7, plus many alias spellings that resolve to those values.
 */
namespace Fentevo.FentevoLib.Definitions
{
    public enum SupportedDatabases
    {
        UnsupportedDialect = 0,
        SQLiteDialect = 1,
        MsSql2008Dialect = 2,
        Oracle10gDialect = 3,
        MySQLDialect = 4,
        MicrosoftSQLite = 5,
        /// <summary>
        /// FirebirdSmartData is 7, because 6 is taken by PostgreSql further down.
        /// </summary>
        FirebirdSmartData = 7,
        MariaDb = MySQLDialect,
        MicrosoftSQL = MsSql2008Dialect,
        MsSql = MsSql2008Dialect,
        MSSQL = MsSql2008Dialect,
        MSSQLSERVER = MsSql2008Dialect,
        MSSqlServer05 = MsSql2008Dialect,
        MySQL = MySQLDialect,
        MySql = MySQLDialect,
        MYSQL = MySQLDialect,
        Oracle = Oracle10gDialect,
        ORACLE = Oracle10gDialect,
        /// <summary>
        /// An enum member may refer to a member declared later, so Postgres and PostgreSQL both
        /// resolve to PostgreSql (6).
        /// </summary>
        Postgres = PostgreSql,
        PostgreSQL = PostgreSql,
        PostgreSql = 6,
        SQLite = SQLiteDialect,
        Sqlite = SQLiteDialect,
        SQLiteMobile = MicrosoftSQLite,
        SqlLight = SQLiteDialect,
        Xamarin = MicrosoftSQLite,
    }
}
