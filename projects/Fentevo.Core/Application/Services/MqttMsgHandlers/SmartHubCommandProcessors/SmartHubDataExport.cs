/*
 * Handles a data-export command: after Init it requires a non-null user key and asks
 * HardwareRepository to publish a database export to the request's ResponseTopic.
 */
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors
{
  public class SmartHubDataExport : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
  {
    private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDataExport), "");


    public async Task ProcessCommandAsync(Models.Cloud.MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
      Init(handlerParams, usersPublicKey);

      log.LogMessage(Message.METHOD_IN, "", "ProcessCommandAsync", null, -1);
      // The key check runs before any export, so a null key ends the command with an exception
      // instead of a publish.
      ArgumentNullException.ThrowIfNull(usersPublicKey);

      if (request != null)
      {
        await HardwareRepository.MqttPublishDatabaseExport(request.ResponseTopic, usersPublicKey);
      }
    }
  }
}
