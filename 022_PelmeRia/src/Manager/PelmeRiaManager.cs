using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using HW = Fentevo.FentevoLib.hw;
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
    public class PelmeRiaManager : IDisposable
    {
        private IMessageLog logger = null;
        private int GetNextCommLineId()
        {
            int id;
            lock (Locker)
            {
                id = ++CurrentCommLineId;
            }
            return id;
        }

        private int CurrentCommLineId = 0;

        private ConcurrentDictionary<int, IFentevoCommunicationLine> CommLines = new ConcurrentDictionary<int, IFentevoCommunicationLine>();

        private long OperationId = 0;
        private bool SignalStop = false;
        private bool Stopped = true;
        private System.Timers.Timer TimerGetEvents = null;
        public CallbackGetEvents OnGetEvents = null;
        private HashSet<int> reservedIds = new HashSet<int>();

        public PelmeRiaManager()
        {
            logger = MessageLogFactory.GetMessageLogger(typeof(PelmeRiaManager), "");
            logger.LogMessage(Message.FENVIROConstructed, "FENVIRO constructed", "", "PelmeRiaManager");
        }

        public int AddController(int id, CommunicationProtocol protocol, FentevoData parameters)
        {
            return AddController(id, protocol, parameters, new FentevoDeviceStatus(), TimeZoneInfo.Local);
        }

        public int AddController(int id, CommunicationProtocol protocol, FentevoData parameters, FentevoDeviceStatus deviceStatus, TimeZoneInfo timeZone)
        {
            IFentevoCommunicationLine commLine = null;
            ControllerContainer controllerContainer = null;
            //find communicationLine identical to parameters
            foreach (var cl in CommLines.Where(cl => cl.Value.BelongsTo(parameters)))
            {
                commLine = cl.Value;
            }

            if (id == 0)
            {
                lock (Locker)
                {
                    // Picks the lowest value from int.MinValue upward that is not already
                    // reserved, so auto-assigned ids are negative and cannot clash with
                    // caller-chosen positive ids. The range holds short.MaxValue values, e.g. the
                    // first call gets int.MinValue and the next gets int.MinValue + 1. Reservation
                    // happens under Locker so two concurrent callers never receive the same id.
                    id = Enumerable.Range(int.MinValue, short.MaxValue).Except(reservedIds).FirstOrDefault();
                    reservedIds.Add(id);
                }
            }
            // When a controller with this id already exists, no new controller is created in the
            // branches below, and the existing id is returned unchanged.
            controllerContainer = GetControllerContainer(id);

            switch (protocol)
            {
                case CommunicationProtocol.V7:
                    IFentevoController jc = null;
                    //если нету, то добавим
                    if (commLine == null)
                    {
                        // The new line takes its id from the parameters, so this key must be added
                        // before the line is constructed. FentevoData.Add is called on the
                        // caller's object, which keeps this key afterwards.
                        parameters.Add("CommunicationLineId", GetNextCommLineId().ToString());
                        commLine = new FentevoCommunicationLine(parameters);
                        if (CommLines.TryAdd(commLine.GetCommLineId(), commLine))
                        {
                            //if not stopped then start processing newly added commline immediatelly
                            if (!Stopped)
                            {
                                commLine.StartOperationProcessing();
                            }
                        }
                    }

                    if (controllerContainer == null)
                    {
                        jc = new FentevoV7Controller(id);
                        jc.Add(parameters, timeZone);
                        controllerContainer = new ControllerContainer(jc, parameters);
                        controllerContainer.DeviceStatus = deviceStatus;
                        controllerContainer.DeviceStatus.ControllerC = controllerContainer;
                        commLine.Add(controllerContainer);
                    }
                    break;
                case CommunicationProtocol.V9:
                    IFentevoController jcv9 = null;
                    //если нету, то добавим
                    if (commLine == null)
                    {
                        parameters.Add("CommunicationLineId", GetNextCommLineId().ToString());
                        commLine = new FentevoCommunicationLineV9(parameters);
                        if (CommLines.TryAdd(commLine.GetCommLineId(), commLine))
                        {
                            //if not stopped then start processing newly added commline immediatelly
                            if (!Stopped)
                            {
                                commLine.StartOperationProcessing();
                            }
                        }
                    }

                    if (controllerContainer == null)
                    {
                        jcv9 = new FentevoV9Controller(id);
                        jcv9.Add(parameters, timeZone);
                        controllerContainer = new ControllerContainer(jcv9, parameters);
                        controllerContainer.DeviceStatus = deviceStatus;
                        controllerContainer.DeviceStatus.ControllerC = controllerContainer;
                        commLine.Add(controllerContainer);
                    }
                    break;
                    case CommunicationProtocol.StandaloneReader:
                    IFentevoController jcreader = null;
                    //если нету, то добавим
                    if (controllerContainer == null)
                    {
                        jcreader = new FentevoStandaloneReaderController(id);
                        jcreader.Add(parameters, timeZone);
                        controllerContainer = new ControllerContainer(jcreader, parameters);
                        controllerContainer.DeviceStatus = deviceStatus;
                        controllerContainer.DeviceStatus.ControllerC = controllerContainer;
                        commLine.Add(controllerContainer);
                    }
                    break;
                case CommunicationProtocol.ZK:
                    IFentevoController jzkpro = null;
                    if (commLine == null)
                    {
                        parameters.Add("CommunicationLineId", GetNextCommLineId().ToString());
                        commLine = new FentevoCommunicationLineZKProSDK(parameters);
                        if (CommLines.TryAdd(commLine.GetCommLineId(), commLine))
                        {
                            //if not stopped then start processing newly added commline immediatelly
                            if (!Stopped)
                            {
                                commLine.StartOperationProcessing();
                            }
                        }
                    }
                    if (controllerContainer == null)
                    {
                        jzkpro = new ZKProSDK(id);
                        jzkpro.Add(parameters, timeZone);
                        controllerContainer = new ControllerContainer(jzkpro, parameters);
                        controllerContainer.DeviceStatus = deviceStatus;
                        controllerContainer.DeviceStatus.ControllerC = controllerContainer;
                        // ZK controllers are connected before being registered on the line. If
                        // Connect throws, the controller is never added, and an auto-assigned id
                        // stays reserved.
                        jzkpro.Connect();
                        commLine.Add(controllerContainer);
                    }
                    break;

                default:
                    throw new FentevoException("AddController:  Controller " + id + " has invalid communication type " + protocol + ".");
            }
            return id;
        }

        public void RemoveController(int id)
        {
            // Removal runs under the same lock as id reservation, so a freed id is not handed out
            // while its controller is still being torn down.
            lock (Locker)
            {
                //ищем линию на контроллере
                IFentevoCommunicationLine commLine = null;
                ControllerContainer controllerContainer = null;
                foreach (var cl in CommLines.Values)
                {
                    if (cl.GetController(id, out controllerContainer))
                    {
                        commLine = cl;
                        break;
                    }
                }
                if (controllerContainer == null)
                {
                    throw new FentevoException("RemoveController: Controller " + id + " is not added to FENVIRO.");
                }
                if (commLine == null)
                {
                    throw new FentevoException("RemoveController: No communication line in FENVIRO for Controller " + id);
                }

                //удалим секцию для этого контроллера
                commLine.RemoveAndDisposeController(id);
                reservedIds.Remove(id);

                //если больше нет секций то удалим линию
                if (!commLine.IsPingProcessing() && !commLine.HasAnyControllers())
                {
                    commLine.Dispose();
                    CommLines.TryRemove(commLine.GetCommLineId(), out var removedLink);
                }
            }
        }

        public void TempDisconnectController(int id)
        {
            var controllerContainer = GetControllerContainer(id);
            if (controllerContainer == null)
            {
                throw new FentevoException("TempDisconnectController: Controller " + id + " is not added to FENVIRO.");
            }
            controllerContainer.TempDisconnect();
        }

        public void ReConnectController(int id)
        {
            var controllerContainer = GetControllerContainer(id);
            if (controllerContainer == null)
            {
                throw new FentevoException("ReConnectController: Controller " + id + " is not added to FENVIRO.");
            }
            controllerContainer.ReConnect();
        }

        public bool ExecuteOperation(int cId, FentevoOperationBase operation, int timeout)
        {
            // Returns false without waiting when no line holds the controller. Otherwise the
            // result is whatever operation.Wait returns within the timeout.
            if (AddOperation(cId, operation))
                return operation.Wait(timeout);
            return false;
        }

        public bool AddOperation(int cId, FentevoOperationBase operation)
        {
            bool added = false;
            //найдем коммуникационную линию нужного контроллера
            foreach (FentevoCommunicationLineBase commLine in CommLines.Values)
            {
                ControllerContainer controllerContainer = null;
                if (commLine.GetController(cId, out controllerContainer))
                {
                    operation.ControllerId = cId;
                    operation.ControllerC = controllerContainer;
                    commLine.AddOperation(operation);
                    added = true;
                    break;
                }
            }
            return added;
        }

        public int ControllerHasOperation(int cId, Type type)
        {
            int operationsCount = 0;
            foreach (FentevoCommunicationLineBase commLine in CommLines.Values)
            {
                if (commLine.HasController(cId))
                {
                    // Returns the count from the first line that holds the controller, or 0 when
                    // the controller is not found.
                    operationsCount = commLine.HasOperationOnController(cId, type);
                    break;
                }
            }
            return operationsCount;
        }

        public bool HasController(int cId)
        {
            foreach (FentevoCommunicationLineBase commLine in CommLines.Values)
            {
                if (commLine.HasController(cId))
                {
                    return true;
                }
            }
            return false;
        }

        public IFentevoController GetController(int cId)
        {
            ControllerContainer controllerContainer = null;
            foreach (FentevoCommunicationLineBase commLine in CommLines.Values)
            {
                if (commLine.GetController(cId, out controllerContainer))
                {
                    return controllerContainer.Controller;
                }
            }
            return null;
        }

        private ControllerContainer GetControllerContainer(int cId)
        {
            ControllerContainer controllerContainer = null;
            foreach (FentevoCommunicationLineBase commLine in CommLines.Values)
            {
                if (commLine.GetController(cId, out controllerContainer))
                {
                    return controllerContainer;
                }
            }
            return null;
        }

        public List<ControllerContainer> GetControllerContainers()
        {
            List<ControllerContainer> containers = new List<ControllerContainer>();
            foreach (FentevoCommunicationLineBase commLine in CommLines.Values)
            {
                containers.AddRange(commLine.GetControllers());
            }
            return containers;
        }

        public void ControlerEventsSaved(int cId)
        {
            // Unlike the lookups above, this does not stop at the first match, so every line
            // reporting the controller is updated.
            foreach (FentevoCommunicationLineBase commLine in CommLines.Values)
            {
                if (commLine.HasController(cId))
                {
                    commLine.SetControllerEventsSaved(cId);
                }
            }
        }

        public List<FentevoDeviceStatus> GetDeviceStatuses()
        {
            List<FentevoDeviceStatus> deviceStatuses = 
                GetControllerContainers().Select(c => c.DeviceStatus).ToList();
            return deviceStatuses;
        }

        public void Start()
        {
            // Calling Start twice is harmless and only logs a message. Lines added while running
            // are started directly in AddController.
            if (!Stopped)
            {
                logger.LogMessage(Message.FENVIRO, "FENVIRO already Started...", "", "Start");
                return;
            }
            Stopped = false;
            logger.LogMessage(Message.FENVIRO, "FENVIRO Starting...", "", "Start");
            foreach (FentevoCommunicationLineBase commLine in CommLines.Values)
            {
                logger.LogMessage(Message.FENVIRO, "StartOperationProcessing CommLine " + commLine.GetCommLineId(), "", "Start", null, 5);
                commLine.StartOperationProcessing();
            }
        }

        public void Stop()
        {
            logger.LogMessage(Message.FENVIRO, "FENVIRO Stopping...", "", "Stop");
            // The log line is written even when the manager is already stopped.
            if (Stopped)
                return;
            StopGetEvents();
            lock (Locker)
            {
                SignalStop = true;
            }
            // Gives the lines a moment to see SignalStop before they are disposed.
            Thread.Sleep(1000);
            List<Thread> threads = new List<Thread>();
            foreach (var commLine in CommLines)
            {
                // Lines are disposed in parallel so that one slow or hung port does not hold up
                // the others. Join then waits for every one of them before the dictionary is
                // cleared.
                Thread thread = new Thread(() => { commLine.Value.Dispose(); });
                thread.IsBackground = true;
                thread.Start();
                threads.Add(thread);
            }
            threads.ForEach(t => t.Join());
            threads.Clear();
            // After Stop, every line and controller is gone, so controllers must be added again
            // before the next Start.
            CommLines.Clear();
            Stopped = true;
        }

        public void StartGetEvents()
        {
            logger.LogMessage(Message.FENVIRO, "IN", "", "StartGetEvents", null, 6);
            foreach (FentevoCommunicationLineBase commLine in CommLines.Values)
            {
                // Only lines that exist at this moment get the callback. A line added later does
                // not collect events until this is called again.
                commLine.OnGetEvents = OnGetEvents;
                commLine.GetEventsOn = true;
                logger.LogMessage(Message.FENVIRO, "Commline " + commLine.GetCommLineId(), "", "StartGetEvents", null, 10);
            }
        }

        public void StopGetEvents()
        {
            logger.LogMessage(Message.FENVIRO, "IN", "", "StopGetEvents", null, 6);
            foreach (FentevoCommunicationLineBase commLine in CommLines.Values)
            {
                commLine.OnGetEvents = null;
                commLine.GetEventsOn = false;
                logger.LogMessage(Message.FENVIRO, "Commline " + commLine.GetCommLineId(), "", "StopGetEvents", null, 10);
            }
            // Short pause so that event callbacks already in progress can finish before the caller
            // goes on.
            Thread.Sleep(200);
        }

        public List<PelmeRiaDiscoveryCommunicationLine> FindCommunicationLines(params CommType[] commTypes)
        {
            List<PelmeRiaDiscoveryCommunicationLine> result = new List<PelmeRiaDiscoveryCommunicationLine>();

            // An empty argument list means every transport is searched.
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
                // A failure to enumerate USB devices is logged and treated as no USB ports, so net
                // and serial results are still returned.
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

        public List<PelmeRiaDiscoveryController> FindControllersV7(PelmeRiaDiscoveryCommunicationLine commLine
            , bool searchOnlyTerminals = false, TaskProgress progress = null)
        {
            List<PelmeRiaDiscoveryController> discovery = new List<PelmeRiaDiscoveryController>();
            var fentevoController = new FentevoV7Controller(1);

            var commLineParameters = new FentevoData();
            commLineParameters.Add("Transport", commLine.Transport.ToString());
            // Discovery addresses the line itself with address 0. Only the fields that match the
            // transport are set.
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
            fentevoController.Add(commLineParameters);

            //Если на интерфейсе уже есть работающий контроллер то отключим его, а после найдем опять
            foreach (var cl in CommLines)
            {
                if (cl.Value.BelongsTo(commLineParameters))
                {
                    cl.Value.Close();
                }
            }

            List<PelmeRiaDiscoveryController> found = null;
            if (searchOnlyTerminals)
            {
                found = fentevoController.FindControllers(new ControllerKind[] { ControllerKind.Terminal }, progress);
            }
            else
            {
                found = fentevoController.FindControllers(null, progress);
            }
            
            foreach (var d in found)
            {
                d.CommLine = commLine;
                discovery.Add(d);
            }

            //Если на интерфейсе уже есть работающий контроллер то отключим его, а после найдем опять
            foreach (var cl in CommLines)
            {
                if (cl.Value.BelongsTo(commLineParameters))
                {
                    cl.Value.Close();
                }
            }

            return discovery;
        }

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
            // Fixed timeout for discovery traffic, in whatever unit the line reads it as.
            parameters.Add("ComCommunicationTimeout", "2000");
            parameters.Add("SerialBaud", ((UInt32)commLine.BaudRate).ToString());
            parameters.Add("SerialParity", ((Byte)commLine.Parity).ToString());
            parameters.Add("SerialStop", ((Byte)commLine.StopBits).ToString());
            parameters.Add("Bus", commLine.Bus.ToString());
            // A custom V9 key is passed only to the line used for pinging. The per-address
            // controller parameters below do not include it.
            if (commLine.customV9CommKey != null)
            {
                parameters.Add("KeyV9Current", Convert.ToBase64String(commLine.customV9CommKey));
            }
            //ищем линию
            FentevoCommunicationLineV9 commLineV9 = (FentevoCommunicationLineV9)CommLines.Where(l => l.Value.BelongsTo(parameters)).FirstOrDefault().Value;

            if (commLineV9 == null)
            {
                parameters.Add("CommunicationLineId", GetNextCommLineId().ToString());
                commLineV9 = new FentevoCommunicationLineV9(parameters);
                if (CommLines.TryAdd(commLineV9.GetCommLineId(), commLineV9))
                {
                    // Unlike AddController, the new line starts processing whether or not the
                    // manager is started, because the ping below needs it running.
                    commLineV9.StartOperationProcessing();
                }
            }

            int commLineId = commLineV9.GetCommLineId();

            //1. взять все адреса в пинге
            byte[] controllerAddresses = commLineV9.Ping(commLine.Address);
            
            logger.LogMessage(Message.FENVIROInfo, "Ping responses count: " + controllerAddresses.Count(), "", "FindControllersV9", null, 6);
            commLineV9.PingProcessingStarted();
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

                // Id 0 asks AddController for a reserved negative id. Since these parameters match
                // the ping line, the controller joins that line.
                int cId = AddController(0, CommunicationProtocol.V9, cParameters);
                try
                {
                    ControllerContainer controllerContainer = null;
                    foreach (FentevoCommunicationLineBase cd in CommLines.Values)
                    {
                        if (cd.GetController(cId, out controllerContainer))
                        {
                            break;
                        }
                    }

                    if (controllerContainer != null)
                    {
                        controllerContainer.Controller.GetSettings();
                        var discoveryController = controllerContainer.Controller.ToDiscovery();
                        if (!searchOnlyTerminals || discoveryController.Kind == ControllerKind.Terminal)
                        {
                            discovery.Add(discoveryController);
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.LogMessage(Message.DebugError, "FindControllersV9 Exception ", "", "FindControllersV9", ex);
                }
                finally
                {
                    // The post-increment makes this true only on the last address. With three
                    // addresses, i goes 0, 1, 2 before the test, and the check 3 == 1 + i passes
                    // only on the third pass. Ping processing therefore stays marked as started
                    // until every address has been probed, which keeps RemoveController from
                    // disposing the line in between.
                    if (controllerAddresses.Length == 1 + i++)
                        commLineV9.PingProcessingFinished();
                    // Each probed controller is added only to read its settings and is always
                    // removed again, even when GetSettings throws. Discovery therefore leaves no
                    // controllers registered, and the line is dropped once ping processing has
                    // finished and no controllers remain.
                    RemoveController(cId);
                }
                
                // Integer percentage of addresses handled so far, e.g. 2 of 3 gives 66. When Ping
                // returns no addresses the loop body never runs, so there is no division by zero
                // here.
                progress?.Report(100 * i / controllerAddresses.Length);
            }

            progress?.Complete();
            return discovery;
        }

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

            // Event collection is turned off for the whole search and turned back on afterwards,
            // so polling does not compete with discovery traffic on the same lines. StartGetEvents
            // runs after every thread has joined.
            StopGetEvents();

            List<Thread> threads = new List<Thread>();
            // The null-coalescing chain checks only the first non-null of IP, UsbSerial and
            // ComPort, so a line with an empty IP string is skipped even if it has a COM port.
            // Lines with the same IP, USB serial and COM port are searched only once.
            var commLinesNonEmpty = commLines.Where(l => !string.IsNullOrEmpty(l.IP ?? l.UsbSerial ?? l.ComPort))
                .GroupBy(l => (l.IP, l.UsbSerial, l.ComPort)).Select(l => l.First()).ToList();
            // Each distinct line gets an equal share of the parent progress, e.g. 4 lines give
            // 25.0 each. If no line has an IP, USB serial or COM port, the count is zero, the
            // weight becomes infinity and no thread is started.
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
                foreach (var ln in CommLines.Where(l => l.Value.BelongsTo(commParameters)))
                {
                    cl.Protocol = ln.Value.GetProtocol();
                }

                var thread = new Thread(
                    () =>
                    {
                        TaskProgress tmpProgress = progress?.AttachChildProgress(commLineProgressWeight);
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
            threads.ForEach(t => t.Join());
            progress?.Complete();
            StartGetEvents();
            var discovery = result.SelectMany(c => c).ToList();
            return discovery;
        }

        public void ClearControllersStatusData()
        {
            foreach (FentevoCommunicationLineBase commLine in CommLines.Values)
            {
                commLine.ClearControllersStatusData();
            }
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
        }

        #endregion

        public delegate void CallbackGetEvents(FentevoEvent[] events);

        #region private
        /// <summary>
        /// Shared across all manager instances. It guards id counters, id reservation, removal and
        /// SignalStop.
        /// </summary>
        internal static object Locker = new object();
        #endregion private
    }
}
