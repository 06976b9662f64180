/*
 * Replies to a data-revision query with the last hardware database change time, formatted with the
 * sortable "s" pattern, to the requesting client's /app/ topic. It does not derive from the base
 * class, so no Init runs.
 */
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors
{
  public class SmartHubDataRevision : ISmartHubCommandProcessor
  {
    public async Task ProcessCommandAsync(Models.Cloud.MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
      CloudRequest cloudRequest = new()
      {
        MessageType = CloudMessageTypes.DownloadSmartHouseDataRevision,
        Payload = CodeksConfigManager.LastDbChangeForHardware.ToString("s")
      };

      await MqttListener.Instance.PublishAsync("/app/" + handlerParams.MqttClientId, cloudRequest, usersPublicKey);
    }
  }
}
