using FTD2XX_NET;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Definitions;
using PelmeRia.Controllers.V7;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;

namespace PelmeRia
{
    /// <summary>
    /// Implementation of the IFentevoCommunicationStream for USB connections
    /// </summary>
    public class FentevoUSBCommunicationStream : IFentevoCommunicationStream
    {
        /// <summary>
        /// Creates empty FentevoUSBCommunicationStream
        /// </summary>
        public FentevoUSBCommunicationStream()
        {
            logger = MessageLogFactory.GetMessageLogger();
        }

        /// <summary>
        /// FTDI handle for the open device, or null when closed. Close() sets it back to null, so
        /// the next operation through OpenIfClosed() reopens it with the current settings.
        /// </summary>
        private FTDI Device;

        private FentevoData _Settings;

        private IMessageLog logger = null;

        /// <summary>
        /// FentevoV7Command instance for executing FentevoV7Commands on the communication stream
        /// <seealso cref="FentevoV7Command"/>
        /// </summary>
        FentevoV7Command _Command = new FentevoV7Command();

        /// <summary>
        /// Size of the scratch buffer that Read() copies from. Larger amounts of available data are
        /// read in chunks of at most this many bytes.
        /// </summary>
        static uint ReadBufferLen = 1024;

        FTDI.FT_STATUS ftStatus = FTDI.FT_STATUS.FT_OK;
        /// <summary>
        /// Timeouts are in milliseconds and are passed to the driver when the device is opened.
        /// SetReadTimeout() changes both of them.
        /// </summary>
        uint ReadTimeout = 50;
        uint WriteTimeout = 50;

        byte[] ReadBuffer = new byte[ReadBufferLen];

        public override string ToString()
        {
            return "Spider, USB, " + _Settings.Get("USBSerialNumber");
        }

        static public string[] GetPortNames()
        {
            List<string> devs = new List<string>();
            // WMI exists on Windows only (Mono and .NET on Linux throw); elsewhere no device is listed.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return devs.ToArray();

            // Lists devices through WMI. The serial number is the last backslash-separated segment
            // of the hub's DeviceID.
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_USBHub WHERE DeviceID IS NOT NULL"))
            {
                using (var collection = searcher.Get())
                {
                    foreach (var v in collection)
                    {
                        string name = v.GetPropertyValue("DeviceID").ToString().Split('\\').Last();

                        // Only serial numbers with these prefixes are reported as candidate
                        // controllers.
                        if ((name.StartsWith("JAK")) || (name.StartsWith("JAT")))
                        {
                            devs.Add(name);
                        }
                    }
                }
            }

            return devs.ToArray();
        }

        /// <summary>
        /// Only stores the settings. The device is opened lazily on the first Scan, Write, Read or
        /// Clear.
        /// </summary>
        public void Open(FentevoData settings)
        {
            _Settings = settings;
        }

