using System;
using System.ComponentModel;

namespace Fentevo.FentevoLib.ExtentionMethods
{
    /// <summary>
    /// Extension forms of string helpers.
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
        /// The items as a list, or null when there are none (an empty id filter means no filter).
        /// </summary>
        public static List<T> ToListOrDefault<T>(this IEnumerable<T> source)
        {
            List<T> list = source.ToList();
            return list.Count > 0 ? list : null;
        }
    }
}
