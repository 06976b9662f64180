using System.Net.NetworkInformation;
using System.Reflection;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Enums;
using Fentevo.FentevoLib.Locale;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.SDK.V9;
using Fentevo.SDK.V9.Tables;
using PelmeRia.Definitions;
using PelmeRia.Manager;

namespace PelmeRia.Controllers.V9
{
    /// <summary>
    /// Base of the V9 controller: the controller is reached through the SDK communication line
    /// (<see cref="SDKCommunication"/>), whose tables and functions carry every exchange. The
    /// tables are read and written in the records of <see cref="FentevoV9Definitions"/> and the
    /// V9 SDK tables: application, system setup, date and time, users (and the card calls that
    /// find a card), time intervals, holidays, key types, screen text and events; the functions
    /// carry reset, addressing, counters and macros. What the definitions give no record for, or
    /// no way to fill from the data the calls take, is not supported: MAC and WiFi settings,
    /// offline commands, macros and event macros (only an empty list is taken), Macro2 and smart
    /// routines, texts (only none), the present counter, the event offset, writing memory by
    /// address, firmware and files, the card calls that change a card, screen keypads, protocol
    /// cards, fingerprints, sensors and the communication key.
    /// </summary>
    public abstract class FentevoControllerBase : CommonControllerBase
    {
        private static readonly IMessageLog BaseLogger = MessageLogFactory.GetMessageLogger(typeof(FentevoControllerBase), "");

        protected readonly FentevoV9Definitions _Definitions = new FentevoV9Definitions();
        protected SDKCommunication _CommunicationLine;

        /// <summary>
        /// The card bits the controller keeps, set from CardNumberLength when tables are sent.
        /// </summary>
        protected ulong CardMask = 0xFFFFFFFF;

        /// <summary>
        /// The first and last day a packed date holds (its year is 7 bits from 2000); they stand
        /// for a validity that is not limited.
        /// </summary>
        protected static readonly DateTime fentevoNotUsedMinDate = new DateTime(2000, 1, 1);
        protected static readonly DateTime fentevoNotUsedMaxDate = new DateTime(2127, 12, 31);

        // Events read with one table read: one packet of 16-byte records.
        private const int EVENTS_PER_READ = Fentevo.SDK.V9.Constants.MAX_PACKET_LEN / 16;

        protected FentevoControllerBase(int id) : base(id)
        {
        }

        protected FentevoControllerBase(int id, EventHandler<FentevoDeviceStatus> statusChanged) : base(id, statusChanged)
        {
        }

        #region Log

        protected void Log(JLoggerEvents loggerEvent, string msg)
        {
            Log(loggerEvent, msg, "", DeviceId, JLoggingLevels.DETAILED_ERRORS);
        }

        protected void Log(JLoggerEvents loggerEvent, string msg, string function, string deviceId, JLoggingLevels level, Exception e = null)
        {
            Log(loggerEvent, msg, function, deviceId, (int)level, e);
        }

        protected void Log(JLoggerEvents loggerEvent, string msg, string function, string deviceId, int level, Exception e = null)
        {
            BaseLogger.LogMessage(e == null ? Message.FENVIROInfo : Message.DebugError, "Device: " + deviceId + " " + loggerEvent + " " + msg, "", function, e, level);
        }

        protected void Log(Message message, string msg, string function, string deviceId)
        {
            BaseLogger.LogMessage(message, "Device: " + deviceId + " " + msg, "", function);
        }

        #endregion // Log

        #region SDK replies

        /// <summary>
        /// A negative SDK result is an error (SDKV9Errors); it is thrown as a communication error.
        /// </summary>
        public static void CheckReply(int reply)
        {
            if (reply >= 0)
                return;
            var error = typeof(SDKV9Errors).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == reply)?.Name ?? "SDK error";
            throw new FentevoExceptionCommunication(error + " (" + reply + ")");
        }

        public static void CheckReplyData(int reply)
        {
            CheckReply(reply);
        }

        #endregion // SDK replies

        #region Common

        public void Add(FentevoData data)
        {
            Add_base(data);
        }

