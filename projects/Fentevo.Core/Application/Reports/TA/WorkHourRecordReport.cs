/*
 * Builds a time-attendance spreadsheet with GemBox for a date range. For each time-attendance user
 * it writes a two-part table: a daily work-hour breakdown on the left and presence and unpaid
 * absence on the right. A day-by-day total for all users and a per-worker total follow, written
 * into rows reserved near the top of the sheet. GenerateReport drives the run: it translates
 * labels, loads statistic groups from settings and calls AddDataForUser per user, which folds each
 * day into the shared DayWorkHours and WorkHoursPerUser lists. Two row cursors, currentWsRow and
 * currentWsSummaryRow, hold the layout, so the summaries can only be written after all users.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using GemBox.Spreadsheet;
using Fentevo.Application.Repositories;
using Fentevo.Application.Managers;
using Fentevo.Application.TA;
using Fentevo.Domain.TA;
using Fentevo.Application.Repositories.TA;
using Fentevo.FentevoLib;

namespace Fentevo.Application.Reports.TA {
    /// <summary>
    /// Nothing resets the row cursors, saldo sums, base obligation or summary lists, so a second
    /// GenerateReport call on the same instance would continue from the first run's positions and
    /// totals. Let N be the number of additional statistic columns. Column positions shared by all
    /// writers are: date 2, day 3, total 4, excess/shortage 5, overtime 6, five leave kinds 7..11,
    /// additional columns 12..11+N, business trip 12+N and sum 13+N. A gap column sits at 14+N, the
    /// right table takes 15+N..23+N, and two text/legend columns take 24+N and 25+N.
    /// </summary>
    public class WorkHourRecordReport : ReportBase {

        #region Variables

        private const string reportName = "WorkHourRecordReport";
        private const int defaultColWidth = 20;
        /// <summary>
        /// Number of leading columns (indices 0..11) whose widths come before the additional
        /// statistic columns; also the zero-based column of the first additional statistic.
        /// </summary>
        private const int fixedColumnsCount = 12;

        /// <summary>
        /// Pixel widths for a sheet with no additional columns: 26 entries. The first
        /// fixedColumnsCount go to columns 0..11. GenerateReport shifts the remaining 14 right past
        /// the additional columns, so they cover columns 12+N to 25+N.
        /// </summary>
        private int[] columnWidth = { 
                26
                ,25
                ,89
                ,33
                
                ,56
                ,61
                ,61
                ,45
                ,45
                ,51
                ,54
                ,54
                ,54
                ,54
                
                ,175
                ,61
                ,68
                ,61
                ,61
                
                ,65
                ,61
                ,61
                ,61
                ,87
                ,155
                ,104
            };
        /// <summary>
        /// Pixel width given to each additional statistic column, whether it holds a statistic
        /// value or a formula.
        /// </summary>
        private int additionalColumnWidth = 142;

        /// <summary>
        /// Inclusive date range of the report: AddDataForUser walks it one day at a time, and the
        /// headers print the month and year of the start.
        /// </summary>
        private DateTime reportPeriodStart = DateTime.MinValue;
        private DateTime reportPeriodEnd = DateTime.MinValue;
        /// <summary>
        /// Zero-based worksheet row cursors, which is why formulas use row + 1. currentWsRow moves
        /// through the per-user tables. currentWsSummaryRow starts at the block GenerateReport
        /// reserves above them and moves through the two summary tables.
        /// </summary>
        private int currentWsRow = 1;
        private int currentWsSummaryRow = 1;

        /// <summary>
        /// Read only once, in GenerateReport, which sets it to landscape just before the check.
        /// </summary>
        private PageOrientation pageOrientation = PageOrientation.portrait;
        /// <summary>
        /// Kept so that column widths and row heights are skipped for CSV output.
        /// </summary>
        private FileFormat exportFormat;

        /// <summary>
        /// Fill colours. dayOffColor marks weekend/holiday rows and the legend. leaveColor marks
        /// leave texts. plusTimeColor marks excess, overtime and presence above the obligation.
        /// minusTimeColor marks shortage, presence below the obligation and a user total that
        /// differs from the base obligation.
        /// </summary>
        private readonly SpreadsheetColor dayOffColor = SpreadsheetColor.FromArgb(255, 152, 204);
        private readonly SpreadsheetColor leaveColor = SpreadsheetColor.FromArgb(255, 255, 0);
        private readonly SpreadsheetColor plusTimeColor = SpreadsheetColor.FromArgb(146, 208, 80);
        private readonly SpreadsheetColor minusTimeColor = SpreadsheetColor.FromArgb(255, 0, 0);

        /// <summary>
        /// Named document styles created by SetupReportStyles. Cells refer to them through their
        /// Name, so they have to exist before the first write that uses them.
        /// </summary>
        private Style boldFont;
        private Style boldNameLeft;
        private Style boldDateRight;
        private Style offDayBackground;
        private Style centeredText;
        private Style centerAndNumber;
        private Style boldAndCentered;
        private Style alignRight;
        private Style alignLeft;
        private Style alignRightAndNumber;

        /// <summary>
        /// Translated labels filled by TranslateKeywords before any worksheet writing starts.
        /// </summary>
        private string WorkerString;
        private string MonthString;

        /// <summary>
        /// Three-character weekday abbreviations returned by GetShortDayName for the day column.
        /// </summary>
        private string Monday;
        private string Tuesday;
        private string Wednesday;
        private string Thursday;
        private string Friday;
        private string Saturday;
        private string Sunday;

        private string RecordOfWorkHours;
        private string RecordOfPresenceAtWork;

        private string SumTranslated;
        private string PlusMinusTranslated;
        private string PlusMinusHoursTranslated;
        private string OvertimeTranslated;
        private string LeaveTranslated;
        private string RegularLeaveTranslated;
        private string ExceptionLeaveTranslated;
        private string PaternityLeaveTranslated;
        private string MaternityLeaveTranslated;
        private string SickLeaveTranslated;
        private string BusinessTripTranslated;
        private string StatusMonthStart;
        private string StatusMonthEnd;
        private string ArrivalTranslated;
        private string PersonLeaveTranslated;
        private string MinusTranslated;
        private string PlusTranslated;
        private string TotalTranslated;
        private string WeekendOrHolidayTranslated;
        private string UnpaidAbsenceDuringWorkTime;
        private string DateTranslated;
        private string DayTranslated;
        private string PresenceFromTimeAttendance;
        private string WorkObligationTranslated;
        /// <summary>
        /// Two header lines for the obligation column of the right table, cut from
        /// WorkObligationTranslated by TranslateKeywords.
        /// </summary>
        private string[] WorkObligationSplit;
        /// <summary>
        /// Configured company name in upper case: it heads the sum column and stands in for a
        /// person's name in the summary captions.
        /// </summary>
        private string CompanyName;
        /// <summary>
        /// Row of the work-obligation label at the top. The value is written there only after all
        /// users are processed, because it comes from the first user's total.
        /// </summary>
        private int WorkObligationRow;
        /// <summary>
        /// Running sums of the start and end balances (minutes) of every processed user, shown in
        /// both summary footers.
        /// </summary>
        private int SummaryStartSaldo;
        private int SummaryEndSaldo;
        /// <summary>
        /// -1 until the first time-attendance user is processed. After that it holds that user's
        /// total obligation in minutes, which is printed at the top and compared with each user's
        /// worked total.
        /// </summary>
        private int baseWorkObligation = -1;

        /// <summary>
        /// All statistics loaded from the repository; worktimes are matched to them by id.
        /// </summary>
        private List<Statistic> AllStatistics;
        /// <summary>
        /// Rest-day statistics (holiday and weekend from the TA settings); a worktime with one of
        /// them marks its day as a day off.
        /// </summary>
        private List<Statistic> RestDayStatistics;
        /// <summary>
        /// Statistic groups filled from comma-separated settings; each group feeds one column of
        /// the left table in AddDataForUser.
        /// </summary>
        private List<Statistic> BusinessTripStatistics;
        private List<Statistic> OvertimeStatistics;
        private List<Statistic> ExceptionalLeaveStatistics;
        private List<Statistic> MaternityLeaveStatistics;
        private List<Statistic> PaternityLeaveStatistics;
        /// <summary>
        /// Statistics whose minutes are collected per day into the additional columns, including
        /// those referenced by formula columns.
        /// </summary>
        private List<Statistic> AdditionalStatistics;
        /// <summary>
        /// One entry per additional statistic, added with 0 when the statistic is registered.
        /// </summary>
        private Dictionary<Statistic, int> AdditionalStatisticSums;
        /// <summary>
        /// Expression texts of formula columns: a header name found here is written as a
        /// spreadsheet formula instead of a value.
        /// </summary>
        private List<string> AdditionalStatisticFormulas;
        /// <summary>
        /// Maps each expression to its template, in which each resolved operand has become a column
        /// letter followed by the {{row}} placeholder, e.g. M{{row}}+N{{row}}.
        /// </summary>
        private Dictionary<string, string> AdditionalStatisticFormulaTemplates;
        /// <summary>
        /// Parallel lists where entry i describes column fixedColumnsCount + i. Headers holds the
        /// top caption (statistic description or formula caption). HeaderNames holds the statistic
        /// name or expression, shown on the third header row and used as the lookup key.
        /// </summary>
        private List<string> AdditionalStatisticsHeaders;
        private List<string> AdditionalStatisticsHeaderNames;

        /// <summary>
        /// One summary item per processed user, in processing order, for the per-worker table.
        /// </summary>
        private List<UserWorkHoursItem> WorkHoursPerUser = new List<UserWorkHoursItem>();
        /// <summary>
        /// Per-date totals across all users, in the order dates are first seen, for the day-by-day
        /// table.
        /// </summary>
        private List<DayWorkHoursItem> DayWorkHours = new List<DayWorkHoursItem>();

        private IMessageLog log = MessageLogFactory.GetMessageLogger();

        #endregion

        #region Properties
        #endregion

        #region Constructors
        public WorkHourRecordReport(ReportCreatorInfo creatorInfo)
            : base(creatorInfo) {
        }
        #endregion

        /// <summary>
        /// Runs the whole report and returns the output file name, or null when building the sheet
        /// throws. TranslateKeywords and LoadStatisticsForReport run first because every writer
        /// reads the labels and the number of additional columns. The summaries are written last
        /// because they read totals collected from every user. A failure while saving is only
        /// logged, so the name is returned in that case too.
        /// </summary>
        public string GenerateReport(List<User> users, DateTime start, DateTime stop, FileFormat OutputFormat) {

            this.Log(Message.MESSAGE_GENERAL_INFO, reportName, "Generate start");
            this.exportFormat = OutputFormat;
            string outputPath = string.Empty;
            this.reportPeriodStart = start;
            this.reportPeriodEnd = stop;

            // Labels and statistic groups must be ready before any writing: headers, column
            // positions and widths all depend on AdditionalStatisticsHeaderNames.Count.
            this.TranslateKeywords();
            this.LoadStatisticsForReport();

            // Landscape is chosen unconditionally here, so the check below clears the portrait
            // flag on each run.
            this.pageOrientation = PageOrientation.landscape;

            try {
                // The worksheet is named after the translated report caption; gridlines are turned
                // on for printing.
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = true;
                // Styles are created before the first WriteData that refers to them by name.
                this.SetupReportStyles();

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("ta_record_of_work_hours", "Record of work hours", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                if (this.pageOrientation == PageOrientation.landscape)
                    workSheet.PrintOptions.Portrait = false;

                // Top of the sheet: month and year of the period start in bold on the first row,
                // with a larger font for the whole row.
                this.WriteData(GetMonthAndYear(start), this.currentWsRow, 2, 2, boldFont.Name);
                workSheet.Rows[this.currentWsRow++].Style.Font.Size = 280;
                
                // The obligation label goes on the next row; its value is filled in only after all
                // users, at WorkObligationRow, column 4.
                this.WriteData(this.WorkObligationTranslated + ":", this.currentWsRow, 2, 0);
                this.WorkObligationRow = this.currentWsRow;

                // One empty row separates the title block from the reserved summary area.
                this.currentWsRow += 2;

                // Both summaries will be written from here on, so their rows are reserved now and
                // the user tables start below them.
                this.currentWsSummaryRow = this.currentWsRow;

                int timeAttendanceUserCount = users.Where(u => u.IsTimeAttendance).Count();
                // Rows reserved for the day-by-day summary: 6 caption and header rows, one row per
                // day (TotalDays + 1), and the footer row plus a gap. For a 1st-to-31st period
                // TotalDays is 30, giving 6 + 30 + 2 = 38. With 5 time-attendance users the
                // per-worker summary needs 6 + 5 + 2 = 13, so the user tables start 38 + 2 + 13 =
                // 53 rows lower. The cast drops any partial day.
                int userTableRowCount = 6 + (int)(stop - start).TotalDays + 2;
                int summaryTableRowCount = 6 + timeAttendanceUserCount + 2;
                this.currentWsRow += userTableRowCount + 2 + summaryTableRowCount;

                // Only time-attendance users get a table. The user's write lock is held while that
                // user's table is built, and the using block releases it even if AddDataForUser
                // throws.
                foreach (User user in users) {
                    if (user.IsTimeAttendance) {
                        using (user.Locker.ObjectWriteLock()) {
                            this.AddDataForUser(user);
                        }
                    }
                }

                // The base obligation is in minutes and integer division prints whole hours:
                // 10,050 minutes appears as 167. If no time-attendance user was processed it is
                // still -1, and -1 / 60 prints 0.
                this.WriteData(this.baseWorkObligation/60, this.WorkObligationRow, 4, 0, this.alignLeft.Name);

                // Summaries come after the user loop because they read DayWorkHours,
                // WorkHoursPerUser and the summed balances.
                this.ShowDayByDayWorkHourSummary();
                this.ShowWorkerPeriodWorkHourSummary();

                // Computes the formula cells added for formula columns before the file is saved.
                workSheet.Calculate();

                // CSV has no column widths or row heights, so sizing is skipped for it.
                if (this.exportFormat != FileFormat.csv) {
                    // Builds one width per column: the 12 leading widths, then
                    // additionalColumnWidth for each additional column, then the other 14 widths.
                    // With two additional columns the array has 28 entries: columns 12 and 13 get
                    // 142 pixels, and column 14 gets columnWidth[12].
                    int[] aggregatedColumnWidth = new int[this.columnWidth.Length + this.AdditionalStatisticsHeaderNames.Count];
                    int[] additionalColumnWidthArr = new int[this.AdditionalStatisticsHeaderNames.Count];
                    for (int i = 0; i < additionalColumnWidthArr.Length; i++) {
                        additionalColumnWidthArr[i] = this.additionalColumnWidth;                      
                    }
                    Array.Copy(this.columnWidth, aggregatedColumnWidth, fixedColumnsCount);
                    Array.Copy(additionalColumnWidthArr, 0, aggregatedColumnWidth, fixedColumnsCount, additionalColumnWidthArr.Length);
                    // Copies the tail of columnWidth (from index fixedColumnsCount) to just after
                    // the additional widths, shifting the business trip, sum and right-table
                    // widths by N.
                    Array.Copy(this.columnWidth, fixedColumnsCount, aggregatedColumnWidth, fixedColumnsCount + additionalColumnWidthArr.Length, this.columnWidth.Length - fixedColumnsCount);

                    for (int i = 0; i < aggregatedColumnWidth.Length; i++) {
                        this.workSheet.Columns[i].SetWidth(aggregatedColumnWidth[i], LengthUnit.Pixel);
                    }

                    // Each row in the sheet at this point gets the same fixed height.
                    foreach (var ro in this.workSheet.Rows) {
                        ro.SetHeight(0.53, LengthUnit.Centimeter);
                    }
                }

                // File name: report name, current year and month, and a millisecond UTC timestamp,
                // with the format name as extension.
                outputPath = "WorkHourRecordReport_" 
                            + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat.ToString();
                // Save errors are logged and not rethrown, so outputPath is returned even when
                // saving failed.
                try {
                    this.Save(outputPath, OutputFormat);
                    this.Log(Message.MESSAGE_GENERAL_INFO, reportName, "Generation successfully finished");
                } catch (Exception ex) {
                    this.Log(Message.MESSAGE_ERROR, reportName, "Error saving report: " + ex.Message, ex);
                }

            } catch (Exception e) {
                // Any failure while building the sheet is logged and ends the run with a null
                // result.
                this.Log(Message.MESSAGE_ERROR, reportName, e.Message, e);
                return null;
            }

            return outputPath;
        }

        /// <summary>
        /// Builds one user's table: three header rows, a totals row, one row per day of the period
        /// and a footer row. Each day's worktimes are sorted by statistic group into a
        /// UserDayTotalItem that is written at once. The items are summed into a UserWorkHoursItem
        /// added to WorkHoursPerUser, and each day is merged into DayWorkHours. It also sets
        /// baseWorkObligation from the first user and adds to the summary balances. It relies on
        /// LoadStatisticsForReport, TranslateKeywords and SetupReportStyles having run.
        /// </summary>
        public void AddDataForUser(User user) {

            // int.MinValue means no counted worktime has given a balance yet; it becomes 0 in the
            // summary item if that stays so.
            int workTimeSaldoStart = int.MinValue;
            int workTimeSaldoEnd = int.MinValue;

            TAWorktimesNavigator navigator = new TAWorktimesNavigator(user.Id, this.reportPeriodStart, this.reportPeriodEnd);
            // One blank row separates this table from the previous content.
            this.currentWsRow++;
            List<UserDayTotalItem> userTableDataForDualVerification = new List<UserDayTotalItem>();

            // UserHeaders writes three caption rows and moves currentWsRow past them.
            this.UserHeaders(user);

            // First of the three header rows; both header writers and DrawUserTableBorders take
            // their positions from it.
            int tableDataStartRow = this.currentWsRow;

            this.LeftTableHeader(this.currentWsRow);

            // The right table starts at 15 + N, leaving column 14 + N empty between the tables.
            int headerOffset = 15 + this.AdditionalStatisticsHeaderNames.Count;
            this.RightTableHeader(headerOffset);

            // The third header row is also the left table's totals row (summaryRow). The day rows
            // start on the row after it.
            this.currentWsRow += 2;
            int summaryRow = this.currentWsRow;
            this.currentWsRow++;

            // Day number printed in the right table's first column, counting from 1 at the period
            // start.
            int day = 1;
            // Inclusive loop over the period; currentWsRow advances once per day at the end of the
            // body.
            for (DateTime date = this.reportPeriodStart; date <= this.reportPeriodEnd; date = date.AddDays(1)) {
                bool isWeekendOrHoliday = false;
                bool isWeekendOrHolidayBasedOnPresence = false;
                UserDayTotalItem dayItem = new UserDayTotalItem();
                List<Worktime> worktimes = navigator.GetWorktimes(date);
                dayItem.Date = date;
                // Weekday abbreviation from the translated names.
                dayItem.DayString = GetShortDayName(date.DayOfWeek);
                dayItem.Day = day++;

                //loop through relevant worktimes
                foreach (Worktime worktime in worktimes) {
                    // Worktimes whose statistic id is not among the loaded statistics are skipped
                    // entirely.
                    Statistic st = AllStatistics.FirstOrDefault(allStat => allStat.Id == worktime.StatId);
                    if (st == null)
                        continue;
                    // Normal and TriggeredIn records are classified here and NonPaidAbsence
                    // records in the else branch; records of any other type add nothing.
                    if (worktime.master == WorktimesRecordType.Normal || worktime.master == WorktimesRecordType.TriggeredIn) {
                        // A holiday or weekend statistic marks the day. It also keeps this and
                        // each later worktime of the day from adding to TotalMinutes and from
                        // setting obligation and presence. Otherwise a worktime tied to a place
                        // takes the day flag from the navigator's holiday and weekend checks for
                        // that place and date. That flag is assigned, not combined, so the last
                        // such worktime of the day decides it.
                        if (this.RestDayStatistics.Contains(st)) {
                            isWeekendOrHoliday = true;
                            isWeekendOrHolidayBasedOnPresence = true;  //we have to set it for the sum col so that working on a weekend does not ADD to the weekly sum
                        }
                        else if(worktime.EventInPlaceId > 0) //presence statistic, we show time at work only for presences in the org. unit
                            isWeekendOrHoliday = (navigator.IsHoliday(worktime.EventInPlaceId, worktime.startDay.Date, null) || navigator.IsWeekend(worktime.EventInPlaceId, worktime.startDay.Date, null));

                        // A statistic flagged NotCountInWorkObligation adds nothing to the daily
                        // total, even on a normal working day.
                        if (!st.NotCountInWorkObligation && !isWeekendOrHolidayBasedOnPresence) {  //do not include the working hours of weekends and holidays in the daily total
                            dayItem.TotalMinutes += worktime.DayTotal;
                        }

                        // Only the first matching group in this chain gets the minutes. The order
                        // is regular/old/previous leave, then absence without balance (also booked
                        // as regular leave), then sickness, business trip, overtime and
                        // exceptional leave. A statistic configured in two of these groups is
                        // therefore counted once.
                        if (st.CountLeave || st.CountOldLeave || st.CountPreviousLeave) { //regular leave
                            dayItem.NormalLeave += worktime.DayTotal;
                        } 
                        else if (st.isAbsent) {  //leave without balance
                            dayItem.NormalLeave += worktime.DayTotal;
                        }
                        else if(st.isSickness) {  //sickness
                            dayItem.SickLeave += worktime.DayTotal;
                        }
                        else if (this.BusinessTripStatistics.Contains(st)) { //business trip
                            dayItem.BusinessTrip += worktime.DayTotal;
                        }
                        else if (this.OvertimeStatistics.Contains(st)) { //overtime
                            dayItem.Overtime += worktime.DayTotal;
                        }
                        else if (this.ExceptionalLeaveStatistics.Contains(st)) { //exceptional leave is calculated separately from normal leaves
                            dayItem.ExceptionalLeave += worktime.DayTotal;
                        }

                        // Maternity, paternity and additional columns are checked independently of
                        // the chain above, so the same minutes can also appear in one of those
                        // columns.
                        if (this.MaternityLeaveStatistics.Contains(st)) { //mother leave
                            dayItem.MaternityLeave += worktime.DayTotal;
                        }
                        if (this.PaternityLeaveStatistics.Contains(st)) { //father leave
                            dayItem.PaternityLeave += worktime.DayTotal;
                        }

                        //any stat can be set to show as an additional column
                        if (this.AdditionalStatistics.Contains(st)) {
                            if (!dayItem.AdditionalStatistics.ContainsKey(st))
                                dayItem.AdditionalStatistics.Add(st, worktime.DayTotal);
                            else
                                dayItem.AdditionalStatistics[st] += worktime.DayTotal;
                        }

                        // Date, obligation, presence and balances are taken only from statistics
                        // that count in the work obligation.
                        if(!st.NotCountInWorkObligation) { //if the statistic is set to NOT count in work obligation, the like of vacation and unpaid absence start and end are not set
                            // Date is replaced by the worktime's startDay, which later becomes the
                            // key for merging into DayWorkHours.
                            dayItem.Date = worktime.startDay;
                            // Obligation and presence come only from Normal records on a day not
                            // marked by a rest-day statistic. A later such record of the same day
                            // overwrites these fields.
                            if (worktime.master == WorktimesRecordType.Normal && !isWeekendOrHolidayBasedOnPresence) {  //do not count working hours into work hour record and sums on weekends and holidays
                                dayItem.Date = worktime.startDay;
                                dayItem.WorkObligation = worktime.WorkObligation;
                                // Arrival and leave are minutes since midnight, e.g. 07:45 gives
                                // 465.
                                dayItem.PresenceArrival = (int)worktime.InTime.TimeOfDay.TotalMinutes;
                                dayItem.PresenceLeave = (int)worktime.OutTime.TimeOfDay.TotalMinutes;
                                // Seconds are dropped from both ends before subtracting, so
                                // 07:58:40 to 16:03:10 counts as 07:58 to 16:03, which is 485
                                // minutes. If either time is missing, PresenceSum keeps whatever
                                // it had.
                                if (worktime.InTime != DateTime.MinValue && worktime.OutTime != DateTime.MinValue) {
                                    DateTime InTime = new DateTime(worktime.InTime.Year, worktime.InTime.Month, worktime.InTime.Day, worktime.InTime.Hour, worktime.InTime.Minute, 0);
                                    DateTime OutTime = new DateTime(worktime.OutTime.Year, worktime.OutTime.Month, worktime.OutTime.Day, worktime.OutTime.Hour, worktime.OutTime.Minute, 0);
                                    TimeSpan durr = OutTime.Subtract(InTime);
                                    dayItem.PresenceSum = (int)durr.TotalMinutes;
                                }
                            }
                            // The start balance is the SaldoOnDay of the first counted worktime in
                            // the period; the end balance is that of the last one.
                            if (workTimeSaldoStart == int.MinValue)
                                workTimeSaldoStart = worktime.SaldoOnDay;
                            workTimeSaldoEnd = worktime.SaldoOnDay;
                        }
                    } else if (worktime.master == WorktimesRecordType.NonPaidAbsence) {  //unpaid absence
                        if (this.OvertimeStatistics.Contains(st)) {
                            dayItem.Overtime += worktime.sumtime;
                        }
                        else if(this.AdditionalStatistics.Contains(st)) {
                            if (!dayItem.AdditionalStatistics.ContainsKey(st))
                                dayItem.AdditionalStatistics.Add(st, worktime.sumtime);
                            else
                                dayItem.AdditionalStatistics[st] += worktime.sumtime;
                        }
                        else if (st.NotCountInWorkObligation) { //we are just concerned if this stat does not count in the work hour obligation
                            // The first such absence of a day sets start, end and length. Each
                            // later one adds its length to both end and sum instead of replacing
                            // the end. For example, 10:00–10:30 then 13:00–13:20 gives start 600,
                            // end 650 and sum 50.
                            if (dayItem.UnpaidAbsenceStart == 0 && dayItem.UnpaidAbsenceEnd == 0) {
                                dayItem.UnpaidAbsenceStart = (int)worktime.InTime.TimeOfDay.TotalMinutes;
                                dayItem.UnpaidAbsenceEnd = (int)worktime.OutTime.TimeOfDay.TotalMinutes;
                                if (worktime.InTime != DateTime.MinValue && worktime.OutTime != DateTime.MinValue) {
                                    DateTime InTime = new DateTime(worktime.InTime.Year, worktime.InTime.Month, worktime.InTime.Day, worktime.InTime.Hour, worktime.InTime.Minute, 0);
                                    DateTime OutTime = new DateTime(worktime.OutTime.Year, worktime.OutTime.Month, worktime.OutTime.Day, worktime.OutTime.Hour, worktime.OutTime.Minute, 0);
                                    TimeSpan durr = OutTime.Subtract(InTime);
                                    dayItem.UnpaidAbsenceSum = (int)durr.TotalMinutes;
                                }
                            } else {
                                if (worktime.InTime != DateTime.MinValue && worktime.OutTime != DateTime.MinValue) {
                                    DateTime InTime = new DateTime(worktime.InTime.Year, worktime.InTime.Month, worktime.InTime.Day, worktime.InTime.Hour, worktime.InTime.Minute, 0);
                                    DateTime OutTime = new DateTime(worktime.OutTime.Year, worktime.OutTime.Month, worktime.OutTime.Day, worktime.OutTime.Hour, worktime.OutTime.Minute, 0);
                                    TimeSpan durr = OutTime.Subtract(InTime);
                                    dayItem.UnpaidAbsenceEnd = dayItem.UnpaidAbsenceEnd + (int)durr.TotalMinutes;
                                    dayItem.UnpaidAbsenceSum = dayItem.UnpaidAbsenceSum + (int)durr.TotalMinutes;
                                }
                            }
                        }
                    }
                }

                // The day-off flag is set once all worktimes of the day are processed; it drives
                // the row fill and the summary colouring.
                dayItem.IsWeekendOrHoliday = isWeekendOrHoliday;

                // Excess or shortage is computed only for days with an obligation: TotalMinutes
                // minus obligation minus overtime. It stays 0 when that is 0. For example, 510
                // total, 480 obligation and 20 overtime gives +10; 450 total and 480 obligation
                // with no overtime gives -30.
                if(dayItem.WorkObligation >0) {
                    int tempplusminus = dayItem.TotalMinutes - dayItem.WorkObligation - dayItem.Overtime;
                    if(tempplusminus !=0)
                        dayItem.PlusMinus = tempplusminus;
                }

                // Sum is the counted time not covered by any leave kind or business trip: 480
                // total with 480 regular leave gives 0. DaySum is presence minus unpaid absence,
                // e.g. 485 − 50 = 435.
                dayItem.Sum = dayItem.TotalMinutes - (dayItem.NormalLeave + dayItem.ExceptionalLeave + dayItem.PaternityLeave + dayItem.MaternityLeave + dayItem.SickLeave + dayItem.BusinessTrip);
                dayItem.DaySum = dayItem.PresenceSum - dayItem.UnpaidAbsenceSum;
                
                // Writes at currentWsRow, which still points at this day's row.
                WriteUserDataToWorkSheet(dayItem);

                // The day-off fill covers the left table (2..13+N) and right-table columns
                // 15+N..21+N; the gap column stays unfilled.
                if (isWeekendOrHoliday) {
                    this.workSheet.Cells.GetSubrangeAbsolute(this.currentWsRow, 2, this.currentWsRow, 13 + this.AdditionalStatisticsHeaderNames.Count).Style.FillPattern.SetSolid(this.dayOffColor);
                    this.workSheet.Cells.GetSubrangeAbsolute(this.currentWsRow, 15 + this.AdditionalStatisticsHeaderNames.Count, this.currentWsRow, 21 + this.AdditionalStatisticsHeaderNames.Count).Style.FillPattern.SetSolid(this.dayOffColor);
                }

                // Adds the leave and excess/shortage texts and the presence colouring on the same
                // row.
                AddDaySpecialData(dayItem);

                // Items are kept so the totals below are summed from the same values that were
                // written.
                userTableDataForDualVerification.Add(dayItem);

                this.currentWsRow++;
            }

            // Right-table footer totals in minutes.
            int userTotalWorkObligation = 0;
            int userTotalPresenceSum = 0;
            int userTotalUnpaidAbsenceSum = 0;
            int userTotalDaySum = 0;
            bool showLeaveHeader = false;
            bool showOvertimeHeader = false;
            bool showPlusHeader = false;
            bool showMinusHeader = false;
            // Balances fall back to 0 when no counted worktime set them.
            UserWorkHoursItem summaryItem = new UserWorkHoursItem() { UserId = user.Id, FullName = user.Firstname + " " + user.Lastname, PeriodStartSaldo = workTimeSaldoStart == int.MinValue ? 0 : workTimeSaldoStart, PeriodEndSaldo = workTimeSaldoEnd == int.MinValue ? 0 : workTimeSaldoEnd };

            // Sums the day items into the user's summary and the right-table totals. It also
            // decides which legend cells to show: a legend appears as soon as one day has that
            // kind of value. Business trip minutes do not turn on the leave legend.
            foreach (UserDayTotalItem dayItem in userTableDataForDualVerification) {
                userTotalWorkObligation += dayItem.WorkObligation;                
                userTotalPresenceSum += dayItem.PresenceSum;
                userTotalUnpaidAbsenceSum += dayItem.UnpaidAbsenceSum;                
                userTotalDaySum += dayItem.Sum;

                summaryItem.TotalMinutes += dayItem.TotalMinutes;
                summaryItem.PlusMinus += dayItem.PlusMinus;
                summaryItem.Overtime += dayItem.Overtime;
                summaryItem.AllLeave += dayItem.NormalLeave;
                summaryItem.ExceptionalLeave += dayItem.ExceptionalLeave;
                summaryItem.PaternityLeave += dayItem.PaternityLeave;
                summaryItem.MaternityLeave += dayItem.MaternityLeave;
                summaryItem.SickLeave += dayItem.SickLeave;
                summaryItem.BusinessTrip += dayItem.BusinessTrip;
                summaryItem.Sum += dayItem.Sum;
                //again, the additional columns
                foreach (KeyValuePair<Statistic, int> statKey in dayItem.AdditionalStatistics) {
                    if (summaryItem.AdditionalStatistics.ContainsKey(statKey.Key)) 
                        summaryItem.AdditionalStatistics[statKey.Key] += statKey.Value;
                    else
                        summaryItem.AdditionalStatistics.Add(statKey.Key, statKey.Value);
                }

                if (dayItem.PlusMinus > 0)
                    showPlusHeader = true;
                if (dayItem.PlusMinus < 0)
                    showMinusHeader = true;

                if (dayItem.NormalLeave > 0 || dayItem.ExceptionalLeave > 0 || dayItem.PaternityLeave > 0 || dayItem.MaternityLeave > 0 || dayItem.SickLeave > 0)
                    showLeaveHeader = true;

                if (dayItem.Overtime > 0)
                    showOvertimeHeader = true;

                // Every day of every user is merged into DayWorkHours for the day-by-day summary.
                this.AddDayWorkHourDataForSummary(dayItem);

            }

            // Only the first processed time-attendance user sets the base obligation, even when
            // its total is 0; later users are compared against it.
            if (this.baseWorkObligation == -1)
                this.baseWorkObligation = userTotalWorkObligation;

            // Balances of all users are summed for the two summary footers.
            this.SummaryStartSaldo += summaryItem.PeriodStartSaldo;
            this.SummaryEndSaldo += summaryItem.PeriodEndSaldo;
            this.WorkHoursPerUser.Add(summaryItem);

            // LeftTableSummary reads baseWorkObligation for its highlight, so it has to run after
            // the base is set above.
            this.LeftTableSummary(summaryRow, summaryItem);

            // currentWsRow now points at the row after the last day. The footer writers below all
            // use that row.
            int tableDataEndRow = currentWsRow - 1;

            // The fourth argument is the sum of the left table's Sum over the days, written under
            // column 23 + N.
            this.RightTableFooter(userTotalWorkObligation,userTotalPresenceSum,userTotalUnpaidAbsenceSum,userTotalDaySum);

            // Legend captions go on the second and third header rows beside the right table.
            this.RightTableDetailHeaders(showLeaveHeader, showPlusHeader, showOvertimeHeader, showMinusHeader, summaryRow);
            this.RightTableDetailedTexts(summaryItem);
            this.LeftTableFooter(summaryItem.PeriodStartSaldo, summaryItem.PeriodEndSaldo);

            // Borders span from the first header row to the last day row; the footer boxes are
            // drawn on the row after.
            this.DrawUserTableBorders(tableDataStartRow, tableDataEndRow);

            // Two rows of space, then a page break at that row to separate this user's table from
            // the next.
            this.currentWsRow += 2;
            this.AddPageBreak(this.currentWsRow);
        }

        /// <summary>
        /// Adds one user's day to the shared per-date total, creating the entry the first time a
        /// Date value is seen. Entries match on the exact DateTime, which AddDataForUser may have
        /// replaced with a worktime's startDay. The weekend/holiday flag comes from whichever
        /// user's day created the entry. The list keeps first-seen order, which becomes the row
        /// order of the day-by-day table.
        /// </summary>
        private void AddDayWorkHourDataForSummary(UserDayTotalItem item) {
            DayWorkHoursItem dayHourItem = this.DayWorkHours.FirstOrDefault(dwh => dwh.Date == item.Date);
            if (dayHourItem == null) {
                dayHourItem = new DayWorkHoursItem() { Date = item.Date, DayName = item.DayString, IsWeekendOrHoliday = item.IsWeekendOrHoliday };
                this.DayWorkHours.Add(dayHourItem);
            }
            dayHourItem.TotalMinutes += item.TotalMinutes;
            dayHourItem.PlusMinus += item.PlusMinus;
            dayHourItem.Overtime += item.Overtime;
            dayHourItem.AllLeave += item.NormalLeave;
            dayHourItem.ExceptionalLeave += item.ExceptionalLeave;
            dayHourItem.PaternityLeave += item.PaternityLeave;
            dayHourItem.MaternityLeave += item.MaternityLeave;
            dayHourItem.SickLeave += item.SickLeave;
            dayHourItem.BusinessTrip += item.BusinessTrip;
            dayHourItem.Sum += item.Sum;
            // Additional minutes are merged per Statistic key, as in the per-user totals.
            foreach (KeyValuePair<Statistic, int> statKey in item.AdditionalStatistics) {
                if (dayHourItem.AdditionalStatistics.ContainsKey(statKey.Key))
                    dayHourItem.AdditionalStatistics[statKey.Key] += statKey.Value;
                else
                    dayHourItem.AdditionalStatistics.Add(statKey.Key, statKey.Value);
            }
        }

        /// <summary>
        /// Writes one day row at currentWsRow. Left-table amounts are decimal hours from
        /// MinutesToExcelValue, and zero values leave the cell empty. Right-table values are h:mm
        /// text from MinutesToString and are written even when zero, so they show 0:00.
        /// </summary>
        private void WriteUserDataToWorkSheet(UserDayTotalItem dayItem) {
            // Date in day.month.year form, from the item's Date, which may be a worktime's
            // startDay.
            this.WriteData(dayItem.Date.ToString("dd.MM.yyyy"), this.currentWsRow, 2, 0, this.centeredText.Name);
            this.WriteData(dayItem.DayString, this.currentWsRow, 3, 0, this.centeredText.Name);
            if (dayItem.TotalMinutes != 0)
                this.WriteData(this.MinutesToExcelValue(dayItem.TotalMinutes), this.currentWsRow, 4, 0, this.centerAndNumber.Name);
            if (dayItem.PlusMinus != 0)
                this.WriteData(this.MinutesToExcelValue(dayItem.PlusMinus), this.currentWsRow, 5, 0, this.centerAndNumber.Name);
            if (dayItem.Overtime != 0)
                this.WriteData(this.MinutesToExcelValue(dayItem.Overtime), this.currentWsRow, 6, 0, this.centerAndNumber.Name);
            if (dayItem.NormalLeave != 0)
                this.WriteData(this.MinutesToExcelValue(dayItem.NormalLeave), this.currentWsRow, 7, 0, this.centerAndNumber.Name);
            if (dayItem.ExceptionalLeave != 0)
                this.WriteData(this.MinutesToExcelValue(dayItem.ExceptionalLeave), this.currentWsRow, 8, 0, this.centerAndNumber.Name);
            if (dayItem.PaternityLeave != 0)
                this.WriteData(this.MinutesToExcelValue(dayItem.PaternityLeave), this.currentWsRow, 9, 0, this.centerAndNumber.Name);
            if (dayItem.MaternityLeave != 0)
                this.WriteData(this.MinutesToExcelValue(dayItem.MaternityLeave), this.currentWsRow, 10, 0, this.centerAndNumber.Name);
            if (dayItem.SickLeave != 0)
                this.WriteData(this.MinutesToExcelValue(dayItem.SickLeave), this.currentWsRow, 11, 0, this.centerAndNumber.Name);

            //columns for statistics that are set up in additional statistics written after the fixed ones
            int summaryColumnIndex = fixedColumnsCount;
            // Walks the additional columns in header order so each value lands at
            // fixedColumnsCount plus its header index.
            foreach (string additionalStat in this.AdditionalStatisticsHeaderNames) {
                // A formula column gets its template with {{row}} replaced by the 1-based
                // spreadsheet row. For example, M{{row}}+N{{row}} on row index 40 becomes
                // =M41+N41.
                if (this.AdditionalStatisticFormulas.Contains(additionalStat)) {
                    string formula = this.AdditionalStatisticFormulaTemplates[additionalStat].Replace("{{row}}", (this.currentWsRow+1).ToString());
                    this.workSheet.Rows[this.currentWsRow].Cells[summaryColumnIndex].Style = this.centerAndNumber;
                    this.workSheet.Rows[this.currentWsRow].Cells[summaryColumnIndex].Formula = "=" + formula;
                } else {
                    // Other additional columns find the day's value by statistic name. A statistic
                    // with no minutes that day leaves the cell empty.
                    Statistic stat = dayItem.AdditionalStatistics.Keys.FirstOrDefault(adstat => adstat.Name == additionalStat);
                    if (stat != null && dayItem.AdditionalStatistics[stat] != 0) {
                        WriteData(this.MinutesToExcelValue(dayItem.AdditionalStatistics[stat]), this.currentWsRow, summaryColumnIndex, 1, this.centerAndNumber.Name);
                    }
                }
                summaryColumnIndex++;
            }

            // Business trip goes at 12 + N and the sum at 13 + N. The index advances even when the
            // value is 0, so the sum stays in its own column.
            if (dayItem.BusinessTrip != 0) {
                this.WriteData(this.MinutesToExcelValue(dayItem.BusinessTrip), this.currentWsRow, summaryColumnIndex, 0, this.centerAndNumber.Name);
            }
            summaryColumnIndex++;
            if (dayItem.Sum != 0) {
                this.WriteData(this.MinutesToExcelValue(dayItem.Sum), this.currentWsRow, summaryColumnIndex, 0, this.centerAndNumber.Name);
            }

            //RIGHT TABLE

            summaryColumnIndex += 2;

            // After skipping the gap column, the right table starts at 15 + N with nine columns:
            // day number, obligation, arrival, leave, presence sum, unpaid start, unpaid end,
            // unpaid sum and day sum, ending at 23 + N.
            this.WriteData(dayItem.Day, this.currentWsRow, summaryColumnIndex++, 1, this.centeredText.Name);
            this.WriteData(MinutesToString(dayItem.WorkObligation), this.currentWsRow, summaryColumnIndex++, 1, this.centeredText.Name);
            this.WriteData(MinutesToString(dayItem.PresenceArrival), this.currentWsRow, summaryColumnIndex++, 1, this.centeredText.Name);
            this.WriteData(MinutesToString(dayItem.PresenceLeave), this.currentWsRow, summaryColumnIndex++, 1, this.centeredText.Name);
            this.WriteData(MinutesToString(dayItem.PresenceSum), this.currentWsRow, summaryColumnIndex++, 1, this.centeredText.Name);
            this.WriteData(MinutesToString(dayItem.UnpaidAbsenceStart), this.currentWsRow, summaryColumnIndex++, 1, this.centeredText.Name);
            this.WriteData(MinutesToString(dayItem.UnpaidAbsenceEnd), this.currentWsRow, summaryColumnIndex++, 1, this.centeredText.Name);
            this.WriteData(MinutesToString(dayItem.UnpaidAbsenceSum), this.currentWsRow, summaryColumnIndex++, 1, this.centeredText.Name);
            this.WriteData(MinutesToString(dayItem.DaySum), this.currentWsRow, summaryColumnIndex++, 1, this.centeredText.Name);
            
        }

        /// <summary>
        /// Fills the two text columns at 24 + N and 25 + N for the current row and colours the
        /// presence cells. The leave text lists each positive kind as "label: hours h; ". The
        /// excess/shortage text shows the absolute hours, e.g. -90 minutes gives "Shortage: 1.5 h;
        /// " on red. Empty texts are still written but get no fill.
        /// </summary>
        private void AddDaySpecialData(UserDayTotalItem dayItem) {
            bool colorSet = false;
            string leaveExportStr = string.Empty;
            // The local leaveColor hides the field of the same name; inside this method the field
            // is reached as this.leaveColor.
            SpreadsheetColor leaveColor = SpreadsheetColor.FromArgb(255, 255, 255);
            string plusMinusStr = string.Empty;
            SpreadsheetColor plusMinusColor = SpreadsheetColor.FromArgb(255, 255, 255);
            if (dayItem.PlusMinus != 0) {
                if (dayItem.PlusMinus > 0) {
                    plusMinusStr += this.PlusTranslated + ": ";
                    plusMinusColor = this.plusTimeColor;
                } else {
                    plusMinusStr += this.MinusTranslated + ": ";
                    plusMinusColor = this.minusTimeColor;
                }

                plusMinusStr += this.MinutesToExcelValue(Math.Abs(dayItem.PlusMinus)).ToString() + " h; ";
            }
            if (dayItem.Overtime > 0) {
                leaveExportStr += this.OvertimeTranslated + ": " + this.MinutesToExcelValue(dayItem.Overtime).ToString() + " h; ";
                // Overtime's green takes priority: colorSet stops any leave kind below it from
                // replacing the colour.
                leaveColor = this.plusTimeColor;
                colorSet = true;
            }
            if (dayItem.NormalLeave > 0) {
                leaveExportStr += this.RegularLeaveTranslated + ": " + this.MinutesToExcelValue(dayItem.NormalLeave).ToString() + " h; ";
                // Without overtime, the first leave kind present sets the yellow fill; the others
                // only add text.
                if (!colorSet) {
                    leaveColor = this.leaveColor;
                    colorSet = true;
                }
            }
            if (dayItem.ExceptionalLeave > 0) {
                leaveExportStr += this.ExceptionLeaveTranslated + ": " + this.MinutesToExcelValue(dayItem.ExceptionalLeave).ToString() + " h; ";
                if (!colorSet) {
                    leaveColor = this.leaveColor;
                    colorSet = true;
                }
            }
            if (dayItem.PaternityLeave > 0) {
                leaveExportStr += this.PaternityLeaveTranslated + ": " + this.MinutesToExcelValue(dayItem.PaternityLeave).ToString() + " h; ";
                if (!colorSet) {
                    leaveColor = this.leaveColor;
                    colorSet = true;
                }
            }
            if (dayItem.MaternityLeave > 0) {
                leaveExportStr += this.MaternityLeaveTranslated + ": " + this.MinutesToExcelValue(dayItem.MaternityLeave).ToString() + " h; ";
                if (!colorSet) {
                    leaveColor = this.leaveColor;
                    colorSet = true;
                }
            }
            if (dayItem.SickLeave > 0) {
                leaveExportStr += this.SickLeaveTranslated + ": " + this.MinutesToExcelValue(dayItem.SickLeave).ToString() + " h; ";
                if (!colorSet) {
                    leaveColor = this.leaveColor;
                    colorSet = true;
                }
            }

            // Text columns sit right after the right table's day-sum column (23 + N).
            int leaveCol = 24 + this.AdditionalStatisticsHeaderNames.Count;
            int plusMinusCol = 25 + this.AdditionalStatisticsHeaderNames.Count;

            this.WriteData(leaveExportStr, this.currentWsRow, leaveCol, 1, this.centeredText.Name);
            this.WriteData(plusMinusStr, this.currentWsRow, plusMinusCol, 1, this.centeredText.Name);

            if (!string.IsNullOrEmpty(leaveExportStr))
                this.workSheet.Rows[this.currentWsRow].Cells[leaveCol].Style.FillPattern.SetSolid(leaveColor);
            if (!string.IsNullOrEmpty(plusMinusStr))
                this.workSheet.Rows[this.currentWsRow].Cells[plusMinusCol].Style.FillPattern.SetSolid(plusMinusColor);

            // Presence sum (19 + N) and day sum (23 + N) turn green above the day's obligation and
            // red below it. Equal values, including both 0, stay uncoloured.
            int presenceSumCol = 19 + this.AdditionalStatisticsHeaderNames.Count;
            int daySumCol = 23 + this.AdditionalStatisticsHeaderNames.Count;

            if (dayItem.PresenceSum > dayItem.WorkObligation)
                this.workSheet.Rows[this.currentWsRow].Cells[presenceSumCol].Style.FillPattern.SetSolid(this.plusTimeColor);
            if (dayItem.PresenceSum < dayItem.WorkObligation)
                this.workSheet.Rows[this.currentWsRow].Cells[presenceSumCol].Style.FillPattern.SetSolid(this.minusTimeColor);
            if (dayItem.DaySum > dayItem.WorkObligation)
                this.workSheet.Rows[this.currentWsRow].Cells[daySumCol].Style.FillPattern.SetSolid(this.plusTimeColor);
            if (dayItem.DaySum < dayItem.WorkObligation)
                this.workSheet.Rows[this.currentWsRow].Cells[daySumCol].Style.FillPattern.SetSolid(this.minusTimeColor);
        }


        /// <summary>
        /// Draws borders for one user table from its first header row (dataStartRow) to the last
        /// day row (dataEndRow). It first lays a thin grid over both tables. Then it draws thick
        /// boxes around each header group and thick outlines around each column group over the day
        /// rows. Last, it boxes the right-table footer cells on the row after the last day. Each
        /// call sets the lines of its range, so thick edges drawn later replace thin ones drawn
        /// earlier.
        /// </summary>
        private void DrawUserTableBorders(int dataStartRow, int dataEndRow) {

            //COMMON

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, 2, dataEndRow, 13 + this.AdditionalStatisticsHeaderNames.Count).Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.Inside,
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);

            // Thin grid for the right table covers 15 + N to 21 + N.
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, 15 + this.AdditionalStatisticsHeaderNames.Count, dataEndRow, 21 + this.AdditionalStatisticsHeaderNames.Count).Style.Borders.SetBorders(
                MultipleBorders.Outside | MultipleBorders.Inside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);

            // Header groups on the three header rows: date/day/total as one box, then
            // excess/overtime and the five leave columns, each boxed over the first two rows and
            // again on the totals row.
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, 2, dataStartRow + 2, 4).Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.Inside,
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, 5, dataStartRow + 1, 6).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 2, 5, dataStartRow + 2, 6).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, 7, dataStartRow + 1, 11).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 2, 7, dataStartRow + 2, 11).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            // Each additional column is boxed the same way: caption rows, then its name on the
            // third row.
            int additionalStatColIndex = fixedColumnsCount;
            foreach (string additionalStat in this.AdditionalStatisticsHeaderNames) {
                this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataStartRow + 1, additionalStatColIndex).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

                this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 2, additionalStatColIndex, dataStartRow + 2, additionalStatColIndex).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

                additionalStatColIndex++;
            }

            // Business trip and sum (12 + N, 13 + N) share one box across all three header rows.
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataStartRow + 2, additionalStatColIndex + 1).Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.Inside,
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            //LEFT TABLE

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 2, dataEndRow, 2).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            // Together with the line above, these give each left-table column group its own thick
            // outline over the day rows: date, day, total, excess/overtime, the leave block, each
            // additional column, business trip and sum.
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 3, dataEndRow, 3).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 4, dataEndRow, 4).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 5, dataEndRow, 6).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 7, dataEndRow, 11).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            additionalStatColIndex = fixedColumnsCount;
            foreach (string additionalStat in this.AdditionalStatisticsHeaderNames) {
                this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, additionalStatColIndex, dataEndRow, additionalStatColIndex).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
                additionalStatColIndex++;
            }

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, additionalStatColIndex, dataEndRow, additionalStatColIndex).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            additionalStatColIndex++;
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3,additionalStatColIndex, dataEndRow, additionalStatColIndex).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);


            //RIGHT TABLE

            additionalStatColIndex += 2;
            
            // Right-table header boxes from 15 + N: date, obligation, the three presence columns,
            // the three unpaid-absence columns and day sum. The last box covers the two legend
            // columns 24 + N and 25 + N.
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataStartRow + 2, additionalStatColIndex).Style.Borders.SetBorders(MultipleBorders.Outside, 
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            additionalStatColIndex++;
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataStartRow + 2, additionalStatColIndex).Style.Borders.SetBorders(MultipleBorders.Outside,
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            additionalStatColIndex++;
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataStartRow + 2, additionalStatColIndex + 2).Style.Borders.SetBorders(MultipleBorders.Outside,
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            additionalStatColIndex += 3;
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataStartRow + 2, additionalStatColIndex + 2).Style.Borders.SetBorders(MultipleBorders.Outside,
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            additionalStatColIndex += 3;
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataStartRow + 2, additionalStatColIndex).Style.Borders.SetBorders(MultipleBorders.Outside,
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            additionalStatColIndex++;
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataStartRow + 2, additionalStatColIndex+1).Style.Borders.SetBorders(MultipleBorders.Outside,
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            //BORDER UNDER EACH DAY ITEM
            int unpaidOrPresenceColIndex = 15 + this.AdditionalStatisticsHeaderNames.Count;
            // Same column groups as the right-table header, outlined over the day rows.
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, unpaidOrPresenceColIndex, dataEndRow, unpaidOrPresenceColIndex).Style.Borders.SetBorders(MultipleBorders.Outside,
                 SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            unpaidOrPresenceColIndex++;
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, unpaidOrPresenceColIndex, dataEndRow, unpaidOrPresenceColIndex).Style.Borders.SetBorders(MultipleBorders.Outside,
                 SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            unpaidOrPresenceColIndex++;
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, unpaidOrPresenceColIndex, dataEndRow, unpaidOrPresenceColIndex + 2).Style.Borders.SetBorders(MultipleBorders.Outside,
                 SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            unpaidOrPresenceColIndex += 3;
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, unpaidOrPresenceColIndex, dataEndRow, unpaidOrPresenceColIndex + 2).Style.Borders.SetBorders(MultipleBorders.Outside,
                 SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            unpaidOrPresenceColIndex += 3;
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, unpaidOrPresenceColIndex, dataEndRow, unpaidOrPresenceColIndex).Style.Borders.SetBorders(MultipleBorders.Outside,
                 SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);


            // Footer-row boxes under the right table: the total label with obligation, the
            // presence group, the unpaid group, then day sum.
            int sumColIndex = 15 + this.AdditionalStatisticsHeaderNames.Count;

            this.workSheet.Cells.GetSubrangeAbsolute(dataEndRow + 1, sumColIndex, dataEndRow + 1, sumColIndex + 1).Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.Inside,
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            sumColIndex += 2;
            this.workSheet.Cells.GetSubrangeAbsolute(dataEndRow + 1, sumColIndex, dataEndRow + 1, sumColIndex + 2).Style.Borders.SetBorders(MultipleBorders.Outside,
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            sumColIndex += 3;
            this.workSheet.Cells.GetSubrangeAbsolute(dataEndRow + 1, sumColIndex, dataEndRow + 1, sumColIndex + 2).Style.Borders.SetBorders(MultipleBorders.Outside,
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            sumColIndex += 3;
            this.workSheet.Cells.GetSubrangeAbsolute(dataEndRow + 1, sumColIndex, dataEndRow + 1, sumColIndex).Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.Inside,
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
        }

        #region HeadersFootersSummaries ###################################

        /// <summary>
        /// Writes the three caption rows above a user table and advances currentWsRow by three.
        /// They hold the two table captions with a larger font, the worker and month labels above
        /// each table, and the user's full name and the month of the period start. Right-hand
        /// positions shift with N like the rest of the right table.
        /// </summary>
        private void UserHeaders(User user) {
            int adStatPlus = this.AdditionalStatisticsHeaderNames.Count;
            this.WriteData(RecordOfWorkHours.ToUpper(), currentWsRow, 2, fixedColumnsCount + adStatPlus, boldAndCentered.Name);
            this.workSheet.Rows[this.currentWsRow].Cells[2].Style.Font.Size = 240;
            this.WriteData(RecordOfPresenceAtWork.ToUpper(), currentWsRow, 15 + adStatPlus, 9, boldAndCentered.Name);
            this.workSheet.Rows[this.currentWsRow].Cells[15 + adStatPlus].Style.Font.Size = 240;
            this.currentWsRow++;
            this.WriteData(this.WorkerString + ":", this.currentWsRow, 2, 0);
            this.WriteData(this.MonthString, this.currentWsRow, 13 + adStatPlus, 0);
            this.WriteData(this.WorkerString + ":", this.currentWsRow, 15 + adStatPlus, 0);
            this.WriteData(this.MonthString, this.currentWsRow, 23 + adStatPlus, 0);
            this.currentWsRow++;
            this.WriteData(user.Firstname + " " + user.Lastname, this.currentWsRow, 2, 3, this.boldNameLeft.Name);
            this.WriteData(this.GetMonthAndYear(this.reportPeriodStart), this.currentWsRow, 11 + adStatPlus, 3, this.boldDateRight.Name);
            this.WriteData(user.Firstname + " " + user.Lastname, this.currentWsRow, 15 + adStatPlus, 1, this.boldNameLeft.Name);
            this.WriteData(this.GetMonthAndYear(this.reportPeriodStart), this.currentWsRow, 22 + adStatPlus, 2, this.boldDateRight.Name);
            this.currentWsRow++;
        }

        /// <summary>
        /// Writes the left table's three header rows starting at row. Single captions are merged
        /// over the first two rows. The leave caption has its five sub-captions on the second row.
        /// Each additional column shows its description on top and its name or expression on the
        /// third row. Business trip and the company name (over the sum column) come last. Used by
        /// both the user tables and the day-by-day summary.
        /// </summary>
        private void LeftTableHeader(int row) {

            this.WriteData(this.DateTranslated.ToUpper(), row, 2, 1, this.centeredText.Name);
            this.MergeCells(row, 2, 2, 1);
            this.WriteData(this.DayTranslated.ToUpper(), row, 3, 1, this.centeredText.Name);
            this.MergeCells(row, 3, 2, 1);
            this.WriteData(this.TotalTranslated.ToUpper(), row, 4, 1, this.centeredText.Name);
            this.MergeCells(row, 4, 2, 1);
            this.WriteData(this.PlusMinusTranslated.ToUpper(), row, 5, 1, this.centeredText.Name);
            this.MergeCells(row, 5, 2, 1);
            // The excess/shortage caption is allowed to wrap inside its narrow column.
            this.workSheet.Cells[row, 5].Style.WrapText = true;
            this.WriteData(this.OvertimeTranslated.ToUpper(), row, 6, 1, this.centeredText.Name);
            this.MergeCells(row, 6, 2, 1);
            this.WriteData(this.LeaveTranslated.ToUpper(), row, 7, 5, this.centeredText.Name);
            this.WriteData(this.RegularLeaveTranslated, row + 1, 7, 1, this.centeredText.Name);
            this.WriteData(this.ExceptionLeaveTranslated, row + 1, 8, 1, this.centeredText.Name);
            this.WriteData(this.PaternityLeaveTranslated, row + 1, 9, 1, this.centeredText.Name);
            this.WriteData(this.MaternityLeaveTranslated, row + 1, 10, 1, this.centeredText.Name);
            this.WriteData(this.SickLeaveTranslated, row + 1, 11, 1, this.centeredText.Name);

            int statColIndex = fixedColumnsCount;
            //additional statistics from settings
            for (int i = 0; i < this.AdditionalStatisticsHeaders.Count; i++) {
                this.WriteData(this.AdditionalStatisticsHeaders[i], row, statColIndex, 1, this.centeredText.Name);
                this.MergeCells(row, statColIndex, 2, 1);
                this.WriteData(this.AdditionalStatisticsHeaderNames[i], row + 2, statColIndex, 1, this.centeredText.Name);
                statColIndex++;
            }

            this.WriteData(this.BusinessTripTranslated.ToUpper(), row, statColIndex, 1, this.centeredText.Name);                  
            this.MergeCells(row, statColIndex, 2, 1);
            statColIndex++;
            this.WriteData(this.CompanyName, row, statColIndex, 1, this.centeredText.Name);
            this.MergeCells(row, statColIndex, 2, 1);
        }

        /// <summary>
        /// Writes the start and end balances in decimal hours on the footer row under the left
        /// table, at fixed columns 6–7 and 10–11.
        /// </summary>
        private void LeftTableFooter(int start, int end) {
            this.WriteData(this.PlusMinusHoursTranslated.ToUpper() + ":", this.currentWsRow, 2, 0);
            this.WriteData(this.StatusMonthStart + ":", this.currentWsRow, 6, 0, this.alignRight.Name);
            this.WriteData(this.MinutesToExcelValue(start), this.currentWsRow, 7, 0, this.alignRightAndNumber.Name);
            this.WriteData(this.StatusMonthEnd + ":", this.currentWsRow, 10, 0, this.alignRight.Name);
            this.WriteData(this.MinutesToExcelValue(end), this.currentWsRow, 11, 0, this.alignRightAndNumber.Name);
        }

        /// <summary>
        /// Writes the right table's header from columnOffset (15 + N). Captions go on the first two
        /// rows and column numbers on the third, where labels such as "4 = 3 - 2" state how derived
        /// columns follow from others. It needs both parts of WorkObligationSplit to be filled.
        /// </summary>
        private void RightTableHeader(int columnOffset) {

            this.WriteData(this.DateTranslated, this.currentWsRow, columnOffset, 1, this.centeredText.Name);
            this.MergeCells(this.currentWsRow, columnOffset, 2, 1);

            this.WriteData(this.WorkObligationSplit[0], this.currentWsRow, ++columnOffset, 1, this.centeredText.Name);
            this.WriteData(this.WorkObligationSplit[1], this.currentWsRow + 1, columnOffset, 1, this.centeredText.Name);
            this.WriteData("1", this.currentWsRow + 2, columnOffset, 1, this.centeredText.Name);

            this.WriteData(this.PresenceFromTimeAttendance, this.currentWsRow, ++columnOffset, 3, this.centeredText.Name);
            this.WriteData(this.ArrivalTranslated, this.currentWsRow + 1, columnOffset, 1, this.centeredText.Name);
            this.WriteData("2", this.currentWsRow + 2, columnOffset, 1, this.centeredText.Name);
            this.WriteData(this.PersonLeaveTranslated, this.currentWsRow + 1, ++columnOffset, 1, this.centeredText.Name);
            this.WriteData("3", this.currentWsRow + 2, columnOffset, 1, this.centeredText.Name);
            this.WriteData("hh:mm", this.currentWsRow + 1, ++columnOffset, 1, this.centeredText.Name);
            this.WriteData("4 = 3 - 2", this.currentWsRow + 2, columnOffset, 1, this.centeredText.Name);

            this.WriteData(this.UnpaidAbsenceDuringWorkTime, this.currentWsRow, ++columnOffset, 3, this.centeredText.Name);
            this.WriteData(this.PersonLeaveTranslated, this.currentWsRow + 1, columnOffset, 1, this.centeredText.Name);
            this.WriteData("5", this.currentWsRow + 2, columnOffset, 1, this.centeredText.Name);
            this.WriteData(this.ArrivalTranslated, this.currentWsRow + 1, ++columnOffset, 1, this.centeredText.Name);
            this.WriteData("6", this.currentWsRow + 2, columnOffset, 1, this.centeredText.Name);
            this.WriteData("hh:mm", this.currentWsRow + 1, ++columnOffset, 1, this.centeredText.Name);
            this.WriteData("7 = 6 - 5", this.currentWsRow + 2, columnOffset, 1, this.centeredText.Name);

            this.WriteData(this.TotalTranslated.ToUpper(), this.currentWsRow, ++columnOffset, 1, this.centeredText.Name);
            this.WriteData("hh:mm", this.currentWsRow + 1, columnOffset, 1, this.centeredText.Name);
            this.WriteData("8 = 4 - 7", this.currentWsRow + 2, columnOffset, 1, this.centeredText.Name);

            // Legend cell with the day-off style sits at 24 + N on the first header row; the leave
            // and excess legends go below it.
            this.WriteData(this.WeekendOrHolidayTranslated.ToLower(), this.currentWsRow, columnOffset + 1, 2, this.offDayBackground.Name);
        }

        /// <summary>
        /// Writes the user's period totals on the third header row, above the days; all are written
        /// even when 0. The total cell turns bold red when the user's TotalMinutes differs from
        /// baseWorkObligation, e.g. 9,600 against a base of 10,080.
        /// </summary>
        private void LeftTableSummary(int summaryRow, UserWorkHoursItem userSummation) {
            this.WriteData(this.MinutesToExcelValue(userSummation.TotalMinutes), summaryRow, 4, 1, this.centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(userSummation.PlusMinus), summaryRow, 5, 1, this.centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(userSummation.Overtime), summaryRow, 6, 1, this.centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(userSummation.AllLeave), summaryRow, 7, 1, this.centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(userSummation.ExceptionalLeave), summaryRow, 8, 1, this.centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(userSummation.PaternityLeave), summaryRow, 9, 1, this.centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(userSummation.MaternityLeave), summaryRow, 10, 1, this.centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(userSummation.SickLeave), summaryRow, 11, 1, this.centerAndNumber.Name);

            int additionalSatColIndex = fixedColumnsCount + this.AdditionalStatisticsHeaderNames.Count;

            this.WriteData(this.MinutesToExcelValue(userSummation.BusinessTrip), summaryRow, additionalSatColIndex++, 1, this.centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(userSummation.Sum), summaryRow, additionalSatColIndex++, 1, this.centerAndNumber.Name);

            if (this.baseWorkObligation != userSummation.TotalMinutes) {
                ExcelCell c = this.workSheet.Rows[summaryRow].Cells[4];
                c.Style.Font.Color = this.minusTimeColor;
                c.Style.Font.Weight = ExcelFont.BoldWeight;
            }
        }

        /// <summary>
        /// Writes the right-table totals in h:mm on the footer row under columns 16 + N
        /// (obligation), 19 + N (presence), 22 + N (unpaid) and 23 + N, with a total label at 15 +
        /// N.
        /// </summary>
        private void RightTableFooter(int WorkObligation, int Presence, int UnpaidAbsence, int Sum) {

            int additionalSatColIndex = 15 + this.AdditionalStatisticsHeaderNames.Count;

            this.WriteData(this.TotalTranslated, this.currentWsRow, additionalSatColIndex, 1, boldFont.Name);
            this.WriteData(this.MinutesToString(WorkObligation), this.currentWsRow, ++additionalSatColIndex, 1, boldAndCentered.Name);
            this.WriteData(this.MinutesToString(Presence), this.currentWsRow, additionalSatColIndex += 3, 1, boldAndCentered.Name);
            this.WriteData(this.MinutesToString(UnpaidAbsence), this.currentWsRow, additionalSatColIndex += 3, 1, boldAndCentered.Name);
            this.WriteData(this.MinutesToString(Sum), this.currentWsRow, ++additionalSatColIndex, 1, boldAndCentered.Name);
        }

        /// <summary>
        /// Writes legend captions at 24 + N and 25 + N on the row above summaryRow and on
        /// summaryRow itself. Each is shown only when a day of this user had that kind of value,
        /// with the same colours used on the day rows.
        /// </summary>
        private void RightTableDetailHeaders(bool showLeaveHeader, bool showPlusHeader, bool showOvertimeHeader, bool showMinusHeader, int summaryRow) {
            int additionalStatCount = this.AdditionalStatisticsHeaderNames.Count;
            if (showLeaveHeader) {
                this.WriteData(this.LeaveTranslated.ToUpper(), summaryRow - 1, 24 + additionalStatCount, 1, this.centeredText.Name);
                this.workSheet.Rows[summaryRow - 1].Cells[24 + additionalStatCount].Style.FillPattern.SetSolid(this.leaveColor);
            }

            if (showPlusHeader) {
                this.WriteData(this.PlusTranslated.ToUpper(), summaryRow - 1, 25 + additionalStatCount, 1, this.centeredText.Name);
                this.workSheet.Rows[summaryRow - 1].Cells[25 + additionalStatCount].Style.FillPattern.SetSolid(this.plusTimeColor);
            }

            if (showOvertimeHeader) {
                this.WriteData(this.OvertimeTranslated.ToUpper(), summaryRow, 24 + additionalStatCount, 1, this.centeredText.Name);
                this.workSheet.Rows[summaryRow].Cells[24 + additionalStatCount].Style.FillPattern.SetSolid(this.plusTimeColor);
            }

            if (showMinusHeader) {
                this.WriteData(this.MinusTranslated.ToUpper(), summaryRow, 25 + additionalStatCount, 1, this.centeredText.Name);
                this.workSheet.Rows[summaryRow].Cells[25 + additionalStatCount].Style.FillPattern.SetSolid(this.minusTimeColor);
            }
        }

        /// <summary>
        /// Footer version of AddDaySpecialData using the period totals. The labels are the same,
        /// but the excess/shortage text has no trailing separator. A non-empty leave text always
        /// gets the yellow fill, even when it begins with overtime.
        /// </summary>
        private void RightTableDetailedTexts(UserWorkHoursItem userSummation) {
            string leaveExportStr = string.Empty;
            string plusMinusStr = string.Empty;
            SpreadsheetColor plusMinusColor = SpreadsheetColor.FromArgb(255, 255, 255);
            if (userSummation.PlusMinus != 0) {
                if (userSummation.PlusMinus > 0) {
                    plusMinusColor = this.plusTimeColor;
                    plusMinusStr = this.PlusTranslated + ": " + this.MinutesToExcelValue(userSummation.PlusMinus).ToString() + " h";
                } else {
                    plusMinusColor = this.minusTimeColor;
                    plusMinusStr = this.MinusTranslated + ": " + this.MinutesToExcelValue(Math.Abs(userSummation.PlusMinus)).ToString() + " h";
                }
            }
            if (userSummation.Overtime > 0)
                leaveExportStr += this.OvertimeTranslated + ": " + this.MinutesToExcelValue(userSummation.Overtime).ToString() + " h; ";
            if (userSummation.AllLeave > 0)
                leaveExportStr += this.RegularLeaveTranslated + ": " + this.MinutesToExcelValue(userSummation.AllLeave).ToString() + " h; ";
            if (userSummation.ExceptionalLeave > 0)
                leaveExportStr += this.ExceptionLeaveTranslated + ": " + this.MinutesToExcelValue(userSummation.ExceptionalLeave).ToString() + " h; ";
            if (userSummation.PaternityLeave > 0)
                leaveExportStr += this.PaternityLeaveTranslated + ": " + this.MinutesToExcelValue(userSummation.PaternityLeave).ToString() + " h; ";
            if (userSummation.MaternityLeave > 0)
                leaveExportStr += this.MaternityLeaveTranslated + ": " + this.MinutesToExcelValue(userSummation.MaternityLeave).ToString() + " h; ";
            if (userSummation.SickLeave > 0)
                leaveExportStr += this.SickLeaveTranslated + ": " + this.MinutesToExcelValue(userSummation.SickLeave).ToString() + " h; ";

            int leaveCol = 24 + this.AdditionalStatisticsHeaderNames.Count;
            int plusMinusCol = 25 + this.AdditionalStatisticsHeaderNames.Count;

            this.WriteData(leaveExportStr, this.currentWsRow, leaveCol, 1, this.centeredText.Name);
            this.WriteData(plusMinusStr, this.currentWsRow, plusMinusCol, 1, this.centeredText.Name);

            if (!string.IsNullOrEmpty(leaveExportStr))
                this.workSheet.Rows[this.currentWsRow].Cells[leaveCol].Style.FillPattern.SetSolid(this.leaveColor);
            if (!string.IsNullOrEmpty(plusMinusStr))
                this.workSheet.Rows[this.currentWsRow].Cells[plusMinusCol].Style.FillPattern.SetSolid(plusMinusColor);
        }

        /// <summary>
        /// Writes the day-by-day table for all users from currentWsSummaryRow: caption rows, the
        /// same header as the user tables, and one row per DayWorkHours entry in first-seen order.
        /// Totals go on the third header row, and the footer shows the summed balances of all
        /// users. Column positions match the user tables, so the same widths apply. It leaves
        /// currentWsSummaryRow three rows below the footer, where the per-worker table starts.
        /// </summary>
        private void ShowDayByDayWorkHourSummary() {

            this.AddSummaryHeader(this.RecordOfWorkHours.ToUpper(), this.CompanyName);

            int tableStartRow = currentWsSummaryRow;

            this.LeftTableHeader(currentWsSummaryRow);
            this.currentWsSummaryRow += 3;

            UserWorkHoursItem summaryItem = new UserWorkHoursItem();

            // Unlike the user tables, each row is derived from DayWorkHours, summed over all users
            // for that date.
            foreach (DayWorkHoursItem dayItem in this.DayWorkHours) {
                this.WriteData(dayItem.Date.ToString("dd.MM.yyyy"), this.currentWsSummaryRow, 2, 1, centeredText.Name);
                this.WriteData(dayItem.DayName, this.currentWsSummaryRow, 3, 1, centeredText.Name);
                if (dayItem.TotalMinutes != 0)
                    this.WriteData(this.MinutesToExcelValue(dayItem.TotalMinutes), this.currentWsSummaryRow, 4, 1, this.centerAndNumber.Name);
                if (dayItem.PlusMinus != 0)
                    this.WriteData(this.MinutesToExcelValue(dayItem.PlusMinus), this.currentWsSummaryRow, 5, 1, this.centerAndNumber.Name);
                if (dayItem.Overtime != 0)
                    this.WriteData(this.MinutesToExcelValue(dayItem.Overtime), this.currentWsSummaryRow, 6, 1, this.centerAndNumber.Name);
                if (dayItem.AllLeave != 0)
                    this.WriteData(this.MinutesToExcelValue(dayItem.AllLeave), this.currentWsSummaryRow, 7, 1, this.centerAndNumber.Name);
                if (dayItem.ExceptionalLeave != 0)
                    this.WriteData(this.MinutesToExcelValue(dayItem.ExceptionalLeave), this.currentWsSummaryRow, 8, 1, this.centerAndNumber.Name);
                if (dayItem.PaternityLeave != 0)
                    this.WriteData(this.MinutesToExcelValue(dayItem.PaternityLeave), this.currentWsSummaryRow, 9, 1, this.centerAndNumber.Name);
                if (dayItem.MaternityLeave != 0)
                    this.WriteData(this.MinutesToExcelValue(dayItem.MaternityLeave), this.currentWsSummaryRow, 10, 1, this.centerAndNumber.Name);
                if (dayItem.SickLeave != 0)
                    this.WriteData(this.MinutesToExcelValue(dayItem.SickLeave), this.currentWsSummaryRow, 11, 1, this.centerAndNumber.Name);
                
                //columns for statistics that are set up in additional statistics written after the fixed ones
                int summaryColumnIndex = fixedColumnsCount;
                foreach (string additionalStat in this.AdditionalStatisticsHeaderNames) {
                    if (this.AdditionalStatisticFormulas.Contains(additionalStat)) {
                        // Formula columns use the same template as the user tables, with this
                        // table's 1-based row.
                        string formula = this.AdditionalStatisticFormulaTemplates[additionalStat].Replace("{{row}}", (this.currentWsSummaryRow + 1).ToString());
                        this.workSheet.Rows[this.currentWsSummaryRow].Cells[summaryColumnIndex].Style = this.centerAndNumber;
                        this.workSheet.Rows[this.currentWsSummaryRow].Cells[summaryColumnIndex].Formula = "=" + formula;
                    } else {
                        Statistic stat = dayItem.AdditionalStatistics.Keys.FirstOrDefault(adstat => adstat.Name == additionalStat);
                        if (stat != null && dayItem.AdditionalStatistics[stat] != 0) {
                            WriteData(this.MinutesToExcelValue(dayItem.AdditionalStatistics[stat]), this.currentWsSummaryRow, summaryColumnIndex, 1, this.centerAndNumber.Name);
                        }
                    }
                    summaryColumnIndex++;
                }

                if (dayItem.BusinessTrip != 0)
                    this.WriteData(this.MinutesToExcelValue(dayItem.BusinessTrip), this.currentWsSummaryRow, summaryColumnIndex, 1, this.centerAndNumber.Name);
                summaryColumnIndex++;
                if (dayItem.Sum != 0)
                    this.WriteData(this.MinutesToExcelValue(dayItem.Sum), this.currentWsSummaryRow, summaryColumnIndex, 1, this.centerAndNumber.Name);

                // Day-off fill runs from column 2 up to the sum column, 13 + N.
                if (dayItem.IsWeekendOrHoliday)
                    this.workSheet.Cells.GetSubrangeAbsolute(this.currentWsSummaryRow, 2, this.currentWsSummaryRow, summaryColumnIndex).Style.FillPattern.SetSolid(this.dayOffColor);
                this.currentWsSummaryRow++;

                summaryItem.TotalMinutes += dayItem.TotalMinutes;
                summaryItem.PlusMinus += dayItem.PlusMinus;
                summaryItem.Overtime += dayItem.Overtime;
                summaryItem.AllLeave += dayItem.AllLeave;
                summaryItem.ExceptionalLeave += dayItem.ExceptionalLeave;                
                summaryItem.PaternityLeave += dayItem.PaternityLeave;
                summaryItem.MaternityLeave += dayItem.MaternityLeave;
                summaryItem.SickLeave += dayItem.SickLeave;
                summaryItem.BusinessTrip += dayItem.BusinessTrip;
                summaryItem.Sum += dayItem.Sum;
            }

            int tableEndRow = this.currentWsSummaryRow - 1;

            // Totals go on tableStartRow + 2, the third header row, as in the user tables.
            this.AddDayByDayTotals(tableStartRow + 2, summaryItem);
            this.AddDaySummaryBorders(tableStartRow, tableEndRow);
            // The footer is written on the row after the last day, where currentWsSummaryRow now
            // points.
            this.DayByDaySummaryFooter(this.SummaryStartSaldo, this.SummaryEndSaldo);

            this.currentWsSummaryRow += 3;
        }

        /// <summary>
        /// Writes the per-worker table: one row per WorkHoursPerUser entry, with the name at column
        /// 3 and the same amount columns as the day-by-day table. Totals go on the third header
        /// row, and the footer repeats the summed start and end balances. It ends one row below the
        /// footer.
        /// </summary>
        private void ShowWorkerPeriodWorkHourSummary() {

            this.AddSummaryHeader(this.RecordOfWorkHours.ToUpper(), this.CompanyName);

            int tableStartRow = this.currentWsSummaryRow;

            this.SumTableHeader(this.currentWsSummaryRow);
            this.currentWsSummaryRow += 3;

            UserWorkHoursItem summaryItem = new UserWorkHoursItem();

            foreach (UserWorkHoursItem userItem in this.WorkHoursPerUser) {

                this.WriteData(userItem.FullName, this.currentWsSummaryRow, 3, 1, this.alignRight.Name);
                if (userItem.TotalMinutes != 0)
                    this.WriteData(this.MinutesToExcelValue(userItem.TotalMinutes), this.currentWsSummaryRow, 4, 1, this.alignRightAndNumber.Name);
                if (userItem.PlusMinus != 0)
                    this.WriteData(this.MinutesToExcelValue(userItem.PlusMinus), this.currentWsSummaryRow, 5, 1, this.centerAndNumber.Name);
                if (userItem.Overtime != 0)
                    this.WriteData(this.MinutesToExcelValue(userItem.Overtime), this.currentWsSummaryRow, 6, 1, this.centerAndNumber.Name);
                if (userItem.AllLeave != 0)
                    this.WriteData(this.MinutesToExcelValue(userItem.AllLeave), this.currentWsSummaryRow, 7, 1, this.centerAndNumber.Name);
                if (userItem.ExceptionalLeave != 0)
                    this.WriteData(this.MinutesToExcelValue(userItem.ExceptionalLeave), this.currentWsSummaryRow, 8, 1, this.centerAndNumber.Name);
                if (userItem.PaternityLeave != 0)
                    this.WriteData(this.MinutesToExcelValue(userItem.PaternityLeave), this.currentWsSummaryRow, 9, 1, this.centerAndNumber.Name);
                if (userItem.MaternityLeave != 0)
                    this.WriteData(this.MinutesToExcelValue(userItem.MaternityLeave), this.currentWsSummaryRow, 10, 1, this.centerAndNumber.Name);
                if (userItem.SickLeave != 0)
                    this.WriteData(this.MinutesToExcelValue(userItem.SickLeave), this.currentWsSummaryRow, 11, 1, this.centerAndNumber.Name);
                
                //columns for statistics that are set up in additional statistics written after the fixed ones
                int summaryColumnIndex = fixedColumnsCount;
                foreach (string additionalStat in this.AdditionalStatisticsHeaderNames) {
                    if (this.AdditionalStatisticFormulas.Contains(additionalStat)) {
                        // Formula columns get the current 1-based row here as well, so formulas
                        // refer to the same row's cells.
                        string formula = this.AdditionalStatisticFormulaTemplates[additionalStat].Replace("{{row}}", (this.currentWsSummaryRow + 1).ToString());
                        this.workSheet.Rows[this.currentWsSummaryRow].Cells[summaryColumnIndex].Style = this.centerAndNumber;
                        this.workSheet.Rows[this.currentWsSummaryRow].Cells[summaryColumnIndex].Formula = "=" + formula;
                    } else {
                        Statistic stat = userItem.AdditionalStatistics.Keys.FirstOrDefault(adstat => adstat.Name == additionalStat);
                        if (stat != null && userItem.AdditionalStatistics[stat] != 0) {
                            WriteData(this.MinutesToExcelValue(userItem.AdditionalStatistics[stat]), this.currentWsSummaryRow, summaryColumnIndex, 1, this.centerAndNumber.Name);
                        }
                    }
                    summaryColumnIndex++;
                }

                if (userItem.BusinessTrip != 0)
                    this.WriteData(this.MinutesToExcelValue(userItem.BusinessTrip), this.currentWsSummaryRow, summaryColumnIndex, 1, this.centerAndNumber.Name);
                summaryColumnIndex++;
                if (userItem.Sum != 0)
                    this.WriteData(this.MinutesToExcelValue(userItem.Sum), this.currentWsSummaryRow, summaryColumnIndex, 1, this.centerAndNumber.Name);
                
                this.currentWsSummaryRow++;

                summaryItem.TotalMinutes += userItem.TotalMinutes;
                summaryItem.PlusMinus += userItem.PlusMinus;
                summaryItem.Overtime += userItem.Overtime;
                summaryItem.AllLeave += userItem.AllLeave;
                summaryItem.ExceptionalLeave += userItem.ExceptionalLeave;
                summaryItem.PaternityLeave += userItem.PaternityLeave;
                summaryItem.MaternityLeave += userItem.MaternityLeave;
                summaryItem.SickLeave += userItem.SickLeave;
                summaryItem.BusinessTrip += userItem.BusinessTrip;
                summaryItem.Sum += userItem.Sum;
            }

            int tableEndRow = this.currentWsSummaryRow - 1;

            this.AddUserSummaryTotals(tableStartRow + 2, summaryItem);
            this.AddUserSummaryBorders(tableStartRow,tableEndRow);
            this.UserSummaryFooter(this.SummaryStartSaldo, this.SummaryEndSaldo);

            this.currentWsSummaryRow++;
        }

        /// <summary>
        /// Writes three caption rows for a summary table and advances currentWsSummaryRow by three.
        /// The company name takes the place a user's name has in the user tables.
        /// </summary>
        private void AddSummaryHeader(string SummaryName, string CompanyName) {

            this.WriteData(SummaryName, this.currentWsSummaryRow, 2, fixedColumnsCount + this.AdditionalStatisticsHeaderNames.Count, this.boldAndCentered.Name);
            this.workSheet.Rows[this.currentWsSummaryRow].Cells[2].Style.Font.Size = 240;
            this.currentWsSummaryRow++;

            this.WriteData(this.WorkerString + ":", this.currentWsSummaryRow, 2, 1);
            this.WriteData(this.MonthString, this.currentWsSummaryRow, 13 + this.AdditionalStatisticsHeaderNames.Count, 1);
            this.currentWsSummaryRow++;

            this.WriteData(CompanyName, this.currentWsSummaryRow, 2, 3, this.boldNameLeft.Name);
            this.WriteData(this.GetMonthAndYear(this.reportPeriodStart), this.currentWsSummaryRow, 11 + this.AdditionalStatisticsHeaderNames.Count, 3, this.boldDateRight.Name);
            this.currentWsSummaryRow++;
        }

        /// <summary>
        /// Writes the table totals on currentSummaryRow in the same columns as LeftTableSummary,
        /// without the base-obligation highlight.
        /// </summary>
        private void AddDayByDayTotals(int currentSummaryRow, UserWorkHoursItem summaryItem) {
            this.WriteData(this.MinutesToExcelValue(summaryItem.TotalMinutes), currentSummaryRow, 4, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.PlusMinus), currentSummaryRow, 5, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.Overtime), currentSummaryRow, 6, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.AllLeave), currentSummaryRow, 7, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.ExceptionalLeave), currentSummaryRow, 8, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.PaternityLeave), currentSummaryRow, 9, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.MaternityLeave), currentSummaryRow, 10, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.SickLeave), currentSummaryRow, 11, 1, centerAndNumber.Name);
            int additionalSatColIndex = fixedColumnsCount + this.AdditionalStatisticsHeaderNames.Count;
            this.WriteData(this.MinutesToExcelValue(summaryItem.BusinessTrip), currentSummaryRow, additionalSatColIndex++, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.Sum), currentSummaryRow, additionalSatColIndex++, 1, centerAndNumber.Name);
        }

        /// <summary>
        /// Header of the per-worker table. It matches LeftTableHeader except that a worker caption
        /// starts at column 1, merged across the first columns, in place of the date and day
        /// captions.
        /// </summary>
        private void SumTableHeader(int row) {
            this.WriteData(this.WorkerString.ToUpper(), row, 1, 1, centeredText.Name);
            this.MergeCells(row, 1, 2, 3);
            this.MergeCells(row + 2, 1, 0, 3);
            this.WriteData(this.TotalTranslated.ToUpper(), row, 4, 1, this.centeredText.Name);
            this.MergeCells(row, 4, 2, 1);
            this.WriteData(this.PlusMinusTranslated.ToUpper(), row, 5, 1, this.centeredText.Name);
            this.MergeCells(row, 5, 2, 1);
            this.workSheet.Cells[row, 5].Style.WrapText = true;
            this.WriteData(this.OvertimeTranslated.ToUpper(), row, 6, 1, this.centeredText.Name);
            this.MergeCells(row, 6, 2, 1);
            this.WriteData(this.LeaveTranslated.ToUpper(), row, 7, 5, this.centeredText.Name);
            this.WriteData(this.RegularLeaveTranslated, row + 1, 7, 1, this.centeredText.Name);
            this.WriteData(this.ExceptionLeaveTranslated, row + 1, 8, 1, this.centeredText.Name);
            this.WriteData(this.PaternityLeaveTranslated, row + 1, 9, 1, this.centeredText.Name);
            this.WriteData(this.MaternityLeaveTranslated, row + 1, 10, 1, this.centeredText.Name);
            this.WriteData(this.SickLeaveTranslated, row + 1, 11, 1, this.centeredText.Name);

            int statColIndex = fixedColumnsCount;
            //additional statistics from settings
            for (int i = 0; i < this.AdditionalStatisticsHeaders.Count; i++) {
                this.WriteData(this.AdditionalStatisticsHeaders[i], row, statColIndex, 1, this.centeredText.Name);
                this.MergeCells(row, statColIndex, 2, 1);
                this.WriteData(this.AdditionalStatisticsHeaderNames[i], row + 2, statColIndex, 1, this.centeredText.Name);
                statColIndex++;
            }

            this.WriteData(this.BusinessTripTranslated.ToUpper(), row, statColIndex, 1, this.centeredText.Name);
            this.MergeCells(row, statColIndex, 2, 1);
            statColIndex++;
            this.WriteData(this.CompanyName, row, statColIndex, 1, this.centeredText.Name);
            this.MergeCells(row, statColIndex, 2, 1);
        }

        /// <summary>
        /// Same totals layout as AddDayByDayTotals, used for the per-worker table.
        /// </summary>
        private void AddUserSummaryTotals(int currentSummaryRow, UserWorkHoursItem summaryItem) {
            this.WriteData(this.MinutesToExcelValue(summaryItem.TotalMinutes), currentSummaryRow, 4, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.PlusMinus), currentSummaryRow, 5, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.Overtime), currentSummaryRow, 6, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.AllLeave), currentSummaryRow, 7, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.ExceptionalLeave), currentSummaryRow, 8, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.PaternityLeave), currentSummaryRow, 9, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.MaternityLeave), currentSummaryRow, 10, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.SickLeave), currentSummaryRow, 11, 1, centerAndNumber.Name);
            int additionalSatColIndex = fixedColumnsCount + this.AdditionalStatisticsHeaderNames.Count;
            this.WriteData(this.MinutesToExcelValue(summaryItem.BusinessTrip), currentSummaryRow, additionalSatColIndex++, 1, centerAndNumber.Name);
            this.WriteData(this.MinutesToExcelValue(summaryItem.Sum), currentSummaryRow, additionalSatColIndex++, 1, centerAndNumber.Name);
        }

        /// <summary>
        /// Footer with the summed balances for the day-by-day table. Here the end balance sits at
        /// columns 12 and 13, fixed and not shifted by N, unlike the user-table footer at 10 and
        /// 11.
        /// </summary>
        private void DayByDaySummaryFooter(int start, int end) {
            this.WriteData(this.PlusMinusHoursTranslated.ToUpper() + ":", this.currentWsSummaryRow, 2, 1);
            this.WriteData(this.StatusMonthStart + ":", this.currentWsSummaryRow, 6, 1, this.alignRight.Name);
            this.WriteData(this.MinutesToExcelValue(start), this.currentWsSummaryRow, 7, 1, this.alignRightAndNumber.Name);
            this.WriteData(this.StatusMonthEnd + ":", this.currentWsSummaryRow, fixedColumnsCount, 1, this.alignRight.Name);
            this.WriteData(this.MinutesToExcelValue(end), this.currentWsSummaryRow, 13, 1, this.alignRightAndNumber.Name);
        }

        /// <summary>
        /// Same as DayByDaySummaryFooter except the caption starts at column 1, in line with the
        /// per-worker header.
        /// </summary>
        private void UserSummaryFooter(int start, int end) {
            this.WriteData(this.PlusMinusHoursTranslated.ToUpper() + ":", this.currentWsSummaryRow, 1, 1);
            this.WriteData(this.StatusMonthStart + ":", this.currentWsSummaryRow, 6, 1, this.alignRight.Name);
            this.WriteData(this.MinutesToExcelValue(start), this.currentWsSummaryRow, 7, 1, this.alignRightAndNumber.Name);
            this.WriteData(this.StatusMonthEnd + ":", this.currentWsSummaryRow, fixedColumnsCount, 1, this.alignRight.Name);
            this.WriteData(this.MinutesToExcelValue(end), this.currentWsSummaryRow,13, 1, this.alignRightAndNumber.Name);
        }

        /// <summary>
        /// Borders for the per-worker table in the same order as DrawUserTableBorders: a thin grid
        /// over columns 1..13+N first, then thick boxes on header groups and over data rows. The
        /// worker group spans columns 1..3.
        /// </summary>
        private void AddUserSummaryBorders(int dataStartRow, int dataEndRow) {
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, 1, dataEndRow, 13 + this.AdditionalStatisticsHeaderNames.Count)
                .Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.Inside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, 1, dataStartRow + 2, 4)
                .Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.Inside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, 5, dataStartRow + 1, 6).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 2, 5, dataStartRow + 2, 6).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, 7, dataStartRow + 1, 11).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 2, 7, dataStartRow + 2, 11).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            int additionalStatColIndex = fixedColumnsCount;
            foreach (string additionalStat in this.AdditionalStatisticsHeaderNames) {
                this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataStartRow + 1, additionalStatColIndex).Style.Borders.SetBorders(
                MultipleBorders.Outside | MultipleBorders.Inside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

                this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 2, additionalStatColIndex, dataStartRow + 2, additionalStatColIndex).Style.Borders.SetBorders(
                MultipleBorders.Outside | MultipleBorders.Inside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

                additionalStatColIndex++;
            }

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataStartRow + 2, additionalStatColIndex + 1)
                .Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.Inside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 1, dataEndRow, 3)
                .Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 4, dataEndRow, 4)
                .Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 5, dataEndRow, 6)
                .Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 7, dataEndRow, 11)
                .Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            additionalStatColIndex = fixedColumnsCount;
            foreach (string additionalStat in this.AdditionalStatisticsHeaderNames) {
                this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataEndRow, additionalStatColIndex).Style.Borders.SetBorders(
                MultipleBorders.Outside | MultipleBorders.Inside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
                additionalStatColIndex++;
            }
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, additionalStatColIndex, dataEndRow, additionalStatColIndex)
                .Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            additionalStatColIndex++;
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, additionalStatColIndex, dataEndRow, additionalStatColIndex)
                .Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            additionalStatColIndex++;
        }

        /// <summary>
        /// Borders for the day-by-day table, matching the left half of DrawUserTableBorders.
        /// </summary>
        private void AddDaySummaryBorders(int dataStartRow, int dataEndRow) {
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, 2, dataEndRow, 13 + this.AdditionalStatisticsHeaderNames.Count)
                    .Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.Inside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, 2, dataStartRow + 2, 4)
                .Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.Inside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, 5, dataStartRow + 1, 6).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 2, 5, dataStartRow + 2, 6).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, 7, dataStartRow + 1, 11).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 2, 7, dataStartRow + 2, 11).Style.Borders.SetBorders(
                MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            int additionalStatColIndex = fixedColumnsCount;
            foreach (string additionalStat in this.AdditionalStatisticsHeaderNames) {
                this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataStartRow + 1, additionalStatColIndex).Style.Borders.SetBorders(
                MultipleBorders.Outside | MultipleBorders.Inside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

                this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 2, additionalStatColIndex, dataStartRow + 2, additionalStatColIndex).Style.Borders.SetBorders(
                MultipleBorders.Outside | MultipleBorders.Inside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

                additionalStatColIndex++;
            }

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataStartRow + 2, additionalStatColIndex + 1).Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.Inside,
                SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 2, dataEndRow, 2).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 3, dataEndRow, 3).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 4, dataEndRow, 4).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 5, dataEndRow, 6).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, 7, dataEndRow, 11).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);

            additionalStatColIndex = fixedColumnsCount;
            foreach (string additionalStat in this.AdditionalStatisticsHeaderNames) {
                this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow, additionalStatColIndex, dataEndRow, additionalStatColIndex).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
                additionalStatColIndex++;
            }

            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, additionalStatColIndex, dataEndRow, additionalStatColIndex).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            additionalStatColIndex++;
            this.workSheet.Cells.GetSubrangeAbsolute(dataStartRow + 3, additionalStatColIndex, dataEndRow, additionalStatColIndex).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thick);
            additionalStatColIndex++;
        }

        #endregion //#################################

        /// <summary>
        /// Loads all statistics and builds the statistic groups from settings. Five settings hold
        /// comma-separated statistic names; names are trimmed and unknown names are dropped. The
        /// additional-statistics setting (its ExtendedValue) lists plain names, each becoming a
        /// value column, or Excel_Formula entries that become formula columns. Columns follow the
        /// order of the entries, and formula operands resolve only against columns added before
        /// them.
        /// </summary>
        private void LoadStatisticsForReport() {
            this.AllStatistics = StatisticsRepository.GetAll();

            // Holiday and weekend statistics from the TA settings mark rest days in
            // AddDataForUser.
            this.RestDayStatistics = new List<Statistic> {
                TASettings.StatisticHoliday,
                TASettings.StatisticWeekend
            };

            this.BusinessTripStatistics = new List<Statistic>();
            this.OvertimeStatistics = new List<Statistic>();
            this.ExceptionalLeaveStatistics = new List<Statistic>();
            this.MaternityLeaveStatistics = new List<Statistic>();
            this.PaternityLeaveStatistics = new List<Statistic>();
            this.AdditionalStatistics = new List<Statistic>();
            this.AdditionalStatisticSums = new Dictionary<Statistic, int>();
            this.AdditionalStatisticsHeaders = new List<string>();
            this.AdditionalStatisticsHeaderNames = new List<string>();
            this.AdditionalStatisticFormulas = new List<string>();
            this.AdditionalStatisticFormulaTemplates = new Dictionary<string, string>();

            // Each setting is read with an empty default; a value equal to the empty string leaves
            // its group empty.
            Setting BusinessTripStat = SettingsRepository.GetSetting("taWHBusinessTripStatistics", string.Empty);
            Setting OvertimeStat = SettingsRepository.GetSetting("taWHOvertimeStatistics", string.Empty);
            Setting ExceptionalStat = SettingsRepository.GetSetting("taWHExceptionalLeaveStatistics", string.Empty);
            Setting MaternityStat = SettingsRepository.GetSetting("taWHMaternityLeaveStatistics", string.Empty);
            Setting PaternityStat = SettingsRepository.GetSetting("taWHPaternityLeaveStatistics", string.Empty);
            Setting AdditionalStats = SettingsRepository.GetSetting("taWHAdditionalStatstics", string.Empty);

            if (BusinessTripStat.Value != string.Empty) {
                string busTripStatValue = BusinessTripStat.Value;
                // A comma after the first character splits the value, and each trimmed name is
                // looked up. Otherwise the whole value is one name. For example, "Trip, Travel"
                // adds both statistics if they exist.
                if (busTripStatValue.IndexOf(',') > 0) {
                    string[] statsArr = busTripStatValue.Split(',');
                    foreach (string statName in statsArr) {
                        Statistic businessTripStat = this.AllStatistics.FirstOrDefault(stats => stats.Name == statName.Trim());
                        if (businessTripStat != null) {
                            this.BusinessTripStatistics.Add(businessTripStat);
                        }
                    }
                } else {
                    Statistic businessTripStat = this.AllStatistics.FirstOrDefault(stats => stats.Name == busTripStatValue.Trim());
                    if(businessTripStat != null) {
                        this.BusinessTripStatistics.Add(businessTripStat);
                    }
                }
            }

            // Same name parsing as the business trip setting, for overtime; the blocks below
            // repeat it for exceptional, maternity and paternity leave.
            if (OvertimeStat.Value != string.Empty) {
                string overtimeStatValue = OvertimeStat.Value;
                if (overtimeStatValue.IndexOf(',') > 0) {
                    string[] statsArr = overtimeStatValue.Split(',');
                    foreach (string statName in statsArr) {
                        Statistic overtimeStat = this.AllStatistics.FirstOrDefault(stats => stats.Name == statName.Trim());
                        if (overtimeStat != null) {
                            this.OvertimeStatistics.Add(overtimeStat);
                        }
                    }
                } else {
                    Statistic overtimeStat = this.AllStatistics.FirstOrDefault(stats => stats.Name == overtimeStatValue.Trim());
                    if (overtimeStat != null) {
                        this.OvertimeStatistics.Add(overtimeStat);
                    }
                }
            }

            if (ExceptionalStat.Value != string.Empty) {
                string exceptionalStatValue = ExceptionalStat.Value;
                if (exceptionalStatValue.IndexOf(',') > 0) {
                    string[] statsArr = exceptionalStatValue.Split(',');
                    foreach (string statName in statsArr) {
                        Statistic exceptionalStat = this.AllStatistics.FirstOrDefault(stats => stats.Name == statName.Trim());
                        if (exceptionalStat != null) {
                            this.ExceptionalLeaveStatistics.Add(exceptionalStat);
                        }
                    }
                } else {
                    Statistic exceptionalStat = this.AllStatistics.FirstOrDefault(stats => stats.Name == exceptionalStatValue.Trim());
                    if (exceptionalStat != null) {
                        this.ExceptionalLeaveStatistics.Add(exceptionalStat);
                    }
                }
            }

            if (MaternityStat.Value != string.Empty) {
                string maternityStatValue = MaternityStat.Value;
                if (maternityStatValue.IndexOf(',') > 0) {
                    string[] statsArr = maternityStatValue.Split(',');
                    foreach (string statName in statsArr) {
                        Statistic maternityStat = this.AllStatistics.FirstOrDefault(stats => stats.Name == statName.Trim());
                        if (maternityStat != null)
                            this.MaternityLeaveStatistics.Add(maternityStat);
                    }
                } else {
                    Statistic maternityStat = this.AllStatistics.FirstOrDefault(stats => stats.Name == maternityStatValue.Trim());
                    if (maternityStat != null)
                        this.MaternityLeaveStatistics.Add(maternityStat);
                }
            }

            if (PaternityStat.Value != string.Empty) {
                string paternityStatValue = PaternityStat.Value;
                if (paternityStatValue.IndexOf(',') > 0) {
                    string[] statsArr = paternityStatValue.Split(',');
                    foreach (string statName in statsArr) {
                        Statistic paternityStat = this.AllStatistics.FirstOrDefault(stats => stats.Name == statName.Trim());
                        if (paternityStat != null)
                            this.PaternityLeaveStatistics.Add(paternityStat);
                    }
                } else {
                    Statistic paternityStat = this.AllStatistics.FirstOrDefault(stats => stats.Name == paternityStatValue.Trim());
                    if (paternityStat != null)
                        this.PaternityLeaveStatistics.Add(paternityStat);
                }
            }

            // Entries are split at each comma before formula parsing, so a formula entry cannot
            // contain a comma itself.
            if (AdditionalStats.ExtendedValue != string.Empty) {
                string additionalStatValue = AdditionalStats.ExtendedValue;
                string[] additionalStatStrings;
                if (additionalStatValue.IndexOf(',') > 0) {
                    additionalStatStrings = additionalStatValue.Split(',');
                } else {
                    additionalStatStrings = new string[] { additionalStatValue };
                }
                
                foreach (string statName in additionalStatStrings) {
                    // A formula entry has the form Excel_Formula(caption){expression}. The text
                    // between the first '(' and ')' becomes the top caption. The text between
                    // braces is both the column name and the formula key. For example,
                    // Excel_Formula(Extra){Night+Shift} gives caption "Extra" and name
                    // "Night+Shift".
                    if (statName.Contains("Excel_Formula")) {
                        int index = statName.IndexOf('(')+1;
                        int lastIndex = statName.IndexOf(')');
                        string myStat = statName.Substring(index, lastIndex - index);
                        this.AdditionalStatisticsHeaders.Add(myStat);

                        int indexOpen = statName.IndexOf('{');
                        int indexClose = statName.IndexOf('}');
                        string valueStrings = statName.Substring(indexOpen+1, indexClose - indexOpen-1);
                        string template = valueStrings;
                        this.AdditionalStatisticsHeaderNames.Add(valueStrings);
                        // Operands are split on + - * /. An operand written as Excel_Column(X)
                        // becomes X{{row}}. An operand naming an already listed column becomes
                        // that column's letter plus {{row}}: with Night and Shift at columns 12
                        // and 13 the template becomes M{{row}}+N{{row}}. Other operands, such as
                        // numbers, stay as literal text.
                        string[] formulaStatNames = valueStrings.Split('+', '-', '*', '/');
                        int columnIndex = 11;
                        foreach (string formulaStatName in formulaStatNames) {
                            
                            string dajm = "";
                            if (formulaStatName.StartsWith("Excel_Column(")) {
                                int index2 = formulaStatName.IndexOf('(');
                                int lastIndex2 = formulaStatName.IndexOf(')');
                                dajm = formulaStatName.Substring(index2+1,lastIndex2 - index2-1);
                                template = template.Replace(formulaStatName, dajm + "{{row}}");
                            } else {
                                if (this.AdditionalStatisticsHeaderNames.Contains(formulaStatName)) {
                                    columnIndex = fixedColumnsCount + this.AdditionalStatisticsHeaderNames.IndexOf(formulaStatName);
                                    // RowColumnToPosition gives the A1-style name of zero-based
                                    // row 98 in that column, e.g. M99; replacing "99" leaves the
                                    // column letter and the placeholder.
                                    dajm = CellRange.RowColumnToPosition(98, columnIndex).Replace("99", "{{row}}");
                                    template = template.Replace(formulaStatName, dajm);
                                    // A referenced statistic is also added to
                                    // AdditionalStatistics, if not there yet, so its minutes are
                                    // collected per day.
                                    Statistic formulaStat = this.AllStatistics.FirstOrDefault(stats => stats.Name == formulaStatName.Trim());
                                    if (formulaStat != null && !this.AdditionalStatistics.Contains(formulaStat)) {
                                        this.AdditionalStatistics.Add(formulaStat);
                                        this.AdditionalStatisticSums.Add(formulaStat, 0);
                                    }
                                }
                            }
                        }
                        
                        // Registering the expression makes the writers emit a formula for this
                        // column instead of a value.
                        this.AdditionalStatisticFormulas.Add(valueStrings);
                        this.AdditionalStatisticFormulaTemplates.Add(valueStrings, template);                        
                        
                    } else {
                        // A plain name adds a value column captioned with the statistic's
                        // description; unknown names and repeats are skipped.
                        Statistic addStatishtic = this.AllStatistics.FirstOrDefault(stats => stats.Name == statName.Trim());
                        if (addStatishtic != null) {
                            if (!this.AdditionalStatistics.Contains(addStatishtic)) {
                                this.AdditionalStatistics.Add(addStatishtic);
                                this.AdditionalStatisticSums.Add(addStatishtic, 0);
                                this.AdditionalStatisticsHeaders.Add(addStatishtic.Description);
                                this.AdditionalStatisticsHeaderNames.Add(addStatishtic.Name);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Reports whether all six report settings are present and not blank: the five group
        /// settings by Value, the additional-statistics setting by ExtendedValue. It does not check
        /// that the names match existing statistics.
        /// </summary>
        public bool CheckReportParameters() {
            bool allSet = true;
            Setting BusinessTripStat = SettingsRepository.GetSetting("taWHBusinessTripStatistics", string.Empty);
            Setting OvertimeStat = SettingsRepository.GetSetting("taWHOvertimeStatistics", string.Empty);
            Setting ExceptionalStat = SettingsRepository.GetSetting("taWHExceptionalLeaveStatistics", string.Empty);
            Setting MaternityStat = SettingsRepository.GetSetting("taWHMaternityLeaveStatistics", string.Empty);
            Setting PaternityStat = SettingsRepository.GetSetting("taWHPaternityLeaveStatistics", string.Empty);
            Setting AdditionalStats = SettingsRepository.GetSetting("taWHAdditionalStatstics", string.Empty);
            if (BusinessTripStat == null || string.IsNullOrWhiteSpace(BusinessTripStat.Value))
                allSet = false;
            if (OvertimeStat == null || string.IsNullOrWhiteSpace(OvertimeStat.Value))
                allSet = false;
            if (ExceptionalStat == null || string.IsNullOrWhiteSpace(ExceptionalStat.Value))
                allSet = false;
            if (MaternityStat == null || string.IsNullOrWhiteSpace(MaternityStat.Value))
                allSet = false;
            if (PaternityStat == null || string.IsNullOrWhiteSpace(PaternityStat.Value))
                allSet = false;
            if (AdditionalStats == null || string.IsNullOrWhiteSpace(AdditionalStats.ExtendedValue))
                allSet = false;

            return allSet;
        }

        #region Utility functions

        /// <summary>
        /// Translated month name followed by the year, used in the title and every table caption.
        /// </summary>
        private string GetMonthAndYear(DateTime date) {
            return DateTimeUtils.GetMonthName(date.Month, this.reportLang) + " " + date.Year.ToString();
        }

        /// <summary>
        /// Adds the named styles to the document before any cell refers to them. The number formats
        /// show hours with two decimals and thousands separators. centerAndNumber has an empty
        /// third section, so zero values display as blank. alignRightAndNumber has two sections and
        /// shows zero as 0.00.
        /// </summary>
        private void SetupReportStyles() {
            
            this.boldFont = spreadsheetDoc.Styles.Add("boldFontStyle");
            this.boldFont.Font.Weight = ExcelFont.BoldWeight;

            this.boldNameLeft = spreadsheetDoc.Styles.Add("boldNameLeft");
            this.boldNameLeft.HorizontalAlignment = HorizontalAlignmentStyle.Left;
            this.boldNameLeft.Font.Weight = ExcelFont.BoldWeight;
            this.boldNameLeft.Font.Size = 240;
            
            this.boldDateRight = spreadsheetDoc.Styles.Add("boldDateRight");
            this.boldDateRight.HorizontalAlignment = HorizontalAlignmentStyle.Right;
            this.boldDateRight.Font.Weight = ExcelFont.BoldWeight;
            this.boldDateRight.Font.Size = 240;

            this.offDayBackground = spreadsheetDoc.Styles.Add("offDayBackground");
            this.offDayBackground.FillPattern.SetSolid(this.dayOffColor);
            this.offDayBackground.HorizontalAlignment = HorizontalAlignmentStyle.Center;

            this.centeredText = spreadsheetDoc.Styles.Add("centeredText");
            this.centeredText.HorizontalAlignment = HorizontalAlignmentStyle.Center;
            this.centeredText.VerticalAlignment = VerticalAlignmentStyle.Center;

            this.centerAndNumber = spreadsheetDoc.Styles.Add("centerAndNumber");
            this.centerAndNumber.HorizontalAlignment = HorizontalAlignmentStyle.Center;
            this.centerAndNumber.VerticalAlignment = VerticalAlignmentStyle.Center;
            this.centerAndNumber.NumberFormat = "#,##0.00;\\-#,##0.00;";

            this.boldAndCentered = spreadsheetDoc.Styles.Add("boldAndCentered");
            this.boldAndCentered.HorizontalAlignment = HorizontalAlignmentStyle.Center;
            this.boldAndCentered.VerticalAlignment = VerticalAlignmentStyle.Center;
            this.boldAndCentered.Font.Weight = ExcelFont.BoldWeight;
            
            this.alignRight = spreadsheetDoc.Styles.Add("alignRight");
            this.alignRight.HorizontalAlignment = HorizontalAlignmentStyle.Right;

            this.alignLeft = spreadsheetDoc.Styles.Add("alignLeft");
            this.alignLeft.HorizontalAlignment = HorizontalAlignmentStyle.Left;

            this.alignRightAndNumber = spreadsheetDoc.Styles.Add("alignRightAndNumber");
            this.alignRightAndNumber.HorizontalAlignment = HorizontalAlignmentStyle.Right;
            this.alignRightAndNumber.NumberFormat = "#,##0.00;\\-#,##0.00";
        }

        /// <summary>
        /// Converts minutes to decimal hours rounded to two places for number cells: 450 gives 7.5,
        /// 100 gives 1.67, and -90 gives -1.5.
        /// </summary>
        private double MinutesToExcelValue(int Minutes) {
            double days = (((double)Minutes) / 60);
            return Math.Round(days,2); 
        }

        /// <summary>
        /// Formats minutes as h:mm with a leading minus for negatives and unbounded hours: 485
        /// gives "8:05", -75 gives "-1:15", 0 gives "0:00", and 1500 gives "25:00".
        /// </summary>
        private string MinutesToString(int Minutes) {
            string prefix = Minutes < 0 ? "-" : string.Empty;
            return prefix +  (Math.Abs(Minutes) / 60).ToString() + ":" + (Math.Abs(Minutes) % 60).ToString("D2");
        }

        /// <summary>
        /// Reads every label by key for reportLang, with an English default text passed alongside.
        /// Weekday names are cut to their first three characters, so each translated name must have
        /// at least three characters or Substring throws. The company name comes from the
        /// configuration, in upper case.
        /// </summary>
        private void TranslateKeywords() {
            this.Monday = TranslationManager.Translate("mm_monday", "Monday", this.reportLang).Substring(0, 3);
            this.Tuesday = TranslationManager.Translate("mm_tuesday", "Tuesday", this.reportLang).Substring(0, 3);
            this.Wednesday = TranslationManager.Translate("mm_wednesday", "Wednesday", this.reportLang).Substring(0, 3);
            this.Thursday = TranslationManager.Translate("mm_thursday", "Thursday", this.reportLang).Substring(0, 3);
            this.Friday = TranslationManager.Translate("mm_friday", "Friday", this.reportLang).Substring(0, 3);
            this.Saturday = TranslationManager.Translate("mm_saturday", "Saturday", this.reportLang).Substring(0, 3);
            this.Sunday = TranslationManager.Translate("mm_sunday", "Sunday", this.reportLang).Substring(0, 3);
            this.WorkerString = TranslationManager.Translate("ta_worker", "Worker", this.reportLang);
            this.MonthString = TranslationManager.Translate("blk_month", "Month", this.reportLang) + ":";
            this.DateTranslated = TranslationManager.Translate("mm_date", "Date", this.reportLang);
            this.DayTranslated = TranslationManager.Translate("takit_day", "Day", this.reportLang);
            this.TotalTranslated = TranslationManager.Translate("ta_total", "Total", this.reportLang);
            this.LeaveTranslated = TranslationManager.Translate("mm_leave", "Leave", this.reportLang);
            this.OvertimeTranslated = TranslationManager.Translate("stat_overtime", "Overtime", this.reportLang);
            this.ArrivalTranslated = TranslationManager.Translate("am_fd_arrival", "Arrival", this.reportLang);
            this.PersonLeaveTranslated = TranslationManager.Translate("am_fd_leave", "Leave", this.reportLang);
            this.RecordOfWorkHours = TranslationManager.Translate("ta_record_of_work_hours", "Record of work hours", this.reportLang);
            this.RecordOfPresenceAtWork = TranslationManager.Translate("ta_record_of_presence_at_work", "Record of presence at work", this.reportLang);
            this.RegularLeaveTranslated = TranslationManager.Translate("ta_regular", "Regular", this.reportLang);
            this.ExceptionLeaveTranslated = TranslationManager.Translate("ta_exceptional", "Exceptional", this.reportLang);
            this.PaternityLeaveTranslated = TranslationManager.Translate("ta_paternity", "Paternity", this.reportLang);
            this.MaternityLeaveTranslated = TranslationManager.Translate("ta_maternity", "Maternity", this.reportLang);
            this.SickLeaveTranslated = TranslationManager.Translate("ta_sick", "Sick", this.reportLang);
            this.BusinessTripTranslated = TranslationManager.Translate("ta_business_trip", "Business trip", this.reportLang);
            this.StatusMonthStart = TranslationManager.Translate("ta_start_month_balance", "Balance at start of month", this.reportLang);
            this.StatusMonthEnd = TranslationManager.Translate("ta_end_month_balance", "Balance at end of month", this.reportLang);
            this.PlusMinusTranslated = TranslationManager.Translate("ta_excess_shortage", "Excess / shortage", this.reportLang);
            this.PlusMinusHoursTranslated = TranslationManager.Translate("ta_excess_shortage_hours", "", this.reportLang);
            this.PlusTranslated = TranslationManager.Translate("ta_excess", "Excess", this.reportLang);
            this.MinusTranslated = TranslationManager.Translate("ta_shortage", "Shortage", this.reportLang);
            this.UnpaidAbsenceDuringWorkTime = TranslationManager.Translate("ta_unpaid_absence_during_work_time", "Unpaid absence during work time", this.reportLang);
            this.WeekendOrHolidayTranslated = TranslationManager.Translate("ta_weekend_or_holiday", "Weekend or holiday", this.reportLang);
            this.PresenceFromTimeAttendance = TranslationManager.Translate("mm_presence", "Presence", this.reportLang);
            this.WorkObligationTranslated = TranslationManager.Translate("mm_work_obligation", "Work obligation", this.reportLang);
            // Splits at the first space when it is past position 0: "Work obligation" gives "Work"
            // and " obligation (hours)", with the space kept at the start of the second part.
            // Without such a space both entries remain null.
            this.WorkObligationSplit = new string[2];
            if(this.WorkObligationTranslated.IndexOf(' ') > 0) {
                int index = this.WorkObligationTranslated.IndexOf(' ');
                this.WorkObligationSplit[0] = this.WorkObligationTranslated.Substring(0,index);
                this.WorkObligationSplit[1] = this.WorkObligationTranslated.Substring(index) + " (" + TranslationManager.Translate("mm_hours", "hours", this.reportLang) + ")";
            }
            this.CompanyName = CodeksConfigManager.CompanyName.ToUpper();
        }

        /// <summary>
        /// Maps a weekday to the abbreviation prepared by TranslateKeywords; any other value yields
        /// an empty string.
        /// </summary>
        private string GetShortDayName(DayOfWeek dayOfWeek) {
            switch(dayOfWeek) {
                case DayOfWeek.Monday:
                    return this.Monday;
                case DayOfWeek.Tuesday:
                    return this.Tuesday;
                case DayOfWeek.Wednesday:
                    return this.Wednesday;
                case DayOfWeek.Thursday:
                    return this.Thursday;
                case DayOfWeek.Friday:
                    return this.Friday;
                case DayOfWeek.Saturday:
                    return this.Saturday;
                case DayOfWeek.Sunday:
                    return this.Sunday;
                default:
                    return string.Empty;
            }
        }
        #endregion
    }

}
