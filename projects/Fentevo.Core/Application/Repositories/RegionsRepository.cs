/*
 * Reads and writes Region records through FentevoObjectCollection and works out which region
 * applies to a user, a holiday or the configured places. GetCurrentByUserId checks access
 * revisions, first the user's own revision and then those of the user's access groups. Delete also
 * removes the region's holiday links through RegionHolidaysRepository.
 */
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Repositories
{
    public class RegionsRepository
    {
        public static List<Region> GetAll()
        {
            return Fentevo.DomainMapper.FentevoObjectCollection<Region>.GetAll();
        }


        public static List<Region> GetByCountryId(int countryId)
        {
            return Fentevo.DomainMapper.FentevoObjectCollection<Region>.GetAllByProperty("CountryId", countryId);
        }

        public static List<Region> GetByTimeZoneId(int timeZoneId)
        {
            return Fentevo.DomainMapper.FentevoObjectCollection<Region>.GetAllByProperty("TimeZoneId", timeZoneId);
        }

        /// <summary>
        /// Returns 0 when regions are disabled in config or when no region is found. A positive
        /// RegionId on the user's current revision wins outright. Otherwise the first group, in the
        /// order returned, whose current revision has a positive RegionId decides.
        /// </summary>
        public static int GetCurrentByUserId(int userId, DateTime revisionDate)
        {
            if (!CodeksConfigManager.EnableRegions)
                return 0;

            var accessRevision = AccessRevisionsRepository.GetCurrentByUserId(userId, revisionDate);

            if (accessRevision.RegionId > 0)
                return accessRevision.RegionId;

            // Ak je accessRevision v access group - zostava ziskat region z group

            var userAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByRevisionId(accessRevision.Id);

            foreach (var userAccessGroup in userAccessGroups)
            {
                // Each group's revision is looked up at the same revisionDate as the user's, so
                // all revisions are read at one point in time.
                var accessRevisionGroup = AccessRevisionsRepository.GetCurrentByGroupId(userAccessGroup.Aid, revisionDate);

                if (accessRevisionGroup.RegionId > 0)
                    return accessRevisionGroup.RegionId;
            }

            return 0;
        }

        public static Region Get(int id)
        {
            return Fentevo.DomainMapper.FentevoObjectCollection<Region>.GetIfSet(id);
        }

        public static int Save(Region region)
        {
            return Fentevo.DomainMapper.FentevoObjectCollection<Region>.Save(region);
        }

        public static int Delete(Region region)
        {
            // The region is deleted before its links. The links are found by region.Id, which the
            // passed object still holds, and that id is also the return value.
            Fentevo.DomainMapper.FentevoObjectCollection<Region>.Delete(region);

            foreach (var regionHoliday in RegionHolidaysRepository.GetByRegionId(region.Id)) 
            { 
                RegionHolidaysRepository.Delete(regionHoliday);
            }
            
            return region.Id;
        }

        public static List<Region> GetRegionsForHoliday(int holidayId)
        {
            List<Region> regions = new List<Region>();
            List<RegionHoliday> regionHolidays = FentevoObjectCollection<RegionHoliday>.GetByPropertyIfSet("HolidayId", holidayId);

            if (regionHolidays.Count > 0)
            {
                // Distinct keeps a region from appearing twice when several links point to it. Ids
                // whose region does not load are skipped.
                foreach (var regionId in regionHolidays.Select(rh => rh.RegionId).Distinct())
                {
                    var region = Get(regionId);

                    if (region != null)
                    {
                        regions.Add(region);
                    }
                }
            }

            return regions;
        }

        public static List<Region> GetRegionsInUse()
        {
            List<Region> regions = new List<Region>();

            var places = PlacesRepository.All();

            // With no places the result is empty, even when a default region is configured. A
            // configured default region comes first, then each place's region in first-seen order,
            // without duplicates.
            if (places != null && places.Count > 0)
            {
                List<int> regionIds = new List<int>();

                if (CodeksConfigManager.DefaultRegionId > 0)
                {
                    regionIds.Add(CodeksConfigManager.DefaultRegionId);
                }

                foreach (var place in places)
                {
                    if (place.RegionId > 0 && !regionIds.Contains(place.RegionId))
                    {
                        regionIds.Add(place.RegionId);
                    }
                }

                if (regionIds.Count > 0)
                {
                    foreach (var regionId in regionIds)
                    {
                        var region = RegionsRepository.Get(regionId);

                        regions.Add(region);
                    }
                }
            }

            return regions;
        }
    }
}
