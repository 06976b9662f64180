/*
 * Stores a pause or pulse timer value on a smart device control and echoes it back to the
 * requesting app. ChangeMacro2Field chooses the target. SwitchDelay writes SwitchDelay and replies
 * with ActionType DelayMs; any other value writes ExecuteDelay and replies with PulseMs. Example:
 * SwitchDelay with PausePulseTimer 500 sets SwitchDelay to 500 and sends DimmerValue 500 with
 * DelayMs. The save runs in a write-locked transaction without moving the hardware change marker.
 * The reply goes out as a DimmerStatuses message on the client's app topic.
 */
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLibEX;
using Fentevo.FentevoLib.Definitions;
using PelmeRia;
using Fentevo.Application.Managers;
using Fentevo.Listeners;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing;

public class SmartHubEditSmartDevicePausePulseTimerChange : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
{

    IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubEditSmartDevicePausePulseTimerChange), "");

    public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
        Init(handlerParams, usersPublicKey);
        log.LogMessage(Message.Custom520, "IN");

        PublishProgress(TaskProgressStatus.InProgress, 10, "Smart Hub: Modifying control attributes started");

        // Malformed JSON throws outside the try. A JSON null is caught by the check below.
        var editPausePulseTimerRequest = JsonSerializer.Deserialize<EditPausePulseTimerRequest>(handlerParams.Request.Payload);
        if (editPausePulseTimerRequest == null)
        {
            log.LogMessage(Message.Custom502, "Unexpected error: editPausePulseTimerRequest is null");
            PublishProgress(TaskProgressStatus.Failed, 100, "Unexpected error: editPausePulseTimerRequest is null");
            return;
        }
        PublishProgress(TaskProgressStatus.InProgress, 20, $"Smart Hub: Modifying control attribute");

        using (LockManager.Locker.WriteLock())
        using (var transaction = DBManager.dbHelper.BeginTransaction())
        {
            try
            {
                var smartDeviceControl = SmartDeviceControlRepository.GetSmartControlById(editPausePulseTimerRequest.Id);

                // Only SwitchDelay picks the first branch, and every other field value falls
                // through to ExecuteDelay.
                if (editPausePulseTimerRequest.ChangeMacro2Field == ChangeMacro2Fields.SwitchDelay)
                {
                    // The same int cast of PausePulseTimer is used for both the stored value and
                    // the reply, so the two always agree.
                    smartDeviceControl.SwitchDelay = (int)editPausePulseTimerRequest.PausePulseTimer;
                }
                else
                {
                    smartDeviceControl.ExecuteDelay = (int)editPausePulseTimerRequest.PausePulseTimer;
                }

                FentevoObjectCollection<Fentevo.Domain.SmartDeviceControl>.Save(smartDeviceControl);

                // Commit comes right after the save. A failure in the lookup or save rolls back
                // and returns before any reply is built.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.Custom520, "Failed to modify control attribute: " + ex.Message, "", nameof(ProcessCommandAsync), null, 1);
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to modify control attribute");

                transaction.Rollback();
                return;
            }
        }

        // The reply branches on ChangeMacro2Field exactly as the save did, so the ActionType names
        // the field that was actually changed.
        var response = new DownloadedSmartHouseDeviceDimmersRequest();
        if (editPausePulseTimerRequest.ChangeMacro2Field == ChangeMacro2Fields.SwitchDelay)
        {
            response.AllDimmerStatuses.Add(new SmartHouseDimmerStatus() { Id = editPausePulseTimerRequest.Id, DimmerValue = (int)editPausePulseTimerRequest.PausePulseTimer, ActionType = MacroActionTypes.DelayMs });
        }
        else
        {
            response.AllDimmerStatuses.Add(new SmartHouseDimmerStatus() { Id = editPausePulseTimerRequest.Id, DimmerValue = (int)editPausePulseTimerRequest.PausePulseTimer, ActionType = MacroActionTypes.PulseMs });
        }

        var payloadData = JsonSerializer.Serialize(response);

        var cloudRequest = new CloudRequest
        {
            MessageType = CloudMessageTypes.DimmerStatuses,
            Payload = payloadData
        };

        // Published to "/app/" plus the requesting client's id, with the user's public key. This
        // line is reached only after a successful commit.
        await MqttListener.Instance.PublishAsync("/app/" + handlerParams.MqttClientId, cloudRequest, usersPublicKey);

        // Completed is reported once the status message has been published.
        PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Modifying control attribute completed");
    }
}
