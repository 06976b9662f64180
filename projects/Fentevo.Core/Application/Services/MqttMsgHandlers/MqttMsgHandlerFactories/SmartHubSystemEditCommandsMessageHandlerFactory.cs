/*
 * Creates a fresh SmartHubSystemEditCommandsMessageHandler on every call, so no handler instance
 * is shared between messages.
 */
using Fentevo.Listeners;
using Fentevo.Application.Services.MqttMsgHandlers;

namespace Fentevo.Application.Services.MqttMsgHandlers.MqttMsgHandlerFactories
{
	public class SmartHubSystemEditCommandsMessageHandlerFactory:IMqttMsgHandlerFactory
	{
		public IMqttMessageHandler GetMqttMsgHandler()
		{
			return new SmartHubSystemEditCommandsMessageHandler();
		}
	}
}
