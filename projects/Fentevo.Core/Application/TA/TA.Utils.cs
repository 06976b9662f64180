/*
 * Computes rounding and limit overflow for per-period statistic totals, emails a user's managers
 * when a statistic limit is exceeded or on other events, and assembles a user's attendance data
 * for a date range. The GetUserAttendanceData overloads all lead to the seven-argument version.
 * That version may first write predicted work time into the shared TAWorktimesNavigator, then runs
 * ComputeWorkHours and reads the saldo for fromDate's month, creating it if absent.
 * ComputeWorkHoursPeriod derives the limit and the overflow amount and may call
 * ComputeWorkHoursPeriodSendMail. SetNewSaldoToToday recomputes saldo one month at a time up to a
 * given moment.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLibEX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using static Fentevo.Application.TA.DataTypes.UserStatisticSum;

namespace Fentevo.Application.TA
{
    public partial class TAUtils
    {
        /// <summary>
        /// Rounds the magnitude of sum to a multiple of the statistic's period and keeps its sign,
        /// so Below moves toward zero and Above away from zero even for negative totals. With
        /// period 60 and sum 130 (remainder 10), AboveOrBelow and Below give 120 and Above gives
        /// 180; sum -130 gives -120 or -180. A zero sum, a zero period or an exact multiple is
        /// returned unchanged.
        /// </summary>
        private static int ComputeWorkHoursPeriodRound(Statistic statistic, int workObligation, int sum)
        {
            if (sum == 0)
            {
                return sum;
            }

            int period = ComputeWorkHoursPeriodRoundTime(statistic, workObligation);
            // A zero period means no rounding applies, either because PeriodRoundTime is 0 or
            // because the round type is not one of the listed values.
            if (period == 0)
            {
                return sum;
            }

            int abs = Math.Abs(sum);
            int rem = abs % period;
            if (rem == 0)
            {
                return sum;
            }

            switch (statistic.PeriodRoundType)
            {
                case StatPeriodRoundType.AboveOrBelow:
                case StatPeriodRoundType.AboveOrBelowMinutesAndShift:
                    // Halfway goes away from zero: with period 60 and sum 150 the remainder is 30,
                    // and 30 * 2 >= 60 gives 180.
                    if ((rem * 2) >= period)
                    {
                        return Math.Sign(sum) * (abs + (period - rem));
                    }
                    return Math.Sign(sum) * (abs - rem);

                case StatPeriodRoundType.Below:
                case StatPeriodRoundType.BelowMinutesAndShift:
                    return Math.Sign(sum) * (abs - rem);

                case StatPeriodRoundType.Above:
                case StatPeriodRoundType.AboveMinutesAndShift:
                    return Math.Sign(sum) * (abs - rem + period);
            }

            return sum;
        }
        /// <summary>
        /// The plain types use the configured round time alone. The MinutesAndShift types add the
        /// work obligation before taking the absolute value, so round time 30 with obligation 480
        /// gives 510. Any other type yields 0, which makes the caller leave the sum as it is.
        /// </summary>
        private static int ComputeWorkHoursPeriodRoundTime(Statistic statistic, int workObligation)
        {
            switch (statistic.PeriodRoundType)
            {
                case StatPeriodRoundType.AboveOrBelow:
                case StatPeriodRoundType.Below:
                case StatPeriodRoundType.Above:
                    return Math.Abs(statistic.PeriodRoundTime);

                case StatPeriodRoundType.AboveOrBelowMinutesAndShift:
                case StatPeriodRoundType.BelowMinutesAndShift:
                case StatPeriodRoundType.AboveMinutesAndShift:
                    return Math.Abs(statistic.PeriodRoundTime + workObligation);
            }

            return 0;
        }
        /// <summary>
        /// Returns how far sum exceeds the limit when the overflow mode reports overflow, and 0
        /// otherwise. For example, FixedAttendanceAndFixedLimit with obligation 480 and maxTime 60
        /// gives limit 540, so sum 600 returns 60.
        /// </summary>
        private static int ComputeWorkHoursPeriod(PeriodModes periodMode, DateTime date, User user, Statistic statistic, StatPeriodMaxType maxTimeMode, int maxTime, StatPeriodMaxOverflowType maxOverflowMode, bool maxNotify, int workObligation, int sum, bool sendMail, int[] sendMailStatIds = null)
        {
            int toRenderCounter = 0;
            if (maxTimeMode != StatPeriodMaxType.None)
            {
                int limit = 0;

                switch (maxTimeMode)
                {
                    case StatPeriodMaxType.FixedAttendance:
                        limit = workObligation;
                        break;
                    case StatPeriodMaxType.FixedAttendanceAndFixedLimit:
                        limit = workObligation + maxTime;
                        break;
                    // The timetable-based modes leave limit at 0, so any positive sum counts as
                    // overflow for them.
                    case StatPeriodMaxType.FixedAttendanceAndTimetableLimit:
                        break;

                    case StatPeriodMaxType.FixedLimit:
                        limit = maxTime;
                        break;
                    case StatPeriodMaxType.TimetableLimit:
                        break;
                }

                bool overflow = sum > limit;

                switch (maxOverflowMode)
                {
                    // PassOverflow returns 0 but can still send the notification mail below.
                    case StatPeriodMaxOverflowType.PassOverflow:
                        break;

                    case StatPeriodMaxOverflowType.Notification:
                    case StatPeriodMaxOverflowType.PassOverflowAndNotification:
                    case StatPeriodMaxOverflowType.HideWhenOverflow:
                        if (overflow)
                        {
                            toRenderCounter = sum - limit;
                        }
                        break;

                    // Overflow modes not listed return 0 at once, so no mail is sent for them.
                    default:
                        return toRenderCounter;
                }

                // Mail requires overflow, the notify flag and the sendMail flag. sendMailStatIds
                // narrows the statistics only when it is given; null allows every statistic.
                if (overflow && maxNotify && sendMail && ((sendMailStatIds == null) || sendMailStatIds.Any(id => id == statistic.Id)))
                {
                    ComputeWorkHoursPeriodSendMail(periodMode, date, user, statistic, limit, sum);
                }
            }

            return toRenderCounter;
        }
        private static void ComputeWorkHoursPeriodSendMail(PeriodModes periodMode, DateTime date, User user, Statistic statistic, int limit, int sum)
        {
            // Nothing is sent unless the license check passes and the limit-exceeded mail setting,
            // false by default, is enabled.
            if (!CodeksConfigManager.haveLicense(5))
                return;

            if (!SettingsRepository.GetValue("mail_send_when_statistic_limit_exceeded", false))
            {
                return;
            }

            // Recipients who hold the Reports right for the user's department are grouped by
            // language, so each language group gets one mail translated for it.
            var groupsByLanguage = UsersRepository.GetRecipients(AdminRight.ObjectTypeEnum.Reports, user.DepartmentId).GroupBy(u => u.Language);
            foreach (var g in groupsByLanguage)
            {
                var language = g.Key;

                string period;
                switch (periodMode)
                {
                    case PeriodModes.DAY:
                        period = TranslationManager.Translate("ackit_daily", "Daily", language);
                        break;
                    case PeriodModes.WEEK:
                        period = TranslationManager.Translate("ackit_weekly", "Weekly", language);
                        break;
                    case PeriodModes.MONTH:
                        period = TranslationManager.Translate("ackit_monthly", "Monthly", language);
                        break;
                    case PeriodModes.YEAR:
                        period = TranslationManager.Translate("ackit_yearly", "Yearly", language);
                        break;
                    default:
                        period = string.Empty;
                        break;
                }

                // Both sum and limit are split by 60 into quotient and remainder and padded to at
                // least two digits, so 545 becomes "09:05".
                int workMins = sum / 60;
                int workSecs = sum % 60;
                int limitMins = limit / 60;
                int limitSecs = limit % 60;

                var sworkMins = (workMins < 10 ? "0" + workMins : workMins.ToString());
                var sworkSecs = (workSecs < 10 ? "0" + workSecs : workSecs.ToString());
                var slimitMins = (limitMins < 10 ? "0" + limitMins : limitMins.ToString());
                var slimitSecs = (limitSecs < 10 ? "0" + limitSecs : limitSecs.ToString());

                string subject = String.Join(string.Empty
                    , TranslationManager.Translate("csm_statistic_limit_exceeded", "Statistic limit exceeded", language)
                    , " (", user.LastAndFirstName, ")");

                // The body is built as HTML with line breaks and ends with a link to the user's
                // statistics page, built from the configured link path and the user id.
                string body = String.Join(string.Empty
                    , TranslationManager.Translate("mm_user", "user", language)
                    , " ", user.LastAndFirstName, " ", TranslationManager.Translate("csm_has_exceeded_statistic_limit", "has exceeded statistic limit", language), ".<br />"
                    , TranslationManager.Translate("mm_statistic_name", "Statistic", language), ": [", statistic.Name, "] ", statistic.Description, ".<br />"
                    , period, ": ", sworkMins, ":", sworkSecs, " / ", slimitMins, ":", slimitSecs, "<br />"
                    , TranslationManager.Translate("mm_date", "Date", language), ": ", date.ToLocalTime().ToLongDateString(), "<br />"
                    , "<a href=\"", CodeksConfigManager.GetLinkPath(), "modules/showuserstats/showuserstats.html?is_admin=0&user_id=", user.Id.ToString(), "\">"
                    , TranslationManager.Translate("am_menu_ta_registration_stats", "T&A Registration statistics", language), "</a>");

                MailManager.Send(null
                    , g.Select(u => u.Email)
                    , subject
                    , body, true);
            }
        }
        /// <summary>
        /// Sends one mail per language group to recipients who hold the given right in the user's
        /// department; the user is excluded from the recipients.
        /// </summary>
        public static void SendMailForUser(User user, AdminRight.ObjectTypeEnum right, string subjectKeyword, string bodyKeyword, params string[] parameters)
        {
            var groupsByLanguage = UsersRepository.GetRecipients(right, user.DepartmentId, excludeUserId: user.Id).GroupBy(u => u.Language);
            foreach (var g in groupsByLanguage)
            {
                var language = g.Key;

                // The translations pass no default text, so the keywords must have translations.
                string subject = String.Join(string.Empty
                    , TranslationManager.Translate(subjectKeyword, null, language)
                    , " (", user.LastAndFirstName, ")");

                string body = String.Join(string.Empty
                    , TranslationManager.Translate("mm_user", null, language)
                    , " ", user.LastAndFirstName, " ", TranslationManager.Translate(bodyKeyword, null, language), "<br />");

                // Placeholders are numbered from 1: with parameters "A" and "B", every "%s1"
                // becomes "A" and every "%s2" becomes "B" in both subject and body.
                for (int i = 0; i < parameters.Length; i++)
                {
                    var key = "%s" + (i + 1).ToString();
                    var value = parameters[i];
                    subject = subject.Replace(key, value);
                    body = body.Replace(key, value);
                }

                MailManager.Send(null
                    , g.Select(u => u.Email)
                    , subject
                    , body
                    , true);
            }
        }

        
        public static UserAttendanceData GetUserAttendanceData(User forUser, DateTime fromDate, DateTime toDate)
        {
            return GetUserAttendanceData(forUser, fromDate, toDate, false);
        }

        /// <summary>
        /// Builds a navigator that covers exactly fromDate to toDate; the next overload also turns
        /// off passage filtering and grouping.
        /// </summary>
        public static UserAttendanceData GetUserAttendanceData(User forUser, DateTime fromDate, DateTime toDate, bool predictWorktime)
        {
            TAWorktimesNavigator worktimesData = new TAWorktimesNavigator(forUser.Id, fromDate, toDate);
            return GetUserAttendanceData(forUser, fromDate, toDate, predictWorktime, worktimesData);
        }

        public static UserAttendanceData GetUserAttendanceData(User forUser, DateTime fromDate, DateTime toDate, bool predictWorktime, TAWorktimesNavigator worktimeIntervals)
        {
            return GetUserAttendanceData(forUser, fromDate, toDate, predictWorktime, worktimeIntervals, null, false);
        }

       
        public static UserAttendanceData GetUserAttendanceData(User forUser, DateTime fromDate, DateTime toDate, bool predictWorktime, TAWorktimesNavigator worktimeIntervals, List<int> passageIds, bool eBolStatGrouping)
        {
            UserAttendanceData attendanceData = new UserAttendanceData();
            // A missing user, or either date before the initial revision date, yields an empty
            // result without touching the navigator.
            if (forUser == null || fromDate < AccessRevision.InitialRevisionDate || toDate < AccessRevision.InitialRevisionDate)
            {
                return attendanceData;
            }

            // Prediction runs only from today through toDate, so past days keep their real data,
            // and the loop does nothing when toDate is before today. It changes the navigator's
            // day intervals in place, so ComputeWorkHours and GetWorktimes below see the predicted
            // values.
            if (predictWorktime)
            {
                for (DateTime date = DateTime.Today; date <= toDate; date = date.AddDays(1))
                {
                    Worktime worktimeToPass = worktimeIntervals.GetDayInterval(date);
                    // Days edited by hand keep their data.
                    if (worktimeToPass.InChanged || worktimeToPass.OutChanged || worktimeToPass.StatChanged)
                    {
                        continue;
                    }

                    var defStat = worktimeIntervals.GetDefaultStatistic(worktimeToPass.EventInPlaceId, worktimeToPass.startDay);
                    // Days whose statistic is not the default statistic for their place are also
                    // left unchanged.
                    if (worktimeToPass.StatId != defStat.Id)
                    {
                        continue;
                    }

                    if (worktimeIntervals.IsWorkday(worktimeToPass.EventInPlaceId, date)) //faktycznie jest to dzień pracujący
                    {
                        int workObl;
                        int maxOf;
                        Timetable workTimetable;

                        workTimetable = worktimeIntervals.GetTimetable(worktimeToPass.EventInPlaceId, worktimeToPass.startDay, null, out workObl, out maxOf);
                        
                        worktimeToPass.StatId = TASettings.StatisticWorkTime.Id;
                        // HandTime takes the day's own WorkObligation only when the work-time
                        // statistic asks for hours by default; otherwise it is 0.
                        worktimeToPass.HandTime = TASettings.StatisticWorkTime.isAskHoursDefaultWO ? worktimeToPass.WorkObligation : 0;
                        // Sum, day total and present time all take the timetable's work
                        // obligation, so a predicted day counts as fully worked.
                        worktimeToPass.sumtime = workObl;
                        
                        worktimeToPass.DayTotal = workObl;
                        worktimeToPass.PresentSumTime = workObl;    
                        // The lunch recount gets the present time only when the work-time
                        // statistic counts lunch. The drive recount gets only a flag of 1 or 0.
                        int presentLunch = TASettings.StatisticWorkTime.CountLunch ? worktimeToPass.PresentSumTime : 0;
                        int presentDrive = TASettings.StatisticWorkTime.CountDrive ? 1 : 0;
                        RecalculateLunchCount(worktimeIntervals, worktimeToPass, workTimetable, presentLunch);
                        RecalculateDriveCount(worktimeIntervals, worktimeToPass, workTimetable, presentDrive);
                    }
                }
            }

            attendanceData = ComputeWorkHours(worktimeIntervals, fromDate, toDate, predictWorktime, passageIds, eBolStatGrouping:eBolStatGrouping);
            
            attendanceData.WorkIntervals = worktimeIntervals.GetWorktimes(fromDate, toDate);
            attendanceData.UserSaldoData = new List<UserSaldo>();
            // Only the saldo of fromDate's month is read. If none is stored, SetNewSaldo computes
            // it and the record is read again, so the list below holds one entry.
            var userSaldo = UserSaldoRepository.GetUserSaldoForMonthIfSet(attendanceData.UserId, fromDate.Year, fromDate.Month);
            if (userSaldo == null)
            {
                SetNewSaldo(attendanceData.UserId, fromDate.Year, fromDate.Month, true, worktimeIntervals);
                attendanceData.UserSaldoData.Add(UserSaldoRepository.GetUserSaldoForMonthIfSet(attendanceData.UserId, fromDate.Year, fromDate.Month));
            }
            else
            {
                attendanceData.UserSaldoData.Add(userSaldo);
            }
            
            // The timetable for place 0 on the first day of fromDate's month is passed to the
            // yearly data query.
            Timetable currentMontTimetable = worktimeIntervals.GetTimetable(0, new DateTime(fromDate.Year, fromDate.Month, 1));
            
            attendanceData.UserYearData = UserSaldoRepository.GetUserYearData(attendanceData.UserId, fromDate, worktimeIntervals.Now, currentMontTimetable);
            // Each period value prefers the hand-entered figure when its hand flag is set and
            // otherwise uses the computed one; the same rule follows for comparative plus,
            // overtime and stimulation.
            if (attendanceData.UserSaldoData[0].isHandPlus)
                attendanceData.periodPlus = attendanceData.UserSaldoData[0].HandPlus;
            else
                attendanceData.periodPlus = attendanceData.UserSaldoData[0].Plus;

            if (attendanceData.UserSaldoData[0].IsHandComparativePlus)
                attendanceData.PeriodComparativePlus = attendanceData.UserSaldoData[0].HandComparativePlus;
            else
                attendanceData.PeriodComparativePlus = attendanceData.UserSaldoData[0].ComparativePlus;

            if (attendanceData.UserSaldoData[0].isHandOvertime)
                attendanceData.periodOvertime = attendanceData.UserSaldoData[0].HandOvertime;
            else
                attendanceData.periodOvertime = attendanceData.UserSaldoData[0].Overtime;

            if (attendanceData.UserSaldoData[0].isHandStimulation)
                attendanceData.periodStimulation = attendanceData.UserSaldoData[0].HandStimulation;
            else
                attendanceData.periodStimulation = attendanceData.UserSaldoData[0].Stimulation;

            // When the user's T&A start year differs from the requested year, the yearly leave
            // totals are overwritten with 0 days and -1 minutes.
            if (forUser.TAStartDate.Year != fromDate.Year)
            {
                attendanceData.UserYearData.TotalLeaveDays = 0;
                attendanceData.UserYearData.TotalLeaveMinutes = -1;
            }

            // A positive transfer cut-off is stored negated; zero or negative values leave the
            // field unset.
            if (attendanceData.UserSaldoData[0].TransferCutOff > 0)
            {
                attendanceData.TransferCutOff = -attendanceData.UserSaldoData[0].TransferCutOff;
            }

            attendanceData.DirectOvertime = MonthlyStatisticSumRepository.GetUsersDirectOvertime(forUser.Id, fromDate.Year, fromDate.Month);

            try
            {
                // Each statistic sum needs a repository lookup to find its print position. If any
                // lookup or the ordering throws, a warning is logged and the order from
                // ComputeWorkHours stays.
                attendanceData.StatisticSums = attendanceData.StatisticSums.OrderBy(sr => StatisticsRepository.GetById(sr.StatisticId).PrintPosition).ToList();
            }
            catch (Exception e)
            {
                log.LogMessage(Message.WARNING, "Couldn't order statistic by print position reason " + e.Message, "");
            }

            attendanceData.GlobalMonthlyPlusLimitSet = TASettings.UseMonthlySaldoTransferLimit;
            attendanceData.GlobalTotalPlusLimitSet = TASettings.UsePeriodSaldoTransferLimit;
            return attendanceData;
        }

        public static void SetNewSaldoToToday(int userId, int year, int month, bool checkMonthLocking, DateTime now)
        {
            // The navigator spans from the first day of the start month up to now and is shared by
            // every month recomputed below.
            TAWorktimesNavigator navigator = new TAWorktimesNavigator(userId, new DateTime(year, month, 1), now);
            SetNewSaldoToToday(userId, year, month, checkMonthLocking, now, navigator);
        }

        public static void SetNewSaldoToToday(int userId, int year, int month, bool checkMonthLocking, DateTime now, TAWorktimesNavigator navigator)
        {
            // Recomputes the saldo for each month that starts before now. Starting in March with
            // now in mid-May, this covers March, April and May.
            for (DateTime m = new DateTime(year, month, 1); m < now; m = m.AddMonths(1))
            {
                SetNewSaldo(userId, m.Year, m.Month, checkMonthLocking, navigator);
            }
            // When the start year is earlier than the current year, the leave and saldo for the
            // year of now are also recomputed.
            if (year < now.Year)
            {
                var user = UsersRepository.GetUser(userId);
                SetNewYearLeaveAndSaldo(user, now.Year, false, true, navigator);
            }
        }
    }
}
