/*
 * Computes a user's attendance summary for a date range from a TAWorktimesNavigator. The summary
 * covers period totals, saldo, surplus and deficit minutes, leave, lunch and drive counts,
 * per-statistic sums and interval (time cut) sums. ComputeWorkHours first clamps the range to the
 * user's TA start date and to today or yesterday, then seeds per-day work obligations from the
 * navigator's loaded raw records. It walks each worktime by record type, adding to period totals
 * and collecting per-day TACalcSum rows. Those rows are grouped by day, statistic and document,
 * adjusted by each statistic's hour count mode, and passed in date order through day, week, month
 * and year caps via ComputeWorkHoursPeriod; daily sum settings and an optional present bonus are
 * applied last.
 */
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Utils;
using Fentevo.eVem.DTO;
using Fentevo.Application.TA.DataTypes;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.TA;
using Fentevo.Application.Managers;
using Fentevo.DomainMapper;

namespace Fentevo.Application.TA
{
    public partial class TAUtils
    {
        /// <summary>
        /// Returns a new UserAttendanceData for navigator.User. Days are looked up by indexer in
        /// maps seeded from the navigator's loaded raw records, so the loaded data must cover every
        /// day from the clamped fromDate to the computed upper limit. sendMail lets today be
        /// included and, for dates inside fromDate..toDate, passes a reporting flag and
        /// sendMailStatIds to ComputeWorkHoursPeriod. eBolStatGrouping keeps statistic sums apart
        /// per eBol document.
        /// </summary>
        public static UserAttendanceData ComputeWorkHours(TAWorktimesNavigator navigator, DateTime fromDate, DateTime toDate, bool predictWorktime = false, List<int> passageIds = null, bool sendMail = false, int[] sendMailStatIds = null, bool eBolStatGrouping = false)
        {
            log.LogMessage(Message.TASumComputing, "ComputeWorkHours IN", "UserId=" + navigator.User.Id + " fromDate=" + fromDate + " toDate=" + toDate + " navigatorLoadedStart=" + navigator.LoadedStart + " navigatorLoadedEnd=" + navigator.LoadedEnd);

            // Accumulators are zeroed and the lists created here so the += updates below start
            // from a known base; fields not set here keep the defaults of UserAttendanceData.
            UserAttendanceData userAttendance = new UserAttendanceData();

            userAttendance.periodSaldo = 0;
            userAttendance.PeriodComparativeSaldo = 0;
            userAttendance.periodSum = 0;
            userAttendance.periodPlus = 0;
            userAttendance.PeriodComparativePlus = 0;
            userAttendance.periodOvertime = 0;
            userAttendance.periodWorkobligation = 0;
            userAttendance.periodWorkobligationCount = 0;
            userAttendance.PeriodComparativeWorkObligation = 0;
            userAttendance.PeriodComparativeWorkObligationCount = 0;

            userAttendance.LunchCount = 0;
            userAttendance.DriveCount = 0;
            userAttendance.SplitTime = 0;

            userAttendance.PeriodLeave = 0;
            userAttendance.PeriodLeaveCount = 0;
            userAttendance.PeriodOldLeave = 0;
            userAttendance.PeriodOldLeaveCount = 0;

            userAttendance.SumOfSurplusHours = 0;
            userAttendance.SumOfDeficitHours = 0;

            userAttendance.UserYearData = new UserYearData();
            userAttendance.UserDrivesSummary = new UserDrivesSummary();

            userAttendance.StatisticSums = new List<UserStatisticSum>();
            userAttendance.TimeCutSums = new List<UserTimeCutSum>();
            userAttendance.UserId = navigator.User.Id;
            userAttendance.User = navigator.User;
            userAttendance.DateFrom = fromDate;
            userAttendance.DateTo = toDate;
            // The daily sum settings and sums are used again near the end, where in-range
            // TADailySum minutes and counts are added to statistic sums.
            userAttendance.TADailySumSettings = navigator.DailySumSettings;
            userAttendance.TADailySumPeriods = navigator.DailySumPeriods;
            userAttendance.TADailySums = navigator.DailySums;

            DateTime userStartDay = navigator.User.TAStartDate;
            // today decides the upper limit: with sendMail the walk may reach today, otherwise it
            // stops at yesterday. Example: toDate at month end, today the 10th, no mail gives an
            // upper limit of the 9th. fromDate is raised to the user's TA start date by
            // MaxOrDefault.
            DateTime today = DateTime.Today;

            //1. MIN(datum od) ali datum pričetka za uporabnika
            fromDate = DateTimeUtils.MaxOrDefault(fromDate, userStartDay);

            //2. MAX(predhodni datum ki je že bil izračunan, datum pričetka za uporabnika)
            DateTime lowerLimit = DateTimeUtils.MaxOrDefault(navigator.LoadedStart, userStartDay);
            //3. MIN(datum do, danes)
            DateTime upperLimit = DateTimeUtils.MinOrDefault(toDate, sendMail ? today : today.AddDays(-1));

            // upperLimit is never later than toDate, so taking the maximum sets it to toDate, and
            // future days up to toDate are walked and also enter the surplus/deficit loop.
            if (predictWorktime)
            {
                upperLimit = DateTimeUtils.MaxOrDefault(upperLimit, toDate);
            }

            log.LogMessage(Message.TASumComputing, "Recalculate dates set", "fromDate=" + fromDate + " toDate=" + toDate + " lowerLimit=" + lowerLimit + " upperLimit=" + upperLimit);

            //sumarni podatki na dan
            List<TACalcSum> sums = new List<TACalcSum>();
            //vmesni seznam, ki vsebuje lunch in drive za računanje cen 
            List<Tuple<DateTime, int, int>> timeCutSums = new List<Tuple<DateTime, int, int>>();
            //seznam dni s presence
            List<DateTime> presenceDays = new List<DateTime>();
            // Both maps are keyed by the date part of each raw record in the whole loaded
            // navigator range, not just the requested one; later code indexes them directly, so a
            // day without a raw record there throws KeyNotFoundException.
            Dictionary<DateTime, int> dayTotals = new Dictionary<DateTime, int>();
            Dictionary<DateTime, int> workObligations = new Dictionary<DateTime, int>();

            //v preteklem obdobju so že bile izračunane vse WorkObligations
            foreach (Worktime w in navigator.GetWorktimes(navigator.LoadedStart, navigator.LoadedEnd, WorktimesRecordType.RawData))
            {
                // If two raw records share a date, the last one's WorkObligation is kept, because
                // the indexer overwrites.
                DateTime date = w.startDay.Date;
                dayTotals[date] = 0;
                workObligations[date] = w.WorkObligation;
            }

            log.LogMessage(Message.TASumComputing, "Day sum and WO lists set", "dayTotalsCount=" + dayTotals.Values.Count + " workObligationsCount=" + workObligations.Values.Count);

            bool firstDate = true;

            // Records are fetched from lowerLimit to upperLimit, but only those whose StartTime
            // falls on or after the clamped fromDate are used. inWholeInterval below tests
            // startDay instead, so a record can feed the daily TACalcSum rows and still stay out
            // of the period totals.
            foreach (Worktime w in navigator.GetWorktimes(lowerLimit, upperLimit).Where(k => k.StartTime.Date >= fromDate))
            {
                //0. dobi status
                Statistic stat = StatisticsRepository.GetById(w.StatId);
                bool hasStat = stat != null;
                // True when the statistic is confirmable and w.hasConfirmedStatistic is false;
                // such records are left out of drive, lunch, leave, time cut and statistic sums.
                bool isConfirmableAndConfirmed = stat != null && stat.isConfirmable && !w.hasConfirmedStatistic;
                //po novem dogodki dat že poleg sebe"postavim, 
                //se pravi prišet.dat lahko štejem za isti dan
                bool inWholeInterval = w.startDay.Date >= fromDate && w.startDay.Date <= toDate;

                // Stays 0 unless grouping is requested and the record's UserDocumentId matches one
                // of navigator.EBolDocuments; all rows with 0 are grouped together without a
                // document.
                int eBolDocumentId = 0;
                if (eBolStatGrouping && w.UserDocumentId > 0 && navigator.EBolDocuments.Exists(k => k.GetUserDocumentId() == w.UserDocumentId))
                    eBolDocumentId = w.UserDocumentId;

                // Raw records fall through to the Prepared handling and intervals to the event
                // handling via goto case, so one raw record adds both its day counters and its
                // statistic hours.
                switch (w.master)
                {
                    case WorktimesRecordType.RawData: //realni podatki


                        //NI TREBA STEVCI JIH SE NA PREPARTBO
                        if (hasStat)
                        {
                            if (inWholeInterval)
                            {
                                // Work obligation is counted for every in-range raw record with a
                                // statistic, even a confirmable one without confirmation; the
                                // obligation counters count only records with a positive
                                // obligation.
                                userAttendance.periodWorkobligation += w.WorkObligation;
                                if (w.WorkObligation > 0) userAttendance.periodWorkobligationCount++;

                                userAttendance.PeriodComparativeWorkObligation += w.ComparativeWorkObligation;
                                if (w.ComparativeWorkObligation > 0) userAttendance.PeriodComparativeWorkObligationCount++;

                                // continue moves to the next worktime, so such a record also
                                // bypasses the Prepared branch, not just the drive and lunch
                                // counters.
                                if (isConfirmableAndConfirmed) continue;

                                // Each counter uses the hand-entered value when its hand flag is
                                // set, otherwise the computed one.
                                userAttendance.DriveCount += w.isHandDriveCount ? w.HandDriveCount : w.DriveCount;
                                // Math.Min caps the per-record contribution at one: 3 drives add 3
                                // to DriveCount but 1 to DriveDaysCount, and 0 drives add 0.
                                userAttendance.DriveDaysCount += Math.Min(w.isHandDriveCount ? w.HandDriveCount : w.DriveCount, 1);
                                userAttendance.LunchCount += w.isHandLunchCount ? w.HandLunchCount : w.LunchCount;
                                userAttendance.Lunch2Count += w.isHandLunch2Count ? w.HandLunch2Count : w.Lunch2Count;
                                userAttendance.Lunch2Minutes += w.Lunch2Minutes;
                            }
                        }
                        goto case WorktimesRecordType.Prepared;

                    case WorktimesRecordType.Prepared:
                        //intervali arejo ne pridejo v izracun
                        if (hasStat && !isConfirmableAndConfirmed)
                        {
                            // Reads the obligation seeded from the loaded raw records for this
                            // start day; a missing day throws here.
                            int workObligation = workObligations[w.startDay.Date];
                            int hoursToCount = 0;

                            // hoursToCount is the minutes credited to the statistic for this
                            // record. Example with obligation 480 and sumtime 120: Hours gives
                            // 120, WorkObligation 480, WorkObligationSumtime 600,
                            // WorkObligationOrSumtime 480 because sumtime is smaller. A mode not
                            // listed leaves 0.
                            switch (stat.HourCountMode)
                            {
                                case StatHoursCountType.Hours:                      // normalno upoštevam čas
                                    hoursToCount = w.sumtime;
                                    break;
                                case StatHoursCountType.WorkObligation:             // odštejem delovno obveznost
                                    hoursToCount = workObligation;
                                    break;
                                case StatHoursCountType.WorkObligationSumtime:      // delovno obveznost + čas
                                    hoursToCount = workObligation + w.sumtime;
                                    break;
                                // The navigator supplies leave day hours for the record's place
                                // and start day, and sumtime is added on top.
                                case StatHoursCountType.LeaveDayHours:               // Leave day hours + time
                                    hoursToCount = navigator.GetLeaveDayHours(w.EventInPlaceId, w.startDay, null) + w.sumtime;
                                    break;
                                case StatHoursCountType.FixedHours:                // 2. dodeli določena število ur
                                    hoursToCount = stat.FixedHours;
                                    break;
                                case StatHoursCountType.FixedHoursSumtime:          // fixed hours + sumtime
                                    hoursToCount = stat.FixedHours + w.sumtime;
                                    break;
                                case StatHoursCountType.HandTimeSumtime:            //3. Ročno vnesi
                                    hoursToCount = w.HandTime + w.sumtime;
                                    break;
                                // These three modes credit plain sumtime here; their replacement
                                // by the work obligation happens later, once the day's grouped
                                // total is known.
                                case StatHoursCountType.SmallerOfTwoZeroIfNot:
                                    hoursToCount = w.sumtime;
                                    break;
                                case StatHoursCountType.SumtimeSmallerThanZero:
                                    hoursToCount = w.sumtime;
                                    break;
                                case StatHoursCountType.WOB30MIN:
                                    hoursToCount = w.sumtime;
                                    break;
                                case StatHoursCountType.WorkObligationOrSumtime:
                                    if (w.sumtime < workObligation)
                                        hoursToCount = workObligation;
                                    else
                                        hoursToCount = w.sumtime;
                                    break;
 
                            }

                            //vsota je nastavljena, ker štejem nadure, 
                            //in ne smem povečati vsote
                            if (inWholeInterval)
                            {
                                // AddToDirectOvertime statistics send DayTotal only to
                                // DirectOvertime, so they do not raise dayTotals, surplus/deficit
                                // or the period saldo.
                                if (stat.StatHoursCounter == StatHoursType.AddToDirectOvertime)
                                {
                                    //Ce dajem v nadure, potem g ne daj v periodSum
                                    userAttendance.DirectOvertime += w.DayTotal;
                                }
                                else
                                {
                                    dayTotals[w.startDay.Date] += w.DayTotal;
                                    userAttendance.periodSum += w.DayTotal;
                                }

                                // A day is added once per present record; duplicates are collapsed
                                // when SplitTime is computed.
                                if (w.PresentSumTime > 0)
                                    presenceDays.Add(w.startDay.Date);

                                // Each leave flag independently adds the navigator's leave day
                                // hours and one to its own counter, so a statistic with several
                                // flags appears in several leave totals.
                                if (stat.CountLeave)
                                {
                                    userAttendance.PeriodLeave += navigator.GetLeaveDayHours(w.EventInPlaceId, w.startDay, null);
                                    userAttendance.PeriodLeaveCount++;
                                }

                                if (stat.CountOldLeave)
                                {
                                    userAttendance.PeriodOldLeave += navigator.GetLeaveDayHours(w.EventInPlaceId, w.startDay, null);
                                    userAttendance.PeriodOldLeaveCount++;
                                }

                                if (stat.CountPreviousLeave)
                                {
                                    userAttendance.PeriodPreviousLeave += navigator.GetLeaveDayHours(w.EventInPlaceId, w.startDay, null);
                                    userAttendance.PeriodPreviousLeaveCount++;
                                }

                                if (firstDate)
                                {
                                    ComputeDriveRoutes(navigator, w, ref userAttendance);
                                }
                            }

                            // True for LeaveDayHours, WorkObligationSumtime, HandTimeSumtime,
                            // FixedHoursSumtime and WorkObligationOrSumtime. For these the record
                            // is split: the statistic gets the minutes above sumtime with count 1,
                            // and the work time statistic gets sumtime. Example:
                            // WorkObligationSumtime with obligation 480 and sumtime 120 gives 480
                            // to the statistic and 120 to work time.
                            if (!(stat.HourCountMode != StatHoursCountType.LeaveDayHours && stat.HourCountMode != StatHoursCountType.WorkObligationSumtime && stat.HourCountMode != StatHoursCountType.HandTimeSumtime && stat.HourCountMode != StatHoursCountType.FixedHoursSumtime) || stat.HourCountMode == StatHoursCountType.WorkObligationOrSumtime)
                            {
                                //lunch in drive ostaneta na atributih sumTime in workobligation
                                sums.Add(new TACalcSum(w.startDay.Date, w.StatId, 0, hoursToCount - w.sumtime, 1, eBolDocumentId));
                                // Count 0 keeps split records from raising the work time
                                // statistic's count.
                                sums.Add(new TACalcSum(w.startDay.Date, TASettings.StatisticWorkTime.Id, 0, w.sumtime, 0, eBolDocumentId));
                                // AddToStat copies the same minutes and count into the linked
                                // AddToStatId statistic.
                                if (stat.AddToStat)
                                {
                                    sums.Add(new TACalcSum(w.startDay.Date, stat.AddToStatId, 0, hoursToCount - w.sumtime, 1, eBolDocumentId));
                                }
                                if (TASettings.StatisticWorkTime.AddToStat)
                                {
                                    sums.Add(new TACalcSum(w.startDay.Date, TASettings.StatisticWorkTime.AddToStatId, 0, w.sumtime, 0, eBolDocumentId));
                                }
                            }
                            else
                            {
                                //lunch in drive za izracun cen
                                sums.Add(new TACalcSum(w.startDay.Date, w.StatId, 0, hoursToCount, 1, eBolDocumentId));
                                if (stat.AddToStat)
                                {
                                    sums.Add(new TACalcSum(w.startDay.Date, stat.AddToStatId, 0, hoursToCount, 1, eBolDocumentId));
                                }
                            }
                        }

                        break;
                    // Time cut tuples hold start day, interval id and minutes, and are summed per
                    // interval id after the statistic pass; the record then falls through to the
                    // event handling for its statistic.
                    case WorktimesRecordType.Interval: //interval

                        //intervali se ne stejejo v statisike saldo ampak se steje mash spremenljivka
                        if (inWholeInterval && !isConfirmableAndConfirmed) //arej ce je interval realen ki je dodan v prepratbi ne dodajam
                        {
                            timeCutSums.Add(Tuple.Create(w.startDay.Date, w.IntervalId, w.sumtime));
                        }
                        goto case WorktimesRecordType.Event;

                    case WorktimesRecordType.Event: //za evente iz navigatorja, ostali pa so iz realnih dogodkov od uporabnika (izmenjan start end)
                    case WorktimesRecordType.UserEvent:
                        // Events and intervals credit plain sumtime with count 1, and when in
                        // range add sumtime straight to the leave totals without raising the leave
                        // counters.
                        if (hasStat && !isConfirmableAndConfirmed)
                        {
                            if (inWholeInterval)
                            {
                                if (stat.CountLeave)
                                {
                                    userAttendance.PeriodLeave += w.sumtime;
                                }

                                if (stat.CountOldLeave)
                                {
                                    userAttendance.PeriodOldLeave += w.sumtime;
                                }

                                if (stat.CountPreviousLeave)
                                {
                                    userAttendance.PeriodPreviousLeave += w.sumtime;
                                }
                            }

                            // Rows are added whether or not the day is in range; only in-range
                            // days reach the result later, while others still feed the cap
                            // accumulators.
                            sums.Add(new TACalcSum(w.startDay.Date, w.StatId, 0, w.sumtime, 1, eBolDocumentId));
                            if (stat.AddToStat)
                            {
                                sums.Add(new TACalcSum(w.startDay.Date, stat.AddToStatId, 0, w.sumtime, 1, eBolDocumentId));
                            }
                        }

                        break;
                }
            }

            // delovno obveznost izracunam v celi obrezi fromDate do toDate
            foreach (Worktime w in navigator.GetWorktimes(fromDate, toDate, WorktimesRecordType.RawData).Where(k => k.StartTime.Date >= fromDate))
            {
                // These totals cover the whole fromDate..toDate range, including days after
                // upperLimit, unlike periodWorkobligation, which covers only walked records.
                userAttendance.selectedPeriodWorkObligation += w.WorkObligation;
                userAttendance.SelectedPeriodComparativeWorkObligation += w.ComparativeWorkObligation;
            }

            log.LogMessage(Message.TASumComputing, "Worktimes processed");

            //po vseh worktimeih in userwordoblogation gre v tej for in izracuna sum dan za delovno obveznost
            for (DateTime d = fromDate; d <= upperLimit; d = d.AddDays(1))
            {
                // Only days from fromDate through upperLimit are compared, and each must exist in
                // both maps.
                int dayTotal = dayTotals[d];
                int workObligation = workObligations[d];
                if (dayTotal > workObligation)
                {
                    userAttendance.SumOfSurplusHours += dayTotal - workObligation;
                }
                if (dayTotal < workObligation)
                {
                    // Deficit accumulates negative values: 420 worked against 480 owed adds -60,
                    // while 540 worked adds 60 to SumOfSurplusHours.
                    userAttendance.SumOfDeficitHours += dayTotal - workObligation;
                }
            }

            log.LogMessage(Message.TASumComputing, "Surplus and deficit calculated");


            // Both saldos subtract from the same periodSum and differ only in which obligation
            // total they use.
            userAttendance.periodSaldo = userAttendance.periodSum - userAttendance.periodWorkobligation;
            userAttendance.PeriodComparativeSaldo = userAttendance.periodSum - userAttendance.PeriodComparativeWorkObligation;
            // GroupBy followed by SelectMany yields the list again, so this counts distinct
            // presence days: two present records on one day count once.
            userAttendance.SplitTime = presenceDays.GroupBy(k => k).SelectMany(k => k).Distinct().Count();


            //izračun malice glede na časovnice
            Timetable timetable = navigator.GetTimetable(0, fromDate);
            // Only the timetable in effect at fromDate sets the lunch mode and leave day hours for
            // the whole range; leaveDayHours is also the rounding base for statistic sums below.
            Timetable.LunchCountModeType lunchCountMode = GetLunchCountMode(timetable);
            int leaveDayHours = timetable.LeaveDayHours;

            if (lunchCountMode == Timetable.LunchCountModeType.DaysWithAccumulated)
            {
                // This uses integer division; LeaveDayHours is never 0, as a timetable without an
                // average work obligation gives 480. Example: 900 surplus minutes with 480 leave day hours
                // adds one lunch.
                userAttendance.LunchCount += userAttendance.SumOfSurplusHours / leaveDayHours;
            }

            #region izracuna vestavljanje tedenskih, mesecnih, letnih vsot delovne obveze v dnevne prikaze
            // For every loaded day these maps give the total obligation of its Monday–Sunday week,
            // its calendar month and its year. An entry stays 0 until that period's last day
            // appears in the loaded data, so periods cut off by the end of the loaded range keep
            // 0.
            Dictionary<DateTime, int> weeksWorkObligations = new Dictionary<DateTime, int>();
            Dictionary<DateTime, int> monthsWorkObligations = new Dictionary<DateTime, int>();
            Dictionary<DateTime, int> yearsWorkObligations = new Dictionary<DateTime, int>();

            int dayWorkObligation;
            int weekSum = 0;
            int monthSum = 0;
            int yearSum = 0;

            // Date order is required because the running sums are written out and reset on Sunday,
            // on the last day of the month and on 31 December.
            foreach (KeyValuePair<DateTime, int> item in workObligations.OrderBy(m => m.Key))
            {
                DateTime date = item.Key;

                //v slovrjih se hranijo sumi za vse dneve, zato so potem tu wo aza vsak dan
                weeksWorkObligations[date] = 0;
                monthsWorkObligations[date] = 0;
                yearsWorkObligations[date] = 0;

                dayWorkObligation = item.Value;

                weekSum += dayWorkObligation;
                monthSum += dayWorkObligation;
                yearSum += dayWorkObligation;

                // Example: loaded from a Monday with 480 owed Monday to Friday and 0 at weekends,
                // the Sunday writes 2400 into all seven days. If loading starts midweek, the
                // partial sum is also written into the earlier days of that week, adding keys for
                // dates before the loaded start.
                if (date.DayOfWeek == DayOfWeek.Sunday)
                {
                    //ker je to štetje za en teden, grem po dnevih in dam potem wo v vse dneve od pon-ned
                    for (DateTime c = date.AddDays(-6); c <= date; c = c.AddDays(1))
                    {
                        weeksWorkObligations[c] = weekSum;
                    }
                    weekSum = 0;
                }

                // DaysInMonth makes 28 or 29 February close February; AddDays(1 - Day) starts the
                // write-back at the 1st.
                if (date.Day == DateTime.DaysInMonth(date.Year, date.Month))
                {
                    for (DateTime c = date.AddDays(1 - date.Day); c <= date; c = c.AddDays(1))
                    {
                        monthsWorkObligations[c] = monthSum;
                    }
                    monthSum = 0;
                }

                // AddDays(1 - DayOfYear) reaches 1 January, so every day of the year gets the year
                // total.
                if (date == new DateTime(date.Year, 12, 31))
                {
                    for (DateTime c = date.AddDays(1 - date.DayOfYear); c <= date; c = c.AddDays(1))
                    {
                        yearsWorkObligations[c] = yearSum;
                    }
                    yearSum = 0;
                }
            }

            log.LogMessage(Message.TASumComputing, "Work obligations summed up");
            #endregion

            #region izracun maksimalnega casa za statistiko
            // Per statistic id each map holds a running (minutes, count) pair of already capped
            // sums.
            Dictionary<int, Tuple<int, int>> dayStatisticMaxTime = new Dictionary<int, Tuple<int, int>>();
            Dictionary<int, Tuple<int, int>> weekStatisticMaxTime = new Dictionary<int, Tuple<int, int>>();
            Dictionary<int, Tuple<int, int>> monthStatisticMaxTime = new Dictionary<int, Tuple<int, int>>();
            // Keyed by UserStatisticSum.MakeKey of statistic id and document id, so with eBol
            // grouping one statistic can hold a separate sum per document.
            Dictionary<string, UserStatisticSum> userStatisticMap = new Dictionary<string, UserStatisticSum>();
            DateTime? prevRepDate = null;



            //datum sortiram zato, da imam v vsaki iteraciji v rokah celoten dan in ne pomahajo nazaj
            foreach (var uReport in sums.GroupBy(k => new { k.Date, k.StatisticId, k.UserDocumentId })
                .Select(k => new TACalcSum(k.Key.Date, k.Key.StatisticId, k.Max(l => l.Sum), k.Sum(l => l.Sum), k.Sum(l => l.Count), k.Key.UserDocumentId))
                .OrderBy(t => t.Date))
            {
                // Each grouped row carries the day's total minutes for the statistic and document,
                // the largest single row (used when a statistic counts only once) and the summed
                // counts; rows come in date order, so the accumulators see days chronologically.
                var userDocumentId = uReport.UserDocumentId;
                DateTime uRepDate = uReport.Date; int statId = uReport.StatisticId; int sumMax = uReport.Max; int sum = uReport.Sum; int count = uReport.Count;

                //Reset userStatisticMaxTime after the last day of week, month or year
                if (prevRepDate.HasValue && prevRepDate.Value != uRepDate)
                {
                    // Resets run only when the date changes and test the previous row's date, so
                    // if a Sunday, month end or 31 December has no rows of its own, that boundary
                    // clears nothing.
                    if (prevRepDate.Value.DayOfWeek == DayOfWeek.Sunday) //Sunday restore nil
                        dayStatisticMaxTime.Clear();

                    if (prevRepDate.Value.Day == DateTime.DaysInMonth(prevRepDate.Value.Year, prevRepDate.Value.Month))
                        weekStatisticMaxTime.Clear();

                    if (prevRepDate.Value == new DateTime(prevRepDate.Value.Year, 12, 31)) //End of year restore nil
                        monthStatisticMaxTime.Clear();
                }
                prevRepDate = uRepDate;

                // Reporting is requested only with sendMail and only for rows dated inside
                // fromDate..toDate.
                bool countStatReport = sendMail && uRepDate >= fromDate && uRepDate <= toDate;

                // These lookups also throw for a date without an entry; the week, month and year
                // values are 0 for periods not closed in the loaded data.
                dayWorkObligation = workObligations[uRepDate];
                weekSum = weeksWorkObligations[uRepDate];
                monthSum = monthsWorkObligations[uRepDate];
                yearSum = yearsWorkObligations[uRepDate];
                // Rows whose statistic id does not resolve are dropped, including from the cap
                // accumulators.
                Statistic statistic = StatisticsRepository.GetById(statId);
                if (statistic != null)
                {
                    switch (statistic.HourCountMode)
                    {

                        case StatHoursCountType.WorkObligation:
                        case StatHoursCountType.LeaveDayHours:
                        case StatHoursCountType.WorkObligationSumtime:
                        case StatHoursCountType.FixedHours:
                        case StatHoursCountType.HandTimeSumtime:
                        case StatHoursCountType.FixedHoursSumtime:
                            // With CountOnlyOnce these modes take the largest single row instead
                            // of the total: two rows of 480 give 480 rather than 960.
                            sum = statistic.CountOnlyOnce ? sumMax : sum;
                            break;
                        case StatHoursCountType.SmallerOfTwoZeroIfNot:
                            // A total that reaches the obligation is replaced by the obligation,
                            // once or times count; a smaller total stays. Example: obligation 480,
                            // sum 540, count 1 gives 480, while sum 300 stays 300.
                            sum = (sum >= dayWorkObligation) && count != 0 ? statistic.CountOnlyOnce ? dayWorkObligation : dayWorkObligation * count : sum;
                            break;
                        case StatHoursCountType.SumtimeSmallerThanZero:
                            // The reverse test: totals at or below the obligation become the
                            // obligation and larger ones stay. Example: obligation 480, sum 300,
                            // count 1 gives 480.
                            sum = (sum <= dayWorkObligation) && count != 0 ? statistic.CountOnlyOnce ? dayWorkObligation : dayWorkObligation * count : sum;
                            break;
                        case StatHoursCountType.WOB30MIN:
                            // Only a total of zero or less is replaced by the obligation; any
                            // positive total stays.
                            sum = (sum <= 0) && count != 0 ? statistic.CountOnlyOnce ? dayWorkObligation : dayWorkObligation * count : sum;
                            break;
                        case StatHoursCountType.WorkObligationOrSumtime:
                                // Without CountOnlyOnce the total stays. With it, subsWob is
                                // obligation times count minus the total, and only the part of one
                                // obligation not eaten by that shortfall remains. Example:
                                // obligation 480, count 2, sum 600 gives subsWob 360 and sum 120;
                                // sum 400 gives subsWob 560 and sum 0.
                                if (statistic.CountOnlyOnce && count != 0)
                                {
                                    //izračunm po enem dnevu, pretrgam in podaljšam interval na drugega
                                    int subsWob = dayWorkObligation * count - sum;

                                    if (subsWob < dayWorkObligation)
                                        sum = dayWorkObligation - subsWob;
                                    else
                                        sum = 0;

                                }
                                break;
                    }

                    if (statistic.CountOnlyOnce)
                    {
                        // Math.Sign turns any positive count into 1 and leaves 0 as 0.
                        count = Math.Sign(count);
                    }

                    #region maksimalni cas

                    // Ids not yet seen start from (0, 0); the out value is used only when
                    // TryGetValue succeeds.
                    Tuple<int, int> dayStatMaxTime = dayStatisticMaxTime.TryGetValue(statId, out dayStatMaxTime) ? dayStatMaxTime : Tuple.Create(0, 0);
                    Tuple<int, int> weekStatMaxTime = weekStatisticMaxTime.TryGetValue(statId, out weekStatMaxTime) ? weekStatMaxTime : Tuple.Create(0, 0);
                    Tuple<int, int> monthStatMaxTime = monthStatisticMaxTime.TryGetValue(statId, out monthStatMaxTime) ? monthStatMaxTime : Tuple.Create(0, 0);

                    // The caps cascade, and each call returns the minutes to remove from sum. Each
                    // call after the first receives a running total built from an accumulator plus
                    // the current sum. By its reset points (the first date after a Sunday, a month end or a year end), dayStatisticMaxTime holds
                    // the week to date, weekStatisticMaxTime the month to date and
                    // monthStatisticMaxTime the year to date.
                    sum -= ComputeWorkHoursPeriod(PeriodModes.Staticstic, uRepDate, userAttendance.User, statistic, statistic.DayMaxTimeMode, statistic.DayMaxTime, statistic.DayMaxOverflowMode, statistic.DayMaxNotify, dayWorkObligation, sum, countStatReport, sendMailStatIds);
                    // Because each result is subtracted in turn, the week cap sees the sum already
                    // reduced by the day cap, the month cap sees it reduced by both, and the year
                    // cap by all three.
                    sum -= ComputeWorkHoursPeriod(PeriodModes.Week, uRepDate, userAttendance.User, statistic, statistic.WeekMaxTimeMode, statistic.WeekMaxTime, statistic.WeekMaxOverflowMode, statistic.WeekMaxNotify, weekSum, dayStatMaxTime.Item1 + sum, countStatReport, sendMailStatIds);
                    sum -= ComputeWorkHoursPeriod(PeriodModes.Mounth, uRepDate, userAttendance.User, statistic, statistic.PeriodMaxTimeMode, statistic.PeriodMaxTime, statistic.PeriodMaxOverflowMode, statistic.PeriodMaxNotify, monthSum, weekStatMaxTime.Item1 + sum, countStatReport, sendMailStatIds);
                    sum -= ComputeWorkHoursPeriod(PeriodModes.Year, uRepDate, userAttendance.User, statistic, statistic.YearMaxTimeMode, statistic.YearMaxTime, statistic.YearMaxOverflowMode, statistic.YearMaxNotify, yearSum, monthStatMaxTime.Item1 + sum, countStatReport, sendMailStatIds);

                    // The accumulators store the capped sum and the adjusted count, so later rows
                    // in the same span are measured against what was actually credited.
                    dayStatisticMaxTime[statId] = Tuple.Create(dayStatMaxTime.Item1 + sum, dayStatMaxTime.Item2 + count);
                    weekStatisticMaxTime[statId] = Tuple.Create(weekStatMaxTime.Item1 + sum, weekStatMaxTime.Item2 + count);
                    monthStatisticMaxTime[statId] = Tuple.Create(monthStatMaxTime.Item1 + sum, monthStatMaxTime.Item2 + count);

                    // Rows outside fromDate..toDate only feed the accumulators and never reach the
                    // result.
                    if (uRepDate >= fromDate && uRepDate <= toDate)
                    {
                        string mapKey = UserStatisticSum.MakeKey(statistic.Id, userDocumentId);
                        if (!userStatisticMap.ContainsKey(mapKey))
                        {
                            // Created on first use with the navigator's eBol document whose user
                            // document id matches, or the FirstOrDefault default when none
                            // matches, as for id 0.
                            userStatisticMap[mapKey] = new UserStatisticSum(statistic, userDocumentId, navigator.EBolDocuments.FirstOrDefault(k => k.GetUserDocumentId() == userDocumentId));
                        }
                        userStatisticMap[mapKey].StatSum += sum;
                        userStatisticMap[mapKey].StatCount += count;
                    }

                    #endregion
                }

            }
            #endregion



            #region dodajanje interval casov(Timecut)
            // Time cut tuples are grouped by interval id into total minutes and record count; the
            // target entry's values are assigned, not added, and each id occurs once.
            foreach (var time in timeCutSums.GroupBy(k => k.Item2).Select(k => Tuple.Create(k.Key, k.Sum(l => l.Item3), k.Count())).OrderBy(j => j.Item1))
            {
                int intervalId = time.Item1;
                int intervalSum = time.Item2;
                int intervalCount = time.Item3;

                // Interval ids that do not resolve are skipped.
                Interval interval = TimetablesRepository.GetInterval(intervalId);
                if (interval != null) {
                    int tIndex = userAttendance.GetTimeCutSumIndex(interval);
                    UserTimeCutSum timeCutSum = userAttendance.TimeCutSums[tIndex];
                    timeCutSum.TimeCutSum = intervalSum;
                    timeCutSum.TimeCutCount = intervalCount;
                }
            }
            #endregion


            #region dodajanje statisticnih vsot na stat time = 0
            foreach (UserStatisticSum userReport in userStatisticMap.Values)
            {
                // Entries with neither a positive sum nor a positive count are not written, so
                // such statistics keep whatever their UserAttendanceData entry already held.
                if (userReport.StatSum > 0 || userReport.StatCount > 0)
                {
                    UserStatisticSum add = userAttendance.GetStatisticSum(userReport);
                    // The entry's StatSum is assigned the rounded map total, replacing its earlier
                    // value; rounding uses the leave day hours of the timetable at fromDate.
                    add.StatSum = ComputeWorkHoursPeriodRound(add.Statistic, leaveDayHours, userReport.StatSum);
                    // Counts are copied only for statistics with CountStatistic set.
                    if (add.Statistic.CountStatistic)
                    {
                        add.StatCount = userReport.StatCount;
                    }
                }
            }

            #endregion

            #region Dodam se obracunske dnevne vsote
            foreach (TADailySumSetting setting in userAttendance.TADailySumSettings)
            {

                switch (setting.SumType)
                {
                    case TADailySumType.Statistic:
                        // Settings without a statistic id add nothing.
                        if (setting.StatisticId != null)
                        {
                            // Every TADailySum whose startDay lies in fromDate..toDate adds its
                            // minutes and count on top of the already rounded statistic sum, so
                            // these additions are not rounded.
                            IEnumerable<TADailySum> sumsInRange = userAttendance.TADailySums.Where(k => k.startDay >= fromDate && k.startDay <= toDate);
                            foreach (TADailySum s in sumsInRange)
                            {
                                Statistic statistic = StatisticsRepository.GetById((int)setting.StatisticId);
                                int index = userAttendance.GetStatisticSumIndex(statistic);
                                UserStatisticSum stat = userAttendance.StatisticSums[index];

                                stat.StatSum += s.DayMinutes;
                                stat.StatCount += s.DayCount;
                            }
                        }
                        break;
                }
            }
            #endregion

            // The bonus runs only when a bonus statistic id is configured; a user list id of 0
            // applies it to every user, otherwise only to users found in that list.
            if (CodeksConfigManager.presentBonusStatId > 0)
            {
                if (CodeksConfigManager.presentBonusUserListId == 0 || (CodeksConfigManager.presentBonusUserListId > 0 && UserListsRepository.findOne(CodeksConfigManager.presentBonusUserListId, userAttendance.UserId) != null))
                {
                    Statistic stat = StatisticsRepository.GetById(CodeksConfigManager.presentBonusStatId);
                    int statIndex = userAttendance.GetStatisticSumIndex(stat);

                    // The count is 100 minus presentBonusDecrease times the positive StatSum
                    // values of all statistic sums except work time and the LeaveDayHours and
                    // FixedHoursSumtime modes, floored at 0. Example: decrease 2 with qualifying
                    // sums of 30 gives 40; sums of 50 or more give 0.
                    userAttendance.StatisticSums[statIndex].StatCount =
                    Math.Max(100 -
                        (CodeksConfigManager.presentBonusDecrease * userAttendance.StatisticSums.Where(k => k.Statistic.Id != TASettings.StatisticWorkTime.Id && (k.Statistic.HourCountMode != StatHoursCountType.LeaveDayHours && k.Statistic.HourCountMode != StatHoursCountType.FixedHoursSumtime))
                                .Sum(k => k.StatSum < 0 ? 0 : k.StatSum)
                        ), 0);
                }
            }

            log.LogMessage(Message.TASumComputing, "ComputeWorkHours OUT");

            return userAttendance;
        }
    }
}
