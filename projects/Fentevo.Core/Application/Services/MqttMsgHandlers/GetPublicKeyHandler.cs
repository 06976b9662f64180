/*
 * Answers a public-key request by publishing the server RSA public key as PEM to the request's
 * response topic. The key is tagged with the application enum value parsed from the key's name.
 * Returns false when there is no request or when that name is not an enum member.
 */
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using Fentevo.Rest.Shared.Cloud;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers
{
    public class GetPublicKeyHandler : MqttMsgHandlerBase, IMqttMessageHandler
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(GetPublicKeyHandler), "");

        public async Task<bool> ProcessMessageAsync(MqttMsgHandlerParameters messageInfo)
        {
            await base.ProcessMessageAsync(messageInfo);

            if (messageInfo.Request == null)
            {
                return false;
            }

            // Enum.TryParse is case-sensitive here and also accepts numeric text, so a key name
            // that differs only in case fails and nothing is published.
            bool parseOk = Enum.TryParse<FentevoApplications>(CodeksConfigManager.ServerRsaKey.KeyName, out var keyName);
            if (!parseOk)
            {
                log.LogMessage(Message.lmError, "Unable to parse RsaHelper keyname", "", "ProcessCommandAsync", null, 1);
                return false;
            }

            var response = new GetPublicKeyResponse()
            {
                PublicKey = CodeksConfigManager.ServerRsaKey.ExportPublicToPem(),
                Application = keyName

            };

            var message = new CloudRequest()
            {
                MessageType = CloudMessageTypes.smGetPublicKeyResponse,
                Payload = JsonSerializer.Serialize(response),  
            };

            // Null is passed where the other handlers pass the user's key.
            await MqttListener.Instance.PublishAsync(messageInfo.Request.ResponseTopic, message, null);

            return true;
        }
    }
}
