/*
 * Implements three time-attendance editor endpoints: one assigns a statistic to a range of days
 * for several users, and the other two clear the entry or exit time of one worktime record.
 * ChangeStatPeriod checks the request, rights, change reason, statistic and users under a global
 * write lock. It then handles each valid user in parallel under that user's own write lock and a
 * database transaction, rewriting day records through TAWorktimesNavigator, recalculating sums and
 * saldo, possibly cancelling lunch orders, and writing traces. The delete endpoints share
 * DeleteWorktimeEntryExit, which reads the worktime under a read lock to learn its user and day
 * for the rights check, then reloads and edits it under a write lock. Problems are mostly reported
 * through Status and message fields on the response, not through exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using static Fentevo.Domain.AdminRight;
using static Fentevo.FentevoLib.Definitions.ServiceTraceTypes;

namespace Fentevo.Rest.Services.TA.TAEventsEditor;

public partial class TAEventsEditorController : FentevoWebApiControllerBase
{
    /// <summary>
    /// Změna statistiky pro zvolené uživatele v zadaném období
    /// </summary>
    [HttpPost]
    [Route("ta/taeventseditor/tauserstats/changestatperiod")]
    public TAEventsEditorResponse ChangeStatPeriod(TAEventsEditorUpdateIntervalRequest request)
    {
        // Every exit path returns this response object; failures only set its Status and message
        // fields.
        var response = new TAEventsEditorResponse();

        // Check license and session
        if (!checkLicenseAndSession(ref response) || !checkRights(ref response, ActionsEnum.Edit, request.DateFrom, request.UserIds, true))
        {
            // The checks have already written their status and message into the response, so it is
            // returned as is.
            return response;
        }

        // Check for mandatory reason
        if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
        {
            // The reason is required only when the setting is on, and a note made only of
            // whitespace counts as missing.
            response.SetMessage(-52, "ta_missing_mandatory_change_reason", false);
            return response;
        }

        // Parallel.ForEach below is synchronous, so this global write lock stays held until every
        // user's iteration has finished.
        using (LockManager.Locker.WriteLock())
        {
            // A StatId of 0 means no statistic was chosen, so it is rejected before any lookup.
            if (request.StatId == 0)
            {
                response.Status = -5;
                response.Message = "ta_please_select_statistic";
                response.Translated = false;
                return response;
            }

            var stat = StatisticsRepository.GetById(request.StatId);
            if (stat == null)
            {
                response.Status = -5;
                response.Message = "Unknown statistic. StatId=" + request.StatId;
                return response;
            }

            // Only valid users go into this list. Unknown ids and users whose TA start date falls
            // after DateFrom or DateTo are reported and skipped, while the remaining users are
            // still processed.
            var users = new List<User>();
            foreach (var uId in request.UserIds)
            {
                var us = UsersRepository.GetUser(uId);
                if (us == null)
                {
                    // The first rejected user creates the message list and sets status -6, and
                    // later rejections only append to it.
                    if (response.ClientMessage == null)
                    {
                        response.Status = -6;
                        response.ClientMessage = new List<MessageToTranslate>();
                    }

                    response.AddMessagePart(new MessageToTranslate($"Unknown user. Id={uId}"));
                    continue;
                }

                // Example: with TAStartDate 1.3. and DateFrom 28.2., the user is rejected even
                // when DateTo is later than the start date.
                if (request.DateFrom < us.TAStartDate || request.DateTo < us.TAStartDate)
                {
                    if (response.ClientMessage == null)
                    {
                        response.Status = -6;
                        response.ClientMessage = new List<MessageToTranslate>();
                    }

                    response.AddMessagePart(new MessageToTranslate($"Date period out of range before user's TA start date: User = {us}, TAStartDate = {DateOnly.FromDateTime(us.TAStartDate)}{Environment.NewLine}"));
                    continue;
                }

                users.Add(us);
            }

            // The trace text is built once and reused for the trace of each processed user.
            string traceMessage = "Changes for: date from: " + request.DateFrom.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " date to: " + request.DateTo.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " statistic: " + StatisticsRepository.GetStatName(request.StatId);

            // When every user was rejected, the list is empty, so the else branch runs and the
            // parallel loop below does nothing.
            if (users.Count == 1)
            {
                var user = users[0];
                if (user != null)
                {
                    // The user's lock is held only for the validity check; the real edit takes it
                    // again inside the loop.
                    using (user.Locker.ObjectWriteLock())
                    {
                        // DateTime.MinValue in either bound means the statistic has no usage
                        // window, and the limit check is skipped.
                        if (stat.StatisticStartDate != DateTime.MinValue && stat.StatisticEndDate != DateTime.MinValue)
                        {
                            // For a single user, the window limit is enforced only when
                            // CheckLeavePeriods returns false for this statistic and period.
                            if (!TADailySumRepository.CheckLeavePeriods(stat.Id, user.Id, request.DateFrom, request.DateTo))
                            {
                                bool isPossibled = StatisticsRepository.CheckStatisticLimit(stat, request.DateFrom, request.DateTo);
                                if (!isPossibled)
                                {
                                    response.Status = -30;
                                    response.Message = $"Statistic can only be used between {stat.StatisticStartDate.ToString("dd.MM.")} and {stat.StatisticEndDate.ToString("dd.MM.")}";
                                    return response;
                                }
                            }
                        }
                    }

                    // This manual trace is written before any data changes; an automatic trace for
                    // the same user follows inside the loop.
                    SaveTraceMessage(ServiceIds._26009_TA_USERSTATS, TraceAction.Edit, typeof(User), user.Id, traceMessage, traceType: TA_MANUAL_MESSAGE, dateParamFrom: request.DateFrom, dateParamTo: request.DateTo);
                }
            }
            else
            {
                // With several users, the window limit is checked without the CheckLeavePeriods
                // exception that the single-user branch applies.
                if (stat.StatisticStartDate != DateTime.MinValue && stat.StatisticEndDate != DateTime.MinValue)
                {
                    bool isPossibled = StatisticsRepository.CheckStatisticLimit(stat, request.DateFrom, request.DateTo);
                    if (!isPossibled)
                    {
                        response.Status = -30;
                        response.Message = $"Statistic can only be used between {stat.StatisticStartDate.ToString("dd.MM.")} and {stat.StatisticEndDate.ToString("dd.MM.")}";
                        return response;
                    }
                    // User id 0 marks this trace as covering several users at once.
                    SaveTraceMessage(ServiceIds._26009_TA_USERSTATS, TraceAction.Edit, typeof(User), 0, "Multi user. " + traceMessage, traceType: TA_MANUAL_MESSAGE, dateParamFrom: request.DateFrom, dateParamTo: request.DateTo);
                }
            }
            Log("ChangeStatPeriod: UserIds=(" + string.Join(", ", request.UserIds) + "), StatId=" + request.StatId + ", DateFrom=" + request.DateFrom + ", DateTo=" + request.DateTo, "", "");
            // The number of users edited at the same time is capped by MaxParallelThreads.
            var parallelData = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);

            // The response object is shared by all iterations, so every write to it below happens
            // inside lock(response).
            Parallel.ForEach(users, parallelData.parallelOptions, user =>
            {
                using (user.Locker.ObjectWriteLock())
                {
                    // Each user gets a separate transaction, so one user's changes commit
                    // independently of the others.
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        var changedStats = new List<string>();

                        // The navigator holds this user's days for the range and is passed to
                        // RecalculateSum and SetNewSaldoToToday, so they work on the same loaded
                        // data.
                        var wNavigator = new TAWorktimesNavigator(user.Id, request.DateFrom, request.DateTo);

                        // Month locking is checked only against the month of DateFrom. A locked
                        // user is listed in the response and skipped.
                        if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, request.DateFrom))
                        {
                            lock (response)
                            {
                                // The "Period locked" header is added once. If an earlier -6 list
                                // exists, the status changes to -37 and the header is appended
                                // after those lines.
                                if (response.ClientMessage == null)
                                {
                                    response.Status = -37;
                                    response.ClientMessage = new List<MessageToTranslate>();
                                    response.AddMessagePart(new MessageToTranslate("Period locked for users:" + Environment.NewLine));
                                }
                                else if (response.Status != -37)
                                {
                                    response.Status = -37;
                                    response.AddMessagePart(new MessageToTranslate("Period locked for users:" + Environment.NewLine));
                                }

                                response.AddMessagePart(new MessageToTranslate(user.LastAndFirstName + Environment.NewLine));
                            }
                            // The return leaves only this user's lambda; the transaction is never
                            // committed, and the other users carry on.
                            return;
                        }

                        // update events and statistic
                        TAChangeInfo changeInfo = FillBasicChangeInfo(request, user);
                        changeInfo.DateFrom = request.DateFrom;
                        changeInfo.DateTo = request.DateTo;

                        // One timestamp is shared by all status recomputations and the saldo
                        // update for this user.
                        DateTime now = DateTime.Now;

                        // Both ends of the range are inclusive: DateFrom 1.3. and DateTo 3.3.
                        // process three days.
                        for (DateTime date = request.DateFrom; date <= request.DateTo; date = date.AddDays(1))
                        {
                            Worktime? day = wNavigator.GetDayInterval(date);
                            // A day is skipped when any chosen filter matches: a rest day with
                            // onlyIfWorkObligation, a holiday with onlyIfNotHoliday, or a weekend
                            // with onlyIfNotWeekend.
                            if (!(request.onlyIfWorkObligation && wNavigator.IsRestday(day.EventInPlaceId, date) ||
                                request.onlyIfNotHoliday && wNavigator.IsHoliday(day.EventInPlaceId, date, null) ||
                                request.onlyIfNotWeekend && wNavigator.IsWeekend(day.EventInPlaceId, date, null)))
                            {
                                // The secondary mode adds a separate AddSecondaryStatistic record
                                // and leaves the day's primary statistic alone, so the detail's
                                // OldValue stays null.
                                if (request.AddSecondaryStatistic)
                                {
                                    var wtd = wNavigator.AddDayRecord(day.startDay, WorktimesRecordType.AddSecondaryStatistic);
                                    wtd.datasource = WorktimesDataSource.Statistic;
                                    wtd.StatId = request.StatId;
                                    wtd.StatChanged = true;
                                    // With CoverWorkObligation, the hours equal the day's work
                                    // obligation. Otherwise they come from the request only when
                                    // the statistic counts hours FromValue, and are 0 in every
                                    // other mode.
                                    if (request.CoverWorkObligation)
                                    {
                                        wtd.HandTime = wNavigator.GetWorkObligation(day.EventInPlaceId, date);
                                    }
                                    else
                                    {
                                        wtd.HandTime = stat.HourCountMode != StatHoursCountType.FromValue ? 0 : request.HandTime;
                                    }

                                    wNavigator.Save(wtd);

                                    TaChangeInfoDetail detail = new TaChangeInfoDetail
                                    {
                                        ChangedProperty = TaChangeProperties.Stat,
                                        OldValue = null,
                                        NewValue = stat.Name + " " + stat.Description
                                    };
                                    changeInfo.Details.Add(detail);
                                }
                                else
                                {
                                    TaChangeInfoDetail detail = new TaChangeInfoDetail
                                    {
                                        ChangedProperty = TaChangeProperties.Stat,
                                        OldValue = null,
                                        NewValue = stat.Name + " " + stat.Description
                                    };
                                    // The not-present, weekend and holiday statistics count as
                                    // empty days, so replacing them produces no overwrite line and
                                    // no OldValue.
                                    if (day.StatId != TASettings.StatisticNotPresent.Id && day.StatId != TASettings.StatisticWeekend.Id && day.StatId != TASettings.StatisticHoliday.Id)
                                    {
                                        var s = StatisticsRepository.GetById(day.StatId);
                                        if (s != null)
                                        {
                                            // Each line has the form "date: old description -> new
                                            // description", and the date uses the current
                                            // culture's short format.
                                            changedStats.Add($"{day.startDay.ToString("d")}: {s.Description} -> {stat.Description}");
                                            detail.OldValue = s.Name + " " + s.Description;
                                        }
                                    }
                                    changeInfo.Details.Add(detail);

                                    day.datasource = WorktimesDataSource.Statistic;
                                    day.StatId = request.StatId;
                                    day.StatChanged = true;
                                    if (request.CoverWorkObligation)
                                    {
                                        day.HandTime = wNavigator.GetWorkObligation(day.EventInPlaceId, date);
                                    }
                                    else
                                    {
                                        day.HandTime = stat.HourCountMode != StatHoursCountType.FromValue ? 0 : request.HandTime;
                                    }

                                    wNavigator.Save(day);
                                }

                                // Status is recomputed only for days that passed the filters.
                                wNavigator.RecomputeUserStatus(day.startDay, now);
                            }
                        }

                        // Sums are recalculated over the whole range once the loop has finished,
                        // and then the saldo is carried forward from DateFrom's month to today.
                        TAUtils.RecalculateSum(user.Id, request.DateFrom, request.DateTo, sessionData.CheckMonthLocking, false, wNavigator);

                        TAUtils.SetNewSaldoToToday(user.Id, request.DateFrom.Year, request.DateFrom.Month, sessionData.CheckMonthLocking, now, wNavigator);

                        // remove lunch orders
                        if (user.IsTimeAttendance && CodeksConfigManager.RemoveLunchOrdersOnAbsencePresence && (stat.isAbsent || stat.IsPresenceAnnounce))
                        {
                            var lunchUserSelectedMeals = LunchUserSelectedMealsRepository.GetOrderedMenues(user.Id, request.DateFrom, request.DateTo);
                            if (lunchUserSelectedMeals != null && lunchUserSelectedMeals.Count > 0)
                            {
                                var places = new List<Place>();
                                var intervals = new List<Interval>();
                                var dates = new List<string>();

                                // Each distinct place and interval is looked up only once, and
                                // then matched to every meal.
                                foreach (var placeId in lunchUserSelectedMeals.Select(lp => lp.PlaceId).Distinct())
                                {
                                    places.Add(PlacesRepository.GetPlace(placeId));
                                }
                                foreach (var intId in lunchUserSelectedMeals.Select(mfp => mfp.IntervalId).Distinct())
                                {
                                    intervals.Add(TimetablesRepository.GetInterval(intId));
                                }

                                foreach (var meal in lunchUserSelectedMeals)
                                {
                                    if (meal.Status == Fentevo.Domain.Lunch.LunchUserSelectedMeal.LunchStatus.ORDERED)
                                    {
                                        dates.Add(meal.Date.ToShortDateString());
                                    }

                                    Place place = places.FirstOrDefault(lp => lp.Id == meal.PlaceId);
                                    Interval interval = intervals.FirstOrDefault(li => li.Id == meal.IntervalId);
                                    // ChangeUserLunch is called for every meal that
                                    // GetOrderedMenues returned, whatever its Status.
                                    LunchChangesRepository.ChangeUserLunch(meal.Date, place, interval, 0, new List<int> { user.Id }, 0, 0);
                                }
                            }
                        }

                        // Status -16 signals that existing statistics were overwritten. The
                        // message lists lines such as "1.3.2024: Old -> New". Lists of parallel
                        // users are appended, and a -6 or -37 status is kept.
                        if (changedStats.Count > 0)
                        {
                            lock (response)
                            {
                                // A -6 or -37 status set by validation or locking takes precedence
                                // over -16, but the overwrite lines are still appended to Message.
                                if (response.Status != -6 && response.Status != -37)
                                    response.Status = -16;
                                // When several users overwrite statistics, their lines are joined
                                // into one Message with newlines, in whatever order the threads
                                // finish.
                                response.Message = string.IsNullOrEmpty(response.Message) ? string.Join("\n", changedStats) : response.Message + "\n" + string.Join("\n", changedStats);
                            }
                        }

                        // The automatic trace and the change info are written before Commit, so an
                        // exception before that point leaves this user's transaction uncommitted.
                        SaveTraceMessage(ServiceIds._26009_TA_USERSTATS, TraceAction.Edit, typeof(User), user.Id, traceMessage, traceType: TA_AUTOMATIC_MESSAGE, dateParamFrom: request.DateFrom, dateParamTo: request.DateTo);
                        TaTraceRerpository.Add(changeInfo);
                        transaction.Commit();
                    }
                }
            });
        }
        // The response carries -6, -37 or -16 when those cases occurred, and otherwise the default
        // status.
        return response;
    }

    /// <summary>
    /// Removes the entry time of a worktime record
    /// </summary>
    /// <param name="request">Worktime to modify</param>
    /// <returns>Success status</returns>
    [HttpPost]
    [Route("ta/taeventseditor/tauserstats/deleteworktimeentry")]
    public TAEventsEditorResponse DeleteWorktimeEntry(TAEventsEditorUpdateIntervalRequest request)
    {
        // Clears only the entry side of the record.
        return DeleteWorktimeEntryExit(request, deleteEntry: true, deleteExit: false);
    }

    /// <summary>
    /// Removes the exit time of a worktime record
    /// </summary>
    /// <param name="request">Worktime to modify</param>
    /// <returns>Success status</returns>
    [HttpPost]
    [Route("ta/taeventseditor/tauserstats/deleteworktimeexit")]
    public TAEventsEditorResponse DeleteWorktimeExit(TAEventsEditorUpdateIntervalRequest request)
    {
        // Clears only the exit side of the record.
        return DeleteWorktimeEntryExit(request, deleteEntry: false, deleteExit: true);
    }

    /// <summary>
    /// Shared body for both delete endpoints; the flags choose which side or sides of the worktime
    /// are cleared.
    /// </summary>
    private TAEventsEditorResponse DeleteWorktimeEntryExit(TAEventsEditorUpdateIntervalRequest request, bool deleteEntry, bool deleteExit)
    {
        var response = new TAEventsEditorResponse();
        // The change reason is checked first, before the worktime lookup and before the license
        // and session check.
        if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
        {
            response.SetMessage(-52, "ta_missing_mandatory_change_reason", false);
            return response;
        }

        int worktimeId;
        int userId;
        DateTime date;
        // The read lock is used only to resolve the worktime's user and day for checkRights. The
        // values are copied to locals so the lock can be released before that check.
        using (LockManager.Locker.ReadLock())
        {
            var wfn = WorktimesRepository.GetWorktime(request.WorktimeId);
            if (wfn == null)
            {
                response.Status = TAEventsEditorResponse.WorktimeNotFound;
                response.Message = "Worktime with id=" + request.WorktimeId + " was not found";
                return response;
            }
            date = wfn.startDay.Date;
            worktimeId = wfn.Id;
            userId = wfn.UserId;
        }

        // Rights are checked against the user and day stored on the worktime, not against dates
        // sent in the request.
        if (!checkLicenseAndSession(ref response) || !checkRights(ref response, ActionsEnum.Edit, date, new List<int> { userId }))
        {
            return response;
        }

        // The worktime may change between releasing the read lock and taking this write lock, so
        // it is loaded again and null-checked at the next step.
        using (LockManager.Locker.WriteLock())
        {
            var userX = UsersRepository.GetUser(userId);
            if (userX == null)
            {
                response.Status = -2;
                response.Message = "Worktime id=" + worktimeId + " user with id=" + userId + " not found";
                return response;
            }
            using (userX.Locker.ObjectWriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        var wNavigator = new TAWorktimesNavigator(userX.Id, date, date);
                        var myWorktime = wNavigator.GetById(request.WorktimeId);
                        // A record that vanished in the meantime is reported as not found, and the
                        // transaction is rolled back explicitly before returning.
                        if (myWorktime == null)
                        {
                            response.Status = TAEventsEditorResponse.WorktimeNotFound;
                            response.Message = "Worktime with id=" + request.WorktimeId + " was not found";
                            transaction.Rollback();
                            return response;
                        }

                        TAChangeInfo changeInfo = FillBasicChangeInfo(request, userX);
                        changeInfo.DateFrom = myWorktime.startDay;
                        changeInfo.DateTo = myWorktime.startDay;
                        if (deleteEntry)
                        {
                            // The old time is stored in the sortable "s" format, for example
                            // 2024-03-01T07:30:00.
                            changeInfo.Details.Add(new TaChangeInfoDetail { ChangedProperty = TaChangeProperties.InTimeDelete, OldValue = myWorktime.InTime.ToString("s"), NewValue = null });
                            // Clearing a side resets its time to MinValue, its place to 0 and its
                            // text to empty, and sets its changed flag.
                            myWorktime.InTime = DateTime.MinValue;
                            myWorktime.EventInPlaceId = 0;
                            myWorktime.InTimeText = "";
                            myWorktime.InChanged = true;
                            Log("TAEventsEditorService.DeleteWorktimeEntryExit: Delete entry UserId=" + myWorktime.UserId + ", startDay=" + myWorktime.startDay, "", "");
                        }
                        if (deleteExit)
                        {
                            changeInfo.Details.Add(new TaChangeInfoDetail { ChangedProperty = TaChangeProperties.OutTimeDelete, OldValue = myWorktime.OutTime.ToString("s"), NewValue = null });
                            myWorktime.OutTime = DateTime.MinValue;
                            myWorktime.EventOutPlaceId = 0;
                            myWorktime.OutTimeText = "";
                            myWorktime.OutChanged = true;
                            Log("TAEventsEditorService.DeleteWorktimeEntryExit: Delete exit UserId=" + myWorktime.UserId + ", startDay=" + myWorktime.startDay, "", "");
                        }
                        // When both flags are set, one Save stores both cleared sides together.
                        wNavigator.Save(myWorktime);


                        // Month locking is passed as false here, unlike ChangeStatPeriod, which
                        // uses the session setting.
                        TAUtils.RecalculateSum(userId, date, date, false, false, wNavigator);
                        var now = DateTime.Now;
                        // Automatic intervals are checked only for today or past days; future days
                        // skip this step.
                        if (date <= now.Date)
                            TAUtils.CheckAutomaticIntervals(userId, date, date, false, wNavigator);

                        // Status and saldo are recomputed with the same timestamp used for the
                        // date check above.
                        wNavigator.RecomputeUserStatus(date, now);
                        TAUtils.SetNewSaldoToToday(userId, date.Year, date.Month, false, now, wNavigator);
                        string traceMessage = $"Delete entry: {deleteEntry}, Delete exit: {deleteExit}, Date: {myWorktime.startDay.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}";
                        SaveTraceMessage(ServiceIds._26028_TA_REGENERATE_WORKTIME_ENTRY, TraceAction.Delete, typeof(User), myWorktime.UserId, traceMessage, traceType: TA_MANUAL_MESSAGE, dateParamFrom: request.startDate);
                        TaTraceRerpository.Add(changeInfo);

                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }
        // On success the response is returned without any status or message set here.
        return response;
    }
}
