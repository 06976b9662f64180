/*
 * Describes a communication line, reached through a COM port, a host and socket port, or a USB
 * serial number, that holds controllers keyed by id and accepts FentevoOperationBase items through
 * AddOperation. Processing is started and stopped explicitly, and both calls return lists of
 * operations. Events report finished operations, event retrieval and device status changes, using
 * the same event argument types as FentevoOperationBase and FentevoDeviceStatus.
 */
using Fentevo.FentevoLib.Utils;

namespace PelmeRia.Manager
{
  public interface IFentevoCommunicationLine : IDisposable
  {
    int Id { get; set; }
    CommType Type { get; set; }
    string ComPort { get; set; }
    string Hostname { get; set; }
    int SocketPort { get; set; }
    string USBSerialNumber { get; set; }
    CommunicationProtocol Protocol { get; set; }
    public event EventHandler<FentevoOperationBase>? OnOperationDone;
    public event EventHandler<FentevoOperationBase>? OnGetEvents;
    public event EventHandler<FentevoDeviceStatus>? OnStatusChanged;
    public void Update(FentevoData parameters);

    public byte[] Ping(TaskProgress? progress = null);

    public byte[] PingProtocolReaders(byte controllerAddress, TaskProgress? progress = null);

    public List<IFentevoController> GetControllers();

    public IFentevoController GetController(int id);

    public IFentevoController AddController(int id, FentevoData parameters);

    public void RemoveController(int id);

    public bool SetControllerEventSaveSuccess(FentevoEvent fentevoEvent);

    public bool SetControllerEventSaveError(FentevoEvent fentevoEvent);

    public List<FentevoOperationBase> StartOperationProcessing();

    public List<FentevoOperationBase> StopOperationProcessing();

    public void AddOperation(FentevoOperationBase operation);
  }
}
