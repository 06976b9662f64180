/*
 * Command processor that asks SmartDeviceStatusPublisher to publish dimmer values, passing along
 * the user's public key and the handler parameters. Exceptions are caught and logged with their
 * message and are not rethrown. The awaiting handler therefore sees a normal completion either
 * way.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.SmartHubCommandProcessors
{
    public class SmartHubPublishDimmerValues : ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubPublishDimmerValues), "");
        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, FentevoLib.Utils.RSAHelper usersPublicKey)
        {
            log.LogMessage(Message.lmIn, "IN", "", "ProcessCommandAsync", null, -1);
            try
            {
                await SmartDeviceStatusPublisher.PublishDimmerValues(usersPublicKey, handlerParams);
                log.LogMessage(Message.lmIn, "Sending dimmmer values to mobile application is completed", "", "ProcessCommandAsync", null, 1);

            }
            catch (Exception e)
            {
                // Only the exception message is logged; the exception object itself is passed as
                // null.
                log.LogMessage(Message.lmIn, "Failed to get dimmer values: " + e.Message, "", "ProcessCommandAsync", null, 1);

            }
        }
    }
}
