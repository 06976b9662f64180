/*
 * Reads and writes per-user monthly statistic sums through MonthlyStatisticSumMap. Each query
 * passes a WHERE clause built from newline-joined fragments, and every clause excludes
 * soft-deleted rows with Deleted = 0. The hour-fund and overtime lookups first ask
 * StatisticsRepository for the statistic ids of a StatHoursType and then restrict StatId to those
 * ids. The single-row lookups append ORDER BY Id DESC, so SelectOneWhere receives the newest
 * matching row first. All members are static and share no state.
 */
using System.Collections.Generic;
using System.Linq;

using Fentevo.Domain;
using Fentevo.Domain.TA;

using Fentevo.DomainMaps;

namespace Fentevo.Application.Repositories.TA
{
    public class MonthlyStatisticSumRepository
    {

        /// <summary>
        /// Returns every non-deleted sum for the user and month whose statistic is an hour fund.
        /// </summary>
        public static List<MonthlyStatisticSum> FindAllHourFundsForUser(int userId, int year, int month)
        {
            List<MonthlyStatisticSum> rez;
            var statIdList = StatisticsRepository.GetStatisticIds(StatHoursType.HourFund);
            // Returning early avoids building an empty "StatId IN ()" list, and the caller gets an
            // empty list instead of null.
            if (statIdList.Count == 0)
            {
                return new List<MonthlyStatisticSum>();
            }
            string whereClause = string.Join("\n", new[]
            {
                "WHERE Deleted = 0"
                , "AND UserId = " + userId
                , "AND StatId IN (" + string.Join(", ", statIdList) + ")"
                , "AND Year = " + year
                , "AND Month = " + month
            });
            rez = MonthlyStatisticSumMap.SelectAllWhere(whereClause);
            return rez;
        }

        /// <summary>
        /// Adds up MonthSum over the user's overtime statistics for the month. For example, rows of
        /// 5 and 3 give 8.
        /// </summary>
        public static int GetUsersDirectOvertime(int userId, int year, int month)
        {
            var statIdList = StatisticsRepository.GetStatisticIds(StatHoursType.Overtime);
            if (statIdList.Count == 0)
            {
                // -1 is returned both when no overtime statistics exist and when the month has no
                // rows, so callers cannot tell the two cases apart.
                return -1;
            }
            string whereClause = string.Join("\n", new[]
            {
                "WHERE Deleted = 0"
                , "AND UserId = " + userId
                , "AND StatId IN (" + string.Join(", ", statIdList) + ")"
                , "AND Year = " + year
                , "AND Month = " + month
            });
            var monthlyStatisticSums = MonthlyStatisticSumMap.SelectAllWhere(whereClause);
            if (monthlyStatisticSums.Count > 0)
                return monthlyStatisticSums.Sum(mss => mss.MonthSum);
            return -1;
        }
        public static System.Tuple<string, int> GetFirstFundValue(int userId, int year, int month)
        {

            var rez = 0;

            var statistics = StatisticsRepository.GetStatistics(
                StatHoursType.HourFund);

            // The hour-fund statistic with the lowest PrintPosition counts as the first fund.
            // FirstOrDefault yields null when there are no hour-fund statistics.
            var firstFund = statistics
                .OrderBy(s=>s.PrintPosition)
                .FirstOrDefault();

            if (firstFund == null)
            {

                // With no hour-fund statistic, the result is an empty description and 0.
                return new System.Tuple<string, int>(
                    "", 
                    rez);

            }

            var firstFundId = firstFund.Id;
            string whereClause = string.Join("\n", new[]
            {
                "WHERE Deleted = 0"
                , "AND UserId = " + userId
                , "AND StatId = " + firstFundId
                , "AND Year = " + year
                , "AND Month = " + month
                , "ORDER BY Id DESC"
            });
            // A missing row gives 0, but the fund's description is still returned with it.
            rez = MonthlyStatisticSumMap.SelectOneWhere(whereClause)?.MonthSum ?? 0;

            return new System.Tuple<string, int>(
                firstFund.Description, 
                rez);
        }

        public static void Save(MonthlyStatisticSum monthlyStatisticSum)
        {
            // An Id of 0 marks an entity that has not been stored yet, so it is inserted. Any
            // other Id is updated in place.
            if (monthlyStatisticSum.Id == 0)
            {

                MonthlyStatisticSumMap.Insert(monthlyStatisticSum);
                return;
            }

            MonthlyStatisticSumMap.Update(monthlyStatisticSum);
        }

        public static int Delete(MonthlyStatisticSum monthlyStatisticSum)
        {
            // Passes back whatever int MonthlyStatisticSumMap.Delete returns.
            var rez = MonthlyStatisticSumMap.Delete(monthlyStatisticSum);
            return rez;
        }

        /// <summary>
        /// Returns null when no non-deleted row matches, and the highest Id when several rows
        /// match.
        /// </summary>
        public static MonthlyStatisticSum GetMonthlyStatisticSumForUser(int userId, int statId, int year, int month)
        {
            string whereClause = string.Join("\n", new[]
            {
                "WHERE Deleted = 0"
                , "AND UserId = " + userId
                , "AND StatId = " + statId
                , "AND Year = " + year
                , "AND Month = " + month
                ,"ORDER BY Id DESC"
            });
            var rez = MonthlyStatisticSumMap.SelectOneWhere(whereClause);
            return rez;

        }

        public static int GetStatSumForUser(int userId, int statId, int year, int month)
        {
            var rez = 0;
            var monthlyStatisticSum = MonthlyStatisticSumRepository
                .GetMonthlyStatisticSumForUser(userId, statId, year, month);
            // A missing row and a stored sum of zero both produce 0.
            rez = monthlyStatisticSum?.MonthSum ?? 0;

            return rez;
        }

        public static List<MonthlyStatisticSum> GetMonthlyStatisticSumsForUser(int userId, int year, int month)
        {

            // There is no StatId filter here, so sums of every statistic type for the month are
            // returned.
            string whereClause = string.Join("\n", new[]
            {
                "WHERE Deleted = 0"
                , "AND UserId = " + userId
                , "AND Year = " + year
                , "AND Month = " + month
            });
            var rez = MonthlyStatisticSumMap.SelectAllWhere(whereClause);
            return rez;
        }

        public static MonthlyStatisticSum GetMonthlyStatisticSumById(int monthlyStaticsticSumId)
        {
            MonthlyStatisticSum rez = null;
            string whereClause = string.Join("\n", new[]
            {
                "WHERE Deleted = 0"
                , "AND Id = " + monthlyStaticsticSumId
                , "ORDER BY Id DESC"
            });
            rez = MonthlyStatisticSumMap.SelectOneWhere(whereClause);
            return rez;
        }

    }
}
