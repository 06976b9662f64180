using Fentevo.SDK.V9;
using PelmeRia;
using PelmeRia.Base;
using PelmeRia.Controllers.StandaloneReader;
using PelmeRia.Controllers.V7;
using PelmeRia.Controllers.V9;
using PelmeRia.Definitions;
using PelmeRia.Manager;
using Xunit;

namespace Backend.Tests.Hardware;

/// <summary>
/// The hardware job as HardwareManager runs it: FENVIRO creates a TCP communication line, a
/// controller is added to it with its initialize operation, the line polls the controller for
/// events and runs its operation queue; the device is the loopback controller stand-in
/// (stubs/ControllerStandIn).
/// </summary>
public class CommunicationLineTests
{
    static FentevoData Data(int port, string protocol, params (string Key, string Value)[] more)
    {
        var data = new FentevoData
        {
            { "Transport", "TcpIp" }, { "Host", "127.0.0.1" }, { "Port", port.ToString() },
            { "Protocol", protocol }, { "EventsFetchDelay", "100" }, { "ComCommunicationTimeout", "500" },
            { "MaximumPayloadSize", "0" },   // a stored line's default
        };
        foreach (var (key, value) in more)
            data.Add(key, value);
        return data;
    }

    static TaskCompletionSource<FentevoEvent> FirstPolledEvent(PelmeRiaManager fenviro)
    {
        var polled = new TaskCompletionSource<FentevoEvent>(TaskCreationOptions.RunContinuationsAsynchronously);
        fenviro.OnGetEvents += (_, operation) => polled.TrySetResult(((FentevoOperationGetEvents)operation).Events[0]);
        return polled;
    }

    [Fact]
    public async Task V7LinePollsEventsAndRunsOperations()
    {
        using var device = new ControllerStandIn.ControllerStandIn(5);
        "FOC7"u8.ToArray().CopyTo(device.Memory(5), 163856 + 16);   // the model in the application record
        var time = new DateTime(DateTime.Now.Year, 3, 14, 9, 26, 32);
        device.AddEvent(5, time, reader: 2, eventId: 3, card: 0x123456);

        using var fenviro = new PelmeRiaManager();
        var polled = FirstPolledEvent(fenviro);
        var controllerData = Data(device.Port, "V7", ("Address", "5"), ("ControllerName", "Gate"));
        var line = fenviro.AddCommLine(1, Data(device.Port, "V7"));
        line.AddController(7, controllerData);
        var initialize = new FentevoOperationInitializeController(controllerData);
        Assert.True(fenviro.AddOperation(7, initialize));
        line.StartOperationProcessing();

        await initialize.Wait(10000);
        Assert.True(initialize.IsCompleted, initialize.Message);
        Assert.Equal(ControllerType.Focus7, fenviro.GetController(7).ToDiscovery().Type);

        var polledEvent = await polled.Task.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.Equal((7, 5, 2, 3, "1193046", time), (polledEvent.ControllerId, polledEvent.Address, polledEvent.Reader, polledEvent.EventId, polledEvent.UserToken, polledEvent.Time));
        Assert.True(line.SetControllerEventSaveSuccess(polledEvent));

        var changeAddress = new FentevoOperationChangeAddress(9);
        Assert.True(await fenviro.ExecuteOperation(7, changeAddress, 10000));
        Assert.True(changeAddress.IsCompleted, changeAddress.Message);
        Assert.True(device.HasController(9));
        Assert.True(fenviro.IsControllerConnected(7));
    }

    static IFentevoCommunicationLine V7Line(PelmeRiaManager fenviro, ControllerStandIn.ControllerStandIn device)
    {
        var line = fenviro.AddCommLine(1, Data(device.Port, "V7"));
        line.AddController(7, Data(device.Port, "V7", ("Address", "5"), ("TimeZone", TimeZoneInfo.Utc.ToSerializedString())));
        line.StartOperationProcessing();
        return line;
    }

