/*
 * Maps one fixed 496-byte record of the TblSystem2Info table onto typed properties. Each property
 * has an SdkProperty attribute that gives its data type, its byte offset and, for arrays, its
 * length. Its accessors pass the class's Type and the property's own name to inherited helpers
 * such as GetUInt16 or SetDataBytes, which read or write that part of the record. The
 * parameterless constructor sets the inherited offset, size and record-count fields, and the
 * byte-array constructor then hands the buffer to LoadData at position zero. Network settings
 * start at byte 16, a device descriptor at byte 80, and numeric values run from 128 up to byte
 * 287.
 */
using Fentevo.SDK.V9;
using System;
using System.Collections.Generic;
using System.Reflection;


namespace Fentevo.SDK.V9.Tables
{
    [SdkTableAttribute(Table = SDKV9Table.TblSystem2Info)]
    public class TblSystem2Info : SdkTableBase, ISDKTable
    {
        /// <summary>
        /// Total byte length of one record. It is returned by TableRecordSize and copied into the
        /// inherited recordSize field, so both must match the buffer the device sends.
        /// </summary>
        private const int _recordSize = 496;
        private static Dictionary<string, SdkPropertyAttribute> tableInfo = null;
        private const SDKV9Table table = SDKV9Table.TblSystem2Info;
        /// <summary>
        /// Set once in the static constructor and passed to every Get/Set helper. Each accessor
        /// names its property by a string literal, so that literal has to stay equal to the
        /// property name if the property is renamed.
        /// </summary>
        private static Type thisType;

        /// <summary>
        /// First byte of the network block. The constructor also uses it as initialTableOffset, and
        /// mac is the first field mapped at this offset.
        /// </summary>
        private const int networkPropertiesOffset = 16;

        /// <summary>
        /// Base of the descriptor block. Later offsets are written as sums, for example
        /// deviceDescriptorOffset + 4 + 4 = 88 for serial.
        /// </summary>
        private const int deviceDescriptorOffset = 80;

        /// <summary>
        /// Static, so callers can size a buffer before any instance exists; it returns the same 496
        /// that each instance stores in recordSize.
        /// </summary>
        public static int TableRecordSize() { return _recordSize; }

        public override SDKV9Table Table { get { return SDKV9Table.TblSystem2Info; } }
        static TblSystem2Info()
        {
            // DeclaringType of the running static constructor is this class itself. The
            // null-forgiving operator only silences the compiler's nullability warning.
            thisType = MethodBase.GetCurrentMethod().DeclaringType!;
        }

        /// <summary>
        /// Every instance describes exactly one record: hasManyRecords is false, and the starting
        /// offset is 16, not 0.
        /// </summary>
        public TblSystem2Info()
        {
            initialTableOffset = networkPropertiesOffset;
            recordSize = _recordSize;
            hasManyRecords = false;
        }

        /// <summary>
        /// Chaining to this() sets initialTableOffset, recordSize and hasManyRecords before
        /// LoadData runs, and LoadData then starts reading at index 0 of the given array.
        /// </summary>
        public TblSystem2Info(Byte[] _data) : this()
        {
            LoadData(_data, 0);
        }

        /// <summary>
        /// Six bytes, 16 through 21. Bytes 22 to 29 are not mapped by any property, and ip_timeout
        /// follows at 30.
        /// </summary>
        [SdkProperty(
            DataType = SDKV9TablePropertyTypes.DATA_ARRAY,
            Offset = 16,
            Length = 6
            )]
        private byte[] mac
        {
            get { return GetDataBytes(thisType, "mac"); }
            set { SetDataBytes(thisType, value, "mac"); }
        }

        /// <summary>
        /// Two bytes at 30–31, just before ip_address at 32. Like the other network fields it is
        /// private, so only members of this class can reach it directly.
        /// </summary>
        [SdkProperty(
           DataType = SDKV9TablePropertyTypes.UINT_16,
           Offset = 30)]
        private UInt16 ip_timeout
        {
            get { return GetUInt16(thisType, "ip_timeout"); }
            set { SetUInt16(thisType, value, "ip_timeout"); }
        }

        /// <summary>
        /// Four bytes each: address at 32–35 and netmask at 36–39. Bytes 40–47 are not mapped
        /// before the gateway at 48.
        /// </summary>
        [SdkProperty(
            DataType = SDKV9TablePropertyTypes.DATA_ARRAY,
            Offset = 32,
            Length = 4
            )]
        private byte[] ip_address
        {
            get { return GetDataBytes(thisType, "ip_address"); }
            set { SetDataBytes(thisType, value, "ip_address"); }
        }

