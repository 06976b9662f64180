/*
 * Drives a standalone card reader on a serial RS485 line or a socket. It implements the controller
 * interface, but most of its members are empty, return empty or null values, or throw. Add must
 * run first: it picks the communication stream from the Transport setting, reads the address and
 * parses ControllerType. GetNewEvents reads one ASCII card frame from that stream, parses it into
 * a card number, masks it to the configured length and returns it as a credential event. The
 * finger routines act only for finger controllers. Each one clears a one-byte flag register at
 * 0x048000, writes a little-endian position to 0x048004, sets one command bit and polls the
 * register every 100 ms until that bit clears.
 */
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using PelmeRia.Definitions;
using System.Linq;
using Fentevo.FentevoLib.Definitions;
using System.Threading;
using System.Text;
using Fentevo.SDK.V9;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Logger;
using Fentevo.Models;
using System.Net.NetworkInformation;
using System.Data;
using Fentevo.SDK.V9.Tables;

namespace PelmeRia.Controllers.StandaloneReader
{
    public class FentevoStandaloneReaderController : CommonControllerBase, IFentevoController, IDisposable
    {
        /// <summary>
        /// One logger for the whole class; GetNewEvents writes frame format errors to it.
        /// </summary>
        private static IMessageLog Logger = MessageLogFactory.GetMessageLogger(typeof(FentevoStandaloneReaderController));

        public event System.EventHandler<DeviceReaderInfo> DeviceReaderStateChanged;
        public event System.EventHandler<DeviceDoorInfo> DeviceDoorStateChanged;


        /// <summary>
        /// Set by Add from the Transport setting and used by Connect, Disconnect, GetNewEvents and
        /// Dispose. It stays null until Add runs.
        /// </summary>
        private IFentevoCommunicationStream _CommunicationStream;
        /// <summary>
        /// Parsed from the ControllerType setting in Add. The finger routines do nothing unless
        /// FentevoDevices reports this value as a finger controller.
        /// </summary>
        public ControllerType ControllerType;

        public FentevoStandaloneReaderController(int id) : base(id) { }

        // Finger
        private const int RexF_TemplateLength = 1024;
        /// <summary>
        /// Poll interval in milliseconds for the flag register loops. SaveFingerTemplates also uses
        /// its value, 100, as the top of its progress scale.
        /// </summary>
        private const int RexF_waitTime = 100;
        /// <summary>
        /// Number of bytes read from the flag register on each poll; only the first byte is
        /// examined.
        /// </summary>
        private const int RexF_fpDefSize = 8;
        // Finger
        public const int RexF_MaxFingerTemplates = 500;

        /// <summary>
        /// Ordinal names for the command and status bits. setFingerprintSetting and
        /// getFingerprintSettingValue map them, in declaration order, to the masks 0x01, 0x02,
        /// 0x04, 0x08, 0x10 and 0x80.
        /// </summary>
        private enum RexF_SettingFlags
        {
            ReadTemplate = 0,
            WriteTemplate = 1,
            GetNewFinger = 2,
            GetImage = 3,
            DeleteFinger = 4,
            FingerError = 5,
        }


        public byte GetDoorReader(int door)
        {
            return 0;
        }

        public byte GetReaderDoor(int reader)
        {
            return 0;
        }

