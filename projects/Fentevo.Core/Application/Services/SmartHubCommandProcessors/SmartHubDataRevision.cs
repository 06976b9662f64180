/*
 * Answers a smart-hub request by publishing a LastChanges message to the topic "/app/" followed by
 * the requesting MQTT client id, passing the user's RSA helper along. The payload is the last
 * hardware-relevant database change time in the sortable "s" pattern (yyyy-MM-ddTHH:mm:ss). The
 * incoming request payload is not read.
 */
using System.Text.Json;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Domain;
using Fentevo.Models.Cloud;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Utils;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using Fentevo.Listeners;
using Fentevo.Rest.Services;
using Fentevo.Application.Managers;
using Fentevo.Domain.Shared;
using System.Threading.Channels;
using System;

namespace Fentevo.Application.Services.SmartHubCommandProcessors;

public class SmartHubDataRevision : ISmartHubCommandProcessor
{
public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
        CloudRequest cloudRequest = new CloudRequest
        {
            MessageType = CloudMessageTypes.LastChanges,
            Payload = CodeksConfigManager.LastDbChangeForHardware.ToString("s")
        };
        await MqttListener.Instance.PublishAsync("/app/" + handlerParams.MqttClientId, cloudRequest, usersPublicKey);
    }
}
