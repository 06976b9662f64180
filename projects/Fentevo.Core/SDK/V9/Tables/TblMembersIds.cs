/*
 * Maps a 16-byte member ID record: a 32-bit Link in bytes 0 to 3, an 8-byte Id in bytes 4 to 11,
 * and an IdType byte at offset 12, leaving bytes 13 to 15 without a property. Each accessor passes
 * thisType so the SdkTableBase helpers act on the span named by its SdkProperty attribute.
 */
using System;
using System.Collections.Generic;

namespace Fentevo.SDK.V9.Tables;

/// <summary>
/// Member IDs table
/// Each ID is 8-byte length
/// </summary>
[SdkTable(Table = SDKV9Table.MEMBERS_IDS)]
public class TblMembersIds : SdkTableBase, ISDKTable
{
    static Dictionary<string, SdkPropertyAttribute> tableInfo;
    private const int _recordSize = 0x10;
    private const SDKV9Table table = SDKV9Table.MEMBERS_IDS;
    private static readonly Type thisType;

	public static int TableRecordSize() => _recordSize;

	/// <inheritdoc/>
	public override SDKV9Table Table => SDKV9Table.MEMBERS_IDS;

    /// <summary>
    /// Constructor
    /// </summary>
    public TblMembersIds() : base()
    {
        recordSize = _recordSize;
    }

    static TblMembersIds()
    {
        thisType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
    }

    /// <summary>
    /// Same offset and width as Link in the members and member-names tables.
    /// </summary>
    [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.UINT32)]
    public UInt32 Link
    {
        get { return this.GetUInt32(thisType); }
        set { this.SetUInt32(thisType, value); }
    }

    /// <summary>
    /// ID number
    /// </summary>
    [SdkProperty(Offset = 4, Length = 8, DataType = SDKV9TablePropertyTypes.CHAR)]
    public byte[] Id
    {
        // Returns the 8 bytes as an array rather than a number; Length = 8 on the attribute fixes
        // the span.
        get { return this.GetDataBytes(thisType); }
        set { this.SetDataBytes(thisType, value); }
    }

    /// <summary>
    /// Id type
    /// </summary>

    [SdkProperty(Offset = 12, DataType = SDKV9TablePropertyTypes.BYTE)]
    public byte IdType
    {
        get { return this.GetByte(thisType); }
        set { this.SetByte(thisType, value); }
    }
}
