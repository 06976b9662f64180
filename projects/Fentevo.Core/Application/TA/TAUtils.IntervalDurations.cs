/*
 * Decides when a user's time-attendance day gets generated records and trims interval spans
 * against configured limits. Three generators run per day, and CheckAutomaticIntervals calls two
 * of them for each date before one sum recalculation: AddAutoStatistic swaps the day's statistic,
 * AddAutoInterval clips configured windows to recorded work spans, and AddAutoStandby places
 * standby windows. Each generator reads and writes through the shared TAWorktimesNavigator and
 * reports whether it changed anything. GetModifiedTime shifts, rounds or clamps a punch time by a
 * numbered modifier. GetDayDuration and GetIntervalDuration cut a span's end and work out lateness
 * or excess from counts and minutes taken from earlier records of the same day.
 */
using IntervalDuration = Fentevo.Application.TA.DataTypes.IntervalDuration;
using IntervalAggregate = Fentevo.Application.TA.DataTypes.IntervalAggregate;
using GemBox.Spreadsheet;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Definitions;
using PelmeRia.FENVIRO;
using QRCoder;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Linq.Expressions;
using System.Security;
using System.Xml.Serialization;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Application.TA;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Repositories;
using Fentevo.Application.Managers;
using Fentevo.Application.Reports.TA;
using Fentevo.Models;

namespace Fentevo.Application.TA
{
    public partial class TAUtils
    {
        /// <summary>
        /// Mails a PDF error report for all TA users covering yesterday and today to one configured
        /// recipient. It stops silently unless both the TA license and the auto-report setting are
        /// present, and stops with a logged message if the sum threshold or the recipient address
        /// is unusable.
        /// </summary>
        private static void AutomaticErrorReport()
        {
            if (!CodeksConfigManager.haveLicense(LicenseTypes.ta))
            {
                return;
            }
            if (!SettingsRepository.GetValue("ta_auto_error_report", false))
            {
                return;
            }

            log.LogMessage(Message.TA_Function_Start, "IN", "", nameof(AutomaticErrorReport));

            List<User> taUsers = UsersRepository.GetTAUsers();

            ReportErrorFilters filters = new ReportErrorFilters();
            // IsSumLess turns on the "sum less than" filter, so only days whose sum is below
            // SumLess are reported; a threshold of zero or less would make that filter
            // meaningless, hence the check that follows.
            filters.IsSumLess = true;
            filters.SumLess = SettingsRepository.GetValue("ta_auto_error_report_sum_less", 0);
            if (filters.SumLess <= 0)
            {
                log.LogMessage(Message.Wrong_Parameter, $"{nameof(AutomaticErrorReport)}: Wrong Sum less then value:{filters.SumLess}", "", nameof(AutomaticErrorReport));
                return;
            }
            string recipient = SettingsRepository.GetValue("ta_auto_error_report_recipient", string.Empty);
            if (!Validators.IsValidMailAddress(recipient))
            {
                log.LogMessage(Message.Wrong_Parameter, $"{nameof(AutomaticErrorReport)}: report recipient mail not configured or invalid: {recipient}", "", nameof(AutomaticErrorReport) + "#");
                return;
            }

            string language = CodeksConfigManager.codeksDefaultLanguage;
            ErrorReportADV report = new ErrorReportADV(new ReportCreatorInfo(language));
            // GenerateReport returns a bare file name, so it is joined with the generated-reports
            // directory before it is attached to the mail.
            string fileName = report.GenerateReport(taUsers, DateTime.Today.AddDays(-1), DateTime.Today, filters, FileFormat.Pdf, false);
            fileName = JDirectory.SafePathCombine(CodeksConfigManager.GeneratedReportsDirectory, fileName);
            string subject = TranslationManager.Translate("ta_auto_error_report", language);
            string textBody = TranslationManager.Translate("ta_auto_error_report", language) + " " + TranslationManager.Translate("mm_date", language) + DateTime.Today.AddDays(-1).ToShortDateString();

            MailManager.Send(null, new List<string>() { recipient }, subject, textBody, false, new string[] { fileName });

            log.LogMessage(Message.TA_Function_Start, "OUT", "", nameof(AutomaticErrorReport), null, 10);

        }

