/*
 * Links one smart device control to one timetable by their ids, with Clone for copies and a
 * comparer that treats two links as equal when both ids match. The comparer ignores all other
 * members, so a set or a Distinct call given it collapses links with the same pair.
 */
using System.Collections.Generic;

using Fentevo.DomainMapper;

namespace Fentevo.Domain.Shared
{
    /// <summary>
    ///     SmartControlTimetable.
    /// </summary>
    [DBTable(UsedInMobile = true)]
    public class SmartControlTimetable : FentevoObject
    {
        /// <summary>
        ///     SmartDeviceControlId.
        /// </summary>
        [Property(BelongsTo = "Fentevo.Domain.SmartDeviceControl")]
        public int SmartDeviceControlId { get; set; }

        /// <summary>
        ///     TimetableId.
        /// </summary>
        [Property(BelongsTo = "Fentevo.Domain.Timetable")]
        public int TimetableId { get; set; }

        /// <summary>
        ///     Clone.
        /// </summary>
        /// <returns>cloned <see cref="SmartControlTimetable" />.</returns>
        public object Clone()
        {
            // MemberwiseClone makes a shallow copy: the two ids are copied by value, while any
            // reference-typed fields would be shared with the original.
            var smartControlTimetable = (SmartControlTimetable)MemberwiseClone();

            return smartControlTimetable;
        }
    }

    /// <summary>
    ///     Comparer for universal comparing of <see cref="SmartControlTimetable" /> object equality.
    /// </summary>
    public class SmartControlTimetableComparer : IEqualityComparer<SmartControlTimetable>
    {
        public bool Equals(SmartControlTimetable x, SmartControlTimetable y)
        {
            // The same reference, including two nulls, counts as equal, so the next line only sees
            // at least one non-null argument.
            if (x == y) return true;
            if (x is null || y is null) return false;
            return x.TimetableId == y.TimetableId && x.SmartDeviceControlId == y.SmartDeviceControlId;
        }

        public int GetHashCode(SmartControlTimetable smartControlTimetable)
        {
            if (smartControlTimetable is null) return 0;

            int hashTimetableId = smartControlTimetable.TimetableId.GetHashCode();
            int hashSmartControlId = smartControlTimetable.SmartDeviceControlId.GetHashCode();
            // An int's hash code is its own value, so ids 3 and 5 give 3 ^ 5 = 6. Swapped ids give
            // the same hash, and equal ids give 0, as null does, but Equals still tells such pairs
            // apart.
            return hashTimetableId ^ hashSmartControlId;
        }
    }
}
