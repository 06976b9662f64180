using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using System.Diagnostics;
using System.Threading;
using PelmeRia.Controllers.V7;

namespace PelmeRia
{
    /// <summary>
    /// Base class, which contain base methods and fields for each class with IFentevoCommunicationStream interface methods (Serial port communication, Network communication).
    /// </summary>
    public class FentevoCommunicationStreamBase
    {
        /// <summary>
        /// The empty second argument is passed through to the logger factory unchanged.
        /// </summary>
        private static readonly IMessageLog Logger = MessageLogFactory.GetMessageLogger(typeof(FentevoCommunicationStreamBase), "");

        private protected readonly FentevoV7Command Command;

        private protected readonly int Timeout;
        private protected readonly double TimeoutMultiplier;
        private protected readonly int Delay;

        private protected readonly int BaudRate;
        private protected readonly int DataBits;
        private protected readonly Parity Parity;
        private protected readonly StopBits StopBits;
        private protected readonly LogLevels LogLevel;

        public FentevoCommunicationStreamBase(FentevoData settings, int defaultTimeout, int defaultDelay)
        {
            Command = new FentevoV7Command();

            // Initialize with default values.
            Timeout = defaultTimeout;
            BaudRate = 19200;
            DataBits = 8;
            Parity = Parity.None;
            StopBits = StopBits.One;
            LogLevel = LogLevels.Warning;

            // Get user defined values (if available).
            if (settings.TryGetValue("ComCommunicationTimeout", out string comTimeout))
                int.TryParse(comTimeout, out Timeout);
            // int.TryParse sets Timeout to 0 on failure, so this also covers unparsable text, not
            // only values of zero or below.
            if (Timeout <= 0)
                Timeout = defaultTimeout;

            // A missing setting, unparsable text or a negative value all fall back to the default
            // delay.
            if (!(settings.TryGetValue("ComDelay", out string delay) && int.TryParse(delay, out Delay)) || Delay < 0)
                Delay = defaultDelay;

            // Only values defined in SupportedBaudRate are accepted; anything else keeps 19200.
            if (settings.TryGetValue("SerialBaud", out string baud) && Enum.TryParse(baud, out SupportedBaudRate baudRate) && Enum.IsDefined(typeof(SupportedBaudRate), baudRate))
                BaudRate = (int)baudRate;
            if (settings.TryGetValue("SerialParity", out string parity) && Enum.TryParse(parity, out SupportedParity parityBits) && Enum.IsDefined(typeof(SupportedParity), parityBits))
                Parity = (Parity)parityBits;
            if (settings.TryGetValue("SerialStop", out string stop) && Enum.TryParse(stop, out SupportedStopBits stopBits) && Enum.IsDefined(typeof(SupportedStopBits), stopBits))
                StopBits = (StopBits)stopBits;

            if (settings.TryGetValue("LogLevel", out string logLevel) && Enum.TryParse(logLevel, out LogLevels level) && Enum.IsDefined(typeof(LogLevels), level))
                LogLevel = level;

            // Calculate time multiplier for transfered data.
            TimeoutMultiplier = (DataBits + GetParityBits(Parity) + GetStopBits(StopBits)) * 1000.0 / BaudRate;
        }

        /// <summary>
        /// Returns the number of parity bits for the given <see cref="Parity"/> bit.
        /// </summary>
        /// <param name="parity">
        /// Parity bit.
        /// </param>
        /// <returns>
        /// <b>0</b>, if <see cref="Parity.None"/>.
        /// <br/>
        /// <b>1</b>, if <see cref="Parity.Even"/>, <see cref="Parity.Odd"/>, <see cref="Parity.Mark"/> or <see cref="Parity.Space"/>.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        private static int GetParityBits(Parity parity)
        {
            switch (parity)
            {
                case Parity.None:
                    return 0;
                case Parity.Odd:
                case Parity.Even:
                case Parity.Mark:
                case Parity.Space:
                    return 1;
                default:
                    throw new ArgumentOutOfRangeException(nameof(parity), parity, "Parity type is not supported!");
            }
        }

