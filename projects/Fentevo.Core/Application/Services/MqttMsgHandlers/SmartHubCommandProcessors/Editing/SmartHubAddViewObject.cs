/*
 * Handles a Smart Hub command that places a layout object. The JSON AddViewObjectRequest supplies
 * its type, X and Y position, object id and parent, which are handed to ViewObjectsRepository. The
 * repository call runs on the thread pool without the write lock or transaction used by the
 * hardware editing commands. No hardware change date is published afterwards.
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
    public class SmartHubAddViewObject : SmartHubCommandProcessorBase, Fentevo.SmartHub.Services.SmartHubCommandProcessors.ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubAddViewObject));

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.SmartHubCommand, "IN", "", "ProcessCommandAsync", null, -1);

            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Adding layout object operation started");

            // Flushing and rewinding to 0 lets the stream overload of the deserializer read the
            // whole payload from the start.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();

            stream.Position = 0;
            AddViewObjectRequest? viewObjectRequest = JsonSerializer.Deserialize<AddViewObjectRequest>(stream);

            // A payload of the JSON literal null yields null and stops here with Failed.
            if (viewObjectRequest == null)
            {
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: No layout object in request to add");
                return;
            }

            PublishProgress(TaskProgressStatus.Running, 50, "Smart Hub: Adding layout object");

            try
            {
                // An exception from the repository inside Task.Run is rethrown at this await and
                // reported as Failed.
                await Task.Run(() =>
                {
                    // The ViewObject only collects the request fields. The repository receives
                    // them as separate arguments in the order type, X, Y, object id, parent.
                    ViewObject viewObject = new ViewObject() { X = viewObjectRequest.X, Y = viewObjectRequest.Y, ObjectId = viewObjectRequest.ObjectId, Parent = viewObjectRequest.Parent, Type = viewObjectRequest.Type };
                    ViewObjectsRepository.AddViewObject(viewObject.Type, viewObject.X, viewObject.Y, viewObject.ObjectId, viewObject.Parent);
                });
            }
            catch (Exception e)
            {
                log.LogMessage(Message.SmartHubCommand, "Failed to add layout object: " + e.Message, "", "ProcessCommandAsync", null, 1);

                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to add layout object");
                return;
            }
            PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Add layout object completed");
        }
    }
}
