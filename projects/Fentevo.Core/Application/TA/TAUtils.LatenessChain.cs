/*
 * Computes lateness for an interval and, while the result is late, follows the interval's linked
 * lateness interval and repeats over the late span. The overtime-announce and work-schedule flags
 * carry forward down the chain. A shared set of visited ids stops loops, and results are yielded
 * lazily.
 */
using IntervalDuration = Fentevo.Application.TA.DataTypes.IntervalDuration;
using IntervalAggregate = Fentevo.Application.TA.DataTypes.IntervalAggregate;
using System.Collections.Generic;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.Domain.TA;

namespace Fentevo.Application.TA
{
    public partial class TAUtils
    {
        private static IEnumerable<IntervalDuration> GetLatenessIntervals(Interval interval, int placeId,
            int dayPlaceId,
            bool modifyInTime, bool modifyOutTime,
            System.DateTime date,
            System.DateTime inTime,
            System.DateTime outTime,
            System.DateTime dayInTime,
            System.DateTime dayOutTime,
            TAWorktimesNavigator worktimesNavigator,
            OvertimeAnnounce overtimeAnnounce,
            WorkSchedule workSchedule,
            bool overtimeUsed, bool workScheduleUsed,
            HashSet<int> intervalIds)
        {
            if (interval == null)
                yield break;

            // HashSet.Add returns false for an id already in the set, so a chain that loops back
            // ends here instead of recursing forever.
            if (!intervalIds.Add(interval.Id))
                yield break;

            // Once any interval in the chain sets one of these flags, it stays set for every later
            // link.
            var overtimeUsedLocal = overtimeUsed || interval.OvertimeAnnounce;
            var workScheduleUsedLocal = workScheduleUsed || interval.WorkSchedule;

            var latenessInterval = GetLatenessInterval(interval, placeId,
                dayPlaceId,
                modifyInTime, modifyOutTime,
                date,
                inTime,
                outTime,
                dayInTime, dayOutTime, worktimesNavigator,
                overtimeAnnounce,
                workSchedule, overtimeUsedLocal, workScheduleUsedLocal);

            yield return latenessInterval;

            // The late result itself has already been yielded; a result that is not late ends the
            // chain.
            if (!latenessInterval.IsLate)
                yield break;

            // If the lookup returns null, the next call's null check yields nothing.
            var interval2 = TimetablesRepository.GetInterval(interval.LatenessInterval);
            var overtimeUsedLocal2 = overtimeUsedLocal || interval2?.OvertimeAnnounce == true;
            var workScheduleUsedLocal2 = workScheduleUsedLocal || interval2?.WorkSchedule == true;

            var outTimeLocal = latenessInterval.OutTime;
            // The next link covers the late span, with both times marked modifiable. For example,
            // an out time of 17:00 and a Lateness of 30 give 17:00 to 17:30.
            var outTimeLocal2 = latenessInterval.OutTime.AddMinutes(latenessInterval.Lateness);

            foreach (var latenessInt in GetLatenessIntervals(interval2, placeId, dayPlaceId,
                         true, true,
                         date,
                         outTimeLocal,
                         outTimeLocal2,
                         dayInTime, dayOutTime, worktimesNavigator,
                         overtimeAnnounce,
                         workSchedule, overtimeUsedLocal2, workScheduleUsedLocal2, intervalIds))
            {
                yield return latenessInt;
            }
        }
    }
}
