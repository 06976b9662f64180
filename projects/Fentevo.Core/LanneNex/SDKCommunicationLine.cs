using System;
using System.Runtime.InteropServices;
using Fentevo.SDK.V9;

namespace LanneNex
{
    /// <summary>
    /// The communication line record that SDKCommunicationLineM hands to NativeMethods: the values
    /// its constructors are given (the host or port name stays with the caller).
    /// </summary>
    public unsafe struct SDKCommunicationLine
    {
        public int Id;
        public bool IsSocket;
        public ushort Port;
        public uint BaudRate;
        public byte Parity;
        public byte StopBits;
        public ushort ReadTimeout;
        public bool Spider;
        public bool HasCommKey;
        public fixed byte CommKey[Constants.V9_COMM_KEY_LEN];
    }

    public unsafe partial class SDKCommunicationLineM
    {
        ~SDKCommunicationLineM()
        {
            Dispose(false);
        }

        private void SerialLineInit(int id, string portName, uint baudRate, byte parity, byte stopBits, ushort readTimeout)
        {
            commLine = NewLine(id);
            commLine->BaudRate = baudRate;
            commLine->Parity = parity;
            commLine->StopBits = stopBits;
            commLine->ReadTimeout = readTimeout;
        }

        private void SocketLineInit(int id, string hostName, ushort port, ushort readTimeout, bool spider)
        {
            commLine = NewLine(id);
            commLine->IsSocket = true;
            commLine->Port = port;
            commLine->ReadTimeout = readTimeout;
            commLine->Spider = spider;
        }

        private static SDKCommunicationLine* NewLine(int id)
        {
            var line = (SDKCommunicationLine*)Marshal.AllocHGlobal(sizeof(SDKCommunicationLine));
            *line = new SDKCommunicationLine { Id = id };
            return line;
        }

        /// <summary>
        /// Keeps the first V9_COMM_KEY_LEN bytes of the key; a null key leaves the default key.
        /// </summary>
        private void SetCommKey(byte[] commKey)
        {
            if (commKey == null)
                return;
            for (int i = 0; i < Constants.V9_COMM_KEY_LEN && i < commKey.Length; i++)
                commLine->CommKey[i] = commKey[i];
            commLine->HasCommKey = true;
        }

        /// <summary>
        /// The data of the reply to the command the id names (a ping's: the addresses that answered).
        /// </summary>
        public byte[] GetReplyData(int commandId)
        {
            return NativeMethods.GetReplyData(commLine, commandId);
        }

        // Write table
        public int WriteTable(byte controllerAddress, SDKV9TableM table, uint offsetAddress, uint dataLength, byte[] data, ushort atr, byte param, uint tableKey)
        {
            return NativeMethods.WriteTabToLockControllerEx(commLine, controllerAddress, (SDKV9Table)table, offsetAddress, dataLength, data, atr, param, tableKey);
        }

        private void DestroyLine()
        {
            if (commLine == null)
                return;
            NativeMethods.StopConnection(commLine);
            FinalizeLine();
        }

        private void FinalizeLine()
        {
            if (commLine == null)
                return;
            Marshal.FreeHGlobal((IntPtr)commLine);
            commLine = null;
        }
    }
}
