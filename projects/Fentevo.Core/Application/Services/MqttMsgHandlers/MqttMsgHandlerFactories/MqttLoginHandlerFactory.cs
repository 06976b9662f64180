/*
 * Supplies a new MqttLoginHandler each time a handler is requested.
 */
using Fentevo.Listeners;

namespace Fentevo.Application.Services.MqttMsgHandlers.MqttMsgHandlerFactories
{
	public class MqttLoginHandlerFactory : IMqttMsgHandlerFactory
	{
		public IMqttMessageHandler GetMqttMsgHandler()
		{
			return new MqttLoginHandler();
		}
	}
}
