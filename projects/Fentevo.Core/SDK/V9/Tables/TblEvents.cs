/*
 * Decodes a 16-byte event record: an 8-byte card number split into two 32-bit halves, an event
 * number, a packed type byte, packed date and time words, a reader number and a final byte. Bit
 * fields come from the Mask and BitShift values on each attribute, and some getters adjust them
 * further. The year is offset by 2000, seconds are rebuilt from two fields, and eventTimestamp
 * assembles all six parts into a DateTime. HasEventData tells an empty all-0xFF record apart from
 * a real one.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Fentevo.SDK.V9.Tables
{
    [SdkTable(Table = SDKV9Table.TblEvents)]
    public class TblEvents : SdkTableBase, ISDKTable
    {
        static Dictionary<string, SdkPropertyAttribute> tableInfo;
        const SDKV9Table table = SDKV9Table.TblEvents;
        static Type thisType;
        public override SDKV9Table Table { get { return SDKV9Table.TblEvents; } }
        public TblEvents()
        {
            // Sixteen bytes per event. hasManyRecords is not assigned here, so it keeps the base
            // class value.
            recordSize = 16;
        }

        static TblEvents()
        {
            TblEvents.thisType = MethodBase.GetCurrentMethod().DeclaringType;
        }

        /// <summary>
        /// Covers the whole record, bytes 0 through 15, overlapping every other field.
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Data, Length = 16)]
        public byte[] EventRawData { get { return this.GetDataBytes(TblEvents.thisType, "EventRawData"); } }
        /// <summary>
        /// Scans the raw bytes and returns true at the first one that is not 0xFF. A record of all
        /// 0xFF bytes, or an empty array, yields false.
        /// </summary>
        public bool HasEventData
        {
            get
            {
                byte[] bData = this.EventRawData;
                foreach (byte b in bData)
                {
                    if (b != 255) // !FF => True Event exists
                        return true;
                }
                return false;
            }
        }

        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.UInt32)]
        public UInt32 CardL { get { return this.GetUInt32(thisType, "CardL"); } }

        [SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.UInt32)]
        public UInt32 CardH { get { return this.GetUInt32(thisType, "CardH"); } }

        [SdkProperty(Offset = 8, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte EventNumber { get { return this.GetByte(thisType, "EventNumber"); } }

        [SdkProperty(Offset = 9, DataType = SDKV9TablePropertyTypes.Byte, Mask = 0x0F)]
        public byte IdType { get { return this.GetByte(thisType, "IdType"); } }  // bit 0-3

        /// <summary>
        /// Mask 0x70 keeps bits 4 to 6 and the shift moves them down, so the result is 0 to 7. Byte
        /// 0xA5 gives (0xA5 &amp; 0x70) &gt;&gt; 4 = 2.
        /// </summary>
        [SdkProperty(Offset = 9, DataType = SDKV9TablePropertyTypes.Byte, Mask = 0x70, BitShift = 4)]
        public byte HwEventType { get { return this.GetByte(thisType, "HwEventType"); } } // bit 4-6

        [SdkProperty(Offset = 9, DataType = SDKV9TablePropertyTypes.Byte, BitShift = 7)]
        public bool IsEventRead { get { return this.GetByteFlag(thisType, "IsEventRead"); } } // bit 7

        [SdkProperty(Offset = 10, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt32 eventDateData { get { return this.GetUInt32(thisType, "eventDateData"); } } // bit 0-15

        [SdkProperty(Offset = 10, DataType = SDKV9TablePropertyTypes.UInt16, Mask = 0xFE00, BitShift = 9)]
        public Int16 eventDateYear { get 
            { 
                // The seven-bit field runs from 0 to 127, so the year runs from 2000 to 2127.
                return (Int16)(2000 + this.GetByte(thisType, "eventDateYear")); 
            } } // bit 9-15

        /// <summary>
        /// Four bits allow 0 to 15, and the five day bits allow 0 to 31, both wider than valid
        /// months and days. eventTimestamp passes them on unchecked.
        /// </summary>
        [SdkProperty(Offset = 10, DataType = SDKV9TablePropertyTypes.UInt16, Mask = 0x01E0, BitShift = 5)]
        public byte eventDateMonth { get { return this.GetByte(thisType, "eventDateMonth"); } } // bit 5-8

        [SdkProperty(Offset = 10, DataType = SDKV9TablePropertyTypes.UInt16, Mask = 0x001F)]
        public byte eventDateDay { get { return this.GetByte(thisType, "eventDateDay"); } } // bit 0-4

        [SdkProperty(Offset = 12, DataType = SDKV9TablePropertyTypes.UInt16, Mask = 0xF800, BitShift = 11)]
        public byte eventTimeHour { get { return this.GetByte(thisType, "eventTimeHour"); } } // bit 11-15

        [SdkProperty(Offset = 12, DataType = SDKV9TablePropertyTypes.UInt16, Mask = 0x07E0, BitShift = 5)]
        public byte eventTimeMinute { get { return this.GetByte(thisType, "eventTimeMinute"); } } // bit 5-10

        [SdkProperty(Offset = 12, DataType = SDKV9TablePropertyTypes.UInt16, Mask = 0x001F, BitShift = 0)]
        public byte eventTimeSecond
        {
            get
            {
                // Seconds are the 5-bit field doubled plus the low bit from bit 7 of byte 14. For
                // example, field 23 with bit set gives 23*2 + 1 = 47. The result can reach 63.
                byte sec = (byte)(this.GetByte(thisType, "eventTimeSecond") << 1);
                // Adds 0 or 1 to the doubled field. The doubled field is at most 62, so the byte
                // cannot overflow.
                sec += this.eventTimeSecondLower;
                return sec;
            }
        } // bit 0-4 and bit 8
        /// <summary>
        /// Mask 0x80 with shift 7 reduces bit 7 of byte 14 to 0 or 1. The low seven bits of the
        /// same byte are the reader number.
        /// </summary>
        [SdkProperty(Offset = 14, DataType = SDKV9TablePropertyTypes.Byte, Mask = 0x80, BitShift = 7)]
        private byte eventTimeSecondLower { get { return this.GetByte(thisType, "eventTimeSecondLower"); } }
        public DateTime eventTimestamp
        {
            get
            {
                // The DateTime constructor throws ArgumentOutOfRangeException when any part is
                // outside its calendar range, such as month 0 or 13, hour 24 or more, or second 60
                // or more. An all-0xFF record decodes month bits as 15, so reading this on an
                // empty record throws.
                return new DateTime(
                    (int)eventDateYear,
                    (int)eventDateMonth,
                    (int)eventDateDay,
                    (int)eventTimeHour,
                    (int)eventTimeMinute,
                    (int)eventTimeSecond);
            }
        }

        /// <summary>
        /// Mask 0x7F keeps the low seven bits of byte 14, giving 0 to 127, separate from the
        /// seconds bit in bit 7.
        /// </summary>
        [SdkProperty(Offset = 14, DataType = SDKV9TablePropertyTypes.Byte, Mask = 0x7F)]
        public byte reader { get { return this.GetByte(thisType, "reader"); } }

        [SdkProperty(Offset = 15, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte TAKey { get { return this.GetByte(thisType, "TAKey"); } }
    }
}
