/*
 * Maps one fixed 256-byte record onto typed properties. Each property's SdkProperty attribute
 * gives its byte offset and data type, plus a length for arrays or a bit position for flags. Each
 * get and set hands the static thisType and the property's own name to the inherited SdkTableBase
 * helpers. The static constructor sets thisType once, the instance constructor sets the record
 * size, and the byte[] constructor chains to it before loading data. Some properties describe the
 * same bytes: the words at 36 and 40 sit under their single-bit views, and the 16-byte arrays at
 * 208 and 224 span the smaller fields after them.
 */
using Fentevo.SDK.V9.Tables;
using System;
using System.Reflection;
using System.Collections.Generic;

namespace Fentevo.SDK.V9.Tables
{
    /// <summary>
    /// The SdkTable attribute, the table const and the Table override all name
    /// SDKV9Table.Application, so a copy of this class made for another table needs all three
    /// changed together.
    /// </summary>
    [SdkTable(Table = SDKV9Table.Application)]
    public class TblApplication : SdkTableBase, ISDKTable
    {
        private static Dictionary<string, SdkPropertyAttribute> tableInfo;
        const SDKV9Table table = SDKV9Table.Application;
        /// <summary>
        /// Holds TblApplication itself even when the instance is a subclass, unlike GetType(), so
        /// every accessor refers to this class's properties.
        /// </summary>
        private static Type thisType;

        public override SDKV9Table Table { get { return SDKV9Table.Application; } }
        /// <summary>
        /// GetCurrentMethod called inside the static constructor returns that constructor, so
        /// DeclaringType is TblApplication, the same value typeof(TblApplication) gives. The
        /// runtime runs this before the first instance is built or a static member is used, so no
        /// accessor can see thisType as null.
        /// </summary>
        static TblApplication()
        {
            MethodBase currentMethod = MethodBase.GetCurrentMethod();
            thisType = currentMethod.DeclaringType;
        }

        /// <summary>
        /// One record is 256 bytes, enough for the highest mapped field: CN2_dssw at offset 240
        /// plus 2 bytes ends at 242. The record is also marked as not holding many records.
        /// </summary>
        public TblApplication() : base()
        {
            recordSize = 256;
            hasManyRecords = false;
        }
        /// <summary>
        /// Chaining to this() first means recordSize and hasManyRecords are already set when
        /// LoadData receives _data with 0 as its second argument.
        /// </summary>
        public TblApplication(byte[] _data) : this()
        {
            LoadData(_data, 0);
        }

