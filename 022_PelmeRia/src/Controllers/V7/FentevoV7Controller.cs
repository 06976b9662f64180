using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.SDK.V9;
using PelmeRia.Definitions;
using PelmeRia.Manager;

namespace PelmeRia.Controllers.V7
{
    /// <summary>
    /// Controller class for Fentevo V7 controllers. Every exchange is a V7 command
    /// (<see cref="FentevoV7Command"/>) on the communication stream, and the controller memory is
    /// read and written at the emulated addresses of <see cref="FentevoV7Definitions"/>, with the
    /// command codes that <see cref="FentevoVirtualControllerV7"/> answers. The records the V7
    /// definitions leave without a layout or a command code (time, tables, macros, cards) are not
    /// supported on this controller.
    /// </summary>
    public class FentevoV7Controller : CommonControllerBase, IFentevoController, IDisposable
    {
        private static IMessageLog Logger = MessageLogFactory.GetMessageLogger(typeof(FentevoV7Controller), "");

        // The Const byte that starts the data of each command.
        private const byte COMMAND_RESET = 1;
        private const byte COMMAND_GET_STATUS_EVENTS = 2;
        private const byte COMMAND_MEMORY_WRITE = 5;
        private const byte COMMAND_MEMORY_READ = 6;

        // A status and events reply is the status record followed by the event records.
        private const int STATUS_LENGTH = 7;
        private const int EVENT_LENGTH = 8;

        private readonly FentevoV7Definitions _Definitions = new FentevoV7Definitions();
        private readonly FentevoV7Command _Command = new FentevoV7Command();
        private IFentevoCommunicationStream _CommunicationStream;
        // A stream handed in by the communication line is the line's; only an own one is closed.
        private bool _OwnStream;

        public FentevoV7Controller(int id) : base(id)
        {
            _Command.DeviceStatus = DeviceStatus;
        }

        public FentevoV7Controller(int id, EventHandler<FentevoDeviceStatus> statusChanged) : base(id, statusChanged)
        {
            _Command.DeviceStatus = DeviceStatus;
        }

        #region Common

        /// <summary>
        /// Opens a stream of the configured transport unless one was set before.
        /// </summary>
        public void Add(FentevoData settings)
        {
            Add_base(settings);
            MaximumPayloadSize = settings.Get("MaximumPayloadSize", MaximumPayloadSize);
            if (_CommunicationStream != null)
                return;

            switch (CommunicationTransportType)
            {
                case CommType.Serial:
                    _CommunicationStream = new FentevoSerialPortCommunicationStream(settings);
                    break;
                case CommType.TcpIp:
                    _CommunicationStream = new FentevoSocketCommunicationStream(settings);
                    break;
                case CommType.USB:
                    var usbStream = new FentevoUSBCommunicationStream();
                    usbStream.Open(settings);
                    _CommunicationStream = usbStream;
                    break;
                default:
                    throw new FentevoException("Communication type " + CommunicationTransportType + " not supported.");
            }
            _OwnStream = true;
        }

        public void SetCommunicationLine(SDKCommunication line)
        {
            throw new NotSupportedException();
        }

        public void SetCommunicationStream(IFentevoCommunicationStream stream)
        {
            _CommunicationStream = stream;
            _OwnStream = false;
        }

        public void Connect()
        {
            _CommunicationStream.Clear();
        }

        public void Disconnect()
        {
            _CommunicationStream.Close();
        }

        public FingerTemplateType GetFingerTemplateType()
        {
            return FingerTemplateType.Unknown;
        }

        public string GetSettingValue(string key)
        {
            return (Settings ?? GetSettings()).Get(key);
        }

        public string GetSettingValue(string key, bool ignoreMissing)
        {
            return (Settings ?? GetSettings()).Get(key, ignoreMissing);
        }

        /// <summary>
        /// Reads the application record (what the connected controller is) and the setup record,
        /// whose values are returned.
        /// </summary>
        public FentevoData GetSettings()
        {
            GetApplicationSettings();
            Settings = ToData(_Definitions.DefSettings, MemoryRead(FentevoV7Definitions.ADDRESS_SETTINGS, _Definitions.DefSettings.GetRecordSize()));
            return Settings;
        }

