/*
 * Thin static wrapper that reads, saves and deletes SensorView records through
 * FentevoObjectCollection. SaveSensorView returns nothing, unlike the Save methods of the other
 * repositories here. Delete passes true to the store, as RegionHolidaysRepository does.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;
using System.Collections.Generic;

namespace Fentevo.Application.Repositories
{
    public class ServiceViewsRepository
    {
        public static List<SensorView> ReadSensorViews()
        {
            return FentevoObjectCollection<SensorView>.GetAll();
        }

        public static SensorView ReadSensorView(int id)
        {
            return FentevoObjectCollection<SensorView>.GetIfSet(id);
        }

        public static void SaveSensorView(SensorView sv)
        {
            FentevoObjectCollection<SensorView>.Save(sv);
        }

        public static void DeleteSensorView(SensorView sv)
        {
            FentevoObjectCollection<SensorView>.Delete(sv, true);
        }
    }
}