        /// <summary>
        /// Returns the number of stop bits for the given <see cref="StopBits"/> type.
        /// </summary>
        /// <param name="stopBits">
        /// Stop bits type.
        /// </param>
        /// <returns>
        /// <b>0</b>, if <see cref="StopBits.None"/>.
        /// <br/>
        /// <b>1</b>, if <see cref="StopBits.One"/>.
        /// <br/>
        /// <b>2</b>, if <see cref="StopBits.Two"/>.
        /// <br/>
        /// <b>1.5</b>, if <see cref="StopBits.OnePointFive"/>.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        private static double GetStopBits(StopBits stopBits)
        {
            switch (stopBits)
            {
                case StopBits.None:
                    return 0;
                case StopBits.One:
                    return 1;
                case StopBits.Two:
                    return 2;
                case StopBits.OnePointFive:
                    return 1.5;
                default:
                    throw new ArgumentOutOfRangeException(nameof(stopBits), stopBits, "StopBits type is not supported!");
            }
        }

        /// <summary>
        /// Adds message to log. Param msgDebugLevel is used as tag.
        /// </summary>
        private protected void Log(Message messageType, string messageKeyword, string parameters = null, string function = null, Exception ex = null, int msgDebugLevel = -1)
        {
            // Only the part of the message type below 1000 is compared with the configured level,
            // so types sharing that remainder are filtered alike.
            if ((int)messageType % 1000 <= (int)LogLevel)
                Logger.LogMessage(messageType, messageKeyword, parameters, function, ex, msgDebugLevel);
        }
    }

    /// <summary>
    /// Class for communication with C12xx controller.
    /// Communicates via the serial port, without the use of drivers.
    /// </summary>
    public class FentevoSerialPortCommunicationStream : FentevoCommunicationStreamBase, IFentevoCommunicationStream, IDisposable
    {
        /// <summary>
        /// Locker serialises every port access, and DelayStopwatch measures the pause since the
        /// last read or write.
        /// </summary>
        private readonly SerialPort SerialPort;
        private readonly object Locker = new object();
        private readonly Stopwatch DelayStopwatch = new Stopwatch();

        /// <summary>
        /// Constructor of this class.
        /// </summary>
        /// <param name="settings">
        /// Use defined settings to configurate <b>SerialPort</b>.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public FentevoSerialPortCommunicationStream(FentevoData settings) : base(settings, 200, 2)
        {
            // Throw exception if port name is not defined.
            if (!settings.TryGetValue("ComPort", out string port) || string.IsNullOrEmpty(port))
                throw new ArgumentOutOfRangeException("ComPort", port, "ComPort is not defined");

            // Set serial port properties.
            SerialPort = new SerialPort(port, BaudRate, Parity, DataBits, StopBits);
            SerialPort.ReadTimeout = Timeout;
            SerialPort.WriteTimeout = Timeout;

            // Start counting time between requests.
            if (Delay > 0)
                DelayStopwatch.Start();
        }

        /// <summary>
        /// Serial ports of this machine, each with the USB serial number of its adapter; the port
        /// list does not tell that number, so it stays null.
        /// </summary>
        public static Dictionary<string, string> Enumerate()
        {
            return SerialPort.GetPortNames().Distinct().ToDictionary(p => p, p => (string)null);
        }

        /// <summary>
        /// Call this function to discover (Scan) all meters and returns their addreses.
        /// </summary>
        /// <param name="start">
        /// Starting address for discovering Fentevo meters.
        /// </param>
        /// <param name="stop">
        /// Ending address for discovering Fentevo meters.
        /// </param>
        /// <returns>
        /// Byte array and each bytes represents founded Fentevo meter address on communications.
        /// </returns>
        public byte[] Scan(byte start, byte stop, TaskProgress progress = null)
        {
            return Command.Scan(this, start, stop, progress);
        }

