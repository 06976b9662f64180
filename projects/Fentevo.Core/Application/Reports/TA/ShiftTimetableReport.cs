/*
 * Builds a spreadsheet that lays out, for each selected time-attendance user, one column per day
 * in a date range, showing each day's shift code, absence or sickness statistic and work
 * obligation, colored by timetable, statistic, holiday or weekend. GenerateReport and
 * GenerateReportStream both call Generate to fill the worksheet of the inherited spreadsheet
 * document, then save it to a file or to an in-memory HTML fragment. Generate writes a two-row
 * header (month names above day numbers), then a block of rows per user, then styles the table and
 * appends a legend of every timetable and statistic used. The currentWsRow and currentWsCol fields
 * act as a write cursor shared across these phases, and SetColor fills ranges and picks a readable
 * font color.
 */
using GemBox.Spreadsheet;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Reports.TA
{
    /// <summary>
    /// Report that writes into the worksheet and document objects inherited from ReportBase; a
    /// single Generate run fills one new worksheet, so each public call adds one sheet to the
    /// document.
    /// </summary>
    public class ShiftTimetableReport: ReportBase
    {
        #region Private members

        /// <summary>
        /// Source name passed to every Log call so that entries from this report can be told apart.
        /// </summary>
        private const string reportName = "ShiftTimetableReport";

        /// <summary>
        /// Row cursor that Generate moves down through the header, the user blocks and the legend;
        /// it ends one past the last written table row, which is then used to size the table range.
        /// </summary>
        int currentWsRow;
        /// <summary>
        /// Column cursor; 0 to 7 hold the user caption, 8 holds the Σ total, and day columns start
        /// at 9.
        /// </summary>
        int currentWsCol;

        #endregion

        #region Constructor & destructor

        public ShiftTimetableReport(
            ReportCreatorInfo creatorInfo):
            base(creatorInfo)
        {
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Fills the worksheet and returns false if anything inside the try fails, logging the
        /// exception; a missing date is thrown before the try, so that exception reaches the public
        /// caller instead of turning into false.
        /// </summary>
        bool Generate(
            DateTime from,
            DateTime to,
            List<int> userIds,
            bool addHeaderAndFooter,
            bool showTimetables,
            bool showAbsence,
            bool showSickness,
            bool showWorkObligation,
            bool showNotes)
        {
            Log(Message.INFO_MESSAGE, reportName, "Generate start");

            // Checked before the try block, so this exception is not caught here or in
            // GenerateReport and reaches whoever called the public method.
            if (from == DateTime.MinValue || to == DateTime.MinValue)
                throw new Exception("Date is mandatory");

            // Time of day is dropped so the day loop and the worktime query compare whole dates
            // only.
            from = from.Date;
            to = to.Date;

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(
                    Fentevo.FentevoLib.Translations.TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.PrintOptions.Portrait = false;
                
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = Fentevo.FentevoLib.Translations.TranslationManager.Translate("ta_user_shifts_report", "User shifts report", reportLang);

                // Company
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                // Header and footer are only asked for when the caller wants page output;
                // CreateHeader receives the range so it can show the period.
                if (addHeaderAndFooter)
                {
                    CreateHeader(from, to);
                    CreateFooter();
                }

                // Cursor is reset here because the header and footer calls above do not place
                // table cells.
                currentWsRow = 0;
                currentWsCol = 0;

                // Fallback colors used when the configured hex strings below cannot be parsed.
                var defaultBackgroundColor = SpreadsheetColor.FromName(ColorName.White);
                var holidayBackgroundColor = SpreadsheetColor.FromArgb(12508602);
                var weekendBackgroundColor = SpreadsheetColor.FromArgb(15658734);

                // Settings hold colors as hex text; a value that fails to parse keeps the fallback
                // color instead of throwing.
                if (int.TryParse(TASettings.StatisticHoliday.Color, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int holidayBackgroundColorArgb))
                    holidayBackgroundColor = SpreadsheetColor.FromArgb(holidayBackgroundColorArgb);
                if (int.TryParse(TASettings.StatisticWeekend.Color, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int weekendBackgroundColorArgb))
                    weekendBackgroundColor = SpreadsheetColor.FromArgb(weekendBackgroundColorArgb);

                // Caption of the user column in the top row; the row below is written empty so the
                // two header rows line up, and the cursor then skips the eight caption columns to
                // the Σ column.
                WriteData(Fentevo.FentevoLib.Translations.TranslationManager.Translate("mm_user", "User", reportLang), currentWsRow, currentWsCol, 8);
                WriteData(string.Empty, currentWsRow + 1, currentWsCol, 8);
                currentWsCol += 8;

                WriteData("Σ", currentWsRow, currentWsCol, 0);
                WriteData(string.Empty, currentWsRow + 1, currentWsCol, 0);
                currentWsCol++;

                int currentFromToDaysCount = 0;

                // One column per calendar day from 'from' to 'to' inclusive, starting at column 9;
                // the counter records how many day columns exist for sizing later.
                for (DateTime currentDate = from.Date; currentDate <= to.Date; currentDate = currentDate.AddDays(1))
                {
                    // A month label is written once, on the last day of a month or the last day of
                    // the range, spanning back over that month's columns already written.
                    if (currentDate == to.Date || currentDate == DateTimeUtils.GetLastDayOfMonth(currentDate))
                    {
                        // currentWsCol - 8 is the number of day columns written so far including
                        // this one, so the label never reaches back past the first day column; for
                        // example, from 20 Jan to 5 Feb, on 31 Jan the column is 20, giving
                        // min(12, 31) = 12 and a label starting at column 9, and on 5 Feb the
                        // column is 25, giving min(17, 5) = 5 and a label starting at column 21.
                        int daysInMonth = Math.Min(currentWsCol - 8, currentDate.Day);
                        int firstDayColumn = currentWsCol - daysInMonth + 1;

                        WriteData(DateTimeUtils.GetMonthName(currentDate.Month, this.reportLang), currentWsRow, firstDayColumn, daysInMonth);
                    }

                    WriteData(currentDate.Day, currentWsRow + 1, currentWsCol, 0);

                    // Holiday coloring takes precedence over weekend coloring; an ordinary day
                    // stays white.
                    SpreadsheetColor backgroundColor = defaultBackgroundColor;
                    if (HolidayRepository.IsHoliday(currentDate))
                        backgroundColor = holidayBackgroundColor;
                    else if (DateTimeUtils.IsWeekend(currentDate))
                        backgroundColor = weekendBackgroundColor;
                    SetColor(currentWsRow + 1, currentWsCol, currentWsRow + 1, currentWsCol, backgroundColor);

                    currentWsCol++;
                    currentFromToDaysCount++;
                }

                // Skips both header rows so the first user block starts at row 2.
                currentWsRow += 2;

                // Statistic ids that count as absence or sickness, collected once so the per-day
                // checks below are set lookups; one statistic may be in both sets.
                HashSet<int> absenceStatistics = new HashSet<int>();
                HashSet<int> sicknessStatistics = new HashSet<int>();
                foreach (var statistic in StatisticsRepository.GetAll())
                {
                    if (statistic.isAbsent)
                        absenceStatistics.Add(statistic.Id);
                    if (statistic.isSickness)
                        sicknessStatistics.Add(statistic.Id);
                }
                    
                // Timetables and statistics actually shown in the grid, gathered so the legend
                // lists only those.
                HashSet<Timetable> timetables = new HashSet<Timetable>();
                HashSet<Statistic> statistics = new HashSet<Statistic>();

                // Rows per user: one shared row for timetable, absence or sickness, one for work
                // obligation and one for notes; with every option off it still gets one row, e.g.
                // timetables plus work obligation gives 2.
                int rowsPerUser = 0;
                if (showTimetables || showAbsence || showSickness)
                    rowsPerUser++;
                if (showWorkObligation)
                    rowsPerUser++;
                if (showNotes)
                    rowsPerUser++;
                if (rowsPerUser < 1)
                    rowsPerUser = 1;

                foreach (var userId in userIds)
                {
                    var user = UsersRepository.GetUser(userId);

                    // Unknown users and users without time attendance get no rows at all.
                    if (user == null || !user.IsTimeAttendance)
                        continue;

                    string userCaption = user.PersonalName;
                    // The department name is added on a second line only when the block is tall
                    // enough to show it.
                    if (rowsPerUser > 1)
                        userCaption += "\n" + Repositories.DepartmentsRepository.GetName(user.DepartmentId);

                    // Name block and Σ column are merged across all of the user's rows before the
                    // caption is written into the top-left cell.
                    MergeCells(currentWsRow, 0, rowsPerUser, 8);
                    MergeCells(currentWsRow, 8, rowsPerUser, 0);
                    WriteData(userCaption, currentWsRow, 0, 0);

                    // The user's write lock is held for the whole time the navigator is built and
                    // the user's worktimes are read.
                    using (user.Locker.ObjectWriteLock())
                    {
                        TAWorktimesNavigator navigator;

                        // The navigator is constructed inside a database transaction that is
                        // committed as soon as construction finishes.
                        using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction())
                        {
                            navigator = new TAWorktimesNavigator(userId, from, to);
                            t.Commit();
                        }

                        int userWorkObligation = 0;
                        // Every user starts again at the first day column.
                        currentWsCol = 9;

                        // Sorting puts, for each start day, absence or sickness worktimes first
                        // (false sorts before true), then by master and Id; grouping by day and
                        // taking First leaves one worktime per day, so an absence wins over a
                        // normal shift on the same date.
                        foreach (Worktime worktime in navigator.GetWorktimes(
                            from.Date,
                            to.Date,
                            new WorktimesRecordType[] {
                                        WorktimesRecordType.TAWO,
                                        WorktimesRecordType.HOLIT
                            })
                            .OrderBy(w => w.startDay)
                            .ThenBy(w => !absenceStatistics.Contains(w.StatId)
                                         && !sicknessStatistics.Contains(w.StatId))
                            .ThenBy(w => w.master)
                            .ThenBy(w => w.Id)
                            .GroupBy(w => w.startDay)
                            .Select(w => w.First()))
                        {
                            Timetable timetable = navigator.GetTimetable(
                                0,
                                worktime.startDay,
                                null,
                                true);

                            int workObligation = navigator.GetWorkObligation(
                                0,
                                worktime.startDay,
                                null);

                            // Offset of the next free row inside the user's block; work
                            // obligation, when shown, takes the first row and pushes the timetable
                            // or statistic down.
                            int currentRow = 0;

                            // Work obligation
                            if (showWorkObligation && workObligation > 0)
                            {
                                // Obligation is divided by 60 to give hours and cut to three
                                // characters to fit the narrow cell, e.g. 450 gives "7.5" and 500
                                // gives "8.3".
                                string strWorkObligation = (workObligation / 60.0).ToString().Truncate(3);
                                WriteData(strWorkObligation, currentWsRow + currentRow, currentWsCol, 0);
                                currentRow++;
                                
                            }

                            var mainColor = defaultBackgroundColor;
                            if (HolidayRepository.IsHoliday(worktime.startDay))
                                mainColor = holidayBackgroundColor;
                            else if (DateTimeUtils.IsWeekend(worktime.startDay))
                                mainColor = weekendBackgroundColor;

                            // Each flag needs both its option on and a matching statistic; when
                            // either holds, the statistic is shown instead of the timetable.
                            bool user_absence = showAbsence && absenceStatistics.Contains(worktime.StatId);
                            bool user_sickness = showSickness && sicknessStatistics.Contains(worktime.StatId);

                            if (user_absence || user_sickness)
                            {
                                Statistic statistic = StatisticsRepository.GetById(worktime.StatId);
                                if (statistic != null)
                                {
                                    // Statistic name is cut to three characters for the cell; its
                                    // parsed hex color, when valid, replaces the holiday or
                                    // weekend color.
                                    string strStatistic = statistic.Name.Truncate(3) ?? string.Empty;
                                    WriteData(strStatistic, currentWsRow + currentRow, currentWsCol, 0);
                                    if (int.TryParse(statistic.Color, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int statColorArgb))
                                        mainColor = SpreadsheetColor.FromArgb(statColorArgb);
                                    statistics.Add(statistic);
                                }

                                // The row is used even when the statistic is not found, so later
                                // rows keep their position.
                                currentRow++;
                            }
                            else if (showTimetables)
                            {
                                if (timetable != null)
                                {
                                    string strTimetable = timetable.Code.Truncate(3) ?? string.Empty;
                                    WriteData(strTimetable, currentWsRow + currentRow, currentWsCol, 0);
                                    // The timetable color replaces the day color when it is
                                    // positive or when the timetable has a code.
                                    if ((timetable.Color > 0) || (!string.IsNullOrEmpty(strTimetable)))
                                        mainColor = SpreadsheetColor.FromArgb(timetable.Color);
                                    timetables.Add(timetable);
                                }

                                currentRow++;
                            }

                            // The chosen color fills the day's column across every row of the
                            // user's block, not just the written cell.
                            SetColor(currentWsRow, currentWsCol, currentWsRow + rowsPerUser - 1, currentWsCol, mainColor);

                            // Obligation is summed in the same unit it was read, and converted to
                            // whole hours only after the loop.
                            userWorkObligation += workObligation;
                            currentWsCol++;                            
                        }

                        // Integer division drops leftover minutes, e.g. 960 gives 16 and 970 also
                        // gives 16.
                        int workHours = userWorkObligation / 60;
                        WriteData(workHours.ToString() + " ", currentWsRow, 8, 0);
                    }

                    // Moves the cursor below this user's block; skipped users never reach this
                    // line.
                    currentWsRow += rowsPerUser;
                }

                // Set page to fit all the columns in one page
                workSheet.PrintOptions.AutomaticPageBreakScalingFactor = 94;

                // Total table width: 8 caption columns, 1 Σ column and one per day.
                int fromToColumnsCount = currentFromToDaysCount + 9;

                double printableWidth = workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.LeftMargin - workSheet.PrintOptions.RightMargin;
                // Printable width is split into 40 parts and every table column gets the same
                // width.
                double colWidth = printableWidth / 40;

                // Try to set appropriate column widths
                foreach (ExcelCell col in workSheet.Cells.GetSubrangeAbsolute(0, 0, 0, fromToColumnsCount - 1))
                    col.Column.SetWidth(colWidth, LengthUnit.ZeroCharacterWidth);

                SetTableHeaderStyle(workSheet.Rows[0], fromToColumnsCount);

                // Table
                CellRange table = workSheet.Cells.GetSubrangeAbsolute(0, 0, currentWsRow - 1, fromToColumnsCount - 1);
                // Data range starts one row below the top so the month row is left out of the cell
                // borders; the caption, Σ and day ranges are carved out of it by column offset.
                CellRange table_data = table.GetSubrangeRelative(1, 0, table.Width, table.Height - 1);
                CellRange table_left = table_data.GetSubrangeRelative(0, 0, 8, table_data.Height);
                CellRange table_controlColumn = table_data.GetSubrangeRelative(0, 8, 1, table_data.Height);
                CellRange table_days = table_data.GetSubrangeRelative(0, 9, table_data.Width - 9, table_data.Height);

                table.Style.ShrinkToFit = true;

                table_data.Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.InsideHorizontal | MultipleBorders.InsideVertical, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);

                table_left.Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
                table_left.Style.VerticalAlignment = VerticalAlignmentStyle.Top;

                table_controlColumn.Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                table_controlColumn.Style.VerticalAlignment = VerticalAlignmentStyle.Top;

                table_days.Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                table_days.Style.VerticalAlignment = VerticalAlignmentStyle.Center;

                // Labels legend
                if (timetables.Count > 0 || statistics.Count > 0)
                {
                    // Each legend entry takes 8 columns (1 for the code and 7 for the name), so
                    // the row width is rounded down to a multiple of 8; e.g. 31 days give 40
                    // columns and 40 per row, 17 days give 26 columns and 24 per row, and since at
                    // least 10 columns exist it is never below 8.
                    int labelsPerRow = fromToColumnsCount - (fromToColumnsCount % 8);

                    // Pre-increment leaves one empty row between the table and the legend title.
                    WriteData(Fentevo.FentevoLib.Translations.TranslatedStrings.Legend.Translate(this.reportLang), ++currentWsRow, 0, labelsPerRow);
                    CellRange legend = workSheet.Cells.GetSubrangeAbsolute(currentWsRow, 0, currentWsRow, fromToColumnsCount - 1);
                    // GemBox font size is given in twentieths of a point, so 200 makes the title
                    // 10 point.
                    legend.Style.Font.Size = 16 * 12.5;
                    legend.Style.Font.Weight = ExcelFont.BoldWeight;
                    legend.Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                    legend.Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                    currentWsRow++;
                    currentWsCol = 0;

                    // Ordered by code, name and Id so the legend order does not depend on which
                    // user or day first used a timetable.
                    foreach (Timetable timetable in timetables.OrderBy(t => t.Code).ThenBy(t => t.Name).ThenBy(t => t.Id))
                    {
                        string strTimetable = timetable.Code.Truncate(3) ?? string.Empty;
                        string strTimetableName = timetable.Name ?? string.Empty;

                        SpreadsheetColor color = defaultBackgroundColor;
                        // Same color rule as in the grid, so the legend swatch matches the cells.
                        if ((timetable.Color > 0) || (!string.IsNullOrEmpty(strTimetable)))
                            color = SpreadsheetColor.FromArgb(timetable.Color);

                        var rangeLegendColor = SetColor(currentWsRow, currentWsCol, currentWsRow, currentWsCol, color);
                        rangeLegendColor.Style.ShrinkToFit = true;
                        rangeLegendColor.Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.InsideHorizontal | MultipleBorders.InsideVertical, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
                        rangeLegendColor.Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                        rangeLegendColor.Style.VerticalAlignment = VerticalAlignmentStyle.Center;

                        // Code goes in one column and the cursor moves past it; the name spans the
                        // next seven.
                        WriteData(strTimetable, currentWsRow, currentWsCol++, 1);
                        WriteData(strTimetableName, currentWsRow, currentWsCol, 7);

                        // currentWsCol + 7 is where the next entry would start; reaching the row
                        // width moves to the next row and wraps the column, e.g. with 24 per row
                        // an entry at column 16 ends with row + 1 and column 0.
                        currentWsRow += (currentWsCol + 7) / labelsPerRow;
                        currentWsCol = (currentWsCol + 7) % labelsPerRow;
                    }

                    // Only statistics with ShowInMenus are listed, even though others may have
                    // colored grid cells; the order follows PrintPosition first.
                    foreach (Statistic statistic in statistics.Where(s => s.ShowInMenus).OrderBy(s => s.PrintPosition).ThenBy(t => t.Name).ThenBy(t => t.Description).ThenBy(s => s.Id))
                    {
                        string strStatistics = statistic.Name.Truncate(3) ?? string.Empty;
                        string strStatisticsDescription = statistic.Description ?? string.Empty;

                        SpreadsheetColor color = defaultBackgroundColor;
                        // An unparsable statistic color falls back to white, matching how the grid
                        // cell kept its day color in that case.
                        if (int.TryParse(statistic.Color, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int statColorArgb))
                            color = SpreadsheetColor.FromArgb(statColorArgb);

                        var rangeLegendColor = SetColor(currentWsRow, currentWsCol, currentWsRow, currentWsCol, color);
                        rangeLegendColor.Style.ShrinkToFit = true;
                        rangeLegendColor.Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.InsideHorizontal | MultipleBorders.InsideVertical, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
                        rangeLegendColor.Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                        rangeLegendColor.Style.VerticalAlignment = VerticalAlignmentStyle.Center;

                        WriteData(strStatistics, currentWsRow, currentWsCol++, 1);
                        WriteData(strStatisticsDescription, currentWsRow, currentWsCol, 7);

                        currentWsRow += (currentWsCol + 7) / labelsPerRow;
                        currentWsCol = (currentWsCol + 7) % labelsPerRow;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure after the date check is logged and reported as false, leaving
                // whatever was already written in the sheet.
                Log(Message.ERROR_MESSAGE, reportName, ex.Message, ex);
                return false;
            }

            return true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Fills the range with a solid color and picks a white or black font by the color's
        /// brightness so text stays readable; the range is returned so callers can add borders and
        /// alignment.
        /// </summary>
        CellRange SetColor(
            int firstAbsoluteRow,
            int firstAbsoluteColumn,
            int lastAbsoluteRow,
            int lastAbsoluteColumn,
            SpreadsheetColor color)
        {
            CellRange range =
                workSheet.Cells.GetSubrangeAbsolute(
                    firstAbsoluteRow,
                    firstAbsoluteColumn,
                    lastAbsoluteRow,
                    lastAbsoluteColumn);

            range.Style.FillPattern.SetSolid(color);

            // Brightness below 0.5 is treated as a dark background and gets white text, anything
            // else gets black.
            float colorBrightness = JUtils.CalculateBrightnessFromRgb(color.ToArgb());
            if (colorBrightness < 0.5)
            {
                range.Style.Font.Color = SpreadsheetColor.FromName(ColorName.White);
            }
            else
            {
                range.Style.Font.Color = SpreadsheetColor.FromName(ColorName.Black);
            }

            return range;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Funkcija generiše Excel izvještaj o korisnicima i njihovim smjenama za određeni vremenski period.
        /// </summary>
        /// <param name="from">
        /// Odabrani datum početka perioda (obavezan).
        /// </param>
        /// <param name="to">
        /// Odabrani datum kraja perioda (obavezan).
        /// </param>
        /// <param name="userIds">
        /// Lista korisničkih ID-eva za generisanje izvještaja.
        /// Korisnici koji nisu "time attendance" se preskaču.
        /// </param>
        /// <param name="fileFormat">format fajla za generisanje izvještaja</param>
        /// <returns>
        /// Ime generisanog fajla, ili prazan string ako generisanje nije uspjelo.
        /// </returns>
        public string GenerateReport(
            DateTime from,
            DateTime to,
            List<int> userIds,
            FileFormat fileFormat,
            bool showTimetables,
            bool showAbsence,
            bool showSickness,
            bool showWorkObligation,
            bool showNotes)
        {
            // Header and footer are requested only for PDF output; every other format gets the
            // bare table.
            Log(Message.INFO_MESSAGE, reportName, "GenerateReport start");

            bool need_header_footer = (fileFormat == FileFormat.pdf);
            bool ok = Generate(from, to, userIds, need_header_footer, showTimetables, showAbsence, showSickness, showWorkObligation, showNotes);

            // A failed generation returns an empty file name without attempting to save.
            if (!ok)
            {
                Log(Message.WARNING_MESSAGE, reportName, "Generation failed");
                return string.Empty;
            }

            Log(Message.INFO_MESSAGE, reportName, "ReportSaving started");

            // The file name is made from a DateTime built from this value, the value itself and
            // the format name as extension, so calls within the same millisecond give the same
            // name.
            long time = DateTimeUtils.GetUTCTimeInMiliseconds();
            DateTime dateTime = new DateTime(time);
            string fileName = "ShiftTimetableReport_" + dateTime.Year+"_"+dateTime.Month+"_"+dateTime.Day+"_"+ time+"."+fileFormat.ToString();

            // A save failure is logged and an empty string is returned to the caller.
            try
            {
                Save(fileName, fileFormat);
                Log(Message.INFO_MESSAGE, reportName, "Report saved successful");
            }
            catch (Exception ex)
            {
                Log(Message.ERROR_MESSAGE, reportName, "Error saving report: " + ex.Message, ex);
                return string.Empty;
            }

            return fileName;
        }
        
        /// <summary>
        /// Funkcija generiše izvještaj o korisnicima i njihovim smjenama za određeni vremenski period.
        /// </summary>
        /// <param name="from">
        /// Odabrani datum početka perioda (obavezan).
        /// </param>
        /// <param name="to">
        /// Odabrani datum kraja perioda (obavezan).
        /// </param>
        /// <param name="userIds">
        /// Lista korisničkih ID-eva za generisanje izvještaja.
        /// Korisnici koji nisu "time attendance" se preskaču.
        /// </param>
        /// <returns>
        /// Stream generisanog izveštaja. Ne vraca null slucaj, bice vracen prazan stream.
        /// </returns>
        public Stream GenerateReportStream(
            DateTime from,
            DateTime to,
            List<int> userIds,
            bool showTimetables,
            bool showAbsence,
            bool showSickness,
            bool showWorkObligation,
            bool showNotes)
        {
            // Always asks for header and footer, unlike GenerateReport, and then saves the whole
            // workbook as an HTML fragment.
            Log(Message.INFO_MESSAGE, reportName, "Generate start");

            bool need_header_footer = true;
            bool ok = Generate(from, to, userIds, need_header_footer, showTimetables, showAbsence, showSickness, showWorkObligation, showNotes);
            // A failed generation returns an empty stream instead of null, as do save failures
            // below.
            if (!ok)
            {
                Log(Message.WARNING_MESSAGE, reportName, "Generation failed");
                return new MemoryStream();
            }

            Log(Message.INFO_MESSAGE, reportName, "ReportSaving started");

            try
            {   
                // HtmlFragment with EntireFile writes every worksheet as a fragment that can be
                // embedded in another page.
                HtmlSaveOptions htmlSaveOptions = new HtmlSaveOptions
                {
                    HtmlType = HtmlType.HtmlFragment,
                    SelectionType = SelectionType.EntireFile
                };

                MemoryStream stream = new MemoryStream();
                // Stream is returned just as Save left it, without changing its position.
                spreadsheetDoc.Save(stream, htmlSaveOptions); 
                Log(Message.INFO_MESSAGE, reportName, "Report saved successful");
                return stream;
            }
            catch (Exception ex)
            {
                Log(Message.ERROR_MESSAGE, reportName, "Error saving report: " + ex.Message, ex);
            }
            return new MemoryStream();
        }

        #endregion
    }
}
