/*
 * Runs a communication line for the older controller protocol. Update closes any previous stream,
 * disposes and drops every registered controller, then builds a serial, socket or USB stream from
 * the base Type. AddController then creates a V7 controller on that stream or a standalone reader
 * controller, and adds and connects it before registering it under its id. Dispose sets the base
 * flag that stops operation processing and then closes the stream.
 */
using System;
using System.Collections.Generic;
using PelmeRia.Definitions;
using System.Collections.Concurrent;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Controllers.StandaloneReader;
using PelmeRia.Controllers.V7;

namespace PelmeRia.Manager
{
    /// <summary>
    /// Line for the older protocol. All V7 controllers share the line's stream; a standalone reader
    /// opens its own on the same transport (socket streams share one pooled connection per host
    /// and port).
    /// </summary>
    class FentevoCommunicationLine : FentevoCommunicationLineBase, IFentevoCommunicationLine
    {
        public event EventHandler<FentevoDeviceStatus> OnStatusChanged;
        IFentevoCommunicationStream CommunicationStream;
        IMessageLog logger = null;

        public FentevoCommunicationLine(int id, FentevoData parameters) : base(id, parameters)
        {
            logger = MessageLogFactory.GetMessageLogger();
            // The constructor calls Update, so Protocol and the stream exist before any controller
            // is added.
            Update(parameters);
        }

        public void Update(FentevoData parameters)
        {
            base.Update(parameters);
            // Protocol falls back to OLD_PROTOCOL when the parameters name none; AddController
            // accepts only V7 and StandaloneReader and throws for any other value.
            Protocol = parameters.Get("Protocol", CommunicationProtocol.OLD_PROTOCOL);
            // The old stream is closed before a new one replaces it; on the first call it is null
            // and skipped.
            CommunicationStream?.Close();
            // Controllers are added again after an update, on the new stream.
            foreach (var controller in Controllers.Values)
                controller.Dispose();
            Controllers.Clear();
            // A transport not listed here leaves CommunicationStream as it was: null, or the
            // stream just closed.
            switch (Type)
            {
                case CommType.SERIAL:
                    CommunicationStream = new FentevoSerialPortCommunicationStream(parameters);
                    break;
                case CommType.SOCKET:
                    CommunicationStream = new FentevoSocketCommunicationStream(parameters);
                    break;
                case CommType.USB:
                    // The USB stream only stores the settings here; the device itself is opened on
                    // the first Scan, Write, Read or Clear.
                    var usbStream = new FentevoUSBCommunicationStream();
                    usbStream.Open(parameters);
                    CommunicationStream = usbStream;
                    break;
            }
        }

        public IFentevoController AddController(int id, FentevoData parameters)
        {
            IFentevoController controller;
            switch (Protocol)
            {
                case CommunicationProtocol.V7:
                    // The event's delegate is passed as it stands at this call, so handlers
                    // attached to OnStatusChanged later do not reach this controller.
                    controller = new FentevoV7Controller(id, OnStatusChanged);
                    controller.SetCommunicationStream(CommunicationStream);
                    break;
                case CommunicationProtocol.StandaloneReader:
                    // The standalone reader gets no stream from the line here.
                    controller = new FentevoStandaloneReaderController(id);
                    break;
                default:
                    throw new FentevoException("AddController:  Controller " + id + " has invalid communication type " + Protocol + ".");
            }
            controller.Add(parameters);
            controller.Connect();
            // TryAdd returns false for an id already registered, which throws after the new
            // controller has already connected.
            if (!Controllers.TryAdd(id, controller))
                throw new FentevoException("Failed to add controller " + controller + ".");
            return controller;
        }

        /// <summary>
        /// Scans every bus address with the find request and returns the addresses that answer.
        /// </summary>
        public byte[] Ping(TaskProgress progress = null)
        {
            // Addresses 0 and 255 are outside the scanned range.
            return CommunicationStream.Scan(1, 254, progress);
        }

        public byte[] PingProtocolReaders(byte controllerAddress, TaskProgress progress = null)
        {
            // The progress, when given, is marked failed before the exception is thrown.
            progress?.Fail(null);
            throw new NotSupportedException("PingProtocolReaders not supported!");
        }

        public void Close()
        {
            if(CommunicationStream != null) CommunicationStream.Close();
        }

		/// <summary>
		/// new hides the base Dispose, so this runs only through this class type; the base call
		/// sets the flag that makes the next processing tick dispose the timer.
		/// </summary>
		public new void Dispose()
		{
			logger.LogMessage(Message.DISPOSE_COMMUNICATION_LINE, "Disposing communicatin line IN", Id.ToString(), "Dispose", null, 10);
            base.Dispose();
			Close();
		}
    }
}
