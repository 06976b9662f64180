/*
 * Sends one ASCII command string to the scale over a new TCP connection and returns the raw reply
 * bytes. The constructor reads host and port from the connection parameters and throws
 * ArgumentException when either is missing or the port is not an integer. SendCommand lets only
 * one caller at a time use this instance's mutex, waiting at most 500 ms for it. It then connects,
 * writes the command, does a single read into a 256-byte buffer and closes the connection, passing
 * the byte count back through the ref parameter. Socket and read-timeout exceptions reach the
 * caller after the mutex is released.
 */
using Fentevo.FentevoLib.Logger;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Fentevo.ScaleManager
{
    internal class ScaleConnectorNet
    {
        private string hostname;
        private int port;

        private Socket clientSocket;

        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ScaleConnectorNet));

        /// <summary>
        /// Held for the whole send-and-read exchange so two calls on this instance never talk to
        /// the scale at once.
        /// </summary>
        private Mutex scaleBusyMutex = new Mutex();

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="connectionParameters">Scale connection parameters</param>
        internal ScaleConnectorNet(Dictionary<string, string> connectionParameters)
        {
            log.LogMessage(Message.Debug, "IN", "", "ScalesConnectorNet", null, 10);
            if (connectionParameters.ContainsKey("ScaleTrapHostname"))
                hostname = connectionParameters["ScaleTrapHostname"];
            else
                throw new ArgumentException("Missing ScaleTrapHostname parameter");

            if (connectionParameters.ContainsKey("ScaleTrapPort"))
            {
                if (!int.TryParse(connectionParameters["ScaleTrapPort"], out port))
                    throw new ArgumentException("Unable to parse ScalesTrapPort parameter");
            }
            else
                throw new ArgumentException("Missing ScalesTrapPort parameter");

        }

        /// <summary>
        /// Sends scale command
        /// </summary>
        /// <param name="command">Command to send</param>
        /// <param name="receivedCount">Receiver data length</param>
        /// <returns></returns>
        /// <exception cref="Exception">Throws exception</exception>
        internal byte[] SendCommand(string command, ref int receivedCount)
        {
            log.LogMessage(Message.Debug, "IN", "command = " + command, nameof(SendCommand), null, 10);

            // A call that cannot get the mutex within 500 ms fails with TimeoutException instead
            // of queueing.
            if (!scaleBusyMutex.WaitOne(500))
            {
                log.LogMessage(Message.ParameterError, "Scale connector busy, unable to connect to scale", "", "ScalesConnectorNet", null, 10);
                throw new System.TimeoutException("Scale connector busy, unable to connect to scale");
            }

            // The returned array is always 256 bytes; only the first receivedCount bytes hold
            // reply data.
            byte[] dataReceived = new byte[256];
            try
            {
                // Each command opens and closes its own connection; no connection is kept between
                // calls.
                TcpClient client = new TcpClient(hostname, port);
                byte[] data  = Encoding.ASCII.GetBytes(command);
                NetworkStream stream = client.GetStream();
                // If the scale sends nothing for 10 seconds, Read throws an IOException, which
                // propagates to the caller.
                stream.ReadTimeout = 10000;
                stream.Write(data, 0, data.Length);
                // A single Read returns whatever has arrived, up to 256 bytes; it returns 0 if the
                // peer closes without sending.
                receivedCount = stream.Read(dataReceived, 0, dataReceived.Length);
                stream.Close();
                client.Close();
            }
            finally
            {
                // Released in finally so a failed connect or read does not block every later call
                // on this instance.
                scaleBusyMutex.ReleaseMutex();
            }

            return dataReceived;
        }
    }
}
