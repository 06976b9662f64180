/*
 * Adds a smart routine from a JSON Smart Hub request. The routine is saved first to obtain its id,
 * then each requested command is copied into a new routine control that points at that id, and the
 * control is saved. All saves and the change-date update share the write lock and one transaction,
 * so a failure on any command rolls back the routine as well. Success publishes the hardware
 * change date and reports COMPLETED.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain.Shared;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubAddRoutine : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubAddRoutine));

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.enDEBUG9001, LibResourceString.IN, "", "ProcessCommandAsync");
            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Add routine operation started");

            // Deserialization sits outside the try block, so malformed JSON propagates to the
            // caller, while the JSON literal null gives a null request and an ERROR reply.
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;

            AddRoutineRequest routineRequest = JsonSerializer.Deserialize<AddRoutineRequest>(stream);

            if (routineRequest == null)
            {
                PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: No routine in request to add");
                return;
            }

            PublishProgress(TaskProgressStatus.IN_PROGRESS, 50, "Smart Hub: Adding routine");

            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        Domain.Shared.SmartRoutine smartRoutine = new Domain.Shared.SmartRoutine
                        {
                            Name = routineRequest.Name,
                            Commands = routineRequest.Commands
                        };
                        // Save returns the routine's new id, which every control below uses as
                        // RoutineId; with id 12, each command is saved with RoutineId 12.
                        int smartRoutineId = FentevoObjectCollection<Domain.Shared.SmartRoutine>.Save(smartRoutine);

                        // A request with no Commands array stores the routine alone.
                        if (routineRequest.Commands != null)
                        {
                            foreach (var requestSmartRoutineControl in routineRequest.Commands)
                            {
                                // Each control is built fresh rather than saving the request
                                // object: RoutineId is replaced by the new routine's id and
                                // Deleted is forced to false, while the other fields are copied.
                                SmartRoutineControl smartRoutineControl = new SmartRoutineControl
                                {
                                    RoutineId = smartRoutineId,
                                    SmartDeviceControlId = requestSmartRoutineControl.SmartDeviceControlId,
                                    RoutineIdToExecute = requestSmartRoutineControl.RoutineIdToExecute,
                                    Action = requestSmartRoutineControl.Action,
                                    Time = requestSmartRoutineControl.Time,
                                    Delay = requestSmartRoutineControl.Delay,
                                    Deleted = false,
                                    Position = requestSmartRoutineControl.Position
                                };

                                // Controls are saved in the order the request lists them, and
                                // their Position values come from the request unchanged.
                                FentevoObjectCollection<SmartRoutineControl>.Save(smartRoutineControl);
                            }
                        }

                        CodeksConfigManager.UpdateLastDbChangeForHardware();

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.enDEBUG9001, "Failed to add routine: " + ex.Message);
                        PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: unable to add routine");
                        transaction.Rollback();

                        return;
                    }
                }
            }

            // Reached only after the commit, since each failure path above returns after its
            // rollback.
            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: Add routine completed");
        }
    }
}
