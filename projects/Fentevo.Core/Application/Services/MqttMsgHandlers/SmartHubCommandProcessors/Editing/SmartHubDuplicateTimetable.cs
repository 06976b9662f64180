/*
 * Makes a copy of one timetable, whose id is given as the plain-text payload. The lookup and the
 * copy run under the shared write lock and inside one database transaction. If the copy succeeds,
 * the hardware change date is re-published over MQTT so clients know the data changed, and
 * completion is reported.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    [ExcludeFromCodeCoverage]
    public class SmartHubDuplicateTimetable : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDuplicateTimetable));
        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.IN, "");
            PublishProgress(TaskProgressStatus.started, 10, "Smart Hub: Duplicate timetable operation started");
            // The payload must be a bare integer such as "12"; a null payload or any other text
            // fails TryParse and goes to the fatal branch.
            if (int.TryParse(request?.Payload, out var timetableId))
            {
                PublishProgress(TaskProgressStatus.inProgress, 50, "Smart Hub: duplicating timetable");
                // The write lock is taken before the transaction and released after it, so no
                // other writer holding this lock can change data while the copy is made.
                using (LockManager.Locker.WriteLock())
                {
                    using (var transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            var timetable = TimetablesRepository.GetTimetableOrDefault(timetableId);
                            // An Id of 0 or less is taken to mean no timetable was found. In that
                            // case the transaction is disposed without a commit, but the run still
                            // reports completion.
                            if (timetable.Id > 0)
                            {
                                TimetablesRepository.Duplicate(timetable);
                                transaction.Commit();
                            }
                        }
                        catch (Exception ex)
                        {
                            log.LogMessage(Message.EXCEPTION, "Failed to duplicate timetable: " + ex.Message);
                            PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: unable to duplicate timetable");
                            // Rollback runs after the failure has been logged and reported, and
                            // the method returns before the change date is published.
                            transaction.Rollback();
                            return;
                        }
                    }
                }
                // Runs after the lock is released, so the publish does not hold up other writers.
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                PublishProgress(TaskProgressStatus.completed, 100, "Smart Hub: duplicate timetable completed");
            }
            else
            {
                PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: unable to parse timetable Id to duplicate");
            }
        }
    }
}
