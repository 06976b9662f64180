/*
 * Handles an MQTT command that sets the Position of several places. The payload is parsed as JSON
 * into an EditPlacesPositionRequest. Each listed place is then loaded, given its new position and
 * saved through PlacesRepository, all under the global write lock in one transaction. Progress
 * goes from Started at 10 to Running at 20, then ends as Completed or Failed at 100. The hardware
 * change date is published over MQTT after the lock is released, and only when the commit
 * succeeded.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Definitions;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using MailKit.Search;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubEditPlacesPosition : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log =
            MessageLogFactory.GetMessageLogger(typeof(SmartHubEditPlacesPosition));
        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.MessageInfoIn,
                "IN", "", nameof(ProcessCommandAsync), null, -1);

            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Edit places position operation started");

            // Parses the string straight from handlerParams.Request instead of going through a
            // stream. A null payload throws before the check below, so only a JSON null reaches
            // it.
            EditPlacesPositionRequest? editPlacesPositionRequest = JsonSerializer.Deserialize<EditPlacesPositionRequest>(handlerParams.Request.Payload);

            if (editPlacesPositionRequest == null)
            {
                // Logged as an unexpected error, and the same text is published as the Failed
                // progress message.
                log.LogMessage(Message.ErrorUnexpected, "Unexpected error: editPlacesPositionRequest is null", "", nameof(ProcessCommandAsync));
                PublishProgress(TaskProgressStatus.Failed, 100, "Unexpected error: editPlacesPositionRequest is null");
                return;
            }

            PublishProgress(TaskProgressStatus.Running, 20, "Smart Hub: Editing places position");

            using (LockManager.Locker.WriteLock())
            {
                using (var transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Worked example: entries (Id 5, Position 2) and (Id 9, Position 1) load
                        // places 5 and 9, set their Position to 2 and 1, and update them in that
                        // order. A null list, or an exception while loading or updating 9, goes to
                        // the catch, so the transaction is rolled back instead of committed even
                        // though 5 was already updated.
                        foreach (var editPlacesPosition in editPlacesPositionRequest.EditPlacesPositions)
                        {
                            // Each place is loaded fresh, so only Position changes, and every
                            // other field goes back to UpdatePlace as it was read.
                            Fentevo.Domain.Place place = PlacesRepository.GetPlace(editPlacesPosition.Id);
                            place.Position = editPlacesPosition.Position;

                            PlacesRepository.UpdatePlace(place);
                        }

                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        log.LogMessage(Message.MessageInfoIn,
                            "Failed to edit places position: " + e.Message, "", nameof(ProcessCommandAsync), null, 1);
                        PublishProgress(TaskProgressStatus.Failed, 100,
                            "Smart Hub: unable to edit places position");
                        transaction.Rollback();
                        return;
                    }
                }
            }

            // Runs outside the lock and the transaction, and only when the catch did not return.
            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Edit places position completed");
        }
    }
}
