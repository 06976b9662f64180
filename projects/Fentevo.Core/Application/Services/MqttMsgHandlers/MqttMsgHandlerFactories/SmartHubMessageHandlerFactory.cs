using Fentevo.Listeners;

namespace Fentevo.Application.Services.MqttMsgHandlers.MqttMsgHandlerFactories
{
	/// <summary>
	/// Class for creating SmartHubMessageHandler object
	/// </summary>
	public class SmartHubMessageHandlerFactory: IMqttMsgHandlerFactory
	{
		public IMqttMessageHandler GetMqttMsgHandler()
		{
			// A fresh SmartHubMessageHandler per call; the factory itself holds no state.
			return new SmartHubMessageHandler();
		}
	}
}
