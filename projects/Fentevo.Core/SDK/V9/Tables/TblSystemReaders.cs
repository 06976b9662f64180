/*
 * Maps the fields of a 16-byte reader record, in a table starting at offset 0x70, onto typed
 * properties. Each raw field property carries an SdkProperty attribute with its byte offset and
 * data type, and its accessors pass the cached thisType and the property's name to inherited
 * SdkTableBase helpers. Flag and masked properties overlay the same offsets as the whole-word
 * properties f (0x06) and protoFlags (0x08), so a write through one view changes what the others
 * read. ReaderType and Direction wrap t and f_direction as enums, reading unknown codes as
 * Undefined and throwing on unknown values.
 */
using System;
using System.Reflection;

namespace Fentevo.SDK.V9.Tables
{
    [SdkTable(Table = SDKV9Table.TblSystemReaders)]
    public class TblSystemReaders : SdkTableBase, ISDKTable
    {
        private const SDKV9Table table = SDKV9Table.TblSystemReaders;
        /// <summary>
        /// Set once by the static constructor and handed, together with the property name, to every
        /// raw field accessor below.
        /// </summary>
        private static Type thisType;

        public override SDKV9Table Table
        {
            get { return SDKV9Table.TblSystemReaders; }
        }

        static TblSystemReaders()
        {
            // GetCurrentMethod inside the static constructor yields that constructor, so
            // DeclaringType is TblSystemReaders itself.
            thisType = MethodInfo.GetCurrentMethod().DeclaringType;
        }

        /// <summary>
        /// Records are 16 bytes, matching the fields declared below, which run from offset 0x00 to
        /// 0x0F; the table begins 0x70 (112) bytes into the data.
        /// </summary>
        public TblSystemReaders()
        {
            recordSize = 16;
            initialTableOffset = 0x70;
        }

        public TblSystemReaders(byte[] _data): this()
        {
            // Runs after this(), so the record size and initial table offset are already set when
            // LoadData reads the buffer with a table offset of 0.
            LoadData(_data, 0);
        }

        #region byte t
        /// <summary>
        /// The byte at 0x00 holds the code that ReaderType below exposes as a validated enum;
        /// writing t directly bypasses that validation.
        /// </summary>
        [SdkProperty(Offset = 0x00, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte t
        {
            get { return GetByte(thisType, "t"); }
            set { SetByte(thisType, value, "t"); }
        }

        /// <summary>
        /// Codes are not contiguous: 1, 3, 5, 8 and 10 to 12 have no member, nor does anything
        /// above 20, so such bytes read back as Undefined through ReaderType.
        /// </summary>
        public enum ReaderTypes:byte
        {
            Undefined = 0,
            Magnetic = 2,
            RemoRF = 4,
            Wiegand = 6,
            Direct = 7,
            Protocol = 9,
            Hid2bytes = 13,
            EM400xDiffDecode = 14,
            CardHolder = 15,
            Custom1 = 16,
            Custom2 = 17,
            Hid4bytes = 18,
            Anpr = 19,
            SmartHouseSlave = 20,
        }

        public ReaderTypes ReaderType
        {
            get
            {
                // The byte itself is passed to IsDefined, which accepts it because the enum's
                // underlying type is byte. For example t = 9 returns Protocol, while t = 3 falls
                // through to Undefined.
                if (Enum.IsDefined(typeof(ReaderTypes), t))
                {
                    return (ReaderTypes)t;
                }
                return (ReaderTypes)0;
            }
            set
            {
                // A cast such as (ReaderTypes)3 compiles but is rejected here, so this setter only
                // ever writes a listed code into t.
                if (Enum.IsDefined(typeof(ReaderTypes), value))
                {
                    t = (byte)value;
                }
                else
                {
                    // A plain Exception is thrown, not ArgumentException, and t is left unchanged
                    // because the throw comes before any write.
                    throw new Exception("Invalid ReaderType value");
                }
            }
        }
        #endregion byte t
        #region byte p0
        /// <summary>
        /// p0, p1 and e are whole single bytes at 0x01, 0x02 and 0x03, with no bit-level views.
        /// </summary>
        [SdkProperty(Offset = 0x01, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte p0
        {
            get { return GetByte(thisType, "p0"); }
            set { SetByte(thisType, value, "p0"); }
        }
        #endregion
        #region byte p1
        [SdkProperty(Offset = 0x02, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte p1
        {
            get { return GetByte(thisType, "p1"); }
            set { SetByte(thisType, value, "p1"); }
        }
        #endregion
        #region byte e
        [SdkProperty(Offset = 0x03, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte e
        {
            get { return GetByte(thisType, "e"); }
            set { SetByte(thisType, value, "e"); }
        }
        #endregion
        #region UInt16 o
        /// <summary>
        /// A two-byte field at 0x04 to 0x05, read and written whole as a UInt16 (0 to 65535).
        /// </summary>
        [SdkProperty(Offset = 0x04, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 o
        {
            get { return GetUInt16(thisType, "o"); }
            set { SetUInt16(thisType, value, "o"); }
        }
        #endregion
        #region UInt16 f
        /// <summary>
        /// f is the full 16-bit flag word at 0x06; each property that follows exposes one bit or
        /// bit group of this same word, so assigning f overwrites all of them at once.
        /// </summary>
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 f
        {
            get { return GetUInt16(thisType, "f"); }
            set { SetUInt16(thisType, value, "f"); }
        }
        #endregion
        #region UInt16 f flags
        #region 0x06 bit 0 - f_invert_number
        /// <summary>
        /// BitShift gives the bit index within f, so this flag is bit 0 (mask 0x0001); f_block
        /// below is bit 3 (mask 0x0008).
        /// </summary>
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x00)]
        public bool f_invert_number
        {
            get { return GetUInt16Flag(thisType, "f_invert_number"); }
            set { SetUInt16Flag(thisType, value, "f_invert_number"); }
        }
        #endregion
        #region 0x06 bit 1 - f_kbd_also_blocked
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x01)]
        public bool f_kbd_also_blocked
        {
            get { return GetUInt16Flag(thisType, "f_kbd_also_blocked"); }
            set { SetUInt16Flag(thisType, value, "f_kbd_also_blocked"); }
        }
        #endregion
        #region 0x06 bit 2 - f_counter_mode
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x02)]
        public bool f_counter_mode
        {
            get { return GetUInt16Flag(thisType, "f_counter_mode"); }
            set { SetUInt16Flag(thisType, value, "f_counter_mode"); }
        }
        #endregion
        #region 0x06 bit 3 - f_block
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x03)]
        public bool f_block
        {
            get { return GetUInt16Flag(thisType, "f_block"); }
            set { SetUInt16Flag(thisType, value, "f_block"); }
        }
        #endregion

        /// <summary>
        /// Four values fill the two-bit f_direction field exactly, from 0 (Undefined) to 3 (Pass).
        /// </summary>
        public enum ReaderDirections: byte
        {
            Undefined = 0,
            Entry = 1,
            Exit = 2,
            Pass = 3,
        }

        #region 0x06 bit 5 and 4 - f_direction
        /// <summary>
        /// Unlike the single-bit flags, this field uses Mask 0x30 with BitShift 4, covering bits 4
        /// and 5 of f. For f = 0x0025, bits 5 and 4 are 1 and 0, giving 2 (Exit). Reads go through
        /// GetByte while writes go through SetByteMultiFlag, as with the other masked fields in
        /// these tables.
        /// </summary>
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.Int, Mask = 0x00000030, BitShift = 0x04)]
        public byte f_direction
        {
            get { return GetByte(thisType, "f_direction"); }
            set { SetByteMultiFlag(thisType, value, "f_direction"); }
        }

