/*
 * Opens a link to a Fentevo V9 controller and wraps it as a disposable connector. The constructor
 * picks a serial line when the host matches a local serial port name and a network line otherwise.
 * When no address is given, it finds the one controller on the line with a ping. It then attaches
 * that address to the line, builds the controller and loads its application settings. Ping turns
 * negative result codes into exception messages. The connector owns both the line and the
 * controller and disposes both.
 */
using System;
using System.Linq;

using LanneNex;

namespace PelmeRia.Controllers.V9
{
    public class FentevoV9Connector : IDisposable
    {
        public FentevoV9Controller Controller { get; private set; }

        /// <summary>
        /// Defaults: an address of 0 means "discover by ping", and port is used only on the network
        /// path, while baud rate, parity and stop bits are used only on the serial path.
        /// </summary>
        public FentevoV9Connector(string host, ushort port = 0, byte address = 0, uint baudRate = 19200, byte parity = 0, byte stopBits = 1, UInt16 readTimeout = 2000, bool spider = true)
        {
            // try if it's COM port and set the right communication type
            string[] portNames = System.IO.Ports.SerialPort.GetPortNames();
            // The match is exact against the names the system reports, so a network host that
            // happens to equal a serial port name would be opened as serial.
            if (portNames.Contains(host))
            {
                communication = new SDKCommunicationLineM(0, host, baudRate, parity, stopBits, readTimeout);
            }
            else
            {
                communication = new SDKCommunicationLineM(0, host, port, readTimeout, spider);
            }
            try
            {
                // Discovery succeeds only when exactly one controller answers, and Ping throws
                // otherwise.
                if (address == 0)
                {
                    address = Ping();
                }
                communication.AddController(address);
                FentevoData data = new FentevoData();
                // The controller receives its address as a decimal string inside the data record,
                // not as a byte.
                data.Add("Address", address.ToString());

                Controller = new FentevoV9Controller(0);
                Controller.SetCommunicationLine(communication);
                Controller.Add(data);
                // This is the first exchange with the controller, so a bad address or a dead link
                // shows up here and goes to the cleanup below.
                Controller.GetApplicationSettings();
            }
            catch
            {
                // Any failure, including a ping exception, releases the line and then rethrows the
                // original exception unchanged.
                communication.Dispose();
                // Controller is still null if the failure came before it was created.
                if (Controller != null)
                {
                    Controller.Dispose();
                }
                throw;
            }
        }

        private byte Ping()
        {
            // A non-negative result is the number of controllers that replied, and a negative
            // result is an error code.
            int result = communication.Ping();
            if (result >= 0)
            {
                switch (result)
                {
                    case 0:
                        throw new FentevoExceptionCommunication("No controllers found!");
                    default:
                        byte[] addresses = communication.GetReplyData(result);
                        // With several replies no single address can be chosen, so all found
                        // addresses are listed in the message.
                        if(result > 1)
                        {
                            throw new FentevoExceptionCommunication("Found " + result + " controllers on addresses " + String.Join(", ", addresses) + "!");
                        }
                        return addresses[0];
                }
            }
            else if (result <= SDKV9ErrorsM.SocketErrorsOffset && result > SDKV9ErrorsM.SerialPortErrorsOffset)
            {
                // Socket errors are encoded as offsets below SocketErrorsOffset, so a result 3
                // below that offset is reported as SocketError 3, and the serial branch works the
                // same way.
                throw new FentevoExceptionCommunication("Communication error " + result + " (SocketError " + (SDKV9ErrorsM.SocketErrorsOffset - result) + ")!");
            }
            else if (result <= SDKV9ErrorsM.SerialPortErrorsOffset)
            {
                throw new FentevoExceptionCommunication("Communication error " + result + " (SerialPortError " + (SDKV9ErrorsM.SerialPortErrorsOffset - result) + ")!");
            }
            else if (Enum.IsDefined(typeof(CommunicationError), result))
            {
                throw new FentevoExceptionCommunication("Communication error " + result + " (" + (CommunicationError)result + ")!");
            }
            else
            {
                throw new FentevoExceptionCommunication("Communication error " + result + "!");
            }
        }

        /// <summary>
        /// These names cover the small negative codes above both offset ranges and are used only to
        /// label error messages.
        /// </summary>
        private enum CommunicationError
        {
            Success = 0,
            NoControllerWithAddress = -1,
            ShortDataArray = -2,
            ProtectedTable = -3,
            ControllerAlreadyAttached = -4,
            SocketNotConnected = -5,
            NoOrBadReply = -6,
            SerialPortNotConnected = -7,
            SerialPortWriteTimeout = -8,
            ReadTimeout = -9,
            CommunicationNotConnected = -10,
            InvalidReadCount = -11,
            InvalidBaudRate = -12,
            InvalidParity = -13,
            InvalidStopBits = -14,
            UnknownError = -15,
            WrongReplyAddress = -16,
            WrongReplyAddressPlus = -17,
            SocketOpenTimeout = -18,
            LenghtOverflow = -19,
            OffsetOverflow = -20,
            WrongCommKeyLenght = -21
        }

        private SDKCommunicationLineM communication;

        /// <summary>
        /// Releases the communication line before the controller.
        /// </summary>
        public void Dispose()
        {
            communication.Dispose();
            Controller.Dispose();
        }
    }
}
