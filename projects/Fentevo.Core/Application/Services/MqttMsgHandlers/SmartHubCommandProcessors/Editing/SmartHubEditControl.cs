/*
 * Applies an edit from the mobile side to one smart control and its optional reader. The JSON
 * payload is read into an edit request. Under the write lock and one transaction, the reader row
 * is updated, deleted or added depending on the request. The stored control is then loaded and
 * every editable field is copied onto it from the request before it is saved. Any failure rolls
 * back both the reader change and the control change together. On success, the hardware change
 * date is published.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    [ExcludeFromCodeCoverage]
    public class SmartHubEditControl : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubEditControl));
        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.IN, "");
            PublishProgress(TaskProgressStatus.started, 10, "Smart Hub: Edit control operation started");
            // The payload goes into a stream that is rewound to position 0 so the deserializer
            // reads from the start.
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;
            EditControlRequest? controlRequest;
            try
            {
                // The literal JSON "null" deserializes to null and is reported separately. Parse
                // errors go to the catch below.
                controlRequest = JsonSerializer.Deserialize<EditControlRequest>(stream);
                if (controlRequest == null)
                {
                    PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: No control in request to edit");
                    return;
                }
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.EXCEPTION, "Failed to edit control: " + ex.Message);
                PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: unable to edit control");
                return;
            }

            // The reader change and the control update share one transaction, so an exception in
            // either step undoes both.
            using (LockManager.Locker.WriteLock())
            {
                using (var transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // There are four cases. An existing reader id with reader data updates it.
                        // An existing id without data deletes it. No id with data adds a new one.
                        // No id and no data changes nothing.
                        if (controlRequest.ReaderId > 0)
                        {
                            if (controlRequest.Reader != null)
                            {
                                HardwareRepository.UpdateReader(controlRequest.Reader);
                                // ReaderParameters are written one keyword and value at a time
                                // against the reader's own Id, not ReaderId from the request.
                                foreach (var rp in controlRequest.ReaderParameters)
                                {
                                    HardwareRepository.UpdateReaderParameter(controlRequest.Reader.Id, rp.Keyword, rp.Value);
                                }
                            }
                            else
                            {
                                HardwareRepository.DeleteReader(controlRequest.ReaderId);
                                // The id is cleared so the control saved below no longer points to
                                // the deleted reader.
                                controlRequest.ReaderId = 0;
                            }
                        }
                        else
                        {
                            if (controlRequest.Reader != null)
                            {
                                // The id returned for the new reader is written back into the
                                // request, so the control copy below stores the new reader's id.
                                controlRequest.ReaderId = HardwareRepository.AddReader(controlRequest.Reader, controlRequest.ReaderParameters);
                            }
                        }
                        PublishProgress(TaskProgressStatus.inProgress, 50, "Smart Hub: Editing control " + controlRequest.Name);
                        // The control is loaded by Id and overwritten field by field, not
                        // replaced. A field left out of this list keeps its stored value.
                        var control = SmartDeviceControlRepository.GetSmartControlById(controlRequest.Id);
                        control.Name = controlRequest.Name;
                        control.Type = controlRequest.Type;
                        control.ControllerId = controlRequest.ControllerId;
                        control.PlaceId = controlRequest.PlaceId;
                        control.Reader = controlRequest.Reader;
                        // ReaderId here is the value adjusted above: 0 after a delete, or the new
                        // id after an add.
                        control.ReaderId = controlRequest.ReaderId;
                        control.Disabled = controlRequest.Disabled;
                        control.Hidden = controlRequest.Hidden;
                        control.IsFavorite = controlRequest.IsFavorite;
                        control.ThermostatT0 = controlRequest.ThermostatT0;
                        control.ThermostatT1 = controlRequest.ThermostatT1;
                        control.ThermostatPartyTempTime = controlRequest.ThermostatPartyTempTime;
                        control.ControlTimetables = controlRequest.ControlTimetables;
                        control.ControllerIdB = controlRequest.ControllerIdB;
                        control.ShadesTime = controlRequest.ShadesTime;
                        control.DoorOpenTime = controlRequest.DoorOpenTime;
                        control.PreAlarmTime = controlRequest.PreAlarmTime;
                        control.SelectedDimmerType = controlRequest.SelectedDimmerType;
                        control.DimmerValue = controlRequest.DimmerValue;
                        control.SelectedThermostatType = controlRequest.SelectedThermostatType;
                        // The request's SelectedSensorType is stored in
                        // SelectedTemperatureSensorLocation, and SelectedSensorCondition further
                        // down in SelectedTemperatureSensorCondition.
                        control.SelectedTemperatureSensorLocation = controlRequest.SelectedSensorType;
                        control.IndexFlags = controlRequest.IndexFlags;
                        control.IndexFlagsB = controlRequest.IndexFlagsB;
                        control.NCInput = controlRequest.NCInput;
                        control.MaskedInputs = controlRequest.MaskedInputs;
                        control.SwitchDelay = controlRequest.SwitchDelay;
                        control.ExecuteControl = controlRequest.ExecuteControl;
                        control.ExecuteDelay = controlRequest.ExecuteDelay;
                        control.StartMacro = controlRequest.StartMacro;
                        control.SmartControlIoPlaces = controlRequest.SmartControlIoPlaces;
                        control.ViewObjects = controlRequest.ViewObjects;
                        control.CustomControlIcon = controlRequest.CustomControlIcon;
                        control.ExecuteNotification = controlRequest.ExecuteNotification;
                        control.CameraIPAddress = controlRequest.CameraIPAddress;
                        control.CameraChannel = controlRequest.CameraChannel;
                        control.CameraUsername = controlRequest.CameraUsername;
                        control.CameraPassword = controlRequest.CameraPassword;
                        control.SelectedCameraType = controlRequest.SelectedCameraType;
                        control.SwitchDelaySecond = controlRequest.SwitchDelaySecond;
                        control.ExecuteDelaySecond = controlRequest.ExecuteDelaySecond;
                        control.MaximalDimmerValue = controlRequest.MaximalDimmerValue;
                        control.MinimalDimmerValue = controlRequest.MinimalDimmerValue;
                        control.IsAvailableInAndroidAuto = controlRequest.IsAvailableInAndroidAuto;
                        control.SelectedTemperatureSensorCondition = controlRequest.SelectedSensorCondition;
                        control.ConditionVariable = controlRequest.ConditionVariable;
                        control.SegmentValue1 = controlRequest.SegmentValue1;
                        control.SegmentValue2 = controlRequest.SegmentValue2;
                        control.SegmentValue3 = controlRequest.SegmentValue3;
                        control.IsChartVisible = controlRequest.IsChartVisible;
                        control.VariabeOperation = controlRequest.VariabeOperation;
                        control.PaletteId = controlRequest.PaletteId;
                        control.GroupId = controlRequest.GroupId;
                        control.ContactorType = controlRequest.ContactorType;
                        control.InputExt = controlRequest.InputExt;
                        SmartDeviceControlRepository.Update(control);
                        // Commit happens only after the control update, so the reader change is
                        // saved only together with the control edit.
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.EXCEPTION, "Failed to edit control: " + ex.Message);
                        PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: Failed to edit control");
                        // The fatal status is published before the rollback, and the early return
                        // skips the change-date publish below.
                        transaction.Rollback();
                        return;
                    }
                }
            }
            // Runs outside the lock and transaction, after the commit, so clients are told of the
            // change only once it is stored.
            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            PublishProgress(TaskProgressStatus.completed, 100, "Smart Hub: Edit control completed");
        }
    }
}