    /// <summary>
    /// Sending tables, as HardwareManager queues it, writes the users, the command of their group
    /// and its intervals, and the holidays into the V7 controller's memory.
    /// </summary>
    [Fact]
    public async Task SentTablesAreInTheControllerMemory()
    {
        using var device = new ControllerStandIn.ControllerStandIn(5);
        using var fenviro = new PelmeRiaManager();
        V7Line(fenviro, device);
        var interval = new PelmeRiaTimeInterval { Id = 40, From = DateTime.Today.AddHours(7), To = DateTime.Today.AddHours(15.5), Monday = true, Friday = true };
        var user = new PelmeRiaUser { CardID = "1193046", Name = "Ana Novak", PIN = "1234", ValidTill = new DateTime(2030, 6, 30), Master = true };
        user.Intervals.Add(new PelmeRiaUserTimeInterval(40, 2, 1, 0, 0, 0, 0, 0, 0, false));
        var send = new FentevoOperationSetData(new ControllerSetDataOptions
        {
            Users = [user], Intervals = new() { [Tuple.Create(40, 1, 0, 0, 0)] = interval }, AutomaticFunctions = [], OfflineCommands = [],
            Holidays = [new PelmeRiaHoliday(new DateTime(2030, 12, 25))], Macros = [], EventMacros = [],
        });

        Assert.True(await fenviro.ExecuteOperation(7, send, 20000));
        Assert.True(send.IsCompleted, send.Message);
        var memory = device.Memory(5);
        // card 0x123456 lowest byte first, group 1, flags (date validation, master), PIN 1234 in bytes
        // 10, 9 and 6, valid till 2030-06-30 (year from 2000, month, day: 0x3CDE), name; then the empty record
        byte[] users = [0x56, 0x34, 0x12, 1, 0xA0, 0, 0, 0x3C, 0xDE, 0x04, 0xD2, .. "Ana Novak"u8, 0, 0, 0, 0, .. new byte[24]];
        Assert.Equal(users, memory[524288..(524288 + 48)]);
        // group 1, readers 2 to 2, function 1, interval 1, end of its intervals; then the empty record
        Assert.Equal(new byte[] { 1, 0, 2, 2, 0, 1, 1, 0, 0, 0, 0, 0, 0, 0 }, memory[81920..81934]);
        // interval 1: 07:00 to 15:30, function 0, Monday and Friday
        Assert.Equal(new byte[] { 7, 0, 15, 30, 0, 0x88, 0, 0 }, memory[65544..65552]);
        Assert.Equal(new byte[] { 0x3D, 0x99 }, memory[114688..114690]);
    }

    [Fact]
    public async Task SetTimeWritesTheClockWithTheTimeSyncFunction()
    {
        using var device = new ControllerStandIn.ControllerStandIn(5);
        using var fenviro = new PelmeRiaManager();
        V7Line(fenviro, device);

        Assert.True(await fenviro.ExecuteOperation(7, new PelmeRia.Manager.FentevoOperationSetTime(new DateTime(2031, 2, 3, 4, 5, 6, DateTimeKind.Utc), false), 10000));

        // reader 0, function 0x0D (time sync), 31-02-03 04:05:06, Monday
        Assert.Equal(new byte[] { 0, 0x0D, 31, 2, 3, 4, 5, 6, 1 }, device.Memory(5)[163904..163913]);
    }

    [Fact]
    public void TcpLineWaitsItsDelayBeforeTheNextExchange()
    {
        using var device = new ControllerStandIn.ControllerStandIn(5);
        using var stream = new FentevoSocketCommunicationStream(Data(device.Port, "V7", ("ComDelay", "300")));
        var command = new FentevoV7Command();
        command.Build(5, new byte[] { 6, 0, 0, 0, 0, 4 });   // memory read of 4 bytes at 0
        command.SendAndReceive(stream);

        var watch = System.Diagnostics.Stopwatch.StartNew();
        command.Build(5, new byte[] { 6, 0, 0, 0, 0, 4 });
        command.SendAndReceive(stream);

        Assert.True(watch.ElapsedMilliseconds >= 250, "the second exchange took " + watch.ElapsedMilliseconds + " ms");
        Assert.Equal(4, command.GetReplyData().Length);
    }

    /// <summary>
    /// A RexV9 controller at address 1 on a V9 line, whose SDK is the stand-in stubs/JantarSDK:
    /// sending tables writes the users' cards into its users table and setting the time writes its
    /// date and time table, where the controller reads them back.
    /// </summary>
    [Fact]
    public async Task V9ControllerTakesTheUsersAndTheTime()
    {
        using var fenviro = new PelmeRiaManager();
        var line = fenviro.AddCommLine(1, Data(0, "V9"));   // the SDK stand-in opens no socket
        var controller = (FentevoV9Controller)line.AddController(7, Data(0, "V9", ("Address", "1"), ("ControllerType", "RexV9"), ("TimeZone", TimeZoneInfo.Utc.ToSerializedString())));
        line.StartOperationProcessing();
        var send = new FentevoOperationSetData(new ControllerSetDataOptions
        {
            Users = [new PelmeRiaUser { CardID = "1193046", Name = "Ana Novak" }, new PelmeRiaUser { CardID = "42", Name = "Jan Novak" }],
            Intervals = [], AutomaticFunctions = [], OfflineCommands = [], Holidays = [], Macros = [], EventMacros = [new PelmeRiaEventMacro { EventId = 3, MacroId = 2 }],
        });

        Assert.True(await fenviro.ExecuteOperation(7, send, 20000));
        Assert.True(send.IsCompleted, send.Message);
        Assert.True(await fenviro.ExecuteOperation(7, new PelmeRia.Manager.FentevoOperationSetTime(new DateTime(2031, 2, 3, 4, 5, 6, DateTimeKind.Utc), false), 10000));
        // read back while the line's own processing (its event polls) is stopped
        line.StopOperationProcessing();
        var cards = controller.GetUsers().Select(u => u.Get("Card")).ToList();
        var time = controller.MemoryRead(SDKV9Table.TABLE_DATE_TIME, 0, 8);
        line.StartOperationProcessing();

        Assert.Equal(["42", "1193046"], cards);
        // 2031 (a word), 2, 3, 04:05:06, Monday
        Assert.Equal(new byte[] { 0xEF, 0x07, 2, 3, 4, 5, 6, 1 }, time);
        Assert.True(fenviro.IsControllerConnected(7));
    }

