/*
 * Applies a batch of position changes to smart device controls. The request-level IsCarPosition
 * flag decides, for every item, whether CarPosition or Position is written. All items are saved in
 * one write-locked transaction, so one failure rolls back the saves that came before it. After
 * commit, the hardware change date is published and completion is reported.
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

public class SmartHubEditSmartDeviceControlsPosition : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
{
    IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubEditSmartDeviceControlsPosition), "");

    public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
        Init(handlerParams, usersPublicKey);
        log.LogMessage(Message.Custom520, "IN");

        PublishProgress(TaskProgressStatus.InProgress, 10, "Smart Hub: Edit controls position operation started");

        // A JSON null gives the null check below. Malformed JSON throws before any lock is taken.
        var editSmartDeviceControlPositionRequest = JsonSerializer.Deserialize<EditSmartDeviceControlPositionRequest>(handlerParams.Request.Payload);
        if (editSmartDeviceControlPositionRequest == null)
        {
            log.LogMessage(Message.Custom502, "Unexpected error: editSmartDeviceControlPositionRequest is null");
            PublishProgress(TaskProgressStatus.Failed, 100, "Unexpected error: editSmartDeviceControlPositionRequest is null");
            return;
        }
        PublishProgress(TaskProgressStatus.InProgress, 20, $"Smart Hub: Editing controls position");

        using (LockManager.Locker.WriteLock())
        using (var transaction = DBManager.dbHelper.BeginTransaction())
        {
            try
            {
                // An empty item list saves nothing but still moves the hardware marker, commits
                // and publishes.
                foreach (var editSmartDeviceControlPosition in editSmartDeviceControlPositionRequest.EditSmartDeviceControlPositions)
                {
                    var smartDeviceControl = SmartDeviceControlRepository.GetSmartControlById(editSmartDeviceControlPosition.Id);

                    // Example: IsCarPosition true with item {Id 4, Position 2} sets CarPosition to
                    // 2 on control 4 and leaves its Position unchanged.
                    if (editSmartDeviceControlPositionRequest.IsCarPosition)
                    {
                        smartDeviceControl.CarPosition = editSmartDeviceControlPosition.Position;
                    }
                    else
                    {
                        smartDeviceControl.Position = editSmartDeviceControlPosition.Position;
                    }

                    // Each control is saved as soon as it is changed, still inside the shared
                    // transaction.
                    FentevoObjectCollection<Fentevo.Domain.SmartDeviceControl>.Save(smartDeviceControl);
                }

                // Update verzije hardvera, ista verzija je za I/O i DIM Board
                CodeksConfigManager.UpdateLastDbChangeForHardware();

                // The commit covers every item in the batch and the marker update together.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.Custom520, "Failed to edit controls position: " + ex.Message, "", nameof(ProcessCommandAsync), null, 1);
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to edit controls position");

                transaction.Rollback();
                // The return skips the hardware date publish for a failed batch.
                return;
            }
        }

        // Update verzija hardwera
        await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();

        // Completed is reported only after the publish has been awaited.
        PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Edit controls position completed");
    }
}
