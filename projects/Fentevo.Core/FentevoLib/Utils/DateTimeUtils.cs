/*
 * Date and time helpers. They cover clamping and time-of-day windows, null-tolerant min and max,
 * and week, month and year boundaries. They also format minutes and leave, truncate to seconds or
 * minutes, measure durations and give translated month and day names. Week boundaries rely on
 * GetISODayOfWeek, IsMonth on GetLastDayOfMonth and TimeDuration on CutOffSecsAndMsecs, while
 * names come from TranslationManager keys.
 */
using System;
using System.Linq;
using Fentevo.FentevoLib.Translations;

namespace Fentevo.FentevoLib.Utils
{
    public static class DateTimeUtils
    {
        public const int SecondsPerDay = 24 * 60 * 60;

        //Gledamo da vrijednost bude unutar šifarnikom definiranog minimuma i maksimuma
        public static DateTime Clamp(DateTime value, DateTime min, DateTime max)
        {
            // A bound equal to DateTime.MinValue or MaxValue counts as unset, so Clamp(v,
            // DateTime.MinValue, max) only limits from above.
            if(value < min && min > DateTime.MinValue && min < DateTime.MaxValue)
            {
                return min;
            }
            else if(value > max && max > DateTime.MinValue && max < DateTime.MaxValue)
            {
                return max;
            }
            else
            {
                return value;
            }
        }

        public static bool CheckIntervalMinutes(DateTime value, int minMinutes, int maxMinutes)
        {
            // The window is half-open, [min, max), in minutes since midnight. When min is not
            // below max it wraps past midnight: min 1320 and max 360 accept 23:00 (1380) and 05:00
            // (300) but not 12:00. Equal bounds accept every time.
            if (minMinutes < maxMinutes)
            {
                return minMinutes <= value.TimeOfDay.TotalMinutes && maxMinutes > value.TimeOfDay.TotalMinutes;
            }
            else
            {
                return minMinutes <= value.TimeOfDay.TotalMinutes || maxMinutes > value.TimeOfDay.TotalMinutes;
            }
        }

        //Desi par sluèajeva kada se mogu poslati null vrijednosti
        public static DateTime MaxOrDefault(params DateTime?[] dates)
        {
            // LINQ Max over nullable values skips nulls and returns null when none is set, and
            // that null becomes DateTime.MinValue.
            return dates.Max() ?? DateTime.MinValue;
        }

        public static DateTime MinOrDefault(params DateTime?[] dates)
        {
            // Nulls are handled as in MaxOrDefault, so an all-null or empty call also gives
            // DateTime.MinValue.
            return dates.Min() ?? DateTime.MinValue;
        }

        public static DateTime? Min(params DateTime?[] values)
        {
            return values.Min();
        }

        public static DateTime? Max(params DateTime?[] values)
        {
            return values.Max();
        }

        public static DateTime GetFirstDayOfWeek(this DateTime date)
        {
            // Index 0 is Monday, so this steps back to the Monday of the week and keeps the time
            // of day.
            int index = GetISODayOfWeek(date);
            return date.AddDays(-index);
        }

         public static DateTime GetLastDayOfWeek(this DateTime date)
        {
            int index = GetISODayOfWeek(date);
            return date.AddDays(6 - index);
        }

         public static int GetISODayOfWeek(DateTime date)
        {
            // Counts whole days since DateTime tick zero, which was a Monday, and takes them
            // modulo 7. 864000000000 ticks make one day, so 0 is Monday and 6 is Sunday.
            return (int)((date.Ticks / 864000000000L) % 7L);
        }

        public static DateTime GetLastDayOfMonth(this DateTime date)
        {
            // Starting from the first of this month drops the time part. One month later minus one
            // day gives the last day of this month, the 28th to the 31st.
            DateTime firstDayOfNextMonth = new DateTime(date.Year, date.Month, 1);
            firstDayOfNextMonth = firstDayOfNextMonth.AddMonths(1);
            return firstDayOfNextMonth.AddDays(-1);
        }

        public static DateTime GetFirstDayOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime GetLastDayOfYear(this DateTime date)
        {
            DateTime firstDayOfNextYear = new DateTime(date.Year, 1, 1);
            firstDayOfNextYear = firstDayOfNextYear.AddYears(1);
            return firstDayOfNextYear.AddDays(-1);
        }

        public static DateTime GetFirstDayOfYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }


        public static string GetMonthName(int month, string language)
        {
            string[] months = {              
                "mm_january",
                "mm_february",
                "mm_march",
                "mm_april",
                "mm_may",
                "mm_june",
                "mm_july",
                "mm_august",
                "mm_september",
                "mm_october",
                "mm_november",
                "mm_december"
            };
            // month must be 1 to 12, or this throws IndexOutOfRangeException. The key itself is
            // also passed as the second argument to Translate.
            string monthStr = months[month - 1];
            return TranslationManager.Translate(monthStr, monthStr, language);
        }

        public static string FormatTime(this DateTime time)
        {
            return string.Format("{0:00}:{1:00}", time.Hour, time.Minute);
        }

