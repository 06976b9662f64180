/*
 * Sends HTTP requests to the REST API hosted by the RestHost fixture, which xUnit creates once and
 * shares across all tests of the class. The statically imported Post sends a JSON body and returns
 * the parsed response, whose Status is 0 on success in these tests. NewClient gives a client with
 * no session, while AdminClient gives one already logged in as the default administrator. Tests
 * that change static switches (two-factor login, regions, the pipe listener) restore them in
 * finally, so later tests in the shared collection start from the defaults.
 */
using System.IO.Pipes;
using System.Net;
using System.Text.Json;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners;
using netDumbster.smtp;
using Xunit;
using static Backend.Tests.Rest.RestHost;

namespace Backend.Tests.Rest;

/// <summary>
/// One request an area of the REST API, through the web application as the server builds it, on a
/// database DomainInitializer has just created. DBManager and the domain collections are statics, so
/// these run in the database collection, one after another.
/// </summary>
[Collection("Database")]
public partial class RestApiTests : IClassFixture<RestHost>
{
    /// <summary>
    /// Supplied by xUnit through the constructor. Since it is a class fixture, every test shares
    /// the same host and database.
    /// </summary>
    private readonly RestHost host;

    public RestApiTests(RestHost host)
    {
        this.host = host;
    }

    [Fact]
    public async Task AdminLogsInWithTheSessionCookieAndOut()
    {
        HttpClient client = host.NewClient();

        // A successful login returns Status 0, a session id and the logged-in administrator.
        JsonElement login = await Post(client, "/access/login", new { Username = "admin", Password = "admin" });
        Assert.Equal(0, login.GetProperty("Status").GetInt32());
        Assert.False(string.IsNullOrEmpty(login.GetProperty("SessionId").GetString()));
        Assert.Equal("admin", login.GetProperty("Admin").GetProperty("Username").GetString());

        JsonElement logout = await Post(client, "/access/logout", new { });
        Assert.Equal(0, logout.GetProperty("Status").GetInt32());

        // the cookie is gone with the session: the API refuses the next call
        using HttpResponseMessage after = await client.PostAsync("/access/admins/get", JsonContent());
        Assert.Equal(HttpStatusCode.Unauthorized, after.StatusCode);
    }

    [Fact]
    public async Task WrongPasswordGivesNoSession()
    {
        HttpClient client = host.NewClient();
        // A fresh client is used, so no earlier cookie can make the follow-up call succeed.
        JsonElement login = await Post(client, "/access/login", new { Username = "admin", Password = "wrong" });

        Assert.NotEqual(0, login.GetProperty("Status").GetInt32());
        using HttpResponseMessage after = await client.PostAsync("/access/admins/get", JsonContent());
        Assert.Equal(HttpStatusCode.Unauthorized, after.StatusCode);
    }

    [Fact]
    public async Task WithTwoFactorLoginAsksForTheCodeAndGivesNoSessionYet()
    {
        // Both statics are set before the login and undone in finally. Otherwise later logins in
        // the collection would also ask for a code.
        TwoFactorAuthenticationManager.setProviderType((int)TwoFactorAuthenticationManager.ProviderType.Totp);
        TwoFactorAuthenticationManager._2FAEnabledAdmins = true;
        try
        {
            HttpClient client = host.NewClient();
            JsonElement login = await Post(client, "/access/login", new { Username = "admin", Password = "admin" });

            // The login names the pending TOTP step instead of opening a session. The protected
            // call that follows is refused.
            Assert.Equal("TOTP", login.GetProperty("AuthenticationRequestId").GetString());
            using HttpResponseMessage after = await client.PostAsync("/access/admins/get", JsonContent());
            Assert.Equal(HttpStatusCode.Unauthorized, after.StatusCode);
        }
        finally
        {
            TwoFactorAuthenticationManager._2FAEnabledAdmins = false;
            TwoFactorAuthenticationManager.setProviderType((int)TwoFactorAuthenticationManager.ProviderType.None);
        }
    }

    [Fact]
    public async Task EmployeeLogsInWithTheSessionCookieAndOut()
    {
        // an employee with a password, stored as the users service stores it
        var employee = new User { Firstname = "Ana", Lastname = "Novak", Username = "ana", IsTimeAttendance = true, IsLoginAllowed = true };
        employee.Password = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + "ana" + "secret");
        FentevoObjectCollection<User>.Save(employee);

        HttpClient client = host.NewClient();
        // Employees log in through the addons routes, not through the administrator's login route.
        JsonElement login = await Post(client, "/addons/userlogin", new { Username = "ana", Password = "secret" });
        Assert.Equal(0, login.GetProperty("Status").GetInt32());
        Assert.Equal("ana", login.GetProperty("User").GetProperty("Username").GetString());

