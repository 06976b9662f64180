/*
 * Rejects every add-group request: after initialising from the message, it reports an ERROR at 100
 * percent and writes nothing.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubAddGroup : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubAddGroup));
        public async Task ProcessCommandAsync(MqttMsgHandlerParameters message, RSAHelper usersPublicKey)
        {
            Init(message, usersPublicKey);
            log.LogMessage(Message.enDEBUG9001, LibResourceString.IN, "", "ProcessCommandAsync");
            // No STARTED or COMPLETED progress is sent, so this single ERROR is the only reply the
            // caller gets.
            PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: Adding group is not allowed");
        }
    }
}
