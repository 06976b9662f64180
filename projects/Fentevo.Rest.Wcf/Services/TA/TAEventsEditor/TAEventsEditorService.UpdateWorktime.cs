/*
 * Applies a time-attendance edit to one or more employees and reports the outcome in a
 * TAEventsEditorResponse rather than by throwing. It first checks the license, session, rights and
 * the mandatory change reason. The rest runs under a global write lock. A request carrying ignore
 * requests only toggles the IgnoreInTA flag on hardware events, recalculates and returns. Any
 * other request has its places, passages, dates and statistic period validated and may be answered
 * with a confirmation prompt. After that, each member is processed in parallel, each in its own
 * transaction: a worktime record is created or edited through TAWorktimesNavigator, sums, status
 * and saldo are recalculated, lunch orders may be changed, and a change trace is stored.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.DAL;
using Fentevo.Models;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.Repositories;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using IntervalDuration = Fentevo.Application.TA.DataTypes.IntervalDuration;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.Lunch;
using Fentevo.Application.Repositories.Lunch;


namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    internal partial class TAEventsEditorService : ServiceBase, ITAEventsEditor
    {
        /// <summary>
        /// Edits or creates worktime records according to updateType: SHIFT edits the existing day
        /// interval, HOLIDAY creates a day record, STAND_BY creates a standby record, and any other
        /// type creates an interval record. serviceId is used only to tag trace messages. Every
        /// failure sets Status and Message on the returned response. The request object is also
        /// modified along the way, for example EntryPlaceId, ExitPlaceId, StatId, WorktimeId and
        /// deleteManual, so callers should not reuse it unchanged.
        /// </summary>
        private TAEventsEditorResponse UpdateWorktime(TAEventsEditorUpdateIntervalRequest request, WorktimesRecordType updateType, ServiceIds serviceId = ServiceIds.TAEVENTSEDITOR)
        {
            // The response is created before the checks because checkLicenseAndSession and
            // checkRights receive it by ref and fill it in when they fail.
            var response = new TAEventsEditorResponse();
            // Rights are checked against DateFrom for the union of UserIds and ForUserId, with
            // non-positive ids dropped. For example, UserIds [5, 7] with ForUserId 5 checks [5,
            // 7], and ForUserId 0 adds nothing.
            if (checkLicenseAndSession(ref response) && checkRights(ref response, ActionsEnum.AddEdit, request.DateFrom, request.UserIds.Union(new[] { request.ForUserId }).Where(id => id > 0).ToList()))
            {
                // When the setting demands a reason, empty or whitespace notes are rejected here,
                // before any lock is taken or anything is written.
                if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
                {
                    response.SetMessage(ResultCodes.MissingMandatoryChangeReason, "ta_missing_mandatory_change_reason", false);
                    return response;
                }
                // The global write lock is held for the whole edit, including the parallel
                // per-user loop below. Per-user object locks are always taken inside it.
                using (LockManager.Locker.WriteLock())
                {
                    // ForUserId's user is loaded once. The ignore branch uses it, and so do the
                    // default-place and default-timetable checks, even when UserIds lists other
                    // employees.
                    User user = UsersRepository.GetUser(request.ForUserId);
                    // A non-empty ignore list turns the call into an ignore-only operation. None
                    // of the interval fields in the request are applied, and the method returns
                    // from inside this block.
                    if (request.IgnoreEventRequests.Count > 0)
                    {
                        // One change-info record covers the whole batch. Each event that is
                        // actually toggled adds one detail to it below.
                        TAChangeInfo changeInfo = FillBasicChangeInfo(request, user);
                        changeInfo.ChangeAction = TaChangeActions.IGNORE;
                        // The event updates, the day recalculation and the change trace all run
                        // inside this user lock and inside this connection and transaction scope.
                        // They are committed together only when the end of the loop is reached
                        // without an exception.
                        using (user.Locker.ObjectWriteLock())
                        {
                            using (DAL.DBManager.dbHelper.GetConnection())
                            {
                                using (var transaction = DAL.DBManager.dbHelper.BeginTransaction())
                                {
                                    // An unknown event id, or an event in a locked month, does
                                    // not abort the batch. It sets an error status and skips that
                                    // event, and the remaining events are still updated and
                                    // committed.
                                    foreach (TAEventsEditorIgnoreRequest ignoreRequest in request.IgnoreEventRequests)
                                    {
                                        // Each event is looked up by its id. The user, locking and
                                        // trace data that follow are taken from the event itself,
                                        // not from the request.
                                        HardwareEvent hardwareEvent = HardwareEventsRepository.Select(ignoreRequest.Id);
                                        if (hardwareEvent == null)
                                        {
                                            // Status and Message are overwritten by each later
                                            // failure, so the response reports only the last
                                            // skipped event. It keeps that error status even if
                                            // the events after it succeed.
                                            response.Status = ResultCodes.UnknownHardwareEvent;
                                            response.Message = "Unknown HardwareEvent, can't change ignore: " + ignoreRequest.Id.ToString();
                                            // Only unknown ids are written to the log. Events
                                            // skipped because of month locking are not logged.
                                            log.LogMessage(Message.Exception, response.Message, "", "UpdateWorktime", null);
                                            continue;
                                        }
                                        // Month locking is checked only when the session asks for
                                        // it, using the event's own user and event time.
                                        if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(hardwareEvent.UserId, hardwareEvent.EventTime))
                                        {
                                            response.Status = ResultCodes.TA_DATE_LOCKED;
                                            response.Message = "csm_editing_already_locked";
                                            response.Translated = false;
                                            continue;
                                        }
                                        Log("Ignore event, UserId=" + hardwareEvent.UserId.ToString() + ", Id=" + ignoreRequest.Id.ToString() + ", EventTime=" + hardwareEvent.EventTime.ToString(), "", "");
                                        // The new flag is copied from the request and persisted
                                        // immediately. The trace and the detail below describe
                                        // this new state.
                                        hardwareEvent.IgnoreInTA = ignoreRequest.IgnoreInTA;
                                        HardwareEventsRepository.Update(hardwareEvent);

                                        // The trace text is built in the system default language
                                        // rather than the session language, so stored traces do
                                        // not depend on which operator made the change.
                                        string eventTraceMessage = TranslationManager.Translate(hardwareEvent.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage)
                                                            + " " + TranslationManager.Translate("mm_event", CodeksConfigManager.codeksDefaultLanguage) + " " + hardwareEvent.EventTime.ToString();
                                        // The trace is attributed to the event's user and dated at
                                        // the event time, not at the request's range.
                                        SaveTraceMessage(serviceId, TraceAction.UPDATE, typeof(User), hardwareEvent.UserId, eventTraceMessage, ServiceTraceTypes.GENERAL, hardwareEvent.EventTime);
                                        // OldValue holds the event time in the sortable "s"
                                        // format, followed by the text for the new ignore state.
                                        // NewValue is left unset.
                                        TaChangeInfoDetail detail = new TaChangeInfoDetail() { ChangedProperty = TaChangeProperties.IgnoreEvent, OldValue = hardwareEvent.EventTime.ToString("s") };
                                        if (ignoreRequest.IgnoreInTA)
                                            detail.OldValue = detail.OldValue + ", " + TranslationManager.Translate("takit_ignore", CodeksConfigManager.codeksDefaultLanguage);
                                        else
                                            detail.OldValue = detail.OldValue + ", " + TranslationManager.Translate("takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage);
                                        changeInfo.Details.Add(detail);
                                    }
                                    //setup vars for internalRecalculateDayEvents: if manual wont be deleted
                                    request.deleteManual = true;

                                    // The day recalculation runs once for the whole batch, after
                                    // all flags are saved and with deleteManual already set. It
                                    // receives the response by ref, so it can change the reported
                                    // status.
                                    internalRecalculateDayEvents(request, ref response, user);
                                    // The change info is stored even when every event was skipped.
                                    // In that case its detail list is empty.
                                    TaTraceRerpository.Add(changeInfo);
                                    transaction.Commit();
                                    // Returning here disposes the transaction, the connection and
                                    // the user lock in reverse order, and then releases the global
                                    // lock.
                                    return response;
                                }
                            }
                        }
                    }
                    // A place id of -1 requests the default place. The department's default
                    // passage is tried first, then the user's first TA location on DateFrom, and 0
                    // if neither exists. Both ids receive that value even if only one was -1. For
                    // example, entry 12 and exit -1 both become the default.
                    if (request.EntryPlaceId == -1 || request.ExitPlaceId == -1)
                    {
                        request.EntryPlaceId = DepartmentsRepository.Get(user?.DepartmentId ?? 0)?.DefaultPassageId ?? 0;
                        if (request.EntryPlaceId == 0)
                            request.EntryPlaceId = PlacesRepository.GetTAUserLocations(request.ForUserId, request.DateFrom).FirstOrDefault()?.Id ?? 0;
                        request.ExitPlaceId = request.EntryPlaceId;
                    }
                    // A place id of 0 is only accepted when the user's group has a default
                    // timetable at the relevant moment. That moment is the entry time if the entry
                    // place is 0 and an entry time is set, otherwise the exit time under the same
                    // rule. With neither time set, this check is skipped.
                    if (request.EntryPlaceId == 0 || request.ExitPlaceId == 0)
                    {
                        DateTime dateTime = DateTime.MinValue;
                        if (request.EntryPlaceId == 0 && request.EntryTime > DateTime.MinValue)
                            dateTime = request.EntryTime;
                        else if (request.ExitPlaceId == 0 && request.ExitTime > DateTime.MinValue)
                            dateTime = request.ExitTime;
                        if (dateTime != DateTime.MinValue && !AccessGroupsRepository.UserHasDefaultTimetable(user.Id, dateTime))
                        {
                            // The message is translated into the session language, with the
                            // English text as the fallback, and %s1 is replaced by the user's
                            // name.
                            string message = TranslationManager.Translate("mm_cannot_save_undefined_location_for_group_without_default_timetable",
                                "Cannot save with undefined location for user %s1 because the group does not have a default timetable", sessionData.Language);
                            message = message.Replace("%s1", user.LastAndFirstName);
                            response.Status = ResultCodes.MissingDefaultTimetable;
                            response.Message = message;
                            return response;
                        }
                    }
                    // Only positive ids are looked up. Any other non-zero id, such as a negative
                    // id other than the -1 resolved above, is left without a place and is rejected
                    // by the next check.
                    Place entryPassage = null;
                    if (request.EntryPlaceId > 0)
                    {
                        entryPassage = PlacesRepository.GetPlace(request.EntryPlaceId);
                    }
                    // A non-zero entry id must resolve to a place of type Passage. An entry id of
                    // 0 passes, because it was accepted by the default-timetable rule above.
                    if (request.EntryPlaceId != 0 && (entryPassage == null || entryPassage.Type != PlaceTypes.Passage))
                    {
                        response.Status = ResultCodes.VALIDATION;
                        response.Message = "ta_unknown_entry_passage";
                        response.Translated = false;
                        return response;
                    }
                    // Whatever the outer condition, the inner check can only fail for a non-zero
                    // exit id, and that id must resolve to a Passage. This failure reports
                    // UnknownExitPassage, while the entry check reports VALIDATION.
                    if (request.ExitPlaceId != 0 || request.EntryTime.Date < DateTime.Today || request.ExitTime > DateTime.MinValue)
                    {
                        Place exitPassage = null;
                        if (request.ExitPlaceId > 0)
                        {
                            exitPassage = PlacesRepository.GetPlace(request.ExitPlaceId);
                        }
                        if (request.ExitPlaceId != 0 && (exitPassage == null || exitPassage.Type != PlaceTypes.Passage))
                        {
                            response.Status = ResultCodes.UnknownExitPassage;
                            response.Message = "ta_unknown_exit_passage";
                            response.Translated = false;
                            return response;
                        }
                    }
                    // An exit time of DateTime.MinValue means no exit is given, so the order check
                    // applies only to a real exit. Equal entry and exit times pass.
                    if ((request.ExitTime > DateTime.MinValue) && (request.EntryTime > request.ExitTime))
                    {
                        response.Status = ResultCodes.ExitBeforeEntry;
                        response.Message = "ta_exit_before_entry";
                        response.Translated = false;
                        return response;
                    }

                    // The entry date must lie from one day before to two days after startDate. For
                    // a start on day D, entry dates D-1 through D+2 are accepted, and anything
                    // outside that range returns Illegaldates.
                    if (request.EntryTime > DateTime.MinValue && (request.startDate.Date.AddDays(-1) > request.EntryTime.Date || request.startDate.Date.AddDays(2) < request.EntryTime.Date))
                    {

                        response.Message = "Invalid Entry Date - can be same or next day as Start  Date.";
                        response.Status = ResultCodes.Illegaldates;
                        return response;
                    }

                    // The exit date must lie from startDate to two days after it, that is D
                    // through D+2. This check is skipped for multi-day requests, whose loop below
                    // walks the range day by day.
                    if (request.ExitTime > DateTime.MinValue && (request.startDate.Date > request.ExitTime.Date || request.startDate.Date.AddDays(2) < request.ExitTime.Date) && !request.IsMultipleDays)
                    {
                        response.Message = "Invalid Exit Date - can be same or next day as Start  Date.";
                        response.Status = ResultCodes.Illegaldates;
                        return response;
                    }

                    //Get interval for new interval.
                    Interval interval = TimetablesRepository.GetInterval(request.IntervalId);
                    // Without a timetable interval, the record is driven by StatId alone. That
                    // statistic must exist, and its validity period is checked next.
                    if (interval == null)
                    {
                        Statistic statistic = StatisticsRepository.GetById(request.StatId);
                        if (statistic == null)
                        {
                            response.Status = ResultCodes.UnknownStatistic;
                            response.Message = "Unknown statistic. StatId=" + request.StatId.ToString();
                            return response;
                        }

                        // Only statistics whose start and end dates are both later than this
                        // threshold go through the period check. All other statistics are accepted
                        // here as they are.
                        DateTime specialStat = new DateTime(2001, 1, 1);
                        if (statistic.StatisticStartDate > specialStat && statistic.StatisticEndDate > specialStat)
                        {
                            // Only months and days are compared, never years. A range whose both
                            // ends fall in months strictly between the statistic's start and end
                            // months is accepted at once. Otherwise, the two tests below decide.
                            if (!(statistic.StatisticStartDate.Month < request.DateFrom.Month &&
                                  request.DateFrom.Month < statistic.StatisticEndDate.Month &&
                                  statistic.StatisticStartDate.Month < request.DateTo.Month &&
                                  request.DateTo.Month < statistic.StatisticEndDate.Month))
                            {
                                // The request is rejected if DateFrom lies in the start month
                                // before the start day, or DateTo lies in the end month on or
                                // after the end day. For a statistic running from 15 March to 10
                                // June, a DateTo of 10 June is rejected while 9 June passes.
                                if ((statistic.StatisticStartDate.Day > request.DateFrom.Day && statistic.StatisticStartDate.Month == request.DateFrom.Month) ||
                                    (statistic.StatisticEndDate.Day <= request.DateTo.Day && statistic.StatisticEndDate.Month == request.DateTo.Month))
                                {
                                    response.Status = ResultCodes.STATISTIC_CANNOT_BE_LOGGED_IN_PERIOD;
                                    response.Message = "Statistic cannot be logged in this period";
                                    return response;
                                }
                                // The range is also rejected if either end falls in a month
                                // outside the inclusive start-to-end months. Continuing the
                                // example, DateFrom 20 March with DateTo 5 April is accepted,
                                // while any date in July is rejected.
                                if (!(statistic.StatisticStartDate.Month <= request.DateFrom.Month &&
                                      request.DateFrom.Month <= statistic.StatisticEndDate.Month &&
                                      statistic.StatisticStartDate.Month <= request.DateTo.Month &&
                                      request.DateTo.Month <= statistic.StatisticEndDate.Month))
                                {
                                    response.Status = ResultCodes.STATISTIC_CANNOT_BE_LOGGED_IN_PERIOD;
                                    response.Message = "Statistic cannot be logged in this period";
                                    return response;
                                }
                            }
                        }
                    }
                    // With several users and Confirm set, nothing is changed. The response carries
                    // a Warning status, "confirm" and a prompt about adding the interval to
                    // multiple users.
                    if (request.Confirm && request.UserIds.Count > 0)
                    {
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.Status = ResultCodes.Warning;
                        response.Message = "confirm";
                        response.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_add_interval_to_multiple_users", false));
                        return response;
                    }
                    // This block is reached only for the only-entry statistic. Because a
                    // multi-user Confirm has already returned above, Confirm here applies only to
                    // a single-user request, while Confirmed may come with either. The statistic
                    // the user would get by default on startDate is worked out, then either
                    // offered to the client or substituted into the request.
                    if ((request.Confirm || request.Confirmed) && request.StatId == TASettings.StatisticOnlyEntry.Id)
                    {
                        using (user.Locker.ObjectWriteLock())
                        {
                            // The navigator covers ForUserId from startDate. The timetable is
                            // resolved for the entry place on that day.
                            TAWorktimesNavigator navigator = new TAWorktimesNavigator(request.ForUserId, request.startDate);
                            Timetable timetable = navigator.GetTimetable(request.EntryPlaceId, request.startDate, null);
                            if (timetable == null)
                            {
                                response.Message = "ta_user_without_timetable";
                                response.Translated = false;
                                response.Status = ResultCodes.USER_WITHOUT_TIMETABLE;
                                return response;
                            }
                            Statistic statistic = navigator.GetStatistic(request.EntryPlaceId, request.startDate);
                            // If the default statistic is the timetable's NoWOStatId, or the
                            // not-present statistic when the timetable has no NoWOStatId, the
                            // work-time statistic is offered instead.
                            if (statistic.Id == timetable.NoWOStatId || (timetable.NoWOStatId == 0 && statistic.Id == TASettings.StatisticNotPresent.Id))
                            {
                                statistic = TASettings.StatisticWorkTime;
                            }
                            if (request.Confirmed)
                            {
                                // On a confirmed request, StatId is replaced here. Everything
                                // after this point, including the trace text and the lunch check,
                                // uses the replaced id.
                                request.StatId = statistic.Id;
                            }
                            else
                            {
                                string message = Fentevo.FentevoLib.Translations.TranslationManager.Translate("am_stat_add_entry_exit_confirm_default_worktime_change", "Do you want to change statistic to %s1?", sessionData.Language);
                                response.ClientMessage = new List<MessageToTranslate>();
                                response.Status = ResultCodes.Warning;
                                response.Message = "confirm";
                                // The prompt names the proposed statistic as "Name - Description"
                                // in quotes. The text is marked as already translated because it
                                // was translated above in the session language.
                                response.AddMessagePart(new MessageToTranslate(message.Replace("%s1", '"' + statistic.Name + " - " + statistic.Description + '"'), true));
                                return response;
                            }
                        }
                    }
                    List<int> memberIds = new List<int>();
                    // The trace text uses the date pattern from the configuration and the name of
                    // the current StatId, which may have been replaced above.
                    string traceMessage = "Changes for: date from: " + request.DateFrom.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)
                                        + " date to: " + request.DateTo.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)
                                        + " statistic: " + StatisticsRepository.GetStatName(request.StatId);
                    // In multi-user mode, WorktimeId is forced to 0, so each member gets a new
                    // record instead of an edit of one existing record. ForUserId is validated
                    // when it is not in the list, but it is not added to it. For example, UserIds
                    // [4, 9] with ForUserId 2 checks user 2 but edits only 4 and 9.
                    if (request.UserIds.Count > 0)
                    {
                        request.WorktimeId = 0;
                        memberIds.AddRange(request.UserIds);
                        if (!memberIds.Contains(request.ForUserId))
                        {
                            if (request.ForUserId <= 0)
                            {
                                response.Status = ResultCodes.UnknownUser;
                                response.Message = "Unknown user. Id=" + request.ForUserId.ToString();
                                return response;
                            }
                            User user1 = FentevoObjectCollection<User>.Get(request.ForUserId);
                            if (user1 == null)
                            {
                                response.Message = "Failed, unknown user. Id=" + request.ForUserId.ToString();
                                response.Status = ResultCodes.UnknownUser;
                                return response;
                            }
                        }
                        // The multi-user summary trace carries user id 0. Each member gets its own
                        // DETAIL trace after its edit further down.
                        SaveTraceMessage(serviceId, TraceAction.UPDATE, typeof(User), 0, "Multi user. " + traceMessage, ServiceTraceTypes.GENERAL, request.DateFrom, request.DateTo);
                    }
                    else
                    {
                        // In single-user mode, only ForUserId is edited, and its summary trace is
                        // written before the edit starts.
                        memberIds.Add(request.ForUserId);
                        SaveTraceMessage(serviceId, TraceAction.UPDATE, typeof(User), request.ForUserId, traceMessage, ServiceTraceTypes.GENERAL, request.DateFrom, request.DateTo);
                    }
                    // Non-positive ids and duplicates are removed before the loop, so each
                    // employee is edited at most once.
                    memberIds = memberIds.Where(id => id > 0).Distinct().ToList();

                    Log("TAEventsEditorService.UpdateWorktime: UserIds=(" + string.Join(", ", memberIds) + "), StartDay=" + request.startDate.ToString(), "", "");

                    ParallelLoopResult memberOperationResult;
                    // MaxParallelThreads from the configuration sets how many members are
                    // processed at the same time. If an iteration throws, Parallel.ForEach
                    // rethrows after the loop as an AggregateException, and iterations already
                    // committed stay committed.
                    var operationData = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);
                    // Employees are processed in parallel up to MaxParallelThreads. Each gets its
                    // own lock, connection and transaction, so one employee's failure leaves the
                    // others' commits in place. The shared response is written by several threads;
                    // its message list is built under a lock.
                    memberOperationResult = Parallel.ForEach(memberIds, operationData.parallelOptions, userId =>
                    {
                        // A return inside this lambda ends only the current member. The other
                        // members continue, and the shared response keeps whatever status was last
                        // written.
                        if (userId <= 0)
                        {
                            response.Status = ResultCodes.UnknownUser;
                            response.Message = "Invalid userId:" + userId.ToString();
                            Log("TAEventsEditorService.UpdateWorktime: Invalid userId: " + userId.ToString(), "", "");
                            return;
                        }
                        // The user is read from the shared object collection. A missing user is
                        // logged and sets UnknownUser, but does not stop the other members.
                        User user1 = FentevoObjectCollection<User>.Get(userId);
                        if (user1 == null)
                        {
                            response.Message = "Failed, unknown user. Id=" + userId.ToString();
                            response.Status = ResultCodes.UnknownUser;
                            Log("TAEventsEditorService.UpdateWorktime: Unknown userId: " + userId.ToString(), "", "");
                            return;
                        }
                        // The per-user lock, connection and transaction isolate each member. Every
                        // early return below leaves without calling Commit, so that member's
                        // writes are not committed.
                        using (user1.Locker.ObjectWriteLock())
                        {
                            using (DAL.DBManager.dbHelper.GetConnection())
                            {
                                using (var transaction = DAL.DBManager.dbHelper.BeginTransaction())
                                {
                                    // The navigator for this member spans startDate to DateTo.
                                    // Every read and save below goes through it, and it is passed
                                    // on to the recalculations at the end.
                                    TAWorktimesNavigator navigatorForUser = new TAWorktimesNavigator(user1.Id, request.startDate, request.DateTo);
                                    // Month locking is checked only at startDate, not for each day
                                    // of a multi-day range.
                                    if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user1.Id, request.startDate))
                                    {
                                        // The shared response is updated under a lock. Whichever
                                        // list-type failure arrives first, locked period or
                                        // missing individual shift, sets the status and the
                                        // header. Later names are appended under that header.
                                        lock (response)
                                        {
                                            if (response.ClientMessage == null)
                                            {
                                                response.Status = ResultCodes.TA_DATE_LOCKED;
                                                response.ClientMessage = new List<MessageToTranslate>();
                                                response.AddMessagePart(new MessageToTranslate("Period locked for users:" + Environment.NewLine, true));
                                            }
                                            response.AddMessagePart(new MessageToTranslate(user1.LastAndFirstName + Environment.NewLine, true));
                                        }
                                        return;
                                    }
                                    // Each member gets its own change-info record, so each
                                    // member's trace is stored and committed separately.
                                    TAChangeInfo changeInfo = FillBasicChangeInfo(request, user1);

                                    // Shift editing requires the SHIFT update type and the
                                    // licensed shifts module. Without that license, a SHIFT
                                    // request still edits the day interval below, but never
                                    // touches shift schedules.
                                    if (updateType == WorktimesRecordType.SHIFT && CodeksConfigManager.haveLicense(7, 6) /* shifts */)
                                    {
                                        DateTime day = request.startDate.Date;
                                        Shift shift = navigatorForUser.GetShift(request.EntryPlaceId, day, null);
                                        // Only an individual shift, one whose ForUserId is this
                                        // member, has its schedule changed. For such a shift, the
                                        // schedule row for the day is loaded or, if none exists,
                                        // created.
                                        if (shift != null && shift.ForUserId == user1.Id)
                                        {
                                            ShiftSchedule shiftSchedule = ShiftsRepository.GetShiftSchedules(shift.Id, day, day, false).FirstOrDefault();
                                            if (shiftSchedule == null)
                                            {
                                                shiftSchedule = new ShiftSchedule()
                                                {
                                                    ShiftId = shift.Id,
                                                    ScheduleDay = day,
                                                };
                                            }
                                            // The schedule is saved only when the requested
                                            // timetable differs from the current one. Unchanged
                                            // schedules are not saved and produce no detail.
                                            if (shiftSchedule.TimetableId != request.TimetableId)
                                            {
                                                // The old timetable is read before its id is
                                                // overwritten, so the detail can record both names.
                                                // Either name is null if its timetable is not found.
                                                var oldTimetable = TimetablesRepository.Get(shiftSchedule.TimetableId);
                                                shiftSchedule.TimetableId = request.TimetableId;
                                                ShiftsRepository.SaveShiftSchedule(shiftSchedule);

                                                //save diff for shifts - if even one of schedules changed - that is personal shift
                                                var newTimetable = TimetablesRepository.Get(request.TimetableId);
                                                var detail = new TaChangeInfoDetail()
                                                {
                                                    ChangedProperty = TaChangeProperties.Timetable,
                                                    OldValue = oldTimetable?.Name,
                                                    NewValue = newTimetable?.Name,
                                                };
                                                changeInfo.Details.Add(detail);
                                            }
                                        }
                                        else
                                        {
                                            //user has no shift for this date - if has timetableId - its ERROR
                                            if (request.TimetableId > 0)
                                            {
                                                // A member without an individual shift, for whom a
                                                // timetable was requested, is listed in the response
                                                // and skipped without any write.
                                                lock (response)
                                                {
                                                    if (response.ClientMessage == null)
                                                    {
                                                        response.Status = ResultCodes.ERROR_NO_INDIVIDUAL_SHIFT;
                                                        response.ClientMessage = new List<MessageToTranslate>();
                                                        response.AddMessagePart(new MessageToTranslate("ta_users_without_individual_shift", false));
                                                    }
                                                    response.AddMessagePart(new MessageToTranslate(Environment.NewLine + user1.LastAndFirstName, true));
                                                }

                                                return;
                                            }
                                        }
                                    }

                                    // The day interval and quota place at startDate feed
                                    // GetLatenessIntervals, which splits the requested entry and
                                    // exit times against the chosen interval. The first duration
                                    // it returns is treated as the main record.
                                    Worktime dayInterval = navigatorForUser.GetDayInterval(request.startDate);
                                    int dayEventPlaceId = navigatorForUser.GetDayQuotaPlaceId(dayInterval.startDay);
                                    List<IntervalDuration> durationList = TAUtils.GetLatenessIntervals(interval, dayEventPlaceId, dayInterval.EventInPlaceId, true, true, request.startDate,
                                        request.EntryTime, request.ExitTime, request.EntryTime, request.ExitTime, navigatorForUser);
                                    IntervalDuration duration = durationList.FirstOrDefault();
                                    DateTime dateTimeEx = request.EntryTime;
                                    DateTime dateTimeExEx = request.ExitTime;
                                    // The first duration counts as usable when its in time is
                                    // before its out time, or when its out time is open. With
                                    // AddLateness set, the main record then takes that duration's
                                    // times instead of the request's.
                                    var onlyLateInExistingInterval = duration != null && (duration.InTime < duration.OutTime || duration.OutTime == DateTime.MinValue);
                                    if (request.AddLateness && onlyLateInExistingInterval)
                                    {
                                        dateTimeEx = duration.InTime;
                                        dateTimeExEx = duration.OutTime;
                                    }

                                    Worktime worktime = null;
                                    Worktime oldDayInterval = null;
                                    // With AddLateness set but no usable first duration, no record
                                    // is written at all. The recalculations and the trace below
                                    // still run, and the diff receives two null records.
                                    if (!request.AddLateness || onlyLateInExistingInterval)
                                    {
                                        if (request.IsMultipleDays)
                                        {
                                            // A multi-day edit records the whole requested range
                                            // in the change info, not just startDate.
                                            changeInfo.DateFrom = request.DateFrom;
                                            changeInfo.DateTo = request.DateTo;

                                            // "double rows" variables 
                                            int entryTimeMinutes = request.EntryTime.Hour * 60 + request.EntryTime.Minute;
                                            // Entry and exit times are reduced to minutes of the
                                            // day and then laid onto DateFrom. With entry at 22:00
                                            // (1320) and exit at 06:00 (360), the exit moves to
                                            // the next day, giving 22:00 on the first day to 06:00
                                            // on the following day.
                                            int exitTimeMinutes = request.ExitTime.Hour * 60 + request.ExitTime.Minute;
                                            DateTime addEntryTime = request.DateFrom.AddMinutes(entryTimeMinutes);
                                            // This value equals DateTime.MinValue. An unset exit
                                            // stays unset on every day instead of being moved onto
                                            // DateFrom.
                                            DateTime defDateTime = new DateTime(1, 1, 1, 0, 0, 0);
                                            DateTime addExitTime = ((DateTime.Compare(request.ExitTime, defDateTime) == 0 ? defDateTime : request.DateFrom.AddMinutes(exitTimeMinutes)));
                                            if (entryTimeMinutes > exitTimeMinutes && addExitTime != defDateTime) addExitTime = addExitTime.AddDays(1);

                                            DateTime toDateTime = request.DateTo;
                                            // Each pass handles one calendar day until the entry
                                            // date passes DateTo, then advances the entry time,
                                            // and the exit time if one is set, by one day. Days
                                            // that the filters skip still advance.
                                            while (addEntryTime.Date <= toDateTime.Date)
                                            {
                                                // The day interval and the durations are recomputed
                                                // for each day. The quota place and
                                                // onlyLateInExistingInterval stay as they were
                                                // computed for startDate.
                                                dayInterval = navigatorForUser.GetDayInterval(addEntryTime.Date);
                                                durationList = TAUtils.GetLatenessIntervals(interval, dayEventPlaceId, dayInterval.EventInPlaceId, true, true, addEntryTime.Date, addEntryTime, addExitTime, addEntryTime, addExitTime, navigatorForUser);
                                                duration = durationList.FirstOrDefault();
                                                dateTimeEx = addEntryTime;
                                                dateTimeExEx = addExitTime;
                                                if (request.AddLateness && onlyLateInExistingInterval && duration != null)
                                                {
                                                    dateTimeEx = duration.InTime;
                                                    dateTimeExEx = duration.OutTime;
                                                }
                                                // Each onlyIf flag skips days of its kind, rest
                                                // days, holidays or weekends, as reported by the
                                                // navigator for that day's entry place. Flags that
                                                // are not set do not filter anything.
                                                if ((!request.onlyIfWorkObligation || !navigatorForUser.IsRestday(dayInterval.EventInPlaceId, addEntryTime, null)) &&
                                                    (!request.onlyIfNotHoliday || !navigatorForUser.IsHoliday(dayInterval.EventInPlaceId, addEntryTime, null)) &&
                                                    (!request.onlyIfNotWeekend || !navigatorForUser.IsWeekend(dayInterval.EventInPlaceId, addEntryTime, null)))
                                                {
                                                    // SHIFT edits the existing day interval. A
                                                    // WorktimeId of 0 creates a new record of the type
                                                    // named by updateType. Any other id edits that
                                                    // stored record.
                                                    if (updateType == WorktimesRecordType.SHIFT)
                                                    {
                                                        worktime = navigatorForUser.GetDayInterval(addEntryTime.Date);
                                                        // A copy of the record is taken before it is
                                                        // changed, for the diff at the end. Because worktime
                                                        // and oldDayInterval are reassigned on every day,
                                                        // only the last processed day reaches the diff.
                                                        oldDayInterval = GetWorktimeChangeData(worktime);
                                                    }
                                                    else if (request.WorktimeId == 0)
                                                    {
                                                        if (updateType == WorktimesRecordType.HOLIDAY)
                                                        {
                                                            worktime = navigatorForUser.AddDayRecord(addEntryTime.Date, WorktimesRecordType.HOLIDAY);
                                                        }
                                                        else if (updateType == WorktimesRecordType.STAND_BY)
                                                        {
                                                            worktime = navigatorForUser.AddStandbyRecord(addEntryTime.Date);
                                                        }
                                                        else
                                                        {
                                                            worktime = navigatorForUser.AddIntervalRecord(addEntryTime.Date);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        worktime = navigatorForUser.GetById(request.WorktimeId);
                                                        oldDayInterval = GetWorktimeChangeData(worktime);
                                                        // An unknown worktime id sets UnknownInterval and
                                                        // ends this member without a commit, including the
                                                        // days already saved in this loop.
                                                        if (worktime == null && request.WorktimeId != 0)
                                                        {
                                                            response.Status = ResultCodes.UnknownInterval;
                                                            response.Message = "Interval with id=" + request.WorktimeId.ToString() + " was not found on " + addEntryTime.Date.ToString();
                                                            return;
                                                        }
                                                    }
                                                    worktime.datasource = WorktimesDataSource.Editor;
                                                    // A statistic-only record takes StatId directly.
                                                    // StatChanged is sticky: once true, it stays true.
                                                    if (interval == null)
                                                    {
                                                        worktime.StatChanged = worktime.StatChanged || worktime.StatId != request.StatId;
                                                        worktime.StatId = request.StatId;
                                                    }
                                                    else
                                                    {
                                                        // With an interval, the statistic and the interval
                                                        // id are rewritten only when the statistic was
                                                        // already changed by hand or the interval differs.
                                                        // An unchanged interval keeps its current statistic.
                                                        if (worktime.StatChanged || worktime.IntervalId != request.IntervalId)
                                                        {
                                                            worktime.StatChanged = worktime.StatChanged || (worktime.StatId != interval.StatisticId);
                                                            worktime.StatId = interval.StatisticId;
                                                            worktime.IntervalId = request.IntervalId;
                                                        }
                                                    }

                                                    // InChanged is sticky. It becomes true if the entry
                                                    // time differs once seconds are cut off, or if the
                                                    // text, error flag or place differs. A null
                                                    // EntryText keeps the stored text and does not count
                                                    // as a change.
                                                    worktime.InChanged = worktime.InChanged || worktime.InTime.CutOffSecsAndMsecs() != dateTimeEx.CutOffSecsAndMsecs() ||
                                                        worktime.InTimeText != (request.EntryText ?? worktime.InTimeText) ||
                                                        worktime.InTimeError != request.isEntryError || worktime.EventInPlaceId != request.EntryPlaceId;
                                                    worktime.InTime = dateTimeEx;
                                                    worktime.InTimeText = request.EntryText ?? worktime.InTimeText;
                                                    worktime.InTimeError = request.isEntryError;
                                                    worktime.EventInPlaceId = request.EntryPlaceId;

                                                    // The exit side follows the same rule as the entry
                                                    // side. An open exit time is compared and stored as
                                                    // it is.
                                                    worktime.OutChanged = worktime.OutChanged || worktime.OutTime.CutOffSecsAndMsecs() != dateTimeExEx.CutOffSecsAndMsecs()
                                                        || worktime.OutTimeText != (request.ExitText ?? worktime.OutTimeText)
                                                        || worktime.OutTimeError != request.isExitError || worktime.EventOutPlaceId != request.ExitPlaceId;
                                                    worktime.OutTime = dateTimeExEx;
                                                    worktime.OutTimeText = request.ExitText ?? worktime.OutTimeText;
                                                    worktime.OutTimeError = request.isExitError;
                                                    worktime.EventOutPlaceId = request.ExitPlaceId;

                                                    // The summed time is derived from the new exit and
                                                    // entry times, after any lateness substitution
                                                    // above.
                                                    worktime.sumtime = DateTimeUtils.TimeDuration(dateTimeExEx, dateTimeEx);

                                                    // Records created in this call, for any type other
                                                    // than SHIFT, are marked changed on every side,
                                                    // whatever the comparisons above found.
                                                    if (request.WorktimeId == 0 && updateType != WorktimesRecordType.SHIFT)
                                                    {
                                                        worktime.InChanged = true;
                                                        worktime.OutChanged = true;
                                                        worktime.StatChanged = true;
                                                    }

                                                    // The main record is saved before the extra lateness
                                                    // records, so those are added alongside it for the
                                                    // same day.
                                                    navigatorForUser.Save(worktime);
                                                    if (request.AddLateness)
                                                    {
                                                        // Every other duration with a positive span becomes
                                                        // its own new interval record, carrying that
                                                        // duration's interval, statistic, times and event
                                                        // times. Both of its places are set to the exit
                                                        // place, and its out text is the user-language
                                                        // "Return" word followed by the interval text.
                                                        foreach (IntervalDuration lateDuration in durationList.Where(d => !d.Equals(duration) && d.InTime < d.OutTime))
                                                        {
                                                            Worktime lateInterval = navigatorForUser.AddIntervalRecord(addEntryTime.Date);
                                                            lateInterval.datasource = WorktimesDataSource.Editor;
                                                            lateInterval.IntervalId = lateDuration.Interval.Id;
                                                            lateInterval.StatId = lateDuration.Interval.StatisticId;
                                                            lateInterval.StatChanged = true;
                                                            lateInterval.InTime = lateDuration.InTime;
                                                            lateInterval.EventInTime = lateDuration.EventInTime;
                                                            lateInterval.EventInPlaceId = request.ExitPlaceId;
                                                            lateInterval.InTimeText = lateDuration.Interval.Text;
                                                            lateInterval.InChanged = true;
                                                            lateInterval.OutTime = lateDuration.OutTime;
                                                            lateInterval.EventOutTime = lateDuration.EventOutTime;
                                                            lateInterval.EventOutPlaceId = request.ExitPlaceId;
                                                            lateInterval.OutTimeText = TranslationManager.Translate(TranslatedStrings.Return, user1.Language) + " " + lateDuration.Interval.Text;
                                                            lateInterval.OutChanged = true;
                                                            lateInterval.sumtime = DateTimeUtils.TimeDuration(lateInterval.OutTime, lateInterval.InTime);

                                                            navigatorForUser.Save(lateInterval);
                                                        }
                                                    }
                                                }

                                                // The exit time advances only when it is set, so an
                                                // open exit stays open across all days.
                                                addEntryTime = addEntryTime.AddDays(1);
                                                if (addExitTime != defDateTime)
                                                {
                                                    addExitTime = addExitTime.AddDays(1);
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // The single-day path mirrors the per-day body of the
                                            // loop, but works on startDate and keeps the worktime
                                            // and old copy of that one day for the diff.
                                            if (updateType == WorktimesRecordType.SHIFT)
                                            {
                                                worktime = navigatorForUser.GetDayInterval(request.startDate);
                                                oldDayInterval = GetWorktimeChangeData(worktime);
                                            }
                                            else if (request.WorktimeId == 0)
                                            {
                                                if (updateType == WorktimesRecordType.HOLIDAY)
                                                {
                                                    worktime = navigatorForUser.AddDayRecord(request.startDate, WorktimesRecordType.HOLIDAY);
                                                }
                                                else if (updateType == WorktimesRecordType.STAND_BY)
                                                {
                                                    worktime = navigatorForUser.AddStandbyRecord(request.startDate);
                                                }
                                                else
                                                {
                                                    worktime = navigatorForUser.AddIntervalRecord(request.startDate);
                                                }
                                            }
                                            else
                                            {
                                                worktime = navigatorForUser.GetById(request.WorktimeId);
                                                oldDayInterval = GetWorktimeChangeData(worktime);
                                                // An unknown worktime id ends this member without a
                                                // commit and reports the id together with startDate.
                                                if (worktime == null && request.WorktimeId != 0)
                                                {
                                                    response.Status = ResultCodes.UnknownInterval;
                                                    response.Message = "Interval with id=" + request.WorktimeId.ToString() + " was not found on " + request.startDate.ToString();
                                                    return;
                                                }
                                            }
                                            worktime.datasource = WorktimesDataSource.Editor;
                                            if (interval == null)
                                            {
                                                worktime.StatChanged = worktime.StatChanged || worktime.StatId != request.StatId;
                                                worktime.StatId = request.StatId;
                                            }
                                            else
                                            {
                                                if (worktime.StatChanged || worktime.IntervalId != request.IntervalId)
                                                {
                                                    worktime.StatChanged = worktime.StatChanged || (worktime.StatId != interval.StatisticId);
                                                    // In this path, a different interval id also sets
                                                    // StatChanged on its own, even when the statistic id
                                                    // stays the same.
                                                    worktime.StatChanged |= worktime.IntervalId != request.IntervalId;
                                                    worktime.StatId = interval.StatisticId;
                                                    worktime.IntervalId = request.IntervalId;
                                                }
                                            }

                                            worktime.InChanged = worktime.InChanged || worktime.InTime.CutOffSecsAndMsecs() != dateTimeEx.CutOffSecsAndMsecs() ||
                                                worktime.InTimeText != (request.EntryText ?? worktime.InTimeText) ||
                                                worktime.InTimeError != request.isEntryError || worktime.EventInPlaceId != request.EntryPlaceId;
                                            worktime.InTime = dateTimeEx;
                                            worktime.InTimeText = request.EntryText ?? worktime.InTimeText;
                                            worktime.InTimeError = request.isEntryError;
                                            worktime.EventInPlaceId = request.EntryPlaceId;

                                            worktime.OutChanged = worktime.OutChanged || worktime.OutTime.CutOffSecsAndMsecs() != dateTimeExEx.CutOffSecsAndMsecs()
                                                || worktime.OutTimeText != (request.ExitText ?? worktime.OutTimeText)
                                                || worktime.OutTimeError != request.isExitError || worktime.EventOutPlaceId != request.ExitPlaceId;
                                            worktime.OutTime = dateTimeExEx;
                                            worktime.OutTimeText = request.ExitText ?? worktime.OutTimeText;
                                            worktime.OutTimeError = request.isExitError;
                                            worktime.EventOutPlaceId = request.ExitPlaceId;

                                            worktime.sumtime = DateTimeUtils.TimeDuration(dateTimeExEx, dateTimeEx);
                                            // As in the loop, a newly created non-shift record is
                                            // marked changed on all three sides before it is
                                            // saved.
                                            if (request.WorktimeId == 0 && updateType != WorktimesRecordType.SHIFT)
                                            {
                                                worktime.InChanged = true;
                                                worktime.OutChanged = true;
                                                worktime.StatChanged = true;
                                            }

                                            navigatorForUser.Save(worktime);
                                            if (request.AddLateness)
                                            {
                                                // The remaining positive-span durations become
                                                // separate interval records on startDate, built
                                                // exactly as in the multi-day loop.
                                                foreach (IntervalDuration duration1 in durationList.Where(d => !d.Equals(duration) && d.InTime < d.OutTime))
                                                {
                                                    Worktime lateInterval = navigatorForUser.AddIntervalRecord(request.startDate);
                                                    lateInterval.datasource = WorktimesDataSource.Editor;
                                                    lateInterval.IntervalId = duration1.Interval.Id;
                                                    lateInterval.StatId = duration1.Interval.StatisticId;
                                                    lateInterval.StatChanged = true;
                                                    lateInterval.InTime = duration1.InTime;
                                                    lateInterval.EventInTime = duration1.EventInTime;
                                                    lateInterval.EventInPlaceId = request.ExitPlaceId;
                                                    lateInterval.InTimeText = duration1.Interval.Text;
                                                    lateInterval.InChanged = true;
                                                    lateInterval.OutTime = duration1.OutTime;
                                                    lateInterval.EventOutTime = duration1.EventOutTime;
                                                    lateInterval.EventOutPlaceId = request.ExitPlaceId;
                                                    lateInterval.OutTimeText = TranslationManager.Translate(TranslatedStrings.Return, user1.Language) + " " + duration1.Interval.Text;
                                                    lateInterval.OutChanged = true;
                                                    lateInterval.sumtime = DateTimeUtils.TimeDuration(lateInterval.OutTime, lateInterval.InTime);

                                                    navigatorForUser.Save(lateInterval);
                                                }
                                            }
                                        }
                                    }
                                    // Sums are recalculated over DateFrom to DateTo after all
                                    // records are saved, so they include the new and the lateness
                                    // records.
                                    TAUtils.RecalculateSum(user1.Id, request.DateFrom, request.DateTo, sessionData.CheckMonthLocking, false, navigatorForUser);
                                    // One timestamp is shared by the automatic-interval check, the
                                    // status recomputation and the saldo update.
                                    DateTime now = DateTime.Now;
                                    // Automatic intervals are checked only when startDate is today
                                    // or earlier.
                                    if (request.AddAutomaticInsertIntervals && request.startDate.Date <= now.Date)
                                        TAUtils.CheckAutomaticIntervals(user1.Id, request.DateFrom, request.DateTo, sessionData.CheckMonthLocking, navigatorForUser);
                                    // The user status is recomputed from startDate, and the saldo
                                    // is updated for startDate's month and year only, even when
                                    // the range spans several months.
                                    navigatorForUser.RecomputeUserStatus(request.startDate.Date, now);
                                    TAUtils.SetNewSaldoToToday(user1.Id, request.startDate.Year, request.startDate.Month, sessionData.CheckMonthLocking, now, navigatorForUser);
                                    // The per-member DETAIL trace is written only in multi-user
                                    // mode. The single-user trace was already written before the
                                    // loop.
                                    if (request.UserIds.Count > 0)
                                        SaveTraceMessage(serviceId, TraceAction.UPDATE, typeof(User), userId, traceMessage, ServiceTraceTypes.DETAIL, request.DateFrom, request.DateTo);

                                    // The statistic is read again by its possibly replaced StatId.
                                    // Lunch orders are changed only for time-attendance users,
                                    // when the configuration enables it and the statistic is an
                                    // absence or a presence announcement.
                                    Statistic statistic1 = StatisticsRepository.GetById(request.StatId);
                                    if (user1.IsTimeAttendance && CodeksConfigManager.RemoveLunchOrdersOnAbsencePresence && statistic1 != null && (statistic1.isAbsent || statistic1.IsPresenceAnnounce))
                                    {
                                        // Places and intervals are loaded once for each distinct
                                        // id among the ordered meals and then matched to each
                                        // meal. Every ordered meal in the range, cancelled or not,
                                        // is passed to ChangeUserLunch for this user alone.
                                        List<LunchUserSelectedMeal> orderedMenues = LunchUserSelectedMealsRepository.GetOrderedMenues(user1.Id, request.DateFrom, request.DateTo);
                                        if (orderedMenues != null && orderedMenues.Count > 0)
                                        {
                                            List<Place> places = new List<Place>();
                                            List<Interval> intervals = new List<Interval>();
                                            List<string> isMealCancelsDates = new List<string>();
                                            foreach (int placeId in orderedMenues.Select(lp => lp.PlaceId).Distinct())
                                            {
                                                places.Add(PlacesRepository.GetPlace(placeId));
                                            }
                                            foreach (int intervalId in orderedMenues.Select(mfp => mfp.IntervalId).Distinct())
                                            {
                                                intervals.Add(TimetablesRepository.GetInterval(intervalId));
                                            }
                                            foreach (LunchUserSelectedMeal meal in orderedMenues)
                                            {
                                                if (meal.Status == LunchUserSelectedMeal.LunchStatus.Canceled)
                                                {
                                                    isMealCancelsDates.Add(meal.Date.ToShortDateString());
                                                }
                                                Place place = places.FirstOrDefault(lp => lp.Id == meal.PlaceId);
                                                Interval mealInterval = intervals.FirstOrDefault(li => li.Id == meal.IntervalId);
                                                LunchChangesRepository.ChangeUserLunch(meal.Date, place, mealInterval, 0, new List<int>() { user1.Id }, 0, 0);
                                            }
                                        }
                                    }
                                    // The diff compares the copy taken before editing with the
                                    // record as saved. For multi-day requests, these belong to the
                                    // last processed day, and with no edit both are null.
                                    changeInfo.Details.AddRange(PrepareWorktimeDiff(oldDayInterval, worktime));
                                    TaTraceRerpository.Add(changeInfo);
                                    // Commit is the last step for each member. Any earlier return
                                    // or exception leaves this member's transaction uncommitted.
                                    transaction.Commit();
                                }
                            }
                        }
                    });
                }
            }
            // This response is returned after every member has finished, or after a rejected
            // check. Its status is whatever was written last, so a success status does not prove
            // that every member was edited.
            return response;
        }
    }
}
