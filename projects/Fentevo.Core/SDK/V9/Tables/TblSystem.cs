/*
 * Maps one 112-byte record of the System table onto typed properties. Each property carries an
 * SdkPropertyAttribute that gives its byte offset and data type, and for flags and packed fields
 * also a bit position or mask. A record is built either empty, or from a byte array that is handed
 * to LoadData once the parameterless constructor has set the record size. Every accessor forwards
 * to a base-class helper, passing the type cached at static construction and its own name as a
 * string. Several properties declare the same offset, so a whole byte or word and its single flags
 * are two views of the same bytes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Fentevo.SDK.V9.Tables
{
    /// <summary>
    /// The class attribute, the Table override and the table constant all name SDKV9Table.System,
    /// so all three must be changed together if this class ever describes a different table.
    /// </summary>
    [SdkTable(Table = SDKV9Table.System)]
    public class TblSystem : SdkTableBase, ISDKTable
    {
        /// <summary>
        /// Static, so a single dictionary is shared by every TblSystem instance rather than held
        /// per record.
        /// </summary>
        static Dictionary<string, SdkPropertyAttribute> tableInfo;
        /// <summary>
        /// Holds the same value that the Table property returns.
        /// </summary>
        const SDKV9Table table = SDKV9Table.System;
        /// <summary>
        /// Static and set once by the static constructor; every getter and setter below passes it
        /// to the base helpers.
        /// </summary>
        static Type thisType;

        /// <summary>
        /// Returns a fixed value that does not depend on any loaded data, so it is valid even
        /// before LoadData has run.
        /// </summary>
        public override SDKV9Table Table { get => SDKV9Table.System; }
        
        /// <summary>
        /// The runtime runs a static constructor before the first instance is created and before
        /// any static member is used. That guarantees thisType is set before any accessor can run.
        /// </summary>
        static TblSystem()
        {

            // Inside the static constructor, GetCurrentMethod returns that constructor, and its
            // DeclaringType is TblSystem, so thisType ends up holding typeof(TblSystem).
            thisType = MethodBase.GetCurrentMethod().DeclaringType;
        }
        /// <summary>
        /// Sets only the size settings; no bytes are loaded here.
        /// </summary>
        public TblSystem()
        {          
            // The highest declared offset is 95, a single byte, so bytes 96 to 111 of the 112 are
            // not reached by any property here. Bytes 19, 27, 78, 79 and 85 are also not covered
            // by any attribute.
            recordSize = 112;
            // Marks this table as holding a single record rather than a list of records.
            hasManyRecords = false;
        }

        /// <summary>
        /// The this() call runs first, so recordSize is already 112 and hasManyRecords already
        /// false when LoadData receives the buffer.
        /// </summary>
        public TblSystem(byte[] _data)
            : this()
        {
            // Passes the whole array with 0 as the second argument.
            LoadData(_data, 0);
        }
        /// <summary>
        /// Offsets 0 to 12 are one plain byte each, declared as the eByte type.
        /// </summary>
        [SdkPropertyAttribute(Offset = 0, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte devt { get => GetByte(thisType, "devt"); set => SetByte(thisType, value, "devt"); }
        [SdkPropertyAttribute(Offset = 1, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte sdevt { get => GetByte(thisType, "sdevt"); set => SetByte(thisType, value, "sdevt"); }
        [SdkPropertyAttribute(Offset = 2, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte addr { get => GetByte(thisType, "addr"); set => SetByte(thisType, value, "addr"); }
        /// <summary>
        /// dl_0 and dl_1 sit in adjacent bytes, 3 and 4, as two separate byte properties and not as
        /// one UInt16.
        /// </summary>
        [SdkPropertyAttribute(Offset = 3, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte dl_0 { get => GetByte(thisType, "dl_0"); set => SetByte(thisType, value, "dl_0"); }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte dl_1 { get => GetByte(thisType, "dl_1"); set => SetByte(thisType, value, "dl_1"); }
        [SdkPropertyAttribute(Offset = 5, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte parc { get => GetByte(thisType, "parc"); set => SetByte(thisType, value, "parc"); }
        [SdkPropertyAttribute(Offset = 6, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte stopc { get => GetByte(thisType, "stopc"); set => SetByte(thisType, value, "stopc"); }
        [SdkPropertyAttribute(Offset = 7, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte dlyc { get => GetByte(thisType, "dlyc"); set => SetByte(thisType, value, "dlyc"); }
        [SdkPropertyAttribute(Offset = 8, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte lang { get => GetByte(thisType, "lang"); set => SetByte(thisType, value, "lang"); }
        [SdkPropertyAttribute(Offset = 9, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte m_s { get => GetByte(thisType, "m_s"); set => SetByte(thisType, value, "m_s"); }
        [SdkPropertyAttribute(Offset = 10, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte m_l { get => GetByte(thisType, "m_l"); set => SetByte(thisType, value, "m_l"); }
        [SdkPropertyAttribute(Offset = 11, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte m_h { get => GetByte(thisType, "m_h"); set => SetByte(thisType, value, "m_h"); }
        [SdkPropertyAttribute(Offset = 12, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte f5 { get => GetByte(thisType, "f5"); set => SetByte(thisType, value, "f5"); }
        /// <summary>
        /// dd reads and writes the whole byte at offset 13, while the eight properties after it
        /// declare single bits of that same byte. Writing dd therefore replaces all eight door
        /// flags at once.
        /// </summary>
        [SdkPropertyAttribute(Offset = 13, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte dd { get => GetByte(thisType, "dd"); set => SetByte(thisType, value, "dd"); }
        /// <summary>
        /// The door flags declare bits 0 to 7 of offset 13 in order. For example, a dd of 5 (binary
        /// 00000101) has bits 0 and 2 set, which are the positions declared for dd_door1 and
        /// dd_door3.
        /// </summary>
        [SdkPropertyAttribute(Offset = 13, DataType = SDKV9TablePropertyTypes.eBool, BitShift = 0)]
        public bool dd_door1 { get => GetByteFlag(thisType, "dd_door1"); set => SetByteFlag(thisType, value, "dd_door1"); }
        [SdkPropertyAttribute(Offset = 13, DataType = SDKV9TablePropertyTypes.eBool, BitShift = 1)]
        public bool dd_door2 { get => GetByteFlag(thisType, "dd_door2"); set => SetByteFlag(thisType, value, "dd_door2"); }
        [SdkPropertyAttribute(Offset = 13, DataType = SDKV9TablePropertyTypes.eBool, BitShift = 2)]
        public bool dd_door3 { get => GetByteFlag(thisType, "dd_door3"); set => SetByteFlag(thisType, value, "dd_door3"); }
        [SdkPropertyAttribute(Offset = 13, DataType = SDKV9TablePropertyTypes.eBool, BitShift = 3)]
        public bool dd_door4 { get => GetByteFlag(thisType, "dd_door4"); set => SetByteFlag(thisType, value, "dd_door4"); }
        [SdkPropertyAttribute(Offset = 13, DataType = SDKV9TablePropertyTypes.eBool, BitShift = 4)]
        public bool dd_door5 { get => GetByteFlag(thisType, "dd_door5"); set => SetByteFlag(thisType, value, "dd_door5"); }
        [SdkPropertyAttribute(Offset = 13, DataType = SDKV9TablePropertyTypes.eBool, BitShift = 5)]
        public bool dd_door6 { get => GetByteFlag(thisType, "dd_door6"); set => SetByteFlag(thisType, value, "dd_door6"); }
        [SdkPropertyAttribute(Offset = 13, DataType = SDKV9TablePropertyTypes.eBool, BitShift = 6)]
        public bool dd_door7 { get => GetByteFlag(thisType, "dd_door7"); set => SetByteFlag(thisType, value, "dd_door7"); }
        /// <summary>
        /// BitShift 7 is the top bit of the byte, so this flag alone accounts for 128 of the value
        /// of dd.
        /// </summary>
        [SdkPropertyAttribute(Offset = 13, DataType = SDKV9TablePropertyTypes.eBool, BitShift = 7)]
        public bool dd_door8 { get => GetByteFlag(thisType, "dd_door8"); set => SetByteFlag(thisType, value, "dd_door8"); }
        /// <summary>
        /// wup covers the whole byte at offset 14, and the two flags that follow declare only bits
        /// 0 and 1 of it. The other six bits can be changed here only by writing wup as a whole.
        /// </summary>
        [SdkPropertyAttribute(Offset = 14, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte wup { get => GetByte(thisType, "wup"); set => SetByte(thisType, value, "wup"); }
        /// <summary>
        /// Bit 0 of offset 14; a wup of 3 has both this flag and wup_OnIO set.
        /// </summary>
        [SdkPropertyAttribute(Offset = 14, DataType = SDKV9TablePropertyTypes.eBool, BitShift = 0)]
        public bool wup_OnNet { get => GetByteFlag(thisType, "wup_OnNet"); set => SetByteFlag(thisType, value, "wup_OnNet"); }
        [SdkPropertyAttribute(Offset = 14, DataType = SDKV9TablePropertyTypes.eBool, BitShift = 1)]
        public bool wup_OnIO { get => GetByteFlag(thisType, "wup_OnIO"); set => SetByteFlag(thisType, value, "wup_OnIO"); }
        [SdkPropertyAttribute(Offset = 15, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte l_k { get => GetByte(thisType, "l_k"); set => SetByte(thisType, value, "l_k"); }
        [SdkPropertyAttribute(Offset = 16, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte f1 { get => GetByte(thisType, "f1"); set => SetByte(thisType, value, "f1"); }
        [SdkPropertyAttribute(Offset = 17, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte dim { get => GetByte(thisType, "dim"); set => SetByte(thisType, value, "dim"); }
        /// <summary>
        /// Offset 18 is followed by l_id at 20, so byte 19 is skipped.
        /// </summary>
        [SdkPropertyAttribute(Offset = 18, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte f6 { get => GetByte(thisType, "f6"); set => SetByte(thisType, value, "f6"); }
        [SdkPropertyAttribute(Offset = 20, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte l_id { get => GetByte(thisType, "l_id"); set => SetByte(thisType, value, "l_id"); }
        [SdkPropertyAttribute(Offset = 21, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte f7 { get => GetByte(thisType, "f7"); set => SetByte(thisType, value, "f7"); }
        [SdkPropertyAttribute(Offset = 22, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte d_eko { get => GetByte(thisType, "d_eko"); set => SetByte(thisType, value, "d_eko"); }
        [SdkPropertyAttribute(Offset = 23, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte m_io { get => GetByte(thisType, "m_io"); set => SetByte(thisType, value, "m_io"); }
        /// <summary>
        /// A two-byte value covering offsets 24 and 25.
        /// </summary>
        [SdkPropertyAttribute(Offset = 24, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 apb_rst_time { get => GetUInt16(thisType, "apb_rst_time"); set => SetUInt16(thisType, value, "apb_rst_time"); }
        /// <summary>
        /// A single byte at 26; baud begins at 28, so byte 27 is not mapped.
        /// </summary>
        [SdkPropertyAttribute(Offset = 26, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte f2 { get => GetByte(thisType, "f2"); set => SetByte(thisType, value, "f2"); }
        /// <summary>
        /// A four-byte value over offsets 28 to 31, which ends directly before the flag word at 32.
        /// </summary>
        [SdkPropertyAttribute(Offset = 28, DataType = SDKV9TablePropertyTypes.eUInt32)]
        public UInt32 baud { get => GetUInt32(thisType, "baud"); set => SetUInt32(thisType, value, "baud"); }
        /// <summary>
        /// f exposes the whole 32-bit word at offset 32, and the flag properties below declare
        /// single bits of it. Bits 1, 10, 12, 13, 14 and 20 have no property of their own, so here
        /// they change only when f is written as a whole.
        /// </summary>
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.eUInt32)]
        public UInt32 f { get => GetUInt32(thisType, "f"); set => SetUInt32(thisType, value, "f"); }
        /// <summary>
        /// The flags of this word use the euInt32Boolean type and a BitShift from 0 to 31. Each one
        /// stands for a single bit of the four bytes at offsets 32 to 35, not of one byte.
        /// </summary>
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 0)]
        public bool f_buzzer { get => GetUInt32Flag(thisType, "f_buzzer"); set => SetUInt32Flag(thisType, value, "f_buzzer"); }
        /// <summary>
        /// BitShift 2, so bit 1 is skipped. For example, an f of 5 sets bits 0 and 2, which are
        /// f_buzzer and this flag.
        /// </summary>
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 2)]
        public bool f_silent_pre_alarm { get => GetUInt32Flag(thisType, "f_silent_pre_alarm"); set => SetUInt32Flag(thisType, value, "f_silent_pre_alarm"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 3)]
        public bool f_push_btn_events { get => GetUInt32Flag(thisType, "f_push_btn_events"); set => SetUInt32Flag(thisType, value, "f_push_btn_events"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 4)]
        public bool f_silent_break { get => GetUInt32Flag(thisType, "f_silent_break"); set => SetUInt32Flag(thisType, value, "f_silent_break"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 5)]
        public bool f_TA_mode { get => GetUInt32Flag(thisType, "f_TA_mode"); set => SetUInt32Flag(thisType, value, "f_TA_mode"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 6)]
        public bool f_exit_time { get => GetUInt32Flag(thisType, "f_exit_time"); set => SetUInt32Flag(thisType, value, "f_exit_time"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 7)]
        public bool f_tamper { get => GetUInt32Flag(thisType, "f_tamper"); set => SetUInt32Flag(thisType, value, "f_tamper"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 8)]
        public bool f_door_switch_events { get => GetUInt32Flag(thisType, "f_door_switch_events"); set => SetUInt32Flag(thisType, value, "f_door_switch_events"); }
        /// <summary>
        /// Bit 9, whose value is 512 within f.
        /// </summary>
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 9)]
        public bool f_times_in_minutes { get => GetUInt32Flag(thisType, "f_times_in_minutes"); set => SetUInt32Flag(thisType, value, "f_times_in_minutes"); }
        /// <summary>
        /// Bit 11, so bit 10 between this flag and the one before it has no property.
        /// </summary>
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 11)]
        public bool f_current_secsor_off { get => GetUInt32Flag(thisType, "f_current_secsor_off"); set => SetUInt32Flag(thisType, value, "f_current_secsor_off"); }
        /// <summary>
        /// Bit 15, value 32768 within f; bits 12 to 14 before it are not declared here.
        /// </summary>
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 15)]
        public bool f_link_cards { get => GetUInt32Flag(thisType, "f_link_cards"); set => SetUInt32Flag(thisType, value, "f_link_cards"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 16)]
        public bool f_APB_After_reader { get => GetUInt32Flag(thisType, "f_APB_After_reader"); set => SetUInt32Flag(thisType, value, "f_APB_After_reader"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 17)]
        public bool f_APB_after_doorrswitch { get => GetUInt32Flag(thisType, "f_APB_after_doorrswitch"); set => SetUInt32Flag(thisType, value, "f_APB_after_doorrswitch"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 18)]
        public bool f_clear_APB_after_status_reset { get => GetUInt32Flag(thisType, "f_clear_APB_after_status_reset"); set => SetUInt32Flag(thisType, value, "f_clear_APB_after_status_reset"); }
        /// <summary>
        /// Bits 16 to 19 are four anti-passback settings declared next to each other; bit 20 is
        /// then skipped before f_spider_mode.
        /// </summary>
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 19)]
        public bool f_clear_APB_after_status_at_00 { get => GetUInt32Flag(thisType, "f_clear_APB_after_status_at_00"); set => SetUInt32Flag(thisType, value, "f_clear_APB_after_status_at_00"); }
        /// <summary>
        /// Bit 21, so bit 20 has no property here.
        /// </summary>
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 21)]
        public bool f_spider_mode { get => GetUInt32Flag(thisType, "f_spider_mode"); set => SetUInt32Flag(thisType, value, "f_spider_mode"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 22)]
        public bool f_3P_protection { get => GetUInt32Flag(thisType, "f_3P_protection"); set => SetUInt32Flag(thisType, value, "f_3P_protection"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 23)]
        public bool f_invert_keypad { get => GetUInt32Flag(thisType, "f_invert_keypad"); set => SetUInt32Flag(thisType, value, "f_invert_keypad"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 24)]
        public bool f_transparent_display { get => GetUInt32Flag(thisType, "f_transparent_display"); set => SetUInt32Flag(thisType, value, "f_transparent_display"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 25)]
        public bool f_use_serial_on_failed_3PRO { get => GetUInt32Flag(thisType, "f_use_serial_on_failed_3PRO"); set => SetUInt32Flag(thisType, value, "f_use_serial_on_failed_3PRO"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 26)]
        public bool f_offline_master { get => GetUInt32Flag(thisType, "f_offline_master"); set => SetUInt32Flag(thisType, value, "f_offline_master"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 27)]
        public bool f_disable_KM_stacked_key_events { get => GetUInt32Flag(thisType, "f_disable_KM_stacked_key_events"); set => SetUInt32Flag(thisType, value, "f_disable_KM_stacked_key_events"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 28)]
        public bool f_event_on_auto_function { get => GetUInt32Flag(thisType, "f_event_on_auto_function"); set => SetUInt32Flag(thisType, value, "f_event_on_auto_function"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 29)]
        public bool f_btn_border_if_no_image { get => GetUInt32Flag(thisType, "f_btn_border_if_no_image"); set => SetUInt32Flag(thisType, value, "f_btn_border_if_no_image"); }
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 30)]
        public bool f_TA_key_required_before_card { get => GetUInt32Flag(thisType, "f_TA_key_required_before_card"); set => SetUInt32Flag(thisType, value, "f_TA_key_required_before_card"); }
        /// <summary>
        /// Bit 31 is the highest bit of the unsigned word, value 2147483648; that fits in UInt32
        /// only because the type is unsigned.
        /// </summary>
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 31)]
        public bool f_enable_protocol_readers { get => GetUInt32Flag(thisType, "f_enable_protocol_readers"); set => SetUInt32Flag(thisType, value, "f_enable_protocol_readers"); }
        /// <summary>
        /// flags2 is the whole 32-bit word at offset 36, and the properties below declare bits 0 to
        /// 8 of it, counting the two-bit field at 5 and 6. Bits 9 to 31 are left to direct writes
        /// of flags2.
        /// </summary>
        [SdkPropertyAttribute(Offset = 36, DataType = SDKV9TablePropertyTypes.eUInt32)]
        public UInt32 flags2 { get => GetUInt32(thisType, "flags2"); set => SetUInt32(thisType, value, "flags2"); }
        /// <summary>
        /// The flags2 single-bit flags use the same euInt32Boolean layout as the flags of f, but
        /// over offsets 36 to 39.
        /// </summary>
        [SdkPropertyAttribute(Offset = 36, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 0)]
        public bool flags2_enable_3PRO_key_change { get => GetUInt32Flag(thisType, "flags2_enable_3PRO_key_change"); set => SetUInt32Flag(thisType, value, "flags2_enable_3PRO_key_change"); }
        [SdkPropertyAttribute(Offset = 36, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 1)]
        public bool flags2_enable_detect_card_sound { get => GetUInt32Flag(thisType, "flags2_enable_detect_card_sound"); set => SetUInt32Flag(thisType, value, "flags2_enable_detect_card_sound"); }
        [SdkPropertyAttribute(Offset = 36, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 2)]
        public bool flags2_block_reading_after_success { get => GetUInt32Flag(thisType, "flags2_block_reading_after_success"); set => SetUInt32Flag(thisType, value, "flags2_block_reading_after_success"); }
        [SdkPropertyAttribute(Offset = 36, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 3)]
        public bool flags2_soft_APB { get => GetUInt32Flag(thisType, "flags2_soft_APB"); set => SetUInt32Flag(thisType, value, "flags2_soft_APB"); }
        /// <summary>
        /// Bit 4; the next single flag is at bit 7, because bits 5 and 6 hold the pulse time unit.
        /// </summary>
        [SdkPropertyAttribute(Offset = 36, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 4)]
        public bool flags2_DisableMobileCardV1 { get => GetUInt32Flag(thisType, "flags2_DisableMobileCardV1"); set => SetUInt32Flag(thisType, value, "flags2_DisableMobileCardV1"); }
        /// <summary>
        /// Mask 96 is binary 1100000, bits 5 and 6, and BitShift 5 moves them down to a value from
        /// 0 to 3. For example, a flags2 of 64 gives 64 &amp; 96 = 64, and shifted right by 5 that
        /// is 2. The mask and shift are used together, so changing one without the other would
        /// point the field at different bits.
        /// </summary>
        [SdkPropertyAttribute(Offset = 36, DataType = SDKV9TablePropertyTypes.eUInt32, Mask = 96, BitShift = 5)]
        public byte flags2_PulseTimeUnit { get => GetByte(thisType, "flags2_PulseTimeUnit"); set => SetByteMultiFlag(thisType, value, "flags2_PulseTimeUnit"); }
        /// <summary>
        /// Bit 7 directly follows the two-bit field and must not overlap its mask of 96.
        /// </summary>
        [SdkPropertyAttribute(Offset = 36, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 7)]
        public bool flags2_EnableCommLostEvent { get => GetUInt32Flag(thisType, "flags2_EnableCommLostEvent"); set => SetUInt32Flag(thisType, value, "flags2_EnableCommLostEvent"); }
        [SdkPropertyAttribute(Offset = 36, DataType = SDKV9TablePropertyTypes.euInt32Boolean, BitShift = 8)]
        public bool flags2_EnableExecFunctionEvent { get => GetUInt32Flag(thisType, "flags2_EnableExecFunctionEvent"); set => SetUInt32Flag(thisType, value, "flags2_EnableExecFunctionEvent"); }
        /// <summary>
        /// A raw four-byte block over offsets 40 to 43, read and written as a byte array. Length =
        /// 4 is what keeps it from running into inpm at 44.
        /// </summary>
        [SdkPropertyAttribute(Offset = 40, DataType = SDKV9TablePropertyTypes.eData, Length = 4)]
        public byte[] f3 { get => GetDataBytes(thisType, "f3"); set => SetDataBytes(thisType, value, "f3"); }
        /// <summary>
        /// From offset 44 on, the fields are UInt16 values at even offsets, two bytes each.
        /// </summary>
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 inpm { get => GetUInt16(thisType, "inpm"); set => SetUInt16(thisType, value, "inpm"); }
        [SdkPropertyAttribute(Offset = 46, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 outm { get => GetUInt16(thisType, "outm"); set => SetUInt16(thisType, value, "outm"); }
        /// <summary>
        /// The time_ fields fill offsets 48 to 77 with fifteen back-to-back UInt16 values.
        /// Inserting or widening one would shift every later offset only if the attributes were
        /// edited to match, because the offsets are fixed numbers and are not worked out from the
        /// field order.
        /// </summary>
        [SdkPropertyAttribute(Offset = 48, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_energy_for { get => GetUInt16(thisType, "time_energy_for"); set => SetUInt16(thisType, value, "time_energy_for"); }
        [SdkPropertyAttribute(Offset = 50, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_open_in { get => GetUInt16(thisType, "time_open_in"); set => SetUInt16(thisType, value, "time_open_in"); }
        [SdkPropertyAttribute(Offset = 52, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_open_for { get => GetUInt16(thisType, "time_open_for"); set => SetUInt16(thisType, value, "time_open_for"); }
        [SdkPropertyAttribute(Offset = 54, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_pre_alarm { get => GetUInt16(thisType, "time_pre_alarm"); set => SetUInt16(thisType, value, "time_pre_alarm"); }
        [SdkPropertyAttribute(Offset = 56, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_input_delay { get => GetUInt16(thisType, "time_input_delay"); set => SetUInt16(thisType, value, "time_input_delay"); }
        [SdkPropertyAttribute(Offset = 58, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_screen_time { get => GetUInt16(thisType, "time_screen_time"); set => SetUInt16(thisType, value, "time_screen_time"); }
        [SdkPropertyAttribute(Offset = 60, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_reader_unblock { get => GetUInt16(thisType, "time_reader_unblock"); set => SetUInt16(thisType, value, "time_reader_unblock"); }
        [SdkPropertyAttribute(Offset = 62, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_last_card { get => GetUInt16(thisType, "time_last_card"); set => SetUInt16(thisType, value, "time_last_card"); }
        [SdkPropertyAttribute(Offset = 64, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_eco_moce { get => GetUInt16(thisType, "time_eco_moce"); set => SetUInt16(thisType, value, "time_eco_moce"); }
        [SdkPropertyAttribute(Offset = 66, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_alarm_pulse { get => GetUInt16(thisType, "time_alarm_pulse"); set => SetUInt16(thisType, value, "time_alarm_pulse"); }
        [SdkPropertyAttribute(Offset = 68, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_exit { get => GetUInt16(thisType, "time_exit"); set => SetUInt16(thisType, value, "time_exit"); }
        [SdkPropertyAttribute(Offset = 70, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_KM_magnet { get => GetUInt16(thisType, "time_KM_magnet"); set => SetUInt16(thisType, value, "time_KM_magnet"); }
        [SdkPropertyAttribute(Offset = 72, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_keyboard_level { get => GetUInt16(thisType, "time_keyboard_level"); set => SetUInt16(thisType, value, "time_keyboard_level"); }
        /// <summary>
        /// time_trap_entering at 74 and time_trap_inside at 76 close the block of time_ fields.
        /// </summary>
        [SdkPropertyAttribute(Offset = 74, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_trap_entering { get => GetUInt16(thisType, "time_trap_entering"); set => SetUInt16(thisType, value, "time_trap_entering"); }
        [SdkPropertyAttribute(Offset = 76, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 time_trap_inside { get => GetUInt16(thisType, "time_trap_inside"); set => SetUInt16(thisType, value, "time_trap_inside"); }
        /// <summary>
        /// m_v starts at 80, so bytes 78 and 79 after time_trap_inside are not mapped.
        /// </summary>
        [SdkPropertyAttribute(Offset = 80, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 m_v { get => GetUInt16(thisType, "m_v"); set => SetUInt16(thisType, value, "m_v"); }
        [SdkPropertyAttribute(Offset = 82, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 m_t { get => GetUInt16(thisType, "m_t"); set => SetUInt16(thisType, value, "m_t"); }
        /// <summary>
        /// A single byte at 84; the next field starts at 86, so byte 85 is skipped and
        /// switchOutputs stays on an even offset.
        /// </summary>
        [SdkPropertyAttribute(Offset = 84, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte switchGroup { get => GetByte(thisType, "switchGroup"); set => SetByte(thisType, value, "switchGroup"); }
        /// <summary>
        /// Two bytes at offsets 86 and 87.
        /// </summary>
        [SdkPropertyAttribute(Offset = 86, DataType = SDKV9TablePropertyTypes.eUInt16)]
        public UInt16 switchOutputs { get => GetUInt16(thisType, "switchOutputs"); set => SetUInt16(thisType, value, "switchOutputs"); }
        /// <summary>
        /// A four-byte value over offsets 88 to 91.
        /// </summary>
        [SdkPropertyAttribute(Offset = 88, DataType = SDKV9TablePropertyTypes.eUInt32)]
        public UInt32 presence { get => GetUInt32(thisType, "presence"); set => SetUInt32(thisType, value, "presence"); }
        /// <summary>
        /// From offset 92 to 95, four single-byte settings follow one another with no gaps.
        /// </summary>
        [SdkPropertyAttribute(Offset = 92, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte sleepLevel { get => GetByte(thisType, "sleepLevel"); set => SetByte(thisType, value, "sleepLevel"); }
        [SdkPropertyAttribute(Offset = 93, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte thermostatWantedTemperature { get => GetByte(thisType, "thermostatWantedTemperature"); set => SetByte(thisType, value, "thermostatWantedTemperature"); }
        [SdkPropertyAttribute(Offset = 94, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte thermostatHysteresis { get => GetByte(thisType, "thermostatHysteresis"); set => SetByte(thisType, value, "thermostatHysteresis"); }
        /// <summary>
        /// Offset 95 is the last byte mapped in this class; the remaining 16 bytes of the 112-byte
        /// record have no property here.
        /// </summary>
        [SdkPropertyAttribute(Offset = 95, DataType = SDKV9TablePropertyTypes.eByte)]
        public byte scanSpeed13M { get => GetByte(thisType, "scanSpeed13M"); set => SetByte(thisType, value, "scanSpeed13M"); }

    }

}