        #region Common
        /// <summary>
        /// Must run before any member that uses the stream. The address goes through
        /// Convert.ToByte, so a value above 255 throws OverflowException. A missing Transport
        /// defaults to RS485, and any transport other than RS485 or Socket throws FentevoException.
        /// </summary>
        public void Add(FentevoData settings)
        {
            InitSettings = settings;
            Address = Convert.ToByte(settings.Get("Address")); // Only for CAN and LAN line

            switch (settings.Get<CommType>("Transport", CommType.RS485))
            {
                case CommType.RS485:
                    _CommunicationStream = new FentevoSerialPortCommunicationStream(settings);
                    break;
                case CommType.Socket:
                    _CommunicationStream = new FentevoSocketCommunicationStream(settings);
                    break;
                default:
                    throw new FentevoException("Communication type " + settings.Get<CommType>("Transport", CommType.RS485) + " not supported.");
            }

            // ControllerType is optional, and when it is absent the field keeps its default. When
            // it is present, the name must match a member's spelling and case exactly, because
            // Enum.IsDefined checks it that way; otherwise FentevoExceptionBadData is thrown.
            if (settings.Get("ControllerType", ignoreMissing: true) != null)
            {
                string s = settings.Get("ControllerType", ignoreMissing: true);
                if (Enum.IsDefined(typeof(ControllerType), s))
                {
                    ControllerType = (ControllerType)Enum.Parse(typeof(ControllerType), s, ignoreCase: true);
                }
                else
                {
                    throw new FentevoExceptionBadData("Unknown controller type " + s + " for controller " + Id);
                }
            }
        }

        /// <summary>
        /// Connecting only discards whatever data the stream already holds, so the next
        /// GetNewEvents reads fresh bytes.
        /// </summary>
        public void Connect()
        {
            _CommunicationStream.Clear();
        }

        public void Disconnect()
        {
            _CommunicationStream.Close();
        }

        /// <summary>
        /// Add builds the stream from settings, so replacing the line or the stream from outside is
        /// refused with NotSupportedException.
        /// </summary>
        public void SetCommunicationLine(SDKCommunication line)
        {
            throw new NotSupportedException();
        }

        public void SetCommunicationStream(IFentevoCommunicationStream stream)
        {
            throw new NotSupportedException();
        }

        private void SetAddress(byte a)
        {
            Address = a;
        }

        public void Reset()
        { }

        public void Identify()
        { }

        public FingerTemplateType GetFingerTemplateType()
        {
            return FingerTemplateType.Unknown; // RexF_FingerprintTemplateType not handled in readers
        }

        public string GetSettingValue(string key)
        {
            return null; // RexF_SettingValue not used in readers
        }

        public string GetSettingValue(string key, bool ignoreMissing)
        {
            return null; // RexF_SettingValue not used in readers
        }

        /// <summary>
        /// Returns a new empty settings object, whereas GetSystemSettings returns null.
        /// </summary>
        public FentevoData GetSettings()
        {
            return new FentevoData();
        }

        public FentevoData GetApplicationSettings()
        {
            return new FentevoData();
        }

        public FentevoData GetSystemSettings()
        {
            return null; // RexF_SystemSettings not used in readers
        }

        public void SetFactoryDefaults()
        {
        }

        public void Format()
        { }
        public void StartAddressing() { }
        public void StopAddressing() { }
        public void ChangeControllerAddress(int newAddress) { }
        public void UpdateSettings(FentevoData data) { }
        public void UpdateSystemSettings(FentevoData data) { }
        public FentevoData GetMACSettings()
        {
            return new FentevoData();
        }

        public void UpdateMACSettings(FentevoData data) { }
        /// <summary>
        /// All four WiFi members throw FentevoException.
        /// </summary>
        public PhysicalAddress GetWiFiMacAddress()
        {
            throw new FentevoException("WiFi is not supported on standalone reader controller.");
        }

        public string GetWiFiSsid()
        {
            throw new FentevoException("WiFi is not supported on standalone reader controller.");
        }

        public List<AccessPoint> GetWiFiAccessPoints()
        {
            throw new FentevoException("WiFi is not supported on standalone reader controller.");
        }

        public void UpdateWiFiSettings(FentevoData data)
        {
            throw new FentevoException("WiFi is not supported on standalone reader controller.");
        }

        public void SetData(ControllerSetDataOptions options, TaskProgress progress = null)
        { }
        public void ClearMasters() { }

        public void SetOfflineCommands(int systemId, List<PelmeRiaOfflineCommand> offlineCommands) { }
        public void SetTimeIntervals(List<PelmeRiaTimeInterval> intervals) { }
        public void WaitForController(int maxTime = 30000, bool waitForControllerDelay = false) { }

