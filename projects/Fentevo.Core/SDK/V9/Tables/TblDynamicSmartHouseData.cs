/*
 * Exposes one 32-byte record of the dynamic-data table as read-only typed properties: inputs,
 * outputs, sensor readings, alarm and fire states, and status flags. Each property pairs an
 * SdkProperty attribute with a getter. The attribute gives the byte offset, the data type and, for
 * single bits, a bit position or mask. The getter passes only the cached class type and the
 * property's own name to an inherited reader, so that name string is its only link to the layout.
 * Whole words and bytes are exposed next to per-bit or masked views of the same bytes, such as
 * AlarmStatus at offset 6 with its bit-7, bit-6 and low-nibble views.
 */
using System;
using System.Reflection;

namespace Fentevo.SDK.V9.Tables
{
    /// <summary>
    /// Binds the class to the dynamic-data table id. The alarm-status and slave-status layouts
    /// carry the same id with record sizes 6 and 16, so the id alone does not tell which of the
    /// three layouts a block of bytes follows.
    /// </summary>
    [SdkTable(Table = SDKV9Table.TblDynamicData)]
    public class TblDynamicSmartHouseData : SdkTableBase, ISDKTable
    {
        /// <summary>
        /// Count of slave devices given with this layout. It is public, static and not readonly, so
        /// one assignment changes it for every caller. The slave-status layout keeps its own
        /// separate value of 10.
        /// </summary>
        public static int MAX_SLAVE_DEVICES = 15;
        /// <summary>
        /// Holds the same table id as the attribute and the Table override, and all three must
        /// agree, since each states the table this layout belongs to.
        /// </summary>
        const SDKV9Table table = SDKV9Table.TblDynamicData;
        /// <summary>
        /// Filled once by the static constructor and handed to every getter, together with the
        /// property name, as the only information about which class's attributes describe the
        /// bytes.
        /// </summary>
        static Type thisType;
        /// <summary>
        /// Returns the same id as the const and the attribute, so code holding the base type can
        /// learn the record's table without reading attributes.
        /// </summary>
        public override SDKV9Table Table { get { return SDKV9Table.TblDynamicData; } }
        /// <summary>
        /// Only layout fields are set here. The class has no setters, so every property reads
        /// whatever record bytes the base class holds.
        /// </summary>
        public TblDynamicSmartHouseData()
        {
            // Set to 32, equal to the record size. Neither the alarm-status nor the slave-status
            // layout assigns this field, so they keep the base class value.
            initialTableOffset = 32;

            // Each record spans 32 bytes. The last mapped field is the one-byte level at offset
            // 28. Bytes 19, 21, 24 to 27 and 29 to 31 lie inside the record with no property, and
            // offset 10 is reached only through two bit flags.
            recordSize  = 32;
            // Marks the table as a run of records of this layout, as in the slave-status layout
            // and unlike the single alarm-status record.
            hasManyRecords = true;
        }

        /// <summary>
        /// Runs once, before the first instance is created or any static member is used, so
        /// thisType is set before any getter can run.
        /// </summary>
        static TblDynamicSmartHouseData()
        {
            // Inside a static constructor the current method's declaring type is this class
            // itself, so the result equals typeof(TblDynamicSmartHouseData).
            TblDynamicSmartHouseData.thisType = MethodBase.GetCurrentMethod().DeclaringType;
        }
        /// <summary>
        /// Inputs
        /// 
        /// Current input and Output state
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 Inputs { get { return this.GetUInt16(TblDynamicSmartHouseData.thisType, "Inputs"); } }

        /// <summary>
        /// Bit 0 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 0)]
        public bool Input_1 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_1"); } }

        /// <summary>
        /// Bit 1 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 1)]
        public bool Input_2 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_2"); } }

        /// <summary>
        /// Bit 2 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 2)]
        public bool Input_3 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_3"); } }

        /// <summary>
        /// Bit 3 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 3)]
        public bool Input_4 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_4"); } }

        /// <summary>
        /// Bit 4 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 4)]
        public bool Input_5 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_5"); } }

