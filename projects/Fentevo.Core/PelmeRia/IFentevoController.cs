/*
 * Declares the full set of operations a controller exposes: identity and failure bookkeeping,
 * loading and reading settings, and connecting over a line or stream. It also covers configuration
 * tables, time, users and cards, firmware and file uploads, events, protocol cards, fingerprints
 * and sensors. FentevoOperationBase.ExecuteOn receives an IFentevoController, calls the
 * operation's Do on it, and reports the outcome through DeviceStatus, so a failure inside an
 * operation is signalled by throwing. CommonControllerBase supplies members matching several of
 * these signatures, including defaults that throw for unsupported features.
 */
using System.Net.NetworkInformation;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.SDK.V9;
using PelmeRia.Definitions;
using PelmeRia.Manager;

namespace PelmeRia
{
    /// <summary>
    ///     Represents Fentevo controller.
    /// </summary>
    public interface IFentevoController : IDisposable
    {
        /// <summary>
        /// FentevoOperationBase logs it in brackets with each failed operation, and
        /// CommonControllerBase derives its log prefix from it.
        /// </summary>
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// A single byte, so only 0 to 255; CommonControllerBase fills it from the Address setting
        /// through Convert.ToByte and copies it into discovery records.
        /// </summary>
        public byte Address { get; set; }

        /// <summary>
        ///     Sets true if the controller uppon Ping yields that connection is lost - false when it returns valid
        ///     No need to spam with evert event generated d/t comm issue
        /// </summary>
        public bool CommunicationLostEventGenerated { get; set; }

        /// <summary>
        ///     Set to the event generation timestamp, for comparison and logging, uppon reconnect. Resets on "controller
        ///     alive" too.
        /// </summary>
        public long FirstCommunicationLostEventTimestamp { get; set; }

        /// <summary>
        ///     Failed operations since the last OK. Too many of these gives a communication falure status
        /// </summary>
        public int SequentialFailedOperations { get; set; }

        /// <summary>
        /// ExecuteOn calls Success or Failure on this after every operation, so it must be non-null
        /// before any operation runs on the controller.
        /// </summary>
        public FentevoDeviceStatus DeviceStatus { get; set; }

        /// <summary>
        /// In CommonControllerBase this returns null until a connected device descriptor has been
        /// stored.
        /// </summary>
        public PelmeRiaDiscoveryController? ToDiscovery();

        /// <summary>
        /// Loads connection and type settings. In CommonControllerBase, unknown transport or
        /// controller type values throw FentevoExceptionBadData.
        /// </summary>
        public void Add(FentevoData data);

        public FingerTemplateType GetFingerTemplateType();

        public string GetSettingValue(string key);
        
        public string GetSettingValue(string key, bool ignoreMissing);

        public FentevoData GetSettings();

        public FentevoData GetApplicationSettings();

        public FentevoData GetSystemSettings();

        public List<FentevoData> GetUsers();

        public void UpdateSettings(FentevoData settings);

        public void UpdateSystemSettings(FentevoData settings);

        /// <summary>
        /// CommonControllerBase's version only logs an error and returns, so calling it on a device
        /// without support does not throw.
        /// </summary>
        public void WriteDevicesTable(FentevoData settings);

        public FentevoData GetMACSettings();

        public void UpdateMACSettings(FentevoData settings);

        public PhysicalAddress GetWiFiMacAddress();

        public string GetWiFiSsid();

        public List<AccessPoint> GetWiFiAccessPoints();

        public void UpdateWiFiSettings(FentevoData settings);

        public void ChangeControllerAddress(int newAddress);

        public void SetCommunicationLine(SDKCommunication line);

        public void SetCommunicationStream(IFentevoCommunicationStream stream);

        public void Connect();

        public void Disconnect();

        public void Reset();

        public void Identify();

        public void SetFactoryDefaults();

        public void Format();

        public void StartAddressing();

        public void StopAddressing();

        /// <summary>
        /// The progress argument is a TaskProgress, the same type FentevoOperationBase exposes as
        /// Progress, and it may be null; FirmwareUpload, UploadFile, WriteData and the other
        /// transfers take it the same way.
        /// </summary>
        public void SetData(ControllerSetDataOptions options, TaskProgress? progress = null);

        public void ClearMasters();

        public void SetOfflineCommands(int systemId, List<PelmeRiaOfflineCommand> offlineCommands);

        public void SetTimeIntervals(List<PelmeRiaTimeInterval> times);

        public void WaitForController(int maxTime = 30000, bool waitForControllerDelay = false);

        public void SetTime(DateTime now, bool checkLastSetTime);

        public void SetHolidays(List<PelmeRiaHoliday> holidays);

        public void SetEventMacros(List<PelmeRiaEventMacro> eventMacros);

