using System;
using System.Collections.Generic;
using PelmeRia.Definitions;
using System.Collections.Concurrent;
using Fentevo.FentevoLib.Logger;

namespace PelmeRia.Manager
{
    /// <summary>
    /// Line for the older protocol. All controllers share the one stream opened by the first
    /// controller added.
    /// </summary>
    class FentevoCommunicationLine : FentevoCommunicationLineBase, IFentevoCommunicationLine
    {
        IFentevoCommunicationStream CommunicationStream;
        IMessageLog logger = null;

        public FentevoCommunicationLine(FentevoData parameters) : base(parameters)
        {
            logger = MessageLogFactory.GetMessageLogger();
            Protocol = CommunicationProtocol.OLD_PROTOCOL;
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
            this.Controllers.TryAdd(c.Controller.GetId(), c);
            // The first controller connects and supplies the stream. Later controllers reuse it
            // rather than opening their own.
            if (CommunicationStream != null)
            {
                c.Controller.SetCommunicationStream(CommunicationStream);
            }
            else
            {
                c.Controller.Connect();
                CommunicationStream = c.Controller.GetCommunicationStream();
            }
        }

        public void Close()
        {
            // Closes only the shared stream. The reference is kept, and a USB stream reopens on
            // its next use.
            if(CommunicationStream != null) CommunicationStream.Close();
        }

		public new void Dispose()
		{
			logger.LogMessage(MessageFGA.DEBUG, "Disposing communicatin line IN", CommLineId.ToString(), "Dispose", null, 10);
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