        /// <summary>
        /// Sets the statistic that the navigator considers right for the day on the day record, and
        /// returns true only when it actually changed something. Temporary statuses, day records
        /// not produced by the system, and days that already carry the desired statistic are left
        /// alone and give false.
        /// </summary>
        static public bool AddAutoStatistic(TAUserStatus userStatus, TAWorktimesNavigator worktimesNavigator, DateTime date)
        {
            if (userStatus.isTemp)
                return false;

            Worktime dayInterval = worktimesNavigator.GetDayInterval(date);
            if (dayInterval.datasource != WorktimesDataSource.system)
                return false;
            Statistic desiredStatistic = worktimesNavigator.GetStatistic(dayInterval.EventInPlaceId, date);
            if (desiredStatistic.Id == dayInterval.StatId)
                return false;
            int obligationForDay, overtimeObligationForDay;
            // The timetable and day obligation are looked up again because SetDayStatistic needs
            // both to re-rate the day under the new statistic.
            Timetable timetable = worktimesNavigator.GetTimetable(dayInterval.EventInPlaceId, date, null, out obligationForDay, out overtimeObligationForDay);
            worktimesNavigator.SetDayStatistic(dayInterval, desiredStatistic, timetable, obligationForDay);
            return true;
        }

        /// <summary>
        /// Builds auto-interval records for one date by clipping each active configured window to
        /// every complete work span of the day, including spans that run into later calendar days.
        /// Returns true if at least one record was saved, so the caller knows that sums need
        /// recalculating.
        /// </summary>
        static public bool AddAutoInterval(TAWorktimesNavigator worktimesNavigator, DateTime date)
        {
            bool added = false;
            log.LogMessage(Message.TA_Function_Start, "IN", "", "AddAutoIntervals", null, 10);
            Worktime dayInterval = worktimesNavigator.GetDayInterval(date);
            int obligationForDay, overtimeObligationForDay;
            Timetable timetable = worktimesNavigator.GetTimetable(dayInterval.EventInPlaceId, date, null, out obligationForDay, out overtimeObligationForDay);
            // allIntervals holds the candidate windows of the day's timetable; existingIntervals
            // holds the auto-interval records already stored for the date.
            List<Interval> allIntervals = TimetablesRepository.GetIntervalsByType(IntervalTypes.AutoInterval, timetable.Id);
            List<Worktime> existingIntervals = worktimesNavigator.GetWorktimes(date.Date, IntervalTypes.AutoInterval);
            // The holiday flag depends on the overtime obligation, while "azimuth" is a day with
            // no regular obligation; both decide whether an interval is active on the date.
            bool holiday = HolidayRepository.IsHoliday(date, overtimeObligationForDay);
            bool isAzimuth = (obligationForDay == 0);

            // Records the user never edited (in, out and statistic unchanged) are regenerated from
            // scratch: they are deleted and dropped from the list, so only edited records remain
            // to block overlapping new ones below.
            foreach (Worktime worktime in existingIntervals.FindAll(w => !w.InChanged && !w.OutChanged && !w.StatChanged))
            {
                existingIntervals.Remove(worktime);
                worktimesNavigator.Delete(worktime);
            }

            // Statistics already present on the day's records. An interval whose
            // StatisticIdCondition is in this set is not generated, and each new record adds its
            // own statistic so that later intervals in the same pass see it.
            var unchangedStats = new HashSet<int>(worktimesNavigator.GetWorktimes(date).Where(w => w.StatId > 0).Select(w => w.StatId));

            foreach (Interval interval in allIntervals)
            {
                if (!TimetablesRepository.IsIntervalActiveOnDate(interval, date, holiday, isAzimuth))
                {
                    continue;
                }

                // Проверка условий
                if (dayInterval.PresentSumTime < interval.MinDaySumCondition || (dayInterval.PresentSumTime > interval.MaxDaySumCondition && interval.MaxDaySumCondition > 0))
                {
                    continue;
                }

                if (unchangedStats.Contains(interval.StatisticIdCondition))
                {
                    continue;
                }

                // Проверка рабочих интервалов
                foreach (Worktime worktime in worktimesNavigator.GetAllDayIntervals(date).Where(w => w.HasInTime && w.HasOutTime))
                {
                    for (DateTime searchday = worktime.InTime.Date; searchday <= worktime.OutTime.Date; searchday = searchday.AddDays(1))
                    {
                        DateTime inTime = searchday.AddMinutes(interval.StartMin);
                        // When StartMin is not below StopMin the window wraps past midnight:
                        // StartMin 1320 and StopMin 360 give 22:00 to 06:00 the next day. Equal
                        // values give a full 24-hour window.
                        DateTime outTime = interval.StartMin < interval.StopMin ? searchday.AddMinutes(interval.StopMin) : searchday.AddDays(1).AddMinutes(interval.StopMin);

                        // The window is skipped if it does not touch the work span at all;
                        // touching end to start still counts.
                        if (worktime.InTime > outTime || worktime.OutTime < inTime)
                        {
                            continue;
                        }

                        // Clip the window to the work span. A span from 20:00 to 02:00 against a
                        // 22:00–06:00 window gives 22:00–02:00.
                        inTime = worktime.InTime > inTime ? worktime.InTime : inTime;
                        outTime = worktime.OutTime < outTime ? worktime.OutTime : outTime;

                        // An edited record of the same interval that overlaps the clipped part
                        // keeps the user's version and suppresses a new record.
                        if (existingIntervals.Any(w => w.InTime <= outTime && w.OutTime >= inTime && w.IntervalId == interval.Id))
                        {
                            continue;
                        }
                        bool searchDayHoliday = holiday;
                        bool searchDayIsAzimuth = isAzimuth;
                        // For a day other than the processed date, holiday and azimuth status come
                        // from that day's own timetable, so both days can be passed to the two-day
                        // activity check.
                        if (searchday != date)
                        {
                            int searchDayTimetableId, searchDayObligationForDay;
                            worktimesNavigator.GetTimetable(dayInterval.EventInPlaceId, searchday, null, out searchDayTimetableId, out searchDayObligationForDay);
                            searchDayHoliday = HolidayRepository.IsHoliday(searchday, searchDayObligationForDay);
                            searchDayIsAzimuth = searchDayTimetableId == 0;
                        }
                        if (TimetablesRepository.IsIntervalActiveOnDate(interval, searchday, date, searchDayHoliday, holiday, searchDayIsAzimuth, isAzimuth) == false)
                        {
                            continue;
                        }

                        // The new record belongs to the processed date even when its times fall on
                        // the following day.
                        Worktime newInterval = worktimesNavigator.AddIntervalRecord(date);

                        newInterval.InTime = inTime;
                        newInterval.OutTime = outTime;
                        // sumtime is the clipped length in minutes, as returned by
                        // DateTimeUtils.TimeDuration(out, in).
                        newInterval.sumtime = DateTimeUtils.TimeDuration(newInterval.OutTime, newInterval.InTime);
                        newInterval.InTimeText = interval.Text;
                        newInterval.IntervalId = interval.Id;
                        newInterval.TimetableId = timetable.Id;
                        newInterval.StatId = interval.StatisticId;
                        newInterval.datasource = WorktimesDataSource.interval;
                        worktimesNavigator.Save(newInterval);
                        unchangedStats.Add(newInterval.StatId);
                        added = true;
                        log.LogMessage(Message.TA_Function_Error, $"Added Auto Interval for userId: {worktimesNavigator.User.Id}, interval: {interval.Text}", "", "AddAutoIntervals");
                    }
                }
            }
            return added;
        }