        public void SetSmartMacros2(List<PelmeRiaMacro2> smartMacros2);

        public void SetSmartRoutines(List<PelmeRiaSmartRoutines> smartRoutines);

        public void WriteTexts(List<string> texts);

        public void SetMacros(List<PelmeRiaMacro> macros);

        public void DisplayText(FentevoDisplayText displayData);

        public void ExecuteFunction(int functionNumber, int attributes, int readerNumber, byte[] data, int adminId);

        /// <summary>
        /// The base class throws FentevoException for devices that do not support Macro2.
        /// </summary>
        public int ExecuteMacro2(int Macro2Id);

        /// <summary>
        /// Like ExecuteMacro2, this throws FentevoException in CommonControllerBase unless an
        /// implementation overrides it.
        /// </summary>
        public int ChangeMacro2(ChangeMacro2Options changeMacro2Options);

        public void SetPresentCounter(int count);

        public void SetCounterValue(ushort counterId, int counterValue);

        public void SetEventOffset(int offset);

        public void Commit(bool reset, bool silent = false, bool waitForControllerDelay = false);

        public int FindCard(string code);

        public void FirmwareUpload(byte[] newFirmware, TaskProgress? progress = null);

        public void UploadFile(byte[] data, byte table, TaskProgress? progress = null);

        /// <summary>
        /// Writes the data into the controller memory from the given address.
        /// </summary>
        public void WriteData(byte[] data, int address, TaskProgress? progress = null);

        public void SetAntiPassbackStatus(List<string> cards, AntiPassbackStatus status);

        public void SetAlternativeActionState(List<string> cards, bool isAlternativeActionActive);

        public void SetCardValidDate(string card, DateTime date);

        public void BlockUserCards(List<string> cards, bool block, DateTime? validTill = null, bool? isMasterCard = null);

        public void ResetEventFlags();

        public List<FentevoEvent> GetNewEvents();

        public byte GetDoorReader(int door);

        public byte GetReaderDoor(int reader);

        public bool CopyUserAccess(string srcUserCard, string dstUserCard, string noaUserCard, DateTime? validFrom = null, DateTime? validTo = null, bool? isLost = null);

        public void GetKeyManagerStatus();

        public void ResetScrKeypad(TaskProgress? progress = null);

        public void SetScrKeypad(PelmeRiaScrKeypad keypad, TaskProgress? progress = null);

        /// <summary>
        /// Returns a status and hands the card contents back through the out parameter, so callers
        /// should check the status before using the data.
        /// </summary>
        public PelmeRiaProtocolCardStatus GetProtocolCardData(ulong cardSerial, out PelmeRiaProtocolCardData cardData);

        public PelmeRiaProtocolCardStatus SetProtocolCardData(ulong cardSerial, PelmeRiaProtocolCardData cardData);

        public void ResetProtocolCardKeyChange();

        public void SetProtocolCardKeyChange(bool value);

        public PelmeRiaProtocolCardData RecoverProtocolCard(List<byte[]> keys);

        public void SetProtocolCardKeys(byte[] key3PROCurrent, byte[] key3PROOld, byte[] key3PRODefault, byte[] keyMobile, byte[] keyThirdParty);

        public PelmeRiaProtocolCardStatus SetProtocolCardConfiguration(ulong cardSerial, ushort projectId, ushort doorId, byte[] key);

        public PelmeRiaProtocolCardStatus WaitForProtocolCardConfiguration(ulong cardSerial, ushort projectId, ushort doorId, out uint serialNumber);

        public PelmeRiaProtocolCardStatus SetProtocolCardSystemCardType(ulong cardSerial, ProtocolCardSystemCardType systemCardType);

        public PelmeRiaFingerTemplate EnrollFinger(int userId, int userReferenceId, FingerNames finger, int position, TaskProgress? progress = null);

        public string ReadFingerTemplate(int position, int size);

        public void SaveFingerTemplates(List<PelmeRiaFingerTemplate>? fingerTemplates, TaskProgress? progress = null);

        public void DeleteFingerTemplate(int position);

        public void DeleteAllFingerTemplate();

        /// <summary>
        /// The base implementation throws FentevoException for devices that do not support this.
        /// </summary>
        public bool isEnrollingFinger();

        public void SetKeyTypes(FentevoData settings);

        /// <summary>
        /// CommonControllerBase throws FentevoException here, so only overriding devices return
        /// sensor rows.
        /// </summary>
        public List<SensorDataValue> GetSmartHouseSensorData(MeasuringQuantities table, int variableRow, int recOffset);

        public PelmeRiaSensorData GetSensorData(MeasuringQuantities table, int recOffset);

        public FentevoData GetSensorCurrentData();

        public bool SetCommCryptoKey(byte[] key, TaskProgress? progress = null);
    }
}
