using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using System.Threading.Tasks;

namespace Fentevo.SmartHub.Services.SmartHubCommandProcessors
{
    public interface ISmartHubCommandProcessor
    {
        /// <summary>
        /// The users public key is passed with each command it handles.
        /// </summary>
        Task ProcessCommandAsync(MqttMsgHandlerParameters message, RSAHelper usersPublicKey);
    }
}