        /// <summary>
        /// Keep each name string identical to its property name: thisType is the same in every
        /// call, so the string is the only argument that tells the helpers which property is meant.
        /// Offsets count from the start of the record, so ctr and pc take bytes 0-3 and 4-7.
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint ctr { get => GetUInt32(thisType, "ctr"); set => SetUInt32(thisType, value, "ctr"); }
        [SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint pc { get => GetUInt32(thisType, "pc"); set => SetUInt32(thisType, value, "pc"); }
        /// <summary>
        /// f_i takes the 16 bits at 8-9, and the six single-byte values f_o to f_f fill offsets 10
        /// to 15, closing the first 16 bytes with no gap.
        /// </summary>
        [SdkProperty(Offset = 8, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort f_i { get => GetUInt16(thisType, "f_i"); set => SetUInt16(thisType, value, "f_i"); }
        [SdkProperty(Offset = 10, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte f_o { get => GetByte(thisType, "f_o"); set => SetByte(thisType, value, "f_o"); }
        [SdkProperty(Offset = 11, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte f_r { get => GetByte(thisType, "f_r"); set => SetByte(thisType, value, "f_r"); }
        [SdkProperty(Offset = 12, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte f_b { get => GetByte(thisType, "f_b"); set => SetByte(thisType, value, "f_b"); }
        [SdkProperty(Offset = 13, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte f_u { get => GetByte(thisType, "f_u"); set => SetByte(thisType, value, "f_u"); }
        [SdkProperty(Offset = 14, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte f_s { get => GetByte(thisType, "f_s"); set => SetByte(thisType, value, "f_s"); }
        [SdkProperty(Offset = 15, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte f_f { get => GetByte(thisType, "f_f"); set => SetByte(thisType, value, "f_f"); }

        /// <summary>
        /// u, i and t are 32-bit values at 16, 20 and 24. gen and sver are single bytes at 28 and
        /// 29.
        /// </summary>
        [SdkProperty(Offset = 16, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint u { get => GetUInt32(thisType, "u"); set => SetUInt32(thisType, value, "u"); }
        [SdkProperty(Offset = 20, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint i { get => GetUInt32(thisType, "i"); set => SetUInt32(thisType, value, "i"); }
        [SdkProperty(Offset = 24, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint t { get => GetUInt32(thisType, "t"); set => SetUInt32(thisType, value, "t"); }
        [SdkProperty(Offset = 28, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte gen { get => GetByte(thisType, "gen"); set => SetByte(thisType, value, "gen"); }
        [SdkProperty(Offset = 29, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte sver { get => GetByte(thisType, "sver"); set => SetByte(thisType, value, "sver"); }

        /// <summary>
        /// ver covers bytes 30-31, so the name array begins on the 4-byte boundary at 32.
        /// </summary>
        [SdkProperty(Offset = 30, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ver { get => GetUInt16(thisType, "ver"); set => SetUInt16(thisType, value, "ver"); }
        /// <summary>
        /// Returns the 4 bytes at 32-35 as an array sized by Length. No text decoding happens in
        /// this class.
        /// </summary>
        [SdkProperty(Offset = 32, Length = 4, DataType = SDKV9TablePropertyTypes.ByteArray)]
        public byte[] name { get => GetDataBytes(thisType, "name"); set => SetDataBytes(thisType, value, "name"); }

        /// <summary>
        /// The whole 32-bit word at 36. The seven swFuses_ flags below are its bits 0 to 6 and
        /// carry no storage of their own. Example: a raw value of 0x14 has bits 2 and 4 set, so
        /// swFuses_NFC and swFuses_Audio read true and the other five read false. Bits 7 to 31 have
        /// no named property.
        /// </summary>
        [SdkProperty(Offset = 36, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint swFuses { get => GetUInt32(thisType, "swFuses"); set => SetUInt32(thisType, value, "swFuses"); }
        /// <summary>
        /// DataType Bit with BitShift picks a single bit of the word at Offset: BitShift 0 is 0x1,
        /// BitShift 6 is 0x40. Setting a flag goes through SetUInt32Flag on the same word, so a
        /// later write to swFuses replaces every flag at once.
        /// </summary>
        [SdkProperty(Offset = 36, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 0)]
        public bool swFuses_Spider { get => GetUInt32Flag(thisType, "swFuses_Spider"); set => SetUInt32Flag(thisType, value, "swFuses_Spider"); }
        [SdkProperty(Offset = 36, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 1)]
        public bool swFuses_Wibra { get => GetUInt32Flag(thisType, "swFuses_Wibra"); set => SetUInt32Flag(thisType, value, "swFuses_Wibra"); }
        [SdkProperty(Offset = 36, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 2)]
        public bool swFuses_NFC { get => GetUInt32Flag(thisType, "swFuses_NFC"); set => SetUInt32Flag(thisType, value, "swFuses_NFC"); }
        [SdkProperty(Offset = 36, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 3)]
        public bool swFuses_3PRO { get => GetUInt32Flag(thisType, "swFuses_3PRO"); set => SetUInt32Flag(thisType, value, "swFuses_3PRO"); }
        [SdkProperty(Offset = 36, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 4)]
        public bool swFuses_Audio { get => GetUInt32Flag(thisType, "swFuses_Audio"); set => SetUInt32Flag(thisType, value, "swFuses_Audio"); }
        [SdkProperty(Offset = 36, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 5)]
        public bool swFuses_HID { get => GetUInt32Flag(thisType, "swFuses_HID"); set => SetUInt32Flag(thisType, value, "swFuses_HID"); }
        [SdkProperty(Offset = 36, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 6)]
        public bool swFuses_PLC7NE { get => GetUInt32Flag(thisType, "swFuses_PLC7NE"); set => SetUInt32Flag(thisType, value, "swFuses_PLC7NE"); }

        /// <summary>
        /// The 32-bit word at 40, with the thirteen hwFuses_ flags below as its bits 0 to 12.
        /// Example: a raw value of 0x0181 has bits 0, 7 and 8 set, so hwFuses_Network, hwFuses_WiFi
        /// and hwFuses_Bluetooth read true. Bytes 44-47 belong to no property.
        /// </summary>
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint hwFuses { get => GetUInt32(thisType, "hwFuses"); set => SetUInt32(thisType, value, "hwFuses"); }
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 0)]
        public bool hwFuses_Network { get => GetUInt32Flag(thisType, "hwFuses_Network"); set => SetUInt32Flag(thisType, value, "hwFuses_Network"); }
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 1)]
        public bool hwFuses_Temperature { get => GetUInt32Flag(thisType, "hwFuses_Temperature"); set => SetUInt32Flag(thisType, value, "hwFuses_Temperature"); }
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 2)]
        public bool hwFuses_Acceleration { get => GetUInt32Flag(thisType, "hwFuses_Acceleration"); set => SetUInt32Flag(thisType, value, "hwFuses_Acceleration"); }
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 3)]
        public bool hwFuses_Humidity { get => GetUInt32Flag(thisType, "hwFuses_Humidity"); set => SetUInt32Flag(thisType, value, "hwFuses_Humidity"); }
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 4)]
        public bool hwFuses_PIR { get => GetUInt32Flag(thisType, "hwFuses_PIR"); set => SetUInt32Flag(thisType, value, "hwFuses_PIR"); }
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 5)]
        public bool hwFuses_Gas { get => GetUInt32Flag(thisType, "hwFuses_Gas"); set => SetUInt32Flag(thisType, value, "hwFuses_Gas"); }
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 6)]
        public bool hwFuses_GPS { get => GetUInt32Flag(thisType, "hwFuses_GPS"); set => SetUInt32Flag(thisType, value, "hwFuses_GPS"); }
        /// <summary>
        /// BitShift 7 is the top bit of the word's lowest byte (0x80). From BitShift 8 onward the
        /// flags fall in the second byte (0x100 and up).
        /// </summary>
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 7)]
        public bool hwFuses_WiFi { get => GetUInt32Flag(thisType, "hwFuses_WiFi"); set => SetUInt32Flag(thisType, value, "hwFuses_WiFi"); }
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 8)]
        public bool hwFuses_Bluetooth { get => GetUInt32Flag(thisType, "hwFuses_Bluetooth"); set => SetUInt32Flag(thisType, value, "hwFuses_Bluetooth"); }
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 9)]
        public bool hwFuses_SSD1325 { get => GetUInt32Flag(thisType, "hwFuses_SSD1325"); set => SetUInt32Flag(thisType, value, "hwFuses_SSD1325"); }
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 10)]
        public bool hwFuses_Suprema { get => GetUInt32Flag(thisType, "hwFuses_Suprema"); set => SetUInt32Flag(thisType, value, "hwFuses_Suprema"); }
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 11)]
        public bool hwFuses_SSD1309 { get => GetUInt32Flag(thisType, "hwFuses_SSD1309"); set => SetUInt32Flag(thisType, value, "hwFuses_SSD1309"); }
        [SdkProperty(Offset = 40, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 12)]
        public bool hwFuses_FT5436 { get => GetUInt32Flag(thisType, "hwFuses_FT5436"); set => SetUInt32Flag(thisType, value, "hwFuses_FT5436"); }

        /// <summary>
        /// The six bytes at 48-53 are returned as one array. Bytes 54-55 are not mapped before
        /// company at 56-57, and 58-63 are not mapped either.
        /// </summary>
        [SdkProperty(Offset = 48, Length = 6, DataType = SDKV9TablePropertyTypes.ByteArray)]
        public byte[] mac { get => GetDataBytes(thisType, "mac"); set => SetDataBytes(thisType, value, "mac"); }
        [SdkProperty(Offset = 56, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort company { get => GetUInt16(thisType, "company"); set => SetUInt16(thisType, value, "company"); }
        /// <summary>
        /// addr is the byte at 64, byte 65 is skipped, and devt and sdevt are the bytes at 66 and
        /// 67.
        /// </summary>
        [SdkProperty(Offset = 64, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte addr { get => GetByte(thisType, "addr"); set => SetByte(thisType, value, "addr"); }
        [SdkProperty(Offset = 66, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte devt { get => GetByte(thisType, "devt"); set => SetByte(thisType, value, "devt"); }
        [SdkProperty(Offset = 67, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte sdevt { get => GetByte(thisType, "sdevt"); set => SetByte(thisType, value, "sdevt"); }
        /// <summary>
        /// Here the high word (68) comes before the low word (72), the reverse of TblDynamic, where
        /// CardL sits at 0 and CardH at 4. Code that moves card values between the two tables has
        /// to match fields by name, not by position.
        /// </summary>
        [SdkProperty(Offset = 68, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint cardH { get => GetUInt32(thisType, "cardH"); set => SetUInt32(thisType, value, "cardH"); }
        [SdkProperty(Offset = 72, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint cardL { get => GetUInt32(thisType, "cardL"); set => SetUInt32(thisType, value, "cardL"); }
        /// <summary>
        /// reader and the three a_ bytes fill 76 to 79. The next mapped field is cnt0 at 96, so
        /// bytes 80-95 have no property.
        /// </summary>
        [SdkProperty(Offset = 76, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte reader { get => GetByte(thisType, "reader"); set => SetByte(thisType, value, "reader"); }
        [SdkProperty(Offset = 77, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte a_x { get => GetByte(thisType, "a_x"); set => SetByte(thisType, value, "a_x"); }
        [SdkProperty(Offset = 78, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte a_y { get => GetByte(thisType, "a_y"); set => SetByte(thisType, value, "a_y"); }
        [SdkProperty(Offset = 79, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte a_z { get => GetByte(thisType, "a_z"); set => SetByte(thisType, value, "a_z"); }
        /// <summary>
        /// Four consecutive 32-bit counters at 96, 100, 104 and 108, ending at 111.
        /// </summary>
        [SdkProperty(Offset = 96, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint cnt0 { get => GetUInt32(thisType, "cnt0"); set => SetUInt32(thisType, value, "cnt0"); }
        [SdkProperty(Offset = 100, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint cnt1 { get => GetUInt32(thisType, "cnt1"); set => SetUInt32(thisType, value, "cnt1"); }
        [SdkProperty(Offset = 104, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint cnt2 { get => GetUInt32(thisType, "cnt2"); set => SetUInt32(thisType, value, "cnt2"); }
        [SdkProperty(Offset = 108, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint cnt3 { get => GetUInt32(thisType, "cnt3"); set => SetUInt32(thisType, value, "cnt3"); }

        /// <summary>
        /// f and err are 16-bit values at 112-113 and 114-115. Bytes 116-127 are not mapped.
        /// </summary>
        [SdkProperty(Offset = 112, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort f { get => GetUInt16(thisType, "f"); set => SetUInt16(thisType, value, "f"); }
        [SdkProperty(Offset = 114, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort err { get => GetUInt16(thisType, "err"); set => SetUInt16(thisType, value, "err"); }

        /// <summary>
        /// Seven 16-bit values from temp at 128 to ir_avr at 140, ending at 141. All come back as
        /// unsigned ushort with no scaling or sign handling in this class.
        /// </summary>
        [SdkProperty(Offset = 128, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort temp { get => GetUInt16(thisType, "temp"); set => SetUInt16(thisType, value, "temp"); }
        [SdkProperty(Offset = 130, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort hum { get => GetUInt16(thisType, "hum"); set => SetUInt16(thisType, value, "hum"); }
        [SdkProperty(Offset = 132, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort btemp { get => GetUInt16(thisType, "btemp"); set => SetUInt16(thisType, value, "btemp"); }
        [SdkProperty(Offset = 134, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort amp { get => GetUInt16(thisType, "amp"); set => SetUInt16(thisType, value, "amp"); }
        [SdkProperty(Offset = 136, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort volt { get => GetUInt16(thisType, "volt"); set => SetUInt16(thisType, value, "volt"); }
        [SdkProperty(Offset = 138, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort gas { get => GetUInt16(thisType, "gas"); set => SetUInt16(thisType, value, "gas"); }
        [SdkProperty(Offset = 140, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_avr { get => GetUInt16(thisType, "ir_avr"); set => SetUInt16(thisType, value, "ir_avr"); }
        /// <summary>
        /// Sixteen 16-bit values, with ir_n at offset 160 + 2n. For example, ir_9 sits at 160 + 18
        /// = 178 and ir_15 at 190, ending at 191. Bytes 142-159 lie between ir_avr and ir_0 and
        /// belong to no property.
        /// </summary>
        [SdkProperty(Offset = 160, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_0 { get => GetUInt16(thisType, "ir_0"); set => SetUInt16(thisType, value, "ir_0"); }
        [SdkProperty(Offset = 162, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_1 { get => GetUInt16(thisType, "ir_1"); set => SetUInt16(thisType, value, "ir_1"); }
        [SdkProperty(Offset = 164, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_2 { get => GetUInt16(thisType, "ir_2"); set => SetUInt16(thisType, value, "ir_2"); }
        [SdkProperty(Offset = 166, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_3 { get => GetUInt16(thisType, "ir_3"); set => SetUInt16(thisType, value, "ir_3"); }
        [SdkProperty(Offset = 168, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_4 { get => GetUInt16(thisType, "ir_4"); set => SetUInt16(thisType, value, "ir_4"); }
        [SdkProperty(Offset = 170, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_5 { get => GetUInt16(thisType, "ir_5"); set => SetUInt16(thisType, value, "ir_5"); }
        [SdkProperty(Offset = 172, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_6 { get => GetUInt16(thisType, "ir_6"); set => SetUInt16(thisType, value, "ir_6"); }
        [SdkProperty(Offset = 174, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_7 { get => GetUInt16(thisType, "ir_7"); set => SetUInt16(thisType, value, "ir_7"); }
        [SdkProperty(Offset = 176, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_8 { get => GetUInt16(thisType, "ir_8"); set => SetUInt16(thisType, value, "ir_8"); }
        [SdkProperty(Offset = 178, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_9 { get => GetUInt16(thisType, "ir_9"); set => SetUInt16(thisType, value, "ir_9"); }
        [SdkProperty(Offset = 180, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_10 { get => GetUInt16(thisType, "ir_10"); set => SetUInt16(thisType, value, "ir_10"); }
        [SdkProperty(Offset = 182, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_11 { get => GetUInt16(thisType, "ir_11"); set => SetUInt16(thisType, value, "ir_11"); }
        [SdkProperty(Offset = 184, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_12 { get => GetUInt16(thisType, "ir_12"); set => SetUInt16(thisType, value, "ir_12"); }
        [SdkProperty(Offset = 186, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_13 { get => GetUInt16(thisType, "ir_13"); set => SetUInt16(thisType, value, "ir_13"); }
        [SdkProperty(Offset = 188, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_14 { get => GetUInt16(thisType, "ir_14"); set => SetUInt16(thisType, value, "ir_14"); }
        [SdkProperty(Offset = 190, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort ir_15 { get => GetUInt16(thisType, "ir_15"); set => SetUInt16(thisType, value, "ir_15"); }
        /// <summary>
        /// Four 32-bit values at 192, 196, 200 and 204, which fill the record up to 207.
        /// </summary>
        [SdkProperty(Offset = 192, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint d_time { get => GetUInt32(thisType, "d_time"); set => SetUInt32(thisType, value, "d_time"); }
        [SdkProperty(Offset = 196, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint d_min { get => GetUInt32(thisType, "d_min"); set => SetUInt32(thisType, value, "d_min"); }
        [SdkProperty(Offset = 200, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint d_max { get => GetUInt32(thisType, "d_max"); set => SetUInt32(thisType, value, "d_max"); }
        [SdkProperty(Offset = 204, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint d_avr { get => GetUInt32(thisType, "d_avr"); set => SetUInt32(thisType, value, "d_avr"); }
        /// <summary>
        /// The 16 bytes at 208-223 taken as a whole. They include CN_name to CN_card (208-216) and
        /// the unmapped 217-223, so writing this array also replaces every CN_ field.
        /// </summary>
        [SdkProperty(Offset = 208, Length=16, DataType = SDKV9TablePropertyTypes.ByteArray)]
        public byte[] commerc { get => GetDataBytes(thisType, "commerc"); set => SetDataBytes(thisType, value, "commerc"); }
        /// <summary>
        /// Three bytes at 208-210 inside commerc. They are followed by the single-byte CN_ fields
        /// at 211 to 216.
        /// </summary>
        [SdkProperty(Offset = 208, Length = 3, DataType = SDKV9TablePropertyTypes.ByteArray)]
        public byte[] CN_name { get => GetDataBytes(thisType, "CN_name"); set => SetDataBytes(thisType, value, "CN_name"); }
        [SdkProperty(Offset = 211, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte CN_comm { get => GetByte(thisType, "CN_comm"); set => SetByte(thisType, value, "CN_comm"); }
        [SdkProperty(Offset = 212, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte CN_case { get => GetByte(thisType, "CN_case"); set => SetByte(thisType, value, "CN_case"); }
        [SdkProperty(Offset = 213, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte CN_output { get => GetByte(thisType, "CN_output"); set => SetByte(thisType, value, "CN_output"); }
        [SdkProperty(Offset = 214, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte CN_family { get => GetByte(thisType, "CN_family"); set => SetByte(thisType, value, "CN_family"); }
        [SdkProperty(Offset = 215, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte CN_subtype { get => GetByte(thisType, "CN_subtype"); set => SetByte(thisType, value, "CN_subtype"); }
        [SdkProperty(Offset = 216, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte CN_card { get => GetByte(thisType, "CN_card"); set => SetByte(thisType, value, "CN_card"); }
        /// <summary>
        /// The 16 bytes at 224-239. They cover CN2_dname through CN2_dsw, but CN2_dssw at 240 lies
        /// just past them, so writing commercV2 leaves CN2_dssw unchanged.
        /// </summary>
        [SdkProperty(Offset = 224, Length = 16, DataType = SDKV9TablePropertyTypes.ByteArray)]
        public byte[] commercV2 { get => GetDataBytes(thisType, "commercV2"); set => SetDataBytes(thisType, value, "commercV2"); }
        [SdkProperty(Offset = 224, Length = 4, DataType = SDKV9TablePropertyTypes.ByteArray)]
        public byte[] CN2_dname { get => GetDataBytes(thisType, "CN2_dname"); set => SetDataBytes(thisType, value, "CN2_dname"); }
        [SdkProperty(Offset = 228, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint CN2_did { get => GetUInt32(thisType, "CN2_did"); set => SetUInt32(thisType, value, "CN2_did"); }
        [SdkProperty(Offset = 232, DataType = SDKV9TablePropertyTypes.Integer32)]
        public uint CN2_dser { get => GetUInt32(thisType, "CN2_dser"); set => SetUInt32(thisType, value, "CN2_dser"); }
        /// <summary>
        /// CN2_did and CN2_dser are 32-bit values at 228 and 232. CN2_dhw and CN2_dgen are the
        /// single bytes at 236 and 237.
        /// </summary>
        [SdkProperty(Offset = 236, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte CN2_dhw { get => GetByte(thisType, "CN2_dhw"); set => SetByte(thisType, value, "CN2_dhw"); }
        [SdkProperty(Offset = 237, DataType = SDKV9TablePropertyTypes.Integer8)]
        public byte CN2_dgen { get => GetByte(thisType, "CN2_dgen"); set => SetByte(thisType, value, "CN2_dgen"); }
        [SdkProperty(Offset = 238, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort CN2_dsw { get => GetUInt16(thisType, "CN2_dsw"); set => SetUInt16(thisType, value, "CN2_dsw"); }
        /// <summary>
        /// The last mapped field, at 240-241. Bytes 242-255 of the 256-byte record have no
        /// property.
        /// </summary>
        [SdkProperty(Offset = 240, DataType = SDKV9TablePropertyTypes.Integer16)]
        public ushort CN2_dssw { get => GetUInt16(thisType, "CN2_dssw"); set => SetUInt16(thisType, value, "CN2_dssw"); }
    }
}
