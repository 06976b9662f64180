/*
 * Closes each time-attendance user's working day and recalculates the affected data.
 * SetUsersStatusNEWDAY runs per user in parallel, under the user's write lock and one database
 * transaction: it optionally resets yearly leave and saldo, then calls SetUserStatusNEWDAY,
 * recomputes unlocked days and may notify a missed shift. SetUserStatusNEWDAY first lets
 * CloseAutoExitInterval end an expired real-time pair interval. It then decides from the closing
 * time and the settings' new-day and night-work offsets whether the day may be closed yet. If so,
 * ComputeWorkHoursCloseDay writes an automatic exit, and day sums and monthly saldos are
 * refreshed. GetLatenessInterval bounds interval start and end times and counts the time cut off
 * as extra lateness.
 */
using IntervalDuration = Fentevo.Application.TA.DataTypes.IntervalDuration;
using IntervalAggregate = Fentevo.Application.TA.DataTypes.IntervalAggregate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using PelmeRia;

namespace Fentevo.Application.TA
{
    public partial class TAUtils
    {
        /// <summary>
        /// Public entry point that returns the lateness intervals as a list; it delegates to the
        /// overload taking a set of ids, starting it with an empty set.
        /// </summary>
        public static List<IntervalDuration> GetLatenessIntervals(Interval interval, int placeId, int dayPlaceId, bool modifyInTime, bool modifyOutTime, DateTime date, DateTime inTime, DateTime outTime, DateTime dayInTime, DateTime dayOutTime, TAWorktimesNavigator worktimesNavigator, OvertimeAnnounce overtimeAnnounce = null, WorkSchedule workSchedule = null, bool overtimeUsed = false, bool workScheduleUsed = false)
        {
            // The fresh HashSet is created per call, so no ids carry over between separate calls.
            List<IntervalDuration> intervals = GetLatenessIntervals(interval, placeId, dayPlaceId, modifyInTime, modifyOutTime, date, inTime, outTime, dayInTime, dayOutTime, worktimesNavigator, overtimeAnnounce, workSchedule, overtimeUsed, workScheduleUsed, new HashSet<int>()).ToList();
            return intervals;
        }