        public ReaderDirections Direction
        {
            get
            {
                // f_direction is already a byte, matching the enum's underlying type, so IsDefined
                // accepts it; any value outside 0 to 3 reads as Undefined.
                if (Enum.IsDefined(typeof(ReaderDirections), f_direction))
                {
                    return (ReaderDirections)f_direction;
                }
                return (ReaderDirections)0;
            }
            set
            {
                if (Enum.IsDefined(typeof(ReaderDirections), value))
                {
                    f_direction = (byte)value;
                }
                else
                {
                    // Throws for values such as (ReaderDirections)4, leaving f unchanged since no
                    // write has happened yet.
                    throw new Exception("Invalid ReaderDirection value");
                }
            }
        }
        #endregion
        #region 0x06 bit 7 - f_controller_last_card
        /// <summary>
        /// This flag is bit 7 (mask 0x0080); bits 8 to 14 follow below, one property each.
        /// </summary>
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x07)]
        public bool f_controller_last_card
        {
            get { return GetUInt16Flag(thisType, "f_controller_last_card"); }
            set { SetUInt16Flag(thisType, value, "f_controller_last_card"); }
        }
        #endregion
        #region 0x06 bit 8 - f_card_plus_pin
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x08)]
        public bool f_card_plus_pin
        {
            get { return GetUInt16Flag(thisType, "f_card_plus_pin"); }
            set { SetUInt16Flag(thisType, value, "f_card_plus_pin"); }
        }
        #endregion
        #region 0x06 bit 9 - f_dont_end_pulse_with_ds
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x09)]
        public bool f_dont_end_pulse_with_ds
        {
            get { return GetUInt16Flag(thisType, "f_dont_end_pulse_with_ds"); }
            set { SetUInt16Flag(thisType, value, "f_dont_end_pulse_with_ds"); }
        }
        #endregion
        #region 0x06 bit 10 - f_template_search
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x0a)]
        public bool f_template_search
        {
            get { return GetUInt16Flag(thisType, "f_template_search"); }
            set { SetUInt16Flag(thisType, value, "f_template_search"); }
        }
        #endregion
        #region 0x06 bit 11 - f_dont_reset_block_status_at_IO_reset
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x0B)]
        public bool f_dont_reset_block_status_at_IO_reset
        {
            get { return GetUInt16Flag(thisType, "f_dont_reset_block_status_at_IO_reset"); }
            set { SetUInt16Flag(thisType, value, "f_dont_reset_block_status_at_IO_reset"); }
        }
        #endregion
        #region 0x06 bit 12 - f_card_holder
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x0C)]
        public bool f_card_holder
        {
            get { return GetUInt16Flag(thisType, "f_card_holder"); }
            set { SetUInt16Flag(thisType, value, "f_card_holder"); }
        }
        #endregion
        #region 0x06 bit 13 - f_finger_plus_card_plus_pin
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x0D)]
        public bool f_finger_plus_card_plus_pin
        {
            get { return GetUInt16Flag(thisType, "f_finger_plus_card_plus_pin"); }
            set { SetUInt16Flag(thisType, value, "f_finger_plus_card_plus_pin"); }
        }
        #endregion
        #region 0x06 bit 14 - f_DoorNotOpenedEvent
        /// <summary>
        /// Bit 14 (mask 0x4000) is the highest bit of f exposed as a property.
        /// </summary>
        [SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.UInt16Flag, BitShift = 0x0E)]
        public bool f_DoorNotOpenedEvent
        {
            get { return GetUInt16Flag(thisType, "f_DoorNotOpenedEvent"); }
            set { SetUInt16Flag(thisType, value, "f_DoorNotOpenedEvent"); }
        }
        #endregion
        #endregion UInt16 f flags
        #region byte protoFlags
        /// <summary>
        /// protoFlags is the whole byte at 0x08; the three ByteFlag properties below read and write
        /// its bits 0 to 2, so assigning protoFlags replaces all three.
        /// </summary>
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte protoFlags
        {
            get { return GetByte(thisType, "protoFlags"); }
            set { SetByte(thisType, value, "protoFlags"); }
        }
        #endregion byte protoFlags
        #region byte protoFlags bits
        #region 0x08 bit 0 - protoFlag_sound_enable
        /// <summary>
        /// ByteFlag works on the single byte at 0x08 rather than a 16-bit word: bit 0 is mask 0x01,
        /// bit 1 is 0x02, bit 2 is 0x04. For protoFlags = 0x05, sound_enable and
        /// serial_if_3pro_fails read true and 3pro reads false.
        /// </summary>
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.ByteFlag, BitShift = 0x00)]
        public bool protoFlag_sound_enable
        {
            get { return GetByteFlag(thisType, "protoFlag_sound_enable"); }
            set { SetByteFlag(thisType, value, "protoFlag_sound_enable"); }
        }
        #endregion
        #region 0x08 bit 1 - protoFlag_3pro
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.ByteFlag, BitShift = 0x01)]
        public bool protoFlag_3pro
        {
            get { return GetByteFlag(thisType, "protoFlag_3pro"); }
            set { SetByteFlag(thisType, value, "protoFlag_3pro"); }
        }
        #endregion
        #region 0x08 bit 2 - protoFlag_serial_if_3pro_fails
        [SdkProperty(Offset = 0x08, DataType = SDKV9TablePropertyTypes.ByteFlag, BitShift = 0x02)]
        public bool protoFlag_serial_if_3pro_fails
        {
            get { return GetByteFlag(thisType, "protoFlag_serial_if_3pro_fails"); }
            set { SetByteFlag(thisType, value, "protoFlag_serial_if_3pro_fails"); }
        }
        #endregion
        #endregion byte protoFlags bits
        #region byte protoDevt
        /// <summary>
        /// protoDevt and protoSdevt are whole bytes at 0x09 and 0x0A; the next field starts at
        /// 0x0C, so byte 0x0B is not mapped by any property in this record.
        /// </summary>
        [SdkProperty(Offset = 0x09, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte protoDevt
        {
            get { return GetByte(thisType, "protoDevt"); }
            set { SetByte(thisType, value, "protoDevt"); }
        }
        #endregion
        #region byte protoSdevt
        [SdkProperty(Offset = 0x0A, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte protoSdevt
        {
            get { return GetByte(thisType, "protoSdevt"); }
            set { SetByte(thisType, value, "protoSdevt"); }
        }
        #endregion
        #region UInt16 protoTime
        /// <summary>
        /// A two-byte field at 0x0C to 0x0D, read as UInt16, so values range from 0 to 65535.
        /// </summary>
        [SdkProperty(Offset = 0x0C, DataType = SDKV9TablePropertyTypes.Int)]
        public UInt16 protoTime
        {
            get { return GetUInt16(thisType, "protoTime"); }
            set { SetUInt16(thisType, value, "protoTime"); }
        }
        #endregion
        #region byte anprIP3
        /// <summary>
        /// anprIP3 and anprIP4 occupy the last two bytes, 0x0E and 0x0F, ending the 16-byte record
        /// exactly.
        /// </summary>
        [SdkProperty(Offset = 0x0E, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte anprIP3
        {
            get { return GetByte(thisType, "anprIP3"); }
            set { SetByte(thisType, value, "anprIP3"); }
        }
        #endregion
        #region byte anprIP4
        [SdkProperty(Offset = 0x0F, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte anprIP4
        {
            get { return GetByte(thisType, "anprIP4"); }
            set { SetByte(thisType, value, "anprIP4"); }
        }
        #endregion
    }
}
