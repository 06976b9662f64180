/*
 * Maps one 400-byte fixed system record onto typed properties: single-byte settings, 16-bit words,
 * 4-byte address blocks, 32-bit colour values and 0xff filler blocks, ending with a 64-byte
 * sdkData block at offset 336. The default constructor sets the table offset and the record size
 * and marks the table as having one record. The byte[] constructor chains to it and then loads the
 * supplied bytes. Each accessor calls an SdkTableBase helper with the cached thisType and its own
 * name, while its SdkPropertyAttribute records offset, type and length. Several setters discard
 * the assigned value and write a fixed pattern instead.
 */
using System;
using System.Reflection;
using Fentevo.SDK.V9;

namespace Fentevo.SDK.V9.Tables

{
     /// <summary>
    /// SDKV9Table.TblSystemFixed
    /// </summary>
    [SdkTable(Table=SDKV9Table.SYS_DOORS_TABLE_NO)]
    public class TblSystemFixed : SdkTableBase, ISDKTable
    {
        /// <summary>
        /// The Table override returns this constant. It is SYS_DOORS_TABLE_NO, the same value named
        /// in the SdkTable attribute above and used by TblSystemDoors.
        /// </summary>
        private const SDKV9Table table = SDKV9Table.SYS_DOORS_TABLE_NO;
        /// <summary>
        /// Set once by the static constructor and passed to every base get and set call, together
        /// with a name string identical to the calling property's name.
        /// </summary>
        private static Type thisType;

        /// <summary>
        /// Static initializer
        /// </summary>
        static TblSystemFixed()
        {
            // Inside this static constructor, GetCurrentMethod() has TblSystemFixed as its
            // declaring type. The runtime runs it once before first use, so every accessor sees
            // thisType already assigned.
            thisType = MethodBase.GetCurrentMethod().DeclaringType;
        }

