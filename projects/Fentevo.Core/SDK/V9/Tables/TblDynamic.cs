/*
 * Gives read-only views of an 11-byte record. A 9-byte raw array over offsets 0-8 overlaps the low
 * card word at 0, the high card word at 4 and the first byte of the 16-bit Flags at 8. A
 * card-present bit is read from Flags, and a last-event byte sits at 10. No property has a setter.
 */
using Fentevo.SDK.V9.Tables;
using System;
using System.Reflection;

namespace Fentevo.SDK.V9.Tables
{
    [SdkTable(Table = SDKV9Table.ReaderDynamic)]
    public class TblDynamic : SdkTableBase, ISDKTable
    {
        const SDKV9Table table = SDKV9Table.ReaderDynamic;
        private static Type thisType;

        public override SDKV9Table Table { get { return SDKV9Table.ReaderDynamic; } }
        public TblDynamic() : base()
        {
            recordSize = 11;
            hasManyRecords = false;
        }
        static TblDynamic()
        {
            MethodBase currentMethod = MethodBase.GetCurrentMethod();
            thisType = currentMethod.DeclaringType;
        }

        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.ByteArray, Length = 9)]
        public byte[] ReaderRawData { get => GetDataBytes(thisType, "ReaderRawData"); }

        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint CardL { get => GetUInt32(thisType, "CardL"); }
        [SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint CardH { get => GetUInt32(thisType, "CardH"); }
        [SdkProperty(Offset = 8, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort Flags { get => GetUInt16(thisType, "Flags"); }
        /// <summary>
        /// Reads bit 0 of the 16-bit word at offset 8 through GetUInt16Flag, so a Flags value of
        /// 0x0001 reads as true.
        /// </summary>
        [SdkProperty(Offset = 8, DataType = SDKV9TablePropertyTypes.Integer16, BitShift = 0)]
        public bool IsCardPresent { get => GetUInt16Flag(thisType, "IsCardPresent"); }

        [SdkProperty(Offset = 10, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte LastEvent { get => GetByte(thisType, "LastEvent"); }


    }
}
