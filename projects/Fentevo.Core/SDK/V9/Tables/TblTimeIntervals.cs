/*
 * Maps a 16-byte time-interval record onto typed properties, each raw field tagged with an
 * SdkProperty attribute giving its byte offset and data type. Accessors pass the cached thisType
 * and the property's name to inherited SdkTableBase helpers. The 16-bit word diw at 0x08 and the
 * byte f at 0x0B are each exposed both whole and through single-bit or masked sub-fields, so
 * writing one view changes what the others read. No initial table offset is set here, so the
 * inherited value applies.
 */
using System;
using System.Reflection;

namespace Fentevo.SDK.V9.Tables
{
    [SdkTable(Table = SDKV9Table.TblTimeIntervals)]
    public class TblTimeIntervals : SdkTableBase, ISDKTable
    {
        private const SDKV9Table table = SDKV9Table.TblTimeIntervals;
        private static Type thisType;

        public override SDKV9Table Table
        {
            get { return SDKV9Table.TblTimeIntervals; }
        }

        static TblTimeIntervals()
        {
            // GetCurrentMethod inside the static constructor resolves to that constructor, so
            // DeclaringType is TblTimeIntervals, the type every accessor passes to the helpers.
            thisType = MethodInfo.GetCurrentMethod().DeclaringType;
        }

        public TblTimeIntervals()
        {
            // Only the record size is set; the sixteen bytes are covered by the fields from 0x00
            // to 0x0F below.
            recordSize = 16;
        }