        public void ClearTable(int table) { }
        public void SetTime(DateTime now, bool checkLastSetTime) { }

        public byte[] MemoryRead(int address, int length)
        {
            return null; // RexF_MemoryRead not used in readers
        }

        public byte[] MemoryRead(int address, int length, int retry)
        {
            return null; // RexF_MemoryRead not used in readers
        }

        public void MemoryWrite(int address, byte[] memory)
        { }

        /// <summary>
        /// Forwards to MemoryWrite with the arguments in MemoryWrite's order, address first;
        /// progress is not reported.
        /// </summary>
        public void WriteData(byte[] data, int address, TaskProgress progress = null)
        {
            MemoryWrite(address, data);
        }

        private byte[] MemoryPacketRead(int address, int length) // RexF_MemoryPacketRead not used in readers
        {
            return null;
        }

        private byte[] MemoryPacketRead(int address, int length, int retry) // RexF_MemoryPacketRead not used in readers
        {
            return null;
        }

        /// <summary>
        /// Forwards to the retrying overload with three retries.
        /// </summary>
        private void MemoryPacketWrite(int address, byte[] memory) // RexF_MemoryPacketWrite not used in readers
        {
            MemoryPacketWrite(address, memory, 3);
        }

        private void MemoryPacketWrite(int address, byte[] memory, int retry) // RexF_MemoryPacketWrite not used in readers
        {

        }

        public void WriteTexts(List<string> texts) { }
        public void DisplayText(FentevoDisplayText displayData) { }
        public void ExecuteFunction(int functionNumber, int attributes, int readerNumber, byte[] data, int adminId) { }
        /// <summary>
        /// Both Macro2 calls throw instead of returning a value.
        /// </summary>
        public int ExecuteMacro2(int Macro2Id)
        {
            throw new FentevoException("Macro2 is not supported on this device");
        }
        public int ChangeMacro2(int Macro2Id, int SliderValue)
        {
            throw new FentevoException("Macro2 is not supported on this device");
        }
        /// <summary>
        /// Returns -1 for any code.
        /// </summary>
        public int FindCard(string code)
        {
            return -1;
        }
        public void SetAntiPassbackStatus(List<string> card, AntiPassbackStatus status) { }
        public byte GetAntiPassBackDirection(string card) { return 0; }
        public void SetAlternativeActionState(List<string> card, bool isAlternativeActionActive) { }
        public void SetCardValidDate(string card, DateTime date) { }
        public void BlockUserCards(List<string> card, bool block, DateTime? validTill = null, bool? isMasterCard = null) { }

        #endregion // Common

        #region Events

        /// <summary>
        /// Replaces the last event with a blank FentevoEvent; GetNewEvents sets it again when it
        /// next parses a frame.
        /// </summary>
        public void ResetEventFlags()
        {
            LastReceivedEvent = new FentevoEvent();
        }

