/*
 * Runs a line for the V9 protocol over the SDK communication object. Update disposes and drops
 * every controller, closes the old SDK line, and builds a new one for socket or serial from the
 * parameters, passing the V9 key when one is set. AddController attaches a controller and its
 * protocol readers to that SDK line and hands the line to the controller, while Ping and
 * PingProtocolReaders ask the SDK line which addresses answer.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.SDK.V9;
using PelmeRia.Controllers.V9;
using PelmeRia.Definitions;
using System;
using System.Linq;
using System.Collections.Generic;

namespace PelmeRia.Manager
{
	public class FentevoCommunicationLineV9 : FentevoCommunicationLineBase, IFentevoCommunicationLine
	{
		public event EventHandler<FentevoDeviceStatus> OnStatusChanged;
		private SDKCommunication commLine;
		private CommType commLineType;
		/// <summary>
		/// Serializes Close; being private with the same name, it hides the base lineLocker.
		/// </summary>
		private readonly object lineLocker = new object();
		IMessageLog logger = null;

		public FentevoCommunicationLineV9(int id, FentevoData parameters) : base(id, parameters)
		{
			Update(parameters);
		}

		/// <summary>
		/// Opens a new SDK line for the parameters; the controllers are added again after an update.
		/// </summary>
		public void Update(FentevoData parameters)
		{
			base.Update(parameters);
			foreach (var controller in Controllers.Values)
				controller.Dispose();
			Controllers.Clear();
			// Set here because the constructor leaves it unset and Close below logs through it.
			logger = MessageLogFactory.GetMessageLogger();
			Close();

			Protocol = CommunicationProtocol.PROTOCOL_V9;

			// Transport must parse as a CommType name; a missing or unknown value throws.
			if (!Enum.TryParse(parameters.Get("Transport"), out commLineType))
			{
				throw new FentevoException("Can't create communication line. Invalid Transport type.");
			}

			byte[] key = parameters.Get("KeyV9Current", (byte[])null);
			// useKey is true only when KeyV9Current yields a byte array; otherwise the SDK line is
			// built without a key.
			bool useKey = key is byte[];

			if (useKey)
			{
				logger.LogMessage(Message.FENVIROInfo, "Custom V9 CommKey enabled on CommId=" + Id, "", "FentevoCommunicationLineV9");
			}
			else
			{
				logger.LogMessage(Message.FENVIROInfo, "Custom V9 CommKey disabled on CommId=" + Id, "", "FentevoCommunicationLineV9");
			}

			// Only socket and serial build a new SDK line; any other parsed transport leaves
			// commLine unchanged.
			switch (commLineType)
			{
				case CommType.SOCKET:
					Hostname = parameters.Get("Host");
					SocketPort = parameters.Get("Port", SocketPort);
					// The socket timeout is used as given, without the 200 ms floor that serial
					// applies.
					UInt16 comTo = Convert.ToUInt16(parameters.Get("ComCommunicationTimeout"));

					if (useKey)
						commLine = new SDKCommunication(Id, Hostname, (UInt16)SocketPort, comTo, true, key);
					else
						commLine = new SDKCommunication(Id, Hostname, (UInt16)SocketPort, comTo, true);

					break;

				case CommType.SERIAL:
					ComPort = parameters.Get("ComPort");

					uint baud = (uint)parameters.Get("SerialBaud", SupportedBaudRate.FENTEVO_BR_19200);

					byte parity;
					// The parity setting becomes the SDK's letter code: odd gives 'o', even gives
					// 'e', none or anything else gives 'n'.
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
					// Stop bits are 2 only when the setting reads "2"; any other value passes 0.
					if (parameters.Get("SerialStop", true) == "2")
					{
						stopb = 2;
					}

					// The serial timeout defaults to 2000 ms and is raised to 200 ms when lower,
					// so a setting of 150 becomes 200.
					comTo = (UInt16)parameters.Get("ComCommunicationTimeout", 2000);
					if (comTo < 200)
					{
						logger.LogMessage(Message.Warning, "V9 Serial communication timeout below 200ms, using 200ms instead. CommId=" + Id, "", "FentevoCommunicationLineV9");
						comTo = 200;
					}

					if (useKey)
						commLine = new SDKCommunication(Id, ComPort, baud, parity, stopb, comTo, key); // serial port
					else
						commLine = new SDKCommunication(Id, ComPort, baud, parity, stopb, comTo); // serial port

					break;
			}
		}

		/// <summary>
		/// Attaches the controller's address to the SDK line, then the addresses of its protocol
		/// readers, and hands the line to the controller. An address the SDK line refuses throws its
		/// error.
		/// </summary>
		public IFentevoController AddController(int id, FentevoData parameters)
		{
			var controller = new FentevoV9Controller(id, OnStatusChanged);
			controller.Add(parameters);
			int res = commLine.AddController(controller.Address);

			// An address already attached counts as success, so adding a controller again does not
			// fail.
			if (res == SDKV9Errors.Success || res == SDKV9Errors.ControllerAlreadyAttached)
			{
				this.Controllers.TryAdd(id, controller);

				// Add protocol Readers
				for (int i = 1; i <= 16; i++)
				{
					byte reader_address = controller.GetProtocolReaderAddress(i);
					if (reader_address > 0)
					{
						commLine.AddController(reader_address);
					}
				}

				controller.SetCommunicationLine(commLine);
				return controller;
			}
			// A refused address goes to CheckReply first; if that returns, the generic exception
			// carries the SDK code.
			FentevoControllerBase.CheckReply(res);
			throw new FentevoException("Can't add controller to communication line. SDK reply " + res + ".");
		}

		public void Close()
		{
			logger.LogMessage(Message.MSG_DEBUG, "IN", "", "Close", null, 10);
			lock (lineLocker)
			{
				// The SDK line is disposed only while connected; a disconnected line is only
				// logged.
				if ((commLine != null) && (commLine.IsConnected())) 
					commLine.Dispose();
				else
					logger.LogMessage(Message.MSG_DEBUG, "Line already closed or null", "", "Close", null, 10);

			}
		}

		public byte[] Ping(TaskProgress progress = null)
		{
			// Address 0 selects the plain line ping in the private Ping.
			return Ping((byte)0);
		}

		public byte[] PingProtocolReaders(byte controllerAddress, TaskProgress progress = null)
		{
			return Ping(controllerAddress);
		}

		/// <summary>
		/// Pings controller communication line to determine controller availability
		/// </summary>
		/// <param name="controllerAddress">8-bit controller address</param>
		/// <returns>Controller status or null if no acknowledge received</returns>
		private byte[] Ping(byte controllerAddress)
		{
			byte[] res;

			// A dropped line is reconnected first; a failed reconnect is only logged and the ping
			// still goes ahead.
			if (!commLine.IsConnected())
			{
				int r = commLine.Reconnect();
				if (r < SDKV9Errors.Success)
				{
					logger.LogMessage(Message.DebugError,
						"Error opening communication line CommId=" + Id + ". Error=" + r,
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
			// A positive command id means the SDK accepted the ping; zero bytes are removed from
			// the reply, so a reply of 0, 5, 0, 12 gives 5 and 12.
			if (cmdId > 0)
			{
				byte[] data = new byte[0];
				commLine.GetReplyData(cmdId, ref data);
				res = data.Where(a => a > 0).ToArray();
			}
			else
			{
				res = new byte[0];
			}

			return res;
		}

		/// <summary>
		/// Hides the base Dispose: it sets the flag that ends operation processing, then closes the
		/// SDK line.
		/// </summary>
		public new void Dispose()
		{
			logger.LogMessage(Message.MSG_DEBUG, "Disposing communicatin line IN", "Dispose", Id.ToString());
            base.Dispose();
			Close();
		}

	}
}
