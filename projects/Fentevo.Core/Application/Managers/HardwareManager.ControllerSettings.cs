/*
 * Builds the key/value settings package sent to an access controller, picks the fingerprint
 * template format for a place, and keeps per-place licence and user sets for geolocation-based
 * virtual controllers. GetControllerSettings fills one FentevoData in a fixed order: communication
 * values and optional keys, controller defaults, the controller's own parameters, then values
 * derived from what is already in the package, and finally per-reader entries and extender
 * entries. SetupVirtualControllers fills LicensesOnGeoLocations and UsersOnGeoLocations, which the
 * IsLicenseOnGeoLocation and IsUserOnGeoLocation lookups then read. The remaining members answer
 * lookups against the FIFO and extended appliance maps and queue background tasks that send users.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Services;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Fifo;
using PelmeRia;
using PelmeRia.Manager;
using LanneNex;

namespace Fentevo.Application.Managers
{
    public sealed partial class HardwareManager
    {
        /// <summary>
        /// Resolves place to reader to stored template type, falling back to ISO19794_2 whenever
        /// the place, reader or stored entry is missing or the reader type has no finger template.
        /// </summary>
        public FingerTemplateType GetFingerTemplateType(int placeId)
        {
            var place = PlacesRepository.GetPlace(placeId);
            if (place == null)
                return FingerTemplateType.ISO19794_2;

            var reader = HardwareRepository.GetReader(place.ConnectedReader);
            if (reader == null)
                return FingerTemplateType.ISO19794_2;

            switch (reader.Type)
            {
                // Direct RS485 readers take the type stored under their Parent id, while the
                // finger, keypad and UDP cases below look it up under the negated place id.
                case ReaderType.RS485Direct:
                    if (ControllerFingerTemplateTypes.TryGetValue(reader.Parent, out var templateType))
                        return templateType;
                    break;
                case ReaderType.RS485Finger:
                case ReaderType.RS485Keypad:
                case ReaderType.UDPFinger:
                    if (ControllerFingerTemplateTypes.TryGetValue(-place.Id, out var tt2))
                        return tt2;
                    break;
                case ReaderType.IntegratedBLE:
                    // Integrated BLE readers use a stored type only when flagged as finger
                    // readers; otherwise they fall through to the default.
                    if (reader.IsFingerReader && ControllerFingerTemplateTypes.TryGetValue(-place.Id, out var tt3))
                        return tt3;
                    break;
                case ReaderType.FaceReader:
                    return FingerTemplateType.ISO19794_5V1;
                case ReaderType.RS485HID:
                case ReaderType.BleSmartLockHID:
                case ReaderType.Extender5030:
                    break;
            }

            return FingerTemplateType.ISO19794_2;
        }

        /// <summary>
        /// Communication values are added first because the V9 key check reads
        /// LineUseCustomV9CommKey from them, and the later derived steps read CardNumberLength,
        /// Protocol, FlagsChange3ProKeyOnCard and the RTC values after controller parameters have
        /// been added.
        /// </summary>
        public FentevoData GetControllerSettings(Communication communication, Controller controller, List<Reader> readers, bool keys)
        {
            var result = new FentevoData();

            if (communication != null)
            {
                AddCommunicationParameter(result, "Transport", communication.Type.ToString());

                foreach (var parameter in communication.Parameters)
                    AddCommunicationParameter(result, parameter.Keyword, parameter.Value);

                // Key material is added only when the caller asks for it and a communication is
                // given.
                if (keys)
                {
                    result.Add("Key3PROCurrent", key3PROCurrent);
                    result.Add("Key3PROOld", key3PROOld);
                    result.Add("Key3PRODefault", key3PRODefault);
                    result.Add("KeyMobile", keyMobile);
                    if (UseCustomV9CommKey && result.Get("LineUseCustomV9CommKey", true) == "custom")
                    {
                        result.Add("KeyV9Current", keyV9Current);
                        result.Add("KeyV9Old", keyV9Old);
                        result.Add("KeyV9Default", keyV9Default);
                    }

                    result.Add("KeyThirdParty", keyThirdParty);
                }
            }

            AddControllerParameter(result, "ControllerName", controller.ToString());
            AddControllerParameter(result, "ControllerType", controller.Type.ToString());
            AddControllerParameter(result, "CardDataAddress", CodeksConfigManager.MifareClassicOffset.ToString());
            AddControllerParameter(result, "TimeZone", TimeZonesRepository.GetTimeZoneInfo(controller).ToSerializedString());
            // The flag is the lowercase text "true" or "false", and the presence check below
            // compares against that exact text.
            AddControllerParameter(result, "FlagsTACalculation", readers.Any(r => r.isTimeAttendance).ToString().ToLowerInvariant());
            AddControllerParameter(result, "FlagsProtocolReaders", readers.Any(r => r.IsProtocolBus).ToString().ToLowerInvariant());

            if (CodeksConfigManager.ShowPresenceOnController && result.Get("FlagsTACalculation", true) == "true")
            {
                AddControllerParameter(result, "CounterDataShown", "true");
                AddControllerParameter(result, "CurrentInHouseUsers", TAUserStatusRepository.GetCurrentInHouseUsers().ToString());
            }

            // Controller parameters are added after the defaults above, so a keyword here can
            // repeat a key already set.
            foreach (var parameter in controller.Parameters)
                AddControllerParameter(result, parameter.Keyword, parameter.Value);

            var cardLenght = result.Get("CardNumberLength", CodeksConfigManager.CardNumberLength);
            // A missing Protocol counts as DLV36, and DLV36 always forces the three-byte card
            // number length regardless of configuration.
            if(result.Get("Protocol", CommunicationProtocol.DLV36) == CommunicationProtocol.DLV36)
                cardLenght = CardNumberLength.CARD_NUMBER_LEGTH_3;
            AddControllerParameter(result, "CardNumberLength", ((int) cardLenght).ToString("d"));

            // The flag ends up "true" only when the global option is on and the value collected so
            // far is not "false".
            if (CodeksConfigManager.Change3ProKeyOnCard && result.Get("FlagsChange3ProKeyOnCard", true) != "false")
                AddControllerParameter(result, "FlagsChange3ProKeyOnCard", "true");
            else
                AddControllerParameter(result, "FlagsChange3ProKeyOnCard", "false");

            var calibrationDirection = result.Get("RTCCalibrationDirection", RTCCalibrationDirection.Unknown);
            var calibrationDiff = result.Get("RTCCalibrationDiff", 0);

            // A stored difference is turned into the number of seconds between one-step
            // corrections: for a difference of 3, dSec = 86400 / 3 = 28800, which fits in 0xFFFF
            // so the direction is kept. For a difference of 1, dSec = 86400 exceeds 0xFFFF and the
            // direction value is incremented. Differences above 86400 are capped, giving dSec = 1.
            if ((int)calibrationDirection != 255 && calibrationDiff > 0)
            {
                // This is specifically needed for new controllers that use smaller steps, while old use 1.7
                int param = (int)calibrationDirection;
                int dSec = 86400 / Math.Min(calibrationDiff, 86400);
                if (dSec > 0xFFFF) param++;

                AddControllerParameter(result, "RTCCalibrationDirection", param.ToString());
                AddControllerParameter(result, "RTCCalibrationDiff", dSec.ToString());
            }
            else
            {
                // With no usable calibration both values are reset, the difference to
                // ushort.MaxValue.
                AddControllerParameter(result, "RTCCalibrationDirection", ((int)RTCCalibrationDirection.Unknown).ToString());
                AddControllerParameter(result, "RTCCalibrationDiff", ((ushort.MaxValue)).ToString());
            }

            // Single-reader 3PRO controllers get no per-reader or extender entries.
            if (controller.Type == ControllerType.SingleReader3PRO)
                return result;

            // Reader numbers 1 to 16 start free; each configured reader claims its number and the
            // rest are handed to extenders later.
            var availableReaderNumbers = Enumerable.Range(1, 16).ToList();

            // Offline readers are skipped and do not claim their number.
            foreach (var reader in readers.Where(r => r.Type != ReaderType.Offline))
            {
                // Remove reader number from available reader numbers
                availableReaderNumbers.Remove(reader.ReaderNumber);

                var prefix = "Reader" + reader.ReaderNumber;
                var doorprefix = "Door" + reader.ReaderNumber;

                AddReaderParameter(result, prefix + "CardType", reader.CardType.ToString());
                AddReaderParameter(result, prefix + "Tag", reader.Tag.ToString());
                AddReaderParameter(result, prefix + "Parameter", "0");
                AddReaderParameter(result, prefix + "TemplateSearch", reader.IsFingerReader.ToString().ToLowerInvariant());

                foreach (var parameter in reader.Parameters)
                {
                    switch (parameter.Keyword)
                    {
                        // Only the last two bytes of the ANPR address are sent; if the text does
                        // not parse, both are sent as 0 from the zeroed buffer.
                        case "AnprIP":
                            var temp = new byte[4];
                            if (System.Net.IPAddress.TryParse(parameter.Value, out var atemp))
                                temp = atemp.GetAddressBytes();
                            AddReaderParameter(result, prefix + "AnprIP3", temp[2].ToString());
                            AddReaderParameter(result, prefix + "AnprIP4", temp[3].ToString());
                            break;
                        default:
                            AddReaderParameter(result, prefix + parameter.Keyword, parameter.Value);
                            // Door keywords are sent twice, for example keyword DoorA on reader 2
                            // gives Reader2DoorA and Door2DoorA.
                            if (parameter.Keyword.StartsWith("Door")) AddReaderParameter(result, doorprefix + parameter.Keyword, parameter.Value);
                            break;
                    }
                }
            }

            // Add ExtenderReaders for Controller 5030 (only V2 Masters)
            if (controller.Type == ControllerType.Controller5030 && controller.GetParameterValue("Role") == "Master")
            {
                // Each slave takes the lowest free reader number. With readers 1, 2 and 5
                // configured, the first slaves get 3, 4 and 6.
                var slaveControllers = HardwareRepository.GetSmartSlaveControllers(controller);

                foreach (var slaveController in slaveControllers)
                {
                    // When no number is left FirstOrDefault yields 0, Remove(0) fails, and that
                    // slave is skipped without entries.
                    var availableReaderNumber = availableReaderNumbers.FirstOrDefault();
                    if (availableReaderNumbers.Remove(availableReaderNumber))
                    {
                        var prefix = $"Reader{availableReaderNumber}";

                        AddReaderParameter(result, prefix + "CardType", FentevoDevices.GetReaderType(ReaderType.Extender5030).ToString());
                        AddReaderParameter(result, prefix + "Tag", slaveController.GetParameterValue("Address"));

                        // A non-numeric slave address stops the whole build with an
                        // ArgumentException after logging.
                        if (!int.TryParse(slaveController.GetParameterValue("Address"), out var extenderAddress))
                        {
                            log.LogMessage(Message.M4002, "Unable to parse extender address", "", nameof(GetControllerSettings));
                            throw new ArgumentException("Unable to parse address of extender: " + slaveController.Name);
                        }

                        // The key is the master's Parent, the master's Id and the extender
                        // address, and a second slave with the same key aborts the build.
                        if (!SmartExtenderAddress2Id.TryAdd((controller.Parent, controller.Id, extenderAddress), slaveController.Id))
                        {
                            log.LogMessage(Message.M4002, "Unable to add duplicate extender", slaveController.Name, nameof(GetControllerSettings));
                            throw new ArgumentException("Unable to add duplicate extender: " + slaveController.Name);
                        }

                        // A missing or unrecognised Type still leaves the CardType and Tag
                        // entries; only DeviceSubtype is omitted.
                        var v2type = slaveController.GetParameterValue("Type");
                        if (string.IsNullOrEmpty(v2type))
                            continue;

                        if(!Enum.TryParse<SmartDeviceTypes>(v2type, out var deviceType))
                            continue;

                        var idevicetype = (int)deviceType ;
                        AddReaderParameter(result, prefix + "DeviceSubtype", idevicetype.ToString());
                    }
                }
            }


            return result;
        }

        /// <summary>
        /// The three Add helpers differ only in the method name written to the log, so each value
        /// sent is logged with the stage that added it.
        /// </summary>
        private static void AddCommunicationParameter(FentevoData data, string key, string value)
        {
            data.Add(key, value);
            log.LogMessage(Message.M2004, key + " =", value, "AddCommunicationParameter");
        }

        private static void AddControllerParameter(FentevoData data, string key, string value)
        {
            data.Add(key, value);
            log.LogMessage(Message.M2004, key + " =", value, "AddControllerParameter");
        }

        private static void AddReaderParameter(FentevoData data, string key, string value)
        {
            data.Add(key, value);
            log.LogMessage(Message.M2004, key + " =", value, "AddReaderParameter");
        }
        // Setup the VirtualController users / licence validation
        private void SetupVirtualControllers(DateTime now)
        {
            // Both maps are cleared first so that places no longer returned as virtual controllers
            // lose their licence and user entries.
            LicensesOnGeoLocations.Clear();
            UsersOnGeoLocations.Clear();

            var virtualControllers = HardwareRepository.GetVirtualControllers();

            var dataCollector = new HardwareDataCollector();
            // The collector gathers users for all virtual controllers in one pass, and each
            // controller's list is then read from dataCollector.Users by controller.
            dataCollector.CollectHardwareDataForPlaces(virtualControllers, now, true);

            foreach (var controller in virtualControllers)
                SetupVirtualController(controller.Id, dataCollector.Users[controller]);
        }

        /// <summary>
        /// Passes the negated controller id on as the place id.
        /// </summary>
        private TaskState SetupVirtualController(int controllerId, List<CollectedUser> users) =>
            SetupGeoLocation(-controllerId, users);

        private TaskState SetupGeoLocation(int placeId, List<CollectedUser> users)
        {
            // Any negative place id is rejected before the repository is queried.
            if (placeId < 0)
                return new TaskState(TaskProgressStatus.Error, message: "Invalid virtual controller id");
            
            var place = PlacesRepository.GetPlace(placeId);
            if (place == null)
                return new TaskState(TaskProgressStatus.Error, message: "Missing virtual controller place");

            if (!place.EnableGeoLocation)
                return new TaskState(TaskProgressStatus.Error, message: "Disabled virtual controller geolocation");

            // The licence is matched by its serial against the place's configured geolocation
            // licence, taking the first match.
            var license = CodeksConfigManager.allLicenses.FirstOrDefault(ld => ld.serial == place.GeoLocationLicense);
            if (license == null)
                return new TaskState(TaskProgressStatus.Error, message: "Missing virtual controller license");

            if (license.itemsLimit <= 0)
                return new TaskState(TaskProgressStatus.Error, message: "Invalid virtual controller license");

            int allowedUsersCount = int.MaxValue;
            // A licence limit of 1023 or more leaves the user count unbounded.
            if (license.itemsLimit < 1023)
                allowedUsersCount = license.itemsLimit;

            // Only users with a card number count; ids are deduplicated and sorted so the users
            // kept under a limit are always the lowest ids.
            var userIds = users.Where(u => u.User.CardType == UserCardType.CardNumber).Select(u => u.User.Id).Distinct().OrderBy(id => id).ToList();

            // The maps are written before the limit check, so an over-limit place still gets its
            // licence and the truncated user set.
            LicensesOnGeoLocations[place.Id] = license.serial;
            UsersOnGeoLocations[place.Id] = new HashSet<int>(userIds.Take(allowedUsersCount));

            // Progress is the allowed share cast to int; for 50 allowed of 80 users the ratio
            // 0.625 truncates to 0.
            if (userIds.Count > allowedUsersCount)
                return new TaskState(TaskProgressStatus.Error, (int)((float)(allowedUsersCount) / userIds.Count), "Exceeded virtual controller license number of users (" + userIds.Count + '/' + allowedUsersCount + ')');

            // The pending table-send flag is cleared only when all counted users fit in the
            // licence.
            place.VirtualControllerNeedTableSend = false;

            return new TaskState(TaskProgressStatus.Completed, 100, "csm_success");
        }

        public bool IsLicenseOnGeoLocation(int placeId, string license) =>
            LicensesOnGeoLocations.TryGetValue(placeId, out string l) && l == license;

        /// <summary>
        /// Places that were never set up, or that failed before the maps were written, report no
        /// users.
        /// </summary>
        public bool IsUserOnGeoLocation(int placeId, int userId) =>
            UsersOnGeoLocations.TryGetValue(placeId, out var ids) && ids.Contains(userId);

        public bool IsControllerInitialized(Controller controller)
        {
            // The H network controller used for Smart Lock V2 test has no corresponding device
            if (controller.Type == ControllerType.HNetwork600)
                return true;

            // A finger controller also counts as initialised only once its template type has been
            // stored under its controller id.
            if (!FENVIRO.IsControllerConnected(controller.Id))
                return false;

            // Finger controller needs a template type for matching
            return !controller.IsFingerController || ControllerFingerTemplateTypes.ContainsKey(controller.Id);
        }

        public bool IsFifoSlot(int placeId)
        {
            return fifoSlot2Appliance.ContainsKey(placeId);
        }

        /// <summary>
        /// Slot place ids map to an appliance key, which then indexes fifoAppliances; unknown slots
        /// give null.
        /// </summary>
        public FifoApplianceStateHolder GetFifoApplianceBySlotPlaceId(int placeId)
        {
            return fifoSlot2Appliance.ContainsKey(placeId)
                ? fifoAppliances[fifoSlot2Appliance[placeId]]
                : null;
        }

        public bool IsFifoApplianceReader(int placeId)
        {
            // Reader lookups scan every appliance, and the Get variants return the first match or
            // null.
            return fifoAppliances.Values.Any(p => p.ReadersPlaceId == placeId);
        }

        public FifoApplianceStateHolder GetFifoApplianceByReaderPlaceId(int placeId)
        {
            return fifoAppliances.Values.Where(p => p.ReadersPlaceId == placeId).FirstOrDefault();
        }

        public bool IsExtendedKMApplianceReader(int placeId)
        {
            return extendedFunKMAppliances.Values.Any(p => p.ReadersPlaceId == placeId);
        }

        public bool IsExtendedSlot(int placeId)
        {
            return extendedSlot2Appliance.ContainsKey(placeId);
        }

        public FifoApplianceStateHolder GetExtendedKMApplianceByReaderPlaceId(int placeId)
        {
            return extendedFunKMAppliances.Values.Where(p => p.ReadersPlaceId == placeId).FirstOrDefault();
        }

        public FifoApplianceStateHolder GetExtendedKMApplianceBySlotPlaceId(int placeId)
        {
            // Same two-step lookup as the FIFO slots, through extendedSlot2Appliance into
            // extendedFunKMAppliances.
            return extendedSlot2Appliance.ContainsKey(placeId)
                ? extendedFunKMAppliances[extendedSlot2Appliance[placeId]]
                : null;
        }

        /// <summary>
        /// Expects task.State to hold a TaskState, logs its message with the task name and forwards
        /// status, progress and message to the task's progress reporter.
        /// </summary>
        private static async Task ProgressReportTask(BackgroundTask task)
        {
            var state = (TaskState)task.State;
            log.LogMessage(Message.M4002, state.Message, task.Name);
            task.Progress.Report(state.Status, state.Progress, state.Message);
        }


        [Obsolete("Začasna funkcija funkcija s parametri, dokler se vsi klici ne predelajo na klic s SendUsersTaskData")]
        public BackgroundTask StartTask_SendUsersForPlaces(bool reset, bool silent, bool sendKeypads, bool sendAll, List<int> controllerIds, object owner)
        {
            // Packs the separate flags into SendUsersTaskData and delegates to the overload below,
            // so both entry points queue the same work.
            var data = new SendUsersTaskData()
            {
                Reset = reset,
                Silent = silent,
                SendKeypads = sendKeypads,
                SendAllFingers = sendAll,
                ControllerIds = controllerIds,
            };
            return StartTask_SendUsersForPlaces(data, owner);
        }

        public BackgroundTask StartTask_SendUsersForPlaces(SendUsersTaskData data, object owner)
        {
            // The task runs SendUsersForPlaces with the given data and is registered with
            // BackgroundTaskManager before being returned to the caller.
            BackgroundTask task = new(SendUsersForPlaces, data, "Sending users for places", owner);
            BackgroundTaskManager.AddTask(task);
            return task;
        }
    }
}
