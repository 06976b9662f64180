/*
 * Builds a GemBox spreadsheet period attendance report for a list of users, saves it in the
 * requested format, and returns the file name, or null on failure. GenerateReport sets up per-run
 * state and gathers every printable statistic that any user has, which decides the columns. It
 * then writes one header row, one block per user with statistic totals, counts and period sums, an
 * all-users sum block, and a legend. The user blocks add into shared state (the ref
 * UserAttendanceData, allUsersSums, dailySumTotals) that the sum block later reads, so the sum
 * must come after every user. The header step fills statPositions and headerRows before any user
 * block; only the total sums set statisticsEndCellName, which the final styling needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Reports.TA {
    /// <summary>
    /// Keeps per-run layout state in instance fields, so each instance is meant for one
    /// GenerateReport call: allUsersSums and statPositions use Add, and a second run would throw on
    /// duplicate keys.
    /// </summary>
    public class PeriodReportADV : ReportBase {

        /// <summary>
        /// Used as the log source name, as the translation fallback context and as the prefix of
        /// the exported file name.
        /// </summary>
        private const string reportName = "PeriodReport";
        private string reportHeaderTitle;
        /// <summary>
        /// Despite its name, this is used as a font-size multiplier. GemBox measures font size in
        /// twentieths of a point, so 8 * 20 = 160 gives an 8-point font.
        /// </summary>
        private const int defaultColWidth = 20;
        private IMessageLog log = MessageLogFactory.GetMessageLogger();
        private DateTime reportPeriodStart;
        private DateTime reportPeriodEnd;
        private bool isMonthReport;
        private bool showTwoTypesOfLunch;
        private bool showSecondLunchInMinutes;
        private bool showPersonalId;
        private PageOrientation pageOrientation;
        private FileFormat exportFormat;
        private bool isPDF;
        private bool addStyle;
        /// <summary>
        /// Row where the next user block starts; moved forward by headerRows + userDataRows after
        /// each block.
        /// </summary>
        private int currentWsRow = 0;
        private int currentWsColumn = 0;
        /// <summary>
        /// Set by AddUserHeaderToReport to the row just after the header (1 when the header starts
        /// at row 0), then added to every block's starting row.
        /// </summary>
        private int headerRows = 0;
        private int userDataCols = 9;
        /// <summary>
        /// Row budget per user block. GenerateReport raises it for month reports and fund rows, and
        /// it also decides how many users fit on a PDF page.
        /// </summary>
        private int userDataRows = 4;
        /// <summary>
        /// Users per PDF page before a page break is inserted; reduced in GenerateReport as blocks
        /// grow taller.
        /// </summary>
        private int maxUsersPerPage = 9;
        private int numberOfColumns = 16;
        /// <summary>
        /// Number of columns each label in the sum rows is merged across; its value then takes one
        /// more column, so every label/value pair is sumNameMerge + 1 wide.
        /// </summary>
        private int sumNameMerge = 1;
        private int userNameMerge = 1;
        private string statisticsStartCellName;
        private string statisticsEndCellName;
        /// <summary>
        /// Maps statistic id to its worksheet column. It is filled by the header step and read for
        /// each user and for the total row.
        /// </summary>
        private Dictionary<int, int> statPositions = new Dictionary<int, int>();
        /// <summary>
        /// Running totals across users, keyed "overtime", "stimulation" and "fund_&lt;statistic
        /// id&gt;". MonthSumData adds to them per user and reads them for the total row.
        /// </summary>
        private Dictionary<string, int> allUsersSums = new Dictionary<string, int>();
        private Dictionary<(int settingId, int year), TADailySum> dailySumTotals = new Dictionary<(int settingId, int year), TADailySum>(); // ključ = (DailySumSettingId, Year)
        /// <summary>
        /// Statistics flagged for printing, in print order. When any exist, every month block gets
        /// an extra "Hour funds total" row.
        /// </summary>
        private List<Statistic> fundStatisticsToPrint;

        public PeriodReportADV(ReportCreatorInfo creatorInfo)
            : base(creatorInfo) {
            // The personal ID column is shown only when the NoPersonalIdOnReport setting reads
            // false.
            showPersonalId = !SettingsRepository.GetValue("NoPersonalIdOnReport", true);
        }

        /// <summary>
        /// Returns the exported file name, or null when any step throws; the error is logged
        /// instead of rethrown. The start and stop dates are stored before anything else because
        /// all the writing methods read reportPeriodStart and reportPeriodEnd.
        /// </summary>
        public string GenerateReport(List<User> users, DateTime start, DateTime stop,
            FileFormat OutputFormat) {
            Log(Message.Report_GenerateStarted, reportName, "Generate start");

            string ExportFileName = string.Empty;
            exportFormat = OutputFormat;
            reportPeriodStart = start;
            reportPeriodEnd = stop;
            // A month report adds the saldo, lunch, transfer, overtime, stimulation and daily-sum
            // cells to each block; shorter periods show only the basic sums.
            isMonthReport = DateTimeUtils.IsMonth(reportPeriodStart, reportPeriodEnd);

            showTwoTypesOfLunch = TimetablesRepository.ShowTwoTypesOfLunch();
            showSecondLunchInMinutes = TimetablesRepository.ShowSecondLunchInMinutes();
            reportHeaderTitle = TranslationManager.Translate("ta_period_report", reportName, reportLang);
            pageOrientation = PageOrientation.Lanscape;

            try {
                fundStatisticsToPrint = StatisticsRepository
                    .GetStatistics(StatHoursType.All)
                    .Where(s => s.Print == 1)
                    .OrderBy(s => s.PrintPosition)
                    .ToList();

                // Seeds one zero total per fund statistic, because MonthSumData later adds to
                // these keys with += and would throw on a missing key.
                foreach (Statistic s in fundStatisticsToPrint) {
                    allUsersSums.Add("fund_" + s.Id.ToString(), 0);
                }

                // Example: a month report with at least one fund statistic raises userDataRows
                // from 4 to 6.
                if (isMonthReport) {
                    userDataRows ++ ;
                    if (fundStatisticsToPrint.Count > 0) userDataRows++;
                }

                users = users.Where(u => u.IsTimeAttendance).ToList();

                DateTime now = DateTime.Now;

                // Clamps only the local stop to today for the header. reportPeriodEnd keeps the
                // requested end date.
                if (stop > now.Date) stop = now.Date;

                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                isPDF = exportFormat.Equals(FileFormat.pdf);
                // HTML output skips all cell styling, merging-related sizing and the column-width
                // pass below.
                addStyle = !(exportFormat == FileFormat.html);

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate(
                    "ta_period_report", "Period report", reportLang);

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                if (pageOrientation == PageOrientation.Lanscape)
                    workSheet.PrintOptions.Portrait = false;

                CreateHeader(start, stop);
                CreateFooter();

                // These keys are added after the fund keys and before any user block, because
                // MonthSumData updates them for every user.
                allUsersSums.Add("overtime", 0);
                allUsersSums.Add("stimulation", 0);

                // Each user's attendance is computed here once only to gather the column set.
                // AddUserDataToReport computes it again when writing.
                var AllStatistics = getAllStatisticForReport(users, start, reportPeriodEnd, false);

                // Empty accumulator passed by ref into every user block and then written as the
                // all-users sum. Its lists must be non-null because the sum step enumerates them.
                UserAttendanceData totalSumTAData = new UserAttendanceData();
                totalSumTAData.TimeCutSums = new List<UserTimeCutSum>();
                totalSumTAData.UserSaldoData = new List<UserSaldo>();
                totalSumTAData.UserYearData = new UserYearData();
                totalSumTAData.StatisticSums = new List<UserStatisticSum>();

                if (addStyle) {
                    #region Setting special width for bigger number of statistics in report
                    // More than 19 statistic columns allow 10 users per page. Example: with 20
                    // statistics and userDataRows 6, maxUsersPerPage goes 10 → 7 → 6 → 5; with 9
                    // statistics it goes 9 → 6 → 5 → 4.
                    if (AllStatistics.Count > 19) {
                        maxUsersPerPage = 10;
                        if (AllStatistics.Count > 27) {
                            sumNameMerge = 3;
                            userNameMerge = 5;
                        } else {
                            sumNameMerge = 2;
                            userNameMerge = 3;
                        }
                    }
                    userNameMerge = 3;
                    if (userDataRows > 3) {
                        maxUsersPerPage -= 3;
                        if (userDataRows > 4) {
                            maxUsersPerPage--;
                            if (userDataRows > 5) {
                                maxUsersPerPage--;
                            }
                        }
                    }
                    #endregion
                }

                // Widens the table to fit every statistic column, but never below the starting 16.
                // Example: 20 statistics + personal ID + userNameMerge 3 = 24 columns.
                int addPersonalIdToNumberOfColumns = showPersonalId ? 1 : 0;
                if (AllStatistics.Count + addPersonalIdToNumberOfColumns + userNameMerge > numberOfColumns)
                    numberOfColumns = AllStatistics.Count + addPersonalIdToNumberOfColumns + userNameMerge;

                // One zero entry per report statistic. Only statistics listed here are summed
                // across users in AddUserDataToReport.
                foreach (Statistic s in AllStatistics) {
                    UserStatisticSum ss = new UserStatisticSum();
                    ss.StatisticId = s.Id;
                    ss.Name = s.Name;
                    ss.StatCount = 0;
                    ss.StatSum = 0;
                    totalSumTAData.StatisticSums.Add(ss);
                }

                // Sum of counted days over all users, passed by ref and shown in the total row.
                int total = 0;
                int visibleUsersCounter = 0;

                // Must run before the user loop, because it fills statPositions and sets
                // headerRows, which every block depends on.
                AddUserHeaderToReport(currentWsRow, 0, AllStatistics);

                foreach (User u in users) {
                    if (u.IsTimeAttendance) {
                        // Holds the user's write lock while that user's attendance is computed and
                        // written.
                        using (u.Locker.ObjectWriteLock()) {
                            AddUserDataToReport(u, currentWsRow, currentWsColumn, now, AllStatistics, ref totalSumTAData, ref total);
                            currentWsRow += headerRows + userDataRows;
                            visibleUsersCounter++;
                            // In PDF output, after every maxUsersPerPage users a 1 mm filler row
                            // and a page break start a new page, and the counter restarts.
                            if (isPDF && visibleUsersCounter == maxUsersPerPage) {
                                workSheet.Rows[currentWsRow].SetHeight(1, LengthUnit.Millimeter);
                                AddPageBreak(currentWsRow + 1);
                                visibleUsersCounter = 0;
                            }
                        }
                    }
                }

                // Za sve korsnike
                AddSumToReport(currentWsRow, currentWsColumn, AllStatistics, totalSumTAData, total);
                currentWsRow += headerRows + userDataRows;

                // The sum block takes one user slot; when only one slot was left on the page, the
                // legend is pushed to a new page.
                if (isPDF && visibleUsersCounter == maxUsersPerPage - 1) {
                    workSheet.Rows[currentWsRow].SetHeight(1, LengthUnit.Millimeter);
                    AddPageBreak(currentWsRow + 1);
                    visibleUsersCounter = 0;
                }

                // The legend starts on the row after the sum block.
                AddLegend(AllStatistics, currentWsRow);

                if (addStyle) {
                    // Spreads the printable width over the columns. Example: a 10.5-inch usable
                    // width is 756 pt, minus the 50 pt fixed for column 0 gives 706 pt, and with
                    // 16 columns that is 706 / 14 ≈ 50.4 pt per column.
                    double totalWorkSheetPageWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Point);
                    totalWorkSheetPageWidth -= 50;
                    totalWorkSheetPageWidth /= (numberOfColumns - 2);

                    for (int col = 0; col < numberOfColumns; col++) {
                        // AutoFit runs first, but SetWidth then overrides every column, so the
                        // fixed widths win.
                        workSheet.Columns[col].AutoFit();
                        if (col == 0) {
                            workSheet.Columns[col].SetWidth(50, LengthUnit.Point);
                        } else {
                            workSheet.Columns[col].SetWidth(totalWorkSheetPageWidth, LengthUnit.Point);
                        }
                    }

                    // Scales the print to one page wide, so wide tables shrink instead of spilling
                    // onto extra pages.
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;

                    // statisticsStartCellName and statisticsEndCellName span the header's first
                    // cell to the last cell of the total rows. Wide tables shrink the text;
                    // narrower ones wrap it.
                    if (numberOfColumns > 22) {
                        workSheet.Cells.GetSubrange(statisticsStartCellName, statisticsEndCellName).Style.ShrinkToFit = true;
                    }
                    else {
                        workSheet.Cells.GetSubrange(statisticsStartCellName, statisticsEndCellName).Style.WrapText = true;
                    }

                }

                // Produces a name such as PeriodReport_<year>_<month>_<UTC milliseconds>.<format>.
                // The month is not zero-padded, and the timestamp keeps names distinct between
                // runs.
                ExportFileName = string.Concat(reportName, "_", now.Year.ToString(), "_", now.Month.ToString(), "_",
                    DateTimeUtils.GetUTCTimeInMiliseconds().ToString(), ".", OutputFormat.ToString());

                try {
                    // A save failure is caught separately so its log message says the save failed;
                    // it also returns null.
                    Save(ExportFileName, OutputFormat);
                    Log(Message.Report_GenerateStarted, reportName, "Generation successfully finished");
                } catch (Exception ex) {
                    Log(Message.Report_Error, reportName, "Error saving report: " + ex.Message, ex);
                    return null;
                }
            } catch (Exception ex) {
                Log(Message.Report_Error, reportName, ex.Message, ex);
                return null;
            }

            return ExportFileName;
        }

        #region Add data

        /// <summary>
        /// Writes one user's block starting at rowOffset + headerRows: a name cell, statistic sums
        /// and counts on two rows, then the MonthSumData rows. It adds the user's figures into uad
        /// and their counted days into total, so both refs hold running totals across calls.
        /// </summary>
        private void AddUserDataToReport(User userData, int rowOffset, int colOffset, DateTime now, List<Statistic> statList, ref UserAttendanceData uad, ref int total) {
            int i = rowOffset;
            TAWorktimesNavigator taNavigator = new TAWorktimesNavigator(userData.Id, reportPeriodStart, reportPeriodEnd, false, false, now);
            UserAttendanceData userAttendance = TAUtils.GetUserAttendanceData(userData, reportPeriodStart, reportPeriodEnd, false, taNavigator);

            //Add header
            i += headerRows;
            #region Days count data
            // Remembers the block's first row so the dark blue border can span the whole block at
            // the end.
            int workingDays = i;
            int day = 0;

            try {
                DateTime periodEndDate = reportPeriodEnd;
                if (reportPeriodEnd > now.Date) periodEndDate = now.Date;
                // Counts days from the period start to the earlier of the period end and today. A
                // day counts when its default statistic exists and is neither StrongAbsence300 nor
                // WorkObligationHoursAbsence2. Example: a 30-day period with 8 such absences and
                // 22 other days gives 22.
                for (DateTime dateToProcess = reportPeriodStart.Date; dateToProcess <= periodEndDate; dateToProcess = dateToProcess.AddDays(1)) {

                    Statistic stat = taNavigator.GetDefaultStatistic(0, dateToProcess);
                    if (stat != null && stat.Alias != StatAliasType.StrongAbsence300 && stat.Alias != StatAliasType.WorkObligationHoursAbsence2) {
                        day++;
                    }
                }
                total += day;
            } catch (Exception ex) {
                this.Log(Message.TA_CalculationError, reportName, ex.Message);
            }

            #endregion
            int col = colOffset;

            #region user master data

            string personalId = userData.PersonalId ?? string.Empty;
            string lastAndFirstName = userData.LastAndFirstName;
            string departmentName = DepartmentsRepository.GetName(userData.DepartmentId);

            // Name and department go into one cell on two lines; the merged range below has
            // WrapText set so the line break shows.
            string name = lastAndFirstName + "\n" + departmentName;

            if (addStyle) {
                CellRange cr;
                if (showPersonalId) {
                    // The personal ID cell spans the block's first two rows, and the name range
                    // starts one column to its right.
                    cr = workSheet.Cells.GetSubrangeRelative(i, col++, 1, 2);
                    cr.Merged = true;
                }
                
                cr = workSheet.Cells.GetSubrangeRelative(i, col, userNameMerge, 2);
                cr.Merged = true;
                cr.Style.WrapText = true;
                // For very wide tables, one long word in the name or department lowers the font by
                // 40 twentieths (2 points) once. The limit is 12 characters above 30 columns and
                // 14 above 25.
                foreach(string word in name.Split(' ')) {
                    if(numberOfColumns > 30) {
                        if(word.Length > 12) {
                            cr.Style.Font.Size -= 40;
                            break;
                        }
                    } else if (numberOfColumns > 25) {
                        if (word.Length > 14) {
                            cr.Style.Font.Size -= 40;
                            break;
                        }
                    } 
                }
            }


            // Resets col, because the styling pass above moved it past the personal ID column.
            col = colOffset;
            if (showPersonalId) {
                WriteData(personalId, i, col++);
            }

            WriteData(name, i, col);
            col += userNameMerge;
            
            if (addStyle) {
                workSheet.Cells[i, col - 1].Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(230, 230, 230));
                // 12 * 15 = 180 twentieths of a point, a 9-point font.
                workSheet.Cells[i, col - 1].Style.Font.Size = 12 * 15;
                workSheet.Cells[i, col - 1].Style.VerticalAlignment = VerticalAlignmentStyle.Top;
                workSheet.Cells[i, col - 2].Style.VerticalAlignment = VerticalAlignmentStyle.Top;
                // Draws a light bottom border under the count row, across the statistic area to
                // the right of the name.
                workSheet.Cells.GetSubrangeRelative(i + 1, col, numberOfColumns - 2, 1).Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(230, 230, 230),
                                        LineStyle.Thin);
            }
            #endregion

            #region Add statistic's one user row data 
            // Each statistic's time sum goes in the first row and its count directly below, in the
            // column the header gave it. Statistics this user lacks leave their cells empty.
            foreach (Statistic s in statList) {
                foreach (UserStatisticSum uss in userAttendance.StatisticSums.Where(st => st.StatisticId == s.Id)) {
                    if (addStyle) {
                        workSheet.Cells[i, statPositions[s.Id]].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                        workSheet.Cells[i, statPositions[s.Id]].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                        // Statistic sums use an 8-point font above 25 statistics and a 9-point
                        // font otherwise.
                        workSheet.Cells[i, statPositions[s.Id]].Style.Font.Size = (statList.Count > 25 ? 8 : 9) * defaultColWidth;
                        workSheet.Cells[i + 1, statPositions[s.Id]].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                        workSheet.Cells[i + 1, statPositions[s.Id]].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                        workSheet.Cells[i + 1, statPositions[s.Id]].Style.Font.Size = 12 * 15;
                    }
                    WriteData(DateTimeUtils.FormatTime(uss.StatSum), i, statPositions[s.Id]);
                    WriteData(uss.StatCount, i + 1, statPositions[s.Id]);
                }
            }
            #endregion

            // Moves past the sum and count rows to where MonthSumData starts.
            i++;
            i++;

            //Dodavanje podataka tog usera

            bool isFirstYear = userData.TAStartDate.Year == userAttendance.UserYearData.Year;

            // MonthSumData returns the last row it wrote, so i then marks the block's bottom for
            // the border below.
            i = MonthSumData(taNavigator, userAttendance, day, i, 0, isFirstYear);

            // Adds only statistics already in the accumulator, which are those that have report
            // columns.
            foreach (UserStatisticSum uss in uad.StatisticSums) {
                UserStatisticSum uuss = userAttendance.StatisticSums.Find(x => x.StatisticId == uss.StatisticId);
                if (uuss != null) {
                    uss.StatSum += uuss.StatSum;
                    uss.StatCount += uuss.StatCount;
                }
            }

            if (addStyle) {
                // The height i - workingDays + 1 covers the block from its first row through the
                // last row MonthSumData wrote.
                workSheet.Cells.GetSubrangeRelative(workingDays, 0, numberOfColumns, i - workingDays + 1).Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.DarkBlue), LineStyle.Thin);
            }
            // These sums feed the total row; overtime, stimulation, fund and daily-sum totals are
            // kept separately in allUsersSums and dailySumTotals.
            uad.periodSum += userAttendance.periodSum;
            uad.UserYearData.TotalSaldo += userAttendance.UserYearData.TotalSaldo;
            uad.UserYearData.ComparativeSaldo += userAttendance.UserYearData.ComparativeSaldo;
            uad.periodSaldo += userAttendance.periodSaldo;
            uad.PeriodComparativeSaldo += userAttendance.PeriodComparativeSaldo;
            uad.periodWorkobligation += userAttendance.periodWorkobligation;
            uad.PeriodComparativeWorkObligation += userAttendance.PeriodComparativeWorkObligation;
            uad.SplitTime += userAttendance.SplitTime;
            uad.LunchCount += userAttendance.LunchCount;
            uad.Lunch2Count += userAttendance.Lunch2Count;
            uad.Lunch2Minutes += userAttendance.Lunch2Minutes;
            uad.DriveCount += userAttendance.DriveCount;
            uad.periodPlus += userAttendance.periodPlus;
            uad.PeriodComparativePlus += userAttendance.PeriodComparativePlus;
            uad.periodOvertime += userAttendance.periodOvertime;
            uad.periodStimulation += userAttendance.periodStimulation;

        }

        // Ovo ima zadaču samo napraviti header reporta
        private void AddUserHeaderToReport(int rowOffset, int colOffset, List<Statistic> statistics) {
            //Add header
            int i = rowOffset;
            // Writes the single header row: the optional personal ID, the user label merged across
            // userNameMerge columns, then one column per statistic. Example: with the personal ID
            // shown and userNameMerge 3, the first statistic lands in column 4.
            int col = colOffset;
            if (showPersonalId) {
                WriteData(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang), i, col++);    //personal ID
            }

            WriteData(TranslationManager.Translate("mm_user", "User", reportLang), i, col,userNameMerge);    //Last name,firstname
            col += userNameMerge;

            //Add Stqstistics columns
            statisticsStartCellName = workSheet.Cells[i, colOffset].Name;
            foreach (Statistic s in statistics) {
                // Add throws on a duplicate id; getAllStatisticForReport returns distinct ids, so
                // each statistic gets one column.
                statPositions.Add(s.Id, col);
                WriteData(s.Name, i, col++);
            }
            if (addStyle) {
                SetTableHeaderStyle(workSheet.Rows[i], numberOfColumns + 1);
                // Sets the borders of header cells past the statistic columns, up to
                // numberOfColumns, to no line.
                for (int b = statistics.Count + 2 + userNameMerge; b < numberOfColumns; b++) {
                    workSheet.Cells[i, b].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromName(ColorName.Silver),
                                           LineStyle.None);
                }
                workSheet.Rows[i].Style.Font.Size = 8 * defaultColWidth;
                workSheet.Rows[i].Style.Font.Weight = 700;
            }

            //HEADER NAVIGATION
            i++;
            // With rowOffset 0 this is 1, the number of rows that user blocks must skip.
            headerRows = i;
        }

        /// <summary>
        /// Writes sum label/value pairs from row onward and returns the last row used. Each pair is
        /// sumNameMerge + 1 columns wide. With isTotalSum, values come from the totals gathered on
        /// earlier per-user calls and taNavigator is not read, which is why AddSumToReport can pass
        /// null. Per-user calls add to those totals, so every per-user call must come before the
        /// total call.
        /// </summary>
        private int MonthSumData(TAWorktimesNavigator taNavigator, UserAttendanceData userAttendance, int totalDays, int row, int defaultoffset, bool isFirstYear, bool isTotalSum = false) {
            if (addStyle) {
                workSheet.Rows[row].Style.Font.Size = 12 * 15;
                workSheet.Rows[row + 1].Style.Font.Size = 12 * 15;
            }

            // Gledamo saldo korisnika koji je prvi u listi user data-e

            int overtimes = 0;
            int stimulations = 0;
            int col = defaultoffset;

            // Cell name of the block's first sum cell.
            string ItemRangeName = workSheet.Cells[row, col].Name;

            // Takes overtime and stimulation from the first saldo entry, preferring the
            // hand-entered value when its flag is set. With no saldo entries both stay 0.
            if (userAttendance.UserSaldoData.Count > 0) {
                UserSaldo saldo = userAttendance.UserSaldoData.First();
                overtimes = saldo.isHandOvertime == true ? saldo.HandOvertime : saldo.Overtime;
                stimulations = saldo.isHandStimulation == true ? saldo.HandStimulation : saldo.Stimulation;
            }

            if (isTotalSum) {
                overtimes = allUsersSums["overtime"];
                stimulations = allUsersSums["stimulation"];
            } else {
                allUsersSums["overtime"] += overtimes;
                allUsersSums["stimulation"] += stimulations;
            }

            #region set Style
            if (addStyle) {
                workSheet.Rows[row].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                workSheet.Rows[row].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;

                workSheet.Rows[row + 1].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                workSheet.Rows[row + 1].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;

                col = 0;
                // Styles each pair: the label cell aligned right and wrapped, the value cell
                // aligned left and shrunk to fit. The third row is styled only when a fund row
                // will be written.
                for (; col < (numberOfColumns - 2); col += (sumNameMerge + 1)) {
                    workSheet.Cells[row, defaultoffset + col].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                    workSheet.Cells[row, defaultoffset + col + 1].Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
                    workSheet.Cells[row, defaultoffset + col].Style.WrapText = true;
                    workSheet.Cells[row, defaultoffset + col + 1].Style.ShrinkToFit = true;

                    workSheet.Cells[row + 1, defaultoffset + col].Style.WrapText = true;
                    workSheet.Cells[row + 1, defaultoffset + col + 1].Style.ShrinkToFit = true;

                    workSheet.Cells[row + 1, defaultoffset + col].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                    workSheet.Cells[row + 1, defaultoffset + col + 1].Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;

                    if (fundStatisticsToPrint.Count > 0) {
                        workSheet.Cells[row + 2, defaultoffset + col].Style.WrapText = true;
                        workSheet.Cells[row + 2, defaultoffset + col + 1].Style.ShrinkToFit = true;

                        workSheet.Cells[row + 2, defaultoffset + col].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                        workSheet.Cells[row + 2, defaultoffset + col + 1].Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
                    }

                }
                col = defaultoffset;
            }
            #endregion

            #region Write first column data for sums 
            // 1. suma, 2 suma
            WriteData(TranslationManager.Translate("ta_sum", "Sum", reportLang), row, col, sumNameMerge);
            col += sumNameMerge;
            WriteData(DateTimeUtils.FormatTime(userAttendance.periodSum).ToString(), row, col++);

            // Example with sumNameMerge 1 in a month report: Sum is in columns 0/1, Saldo 2/3,
            // Period saldo 4/5, two pairs are left empty, then Work obligation 10/11, Lunch 12/13
            // and Lunch 2 14/15.
            if (isMonthReport) {
                WriteData(TranslationManager.Translate("ta_saldo", "Saldo", reportLang), row, col, sumNameMerge);
                col += sumNameMerge;
                WriteData(DateTimeUtils.FormatTime(userAttendance.UserYearData.TotalSaldo).ToString(), row, col++);
            }

            WriteData(TranslationManager.Translate("am_stat_periodSaldo", "Period saldo", reportLang), row, col, sumNameMerge);
            col += sumNameMerge;
            WriteData(DateTimeUtils.FormatTime(userAttendance.periodSaldo).ToString(), row, col++);

            if (isMonthReport) {
                // Leaves two empty pair slots, so Work obligation lines up above the Split time
                // column on the next row.
                col += (sumNameMerge + 1);
                col += (sumNameMerge + 1);
            }

            WriteData(TranslationManager.Translate("sht_WorkObligation", "Work obligation", reportLang), row, col, sumNameMerge);
            col += sumNameMerge;
            WriteData(DateTimeUtils.FormatTime(userAttendance.periodWorkobligation).ToString(), row, col++);

            if (isMonthReport) {
                WriteData(TranslationManager.Translate("am_stat_lunchcount", "Lunch count", reportLang), row, col, sumNameMerge);
                col += sumNameMerge;
                WriteData(userAttendance.LunchCount.ToString(), row, col++);
                if (showTwoTypesOfLunch) {
                    WriteData(TranslationManager.Translate("am_stat_lunch2count", "Lunch 2 count", reportLang), row, col, sumNameMerge);
                    col += sumNameMerge;
                    WriteData(userAttendance.Lunch2Count.ToString(), row, col++);
                } else {
                    // Writes empty cells when only one lunch type is shown, keeping the same pair
                    // count on every row.
                    WriteData("", row, col, sumNameMerge);
                    col += sumNameMerge;
                    WriteData("", row, col++);
                }
                if(isTotalSum) {
                    workSheet.Rows[row].Style.Borders.SetBorders(MultipleBorders.Top, SpreadsheetColor.FromArgb(210, 210, 210), LineStyle.Thin);
                }   

                // Month reports put Days and the rest on a second row; shorter reports keep
                // everything on one row.
                row++;
                col = defaultoffset;

            }

            WriteData(TranslationManager.Translate("ta_days", "Days", reportLang), row, col, sumNameMerge);
            col += sumNameMerge;
            WriteData(totalDays, row, col++, isMonthReport ? 0 : col);

            if (isMonthReport) {
                WriteData(TranslationManager.Translate("ta_transfer", "Transfer", reportLang), row, col, sumNameMerge);
                col += sumNameMerge;
                WriteData(DateTimeUtils.FormatTime(userAttendance.periodPlus).ToString(), row, col++);

                WriteData(TranslationManager.Translate("stat_overtime", "Overtime", reportLang), row, col, sumNameMerge);
                col += sumNameMerge;
                WriteData(DateTimeUtils.FormatTime(overtimes).ToString(), row, col++);

                WriteData(TranslationManager.Translate("stat_stimulation", "Stimulation", reportLang), row, col, sumNameMerge);
                col += sumNameMerge;
                WriteData(DateTimeUtils.FormatTime(stimulations).ToString(), row, col++);

                // Leaves one empty pair slot, so Split time starts in the same column as Work
                // obligation above it.
                col += (sumNameMerge + 1);
                
                WriteData(TranslationManager.Translate("am_stat_splittime", "Split time", reportLang), row, col, sumNameMerge);
                col += sumNameMerge;
                WriteData(userAttendance.SplitTime.ToString(), row, col++);

                WriteData(TranslationManager.Translate("am_stat_drivecount", "Drive count", reportLang), row, col, sumNameMerge);
                col += sumNameMerge;
                WriteData(userAttendance.DriveCount.ToString(), row, col++);

                if (showSecondLunchInMinutes) {
                    WriteData(TranslationManager.Translate("ta_second_lunch_in_hours", "Second lunch in hours", reportLang), row, col, sumNameMerge);
                    col += sumNameMerge;
                    WriteData(DateTimeUtils.FormatTime(userAttendance.Lunch2Minutes).ToString(), row, col++);
                }

                #region Pisanje dnevnih suma

                string periodName;
                // Starting at the row width (8 pairs) forces the first daily-sum entry onto a new
                // row; after that, every 8 entries start another row.
                col = (sumNameMerge + 1) * 8;

                // The total row lists each (setting, year) total gathered from all users, labelled
                // with the period name for that setting and year.
                if (isTotalSum) {
                    foreach (var dsSum in dailySumTotals.Values) {
                        TADailySumSetting dsSetting = TADailySumRepository.GetSetting(dsSum.TADailySumSettingId);
                        if (dsSetting != null) {
                            if (col >= (sumNameMerge + 1) * 8) {
                                row++;
                                col = 0;
                            }

                            periodName = TADailySumRepository.GetPeriodName(dsSetting, dsSum.startDay.Year, reportPeriodStart, reportPeriodEnd, reportLang);

                            WriteData(periodName, row, col, sumNameMerge);
                            col += sumNameMerge;

                            WriteData(dsSum.Values, row, col++);
                        }
                    }
                } else {
                    // Per user, only vacation-type daily sums are shown, newest period first. Each
                    // period's state is also added into dailySumTotals under its setting id and
                    // start year.
                    foreach (TADailySumSetting dsSetting in taNavigator.DailySumSettings.Where(dss => dss.SumType == TADailySumType.VacationSum)) {
                        foreach (TADailySumPeriod period in taNavigator.GetDailySumPeriods(dsSetting.Id, reportPeriodStart, reportPeriodEnd).OrderByDescending(dsp => dsp.DateFrom).ThenByDescending(dsp => dsp.DateTo)) {

                            if (col >= (sumNameMerge + 1) * 8) {
                                row++;
                                col = 0;
                            }

                            periodName = TADailySumRepository.GetPeriodName(dsSetting, period.DateFrom.Year, reportPeriodStart, reportPeriodEnd, reportLang);

                            TADailySum userPeriod = taNavigator.GetDailySumPeriodState(period, reportPeriodStart, reportPeriodEnd);

                            TADailySum settingPeriodTotal;
                            // The first user with a given setting and year creates the total
                            // entry; later users add to it. The id and start day are overwritten
                            // each time with the same setting and the latest period's start.
                            if (!dailySumTotals.TryGetValue((dsSetting.Id, period.DateFrom.Year), out settingPeriodTotal)) {
                                settingPeriodTotal = new TADailySum();
                                dailySumTotals.Add((dsSetting.Id, period.DateFrom.Year), settingPeriodTotal);

                            }

                            settingPeriodTotal.TADailySumSettingId = dsSetting.Id;
                            settingPeriodTotal.startDay = period.DateFrom;

                            settingPeriodTotal.InitialCount += userPeriod.InitialCount;
                            settingPeriodTotal.InitialMinutes += userPeriod.InitialMinutes;

                            settingPeriodTotal.DayCount += userPeriod.DayCount;
                            settingPeriodTotal.DayMinutes += userPeriod.DayMinutes;

                            settingPeriodTotal.ClosingCount += userPeriod.ClosingCount;
                            settingPeriodTotal.ClosingMinutes += userPeriod.ClosingMinutes;

                            WriteData(periodName, row, col, sumNameMerge);
                            col += sumNameMerge;

                            WriteData(userPeriod.Values, row, col++);
                        }
                    }
                }




                // Adds one row: "Hour funds total:" merged across two columns, followed by each
                // fund's description and value, each merged across sumNameMerge columns.
                if(fundStatisticsToPrint.Count > 0) {
                    if (addStyle) {
                        workSheet.Rows[row - 1].Style.Font.Size = (numberOfColumns > 25 ? 7 : 8) * defaultColWidth;
                    }
                    row++;
                    col = 0;

                    WriteData(TranslationManager.Translate("ta_funds_total", "Hour funds total", reportLang) + ":", row, col, 2);
                    workSheet.Cells[row, col].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                    col += 2;

                    int statSum;
                    foreach (var fundStat in fundStatisticsToPrint) {
                        if (isTotalSum) {
                            statSum = allUsersSums["fund_" + fundStat.Id.ToString()];
                        } else {
                            // Per user, the fund value is that user's monthly sum for the month
                            // and year of their attendance DateTo. It is also added to the
                            // matching fund total for the sum row.
                            statSum = MonthlyStatisticSumRepository.GetStatSumForUser(userAttendance.UserId,
                                                                                      fundStat.Id,
                                                                                      userAttendance.DateTo.Year,
                                                                                      userAttendance.DateTo.Month);
                            allUsersSums["fund_" + fundStat.Id.ToString()] += statSum;
                        }

                        
                        WriteData(fundStat.Description , row, col, sumNameMerge);
                        col += sumNameMerge;
                        WriteData(DateTimeUtils.FormatTime(statSum), row, col, sumNameMerge);
                        col += sumNameMerge;
                    }
                    if (addStyle) {
                        // The border above the fund row is darker in the total block than in user
                        // blocks.
                        if (isTotalSum) {
                            workSheet.Rows[row].Style.Borders.SetBorders(MultipleBorders.Top, SpreadsheetColor.FromArgb(210, 210, 210), LineStyle.Thin);
                        } else {
                            workSheet.Rows[row].Style.Borders.SetBorders(MultipleBorders.Top, SpreadsheetColor.FromArgb(230, 230, 230), LineStyle.Thin);
                        }
                        
                        workSheet.Rows[row].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                    }
                }
                #endregion Pisanje dnevnih suma

            }

            #endregion
            // Only the total call records the table's bottom-right cell, so any styling that reads
            // statisticsEndCellName must run after AddSumToReport.
            if(isTotalSum) {
                statisticsEndCellName = workSheet.Cells[row, numberOfColumns - 1].Name;
            }

            if (addStyle) {
                // The 2 mm row after the block acts as a thin spacer before the next block.
                workSheet.Rows[row + 1].SetHeight(2, LengthUnit.Millimeter);
                workSheet.Rows[row - 1].Style.Font.Size = (numberOfColumns > 25 ? 7 : 8) * defaultColWidth;
                workSheet.Rows[row].Style.Font.Size = (numberOfColumns > 25 ? 7 : 8) * defaultColWidth;
            }


            return row;

        }
        #endregion

        /// <summary>
        /// Writes the all-users block: "Sum :" in column 1, the summed statistic times and counts
        /// under their header columns, then the total MonthSumData rows. The block's fill and
        /// borders need statisticsEndCellName, which that call sets.
        /// </summary>
        private void AddSumToReport(int row, int columnOffset, List<Statistic> statList, UserAttendanceData sumTAData, int totalDays) {
            int col = columnOffset;

            // Same offset as a user block, so the totals line up under the statistic columns.
            row += headerRows;
            string ctrlStartCellName = workSheet.Cells[row, col].Name;
            int ctrlRow = row;

            if (addStyle) {
                workSheet.Rows[row].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                workSheet.Rows[row].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;

                workSheet.Rows[row + 1].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                workSheet.Rows[row + 1].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;

                workSheet.Cells[row, 0].Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
                workSheet.Cells[row, 1].Style.HorizontalAlignment = HorizontalAlignmentStyle.General;
            }

            col++;
            WriteData(TranslationManager.Translate("ta_sum", "Sum", reportLang) + " : ", row, col++);

            #region Add statistic's user total sums
            foreach (Statistic s in statList) {
                foreach (UserStatisticSum uss in sumTAData.StatisticSums.Where(st => st.StatisticId == s.Id)) {
                    //Times in dd hh:mm string format
                    WriteData(DateTimeUtils.FormatTime(uss.StatSum), row, statPositions[s.Id]);
                    WriteData(uss.StatCount, row + 1, statPositions[s.Id]);
                }
            }

            // Skips the sum and count rows; MonthSumData starts below them.
            row++;
            row++;

            MonthSumData(null, sumTAData, totalDays, row, 0, false, true);
            if (addStyle) {
                // After the two increments, row - 2 is the Sum row again, so this font size
                // applies to that row only.
                workSheet.Cells.GetSubrange(ctrlStartCellName, workSheet.Cells[row - 2, numberOfColumns].Name).Style.Font.Size = (numberOfColumns > 25 ? 7 : 9) * defaultColWidth;
                // Gray fill and dark blue top and bottom borders run from the Sum row to the last
                // cell of the total rows.
                workSheet.Cells.GetSubrange(ctrlStartCellName, statisticsEndCellName).Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(230, 230, 230));
                workSheet.Cells.GetSubrange(ctrlStartCellName, statisticsEndCellName).Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.DarkBlue), LineStyle.Thin);
            }
            #endregion
        }

        /// <summary>
        /// Writes a "Legend" title, then four statistics per row, each as "[name] description",
        /// starting at column 2, or column 1 without the personal ID. Styled output adds a small
        /// icon when the file exists. The styled range ends one row below the last entry.
        /// </summary>
        private void AddLegend(List<Statistic> listStat, int row) {

            int c = 0;
            int col = 0;
            row++;
            int ctrlRow = row;

            string statisticStartCellName = workSheet.Cells[row, col].Name;

            WriteData(TranslationManager.Translate("ta_legend", "Legend", reportLang), row, col++, listStat.Count);

            foreach (Statistic s in listStat) {
                // Every fourth statistic starts a new row; c also counts statistics that were not
                // written.
                if (c % 4 == 0) {
                    col = 2;
                    if (!showPersonalId) col--;
                    row++;
                }
                if (addStyle) {
                    if (s.IconName != null) {

                        // In styled output, a statistic with no icon name writes no entry but
                        // still takes its place in the four-per-row count.
                        if (!string.IsNullOrEmpty(s.IconName)) {

                            string iconFile = JDirectory.SafePathCombine(CodeksConfigManager.StatisticsIconsDirectory, s.IconName);
                            if (File.Exists(iconFile)) {
                                var picture = workSheet.Pictures.Add(iconFile, workSheet.Cells[row, col].Name, 11, 11, LengthUnit.Pixel);
                                picture.Position.Top += 5;
                            }

                            // Example: 10 statistics with userNameMerge 3 gives max(9, 11) / 4 = 2
                            // merged columns per entry, and col then moves 3.
                            int mergeColumns = (Math.Max(listStat.Count - 1,14 - userNameMerge)) / 4;
                            WriteData("    [" + s.Name + "] " + s.Description, row, col, mergeColumns);

                            col += mergeColumns + 1;
                        }

                    }
                } else {
                    WriteData("[" + s.Name + "] " + s.Description, row, col++, 2);
                }
                c++;
            }

            // The increment inside the indexer moves row one below the last entry before taking
            // the range end, so the styled row height applies to that row.
            string statisticEndCellName = workSheet.Cells[row += 1, numberOfColumns].Name;

            if (addStyle) {
                CellStyle style = workSheet.Cells.GetSubrange(statisticStartCellName, statisticEndCellName).Style;
                style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(230, 230, 230));
                style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.DarkBlue), LineStyle.Thin);
                style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
                style.Font.Weight = 700;
                style.Font.Size = 8 * defaultColWidth;
                // Reassigns the adjusted style to the whole legend range so that every cell in it
                // gets the fill, borders and font.
                workSheet.Cells.GetSubrange(statisticStartCellName, statisticEndCellName).Style = style;
                workSheet.Rows[ctrlRow].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                workSheet.Rows[row].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                workSheet.Rows[row].Height += 80;
            }
        }

        /// <summary>
        /// Computes each user's attendance under their write lock only to collect the distinct
        /// statistic ids present. It then keeps the statistics marked Print == 1, ordered by
        /// PrintPosition. These become the report's columns; a statistic no user has gets no
        /// column.
        /// </summary>
        private List<Statistic> getAllStatisticForReport(List<User> users, DateTime start, DateTime stop, bool predictWorktime) {
            IEnumerable<int> uniqueStatisticIds = new List<int>();
            foreach (User u in users) {
                using (u.Locker.ObjectWriteLock()) {
                    UserAttendanceData userAttendanceData = TAUtils.GetUserAttendanceData(u, start, stop, predictWorktime);
                    // Union removes duplicates, so an id shared by many users appears once.
                    uniqueStatisticIds = uniqueStatisticIds.Union(userAttendanceData.StatisticSums.Select(ss => ss.StatisticId));
                }
            }

            List<Statistic> statisticWithColumn = new List<Statistic>();
            foreach (int statisticId in uniqueStatisticIds) {
                Statistic s = StatisticsRepository.GetById(statisticId);
                if (s != null && s.Print == 1) {
                    statisticWithColumn.Add(s);
                }
            }

            statisticWithColumn = statisticWithColumn.OrderBy(s=>s.PrintPosition).ToList();

            return statisticWithColumn;
        }
    }
}