        [SdkProperty(
            DataType = SDKV9TablePropertyTypes.DATA_ARRAY,
            Offset = 36,
            Length = 4
            )]
        private byte[] ip_netmask
        {
            get { return GetDataBytes(thisType, "ip_netmask"); }
            set { SetDataBytes(thisType, value, "ip_netmask"); }
        }

        /// <summary>
        /// Gateway, primary DNS and secondary DNS follow each other in four-byte steps: 48, 52 and
        /// 56, ending at byte 59.
        /// </summary>
        [SdkProperty(
            DataType = SDKV9TablePropertyTypes.DATA_ARRAY,
            Offset = 48,
            Length = 4
            )]
        private byte[] ip_gateway
        {
            get { return GetDataBytes(thisType, "ip_gateway"); }
            set { SetDataBytes(thisType, value, "ip_gateway"); }
        }

        [SdkProperty(
            DataType = SDKV9TablePropertyTypes.DATA_ARRAY,
            Offset = 52,
            Length = 4
            )]
        private byte[] ip_pdns
        {
            get { return GetDataBytes(thisType, "ip_pdns"); }
            set { SetDataBytes(thisType, value, "ip_pdns"); }
        }

        [SdkProperty(
            DataType = SDKV9TablePropertyTypes.DATA_ARRAY,
            Offset = 56,
            Length = 4
            )]
        private byte[] ip_sdns
        {
            get { return GetDataBytes(thisType, "ip_sdns"); }
            set { SetDataBytes(thisType, value, "ip_sdns"); }
        }


        /// <summary>
        /// Four consecutive UInt16 ports fill 64, 66, 68 and 70, so the network block ends at byte
        /// 71, before the descriptor at 80.
        /// </summary>
        [SdkProperty(
            DataType = SDKV9TablePropertyTypes.UINT_16,
            Offset = 64
            )]
        private UInt16 ip_port1
        {
            get { return GetUInt16(thisType, "ip_port1"); }
            set { SetUInt16(thisType, value, "ip_port1"); }
        }

        [SdkProperty(
            DataType = SDKV9TablePropertyTypes.UINT_16,
            Offset = 66
            )]
        private UInt16 ip_port2
        {
            get { return GetUInt16(thisType, "ip_port2"); }
            set { SetUInt16(thisType, value, "ip_port2"); }
        }


        [SdkProperty(
            DataType = SDKV9TablePropertyTypes.UINT_16,
            Offset = 68
            )]
        private UInt16 ip_port3
        {
            get { return GetUInt16(thisType, "ip_port3"); }
            set { SetUInt16(thisType, value, "ip_port3"); }
        }

        [SdkProperty(
            DataType = SDKV9TablePropertyTypes.UINT_16,
            Offset = 70
            )]
        private UInt16 ip_port4
        {
            get { return GetUInt16(thisType, "ip_port4"); }
            set { SetUInt16(thisType, value, "ip_port4"); }
        }

        /// <summary>
        /// Bytes 80–83. Because this array is public, callers can change it, and the setter writes
        /// the given array back into the record.
        /// </summary>
        [SdkProperty(Offset = deviceDescriptorOffset, Length = 4, DataType = SDKV9TablePropertyTypes.DATA_ARRAY)]
        public byte[] name
        {
            get { return GetDataBytes(thisType, "name"); }
            set { SetDataBytes(thisType, value, "name"); }
        }

        /// <summary>
        /// Bytes 84–87, directly after name.
        /// </summary>
        [SdkProperty(Offset = deviceDescriptorOffset + 4, Length = 4, DataType = SDKV9TablePropertyTypes.DATA_ARRAY)]
        public byte[] id
        {
            get { return GetDataBytes(thisType, "id"); }
            set { SetDataBytes(thisType, value, "id"); }
        }


        /// <summary>
        /// 80 + 4 + 4 = 88, so the four bytes 88–91 hold this UInt32.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = deviceDescriptorOffset + 4 + 4)]
        public UInt32 serial
        {
            get { return GetUInt32(thisType, "serial"); }
            set { SetUInt32(thisType, value, "serial"); }
        }

