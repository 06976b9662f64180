/*
 * Maps a 32-byte user record onto typed properties whose SdkProperty attributes give each field's
 * byte offset and data type, with fields packed from 0x00 to 0x1F without gaps. Accessors pass the
 * cached thisType and the property name to inherited SdkTableBase helpers. The 16-bit word flags
 * at 0x0C is exposed whole and as single-bit and masked sub-fields, so a write through one view
 * changes what the others read. There is no byte-array constructor; data is supplied through
 * LoadData from ISDKTable.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Fentevo.SDK.V9.Tables
{
    [SdkTable(Table = SDKV9Table.TblUsers)]
    public class TblUsers : SdkTableBase, ISDKTable
    {
        private static Dictionary<string, SdkPropertyAttribute> tableInfo;
        private const SDKV9Table table = SDKV9Table.TblUsers;
        private static Type thisType;

        public override SDKV9Table Table
        {
            get { return SDKV9Table.TblUsers; }
        }

        public TblUsers()
        {
            // Only the record size is set; 32 matches the last field, key, ending at 0x1F. The
            // initial table offset and hasManyRecords keep their inherited values.
            recordSize = 32;
        }

        static TblUsers()
        {
            // GetCurrentMethod in the static constructor resolves to that constructor, so
            // DeclaringType is TblUsers, stored once for every accessor.
            thisType = MethodInfo.GetCurrentMethod().DeclaringType;
        }
        #region UInt16 roll
        /// <summary>
        /// roll and group are 16-bit fields at 0x00 and 0x02.
        /// </summary>
        [SdkProperty(Offset = 0x00, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 roll
        {
            get { return GetUInt16(thisType, "roll"); }
            set { SetUInt16(thisType, value, "roll"); }
        }
        #endregion
        #region UInt16 group
        [SdkProperty(Offset = 0x02, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 group
        {
            get { return GetUInt16(thisType, "group"); }
            set { SetUInt16(thisType, value, "group"); }
        }
        #endregion
        #region UInt32 card
        /// <summary>
        /// card and pin are 32-bit fields (Long in the attribute, UInt32 in C#) at 0x04 and 0x08,
        /// so each spans four bytes and holds 0 to 4294967295.
        /// </summary>
        [SdkProperty(Offset = 0x04, DataType = SDKV9TablePropertyTypes.Long)]
        public UInt32 card
        {
            get { return GetUInt32(thisType, "card"); }
            set { SetUInt32(thisType, value, "card"); }
        }
        #endregion
        #region UInt32 pin
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.Long)]
        public UInt32 pin
        {
            get { return GetUInt32(thisType, "pin"); }
            set { SetUInt32(thisType, value, "pin"); }
        }
        #endregion
        #region UInt16 flags
        /// <summary>
        /// flags holds the whole word at 0x0C; the sub-fields below cover bits 0 to 3 and 5 to 13,
        /// leaving bits 4, 14 and 15 without a property. Assigning flags rewrites every sub-field.
        /// </summary>
        [SdkProperty(Offset = 0x0C, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 flags
        {
            get { return GetUInt16(thisType, "flags"); }
            set { SetUInt16(thisType, value, "flags"); }
        }
        #region 0x0C bit 0 and 1 - f_apb_status
        /// <summary>
        /// Mask 0x0003 with BitShift 0 selects the two lowest bits, values 0 to 3. For flags =
        /// 0x0325 this reads 1, f_lost_card (bit 2) and f_supervisor (bit 5) read true, and
        /// f_IDType reads 3.
        /// </summary>
        [SdkProperty(Offset = 0x0C, DataType = SDKV9TablePropertyTypes.Int, Mask = 0x00000003, BitShift = 0x00)]
        public byte f_apb_status
        {
            get { return GetByte(thisType, "f_apb_status"); }
            set { SetByteMultiFlag(thisType, value, "f_apb_status"); }
        }
        #endregion
        #region 0x0C bit 2 - f_lost_card
        [SdkProperty(Offset = 0x0C, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x02)]
        public bool f_lost_card
        {
            get { return GetUInt16Flag(thisType, "f_lost_card"); }
            set { SetUInt16Flag(thisType, value, "f_lost_card"); }
        }
        #endregion
        #region 0x0C bit 3 - f_validation_struct_pointer
        [SdkProperty(Offset = 0x0C, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x03)]
        public bool f_validation_struct_pointer
        {
            get { return GetUInt16Flag(thisType, "f_validation_struct_pointer"); }
            set { SetUInt16Flag(thisType, value, "f_validation_struct_pointer"); }
        }
        #endregion
        #region 0x0C bit 5 - f_supervisor
        /// <summary>
        /// Bit 5 (mask 0x0020); bit 4 lies between f_validation_struct_pointer and this flag with
        /// no property of its own.
        /// </summary>
        [SdkProperty(Offset = 0x0C, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x05)]
        public bool f_supervisor
        {
            get { return GetUInt16Flag(thisType, "f_supervisor"); }
            set { SetUInt16Flag(thisType, value, "f_supervisor"); }
        }
        #endregion
        #region 0x0C bit 6 - f_counter_mode
        [SdkProperty(Offset = 0x0C, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x06)]
        public bool f_counter_mode
        {
            get { return GetUInt16Flag(thisType, "f_counter_mode"); }
            set { SetUInt16Flag(thisType, value, "f_counter_mode"); }
        }
        #endregion
        #region 0x0C bit 7 - f_value_mode
        [SdkProperty(Offset = 0x0C, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x07)]
        public bool f_value_mode
        {
            get { return GetUInt16Flag(thisType, "f_value_mode"); }
            set { SetUInt16Flag(thisType, value, "f_value_mode"); }
        }
        #endregion
        #region 0x0D 11, 10, 9 and 8 - f_IDType
        /// <summary>
        /// Mask 0x0F00 with BitShift 8 selects bits 8 to 11 of the word at 0x0C, giving 0 to 15;
        /// flags = 0x0A00 reads 10.
        /// </summary>
        [SdkProperty(Offset = 0x0C, DataType = SDKV9TablePropertyTypes.Int, Mask = 0x00000F00, BitShift = 0x08)]
        public byte f_IDType
        {
            get { return GetByte(thisType, "f_IDType"); }
            set { SetByteMultiFlag(thisType, value, "f_IDType"); }
        }
        #endregion
        #region 0x0D bit 12 - f_key_tag
        /// <summary>
        /// Bits 12 and 13 (masks 0x1000 and 0x2000) are the highest flags of the word exposed as
        /// properties.
        /// </summary>
        [SdkProperty(Offset = 0x0C, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x0C)]
        public bool f_key_tag
        {
            get { return GetUInt16Flag(thisType, "f_key_tag"); }
            set { SetUInt16Flag(thisType, value, "f_key_tag"); }
        }
        #endregion
        #region 0x0D bit 13 - f_alt_fun_in_use
        [SdkProperty(Offset = 0x0C, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x0D)]
        public bool f_alt_fun_in_use
        {
            get { return GetUInt16Flag(thisType, "f_alt_fun_in_use"); }
            set { SetUInt16Flag(thisType, value, "f_alt_fun_in_use"); }
        }
        #endregion
        #endregion UInt16 flags
        #region UInt16 f_d
        /// <summary>
        /// f_d and t_d are 16-bit fields at 0x0E and 0x10, directly after the flag word.
        /// </summary>
        [SdkProperty(Offset = 0x0E, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 f_d
        {
            get { return GetUInt16(thisType, "f_d"); }
            set { SetUInt16(thisType, value, "f_d"); }
        }
        #endregion
        #region UInt16 t_d
        [SdkProperty(Offset = 0x10, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 t_d
        {
            get { return GetUInt16(thisType, "t_d"); }
            set { SetUInt16(thisType, value, "t_d"); }
        }
        #endregion
        #region UInt16 link
        /// <summary>
        /// link, tpl1, time, val, cnt and uin follow as consecutive 16-bit fields from 0x12 to
        /// 0x1D.
        /// </summary>
        [SdkProperty(Offset = 0x12, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 link
        {
            get { return GetUInt16(thisType, "link"); }
            set { SetUInt16(thisType, value, "link"); }
        }
        #endregion
        #region UInt16 tpl1
        [SdkProperty(Offset = 0x14, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 tpl1
        {
            get { return GetUInt16(thisType, "tpl1"); }
            set { SetUInt16(thisType, value, "tpl1"); }
        }
        #endregion
        #region UInt16 time
        [SdkProperty(Offset = 0x16, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 time
        {
            get { return GetUInt16(thisType, "time"); }
            set { SetUInt16(thisType, value, "time"); }
        }
        #endregion
        #region UInt16 val
        [SdkProperty(Offset = 0x18, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 val
        {
            get { return GetUInt16(thisType, "val"); }
            set { SetUInt16(thisType, value, "val"); }
        }
        #endregion
        #region UInt16 cnt
        [SdkProperty(Offset = 0x1A, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 cnt
        {
            get { return GetUInt16(thisType, "cnt"); }
            set { SetUInt16(thisType, value, "cnt"); }
        }
        #endregion
        #region UInt16 uin
        [SdkProperty(Offset = 0x1C, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 uin
        {
            get { return GetUInt16(thisType, "uin"); }
            set { SetUInt16(thisType, value, "uin"); }
        }
        #endregion
        #region byte company
        /// <summary>
        /// company and key are single bytes at 0x1E and 0x1F, the last two bytes of the 32-byte
        /// record.
        /// </summary>
        [SdkProperty(Offset = 0x1E, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte company
        {
            get { return GetByte(thisType, "company"); }
            set { SetByte(thisType, value, "company"); }
        }
        #endregion
        #region byte key
        [SdkProperty(Offset = 0x1F, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte key
        {
            get { return GetByte(thisType, "key"); }
            set { SetByte(thisType, value, "key"); }
        }
        #endregion
    }
}
