/*
 * Handles three HTTP POST endpoints of a time-attendance events editor that, for one user on one
 * date, assign a statistic to a worktime record, reset or remove a statistic, and delete an
 * interval or clear a day record. Each endpoint fills a fresh response object and returns at the
 * first rule it breaks, reporting the error only through Status and Message. When every check
 * passes, it holds the global write lock and the user's object write lock and opens one database
 * transaction. Inside it, changes go through a TAWorktimesNavigator limited to that single date,
 * trace entries are written, and status, day sums and saldo are recomputed through the same
 * navigator before the commit.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.DAL;
using Fentevo.Definitions;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    public partial class TAEventsEditorController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Sets a statistic for one day, either on an existing worktime record or as a new
        /// secondary event record. Checks run in this order: license and session, mandatory reason,
        /// rights, user, statistic, statistic date range, the user's TA start date, user document,
        /// then month lock. Writing happens only after all of them pass.
        /// </summary>
        [HttpPost, Route("ta/taeventseditor/tauserstats/changestat")]
        public TAEventsEditorResponse ChangeStat(TAEventsEditorUpdateIntervalRequest request)
        {
            // A success leaves Status as this constructor sets it; every failure path below
            // overwrites Status and Message and returns this same object.
            TAEventsEditorResponse response = new TAEventsEditorResponse();

            // When checkLicenseAndSession fails, the method skips the whole block and returns the
            // response as that check left it.
            if (checkLicenseAndSession(ref response))
            {
                // When the reason setting is on, a null, empty or whitespace-only note is rejected
                // before any lock is taken.
                if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
                {
                    response.SetMessage(TaEventsEditorServiceErrorCodes.UpdateMandatoryReason, TaErrorMessageCodes.MissingMandatoryChangeReason);
                    return response;
                }

                // Everything from the rights check to the commit runs under the global write lock,
                // so no other holder of that lock runs at the same time.
                using (LockManager.Locker.WriteLock())
                {
                    // The || short-circuits: when checkUserEditableStatistics passes, checkRights
                    // is never called and cannot write an error into the response.
                    if (checkUserEditableStatistics(request) || checkRights(ref response, AdminRight.ActionsEnum.write, request.startDate, request.ForUserId, true))
                    {

                        // A non-positive id is rejected even when the lookup finds something, and
                        // a missing user is rejected for any id.
                        User checkUser = FentevoObjectCollection<User>.GetIfSet(request.ForUserId);
                        if (request.ForUserId <= 0 || checkUser == null)
                        {
                            response.Status = ServiceErrorCodes.UnknownUserId;
                            response.Message = "Unknown user. Id=" + request.ForUserId;
                            return response;
                        }

                        // Zero means no statistic was chosen. The message is a translation key, so
                        // Translated is set to false for the client to translate it.
                        if (request.StatId == 0)
                        {
                            response.Status = TaEventsEditorServiceErrorCodes.ClearStatistic;
                            response.Message = "ta_please_select_statistic";
                            response.Translated = false;
                            return response;
                        }

                        // The id is non-zero here but may still not exist, so the lookup result is
                        // checked for null.
                        Statistic statistic = StatisticsRepository.GetById(request.StatId);
                        if (statistic == null)
                        {
                            response.Status = TaEventsEditorServiceErrorCodes.ClearStatistic;
                            response.Message = "Unknown statistic. StatId=" + request.StatId;
                            return response;
                        }

                        // The usage window is enforced only when both ends are set. A statistic
                        // with either date left at DateTime.MinValue can be used on any date.
                        if (statistic.StatisticStartDate != DateTime.MinValue && statistic.StatisticEndDate != DateTime.MinValue)
                        {
                            // The window is checked for the single day, passing startDate as both
                            // the start and the end.
                            bool checkLimitOk = StatisticsRepository.CheckStatisticLimit(statistic, request.startDate, request.startDate);

                            // Locking to prevent race conditions
                            using (checkUser.Locker.ObjectWriteLock())
                            {
                                // A date outside the window is still accepted when
                                // CheckLeavePeriods allows this statistic for this user on that
                                // day. Only when both checks fail is StatisticDateOutOfRange
                                // returned. For a window of 01.06. to 31.08. and a request for
                                // 15.09., the call is rejected unless a leave period covers it.
                                if (!checkLimitOk && !TADailySumRepository.CheckLeavePeriods(statistic.Id, checkUser.Id, request.startDate, request.startDate))
                                {
                                    response.Status = TaEventsEditorServiceErrorCodes.StatisticDateOutOfRange;
                                    response.Message = "Statistic can only be used between " + statistic.StatisticStartDate.ToString("dd.MM.") + " and " + statistic.StatisticEndDate.ToString("dd.MM.");
                                    return response;
                                }
                            }
                        }

                        // Days before the user's TA start date cannot be edited. This check runs
                        // after the statistic checks, so a bad statistic is reported first.
                        if (request.startDate < checkUser.TAStartDate)
                        {
                            response.Status = TaEventsEditorServiceErrorCodes.UpdateIndateOutOfRange;
                            response.Message = "Date out of range. startDate=" + request.startDate;
                            return response;
                        }

                        // A user document id of zero means no document. Any other value is allowed
                        // only with a sickness statistic, must exist, and must be valid on the
                        // requested day.
                        if (request.UserDocumentId != 0)
                        {
                            if (!statistic.isSickness)
                            {
                                response.Status = TaEventsEditorServiceErrorCodes.UserDocumentStatMissmatch;
                                response.Message = "User document cannot be set for selected statistic. StatId=" + statistic.Id;
                                return response;
                            }

                            UserDocument document = UserDocumentsRepository.Get(request.UserDocumentId);
                            if (document == null)
                            {
                                response.Status = TaEventsEditorServiceErrorCodes.UnknownUserDocument;
                                response.Message = "Unknown user document. UserDocumentId=" + request.UserDocumentId;
                                return response;
                            }

                            // Both validity bounds are inclusive: a day equal to DocumentValidFrom
                            // or DocumentValidTo passes.
                            if (document.DocumentValidFrom > request.startDate || document.DocumentValidTo < request.startDate)
                            {
                                response.Status = TaEventsEditorServiceErrorCodes.UsedUserDocumentOutOfRange;
                                response.Message = "User document can only be used between " + document.DocumentValidFrom.ToString("dd.MM.") + " and " + document.DocumentValidTo.ToString("dd.MM.");
                                return response;
                            }
                        }

                        // Month locking is enforced only when the session asks for it, and this is
                        // the last check before writing.
                        if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(checkUser.Id, request.startDate))
                        {
                            response.Status = TaEventsEditorServiceErrorCodes.EditMonthLocked;
                            response.Message = "csm_editing_already_locked";
                            response.Translated = false;
                            return response;
                        }

                        Log("TAEventsEditorService.ChangeStat: UserId=" + request.ForUserId + ", StatId=" + request.StatId + ", StartDate=" + request.startDate);
                        // The user's write lock is held across the transaction, so the save, the
                        // trace and the recalculations of this user's data happen under one lock.
                        using (checkUser.Locker.ObjectWriteLock())
                        {
                            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                            {
                                // The change trace is built before the record is touched. Its
                                // single detail has no old value and the statistic name and
                                // description as the new value; the hand-time branches below may
                                // append to that value.
                                TAChangeInfo traceInfo = FillBasicChangeInfo(request, checkUser);
                                TaChangeInfoDetail traceDetail = new TaChangeInfoDetail
                                {
                                    ChangedProperty = TaChangeProperties.StatEventInterval,
                                    OldValue = null,
                                    NewValue = statistic.Name + " " + statistic.Description
                                };
                                traceInfo.Details.Add(traceDetail);

                                Worktime worktime;
                                // The navigator covers only startDate, and the same instance is
                                // reused for the save and for every recalculation below.
                                TAWorktimesNavigator navigator = new TAWorktimesNavigator(checkUser.Id, request.startDate, request.startDate);
                                // Adds a new Event record for the day when a secondary statistic
                                // is requested. Otherwise it edits the record named by WorktimeId,
                                // which must be found within the navigator's one-day range.
                                if (request.AddSecondaryStatistic)
                                {
                                    // Statistic - event can contain only one interval on selected date (one event statistic).
                                    worktime = navigator.AddDayRecord(request.startDate, WorktimesRecordType.Event);
                                    // Both branches mark the record as a web-interface change
                                    // carrying the new statistic and document, so the record is
                                    // flagged as having a changed statistic.
                                    worktime.datasource = WorktimesDataSource.WebInterface;
                                    worktime.UserDocumentId = request.UserDocumentId;
                                    worktime.StatId = request.StatId;
                                    worktime.StatChanged = true;

                                    traceInfo.ChangeAction = TaChangeActions.AddSecondaryStatisticToInterval;
                                }
                                else
                                {
                                    // Change statistics on existing worktime interval (there can be for example EI in interval alongside event)
                                    worktime = navigator.GetById(request.WorktimeId);
                                    // Returning here happens before any save or commit, so nothing
                                    // in this transaction is written.
                                    if (worktime == null)
                                    {
                                        response.Status = TaEventsEditorServiceErrorCodes.UpdateIntervalsNotFound;
                                        response.Message = "Interval with id=" + request.WorktimeId + " was not found on " + request.startDate;
                                        return response;
                                    }

                                    traceInfo.ChangeAction = TaChangeActions.ChangeIntervalStatistics;
                                    worktime.datasource = WorktimesDataSource.WebInterface;
                                    worktime.UserDocumentId = request.UserDocumentId;
                                    worktime.StatId = request.StatId;
                                    worktime.StatChanged = true;
                                }

                                // Covering the work obligation takes hand time from the day
                                // record's place and day rather than from the request. The trace
                                // value then gets the translated label in the configured default
                                // language.
                                if (request.CoverWorkObligation)
                                {
                                    Worktime dayInterval = navigator.GetDayInterval(request.startDate);
                                    worktime.HandTime = navigator.GetWorkObligation(dayInterval.EventInPlaceId, dayInterval.startDay);

                                    traceDetail.NewValue = traceDetail.NewValue + " (" + TranslationManager.Translate("ta_cover_work_obligation", CodeksConfigManager.codeksDefaultLanguage) + ")";
                                }
                                else
                                {
                                    // Only statistics that count hours per person keep the hand
                                    // time sent by the client; every other count mode stores 0. A
                                    // Personal statistic sent with 240 is stored as 240 and traced
                                    // as the name followed by the formatted time in brackets.
                                    worktime.HandTime = (statistic.HourCountMode == StatHoursCountType.Personal) ? request.HandTime : 0;

                                    // A zero hand time adds no suffix, so the trace shows only the
                                    // statistic name and description.
                                    if (worktime.HandTime != 0)
                                    {
                                        traceDetail.NewValue = traceDetail.NewValue + " (" + DateTimeUtils.FormatTime(worktime.HandTime) + ")";
                                    }
                                }

                                // Saving the record comes before the recalculations so that they
                                // see the new statistic and hand time.
                                navigator.Save(worktime);
                                // The detailed change trace and the web trace message below are
                                // two separate records of the same change.
                                TaTraceRerpository.Add(traceInfo);

                                // The statistic name is read again by id for the message text; the
                                // date uses the configured short date pattern.
                                string description = "Changes for date: " + request.startDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " statistic: " + StatisticsRepository.GetStatName(request.StatId);
                                // The trace is recorded as an update on the User type, keyed by
                                // the edited user's id and the changed date.
                                SaveTraceMessage(ServiceIds.TaTransactionChangeStatistic,
                                                 TraceAction.Update,
                                                 typeof(User),
                                                 request.ForUserId,
                                                 description,
                                                 ServiceTraceTypes.WebTrace,
                                                 request.startDate);

                                // recalculate sums for changed interval
                                DateTime now = DateTime.Now;

                                //recalculate statuses
                                navigator.RecomputeUserStatus(request.startDate.Date, now);

                                // recalculate sums for changed interval
                                TAUtils.RecalculateSum(checkUser.Id, request.startDate.Date, request.startDate.Date, sessionData.CheckMonthLocking, false, navigator);

                                //check saldo recalculation
                                TAUtils.SetNewSaldoToToday(request.ForUserId, request.startDate.Year, request.startDate.Month, sessionData.CheckMonthLocking, now, navigator);

                                // Cancel meals if desired
                                if (checkUser.IsTimeAttendance
                                    && CodeksConfigManager.RemoveLunchOrdersOnAbsencePresence
                                    && (statistic.isAbsent || statistic.IsPresenceAnnounce))
                                {
                                    // Meal cancelling runs only for time-attendance users, when
                                    // the configuration enables it and the statistic is an absence
                                    // or a presence announcement. The ordered meals are fetched
                                    // for this one day.
                                    List<LunchUserSelectedMeal> olderMenues = LunchUserSelectedMealsRepository.GetOrderedMenues(checkUser.Id, request.startDate, request.startDate);

                                    // if no meals are ordered on given day, do not cancel anything

                                    if (olderMenues != null && olderMenues.Count > 0)
                                    {
                                        // get lunch places and intervals
                                        List<Place> lpl = new List<Place>();
                                        // Places and intervals are each loaded once per distinct
                                        // id. Meals at places 5, 5 and 7 lead to two place
                                        // lookups, and each meal then finds its own entry in the
                                        // list by id.
                                        List<Interval> lil = new List<Interval>();
                                        List<string> liCancelledDates = new List<string>();
                                        
                                        foreach (int lp in olderMenues.Select(lp => lp.PlaceId).Distinct())
                                        {
                                            lpl.Add(PlacesRepository.GetPlace(lp));
                                        }

                                        foreach (int li in olderMenues.Select(li => li.IntervalId).Distinct())
                                        {
                                            lil.Add(TimetablesRepository.GetInterval(li));
                                        }

                                        foreach (LunchUserSelectedMeal meal in olderMenues)
                                        {
                                            // Only meals with Ordered status add their date to the
                                            // list of cancelled dates; meals of every status still
                                            // reach the change call below.
                                            if (meal.Status == LunchUserSelectedMeal.LunchStatus.Ordered)
                                                liCancelledDates.Add(meal.Date.ToShortDateString());

                                            // The match is by Id on the loaded lists, so each meal
                                            // gets the place and interval that its own ids point
                                            // to.
                                            Place lp = lpl.FirstOrDefault(lp => lp.Id == meal.PlaceId);
                                            Interval li = lil.FirstOrDefault(li => li.Id == meal.IntervalId);

                                            // For each meal, the change call gets the meal's date,
                                            // place and interval, the value 0 and a list holding
                                            // only this user's id.
                                            LunchChangesRepository.ChangeUserLunch(meal.Date, lp, li, 0, new List<int>{checkUser.Id});
                                        }
                                    }


                                }

                                // The commit covers the record save, both traces, the
                                // recalculations and any lunch changes.
                                transaction.Commit();
                            }
                        }
                    }
                }
            }
            // The response returned here has every error Status and Message untouched unless a
            // check above returned early.
            return response;
        }


        /// <summary>
        /// Removes a statistic from one worktime record. A Day record is reset to the default
        /// statistic of its place, and an Event record is deleted. There is no mandatory-reason
        /// check here, and rights are always checked.
        /// </summary>
        [HttpPost, Route("ta/taeventseditor/tauserstats/deletestat")]
        public TAEventsEditorResponse DeleteStat(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();

            // Rights are checked before the global lock is taken, unlike the other two endpoints.
            if (checkLicenseAndSession(ref response) && checkRights(ref response, AdminRight.ActionsEnum.write, request.startDate, request.ForUserId))
            {
                using (LockManager.Locker.WriteLock())
                {
                    // A non-positive id is rejected even if the lookup returns a user.
                    User checkUser = FentevoObjectCollection<User>.GetIfSet(request.ForUserId);
                    if (request.ForUserId <= 0 || checkUser == null)
                    {
                        response.Status = ServiceErrorCodes.UnknownUserId;
                        response.Message = "Unknown user. Id=" + request.ForUserId;
                        return response;
                    }

                    if (request.startDate < checkUser.TAStartDate)
                    {
                        response.Status = TaEventsEditorServiceErrorCodes.UpdateIndateOutOfRange;
                        response.Message = "Date out of range. startDate=" + request.startDate;
                        return response;
                    }

                    // The user's write lock wraps the transaction so the reset or delete and the
                    // recalculations of this user stay together.
                    using (checkUser.Locker.ObjectWriteLock())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            // The navigator is limited to startDate, so a WorktimeId that belongs
                            // to another day is not found.
                            TAWorktimesNavigator navigator = new TAWorktimesNavigator(request.ForUserId, request.startDate, request.startDate);
                            Worktime worktime = navigator.GetById(request.WorktimeId);
                            if (worktime == null)
                            {
                                response.Status = TaEventsEditorServiceErrorCodes.UpdateIntervalsNotFound;
                                response.Message = "Interval with id=" + request.WorktimeId + " was not found on " + request.startDate;
                                return response;
                            }

                            // The month lock is checked after the record is found. An unknown id
                            // is therefore reported before a locked month.
                            if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(checkUser.Id, request.startDate))
                            {
                                response.Status = TaEventsEditorServiceErrorCodes.EditMonthLocked;
                                response.Message = "csm_editing_already_locked";
                                response.Translated = false;
                                return response;
                            }

                            Log("TAEventsEditorService.DeleteStat: UserId=" + request.ForUserId + ", WorktimeId=" + request.WorktimeId + ", StartDate=" + request.startDate);

                            // Only Day and Event records are handled. Any other record type
                            // changes nothing, yet the recalculations and the commit below still
                            // run.
                            switch (worktime.master)
                            {
                                case WorktimesRecordType.Day:
                                    // Reads the default statistic for the day record's place and
                                    // day and writes it back as a web-interface change.
                                    Statistic statistic = navigator.GetDefaultStatistic(worktime.EventInPlaceId, worktime.startDay);
                                    worktime.datasource = WorktimesDataSource.WebInterface;
                                    worktime.StatId = statistic.Id;
                                    worktime.StatChanged = true;
                                    // When the default statistic asks for hours, hand time is set
                                    // to the record's work obligation; otherwise it becomes 0.
                                    worktime.HandTime = statistic.isAskHoursDefaultWO ? worktime.WorkObligation : 0;
                                    worktime.LastChange = DateTime.Now;

                                    navigator.Save(worktime);

                                    SaveTraceMessage(ServiceIds.TaTransactionDeleteStatistic
                                                     , TraceAction.Update
                                                     , typeof(User)
                                                     , request.ForUserId
                                                     , "Set default day statistic"
                                                     , ServiceTraceTypes.WebTrace
                                                     , request.startDate
                                                     , request.startDate);
                                    break;

                                case WorktimesRecordType.Event:
                                    // Deleting an event leaves the day record stale, so the day
                                    // record is flagged with IntervalsChanged and saved.
                                    navigator.Delete(worktime);

                                    Worktime dayInterval = navigator.GetDayInterval(worktime.startDay);
                                    dayInterval.IntervalsChanged = true;
                                    navigator.Save(dayInterval);

                                    SaveTraceMessage(ServiceIds.TaTransactionDeleteStatistic
                                                     , TraceAction.Delete
                                                     , typeof(User)
                                                     , request.ForUserId
                                                     , "Delete secondary statistic"
                                                     , ServiceTraceTypes.WebTrace
                                                     , request.startDate
                                                     , request.startDate);
                                    break;
                            }

                            // recalculate sums
                            DateTime now = DateTime.Now;
                            // Unlike in ChangeStat, no detailed change trace is written; only the
                            // web trace message records the action.
                            navigator.RecomputeUserStatus(request.startDate.Date, now);

                            // recalculate sums for changed interval
                            TAUtils.RecalculateSum(checkUser.Id, request.startDate.Date, request.startDate.Date, sessionData.CheckMonthLocking, false, navigator);

                            //check saldo recalculation
                            TAUtils.SetNewSaldoToToday(request.ForUserId, request.startDate.Year, request.startDate.Month, sessionData.CheckMonthLocking, now, navigator);

                            // Committing writes the reset or delete, the trace and the
                            // recalculated data together.
                            transaction.Commit();
                        }
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Deletes one worktime record. A non-Day record is removed outright, while a Day record is
        /// reset to its initial state, and only when no Interval records remain on that day.
        /// </summary>
        [HttpPost, Route("ta/taeventseditor/tauserstats/deleteinterval")]
        public TAEventsEditorResponse DeleteWorktimeInterval(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();

            // The checks before the lock match ChangeStat: license and session first, then the
            // mandatory reason when the setting requires one.
            if (checkLicenseAndSession(ref response))
            {
                if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
                {
                    response.SetMessage(TaEventsEditorServiceErrorCodes.UpdateMandatoryReason, TaErrorMessageCodes.MissingMandatoryChangeReason);
                    return response;
                }

                using (LockManager.Locker.WriteLock())
                {
                    // As in ChangeStat, user-editable statistics bypass checkRights. Here
                    // checkRights is called without the extra true argument.
                    if (checkUserEditableStatistics(request) || checkRights(ref response, AdminRight.ActionsEnum.write, request.startDate, request.ForUserId))
                    {
                        // The id is checked before the lookup here, and the lookup uses Get
                        // instead of GetIfSet.
                        if (request.ForUserId <= 0)
                        {
                            response.Status = ServiceErrorCodes.UnknownUserId;
                            response.Message = "Unknown user. Id=" + request.ForUserId;
                            return response;
                        }

                        User user = FentevoObjectCollection<User>.Get(request.ForUserId);
                        if (user == null)
                        {
                            response.Message = "Failed, unknown user. Id=" + request.ForUserId;
                            response.Status = ServiceErrorCodes.UnknownUserId;
                            return response;
                        }

                        // The user's write lock is held through the transaction.
                        using (user.Locker.ObjectWriteLock())
                        {
                            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                            {
                                TAWorktimesNavigator navigator = new TAWorktimesNavigator(user.Id, request.startDate, request.startDate);
                                // The navigator covers only startDate, so the record must lie on
                                // that day.
                                Worktime worktime = navigator.GetById(request.WorktimeId);
                                if (worktime == null)
                                {
                                    response.Status = TaEventsEditorServiceErrorCodes.UpdateIntervalsNotFound;
                                    response.Message = "Interval with id=" + request.WorktimeId + " was not found on " + request.startDate;
                                    return response;
                                }

                                // A copy of the record's data is taken before any change so the
                                // trace can compare old and new values.
                                Worktime oldIntervalData = GetWorktimeChangeData(worktime);

                                Log("TAEventsEditorService.DeleteWorktimeInterval: UserId=" + request.ForUserId + ", WorktimeId=" + request.WorktimeId + ", StartDate=" + request.startDate);

                                // The month lock is checked after logging, so a refused attempt
                                // still appears in the log.
                                if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, request.startDate))
                                {
                                    response.Status = TaEventsEditorServiceErrorCodes.EditMonthLocked;
                                    response.Message = "csm_editing_already_locked";
                                    response.Translated = false;
                                    return response;
                                }

                                string description = "";
                                DateTime now = DateTime.Now;
                                TAChangeInfo traceInfo = FillBasicChangeInfo(request, user);
                                // Every outcome of this method uses the same change action, and
                                // the details are added per branch below.
                                traceInfo.ChangeAction = TaChangeActions.DeleteIntervalOrDay;

                                if (worktime.master == WorktimesRecordType.Day)
                                {
                                    // ClientMessage is created only for Day records, and it is
                                    // needed because AddMessagePart is used just below.
                                    response.ClientMessage = new List<MessageToTranslate>();

                                    // A day that still has Interval records is refused, so those
                                    // intervals have to be deleted one by one first.
                                    List<Worktime> intervals = navigator.GetWorktimes(worktime.startDay, WorktimesRecordType.Interval);
                                    if (intervals.Count > 0)
                                    {
                                        response.Status = TaEventsEditorServiceErrorCodes.DayNotEmpty;
                                        response.Message = "You must delete intervals before deleting day";
                                        response.AddMessagePart(new MessageToTranslate("blk_you_must_delete_intervals_before_deleting_day", false));
                                        return response;
                                    }

                                    // The description uses the record's own day rather than the
                                    // request date.
                                    description = "Delete day master interval, date: " + worktime.startDay.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern);

                                    // Must initialize to reset all previously set event and intervals, in other words to create day master at default status
                                    navigator.InitializeRecord(worktime, worktime.startDay, WorktimesRecordType.Day);
                                    // After InitializeRecord resets the record to its default
                                    // state, the flag and the save store it as changed.
                                    worktime.IntervalsChanged = true;
                                    navigator.Save(worktime);
                                    
                                    //Saldo status should be reseted to expected, until next first worktime check during todays realtime check
                                    if (request.startDate.Date == now.Date)
                                    {
                                        // Only when the cleared day is today is the user's live
                                        // status reset and saved.
                                        TAUserStatus status = TAUserStatusRepository.GetForUser(worktime.UserId, false);
                                        TAUserStatusRepository.InitUserDayStatus(status);
                                        TAUserStatusRepository.Save(status);
                                    }

                                    // The trace details compare the copy taken before the change
                                    // with the reset record.
                                    traceInfo.Details.AddRange(PrepareWorktimeDiff(oldIntervalData, worktime));
                                }
                                else
                                {
                                    description = "Delete interval, date: " + worktime.startDay.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern);
                                    navigator.Delete(worktime);

                                    // As in DeleteStat, the day record of the deleted record's day
                                    // is flagged and saved so it no longer counts stale data.
                                    Worktime dayInterval = navigator.GetDayInterval(worktime.startDay);
                                    dayInterval.IntervalsChanged = true;
                                    navigator.Save(dayInterval);

                                    // Passing null as the new value records the interval as
                                    // removed in the trace details.
                                    traceInfo.Details.AddRange(PrepareWorktimeDiff(oldIntervalData, null));
                                }

                                // Both branches write the same kind of delete trace, which differs
                                // only in its description.
                                SaveTraceMessage(ServiceIds.TaTransactionDeleteInterval
                                                 , TraceAction.Delete
                                                 , typeof(User)
                                                 , request.ForUserId
                                                 , description
                                                 , ServiceTraceTypes.WebTrace
                                                 , request.startDate
                                                 , request.startDate);

                                // Here the day sum is recalculated before the status is
                                // recomputed, which is the reverse of the order in the other two
                                // endpoints.
                                TAUtils.RecalculateSum(user.Id, request.startDate.Date, request.startDate.Date, sessionData.CheckMonthLocking, false, navigator);

                                // get last check from database, due to realtime check isn't definitive
                                navigator.RecomputeUserStatus(request.startDate.Date, now);

                                //check saldo recalculation
                                TAUtils.SetNewSaldoToToday(request.ForUserId, request.startDate.Year, request.startDate.Month, sessionData.CheckMonthLocking, now, navigator);

                                // The detailed change trace is added last and committed in the
                                // same transaction as the record changes.
                                TaTraceRerpository.Add(traceInfo);
                                transaction.Commit();
                            }
                        }
                    }
                }
            }
            // On success, Status is left as the constructor set it; for a cleared day record, the
            // response also carries an empty ClientMessage list.
            return response;
        }
    }
}
