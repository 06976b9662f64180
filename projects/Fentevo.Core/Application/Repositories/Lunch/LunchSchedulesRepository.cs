/*
 * Inserts, deletes and lists lunch schedules through LunchScheduleMap. Both list methods return
 * only rows with Deleted = 0, with no further sorting or filtering in memory.
 */
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;

namespace Fentevo.Application.Repositories.Lunch
{
    public class LunchSchedulesRepository
    {
        public static void AddSchedule(LunchSchedule schedule)
        {
            LunchScheduleMap.Insert(schedule);
        }

        public static void RemoveSchedule(LunchSchedule schedule)
        {
            LunchScheduleMap.Delete(schedule);
        }

        public static List<LunchSchedule> GetAllSchedules()
        {
            string whereClause = "WHERE Deleted = 0";
            // Null is passed because the clause has no bound parameters.
            return LunchScheduleMap.SelectAllWhere(whereClause, null);
        }

        /// <summary>
        /// A placeid of 0 returns every location's schedules; any other value, negative ones
        /// included, is written into the PlaceId condition.
        /// </summary>
        public static List<LunchSchedule> GetSchedulesForLocation(int placeid)
        {
            string whereClause = "WHERE Deleted = 0";
            if (placeid != 0)
            {
                whereClause += " AND PlaceId = " + placeid;
            }
            return LunchScheduleMap.SelectAllWhere(whereClause, null);
        }
    }
}