        /// <summary>
        /// Override to return the table number for this  class.
        /// </summary>
        public override SDKV9Table Table
        {
            get
            {
                return table;
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public TblSystemFixed()
        {
            initialTableOffset = 368;// for sys_doors table
            // 400 is where the last mapped field ends: sdkData starts at 336 and is 64 bytes long,
            // and 336 + 64 = 400.
            recordSize = 400;
            // Only this class's constructor sets this field; TblSystemDoors leaves it as the base
            // provides it.
            hasManyRecords = false;
        }

        /// <summary>
        /// Constructor from a byte[]
        /// </summary>
        /// <param name="_data">byte array containing record data</param>
        public TblSystemFixed(byte[] _data) : this()
        {
            // This runs after this(), so offset, size and hasManyRecords are already set when
            // LoadData reads from index 0 of _data.
            LoadData(_data, 0);
        }

        /// <summary>
        /// data type defs  
        /// </summary>
        [SdkPropertyAttribute(Offset = 0, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte coder_l
        {
            // Offsets 0 through 9 hold ten separate single-byte settings, from coder_l at 0 to
            // spd_chn at 9, each read and written as one UNSIGNED_BYTE.
            get { return GetByte(thisType, "coder_l"); }
            set { SetByte(thisType, value, "coder_l"); }
        }
        [SdkPropertyAttribute(Offset = 1, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte com_p
        {
            get { return GetByte(thisType, "com_p"); }
            set { SetByte(thisType, value, "com_p"); }
        }
        [SdkPropertyAttribute(Offset = 2, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte l_f_b
        {
            get { return GetByte(thisType, "l_f_b"); }
            set { SetByte(thisType, value, "l_f_b"); }
        }
        [SdkPropertyAttribute(Offset = 3, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte l_b_b
        {
            get { return GetByte(thisType, "l_b_b"); }
            set { SetByte(thisType, value, "l_b_b"); }
        }
        [SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte l_k
        {
            get { return GetByte(thisType, "l_k"); }
            set { SetByte(thisType, value, "l_k"); }
        }
        [SdkPropertyAttribute(Offset = 5, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte l_klv
        {
            get { return GetByte(thisType, "l_klv"); }
            set { SetByte(thisType, value, "l_klv"); }
        }
        [SdkPropertyAttribute(Offset = 6, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte log
        {
            get { return GetByte(thisType, "log"); }
            set { SetByte(thisType, value, "log"); }
        }
        /// <summary>
        /// The setter ignores value and always writes 0xff to offset 7, so assigning any byte
        /// leaves 0xff there.
        /// </summary>
        [SdkPropertyAttribute(Offset = 7, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte f0
        {
            get { return GetByte(thisType, "f0"); }
            set { SetByte(thisType, 0xff, "f0"); }
        }
        [SdkPropertyAttribute(Offset = 8, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte prt_chn
        {
            get { return GetByte(thisType, "prt_chn"); }
            set { SetByte(thisType, value, "prt_chn"); }
        }
        [SdkPropertyAttribute(Offset = 9, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte spd_chn
        {
            get { return GetByte(thisType, "spd_chn"); }
            set { SetByte(thisType, value, "spd_chn"); }
        }
        /// <summary>
        /// data type defs for prog_set
        /// </summary>
        [SdkPropertyAttribute(Offset = 10, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort k_ta_t
        {
            // The three 16-bit words at 10, 12 and 14 follow directly after the ten bytes, so
            // k_ta_t occupies bytes 10-11 and t_max ends at byte 15.
            get { return GetUInt16(thisType, "k_ta_t"); }
            set { SetUInt16(thisType, value, "k_ta_t"); }
        }
        [SdkPropertyAttribute(Offset = 12, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort t_cal
        {
            get { return GetUInt16(thisType, "t_cal"); }
            set { SetUInt16(thisType, value, "t_cal"); }
        }
        [SdkPropertyAttribute(Offset = 14, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort t_max
        {
            get { return GetUInt16(thisType, "t_max"); }
            set { SetUInt16(thisType, value, "t_max"); }
        }
        /// <summary>
        /// ip begins a 4-byte block at 16 whose setter hands the caller's array to SetDataBytes.
        /// ip_m at 20 follows with the same layout.
        /// </summary>
        [SdkPropertyAttribute(Offset = 16, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 4)] 
        public byte[] ip
        {
            get { return GetDataBytes(thisType, "ip"); }
            set { SetDataBytes(thisType, value, "ip"); }
        }
        [SdkPropertyAttribute(Offset = 20, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 4)] 
        public byte[] ip_m
        {
            get { return GetDataBytes(thisType, "ip_m"); }
            set { SetDataBytes(thisType, value, "ip_m"); }
        }
        /// <summary>
        /// ip_to and the three ports at 26, 28 and 30 are consecutive 16-bit words filling bytes 24
        /// through 31.
        /// </summary>
        [SdkPropertyAttribute(Offset = 24, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort ip_to
        {
            get { return GetUInt16(thisType, "ip_to"); }
            set { SetUInt16(thisType, value, "ip_to"); }
        }
        [SdkPropertyAttribute(Offset = 26, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort ip_port1
        {
            get { return GetUInt16(thisType, "ip_port1"); }
            set { SetUInt16(thisType, value, "ip_port1"); }
        }
        [SdkPropertyAttribute(Offset = 28, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort ip_port2
        {
            get { return GetUInt16(thisType, "ip_port2"); }
            set { SetUInt16(thisType, value, "ip_port2"); }
        }
        [SdkPropertyAttribute(Offset = 30, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort ip_port3
        {
            get { return GetUInt16(thisType, "ip_port3"); }
            set { SetUInt16(thisType, value, "ip_port3"); }
        }
        /// <summary>
        /// ip_dgw, ip_pdns and ip_sdns are three more 4-byte blocks at 32, 36 and 40, ending at
        /// byte 43 just before the flag word at 44.
        /// </summary>
        [SdkPropertyAttribute(Offset = 32, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 4)] 
        public byte[] ip_dgw
        {
            get { return GetDataBytes(thisType, "ip_dgw"); }
            set { SetDataBytes(thisType, value, "ip_dgw"); }
        }
        [SdkPropertyAttribute(Offset = 36, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 4)] 
        public byte[] ip_pdns
        {
            get { return GetDataBytes(thisType, "ip_pdns"); }
            set { SetDataBytes(thisType, value, "ip_pdns"); }
        }
        [SdkPropertyAttribute(Offset = 40, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 4)] 
        public byte[] ip_sdns
        {
            get { return GetDataBytes(thisType, "ip_sdns"); }
            set { SetDataBytes(thisType, value, "ip_sdns"); }
        }
        /// <summary>
        /// data type def logic_w // bit defs
        /// </summary>
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort f
        {
            get { return GetUInt16(thisType, "f"); }
            set { SetUInt16(thisType, value, "f"); }
        }
        /// <summary>
        /// Every flag from here to f_15 has Offset 44, the same as f, and differs only in BitShift
        /// 0-15, so each is a single bit of f. For example, f_DhcpInUse with BitShift 1 is bit
        /// 1&lt;&lt;1 = 0x0002. f_7 and f_11 to f_15 are bits with only numeric names.
        /// </summary>
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 0)] 
        public bool f_InvertedClock
        {
            get { return GetUInt16Flag(thisType, "f_InvertedClock"); }
            set { SetUInt16Flag(thisType, value, "f_InvertedClock"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 1)] 
        public bool f_DhcpInUse
        {
            get { return GetUInt16Flag(thisType, "f_DhcpInUse"); }
            set { SetUInt16Flag(thisType, value, "f_DhcpInUse"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 2)] 
        public bool f_PixelLcdInvert
        {
            get { return GetUInt16Flag(thisType, "f_PixelLcdInvert"); }
            set { SetUInt16Flag(thisType, value, "f_PixelLcdInvert"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 3)] 
        public bool f_Cloud
        {
            get { return GetUInt16Flag(thisType, "f_Cloud"); }
            set { SetUInt16Flag(thisType, value, "f_Cloud"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 4)] 
        public bool f_V7Disable
        {
            get { return GetUInt16Flag(thisType, "f_V7Disable"); }
            set { SetUInt16Flag(thisType, value, "f_V7Disable"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 5)] 
        public bool f_ShufleNumKeys
        {
            get { return GetUInt16Flag(thisType, "f_ShufleNumKeys"); }
            set { SetUInt16Flag(thisType, value, "f_ShufleNumKeys"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 6)] 
        public bool f_SendSratuitousARPPeriodically
        {
            get { return GetUInt16Flag(thisType, "f_SendSratuitousARPPeriodically"); }
            set { SetUInt16Flag(thisType, value, "f_SendSratuitousARPPeriodically"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 7)] 
        public bool f_7
        {
            get { return GetUInt16Flag(thisType, "f_7"); }
            set { SetUInt16Flag(thisType, value, "f_7"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 8)] 
        public bool f_BoxTempRecording
        {
            get { return GetUInt16Flag(thisType, "f_BoxTempRecording"); }
            set { SetUInt16Flag(thisType, value, "f_BoxTempRecording"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 9)] 
        public bool f_CurrentRecording
        {
            get { return GetUInt16Flag(thisType, "f_CurrentRecording"); }
            set { SetUInt16Flag(thisType, value, "f_CurrentRecording"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 10)] 
        public bool f_VoltageRecording
        {
            get { return GetUInt16Flag(thisType, "f_VoltageRecording"); }
            set { SetUInt16Flag(thisType, value, "f_VoltageRecording"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 11)] 
        public bool f_11
        {
            get { return GetUInt16Flag(thisType, "f_11"); }
            set { SetUInt16Flag(thisType, value, "f_11"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 12)] 
        public bool f_12
        {
            get { return GetUInt16Flag(thisType, "f_12"); }
            set { SetUInt16Flag(thisType, value, "f_12"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 13)] 
        public bool f_13
        {
            get { return GetUInt16Flag(thisType, "f_13"); }
            set { SetUInt16Flag(thisType, value, "f_13"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 14)] 
        public bool f_14
        {
            get { return GetUInt16Flag(thisType, "f_14"); }
            set { SetUInt16Flag(thisType, value, "f_14"); }
        }
        [SdkPropertyAttribute(Offset = 44, DataType = SDKV9TablePropertyTypes.UINT16_BIT_FLAG, BitShift = 15)] 
        public bool f_15
        {
            get { return GetUInt16Flag(thisType, "f_15"); }
            set { SetUInt16Flag(thisType, value, "f_15"); }
        }
        /// <summary>
        /// The setter ignores value and writes 0xff to offset 46, the byte right after the flag
        /// word.
        /// </summary>
        [SdkPropertyAttribute(Offset = 46, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte f1
        {
            get { return GetByte(thisType, "f1"); }
            set { SetByte(thisType, 0xff, "f1"); }
        }
        /// <summary>
        /// ip_f at 47 is the one byte between the f1 filler and audio_ip1 at 48 whose setter stores
        /// the caller's value.
        /// </summary>
        [SdkPropertyAttribute(Offset = 47, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte ip_f
        {
            get { return GetByte(thisType, "ip_f"); }
            set { SetByte(thisType, value, "ip_f"); }
        }
        /// <summary>
        /// audio_ip1 to audio_ip3 are 4-byte blocks at 48, 52 and 56, followed by the word audio_p
        /// at 60-61.
        /// </summary>
        [SdkPropertyAttribute(Offset = 48, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 4)] 
        public byte[] audio_ip1
        {
            get { return GetDataBytes(thisType, "audio_ip1"); }
            set { SetDataBytes(thisType, value, "audio_ip1"); }
        }
        [SdkPropertyAttribute(Offset = 52, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 4)] 
        public byte[] audio_ip2
        {
            get { return GetDataBytes(thisType, "audio_ip2"); }
            set { SetDataBytes(thisType, value, "audio_ip2"); }
        }
        [SdkPropertyAttribute(Offset = 56, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 4)] 
        public byte[] audio_ip3
        {
            get { return GetDataBytes(thisType, "audio_ip3"); }
            set { SetDataBytes(thisType, value, "audio_ip3"); }
        }
        [SdkPropertyAttribute(Offset = 60, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort audio_p
        {
            get { return GetUInt16(thisType, "audio_p"); }
            set { SetUInt16(thisType, value, "audio_p"); }
        }
        /// <summary>
        /// The setter discards value and writes two 0xff bytes to 62-63, so rtcc after it starts at
        /// offset 64.
        /// </summary>
        [SdkPropertyAttribute(Offset = 62, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 2)] 
        public byte[] f2
        {
            get { return GetDataBytes(thisType, "f2"); }
            set { SetDataBytes(thisType, new byte[]{0xff, 0xff}, "f2"); }
        }
        /// <summary>
        /// data type defs
        /// </summary>
        [SdkPropertyAttribute(Offset = 64, DataType = SDKV9TablePropertyTypes.UNSIGNED_LONG)] 
        public uint rtcc
        {
            // UNSIGNED_LONG is exposed as a uint here, so rtcc spans four bytes, 64 to 67, with
            // the word ucr following at 68.
            get { return GetUInt32(thisType, "rtcc"); }
            set { SetUInt32(thisType, value, "rtcc"); }
        }
        [SdkPropertyAttribute(Offset = 68, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort ucr
        {
            get { return GetUInt16(thisType, "ucr"); }
            set { SetUInt16(thisType, value, "ucr"); }
        }
        /// <summary>
        /// l_xc, l_yc, l_xs and l_ys are four single bytes at 70 to 73, followed by audio_v and
        /// audio_n at 74 and 75.
        /// </summary>
        [SdkPropertyAttribute(Offset = 70, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte l_xc
        {
            get { return GetByte(thisType, "l_xc"); }
            set { SetByte(thisType, value, "l_xc"); }
        }
        [SdkPropertyAttribute(Offset = 71, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte l_yc
        {
            get { return GetByte(thisType, "l_yc"); }
            set { SetByte(thisType, value, "l_yc"); }
        }
        [SdkPropertyAttribute(Offset = 72, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte l_xs
        {
            get { return GetByte(thisType, "l_xs"); }
            set { SetByte(thisType, value, "l_xs"); }
        }
        [SdkPropertyAttribute(Offset = 73, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte l_ys
        {
            get { return GetByte(thisType, "l_ys"); }
            set { SetByte(thisType, value, "l_ys"); }
        }
        [SdkPropertyAttribute(Offset = 74, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte audio_v
        {
            get { return GetByte(thisType, "audio_v"); }
            set { SetByte(thisType, value, "audio_v"); }
        }
        [SdkPropertyAttribute(Offset = 75, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte audio_n
        {
            get { return GetByte(thisType, "audio_n"); }
            set { SetByte(thisType, value, "audio_n"); }
        }
        /// <summary>
        /// The setter discards value and always stores 0x55aa, so assigning life only ever writes
        /// that constant to 76-77.
        /// </summary>
        [SdkPropertyAttribute(Offset = 76, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort life
        {
            get { return GetUInt16(thisType, "life"); }
            set { SetUInt16(thisType, 0x55aa, "life"); }
        }
        /// <summary>
        /// The setter ignores value and writes 0x0000, clearing bytes 78-79 on every assignment.
        /// </summary>
        [SdkPropertyAttribute(Offset = 78, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort bcc
        {
            get { return GetUInt16(thisType, "bcc"); }
            set { SetUInt16(thisType, 0x0000, "bcc"); }
        }
        /// <summary>
        /// Six 32-bit colour values occupy offsets 80 through 103, four bytes apiece: 80 + 6 × 4 =
        /// 104.
        /// </summary>
        [SdkPropertyAttribute(Offset = 80, DataType = SDKV9TablePropertyTypes.UNSIGNED_LONG)] 
        public uint cp_ColorForeground
        {
            get { return GetUInt32(thisType, "cp_ColorForeground"); }
            set { SetUInt32(thisType, value, "cp_ColorForeground"); }
        }
        [SdkPropertyAttribute(Offset = 84, DataType = SDKV9TablePropertyTypes.UNSIGNED_LONG)] 
        public uint cp_ColorBackground
        {
            get { return GetUInt32(thisType, "cp_ColorBackground"); }
            set { SetUInt32(thisType, value, "cp_ColorBackground"); }
        }
        [SdkPropertyAttribute(Offset = 88, DataType = SDKV9TablePropertyTypes.UNSIGNED_LONG)] 
        public uint cp_ColorPressHilight
        {
            get { return GetUInt32(thisType, "cp_ColorPressHilight"); }
            set { SetUInt32(thisType, value, "cp_ColorPressHilight"); }
        }
        [SdkPropertyAttribute(Offset = 92, DataType = SDKV9TablePropertyTypes.UNSIGNED_LONG)] 
        public uint cp_ColorStatus
        {
            get { return GetUInt32(thisType, "cp_ColorStatus"); }
            set { SetUInt32(thisType, value, "cp_ColorStatus"); }
        }
        [SdkPropertyAttribute(Offset = 96, DataType = SDKV9TablePropertyTypes.UNSIGNED_LONG)] 
        public uint cp_ColorPassiveText
        {
            get { return GetUInt32(thisType, "cp_ColorPassiveText"); }
            set { SetUInt32(thisType, value, "cp_ColorPassiveText"); }
        }
        [SdkPropertyAttribute(Offset = 100, DataType = SDKV9TablePropertyTypes.UNSIGNED_LONG)] 
        public uint cp_ColorIdle
        {
            get { return GetUInt32(thisType, "cp_ColorIdle"); }
            set { SetUInt32(thisType, value, "cp_ColorIdle"); }
        }
        /// <summary>
        /// No property maps offsets 104 through 135, so this class gives those 32 bytes no typed
        /// accessor. The colour values resume here at 136, with cp_ColorRejected at 140.
        /// </summary>
        [SdkPropertyAttribute(Offset = 136, DataType = SDKV9TablePropertyTypes.UNSIGNED_LONG)] 
        public uint cp_ColorApproved
        {
            get { return GetUInt32(thisType, "cp_ColorApproved"); }
            set { SetUInt32(thisType, value, "cp_ColorApproved"); }
        }
        [SdkPropertyAttribute(Offset = 140, DataType = SDKV9TablePropertyTypes.UNSIGNED_LONG)] 
        public uint cp_ColorRejected
        {
            get { return GetUInt32(thisType, "cp_ColorRejected"); }
            set { SetUInt32(thisType, value, "cp_ColorRejected"); }
        }
        /// <summary>
        /// data type for rw_sett = byte
        /// </summary>
        [SdkPropertyAttribute(Offset = 144, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte rw_t
        {
            // rw_t and rw_x are single bytes at 144 and 145 whose setters store the caller's
            // value.
            get { return GetByte(thisType, "rw_t"); }
            set { SetByte(thisType, value, "rw_t"); }
        }
        [SdkPropertyAttribute(Offset = 145, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte rw_x
        {
            get { return GetByte(thisType, "rw_x"); }
            set { SetByte(thisType, value, "rw_x"); }
        }
        /// <summary>
        /// The setter ignores value and writes 0x55aa to bytes 146-147.
        /// </summary>
        [SdkPropertyAttribute(Offset = 146, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort rw_addr
        {
            get { return GetUInt16(thisType, "rw_addr"); }
            set { SetUInt16(thisType, 0x55aa, "rw_addr"); }
        }
        /// <summary>
        /// The setter ignores value and writes 0x55aau, the same constant as a 32-bit literal,
        /// across 148-151. The u suffix makes it a uint for SetUInt32.
        /// </summary>
        [SdkPropertyAttribute(Offset = 148, DataType = SDKV9TablePropertyTypes.UNSIGNED_LONG)]
        public uint rww_val
        {
            get { return GetUInt32(thisType, "rww_val"); }
            set { SetUInt32(thisType, 0x55aau, "rww_val"); }
        }
        /// <summary>
        /// The setter discards value and writes eight 0xff bytes, filling 152-159 before fsk_pwr at
        /// 160.
        /// </summary>
        [SdkPropertyAttribute(Offset = 152, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 8)] 
        public byte[] f3
        {
            get { return GetDataBytes(thisType, "f3"); }
            set { SetDataBytes(thisType, new byte[]{0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff}, "f3"); }
        }
        /// <summary>
        /// data type def's
        /// </summary>
        [SdkPropertyAttribute(Offset = 160, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte fsk_pwr
        {
            get { return GetByte(thisType, "fsk_pwr"); }
            set { SetByte(thisType, value, "fsk_pwr"); }
        }
        [SdkPropertyAttribute(Offset = 161, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte fsk_chn
        {
            get { return GetByte(thisType, "fsk_chn"); }
            set { SetByte(thisType, value, "fsk_chn"); }
        }
        /// <summary>
        /// The setter ignores value and fills 162-164 with 0xff, leaving fingerSecLevel alone at
        /// 165.
        /// </summary>
        [SdkPropertyAttribute(Offset = 162, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 3)] 
        public byte[] f4
        {
            get { return GetDataBytes(thisType, "f4"); }
            set { SetDataBytes(thisType, new byte[]{0xff, 0xff, 0xff}, "f4"); }
        }
        [SdkPropertyAttribute(Offset = 165, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte fingerSecLevel
        {
            get { return GetByte(thisType, "fingerSecLevel"); }
            set { SetByte(thisType, value, "fingerSecLevel"); }
        }
        /// <summary>
        /// The setter ignores value and writes ten 0xff bytes over 166-175, up to senseZero at 176.
        /// </summary>
        [SdkPropertyAttribute(Offset = 166, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 10)] 
        public byte[] f5
        {
            get { return GetDataBytes(thisType, "f5"); }
            set { SetDataBytes(thisType, new byte[]{0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff}, "f5"); }
        }
        /// <summary>
        /// The senseZero and senseFull setters both discard value and store 0x55aa in their words
        /// at 176 and 178.
        /// </summary>
        [SdkPropertyAttribute(Offset = 176, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort senseZero
        {
            get { return GetUInt16(thisType, "senseZero"); }
            set { SetUInt16(thisType, 0x55aa, "senseZero"); }
        }
        [SdkPropertyAttribute(Offset = 178, DataType = SDKV9TablePropertyTypes.UNSIGNED_WORD)] 
        public ushort senseFull
        {
            get { return GetUInt16(thisType, "senseFull"); }
            set { SetUInt16(thisType, 0x55aa, "senseFull"); }
        }
        /// <summary>
        /// senInterval, day_night_level, day_pwm and night_pwm are the four single bytes 180 to
        /// 183, ahead of the f6 filler.
        /// </summary>
        [SdkPropertyAttribute(Offset = 180, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte senInterval
        {
            get { return GetByte(thisType, "senInterval"); }
            set { SetByte(thisType, value, "senInterval"); }
        }
        [SdkPropertyAttribute(Offset = 181, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte day_night_level
        {
            get { return GetByte(thisType, "day_night_level"); }
            set { SetByte(thisType, value, "day_night_level"); }
        }
        [SdkPropertyAttribute(Offset = 182, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte day_pwm
        {
            get { return GetByte(thisType, "day_pwm"); }
            set { SetByte(thisType, value, "day_pwm"); }
        }
        [SdkPropertyAttribute(Offset = 183, DataType = SDKV9TablePropertyTypes.UNSIGNED_BYTE)] 
        public byte night_pwm
        {
            get { return GetByte(thisType, "night_pwm"); }
            set { SetByte(thisType, value, "night_pwm"); }
        }
        /// <summary>
        /// f6 covers 184 through 335, 152 bytes, so it ends exactly where sdkData begins: 184 + 152
        /// = 336.
        /// </summary>
        [SdkPropertyAttribute(Offset = 184, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 152)] 
        public byte[] f6
        {
            get { return GetDataBytes(thisType, "f6"); }
            set
            {
                // The 152 here matches the Length on the attribute, and the setter ignores value
                // entirely. Changing one number without the other hands SetDataBytes an array
                // whose size differs from the mapped span.
                byte[] filler = new byte[152];
                // A new byte[] starts as all zeros, so each slot must be set to 0xff to get the
                // filler pattern.
                for (int i = 0; i < filler.Length; i++)
                {
                    filler[i] = 0xff;
                }
                SetDataBytes(thisType, filler, "f6");
            }
        }
        /// <summary>
        /// sdkData is the last field, bytes 336 to 399. Its setter hands the caller's array to
        /// SetDataBytes, unlike the filler blocks.
        /// </summary>
        [SdkPropertyAttribute(Offset = 336, DataType = SDKV9TablePropertyTypes.BYTE_ARRAY, Length = 64)] 
        public byte[] sdkData
        {
            get { return GetDataBytes(thisType, "sdkData"); }
            set { SetDataBytes(thisType, value, "sdkData"); }
        }
    }
}
