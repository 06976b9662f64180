/*
 * Maps one 16-byte slave-status record of the dynamic-data table to read-only properties: input
 * and output words, a push-button byte, the slave address and four 16-bit temperature values. Each
 * is fetched by the inherited reader from the cached type and the property's own name.
 */
using System;
using System.Reflection;

namespace Fentevo.SDK.V9.Tables
{
    [SdkTable(Table = SDKV9Table.TblDynamicData)]
    public class TblDynamicSmartStatusSlave : SdkTableBase, ISDKTable
    {
        /// <summary>
        /// Kept apart from the value of 15 in the house-data layout. Both are public, writable
        /// statics, so each class holds its own count and changing one leaves the other as it is.
        /// </summary>
        public static int MAX_SLAVE_DEVICES = 10;
        const SDKV9Table table = SDKV9Table.TblDynamicData;
        static Type thisType;
        public override SDKV9Table Table { get { return SDKV9Table.TblDynamicData; } }
        public TblDynamicSmartStatusSlave()
        {
            recordSize = 16;
            hasManyRecords = true;
        }

        static TblDynamicSmartStatusSlave()
        {
            TblDynamicSmartStatusSlave.thisType = MethodBase.GetCurrentMethod().DeclaringType;
        }

        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 Inputs { get { return this.GetUInt16(thisType, "Inputs"); } }

        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 Outputs { get { return this.GetUInt16(thisType, "Outputs"); } }

        [SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte PushButton { get { return this.GetByte(thisType, "PushButton"); } }

        /// <summary>
        /// Offsets 6 and 7 have no property, so the four temperature words start at 8 and end the
        /// record at byte 15.
        /// </summary>
        [SdkProperty(Offset = 5, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte SlaveAddress { get { return this.GetByte(thisType, "SlaveAddress"); } }

        [SdkProperty(Offset = 8, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 Temperature1 { get { return this.GetUInt16(thisType, "Temperature1"); } }

        [SdkProperty(Offset = 10, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 Temperature2 { get { return this.GetUInt16(thisType, "Temperature2"); } }

        [SdkProperty(Offset = 12, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 Temperature3 { get { return this.GetUInt16(thisType, "Temperature3"); } }

        [SdkProperty(Offset = 14, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 Temperature4 { get { return this.GetUInt16(thisType, "Temperature4"); } }
    }
}
