/*
 * Reads and writes statistic confirmation records through StatisticConfirmationDataMap using
 * static methods that share no state. Save chooses between insert and update based on the record's
 * Id. The period query first gets the overtime statistic ids from StatisticsRepository, then
 * builds a WHERE clause with date parameters. It can also fill in approver names from users or
 * admins, depending on the approver type. The remaining methods fetch the newest record for a
 * worktime and filter all statistics by hours type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain.TA;

namespace Fentevo.Application.Repositories.TA
{
    /// <summary>
    /// Statistic confirmation data repository
    /// </summary>
    public  class StatisticConfirmationDataRepository
    {
        /// <summary>
        /// Saves the specified overtime transfer data.
        /// </summary>
        /// <param name="overtimeTransferData">The overtime transfer data.</param>
        public static StatisticConfirmationData Save(StatisticConfirmationData overtimeTransferData)
        {
            // An Id of 0 marks a record that has not been stored yet, so it is inserted; any other
            // Id updates the existing row. The same instance passed in is returned.
            if (overtimeTransferData.Id == 0)
            {
                global::Fentevo.DomainMaps.StatisticConfirmationDataMap.Insert(overtimeTransferData);
            }
            else
            {
                global::Fentevo.DomainMaps.StatisticConfirmationDataMap.Update(overtimeTransferData);
            }

            return overtimeTransferData;
        }

        /// <summary>
        /// Gets all overtimes for user in period.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        public static List<StatisticConfirmationData> GetAllOvertimesForUserInPeriod(int userId, DateTime from, DateTime to, bool addApprovedByNames = false)
        {
            var statisticIds = StatisticsRepository.GetStatisticIds(StatHoursType.Overtime);
            // With no overtime statistic ids the IN list would be empty, so the method returns an
            // empty list without querying.
            if (statisticIds.Count == 0)
            {
                return new List<StatisticConfirmationData>();
            }
            // Cancelled overtimes are left out.
            var sql = string.Join("\n", new string []
            {
                $"WHERE Status <> {((int)StatisticConfirmationStatus.Cancelled)}",
                $"AND UserId = {userId}",
                $"AND DateOfStatistic BETWEEN {DBManager.DbParamChar}fromDate AND {DBManager.DbParamChar}toDate",
                $"AND StatisticId IN ({string.Join(", ", statisticIds)})"
            });
            
            // The dates are bound as parameters whose names match the fromDate and toDate
            // placeholders. BETWEEN includes both ends of the period.
            var prms = new List<DbMapParameter>{
                new DbMapParameter { Name = "fromDate", ParamType = DBManager.DbDateType, Value = from},
                new DbMapParameter { Name = "toDate", ParamType = DBManager.DbDateType, Value = to}
            };

            var list = Fentevo.DomainMaps.StatisticConfirmationDataMap.SelectAllWhere(sql, prms);

            if (addApprovedByNames)
            {
                // Approver ids are split by ApproverType: User ids are loaded through
                // UsersRepository and Badge ids are matched against all admins. This way each
                // source is read once per call instead of once per record.
                var users = UsersRepository.GetUsers(list.Where(scd => scd.ApproverType == SessionTypes.User).Select(scd => scd.ApprovedBy).ToList());
                var admins = AdminsRepository.All().Where(a => list.Where(scd => scd.ApproverType == SessionTypes.Badge).Select(scd => scd.ApprovedBy).Contains(a.Id)).ToList();
                foreach (var confirmationData in list)
                {
                    if (confirmationData.ApproverType == SessionTypes.Badge)
                    {
                        var admin = admins.FirstOrDefault(a => a.Id == confirmationData.ApprovedBy);
                        if (admin != null)
                        {
                            // Records whose approver has another type or no matching user or admin
                            // keep their ApprovedByName unchanged.
                            confirmationData.ApprovedByName = admin.Lastname + " " + admin.Name;
                        }
                    } else if (confirmationData.ApproverType == SessionTypes.User)
                    {
                        var user = users.FirstOrDefault(u => u.Id == confirmationData.ApprovedBy);
                        if (user != null)
                        {
                            confirmationData.ApprovedByName = user.LastAndFirstName;
                        }
                    }
                }
            }
            
            return list;
        }


        /// <summary>
        /// Gets confirmation data by worktime identifier.
        /// </summary>
        /// <param name="worktimeId">The worktime identifier.</param>
        public static StatisticConfirmationData GetByWorktimeId(int worktimeId)
        {
            // Several records can share a worktime. Ordering by Id descending puts the one with
            // the highest Id first.
            var scd = global::Fentevo.DomainMaps.StatisticConfirmationDataMap.SelectOneWhere("WHERE WorktimeId = " + worktimeId + " ORDER BY Id DESC");
            return scd;
        }

        /// <summary>
        /// Gets the statistics with stat hours type.
        /// </summary>
        /// <param name="statHoursCounter">The stat hours counter.</param>
        public static List<Statistic> GetStatisticsWithStatHoursType(StatHoursType statHoursCounter)
        {
            // Loads every statistic and filters in memory on StatHoursCounter. The result is an
            // empty list when none match.
            var stats = StatisticsRepository.GetAll().Where(s => s.StatHoursCounter == statHoursCounter).ToList();
            return stats;
        }
    }
}