        /// <summary>
        /// Opens the device by serial number and configures it. Each step that returns a non-OK
        /// status throws, and any failure comes back wrapped in FentevoExceptionCommunication.
        /// </summary>
        void OpenIfClosed()
        {
            try
            {
                if (Device == null)
                {
                    uint baud;
                    baud = 19200;
                    // A missing or unparsable setting falls back to 19200 baud. Parity and stop
                    // bits fall back the same way to 0 and 1.
                    if (!uint.TryParse(_Settings.Get("CommBaud", "19200"), out baud)) baud = 19200;

                    int parity; parity = 0;
                    if (!int.TryParse(_Settings.Get("CommParity", "0"), out parity)) parity = 0;

                    int stop; stop = 1;
                    if (!int.TryParse(_Settings.Get("CommStop", "1"), out stop)) stop = 1;

                    // A configured value of 1 stop bit is mapped to 0 before it goes to the
                    // driver. Any other number passes through unchanged, for example 2 stays 2.
                    stop = stop == 1 ? 0 : stop;

                    Device = new FTDI();

                    ftStatus = Device.OpenBySerialNumber(_Settings.Get("USBSerialNumber"));
                    if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new FentevoExceptionCommunication("USB error : " + ftStatus.ToString());

                    ftStatus = Device.SetBaudRate(baud);
                    if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new FentevoExceptionCommunication("USB error : " + ftStatus.ToString());

                    ftStatus = Device.SetDataCharacteristics(FTDI.FT_DATA_BITS.FT_BITS_8, (byte)stop, (byte)parity);
                    if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new FentevoExceptionCommunication("USB error : " + ftStatus.ToString());

                    ftStatus = Device.SetFlowControl(FTDI.FT_FLOW_CONTROL.FT_FLOW_NONE, 0x11, 0x13);
                    if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new FentevoExceptionCommunication("USB error : " + ftStatus.ToString());

                    ftStatus = Device.SetTimeouts(ReadTimeout, WriteTimeout);
                    if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new FentevoExceptionCommunication("USB error : " + ftStatus.ToString());

                }
            }
            catch (Exception ex)
            {
                // Status errors thrown above are wrapped a second time here, so the message
                // contains the inner exception text.
                Close();
                throw new FentevoExceptionCommunication("USB port open error " + ex.ToString());
            }

        }

        /// <summary>
        /// Scan for controllers connected to the communication stream
        /// </summary>
        /// <param name="start">first addres to scan</param>
        /// <param name="stop">last address to scan</param>
        /// <param name="progress">progress to return scanning status</param>
        /// <returns></returns>
        public byte[] Scan(byte start, byte stop, TaskProgress progress = null)
        {
            OpenIfClosed();
            return _Command.Scan(this, start, stop, progress);
        }

