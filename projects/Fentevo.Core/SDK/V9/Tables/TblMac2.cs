using System;
using System.Collections.Generic;

namespace Fentevo.SDK.V9.Tables;

/// <summary>
/// Mac table V2, stores network parameters
/// </summary>
[SdkTable(Table = SDKV9Table.MAC_V2)]
public class TblMac2 : SdkTableBase, ISDKTable
{
	/// <summary>
	/// Table schema
	/// </summary>
	static Dictionary<string, SdkPropertyAttribute> tableInfo;

    /// <summary>
    /// The network settings form one 128-byte (0x80) record.
    /// </summary>
    private const int _recordSize = 0x80;
    private const SDKV9Table table = SDKV9Table.MAC_V2;
    private static Type thisType;
	/// <summary>
	/// The network fields begin at 0x10, where mac is the first of them.
	/// </summary>
	private const int networkPropertiesOffset = 0x10;

	public static int TableRecordSize() => _recordSize;

	/// <inheritdoc/>
	public override SDKV9Table Table => SDKV9Table.MAC_V2;

	/// <summary>
	/// Constructor
	/// </summary>
	static TblMac2()
    {
        thisType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
    }

    /// <summary>
    /// Constructor 
    /// </summary>
    public TblMac2() : base()
    {
        recordSize = _recordSize;
        // There is only one record, so offsets are not scaled by a record index.
        hasManyRecords = false;
    }
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="_data">First 128 bytes of array are used for load tables sequentially</param>
    public TblMac2(byte[] _data) : this()
    {
        // LoadData starts at byte 0 of the array, which should hold at least 128 bytes.
        LoadData(_data, 0);
    }

	/// <summary>
	/// MAC address
	/// </summary>
	[SdkProperty(Offset = 0x10, DataType = SDKV9TablePropertyTypes.CHAR, Length = 6)]
    byte[] mac
    {
        // The six MAC bytes run from 0x10 to 0x15. Bytes 0x16 to 0x1D have no property.
        get { return this.GetDataBytes(thisType); }
        set { this.SetDataBytes(thisType, value); }
    }

	/// <summary>
	/// IP table timeout
	/// </summary>
	[SdkProperty(Offset = 0x1E, DataType = SDKV9TablePropertyTypes.UINT16)]
    ushort ip_timeout
    {
        get { return this.GetUInt16(thisType); }
        set { this.SetUInt16(thisType, value); }
    }

	/// <summary>
	/// IP in binary format
	/// </summary>
	[SdkProperty(Offset = 0x20, DataType = SDKV9TablePropertyTypes.CHAR, Length = 4)]
    byte[] ip_address
    {
        get { return this.GetDataBytes(thisType); }
        set { this.SetDataBytes(thisType, value); }
    }

	/// <summary>
	/// Subnet mask in binary format
	/// </summary>
	[SdkProperty(Offset = 0x24, DataType = SDKV9TablePropertyTypes.CHAR, Length = 4)]
    byte[] ip_netmask
    {
        get { return this.GetDataBytes(thisType); }
        set { this.SetDataBytes(thisType, value); }
    }

	/// <summary>
	/// Gateway in binary format
	/// </summary>
	[SdkProperty(Offset = 0x30, DataType = SDKV9TablePropertyTypes.CHAR, Length = 4)]
    byte[] ip_gateway
    {
        // The gateway is at 0x30, and bytes 0x28 to 0x2F have no property.
        get { return this.GetDataBytes(thisType); }
        set { this.SetDataBytes(thisType, value); }
    }

	/// <summary>
	/// PDNS in binary format
	/// </summary>
	[SdkProperty(Offset = 0x034, DataType = SDKV9TablePropertyTypes.CHAR, Length = 4)]
    byte[] ip_pdns
    {
        get { return this.GetDataBytes(thisType); }
        set { this.SetDataBytes(thisType, value); }
    }

	/// <summary>
	/// SDNS in binary format
	/// </summary>
	[SdkProperty(Offset = 0x38, DataType = SDKV9TablePropertyTypes.CHAR, Length = 4)]
    byte[] ip_sdns
    {
        get { return this.GetDataBytes(thisType); }
        set { this.SetDataBytes(thisType, value); }
    }

	/// <summary>
	/// Port 1
	/// </summary>
	[SdkProperty(Offset = 0x40, DataType = SDKV9TablePropertyTypes.UINT16)]
    ushort ip_port1
    {
        // The four ports are consecutive 2-byte values that fill 0x40 to 0x47.
        get { return this.GetUInt16(thisType); }
        set { this.SetUInt16(thisType, value); }
    }

	/// <summary>
	/// Port 2
	/// </summary>
	[SdkProperty(Offset = 0x42, DataType = SDKV9TablePropertyTypes.UINT16)]
    ushort ip_port2
    {
        get { return this.GetUInt16(thisType); }
        set { this.SetUInt16(thisType, value); }
    }

	/// <summary>
	/// Port 3
	/// </summary>
	[SdkProperty(Offset = 0x44, DataType = SDKV9TablePropertyTypes.UINT16)]
    ushort ip_port3
    {
        get { return this.GetUInt16(thisType); }
        set { this.SetUInt16(thisType, value); }
    }

	/// <summary>
	/// Port 4
	/// </summary>
	[SdkProperty(Offset = 0x46, DataType = SDKV9TablePropertyTypes.UINT16)]
    ushort ip_port4
    {
        get { return this.GetUInt16(thisType); }
        set { this.SetUInt16(thisType, value); }
    }

	/// <summary>
	/// Checksum
	/// </summary>
	[SdkProperty(Offset = _recordSize - sizeof(ushort), DataType = SDKV9TablePropertyTypes.UINT16)]
    ushort bcc { get => GetUInt16(thisType); }
}