        /// <summary>
        /// Single byte at 92, followed by softwareGen at 93 and versionSw at 94.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_8, Offset = deviceDescriptorOffset + 4 + 4 + 4)]
        public Byte versionHw
        {
            get { return GetByte(thisType, "versionHw"); }
            set { SetByte(thisType, value, "versionHw"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_8, Offset = deviceDescriptorOffset + 4 + 4 + 5)]
        public Byte softwareGen
        {
            get { return GetByte(thisType, "softwareGen"); }
            set { SetByte(thisType, value, "softwareGen"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_8, Offset = deviceDescriptorOffset + 4 + 4 + 6)]
        public Byte versionSw
        {
            get { return GetByte(thisType, "versionSw"); }
            set { SetByte(thisType, value, "versionSw"); }
        }
        /// <summary>
        /// 80 + 4 + 4 + 8 = 96. Byte 95 is left out, so versionSw and versionSwSub are not
        /// adjacent.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_8, Offset = deviceDescriptorOffset + 4 + 4 + 8)]
        public Byte versionSwSub
        {
            get { return GetByte(thisType, "versionSwSub"); }
            set { SetByte(thisType, value, "versionSwSub"); }
        }

        /// <summary>
        /// 80 + 18 = 98, so this UInt16 covers bytes 98–99.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_16, Offset = deviceDescriptorOffset + 4 + 4 + 10)]
        public UInt16 versionSwDev
        {
            get { return GetUInt16(thisType, "versionSwDev"); }
            set { SetUInt16(thisType, value, "versionSwDev"); }
        }

        /// <summary>
        /// 80 + 31 = 111, the last byte before byte 112. Bytes 100–110 have no property.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_8, Offset = deviceDescriptorOffset + 31)]
        public Byte Company
        {
            get { return GetByte(thisType, "Company"); }
            set { SetByte(thisType, value, "Company"); }
        }

        /// <summary>
        /// The numeric block starts at 128 with two UInt32 values, ctr at 128–131 and pc at
        /// 132–135.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 128)]
        public UInt32 ctr
        {
            get { return GetUInt32(thisType, "ctr"); }
            set { SetUInt32(thisType, value, "ctr"); }
        }

        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 132)]
        public UInt32 pc
        {
            get { return GetUInt32(thisType, "pc"); }
            set { SetUInt32(thisType, value, "pc"); }
        }


