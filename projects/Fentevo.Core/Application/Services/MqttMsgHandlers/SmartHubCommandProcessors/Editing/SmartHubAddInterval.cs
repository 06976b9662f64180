/*
 * Adds one schedule interval from a JSON Smart Hub request. The payload is deserialized into an
 * AddIntervalRequest and copied into a domain interval, which is inserted, re-read by its new id
 * and attached to the timetable named in the request. The database work runs under the write lock
 * in one transaction, and the hardware change date is published only after the commit succeeds.
 * Progress goes 10, then 50, then 100 as either COMPLETED or ERROR.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.DomainMaps;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubAddInterval : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubAddInterval));

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.enDEBUG9001, LibResourceString.IN, "", "ProcessCommandAsync");
            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Add interval operation started");

            // These stream steps sit outside any try block, so empty or invalid JSON throws out of
            // ProcessCommandAsync to its caller without sending an ERROR progress.
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;

            AddIntervalRequest intervalRequest = JsonSerializer.Deserialize<AddIntervalRequest>(stream);

            // A payload holding the JSON literal null yields null here and ends the command with
            // an ERROR.
            if (intervalRequest == null)
            {
                PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: No intervals in request to add");
                return;
            }

            PublishProgress(TaskProgressStatus.IN_PROGRESS, 50, "Smart Hub: Adding interval");

            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Fields are copied one to one from the request; the timetable id is not
                        // part of the interval and is used only in the CreateInterval call.
                        Domain.Interval interval = new Domain.Interval
                        {
                            Name = intervalRequest.Name,
                            IntervalTypeId = intervalRequest.IntervalTypeId,
                            StartMin = intervalRequest.StartMin,
                            StopMin = intervalRequest.StopMin,
                            Monday = intervalRequest.Monday,
                            Tuesday = intervalRequest.Tuesday,
                            Wednesday = intervalRequest.Wednesday,
                            Thursday = intervalRequest.Thursday,
                            Friday = intervalRequest.Friday,
                            Saturday = intervalRequest.Saturday,
                            Sunday = intervalRequest.Sunday,
                            Holiday = intervalRequest.Holiday,
                            Action = intervalRequest.Action
                        };

                        // Insert returns the new row id; the interval collection is then cleared
                        // and the interval re-read by that id, and the re-read object is what
                        // CreateInterval links to the timetable.
                        int id = IntervalMap.Insert(interval);
                        FentevoObjectCollection<Domain.Interval>.ClearAll();
                        interval = IntervalsRepository.GetInterval(id);
                        TimetablesRepository.CreateInterval(intervalRequest.TimetableId, interval, false);
                        // The change-date update runs inside the transaction, so a failure here
                        // also rolls back the insert and the timetable link.
                        CodeksConfigManager.UpdateLastDbChangeForHardware();

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.enDEBUG9001, "Failed to add interval: " + ex.Message);
                        PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: unable to add interval");
                        transaction.Rollback();

                        return;
                    }
                }
            }

            // Reached only after a successful commit, since every failure path returns; the lock
            // is already released at this point.
            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: Add interval completed");
        }
    }
}
