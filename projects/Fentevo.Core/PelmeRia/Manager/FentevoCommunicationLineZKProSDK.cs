/*
 * Models an SDK-protocol communication line that accepts only the TCP communication type. The
 * constructor fixes the protocol and then runs Update, which reapplies the base parameters, drops
 * every registered controller and throws for any other type. AddController builds ZKProSDK
 * controllers that are handed the line's status event. Both ping requests are rejected.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;

namespace PelmeRia.Manager;

public class FentevoCommunicationLineZKProSDK : FentevoCommunicationLineBase, IFentevoCommunicationLine, IDisposable
{
    public event EventHandler<FentevoDeviceStatus>? OnStatusChanged;
    private static IMessageLog Logger = MessageLogFactory.GetMessageLogger(typeof(FentevoCommunicationLineZKProSDK));

    /// <summary>
    /// Constructor to be called when creating a communication line for a ZK device.
    /// </summary>
    public FentevoCommunicationLineZKProSDK(int id, FentevoData parameters) : base(id, parameters)
    {
        Protocol = CommunicationProtocol.Sdk;
        Update(parameters);
    }

    public void Update(FentevoData parameters)
    {
        base.Update(parameters);

        // Every update discards controllers added earlier, so callers must add them again
        // afterwards.
        Controllers.Clear();

        switch (Type)
        {
            case CommType.Tcp:
                break;

            default:
                throw new FentevoException("Communication type " + Type.ToString() + " not supported.");
        }

        return;
    }

    public IFentevoController AddController(int id, FentevoData parameters)
    {
        // This passes the event's current handler list, so handlers subscribed later do not reach
        // this controller.
        IFentevoController controller = new PelmeRia.Controllers.ZK.ZKProSDK(id, OnStatusChanged);
        controller.Add(parameters);
        // A duplicate id throws after the controller has already been configured.
        if (!Controllers.TryAdd(id, controller))
            throw new FentevoException("Failed to add controller " + controller + ".");
        return controller;
    }

    public byte[] Ping(TaskProgress? progress = null)
    {
        // Any supplied progress is marked as failed before the exception is thrown.
        progress?.Fail(null);
        throw new NotSupportedException("Ping not supported!");
    }

    public byte[] PingProtocolReaders(byte controllerAddress, TaskProgress? progress = null)
    {
        progress?.Fail(null);
        throw new NotSupportedException("PingProtocolReaders not supported!");
    }

    public void Dispose()
    {
        Logger.LogMessage(Message.DISPOSE_COMMUNICATION_LINE, "Disposing communication line", Id.ToString(), "Dispose");
        base.Dispose();
    }
}
