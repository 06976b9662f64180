/*
 * Maps a 12-byte routine record onto five UInt16 fields at even offsets 0 to 8 and one byte at
 * offset 10. All access is routed through SdkTableBase using the type captured in thisType. Byte
 * 11 has no property.
 */
using System;

namespace Fentevo.SDK.V9.Tables
{
  [SdkTableAttribute(Table = SDKV9Table.TblRouine)]
  public  class TblRoutine : SdkTableBase, ISDKTable
  {
    private const SDKV9Table table = SDKV9Table.TblRouine;
    override public SDKV9Table Table { get { return table; } }

    static readonly System.Type thisType;

    static TblRoutine()
    {
      thisType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
    }


    public TblRoutine()
    {
      recordSize = 12;
    }
    /// <summary>
    /// Chains to the parameterless constructor first, so recordSize is 12 before LoadData reads
    /// _data from offset 0.
    /// </summary>
    public TblRoutine(byte[] _data)
        : this()
    {
      LoadData(_data, 0);
    }


    /// <summary>
    /// The name string given with thisType must stay equal to the property name when either is
    /// renamed.
    /// </summary>
    [SdkPropertyAttribute(Offset = 0, DataType = SDKV9TablePropertyTypes.UInt16)]
		public UInt16 Routine
		{
			get { return GetUInt16(thisType, "Routine"); }
			set { SetUInt16(thisType, value, "Routine"); }
		}


		[SdkPropertyAttribute(Offset = 2, DataType = SDKV9TablePropertyTypes.UInt16)]
		public UInt16 Macro
		{
			get { return GetUInt16( thisType, "Macro"); }
			set { SetUInt16( thisType,value, "Macro"); }
		}


		[SdkPropertyAttribute(Offset = 4, DataType = SDKV9TablePropertyTypes.UInt16)]
		public UInt16 Delay
		{
			get { return GetUInt16( thisType, "Delay"); }
			set { SetUInt16( thisType,value, "Delay"); }
		}

		[SdkPropertyAttribute(Offset = 6, DataType = SDKV9TablePropertyTypes.UInt16)]
		public UInt16 Time
		{
			get { return GetUInt16( thisType, "Time"); }
			set { SetUInt16( thisType,value, "Time"); }
		}

		[SdkPropertyAttribute(Offset = 8, DataType = SDKV9TablePropertyTypes.UInt16)]
		public UInt16 RoutineToExecute
		{
			get { return GetUInt16( thisType, "RoutineToExecute"); }
			set { SetUInt16( thisType,value, "RoutineToExecute"); }
		}

		[SdkPropertyAttribute(Offset = 10, DataType = SDKV9TablePropertyTypes.UInt8)]
		public byte P
		{
			get { return GetByte( thisType, "P"); }
			set { SetByte( thisType,value, "P"); }
		}
   

  }
}