        /// <summary>
        /// Reads at most one card frame per call and returns a list with zero or one event. A
        /// parsed frame increments the OK packet counter. FormatException comes from an unknown
        /// header or version byte, or from text that FentevoStandaloneReaderCardNumber cannot
        /// parse. It increments the error counter, clears the stream and is logged.
        /// </summary>
        public List<FentevoEvent> GetNewEvents()
        {
            List<FentevoEvent> events = new List<FentevoEvent>();

            try
            {
                // 27 bytes is the longest frame, header 0x34 with version 0x31.
                byte[] buff = new byte[27];
                int len = _CommunicationStream.Read(ref buff, 0, 1);

                // Frame length by header: 0x02 followed by 12 more bytes gives 13. 0x34 is
                // followed by a version byte and then 17 more bytes for version 0x30 (19 in total)
                // or 25 more for version 0x31 (27 in total).
                switch (buff[0])
                {
                    case 0x02:
                        len += _CommunicationStream.Read(ref buff, len, 12);
                        break;

                    case 0x34:
                        len += _CommunicationStream.Read(ref buff, len, 1);
                        switch (buff[1])
                        {
                            case 0x30:
                                len += _CommunicationStream.Read(ref buff, len, 17);
                                break;

                            case 0x31:
                                len += _CommunicationStream.Read(ref buff, len, 25);
                                break;

                            default:
                                throw new FormatException("Invalid card number version (0x" + buff[1].ToString("X2") + ")!");
                        }
                        break;

                    default:
                        throw new FormatException("Invalid card number header (0x" + buff[0].ToString("X2") + ")!");
                }

                // len adds up the counts Read reports, so a short read yields a shorter string,
                // and that string goes to the parser as is.
                var s = Encoding.ASCII.GetString(buff, 0, len);

                if (!FentevoStandaloneReaderCardNumber.TryParse(s, out var cardNumber)) throw new FormatException("Failed to parse card number (" + s + ")!");

                var cardNumberLength = InitSettings.Get("CardNumberLength", CardNumberLength.ApiString);
                // Keeps the low cardNumberLength bytes of the number; the shift is applied after
                // the subtraction. For a length of 4 the shift is 64 - 32 = 32, giving the mask
                // 0xFFFFFFFF. Lengths of 8 or more shift by 0 and keep all 64 bits. A length of 0
                // shifts by 64, which C# reduces modulo 64 to 0, so all bits are kept there too.
                var DataMask = ulong.MaxValue >> 64 - Math.Min((int)cardNumberLength * 8, 64);
                // t is the local read time passed to the event constructor. Time is that moment
                // converted to the controller's TimeZone and rounded to whole seconds, and the UTC
                // offset and DST delta are computed for that rounded time.
                DateTime t = DateTime.Now;
                DateTime n = TimeZoneInfo.ConvertTime(t, TimeZone);
                DateTime o = DateTimeUtils.RoundTimeToSeconds(n);
                var je = new FentevoEvent(t)
                {
                    ControllerId = Id,
                    Address = Address,
                    Reader = 1,
                    EventId = 3, //credential
                    Time = o,
                    UTCOffset = FentevoEvent.GetUTCOffset(TimeZone, o),
                    DSTDelta = FentevoEvent.GetDSTDelta(TimeZone, o),
                    UserToken = (cardNumber.CardNumber & DataMask).ToString(),
                };

                events.Add(je);
                LastReceivedEvent = je;

                DeviceStatus.PacketNumOKInc();
            }
            catch (FormatException cr)
            {
                DeviceStatus.PacketNumErrorInc();
                // Clearing drops any bytes left over from the bad frame, so the next call starts
                // reading at a new header byte.
                _CommunicationStream.Clear();
                Logger.LogMessage(Message.Error, cr.Message, cr);
            }
            catch { DeviceStatus.PacketNumErrorInc(); }
            // Any other exception only increments the error counter and is not logged. In every
            // failure case the returned list is empty.
            return events;
        }

        #endregion // Events

        #region Macros
        public void SetHolidays(List<PelmeRiaHoliday> holidays) { }
        public void SetEventMacros(List<PelmeRiaEventMacro> eventMacros) { }
        public void SetSmartMacros2(List<PelmeRiaMacro2> smartMacros2) { }
        public void SetSmartRoutines(List<PelmeRiaSmartRoutines> SmartRoutines) { }
        public void SetMacros(List<PelmeRiaMacro> macros) { }
        #endregion // Macros

        #region Users
        public List<FentevoData> GetUsers()
        {
            return new List<FentevoData>();
        }

        public List<FentevoData> GetStructures()
        {
            List<FentevoData> structures = new List<FentevoData>();

            return structures;
        }

        #endregion // Users

        #region FS300
        public void Commit(bool reset, bool silent = false, bool waitForControllerDelay = false)
        { }
        #endregion

        public void SetPresentCounter(int count)
        { }

        public void FirmwareUpload(byte[] newFirmware, TaskProgress progress = null)
        { }

        public void UploadFile(byte[] data, byte table, TaskProgress progress = null)
        { }

        #region User access

        public bool CopyUserAccess(string srcUserCard, string dstUserCard, string noaUserCard, DateTime? validFrom = null, DateTime? validTo = null, bool? isLost = null)
        { return false; }

