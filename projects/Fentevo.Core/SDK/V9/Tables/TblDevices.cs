/*
 * Maps one 16-byte device record onto typed properties. Each property's SdkProperty attribute
 * gives its offset, width and kind, and its getter and setter pass the shared thisType to helpers
 * inherited from SdkTableBase. Some properties cover the same bytes. Fl and the B0 to B3 flags
 * view one 16-bit word, and P views the same nine bytes as Pb0 to Pb8, so a write through one view
 * is seen through the others. The byte-array constructor fills the record from index 0 of the
 * given array.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Fentevo.SDK.V9.Tables;

/// <summary>
/// Devices table
/// </summary>
[SdkTable(Table = SDKV9Table.DEVICES)]
public class TblDevices : SdkTableBase, ISDKTable
{
	/// <summary>
	/// Sixteen bytes per record, matching the mapped layout of offsets 0 to 15 with F as the last
	/// byte.
	/// </summary>
	private const int _recordSize = 16;
	private const SDKV9Table table = SDKV9Table.DEVICES;
	/// <summary>
	/// Resolved once in the static constructor; every accessor passes it so the base helpers work
	/// against this class's layout.
	/// </summary>
	private static readonly Type thisType;
	static TblDevices()
	{
		// GetCurrentMethod inside the static constructor has TblDevices as its declaring type, so
		// this holds the same value as typeof(TblDevices).
		thisType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
	}

	/// <summary>
	/// Static, so callers can size buffers or step through records without creating an instance.
	/// </summary>
	public static int TableRecordSize() => _recordSize;

	/// <inheritdoc/>
	public override SDKV9Table Table => SDKV9Table.DEVICES;

	/// <summary>
	/// Constructor
	/// </summary>
	public TblDevices() : base()
	{
		recordSize = _recordSize;
		// The first record starts one record length in, at byte 16, rather than at byte 0.
		initialTableOffset = _recordSize;
	}
	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="_data">First 16 bytes of byte array are used</param>
	public TblDevices(byte[] _data) : this()
	{
		// Reads from index 0 of the array, so the array is expected to start with the record and
		// hold at least 16 bytes.
		LoadData(_data, 0);
	}

	[SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte Addr
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	[SdkProperty(Offset = 1, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte Ctr
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	[SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte DeviceGroup
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	[SdkProperty(Offset = 3, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte Type
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	/// <summary>
	/// Fl covers bytes 4 and 5, the same two bytes as the B0 to B3 flags below. Writing Fl replaces
	/// all four flags at once, and setting a flag changes Fl.
	/// </summary>
	[SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16)]
	public UInt16 Fl
	{
		get { return this.GetUInt16(thisType); }
		set { this.SetUInt16(thisType, value); }
	}

	/// <summary>
	/// BitShift picks the bit inside the 16-bit word at offset 4. Only bits 0 to 3 have named
	/// properties, so the other twelve bits are reachable only through Fl.
	/// </summary>
	[SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.BIT, BitShift = 0)]
	public bool B0
	{
		get { return this.GetUInt16Flag(thisType); }
		set { this.SetUInt16Flag(thisType, value); }
	}

	[SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.BIT, BitShift = 1)]
	public bool B1
	{
		get { return this.GetUInt16Flag(thisType); }
		set { this.SetUInt16Flag(thisType, value); }
	}

	[SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.BIT, BitShift = 2)]
	public bool B2
	{
		get { return this.GetUInt16Flag(thisType); }
		set { this.SetUInt16Flag(thisType, value); }
	}

	[SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.BIT, BitShift = 3)]
	public bool B3
	{
		get { return this.GetUInt16Flag(thisType); }
		set { this.SetUInt16Flag(thisType, value); }
	}

	/// <summary>
	/// P spans offsets 6 to 14, the same nine bytes as Pb0 to Pb8, so P[0] is Pb0 and P[8] is Pb8.
	/// Either view can read or write them.
	/// </summary>
	[SdkProperty(Offset = 6, Length = 9, DataType = SDKV9TablePropertyTypes.CHAR)]
	public byte[] P
	{
		get { return this.GetDataBytes(thisType); }
		set { this.SetDataBytes(thisType, value); }
	}
	[SdkProperty(Offset = 6, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte Pb0
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	[SdkProperty(Offset = 7, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte Pb1
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	[SdkProperty(Offset = 8, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte Pb2
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	[SdkProperty(Offset = 9, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte Pb3
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	[SdkProperty(Offset = 10, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte Pb4
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	[SdkProperty(Offset = 11, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte Pb5
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	[SdkProperty(Offset = 12, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte Pb6
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	[SdkProperty(Offset = 13, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte Pb7
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	[SdkProperty(Offset = 14, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte Pb8
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}

	/// <summary>
	/// F is the last byte of the record at offset 15, immediately after the nine bytes of P.
	/// </summary>
	[SdkProperty(Offset = 15, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte F
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}
}
