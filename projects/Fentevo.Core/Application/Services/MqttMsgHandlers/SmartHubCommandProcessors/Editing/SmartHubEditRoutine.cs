/*
 * Renames a stored smart routine and brings its list of actions into line with the list sent in
 * the request payload. The payload is deserialized inside an awaited background task. Two separate
 * write-locked transactions follow: the first changes the routine's name, and the second compares
 * the requested commands with the stored SmartRoutineControl rows, keyed by SmartDeviceControlId
 * or RoutineIdToExecute, then inserts, deletes and updates rows. Each transaction clears its
 * cached object collection and moves the hardware change marker before committing. Only after both
 * succeed is the hardware change date published and progress reported as completed.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain.Shared;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLibEX;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing;

/// <summary>
/// Init must run before anything reads request or calls PublishProgress. Every failure path reports
/// Failed at 100 and returns.
/// </summary>
public class SmartHubEditRoutine : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
{

    /// <summary>
    /// Each processor instance gets its own logger, tagged with this type.
    /// </summary>
    IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubEditRoutine), "");
    public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
        // Called first, before any progress report or use of request.
        Init(handlerParams, usersPublicKey);
        log.LogMessage(Message.Custom520, "IN");

        PublishProgress(TaskProgressStatus.InProgress, 10, "Smart Hub: Edit routine operation started");

        // The payload is written into a MemoryStream so the stream overload of
        // JsonSerializer.Deserialize can read it. Flush and Position = 0 are both needed; without
        // them the reader starts at the end and sees no data. A null payload leaves the stream
        // empty, and Deserialize then throws. That happens outside any try, so the exception
        // reaches the caller's await.
        var stream = new MemoryStream();
        var writer = new StreamWriter(stream);
        writer.Write(request?.Payload);
        writer.Flush();
        stream.Position = 0;

        // The body is awaited, so this method finishes only when the body does. Each return below
        // ends only the lambda, and with it the command.
        await Task.Run(async () =>
        {
            // The result is null only when the JSON is the literal null. Malformed JSON throws
            // instead.
            var editRoutineRequest = JsonSerializer.Deserialize<EditRoutineRequest>(stream);

            if (editRoutineRequest == null)
            {
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: No routine in request to edit");
                return;
            }
            PublishProgress(TaskProgressStatus.InProgress, 20, $"Smart Hub: Editing routine");

            //potrebno za update smart routine
            using (LockManager.Locker.WriteLock())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // A null result here means there is no routine with that id, and the else
                    // branch handles it.
                    var smartRoutine = FentevoObjectCollection<SmartRoutine>.Get(editRoutineRequest.Id);

                    if (smartRoutine != null)
                    {
                        smartRoutine.Name = editRoutineRequest.Name;

                        // The routine object is updated in place and persisted, then ClearAll
                        // empties the SmartRoutine collection.
                        SmartRoutineMap.Update(smartRoutine);

                        FentevoObjectCollection<SmartRoutine>.ClearAll();

                        // Update verzije hardvera, ista verzija je za I/O i DIM Board
                        CodeksConfigManager.UpdateLastDbChangeForHardware();

                        // Commit happens only when the routine was found. The else branch returns
                        // without Commit or Rollback, so the controls step never runs.
                        transaction.Commit();
                    }
                    else
                    {
                        // The missing id goes into the log, while the user sees only a generic
                        // failure.
                        log.LogMessage(Message.Custom520, "Failed to edit routine: no record with id " + editRoutineRequest.Id + " found.", "", nameof(ProcessCommandAsync), null, 1);
                        PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to edit routine");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    log.LogMessage(Message.Custom520, "Failed to edit routine: " + ex.Message, "", nameof(ProcessCommandAsync), null, 1);
                    PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to edit routine");

                    // Rollback undoes the name change, and return skips the controls step, so
                    // stored actions stay untouched.
                    transaction.Rollback();
                    return;
                }
            }

            // A new lock and transaction are taken here. A name committed above stays committed
            // even if this block rolls back.
            using (LockManager.Locker.WriteLock())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    PublishProgress(TaskProgressStatus.InProgress, 50, "Smart Hub: Editing routine controls");

                    // A stored action row points either at a device control (SmartDeviceControlId
                    // > 0) or at another routine to run (RoutineIdToExecute > 0). The four id
                    // lists built below hold one of these keys per row, zeros included; the > 0
                    // checks keep zeros from matching.
                    var existingRoutineCommands = SmartRoutineControlRepository.AllByRoutineId(editRoutineRequest.Id);
                    var deleteRoutineControls = new List<SmartRoutineControl>();
                    var newRoutineControls = editRoutineRequest.Commands.Select(ucds => ucds.SmartDeviceControlId).ToList();
                    var existingRoutineControlsIds = existingRoutineCommands.Select(ucds => ucds.SmartDeviceControlId).ToList();
                    var newRoutineRoutines = editRoutineRequest.Commands.Select(ucds => ucds.RoutineIdToExecute).ToList();
                    var existingRoutineRoutinesIds = existingRoutineCommands.Select(ucds => ucds.RoutineIdToExecute).ToList();

                    //izdvaja rutinske akcije koje postoje u trenutnoj konfiguraciji rutine i koje treba da budu obrisane - slave kontorle
                    if (existingRoutineCommands != null && existingRoutineCommands.Count > 0)
                    {
                        foreach (var existingSmartRoutineControl in existingRoutineCommands)
                        {
                            // Example: stored device keys {3, 5} and requested keys {5, 7}. Row 3
                            // is queued for deletion, 7 is inserted below, and 5 is updated in the
                            // last loop.
                            if (existingSmartRoutineControl.SmartDeviceControlId > 0 && !newRoutineControls.Contains(existingSmartRoutineControl.SmartDeviceControlId))
                            {
                                deleteRoutineControls.Add(existingSmartRoutineControl);
                            }
                        }
                    }

                    //izdvaja rutinske akcije koje postoje u trenutnoj konfiguraciji rutine i koje treba da budu obrisane - rutine
                    if (existingRoutineCommands != null && existingRoutineCommands.Count > 0)
                    {
                        foreach (var existingSmartRoutineControl in existingRoutineCommands)
                        {
                            // The same comparison as above, done on routine targets; e.g. stored
                            // RoutineIdToExecute {9} with none requested queues row 9 for
                            // deletion.
                            if (existingSmartRoutineControl.RoutineIdToExecute > 0 && !newRoutineRoutines.Contains(existingSmartRoutineControl.RoutineIdToExecute))
                            {
                                deleteRoutineControls.Add(existingSmartRoutineControl);
                            }
                        }
                    }

                    //dodavanje novih rutinskih akcija za slave kontrole
                    foreach (var newSmartRoutineControl in editRoutineRequest.Commands)
                    {
                        if (newSmartRoutineControl.SmartDeviceControlId > 0 &&
                            !existingRoutineControlsIds.Contains(newSmartRoutineControl.SmartDeviceControlId))
                        {
                            // The edited routine's Id is forced onto the inserted row, so it
                            // belongs to this routine whatever RoutineId the payload held.
                            newSmartRoutineControl.RoutineId = editRoutineRequest.Id;
                            SmartRoutineControlMap.Insert(newSmartRoutineControl);
                        }
                    }

                    //dodavanje novih rutinskih akcija za rutine
                    foreach (var newSmartRoutineControl in editRoutineRequest.Commands)
                    {
                        // New routine-target actions are those whose RoutineIdToExecute is not
                        // among the stored keys.
                        if (newSmartRoutineControl.RoutineIdToExecute > 0 &&
                            !existingRoutineRoutinesIds.Contains(newSmartRoutineControl.RoutineIdToExecute))
                        {
                            newSmartRoutineControl.RoutineId = editRoutineRequest.Id;
                            SmartRoutineControlMap.Insert(newSmartRoutineControl);
                        }
                    }

                    //brisanje rutinskih akcija
                    if (deleteRoutineControls.Count > 0)
                    {
                        // Only stored rows are queued for deletion, so rows inserted above are
                        // never removed here, even though deletion runs after insertion.
                        foreach (var deleteRoutineControl in deleteRoutineControls)
                        {
                            SmartRoutineControlMap.Delete(deleteRoutineControl);
                        }
                    }

                    //update postojecih rutinskih kontrola
                    foreach (var newSmartRoutineControl in editRoutineRequest.Commands)
                    {
                        // A command is updated when its key already exists. The stored row is
                        // fetched again by this routine's Id plus the key, counting only rows with
                        // deleted=0.
                        if ((newSmartRoutineControl.SmartDeviceControlId > 0 &&
                            existingRoutineControlsIds.Contains(newSmartRoutineControl.SmartDeviceControlId)) ||
                            (newSmartRoutineControl.RoutineIdToExecute > 0 &&
                            existingRoutineRoutinesIds.Contains(newSmartRoutineControl.RoutineIdToExecute)))
                        {
                            SmartRoutineControl foundSmartRoutineControl = null;
                            // If a command has both keys > 0 and both match, the device-control
                            // key takes precedence.
                            if (newSmartRoutineControl.SmartDeviceControlId > 0 &&
                            existingRoutineControlsIds.Contains(newSmartRoutineControl.SmartDeviceControlId))
                            {
                                // The lookup uses the edited routine's Id rather than the
                                // RoutineId carried in the payload.
                                var dbMapParameters = new List<DbMapParameter>(2){
                                        new DbMapParameter() { Name = "RoutineId", ParamType = System.Data.DbType.Int32, Value = editRoutineRequest.Id },
                                        new DbMapParameter() { Name = "SmartDeviceControlId", ParamType = System.Data.DbType.Int32, Value = newSmartRoutineControl.SmartDeviceControlId }
                                    };

                                foundSmartRoutineControl = SmartRoutineControlMap.SelectOneWhere("WHERE RoutineId = @RoutineId AND SmartDeviceControlId = @SmartDeviceControlId AND deleted=0",
                                        dbMapParameters);
                            }
                            else if (newSmartRoutineControl.RoutineIdToExecute > 0 && existingRoutineRoutinesIds.Contains(newSmartRoutineControl.RoutineIdToExecute))
                            {
                                var dbMapParameters = new List<DbMapParameter>(2){
                                        new DbMapParameter() { Name = "RoutineId", ParamType = System.Data.DbType.Int32, Value = editRoutineRequest.Id },
                                        new DbMapParameter() { Name = "RoutineIdToExecute", ParamType = System.Data.DbType.Int32, Value = newSmartRoutineControl.RoutineIdToExecute }
                                    };

                                foundSmartRoutineControl = SmartRoutineControlMap.SelectOneWhere("WHERE RoutineId = @RoutineId AND RoutineIdToExecute = @RoutineIdToExecute AND deleted=0",
                                        dbMapParameters);
                            }

                            // If the query returns no row, the command is skipped without logging.
                            if (foundSmartRoutineControl != null)
                            {
                                // Action, Time, Position and both keys are copied from the request
                                // onto the stored row before it is written back.
                                foundSmartRoutineControl.Action = newSmartRoutineControl.Action;
                                foundSmartRoutineControl.Time = newSmartRoutineControl.Time;
                                foundSmartRoutineControl.Position = newSmartRoutineControl.Position;
                                foundSmartRoutineControl.RoutineIdToExecute = newSmartRoutineControl.RoutineIdToExecute;
                                foundSmartRoutineControl.SmartDeviceControlId = newSmartRoutineControl.SmartDeviceControlId;
                                SmartRoutineControlMap.Update(foundSmartRoutineControl);
                            }
                            foundSmartRoutineControl = null;
                        }
                    }

                    // The SmartRoutineControl collection is cleared after all inserts, deletes and
                    // updates, then the hardware marker moves before commit.
                    FentevoObjectCollection<SmartRoutineControl>.ClearAll();

                    // Update verzije hardvera, ista verzija je za I/O i DIM Board
                    CodeksConfigManager.UpdateLastDbChangeForHardware();

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    log.LogMessage(Message.Custom520, "Failed to update routine controls: " + ex.Message, "", nameof(ProcessCommandAsync), null, 1);
                    PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to update routine controls");

                    // Any exception in the reconcile rolls back every insert, delete and update
                    // made in this transaction.
                    transaction.Rollback();
                    return;
                }
            }

            // Update verzija hardwera
            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();

            // Completed is reported only after both transactions have committed and the change
            // date has been published.
            PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Edit routine completed");
        });
    }
}
