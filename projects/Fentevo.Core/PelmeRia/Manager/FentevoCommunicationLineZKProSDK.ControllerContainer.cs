/*
 * Runs a line whose controllers connect on their own. The constructor records the endpoint for the
 * transport type so BelongsTo can match it, and Add registers a container and points it back at
 * this line. Close disconnects every controller but keeps them registered, while Dispose disposes
 * and removes them before Close runs.
 */
using Fentevo.FentevoLib.Logger;
using PelmeRia.Definitions;
using System;
using System.Collections.Generic;

namespace PelmeRia.Manager
{
	public class FentevoCommunicationLineZKProSDK : FentevoCommunicationLineBase, IFentevoCommunicationLine
	{
		IMessageLog logger = MessageLogFactory.GetMessageLogger(typeof(FentevoCommunicationLineZKProSDK), "");
		public FentevoCommunicationLineZKProSDK(FentevoData parameters) : base(parameters)
		{
			logger = MessageLogFactory.GetMessageLogger(typeof(FentevoCommunicationLineZKProSDK), "");
			Protocol = CommunicationProtocol.PROTOCOL_ZK_PRO_SDK;
			switch (Type)
			{
				case CommType.SERIAL:
					ComPort = parameters.Get("ComPort");
					break;
				case CommType.SOCKET:
					IPAddress = parameters.Get("Host");
					SocketPort = parameters.Get("Port", SocketPort);
					break;
				case CommType.USB:
					USBSerialNumber = parameters.Get("USBSerialNumber");
					break;
			}
		}

		public void Add(ControllerContainer c)
		{
			c.CommunicationLine = this;
			// TryAdd keeps the first container when a controller id is already registered; the
			// back-reference is set either way.
			this.Controllers.TryAdd(c.Controller.GetId(), c);
		}

		public void Close()
		{
			logger.LogMessage(MessageFGA.DEBUG, "IN", "", "Close", null, 10);
			foreach (ControllerContainer c in this.Controllers.Values)
			{
				logger.LogMessage(MessageFGA.DEBUG, "Disconnecting controller " + c.Controller.GetId().ToString(), "", "Close", null, 10);
				c.Controller.Disconnect();
			}

		}

		public new void Dispose() {
			logger.LogMessage(MessageFGA.DEBUG, "IN ", CommLineId.ToString(), "Dispose", null, 10);
            base.Dispose();
            foreach (ControllerContainer c in this.Controllers.Values)
			{
				c.Dispose();
			}
			this.Controllers.Clear();
			Close();
		}
	}
}
