// Stand-in for the ZK device driver (a device SDK, not rebuilt): the ZK terminals talk through the
// maker's native SDK, which cannot be had, so this controller never reaches its device. It takes
// its settings and keeps its state like the driver, and every call that needs the device fails
// with a communication error, so the line reports the controller as not connected.
using System.Net.NetworkInformation;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.SDK.V9;
using PelmeRia.Definitions;
using PelmeRia.Manager;

namespace PelmeRia.Controllers.ZK
{
    /// <summary>
    /// Implements IFentevoController on CommonControllerBase, but answers only a few calls locally
    /// (state flags, event reset, door and reader mapping); the rest throw, so an operation run on
    /// it stops at its first device call.
    /// </summary>
    public class ZKProSDK : CommonControllerBase, IFentevoController, IDisposable
    {
        /// <summary>
        /// The same instance is kept for the controller's lifetime and is handed out by
        /// GetControllerObjectState, so flags changed through that reference or by Disconnect are
        /// seen by every holder.
        /// </summary>
        private readonly ZKControllerState State = new ZKControllerState();

        /// <summary>
        /// Only forwards to the base; State is already set by its field initializer, so no further
        /// setup is needed here.
        /// </summary>
        public ZKProSDK(int id, EventHandler<FentevoDeviceStatus> statusChanged) : base(id, statusChanged)
        {
        }

        /// <summary>
        /// Returns the live state object rather than a snapshot, so a caller reading isConnected
        /// later sees any change made afterwards.
        /// </summary>
        public ZKControllerState GetControllerObjectState()
        {
            return State;
        }

        /// <summary>
        /// Delegates to Add_base of the base class; nothing here inspects or stores the data.
        /// </summary>
        public void Add(FentevoData data)
        {
            Add_base(data);
        }

        /// <summary>
        /// Returns the exception instead of throwing it so expression-bodied members can write
        /// throw NoDevice(); HostName is read at each call, so a host named gate1 yields "ZK device
        /// gate1 not reached: ...".
        /// </summary>
        private FentevoExceptionCommunication NoDevice()
        {
            return new FentevoExceptionCommunication("ZK device " + HostName + " not reached: the ZK device SDK is not available.");
        }

        /// <summary>
        /// Reads the flag from State; this class never writes it, so it changes only through the
        /// object returned by GetControllerObjectState.
        /// </summary>
        public override bool isEnrollingFinger() => State.isEnrollingFinger;
        /// <summary>
        /// FentevoOperationSaveFingerTemplates passes this value to
        /// FentevoDevices.GetMaxFingerTemplates to check the template count before it calls
        /// SaveFingerTemplates.
        /// </summary>
        public FingerTemplateType GetFingerTemplateType() => FingerTemplateType.Unknown;
        /// <summary>
        /// Replaces LastReceivedEvent with a new empty event rather than clearing its fields one by
        /// one.
        /// </summary>
        public void ResetEventFlags() => LastReceivedEvent = new FentevoEvent();
        /// <summary>
        /// Returns 0 for every door number, including negative or out-of-range ones; GetReaderDoor
        /// below does the same for readers.
        /// </summary>
        public byte GetDoorReader(int door) => 0;
        public byte GetReaderDoor(int reader) => 0;
        /// <summary>
        /// NotSupportedException is not a FentevoExceptionCommunication, so a handler that catches
        /// only communication errors will not catch this one or the next one.
        /// </summary>
        public void SetCommunicationLine(SDKCommunication line) => throw new NotSupportedException();
        public void SetCommunicationStream(IFentevoCommunicationStream stream) => throw new NotSupportedException();

