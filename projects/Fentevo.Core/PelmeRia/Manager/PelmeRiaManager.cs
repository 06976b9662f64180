/*
 * Keeps a thread-safe table of controller communication lines keyed by caller-given ids, routes
 * operations to the line that holds a controller, and finds lines and controllers on the network,
 * USB and serial ports. AddCommLine builds a V7, V9 or ZK line from the "Protocol" parameter,
 * forwards its three events through the manager's own events, and stores it. Operations, status
 * queries and processing start or stop all walk the stored lines to find the one holding a
 * controller id. Discovery lists candidate ports, then probes each port on its own background
 * thread with a V7 or V9 search, depending on the protocol of any stored line already on that
 * port. Stop and Dispose dispose every line in parallel and empty the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Controllers;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using PelmeRia.Controllers.V7;
using PelmeRia.Controllers.V9;
using PelmeRia.Controllers.ZK;
using System.Timers;
using System.Security.Cryptography;
using PelmeRia.Controllers.StandaloneReader;

namespace PelmeRia.Manager
{
    /// <summary>
    /// Owns the communication lines it creates: RemoveCommLine, Stop and Dispose dispose them, and
    /// a line rejected as a duplicate is disposed before the exception is thrown.
    /// </summary>
    public class PelmeRiaManager : IDisposable
    {
        private IMessageLog logger = null;

        /// <summary>
        /// Communication lines keyed by the id the caller gives them (the communication id of the
        /// database).
        /// </summary>
        private ConcurrentDictionary<int, IFentevoCommunicationLine> CommLines = new ConcurrentDictionary<int, IFentevoCommunicationLine>();

        /// <summary>
        /// Raised with the originating line as sender, because AddCommLine hooks each new line's
        /// events and passes sender and argument through unchanged.
        /// </summary>
        public event EventHandler<FentevoOperationBase> OnGetEvents;
        public event EventHandler<FentevoOperationBase> OnOperationDone;
        public event EventHandler<FentevoDeviceStatus> OnStatusChanged;

        /// <summary>
        /// The logger is created here, before any line exists, since AddCommLine, Stop and
        /// discovery all log through it.
        /// </summary>
        public PelmeRiaManager()
        {
            logger = MessageLogFactory.GetMessageLogger(typeof(PelmeRiaManager), "");
            logger.LogMessage(Message.FENVIROConstructed, "FENVIRO constructed", "", "PelmeRiaManager");
        }

        /// <summary>
        /// Every line with its controllers; the controllers' settings are left null for the caller
        /// to fill, so a line none of whose controllers gets settings can be told apart.
        /// </summary>
        public Dictionary<int, Dictionary<int, FentevoData>> GetHardware()
        {
            return CommLines.ToDictionary(l => l.Key, l => l.Value.GetControllers().ToDictionary(c => c.Id, c => (FentevoData)null));
        }

        /// <summary>
        /// Returns a new list, so adding or removing lines later does not change a list already
        /// returned.
        /// </summary>
        public List<IFentevoCommunicationLine> GetCommLines()
        {
            return CommLines.Values.ToList();
        }

        /// <summary>
        /// Gives null, not an exception, for an id that was never added or has been removed.
        /// </summary>
        public IFentevoCommunicationLine GetCommLine(int id)
        {
            return CommLines.TryGetValue(id, out var commLine) ? commLine : null;
        }

        /// <summary>
        /// Creates the line for the protocol in the parameters; it starts with processing stopped.
        /// </summary>
        public IFentevoCommunicationLine AddCommLine(int id, FentevoData parameters)
        {
            IFentevoCommunicationLine commLine;
            // Without a "Protocol" entry the line is treated as V7; StandaloneReader shares the V7
            // line class.
            var protocol = parameters.Get("Protocol", CommunicationProtocol.V7);
            switch (protocol)
            {
                case CommunicationProtocol.V7:
                case CommunicationProtocol.StandaloneReader:
                    commLine = new FentevoCommunicationLine(id, parameters);
                    break;
                case CommunicationProtocol.V9:
                    commLine = new FentevoCommunicationLineV9(id, parameters);
                    break;
                case CommunicationProtocol.ZKProSDK:
                    commLine = new FentevoCommunicationLineZKProSDK(id, parameters);
                    break;
                default:
                    throw new FentevoException("AddCommLine: communication line " + id + " has unsupported protocol " + protocol + ".");
            }
            // Handlers are attached before the TryAdd, so a line that is stored has its events
            // already forwarded.
            commLine.OnGetEvents += (sender, operation) => OnGetEvents?.Invoke(sender, operation);
            commLine.OnOperationDone += (sender, operation) => OnOperationDone?.Invoke(sender, operation);
            commLine.OnStatusChanged += (sender, status) => OnStatusChanged?.Invoke(sender, status);
            // The line is built before the id is checked, so a duplicate id still costs one
            // construction and disposal; the stored line for that id stays untouched.
            if (!CommLines.TryAdd(id, commLine))
            {
                commLine.Dispose();
                throw new FentevoException("AddCommLine: communication line " + id + " is already added to FENVIRO.");
            }
            return commLine;
        }

        /// <summary>
        /// An unknown id is ignored; a removed line is disposed at once, which ends whatever it was
        /// processing.
        /// </summary>
        public void RemoveCommLine(int id)
        {
            if (CommLines.TryRemove(id, out var commLine))
                commLine.Dispose();
        }

        /// <summary>
        /// Queues the operation on the line that holds the controller and waits for it; false when
        /// no line holds the controller or the operation did not end within the timeout.
        /// </summary>
        public async Task<bool> ExecuteOperation(int cId, FentevoOperationBase operation, int timeout = 10000)
        {
            // False straight away when no stored line holds the controller; the operation is then
            // never queued.
            if (!AddOperation(cId, operation))
                return false;
            try
            {
                // Only a TimeoutException maps to false; any other exception from Wait reaches the
                // caller.
                await operation.Wait(timeout);
                return true;
            }
            catch (TimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// Scans the lines one after another and queues the operation on the first line that
        /// returns the controller; ControllerId and Controller are set before queuing, so the line
        /// sees them filled in.
        /// </summary>
        public bool AddOperation(int cId, FentevoOperationBase operation)
        {
            //найдем коммуникационную линию нужного контроллера
            foreach (var commLine in CommLines.Values)
            {
                var controller = commLine.GetController(cId);
                if (controller != null)
                {
                    operation.ControllerId = cId;
                    operation.Controller = controller;
                    commLine.AddOperation(operation);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same line scan as GetController.
        /// </summary>
        public bool HasController(int cId)
        {
            return GetController(cId) != null;
        }

        /// <summary>
        /// Null when no stored line has a controller with this id.
        /// </summary>
        public IFentevoController GetController(int cId)
        {
            foreach (var commLine in CommLines.Values)
            {
                var controller = commLine.GetController(cId);
                if (controller != null)
                    return controller;
            }
            return null;
        }

        public List<IFentevoController> GetControllers()
        {
            return CommLines.Values.SelectMany(l => l.GetControllers()).ToList();
        }

        /// <summary>
        /// False both when the controller is unknown and when it has no DeviceStatus.
        /// </summary>
        public bool IsControllerConnected(int cId)
        {
            return GetController(cId)?.DeviceStatus?.IsConnected ?? false;
        }

        /// <summary>
        /// A null filter gives the statuses of all controllers.
        /// </summary>
        public List<FentevoDeviceStatus> GetDeviceStatuses(IEnumerable<int> controllerIds = null)
        {
            return GetControllers().Where(c => controllerIds == null || controllerIds.Contains(c.Id)).Select(c => c.DeviceStatus).ToList();
        }

        /// <summary>
        /// Applies to the lines stored at the time of the call; a line added later still starts
        /// stopped and needs its own start call.
        /// </summary>
        public void StartOperationProcessing()
        {
            foreach (var commLine in CommLines.Values)
                commLine.StartOperationProcessing();
        }

        public void StopOperationProcessing()
        {
            foreach (var commLine in CommLines.Values)
                commLine.StopOperationProcessing();
        }

        /// <summary>
        /// Each line is disposed on its own background thread and all threads are joined, so Stop
        /// waits about as long as the slowest line, not the sum of all lines.
        /// </summary>
        public void Stop()
        {
            logger.LogMessage(Message.FENVIRO, "FENVIRO Stopping...", "", "Stop");
            List<Thread> threads = new List<Thread>();
            foreach (var commLine in CommLines)
            {
                Thread thread = new Thread(() => { commLine.Value.Dispose(); });
                thread.IsBackground = true;
                thread.Start();
                threads.Add(thread);
            }
            threads.ForEach(t => t.Join());
            // Cleared only after every dispose thread has finished.
            CommLines.Clear();
        }

        /// <summary>
        /// With no types given, all three kinds of port are listed: network devices from the
        /// discovery broadcast, USB ports and serial ports.
        /// </summary>
        public List<PelmeRiaDiscoveryCommunicationLine> FindCommunicationLines(params CommType[] commTypes)
        {
            List<PelmeRiaDiscoveryCommunicationLine> result = new List<PelmeRiaDiscoveryCommunicationLine>();

            if (commTypes.Length == 0 || commTypes.Contains(CommType.Net))
            {
                List<DiscoveredSpider> discovered = FentevoTibboDiscovery.GetAllNetDeviceList();
                foreach (var dev in discovered)
                {
                    result.Add(dev.ToDiscovery());
                }
            }

            if (commTypes.Length == 0 || commTypes.Contains(CommType.Usb))
            {
                string[] usbports = new string[]{};
                // A failure to list USB ports is logged and the search goes on with no USB
                // entries, so network and serial results are still returned.
                try
                {
                    usbports = FentevoUSBCommunicationStream.GetPortNames();
                }
                catch(Exception ex)
                {
                    logger.LogMessage(Message.DebugError, "GetPortNames FAILED", "commTypes = " + String.Join(",", commTypes), "FindCommunicationLines", ex);
                }

                foreach (var up in usbports)
                {
                    var dev = new PelmeRiaDiscoveryCommunicationLine();
                    dev.Transport = CommType.Usb;
                    dev.UsbSerial = up;
                    result.Add(dev);
                }
            }

            if (commTypes.Length == 0 || commTypes.Contains(CommType.Serial))
            {
                // Each entry pairs a COM port name (the key) with the value stored as UsbSerial.
                var serialPorts = FentevoSerialPortCommunicationStream.Enumerate();
                foreach (var sp in serialPorts)
                {
                    var dev = new PelmeRiaDiscoveryCommunicationLine();
                    dev.Transport = CommType.Serial;
                    dev.ComPort = sp.Key;
                    dev.UsbSerial = sp.Value;
                    result.Add(dev);
                }
            }

            return result;
        }

        /// <summary>
        /// Probes a port with a temporary V7 controller whose id is 1; the using declaration
        /// disposes it when the method returns.
        /// </summary>
        public List<PelmeRiaDiscoveryController> FindControllersV7(PelmeRiaDiscoveryCommunicationLine commLine
            , bool searchOnlyTerminals = false, TaskProgress progress = null)
        {
            List<PelmeRiaDiscoveryController> discovery = new List<PelmeRiaDiscoveryController>();
            using var fentevoController = new FentevoV7Controller(1);

            var commLineParameters = new FentevoData();
            commLineParameters.Add("Transport", commLine.Transport.ToString());
            // Address "0" is sent for every transport, and only the fields of the port's transport
            // are added.
            commLineParameters.Add("Address", "0");
            if (commLine.Transport == CommType.Net) {
                commLineParameters.Add("Host", commLine.IP);
                commLineParameters.Add("Port", commLine.Port.ToString());
            } else if (commLine.Transport == CommType.Serial) {
                commLineParameters.Add("ComPort", commLine.ComPort);
                commLineParameters.Add("SerialBaud", ((UInt32)commLine.BaudRate).ToString());
                commLineParameters.Add("SerialParity", ((Byte)commLine.Parity).ToString());
                commLineParameters.Add("SerialStop", ((Byte)commLine.StopBits).ToString());
            } else {
                commLineParameters.Add("USBSerialNumber", commLine.UsbSerial);
                commLineParameters.Add("SerialBaud", ((UInt32)commLine.BaudRate).ToString());
                commLineParameters.Add("SerialParity", ((Byte)commLine.Parity).ToString());
                commLineParameters.Add("SerialStop", ((Byte)commLine.StopBits).ToString());
            }
            // The controller receives the port settings before FindControllers is called on it.
            fentevoController.Add(commLineParameters);

            //Если на интерфейсе уже есть работающий контроллер то отключим его, а после найдем опять
            foreach (var cl in CommLines)
            {
                if (BelongsTo(cl.Value, commLine))
                {
                    (cl.Value as FentevoCommunicationLine)?.Close();
                }
            }

            List<PelmeRiaDiscoveryController> found = null;
            if (searchOnlyTerminals)
            {
                // With searchOnlyTerminals the search is limited to terminal kinds; otherwise no
                // kind filter is passed.
                found = fentevoController.FindControllers(new ControllerKind[] { ControllerKind.Terminal }, progress);
            }
            else
            {
                found = fentevoController.FindControllers(null, progress);
            }
            
            foreach (var d in found)
            {
                // Each result is tagged with the port it was found on, so callers of the
                // multi-port search can tell which port each controller came from.
                d.CommLine = commLine;
                discovery.Add(d);
            }

            //Если на интерфейсе уже есть работающий контроллер то отключим его, а после найдем опять
            foreach (var cl in CommLines)
            {
                if (BelongsTo(cl.Value, commLine))
                {
                    (cl.Value as FentevoCommunicationLine)?.Close();
                }
            }

            return discovery;
        }

        /// <summary>
        /// True when the line talks on the discovered line's port (host and port, COM port or USB
        /// serial number).
        /// </summary>
        private static bool BelongsTo(IFentevoCommunicationLine line, PelmeRiaDiscoveryCommunicationLine commLine)
        {
            // A line of another transport never matches; USB is the default branch, matched by
            // serial number.
            if (line.Type != commLine.Transport)
                return false;
            switch (line.Type)
            {
                case CommType.Net:
                    return line.Hostname == commLine.IP && line.SocketPort == commLine.Port;
                case CommType.Serial:
                    return line.ComPort == commLine.ComPort;
                default:
                    return line.USBSerialNumber == commLine.UsbSerial;
            }
        }

        /// <summary>
        /// Pings the port for controller addresses, briefly adds a controller for each address to
        /// read its settings, and turns those settings into discovery results.
        /// </summary>
        public List<PelmeRiaDiscoveryController> FindControllersV9(PelmeRiaDiscoveryCommunicationLine commLine
            , bool searchOnlyTerminals = false, TaskProgress progress = null)
        {

            logger.LogMessage(Message.FENVIROTrace, "IN", "Host=" + commLine.IP + " Address=" + commLine.Address, "FindControllersV9", null, 3);
            List<PelmeRiaDiscoveryController> discovery = new List<PelmeRiaDiscoveryController>();

            var parameters = new FentevoData();
            parameters.Add("Transport", commLine.Transport.ToString());
            parameters.Add("Address", commLine.Address.ToString());
            parameters.Add("Host", commLine.IP);
            parameters.Add("Port", commLine.Port.ToString());
            parameters.Add("ComPort", commLine.ComPort);
            parameters.Add("USBSerialNumber", commLine.UsbSerial);
            // A 2000 ms communication timeout is set for the search, and every address field is
            // passed whatever the transport.
            parameters.Add("ComCommunicationTimeout", "2000");
            parameters.Add("SerialBaud", ((UInt32)commLine.BaudRate).ToString());
            parameters.Add("SerialParity", ((Byte)commLine.Parity).ToString());
            parameters.Add("SerialStop", ((Byte)commLine.StopBits).ToString());
            parameters.Add("Bus", commLine.Bus.ToString());
            // A custom V9 key is passed Base64-encoded as the current key; without it the line
            // uses its default.
            if (commLine.customV9CommKey != null)
            {
                parameters.Add("KeyV9Current", Convert.ToBase64String(commLine.customV9CommKey));
            }
            //ищем линию
            // A V9 line of the manager on the same port is used; otherwise a line of its own is
            // made for the search and disposed after it.
            var commLineV9 = CommLines.Values.FirstOrDefault(l => BelongsTo(l, commLine)) as FentevoCommunicationLineV9;
            // FirstOrDefault takes the first stored line on the port, so if that line is not V9
            // the cast yields null and a temporary line is built; ownLine stays null when a stored
            // line is reused, and the using declaration then disposes nothing.
            using var ownLine = commLineV9 == null ? new FentevoCommunicationLineV9(0, parameters) : null;
            commLineV9 ??= ownLine;
            // The line's own processing runs during the search, as a line's Dispose stops it.
            ownLine?.StartOperationProcessing();

            //1. взять все адреса в пинге
            byte[] controllerAddresses = commLine.Address > 0 ? commLineV9.PingProtocolReaders(commLine.Address) : commLineV9.Ping();
            
            // The addresses above come from PingProtocolReaders when the discovered line has an
            // address above zero, otherwise from a plain Ping of the whole port.
            logger.LogMessage(Message.FENVIROInfo, "Ping responses count: " + controllerAddresses.Count(), "", "FindControllersV9", null, 6);
            int i = 0;
            foreach (var caddr in controllerAddresses)
            {
                logger.LogMessage(Message.FENVIROInfo, "Getting device info, addr: " + caddr, "", "FindControllersV9", null, 6);
                var cParameters = new FentevoData();
                cParameters.Add("Transport", commLine.Transport.ToString());
                cParameters.Add("Address", caddr.ToString());
                cParameters.Add("Host", commLine.IP);
                cParameters.Add("Port", commLine.Port.ToString());
                cParameters.Add("ComPort", commLine.ComPort);
                cParameters.Add("USBSerialNumber", commLine.UsbSerial);
                cParameters.Add("ComCommunicationTimeout", "2000");
                cParameters.Add("SerialBaud", ((UInt32)commLine.BaudRate).ToString());
                cParameters.Add("SerialParity", ((Byte)commLine.Parity).ToString());
                cParameters.Add("SerialStop", ((Byte)commLine.StopBits).ToString());
                cParameters.Add("Bus", commLine.Bus.ToString());

                // A negative id, as the line gives no stored controller one; the controller is
                // added only to read its settings.
                int cId = int.MinValue + i;
                // Probe ids count up from int.MinValue (MinValue, MinValue+1, and so on), so they
                // stay distinct within one search and are far below ordinary ids.
                try
                {
                    var controller = commLineV9.AddController(cId, cParameters);
                    controller.GetSettings();
                    var discoveryController = controller.ToDiscovery();
                    // A controller that is not a terminal is dropped after its settings are read
                    // when only terminals are wanted.
                    if (!searchOnlyTerminals || discoveryController.Kind == ControllerKind.Terminal)
                    {
                        discovery.Add(discoveryController);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogMessage(Message.DebugError, "FindControllersV9 Exception ", "", "FindControllersV9", ex);
                }
                finally
                {
                    // Incremented in finally, so a failed address still counts toward progress.
                    i++;
                    // Each probed controller is always removed again, even when GetSettings
                    // throws, so discovery leaves no controllers on the line.
                    commLineV9.RemoveController(cId);
                }
                
                // Progress is the share of addresses done: with three addresses it reports 33, 66
                // and then 100; with none the loop never runs, so no division by zero occurs.
                progress?.Report(100 * i / controllerAddresses.Length);
            }

            progress?.Complete();
            return discovery;
        }

        /// <summary>
        /// Same as the three-argument overload with searchOnlyTerminals false.
        /// </summary>
        public List<PelmeRiaDiscoveryController> FindControllers(PelmeRiaDiscoveryCommunicationLine commLine, TaskProgress progress)
        {
            return FindControllers(commLine, false, progress);
        }

        /// <summary>
        /// Wraps a single port in a list for the multi-port search.
        /// </summary>
        public List<PelmeRiaDiscoveryController> FindControllers(
            PelmeRiaDiscoveryCommunicationLine commLine
            , bool searchOnlyTerminals = false, TaskProgress progress = null)
        {
            List<PelmeRiaDiscoveryCommunicationLine> commLineList = new List<PelmeRiaDiscoveryCommunicationLine>();
            commLineList.Add(commLine);
            return FindControllers(commLineList, searchOnlyTerminals, progress);
        }

        public List<PelmeRiaDiscoveryController> FindControllers(
            List<PelmeRiaDiscoveryCommunicationLine> commLines
            , bool searchOnlyTerminals = false, TaskProgress progress = null)
        {
            ConcurrentBag<List<PelmeRiaDiscoveryController>> result = new ConcurrentBag<List<PelmeRiaDiscoveryController>>();


            List<Thread> threads = new List<Thread>();
            // A port is kept when the first non-null of IP, UsbSerial and ComPort is non-empty;
            // ports with the same IP, USB serial and COM port are merged, keeping the first.
            var commLinesNonEmpty = commLines.Where(l => !string.IsNullOrEmpty(l.IP ?? l.UsbSerial ?? l.ComPort))
                .GroupBy(l => (l.IP, l.UsbSerial, l.ComPort)).Select(l => l.First()).ToList();
            // Each port gets an equal share of the parent progress, e.g. 25 for each of four
            // ports; with no ports no thread is started.
            double commLineProgressWeight = 100.0 / commLinesNonEmpty.Count;
            foreach (var commL in commLinesNonEmpty)
            {

                logger.LogMessage(Message.FENVIROTrace, "IN", "commLines.Count = " + commLines.Count(), "FindControllers");
                var cl = commL;

                var commParameters = new FentevoData();
                commParameters.Add("Transport", cl.Transport.ToString());
                commParameters.Add("Address", cl.Address.ToString());
                if (cl.Transport == CommType.Net)
                {
                    commParameters.Add("Host", cl.IP);
                    commParameters.Add("Port", cl.Port.ToString());
                }
                else if (cl.Transport == CommType.Serial)
                {
                    commParameters.Add("ComPort", cl.ComPort);
                    commParameters.Add("SerialBaud", ((UInt32)cl.BaudRate).ToString());
                    commParameters.Add("SerialParity", ((Byte)cl.Parity).ToString());
                    commParameters.Add("SerialStop", ((Byte)cl.StopBits).ToString());
                }
                else
                {
                    commParameters.Add("USBSerialNumber", cl.UsbSerial);
                    commParameters.Add("SerialBaud", ((UInt32)cl.BaudRate).ToString());
                    commParameters.Add("SerialParity", ((Byte)cl.Parity).ToString());
                    commParameters.Add("SerialStop", ((Byte)cl.StopBits).ToString());
                }
                //ищем линию
                foreach (var ln in CommLines.Values.Where(l => BelongsTo(l, cl)))
                {
                    // The protocol is written onto the caller's discovery object; when several
                    // stored lines match the port, the last one seen decides.
                    cl.Protocol = ln.Protocol;
                }

                // Each port is searched on its own background thread, so slow ports overlap
                // instead of queuing.
                var thread = new Thread(
                    () =>
                    {
                        TaskProgress tmpProgress = progress?.AttachChildProgress(commLineProgressWeight);
                        // Any protocol other than V9, including ZK and StandaloneReader, goes
                        // through the V7 search.
                        if (cl.Protocol == CommunicationProtocol.V9)
                        {
                            result.Add(FindControllersV9(cl, searchOnlyTerminals, tmpProgress));
                        }
                        else
                        {
                            result.Add(FindControllersV7(cl, searchOnlyTerminals, tmpProgress));
                        }
                    }
                    );
                thread.IsBackground = true;
                thread.Start();
                threads.Add(thread);
            }
            // Joins all searches before Complete, so the parent progress is completed only once,
            // after every child has finished.
            threads.ForEach(t => t.Join());
            progress?.Complete();
            // Results are flattened from the bag, whose order is not defined, so controllers do
            // not come back in port order.
            var discovery = result.SelectMany(c => c).ToList();
            return discovery;
        }

        /// <summary>
        /// Calls PacketNumClear on the status of each controller on every stored line.
        /// </summary>
        public void ClearControllersStatusData()
        {
            foreach (var controller in GetControllers())
                controller.DeviceStatus.PacketNumClear();
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Disposing the manager is the same as Stop: all lines are disposed and the table is
        /// emptied.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        #endregion
    }
}
