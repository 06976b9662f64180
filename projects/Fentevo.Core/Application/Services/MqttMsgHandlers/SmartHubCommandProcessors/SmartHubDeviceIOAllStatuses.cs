/*
 * Republishes every smart-device status on request: after Init it calls the static
 * ClearPublishedStatuses, then has a new SmartDeviceStatusPublisher run PublishAll(false). The
 * clear comes first, so it takes effect before the publish.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors
{
  public class SmartHubDeviceIOAllStatuses : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
  {
    private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDeviceIOAllStatuses), "");

    public async Task ProcessCommandAsync(Models.Cloud.MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
      Init(handlerParams, usersPublicKey);

      log.LogMessage(Message.METHOD_IN, "", "ProcessCommandAsync", null, -1);

      SmartDeviceStatusPublisher.ClearPublishedStatuses();
      var statusPublisher = new SmartDeviceStatusPublisher();
      await statusPublisher.PublishAll(false);

      log.LogMessage(Message.METHOD_OUT, "", "ProcessCommandAsync");

    }
  }
}
