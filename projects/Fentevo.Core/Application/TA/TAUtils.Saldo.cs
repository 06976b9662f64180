/*
 * Recalculates and saves one user's monthly time-account balance (saldo) and the monthly statistic
 * sums that go with it. SetNewSaldo reads the worked and obligated time for the month from the
 * navigator. It carries over the previous month's balance, limited by monthly, period and cut-off
 * rules. It then splits the surplus into overtime and stimulation according to the configured mode
 * and saves the saldo before recomputing the day saldos. Finally it rebuilds each statistic's
 * monthly row, where fund statistics carry a balance forward from earlier months. The two limit
 * helpers take a per-user value from the year-start record (month 0) first and fall back to global
 * settings.
 */
using System;
using System.Collections.Generic;
using Fentevo.DAL;
using Fentevo.Domain.TA;
using System.Linq;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Logger;
using Message = Fentevo.FentevoLib.Logger.Message;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.TA
{
    public partial class TAUtils
    {
        public static void SetNewSaldo(int userId, int year, int month, bool checkMonthLocking, TAWorktimesNavigator navigator)
        {
            log.LogMessage(Message.TASAldoSetPrepSaldoData, "SetNewSaldo_navigator IN", "", "", null, 10);

            DateTime start = new DateTime(year, month, 1);
            DateTime end = start.GetLastDayOfMonth();
            var user = UsersRepository.GetUser(userId);
            if (user == null)
            {
                return;
            }

            // The month's totals are computed before the lock check, so they are computed even
            // when a locked month returns early below.
            var userDataForMonth = ComputeWorkHours(navigator, start, end);           // data from day record

            DateTime saveStart = new DateTime(year, month, 1);
            // In a locked month, a saldo that already exists is left untouched and the method
            // returns before any write. A month with no saldo yet is still computed, so a locked
            // month never stays without a record.
            if (checkMonthLocking && IsEditingLocked(userId, start, end))
            {
                if (UserSaldoRepository.GetUserSaldoForMonthIfSet(userId, year, month) == null)
                {
                    log.LogMessage(Message.TASSaldo, $"Missing saldo for Month {saveStart:yyyy - MM}. Adding saldo in locked month.", "", "", null, 3);
                }
                else
                {
                    log.LogMessage(Message.TASSaldo, $"Month {saveStart:yyyy - MM} already locked.", "", "", null, 3);
                    return;
               }
            }

            var saldo = UserSaldoRepository.GetUserSaldoForMonth(userId, year, month, false);
            saldo.IntSum = userDataForMonth.periodSum;
            saldo.Overtime = 0;
            saldo.Stimulation = 0;

            // Month 0 holds the user's year-level settings and limits (Plus, MonthlyPlus,
            // Overtime, Stimulation, negative carry, cut-off flag); when absent, a UserSaldo built
            // with true takes their place.
            var yearStartSaldo = UserSaldoRepository.GetUserSaldoForMonthIfSet(userId, year, 0);
            if (yearStartSaldo == null)
            {
                yearStartSaldo = new UserSaldo(true);
            }

            int lastMonthYear = year;
            // January steps back to December of the previous year, e.g. 2024/1 reads the saldo of
            // 2023/12.
            int lastMonth = month - 1;
            if (!(lastMonth > 0))
            {
                lastMonthYear = year - 1;
                lastMonth = 12;
            }
            UserSaldo lastSaldo = null;
            // In the month the user starts (or earlier), no previous saldo is read, so the
            // carry-over starts from a blank UserSaldo.
            if (user.TAStartDate < new DateTime(year, month, 1))
            {
                lastSaldo = UserSaldoRepository.GetUserSaldoForMonthIfSet(userId, lastMonthYear, lastMonth);
            }
            if (lastSaldo == null)
            {
                lastSaldo = new UserSaldo();
            }

            DateTime monthStart = new DateTime(year, month, 1);
            DateTime monthEnd = monthStart.GetLastDayOfMonth();
            DateTime now = DateTime.Now;
            saldo.TransferCutOff = 0;
            saldo.Plus = 0;
            saldo.ComparativePlus = 0;
            // A month that has not started yet gets no carry-over: Plus, ComparativePlus and
            // TransferCutOff stay 0.
            if (monthStart <= now)
            {
                saldo.Plus = lastSaldo.Saldo;
                saldo.ComparativePlus = lastSaldo.ComparativeSaldo;

                // With a monthly transfer limit, the carry-over is rebuilt from the previous
                // month's parts instead of its final Saldo, and only the limited share of that
                // month's own surplus is added to its incoming plus.
                if (GetMonthlySaldoTransferLimit(yearStartSaldo, out int monthLimitResult) && lastSaldo.ForYear > 2016)
                {
                    // The previous month is scanned from the user's start date when that falls
                    // inside it, otherwise from its first day.
                    DateTime wday = DateTimeUtils.MaxOrDefault(user.TAStartDate, new DateTime(lastSaldo.ForYear,lastSaldo.Month,1));

                    DateTime yearMonthEnd = wday.GetLastDayOfMonth();
                    TAWorktimesNavigator previousWorktimesNavigator = new TAWorktimesNavigator(lastSaldo.UserId, wday, yearMonthEnd);
                    int totalWO = 0;
                    foreach (Worktime day in previousWorktimesNavigator.GetWorktimes(WorktimesRecordType.WORK))
                    {
                        totalWO += day.WorkObligation;
                    }

                    int plus = lastSaldo.isHandPlus ? lastSaldo.HandPlus : lastSaldo.Plus;
                    int overtime = lastSaldo.isHandOvertime ? lastSaldo.HandOvertime : lastSaldo.Overtime;
                    int stimulation = lastSaldo.isHandStimulation ? lastSaldo.HandStimulation : lastSaldo.Stimulation;
                    // Manual (Hand) values replace computed ones wherever their flag is set.
                    // Example: IntSum 10000, overtime 200, stimulation 0, work obligation 9600
                    // gives 200 over obligation; with limit 120 and plus 300, Plus becomes 300 +
                    // 120 = 420. A negative result is not limited by Math.Min and passes through
                    // in full.
                    int saldoInPeriod = lastSaldo.IntSum - overtime - stimulation;
                    int saldoInPeriodWithoutWO = saldoInPeriod - totalWO;
                

                    saldo.Plus = plus + Math.Min(saldoInPeriodWithoutWO, monthLimitResult);                
                }

                // The period limit caps only positive carry-over. Negative values are handled by
                // the CanNegativePlus rule that follows.
                if (GetPeriodSaldoTransferLimit(yearStartSaldo, out int periodLimitResult) && saldo.Plus > periodLimitResult)
                {
                    saldo.Plus = periodLimitResult;
                }

                //ak nastavenie neumoznuje prenasat zaporne cislo do dalsieho mesaca -> vynuluj to :)
                if (!yearStartSaldo.CanNegativePlus && saldo.Plus < 0)
                    saldo.Plus = 0;

                #region saldo se po deadlinu odpocitavaji

                // The cut day is clamped into the month, so a configured day 31 becomes 28 in
                // February 2023.
                var saldoCutMontDeadline = new DateTime(year, month, Math.Clamp(TASettings.SaldoTransferCutDay, 1, end.Day));
                // A cut needs the global switch, the user's year-level switch, a listed month and
                // a reached deadline. The excess goes to TransferCutOff, e.g. Plus 900 with cut
                // value 600 leaves Plus 600 and TransferCutOff 300.
                if (TASettings.EnableSaldoTransferCut
                    && yearStartSaldo.EnableSaldoTransferCut
                    && TASettings.SaldoCutMonths.Contains(month)
                    && saldoCutMontDeadline <= now
                    && saldo.Plus > TASettings.SaldoTransferCutValue)
                {
                    saldo.TransferCutOff = saldo.Plus - TASettings.SaldoTransferCutValue; ;
                    saldo.Plus = TASettings.SaldoTransferCutValue;
                }
                #endregion
            }

            // These are the carry-over values actually used, honouring manual overrides, and they
            // are also passed on to RecomputeDaySaldos.
            int plusForCalculations = saldo.isHandPlus ? saldo.HandPlus : saldo.Plus;
            int comparativePlusForCalculations = saldo.IsHandComparativePlus ? saldo.HandComparativePlus : saldo.ComparativePlus;

          
            int saldoOvertime = 0;
            int saldoStimulation = 0;


            // The year-start Plus is the ceiling above which surplus counts as overtime or
            // stimulation. A negative value means no ceiling: int.MaxValue makes every ">
            // startSaldo" test fail, so the first two modes then subtract only manual overtime and
            // stimulation.
            int startSaldo = yearStartSaldo.Plus;
            if (startSaldo < 0)
                startSaldo = int.MaxValue;

            // Saldo is carry-over plus worked time minus work obligation. ComparativeSaldo uses
            // the comparative plus and obligation, and both receive the same overtime and
            // stimulation deductions.
            saldo.Saldo = plusForCalculations + userDataForMonth.periodSum - userDataForMonth.periodWorkobligation;
            saldo.ComparativeSaldo = comparativePlusForCalculations + userDataForMonth.periodSum - userDataForMonth.PeriodComparativeWorkObligation;
            saldo.Overtime = 0;
            saldo.Stimulation = 0;
            switch (TASettings.SaldoCalculationMode)
            {
                // nadcasy sa rataju az ked je saldo vacsie ako su nadcasy 
                case UserSaldo.SaldoCalculationType.OVERTIME_STIMULATION_PLUS:
                    // Example: Saldo 1000, ceiling 600, year Overtime 300, Stimulation 500.
                    // Overtime = min(400, 300) = 300 leaves 700; stimulation = min(100, 500) = 100
                    // leaves 600; the clamp then does nothing.
                    if (saldo.Saldo > startSaldo && yearStartSaldo.Overtime > 0)
                        saldo.Overtime = Math.Min(saldo.Saldo - startSaldo, yearStartSaldo.Overtime);

                    saldoOvertime = saldo.isHandOvertime ? saldo.HandOvertime : saldo.Overtime;
                    saldo.Saldo -= saldoOvertime;
                    saldo.ComparativeSaldo -= saldoOvertime;

                    if (saldo.Saldo > startSaldo && yearStartSaldo.Stimulation > 0)
                        saldo.Stimulation = Math.Min(saldo.Saldo - startSaldo, yearStartSaldo.Stimulation);

                    saldoStimulation = saldo.isHandStimulation ? saldo.HandStimulation : saldo.Stimulation;
                    saldo.Saldo -= saldoStimulation;
                    saldo.ComparativeSaldo -= saldoStimulation;

                    // The clamp applies only when the year-start Plus is positive. With Plus 0,
                    // surplus above zero still becomes overtime and stimulation, but what remains
                    // is not clamped. ComparativeSaldo is never clamped.
                    if (saldo.Saldo > startSaldo && yearStartSaldo.Plus > 0)
                        saldo.Saldo = startSaldo;
                    break;
                // prvy sa rata pricitavok
                case UserSaldo.SaldoCalculationType.STIMULATION_OVERTIME_PLUS:
                    // Same steps as the previous mode, but stimulation is taken from the surplus
                    // before overtime.
                    if (saldo.Saldo > startSaldo && yearStartSaldo.Stimulation > 0)
                        saldo.Stimulation = Math.Min(saldo.Saldo - startSaldo, yearStartSaldo.Stimulation);

                    saldoStimulation = saldo.isHandStimulation ? saldo.HandStimulation : saldo.Stimulation;
                    saldo.Saldo -= saldoStimulation;
                    saldo.ComparativeSaldo -= saldoStimulation;

                    if (saldo.Saldo > startSaldo && yearStartSaldo.Overtime > 0)
                        saldo.Overtime = Math.Min(saldo.Saldo - startSaldo, yearStartSaldo.Overtime);

                    saldoOvertime = saldo.isHandOvertime ? saldo.HandOvertime : saldo.Overtime;
                    saldo.Saldo -= saldoOvertime;
                    saldo.ComparativeSaldo -= saldoOvertime;

                    if (saldo.Saldo > startSaldo && yearStartSaldo.Plus > 0)
                        saldo.Saldo = startSaldo;
                    break;
                // Pokial je saldo vacsie ako 0 tak sa nadcas a pricitavok rata ak je hodnota moensia tak sa nepocita
                case UserSaldo.SaldoCalculationType.ONLY_POSITIVE:
                default:
                    // Here the threshold is zero rather than the year-start Plus, stimulation goes
                    // first, and the remaining saldo is not clamped.
                    if (saldo.Saldo > 0 && yearStartSaldo.Stimulation > 0)
                        saldo.Stimulation = Math.Min(saldo.Saldo, yearStartSaldo.Stimulation);

                    saldoStimulation = saldo.isHandStimulation ? saldo.HandStimulation : saldo.Stimulation;
                    saldo.Saldo -= saldoStimulation;
                    saldo.ComparativeSaldo -= saldoStimulation;

                    if (saldo.Saldo > 0 && yearStartSaldo.Overtime > 0)
                        saldo.Overtime = Math.Min(saldo.Saldo, yearStartSaldo.Overtime);

                    saldoOvertime = saldo.isHandOvertime ? saldo.HandOvertime : saldo.Overtime;
                    saldo.Saldo -= saldoOvertime;
                    saldo.ComparativeSaldo -= saldoOvertime;
                    break;
            }

            saldo.Leave = userDataForMonth.PeriodLeave;
            saldo.OldLeave = userDataForMonth.PeriodOldLeave;
            saldo.DirectOvertime = userDataForMonth.DirectOvertime;
            saldo.LastCalc = now;
            // The saldo is saved before the day saldos are recomputed and before the statistic
            // rows are rebuilt.
            UserSaldoRepository.Update(saldo);

            RecomputeDaySaldos(user, navigator, monthStart, monthEnd, plusForCalculations, comparativePlusForCalculations);

            log.LogMessage(Message.TASAldoSetPrepSaldoData, $"SetNewSaldo user:{user.LastAndFirstName} saldo:{DateTimeUtils.FormatTime(saldo.Saldo)}", "", "SetNewSaldo", null, 8);

            var fundStatistics = StatisticsRepository.GetStatistics(StatHoursType.FUND);
            var fundStatisticsIds = fundStatistics.Select(fs => fs.Id).ToList();
            var tmpStatIds = userDataForMonth.StatisticSums.Select(s => s.StatisticId).ToList();
            // Every FUND statistic missing from this month's sums gets a zero placeholder. This
            // gives each fund a monthly row carrying its balance forward, and it keeps the rows
            // from being deleted below. The placeholders are removed from the list again at the
            // end.
            List<int> FundStatToAdd = fundStatisticsIds.Where(val => !tmpStatIds.Contains(val)).ToList();
            foreach (var addFundId in FundStatToAdd)
            {
                var statToAdd = fundStatistics.FirstOrDefault(s => s.Id == addFundId);

                var tmp = new UserStatisticSum();
                tmp.StatisticId = addFundId;
                tmp.StatSum = 0;
                tmp.StatCount = 0;
                tmp.Name = statToAdd?.Name ?? string.Empty;
                tmp.Description = statToAdd?.Description ?? string.Empty;
                userDataForMonth.StatisticSums.Add(tmp);
            }

            string whereStatistic = "";
            List<DbMapParameter> parametersStatistic = new List<DbMapParameter>();
            // The Aggregate joins below run only on this non-empty branch.
            if (fundStatisticsIds.Count > 0)
            {
                // Non-fund rows are read for this month only. Fund rows are read for the whole
                // year plus the previous year from prevMonth on, which supplies the history that
                // carry-over and expiry look back into.
                whereStatistic = " WHERE Deleted = :deleted AND UserId = :userId ";
                whereStatistic += " AND (";
                whereStatistic += "        (";
                // Fund ids are formatted with the invariant culture and joined as "1, 2, 3"
                // straight into the IN lists. All other values go through named parameters.
                whereStatistic += "          StatId NOT IN (" + fundStatisticsIds.Select(i => i.ToString(System.Globalization.CultureInfo.InvariantCulture)).Aggregate((s1, s2) => s1 + ", " + s2) + ")";
                whereStatistic += "          AND Year = :year AND Month = :month";
                whereStatistic += "        )";
                whereStatistic += "      OR";
                whereStatistic += "        (";
                whereStatistic += "          StatId IN (" + fundStatisticsIds.Select(i => i.ToString(System.Globalization.CultureInfo.InvariantCulture)).Aggregate((s1, s2) => s1 + ", " + s2) + ")";
                whereStatistic += "          AND";
                whereStatistic += "          (";
                whereStatistic += "            Year = :year";
                whereStatistic += "            OR";
                whereStatistic += "            (Year = :prevYear AND Month >= :prevMonth)";
                whereStatistic += "          )";
                whereStatistic += "        )";
                whereStatistic += "     )";
                parametersStatistic.Add(new DbMapParameter() { Name = "deleted", ParamType = System.Data.DbType.Boolean, Value = false });
                parametersStatistic.Add(new DbMapParameter() { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId });
                parametersStatistic.Add(new DbMapParameter() { Name = "year", ParamType = System.Data.DbType.Int32, Value = year });
                parametersStatistic.Add(new DbMapParameter() { Name = "month", ParamType = System.Data.DbType.Int32, Value = month });
                parametersStatistic.Add(new DbMapParameter() { Name = "prevYear", ParamType = System.Data.DbType.Int32, Value = year - 1 });
                // For January prevMonth is 0, so every month of the previous year matches. For
                // March, the previous year is read from February.
                parametersStatistic.Add(new DbMapParameter() { Name = "prevMonth", ParamType = System.Data.DbType.Int32, Value = month - 1 });

                // Hours booked on a use-fund statistic are subtracted from the fund named by
                // UseHoursFundId, and their count is added to it. When that id is a FUND
                // statistic, the placeholders added above make sure its entry is in the list.
                var useFundStats = StatisticsRepository.GetStatisticIds(StatHoursType.USEFUND);
                var useFund = userDataForMonth.StatisticSums.Where(uss => useFundStats.Contains(uss.StatisticId)).ToList();
                foreach (var uss in useFund)
                {
                    var idFunda = uss.Statistic.UseHoursFundId;
                    userDataForMonth.StatisticSums.FirstOrDefault(ss => ss.StatisticId == idFunda).StatSum -= uss.StatSum;
                    userDataForMonth.StatisticSums.FirstOrDefault(ss => ss.StatisticId == idFunda).StatCount += uss.StatCount;
                }

            }
            else
            {
                whereStatistic = " WHERE Deleted = :deleted AND UserId = :userId ";
                whereStatistic += " AND Year = :year AND Month = :month";
                parametersStatistic.Add(new DbMapParameter() { Name = "deleted", ParamType = System.Data.DbType.Boolean, Value = false });
                parametersStatistic.Add(new DbMapParameter() { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId });
                parametersStatistic.Add(new DbMapParameter() { Name = "year", ParamType = System.Data.DbType.Int32, Value = year });
                parametersStatistic.Add(new DbMapParameter() { Name = "month", ParamType = System.Data.DbType.Int32, Value = month });
            }


            var allMonthStatisticSumsForUser = MonthlyStatisticSumMap.SelectAllWhere(whereStatistic, parametersStatistic);
            foreach (var userStatSum in userDataForMonth.StatisticSums)
            {
                // Only a row of this exact year and month is reused. Otherwise a new row is
                // created for it.
                var monthStatSum = allMonthStatisticSumsForUser.FirstOrDefault(msum => msum.StatId == userStatSum.StatisticId && msum.Year == year && msum.Month == month);
                if (monthStatSum == null)
                {
                    monthStatSum = new MonthlyStatisticSum
                    {
                        UserId = userId,
                        StatId = userStatSum.StatisticId,
                        Year = year,
                        Month = month,
                    };
                }

                monthStatSum.Count = userStatSum.StatCount;
                monthStatSum.FromHours = userStatSum.StatSum;

                int sum = 0;
                // FromPrevius is non-zero only for fund statistics. For all others it is 0.
                if (fundStatisticsIds.Contains(userStatSum.StatisticId))
                {
                    var fund = fundStatistics.FirstOrDefault(s => s.Id == userStatSum.StatisticId);
                    DateTime checkingMonth = new DateTime(year, month, 1);

                    // For year 1 the lookback is skipped, since stepping back from January of year
                    // 1 leaves the DateTime range. In every other year the lookback starts at the
                    // previous month.
                    if (year > 1)
                    {
                        checkingMonth = checkingMonth.AddMonths(-1);
                    }

                    // A non-expiring fund simply carries the previous month's saved MonthSum, or 0
                    // when that row is absent.
                    if (!fund.isFundExpirable)
                    {
                        int previuosFundValue = allMonthStatisticSumsForUser.FirstOrDefault(f => f.StatId == userStatSum.StatisticId
                            && f.Year == checkingMonth.Year
                            && f.Month == checkingMonth.Month)
                            ?.MonthSum ?? 0;
                        sum = previuosFundValue;
                    }
                    else
                    {
                        //start of expiration = checking
                        DateTime dateOfFundWouldBeExpired = checkingMonth.AddMonths(-fund.MonthsUntilExpiration + 1);
                        //month before expiration start
                        DateTime monthBeforeChecking = dateOfFundWouldBeExpired.AddMonths(-1);

                        //fund value on the start of expiration check
                        int allFundValue = allMonthStatisticSumsForUser.FirstOrDefault(f => f.StatId == userStatSum.StatisticId
                                    && f.Year == monthBeforeChecking.Year
                                    && f.Month == monthBeforeChecking.Month)
                                    ?.MonthSum ?? 0; ;

                        //monthly zmeny
                        while (checkingMonth >= dateOfFundWouldBeExpired)
                        {
                            int fundValueToLoad = allMonthStatisticSumsForUser.FirstOrDefault(f => f.StatId == userStatSum.StatisticId
                                        && f.Year == checkingMonth.Year
                                        && f.Month == checkingMonth.Month)
                                        ?.FromHours ?? 0;

                            if (fundValueToLoad < 0 && allFundValue > 0)
                            {
                                allFundValue += fundValueToLoad;
                                if (allFundValue < 0)
                                {
                                    sum += allFundValue;
                                }
                            }
                            else
                            {
                                sum += fundValueToLoad;
                            }

                            //go to previous month
                            checkingMonth = checkingMonth.AddMonths(-1);
                        }
                    }
                }
                else
                {
                    sum = 0;
                }

                monthStatSum.FromPrevius = sum;

                // A manual previous value replaces the computed carry-over. Both forms add this
                // month's hours and the manual saldo transfer.
                if (monthStatSum.IsHandFromPrevious)
                {
                    monthStatSum.MonthSum = monthStatSum.HandFromPrevious + monthStatSum.FromHours + monthStatSum.HandFromSaldo;
                }
                else
                {
                    monthStatSum.MonthSum = monthStatSum.FromPrevius + monthStatSum.FromHours + monthStatSum.HandFromSaldo;
                }

                MonthlyStatisticSumRepository.Save(monthStatSum);
            }

            // Ids still include the fund placeholders here, so only this month's rows of
            // statistics that are no longer present are deleted.
            HashSet<int> newStatIds = new HashSet<int>(userDataForMonth.StatisticSums.Select(s => s.StatisticId));
            // Delete sums that are not present in the statistics anymore
            foreach (var monthSum in allMonthStatisticSumsForUser.Where(s => !newStatIds.Contains(s.StatId) && s.Year == year && s.Month == month))
                MonthlyStatisticSumRepository.Delete(monthSum);

            userDataForMonth.UserSaldoData = new List<UserSaldo>() { saldo };
            // Only placeholder entries are removed. Their ids came from funds absent from the
            // computed sums, so computed entries are kept.
            userDataForMonth.StatisticSums.RemoveAll(s => FundStatToAdd.Contains(s.StatisticId));
        }


        /// <summary>
        /// A per-user MonthlyPlus of 0 or more wins, and a negative value means it is not set. The
        /// global limit is used only when enabled, and false means no monthly limit applies.
        /// </summary>
        private static bool GetMonthlySaldoTransferLimit(UserSaldo yearStartSaldo, out int monthLimitResult)
        {
            if (yearStartSaldo.MonthlyPlus >= 0)
            {
                monthLimitResult = yearStartSaldo.MonthlyPlus;
                return true;
            }
            else if (TASettings.UseMonthlySaldoTransferLimit)
            {
                monthLimitResult = TASettings.MonthlySaldoTransferLimit;
                return true;
            }

            monthLimitResult = 0;
            return false;
        }

        /// <summary>
        /// Same precedence as the monthly limit, using the year-start Plus. That value also serves
        /// as the overtime ceiling in SetNewSaldo.
        /// </summary>
        private static bool GetPeriodSaldoTransferLimit(UserSaldo yearStartSaldo, out int periodLimitResult)
        {
            if (yearStartSaldo.Plus >= 0)
            {
                periodLimitResult = yearStartSaldo.Plus;
                return true;
            }
            else if (TASettings.UsePeriodSaldoTransferLimit)
            {
                periodLimitResult = TASettings.PeriodSaldoTransferLimit;
                return true;
            }

            periodLimitResult = 0;
            return false;
        }
    }
}
