/*
 * Static data-access helpers for WorkObligationCalendarData records, all going through
 * FentevoObjectCollection. Lookups by parent return an empty list or null rather than passing on a
 * null result. Create and Delete first look the Id up through GetById, so they act only when the
 * record is absent or present respectively.
 */
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using System.Collections.Generic;
using System.Linq;


namespace Fentevo.Application.Repositories.TA
{
    public static class WOCalendarDataRepository
    {
        public static List<WorkObligationCalendarData> GetAllByParent(int parent)
        {
            var result = new List<WorkObligationCalendarData>();
            // A null or empty lookup leaves the list empty, so callers never receive null.
            var calendarData = FentevoObjectCollection<WorkObligationCalendarData>.GetByPropertyIfSet("Parent", parent);
            if (calendarData != null && calendarData.Count > 0)
            {
                result.AddRange(calendarData);
            }

            return result;
        }
        public static WorkObligationCalendarData? GetByParentYearMonth(int parent, int year, int month)
        {
            WorkObligationCalendarData? result = null;

            var typeData = FentevoObjectCollection<WorkObligationCalendarData>.GetByPropertyIfSet("Parent", parent);
            if (typeData != null && typeData.Count > 0)
            {
                // Takes the first record of the parent that matches both year and month; null when
                // the parent has no records or none matches.
                result = typeData.Where(c => c.WoYear == year && c.WoMonth == month).FirstOrDefault();
            }

            return result;
        }

        public static List<WorkObligationCalendarData> GetById(int id)
        {
            // The single record is wrapped in a list so callers can test Count; the list is empty
            // when Get returns null.
            var result = new List<WorkObligationCalendarData>();
            var calendarData = FentevoObjectCollection<WorkObligationCalendarData>.Get(id);
            if (calendarData != null)
            {
                result.Add(calendarData);
            }

            return result;
        }
        public static int Create(WorkObligationCalendarData calendar)
        {
            int result = 0;
            var calendarData = GetById(calendar.Id);
            // Saves only when no record with this Id exists yet; otherwise returns 0 without
            // saving.
            if (calendarData.Count == 0)
            {
                result = FentevoObjectCollection<WorkObligationCalendarData>.Save(calendar); ;
            }

            return result;
        }
        public static int Merge(WorkObligationCalendarData calendar)
        {
            int result = 0;
            // Unlike Create, saves without any existence check, for new and existing records
            // alike.
            result = FentevoObjectCollection<WorkObligationCalendarData>.Save(calendar);
            return result;
        }
        public static void DeleteAllByParent(int parent)
        {
            var calendarData = FentevoObjectCollection<WorkObligationCalendarData>.GetByPropertyIfSet("Parent", parent);
            FentevoObjectCollection<WorkObligationCalendarData>.Delete(calendarData);
        }

        public static bool Delete(WorkObligationCalendarData calendar)
        {
            bool result = false;
            var calendarData = GetById(calendar.Id);
            // Deletes and returns true only when a record with this Id is found; otherwise returns
            // false.
            if (calendarData.Count > 0)
            {
                result = true; ;
                FentevoObjectCollection<WorkObligationCalendarData>.Delete(calendar);
            }
            return result;
        }
    }
}
