using System;
using System.ComponentModel;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.FentevoLib.ExtentionMethods
{
    /// <summary>
    /// Extension forms of string and date helpers; the date ones hand on to DateTimeUtils.
    /// </summary>
    public static class ExtentionMethods
    {
        /// <summary>
        /// The string cut to at most maxLength characters; null stays null.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            return value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// The value converted to T (enums by name or number), or defaultValue when it is empty or does not convert.
        /// </summary>
        public static T ConvertOrDefault<T>(this string value, T defaultValue = default)
        {
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The same minute with seconds and milliseconds set to zero.
        /// </summary>
        public static DateTime CutOffSecsAndMsecs(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0, date.Kind);
        }

        public static DateTime RoundTimeToSeconds(this DateTime date) => DateTimeUtils.RoundTimeToSeconds(date);

        public static DateTime GetFirstDayOfWeek(this DateTime date) => DateTimeUtils.GetFirstDayOfWeek(date);

        public static DateTime GetFirstDayOfMonth(this DateTime date) => DateTimeUtils.GetFirstDayOfMonth(date);

        public static DateTime GetLastDayOfMonth(this DateTime date) => DateTimeUtils.GetLastDayOfMonth(date);

        /// <summary>
        /// The items as a list, or null when there are none (an empty id filter means no filter).
        /// </summary>
        public static List<T> ToListOrDefault<T>(this IEnumerable<T> source)
        {
            List<T> list = source.ToList();
            return list.Count > 0 ? list : null;
        }
    }
}
