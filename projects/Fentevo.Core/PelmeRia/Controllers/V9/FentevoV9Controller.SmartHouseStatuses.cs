/*
 * Reads the dynamic smart-house table from device memory in one block sized for the maximum number
 * of slave devices, then walks its records and turns each into a SmartHouseDeviceStatus. The loop
 * ends at a record whose address is out of range or repeats the previous one and whose routine
 * value is not positive. Each address is remembered so the next record can be compared with it.
 * Temperature and light come in tenths and are divided by ten. Dispose does nothing but call Log.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

using Fentevo.SDK.V9;
using Fentevo.SDK.V9.Tables;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Models;

using System.Text.Json;

namespace PelmeRia.Controllers.V9
{
    public partial class FentevoV9Controller : FentevoControllerBase, IFentevoController, IDisposable
    {
        /// <summary>
        /// One logger shared by all controller instances, since the field is static.
        /// </summary>
        private static IMessageLog Logger = MessageLogFactory.GetMessageLogger(typeof(FentevoV9Controller), "");
        private static byte STRUCT_TYPE_NORMAL = 0;
        private static byte STRUCT_TYPE_KEY_MANAGER = 1;
        private static byte STRUCT_TYPE_IO_MODULE = 2;

        public List<SmartHouseDeviceStatus> GetSmartHouseStatuses()
        {
            Log(Message.SMARTBUTTONRECEIVEDEVENTINFO, "IN", "GetSmartHouseStatuses", DeviceId);

            var answer = new List<SmartHouseDeviceStatus>();

            var tableDynamicSmartHouseData = new TblDynamicSmartHouseData();
            // The whole table is read at once: record size times the device limit. For example,
            // 40-byte records and 32 devices would give 1280 bytes.
            var bufferSize = tableDynamicSmartHouseData.GetRecordSize() * TblDynamicSmartHouseData.MAX_SLAVE_DEVICES;
            // The read starts at the table's initial offset, so the buffer holds the records from
            // the first one onward.
            var buffer = MemoryRead(SDKV9Table.TblDynamicSmartHouseData, tableDynamicSmartHouseData.GetInitialTableOffset(), bufferSize);
            // After loading, the table object exposes the fields of its current record, and
            // NextRecord moves it forward.
            tableDynamicSmartHouseData.LoadData(buffer);

            // Starts at 0, which is already outside the valid range, so this start value never
            // matches a valid first address.
            var previousAddress = 0;
            // There is no record count bound here; the loop ends only through the break below.
            while (true)
            {
                // A valid address is 1 to 255 and differs from the previous record's. Both
                // conditions must hold to stop: an address of 0 with Routine 3 does not break, and
                // that record is still added with ControllerAddress 0.
                if (tableDynamicSmartHouseData.Address <= 0 || tableDynamicSmartHouseData.Address > 255 || tableDynamicSmartHouseData.Address == previousAddress)
                {
                    if (tableDynamicSmartHouseData.Routine <= 0)
                    {
                        break;
                    }
                }

                // TempMeasured is in tenths of a degree, so 215 becomes 21.5; the rounding keeps
                // one decimal.
                var temperatureMeasured = Math.Round((double)tableDynamicSmartHouseData.TempMeasured / 10.0, 1);
                // Light is also stored in tenths but is not rounded, so 1234 becomes 123.4.
                var lightMeasured = (double)tableDynamicSmartHouseData.LightMeasured / 10.0;
                // Humidity is not scaled, only rounded to one decimal.
                var humidity = Math.Round((double)tableDynamicSmartHouseData.Humidity, 1);

                // Every record is marked as read successfully, and the controller and line ids are
                // fixed at 0; only the address identifies the device.
                var ssStatus = new SmartHouseDeviceStatus()
                {
                    StatusesReadSuccessful = true,
                    ControllerId = 0,
                    CommunicationLineId = 0,
                    ControllerAddress = tableDynamicSmartHouseData.Address,
                    ControllerType = tableDynamicSmartHouseData.CtrType,
                    IsDeviceActive = tableDynamicSmartHouseData.Flags_CommActive,

                    AlarmArmed = tableDynamicSmartHouseData.AlarmStatus_Armed,
                    FireAlarmArmed = tableDynamicSmartHouseData.FireAlarmStatus_Armed,

                    Inputs = tableDynamicSmartHouseData.Inputs,
                    Input1Active = tableDynamicSmartHouseData.Input_1,
                    Input2Active = tableDynamicSmartHouseData.Input_2,
                    Input3Active = tableDynamicSmartHouseData.Input_3,
                    Input4Active = tableDynamicSmartHouseData.Input_4,
                    Input5Active = tableDynamicSmartHouseData.Input_5,
                    Input6Active = tableDynamicSmartHouseData.Input_6,
                    Input7Active = tableDynamicSmartHouseData.Input_7,
                    Input8Active = tableDynamicSmartHouseData.Input_8,
                    Input9Active = tableDynamicSmartHouseData.Input_9,
                    Input10Active = tableDynamicSmartHouseData.Input_10,
                    Input11Active = tableDynamicSmartHouseData.Input_11,
                    Input12Active = tableDynamicSmartHouseData.Input_12,
                    Input13Active = tableDynamicSmartHouseData.Input_13,
                    Input14Active = tableDynamicSmartHouseData.Input_14,
                    Input15Active = tableDynamicSmartHouseData.Input_15,
                    Input16Active = tableDynamicSmartHouseData.Input_16,

                    Outputs = tableDynamicSmartHouseData.Outputs,
                    Output1Active = tableDynamicSmartHouseData.Output_1,
                    Output2Active = tableDynamicSmartHouseData.Output_2,
                    Output3Active = tableDynamicSmartHouseData.Output_3,
                    Output4Active = tableDynamicSmartHouseData.Output_4,
                    Output5Active = tableDynamicSmartHouseData.Output_5,
                    Output6Active = tableDynamicSmartHouseData.Output_6,
                    Output7Active = tableDynamicSmartHouseData.Output_7,
                    Output8Active = tableDynamicSmartHouseData.Output_8,
                    Output9Active = tableDynamicSmartHouseData.Output_9,
                    Output10Active = tableDynamicSmartHouseData.Output_10,
                    Output11Active = tableDynamicSmartHouseData.Output_11,
                    Output12Active = tableDynamicSmartHouseData.Output_12,
                    Output13Active = tableDynamicSmartHouseData.Output_13,
                    Output14Active = tableDynamicSmartHouseData.Output_14,
                    Output15Active = tableDynamicSmartHouseData.Output_15,
                    Output16Active = tableDynamicSmartHouseData.Output_16,

                    TemperatureMeasured = temperatureMeasured,
                    Humidity = humidity,
                    AlarmActive = false, //set below
                    FireActive = false, //set below
                    ThermostatActive = tableDynamicSmartHouseData.Flags_ThermostatActive,
                    PartyMode = tableDynamicSmartHouseData.Flags_PartyMode,
                    PartyTimeLeft = (int)tableDynamicSmartHouseData.PartyTimeLeft,
                    TemperatureSet = (double)tableDynamicSmartHouseData.TempTemperatureSet,

                    AlarmStatusTriggeredInput = (int)tableDynamicSmartHouseData.AlarmStatus_TriggeredInput,
                    FireAlarmStatusTriggeredInput = (int)tableDynamicSmartHouseData.FireAlarmStatus_TriggeredInput,
                    ActiveRoutine = (int)tableDynamicSmartHouseData.Routine,
                    PowerLoad = (double)tableDynamicSmartHouseData.PowerLoad,
                    LightMeasured = lightMeasured,
                    LevelMeasured = (double)tableDynamicSmartHouseData.LevelMeasured,
                };

                // AlarmActive starts false in the initializer and is raised here only when the
                // alarm is triggered.
                if (tableDynamicSmartHouseData.AlarmStatus_Triggered)
                {
                    ssStatus.AlarmActive = true;
                }

                // FireActive follows the same pattern with the fire alarm's triggered flag.
                if (tableDynamicSmartHouseData.FireAlarmStatus_Triggered)
                {
                    ssStatus.FireActive = true;
                }

                answer.Add(ssStatus);
                // The address is saved so a repeated address on the next record can end the loop.
                previousAddress = tableDynamicSmartHouseData.Address;
                // Moves the table to the following record for the next pass.
                tableDynamicSmartHouseData.NextRecord();
            }

            // Runs only after the loop has left through its break.
            Log(Message.SMARTBUTTONRECEIVEDEVENTINFO, "Got statuses", "GetSmartHouseStatuses", DeviceId);
            return answer;
        }

        /// <summary>
        /// Releases nothing; it only logs the call with the device id.
        /// </summary>
        public void Dispose()
        {
            Log(Message.SMARTBUTTONRECEIVEDEVENTINFO, "IN ", "Dispose", DeviceId);
        }
    }
}
