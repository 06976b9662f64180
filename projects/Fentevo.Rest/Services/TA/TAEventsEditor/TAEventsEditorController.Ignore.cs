/*
 * Serves the time-attendance events editor's POST endpoints. One deletes a worker's worktime note.
 * The others switch the IgnoreInTA flag on one stored record: a hardware event, automatic
 * statistic, leave announcement, permit or overtime announcement. Each ignore handler takes the
 * global write lock and loads the record by request id. It checks license, session and rights
 * against the record's own user and start date, and requires a change reason when settings demand
 * one. Then, under the user's object lock and a database transaction, it updates the flag,
 * recomputes that user's days and records change info and a trace before committing. Where both
 * locks are taken, the global lock comes first and the transaction opens inside them.
 */
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Rest.Controllers;
using static Fentevo.Application.Repositories.TimetablesRepository;
using static Fentevo.Application.TA.TAUtils;
using static Fentevo.DAL.DBManager;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    public partial class TAEventsEditorController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Removes one worktime user note, identified by request.WorktimeUserNote.Id, for
        /// request.ForUserId. Rights are checked for the Process action against request.DateFrom
        /// and ForUserId before the note payload is inspected, so only callers that pass those
        /// checks can see the NoWorktimeUserNoteData status.
        /// </summary>
        [HttpPost("ta/taeventseditor/tauserstats/deleteworktimeusernote")]
        public TAEventsEditorResponse DeleteWorktimeUserNote(TAEventsEditorRequest request)
        {
            // Built with the parameterless constructor; nothing on the success path below assigns
            // to it, so it is returned as constructed.
            var response = new TAEventsEditorResponse();
            // Both checks receive the response by ref; if either returns false, the body is
            // skipped and that response is returned as is.
            if (checkLicenseAndSession(ref response) &&
                checkRights(ref response, AdminRight.ActionsEnum.Process, request.DateFrom, request.ForUserId))
            {
                // Guards the Id access below, since without the payload there is no note id to
                // look up.
                if (request.WorktimeUserNote is null)
                {
                    response.Status = TAEventsEditorResponse.NoWorktimeUserNoteData;
                    response.Message = "User note data missing from request.";
                    return response;
                }

                // The global write lock spans lookup, delete, trace and commit, so no other code
                // taking this lock can change the note between the ownership test and the delete.
                using (LockManager.Locker.WriteLock())
                {
                    // Opened inside the global lock, so the lock is still held when the
                    // transaction commits.
                    using (var transaction = dbHelper.BeginTransaction())
                    {
                        var worktimeUserNote = WorktimeUserNoteRepository.Get(request.WorktimeUserNote.Id);
                        // The note is deleted only when it exists and belongs to ForUserId, the
                        // user the rights check ran for. An unknown id or another user's note is
                        // passed over without an error status.
                        if (worktimeUserNote != null && worktimeUserNote.UserId == request.ForUserId)
                        {
                            WorktimeUserNoteRepository.Delete(worktimeUserNote);
                        }

                        // The trace is written and the transaction committed whether or not a note
                        // was deleted, so a request whose note was not found still leaves a Delete
                        // trace for ForUserId dated request.DateFrom.
                        SaveTraceMessage(ServiceIds.P_TAEventsEditor_DeleteWorktimeUserNote,
                            TraceAction.Delete, typeof(User),
                            request.ForUserId, "Delete worktime user note",
                            ServiceTraceTypes.VERBOSE, request.DateFrom);

                        transaction.Commit();
                        Log($"SaveWorktimeUserNote " + request.DateFrom.ToString());
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Sets or clears IgnoreInTA on one hardware event and recomputes that user's day. Rights
        /// are checked for the Input action on the event's own date and owner, not on any user
        /// named in the request.
        /// </summary>
        [HttpPost("TA/TAEventsEditor/IgnoreHardwareEvent")]
        public TAEventsEditorResponse IgnoreHardwareEvent(TAEventsEditorIgnoreRequest request)
        {
            // Here the global write lock is taken before the record lookup, so other holders of
            // this lock cannot change the fetched event before it is checked and updated.
            using (LockManager.Locker.WriteLock())
            {
                var response = new TAEventsEditorResponse(null, 0);

                // The record is fetched before the license and session checks, because the rights
                // check needs its date and user. An unknown id is therefore answered with
                // UnknownHardwareEvent even when those checks would fail.
                var hardwareEvent = HardwareEventsRepository.Select(request.Id);
                if (hardwareEvent == null)
                {
                    response.Status = TAEventsEditorResponse.UnknownHardwareEvent;
                    response.Message = "Unknown HardwareEvent: " + request.Id;
                    return response;
                }

                if (checkLicenseAndSession(ref response) &&
                    checkRights(ref response, AdminRight.ActionsEnum.Input, hardwareEvent.EventTime.Date, hardwareEvent.UserId))
                {
                    // When settings make a change reason mandatory, notes that are null, empty or
                    // whitespace stop the change with status -52 and the missing-reason
                    // translation key. This returns before the user lock and the transaction, so
                    // nothing is written.
                    if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
                    {
                        response.SetMessage(-52, "ta_missing_mandatory_change_reason");
                        return response;
                    }

                    var user = UsersRepository.GetUser(hardwareEvent.UserId);
                    // The user's own object write lock, nested inside the global lock, is held
                    // across the update, recompute and change logging.
                    using (user.Locker.ObjectWriteLock())
                    {
                        using (var transaction = dbHelper.BeginTransaction())
                        {
                            Log($"TAEventsEditorService.UpdateHardwareEvent: UserId=" + hardwareEvent.UserId + ", Id=" + request.Id + ", EventTime=" + hardwareEvent.EventTime);

                            // The "s" format gives a sortable timestamp of the form
                            // yyyy-MM-ddTHH:mm:ss, used as the event's label in both change texts.
                            var info = hardwareEvent.EventTime.ToString("s");

                            // oldVal must be built before the flag is overwritten below. For an
                            // ignored event that the request un-ignores, oldVal is the
                            // takit_ignore text plus the timestamp and newVal the
                            // takit_do_not_ignore text plus the same timestamp. Both use the
                            // configured default language, not the caller's.
                            string oldVal = TranslationManager.Translate(hardwareEvent.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + ' ' + info;
                            string newVal = TranslationManager.Translate(request.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + ' ' + info;

                            // The flag is assigned even when it already equals the request value;
                            // the update, recompute and logging then still run, with oldVal equal
                            // to newVal.
                            hardwareEvent.IgnoreInTA = request.IgnoreInTA;
                            HardwareEventsRepository.Update(hardwareEvent);

                            // Only the event's own day is recomputed: StartDay and EndDay are both
                            // the event date, while the navigator gets the full event time as both
                            // ends. Every ignore handler here sets DeleteManual true and
                            // SkipManual and OverwriteManual false, and takes month locking from
                            // the caller's session.
                            var inputInfo = new RecomputeInputInfo
                            {
                                CallerSessionData = sessionData,
                                UserId = hardwareEvent.UserId,
                                StartDay = hardwareEvent.EventTime.Date,
                                EndDay = hardwareEvent.EventTime.Date,
                                SkipManual = false,
                                OverwriteManual = false,
                                DeleteManual = true,
                                CheckMonthLocking = sessionData.CheckMonthLocking,
                                WorktimesNavigator = new Application.TA.TAWorktimesNavigator(hardwareEvent.UserId, hardwareEvent.EventTime, hardwareEvent.EventTime, true, true)
                            };
                            // Called after the repository update, so the recompute runs with the
                            // flag already changed in this request; the response result is later
                            // derived from this same inputInfo.
                            Recompute(inputInfo);

                            // Records the change against the user under the IgnorePunches action
                            // with the caller's notes, the before and after texts, and the event
                            // time as both start and end of the changed range.
                            AddChangeInfo(user, TaChangeActions.IgnorePunches, TaChangeProperties.Properties, request.ChangeInfo.Notes, oldVal, newVal, hardwareEvent.EventTime, hardwareEvent.EventTime);

                            // The trace message is newVal, so the trace shows the state after the
                            // change, dated at the event time.
                            SaveTraceMessage(ServiceIds.TAEventsEditorService_UpdateHardwareEvent,
                                TraceAction.Update, typeof(User),
                                hardwareEvent.UserId, newVal,
                                ServiceTraceTypes.VERBOSE, hardwareEvent.EventTime);

                            // Commit is the last database step; an exception from any earlier step
                            // leaves the using block without reaching it.
                            transaction.Commit();
                            // Attached only after a successful commit, as a one-element list built
                            // from the inputInfo passed to Recompute.
                            response.RecomputeResults = new() { inputInfo.ToRecomputeResult() };
                        }
                    }
                }

                // Carries either the status from a failed lookup or check, or the recompute
                // result.
                return response;
            }
        }

        /// <summary>
        /// Same flow as the hardware-event handler, but for an automatic statistic spanning
        /// fromDate to toDate. Rights are checked on fromDate, and the recompute covers every day
        /// of the span.
        /// </summary>
        [HttpPost("TA/TAEventsEditor/IgnoreAutomaticStatistic")]
        public TAEventsEditorResponse IgnoreAutomaticStatistic(TAEventsEditorIgnoreRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new TAEventsEditorResponse(null, 0);

                // Looked up before any license or rights check, so an unknown id is reported as
                // UnknownAutomaticStatistic first.
                var automaticStatistic = AutomaticStatisticsRepository.Select(request.Id);
                if (automaticStatistic == null)
                {
                    response.Status = TAEventsEditorResponse.UnknownAutomaticStatistic;
                    response.Message = "Unknown AutomaticStatistic: " + request.Id;
                    return response;
                }

                if (checkLicenseAndSession(ref response) &&
                    checkRights(ref response, AdminRight.ActionsEnum.Input, automaticStatistic.fromDate.Date, automaticStatistic.UserId))
                {
                    if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
                    {
                        response.SetMessage(-52, "ta_missing_mandatory_change_reason");
                        return response;
                    }

                    var user = UsersRepository.GetUser(automaticStatistic.UserId);
                    using (user.Locker.ObjectWriteLock())
                    {
                        using (var transaction = dbHelper.BeginTransaction())
                        {
                            Log($"TAEventsEditorService.UpdateAutomaticStatistic: UserId=" + automaticStatistic.UserId + ", Id=" + request.Id + ", fromDate=" + automaticStatistic.fromDate + ", toDate=" + automaticStatistic.toDate);

                            // StatId 0 is labelled with the translated mm_leave text. Any other id
                            // is looked up, and if no statistic is found the raw id is used, so a
                            // missing statistic 5 is labelled 5.
                            string statisticString = automaticStatistic.StatId == 0
                                ? TranslationManager.Translate("mm_leave", null, CodeksConfigManager.codeksDefaultLanguage)
                                : (StatisticsRepository.GetById(automaticStatistic.StatId)?.ToString() ?? automaticStatistic.StatId.ToString());
                            // Read before IgnoreInTA is assigned, so it reflects the statistic's
                            // state as stored.
                            string oldVal = TranslationManager.Translate(automaticStatistic.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + ' ' + statisticString;
                            string newVal = TranslationManager.Translate(request.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + ' ' + statisticString;

                            automaticStatistic.IgnoreInTA = request.IgnoreInTA;
                            AutomaticStatisticsRepository.Update(automaticStatistic);

                            // With fromDate at 22:00 one day and toDate at 06:00 the next,
                            // StartDay and EndDay are the two calendar dates, so both days are
                            // recomputed, while the navigator receives the exact times.
                            var inputInfo = new RecomputeInputInfo
                            {
                                CallerSessionData = sessionData,
                                UserId = automaticStatistic.UserId,
                                StartDay = automaticStatistic.fromDate.Date,
                                EndDay = automaticStatistic.toDate.Date,
                                SkipManual = false,
                                OverwriteManual = false,
                                DeleteManual = true,
                                CheckMonthLocking = sessionData.CheckMonthLocking,
                                WorktimesNavigator = new Application.TA.TAWorktimesNavigator(automaticStatistic.UserId, automaticStatistic.fromDate, automaticStatistic.toDate, true, true)
                            };
                            Recompute(inputInfo);

                            // The changed range is the statistic's full fromDate to toDate, unlike
                            // the single instant used for a hardware event.
                            AddChangeInfo(user, TaChangeActions.IgnoreAutomaticStatistic, TaChangeProperties.AutomaticStatistic, request.ChangeInfo.Notes, oldVal, newVal, automaticStatistic.fromDate, automaticStatistic.toDate);

                            // This trace call is given both ends of the span rather than a single
                            // time.
                            SaveTraceMessage(ServiceIds.TAEventsEditorService_UpdateAutomaticStatistic,
                                TraceAction.Update, typeof(User),
                                automaticStatistic.UserId, newVal,
                                ServiceTraceTypes.VERBOSE, automaticStatistic.fromDate, automaticStatistic.toDate);

                            transaction.Commit();
                            response.RecomputeResults = new() { inputInfo.ToRecomputeResult() };
                        }
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Toggles IgnoreInTA on a leave announcement. It adds a separate haveLicense check before
        /// the shared license, session and rights checks.
        /// </summary>
        [HttpPost("TA/TAEventsEditor/IgnoreLeaveAnnounce")]
        public TAEventsEditorResponse IgnoreLeaveAnnounce(TAEventsEditorIgnoreRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new TAEventsEditorResponse(null, 0);

                var leaveAnnounce = LeaveAnnouncesRepository.Select(request.Id);
                if (leaveAnnounce == null)
                {
                    response.Status = TAEventsEditorResponse.UnknownLeaveAnnounce;
                    response.Message = "Unknown LeaveAnnounce: " + request.Id;
                    return response;
                }

                // Runs after the lookup, so an unknown id is still reported as
                // UnknownLeaveAnnounce without this license. A failed check sets status -7 and
                // returns before any user lock or transaction.
                if (!CodeksConfigManager.haveLicense(7, 2))
                {
                    response.Status = -7;
                    response.Message = "Invalid license";
                    return response;
                }

                if (checkLicenseAndSession(ref response) &&
                    checkRights(ref response, AdminRight.ActionsEnum.Input, leaveAnnounce.DateFrom.Date, leaveAnnounce.UserId))
                {
                    if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
                    {
                        response.SetMessage(-52, "ta_missing_mandatory_change_reason");
                        return response;
                    }

                    var user = UsersRepository.GetUser(leaveAnnounce.UserId);
                    using (user.Locker.ObjectWriteLock())
                    {
                        using (var transaction = dbHelper.BeginTransaction())
                        {
                            Log($"TAEventsEditorService.UpdateLeaveAnnounce: UserId=" + leaveAnnounce.UserId + ", Id=" + leaveAnnounce.Id + ", DateFrom=" + leaveAnnounce.DateFrom + ", DateTo=" + leaveAnnounce.DateTo);

                            // Labelled as for automatic statistics: StatisticId 0 gives the
                            // translated mm_leave text, and any other id gives the statistic's
                            // text or, when none is found, the id itself.
                            string statisticString = leaveAnnounce.StatisticId == 0
                                ? TranslationManager.Translate("mm_leave", null, CodeksConfigManager.codeksDefaultLanguage)
                                : (StatisticsRepository.GetById(leaveAnnounce.StatisticId)?.ToString() ?? leaveAnnounce.StatisticId.ToString());
                            string oldVal = TranslationManager.Translate(leaveAnnounce.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + ' ' + statisticString;
                            string newVal = TranslationManager.Translate(request.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + ' ' + statisticString;

                            leaveAnnounce.IgnoreInTA = request.IgnoreInTA;
                            LeaveAnnouncesRepository.Update(leaveAnnounce);

                            // The recompute spans the calendar days from DateFrom to DateTo, the
                            // same range later passed to the change info.
                            var inputInfo = new RecomputeInputInfo
                            {
                                CallerSessionData = sessionData,
                                UserId = leaveAnnounce.UserId,
                                StartDay = leaveAnnounce.DateFrom.Date,
                                EndDay = leaveAnnounce.DateTo.Date,
                                SkipManual = false,
                                OverwriteManual = false,
                                DeleteManual = true,
                                CheckMonthLocking = sessionData.CheckMonthLocking,
                                WorktimesNavigator = new Application.TA.TAWorktimesNavigator(leaveAnnounce.UserId, leaveAnnounce.DateFrom, leaveAnnounce.DateTo, true, true)
                            };
                            Recompute(inputInfo);

                            AddChangeInfo(user, TaChangeActions.IgnoreLeaveAnnounce, TaChangeProperties.LeaveAnnounce, request.ChangeInfo.Notes, oldVal, newVal, leaveAnnounce.DateFrom, leaveAnnounce.DateTo);

                            SaveTraceMessage(ServiceIds.TAEventsEditorService_UpdateLeaveAnnounce,
                                TraceAction.Update, typeof(User),
                                leaveAnnounce.UserId, newVal,
                                ServiceTraceTypes.VERBOSE, leaveAnnounce.DateFrom, leaveAnnounce.DateTo);

                            transaction.Commit();
                            response.RecomputeResults = new() { inputInfo.ToRecomputeResult() };
                        }
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Toggles IgnoreInTA on a permit, guarded by its own license check; rights and recompute
        /// use the permit's fromTime and toTime.
        /// </summary>
        [HttpPost("TA/TAEventsEditor/IgnorePermit")]
        public TAEventsEditorResponse IgnorePermit(TAEventsEditorIgnoreRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new TAEventsEditorResponse(null, 0);

                var permit = PermitsRepository.Select(request.Id);
                if (permit == null)
                {
                    response.Status = TAEventsEditorResponse.UnknownPermit;
                    response.Message = "Unknown Permit: " + request.Id;
                    return response;
                }

                // A failed license check returns -7 before the shared checks, after an unknown id
                // has already been reported.
                if (!CodeksConfigManager.haveLicense(7, 3))
                {
                    response.Status = -7;
                    response.Message = "Invalid license";
                    return response;
                }

                if (checkLicenseAndSession(ref response) &&
                    checkRights(ref response, AdminRight.ActionsEnum.Input, permit.fromTime.Date, permit.UserId))
                {
                    if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
                    {
                        response.SetMessage(-52, "ta_missing_mandatory_change_reason");
                        return response;
                    }

                    var user = UsersRepository.GetUser(permit.UserId);
                    using (user.Locker.ObjectWriteLock())
                    {
                        using (var transaction = dbHelper.BeginTransaction())
                        {
                            Log($"TAEventsEditorService.UpdatePermit: UserId=" + permit.UserId + ", Id=" + permit.Id + ", fromTime=" + permit.fromTime + ", toTime=" + permit.toTime);

                            // Permits are labelled by the keypad button matching their key code.
                            KeypadButton keypadButton = GetKeypadButtonByKeyCode(permit.KeyCode);
                            // With no matching button the code is shown in brackets, so key code
                            // 12 with no button gives [12].
                            string permitString = keypadButton?.ToString() ?? ("[" + permit.KeyCode + "]");
                            string oldVal = TranslationManager.Translate(permit.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + ' ' + permitString;
                            string newVal = TranslationManager.Translate(request.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + ' ' + permitString;

                            permit.IgnoreInTA = request.IgnoreInTA;
                            PermitsRepository.Update(permit);

                            // fromTime and toTime are cut to dates, so a permit within one day
                            // recomputes just that day.
                            var inputInfo = new RecomputeInputInfo
                            {
                                CallerSessionData = sessionData,
                                UserId = permit.UserId,
                                StartDay = permit.fromTime.Date,
                                EndDay = permit.toTime.Date,
                                SkipManual = false,
                                OverwriteManual = false,
                                DeleteManual = true,
                                CheckMonthLocking = sessionData.CheckMonthLocking,
                                WorktimesNavigator = new Application.TA.TAWorktimesNavigator(permit.UserId, permit.fromTime, permit.toTime, true, true)
                            };
                            Recompute(inputInfo);

                            AddChangeInfo(user, TaChangeActions.IgnorePermit, TaChangeProperties.Permit, request.ChangeInfo.Notes, oldVal, newVal, permit.fromTime, permit.toTime);

                            SaveTraceMessage(ServiceIds.TAEventsEditorService_UpdatePermit,
                                TraceAction.Update, typeof(User),
                                permit.UserId, newVal,
                                ServiceTraceTypes.VERBOSE, permit.fromTime, permit.toTime);

                            transaction.Commit();
                            response.RecomputeResults = new() { inputInfo.ToRecomputeResult() };
                        }
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Toggles IgnoreInTA on an overtime announcement, following the permit handler: its own
        /// license check, a keypad-button label and a recompute from FromTime to ToTime.
        /// </summary>
        [HttpPost("TA/TAEventsEditor/IgnoreOvertimeAnnounce")]
        public TAEventsEditorResponse IgnoreOvertimeAnnounce(TAEventsEditorIgnoreRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new TAEventsEditorResponse(null, 0);

                var overtimeAnnounce = OvertimeAnnouncesRepository.Select(request.Id);
                if (overtimeAnnounce == null)
                {
                    response.Status = TAEventsEditorResponse.UnknownOvertimeAnnounce;
                    response.Message = "Unknown Overtime Announce: " + request.Id;
                    return response;
                }

                // Checked after the lookup; a missing license returns -7 without touching the
                // record.
                if (!CodeksConfigManager.haveLicense(7, 16))
                {
                    response.Status = -7;
                    response.Message = "Invalid license";
                    return response;
                }

                if (checkLicenseAndSession(ref response) &&
                    checkRights(ref response, AdminRight.ActionsEnum.Input, overtimeAnnounce.FromTime.Date, overtimeAnnounce.UserId))
                {
                    if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
                    {
                        response.SetMessage(-52, "ta_missing_mandatory_change_reason");
                        return response;
                    }

                    var user = UsersRepository.GetUser(overtimeAnnounce.UserId);
                    using (user.Locker.ObjectWriteLock())
                    {
                        using (var transaction = dbHelper.BeginTransaction())
                        {
                            Log($"TAEventsEditorService.UpdateOvertimeAnnounce: UserId=" + overtimeAnnounce.UserId + ", Id=" + overtimeAnnounce.Id + ", fromTime=" + overtimeAnnounce.FromTime + ", toTime=" + overtimeAnnounce.ToTime);

                            // Falls back to the bracketed key code when no keypad button matches.
                            KeypadButton keypadButton = GetKeypadButtonByKeyCode(overtimeAnnounce.KeyCode);
                            string overtimeString = keypadButton?.ToString() ?? ("[" + overtimeAnnounce.KeyCode + "]");
                            string oldVal = TranslationManager.Translate(overtimeAnnounce.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + ' ' + overtimeString;
                            string newVal = TranslationManager.Translate(request.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + ' ' + overtimeString;

                            overtimeAnnounce.IgnoreInTA = request.IgnoreInTA;
                            OvertimeAnnouncesRepository.Update(overtimeAnnounce);

                            // StartDay and EndDay are the calendar dates of FromTime and ToTime,
                            // so an overtime span crossing midnight recomputes both days.
                            var inputInfo = new RecomputeInputInfo
                            {
                                CallerSessionData = sessionData,
                                UserId = overtimeAnnounce.UserId,
                                StartDay = overtimeAnnounce.FromTime.Date,
                                EndDay = overtimeAnnounce.ToTime.Date,
                                SkipManual = false,
                                OverwriteManual = false,
                                DeleteManual = true,
                                CheckMonthLocking = sessionData.CheckMonthLocking,
                                WorktimesNavigator = new Application.TA.TAWorktimesNavigator(overtimeAnnounce.UserId, overtimeAnnounce.FromTime, overtimeAnnounce.ToTime, true, true)
                            };
                            Recompute(inputInfo);

                            AddChangeInfo(user, TaChangeActions.IgnoreOvertimeAnnounce, TaChangeProperties.OvertimeAnnounce, request.ChangeInfo.Notes, oldVal, newVal, overtimeAnnounce.FromTime, overtimeAnnounce.ToTime);

                            SaveTraceMessage(ServiceIds.TAEventsEditorService_UpdateOvertimeAnnounce,
                                TraceAction.Update, typeof(User),
                                overtimeAnnounce.UserId, newVal,
                                ServiceTraceTypes.VERBOSE, overtimeAnnounce.FromTime, overtimeAnnounce.ToTime);

                            // Commit follows the recompute, change info and trace, in the same
                            // order as the other ignore handlers.
                            transaction.Commit();
                            response.RecomputeResults = new() { inputInfo.ToRecomputeResult() };
                        }
                    }
                }

                // Returns either the early error status or the response holding one recompute
                // result.
                return response;
            }
        }
    }
}