        #endregion // User access

        #region Key manager
        public void GetKeyManagerStatus() { }

        #endregion // Key manager


        #region Finger reader functions

        /// <summary>
        /// Bytes per template: 938 for REX_F, 384 for HandKeyII, and RexF_TemplateLength (1024) for
        /// any other type, including the Unknown that EnrollFinger passes.
        /// </summary>
        private int GetFingerTemplateSize(FingerTemplateType type)
        {
            switch (type)
            {
                case FingerTemplateType.REX_F:
                    return 938;
                case FingerTemplateType.HandKeyII:
                    return 384;
            }
            return RexF_TemplateLength;
        }

        /// <summary>
        /// Returns a template record whose user, finger and position are always filled. Template
        /// and TemplateSize are set only when the reader reports no FingerError, and nothing is
        /// sent for non-finger controllers. Progress receives csm_enrolling_fingerprint, then
        /// csm_finger_enrolled_processing_data, then csm_success or a failure text.
        /// </summary>
        public PelmeRiaFingerTemplate EnrollFinger(int userId, int userReferenceId, FingerNames finger, int position, TaskProgress progress = null)
        {
            PelmeRiaFingerTemplate fingerTemplate = new PelmeRiaFingerTemplate
            {
                UserId = userId,
                UserReferenceId = userReferenceId,
                Finger = finger,
                TemplatePosition = position,
            };

            if (FentevoDevices.IsFingerController(ControllerType))
            {
                byte[] b = new byte[1];
                byte[] RegisterValue = new byte[RexF_fpDefSize];
                // Writing 0 first clears every command bit before the position is set.
                b[0] = 0;
                MemoryWrite(0x048000, b);
                byte[] fingerPosition = getBytes(position);
                MemoryWrite(0x048004, fingerPosition);
                b[0] = 0;
                // With b at 0, this sets only the GetNewFinger bit, 0x04.
                b[0] = setFingerprintSetting(true, RexF_SettingFlags.GetNewFinger, b[0]);
                MemoryWrite(0x048000, b);
                progress?.Report(0, "csm_enrolling_fingerprint");
                // Polls every 100 ms until the GetNewFinger bit reads clear. The last register
                // value then decides the branch through its FingerError bit, 0x80.
                do
                {
                    Thread.Sleep(RexF_waitTime);
                    RegisterValue = MemoryRead(0x048000, RexF_fpDefSize);
                } while (getFingerprintSettingValue(RexF_SettingFlags.GetNewFinger, RegisterValue[0]));
                progress?.Report(0, "csm_finger_enrolled_processing_data");
                ushort errorCode = 0;
                if (!getFingerprintSettingValue(RexF_SettingFlags.FingerError, RegisterValue[0]))
                {
                    if (errorCode == 0x00)
                    {
                        // The position is written again before the ReadTemplate command bit, 0x01,
                        // is set.
                        MemoryWrite(0x048004, fingerPosition);
                        b[0] = 0;
                        b[0] = setFingerprintSetting(true, RexF_SettingFlags.ReadTemplate, b[0]);
                        MemoryWrite(0x048000, b);
                        do
                        {
                            Thread.Sleep(RexF_waitTime);
                            RegisterValue = MemoryRead(0x048000, RexF_fpDefSize);
                        } while (getFingerprintSettingValue(RexF_SettingFlags.ReadTemplate, RegisterValue[0]));
                        // Passing Unknown gives the default size of 1024 bytes, which are read
                        // from 0x048080 and stored as Base64.
                        fingerTemplate.TemplateSize = GetFingerTemplateSize(FingerTemplateType.Unknown);
                        var value = MemoryRead(0x048080, fingerTemplate.TemplateSize);
                        fingerTemplate.Template = Convert.ToBase64String(value);
                        progress?.Complete("csm_success");
                    }
                    else if (errorCode == 0x03) // Template already in controller
                    {
                        progress?.Fail("Template already in controller");
                    }
                    else
                    {
                        progress?.Fail("Hardware error");
                    }

                }
                else
                {
                    progress?.Fail("Hardware error");
                }

                // Runs after both success and failure and deletes the slot at position on the
                // reader.
                DeleteFingerTemplate(position);
            }

            return fingerTemplate;
        }

