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
    /// (<see cref="FentevoV7Command"/>) on the communication stream, with the command codes that
    /// <see cref="FentevoVirtualControllerV7"/> answers: reset, status and events, memory read and
    /// write. The controller memory is read and written at the emulated addresses of
    /// <see cref="FentevoV7Definitions"/> in its record layouts: the setup and application records,
    /// functions and display, the clock (DefSetTime with the time sync function), the users
    /// (card, group, flags, name, PIN, valid till) and the card calls on them, time intervals,
    /// commands, holidays, macros, event macros, texts and key types. What the definitions hold no
    /// record for is not supported: MAC and WiFi settings, offline commands, Macro2 and smart
    /// routines, counters by number, the event offset, firmware and files, alternative action,
    /// copying access, screen keypads, protocol cards, fingerprints and sensors.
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
            // A stored 0 (the line parameter's default) leaves the protocol's packet size.
            int maximumPayloadSize = settings.Get("MaximumPayloadSize", 0);
            if (maximumPayloadSize > 0)
                MaximumPayloadSize = maximumPayloadSize;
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

        /// <summary>
        /// Sets the clock with the time sync function: the DefSetTime record, whose Const and Const2
        /// are the reader (0) and the function of the function record, is written at
        /// ADDRESS_FUNCTION with the year's last two digits. With checkLastSetTime the time is sent
        /// only when TimeSetFrequency seconds have passed since it was last set.
        /// </summary>
        public void SetTime(DateTime now, bool checkLastSetTime)
        {
            if (checkLastSetTime && (now - LastSetTime).TotalSeconds < TimeSetFrequency)
                return;
            var time = TimeZoneInfo.ConvertTime(now, TimeZone);
            var def = _Definitions.DefSetTime;
            var record = new byte[def.GetRecordSize()];
            def.FirstRecord();
            def.SetValue(ref record, "Const", 0);
            def.SetValue(ref record, "Const2", (int)FentevoV7Definitions.FentevoTerminalFunctions.FUNCTION_TIME_SYNC);
            def.SetValue(ref record, "Year", time.Year % 100);
            def.SetValue(ref record, "Month", time.Month);
            def.SetValue(ref record, "Day", time.Day);
            def.SetValue(ref record, "Hour", time.Hour);
            def.SetValue(ref record, "Minute", time.Minute);
            def.SetValue(ref record, "Second", time.Second);
            def.SetValue(ref record, "DayOfWeek", (int)time.DayOfWeek);
            MemoryWrite(FentevoV7Definitions.ADDRESS_FUNCTION, record);
            LastSetTime = now;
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
            byte[] addresses = [];
            try
            {
                addresses = _CommunicationStream.Scan(1, 254, progress);
            }
            catch (Exception e)
            {
                // No reply on the line (an empty bus, a port nobody listens on) is no controller found.
                Logger.LogMessage(Message.DebugError, "Scanning the line failed", DeviceId, "FindControllers", e);
            }
            foreach (var address in addresses)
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

        #region Tables

        /// <summary>
        /// Sets the time, then writes the tables: the users (DefUser at ADDRESS_USERS, each with
        /// the group of its readers and intervals), the commands that give each group and each
        /// automatic function (group 0) its readers, function and intervals (DefStructure at
        /// ADDRESS_STRUCTURES, followed by the numbers of its intervals and a 0) and the intervals
        /// they name (SetTimeIntervals, numbered from 1). An empty record ends each table.
        /// </summary>
        public void SetData(ControllerSetDataOptions options, TaskProgress progress = null)
        {
            SetTime(DateTime.Now, false);

            var optimizer = new StructureOptimizer();
            var users = new List<byte>();
            foreach (var user in options.Users)
            {
                optimizer.NewUser();
                foreach (var interval in user.Intervals.Where(i => !i.DoNotSend))
                    optimizer.Add(interval.Reader, interval.TimeInterval, interval.Function, interval.AlternativeFunction, interval.IntervalFunction, interval.OutputsOverride);
                users.AddRange(ToUserRecord(user, optimizer.GetUserGroupId()));
            }
            if (optimizer.Groups.Count > 255)
                throw new FentevoExceptionBadData("Too many user groups (" + optimizer.Groups.Count + " > 255)");

            var intervals = new List<PelmeRiaTimeInterval>();
            var numbers = new Dictionary<Tuple<int, int, int, int, int>, int>();
            var commands = new List<byte>();
            void AddCommand(int group, int readerFrom, int readerTo, int function, IEnumerable<Tuple<int, int, int, int, int>> intervalIds)
            {
                var def = _Definitions.DefStructure;
                var record = new byte[def.GetRecordSize()];
                def.FirstRecord();
                def.SetValue(ref record, "GroupL", group & 0xFF);
                def.SetValue(ref record, "GroupH", group >> 8);
                def.SetValue(ref record, "ReaderL", readerFrom);
                def.SetValue(ref record, "ReaderH", readerTo);
                def.SetValue(ref record, "Function", function);
                commands.AddRange(record);
                foreach (var intervalId in intervalIds.Where(options.Intervals.ContainsKey))
                {
                    if (!numbers.TryGetValue(intervalId, out int number))
                    {
                        intervals.Add(options.Intervals[intervalId]);
                        numbers.Add(intervalId, number = intervals.Count);
                    }
                    commands.Add((byte)number);
                }
                commands.Add(0);
            }
            foreach (var structure in optimizer.GetAllStructures())
                AddCommand(structure.Group, structure.ReaderFrom, structure.ReaderTo, structure.Function, structure.IntervalIds);
            // Reader 0 of an automatic function is written as reader 1.
            foreach (var automaticFunction in options.AutomaticFunctions)
                AddCommand(0, Math.Max(automaticFunction.Reader, 1), Math.Max(automaticFunction.Reader, 1), automaticFunction.Function, automaticFunction.Intervals);
            if (intervals.Count > 255)
                throw new FentevoExceptionBadData("Too many time intervals (" + intervals.Count + " > 255)");

            users.AddRange(new byte[_Definitions.DefUser.GetRecordSize()]);
            MemoryWrite(FentevoV7Definitions.ADDRESS_USERS, users.ToArray(), progress);
            commands.AddRange(new byte[_Definitions.DefStructure.GetRecordSize()]);
            MemoryWrite(FentevoV7Definitions.ADDRESS_STRUCTURES, commands.ToArray());
            SetTimeIntervals(intervals);
            progress?.Complete();
        }

        /// <summary>
        /// The user record: the card in 3 bytes (lowest first), the group, the flags, the name (the
        /// licence plate for a licence plate user), the PIN in 3 bytes and the valid-till date.
        /// </summary>
        private byte[] ToUserRecord(PelmeRiaUser user, int group)
        {
            var def = _Definitions.DefUser;
            var record = new byte[def.GetRecordSize()];
            def.FirstRecord();
            def.SetValue(ref record, "Card", CardBytes(user.CardID));
            def.SetValue(ref record, "Group", group);
            def.SetValue(ref record, "Master", user.Master);
            def.SetValue(ref record, "KeypadCard", user.Keypad);
            def.SetValue(ref record, "Lost", user.LostCard);
            def.SetValue(ref record, "InOut", user.AntiPassBackStatus);
            def.SetValue(ref record, "LinkCode", user.LinkCode);
            var name = new byte[def.GetLengthOf("Name")];
            var text = Encoding.ASCII.GetBytes((user.LicensePlate ? user.LicensePlateNumber : user.Name) ?? "");
            Array.Copy(text, name, Math.Min(text.Length, name.Length));
            def.SetValue(ref record, "Name", name);
            uint pin = string.IsNullOrEmpty(user.PIN) ? 0 : Convert.ToUInt32(user.PIN);
            def.SetValue(ref record, "PINByte0", pin & 0xFF);
            def.SetValue(ref record, "PINByte1", (pin >> 8) & 0xFF);
            def.SetValue(ref record, "PINByte2", (pin >> 16) & 0xFF);
            SetValidTill(ref record, user.ValidTill, user.Blocked);
            return record;
        }

        private static byte[] CardBytes(string card)
        {
            ulong number = Convert.ToUInt64(card);
            return new[] { (byte)number, (byte)(number >> 8), (byte)(number >> 16) };
        }

        /// <summary>
        /// The valid-till date as a date word (ValidTillByte1 the high byte); DateValidation is set
        /// while the date limits the card. A blocked card gets the first day the word holds.
        /// </summary>
        private void SetValidTill(ref byte[] record, DateTime date, bool blocked)
        {
            var def = _Definitions.DefUser;
            bool limited = blocked || (date >= FirstDate && date <= LastDate);
            ushort packed = PackDate(blocked ? FirstDate : limited ? date : LastDate);
            def.SetValue(ref record, "ValidTillByte0", packed & 0xFF);
            def.SetValue(ref record, "ValidTillByte1", packed >> 8);
            def.SetValue(ref record, "DateValidation", limited);
        }

        // The first and last day a date word holds (its year is 7 bits from 2000).
        private static readonly DateTime FirstDate = new DateTime(2000, 1, 1);
        private static readonly DateTime LastDate = new DateTime(2127, 12, 31);

        /// <summary>
        /// A date as the controller's tables keep it: the year from 2000 in 7 bits, the month in 4
        /// and the day in 5.
        /// </summary>
        private static ushort PackDate(DateTime date)
        {
            return (ushort)((date.Year - 2000) << 9 | date.Month << 5 | date.Day);
        }

        /// <summary>
        /// Writes the intervals as DefInterval records at ADDRESS_TIMES, the first numbered 1: the
        /// times as hour and minute bytes, the interval's function and its days as bits. An empty
        /// record ends the table.
        /// </summary>
        public void SetTimeIntervals(List<PelmeRiaTimeInterval> times)
        {
            var def = _Definitions.DefInterval;
            var records = new byte[def.GetRecordSize() * (times.Count + 1)];
            def.FirstRecord();
            foreach (var time in times)
            {
                def.SetValue(ref records, "From", time.From.Hour << 8 | time.From.Minute);
                def.SetValue(ref records, "To", time.To.Hour << 8 | time.To.Minute);
                def.SetValue(ref records, "Function", time.IntervalFunction);
                def.SetValue(ref records, "Monday", time.Monday);
                def.SetValue(ref records, "Tuesday", time.Tuesday);
                def.SetValue(ref records, "Wednesday", time.Wednesday);
                def.SetValue(ref records, "Thursday", time.Thursday);
                def.SetValue(ref records, "Friday", time.Friday);
                def.SetValue(ref records, "Saturday", time.Saturday);
                def.SetValue(ref records, "Sunday", time.Sunday);
                def.SetValue(ref records, "Holiday", time.Holiday);
                def.NextRecord();
            }
            MemoryWrite(FentevoV7Definitions.ADDRESS_TIMES, records);
        }

        /// <summary>
        /// Writes the holidays as DefHoliday records (the date word, high byte first) at
        /// ADDRESS_HOLIDAYS. An empty record ends the table.
        /// </summary>
        public void SetHolidays(List<PelmeRiaHoliday> holidays)
        {
            var def = _Definitions.DefHoliday;
            var records = new byte[def.GetRecordSize() * (holidays.Count + 1)];
            def.FirstRecord();
            foreach (var holiday in holidays)
            {
                ushort date = PackDate(holiday.Date);
                def.SetValue(ref records, "Date", new[] { (byte)(date >> 8), (byte)date });
                def.NextRecord();
            }
            MemoryWrite(FentevoV7Definitions.ADDRESS_HOLIDAYS, records);
        }

        /// <summary>
        /// Writes the macros in order as DefMacro records at ADDRESS_MACROS; each item takes the
        /// macro's member of its name (Reader: EventReader). An empty record ends the table.
        /// </summary>
        public void SetMacros(List<PelmeRiaMacro> macros)
        {
            var def = _Definitions.DefMacro;
            var records = new byte[def.GetRecordSize() * (macros.Count + 1)];
            def.FirstRecord();
            foreach (var macro in macros)
            {
                foreach (var key in def.GetTableItems().Keys)
                    def.SetValue(ref records, key, typeof(PelmeRiaMacro).GetProperty(key == "Reader" ? nameof(PelmeRiaMacro.EventReader) : key).GetValue(macro));
                def.NextRecord();
            }
            MemoryWrite(FentevoV7Definitions.ADDRESS_MACROS, records);
        }

        /// <summary>
        /// Writes the DefEventMacro record at ADDRESS_EVENT_MACROS: the macro and record level of
        /// each event number it holds (0 to 63); higher event numbers have no place in it.
        /// </summary>
        public void SetEventMacros(List<PelmeRiaEventMacro> eventMacros)
        {
            var def = _Definitions.DefEventMacro;
            var record = new byte[def.GetRecordSize()];
            def.FirstRecord();
            foreach (var eventMacro in eventMacros.Where(m => def.ContainsKey("Event" + m.EventId + "Macro")))
            {
                def.SetValue(ref record, "Event" + eventMacro.EventId + "Macro", eventMacro.MacroId);
                def.SetValue(ref record, "Event" + eventMacro.EventId + "RecordLevel", eventMacro.RecordLevel);
            }
            MemoryWrite(FentevoV7Definitions.ADDRESS_EVENT_MACROS, record);
        }

        /// <summary>
        /// Writes the texts at ADDRESS_TEXTS, each ended by a 0, up to CONST_TEXTS_MAX_LENGTH bytes;
        /// without texts (a controller with no screen gets none) nothing is written.
        /// </summary>
        public void WriteTexts(List<string> texts)
        {
            if (texts == null)
                return;
            var memory = texts.SelectMany(t => Encoding.ASCII.GetBytes(t ?? "").Append((byte)0)).Take(FentevoV7Definitions.CONST_TEXTS_MAX_LENGTH).ToArray();
            MemoryWrite(FentevoV7Definitions.ADDRESS_TEXTS, memory);
        }

        /// <summary>
        /// Writes the key types among the settings (KeyType_0 to KeyType_15) into the DefKeyTypes
        /// record at ADDRESS_KEY_TYPES; other keys are left out, and without settings nothing is
        /// written.
        /// </summary>
        public void SetKeyTypes(FentevoData settings)
        {
            if (settings == null)
                return;
            var def = _Definitions.DefKeyTypes;
            var record = MemoryRead(FentevoV7Definitions.ADDRESS_KEY_TYPES, def.GetRecordSize());
            def.FirstRecord();
            foreach (var setting in settings.Where(s => def.ContainsKey(s.Key)))
                def.SetValue(ref record, setting.Key, setting.Value);
            MemoryWrite(FentevoV7Definitions.ADDRESS_KEY_TYPES, record);
        }

        /// <summary>
        /// A V7 controller keeps its masters as users with the Master flag, in the users table that
        /// SetData writes whole, so there is no master table to clear.
        /// </summary>
        public void ClearMasters()
        {
        }

        /// <summary>
        /// The V7 records hold no offline commands: only an empty list is taken.
        /// </summary>
        public void SetOfflineCommands(int systemId, List<PelmeRiaOfflineCommand> offlineCommands)
        {
            if (offlineCommands != null && offlineCommands.Count > 0)
                throw NotSupported("Offline commands");
        }

        /// <summary>
        /// The records of the users table, up to its empty record.
        /// </summary>
        private List<byte[]> ReadUsers()
        {
            int size = _Definitions.DefUser.GetRecordSize();
            int count = Math.Max(MaximumPayloadSize / size, 1);
            var users = new List<byte[]>();
            for (int address = FentevoV7Definitions.ADDRESS_USERS; ; address += size * count)
            {
                var memory = MemoryRead(address, size * count);
                for (int i = 0; i < count; i++)
                {
                    var record = FentevoByteTable.GetSubArray(memory, i * size, size);
                    if (record.All(b => b == 0))
                        return users;
                    users.Add(record);
                }
            }
        }

        public List<FentevoData> GetUsers()
        {
            return ReadUsers().Select(record => ToData(_Definitions.DefUser, record)).ToList();
        }

        /// <summary>
        /// The position of the card in the users table.
        /// </summary>
        public int FindCard(string code)
        {
            var card = CardBytes(code);
            int position = ReadUsers().FindIndex(record => record.Take(card.Length).SequenceEqual(card));
            if (position < 0)
                throw new FentevoExceptionBadData("Card " + code + " is not in the users table.");
            return position;
        }

        /// <summary>
        /// Changes the card's record in the users table.
        /// </summary>
        private void UpdateUser(string card, Action<byte[]> change)
        {
            var def = _Definitions.DefUser;
            int address = FentevoV7Definitions.ADDRESS_USERS + FindCard(card) * def.GetRecordSize();
            var record = MemoryRead(address, def.GetRecordSize());
            def.FirstRecord();
            change(record);
            MemoryWrite(address, record);
        }

        public void SetCardValidDate(string card, DateTime date)
        {
            UpdateUser(card, record => SetValidTill(ref record, date, false));
        }

        /// <summary>
        /// A blocked card gets a valid-till date that has passed; an unblocked one the given date
        /// (none: not limited).
        /// </summary>
        public void BlockUserCards(List<string> cards, bool block, DateTime? validTill = null, bool? isMasterCard = null)
        {
            foreach (var card in cards)
                UpdateUser(card, record =>
                {
                    SetValidTill(ref record, validTill ?? DateTime.MaxValue, block);
                    if (isMasterCard != null)
                        _Definitions.DefUser.SetValue(ref record, "Master", isMasterCard.Value);
                });
        }

        public void SetAntiPassbackStatus(List<string> cards, AntiPassbackStatus status)
        {
            foreach (var card in cards)
                UpdateUser(card, record => _Definitions.DefUser.SetValue(ref record, "InOut", (int)status));
        }

        #endregion // Tables

        #region Not supported by the V7 records

        private FentevoException NotSupported(string what)
        {
            return new FentevoException(what + " is not supported on V7 controller.");
        }

        public FentevoData GetMACSettings() => throw NotSupported("MAC settings");
        public void UpdateMACSettings(FentevoData settings) => throw NotSupported("MAC settings");
        public PhysicalAddress GetWiFiMacAddress() => throw NotSupported("WiFi");
        public string GetWiFiSsid() => throw NotSupported("WiFi");
        public List<AccessPoint> GetWiFiAccessPoints() => throw NotSupported("WiFi");
        public void UpdateWiFiSettings(FentevoData settings) => throw NotSupported("WiFi");
        public void SetSmartMacros2(List<PelmeRiaMacro2> smartMacros2) => throw NotSupported("Macro2");
        public void SetSmartRoutines(List<PelmeRiaSmartRoutines> smartRoutines) => throw NotSupported("Smart routines");
        public void SetCounterValue(ushort counterId, int counterValue) => throw NotSupported("Counters");
        public void SetEventOffset(int offset) => throw NotSupported("Event offset");
        public void FirmwareUpload(byte[] newFirmware, TaskProgress progress = null) => throw NotSupported("Firmware upload");
        public void UploadFile(byte[] data, byte table, TaskProgress progress = null) => throw NotSupported("File upload");
        public void SetAlternativeActionState(List<string> cards, bool isAlternativeActionActive) => throw NotSupported("Alternative action");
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
