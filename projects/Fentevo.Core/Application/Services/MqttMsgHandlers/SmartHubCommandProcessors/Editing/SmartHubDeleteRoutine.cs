/*
 * Handles a Smart Hub command that deletes a smart routine and its controls, given the routine id
 * as plain text in the payload. Under the global write lock and one transaction, it loads the
 * routine's controls and the routine, deletes the controls first and the routine last, clears the
 * two object collections for those types and updates the hardware change timestamp before
 * committing. A payload that is not an int ends as FAILED, and an exception is logged, reported
 * and rolled back.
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
using DomainMaps = Fentevo.DomainMaps;
using DomainMapper = Fentevo.DomainMapper;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubDeleteRoutine: SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDeleteRoutine));

        public SmartHubDeleteRoutine() : base() { }

        public async System.Threading.Tasks.Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.SMART_HUB_COMMAND, "IN");

            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Deleting routine operation started");

            if (int.TryParse(request?.Payload, out int routineId))
            {
                PublishProgress(TaskProgressStatus.PROGRESS, 50, "Smart Hub: deleting routine");
                using (LockManager.Locker.WriteLock())
                {
                    using (FentevoTransaction dBTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // Controls are loaded by routine id before the routine itself, so they
                            // can be removed before the routine row they belong to.
                            var routineControls = SmartRoutineControlRepository.AllByRoutineId(routineId);
                            var routine = SmartRoutineRepository.GetRoutine(routineId);
                            // When no routine has this id, nothing is deleted and no commit is
                            // made, yet the method carries on past the lock and reports COMPLETED.
                            if (routine != null)
                            {
                                if (routineControls != null) {
                                    foreach (var control in routineControls)
                                    {
                                        // Each control is deleted before the routine, so no stored
                                        // control is left referring to a routine that has already
                                        // been deleted.
                                        DomainMaps.SmartRoutineControlMap.Delete(control);
                                    }
                                }
                                DomainMaps.SmartRoutineMap.Delete(routine);
                                // The collections for both types are cleared only after their
                                // Delete calls have run, and still within the transaction.
                                DomainMapper.FentevoObjectCollection<Fentevo.Domain.Shared.SmartRoutineControl>.ClearAll();
                                DomainMapper.FentevoObjectCollection<Fentevo.Domain.Shared.SmartRoutine>.ClearAll();
                                CodeksConfigManager.UpdateLastDbChangeForHardware();
                                dBTransaction.Commit();
                            }
                        }
                        catch (Exception exc)
                        {
                            log.LogMessage(Message.SMART_HUB_COMMAND, "Failed to delete routine: " + exc.Message, "", nameof(ProcessCommandAsync), null, 1);
                            PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to delete routine");
                            dBTransaction.Rollback();
                            return;
                        }
                    }
                }
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: delete routine and routine controls completed");
            }
            else
            {
                PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to parse routine Id to delete");
            }
        }
    }
}