        /// <summary>
        /// Computes one interval's duration after moving its start and/or end through the
        /// interval's modifiers and several time windows; the flags say which edge may move. The
        /// minutes removed from the end by the overtime and work-schedule rules are added to the
        /// result's lateness.
        /// </summary>
        private static IntervalDuration GetLatenessInterval(Interval interval, int placeId, int dayPlaceId, bool modifyInTime, bool modifyOutTime, DateTime date, DateTime inTime, DateTime outTime, DateTime dayInTime, DateTime dayOutTime, TAWorktimesNavigator worktimesNavigator, OvertimeAnnounce overtimeAnnounce, WorkSchedule workSchedule, bool overtimeUsed, bool workScheduleUsed)
        {
            DateTime startTime = inTime;
            DateTime endTime = outTime;
            // Collects only the minutes cut off the end by the overtime and schedule rules; start
            // adjustments never add to it.
            int extraLateness = 0;
            if (modifyInTime)
            {
                // The start is first shifted by the interval's own modifier, then narrowed step by
                // step, so the later bounds (pair in/out, then day entry/exit) take precedence
                // over the earlier ones.
                startTime = GetModifiedTime(interval.StartAtModifier, interval.StartAt, startTime);
                if (overtimeAnnounce != null && interval.OvertimeAnnounce)
                {
                    startTime = DateTimeUtils.Clamp(startTime, overtimeAnnounce.FromTime, overtimeAnnounce.ToTime);
                }
                if (workSchedule != null && interval.WorkSchedule)
                {
                    startTime = DateTimeUtils.Clamp(startTime, workSchedule.StartTime, workSchedule.EndTime);
                }
                // These two bounds keep the start inside both the pair's in/out span and the day's
                // entry/exit span.
                startTime = DateTimeUtils.Clamp(startTime, inTime, outTime);
                startTime = DateTimeUtils.Clamp(startTime, dayInTime, dayOutTime);
            }
            if (modifyOutTime)
            {
                // The end gets the same modifier treatment as the start, but here the overtime and
                // schedule bounds also count toward lateness.
                endTime = GetModifiedTime(interval.StopAtModifier, interval.StopAt, endTime);
                if (overtimeAnnounce != null)
                {
                    // The end is captured before the overtime bounds so the distance moved can be
                    // added to extraLateness below.
                    DateTime beforeOvertime = endTime;
                    if (overtimeUsed)
                    {
                        if (interval.OvertimeAnnounce)
                        {
                            // When the announced overtime was used and this interval is tied to
                            // it, the end stays inside the announced window.
                            endTime = DateTimeUtils.Clamp(endTime, overtimeAnnounce.FromTime, overtimeAnnounce.ToTime);
                            if (overtimeAnnounce.Duration > 0)
                            {
                                // A positive announced duration also caps the end at start plus
                                // that many minutes; for example, start 16:00 with Duration 90
                                // bounds the end to 17:30.
                                endTime = DateTimeUtils.Clamp(endTime, startTime, startTime.AddMinutes(overtimeAnnounce.Duration));
                            }
                        }
                        else if (interval.LatenessInterval > 0)
                        {
                            // An interval that is not tied to overtime but has a lateness interval
                            // is still held inside the announced window.
                            endTime = DateTimeUtils.Clamp(endTime, overtimeAnnounce.FromTime, overtimeAnnounce.ToTime);
                        }
                    }
                    else
                    {
                        // Unused overtime pulls the end back between the start and the announced
                        // start. For example, an end of 18:00 with FromTime 16:00 and start 08:00
                        // becomes 16:00.
                        endTime = DateTimeUtils.Clamp(endTime, startTime, overtimeAnnounce.FromTime);
                    }
                    // The difference between the end before and after the overtime bounds is
                    // added, so in the 18:00 to 16:00 example the cut two hours count as lateness.
                    extraLateness += DateTimeUtils.TimeDuration(beforeOvertime, endTime);
                }
                if (workSchedule != null)
                {
                    // The same capture-and-measure pattern as for overtime, applied to the
                    // work-schedule window.
                    DateTime beforeSchedule = endTime;
                    if (workScheduleUsed)
                    {
                        if (interval.WorkSchedule)
                        {
                            endTime = DateTimeUtils.Clamp(endTime, workSchedule.StartTime, workSchedule.EndTime);
                        }
                        else if (interval.LatenessInterval > 0)
                        {
                            endTime = DateTimeUtils.Clamp(endTime, workSchedule.StartTime, workSchedule.EndTime);
                        }
                    }
                    else
                    {
                        // An unused work schedule pulls the end back between the start and the
                        // schedule's start time.
                        endTime = DateTimeUtils.Clamp(endTime, startTime, workSchedule.StartTime);
                    }
                    extraLateness += DateTimeUtils.TimeDuration(beforeSchedule, endTime);
                }
                // The final bounds are applied after the lateness has been measured, so only the
                // overtime and schedule cuts are counted as extra lateness.
                endTime = DateTimeUtils.Clamp(endTime, inTime, outTime);
                endTime = DateTimeUtils.Clamp(endTime, dayInTime, dayOutTime);
            }
            // GetIntervalDuration works out the base duration and lateness from the adjusted
            // times; the extra minutes are then added on top.
            IntervalDuration duration = GetIntervalDuration(interval, placeId, dayPlaceId, date, startTime, endTime, worktimesNavigator);
            duration.Lateness += extraLateness;
            if (duration.IsLate)
            {
                // For a late result, the event out time is set to the computed out time.
                duration.EventOutTime = duration.OutTime;
            }
            return duration;
        }

