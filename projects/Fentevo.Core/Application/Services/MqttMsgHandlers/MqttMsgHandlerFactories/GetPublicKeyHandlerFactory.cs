/*
 * Supplies a new GetPublicKeyHandler each time a handler is requested.
 */
using Fentevo.Listeners;

namespace Fentevo.Application.Services.MqttMsgHandlers.MqttMsgHandlerFactories
{
	public class GetPublicKeyHandlerFactory:IMqttMsgHandlerFactory
	{
		public IMqttMessageHandler GetMqttMsgHandler()
		{
			return new GetPublicKeyHandler();
		}
	}
}