        public static string FormatTime(int minutes)
        {
            // Integer division truncates toward zero, so -30 gives 0 hours and loses its sign, and
            // this branch adds the sign back as -00:30. From -60 down the hour keeps the sign
            // itself: -90 gives -01:30.
            if (minutes < 0 && minutes > -60)
                return "-" + string.Format("{0:00}:{1:00}", minutes / 60, Math.Abs(minutes % 60));
            else
                return string.Format("{0:00}:{1:00}", minutes / 60, Math.Abs(minutes % 60));
        }

        public static string FormatLeave(double minutes, int dayMinutes)
        {
            // Splits minutes into whole days of dayMinutes, then hours, then minutes: 1050 with
            // 480 gives 2:01:30. A zero part is left out, so 990 gives 2:30, where 30 is minutes.
            // The second format section has no minus sign, so negative parts print without one.
            double timeperiod = Math.Truncate(minutes / dayMinutes);
            double hour = Math.Truncate((minutes % dayMinutes) / 60);
            double minute = (minutes % dayMinutes) % 60;
            string result = timeperiod.ToString("F0");
            if (hour != 0)
            {
                result += hour.ToString(":00;:00");
            }
            if (minute != 0)
            {
                result += minute.ToString(":00;:00");
            }
            return result;
        }

        public static int ChangeMinutesToWholeHours(int minutes)
        {
            // Truncates toward zero: 119 gives 1 and -90 gives -1.
            int hours = minutes / 60;
            return hours;
        }

        /// <summary>
        /// The latest of the dates that are set, or DateTime.MinValue when none is.
        /// </summary>
        public static DateTime MaxOrDefault(this IEnumerable<DateTime?> values)
        {
            // Nulls are filtered out before Max, so DefaultIfEmpty supplies default(DateTime),
            // which equals DateTime.MinValue.
            return values.Where(v => v.HasValue).Select(v => v.Value).DefaultIfEmpty().Max();
        }

        public static DateTime RoundTimeToSeconds(DateTime date)
        {
            // Truncates rather than rounds, and the result's Kind is Unspecified.
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
        }

        public static DateTime RoundTimeToMinutes(DateTime date)
        {
            // Truncates to the minute and keeps the original Kind.
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0, date.Kind);
        }

        public static bool IsMonth(DateTime start, DateTime stop)
        {
            // stop must equal the month's last day at exactly midnight, because GetLastDayOfMonth
            // has no time part.
            if (start.Day == 1 && stop == GetLastDayOfMonth(start))
            {
                return true;
            }
            return false;
        }
      
        public static long GetUTCTimeInMiliseconds()
        {
            DateTime start = new DateTime(1970, 1, 1);
            // Milliseconds since the Unix epoch; 10000 ticks make one millisecond.
            return (DateTime.UtcNow.Ticks - start.Ticks) / 10000;
        }

        public static double MinutesToExcelTime(int minutes)
        {
            // Fraction of a 1440-minute day: 720 gives 0.5.
            return minutes / System.Convert.ToDouble(1440);
        }

        public static bool IsTimePartZero(DateTime dt)
        {
            return (dt.Minute == 0 && dt.Hour == 0 && dt.Second == 0 && dt.Millisecond == 0);
        }

        public static bool IsWeekend(this DateTime date)
        {
            if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
            {
                return true;
            }
            return false;
        }

        public static DateTime CutOffSecsAndMsecs(this DateTime date)
        {
            // Sub-millisecond ticks and the Kind are left as they are.
            DateTime dat = date.AddSeconds((date.Second * -1));
            dat = dat.AddMilliseconds((dat.Millisecond * -1));
            return dat;
        }

        public static int TimeDuration(DateTime toTime, DateTime fromTime)
        {
            int minutes = 0;
            // Returns 0 when either time is unset or toTime is earlier than fromTime. Seconds are
            // cut off first, so 10:00:59 to 10:01:00 counts as 1 minute.
            if (toTime > DateTime.MinValue && fromTime > DateTime.MinValue)
            {
                if (toTime >= fromTime)
                {
                    toTime = CutOffSecsAndMsecs(toTime);
                    fromTime = CutOffSecsAndMsecs(fromTime);

                    minutes = (int)(toTime - fromTime).TotalMinutes;
                }
            }
            return minutes;
        }

        public static string GetDayOfWeekTranslated(this DateTime date, string language)
        {
            string swd = "";
            // The English name is passed as the second argument to Translate.
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Monday: swd = TranslationManager.Translate("mm_monday", "Monday", language); break;
                case DayOfWeek.Tuesday: swd = TranslationManager.Translate("mm_tuesday", "Tuesday", language); break;
                case DayOfWeek.Wednesday: swd = TranslationManager.Translate("mm_wednesday", "Wednesday", language); break;
                case DayOfWeek.Thursday: swd = TranslationManager.Translate("mm_thursday", "Thursday", language); break;
                case DayOfWeek.Friday: swd = TranslationManager.Translate("mm_friday", "Friday", language); break;
                case DayOfWeek.Saturday: swd = TranslationManager.Translate("mm_saturday", "Saturday", language); break;
                case DayOfWeek.Sunday: swd = TranslationManager.Translate("mm_sunday", "Sunday", language); break;
            }
            return swd;
        }
    }
}
