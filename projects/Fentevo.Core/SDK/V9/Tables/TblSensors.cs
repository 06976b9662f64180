/*
 * Declares only the layout of the sensors table and no typed properties: records of 0xB40 bytes
 * (2880), more than one of them, and a first record at byte 3072 (0xC00).
 */
using System;

namespace Fentevo.SDK.V9.Tables;

/// <summary>
/// Sensors table
/// </summary>
[SdkTable(Table = SDKV9Table.SENSORS)]
public class TblSensors : SdkTableBase, ISDKTable
{
	private const int _recordSize = 0xB40;
	private const SDKV9Table table = SDKV9Table.SENSORS;
	private static readonly Type thisType;

	public static int TableRecordSize() => _recordSize;

	/// <inheritdoc/>
	public override SDKV9Table Table => SDKV9Table.SENSORS;

	/// <summary>
	/// Constructor
	/// </summary>
	public TblSensors() : base()
	{
		// 3072 is 0xC00, 192 bytes more than one 2880-byte record.
		initialTableOffset = 3072;
		recordSize = _recordSize;
		this.hasManyRecords = true;
	}

	static TblSensors()
	{
		thisType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
	}
}
