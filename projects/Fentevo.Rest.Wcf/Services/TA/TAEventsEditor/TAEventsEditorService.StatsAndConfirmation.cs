/*
 * Handles the writing and confirming side of the T&A events editor: changing or removing the
 * statistic on worktime records, deleting intervals and days, recomputing a day or a period, and
 * hand-set lunch and drive counts with daily-sum balances. It also covers worktime approval,
 * statistic confirmations and registering hardware events. ChangeStat, DeleteStat,
 * DeleteWorktimeInterval and RecalculateDayEvents share one path: license and session, rights, the
 * global write lock, then the user's object lock, then a database transaction. Inside it they edit
 * through a TAWorktimesNavigator, recompute status, sums and saldo, trace, and commit. An early
 * return inside the transaction block leaves it without calling Commit. RecalculatePeriodEvents
 * and RecalculateYearTransfer fan out over users with Parallel.ForEach, each user in its own lock
 * and transaction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Definitions;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Rest.Shared;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using PelmeRia;
using static Fentevo.Domain.AdminRight;
using UserCard = Fentevo.Domain.UserCard;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    /// <summary>
    /// The events editor operations that no other piece of TAEventsEditorService holds (statistic changes,
    /// interval deletion, recalculations, hand-entered events, lunch and drive flags, worktime approval and the
    /// statistic confirmations).
    /// </summary>
    internal partial class TAEventsEditorService
    {
        /// <summary>
        /// Sets the statistic of one interval on request.startDate, or with AddSecondaryStatistic
        /// adds a new event record carrying it, then recomputes that day's status, sums and saldo
        /// and, for absence or presence-announce statistics, cancels the day's lunch orders. The
        /// checks run in this order: license and session, mandatory reason, rights, user, statistic
        /// id, statistic date window, TA start date, user document, month lock; the first failure
        /// returns its status.
        /// </summary>
        public TAEventsEditorResponse ChangeStat(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();

            if (checkLicenseAndSession(ref response))
            {
                // With MandatoryReasonForChanges on, an empty or whitespace-only note stops the
                // change before any lock is taken.
                if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
                {
                    response.SetMessage(TaEventsEditorServiceErrorCodes.UpdateMandatoryReason, TaErrorMessageCodes.MissingMandatoryChangeReason);
                    return response;
                }

                using (LockManager.Locker.WriteLock())
                {
                    // Rights are checked inside the global write lock; a request that
                    // checkUserEditableStatistics accepts skips checkRights, and checkRights
                    // writes its own failure into response.
                    if (checkUserEditableStatistics(request) || checkRights(ref response, AdminRight.ActionsEnum.write, request.startDate, request.ForUserId, true))
                    {

                        // GetIfSet gives null for an unknown id; an id of zero or below is refused
                        // as unknown whatever the lookup returns.
                        User checkUser = FentevoObjectCollection<User>.GetIfSet(request.ForUserId);
                        if (request.ForUserId <= 0 || checkUser == null)
                        {
                            response.Status = ServiceErrorCodes.UnknownUserId;
                            response.Message = "Unknown user. Id=" + request.ForUserId;
                            return response;
                        }

                        // StatId 0 means no statistic was chosen; the message is a translation
                        // key, hence Translated false.
                        if (request.StatId == 0)
                        {
                            response.Status = TaEventsEditorServiceErrorCodes.ClearStatistic;
                            response.Message = "ta_please_select_statistic";
                            response.Translated = false;
                            return response;
                        }

                        Statistic statistic = StatisticsRepository.GetById(request.StatId);
                        if (statistic == null)
                        {
                            response.Status = TaEventsEditorServiceErrorCodes.ClearStatistic;
                            response.Message = "Unknown statistic. StatId=" + request.StatId;
                            return response;
                        }

                        // The date window is enforced only when the statistic has both a start and
                        // an end date; with either left at MinValue any date is allowed.
                        if (statistic.StatisticStartDate != DateTime.MinValue && statistic.StatisticEndDate != DateTime.MinValue)
                        {
                            // CheckStatisticLimit runs before the user lock is taken; inside it, a
                            // date outside the window still passes when CheckLeavePeriods accepts
                            // it for this statistic and user.
                            bool checkLimitOk = StatisticsRepository.CheckStatisticLimit(statistic, request.startDate, request.startDate);

                            // Locking to prevent race conditions
                            using (checkUser.Locker.ObjectWriteLock())
                            {
                                if (!checkLimitOk && !TADailySumRepository.CheckLeavePeriods(statistic.Id, checkUser.Id, request.startDate, request.startDate))
                                {
                                    response.Status = TaEventsEditorServiceErrorCodes.StatisticDateOutOfRange;
                                    // The message shows day and month only, e.g. "between 01.07.
                                    // and 31.08.".
                                    response.Message = "Statistic can only be used between " + statistic.StatisticStartDate.ToString("dd.MM.") + " and " + statistic.StatisticEndDate.ToString("dd.MM.");
                                    return response;
                                }
                            }
                        }

                        // Days before the user's TAStartDate are refused.
                        if (request.startDate < checkUser.TAStartDate)
                        {
                            response.Status = TaEventsEditorServiceErrorCodes.UpdateIndateOutOfRange;
                            response.Message = "Date out of range. startDate=" + request.startDate;
                            return response;
                        }

                        // A user document can go only with a sickness statistic, must exist, and
                        // must cover startDate on both ends: a document valid 03.05. to 10.05.
                        // accepts 10.05. and refuses 11.05.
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

                            if (document.DocumentValidFrom > request.startDate || document.DocumentValidTo < request.startDate)
                            {
                                response.Status = TaEventsEditorServiceErrorCodes.UsedUserDocumentOutOfRange;
                                response.Message = "User document can only be used between " + document.DocumentValidFrom.ToString("dd.MM.") + " and " + document.DocumentValidTo.ToString("dd.MM.");
                                return response;
                            }
                        }

                        // The month lock is tested only when the session asks for it through
                        // CheckMonthLocking; the message is a translation key.
                        if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(checkUser.Id, request.startDate))
                        {
                            response.Status = TaEventsEditorServiceErrorCodes.EditMonthLocked;
                            response.Message = "csm_editing_already_locked";
                            response.Translated = false;
                            return response;
                        }

                        Log("TAEventsEditorService.ChangeStat: UserId=" + request.ForUserId + ", StatId=" + request.StatId + ", StartDate=" + request.startDate);
                        // From here the user's object lock and a transaction are held, so the
                        // interval-not-found return below leaves the transaction without Commit.
                        using (checkUser.Locker.ObjectWriteLock())
                        {
                            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                            {
                                // The change trace starts from the request's basic info and
                                // records the new statistic as name plus description, with no old
                                // value.
                                TAChangeInfo traceInfo = FillBasicChangeInfo(request, checkUser);
                                TaChangeInfoDetail traceDetail = new TaChangeInfoDetail
                                {
                                    ChangedProperty = TaChangeProperties.StatEventInterval,
                                    OldValue = null,
                                    NewValue = statistic.Name + " " + statistic.Description
                                };
                                traceInfo.Details.Add(traceDetail);

                                Worktime worktime;
                                // The navigator is limited to the single day request.startDate;
                                // every save and recalculation below goes through it.
                                TAWorktimesNavigator navigator = new TAWorktimesNavigator(checkUser.Id, request.startDate, request.startDate);
                                if (request.AddSecondaryStatistic)
                                {
                                    // Statistic - event can contain only one interval on selected date (one event statistic).
                                    worktime = navigator.AddDayRecord(request.startDate, WorktimesRecordType.Event);
                                    // The new event record is marked as coming from the web
                                    // interface, gets the document and statistic and is flagged
                                    // StatChanged, the same as the edited record in the other
                                    // branch.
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
                                    // An id not found among the navigator's records for startDate
                                    // ends with UpdateIntervalsNotFound.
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

                                // With CoverWorkObligation the hand time becomes the day's work
                                // obligation, read for the day interval's place and start day, and
                                // the trace value gets a note translated into the default
                                // language.
                                if (request.CoverWorkObligation)
                                {
                                    Worktime dayInterval = navigator.GetDayInterval(request.startDate);
                                    worktime.HandTime = navigator.GetWorkObligation(dayInterval.EventInPlaceId, dayInterval.startDay);

                                    traceDetail.NewValue = traceDetail.NewValue + " (" + TranslationManager.Translate("ta_cover_work_obligation", CodeksConfigManager.codeksDefaultLanguage) + ")";
                                }
                                else
                                {
                                    // Otherwise only statistics counting hours in Personal mode
                                    // keep the client's HandTime; every other mode stores 0, and
                                    // only a non-zero time is appended to the trace value in
                                    // parentheses.
                                    worktime.HandTime = (statistic.HourCountMode == StatHoursCountType.Personal) ? request.HandTime : 0;

                                    if (worktime.HandTime != 0)
                                    {
                                        traceDetail.NewValue = traceDetail.NewValue + " (" + DateTimeUtils.FormatTime(worktime.HandTime) + ")";
                                    }
                                }

                                // The record and the change trace are saved before the
                                // recalculations, which are handed the same navigator that holds
                                // the changed record.
                                navigator.Save(worktime);
                                TaTraceRerpository.Add(traceInfo);

                                // The service trace text uses the default short date pattern and
                                // the statistic name from StatisticsRepository; the status and
                                // saldo recalculations below share a single timestamp.
                                string description = "Changes for date: " + request.startDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " statistic: " + StatisticsRepository.GetStatName(request.StatId);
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
                                    // Lunch orders are touched only for a T&A user, with
                                    // RemoveLunchOrdersOnAbsencePresence on and an absence or
                                    // presence-announce statistic, and only on startDate.
                                    List<LunchUserSelectedMeal> olderMenues = LunchUserSelectedMealsRepository.GetOrderedMenues(checkUser.Id, request.startDate, request.startDate);

                                    // if no meals are ordered on given day, do not cancel anything

                                    if (olderMenues != null && olderMenues.Count > 0)
                                    {
                                        // get lunch places and intervals
                                        List<Place> lpl = new List<Place>();
                                        List<Interval> lil = new List<Interval>();
                                        List<string> liCancelledDates = new List<string>();
                                        
                                        // Places and intervals are loaded once per distinct id, so
                                        // three meals at one place cause a single GetPlace call.
                                        foreach (int lp in olderMenues.Select(lp => lp.PlaceId).Distinct())
                                        {
                                            lpl.Add(PlacesRepository.GetPlace(lp));
                                        }

                                        foreach (int li in olderMenues.Select(li => li.IntervalId).Distinct())
                                        {
                                            lil.Add(TimetablesRepository.GetInterval(li));
                                        }

                                        // Every meal returned is passed to ChangeUserLunch for
                                        // this user alone with 0 as the fourth argument, whatever
                                        // its status; Ordered meals also add their date to
                                        // liCancelledDates.
                                        foreach (LunchUserSelectedMeal meal in olderMenues)
                                        {
                                            if (meal.Status == LunchUserSelectedMeal.LunchStatus.Ordered)
                                                liCancelledDates.Add(meal.Date.ToShortDateString());

                                            // Matches the meal back to the place and interval
                                            // loaded above by id.
                                            Place lp = lpl.FirstOrDefault(lp => lp.Id == meal.PlaceId);
                                            Interval li = lil.FirstOrDefault(li => li.Id == meal.IntervalId);

                                            LunchChangesRepository.ChangeUserLunch(meal.Date, lp, li, 0, new List<int>{checkUser.Id});
                                        }
                                    }


                                }

                                // Commit is reached only after every check passed; response keeps
                                // its initial status in that case.
                                transaction.Commit();
                            }
                        }
                    }
                }
            }
            return response;
        }


        /// <summary>
        /// Removes the statistic from one record on startDate. A day master is reset to the default
        /// statistic for its place and day; an event record, the secondary statistic, is deleted.
        /// Unlike ChangeStat, rights are checked before the global lock and there is neither a
        /// mandatory-reason check nor the checkUserEditableStatistics path.
        /// </summary>
        public TAEventsEditorResponse DeleteStat(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();

            // checkRights is called without its last argument here, while ChangeStat passes true.
            if (checkLicenseAndSession(ref response) && checkRights(ref response, AdminRight.ActionsEnum.write, request.startDate, request.ForUserId))
            {
                using (LockManager.Locker.WriteLock())
                {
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

                    using (checkUser.Locker.ObjectWriteLock())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            TAWorktimesNavigator navigator = new TAWorktimesNavigator(request.ForUserId, request.startDate, request.startDate);
                            Worktime worktime = navigator.GetById(request.WorktimeId);
                            if (worktime == null)
                            {
                                response.Status = TaEventsEditorServiceErrorCodes.UpdateIntervalsNotFound;
                                response.Message = "Interval with id=" + request.WorktimeId + " was not found on " + request.startDate;
                                return response;
                            }

                            // The month lock is tested after the record lookup, already inside the
                            // transaction.
                            if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(checkUser.Id, request.startDate))
                            {
                                response.Status = TaEventsEditorServiceErrorCodes.EditMonthLocked;
                                response.Message = "csm_editing_already_locked";
                                response.Translated = false;
                                return response;
                            }

                            Log("TAEventsEditorService.DeleteStat: UserId=" + request.ForUserId + ", WorktimeId=" + request.WorktimeId + ", StartDate=" + request.startDate);

                            // Record types other than Day and Event pass the switch unchanged, and
                            // the status, sum and saldo recalculation below still runs and
                            // commits.
                            switch (worktime.master)
                            {
                                case WorktimesRecordType.Day:
                                    Statistic statistic = navigator.GetDefaultStatistic(worktime.EventInPlaceId, worktime.startDay);
                                    worktime.datasource = WorktimesDataSource.WebInterface;
                                    worktime.StatId = statistic.Id;
                                    worktime.StatChanged = true;
                                    // The hand time returns to the record's work obligation only
                                    // when isAskHoursDefaultWO is set on the default statistic;
                                    // otherwise it is 0.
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
                                    // Deleting the event record alone leaves the day master as it
                                    // was; setting IntervalsChanged on it and saving it records
                                    // the change on the day before the recalculation.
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
                            // User status is recomputed before sums, the same order as in
                            // ChangeStat.
                            navigator.RecomputeUserStatus(request.startDate.Date, now);

                            // recalculate sums for changed interval
                            TAUtils.RecalculateSum(checkUser.Id, request.startDate.Date, request.startDate.Date, sessionData.CheckMonthLocking, false, navigator);

                            //check saldo recalculation
                            TAUtils.SetNewSaldoToToday(request.ForUserId, request.startDate.Year, request.startDate.Month, sessionData.CheckMonthLocking, now, navigator);

                            transaction.Commit();
                        }
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Deletes one worktime record on startDate. A day master can go only when the day holds no
        /// Interval records, and it is then reinitialized to its default state rather than removed.
        /// Any other record is deleted and its day master flagged IntervalsChanged. The change
        /// trace lists the difference between a snapshot taken before the change and the result.
        /// </summary>
        public TAEventsEditorResponse DeleteWorktimeInterval(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();

            if (checkLicenseAndSession(ref response))
            {
                if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
                {
                    response.SetMessage(TaEventsEditorServiceErrorCodes.UpdateMandatoryReason, TaErrorMessageCodes.MissingMandatoryChangeReason);
                    return response;
                }

                using (LockManager.Locker.WriteLock())
                {
                    if (checkUserEditableStatistics(request) || checkRights(ref response, AdminRight.ActionsEnum.write, request.startDate, request.ForUserId))
                    {
                        // The id of zero or below and the not-found case are tested separately,
                        // both with UnknownUserId; the lookup is Get, where ChangeStat uses
                        // GetIfSet.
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

                        using (user.Locker.ObjectWriteLock())
                        {
                            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                            {
                                TAWorktimesNavigator navigator = new TAWorktimesNavigator(user.Id, request.startDate, request.startDate);
                                Worktime worktime = navigator.GetById(request.WorktimeId);
                                if (worktime == null)
                                {
                                    response.Status = TaEventsEditorServiceErrorCodes.UpdateIntervalsNotFound;
                                    response.Message = "Interval with id=" + request.WorktimeId + " was not found on " + request.startDate;
                                    return response;
                                }

                                // A copy taken before anything changes, so PrepareWorktimeDiff can
                                // compare old against new.
                                Worktime oldIntervalData = GetWorktimeChangeData(worktime);

                                Log("TAEventsEditorService.DeleteWorktimeInterval: UserId=" + request.ForUserId + ", WorktimeId=" + request.WorktimeId + ", StartDate=" + request.startDate);

                                // A locked month returns after the snapshot and log line but
                                // before anything is written.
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
                                traceInfo.ChangeAction = TaChangeActions.DeleteIntervalOrDay;

                                if (worktime.master == WorktimesRecordType.Day)
                                {
                                    // ClientMessage is created before AddMessagePart is used, as
                                    // everywhere in this file.
                                    response.ClientMessage = new List<MessageToTranslate>();

                                    // Only records of type Interval block the deletion; a day
                                    // holding only an event record can still be reset.
                                    List<Worktime> intervals = navigator.GetWorktimes(worktime.startDay, WorktimesRecordType.Interval);
                                    if (intervals.Count > 0)
                                    {
                                        response.Status = TaEventsEditorServiceErrorCodes.DayNotEmpty;
                                        response.Message = "You must delete intervals before deleting day";
                                        response.AddMessagePart(new MessageToTranslate("blk_you_must_delete_intervals_before_deleting_day", false));
                                        return response;
                                    }

                                    description = "Delete day master interval, date: " + worktime.startDay.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern);

                                    // Must initialize to reset all previously set event and intervals, in other words to create day master at default status
                                    navigator.InitializeRecord(worktime, worktime.startDay, WorktimesRecordType.Day);
                                    // The reinitialized day master is flagged IntervalsChanged and
                                    // saved, not deleted, so the day keeps a master record.
                                    worktime.IntervalsChanged = true;
                                    navigator.Save(worktime);
                                    
                                    //Saldo status should be reseted to expected, until next first worktime check during todays realtime check
                                    if (request.startDate.Date == now.Date)
                                    {
                                        // Runs only when startDate falls on today's date; deleting
                                        // an earlier day leaves TAUserStatus alone.
                                        TAUserStatus status = TAUserStatusRepository.GetForUser(worktime.UserId, false);
                                        TAUserStatusRepository.InitUserDayStatus(status);
                                        TAUserStatusRepository.Save(status);
                                    }

                                    // The diff is taken against the reinitialized record here,
                                    // while the other branch diffs against null so the record
                                    // shows as removed.
                                    traceInfo.Details.AddRange(PrepareWorktimeDiff(oldIntervalData, worktime));
                                }
                                else
                                {
                                    description = "Delete interval, date: " + worktime.startDay.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern);
                                    navigator.Delete(worktime);

                                    Worktime dayInterval = navigator.GetDayInterval(worktime.startDay);
                                    dayInterval.IntervalsChanged = true;
                                    navigator.Save(dayInterval);

                                    traceInfo.Details.AddRange(PrepareWorktimeDiff(oldIntervalData, null));
                                }

                                SaveTraceMessage(ServiceIds.TaTransactionDeleteInterval
                                                 , TraceAction.Delete
                                                 , typeof(User)
                                                 , request.ForUserId
                                                 , description
                                                 , ServiceTraceTypes.WebTrace
                                                 , request.startDate
                                                 , request.startDate);

                                // Sums are recalculated before the user status here, the reverse
                                // of ChangeStat and DeleteStat.
                                TAUtils.RecalculateSum(user.Id, request.startDate.Date, request.startDate.Date, sessionData.CheckMonthLocking, false, navigator);

                                // get last check from database, due to realtime check isn't definitive
                                navigator.RecomputeUserStatus(request.startDate.Date, now);

                                //check saldo recalculation
                                TAUtils.SetNewSaldoToToday(request.ForUserId, request.startDate.Year, request.startDate.Month, sessionData.CheckMonthLocking, now, navigator);

                                // The change trace is written just before Commit, so nothing is
                                // traced when an earlier step throws.
                                TaTraceRerpository.Add(traceInfo);
                                transaction.Commit();
                            }
                        }
                    }
                }
            }
            return response;
        }
        /// <summary>
        /// Recomputes one user's day from its events through TAUtils.Recompute under the global
        /// lock, the user lock and a transaction, and returns the one recompute result. The
        /// mandatory-reason check comes before the license check here and uses status -52 with a
        /// translation key.
        /// </summary>
        public TAEventsEditorResponse RecalculateDayEvents(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();

            if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
            {
                response.SetMessage(-52, "ta_missing_mandatory_change_reason", false);
                return response;
            }

            if (!checkLicenseAndSession(ref response))
            {
                return response;
            }

            // The last checkRights argument is the negation of deleteManual, so a request that
            // deletes manual entries is checked with false.
            if (!checkRights(ref response, ActionsEnum.Edit, request.startDate, request.ForUserId, !request.deleteManual))
            {
                return response;
            }

            using (LockManager.Locker.WriteLock())
            {
                var forUser = FentevoObjectCollection<User>.GetIfSet(request.ForUserId);
                if (forUser == null)
                {
                    response.Status = (int)ResponseStatusType.Err;
                    response.Message = "Unkonwn userId: " + request.ForUserId;
                    return response;
                }
                // The month lock is tested for startDate before the user's object lock is taken.
                if (this.sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(request.ForUserId, request.startDate))
                {
                    response.Status = (int)ResponseStatusType.TA_EditingAlreadyLocked;
                    response.Message = "csm_editing_already_locked";
                    response.Translated = false;
                    return response;
                }

                Log("TAEventsEditorService.RecalculateDayEvents: UserId=" + request.ForUserId + ", StartDate=" + request.startDate);

                using (forUser.Locker.ObjectWriteLock())
                {
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        // The change trace is added before the recompute, inside the same
                        // transaction.
                        var changeInfo = FillBasicChangeInfo(request, forUser);
                        TaTraceRerpository.Add(changeInfo);

                        // The navigator spans only startDate; its last argument is true when any
                        // manual flag is set, e.g. skipManual false, overwriteManual true,
                        // deleteManual false gives true.
                        RecomputeInputInfo recomputeInfo = new RecomputeInputInfo
                        {
                            CallerSessionData = this.sessionData,
                            UserId = request.ForUserId,
                            StartDay = request.startDate,
                            EndDay = request.startDate,
                            SkipManual = request.skipManual,
                            OverwriteManual = request.overwriteManual,
                            DeleteManual = request.deleteManual,
                            CheckMonthLocking = this.sessionData.CheckMonthLocking,
                            WorktimesNavigator = new TAWorktimesNavigator(request.ForUserId, request.startDate, request.startDate, true, request.skipManual || request.overwriteManual || request.deleteManual)
                        };
                        TAUtils.Recompute(recomputeInfo);

                        string traceMessage = TranslationManager.Translate("am_stat_recalculate_events", CodeksConfigManager.codeksDefaultLanguage) + " for: " + request.startDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " skip manual: " + request.skipManual + " delete manual: " + request.deleteManual;
                        SaveTraceMessage(ServiceIds.TATauserstatsRecalculatedayevents, TraceAction.Done, typeof(User),
                            request.ForUserId, traceMessage, ServiceTraceTypes.Normal, request.startDate, request.startDate);

                        transaction.Commit();

                        // The result is read from recomputeInfo after Commit; the list always has
                        // exactly one entry.
                        response.RecomputeResults = new()
                        {
                            recomputeInfo.ToRecomputeResult()
                        };
                    }

                    return response;
                }
            }
        }

        /// <summary>
        /// Recomputes DateFrom to DateTo for every id in UserIds in parallel, at most
        /// MaxParallelThreads at a time, each user under its own object lock and transaction, and
        /// all of it inside one global write lock. Users with a locked month are skipped and named
        /// in ClientMessage, unknown ids set an error status, and the rest are recomputed and
        /// returned in RecomputeResults.
        /// </summary>
        public TAEventsEditorResponse RecalculatePeriodEvents(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();
            if (!checkLicenseAndSession(ref response))
            {
                return response;
            }

            // Rights are checked for DateFrom and the whole UserIds list; a refusal ends the call
            // before any user is touched.
            if (!checkRights(ref response, ActionsEnum.Edit, request.DateFrom, request.UserIds, !request.deleteManual))
            {
                return response;
            }

            // Here the mandatory reason comes after the rights check, and UserAttendanceData is
            // cleared on that failure.
            if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
            {
                response.SetMessage(-52, "ta_missing_mandatory_change_reason", false);
                response.UserAttendanceData = null;
                return response;
            }

            Log("TAEventsEditorService.RecalculatePeriodEvents: UserIds=(" + string.Join(", ", request.UserIds) + "), DateFrom=" + request.DateFrom + ", DateTo=" + request.DateTo);

            using (LockManager.Locker.WriteLock())
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                string traceMessage = TranslationManager.Translate("takit_recalculate_period", CodeksConfigManager.codeksDefaultLanguage) + " From: "
                    + request.DateFrom.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " to: " + request.DateTo.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " skip manual: " + request.skipManual +
                    " delete manual: " + request.deleteManual;

                // A ConcurrentBag because results are added from several threads at once; their
                // order in the response need not follow UserIds.
                ConcurrentBag<RecomputeInputInfo> bagOfResults = new();
                OperationParallelData operationData = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);
                // A return inside the body ends only that user's iteration; the loop carries on
                // with the others.
                Parallel.ForEach<int>(request.UserIds, operationData.parallelOptions, userId =>
                {
                    RecomputeInputInfo info = new RecomputeInputInfo
                    {
                        CallerSessionData = this.sessionData,
                        UserId = userId,
                        StartDay = request.DateFrom,
                        EndDay = request.DateTo,
                        SkipManual = request.skipManual,
                        OverwriteManual = request.overwriteManual,
                        DeleteManual = request.deleteManual,
                        CheckMonthLocking = this.sessionData.CheckMonthLocking
                    };

                    // An unknown id overwrites response.Status and Message; with several unknown
                    // ids the message names whichever ran last.
                    var forUser = FentevoObjectCollection<User>.GetIfSet(userId);
                    if (forUser == null)
                    {
                        response.Status = (int)ResponseStatusType.Err;
                        response.Message = "Unkonwn userId: " + userId;
                        return;
                    }

                    using (forUser.Locker.ObjectWriteLock())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            // The lock test uses DateFrom only; a locked user leaves the
                            // transaction without Recompute or Commit.
                            if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(userId, request.DateFrom))
                            {
                                // response is shared by all iterations, so the list is built under
                                // lock(response): the first locked user sets
                                // TA_EditingAlreadyLocked and adds the header line, and each user
                                // after it only appends a name. Two locked users give the header
                                // followed by both names, each ending in a newline.
                                lock (response)
                                {
                                    if (response.ClientMessage == null)
                                    {
                                        response.Status = (int)ResponseStatusType.TA_EditingAlreadyLocked;
                                        response.ClientMessage = new List<MessageToTranslate>();
                                        response.AddMessagePart(new MessageToTranslate("Period locked for users:" + Environment.NewLine));
                                    }
                                    response.AddMessagePart(new MessageToTranslate(forUser.LastAndFirstName + Environment.NewLine));
                                }
                                return;
                            }

                            // The navigator is created per user over the whole period, only after
                            // the lock test passed.
                            info.WorktimesNavigator = new TAWorktimesNavigator(userId, request.DateFrom, request.DateTo, true, request.skipManual || request.overwriteManual || request.deleteManual);

                            // The change trace carries the whole period as its DateFrom and
                            // DateTo.
                            var changeInfo = FillBasicChangeInfo(request, forUser);
                            changeInfo.DateFrom = request.DateFrom;
                            changeInfo.DateTo = request.DateTo;

                            TAUtils.Recompute(info);

                            // Each user gets a LongTerm trace of the period; a single Normal
                            // summary follows once all users are done.
                            SaveTraceMessage(ServiceIds.TATauserstatsRecalculateperiodevents, TraceAction.Done, typeof(User),
                                userId, traceMessage, ServiceTraceTypes.LongTerm, request.DateFrom, request.DateTo);

                            bagOfResults.Add(info);

                            TaTraceRerpository.Add(changeInfo);

                            transaction.Commit();
                        }
                    }
                });

                stopwatch.Stop();
                Log("RecalculatePeriodEvents data took " + stopwatch.ElapsedMilliseconds + " ms");

                // Only users that reached Recompute appear in RecomputeResults.
                response.RecomputeResults = bagOfResults.Select(g => g.ToRecomputeResult()).ToList();

                // The summary trace is written for request.ForUserId, not for each id in UserIds.
                this.SaveTraceMessage(ServiceIds.TATauserstatsRecalculateperiodevents, TraceAction.Done, typeof(User), request.ForUserId, traceMessage, ServiceTraceTypes.Normal, request.DateFrom, request.DateTo);
            }

            return response;
        }

        /// <summary>
        /// The overload for the XML request: it is converted with ToEventAddFENVIRORequest and
        /// handled by the HardwareEventRequest overload below.
        /// </summary>
        public async Task<TAEventsEditorResponse> AddHardwareEvent(TAEventsEditorUpdateHardwareEventRequest request)
        {
            return await this.AddHardwareEvent(request.ToEventAddFENVIRORequest());
        }

        /// <summary>
        /// For the year of DateFrom and each user in UserIds, in parallel, resets every yearly
        /// leave period through ResetPeriod. It recalculates daily sums over any span by which a
        /// period's end moved, then sets the new year's leave and saldo and writes both traces.
        /// Users are loaded from UsersRepository rather than the object collection.
        /// </summary>
        public TAEventsEditorResponse RecalculateYearTransfer(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();
            using (LockManager.Locker.WriteLock())
            {
                Log("TAEventsEditorService.RecalculateYearTransfer: UserIds=(" + string.Join(", ", request.UserIds) + "), Year=" + request.DateFrom.Year);

                // One timestamp shared by every user and period of this run.
                DateTime now = DateTime.Now;
                OperationParallelData operationData = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);
                Parallel.ForEach<int>(request.UserIds, operationData.parallelOptions, userId =>
                {
                    // An unknown user overwrites the shared Status and Message and is skipped, as
                    // in RecalculatePeriodEvents.
                    var forUser = UsersRepository.GetUser(userId);
                    if (forUser == null)
                    {
                        response.Status = (int)ResponseStatusType.Err;
                        response.Message = "Unkonwn userId: " + userId;
                        return;
                    }

                    using (forUser.Locker.ObjectWriteLock())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            List<TADailySumPeriod> yearlyLeavePeriods = TADailySumRepository.GetYearlyLeavePeriods(forUser.Id, request.DateFrom.Year);
                            foreach (var period in yearlyLeavePeriods)
                            {
                                TADailySumSetting setting = TADailySumRepository.GetSetting(period.TADailySumSettingId);
                                // Periods whose setting can't be found are skipped without an
                                // error.
                                if (setting == null)
                                {
                                    continue;
                                }

                                // The old end date is kept to see whether ResetPeriod moved it.
                                DateTime oldDateTo = period.DateTo;
                                TADailySumRepository.ResetPeriod(forUser, setting, period, now);

                                // Only a moved end date triggers a daily-sum recalculation, over
                                // the span between the earlier and the later of the two dates as
                                // MinOrDefault and MaxOrDefault pick them: an end moved from
                                // 31.03. to 30.06. recalculates 31.03. through 30.06.
                                if (oldDateTo != period.DateTo)
                                {
                                    DateTime start = DateTimeUtils.MinOrDefault(oldDateTo, period.DateTo);
                                    DateTime end = DateTimeUtils.MaxOrDefault(oldDateTo, period.DateTo);
                                    TAUtils.RecalculateDailySums(forUser, start, end, now, setting.Id);
                                }
                            }

                            var changeInfo = FillBasicChangeInfo(request, forUser);
                            changeInfo.DateFrom = request.DateFrom;
                            changeInfo.DateTo = request.DateTo;
                            changeInfo.ChangeAction = TaChangeActions.YearTransfer;

                            // Leave and saldo for the year are set after all of the user's periods
                            // were reset, in the same transaction.
                            TAUtils.SetNewYearLeaveAndSaldo(forUser, request.DateFrom.Year, false, false, now);
                            this.SaveTraceMessage(ServiceIds.TATauserstatsTayeartransfer, TraceAction.Done, typeof(User), forUser.Id, "Recalculate transfer for year: " + request.DateFrom.Year);
                            TaTraceRerpository.Add(changeInfo);

                            transaction.Commit();
                        }
                    }
                });
            }
            return response;
        }

        /// <summary>
        /// For every day from DateFrom to DateTo of ForUserId, sets the hand drive, lunch and
        /// second-lunch counts on the day master and applies the requested daily-sum balance
        /// records. It then saves everything and recalculates sums when any daily sum changed.
        /// Saving happens only after the whole range passed validation, so an invalid TADailySums
        /// item returns before anything is written.
        /// </summary>
        public TAEventsEditorResponse SetHandLunchDrive(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();
            if (!checkLicenseAndSession(ref response))
            {
                return response;
            }

            // Rights are checked against startDate while the month lock below uses DateFrom.
            if (!checkRights(ref response, ActionsEnum.Edit, request.startDate, request.ForUserId))
            {
                return response;
            }

            // The month lock is tested before the global lock is taken.
            if (this.sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(request.ForUserId, request.DateFrom))
            {
                response.Message = "csm_editing_already_locked";
                response.Translated = false;
                response.Status = (int)ResponseStatusType.TA_EditingAlreadyLocked;
                return response;
            }

            // The mandatory reason comes after the month lock here; UserAttendanceData is cleared
            // on that failure.
            if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
            {
                response.SetMessage(-52, "ta_missing_mandatory_change_reason", false);
                response.UserAttendanceData = null;
                return response;
            }

            Log("TAEventsEditorService.SetHandLunchDrive: UserId=" + request.ForUserId + ", StartDate=" + request.startDate);

            using (LockManager.Locker.WriteLock())
            {
                User forUser = UsersRepository.GetUser(request.ForUserId);
                if (forUser == null)
                {
                    response.Status = (int)ResponseStatusType.Err;
                    response.Message = "Unkonwn userId: " + request.ForUserId;
                    return response;
                }
                using (forUser.Locker.ObjectWriteLock())
                {
                    // One navigator for the whole range supplies each day's master record and
                    // daily sums.
                    TAWorktimesNavigator navigator = new TAWorktimesNavigator(request.ForUserId, request.DateFrom, request.DateTo);
                    List<Worktime> update = new List<Worktime>();

                    List<TADailySum> saveSums = new List<TADailySum>();
                    List<TADailySum> deleteSums = new List<TADailySum>();

                    var changeInfo = FillBasicChangeInfo(request, forUser);
                    changeInfo.ChangeAction = TaChangeActions.HandDrive;

                    // Both ends are included: DateFrom on the 1st and DateTo on the 3rd give three
                    // days.
                    for (DateTime date = request.DateFrom; date <= request.DateTo; date = date.AddDays(1))
                    {
                        Worktime worktime = navigator.GetDayInterval(date);

                        // Each filter applies only when its flag is set: days without work
                        // obligation, days carrying the weekend statistic, days carrying the
                        // holiday statistic. A skipped day gets neither counts nor daily sums.
                        if ((request.onlyIfWorkObligation && navigator.GetWorkObligation(worktime.EventInPlaceId, date) == 0) || (request.onlyIfNotWeekend && worktime.StatId == TASettings.StatisticWeekend.Id) || (request.onlyIfNotHoliday && worktime.StatId == TASettings.StatisticHoliday.Id))
                        {
                            continue;
                        }

                        // Each flag is copied as sent, and a cleared flag also zeroes its count,
                        // so isHandDriveCount false with HandDriveCount 2 stores 0; only set flags
                        // add a trace detail.
                        worktime.isHandDriveCount = request.isHandDriveCount;
                        if (request.isHandDriveCount)
                        {
                            worktime.HandDriveCount = request.HandDriveCount;
                            changeInfo.Details.Add(new TaChangeInfoDetail
                            {
                                ChangedProperty = TaChangeProperties.HandDriveCount,
                                OldValue = null,
                                NewValue = request.HandDriveCount.ToString()
                            });
                        }
                        else
                        {
                            worktime.HandDriveCount = 0;
                        }

                        worktime.isHandLunchCount = request.isHandLunchCount;
                        if (request.isHandLunchCount)
                        {
                            worktime.HandLunchCount = request.HandLunchCount;
                            changeInfo.Details.Add(new TaChangeInfoDetail
                            {
                                ChangedProperty = TaChangeProperties.HandLunchCount,
                                OldValue = null,
                                NewValue = request.HandLunchCount.ToString()
                            });
                        }
                        else
                        {
                            worktime.HandLunchCount = 0;
                        }

                        worktime.isHandLunch2Count = request.isHandLunch2Count;
                        if (request.isHandLunch2Count)
                        {
                            worktime.HandLunch2Count = request.HandLunch2Count;
                            changeInfo.Details.Add(new TaChangeInfoDetail
                            {
                                ChangedProperty = TaChangeProperties.HandLunch2Count,
                                OldValue = null,
                                NewValue = request.HandLunch2Count.ToString()
                            });
                        }
                        else
                        {
                            worktime.HandLunch2Count = 0;
                        }

                        update.Add(worktime);

                        // The daily-sum items are validated and applied for every day in the
                        // range, so three days with two items make six GetOrCreateDailySum calls.
                        foreach (var item in request.TADailySums)
                        {
                            var dailySumSetting = TADailySumRepository.GetSetting(item.TADailySumSettingId);
                            if (dailySumSetting == null)
                            {
                                // -6 reports the item's position in TADailySums; the same code
                                // serves an unknown setting, a type that is not a balance, an
                                // unknown period and a period of another setting.
                                response.SetMessageArgumentOutOfRange(-6, "TADailySums", request.TADailySums.IndexOf(item));
                                return response;
                            }

                            // Only settings of type IsPropertyBalance or IsCountBalance can be set
                            // by hand.
                            switch (dailySumSetting.SumType)
                            {
                                case TADailySumType.IsPropertyBalance:
                                case TADailySumType.IsCountBalance:
                                    break;
                                default:
                                    response.SetMessageArgumentOutOfRange(-6, "TADailySums", request.TADailySums.IndexOf(item));
                                    return response;
                            }

                            var dailySumPeriod = TADailySumRepository.GetPeriod(item.TADailySumPeriodId);
                            if (dailySumPeriod == null)
                            {
                                response.SetMessageArgumentOutOfRange(-6, "TADailySums", request.TADailySums.IndexOf(item));
                                return response;
                            }
                            if (dailySumPeriod.TADailySumSettingId != dailySumSetting.Id)
                            {
                                response.SetMessageArgumentOutOfRange(-6, "TADailySums", request.TADailySums.IndexOf(item));
                                return response;
                            }

                            // Gets the day's stored sum for this setting and period, or a new one.
                            TADailySum ds = navigator.GetOrCreateDailySum(dailySumSetting.Id, dailySumPeriod.Id, date);
                            switch (item.RecordType)
                            {
                                case TADailySumRecordType.ChangeBalance:
                                    {
                                        changeInfo.Details.Add(new TaChangeInfoDetail
                                        {
                                            ChangedProperty = TaChangeProperties.DailySum,
                                            OldValue = TranslationManager.Translate("ta_count", CodeksConfigManager.codeksDefaultLanguage) + ": " + ds.ClosingCount + ",  " + TranslationManager.Translate("ta_sum", CodeksConfigManager.codeksDefaultLanguage) + ": " + DateTimeUtils.FormatTime(ds.ClosingMinutes),
                                            NewValue = TranslationManager.Translate("ta_count", CodeksConfigManager.codeksDefaultLanguage) + ": " + item.ClosingCount + ",  " + TranslationManager.Translate("ta_sum", CodeksConfigManager.codeksDefaultLanguage) + ": " + DateTimeUtils.FormatTime(item.ClosingMinutes)
                                        });

                                        // On the user's TA start date or the period's first day
                                        // the value becomes an initial balance in InitialCount and
                                        // InitialMinutes; on any other day it changes the closing
                                        // balance. The trace shows the old closing values against
                                        // the requested ones either way.
                                        if (ds.startDay == forUser.TAStartDate || ds.startDay == dailySumPeriod.DateFrom)
                                        {
                                            ds.RecordType = TADailySumRecordType.InitialBalance;
                                            ds.InitialCount = item.ClosingCount;
                                            ds.InitialMinutes = item.ClosingMinutes;
                                        }
                                        else
                                        {
                                            ds.RecordType = TADailySumRecordType.ChangeBalance;
                                            ds.ClosingCount = item.ClosingCount;
                                            ds.ClosingMinutes = item.ClosingMinutes;
                                        }
                                        saveSums.Add(ds);
                                        break;
                                    }
                                default:
                                    {
                                        // Any other record type in the request removes an existing
                                        // ChangeBalance record for that day; a sum not stored yet
                                        // (Id 0) or of another type is left as it is.
                                        if (ds.Id != 0 && ds.RecordType == TADailySumRecordType.ChangeBalance)
                                        {
                                            deleteSums.Add(ds);
                                        }
                                        break;
                                    }
                            }
                        }
                    }

                    // Writes are deferred until here, after every day and item passed validation.
                    foreach (Worktime worktime in update)
                    {
                        navigator.Save(worktime);
                    }

                    foreach (TADailySum sum in saveSums)
                    {
                        navigator.SaveDailySum(sum);
                    }

                    foreach (TADailySum sum in deleteSums)
                    {
                        navigator.DeleteDailySum(sum);
                    }

                    // Sums are recalculated over the whole range only when a daily sum was saved
                    // or deleted, with month locking passed as true whatever the session says.
                    if ((saveSums.Count > 0) || (deleteSums.Count > 0))
                    {
                        TAUtils.RecalculateSum(request.ForUserId, request.DateFrom, request.DateTo, true, false, navigator);
                    }
                    TaTraceRerpository.Add(changeInfo);

                    this.SaveTraceMessage(ServiceIds.TATauserstatsSethandlunchdrive, TraceAction.Done, typeof(User), request.ForUserId, "", ServiceTraceTypes.Normal, request.DateFrom, request.DateTo);
                }
            }
            return response;
        }
    /// <summary>
    /// Records that ForUserId's worktimes are approved, either for the month of DateFrom or up to
    /// DateTo, as WorktimeApprovalType selects. Admin sessions need the T&amp;A edit right on that
    /// user. User sessions may approve their own data only with ApproveOwnTA, and someone else's
    /// only with TAUSERSTATS edit on that user's department. Any other session type gets -1.
    /// </summary>
    public TAEventsEditorResponse ApproveWorktime(TAEventsEditorRequest request)
    {
      TAEventsEditorResponse response = new TAEventsEditorResponse ();

      if (!checkLicenseAndSession (ref response)) {
        return response;
      }

      var userToBeApproved = Fentevo.Application.Repositories.UsersRepository.GetUser (request.ForUserId);

      // The right check depends on the kind of session: admin or user.
      switch (CurrentSessionType) {
        case Fentevo.FentevoLib.Definitions.SessionTypes.SESSIONTYPE_ADMIN:
          if (!sessionData.HasTimeAttendanceRight (userToBeApproved, Fentevo.Domain.AdminRight.ActionsEnum.ACTION_EDIT, false, false)) {
            response.ClientMessage = new List<MessageToTranslate> ();
            response.AddMessagePart (new MessageToTranslate ("csm_administrator"));
            response.AddMessagePart (new MessageToTranslate (sessionData.Admin.LastAndFirstname, true));
            response.AddMessagePart (new MessageToTranslate ("csm_do_not_have_right_to_edit_events"));
            response.AddMessagePart (new MessageToTranslate (userToBeApproved.LastAndFirstName, true));
            response.Status = -8;
            return response; // Nema pravo na promjenu podatka
          }
          break;

        case Fentevo.FentevoLib.Definitions.SessionTypes.SESSIONTYPE_USER:
          bool userEditsHimself = IsSessionUser (userToBeApproved.Id);
          // && binds tighter than ||, so this refuses either a user approving themselves without
          // ApproveOwnTA or a user approving another without the department right.
          if (userEditsHimself && !userToBeApproved.ApproveOwnTA ||
              !userEditsHimself && !HasRight (Fentevo.Domain.AdminRight.ObjectTypeEnum.TAUSERSTATS,
                    Fentevo.Domain.AdminRight.ActionsEnum.ACTION_EDIT, userToBeApproved.DepartmentId.ToString ())) {
            response.ClientMessage = new List<MessageToTranslate> ();
            response.AddMessagePart (new MessageToTranslate ("mm_user"));
            response.AddMessagePart (new MessageToTranslate (sessionData.User.LastAndFirstName, true));
            response.AddMessagePart (new MessageToTranslate ("csm_do_not_have_right_to_edit_events"));
            response.AddMessagePart (new MessageToTranslate (userToBeApproved.LastAndFirstName, true));
            response.Status = -8;
            return response; // Nema pravo na promjenu podatka
          }
          break;
        default:
          response.Message = "Invalid session";
          response.Status = -1;  // SessionType nije registrirani tip!
          return response;
      }

      using (Fentevo.Application.Managers.LockManager.Locker.WriteLock()) {
        using (userToBeApproved.Locker.ObjectWriteLock()) {

          using (var transaction = DBManager.dbHelper.BeginTransaction()) {

            // By months: the month of DateFrom is stamped with the approver in ApprovedByAdminId
            // or ApprovedByUserId and the current time.
            if (Fentevo.Application.Repositories.TA.TASettings.WorktimeApprovalType == Fentevo.FentevoLib.Definitions.PeriodModes.ByMonths) {
              var saldo = Fentevo.Application.Repositories.TA.UserSaldoRepository.GetUserSaldoForMonth (request.ForUserId,request.DateFrom.Year, request.DateFrom.Month);
              if (CurrentSessionType == FentevoLib.Definitions.SessionTypes.SESSIONTYPE_ADMIN) {
                saldo.ApprovedByAdminId = sessionData.Admin.Id;
              } else {
                saldo.ApprovedByUserId = sessionData.User.Id;
              }
              saldo.ApprovalDate = DateTime.Now;
              Fentevo.Application.Repositories.TA.UserSaldoRepository.Update (saldo);

            } else {
              // Po periodima
              var userSaldo = Fentevo.Application.Repositories.TA.UserSaldoRepository.GetUserSaldoForMonth (request.ForUserId, request.DateTo.Year, request.DateTo.Month);

              // e.g. ApprovalDate 31.05. with DateTo 15.05. returns -37 and changes nothing, while
              // DateTo 30.06. goes on to set the new lock date.
              if (userSaldo.ApprovalDate >= request.DateTo) {
                // Ako je već priorvana veća datum nema potrebe za ažuriranjem
                response.Status = -37;
                response.Message = "csm_editing_already_locked";
                response.Translated = false;
                return response;
              }

              // Exactly one of the two ids is set for an admin or user session; the other stays 0.
              int adminId = 0;
              int userId = 0;
              switch (CurrentSessionType) {
                case Fentevo.FentevoLib.Definitions.SessionTypes.SESSIONTYPE_ADMIN:
                  adminId = sessionData.Admin.Id;
                  break;

                case Fentevo.FentevoLib.Definitions.SessionTypes.SESSIONTYPE_USER:
                  userId = sessionData.User.Id;
                  break;
              }
              Fentevo.Application.Repositories.TA.UserSaldoRepository.SetUserSaldoLockDate (request.ForUserId, request.DateTo, userId, adminId);
            }

            SaveTraceMessage (Fentevo.FentevoLib.Definitions.ServiceIds.ServiceTaStats_ApprovedWorktimes,
            Fentevo.FentevoLib.Definitions.TraceAction.ACTION_CHANGE,
            typeof (Fentevo.Domain.User),
            request.ForUserId,
            "Approved worktimes to date: "+ request.DateTo.ToString ("dd.MM.yyyy"),
            Fentevo.FentevoLib.Definitions.ServiceTraceTypes.TraceTypeInformation,
            request.DateTo);

            transaction.Commit ();

          }
        }
      }
      // Status 0 is set after the transaction was committed.
      response.Status = 0;
      return response;
    }

    /// <summary>
    /// Returns, from request.WorktimeId and in that order, the ids whose worktime exists and has
    /// hasConfirmedStatistic set; missing ids are dropped without an error.
    /// </summary>
    public TAEventsEditorResponse GetWorktimesWithConfirmedStatistic (TAEventsEditorRequest request)
    {
      var response = new TAEventsEditorResponse ();

      if (!checkLicenseAndSession (ref response)) {
        return response;
      }

      if (!checkRights (ref response, Fentevo.Domain.AdminRight.ActionsEnum.ACTION_VIEW,request.DateFrom, request.ForUserId)) {
        return response;
      }
      response.WorktimeId = new List<int> ();

      // Each id is read straight from WorktimesRepository, without a lock.
      foreach (int id in request.WorktimeId) {
        var wt = Fentevo.Application.Repositories.TA.WorktimesRepository.GetWorktime (id);
        if (wt != null) {
          if (wt.hasConfirmedStatistic) {
            response.WorktimeId.Add (id);
          }
        }
      }
      response.Status = 0;
      response.Message = "Success";
      return response;
    }

    /// <summary>
    /// Builds the confirmation form for the first id in WorktimeId: the stored record when one
    /// exists and is not cancelled, otherwise a record prefilled from the worktime. Runs under the
    /// global read lock and saves nothing.
    /// </summary>
    public TAEventsEditorResponse GetConfirmationData (TAEventsEditorRequest request)
    {
      var response = new TAEventsEditorResponse ();

      if (!checkLicenseAndSession (ref response)) {
        return response;
      }
      using (Fentevo.Application.Managers.LockManager.Locker.ReadLock ()) {
        Worktime worktime = Fentevo.Application.Repositories.TA.WorktimesRepository.GetWorktime (request.WorktimeId.FirstOrDefault ());
        // The worktime must belong to ForUserId; an empty WorktimeId list looks up id 0, since
        // FirstOrDefault on an empty int list gives 0.
        if (worktime == null || worktime.UserId != request.ForUserId) {
          response.Status = -1;
          response.Message = "Worktime does not exist";
          return response;
        }
        // Rights are checked only after the worktime was found to belong to the user.
        if (!checkRights (ref response, Fentevo.Domain.AdminRight.ActionsEnum.ACTION_VIEW, request.DateFrom, request.ForUserId)) {
          return response;
        }
        var statistic = Fentevo.Application.Repositories.StatisticsRepository.GetById (worktime.StatId);
        if (statistic == null || !statistic.isConfirmable) {
          response.Status = -1;
          response.Message = "Statistic doesn't need to be confirmed";
          return response;
        }

        var user = Fentevo.Application.Repositories.UsersRepository.GetUser (request.ForUserId);
        var shift = getShift (user.Id,worktime);

        response.ConfirmationData = Fentevo.Application.Repositories.TA.StatisticConfirmationDataRepository.GetByWorktimeId (worktime.Id);
        // A cancelled record keeps its identity but is refilled like a new one: date and sum from
        // the worktime, empty reason, zero travel cost and today's date as the order date.
        if (response.ConfirmationData == null || response.ConfirmationData.Status == StatisticConfirmationStatus.Cancelled) {
          if (response.ConfirmationData == null) {
            response.ConfirmationData = new StatisticConfirmationData ();
            response.ConfirmationData.WorktimeId = worktime.Id;
          }
          response.ConfirmationData.DateOfStatistic = worktime.startDay.Date;
          response.ConfirmationData.SumTime = worktime.sumtime;
          response.ConfirmationData.Reason = "";
          response.ConfirmationData.TravelCost = 0;
          response.ConfirmationData.DateOfOrder = DateTime.Today;
        }

        // The user and shift names are set from the current data for stored records too.
        response.ConfirmationData.UserName = user.LastAndFirstName;
        response.ConfirmationData.ShiftName = shift.Name;

      }
      response.Status = 0;
      response.Message = "Success";
      return response;
    }

    /// <summary>
    /// Confirms the statistic on the first worktime in WorktimeId: stores a Confirmed
    /// StatisticConfirmationData with the request's reason, travel cost and order date and the
    /// approver, and marks the worktime hasConfirmedStatistic. Only worktimes of ForUserId whose
    /// statistic isConfirmable qualify, and a record already present must be cancelled.
    /// </summary>
    public TAEventsEditorResponse ConfirmStatistic (TAEventsEditorRequest request)
    {
      var response = new TAEventsEditorResponse ();

      if (!checkLicenseAndSession (ref response)) {
        return response;
      }
      // The user is loaded before any lock, because its object lock is taken below.
      var user = Fentevo.Application.Repositories.UsersRepository.GetUser (request.ForUserId);

      using (Fentevo.Application.Managers.LockManager.Locker.WriteLock ()) {
        using (user.Locker.ObjectWriteLock ()) {
          using (var tr = DBManager.dbHelper.BeginTransaction ()) {

            // The repository lookup checks that the worktime belongs to the user before it is
            // loaded again through a navigator.
            Worktime worktime = Fentevo.Application.Repositories.TA.WorktimesRepository.GetWorktime (request.WorktimeId.FirstOrDefault ());
            if (worktime == null || worktime.UserId != user.Id) {
              response.Status = -1;
              response.Message = "Worktime does not exist";
              return response;
            }
            // Reloaded through a navigator for its startDay, so the hasConfirmedStatistic change
            // is saved through that navigator.
            var userFormat = new Fentevo.Application.TA.TAWorktimesNavigator (user.Id, worktime.startDay);
            worktime = userFormat.GetById (request.WorktimeId.FirstOrDefault ());
            if (worktime == null) {
              response.Status = -1;
              response.Message = "Worktime does not exist";
              return response;
            }
            if (!checkRights (ref response, Fentevo.Domain.AdminRight.ActionsEnum.ACTION_EDIT, worktime.startDay, request.ForUserId)) {
              return response;
            }

            var statistic = Fentevo.Application.Repositories.StatisticsRepository.GetById (worktime.StatId);
            if (statistic == null || !statistic.isConfirmable) {
              response.Status = -1;
              response.Message = "Statistic doesn't need to be confirmed";
              return response;
            }
            // Only a missing or cancelled confirmation can be confirmed; a cancelled record is
            // reused and overwritten.
            var data = Fentevo.Application.Repositories.TA.StatisticConfirmationDataRepository.GetByWorktimeId (worktime.Id);
            if (data == null) {
              data = new StatisticConfirmationData ();
            } else if (data.Status != StatisticConfirmationStatus.Cancelled) {
              response.Status = -1;
              response.Message = "Statistic is already confirmed";
              return response;
            }
            var shift = getShift (user.Id,worktime);

            data.UserId = user.Id;
            data.StatisticId = statistic.Id;
            data.WorktimeId = worktime.Id;
            data.ShiftId = shift.Id;
            data.ShiftName = shift.Name;
            data.DateOfStatistic = worktime.startDay;
            data.SumTime = worktime.sumtime;
            data.Reason = request.Reason;
            data.TravelCost = request.TravelCost;
            data.DateOfOrder = request.DateOfOrder;
            data.Status = StatisticConfirmationStatus.Confirmed;
            data.DateOfApproval = DateTime.Today;
            // ApprovedBy holds an admin id or a user id, and ApproverType records which kind of
            // session it came from.
            if (sessionData.SessionType == FentevoLib.Definitions.SessionTypes.SESSIONTYPE_ADMIN) {
              data.ApprovedBy = sessionData.Admin.Id;
            } else {
              data.ApprovedBy = sessionData.User.Id;
            }
            data.ApproverType = sessionData.SessionType;
            Fentevo.Application.Repositories.TA.StatisticConfirmationDataRepository.Save (data);
            response.ConfirmationData = data;

            // The flag that GetWorktimesWithConfirmedStatistic reports.
            worktime.hasConfirmedStatistic = true;
            userFormat.Save (worktime);

            tr.Commit ();
          }
        }
      }
      response.Status = 0;
      response.Message = "Success";
      return response;
    }

    /// <summary>
    /// Changes only Reason, TravelCost and DateOfOrder of the confirmation stored for the first id
    /// in WorktimeId, under the global lock and a transaction but without the user's object lock.
    /// Status and approver stay as they are.
    /// </summary>
    public TAEventsEditorResponse UpdateConfirmationData(TAEventsEditorRequest request) {
      var response = new TAEventsEditorResponse ();

      if (!checkLicenseAndSession (ref response)) {
        return response;
      }
      using (Fentevo.Application.Managers.LockManager.Locker.WriteLock ()) {
        using (var tr = DBManager.dbHelper.BeginTransaction ()) {
          
          // Looked up by worktime id; a record of another user counts as not found.
          StatisticConfirmationData data = Fentevo.Application.Repositories.TA.StatisticConfirmationDataRepository.GetByWorktimeId (request.WorktimeId.FirstOrDefault ());
          if (data == null || data.UserId != request.ForUserId) {
            response.Status = -1;
            response.Message = "Statistic confirmation data not found";
            return response;
          }
          if (!checkRights (ref response, Fentevo.Domain.AdminRight.ActionsEnum.ACTION_EDIT, data.DateOfStatistic, request.ForUserId)) {
            return response;
          }
          // Rights are checked against the confirmation's DateOfStatistic before these three
          // fields are overwritten.
          data.Reason = request.Reason;
          data.TravelCost = request.TravelCost;
          data.DateOfOrder = request.DateOfOrder;
          Fentevo.Application.Repositories.TA.StatisticConfirmationDataRepository.Save (data);
          tr.Commit ();
        }
      }
      return response;
    }
    /// <summary>
    /// Registers one T&amp;A event for a user. It resolves the user and checks the session's right
    /// for the event source, then, under the global lock, the user lock and a transaction, resolves
    /// place, card, timetable and event type and builds a HardwareEvent. Manual events are inserted
    /// and their day recomputed inside the transaction. Events of any other source are handed to
    /// HardwareManager after commit, and the call waits for their processing before returning a
    /// copy.
    /// </summary>
    public async Task<TAEventsEditorResponse> AddHardwareEvent(HardwareEventRequest request)
    {
        #region Check license and session

        var result = new TAEventsEditorResponse();
        if (!checkLicenseAndSession(ref result))
            return result;

        #endregion

        #region Load data

        // The user is taken by UserId, else by card number from UserToken, else the session's own
        // user.
        Domain.User user;
        if (request.UserId != 0)
            user = UsersRepository.GetUser(request.UserId);
        else if (!string.IsNullOrEmpty(request.UserToken))
            user = UsersRepository.FindByCardNumber(request.UserToken);
        else
            user = sessionData.User;

        if (user == null)
        {
            result.Message = "Failed, unknown user. Id=" + request.UserId + ", UserToken=" + request.UserToken;
            result.Status = -2;
            return result;
        }

        if (!user.IsTimeAttendance)
        {
            result.Message = "Failed, user " + user + " without time attendance.";
            result.Status = -47;
            return result;
        }

        // The event time is rounded to whole seconds, and one timestamp serves the whole call.
        var dt = DateTimeUtils.RoundTimeToSeconds(request.EventTime);
        var now = DateTime.Now;
        switch (CurrentSessionType)
        {
            // A WEB session may add only Manual and ManualIntegration events, and only with the
            // T&A edit right on the user; Undefined and AccessPluginAccept give -29, every other
            // source the refusal naming the session's admin.
            case SessionTypes.WEB:
                {
                    switch (request.EventSource)
                    {
                        case EventSource.Undefined:
                        case EventSource.AccessPluginAccept:
                            result.Message = "Failed, wrong event source. EventSource=" + request.EventSource;
                            result.Status = -29;
                            return result;

                        // A missing edit right jumps to the default refusal.
                        case EventSource.Manual:
                        case EventSource.ManualIntegration:
                            if (sessionData.HasTimeAttendanceRight(user, ActionsEnum.edit, false, false))
                            {
                                break;
                            }
                            goto default;

                        default:
                            result.ClientMessage = new List<MessageToTranslate>();
                            result.AddMessagePart(new MessageToTranslate("csm_administrator"));
                            result.AddMessagePart(new MessageToTranslate(sessionData.Admin.LastAndFirstname, isTranslated: true));
                            result.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events"));
                            result.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, isTranslated: true));
                            result.Status = -8;
                            return result;
                    }
                }
                break;

            // A WEB_CODEKS session accepts a wider set of sources, each with its own rule;
            // refusals name the session's user.
            case SessionTypes.WEB_CODEKS:
                {
                    switch (request.EventSource)
                    {
                        case EventSource.Undefined:
                        case EventSource.AccessPluginAccept:
                            result.Message = "Failed, wrong event source. EventSource=" + request.EventSource;
                            result.Status = -29;
                            return result;

                        // Web events take the server's time instead of the client's, then share
                        // the Mobile rule.
                        case EventSource.Web:
                            dt = DateTimeUtils.RoundTimeToSeconds(now);
                            goto case EventSource.Mobile;

                        case EventSource.Mobile:
                        case EventSource.MobileIntegrationOffline:
                            if (!sessionData.IsSessionUser(user.Id))
                            {
                                goto default;
                            }
                            break;

                        // Manual needs the edit right, MobileIntegration the developer right; for
                        // Mobile and MobileIntegrationOffline the session user may register only
                        // their own events.
                        case EventSource.Manual:
                            if (!sessionData.HasTimeAttendanceRight(user, ActionsEnum.edit, false, false))
                            {
                                goto default;
                            }
                            break;

                        case EventSource.MobileIntegration:
                            if (!sessionData.HasTimeAttendanceRight(user, ActionsEnum.developer, false, false))
                            {
                                goto default;
                            }
                            break;

                        default:
                            result.ClientMessage = new List<MessageToTranslate>();
                            result.AddMessagePart(new MessageToTranslate("mm_user"));
                            result.AddMessagePart(new MessageToTranslate(sessionData.User.LastAndFirstName, isTranslated: true));
                            result.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events"));
                            result.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, isTranslated: true));
                            result.Status = -8;
                            return result;
                    }
                }
                break;

            default:
                result.Message = "Invalid session";
                result.Status = -1;
                return result;
        }

        // The mandatory reason applies to Manual events only; ChangeInfo may be absent, which
        // counts as no reason.
        if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo?.Notes) && request.EventSource == EventSource.Manual)
        {
            result.SetMessage(-52, "ta_missing_mandatory_change_reason");
            return result;
        }

        #endregion

        #region Load hardware event details

        HardwareEvent hardwareEvent;
        using (LockManager.Locker.WriteLock())
        using (user.Locker.ObjectWriteLock())
        using (var tr = DBManager.dbHelper.BeginTransaction())
        {
            // The place is taken by PlaceId, else by LocationTag, else built in memory, not
            // stored, named after the event source with the user's current region; the later
            // place.Id == 0 tests treat that last case as having no location.
            Place place;
            if (request.PlaceId != 0)
                place = PlacesRepository.GetPlace(request.PlaceId);
            else if (!string.IsNullOrEmpty(request.LocationTag))
                place = PlacesRepository.GetPlaceByLocationTag(request.LocationTag);
            else
                place = new Place { Name = request.EventSource.ToString(), isTimeAttendance = true, RegionId = RegionsRepository.GetCurrentByUserId(user.Id, dt) };

            // An id or tag that finds no place gives -22.
            if (place == null)
            {
                result.Message = "Failed, unknown place or location tag. Id=" + request.PlaceId + ", LocationTag=" + request.LocationTag;
                result.Status = -22;
                return result;
            }

            if (!place.isTimeAttendance)
            {
                result.Message = "Failed, place " + place + " without time attendance.";
                result.Status = -47;
                return result;
            }

            // The place's time zone also supplies the UTC offset and DST delta stored on the
            // event.
            var timeZoneInfo = TimeZonesRepository.GetTimeZoneInfo(place);

            switch (request.EventSource)
            {
                // Per-source place rules: Web, Mobile and MobileIntegration may need a real
                // location depending on settings, while MobileIntegrationOffline always does.
                case EventSource.Web:
                    if (TASettings.WEBRegistrationRequiresLocation && place.Id == 0)
                    {
                        result.Message = "Failed, cannot register event without location";
                        result.Status = -31;
                        return result;
                    }
                    // Web events only pass the session switch in WEB_CODEKS sessions, where dt was
                    // set to server time; it is converted here into the place's time zone.
                    dt = TimeZoneInfo.ConvertTime(dt, timeZoneInfo);
                    break;

                // At a place with geolocation the geofencing license must exist and allow at least
                // one user.
                case EventSource.Mobile:
                case EventSource.MobileIntegration:
                    if (TASettings.MobileRegistrationRequiresLocation && place.Id == 0)
                    {
                        result.Message = "Failed, cannot register event without location";
                        result.Status = -31;
                        return result;
                    }
                    if (place.EnableGeoLocation)
                    {
                        var currentLicense = CodeksConfigManager.allLicenses.FirstOrDefault(l => l.aNum == FentevoApplicationNumber.CodeksGeofencingController);
                        if (currentLicense == null)
                        {
                            result.Status = -7;
                            result.Message = "Invalid geolocation license";
                            return result;
                        }
                        // A limit of 0 or less gives -7.
                        if (currentLicense.itemsLimit <= 0)
                        {
                            result.Status = -7;
                            result.Message = "Geolocation license for invalid number of users";
                            return result;
                        }
                        if (currentLicense.itemsLimit < 1023)
                        {
                            // 1023 means unlimited, controllers are not sending tables in this case
                            if (!HardwareManager.Instance.IsLicenseOnGeoLocation(place.Id, currentLicense.serial))
                            {
                                result.Status = -51;
                                result.Message = "Failed, tables not sent after geolocation license change";
                                return result;
                            }
                            if (!HardwareManager.Instance.IsUserOnGeoLocation(place.Id, user.Id))
                            {
                                result.Message = "Failed, user does not have right to register on selected virtual controller";
                                result.Status = -8;
                                return result;
                            }
                        }
                    }
                    // With MobileRegistrationRequiredActiveConnectionToServer the client's time is
                    // replaced by server time.
                    if (TASettings.MobileRegistrationRequiredActiveConnectionToServer)
                    {
                        dt = DateTimeUtils.RoundTimeToSeconds(now);
                    }
                    break;

                // Offline mobile events always need a real location.
                case EventSource.MobileIntegrationOffline:
                    if (place.Id == 0)
                    {
                        result.Message = "Failed, cannot register event without location";
                        result.Status = -31;
                        return result;
                    }
                    break;
            }

            // Only cards valid at the event time are searched, picked by UserCardId, else by
            // UserToken, else by source: Manual, ManualIntegration and MobileIntegration take the
            // card with Id 0, every other source the mobile card.
            var cardsForDateTime = UsersRepository.GetCardsForUser(user, dt, true);
            UserCard card;
            if (request.UserCardId != 0)
                card = cardsForDateTime.FirstOrDefault(c => c.Id == request.UserCardId);
            else if (!string.IsNullOrEmpty(request.UserToken))
                card = cardsForDateTime.FirstOrDefault(c => c.Card == request.UserToken);
            else if (request.EventSource == EventSource.Manual)
                card = cardsForDateTime.FirstOrDefault(uc => uc.Id == 0);
            else if (request.EventSource == EventSource.ManualIntegration)
                card = cardsForDateTime.FirstOrDefault(uc => uc.Id == 0);
            else if (request.EventSource == EventSource.MobileIntegration)
                card = cardsForDateTime.FirstOrDefault(uc => uc.Id == 0);
            else
                card = cardsForDateTime.FirstOrDefault(uc => uc.MobileCard);

            if (card == null)
            {
                result.Message = "Selected card does not belong to user or is not TA card";
                result.Status = -40;
                return result;
            }

            // The card must suit the source: Web, Mobile and offline mobile need a mobile card of
            // type Card or Finger; MobileIntegration a non-mobile Card, Pin or IP; Manual and
            // ManualIntegration a Card, Pin, IP or Finger; any other source is refused with -29.
            switch (request.EventSource)
            {
                case EventSource.Web:
                case EventSource.Mobile:
                case EventSource.MobileIntegrationOffline:
                    // && binds tighter than ||: a non-mobile card fails, and so does a mobile card
                    // of any type other than Card or Finger.
                    if (!card.MobileCard || card.CardMediaType != UserIDType.Card && card.CardMediaType != UserIDType.Finger)
                    {
                        result.Message = "Failed, wrong event source. EventSource=" + request.EventSource + ", MobileCard=" + card.MobileCard;
                        result.Status = -29;
                        return result;
                    }
                    break;

                // Here the card must not be a mobile card and must be of type Card, Pin or IP.
                case EventSource.MobileIntegration:
                    if (card.MobileCard || card.CardMediaType != UserIDType.Card && card.CardMediaType != UserIDType.Pin && card.CardMediaType != UserIDType.IP)
                    {
                        result.Message = "Failed, wrong event source. EventSource=" + request.EventSource + ", MobileCard=" + card.MobileCard;
                        result.Status = -29;
                        return result;
                    }
                    break;

                case EventSource.Manual:
                case EventSource.ManualIntegration:
                    if (card.CardMediaType != UserIDType.Card && card.CardMediaType != UserIDType.Pin && card.CardMediaType != UserIDType.IP && card.CardMediaType != UserIDType.Finger)
                    {
                        result.Message = "Failed, wrong event source. EventSource=" + request.EventSource + ", MobileCard=" + card.MobileCard;
                        result.Status = -29;
                        return result;
                    }
                    break;

                default:
                    result.Message = "Failed, wrong event source. EventSource=" + request.EventSource + ", MobileCard=" + card.MobileCard;
                    result.Status = -29;
                    return result;
            }

            // An event at exactly the time of the user's last event is refused as a duplicate; a
            // user without a stored status passes.
            var taStatus = TAUserStatusRepository.GetForUserIfExists(user.Id, false);
            if (taStatus?.LastUserEvent == dt)
            {
                result.Message = "Failed, duplicated event. EventTime=" + dt;
                result.Status = -27;
                return result;
            }
            // The month lock is tested for the event's own time.
            if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, dt))
            {
                result.Message = "csm_editing_already_locked";
                result.Translated = false;
                result.Status = -37;
                return result;
            }

            // A timetable with Id 0 means none applies to this user, card and place at that time.
            var timetable = TimetablesRepository.GetTimetableForUser(user.Id, dt, card.Card, place.Id);
            if (timetable.Id == 0)
            {
                result.Message = "Failed, timetable not found. UserId=" + user.Id + ", PlaceId=" + place.Id + ", EventTime=" + dt;
                result.Status = -26;
                return result;
            }
            if (!timetable.IsTimeAttendance)
            {
                result.Message = "Failed, timetable " + timetable + " without time attendance.";
                result.Status = -49;
                return result;
            }

            // KeyCode 0 skips the button check; otherwise the button must exist, and the key code
            // is stored as the event's Button.
            if (request.KeyCode != 0)
            {
                var keypadButton = TimetablesRepository.GetKeypadButtonByKeyCode(request.KeyCode);
                if (keypadButton == null)
                {
                    result.Message = "Failed, unknown button. KeyCode=" + request.KeyCode;
                    result.Status = -23;
                    return result;
                }
            }

            // The requested event type, possibly replaced by the reader direction below.
            var evtType = request.EventType;
            // A Direction parameter on the place's connected reader overrides the request: In
            // gives 1, Out gives 2, InOut gives 3. A missing or unparsable value keeps
            // request.EventType.
            var directionParameter = HardwareRepository.GetReaderParameter(place.ConnectedReader, "Direction");
            if (Enum.TryParse<ReaderDirection>(directionParameter?.Value, out var readerDirection))
            {
                switch (readerDirection)
                {
                    case ReaderDirection.In:
                        evtType = 1;
                        break;
                    case ReaderDirection.Out:
                        evtType = 2;
                        break;
                    case ReaderDirection.InOut:
                        evtType = 3;
                        break;
                }
            }
            // Only 1, 2 and 3 pass; the type must then be among TAEvents and known to
            // EventTypesRepository.
            if (evtType is not 1 and not 2 and not 3)
            {
                result.Message = "Failed, event type out of range. EventType=" + evtType;
                result.Status = -50;
                return result;
            }

            if (!TAEvents.Contains(evtType))
            {
                result.Message = "Failed, not a time attendance event. EventType=" + evtType;
                result.Status = -28;
                return result;
            }

            var eventType = EventTypesRepository.GetByCode(evtType);
            if (eventType == null)
            {
                result.Message = "Failed, unknown event type. EventType=" + evtType;
                result.Status = -24;
                return result;
            }

            // The event is stamped with the call's timestamp; ControllerId and Reader are 0, and
            // the user, place and department names are copied in.
            hardwareEvent = new HardwareEvent(now)
            {
                UserId = user.Id,
                Username = user.Firstname,
                UserLastname = user.Lastname,
                UserToken = card.Card,
                UserTokenType = card.GetIDType(),
                Department = DepartmentsRepository.GetName(user.DepartmentId),
                PlaceId = place.Id,
                PlaceName = place.GetFullName(),
                ControllerId = 0,
                Reader = 0,
                Button = request.KeyCode,
                EventId = eventType.Code,
                EventTime = dt,
                EventSource = request.EventSource,
                HasTZOffset = true,
                UTCOffset = FentevoEvent.GetUTCOffset(timeZoneInfo, dt),
                DSTDelta = FentevoEvent.GetDSTDelta(timeZoneInfo, dt),
                IPAddress = RemoteIP,
                LocationTag = request.LocationTag,
                GeoLatitude = request.GeoLatitude,
                GeoLongitude = request.GeoLongitude,
                GeoAltitude = request.GeoAltitude,
                GeoAccuracy = request.GeoAccuracy
            };
            // Notes are set only when they are non-empty and ReplaceNotes is true.
            if (!string.IsNullOrEmpty(request.Notes) && request.ReplaceNotes)
                hardwareEvent.Notes = request.Notes;
            // The Original* fields hold the values as first registered.
            hardwareEvent.OriginalButton = hardwareEvent.Button;
            hardwareEvent.OriginalEventId = hardwareEvent.EventId;
            hardwareEvent.OriginalEventTime = hardwareEvent.EventTime;
            hardwareEvent.OriginalUserToken = hardwareEvent.UserToken;
            hardwareEvent.OriginalControllerId = hardwareEvent.ControllerId;
            hardwareEvent.OriginalReader = hardwareEvent.Reader;

            // A Contingent priority for this event type at the place makes the event wait for
            // confirmation.
            var evtPrioritiesAtPlaces = FentevoObjectCollection<EventPriorityAtPlace>.GetByPropertyIfSet("PlaceId", hardwareEvent.PlaceId);
            var evtPriorityAtPlace = evtPrioritiesAtPlaces.FirstOrDefault(epp => epp.EventTypeId == eventType.Code);
            if (evtPriorityAtPlace != null)
            {
                if (evtPriorityAtPlace.Status == PriorityAtPlaceStatus.Contingent)
                {
                    hardwareEvent.EventPriorityAtPlaceId = evtPriorityAtPlace.Id;
                    hardwareEvent.RequireConfirmation = true;
                    hardwareEvent.Confirmed = false;
                }
            }

            // Manual events are inserted, traced and recomputed here, all inside the transaction;
            // every other source is queued to HardwareManager after commit.
            if (request.EventSource == EventSource.Manual)
            {
                // The change trace records the event time in sortable "s" format as the new value,
                // with no old value.
                HardwareEventsRepository.Insert(hardwareEvent);

                var changeInfo = new TAChangeInfo
                {
                    ChangeAction = TaChangeActions.CaseChangeManually,
                    Notes = request.ChangeInfo?.Notes,
                    EditorAdmin = sessionData.Admin?.Id ?? 0,
                    EditorUser = sessionData.User?.Id ?? 0,
                    CallerType = sessionData.CallerType,
                    ActionTime = now,
                    RemoteAddress = RemoteIP,
                    UserId = hardwareEvent.UserId,
                    DateFrom = hardwareEvent.EventTime.Date,
                    DateTo = hardwareEvent.EventTime.Date,
                    Details = new List<TaChangeInfoDetail> { new TaChangeInfoDetail { ChangedProperty = TaChangeProperties.EventTime, OldValue = null, NewValue = hardwareEvent.EventTime.ToString("s") } }
                };
                TaTraceRerpository.Add(changeInfo);

                // The event's day is recomputed with DeleteManual true, and the navigator covers
                // only the event's date.
                var recomputeInputInfo = new RecomputeInputInfo
                {
                    CallerSessionData = sessionData,
                    UserId = hardwareEvent.UserId,
                    StartDay = hardwareEvent.EventTime.Date,
                    EndDay = hardwareEvent.EventTime.Date,
                    SkipManual = false,
                    OverwriteManual = false,
                    DeleteManual = true,
                    CheckMonthLocking = sessionData.CheckMonthLocking,
                    WorktimesNavigator = new TAWorktimesNavigator(hardwareEvent.UserId, hardwareEvent.EventTime, hardwareEvent.EventTime, true, true)
                };
                TAUtils.Recompute(recomputeInputInfo);
                result.RecomputeResults = new List<RecomputeResult>(1) { recomputeInputInfo.ToRecomputeResult() };
            }

            // Traced with type NoTrace and the event time as the date parameter.
            SaveTraceMessage(ServiceIds.HardwareEvent, TraceAction.insert, typeof(Domain.User), user.Id, "",
                ServiceTraceTypes.NoTrace, dateParamFrom: dt, dateParamTo: null);

            tr.Commit();

            Log("Added HardwareEvent", "for " + user + " at " + dt, nameof(AddHardwareEvent));
        }

        if (request.EventSource != EventSource.Manual)
        {
            // The wait task is taken before the event is handed over, so the await covers
            // processing that starts as soon as the event is queued.
            var waitProcessing = hardwareEvent.WaitProcessing();

            HardwareManager.Instance.AddHardwareEvent(hardwareEvent);

            await waitProcessing;

            // The returned copy's notes are prefixed with the user's name and a bar, "name |
            // notes".
            var newtLocal = hardwareEvent.Clone();
            newtLocal.Notes = $@"{user.LastAndFirstName} | {newtLocal.Notes}";
            result.Events = new List<HardwareEvent> { newtLocal };
        }

        #endregion

        return result;
    }
    }
}