        JsonElement session = await Post(client, "/addons/getusersessiondata", new { });
        Assert.Equal(0, session.GetProperty("Status").GetInt32());

        JsonElement logout = await Post(client, "/addons/userlogout", new { });
        Assert.Equal(0, logout.GetProperty("Status").GetInt32());
        using HttpResponseMessage after = await client.PostAsync("/addons/getusersessiondata", JsonContent());
        Assert.Equal(HttpStatusCode.Unauthorized, after.StatusCode);
    }

    [Fact]
    public async Task ANewAdministratorLogsInWithItsPassword()
    {
        // The administrator is created through the API as the logged-in default administrator. A
        // separate fresh client then logs in with the new credentials.
        JsonElement created = await Post(await host.AdminClient(), "/access/admins/create", new { Admin = new { Username = "mira", Password = "secret" } });
        Assert.Equal(0, created.GetProperty("Status").GetInt32());

        JsonElement login = await Post(host.NewClient(), "/access/login", new { Username = "mira", Password = "secret" });
        Assert.Equal(0, login.GetProperty("Status").GetInt32());
    }

    /// <summary>
    /// A client logged in as a new administrator, created through admins/create, who has no rights.
    /// </summary>
    private async Task<HttpClient> AdministratorWithoutRights(string username)
    {
        // The result of create is not checked here. The login assertion below fails if the account
        // is missing.
        await Post(await host.AdminClient(), "/access/admins/create", new { Admin = new { Username = username, Password = "secret" } });
        HttpClient client = host.NewClient();
        Assert.Equal(0, (await Post(client, "/access/login", new { Username = username, Password = "secret" })).GetProperty("Status").GetInt32());
        return client;
    }

    /// <summary>
    /// An administrator without the department rights saves no subunit or company and moves no
    /// department under another: each answers the missing right.
    /// </summary>
    [Fact]
    public async Task AnAdministratorWithoutDepartmentRightsChangesNoSubunitCompanyOrParent()
    {
        // Both departments start at the top level, with parent 0, so a successful change of parent
        // would be visible in the check below.
        int sales = Fentevo.Application.Repositories.DepartmentsRepository.Add("Sales", "S", 0, 0, 0, DepartmentType.Sector, 0, false, false, 0);
        int hall = Fentevo.Application.Repositories.DepartmentsRepository.Add("Hall", "H", 0, 0, 0, DepartmentType.Sector, 0, false, false, 0);
        HttpClient client = await AdministratorWithoutRights("dora");

        Assert.Equal(Fentevo.Rest.Services.Departments.DepartmentsServiceResponse.InsufficientRights, (await Post(client, "/access/departments/updatesubunit", new { Subunit = new { Name = "Team A" } })).GetProperty("Status").GetInt32());
        Assert.Equal(Fentevo.Rest.Services.Departments.DepartmentsServiceResponse.InsufficientRights, (await Post(client, "/access/departments/updatecompany", new { Company = new { Name = "Fentevo" } })).GetProperty("Status").GetInt32());
        Assert.Equal(Fentevo.Rest.Services.Departments.DepartmentsServiceResponse.InsufficientRights, (await Post(client, "/access/departments/changeparent", new { Id = hall, ParentId = sales })).GetProperty("Status").GetInt32());
        // Hall's parent is still 0, so the refused request also left the database unchanged.
        Assert.Equal(0, Fentevo.Application.Repositories.DepartmentsRepository.Get(hall).ParentId);
    }

    /// <summary>
    /// An administrator who is no superhero neither overwrites another administrator's user list nor
    /// creates one in its name: a new list is its own.
    /// </summary>
    [Fact]
    public async Task AnAdministratorSavesNoUserListOfAnotherOwner()
    {
        // The list belongs to the default administrator, not to the administrator without rights
        // who sends the requests.
        int owner = FentevoObjectCollection<Administrator>.GetAll().Single(a => a.Username == "admin").Id;
        var list = new UserList("Gate staff", "", UserListType.Users, owner);
        Fentevo.Application.Repositories.UserListsRepository.Save(list);
        HttpClient client = await AdministratorWithoutRights("lina");

        // The first request names the existing list and tries to rename it. The second creates a
        // new list with the default administrator given as owner.
        await Post(client, "/access/userlist/updateadd", new { UserList = new { list.Id, Name = "Lina's staff", Owner = owner } });
        await Post(client, "/access/userlist/updateadd", new { UserList = new { Name = "Lina's list", Owner = owner } });

        Assert.Equal("Gate staff", Fentevo.Application.Repositories.UserListsRepository.Get(list.Id).Name);
        // The new list ends up owned by its creator, whatever owner the request named.
        Assert.Equal(FentevoObjectCollection<Administrator>.GetAll().Single(a => a.Username == "lina").Id,
            Fentevo.Application.Repositories.UserListsRepository.GetAllLists().Single(l => l.Name == "Lina's list").Owner);
    }

    /// <summary>
    /// An administrator without the timetables right reorders no timetable's intervals.
    /// </summary>
    [Fact]
    public async Task AnAdministratorWithoutTimetableRightsReordersNoIntervals()
    {
        int timetable = Fentevo.Application.Repositories.TimetablesRepository.Save(new Timetable(Timetable.TimetableType.AC) { Name = "Rest shifts" });
        Fentevo.Application.Repositories.TimetablesRepository.CreateInterval(timetable, new Interval { Type = IntervalTypes.Access, Name = "Morning" }, true);
        Fentevo.Application.Repositories.TimetablesRepository.CreateInterval(timetable, new Interval { Type = IntervalTypes.Access, Name = "Evening" }, true);
        // The intervals' order as stored, read before the request.
        var order = Fentevo.Application.Repositories.TimetablesRepository.GetIntervalsForTimetable(timetable).Select(ti => ti.IntervalId).ToList();

        await Post(await AdministratorWithoutRights("vida"), "/access/timetables/setintervalsposition", new { IntervalsInTimetables = new[] { new {
            // Position = Count - i reverses the order: with two intervals the first gets position
            // 2 and the second position 1.
            TimetableId = timetable, TimetableIntervals = order.Select((interval, i) => new { TimetableId = timetable, IntervalId = interval, Position = order.Count - i }) } } });

        // The order is unchanged, so the request was refused.
        Assert.Equal(order, Fentevo.Application.Repositories.TimetablesRepository.GetIntervalsForTimetable(timetable).Select(ti => ti.IntervalId));
    }

    [Fact]
    public async Task TheTestMailGoesThroughTheServerOfTheSettingsSent()
    {
        // on a free port
        using SimpleSmtpServer smtp = SimpleSmtpServer.Start();
        var settings = new Dictionary<string, string> { ["mail_host"] = "127.0.0.1", ["mail_port"] = smtp.Configuration.Port.ToString(), ["mail_options"] = "None", ["mail_sender"] = "codeks@test.local", ["testEmailAddressee"] = "admin@test.local" };

        // The settings go as a list of Key/Value pairs, not as an object.
        await Post(await host.AdminClient(), "/access/settings/sendtestemail", new { Settings = settings.Select(s => new { s.Key, s.Value }) });

        // Exactly one message arrives, sent to the test addressee taken from those settings.
        Assert.Equal("admin@test.local", Assert.Single(smtp.ReceivedEmail).ToAddresses.Single().Address);
    }

    /// <summary>
    /// "Enable local login" of the service manager: the command it writes to the service's pipe
    /// (code 5) enables the localadmin login, with the password the manager shows.
    /// </summary>
    [Fact]
    public async Task ThePipeCommandOfTheServiceManagerEnablesTheLocalAdmin()
    {
        // The listener is started here and stopped in finally, so it does not outlive the test.
        NamedPipesListener.Start();
        try
        {
            // Out-only client stream to the listener's pipe name on the local machine.
            using (var pipeClient = new NamedPipeClientStream(".", NamedPipesListener._pipeName, PipeDirection.Out))
            using (var sw = new StreamWriter(pipeClient))
            {
                // Waits up to 10 seconds for the listener to accept the connection.
                pipeClient.Connect(10000);
                sw.AutoFlush = true;
                sw.WriteLine("!CmdStart!");
                // Write(int) sends the number as decimal text, here 197, right after the start
                // marker line.
                sw.Write(192 + 5);
            }
            // The listener handles the command on its own, so the test polls up to 100 times at
            // 100 ms each, about 10 seconds in all, until the password is set.
            for (int i = 0; i < 100 && CodeksConfigManager.LocalAdminPass == null; i++)
                await Task.Delay(100);

            JsonElement login = await Post(host.NewClient(), "/access/login", new { Username = "localadmin", Password = CodeksConfigManager.LocalAdminPass });
            Assert.Equal(0, login.GetProperty("Status").GetInt32());
        }
        finally
        {
            NamedPipesListener.Stop();
        }
    }

    [Fact]
    public async Task AdminsListTheDefaultAdministrator()
    {
        // The default administrator exists in the database the fixture created.
        JsonElement admins = await Post(await host.AdminClient(), "/access/admins/get", new { });

        Assert.Contains(admins.GetProperty("Admins").EnumerateArray(), a => a.GetProperty("Username").GetString() == "admin");
    }

    /// <summary>
    /// The configuration an admin reads, one list an area: each comes from the database
    /// DomainInitializer has filled (the required macros, the default region, ...).
    /// </summary>
    [Theory]
    [InlineData("/access/departments/all", "Departments")]
    [InlineData("/access/holidays/all", "Holidays")]
    [InlineData("/access/hardware/all", "CommLines")]
    [InlineData("/access/macros/all", "Macros")]
    [InlineData("/access/funcgroups/all", "FuncGroups")]
    [InlineData("/access/conditions/all", "Conditions")]
    [InlineData("/access/counters/all", "Counters")]
    [InlineData("/access/views/readviews", "Views")]
    [InlineData("/Notifications/GetUnConfirmedNotifications", "Notifications")]
    public async Task AdminReadsAnAreaFromTheDatabase(string path, string list)
    {
        // Each area is posted with an empty body. The named property only has to be an array,
        // which may be empty.
        JsonElement response = await Post(await host.AdminClient(), path, new { });

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
        Assert.Equal(JsonValueKind.Array, response.GetProperty(list).ValueKind);
    }

    /// <summary>
    /// Regions, countries and time zones: with no default region set (DefaultRegionId, as on a new
    /// database) the regions are off and each answers -3; with regions on each lists its table.
    /// </summary>
    [Theory]
    [InlineData("/Regions/GetAllRegions", "Regions")]
    [InlineData("/Regions/GetAllCountries", "Countries")]
    [InlineData("/Regions/GetAllTimeZones", "TimeZones")]
    public async Task RegionsAnswerOnlyWhenEnabled(string path, string list)
    {
        HttpClient client = await host.AdminClient();
        // The regions switch is off by default on a new database, which the first call relies on.
        Assert.False(CodeksConfigManager.EnableRegions);
        // While regions are off, each route answers with Status -3 and no list.
        Assert.Equal(-3, (await Post(client, path, new { })).GetProperty("Status").GetInt32());

        CodeksConfigManager.EnableRegions = true;
        try
        {
            JsonElement response = await Post(client, path, new { });
            Assert.Equal(0, response.GetProperty("Status").GetInt32());
            Assert.Equal(JsonValueKind.Array, response.GetProperty(list).ValueKind);
        }
        finally
        {
            // The switch is reset so later tests see regions off again.
            CodeksConfigManager.EnableRegions = false;
        }
    }

    [Fact]
    public async Task MacrosListTheRequiredMacrosDomainInitializerCreates()
    {
        JsonElement macros = await Post(await host.AdminClient(), "/access/macros/all", new { });

        // At least one macro exists before any test adds one.
        Assert.NotEmpty(macros.GetProperty("Macros").EnumerateArray());
    }

    [Fact]
    public async Task TraceActionTypesAreListed()
    {
        JsonElement types = await Post(await host.AdminClient(), "/access/trace/gettraceactiontypes", new { });

        Assert.Equal(0, types.GetProperty("Status").GetInt32());
    }

    /// <summary>
    /// The trace filtered by the action "Create" holds the row of an administrator just created, and
    /// the action list names each value by its first-declared name (4=Create, 1=Read).
    /// </summary>
    [Fact]
    public async Task TheTraceFilterCreateFindsACreatedAdministrator()
    {
        HttpClient client = await host.AdminClient();
        JsonElement created = await Post(client, "/access/admins/create", new { Admin = new { Username = "tracy", Password = "secret" } });
        // The trace is asked for the History type, filtered by the Create action.
        JsonElement trace = await Post(client, "/Access/Trace/GetTrace", new { Type = "History", DatatableFilters = new { Action = "Create" } });
        JsonElement types = await Post(client, "/access/trace/gettraceactiontypes", new { });

        // The action is read from column 4 and the message, which ends with the new
        // administrator's id, from column 7.
        Assert.Contains(trace.GetProperty("aaData").EnumerateArray(), row => row[4].GetString() == "Create" && row[7].GetString() == "Created administrator with id: " + created.GetProperty("Id").GetInt32());
        var actions = types.GetProperty("ObjectTypes").EnumerateArray().Select(e => e.GetString()).ToList();
        // Each entry reads as value=name=flag. Only the value and name are checked against the
        // declared names.
        Assert.Contains("4=Create=true", actions);
        Assert.Contains("1=Read=false", actions);
    }

    [Fact]
    public async Task ClientFilesNeedASessionOrGoToTheLoginPage()
    {
        using HttpResponseMessage root = await new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = host.BaseAddress }.GetAsync("/");

        Assert.Equal(HttpStatusCode.Found, root.StatusCode);
        // The root sends a client without a session to the client page, given as a relative
        // location.
        Assert.Equal("CodeksClient.html", root.Headers.Location?.OriginalString);
    }

    /// <summary>
    /// An empty JSON object, used where the tests call PostAsync directly to check only the status
    /// code.
    /// </summary>
    private static StringContent JsonContent() => new StringContent("{}", System.Text.Encoding.UTF8, "application/json");
}
