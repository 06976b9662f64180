using PelmeRia;
using PelmeRia.Controllers.StandaloneReader;
using PelmeRia.Manager;
using Xunit;

namespace Backend.Tests.Hardware;

/// <summary>
/// The hardware job as HardwareManager runs it: FENVIRO creates a TCP communication line, a
/// controller is added to it, the line polls the controller for events and runs its operation
/// queue; the device is the loopback controller stand-in (stubs/ControllerStandIn).
/// </summary>
public class CommunicationLineTests
{
    static FentevoData LineData(int port) => new()
    {
        { "Transport", "TcpIp" }, { "Host", "127.0.0.1" }, { "Port", port.ToString() },
        { "Protocol", "StandaloneReader" }, { "EventsFetchDelay", "100" },
    };

    static FentevoData ControllerData(int port) => new()
    {
        { "Transport", "TcpIp" }, { "Host", "127.0.0.1" }, { "Port", port.ToString() },
        { "Address", "5" }, { "ControllerType", "StandaloneReader" }, { "ComCommunicationTimeout", "500" },
    };

    [Fact]
    public async Task TcpLinePollsTheControllerAndRunsAnOperation()
    {
        using var device = new ControllerStandIn.ControllerStandIn(5);
        using var fenviro = new PelmeRiaManager();
        var polled = new TaskCompletionSource<FentevoEvent>(TaskCreationOptions.RunContinuationsAsynchronously);
        fenviro.OnGetEvents += (_, operation) => polled.TrySetResult(((PelmeRia.Base.FentevoOperationGetEvents)operation).Events[0]);

        var line = fenviro.AddCommLine(1, LineData(device.Port));
        line.AddController(7, ControllerData(device.Port));
        line.StartOperationProcessing();

        // The reader pushes the card while the line's poll is waiting on the connection.
        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (!polled.Task.IsCompleted && DateTime.UtcNow < deadline)
        {
            device.ShowCard("00000000A5");
            await Task.WhenAny(polled.Task, Task.Delay(300));
        }
        Assert.True(polled.Task.IsCompleted, "no event was polled from the stand-in");
        var fentevoEvent = polled.Task.Result;
        Assert.Equal(7, fentevoEvent.ControllerId);
        Assert.True(FentevoStandaloneReaderCardNumber.TryParse("\u000200000000A5\r\n", out var card));
        Assert.Equal(card.CardNumber.ToString(), fentevoEvent.UserToken);
        Assert.True(line.SetControllerEventSaveSuccess(fentevoEvent));

        var operation = new FentevoOperationGetSettings();
        Assert.True(await fenviro.ExecuteOperation(7, operation, 10000));
        Assert.True(operation.IsCompleted);
        Assert.True(fenviro.IsControllerConnected(7));
    }

    [Fact]
    public void ScanFindsTheAddressesThatAnswerTheFindRequest()
    {
        using var device = new ControllerStandIn.ControllerStandIn(3, 6);
        using var stream = new FentevoSocketCommunicationStream(new FentevoData { { "Host", "127.0.0.1" }, { "Port", device.Port.ToString() } });

        Assert.Equal(new byte[] { 3, 6 }, stream.Scan(2, 8));
        Assert.Equal(7, device.FindRequests);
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
