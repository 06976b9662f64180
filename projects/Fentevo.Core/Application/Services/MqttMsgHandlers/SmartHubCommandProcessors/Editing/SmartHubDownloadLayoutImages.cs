/*
 * Answers a request from the mobile side for layout background images. The JSON payload is read
 * into a list of view ids, and each view that exists is looked up to find its image file under the
 * assets "Layouts" folder. Each file is read whole and Base64-encoded. Its view id and image
 * string are added at the same positions in two parallel lists. Both lists are sent as one
 * serialized result to the request's response topic, with progress published along the way.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.Application.Managers;
using Fentevo.Listeners;
using Fentevo.Application.Repositories;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    [ExcludeFromCodeCoverage]
    public class SmartHubDownloadLayoutImages : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDownloadLayoutImages));
        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.IN, "");
            PublishProgress(TaskProgressStatus.started, 10, "Smart Hub: Download layout image operation started");
            // The payload string goes through a memory stream because the deserializer below reads
            // from a stream; resetting Position to 0 after Flush is required, or it would read
            // from the end and find no data.
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;
            DownloadLayoutImagesRequest downloadLayoutImagesRequest;
            try
            {
                downloadLayoutImagesRequest = JsonSerializer.Deserialize<DownloadLayoutImagesRequest>(stream);
            }
            catch (JsonException ex)
            {
                // Malformed JSON is not fatal here: the request becomes null and the next check
                // reports it as having no images.
                log.LogMessage(Message.EXCEPTION, "Failed to read layout image request: " + ex.Message);
                downloadLayoutImagesRequest = null;
            }
            // This catches a failed parse, a missing ViewIds array and an empty one, so the loop
            // below always has at least one id.
            if (downloadLayoutImagesRequest?.ViewIds == null || downloadLayoutImagesRequest.ViewIds.Length == 0)
            {
                PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: No Layout Images were present");
                return;
            }
            try
            {
                // ViewIds and ImageBase64Strings are parallel lists, kept in step by adding to
                // both for each image found; index i of one matches index i of the other.
                var sendLayoutImagesRequest = new SendLayoutImagesRequest()
                {
                    ViewIds = new List<int>(),
                    ImageBase64Strings = new List<string>(),
                };

                foreach (var viewId in downloadLayoutImagesRequest.ViewIds)
                {
                    var view = ViewsRepository.GetView(viewId);
                    // An id with no matching view is skipped silently and adds nothing to either
                    // list.
                    if (view != null)
                    {
                        // The image path is built from the assets directory, a fixed "Layouts"
                        // subfolder and the file name stored on the view.
                        var finalPath = JDirectory.SafePathCombine(CodeksConfigManager.AssetsDirectory, "Layouts", view.File);
                        if (File.Exists(finalPath))
                        {
                            using var file = new FileStream(finalPath, FileMode.Open, FileAccess.Read);
                            using var memoryStream = new MemoryStream();
                            await file.CopyToAsync(memoryStream);
                            var imageString = memoryStream.ToArray();
                            // A zero-byte file ends the whole request at once. Nothing is sent,
                            // including images already gathered for earlier views.
                            if (imageString.Length == 0)
                            {
                                log.LogMessage(Message.DIGEST_MISSING_LAYOUT_IMAGE_DATA, "Missing layout image data");
                                PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: Missing layout image data");
                                return;
                            }

                            sendLayoutImagesRequest.ViewIds.Add(viewId);
                            sendLayoutImagesRequest.ImageBase64Strings.Add(Convert.ToBase64String(imageString));
                            PublishProgress(TaskProgressStatus.inProgress, 50, "Smart Hub: Preparing image for Layout: " + view.Name);
                            log.LogMessage(Message.DIGEST_SEND_LAYOUT_IMAGES);
                        }
                        else
                        {
                            // A view whose file is missing throws. The outer catch turns that into
                            // a fatal progress message, so nothing is published for any view.
                            throw new Exception("Error downloading layout - image does not exists");
                        }
                    }
                    // Published once per requested id, inside the loop, so a request for three
                    // views reports this 60% step three times.
                    PublishProgress(TaskProgressStatus.inProgress, 60, "Smart Hub: Sending all images to mobile application");
                }

                var payloadData = JsonSerializer.Serialize(sendLayoutImagesRequest);
                var cloudRequest = new CloudRequest()
                {
                    MessageType = CloudMessageTypes.mtLayoutImageDownloadResult,
                    Payload = payloadData,
                };
                // The encoded result goes to the topic named in the original request, using the
                // user's public key passed in for this command.
                await MqttListener.Instance.PublishAsync(request.ResponseTopic, cloudRequest, usersPublicKey);
            }
            catch (Exception ex)
            {
                // Catches lookup, I/O and publish errors, so the completed status below is reached
                // only after a successful publish.
                log.LogMessage(Message.EXCEPTION, "Failed to download layout image: " + ex.Message);
                PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: Unable to download layout image");
                return;
            }

            PublishProgress(TaskProgressStatus.completed, 100, "Smart Hub: Sending Layout images to mobile application is completed");
        }
    }
}
