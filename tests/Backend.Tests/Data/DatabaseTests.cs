using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using MySqlConnector;
using Xunit;

namespace Backend.Tests.Data;

/// <summary>
/// DomainInitializer opens the database that a Database.config names and creates the schema from the
/// domain maps, as every program does at its start. DBManager and the collections keep their state in
/// statics, so these tests run one after the other.
/// </summary>
[Collection("Database")]
public class DatabaseTests
{
    [Fact]
    public void SQLiteDatabaseIsCreatedFromAnEmptyFolderAndADomainObjectReadsBack()
    {
        string folder = Directory.CreateTempSubdirectory("backend-data-").FullName;
        string database = Path.Combine(folder, "Codeks.db");

        InitializeAndWriteAndReadBack(WriteConfig(folder, "NHibernate.Dialect.SQLiteDialect", "Data Source=" + database));

        Assert.True(File.Exists(database));
    }

    /// <summary>
    /// Runs where BACKEND_TEST_MARIADB holds a connection string to a MariaDB server without a database
    /// (e.g. "Server=127.0.0.1;User ID=root;Password=..."; .ci/run starts one); a fresh database is made for it.
    /// </summary>
    [Fact]
    public void MariaDbDatabaseIsCreatedEmptyAndADomainObjectReadsBack()
    {
        string server = Environment.GetEnvironmentVariable("BACKEND_TEST_MARIADB");
        if (string.IsNullOrEmpty(server))
            return;

        string name = "backend_test_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        Execute(server, "CREATE DATABASE " + name);
        try
        {
            string folder = Directory.CreateTempSubdirectory("backend-data-").FullName;
            var connection = new MySqlConnectionStringBuilder(server) { Database = name };
            InitializeAndWriteAndReadBack(WriteConfig(folder, "NHibernate.Dialect.MySQLDialect", connection.ConnectionString));
        }
        finally
        {
            Execute(server, "DROP DATABASE " + name);
        }
    }

    private static void InitializeAndWriteAndReadBack(string config)
    {
        // DBManager loads the helper assembly from the working directory, where the programs keep it.
        Environment.CurrentDirectory = AppContext.BaseDirectory;

        new DomainInitializer(config, null, "en", false, null);

        // the settings DomainInitializer seeds are in the new database
        Assert.NotEmpty(SettingMap.SelectAll(false));

        var department = new Department { Name = "Data layer test", Code = "DLT" };
        int id = FentevoObjectCollection<Department>.Save(department);

        Department read = DepartmentMap.Select(id);
        Assert.Equal("Data layer test", read.Name);
        Assert.Equal("DLT", read.Code);
    }

    private static string WriteConfig(string folder, string dialect, string connectionString)
    {
        string config = Path.Combine(folder, "Database.config");
        File.WriteAllText(config, $"""
            <?xml version="1.0" encoding="utf-8"?>
            <configuration>
              <activerecord>
                <config>
                  <add key="dialect" value="{dialect}" />
                  <add key="connection.connection_string" value="{connectionString}" />
                </config>
              </activerecord>
            </configuration>
            """);
        return config;
    }

    private static void Execute(string connectionString, string sql)
    {
        using var connection = new MySqlConnection(connectionString);
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }
}