        /// <summary>
        /// Bit 5 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 5)]
        public bool Input_6 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_6"); } }

        /// <summary>
        /// Bit 6 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 6)]
        public bool Input_7 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_7"); } }

        /// <summary>
        /// Bit 7 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 7)]
        public bool Input_8 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_8"); } }

        /// <summary>
        /// Bit 8 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 8)]
        public bool Input_9 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_9"); } }

        /// <summary>
        /// Bit 9 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 9)]
        public bool Input_10 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_10"); } }

        /// <summary>
        /// Bit 10 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 10)]
        public bool Input_11 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_11"); } }

        /// <summary>
        /// Bit 11 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 11)]
        public bool Input_12 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_12"); } }

        /// <summary>
        /// Bit 12 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 12)]
        public bool Input_13 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_13"); } }

        /// <summary>
        /// Bit 13 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 13)]
        public bool Input_14 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_14"); } }

        /// <summary>
        /// Bit 14 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 14)]
        public bool Input_15 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_15"); } }

        /// <summary>
        /// Bit 15 -set
        /// </summary>
        [SdkProperty(Offset = 0, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 15)]
        public bool Input_16 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Input_16"); } }

        /// <summary>
        /// Whole output word at bytes 2 and 3, with Output_1 to Output_16 declared as bits 0 to 15
        /// of the same word. A value of 0x0005 has bits 0 and 2 set, the bits declared for Output_1
        /// and Output_3. Inputs at offset 0 uses the same pattern.
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 Outputs { get { return this.GetUInt16(TblDynamicSmartHouseData.thisType, "Outputs"); } }

        /// <summary>
        /// Bit 0 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 0)]
        public bool Output_1 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_1"); } }

        /// <summary>
        /// Bit 1 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 1)]
        public bool Output_2 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_2"); } }

        /// <summary>
        /// Bit 2 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 2)]
        public bool Output_3 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_3"); } }

        /// <summary>
        /// Bit 3 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 3)]
        public bool Output_4 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_4"); } }

        /// <summary>
        /// Bit 4 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 4)]
        public bool Output_5 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_5"); } }

        /// <summary>
        /// Bit 5 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 5)]
        public bool Output_6 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_6"); } }

        /// <summary>
        /// Bit 6 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 6)]
        public bool Output_7 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_7"); } }

        /// <summary>
        /// Bit 7 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 7)]
        public bool Output_8 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_8"); } }

        /// <summary>
        /// Bit 8 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 8)]
        public bool Output_9 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_9"); } }

        /// <summary>
        /// Bit 9 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 9)]
        public bool Output_10 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_10"); } }

        /// <summary>
        /// Bit 10 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 10)]
        public bool Output_11 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_11"); } }

        /// <summary>
        /// Bit 11 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 11)]
        public bool Output_12 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_12"); } }

        /// <summary>
        /// Bit 12 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 12)]
        public bool Output_13 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_13"); } }

        /// <summary>
        /// Bit 13 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 13)]
        public bool Output_14 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_14"); } }

        /// <summary>
        /// Bit 14 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 14)]
        public bool Output_15 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_15"); } }

        /// <summary>
        /// Bit 15 -set
        /// </summary>
        [SdkProperty(Offset = 2, DataType = SDKV9TablePropertyTypes.Bit, BitShift = 15)]
        public bool Output_16 { get { return this.GetUInt16Flag(TblDynamicSmartHouseData.thisType, "Output_16"); } }

