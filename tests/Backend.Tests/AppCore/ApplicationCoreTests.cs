using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Xml.Serialization;
using Fentevo.Application.Exports;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Services;
using Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.Utils;
using MailKit.Security;
using MQTTnet;
using MQTTnet.Server;
using netDumbster.smtp;
using Xunit;

namespace Backend.Tests.AppCore;

/// <summary>
/// The application core as the servers start it: a SQLite database made by DomainInitializer,
/// CodeksConfigManager.Configure, the timers' minute tick, an automatic report, the hardware event
/// queue with its processors, the MQTT listener on a local broker and the mail manager with a
/// local SMTP server.
/// The database and the managers live in statics, so these tests share one database and run one
/// after the other.
/// </summary>
[Collection("Database")]
public class ApplicationCoreTests
{
    private static readonly object setupLock = new object();
    private static bool initialized;

    private static void InitializeDatabase()
    {
        lock (setupLock)
        {
            if (initialized)
                return;
            // DBManager loads the database helper from the working directory, as the programs do.
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            string folder = Directory.CreateTempSubdirectory("backend-appcore-").FullName;
            string config = Path.Combine(folder, "Database.config");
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
            new DomainInitializer(config, null, "en", false, null);
            initialized = true;
        }
    }

    /// <summary>
    /// Where worktime approval locks the editing, a month approved in the saldo editor is locked and
    /// the month after it opens, under the approval type the settings page offers by default (monthly).
    /// </summary>
    [Fact]
    public void AnApprovedMonthLocksTheEditingOfItsDays()
    {
        InitializeDatabase();
        SettingsRepository.SetValue("taPeriodWorktimeApproval", true);
        SettingsRepository.SetValue("taWorktmeApprovalLocksEditing", true);
        TASettings.Load();
        try
        {
            int user = UsersRepository.Add(new User { Firstname = "Eva", Lastname = "Kos", IsTimeAttendance = true });
            var march = UserSaldoRepository.GetUserSaldoForMonth(user, 2025, 3);
            march.ApprovedByAdminId = 1;
            march.ApprovalDate = new DateTime(2025, 4, 2);
            UserSaldoRepository.Update(march);

            Assert.True(Fentevo.Application.TA.TAUtils.IsEditingLocked(user, new DateTime(2025, 3, 20)));
            Assert.False(Fentevo.Application.TA.TAUtils.IsEditingLocked(user, new DateTime(2025, 4, 1)));
        }
        finally
        {
            SettingsRepository.SetValue("taPeriodWorktimeApproval", false);
            SettingsRepository.SetValue("taWorktmeApprovalLocksEditing", false);
            TASettings.Load();
        }
    }

    /// <summary>
    /// A day whose statistic completes the worked time to the obligation counts the whole
    /// obligation: 300 worked minutes against 480 give a day total of 480.
    /// </summary>
    [Fact]
    public void AStatisticThatCompletesToTheObligationCountsTheWholeObligation()
    {
        InitializeDatabase();
        int user = UsersRepository.Add(new User { Firstname = "Iza", Lastname = "Kos", IsTimeAttendance = true });
        var navigator = new Fentevo.Application.TA.TAWorktimesNavigator(user, DateTime.Today);
        var day = new Fentevo.Domain.TA.Worktime { sumtime = 300 };

        navigator.SetDayStatistic(day, new Statistic { HourCountMode = StatHoursCountType.CompleteToWorkObligation, CountWorkHours = 1 }, new Timetable(Timetable.TimetableType.TA), 480);

        Assert.Equal(480, day.DayTotal);
    }

    /// <summary>
    /// A route that holds the shared lock as an upgradeable reader (a controller search) lets
    /// readers in beside it (the poll routes), and keeps writers out.
    /// </summary>
    [Fact]
    public async Task AnUpgradeableReaderLetsReadersInAndKeepsWritersOut()
    {
        var held = new TaskCompletionSource();
        var release = new TaskCompletionSource();
        Task holder = Task.Run(async () => { using (LockManager.Locker.UpgradableReadLock()) { held.SetResult(); await release.Task; } });
        await held.Task;

        Assert.True(Task.Run(() => { using (LockManager.Locker.ReadLock()) { } }).Wait(5000), "a reader waits for the upgradeable reader");
        Task writer = Task.Run(() => { using (LockManager.Locker.WriteLock()) { } });
        Assert.False(writer.Wait(300), "a writer enters beside the upgradeable reader");
        release.SetResult();
        await holder;
        await writer.WaitAsync(TimeSpan.FromSeconds(5));
    }

