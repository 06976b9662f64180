/*
 * Holds the configuration, connection details and state shared by controller implementations, and
 * supplies default behaviour for device-specific operations. The constructor wires the status
 * object and default reader and door info. Add_base then loads the bus, name, address, transport,
 * host, type, timing, retry and time zone values from a FentevoData, and resizes the reader and
 * door info from the configured descriptor. Fields prefixed connected hold values read back from
 * the device, and ToDiscovery copies them into a discovery record only once a connected descriptor
 * exists. Unsupported operations throw FentevoException, except WriteDevicesTable, which only logs
 * an error.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.Models;
using PelmeRia.Definitions;
using PelmeRia.Manager;

namespace PelmeRia.Controllers
{
    public abstract class CommonControllerBase
    {
        /// <summary>
        /// Static, so every controller instance writes through one logger, and Log's DeviceId
        /// prefix tells their lines apart.
        /// </summary>
        private static readonly IMessageLog Logger =
            MessageLogFactory.GetMessageLogger(typeof(CommonControllerBase));

        /// <summary>
        /// Set to "c" plus Id in the constructor, for example "c7" for id 7, and put in front of
        /// every message written through Log.
        /// </summary>
        protected string DeviceId;
        protected FentevoData InitSettings;
        protected FentevoData Settings;
        protected ControllerType controllerType;

        // Configured - as got from settings/config file / database
        protected DeviceDescriptor configuredControllerDescriptor;
        protected ControllerDeviceType configuredDeviceType;

        // Connected - as read from the connecte controller
        protected string connectedControllerModel;
        /// <summary>
        /// Stays null until it is filled from the device, and ToDiscovery returns null while it is
        /// null.
        /// </summary>
        protected DeviceDescriptor connectedControllerDescriptor;
        protected ControllerDeviceType connectedDeviceType;
        protected CommercialNameDescriptor connectedControllerCommercialName;
        protected SoftwareFuses connectedControllerSoftwareFuses;
        protected HardwareFuses connectedControllerHardwareFuses;
        protected DateTime connectedControllerDeviceTime;
        protected string connectedControllerMACAddress;

        protected CommunicationBus _Bus = CommunicationBus.Fentevo;
        protected int connectedControllerVersion = 0;
        protected byte connectedControllerMemoryCapacity = 0;
        protected byte[] connectedControllerCommercialNameData = new byte[20];
        protected ControllerType connectedControllerType = ControllerType.UNKNOWN;
        protected CommType CommunicationTransportType;

        /// <summary>
        /// Default 2000, but Add_base always replaces it: with ComCommunicationTimeout when that
        /// parses, otherwise with 200 for SOCKET and SOCKETSERVER and 2000 for other transports.
        /// </summary>
        protected int CommunicationTimeout = 2000;
        protected int CommunicationDelay = 0;
        protected int MaximumPayloadSize = 128;
        
        /// <summary>
        /// Add_base puts the default of 3 back whenever the PacketRetryCount setting does not
        /// parse, and does the same with 50 for PacketRetryDelay.
        /// </summary>
        protected int PacketRetryCount = 3;

        protected int PacketRetryDelay = 50;

        protected DateTime LastSetTime = DateTime.MinValue;

        protected FentevoEvent LastReceivedEvent = new();

        /// <summary>
        /// Default 600, replaced in Add_base only by a value Convert.ToInt32 accepts; a bad value
        /// is logged and the earlier value kept.
        /// </summary>
        protected int TimeSetFrequency = 600;
        /// <summary>
        /// Local unless Add_base reads a serialized zone; GetUTCOffset and GetDSTDelta both compute
        /// against this zone.
        /// </summary>
        protected TimeZoneInfo TimeZone = TimeZoneInfo.Local;
        /// <summary>
        /// Add_base overwrites this with the Host setting, turning a null result into an empty
        /// string.
        /// </summary>
        protected string HostName = "127.0.0.1";   

        public int Id { get; set; }

        public string Name { get; set; }

        public byte Address { get; set; }

        public bool CommunicationLostEventGenerated { get; set; }

        public long FirstCommunicationLostEventTimestamp { get; set; }

        /// <summary>
        ///     Failed operations since the last OK. Too many of these gives a communication falure status
        /// </summary>
        public int SequentialFailedOperations { get; set; }

        public FentevoDeviceStatus DeviceStatus { get; set; }

        public DeviceReaderInfo ReaderInfo { get; set; }

        public DeviceDoorInfo DoorInfo { get; set; }

        /// <summary>
        ///     These callbacks only makes sence if nobody touches Id, that sits deep in Json strucures etc.
        ///     Might be useful in the future, but now the responsibility is transfered to the corresponding function
        /// </summary>
        /// <param name="id"></param>
        public CommonControllerBase(int id) : this(id, (_, _) => { })
        {
        }

        /// <summary>
        /// DeviceStatus is built first with the given handler, and ReaderInfo and DoorInfo start
        /// with default sizes until SetDeviceInfo resizes them.
        /// </summary>
        public CommonControllerBase(int id, EventHandler<FentevoDeviceStatus> statusChanged)
        {
            Id = id;
            DeviceStatus = new FentevoDeviceStatus(id, statusChanged);
            DeviceId = "c" + Id;
            ReaderInfo = new DeviceReaderInfo();
            DoorInfo = new DeviceDoorInfo();
        }

        /// <summary>
        /// Prefixes each message with "Device: " and DeviceId, so for id 7 a message reads "Device:
        /// c7 ...", and passes the level and debug level through unchanged.
        /// </summary>
        private void Log(Message msgLevel, string msg, string function, int dbgLevel, Exception e = null)
        {
            Logger.LogMessage(msgLevel, "Device: " + DeviceId + " " + msg, "", function, e, dbgLevel);
        }

        /// <summary>
        /// Chipset is always "Fentevo", and Kind comes from the connected descriptor, which is why
        /// a null descriptor returns null instead of a record.
        /// </summary>
        public virtual PelmeRiaDiscoveryController? ToDiscovery()
        {
            if (connectedControllerDescriptor == null)
                return null;

            var result = new PelmeRiaDiscoveryController
            {
                Address = Address,
                Type = connectedControllerType,
                Model = connectedControllerModel,
                Chipset = "Fentevo",
                Mode = connectedDeviceType,
                Kind = connectedControllerDescriptor.controllerKind,
                Version = connectedControllerVersion,
                MemoryCapacity = connectedControllerMemoryCapacity,
                MACAddress = connectedControllerMACAddress,
                DeviceTime = connectedControllerDeviceTime
            };
            return result;
        }

        /// <summary>
        /// Forwards the reader change to DeviceStatus with this controller as sender; when
        /// DeviceStatus is null the change is only logged.
        /// </summary>
        protected virtual void OnDeviceReaderStateChanged(DeviceReaderInfo args)
        {
            if (DeviceStatus != null)
            {
                Log(Message.MSG_DEBUG, "Raise event", nameof(OnDeviceReaderStateChanged), 10);
                DeviceStatus.DeviceReaderStateChanged(this, args);
            }
            else
            {
                Log(Message.MSG_DEBUG, "Event not raised - no subscribers", nameof(OnDeviceReaderStateChanged), 10);
            }
        }

        /// <summary>
        /// Same pattern as the reader handler, for door state.
        /// </summary>
        protected virtual void OnDeviceDoorStateChanged(DeviceDoorInfo args)
        {
            if (DeviceStatus != null)
            {
                Log(Message.MSG_DEBUG, "Raise event", "OnRaiseDeviceDoorStateChangedEvent", 10);
                DeviceStatus.DeviceDoorStateChanged(this, args);
            }
            else
            {
                Log(Message.MSG_DEBUG, "Event not raised - no subscribers", "OnRaiseDeviceDoorStateChangedEvent", 10);
            }
        }

        /// <summary>
        /// Must run before the controller communicates, since it sets transport, timeouts and
        /// retries. An unknown transport or type throws FentevoExceptionBadData, and any fields
        /// assigned earlier in the method stay changed.
        /// </summary>
        protected void Add_base(FentevoData settings)
        {
            Log(Message.MSG_DEBUG, "IN ", nameof(Add_base), 10);
            InitSettings = settings;
            _Bus = settings.Get("Bus", CommunicationBus.Fentevo);
            Name = settings.Get("ControllerName", string.Empty);
            // The Address setting must convert to a byte in 0 to 255; otherwise Convert.ToByte
            // throws and Add_base stops here.
            Address = Convert.ToByte(settings.Get(nameof(Address)));
            
            var transport = settings.Get("Transport", true);
            // Enum.IsDefined with a string matches declared member names exactly. The transport
            // must therefore be spelled as the member is, and a numeric string is rejected because
            // it is not a name.
            if (Enum.IsDefined(typeof(CommType),transport))
                CommunicationTransportType = (CommType)Enum.Parse(typeof(CommType), transport, ignoreCase: true);
            else
                throw new FentevoExceptionBadData("Unknown communication transport " + transport + " for controller " + Id);
            
            HostName = settings.Get("Host", true);
            
            if(HostName == null) 
                HostName = string.Empty;

            var type = settings.Get("ControllerType", true);
            // With no ControllerType, the descriptor for UNDEFINED is used and controllerType
            // keeps its prior value; otherwise the same exact-name check as for the transport
            // applies.
            if (type == null)
            {
                configuredControllerDescriptor = FentevoDevices.GetByControllerType(ControllerType.UNDEFINED);
            }
            else
            {
                if (Enum.IsDefined(typeof(ControllerType), type))
                {
                    controllerType = (ControllerType)Enum.Parse(typeof(ControllerType), type, ignoreCase: true);
                    configuredControllerDescriptor = FentevoDevices.GetByControllerType(controllerType);
                }
                else
                    throw new FentevoExceptionBadData("Unknown controller type " + type + " for controller " + Id);
            }

            if (settings.Get(nameof(TimeSetFrequency),true) != null)
            {
                try
                {
                    TimeSetFrequency = Convert.ToInt32(settings.Get(nameof(TimeSetFrequency), true));
                }
                catch (Exception e)
                {
                    Log(Message.MSG_WARNING, nameof(TimeSetFrequency) + " invalid value", nameof(Add_base), 3);
                }
            }

            // On a failed parse TryParse writes 0 into the field, so the switch must restore a
            // usable default. It depends on CommunicationTransportType having been set above.
            if (!int.TryParse(settings.Get("ComCommunicationTimeout", true), out CommunicationTimeout))
            {
                switch (CommunicationTransportType)
                {
                    case CommType.SOCKET:
                    case CommType.SOCKETSERVER:
                        CommunicationTimeout = 200; break;
                    default:
                        CommunicationTimeout = 2000; break;
                }

                Log(Message.MSG_WARNING, "ComCommunicationTimeout invalid value", nameof(Add_base), 3);
            }

            // Same approach for the delay: a failed parse gives 2 for socket transports and 0 for
            // the others.
            if (!int.TryParse(settings.Get("ComDelay", true), out CommunicationDelay))
            {
                switch (CommunicationTransportType)
                {
                    case CommType.SOCKET:
                    case CommType.SOCKETSERVER:
                        CommunicationDelay = 2; break;
                    default:
                        CommunicationDelay = 0; break;
                }
                Log(Message.MSG_WARNING, "ComDelay invalid value", nameof(Add_base), 3);
            }

            if (!int.TryParse(settings.Get(nameof(PacketRetryCount), true), out PacketRetryCount))
                PacketRetryCount = 3;
            
            if (!int.TryParse(settings.Get(nameof(PacketRetryDelay), true), out PacketRetryDelay))
                PacketRetryDelay = 50;

            // A non-empty value must be a string in the format TimeZoneInfo.ToSerializedString
            // produces; a malformed one makes FromSerializedString throw out of Add_base.
            var tz = settings.Get(nameof(TimeZone), true);
            if (!string.IsNullOrEmpty(tz))
                TimeZone = TimeZoneInfo.FromSerializedString(tz);

            // Runs last, so the reader and door sizes follow the configured descriptor, whether it
            // came from the setting or from UNDEFINED.
            SetDeviceInfo(configuredControllerDescriptor);

            Log(Message.MSG_DEBUG, "OUT ", nameof(Add_base), 10);
        }

        /// <summary>
        /// Replaces ReaderInfo and DoorInfo with new objects sized by maxReaders and maxOutputs, so
        /// any state held in the previous objects is dropped.
        /// </summary>
        public void SetDeviceInfo(DeviceDescriptor deviceDescriptor)
        {
            ReaderInfo = new DeviceReaderInfo(deviceDescriptor.maxReaders);
            DoorInfo = new DeviceDoorInfo(deviceDescriptor.maxOutputs);
        }

        /// <summary>
        /// Both helpers defer to FentevoEvent with the configured TimeZone, so their results change
        /// with the TimeZone setting loaded in Add_base.
        /// </summary>
        public int GetUTCOffset(DateTime dateTime)
        {
            return FentevoEvent.GetUTCOffset(TimeZone, dateTime);
        }

        public int GetDSTDelta(DateTime dateTime)
        {
            return FentevoEvent.GetDSTDelta(TimeZone, dateTime);
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits and a space, 16 bytes per log line. For
        /// example, 20 bytes give one line of 16 and one of 4, and an empty array logs nothing.
        /// </summary>
        protected void DumpDataToLog(byte[] data)
        {
            var tmp = "";
            for (var i = 0; i < data.Length; i++)
            {
                tmp += $"{data[i]:X2} ";
                // Flushes after every sixteenth byte and after the last byte, so a short final row
                // is still written.
                if ((i + 1) % 16 == 0 || i == data.Length - 1)
                {
                    Log(Message.MSG_WARNING, tmp, nameof(DumpDataToLog), 10);
                    tmp = "";
                }
            }
        }

        /// <summary>
        /// Both Macro2 calls throw unless a derived controller overrides them.
        /// </summary>
        public virtual int ExecuteMacro2(int Macro2Id)
        {
            throw new FentevoException("Macro2 is not supported on this device");
        }

        public virtual int ChangeMacro2(ChangeMacro2Options changeMacro2Options)
        {
            throw new FentevoException("Macro2 is not supported on this device");
        }

        /// <summary>
        /// Throws FentevoException, so only overriding devices return sensor rows.
        /// </summary>
        public virtual List<SensorDataValue> GetSmartHouseSensorData(MeasuringQuantities table, int variableRow, int recOffset)
        {
            throw new FentevoException("Macro2 is not supported on this device");
        }

        /// <summary>
        /// Logs an error and returns instead of throwing, so a caller can continue on devices
        /// without this table.
        /// </summary>
        public virtual void WriteDevicesTable(FentevoData settings)
        {
            Logger.LogMessage(Message.MSG_ERROR, $"{nameof(WriteDevicesTable)} not implemented for this device",
                                   "", nameof(WriteDevicesTable), null, 10);
        }

        /// <summary>
        /// Throws FentevoException unless a derived controller overrides it.
        /// </summary>
        public virtual bool isEnrollingFinger()
        {
            throw new FentevoException("Not implemented");
        }
    }
}