    /// <summary>
    /// An event the V9 controller logged (here written into the stand-in's events table) is read
    /// with its card, reader and time; the seconds' low bit is bit 7 of byte 14, beside the reader.
    /// </summary>
    [Fact]
    public void V9ControllerReadsALoggedEvent()
    {
        using var fenviro = new PelmeRiaManager();
        var line = fenviro.AddCommLine(1, Data(1, "V9"));
        var controller = (FentevoV9Controller)line.AddController(7, Data(1, "V9", ("Address", "1"), ("ControllerType", "RexV9"), ("TimeZone", TimeZoneInfo.Utc.ToSerializedString())));
        // card 42, event 3, date word 31 << 9 | 2 << 5 | 3, time word 4 << 11 | 5 << 5 | 46 / 2, reader 2
        controller.MemoryWrite(SDKV9Table.TABLE_EVENTS, 0, [42, 0, 0, 0, 0, 0, 0, 0, 3, 0, 0x43, 0x3E, 0xB7, 0x20, 2, 0]);

        var read = Assert.Single(controller.GetNewEvents());
        Assert.Equal(("42", 2, new DateTime(2031, 2, 3, 4, 5, 46)), (read.UserToken, read.Reader, read.Time));
    }

    /// <summary>
    /// With communication disabled the lines are stopped; shutting down then disposes them.
    /// </summary>
    [Fact]
    public void StoppedLineIsDisposed()
    {
        using var device = new ControllerStandIn.ControllerStandIn(5);
        var fenviro = new PelmeRiaManager();
        V7Line(fenviro, device).StopOperationProcessing();

        Assert.True(Task.Run(fenviro.Dispose).Wait(TimeSpan.FromSeconds(30)), "Dispose of a stopped line did not end");
    }

    [Fact]
    public async Task StandaloneReaderLinePollsTheCardItPushes()
    {
        using var device = new ControllerStandIn.ControllerStandIn();
        using var fenviro = new PelmeRiaManager();
        var polled = FirstPolledEvent(fenviro);
        var line = fenviro.AddCommLine(1, Data(device.Port, "StandaloneReader"));
        line.AddController(7, Data(device.Port, "StandaloneReader", ("Address", "5"), ("ControllerType", "StandaloneReader")));
        line.StartOperationProcessing();

        // The reader pushes the card while the line's poll is waiting on the connection.
        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (!polled.Task.IsCompleted && DateTime.UtcNow < deadline)
        {
            device.ShowCard("00000000A5");
            await Task.WhenAny(polled.Task, Task.Delay(300));
        }
        Assert.True(polled.Task.IsCompleted, "no event was polled from the stand-in");
        var polledEvent = await polled.Task;
        Assert.True(FentevoStandaloneReaderCardNumber.TryParse("\u000200000000A5\r\n", out var card));
        Assert.Equal((7, card.CardNumber.ToString()), (polledEvent.ControllerId, polledEvent.UserToken));
        Assert.True(line.SetControllerEventSaveSuccess(polledEvent));
    }

    [Fact]
    public void FindControllersReadsWhatAnswersOnTheLine()
    {
        using var device = new ControllerStandIn.ControllerStandIn(3, 6);
        "FOC7"u8.ToArray().CopyTo(device.Memory(6), 163856 + 16);
        using var fenviro = new PelmeRiaManager();

        var found = fenviro.FindControllersV7(new PelmeRiaDiscoveryCommunicationLine { Transport = CommType.Net, IP = "127.0.0.1", Port = (ushort)device.Port });

        Assert.Equal(new byte[] { 3, 6 }, found.Select(c => c.Address));
        Assert.Equal(ControllerType.Focus7, found[1].Type);
        Assert.Equal(254, device.FindRequests);
    }

    [Fact]
    public async Task ManagerRefusesWhatNoLineHolds()
    {
        using var fenviro = new PelmeRiaManager();
        var operation = new FentevoOperationGetSettings();

        // No line holds controller 9: nothing is queued and nothing waits.
        Assert.False(await fenviro.ExecuteOperation(9, operation, 60000));
        Assert.False(operation.IsDone);
        Assert.False(fenviro.IsControllerConnected(9));
        Assert.Throws<FentevoException>(() => fenviro.AddCommLine(2, new FentevoData { { "Transport", "TcpIp" }, { "Host", "127.0.0.1" }, { "Port", "1" }, { "Protocol", "Version2" } }));
        Assert.Empty(fenviro.GetHardware());
    }
}
