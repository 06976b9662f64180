/*
 * Serves as the static lookup and save layer for statistics and statistics groups, reading and
 * writing them through FentevoObjectCollection by id or by a named property. Leave statistics come
 * from three flag properties and from leave-type daily sum settings, where a setting's statistic
 * brings along the statistics attached to it through AddToStatId. GetStandardLeaves picks one of
 * these sources for a setting and period, and CheckStatisticLimit tests whether a date range fits
 * a statistic's yearly month-and-day window. Name and alias lookups scan or filter the full
 * collection and signal a miss with null, 0 or -1 depending on the method.
 */
using System;
using System.Collections.Generic;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using System.Linq;

namespace Fentevo.Application.Repositories
{
    public static class StatisticsRepository
    {
        /// <summary>
        /// Fetched once when the class initializes; Log fetches it again if it is still null.
        /// </summary>
        private static IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Prefixes the text with the class name and report name, and passes an empty string
        /// instead of an exception when ex is null.
        /// </summary>
        private static void Log(Message t, string reportName, string msg, Exception ex = null)
        {
            if (log == null) log = MessageLogFactory.GetMessageLogger();
            string message = "StatisticsRepository " + reportName + ": " + msg;
            if (ex == null) log.LogMessage(t, message, "");
            else log.LogMessage(t, message, ex);
        }

        public static List<Statistic> GetAll()
        {
            return FentevoObjectCollection<Statistic>.GetAll();
        }
        public static int UpdateSaveStatistic(Statistic stat)
        {
            int statId = 0;

            statId = FentevoObjectCollection<Statistic>.Save(stat);

            return statId;
        }

        /// <summary>
        /// Returns the placeholder "???" instead of throwing when stat is null, so a caller can
        /// still print something for an id that matches nothing.
        /// </summary>
        public static string GetStatName(Statistic stat)
        {
            if (stat != null)
                return stat.Name;
            else return "???";
        }
        public static string GetStatName(int id)
        {
            return GetStatName(StatisticsRepository.GetById(id));
        }


        public static Statistic GetById(int id)
        {
            var s = FentevoObjectCollection<Statistic>.GetIfSet(id);

            return s;
        }

        /// <summary>
        /// Statistics whose AddToStatId holds the given id, that is, the ones attached to that
        /// statistic.
        /// </summary>
        public static List<Statistic> GetByAddToStatId(int id)
        {
            var s = FentevoObjectCollection<Statistic>.GetByPropertyIfSet("AddToStatId", id);

            return s;
        }

        /// <summary>
        /// Unions every leave source: for each leave-type daily sum setting, its statistic and the
        /// statistics added to it, plus all statistics flagged CountLeave, CountOldLeave and
        /// CountPreviousLeave.
        /// </summary>
        public static List<Statistic> GetLeaves()
        {
            // A setting without a StatisticId is looked up with id 0.
            List<Statistic> allLeaveStats = TADailySumRepository.GetSettings().Where(dss => dss.SumType == TADailySumType.Leave)
                .SelectMany(dss => GetStandardLeaves(dss.StatisticId ?? 0)).ToList();
            allLeaveStats.AddRange(GetNewLeaves());
            allLeaveStats.AddRange(GetOldLeaves());
            allLeaveStats.AddRange(GetPreviousLeaves());

            // The sources overlap, so duplicates by Id are dropped, keeping the first occurrence,
            // and the result is ordered by Id.
            allLeaveStats = allLeaveStats.DistinctBy(s => s.Id).OrderBy(s => s.Id).ToList();

            return allLeaveStats;
        }

        /// <summary>
        /// A setting with its own statistic wins regardless of dates. Otherwise the year the period
        /// starts in, relative to date's year, picks the flag: with date in year Y, a period from
        /// Y-2 or earlier uses CountPreviousLeave, one from Y-1 uses CountOldLeave, and one from Y
        /// or later uses CountLeave.
        /// </summary>
        public static List<Statistic> GetStandardLeaves(TADailySumSetting setting, TADailySumPeriod period, DateTime date)
        {
            if (setting.StatisticId.HasValue)
            {
                return GetStandardLeaves(setting.StatisticId.Value);
            }
            else if (period.DateFrom.Year < date.Year - 1)
                return GetPreviousLeaves();
            else if (period.DateFrom.Year < date.Year)
                return GetOldLeaves();
            else
                return GetNewLeaves();
        }

