/*
 * Maps one 48-byte member-names record: a 32-bit Link at offset 0 and a 22-byte Name at offsets 4
 * to 25, with bytes 26 to 47 left without a property. Both accessors pass thisType so the
 * SdkTableBase helpers work from this class's attributes. The table is tagged and reported as
 * SDKV9Table.READERS.
 */
using System;
using System.Collections.Generic;

namespace Fentevo.SDK.V9.Tables
{
	/// <summary>
	/// Member names table
	/// </summary>
	[SdkTable(Table = SDKV9Table.READERS)]
	public class TblMemberNames : SdkTableBase, ISDKTable
    {
        static Dictionary<string, SdkPropertyAttribute> tableInfo;

		private const int _recordSize = 0x30;
		private const SDKV9Table table = SDKV9Table.READERS;
		private static readonly Type thisType;

		public static int TableRecordSize() => _recordSize;

		/// <inheritdoc/>
		public override SDKV9Table Table => SDKV9Table.READERS;

		/// <summary>
		/// Only recordSize is set; hasManyRecords and initialTableOffset keep whatever the base
		/// constructor gives them.
		/// </summary>
		public TblMemberNames() : base()
		{
			recordSize = _recordSize;
		}

		static TblMemberNames()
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
		/// Name
		/// </summary>
		[SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.CHAR, Length = 22)]
		public byte[] Name
		{
			get { return this.GetDataBytes(thisType); }
			set { this.SetDataBytes(thisType, value); }
		}
	}
}
