/*
 * Exercises REST routes of many areas end to end against the server that RestHost runs. Each test
 * seeds rows through repositories, maps or FentevoObjectCollection. It then sends JSON with Post,
 * through one of three kinds of client: the administrator's client, a new client that logs in
 * through /addons/userlogin or /access/login, or a bare HttpClient with no session. It checks the
 * status and body of the answer, and often the stored rows afterwards. Several tests change
 * process-wide state, such as CodeksConfigManager.allLicenses, EnableAccessRevisions, TASettings
 * and settings values, and put it back in finally so that later tests see the server as it was.
 * WithLicence runs one request under an extra licence and reads its body through Unwrap.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Utils;
using Xunit;
using static Backend.Tests.Rest.RestHost;

namespace Backend.Tests.Rest;

/// <summary>
/// The other areas of the REST API, one request each, as the administrator DomainInitializer
/// creates. The server runs with the core T&amp;A licence only (RestHost), so the add-ons and apps
/// that need a licence of their own answer with their licence refusal, computed from the licences
/// CodeksConfigManager holds; the rest answer from the database.
/// </summary>
public partial class RestApiTests
{
    /// <summary>
    /// The routes under json/ answer wrapped in "d", as the old web services did.
    /// </summary>
    private static JsonElement Unwrap(JsonElement response) =>
        response.TryGetProperty("d", out JsonElement d) ? d : response;

    /// <summary>
    /// Both dashboard calls go through the same administrator client. The licence list must name
    /// the core T&amp;A product, the only licence the server starts with.
    /// </summary>
    [Fact]
    public async Task DashboardListsItsItemsAndTheLicence()
    {
        HttpClient client = await host.AdminClient();

        // An empty anonymous object is posted as "{}", and the route answers with its default
        // list. Status 0 is the success value these tests check throughout.
        JsonElement items = await Post(client, "/AdminDashboard/GetAdminDashboardItems", new { });
        Assert.Equal(0, items.GetProperty("Status").GetInt32());
        Assert.NotEmpty(items.GetProperty("DashboardItems").EnumerateArray());

        JsonElement licence = await Post(client, "/AdminDashboard/GetCodeksLicenseData", new { });
        Assert.Contains(licence.GetProperty("LicenseData").GetProperty("LicenseItem").EnumerateArray(),
            item => item.GetProperty("Name").GetString() == "Codeks T&A");
    }

    /// <summary>
    /// The user is saved before the client is made, so the list read afterwards already holds its
    /// row.
    /// </summary>
    [Fact]
    public async Task UsersAndUserListsComeFromTheDatabase()
    {
        // Every test in this file that saves a new user reads user.Id from the saved object
        // afterwards, and matches it against the ids the server returns.
        var user = new User { Firstname = "Marko", Lastname = "Kranjc", Username = "marko" };
        FentevoObjectCollection<User>.Save(user);
        HttpClient client = await host.AdminClient();

        // MinimalUser rows carry their id as DT_RowId (the web list views' row id)
        JsonElement users = await Post(client, "/access/users/minimalget", new { });
        Assert.Equal(0, users.GetProperty("Status").GetInt32());
        // The row is found by comparing its DT_RowId with the saved user's id, not by name, so an
        // earlier user with the same name can't match by mistake.
        Assert.Contains(users.GetProperty("MinimalUsers").EnumerateArray(), u => u.GetProperty("DT_RowId").GetInt32() == user.Id);

        // For the user lists only the success status is checked, because no list is seeded here.
        JsonElement lists = await Post(client, "/access/userlist/get", new { });
        Assert.Equal(0, lists.GetProperty("Status").GetInt32());
    }

    /// <summary>
    /// An employee's session reads its own user, without rights on departments.
    /// </summary>
    [Fact]
    public async Task AnEmployeeReadsItsOwnUser()
    {
        // Login is allowed, and the stored password is the SHA-256 hash of the system GUID, then
        // the username, then the plain password, joined in that order. The login below sends the
        // plain password, so it only succeeds if the server builds the same string.
        var employee = new User { Firstname = "Maja", Lastname = "Bizjak", Username = "maja", IsLoginAllowed = true };
        employee.Password = Fentevo.FentevoLib.Utils.Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + "maja" + "secret");
        FentevoObjectCollection<User>.Save(employee);
        // NewClient starts without the administrator's session, so after the login every request
        // below runs in the employee's own session.
        HttpClient client = host.NewClient();
        Assert.Equal(0, (await Post(client, "/addons/userlogin", new { Username = "maja", Password = "secret" })).GetProperty("Status").GetInt32());

        JsonElement response = await Post(client, "/access/users/get", new { });

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
        // Single fails both on an empty list and on a list with more than one user, so the session
        // must see exactly its own user.
        Assert.Equal(employee.Id, response.GetProperty("Users").EnumerateArray().Single().GetProperty("Id").GetInt32());
    }

    /// <summary>
    /// This route is posted with no body at all.
    /// </summary>
    [Fact]
    public async Task CardsOfferTheFirstUnusedNumber()
    {
        HttpClient client = await host.AdminClient();
        using HttpResponseMessage response = await client.PostAsync("/Access/UserCards/GetUnusedCardNumber", null);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The answer may be a bare number or a JSON string. Trim('"') drops the quotes of a string
        // so that long.TryParse reads either form, and the number must also be above zero.
        Assert.True(long.TryParse((await response.Content.ReadAsStringAsync()).Trim('"'), out long number) && number > 0);
    }

    [Fact]
    public async Task AMobileCardWithATokenNeverHandedOutIsRefused()
    {
        // A bare HttpClient with only the base address carries no session, so the mobile card
        // route is reached without any login. The token was never issued, so no user can be found
        // for it.
        JsonElement response = await Post(new HttpClient { BaseAddress = host.BaseAddress }, "/Access/UserCards/SetEncryptedUserCard",
            new { UserCardToken = "no-such-token", CardEncrypted = "AAAA" });

        // UserCardsServiceResponse.StatusUserNotFound
        Assert.Equal(-4, response.GetProperty("Status").GetInt32());
    }

    [Fact]
    public async Task AccessRevisionsOfAMissingUserAreRefused()
    {
        // The id 987654 is taken as one that no seeded user has. -5 is the refusal the route gives
        // for it.
        JsonElement response = await Post(await host.AdminClient(), "/Access/Revisions/GetAllForUser", new { UserId = 987654 });

        Assert.Equal(-5, response.GetProperty("Status").GetInt32());
    }

    /// <summary>
    /// Updating a user's access revision stores the timetable it is given.
    /// </summary>
    [Fact]
    public async Task AnAccessRevisionIsUpdatedWithItsTimetable()
    {
        // The revision is dated ten days ahead, so it is a future revision that the update may
        // still change.
        var user = new User { Firstname = "Rok", Lastname = "Mlakar", Username = "rok" };
        FentevoObjectCollection<User>.Save(user);
        var revision = new AccessRevision { UserId = user.Id, RevisionDate = DateTime.Today.AddDays(10) };
        AccessRevisionsRepository.Save(revision);
        int timetableId = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.TA) { Name = "Revision shift" });
        // EnableAccessRevisions is a process-wide switch. Its old value is kept so that the
        // finally block restores it even when an assertion throws.
        bool enabled = CodeksConfigManager.EnableAccessRevisions;
        CodeksConfigManager.EnableAccessRevisions = true;
        try
        {
            // The anonymous object projects revision.Id and revision.RevisionDate under their own
            // names, Id and RevisionDate, beside the new TimetableId.
            JsonElement response = await Post(await host.AdminClient(), "/Access/Revisions/Update", new
            {
                revision.Id, UserId = user.Id, TimetableId = timetableId, revision.RevisionDate, RevisionMessage = "shift"
            });

            Assert.Equal(0, response.GetProperty("Status").GetInt32());
            // The revision is read back through the repository rather than from the answer, which
            // proves that the timetable id was written to the database.
            Assert.Equal(timetableId, AccessRevisionsRepository.Get(revision.Id).TimetableId);
        }
        finally
        {
            CodeksConfigManager.EnableAccessRevisions = enabled;
        }
    }

    [Fact]
    public async Task TimetablesListTheIntervalsDomainInitializerCreates()
    {
        JsonElement response = await Post(await host.AdminClient(), "/access/timetables/getallintervals", new { });

        // DomainInitializer is expected to have created an interval named "Error". Contains passes
        // as soon as any interval carries that name.
        Assert.Contains(response.GetProperty("Intervals").EnumerateArray(), i => i.GetProperty("Name").GetString() == "Error");
    }

    /// <summary>
    /// createtimetable stores an access-control and a time and attendance timetable under their types,
    /// which read back under the type's own name (not one of its aliases).
    /// </summary>
    [Theory]
    [InlineData(Timetable.TimetableType.AC, "AC")]
    [InlineData(Timetable.TimetableType.TA, "TA")]
    public async Task ATimetableIsCreatedWithItsType(Timetable.TimetableType type, string name)
    {
        HttpClient client = await host.AdminClient();
        // The type travels as the enum's integer value, and the interval list is empty, so only
        // the timetable row itself is stored.
        JsonElement response = await Post(client, "/access/timetables/createtimetable", new { Name = "Timetable " + name, Type = (int)type, Intervals = Array.Empty<object>() });

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
        // The type stored in the database is checked first. The read through gettimetable then has
        // to return it under its name, for example the TA case as "TA".
        Assert.Equal(type, Fentevo.Application.Repositories.TimetablesRepository.Get(response.GetProperty("Id").GetInt32()).Type);
        JsonElement read = await Post(client, "/access/timetables/gettimetable", new { Id = response.GetProperty("Id").GetInt32() });
        Assert.Equal(name, read.GetProperty("Timetables")[0].GetProperty("Type").GetString());
    }

    /// <summary>
    /// The timetable editor's modifier list (getintervaltypes, with the T&amp;A licence) names the
    /// modifiers as an interval's own JSON does. The test builds the list again (PrepareModifierList)
    /// for the licence it set, as Configure builds it for the licences loaded.
    /// </summary>
    [Fact]
    public async Task TheModifierListNamesModifiersAsAnIntervalsJson()
    {
        // The interval is given a SUBSTRACT_MINUTES start modifier and a FIXED_TIME stop modifier,
        // so both modifier fields hold values whose JSON names can be compared below.
        int timetableId = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.TA) { Name = "Modifiers" });
        TimetablesRepository.CreateInterval(timetableId, new Interval { Type = IntervalTypes.Entry, Name = "Modified", StartAtModifier = StartAtModifierType.SUBSTRACT_MINUTES, StopAtModifier = StopAtModifierType.FIXED_TIME }, true);
        // The list is rebuilt here, after the test set up the licence it needs, so that
        // getintervaltypes answers from that licence and not from the licences loaded at start-up.
        IntervalModifierCollection.Instance.PrepareModifierList();
        HttpClient client = await host.AdminClient();

        // The interval saved above is picked out by its name from the list of all intervals.
        JsonElement interval = (await Post(client, "/access/timetables/getallintervals", new { })).GetProperty("Intervals").EnumerateArray().Single(i => i.GetProperty("Name").GetString() == "Modified");
        JsonElement modifiers = (await Post(client, "/access/timetables/getintervaltypes", new { })).GetProperty("Modifier");
        // Each entry of Modifier holds a "modifier" array, and every item in it carries a
        // modifierName. SelectMany flattens them into one list of names.
        var names = modifiers.EnumerateArray().SelectMany(m => m.GetProperty("modifier").EnumerateArray()).Select(a => a.GetProperty("modifierName").GetString()).ToList();

        // The enum member SUBSTRACT_MINUTES is written as "SubtractMinutes" in the interval's
        // JSON. That name, and the stop modifier's name, must both appear in the modifier list.
        Assert.Equal("SubtractMinutes", interval.GetProperty("StartAtModifier").GetString());
        Assert.Contains(interval.GetProperty("StartAtModifier").GetString(), names);
        Assert.Contains(interval.GetProperty("StopAtModifier").GetString(), names);
        // The enum identifier FIXED_TIME must not appear, which shows that the list uses the JSON
        // names and not the identifiers.
        Assert.DoesNotContain("FIXED_TIME", names);
    }

    /// <summary>
    /// Runs a request with one more licence (an add-on's or an app's), as if the server held it.
    /// </summary>
    private static async Task<JsonElement> WithLicence(int application, int addon, Func<Task<JsonElement>> request)
    {
        // The current list object is kept, and a new list, the old items plus one entry, is
        // assigned in its place, so the kept list is never changed. The finally block puts it back
        // even when the request throws, so the extra licence never reaches another test.
        List<LicenseData> licences = CodeksConfigManager.allLicenses;
        CodeksConfigManager.allLicenses = [.. licences, new() { aNum = application, aVersion = addon, validTo = 1 }];
        try { return Unwrap(await request()); }
        finally { CodeksConfigManager.allLicenses = licences; }
    }

    /// <summary>
    /// A user whose access to a reservation place runs through a reservations timetable reserves it.
    /// </summary>
    [Fact]
    public async Task AUserReservesAPlaceThroughAReservationsTimetable()
    {
        // The user may log in and may reserve places. The place is a reservation location whose
        // settings are reservationIntervalDuration 60, reservationMinIntervalCount 1 and
        // reservationMaxTimeBefore 10080.
        var user = new User { Firstname = "Rok", Lastname = "Zorko", Username = "rok", IsLoginAllowed = true, AllowPlaceReservations = true };
        user.Password = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + "rok" + "secret");
        FentevoObjectCollection<User>.Save(user);
        var place = new Place { Name = "Meeting room", isReservationLocation = true, reservationIntervalDuration = 60, reservationMinIntervalCount = 1, reservationMaxTimeBefore = 10080 };
        PlacesRepository.UpdatePlace(place);
        int timetableId = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.Reservations) { Name = "Room hours" });
        // The interval is enabled on every weekday and on holidays, so the requested hour falls
        // inside the reservations timetable whatever day the test runs on.
        TimetablesRepository.CreateInterval(timetableId, new Interval { Type = IntervalTypes.Access, Name = "All day", Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true, Sunday = true, Holiday = true });
        // The revision is dated yesterday, so it is in force now, and the access row ties that
        // revision, the user, the place and the reservations timetable together.
        var revision = new AccessRevision { UserId = user.Id, RevisionDate = DateTime.Now.AddDays(-1) };
        AccessRevisionsRepository.Save(revision);
        AccessGroupsRepository.AddAccess(new Access { AccessRevisionId = revision.Id, UserId = user.Id, Place = place.Id, Timetable = timetableId });
        HttpClient client = host.NewClient();
        await Post(client, "/addons/userlogin", new { Username = "rok", Password = "secret" });
        // The slot starts tomorrow at 10:00 and ends at 11:00.
        DateTime start = DateTime.Today.AddDays(1).AddHours(10);

        JsonElement response = await WithLicence(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonReservations, () =>
            Post(client, "/json/AddReservation", new { placeReservation = new { locationId = place.Id, reservationStart = start, reservationEnd = start.AddHours(1) } }));

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
        // The stored reservations for exactly that hour must number one.
        Assert.Single(AddonReservationsRepository.GetReservations(place.Id, start, start.AddHours(1)));
    }

    /// <summary>
    /// A period reservation that starts sooner than the place's minimum lead time is refused.
    /// </summary>
    [Fact]
    public async Task APeriodReservationInsideThePlacesLeadTimeIsRefused()
    {
        var user = new User { Firstname = "Urban", Lastname = "Zupan", Username = "urban", IsLoginAllowed = true, AllowPlaceReservations = true };
        user.Password = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + "urban" + "secret");
        FentevoObjectCollection<User>.Save(user);
        // Apart from the place's other settings, this place sets reservationMinTimeBefore to 1440,
        // which the request below starts sooner than.
        var place = new Place { Name = "Board room", isReservationLocation = true, reservationIntervalDuration = 60, reservationMinIntervalCount = 1, reservationMinTimeBefore = 1440, reservationMaxTimeBefore = 10080 };
        PlacesRepository.UpdatePlace(place);
        int timetableId = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.Reservations) { Name = "Board room hours" });
        TimetablesRepository.CreateInterval(timetableId, new Interval { Type = IntervalTypes.Access, Name = "All day", Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true, Sunday = true, Holiday = true });
        var revision = new AccessRevision { UserId = user.Id, RevisionDate = DateTime.Now.AddDays(-1) };
        AccessRevisionsRepository.Save(revision);
        AccessGroupsRepository.AddAccess(new Access { AccessRevisionId = revision.Id, UserId = user.Id, Place = place.Id, Timetable = timetableId });
        HttpClient client = host.NewClient();
        await Post(client, "/addons/userlogin", new { Username = "urban", Password = "secret" });
        // Today plus the current hour plus two, with minutes dropped, lies between one and two
        // hours from now. For example, at 14:40 the start is 16:00. Late in the evening it rolls
        // into the next day, but stays as close: at 23:30 it is 01:00.
        DateTime start = DateTime.Today.AddHours(DateTime.Now.Hour + 2);

        JsonElement response = await WithLicence(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonReservations, () =>
            Post(client, "/json/AddEditReservationForPeriod", new { placeReservation = new { userId = user.Id, locationId = place.Id, reservationStart = start, reservationEnd = start.AddHours(1) } }));

        Assert.Equal(-4, response.GetProperty("Status").GetInt32());
        // The refusal must also leave no reservation stored for that hour.
        Assert.Empty(AddonReservationsRepository.GetReservations(place.Id, start, start.AddHours(1)));
    }

    /// <summary>
    /// A period reservation that the place's minimum interval count lengthens into another booking is refused.
    /// </summary>
    [Fact]
    public async Task APeriodReservationLengthenedIntoAnotherBookingIsRefused()
    {
        var user = new User { Firstname = "Tilen", Lastname = "Mlakar", Username = "tilen", IsLoginAllowed = true, AllowPlaceReservations = true };
        user.Password = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + "tilen" + "secret");
        FentevoObjectCollection<User>.Save(user);
        // reservationMinIntervalCount is 2 here, and there is no lead time, so only the minimum
        // length can make the request clash.
        var place = new Place { Name = "Quiet room", isReservationLocation = true, reservationIntervalDuration = 60, reservationMinIntervalCount = 2, reservationMinTimeBefore = 0, reservationMaxTimeBefore = 10080 };
        PlacesRepository.UpdatePlace(place);
        int timetableId = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.Reservations) { Name = "Quiet room hours" });
        TimetablesRepository.CreateInterval(timetableId, new Interval { Type = IntervalTypes.Access, Name = "All day", Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true, Sunday = true, Holiday = true });
        var revision = new AccessRevision { UserId = user.Id, RevisionDate = DateTime.Now.AddDays(-1) };
        AccessRevisionsRepository.Save(revision);
        AccessGroupsRepository.AddAccess(new Access { AccessRevisionId = revision.Id, UserId = user.Id, Place = place.Id, Timetable = timetableId });
        HttpClient client = host.NewClient();
        await Post(client, "/addons/userlogin", new { Username = "tilen", Password = "secret" });
        DateTime start = DateTime.Today.AddDays(1).AddHours(10);
        // An existing booking takes the hour right after the requested one. A request for one hour
        // stretched to two intervals would run into it.
        AddonReservationsRepository.AddReservation(user.Id, place.Id, start.AddHours(1), start.AddHours(2), DateTime.Now);

        JsonElement response = await WithLicence(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonReservations, () =>
            Post(client, "/json/AddEditReservationForPeriod", new { placeReservation = new { userId = user.Id, locationId = place.Id, reservationStart = start, reservationEnd = start.AddHours(1) } }));

        Assert.Equal(-5, response.GetProperty("Status").GetInt32());
        // Over the two hours only the earlier booking may be found, so the refused request stored
        // nothing.
        Assert.Single(AddonReservationsRepository.GetReservations(place.Id, start, start.AddHours(2)));
    }

    /// <summary>
    /// Editing a reservation to repeat until a later day reserves each day up to it.
    /// </summary>
    [Fact]
    public async Task EditingAReservationToRepeatOverSeveralDaysReservesEachDay()
    {
        var user = new User { Firstname = "Bor", Lastname = "Kovac", Username = "bor", IsLoginAllowed = true, AllowPlaceReservations = true };
        user.Password = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + "bor" + "secret");
        FentevoObjectCollection<User>.Save(user);
        var place = new Place { Name = "Study room", isReservationLocation = true, reservationIntervalDuration = 60, reservationMinIntervalCount = 1, reservationMinTimeBefore = 0, reservationMaxTimeBefore = 10080 };
        PlacesRepository.UpdatePlace(place);
        int timetableId = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.Reservations) { Name = "Study room hours" });
        TimetablesRepository.CreateInterval(timetableId, new Interval { Type = IntervalTypes.Access, Name = "All day", Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true, Sunday = true, Holiday = true });
        var revision = new AccessRevision { UserId = user.Id, RevisionDate = DateTime.Now.AddDays(-1) };
        AccessRevisionsRepository.Save(revision);
        AccessGroupsRepository.AddAccess(new Access { AccessRevisionId = revision.Id, UserId = user.Id, Place = place.Id, Timetable = timetableId });
        HttpClient client = host.NewClient();
        await Post(client, "/addons/userlogin", new { Username = "bor", Password = "secret" });
        DateTime start = DateTime.Today.AddDays(1).AddHours(10);
        // The reservation to edit already exists for tomorrow from 10:00 to 11:00, and its Id is
        // sent so that the route edits it rather than adding a new one.
        var reservation = AddonReservationsRepository.AddReservation(user.Id, place.Id, start, start.AddHours(1), DateTime.Now);

        JsonElement response = await WithLicence(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonReservations, () =>
            Post(client, "/json/AddEditReservationForPeriod", new { placeReservation = new { reservation.Id, userId = user.Id, locationId = place.Id, reservationStart = start, reservationEnd = start.AddHours(1), repeatUntil = start.Date.AddDays(2) } }));

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
        // Three reservations must exist: for example, a start on a Tuesday at 10:00 gives Tuesday,
        // Wednesday and Thursday, so the day that repeatUntil names counts even though the time
        // given is its midnight.
        Assert.Equal(3, AddonReservationsRepository.GetReservations(place.Id, start, start.AddDays(3)).Count);
    }

    /// <summary>
    /// The front desk lets a visitor in under a front-desk visitor group.
    /// </summary>
    [Fact]
    public async Task AVisitorIsAddedToAFrontDeskVisitorGroup()
    {
        // The group is created with the FrontDeskVisitors collection type, the kind the visitor is
        // let in under.
        var group = AccessGroupsRepository.Add("Visitors", AccessCollectionType.FrontDeskVisitors);
        HttpClient client = await host.AdminClient();

        JsonElement response = await WithLicence(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonFrontDesk, () =>
            Post(client, "/addons/frontdesk/addvisitor", new { VisitorType = "Visitor", Firstname = "Iva", Lastname = "Novak", visitto = "Reception", TimeIn = DateTime.Now.AddMinutes(-5), TimeOut = DateTime.Now.AddHours(2), Card = "0", AccessGroup = group.Id }));

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
        // The active visitor row must carry both the last name and the group's id.
        Assert.Contains(Fentevo.DomainMaps.ActiveVisitorMap.SelectAll(), v => v.Lastname == "Novak" && v.AccessGroup == group.Id);
    }

    /// <summary>
    /// A visitor let in without a visitor id is linked to the visitor record the front desk stores
    /// for it.
    /// </summary>
    [Fact]
    public async Task ANewVisitorIsLinkedToTheVisitorRecordStoredForIt()
    {
        var group = AccessGroupsRepository.Add("Guests", AccessCollectionType.FrontDeskVisitors);
        HttpClient client = await host.AdminClient();

        // No VisitorId is sent, so the visitor record has to come from the front desk itself.
        JsonElement response = await WithLicence(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonFrontDesk, () =>
            Post(client, "/addons/frontdesk/addvisitor", new { VisitorType = "Visitor", Firstname = "Ana", Lastname = "Golob", visitto = "Reception", TimeIn = DateTime.Now.AddMinutes(-5), TimeOut = DateTime.Now.AddHours(2), Card = "0", AccessGroup = group.Id }));

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
        // Single expects exactly one active visitor with this last name. Its VisitorId is then
        // looked up among the visitor records.
        int visitorId = Fentevo.DomainMaps.ActiveVisitorMap.SelectAll().Single(v => v.Lastname == "Golob").VisitorId;
        // Select may return null for an unknown id. The null-conditional then gives null, and the
        // comparison fails instead of throwing.
        Assert.Equal("Golob", Fentevo.DomainMaps.VisitorMap.Select(visitorId)?.Lastname);
    }

    /// <summary>
    /// Two announced guests let in together as visitors without a visitor id are each linked to a
    /// visitor record of their own.
    /// </summary>
    [Fact]
    public async Task AnnouncedGuestsLetInTogetherGetAVisitorRecordEach()
    {
        var employee = new User { Firstname = "Tina", Lastname = "Rozman" };
        FentevoObjectCollection<User>.Save(employee);
        // The hotel reservation serves as the group announce, made by the employee and for the
        // employee, and runs from today to tomorrow.
        var announce = new HotelReservation { Firstname = "Auditors", GroupReasonId = 1, RequestedBy = employee.Id, ForUserId = employee.Id, TimeIn = DateTime.Today, TimeOut = DateTime.Today.AddDays(1) };
        Fentevo.DomainMaps.HotelReservationMap.Insert(announce);
        // Two guests are saved under the announce, and the ids that SaveHotelReservationGuest
        // returns are what addgroupvisitor receives.
        int[] guests = new[] { "Lah", "Vidmar" }.Select(lastname => Fentevo.Application.Repositories.Hotel.HotelReservationRepository.SaveHotelReservationGuest(
            new HotelReservationGuest { ReservationId = announce.Id, Firstname = "Guest", Lastname = lastname })).ToArray();
        HttpClient client = await host.AdminClient();

        // The answer of this request isn't checked. The outcome is read from the active visitors
        // stored under the announce.
        await WithLicence(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonFrontDesk, () =>
            Post(client, "/addons/frontdesk/addgroupvisitor", new { VisitorType = "Visitor", GroupReservationId = announce.Id, ReservationGuestIds = guests, Card = "0", TimeIn = DateTime.Now, TimeOut = DateTime.Now.AddHours(2) }));

        List<ActiveVisitor> visitors = Fentevo.DomainMaps.ActiveVisitorMap.SelectAll().Where(v => v.GuestGroupResevationId == announce.Id).ToList();
        Assert.Equal(2, visitors.Count);
        // Both guests must be active, with two different VisitorIds, so no guest shares another's
        // record.
        Assert.Equal(2, visitors.Select(v => v.VisitorId).Distinct().Count());
    }

    /// <summary>
    /// A front desk manager of one department edits no announce made for an employee of another,
    /// whatever target employee the update names.
    /// </summary>
    [Fact]
    public async Task AManagerEditsNoAnnounceOfAnotherDepartment()
    {
        // A department is created, and the manager belongs to it.
        int department = DepartmentsRepository.Add("Front desk", "F", 0, 0, 0, DepartmentType.Sector, 0, false, false, 0);
        var manager = new User { Firstname = "Mara", Lastname = "Kos", Username = "mara", IsLoginAllowed = true, DepartmentId = department };
        manager.Password = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + "mara" + "secret");
        FentevoObjectCollection<User>.Save(manager);
        // The manager's one right is Edit on FrontDeskNew, limited to the manager's own department
        // by its id written as a string.
        FentevoObjectCollection<UserRight>.Save(new UserRight { UserId = manager.Id, ObjectType = AdminRight.ObjectTypeEnum.FrontDeskNew, Action = AdminRight.ActionsEnum.Edit, ObjectId = department.ToString() });
        // The other employee has no department, so the announce made for that employee lies
        // outside the manager's right.
        var other = new User { Firstname = "Ivo", Lastname = "Horvat" };
        FentevoObjectCollection<User>.Save(other);
        var announce = new HotelReservation { Firstname = "Suppliers", GroupReasonId = 1, RequestedBy = other.Id, ForUserId = other.Id, TimeIn = DateTime.Today.AddDays(1), TimeOut = DateTime.Today.AddDays(1).AddHours(2) };
        Fentevo.DomainMaps.HotelReservationMap.Insert(announce);
        HttpClient client = host.NewClient();
        await Post(client, "/addons/userlogin", new { Username = "mara", Password = "secret" });

        JsonElement response = await WithLicence(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonFrontDesk, () =>
            Post(client, "/addons/frontdesk/updatevisitorarrivalannounce", new { AnnounceData = new { announce.Id, Firstname = "Guests", GroupReasonId = 1, ForUserId = manager.Id } }));

        Assert.Equal((int)Fentevo.Rest.Services.AddonModules.FrontDesk.ServiceResponseStatus.InsufficientRights, response.GetProperty("Status").GetInt32());
        // The announce's first name is read back unchanged, so the refusal wrote nothing.
        Assert.Equal("Suppliers", Fentevo.Application.Repositories.Hotel.HotelReservationRepository.GetHotelReservationById(announce.Id).Firstname);
    }

    /// <summary>
    /// A menu the administrator orders for an employee is read back among the employee's orders.
    /// </summary>
    [Fact]
    public async Task AnOrderedMenuIsReadBack()
    {
        var user = new User { Firstname = "Nina", Lastname = "Kos", Username = "nina" };
        FentevoObjectCollection<User>.Save(user);
        // The menu is dated two days ahead, and IntervalId is 1.
        var menu = new Fentevo.Domain.Lunch.LunchMenu { Date = DateTime.Today.AddDays(2), Title = "Soup", IntervalId = 1 };
        FentevoObjectCollection<Fentevo.Domain.Lunch.LunchMenu>.Save(menu);

        JsonElement response = await Post(await host.AdminClient(), "/apps/lunch/ordermenu", new { UserId = user.Id, MenuId = menu.Id, Date = menu.Date });

        // Assert.Single returns the single order entry, whose MenuId must be that of the menu just
        // ordered.
        Assert.Equal(menu.Id, Assert.Single(response.GetProperty("OrderedMenuIds").EnumerateArray()).GetProperty("MenuId").GetInt32());
    }

    /// <summary>
    /// A lunch location whose timetable enables no weekday shows no dates, and the request ends.
    /// </summary>
    [Fact]
    public async Task ALunchLocationWithoutLunchDaysShowsNoDates()
    {
        // The lunch location has no timetable at all, so no weekday is enabled for it.
        var place = new Place { Name = "Canteen", isLunchLocation = true };
        PlacesRepository.UpdatePlace(place);

        // The start date is fixed, and the answer must come back with success and an empty list of
        // dates.
        JsonElement response = await Post(await host.AdminClient(), "/apps/lunch/getlunchdates", new { startDate = new DateTime(2026, 3, 2), PlaceId = place.Id });

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
        Assert.Empty(response.GetProperty("StringDates").EnumerateArray());
    }

    /// <summary>
    /// Monitor, polling, trace and the time and attendance screens: each reads its data and
    /// answers success.
    /// </summary>
    [Theory]
    [InlineData("/access/sensorviews/read", "SensorViews")]
    [InlineData("/access/monitor/geteventtypes", "EventTypes")]
    [InlineData("/access/monitor/getevents", "Events")]
    [InlineData("/access/poll/getdevicestatuses", "DeviceStatuses")]
    [InlineData("/access/trace/getservices", "ObjectTypes")]
    [InlineData("/ta/wocalendarseditor/getcalendars", "WOCalendar")]
    [InlineData("/ta/statistics/getall", "Statistics")]
    [InlineData("/TADailySums/GetSettings", "TADailySumSettings")]
    [InlineData("/reports/automaticreport/getall", "AutomaticReports")]
    [InlineData("/reports/getsqlreports", "SQLReport")]
    [InlineData("/ta/customreport/getall", "CustomReportList")]
    [InlineData("/apps/hotel/getallhotelrooms", "RoomDescription")]
    [InlineData("/apps/lunch/getlunchusers", "Users")]
    [InlineData("/apps/lunch/getmenues", "Menus")]
    [InlineData("/CodeRegisters/PaymentTypeService/GetAll", "PaymentTypes")]
    [InlineData("/CodeRegisters/DeliveryTypeService/GetAll", "DeliveryTypes")]
    [InlineData("/CodeRegisters/PartnerTypeService/GetAll", "PartnerTypes")]
    [InlineData("/json/GetTravelOrders", "TravelOrders")]
    [InlineData("/json/GetVehicles", "Vehicles")]
    public async Task AdminReadsAListOfAnArea(string path, string list)
    {
        // Unwrap lets the routes under json/ and the other routes be checked the same way.
        JsonElement response = Unwrap(await Post(await host.AdminClient(), path, new { }));

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
        // Only the kind of the named property is checked, so an empty array passes too.
        Assert.Equal(JsonValueKind.Array, response.GetProperty(list).ValueKind);
    }

    [Fact]
    public async Task StatisticsHoldTheWorkTimeStatisticAndListEachCountTypeOnce()
    {
        HttpClient client = await host.AdminClient();
        // Both the statistics and the list of hour calculation types are read through the same
        // administrator client.
        JsonElement response = await Post(client, "/ta/statistics/getall", new { });
        JsonElement types = await Post(client, "/ta/statistics/gethourcalctypes", new { });

        Assert.Contains(response.GetProperty("Statistics").EnumerateArray(), s => s.GetProperty("Description").GetString() == "Work Time");
        var countTypes = types.GetProperty("StatCalcTypes").EnumerateArray().Select(t => t.GetRawText()).ToList();
        // Each count type is compared as its whole raw JSON text, so two entries count as
        // duplicates only when every property matches.
        Assert.Equal(countTypes.Count, countTypes.Distinct().Count());
    }

    [Fact]
    public async Task TheEventsEditorAnswersForAUser()
    {
        // No user is named, yet the attendance data must still come back as an object.
        JsonElement response = await Post(await host.AdminClient(), "/ta/taeventseditor/tauserstats/gettauserstats", new { });

        Assert.Equal(JsonValueKind.Object, response.GetProperty("UserAttendanceData").ValueKind);
    }

    /// <summary>
    /// An employee's own T&amp;A stats, asked for without a user id, hold the employee's notes.
    /// </summary>
    [Fact]
    public async Task AnEmployeesOwnStatsHoldItsNotes()
    {
        // The user is a time-attendance user who may log in and view their own time and
        // attendance, and has a start date a year back.
        var user = new User { Firstname = "Tina", Lastname = "Kos", Username = "tina", IsTimeAttendance = true, TAStartDate = DateTime.Today.AddYears(-1), IsLoginAllowed = true, ViewOwnTimeAndAttendance = true };
        user.Password = Fentevo.FentevoLib.Utils.Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + "tina" + "secret");
        FentevoObjectCollection<User>.Save(user);
        // The note is dated on the first day of the current month, inside the range asked for
        // below.
        DateTime from = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        Fentevo.Application.Repositories.TA.WorktimeUserNoteRepository.Save(new WorktimeUserNote { UserId = user.Id, startDay = from, LastChanged = DateTime.Now, Note = "Doctor" });
        HttpClient client = host.NewClient();
        Assert.Equal(0, (await Post(client, "/addons/userlogin", new { Username = "tina", Password = "secret" })).GetProperty("Status").GetInt32());

        // The range runs from the first to the last day of the month, for example the 1st to the
        // 30th of a 30-day month. No user id is sent, so the session's own user is meant.
        JsonElement response = await Post(client, "/addons/tauserstats/gettauserstats", new { DateFrom = from, DateTo = from.AddMonths(1).AddDays(-1) });

        Assert.Contains(response.GetProperty("WorktimeUserNotes").EnumerateArray(), n => n.GetProperty("Note").GetString() == "Doctor");
    }

    /// <summary>
    /// An export asked for by its stored ExportType number reaches its generator, which writes the
    /// file: the statistics (5), the TA users (1) and, with its add-on licence, the BAAN export (8).
    /// </summary>
    [Theory]
    [InlineData(5, ".xml")]
    [InlineData(1, ".csv")]
    [InlineData(8, ".csv")]
    public async Task AnExportByItsStoredNumberIsGeneratedAsAFile(int exportType, string extension)
    {
        List<LicenseData> licences = CodeksConfigManager.allLicenses;
        // The BAAN export licence is added for all three cases. Only case 8 needs it, and the
        // other two run the same with it present.
        CodeksConfigManager.allLicenses = [.. licences, new LicenseData { aNum = FentevoApplicationNumber.CodeksAddons, aVersion = FentevoAddonsNumber.CodeksAddonBAANExport, validTo = 1 }];
        try
        {
            // The export asks for no users, so the file is written with the user list empty.
            JsonElement response = await Post(await host.AdminClient(), "/ta/export/generate", new { ExportType = exportType, UserIds = Array.Empty<int>() });

            Assert.Equal(0, response.GetProperty("Status").GetInt32());
            // The file name must end with the extension of the format that each export type
            // writes.
            Assert.EndsWith(extension, response.GetProperty("Filename").GetString());
        }
        finally
        {
            CodeksConfigManager.allLicenses = licences;
        }
    }

    /// <summary>
    /// A payroll lines export (7) that fails part way, here on a user id that no longer exists, is
    /// answered as a failure without the name of the partial file.
    /// </summary>
    [Fact]
    public async Task APayrollExportThatFailsPartWayReportsTheFailure()
    {
        HttpClient client = await host.AdminClient();

        // The payroll lines export runs under its SAP export add-on licence for a user id that is
        // not stored, over the last seven days.
        JsonElement response = await WithLicence(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonSAPExport, () =>
            Post(client, "/ta/export/generate", new { ExportType = 7, UserIds = new[] { 987654 }, FromDate = DateTime.Today.AddDays(-7), ToDate = DateTime.Today }));

        Assert.Equal(-1, response.GetProperty("Status").GetInt32());
        // The answer passes either when the property is missing or when it holds null or an empty
        // string.
        Assert.True(!response.TryGetProperty("Filename", out JsonElement filename) || string.IsNullOrEmpty(filename.GetString()));
    }

    /// <summary>
    /// With the presence announces licence, a user allowed to process their own presence sees their
    /// announce as "Pending" (the first commit's name) and approves it under the default
    /// confirmation action for manual changes.
    /// </summary>
    [Fact]
    public async Task APresenceAnnounceIsPendingThenApprovedWithTheDefaultConfirmationAction()
    {
        // The user may log in, is a time-attendance user, and is allowed to process their own
        // presence announces.
        var user = new User { Firstname = "Nina", Lastname = "Golob", Username = "nina", IsTimeAttendance = true, IsLoginAllowed = true, ProcessOwnPresence = true };
        user.Password = Fentevo.FentevoLib.Utils.Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + "nina" + "secret");
        FentevoObjectCollection<User>.Save(user);
        // The announce is for tomorrow and is stored as Pending.
        var announce = new PresenceAnnounce { UserId = user.Id, DateFrom = DateTime.Today.AddDays(1), DateTo = DateTime.Today.AddDays(1), DateRequested = DateTime.Today, Status = AnnounceStatus.Pending };
        Fentevo.Application.Repositories.TA.PresenceAnnounceRepository.Insert(announce);
        List<LicenseData> licences = CodeksConfigManager.allLicenses;
        // The user stats add-on licence is added before the login, so it covers the login and both
        // announce requests.
        CodeksConfigManager.allLicenses = [.. licences, new LicenseData { aNum = FentevoApplicationNumber.CodeksAddons, aVersion = FentevoAddonsNumber.CodeksAddonTAUserStats, validTo = 1 }];
        try
        {
            HttpClient client = host.NewClient();
            Assert.Equal(0, (await Post(client, "/addons/userlogin", new { Username = "nina", Password = "secret" })).GetProperty("Status").GetInt32());
            JsonElement own = await Post(client, "/Addon/PresenceAnnounce/PresenceAnnounceStatus", new { });
            // The session's own announces are listed, this one is picked out by its id, and its
            // status must read "Pending".
            Assert.Equal("Pending", own.GetProperty("PresenceAnnounces").EnumerateArray().Single(a => a.GetProperty("Id").GetInt32() == announce.Id).GetProperty("Status").GetString());

            // The action is sent by its name, "Approved".
            JsonElement response = await Post(client, "/Addon/PresenceAnnounce/ProcessPresenceAnnounce", new { PresenceAnnounceId = announce.Id, Action = "Approved" });

            Assert.Equal(0, response.GetProperty("Status").GetInt32());
            // The status stored after processing must be Approved.
            Assert.Equal(AnnounceStatus.Approved, Fentevo.Application.Repositories.TA.PresenceAnnounceRepository.Select(announce.Id).Status);
        }
        finally
        {
            CodeksConfigManager.allLicenses = licences;
        }
    }

    /// <summary>
    /// The hotel report data of the first report type (the guests) is read for a period.
    /// </summary>
    [Fact]
    public async Task AHotelReportAnswersWithItsData()
    {
        // Report type 0 is read over a fixed one-month period.
        JsonElement response = await Post(await host.AdminClient(), "/Apps/Hotel/GetHotelReportData", new { ReportType = 0, DateFrom = new DateTime(2024, 1, 1), DateTo = new DateTime(2024, 2, 1) });

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
        Assert.Equal(JsonValueKind.Array, response.GetProperty("DisplayData").ValueKind);
    }

    [Fact]
    public async Task ANewHotelReservationKeepsItsGuests()
    {
        // No rooms are reserved, so the single guest is the only thing that ties any other row to
        // the new reservation.
        JsonElement response = await Post(await host.AdminClient(), "/apps/hotel/addhotelreservation", new
        {
            TimeIn = new DateTime(2024, 3, 1, 14, 0, 0), TimeOut = new DateTime(2024, 3, 3, 10, 0, 0), Firstname = "Ana", Lastname = "Novak",
            NumberOfRooms = 0, ReservedRoomId = new int[0], ReservationGuests = new[] { new { Firstname = "Ana", Lastname = "Guest" } },
        });

        // The new reservation's id is taken from the answer, and the stored guest must point at
        // it.
        int id = response.GetProperty("SingleReservation").GetProperty("Id").GetInt32();
        Assert.Contains(Fentevo.DomainMaps.HotelReservationGuestMap.SelectAll(), g => g.Lastname == "Guest" && g.ReservationId == id);
    }

    /// <summary>
    /// A hotel kit edited to have an embedded communication line it had no line for is moved onto
    /// the line the edit creates.
    /// </summary>
    [Fact]
    public async Task AHotelKitGivenAnEmbeddedLineIsMovedOntoIt()
    {
        // A TCP/IP line holds a CN354 controller whose parameters are address 1 and the room's
        // place id.
        Communication line = HardwareRepository.AddCommunicationLine("Rooms", PelmeRia.CommType.TcpIp);
        var room = new Place { Name = "Room 7", Type = PlaceTypes.Room };
        PlacesRepository.Add(room);
        Controller controller = HardwareRepository.AddController(line.Id, "Room 7", PelmeRia.ControllerType.CN354, [new ControllerParameter(0, "Address", "1"), new ControllerParameter(0, "Place", room.Id.ToString())]);
        // An Access timetable named "HotelRoomTimetable" is saved before the edit.
        TimetablesRepository.Save(new Timetable(Timetable.TimetableType.Access) { Name = "HotelRoomTimetable" });

        await Post(await host.AdminClient(), "/apps/hotel/addupdatehotelhardware", new
        {
            ControllerId = controller.Id, ControllerAddress = 1, LocationName = "Room 7", IsEmbeadedCommunication = true, CommunicationLineAddress = "127.0.0.1", CommonPlaceIds = new int[0], GuestCards = new object[0]
        });

        // The controller is read again, and its Parent is used as the id of the line it now sits
        // on.
        Communication moved = FentevoObjectCollection<Communication>.Get(FentevoObjectCollection<Controller>.Get(controller.Id).Parent);
        // The line is removed from the running hardware layer before the assertion, so it stops
        // whether or not the name matches.
        HardwareManager.Instance.FENVIRO.RemoveCommLine(moved.Id);
        // The new line's name joins the communication type and the address sent, with a space
        // between them.
        Assert.Equal("TcpIp 127.0.0.1", moved.Name);
    }

    /// <summary>
    /// The add-ons, apps and modules with licences of their own refuse without them, each with its
    /// own status and message.
    /// </summary>
    [Theory]
    [InlineData("/WorkPlan/GetAllTemplates", -10, "Invalid license")]
    [InlineData("/json/GetShifts", -1, "csm_you_do_not_have_license_for_this_product")]
    [InlineData("/WorkSchedule/GetWorkSchedules", -3, "csm_you_do_not_have_license_for_this_product")]
    [InlineData("/addons/permits/getpendingpermitsannounces", -4, "csm_you_do_not_have_license_for_this_product")]
    [InlineData("/Addon/PresenceAnnounce/GetPendingPresenceAnnounces", -4, "csm_you_do_not_have_license_for_this_product")]
    [InlineData("/Addon/TaCorrections/GetPending", -3, "csm_you_do_not_have_license_for_this_product")]
    [InlineData("/json/GetReservationLocations", -1, "csm_you_do_not_have_license_for_this_product")]
    [InlineData("/Addons/DriveRoutes/GetAllRoutesForUser", -2, "csm_you_do_not_have_license_for_this_product")]
    [InlineData("/Addon/EBol/GetLastSynchronisation", -4, "eBol licence was not found")]
    [InlineData("/Addons/Overtimeannounces/GetPendingOvertimeAnnounces", -4, "csm_you_do_not_have_license_for_this_product")]
    [InlineData("/addons/frontdesk/getactivevisitors", -3, "csm_you_do_not_have_license_for_this_product")]
    [InlineData("/apps/epursesetcard/readpursecard", 1, "csm_you_do_not_have_license_for_this_product")]
    [InlineData("/apps/screenkeypads/getall", 1, "csm_you_do_not_have_license_for_this_product")]
    [InlineData("/Crm/PartnerService/GetAll", -2, "Invalid license")]
    public async Task UnlicensedAreasRefuse(string path, int status, string message)
    {
        // Unwrap reads the status and message whether the route answers wrapped in "d" or not.
        JsonElement response = Unwrap(await Post(await host.AdminClient(), path, new { }));

        Assert.Equal(status, response.GetProperty("Status").GetInt32());
        Assert.Equal(message, response.GetProperty("Message").GetString());
    }

    [Fact]
    public async Task ThePresenceMonitorAnswers()
    {
        // Only the success status of the presence list is checked.
        JsonElement response = await Post(await host.AdminClient(), "/apps/tapresentmonitor/gettapresentlist", new { });

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
    }

    [Fact]
    public async Task AUsersPictureIsServedFromTheWebRoot()
    {
        // The folder is created under the web root in case it doesn't exist yet, and the file is
        // written there under the name the user's Picture field holds.
        string folder = Path.Combine(CodeksConfigManager.WebRootDirectory, "assets", "UserPictures");
        Directory.CreateDirectory(folder);
        byte[] picture = [0x89, 0x50, 0x4E, 0x47, 1, 2, 3];
        File.WriteAllBytes(Path.Combine(folder, "rest-test-user.png"), picture);
        var user = new User { Firstname = "Eva", Lastname = "Zupan", Username = "eva", Picture = "rest-test-user.png" };
        FentevoObjectCollection<User>.Save(user);

        using HttpResponseMessage response = await (await host.AdminClient()).GetAsync($"/UserPicture/{user.Id}");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The served bytes must equal the written bytes one for one, so the picture is returned as
        // it is stored.
        Assert.Equal(picture, await response.Content.ReadAsByteArrayAsync());
    }

    /// <summary>
    /// The saldo editor stores a user's leave for a year, read back from the database.
    /// </summary>
    [Fact]
    public async Task SaldoStoresAUsersLeave()
    {
        var user = new User { Firstname = "Luka", Lastname = "Horvat", Username = "luka", IsTimeAttendance = true };
        FentevoObjectCollection<User>.Save(user);
        // The leave is stored for the current year.
        int year = DateTime.Now.Year;

        JsonElement response = await Post(await host.AdminClient(), "/ta/userssaldo/saveusersleave", new
        {
            isLeave = true,
            UserSaldo = new[] { new { UserId = user.Id, ForYear = year, Month = 1, Leave = 25 } }
        });

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
        // The saldo is read back through the repository for the same user and year, with a month
        // argument of 0.
        Assert.Equal(25, Fentevo.Application.Repositories.TA.UserSaldoRepository.GetUserSaldoForMonth(user.Id, year, 0, false, false).Leave);
    }

    /// <summary>
    /// The trace history with no filter lists the newest traces (the administrator's login among them).
    /// </summary>
    [Fact]
    public async Task TraceHistoryWithoutFiltersListsTheTraces()
    {
        // Only Type is sent, with no filter, and aaData must hold at least one trace.
        JsonElement response = await Post(await host.AdminClient(), "/Access/Trace/GetTrace", new { Type = "History" });

        Assert.NotEmpty(response.GetProperty("aaData").EnumerateArray());
    }

    /// <summary>
    /// The trace service list names each service id once, though ServiceIds has aliases.
    /// </summary>
    [Fact]
    public async Task TraceServicesListEachServiceOnce()
    {
        JsonElement response = Unwrap(await Post(await host.AdminClient(), "/access/trace/getservices", new { }));
        // Each service comes back as a plain string.
        var services = response.GetProperty("ObjectTypes").EnumerateArray().Select(e => e.GetString()).ToList();

        // Enum.GetValues yields one entry for each member name, so aliases that share a value
        // repeat it. For example, two names for value 3 give 3 twice, and Distinct counts it once.
        // The list must have one entry for each distinct value, with no name repeated.
        Assert.Equal(Enum.GetValues<Fentevo.FentevoLib.Definitions.ServiceIds>().Distinct().Count(), services.Count);
        Assert.Equal(services.Count, services.Distinct().Count());
    }

    /// <summary>
    /// A user allowed to log in gets a session from the user login; one who is not is refused as an
    /// unknown username or password.
    /// </summary>
    [Fact]
    public async Task UserLoginAdmitsOnlyUsersAllowedToLogIn()
    {
        // One user may log in and one may not, and both are stored with the same kind of hashed
        // password.
        foreach (var (name, allowed) in new[] { ("petra", true), ("tone", false) })
        {
            var user = new User { Firstname = name, Lastname = "Zorko", Username = name, IsLoginAllowed = allowed };
            user.Password = Fentevo.FentevoLib.Utils.Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + name + "secret");
            FentevoObjectCollection<User>.Save(user);
        }

        // Each login uses a new client, so the second attempt can't reuse the first one's session.
        JsonElement admitted = await Post(host.NewClient(), "/addons/userlogin", new { Username = "petra", Password = "secret" });
        Assert.Equal(0, admitted.GetProperty("Status").GetInt32());
        // A success status alone is not enough: the answer must also carry a non-empty session id.
        Assert.False(string.IsNullOrEmpty(admitted.GetProperty("SessionId").GetString()));

        JsonElement refused = await Post(host.NewClient(), "/addons/userlogin", new { Username = "tone", Password = "secret" });
        // A user who is not allowed to log in gets -2, even though the password matches.
        Assert.Equal(-2, refused.GetProperty("Status").GetInt32());
    }

    /// <summary>
    /// Swagger describes the controllers (served in the Development environment, before login).
    /// </summary>
    [Fact]
    public async Task SwaggerDescribesTheApi()
    {
        using HttpResponseMessage response = await host.NewClient().GetAsync("/swagger/v1/swagger.json");

        // The Swagger document is fetched with a new client, before any login.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        JsonElement document = await response.Content.ReadFromJsonAsync<JsonElement>();
        // The login route's presence under "paths" shows that the controllers are included in the
        // document.
        Assert.True(document.GetProperty("paths").TryGetProperty("/access/login", out _));
    }

    /// <summary>
    /// Settings come as XML when the controller writes XML (ConfigureXml), with the status in it.
    /// </summary>
    [Fact]
    public async Task SettingsAnswerInXml()
    {
        HttpClient client = await host.AdminClient();
        using HttpResponseMessage response = await client.PostAsync("/access/settings/getappsettings", new StringContent("{}", System.Text.Encoding.UTF8, "application/json"));

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        string xml = await response.Content.ReadAsStringAsync();
        // The status is found as an XML element in the text, not as a JSON property.
        Assert.Contains("<status>0</status>", xml);
    }
    /// <summary>
    /// The overtime import reads the uploaded spreadsheet's tab the settings name and sets the hand
    /// overtime of the user the first column identifies.
    /// </summary>
    [Fact]
    public async Task TheOvertimeImportSetsAUsersOvertimeFromASpreadsheet()
    {
        // The personal id on the user is what the first column of the sheet must match.
        var user = new User { Firstname = "Maja", Lastname = "Kos", Username = "maja", PersonalId = "4711", IsTimeAttendance = true };
        FentevoObjectCollection<User>.Save(user);
        // The setting names the tab to read, and the worksheet below is created under that same
        // name.
        Fentevo.Application.Repositories.SettingsRepository.SetValue("taImportOvertimeTabName", "Overtime");
        var workbook = new ClosedXML.Excel.XLWorkbook();
        var sheet = workbook.AddWorksheet("Overtime");
        // Row 1 holds the headings, and row 2 holds the data: the personal id in column 1 and the
        // overtime in column 4.
        sheet.Cell(1, 1).Value = "PersonalId";
        sheet.Cell(1, 4).Value = "Overtime";
        sheet.Cell(2, 1).Value = "4711";
        sheet.Cell(2, 4).Value = "7:30";
        // The stream is never rewound, but ToArray copies the whole buffer whatever its position.
        var file = new MemoryStream();
        workbook.SaveAs(file);
        // The import is made for March of the current year, and forDate sends that date as
        // yyyy-MM-dd.
        DateTime month = new DateTime(DateTime.Now.Year, 3, 1);

        // The file travels as the multipart field "fileField" with an .xlsx name.
        using var form = new MultipartFormDataContent { { new ByteArrayContent(file.ToArray()), "fileField", "overtime.xlsx" } };
        using HttpResponseMessage response = await (await host.AdminClient()).PostAsync($"/TA/Import/ImportTADataDocument?forDate={month:yyyy-MM-dd}", form);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(0, (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Status").GetInt32());
        var saldo = Fentevo.Application.Repositories.TA.UserSaldoRepository.GetUserSaldoForMonth(user.Id, month.Year, month.Month);
        Assert.True(saldo.isHandOvertime);
        // "7:30" is stored as 450, that is 7 × 60 + 30, and the month is marked as holding a
        // hand-set overtime.
        Assert.Equal(450, saldo.HandOvertime);
    }

    /// <summary>
    /// A controller added through REST on a line with address 1 (a terminal address) is stored on
    /// that line.
    /// </summary>
    [Fact]
    public async Task AControllerIsAddedWithAddressOne()
    {
        Communication line = Fentevo.Application.Repositories.HardwareRepository.AddCommunicationLine("Hall", PelmeRia.CommType.TcpIp);

        // Id is the line the controller goes on. Keywords and Values are parallel arrays, here
        // Address = 1. RestartFENVIRO false keeps the hardware layer from being restarted.
        JsonElement response = await Post(await host.AdminClient(), "/access/hardware/addcontroller", new
        {
            Id = line.Id, Name = "Door", Type = "RegisT", Keywords = new[] { "Address" }, Values = new[] { "1" }, RestartFENVIRO = false
        });

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
        // The new controller's id comes from the answer, and its Parent must be the line's id.
        Assert.Equal(line.Id, FentevoObjectCollection<Controller>.Get(response.GetProperty("Id").GetInt32()).Parent);
    }

    /// <summary>
    /// An administrator without the hardware settings rights neither disconnects nor reconnects a
    /// controller: each answers the missing right.
    /// </summary>
    [Fact]
    public async Task AnAdministratorWithoutHardwareRightsDisconnectsNoController()
    {
        Communication line = HardwareRepository.AddCommunicationLine("Gate", PelmeRia.CommType.TcpIp);
        // A Focus7 controller at address 1 is stored on its own line, and its id is sent to both
        // routes.
        Controller controller = HardwareRepository.AddController(line.Id, "Gate", PelmeRia.ControllerType.Focus7, [new ControllerParameter(0, "Address", "1")]);
        // The client comes from AdministratorWithoutRights.
        HttpClient client = await AdministratorWithoutRights("hugo");

        foreach (string path in new[] { "/access/hardware/tempcontrollerdisconnect", "/access/hardware/reconnectcontroller" })
            Assert.Equal(Fentevo.Rest.Services.Hardware.HardwareServiceResponse.InsufficientRights, (await Post(client, path, new { Id = controller.Id })).GetProperty("Status").GetInt32());
    }

    /// <summary>
    /// A V7 line on the controller stand-in, with a controller on each of the addresses, as
    /// HardwareManager starts it: its controllers are added and polled.
    /// </summary>
    private static async Task<Communication> PolledV7Line(int port, params byte[] addresses)
    {
        // Every line built here uses the V7 protocol on the loopback host and the given port.
        Communication line = HardwareRepository.AddCommunicationLine("Search", PelmeRia.CommType.TcpIp);
        HardwareRepository.AddCommunicationParameter(line.Id, "Protocol", "V7");
        HardwareRepository.AddCommunicationParameter(line.Id, "Host", "127.0.0.1");
        HardwareRepository.AddCommunicationParameter(line.Id, "Port", port.ToString());
        foreach (byte address in addresses)
            HardwareRepository.AddController(line.Id, "Door " + address, PelmeRia.ControllerType.Focus7, [new ControllerParameter(0, "Address", address.ToString()), new ControllerParameter(0, "InUse", "true")]);
        // InitCommunication starts the line, so its controllers are polled from then on. Callers
        // that keep the line must remove it from FENVIRO themselves.
        await HardwareManager.Instance.InitCommunication(line.Id);
        return line;
    }

    /// <summary>
    /// The controller search on a line that is polled finds the line's controllers, and the line
    /// polls them again after it.
    /// </summary>
    [Fact]
    public async Task ASearchOnAPolledLineFindsItsControllersAndThePollGoesOn()
    {
        // The device answers as controllers at addresses 3 and 6, and the line is built on the
        // device's port with the same two addresses.
        using var device = new ControllerStandIn.ControllerStandIn(3, 6);
        Communication line = await PolledV7Line(device.Port, 3, 6);
        try
        {
            JsonElement response = await Post(await host.AdminClient(), "/access/hardware/discovercontrollers", new { Id = line.Id });

            // The discovered addresses must be exactly 3 and 6, in that order.
            Assert.Equal(new[] { 3, 6 }, response.GetProperty("DiscoveredControllers").EnumerateArray().Select(c => c.GetProperty("Address").GetInt32()));
            // The number of status requests is sampled after the search. Over 1.5 seconds it must
            // grow, which shows the line polls again.
            int polls = device.StatusRequests;
            await Task.Delay(1500);
            Assert.True(device.StatusRequests > polls, "the line polls no more after the search");
        }
        finally
        {
            // The line is removed in finally, so a failed assertion still stops its polling.
            HardwareManager.Instance.FENVIRO.RemoveCommLine(line.Id);
        }
    }

    /// <summary>
    /// The controller search on a line nobody answers on answers an empty list, and the server
    /// goes on answering.
    /// </summary>
    [Fact]
    public async Task ASearchWithNoReplyAnswersAnEmptyList()
    {
        // Binding to port 0 makes the system choose a free port. Stopping the listener right after
        // leaves no one listening on it.
        var closed = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        // No addresses are given, so the line has no controllers and nothing answers on its port.
        Communication line = await PolledV7Line(port);
        HttpClient client = await host.AdminClient();

        JsonElement response = await Post(client, "/access/hardware/discovercontrollers", new { Id = line.Id });

        Assert.Empty(response.GetProperty("DiscoveredControllers").EnumerateArray());
        // A further request on the same client must still get an answer after the search.
        await Post(client, "/access/hardware/all", new { });
    }

    [Fact]
    public async Task SupportedControllerTypesAreListed()
    {
        JsonElement response = await Post(await host.AdminClient(), "/access/hardware/getsupportedcontrollertypes", new { });

        // The list of supported controller types must not be empty.
        Assert.NotEmpty(response.GetProperty("SupportedControllerTypes").EnumerateArray());
    }

    /// <summary>
    /// A manual event on a user's main card is stored: the main card is a card the manual source
    /// accepts.
    /// </summary>
    [Fact]
    public async Task AManualEventOnAUsersMainCardIsStored()
    {
        // The user's main card is 4242, of type Card, and the user is a time-attendance user.
        var user = new User { Firstname = "Jure", Lastname = "Kovač", Username = "jure", Card = "4242", CardType = UserCardType.Card, IsTimeAttendance = true };
        FentevoObjectCollection<User>.Save(user);
        var group = new AccessesCollection { Name = "Staff", Type = AccessCollectionType.UserGroup };
        FentevoObjectCollection<AccessesCollection>.Save(group);
        int timetableId = Fentevo.Application.Repositories.TimetablesRepository.Save(new Timetable(Timetable.TimetableType.TA) { Name = "Office" });
        // The revision is dated a year back and carries the TA timetable, and the user is linked
        // to the group under it.
        var revision = new AccessRevision { UserId = user.Id, TimetableId = timetableId, RevisionDate = DateTime.Today.AddYears(-1) };
        Fentevo.Application.Repositories.AccessRevisionsRepository.Save(revision);
        Fentevo.DomainMaps.UserAccessGroupMap.Insert(new UserAccessGroup { Uid = user.Id, Aid = group.Id, AccessRevisionId = revision.Id });

        JsonElement response = await Post(await host.AdminClient(), "/ta/taeventseditor/tauserstats/addhardwareevent", new
        {
            UserId = user.Id, EventType = 1, EventTime = DateTime.Today.AddHours(8), EventSource = "Manual"
        });

        Assert.Equal(0, response.GetProperty("Status").GetInt32());
    }

    /// <summary>
    /// An ignore request for an event of another listed user in that user's approved (locked) month
    /// leaves the event as it was.
    /// </summary>
    [Fact]
    public async Task AnEventInAnotherListedUsersLockedMonthIsNotIgnored()
    {
        // Only the other user owns the event. The request below is made for the first user, and
        // lists the other user among its UserIds.
        var forUser = new User { Firstname = "Luka", Lastname = "Golob", Username = "luka", IsTimeAttendance = true };
        var other = new User { Firstname = "Nina", Lastname = "Golob", Username = "nina", IsTimeAttendance = true };
        FentevoObjectCollection<User>.Save(forUser);
        FentevoObjectCollection<User>.Save(other);
        // The event is an entry at 08:00 on a day of a fixed month.
        var hardwareEvent = new HardwareEvent { UserId = other.Id, EventId = EventNumbers.Entry, EventTime = new DateTime(2025, 3, 20, 8, 0, 0) };
        HardwareEventsRepository.Insert(hardwareEvent);
        // Both settings are switched on, and Load applies them to TASettings. The finally block
        // switches them off and loads again.
        SettingsRepository.SetValue("taPeriodWorktimeApproval", true);
        SettingsRepository.SetValue("taWorktmeApprovalLocksEditing", true);
        Fentevo.Application.Repositories.TA.TASettings.Load();
        try
        {
            // The other user's saldo for that month is marked approved, with an approver and an
            // approval date, which under the lock setting closes the month.
            var march = Fentevo.Application.Repositories.TA.UserSaldoRepository.GetUserSaldoForMonth(other.Id, 2025, 3);
            march.ApprovedByAdminId = 1;
            march.ApprovalDate = new DateTime(2025, 4, 2);
            Fentevo.Application.Repositories.TA.UserSaldoRepository.Update(march);

            await Post(await host.AdminClient(), "/ta/taeventseditor/tauserstats/updateday", new
            {
                ForUserId = forUser.Id, UserIds = new[] { other.Id }, DateFrom = new DateTime(2025, 4, 10), startDate = new DateTime(2025, 4, 10),
                IgnoreEventRequests = new[] { new { hardwareEvent.Id, IgnoreInTA = true } }, ChangeInfo = new { Notes = "test" }
            });

            // The event must keep IgnoreInTA false.
            Assert.False(HardwareEventsRepository.Select(hardwareEvent.Id).IgnoreInTA);
        }
        finally
        {
            SettingsRepository.SetValue("taPeriodWorktimeApproval", false);
            SettingsRepository.SetValue("taWorktmeApprovalLocksEditing", false);
            Fentevo.Application.Repositories.TA.TASettings.Load();
        }
    }

    /// <summary>
    /// The period recalculation computes each user in parallel under the request's write lock; it
    /// returns a result for each, and the next login is answered.
    /// </summary>
    [Fact]
    public async Task RecalculationOfTwoUsersReturnsAndTheServerGoesOn()
    {
        // Two time-attendance users are saved, and their ids are sent as one list.
        var users = new[] { new User { Firstname = "Rok", Lastname = "Vidmar", Username = "rok", IsTimeAttendance = true }, new User { Firstname = "Tina", Lastname = "Vidmar", Username = "tina", IsTimeAttendance = true } };
        foreach (User user in users)
            FentevoObjectCollection<User>.Save(user);
        HttpClient client = await host.AdminClient();

        JsonElement response = await Post(client, "/ta/taeventseditor/tauserstats/recalculateperiodevents", new
        {
            UserIds = users.Select(u => u.Id), DateFrom = DateTime.Today.AddDays(-2), DateTo = DateTime.Today, ChangeInfo = new { Notes = "test" }
        });

        // The answer must hold one recompute result for each of the two users.
        Assert.Equal(2, response.GetProperty("RecomputeResults").GetArrayLength());
        // A new administrator login must still be answered after the recalculation.
        await host.AdminClient();
    }

    /// <summary>
    /// A period recalculation replays the clockings of four days: each day keeps its own pair and
    /// minutes (the day before is closed when the next day's first clocking comes), and so does a
    /// recalculation of one of the days afterwards; the days count as work time and the period sum
    /// is their total.
    /// </summary>
    [Fact]
    public async Task APeriodRecalculationGivesEachDayItsOwnPair()
    {
        var user = new User { Firstname = "Ana", Lastname = "Zupan", Username = "ana", Card = "5151", CardType = UserCardType.Card, IsTimeAttendance = true };
        FentevoObjectCollection<User>.Save(user);
        int timetableId = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.TA) { Name = "Day shift" });
        // Entry and Exit intervals are both set with StartMin 360 and StopMin 1200, with IsTA and
        // CloseOpenInterval, and are enabled on every day of the week.
        foreach (IntervalTypes type in new[] { IntervalTypes.Entry, IntervalTypes.Exit })
            TimetablesRepository.CreateInterval(timetableId, new Interval { Type = type, Name = type.ToString(), StartMin = 360, StopMin = 1200, IsTA = true, CloseOpenInterval = true,
                Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true, Sunday = true }, true);
        var group = new AccessesCollection { Name = "Day staff", Type = AccessCollectionType.UserGroup };
        FentevoObjectCollection<AccessesCollection>.Save(group);
        // The revision is dated at the start of the year, before the recalculated days, so this
        // timetable is in force on every one of them.
        var revision = new AccessRevision { UserId = user.Id, TimetableId = timetableId, RevisionDate = new DateTime(2026, 1, 1) };
        AccessRevisionsRepository.Save(revision);
        Fentevo.DomainMaps.UserAccessGroupMap.Insert(new UserAccessGroup { Uid = user.Id, Aid = group.Id, AccessRevisionId = revision.Id });
        HttpClient client = await host.AdminClient();
        var day = new DateTime(2026, 12, 7);
        // The clockings are 08:00–16:00 on the first day, 07:30–15:30 on the second (31.5 and 39.5
        // hours), 08:00–16:00 on the third, and 08:20–16:00 on the fourth. Times before noon are
        // sent as event type 1, the others as 2.
        foreach (DateTime time in new[] { day.AddHours(8), day.AddHours(16), day.AddHours(31.5), day.AddHours(39.5), day.AddHours(56), day.AddHours(64), day.AddHours(80).AddMinutes(20), day.AddHours(88) })
            await Post(client, "/ta/taeventseditor/tauserstats/addhardwareevent", new { UserId = user.Id, EventType = time.Hour < 12 ? 1 : 2, EventTime = time, EventSource = "Manual" });

        // The whole four-day period is recalculated first, and the second day alone afterwards.
        // Both skip manual changes.
        await Post(client, "/ta/taeventseditor/tauserstats/recalculateperiodevents", new { UserIds = new[] { user.Id }, DateFrom = day, DateTo = day.AddDays(3), skipManual = true, ChangeInfo = new { Notes = "test" } });
        await Post(client, "/ta/taeventseditor/tauserstats/recalculatedayevents", new { ForUserId = user.Id, startDate = day.AddDays(1), skipManual = true, ChangeInfo = new { Notes = "test" } });

        JsonElement stats = await Post(client, "/ta/taeventseditor/tauserstats/gettauserstats", new { ForUserId = user.Id, DateFrom = day, DateTo = day.AddDays(3) });
        JsonElement attendance = stats.GetProperty("UserAttendanceData");
        // Each work interval is reduced to its day, its in time and its summed minutes.
        var days = attendance.GetProperty("WorkIntervals").EnumerateArray()
            .Select(w => (Day: w.GetProperty("startDay").GetDateTime(), In: w.GetProperty("InTime").GetDateTime(), Minutes: w.GetProperty("sumtime").GetInt32())).ToList();
        // Three days of 8 hours give 480 minutes each, and the last day starts at 08:20, so it
        // gives 460. Each day's pair keeps its own in time.
        Assert.Equal([(day, day.AddHours(8), 480), (day.AddDays(1), day.AddHours(31.5), 480), (day.AddDays(2), day.AddHours(56), 480), (day.AddDays(3), day.AddHours(80).AddMinutes(20), 460)], days);
        // 3 × 480 + 460 = 1900 minutes for the period.
        Assert.Equal(1900, attendance.GetProperty("periodSum").GetInt32());
        // The work time statistic, by its alias, must be the only statistic sum, and must also
        // total 1900.
        Assert.Equal([("WorkTime_0001", 1900)], attendance.GetProperty("StatisticSums").EnumerateArray()
            .Select(s => (s.GetProperty("Statistic").GetProperty("Alias").GetString(), s.GetProperty("StatSum").GetInt32())));
    }

    /// <summary>
    /// An employee lists the saldo transfers: read under the read lock, traced under the write lock.
    /// </summary>
    [Fact]
    public async Task SaldoTransfersAreListed()
    {
        var user = new User { Firstname = "Neja", Lastname = "Bizjak", Username = "neja", IsTimeAttendance = true, IsLoginAllowed = true };
        user.Password = Fentevo.FentevoLib.Utils.Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + "neja" + "secret");
        FentevoObjectCollection<User>.Save(user);
        HttpClient client = host.NewClient();
        // The employee logs in on a new client, so the list is read in the employee's session.
        await Post(client, "/addons/userlogin", new { Username = "neja", Password = "secret" });

        JsonElement response = await Post(client, "/access/saldotransferrequests/getall", new { });

        // Only the array kind is checked, so an empty list passes.
        Assert.Equal(JsonValueKind.Array, response.GetProperty("SaldoTransferRequest").ValueKind);
    }

    /// <summary>
    /// With a daily-sum setting, a day recalculation stores the day's sums in the setting's period,
    /// which it saves first.
    /// </summary>
    [Fact]
    public async Task ADayRecalculatesWithADailySumSetting()
    {
        // The setting sums the balance for each interval over daily periods. Saving it gives it
        // the id used below.
        var setting = new Fentevo.Domain.TA.TADailySumSetting { Name = "Balance", SumType = Fentevo.Domain.TA.TADailySumType.BalanceForInterval, PeriodType = Fentevo.Domain.TA.TADailySumPeriodType.Daily };
        Fentevo.Application.Repositories.TA.TADailySumRepository.SaveSetting(setting);
        var user = new User { Firstname = "Jan", Lastname = "Potocnik", Username = "jan", IsTimeAttendance = true };
        FentevoObjectCollection<User>.Save(user);

        // Only today is recalculated, for a user with no events.
        JsonElement response = await Post(await host.AdminClient(), "/ta/taeventseditor/tauserstats/recalculatedayevents", new { ForUserId = user.Id, startDate = DateTime.Today, ChangeInfo = new { Notes = "test" } });

        // One day gives exactly one recompute result.
        Assert.Single(response.GetProperty("RecomputeResults").EnumerateArray());
        // A stored sum must belong to this setting and carry a period id above zero, which shows
        // the period was saved before the sum.
        Assert.Contains(Fentevo.Application.Repositories.TA.TADailySumRepository.GetAllWithPrevious(user.Id, DateTime.Today, DateTime.Today, DateTime.Now), s => s.TADailySumSettingId == setting.Id && s.TADailySumPeriodId > 0);
    }

    /// <summary>
    /// An administrator who may only read the statistical tasks changes no daily-sum setting.
    /// </summary>
    [Fact]
    public async Task AnAdministratorWhoOnlyReadsChangesNoDailySumSetting()
    {
        // The setting is saved under the name "Overtime", and the rename attempt below must leave
        // that name unchanged.
        var setting = new TADailySumSetting { Name = "Overtime", SumType = TADailySumType.CustomSaving, PeriodType = TADailySumPeriodType.Yearly };
        Fentevo.Application.Repositories.TA.TADailySumRepository.SaveSetting(setting);
        // The new administrator is created through the REST route, and its id is taken from the
        // answer.
        int adminId = (await Post(await host.AdminClient(), "/access/admins/create", new { Admin = new { Username = "vida", Password = "secret" } })).GetProperty("Id").GetInt32();
        // Its one right is Read on the statistical tasks menu action, stored as a Service right.
        FentevoObjectCollection<AdminRight>.Save(new AdminRight(AdminRight.ObjectTypeEnum.Service, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.ta_manage_statistical_tasks.ToString()) { AdminId = adminId });
        HttpClient client = host.NewClient();
        await Post(client, "/access/login", new { Username = "vida", Password = "secret" });

        // The save sends the same id, sum type and period type under a new name.
        JsonElement response = await Post(client, "/TADailySums/SaveSetting", new { TADailySumSetting = new { setting.Id, Name = "Changed", setting.SumType, setting.PeriodType } });

        // The answer must be the MissingRight status, and the stored name must still be the old
        // one.
        Assert.Equal((int)Fentevo.Rest.Services.ServiceErrorStatuses.MissingRight, response.GetProperty("Status").GetInt32());
        Assert.Equal("Overtime", Fentevo.Application.Repositories.TA.TADailySumRepository.GetSetting(setting.Id).Name);
    }

    /// <summary>
    /// A time-attendance user and a place work schedules can be planned on.
    /// </summary>
    private static (User, Place) WorkSchedulable(string username)
    {
        // Both the user and the place are marked as time-attendance and work-schedulable. The
        // user's start date is a year back.
        var user = new User { Firstname = "Ana", Lastname = "Kos", Username = username, IsTimeAttendance = true, IsWorkSchedulable = true, TAStartDate = DateTime.Today.AddYears(-1) };
        FentevoObjectCollection<User>.Save(user);
        // The place's name includes the username, so each caller gets its own place.
        var place = new Place { Name = "Shop " + username, isTimeAttendance = true, IsWorkSchedulable = true };
        PlacesRepository.UpdatePlace(place);
        return (user, place);
    }

    /// <summary>
    /// Two new schedules of one user that overlap are refused together, in one batch as well.
    /// </summary>
    [Fact]
    public async Task TwoOverlappingWorkSchedulesInOneBatchAreRefused()
    {
        var (user, place) = WorkSchedulable("lana");
        var revision = new AccessRevision { UserId = user.Id, RevisionDate = DateTime.Today.AddDays(-1) };
        AccessRevisionsRepository.Save(revision);
        // A Cycle timetable is linked to the user and the place through an access row under a
        // revision dated yesterday.
        int timetableId = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.Cycle) { Name = "Shop shift" });
        AccessGroupsRepository.AddAccess(new Access { AccessRevisionId = revision.Id, UserId = user.Id, Place = place.Id, Timetable = timetableId });
        DateTime start = DateTime.Today.AddDays(1).AddHours(8);
        HttpClient client = await host.AdminClient();

        JsonElement response = await WithLicence(FentevoApplicationNumber.CodeksApps, FentevoAppsNumber.CodeksFlexibleWorkTimePlanner, () =>
            Post(client, "/WorkSchedule/SaveWorkSchedules", new { PlaceId = place.Id, WorkSchedules = new[] {
                new { UserId = user.Id, PlaceId = place.Id, StartTime = start, EndTime = start.AddHours(4) },
                new { UserId = user.Id, PlaceId = place.Id, StartTime = start.AddHours(2), EndTime = start.AddHours(6) } } }));

        Assert.Equal(-6, response.GetProperty("Status").GetInt32());
        // Neither schedule may be stored, not even the one that comes first.
        Assert.Empty(Fentevo.Application.Repositories.TA.WorkScheduleRepository.GetAll(user.Id, start, start.AddDays(1)));
    }

    /// <summary>
    /// A work schedule on a day of a locked month is not deleted.
    /// </summary>
    [Fact]
    public async Task AWorkScheduleInALockedMonthIsNotDeleted()
    {
        var (user, place) = WorkSchedulable("tina");
        // AddDays(1 - Day) gives the first day of this month (on the 17th it steps back 16 days),
        // AddMonths(-1) moves to the month before, and the time is 08:00.
        DateTime start = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-1).AddHours(8);
        var schedule = new WorkSchedule { UserId = user.Id, PlaceId = place.Id, StartTime = start, EndTime = start.AddHours(8) };
        // The schedule is saved directly through the repository, so only the delete goes through
        // REST.
        Fentevo.Application.Repositories.TA.WorkScheduleRepository.Save(schedule);
        DateTime locked = Fentevo.Application.Repositories.TA.TASettings.EditingLockMonth;
        // The lock month is set to the last day of that earlier month: one month after the start,
        // minus one day, with the time dropped. The old value is restored in finally.
        Fentevo.Application.Repositories.TA.TASettings.EditingLockMonth = start.AddMonths(1).AddDays(-1).Date;
        HttpClient client = await host.AdminClient();
        try
        {
            JsonElement response = await WithLicence(FentevoApplicationNumber.CodeksApps, FentevoAppsNumber.CodeksFlexibleWorkTimePlanner, () =>
                Post(client, "/WorkSchedule/DeleteWorkSchedules", new { PlaceId = place.Id, WorkSchedules = new[] { new { schedule.Id } } }));

            Assert.Equal(-6, response.GetProperty("Status").GetInt32());
            // The refused delete must leave the schedule in place.
            Assert.NotNull(Fentevo.Application.Repositories.TA.WorkScheduleRepository.Select(schedule.Id));
        }
        finally { Fentevo.Application.Repositories.TA.TASettings.EditingLockMonth = locked; }
    }

    /// <summary>
    /// A generated report is stored in the administrator's folder its url names, and downloads.
    /// </summary>
    [Fact]
    public async Task AGeneratedReportDownloadsFromItsUrl()
    {
        HttpClient client = await host.AdminClient();
        // Report type 200 is asked for in xlsx, and the answer's url is fetched with the same
        // client.
        JsonElement report = await Post(client, "/access/reports/generate", new { ReportType = 200, OutputFormat = "xlsx" });

        using HttpResponseMessage file = await client.GetAsync(report.GetProperty("url").GetString());

        Assert.Equal(HttpStatusCode.OK, file.StatusCode);
        // The download must succeed and hold at least one byte.
        Assert.NotEmpty(await file.Content.ReadAsByteArrayAsync());
    }

    /// <summary>
    /// A travel order's report counts an expense paid in another currency at its price converted
    /// to the home currency, in the expense's amount and in the total.
    /// </summary>
    [Fact]
    public async Task ATravelOrderReportCountsAForeignExpenseAtItsConvertedPrice()
    {
        var user = new User { Firstname = "Eva", Lastname = "Kranjc", Username = "eva" };
        FentevoObjectCollection<User>.Save(user);
        // Inserting the travel order returns its id, which the expense and the report both use.
        int orderId = Fentevo.DomainMaps.TravelOrderMap.Insert(new TravelOrder { UserId = user.Id, TravelOrderNumber = 7 });
        // The expense costs 100 in USD and is converted to 92.
        Fentevo.DomainMaps.TravelOrderExpenseMap.Insert(new TravelOrderExpense { TravelOrderId = orderId, ExpenseDate = DateTime.Today, TravelExpenseTypeId = TravelExpenseTypeRepository.Add("Parking"), Price = 100m, CurrencyCode = "USD", ConvertedPrice = 92m });
        HttpClient client = await host.AdminClient();

        JsonElement report = await Post(client, "/access/reports/generate", new { ReportType = 131, TravelOrderId = orderId, OutputFormat = "csv" });

        string csv = await client.GetStringAsync(report.GetProperty("url").GetString());
        // Both amounts are formatted with F2 in the current culture, for example 92.00 where the
        // decimal mark is a point. The converted amount must appear with EUR, and the unconverted
        // one must not.
        Assert.Contains($"{92m:F2} EUR", csv);
        Assert.DoesNotContain($"{100m:F2} EUR", csv);
    }

    /// <summary>
    /// An administrator gets no file from the user folder of its own id: a generated file's folder
    /// is that of the caller's session type as well as of its id.
    /// </summary>
    [Fact]
    public async Task AnAdministratorGetsNoFileFromTheUserFolderOfItsId()
    {
        HttpClient client = host.NewClient();
        // The login answer gives the administrator's id.
        int id = (await Post(client, "/access/login", new { Username = "admin", Password = "admin" })).GetProperty("Admin").GetProperty("Id").GetInt32();
        // The folder is built from the User session type and that same id.
        string folder = Path.Combine(CodeksConfigManager.GeneratedReportsDirectory, Fentevo.FentevoLib.Definitions.SessionTypes.User.ToString(), id.ToString());
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "users-report.txt"), "a user's report");

        using HttpResponseMessage file = await client.GetAsync($"/assets/GeneratedReports/User/{id}/users-report.txt");

        // The file is written into that folder, yet the administrator's session must get NotFound
        // for it.
        Assert.Equal(HttpStatusCode.NotFound, file.StatusCode);
    }

    /// <summary>
    /// An uploaded PNG is stored as a user picture at the size asked for, and the user's picture
    /// reads it back.
    /// </summary>
    [Fact]
    public async Task APngUploadsAsAUserPictureAndReadsBack()
    {
        // The user's Picture already names the file that the upload writes.
        var user = new User { Firstname = "Zala", Lastname = "Kovac", Username = "zala", Picture = "rest-upload.png" };
        FentevoObjectCollection<User>.Save(user);
        // A blank 40 × 40 bitmap is encoded as a PNG at quality 100.
        using var png = new SkiaSharp.SKBitmap(40, 40).Encode(SkiaSharp.SKEncodedImageFormat.Png, 100);
        HttpClient client = await host.AdminClient();

        using var form = new MultipartFormDataContent { { new ByteArrayContent(png.ToArray()), "fileField", "rest-upload.png" } };
        (await client.PostAsync("/ImageUpload/UserPictures/rest-upload.png/20/20", form)).Dispose();

        byte[] picture = await client.GetByteArrayAsync($"/UserPicture/{user.Id}");
        // The picture read back must decode to a width of 20, half the uploaded width.
        Assert.Equal(20, SkiaSharp.SKBitmap.Decode(picture).Width);
    }

    /// <summary>
    /// The statistics export writes a line for each user and exported statistic (here the error
    /// statistic of the user's days without events), served from its url.
    /// </summary>
    [Fact]
    public async Task TheStatisticsExportHoldsTheUsersData()
    {
        var user = new User { Firstname = "Ema", Lastname = "Golob", Username = "ema", PersonalId = "815", IsTimeAttendance = true };
        FentevoObjectCollection<User>.Save(user);
        // The statistic named E000 is switched to Export and saved, so the export includes it.
        Statistic error = FentevoObjectCollection<Statistic>.GetAll().Single(s => s.Name == "E000");
        error.Export = true;
        FentevoObjectCollection<Statistic>.Save(error);
        DateTime from = DateTime.Today.AddDays(-7);
        HttpClient client = await host.AdminClient();

        // The export type and format are sent as strings here, not as stored numbers.
        JsonElement export = await Post(client, "/ta/export/generate", new { ExportType = "STATS", ExportFormat = "CSV", UserIds = new[] { user.Id }, FromDate = from, ToDate = DateTime.Today });

        string csv = await client.GetStringAsync(export.GetProperty("url").GetString());
        // The fields are separated by semicolons: personal id, last name, first name, from date,
        // to date and the statistic's name, with the dates as yyyy-MM-dd.
        Assert.Contains($"815;Golob;Ema;{from:yyyy-MM-dd};{DateTime.Today:yyyy-MM-dd};E000;", csv);
    }

    /// <summary>
    /// A worktime or present users report whose file can't be saved, here in a format no file is
    /// written in, is answered as not generated instead of with the name of the missing file.
    /// </summary>
    [Theory]
    [InlineData(190)]
    [InlineData(118)]
    public async Task AWorktimeReportThatCannotBeSavedIsNotGenerated(int reportType)
    {
        // Both report types get the output format "None" over the last seven days, and both must
        // answer -7.
        JsonElement report = await Post(await host.AdminClient(), "/ta/reports/generate", new { ReportType = reportType, OutputFormat = "None", FromTime = DateTime.Today.AddDays(-7), ToTime = DateTime.Today });

        Assert.Equal(-7, report.GetProperty("Status").GetInt32());
    }

    /// <summary>
    /// The statistics export asked for in xml writes the list of users' statistics as XML.
    /// </summary>
    [Fact]
    public async Task TheStatisticsExportInXmlIsWrittenAsXml()
    {
        HttpClient client = await host.AdminClient();

        // No users are named, yet the file must still open with the userstatslist element.
        JsonElement export = await Post(client, "/ta/export/generate", new { ExportType = "STATS", ExportFormat = "XML", UserIds = Array.Empty<int>(), FromDate = DateTime.Today.AddDays(-7), ToDate = DateTime.Today });

        string xml = await client.GetStringAsync(export.GetProperty("url").GetString());
        Assert.Contains("<userstatslist", xml);
    }

    /// <summary>
    /// The presence report fills the column of a custom user field named in the settings with
    /// each user's value.
    /// </summary>
    [Fact]
    public async Task ThePresenceReportFillsACustomFieldColumn()
    {
        // The user's CustomField1 holds the value the report must show.
        var user = new User { Firstname = "Tina", Lastname = "Rozman", Username = "tina", IsTimeAttendance = true, CustomField1 = "Badge-77" };
        FentevoObjectCollection<User>.Save(user);
        // The setting gives custom field 1 a column name, and the finally block sets it back to
        // empty.
        SettingsRepository.SetValue("UserCustomField1", "Badge");
        try
        {
            HttpClient client = await host.AdminClient();
            // Report type 118 is asked for in csv, with no period sent.
            JsonElement report = await Post(client, "/ta/reports/generate", new { ReportType = 118, OutputFormat = "csv" });

            string csv = await client.GetStringAsync(report.GetProperty("url").GetString());
            Assert.Contains("Badge-77", csv);
        }
        finally
        {
            SettingsRepository.SetValue("UserCustomField1", "");
        }
    }

    /// <summary>
    /// A right-aligned field of the payroll lines export (7) cut to a maximum length shorter than
    /// its width keeps the start of the data, not the blanks that align it.
    /// </summary>
    [Fact]
    public async Task ARightAlignedPayrollFieldCutShorterThanItsWidthKeepsItsData()
    {
        // The last name has eight letters, so it can be cut, and ExportId gives the user an export
        // id.
        var user = new User { Firstname = "Ana", Lastname = "Smithson", Username = "anas", ExportId = "A1", IsTimeAttendance = true };
        FentevoObjectCollection<User>.Save(user);
        // The timetable sets 480 for every day of the week, so each day in the range is a work
        // day.
        int timetableId = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.TA) { Name = "Payroll shift", WorkMonday = 480, WorkTuesday = 480, WorkWensday = 480, WorkThursday = 480, WorkFriday = 480, WorkSaturday = 480, WorkSunday = 480 });
        var group = new AccessesCollection { Name = "Payroll staff", Type = AccessCollectionType.UserGroup };
        FentevoObjectCollection<AccessesCollection>.Save(group);
        var revision = new AccessRevision { UserId = user.Id, TimetableId = timetableId, RevisionDate = DateTime.Today.AddYears(-1) };
        AccessRevisionsRepository.Save(revision);
        Fentevo.DomainMaps.UserAccessGroupMap.Insert(new UserAccessGroup { Uid = user.Id, Aid = group.Id, AccessRevisionId = revision.Id });
        Statistic error = FentevoObjectCollection<Statistic>.GetAll().Single(s => s.Name == "E000");
        // The statistic's InfoType is kept before being set to "X", so the finally block can
        // restore it along with the line setting.
        string infoType = error.InfoType;
        error.Export = true;
        error.InfoType = "X";
        FentevoObjectCollection<Statistic>.Save(error);
        // The line template for infotype X writes the last name in brackets through the field
        // USER_LASTNAME()10.3.
        SettingsRepository.SetValue("SAPExportLine0", "StatInfotypeLine_X=[{USER_LASTNAME()10.3}]");
        try
        {
            HttpClient client = await host.AdminClient();
            JsonElement export = await WithLicence(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonSAPExport, () =>
                Post(client, "/ta/export/generate", new { ExportType = 7, UserIds = new[] { user.Id }, FromDate = DateTime.Today.AddDays(-7), ToDate = DateTime.Today }));

            string lines = await client.GetStringAsync(export.GetProperty("url").GetString());
            // Right-aligned in a width of 10, the name would start with two blanks. Cut to 3, it
            // keeps "Smi", the start of the data, and not two blanks and an "S".
            Assert.Contains("[Smi]", lines);
        }
        finally
        {
            SettingsRepository.SetValue("SAPExportLine0", "");
            error.InfoType = infoType;
            FentevoObjectCollection<Statistic>.Save(error);
        }
    }
}