        /// <summary>
        /// Connect always throws, so isConnected is never set true by this class.
        /// </summary>
        public void Connect() => throw NoDevice();
        /// <summary>
        /// Does not throw, so teardown code can call it safely after a failed Connect; it only
        /// clears the flag in State.
        /// </summary>
        public void Disconnect() => State.isConnected = false;
        /// <summary>
        /// From here to SetCommCryptoKey each member throws without reading its arguments or
        /// touching State, so null or invalid arguments produce the same communication error.
        /// </summary>
        public List<FentevoEvent> GetNewEvents() => throw NoDevice();
        public string GetSettingValue(string key) => throw NoDevice();
        public string GetSettingValue(string key, bool ignoreMissing) => throw NoDevice();
        public FentevoData GetSettings() => throw NoDevice();
        public FentevoData GetApplicationSettings() => throw NoDevice();
        public FentevoData GetSystemSettings() => throw NoDevice();
        public List<FentevoData> GetUsers() => throw NoDevice();
        public void UpdateSettings(FentevoData settings) => throw NoDevice();
        public void UpdateSystemSettings(FentevoData settings) => throw NoDevice();
        public FentevoData GetMACSettings() => throw NoDevice();
        public void UpdateMACSettings(FentevoData settings) => throw NoDevice();
        public PhysicalAddress GetWiFiMacAddress() => throw NoDevice();
        public string GetWiFiSsid() => throw NoDevice();
        public List<AccessPoint> GetWiFiAccessPoints() => throw NoDevice();
        public void UpdateWiFiSettings(FentevoData settings) => throw NoDevice();
        public void ChangeControllerAddress(int newAddress) => throw NoDevice();
        public void Reset() => throw NoDevice();
        public void Identify() => throw NoDevice();
        public void SetFactoryDefaults() => throw NoDevice();
        public void Format() => throw NoDevice();
        public void StartAddressing() => throw NoDevice();
        public void StopAddressing() => throw NoDevice();
        /// <summary>
        /// FentevoOperationSetData.Do calls SetData first, so on this controller that operation
        /// fails before holidays, macros or Commit are reached.
        /// </summary>
        public void SetData(ControllerSetDataOptions options, TaskProgress? progress = null) => throw NoDevice();
        public void ClearMasters() => throw NoDevice();
        public void SetOfflineCommands(int systemId, List<PelmeRiaOfflineCommand> offlineCommands) => throw NoDevice();
        public void SetTimeIntervals(List<PelmeRiaTimeInterval> times) => throw NoDevice();
        /// <summary>
        /// Throws at once instead of waiting up to maxTime milliseconds.
        /// </summary>
        public void WaitForController(int maxTime = 30000, bool waitForControllerDelay = false) => throw NoDevice();
        public void SetTime(DateTime now, bool checkLastSetTime) => throw NoDevice();
        public void SetHolidays(List<PelmeRiaHoliday> holidays) => throw NoDevice();
        public void SetEventMacros(List<PelmeRiaEventMacro> eventMacros) => throw NoDevice();
        public void SetSmartMacros2(List<PelmeRiaMacro2> smartMacros2) => throw NoDevice();
        public void SetSmartRoutines(List<PelmeRiaSmartRoutines> smartRoutines) => throw NoDevice();
        public void WriteTexts(List<string> texts) => throw NoDevice();
        public void SetMacros(List<PelmeRiaMacro> macros) => throw NoDevice();
        public void DisplayText(FentevoDisplayText displayData) => throw NoDevice();
        public void ExecuteFunction(int functionNumber, int attributes, int readerNumber, byte[] data, int adminId) => throw NoDevice();
        public void SetPresentCounter(int count) => throw NoDevice();
        public void SetCounterValue(ushort counterId, int counterValue) => throw NoDevice();
        public void SetEventOffset(int offset) => throw NoDevice();
        /// <summary>
        /// Because Commit throws, no earlier write is ever followed by a commit on this controller.
        /// </summary>
        public void Commit(bool reset, bool silent = false, bool waitForControllerDelay = false) => throw NoDevice();
        public int FindCard(string code) => throw NoDevice();
        public void FirmwareUpload(byte[] newFirmware, TaskProgress? progress = null) => throw NoDevice();
        public void UploadFile(byte[] data, byte table, TaskProgress? progress = null) => throw NoDevice();
        public void WriteData(byte[] data, int address, TaskProgress? progress = null) => throw NoDevice();
        public void SetAntiPassbackStatus(List<string> cards, AntiPassbackStatus status) => throw NoDevice();
        public void SetAlternativeActionState(List<string> cards, bool isAlternativeActionActive) => throw NoDevice();
        public void SetCardValidDate(string card, DateTime date) => throw NoDevice();
        public void BlockUserCards(List<string> cards, bool block, DateTime? validTill = null, bool? isMasterCard = null) => throw NoDevice();
        public bool CopyUserAccess(string srcUserCard, string dstUserCard, string noaUserCard, DateTime? validFrom = null, DateTime? validTo = null, bool? isLost = null) => throw NoDevice();
        public void GetKeyManagerStatus() => throw NoDevice();
        public void ResetScrKeypad(TaskProgress? progress = null) => throw NoDevice();
        public void SetScrKeypad(PelmeRiaScrKeypad keypad, TaskProgress? progress = null) => throw NoDevice();
        /// <summary>
        /// The throw expression ends the method, so the out parameter needs no assignment; the same
        /// holds for WaitForProtocolCardConfiguration.
        /// </summary>
        public PelmeRiaProtocolCardStatus GetProtocolCardData(ulong cardSerial, out PelmeRiaProtocolCardData cardData) => throw NoDevice();
        public PelmeRiaProtocolCardStatus SetProtocolCardData(ulong cardSerial, PelmeRiaProtocolCardData cardData) => throw NoDevice();
        public void ResetProtocolCardKeyChange() => throw NoDevice();
        public void SetProtocolCardKeyChange(bool value) => throw NoDevice();
        public PelmeRiaProtocolCardData RecoverProtocolCard(List<byte[]> keys) => throw NoDevice();
        public void SetProtocolCardKeys(byte[] key3PROCurrent, byte[] key3PROOld, byte[] key3PRODefault, byte[] keyMobile, byte[] keyThirdParty) => throw NoDevice();
        public PelmeRiaProtocolCardStatus SetProtocolCardConfiguration(ulong cardSerial, ushort projectId, ushort doorId, byte[] key) => throw NoDevice();
        public PelmeRiaProtocolCardStatus WaitForProtocolCardConfiguration(ulong cardSerial, ushort projectId, ushort doorId, out uint serialNumber) => throw NoDevice();
        public PelmeRiaProtocolCardStatus SetProtocolCardSystemCardType(ulong cardSerial, ProtocolCardSystemCardType systemCardType) => throw NoDevice();
        /// <summary>
        /// Throws before any progress is reported, so a caller's TaskProgress stays where it was.
        /// </summary>
        public PelmeRiaFingerTemplate EnrollFinger(int userId, int userReferenceId, FingerNames finger, int position, TaskProgress? progress = null) => throw NoDevice();
        public string ReadFingerTemplate(int position, int size) => throw NoDevice();
        public void SaveFingerTemplates(List<PelmeRiaFingerTemplate>? fingerTemplates, TaskProgress? progress = null) => throw NoDevice();
        public void DeleteFingerTemplate(int position) => throw NoDevice();
        public void DeleteAllFingerTemplate() => throw NoDevice();
        public void SetKeyTypes(FentevoData settings) => throw NoDevice();
        public PelmeRiaSensorData GetSensorData(MeasuringQuantities table, int recOffset) => throw NoDevice();
        public FentevoData GetSensorCurrentData() => throw NoDevice();
        public bool SetCommCryptoKey(byte[] key, TaskProgress? progress = null) => throw NoDevice();

        /// <summary>
        /// Empty because no field here holds a disposable resource; it does not call Disconnect, so
        /// State keeps its flags after disposal.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
