/*
 * Maps the single 80-byte system record onto typed properties. Bytes 0 to 7 are single-byte
 * settings, a 32-bit flag word sits at 0x0C with five named bits, and three byte-array fields hold
 * the SSID, password and cloud host. Each accessor passes thisType to the SdkTableBase helpers,
 * which use the property's SdkProperty offset, width and bit position. f and the f_ flags view the
 * same four bytes, so a write through either is seen through the other.
 */
using System;
using System.Collections.Generic;

namespace Fentevo.SDK.V9.Tables;

/// <summary>
/// System table V2
/// </summary>
[SdkTable(Table = SDKV9Table.SYSTEM_V2)]
public class TblSystem2 : SdkTableBase, ISDKTable
{
	/// <summary>
	/// Table schema
	/// </summary>
	static Dictionary<string, SdkPropertyAttribute> tableInfo;

	private const SDKV9Table table = SDKV9Table.SYSTEM_V2;
    /// <summary>
    /// Set once by the static constructor to TblSystem2 and read by every accessor.
    /// </summary>
    private static Type thisType;
    /// <summary>
    /// The system record is 80 bytes (0x50).
    /// </summary>
    private const int _recordSize = 0x50;

	/// <inheritdoc/>
	public override SDKV9Table Table => SDKV9Table.SYSTEM_V2;

	/// <summary>
	/// Returns 0x50, the record length, without needing an instance.
	/// </summary>
	public static int TableRecordSize() => _recordSize;

	static TblSystem2()
    {
        thisType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public TblSystem2() : base()
    {
        recordSize = _recordSize;
        // Marks the table as holding one record.
        hasManyRecords = false;
    }
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="_data">First 0x50 bytes are used for reading properties</param>
    public TblSystem2(byte[] _data) : this()
    {
        // LoadData starts at byte 0 of the array, which should hold at least 0x50 bytes.
        LoadData(_data, 0);
    }

    /// Address
    [SdkProperty(Offset = 0x00, DataType = SDKV9TablePropertyTypes.BYTE)]
    public Byte addr
    {
        get { return this.GetByte(thisType); }
        set { this.SetByte(thisType, value); }
    }

    /// Set
    [SdkProperty(Offset = 0x01, DataType = SDKV9TablePropertyTypes.BYTE)]
    public Byte devt
    {
        get { return this.GetByte(thisType); }
        set { this.SetByte(thisType, value); }
    }

    /// Onward
    [SdkProperty(Offset = 0x02, DataType = SDKV9TablePropertyTypes.BYTE)]
    public Byte devts
    {
        get { return this.GetByte(thisType); }
        set { this.SetByte(thisType, value); }
    }

    /// Timeout
    [SdkProperty(Offset = 0x03, DataType = SDKV9TablePropertyTypes.BYTE)]
    public Byte dl_0
    {
        get { return this.GetByte(thisType); }
        set { this.SetByte(thisType, value); }
    }

    /// Passage Saving Period 
    [SdkProperty(Offset = 0x04, DataType = SDKV9TablePropertyTypes.BYTE)]
    public Byte dl_1
    {
        get { return this.GetByte(thisType); }
        set { this.SetByte(thisType, value); }
    }

	/// <summary>
	/// bitrate of communication with locks
	/// </summary>
	[SdkProperty(Offset = 0x05, DataType = SDKV9TablePropertyTypes.BYTE)]
	public Byte lBaud
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	/// <summary>
	/// bitrate of communication with client devices
	/// </summary>
	[SdkProperty(Offset = 0x06, DataType = SDKV9TablePropertyTypes.BYTE)]
	public Byte cBaud
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	/// <summary>
	/// bitrate of communication with check RFID/iButton keys. Deprecated.
	/// </summary>
	[SdkProperty(Offset = 0x07, DataType = SDKV9TablePropertyTypes.BYTE)]
	public Byte xBaud
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	/// <summary>
	/// Flags
	/// </summary>
	[SdkProperty(Offset = 0x0C, DataType = SDKV9TablePropertyTypes.UINT32)]
    public UInt32 f
    {
        // f covers bytes 0x0C to 0x0F; bytes 0x08 to 0x0B before it have no property.
        get { return this.GetUInt32(thisType); }
        set { this.SetUInt32(thisType, value); }
    }

    /// <summary>
    /// Each DWORD_BIT property reads one bit of the 32-bit word at 0x0C, chosen by BitShift. Taking
    /// BitShift as the bit number, setting only f_dhcp and f_tamper on a zeroed word leaves f as
    /// 0x82, which is bit 1 plus bit 7.
    /// </summary>
    [SdkProperty(Offset = 0x0C, BitShift = 0, DataType = SDKV9TablePropertyTypes.DWORD_BIT)]
    public bool f_buzzer
    {
        get { return this.GetUInt32Flag(thisType); }
        set { this.SetUInt32Flag(thisType, value); }
    }

    [SdkProperty(Offset = 0x0C, BitShift = 1, DataType = SDKV9TablePropertyTypes.DWORD_BIT)]
    public bool f_dhcp
    {
        get { return this.GetUInt32Flag(thisType); }
        set { this.SetUInt32Flag(thisType, value); }
    }

    [SdkProperty(Offset = 0x0C, BitShift = 2, DataType = SDKV9TablePropertyTypes.DWORD_BIT)]
    public bool f_cloudMode
    {
        get { return this.GetUInt32Flag(thisType); }
        set { this.SetUInt32Flag(thisType, value); }
    }

    /// <summary>
    /// Bits 3 to 5 and 8 to 31 of f have no named flag, so they can only be read or changed through
    /// f.
    /// </summary>
    [SdkProperty(Offset = 0x0C, BitShift = 6, DataType = SDKV9TablePropertyTypes.DWORD_BIT)]
    public bool f_arpnet
    {
        get { return this.GetUInt32Flag(thisType); }
        set { this.SetUInt32Flag(thisType, value); }
    }

    [SdkProperty(Offset = 0x0C, BitShift = 7, DataType = SDKV9TablePropertyTypes.DWORD_BIT)]
    public bool f_tamper
    {
        get { return this.GetUInt32Flag(thisType); }
        set { this.SetUInt32Flag(thisType, value); }
    }

    /// SSID
    [SdkProperty(Offset = 0x10, DataType = SDKV9TablePropertyTypes.CHAR, Length = 16)]
    public byte[] ssid
    {
        // Sixteen bytes from 0x10 to 0x1F. The getter returns the raw bytes, and this class does
        // no text decoding or trimming.
        get { return this.GetDataBytes(thisType); }
        set { this.SetDataBytes(thisType, value); }
    }

    /// Password
    [SdkProperty(Offset = 0x20, DataType = SDKV9TablePropertyTypes.CHAR, Length = 16)]
    public byte[] pass
    {
        // Same 16-byte width as ssid, at 0x20 to 0x2F, directly after it.
        get { return this.GetDataBytes(thisType); }
        set { this.SetDataBytes(thisType, value); }
    }

    // configuration of Cloud IPP: start
    [SdkProperty(Offset = 0x30, DataType = SDKV9TablePropertyTypes.CHAR, Length = 32)]
    public byte[] cloudHost
    {
        // The 32 bytes from 0x30 to 0x4F end exactly at the 0x50 record length, so this is the
        // last field in the record.
        get { return this.GetDataBytes(thisType); }
        set { this.SetDataBytes(thisType, value); }
    }

    // configuration of Cloud IPP: end
}
