/*
 * Routes decrypted smart-hub requests, such as data export, macros, sensor data and dimmer values,
 * to a command processor chosen by message type. Once the base checks pass, it logs the type and
 * payload and creates a new processor for that type. It then awaits that processor with the user's
 * public key and returns true. Unlisted types return false.
 */
using Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors;
using Fentevo.FentevoLib.Logger;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers
{
    public class SmartHubMessageHandler : MqttMsgHandlerBase, IMqttMessageHandler
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubMessageHandler), "");

        public async Task<bool> ProcessMessageAsync(MqttMsgHandlerParameters messageInfo)
        {
            // Any false from the shared checks, such as an expired timestamp or a bad signature,
            // ends handling before the type is even logged here.
            if (!await base.ProcessMessageAsync(messageInfo))
            {
                return false;
            }

            if (messageInfo.Request == null)
            {
                log.LogMessage(Message.lmOut, "Request Type is null", "", "ProcessMessageAsync");
                return false;
            }

            log.LogMessage(Message.lmOut, "SmartHubMessageHandler Request Type: " + messageInfo.Request.MessageType.ToString(), "", "ProcessMessageAsync");
            // The whole decrypted payload is logged at output level for every type routed here.
            log.LogMessage(Message.lmOut, "Request payload: " + messageInfo.Request.Payload, "", "ProcessMessageAsync");

            ISmartHubCommandProcessor cmdProcessor;
            // A new processor instance is made for each message, so this handler keeps no
            // processor between messages.
            switch (messageInfo.Request.MessageType)
            {
                case CloudMessageTypes.smGetExportData:
                    cmdProcessor = new SmartHubDataExport();
                    break;               
                case CloudMessageTypes.smExecuteMacro:
                    cmdProcessor = new SmartHubExecuteMacro2();
                    break;
                case CloudMessageTypes.smChangeMacro:
                    cmdProcessor = new SmartHubChangeMacro2();
                    break;                
                case CloudMessageTypes.smGetDataRevision:
                    cmdProcessor = new SmartHubDataRevision();
                    break;
                case CloudMessageTypes.smGetIOAllStatuses:
                    cmdProcessor = new SmartHubDeviceIOAllStatuses();
                    break;

                // These five are taken from the nested Editing namespace rather than through the
                // usings.
                case CloudMessageTypes.smAddTraceMessage:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubAddTraceMessage();
                    break;
                case CloudMessageTypes.smAddViewObject:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubAddViewObject();
                    break;
                case CloudMessageTypes.smEditViewObject:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditViewObject(); 
                    break;               
                case CloudMessageTypes.smDownloadCameraImage:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDownloadCameraImage();
                    break;
                case CloudMessageTypes.smDownloadLayoutImages:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDownloadLayoutImages();
                    break;

                case CloudMessageTypes.smGetSensorData:
                    cmdProcessor = new SmartHubGetSensorData();
                    break;
                case CloudMessageTypes.smClientConnectionState:
                    cmdProcessor = new SmartHubConnectionState();
                    break;
                case CloudMessageTypes.smPublishLightDimmerValues:
                    // The dimmer processor is named through the
                    // Application.Services.SmartHubCommandProcessors namespace, where its class is
                    // declared.
                    cmdProcessor = new Application.Services.SmartHubCommandProcessors.SmartHubPublishDimmerValues();
                    break;
                // Types not listed return false, and this handler publishes nothing for them.
                default:
                    return false;
            }
            // True means a processor ran, not that it succeeded. The dimmer processor, for
            // example, catches and logs its own exceptions and still completes normally.
            await cmdProcessor.ProcessCommandAsync(messageInfo, messageInfo.UsersPublicKey);

            return true;
        }
    }
}
