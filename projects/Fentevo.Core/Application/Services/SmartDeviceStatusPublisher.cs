/*
 * Polls every V9 controller on every communication line for smart-house statuses. Depending on the
 * caller's flag, it then either pushes the results to each active MQTT session or stores the
 * sensor readings. PublishAll builds one GetSmartHouseStatuses operation per controller, queues it
 * on the hardware manager and attaches Publish or SaveSensorData as its completion handler.
 * Disconnected controllers are not queued; they are handed straight to Publish and reported as
 * unreachable. A static two-slot semaphore limits how many PublishAll rounds overlap across all
 * instances, while the static helpers send dimmer values or a single operation status to one
 * client topic.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners;
using Fentevo.Models;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using PelmeRia;
using PelmeRia.Controllers.V9;
using PelmeRia.FENVIRO.Operations;
using PelmeRia.Manager;
using Fentevo.Application.Repositories;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Services
{
    /// <summary>
    /// Instances share the static semaphore and status dictionary below, so their limits and
    /// contents apply process-wide rather than per object.
    /// </summary>
    public class SmartDeviceStatusPublisher
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartDeviceStatusPublisher));

        /// <summary>
        /// Shared by every instance; within this class it is only ever emptied, through
        /// ClearPublishedStatuses.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> currentPublishedStatuses = new();
        /// <summary>
        /// Being static, the limit of two concurrent PublishAll rounds holds across all publisher
        /// instances; a third caller gives up after the 100 ms wait below.
        /// </summary>
        private static readonly SemaphoreSlim _semaphoreSlimPublishData = new SemaphoreSlim(2, 2);

        /// <summary>
        /// Do NOT await - should run in "background"
        /// </summary>
        public async Task PublishAll(bool saveTemperature = false)
        {
            // With the MQTT listener disabled, nothing is queued at all, so sensor saving through
            // saveTemperature is skipped as well as publishing.
            if (!CodeksConfigManager.isMqttListenerEnabled)
                return;

            // Wait(100) blocks the calling thread synchronously, before any await. On timeout the
            // round is dropped rather than queued, and because no slot was taken, the return
            // happens outside the try and no Release is owed.
            if (!_semaphoreSlimPublishData.Wait(100))
            {
                log.LogMessage(Message.wibCustomInformation, "Publishing statuses skipped, 100ms waiting line", "", "ProcessCommandAsync", null, 1);
                return;
            }
            // The slot is released only after every queued operation's wait has finished, so one
            // round holds a slot as long as its slowest controller.
            try
            {
                // The whole polling loop runs on a pool thread, and the awaited result keeps the
                // semaphore held until it ends.
                var t = Task.Run(async () =>
                {
                    var tasks = new List<Task>();
                    var commLines = HardwareManager.Instance.FENVIRO.GetCommLines();
                    // Only V9 controllers are polled, on whichever line holds them.
                    foreach (var commLine in commLines)
                    {
                        var controllers = commLine.GetControllers();
                        foreach (var controller in controllers.Where(c => c is FentevoV9Controller))
                        {
                            var operation = new GetSmartHouseStatuses(commLine.Id, controller.Address);
                            // A disconnected controller's operation is never queued and never
                            // completes, so PublishAsync reports it with CommunicationStatus
                            // false. This also happens when saveTemperature is set, so such a
                            // controller is published, not saved.
                            if (!controller.DeviceStatus.IsConnected)
                            {    // Controller is not connected
                                Publish(this, operation);
                                continue;
                            }

                            // A connected controller with no discovery mapping, or whose
                            // discovered type is not a smart-house controller, is skipped with
                            // nothing published.
                            var discoveryController = controller.ToDiscovery();
                            if (discoveryController == null) continue;
                            if (!FentevoDevices.IsSmartHouseController(discoveryController.Type)) continue;
                            // The handler chosen here decides the round's outcome: each operation
                            // either stores readings or publishes to the cloud, never both.
                            if (saveTemperature)
                                operation.OnOperationDone += SaveSensorData;
                            else
                                operation.OnOperationDone += Publish;
                            // The handler is attached before the operation is queued, so it is in
                            // place by the time the operation can run.
                            HardwareManager.Instance.FENVIRO.AddOperation(controller.Id, operation);
                            // Each wait task, given 3000 as its limit, is collected so that
                            // WhenAll below keeps the round open until all of them finish.
                            var task = operation.Wait(3000);
                            tasks.Add(task);
                        }
                    }

                    // When no line has a V9 controller, the list is empty and WhenAll completes at
                    // once.
                    await Task.WhenAll(tasks);
                });

                await t;
            }
            finally
            {
                _semaphoreSlimPublishData.Release();
            }
        }

        /// <summary>
        /// Completion handler for publish mode. Whatever the operation's state, the work goes to
        /// PublishAsync on a pool thread without being awaited, so the caller raising the event is
        /// not held up; errors are caught and logged inside PublishAsync.
        /// </summary>
        private void Publish(object? sender, FentevoOperationBase operationBase)
        {
            if (operationBase.IsCompleted)
                _ = Task.Run(async () => await PublishAsync(sender!, operationBase));
            else if (!operationBase.IsCompleted)
                _ = Task.Run(async () => await PublishAsync(sender!, operationBase));
        }

        /// <summary>
        /// Completion handler for save mode. An operation that did not complete stores nothing.
        /// </summary>
        private void SaveSensorData(object? sender, FentevoOperationBase operationBase)
        {
            if (!operationBase.IsCompleted) return;

            try
            {
                var message = "SaveSensorData";
                if (sender != null)
                    message += " - sender: " + sender.ToString();
                log.LogMessage(Message.wibFunctionStart, "IN", "", message, null, 10);

                // The cast relies on PublishAll only ever attaching this handler to
                // GetSmartHouseStatuses operations; any other type throws and is logged by the
                // catch below.
                var operation = (GetSmartHouseStatuses)operationBase;

                foreach (var controllerStatus in operation.SmartHouseStatuses)
                {
                    if (!controllerStatus.StatusesReadSuccessful) continue;
                    controllerStatus.CommunicationLineId = operation.CommLineId;

                    // A status at the polled controller's own address gets that controller's id.
                    // Any other address belongs to an extender, whose id is looked up from the
                    // line id, the parent controller id and the status address.
                    if (operation.ControllerAddress == controllerStatus.ControllerAddress)
                        controllerStatus.ControllerId = operationBase.ControllerId;
                    else
                        controllerStatus.ControllerId = HardwareManager.Instance.GetExtenderId(operation.CommLineId, operationBase.ControllerId, controllerStatus.ControllerAddress);

                    controllerStatus.CommunicationLineId = operation.CommLineId;

                    // Each quantity is stored only when it is strictly positive, so a reading of 0
                    // or below is treated as not measured and is never saved.
                    if (controllerStatus.TemperatureMeasured > 0) SaveSensorDataToDatabase(controllerStatus.ControllerId, controllerStatus.TemperatureMeasured, controllerStatus.TimeStamp,
                        SensorTypes.SmartHouseDeviceTemperature);
                    if (controllerStatus.Humidity > 0) SaveSensorDataToDatabase(controllerStatus.ControllerId, controllerStatus.Humidity, controllerStatus.TimeStamp, SensorTypes.SmartHouseDeviceHumidity);
                    if (controllerStatus.LightMeasured > 0) SaveSensorDataToDatabase(controllerStatus.ControllerId, controllerStatus.LightMeasured, controllerStatus.TimeStamp, SensorTypes.SmartHouseDeviceIlluminance);
                    if (controllerStatus.LevelMeasured > 0) SaveSensorDataToDatabase(controllerStatus.ControllerId, controllerStatus.LevelMeasured, controllerStatus.TimeStamp, SensorTypes.SmartHouseDeviceWaterLevel);
                }
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.wibCustomError, $"Failed to save sensor data in Fentevo operation: {ex.Message}", "", "Publish", null, 1);
            }
        }

        /// <summary>
        /// Builds and sends one payload per operation. An incomplete operation becomes a single
        /// status with CommunicationStatus false and the operation's own line, address and
        /// controller id. A completed one contributes every successfully read status, marked as
        /// communicating, plus the distinct positive routine ids. For example, routines 3, 3, 0 and
        /// 7 give ActiveRoutinesIds [3, 7].
        /// </summary>
        private async Task PublishAsync(object? sender, FentevoOperationBase operationBase)
        {
            try
            {
                var message = "Publish";
                if (sender != null)
                    message += " - sender: " + sender.ToString();
                log.LogMessage(Message.wibFunctionStart, "IN", "", message, null, 10);

                var operation = (GetSmartHouseStatuses)operationBase;
                var activeRoutinesIds = new List<int>();
                var allControllerStatuses = new List<SmartHouseDeviceStatus>();

                if (!operation.IsCompleted)
                {
                    var status = new SmartHouseDeviceStatus
                    {
                        CommunicationLineId = operation.CommLineId,
                        ControllerAddress = (int)operation.ControllerAddress,
                        ControllerId = operationBase.ControllerId,
                        CommunicationStatus = false,
                        StatusesReadSuccessful = false
                    };

                    allControllerStatuses.Add(status);
                }
                else
                {
                    // If every read failed, the status list stays empty, but the message is still
                    // sent to every session.
                    foreach (var controllerStatus in operation.SmartHouseStatuses)
                    {
                        if (!controllerStatus.StatusesReadSuccessful) continue;
                        controllerStatus.CommunicationStatus = true;
                        if (controllerStatus.ActiveRoutine > 0)
                        {
                            if (!activeRoutinesIds.Contains(controllerStatus.ActiveRoutine))
                            {
                                activeRoutinesIds.Add(controllerStatus.ActiveRoutine);
                            }
                        }
                        controllerStatus.CommunicationLineId = operation.CommLineId;

                        if (operation.ControllerAddress == controllerStatus.ControllerAddress)
                            controllerStatus.ControllerId = operationBase.ControllerId;
                        else
                            controllerStatus.ControllerId = HardwareManager.Instance.GetExtenderId(operation.CommLineId, operationBase.ControllerId, controllerStatus.ControllerAddress);

                        controllerStatus.CommunicationLineId = operation.CommLineId;
                        allControllerStatuses.Add(controllerStatus);
                    }
                }

                var downloadedSmartHouseDeviceStatusRequest = new DownloadedSmartHouseDeviceStatusRequest
                {
                    AllControllerStatuses = allControllerStatuses,
                    ActiveRoutinesIds = activeRoutinesIds
                };

                // The payload is serialized once and reused for every session.
                var payloadData = JsonSerializer.Serialize(downloadedSmartHouseDeviceStatusRequest);

                // Sessions are published to one after another, each on a topic built from the
                // user's external id and with that session's RSA helper. The catch is outside the
                // loop, so a failure on one session leaves the remaining sessions without the
                // message.
                var session = SessionManager.UniqueActiveMqttSessions;
                foreach (var s in session)
                {
                    var cloudRequestAll = new CloudRequest
                    {
                        MessageType = CloudMessageTypes.DownloadedSmartHouseDeviceData,
                        Payload = payloadData,
                    };

                    await MqttListener.Instance.PublishAsync($"/app/{s.User.ExternalId}", cloudRequestAll, s.UsersRsa);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and never rethrown, since Publish starts this method without
                // awaiting it.
                log.LogMessage(Message.wibCustomError, $"Failed to publish status in Fentevo operation: {ex.Message}", "", "Publish", null, 1);
            }
        }

        /// <summary>
        /// Empties the dictionary shared by every instance.
        /// </summary>
        public static void ClearPublishedStatuses()
        {
            currentPublishedStatuses.Clear();
        }

        /// <summary>
        /// Saves temperature, humidity, illuminance and water level data from GetSmartHouseStatues operation
        /// </summary>
        public static void SaveSensorDataToDatabase(int controllerId, double value, DateTime timestamp, SensorTypes sensorTypeControl)
        {
            // Only TemperatureSensor controls on the given controller are considered, even for
            // humidity, illuminance and water level. The stored quantity is chosen from each
            // control's SelectedTemperatureSensorLocation instead.
            var smartControls = Fentevo.DomainMapper.FentevoObjectCollection<SmartDeviceControl>.GetAll().Where(sdc => sdc.ControllerId == controllerId && sdc.Type == SmartHouseControlTypes.TemperatureSensor).ToList();

            foreach (SmartDeviceControl sdc in smartControls)
            {
                // A reading reaches only the controls whose selected location matches its sensor
                // type. For example, a humidity value goes to controls set to
                // SmartHouseDeviceHumidity and is stored as MeasuringQuantities.Humidity.
                if (sdc.SelectedTemperatureSensorLocation == sensorTypeControl)
                {
                    // Temperature is the default for any matching location that is not one of the
                    // three checked below.
                    MeasuringQuantities MqType = MeasuringQuantities.Temperature;

                    if (sdc.SelectedTemperatureSensorLocation == SensorTypes.SmartHouseDeviceHumidity)
                        MqType = MeasuringQuantities.Humidity;

                    if (sdc.SelectedTemperatureSensorLocation == SensorTypes.SmartHouseDeviceWaterLevel)
                        MqType = MeasuringQuantities.SmartHouseWaterLevel;

                    if (sdc.SelectedTemperatureSensorLocation == SensorTypes.SmartHouseDeviceIlluminance)
                        MqType = MeasuringQuantities.SmartHouseIlluminance;

                    // The double is narrowed to float, and the measurement is stored against the
                    // control's place and condition variable.
                    SensorDataRepository.SaveMeasurement(MqType, timestamp, Convert.ToSingle(value), sdc.PlaceId, sdc.ConditionVariable);
                }
            }
        }

        /// <summary>
        /// Sends the stored dimmer value of every Dimmer, ColorLED and ColorLEDPWM control to a
        /// single client topic. Nothing is sent when there are no controls at all; if controls
        /// exist but none are of these types, an empty list is still sent.
        /// </summary>
        public static async Task PublishDimmerValues(RSAHelper usersPublicKey, MqttMsgHandlerParameters handlerParams)
        {
            var smartControls = SmartDeviceControlRepository.GetAll();

            if (smartControls.Count > 0)
            {
                var statuses = new DownloadedSmartHouseDeviceDimmersRequest();

                foreach (var smartDeviceControl in smartControls)
                {
                    // Check if it's a dimmer or color LED with PWM
                    if (smartDeviceControl.Type == SmartHouseControlTypes.Dimmer ||
                        smartDeviceControl.Type == SmartHouseControlTypes.ColorLED ||
                        smartDeviceControl.Type == SmartHouseControlTypes.ColorLEDPWM)
                    {
                        // Every entry, color LEDs included, is tagged SetDimmer.
                        var status = new SmartHouseDimmerStatus
                        {
                            Id = smartDeviceControl.Id,
                            DimmerValue = smartDeviceControl.DimmerValue,
                            ActionType = MacroActionTypes.SetDimmer
                        };

                        statuses.AllDimmerStatuses.Add(status);
                    }
                }

                var payloadData = JsonSerializer.Serialize(statuses);
                var cloudRequestAll = new CloudRequest()
                {
                    MessageType = CloudMessageTypes.DownloadedSmartHouseDeviceDimmerData,
                    Payload = payloadData,
                };

                await MqttListener.Instance.PublishAsync($"/app/{handlerParams.MqttClientId}", cloudRequestAll,
                    usersPublicKey);
            }
        }

        /// <summary>
        /// Sends one control's status code to the requesting client's topic only, not to every
        /// active session.
        /// </summary>
        public static async Task PublishOperationStatus(int SmartDeviceControlId, int Status, RSAHelper usersPublicKey, MqttMsgHandlerParameters handlerParams)
        {
            var statuses = new SmartHouseOperationStatusRequest()
            {
                SmartDeviceControlId = SmartDeviceControlId,
                Status = Status,
            };

            var payloadData = JsonSerializer.Serialize(statuses);
            var cloudRequest = new CloudRequest()
            {
                MessageType = CloudMessageTypes.SmartHouseOperationStatus,
                Payload = payloadData,
            };

            await MqttListener.Instance.PublishAsync($"/app/{handlerParams.MqttClientId}", cloudRequest, usersPublicKey);
        }
    }
}
