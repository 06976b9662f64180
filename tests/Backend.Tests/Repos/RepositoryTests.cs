/*
 * Runs repositories, maps, the hardware data collector, reports, a table export and a statistics
 * formula calculator against a real SQLite database. Every test but the formula one calls
 * OpenDatabase first, which points the static data layer at a brand-new database file, so no rows
 * carry over from one test to the next. Tests that save timetables or hardware, or build some
 * reports, call CodeksConfigManager.Configure only after the database is open. Each test builds
 * its own rows through the repository calls and reads them back through the maps, collections or
 * generated files. Reports and exports are checked by opening the written file from the configured
 * output folder.
 */
using Fentevo.Application.Exports;
using Fentevo.Application.Managers;
using Fentevo.Application.Reports;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Crm;
using Fentevo.Application.Services;
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using PelmeRia;
using Xunit;

namespace Backend.Tests.Repos;

/// <summary>
/// Repositories, one report and one export over a fresh SQLite database, opened by DomainInitializer
/// as the programs open it. DBManager and the collections keep their state in statics, so these
/// tests share the "Database" collection with the data layer's.
/// </summary>
[Collection("Database")]
public class RepositoryTests
{
    /// <summary>
    /// Writes a configuration that names the SQLite dialect and a database file inside a new
    /// temporary folder, then lets DomainInitializer open that database. Later repository calls
    /// reach it through static state. The new folder on each call is what gives every test an empty
    /// database. Tests that need settings call Configure after this returns.
    /// </summary>
    internal static void OpenDatabase()
    {
        // CreateTempSubdirectory makes a uniquely named folder on each call, so two calls never
        // share a database file.
        string folder = Directory.CreateTempSubdirectory("backend-repos-").FullName;
        string config = Path.Combine(folder, "Database.config");
        // The only value interpolated into the raw string is the data source path. The rest of the
        // configuration is fixed text.
        File.WriteAllText(config, $"""
            <?xml version="1.0" encoding="utf-8"?>
            <configuration>
              <activerecord>
                <config>
                  <add key="dialect" value="NHibernate.Dialect.SQLiteDialect" />
                  <add key="connection.connection_string" value="Data Source={Path.Combine(folder, "Codeks.db")}" />
                </config>
              </activerecord>
            </configuration>
            """);
        // DBManager loads the helper assembly from the working directory, where the programs keep it.
        Environment.CurrentDirectory = AppContext.BaseDirectory;
        // The instance is not kept: the constructor is run only for its effect on the static data
        // layer.
        new DomainInitializer(config, null, "en", false, null);
    }

    /// <summary>
    /// Assigns the id returned by Add back to the object, so callers can look the user up through
    /// UserMap and the repositories.
    /// </summary>
    private static User AddUser(string first, string last, string card)
    {
        var user = new User { Firstname = first, Lastname = last, Card = card };
        user.Id = UsersRepository.Add(user);
        return user;
    }