        /// <summary>
        /// TempMeasured
        /// 
        /// Raw temperature value read by sensor
        /// </summary>
        [SdkProperty(Offset = 4, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 TempMeasured { get { return this.GetUInt16(TblDynamicSmartHouseData.thisType, "TempMeasured"); } }

        /// <summary>
        /// AlarmStatus
        /// 
        /// States of alarm and alarm counter
        /// </summary>
        [SdkProperty(Offset = 6, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte AlarmStatus { get { return this.GetByte(TblDynamicSmartHouseData.thisType, "AlarmStatus"); } }

        /// <summary>
        /// Bit 7 -set
        /// </summary>
        [SdkProperty(Offset = 6, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 7)]
        public bool AlarmStatus_Triggered { get { return this.GetByteFlag(TblDynamicSmartHouseData.thisType, "AlarmStatus_Triggered"); } }

        /// <summary>
        /// Bit 6 -set
        /// </summary>
        [SdkProperty(Offset = 6, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 6)]
        public bool AlarmStatus_Armed { get { return this.GetByteFlag(TblDynamicSmartHouseData.thisType, "AlarmStatus_Armed"); } }

        /// <summary>
        /// AlarmStatus
        /// 
        /// States of alarm and alarm counter
        /// </summary>
        [SdkProperty(Offset = 6, DataType = SDKV9TablePropertyTypes.Byte, Mask = 0x0F)]
        public byte AlarmStatus_TriggeredInput { get { return this.GetByte(TblDynamicSmartHouseData.thisType, "AlarmStatus_TriggeredInput"); } }

        /// <summary>
        /// FireStatus
        /// 
        /// States of fire alarm and alarm counter
        /// </summary>
        [SdkProperty(Offset = 7, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte FireStatus { get { return this.GetByte(TblDynamicSmartHouseData.thisType, "FireStatus"); } }

        /// <summary>
        /// Bit 7 -set
        /// </summary>
        [SdkProperty(Offset = 7, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 7)]
        public bool FireAlarmStatus_Triggered { get { return this.GetByteFlag(TblDynamicSmartHouseData.thisType, "FireAlarmStatus_Triggered"); } }

        /// <summary>
        /// Bit 6 -set
        /// </summary>
        [SdkProperty(Offset = 7, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 6)]
        public bool FireAlarmStatus_Armed { get { return this.GetByteFlag(TblDynamicSmartHouseData.thisType, "FireAlarmStatus_Armed"); } }

        /// <summary>
        /// FireStatus
        /// 
        /// States of fire alarm and alarm counter
        /// </summary>
        [SdkProperty(Offset = 7, DataType = SDKV9TablePropertyTypes.Byte, Mask = 0x0F)]
        public byte FireAlarmStatus_TriggeredInput { get { return this.GetByte(TblDynamicSmartHouseData.thisType, "FireAlarmStatus_TriggeredInput"); } }

        /// <summary>
        /// Humidity
        /// 
        /// Raw humidity value read by sensor
        /// </summary>
        [SdkProperty(Offset = 8, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte Humidity { get { return this.GetByte(TblDynamicSmartHouseData.thisType, "Humidity"); } }

        /// <summary>
        /// One byte at offset 9, so the value runs from 0 to 255. The byte after it, offset 10, has
        /// no whole-byte property, only the thermostat and party-mode bit views.
        /// </summary>
        [SdkProperty(Offset = 9, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte Address { get { return this.GetByte(TblDynamicSmartHouseData.thisType, "Address"); } }

        /// <summary>
        /// Single byte at offset 11, between the offset-10 byte that carries the party-mode bit and
        /// the pressure word. As a byte its range is 0 to 255.
        /// </summary>
        [SdkProperty(Offset = 11, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte PartyTimeLeft { get { return this.GetByte(TblDynamicSmartHouseData.thisType, "PartyTimeLeft"); } }

        /// <summary>
        /// Two-byte value at offsets 12 and 13, returned raw with no scaling applied here.
        /// </summary>
        [SdkProperty(Offset = 12, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 Pressure { get { return this.GetUInt16(TblDynamicSmartHouseData.thisType, "Pressure"); } }

        /// <summary>
        /// Single byte at offset 14, directly ahead of the flag byte.
        /// </summary>
        [SdkProperty(Offset = 14, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte CtrType { get { return this.GetByte(TblDynamicSmartHouseData.thisType, "CtrType"); } }

        /// <summary>
        /// Whole flag byte at offset 15, spelled with a different case from the Flags_ bit views
        /// below. Bits 0 to 3 and 7 have views; bits 4 to 6 have none. A value of 0x81 has bits 0
        /// and 7 set, the bits declared for Flags_Refresh and Flags_CommActive.
        /// Flags_ThermostatActive and Flags_PartyMode do not read this byte: they take bits 7 and 5
        /// of offset 10.
        /// </summary>
        [SdkProperty(Offset = 15, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte FLags { get { return this.GetByte(TblDynamicSmartHouseData.thisType, "FLags"); } }

        /// <summary>
        /// Bit 0 -set
        /// </summary>
        [SdkProperty(Offset = 15, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 0)]
        public bool Flags_Refresh { get { return this.GetByteFlag(TblDynamicSmartHouseData.thisType, "Flags_Refresh"); } }

        /// <summary>
        /// Bit 1 -set
        /// </summary>
        [SdkProperty(Offset = 15, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 1)]
        public bool Flags_TxOn { get { return this.GetByteFlag(TblDynamicSmartHouseData.thisType, "Flags_TxOn"); } }

        /// <summary>
        /// Bit 2 -set
        /// </summary>
        [SdkProperty(Offset = 15, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 2)]
        public bool Flags_CBus { get { return this.GetByteFlag(TblDynamicSmartHouseData.thisType, "Flags_CBus"); } }

        /// <summary>
        /// Bit 3 -set
        /// </summary>
        [SdkProperty(Offset = 15, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 3)]
        public bool Flags_XBus { get { return this.GetByteFlag(TblDynamicSmartHouseData.thisType, "Flags_XBus"); } }

        /// <summary>
        /// Bit 7 -set
        /// </summary>
        [SdkProperty(Offset = 10, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 7)]
        public bool Flags_ThermostatActive { get { return this.GetByteFlag(TblDynamicSmartHouseData.thisType, "Flags_ThermostatActive"); } }

        /// <summary>
        /// Bit 5 -set
        /// </summary>
        [SdkProperty(Offset = 10, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 5)]
        public bool Flags_PartyMode { get { return this.GetByteFlag(TblDynamicSmartHouseData.thisType, "Flags_PartyMode"); } }

        /// <summary>
        /// Bit 7 -set
        /// </summary>
        [SdkProperty(Offset = 15, DataType = SDKV9TablePropertyTypes.BitByte, BitShift = 7)]
        public bool Flags_CommActive { get { return this.GetByteFlag(TblDynamicSmartHouseData.thisType, "Flags_CommActive"); } }

        /// <summary>
        /// Two-byte value at offsets 16 and 17, returned raw like TempMeasured at offset 4. The
        /// light byte follows at 18.
        /// </summary>
        [SdkProperty(Offset = 16, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 TempTemperatureSet { get { return this.GetUInt16(TblDynamicSmartHouseData.thisType, "TempTemperatureSet"); } }

        /// <summary>
        /// LightMeasured
        /// 
        /// Raw light value read by sensor
        /// </summary>
        [SdkProperty(Offset = 18, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte LightMeasured { get { return this.GetByte(TblDynamicSmartHouseData.thisType, "LightMeasured"); } }

        /// <summary>
        /// Single byte at offset 20. Offsets 19 and 21 have no property, and the next field,
        /// PowerLoad, starts at 22.
        /// </summary>
        [SdkProperty(Offset = 20, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte Routine { get { return this.GetByte(TblDynamicSmartHouseData.thisType, "Routine"); } }

        /// <summary>
        /// PowerLoad
        /// 
        /// Power load level in mAh
        /// </summary>
        [SdkProperty(Offset = 22, DataType = SDKV9TablePropertyTypes.UInt16)]
        public UInt16 PowerLoad { get { return this.GetUInt16(TblDynamicSmartHouseData.thisType, "PowerLoad"); } }

        /// <summary>
        /// LevelMeasured
        /// 
        /// Water/fuel level measured in 0-100%
        /// </summary>
        [SdkProperty(Offset = 28, DataType = SDKV9TablePropertyTypes.Byte)]
        public byte LevelMeasured { get { return this.GetByte(TblDynamicSmartHouseData.thisType, "LevelMeasured"); } }
    }
}
