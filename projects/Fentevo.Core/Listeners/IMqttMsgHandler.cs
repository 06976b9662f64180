using SessionStatus = Fentevo.Application.Managers.SessionStatus;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Models.Cloud;

namespace Fentevo.Listeners
{
    public delegate SessionStatus SessionValidationHandlerDelegate(string token, out Guid sessionGuid, out string mqttClientId);

    /// <summary>
    /// MQTT message handler interface for external handlers
    /// </summary>
    public interface IMqttMessageHandler
    {
        /// <summary>
        /// Message has been received, process it
        /// </summary>
        /// <param name="message"></param>
        /// <returns>True if need to send reply message, false otherwise</returns>
        Task<bool> ProcessMessageAsync(MqttMsgHandlerParameters message);
    }

    /// <summary>
    /// Used for resolution of binded type for DI
    /// </summary>
    public interface IMqttMsgHandlerFactory
    {
        /// <summary>
        /// Returns instance of IMqttMessageHandler as declared in Program.cs
        /// </summary>
        /// <returns></returns>
        IMqttMessageHandler? GetMqttMsgHandler();
    }
}
