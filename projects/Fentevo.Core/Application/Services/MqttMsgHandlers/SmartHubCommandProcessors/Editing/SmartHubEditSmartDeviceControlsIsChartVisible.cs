/*
 * Sets the IsChartVisible flag on a single smart device control. The payload string is
 * deserialized directly, and a null request reports failure before any lock is taken. The change
 * is saved under a write lock and a transaction, the hardware change marker is moved, and the
 * transaction commits. Only after a successful commit is the hardware change date published over
 * MQTT.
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

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing;

public class SmartHubEditSmartDeviceControlsIsChartVisible : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
{

    IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubEditSmartDeviceControlsIsChartVisible), "");

    public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
        Init(handlerParams, usersPublicKey);
        log.LogMessage(Message.Custom520, "IN");

        PublishProgress(TaskProgressStatus.InProgress, 10, "Smart Hub: Modifying control attributes started");

        // The string overload is used, so the result is null only for a JSON null. Malformed JSON
        // throws here, outside the try, and reaches the caller.
        var editSmartDeviceControlIsChartVisibleRequest = JsonSerializer.Deserialize<EditSmartDeviceControlIsChartVisibleRequest>(handlerParams.Request.Payload);
        if (editSmartDeviceControlIsChartVisibleRequest == null)
        {
            log.LogMessage(Message.Custom502, "Unexpected error: editSmartDeviceControlIsChartVisibleRequest is null");
            PublishProgress(TaskProgressStatus.Failed, 100, "Unexpected error: editSmartDeviceControlIsChartVisibleRequest is null");
            return;
        }
        PublishProgress(TaskProgressStatus.InProgress, 20, $"Smart Hub: Modifying control attribute");

        using (LockManager.Locker.WriteLock())
        using (var transaction = DBManager.dbHelper.BeginTransaction())
        {
            try
            {
                // Any exception during the lookup, the assignment or the save lands in the catch
                // below.
                var smartDeviceControl = SmartDeviceControlRepository.GetSmartControlById(editSmartDeviceControlIsChartVisibleRequest.Id);
                smartDeviceControl.IsChartVisible = editSmartDeviceControlIsChartVisibleRequest.IsChartVisible;

                FentevoObjectCollection<Fentevo.Domain.SmartDeviceControl>.Save(smartDeviceControl);

                // The hardware change date moves on with the saved change, so the publish below
                // sends the new date.
                CodeksConfigManager.UpdateLastDbChangeForHardware();

                transaction.Commit();
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.Custom520, "Failed to modify control attribute: " + ex.Message, "", nameof(ProcessCommandAsync), null, 1);
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to modify control attribute");

                // After rollback the method returns, so no change date is published.
                transaction.Rollback();
                return;
            }
        }

        // Update verzija hardwera
        await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();

        // Completed is reported after the publish has been awaited.
        PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Modifying control attribute completed");
    }
}
