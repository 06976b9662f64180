/*
 * Static data-access helpers for WorkObligationCalendar records over FentevoObjectCollection.
 * Create, Update and Delete each first look the Id up through GetById, and act only when the
 * record is absent (Create) or present (Update, Delete).
 */
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using System.Collections.Generic;

namespace Fentevo.Application.Repositories.TA
{
    public static class WOCalendarRepository
    {
        public static List<WorkObligationCalendar> GetAll()
        {
            return FentevoObjectCollection<WorkObligationCalendar>.GetAll();
        }
        public static WorkObligationCalendar Get(int id)
        {
            // Returns the record itself; GetById below instead wraps Get's result in a list that
            // is empty when nothing is found.
            return FentevoObjectCollection<WorkObligationCalendar>.GetIfSet(id);
        }
        public static List<WorkObligationCalendar> GetById(int id)
        {
            var result = new List<WorkObligationCalendar>();
            var calendar = FentevoObjectCollection<WorkObligationCalendar>.Get(id);
            if (calendar != null)
            {
                result.Add(calendar);
            }

            return result;
        }
        public static int Create(WorkObligationCalendar calendar)
        {
            int result = 0;
            var calendarData = GetById(calendar.Id);
            // Returns 0 without saving when a record with this Id already exists.
            if (calendarData.Count == 0)
            {
                result = FentevoObjectCollection<WorkObligationCalendar>.Save(calendar);
            }

            return result;
        }
        public static int Update(WorkObligationCalendar calendar)
        {
            int result = 0;
            var calendarData = GetById(calendar.Id);
            // Returns 0 without saving when no record with this Id exists, so Update never creates
            // one.
            if (calendarData.Count > 0)
            {
                result = FentevoObjectCollection<WorkObligationCalendar>.Save(calendar);
            }
            return result;
        }
        public static bool Delete(WorkObligationCalendar calendar)
        {
            bool result = false;
            var calendarData = GetById(calendar.Id);
            if (calendarData.Count > 0)
            {
                result = true;
                FentevoObjectCollection<WorkObligationCalendar>.Delete(calendar);
            }
            return result;
        }
    }
}
