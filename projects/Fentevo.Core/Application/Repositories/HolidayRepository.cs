using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.Application.Managers;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Static lookups over stored holidays. Which holidays count for a region depends on whether
    /// regions are enabled in the configuration (see GetForRegion).
    /// </summary>
    public class HolidayRepository
    {
        /// <summary>
        /// True when at least one holiday of the region is accepted for d by Holiday.IsValid. The
        /// region is resolved as in GetForRegion, so 0 means the default region when regions are
        /// enabled.
        /// </summary>
        public static bool IsHoliday(DateTime d, int regionId = 0)
        {
            var res = GetForRegion(regionId).Any(h => h.IsValid(d));
            return res;
        }

        public static List<Domain.Holiday> GetAll()
        {
            return FentevoObjectCollection<Domain.Holiday>.GetAll();
        }

        /// <summary>
        /// Loads every holiday linked to the region through the region-holiday records.
        /// </summary>
        public static List<Domain.Holiday> GetByRegionId(int regionId)
        {
            var ret = new List<Domain.Holiday>();
            var regionHolidays = FentevoObjectCollection<Domain.RegionHoliday>.GetByPropertyIfSet("RegionId", regionId);
            // Distinct stops a holiday that is linked to the region more than once from appearing
            // twice.
            foreach (var rid in regionHolidays.Select(h => h.HolidayId).Distinct())
            {
                var h = Get(rid);
                // A link whose holiday no longer exists is skipped rather than returned as null.
                if (h == null) continue;
                ret.Add(h);
            }
            return ret;
        }

        /// <summary>
        /// Every lookup here resolves regions this way. With regions disabled the id is ignored and
        /// all holidays are returned. With regions enabled, 0 stands for the configured default
        /// region.
        /// </summary>
        public static List<Domain.Holiday> GetForRegion(int regionId)
        {
            if (!CodeksConfigManager.EnableRegions)
            {
                return GetAll();
            }
            if (regionId == 0)
            {
                return GetByRegionId(CodeksConfigManager.DefaultRegionId);
            }
            return GetByRegionId(regionId);
        }

        /// <summary>
        /// Возвращает список праздников для региона, актуальных по времени
        /// </summary>
        /// <param name="regionId">Регион, по которому необходимо отобрать праздники</param>
        /// <param name="revisionDate">Получить список праздников, действующим на момент времени revisionDate</param>
        /// <returns>Список праздников, действующих на момент времени revisionDate</returns>
        public static List<Domain.Holiday> GetForRegion(int regionId, DateTime revisionDate)
        {
            // Keeps only the holidays that Holiday.IsValid accepts for revisionDate.
            var holidays = GetForRegion(regionId).FindAll(h => h.IsValid(revisionDate));
            return holidays;
        }

        /// <summary>
        /// Возвращает список праздников для региона, к которому пользователь относится на момент времени revisionDate
        /// </summary>
        /// <param name="userId">Пользователь, по региону которого необходимо отобрать праздники</param>
        /// <param name="revisionDate">Момент времени, на который определяется регион пользователя</param>
        /// <returns>Список праздников региона пользователя</returns>
        public static List<Domain.Holiday> GetForUser(int userId, DateTime revisionDate)
        {
            // revisionDate only picks the user's region. The holidays returned are not filtered by
            // it, unlike GetForRegion(regionId, revisionDate).
            var regionId = RegionsRepository.GetCurrentByUserId(userId, revisionDate);
            return GetForRegion(regionId);
        }

        /// <summary>
        /// Gets a holiday by its ID.
        /// </summary>
        /// <param name="id">The ID of the holiday to get.</param>
        /// <returns>The requested holiday.</returns>
        public static Domain.Holiday Get(int id)
        {   
            // May return null when no holiday has this id; Delete and Update below check for that.
            return FentevoObjectCollection<Domain.Holiday>.GetIfSet(id);
        }

        /// <summary>
        ///  Adds a new holiday to the holiday repository.
        /// </summary>
        /// <param name="date">Holiday datetime.</param>
        /// <param name="name">Holiday name.</param>
        /// <param name="recurring">Indicates whether the holiday occurs every year. True: it is an recurring holiday,false: it won't be considered in the next year.</param>
        /// <returns>Returns the ID of the new record.</returns>
        public static int Add( DateTime date, string name, bool recurring)
        {
            var h = new Domain.Holiday();            
            h.HolidayDate = date;
            h.Recurring = recurring;
            h.Name = name;
            var ret = 0;
            // Returns whatever Save reports for the new record.
            ret = FentevoObjectCollection<Domain.Holiday>.Save(h);
            return ret;
        }
        public static int UpdateSave(Domain.Holiday h)
        {
            var ret = 0;
            ret = FentevoObjectCollection<Domain.Holiday>.Save(h);
            return ret;
        }

        /// <summary>
        /// The Delete function deletes a record from holidays based on the holidayid.
        /// </summary>
        /// <param name="HolidayId">Holiday ID.</param>
        public static void Delete( int HolidayId)
        {
            // An unknown id is ignored without error.
            var h = FentevoObjectCollection<Domain.Holiday>.GetIfSet(HolidayId);
            if (h != null)
            {                
                FentevoObjectCollection<Domain.Holiday>.Delete(h);
            }            
        }


        /// <summary>
        /// The Update function updates a holiday in the Holidays table.
        /// </summary>
        /// <param name="id">Holiday ID.</param>
        /// <param name="date">Holiday datetime.</param>
        /// <param name="name">Holiday name.</param>
        /// <param name="recurring">Indicates whether the holiday occurs every year. True: it is an recurring holiday,false: it won't be considered in the next year.</param>
        public static void Update( int id ,DateTime date, string name, bool recurring)
        {
            // An unknown id leaves everything unchanged and reports nothing.
            var h = FentevoObjectCollection<Domain.Holiday>.GetIfSet(id);
            if (h != null)
            {
                h.HolidayDate = date;
                h.Recurring = recurring;
                h.Name = name;                
                FentevoObjectCollection<Domain.Holiday>.Save(h);
            }
        }

        /// <summary>
        /// Returns the holiday dates of the region for the hardware: holidays from the current day up to
        /// 365 days ahead, and past recurring holidays moved to their next occurrence.
        /// Past holidays that are not recurring are left out.
        /// </summary>
        /// <param name="now">The current date; the time part is ignored.</param>
        /// <param name="regionId">Region whose holidays are used.</param>
        /// <returns>Distinct holiday dates without time, in ascending order.</returns>
        public static List<DateTime> GetCurrentForHardware( DateTime now, int regionId)
        {
            var ret = new List<DateTime>();
            DateTime holidayDate;
            var holidays = GetForRegion(regionId);            
            foreach (var h in holidays)
            {
                // Drops the time of day so that the comparisons below are whole-day ones.
                holidayDate = new DateTime(h.HolidayDate.Year, h.HolidayDate.Month, h.HolidayDate.Day);
                // Holidays more than 365 days after today are left out, and a date exactly 365
                // days ahead is kept. This check uses the stored date, before a recurring holiday
                // is moved.
                if ((holidayDate - now.Date).TotalDays > 365)
                {
                    continue;
                }

                if (holidayDate < now.Date)
                {
                    if (h.Recurring == true)
                    {
                        // A past recurring holiday first moves to this year's occurrence. Example:
                        // on 20 March, a holiday stored as 5 May of an earlier year becomes 5 May
                        // this year.
                        holidayDate = holidayDate.AddYears(now.Year - holidayDate.Year);
                        // If this year's occurrence has already passed, next year's is used.
                        // Example: stored as 10 January and seen on 20 March, it becomes 10
                        // January next year. Today itself does not count as passed.
                        if (holidayDate < now.Date)
                        {
                            holidayDate = h.HolidayDate.Date.AddYears(now.Year + 1 - h.HolidayDate.Year);
                        }
                    }                        
                    else
                    {
                        continue;
                    }
                }
                // A recurring 29 February has no occurrence in other years (as in Holiday.IsValid).
                if (holidayDate.Day != h.HolidayDate.Day)
                {
                    continue;
                }
                ret.Add(holidayDate);
            }
            // A recurring holiday and a one-off holiday can land on the same day, so duplicates
            // are removed before sorting in ascending order.
            return ret.Distinct().OrderBy(d => d).ToList();
        }

        private static IMessageLog log = MessageLogFactory.GetMessageLogger();
    }
}