        public FentevoData GetApplicationSettings()
        {
            var def = _Definitions.DefApplication;
            var record = MemoryRead(FentevoV7Definitions.ADDRESS_APPLICATION, def.GetRecordSize());
            def.FirstRecord();
            connectedControllerModel = Encoding.ASCII.GetString((byte[])def.GetValue(record, "Model")).TrimEnd('\0', ' ');
            connectedControllerDescriptor = FentevoDevices.GetByControllerModel(connectedControllerModel, configuredControllerDescriptor ?? FentevoDevices.GetByControllerType(ControllerType.UNDEFINED));
            connectedControllerType = connectedControllerDescriptor.controllerType;
            connectedControllerVersion = Convert.ToInt32(def.GetValue(record, "Version"));
            connectedControllerMemoryCapacity = Convert.ToByte(def.GetValue(record, "MemoryCapacity"));
            return ToData(def, record);
        }

        /// <summary>
        /// A V7 controller keeps its system settings in the setup record.
        /// </summary>
        public FentevoData GetSystemSettings()
        {
            return GetSettings();
        }

        /// <summary>
        /// Writes the values whose keys the setup record has; other keys are left out.
        /// </summary>
        public void UpdateSettings(FentevoData settings)
        {
            var def = _Definitions.DefSettings;
            var record = MemoryRead(FentevoV7Definitions.ADDRESS_SETTINGS, def.GetRecordSize());
            def.FirstRecord();
            foreach (var setting in settings.Where(s => def.ContainsKey(s.Key)))
                def.SetValue(ref record, setting.Key, setting.Value);
            MemoryWrite(FentevoV7Definitions.ADDRESS_SETTINGS, record);
            Settings = ToData(def, record);
        }

        public void UpdateSystemSettings(FentevoData settings)
        {
            UpdateSettings(settings);
        }

        public void ChangeControllerAddress(int newAddress)
        {
            MemoryWrite(FentevoV7Definitions.ADDRESS_SETTINGS_ADDRESS, new[] { Convert.ToByte(newAddress) });
            Address = (byte)newAddress;
        }

        public void Reset()
        {
            Exchange(new[] { COMMAND_RESET, (byte)0 });
        }

        public void Identify()
        {
            ExecuteTerminalFunction(FentevoV7Definitions.FentevoTerminalFunctions.FUNCTION_IDENTIFY);
        }

        public void SetFactoryDefaults()
        {
            ExecuteTerminalFunction(FentevoV7Definitions.FentevoTerminalFunctions.FUNCTION_SET_FACTORY_DEFAULTS);
        }

        public void Format()
        {
            ExecuteTerminalFunction(FentevoV7Definitions.FentevoTerminalFunctions.FUNCTION_FORMAT);
        }

        public void StartAddressing()
        {
            ExecuteTerminalFunction(FentevoV7Definitions.FentevoTerminalFunctions.FUNCTION_START_DXB_ADDRESSING);
        }

        public void StopAddressing()
        {
            ExecuteTerminalFunction(FentevoV7Definitions.FentevoTerminalFunctions.FUNCTION_STOP_DXB_ADDRESSING);
        }

