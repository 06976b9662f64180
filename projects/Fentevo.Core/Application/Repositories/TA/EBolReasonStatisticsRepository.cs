/*
 * Keeps one statistic mapping per RazlogiZadrzanosti reason in the generic
 * FentevoObjectCollection<EBolReasonStatistic> store. Each mapping holds ten statistic ids: a main
 * one, four extended ones, and a partial counterpart of each. The merge method matches incoming
 * mappings to stored ones by Reason, the getters read by all, Id or Reason, and
 * GetEBolStatisticIds flattens every mapping into one id set.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.eVem;
using System.Linq;

namespace Fentevo.Application.Repositories.TA
{

    public class EBolReasonStatisticsRepository
    {
        /// <summary>
        /// All stored mappings are loaded once before the loop. A matched mapping has all ten ids
        /// overwritten and is saved in place. An unmatched one is saved as a new mapping.
        /// </summary>
        public static void AddUpdateReasonStatisticMaps(List<EBolReasonStatistic> statisticMap)
        {
            var existingStatisticMaps = GetEBolReasonStatisticMaps();

            foreach (var statMap in statisticMap)
            {
                var existing = existingStatisticMaps.FirstOrDefault(em => em.Reason == statMap.Reason);
                if (existing != null)
                {
                    existing.StatId = statMap.StatId;
                    existing.Extended1StatId1 = statMap.Extended1StatId1; ;
                    existing.Extended1StatId2 = statMap.Extended1StatId2; ;
                    existing.Extended2StatId1 = statMap.Extended2StatId1; ;
                    existing.Extended2StatId2 = statMap.Extended2StatId2; ;
                    existing.PartialStatId = statMap.PartialStatId; ;
                    existing.PartialExtended1StatId1 = statMap.PartialExtended1StatId1; ;
                    existing.PartialExtended1StatId2 = statMap.PartialExtended1StatId2; ;
                    existing.PartialExtended2StatId1 = statMap.PartialExtended2StatId1; ;
                    existing.PartialExtended2StatId2 = statMap.PartialExtended2StatId2;

                    FentevoObjectCollection<EBolReasonStatistic>.Save(existing);
                }
                else
                {
                    // Unmatched mappings are saved only when their Reason sorts above
                    // RazlogiZadrzanosti.Empty. Empty itself and any lower value are dropped.
                    if (statMap.Reason > RazlogiZadrzanosti.Empty)
                    {
                        FentevoObjectCollection<EBolReasonStatistic>.Save(statMap);
                    }
                }
            }
        }
        public static List<EBolReasonStatistic> GetEBolReasonStatisticMaps()
        {
            var statisticMaps = FentevoObjectCollection<EBolReasonStatistic>.GetAll();

            return statisticMaps;
        }

        public static EBolReasonStatistic? GetEBolReasonStatisticMapById(int Id)
        {
            var statisticMap = FentevoObjectCollection<EBolReasonStatistic>.GetIfSet(Id);

            return statisticMap;
        }

        public static EBolReasonStatistic? GetEBolReasonStatisticMapByReason(RazlogiZadrzanosti reason) 
        {
            // Looks up by the property named "Reason", so renaming that property on
            // EBolReasonStatistic requires changing this string.
            var statisticMap = FentevoObjectCollection<EBolReasonStatistic>.GetOneByPropertyIfSet("Reason", reason);

            return statisticMap;
        }

        public static HashSet<int> GetEBolStatisticIds() 
        {
            var eBolStats = GetEBolReasonStatisticMaps();
            // Each mapping contributes its ten ids. Values of 0 or below count as unset and are
            // dropped, and duplicates collapse. Example: StatId 4, PartialStatId 4 and the rest 0
            // give {4}.
            var allStatsIds = eBolStats
                .SelectMany(rs => new List<int>() { rs.StatId, rs.Extended1StatId1, rs.Extended1StatId2, rs.Extended2StatId1, rs.Extended2StatId2, rs.PartialStatId, rs.PartialExtended1StatId1, rs.PartialExtended1StatId2, rs.PartialExtended2StatId1, rs.PartialExtended2StatId2 })
                .Where(id => id > 0)
                .ToHashSet();

            return allStatsIds;
        }
    }
}