        /// <summary>
        /// Returns an empty list when the id matches nothing; otherwise the statistics attached
        /// through AddToStatId, followed by the statistic itself as the last element.
        /// </summary>
        private static List<Statistic> GetStandardLeaves(int statisticId)
        {
            Statistic leaveStat = GetById(statisticId);

            if (leaveStat is null)
            {
                return new List<Statistic>();
            }

            List<Statistic> leaveStats = GetByAddToStatId(leaveStat.Id);
            leaveStats.Add(leaveStat);
            return leaveStats;
        }

        private static List<Statistic> GetNewLeaves()
        {
            return FentevoObjectCollection<Statistic>.GetByPropertyIfSet("CountLeave", true);
        }

        private static List<Statistic> GetOldLeaves()
        {
            var s = FentevoObjectCollection<Statistic>.GetByPropertyIfSet("CountOldLeave", true);

            return s;
        }

        private static List<Statistic> GetPreviousLeaves()
        {
            var s = FentevoObjectCollection<Statistic>.GetByPropertyIfSet("CountPreviousLeave", true);

            return s;
        }

        /// <summary>
        /// Loads with Get rather than GetIfSet and refuses system statistics with an exception
        /// naming the statistic's Description, so they stay in the collection.
        /// </summary>
        public static void DeleteStatistic(int id)
        {
            Statistic stat = FentevoObjectCollection<Statistic>.Get(id);

            if (stat.isSystem)
            {
                throw new Exception(stat.Description + " is system statistic. You can't delete it.");
            }

            FentevoObjectCollection<Statistic>.Delete(stat);
        }

        public static List<StatCalcSettings> GetAllStatCalcSettings()
        {
            var s = new List<StatCalcSettings>();
            return s;
        }

        /// <summary>
        /// Ids only, of statistics whose StatHoursCounter equals the given type; GetStatistics
        /// returns the same set as objects.
        /// </summary>
        public static List<int> GetStatisticIds(StatHoursType statHoursType)
        {
            List<int> stats = FentevoObjectCollection<Statistic>.GetByPropertyIfSet("StatHoursCounter", statHoursType).Select(s => s.Id).ToList();
            return stats;
        }

        public static List<Statistic> GetStatistics(StatHoursType statHoursType)
        {
            var s = FentevoObjectCollection<Statistic>.GetByPropertyIfSet("StatHoursCounter", statHoursType);

            return s;
        }

        public static Statistic FindStatisticByAlias(StatAliasType sat)
        {
            var s = FentevoObjectCollection<Statistic>.GetOneByPropertyIfSet("Alias", sat);

            return s;
        }

        /// <summary>
        /// 0 when no statistic has the alias.
        /// </summary>
        public static int FindStatisticIdByAlias(StatAliasType sat)
        {
            return FindStatisticByAlias(sat)?.Id ?? 0;
        }

        /// <summary>
        /// The statistic's icon from the statistics icons directory as a report image; null when
        /// the file is missing.
        /// </summary>
        public static Siberix.Graphics.Image GetIconImage(string iconName)
        {
            string iconPath = FentevoLib.Utils.JDirectory.SafePathCombine(Managers.CodeksConfigManager.StatisticsIconsDirectory, iconName);
            return System.IO.File.Exists(iconPath) ? new Siberix.Graphics.Image(iconPath) : null;
        }

        /// <summary>
        /// Linear scan of all statistics using exact, case-sensitive comparison; the first match
        /// wins and null means none.
        /// </summary>
        public static Statistic FindStatisticByName(string statName)
        {
            foreach (Statistic stat in FentevoObjectCollection<Statistic>.GetAll())
            {
                if (stat.Name == statName)
                {
                    return stat;
                }
            }
            return null;
        }

