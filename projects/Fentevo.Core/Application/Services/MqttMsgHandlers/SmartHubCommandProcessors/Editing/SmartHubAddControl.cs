/*
 * Handles a Smart Hub request to add one control: it parses the request payload as an
 * AddControlRequest, stores an optional reader and then the control, and reports each stage
 * through PublishProgress. Parsing happens before any lock is taken. Both inserts run under the
 * shared write lock and inside one database transaction, which is committed or rolled back as a
 * unit. Only a successful commit leads to the MQTT hardware-change announcement and the Completed
 * status. Every failure path publishes Failed at 100 percent and returns without throwing.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubAddControl : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubAddControl), "");

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.LOG_INFO, "IN");

            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Add control operation started");

            // The payload text is copied into a MemoryStream and rewound so the stream overload of
            // JsonSerializer reads it from the start. With a null request or payload nothing is
            // written, the stream stays empty, and Deserialize throws, which ends in the catch
            // below.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;

            AddControlRequest controlRequest;
            try
            {
                controlRequest = JsonSerializer.Deserialize<AddControlRequest>(stream);
                // A payload that is the JSON literal null deserializes to null instead of
                // throwing, so it needs its own failure branch.
                if (controlRequest == null)
                {
                    PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: No control in request to add");
                    return;
                }
            }
            catch (Exception ex)
            {
                // A parse failure ends the command before the database is touched, so there is
                // nothing to roll back here.
                log.LogMessage(Message.LOG_INFO, $"Failed to add control: {ex.Message}");
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to add control");
                return;
            }

            // The write lock is taken before the transaction begins and released only after it has
            // been committed or rolled back, so both inserts happen while the lock is held.
            using (LockManager.Locker.WriteLock())
            {
                using (var transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // When the request carries a reader, it is stored first and the returned
                        // id replaces any ReaderId sent in the request. This way the control built
                        // below refers to the newly stored reader.
                        if (controlRequest.Reader is not null)
                        {
                            controlRequest.ReaderId = HardwareRepository.AddReader(controlRequest.Reader, controlRequest.ReaderParameters);
                        }

                        PublishProgress(TaskProgressStatus.InProgress, 50, $"Smart Hub: Adding control {controlRequest.Name}");
                        // Copies the request field by field. Two names differ: SelectedSensorType
                        // goes to SelectedTemperatureSensorLocation and SelectedSensorCondition
                        // goes to SelectedTemperatureSensorCondition. A field added to
                        // AddControlRequest is not stored unless it is also added here.
                        SmartDeviceControl control = new SmartDeviceControl
                        {
                            Name = controlRequest.Name,
                            Type = controlRequest.Type,
                            ControllerId = controlRequest.ControllerId,
                            PlaceId = controlRequest.PlaceId,
                            Reader = controlRequest.Reader,
                            ReaderId = controlRequest.ReaderId,
                            Disabled = controlRequest.Disabled,
                            Hidden = controlRequest.Hidden,
                            IsFavorite = controlRequest.IsFavorite,
                            ThermostatT0 = controlRequest.ThermostatT0,
                            ThermostatT1 = controlRequest.ThermostatT1,
                            ThermostatPartyTempTime = controlRequest.ThermostatPartyTempTime,
                            Macro2s = controlRequest.Macro2s,
                            ControlTimetables = controlRequest.ControlTimetables,
                            ControllerIdB = controlRequest.ControllerIdB,
                            ShadesTime = controlRequest.ShadesTime,
                            DoorOpenTime = controlRequest.DoorOpenTime,
                            PreAlarmTime = controlRequest.PreAlarmTime,
                            SelectedDimmerType = controlRequest.SelectedDimmerType,
                            DimmerValue = controlRequest.DimmerValue,
                            SelectedThermostatType = controlRequest.SelectedThermostatType,
                            SelectedTemperatureSensorLocation = controlRequest.SelectedSensorType,
                            IndexFlags = controlRequest.IndexFlags,
                            IndexFlagsB = controlRequest.IndexFlagsB,
                            NCInput = controlRequest.NCInput,
                            MaskedInputs = controlRequest.MaskedInputs,
                            SwitchDelay = controlRequest.SwitchDelay,
                            ExecuteControl = controlRequest.ExecuteControl,
                            ExecuteDelay = controlRequest.ExecuteDelay,
                            StartMacro = controlRequest.StartMacro,
                            SmartControlIoPlaces = controlRequest.SmartControlIoPlaces,
                            ViewObjects = controlRequest.ViewObjects,
                            CustomControlIcon = controlRequest.CustomControlIcon,
                            ExecuteNotification = controlRequest.ExecuteNotification,
                            CameraIPAddress = controlRequest.CameraIPAddress,
                            CameraChannel = controlRequest.CameraChannel,
                            CameraUsername = controlRequest.CameraUsername,
                            CameraPassword = controlRequest.CameraPassword,
                            SelectedCameraType = controlRequest.SelectedCameraType,
                            SwitchDelaySecond = controlRequest.SwitchDelaySecond,
                            ExecuteDelaySecond = controlRequest.ExecuteDelaySecond,
                            MaximalDimmerValue = controlRequest.MaximalDimmerValue,
                            MinimalDimmerValue = controlRequest.MinimalDimmerValue,
                            Position = controlRequest.Position,
                            IsAvailableInAndroidAuto = controlRequest.IsAvailableInAndroidAuto,
                            SelectedTemperatureSensorCondition = controlRequest.SelectedSensorCondition,
                            ConditionVariable = controlRequest.ConditionVariable,
                            SegmentValue1 = controlRequest.SegmentValue1,
                            SegmentValue2 = controlRequest.SegmentValue2,
                            SegmentValue3 = controlRequest.SegmentValue3,
                            IsChartVisible = controlRequest.IsChartVisible,
                            VariabeOperation = controlRequest.VariabeOperation,
                            PaletteId = controlRequest.PaletteId,
                            GroupId = controlRequest.GroupId,
                            ContactorType = controlRequest.ContactorType,
                            InputExt = controlRequest.InputExt

                        };

                        int smartDeviceControlId = SmartDeviceControlRepository.Add(control);
                        // Commit follows both inserts, so an exception from either one reaches the
                        // rollback below instead.
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // On failure the transaction is rolled back and the method returns before
                        // the hardware change date is published or Completed is sent.
                        log.LogMessage(Message.LOG_INFO, $"Failed to add control: {ex.Message}");
                        PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to add control");
                        transaction.Rollback();
                        return;
                    }
                }
            }
            // This runs only after a successful commit and after the lock has been released. It
            // announces the hardware change before the final Completed status.
            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Add control completed");
        }
    }
}
