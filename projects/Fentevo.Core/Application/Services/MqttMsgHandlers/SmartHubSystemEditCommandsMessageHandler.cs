/*
 * Routes smart-hub editing and maintenance requests to command processors. These cover table
 * export, import and clearing; add, edit and delete for devices, controls, places, users,
 * timetables, intervals, layouts, routines, variables, palettes and groups; and control positions
 * plus several per-device settings. The order matches the smart-hub handler: shared base checks,
 * logging, a new processor chosen by message type, then an awaited ProcessCommandAsync with the
 * user's key. Unlisted types return false, and true means only that a processor was run.
 */
using Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors;
using Fentevo.FentevoLib.Logger;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers
{
    public class SmartHubSystemEditCommandsMessageHandler : MqttMsgHandlerBase, IMqttMessageHandler
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubSystemEditCommandsMessageHandler), "");

        public async Task<bool> ProcessMessageAsync(MqttMsgHandlerParameters messageInfo)
        {
            // A false from the base ends handling here, before the switch; causes include a
            // missing signature, a failed decrypt or a request older than the allowed delay. A
            // session lookup failure instead comes out of the base as an exception.
            if (!await base.ProcessMessageAsync(messageInfo))
            {
                return false;
            }

            // This null check follows the base, which has already returned false for a null
            // request.
            if (messageInfo.Request == null)
            {
                log.LogMessage(Message.lmOut, "Request Type is null", "", "ProcessMessageAsync");
                return false;
            }
            log.LogMessage(Message.lmOut, "SmartHubSystemEditCommandsMessageHandler Request Type: " + messageInfo.Request.MessageType.ToString(), "", "ProcessMessageAsync");


            // Layout add and update payloads are kept out of the log, while every other type's
            // payload is written in full. Those two are the only types whose contents never reach
            // the log from this handler.
            if (messageInfo.Request.MessageType != CloudMessageTypes.smAddLayout &&
                messageInfo.Request.MessageType != CloudMessageTypes.smUpdateLayout)
            {
                log.LogMessage(Message.lmOut, "Request payload: " + messageInfo.Request.Payload, "", "ProcessMessageAsync");
            }

            ISmartHubCommandProcessor cmdProcessor;
            // Each case creates a fresh processor, so no processor instance is shared between two
            // messages through this switch.
            switch (messageInfo.Request.MessageType)
            {
                // Table-level commands. The import processor is named through the
                // Application.Services.SmartHubCommandProcessors namespace, and the other two
                // resolve through the usings.
                case CloudMessageTypes.smGetTables:
                    cmdProcessor = new SmartHubSendTables();
                    break;
                case CloudMessageTypes.smImportData:
                    cmdProcessor = new Application.Services.SmartHubCommandProcessors.SmartHubDataImport();
                    break;
                case CloudMessageTypes.smClearTable:
                    cmdProcessor = new SmartHubClearTable();
                    break;

                // From here on, most processors come from the nested Editing namespace, grouped as
                // add, edit and delete for each kind of item.
                case CloudMessageTypes.smAddDevice:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubAddDevice();
                    break;
                case CloudMessageTypes.smEditDevice:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartrHubEditDevice();
                    break;
                case CloudMessageTypes.smDeleteDevice:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDeleteDevice();
                    break;

                // Controls, places and users each follow the same add, edit and delete pattern,
                // with one processor per action.
                case CloudMessageTypes.smAddControl:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubAddControl();
                    break;
                case CloudMessageTypes.smEditControl:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditControl();
                    break;
                case CloudMessageTypes.smDeleteControl:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDeleteControl();
                    break;

                case CloudMessageTypes.smAddPlace:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubAddPlace();
                    break;
                case CloudMessageTypes.smEditPlace:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditPlace();
                    break;
                case CloudMessageTypes.smDeletePlace:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDeletePlace();
                    break;

                case CloudMessageTypes.smAddUser:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubAddUser();
                    break;
                case CloudMessageTypes.smEditUser:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditUser();
                    break;
                case CloudMessageTypes.smDeleteUser:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDeleteUser(); 
                    break;

                // Timetables also have a duplicate command, in addition to add, edit and delete.
                case CloudMessageTypes.smAddTimetable:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubAddTimetable();
                    break;
                case CloudMessageTypes.smEditTimetable:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditTimetable();
                    break;
                case CloudMessageTypes.smDeleteTimetable:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDeleteTimetable();
                    break;
                case CloudMessageTypes.smDuplicateTimetable:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDuplicateTimetable();
                    break;

                // Intervals support single edits and deletes, a bulk delete through
                // smDeleteTimetableIntervals and a bulk update through smUpdateIntervals, each
                // with its own processor.
                case CloudMessageTypes.smAddTimetableInterval:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubAddInterval();
                    break;
                case CloudMessageTypes.smEditTimetableInterval:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditInterval();
                    break;
                case CloudMessageTypes.smDeleteTimetableInterval:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDeleteInterval();
                    break;
                case CloudMessageTypes.smDeleteTimetableIntervals:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDeleteIntervals();
                    break;
                case CloudMessageTypes.smUpdateIntervals:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubUpdateIntervals();
                    break;

                // smUpdateLayout maps to the edit-layout processor; these two layout types are the
                // ones whose payload is kept out of the log above.
                case CloudMessageTypes.smAddLayout:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubAddLayout();
                    break;
                case CloudMessageTypes.smUpdateLayout:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditLayout();
                    break;
                case CloudMessageTypes.smDeleteLayout:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDeleteLayout();
                    break;

                case CloudMessageTypes.smAddRoutine:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubAddRoutine();
                    break;
                case CloudMessageTypes.smEditRoutine:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditRoutine();
                    break;
                case CloudMessageTypes.smDeleteRoutine:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDeleteRoutine();
                    break;

                // Position commands for places, device controls and routine controls each have a
                // separate processor.
                case CloudMessageTypes.smEditPlacesPosition:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditPlacesPosition();
                    break;
                case CloudMessageTypes.smEditSmartDeviceControlsPosition:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditSmartDeviceControlsPosition();
                    break;
                case CloudMessageTypes.smEditSmartRoutineControlsPosition:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditSmartRoutineControlsPosition();
                    break;

                // The controller reset processor resolves through the usings, not through the
                // Editing namespace.
                case CloudMessageTypes.smResetControllers:
                    cmdProcessor = new SmartHubResetControllers();
                    break;

                case CloudMessageTypes.smEditSmartDeviceControlsIsChartVisible:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditSmartDeviceControlsIsChartVisible();
                    break;

                // Variables, palettes and groups follow the add, edit and delete pattern, and
                // palettes alone add a reset command.
                case CloudMessageTypes.smAddVariable:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubAddVariable();
                    break;
                case CloudMessageTypes.smEditVariable:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditVariable();
                    break;
                case CloudMessageTypes.smDeleteVariable:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDeleteVariable();
                    break;

                case CloudMessageTypes.smAddPalette:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubAddPalette();
                    break;
                case CloudMessageTypes.smEditPalette:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditPalette();
                    break;
                case CloudMessageTypes.smDeletePalette:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDeletePalette();
                    break;
                case CloudMessageTypes.smResetPalette:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubResetPalette();
                    break;

                case CloudMessageTypes.smAddGroup:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubAddGroup();
                    break;
                case CloudMessageTypes.smEditGroup:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditGroup();
                    break;
                case CloudMessageTypes.smDeleteGroup:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubDeleteGroup();
                    break;

                // Two device timer settings, pause/pulse and party time, each have their own
                // processor.
                case CloudMessageTypes.smEditSmartDevicePausePulseTimerChange:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditSmartDevicePausePulseTimerChange();
                    break;

                case CloudMessageTypes.smEditSmartDevicePartyTimeChange:
                    cmdProcessor = new SmartHubCommandProcessors.Editing.SmartHubEditSmartDevicePartyTimeChange();
                    break;                
               

                // Any type not listed returns false here, including the types routed by the
                // smart-hub message handler. Nothing is logged beyond the type and payload already
                // written above.
                default:
                    return false;
            }
            // Any exception a processor throws propagates out of this method, since nothing here
            // catches it.
            await cmdProcessor.ProcessCommandAsync(messageInfo, messageInfo.UsersPublicKey);

            return true;
        }
    }
}
