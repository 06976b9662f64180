/*
 * Stores a new party temperature time on a thermostat smart device control, then tells the
 * requesting app about it directly. After a null check, the value is saved in a write-locked
 * transaction. Unlike the position and chart edits, this path does not move the hardware change
 * marker or publish the change date. Instead it sends a DimmerStatuses message to the app topic of
 * the client that made the request.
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
using PelmeRia;
using Fentevo.Application.Managers;
using Fentevo.Listeners;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing;

public class SmartHubEditSmartDevicePartyTimeChange : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
{

    IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubEditSmartDevicePartyTimeChange), "");

    public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
        Init(handlerParams, usersPublicKey);
        log.LogMessage(Message.Custom520, "IN");

        PublishProgress(TaskProgressStatus.InProgress, 10, "Smart Hub: Modifying control attributes started");

        // Malformed JSON throws here, outside the try. A JSON null is reported as failure below.
        var editPartyTimeRequest = JsonSerializer.Deserialize<EditPartyTimeRequest>(handlerParams.Request.Payload);
        if (editPartyTimeRequest == null)
        {
            log.LogMessage(Message.Custom502, "Unexpected error: editPartyTimeRequest is null");
            PublishProgress(TaskProgressStatus.Failed, 100, "Unexpected error: editPartyTimeRequest is null");
            return;
        }
        PublishProgress(TaskProgressStatus.InProgress, 20, $"Smart Hub: Modifying control attribute");

        using (LockManager.Locker.WriteLock())
        using (var transaction = DBManager.dbHelper.BeginTransaction())
        {
            try
            {
                var smartDeviceControl = SmartDeviceControlRepository.GetSmartControlById(editPartyTimeRequest.Id);
                // The party time is written onto the control as it is, with no range check.
                smartDeviceControl.ThermostatPartyTempTime = editPartyTimeRequest.PartyTime;

                FentevoObjectCollection<Fentevo.Domain.SmartDeviceControl>.Save(smartDeviceControl);

                // A failure in the lookup or save goes to the catch, which rolls back and returns
                // before any message is sent.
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

        // The reply reuses the dimmer status shape. DimmerValue carries the party time and
        // ActionType Party tells the receiver which field it is.
        var response = new DownloadedSmartHouseDeviceDimmersRequest();
        response.AllDimmerStatuses.Add(new SmartHouseDimmerStatus() { Id = editPartyTimeRequest.Id, DimmerValue = editPartyTimeRequest.PartyTime, ActionType = MacroActionTypes.Party });

        var payloadData = JsonSerializer.Serialize(response);

        var cloudRequest = new CloudRequest
        {
            MessageType = CloudMessageTypes.DimmerStatuses,
            Payload = payloadData
        };

        // The topic is "/app/" followed by the client id from handlerParams, and the user's public
        // key is passed along with the message. This line is reached only after a commit.
        await MqttListener.Instance.PublishAsync("/app/" + handlerParams.MqttClientId, cloudRequest, usersPublicKey);

        // Completed is reported after the status message has been published.
        PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Modifying control attribute completed");
    }
}
