/*
 * Reads intervals by id or all at once, and saves them, through the generic object collection.
 */
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    public class IntervalsRepository
    {
        public static List<Domain.Interval> All()
        {
            var retValue = FentevoObjectCollection<Domain.Interval>.GetAll();
            return retValue;
        }

        public static Fentevo.Domain.Interval GetInterval(int id)
        {
            var interval = FentevoObjectCollection<Domain.Interval>.GetIfSet(id);
            return interval;
        }

        /// <summary>
        /// Marks the last database change for hardware before saving, so the mark is made even if
        /// the save then fails. Returns whatever the collection's Save returns.
        /// </summary>
        public static int Save(Fentevo.Domain.Interval interval)
        {
            Fentevo.Application.Managers.CodeksConfigManager.UpdateLastDbChangeForHardware();
            return Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.Interval>.Save(interval);
        }
    }
}
