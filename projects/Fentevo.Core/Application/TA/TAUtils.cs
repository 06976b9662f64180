/*
 * Computes time-attendance figures for a user's days and writes some of them back to stored
 * records. It derives worked minutes from a day's entry and exit, and lunch and drive counts from
 * modes that the timetable sets or inherits from the global TASettings. It also builds drive-route
 * summaries, carries running saldos from day to day, counts restricted time-cut minutes not
 * covered by absences, and reads daily work obligation from a weekday timetable or a monthly
 * calendar. The batch recalculation loads TASettings first, then works through the users one at a
 * time, each under a write lock, and hands every date range to a TAWorktimesNavigator. The
 * per-user overload does not load TASettings itself, so those values must already be loaded when
 * it is called directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.FentevoLib.Utils;
using System.Runtime.CompilerServices;
using Fentevo.FentevoLib;
using System.Dynamic;
using static Fentevo.Domain.Timetable;

namespace Fentevo.Application.TA
{
    /// <summary>
    /// Implementuje pro TA výpočty a rekalkulaci
    /// </summary>
    public partial class TAUtils
    {
        /// <summary>
        /// DateTime.MinValue marks an unset time in this class; because default(DateTime) equals
        /// MinValue, an omitted optional DateTime argument also counts as unset.
        /// </summary>
        public static bool IsNull(DateTime value)
        {
            return value == DateTime.MinValue;
        }

        /// <summary>
        /// Computes the sumTime for given data.
        /// </summary>
        /// <param name="us"></param>
        /// <param name="infoExitTime"></param>
        /// <returns>in minutes. If zero, this indicates an error or an empty day. If greater than the maximum, the maximum is used</returns>
        public static int ComputeSumDuration(TAUserStatus us, DateTime infoExitTime = default)
        {
            int SumTime = 0;

            // A day with no entry has no start point, so the result is 0 whatever the exit values
            // are.
            if (TAUtils.IsNull(us.DayEntry))
            {
                // den je bez vstupu, DayEntry je prázdný, vypočítat délku dne není možné
                return 0;
            }

            // The day needs either a real exit or a supplied infoExitTime, otherwise 0 is
            // returned.
            if (TAUtils.IsNull(us.DayExit) && TAUtils.IsNull(infoExitTime))
            {
                // den má vstup, ale nemá výstup, vypočítat délku dne není možné
                return 0;
            }

            // pokud je zadaný Exit, vypočítá se k němu SumTime
            // pokud je zadaný InfoExitTime, vypočítá se k němu SumTime

            if (TAUtils.IsNull(us.DayExit))
            {
                // infoExitTime is used only when there is no real exit, and only if it falls after
                // the entry; an earlier or equal value leaves SumTime at 0.
                if (infoExitTime > us.DayEntry)
                {
                    SumTime = Fentevo.FentevoLib.Utils.DateTimeUtils.TimeDuration(infoExitTime, us.DayEntry);
                }
            }
            else
            {
                // A recorded DayExit always wins, and any infoExitTime is ignored. The later time
                // is passed first and the entry second. The result is then capped at
                // CONST_MAX_SUMTIME, so a too-long day reports the cap rather than 0.
                SumTime = Fentevo.FentevoLib.Utils.DateTimeUtils.TimeDuration(us.DayExit, us.DayEntry);
            }

            // clips sumTime at the maximum.
            if (SumTime > TASettings.CONST_MAX_SUMTIME)
                SumTime = TASettings.CONST_MAX_SUMTIME;

            return SumTime;
        }

        /// <summary>
        /// Batch recalculation for every TA user. Statistics and intervals are loaded once, before
        /// any user is processed. The upper bound date3 is the last day of the current year plus
        /// two years.
        /// </summary>
        public static void RecalculateDailySums(DateTime now)
        {
            TASettings.LoadSystemStatisticsAndIntervals();
            List<User> users = UsersRepository.GetTAUsers(0, 0);
            DateTime date1 = now.Date;
            DateTime date2 = AccessRevision.InitialRevisionDate;
            DateTime date3 = DateTimeUtils.GetLastDayOfYear(date1).AddYears(2);
            List<Statistic> leaves = StatisticsRepository.GetLeaves();
            // Gets, for each user id, the last day in [today, date3] that has one of the leave
            // statistics. This lets a planned future leave extend the recalculation beyond today.
            Dictionary<int, DateTime> lastDaysWithStatistics = WorktimesRepository.GetLastDaysWithStatistics(date1, date3, leaves.Select(s => s.Id).ToList());
            // Users are handled in ascending Id order. Each user's write lock is held for that
            // user's whole recalculation, so other writers to the same user wait until it
            // finishes.
            foreach (User user in users.OrderBy(u => u.Id))
            {
                using (user.Locker.ObjectWriteLock())
                {
                    // The range starts at the first day of the month that holds the user's
                    // TAStartDate, after that date is bounded by InitialRevisionDate and date3.
                    DateTime dayFrom = DateTimeUtils.GetFirstDayOfMonth(DateTimeUtils.Clamp(user.TAStartDate, date2, date3));
                    // The range ends at the last day of the month of the user's last leave day, or
                    // of the current month if the user has none. For example, a leave on the 10th
                    // two months ahead extends the range to the end of that month.
                    DateTime dayTo = DateTimeUtils.GetLastDayOfMonth(lastDaysWithStatistics.TryGetValue(user.Id, out var value) ? value : date1);
                    TAUtils.RecalculateDailySums(user, dayFrom, dayTo, now);
                }
            }
        }

        /// <summary>
        /// Limits the requested range to dates that are valid for the user, then builds a navigator
        /// over exactly that range. The work is passed on to the navigator overload, along with any
        /// settingIds.
        /// </summary>
        public static void RecalculateDailySums(
          User user,
          DateTime dateFrom,
          DateTime dateTo,
          DateTime now,
          params int[] settingIds)
        {
            // The lower bound is the user's TAStartDate, kept between InitialRevisionDate and
            // today. A start date in the future therefore still allows recalculation from today.
            DateTime date1 = DateTimeUtils.Clamp(user.TAStartDate, AccessRevision.InitialRevisionDate, now.Date);
            DateTime date2 = DateTimeUtils.GetLastDayOfYear(now).AddYears(2);
            // Both requested dates are forced into [date1, date2], so a request that lies wholly
            // outside that window shrinks to one of its edges.
            DateTime date3 = DateTimeUtils.Clamp(dateFrom, date1, date2);
            DateTime date4 = DateTimeUtils.Clamp(dateTo, date1, date2);
            // The navigator loads the worktimes for date3..date4 only, so the days recalculated
            // below must stay inside that range.
            TAWorktimesNavigator navigator = new(user.Id, date3, date4, false, false, now);
            TAUtils.RecalculateDailySums(navigator, date3, date4, DateTime.MaxValue, DateTime.MinValue, settingIds);
        }

        /// <summary>
        /// Gets a value of parameter LunchCountMode. Appends the default valu from TASettings if needed.
        /// </summary>
        /// <param name="timetable"></param>
        /// <returns></returns>
        private static LunchCountModeType GetLunchCountMode(Timetable timetable)
        {
            // DEPARTMENTDEFAULT means the timetable defers to the global TASettings value.
            if (timetable.LunchCountMode == LunchCountModeType.DEPARTMENTDEFAULT)
                return TASettings.LunchCountMode;
            else
                return timetable.LunchCountMode;
        }

        /// <summary>
        /// Computes the lunch counts of the day
        /// </summary>
        /// <param name="navigator"></param>
        /// <param name="dayMaster"></param>
        /// <param name="timetable"></param>
        /// <param name="presentSumTime"></param>
        private static void RecalculateLunchCount(TAWorktimesNavigator navigator, Worktime dayMaster, Timetable timetable, int presentSumTime)
        {
            // determine a LunchCount
            dayMaster.LunchCount = 0;
            // All three lunch outputs are reset first, so a mode that sets nothing (NEVER) leaves
            // the day with zero lunches rather than stale values.
            dayMaster.Lunch2Count = 0;
            dayMaster.Lunch2Minutes = 0;

            LunchCountModeType mode = GetLunchCountMode(timetable);
            switch (mode)
            {
                case LunchCountModeType.OFF:
                    // OFF (also reached from ONCE, default and TIMEINTERVALYES) can give up to two
                    // ordinary lunches: one at LunchTreshold and, when CountSecondLunch is on, a
                    // second at SecondLunchTreshold.
                    if (presentSumTime >= TASettings.LunchTreshold)
                        dayMaster.LunchCount++;
                    if (TASettings.CountSecondLunch && presentSumTime >= TASettings.SecondLunchTreshold)
                        dayMaster.LunchCount++;
                    break;
                // PRIORITYSECOND gives exactly one lunch: a Lunch2Count when SecondLunchTreshold
                // is reached, otherwise an ordinary one at LunchTreshold.
                case LunchCountModeType.PRIORITYSECOND:
                    if (presentSumTime >= TASettings.SecondLunchTreshold)
                        dayMaster.Lunch2Count++;
                    else if (presentSumTime >= TASettings.LunchTreshold)
                        dayMaster.LunchCount++;

                    break;
                // timetable.LeaveDayHours is compared directly with the day's present minutes
                // here.
                case LunchCountModeType.MINUTES:
                    int workObligationMinutes = timetable.LeaveDayHours;

                    if (presentSumTime >= TASettings.LunchTreshold)
                        dayMaster.LunchCount++;

                    if (presentSumTime >= TASettings.SecondLunchInHoursTreshold &&
                        presentSumTime > workObligationMinutes)
                    {
                        // Only whole hours beyond the obligation count, expressed in minutes. With
                        // an obligation of 480: 600 present gives (120/60)*60 = 120; 590 gives 60;
                        // 530 gives 0.
                        dayMaster.Lunch2Minutes = ((presentSumTime - workObligationMinutes) / 60) * 60;
                    }
                    break;
                case LunchCountModeType.NEVER:
                    // do not set it!
                    break;

                // Below SecondLunchTreshold the MINUTES rules apply; at or above it the OFF rules
                // apply.
                case LunchCountModeType.TIMEINTERVALYES:
                    if (presentSumTime < TASettings.SecondLunchTreshold)
                        goto case LunchCountModeType.MINUTES;
                    goto case LunchCountModeType.OFF;

                case LunchCountModeType.WITHOUTSECOND:
                    if (presentSumTime >= TASettings.LunchTreshold)
                        dayMaster.LunchCount++;

                    break;


                // ONCE, and any value that is not listed, including a DEPARTMENTDEFAULT left in
                // TASettings, is counted like OFF.
                case LunchCountModeType.ONCE:
                default:
                    goto case LunchCountModeType.OFF;
            }
        }

        /// <summary>
        /// Gets a value of parameter DriveCountMode. Appends the default valu from TASettings if needed.
        /// </summary>
        /// <param name="timetable"></param>
        /// <returns></returns>
        private static DriveCountModeType GetDriveCountMode(Timetable timetable)
        {
            if (timetable.DriveCountMode == DriveCountModeType.DEPARTMENTDEFAULT)
                return TASettings.DriveCountMode;
            else
                return timetable.DriveCountMode;
        }

        /// <summary>
        /// Computes stats.DriveCount according to the drive count mode of the timetable.
        /// </summary>
        /// <param name="navigator"></param>
        /// <param name="dayMaster"></param>
        /// <param name="timetable"></param>
        /// <param name="presentCount"></param>
        private static void RecalculateDriveCount(TAWorktimesNavigator navigator, Worktime dayMaster, Timetable timetable, int presentCount)
        {
            // determine a DriveCount
            dayMaster.DriveCount = 0;

            // DriveCount is reset to 0 before the switch, so NEVER and a zero presentCount leave
            // no drives.
            DriveCountModeType mode = GetDriveCountMode(timetable);
            switch (mode)
            {
                // ONCE gives one drive if there was any presence, e.g. presentCount 3 gives 1 and
                // 0 gives 0.
                case DriveCountModeType.ONCE:
                    dayMaster.DriveCount = Math.Min(presentCount, 1);
                    break;
                case DriveCountModeType.TWICE:
                    if (presentCount == 0) goto case DriveCountModeType.NEVER;
                    dayMaster.DriveCount = 2;
                    if (navigator.IsAutoEntry(dayMaster.startDay)) dayMaster.DriveCount--;
                    if (navigator.IsAutoExit(dayMaster.startDay)) dayMaster.DriveCount--;
                    break;
                case DriveCountModeType.DRIVEROUTE:
                    dayMaster.DriveCount = presentCount;
                    break;
                case DriveCountModeType.NEVER:
                    break;
                // Any mode that is not listed, including DEPARTMENTDEFAULT if TASettings itself
                // holds it, behaves like ONCE.
                default:
                    goto case DriveCountModeType.ONCE;
            }
        }

        /// <summary>
        /// Adds the day's inbound and outbound drive route data to userData.UserDrivesSummary. For
        /// public-transport legs it records the receipt amount instead.
        /// </summary>
        private static void ComputeDriveRoutes(
            TAWorktimesNavigator navigator,
            Worktime worktime,
            ref UserAttendanceData userData)
        {
            // set flags. drivingRoute is null if no route defined.
            DriveRouteSet driveRoute = navigator.GetDriveRoute(worktime.startDay);

            // The day is skipped when it has no drive route, when its sumtime is 0, or when its
            // statistic does not exist or is not a drive-counting one.
            if (driveRoute == null) return; // no drive is defined for dy
            if (worktime.sumtime == 0) return; // it is an absent day event though. We omit it.
            if (StatisticsRepository.GetById(worktime.StatId)?.CountDrive != true) return;  // can only compute drive for drive statistics

            // When the department or its default passage is missing, defaultPassageId is 0. Any
            // place id that is not set then falls back to 0.
            int defaultPassageId = DepartmentsRepository.Get(userData.User.DepartmentId)?.DefaultPassageId ?? 0;
            // vuyuziti IN akce               // out vyuzit pokud neni defaultni      //jinak default passage
            int eventInPlace = worktime.EventInPlaceId > 0 ? worktime.EventInPlaceId : defaultPassageId;
            int eventOutPlace = worktime.EventOutPlaceId > 0 ? worktime.EventOutPlaceId : defaultPassageId;
            // Route data for the entry place is looked up as inbound first, then as outbound. The
            // exit place below uses the reverse order, so a place defined in only one direction
            // still matches.
            DriveRouteData inData = navigator.GetDriveRouteDataIn(driveRoute.Id, eventInPlace) ?? 
                                    navigator.GetDriveRouteDataOut(driveRoute.Id, eventInPlace);
            // A leg is added as a driven route when the route is not public transport at all, or
            // when this leg is not by public transport.
            if (inData != null &&
                ((driveRoute.UsesPublicTransport && !inData.IsByPublicTransport) || !driveRoute.UsesPublicTransport))
            {
                userData.UserDrivesSummary.AddDriveRoute(inData);
            } else if (driveRoute.UsesPublicTransport && inData != null && inData.IsByPublicTransport)
            {
                // For a public-transport leg, the valid receipt for the day sets
                // PublicTransportCost. This assigns rather than adds, so when both legs qualify
                // the value is written twice with the same amount.
                UserDocument userDocument = navigator.GetValidDrivePeriodReceipt(worktime.startDay);
                if (userDocument != null)
                    userData.UserDrivesSummary.PublicTransportCost = userDocument.Amount;
            }
            DriveRouteData outData =    navigator.GetDriveRouteDataOut(driveRoute.Id, eventOutPlace) ?? 
                                        navigator.GetDriveRouteDataIn(driveRoute.Id, eventOutPlace);
            if (outData != null &&
                ((driveRoute.UsesPublicTransport && !outData.IsByPublicTransport) || !driveRoute.UsesPublicTransport))
            {
                userData.UserDrivesSummary.AddDriveRoute(outData);
            } else if (driveRoute.UsesPublicTransport && outData != null && outData.IsByPublicTransport)
            {
                UserDocument userDocument = navigator.GetValidDrivePeriodReceipt(worktime.startDay);
                if (userDocument != null)
                    userData.UserDrivesSummary.PublicTransportCost = userDocument.Amount;
            }
        }

        /// <summary>
        /// Recomputes the running saldo and comparative saldo for each day, starting from the
        /// previous month's closing values. Each day's result is saved and becomes the base for the
        /// next day.
        /// </summary>
        public static void RecomputeDaySaldos(User user, TAWorktimesNavigator dayworktimes,
            DateTime start, 
            DateTime end,
            int previousMonthSaldo,
            int previousMonthComparativeSaldo)
        {
            // Processing runs from the later of start and TAStartDate up to the earlier of end and
            // yesterday, so today and future days are never updated.
            DateTime startDateMax = DateTimeUtils.MaxOrDefault(start, user.TAStartDate);
            DateTime endDateMin = DateTimeUtils.MinOrDefault(end, DateTime.Today.AddDays(-1));

            // When IsEditingLocked reports the range as locked, nothing is changed. Otherwise its
            // out value replaces startDateMax and may push the first editable day later.
            if (IsEditingLocked(user.Id, startDateMax, endDateMin, out startDateMax))
                return;

            // update turns false when the first editable day was moved past start. Days up to it
            // are then only read, so their stored saldos still feed the running totals.
            bool update = start.Date >= startDateMax.Date;

            int saldo = previousMonthSaldo;
            int comparativeSaldo = previousMonthComparativeSaldo;

            // Master and ChargeDay records are grouped by calendar date and handled in date order.
            // The order matters because each day's saldo builds on the one before.
            foreach (var group in dayworktimes.GetWorktimes(startDateMax, endDateMin,
                         [WorktimesRecordType.Master, WorktimesRecordType.ChargeDay])
                     .GroupBy(w => w.startDay.Date)
                     .OrderBy(g => g.Key))
            {
                // A date without a Master record is skipped entirely, so its ChargeDay records do
                // not enter any saldo.
                Worktime dayMaster = group.FirstOrDefault(w => w.master == WorktimesRecordType.Master);

                if (dayMaster == null)
                    continue;

                DateTime startDay = group.Key;

                // For a locked or unchanged leading day, the stored values are adopted as the
                // carry-forward instead of the previous-month values.
                if (!update && startDay.Date <= startDateMax.Date)
                {
                    saldo = dayMaster.SaldoOnDay;
                    comparativeSaldo = dayMaster.ComparativeSaldoOnDay;
                    continue;
                }

                // The day total adds the Master and ChargeDay records together.
                int sumOutDay = group.Sum(w => w.DayTotal);

                // Compute new values
                dayMaster.SaldoOnDay = saldo + sumOutDay - dayMaster.WorkObligation;
                // Example: a carried saldo of 30, 500 minutes for the day and an obligation of 480
                // give a SaldoOnDay of 50. The comparative saldo uses ComparativeWorkObligation in
                // the same way.
                dayMaster.ComparativeSaldoOnDay = comparativeSaldo + sumOutDay - dayMaster.ComparativeWorkObligation;

                // Each day is saved before the next one is computed, so a failure partway leaves
                // the earlier days already updated.
                dayworktimes.Save(dayMaster);
                saldo = dayMaster.SaldoOnDay;
                comparativeSaldo = dayMaster.ComparativeSaldoOnDay;
            }
        }

        /// <summary>
        /// counts disallowed minutes between expected TimeCut of interval and worktime 
        /// </summary>
        /// <param name="inTime"></param>
        /// <param name="outTime"></param>
        /// <param name="timeCutStart"></param>
        /// <param name="timeCutStop"></param>
        /// <param name="absentIntervals"></param>
        /// <returns></returns>
        private static int CountTimeCut(
            DateTime inTime, DateTime outTime, DateTime timeCutStart, DateTime timeCutStop, List<Worktime> absentIntervals)
        {
            // Any unset time means no overlap can be measured, so the result is 0.
            if (inTime == DateTime.MinValue || outTime == DateTime.MinValue ||
                timeCutStart == DateTime.MinValue || timeCutStop == DateTime.MinValue)
                return 0;

            // The measured window is the overlap of presence [inTime, outTime] with the cut
            // [timeCutStart, timeCutStop].
            DateTime startTime = timeCutStart < inTime ? inTime : timeCutStart;
            DateTime endTime = timeCutStop > outTime ? outTime : timeCutStop;

            // Times are cut to whole minutes by integer tick division, so seconds are dropped
            // before any subtraction.
            long startT = startTime.Ticks / TimeSpan.TicksPerMinute;
            long endT = endTime.Ticks / TimeSpan.TicksPerMinute;
            long totalDuration = endT - startT;

            // Nemá smysl pokračovat, pokud není žádný interval
            if (totalDuration <= 0)
                return 0;

            // Vytvoříme události pro začátky a konce absencí
            var events = new List<Tuple<long, bool>>();

            // Each absence that touches the window is clipped to it and becomes a start event and
            // an end event. Absences that only touch an edge give zero-length pairs.
            foreach (var absent in absentIntervals.Where(w => w.InTime <= endTime && w.OutTime >= startTime))
            {
                DateTime absStart = startTime < absent.InTime ? absent.InTime : startTime;
                DateTime absEnd = endTime > absent.OutTime ? absent.OutTime : endTime;

                long absStartT = absStart.Ticks / TimeSpan.TicksPerMinute;
                long absEndT = absEnd.Ticks / TimeSpan.TicksPerMinute;

                events.Add(Tuple.Create(absStartT, true));  // začátek absence
                events.Add(Tuple.Create(absEndT, false));   // konec absence
            }

            // Seřadíme události podle času
            long totalAbsentNoOverlap = 0;
            int activeCount = 0;
            long currentAbsentStart = 0;

            // A sweep over the sorted events adds the union of the absences, so overlapping
            // absences are subtracted only once. For example, in a 12:00–12:30 window, absences
            // 12:05–12:15 and 12:10–12:20 cover 15 minutes, which leaves 15 disallowed.
            foreach (var ev in events.OrderBy(t => t.Item1))
            {
                long t = ev.Item1;
                bool isStart = ev.Item2;

                if (isStart)
                {
                    // A new covered stretch begins only when no absence was already open.
                    if (activeCount == 0)
                    {
                        currentAbsentStart = t;
                    }
                    activeCount++;
                }
                else
                {
                    // A stretch is added only when the last open absence closes; inner ends just
                    // lower the count.
                    if (activeCount == 1)
                    {
                        totalAbsentNoOverlap += t - currentAbsentStart;
                    }
                    activeCount--;
                }
            }

            // Výsledná zastupitelná časová délka
            return (int)Math.Max(totalDuration - totalAbsentNoOverlap, 0);
        }

        /// <summary>
        /// Counts disallowed minutes for intervals
        /// </summary>
        /// <param name="interval"></param>
        /// <param name="date"></param>
        /// <param name="startDay"></param>
        /// <param name="inTime"></param>
        /// <param name="outTime"></param>
        /// <param name="holidays"></param>
        /// <param name="restdays"></param>
        /// <param name="absentIntervals"></param>
        /// <returns></returns>
        private static int CountTimeCut(Interval interval, DateTime date, DateTime startDay, DateTime inTime, DateTime outTime,
                                        HashSet<DateTime> holidays, HashSet<DateTime> restdays,
                                        List<Worktime> absentIntervals)
        {
            // Works out where the interval's cut window falls relative to date, using its
            // StartMin/StopMin, Plusday and SplitTime flags. The minutes from each window piece
            // are added up.
            int disallowedMinutes = 0;

            DateTime? dateNext = date.AddDays(1);
            // Whether the interval applies is checked separately for the shift's start day, the
            // current date and the next date, each with its holiday and rest-day flags.
            bool startDayActive = TimetablesRepository.IsIntervalActiveOnDate(interval, startDay, holidays.Contains(startDay), restdays.Contains(startDay));
            bool currDateActive = TimetablesRepository.IsIntervalActiveOnDate(interval, date, holidays.Contains(date), restdays.Contains(date));
            bool nextDateActive = TimetablesRepository.IsIntervalActiveOnDate(interval, (DateTime)dateNext, holidays.Contains((DateTime)dateNext), restdays.Contains((DateTime)dateNext));

            DateTime timeCutStart;
            DateTime timeCutStop;

            // StartMin < StopMin means the window lies inside one day. Equal or reversed values
            // are handled as a window that crosses midnight.
            if (interval.StartMin < interval.StopMin) // neprekleneci pres pulnoc
            {
                // With neither flag set, today's window is used only if the interval is active on
                // date.
                if (!interval.Plusday && !interval.SplitTime)
                {
                    if (currDateActive)
                    {
                        // pouzit interval dneska.
                        timeCutStart = date.AddMinutes(interval.StartMin);
                        timeCutStop = date.AddMinutes(interval.StopMin);

                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);
                    }
                }
                else if (interval.Plusday && !interval.SplitTime)
                {
                    // Plusday moves the window to the next calendar day, and it depends on the
                    // start day being active rather than date.
                    if (startDayActive)
                    {
                        // pouzit interval zitra
                        timeCutStart = date.AddDays(1).AddMinutes(interval.StartMin);
                        timeCutStop = date.AddDays(1).AddMinutes(interval.StopMin);

                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);
                    }
                }
                else if (!interval.Plusday && interval.SplitTime)
                {
                    // With SplitTime, presence is replaced by the whole calendar day of date. The
                    // full window is then counted apart from absences, whatever the actual in and
                    // out times.
                    if (currDateActive)
                    {
                        inTime = date;
                        outTime = date.AddDays(1);

                        // pouzit interval dneska.
                        timeCutStart = date.AddMinutes(interval.StartMin);
                        timeCutStop = date.AddMinutes(interval.StopMin);

                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);
                    }
                }
                else if (interval.Plusday && interval.SplitTime)
                {
                    if (!startDayActive && currDateActive)
                    {
                        // When the start day is inactive, the day counts only from the worktime's
                        // outTime, or from midnight if that is earlier, up to the next midnight.
                        inTime = outTime < date ? date : outTime;
                        outTime = date.AddDays(1);

                        // pouzit interval dneska.
                        timeCutStart = date.AddMinutes(interval.StartMin);
                        timeCutStop = date.AddMinutes(interval.StopMin);

                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);
                    }
                    else if (startDayActive && currDateActive)
                    {
                        // When both the start day and date are active, the whole calendar day of
                        // date is used as presence.
                        inTime = date;
                        outTime = date.AddDays(1);

                        // pouzit interval dneska.
                        timeCutStart = date.AddMinutes(interval.StartMin);
                        timeCutStop = date.AddMinutes(interval.StopMin);

                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);
                    }
                    else if (startDayActive && !currDateActive)
                    {
                        // pouzit interval zitra
                        timeCutStart = date.AddMinutes(interval.StartMin);
                        timeCutStop = date.AddMinutes(interval.StopMin);

                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);
                    }
                }
            }
            else  // interval prekleneci pres pulnoc
            {
                // For a window that crosses midnight, e.g. StartMin 1320 and StopMin 360, the
                // pieces are 22:00–24:00 on date (if date is active) and 00:00–06:00 on the next
                // day (if that day is active).
                if (!interval.Plusday && !interval.SplitTime)
                {
                    if (currDateActive)
                    {
                        // pouzit prvni cast, do pulnoci
                        timeCutStart = date.AddMinutes(interval.StartMin);
                        timeCutStop = date.AddDays(1);

                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);
                    }
                    // The piece after midnight depends on the next date's activity, not on date's.
                    if (nextDateActive)
                    {
                        // pouzit druhou cast od pulnoci.
                        timeCutStart = date.AddDays(1);
                        timeCutStop = date.AddDays(1).AddMinutes(interval.StopMin);

                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);
                    }
                }
                else if (interval.Plusday && !interval.SplitTime)
                {
                    // With Plusday, a single window runs from StartMin on date to StopMin on the
                    // next day, gated by the start day.
                    if (startDayActive)
                    {
                        // pouzit prvni cast

                        timeCutStart = date.AddMinutes(interval.StartMin);
                        timeCutStop = date.AddDays(1).AddMinutes(interval.StopMin);

                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);
                    }
                }
                else if (!interval.Plusday && interval.SplitTime)
                {
                    // With SplitTime both pieces fall inside date itself: midnight to StopMin, and
                    // StartMin to the next midnight. Presence is the whole calendar day.
                    if (currDateActive)
                    {
                        inTime = date;
                        outTime = date.AddDays(1);

                        // pouzit prvni cast
                        timeCutStart = date;
                        timeCutStop = date.AddMinutes(interval.StopMin);

                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);

                        // pouzit druhou cast.
                        timeCutStart = date.AddMinutes(interval.StartMin);
                        timeCutStop = date.AddDays(1);
                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);
                    }
                }
                else if (interval.Plusday && interval.SplitTime)
                {
                    // This mirrors the same-day Plusday and SplitTime cases, with the two split
                    // pieces inside date instead of one window.
                    if (!startDayActive && currDateActive)
                    {
                        inTime = outTime < date ? date : outTime;
                        outTime = date.AddDays(1);

                        // pouzit prvni cast
                        timeCutStart = date;
                        timeCutStop = date.AddMinutes(interval.StopMin);

                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);

                        // pouzit druhou cast.
                        timeCutStart = date.AddMinutes(interval.StartMin);
                        timeCutStop = date.AddDays(1);
                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);
                    }
                    else if (startDayActive && currDateActive)
                    {
                        inTime = date;
                        outTime = date.AddDays(1);

                        // pouzit prvni cast
                        timeCutStart = date;
                        timeCutStop = date.AddMinutes(interval.StopMin);

                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);

                        // pouzit druhou cast.
                        timeCutStart = date.AddMinutes(interval.StartMin);
                        timeCutStop = date.AddDays(1);
                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);
                    }
                    else if (startDayActive && !currDateActive)
                    {
                        // pouzit prvni cast
                        timeCutStart = date;
                        timeCutStop = date.AddMinutes(interval.StopMin);

                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);

                        // pouzit druhou cast.
                        timeCutStart = date.AddMinutes(interval.StartMin);
                        timeCutStop = date.AddDays(1);
                        disallowedMinutes += CountTimeCut(inTime, outTime, timeCutStart, timeCutStop, absentIntervals);
                    }
                }
            }
            return disallowedMinutes;
        }

        /// <summary>
        /// Returns the day's work obligation. A calendarId of 0 falls back to the timetable's own
        /// calendar. A positive id reads the monthly calendar, and anything else uses the
        /// timetable's weekday values.
        /// </summary>
        public static int GetDayWorkHours(Timetable timetable, int calendarId, DateTime date)
        {
            if (calendarId == 0)
            {
                calendarId = timetable.CalendarId;
            }

            if (calendarId > 0)
            {
                // for obligation calendar
                var calendar = WOCalendarDataRepository.GetByParentYearMonth(calendarId, date.Year, date.Month);
                // When no calendar row exists for that year and month, the obligation is 0 and the
                // weekday values are not used instead.
                if (calendar == null) return 0;

                return GetCalendarWorkHours(calendar, date);
            }
            else
            {
                return GetTimetableWorkHours(timetable, date);
            }

        }

        /// <summary>
        /// Picks the timetable's value for the weekday of date; the time of day does not matter.
        /// </summary>
        public static int GetTimetableWorkHours(Timetable timetable, DateTime date)
        {
            int workObligation = 0;

            switch (date.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    workObligation = timetable.WorkMonday;
                    break;
                case DayOfWeek.Tuesday:
                    workObligation = timetable.WorkTuesday;
                    break;
                case DayOfWeek.Wednesday:
                    workObligation = timetable.WorkWensday;
                    break;
                case DayOfWeek.Thursday:
                    workObligation = timetable.WorkThursday;
                    break;
                case DayOfWeek.Friday:
                    workObligation = timetable.WorkFriday;
                    break;
                case DayOfWeek.Saturday:
                    workObligation = timetable.WorkSaturday;
                    break;
                case DayOfWeek.Sunday:
                    workObligation = timetable.WorkSunday;
                    break;
            }

            return workObligation;
        }

        public static int GetCalendarWorkHours(WorkObligationCalendarData calendar, DateTime date)
        {
            // Maps the day of the month to the matching WoNN field. Since DateTime.Day is always
            // 1–31, the discard arm is never reached for a real date.
            int workObligation =
                date.Day switch
                {
                    1 => calendar.Wo01,
                    2 => calendar.Wo02,
                    3 => calendar.Wo03,
                    4 => calendar.Wo04,
                    5 => calendar.Wo05,
                    6 => calendar.Wo06,
                    7 => calendar.Wo07,
                    8 => calendar.Wo08,
                    9 => calendar.Wo09,
                    10 => calendar.Wo10,
                    11 => calendar.Wo11,
                    12 => calendar.Wo12,
                    13 => calendar.Wo13,
                    14 => calendar.Wo14,
                    15 => calendar.Wo15,
                    16 => calendar.Wo16,
                    17 => calendar.Wo17,
                    18 => calendar.Wo18,
                    19 => calendar.Wo19,
                    20 => calendar.Wo20,
                    21 => calendar.Wo21,
                    22 => calendar.Wo22,
                    23 => calendar.Wo23,
                    24 => calendar.Wo24,
                    25 => calendar.Wo25,
                    26 => calendar.Wo26,
                    27 => calendar.Wo27,
                    28 => calendar.Wo28,
                    29 => calendar.Wo29,
                    30 => calendar.Wo30,
                    31 => calendar.Wo31,
                    _ => 0
                };
            return workObligation;
        }
    }
}