        /// <summary>
        /// Signals a miss with -1, unlike FindStatisticIdByAlias and GetStatisticsGroupIdByName,
        /// which return 0.
        /// </summary>
        public static int FindStatisticIdByName(string statName)
        {
            Statistic statistic = FindStatisticByName(statName);

            if (statistic != null)
            {
                return statistic.Id;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// True when a statistic other than statId carries the same name, so a statistic being
        /// renamed is not counted against itself.
        /// </summary>
        public static bool AnotherStatisticWithName(string statName, int statId)
        {
            var s = FentevoObjectCollection<Statistic>
                .GetAll()
                .Exists(s => s.Id != statId && s.Name == statName);

            return s;
        }

        /// <summary>
        /// The window takes the statistic's start month and day in startDate's year and its end
        /// month and day in endDate's year; the years stored in StatisticStartDate and
        /// StatisticEndDate play no part. The range passes only if it starts no earlier and ends no
        /// later than this window.
        /// </summary>
        public static bool CheckStatisticLimit(Statistic s, DateTime startDate, DateTime endDate)
        {
            DateTime statStart = new DateTime(startDate.Year, s.StatisticStartDate.Month, s.StatisticStartDate.Day);
            DateTime statEnd = new DateTime(endDate.Year, s.StatisticEndDate.Month, s.StatisticEndDate.Day);
            // A start strictly earlier in the calendar year than the end means the window does not
            // cross the year end; an equal month and day falls to the else branch.
            if ((s.StatisticStartDate.Month < s.StatisticEndDate.Month) || ((s.StatisticStartDate.Month == s.StatisticEndDate.Month) && (s.StatisticStartDate.Day < s.StatisticEndDate.Day)))
            {
                if ((startDate < statStart) || (endDate > statEnd))
                {
                    // Start datum i/ili kraj datum se nalaze van statistic interval-a
                    return false;
                }
            }
            else
            {
                /* Kod ovog slucaja kada je npr: start: 1 dec , end: 30 jan. znaci izmedci godina se uzima */
                if (statStart.Year == statEnd.Year)
                {
                    // For a window such as 1 Dec to 30 Jan with both dates in year Y, the end
                    // becomes 30 Jan of Y+1; when startDate and endDate already lie in different
                    // years, the built end is kept as it is.
                    statEnd = new DateTime(statEnd.Year + 1, statEnd.Month, statEnd.Day);
                }

                if ((startDate < statStart) || (endDate > statEnd))
                {
                    // Start datum i/ili kraj datum se nalaze van statistic interval-a
                    return false;
                }
            }

            return true;
        }

        public static List<StatisticsGroup> GetStatisticsGroups()
        {
            List<StatisticsGroup> s = FentevoObjectCollection<StatisticsGroup>.GetAll();

            return s;
        }

        public static StatisticsGroup GetStatisticsGroup(int id)
        {
            StatisticsGroup s = FentevoObjectCollection<StatisticsGroup>.GetIfSet(id);
            return s;
        }

        public static bool AnotherStatisticsGroupWithName(string groupName, int groupId)
        {
            var s = FentevoObjectCollection<StatisticsGroup>
                .GetAll()
                .Exists(sg => sg.Id != groupId && sg.Name == groupName);

            return s;
        }

        /// <summary>
        /// For an existing group only Name and Description are copied onto the stored instance,
        /// which is what gets saved; a group not yet stored is saved as passed. Returns Save's
        /// result.
        /// </summary>
        public static int SaveStatisticsGroup(StatisticsGroup paramStatGroup)
        {
            StatisticsGroup statGroup = FentevoObjectCollection<StatisticsGroup>.GetIfSet(paramStatGroup.Id);
            if (statGroup == null) statGroup = paramStatGroup;
            else
            {
                statGroup.Name = paramStatGroup.Name;
                statGroup.Description = paramStatGroup.Description;
            }
            return FentevoObjectCollection<StatisticsGroup>.Save(statGroup);
        }

        /// <summary>
        /// Does nothing when the id matches no group.
        /// </summary>
        public static void DeleteStatisticsGroup(int id)
        {
            var statGroup = FentevoObjectCollection<StatisticsGroup>.GetIfSet(id);

            if (statGroup != null) FentevoObjectCollection<StatisticsGroup>.Delete(statGroup);
        }

        public static StatisticsGroup GetStatisticsGroupByName(string name)
        {
            return FentevoObjectCollection<StatisticsGroup>.GetAll().Find(g => g.Name == name);
        }
        /// <summary>
        /// Returns 0 when no group has the name.
        /// </summary>
        public static int GetStatisticsGroupIdByName(string name)
        {
            StatisticsGroup group = GetStatisticsGroupByName(name);
            if (group != null) return group.Id;
            else return 0;
        }
    }
}