    [Fact]
    public void ConfigureReadsTheSettingsAndTheLicenceCheckRefuses()
    {
        InitializeDatabase();
        SettingsRepository.SetValue("DefaultLanguage", "sl");
        SettingsRepository.SetValue("company_name", "Test d.o.o.");
        SettingsRepository.SetValue("ClientSessionInactivityTimeout", "45");
        // A licence as the licence manager stores it: the seven entries of one serial.
        for (int i = 1; i <= 7; i++)
            SettingsRepository.SetValue($"SETT1NK{i}TESTSERIAL", "ABCDEFGHIJKLMNOPQRSTUVWXYZ");

        CodeksConfigManager.Configure(false);

        Assert.Equal("sl", CodeksConfigManager.codeksDefaultLanguage);
        Assert.Equal("Test d.o.o.", CodeksConfigManager.CompanyName);
        Assert.Equal(TimeSpan.FromMinutes(45), CodeksConfigManager.ClientSessionInactivityTimeout);
        // The licence verifier refuses every serial, so no licence is held and the servers stop.
        Assert.Empty(CodeksConfigManager.allLicenses);
        Assert.False(CodeksConfigManager.hasValidCoreProductLicense);
        Assert.False(CodeksConfigManager.haveLicense(FentevoApplicationNumber.CodeksAC));
    }

    [Fact]
    public async Task MinuteTickRunsTheNewDayJob()
    {
        InitializeDatabase();
        CodeksConfigManager.Configure(false);
        DateTime now = DateTime.Today.AddHours(13);
        SettingsRepository.SetValue("LastNightWorkNewDay", now.AddDays(-1));
        TASettings.Load();

        await TimerManager.MinuteTickAsync(now);

        // After the night-work new-day time (12:00) the day is rolled over and stamped.
        Assert.Equal(now.Date, SettingsRepository.GetValue("LastNightWorkNewDay", DateTime.MinValue).Date);
    }

    /// <summary>
    /// Where the first tick of a day comes after both new-day times, the night-work pass runs on it
    /// and the regular new-day pass on the next tick.
    /// </summary>
    [Fact]
    public async Task TheRegularNewDayRunsOnTheTickAfterTheNightWorkNewDay()
    {
        InitializeDatabase();
        CodeksConfigManager.Configure(false);
        DateTime now = DateTime.Today.AddHours(13);
        SettingsRepository.SetValue("LastNightWorkNewDay", now.AddDays(-1));
        SettingsRepository.SetValue("LastNewDay", now.AddDays(-1));
        TASettings.Load();

        await TimerManager.MinuteTickAsync(now);
        await TimerManager.MinuteTickAsync(now.AddMinutes(1));

        Assert.Equal(now.Date, SettingsRepository.GetValue("LastNewDay", DateTime.MinValue).Date);
    }

    [Fact]
    public async Task HardwareEventPassesThroughTheProcessorsIntoTheDatabase()
    {
        InitializeDatabase();
        CodeksConfigManager.Configure(false);
        OfflineCommand command = OfflineCommandsRepository.ExecuteFunction(1, 1, 5);
        DateTime now = DateTime.Now;
        HardwareEvent hardwareEvent = new HardwareEvent(now)
        {
            EventId = EventNumbers.OfflineCommandDequeued,
            EventTime = now,
            OfflineCommandId = command.CommandId,
        };

        Task<bool> processed = hardwareEvent.WaitProcessing();
        HardwareManager.Instance.AddHardwareEvent(hardwareEvent);

        Assert.True(await processed);
        Assert.NotNull(HardwareEventsRepository.Select(hardwareEvent.Id));
        // The offline command processor marked the command the controller reported on.
        Assert.Equal(OfflineCommandStatus.Finished, OfflineCommandsRepository.GetByCommandId(command.CommandId).Status);
    }

    /// <summary>
    /// A stored TCP line with the default parameters (protocol V9) becomes a V9 line, which holds
    /// its controller (on the V9 SDK stand-in).
    /// </summary>
    [Fact]
    public async Task AStoredV9LineIsCreatedAsAV9Line()
    {
        InitializeDatabase();
        CodeksConfigManager.Configure(false);
        Communication line = HardwareRepository.AddCommunicationLine("V9 line", PelmeRia.CommType.TCP_IP);
        HardwareRepository.AddCommunicationParameter(line.Id, "Host", "127.0.0.1");
        HardwareRepository.AddController(line.Id, "Gate", PelmeRia.ControllerType.Focus7, [new ControllerParameter(0, "Address", "5"), new ControllerParameter(0, "InUse", "true")]);

        await HardwareManager.Instance.InitCommunication(line.Id);

        var commLine = HardwareManager.Instance.FENVIRO.GetCommLine(line.Id);
        Assert.Equal(PelmeRia.CommunicationProtocol.V9, commLine.Protocol);
        Assert.Single(commLine.GetControllers());
        HardwareManager.Instance.FENVIRO.RemoveCommLine(line.Id);
    }

