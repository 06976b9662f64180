/*
 * Pushes user, access and device configuration to a set of controllers as a background task, and
 * reports progress through child tasks. SendUsersForPlaces first initializes hardware settings for
 * the requested controllers and adds qualifying external readers as extra controllers. Under a
 * read lock it collects hardware data and starts finger-template deletions. It then waits for
 * those deletions with no lock held. Under a write lock it removes stored template locations for
 * deleted templates and builds one FentevoOperationSetData per controller. Top-level progress is
 * 0, 10, 50 and 60, with child tasks weighted 20 for finger deletes and 80 for data sends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Domain;
using Fentevo.Domain.AddonReservations;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using PelmeRia;
using PelmeRia.Definitions;
using Fentevo.DomainMapper;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using PelmeRia.Manager;

namespace Fentevo.Application.Managers
{
    public sealed partial class HardwareManager
    {
        /// <summary>
        /// Controllers that fail initialization still get a child task in Error state, so every
        /// requested controller shows up in the task tree. Any exception in a setup phase is
        /// logged, marks the progress as failed and is rethrown.
        /// </summary>
        public async Task SendUsersForPlaces(BackgroundTask task)
        {
            log.LogMessage(Message.MSG_BACKGROUND_STATUS_UPDATE, "IN", "", nameof(SendUsersForPlaces));
            log.LogMessage(Message.MSG_BACKGROUND_STATUS_UPDATE, "Setting up hardware devices...", null, nameof(SendUsersForPlaces));
            task.Progress.Report(0, "Setting up hardware devices...");
            // If State is not a SendUsersTaskData, taskData is null and the first use inside the
            // try below throws. That exception is logged, fails the task and is rethrown.
            var taskData = task.State as SendUsersTaskData;
            Dictionary<int, Dictionary<int, FentevoData>> hardware;
            try
            {
                // The result is keyed by parent id and then by controller id, and later supplies
                // each controller's settings.
                hardware = await Init(null, taskData.Controllers.Select(c => c.Id), null, true).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.MSG_BACKGROUND_ERROR_OCCURED, nameof(SendUsersForPlaces), ex);
                task.Progress.Fail(ex.Message);
                throw;
            }
            // Maps a controller id to the controller that passed the initialization check. The
            // main controller and its external reader controllers share this map, so a duplicate
            // id makes Add throw.
            var controllers = new Dictionary<int, Controller>();
            // Maps each finger-capable controller to its main controller, which is itself for a
            // main controller. Users are later looked up under the main controller.
            var fingerControllers = new Dictionary<Controller, Controller>();
            foreach (var controller in taskData.Controllers)
            {
                // Each external reader becomes its own controller. It is included only when it has
                // a connected place, is an external type, is known to FENVIRO, and either all protocol
                // readers were requested or it changed since its last table send.
                var externalControllers = controller.Readers.Where(r => r.ConnectedPlace > 0 && FentevoDevices.IsExternalReader(r.Type) && (taskData.SendToAllProtocolReaders || r.LastHardwareChange > r.LastTableSend)).Select(r => r.ToExternalController()).Where(c => FENVIRO.HasController(c.Id)).ToList();
                // The main controller goes first in the list so it is handled alongside its own
                // external readers. Its initialization state is checked only once for the whole
                // group.
                externalControllers.Insert(0, controller);
                var isControllerInitialized = IsControllerInitialized(controller);
                foreach (var externalController in externalControllers)
                {
                    var isExternalControllerInitialized = IsControllerInitialized(externalController);
                    // If either the main controller or this reader controller is not initialized,
                    // the reader controller is left out of the send.
                    if (!isControllerInitialized || !isExternalControllerInitialized)
                    {
                        // An initialized reader controller can only reach this point because its
                        // main controller failed, hence the two different messages.
                        var message = isExternalControllerInitialized ? "Failed to send data due to main controller error!" : "Failed to send data due to communication error!";
                        var taskState = new TaskState(TaskProgressStatus.Error, 0, message);
                        task.AttachChildTask(ProgressReportTask, taskState, $"Sending data to {externalController.GetFullPath()}").Start();
                        continue;
                    }
                    controllers.Add(externalController.Id, externalController);
                    if (externalController.IsFingerController)
                        fingerControllers.Add(externalController, controller);
                }
            }
            // One timestamp is shared by data collection and by every controller's options.Now, so
            // all controllers see the same moment.
            var now = DateTime.Now;
            var sw = new Stopwatch();
            var setup = new HardwareDataCollector();
            var fingerTasks = new List<BackgroundTask>();
            // The read lock covers data collection and the start of the delete operations. The
            // wait for those deletions happens after the lock is released.
            using (LockManager.Locker.ReadLock())
            {
                try
                {
                    log.LogMessage(Message.MSG_REPORT_INFO, "Collecting and optimizing data...", null, nameof(SendUsersForPlaces));
                    task.Progress.Report(10, "Collecting and optimizing data...");
                    sw.Start();
                    // A negative controller id stands for a place, found by negation; for example,
                    // id -12 clears the cached geo entries for place 12 before data is collected
                    // again.
                    foreach (var controller in controllers.Values.Where(c => c.Id < 0))
                    {
                        var placeId = -controller.Id;
                        LicensesOnGeoLocations.TryRemove(placeId, out string _);
                        UsersOnGeoLocations.TryRemove(placeId, out HashSet<int> _);
                    }
                    // This fills setup.Users, Holidays, Intervals and PlaceReservations, which
                    // every step below reads.
                    setup.CollectHardwareDataForPlaces(controllers.Values.ToList(), now, taskData.SendAllFingers);
                    sw.Stop();
                    log.LogMessage(Message.MSG_REPORT_INFO, "Collecting data took " + sw.ElapsedMilliseconds + " ms", null, nameof(SendUsersForPlaces));
                    task.Progress.Report(50, "Collecting data took " + sw.ElapsedMilliseconds + " ms");
                    foreach (var pair in fingerControllers)
                    {
                        var fingerController = pair.Key;
                        var controller = pair.Value;
                        var progressName = "Deleting finger templates on " + fingerController.GetFullPath();
                        // Twenty points of progress are split with integer division; for example,
                        // three finger controllers get 6 each, and the leftover 2 points are never
                        // assigned.
                        var progressWeight = 20 / fingerControllers.Count;
                        // With SendAllFingers, every template on the device is deleted. Otherwise,
                        // only the stored template locations for this controller's finger readers
                        // that no collected user still references are deleted.
                        if (taskData.SendAllFingers)
                        {
                            var operation = new FentevoOperationDeleteAllFingerTemplates(fingerController.Id);
                            var fingerTask = task.AttachChildTask(BackgroundTask.PelmeRiaOperationAction, operation, progressName, progressWeight).Start();
                            fingerTasks.Add(fingerTask);
                        }
                        else
                        {
                            // Users are looked up under the main controller, because the collector
                            // groups them by the controller that owns the readers.
                            var users = setup.Users[controller];
                            // Only users whose template location has a positive id count as still
                            // in use.
                            var fingerTemplateIds = new HashSet<int>(users.Where(u => u.TemplateLocation?.Id > 0).Select(u => u.TemplateLocation.FingerTemplateId));
                            var templates = fingerController.Readers.Where(r => r.ConnectedPlace > 0 && r.IsFingerReader).SelectMany(r => FingerTemplatesRepository.GetLocationsByPlaceId(r.ConnectedPlace)).Where(l => !fingerTemplateIds.Contains(l.FingerTemplateId)).Select(l => l.ToPelmeRiaFingerTemplate()).ToList();
                            // Nothing needs deleting on this controller, so no child task is
                            // started.
                            if (templates.Count == 0) continue;
                            var operation = new FentevoOperationDeleteFingerTemplates(fingerController.Id, templates);
                            var fingerTask = task.AttachChildTask(BackgroundTask.PelmeRiaOperationAction, operation, progressName, progressWeight).Start();
                            fingerTasks.Add(fingerTask);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.LogMessage(Message.MSG_BACKGROUND_ERROR_OCCURED, nameof(SendUsersForPlaces), ex);
                    task.Progress.Fail(ex.Message);
                    throw;
                }
            }
            // All deletions must finish before stored locations are removed and new users are
            // uploaded. Otherwise a later upload could target locations that are still being
            // deleted on the device.
            await Task.WhenAll(fingerTasks.Select(t => t.Wait())).ConfigureAwait(false);
            // The write lock covers repository changes and the whole per-controller preparation.
            using (LockManager.Locker.WriteLock())
            {
                foreach (var fingerTask in fingerTasks)
                {
                    if (taskData.SendAllFingers)
                    {
                        var operation = fingerTask.State as FentevoOperationDeleteAllFingerTemplates;
                        // Stored locations are removed only when the device deletion completed and
                        // the controller is a known finger controller.
                        if (!operation.IsCompleted) continue;
                        if (!controllers.TryGetValue(operation.ControllerId, out Controller controller)) continue;
                        if (!controller.IsFingerController) continue;
                        foreach (var reader in controller.Readers.FindAll(r => r.ConnectedPlace > 0))
                            // delete locations before uploading users
                            FingerTemplatesRepository.DeleteLocationsByPlaceId(reader.ConnectedPlaceId);
                    }
                    else
                    {
                        var operation = fingerTask.State as FentevoOperationDeleteFingerTemplates;
                        // Only templates the operation marked as Deleted lose their stored
                        // location, grouped so that each place gets one repository call.
                        foreach (var grouping in operation.Templates.Where(t => t.Deleted).GroupBy(t => t.PlaceId))
                        {
                            // delete locations before uploading users
                            FingerTemplatesRepository.DeleteLocationsByPlaceId(grouping.Key, grouping.Select(t => t.TemplateId));
                        }
                    }
                }
                task.Progress.Report(60, null);
                try
                {
                    ClearImageCache();
                    // The pending commands collected here are handed to offline master controllers
                    // further down.
                    var pendingOfflineCommands = SetupOfflineCommands(setup);
                    // Ordering by id makes the send order fixed, with place-based controllers with
                    // negative ids first. The division below never runs with zero keys, because
                    // the loop body is then never entered.
                    foreach (var c in setup.Users.Keys.OrderBy(c => c.Id))
                    {
                        var progressWeight = 80 / setup.Users.Keys.Count;
                        // With the geo registration license, this controller type is set up in
                        // software only. It skips the FENVIRO, offline and settings checks and
                        // gets a progress-report child task instead of a data operation.
                        if (CodeksConfigManager.hasGeoRegistationLicense && c.Type == ControllerType.CT_LMV_1)
                        {
                            var taskState = SetupVirtualController(c.Id, setup.Users[c]);
                            task.AttachChildTask(ProgressReportTask, taskState, $"Sending data to {c.GetFullPath()}", progressWeight).Start();
                            continue;
                        }
                        if (!FENVIRO.HasController(c.Id))
                        {
                            log.LogMessage(Message.MSG_REPORT_INFO, "Skipping missing controller", c.Name);
                            continue;
                        }

                        if (c.IsOffline)
                        {
                            log.LogMessage(Message.MSG_REPORT_INFO, "Skipping offline controller", c.Name);
                            continue;
                        }

                        // Settings come from the Init result by parent id and then controller id.
                        // A controller without settings is skipped and gets no child task.
                        if (!hardware.TryGetValue(c.Parent, out var controllerData) || !controllerData.TryGetValue(c.Id, out var settings) || settings == null)
                        {
                            log.LogMessage(Message.MSG_REPORT_INFO, "Skipping controller with missing settings", c.Name);
                            continue;
                        }
                        sw.Restart();
                        var options = new ControllerSetDataOptions
                        {
                            Now = now,
                            SystemId = SettingsRepository.CodeksSystemId,
                            Reset = taskData.Reset,
                            Silent = taskData.Silent,
                            Settings = settings
                        };
                        // Only controllers with a positive id get place reservations, holidays,
                        // macros, intervals, automatic functions, timed anti pass-back and offline
                        // commands.
                        if (c.Id > 0)
                        {
                            if (setup.PlaceReservations.TryGetValue(c.Id, out var placeReservations))
                            {
                                log.LogMessage(Message.MSG_REPORT_INFO, "Setting up place reservations for controller", c.Name);
                                options.PlaceReservations = placeReservations.Select(pr => pr.ToPelmeRiaPlaceReservation()).ToList();
                                log.LogMessage(Message.MSG_REPORT_INFO, "Found " + options.PlaceReservations.Count + " place reservations for controller", c.Name);
                            }
                            log.LogMessage(Message.MSG_REPORT_INFO, "Setting up holidays, macros and routines for controller", c.Name);
                            //copy macros reference in feature setup
                            SetupMacros(setup, c, out var hwMacros, out var eventMacros, out var smartMacros2, out var smartRoutines);
                            // Iterating over a snapshot lets settings.Set change the collection
                            // inside the loop.
                            foreach (var setting in settings.ToList())
                            {
                                // Macro-reference settings hold global macro ids that are
                                // rewritten to the controller's local ids. Values that are not
                                // numeric, or that are zero or negative, stay unchanged.
                                if (PelmeRia.SetupMacros.SetupMacroKeys.Contains(setting.Key) || setting.Key.StartsWith("KeyType_"))
                                {
                                    if (int.TryParse(setting.Value, out int macroid))
                                    {
                                        if (macroid > 0)
                                            settings.Set(setting.Key, MacrosRepository.MapGlobalMacroIdToLocalId(macroid, c.Id).ToString());
                                    }
                                }
                            }
                            options.Holidays = setup.Holidays[c];
                            options.Macros = hwMacros;
                            options.EventMacros = eventMacros;
                            options.SmartMacros2 = smartMacros2;
                            options.SmartRoutines = smartRoutines;
                            log.LogMessage(Message.MSG_REPORT_INFO, "Found " + options.Holidays.Count + " holidays for controller", c.Name);
                            log.LogMessage(Message.MSG_REPORT_INFO, "Found " + options.Macros.Count + " macros for controller", c.Name);
                            log.LogMessage(Message.MSG_REPORT_INFO, "Found " + options.EventMacros.Count + " event macros for controller", c.Name);
                            log.LogMessage(Message.MSG_REPORT_INFO, "Found " + options.SmartMacros2.Count + " smart macros for controller", c.Name);
                            log.LogMessage(Message.MSG_REPORT_INFO, "Found " + options.SmartRoutines.Count + " smart routines for controller", c.Name);
                        }
                        // Users are sent to positive-id controllers and to screen or finger
                        // controllers. Other place-based controllers keep Users unset.
                        if (c.Id > 0 || FentevoDevices.IsScreenController(c.Type) || c.IsFingerController)
                        {
                            options.Users = new List<PelmeRiaUser>();
                            log.LogMessage(Message.MSG_REPORT_INFO, "Setting up users for controller", c.Name);
                            foreach (var u in setup.Users[c])
                            {
                                // One collected user can expand to several PelmeRiaUser records
                                // for this controller.
                                options.Users.AddRange(u.TransformToPelmeRiaUser(c, false));
                            }
                            log.LogMessage(Message.MSG_REPORT_INFO, "Found " + options.Users.Count + " users for controller", c.Name);
                        }
                        // These collections are created before anything fills them, so the code
                        // below can add to them without null checks.
                        if (c.Id > 0 || FentevoDevices.IsScreenController(c.Type))
                        {
                            options.Intervals = new Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval>();
                            options.AutomaticFunctions = new List<PelmeRiaAutomaticFunction>();
                            options.OfflineCommands = new List<PelmeRiaOfflineCommand>();
                        }
                        if (c.Id > 0)
                        {
                            log.LogMessage(Message.MSG_REPORT_INFO, "Setting up intervals for controller", c.Name);
                            foreach (var i in setup.Intervals[c])
                            {
                                foreach (var interval in i.ConvertToPelmeRiaTimeInterval(c))
                                {
                                    // Keys combine id, function, alternative function, interval
                                    // function and outputs override. Add throws on a duplicate
                                    // key, and the catch below turns that into a failed task.
                                    options.Intervals.Add(Tuple.Create(interval.Id, interval.Function, interval.AlternativeFunction, interval.IntervalFunction, interval.OutputsOverride), interval);
                                }
                            }
                            log.LogMessage(Message.MSG_REPORT_INFO, "Found " + options.Intervals.Count + " intervals for controller", c.Name);

                            var readers = c.Readers;
                            var afTuples = new List<Tuple<int, int, int, int, Timetable, Interval>>();
                            foreach (var reader in readers)
                            {
                                // Readers without a connected place, with an unknown place, or
                                // whose place has no AutoOpen timetable add no automatic function.
                                if (reader.ConnectedPlace == 0)
                                    continue;
                                var place = FentevoObjectCollection<Place>.Get(reader.ConnectedPlace);
                                if (place == null)
                                    continue;
                                var timetable = place.AutoOpen;
                                if (timetable == null)
                                    continue;
                                var readerNumber = reader.ReaderNumber;
                                var outputsOverride = 0;
                                // input transponder reader use tometableInfo.ReaderInfo for determining output - same as automatic mode
                                if (reader.Type == ReaderType.RT_TransponderInput && reader.ReaderNumber > 0)
                                {
                                    readerNumber = 0;
                                    outputsOverride = 1 << (reader.ReaderNumber - 1);
                                }
                                foreach (var interval in timetable.Intervals.Where(i => HardwareDataCollector.CheckIntervalForController(i, c)))
                                {
                                    int intervalFunction;
                                    // An interval bound to a macro uses the controller's local
                                    // macro id as its function. Otherwise it uses the interval's
                                    // action.
                                    if (interval.MacroId > 0)
                                    {
                                        intervalFunction = MacrosRepository.MapGlobalMacroIdToLocalId(interval.MacroId, c.Id);
                                    }
                                    else
                                    {
                                        intervalFunction = interval.Action;
                                    }
                                    afTuples.Add(Tuple.Create(readerNumber, interval.Id, intervalFunction, outputsOverride, timetable, interval));
                                }
                            }
                            // Entries with the same reader, interval and function merge into one
                            // automatic function, with their override bits summed. For example,
                            // transponder inputs 1 and 3 on one interval give 1 + 4 = 5. The first
                            // entry's timetable and interval are kept.
                            foreach (var afTuple in afTuples.GroupBy(f => Tuple.Create(f.Item1, f.Item2, f.Item3)).Select(g => Tuple.Create(g.Key.Item1, g.Key.Item2, g.Key.Item3, g.Sum(f => f.Item4), g.First().Item5, g.First().Item6)))
                            {
                                var readerNumber = afTuple.Item1;
                                var intervalId = afTuple.Item2;
                                var intervalFunction = afTuple.Item3;
                                var outputsOverride = afTuple.Item4;
                                var timetable = afTuple.Item5;
                                var interval = afTuple.Item6;
                                log.LogMessage(Message.MSG_REPORT_INFO, "AutoOpen on " + c.Name + ", timetable " + timetable.Name, "");
                                var af = new PelmeRiaAutomaticFunction();
                                af.Reader = readerNumber;
                                af.Function = (int)AutomaticFunctions.AF_INTERVAL;
                                options.AutomaticFunctions.Add(af);

                                // The merged override is applied before conversion, so the
                                // generated time intervals carry the combined output bits.
                                var afInterval = new CollectedInterval(interval, readerNumber);
                                afInterval.OutputsOverride = outputsOverride;
                                foreach (var afi in afInterval.ConvertToPelmeRiaTimeInterval(c))
                                {
                                    // The key sets the function fields to zero and puts the
                                    // interval function and override in the last two slots. This
                                    // is unlike the keys built for collected intervals above.
                                    var intervalKey = Tuple.Create(afi.Id, 0, 0, intervalFunction, outputsOverride);
                                    af.Intervals.Add(intervalKey);
                                    // TryAdd keeps the first interval stored under a key. The
                                    // automatic function still references the key, so several
                                    // functions can share one interval entry.
                                    if (options.Intervals.TryAdd(intervalKey, afi))
                                    {
                                        log.LogMessage(Message.MSG_REPORT_INFO, "Adding interval to the interval list - " + interval.Name, "");
                                    }
                                }
                                log.LogMessage(Message.MSG_REPORT_INFO, "AutoOpen on interval " + interval.Name, "");
                            }

                            // Timed anti pass-back is skipped when either parameter does not parse
                            // as an integer, equals 65535, or when start equals end.
                            if (!int.TryParse(c.GetParameterValue("PathTimedAPBStart"), out var timedApbStart) || timedApbStart == 65535 || !int.TryParse(c.GetParameterValue("PathTimedAPBEnd"), out var timedApbEnd) || timedApbEnd == 65535 || timedApbStart == timedApbEnd)
                            {
                                log.LogMessage(Message.MSG_REPORT_INFO, "Timed Anti Pass-back not configured", "", nameof(SendUsersForPlaces));
                            }
                            else
                            {
                                log.LogMessage(Message.MSG_REPORT_INFO, "Timed Anti Pass-back, prepare interval structure", "", nameof(SendUsersForPlaces));
                                // The interval id is fixed at int.MinValue and is never loaded
                                // from a repository.
                                var timedApbIntervalId = int.MinValue;
                                // The interval covers every weekday, holidays and rest days,
                                // between the two parameter values.
                                var timedApbInterval = new Interval()
                                {
                                    Id = timedApbIntervalId,
                                    Type = IntervalTypes.IT_Week,
                                    StartMin = timedApbStart,
                                    StopMin = timedApbEnd,
                                    Monday = true,
                                    Tuesday = true,
                                    Wednesday = true,
                                    Thursday = true,
                                    Friday = true,
                                    Saturday = true,
                                    Sunday = true,
                                    Holiday = true,
                                    Restday = true,
                                    Action = (int)IntervalAFunctions.AFI_NONE
                                };
                                var af = new PelmeRiaAutomaticFunction();
                                // This automatic function is flagged as the APB structure and uses
                                // the AF_NONE reader and the AFI_NONE function.
                                af.isApbStructure = true;
                                af.Reader = (int)AutomaticFunctions.AF_NONE;
                                af.Function = (int)IntervalAFunctions.AFI_NONE;
                                options.AutomaticFunctions.Add(af);
                                var afInterval = new CollectedInterval(timedApbInterval, (int)AutomaticFunctions.AF_NONE);
                                foreach (var afi in afInterval.ConvertToPelmeRiaTimeInterval(c))
                                {
                                    // The key has zeros for all function fields and override, and
                                    // TryAdd again keeps the first entry for that key.
                                    var intervalKey = Tuple.Create(afi.Id, 0, 0, 0, 0);
                                    af.Intervals.Add(intervalKey);
                                    if (options.Intervals.TryAdd(intervalKey, afi))
                                    {
                                        log.LogMessage(Message.MSG_REPORT_INFO, "Adding timed APB interval to the interval list", "");
                                    }
                                }
                            }
                            // This runs after all intervals are added, because offline commands
                            // are built against the final interval map and the user list.
                            if (c.IsOfflineMaster)
                                options.OfflineCommands = PrepareOfflineCommands(c, options.Users, pendingOfflineCommands, options.Intervals);
                        }

                        // AV controllers get an empty keypad only when keypads were requested.
                        if (taskData.SendKeypads && FentevoDevices.IsAVController(c.Type))
                        {
                            options.Keypad = new PelmeRiaScrKeypad();
                        }

                        // Screen controllers get a text limit of 58 on V7to9 types and 64
                        // otherwise. Button texts get 21 fewer, for example 37 or 43.
                        if (FentevoDevices.IsScreenController(c.Type))
                        {
                            var isV7to9Controller = FentevoDevices.V7to9Controllers.Contains(c.Type);
                            if (isV7to9Controller)
                            {
                                options.MaxTexts = 58;
                                options.DefualtButtonText = "   ";
                            }
                            else
                            {
                                options.MaxTexts = 64;
                                options.DefualtButtonText = "???";
                            }
                            options.MaxTextButtons = options.MaxTexts - 21;
                            var keypad = SetupCustomScreenKeypads(c);
                            // PrepareTexts receives options, so MaxTexts, MaxTextButtons and the
                            // default button text must be set before this call. Texts are always
                            // sent.
                            options.Texts = PrepareTexts(keypad, c, options);
                            // The custom keypad replaces any empty keypad set above, but only when
                            // keypads were requested or the controller's KeypadModified parameter
                            // is the string "true".
                            if (taskData.SendKeypads || c.GetParameterValue("KeypadModified") == "true")
                                options.Keypad = keypad;
                        }
                        if (c.IsFingerController)
                        {
                            // Users with a template reader and no stored template location supply
                            // the templates to upload. Users is always set here, because finger
                            // controllers passed the users branch above.
                            var fingerTemplates = options.Users.Where(u => u.TemplateReader > 0 && u.TemplateLocationId == 0).Select(u=>u.ToPelmeRiaFingerTemplate()).ToList();
                            if (fingerTemplates.Count > 0)
                                options.FingerTemplates = fingerTemplates;
                        }

                        var joSetUsers = new FentevoOperationSetData(options);
                        joSetUsers.Name = "Sending data to " + c.GetFullPath();
                        joSetUsers.ControllerId = c.Id;
                        joSetUsers.ExternalReaderId = c.ExternalReaderId;
                        // SetDataOperationDone is attached before the operation starts, so
                        // completion is handled for every send.
                        joSetUsers.OnOperationDone += SetDataOperationDone;

                        // Each send is a separate child task weighted by 80 divided by the
                        // controller count, using integer division.
                        task.AttachChildTask(BackgroundTask.PelmeRiaOperationAction, joSetUsers, joSetUsers.Name, progressWeight).Start();
                        log.LogMessage(Message.MSG_BACKGROUND_STATUS_UPDATE, task.ToString(), c.ToString(), nameof(SendUsersForPlaces), null, 3);
                        // The stopwatch measures only the preparation in this loop body, restarted
                        // for each controller.
                        sw.Stop();
                        log.LogMessage(Message.MSG_REPORT_INFO, "Preparing data for controller " + c.Name + " took " + sw.ElapsedMilliseconds + " ms", "");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions while preparing any controller stop the loop. Child tasks that
                    // have already started are not affected here.
                    log.LogMessage(Message.MSG_BACKGROUND_ERROR_OCCURED, nameof(SendUsersForPlaces), ex);
                    task.Progress.Fail(ex.Message);
                    throw;
                }
            }
        }
    }
}