        /// <summary>
        /// Function sends the data from buffer to communication stream.
        /// </summary>
        /// <param name="buffer">
        /// The buffer from which to copy bytes.
        /// </param>
        /// <param name="offset">
        /// The zero-based byte offset in <paramref name="buffer"/> at which to begin copying bytes.
        /// </param>
        /// <param name="size">
        /// The number of bytes to write.
        /// </param>
        /// <returns>
        /// Number of bytes written.
        /// </returns>
        /// <exception cref="TimeoutException"></exception>
        public int Write(byte[] buffer, int offset, int size)
        {
            int length = 0;
            lock (Locker)
            {
                try
                {
                    // Open communication port if it's closed.
                    if (!SerialPort.IsOpen)
                        SerialPort.Open();

                    // Wait if less time has passed since the last request.
                    if (DelayStopwatch.IsRunning)
                    {
                        // Sleeps only for what is left of the pause, e.g. with a 2 ms delay and 1
                        // ms elapsed it waits 1 ms.
                        long wait = Delay - DelayStopwatch.ElapsedMilliseconds;
                        if (wait > 0)
                            Thread.Sleep((int)wait);
                    }

                    // Set write timeout.
                    SerialPort.WriteTimeout = Timeout + (int)Math.Ceiling(size * TimeoutMultiplier);

                    // Write bytes.
                    SerialPort.Write(buffer, offset, size);
                    length = size;
                }
                catch (InvalidOperationException ex)
                {
                    // InvalidOperationException comes from a port that is not open or was closed,
                    // and is reported to callers as a timeout.
                    Log(Message.CommunicationFailedWrite, "Serial port write failed", ToString(), "Write", ex);
                    throw new TimeoutException();
                }
                catch (TimeoutException ex)
                {
                    Log(Message.CommunicationFailedWrite, "Serial port write failed", ToString(), "Write", ex);
                    throw;
                }
                catch (Exception ex)
                {
                    Log(Message.CommunicationFailedWrite, "Serial port write failed", ToString(), "Write", ex);
                    // Unexpected errors close the port, so the next Write or Read opens it again.
                    Close();
                    throw;
                }
                finally
                {
                    // Restore write timeout to default value.
                    SerialPort.WriteTimeout = Timeout;

                    // Start measuring time between requests.
                    if (DelayStopwatch.IsRunning)
                        DelayStopwatch.Restart();
                }
            }

            return length;
        }

        /// <summary>
        /// Function reads number of bytes from communication stream to buffer.
        /// </summary>
        /// <param name="buffer">
        /// When this method returns, contains the specified byte array with the values between <paramref name="offset"/> and (<paramref name="offset" /> + <paramref name="size"/> - 1) replaced by the bytes read from the communication stream.
        /// </param>
        /// <param name="offset">
        /// The zero-based byte offset in <paramref name="buffer"/> at which to begin copying bytes read.
        /// </param>
        /// <param name="size">
        /// The maximum number of bytes to read.
        /// </param>
        /// <returns>
        /// The total number of bytes read into the buffer. This might be less than the number of bytes requested if that number of bytes are not currently available or zero if the end of communication is reached.
        /// </returns>
        /// <exception cref="TimeoutException"></exception>
        public int Read(ref byte[] buffer, int offset, int size)
        {
            int length = 0;
            lock (Locker)
            {
                try
                {
                    // Open communication port if it's closed.
                    if (!SerialPort.IsOpen)
                        SerialPort.Open();

                    // Calculate timeout if devices communicate at lower speed (eg. 1200baud).
                    int multiply = (int)Math.Ceiling(size * TimeoutMultiplier);
                    SerialPort.ReadTimeout = Timeout + multiply;

                    // Wait until all required bytes are available or the timeout expires.
                    Stopwatch watch = Stopwatch.StartNew();
                    // Polls in steps of the per-request extra time instead of reading byte by
                    // byte. If that extra time rounds to 0, Thread.Sleep(0) only yields the
                    // thread.
                    while (watch.IsRunning && watch.ElapsedMilliseconds < SerialPort.ReadTimeout && SerialPort.BytesToRead < size)
                        Thread.Sleep(multiply);

                    // Read bytes.
                    do
                    {
                        // SerialPort.Read returns whatever is available, so the loop keeps
                        // collecting until size bytes arrive, the buffer empties or the timeout
                        // passes. If nothing arrives, Read throws TimeoutException.
                        length += SerialPort.Read(buffer, offset + length, size - length);
                    } while (watch.IsRunning && watch.ElapsedMilliseconds < SerialPort.ReadTimeout && SerialPort.BytesToRead > 0 && length < size);
                }
                catch (InvalidOperationException ex)
                {
                    Log(Message.CommunicationFailedWrite, "Serial port read failed", ToString(), "Read", ex);
                    throw new TimeoutException();
                }
                catch (TimeoutException ex)
                {
                    Log(Message.CommunicationFailedWrite, "Serial port read failed", ToString(), "Read", ex);
                    throw;
                }
                catch (Exception ex)
                {
                    Log(Message.CommunicationFailedWrite, "Serial port read failed", ToString(), "Read", ex);
                    Close();
                    throw;
                }
                finally
                {
                    // Restore read timeout to default value.
                    SerialPort.ReadTimeout = Timeout;

                    // Start measuring time between requests.
                    if (DelayStopwatch.IsRunning)
                        DelayStopwatch.Restart();
                }
            }

            return length;
        }