        /// <summary>
        /// Waits for the ReadTemplate bit to clear, then returns the Base64 of size bytes read from
        /// 0x048080. Returns an empty string when the FingerError bit is set or the controller is
        /// not a finger controller, since the Base64 of an empty array is empty.
        /// </summary>
        public string ReadFingerTemplate(int position, int size)
        {
            string ret = "";
            if (FentevoDevices.IsFingerController(ControllerType))
            {
                byte[] b = new byte[1];
                byte[] RegisterValue = new byte[RexF_fpDefSize];
                b[0] = 0;
                MemoryWrite(0x048000, b);
                MemoryWrite(0x048004, getBytes(position));
                b[0] = 0;
                b[0] = setFingerprintSetting(true, RexF_SettingFlags.ReadTemplate, b[0]);
                MemoryWrite(0x048000, b);
                do
                {
                    Thread.Sleep(RexF_waitTime);
                    RegisterValue = MemoryRead(0x048080, RexF_fpDefSize);
                } while (getFingerprintSettingValue(RexF_SettingFlags.ReadTemplate, RegisterValue[0]));
                byte[] value = new byte[0];
                if (!getFingerprintSettingValue(RexF_SettingFlags.FingerError, RegisterValue[0]))
                {
                    value = MemoryRead(0x048080, size);
                }
                ret = Convert.ToBase64String(value);
            }
            return ret;
        }

        /// <summary>
        /// Checks the whole list before anything is written. The controller's template type must be
        /// known, every template must have that type, and the count may not exceed
        /// FentevoDevices.GetMaxFingerTemplates for that type. Each failed check throws
        /// FentevoExceptionBadData. The templates are then written one by one in list order.
        /// </summary>
        public void SaveFingerTemplates(List<PelmeRiaFingerTemplate> fingerTemplates, TaskProgress progress)
        {
            FingerTemplateType templateType = GetFingerTemplateType();
            if (templateType == FingerTemplateType.Unknown) throw new FentevoExceptionBadData("Failed to read finger template type!");
            if (fingerTemplates.Any(t => t.TemplateType != templateType)) throw new FentevoExceptionBadData("Finger template type is not supported!");

            int maxFingerTemplates = FentevoDevices.GetMaxFingerTemplates(templateType);
            if (maxFingerTemplates < fingerTemplates.Count) throw new FentevoExceptionBadData($"Too many finger templates ({fingerTemplates.Count} / {maxFingerTemplates})!");

            for (int i = 0; i < fingerTemplates.Count; i++)
            {
                var t = fingerTemplates[i];
                SaveFingerTemplate(t.TemplatePosition, t.Template);

                // The null-conditional call also skips its arguments, so progress.State is never
                // read when progress is null. Each step adds a share of the gap up to 100
                // (RexF_waitTime), scaled by (i + 1) / Count; starting from 0 with four templates,
                // the first step reports 0 + 100 * 1 / 4 = 25.
                progress?.Report(progress.State.Progress + ((RexF_waitTime - progress.State.Progress) * (i + 1) / fingerTemplates.Count));
            }

            progress?.Complete();
        }