        /// <summary>
        /// Creates standby records for one date from the timetable's automatic intervals plus the
        /// shift's own standby intervals. Unlike AddAutoInterval, each window is placed at its
        /// configured clock times on the date and is not clipped to work spans. Returns true if any
        /// record was saved.
        /// </summary>
        static public bool AddAutoStandby(TAWorktimesNavigator worktimesNavigator, DateTime date)
        {
            bool added = false;
            log.LogMessage(Message.TA_Function_Start, "IN", "", nameof(AddAutoStandby), null, 10);

            Worktime dayInterval = worktimesNavigator.GetDayInterval(date);
            int obligationForDay, overtimeObligationForDay;
            Timetable timetable = worktimesNavigator.GetTimetable(dayInterval.EventInPlaceId, date, null, out obligationForDay, out overtimeObligationForDay);
            List<Interval> intervals = TimetablesRepository.GetIntervalsByType(IntervalTypes.AutomaticInterval, timetable.Id);
            List<Interval> uniqueShiftIntervals = worktimesNavigator.GetShiftStandbyIntervals(date);
            List<Worktime> existingIntervals = worktimesNavigator.GetWorktimes(date.Date, WorktimesRecordType.Standby);
            bool holiday = HolidayRepository.IsHoliday(date, overtimeObligationForDay);
            bool isAzimuth = (obligationForDay == 0);

            // Shift intervals join the candidate list, so the edit check and the condition checks
            // below apply to them as well.
            intervals.AddRange(uniqueShiftIntervals);
            foreach (Worktime worktime in existingIntervals)
            {
                // An edited standby record removes its interval from the candidates, so the user's
                // version is kept and not duplicated. Unedited records are deleted and
                // regenerated.
                if (worktime.InChanged || worktime.OutChanged || worktime.StatChanged)
                {
                    intervals.RemoveAll(i => i.Id == worktime.IntervalId);
                }
                else
                {
                    worktimesNavigator.Delete(worktime);
                }
            }

            foreach (Interval interval in intervals)
            {
                if (!TimetablesRepository.IsIntervalActiveOnDate(interval, date, holiday, isAzimuth))
                {
                    continue;
                }

                // Проверка условий
                if (dayInterval.PresentSumTime < interval.MinDaySumCondition ||
                    (dayInterval.PresentSumTime > interval.MaxDaySumCondition && interval.MaxDaySumCondition > 0))
                {
                    continue;
                }

                Worktime newInterval = worktimesNavigator.AddStandbyRecord(date);

                newInterval.InTime = date.AddMinutes(interval.StartMin);
                // Same wrap rule as the auto intervals: StartMin 1380 with StopMin 420 gives 23:00
                // on the date until 07:00 the next day.
                newInterval.OutTime = interval.StartMin < interval.StopMin ? date.AddMinutes(interval.StopMin) : date.AddDays(1).AddMinutes(interval.StopMin);
                newInterval.sumtime = DateTimeUtils.TimeDuration(newInterval.OutTime, newInterval.InTime);
                newInterval.InTimeText = interval.Text;
                newInterval.IntervalId = interval.Id;
                newInterval.TimetableId = timetable.Id;
                newInterval.StatId = interval.StatisticId;
                newInterval.datasource = WorktimesDataSource.interval;
                worktimesNavigator.Save(newInterval);
                added = true;
                log.LogMessage(Message.TA_Function_Error, $"Added Auto Standby for userId: {worktimesNavigator.User.Id}, interval: {interval.Text}", "", nameof(AddAutoStandby));
            }
            return added;
        }

