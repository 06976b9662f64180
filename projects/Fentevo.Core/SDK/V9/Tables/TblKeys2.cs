/*
 * Maps the single 384-byte keys record onto byte-array key slots and a 16-bit check value;
 * hasManyRecords is set to false, so the class describes one record rather than a run. Each
 * accessor passes thisType to the SdkTableBase helpers, which act on the offset and length in the
 * property's SdkProperty attribute. Two ranges carry no property: 0x80 to 0xBF (64 bytes) and
 * 0x120 to 0x13F (32 bytes).
 */
using System;

namespace Fentevo.SDK.V9.Tables;

/// <summary>
/// Keys table, non-networked version.
/// Size 384 (0x180) bytes
/// </summary>
[SdkTable(Table = SDKV9Table.KEYS)]
public class TblKeys2 : SdkTableBase, ISDKTable
{
	private const SDKV9Table table = SDKV9Table.KEYS;
	private static Type thisType;
	/// <summary>
	/// 0x180 is 384 bytes. bcc at 0x150 ends at 0x151, so bytes 0x152 to 0x17F have no attributed
	/// property.
	/// </summary>
	private const int _recordSize = 0x180;

	/// <inheritdoc/>
	public override SDKV9Table Table => SDKV9Table.KEYS;

	public static int TableRecordSize() => _recordSize;

	static TblKeys2()
	{
		thisType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
	}


	/// <summary>
	/// Constructor
	/// </summary>
	public TblKeys2() : base()
	{
		recordSize = _recordSize;
		// One record, not a sequence of records.
		hasManyRecords = false;
	}

	/// Third party key in current slot
	[SdkProperty(Offset = 0x0000, DataType = SDKV9TablePropertyTypes.CHAR, Length = 32)]
	public byte[] rw_3pro_cur
	{
		get { return this.GetDataBytes(thisType); }
		set { this.SetDataBytes(thisType, value); }
	}

	/// Third party key in old slot	
	[SdkProperty(Offset = 0x0020, DataType = SDKV9TablePropertyTypes.CHAR, Length = 32)]
	public byte[] rw_3pro_old
	{
		get { return this.GetDataBytes(thisType); }
		set { this.SetDataBytes(thisType, value); }
	}

	/// Third party key in default slot	
	[SdkProperty(Offset = 0x0040, DataType = SDKV9TablePropertyTypes.CHAR, Length = 32)]
	public byte[] rw_3pro_def
	{
		get { return this.GetDataBytes(thisType); }
		set { this.SetDataBytes(thisType, value); }
	}

	/// Mobile key
	[SdkProperty(Offset = 0x0060, DataType = SDKV9TablePropertyTypes.CHAR, Length = 32)]
	public byte[] card_mobile
	{
		// card_mobile ends at 0x7F, and the next slot, v9_key_cur, starts at 0xC0, leaving 64
		// bytes between them unmapped.
		get { return this.GetDataBytes(thisType); }
		set { this.SetDataBytes(thisType, value); }
	}

	/// Access key in current slot
	[SdkProperty(Offset = 0x00C0, DataType = SDKV9TablePropertyTypes.CHAR, Length = 32)]
	public byte[] v9_key_cur
	{
		get { return this.GetDataBytes(thisType); }
		set { this.SetDataBytes(thisType, value); }
	}

	/// Access key in old slot
	[SdkProperty(Offset = 0x00E0, DataType = SDKV9TablePropertyTypes.CHAR, Length = 32)]
	public byte[] v9_key_old
	{
		get { return this.GetDataBytes(thisType); }
		set { this.SetDataBytes(thisType, value); }
	}

	/// Access key in default slot
	[SdkProperty(Offset = 0x0100, DataType = SDKV9TablePropertyTypes.CHAR, Length = 32)]
	public byte[] v9_key_def
	{
		get { return this.GetDataBytes(thisType); }
		set { this.SetDataBytes(thisType, value); }
	}

	/// Third-party key 
	[SdkProperty(Offset = 0x0140, DataType = SDKV9TablePropertyTypes.CHAR, Length = 16)]
	public byte[] thirdparty_key
	{
		get { return this.GetDataBytes(thisType); }
		set { this.SetDataBytes(thisType, value); }
	}

	/// Table checksum
	[SdkProperty(Offset = 0x0150, DataType = SDKV9TablePropertyTypes.UINT16)]
	public UInt16 bcc
	{
		get { return this.GetUInt16(thisType); }
		set { this.SetUInt16(thisType, value); }
	}

	public UInt32 End
	{
		get { return this.GetUInt32(thisType); }
		set { this.SetUInt32(thisType, value); }
	}
}