        /// <summary>
        /// Convert.FromBase64String throws FormatException on invalid text before anything is
        /// written. The sequence clears the flags, writes the position, then the template bytes,
        /// then the WriteTemplate bit, 0x02, and polls until that bit clears.
        /// </summary>
        private void SaveFingerTemplate(int position, string fingerTemplate)
        {
            if (FentevoDevices.IsFingerController(ControllerType))
            {
                byte[] RegisterValue = new byte[RexF_fpDefSize];
                byte[] b = new byte[1];
                var template = Convert.FromBase64String(fingerTemplate);
                b[0] = 0;
                MemoryWrite(0x048000, b);
                MemoryWrite(0x048004, getBytes(position));
                MemoryWrite(0x048000, template);
                b[0] = 0;
                b[0] = setFingerprintSetting(true, RexF_SettingFlags.WriteTemplate, b[0]);
                MemoryWrite(0x048000, b);
                do
                {
                    Thread.Sleep(RexF_waitTime);
                    RegisterValue = MemoryRead(0x048000, RexF_fpDefSize);
                } while (getFingerprintSettingValue(RexF_SettingFlags.WriteTemplate, RegisterValue[0]));
            }
        }
        /// <summary>
        /// Sets the DeleteFinger bit, 0x10, for position and polls until it clears. A null or empty
        /// read ends the wait early instead of indexing an empty array.
        /// </summary>
        public void DeleteFingerTemplate(int position)
        {
            if (FentevoDevices.IsFingerController(ControllerType))
            {
                byte[] RegisterValue = new byte[RexF_fpDefSize];
                byte[] b = new byte[1];
                b[0] = 0;
                MemoryWrite(0x048000, b);
                MemoryWrite(0x048004, getBytes(position));
                b[0] = 0;
                b[0] = setFingerprintSetting(true, RexF_SettingFlags.DeleteFinger, b[0]);
                MemoryWrite(0x048000, b);
                do
                {
                    Thread.Sleep(RexF_waitTime);
                    RegisterValue = MemoryRead(0x048000, RexF_fpDefSize);
                    if (RegisterValue == null || RegisterValue.Length == 0)
                    {
                        break;
                    }
                } while (getFingerprintSettingValue(RexF_SettingFlags.DeleteFinger, RegisterValue[0]));
            }
        }
        public void DeleteAllFingerTemplate()
        {
            if (FentevoDevices.IsFingerController(ControllerType))
            {
                DeleteFingerTemplate(0xffff);
            }
        }
        /// <summary>
        /// Returns fingerSetting with the bit for setting set when value is true, or cleared when
        /// value is false, leaving the other bits untouched. For example, (true, GetNewFinger, 0)
        /// gives 0x04 and (false, GetNewFinger, 0x84) gives 0x80. The callers here pass 0, so each
        /// command byte carries a single bit.
        /// </summary>
        private byte setFingerprintSetting(Boolean value, RexF_SettingFlags setting, byte fingerSetting)
        {
            switch (setting)
            {
                case RexF_SettingFlags.ReadTemplate:
                    if (value) fingerSetting |= 0x01;
                    else fingerSetting &= 0xfe;
                    break;

                case RexF_SettingFlags.WriteTemplate:
                    if (value) fingerSetting |= 0x02;
                    else fingerSetting &= 0xfd;
                    break;

                case RexF_SettingFlags.GetNewFinger:
                    if (value) fingerSetting |= 0x04;
                    else fingerSetting &= 0xfb;
                    break;

                case RexF_SettingFlags.GetImage:
                    if (value) fingerSetting |= 0x08;
                    else fingerSetting &= 0xf7;
                    break;

                case RexF_SettingFlags.DeleteFinger:
                    if (value) fingerSetting |= 0x10;
                    else fingerSetting &= 0xef;
                    break;

                case RexF_SettingFlags.FingerError:
                    if (value) fingerSetting |= 0x80;
                    else fingerSetting &= 0x7f;
                    break;
            }
            return fingerSetting;
        }