        /// <summary>
        /// Runs both generators for every date from startdate to endDate inclusive, then
        /// recalculates the whole range once if either reported a change. `|=` does not
        /// short-circuit, so both generators run for every date.
        /// </summary>
        public static void CheckAutomaticIntervals(int userId, DateTime startdate, DateTime endDate, bool checkMonthLocking, TAWorktimesNavigator worktimesNavigator)
        {
            bool recalculate = false;
            for (DateTime date = startdate.Date; date <= endDate.Date; date = date.AddDays(1))
            {
                recalculate |= TAUtils.AddAutoInterval(worktimesNavigator, date);
                recalculate |= TAUtils.AddAutoStandby(worktimesNavigator, date);
            }
            if (recalculate)
            {
                TAUtils.RecalculateSum(userId, startdate, endDate, checkMonthLocking, false, worktimesNavigator);
            }
        }

        /// <summary>
        /// Applies modifier number 1 to 9 to a time using minutes since midnight; any other number
        /// returns the time unchanged. DateTime.MinValue is treated as "no time" and is returned
        /// unchanged after a log entry.
        /// </summary>
        static public DateTime GetModifiedTime(int modifier, int modifierValue, DateTime time)
        {
            DateTime result = time;
            //start as is time
            if (time == DateTime.MinValue)
            {
                log.LogMessage(Message.Wrong_Parameter, "Unexpected time: minimal value " + DateTime.MinValue.ToString() + ", aborting modifications.", " ", nameof(GetModifiedTime), null, 0);
                return result;
            }
            DateTime dayBegin = time.Date;
            // timeDuration is minutes since midnight, for example 08:07 gives 487.
            int timeDuration = DateTimeUtils.TimeDuration(time, dayBegin);
            switch (modifier)
            {
                case 1:
                    //at modify to modifierValue struct hhmm
                    result = dayBegin.AddMinutes(modifierValue);
                    break;
                case 2:
                    //later modifierValue struct hhmm
                    result = dayBegin.AddMinutes(timeDuration + modifierValue);
                    break;
                case 3:
                    //earlier modifierValue struct hhmm
                    result = dayBegin.AddMinutes(timeDuration - modifierValue);
                    break;
                case 4:
                    //round up to modifierValue minutes
                    if ((modifierValue > 0) && ((timeDuration % modifierValue) > 0))
                    {
                        result = dayBegin.AddMinutes((timeDuration - (timeDuration % modifierValue)) + modifierValue);
                    }
                    break;
                case 5:
                    //round down to modifierValue minutes
                    if ((modifierValue > 0) && ((timeDuration % modifierValue) > 0))
                    {
                        result = dayBegin.AddMinutes((timeDuration - (timeDuration % modifierValue)));
                    }
                    break;
                case 6:
                    //not earlier then value struct hhmm
                    result = dayBegin.AddMinutes(Math.Max(timeDuration, modifierValue));
                    break;
                case 7:
                    //not later then value struct hhmm
                    result = dayBegin.AddMinutes(Math.Min(timeDuration, modifierValue));
                    break;
                case 8:
                    //to the nearest xx minutes , ignore hours
                    dayBegin = dayBegin.AddHours(time.TimeOfDay.Hours);
                    if ((timeDuration % 60) > (modifierValue % 60))
                    {
                        dayBegin = dayBegin.AddHours(1);
                    }
                    result = dayBegin.AddMinutes(modifierValue);
                    break;
                case 9:
                    //to the nearest xx minutes , ignore hours not before day start
                    dayBegin = dayBegin.AddHours(time.TimeOfDay.Hours);
                    if ((timeDuration % 60) < (modifierValue % 60))
                    {
                        dayBegin = dayBegin.AddHours(-1);
                    }
                    dayBegin = dayBegin.AddHours(-(modifierValue / 60));//add hours part of minutes
                    result = dayBegin.AddMinutes(modifierValue % 60);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Casts the enum to its number, so StartAtModifierType values must match the case numbers
        /// of the int overload.
        /// </summary>
        static public DateTime GetModifiedTime(StartAtModifierType modifier, int modifierValue, DateTime time)
        {
            return GetModifiedTime((int)modifier, modifierValue, time);
        }

        /// <summary>
        /// Same cast for stop modifiers; their values must also match the case numbers.
        /// </summary>
        static public DateTime GetModifiedTime(StopAtModifierType modifier, int modifierValue, DateTime time)
        {
            return GetModifiedTime((int)modifier, modifierValue, time);
        }

        /// <summary>
        /// Aggregates the records of a statistic and of every statistic whose AddToStatId points at
        /// it. It does this by collecting all timetable intervals mapped to those statistics and
        /// counting the day's records of those intervals.
        /// </summary>
        public static IntervalAggregate GetStatisticAggregate(int statisticId, DateTime date, DateTime eventTime, TAWorktimesNavigator worktimesNavigator)
        {
            List<int> statisticIds = StatisticsRepository.GetAll()
                .Where(s => s.Id == statisticId || s.AddToStatId == statisticId)
                .Select(s => s.Id)
                .ToList();
            List<int> intervalIds = TimetablesRepository.GetAllIntervals()
                .Where(i => statisticIds.Contains(i.StatisticId))
                .Select(i => i.Id)
                .ToList();
            return GetIntervalAggregate(intervalIds, date, eventTime, worktimesNavigator);
        }

        public static IntervalAggregate GetIntervalAggregate(int intervalId, DateTime date, DateTime eventTime, TAWorktimesNavigator worktimesNavigator)
        {
            return GetIntervalAggregate(new List<int> { intervalId }, date, eventTime, worktimesNavigator);
        }

        /// <summary>
        /// Counts and sums the day's records whose IntervalId is in the list and whose in or out
        /// time is set (later than MinValue) and earlier than eventTime. These are the uses that
        /// came before the span being evaluated. Duration adds up the stored sumtime minutes.
        /// </summary>
        static IntervalAggregate GetIntervalAggregate(List<int> intervalIds, DateTime date, DateTime eventTime, TAWorktimesNavigator worktimesNavigator)
        {
            IntervalAggregate result = new IntervalAggregate();
            foreach (Worktime w in worktimesNavigator.GetWorktimes(date.Date).Where(w => intervalIds.Contains(w.IntervalId) && ((w.InTime > DateTime.MinValue && w.InTime < eventTime) || (w.OutTime > DateTime.MinValue && w.OutTime < eventTime))))
            {
                result.Count++;
                result.Duration += w.sumtime;
            }
            return result;
        }

        /// <summary>
        /// Limits a span using sumTime, the running total of the day's minutes including this span.
        /// It returns the adjusted OutTime and, for some modifiers, Lateness or Excess. The
        /// AbsoluteLate, DayObligationWithTolerance, No and DayObligationPlusSum cases return early
        /// and so skip the AddExit step at the end.
        /// </summary>
        public static IntervalDuration GetDayDuration(Interval interval, int placeId, DateTime date, DateTime inTime, DateTime outTime, int sumTime, TAWorktimesNavigator worktimesNavigator)
        {
            IntervalDuration result = new IntervalDuration(interval, inTime, outTime);
            int duration = DateTimeUtils.TimeDuration(outTime, inTime);

            // The count used for MaxCount and for the place limit comes from the day's records
            // with IntervalId 0 that started or ended before inTime.
            IntervalAggregate aggregate = GetIntervalAggregate(0, date, inTime, worktimesNavigator);

            int unitCount = aggregate.Count;
            // The minutes counted before this span: with a sumTime of 70 and a 30-minute span,
            // summaryDuration is 40.
            int summaryDuration = sumTime - duration;

            // Once the count reaches MaxCount the span is cut to zero length, and Excess is the
            // position beyond the limit: with MaxCount 2 and 2 earlier records, Excess is 1.
            if (interval.MaxCount > 0 && unitCount >= interval.MaxCount)
            {
                result.OutTime = inTime;
                result.Excess = unitCount - interval.MaxCount + 1;
            }
            else
            {
                switch (interval.MaxDurationModifier)
                {
                    case MaxDurationModifierType.Default:
                        // With MaxDuration 60, 40 earlier minutes and a 30-minute span, the total
                        // of 70 exceeds 60, so OutTime becomes inTime plus 20. If the earlier
                        // minutes alone exceed the limit, the span collapses to inTime.
                        if (interval.MaxDuration > 0 && duration + summaryDuration > interval.MaxDuration)
                        {
                            if (summaryDuration > interval.MaxDuration)
                            {
                                result.OutTime = inTime;
                            }
                            else
                            {
                                result.OutTime = inTime.AddMinutes(interval.MaxDuration - summaryDuration);
                            }
                        }
                        break;
                    case MaxDurationModifierType.FirstInterval:
                        // Only the current span is limited; earlier minutes are ignored.
                        if (interval.MaxDuration > 0 && duration > interval.MaxDuration)
                        {
                            result.OutTime = inTime.AddMinutes(interval.MaxDuration);
                        }
                        break;
                    case MaxDurationModifierType.DayObligation:
                        int obligationForDay = worktimesNavigator.GetWorkObligation(placeId, date);
                        // Once the day total is over the obligation, the end moves back by the
                        // remainder of sumTime modulo MaxDuration: a sumTime of 500 with
                        // MaxDuration 30 moves OutTime 20 minutes earlier. The end is never moved
                        // before inTime.
                        if (interval.MaxDuration > 0 && sumTime > obligationForDay)
                        {
                            result.OutTime = outTime.AddMinutes(-sumTime % interval.MaxDuration);
                            if (inTime > result.OutTime)
                            {
                                result.OutTime = inTime;
                            }
                        }
                        break;
                    case MaxDurationModifierType.Divisible:
                        if (interval.MaxDuration > 0)
                        {
                            // The same remainder cut as DayObligation, applied whether or not the
                            // obligation is exceeded, so the day total ends on a multiple of
                            // MaxDuration.
                            result.OutTime = outTime.AddMinutes(-sumTime % interval.MaxDuration);
                            if (inTime > result.OutTime)
                            {
                                result.OutTime = inTime;
                            }
                        }
                        break;
                    case MaxDurationModifierType.AbsoluteLate:
                        // newOutTime is the end at which the day total equals MaxDuration,
                        // combined with inTime through DateTimeUtils.MaxOrDefault.
                        DateTime newOutTime = DateTimeUtils.MaxOrDefault(inTime, outTime.AddMinutes(interval.MaxDuration - sumTime));
                        if (sumTime > interval.MaxDuration)
                        {
                            result.OutTime = newOutTime;
                            if (interval.AddExit)
                            {
                                // With AddExit, the cut-off minutes are reported as lateness.
                                result.Lateness = DateTimeUtils.TimeDuration(outTime, newOutTime);
                            }
                        }
                        else if (interval.AlwaysLate)
                        {
                            // Under the limit with AlwaysLate, lateness is instead the unused
                            // minutes between outTime and the point where the limit would be
                            // reached.
                            result.Lateness = DateTimeUtils.TimeDuration(newOutTime, outTime);
                        }
                        return result;
                    case MaxDurationModifierType.DayObligationWithTolerance:
                        // The tolerated total is the day's work obligation for the place plus
                        // MaxDuration; from here on it behaves like AbsoluteLate.
                        int toleratedDayObligation = worktimesNavigator.GetWorkObligation(placeId, date) + interval.MaxDuration;

                        newOutTime = DateTimeUtils.MaxOrDefault(inTime, outTime.AddMinutes(toleratedDayObligation - sumTime));
                        if (sumTime > toleratedDayObligation)
                        {
                            result.OutTime = newOutTime;
                            if (interval.AddExit)
                            {
                                result.Lateness = DateTimeUtils.TimeDuration(outTime, newOutTime);
                            }
                        }
                        else if (interval.AlwaysLate)
                        {
                            result.Lateness = DateTimeUtils.TimeDuration(newOutTime, outTime);
                        }
                        return result;
                    case MaxDurationModifierType.No:
                        // The end is moved to where the day total equals MaxDuration, which can
                        // lengthen the span. With AddExit, a lengthening is turned into lateness
                        // and the original end is kept.
                        result.OutTime = DateTimeUtils.MaxOrDefault(inTime, outTime.AddMinutes(interval.MaxDuration - sumTime));
                        if (interval.AddExit && outTime < result.OutTime)
                        {
                            result.Lateness = DateTimeUtils.TimeDuration(result.OutTime, outTime);
                            result.OutTime = outTime;
                        }
                        return result;
                    case MaxDurationModifierType.DayObligationPlusSum:
                        // Like No, but the target total is the day's obligation plus MaxDuration.
                        toleratedDayObligation = worktimesNavigator.GetWorkObligation(placeId, date) + interval.MaxDuration;
                        result.OutTime = DateTimeUtils.MaxOrDefault(inTime, outTime.AddMinutes(toleratedDayObligation - sumTime));
                        if (interval.AddExit && outTime < result.OutTime)
                        {
                            result.Lateness = DateTimeUtils.TimeDuration(result.OutTime, outTime);
                            result.OutTime = outTime;
                        }
                        return result;
                    case MaxDurationModifierType.OncePerDayOnPlaceLevel:
                        // Count and minute limits come from the parent place found by
                        // GetPlaceParentWithUseLimitation; without such a parent the span is
                        // unchanged.
                        Place parentPlace = PlacesRepository.GetPlaceParentWithUseLimitation(placeId);
                        if (parentPlace != null)
                        {
                            if (parentPlace.AllowedIntervalCount > 0 && unitCount >= parentPlace.AllowedIntervalCount)
                            {
                                result.OutTime = inTime;
                                result.Excess = unitCount - parentPlace.AllowedIntervalCount + 1;
                            }
                            else if (parentPlace.AllowedIntervalDuration > 0 && duration + summaryDuration > parentPlace.AllowedIntervalDuration)
                            {
                                if (summaryDuration > parentPlace.AllowedIntervalDuration)
                                {
                                    result.OutTime = inTime;
                                }
                                else
                                {
                                    result.OutTime = inTime.AddMinutes(parentPlace.AllowedIntervalDuration - summaryDuration);
                                }
                            }
                        }
                        break;
                }

                if (interval.AddExit)
                {
                    // The exit time is AddExitTime minutes after midnight of the day OutTime falls
                    // on. When that lands after OutTime, at or past the night-work time, and the
                    // span crosses midnight, it belongs to the previous day, so it is moved back
                    // one day.
                    DateTime originalExitTime = result.OutTime.Date.AddMinutes(interval.AddExitTime);
                    if (originalExitTime > result.OutTime && originalExitTime.TimeOfDay >= TASettings.NightWork && result.InTime.Date < result.OutTime.Date)
                    {
                        originalExitTime = originalExitTime.AddDays(-1);
                    }
                    // The exit time is not placed before the span's start; when it is earlier than
                    // the current end, the span ends there and the minutes after it are counted as
                    // lateness.
                    originalExitTime = DateTimeUtils.MaxOrDefault(result.InTime, originalExitTime);
                    if (originalExitTime < result.OutTime)
                    {
                        result.Lateness = DateTimeUtils.TimeDuration(result.OutTime, originalExitTime);
                        result.OutTime = originalExitTime;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Limits one span against the earlier uses of the same interval on the date, reporting
        /// minutes beyond the limit as Lateness. Unlike GetDayDuration, the earlier minutes come
        /// from the interval's own records and not from a running day total. dayPlaceId supplies
        /// the work obligation, and placeId selects the parent place for place-level limits.
        /// </summary>
        public static IntervalDuration GetIntervalDuration(Interval interval, int placeId, int dayPlaceId, DateTime date, DateTime inTime, DateTime outTime, TAWorktimesNavigator worktimesNavigator)
        {
            IntervalDuration result = new IntervalDuration(interval, inTime, outTime);
            int duration = DateTimeUtils.TimeDuration(outTime, inTime);

            IntervalAggregate aggregate = GetIntervalAggregate(interval.Id, date, inTime, worktimesNavigator);

            int unitCount = aggregate.Count;
            int summaryDuration = aggregate.Duration;

            // Once the count limit is reached, the whole span becomes lateness and collapses to
            // inTime.
            if (interval.MaxCount > 0 && unitCount >= interval.MaxCount)
            {
                result.OutTime = inTime;
                result.Lateness = duration;
                result.Excess = unitCount - interval.MaxCount + 1;
            }
            else
            {
                switch (interval.MaxDurationModifier)
                {
                    case MaxDurationModifierType.Default:
                        if (interval.MaxDuration > 0 && duration + summaryDuration > interval.MaxDuration)
                        {
                            // With MaxDuration 30, 20 earlier minutes and a 15-minute span,
                            // Lateness is 5 and OutTime is inTime plus 10.
                            result.Lateness = duration + summaryDuration - interval.MaxDuration;
                            if (summaryDuration > interval.MaxDuration)
                            {
                                result.OutTime = inTime;
                            }
                            else
                            {
                                result.OutTime = inTime.AddMinutes(interval.MaxDuration - summaryDuration);
                            }
                        }
                        break;
                    case MaxDurationModifierType.FirstInterval:
                        if (interval.MaxDuration > 0 && duration > interval.MaxDuration)
                        {
                            result.Lateness = duration - interval.MaxDuration;
                            result.OutTime = inTime.AddMinutes(interval.MaxDuration);
                        }
                        break;
                    case MaxDurationModifierType.DayObligation:
                        int obligationForDay = worktimesNavigator.GetWorkObligation(dayPlaceId, date);
                        // Over the obligation, the span is trimmed to a multiple of MaxDuration: a
                        // 100-minute span with MaxDuration 30 gives Lateness 10 and OutTime at
                        // inTime plus 90. Otherwise OutTime is set from the span length, keeping
                        // the full span.
                        if (interval.MaxDuration > 0 && duration > obligationForDay)
                        {
                            result.Lateness = duration % interval.MaxDuration;
                            result.OutTime = inTime.AddMinutes(duration - result.Lateness);
                        }
                        else
                        {
                            result.OutTime = inTime.AddMinutes(duration);
                        }
                        break;
                    case MaxDurationModifierType.Divisible:
                        if (interval.MaxDuration > 0)
                        {
                            // Always trims to a multiple of MaxDuration when it is positive; a
                            // MaxDuration of 0 keeps the full span.
                            result.Lateness = duration % interval.MaxDuration;
                            result.OutTime = inTime.AddMinutes(duration - result.Lateness);
                        }
                        else
                        {
                            result.OutTime = inTime.AddMinutes(duration);
                        }
                        break;
                    case MaxDurationModifierType.AbsoluteLate:
                        // OutTime is set to inTime plus MaxDuration even when AlwaysLate applies
                        // to a shorter span, which lengthens it, while Lateness is kept at zero or
                        // above.
                        if (interval.AlwaysLate || duration > interval.MaxDuration)
                        {
                            result.Lateness = Math.Max(duration - interval.MaxDuration, 0);
                            result.OutTime = inTime.AddMinutes(interval.MaxDuration);
                        }
                        break;
                    case MaxDurationModifierType.DayObligationWithTolerance:
                        int toleratedDayObligation = worktimesNavigator.GetWorkObligation(dayPlaceId, date) + interval.MaxDuration;
                        // Like AbsoluteLate, but the limit is the day's obligation for dayPlaceId
                        // plus MaxDuration as tolerance.
                        if (interval.AlwaysLate || duration > toleratedDayObligation)
                        {
                            result.Lateness = Math.Max(duration - toleratedDayObligation, 0);
                            result.OutTime = inTime.AddMinutes(toleratedDayObligation);
                        }
                        break;
                    case MaxDurationModifierType.EndWithToleranceFrom:
                        // intervalEnd is the configured stop time on the date, on the next day
                        // when the window wraps past midnight.
                        DateTime intervalEnd = interval.StartMin < interval.StopMin ? date.AddMinutes(interval.StopMin) : date.AddDays(1).AddMinutes(interval.StopMin);
                        int possibleDurationToToleranceFrom = Math.Max(DateTimeUtils.TimeDuration(intervalEnd, inTime), 0);
                        int possibleDurationBecauseTolerance = Math.Max(interval.MaxDuration - summaryDuration, 0);
                        // The span may last until the interval end and, when MaxDuration is
                        // positive, only as long as the remaining allowance. With an end at 16:00,
                        // an inTime of 15:30, MaxDuration 20 and 5 earlier minutes, that is
                        // min(30, 15) = 15, so a 25-minute span gets Lateness 10 and ends at
                        // 15:45.
                        int possibleDuration = interval.MaxDuration > 0 ? Math.Min(possibleDurationToToleranceFrom, possibleDurationBecauseTolerance) : possibleDurationToToleranceFrom;

                        if (interval.AlwaysLate || duration > possibleDuration)
                        {
                            result.Lateness = Math.Max(duration - possibleDuration, 0);
                            result.OutTime = inTime.AddMinutes(possibleDuration);
                        }
                        break;
                    case MaxDurationModifierType.OncePerDayOnPlaceLevel:
                        // The place-level limit counts uses across the whole statistic family
                        // instead of this one interval, so the aggregate is replaced before the
                        // parent place's limits are checked.
                        aggregate = GetStatisticAggregate(interval.StatisticId, date, inTime, worktimesNavigator);
                        unitCount = aggregate.Count;
                        summaryDuration = aggregate.Duration;
                        Place parentPlace = PlacesRepository.GetPlaceParentWithUseLimitation(placeId);
                        if (parentPlace != null)
                        {
                            if (parentPlace.AllowedIntervalCount > 0 && unitCount >= parentPlace.AllowedIntervalCount)
                            {
                                result.OutTime = inTime;
                                result.Lateness = duration;
                                result.Excess = unitCount - parentPlace.AllowedIntervalCount + 1;
                            }
                            else if (parentPlace.AllowedIntervalDuration > 0 && duration + summaryDuration > parentPlace.AllowedIntervalDuration)
                            {
                                result.Lateness = duration + summaryDuration - parentPlace.AllowedIntervalDuration;
                                if (summaryDuration > parentPlace.AllowedIntervalDuration)
                                {
                                    result.OutTime = inTime;
                                }
                                else
                                {
                                    result.OutTime = inTime.AddMinutes(parentPlace.AllowedIntervalDuration - summaryDuration);
                                }
                            }
                        }
                        break;
                }
            }

            return result;
        }
    }
}