    [Fact]
    public void AutomaticEventsExportWritesTheEventsSinceItsLastRun()
    {
        InitializeDatabase();
        CodeksConfigManager.Configure(false);
        DateTime now = DateTime.Now;
        HardwareEvent hardwareEvent = new HardwareEvent(now) { EventId = EventNumbers.Pass, EventTime = now.AddMinutes(-30) };
        HardwareEventsRepository.Insert(hardwareEvent);
        AutomaticReport report = new AutomaticReport
        {
            Title = "Events",
            ReportType = ReportTypes.HardareEventsExport,
            TriggerPeriod = PeriodModes.AfterOneTime,
            ReportTimeSchedule = 60,
            LastGenerated = now.AddHours(-2),
        };
        AutomaticReportRepository.Save(report);

        // What the minute tick's TriggerGeneration runs for the report once the licence allows it.
        AutomaticReportGenerator.GetDataAndGenerateReport(report.LastGenerated.AddMinutes(60), now.Date, now, report);

        string export = Directory.GetFiles(CodeksConfigManager.GeneratedExportsDirectory, $"HardwareEvents_{report.Id}_*.xml").OrderBy(File.GetLastWriteTimeUtc).Last();
        using (StreamReader reader = new StreamReader(export))
        {
            HardwareEventsWrapper events = (HardwareEventsWrapper)new XmlSerializer(typeof(HardwareEventsWrapper)).Deserialize(reader)!;
            Assert.Contains(events.listHardwareEvents, e => e.Id == hardwareEvent.Id);
        }
        // Stamped only after the export, so the next run starts where this one ended.
        Assert.Equal(now, AutomaticReportRepository.Get(report.Id).LastGenerated, TimeSpan.FromSeconds(1));
    }

    /// <summary>
    /// An automatic lunch usage report checked against its recipient's rights lists only the users
    /// of the departments the recipient may see reports of.
    /// </summary>
    [Fact]
    public void AutomaticLunchReportListsOnlyTheUsersTheRecipientMaySee()
    {
        InitializeDatabase();
        CodeksConfigManager.Configure(false);
        Directory.CreateDirectory(CodeksConfigManager.GeneratedReportsDirectory);
        int kitchen = DepartmentsRepository.Add("Kitchen", "K", 0, 0, 0, DepartmentType.ORGANIZATION_UNIT, 0, false, false, 0);
        int garage = DepartmentsRepository.Add("Garage", "G", 0, 0, 0, DepartmentType.ORGANIZATION_UNIT, 0, false, false, 0);
        foreach (var (lastname, department) in new[] { ("Cook", kitchen), ("Driver", garage) })
        {
            int user = UsersRepository.Add(new User { Firstname = "Lunch", Lastname = lastname, DepartmentId = department });
            LunchUserSelectedMealsRepository.Save(new LunchUserSelectedMeal { UserId = user, Date = DateTime.Today, PlaceId = 71, IntervalId = 72, Status = LunchUserSelectedMeal.LunchStatus.ON_PLACE });
        }
        int admin = AdminsRepository.Add(new Administrator { Username = "kitchenhead", Language = "en" });
        FentevoObjectCollection<AdminRight>.Save(new AdminRight(AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.View, kitchen.ToString()) { AdminId = admin });
        var filters = new ReportLunchFilters { LocationId = 71, IntervalIds = { 72 }, ReportType = ReportLunchFilters.LunchReportType.Usage, Format = FileFormat.xlsx };
        StringWriter definition = new StringWriter();
        new XmlSerializer(typeof(ReportLunchFilters)).Serialize(definition, filters);
        DateTime now = DateTime.Now;
        AutomaticReport report = new AutomaticReport { Title = "Lunch", ReportType = ReportTypes.LunchReport, TriggerPeriod = PeriodModes.Daily, ReportStartDate = ReportStartDateMode.Day, CheckRecipientsPermissions = true, AdminRecipients = admin.ToString(), ReportDefinition = definition.ToString(), LastGenerated = now.AddDays(-2) };
        AutomaticReportRepository.Save(report);

        AutomaticReportGenerator.GetDataAndGenerateReport(now.AddMinutes(-1), now.Date, now, report);

        string file = Directory.GetFiles(CodeksConfigManager.GeneratedReportsDirectory, "LunchUserReport_*.xlsx").OrderBy(File.GetLastWriteTimeUtc).Last();
        var texts = GemBox.Spreadsheet.ExcelFile.Load(file).Worksheets[0].Cells.Select(c => c.StringValue).ToList();
        Assert.Contains(texts, t => t.Contains("Cook"));
        Assert.DoesNotContain(texts, t => t.Contains("Driver"));
    }

