/*
 * Handles a Smart Hub command whose payload is a place id as plain text, and deletes that place
 * together with its children. After Init and a STARTED report, a parsable id leads to a lookup and
 * a cascading delete, made under the global write lock within one database transaction. Any
 * exception is logged, reported as FAILED and rolled back. The hardware change date is published
 * only after the lock is released, and then COMPLETED is reported.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubDeletePlace: SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubEditPlace));

        public SmartHubDeletePlace() : base() { }

        public async System.Threading.Tasks.Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.SMART_HUB_COMMAND, "IN");

            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Deleting place operation started");

            // int.TryParse fails on null, empty or non-numeric payloads, and each of these ends as
            // FAILED without touching the database.
            if (int.TryParse(request?.Payload, out int placeId))
            {
                PublishProgress(TaskProgressStatus.PROGRESS, 50, "Smart Hub: deleting place");
                using (LockManager.Locker.WriteLock())
                {
                    using (FentevoTransaction dBTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            var place = PlacesRepository.GetPlace(placeId);
                            // The place is passed on exactly as the lookup returned it, and the
                            // delete runs before the commit, so the children and the parent are
                            // removed in the same transaction.
                            PlacesRepository.DeletePlaceAndChildren(place);
                            dBTransaction.Commit();
                        }
                        catch (Exception exc)
                        {
                            log.LogMessage(Message.SMART_HUB_COMMAND, "Failed to delete place: " + exc.Message, "", nameof(ProcessCommandAsync), null, 1);
                            PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to delete place");
                            dBTransaction.Rollback();
                            return;
                        }
                    }
                }
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: delete place completed");
            }
            else
            {
                PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to parse place Id to delete");
            }
        }
    }
}
