/*
 * Maps a 16-byte member record: a 32-bit Link in bytes 0 to 3, a 16-bit group number G in bytes 4
 * and 5, and a Type byte at offset 6. Bytes 7 to 15 have no property, so nothing here reads or
 * writes them. Accessors pass thisType to the SdkTableBase helpers, which act on the bytes named
 * by each property's attribute.
 */
using System;
using System.Collections.Generic;

namespace Fentevo.SDK.V9.Tables;

/// <summary>
/// Members table
/// </summary>
[SdkTable(Table = SDKV9Table.MEMBERS)]
public class TblMembers : SdkTableBase, ISDKTable
{
	/// <summary>
	/// Table schema
	/// </summary>
	static Dictionary<string, SdkPropertyAttribute> tableInfo;

	private const int _recordSize = 0x10;
	private const SDKV9Table table = SDKV9Table.MEMBERS;
	private static readonly Type thisType;

	public static int TableRecordSize() => _recordSize;

	/// <inheritdoc/>
	public override SDKV9Table Table => SDKV9Table.MEMBERS;

	/// <summary>
	/// Constructor
	/// </summary>
	public TblMembers() : base()
	{
		// The record length is the only layout value set here; the other record settings come from
		// the base constructor.
		recordSize = _recordSize;
	}

	static TblMembers()
	{
		thisType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
	}

	[SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.UINT32)]
	public UInt32 Link
	{
		get { return this.GetUInt32(thisType); }
		set { this.SetUInt32(thisType, value); }
	}

	/// <summary>
	/// Member's Group
	/// </summary>
	[SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.UINT16)]
	public UInt16 G
	{
		get { return this.GetUInt16(thisType); }
		set { this.SetUInt16(thisType, value); }
	}

	[SdkProperty(Offset = 6, DataType = SDKV9TablePropertyTypes.BYTE)]
	public byte Type
	{
		get { return this.GetByte(thisType); }
		set { this.SetByte(thisType, value); }
	}
}
