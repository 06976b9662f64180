/*
 * Lets a user choose the timetable for the current day's shift by pressing a timetable-selection
 * button. The event's button must match such an interval in the current timetable that is also
 * active for the event. The shift found for place, day and token must belong to the user. The
 * day's shift schedule is then loaded or created, and its timetable id is set to the interval's
 * timetable.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DomainMapper;
using System.Linq;

namespace Fentevo.Application.EventProcessors
{
    class EventProcessorTimetableSelection : EventProcessorBase<EventProcessorTimetableSelection>
    {
        public override void Process(EventContext ec)
        {
            if (ec.User == null)
                return;
            if (ec.TANavigator == null)
                return;
            if (ec.Timetable == null)
                return;

            var interval = ec.Timetable.Intervals.Find(i => i.Type == Fentevo.Domain.IntervalTypes.IntervalTimetableSelection
            && i.Button == ec.Event.Button && TimetablesRepository.IsInInterval(i, ec));
            if (interval == null)
                return;

            var shift = ec.TANavigator.GetShift(ec.Place.Id, ec.StartDay, ec.Event.UserToken);

            if (shift == null || shift.ForUserId != ec.User.Id) 
            {
                // A cudzi smeny sa musia vybavovať individuálnym rozpisom.
                return;
            }

            // The first schedule for the start day is reused; when none exists, a new one is built
            // for that shift and day and then saved.
            var schedule = ShiftsRepository.GetShiftSchedules(shift.Id, ec.StartDay, ec.StartDay, false).FirstOrDefault();
            if (schedule == null)
            {
                schedule = new Domain.TA.ShiftSchedule
                {
                    ShiftId = shift.Id,
                    ScheduleDay = ec.StartDay
                };
            }
            schedule.TimetableId = interval.TimetableId;
            ShiftsRepository.SaveShiftSchedule(schedule);
        }
    }
}
