/*
 * Handles a Smart Hub command that deletes a smart variable, given its id as plain text in the
 * payload. The variable is not removed: it is marked inactive and saved through its object
 * collection. After that, variable internal ids are re-indexed and the hardware change timestamp
 * is updated, all under the global write lock in one transaction. An unparsable id ends as FAILED,
 * and an exception is logged and rolled back.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubDeleteVariable: SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDeleteVariable));

        public SmartHubDeleteVariable() : base() { }

        public async System.Threading.Tasks.Task ProcessCommandAsync(MqttMsgHandlerParameters message, RSAHelper usersPublicKey)
        {
            Init(message, usersPublicKey);
            log.LogMessage(Message.SMART_HUB_COMMAND, "IN");

            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Deleting variable operation started");

            if (int.TryParse(request?.Payload, out int variableId))
            {
                PublishProgress(TaskProgressStatus.PROGRESS, 50, "Smart Hub: deleting variable");
                using (LockManager.Locker.WriteLock())
                {
                    using (FentevoTransaction dBTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // The variable is read through the object collection rather than a
                            // repository, and the same collection saves it below.
                            var var = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.Shared.SmartVariable>.Get(variableId);
                            if (var != null) {
                                // Setting IsActive to false is the whole deletion; the record
                                // itself stays stored.
                                var.IsActive = false;
                                Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.Shared.SmartVariable>.Save(var);
                                // Re-indexing runs after the save, so it works on the variable's
                                // stored inactive state.
                                SmartVariableRepository.ReIndexVariableInternalId();
                                CodeksConfigManager.UpdateLastDbChangeForHardware();
                                // The commit happens only for a found variable; an unknown id
                                // commits nothing, yet the command still reports COMPLETED.
                                dBTransaction.Commit();
                            }
                        }
                        catch (Exception exc)
                        {
                            log.LogMessage(Message.SMART_HUB_COMMAND, "Failed to delete variable: " + exc.Message, "", nameof(ProcessCommandAsync), null, 1);
                            PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to delete variable");
                            dBTransaction.Rollback();
                            return;
                        }
                    }
                }
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: delete variable completed");
            }
            else
            {
                PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to parse variable Id to delete");
            }
        }
    }
}
