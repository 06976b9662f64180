/*
 * Handles a Smart Hub command that takes a snapshot from a network camera and sends it back over
 * MQTT. It reads a DownloadCameraImageRequest from the JSON payload, then looks up the smart
 * device control by id to get the camera address, channel and credentials. It builds a snapshot
 * URL that depends on the camera type and fetches it with a 25 second timeout. The image bytes are
 * Base64 encoded together with the request time, wrapped in a CAMERA_DOWNLOAD cloud request, and
 * published to the request's response topic along with the user's public key argument.
 */
using Fentevo.FentevoLib.Enums;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using PelmeRia;
using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using Fentevo.Application.Repositories;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{

    public class SmartHubDownloadCameraImage : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDownloadCameraImage));

        public SmartHubDownloadCameraImage() : base() { }

        public async System.Threading.Tasks.Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.SMART_HUB_COMMAND, "IN");

            // Every progress report in this method is guarded by a non-empty FeedbackTopic, so a
            // request without one runs silently and its result appears only on the response topic.
            if (!string.IsNullOrEmpty(handlerParams.Request.FeedbackTopic))
            {
                PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Download camera image operation started");
            }

            try
            {
                DownloadCameraImageRequest? smartDeviceRequest;
                // This inner try covers only deserialization: a malformed payload is logged and
                // the method returns without a FAILED progress report, unlike the other failures
                // below.
                try
                {
                    smartDeviceRequest = JsonSerializer.Deserialize<DownloadCameraImageRequest>(handlerParams.Request.Payload);
                    if (smartDeviceRequest == null || smartDeviceRequest.SmartDeviceControlId == 0)
                    {
                        if (!string.IsNullOrEmpty(handlerParams.Request.FeedbackTopic))
                        {
                            PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: No SmartDevice in request to obtain Camera Image Download Url");
                        }
                        return;
                    }
                }
                catch (Exception GetSmartDeviceException)
                {
                    log.LogMessage(Message.SMART_HUB_COMMAND, "Failed to Deserialize DownloadCameraImageRequest: " + GetSmartDeviceException.Message, "", "Publish", null, 1);
                    return;
                }

                var smartControl = SmartDeviceControlRepository.GetSmartControlById(smartDeviceRequest.SmartDeviceControlId);

                if (smartControl != null)
                {
                    // This client serves the default snapshot URL, whose query string carries the
                    // channel and the camera's user name and password.
                    HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(25) };
                    var downloadCameraUrl = "http://" + smartControl.CameraIPAddress + "/cgi-bin/api.cgi?cmd=Snap&channel=" + smartControl.CameraChannel + "&user=" + smartControl.CameraUsername + "&password=" + smartControl.CameraPassword;
                    // For this camera type the URL uses another path, with the channel followed by
                    // 00 (channel 1 gives 100) and a requested 3840 by 2160 picture. Credentials
                    // go through an HttpClientHandler instead of the query string, and because a
                    // client's handler is fixed when the client is created, the first client is
                    // disposed and a new one is built on the handler.
                    if (smartControl.SelectedCameraType == SmartHouseCameraTypes.HIKVISION)
                    {
                        downloadCameraUrl = "http://" + smartControl.CameraIPAddress + "/ISAPI/ContentMgmt/StreamingProxy/channels/" + smartControl.CameraChannel + "00/picture?videoResolutionWidth=3840&videoResolutionHeight=2160";
                        var handler = new HttpClientHandler { Credentials = new NetworkCredential(smartControl.CameraUsername, smartControl.CameraPassword) };
                        client.Dispose();
                        client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(25) };
                    }
                    using HttpClient ownedClient = client;
                    // A URL that is not a valid absolute URI throws, and the outer catch reports
                    // that as FAILED; uriToImage is null at that point, so the message ends after
                    // "Got - ".
                    if (!Uri.TryCreate(downloadCameraUrl, UriKind.Absolute, out Uri? uriToImage))
                    {
                        throw new Exception("Camera URL for camera " + smartControl.CameraIPAddress + " is wrong. Got - " + uriToImage?.ToString());
                    }
                    // The time is taken before the request, so Downloaded records when the
                    // snapshot was asked for, not when it arrived.
                    DateTime currentCameraRequestDate = DateTime.Now;
                    using HttpResponseMessage response = await client.GetAsync(downloadCameraUrl);
                    // A non-success status, like a timeout or network error from GetAsync, ends in
                    // the outer catch and a FAILED report.
                    if (response.IsSuccessStatusCode)
                    {
                        byte[] bytesBase64 = await response.Content.ReadAsByteArrayAsync();
                        DownloadedCameraImageRequest camreq = new DownloadedCameraImageRequest { CameraImage = Convert.ToBase64String(bytesBase64), Downloaded = currentCameraRequestDate };
                        var payloadData = JsonSerializer.Serialize(camreq);

                        CloudRequest createCameraImageRequest = new CloudRequest
                        {
                            MessageType = CloudMessageTypes.CAMERA_DOWNLOAD,
                            Payload = payloadData
                        };
                        if (string.IsNullOrEmpty(createCameraImageRequest.Payload))
                        {
                            log.LogMessage(Message.MQTT_OUT_ERROR, "Missing camera image data", "", nameof(SmartHubDownloadCameraImage), null, 10);
                            if (!string.IsNullOrEmpty(handlerParams.Request.FeedbackTopic))
                            {
                                PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: Missing camera image data");
                            }
                            return;
                        }

                        // The image goes to ResponseTopic, not FeedbackTopic, which carries only
                        // progress.
                        await MqttListener.Instance.PublishAsync(handlerParams.Request.ResponseTopic, createCameraImageRequest, usersPublicKey);
                        log.LogMessage(Message.MQTT_OUT, "OUT", "", nameof(SmartHubDownloadCameraImage), null, 10);
                    }
                    else
                    {
                        throw new Exception("Error downloading camera image, http error: " + response.StatusCode);
                    }
                }
                else
                {
                    log.LogMessage(Message.MQTT_OUT_ERROR, "Missing Smart control for camera data", "", nameof(SmartHubDownloadCameraImage), null, 10);
                    if (!string.IsNullOrEmpty(handlerParams.Request.FeedbackTopic))
                    {
                        PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: Missing Smart control for camera data");
                    }
                    return;
                }
            }
            catch (Exception exc)
            {
                log.LogMessage(Message.SMART_HUB_COMMAND, "Failed to download camera image: " + exc.Message, "", nameof(ProcessCommandAsync), null, 1);
                if (!string.IsNullOrEmpty(handlerParams.Request.FeedbackTopic))
                {
                    PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to download camera image");
                }
                return;
            }
            // COMPLETED is reached only after a successful publish, since every other path returns
            // earlier.
            if (!string.IsNullOrEmpty(handlerParams.Request.FeedbackTopic))
            {
                PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: Downloading camera image operation completed");
            }
        }

    }
}
