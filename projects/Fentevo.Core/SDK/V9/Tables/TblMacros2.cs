/*
 * Maps a 32-byte macro record to readable and writable properties whose offsets cover bytes 0 to
 * 31 with no gaps. Each getter and setter passes the cached type and the property's own name to an
 * inherited reader or writer, so the name string must match the property it sits in. The flags
 * byte at offset 27 is exposed both whole and as three bit views that share that one byte.
 */
using System;
using System.Reflection;

namespace Fentevo.SDK.V9.Tables
{
    [SdkTable(Table = SDKV9Table.TblMacros2)]
    public class TblMacros2 : SdkTableBase, ISDKTable
    {
        const SDKV9Table table = SDKV9Table.TblMacros2;
        /// <summary>
        /// Readonly here, unlike the other tables' thisType fields, so only the static constructor
        /// can assign it.
        /// </summary>
        static readonly Type thisType;
        public override SDKV9Table Table { get { return SDKV9Table.TblMacros2; } }
        public TblMacros2()
        {
            // Thirty-two bytes, which ends with the last field, shc, at offset 31. hasManyRecords
            // is left at the base class value.
            recordSize = 32;
        }

        static TblMacros2()
        {
            TblMacros2.thisType = MethodBase.GetCurrentMethod().DeclaringType;
        }

        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 macro { get { return this.GetUInt16(thisType, "macro"); } set { this.SetUInt16(thisType, value, "macro"); } }

        /// <summary>
        /// addrI, funI and ixI at 2 to 5, and addrO, funO and ixO at 6 to 9, share one shape: a
        /// byte, a byte, then a 16-bit word.
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte addrI { get { return this.GetByte(thisType, "addrI"); } set { this.SetByte(thisType, value, "addrI"); } }
        [SdkProperty(Offset = 3, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte funI { get { return this.GetByte(thisType, "funI"); } set { this.SetByte(thisType, value, "funI"); } }
        [SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 ixI { get { return this.GetUInt16(thisType, "ixI"); } set { this.SetUInt16(thisType, value, "ixI"); } }

        [SdkProperty(Offset = 6, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte addrO { get { return this.GetByte(thisType, "addrO"); } set { this.SetByte(thisType, value, "addrO"); } }
        [SdkProperty(Offset = 7, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte funO { get { return this.GetByte(thisType, "funO"); } set { this.SetByte(thisType, value, "funO"); } }
        [SdkProperty(Offset = 8, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 ixO { get { return this.GetUInt16(thisType, "ixO"); } set { this.SetUInt16(thisType, value, "ixO"); } }

        [SdkProperty(Offset = 10, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte var { get { return this.GetByte(thisType, "var"); } set { this.SetByte(thisType, value, "var"); } }
        [SdkProperty(Offset = 11, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte f1 { get { return this.GetByte(thisType, "f1"); } set { this.SetByte(thisType, value, "f1"); } }
        [SdkProperty(Offset = 12, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte f2 { get { return this.GetByte(thisType, "f2"); } set { this.SetByte(thisType, value, "f2"); } }
        [SdkProperty(Offset = 13, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte aix { get { return this.GetByte(thisType, "aix"); } set { this.SetByte(thisType, value, "aix"); } }

        /// <summary>
        /// v0 to v5 are six consecutive 16-bit words filling offsets 14 through 25.
        /// </summary>
        [SdkProperty(Offset = 14, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 v0 { get { return this.GetUInt16(thisType, "v0"); } set { this.SetUInt16(thisType, value, "v0"); } }
        [SdkProperty(Offset = 16, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 v1 { get { return this.GetUInt16(thisType, "v1"); } set { this.SetUInt16(thisType, value, "v1"); } }
        [SdkProperty(Offset = 18, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 v2 { get { return this.GetUInt16(thisType, "v2"); } set { this.SetUInt16(thisType, value, "v2"); } }
        [SdkProperty(Offset = 20, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 v3 { get { return this.GetUInt16(thisType, "v3"); } set { this.SetUInt16(thisType, value, "v3"); } }
        [SdkProperty(Offset = 22, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 v4 { get { return this.GetUInt16(thisType, "v4"); } set { this.SetUInt16(thisType, value, "v4"); } }
        [SdkProperty(Offset = 24, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 v5 { get { return this.GetUInt16(thisType, "v5"); } set { this.SetUInt16(thisType, value, "v5"); } }

        [SdkProperty(Offset = 26, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte state { get { return this.GetByte(thisType, "state"); } set { this.SetByte(thisType, value, "state"); } }

        /// <summary>
        /// Assigning the whole byte replaces every bit at once, including bits 0, 2 and 3 that the
        /// flag views below expose. Writing 0x0D, binary 1101, sets all three of those bits.
        /// </summary>
        [SdkProperty(Offset = 27, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte flags { get { return this.GetByte(thisType, "flags"); } set { this.SetByte(thisType, value, "flags"); } }
        [SdkProperty(Offset = 27, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 0)]
        public bool flags_ctr_executed { get { return this.GetByteFlag(thisType, "flags_ctr_executed"); } set { this.SetByteFlag(thisType, value, "flags_ctr_executed"); } }
        /// <summary>
        /// No view exists for bit 1 or bits 4 to 7; they are reachable only through the whole flags
        /// byte.
        /// </summary>
        [SdkProperty(Offset = 27, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 2)]
        public bool flags_ncinputs { get { return this.GetByteFlag(thisType, "flags_ncinputs"); } set { this.SetByteFlag(thisType, value, "flags_ncinputs"); } }
        [SdkProperty(Offset = 27, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 3)]
        public bool flags_maskedinputs { get { return this.GetByteFlag(thisType, "flags_maskedinputs"); } set { this.SetByteFlag(thisType, value, "flags_maskedinputs"); } }

        /// <summary>
        /// The last three fields, rut at 28 and 29, then evnt and shc, fill the record to its final
        /// byte.
        /// </summary>
        [SdkProperty(Offset = 28, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 rut { get { return this.GetUInt16(thisType, "rut"); } set { this.SetUInt16(thisType, value, "rut"); } }

        [SdkProperty(Offset = 30, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte evnt { get { return this.GetByte(thisType, "evnt"); } set { this.SetByte(thisType, value, "evnt"); } }
        [SdkProperty(Offset = 31, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte shc { get { return this.GetByte(thisType, "shc"); } set { this.SetByte(thisType, value, "shc"); } }
    }
}
