/*
 * Handles a Smart Hub command that records a trace message. The JSON payload is deserialized into
 * an AddTraceMessageRequest, copied into a TraceMessage and stored through TraceRepository. Unlike
 * the commands that edit hardware data, it takes no write lock, opens no transaction and publishes
 * no hardware change date. Progress goes Started at 10, Running at 50, then Completed or Failed at
 * 100.
 */
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using System.Text.Json;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubAddTraceMessage : SmartHubCommandProcessorBase, Fentevo.SmartHub.Services.SmartHubCommandProcessors.ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubAddTraceMessage));

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.SmartHubCommand, "IN", "", "ProcessCommandAsync", null, -1);

            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Adding trace message operation started");
            
            // Flush moves the buffered text into the stream, and rewinding to 0 lets the
            // deserializer read the payload from the start.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();

            stream.Position = 0;
            AddTraceMessageRequest? traceMessageRequest = JsonSerializer.Deserialize<AddTraceMessageRequest>(stream);

            // A payload of the JSON literal null yields null and stops here with Failed.
            if (traceMessageRequest == null)
            {
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: No trace message in request to add");
                return;
            }

            PublishProgress(TaskProgressStatus.Running, 50, "Smart Hub: Adding trace message");

            try
            {
                // The synchronous repository call runs on the thread pool. An exception thrown
                // inside surfaces at this await and is caught below.
                await Task.Run(() =>
                {
                    // The TraceMessage only gathers the request's fields, which are then passed
                    // one by one to CreateTrace.
                    TraceMessage traceMessage = new TraceMessage() 
                    { Time = traceMessageRequest.Time, 
                        ServiceId = traceMessageRequest.ServiceId, 
                        Message = traceMessageRequest.Message, 
                        Action = traceMessageRequest.Action
                    };

                    // The caller type is fixed to CloudClientLibrary and the object type to
                    // SmartDeviceControl for every trace written by this command.
                    TraceRepository.CreateTrace(0, 0, Fentevo.FentevoLib.Definitions.ServiceCallerTypes.CloudClientLibrary, traceMessage.ServiceId, traceMessage.Action, typeof(Domain.SmartDeviceControl), 0, traceMessage.Message);
                });

            }
            catch (Exception e)
            {
                log.LogMessage(Message.SmartHubCommand, "Failed to add trace message: " + e.Message, "", "ProcessCommandAsync", null, 1);

                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to add trace message");
                return;
            }
            PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Trace message adding is completed");
        }
    }
}
