/*
 * Maps one 16-byte record of the SYS_DOORS_TABLE_NO table onto typed properties: a byte at offset
 * 0, a 3-byte block at 1, a 16-bit word at 4 and a 10-byte block at 6. Every accessor calls an
 * SdkTableBase helper, passing the cached thisType and its own name, while the
 * SdkPropertyAttribute on each property records offset, type and length. The default constructor
 * sets record size and table offset. The byte[] constructor chains to it before loading the
 * supplied bytes.
 */
using System;
using Fentevo.SDK.V9;
using System.Reflection;

namespace Fentevo.SDK.V9.Tables

{
    /// <summary>
    /// SDKV9Table.TblSystemDoors
    /// </summary>
    [SdkTable(Table=SDKV9Table.SYS_DOORS_TABLE_NO)] 
    public class TblSystemDoors : SdkTableBase, ISDKTable
    {
        /// <summary>
        /// The Table override returns this identifier, the same value named in the SdkTable
        /// attribute on the class.
        /// </summary>
        private const SDKV9Table table = SDKV9Table.SYS_DOORS_TABLE_NO;
        /// <summary>
        /// Set once by the static constructor and handed to every base get and set call, so the
        /// accessors use a cached type instead of looking it up on each access.
        /// </summary>
        private static Type thisType;

        /// <summary>
        /// Static initializer
        /// </summary>
        static TblSystemDoors()
        {
            // Inside a static constructor GetCurrentMethod().DeclaringType yields TblSystemDoors
            // itself, and the runtime runs this once before first use, so thisType is set before
            // any accessor reads it.
            thisType = MethodBase.GetCurrentMethod().DeclaringType;
        }

        /// <summary>
        /// Override to return the table number for this  class.
        /// </summary>
        public override SDKV9Table Table
        {
            get
            {
                return table;
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public TblSystemDoors()
        {
            // 16 is the total span of the mapped fields: 1 (d) + 3 (f0) + 2 (b) + 10 (f1) = 16
            // bytes.
            recordSize = 16;
            // TblSystemFixed sets the same starting offset of 368.
            initialTableOffset = 368;
            
        }

        /// <summary>
        /// Constructor from a byte[]
        /// </summary>
        /// <param name="_data">byte array containing record data</param>
        public TblSystemDoors(byte[] _data) : this()
        {
            // this() has already set recordSize and initialTableOffset, so LoadData sees them;
            // reading starts at index 0 of _data.
            LoadData(_data, 0);
        }

        /// <summary>
        /// data type defs eeprom user[14][14]
        /// </summary>
        [SdkPropertyAttribute(Offset = 0, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte d
        {
            get { return GetByte(thisType, "d"); }
            set { SetByte(thisType, value, "d"); }
        }
        /// <summary>
        /// The setter discards the assigned value and always writes a fresh three-byte array, which
        /// is all zeros, so f0 can only be reset, never set to caller data.
        /// </summary>
        [SdkPropertyAttribute(Offset = 1, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 3)] 
        public byte[] f0
        {
            get { return GetDataBytes(thisType, "f0"); }
            set { SetDataBytes(thisType, new byte[3], "f0"); }
        }
        /// <summary>
        /// data type defs logic_w
        /// </summary>
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort b
        {
            get { return GetUInt16(thisType, "b"); }
            set { SetUInt16(thisType, value, "b"); }
        }
        /// <summary>
        /// b_0 through b_15 all share offset 4 with b and differ only in BitShift from 0 to 15, so
        /// each flag is a view of one bit of that word; for example b_3 is bit 1&lt;&lt;3 = 0x0008
        /// of b.
        /// </summary>
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 0)] 
        public bool b_0
        {
            get { return GetUInt16Flag(thisType, "b_0"); }
            set { SetUInt16Flag(thisType, value, "b_0"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 1)] 
        public bool b_1
        {
            get { return GetUInt16Flag(thisType, "b_1"); }
            set { SetUInt16Flag(thisType, value, "b_1"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 2)] 
        public bool b_2
        {
            get { return GetUInt16Flag(thisType, "b_2"); }
            set { SetUInt16Flag(thisType, value, "b_2"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 3)] 
        public bool b_3
        {
            get { return GetUInt16Flag(thisType, "b_3"); }
            set { SetUInt16Flag(thisType, value, "b_3"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 4)] 
        public bool b_4
        {
            get { return GetUInt16Flag(thisType, "b_4"); }
            set { SetUInt16Flag(thisType, value, "b_4"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 5)] 
        public bool b_5
        {
            get { return GetUInt16Flag(thisType, "b_5"); }
            set { SetUInt16Flag(thisType, value, "b_5"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 6)] 
        public bool b_6
        {
            get { return GetUInt16Flag(thisType, "b_6"); }
            set { SetUInt16Flag(thisType, value, "b_6"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 7)] 
        public bool b_7
        {
            get { return GetUInt16Flag(thisType, "b_7"); }
            set { SetUInt16Flag(thisType, value, "b_7"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 8)] 
        public bool b_8
        {
            get { return GetUInt16Flag(thisType, "b_8"); }
            set { SetUInt16Flag(thisType, value, "b_8"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 9)] 
        public bool b_9
        {
            get { return GetUInt16Flag(thisType, "b_9"); }
            set { SetUInt16Flag(thisType, value, "b_9"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 10)] 
        public bool b_10
        {
            get { return GetUInt16Flag(thisType, "b_10"); }
            set { SetUInt16Flag(thisType, value, "b_10"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 11)] 
        public bool b_11
        {
            get { return GetUInt16Flag(thisType, "b_11"); }
            set { SetUInt16Flag(thisType, value, "b_11"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 12)] 
        public bool b_12
        {
            get { return GetUInt16Flag(thisType, "b_12"); }
            set { SetUInt16Flag(thisType, value, "b_12"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 13)] 
        public bool b_13
        {
            get { return GetUInt16Flag(thisType, "b_13"); }
            set { SetUInt16Flag(thisType, value, "b_13"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 14)] 
        public bool b_14
        {
            get { return GetUInt16Flag(thisType, "b_14"); }
            set { SetUInt16Flag(thisType, value, "b_14"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 15)] 
        public bool b_15
        {
            get { return GetUInt16Flag(thisType, "b_15"); }
            set { SetUInt16Flag(thisType, value, "b_15"); }
        }
        /// <summary>
        /// The setter ignores the assigned value and writes ten 0xff bytes, filling offsets 6
        /// through 15 up to the end of the 16-byte record.
        /// </summary>
        [SdkPropertyAttribute(Offset = 6, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 10)] 
        public byte[] f1
        {
            get { return GetDataBytes(thisType, "f1"); }
            set { SetDataBytes(thisType, new byte[]{0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff}, "f1"); }
        }
    }
}