        public TblTimeIntervals(byte[] _data) : this()
        {
            // Runs after this(), so the 16-byte record size is in place when LoadData reads the
            // buffer from table offset 0.
            LoadData(_data, 0);
        }
        #region UInt16 f_d
        /// <summary>
        /// f_d, t_d, f_t and t_t are four consecutive 16-bit fields at 0x00, 0x02, 0x04 and 0x06,
        /// each 0 to 65535.
        /// </summary>
        [SdkProperty(Offset = 0x00, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 f_d
        {
            get { return GetUInt16(thisType, "f_d"); }
            set { SetUInt16(thisType, value, "f_d"); }
        }
        #endregion
        #region UInt16 t_d
        [SdkProperty(Offset = 0x02, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 t_d
        {
            get { return GetUInt16(thisType, "t_d"); }
            set { SetUInt16(thisType, value, "t_d"); }
        }
        #endregion
        #region UInt16 f_t
        [SdkProperty(Offset = 0x04, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 f_t
        {
            get { return GetUInt16(thisType, "f_t"); }
            set { SetUInt16(thisType, value, "f_t"); }
        }
        #endregion
        #region UInt16 t_t
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 t_t
        {
            get { return GetUInt16(thisType, "t_t"); }
            set { SetUInt16(thisType, value, "t_t"); }
        }
        #endregion
        #region UInt16 diw
        /// <summary>
        /// diw is the whole 16-bit word at 0x08; the flags below expose bits 0 to 7 one by one and
        /// bits 8 to 15 as diw_SpecialDays, so assigning diw rewrites them all.
        /// </summary>
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 diw
        {
            get { return GetUInt16(thisType, "diw"); }
            set { SetUInt16(thisType, value, "diw"); }
        }
        #region 0x08 bit 0 - diw_holiday
        /// <summary>
        /// Bit 0 is the holiday flag, and the weekdays then run backwards from Sunday at bit 1 to
        /// Monday at bit 7. For example diw = 0x0082 sets only Sunday (0x02) and Monday (0x80) in
        /// the low byte.
        /// </summary>
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x00)]
        public bool diw_holiday
        {
            get { return GetUInt16Flag(thisType, "diw_holiday"); }
            set { SetUInt16Flag(thisType, value, "diw_holiday"); }
        }
        #endregion
        #region 0x08 bit 1 - diw_Sunday
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x01)]
        public bool diw_Sunday
        {
            get { return GetUInt16Flag(thisType, "diw_Sunday"); }
            set { SetUInt16Flag(thisType, value, "diw_Sunday"); }
        }
        #endregion
        #region 0x08 bit 2 - diw_Saturday
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x02)]
        public bool diw_Saturday
        {
            get { return GetUInt16Flag(thisType, "diw_Saturday"); }
            set { SetUInt16Flag(thisType, value, "diw_Saturday"); }
        }
        #endregion
        #region 0x08 bit 3 - diw_Friday
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x03)]
        public bool diw_Friday
        {
            get { return GetUInt16Flag(thisType, "diw_Friday"); }
            set { SetUInt16Flag(thisType, value, "diw_Friday"); }
        }
        #endregion
        #region 0x08 bit 4 - diw_Thursday
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x04)]
        public bool diw_Thursday
        {
            get { return GetUInt16Flag(thisType, "diw_Thursday"); }
            set { SetUInt16Flag(thisType, value, "diw_Thursday"); }
        }
        #endregion
        #region 0x08 bit 5 - diw_Wednesday
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x05)]
        public bool diw_Wednesday
        {
            get { return GetUInt16Flag(thisType, "diw_Wednesday"); }
            set { SetUInt16Flag(thisType, value, "diw_Wednesday"); }
        }
        #endregion
        #region 0x08 bit 6 - diw_Tuesday
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x06)]
        public bool diw_Tuesday
        {
            get { return GetUInt16Flag(thisType, "diw_Tuesday"); }
            set { SetUInt16Flag(thisType, value, "diw_Tuesday"); }
        }
        #endregion
        #region 0x08 bit 7 - diw_Monday
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x07)]
        public bool diw_Monday
        {
            get { return GetUInt16Flag(thisType, "diw_Monday"); }
            set { SetUInt16Flag(thisType, value, "diw_Monday"); }
        }
        #endregion
        #region 0x09 - diw_SpecialDays
        /// <summary>
        /// The attribute addresses the word at 0x08; Mask 0xFF00 with BitShift 8 selects its upper
        /// eight bits, giving 0 to 255. For diw = 0x0382 this reads 3 while Sunday and Monday stay
        /// true.
        /// </summary>
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.UInt16Flag, Mask = 0x0000FF00, BitShift = 0x08)]
        public byte diw_SpecialDays
        {
            get { return GetByte(thisType, "diw_SpecialDays"); }
            set { SetByteMultiFlag(thisType, value, "diw_SpecialDays"); }
        }
        #endregion
        #endregion UInt16 diw
        #region byte fun
        /// <summary>
        /// fun is a single byte at 0x0A, read and written whole.
        /// </summary>
        [SdkProperty(Offset = 0x0A, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte fun
        {
            get { return GetByte(thisType, "fun"); }
            set { SetByte(thisType, value, "fun"); }
        }
        #endregion
        #region byte f
        /// <summary>
        /// f is the byte at 0x0B, shared by f_interval_type (bit 0) and f_SmartHouseFunction (bits
        /// 4 to 7); assigning f replaces both.
        /// </summary>
        [SdkProperty(Offset = 0x0B, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte f
        {
            get { return GetByte(thisType, "f"); }
            set { SetByte(thisType, value, "f"); }
        }
        #region 0x0B bit 0 - f_interval_type
        [SdkProperty(Offset = 0x0B, DataType = SDKV9TablePropertyTypes.ByteFlag, BitShift = 0x00)]
        public bool f_interval_type
        {
            get { return GetByteFlag(thisType, "f_interval_type"); }
            set { SetByteFlag(thisType, value, "f_interval_type"); }
        }
        #endregion
        #region 0x0B bit 7, 6, 5 and 4 - f_SmartHouseFunction
        /// <summary>
        /// Mask 0xF0 with BitShift 4 selects the high nibble, giving 0 to 15. For f = 0x31 this
        /// reads 3 while f_interval_type reads true. Reads use GetByte and writes use
        /// SetByteMultiFlag, as for the other masked fields.
        /// </summary>
        [SdkProperty(Offset = 0x0B, DataType = SDKV9TablePropertyTypes.Byte, Mask = 0x000000F0, BitShift = 0x04)]
        public byte f_SmartHouseFunction
        {
            get { return GetByte(thisType, "f_SmartHouseFunction"); }
            set { SetByteMultiFlag(thisType, value, "f_SmartHouseFunction"); }
        }
        #endregion
        #endregion byte f
        #region UInt16 o
        /// <summary>
        /// o, key and group fill 0x0C to 0x0F, completing the 16-byte record.
        /// </summary>
        [SdkProperty(Offset = 0x0C, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 o
        {
            get { return GetUInt16(thisType, "o"); }
            set { SetUInt16(thisType, value, "o"); }
        }
        #endregion
        #region byte key
        [SdkProperty(Offset = 0x0E, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte key
        {
            get { return GetByte(thisType, "key"); }
            set { SetByte(thisType, value, "key"); }
        }
        #endregion
        #region byte group
        [SdkProperty(Offset = 0x0F, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte group
        {
            get { return GetByte(thisType, "group"); }
            set { SetByte(thisType, value, "group"); }
        }
        #endregion
    }
}