        /// <summary>
        /// u, i, t, u10a, u10b and Err are six UInt16 values at 136, 138, 140, 142, 144 and 146, so
        /// this group ends at byte 147.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_16, Offset = 136)]
        public UInt16 u
        {
            get { return GetUInt16(thisType, "u"); }
            set { SetUInt16(thisType, value, "u"); }
        }

        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_16, Offset = 138)]
        public UInt16 i
        {
            get { return GetUInt16(thisType, "i"); }
            set { SetUInt16(thisType, value, "i"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_16, Offset = 140)]
        public UInt16 t
        {
            get { return GetUInt16(thisType, "t"); }
            set { SetUInt16(thisType, value, "t"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_16, Offset = 142)]
        public UInt16 u10a
        {
            get { return GetUInt16(thisType, "u10a"); }
            set { SetUInt16(thisType, value, "u10a"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_16, Offset = 144)]
        public UInt16 u10b
        {
            get { return GetUInt16(thisType, "u10b"); }
            set { SetUInt16(thisType, value, "u10b"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_16, Offset = 146)]
        public UInt16 Err
        {
            get { return GetUInt16(thisType, "Err"); }
            set { SetUInt16(thisType, value, "Err"); }
        }


        /// <summary>
        /// cp0 to cp15 are sixteen UInt32 values in steps of four from 192. Entry n is at 192 +
        /// 4·n, so cp15 is at 252 and the run ends at byte 255.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 192)]
        public UInt32 cp0
        {
            get { return GetUInt32(thisType, "cp0"); }
            set { SetUInt32(thisType, value, "cp0"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 196)]
        public UInt32 cp1
        {
            get { return GetUInt32(thisType, "cp1"); }
            set { SetUInt32(thisType, value, "cp1"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 200)]
        public UInt32 cp2
        {
            get { return GetUInt32(thisType, "cp2"); }
            set { SetUInt32(thisType, value, "cp2"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 204)]
        public UInt32 cp3
        {
            get { return GetUInt32(thisType, "cp3"); }
            set { SetUInt32(thisType, value, "cp3"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 208)]
        public UInt32 cp4
        {
            get { return GetUInt32(thisType, "cp4"); }
            set { SetUInt32(thisType, value, "cp4"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 212)]
        public UInt32 cp5
        {
            get { return GetUInt32(thisType, "cp5"); }
            set { SetUInt32(thisType, value, "cp5"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 216)]
        public UInt32 cp6
        {
            get { return GetUInt32(thisType, "cp6"); }
            set { SetUInt32(thisType, value, "cp6"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 220)]
        public UInt32 cp7
        {
            get { return GetUInt32(thisType, "cp7"); }
            set { SetUInt32(thisType, value, "cp7"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 224)]
        public UInt32 cp8
        {
            get { return GetUInt32(thisType, "cp8"); }
            set { SetUInt32(thisType, value, "cp8"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 228)]
        public UInt32 cp9
        {
            get { return GetUInt32(thisType, "cp9"); }
            set { SetUInt32(thisType, value, "cp9"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 232)]
        public UInt32 cp10
        {
            get { return GetUInt32(thisType, "cp10"); }
            set { SetUInt32(thisType, value, "cp10"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 236)]
        public UInt32 cp11
        {
            get { return GetUInt32(thisType, "cp11"); }
            set { SetUInt32(thisType, value, "cp11"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 240)]
        public UInt32 cp12
        {
            get { return GetUInt32(thisType, "cp12"); }
            set { SetUInt32(thisType, value, "cp12"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 244)]
        public UInt32 cp13
        {
            get { return GetUInt32(thisType, "cp13"); }
            set { SetUInt32(thisType, value, "cp13"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 248)]
        public UInt32 cp14
        {
            get { return GetUInt32(thisType, "cp14"); }
            set { SetUInt32(thisType, value, "cp14"); }
        }
        /// <summary>
        /// Last entry of the cp run: 192 + 4·15 = 252.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 252)]
        public UInt32 cp15
        {
            get { return GetUInt32(thisType, "cp15"); }
            set { SetUInt32(thisType, value, "cp15"); }
        }

        /// <summary>
        /// Occupies bytes 256–257, which are also the low-offset half of c0 below. Writing either
        /// property changes what the other reads.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_16, Offset = 256)]
        public UInt16 syLimit
        {
            get { return GetUInt16(thisType, "syLimit"); }
            set { SetUInt16(thisType, value, "syLimit"); }
        }
        /// <summary>
        /// 256 + 4 = 260, the same first byte as c1. Setting syUCR changes one byte of c1, and
        /// setting c1 overwrites syUCR.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_8, Offset = 256+4)]
        public Byte syUCR
        {
            get { return GetByte(thisType, "syUCR"); }
            set { SetByte(thisType, value, "syUCR"); }
        }

        /// <summary>
        /// c0 to c7 are eight UInt32 values in steps of four from 256. c0 covers 256–259, the same
        /// start as syLimit.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 256)]
        public UInt32 c0
        {
            get { return GetUInt32(thisType, "c0"); }
            set { SetUInt32(thisType, value, "c0"); }
        }
        /// <summary>
        /// Bytes 260–263, whose first byte is also syUCR.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 260)]
        public UInt32 c1
        {
            get { return GetUInt32(thisType, "c1"); }
            set { SetUInt32(thisType, value, "c1"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 264)]
        public UInt32 c2
        {
            get { return GetUInt32(thisType, "c2"); }
            set { SetUInt32(thisType, value, "c2"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 268)]
        public UInt32 c3
        {
            get { return GetUInt32(thisType, "c3"); }
            set { SetUInt32(thisType, value, "c3"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 272)]
        public UInt32 c4
        {
            get { return GetUInt32(thisType, "c4"); }
            set { SetUInt32(thisType, value, "c4"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 276)]
        public UInt32 c5
        {
            get { return GetUInt32(thisType, "c5"); }
            set { SetUInt32(thisType, value, "c5"); }
        }
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 280)]
        public UInt32 c6
        {
            get { return GetUInt32(thisType, "c6"); }
            set { SetUInt32(thisType, value, "c6"); }
        }
        /// <summary>
        /// 256 + 4·7 = 284, so the last mapped byte is 287. Bytes 288 through 495 of the 496-byte
        /// record have no property here.
        /// </summary>
        [SdkProperty(DataType = SDKV9TablePropertyTypes.UINT_32, Offset = 284)]
        public UInt32 c7
        {
            get { return GetUInt32(thisType, "c7"); }
            set { SetUInt32(thisType, value, "c7"); }
        }

    }
}
