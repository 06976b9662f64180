/*
 * Maps the single 6-byte alarm record of the dynamic-data table to four read-only properties: two
 * bytes at offsets 0 and 1, then two 16-bit values at 2 and 4. Each is read through the inherited
 * reader from the cached type and the property's own name.
 */
using System;
using System.Reflection;

namespace Fentevo.SDK.V9.Tables
{
    [SdkTable(Table = SDKV9Table.TblDynamicData)]
    public class TblDynamicSmartStatusAlarm : SdkTableBase, ISDKTable
    {
        const SDKV9Table table = SDKV9Table.TblDynamicData;
        static Type thisType;
        public override SDKV9Table Table { get { return SDKV9Table.TblDynamicData; } }
        public TblDynamicSmartStatusAlarm()
        {
            // Six bytes cover exactly the four fields, 1 + 1 + 2 + 2, with no gaps. hasManyRecords
            // set to false marks this as one record rather than a run.
            recordSize = 6;
            hasManyRecords = false;
        }

        static TblDynamicSmartStatusAlarm()
        {
            TblDynamicSmartStatusAlarm.thisType = MethodBase.GetCurrentMethod().DeclaringType;
        }

        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte Enabled { get { return this.GetByte(TblDynamicSmartStatusAlarm.thisType, "Enabled"); } }

        [SdkProperty(Offset = 1, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte State { get { return this.GetByte(TblDynamicSmartStatusAlarm.thisType, "State"); } }

        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 Time2Sirene { get { return this.GetUInt16(TblDynamicSmartStatusAlarm.thisType, "Time2Sirene"); } }

        [SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 Time2Leave { get { return this.GetUInt16(TblDynamicSmartStatusAlarm.thisType, "Time2Leave"); } }
    }
}
