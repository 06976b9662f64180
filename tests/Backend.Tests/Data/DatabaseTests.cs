using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.Domain.Shared.Fifo;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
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

    /// <summary>
    /// The insert and update parameters and the read order of a map follow the entity's property order,
    /// from which Mapper builds the table's SQL: a timetable, a condition action, a sensor reading, a
    /// smart-control gate and a FIFO slot are stored and read back, each value from its own column.
    /// </summary>
    [Fact]
    public void EntitiesAreStoredAndReadBackColumnByColumn()
    {
        string folder = Directory.CreateTempSubdirectory("backend-data-").FullName;
        Environment.CurrentDirectory = AppContext.BaseDirectory;
        new DomainInitializer(WriteConfig(folder, "NHibernate.Dialect.SQLiteDialect", "Data Source=" + Path.Combine(folder, "Codeks.db")), null, "en", false, null);

        int timetableId = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.TA) { Name = "Flexi", CalendarId = 3, NoWOStatId = 4, AverageWorkObligation = 450, CoutLeaveByHours = true });
        Timetable timetable = TimetableMap.Select(timetableId);
        Assert.Equal((3, 4, 450, true), (timetable.CalendarId, timetable.NoWOStatId, timetable.AverageWorkObligation, timetable.CoutLeaveByHours));

        var action = new ConditionAction { ConditionId = 5, ConditionResult = false, NewEventId = 6, AccessFunction = 7, MacroId = 8 };
        ConditionsRepository.Create(action);
        ConditionAction readAction = ConditionActionMap.Select(action.Id);
        Assert.Equal((5, false, 6, 7, 8), (readAction.ConditionId, readAction.ConditionResult, readAction.NewEventId, readAction.AccessFunction, readAction.MacroId));

        // the rows the reading, the gate and the slot refer to
        var place = new Place { Name = "Store" };
        PlacesRepository.UpdatePlace(place);
        int variable = FentevoObjectCollection<SmartVariable>.Save(new SmartVariable { Name = "Temperature" });
        int control = FentevoObjectCollection<SmartDeviceControl>.Save(new SmartDeviceControl { Name = "Heating", PlaceId = place.Id });
        int user = UsersRepository.Add(new User { Firstname = "Ana", Lastname = "Novak" });

        var reading = new SensorData { ConnectedPlaceId = place.Id, Timestamp = new DateTime(2026, 3, 2, 8, 0, 0), Value = 21.5f, IsInterval = true, IntervalEnd = new DateTime(2026, 3, 2, 9, 0, 0), VariableId = variable };
        SensorData readReading = SensorDataMap.Select(SensorDataMap.Insert(reading));
        Assert.Equal((true, reading.IntervalEnd, variable), (readReading.IsInterval, readReading.IntervalEnd, readReading.VariableId));

        var gate = new SmartControlIoPlace { SmartDeviceControlId = control, PlaceId = place.Id, ConnectionType = SmartControlIoPlace.GateTypes.Output, GateNumber = 3 };
        SmartControlIoPlace readGate = SmartControlIoPlaceMap.Select(SmartControlIoPlaceRepository.Add(gate));
        Assert.Equal((SmartControlIoPlace.GateTypes.Output, 3), (readGate.ConnectionType, readGate.GateNumber));

        var slot = new SlotData { PlaceId = place.Id, Status = FifoSlotStatuses.Issued, LastUserId = user, LastChange = new DateTime(2026, 3, 2, 10, 0, 0) };
        SlotData readSlot = SlotDataMap.Select(FentevoObjectCollection<SlotData>.Save(slot));
        Assert.Equal((FifoSlotStatuses.Issued, (int?)user, slot.LastChange), (readSlot.Status, readSlot.LastUserId, readSlot.LastChange));
    }

    /// <summary>
    /// A page from an offset with no limit holds every row after the offset.
    /// </summary>
    [Fact]
    public void SensorReadingsArePagedFromAnOffsetWithoutALimit()
    {
        string folder = Directory.CreateTempSubdirectory("backend-data-").FullName;
        Environment.CurrentDirectory = AppContext.BaseDirectory;
        new DomainInitializer(WriteConfig(folder, "NHibernate.Dialect.SQLiteDialect", "Data Source=" + Path.Combine(folder, "Codeks.db")), null, "en", false, null);

        var place = new Place { Name = "Store" };
        PlacesRepository.UpdatePlace(place);
        int variable = FentevoObjectCollection<SmartVariable>.Save(new SmartVariable { Name = "Temperature" });
        for (int i = 0; i < 3; i++)
            SensorDataMap.Insert(new SensorData { ConnectedPlaceId = place.Id, Timestamp = new DateTime(2026, 3, 2, 8 + i, 0, 0), Value = 20 + i, VariableId = variable });

        Assert.Equal(new[] { 21f, 22f }, SensorDataMap.SlicedSelectAllWhere("ORDER BY Timestamp", null, 0, 1).Select(r => r.Value));
    }

    /// <summary>
    /// A sensor's next reading that barely differs from its last one extends that record to an
    /// interval instead of adding a row.
    /// </summary>
    [Fact]
    public void ANearlyEqualSensorReadingExtendsTheLastRecord()
    {
        string folder = Directory.CreateTempSubdirectory("backend-data-").FullName;
        Environment.CurrentDirectory = AppContext.BaseDirectory;
        new DomainInitializer(WriteConfig(folder, "NHibernate.Dialect.SQLiteDialect", "Data Source=" + Path.Combine(folder, "Codeks.db")), null, "en", false, null);

        var place = new Place { Name = "Store" };
        PlacesRepository.UpdatePlace(place);
        int variable = FentevoObjectCollection<SmartVariable>.Save(new SmartVariable { Name = "Temperature" });
        SensorDataRepository.SaveMeasurement(PelmeRia.MeasuringQuantities.TEMPERATURE, new DateTime(2026, 3, 3, 8, 0, 0), 21.5f, place.Id, variable);
        SensorDataRepository.SaveMeasurement(PelmeRia.MeasuringQuantities.TEMPERATURE, new DateTime(2026, 3, 3, 8, 5, 0), 21.52f, place.Id, variable);

        SensorData reading = Assert.Single(SensorDataRepository.GetData(PelmeRia.MeasuringQuantities.TEMPERATURE, place.Id, new DateTime(2026, 3, 3), new DateTime(2026, 3, 4)));
        Assert.Equal((true, new DateTime(2026, 3, 3, 8, 5, 0)), (reading.IsInterval, reading.IntervalEnd));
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

    /// <summary>
    /// A transaction whose database can't be opened ends the scope it began, so the thread's later
    /// commands don't run inside it.
    /// </summary>
    [Fact]
    public void ATransactionThatCannotOpenItsDatabaseLeavesNoScopeBehind()
    {
        Fentevo.DAL.IDbHelper helper = new Fentevo.DAL.DbHelper.DbHelperSQLite();
        helper.Initialize("Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "Codeks.db"), 30, 30, new());

        Assert.ThrowsAny<Exception>(() => helper.BeginTransaction());
        Assert.Null(System.Transactions.Transaction.Current);
    }

    /// <summary>
    /// Two maps built on DbObjectMapBase each keep the table and SQL that SetSQLs gave them.
    /// </summary>
    [Fact]
    public void TwoMapsOnTheBaseMapKeepTheirOwnTable()
    {
        var users = new NamedMap("Users");
        var places = new NamedMap("Places");

        Assert.Equal(("Users", "Places"), (users.Table, places.Table));
    }

    private class NamedMap : Fentevo.DAL.DbObjectMapBase
    {
        public NamedMap(string table) { SetSQLs("", "", "", "", table); }
        public string Table => TableName;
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
