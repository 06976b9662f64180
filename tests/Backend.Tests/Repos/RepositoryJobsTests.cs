/*
 * Checks repository jobs against the SQLite database that RepositoryTests.OpenDatabase sets up at
 * the start of each test. Each test writes rows through a map or a repository, then reads them
 * back through the repository queries the application calls. The only state shared between tests
 * is that database, so every test opens it first. The Database collection keeps these tests from
 * running in parallel with others in that collection. AddUser is the common helper for tests that
 * need a time-attendance user to point rows at.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Reports.Hotel;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Crm;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Services;
using Fentevo.Application.Services.ImportCommands;
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using Fentevo.Domain.Mail;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using MimeKit;
using Xunit;

namespace Backend.Tests.Repos;

/// <summary>
/// The repositories written from their callers: each job through the repository over a fresh SQLite
/// database, then the rules the jobs rest on.
/// </summary>
[Collection("Database")]
public class RepositoryJobsTests
{
    /// <summary>
    /// Inserts a time-attendance user whose TA start date lies before every date the tests use. The
    /// id returned by Add is written back onto the object so later rows can point at the user.
    /// </summary>
    private static User AddUser(string first, string last)
    {
        // The card is a random six-digit number from 100000 to 999998, because Next excludes its
        // upper bound.
        var user = new User { Firstname = first, Lastname = last, Card = Random.Shared.Next(100000, 999999).ToString(), IsTimeAttendance = true, TAStartDate = new DateTime(2025, 1, 1) };
        user.Id = UsersRepository.Add(user);
        return user;
    }

    [Fact]
    public void HotelReservationHoldsItsRoomsAndGuestsAndFollowsTheCheckIns()
    {
        // Comes first because every map and repository call below works on the database it opens.
        RepositoryTests.OpenDatabase();
        var reservation = new HotelReservation { Firstname = "Group A", TimeIn = new DateTime(2026, 5, 4, 14, 0, 0), TimeOut = new DateTime(2026, 5, 6, 10, 0, 0), NumberOfRooms = 1 };
        // The room and guest rows below use reservation.Id, so Insert is expected to fill it in.
        HotelReservationMap.Insert(reservation);
        HotelReservationRoomMap.Insert(new HotelReservationRoom { ReservationId = reservation.Id, RoomId = 7 });
        var ana = new HotelReservationGuest { ReservationId = reservation.Id, Firstname = "Ana", Lastname = "Novak", TimeIn = reservation.TimeIn, TimeOut = reservation.TimeOut };
        var ivo = new HotelReservationGuest { ReservationId = reservation.Id, Firstname = "Ivo", Lastname = "Horvat", TimeIn = reservation.TimeIn, TimeOut = reservation.TimeOut };
        HotelReservationRepository.SaveHotelReservationGuest(ana);
        HotelReservationRepository.SaveHotelReservationGuest(ivo);
        // The card goes to Ana only, using the id that SaveHotelReservationGuest gave her.
        HotelReservationRepository.AddHotelReservationGuestCard(new HotelReservationGuestCards { HotelReservationGuestId = ana.Id, Card = "5551", CardType = GuestCardTypes.Card });

        var read = HotelReservationRepository.GetHotelReservationById(reservation.Id);
        Assert.Equal(7, Assert.Single(read.ReservedRooms).RoomId);
        Assert.Equal("5551", Assert.Single(read.ReservationGuest.Single(g => g.Id == ana.Id).GuestCards).Card);
        // the room is taken for an overlapping stay, free after the departure
        Assert.Single(HotelReservationRepository.GetReservationsOnRoom(7, new DateTime(2026, 5, 5), new DateTime(2026, 5, 7)));
        // The stay runs from 4 May 14:00 to 6 May 10:00. A query starting exactly at 6 May 10:00
        // finds nothing, so the departure moment already counts as free.
        Assert.Empty(HotelReservationRepository.GetReservationsOnRoom(7, new DateTime(2026, 5, 6, 10, 0, 0), new DateTime(2026, 5, 8)));

        // The status follows the reservation's ActiveVisitor rows. With none it is Pending, with
        // one of two guests present CheckingIn, with both present CheckedIn, with one gone again
        // CheckingOut, and with both gone Done.
        Assert.Equal(ReservationStatus.Pending, HotelReservationRepository.GetHotelReservationStatus(reservation.Id));
        var anaIn = new ActiveVisitor { Firstname = "Ana", Lastname = "Novak", ReservationId = reservation.Id, PresentStatus = true, TimeIn = reservation.TimeIn, TimeOut = reservation.TimeOut };
        ActiveVisitorMap.Insert(anaIn);
        Assert.Equal(ReservationStatus.CheckingIn, HotelReservationRepository.GetHotelReservationStatus(reservation.Id));
        var ivoIn = new ActiveVisitor { Firstname = "Ivo", Lastname = "Horvat", ReservationId = reservation.Id, PresentStatus = true, TimeIn = reservation.TimeIn, TimeOut = reservation.TimeOut };
        ActiveVisitorMap.Insert(ivoIn);
        Assert.Equal(ReservationStatus.CheckedIn, HotelReservationRepository.GetHotelReservationStatus(reservation.Id));
        // Leaving is recorded by clearing PresentStatus on the existing visitor row, not by
        // deleting the row.
        anaIn.PresentStatus = false;
        ActiveVisitorMap.Update(anaIn);
        Assert.Equal(ReservationStatus.CheckingOut, HotelReservationRepository.GetHotelReservationStatus(reservation.Id));
        ivoIn.PresentStatus = false;
        ActiveVisitorMap.Update(ivoIn);
        Assert.Equal(ReservationStatus.Done, HotelReservationRepository.GetHotelReservationStatus(reservation.Id));

        // the detailed guest report writes each first name under its Firstname header
        CodeksConfigManager.Configure(false);
        // The date range, 4 to 6 May, covers the reservation so that both guests appear in the
        // report.
        var report = new VisitorsReport(new ReportCreatorInfo("en"));
        report.GenerateReport(new HotelReportFilters { DateFrom = new DateTime(2026, 5, 4), DateTo = new DateTime(2026, 5, 6), IsHotelKitReport = false });
        var header = report.Sheet.Cells.First(c => c.StringValue == "Firstname");
        // Reads the four cells below the Firstname header in the same column. Range(header row +
        // 1, 4) yields the next four row indexes.
        var firstnames = Enumerable.Range(header.Row.Index + 1, 4).Select(r => report.Sheet.Cells[r, header.Column.Index].StringValue).ToList();
        Assert.Contains("Ana", firstnames);
        // Lastname values turning up in this column would mean the columns are shifted against
        // their headers.
        Assert.DoesNotContain("Novak", firstnames);
    }

    /// <summary>
    /// Subclass whose only purpose is to expose the base report's workSheet, so the test can read
    /// cells after GenerateReport.
    /// </summary>
    private class VisitorsReport(ReportCreatorInfo creatorInfo) : HotelVisitorsReport(creatorInfo)
    {
        public GemBox.Spreadsheet.ExcelWorksheet Sheet => workSheet;
    }

    [Fact]
    public void ImportedLeaveOpensTheYearAndAChangedOpeningMovesTheCalculatedDays()
    {
        RepositoryTests.OpenDatabase();
        var user = AddUser("Ana", "Novak");
        // A yearly standard-leave setting with a twelve-month period.
        var setting = new TADailySumSetting { SumType = TADailySumType.StandardLeave, PeriodType = TADailySumPeriodType.Yearly, PeriodTypeToMonths = 12, PeriodTypeToDays = -1 };
        TADailySumRepository.SaveSetting(setting);
        var saldo = UserSaldoRepository.GetUserSaldoForMonth(user.Id, 2026, 0);
        // Leave is kept in minutes. 25 × 480 + 120 = 12120 minutes, which reads back below as 25
        // whole days of 480 minutes plus 120 minutes.
        saldo.Leave = 25 * 480 + 120;
        UserSaldoRepository.Update(saldo);

        // Importing from 1 January creates the yearly period and the opening record that the next
        // lines read.
        TADailySumRepository.ImportLeave(saldo, new DateTime(2026, 1, 1));

        // The period that holds 1 March ends on 31 December, so the import opened the whole
        // calendar year.
        var period = Assert.Single(TADailySumRepository.GetPeriods(user.Id, new DateTime(2026, 3, 1), new DateTime(2026, 3, 1)));
        Assert.Equal(new DateTime(2026, 12, 31), period.DateTo);
        var opening = Assert.Single(TADailySumRepository.GetAllWithPrevious(user.Id, new DateTime(2026, 1, 1), new DateTime(2026, 1, 1), DateTime.Now));
        Assert.Equal((25, 120), (opening.ClosingCount, opening.ClosingMinutes));

        // two calculated days after it, then a hand-set day, then another calculated one
        var days = new[] { 10, 11, 20, 21 }.Select(d => new TADailySum(user.Id, setting.Id, period.Id, new DateTime(2026, 3, d))
        {
            RecordType = d == 20 ? TADailySumRecordType.Manual : TADailySumRecordType.Daily,
            InitialCount = 25, ClosingCount = 24,
        }).ToList();
        // Saves four days in March. Days 10, 11 and 21 are Daily records and day 20 is Manual;
        // each goes from 25 at its start to 24 at its close.
        days.ForEach(ds => TADailySumRepository.Save(ds));

        // Raises the period's opening from 25 to 27 days. The calculated days after the opening
        // are expected to move by the difference of 2.
        TADailySumRepository.SetPeriodInitialValues(user, setting, period, 27, 0, 27, 0, DateTime.Now);

        // The map is keyed by day of the month, so the entries are after[10], after[11], after[20]
        // and after[21].
        var after = TADailySumRepository.GetAllWithPrevious(user.Id, new DateTime(2026, 3, 1), new DateTime(2026, 3, 31), DateTime.Now).ToDictionary(ds => ds.startDay.Day);
        // Closing 24 plus the shift (27 − 25) gives 26.
        Assert.Equal(26, after[10].ClosingCount);
        Assert.Equal(26, after[11].ClosingCount);
        // the hand-set day keeps its closing and only takes the new opening; the walk stops there
        Assert.Equal((27, 24), (after[20].InitialCount, after[20].ClosingCount));
        // Day 21 keeps its 24 because the walk stopped at the Manual day 20.
        Assert.Equal(24, after[21].ClosingCount);
    }

    [Fact]
    public void ReceivedMailKeepsItsPartsAndIsFoundByContentIdAndInThePagedList()
    {
        RepositoryTests.OpenDatabase();
        // Builds an HTML body whose image refers to a linked resource by content id, plus one
        // ordinary file attachment.
        var builder = new BodyBuilder { TextBody = "Order 42 attached", HtmlBody = "<p>Order 42</p><img src=\"cid:logo1\">" };
        var logo = builder.LinkedResources.Add("logo.png", new byte[] { 1, 2, 3 });
        logo.ContentId = "logo1";
        builder.Attachments.Add("order.txt", System.Text.Encoding.UTF8.GetBytes("42 pieces"));
        var message = new MimeMessage { Subject = "New order", Body = builder.ToMessageBody() };
        message.From.Add(new MailboxAddress("Shop", "shop@example.org"));
        message.To.Add(new MailboxAddress("Desk", "desk@example.org"));

        // Converts the MIME message into a ReceivedMail. Its attachment objects are written only
        // after the mail id is known.
        var mail = MailRepository.CreateFromMimeMessage<ReceivedMail>(message);
        int id = MailRepository.SaveReceived(mail);
        foreach (var attachment in mail.Attachments)
        {
            // Each attachment row points at the mail id that SaveReceived returned, and is then
            // inserted on its own.
            attachment.ReceivedMailId = id;
            ReceivedMailAttachmentMap.Insert(attachment);
        }

        // Both the linked logo and order.txt count as attachments.
        Assert.Equal(2, mail.AttachmentCount);
        Assert.Equal("New order", MailRepository.GetReceived(id).Subject);
        // A "cid:" reference from the HTML body finds the linked resource. The stream comes back
        // as a MemoryStream holding the logo's bytes.
        using (var stream = MailRepository.GetReceivedMailAttachment(id, "cid:logo1", false))
            Assert.Equal(new byte[] { 1, 2, 3 }, ((MemoryStream)stream).ToArray());
        var orderFile = MailRepository.GetReceivedMailAttachments(id).Single(a => a.FileName == "order.txt");
        // The file is fetched by its attachment id, and its bytes come back unchanged.
        Assert.Equal("42 pieces", System.Text.Encoding.UTF8.GetString(MailRepository.GetReceivedMailAttachmentById(orderFile.Id).Content));

        int total = 0, shown = 0;
        // A search for "order" finds this mail, whose subject and bodies contain it. A search for
        // "invoice" finds nothing. The total and shown counters are passed by ref and reused by
        // the second call.
        Assert.Single(MailRepository.GetReceivedPaged(0, 10, null, null, new DataTablesSearch { Value = "order" }, ref total, ref shown, false));
        Assert.Empty(MailRepository.GetReceivedPaged(0, 10, null, null, new DataTablesSearch { Value = "invoice" }, ref total, ref shown, false));
    }

    [Fact]
    public void PermitsHoldWhenApprovedAndPendingOnesAreAskedFor()
    {
        RepositoryTests.OpenDatabase();
        var user = AddUser("Ana", "Novak");
        // Both permits belong to the same user in April. The approved one is on 2 April and the
        // pending one on 3 April.
        var approved = new Permit { UserId = user.Id, fromTime = new DateTime(2026, 4, 2, 10, 0, 0), toTime = new DateTime(2026, 4, 2, 11, 0, 0), Status = AnnounceStatus.Approved, KeyCode = 3, DateRequested = new DateTime(2026, 4, 1) };
        var pending = new Permit { UserId = user.Id, fromTime = new DateTime(2026, 4, 3, 10, 0, 0), toTime = new DateTime(2026, 4, 3, 11, 0, 0), Status = AnnounceStatus.Pending, KeyCode = 3, DateRequested = new DateTime(2026, 4, 1) };
        PermitsRepository.Insert(approved);
        PermitsRepository.Insert(pending);

        // The permit infos list only the approved permit.
        Assert.Equal(approved.Id, Assert.Single(PermitsRepository.GetPermitInfos(user.Id, new DateTime(2026, 4, 1), new DateTime(2026, 4, 30))).PermitId);
        // GetPermits for a list of users returns both permits in April, the pending one included.
        Assert.Equal(2, PermitsRepository.GetPermits(new List<int> { user.Id }, new DateTime(2026, 4, 1), new DateTime(2026, 4, 30), true).Count);
        // a permit of another day is not in the day's list
        Assert.Empty(PermitsRepository.GetPermits(user.Id, new DateTime(2026, 4, 4), new DateTime(2026, 4, 4), true));

        // the user's own permits in the processing list
        var own = PermitsRepository.GetPendingPermits(user.Id, null, null, null, null, null, null, null, null, null, null, null, null, null, new List<AnnounceStatus> { AnnounceStatus.Pending });
        Assert.Equal(pending.Id, Assert.Single(own).Id);
        Assert.Equal("Novak", own[0].Lastname);
    }

    [Fact]
    public void CountersKeepTheirRangeAndParkingCountersFollowTheLocation()
    {
        RepositoryTests.OpenDatabase();
        // A counter without Wrap clamps to its range: 12 becomes 10 and −3 becomes 0.
        var plain = new Counter { Name = "Hall", MinValue = 0, MaxValue = 10 };
        CountersRepository.Create(plain);
        Assert.Equal(10, CountersRepository.SetValue(plain, 12));
        Assert.Equal(0, CountersRepository.SetValue(plain, -3));
        var wrapping = new Counter { Name = "Ticket", MinValue = 1, MaxValue = 99, Wrap = true };
        CountersRepository.Create(wrapping);
        // A wrapping counter on 1–99 set to 100 comes back to its minimum, 1.
        Assert.Equal(1, CountersRepository.SetValue(wrapping, 100));

        var master = new Counter { MaxValue = 50, IsMaster = true };
        var child = new Counter { MaxValue = 20 };
        // The child is listed before the master. UpdateParkingCounters stores both as Parking
        // counters at location 4, fills in their ids, and sets the child's ParentId to the
        // master's id.
        CountersRepository.UpdateParkingCounters(ParkingCounterType.Department, 4, new List<Counter> { child, master }, "en");
        var atLocation = CountersRepository.GetAll().Where(c => c.Type == CounterType.Parking && c.CounterLocationId == 4).ToList();
        Assert.Equal(2, atLocation.Count);
        Assert.Equal(master.Id, atLocation.Single(c => !c.IsMaster).ParentId);

        // a counter no longer given is removed
        CountersRepository.UpdateParkingCounters(ParkingCounterType.Department, 4, new List<Counter> { master }, "en");
        Assert.Null(CountersRepository.Get(child.Id));
        Assert.NotNull(CountersRepository.Get(master.Id));
    }

    /// <summary>
    /// A place counter's condition on the presence before the event does not hold for a user who
    /// was off the clock.
    /// </summary>
    [Fact]
    public void ACounterConditionOnTheOldPresenceFailsForAUserWhoWasOffTheClock()
    {
        RepositoryTests.OpenDatabase();
        // The TA settings are loaded before the event context and the condition are evaluated.
        TASettings.Load();
        var user = AddUser("Ana", "Novak");
        // A status whose second argument is false, used as the user's presence before the event.
        var offTheClock = new TAUserStatus(user.Id, false);
        var ec = new EventContext(new HardwareEvent { UserId = user.Id, EventId = EventNumbers.Entry, EventTime = new DateTime(2026, 3, 2, 8, 0, 0) }, user, null, offTheClock, null, null, 0, false);

        // A condition asking for a present user before the event evaluates to false for this
        // status.
        Assert.False(PlaceCountersRepository.EvaluateCondition(new Condition { COldTAPresence = TAPresenceFilter.Present }, ec));
    }

    /// <summary>
    /// The trace of one user, asked for with the user-record queries and the logins, leaves out
    /// another user's logins.
    /// </summary>
    [Fact]
    public void AUsersTraceWithTheRecordQueriesLeavesOutAnotherUsersLogins()
    {
        RepositoryTests.OpenDatabase();
        var ana = AddUser("Ana", "Novak");
        var bor = AddUser("Bor", "Kos");
        // Two logins, one for each user, an hour apart on the same day.
        TraceMessageMap.Insert(new TraceMessage { UserId = ana.Id, Action = TraceAction.Login, Time = new DateTime(2026, 3, 2, 8, 0, 0) });
        TraceMessageMap.Insert(new TraceMessage { UserId = bor.Id, Action = TraceAction.Login, Time = new DateTime(2026, 3, 2, 9, 0, 0) });

        // Filtering by Ana's id keeps only her login, even though the action list holds both Login
        // and SimpleQuery.
        var trace = TraceRepository.GetTrace(userId: new List<int> { ana.Id }, traceAction: new List<TraceAction> { TraceAction.SimpleQuery, TraceAction.Login });

        Assert.Equal(ana.Id, Assert.Single(trace.Traces).UserId);
    }

    [Fact]
    public void WorkTasksAreSavedAndTheDeletedOnesLeaveThePagedSearch()
    {
        RepositoryTests.OpenDatabase();
        // Only the roof task has "leak" in its description.
        var roof = new WorkTask { Name = "Repair the roof", Description = "leak over the hall", CreatedOn = DateTime.Now };
        var fence = new WorkTask { Name = "Paint the fence", CreatedOn = DateTime.Now };
        WorkTasksRepository.Save(roof);
        WorkTasksRepository.Save(fence);
        Assert.Equal("Repair the roof", WorkTasksRepository.Get(roof.Id).Name);

        // Total counts every task that is not deleted (2). Filtered counts the ones matching
        // "leak" (1).
        var found = WorkTasksRepository.GetPaged(0, 10, null, null, new DataTablesSearch { Value = "leak" }, null, out int total, out int filtered);
        Assert.Equal(roof.Id, Assert.Single(found).Id);
        Assert.Equal((2, 1), (total, filtered));

        // Deletion is done by setting DeletedOn and saving again. The row stays, but the paged
        // count drops to 1.
        fence.DeletedOn = DateTime.Now;
        WorkTasksRepository.Save(fence);
        WorkTasksRepository.GetPaged(0, 10, null, null, null, null, out total, out filtered);
        Assert.Equal(1, total);
    }

    /// <summary>
    /// The eBol trace page asks with an empty search for each column, the date columns too.
    /// </summary>
    [Fact]
    public void TheEBolTraceListIsPagedWithEmptyColumnSearches()
    {
        RepositoryTests.OpenDatabase();
        EVemTraceMap.Insert(new EVemTrace { Time = new DateTime(2026, 3, 2, 9, 0, 0), TraceType = ServiceTraceTypes.Summary, Message = "Documents sent" });
        // DataTables-style column parameters. Each mDataProp_n names a column and sSearch_n holds
        // its search value, here empty for both the Time and the Message column.
        var search = new Dictionary<string, string> { ["mDataProp_0"] = "Time", ["sSearch_0"] = "", ["mDataProp_1"] = "Message", ["sSearch_1"] = "" };

        // Even with the empty column searches, the one row is returned and counted.
        var traces = eVemTraceRepository.GetPaged(0, 10, 2, search, out int total, out int filtered);
        Assert.Equal("Documents sent", Assert.Single(traces).Message);
        Assert.Equal((1, 1), (total, filtered));
    }

    /// <summary>
    /// An attachment saved to its task is kept as a file in the task's folder; a message that lists
    /// it again leaves it linked to that file.
    /// </summary>
    [Fact]
    public void AnAttachmentListedAgainKeepsItsFile()
    {
        RepositoryTests.OpenDatabase();
        var gate = new WorkTask { Name = "Fix the gate", CreatedOn = DateTime.Now };
        WorkTasksRepository.Save(gate);
        // SaveAttachment returns the stored attachment with its id, which the next call lists
        // again.
        var attachment = WorkTaskFileHandler.SaveAttachment(new WorkTaskAttachment { WorkTaskId = gate.Id, FileName = "plan.txt", Content = "gate plan"u8.ToArray() });

        // Listing the same attachment again must leave its file name and content readable, as the
        // next asserts check.
        WorkTaskFileHandler.SaveAttachmentsByIdList(new List<int> { attachment.Id });

        var stored = WorkTaskAttachmentsRepository.GetAttachment(attachment.Id);
        Assert.Equal(attachment.FileName, stored.FileName);
        Assert.Equal("gate plan"u8.ToArray(), WorkTaskFileHandler.GetAttachmentContent(stored));
    }

    [Fact]
    public void NotificationsForAdministratorsAreListedCountedAndConfirmed()
    {
        RepositoryTests.OpenDatabase();
        // Unconfirmed administrator notifications are counted before the insert, so the checks
        // below compare against this count rather than an absolute value.
        int before = NotificationsRepository.CountUnConfirmedForAdmin(5);
        // addressed as the start-up checks address theirs: to every administrator
        var notification = new Notification { RecipientType = ServiceCallerTypes.Administrator, TimeGenerated = DateTime.Now, MessageCode = default };
        NotificationMap.Insert(notification);

        Assert.Contains(NotificationsRepository.GetForAdmin(5, true), n => n.Id == notification.Id);
        Assert.DoesNotContain(NotificationsRepository.GetForUser(5, true), n => n.Id == notification.Id);
        Assert.Equal(before + 1, NotificationsRepository.CountUnConfirmedForAdmin(5));

        // Confirming lowers the unconfirmed count back and stores user 5 as the confirmer. With
        // false, GetForAdmin still lists the confirmed notification.
        NotificationsRepository.ConfirmNotification(NotificationsRepository.Get(notification.Id), 5);
        Assert.Equal(before, NotificationsRepository.CountUnConfirmedForAdmin(5));
        Assert.Equal(5, NotificationsRepository.Get(notification.Id).ConfirmedById);
        Assert.Contains(NotificationsRepository.GetForAdmin(5, false), n => n.Id == notification.Id);
    }

    /// <summary>
    /// Approving a TA correction records the event its Add detail asks for.
    /// </summary>
    [Fact]
    public void AnApprovedTaCorrectionRecordsTheEventItAdds()
    {
        RepositoryTests.OpenDatabase();
        var user = AddUser("Tina", "Mlakar");
        var correction = new TaCorrection { UserId = user.Id, StartDay = DateTime.Today };
        // An Add detail at 08:00 today, which approval is expected to turn into a recorded event.
        correction.Details.Add(new TaCorrectionDetail { Action = TaCorrectionDetailAction.Add, EventTime = DateTime.Today.AddHours(8) });
        TaCorrectionsRepository.Insert(correction);

        TaCorrectionsRepository.Approve(correction);

        // After Approve, the detail read back through Select carries the id of the new hardware
        // event.
        Assert.NotNull(Assert.Single(TaCorrectionsRepository.Select(correction.Id).Details).NewHardwareEventId);
    }

    /// <summary>
    /// A command row holding "Parsed", the first commit's status name, is picked up again by the
    /// import (SQLite compares the status case-sensitively), and SetStatus stores that name.
    /// </summary>
    [Fact]
    public void AParsedCommandIsPickedUpAgainByTheImport()
    {
        RepositoryTests.OpenDatabase();
        // The operation name matches no known operation, and the status is stored as the text
        // "Parsed".
        var command = new Command { Operation = "NO_SUCH_OPERATION", Input_Date = DateTime.Today, Execution_Date = DateTime.Today, Status = "Parsed" };
        ImportCommandsRepository.Save(command);

        // The import picks up the "Parsed" row and marks it ERR_UNKNOWN_COMMAND, which the
        // repository read confirms by the row's Rec key.
        new CommandImporter().ImportNewCommands();

        Assert.Equal(ImportCommandResult.ERR_UNKNOWN_COMMAND, ImportCommandsRepository.Get(command.Rec)!.GetStatus());
        // SetStatus with PARSED writes the same "Parsed" text that the import looks for.
        command.SetStatus(ImportCommandResult.PARSED);
        Assert.Equal("Parsed", command.Status);
    }
}