        /// <summary>
        /// Sets communication stream read timeout
        /// </summary>
        /// <param name="timeout">read timeout in milliseconds</param>
        public void SetReadTimeout(int timeout)
        {
            // One value is stored as both the read and the write timeout. It also applies to a
            // later reopen.
            this.ReadTimeout = (uint)timeout;
            this.WriteTimeout = (uint)timeout;

            try
            {
                if ((Device != null) && (Device.IsOpen))
                {
                    ftStatus = Device.SetTimeouts((uint)timeout, this.WriteTimeout);
                    if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new FentevoExceptionCommunication("USB error : " + ftStatus.ToString());
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, not rethrown. The stored values have already changed, so
                // they take effect on the next open.
                logger.LogMessage(Message.SerialCommunicationError, "USB port SetReadTimeout error ", ex);
                Thread.Sleep(150);
            }

        }

        /// <summary>
        /// Gets communication stream read timeout
        /// </summary>
        /// <returns>read timeout in milliseconds</returns>
        public int GetReadTimeout()
        {
            return (int)ReadTimeout;
        }

        /// <summary>
        /// Writes data to the communication stream. <br/>
        /// Method should wield until the command is sent.
        /// </summary>
        /// <param name="data">buffer with data to send</param>
        /// <param name="len">length of data, required data to send</param>
        public void Write(byte[] data, int len)
        {
            Write(data, len, 0);
        }

        /// <summary>
        /// Writes data to the communication stream. <br/>
        /// Method should wield until the command is sent.
        /// </summary>
        /// <param name="data">buffer with data to send</param>
        /// <param name="len">length of data, required data to send</param>
        /// <param name="retry">retry semaphore </param>
        public void Write(byte[] data, int len, int retry)
        {
            // retry counts the attempts. Only the first failure (retry == 0) triggers a single
            // resend after closing and reopening the device. A second failure is logged and
            // swallowed, so the caller sees no exception.
            bool wr = false;
            UInt32 written = 0;

            OpenIfClosed();

            try
            {
                ftStatus = Device.Write(data, len, ref written);
                if ((ftStatus != FTDI.FT_STATUS.FT_OK) || (len != written)) throw new FentevoExceptionCommunication("USB error : " + ftStatus.ToString());

            }
            catch (Exception ex)
            {
                logger.LogMessage(Message.SerialCommunicationError, "Serial port write error ", ex);
                if (retry == 0) wr = true;
                // Dropping the handle forces OpenIfClosed() to reopen the device on the retry.
                Close();
            }

            if (wr) Write(data, len, retry + 1);

        }

        int IFentevoCommunicationStream.Write(byte[] buffer, int offset, int size)
        {
            Write(offset == 0 ? buffer : buffer.Skip(offset).ToArray(), size);
            return size;
        }

        /// <summary>
        /// Reads data from the communication stream.
        /// </summary>
        /// <param name="data">buffer for returned data</param>
        /// <param name="offset">offset in the buffer where data is to be written</param>
        /// <param name="size">maximum length of the data</param>
        /// <returns>length of the data</returns>
        public int Read(ref byte[] data, int offset, int size)
        {
            OpenIfClosed();

            DateTime start = DateTime.Now;
            // TimeSpan ticks are 100 ns, so ReadTimeout ms times 10000 gives the span. For
            // example, 50 ms becomes 500000 ticks.
            TimeSpan timeout = new TimeSpan(ReadTimeout * 10000);

            UInt32 bytesToRead = 0;

            ftStatus = Device.GetRxBytesAvailable(ref bytesToRead);
            if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new FentevoExceptionCommunication("USB error : " + ftStatus.ToString());


            // Polls about every millisecond until some data arrives or the timeout passes. Only
            // the byte count seen at that first moment is read, and later bytes wait for the next
            // call.
            while ((bytesToRead == 0) && (DateTime.Now < (start + timeout)))
            {
                try
                {
                    Thread.Sleep(1);
                    ftStatus = Device.GetRxBytesAvailable(ref bytesToRead);
                    if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new FentevoExceptionCommunication("USB error : " + ftStatus.ToString());
                }
                catch (Exception)
                {
                    throw new FentevoExceptionCommunication("USB error : " + ftStatus.ToString());
                }
            }

            if (bytesToRead == 0)
            {
                // No data within the timeout raises TimeoutException rather than returning 0.
                // ExecuteAll treats that as retryable.
                throw new System.TimeoutException();
            }

            UInt32 read = 0;
            int ready = Math.Min((int)bytesToRead, size);
            int toRead = 0;

            // The caller's buffer must have room for offset plus the available bytes, at most size.
            // No bounds check is done here.
            while (ready > 0)
            {
                UInt32 theread = ReadBufferLen;
                if (theread > ready) theread = (uint)ready;

                ftStatus = Device.Read(ReadBuffer, theread, ref read);
                if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new FentevoExceptionCommunication("USB error : " + ftStatus.ToString());

                ready = ready - (int)read;

                for (int i = 0; i < read; i++)
                {
                    data[offset] = ReadBuffer[i];
                    offset++;
                }

                toRead += (int)read;
            }

            return toRead;
        }

        /// <summary>
        /// Clears buffer in the communication stream
        /// </summary>
        public int Clear()
        {
            OpenIfClosed();
            uint bytesToRead = 0;

            ftStatus = Device.GetRxBytesAvailable(ref bytesToRead);
            if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new FentevoExceptionCommunication("USB error : " + ftStatus.ToString());

            // Only the receive buffer is purged, so pending stale replies are discarded before a
            // new exchange.
            if (bytesToRead != 0)
            {
                Device.Purge(FTDI.FT_PURGE.FT_PURGE_RX);
            }
            return (int)bytesToRead;
        }

        /// <summary>
        /// Closes the communication stream
        /// </summary>
        public void Close()
        {
            try
            {
                if ((Device != null) && (Device.IsOpen)) ftStatus = Device.Close();
            }
            catch (Exception e)
            {
                logger.LogMessage(Message.EXCEPTION, "Error closing USB stream", "", "Close", e, 6);
            }
            // Set even if Close threw, so the next use always starts with a fresh open.
            Device = null;
        }

        /// <summary>
        /// Disposes the communication stream
        /// </summary>
        public void Dispose()
        {
            Close();
        }
    }
}
