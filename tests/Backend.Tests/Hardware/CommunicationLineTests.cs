using PelmeRia;
using PelmeRia.Base;
using PelmeRia.Controllers.StandaloneReader;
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
