/*
 * Handles an MQTT edit-interval command. The JSON payload is read into an EditIntervalRequest,
 * copied into a domain Interval, and saved under the global write lock and a database transaction.
 * Init is called before anything reads request or publishes progress. Progress moves from Started
 * at 10 to Running at 20, then ends as Completed or Failed at 100. The last hardware change date
 * is published over MQTT only after the commit succeeds.
 */
using AngleSharp.Text;
using Fentevo.Application.Exports;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Definitions;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Fentevo.DomainMaps;
using Fentevo.Models.DTO;
using MailKit.Search;
using MimeKit.Encodings;
using Interval = Fentevo.Domain.Interval;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubEditInterval : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private IMessageLog log =
            MessageLogFactory.GetMessageLogger(typeof(SmartHubEditInterval));
        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.MessageInfoIn,
                "IN", "", nameof(ProcessCommandAsync), null, -1);

            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Edit interval operation started");

            // The payload string is written into a memory stream and rewound to position 0 so
            // Deserialize reads from the start; without the reset it would see the end of the
            // stream and find no input.
            MemoryStream stream = new MemoryStream();

            StreamWriter writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;

            // A null or empty payload leaves the stream empty, and Deserialize throws on empty
            // input rather than returning null; only the JSON literal null reaches the check
            // below. That throw happens before the try, so it propagates to the caller.
            EditIntervalRequest? intervalRequest = JsonSerializer.Deserialize<EditIntervalRequest>(stream);
            if (intervalRequest == null)
            {
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: No interval in request to edit");
                return;
            }

            PublishProgress(TaskProgressStatus.Running, 20, "Smart Hub: Editing timetable");

            // The write lock is taken before the transaction begins and released after it is
            // disposed, so the save, the change-date update and the MQTT publish below all run
            // while it is held.
            using (LockManager.Locker.WriteLock())
            {
                using (var transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // A fresh object receives every field from the request, including Id, so
                        // any Interval member not listed here goes to Save with its default value.
                        Interval newInterval = new()
                        {
                            Id = intervalRequest.Id,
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

                        FentevoObjectCollection<Interval>.Save(newInterval);
                        // Runs inside the same try as the save and before Commit, so it is reached
                        // only when the save did not throw.
                        CodeksConfigManager.UpdateLastDbChangeForHardware();

                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        log.LogMessage(Message.MessageInfoIn,
                            "Failed to edit interval: " + e.Message, "", nameof(ProcessCommandAsync), null, 1);
                        PublishProgress(TaskProgressStatus.Failed, 100,
                            "Smart Hub: unable to edit interval");
                        // Returning here skips the MQTT publish below, so a failed edit announces
                        // no hardware change.
                        transaction.Rollback();
                        return;
                    }

                    // Reached only after Commit succeeded, still inside the transaction's using
                    // block and the write lock.
                    await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                    PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Edit interval completed");
                }
            }
        }
    }
}
