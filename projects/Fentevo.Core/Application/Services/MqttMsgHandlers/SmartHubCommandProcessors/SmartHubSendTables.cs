/*
 * Rebuilds the Macro2 table from the smart device controls and then pushes the tables to the
 * active controllers. The preparation step runs under the shared write lock in one transaction. It
 * deletes every stored Macro2 and SmartDeviceMacro2Id, then creates, for each control, one macro
 * plus one link row that ties the macro to that control. The macro's commands, times, and
 * parameters are chosen by control type. The command handler calls the preparation step first,
 * then starts the hardware task that sends users and tables. It reports progress at 40, 80, and
 * 100 percent and publishes Failed if any step throws.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Services.MqttMsgHandlers;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using PelmeRia;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors
{
    public class SmartHubSendTables : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubSendTables), "");

        /// <summary>
        /// Static and callable on its own. It replaces all existing macros, so macros not derived
        /// from a smart control do not survive a call.
        /// </summary>
        public static void PrepareDataForSendingTables()
        {
            using(LockManager.Locker.WriteLock())
            {
                using (var tran = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // clear all Macro2 data
                        Macro2Map.DeleteAllWhere("");
                        // Each type is cleared both through its map and through
                        // FentevoObjectCollection, and both happen before any new macro is saved.
                        FentevoObjectCollection<Macro2>.ClearAll();

                        // clear all SmartDeviceMact2Id mappings
                        SmartDeviceMacro2IdMap.DeleteAllWhere("");
                        FentevoObjectCollection<SmartDeviceMacro2Id>.ClearAll();
                        
                        // Maps a control Id to the MacroId given to its macro. A later control
                        // with the same Id overwrites the earlier entry.
                        Dictionary<int, int> insertedMacrosList = new Dictionary<int, int>();

                        // create macro for each smart control
                        List<SmartDeviceControl> allControls = SmartDeviceControlRepository.GetAll();
                        foreach (SmartDeviceControl control in allControls)
                        {
                            if (control == null)
                            {
                                continue;
                            }

                            // Every macro starts with all numeric fields at zero. Fields that a
                            // control type does not set below are therefore sent as zero.
                            SmartDeviceMacro2Id smartDeviceMacro2Id = new SmartDeviceMacro2Id
                            {
                                Id = 0,
                                Macro2Id = 0,
                                MacroType = SmartDeviceMacro2Id.SmartDeviceMacroType.SmartDevice,
                                Macro = new Macro2
                                {
                                    Id = 0,
                                    ControllerId = 0,
                                    MacroClassType = 0,
                                    IndexFlags = 0,
                                    Time = 0,
                                    Fi = 0,
                                    Ev = 0,
                                    Fo = 0,
                                    ControllerIdB = 0,
                                    MacroClassTypeB = 0,
                                    IndexFlagsB = 0,
                                    TimeB = 0,
                                    FiB = 0,
                                    EvB = 0,
                                    FoB = 0,
                                    P0 = 0,
                                    P1 = 0
                                }
                            };

                            smartDeviceMacro2Id.Macro.ControllerId = control.ControllerId;
                            smartDeviceMacro2Id.Macro.MacroClassType = MacroClassTypes.MCT_SMART_HUB;

                            List<int> inFlags = new List<int>();
                            List<int> outFlags = new List<int>();
                            // Collects the positions of set bits among the low 16 for the name.
                            // For example, IndexFlags 5 and IndexFlagsB 8 give inputs 0,2 and
                            // output 3.
                            for (int i = 0; i < 16; i++)
                            {
                                if (((control.IndexFlags >> i) & 1) == 1)
                                {
                                    inFlags.Add(i);
                                }

                                if (((control.IndexFlagsB >> i) & 1) == 1)
                                {
                                    outFlags.Add(i);   
                                }
                            }

                            // The flag words are copied whole, so any bits above 15 still reach
                            // the macro even though the name does not list them.
                            smartDeviceMacro2Id.Macro.IndexFlags = control.IndexFlags;
                            smartDeviceMacro2Id.Macro.IndexFlagsB = control.IndexFlagsB;

                            // The description is appended to whatever Name the new Macro2 starts
                            // with. In the example above it becomes " Inputs: 0,2 Outputs: 3 Type:
                            // " followed by the type name.
                            smartDeviceMacro2Id.Macro.Name += $" Inputs: {string.Join(',', inFlags)}";
                            smartDeviceMacro2Id.Macro.Name+=$" Outputs: {string.Join(',', outFlags)}";
                            smartDeviceMacro2Id.Macro.Name += $" Type: {control.Type.ToString()}";

                            

                            // Fi and Time drive the first side and FiB and TimeB the second. Types
                            // with no case here, such as T_ArmDisarmIr, keep both commands and
                            // times at zero.
                            switch (control.Type)
                            {
                                case SmartHouseControlTypes.T_Alarm:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.Arm;
                                    smartDeviceMacro2Id.Macro.Time = control.PreAlarmTime;

                                    smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.Alarm1;
                                    // Alarm and fan controls use a fixed second-side time of 10,
                                    // while other types take their times from the control's own
                                    // settings.
                                    smartDeviceMacro2Id.Macro.TimeB = 10;
                                    
                                    break;

                                case SmartHouseControlTypes.T_Fan:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.Arm;
                                    smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.Alarm1;
                                    smartDeviceMacro2Id.Macro.TimeB = 10;
                                    break;

                                case SmartHouseControlTypes.T_Shadows:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.ShadowsRaise;
                                    smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.Alarm1;
                                    smartDeviceMacro2Id.Macro.TimeB = control.ShadesTime;
                                    break;
                                case SmartHouseControlTypes.T_Light:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.ShadowsRaise;
                                    smartDeviceMacro2Id.Macro.Time = 0;
                                    smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.Alarm0;
                                    break;
                                case SmartHouseControlTypes.T_RollerLight:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.LightOn;
                                    smartDeviceMacro2Id.Macro.Time = 0;
                                    smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.LightOn;
                                    break;
                                case SmartHouseControlTypes.T_Dimmer:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.ShadowsRaise;
                                    smartDeviceMacro2Id.Macro.Time = 0;
                                    smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.Alarm0;
                                    // Dimmer, RGB dimmer, and RGB strip controls pass the dimmer
                                    // value in P0. All except T_RGB also pass the minimal dimmer
                                    // value in P1.
                                    smartDeviceMacro2Id.Macro.P0 = control.DimmerValue;
                                    smartDeviceMacro2Id.Macro.P1 = control.MinimalDimmerValue;
                                    break;
                                case SmartHouseControlTypes.T_Door:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.ShadowsRaise;
                                    smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.Alarm1;
                                    smartDeviceMacro2Id.Macro.TimeB = control.DoorOpenTime;
                                    break;
                                case SmartHouseControlTypes.T_Thermostat:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.Arm;
                                    smartDeviceMacro2Id.Macro.TimeB = control.ThermostatT1;
                                    break;

                                case SmartHouseControlTypes.T_AlarmScenario:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.Arm;
                                    smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.Disarm;
                                    break;
                                case SmartHouseControlTypes.T_RgbStripLED:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.Arm;
                                    smartDeviceMacro2Id.Macro.P0 = control.DimmerValue;
                                    smartDeviceMacro2Id.Macro.P1 = control.MinimalDimmerValue;
                                    break;
                                case SmartHouseControlTypes.T_Delay:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.ShadowsRaise;
                                    smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.Alarm1;
                                    smartDeviceMacro2Id.Macro.Time = control.SwitchDelay;
                                    smartDeviceMacro2Id.Macro.TimeB = control.ExecuteDelay;
                                    break;
                                case SmartHouseControlTypes.T_Group:
                                    smartDeviceMacro2Id.Macro.Fi = (int) SmartHouseCommands.ShadowsRaise;
                                    smartDeviceMacro2Id.Macro.Time = 0;
                                    smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.Alarm0;
                                    break;
                                case SmartHouseControlTypes.T_DimmerRgb:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.ShadowsRaise;
                                    smartDeviceMacro2Id.Macro.Time = 0;
                                    smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.Alarm0;
                                    smartDeviceMacro2Id.Macro.P0 = control.DimmerValue;
                                    smartDeviceMacro2Id.Macro.P1 = control.MinimalDimmerValue;
                                    break;
                                case SmartHouseControlTypes.T_RGB:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.ShadowsRaise;
                                    smartDeviceMacro2Id.Macro.Time = 0;
                                    smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.Alarm0;
                                    smartDeviceMacro2Id.Macro.P0 = control.DimmerValue;
                                    break;
                                case SmartHouseControlTypes.T_BistableRelay:
                                    smartDeviceMacro2Id.Macro.Fi = (int)SmartHouseCommands.ShadowsRaise;
                                    smartDeviceMacro2Id.Macro.TimeB = control.DoorOpenTime;
                                    // A normally open contactor gets Alarm0 on the second side;
                                    // every other contactor type gets Alarm1.
                                    if (control.Type == SmartHouseControlTypes.T_BistableRelay && control.ContactorType == ContactorTypes.CT_NO)
                                        smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.Alarm0;
                                    else
                                        smartDeviceMacro2Id.Macro.FiB = (int)SmartHouseCommands.Alarm1;
                                    break;
                            }

                            // Values of zero or below leave Ev at its initial zero.
                            if (control.ExecuteNotification > 0)
                            {
                                smartDeviceMacro2Id.Macro.Ev = control.ExecuteNotification;
                            }

                            // T_ArmDisarmIr is the only type whose macro has no second controller
                            // and keeps MacroClassTypeB at zero. Every other type is bound to
                            // ControllerIdB with the Smart Hub B class.
                            if (control.Type != SmartHouseControlTypes.T_ArmDisarmIr)
                            {
                                smartDeviceMacro2Id.Macro.ControllerIdB = control.ControllerIdB;
                                smartDeviceMacro2Id.Macro.MacroClassTypeB = MacroClassTypes.MCT_SMART_HUB_B;
                            }

                            // EvB is set only for a positive ExecuteControl and otherwise stays
                            // zero.
                            if (control.ExecuteControl > 0)
                            {
                                smartDeviceMacro2Id.Macro.EvB = control.ExecuteControl;
                            }

                            

                            Macro2 macro = smartDeviceMacro2Id.Macro;
                            // A fresh macro gets the next free MacroId from the repository before
                            // it is saved.
                            if (macro.MacroId == 0)
                            {
                                macro.MacroId = Macro2Repository.GetNextMacro2MacroId();
                            }

                            macro.SmartHomeDeviceId = control.Id;

                            // The macro is saved before the link row, because the link copies
                            // macro.Id as it stands after Save.
                            FentevoObjectCollection<Macro2>.Save(macro);

                            smartDeviceMacro2Id.SmartDeviceControlId = control.Id;
                            smartDeviceMacro2Id.Macro2Id = macro.Id;
                            FentevoObjectCollection<SmartDeviceMacro2Id>.Save(smartDeviceMacro2Id);

                            insertedMacrosList[control.Id] = macro.MacroId;
                        }
                        
                        // Commit happens once, after every control has been processed, so an error
                        // on any control discards all new macros and the deletions above.
                        tran.Commit();
                    }
                    catch (Exception e)
                    {
                        // The exception is rethrown after the rollback, so the command handler's
                        // catch reports the failure.
                        tran.Rollback();
                        throw;
                    }
                }
            }
        }

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.LOG_INFO, "IN");

            try
            {
                // The status stays Started at both 40 and 80 percent. Only the final message
                // switches to Completed or Failed.
                PublishProgress(TaskProgressStatus.Started, 40, "Smart Hub: Preparing data for sending");
                // The tables must be rebuilt before sending, because the send task runs after this
                // call returns.
                PrepareDataForSendingTables();

                PublishProgress(TaskProgressStatus.Started, 80, "Smart Hub: Sending data to controllers");

                // Only active controllers are sent to, and their ids are collected once before the
                // task starts.
                List<int> controllerIds = HardwareRepository.GetActiveControllers().Select(x => x.Id).ToList();

                // Reset is true and SendAllFingers is true, while keypads are not sent.
                SendUsersTaskData data = new SendUsersTaskData
                {
                    Reset = true,
                    Silent = false,
                    SendKeypads = false,
                    SendAllFingers = true,
                    ControllerIds = controllerIds,
                };

                // The processor passes itself to the hardware task, and the handler waits for the
                // task to finish before continuing.
                await HardwareManager.Instance.StartTask_SendUsersForPlaces(data, this).Wait();

                // The hardware change date is updated locally and then published over MQTT, and
                // only after that is success reported.
                CodeksConfigManager.UpdateLastDbChangeForHardware();
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Successfully sent tables");
            }
            catch (Exception ex)
            {
                // Any exception from preparation, sending, or publishing is logged with the
                // exception and ends in a Failed status at 100 percent.
                log.LogMessage(Message.LOG_INFO, $"Failed to send tables.", ex);
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: failed to send tables");
            }
        }
    }
}