        /// <summary>
        /// Decides whether the user's day ending before closingTime may be closed, and if so closes
        /// it and refreshes sums and saldos. The return value is whether ComputeWorkHoursCloseDay
        /// wrote a day exit; dayOffset moves the target day and widens or narrows the windows in
        /// which closing is allowed.
        /// </summary>
        public static bool SetUserStatusNEWDAY(TAUserStatus userStatus, TAWorktimesNavigator worktimesNavigator, DateTime closingTime, DateTime eventTime, int dayOffset, bool isRealTime = false)
        {
            log.LogMessage(Message.TADebug, "SetUserStatusNEWDAY_ref for user with Id: " + userStatus.userId.ToString() + " IN", "", "", null, 10);
            // An expired real-time auto-exit is handled first, so the day-close checks below see
            // the pair already ended.
            CloseAutoExitInterval(userStatus, worktimesNavigator, eventTime, isRealTime);
            // With dayOffset 0 the target is the previous calendar day. For example, a closingTime
            // of 2 March 00:10 gives 1 March; dayOffset 1 targets 2 March.
            DateTime closingDate = closingTime.Date.AddDays(dayOffset - 1);
            if (!userStatus.IsFirstEvent)
            {
                // A status whose day starts inside the navigator's requested range closes its own
                // start day instead of the computed date.
                if (userStatus.StartDay >= worktimesNavigator.RequestedStart)
                    closingDate = userStatus.StartDay;
                // An open multi-day stay is never closed here unless its interval is an auto-exit
                // one.
                if (userStatus.isInMultiDay && !userStatus.Interval.IsAutoExit)
                    return false;
                // Before the new-day offset on the target date, nothing may be closed yet.
                if (closingTime < closingDate.Add(TASettings.NewDay))
                    return false;

                DateTime previousDay = closingDate.AddDays(-1);
                // Each of the following windows first checks whether a still-present user's last
                // entry falls late enough to belong to a running night shift; if so, it keeps the
                // day open. Otherwise it closes through ComputeWorkHoursCloseDay, but only when
                // dayOffset allows it in that window.
                if (closingTime < closingDate.Add(TASettings.NightWorkNewDay))
                {
                    if (userStatus.IsPresent && userStatus.DayLastEntry >= previousDay.Add(TASettings.NightWork))
                        return false;
                    if (dayOffset <= 0)
                        return ComputeWorkHoursCloseDay(userStatus, worktimesNavigator, closingDate, isRealTime);
                }

                DateTime nextDay = closingDate.AddDays(1);
                if (closingTime < nextDay.Add(TASettings.NewDay))
                {
                    if (userStatus.IsPresent && userStatus.DayLastEntry >= closingDate.Add(TASettings.NewDay))
                        return false;
                    if (dayOffset <= 0)
                        return ComputeWorkHoursCloseDay(userStatus, worktimesNavigator, closingDate, isRealTime);
                }
                // From this window on, early closing requires a negative dayOffset; with dayOffset
                // 0 the code falls through to the full close below.
                if (closingTime < nextDay.Add(TASettings.NightWorkNewDay))
                {
                    if (userStatus.IsPresent && userStatus.DayLastEntry >= closingDate.Add(TASettings.NightWork))
                        return false;
                    if (dayOffset < 0)
                        return ComputeWorkHoursCloseDay(userStatus, worktimesNavigator, closingDate, isRealTime);
                }

                DateTime dayAfterNext = closingDate.AddDays(2);
                if (closingTime < dayAfterNext.Add(TASettings.NewDay))
                {
                    if (userStatus.IsPresent && userStatus.DayLastEntry >= nextDay.Add(TASettings.NewDay))
                        return false;
                    if (dayOffset < 0)
                        return ComputeWorkHoursCloseDay(userStatus, worktimesNavigator, closingDate, isRealTime);
                }
            }

            // All four steps always run, because they are evaluated into locals before the
            // condition below combines them with the non-short-circuit | operator.
            bool dayClosed = ComputeWorkHoursCloseDay(userStatus, worktimesNavigator, closingDate, isRealTime);
            bool statisticAdded = AddAutoStatistic(userStatus, worktimesNavigator, closingDate);
            bool intervalAdded = AddAutoInterval(worktimesNavigator, closingDate);
            bool standbyAdded = AddAutoStandby(worktimesNavigator, closingDate);

            // Sums are recalculated for any non-temporary or present user, or whenever one of the
            // steps changed data.
            if ((!userStatus.isTemp || userStatus.IsPresent) | dayClosed | statisticAdded | intervalAdded | standbyAdded)
            {
                RecalculateSum(userStatus.userId, closingDate, closingDate, true, false, worktimesNavigator);
                DateTime firstMonth = new DateTime(closingDate.Year, closingDate.Month, 1);
                // Saldos are refreshed from the closing date's month up to the month of
                // closingTime. For example, closingDate 31 January with closingTime 1 February
                // updates January and February; for the same month, one iteration runs.
                DateTime lastDay = new DateTime(closingTime.Year, closingTime.Month, 1).AddMonths(1).AddDays(-1);
                for (DateTime month = firstMonth; month < lastDay; month = month.AddMonths(1))
                    SetNewSaldo(userStatus.userId, month.Year, month.Month, true, worktimesNavigator);
            }
            // A full recompute over the navigator's loaded range runs only for non-temporary users
            // whose data actually changed, limited to the status and pair-interval statistic ids.
            if (!userStatus.isTemp && (dayClosed | statisticAdded | intervalAdded | standbyAdded))
                ComputeWorkHours(worktimesNavigator, worktimesNavigator.LoadedStart, worktimesNavigator.LoadedEnd, false, null, true, new int[] { userStatus.StatisticId, userStatus.PairInterval.StatisticId }, false);
            // For a first event the status is not reset or saved here.
            if (!userStatus.IsFirstEvent)
            {
                TAUserStatusRepository.InitUserDayStatus(userStatus);
                TAUserStatusRepository.Save(userStatus);
            }
            return dayClosed;
        }

