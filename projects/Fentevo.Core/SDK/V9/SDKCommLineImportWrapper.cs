/*
 * Declares the native entry points of the communication library as static P/Invoke methods, each
 * using the Cdecl calling convention. A line comes from one of the Create functions, whose
 * returned pointer the marshaller wraps in a FentevoSDKSafeHandle. The per-line calls then take
 * that handle, and the line is torn down through V9CommLine_DisposeSDKCommunicationLine when the
 * safe handle is released. SDKCommunication calls these imports and does the unmanaged buffer
 * copying that the pointer-taking ones need.
 */
using System;
using System.Runtime.InteropServices;

namespace Fentevo.SDK.V9
{
    public class SDKCommLineImportWrapper
    {
        /// <summary>
        /// Given without a file extension, so the runtime applies the platform's usual library file
        /// naming when it loads the library.
        /// </summary>
        private const string DllName = "jantarsdk";

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void PrintVersion();

        /// <summary>
        /// Returns a raw pointer that the caller converts itself; declaring a string return would
        /// make the runtime free the native memory with CoTaskMemFree after marshalling it.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr V9SDKGetVersion();

        /// <summary>
        /// No CharSet is set, so hostName is marshalled as an ANSI string and isSpider as a 4-byte
        /// Win32 BOOL, which are the DllImport defaults the native signature has to match.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern FentevoSDKSafeHandle V9CommLine_CreateSDKSocketCommunicationLine(int id, string hostName, ushort port, ushort readTimeout, bool isSpider);

        /// <summary>
        /// commKey is a raw pointer to V9_COMM_KEY_LEN bytes that the caller allocates;
        /// SDKCommunication frees that block as soon as this call returns.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern FentevoSDKSafeHandle V9CommLine_CreateSDKSocketCommunicationLineWithKey(int id, string hostName, ushort port, ushort readTimeout, bool isSpider, IntPtr commKey);

        /// <summary>
        /// The baud rate travels as an unsigned 32-bit value and parity and stop bits as single
        /// bytes, with no range check on this side; SDKV9Errors defines InvalidBaudRate,
        /// InvalidParity and InvalidStopBits for such results.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern FentevoSDKSafeHandle V9CommLine_CreateSDKSerialCommunicationLine(int id, string portName, UInt32 baudRate, byte parity, byte stopBits, ushort readTimeout);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern FentevoSDKSafeHandle V9CommLine_CreateSDKSerialCommunicationLineWithKey(int id, string portName, UInt32 baudRate, byte parity, byte stopBits, ushort readTimeout, IntPtr commKey);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern FentevoSDKSafeHandle V9CommLine_CreateSDKVirtualCommunicationLine(int id, string hostName);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern FentevoSDKSafeHandle V9CommLine_CreateSDKVirtualCommunicationLineWithKey(int id, string hostName, IntPtr commKey);

        /// <summary>
        /// Takes a raw IntPtr rather than the safe handle because
        /// FentevoSDKSafeHandle.ReleaseHandle calls it with its handle field while that safe handle
        /// is itself being released.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void V9CommLine_DisposeSDKCommunicationLine(IntPtr ptrHandle);

        /// <summary>
        /// The per-line calls below take the safe handle, which the marshaller references for the
        /// length of each call, so a Dispose on another thread cannot free the line mid-call; after
        /// disposal these calls throw ObjectDisposedException instead.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_GetId(FentevoSDKSafeHandle ptrHandle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_Open(FentevoSDKSafeHandle ptrHandle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void V9CommLine_Close(FentevoSDKSafeHandle ptrHandle);

        /// <summary>
        /// A bool return is read as a 4-byte Win32 BOOL by default, so the native function must
        /// return a 32-bit value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool V9CommLine_IsConnected(FentevoSDKSafeHandle ptrHandle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_AddController(FentevoSDKSafeHandle ptrHandle, byte controllerAddress);

        /// <summary>
        /// A byte[] return cannot be marshalled from a native pointer because its length is
        /// unknown, so this returns the pointer; the managed wrapper uses GetReplyData2 with a
        /// caller-sized buffer instead.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr V9CommLine_GetReplyData(FentevoSDKSafeHandle ptrHandle);

        /// <summary>
        /// Writes at most dataLen bytes into the caller's buffer; SDKCommunication.GetReplyData
        /// copies that buffer out only when this returns 0.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_GetReplyData2(FentevoSDKSafeHandle ptrHandle, IntPtr data, int dataLen);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_GetTransmitDataLength(FentevoSDKSafeHandle ptrHandle);

        /// <summary>
        /// Has the same raw-pointer shape as V9CommLine_GetReplyData;
        /// SDKCommunication.GetTransmitData uses GetTransmitData2 with a buffer it sizes itself.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr V9CommLine_GetTransmitData(FentevoSDKSafeHandle ptrHandle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_GetTransmitData2(FentevoSDKSafeHandle ptrHandle, IntPtr data, int dataLen);

