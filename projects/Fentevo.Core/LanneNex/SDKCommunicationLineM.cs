/*
 * Wraps a native access-controller communication line, serial or socket, in a disposable managed
 * class. The constructors set up the native line through SerialLineInit or SocketLineInit, and two
 * of them then apply a comm key. Nearly every instance method passes the stored commLine pointer
 * to one NativeMethods call and returns its result code. The managed enums are cast by underlying
 * value into the SDK's own enums. Dispose picks DestroyLine or FinalizeLine depending on whether
 * it was called explicitly.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Fentevo.SDK.V9;
namespace LanneNex
{
    /// <summary>
    /// Values run in sequence from 0, and ExecuteFunction casts them by number into SDKV9Functions,
    /// so reordering or inserting members changes which function the controller runs.
    /// </summary>
    public enum SDKV9FunctionsM {
        SDKV9_OPEN_LOCK = 0,
        GRANT_ACCESS,
        LOCK_DOOR,
        OPEN_DOOR,
        UNLOCK_DOOR,
        OPEN_INHIBIT_ACESS,
        EVENTS_OFF,
        DISABLE_CONTROLLER,
        SET_CONTROLLER_MODE,
        OPEN_DOOR_TOGGLE,
        OPEN_ACCESS_MODE,
        CARD_ACCESS_MODE,
        SET_MIN_5_CODE,
        SET_MIN_5_KEYS,
        SET_FIRE_LIMIT,
        WORK_MODE_ACCESS_CODE,
        DISARM_TOGGLE,
        DISABLE_ANIT_REVERSE,
        ENABLE_ANIT_REVERSE,
        SET_ACCESS_MODE,
        SET_WORK_MODE,
        SET_INPUT_TYPE
    }
    /// <summary>
    /// Values are explicit and not contiguous (0, then 32–34, then 64–78), and ReadTable and
    /// ClearTable cast them by number into SDKV9Table, so each value must match the SDK's table
    /// code.
    /// </summary>
    public enum SDKV9TableM
    {
        TABLE_AUTHORIZATION = 0,
        TABLE_ALARM_FENCE = 32,
        TABLE_ALARM_DOOR = 33,
        TABLE_ALARM_READER = 34,
        TABLE_FLASH_CONTROLLER_FIRMWARE = 64,
        TABLE_FLASH_CONTROLLER_FIRMWARE_2 = 65,
        TABLE_FLASH_CONTROLLER_FIRMWARE_3 = 66,
        TABLE_FLASH_CONTROLLER_FIRMWARE_4 = 67,
        TABLE_FLASH_CONTROLLER_FIRMWARE_5 = 68,
        TABLE_FLASH_CONTROLLER_FIRMWARE_6 = 69,
        TABLE_FLASH_PROTOCOL_READER = 70,
        TABLE_FLASH_PROTOCOL_READER_2 = 71,
        TABLE_FLASH_PROTOCOL_READER_3 = 72,
        TABLE_FLASH_PROTOCOL_READER_4 = 73,
        TABLE_FLASH_PROTOCOL_READER_5 = 74,
        TABLE_FLASH_PROTOCOL_READER_6 = 75,
        TABLE_FLASH_CONTROLLER_CFG = 76,
        TABLE_FLASH_KEYS_CFG = 77,
        TABLE_FLASH_ANTENNA_CFG = 78,
    }
     public unsafe partial class SDKCommunicationLineM : IDisposable
    {
        /// <summary>
        /// Native line handle that every instance method passes to NativeMethods.
        /// </summary>
        private unsafe SDKCommunicationLine* commLine;

        //compativel antigo construtor
        public SDKCommunicationLineM(int id, string portName, uint baudRate, byte parity, byte stopBits, ushort readTimeout, byte[] commKey)
        {
            // The line is set up first and the comm key applied afterwards, so the key is set on
            // an existing line.
            SerialLineInit(id, portName, baudRate, parity, stopBits, readTimeout);
            SetCommKey(commKey);
        }

        /// <summary>
        /// Serial variant without a comm key; only the line setup runs.
        /// </summary>
        public SDKCommunicationLineM(int id, string portName, uint baudRate, byte parity, byte stopBits, ushort readTimeout)
        {
            SerialLineInit(id, portName, baudRate, parity, stopBits, readTimeout);
        }
    
	//compativel antigo construtor
        public SDKCommunicationLineM(int id, string hostName, ushort port, ushort readTimeout, [MarshalAs(UnmanagedType.U1)] bool spider, byte[] commKey)
        {
            // Socket variant; the spider flag is passed unchanged to SocketLineInit, and the key
            // is applied after the line exists.
            SocketLineInit(id, hostName, port, readTimeout, spider);
            SetCommKey(commKey);
        }

        public SDKCommunicationLineM(int id, string hostName, ushort port, ushort readTimeout, [MarshalAs(UnmanagedType.U1)] bool spider)
        {
            SocketLineInit(id, hostName, port, readTimeout, spider);
        }
	
        // Open communication
        public int Open()
        {
            // Returns the native start code without interpreting it.
            return NativeMethods.StartConnection(commLine);
        }

        // Close communication
        public void Close()
        {
            NativeMethods.StopConnection(commLine);
        }

        // Restart communication
        public int Reconnect()
        {
            // Stops first so an existing connection is closed before starting again; only
            // StartConnection's code is returned.
            NativeMethods.StopConnection(commLine);
            return   NativeMethods.StartConnection(commLine);
        }
 
        // Check if connection is ok
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsConnected()
        {
            return NativeMethods.CommLineIsConnected(commLine);
        }

        // Get the line id
        public int GetId()
        {
            return NativeMethods.CommLineGetId(commLine);
        }

        // Add a controller to the line
        public int AddController(byte controllerAddress)
        {
            return NativeMethods.LockControllerAdd(commLine, controllerAddress);
        }

        // Communication path verification
        public int Ping()
        {
            return NativeMethods.LockControllerPing(commLine);
        }

        // TReaders protocol communication path verification
        public int PingProtocolReaders(byte address)
        {
            return NativeMethods.ReadersPing(commLine, address);
        }

        // Execute function
        public int ExecuteFunction(byte controllerAddress, byte  reader, SDKV9FunctionsM funct, byte param)
        {
            // The function enum is cast by value, so the numbers in SDKV9FunctionsM decide which
            // SDK function is sent.
            return NativeMethods.ExecuteFunc(commLine, controllerAddress, reader, (SDKV9Functions)funct, param);
        }

        // Define a counter's value
        public int SetCounter(byte  controllerAddress, byte param, ushort counterId, int counterValue)
        {
            return NativeMethods.LockSetCounter(commLine, controllerAddress, param, counterId, counterValue);
        }

        // Read table
       public  int ReadTable(byte controllerAddress, SDKV9TableM table, uint offsetAddress, uint dataLength, ushort atr, byte param, uint tableKey)
        {
            // This overload passes tableKey to the native call; the next overload calls the same
            // native function without one.
            return NativeMethods.ReadTabFromLockControllerEx(commLine, controllerAddress, (SDKV9Table)table, offsetAddress, dataLength, atr, param, tableKey);
        }
        public int ReadTable(byte  controllerAddress, SDKV9TableM table, uint offsetAddress, uint dataLength, ushort atr, byte param)
        {
            return NativeMethods.ReadTabFromLockControllerEx(commLine, controllerAddress, (SDKV9Table)table, offsetAddress, dataLength, atr, param);
        }

        // Write table
        public int  WriteTable(byte controllerAddress, SDKV9TableM table, uint offsetAddress, uint dataLength, byte[] data, ushort atr, byte param)
        {
            // Forwards to the eight-argument overload with tableKey 0.
            return WriteTable(controllerAddress, table, offsetAddress, dataLength, data, atr, param, 0);
        }
        
        //Find card in table of the controller	
        public int FindCardInTable(byte  controllerAddress, uint card)        
        {
            return NativeMethods.FindCardInTableFromLockController(commLine, controllerAddress, card);
        }

        //Clear table of the controller
        public int ClearTable(byte controllerAddress, SDKV9TableM table, byte  param)
        {
            return NativeMethods.ClearLockControllerTable(commLine, controllerAddress, (SDKV9Table)table, param);
        }

        //Change controller Address
        public int ChangeControllerAddress(byte oldControllerAddress, byte newControllerAddress, [MarshalAs(UnmanagedType.U1)] bool onlyInSDK, byte param)
        {
            // onlyInSDK and param are forwarded as given; the native call decides what they
            // change.
            return NativeMethods.ChangeLockControllerAddress(commLine, oldControllerAddress, newControllerAddress, onlyInSDK, param);
        }

        //Wait for controller on line
        public int CheckForWakeUp(byte controllerAddress)        
        {
            // Returns the native wait result for the given controller address.
            return NativeMethods.WaitControllerOnLine (commLine, controllerAddress);
        }

        //Send keep Alive msg to controller
        public int SendKeepAlive(byte controllerAddress)
        {
            return NativeMethods.SendKeepAliveToController(commLine, controllerAddress);
        }

        /// <summary>
        /// Returns a new array holding a byte-for-byte copy of data, so later changes to the result
        /// leave the input unchanged. An empty input gives an empty array, and a null input throws
        /// when data.Length is read.
        /// </summary>
        public static byte[] V9SDKDecodeData(byte[] data)
        {
            int DataLength = data.Length;
            byte[] Datadecoded = new byte[DataLength];
            for (int i = 0; i < DataLength; i++)
            {
                Datadecoded[i] = data[i];
            }
            return Datadecoded;
        }

        /// <summary>
        /// Same byte-for-byte copy as V9SDKDecodeData. For example, {1, 2, 3} returns a separate
        /// array {1, 2, 3}.
        /// </summary>
        public static byte[] V9SDKEncodeData(byte[] data)
        {
            int DataLength = data.Length;
            byte[] Dataencoded = new byte[DataLength];
            for (int i = 0; i < DataLength; i++)
            {
                Dataencoded[i] = data[i];
            }
            return Dataencoded;
        }
        public static string LibVersion()
        {
            // Builds a new managed string from the value that V9SDKGetVersion returns.
            return new string(NativeMethods.V9SDKGetVersion());
        }
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // An explicit Dispose passes true and runs DestroyLine, while a false argument takes
            // the FinalizeLine path instead.
            if (disposing)
            {
                DestroyLine();
            }
            else {
                FinalizeLine();
            }
        }

        public void Dispose()
        {
            // Finalization is suppressed after cleanup so a finalizer does not handle this line a
            // second time.
            Dispose(true); GC.SuppressFinalize(this);
        }

    }
}