    /// <summary>
    /// Round-trips a user, a place and an access group through both their repository and their map.
    /// It then checks that the last time-attendance event is picked by time and not by insertion
    /// order.
    /// </summary>
    [Fact]
    public void UsersPlacesAccessGroupsAndTAEventsRoundTrip()
    {
        OpenDatabase();

        var user = AddUser("Ana", "Novak", "100200");
        Assert.Equal("Novak", UserMap.Select(user.Id).Lastname);
        Assert.Equal("100200", UsersRepository.GetUser(user.Id).Card);

        var place = new Place { Name = "Main entrance", isTimeAttendance = true };
        // With Id still 0, UpdatePlace inserts the place and fills in its Id. The assertion below
        // depends on this.
        PlacesRepository.UpdatePlace(place);
        Assert.True(place.Id > 0);
        Assert.Equal("Main entrance", PlacesRepository.GetPlace(place.Id).Name);

        var group = AccessGroupsRepository.Add("Office staff", AccessCollectionType.Advanced, 0, 0);
        Assert.Equal("Office staff", AccessGroupsRepository.Get(group.Id).Name);
        Assert.Equal("Office staff", AccessesCollectionMap.Select(group.Id).Name);

        // the entry event counts for time attendance, as an administrator marks it in the event-type list
        var entry = EventTypesRepository.GetAll().Single(e => e.Code == EventNumbers.Entry);
        // Every argument echoes the stored value except the one in the time-attendance position,
        // which becomes true. This has to happen before the events below are queried.
        EventTypesRepository.Update(entry.Id, entry.Name, entry.Code, entry.ShowOnMap, entry.ShowNotification, entry.MacroId, entry.FuncGroupId, entry.RecordLevel, entry.Sound, entry.EmailRecipients, true, entry.ShowInMonitor);

        // Two entry events on the same day, at 07:55 and 16:05. Asking at 12:00 must return the
        // 07:55 one, because the 16:05 one lies after the asked time.
        var arrival = new HardwareEvent { UserId = user.Id, PlaceId = place.Id, EventId = EventNumbers.Entry, EventTime = new DateTime(2026, 3, 2, 7, 55, 0) };
        HardwareEventMap.Insert(arrival);
        var later = new HardwareEvent { UserId = user.Id, PlaceId = place.Id, EventId = EventNumbers.Entry, EventTime = new DateTime(2026, 3, 2, 16, 5, 0) };
        HardwareEventMap.Insert(later);

        // the newest TA event at or before the asked time
        var found = HardwareEventsRepository.GetLastTAEvent(user.Id, new DateTime(2026, 3, 2, 12, 0, 0));
        // Insert fills in arrival.Id, so the ids can be compared directly.
        Assert.Equal(arrival.Id, found.Id);
        Assert.Equal(place.Id, found.PlaceId);
    }

    /// <summary>
    /// A deleted user's names are replaced in the database, so later runs pass the user by.
    /// </summary>
    [Fact]
    public void ADeletedUserIsAnonymizedInTheDatabase()
    {
        // Delete alone is not enough: the names change only once AnonymizeDeletedUsers runs. The
        // lastname then becomes "User_" plus the id, for example "User_5" for id 5.
        OpenDatabase();
        var user = AddUser("Ana", "Novak", "100300");
        UsersRepository.Delete(user.Id);

        UsersRepository.AnonymizeDeletedUsers();

        Assert.Equal("User_" + user.Id, UserMap.Select(user.Id).Lastname);
    }

