/*
 * Maps an 8-byte date-and-time record onto properties. Year is a 16-bit value at offset 0,
 * followed by one byte each for month, day, hour, minute, seconds and day of week at offsets 2 to
 * 7, so the fields fill the record with no gaps. Each accessor passes the statically captured
 * thisType and its own name to the inherited helpers.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace Fentevo.SDK.V9.Tables
{
    [SdkTable(Table = SDKV9Table.DateTime)]
    public class TblDateTime : SdkTableBase, ISDKTable
    {
        private static Dictionary<string, SdkPropertyAttribute> tableInfo;
        const SDKV9Table table = SDKV9Table.DateTime;
        private static Type thisType;

        public override SDKV9Table Table { get { return SDKV9Table.DateTime; } }

        /// <summary>
        /// Only the record size is set here. hasManyRecords stays as the base constructor leaves
        /// it, and unlike TblApplication there is no constructor that takes a byte array.
        /// </summary>
        public TblDateTime() : base()
        {
            recordSize = 8;
        }

        static TblDateTime()
        {
            MethodBase currentMethod = MethodBase.GetCurrentMethod();
            thisType = currentMethod.DeclaringType;
        }

        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort Year { get => GetUInt16(thisType, "Year"); set => SetUInt16(thisType, value, "Year"); }
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte Month { get => GetByte(thisType, "Month"); set => SetByte(thisType, value, "Month"); }
        [SdkProperty(Offset = 3, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte Day { get => GetByte(thisType, "Day"); set => SetByte(thisType, value, "Day"); }
        [SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte Hour { get => GetByte(thisType, "Hour"); set => SetByte(thisType, value, "Hour"); }
        [SdkProperty(Offset = 5, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte Minute { get => GetByte(thisType, "Minute"); set => SetByte(thisType, value, "Minute"); }
        [SdkProperty(Offset = 6, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte Seconds { get => GetByte(thisType, "Seconds"); set => SetByte(thisType, value, "Seconds"); }
        [SdkProperty(Offset = 7, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte DayInWeek { get => GetByte(thisType, "DayInWeek"); set => SetByte(thisType, value, "DayInWeek"); }
    }
}
