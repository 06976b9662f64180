/*
 * Answers a connection-state query: it reads whether the hub's MQTT client is connected, logs the
 * state, and publishes it as text in a GetSmartHubConnectedState message to the requesting
 * client's /app/ topic.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors
{
  public class SmartHubConnectionState : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
  {
    private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubConnectionState), "");

    public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
      Init(handlerParams, usersPublicKey);

      log.LogMessage(Message.METHOD_IN, "", "ProcessCommandAsync", null, -1);

      // The payload is the ToString form of this value, so the client receives text rather than a
      // structured value.
      var status = MqttListener.Instance.IsMQTTClientConnected();

      //CloudRequest - MessageType, Payload 
      CloudRequest cloudRequest = new()
      {
        MessageType = CloudMessageTypes.GetSmartHubConnectedState,
        Payload = status.ToString()
      };

      log.LogMessage(Message.STATE_INFO, "Smart Hub Connected State is " + cloudRequest.Payload.ToString() + ".", "", "ConnectedStateInfo");

      await MqttListener.Instance.PublishAsync("/app/" + handlerParams.MqttClientId, cloudRequest, usersPublicKey);
    }
  }
}
