/*
 * Produces a tab-separated overtime export from stored monthly statistic sums. After the license
 * and access checks, each user with an export ID is visited month by month across the range. Each
 * monthly sum whose statistic is flagged isZENDENIAOvertime becomes one ZendeniaOvertime record
 * carrying the loop's month date. The records are sorted and written one line each.
 */
using Fentevo.Application.TA;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.ExtentionMethods;
using System.Globalization;

namespace Fentevo.Application.Exports.TA
{
    public class ZendeniaExportOvertime
    {
        public ZendeniaExportOvertime() { }

        public string Generate(
            Session callerSessionData, 
            List<int> userIds, 
            DateTime dateFrom, 
            DateTime dateTo)
        {
            // These checks match the absence export; failing either one returns null and writes no
            // file.
            if (!CodeksConfigManager.haveLicense(7, 9))
                return null;
            if (callerSessionData.ACL == null || !callerSessionData.ACL.HasRight(AdminRight.ObjectTypeEnum.ReportsManagement, AdminRight.ActionsEnum.View, AdminRight.MenuActions.IntegrationSearchMenu.ToString()))
                return null;

            var fileIdentifier = TASettings.ZENDENIAFileIdentifier ?? String.Empty;
            var createdAt = DateTime.Now;

            var overtimes = new List<ZendeniaOvertime>();

            foreach (var userId in userIds)
            {
                var user = UsersRepository.GetUserIfSet(userId);
                if (String.IsNullOrWhiteSpace(user.ExportId))
                    continue;

                var organizationCode = user.ExportId ?? String.Empty;
                var lastname = user.Lastname ?? String.Empty;
                var firstname = user.Firstname ?? String.Empty;
                var taxId = user.ExternalId ?? String.Empty;

                // Starting from a month's last day, each step adds a day, then a month, then
                // subtracts a day. From 31 January that gives 1 February, then 1 March, then the
                // last day of February. The repository lookup uses only the year and month of that
                // date.
                var periodMonthlyFrom = dateFrom.GetLastDayOfMonth();
                var periodMonthlyTo = dateTo.GetLastDayOfMonth();
                for (var date = periodMonthlyFrom; date <= periodMonthlyTo; date = date.AddDays(1).AddMonths(1).AddDays(-1))
                {
                    var monthlyStats = MonthlyStatisticSumRepository.GetMonthlyStatisticSumsForUser( userId, date.Year, date.Month);
                    foreach (var monthlyStat in monthlyStats)
                    {
                        var stat = StatisticsRepository.GetById(monthlyStat.StatId);
                        // Sums whose statistic is not found, or is not flagged for overtime, are
                        // skipped.
                        if (stat == null || !stat.isZENDENIAOvertime)
                            continue;

                        // MonthSum is in minutes, so 150 gives 2.5. That value is kept when
                        // isZENDENIAMinutes is set and truncated to 2 otherwise.
                        var overtimeAmount = monthlyStat.MonthSum / 60.0D;
                        var overtime = new ZendeniaOvertime()
                        {
                            FileIdentifier = fileIdentifier,
                            OrganizationCode = organizationCode,
                            Lastname = lastname,
                            Firstname = firstname,
                            TaxIdentificationNumber = taxId,
                            OvertimeCode = stat.Name ?? String.Empty,
                            OvertimeDate = date,
                            OvertimeAmount = stat.isZENDENIAMinutes ? overtimeAmount : Math.Truncate(overtimeAmount),
                            ChangedAt = createdAt
                        };
                        overtimes.Add(overtime);
                    }
                }
            }

            // The file name depends only on dateFrom's year and month, and the writer overwrites
            // an existing file.
            var fileName = "IzvozNadurZendenia_" + dateFrom.ToString("yyyy") + dateFrom.ToString("MM") + ".txt";
            var filePath = JDirectory.GetFullPath(callerSessionData.ReportCreator, CodeksConfigManager.GeneratedExportsDirectory, fileName);
            using (TextWriter exportFile = new StreamWriter(filePath, false, SettingsRepository.TAExportsCharSet))
            {
                // Sorting on the person fields first keeps each employee's lines together, then
                // orders them by month, code and amount.
                foreach (var overtime in overtimes.OrderBy(o => o.OrganizationCode)
                    .ThenBy(o => o.Lastname)
                    .ThenBy(o => o.Firstname)
                    .ThenBy(o => o.TaxIdentificationNumber)
                    .ThenBy(o => o.OvertimeDate)
                    .ThenBy(o => o.OvertimeCode)
                    .ThenBy(o => o.OvertimeAmount))
                    exportFile.WriteLine(overtime.ToString());
            }

            return fileName;
        }
    }

    public class ZendeniaOvertime
    {
        public string FileIdentifier;
        public string OrganizationCode;
        public string Lastname;
        public string Firstname;
        public string TaxIdentificationNumber;
        public string OvertimeCode;
        public DateTime OvertimeDate;
        public double OvertimeAmount;
        public DateTime ChangedAt;

        public override string ToString()
        {
            // Amounts are written with at least three integer digits and a comma decimal, so 2.5
            // becomes "002,50".
            var ni = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "."};
            // The layout matches the absence line, except that OvertimeCode is truncated at four
            // characters and there is a single date and no continuation flag.
            var dataFields = new[]
            {
                FileIdentifier.Truncate(10),
                OrganizationCode.Truncate(30),
                Lastname.Truncate(35),
                Firstname.Truncate(35),
                TaxIdentificationNumber.Truncate(8),
                OvertimeCode.Truncate(4),
                OvertimeDate.ToString("dd.MM.yyyy"),
                OvertimeAmount.ToString("000.00", ni),
                ChangedAt.ToString("dd.MM.yyyy HH:mm:ss")
            };

            var line = string.Join("\t", dataFields);
            return line;
        }
    }
}
