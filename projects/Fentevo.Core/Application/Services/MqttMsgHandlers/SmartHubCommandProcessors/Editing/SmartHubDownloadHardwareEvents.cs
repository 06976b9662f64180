/*
 * Handles a Smart Hub request for stored hardware events. It reads the request payload as JSON
 * filter criteria, loads the matching events from the repository, wraps them in a notification
 * payload and publishes that to the request's response topic. Progress goes out at 10, 50 and 100
 * percent. Parse, load and publish failures end with an Error status at 100 rather than an
 * exception. Init runs first, before anything reads this.request.
 */
using System.Text.Json;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing;

public class SmartHubDownloadHardwareEvents : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
{
    readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDownloadHardwareEvents));

    public async Task ProcessCommandAsync(MqttMsgHandlerParameters message, RSAHelper usersPublicKey)
    {
        Init(message, usersPublicKey);
        log.LogMessage(Message.BeginFunctionInvoke, "IN", "", nameof(ProcessCommandAsync));

        PublishProgress(TaskProgressStatus.Processing, 10, "Smart Hub: Download notifications operation started");

        // The payload string is written into a memory stream and rewound, so the stream overload
        // of the deserializer reads it from the start. A null payload writes nothing, and the
        // deserializer rejects the resulting empty stream, which lands in the catch below.
        MemoryStream ms = new MemoryStream();
        StreamWriter writer = new StreamWriter(ms);
        writer.Write(this.request?.Payload);
        writer.Flush();
        ms.Position = 0;
        DownloadHardwareEventsRequest? downloadHardwareEventsRequest;
        try
        {
            downloadHardwareEventsRequest = JsonSerializer.Deserialize<DownloadHardwareEventsRequest>(ms);
        }
        catch (Exception e)
        {
            log.LogMessage(Message.BeginFunctionInvoke, "Failed to download notifications: " + e.Message, "", nameof(ProcessCommandAsync), null, msgDebugLevel: 1);
            PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: unable to download notifications");
            return;
        }

        // The topic check comes after parsing, so a malformed payload reports a parse failure even
        // when no response topic is set.
        if (this.request == null || this.request.ResponseTopic == null)
        {
            PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: No response topic was present");
            return;
        }

        try
        {
            PublishProgress(TaskProgressStatus.Ongoing, 50, "Smart Hub: downloading notifications");
            var hardwareEvents = new List<Domain.HardwareEvent>();
            // A payload of JSON null deserializes to null, and the empty list is then sent, so the
            // caller still gets a reply with no events.
            if (downloadHardwareEventsRequest != null)
            {
                hardwareEvents = HardwareEventsRepository.GetSmartHubHardwareEvents(downloadHardwareEventsRequest);
            }

            SendNotificationsRequest sendNotificationsRequest = new SendNotificationsRequest
            {
                HardwareEvents = hardwareEvents
            };

            var payloadData = JsonSerializer.Serialize(sendNotificationsRequest);

            var cloudRequest = new CloudRequest
            {
                MessageType = CloudMessageTypes.DownloadHardwareEvents,
                Payload = payloadData,
            };

            // The reply goes to the request's own response topic under the DownloadHardwareEvents
            // message type, with the caller's key passed along.
            await MqttListener.Instance.PublishAsync(request.ResponseTopic, cloudRequest, usersPublicKey);
        }
        catch (Exception e) 
        {
            log.LogMessage(Message.BeginFunctionInvoke, "Failed to download notifications: " + e.Message, "", nameof(ProcessCommandAsync), null, msgDebugLevel: 1);
            PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: unable to download notifications");
            return;
        }

        PublishProgress(TaskProgressStatus.Success, 100, "Smart Hub: downloading notifications completed");
    }
}
