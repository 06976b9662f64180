/*
 * Writes a per-user time-attendance summary file: one header row, then one semicolon-separated row
 * per user for the requested period, and returns the generated file name. Generate fixes the lunch
 * mode and the drive-route columns first, builds the header through prepareHeaderLine, then takes
 * each user's write lock while it gathers attendance data and statistic sums. The columns change
 * with the UserExportType, so the header and data branches have to stay aligned column for column.
 * The Largo type also reads up to five setting formulas through LoadLargoFormulas and, when
 * licensed, appends sick-leave groups built by InsertEbolLine and per-place drive totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fentevo.Application.Repositories;
using Fentevo.Application.Managers;
using Fentevo.Application.TA;
using Fentevo.FentevoLib.Utils;
using Fentevo.Utils;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.TA.DataTypes;
using Fentevo.FentevoLib.Translations;
using System.Linq.Expressions;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using static Fentevo.Domain.Timetable;
using Fentevo.DomainMapper;
using Fentevo.Application.Reports.TA;
using Fentevo.Application.Reports.Lunch;
using System.IO;
using Fentevo.eVem.DTO;

namespace Fentevo.Application.Exports.TA
{
    public class TAUsersExport
    {

        /// <summary>
        /// Read by both prepareHeaderLine and Generate to decide whether a second-lunch column
        /// exists and whether it is a count or a time. It stays LunchSheduled, which adds no column
        /// in either branch, unless the settings enable second-lunch counting.
        /// </summary>
        private Timetable.LunchCountModeType secondLunch = Timetable.LunchCountModeType.LunchSheduled;

        /// <summary>
        /// Fixes the number of five-column groups reserved per row, in both the header loop and the
        /// padding loop in Generate.
        /// </summary>
        private const int exportableEBolsCount = 10; //max broj eBol-ova koji se mogu exportovati za jednog radnika, za sad samo 10

        /// <summary>
        /// Formula name to expression text, filled only by LoadLargoFormulas and handed to the
        /// calculator when it is built in Generate.
        /// </summary>
        private Dictionary<string, string> statFormulasDict = null;
        private Dictionary<string, string> enabledCalcValues = null;
        /// <summary>
        /// Created once per Generate call after the formula dictionaries are filled, then reused
        /// for every user.
        /// </summary>
        private ReportStatFormulaCalculator formulaCalculator = null;

        /// <summary>
        /// Recreated for each user; passed by ref to the formula step, which runs only for the
        /// Largo type.
        /// </summary>
        private Dictionary<string, UserStatisticSum> currentUserReportStatSums = null;
        /// <summary>
        /// Per-user statistic sums keyed by statistic name; the statistic loop looks columns up
        /// here by stat.Name.
        /// </summary>
        private Dictionary<string, UserStatisticSum> dictUsersStatSums = null;

        private List<Place> driveRouteLocations;
        /// <summary>
        /// One entry per distinct place code of time-attendance places. The header and the data
        /// rows both enumerate these keys, so the drive columns line up only while the key set is
        /// not changed between the two.
        /// </summary>
        private Dictionary<string, UserDriveRouteSummary> driveRouteSummarys = null;

        public string Generate(Managers.Session callerSessionData, ExportFormat format, List<int> usersId, DateTime FromDate, DateTime ToDate, bool predictWorktime, string userLang, UserExportType userExportType)
        {
            // This must run before prepareHeaderLine, which reads secondLunch to pick the header's
            // second-lunch column.
            if (Repositories.TA.TASettings.CountSecondLunch)
            {
                this.secondLunch = Repositories.TA.TASettings.LunchCountMode;
            }

            List<Statistic> allStatistic = StatisticsRepository.GetAll();
            List<string> outputLines = new List<string>();

            this.statFormulasDict = new Dictionary<string, string>();
            this.enabledCalcValues = new Dictionary<string, string>();

            this.driveRouteLocations = PlacesRepository.All().Where(p=> p.isTimeAttendance && !string.IsNullOrEmpty(p.PlaceCode)).ToList();
            // Built before the header line because prepareHeaderLine enumerates these keys for the
            // drive columns. Places without a code are left out, so their routes never get a
            // column.
            this.driveRouteSummarys = PlacesRepository.All().Where(p => p.isTimeAttendance && !string.IsNullOrEmpty(p.PlaceCode)).Select(p => p.PlaceCode).Distinct().ToDictionary(k => k, e => new UserDriveRouteSummary());
            // The statistic columns appear in PrintPosition order, and the header and data loops
            // both walk this same sorted list.
            allStatistic = allStatistic.OrderBy(s => s.PrintPosition).ToList();
            outputLines.Add(prepareHeaderLine(allStatistic, userLang, userExportType));
            // In these two types time values go through FormatTime; in every other type they
            // become whole hours.
            bool timeFormatMinutes = (userExportType == UserExportType.BralelioMonthlyDataExport || userExportType == UserExportType.LargoSpecialUsersExport);
            // Ids of the statistics flagged isSickness, used later to keep only sick intervals
            // when grouping the Largo document rows.
            List<int> bolniskeStatIds = FentevoObjectCollection<Statistic>.GetAll().Where(s => s.isSickness).Select((s, index) => s.Id).ToList();
            if (userExportType == UserExportType.LargoSpecialUsersExport)
                LoadLargoFormulas();

            this.formulaCalculator = new ReportStatFormulaCalculator(this.statFormulasDict, this.enabledCalcValues, new List<string>());
            bool statClassicFlag = false;
            double totalHours = 0;
            int totalMinutes = 0;
            foreach (int userId in usersId)
            {
                User currUser = UsersRepository.GetUserIfSet(userId);
                if (currUser == null) continue;
                // Drive totals are accumulated per user, so each summary is reset here; without
                // this, one user's counts and distances would carry into the next row.
                foreach (string key in this.driveRouteSummarys.Keys.ToList()) this.driveRouteSummarys[key] = new UserDriveRouteSummary(); //resetuj suma za slucaj ako je na verzija sa formulama, da se ispravno ispise if currentperiod nema podatoci za formulata
                this.currentUserReportStatSums = new Dictionary<string, UserStatisticSum>();//  Statistic Sums za ovгој user - period
                List<IPotrdiloOZadrzanostiOdDela> eBolDocuments;
                UserAttendanceData uad;
                // The lock is held only while documents, attendance data and statistic sums are
                // gathered. The rest of the row is formatted from those results after the lock is
                // released.
                using (IDisposable userWriteLock = currUser.Locker.ObjectWriteLock())
                {
                    // Only documents with status Approved and one of the three listed processing
                    // statuses in the period are returned. They are used only in the Largo
                    // document section.
                    eBolDocuments = UserDocumentsRepository.GetDeserializedEBolDocumentsForUser(userId, FromDate, ToDate, new List<UserDocumentStatus> { UserDocumentStatus.Approved }, new List<UserDocumentProcessingStatus> { UserDocumentProcessingStatus.Accepted, UserDocumentProcessingStatus.Sent, UserDocumentProcessingStatus.SentSuccessful });

                    TAWorktimesNavigator worktimeNavigator = new TAWorktimesNavigator(currUser.Id, FromDate, ToDate);
                    // The same navigator feeds both this call and PrepareStatsDictionary, so both
                    // work over the same worktimes.
                    uad = TAUtils.GetUserAttendanceData(currUser, FromDate, ToDate, predictWorktime, worktimeNavigator);//db query
                    this.dictUsersStatSums = this.formulaCalculator.PrepareStatsDictionary(null, null, worktimeNavigator, uad, new LunchUserContainer());
                    if (userExportType == UserExportType.LargoSpecialUsersExport)
                        this.formulaCalculator.CalculateStatisticDictFormulas(ref this.dictUsersStatSums, null, false, ref this.currentUserReportStatSums);
                }

                // First() throws InvalidOperationException when the user has no saldo entry, which
                // ends the whole export.
                UserSaldo uSaldo = uad.UserSaldoData.First();
                string line = "";
                // Zaldatec layout: name, lunches, the optional second lunch, drives, then
                // obligation, sum, overtime and stimulation. Integer division truncates toward
                // zero, e.g. 150 min gives "2" and -150 min gives "-2".
                if (userExportType == UserExportType.ZaldatecUsersExport)
                {
                    line = line + currUser.LastAndFirstName + ";";
                    line = line + uad.LunchCount.ToString() + ";";
                    if (this.secondLunch == Timetable.LunchCountModeType.SecondLunchSheduled)
                    {
                        line = line + uad.Lunch2Count.ToString() + ";";
                    }
                    else if (this.secondLunch == Timetable.LunchCountModeType.LunchSheduledCalculateTime || this.secondLunch == Timetable.LunchCountModeType.BothCalculateTimeCountSheduled)
                    {
                        int lunch2min = uad.Lunch2Minutes;
                        line = line + (timeFormatMinutes ? DateTimeUtils.FormatTime(lunch2min) : (lunch2min / 60).ToString()) + ";"; 
                    }
                    line = line + uad.DriveCount.ToString() + ";";
                    line = line + (uad.periodWorkobligation / 60).ToString() + ";";
                    line = line + (uad.periodSum / 60).ToString() + ";";
                    line = line + ((uSaldo.isHandOvertime ? uSaldo.HandOvertime : uSaldo.Overtime) / 60).ToString() + ";";
                    line = line + ((uSaldo.isHandStimulation ? uSaldo.HandStimulation : uSaldo.Stimulation) / 60).ToString();
                }
                else
                {
                    string departmentName = DepartmentsRepository.GetName(currUser.DepartmentId);

                    // The empty field between DepartmentId and SubunitId sits under the header's
                    // "Subunit" column, which puts SubunitId under "Subunit code".
                    line = line + currUser.PersonalId + ";" + currUser.LastAndFirstName + ";" + currUser.ExternalId + ";" + departmentName + ";" + currUser.DepartmentId + ";;" + currUser.SubunitId + ";";
                    int value = uad.periodSum;
                    line = line + (timeFormatMinutes ? DateTimeUtils.FormatTime(value) : DateTimeUtils.ChangeMinutesToWholeHours(value).ToString()) + ";";
                    // A manually entered overtime replaces the computed one when isHandOvertime is
                    // set; stimulation below follows the same rule.
                    value = uSaldo.isHandOvertime ? uSaldo.HandOvertime : uSaldo.Overtime;
                    line = line + (timeFormatMinutes ? DateTimeUtils.FormatTime(value) : DateTimeUtils.ChangeMinutesToWholeHours(value).ToString()) + ";";
                    // Stimulation is left out for Brabevo and Largo. This must agree with the
                    // same condition in prepareHeaderLine.
                    if (userExportType != UserExportType.BrabevoUsersExport && userExportType != UserExportType.LargoSpecialUsersExport)
                    {
                        value = uSaldo.isHandStimulation ? uSaldo.HandStimulation : uSaldo.Stimulation;
                        line = line + (timeFormatMinutes ? DateTimeUtils.FormatTime(value) : DateTimeUtils.ChangeMinutesToWholeHours(value).ToString()) + ";";
                    }
                    value = uad.UserYearData.TotalSaldo;
                    line = line + (timeFormatMinutes ? DateTimeUtils.FormatTime(value) : DateTimeUtils.ChangeMinutesToWholeHours(value).ToString()) + ";";
                    value = uad.periodSaldo;
                    line = line + (timeFormatMinutes ? DateTimeUtils.FormatTime(value) : DateTimeUtils.ChangeMinutesToWholeHours(value).ToString()) + ";";
                    value = uad.periodPlus;
                    line = line + (timeFormatMinutes ? DateTimeUtils.FormatTime(value) : DateTimeUtils.ChangeMinutesToWholeHours(value).ToString()) + ";";
                    value = uad.periodWorkobligation;
                    line = line + (timeFormatMinutes ? DateTimeUtils.FormatTime(value) : DateTimeUtils.ChangeMinutesToWholeHours(value).ToString()) + ";";
                    int periodLeaveDays = 0;
                    // Chooses the value for the "Leave" column: TotalLeaveDays when the user's
                    // TAStartDate falls in the same year as ToDate, LeaveDays otherwise.
                    if (currUser.TAStartDate.Year == ToDate.Year) //ako period e odma od pocetok na godinata
                    {
                        periodLeaveDays = uad.UserYearData.TotalLeaveDays;
                    }
                    else
                    {
                        periodLeaveDays = uad.UserYearData.LeaveDays;
                    }
                    // Remaining leave is the yearly leave minus the used leave, e.g. 25 - 10 gives
                    // 15, whichever branch was taken above.
                    line = line + (uad.UserYearData.LeaveDays - uad.UserYearData.UsedLeaveDays).ToString() + ";";
                    line = line + periodLeaveDays.ToString() + ";";
                    line = line + (uad.UserYearData.OldLeaveDays - uad.UserYearData.UsedOldLeaveDays).ToString() + ";";
                    line = line + uad.UserYearData.OldLeaveDays.ToString() + ";";
                    line = line + (uad.UserYearData.PreviousLeaveDays - uad.UserYearData.UsedPreviousLeaveDays).ToString() + ";";
                    line = line + uad.UserYearData.PreviousLeaveDays.ToString() + ";";
                    line = line + uad.LunchCount.ToString() + ";";
                    if (this.secondLunch == Timetable.LunchCountModeType.SecondLunchSheduled)
                    {
                        line = line + uad.Lunch2Count.ToString() + ";";
                    }
                    else if (this.secondLunch == Timetable.LunchCountModeType.LunchSheduledCalculateTime || this.secondLunch == Timetable.LunchCountModeType.BothCalculateTimeCountSheduled)
                    {
                        value = uad.Lunch2Minutes;
                        // In hour mode the second-lunch minutes use plain integer division, e.g.
                        // 150 minutes gives "2", and not the whole-hours helper used by the other
                        // time columns.
                        line = line + (timeFormatMinutes ? DateTimeUtils.FormatTime(value) : (value / 60).ToString()) + ";";
                    }
                    line = line + uad.DriveCount.ToString() + ";";
                    // No trailing separator here; every statistic column below adds its own
                    // leading ";".
                    line = line + uad.DriveDaysCount.ToString();
                }

                foreach (Statistic stat in allStatistic)
                {
                    if (!stat.Export) continue;
                    // Month statistics get two columns: the sum for the current period and the
                    // value stored for the month and year of uad.DateTo. The header labels them
                    // "Month" and "Total" in that order.
                    if (stat.StatHoursCounter == StatHoursType.Month)
                    {
                        // DDV skips month statistics entirely, matching the header, which also
                        // writes no columns for them.
                        if (userExportType == UserExportType.DdvUserExport) continue;
                        // A statistic with no sum in the period counts as 0.
                        int currValue = uad.StatisticSums.FirstOrDefault(s => s.StatisticId == stat.Id)?.StatSum ?? 0;
                        int monthlyValue = Repositories.TA.MonthlyStatisticSumRepository.GetStatSumForUser(userId, stat.Id, uad.DateTo.Year, uad.DateTo.Month);
                        if (timeFormatMinutes)
                        {
                            line = line + ";" + DateTimeUtils.FormatTime(currValue);
                            line = line + ";" + DateTimeUtils.FormatTime(monthlyValue);
                        }
                        else
                        {
                            totalHours = ((double)currValue) / 60.0;
                            // Math.Round uses midpoint-to-even by default, so 90 minutes (1.5 h)
                            // gives 2 and 150 minutes (2.5 h) also gives 2.
                            totalHours = Math.Round(totalHours, 0);
                            line = line + ";" + totalHours.ToString();

                            totalHours = ((double)monthlyValue) / 60.0;
                            totalHours = Math.Round(totalHours, 0);
                            line = line + ";" + totalHours.ToString();
                        }
                    }
                    else
                    {
                        if (this.dictUsersStatSums.ContainsKey(stat.Name))
                        {
                            UserStatisticSum uss = dictUsersStatSums[stat.Name];
                            if (timeFormatMinutes)
                            {
                                line += ";" + DateTimeUtils.FormatTime(uss.StatSum);
                                // Largo adds a count column after each time column, matching the
                                // header's "[h]" and "[day]" pair.
                                if (userExportType == UserExportType.LargoSpecialUsersExport)
                                    line += ";" + uss.StatCount;
                            }
                            else
                            {
                                totalHours = (((double)uss.StatSum) / 60.0);
                                totalHours = Math.Round(totalHours, 0);
                                // Column count per type: Brabevo writes hours and count, Bralelio
                                // and Zaldatec write hours, DDV writes only the count.
                                if (userExportType == UserExportType.BrabevoUsersExport || userExportType == UserExportType.BrabevoMonthlyDataExport)
                                {
                                    line += ";" + totalHours.ToString();
                                    line += ";" + uss.StatCount.ToString();
                                }
                                else if (userExportType == UserExportType.BralelioUsersExport || userExportType == UserExportType.ZaldatecUsersExport)
                                {
                                    line += ";" + totalHours.ToString();
                                }
                                else if (userExportType == UserExportType.DdvUserExport)
                                {
                                    line += ";" + uss.StatCount;
                                }
                            }
                            statClassicFlag = true;
                        }
                        else
                        {
                            // The zero fill must match the found branch: "00:00" plus a 0 count
                            // for Largo, two zeros for Brabevo, otherwise one zero.
                            if (timeFormatMinutes)
                            {
                                line += ";00:00";
                                if (userExportType == UserExportType.LargoSpecialUsersExport)
                                {
                                    line += ";0";
                                }
                            }
                            else if (userExportType == UserExportType.BrabevoUsersExport || userExportType == UserExportType.BrabevoMonthlyDataExport)
                            {
                                line += ";0";
                                line += ";0";
                            }
                            else
                            {
                                line += ";0";
                            }
                        }
                    }
                }
                // Adds one five-column group per run of consecutive sick intervals with the same
                // statistic inside each approved document, in document start-date order.
                if (userExportType == UserExportType.LargoSpecialUsersExport && CodeksConfigManager.haveLicense(7, 13))
                {
                    int ebolExportedCnt = 0;
                    foreach (IPotrdiloOZadrzanostiOdDela eBol in eBolDocuments.OrderBy(eb=> eb.DateStart))
                    {
                        // Both bounds are inclusive and compare the interval's start date with the
                        // document's dates.
                        var workintervals = uad.WorkIntervals.Where(w => w.startDay.Date >= eBol.DateStart && w.startDay.Date <= eBol.DateEnd).ToList();
                        var workIntervalsSick = workintervals.Where(w=> bolniskeStatIds.Contains(w.StatId)).ToList();

                        DateTime current_Start = DateTime.MinValue;
                        DateTime current_End = DateTime.MinValue;
                        int current_StatId = 0;
                        int current_SumTime = 0;

                        // A run is kept open while the statistic stays the same and is flushed
                        // when it changes. For example, intervals of 480 min (stat A, day 1), 480
                        // min (A, day 2) and 240 min (B, day 3) give the group A day1–day2 960
                        // min, and after the loop the group B day3–day3 240 min.
                        foreach (Worktime wt in workIntervalsSick.OrderBy(wt => wt.startDay))
                        {
                            // The first interval opens the run and sets current_StatId, so it
                            // falls through to the else branch that adds its time.
                            if (current_Start == DateTime.MinValue)
                            {
                                current_Start = wt.startDay;
                                current_StatId = wt.StatId;
                                current_End = wt.startDay;
                            }
                            if (wt.StatId != current_StatId)
                            {
                                // A run whose summed HandTime is zero is dropped when the
                                // statistic changes; the run started next still begins with this
                                // interval's time.
                                if (current_SumTime > 0) 
                                {
                                    line += InsertEbolLine(eBol.StevilkaPotrdilaOZadrzanostiOdDela, current_Start, current_End, current_SumTime, current_StatId);
                                    ebolExportedCnt++;
                                    current_SumTime = 0;
                                }
                                current_StatId = wt.StatId;
                                current_Start = wt.startDay;
                                current_End = wt.startDay;
                                current_SumTime += wt.HandTime;
                            }
                            else
                            {
                                current_SumTime += wt.HandTime;
                                current_End = wt.startDay;
                            }
                        }
                        // The last run of each document is written even when its time sums to
                        // zero, because only current_Start is tested here.
                        if (current_Start > DateTime.MinValue)
                        {
                            line += InsertEbolLine(eBol.StevilkaPotrdilaOZadrzanostiOdDela, current_Start, current_End, current_SumTime, current_StatId);
                            ebolExportedCnt++;
                        }
                    }
                    // Pads with empty groups while fewer than ten have been written, keeping the
                    // columns aligned with the header's ten groups.
                    for (; ebolExportedCnt < exportableEBolsCount; ebolExportedCnt++) line += ";;;;;";
                }//end if licencna za ov exportable ebols parametar

                if (userExportType == UserExportType.LargoSpecialUsersExport && CodeksConfigManager.haveLicense(7, 14))
                {
                    // Routes are grouped by PlaceId, and their counts and distances are added to
                    // the summary for that place's code.
                    List<int> destIds = uad.UserDrivesSummary.Routes.Select(r => r.PlaceId).Distinct().ToList();
                    for (int ind = 0; ind < destIds.Count; ind++)
                    {
                        string placeCode = PlacesRepository.GetPlace(destIds[ind])?.PlaceCode;
                        // Routes whose place has no code, or whose code is not among the summary
                        // keys, are skipped and count toward none of the totals.
                        if (string.IsNullOrWhiteSpace(placeCode) || !driveRouteSummarys.ContainsKey(placeCode)) continue;
                        var itemsForDestId = uad.UserDrivesSummary.Routes.FindAll(x => x.PlaceId == destIds[ind])?.ToList();
                        if (itemsForDestId != null)
                        {
                            driveRouteSummarys[placeCode].Count += itemsForDestId.Sum(x => x.Count);
                            driveRouteSummarys[placeCode].Distance += itemsForDestId.Sum(x => x.Distance);
                        }
                    }

                    // Same key order as the header's STRM_ columns: one count and one two-decimal
                    // distance for each place code.
                    foreach (string key in this.driveRouteSummarys.Keys)
                        line += ";" + driveRouteSummarys[key].Count + " ;" + driveRouteSummarys[key].Distance.ToString("0.00");
                    line += ";" + uad.UserDrivesSummary.PublicTransportCost.ToString("0.00");
                    // The total is floored before formatting, so 123.78 km is written as "123.00".
                    // It adds up only the coded places, not routes skipped above.
                    line += ";" + Math.Floor(driveRouteSummarys.Values.Sum(x => x.Distance)).ToString("0.00");
                }//end if licencna za ov exportable drivesText parametar

                outputLines.Add(line);
            }//end foreach user

            // The millisecond timestamp keeps file names distinct between runs.
            string fileName = "StatisticsColumnsExport_" + DateTimeUtils.GetUTCTimeInMiliseconds().ToString();
            // Only the extension depends on the format; the same semicolon lines are written in
            // both cases, and any other format gets no extension.
            switch (format)
            {
                case ExportFormat.Csv: fileName += ".csv"; break;
                case ExportFormat.Excel: fileName += ".xml"; break;
            }

            // The file goes into the configured exports directory, resolved through the caller's
            // ReportCreator.
            string filePath = JDirectory.GetFullPath(callerSessionData.ReportCreator, CodeksConfigManager.GeneratedExportsDirectory, fileName);
            Encoding ansiCodePage = SettingsRepository.TAExportsCharSet;
            // Opened with append false, so an existing file at that path is overwritten, using the
            // character set from the export settings.
            StreamWriter sw = new StreamWriter(filePath, false, ansiCodePage);
            foreach (string line in outputLines)
                sw.WriteLine(line);
            sw.Close();
            string dwldPath = fileName;
            // Only the bare file name is returned, not the full path.
            return dwldPath;
        }//end generate method

        /// <summary>
        /// Builds the translated header row. Its columns have to match, in order and count, what
        /// Generate writes for the same export type, lunch mode, statistic list and license checks.
        /// </summary>
        private string prepareHeaderLine(List<Statistic> allStat, string userLang, UserExportType userExportType)
        {
            string lineEND = "";
            if (userExportType == UserExportType.LargoSpecialUsersExport)
            {
                // Largo marks its time columns with " [h]" because Generate writes those values
                // through FormatTime.
                lineEND = " [h]";
            }

            string line = "";
            if (userExportType == UserExportType.ZaldatecUsersExport)
            {
                line = TranslationManager.Translate("mm_users", "Users", userLang) + ";";
                line = line + TranslationManager.Translate("am_stat_lunchcount", "Lunch count", userLang) + ";";
                if (this.secondLunch == Timetable.LunchCountModeType.SecondLunchSheduled)
                {
                    line = line + TranslationManager.Translate("am_stat_lunch2count", "Lunch 2 count", userLang) + ";";
                }
                else if (this.secondLunch == Timetable.LunchCountModeType.LunchSheduledCalculateTime || this.secondLunch == Timetable.LunchCountModeType.BothCalculateTimeCountSheduled)
                {
                    line = line + TranslationManager.Translate("ta_second_lunch_in_hours", "Second lunch in hours", userLang) + ";";
                }
                line = line + TranslationManager.Translate("am_stat_drivecount", "Drive count", userLang) + ";";
                line = line + TranslationManager.Translate("sht_WorkObligation", "Work obligation", userLang) + ";";
                line = line + TranslationManager.Translate("ta_sum", "Sum", userLang) + ";";
                line = line + TranslationManager.Translate("stat_overtime", "Overtime", userLang) + ";";
                line = line + TranslationManager.Translate("stat_stimulation", "Stimulation", userLang);
            }
            else
            {
                line = TranslationManager.Translate("mm_personal_ID", "Personal Id", userLang) + ";";
                line = line + TranslationManager.Translate("mm_users", "Users", userLang) + ";";
                line = line + TranslationManager.Translate("takit_externalid", "External ID", userLang) + ";";
                line = line + TranslationManager.Translate("mm_department", "Department", userLang) + ";";
                line = line + TranslationManager.Translate("mm_department_code", "Department code", userLang) + ";";
                line = line + TranslationManager.Translate("mm_subunit", "Subunit", userLang) + ";";
                line = line + TranslationManager.Translate("mm_subunit_code", "Subunit code", userLang) + ";";
                line = line + TranslationManager.Translate("ta_sum", "Sum", userLang) + lineEND + ";";
                line = line + TranslationManager.Translate("stat_overtime", "Overtime", userLang) + lineEND + ";";
                // The same condition as the data branch, so Brabevo and Largo rows have no
                // stimulation value and no stimulation header.
                if (userExportType != UserExportType.BrabevoUsersExport && userExportType != UserExportType.LargoSpecialUsersExport)
                {
                    line = line + TranslationManager.Translate("stat_stimulation", "Stimulation", userLang) + lineEND + ";";
                }
                line = line + TranslationManager.Translate("ta_saldo", "Balance", userLang) + lineEND + ";";
                line = line + TranslationManager.Translate("am_stat_periodSaldo", "Period saldo", userLang) + lineEND + ";";
                line = line + TranslationManager.Translate("ta_transfer", "Transfer", userLang) + lineEND + ";";
                line = line + TranslationManager.Translate("sht_WorkObligation", "Work obligation", userLang) + lineEND + ";";
                line = line + TranslationManager.Translate("mm_remaining_leave", "Remaining leave", userLang) + ";";
                line = line + TranslationManager.Translate("mm_leave", "Leave", userLang) + ";";
                line = line + TranslationManager.Translate("mm_remaining_old_leave", "Remaining old leave", userLang) + ";";
                line = line + TranslationManager.Translate("mm_old_leave", "Old leave", userLang) + ";";
                line = line + TranslationManager.Translate("mm_remaining_previous_leave", "Remaining previous leave", userLang) + ";";
                line = line + TranslationManager.Translate("mm_previous_leave", "Previous leave", userLang) + ";";
                line = line + TranslationManager.Translate("am_stat_lunchcount", "Lunch count", userLang) + ";";
                if (this.secondLunch == Timetable.LunchCountModeType.SecondLunchSheduled)
                {
                    line = line + TranslationManager.Translate("am_stat_lunch2count", "Lunch 2 count", userLang) + ";";
                }
                else if (this.secondLunch == Timetable.LunchCountModeType.LunchSheduledCalculateTime || this.secondLunch == Timetable.LunchCountModeType.BothCalculateTimeCountSheduled)
                {
                    // Only the time variant of the second-lunch column gets the unit suffix; the
                    // count variant does not.
                    line = line + TranslationManager.Translate("ta_second_lunch_in_hours", "Second lunch in hours", userLang) + lineEND + ";";
                }
                line = line + TranslationManager.Translate("am_stat_drivecount", "Drive count", userLang) + ";";
                // No trailing ";" here, since each statistic header below starts with its own
                // separator.
                line = line + TranslationManager.Translate("am_stat_drivedayscount", "Drive days count", userLang);
            }

            foreach (Statistic stat in allStat)
            {
                if (!stat.Export) continue;
                if (stat.StatHoursCounter == StatHoursType.Month)
                {
                    // Largo month statistics use only the name, without description, and still
                    // produce the two columns Generate writes.
                    if (userExportType == UserExportType.LargoSpecialUsersExport)
                    {
                        line = line + ";" + stat.Name + " " + TranslationManager.Translate("csm_h", "[h]", userLang) + " - " + TranslationManager.Translate("blk_month", "Month", userLang);
                        line = line + ";" + stat.Name + " " + TranslationManager.Translate("csm_h", "[h]", userLang) + " - " + TranslationManager.Translate("ta_total", "Total", userLang);
                        continue;
                    }

                    if (userExportType == UserExportType.DdvUserExport) continue;

                    line = line + ";" + stat.Name + " " + stat.Description + " " + TranslationManager.Translate("csm_h", "[h]", userLang) + " - " + TranslationManager.Translate("blk_month", "Month", userLang);
                    line = line + ";" + stat.Name + " " + stat.Description + " " + TranslationManager.Translate("csm_h", "[h]", userLang) + " - " + TranslationManager.Translate("ta_total", "Total", userLang);
                }
                else
                {
                    // Brabevo gets an hours column and a day column for each statistic, matching
                    // the hours and StatCount pair in the data rows.
                    if (userExportType == UserExportType.BrabevoUsersExport || userExportType == UserExportType.BrabevoMonthlyDataExport)
                    {
                        line = line + ";" + stat.Name + " " + stat.Description + " " + TranslationManager.Translate("csm_h", "[h]", userLang);
                        line = line + ";" + stat.Name + " " + stat.Description + " " + TranslationManager.Translate("csm_day", "[day]", userLang);
                        continue;
                    }
                    if (userExportType == UserExportType.BralelioUsersExport || userExportType == UserExportType.ZaldatecUsersExport || userExportType == UserExportType.BralelioMonthlyDataExport)
                    {
                        line = line + ";" + stat.Name + " " + stat.Description + " " + TranslationManager.Translate("csm_h", "[h]", userLang);
                    }
                    else if (userExportType == UserExportType.DdvUserExport)
                    {
                        line = line + ";" + stat.Name + " " + stat.Description + " " + TranslationManager.Translate("csm_day", "[day]", userLang);
                    }
                    else if (userExportType == UserExportType.LargoSpecialUsersExport) //largo
                    {
                        // The literal unit suffixes match Largo's FormatTime sum and count
                        // columns.
                        line = line + ";" + stat.Name + " [h]";
                        line = line + ";" + stat.Name + " [day]";
                    }
                }
            }
            if (userExportType == UserExportType.LargoSpecialUsersExport && CodeksConfigManager.haveLicense(7, 13))
            {
                // Ten groups in the order InsertEbolLine writes them: number, start date, end
                // date, time, and statistic name.
                for(int cnt = 1; cnt <= exportableEBolsCount; cnt++)
                    line += ";eBol" + cnt + " [id] ; eBol" + cnt + " [DateFrom] ; eBol" + cnt + " [DateTo] ; eBol" + cnt + " [h]; eBol" + cnt + " [type]";
            }//end if licencna za ov exportable parametar
            if (userExportType == UserExportType.LargoSpecialUsersExport && CodeksConfigManager.haveLicense(7, 14))
            {
                // Enumerates the same dictionary as the data rows, followed by the
                // public-transport cost and total-distance columns.
                foreach (string key in driveRouteSummarys.Keys)
                    line += ";STRM_" + key + "_CNT ;STRM_" + key + "_DST";
                line += " ;PT_COST"; //PublicTransportCost
                line += " ;DST_TOTAL"; //Total Distance
            }//end if licencna za ov exportable drivesText parametar

            return line;
        }

        /// <summary>
        /// Returns exactly five fields, each with a leading ";", so the caller can append it
        /// straight to the row. The type field holds the statistic's name followed by " [h]", and
        /// the time is written through FormatTime.
        /// </summary>
        private string InsertEbolLine(long eBolNumber, DateTime startDay, DateTime endDay, int SumTime, int statisticId)
        {
            Statistic st = StatisticsRepository.GetById(statisticId);
            string line = "";
            line = line + ";" + eBolNumber.ToString();
            line = line + ";" + startDay.ToString("yyyy-MM-dd");
            line = line + ";" + endDay.ToString("yyyy-MM-dd");
            line = line + ";" + DateTimeUtils.FormatTime(SumTime);
            line = line + ";" + st.Name + " [h]";
            return line;
        }

        /// <summary>
        /// Reads the settings LargoStatFormula0 to LargoStatFormula4. A value is kept only if it
        /// starts with "Formula_" and has at least one character before its first "=", e.g.
        /// "Formula_X=A+B" becomes key "X" with expression "A+B".
        /// </summary>
        private void LoadLargoFormulas()
        {
            for (int i = 0; i < 5; i++)
            {
                string sLargoText = SettingsRepository.GetValue("LargoStatFormula" + i.ToString(), "").Trim();
                if (string.IsNullOrWhiteSpace(sLargoText)) continue;
                if (!sLargoText.StartsWith("Formula_")) continue;
                // Eight characters is the length of the "Formula_" prefix checked above.
                sLargoText = sLargoText.Substring(8); // ostrani Formula_ text od pocetok
                var c = sLargoText.IndexOf("=");
                // c < 1 rejects both a missing "=" (-1) and an empty name (0).
                if (c < 1) continue;
                string reportStatName = sLargoText.Substring(0, c);
                sLargoText = sLargoText.Substring(c + 1);
                // Dictionary.Add throws on a repeated name, so two settings defining the same
                // formula name stop the export.
                statFormulasDict.Add(reportStatName, sLargoText);
            }
            // Every value listed by the calculator is enabled, keyed by its own name.
            foreach (string val in ReportStatFormulaCalculator.calculatedValues)
            {
                enabledCalcValues.Add(val, val);
            }
        }
    }
}
