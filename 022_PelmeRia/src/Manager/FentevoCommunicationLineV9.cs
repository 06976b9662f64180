using Fentevo.FentevoLib.Logger;
using PelmeRia.Definitions;
using System;
using System.Linq;
using System.Collections.Generic;
using LanneNex;

namespace PelmeRia.Manager
{
	/// <summary>
	/// Communication line for V9 controllers. All I/O goes through the SDK line object, which can
	/// optionally be encrypted with a key.
	/// </summary>
	public class FentevoCommunicationLineV9 : FentevoCommunicationLineBase, IFentevoCommunicationLine
	{
		private SDKCommunicationLineM commLine;
		private CommType commLineType;
		IMessageLog logger = null;

		public FentevoCommunicationLineV9(FentevoData parameters) : base(parameters)
		{
			logger = MessageLogFactory.GetMessageLogger();

			Protocol = CommunicationProtocol.PROTOCOL_V9;

			// Transport is parsed as a CommType enum name. An unknown value makes construction
			// fail.
			if (!Enum.TryParse(parameters.Get("Transport"), out commLineType))
			{
				throw new FentevoException("Can't create communication line. Invalid Transport type.");
			}

			byte[] key = parameters.Get("KeyV9Current", (byte[])null);
			// A key is used only when KeyV9Current is present. Otherwise the SDK is created
			// without one.
			bool useKey = key is byte[];

			if (useKey)
			{
				logger.LogMessage(MessageV9.COMM_CUSTOMV9KEY, "Custom V9 CommKey enabled on CommId=" + CommLineId, "", "FentevoCommunicationLineV9");
			}
			else
			{
				logger.LogMessage(MessageV9.COMM_CUSTOMV9KEY, "Custom V9 CommKey disabled on CommId=" + CommLineId, "", "FentevoCommunicationLineV9");
			}

			switch (commLineType)
			{
				case CommType.SOCKET:
					IPAddress = parameters.Get("Host");
					SocketPort = parameters.Get("Port", SocketPort);
					UInt16 comTo = Convert.ToUInt16(parameters.Get("ComCommunicationTimeout"));

					if (useKey)
						commLine = new SDKCommunicationLineM(CommLineId, IPAddress, (UInt16)SocketPort, comTo, true, key);
					else
						commLine = new SDKCommunicationLineM(CommLineId, IPAddress, (UInt16)SocketPort, comTo, true);

					break;

				case CommType.SERIAL:
					ComPort = parameters.Get("ComPort");

					uint baud = (uint)parameters.Get("SerialBaud", SupportedBaudRate.FENTEVO_BR_19200);

					byte parity;
					switch (parameters.Get("SerialParity", SupportedParity.PAR_NONE))
					{
						case SupportedParity.PAR_ODD:
							parity = Convert.ToByte('o');
							break;
						case SupportedParity.PAR_EVEN:
							parity = Convert.ToByte('e');
							break;
						case SupportedParity.PAR_NONE:
						default:
							parity = Convert.ToByte('n');
							break;
					}

					byte stopb = 0;
					// Only the string "2" selects 2 stop bits. Any other value leaves 0.
					if (parameters.Get("SerialStop", true) == "2")
					{
						stopb = 2;
					}

					comTo = (UInt16)parameters.Get("ComCommunicationTimeout", 2000);
					// Serial timeouts are clamped up to 200 ms. For example, 150 becomes 200.
					if (comTo < 200)
					{
						logger.LogMessage(MessageFTD.ERROR, "V9 Serial communication timeout below 200ms, using 200ms instead. CommId=" + CommLineId, "", "FentevoCommunicationLineV9");
						comTo = 200;
					}

					if (useKey)
						commLine = new SDKCommunicationLineM(CommLineId, ComPort, baud, parity, stopb, comTo, key); // serial port
					else
						commLine = new SDKCommunicationLineM(CommLineId, ComPort, baud, parity, stopb, comTo); // serial port

					break;
			}
		}

		public void Add(ControllerContainer c)
		{
			int res = commLine.AddController(c.Controller.GetAddress());

			// An address that is already attached is accepted, so adding the same controller again
			// still registers it.
			if (res == SDKV9ErrorsM.Success || res == SDKV9ErrorsM.ControllerAlreadyAttached)
			{
				c.CommunicationLine = (IFentevoCommunicationLine)this;
				this.Controllers.TryAdd(c.Controller.GetId(), c);

				// Add protocol Readers
				for (int i = 1; i <= 16; i++)
				{
					byte reader_address = c.Controller.GetProtocolReaderAddress(i);
					if (reader_address > 0)
					{
						commLine.AddController(reader_address);
					}
				}

				// The cast requires a V9 controller in the container.
				if (commLine != null)
				{
					((PelmeRia.Controllers.V9.FentevoV9Controller)c.Controller).SetCommunicationLine(commLine);
				}
				else
				{
					throw new FentevoException("Can't add controller to communication line. Communication line missing.");
				}
			}
		}

		public void Close()
		{
			logger.LogMessage(MessageFGA.DEBUG, "IN", "", "Close", null, 10);
			// lineLocker serializes close against other users of the SDK line. The line is
			// disposed only if it is currently connected.
			lock (lineLocker)
			{
				if ((commLine != null) && (commLine.IsConnected())) 
					commLine.Dispose();
				else
					logger.LogMessage(MessageFGA.DEBUG, "Line already closed or null", "", "Close", null, 10);

			}
		}

		/// <summary>
		/// Pings controller communication line to determine controller availability
		/// </summary>
		/// <param name="controllerAddress">8-bit controller address</param>
		/// <returns>Controller status or null if no acknowledge received</returns>
		public byte[] Ping(byte controllerAddress = 0)
		{
			byte[] res;

			if (!commLine.IsConnected())
			{
				// A failed reconnect is only logged, and the ping is still attempted.
				int r = commLine.Reconnect();
				if (r < SDKV9ErrorsM.Success)
				{
					logger.LogMessage(MessageGA.COMMLINE_NOT_CONNECTED,
						"Error opening communication line CommId=" + CommLineId + ". Error=" + r,
						"", "Ping");
				}
			}

			int cmdId;
			if (controllerAddress > 0)
			{
				cmdId = commLine.PingProtocolReaders(controllerAddress);
			}
			else
			{
				cmdId = commLine.Ping();
			}
			if (cmdId > 0)
			{
				// Zero bytes are filtered out of the reply, leaving only the non-zero addresses.
				res = commLine.GetReplyData(cmdId).Where(a => a > 0).ToArray();
			}
			else
			{
				// A non-positive command id yields an empty array, not null.
				res = new byte[0];
			}

			return res;
		}

		public new void Dispose()
		{
			logger.LogMessage(MessageFGA.DEBUG, "Disposing communicatin line IN", "Dispose", CommLineId.ToString());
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