    [Fact]
    public async Task MessagePublishedToALocalBrokerReachesItsHandler()
    {
        int port = FreePort();
        MqttServer broker = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder()
            .WithDefaultEndpoint()
            .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
            .WithDefaultEndpointPort(port)
            .Build());
        await broker.StartAsync();
        try
        {
            TaskCompletionSource<bool> received = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            IncomingReceiptConfirmationHandler handler = new IncomingReceiptConfirmationHandler("/rc", state => received.TrySetResult(state), 0);
            await MqttListener.Instance.ConnectToBrokerAsync(new MqttListenerConnectionParameters
            {
                BrokerAddress = "127.0.0.1",
                BrokerPort = port,
                PartnerId = "01",
                TennantId = "test",
                MqttClientId = "codeks-test",
            });
            await MqttListener.Instance.SubscribeAsync("/rc", handler);

            IMqttClient app = new MqttClientFactory().CreateMqttClient();
            await app.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", port).WithClientId("app").Build());
            CloudRequest confirmation = new CloudRequest
            {
                MessageType = CloudMessageTypes.TxReceiptConfirmation,
                Payload = JsonSerializer.Serialize(new ReceiptConfirmation("7")),
            };
            await app.PublishAsync(new MqttApplicationMessageBuilder()
                .WithTopic(MqttListener.Instance.GetBrokerTopic("/rc"))
                .WithPayload(JsonSerializer.Serialize(confirmation))
                .Build());

            Assert.True(await received.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            await app.DisconnectAsync();
        }
        finally
        {
            await MqttListener.Instance.DisconnectAsync();
            await broker.StopAsync();
        }
    }

    /// <summary>
    /// A chart visibility edit from the smart hub saves the control and moves the hardware change date on.
    /// </summary>
    [Fact]
    public async Task AChartVisibilityEditMovesTheHardwareChangeDateOn()
    {
        InitializeDatabase();
        int control = FentevoObjectCollection<SmartDeviceControl>.Save(new SmartDeviceControl { Name = "Heating" });
        DateTime stale = new DateTime(2020, 1, 1);
        CodeksConfigManager.UpdateLastDbChangeForHardware(stale);
        MqttMsgHandlerParameters handlerParams = new MqttMsgHandlerParameters
        {
            Request = new CloudRequest { Payload = JsonSerializer.Serialize(new EditSmartDeviceControlIsChartVisibleRequest { Id = control, IsChartVisible = true }) },
        };

        await new SmartHubEditSmartDeviceControlsIsChartVisible().ProcessCommandAsync(handlerParams, null);

        Assert.True(SmartDeviceControlRepository.GetSmartControlById(control).IsChartVisible);
        Assert.True(CodeksConfigManager.LastDbChangeForHardware > stale);
    }

    [Fact]
    public async Task MailIsSentToALocalSmtpServer()
    {
        InitializeDatabase();
        int port = FreePort();
        using SimpleSmtpServer smtp = SimpleSmtpServer.Start(port);
        SettingsRepository.SetValue("mail_host", "127.0.0.1");
        SettingsRepository.SetValue("mail_port", port);
        SettingsRepository.SetValue("mail_options", (int)SecureSocketOptions.None);
        SettingsRepository.SetValue("mail_sender", "codeks@test.local");
        SettingsRepository.SetValue("mail_name", "Codeks");
        CodeksConfigManager.ConfigureMailManager();

        // Send only queues the mail; the timers' SyncSent sends it.
        MailManager.Send("Codeks", new[] { "user@test.local" }, "Daily report", "Report attached");
        await MailManager.SyncSent();

        Assert.Equal(1, smtp.ReceivedEmailCount);
        Assert.Equal("Daily report", smtp.ReceivedEmail[0].Subject);
    }

    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