        /// <summary>
        /// The bus address of the protocol reader at the reader number (the Tag of a reader of the
        /// protocol card type), or 0 when that reader is no protocol reader.
        /// </summary>
        public byte GetProtocolReaderAddress(int reader)
        {
            if (InitSettings.Get("Reader" + reader + "CardType", 0) != FentevoDevices.GetReaderType(ReaderType.Protocol))
                return 0;
            return (byte)InitSettings.Get("Reader" + reader + "Tag", 0);
        }

        public void SetCommunicationLine(SDKCommunication line)
        {
            _CommunicationLine = line;
        }

        public void SetCommunicationStream(IFentevoCommunicationStream stream)
        {
            throw new NotSupportedException();
        }

        public void Connect()
        {
            if (!_CommunicationLine.IsConnected())
                CheckReply(_CommunicationLine.Open());
        }

        public void Disconnect()
        {
            _CommunicationLine.Close();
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
        /// Reads the application record (what the connected controller is) and the system setup,
        /// whose values are returned.
        /// </summary>
        public FentevoData GetSettings()
        {
            GetApplicationSettings();
            return GetSystemSettings();
        }

        public FentevoData GetApplicationSettings()
        {
            var def = _Definitions.DefApplication;
            var record = MemoryRead(SDKV9Table.TABLE_APPLICATION, 0, def.GetRecordSize());
            def.FirstRecord();
            connectedControllerModel = System.Text.Encoding.ASCII.GetString((byte[])def.GetValue(record, "Model")).TrimEnd('\0', ' ');
            connectedControllerDescriptor = FentevoDevices.GetByControllerModel(connectedControllerModel, configuredControllerDescriptor ?? FentevoDevices.GetByControllerType(ControllerType.UNDEFINED));
            connectedControllerType = connectedControllerDescriptor.controllerType;
            connectedControllerVersion = Convert.ToInt32(def.GetValue(record, "VersionMajor")) * 10000 + Convert.ToInt32(def.GetValue(record, "VersionMinor"));
            connectedControllerMACAddress = Convert.ToString(def.GetValue(record, "MACAddress"));
            // The commercial name takes the 16 bytes from CommercialName_Name (0xD0) on.
            commercialNameDescriptor = FentevoDevices.GetDescriptorByCommercialNameData(record.Skip(0xD0).Take(16).ToArray());
            return ToData(def, record);
        }

        CommercialNameDescriptor commercialNameDescriptor;

        /// <summary>
        /// Whether the application record read last names a known commercial model.
        /// </summary>
        public bool HasCommercialName() => commercialNameDescriptor != null;

        /// <summary>
        /// The outputs of the commercial model, or -1 when it is not known.
        /// </summary>
        public int GetCommercialNameMaxOutputs() => commercialNameDescriptor?.Outputs ?? -1;

        public FentevoData GetSystemSettings()
        {
            var def = _Definitions.DefSystem;
            Settings = ToData(def, MemoryRead(SDKV9Table.TABLE_SYSTEM, 0, def.GetRecordSize()));
            return Settings;
        }

        /// <summary>
        /// Writes the values whose keys the system setup has; other keys are left out.
        /// </summary>
        public void UpdateSettings(FentevoData settings)
        {
            var def = _Definitions.DefSystem;
            var record = MemoryRead(SDKV9Table.TABLE_SYSTEM, 0, def.GetRecordSize());
            def.FirstRecord();
            foreach (var setting in settings.Where(s => def.ContainsKey(s.Key)))
                def.SetValue(ref record, setting.Key, setting.Value);
            MemoryWrite(SDKV9Table.TABLE_SYSTEM, 0, record);
            Settings = ToData(def, record);
        }

        public void UpdateSystemSettings(FentevoData settings)
        {
            UpdateSettings(settings);
        }

        public void ChangeControllerAddress(int newAddress)
        {
            CheckReply(_CommunicationLine.ChangeControllerAddress(Address, Convert.ToByte(newAddress), false, 0));
            Address = (byte)newAddress;
        }

        public void Reset() => ExecuteFunction(SDKV9Functions.FUN_SW_RESET);
        public void Identify() => ExecuteFunction(SDKV9Functions.FUN_IDENTIFY);
        public void SetFactoryDefaults() => ExecuteFunction(SDKV9Functions.FUN_FACTORY_DEFAULTS);
        public void Format() => ExecuteFunction(SDKV9Functions.FUN_FORMAT);
        public void StartAddressing() => ExecuteFunction(SDKV9Functions.FUN_PLC_ADDRESSING_ON);
        public void StopAddressing() => ExecuteFunction(SDKV9Functions.FUN_PLC_ADDRESSING_OFF);

        public void ClearMasters()
        {
            ClearTable(SDKV9Table.TABLE_MASTER);
        }

        /// <summary>
        /// Asks the line until the controller wakes up or maxTime milliseconds have passed.
        /// </summary>
        public void WaitForController(int maxTime = 30000, bool waitForControllerDelay = false)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            int reply;
            while ((reply = _CommunicationLine.CheckForWakeUp(Address)) < 0)
            {
                if (watch.ElapsedMilliseconds > maxTime)
                    CheckReply(reply);
                Thread.Sleep(PacketRetryDelay);
            }
        }

