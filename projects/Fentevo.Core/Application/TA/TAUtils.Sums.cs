using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Application.TA
{
    /// <summary>
    /// The day sums: each day record's obligation, statistic totals, lunch and drive counts and
    /// running saldo, and the daily sums (leave balances) of the periods they fall in.
    /// </summary>
    public partial class TAUtils
    {
        /// <summary>
        /// The day statistic of a user at a place (0 for the user's own) on a day: the one the
        /// user's timetable, calendar, leave and presence announces give it.
        /// </summary>
        public static Statistic GetDayStatistic(int userId, int placeId, DateTime day)
        {
            var navigator = new TAWorktimesNavigator(userId, day.Date);
            return navigator.GetStatistic(placeId, day.Date);
        }

        /// <summary>
        /// Minutes of one leave day under the timetable; the default work obligation without one.
        /// </summary>
        public static int GetLeaveDaysHours(Timetable timetable)
        {
            return timetable?.LeaveDayHours ?? Timetable.DefaultAverageWorkObligation;
        }

        /// <summary>
        /// Recomputes the day records of startDay..endDay (both inclusive) from their worked time
        /// and statistic, then the daily sums of the range. With checkMonthLocking, locked days
        /// are left as they are; deleteManual also recomputes daily sums that were edited by hand.
        /// </summary>
        public static void RecalculateSum(int userId, DateTime startDay, DateTime endDay, bool checkMonthLocking, bool deleteManual, TAWorktimesNavigator worktimesNavigator)
        {
            DateTime from = startDay.Date;
            DateTime to = endDay.Date;
            if (checkMonthLocking && IsEditingLocked(userId, from, to, out DateTime unlockedFrom))
            {
                if (unlockedFrom.Date > to)
                    return;
                from = DateTimeUtilsMax(from, unlockedFrom.Date);
            }

            worktimesNavigator.CheckMissingDays(from, to);
            foreach (Worktime dayMaster in worktimesNavigator.GetWorktimes(from, to, WorktimesRecordType.DayMaster, WorktimesRecordType.SecondaryDayMaster))
            {
                RecalculateDaySum(worktimesNavigator, dayMaster);
            }

            RecalculateDailySums(worktimesNavigator, from, to, deleteManual ? from : DateTime.MaxValue, deleteManual ? to : DateTime.MinValue);
        }

        private static DateTime DateTimeUtilsMax(DateTime a, DateTime b) => a > b ? a : b;

        /// <summary>
        /// One day record: its obligation from the timetable, DayTotal and PresentSumTime from its
        /// statistic (the day's default statistic when it has none), lunch and drive counts.
        /// </summary>
        private static void RecalculateDaySum(TAWorktimesNavigator worktimesNavigator, Worktime dayMaster)
        {
            Timetable timetable = worktimesNavigator.GetTimetable(dayMaster.EventInPlaceId, dayMaster.startDay, null, out int workObligation, out _);
            Statistic statistic = StatisticsRepository.GetById(dayMaster.StatId)
                ?? worktimesNavigator.GetStatistic(dayMaster.EventInPlaceId, dayMaster.startDay);
            if (statistic == null)
                return;

            dayMaster.WorkObligation = workObligation;
            dayMaster.ComparativeWorkObligation = worktimesNavigator.GetComparativeWorkObligation(dayMaster.EventInPlaceId, dayMaster.startDay, null);
            worktimesNavigator.SetDayStatistic(dayMaster, statistic, timetable, workObligation, dayMaster.HandTime);

            int presentLunch = statistic.CountLunch ? dayMaster.PresentSumTime : 0;
            int presentDrive = statistic.CountDrive && dayMaster.sumtime > 0 ? 1 : 0;
            RecalculateLunchCount(worktimesNavigator, dayMaster, timetable, presentLunch);
            RecalculateDriveCount(worktimesNavigator, dayMaster, timetable, presentDrive);
            worktimesNavigator.Save(dayMaster);
        }

        /// <summary>
        /// Recomputes the daily sums of the periods covering the changed days: the sums from
        /// fromDateChange..toDateChange (and the hand-edited ones from fromDateManual..toDateManual)
        /// are deleted and made again day by day, each day continuing from the previous day's
        /// closing balance; a period not saved yet is saved first. Leave sums take the leave days of
        /// the day records.
        /// </summary>
        public static void RecalculateDailySums(TAWorktimesNavigator navigator, DateTime fromDateChange, DateTime toDateChange, DateTime fromDateManual, DateTime toDateManual, params int[] settingIds)
        {
            navigator.DeleteDailySums(fromDateChange, toDateChange, fromDateManual, toDateManual, settingIds);

            List<TADailySumSetting> settings = TADailySumRepository.GetSettings()
                .Where(s => settingIds.Length == 0 || settingIds.Contains(s.Id))
                .ToList();
            if (settings.Count == 0)
                return;

            foreach (Worktime dayMaster in navigator.GetWorktimes(fromDateChange.Date, toDateChange.Date, WorktimesRecordType.DayMaster).OrderBy(w => w.startDay))
            {
                Timetable timetable = navigator.GetTimetable(dayMaster.EventInPlaceId, dayMaster.startDay, null, out int workObligation, out _);
                Statistic statistic = StatisticsRepository.GetById(dayMaster.StatId);

                foreach (TADailySumSetting setting in settings)
                {
                    foreach (TADailySumPeriod period in navigator.GetOrCreatePeriods(setting, dayMaster.startDay))
                    {
                        // A period Id of 0 marks one that is not saved yet.
                        if (period.Id == 0)
                            navigator.CreateDailySumPeriod(setting, period);
                        TADailySum sum = navigator.GetOrCreateDailySum(setting.Id, period.Id, dayMaster.startDay);
                        TADailySum previous = navigator.DailySums
                            .Where(ds => ds.TADailySumPeriodId == period.Id && ds.startDay < dayMaster.startDay)
                            .MaxBy(ds => ds.startDay);
                        sum.InitialCount = previous?.ClosingCount ?? sum.InitialCount;
                        sum.InitialMinutes = previous?.ClosingMinutes ?? sum.InitialMinutes;
                        sum.DayCount = 0;
                        sum.DayMinutes = 0;

                        if (setting.SumType == TADailySumType.StandardLeave && statistic != null
                            && (setting.StatisticId == statistic.Id || setting.StatisticId == null && (statistic.CountLeave || statistic.CountOldLeave || statistic.CountPreviousLeave)))
                        {
                            sum.DecrementStandardLeave(dayMaster, timetable, workObligation);
                        }

                        sum.ClosingCount = sum.InitialCount + sum.DayCount;
                        sum.ClosingMinutes = sum.InitialMinutes + sum.DayMinutes;
                        navigator.SaveDailySum(sum);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the day records of startDay..endDay that have no statistic set by hand (all of
        /// them with overwriteManual) their day's statistic again and recomputes their sums. A day
        /// with clockings keeps the statistic they gave it unless the day's statistic comes from
        /// more than its timetable (an automatic statistic, an announce or a command). Returns
        /// true when any statistic changed; the daily sums of firstDay..lastDay are then
        /// recomputed.
        /// </summary>
        private static bool RecomputeStatisticsInternal(TAWorktimesNavigator worktimesNavigator, DateTime firstDay, DateTime lastDay, DateTime startDay, DateTime endDay, HashSet<DateTime> deletedDays, bool overwriteManual)
        {
            bool recomputed = false;
            foreach (Worktime dayMaster in worktimesNavigator.GetWorktimes(startDay.Date, endDay.Date, WorktimesRecordType.DayMaster))
            {
                if (dayMaster.StatChanged && !overwriteManual && !deletedDays.Contains(dayMaster.startDay.Date))
                    continue;

                Statistic statistic = worktimesNavigator.GetStatistic(dayMaster.EventInPlaceId, dayMaster.startDay, null, out WorktimesDataSource dataSource);
                if (statistic == null || statistic.Id == dayMaster.StatId || dataSource == WorktimesDataSource.Timetable && (dayMaster.HasInTime || dayMaster.HasOutTime))
                    continue;

                dayMaster.StatId = statistic.Id;
                dayMaster.StatChanged = false;
                RecalculateDaySum(worktimesNavigator, dayMaster);
                recomputed = true;
            }

            if (recomputed)
                RecalculateDailySums(worktimesNavigator, firstDay, lastDay, DateTime.MaxValue, DateTime.MinValue);
            return recomputed;
        }
    }
}
