/*
 * Applies a manual time-attendance correction: either toggling whether recorded hardware events
 * are ignored, or writing an entry/exit interval, day record, standby or worktime for one or many
 * users. The request is checked for license, session, rights and a change reason, then validated
 * for places, times, statistic period and confirmation prompts while a global write lock is held.
 * Each target user is then processed in parallel under its own object lock and database
 * transaction. In that step the method writes the records for one day or for every day in a range,
 * adds lateness intervals, recalculates sums and saldo, removes lunch orders on absence, and
 * stores a change trace. All workers write into the same response object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    [ApiController]
    public partial class TAEventsEditorController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Runs the whole edit and returns the response that carries its result. It returns early
        /// with a status and message at the first failed validation. updateType chooses the record
        /// kind: worktime edits the day's existing interval, and dayrecord, standby or any other
        /// value adds a new record unless WorktimeId names an existing one. serviceId only labels
        /// the trace entries. The request is changed in place, since place ids, WorktimeId and
        /// StatId can be overwritten, so callers should not reuse it afterwards.
        /// </summary>
        private TAEventsEditorResponse UpdateWorktime(TAEventsEditorUpdateIntervalRequest request, WorktimesRecordType updateType, ServiceIds serviceId = ServiceIds.TAEventsEditor)
        {
            // A fresh response is filled by every branch. When all steps succeed, its status is
            // whatever the response type sets by default.
            TAEventsEditorResponse response = new TAEventsEditorResponse();
            // Rights are checked on the union of UserIds and ForUserId with non-positive ids
            // dropped. Union also removes duplicates, so UserIds {5, 7} with ForUserId 5 checks
            // users 5 and 7 for InsertEdit from DateFrom.
            if (checkLicenseAndSession(ref response) && checkRights(ref response, AdminRight.ActionsEnum.InsertEdit, request.DateFrom, request.UserIds.Union(new int[] { request.ForUserId }).Where(id => id > 0).ToList()))
            {
                // When the settings require a reason, a missing, empty or whitespace-only note
                // rejects the request before any lock is taken.
                if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
                {
                    response.SetMessage(FentevoService.SoapStatus.InvalidObject, "ta_missing_mandatory_change_reason");
                    return response;
                }

                // The global write lock covers the validation and the whole parallel update.
                // Parallel.ForEach returns only after every user has finished, so the lock is
                // released only when all workers are done.
                using (LockManager.Locker.WriteLock())
                {
                    // The user behind ForUserId is used to resolve default places, for the
                    // default-timetable check and, in the ignore path, as the object lock owner.
                    User changingUser = UsersRepository.GetUser(request.ForUserId);

                    // When ignore requests are present, the method toggles those events,
                    // recomputes one day and returns. None of the interval fields in the request
                    // are used in that case.
                    if (request.IgnoreEventRequests.Count > 0)
                    {
                        // The lock check uses ForUserId and the start day; each event's own user
                        // and day are checked in the loop below.
                        if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(request.ForUserId, request.startDate))
                        {
                            response.Status = FentevoService.SoapStatus.EditingAlreadyLocked;
                            response.Message = "csm_editing_already_locked";
                            response.Translated = false;
                            return response;
                        }

                        // All ignore toggles in this request go into one change record, with one
                        // detail line per event.
                        TAChangeInfo changeInfo = FillBasicChangeInfo(request, changingUser);
                        changeInfo.ChangeAction = TaChangeActions.TAEE;
                        // The ForUserId object lock is taken before the transaction, which is the
                        // same order the parallel workers use, so that user's worktimes cannot
                        // change while the events are edited.
                        using (changingUser.Locker.ObjectWriteLock())
                        {
                            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                            {
                                // Only events owned by one of the requested users may be toggled.
                                // An event id that belongs to anyone else is treated the same as
                                // an unknown id.
                                HashSet<int> editableUserIds = new HashSet<int>(request.UserIds.Union(new int[] { request.ForUserId }).Where(id => id > 0));
                                foreach (TAEventsEditorIgnoreRequest ignoreRequest in request.IgnoreEventRequests)
                                {
                                    HardwareEvent hardEvent = HardwareEventsRepository.Select(ignoreRequest.Id);
                                    // A bad event does not stop the loop. The remaining events are
                                    // still saved and committed, and the response keeps the error
                                    // status of the last event that failed. For example, with ids
                                    // A, B and C where B is unknown, A and C are updated and the
                                    // response reports InvalidKey for B.
                                    if (hardEvent == null || !editableUserIds.Contains(hardEvent.UserId))
                                    {
                                        response.Status = FentevoService.SoapStatus.InvalidKey;
                                        response.Message = "Unknown HardwareEvent, can't change ignore: " + ignoreRequest.Id;
                                        log.LogMessage(Message.Error, response.Message);
                                        continue;
                                    }
                                    // Each event is checked against month locking for its own user
                                    // and time. A locked event is skipped, but the other events in
                                    // the request still go through.
                                    if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(hardEvent.UserId, hardEvent.EventTime))
                                    {
                                        response.Status = FentevoService.SoapStatus.EditingAlreadyLocked;
                                        response.Message = "csm_editing_already_locked";
                                        response.Translated = false;
                                        continue;
                                    }
                                    Log("Ignore event, UserId=" +  hardEvent.UserId + ", Id=" + ignoreRequest.Id + ", EventTime=" + hardEvent.EventTime);
                                    // The "s" format gives a sortable timestamp such as
                                    // 2000-01-31T08:15:00. The same timestamp is added to both the
                                    // old and the new description, so the trace shows which event
                                    // changed.
                                    String eventTime = hardEvent.EventTime.ToString("s");
                                    // Old and new texts are translated into the configured default
                                    // language, not the session language. This keeps stored trace
                                    // values consistent across users.
                                    String oldValue = TranslationManager.Translate(hardEvent.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + " " + eventTime;
                                    String newValue = TranslationManager.Translate(ignoreRequest.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + " " + eventTime;
                                    hardEvent.IgnoreInTA = ignoreRequest.IgnoreInTA;
                                    HardwareEventsRepository.Update(hardEvent);
                                    TaChangeInfoDetail changeDetail = new TaChangeInfoDetail { ChangedProperty = TaChangeProperties.TAEE_event, OldValue = oldValue, NewValue = newValue };
                                    changeInfo.Details.Add(changeDetail);
                                    SaveTraceMessage(serviceId, TraceAction.Change, typeof(User), hardEvent.UserId, newValue, dateParamFrom: hardEvent.EventTime);
                                }
                                // The change record is stored even when every event was skipped
                                // and it holds no details.
                                TaTraceRerpository.Add(changeInfo);

                                // Only ForUserId and only startDate are recomputed, inside the
                                // same transaction as the event updates. The navigator is built
                                // for that single day.
                                RecomputeInputInfo recomputeInputInfo = new RecomputeInputInfo
                                {
                                    CallerSessionData = sessionData,
                                    UserId = request.ForUserId,
                                    StartDay = request.startDate,
                                    EndDay = request.startDate,
                                    SkipManual = false,
                                    OverwriteManual = false,
                                    DeleteManual = true,
                                    CheckMonthLocking = sessionData.CheckMonthLocking,
                                    WorktimesNavigator = new TAWorktimesNavigator(request.ForUserId, request.startDate, request.startDate, true, true)
                                };
                                TAUtils.Recompute(recomputeInputInfo);
                                // The commit comes after Recompute, so the event flags and the
                                // recomputed worktimes are stored together or not at all.
                                transaction.Commit();

                                // The result of the recompute is returned to the client so it can
                                // refresh the affected day.
                                response.RecomputeResults = new List<RecomputeResult> { recomputeInputInfo.ToRecomputeResult() };

                                return response;
                            }
                        }


                    }

                    // A place id of -1 asks for a default. The code tries the department's default
                    // passage of the changing user first, then the first TA location for ForUserId
                    // on DateFrom, and finally falls back to 0. Both entry and exit then get the
                    // same resolved id.
                    if (request.EntryPlaceId == -1 || request.ExitPlaceId == -1)
                    {
                        request.EntryPlaceId = DepartmentsRepository.Get(changingUser?.DepartmentId ?? 0)?.DefaultPassageId ?? 0;
                        if (request.EntryPlaceId == 0)
                        {
                            request.EntryPlaceId = PlacesRepository.GetTAUserLocations(request.ForUserId, request.DateFrom)?.FirstOrDefault()?.Id ?? 0;
                        }
                        request.ExitPlaceId = request.EntryPlaceId;
                    }
                    // A place id of 0 means no location. This is allowed only when the user's
                    // group has a default timetable at the relevant time. The entry time is
                    // checked when the entry place is 0, otherwise the exit time. When no matching
                    // time is set, no check is made.
                    if (request.EntryPlaceId == 0 || request.ExitPlaceId == 0)
                    {
                        DateTime eventTime = DateTime.MinValue;
                        if (request.EntryPlaceId == 0 && request.EntryTime > DateTime.MinValue)
                            eventTime = request.EntryTime;
                        else if (request.ExitPlaceId == 0 && request.ExitTime > DateTime.MinValue)
                            eventTime = request.ExitTime;

                        if (eventTime != DateTime.MinValue &&
                            !AccessGroupsRepository.UserHasDefaultTimetable(changingUser.Id, eventTime))
                        {
                            // The translation has an inline fallback text. %s1 is replaced with
                            // the user's name so the client can show the message without
                            // translating it again.
                            string msg = TranslationManager.Translate("mm_cannot_save_undefined_location_for_group_without_default_timetable", "Cannot save with undefined location for user %s1 because the group does not have a default timetable", sessionData.Language);
                            msg = msg.Replace("%s1", changingUser.LastAndFirstName);
                            response.Status = FentevoService.SoapStatus.PlaceDoesNotHaveAssignedTimetable;
                            response.Message = msg;
                            return response;
                        }
                    }
                    Place entryPlace = null;
                    if (request.EntryPlaceId > 0)
                    {
                        entryPlace = PlacesRepository.GetPlace(request.EntryPlaceId);
                    }

                    // Any non-zero entry place must exist and be of type Gate. Because -1 has
                    // already been replaced, this rejects unknown ids and negative values other
                    // than -1.
                    if ((request.EntryPlaceId != 0) && ((entryPlace == null) || (entryPlace.Type != PlaceTypes.Gate)))
                    {
                        response.Status = FentevoService.SoapStatus.UnknownEntryPlace;
                        response.Message = "ta_unknown_entry_passage";
                        response.Translated = false;
                        return response;
                    }

                    // The exit place is validated when it is non-zero. The block is also entered
                    // for an entry day before today that has an exit time, but the inner check
                    // still tests only a non-zero exit place.
                    if ((request.ExitPlaceId != 0) || (request.EntryTime.Date < DateTime.Today && request.ExitTime > DateTime.MinValue))
                    {
                        Place exitPlace = null;
                        if (request.ExitPlaceId > 0)
                        {
                            exitPlace = PlacesRepository.GetPlace(request.ExitPlaceId);
                        }
                        if ((request.ExitPlaceId != 0) && ((exitPlace == null) || (exitPlace.Type != PlaceTypes.Gate)))
                        {
                            response.Status = FentevoService.SoapStatus.UnknownExitPlace;
                            response.Message = "ta_unknown_exit_passage";
                            response.Translated = false;
                            return response;
                        }
                    }


                    // An open interval, where the exit is MinValue, skips this check. When both
                    // times are set, an entry after the exit is rejected.
                    if (request.ExitTime > DateTime.MinValue && request.EntryTime > request.ExitTime)
                    {
                        response.Status = FentevoService.SoapStatus.ExitBeforeEntry;
                        response.Message = "ta_exit_before_entry";
                        response.Translated = false;
                        return response;
                    }


                    // The entry date must fall between the day before startDate and two days after
                    // it. For startDate on the 10th, entries dated the 9th through the 12th are
                    // accepted and the 8th or the 13th is rejected.
                    if (request.EntryTime > DateTime.MinValue && (request.startDate.Date.AddDays(-1) > request.EntryTime.Date || request.startDate.Date.AddDays(2) < request.EntryTime.Date))
                    {
                        response.Message = "Invalid Entry Date - can be same or next day as Start  Date.";
                        response.Status = FentevoService.SoapStatus.Failed;
                        return response;
                    }

                    // The exit date may be startDate or up to two days after it. Multi-day
                    // requests skip this check because their exit time is applied to every day in
                    // the range.
                    if (request.ExitTime > DateTime.MinValue && (request.startDate.Date > request.ExitTime.Date ||
                        request.startDate.Date.AddDays(2) < request.ExitTime.Date) && !request.IsMultipleDays)
                    {
                        response.Message = "Invalid Exit Date - can be same or next day as Start  Date.";
                        response.Status = FentevoService.SoapStatus.Failed;
                        return response;
                    }

                    // A known interval makes this an interval record whose statistic comes from
                    // the interval. When no interval is found, the record uses request.StatId,
                    // which must then exist.
                    Interval interval = TimetablesRepository.GetInterval(request.IntervalId);
                    if (interval == null)
                    {
                        Statistic statistic = StatisticsRepository.GetById(request.StatId);
                        if (statistic == null)
                        {
                            response.Status = FentevoService.SoapStatus.UnknownStatistics;
                            response.Message = "Unknown statistic. StatId=" + request.StatId;
                            return response;
                        }

                        DateTime zeroDate = new DateTime(2001, 1, 1);
                        // Only statistics with both a start and an end date after the fixed
                        // threshold date are limited to a period. Any other statistic can be
                        // logged on any date.
                        if ((statistic.StatisticStartDate > zeroDate) && (statistic.StatisticEndDate > zeroDate))
                        {
                            // Only months and days are compared, never years. When both the
                            // DateFrom month and the DateTo month lie strictly inside the
                            // statistic's months, the request passes without the day checks.
                            if (!(statistic.StatisticStartDate.Month <
                                  request.DateFrom.Month && request.DateFrom.Month <
                                  statistic.StatisticEndDate.Month &&
                                  statistic.StatisticStartDate.Month < request.DateTo.Month && request.DateTo.Month <
                                  statistic.StatisticEndDate.Month))
                            {
                                // On the boundary months, the day rules apply: a DateFrom before
                                // the start day, or a DateTo on or after the end day, is rejected.
                                // For a statistic from 10 March to 20 June, 5 March is rejected,
                                // 15 March to 19 June passes, and a DateTo of 20 June is rejected.
                                if ((statistic.StatisticStartDate.Day > request.DateFrom.Day &&
                                     statistic.StatisticStartDate.Month == request.DateFrom.Month)
                                    ||
                                    (statistic.StatisticEndDate.Day <= request.DateTo.Day &&
                                     statistic.StatisticEndDate.Month == request.DateTo.Month))
                                {
                                    response.Status = FentevoService.SoapStatus.FailedStatisticCannotBeLogInThisPeriod;
                                    response.Message = "Statistic cannot be logged in this period";
                                    return response;
                                }
                                // Months outside the statistic's range are rejected. For the March
                                // to June example, a DateTo in July fails here.
                                if (!((statistic.StatisticStartDate.Month <= request.DateFrom.Month &&
                                       request.DateFrom.Month <= statistic.StatisticEndDate.Month
                                      ) &&
                                      (statistic.StatisticStartDate.Month <= request.DateTo.Month &&
                                       request.DateTo.Month <= statistic.StatisticEndDate.Month)))
                                {
                                    response.Status = FentevoService.SoapStatus.FailedStatisticCannotBeLogInThisPeriod;
                                    response.Message = "Statistic cannot be logged in this period";
                                    return response;
                                }
                            }
                        }
                    }

                    // Adding to several users with Confirm set returns a confirmation prompt
                    // instead of saving. The message "confirm" together with Failed status marks
                    // it as a question rather than an error.
                    if (request.Confirm && request.UserIds.Count > 0)
                    {
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.Status = FentevoService.SoapStatus.Failed;
                        response.Message = "confirm";
                        response.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_add_interval_to_multiple_users", false, 0));
                        return response;
                    }

                    // This applies only to the only-entry statistic. Confirm with several users
                    // has already returned above, so here the prompt or the replacement concerns a
                    // single user.
                    if ((request.Confirm || request.Confirmed) && request.StatId == TASettings.StatisticOnlyEntry.Id)
                    {
                        // The ForUserId object lock is held while reading the timetable and
                        // default statistic, so the result is consistent with that user's current
                        // data.
                        using (changingUser.Locker.ObjectWriteLock())
                        {
                            TAWorktimesNavigator worktimesNavigator = new TAWorktimesNavigator(request.ForUserId, request.startDate);
                            Timetable timetable = worktimesNavigator.GetTimetable(request.EntryPlaceId, request.startDate);
                            // Without a timetable for the entry place on startDate, no default
                            // statistic can be worked out, so the request fails.
                            if (timetable == null)
                            {
                                response.Message = "ta_user_without_timetable";
                                response.Translated = false;
                                response.Status = FentevoService.SoapStatus.UserHasNoTimetable;
                                return response;
                            }

                            Statistic defaultStatistic = worktimesNavigator.GetDefaultStatistic(request.EntryPlaceId, request.startDate);
                            // The default statistic falls back to the work-time statistic in two
                            // cases: when it equals the timetable's no-work statistic, or when the
                            // timetable has none and the default is "not present". This way the
                            // proposed replacement is always a working statistic.
                            if ((defaultStatistic.Id == timetable.NoWOStatId) ||
                                (timetable.NoWOStatId == 0 &&
                                 defaultStatistic.Id == TASettings.StatisticNotPresent.Id))
                                defaultStatistic = TASettings.StatisticWorkTime;

                            // Confirmed silently replaces StatId with the default. Confirm alone
                            // returns the translated question with the statistic's name and
                            // description.
                            if (request.Confirmed)
                            {
                                request.StatId = defaultStatistic.Id;
                            }
                            else
                            {
                                string msg =
                                    TranslationManager.Translate(
                                        "am_stat_add_entry_exit_confirm_default_worktime_change",
                                        "Do you want to change statistic to %s1?",
                                        sessionData.Language);
                                response.ClientMessage = new List<MessageToTranslate>();
                                response.Status = FentevoService.SoapStatus.Failed;
                                response.Message = "confirm";
                                response.AddMessagePart(
                                    new MessageToTranslate(
                                        msg.Replace("%s1",
                                            "\"" + defaultStatistic.Name + " - " + defaultStatistic.Description +
                                            "\""), true, 0));
                                return response;
                            }
                        }
                    }

                    List<int> userIdList = new List<int>();

                    // The shared trace text is built once from the request dates, in the
                    // configured short date pattern, and the name of the requested statistic.
                    string traceMessage = "Changes for: date from: " + request.DateFrom.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " date to: " + request.DateTo.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " statistic: " + StatisticsRepository.GetStatName(request.StatId);
                    // In multi-user mode, WorktimeId is reset to 0, so each user gets the day's
                    // interval or a new record instead of an edit of one specific record id.
                    if (request.UserIds.Count > 0)
                    {
                        request.WorktimeId = 0;
                        userIdList.AddRange(request.UserIds);
                        // ForUserId is only validated here, not added. In multi-user mode the
                        // users edited are exactly those in UserIds.
                        if (!userIdList.Contains(request.ForUserId))
                        {
                            if (request.ForUserId <= 0)
                            {
                                response.Status = FentevoService.SoapStatus.UnknownUser;
                                response.Message = "Unknown user. Id=" + request.ForUserId;
                                return response;
                            }
                            User user = FentevoObjectCollection<User>.Get(request.ForUserId);
                            if (user == null)
                            {
                                response.Message = "Failed, unknown user. Id=" + request.ForUserId;
                                response.Status = FentevoService.SoapStatus.UnknownUser;
                                return response;
                            }
                        }

                        // One summary trace with object id 0 is written for the whole multi-user
                        // change. Each user later gets a child trace of its own.
                        SaveTraceMessage(serviceId, TraceAction.Change, typeof (User), 0, "Multi user. " + traceMessage, dateParamFrom: request.DateFrom, dateParamTo: request.DateTo);
                    }
                    else
                    {
                        userIdList.Add(request.ForUserId);
                        SaveTraceMessage(serviceId, TraceAction.Change, typeof (User), request.ForUserId, traceMessage, dateParamFrom: request.DateFrom, dateParamTo: request.DateTo);
                    }
                    // Non-positive ids and duplicates are removed, so each user is processed at
                    // most once. An input of {3, 3, 0, 8} gives {3, 8}.
                    userIdList = userIdList.Where(id => id > 0).Distinct().ToList();

                    Log("TAEventsEditorService.UpdateWorktime: UserIds=(" + string.Join(", ", userIdList) + "), StartDay=" + request.startDate);

                    // The number of concurrent workers is capped by the configured
                    // MaxParallelThreads.
                    OperationParallelData operationData = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);
                    // Each user is handled independently, with its own object lock, transaction
                    // and navigator. A return inside this lambda ends only that user's work,
                    // before Commit. Other users keep their committed changes.
                    Parallel.ForEach(userIdList, operationData.parallelOptions, userId => 
                    {
                        if (userId <= 0) // asi nikdy nenastane
                        {
                            response.Status = FentevoService.SoapStatus.UnknownUser;
                            response.Message = "Invalid userId:" + userId;
                            Log("TAEventsEditorService.UpdateWorktime: Invalid userId: " + userId);
                        }
                        else
                        {
                            User user = FentevoObjectCollection<User>.Get(userId);
                            if (user == null)
                            {
                                response.Message = "Failed, unknown user. Id=" + userId;
                                response.Status = FentevoService.SoapStatus.UnknownUser;
                                Log("TAEventsEditorService.UpdateWorktime: Unknown userId: " + userId);
                            }
                            else
                            {
                                // The per-user lock is taken before the transaction begins, which
                                // matches the order used in the ignore path.
                                using (user.Locker.ObjectWriteLock())
                                {
                                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                                    {
                                        // The navigator covers startDate through DateTo, so both
                                        // single-day and multi-day edits and the later
                                        // recalculation read through the same cached view.
                                        TAWorktimesNavigator worktimesNavigator = new TAWorktimesNavigator(user.Id, request.startDate, request.DateTo);
                                        // Users whose period is locked are collected under a
                                        // single "Period locked" heading. The lock on the shared
                                        // response makes sure only the first worker creates the
                                        // list and sets the status, and that every name is
                                        // appended.
                                        if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, request.startDate))
                                        {
                                            lock (response)
                                            {
                                                if (response.ClientMessage == null)
                                                {
                                                    response.Status = FentevoService.SoapStatus.EditingAlreadyLocked;
                                                    response.ClientMessage = new List<MessageToTranslate>();
                                                    response.AddMessagePart(new MessageToTranslate("Period locked for users:" + Environment.NewLine, true, 0));
                                                }
                                                response.AddMessagePart(new MessageToTranslate(user.LastAndFirstName + Environment.NewLine, true, 0));
                                            }

                                            return;
                                        }
                                        // Each user gets a separate change record, filled from the
                                        // request and that user.
                                        TAChangeInfo changeInfo = FillBasicChangeInfo(request, user);
                                        // A timetable change through the shift schedule is applied
                                        // only to worktime updates and only when the shifts module
                                        // is licensed.
                                        if (updateType == WorktimesRecordType.worktime && CodeksConfigManager.haveLicense(LicenseGroups.TimeAttendance, LicenseModules.TA_Shifts))
                                        {
                                            DateTime dayToFind = request.startDate.Date;
                                            Shift userShift = worktimesNavigator.GetShift(request.EntryPlaceId, dayToFind, null);

                                            // Only a shift that belongs to this user can be
                                            // edited. When the day has no schedule entry yet, a
                                            // new one is created for the shift and day before the
                                            // timetable is compared.
                                            if (userShift != null && userShift.ForUserId == user.Id)
                                            {
                                                ShiftSchedule originalSchedule = ShiftsRepository.GetShiftSchedules(userShift.Id, dayToFind, dayToFind).FirstOrDefault();

                                                if (originalSchedule == null)
                                                {
                                                    originalSchedule = new ShiftSchedule { ShiftId = userShift.Id, ScheduleDay = dayToFind };
                                                }

                                                // The new timetable is saved only when it differs.
                                                // The old and new timetable names go into the change
                                                // record, and a missing timetable is recorded as
                                                // null.
                                                if (originalSchedule.TimetableId != request.TimetableId)
                                                {
                                                    Timetable ot = TimetablesRepository.Get(originalSchedule.TimetableId);
                                                    Timetable nt = TimetablesRepository.Get(request.TimetableId);


                                                    originalSchedule.TimetableId = request.TimetableId;
                                                    ShiftsRepository.SaveShiftSchedule(originalSchedule);

                                                    TaChangeInfoDetail ssd = new TaChangeInfoDetail
                                                    {
                                                        ChangedProperty = TaChangeProperties.AM_timetable,
                                                        OldValue = ot?.Name,
                                                        NewValue = nt?.Name
                                                    };

                                                    changeInfo.Details.Add(ssd);
                                                }
                                            }
                                            else
                                            {
                                                // Asking for a timetable for a user without an
                                                // individual shift skips that user. The user's name
                                                // is added to a shared list, with the heading added
                                                // once. A TimetableId of 0 lets the edit continue
                                                // without any schedule change.
                                                if (request.TimetableId > 0)
                                                {
                                                    lock (response)
                                                    {
                                                        if (response.ClientMessage == null)
                                                        {
                                                            response.Status = FentevoService.SoapStatus.TimetableOperationRequiresShiftScheduleForEMP;
                                                            response.ClientMessage = new List<MessageToTranslate>();
                                                            response.AddMessagePart(new MessageToTranslate("ta_users_without_individual_shift", false, 0));
                                                        }
                                                        response.AddMessagePart(new MessageToTranslate(Environment.NewLine + user.LastAndFirstName, true, 0));
                                                    }
                                                    return;
                                                }

                                            }
                                        }

                                        // The day's existing interval supplies the entry place.
                                        // The quota place comes from that interval's start day.
                                        // Both are used to split the requested span into lateness
                                        // intervals.
                                        Worktime intervalForAllUsers = worktimesNavigator.GetDayInterval(request.startDate);
                                        int normalPositionForQuotaPlaceId = worktimesNavigator.GetDayQuotaPlaceId(intervalForAllUsers.startDay);

                                        List<IntervalDuration> durationIntervals = TAUtils.GetLatenessIntervals(interval, normalPositionForQuotaPlaceId, intervalForAllUsers.EventInPlaceId, true, true,
                                            request.startDate, request.EntryTime, request.ExitTime, request.EntryTime, request.ExitTime, worktimesNavigator);

                                        IntervalDuration firstInterval = durationIntervals.FirstOrDefault();
                                        DateTime calcEntryDateTime = request.EntryTime;
                                        DateTime calcExitDateTime = request.ExitTime;
                                        // Lateness is applied only when the first computed
                                        // interval has a positive length or an open end. In that
                                        // case its in and out times replace the requested ones.
                                        bool addLateness = request.AddLateness &&
                                                           (firstInterval != null &&
                                                            (firstInterval.InTime < firstInterval.OutTime || firstInterval.OutTime == DateTime.MinValue));
                                        if (request.AddLateness && addLateness)
                                        {
                                            calcEntryDateTime = firstInterval.InTime;
                                            calcExitDateTime = firstInterval.OutTime;
                                        }

                                        Worktime worktime = null;
                                        Worktime oldWorktime = null;

                                        // When lateness was requested but no usable first interval
                                        // exists, no record is written for this user. Sums, saldo,
                                        // the trace and the commit still run, and the diff is
                                        // built from null records.
                                        if (!request.AddLateness || addLateness)
                                        {
                                            // In multi-day mode, the time-of-day of the entry and
                                            // exit is applied to every day from DateFrom to
                                            // DateTo, subject to the day filters.
                                            if (request.IsMultipleDays)
                                            {
                                                changeInfo.DateFrom = request.DateFrom;
                                                changeInfo.DateTo = request.DateTo;
                                                // Entry and exit are turned into minutes after
                                                // midnight and placed on DateFrom. For entry 22:00
                                                // and exit 06:00, eMinutes is 1320 and xMinutes is
                                                // 360, so slE is DateFrom at 22:00.
                                                int eMinutes = request.EntryTime.Hour * 60 + request.EntryTime.Minute;
                                                int xMinutes = request.ExitTime.Hour * 60 + request.ExitTime.Minute;
                                                DateTime slE = request.DateFrom.AddMinutes(eMinutes);

                                                DateTime minDateTime = new DateTime(1, 1, 1, 0, 0, 0);
                                                // An exit equal to MinValue stays open and is never
                                                // shifted. Otherwise the exit starts on DateFrom at
                                                // its own time of day, for example DateFrom at
                                                // 06:00.
                                                DateTime sxE = DateTime.Compare(request.ExitTime, minDateTime) == 0 ? minDateTime : request.DateFrom.AddMinutes(xMinutes);

                                                // cross day, plus one day
                                                if (eMinutes > xMinutes && sxE != minDateTime)
                                                    sxE = sxE.AddDays(1);

                                                DateTime lastDay = request.DateTo;
                                                // The loop includes DateTo. slE and sxE move forward
                                                // together, so an overnight span keeps its day
                                                // offset on every day.
                                                while (slE.Date <= lastDay.Date)
                                                {
                                                    // Lateness intervals are recomputed for each day
                                                    // from that day's existing interval and the shifted
                                                    // times.
                                                    intervalForAllUsers = worktimesNavigator.GetDayInterval(slE.Date);
                                                    durationIntervals = TAUtils.GetLatenessIntervals(interval, normalPositionForQuotaPlaceId, intervalForAllUsers.EventInPlaceId, true, true,
                                                        slE.Date, slE, sxE, slE, sxE, worktimesNavigator);

                                                    firstInterval = durationIntervals.FirstOrDefault();
                                                    calcEntryDateTime = slE;
                                                    calcExitDateTime = sxE;
                                                    if (request.AddLateness && addLateness && firstInterval != null)
                                                    {
                                                        calcEntryDateTime = firstInterval.InTime;
                                                        calcExitDateTime = firstInterval.OutTime;
                                                    }

                                                    // Each filter is active only when its flag is set. A
                                                    // day is skipped if it is a rest day, a holiday or a
                                                    // weekend day at the day's entry place, and skipped
                                                    // days still advance the loop.
                                                    if ((request.onlyIfWorkObligation == false || worktimesNavigator.IsRestday(intervalForAllUsers.EventInPlaceId, slE) == false) &&
                                                        (request.onlyIfNotHoliday == false || worktimesNavigator.IsHoliday(intervalForAllUsers.EventInPlaceId, slE, null) == false) &&
                                                        (request.onlyIfNotWeekend == false || worktimesNavigator.IsWeekend(intervalForAllUsers.EventInPlaceId, slE, null) == false))
                                                    {
                                                        // The worktime kind edits the day's existing
                                                        // interval. Other kinds add a new record, or edit
                                                        // the record named by WorktimeId.
                                                        if (updateType == WorktimesRecordType.worktime)
                                                        {
                                                            worktime = worktimesNavigator.GetDayInterval(slE.Date);
                                                            oldWorktime = GetWorktimeChangeData(worktime);
                                                        }
                                                        else
                                                        {
                                                            if (request.WorktimeId == 0)
                                                            {
                                                                if (updateType == WorktimesRecordType.dayrecord)
                                                                {
                                                                    worktime = worktimesNavigator.AddDayRecord(slE.Date, WorktimesRecordType.dayrecord);
                                                                }
                                                                else
                                                                {
                                                                    if (updateType == WorktimesRecordType.standby)
                                                                    {
                                                                        worktime = worktimesNavigator.AddStandbyRecord(slE.Date);
                                                                    }
                                                                    else
                                                                    {
                                                                        worktime = worktimesNavigator.AddIntervalRecord(slE.Date);
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // When the WorktimeId record is not found, this
                                                                // user's lambda ends before Commit. Days already
                                                                // saved earlier in the loop are not committed
                                                                // either.
                                                                worktime = worktimesNavigator.GetById(request.WorktimeId);
                                                                if (worktime == null)
                                                                {
                                                                    response.Status = FentevoService.SoapStatus.TANoInterval;
                                                                    response.Message = "Interval with id=" + request.WorktimeId +
                                                                                       " was not found on " + slE.Date;
                                                                    return;
                                                                }
                                                                oldWorktime = GetWorktimeChangeData(worktime);
                                                            }
                                                        }
                                                        // The record is marked as a manual correction by a
                                                        // person.
                                                        worktime.datasource = WorktimesDataSource.CorrectionByPerson;
                                                        // Without an interval, the request's statistic is
                                                        // written and StatChanged becomes true when it
                                                        // differs. With an interval, the statistic and
                                                        // interval id are rewritten only when the record was
                                                        // already changed or points to a different interval.
                                                        if (interval == null)
                                                        {
                                                            worktime.StatChanged = worktime.StatChanged ||
                                                                                   worktime.StatId != request.StatId;
                                                            worktime.StatId = request.StatId;
                                                        }
                                                        else
                                                        {
                                                            if (worktime.StatChanged || worktime.IntervalId != request.IntervalId)
                                                            {
                                                                
                                                                worktime.StatChanged = worktime.StatChanged ||
                                                                                   worktime.StatId != interval.StatisticId;
                                                                worktime.StatId = interval.StatisticId;

                                                                worktime.IntervalId = request.IntervalId;
                                                            }
                                                        }


                                                        // Change flags stay set once set. Times are compared
                                                        // without seconds and milliseconds, so 08:00:30
                                                        // against 08:00:00 is not a change. A null EntryText
                                                        // keeps the existing text and does not count as a
                                                        // difference.
                                                        worktime.InChanged = worktime.InChanged || worktime.InTime.CutOffSecsAndMsecs() != calcEntryDateTime.CutOffSecsAndMsecs() ||
                                                                             worktime.InTimeText != (request.EntryText ?? worktime.InTimeText) ||
                                                                             worktime.InTimeError != request.isEntryError ||
                                                                             worktime.EventInPlaceId != request.EntryPlaceId;

                                                        worktime.InTime = calcEntryDateTime;
                                                        worktime.InTimeText = request.EntryText ?? worktime.InTimeText;
                                                        worktime.InTimeError = request.isEntryError;
                                                        worktime.EventInPlaceId = request.EntryPlaceId;

                                                        worktime.OutChanged = worktime.OutChanged || worktime.OutTime.CutOffSecsAndMsecs() != calcExitDateTime.CutOffSecsAndMsecs() ||
                                                                              worktime.OutTimeText != (request.ExitText ?? worktime.OutTimeText) ||
                                                                              worktime.OutTimeError != request.isExitError ||
                                                                              worktime.EventOutPlaceId != request.ExitPlaceId;

                                                        worktime.OutTime = calcExitDateTime;
                                                        worktime.OutTimeText = request.ExitText ?? worktime.OutTimeText;
                                                        worktime.OutTimeError = request.isExitError;
                                                        worktime.EventOutPlaceId = request.ExitPlaceId;

                                                        // The duration is computed from the final times,
                                                        // which may be the lateness-adjusted ones.
                                                        worktime.sumtime = DateTimeUtils.TimeDuration(calcExitDateTime, calcEntryDateTime);

                                                        // A newly added record has all three change flags
                                                        // set, so it counts as a manual change whatever
                                                        // values it holds.
                                                        if (request.WorktimeId == 0 && updateType != WorktimesRecordType.worktime)
                                                        {
                                                            worktime.InChanged = true;
                                                            worktime.OutChanged = true;
                                                            worktime.StatChanged = true;
                                                        }

                                                        worktimesNavigator.Save(worktime);

                                                        // Every other lateness interval with a positive
                                                        // length becomes its own interval record. Its in and
                                                        // out places are both the exit place, and its out
                                                        // text is "Return" in the user's language followed
                                                        // by the interval's text.
                                                        if (request.AddLateness)
                                                        {
                                                            foreach (
                                                                IntervalDuration intervalDuration in
                                                                    durationIntervals.Where(
                                                                        d =>
                                                                            !d.Equals(firstInterval) &&
                                                                            d.InTime < d.OutTime))
                                                            {
                                                                Worktime newWorktime = worktimesNavigator.AddIntervalRecord(slE.Date);
                                                                newWorktime.datasource = WorktimesDataSource.CorrectionByPerson;
                                                                newWorktime.IntervalId = intervalDuration.Interval.Id;
                                                                newWorktime.StatId = intervalDuration.Interval.StatisticId;
                                                                newWorktime.StatChanged = true;

                                                                newWorktime.InTime = intervalDuration.InTime;
                                                                newWorktime.EventInTime = intervalDuration.EventInTime;
                                                                newWorktime.EventInPlaceId = request.ExitPlaceId;
                                                                newWorktime.InTimeText = intervalDuration.Interval.Text;
                                                                newWorktime.InChanged = true;
                                                                newWorktime.OutTime = intervalDuration.OutTime;
                                                                newWorktime.EventOutTime = intervalDuration.EventOutTime;
                                                                newWorktime.EventOutPlaceId = request.ExitPlaceId;
                                                                newWorktime.OutTimeText = TranslationManager.Translate(TranslatedStrings.Return, user.Language) + " " + intervalDuration.Interval.Text;
                                                                newWorktime.OutChanged = true;
                                                                newWorktime.sumtime = DateTimeUtils.TimeDuration(newWorktime.OutTime, newWorktime.InTime);
                                                                worktimesNavigator.Save(newWorktime);
                                                            }
                                                        }
                                                    }

                                                    // An open exit stays MinValue. Otherwise, for the
                                                    // 22:00 to 06:00 example, the next day runs from
                                                    // 22:00 on DateFrom+1 to 06:00 on DateFrom+2.
                                                    slE = slE.AddDays(1);
                                                    if (sxE != minDateTime)
                                                    {
                                                        sxE = sxE.AddDays(1);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Single-day mode applies the same record choice and
                                                // field rules as a single loop iteration, using
                                                // startDate and the full request times.
                                                if (updateType == WorktimesRecordType.worktime)
                                                {
                                                    worktime = worktimesNavigator.GetDayInterval(request.startDate);
                                                    oldWorktime = GetWorktimeChangeData(worktime);
                                                }
                                                else
                                                {
                                                    if (request.WorktimeId == 0)
                                                    {
                                                        if (updateType == WorktimesRecordType.dayrecord)
                                                        {
                                                            worktime = worktimesNavigator.AddDayRecord(request.startDate, WorktimesRecordType.dayrecord);
                                                        }
                                                        else
                                                        {
                                                            if (updateType == WorktimesRecordType.standby)
                                                            {
                                                                worktime = worktimesNavigator.AddStandbyRecord(request.startDate);
                                                            }
                                                            else
                                                            {
                                                                worktime = worktimesNavigator.AddIntervalRecord(request.startDate);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        worktime = worktimesNavigator.GetById(request.WorktimeId);
                                                        if (worktime == null)
                                                        {
                                                            response.Status = FentevoService.SoapStatus.TANoInterval;
                                                            response.Message = "Interval with id=" + request.WorktimeId +
                                                                               " was not found on " + request.startDate;
                                                            return;
                                                        }
                                                        oldWorktime = GetWorktimeChangeData(worktime);
                                                    }
                                                }
                                            
                                                worktime.datasource = WorktimesDataSource.CorrectionByPerson;
                                                if (interval == null)
                                                {
                                                    worktime.StatChanged = worktime.StatChanged ||
                                                                           worktime.StatId != request.StatId;
                                                    worktime.StatId = request.StatId;
                                                }
                                                else
                                                {
                                                    if (worktime.StatChanged || worktime.IntervalId != request.IntervalId)
                                                    {
                                                        worktime.StatChanged = worktime.StatChanged ||
                                                                           worktime.StatId != interval.StatisticId;
                                                        // Here a different interval id also sets
                                                        // StatChanged, even when the statistic stays the
                                                        // same.
                                                        worktime.StatChanged |= worktime.IntervalId != request.IntervalId;
                                                        worktime.StatId = interval.StatisticId;

                                                        worktime.IntervalId = request.IntervalId;
                                                    }
                                                }


                                                worktime.InChanged = worktime.InChanged || worktime.InTime.CutOffSecsAndMsecs() != calcEntryDateTime.CutOffSecsAndMsecs() ||
                                                                     worktime.InTimeText != (request.EntryText ?? worktime.InTimeText) ||
                                                                     worktime.InTimeError != request.isEntryError ||
                                                                     worktime.EventInPlaceId != request.EntryPlaceId;

                                                worktime.InTime = calcEntryDateTime;
                                                worktime.InTimeText = request.EntryText ?? worktime.InTimeText;
                                                worktime.InTimeError = request.isEntryError;
                                                worktime.EventInPlaceId = request.EntryPlaceId;
                                            
                                                worktime.OutChanged = worktime.OutChanged || worktime.OutTime.CutOffSecsAndMsecs() != calcExitDateTime.CutOffSecsAndMsecs() ||
                                                                      worktime.OutTimeText != (request.ExitText ?? worktime.OutTimeText) ||
                                                                      worktime.OutTimeError != request.isExitError ||
                                                                      worktime.EventOutPlaceId != request.ExitPlaceId;

                                                worktime.OutTime = calcExitDateTime;
                                                worktime.OutTimeText = request.ExitText ?? worktime.OutTimeText;
                                                worktime.OutTimeError = request.isExitError;
                                                worktime.EventOutPlaceId = request.ExitPlaceId;

                                                worktime.sumtime = DateTimeUtils.TimeDuration(calcExitDateTime, calcEntryDateTime);

                                                if (request.WorktimeId == 0 && updateType != WorktimesRecordType.worktime)
                                                {
                                                    worktime.InChanged = true;
                                                    worktime.OutChanged = true;
                                                    worktime.StatChanged = true;
                                                }

                                                worktimesNavigator.Save(worktime);

                                                if (request.AddLateness)
                                                {
                                                    foreach (IntervalDuration intervalDuration in durationIntervals.Where(d => !d.Equals(firstInterval) &&
                                                                                                                               d.InTime < d.OutTime))
                                                    {
                                                        Worktime newWorktime = worktimesNavigator.AddIntervalRecord(request.startDate);
                                                        newWorktime.datasource = WorktimesDataSource.CorrectionByPerson;
                                                        newWorktime.IntervalId = intervalDuration.Interval.Id;
                                                        newWorktime.StatId = intervalDuration.Interval.StatisticId;
                                                        newWorktime.StatChanged = true;

                                                        newWorktime.InTime = intervalDuration.InTime;
                                                        newWorktime.EventInTime = intervalDuration.EventInTime;
                                                        newWorktime.EventInPlaceId = request.ExitPlaceId;
                                                        newWorktime.InTimeText = intervalDuration.Interval.Text;
                                                        newWorktime.InChanged = true;
                                                        newWorktime.OutTime = intervalDuration.OutTime;
                                                        newWorktime.EventOutTime = intervalDuration.EventOutTime;
                                                        newWorktime.EventOutPlaceId = request.ExitPlaceId;
                                                        newWorktime.OutTimeText = TranslationManager.Translate(TranslatedStrings.Return, user.Language) + " " + intervalDuration.Interval.Text;
                                                        newWorktime.OutChanged = true;
                                                        newWorktime.sumtime = DateTimeUtils.TimeDuration(newWorktime.OutTime, newWorktime.InTime);
                                                        worktimesNavigator.Save(newWorktime);
                                                    }
                                                }
                                            }
                                        }

                                        // Totals are recalculated over DateFrom to DateTo through
                                        // the same navigator. Automatic intervals are added only
                                        // when requested and only when startDate is not in the
                                        // future. The user's current status is then recomputed
                                        // from startDate.
                                        TAUtils.RecalculateSum(user.Id, request.DateFrom, request.DateTo, sessionData.CheckMonthLocking, false, worktimesNavigator);
                                        DateTime now = DateTime.Now;
                                        if (request.AddAutomaticInsertIntervals && request.startDate.Date <= now.Date) TAUtils.CheckAutomaticIntervals(user.Id, request.DateFrom, request.DateTo, sessionData.CheckMonthLocking, worktimesNavigator);
                                        worktimesNavigator.RecomputeUserStatus(request.startDate.Date, now);

                                        // The saldo is carried forward to today starting from the
                                        // month of startDate.
                                        TAUtils.SetNewSaldoToToday(user.Id, request.startDate.Year, request.startDate.Month, sessionData.CheckMonthLocking, now, worktimesNavigator);

                                        // In multi-user mode, each user gets a child trace linked
                                        // to the summary trace written earlier.
                                        if (request.UserIds.Count > 0)
                                            SaveTraceMessage(serviceId, TraceAction.Change, typeof (User), userId, traceMessage, ServiceTraceTypes.ThreadChildOrWorker, request.DateFrom, request.DateTo);
                                        Statistic statistic = StatisticsRepository.GetById(request.StatId);
                                        // Lunch orders are removed only for time-attendance users,
                                        // when the option is on and the request's StatId is an
                                        // absence or presence-announce statistic. The check uses
                                        // the request's statistic, not the interval's.
                                        if (user.IsTimeAttendance && CodeksConfigManager.RemoveLunchOrdersOnAbsencePresence && statistic != null && (statistic.isAbsent || statistic.IsPresenceAnnounce))
                                        {
                                            List<LunchUserSelectedMeal> selectedMeals = LunchUserSelectedMealsRepository.GetOrderedMenues(user.Id, request.DateFrom, request.DateTo);

                                            if (selectedMeals != null && selectedMeals.Count > 0)
                                            {
                                                // Places and intervals are loaded once per distinct
                                                // id and then matched to each meal by id, which
                                                // avoids one repository call per meal.
                                                List<Place> places = new List<Place>();
                                                List<Interval> intervals = new List<Interval>();
                                                List<string> removedDays = new List<string>();
                                                foreach (int placeId in selectedMeals.Select(lp => lp.PlaceId).Distinct())
                                                {
                                                    places.Add(PlacesRepository.GetPlace(placeId));
                                                }
                                                foreach (int intervalId in selectedMeals.Select(mfp => mfp.IntervalId).Distinct())
                                                {
                                                    intervals.Add(TimetablesRepository.GetInterval(intervalId));
                                                }
                                                foreach (LunchUserSelectedMeal meal in selectedMeals)
                                                {
                                                    if (meal.Status == LunchUserSelectedMeal.LunchStatus.Finished)
                                                    {
                                                        removedDays.Add(meal.Date.ToShortDateString());
                                                    }
                                                    Place deletePassage = places.FirstOrDefault(lp => lp.Id == meal.PlaceId);
                                                    Interval deleteInterval = intervals.FirstOrDefault(li => li.Id == meal.IntervalId);
                                                    // Each ordered meal in the range, whatever its
                                                    // status, is passed to ChangeUserLunch for this
                                                    // user, with its own date, place and interval.
                                                    LunchChangesRepository.ChangeUserLunch(meal.Date, deletePassage, deleteInterval, 0, new List<int> { user.Id }, 0);
                                                }
                                            }
                                        }
                                        // The diff compares the captured old values with the last
                                        // written record. In multi-day mode these are the values
                                        // of the last day that was processed.
                                        changeInfo.Details.AddRange(PrepareWorktimeDiff(oldWorktime, worktime));

                                        TaTraceRerpository.Add(changeInfo);
                                        // The commit happens only at the end, so for this user the
                                        // worktimes, the shift schedule, the lunch changes and the
                                        // trace are stored together.
                                        transaction.Commit();
                                    }
                                }
                            }
                        }
                    } );

                }
            }
            // The response is returned only after every worker has finished. Its status reflects
            // the last error any worker wrote, or the list of skipped users. If the license,
            // session or rights check failed, those helpers have already filled it.
            return response;
        }
    }
}
