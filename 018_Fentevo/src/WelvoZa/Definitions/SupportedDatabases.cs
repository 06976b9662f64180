namespace Fentevo.WelvoZa.Definitions
{
    public enum SupportedDatabases
    {
        /// <summary>
        /// The numeric values are likely stored or exchanged, so existing members must keep their
        /// numbers. Zero means no supported dialect.
        /// </summary>
        UnsupportedDialect = 0,
        SQLiteDialect = 1,
        MsSql2008Dialect = 2,
        Oracle10gDialect = 3,
        MySQLDialect = 4,
        MicrosoftSQLite = 5
    }
}
