/*
 * Maps a single 256-byte screen text record: nine one-byte settings at offsets 0 to 8 and a
 * 240-byte text block at offset 16. Each field is described by an SdkPropertyAttribute and
 * accessed through SdkTableBase with the type captured in thisType. The data constructor relies on
 * the default constructor having already set the size and record mode before it loads.
 */
using System;

namespace Fentevo.SDK.V9.Tables
{
    /// <summary>
    /// The attribute and the Table property both name TblScreenText, so code that looks the table
    /// up through the attribute and code that reads Table see the same identifier.
    /// </summary>
    [SdkTableAttribute(Table = SDKV9Table.TblScreenText)]
    public class TblScreenText : SdkTableBase, ISDKTable
    {
        private const SDKV9Table table = SDKV9Table.TblScreenText;
        override public SDKV9Table Table { get { return table; } }

        static private System.Type thisType;

        static TblScreenText()
        {
            // DeclaringType of the running static constructor is TblScreenText, stored once for
            // every accessor to use.
            thisType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
        }

        public TblScreenText()
        {
            // 256 bytes ends exactly where the text block ends: offset 16 plus length 240.
            recordSize = 256;
            // Marks the table as one record rather than a list; the other tables here do not set
            // this field.
            hasManyRecords = false;
        }
        /// <summary>
        /// this() runs first, so recordSize and hasManyRecords are in place before LoadData copies
        /// _data starting at offset 0.
        /// </summary>
        public TblScreenText(byte[] _data)
            : this()
        {
            LoadData(_data, 0);
        }

        [SdkPropertyAttribute(Offset = 0, DataType = SDKV9TablePropertyTypes.UInt8)]
        public byte time
        {
            get { return GetByte(thisType, "time"); }
            set { SetByte(thisType, value, "time"); }
        }

        [SdkPropertyAttribute(Offset = 1, DataType = SDKV9TablePropertyTypes.UInt8)]
        public byte flag
        {
            get { return GetByte(thisType, "flag"); }
            set { SetByte(thisType, value, "flag"); }
        }

        [SdkPropertyAttribute(Offset = 2, DataType = SDKV9TablePropertyTypes.UInt8)]
        public byte x
        {
            get { return GetByte(thisType, "x"); }
            set { SetByte(thisType, value, "x"); }
        }

        [SdkPropertyAttribute(Offset = 3, DataType = SDKV9TablePropertyTypes.UInt8)]
        public byte y
        {
            get { return GetByte(thisType, "y"); }
            set { SetByte(thisType, value, "y"); }
        }

        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UInt8)]
        public byte f
        {
            get { return GetByte(thisType, "f"); }
            set { SetByte(thisType, value, "f"); }
        }

        [SdkPropertyAttribute(Offset = 5, DataType = SDKV9TablePropertyTypes.UInt8)]
        public byte b_t
        {
            get { return GetByte(thisType, "b_t"); }
            set { SetByte(thisType, value, "b_t"); }
        }

        [SdkPropertyAttribute(Offset = 6, DataType = SDKV9TablePropertyTypes.UInt8)]
        public byte b_p
        {
            get { return GetByte(thisType, "b_p"); }
            set { SetByte(thisType, value, "b_p"); }
        }

        [SdkPropertyAttribute(Offset = 7, DataType = SDKV9TablePropertyTypes.UInt8)]
        public byte b_r
        {
            get { return GetByte(thisType, "b_r"); }
            set { SetByte(thisType, value, "b_r"); }
        }

        /// <summary>
        /// Offset 8 is the last one-byte field; bytes 9 to 15 have no property before the text
        /// block.
        /// </summary>
        [SdkPropertyAttribute(Offset = 8, DataType = SDKV9TablePropertyTypes.UInt8)]
        public byte ca
        {
            get { return GetByte(thisType, "ca"); }
            set { SetByte(thisType, value, "ca"); }
        }
  
        /// <summary>
        /// 0x10 is offset 16, and with Length 240 the block runs through byte 255, the final byte
        /// of the record, so any larger Length would pass recordSize.
        /// </summary>
        [SdkPropertyAttribute(Offset = 0x10, Length = 240,  DataType = SDKV9TablePropertyTypes.DataBytes)]
        public byte[] text
        {
            get { return GetDataBytes(thisType, "text"); }
            set { SetDataBytes(thisType, value, "text"); }
        }
    }
}