        /// <summary>
        /// Nightly pass over all time-attendance users. Each user is processed in parallel under
        /// the user's write lock and a transaction committed only when the block completes without
        /// throwing; shared controller counters and saldo transfer requests are handled once
        /// afterwards.
        /// </summary>
        public static void SetUsersStatusNEWDAY(DateTime now, bool isNewYear)
        {
            log.LogMessage(Message.TADebug, "IN", "isNewYear = " + isNewYear.ToString(), "SetUsersStatusNEWDAY", null, 10);
            List<User> users = UsersRepository.GetTAUsers(0, 0);
            OperationParallelData parallelData = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);
            Parallel.ForEach(users, parallelData.parallelOptions, u =>
            {
                using (u.Locker.ObjectWriteLock())
                {
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        TAUserStatus userStatus = TAUserStatusRepository.GetForUser(u.Id, false);
                        // The navigator spans from the user's recalculation start to today, so all
                        // later steps share one loaded range.
                        DateTime recalculateFrom = GetUserRecalculateFromDate(u, userStatus, now);
                        DateTime today = now.Date;
                        TAWorktimesNavigator navigator = new TAWorktimesNavigator(u.Id, recalculateFrom, today, true, true);
                        // The yearly reset runs before the day is closed and again after the
                        // recompute, so the saldo reflects the recomputed days.
                        if (isNewYear)
                        {
                            SetNewYearLeaveAndSaldo(u, now.Year, false, false, navigator);
                        }
                        // Read before SetUserStatusNEWDAY, because that call can reinitialise and
                        // save the status.
                        bool daySumCondition = userStatus.IsDaySumCondition;
                        bool dayClosed = SetUserStatusNEWDAY(userStatus, navigator, now, now, 0, true);
                        DateTime unlockedFrom;
                        // Only the unlocked part of the range is recomputed; unlockedFrom comes
                        // from the lock check.
                        if (!IsEditingLocked(u.Id, recalculateFrom, today, out unlockedFrom))
                        {
                            // When the day-sum condition held and the day was closed inside the
                            // unlocked range, the start day's worktimes are deleted before the
                            // recompute rebuilds them.
                            if (daySumCondition && dayClosed && unlockedFrom <= userStatus.StartDay)
                            {
                                navigator.Delete(userStatus.StartDay, userStatus.StartDay, true);
                            }
                            // The recompute skips manual records rather than overwriting or
                            // deleting them, and it checks month locking.
                            RecomputeInputInfo recomputeInfo = new RecomputeInputInfo()
                            {
                                CallerSessionData = null,
                                UserId = u.Id,
                                Now = now,
                                StartDay = unlockedFrom,
                                EndDay = today,
                                SkipManual = true,
                                OverwriteManual = false,
                                DeleteManual = false,
                                CheckMonthLocking = true,
                                WorktimesNavigator = navigator
                            };
                            Recompute(recomputeInfo);
                        }
                        if (isNewYear)
                        {
                            SetNewYearLeaveAndSaldo(u, now.Year, false, false, navigator);
                        }
                        // Missed-shift notification needs both the configuration flag and the
                        // shifts add-on license.
                        if (CodeksConfigManager.isTaCheckShiftOnEntry && navigator.HasCodeksAddonShiftsLicense)
                        {
                            DateTime yesterday = now.Date.AddDays(-1);
                            // Only yesterday's shift is checked, and only when it is set to send
                            // mail and its timetable has positive work hours for that day.
                            Shift shift = navigator.GetShift(0, yesterday, null);
                            if (shift != null && shift.SendMail)
                            {
                                int timetableId = navigator.GetShiftTimetableId(shift.Id, yesterday);
                                if (timetableId > 0)
                                {
                                    Timetable timetable = TimetablesRepository.Get(timetableId);
                                    if (timetable != null)
                                    {
                                        int workHours = GetTimetableWorkHours(timetable, yesterday);
                                        if (workHours > 0)
                                        {
                                            // Any interval with an in time later than
                                            // DateTime.MinValue counts as an entry, so the notice
                                            // goes out only when yesterday has none at all.
                                            bool hasEntry = navigator.GetAllDayIntervals(yesterday).Any(w => w.InTime > DateTime.MinValue);
                                            if (!hasEntry)
                                            {
                                                ShiftsRepository.NotifyUserMissedShift(u);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        transaction.Commit();
                    }
                }
            });
            // Controller counters are updated once, after all users have been processed.
            if (CodeksConfigManager.ShowPresenceOnController)
            {
                TAUserStatusRepository.SetCounterOnTAControllers();
            }
            SaldoTransferRequestRepository.CheckForExpiredRequests();
            log.LogMessage(Message.TADebug, "OUT", "isNewYear = " + isNewYear.ToString(), "SetUsersStatusNEWDAY", null, 10);
        }

        /// <summary>
        /// Periodic pass that ends expired real-time auto-exit pairs for every time-attendance user
        /// who has a stored status, each under the user's write lock and its own transaction.
        /// </summary>
        public static void CheckAutoExitIntervals(DateTime now)
        {
            List<User> users = UsersRepository.GetTAUsers(0, 0);
            OperationParallelData parallelData = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);
            Parallel.ForEach(users, parallelData.parallelOptions, user =>
            {
                // Users without a status are skipped before the lock is taken.
                TAUserStatus userStatus = TAUserStatusRepository.GetForUserIfExists(user.Id, false);
                if (userStatus == null)
                    return;
                using (user.Locker.ObjectWriteLock())
                {
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        // A null navigator makes CloseAutoExitInterval build one starting at the
                        // status's start day.
                        CloseAutoExitInterval(userStatus, null, now, true);
                        transaction.Commit();
                    }
                }
            });
        }

        /// <summary>
        /// Ends an open pair interval whose real-time auto-exit moment has passed by writing a
        /// synthetic exit. Returns true once an exit was attempted and the status saved, and false
        /// when any precondition fails.
        /// </summary>
        private static bool CloseAutoExitInterval(TAUserStatus userStatus, TAWorktimesNavigator worktimesNavigator, DateTime now, bool isRealTime)
        {
            // Only an in-progress, present user who is not in house and has a pair interval
            // qualifies.
            if (userStatus.IsFirstEvent || !userStatus.IsPresent || userStatus.IsInHouse || userStatus.PairInterval == null)
                return false;

            DateTime exitTime;
            switch (userStatus.PairInterval.AutoToModifier)
            {
                case AutoToModifierType.RealTimeTimeOfDay:
                    // For a time-of-day rule, AutoTo is minutes after midnight. An entry at 07:30
                    // with AutoTo 960 exits at 16:00 the same day.
                    if (userStatus.PairInTime.TimeOfDay.TotalMinutes <= userStatus.PairInterval.AutoTo)
                    {
                        exitTime = userStatus.PairInTime.Date.AddMinutes(userStatus.PairInterval.AutoTo);
                    }
                    else if (userStatus.PairInTime.TimeOfDay.TotalMinutes >= TASettings.NightWork.TotalMinutes && userStatus.PairInterval.AutoTo < TASettings.NightWorkNewDay.TotalMinutes)
                    {
                        // An entry at or after night-work start whose AutoTo falls before the
                        // night-work new-day offset exits at that time on the next day. Any other
                        // entry after AutoTo is left open.
                        exitTime = userStatus.PairInTime.Date.AddMinutes(userStatus.PairInterval.AutoTo).AddDays(1);
                    }
                    else
                    {
                        return false;
                    }
                    break;
                case AutoToModifierType.RealTimeDuration:
                    // For a duration rule, the exit is the pair entry plus AutoTo minutes; for
                    // example, 08:00 plus 480 gives 16:00.
                    exitTime = userStatus.PairInTime.AddMinutes(userStatus.PairInterval.AutoTo);
                    break;
                // Other modifiers are not handled in real time; they are left to the day-close
                // logic.
                default:
                    return false;
            }

            if (now < exitTime)
                return false;

            // A navigator is created on demand for callers that pass none.
            if (worktimesNavigator == null)
                worktimesNavigator = new TAWorktimesNavigator(userStatus.userId, userStatus.StartDay);

            // Both the day record and the last subinterval must be open (with an in time and no
            // out time); otherwise there is nothing to close.
            Worktime dayWorktime = worktimesNavigator.GetLastDayInterval(userStatus.StartDay);
            if (dayWorktime == null || !dayWorktime.HasInTime || dayWorktime.HasOutTime)
                return false;

            Worktime subinterval = worktimesNavigator.GetLastSubinterval(userStatus.StartDay);
            if (subinterval == null || !subinterval.HasInTime || subinterval.HasOutTime)
                return false;

            Worktime dayInterval;
            // When the last day record is not itself the day master, the day interval is looked up
            // separately, so its present sum can be used.
            if (dayWorktime.master == WorktimesRecordType.Day)
                dayInterval = dayWorktime;
            else
                dayInterval = worktimesNavigator.GetDayInterval(userStatus.StartDay);

            HardwareEvent hwEvent = HardwareEventsRepository.Select(subinterval.EventInHweId)?.Clone();
            if (hwEvent == null)
            {
                hwEvent = new HardwareEvent(now);
                hwEvent.UserId = subinterval.UserId;
                hwEvent.PlaceId = subinterval.EventInPlaceId;
                hwEvent.EventSource = subinterval.InChanged ? EventSource.ManualEdit : EventSource.AutoGenerated;
            }
            // The exit time is the latest of the day's last entry, the pair entry and the computed
            // exit, so the exit is never placed before an entry.
            hwEvent.EventTime = DateTimeUtils.MaxOrDefault(new DateTime?[] { userStatus.DayLastEntry, userStatus.PairInTime, exitTime });

            EventContext context = new EventContext(hwEvent, worktimesNavigator.User, worktimesNavigator, userStatus, new List<Permit>(), new List<OvertimeAnnounce>(), dayInterval.PresentSumTime, false, isRealTime, null, null, null, null);
            // Only the out time is adjusted here, with overtime and work schedule treated as
            // unused, and the first returned interval is taken.
            IntervalDuration duration = GetLatenessIntervals(context.UserStatus.PairInterval, context.UserStatus.DayQuotaPlaceId, context.UserStatus.DayEntryPlaceId, false, true, context.StartDay, context.UserStatus.PairInTime, context.Event.EventTime, context.UserStatus.DayLastEntry, context.UserStatus.DayExit, context.TANavigator, context.OvertimeAnnounce, context.WorkSchedule, false, false).FirstOrDefault();
            // The pair exit is written only when the adjusted in time does not follow the out
            // time; the status is still saved and true returned either way.
            if (duration.InTime <= duration.OutTime)
            {
                context.UserStatus.SetPairExit(context.Event, duration.Interval, context.StartDay, duration.InTime, duration.EventInTime, duration.OutTime, duration.EventOutTime);
                TAEventCalculator.WriteToWorktimes(context, context.UserStatus, WorktimesRecordType.Interval, duration.Interval, context.StartDay);
            }
            TAUserStatusRepository.Save(userStatus);
            return true;
        }

        /// <summary>
        /// Writes an automatic day exit for a user still present at day close, with the exit time
        /// derived from the pair interval's AutoTo rule and capped at the worktime limit. Returns
        /// true only when the day exit was written; unusable states go to the error path or return
        /// false.
        /// </summary>
        private static bool ComputeWorkHoursCloseDay(TAUserStatus userStatus, TAWorktimesNavigator worktimesNavigator, DateTime closingDate, bool isRealTime)
        {
            User user = UsersRepository.GetUser(userStatus.userId);
            // Missing or non-time-attendance users are never closed.
            if (user == null || !user.IsTimeAttendance)
                return false;

            log.LogMessage(Message.TADebug, "IN", user.ToString(), "ComputeWorkHoursCloseDay", null, 10);
            if (userStatus.IsFirstEvent || !userStatus.IsPresent)
                return false;

            Worktime dayWorktime = worktimesNavigator.GetLastDayInterval(closingDate);
            if (dayWorktime == null || !dayWorktime.HasInTime || dayWorktime.HasOutTime)
                return false;
            // A user still in house at this point is not given an exit; the open day is marked
            // with an out-time error instead.
            if (userStatus.IsInHouse)
                return ComputeWorkHoursCloseDayError(worktimesNavigator, dayWorktime, userStatus);

            Worktime subinterval = worktimesNavigator.GetLastSubinterval(closingDate);
            if (subinterval == null || !subinterval.HasInTime || subinterval.HasOutTime)
                return false;

            Worktime dayInterval;
            if (dayWorktime.master == WorktimesRecordType.Day)
                dayInterval = dayWorktime;
            else
                dayInterval = worktimesNavigator.GetDayInterval(closingDate);

            // The day statistic is resolved up front; it is used both for the temporary sum
            // recalculation and for the final day exit.
            Statistic dayStatistic = TAEventCalculator.GetDayStatistic(worktimesNavigator, userStatus, TASettings.IntervalSysEntryExit);
            int exitMinutes = userStatus.PairInterval.AutoTo;
            DateTime exitTime;
            AutoToModifierType modifier = userStatus.PairInterval.AutoToModifier;
            switch (modifier)
            {
                case AutoToModifierType.TimeOfDay:
                    // For work-schedule intervals, the exit is the schedule's end; without a
                    // schedule the day stays open.
                    if (userStatus.PairInterval.WorkSchedule)
                    {
                        WorkSchedule workSchedule = worktimesNavigator.GetWorkSchedule(userStatus.PairEntryPlaceId, userStatus.PairEntryEvent);
                        if (workSchedule == null)
                        {
                            return false;
                        }
                        exitTime = workSchedule.EndTime;
                        break;
                    }
                    exitTime = userStatus.PairInTime.Date.AddMinutes(userStatus.PairInterval.AutoTo);
                    // The time-of-day exit moves to the next day when the pair began at or after
                    // it, the last entry is on or after the pair's date and at or after night-work
                    // start, and AutoTo lies before the night-work new-day offset.
                    if (userStatus.PairInTime >= exitTime
                        && userStatus.DayLastEntry.Date >= userStatus.PairInTime.Date
                        && userStatus.DayLastEntry >= userStatus.DayLastEntry.Date.Add(TASettings.NightWork)
                        && userStatus.PairInterval.AutoTo < TASettings.NightWorkNewDay.TotalMinutes)
                    {
                        exitTime = exitTime.AddDays(1);
                    }
                    break;
                // Both modifiers measure from the day's in time; WorkObligation additionally adds
                // the day's obligation minutes to AutoTo.
                case AutoToModifierType.WorkObligation:
                case AutoToModifierType.Duration:
                    if (modifier == AutoToModifierType.WorkObligation)
                        exitMinutes += dayInterval.WorkObligation;
                    // The day record is temporarily closed at the pair entry under the day
                    // statistic so RecalculateSum yields the present time so far; the finally
                    // block restores both fields even if the recalculation throws.
                    DateTime savedOutTime = dayWorktime.OutTime;
                    int savedStatId = dayWorktime.StatId;
                    try
                    {
                        dayWorktime.OutTime = userStatus.PairInTime;
                        dayWorktime.StatId = dayStatistic.Id;
                        RecalculateSum(dayWorktime.UserId, dayWorktime.startDay, dayWorktime.startDay, true, false, worktimesNavigator);
                        // Adds the span from day in time to pair entry minus the present minutes,
                        // i.e. the absent time. With in 08:00, pair entry 12:00 and 200 present
                        // minutes, 40 minutes are added, so AutoTo 480 exits at 16:40.
                        exitMinutes += DateTimeUtils.TimeDuration(dayWorktime.OutTime, dayWorktime.InTime) - dayInterval.PresentSumTime;
                    }
                    finally
                    {
                        dayWorktime.OutTime = savedOutTime;
                        dayWorktime.StatId = savedStatId;
                    }
                    exitTime = dayWorktime.InTime.AddMinutes(exitMinutes);
                    break;
                // Unknown modifiers cannot yield an exit time and take the error path.
                default:
                    return ComputeWorkHoursCloseDayError(worktimesNavigator, dayWorktime, userStatus);
            }

            // As in the real-time path, the exit is never earlier than the last entry or the pair
            // entry.
            exitTime = DateTimeUtils.MaxOrDefault(new DateTime?[] { userStatus.DayLastEntry, userStatus.PairInTime, exitTime });
            HardwareEvent hwEvent = HardwareEventsRepository.Select(subinterval.EventInHweId)?.Clone();
            if (hwEvent == null)
            {
                hwEvent = new HardwareEvent(DateTime.Now);
                hwEvent.UserId = subinterval.UserId;
                hwEvent.PlaceId = subinterval.EventInPlaceId;
                hwEvent.EventSource = subinterval.InChanged ? EventSource.ManualEdit : EventSource.AutoGenerated;
            }
            hwEvent.EventTime = exitTime;

            EventContext context = new EventContext(hwEvent, user, worktimesNavigator, userStatus, new List<Permit>(), new List<OvertimeAnnounce>(), dayInterval.PresentSumTime, false, isRealTime, null, null, null, null);
            // The worktime limit can cut the exit short. The exit then uses the limit time and a
            // limit-exceeded text, and the part beyond the limit is later recorded as an error
            // pair.
            DateTime limitTime = TAEventCalculator.GetWorktimeLimitTimeExit(context, hwEvent.EventTime);
            string exitText = TranslatedStrings.AutoExit.Translate(user.Language) + " " + context.UserStatus.PairInterval.Text;
            bool limitExceeded = false;
            if (limitTime < hwEvent.EventTime)
            {
                hwEvent.EventTime = limitTime;
                exitText = TranslationManager.Translate("ta_upper_worktime_limit_exceeded", null, user.Language);
                limitExceeded = true;
            }
            // Lateness intervals are added with only the out time adjustable and both overtime and
            // work schedule treated as unused.
            TAEventCalculator.AddLatenessIntervals(context, context.UserStatus.PairInterval, false, true, context.UserStatus.PairInTime, context.Event.EventTime, false, false);
            // The day exit is written only if the status reports the user in house after the
            // lateness step.
            if (!context.UserStatus.IsInHouse)
                return false;

            if (limitExceeded)
            {
                // The error pair spans from the limit time to the uncapped exit time, so the cut
                // minutes stay visible.
                context.UserStatus.SetPairError(context.Event, TASettings.IntervalSysError, context.StartDay, limitTime, exitTime);
                TAEventCalculator.WriteToWorktimes(context, context.UserStatus, WorktimesRecordType.Interval, TASettings.IntervalSysError, context.StartDay);
            }
            // The day exit is written with the possibly capped event time and the chosen text,
            // then persisted as a Day record.
            context.UserStatus.SetDayExit(context.Event, context.UserStatus.Interval, dayStatistic, context.StartDay, context.Event.EventTime, exitText, limitExceeded);
            TAEventCalculator.WriteToWorktimes(context, context.UserStatus, WorktimesRecordType.Day, context.UserStatus.Interval, context.StartDay);
            TAUserStatusRepository.Save(userStatus);
            return true;
        }

        /// <summary>
        /// Marks the open day record's out time as erroneous, mirrors that flag into the status's
        /// exit-error field and saves both.
        /// </summary>
        private static bool ComputeWorkHoursCloseDayError(TAWorktimesNavigator worktimesNavigator, Worktime dayWorktime, TAUserStatus taStatus)
        {
            dayWorktime.OutTimeError = true;
            worktimesNavigator.Save(dayWorktime);
            taStatus.isExitError = dayWorktime.OutTimeError;
            TAUserStatusRepository.Save(taStatus);
            // Returns the negation of the error flag, which is false right after it has been set.
            return !dayWorktime.OutTimeError;
        }

        /// <summary>
        /// Year-reset overload for callers without a navigator; it loads the user's timetable as of
        /// 1 December of the previous year.
        /// </summary>
        public static void SetNewYearLeaveAndSaldo(User user, int forYear, bool onlyLeave, bool onlyOldLeave, DateTime now)
        {
            Timetable timetable = TimetablesRepository.GetTimetableForUser(user.Id, new DateTime(forYear - 1, 12, 1));
            SetNewYearLeaveAndSaldo(user, forYear, onlyLeave, onlyOldLeave, now, timetable);
        }

        /// <summary>
        /// Navigator-based overload: it takes the timetable for 1 December of the previous year and
        /// the reference time from the navigator.
        /// </summary>
        public static void SetNewYearLeaveAndSaldo(User user, int forYear, bool onlyLeave, bool onlyOldLeave, TAWorktimesNavigator worktimesNavigator)
        {
            Timetable timetable = worktimesNavigator.GetTimetable(0, new DateTime(forYear - 1, 12, 1), null);
            SetNewYearLeaveAndSaldo(user, forYear, onlyLeave, onlyOldLeave, worktimesNavigator.Now, timetable);
        }

        /// <summary>
        /// Sets the user's opening leave, carried-over leave and yearly transfer limits for forYear
        /// from the previous year's data. onlyLeave restricts the update to Leave, onlyOldLeave to
        /// OldLeave; setting both updates neither field before saving.
        /// </summary>
        private static void SetNewYearLeaveAndSaldo(User user, int forYear, bool onlyLeave, bool onlyOldLeave, DateTime now, Timetable timetable)
        {
            // Years not after the initial revision date's year are rejected with a warning, and
            // nothing is saved.
            if (forYear > AccessRevision.InitialRevisionDate.Year)
                log.LogMessage(Message.TADebug, "IN " + forYear.ToString() + " user " + user.LastAndFirstName, "", "SetNewYearLeaveAndSaldo", null, 10);
            else
            {
                log.LogMessage(Message.TAWarning, "SetNewYearLeaveAndSaldo rejected for too old period" + forYear.ToString() + " user " + user.LastAndFirstName, "", "SetNewYearLeaveAndSaldo");
                return;
            }

            // Month index 0 selects the year's saldo record that receives the values.
            UserSaldo saldo = UserSaldoRepository.GetUserSaldoForMonth(user.Id, forYear, 0, false, false);
            DateTime lastMonth = new DateTime(forYear - 1, 12, 1);
            // Year data is read for December of the previous year with the given time and
            // timetable.
            UserYearData yearData = UserSaldoRepository.GetUserYearData(user.Id, lastMonth, now, timetable);
            if (!onlyOldLeave)
            {
                // A user whose time attendance started in the previous year gets TotalLeave;
                // everyone else gets Leave.
                if (user.TAStartDate.Year + 1 == forYear)
                {
                    saldo.Leave = yearData.TotalLeave;
                }
                else
                {
                    saldo.Leave = yearData.Leave;
                }
            }
            if (!onlyLeave)
            {
                // Carried-over leave is the previous year's leave minus what was used; for
                // example, 25 minus 18 leaves 7.
                saldo.OldLeave = yearData.Leave - yearData.UsedLeave;
            }
            // Transfer limits and flags are copied only when neither restriction flag is set.
            if (!onlyLeave && !onlyOldLeave)
            {
                saldo.MonthlyPlus = yearData.MaxMonthlyTransfer;
                saldo.Plus = yearData.MaxTransfer;
                saldo.CanNegativePlus = yearData.CanNegativePlus;
                saldo.EnableSaldoTransferCut = yearData.EnableSaldoTransferCut;
                // A value of -1 is kept as-is; any other maximum is multiplied by 60, so 10
                // becomes 600.
                saldo.Overtime = yearData.MaxOvertime == -1 ? -1 : yearData.MaxOvertime * 60;
                saldo.Stimulation = yearData.MaxStimulation == -1 ? -1 : yearData.MaxStimulation * 60;
            }
            UserSaldoRepository.Update(saldo);
        }
    }
}
