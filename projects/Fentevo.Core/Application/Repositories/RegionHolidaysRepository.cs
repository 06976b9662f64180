/*
 * Thin static wrapper over the generic FentevoObjectCollection store for RegionHoliday records,
 * each linking a region to a holiday through RegionId and HolidayId. RegionsRepository calls
 * GetByRegionId and Delete to clear a region's links.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    public class RegionHolidaysRepository
    {
        public static List<RegionHoliday> GetAll()
        {
            return FentevoObjectCollection<RegionHoliday>.GetAll();
        }

        public static List<RegionHoliday> GetByRegionId(int regionId)
        {
            return FentevoObjectCollection<RegionHoliday>.GetAllByProperty("RegionId", regionId);
        }

        public static RegionHoliday Get(int id)
        {
            return FentevoObjectCollection<RegionHoliday>.GetIfSet(id);
        }

        /// <summary>
        /// Loads every link for the region, then scans them in memory and returns the first with a
        /// matching HolidayId, or null when none matches.
        /// </summary>
        public static RegionHoliday GetByRegionId(int regionId, int holidayId)
        {
            var regionHolidays = GetByRegionId(regionId);

            return regionHolidays.Find(rh => rh.HolidayId == holidayId);
        }

        public static int Save(RegionHoliday regionHoliday)
        {
            return FentevoObjectCollection<RegionHoliday>.Save(regionHoliday);
        }

        public static void Delete(RegionHoliday regionHoliday)
        {
            FentevoObjectCollection<RegionHoliday>.Delete(regionHoliday, true);
        }
    }
}
