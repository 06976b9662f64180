/*
 * Handles a Smart Hub command that adds a timetable. The JSON payload becomes an
 * AddTimetableRequest. The timetable and its intervals are then created from the request's
 * interval template in one locked transaction. After that, the hardware change date is announced.
 * Progress is published as Started at 10, Running at 50, and Failed or Completed at 100.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using System.Text.Json;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubAddTimetable : SmartHubCommandProcessorBase, Fentevo.SmartHub.Services.SmartHubCommandProcessors.ISmartHubCommandProcessor
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubAddTimetable));

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.SmartHubCommand, "IN", "", "ProcessCommandAsync", null, -1);

            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Add timetable operation started");

            // The payload string goes through a StreamWriter into a memory stream. Flush pushes
            // the writer's buffer into the stream, and the position is rewound to 0 so the stream
            // overload of JsonSerializer reads from the first byte.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();

            stream.Position = 0;
            AddTimetableRequest? timetableRequest = JsonSerializer.Deserialize<AddTimetableRequest>(stream);

            // A payload of the JSON literal null deserializes to null and ends here with a Failed
            // status.
            if (timetableRequest == null)
            {
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: No timetable in request to add");
                return;
            }

            PublishProgress(TaskProgressStatus.Running, 50, "Smart Hub: Adding timetable");

            // The write lock is taken before the transaction and released only after the
            // transaction is disposed, so the timetable and its intervals are written under the
            // lock as one unit.
            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {

                    try
                    {
                        // The id returned for the new timetable is what ties the template
                        // intervals to it, so these two calls must stay in this order. If either
                        // throws, the rollback undoes both.
                        int timetableId = TimetablesRepository.AddTimetable(timetableRequest);
                        TimetablesRepository.AddIntervalsToTimetableByTemplate(timetableRequest.IntervalTemplate, timetableId);
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        log.LogMessage(Message.SmartHubCommand, "Failed to add timetable: " + e.Message, "", "ProcessCommandAsync", null, 1);

                        PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to add timetable");
                        transaction.Rollback();
                        return;
                    }

                }
            }

            // Reached only after a commit and outside the lock, so the change date is published
            // for data that is already saved.
            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Add timetable completed");
        }
    }
}
