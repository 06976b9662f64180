/*
 * Builds a time-attendance report for a list of users over a date range, saves it as a spreadsheet
 * or PDF, and returns the generated file name. GenerateReport chooses the layout mode and then
 * calls AddUserDataToReport for each attendance user. That method writes a user header, period
 * sums and statistic grids through AddUserHeaderToReport, MonthSumData and MonthSumStats, and can
 * add one row per worktime record. All writers share a row cursor, a running page-height counter
 * and lists of special rows kept in fields, so each takes a start row and returns the next free
 * row. In PDF mode, row heights are applied only after every row has been written.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Reports.TA
{
    /// <summary>
    /// Report Full period report
    /// </summary>
    public class FullPeriodReport : ReportBase
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// Source name passed to every Log call made by this report.
        /// </summary>
        private const string reportName = "FullReport";
        /// <summary>
        /// Used only as the amount subtracted from a font size when parenthesised actual-work text
        /// is drawn smaller in PDF output.
        /// </summary>
        private const int defaultColWidth = 20;
        private Session sessionData;
        private DateTime reportPeriodStart;
        private DateTime reportPeriodEnd;
        private bool isMonthReport;
        private bool addPageBreakAfterUser;
        private FileFormat exportFormat;
        /// <summary>
        /// Next free worksheet row. GenerateReport moves it forward with the row returned by each
        /// user block, and AddUserStatisticsLegend starts writing from it.
        /// </summary>
        private int currentWsRow = 0;
        private int currentWsColumn = 0;
        /// <summary>
        /// Row indices collected while writing, whose heights are overridden at the end of a PDF
        /// run. Rows in delimiterRows get DELIMITER_ROW_HEIGHT, rows in delimiterRowsSmaller get
        /// DELIMITER_ROW_HEIGHT_THIN, and rows in legendRows are auto-fitted instead of taking the
        /// fixed row height.
        /// </summary>
        private List<int> delimiterRows = new List<int>();
        private List<int> delimiterRowsSmaller = new List<int>();
        private List<int> legendRows = new List<int>();
        /// <summary>
        /// Width weights for columns 0 to 9, each multiplied by one tenth of maxTableWidth. The
        /// array length (11) also serves as the right-edge column for borders, merges and the
        /// trailing 1 mm column in PDF. Example: with the default width 230, column 4 is 230 / 10 *
        /// 1.2 = 27.6 mm wide.
        /// </summary>
        private double[] columnPercentage = new double[] { 0.9, 0.9, 0.9, 0.8, 1.2, 0.9, 0.9, 0.9, 0.9, 0.9, 0.9 };
        private const int NUMBER_OF_COLUMNS = 10;
        /// <summary>
        /// Heights in points. Each written row adds ROW_HEIGHT to currentWsTableHeight, which is
        /// compared with maxTableHeight to decide where PDF pages break.
        /// </summary>
        private const int ROW_HEIGHT = 12;
        private const int DELIMITER_ROW_HEIGHT = 6;
        private const int DELIMITER_ROW_HEIGHT_THIN = 3;
        /// <summary>
        /// Table width in millimetres, used by CreateHeader. The 230 default applies to spreadsheet
        /// output; for PDF, GenerateReport replaces it from the page setup.
        /// </summary>
        private double maxTableWidth = 230;
        /// <summary>
        /// Usable page height in points, set only for PDF. It is compared with currentWsTableHeight
        /// to decide when to break the page and repeat the user header.
        /// </summary>
        private double maxTableHeight;
        private double currentWsTableHeight = 0;
        private bool showPersonalId = false;
        private bool showTwoTypesOfLunch;
        private bool showSecondLunchInMinutes;
        private bool isPDF = false;

        /// <summary>
        /// Number of columns each kind of cell spans. All stay 1 for spreadsheet output;
        /// GenerateReport widens them for PDF, where for example day and date share one 2-column
        /// cell and start and end each take 3 columns.
        /// </summary>
        private int headerMerge = 1;
        private int headerUserMerge = 1;
        private int headerDepartmentMerge = 1;
        private int headerRemarksMerge = 1;
        private int dataMergeDate = 1;
        private int dataMergeTime = 1;
        private int dataMergeStatistic = 1;

        /// <summary>
        /// Display options copied from the GenerateReport arguments, so every writer method can
        /// read them without passing them down.
        /// </summary>
        private bool showStatisticSums = false;
        private bool showTimecutSums = false;
        private bool showHourFundSums = false;
        private bool showLegend = false;
        private bool showActualWork = false;
        private bool showDays = false;
        private bool showUserData = false;
        private bool showPeriodSum = false;
        private string customFieldName;
        /// <summary>
        /// Pairs of statistic name and description, collected by MonthSumStats for the current user
        /// and printed by AddUserStatisticsLegend. MonthSumStats replaces the dictionary on every
        /// call, so the legend always describes the user just written.
        /// </summary>
        private Dictionary<string, string> userStatisticsLegend;
        /// <summary>
        /// Constructor of report generator
        /// </summary>
        /// <param name="creatorInfo">Additional information used for report headers and marks</param>
        public FullPeriodReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {

            // Lunch display settings and the optional custom field label are read once per
            // instance. An empty custom field name hides that header row.
            showTwoTypesOfLunch = TimetablesRepository.ShowTwoTypesOfLunch();
            showSecondLunchInMinutes = TimetablesRepository.ShowSecondLunchInMinutes();
            customFieldName = SettingsRepository.GetValue("UserCustomField1", string.Empty);
            // The setting has the opposite meaning and defaults to true, so the personal ID row
            // stays hidden unless NoPersonalIdOnReport is explicitly false.
            showPersonalId = !SettingsRepository.GetValue("NoPersonalIdOnReport", true);
        }
        /// <summary>
        /// Main reporting function
        /// </summary>
        /// <param name="callerSessionData">session data</param>
        /// <param name="users">List of users for report</param>
        /// <param name="start">Report start datetime</param>
        /// <param name="stop">Report stop datetime</param>
        /// <param name="showSubIntervals">Show worktime intervals for user</param>
        /// <param name="showTimeCuts">Show user's time cuts</param>
        /// <param name="showEventTimes">Show in and out timeevents occured</param>
        /// <param name="outputFormat">Report output format</param>
        public string GenerateReport(Session callerSessionData, List<User> users, DateTime start, DateTime stop, bool showUserData,
            bool showPeriodSum, bool showDays, bool showSubIntervals, bool showTimeCuts, bool showEventTimes, bool showStatisticSums, bool showTimecutSums, bool showHourFundSums, bool predictWorktime,
            bool showLegend, bool showActualWork, bool breakPageAfterUser, FileFormat outputFormat)
        {
            Log(Message.KIS, reportName, "Generate start", null);
            // Report-wide state lives in fields. This method sets them but does not reset the row
            // cursor, the height counter or the row lists, so those continue from any earlier call
            // on the same instance.
            sessionData = callerSessionData;
            exportFormat = outputFormat;

            // PDF layout widens the merge spans so one data row fills columns 0 to 11: date in
            // 0-1, start in 2-4, end in 5-7, total in 8 and statistic in 9-11. The fixed column
            // numbers used later for colouring and bolding assume this layout.
            if (exportFormat.Equals(FileFormat.PDF))
            {
                headerMerge = 2;
                headerUserMerge = 4;
                headerDepartmentMerge = 5;
                headerRemarksMerge = 5;
                dataMergeDate = 2;
                dataMergeTime = 3;
                dataMergeStatistic = 3;
                isPDF = true;
            }

            string filename = string.Empty;
            reportPeriodStart = start;
            reportPeriodEnd = stop;
            isMonthReport = DateTimeUtils.IsMonth(reportPeriodStart, reportPeriodEnd);
            // Day rows make a user block long, so showing days always puts each user on a new
            // page, even when breakPageAfterUser is false.
            addPageBreakAfterUser = breakPageAfterUser || showDays;
            this.showStatisticSums = showStatisticSums;
            this.showTimecutSums = showTimecutSums;
            this.showHourFundSums = showHourFundSums;
            this.showLegend = showLegend;
            this.showActualWork = showActualWork;
            this.showDays = showDays;
            this.showUserData = showUserData;
            this.showPeriodSum = showPeriodSum;
            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                if (isPDF)
                {
                    workSheet.Cells.Style.WrapText = true;
                    workSheet.PrintOptions.LeftMargin = 0.2;
                    workSheet.PrintOptions.TopMargin = 0.25;
                    workSheet.PrintOptions.RightMargin = 0.2;
                    workSheet.PrintOptions.BottomMargin = 0.4;
                    workSheet.PrintOptions.FooterMargin = 0.2;
                    workSheet.PrintOptions.Portrait = true;
                    workSheet.PrintOptions.PaperType = PaperType.A4;
                    workSheet.Cells.Style.ShrinkToFit = true;
                    // Page setup must be in place before these conversions and before
                    // CreateHeader. Column widths come from maxTableWidth in millimetres, and the
                    // page-fit check uses maxTableHeight in points (page height minus top margin).
                    maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Millimeter);
                    maxTableHeight = LengthUnitConverter.Convert(workSheet.PrintOptions.PageHeight, LengthUnit.Inch, LengthUnit.Point) - LengthUnitConverter.Convert(workSheet.PrintOptions.TopMargin, LengthUnit.Inch, LengthUnit.Point);

                    // Default font size for the whole sheet in PDF mode. Smaller parenthesised
                    // totals are produced by subtracting defaultColWidth from sizes derived from
                    // this value.
                    workSheet.Cells.Style.Font.Size = 200;
                }
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("ta_period_report", "Full report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                // Column widths and the footer are set once, before any user rows are written.
                CreateHeader();
                CreateFooter();

                // One timestamp for the whole run is passed to every user's worktime navigator, so
                // all users are computed against the same moment.
                DateTime start_now = DateTime.Now;
                foreach (User user in users)
                {
                    // Users without time attendance are skipped and produce no rows at all.
                    if (!user.IsTimeAttendance) continue;

                    // The user's write lock is held while that user's rows, legend and page break
                    // are written.
                    using (user.Locker.ObjectWriteLock())
                    {
                        // The returned row becomes the shared cursor; AddUserStatisticsLegend
                        // reads it directly instead of taking a parameter.
                        currentWsRow = AddUserDataToReport(user, currentWsRow, currentWsColumn, showSubIntervals, showTimeCuts, showEventTimes, predictWorktime, start_now);

                        //userstatistics legend
                        if (showLegend)
                        {
                            currentWsRow = AddUserStatisticsLegend();
                        }

                        if (addPageBreakAfterUser)
                        {
                            // The row at the cursor becomes a thick delimiter row and the break
                            // goes on the row after it. The height counter restarts for the new
                            // page.
                            delimiterRows.Add(currentWsRow++);
                            AddPageBreak(currentWsRow);
                            currentWsTableHeight = 0;

                        }
                    }
                }
                if (isPDF)
                {
                    // Height fixing must run after all rows exist. Every row up to the cursor
                    // first gets ROW_HEIGHT, then delimiter rows are overridden with their smaller
                    // heights and legend rows are auto-fitted. Reversing the order would undo the
                    // overrides.
                    workSheet.Cells.Style.ShrinkToFit = true;
                    for (int i = 0; i < currentWsRow; i++)
                    {
                        workSheet.Rows[i].SetHeight(ROW_HEIGHT, LengthUnit.Point);
                    }
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;

                    foreach (int row in delimiterRows)
                    {
                        workSheet.Rows[row].SetHeight(DELIMITER_ROW_HEIGHT, LengthUnit.Point);
                    }
                    foreach (int row in delimiterRowsSmaller)
                    {
                        workSheet.Rows[row].SetHeight(DELIMITER_ROW_HEIGHT_THIN, LengthUnit.Point);
                    }
                    foreach (int row in legendRows)
                    {
                        workSheet.Rows[row].AutoFit();
                    }
                    // A narrow trailing column just past the table's right edge.
                    workSheet.Columns[columnPercentage.Length].SetWidth(1, LengthUnit.Millimeter);
                }

                // Two random bytes form a number from 0 to 65535, padded to five digits; for
                // example, bytes 1 and 2 give 258 and then "00258". Together with the year, month
                // and UTC milliseconds, this makes name clashes between reports generated at the
                // same moment unlikely.
                byte[] buf = Crypto.GetRandomBytes(2);
                int randomNumber = (((int)buf[0]) << 8) | (int)buf[1];

                // The extension is the FileFormat value turned into text.
                filename = "FullReport_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_"
                    + DateTimeUtils.GetUTCTimeInMiliseconds() + "_" + randomNumber.ToString().PadLeft(5, '0') + "." + outputFormat;

                // A save error is only logged here, and the file name is still returned. Only
                // failures while building the sheet return null.
                try
                {
                    Save(filename, exportFormat);
                    Log(Message.KIS, reportName, "Generation successfully finished", null);
                }
                catch (Exception ex)
                {
                    Log(Message.CAE, reportName, "Error saving report: " + ex.Message, ex);
                }
            }
            catch (Exception ex)
            {
                Log(Message.CAE, reportName, ex.Message, ex);
                return null;
            }
            return filename;
        }

        /// <summary>
        /// Sets the widths of columns 0 to 9 from maxTableWidth and columnPercentage. No cell text
        /// is written here.
        /// </summary>
        private void CreateHeader()
        {

            for (int i = 0; i < NUMBER_OF_COLUMNS; i++)
            {
                workSheet.Columns[i].SetWidth(maxTableWidth / 10 * columnPercentage[i], LengthUnit.Millimeter);
            }
        }
        /// <summary>
        /// Prefixes the first page's left and right footer sections, as built by the base class,
        /// with the Excel footer code &amp;8, which sets font size 8. That footer is then copied to
        /// the default page, so every page gets the same footer.
        /// </summary>
        private void CreateFooter()
        {
            base.CreateFooter();
            SheetHeaderFooter headersFooter = workSheet.HeadersFooters;

            string fontSize = "&8 ";

            headersFooter.FirstPage.Footer.LeftSection.Content = fontSize + headersFooter.FirstPage.Footer.LeftSection.Content;
            headersFooter.FirstPage.Footer.RightSection.Content = fontSize + headersFooter.FirstPage.Footer.RightSection.Content;

            headersFooter.DefaultPage.Footer = headersFooter.FirstPage.Footer;
        }
        /// <summary>
        /// Called when the next PDF row would overflow the page. It marks the current row as a
        /// delimiter, breaks the page after it, resets the height counter and repeats the user
        /// header. When a header was actually written (showUserData), one more row is skipped,
        /// because AddUserHeader returns the delimiter row that ends its block.
        /// </summary>
        private int AddNewPageWithUserHeader(User userData, string userRemarks, int row, TAWorktimesNavigator taNavigator)
        {
            delimiterRows.Add(row++);
            AddPageBreak(row);
            currentWsTableHeight = 0;
            int newRow = AddUserHeader(userData, userRemarks, row, 0, taNavigator);
            if (newRow > row)
            {
                newRow++;
            }
            return newRow;
        }
        #region User data

        /// <summary>
        /// Writes one user's block starting at rowOffset and returns the next free row: header and
        /// sums first, then, if showDays, one row per worktime record. The navigator built here is
        /// shared by every helper for this user. colOffset is reused as the moving column cursor
        /// and is reset to startCol after each row.
        /// </summary>
        private int AddUserDataToReport(User userData, int rowOffset, int colOffset, bool showSubIntervals, bool showTimeCuts, bool showEventTimes, bool predictWorktime, DateTime now)
        {
            int row = rowOffset;
            int startCol = colOffset;
            TAWorktimesNavigator taNavigator = new TAWorktimesNavigator(userData.Id, reportPeriodStart, reportPeriodEnd, false, false, now);
            UserAttendanceData userAttendance = TAUtils.GetUserAttendanceData(userData, reportPeriodStart, reportPeriodEnd, predictWorktime, taNavigator);
            row = AddUserHeaderToReport(userData, userAttendance, row, colOffset, predictWorktime, taNavigator);
            if (showDays)
            {
                // Day, lunch and drive records are always requested; intervals and time cuts are
                // added only when their flags are set.
                WorktimesRecordType[] requestedRecordTypes = [WorktimesRecordType.Day, WorktimesRecordType.Lunch, WorktimesRecordType.Drive];
                if (showSubIntervals) requestedRecordTypes = [.. requestedRecordTypes, .. new[] { WorktimesRecordType.Interval }];
                if (showTimeCuts) requestedRecordTypes = [.. requestedRecordTypes, .. new[] { WorktimesRecordType.TimeCut }];

                // Records are written in the order given by their own default ordering.
                foreach (var worktime in taNavigator.GetWorktimes(reportPeriodStart, reportPeriodEnd, requestedRecordTypes).OrderBy(w => w))
                {
                    if (isPDF)
                    {
                        string remarks = string.Empty;
                        if (userAttendance.UserSaldoData.Count > 0)
                        {
                            remarks = userAttendance.UserSaldoData.First().UserRemarks ?? string.Empty;
                        }
                        // In PDF mode, the page height is checked before each record. An overflow
                        // starts a new page that repeats the user header, using the remarks from
                        // the first saldo entry.
                        if (currentWsTableHeight + ROW_HEIGHT > maxTableHeight)
                        {
                            row = AddNewPageWithUserHeader(userData, remarks, row, taNavigator);
                        }
                    }
                    bool isDay = worktime.master == WorktimesRecordType.Day;
                    bool isSunday = false;
                    string day = string.Empty, date = string.Empty, start = string.Empty, end = string.Empty, total = string.Empty, stat = string.Empty, inRemarks = string.Empty, outRemarks = string.Empty;

                    // PDF data rows default to grey text; day and changed times are recoloured
                    // afterwards.
                    if (isPDF) workSheet.Cells.GetSubrangeAbsolute(row, 0, row, NUMBER_OF_COLUMNS).Style.Font.Color = SpreadsheetColor.FromArgb(80, 80, 80);

                    switch (worktime.startDay.DayOfWeek)
                    {
                        case DayOfWeek.Monday: day = TranslationManager.Translate("mm_monday", "Monday", reportLang); break;
                        case DayOfWeek.Tuesday: day = TranslationManager.Translate("mm_tuesday", "Tuesday", reportLang); break;
                        case DayOfWeek.Wednesday: day = TranslationManager.Translate("mm_wednesday", "Wednesday", reportLang); break;
                        case DayOfWeek.Thursday: day = TranslationManager.Translate("mm_thursday", "Thursday", reportLang); break;
                        case DayOfWeek.Friday: day = TranslationManager.Translate("mm_friday", "Friday", reportLang); break;
                        case DayOfWeek.Saturday: day = TranslationManager.Translate("mm_saturday", "Saturday", reportLang); break;
                        case DayOfWeek.Sunday: day = TranslationManager.Translate("mm_sunday", "Sunday", reportLang); isSunday = true; break;
                    }
                    // Keeps the first three characters of the translated day name; for example,
                    // Monday gives Mon.
                    day = day.Substring(0, 3);
                    date = worktime.startDay.Date.ToShortDateString();

                    if (isDay)
                    {
                        // Column 8 is the total column in the PDF layout; on day rows it is bold
                        // and blue.
                        workSheet.Cells[row, 8].Style.Font.Weight = 700;
                        workSheet.Cells[row, 8].Style.Font.Color = SpreadsheetColor.FromName(ColorName.Blue);

                        //day intervals
                        if (taNavigator.GetAllDayIntervals(worktime.startDay).Count > 1)
                        {
                            // When the day has more than one interval, an extra summary row is
                            // written first. It shows the first entry, the last exit and the
                            // summed time of all Day and Lunch records of that date. When actual
                            // work is shown and the two sums differ, the actual-work sum follows
                            // in parentheses. isDay is then cleared, so the day record itself is
                            // written as an ordinary row without day and date.
                            DateTime firstEntry = taNavigator.GetFirstDayEntry(worktime.startDay);
                            DateTime lastExit = taNavigator.GetLastDayExit(worktime.startDay);
                            bool has_firstEntry = firstEntry > DateTime.MinValue;
                            bool has_lastExit = lastExit > DateTime.MinValue;

                            string day_start = has_firstEntry ? DateTimeUtils.FormatTime(firstEntry) : " --:--";
                            string day_end = has_lastExit ? DateTimeUtils.FormatTime(lastExit) : " --:--";
                            string day_total = string.Empty;

                            // A total is only computed when both the first entry and the last exit
                            // exist; otherwise dashes are shown.
                            if (has_firstEntry & has_lastExit)
                            {
                                int day_sumtime = 0, day_awt = 0;
                                foreach (var w in taNavigator.GetWorktimes(worktime.startDay.Date, [WorktimesRecordType.Day, WorktimesRecordType.Lunch]))
                                {
                                    day_sumtime += w.sumtime;
                                    day_awt += w.DayTotal;
                                }
                                day_total = DateTimeUtils.FormatTime(day_sumtime);
                                if (showActualWork && day_sumtime != day_awt) day_total += "(" + DateTimeUtils.FormatTime(day_awt) + ")";
                            }
                            else
                            {
                                day_total = " --:--";
                            }

                            //report
                            if (isPDF)
                            {
                                // The summary row uses the same column layout as data rows, but
                                // leaves the remark columns empty.
                                WriteData(day + " " + date, row, colOffset, dataMergeDate);
                                colOffset += dataMergeDate;
                            }
                            else
                            {
                                WriteData(day, row, colOffset++);
                                WriteData(date, row, colOffset++);
                            }

                            if (isPDF)
                            {
                                WriteData(day_start + " ", row, colOffset, dataMergeTime);
                                colOffset += dataMergeTime;
                                WriteData(day_end + " ", row, colOffset, dataMergeTime);
                                colOffset += dataMergeTime;
                            }
                            else
                            {
                                WriteData(day_start, row, colOffset++);
                                WriteData(string.Empty, row, colOffset++);
                                WriteData(day_end, row, colOffset++);
                                WriteData(string.Empty, row, colOffset++);
                            }
                            WriteData(day_total, row, colOffset++);
                            WriteData(string.Empty, row, colOffset++);

                            // Start is in column 2 in both layouts. End is in column 5 in PDF. In
                            // spreadsheet output the day summary sits in columns 0 to 7 (day, date,
                            // start, blank, end, blank, total, blank), so end is in column 4.
                            int dayEndCol = isPDF ? 5 : 4;
                            workSheet.Cells[row, 2].GetCharacters(0, day_start.Length).Font.Weight = 700;
                            workSheet.Cells[row, dayEndCol].GetCharacters(0, day_end.Length).Font.Weight = 700;
                            workSheet.Cells[row, 2].GetCharacters(0, day_start.Length).Font.Color = SpreadsheetColor.FromName(ColorName.Blue);
                            workSheet.Cells[row, dayEndCol].GetCharacters(0, day_end.Length).Font.Color = SpreadsheetColor.FromName(ColorName.Blue);

                            row++;
                            currentWsTableHeight += ROW_HEIGHT;
                            colOffset = startCol;
                            isDay = false;
                            //formatting days with different worktime that FN
                            if (isPDF)
                            {
                                // The next row starts grey. In the summary row's total cell
                                // (column 8), the part from '(' through ')' is set to normal
                                // weight and drawn smaller. For example, in "08:00(07:30)" these
                                // are characters 5 to 11.
                                workSheet.Rows[row].Style.Font.Color = SpreadsheetColor.FromArgb(80, 80, 80);
                                CellRange range = workSheet.Cells[row - 1, 8];
                                int i = range.Value.ToString().IndexOf('(');
                                if (i > -1)
                                {
                                    int j = range.Value.ToString().IndexOf(')');
                                    ExcelFont font = range.GetCharacters(i, j - i + 1).Font;
                                    font.Weight = 400;
                                    font.Size -= defaultColWidth;
                                }
                            }
                        }
                    }

                    //is absence?
                    if (worktime.sumtime == 0 && worktime.StatId == TASettings.StatisticNotPresent.Id)
                    {
                        // A record with zero time and the "not present" statistic counts as an
                        // absence. It prints dashes and the translated Absent label instead of
                        // times, and its start and end cells are bolded blue like day rows.
                        start = " --:--";
                        end = " --:--";
                        total = " --:--";
                        stat = TranslationManager.Translate("mm_absent", "Absent", reportLang);

                        if (isPDF)
                        {
                            WriteData(day + " " + date, row, colOffset, dataMergeDate);
                            colOffset += dataMergeDate;
                            WriteData(start + " " + inRemarks, row, colOffset, dataMergeTime);
                            colOffset += dataMergeTime;
                            WriteData(end + " " + outRemarks, row, colOffset, dataMergeTime);
                            colOffset += dataMergeTime;
                        }
                        else
                        {
                            WriteData(day, row, colOffset++);
                            WriteData(date, row, colOffset++, dataMergeDate);
                            WriteData(start, row, colOffset++, dataMergeTime);
                            WriteData(inRemarks, row, colOffset++, dataMergeTime);
                            WriteData(end, row, colOffset++);
                            WriteData(outRemarks, row, colOffset++);
                        }
                        WriteData(total, row, colOffset++);
                        WriteData(stat, row, colOffset, dataMergeStatistic); colOffset += dataMergeStatistic;

                        // End-time column: 5 in PDF, where start takes 2-4; 4 in spreadsheet
                        // output, where column 3 holds the in remarks.
                        int endCol = isPDF ? 5 : 4;
                        workSheet.Cells[row, 2].GetCharacters(0, start.Length).Font.Weight = 700;
                        workSheet.Cells[row, endCol].GetCharacters(0, end.Length).Font.Weight = 700;
                        workSheet.Cells[row, 2].GetCharacters(0, start.Length).Font.Color = SpreadsheetColor.FromName(ColorName.Blue);
                        workSheet.Cells[row, endCol].GetCharacters(0, end.Length).Font.Color = SpreadsheetColor.FromName(ColorName.Blue);
                        row++;
                    }
                    else
                    {
                        // DateTime.MinValue marks a missing time. A missing side shows dashes, and
                        // the total is only computed when both sides exist.
                        bool has_InTime = worktime.InTime > DateTime.MinValue;
                        bool has_OutTime = worktime.OutTime > DateTime.MinValue;

                        if (has_InTime)
                        {
                            start = DateTimeUtils.FormatTime(worktime.InTime);
                            // The raw event time is appended after an asterisk only when it is not
                            // exactly midnight and differs from the booked time by at least one
                            // minute. For example, an in time of 08:00 with an event at 07:58
                            // differs by 2 minutes, so the event time is shown.
                            inRemarks = worktime.InTimeText ?? string.Empty;

                            //intime and event intime are not identical?
                            if (showEventTimes && worktime.EventInTime.TimeOfDay.TotalMilliseconds > 0 && Math.Abs((worktime.EventInTime - worktime.InTime).TotalMinutes) >= 1)
                                inRemarks = inRemarks + " (*" + DateTimeUtils.FormatTime(worktime.EventInTime) + ")";
                        }
                        else
                        {
                            start = start + " --:--";
                        }

                        if (has_OutTime)
                        {

                            end = DateTimeUtils.FormatTime(worktime.OutTime);
                            outRemarks = worktime.OutTimeText ?? string.Empty;
                            //outtime and event outtime are not identical?
                            if (showEventTimes && worktime.EventOutTime.TimeOfDay.TotalMilliseconds > 0 && Math.Abs((worktime.EventOutTime - worktime.OutTime).TotalMinutes) >= 1)
                                outRemarks = outRemarks + " (*" + DateTimeUtils.FormatTime(worktime.EventOutTime) + ")";
                        }
                        else
                        {
                            end = end + " --:--";
                        }
                        if (has_InTime && has_OutTime)
                        {
                            total = DateTimeUtils.FormatTime(worktime.sumtime);
                            // For a day row with actual work shown, the DayTotal of that date's
                            // first Day record (0 if none) is formatted and compared as text. It
                            // is appended in parentheses only when it differs from the total.
                            if (isDay && showActualWork)
                            {
                                string awt = DateTimeUtils.FormatTime(taNavigator.GetWorktimes(worktime.startDay.Date, [WorktimesRecordType.Day]).FirstOrDefault()?.DayTotal ?? 0);
                                if (awt != total) total = total + "(" + awt + ")";
                            }
                        }
                        else
                        {
                            total = " --:--";
                        }

                        // Statistic IDs not found in the repository leave the statistic text empty
                        // and skip the computed figure.
                        Statistic statistic = StatisticsRepository.GetById(worktime.StatId);
                        if (statistic != null)
                        {
                            stat = statistic.Description ?? string.Empty;

                            // Non-day records use the work obligation of the interval of their
                            // day, or 0 if that day has no interval.
                            int workObligation = worktime.WorkObligation;
                            //take obligation in day time
                            if (worktime.master != WorktimesRecordType.Day)
                                workObligation = taNavigator.GetDayInterval(worktime.startDay)?.WorkObligation ?? 0;

                            // GetStatisticTotal returns -1 when the mode gives no per-row figure.
                            // Otherwise the figure is appended to the statistic text when either
                            // time exists, or replaces the total when neither does.
                            int sumTotal = GetStatisticTotal(statistic, worktime, workObligation);
                            if (sumTotal >= 0)
                            {
                                if (has_InTime || has_OutTime)
                                {
                                    stat = stat + " (" + DateTimeUtils.FormatTime(sumTotal) + ")";
                                }
                                else
                                {
                                    total = DateTimeUtils.FormatTime(sumTotal);
                                }
                            }
                        }
                        //time cut is different for report - has empty times and remarks
                        if (worktime.master == WorktimesRecordType.TimeCut)
                        {
                            // Time cuts show no start or end, a total followed by a timer symbol,
                            // and the interval's name when there is no statistic text.
                            start = string.Empty;
                            end = string.Empty;
                            total = DateTimeUtils.FormatTime(worktime.sumtime) + " ⏲";
                            if (string.IsNullOrEmpty(stat)) stat =
                                Repositories.TimetablesRepository.GetInterval(worktime.IntervalId)?.Name ?? string.Empty;
                        }

                        //REPORT
                        if (isPDF)
                        {
                            // Day and date are printed only on day rows; other records of the same
                            // day leave them blank.
                            WriteData(isDay ? day + " " + date : string.Empty, row, colOffset, dataMergeDate);
                            colOffset += dataMergeDate;
                        }
                        else
                        {
                            WriteData(isDay ? day : string.Empty, row, colOffset++);
                            WriteData(isDay ? date : string.Empty, row, colOffset++);
                        }

                        // Start and end text is blue on day rows. In PDF, a manually changed time
                        // instead gets a leading asterisk and turns red, and a changed statistic
                        // gets an asterisk too.
                        ColorName? in_color = null;
                        ColorName? out_color = null;
                        if (isDay)
                        {
                            in_color = ColorName.Blue;
                            out_color = ColorName.Blue;
                        }

                        if (isPDF && worktime.InChanged)
                        {
                            start = "*" + start;
                            in_color = ColorName.Red;
                        }
                        if (isPDF && worktime.OutChanged)
                        {
                            end = "*" + end;
                            out_color = ColorName.Red;
                        }
                        if (isPDF && worktime.StatChanged)
                        {
                            stat = "*" + stat;
                        }

                        if (isPDF)
                        {
                            WriteData(start + " " + inRemarks, row, colOffset, dataMergeTime); colOffset += dataMergeTime;
                            WriteData(end + " " + outRemarks, row, colOffset, dataMergeTime); colOffset += dataMergeTime;
                        }
                        else
                        {
                            WriteData(start, row, colOffset++);
                            WriteData(inRemarks, row, colOffset++);
                            WriteData(end, row, colOffset++);
                            WriteData(outRemarks, row, colOffset++);
                        }


                        WriteData(total, row, colOffset++);
                        if (isPDF)
                        {
                            WriteData(stat, row, colOffset, dataMergeStatistic); colOffset += dataMergeStatistic;
                        }
                        else
                        {
                            WriteData(stat, row, colOffset++);
                        }
                        if (isPDF)
                        {
                            // PDF formatting uses fixed columns: 2 for start, 5 for end, 8 for
                            // total, 9 for statistic. Sunday rows get a blue bottom border across
                            // the row, marking the end of each week.
                            if (isSunday) { workSheet.Cells.GetSubrangeRelative(row, 0, columnPercentage.Length + 2, 1).Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Blue), LineStyle.Thin); }

                            if (in_color != null)
                            {
                                workSheet.Cells[row, 2].GetCharacters(0, start.Length).Font.Color = SpreadsheetColor.FromName(in_color.Value);
                            }
                            if (out_color != null)
                            {
                                workSheet.Cells[row, 5].GetCharacters(0, end.Length).Font.Color = SpreadsheetColor.FromName(out_color.Value);
                            }
                            if (worktime.StatChanged)
                            {
                                // Only the leading asterisk of a changed statistic is coloured
                                // red.
                                workSheet.Cells[row, 9].GetCharacters(0, 1).Font.Color = SpreadsheetColor.FromName(ColorName.Red);
                            }
                            if (isDay)
                            {
                                workSheet.Cells[row, 2].GetCharacters(0, start.Length).Font.Weight = 700;
                                workSheet.Cells[row, 5].GetCharacters(0, end.Length).Font.Weight = 700;
                                workSheet.Cells[row, 8].Style.Font.Weight = 700;
                                CellRange range = workSheet.Cells[row, 8];
                                int i = range.Value.ToString().IndexOf('(');
                                if (i > -1)
                                {
                                    int j = range.Value.ToString().IndexOf(')');
                                    ExcelFont font = range.GetCharacters(i, j - i + 1).Font;
                                    font.Weight = 400;
                                    font.Size -= defaultColWidth;
                                }
                            }
                        }
                        row++;
                    }

                    colOffset = startCol;
                    // Every written record adds one row height, whether or not a summary row was
                    // added above it.
                    currentWsTableHeight += ROW_HEIGHT;
                }

                //At journal end add empty row        
                row++;
            }

            // The returned row is one past the last written row, so consecutive user blocks are
            // separated by an empty row.
            return row;
        }
        private int AddUserHeader(User userData, string userRemarks, int rowOffset, int colOffset, TAWorktimesNavigator taNavigator)
        {
            // Writes the user identity block and returns the row after it, which is also recorded
            // as a delimiter row. When user data are hidden, nothing is written and rowOffset
            // comes back unchanged, which callers use to detect that no header exists. userRemarks
            // must not be null, because it is trimmed.
            if (!showUserData) return rowOffset;
            int row = rowOffset;
            bool showUserRemarks = sessionData.HasTimeAttendanceRight(userData, ActionsEnum.Write, false, false);
            // Remarks are shown only when they are not blank, and only if the caller has write
            // rights for the user or the monthly-remarks restriction setting is off.
            showUserRemarks = (!Repositories.TA.TASettings.DisableMonthlyRemarksForReadyonlyUsers || showUserRemarks) && userRemarks.Trim().Length > 0;
            bool useUserCustomField1 = !string.IsNullOrEmpty(customFieldName);

            if (exportFormat.Equals(FileFormat.PDF))
            {
                // fromIndex is the number of rows in the PDF box: 6 for delimiter, user, period,
                // department, timetable and card. One row is added when remarks, a custom field or
                // a personal ID is shown, and one more when both the custom field and the personal
                // ID are shown. Example: custom field plus personal ID gives 8 rows.
                int fromIndex = 6;
                if (showUserRemarks || useUserCustomField1 || showPersonalId)
                {
                    fromIndex++;
                    if (useUserCustomField1 && showPersonalId) fromIndex++;
                }
                for (int index = 0; index < fromIndex; index++)
                {
                    workSheet.Cells[row + index, colOffset].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                    workSheet.Cells[row + index, colOffset + headerMerge].Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
                    workSheet.Cells[row + index, colOffset].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                    workSheet.Cells[row + index, colOffset + headerMerge].Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;

                    workSheet.Cells[row + index, colOffset + headerMerge].Style.Font.Weight = 700;
                }
                // Grey fill and thin blue borders over a 12-column box; setting Value clears any
                // text left in that area.
                workSheet.Cells.GetSubrangeRelative(row, colOffset, columnPercentage.Length + 1, fromIndex).Style.Borders.SetBorders(MultipleBorders.Left| MultipleBorders.Right | MultipleBorders.Top | MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Blue), LineStyle.Thin);
                workSheet.Cells.GetSubrangeRelative(row, colOffset, columnPercentage.Length + 1, fromIndex).Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(230, 230, 230));
                workSheet.Cells.GetSubrangeRelative(row, colOffset, columnPercentage.Length + 1, fromIndex).Value = "";

                // Right-aligns the three labels in column 7 on the user, period and department
                // rows.
                workSheet.Cells[row + 1, 7].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                workSheet.Cells[row + 2, 7].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                workSheet.Cells[row + 3, 7].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;

                if (showUserRemarks)
                {
                    // The remarks text lands at rowOffset + 5, one row below its label. It gets a
                    // bold merged area two rows high so long text has room.
                    workSheet.Cells[row + 5, colOffset + headerMerge + headerMerge + 1].Style.Font.Weight = 700;
                    workSheet.Cells.GetSubrangeRelative(row + 5, colOffset + headerMerge + headerMerge + 1, headerRemarksMerge, 2).Merged = true;
                }
                // The block's first row in PDF is a thin spacer; the header text starts on the
                // next row.
                delimiterRowsSmaller.Add(row);
                row++;
            }

            WriteData(TranslationManager.Translate("mm_user", "User", reportLang), row, colOffset, headerMerge);
            WriteData(userData.LastAndFirstName, row, colOffset + headerMerge, headerUserMerge);
            WriteData(TranslationManager.Translate("ta_supervisor", "Supervisor", reportLang), row, colOffset + 7, headerMerge);
            if (isPDF)
            {
                // In PDF, the cell to the right of each column-7 label gets a white fill and a
                // thick light-grey border.
                workSheet.Cells.GetSubrangeRelative(row, colOffset + 7 + headerMerge, headerMerge, 1).Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(255, 255, 255));
                workSheet.Cells.GetSubrangeRelative(row, colOffset + 7 + headerMerge, headerMerge, 1).Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right | MultipleBorders.Top | MultipleBorders.Bottom, SpreadsheetColor.FromArgb(230, 230, 230), LineStyle.Thick);
            }
            row++;

            WriteData(TranslationManager.Translate("ta_period", "Period", reportLang), row, colOffset, headerMerge);
            WriteData(reportPeriodStart.ToShortDateString() + " - " + reportPeriodEnd.ToShortDateString(), row, colOffset + headerMerge, headerUserMerge);
            WriteData(TranslationManager.Translate("mm_user", "User", reportLang), row, colOffset + 7, headerMerge);
            if (isPDF)
            {
                workSheet.Cells.GetSubrangeRelative(row, colOffset + 7 + headerMerge, headerMerge, 1).Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(255, 255, 255));
                workSheet.Cells.GetSubrangeRelative(row, colOffset + 7 + headerMerge, headerMerge, 1).Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right | MultipleBorders.Top | MultipleBorders.Bottom, SpreadsheetColor.FromArgb(230, 230, 230), LineStyle.Thick);
            }
            row++;

            WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), row, colOffset, headerMerge);
            string depName = "";
            Department department = DepartmentsRepository.Get(userData.DepartmentId);
            if (department != null)
            {
                depName = department.FullName;
            }
            // Long department names keep only their ending. For example, a 60-character name
            // becomes "..." plus its last 48 characters, 51 characters in total.
            if (depName.Length > 50)
                depName = "..." + depName.Substring(depName.Length - 48, 48);
            WriteData(depName, row, colOffset + headerMerge, headerDepartmentMerge);
            WriteData(TranslationManager.Translate("csm_administrator", "Administrator", reportLang), row, colOffset + 7, headerMerge);
            if (isPDF)
            {
                workSheet.Cells.GetSubrangeRelative(row, colOffset + 7 + headerMerge, headerMerge, 1).Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(255, 255, 255));
                workSheet.Cells.GetSubrangeRelative(row, colOffset + 7 + headerMerge, headerMerge, 1).Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right | MultipleBorders.Top | MultipleBorders.Bottom, SpreadsheetColor.FromArgb(230, 230, 230), LineStyle.Thick);
            }
            row++;

            if (showUserRemarks)
            {
                // The remarks label goes in column 2 * headerMerge + 1 (5 in PDF, 3 in spreadsheet
                // output) and the text one row below. These rows are shared with the timetable and
                // card rows on the left.
                WriteData(TranslationManager.Translate("takit_month_remarks", "Month remarks", reportLang), row, colOffset + headerMerge + headerMerge + 1, headerMerge);
                WriteData(userRemarks, row + 1, colOffset + headerMerge + 1 + headerMerge);
            }

            if (useUserCustomField1)
            {
                WriteData(customFieldName, row, colOffset, headerMerge);
                WriteData(userData.CustomField1, row, colOffset + headerMerge, headerMerge);
                row++;
            }

            //timetable name
            Timetable tt = taNavigator.GetTimetable();
            // The navigator must return a timetable, since its name is read directly.
            string timetableName = tt.Name;
            WriteData(TranslationManager.Translate("takit_timetable", "Timetable", reportLang), row, colOffset, headerMerge);
            WriteData(timetableName, row, colOffset + headerMerge, headerMerge);
            row++;


            if (showPersonalId)
            {
                WriteData(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang), row, colOffset, headerMerge);
                WriteData(userData.PersonalId, row, colOffset + headerMerge, headerMerge);
                row++;
            }

            WriteData(TranslationManager.Translate("mm_user_card", "User card", reportLang), row, colOffset, headerMerge);
            WriteData(userData.Card, row, colOffset + headerMerge, headerMerge);
            row++;
            // With no custom field or personal ID rows, this extra row keeps the second row of the
            // merged remarks area inside the block and ahead of the delimiter.
            if (showUserRemarks && !useUserCustomField1 && !showPersonalId) row++;

            delimiterRows.Add(row);
            // Adds the thin spacer, the written rows and the closing delimiter to the page height.
            // Example: PDF with no optional rows, rowOffset R, returns R + 6, so the height grows
            // by 3 + 5 * 12 + 6 = 69 points.
            currentWsTableHeight += DELIMITER_ROW_HEIGHT_THIN + (row - 1 - rowOffset) * ROW_HEIGHT + DELIMITER_ROW_HEIGHT;
            return row;
        }


        #region USER HEADER

        /// <summary>
        /// Writes the header, the period sums and, when days are shown, the column heading row, and
        /// returns the row where day records start. rowOffset is moved past the header rows so that
        /// the final height update does not count rows AddUserHeader already counted.
        /// </summary>
        private int AddUserHeaderToReport(User userData, UserAttendanceData userAttendance, int rowOffset, int colOffset, bool predictWorktime, TAWorktimesNavigator taNavigator)
        {
            int row = rowOffset;
            string userRemarks = "";

            if (userAttendance.UserSaldoData.Count > 0)
            {
                UserSaldo us = userAttendance.UserSaldoData.First();
                userRemarks = us.UserRemarks ?? string.Empty;
            }
            int firstRow = AddUserHeader(userData, userRemarks, rowOffset, colOffset, taNavigator);
            int rowsAdded = firstRow - rowOffset;
            rowOffset = rowOffset + rowsAdded;
            // Skips the delimiter row returned by AddUserHeader, but only when a header was
            // written.
            if (rowsAdded > 0) firstRow++;

            bool isFirstYear = (userData.TAStartDate.Year == reportPeriodStart.Year);
            int rowEnd = MonthSumData(userAttendance, firstRow, isFirstYear, predictWorktime, taNavigator);
            // MonthSumData returns its trailing delimiter row when it wrote anything, and one more
            // row is left empty after it.
            if (rowEnd > firstRow)
            {
                firstRow = rowEnd + 1;
            }

            //if just monthly summary desired
            if (!showDays)
            {
                // Without day rows, the height of the whole block is added at once; in PDF it is
                // adjusted by fixed amounts (minus 36, plus 15). If the block no longer fits, the
                // page breaks before this user's block and the counter restarts with just this
                // block's height.
                int rowHeightAdded = (firstRow - row) * ROW_HEIGHT;
                if (isPDF)
                {
                    rowHeightAdded -= 36;
                    rowHeightAdded += 15;
                }
                currentWsTableHeight += rowHeightAdded;
                if (currentWsTableHeight >= maxTableHeight)
                {
                    AddPageBreak(row);
                    currentWsTableHeight = rowHeightAdded;
                }

                return firstRow;
            }

            // The heading row follows the data layout. In spreadsheet output Start is in column 2,
            // End in 4, Total in 6 and Statistic in 7. In PDF the headings take merged cells like
            // the data, with Statistic spanning two columns.
            if (isPDF)
            {
                WriteData(TranslationManager.Translate("takit_day", "Day", reportLang) + " " + TranslationManager.Translate("mm_date", "Date", reportLang), firstRow, colOffset, dataMergeDate);
                colOffset += dataMergeDate; //2
            }
            else
            {
                WriteData(TranslationManager.Translate("takit_day", "Day", reportLang), firstRow, colOffset++);
                WriteData(TranslationManager.Translate("mm_date", "Date", reportLang), firstRow, colOffset++);
            }

            WriteData(TranslationManager.Translate("mm_start", "Start", reportLang), firstRow, colOffset, dataMergeTime);
            colOffset += isPDF ? dataMergeTime : 2; //3
            WriteData(TranslationManager.Translate("ta_end", "End", reportLang), firstRow, colOffset, dataMergeTime);
            colOffset += isPDF ? dataMergeTime : 2; //3
            string column = TranslationManager.Translate("ta_total", "Total", reportLang);
            if (showActualWork) column = column + " (" + TranslationManager.Translate("ta_awt", "AWT", reportLang) + ")";
            WriteData(column, firstRow, colOffset); colOffset++;

            WriteData(TranslationManager.Translate("mm_statistic_name", "Statistic", reportLang), firstRow, colOffset, dataMergeDate);

            if (isPDF)
            {
                workSheet.Cells.GetSubrangeAbsolute(firstRow, 0, firstRow, NUMBER_OF_COLUMNS).Style.Font.Weight = 700;
                workSheet.Cells.GetSubrangeAbsolute(firstRow, 0, firstRow, NUMBER_OF_COLUMNS).Style.WrapText = false;

                // The heading row is bold and does not wrap. The "(AWT)" part, including the space
                // before it, is drawn smaller.
                CellRange range = workSheet.Cells[firstRow, 8];
                int i = range.Value.ToString().IndexOf('(');
                if (i > -1)
                {
                    int j = range.Value.ToString().IndexOf(')');
                    range.GetCharacters(i - 1, j - i + 2).Font.Size -= defaultColWidth;
                }
                workSheet.Cells.GetSubrangeRelative(firstRow, 0, columnPercentage.Length + 1, 1).Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Blue), LineStyle.Thin);
            }

            firstRow++;
            // Counts the rows from the end of the header to the first data row, so sums and
            // headings enter the page height.
            currentWsTableHeight += (firstRow - rowOffset) * ROW_HEIGHT;
            return firstRow;
        }
        /// <summary>
        /// Output months sum data to worksheet
        /// </summary>
        /// <param name="userAttendance"></param>
        /// <param name="row">actual row on worksheet</param>
        /// <returns>row after printed sums</returns>
        private int MonthSumData(UserAttendanceData userAttendance, int row, bool isFirstYear, bool predictWorktime, TAWorktimesNavigator taNavigator)
        {
            int overtime = 0, stimulation = 0;
            int col = 0;
            int firstRow = row;
            if (userAttendance.UserSaldoData.Count > 0)
            {
                UserSaldo us = userAttendance.UserSaldoData.First();
                // Hand-entered overtime and stimulation are used instead of the computed values
                // when their flags are set; with no saldo entry both stay 0.
                overtime = us.isHandOvertime ? us.HandOvertime : us.Overtime;
                stimulation = us.isHandStimulation ? us.HandStimulation : us.Stimulation;
            }

            //Month stats
            int rowEnd = MonthSumStats(userAttendance, row) - 1;
            // The statistic grid is written first, to the right starting at column 4, and rowEnd
            // is its last row. The sums below fill columns 0 to headerMerge on the same rows, and
            // the taller of the two parts decides where the block ends.
            if (showPeriodSum)
            {
                WriteData(TranslationManager.Translate("ta_sum", "Sum", reportLang), row, col, headerMerge);
                WriteData(DateTimeUtils.FormatTime(userAttendance.periodSum).ToString(), row, col + headerMerge);
                row++;
                // Overtime, stimulation, total saldo and a blank row appear only when the period
                // is a whole month according to DateTimeUtils.IsMonth.
                if (isMonthReport)
                {
                    WriteData(TranslationManager.Translate("stat_overtime", "Overtime", reportLang), row, col, headerMerge);
                    WriteData(DateTimeUtils.FormatTime(overtime).ToString(), row, col + headerMerge);
                    row++;
                    WriteData(TranslationManager.Translate("stat_stimulation", "Stimulation", reportLang), row, col, headerMerge);
                    WriteData(DateTimeUtils.FormatTime(stimulation).ToString(), row, col + headerMerge);
                    row++;
                    WriteData(TranslationManager.Translate("ta_saldo", "Saldo", reportLang), row, col, headerMerge);
                    WriteData(DateTimeUtils.FormatTime(userAttendance.UserYearData.TotalSaldo).ToString(), row, col + headerMerge);
                    row++;
                    row++;
                }

                WriteData(TranslationManager.Translate("am_stat_periodSaldo", "Period saldo", reportLang), row, col, headerMerge);
                WriteData(DateTimeUtils.FormatTime(userAttendance.periodSaldo).ToString(), row, col + headerMerge);
                row++;
                if (isMonthReport)
                {
                    //transfer
                    WriteData(TranslationManager.Translate("ta_transfer", "Transfer", reportLang), row, col, headerMerge);
                    WriteData(DateTimeUtils.FormatTime(userAttendance.periodPlus).ToString(), row, col + headerMerge);
                    row++;
                }

                //obligation
                WriteData(TranslationManager.Translate("sht_WorkObligation", "Work obligation", reportLang), row, col, headerMerge);
                WriteData(DateTimeUtils.FormatTime(userAttendance.periodWorkobligation).ToString(), row, col + headerMerge);
                row++;

                if (isMonthReport)
                {
                    //lunch count
                    WriteData(TranslationManager.Translate("am_stat_lunchcount", "Lunch count", reportLang), row, col, headerMerge);
                    WriteData(userAttendance.LunchCount.ToString(), row, col + headerMerge);
                    row++;

                    if (showTwoTypesOfLunch)
                    {
                        WriteData(TranslationManager.Translate("am_stat_lunch2count", "Lunch 2 count", reportLang), row, col, headerMerge);
                        WriteData(userAttendance.Lunch2Count.ToString(), row, col + headerMerge);
                        row++;
                    }

                    if (showSecondLunchInMinutes)
                    {
                        WriteData(TranslationManager.Translate("ta_second_lunch_in_hours", "Second lunch in hours", reportLang), row, col, headerMerge);
                        WriteData(DateTimeUtils.FormatTime(userAttendance.Lunch2Minutes).ToString(), row, col + headerMerge);
                        row++;
                    }

                    //drive count
                    WriteData(TranslationManager.Translate("am_stat_drivecount", "Drive count", reportLang), row, col, headerMerge);
                    WriteData(userAttendance.DriveCount.ToString(), row, col + headerMerge);

                    row++;
                    //split time
                    WriteData(TranslationManager.Translate("am_stat_splittime", "Split time", reportLang), row, col, headerMerge);
                    WriteData(userAttendance.SplitTime.ToString(), row, col + headerMerge);                    

                    row++;
                    // weekly hour fund definition
                    foreach (var dsps in taNavigator.DailySumSettings.Where(dss => dss.SumType == TADailySumType.WeeklyWorkTime))
                    {
                        // One row for each weekly hour fund period in the report range, newest
                        // first, named by the repository for that period's year.
                        foreach (var dsp in taNavigator.GetDailySumPeriods(dsps.Id, reportPeriodStart, reportPeriodEnd).OrderByDescending(dsp => dsp.DateFrom).ThenByDescending(dsp => dsp.DateTo))
                        {
                            string name = TADailySumRepository.GetPeriodName(dsps, dsp.DateFrom.Year, reportPeriodStart, reportPeriodEnd, reportLang);
                            TADailySum state = taNavigator.GetDailySumPeriodState(dsp, reportPeriodStart, reportPeriodEnd);

                            WriteData(name, row, col, headerMerge);
                            WriteData(state.Values, row, col + headerMerge);
                            row++;
                        }
                    }
                    // Steps back from the row after the last written entry, so row points at the
                    // last used row, as rowEnd does for the grid.
                    row--;
                }
            }
            // The block ends at whichever is lower on the sheet: the last sum row or the last grid
            // row.
            row = (row > rowEnd) ? row : rowEnd;
            if (row > firstRow)
            {
                // In PDF, labels in column 0 are right-aligned and values in column 2 (where
                // headerMerge places them) are bold and left-aligned.
                if (isPDF)
                {
                    for (int i = firstRow; i <= row; i++)
                    {
                        workSheet.Cells[i, col].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                        workSheet.Cells[i, col + 2].Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
                        workSheet.Cells[i, col].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                        workSheet.Cells[i, col + 2].Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;

                        workSheet.Cells[i, col + 2].Style.Font.Weight = 700;
                    }
                }

                // The box runs from column 0 of the first row to column 11 of the last row; in PDF
                // it gets a grey fill and blue borders.
                string cellStart = workSheet.Cells[firstRow, col].Name;
                string cellEnd = workSheet.Cells[row, columnPercentage.Length].Name;

                if (exportFormat.Equals(FileFormat.PDF))
                {
                    workSheet.Cells.GetSubrange(cellStart, cellEnd).Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right | MultipleBorders.Top | MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Blue), LineStyle.Thin);
                    workSheet.Cells.GetSubrange(cellStart, cellEnd).Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(230, 230, 230));
                }
                // The row after the block is recorded as a delimiter and returned, so callers can
                // tell a block was written by comparing it with the start row.
                delimiterRows.Add(row = row + 1);
            }
            return row;
        }
        /// <summary>
        /// Output months stat data to worksheet
        /// </summary>
        /// <param name="userAttendance"></param>
        /// <param name="row">actual row on worksheet</param>
        /// <returns>row after printed sums</returns>
        public int MonthSumStats(UserAttendanceData userAttendance, int row)
        {
            // The grid starts at column 4, leaving columns 0 to 3 for the sums MonthSumData writes
            // on the same rows.
            int startColOffset = 4;
            int colOffset = startColOffset;
            string firstCell = workSheet.Cells[row, colOffset].Name;

            int firstRow = row;
            int firstColumn = colOffset;

            // Only statistics whose repository entry has Print == 1 are listed; unknown IDs are
            // dropped. For duplicate names, the legend keeps the last description.
            userStatisticsLegend = new Dictionary<string, string>();
            List<UserStatisticSum> statSums = new();
            foreach (var stat in userAttendance.StatisticSums)
            {
                var statistic = StatisticsRepository.GetById(stat.StatisticId);
                if (statistic != null && statistic.Print == 1)
                {
                    statSums.Add(stat);
                    userStatisticsLegend[stat.Name] = stat.Description;
                }
            }

            // Statistics are written in bands of three rows (name, time, count) plus a blank row,
            // with up to six per band starting at column 5. After every sixth statistic, a new
            // band begins four rows lower with its labels repeated in column 4. Example: 8
            // statistics fill columns 5 to 10 in band one and columns 5 to 6 in band two.
            if (showStatisticSums)
            {
                //new statistics sums

                WriteData(TranslationManager.Translate("mm_statistic_name", "Statistics", reportLang), row, colOffset);
                WriteData(TranslationManager.Translate("mm_time", "Time", reportLang), row + 1, colOffset);
                WriteData(TranslationManager.Translate("ta_count", "Count", reportLang), row + 2, colOffset);
                int count = 0;
                foreach (var stat in statSums)
                {
                    colOffset++;
                    WriteData(stat.Name, row, colOffset);
                    WriteData(DateTimeUtils.FormatTime(stat.StatSum), row + 1, colOffset);
                    WriteData(stat.StatCount.ToString(), row + 2, colOffset);
                    count++;
                    if (count % 6 == 0)
                    {
                        row += 4;
                        colOffset = startColOffset;
                        WriteData(TranslationManager.Translate("mm_statistic_name", "Statistics", reportLang), row, colOffset);
                        WriteData(TranslationManager.Translate("mm_time", "Time", reportLang), row + 1, colOffset);
                        WriteData(TranslationManager.Translate("ta_count", "Count", reportLang), row + 2, colOffset);
                    }
                }
                if (count % 6 == 0)
                {
                    // When the count fills its last band exactly, the labels just written for the
                    // empty next band are blanked and row steps back to the last real band.
                    WriteData("", row, colOffset);
                    WriteData("", row + 1, colOffset);
                    WriteData("", row + 2, colOffset);
                    colOffset = startColOffset;
                    row -= 4;
                }

                //To all pairs create a border
                if (exportFormat.Equals(FileFormat.PDF))
                {
                    // In PDF, the first row of each band gets a blue bottom border up to its last
                    // used column: column 10 for a full band, or 4 plus the remainder for the
                    // final partial band (column 6 for 8 statistics). Column 4 labels are bold and
                    // right-aligned on every row.
                    int row1 = 0;
                    int i = firstRow;
                    for (; i < row + 2; i++)
                    {
                        if ((i - firstRow) % 4 == 0)
                        {

                            row1 += 1;
                            string cellEnd;
                            if (row1 == (count / 6) + 1)
                            {
                                cellEnd = workSheet.Cells[i, columnPercentage.Length - 7 + (count % 6)].Name;
                            }
                            else
                            {
                                cellEnd = workSheet.Cells[i, columnPercentage.Length - 1].Name;
                            }

                            workSheet.Cells.GetSubrange(firstCell, cellEnd).Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Blue), LineStyle.Thin);
                        }
                        workSheet.Cells[i, firstColumn].Style.Font.Weight = 700;
                        workSheet.Cells[i, firstColumn].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                    }

                    workSheet.Cells[i, firstColumn].Style.Font.Weight = 700;
                    workSheet.Cells[i, firstColumn].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                }
                // Moves below the three rows of the last band.
                row += 3;
            }
            if (showTimecutSums && userAttendance.TimeCutSums != null && userAttendance.TimeCutSums.Count > 0)
            {
                List<UserStatisticSum> tcStatSums = new();
                foreach (var timeCut in userAttendance.TimeCutSums)
                {
                    // Time cuts are converted into the same sum type, so they share the statistics
                    // layout.
                    tcStatSums.Add(new UserStatisticSum { Description = timeCut.Name, StatSum = timeCut.TimeCutSum, StatCount = timeCut.TimeCutCount });
                }
                string tcHeader = TranslationManager.Translate("mm_time_cut", "Time cut", reportLang);
                string timeHeader = TranslationManager.Translate("mm_time", "Time", reportLang);
                string cHeader = TranslationManager.Translate("ta_count", "Count", reportLang);

                // A blank row separates this grid from anything already written;
                // AddStatisticsSummations returns the number of rows it used.
                if (row > firstRow) row++;
                row += AddStatisticsSummations(row, startColOffset, tcHeader, timeHeader, cHeader, tcStatSums);
            }

            if (showHourFundSums)
            {

                // Hour fund statistics are chosen by their Print flag. Values are read for the
                // year and month of the attendance DateTo, and a missing monthly record counts as
                // value 0 and count 0.
                var hfStats = StatisticsRepository.GetStatistics(StatHoursType.HourFund).Where(s => s.Print == 1).ToList();
                if (hfStats.Count > 0)
                {
                    List<UserStatisticSum> hfStatSums = new();
                    foreach (var hfstat in hfStats)
                    {
                        string name = hfstat.Description;
                        MonthlyStatisticSum millis = MonthlyStatisticSumRepository.GetMonthlyStatisticSumForUser(userAttendance.UserId, hfstat.Id, userAttendance.DateTo.Year, userAttendance.DateTo.Month);
                        hfStatSums.Add(new UserStatisticSum { Description = name, StatSum = millis?.MonthSum ?? 0, StatCount = millis?.Count ?? 0 });
                    }

                    string hFHeader = TranslationManager.Translate("ta_hour_fund", "Hour fund", reportLang);
                    string valueHeader = TranslationManager.Translate("mm_value", "Value", reportLang);
                    string cHeader = TranslationManager.Translate("ta_count", "Count", reportLang);

                    if (row > firstRow) row++;
                    row += AddStatisticsSummations(row, startColOffset, hFHeader, valueHeader, cHeader, hfStatSums);
                }
            }

            return row;
        }
        private int AddStatisticsSummations(int row, int startColOffset, string nameHeader, string valueHeader, string countHeader, List<UserStatisticSum> statSums)
        {
            // Writes items in bands of three. Each band has a header column at startColOffset,
            // rowEnd name rows, one value row and one count row, and bands are separated by one
            // blank row. Returns the number of rows used. Example: 4 items with rowEnd 1 start
            // their bands at offsets 0 and 4 and use 7 rows.
            int firstRow = row;
            string firstCell = workSheet.Cells[row, startColOffset].Name;
            string name = string.Empty, value = string.Empty, cnt = string.Empty;

            //how many rows values will take if in statName are too many letters
            int rowValues = 1;
            // In PDF, the name header gets one row per nine characters of its length; for example,
            // a 20-character header needs 3 rows. Item names are not measured.
            if (isPDF)
            {
                while (nameHeader.Length > (9 * rowValues))
                {
                    rowValues++;
                }
            }

            List<int> rowsForBorders = new();
            // With no items, rowEnd stays 1 and the method still reports 3 rows used.
            int rowEnd = (statSums.Count > 0) ? rowValues : 1;

            int colOffset = startColOffset;
            for (int i = 0; i < statSums.Count; i++)
            {
                if (i % 3 == 0)
                {
                    if (i > 0) { row++; row += 2; row += rowEnd; }
                    colOffset = startColOffset;
                    rowsForBorders.Add(row);
                    if (isPDF)
                    {
                        CellRange cell = workSheet.Cells.GetSubrangeRelative(row, colOffset, 1, rowEnd);
                        cell.Merged = true;
                        WriteData(nameHeader, row, colOffset);
                        WriteData(valueHeader, row + rowEnd, colOffset);
                        WriteData(countHeader, row + rowEnd + 1, colOffset);
                        colOffset++;
                    }
                    else
                    {
                        WriteData(nameHeader, row, colOffset);
                        WriteData(valueHeader, row + 1, colOffset++);
                        WriteData(countHeader, row + 2, colOffset++);
                    }
                }

                name = statSums[i].Description;
                value = DateTimeUtils.FormatTime(statSums[i].StatSum);
                cnt = statSums[i].StatCount.ToString();

                // In PDF, each item takes two merged columns: its name spans rowEnd rows, and its
                // value and count sit in the rows below. Spreadsheet output uses one column per
                // item.
                if (isPDF)
                {
                    CellRange range = workSheet.Cells.GetSubrangeRelative(row, colOffset, 2, rowEnd);
                    range.Merged = true;
                    WriteData(name, row, colOffset);
                    range = workSheet.Cells.GetSubrangeRelative(row, colOffset, 2, rowEnd);
                    range.Merged = true;
                    WriteData(value, row + rowEnd, colOffset, 2);
                    WriteData(cnt, row + rowEnd + 1, colOffset, 2);
                    colOffset += 2;
                }
                else
                {
                    WriteData(name, row, colOffset);
                    WriteData(value, row + 1, colOffset);
                    WriteData(cnt, row + 2, colOffset++);
                }
            }
            row += rowEnd + 2;

            if (exportFormat.Equals(FileFormat.PDF))
            {
                for (int i = 0; i < rowsForBorders.Count; i++)
                {
                    int start = rowsForBorders[i];

                    int end = columnPercentage.Length - 1;
                    // The final partial band's border ends at startColOffset plus two columns per
                    // remaining item; for example, 4 items leave 1, giving column 6.
                    if (i == rowsForBorders.Count - 1 && statSums.Count % 3 > 0)
                    {
                        end = startColOffset + ((statSums.Count % 3) * 2);
                    }

                    workSheet.Cells.GetSubrangeAbsolute(start, startColOffset, start + rowEnd - 1, end).Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Blue), LineStyle.Thin);
                }

                // The header column of the whole block is bold, right-aligned and wrapped.
                CellRange range2 = workSheet.Cells.GetSubrangeAbsolute(firstRow, startColOffset, row, startColOffset);
                range2.Style.Font.Weight = 700;
                range2.Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                range2.Style.WrapText = true;
            }
            return row - firstRow;
        }
        #endregion

        private int GetStatisticTotal(Statistic statistic, Worktime worktime, int workObligation = 0)
        {
            // Returns the per-row figure for the statistic's count mode, or -1 for modes that give
            // none (the break-only cases and any unlisted mode). Callers treat a negative result
            // as "no figure". Example: ConstantAndSumTime with FixedHours 60 and sumtime 420 gives
            // 480.
            int result = -1;
            switch (statistic.HourCountMode)
            {
                case StatHoursCountType.SumForInterval: break; //add this in other sub interval worktime (scheduleId) 
                case StatHoursCountType.WorkObligation:
                    result = workObligation; break;
                case StatHoursCountType.WorkAndObligetionTime:
                    result = workObligation + worktime.sumtime; break;
                case StatHoursCountType.Varied:
                    //if this is there there will be worktimes with different statistics
                    break;
                case StatHoursCountType.ConstantHours:
                    result = statistic.FixedHours;
                    break;
                case StatHoursCountType.ConstantAndSumTime:
                    result = statistic.FixedHours + worktime.sumtime;
                    break;
                case StatHoursCountType.HandSum:
                    result = worktime.HandTime + worktime.sumtime; //total + hand stamp
                    break;
                case StatHoursCountType.HourFund:
                    //all in hour fund
                    break;
                case StatHoursCountType.WorkTime:
                    //all in worktime or default
                    break;
                case StatHoursCountType.MonthlySum:
                    //sums from month period
                    break;
                case StatHoursCountType.SliceConstSumTime:
                    break;
            }
            return result;
        }

        private int AddUserStatisticsLegend()
        {
            // Starts at currentWsRow, which GenerateReport has set to the row after the user's
            // block. Writes a centred title row and one wrapped text row, each spanning 11
            // columns, and returns the next free row.
            int row = currentWsRow;
            WriteData(TranslationManager.Translate("ta_legend", "Legend", reportLang), row, 0, columnPercentage.Length);
            workSheet.Cells.GetSubrangeRelative(row, 0, columnPercentage.Length, 1).Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
            workSheet.Cells.GetSubrangeRelative(row, 0, columnPercentage.Length, 1).Style.WrapText = true;

            row++;
            string text = string.Empty;
            // Entries read "name - description", using figure spaces around the dash, and are
            // joined by ten spaces. For example, name SL with description Sick leave gives "SL -
            // Sick leave". An empty legend still writes an empty row.
            if (userStatisticsLegend?.Count > 0)
                text = string.Join("          ", userStatisticsLegend.Select(entry => entry.Key + "\u2007-\u2007" + entry.Value));

            WriteData(text, row, 0, columnPercentage.Length);
            workSheet.Cells.GetSubrangeRelative(row, 0, columnPercentage.Length, 1).Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
            workSheet.Cells.GetSubrangeRelative(row, 0, columnPercentage.Length, 1).Style.WrapText = true;
            // Recorded so that in PDF this row is auto-fitted to its wrapped text instead of
            // taking the fixed row height.
            legendRows.Add(row);
            row++;

            return row;
        }


        #endregion
    }
}
