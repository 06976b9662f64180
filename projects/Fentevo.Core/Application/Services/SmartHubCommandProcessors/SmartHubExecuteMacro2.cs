/*
 * Runs a Macro2 on hardware for a smart-hub MQTT request, then republishes all device statuses at
 * timed points afterwards. The payload is deserialized to ExecuteMacro2Request, and operation
 * statuses 0, 1 and 2 are published as each step passes: parsed, controller found, macro executed.
 * After execution the code waits for a time taken from the SmartDeviceControl, chosen by its type.
 * For routines it then walks every routine control in Id order and refreshes statuses around each
 * control's delay and run time. Every wait derived from a setting is the setting × 100 + 100 ms.
 */
using System.Text.Json;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Models.Cloud;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Utils;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using Fentevo.Rest.Services;
using Fentevo.Application.Managers;
using Fentevo.Domain.Shared;
using Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors;
using System.Threading.Channels;
using System;
using Org.BouncyCastle.Tls;
using LogMessageType = Fentevo.FentevoLib.Logger.Message;

namespace Fentevo.Application.Services.SmartHubCommandProcessors;

// Zagon makra na strojni
public class SmartHubExecuteMacro2 : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
{
    /// <summary>
    /// Logger for this type; every step below writes Info entries through it.
    /// </summary>
    private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubExecuteMacro2));
     public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
     {
        // Init receives the handler parameters and key before the inherited request member is read
        // on the following lines.
        Init(handlerParams, usersPublicKey);
        this.log.LogMessage(LogMessageType.Info, "IN", "", "ProcessCommandAsync", null, -1);
        this.log.LogMessage(LogMessageType.Info, "ProcessCommandAsync started in SmartHubExecuteMacro2", "", "ProcessCommandAsync", null, 1);
        // A payload of JSON null leads to the early return below, and in that case no status at
        // all is published.
        var execRequest = JsonSerializer.Deserialize<ExecuteMacro2Request>(request.Payload);
        if (execRequest == null)
        {
            this.log.LogMessage(LogMessageType.Info, "Deserialize failed in SmartHubExecuteMacro2", "", "ProcessCommandAsync", null, 1);
            return;
        }
        this.log.LogMessage(LogMessageType.Info, "IN", "", "ProcessCommandAsync", null, -1);
        // Status 0 is sent as soon as the request is parsed, before the controller lookup.
        await SmartDeviceStatusPublisher.PublishOperationStatus(execRequest.SmartDeviceControlId, 0, usersPublicKey, handlerParams);
        if (execRequest.TraceMessage != null)
        {
            // Optional trace entry recorded with caller type MQTT; it does not change what runs
            // next.
            TraceRepository.CreateTrace(0, 0, ServiceCallerTypes.MQTT, execRequest.TraceMessage.ServiceId, execRequest.TraceMessage.Action, typeof(SmartDeviceControl), 0, execRequest.TraceMessage.Message, ServiceTraceTypes.Information);
        }
        // An unknown controller ends processing in the else branch, after only status 0 has been
        // sent.
        Controller controller = HardwareRepository.GetControllerById(execRequest.ControllerId);
        if (controller != null)
        {
            this.log.LogMessage(LogMessageType.Info, "Controller found in SmartHubExecuteMacro2", "", "ProcessCommandAsync", null, 1);
            await SmartDeviceStatusPublisher.PublishOperationStatus(execRequest.SmartDeviceControlId, 1, usersPublicKey, handlerParams);
            try
            {
                // The macro is sent to the controller's smart master controller, not to the
                // requested controller id itself.
                int MasterControllerId = HardwareRepository.GetSmartMasterControllerId(execRequest.ControllerId);
                await HardwareManager.Instance.ExecuteMacro2Async(MasterControllerId, execRequest.Macro2Id);
                this.log.LogMessage(LogMessageType.Info, "Command executed in SmartHubExecuteMacro2", "", "ProcessCommandAsync", null, 1);
            }
            catch (Exception ex)
            {
                // On failure, status 2 is never published and no status refresh follows.
                this.log.LogMessage(LogMessageType.Info, "Failed to ExecuteMacro2Async: " + ex.Message, "", "Publish", null, 1);
                return;
            }
            await SmartDeviceStatusPublisher.PublishOperationStatus(execRequest.SmartDeviceControlId, 2, usersPublicKey, handlerParams); // interni - koncano izvajanje ukaza na Jantarju
            // Short pause after execution, before the first full status refresh.
            await Task.Delay(100);

            this.log.LogMessage(LogMessageType.Info, "Publishing statuses in SmartHubExecuteMacro2", "", "ProcessCommandAsync", null, 1);
            SmartDeviceStatusPublisher statusPublisher = new SmartDeviceStatusPublisher();
            await statusPublisher.PublishAll(false);
            // Follow-up wait chosen by control type. It stays 0 for other types or for
            // non-positive settings. Example: DoorOpenTime 5 gives 5 × 100 + 100 = 600 ms.
            int delayAction = 0;
            // A SmartDeviceControlId of 0 or less skips every follow-up wait and refresh.
            if (execRequest.SmartDeviceControlId > 0)
            {
                SmartDeviceControl smartDeviceControl = SmartDeviceControlRepository.GetSmartControlById(execRequest.SmartDeviceControlId);
                if (smartDeviceControl != null)
                {
                    if (smartDeviceControl.Type == SmartHouseControlTypes.Door)
                    {
                        if (smartDeviceControl.DoorOpenTime > 0)
                        {
                            delayAction = smartDeviceControl.DoorOpenTime * 100 + 100;
                        }
                    }
                    else if (smartDeviceControl.Type == SmartHouseControlTypes.Requirement)
                    {
                        if (smartDeviceControl.ExecuteDelay > 0)
                        {
                            delayAction = smartDeviceControl.ExecuteDelay * 100 + 100;
                        }
                    }
                    else if (smartDeviceControl.Type == SmartHouseControlTypes.Shutter)
                    {
                        if (smartDeviceControl.ShadesTime > 0)
                        {
                            delayAction = smartDeviceControl.ShadesTime * 100 + 100;
                        }
                    }

                    // Only a positive wait adds the extra delayed refresh.
                    if (delayAction > 0)
                    {
                        // izvedi se ponovni FENVIRO request po delayu makra
                        await Task.Delay(delayAction);
                        await statusPublisher.PublishAll(false);
                    }
                    // Entered for Routine controls and for any control with a positive
                    // ExecuteControl. In both cases ExecuteControl is used as the routine id.
                    if (smartDeviceControl.Type == SmartHouseControlTypes.Routine || smartDeviceControl.ExecuteControl > 0)
                    {
                        // Routine zajame vse kontrole v rutini
                        SmartRoutine smartRoutine = FentevoObjectCollection<SmartRoutine>.Get(smartDeviceControl.ExecuteControl);
                        if (smartRoutine != null) // SmartRoutine exists
                        {
                            var existingRoutineControls = SmartRoutineControlRepository.AllByRoutineId(smartRoutine.Id);
                            if (existingRoutineControls.Count > 0)
                            {
                                // Controls run in ascending Id order. Each one costs 200 ms, then
                                // its Delay wait, then its Time wait, with a status refresh after
                                // each wait. Example: Delay 3 and Time 10 give 200, 400 and 1100
                                // ms, about 1.7 s per control.
                                foreach (SmartRoutineControl smartRoutineControl in existingRoutineControls.OrderBy(sr => sr.Id))
                                {
                                    // izracunaj delay pred izvajanjem sr.kontrole
                                    delayAction = 0;
                                    if (smartRoutineControl.Delay > 0)
                                    {
                                        delayAction = smartRoutineControl.Delay * 100 + 100;
                                    }

                                    await Task.Delay(200);
                                    await statusPublisher.PublishAll(false);
                                    if (delayAction > 0)
                                    {
                                        // izvedi se ponovni FENVIRO request po delayu makra
                                        await Task.Delay(delayAction);
                                        await statusPublisher.PublishAll(false);
                                    }

                                    // izracunaj cakanje po sr.kontroli
                                    delayAction = 0;
                                    if (smartRoutineControl.Time > 0)
                                    {
                                        delayAction = smartRoutineControl.Time * 100 + 100;
                                    }

                                    // When Time is 0 this delay is zero, so the refresh follows at
                                    // once.
                                    await Task.Delay(delayAction);
                                    await statusPublisher.PublishAll(false);
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            this.log.LogMessage(LogMessageType.Info, "Failed to found controller in SmartHubExecuteMacro2", "", "ProcessCommandAsync", null, 1);
            return;
        }
    }
}