        /// <summary>
        /// Flushes communication buffers.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="TimeoutException"></exception>
        public int Clear()
        {
            int count = 0;
            // Only the byte count is taken under the lock. Read takes the lock again itself, so
            // the two steps are not atomic.
            lock (Locker)
            {
                if (SerialPort.IsOpen)
                    count = SerialPort.BytesToRead;
            }
            if (count > 0)
            {
                byte[] buffer = new byte[count];
                // Pending stale bytes are read and thrown away so the next response starts clean.
                count = Read(ref buffer, 0, buffer.Length);
                Log(Message.CommunicationCleared, "Serial port cleared", ToString(), "Clear");
            }
            return count;
        }

        /// <summary>
        /// Close serial port.
        /// </summary>
        public void Close()
        {
            lock (Locker)
            {
                SerialPort.Close();
            }
            Log(Message.CommunicationClosed, "Serial port closed", ToString(), "Close");
        }

        /// <summary>
        /// Same as <see cref="Close"/>. Close serial port.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        public override string ToString()
        {
            return "Spider, Serial, " + SerialPort.PortName;
        }
    }

    /// <summary>
    /// Class for communication with C12xx controller.
    /// Communicates via the network connection using sockets.
    /// </summary>
    public class FentevoSocketCommunicationStream : FentevoCommunicationStreamBase, IFentevoCommunicationStream, IDisposable
    {
        /// <summary>
        /// Shared by every instance in the process, keyed by "host:port", so streams to the same
        /// endpoint use one TCPConnection.
        /// </summary>
        private static readonly Dictionary<string, TCPConnection> ConnectionPool = new Dictionary<string, TCPConnection>();
        private readonly TCPConnection Connection;

        /// <summary>
        /// Constructor of this class.
        /// </summary>
        /// <param name="settings">
        /// Use defined settings to configurate <b>TCP connection</b>.
        /// </param>
        /// <exception cref="Exception"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public FentevoSocketCommunicationStream(FentevoData settings) : base(settings, 2000, 0)
        {
            // Throw exception if host name is not defined.
            if (!settings.TryGetValue("Host", out string host) || string.IsNullOrEmpty(host))
                throw new ArgumentOutOfRangeException("Host", host, "Host is not defined");

            // Check port range and throw exception if no valid port is defined.
            if (!settings.TryGetValue("Port", out string port) || !int.TryParse(port, out int number) || number < IPEndPoint.MinPort || number > IPEndPoint.MaxPort)
                throw new ArgumentOutOfRangeException("Port", port, "Port is not between " + IPEndPoint.MinPort + " and " + IPEndPoint.MaxPort);

            try
            {
                // The communication is received from the pool. In case of a new profile, it is created and stored to the pool.
                lock (ConnectionPool)
                {
                    string key = host + ":" + number;
                    if (!ConnectionPool.TryGetValue(key, out Connection))
                    {
                        Connection = new TCPConnection(host, number);
                        ConnectionPool.Add(key, Connection);
                    }

                    // These settings are stored on the shared connection, so the most recently
                    // created stream sets them for every user of that endpoint.
                    Connection.Timeout = Timeout;
                    Connection.TimeoutMultiplier = TimeoutMultiplier;
                    Connection.Delay = Delay;
                }
            }
            catch (Exception ex)
            {
                // Convert in to FentevoExceptionCommunication.
                throw new FentevoExceptionCommunication(ex.Message, ex);
            }
        }

        /// <summary>
        /// Call this function to discover (Scan) all meters and returns their addreses.
        /// </summary>
        /// <param name="start">
        /// Starting address for discovering Fentevo meters.
        /// </param>
        /// <param name="stop">
        /// Ending address for discovering Fentevo meters.
        /// </param>
        /// <returns>
        /// Byte array and each bytes represents founded Fentevo meter address on communications.
        /// </returns>
        public byte[] Scan(byte start, byte stop, TaskProgress progress = null)
        {
            return Command.Scan(this, start, stop, progress);
        }