        public void SetTime(DateTime now)
        {
            var def = _Definitions.DefDateTime;
            var record = new byte[def.GetRecordSize()];
            def.FirstRecord();
            def.SetValue(ref record, "Year", now.Year);
            def.SetValue(ref record, "Month", now.Month);
            def.SetValue(ref record, "Day", now.Day);
            def.SetValue(ref record, "Hour", now.Hour);
            def.SetValue(ref record, "Minute", now.Minute);
            def.SetValue(ref record, "Second", now.Second);
            def.SetValue(ref record, "DayOfWeek", (int)now.DayOfWeek);
            MemoryWrite(SDKV9Table.TABLE_DATE_TIME, 0, record);
            LastSetTime = now;
        }

        /// <summary>
        /// With checkLastSetTime the time is sent only when TimeSetFrequency seconds have passed
        /// since it was last set.
        /// </summary>
        public void SetTime(DateTime now, bool checkLastSetTime)
        {
            if (checkLastSetTime && (now - LastSetTime).TotalSeconds < TimeSetFrequency)
                return;
            SetTime(TimeZoneInfo.ConvertTime(now, TimeZone));
        }

        /// <summary>
        /// The tables are written at once, so a commit only restarts the controller if asked to.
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
            CheckReply(_CommunicationLine.ExecuteFunction(Address, (byte)readerNumber, (SDKV9Functions)functionNumber, data != null && data.Length > 0 ? data[0] : (byte)0, (SDKV9Attributes)attributes));
        }

        private void ExecuteFunction(SDKV9Functions function)
        {
            ExecuteFunction((int)function, 0, 0, null, 0);
        }

        public override int ExecuteMacro2(int Macro2Id)
        {
            int reply = _CommunicationLine.ExecuteMacro2(Address, 0, (ushort)Macro2Id, 0, new byte[0], 0);
            CheckReply(reply);
            return reply;
        }

        public void SetCounterValue(ushort counterId, int counterValue)
        {
            CheckReply(_CommunicationLine.SetCounter(Address, 0, (byte)counterId, counterValue));
        }

        /// <summary>
        /// The position of the card in the users table.
        /// </summary>
        public int FindCard(string code)
        {
            int reply = _CommunicationLine.FindCardInTable(Address, (uint)(Convert.ToUInt64(code) & CardMask));
            CheckReply(reply);
            return reply;
        }

        /// <summary>
        /// The anti-passback status the controller keeps in the card's user record.
        /// </summary>
        protected byte GetAntiPassBackDirection(string card)
        {
            var def = _Definitions.DefUsers;
            int size = def.GetRecordSize();
            var record = MemoryRead(SDKV9Table.TABLE_USERS, FindCard(card) * size, size);
            def.FirstRecord();
            return Convert.ToByte(def.GetValue(record, "FlagsAPBStatus"));
        }

        public void WriteData(byte[] data, int address, TaskProgress progress = null)
        {
            throw NotSupported("Writing memory by address");
        }

        /// <summary>
        /// The V9 controller has no key manager status to read here.
        /// </summary>
        public void GetKeyManagerStatus()
        {
        }

        public byte GetDoorReader(int door) => (byte)door;

        public byte GetReaderDoor(int reader) => (byte)reader;

        #endregion // Common

        #region Events

        public void ResetEventFlags()
        {
            LastReceivedEvent = new FentevoEvent();
        }

        /// <summary>
        /// Reads the oldest events of the events table and marks the ones read as read.
        /// </summary>
        public List<FentevoEvent> GetNewEvents()
        {
            var table = new TblEvents();
            table.LoadData(MemoryRead(SDKV9Table.TABLE_EVENTS, 0, EVENTS_PER_READ * table.GetRecordSize()), 0);
            var events = new List<FentevoEvent>();
            table.FirstRecord();
            for (int i = 0; i < EVENTS_PER_READ && table.HasEventData; i++, table.NextRecord())
            {
                DateTime time = table.eventTimestamp;
                var fentevoEvent = new FentevoEvent(DateTime.Now)
                {
                    ControllerId = Id,
                    Address = Address,
                    Reader = table.reader,
                    EventId = table.EventNumber,
                    Key = table.TAKey,
                    HwEventType = table.HwEventType,
                    CardIdType = table.IdType,
                    Time = time,
                    UTCOffset = GetUTCOffset(time),
                    DSTDelta = GetDSTDelta(time),
                    UserTokenL = table.CardL,
                    UserTokenH = table.CardH,
                    UserToken = ((ulong)table.CardH << 32 | table.CardL).ToString(),
                };
                events.Add(fentevoEvent);
                LastReceivedEvent = fentevoEvent;
            }
            if (events.Count > 0)
                CheckReply(_CommunicationLine.ExecuteFunction(Address, 0, SDKV9Functions.FUN_SET_EVENT_INDEX, (byte)events.Count));
            return events;
        }

        #endregion // Events

        #region Memory

        public byte[] MemoryRead(SDKV9Table table, int offset, int length)
        {
            var memory = _CommunicationLine.MemoryRead(Address, table, offset, length, PacketRetryCount);
            if (memory == null || memory.Length != length)
                throw new FentevoExceptionCommunication("Reading table " + table + " failed.");
            return memory;
        }

        public void MemoryWrite(SDKV9Table table, int offset, byte[] memory, TaskProgress progress = null)
        {
            for (int done = 0; done < memory.Length;)
            {
                int size = Math.Min(Fentevo.SDK.V9.Constants.MAX_PACKET_LEN, memory.Length - done);
                CheckReply(_CommunicationLine.MemoryWrite(Address, table, offset + done, size, FentevoByteTable.GetSubArray(memory, done, size)));
                done += size;
                progress?.Report(100 * done / memory.Length);
            }
            progress?.Complete();
        }

        public void ClearTable(SDKV9Table table)
        {
            CheckReply(_CommunicationLine.ClearTable(Address, table, 0));
        }

        /// <summary>
        /// A date as the controller keeps it: the year from 2000 in 7 bits, the month in 4 and the
        /// day in 5. An unset date is the not-used date; a blocked user gets the other end, so no
        /// day is valid.
        /// </summary>
        protected static ushort PackDate(DateTime date, DateTime notUsedDate, bool blocked)
        {
            if (blocked)
                date = notUsedDate == fentevoNotUsedMinDate ? fentevoNotUsedMaxDate : fentevoNotUsedMinDate;
            else if (date < fentevoNotUsedMinDate || date > fentevoNotUsedMaxDate)
                date = notUsedDate;
            return (ushort)((date.Year - 2000) << 9 | date.Month << 5 | date.Day);
        }

        /// <summary>
        /// The user name in the controller's unicode byte order, cut or padded to the name record.
        /// </summary>
        protected byte[] PackUserNameUnicode(string name)
        {
            var packed = new byte[_Definitions.DefNames.GetLengthOf("NameData")];
            var bytes = new FentevoUnicodeEncoding().GetFentevoBytes(name ?? string.Empty);
            Array.Copy(bytes, packed, Math.Min(bytes.Length, packed.Length));
            return packed;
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
        /// Writes the intervals into the time intervals table as DefTimeIntervals records, the first
        /// numbered 1: the valid-from and valid-to dates as date words, the times as hour and minute
        /// bytes, the days as bits, the interval's function, outputs override and button.
        /// </summary>
        public void SetTimeIntervals(List<PelmeRiaTimeInterval> times)
        {
            var def = _Definitions.DefTimeIntervals;
            var records = new byte[def.GetRecordSize() * times.Count];
            def.FirstRecord();
            foreach (var time in times)
            {
                def.SetValue(ref records, "ValidFrom", PackDate(time.ValidFrom, fentevoNotUsedMinDate, false));
                def.SetValue(ref records, "ValidTo", PackDate(time.ValidTo, fentevoNotUsedMaxDate, false));
                def.SetValue(ref records, "From", time.From.Hour << 8 | time.From.Minute);
                def.SetValue(ref records, "To", time.To.Hour << 8 | time.To.Minute);
                def.SetValue(ref records, "Monday", time.Monday);
                def.SetValue(ref records, "Tuesday", time.Tuesday);
                def.SetValue(ref records, "Wednesday", time.Wednesday);
                def.SetValue(ref records, "Thursday", time.Thursday);
                def.SetValue(ref records, "Friday", time.Friday);
                def.SetValue(ref records, "Saturday", time.Saturday);
                def.SetValue(ref records, "Sunday", time.Sunday);
                def.SetValue(ref records, "Holiday", time.Holiday);
                def.SetValue(ref records, "Function", time.IntervalFunction);
                def.SetValue(ref records, "OutputsOverride", time.OutputsOverride);
                def.SetValue(ref records, "Button", time.Button);
                def.NextRecord();
            }
            ClearTable(SDKV9Table.TABLE_TIME_INTERVALS);
            MemoryWrite(SDKV9Table.TABLE_TIME_INTERVALS, 0, records);
        }

        /// <summary>
        /// Writes the holidays into the holidays table as DefHolidays records: the date word, which
        /// counts as a holiday.
        /// </summary>
        public void SetHolidays(List<PelmeRiaHoliday> holidays)
        {
            var def = _Definitions.DefHolidays;
            var records = new byte[def.GetRecordSize() * holidays.Count];
            def.FirstRecord();
            foreach (var holiday in holidays)
            {
                def.SetValue(ref records, "Date", PackDate(holiday.Date, fentevoNotUsedMinDate, false));
                def.SetValue(ref records, "Holiday", true);
                def.NextRecord();
            }
            ClearTable(SDKV9Table.TABLE_HOLIDAYS);
            MemoryWrite(SDKV9Table.TABLE_HOLIDAYS, 0, records);
        }

        /// <summary>
        /// Writes the key types among the settings into the key types table (DefKeyTypes); other
        /// keys are left out, and without settings nothing is written.
        /// </summary>
        public void SetKeyTypes(FentevoData settings)
        {
            if (settings == null)
                return;
            var def = _Definitions.DefKeyTypes;
            var record = MemoryRead(SDKV9Table.TABLE_KEY_TYPES, 0, def.GetRecordSize());
            def.FirstRecord();
            foreach (var setting in settings.Where(s => def.ContainsKey(s.Key)))
                def.SetValue(ref record, setting.Key, setting.Value);
            MemoryWrite(SDKV9Table.TABLE_KEY_TYPES, 0, record);
        }

        /// <summary>
        /// Shows the text in the screen text table (DefScreenText) for the given seconds, with the
        /// buzzer.
        /// </summary>
        public void DisplayText(FentevoDisplayText displayData)
        {
            var def = _Definitions.DefScreenText;
            var record = new byte[def.GetRecordSize()];
            def.FirstRecord();
            def.SetValue(ref record, "Seconds", Math.Min(Math.Max(displayData.Duration, 0), 255));
            def.SetValue(ref record, "BuzzerPulse", displayData.BuzzerPulse);
            def.SetValue(ref record, "BuzzerPause", displayData.BuzzerPause);
            def.SetValue(ref record, "BuzzerRepeat", displayData.BuzzerRepeat);
            var text = displayData.GetBytes(connectedControllerDescriptor ?? configuredControllerDescriptor, true, CommunicationProtocol.V9);
            def.SetValue(ref record, "Text", text.Take(def.GetLengthOf("Text")).ToArray());
            MemoryWrite(SDKV9Table.TABLE_SCREEN_TEXT, 0, record);
        }

        /// <summary>
        /// The users table read as DefUsers records, up to the first record without a card.
        /// </summary>
        public List<FentevoData> GetUsers()
        {
            var def = _Definitions.DefUsers;
            int size = def.GetRecordSize();
            int count = Fentevo.SDK.V9.Constants.MAX_PACKET_LEN / size;
            var users = new List<FentevoData>();
            for (int offset = 0; ; offset += size * count)
            {
                var memory = MemoryRead(SDKV9Table.TABLE_USERS, offset, size * count);
                for (int i = 0; i < count; i++)
                {
                    // ToData moves the table to its first record, so each record is read from its own bytes
                    var user = ToData(def, FentevoByteTable.GetSubArray(memory, i * size, size));
                    if (user.Get("Card") == "0")
                        return users;
                    users.Add(user);
                }
            }
        }

        /// <summary>
        /// The V9 definitions give no layout for the macros in the data the call takes: only an
        /// empty list is taken. The same holds for offline commands below.
        /// </summary>
        public void SetMacros(List<PelmeRiaMacro> macros)
        {
            if (macros != null && macros.Count > 0)
                throw NotSupported("Macros");
        }

        /// <summary>
        /// Writes the event macros table (DefEventMacros): a byte for each event number, laid out as
        /// the V7 event macro record that V9 controllers emulate at the same address
        /// (FentevoV7Definitions.V9_ADDRESS_EVENT_MACROS): the record level in bits 5-7, the macro
        /// in bits 0-4.
        /// </summary>
        public void SetEventMacros(List<PelmeRiaEventMacro> eventMacros)
        {
            var record = new byte[_Definitions.DefEventMacros.GetRecordSize()];
            foreach (var eventMacro in eventMacros.Where(m => m.EventId >= 0 && m.EventId < record.Length))
                record[eventMacro.EventId] = (byte)((eventMacro.RecordLevel << 5) | (eventMacro.MacroId & 0x1F));
            MemoryWrite(SDKV9Table.TABLE_EVENT_MACROS, 0, record);
        }

        public void SetOfflineCommands(int systemId, List<PelmeRiaOfflineCommand> offlineCommands)
        {
            if (offlineCommands != null && offlineCommands.Count > 0)
                throw NotSupported("Offline commands");
        }

        /// <summary>
        /// Writes the texts table as the V7 texts that V9 controllers emulate
        /// (FentevoV7Definitions.V9_ADDRESS_TEXTS): each text ended by a 0, up to
        /// CONST_TEXTS_MAX_LENGTH bytes; without texts nothing is written.
        /// </summary>
        public void WriteTexts(List<string> texts)
        {
            if (texts == null)
                return;
            var memory = texts.SelectMany(t => System.Text.Encoding.ASCII.GetBytes(t ?? "").Append((byte)0)).Take(V7.FentevoV7Definitions.CONST_TEXTS_MAX_LENGTH).ToArray();
            MemoryWrite(SDKV9Table.TABLE_TEXT, 0, memory);
        }

        #endregion // Tables

        #region Not supported by the V9 records

        private FentevoException NotSupported(string what)
        {
            return new FentevoException(what + " is not supported on V9 controller.");
        }

        public FentevoData GetMACSettings() => throw NotSupported("MAC settings");
        public void UpdateMACSettings(FentevoData settings) => throw NotSupported("MAC settings");
        public PhysicalAddress GetWiFiMacAddress() => throw NotSupported("WiFi");
        public string GetWiFiSsid() => throw NotSupported("WiFi");
        public List<AccessPoint> GetWiFiAccessPoints() => throw NotSupported("WiFi");
        public void UpdateWiFiSettings(FentevoData settings) => throw NotSupported("WiFi");
        public void SetSmartMacros2(List<PelmeRiaMacro2> smartMacros2) => throw NotSupported("Macro2");
        public void SetSmartRoutines(List<PelmeRiaSmartRoutines> smartRoutines) => throw NotSupported("Smart routines");
        public void SetPresentCounter(int count) => throw NotSupported("Present counter");
        public void SetEventOffset(int offset) => throw NotSupported("Event offset");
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
        public PelmeRiaSensorData GetSensorData(MeasuringQuantities table, int recOffset) => throw NotSupported("Sensors");
        public FentevoData GetSensorCurrentData() => throw NotSupported("Sensors");
        public bool SetCommCryptoKey(byte[] key, TaskProgress progress = null) => throw NotSupported("Communication key");

        #endregion // Not supported by the V9 records
    }
}