        /// <summary>
        /// Returns true when the bit for setting is set in fingerSetting. For example, 0x84 gives
        /// true for GetNewFinger and FingerError and false for the other flags. A value outside the
        /// enum gives false.
        /// </summary>
        private Boolean getFingerprintSettingValue(RexF_SettingFlags setting, byte fingerSetting)
        {
            Boolean ret = true;
            switch (setting)
            {
                case RexF_SettingFlags.ReadTemplate:
                    if ((fingerSetting & 0x01) == 0) ret = false;
                    break;

                case RexF_SettingFlags.WriteTemplate:
                    if ((fingerSetting & 0x02) == 0) ret = false;
                    break;

                case RexF_SettingFlags.GetNewFinger:
                    if ((fingerSetting & 0x04) == 0) ret = false;
                    break;

                case RexF_SettingFlags.GetImage:
                    if ((fingerSetting & 0x08) == 0) ret = false;
                    break;

                case RexF_SettingFlags.DeleteFinger:
                    if ((fingerSetting & 0x10) == 0) ret = false;
                    break;

                case RexF_SettingFlags.FingerError:
                    if ((fingerSetting & 0x80) == 0) ret = false;
                    break;

                default:
                    ret = false;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Packs data into four bytes, least significant first, on any platform; negative values
        /// are reinterpreted as unsigned. Position 5 gives 05 00 00 00, and -1 gives FF FF FF FF.
        /// </summary>
        private byte[] getBytes(Int32 data)
        {
            byte[] bytes = new byte[4];
            UInt32 value = (uint)data;
            if (BitConverter.IsLittleEndian)
                bytes = System.BitConverter.GetBytes(value);
            else
            {
                bytes[0] = (byte)(value);
                bytes[1] = (byte)((value >> 8) & 0xFF);
                bytes[2] = (byte)((value >> 16) & 0xFF);
                bytes[3] = (byte)((value >> 24) & 0xFF);
            }
            return bytes;
        }
        #endregion // Finger reader functions
        #region Data

        public void SetKeyTypes(FentevoData settings)
        {

        }

        public void ResetScrKeypad(TaskProgress progress = null)
        {
        }

        /// <summary>
        /// Only completes the progress; nothing is sent to the reader.
        /// </summary>
        public void SetScrKeypad(PelmeRiaScrKeypad keypad, TaskProgress progress = null)
        {
            progress?.Complete();
        }

        public void SetCounterValue(ushort counterId, int counterValue)
        {
        }
        #endregion // Data

        #region OSDP

        public void SetEventOffset(int offset)
        { }

        #endregion // OSDP

        #region PROTN

        /// <summary>
        /// Every protocol card member throws FentevoException.
        /// </summary>
        public PelmeRiaProtocolCardStatus GetProtocolCardData(ulong cardSerial, out PelmeRiaProtocolCardData cardData)
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }

        public PelmeRiaProtocolCardStatus SetProtocolCardData(ulong cardSerial, PelmeRiaProtocolCardData cardData)
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }

        public void ResetProtocolCardKeyChange()
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }

        public void SetProtocolCardKeyChange(bool value)
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }

        public PelmeRiaProtocolCardData RecoverProtocolCard(List<byte[]> keys)
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }

        public void SetProtocolCardKeys(byte[] key3PROCurrent, byte[] key3PROOld, byte[] key3PRODefault, byte[] keyMobile, byte[] keyThirdParty)
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }

        public PelmeRiaProtocolCardStatus SetProtocolCardConfiguration(ulong cardSerial, ushort projectId, ushort doorId, byte[] key)
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }

        public PelmeRiaProtocolCardStatus WaitForProtocolCardConfiguration(ulong cardSerial, ushort projectId, ushort doorId, out uint serialNumber)
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }

        public PelmeRiaProtocolCardStatus SetProtocolCardSystemCardType(ulong cardSerial, ProtocolCardSystemCardType systemCardType)
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }
        #endregion // PROTN

        #region Sensors

        public PelmeRiaSensorData GetSensorData(MeasuringQuantities table, int recOffset)
        {
            return new PelmeRiaSensorData();
        }
        #endregion // Sensors

        #region Viticall
        public FentevoData GetSensorCurrentData()
        {
            return new FentevoData();
        }
        #endregion //Viticall

        #region Communication

        public bool SetCommCryptoKey(byte[] key, TaskProgress progress = null)
        {
            return false;
        }

        #endregion // Communication

        #region IDisposable

        /// <summary>
        /// Disposes the stream that Add created.
        /// </summary>
        public void Dispose()
        {
            _CommunicationStream.Dispose();
        }

        #endregion // IDisposable
    }
}