    /// <summary>
    /// An access interval, the only kind an access-control timetable takes, is one the hardware gets:
    /// it is created in the timetable with its door function and macro kept.
    /// </summary>
    [Fact]
    public void AnAccessIntervalIsCreatedInAnAccessTimetable()
    {
        OpenDatabase();
        // Configure runs after the database is open, as in every test here that saves timetables.
        CodeksConfigManager.Configure();
        int timetableId = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.AC) { Name = "Doors" });

        // Action and MacroId get values other than zero, so the read-back below shows that they
        // were stored rather than defaulted.
        var interval = new Interval { Type = IntervalTypes.Access, Name = "Office hours", StartMin = 420, StopMin = 1020, Action = 1, MacroId = 2 };
        int id = TimetablesRepository.CreateInterval(timetableId, interval);

        Interval read = IntervalMap.Select(id);
        // A single tuple comparison checks the type, the door function and the macro together.
        Assert.Equal((IntervalTypes.Access, 1, 2), (read.Type, read.Action, read.MacroId));
        Assert.True(TimetablesRepository.IsIntervalInTimetable(timetableId, read));
    }

    /// <summary>
    /// A duplicated timetable holds its own copies of the source's intervals, in the same order,
    /// and the source keeps its own.
    /// </summary>
    [Fact]
    public void ADuplicatedTimetableHoldsCopiesOfItsIntervals()
    {
        OpenDatabase();
        CodeksConfigManager.Configure();
        int timetableId = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.AC) { Name = "Doors" });
        // The two intervals are created in order, so the source timetable holds them at positions
        // 1 and 2.
        int morning = TimetablesRepository.CreateInterval(timetableId, new Interval { Type = IntervalTypes.Access, Name = "Morning", StartMin = 420, StopMin = 720, Action = 1 });
        int afternoon = TimetablesRepository.CreateInterval(timetableId, new Interval { Type = IntervalTypes.Access, Name = "Afternoon", StartMin = 780, StopMin = 1020, Action = 1 });

        // Duplicate takes the loaded Timetable object and returns the id of the new one.
        int copyId = TimetablesRepository.Duplicate(TimetablesRepository.Get(timetableId));

        var copied = FentevoObjectCollection<Timetable>.Get(copyId).Intervals;
        Assert.Equal(new[] { "Morning", "Afternoon" }, copied.Select(i => i.Name));
        // Positions are read from the timetable-interval links of the copy and must start again at
        // 1.
        Assert.Equal(new[] { 1, 2 }, TimetablesRepository.GetIntervalsForTimetable(copyId).Select(t => t.Position));
        // New ids on every copied interval show that the copy did not just re-link the source's
        // intervals.
        Assert.DoesNotContain(copied, i => i.Id == morning || i.Id == afternoon);
        // The source still lists its original ids, in creation order.
        Assert.Equal(new[] { morning, afternoon }, FentevoObjectCollection<Timetable>.Get(timetableId).Intervals.Select(i => i.Id));
    }

    /// <summary>
    /// A user interval, the one the collector builds for a user's own access (as in the tables
    /// DrameLio sends), goes to the controller with the user-interval button.
    /// </summary>
    [Fact]
    public void AUserIntervalIsSentToTheController()
    {
        OpenDatabase();

        // Only Action is set, and the controller is a blank one. Single asserts that the
        // conversion yields exactly one interval to send.
        var sent = new Fentevo.Application.Services.CollectedInterval { Action = 1 }.ConvertToPelmeRiaTimeInterval(new Controller()).Single();

        Assert.False(sent.DoNotSend);
        Assert.Equal(255, sent.Button);
    }

    /// <summary>
    /// The hardware gets a recurring holiday stored on 29 February in leap years only; in other
    /// years the holiday list still holds the other holidays.
    /// </summary>
    [Fact]
    public void ARecurringLeapDayHolidayLeavesTheHardwareHolidayListWhole()
    {
        OpenDatabase();
        // Both holidays are recurring and stored in a leap year: one on the leap day, one in late
        // December.
        HolidayRepository.Add(new DateTime(2024, 2, 29), "Leap day", true);
        HolidayRepository.Add(new DateTime(2024, 12, 25), "Christmas", true);

        // Asked from early in a year whose following February has no leap day, the list holds only
        // that year's December holiday. The leap-day entry is dropped rather than moved to another
        // day.
        Assert.Equal(new[] { new DateTime(2025, 12, 25) }, HolidayRepository.GetCurrentForHardware(new DateTime(2025, 1, 10), 0));
        // Asked from a year before a leap year, the list reaches into the next year and picks up
        // its real 29 February after the December holiday.
        Assert.Equal(new[] { new DateTime(2027, 12, 25), new DateTime(2028, 2, 29) }, HolidayRepository.GetCurrentForHardware(new DateTime(2027, 3, 10), 0));
    }

    /// <summary>
    /// A hotel guest whose room group opens the room without a timetable and the pool with one is
    /// collected for the controller of both doors, with the guest's card and stay.
    /// </summary>
    [Fact]
    public void AHotelGuestWithATimedAndAnUntimedAccessIsCollected()
    {
        OpenDatabase();
        CodeksConfigManager.Configure();
        // A communication line, a controller on it and one reader per place are needed, because
        // the collector works controller by controller.
        var line = HardwareRepository.AddCommunicationLine("Hotel line", CommType.TcpIp);
        var controller = HardwareRepository.AddController(line.Id, "Hotel doors", ControllerType.Focus);
        var group = AccessGroupsRepository.Add("Room 7 guests", AccessCollectionType.Standard);
        // A Standard group comes with exactly one access revision. The accesses below must
        // reference it.
        int revisionId = AccessRevisionsRepository.GetByGroupId(group.Id).Single().Id;
        int timetableId = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.AC) { Name = "Pool hours" });
        TimetablesRepository.CreateInterval(timetableId, new Interval { Type = IntervalTypes.Access, Name = "Day", StartMin = 420, StopMin = 1260, Action = 1 });
        var places = new List<Place>();
        // A timetable id of 0 leaves the room access without a timetable, while the pool uses the
        // timetable created above.
        foreach (var (name, timetable) in new[] { ("Room 7", 0), ("Pool", timetableId) })
        {
            var place = new Place { Name = name, Type = PlaceTypes.Passage };
            PlacesRepository.UpdatePlace(place);
            // places.Count + 1 gives the readers the numbers 1 and 2, so the two doors get
            // separate readers on the same controller.
            PlacesRepository.UpdateReaders(place.Id, HardwareRepository.AddReader(controller.Id, ReaderType.R1D, name, places.Count + 1).Id);
            AccessGroupsRepository.AddAccess(new Access { AccessRevisionId = revisionId, AccessGroup = group.Id, PlaceId = place.Id, Timetable = timetable, Action = 1 });
            places.Add(place);
        }
        var room = new HotelRoom { Name = "7", PlaceId = places[0].Id, Description = "" };
        FentevoObjectCollection<HotelRoom>.Save(room);
        FentevoObjectCollection<HotelRoomAccessGroups>.Save(new HotelRoomAccessGroups { HotelRoomId = room.Id, AccessGroupId = group.Id });
        // The stay runs from an hour ago to two days ahead, so it covers the moment passed to the
        // collector below.
        var guest = new ActiveVisitor { Firstname = "Ana", Lastname = "Novak", VisitorType = ActiveVisitorType.HotelGuest, PresentStatus = true, GuestRoomId = room.Id, TimeIn = DateTime.Now.AddHours(-1), TimeOut = DateTime.Now.AddDays(2) };
        ActiveVisitorMap.Insert(guest);
        // The guest's card is stored only as an additional card, not on the visitor row.
        ActiveVisitorsAdditionalCardsMap.Insert(new ActiveVisitorsAdditionalCards { ActiveVisitorId = guest.Id, Card = "700100", CardType = GuestCardTypes.Card });

        var collector = new HardwareDataCollector();
        collector.CollectHardwareDataForPlaces(new List<Controller> { HardwareRepository.GetController(controller.Id) }, DateTime.Now, false);

        // Users holds one entry for the single controller. Among its users exactly one must carry
        // the guest's card.
        var collected = Assert.Single(collector.Users.Single().Value, u => u.Card == "700100");
        Assert.True(collected.RequiresValidation);
        // One validity interval, ending when the stay ends, shows that the timed and untimed
        // accesses did not produce separate validity windows.
        Assert.Equal(guest.TimeOut, Assert.Single(collected.ValidityIntervals).SeasonEndDate);
    }

    /// <summary>
    /// An employee's additional keypad card is collected for the controller as a keypad PIN entry.
    /// </summary>
    [Fact]
    public void AnAdditionalKeypadCardIsCollectedAsAKeypadPin()
    {
        OpenDatabase();
        CodeksConfigManager.Configure();
        var line = HardwareRepository.AddCommunicationLine("Office line", CommType.TcpIp);
        var controller = HardwareRepository.AddController(line.Id, "Office doors", ControllerType.Focus);
        var group = AccessGroupsRepository.Add("Office staff", AccessCollectionType.Standard);
        var place = new Place { Name = "Office", Type = PlaceTypes.Passage };
        PlacesRepository.UpdatePlace(place);
        PlacesRepository.UpdateReaders(place.Id, HardwareRepository.AddReader(controller.Id, ReaderType.R1D, "Office", 1).Id);
        AccessGroupsRepository.AddAccess(new Access { AccessRevisionId = AccessRevisionsRepository.GetByGroupId(group.Id).Single().Id, AccessGroup = group.Id, PlaceId = place.Id, Action = 1 });
        // The keypad card is a separate active user card with its own new reference id, and
        // UseKeypad set.
        var keypad = new UserCard { Card = "4711", UseKeypad = true, Status = UserCardStatus.Active, UserReferenceId = CodeksConfigManager.GetNewUserReferenceId() };
        // This overload of Add takes the group memberships and the extra cards along with the
        // user's main card.
        UsersRepository.Add(new User { Firstname = "Ana", Lastname = "Novak", Card = "100200", CardType = UserCardType.UserCard }, new List<int> { group.Id }, cards: new List<UserCard> { keypad });

        var collector = new HardwareDataCollector();
        collector.CollectHardwareDataForPlaces(new List<Controller> { HardwareRepository.GetController(controller.Id) }, DateTime.Now, false);

        // The keypad card must come out with the keypad PIN id type, not as a card.
        Assert.Equal(UserIDType.KeypadPIN, Assert.Single(collector.Users.Single().Value, u => u.Card == "4711").IDType);
    }

    /// <summary>
    /// The users list shows the card types its filters ask for, each row coloured by its card type.
    /// </summary>
    [Fact]
    public void UsersListFiltersAndColoursByCardType()
    {
        OpenDatabase();
        int employee = UsersRepository.Add(new User { Firstname = "Ana", Lastname = "Novak", Card = "100200", CardType = UserCardType.UserCard });
        int visitorCard = UsersRepository.Add(new User { Firstname = "Visitor", Lastname = "Card 1", Card = "900001", CardType = UserCardType.FrontDeskVisitorCard });
        UsersRepository.Add(new User { Firstname = "Guest", Lastname = "Room 7", Card = "700007", CardType = UserCardType.HotelGuestCard });

        // The hotel guest filter is left out, so the third user must not appear in the rows.
        var filters = new Dictionary<string, string> { ["showUserCards"] = "true", ["showFrontDeskVisitorCards"] = "true" };
        int count = 0;
        // The count is passed by ref and the rows come back through out, so both are declared
        // first.
        UsersRepository.PagedGetUsers(0, 10, 0, "", false, filters, new List<int> { 0 }, 0, out MinimalUser[] rows, ref count);

        // The rows are ordered by id so the comparison does not depend on the order the query
        // returns. Each row's class must match its card type.
        Assert.Equal(new[] { (employee, "acUser"), (visitorCard, "fdVisitor") }, rows.Select(r => (Convert.ToInt32(r.Id), r.DT_RowClass)).OrderBy(r => r.Item1));
    }

    /// <summary>
    /// Builds a three-level department chain. It checks the derived paths, a case-insensitive path
    /// lookup, the subtree, the root, refused deletion and renaming that spreads down the tree.
    /// </summary>
    [Fact]
    public void DepartmentTreeGivesFullNamesSubDepartmentsAndRoot()
    {
        OpenDatabase();

        int top = DepartmentsRepository.Add("Production", "P", 0, 0, 0, DepartmentType.ORGANIZATION_UNIT, 0, false, false, 0);
        int middle = DepartmentsRepository.Add("Assembly", "PA", 0, 0, 0, DepartmentType.ORGANIZATION_UNIT, top, false, false, 0);
        int bottom = DepartmentsRepository.Add("Line 1", "PA1", 0, 0, 0, DepartmentType.ORGANIZATION_UNIT, middle, false, false, 0);

        // FullName joins the names from the root down with backslashes.
        Assert.Equal("Production\\Assembly\\Line 1", DepartmentMap.Select(bottom).FullName);
        // The lowercase path still finds the department, so the lookup ignores case.
        Assert.Equal(bottom, DepartmentsRepository.GetDepartmentByFullName("production\\assembly\\line 1").Id);
        // The subtree of the top department includes the top department itself, which makes three
        // ids.
        Assert.Equal(new[] { top, middle, bottom }, DepartmentsRepository.GetAllSubDepartments(top).Select(d => d.Id).OrderBy(i => i));
        Assert.Equal(top, DepartmentsRepository.GetDepartmentRootNode(bottom).Id);

        // a department with sub-departments stays
        Assert.False(DepartmentsRepository.Delete(middle));

        // renaming the top one renames the paths below it
        var production = DepartmentsRepository.Get(top);
        production.Name = "Manufacturing";
        // The second argument is true here, and the child's stored path is rewritten with the new
        // top name.
        DepartmentsRepository.Update(production, true);
        Assert.Equal("Manufacturing\\Assembly\\Line 1", DepartmentMap.Select(bottom).FullName);
    }

    /// <summary>
    /// The contact without a phone is saved first, so the lookup must skip contacts whose phone is
    /// empty and still find the right one.
    /// </summary>
    [Fact]
    public void APartnerContactIsFoundByPhoneWhileOtherContactsHaveNone()
    {
        OpenDatabase();

        int partner = PartnersRepository.Save(new Partner { FullName = "Acme" });
        PartnerContactsRepository.Save(new PartnerContact { PartnerId = partner, FirstName = "Eva" });
        int jan = PartnerContactsRepository.Save(new PartnerContact { PartnerId = partner, FirstName = "Jan", Phone = "+38640111222" });

        Assert.Equal(jan, PartnerContactsRepository.GetPartnerContactByPhoneNumber("+38640111222").Id);
    }

    /// <summary>
    /// Covers both login forms for an administrator, and shows that a masked password on edit
    /// leaves the stored hash as it is.
    /// </summary>
    [Fact]
    public void AdministratorLogsInWithPlainAndWithEncryptedPassword()
    {
        OpenDatabase();

        // stored as the REST services hand it to Add: hashed
        var admin = new Administrator { Name = "Iva", Lastname = "Kos", Username = "ikos", Password = Fentevo.FentevoLib.Utils.Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + "ikos" + "secret") };
        int id = AdminsRepository.Add(admin);
        string stored = AdministratorMap.Select(id).Password;

        // An uppercase username still logs in, and the plain password is hashed the same way
        // before it is compared.
        Assert.Equal(id, AdminsRepository.Login("IKOS", "secret", null, null)?.Id);
        Assert.Null(AdminsRepository.Login("ikos", "wrong", null, null));

        // encrypted path: the client sends SHA-256(clientId + serverId + stored hash)
        string sent = Fentevo.FentevoLib.Utils.Hashing.SHA256Hash("client-1" + "server-1" + stored);
        Assert.Equal(id, AdminsRepository.Login("ikos", sent, "client-1", "server-1")?.Id);
        Assert.Null(AdminsRepository.Login("ikos", "secret", "client-1", "server-1"));

        // an edit that sends the masked password keeps the stored hash
        var edited = AdminsRepository.Get(id);
        edited.Password = "******";
        // CheckPassword takes the administrator by ref and puts the stored hash back in place of
        // the mask.
        AdminsRepository.CheckPassword(ref edited);
        Assert.Equal(stored, edited.Password);
    }

    [Fact]
    public void CardsIssueReportWritesTheUsersIntoTheSpreadsheet()
    {
        OpenDatabase();
        var users = new List<User> { AddUser("Ana", "Novak", "100200"), AddUser("Ivo", "Horvat", "300400") };
        // The output folder is created before the report is generated.
        Directory.CreateDirectory(CodeksConfigManager.GeneratedReportsDirectory);

        // GenerateReport returns only the file name. The file lies in GeneratedReportsDirectory.
        string fileName = new CardsIssueReport(new ReportCreatorInfo("en")).GenerateReport(users, 0, FileFormat.xlsx);

        var sheet = GemBox.Spreadsheet.ExcelFile.Load(Path.Combine(CodeksConfigManager.GeneratedReportsDirectory, fileName)).Worksheets[0];
        var texts = sheet.Cells.Select(c => c.StringValue).ToList();
        // The names are matched as substrings, since a cell may hold more than the last name. The
        // card number must fill a cell exactly.
        Assert.Contains(texts, t => t.Contains("Novak"));
        Assert.Contains(texts, t => t.Contains("Horvat"));
        Assert.Contains("300400", texts);
    }

    /// <summary>
    /// Two groups that have no accesses at all must still get their own rows in the report.
    /// </summary>
    [Fact]
    public void GroupAccessesReportListsGroupsWithoutAccesses()
    {
        OpenDatabase();
        CodeksConfigManager.Configure(false);
        Directory.CreateDirectory(CodeksConfigManager.GeneratedReportsDirectory);
        AccessGroupsRepository.Add("Cleaners", AccessCollectionType.Advanced, 0, 0);
        AccessGroupsRepository.Add("Drivers", AccessCollectionType.Advanced, 0, 0);

        // Both period bounds are today and the filter is null, so only the two empty groups
        // created above set the expected content.
        string fileName = new GroupAccessesReport(new ReportCreatorInfo("en")).GenerateReport(DateTime.Today, DateTime.Today, null, FileFormat.xlsx);

        var sheet = GemBox.Spreadsheet.ExcelFile.Load(Path.Combine(CodeksConfigManager.GeneratedReportsDirectory, fileName)).Worksheets[0];
        var texts = sheet.Cells.Select(c => c.StringValue).ToList();
        Assert.Contains("Cleaners", texts);
        Assert.Contains("Drivers", texts);
    }

    [Fact]
    public void AReportThatCannotBeSavedGivesNoFileName()
    {
        OpenDatabase();
        CodeksConfigManager.Configure(false);
        Directory.CreateDirectory(CodeksConfigManager.GeneratedReportsDirectory);
        // a file stands where the creator's report folder goes, so the report cannot be saved
        string folder = "blocked-" + Guid.NewGuid().ToString("N");
        File.WriteAllText(Path.Combine(CodeksConfigManager.GeneratedReportsDirectory, folder), "");

        // The failure shows up as a null file name rather than an exception.
        Assert.Null(new HardwareListReport(new ReportCreatorInfo("en", null, folder, false, true)).GenerateReport(FileFormat.xlsx));
    }

    [Fact]
    public void TableExportWritesTheUsersTable()
    {
        OpenDatabase();
        AddUser("Ana", "Novak", "100200");
        Directory.CreateDirectory(CodeksConfigManager.GeneratedExportsDirectory);

        // Generate takes table names and returns the name of the file written in
        // GeneratedExportsDirectory.
        string fileName = new TableExport().Generate(new List<string> { "Users" });

        string xml = File.ReadAllText(Path.Combine(CodeksConfigManager.GeneratedExportsDirectory, fileName));
        Assert.Contains("Novak", xml);
        Assert.Contains("100200", xml);
    }

    /// <summary>
    /// Two events whose only difference is their user token. Passing both tokens must return both,
    /// not just the match for the first token.
    /// </summary>
    [Fact]
    public void EventsAreFoundForEachOfSeveralUserTokens()
    {
        OpenDatabase();
        var place = new Place { Name = "Main entrance" };
        PlacesRepository.UpdatePlace(place);
        HardwareEventMap.Insert(new HardwareEvent { PlaceId = place.Id, EventId = EventNumbers.Entry, EventTime = new DateTime(2026, 3, 2, 8, 0, 0), UserToken = "token-a" });
        HardwareEventMap.Insert(new HardwareEvent { PlaceId = place.Id, EventId = EventNumbers.Entry, EventTime = new DateTime(2026, 3, 2, 9, 0, 0), UserToken = "token-b" });

        int count = 0;
        var found = HardwareEventsRepository.FindEvents(new DateTime(2026, 3, 1), new DateTime(2026, 3, 3), null, null, null, null, null, ref count, 0, 0,
            UserTokens: new List<string> { "token-a", "token-b" });

        Assert.Equal(2, found.Count);
    }

    /// <summary>
    /// Three events for one user at 08:00, 09:00 and 10:00. A limit of 2 must return the first two,
    /// in order.
    /// </summary>
    [Fact]
    public void TheRestOfTheUsersEventsStopsAtTheAskedNumber()
    {
        OpenDatabase();
        var user = AddUser("Ana", "Novak", "100400");
        var events = new[] { 8, 9, 10 }.Select(h => new HardwareEvent { UserId = user.Id, EventId = EventNumbers.Entry, EventTime = new DateTime(2026, 3, 2, h, 0, 0) }).ToList();
        events.ForEach(e => HardwareEventMap.Insert(e));

        var rest = HardwareEventsRepository.GetTheRestOfUserEvents(0, 2, new int[0]);

        // Take(2) on the inserted list gives the ids of the 08:00 and 09:00 events, which the
        // result must match in that order.
        Assert.Equal(events.Take(2).Select(e => e.Id), rest.Select(e => e.Id));
    }

    /// <summary>
    /// Adding a second event type with an already used code fails with a sentinel return value
    /// instead of an exception.
    /// </summary>
    [Fact]
    public void ASecondEventTypeWithTheSameCodeIsRefused()
    {
        OpenDatabase();
        // The event types are read once before any Add. The result is discarded.
        EventTypesRepository.GetAll();

        Assert.True(EventTypesRepository.Add("Gate alarm", 240, false, false, 0, 0, 0, 0) > 0);
        // The same code 240 under another name gives back the EventTypeCodeAlreadyUsed constant
        // instead of a new id.
        Assert.Equal(EventTypesRepository.EventTypeCodeAlreadyUsed, EventTypesRepository.Add("Gate alarm again", 240, false, false, 0, 0, 0, 0));
    }

    /// <summary>
    /// Needs no database: the calculator works only on the dictionaries passed to it.
    /// </summary>
    [Fact]
    public void AFormulaStatisticReadsTheResultOfAnotherFormula()
    {
        // Paid adds Work and Lunch, and Total adds Paid. Total is right only if Paid has already
        // been computed when Total is evaluated.
        var formulas = new Dictionary<string, string> { ["Paid"] = "{SUM()+Work;+Lunch;}", ["Total"] = "{SUM()+Paid;}" };
        var sums = new Dictionary<string, Fentevo.Application.TA.DataTypes.UserStatisticSum>();
        // Paid and Total start at 0, so any non-zero result comes from the calculation.
        foreach (var (name, minutes) in new[] { ("Work", 450), ("Lunch", 30), ("Paid", 0), ("Total", 0) })
            sums[name] = new Fentevo.Application.TA.DataTypes.UserStatisticSum { Name = name, StatSum = minutes };
        var reportSums = new Dictionary<string, Fentevo.Application.TA.DataTypes.UserStatisticSum>();

        // The sums are passed by ref and updated in place. The returned list holds the computed
        // formula statistics.
        var calculated = new Fentevo.Application.Reports.TA.ReportStatFormulaCalculator(formulas, new Dictionary<string, string>(), new List<string>())
            .CalculateStatisticDictFormulas(ref sums, null, false, ref reportSums);

        // Traced: Paid = 450 + 30 = 480, then Total = Paid = 480. Reading the stored 0 for Paid
        // would give 0.
        Assert.Equal(480, sums["Total"].StatSum);
        Assert.Equal(480, calculated.Single(s => s.Name == "Paid").StatSum);
    }
}
