/*
 * Produces a tab-separated absence export for a period by joining each user's day-by-day absence
 * statistics into continuous runs. After the license and access checks, each user with an export
 * ID is walked day by day over a window widened by ten days on each side. Flagged absence sums are
 * recalculated, linked to a matching eBol document and grouped by statistic and date. The grouped
 * days are then joined into ZendeniaAbsence runs that bridge weekends and holidays; the runs are
 * clipped to the period, sorted and written one line each.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DomainMapper;
using Fentevo.eVem;
using Fentevo.eVem.DTO;
using static Fentevo.eVem.Sifranti;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.Domain;

namespace Fentevo.Application.Exports.TA
{
    public class ZendeniaExportAbsence
    {
        public ZendeniaExportAbsence() { }

        public string Generate(
            Session callerSessionData, 
            List<int> userIds, 
            DateTime dateFrom, 
            DateTime dateTo,
            bool predictWorktime)
        {
            // Returns null and writes no file when either the license check or the caller's
            // reports-management view right for the integration menu fails.
            if (!CodeksConfigManager.haveLicense(7, 9))
                return null;
            if (callerSessionData.ACL == null || !callerSessionData.ACL.HasRight(AdminRight.ObjectTypeEnum.ReportsManagement, AdminRight.ActionsEnum.View, AdminRight.MenuActions.IntegrationSearchMenu.ToString()))
                return null;

            // The ten-day margins let runs that begin before dateFrom, or carry on past dateTo, be
            // recognised; statistics marked isZENDENIAContinue rely on this below.
            var dateFrom2 = dateFrom.AddDays(-10);
            var dateTo2 = dateTo.AddDays(10);

            // Absence prediction is turned on by either the caller's flag or the
            // taZENDENIAPredictAbsence setting.
            bool forceAbsencesPredict = predictWorktime || SettingsRepository.GetValue("taZENDENIAPredictAbsence", false);

            var fileIdentifier = TASettings.ZENDENIAFileIdentifier ?? String.Empty;
            var createdAt = DateTime.Now;

            var absences = new List<ZendeniaAbsence>();

            foreach (var userId in userIds)
            {
                var user = UsersRepository.GetUserIfSet(userId);
                if (String.IsNullOrWhiteSpace(user.ExportId))
                    continue;

                var organizationCode = user.ExportId ?? String.Empty;
                var lastname = user.Lastname ?? String.Empty;
                var firstname = user.Firstname ?? String.Empty;
                var taxId = user.ExternalId ?? String.Empty;

                var weekends = new List<DateTime>();
                // Keyed first by statistic id, then by date; each inner value is that day's sum
                // for the statistic.
                var absenceStats = new Dictionary<int, Dictionary<DateTime, UserStatisticSum>>();

                using (user.Locker.ObjectWriteLock())
                {
                    var navigator = new TAWorktimesNavigator(user.Id, dateFrom2, dateTo2, true, true);
                    for (var date = dateFrom2; date <= dateTo2; date = date.AddDays(1))
                    {
                        var workTimes = navigator.GetWorktimes(date);
                        // Days with no worktimes are skipped, so they are neither absence days nor
                        // weekend days, and a run that reaches such a day is ended below.
                        if (workTimes.Count == 0)
                            continue;

                        var attendanceData = TAUtils.ComputeWorkHours(navigator, date, date, forceAbsencesPredict);

                        // Check for weekends
                        if (attendanceData.StatisticSums.Any(ss => ss.StatisticId == TASettings.StatisticWeekend.Id || ss.StatisticId == TASettings.StatisticHoliday.Id))
                            weekends.Add(date);

                        // Days whose sums include the weekend or holiday statistic are recorded
                        // above so that runs can bridge them. Only statistics flagged
                        // isZENDENIAAbsent are processed further.
                        foreach (var uss in attendanceData.StatisticSums.Where(ss => ss.Statistic.isZENDENIAAbsent))
                        {
                            var mode = uss.Statistic.HourCountMode;
                            // Unless the statistic counts full-day hours in add or transfer mode,
                            // the day's amount is replaced by the leave-day hours at the place of
                            // the day's first worktime.
                            if (mode != StatHoursCountType.AddFullDaysHours && mode != StatHoursCountType.TransferFullDaysHours)
                                uss.StatSum = navigator.GetLeaveDayHours(workTimes[0].EventInPlaceId, date, null);

                            // Check for given EBolDocument and match it to Statistic
                            foreach (var doc in navigator.EBolDocuments.Where(d => d.IsValid(date)))
                            {
                                // The first document valid on this date whose reason maps to this
                                // statistic is attached; if no document matches, none is assigned
                                // here.
                                var reason = (RazlogiZadrzanosti)doc.RazlogZadrzanosti.SifraRazlogaZadrzanosti.sifra;
                                var reasonStatistic = EBolReasonStatisticsRepository.GetEBolReasonStatisticMapByReason(reason);
                                if (reasonStatistic.IsForStatistic(uss.StatisticId))
                                {
                                    uss.EBolDocument = doc;
                                    break;
                                }
                            }

                            Dictionary<DateTime, UserStatisticSum> statDays;
                            if (!absenceStats.TryGetValue(uss.StatisticId, out statDays))
                            {
                                statDays = new Dictionary<DateTime, UserStatisticSum>();
                                absenceStats[uss.StatisticId] = statDays;
                            }
                            // Dictionary.Add throws ArgumentException if the same statistic
                            // appears twice for one date.
                            statDays.Add(date, uss);
                        }
                    }
                }

                foreach (var statEntry in absenceStats)
                {
                    var statistic = StatisticsRepository.GetById(statEntry.Key);
                    string statCode = statistic.Name ?? String.Empty;

                    // Count hours differently depending on activated continuation
                    var start = dateFrom;
                    var end = dateTo;
                    // Continuing statistics scan the widened window so that a run already under
                    // way at dateFrom is found; all other statistics scan only the requested
                    // period.
                    if (statistic.isZENDENIAContinue)
                    {
                        start = dateFrom2;
                        end = dateTo2;
                    }

                    ZendeniaAbsence absence = null;
                    for (var day = start; day <= end; day = day.AddDays(1))
                    {
                        UserStatisticSum stat;
                        if (!statEntry.Value.TryGetValue(day, out stat))
                        {
                            // A day without this statistic ends the open run, unless it was
                            // recorded as a weekend or holiday day, in which case it is skipped
                            // without ending the run.
                            if (!weekends.Any(s => s == day))
                                absence = null;
                            continue;
                        }

                        // The first absence day after dateTo only closes the open run at dateTo
                        // and stops the scan. For non-continuing statistics, end equals dateTo, so
                        // this branch is not reached.
                        if (day > dateTo)
                        {
                            if (absence != null)
                                absence.AbsenceDateTo = dateTo;
                            break;
                        }

                        // StatSum is in minutes; for example, 450 gives 7.5 hours.
                        double hours = stat.StatSum / 60.0D;
                        // A new run starts when none is open or when the day's eBol document
                        // differs from the run's, so a change of document splits otherwise
                        // adjacent days. The first day's amount is truncated to whole hours unless
                        // isZENDENIAMinutes is set, so 7.5 becomes 7.
                        if (absence == null || absence.EBolDocument != stat.EBolDocument)
                        {
                            absence = new ZendeniaAbsence()
                            {
                                FileIdentifier = fileIdentifier,
                                OrganizationCode = organizationCode,
                                Lastname = lastname,
                                Firstname = firstname,
                                TaxIdentificationNumber = taxId,
                                AbsenceCode = statCode,
                                AbsenceDateFrom = day,
                                AbsenceDateTo = day,
                                AbsenceAmount = statistic.isZENDENIAMinutes ? hours : Math.Truncate(hours),
                                ChangedAt = createdAt,
                                EBolDocument = stat.EBolDocument,
                            };

                            absences.Add(absence);
                        }
                        else if (day >= dateFrom)
                        {
                            // Days before dateFrom that extend a run change nothing. On the first
                            // day inside the period, a run that began earlier is moved to start at
                            // dateFrom, marked as continuing and its amount restarted, so only
                            // in-period hours count. For example, with 8-hour days with no gaps
                            // from the 26th of the previous month to the 3rd, the run becomes the
                            // 1st to the 3rd with an amount of 24.
                            if (absence.AbsenceDateFrom < dateFrom)
                            {
                                absence.AbsenceDateFrom = dateFrom;
                                absence.AbsenceContinue = true;
                                absence.AbsenceAmount = 0.0D;
                            }
                            absence.AbsenceDateTo = day;
                            // Hours added here are not truncated, even when the run's first day
                            // was.
                            absence.AbsenceAmount += hours;
                        }
                    }
                }
            }

            // The file name uses only dateFrom's year and month, and the writer overwrites any
            // existing file.
            var fileName = "IzvozOdsotnostiZendenia_" + dateFrom.ToString("yyyy") + dateFrom.ToString("MM") + ".txt";
            var filePath = JDirectory.GetFullPath(callerSessionData.ReportCreator, CodeksConfigManager.GeneratedExportsDirectory, fileName);
            using (TextWriter exportFile = new StreamWriter(filePath, false, SettingsRepository.TAExportsCharSet))
            {
                // Runs lying wholly outside the period, such as ones that ended before dateFrom,
                // are dropped before writing.
                var filteredAbsences = absences.Where(s => s.AbsenceDateFrom <= dateTo && s.AbsenceDateTo >= dateFrom);
                foreach ( var line in filteredAbsences.OrderBy(o => o.OrganizationCode)
                    .ThenBy(o => o.Lastname)
                    .ThenBy(o => o.Firstname)
                    .ThenBy(o => o.TaxIdentificationNumber)
                    .ThenBy(o => o.AbsenceDateFrom)
                    .ThenBy(o => o.AbsenceDateTo)
                    .ThenBy(o => o.AbsenceCode)
                    .ThenBy(o => o.AbsenceAmount)
                    .ThenBy(o => o.AbsenceContinue) )
                    exportFile.WriteLine(line.ToString());
            }

            return fileName;
        }
    }

    public class ZendeniaAbsence
    {
        public string FileIdentifier;
        public string OrganizationCode;
        public string Lastname;
        public string Firstname;
        public string TaxIdentificationNumber;
        public string AbsenceCode;
        public DateTime AbsenceDateFrom;
        public DateTime AbsenceDateTo;
        public double AbsenceAmount;
        public bool AbsenceContinue;
        public DateTime ChangedAt;
        public IPotrdiloOZadrzanostiOdDela EBolDocument;

        public override string ToString()
        {
            // Amounts use a comma as the decimal separator and at least three integer digits, so
            // 7.5 becomes "007,50".
            var ni = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "." };
            // Each text field passes through Truncate with its own limit, and AbsenceContinue is
            // written as "D" or "N".
            var dataFields = new[]
            {
                FileIdentifier.Truncate(10),
                OrganizationCode.Truncate(30),
                Lastname.Truncate(35),
                Firstname.Truncate(35),
                TaxIdentificationNumber.Truncate(8),
                AbsenceCode.Truncate(3),
                AbsenceDateFrom.ToString("dd.MM.yyyy"),
                AbsenceDateTo.ToString("dd.MM.yyyy"),
                AbsenceAmount.ToString("000.00", ni),
                AbsenceContinue ? "D" : "N",
                ChangedAt.ToString("dd.MM.yyyy HH:mm:ss")
            };

            var line = string.Join("\t", dataFields);
            if (EBolDocument == null)
                return line;

            // With an eBol document the line gains the certificate number, and with a related
            // person five more fields follow.
            line = line + "\t" + EBolDocument.StevilkaPotrdilaOZadrzanostiOdDela.ToString();
            if (EBolDocument.PovezanaOseba == null)
                return line;

            // The related person's code must be a defined DruzinskiClani value and must be present
            // in the Sifranti list; otherwise ArgumentOutOfRangeException is thrown from inside
            // the writing loop and Generate fails.
            var familyMemberCode = (Fentevo.eVem.DruzinskiClani)EBolDocument.PovezanaOseba.SifraVrstePovezaneOsebe.sifra;
            if (!Enum.IsDefined(typeof(Fentevo.eVem.DruzinskiClani), familyMemberCode))
                throw new ArgumentOutOfRangeException("DruzinskiClani", familyMemberCode, "Value is not defined.");
            var familyMember = Fentevo.eVem.Sifranti.DruzinskiClani.Find(c => c.Sifra == familyMemberCode);
            if (familyMember == null)
                throw new ArgumentOutOfRangeException("DruzinskiClan", familyMemberCode, "Failed to find defined value.");

            var familyFields = new[]
            {
                familyMember.Id.ToString(),
                familyMember.Naziv.Truncate(200),
                EBolDocument.PovezanaOseba.ImeOsebe.Priimek.Truncate(4000),
                EBolDocument.PovezanaOseba.ImeOsebe.Ime.Truncate(4000),
                EBolDocument.PovezanaOseba.DatumRojstva.ToString("dd.MM.yyyy")
            };

            line = line + "\t" + string.Join("\t", familyFields);
            return line;
        }
    }
}