        /// <summary>
        /// The data pointer must stay allocated until this returns; SDKCommunication frees it right
        /// after the call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_SetReceiveData(FentevoSDKSafeHandle ptrHandle, byte controllerAddress, UInt32 dataLength, IntPtr data);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_Ping(FentevoSDKSafeHandle ptrHandle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_PingProtocolReaders(FentevoSDKSafeHandle ptrHandle, Byte address);

        /// <summary>
        /// SDKV9Functions goes through as its underlying integer value, and atr is the 16-bit
        /// attribute word that SDKCommunication produces by casting SDKV9Attributes to ushort.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_ExecuteFunction(FentevoSDKSafeHandle ptrHandle, byte controllerAddress, byte reader, SDKV9Functions funct, byte param, UInt16 atr);

        /// <summary>
        /// Same as ExecuteFunction, plus a data block passed as a pointer and a 32-bit length.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_ExecuteFunction2(FentevoSDKSafeHandle ptrHandle, byte controllerAddress, byte reader, SDKV9Functions funct, byte param, IntPtr data, UInt32 dataLength, UInt16 atr);

        /// <summary>
        /// The macro is identified by a 16-bit number rather than an SDKV9Functions value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_ExecuteMacro2(FentevoSDKSafeHandle ptrHandle, byte controllerAddress, byte reader, UInt16 macro2, byte param, IntPtr data, UInt32 dataLength, UInt16 atr);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_SetCounter(FentevoSDKSafeHandle ptrHandle, byte controllerAddress, byte param, byte counterId, Int64 counterValue);

        /// <summary>
        /// The defaults for atr and param are C# optional parameters filled in at each call site,
        /// so the native function always receives both values.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_ReadTable(FentevoSDKSafeHandle ptrHandle, byte controllerAddress, SDKV9Table table, UInt32 offsetAddress, UInt32 dataLength, UInt16 atr = 0, byte param = 0);

        /// <summary>
        /// Adds a 32-bit tableKey; SDKCommunication.ReadTable calls this form, passing 0 when the
        /// caller gives no key.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_ReadTable2(FentevoSDKSafeHandle ptrHandle, byte controllerAddress, SDKV9Table table, UInt32 offsetAddress, UInt32 dataLength, UInt16 atr, byte param, UInt32 tableKey);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_WriteTable(FentevoSDKSafeHandle ptrHandle, byte controllerAddress, SDKV9Table table, UInt32 offsetAddress, UInt32 dataLength, IntPtr data, UInt16 atr = 0, byte param = 0);

        /// <summary>
        /// Keyed write used by SDKCommunication.WriteTable, which copies the managed array into the
        /// data block first.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_WriteTable2(FentevoSDKSafeHandle ptrHandle, byte controllerAddress, SDKV9Table table, UInt32 offsetAddress, UInt32 dataLength, IntPtr data, UInt16 atr, byte param, UInt32 tableKey);

        /// <summary>
        /// Has no keyed variant, and SDKCommunication.ReWriteTable calls this form directly.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_ReWriteTable(FentevoSDKSafeHandle ptrHandle, byte controllerAddress, SDKV9Table table, UInt32 offsetAddress, UInt32 dataLength, IntPtr data, UInt16 atr = 0, byte param = 0);

        /// <summary>
        /// SDKCommunication returns this int result unchanged under the name dataOrRc.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_Security(FentevoSDKSafeHandle ptrHandle, byte controllerAddress, SDKV9SecSubcommands subCommand, UInt32 offsetAddress, UInt32 dataLength, IntPtr data, UInt16 atr = 0, byte param = 0);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_FindCardInTable(FentevoSDKSafeHandle ptrHandle, byte controllerAddress, UInt32 card);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_ClearTable(FentevoSDKSafeHandle ptrHandle, byte controllerAddress, SDKV9Table table, byte param);

        /// <summary>
        /// onlyInSDK is marshalled as a 4-byte Win32 BOOL, like the other bool parameters here.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_ChangeControllerAddress(FentevoSDKSafeHandle ptrHandle, byte oldControllerAddress, byte newControllerAddress, bool onlyInSDK, Byte param);

        /// <summary>
        /// Returns nothing, so SDKCommunication.Write has no status to pass on to its caller.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void V9CommLine_Write(FentevoSDKSafeHandle ptrHandle, IntPtr data, int dataLen);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_CheckForWakeUp(FentevoSDKSafeHandle ptrHandle, byte controllerAddress);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int V9CommLine_SendKeepAlive(FentevoSDKSafeHandle ptrHandle, byte controllerAddress);

    }
}
