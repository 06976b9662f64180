/*
 * Wraps one native communication line for managed callers. A constructor creates a socket, serial
 * or virtual line, optionally with a key, and keeps the returned safe handle, which the instance
 * methods pass to the native imports. Methods that send bytes copy the managed array into a
 * temporary unmanaged block, make the call and free the block afterwards. Read data arrives in a
 * second step: after ReadTable reports a length, GetReplyData fetches the bytes. MemoryRead and
 * MemoryWrite split large table transfers into packets of at most MAX_PACKET_LEN bytes, and
 * Dispose releases the native line.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Fentevo.SDK.V9
{
    public class SDKCommunication : IDisposable
    {
        /// <summary>
        /// Set once by a constructor; a create call that returns 0 or -1 leaves it invalid, which
        /// is why Dispose checks IsInvalid.
        /// </summary>
        private readonly FentevoSDKSafeHandle handle;

        public SDKCommunication(int id, string hostName, ushort port, ushort readTimeout, bool spider)
        {
            handle = SDKCommLineImportWrapper.V9CommLine_CreateSDKSocketCommunicationLine(id, hostName, port, readTimeout, spider);
        }

        /// <summary>
        /// commKey must hold at least V9_COMM_KEY_LEN (32) bytes: exactly 32 are copied, any extra
        /// bytes are ignored, and a shorter array makes Marshal.Copy throw. The unmanaged copy is
        /// freed as soon as the create call returns.
        /// </summary>
        public SDKCommunication(int id, string hostName, ushort port, ushort readTimeout, bool spider, byte[] commKey)
        {
            var commKeyPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(Constants.V9_COMM_KEY_LEN);
            System.Runtime.InteropServices.Marshal.Copy(commKey, 0, commKeyPtr, Constants.V9_COMM_KEY_LEN);
            handle = SDKCommLineImportWrapper.V9CommLine_CreateSDKSocketCommunicationLineWithKey(id, hostName, port, readTimeout, spider, commKeyPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(commKeyPtr);
        }

                    public SDKCommunication(int id, string portName, uint baudRate, byte parity, byte stopBits, ushort readTimeout)
        {
            handle = SDKCommLineImportWrapper.V9CommLine_CreateSDKSerialCommunicationLine(id, portName, baudRate, parity, stopBits, readTimeout);
        }

        /// <summary>
        /// Handles the key as the keyed socket constructor does: 32 bytes are copied to unmanaged
        /// memory, and that block is freed after the create call.
        /// </summary>
        public SDKCommunication(int id, string portName, uint baudRate, byte parity, byte stopBits, ushort readTimeout, byte[] commKey)
        {
            var commKeyPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(Constants.V9_COMM_KEY_LEN);
            System.Runtime.InteropServices.Marshal.Copy(commKey, 0, commKeyPtr, Constants.V9_COMM_KEY_LEN);
            handle = SDKCommLineImportWrapper.V9CommLine_CreateSDKSerialCommunicationLineWithKey(id, portName, baudRate, parity, stopBits, readTimeout, commKeyPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(commKeyPtr);
        }

        public SDKCommunication(int id, string hostName)
        {
            handle = SDKCommLineImportWrapper.V9CommLine_CreateSDKVirtualCommunicationLine(id, hostName);
        }

        /// <summary>
        /// Handles the key the same way: the first 32 bytes are copied, and the block is freed once
        /// the native line exists.
        /// </summary>
        public SDKCommunication(int id, string hostName, byte[] commKey)
        {
            var commKeyPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(Constants.V9_COMM_KEY_LEN);
            System.Runtime.InteropServices.Marshal.Copy(commKey, 0, commKeyPtr, Constants.V9_COMM_KEY_LEN);
            handle = SDKCommLineImportWrapper.V9CommLine_CreateSDKVirtualCommunicationLineWithKey(id, hostName, commKeyPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(commKeyPtr);
        }

        /// <summary>
        /// handle.Dispose runs the native dispose through FentevoSDKSafeHandle.ReleaseHandle;
        /// SafeHandle does that at most once, so a repeated Dispose does not free the line twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (handle != null && !handle.IsInvalid)
                handle.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// PtrToStringAnsi reads up to the first null byte and returns null for a zero pointer; the
        /// native string memory is not freed here.
        /// </summary>
        public static string GetVersion()
        {
            var ptr = SDKWrapper.V9SDKGetVersion();
            string version = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptr);
            return version;
        }

        public static void PrintVersion()
        {
            SDKWrapper.PrintVersion();
        }

        public int Ping()
        {
            return SDKCommLineImportWrapper.V9CommLine_Ping(handle);
        }

        public int PingProtocolReaders(byte controllerAddress)
        {
            return SDKCommLineImportWrapper.V9CommLine_PingProtocolReaders(handle, controllerAddress);
        }

        /// <summary>
        /// Allocates dataLen unmanaged bytes for the native call to fill. Only when that call
        /// returns 0 is data replaced with a new dataLen-byte array copied from the block; on any
        /// other result, data is left as passed in. The native result is returned and the block is
        /// freed on both paths.
        /// </summary>
        public int GetReplyData(int dataLen, ref byte[] data)
        {
            var dataPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(dataLen);
            var packetLength = SDKCommLineImportWrapper.V9CommLine_GetReplyData2(handle, dataPtr, dataLen);
            // MemoryPacketRead depends on this branch, because its data stays null unless the copy
            // happens.
            if (packetLength == 0)
            {
                var dataBytes = new byte[dataLen];
                System.Runtime.InteropServices.Marshal.Copy(dataPtr, dataBytes, 0, dataLen);
                data = new byte[dataLen];
                Array.Copy(dataBytes, data, dataLen);
            }
            System.Runtime.InteropServices.Marshal.FreeHGlobal(dataPtr);
            return packetLength;
        }

        public int GetId()
        {
            return SDKCommLineImportWrapper.V9CommLine_GetId(handle);
        }

        public int Open()
        {
            return SDKCommLineImportWrapper.V9CommLine_Open(handle);
        }

        /// <summary>
        /// Blocks the calling thread for one second between Close and Open and returns Open's
        /// result, so a failed reconnect shows up as Open's code.
        /// </summary>
        public int Reconnect()
        {
            Close();
            Thread.Sleep(1000);
            return Open();
        }

        public void Close()
        {
            SDKCommLineImportWrapper.V9CommLine_Close(handle);
        }

        public int AddController(byte controllerAddress)
        {
            return SDKCommLineImportWrapper.V9CommLine_AddController(handle, controllerAddress);
        }

        /// <summary>
        /// The cast to ushort keeps every flag, because the highest SDKV9Attributes value is
        /// 0x8000.
        /// </summary>
        public int ExecuteFunction(byte controllerAddress, byte reader, SDKV9Functions funct, byte param, SDKV9Attributes atr = SDKV9Attributes.None)
        {
            return SDKCommLineImportWrapper.V9CommLine_ExecuteFunction(handle, controllerAddress, reader, funct, param, (ushort)atr);
        }

        /// <summary>
        /// dataLength is a byte, so at most 255 bytes are sent. data must hold at least dataLength
        /// bytes or Marshal.Copy throws, and only that prefix is sent.
        /// </summary>
        public int ExecuteFunction2(byte controllerAddress, byte reader, SDKV9Functions funct, byte param, byte[] data,
                                    byte dataLength, SDKV9Attributes atr = SDKV9Attributes.None)
        {
            var dataPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Convert.ToInt32(dataLength));
            System.Runtime.InteropServices.Marshal.Copy(data, 0, dataPtr, System.Convert.ToInt32(dataLength));
            var result = SDKCommLineImportWrapper.V9CommLine_ExecuteFunction2(handle, controllerAddress, reader, funct, param, dataPtr, dataLength, (ushort)atr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(dataPtr);
            return result;
        }

        /// <summary>
        /// Follows the same rules as ExecuteFunction2: up to 255 bytes, data at least dataLength
        /// long, and the block freed after the call.
        /// </summary>
        public int ExecuteMacro2(byte controllerAddress, byte reader, ushort macro2, byte param, byte[] data,
                                    byte dataLength, SDKV9Attributes atr = SDKV9Attributes.None)
        {
            var dataPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Convert.ToInt32(dataLength));
            System.Runtime.InteropServices.Marshal.Copy(data, 0, dataPtr, System.Convert.ToInt32(dataLength));
            var result = SDKCommLineImportWrapper.V9CommLine_ExecuteMacro2(handle, controllerAddress, reader, macro2, param, dataPtr, dataLength, (ushort)atr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(dataPtr);
            return result;
        }

        /// <summary>
        /// Makes the request through the keyed ReadTable2 import. MemoryPacketRead treats a result
        /// equal to the requested length as success and then fetches the bytes with GetReplyData.
        /// </summary>
        public int ReadTable(byte controllerAddress, SDKV9Table table, uint offsetAddress, uint dataLength, SDKV9Attributes atr = SDKV9Attributes.None, byte param = 0, uint tableKey = 0)
        {
            return SDKCommLineImportWrapper.V9CommLine_ReadTable2(handle, controllerAddress, table, offsetAddress, dataLength, (ushort)atr, param, tableKey);
        }

        /// <summary>
        /// Convert.ToInt32 throws OverflowException when dataLength is above int.MaxValue. data
        /// must hold at least dataLength bytes, and the native result is returned unchanged.
        /// </summary>
        public int WriteTable(byte controllerAddress, SDKV9Table table, uint offsetAddress, uint dataLength, byte[] data, SDKV9Attributes atr = SDKV9Attributes.None, byte param = 0, uint tableKey = 0)
        {
            var dataPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Convert.ToInt32(dataLength));
            System.Runtime.InteropServices.Marshal.Copy(data, 0, dataPtr, System.Convert.ToInt32(dataLength));
            var bytesWritten = SDKCommLineImportWrapper.V9CommLine_WriteTable2(handle, controllerAddress, table, offsetAddress, dataLength, dataPtr, (ushort)atr, param, tableKey);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(dataPtr);
            return bytesWritten;
        }
        
        /// <summary>
        /// Same copy-call-free pattern as WriteTable, but this import has no tableKey.
        /// </summary>
        public int ReWriteTable(byte controllerAddress, SDKV9Table table, uint offsetAddress, uint dataLength, byte[] data, SDKV9Attributes atr = SDKV9Attributes.None, byte param = 0)
        {
            var dataPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Convert.ToInt32(dataLength));
            System.Runtime.InteropServices.Marshal.Copy(data, 0, dataPtr, System.Convert.ToInt32(dataLength));
            var bytesWritten = SDKCommLineImportWrapper.V9CommLine_ReWriteTable(handle, controllerAddress, table, offsetAddress, dataLength, dataPtr, (ushort)atr, param);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(dataPtr);
            return bytesWritten;
        }

        public int Security(byte controllerAddress, SDKV9SecSubcommands subCommand, uint offsetAddress, uint dataLength, byte[] data, SDKV9Attributes atr = SDKV9Attributes.None, byte param = 0)
        {
            var dataPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Convert.ToInt32(dataLength));
            System.Runtime.InteropServices.Marshal.Copy(data, 0, dataPtr, System.Convert.ToInt32(dataLength));
            var dataOrRc = SDKCommLineImportWrapper.V9CommLine_Security(handle, controllerAddress, subCommand, offsetAddress, dataLength, dataPtr, (ushort)atr, param);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(dataPtr);
            return dataOrRc;
        }

        public int SetCounter(byte controllerAddress, byte param, byte counterId, long counterValue)
        {
            return SDKCommLineImportWrapper.V9CommLine_SetCounter(handle, controllerAddress, param, counterId, counterValue);
        }

        /// <summary>
        /// Puts a 4-byte header in front of the payload and sends it through ExecuteFunction2 as
        /// FUN_CHANGE_MACRO2, with reader 0 and param 0. For example, macro2Id 0x0203, offset 5 and
        /// two data bytes give the 6-byte buffer 03 02 05 02 followed by those two bytes: the low
        /// id byte comes first.
        /// </summary>
        public int ChangeMacro2(byte controllerAddress, ushort macro2Id, byte offset, byte[] data,
            SDKV9Attributes atr = SDKV9Attributes.None)
        {
            var dataLength = data.Length;
            var bufferLength = dataLength + 4;
            var buffer = new byte[bufferLength];
            buffer[0] = (byte) (macro2Id & 0xFF);
            buffer[1] = (byte) ((macro2Id >> 8) & 0xFF);
            buffer[2] = offset;
            // Convert.ToByte throws OverflowException when data is longer than 255 bytes, which
            // happens before any unmanaged memory is allocated.
            buffer[3] = System.Convert.ToByte(dataLength);
            System.Array.Copy(data, 0, buffer, 4, dataLength);
            
            var dataPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(bufferLength);
            System.Runtime.InteropServices.Marshal.Copy(buffer, 0, dataPtr, bufferLength);
            
            var result = SDKCommLineImportWrapper.V9CommLine_ExecuteFunction2(handle, controllerAddress, 0, SDKV9Functions.FUN_CHANGE_MACRO2, 0, dataPtr, System.Convert.ToUInt32(bufferLength), (ushort) atr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(dataPtr);
            
            return result;
        }

        public bool IsConnected()
        {
            return SDKCommLineImportWrapper.V9CommLine_IsConnected(handle);
        }

        public int GetTransmitDataLength()
        {
            return SDKCommLineImportWrapper.V9CommLine_GetTransmitDataLength(handle);
        }

        /// <summary>
        /// Has the same contract as GetReplyData, but for the transmit buffer: data is replaced
        /// with a dataLen-byte copy only when the native call returns 0.
        /// </summary>
        public int GetTransmitData(int dataLen, ref byte[] data)
        {
            var dataPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(dataLen);
            var packetLength = SDKCommLineImportWrapper.V9CommLine_GetTransmitData2(handle, dataPtr, dataLen);
            if (packetLength == 0)
            {
                var dataBytes = new byte[dataLen];
                System.Runtime.InteropServices.Marshal.Copy(dataPtr, dataBytes, 0, dataLen);
                data = new byte[dataLen];
                Array.Copy(dataBytes, data, dataLen);
            }
            System.Runtime.InteropServices.Marshal.FreeHGlobal(dataPtr);
            return packetLength;
        }

        /// <summary>
        /// Copies dataLength bytes of data into unmanaged memory for the native call; a dataLength
        /// above int.MaxValue throws in Convert.ToInt32.
        /// </summary>
        public int SetReceiveData(byte controllerAddress, uint dataLength, byte[] data)
        {
            var dataPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Convert.ToInt32(dataLength));
            System.Runtime.InteropServices.Marshal.Copy(data, 0, dataPtr, System.Convert.ToInt32(dataLength));
            var result = SDKCommLineImportWrapper.V9CommLine_SetReceiveData(handle, controllerAddress, dataLength, dataPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(dataPtr);
            return result;
        }

        public int FindCardInTable(byte controllerAddress, uint card)
        {
            return SDKCommLineImportWrapper.V9CommLine_FindCardInTable(handle, controllerAddress, card);
        }

        public int ClearTable(byte controllerAddress, SDKV9Table table, byte param)
        {
            return SDKCommLineImportWrapper.V9CommLine_ClearTable(handle, controllerAddress, table, param);
        }

        public int ChangeControllerAddress(byte oldControllerAddress, byte newControllerAddress, bool onlyInSDK, byte param)
        {
            return SDKCommLineImportWrapper.V9CommLine_ChangeControllerAddress(handle, oldControllerAddress, newControllerAddress, onlyInSDK, param);
        }

        public void Write(byte[] data, int dataLength) {
            var dataPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Convert.ToInt32(dataLength));
            System.Runtime.InteropServices.Marshal.Copy(data, 0, dataPtr, System.Convert.ToInt32(dataLength));
            SDKCommLineImportWrapper.V9CommLine_Write(handle, dataPtr, dataLength);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(dataPtr);          
        }

        public int CheckForWakeUp(byte controllerAddress)
        {
            return SDKCommLineImportWrapper.V9CommLine_CheckForWakeUp(handle, controllerAddress);
        }

        public int SendKeepAlive(byte controllerAddress)
        {
            return SDKCommLineImportWrapper.V9CommLine_SendKeepAlive(handle, controllerAddress);
        }

                    /// <summary>
                    /// Reads length bytes starting at offset in packets of at most MAX_PACKET_LEN
                    /// (256) bytes and concatenates them in order. With length 600, packetLength is
                    /// 256 and wholePackets is 2, so packets are read at offset and offset + 256,
                    /// then the 88-byte remainder at offset + 512. length must be positive: with 0,
                    /// packetLength is 0 and the division throws DivideByZeroException.
                    /// </summary>
                    public byte[] MemoryRead(byte controllerAddress, SDKV9Table table, int offset, int length, int retry, SDKV9Attributes atr = SDKV9Attributes.None, byte param = 0)
        {
            var memoryStream = new MemoryStream();
            byte[] packetBytes;

            // When length is 256 or less the whole read is one packet: for length 100,
            // packetLength is 100, wholePackets is 1 and the remainder is 0.
            var packetLength = length > Constants.MAX_PACKET_LEN ? Constants.MAX_PACKET_LEN : length;
            var wholePackets = length / packetLength;

            for (var i = 0; i < wholePackets; i++)
            {
                packetBytes = MemoryPacketRead(controllerAddress, table, offset + i * packetLength, packetLength, retry, atr, param);
                // MemoryPacketRead returns null when every attempt fails, and so does this read.
                if (packetBytes == null)
                    return null;
                memoryStream.Write(packetBytes, 0, packetBytes.Length);
            }

            if (length % packetLength > 0)
            {
                packetBytes = MemoryPacketRead(controllerAddress, table, offset + wholePackets * packetLength, length % packetLength, retry
                    , atr, param);
                if (packetBytes == null)
                    return null;
                memoryStream.Write(packetBytes, 0, packetBytes.Length);
            }

            return memoryStream.ToArray();
        }        

        /// <summary>
        /// Calls ReadTable up to retry + 1 times in a row with no delay, and a negative retry makes
        /// no attempt and returns null. An attempt counts only when ReadTable returns exactly
        /// length; a short or negative result leads to another attempt.
        /// </summary>
        public byte[] MemoryPacketRead(byte controllerAddress, SDKV9Table table, int offset, int length, int retry, SDKV9Attributes atr = SDKV9Attributes.None, byte param = 0)
        {
            byte[] data = null;
            var readBytes = (long)SDKV9Errors.UnknownError;
            for (var i = 0; i <= retry; i++)
            {
                readBytes = ReadTable(controllerAddress, table, (uint)offset, (uint)length, atr, param);
                if (readBytes >= 0 && readBytes == length)
                {
                    // The loop ends after this call whatever GetReplyData returns; a nonzero
                    // return leaves data null, so the method returns null.
                    var sdkResult = GetReplyData(Convert.ToInt32(readBytes), ref data);
                    break;
                }
            }

            return data;
        }

        /// <summary>
        /// Writes the first length bytes of memory in packets of at most 256 bytes, each copied
        /// into its own array. A whole packet whose result is not SDKV9Errors.Success stops the
        /// write and that result is returned; the remainder packet's result becomes the final
        /// result. With length 300, 256 bytes go to offset, then 44 bytes from memory[256] go to
        /// offset + 256. Packets are not retried, length 0 throws DivideByZeroException, and a
        /// memory array shorter than length makes Array.Copy throw.
        /// </summary>
        public int MemoryWrite(byte controllerAddress, SDKV9Table table, int offset, int length, byte[] memory, SDKV9Attributes atr = SDKV9Attributes.None, byte param = 0)
        {
            byte[] packetBytes;

            var packetLength = Math.Min(length, Constants.MAX_PACKET_LEN);
            var wholePackets = length / packetLength;
            var writeRes = 0;
            for (var i = 0; i < wholePackets; i++)
            {
                packetBytes = new byte[packetLength];
                Array.Copy(memory, i * packetLength, packetBytes, 0, packetLength);
                writeRes = MemoryPacketWrite(controllerAddress, table, offset + i * packetLength, packetLength, packetBytes, atr, param);
                // Packets written before a failing one are not undone by this method.
                if (writeRes != SDKV9Errors.Success)
                    return writeRes;
            }

            if (length % packetLength > 0)
            {
                packetBytes = new byte[length % packetLength];
                Array.Copy(memory, wholePackets * packetLength, packetBytes, 0, packetBytes.Length);
                writeRes = MemoryPacketWrite(controllerAddress, table, offset + wholePackets * packetLength, packetBytes.Length, packetBytes, atr, param);
                return writeRes;
            }

            return writeRes;
        }

        /// <summary>
        /// Returns WriteTable's result for this single packet; WriteTable makes its own unmanaged
        /// copy of data for the native call.
        /// </summary>
        public int MemoryPacketWrite(byte controllerAddress, SDKV9Table table, int offsetAddress, int dataLength, byte[] data, SDKV9Attributes atr = SDKV9Attributes.None, byte param = 0)
        {
            var memoryBlockPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Convert.ToInt32(dataLength));           
            System.Runtime.InteropServices.Marshal.Copy(data, 0, memoryBlockPtr, System.Convert.ToInt32(dataLength));
            var bytesWritten = WriteTable(controllerAddress, table, (uint)offsetAddress, (uint)dataLength, data, atr, param);            
            System.Runtime.InteropServices.Marshal.FreeHGlobal(memoryBlockPtr);
            
            return bytesWritten;
        }

    }
}
