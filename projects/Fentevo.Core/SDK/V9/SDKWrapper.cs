/*
 * Declares P/Invoke bindings into the native "jantarsdk" library for opening socket or serial
 * lines, registering controllers, exchanging raw buffers, pinging, running functions and reading
 * or writing tables. Most calls take an int commLineId first, the same type the open calls return.
 * Enum arguments such as SDKV9Table and SDKV9Functions are passed as their underlying int values.
 */
using System;
using System.Runtime.InteropServices;

namespace Fentevo.SDK.V9
{
    public static class SDKWrapper
    {
        /// <summary>
        /// Given without an extension, so the runtime resolves the platform's file name, such as
        /// jantarsdk.dll or libjantarsdk.so.
        /// </summary>
        const string DllName = "jantarsdk";

        //====================================================================
        //                  System functions
        //====================================================================
        [DllImport(DllName)]
        public static extern void PrintVersion();

        /// <summary>
        /// Returned as IntPtr so the marshaller does not try to free native memory; the caller
        /// converts the pointer to a string itself.
        /// </summary>
        [DllImport(DllName)]
        public static extern IntPtr V9SDKGetVersion();

        /// <summary>
        /// With no CharSet set, hostName is marshalled as an ANSI string and bool as a 4-byte Win32
        /// BOOL.
        /// </summary>
        [DllImport(DllName)]
        public static extern int V9SDKCommunicationSocketOpen(string hostName, ushort port, ushort readTimeout, bool spider);

        /// <summary>
        /// The caller owns the memory behind commKey and must keep it valid for the whole call.
        /// </summary>
        [DllImport(DllName)]
        public static extern int V9SDKCommunicationSocketOpenWithKey(string hostName, ushort port, ushort readTimeout, bool spider, IntPtr commKey);

        [DllImport(DllName)]
        public static extern int V9SDKCommunicationSerialOpen(string portName, UInt32 baudRate, byte parity, byte stopBits, ushort readTimeout);

        [DllImport(DllName)]
        public static extern int V9SDKCommunicationSerialOpenWithKey(string portName, UInt32 baudRate, byte parity, byte stopBits, ushort readTimeout, IntPtr commKey);

        [DllImport(DllName)]
        public static extern void V9SDKCommunicationSocketClose(int commLineId);

        [DllImport(DllName)]
        public static extern int V9SDKAddController(int commLineId, byte controllerAddress);

        /// <summary>
        /// The marshaller cannot size an array return from a bare pointer, so these return the
        /// native pointer; the caller copies the data out with Marshal.Copy.
        /// </summary>
        [DllImport(DllName)]
        public static extern IntPtr V9SDKGetReplyData(int commLineId);

        [DllImport(DllName)]
        public static extern IntPtr V9SDKGetTransmitData(int commLineId);

        /// <summary>
        /// Read this length before copying from the V9SDKGetTransmitData pointer, because the
        /// pointer alone carries no size.
        /// </summary>
        [DllImport(DllName)]
        public static extern int V9SDKGetTransmitDataLength(int commLineId);

        /// <summary>
        /// dataLength is passed separately from the array, so the caller must keep it within
        /// data.Length.
        /// </summary>
        [DllImport(DllName)]
        public static extern void V9SDKSetRecieveData(int commLineId, UInt32 controllerAddress, UInt64 dataLength, byte[] data);

        [DllImport(DllName)]
        public static extern int V9SDKPing(int commLineId);

        [DllImport(DllName)]
        public static extern int V9SDKPingProtocolReaders(int commLineId, byte address);

        [DllImport(DllName)]
        public static extern int V9SDKExecuteFunction(int commLineId, byte controllerAddress, byte reader, SDKV9Functions funct, byte param);

        //====================================================================
        //                  Main functions
        //====================================================================
        [DllImport(DllName)]
        public static extern Int64 V9SDKReadTable(int commLineId, byte controllerAddress, SDKV9Table table, UInt64 offsetAddress, UInt64 dataLength, UInt16 atr = 0x00, byte param = 0x00);

        /// <summary>
        /// The caller allocates and fills an unmanaged buffer of at least dataLength bytes, for
        /// example with Marshal.AllocHGlobal, and frees it after the call; atr and param default to
        /// zero at the call site.
        /// </summary>
        [DllImport(DllName)]
        public static extern int V9SDKWriteTable(int commLineId, byte controllerAddress, SDKV9Table table, UInt64 offsetAddress, UInt64 dataLength, IntPtr data, UInt16 atr = 0x00, byte param = 0x00);

        [DllImport(DllName)]
        public static extern int V9SDKReWriteTable(int commLineId, byte controllerAddress, SDKV9Table table, UInt64 offsetAddress, UInt64 dataLength, IntPtr data, UInt16 atr = 0x00, byte param = 0x00);

        [DllImport(DllName)]
        public static extern int V9SDKSetCounter(int commLineId, byte controllerAddress, byte param, byte counterId, Int64 counterValue);
    }
    
}