        /// <summary>
        /// Pings the controller until it answers or maxTime milliseconds have passed.
        /// </summary>
        public void WaitForController(int maxTime = 30000, bool waitForControllerDelay = false)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!Ping())
            {
                if (watch.ElapsedMilliseconds > maxTime)
                    throw new FentevoExceptionCommunication("Controller " + Address + " did not answer within " + maxTime + "ms.");
                Thread.Sleep(PacketRetryDelay);
            }
        }

        /// <summary>
        /// The memory is written at once, so a commit only resets the controller if asked to.
        /// </summary>
        public void Commit(bool reset, bool silent = false, bool waitForControllerDelay = false)
        {
            if (!reset)
                return;
            Reset();
            WaitForController(30000, waitForControllerDelay);
        }

        public void ExecuteFunction(int functionNumber, int attributes, int readerNumber, byte[] data, int adminId)
        {
            var def = _Definitions.DefExecuteFunction;
            var record = new byte[def.GetRecordSize()];
            def.FirstRecord();
            def.SetValue(ref record, "Reader", readerNumber);
            def.SetValue(ref record, "Function", functionNumber);
            MemoryWrite(FentevoV7Definitions.ADDRESS_FUNCTION, record);
        }

        private void ExecuteTerminalFunction(FentevoV7Definitions.FentevoTerminalFunctions function)
        {
            ExecuteFunction((int)function, 0, 0, null, 0);
        }

        public void DisplayText(FentevoDisplayText displayData)
        {
            var def = _Definitions.DefDisplayMemory;
            var record = new byte[def.GetRecordSize()];
            def.FirstRecord();
            def.SetValue(ref record, "Seconds", Math.Min(Math.Max(displayData.Duration, 0), 255));
            def.SetValue(ref record, "BuzzerPulse", displayData.BuzzerPulse);
            def.SetValue(ref record, "BuzzerRepeat", displayData.BuzzerRepeat);
            def.SetValue(ref record, "BuzzerPause", displayData.BuzzerPause);
            bool unicode = Settings != null && Settings.Get("EnableUnicode", "0") != "0";
            var text = displayData.GetBytes(connectedControllerDescriptor ?? configuredControllerDescriptor, unicode, CommunicationProtocol.V7);
            def.SetValue(ref record, "Text", text.Take(def.GetLengthOf("Text")).ToArray());
            MemoryWrite(FentevoV7Definitions.ADDRESS_DISPLAY, record);
        }

        /// <summary>
        /// Writes the present counter of the application record.
        /// </summary>
        public void SetPresentCounter(int count)
        {
            var def = _Definitions.DefApplication;
            MemoryWrite(FentevoV7Definitions.ADDRESS_APPLICATION + def.GetAddressOf("PresentCounter"), new[] { (byte)(count >> 8), (byte)count });
        }

        public void WriteData(byte[] data, int address, TaskProgress progress = null)
        {
            MemoryWrite(address, data, progress);
            progress?.Complete();
        }

        /// <summary>
        /// The V7 controller has no key manager status to read.
        /// </summary>
        public void GetKeyManagerStatus()
        {
        }

        /// <summary>
        /// The first door the reader opens, from the reader's door flags in the setup record.
        /// </summary>
        public byte GetReaderDoor(int reader)
        {
            var settings = Settings ?? GetSettings();
            for (int door = 1; door <= 8; door++)
                if (settings.Get("Reader" + reader + "Door" + door, "0") != "0")
                    return (byte)door;
            return 0;
        }

        /// <summary>
        /// The first reader that opens the door, from the readers' door flags in the setup record.
        /// </summary>
        public byte GetDoorReader(int door)
        {
            var settings = Settings ?? GetSettings();
            for (int reader = 1; reader <= 10; reader++)
                if (settings.Get("Reader" + reader + "Door" + door, "0") != "0")
                    return (byte)reader;
            return 0;
        }

        /// <summary>
        /// Scans the bus of the stream and reads what each answering controller is; a controller
        /// whose application record cannot be read is reported by its address only.
        /// </summary>
        public List<PelmeRiaDiscoveryController> FindControllers(ControllerKind[] kinds, TaskProgress progress = null)
        {
            var found = new List<PelmeRiaDiscoveryController>();
            foreach (var address in _CommunicationStream.Scan(1, 254, progress))
            {
                Address = address;
                connectedControllerDescriptor = null;
                try
                {
                    GetApplicationSettings();
                }
                catch (Exception e)
                {
                    Logger.LogMessage(Message.DebugError, "Reading controller " + address + " failed", DeviceId, "FindControllers", e);
                }
                var discovery = ToDiscovery() ?? new PelmeRiaDiscoveryController { Address = address };
                if (kinds == null || kinds.Contains(discovery.Kind))
                    found.Add(discovery);
            }
            progress?.Complete();
            return found;
        }

        #endregion // Common

        #region Events

        public void ResetEventFlags()
        {
            LastReceivedEvent = new FentevoEvent();
        }

        /// <summary>
        /// Asks for the status and the new events; the controller hands each event once.
        /// </summary>
        public List<FentevoEvent> GetNewEvents()
        {
            var reply = Exchange(new[] { COMMAND_GET_STATUS_EVENTS, (byte)0 });
            if (reply.Length < STATUS_LENGTH)
                throw new FentevoExceptionBadData("Status reply is too short (" + reply.Length + " bytes).");

            var events = new List<FentevoEvent>();
            for (int offset = STATUS_LENGTH; offset + EVENT_LENGTH <= reply.Length; offset += EVENT_LENGTH)
            {
                var fentevoEvent = ToEvent(FentevoByteTable.GetSubArray(reply, offset, EVENT_LENGTH), DateTime.Now);
                events.Add(fentevoEvent);
                LastReceivedEvent = fentevoEvent;
            }
            return events;
        }

        /// <summary>
        /// An event record: the time packed in 4 bytes as the V7 controller writes it (the year by
        /// its last bit only), the reader, the event or key event, and a 3 byte card.
        /// </summary>
        private FentevoEvent ToEvent(byte[] record, DateTime now)
        {
            var def = _Definitions.DefEvent;
            def.FirstRecord();
            var date = (byte[])def.GetValue(record, "DateTime");
            int year = now.Year;
            if ((year & 1) != GetBitField(date, 0, 1))
                year--;
            DateTime time;
            try
            {
                time = new DateTime(year, GetBitField(date, 4, 4), GetBitField(date, 8, 5), GetBitField(date, 13, 5), GetBitField(date, 18, 6), GetBitField(date, 24, 6));
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new FentevoExceptionBadData("Event has an invalid time.", e);
            }

            bool hasKey = Convert.ToByte(def.GetValue(record, "HasKey")) != 0;
            var card = (byte[])def.GetValue(record, "Card");
            uint token = (uint)(card[0] | card[1] << 8 | card[2] << 16);
            return new FentevoEvent(now)
            {
                ControllerId = Id,
                Address = Address,
                Reader = Convert.ToByte(def.GetValue(record, "Reader")),
                EventId = Convert.ToByte(def.GetValue(record, hasKey ? "KeyEvent" : "Event")),
                Key = hasKey ? Convert.ToByte(def.GetValue(record, "Key")) : 0,
                Time = time,
                UTCOffset = GetUTCOffset(time),
                DSTDelta = GetDSTDelta(time),
                UserTokenL = token,
                UserToken = token.ToString(),
            };
        }

        /// <summary>
        /// Reads a bit field the way FentevoByteTable.SetBits writes it: bits are counted from the
        /// most significant bit of the first byte, and the field's low bits come first.
        /// </summary>
        private static int GetBitField(byte[] data, int start, int count)
        {
            int value = 0;
            for (int done = 0; done < count;)
            {
                int bit = (start + done) % 8;
                int length = Math.Min(count - done, 8 - bit);
                value |= FentevoByteTable.GetBits(data[(start + done) / 8], bit, length) << done;
                done += length;
            }
            return value;
        }

        #endregion // Events

        #region Memory

        /// <summary>
        /// Reads the memory in packets of at most MaximumPayloadSize bytes.
        /// </summary>
        public byte[] MemoryRead(int address, int length)
        {
            var memory = new byte[length];
            for (int done = 0; done < length;)
            {
                int size = Math.Min(MaximumPayloadSize, length - done);
                var reply = Exchange(MemoryCommand(COMMAND_MEMORY_READ, address + done, size, null));
                if (reply.Length < size)
                    throw new FentevoExceptionBadData("Memory read got " + reply.Length + " bytes instead of " + size + ".");
                Array.Copy(reply, 0, memory, done, size);
                done += size;
            }
            return memory;
        }

        /// <summary>
        /// Writes the memory in packets of at most MaximumPayloadSize bytes.
        /// </summary>
        public void MemoryWrite(int address, byte[] memory, TaskProgress progress = null)
        {
            for (int done = 0; done < memory.Length;)
            {
                int size = Math.Min(MaximumPayloadSize, memory.Length - done);
                Exchange(MemoryCommand(COMMAND_MEMORY_WRITE, address + done, size, FentevoByteTable.GetSubArray(memory, done, size)));
                done += size;
                progress?.Report(100 * done / memory.Length);
            }
        }

        private byte[] MemoryCommand(byte command, int address, int length, byte[] data)
        {
            var def = _Definitions.DefMemoryPacketRead;
            var buffer = new byte[def.GetAddressOf("Data") + (data?.Length ?? 0)];
            def.FirstRecord();
            def.SetValue(ref buffer, "Const", command);
            def.SetValue(ref buffer, "A2", (address >> 16) & 0xFF);
            def.SetValue(ref buffer, "A1", (address >> 8) & 0xFF);
            def.SetValue(ref buffer, "A0", address & 0xFF);
            def.SetValue(ref buffer, "Length", length);
            if (data != null)
                def.SetValue(ref buffer, "Data", data);
            return buffer;
        }

        /// <summary>
        /// Sends one command and returns the reply data; a packet without a valid reply is sent
        /// again up to PacketRetryCount times.
        /// </summary>
        private byte[] Exchange(byte[] data)
        {
            lock (_Command)
            {
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        _Command.Build(Address, data);
                        _Command.SendAndReceive(_CommunicationStream);
                        return _Command.GetReplyData();
                    }
                    catch (Exception e) when (attempt < PacketRetryCount && e is TimeoutException or FentevoExceptionCommunication or FentevoExceptionBadData)
                    {
                        Thread.Sleep(PacketRetryDelay);
                    }
                }
            }
        }

        /// <summary>
        /// True when the controller answers the find request on its address.
        /// </summary>
        public bool Ping()
        {
            lock (_Command)
            {
                return _Command.Ping(_CommunicationStream, Address);
            }
        }

        private static FentevoData ToData(FentevoByteTable table, byte[] record)
        {
            var data = new FentevoData();
            table.FirstRecord();
            foreach (var key in table.GetTableItems().Keys)
                data.Set(key, table.GetValueAsNumberString(record, key));
            return data;
        }

        #endregion // Memory

        #region Not supported by the V7 records

        private FentevoException NotSupported(string what)
        {
            return new FentevoException(what + " is not supported on V7 controller.");
        }

        public List<FentevoData> GetUsers() => throw NotSupported("Reading users");
        public FentevoData GetMACSettings() => throw NotSupported("MAC settings");
        public void UpdateMACSettings(FentevoData settings) => throw NotSupported("MAC settings");
        public PhysicalAddress GetWiFiMacAddress() => throw NotSupported("WiFi");
        public string GetWiFiSsid() => throw NotSupported("WiFi");
        public List<AccessPoint> GetWiFiAccessPoints() => throw NotSupported("WiFi");
        public void UpdateWiFiSettings(FentevoData settings) => throw NotSupported("WiFi");
        public void SetData(ControllerSetDataOptions options, TaskProgress progress = null) => throw NotSupported("Sending tables");
        public void ClearMasters() => throw NotSupported("Masters");
        public void SetOfflineCommands(int systemId, List<PelmeRiaOfflineCommand> offlineCommands) => throw NotSupported("Offline commands");
        public void SetTimeIntervals(List<PelmeRiaTimeInterval> times) => throw NotSupported("Time intervals");
        public void SetTime(DateTime now, bool checkLastSetTime) => throw NotSupported("Setting the time");
        public void SetHolidays(List<PelmeRiaHoliday> holidays) => throw NotSupported("Holidays");
        public void SetEventMacros(List<PelmeRiaEventMacro> eventMacros) => throw NotSupported("Event macros");
        public void SetSmartMacros2(List<PelmeRiaMacro2> smartMacros2) => throw NotSupported("Macro2");
        public void SetSmartRoutines(List<PelmeRiaSmartRoutines> smartRoutines) => throw NotSupported("Smart routines");
        public void WriteTexts(List<string> texts) => throw NotSupported("Texts");
        public void SetMacros(List<PelmeRiaMacro> macros) => throw NotSupported("Macros");
        public void SetCounterValue(ushort counterId, int counterValue) => throw NotSupported("Counters");
        public void SetEventOffset(int offset) => throw NotSupported("Event offset");
        public int FindCard(string code) => throw NotSupported("Finding a card");
        public void FirmwareUpload(byte[] newFirmware, TaskProgress progress = null) => throw NotSupported("Firmware upload");
        public void UploadFile(byte[] data, byte table, TaskProgress progress = null) => throw NotSupported("File upload");
        public void SetAntiPassbackStatus(List<string> cards, AntiPassbackStatus status) => throw NotSupported("Anti-passback status");
        public void SetAlternativeActionState(List<string> cards, bool isAlternativeActionActive) => throw NotSupported("Alternative action");
        public void SetCardValidDate(string card, DateTime date) => throw NotSupported("Card validity");
        public void BlockUserCards(List<string> cards, bool block, DateTime? validTill = null, bool? isMasterCard = null) => throw NotSupported("Blocking cards");
        public bool CopyUserAccess(string srcUserCard, string dstUserCard, string noaUserCard, DateTime? validFrom = null, DateTime? validTo = null, bool? isLost = null) => throw NotSupported("Copying user access");
        public void ResetScrKeypad(TaskProgress progress = null) => throw NotSupported("Screen keypad");
        public void SetScrKeypad(PelmeRiaScrKeypad keypad, TaskProgress progress = null) => throw NotSupported("Screen keypad");
        public PelmeRiaProtocolCardStatus GetProtocolCardData(ulong cardSerial, out PelmeRiaProtocolCardData cardData) => throw NotSupported("Protocol cards");
        public PelmeRiaProtocolCardStatus SetProtocolCardData(ulong cardSerial, PelmeRiaProtocolCardData cardData) => throw NotSupported("Protocol cards");
        public void ResetProtocolCardKeyChange() => throw NotSupported("Protocol cards");
        public void SetProtocolCardKeyChange(bool value) => throw NotSupported("Protocol cards");
        public PelmeRiaProtocolCardData RecoverProtocolCard(List<byte[]> keys) => throw NotSupported("Protocol cards");
        public void SetProtocolCardKeys(byte[] key3PROCurrent, byte[] key3PROOld, byte[] key3PRODefault, byte[] keyMobile, byte[] keyThirdParty) => throw NotSupported("Protocol cards");
        public PelmeRiaProtocolCardStatus SetProtocolCardConfiguration(ulong cardSerial, ushort projectId, ushort doorId, byte[] key) => throw NotSupported("Protocol cards");
        public PelmeRiaProtocolCardStatus WaitForProtocolCardConfiguration(ulong cardSerial, ushort projectId, ushort doorId, out uint serialNumber) => throw NotSupported("Protocol cards");
        public PelmeRiaProtocolCardStatus SetProtocolCardSystemCardType(ulong cardSerial, ProtocolCardSystemCardType systemCardType) => throw NotSupported("Protocol cards");
        public PelmeRiaFingerTemplate EnrollFinger(int userId, int userReferenceId, FingerNames finger, int position, TaskProgress progress = null) => throw NotSupported("Fingerprints");
        public string ReadFingerTemplate(int position, int size) => throw NotSupported("Fingerprints");
        public void SaveFingerTemplates(List<PelmeRiaFingerTemplate> fingerTemplates, TaskProgress progress = null) => throw NotSupported("Fingerprints");
        public void DeleteFingerTemplate(int position) => throw NotSupported("Fingerprints");
        public void DeleteAllFingerTemplate() => throw NotSupported("Fingerprints");
        public void SetKeyTypes(FentevoData settings) => throw NotSupported("Key types");
        public PelmeRiaSensorData GetSensorData(MeasuringQuantities table, int recOffset) => throw NotSupported("Sensors");
        public FentevoData GetSensorCurrentData() => throw NotSupported("Sensors");

        /// <summary>
        /// The V7 command keeps no communication key.
        /// </summary>
        public bool SetCommCryptoKey(byte[] key, TaskProgress progress = null)
        {
            return false;
        }

        #endregion // Not supported by the V7 records

        public void Dispose()
        {
            if (_OwnStream)
                _CommunicationStream?.Dispose();
        }
    }
}
