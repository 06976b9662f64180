/*
 * Handles a Smart Hub command that deletes a batch of intervals whose ids arrive in a JSON
 * payload. After Init, it reports progress at 10, 50 and 100, reads a DeleteIntervalsRequest from
 * the payload, and removes each interval that still exists through the timetables repository. All
 * deletions run under the global write lock and in one database transaction, so an exception rolls
 * back every deletion made so far. The hardware change date is published only after the lock is
 * released, and then COMPLETED is reported.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.Text.Json;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubDeleteIntervals: SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDeleteIntervals));

        public SmartHubDeleteIntervals() : base() { }

        public async System.Threading.Tasks.Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.SMART_HUB_COMMAND, "IN");

            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Deleting intervals operation started");

            // The payload text is written into a memory stream and rewound to position 0 so the
            // deserializer reads it from the start; without the rewind it would find nothing to
            // read.
            var stream = new System.IO.MemoryStream();
            var writer = new System.IO.StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;
            var intervalRequest = JsonSerializer.Deserialize<DeleteIntervalsRequest>(stream);
            // A request with no ids ends as FAILED before any lock or transaction is taken.
            if (intervalRequest == null || intervalRequest.IntervalsIds.Count == 0)
            {
                PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: No intervals in request to delete");
                return;
            }

            PublishProgress(TaskProgressStatus.PROGRESS, 50, "Smart Hub: deleting intervals and timetable intervals");
            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction dBTransaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        foreach (int intervalId in intervalRequest.IntervalsIds)
                        {
                            // Ids with no stored interval are skipped without error: for ids 3, 7
                            // and 9 with 7 missing, intervals 3 and 9 are deleted and the command
                            // still completes.
                            var interval = IntervalsRepository.GetInterval(intervalId);
                            if (interval != null)
                            {
                                TimetablesRepository.DeleteInterval(interval);
                            }
                        }
                        dBTransaction.Commit();
                    }
                    catch (Exception exc)
                    {
                        log.LogMessage(Message.SMART_HUB_COMMAND, "Failed to delete intervals: " + exc.Message, "", nameof(ProcessCommandAsync), null, 1);
                        PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to delete intervals");
                        dBTransaction.Rollback();
                        return;
                    }
                }
            }
            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: delete intervals and timetable intervals completed");
        }


    }
}