        /// <summary>
        /// Function sends the data from buffer to communication stream.
        /// </summary>
        /// <param name="buffer">
        /// The buffer from which to copy bytes.
        /// </param>
        /// <param name="offset">
        /// The zero-based byte offset in <paramref name="buffer"/> at which to begin copying bytes.
        /// </param>
        /// <param name="size">
        /// The number of bytes to write.
        /// </param>
        /// <returns>
        /// Number of bytes written.
        /// </returns>
        public int Write(byte[] buffer, int offset, int size)
        {
            int length = 0;
            try
            {
                // Write bytes.
                length = Connection.Send(buffer, offset, size);
            }
            catch (ObjectDisposedException ex)
            {
                Log(Message.CommunicationFailedWrite, "Socket write failed", ToString(), "Write", ex);
            }
            catch (SocketException ex)
            {
                Log(Message.CommunicationFailedWrite, "Socket write failed", ToString(), "Write", ex);
                // Timed out (Winsock 10060) and not connected (10057) become TimeoutException.
                // Other socket errors are only logged, and Write returns 0.
                if(ex.SocketErrorCode == SocketError.TimedOut || ex.SocketErrorCode == SocketError.NotConnected)
                    throw new TimeoutException(ex.Message, ex);
            }
            catch (Exception ex)
            {
                Log(Message.CommunicationFailedWrite, "Socket write failed", ToString(), "Write", ex);
                throw;
            }

            return length;
        }

        /// <summary>
        /// Function reads number of bytes from communication stream to buffer.
        /// </summary>
        /// <param name="buffer">
        /// When this method returns, contains the specified byte array with the values between <paramref name="offset"/> and (<paramref name="offset" /> + <paramref name="size"/> - 1) replaced by the bytes read from the communication stream.
        /// </param>
        /// <param name="offset">
        /// The zero-based byte offset in <paramref name="buffer"/> at which to begin copying bytes read.
        /// </param>
        /// <param name="size">
        /// The maximum number of bytes to read.
        /// </param>
        /// <returns>
        /// The total number of bytes read into the buffer. This might be less than the number of bytes requested if that number of bytes are not currently available or zero if the end of communication is reached.
        /// </returns>
        /// <exception cref="TimeoutException"></exception>
        public int Read(ref byte[] buffer, int offset, int size)
        {
            int length = 0;
            try
            {
                // Read bytes.
                length = Connection.Receive(buffer, offset, size);
            }
            catch (ObjectDisposedException ex)
            {
                Log(Message.CommunicationFailedWrite, "Socket read failed", ToString(), "Read", ex);
            }
            catch (SocketException ex)
            {
                Log(Message.CommunicationFailedWrite, "Socket read failed", ToString(), "Read", ex);
                if (ex.SocketErrorCode == SocketError.TimedOut || ex.SocketErrorCode == SocketError.NotConnected)
                    throw new TimeoutException(ex.Message, ex);
            }
            catch (Exception ex)
            {
                Log(Message.CommunicationFailedWrite, "Socket read failed", ToString(), "Read", ex);
                throw;
            }

            // A zero-length read, including a swallowed socket error or a disposed connection, is
            // reported as a timeout.
            if (length == 0)
                throw new TimeoutException();

            return length;
        }

        /// <summary>
        /// Flushes communication buffers.
        /// </summary>
        /// <returns></returns>
        public int Clear()
        {
            int count = Connection.Clear();
            if (count > 0)
                Log(Message.CommunicationCleared, "Socket cleared", ToString(), "Clear");
            return count;
        }

        /// <summary>
        /// Close connection.
        /// </summary>
        public void Close()
        {
            // Closes the pooled connection, which affects every other stream sharing the same host
            // and port.
            Connection.Close();
            Log(Message.CommunicationClosed, "Socket closed", ToString(), "Close");
        }

        /// <summary>
        /// Same as <see cref="Close"/>. Close connection and releases sockets.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        public override string ToString()
        {
            return "Spider, NET, " + Connection?.ToString();
        }
    }
}
