/*
 * Maps a 32-byte master record onto typed properties. Each property carries an
 * SdkPropertyAttribute with its offset and type. Its accessors pass the base class the type held
 * in thisType plus the property's name, so all reads and writes go through SdkTableBase. Byte 12
 * is shared by a status value and four single-bit flags.
 */
using System;
using System.Collections.Generic;

namespace Fentevo.SDK.V9.Tables
{
    [SdkTableAttribute(Table = SDKV9Table.TblMaster)]
    public class TblMaster : SdkTableBase, ISDKTable
    {
        private static Dictionary<string, SdkPropertyAttribute> tableInfo;
        private const SDKV9Table table = SDKV9Table.TblMaster;
        override public SDKV9Table Table { get { return table; } }

        public TblMaster()
        {
            // The properties below cover only bytes 0 to 13, leaving bytes 14 to 31 unmapped by
            // this class.
            recordSize = 32;
        }

        static private System.Type thisType;

        static TblMaster()
        {
          // Inside the static constructor, GetCurrentMethod returns that constructor, whose
          // DeclaringType is TblMaster; it is set once, before any accessor can run.
          thisType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
        }

        /// <summary>
        /// Accessors pass the property name as a string with thisType, so renaming the property
        /// without the string leaves the two naming different things.
        /// </summary>
        [SdkPropertyAttribute(Offset = 0, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 roll
        {
          get
          {
            return GetUInt16(thisType, "roll");
          }
          set
          {
            SetUInt16(thisType, value, "roll");
          }
        }

        [SdkPropertyAttribute(Offset = 2, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 group
        {
          get
          {
            return GetUInt16(thisType, "group");
          }
          set
          {
            SetUInt16(thisType, value, "group");
          }
        }

        /// <summary>
        /// Four-byte field at offsets 4 to 7, directly after the two UInt16 fields.
        /// </summary>
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UInt32)]
        public UInt32 code
        {
          get
          {
            return GetUInt32(thisType, "code");
          }
          set
          {
            SetUInt32(thisType , value, "code");
          }
        }

        [SdkPropertyAttribute(Offset = 8, DataType = SDKV9TablePropertyTypes.UInt32)]
        public UInt32 pin
        {
          get
          {
            return GetUInt32(thisType , "pin");
          }
          set
          {
            SetUInt32(thisType , value, "pin");
          }
        }
        /// <summary>
        /// Starts at bit shift 0 of byte 12 with Length 2, the same byte the four flags below use
        /// at shifts 2, 5, 6 and 7; no property here uses shifts 3 or 4.
        /// </summary>
        [SdkPropertyAttribute(Offset = 12, DataType = SDKV9TablePropertyTypes.UInt8, BitShift = 0, Length = 2)]
        public byte flags_anti_pass_status
        {
          get
          {
            return GetByte(thisType, "flags_anti_pass_status");
          }
          set
          {
            SetByte(thisType, value, "flags_anti_pass_status");
          }
        }

        /// <summary>
        /// Shares byte 12 with the status field and other flags, so it is written through
        /// SetUInt32Flag with its own shift rather than by replacing the whole byte.
        /// </summary>
        [SdkPropertyAttribute(Offset = 12, DataType = SDKV9TablePropertyTypes.Flag, BitShift = 2)]
        public bool flags_lost_card
        {
          get
          {
            return GetUInt32Flag(thisType, "flags_lost_card");
          }
          set
          {
            SetUInt32Flag(thisType, value, "flags_lost_card");
          }
        }

        [SdkPropertyAttribute(Offset = 12, DataType = SDKV9TablePropertyTypes.Flag, BitShift = 5)]
        public bool flags_supervisor_card
        {
          get
          {
            return GetUInt32Flag(thisType, "flags_supervisor_card");
          }
          set
          {
            SetUInt32Flag(thisType, value, "flags_supervisor_card");
          }
        }

        [SdkPropertyAttribute(Offset = 12, DataType = SDKV9TablePropertyTypes.Flag , BitShift = 6)]
        public bool flags_counter_mode
        {
          get
          {
            return GetUInt32Flag(thisType, "flags_counter_mode");
          }
          set
          {
            SetUInt32Flag(thisType, value, "flags_counter_mode");
          }
        }

        [SdkPropertyAttribute(Offset = 12, DataType = SDKV9TablePropertyTypes.Flag, BitShift = 7 )]
        public bool flags_value_mode
        {
          get
          {
            return GetUInt32Flag(thisType, "flags_value_mode");
          }
          set
          {
            SetUInt32Flag(thisType, value, "flags_value_mode");
          }
        }


        /// <summary>
        /// Offset 13 is the last byte any property of this class maps.
        /// </summary>
        [SdkPropertyAttribute(Offset = 13, DataType = SDKV9TablePropertyTypes.UInt8)]
        public byte id
        {
          get
          {
            return GetByte(thisType, "id");
          }
          set
          {
            SetByte(thisType, value, "id");
          }
        }

    }

}
