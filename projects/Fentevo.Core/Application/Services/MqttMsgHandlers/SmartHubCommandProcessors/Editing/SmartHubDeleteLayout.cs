/*
 * Handles a Smart Hub command whose payload is a layout id as plain text. It deletes the layout's
 * view and view objects from the database, then its file under the assets Layouts folder. Unlike
 * the neighbouring delete commands, it takes no write lock and opens no transaction. A payload
 * that does not parse as an int ends as FAILED; otherwise a successful run publishes the hardware
 * change date and reports COMPLETED.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubDeleteLayout: SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDeleteLayout));

        public SmartHubDeleteLayout() : base() { }

        public async System.Threading.Tasks.Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.SMART_HUB_COMMAND, "IN");

            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Deleting layout operation started");

            if (int.TryParse(request?.Payload, out int layoutId))
            {
                PublishProgress(TaskProgressStatus.PROGRESS, 50, "Smart Hub: deleting layout");
                try
                {
                    // The view is read before the deletion because its File name is still needed
                    // afterwards to locate the layout file on disk.
                    var view = ViewsRepository.GetView(layoutId);
                    // With no transaction here, an exception from the file steps below leaves
                    // these database deletions in place.
                    ViewsRepository.DeleteViewAndViewObjects(layoutId);
                    if (view != null)
                    {
                        string finalPath = JDirectory.SafePathCombine(CodeksConfigManager.AssetsDirectory, "Layouts", view.File);
                        if (System.IO.File.Exists(finalPath))
                        {
                            System.IO.File.Delete(finalPath);
                        }
                    }
                    // The change timestamp is updated even when no view was found for the id.
                    CodeksConfigManager.UpdateLastDbChangeForHardware();
                }
                catch (Exception exc)
                {
                    log.LogMessage(Message.SMART_HUB_COMMAND, "Failed to delete layout: " + exc.Message, "", nameof(ProcessCommandAsync), null, 1);
                    PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to delete layout");
                    return;
                }
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: deleting layout completed");
            }
            else
            {
                PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to parse layout Id to delete");
            }
        }
    }
}
