/*
 * Builds a one-month work-obligation calendar for a single calendar record as a spreadsheet, and
 * saves it in the requested format. GenerateReport drives the work: it sets up the worksheet and
 * page options, then calls AddBasicInformation, AddTableHeader and AddTableData in that order. All
 * three write downward from the shared row cursor currentWsRow, so each block starts where the
 * previous one ended. Daily values come from 31 per-day fields of the month's data record and are
 * shown as formatted minutes. Extra borders, alignment and fixed column widths are applied only
 * when isPDF is set.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Fentevo.Application.Reports.TA
{
    public class SingleCalendarReport : ReportBase
    {
        /// <summary>
        /// Passed as the source name on every Log call, so log entries from this report can be told
        /// apart.
        /// </summary>
        private const string reportName = "SingleCalendarReport";

        /// <summary>
        /// Set to true for PDF exports; the layout methods read it to decide whether to add
        /// borders, alignment and fixed column widths.
        /// </summary>
        private bool isPDF = false;

        /// <summary>
        /// Next free worksheet row. Every layout method reads it and advances it, which is why the
        /// call order in GenerateReport matters.
        /// </summary>
        private int currentWsRow;

        private int colOffset;

        /// <summary>
        /// One week-number column plus seven weekday columns (0 = week, 1 = Monday … 7 = Sunday).
        /// </summary>
        private int numberOfColumns = 8;

        /// <summary>
        /// Page width minus the right margin, in points. It is computed in GenerateReport before
        /// the PDF column widths are set.
        /// </summary>
        double maxTableWidth;

        public SingleCalendarReport(ReportCreatorInfo creatorInfo)
            : base(creatorInfo)
        { }

        /// <summary>
        /// Returns null if anything before saving throws. A failed save is logged and also returns
        /// null.
        /// </summary>
        public string GenerateReport(DateTime fromTime, FileFormat exportFormat, int CalendarId)
        {
            Log(Message.REPORTACTION, reportName, "Generate start", null);

            string reportFilename = string.Empty;

            #region Generating
            try
            {
                // Both cursors are reset here because the layout methods only ever add to them.
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                currentWsRow = 0;
                colOffset = 0;

                var wo = WOCalendarRepository.Get(CalendarId);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = wo.WoName;
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                workSheet.PrintOptions.Portrait = true;
                workSheet.PrintOptions.PrintGridlines = false;

                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                }

                string header = HeaderPeriodString(fromTime);

                CreateHeader(header);
                CreateFooter();

                // The print options are given in centimetres and column widths are set in points,
                // so the value is converted.
                maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.RightMargin,
                    LengthUnit.Centimeter, LengthUnit.Point);

                AddBasicInformation(CalendarId, fromTime.Year, fromTime.Month);
                AddTableHeader();
                AddTableData(CalendarId, fromTime);

                #region Set columns widths (when PDF)
                if (isPDF)
                {
                    for (int i = 0; i < numberOfColumns; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                        // 0.125 is 1/8, so the eight columns share maxTableWidth equally. AutoFit
                        // runs first, but SetWidth then overrides the width it chose.
                        workSheet.Columns[i].SetWidth(maxTableWidth * 0.125, LengthUnit.Point);
                    }
                    // Shrinks the printout to one page wide in case the fixed widths still
                    // overflow.
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }
                #endregion
                #endregion

                #region Generating report file name
                // The UTC millisecond timestamp keeps names from repeating across runs in the same
                // month. The extension is the enum name of exportFormat.
                reportFilename = "SingleCalendarReport" + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + exportFormat.ToString();
                // The inner catch gives save failures their own log message; both paths return
                // null.
                try
                {
                    Save(reportFilename, exportFormat);
                    Log(Message.REPORTACTION, reportName, "Generation successfully finished", null);
                }
                catch (Exception ex)
                {
                    Log(Message.REPORTERROR, reportName, "Error saving report: " + ex.Message, ex);
                    return null;
                }
                #endregion
            }
            catch (Exception ex)
            {
                Log(Message.REPORTERROR, reportName, ex.Message, ex);
                return null;
            }
            return reportFilename;
        }

        /// <summary>
        /// Writes a description row, then a work-obligation total row if month data exists, then
        /// leaves one empty row before the table.
        /// </summary>
        private void AddBasicInformation(int calendarId, int year, int month)
        {
            var ret = WOCalendarRepository.Get(calendarId);
            if (ret != null)
            {
                colOffset = 0;
                WriteData(TranslationManager.Translate("mm_description", "Description", reportLang) + ":", currentWsRow, colOffset, 2);
                colOffset += 2;
                WriteData(ret.WoDescription, currentWsRow, colOffset, 3);
                // Add border
                workSheet.Cells.GetSubrangeAbsolute(currentWsRow, 0, currentWsRow, colOffset + 2).Style.Borders.SetBorders(
                    MultipleBorders.All, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
                currentWsRow++;

                colOffset = 0;
                var data = WOCalendarDataRepository.GetByParentYearMonth(calendarId, year, month);
                if (data != null)
                {
                    // Adds all 31 per-day values into one monthly total in minutes. Unused day
                    // fields take part in the sum too.
                    int salary = data.Wo01 + data.Wo02 + data.Wo03 + data.Wo04 + data.Wo05 + data.Wo06 + data.Wo07 + data.Wo08 + data.Wo09 + data.Wo10
                        + data.Wo11 + data.Wo12 + data.Wo13 + data.Wo14 + data.Wo15 + data.Wo16 + data.Wo17 + data.Wo18 + data.Wo19 + data.Wo20
                        + data.Wo21 + data.Wo22 + data.Wo23 + data.Wo24 + data.Wo25 + data.Wo26 + data.Wo27 + data.Wo28 + data.Wo29 + data.Wo30
                        + data.Wo31;
                    WriteData(TranslationManager.Translate("mm_work_obligation", "Work obligation", reportLang) + ":", currentWsRow, colOffset, 2);
                    colOffset += 2;
                    WriteData(FormatTime(salary), currentWsRow, colOffset, 3);
                    // Add border
                    workSheet.Cells.GetSubrangeAbsolute(currentWsRow, 0, currentWsRow, colOffset + 2).Style.Borders.SetBorders(
                        MultipleBorders.All, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
                    currentWsRow++;
                }
                // Adds a blank spacer row after the information block.
                currentWsRow++;
            }
        }

        private void AddTableHeader()
        {
            colOffset = 0;
            // The post-increments move colOffset from 0 to 7. Sunday is written without an
            // increment, so the border below ends at column 7.
            WriteData(TranslationManager.Translate("blk_week", "Week", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("mm_monday", "Monday", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("mm_tuesday", "Tuesday", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("mm_wednesday", "Wednesday", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("mm_thursday", "Thursday", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("mm_friday", "Friday", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("mm_saturday", "Saturday", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("mm_sunday", "Sunday", reportLang), currentWsRow, colOffset, 0);
            if (isPDF)
            {
                workSheet.Rows[currentWsRow].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                workSheet.Rows[currentWsRow].Style.Font.Weight = ExcelFont.BoldWeight;
                workSheet.Rows[currentWsRow].Style.ShrinkToFit = true;
                // Add border
                workSheet.Cells.GetSubrangeAbsolute(currentWsRow, 0, currentWsRow, colOffset).Style.Borders.SetBorders(
                    MultipleBorders.Bottom | MultipleBorders.Left | MultipleBorders.Right | MultipleBorders.Top, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
            }
            currentWsRow++;
        }

        /// <summary>
        /// Lays out the grid with two rows per week: a row of day numbers and, below it, a row of
        /// each day's obligation. The week-number labels and the cell data are written in separate
        /// passes.
        /// </summary>
        private void AddTableData(int CalendarId, DateTime fromTime)
        {
            // Converts the .NET day numbering (Sunday = 0) to Monday = 1 … Sunday = 7, so the
            // value is also the column of day 1.
            double dayOfWeek = (int)fromTime.DayOfWeek;
            if (dayOfWeek == 0)
                dayOfWeek = 7;
            double daysInMonth = DateTime.DaysInMonth(fromTime.Year, fromTime.Month);
            // For example, a Wednesday start (3) with 31 days gives ceil(33 / 7) = 5 week rows.
            int weeks = (int)Math.Ceiling((dayOfWeek - 1 + daysInMonth) / 7d);
            int currentWeekRow = currentWsRow;

            // The invariant-culture week, counted from a Monday-start week, is the label for the
            // first row pair.
            int week = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(fromTime, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
            int endWeek = week + weeks;
            int numWeeksInyear = GetWeeksInYear(fromTime.Year);
            for (int i = week; i < endWeek; i++)
            {
                // Wraps labels that run past the year's last week. For example, with 53 weeks, i =
                // 54 gives (53 % 53) + 1 = 1.
                WriteData(((i - 1) % numWeeksInyear + 1) + ".", currentWeekRow, 0, 0);
                MergeCells(currentWeekRow, 0, 2, 1);
                if (isPDF)
                {
                    workSheet.Rows[currentWeekRow].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                    workSheet.Rows[currentWeekRow + 1].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                    workSheet.Rows[currentWeekRow].Cells[0].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                    workSheet.Rows[currentWeekRow].Cells[0].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                    // Add border
                    workSheet.Rows[currentWeekRow].Cells[0].Style.Borders.SetBorders(
                        MultipleBorders.Bottom | MultipleBorders.Left | MultipleBorders.Right | MultipleBorders.Top, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
                }
                // Each week uses a date row and a value row.
                currentWeekRow += 2;
            }
            // Add border
            workSheet.Cells.GetSubrangeAbsolute(currentWsRow - 1, 0, currentWsRow + (weeks * 2) - 1, 7).Style.Borders.SetBorders(
                MultipleBorders.Bottom | MultipleBorders.Left, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);

            #region Add data
            WorkObligationCalendarData data = WOCalendarDataRepository.GetByParentYearMonth(CalendarId, fromTime.Year, fromTime.Month);
            if (data != null)
            {
                List<int> workObligations = new List<int> 
                {
                    data.Wo01, data.Wo02, data.Wo03, data.Wo04, data.Wo05, data.Wo06, data.Wo07, data.Wo08, data.Wo09, data.Wo10,
                    data.Wo11, data.Wo12, data.Wo13, data.Wo14, data.Wo15, data.Wo16, data.Wo17, data.Wo18, data.Wo19, data.Wo20,
                    data.Wo21, data.Wo22, data.Wo23, data.Wo24, data.Wo25, data.Wo26, data.Wo27, data.Wo28, data.Wo29, data.Wo30,
                    data.Wo31 
                };
                // Day 1 goes in the column of fromTime's weekday. Example: a Sunday start puts day
                // 1 in column 7, then the wrap below moves day 2 to column 1 of the next row pair.
                int dayColumn = (int)dayOfWeek;
                for (int i = 0; i < daysInMonth; i++)
                {
                    WriteData((i + 1) + ".", currentWsRow, dayColumn, 0);
                    // The obligation goes directly under its day number.
                    WriteData(FormatTime(workObligations[i]), currentWsRow + 1, dayColumn, 0);
                    if (isPDF)
                    {
                        // Add border
                        workSheet.Cells.GetSubrangeAbsolute(currentWsRow, dayColumn, currentWsRow + 1, dayColumn).Style.Borders.SetBorders(
                            MultipleBorders.Bottom | MultipleBorders.Top | MultipleBorders.Right,
                            SpreadsheetColor.FromArgb(128, 128, 128),
                            LineStyle.Thin);
                        // Add border
                        workSheet.Rows[currentWsRow].Cells[dayColumn].Style.Borders.SetBorders(
                             MultipleBorders.Top | MultipleBorders.Bottom,
                            SpreadsheetColor.FromArgb(170, 170, 170),
                            LineStyle.Thin);
                        if (workObligations[i] == 0)
                        {
                            // Days with zero obligation are greyed out in both the date row and
                            // the value row.
                            workSheet.Cells.GetSubrangeAbsolute(currentWsRow, dayColumn, currentWsRow + 1, dayColumn).Style.Font.Color = SpreadsheetColor.FromArgb(180, 180, 180);
                        }
                    }
                    dayColumn++;
                    // After Sunday, wraps to Monday and moves currentWsRow down one row pair. When
                    // data is null, currentWsRow stays at the first grid row.
                    if (dayColumn > 7)
                    {
                        dayColumn = 1;
                        currentWsRow += 2;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Returns the week number of 31 December under the current culture's calendar, week rule
        /// and first day of week. It is used as the wrap length for the week labels.
        /// </summary>
        public int GetWeeksInYear(int year)
        {
            DateTimeFormatInfo dfi = DateTimeFormatInfo.CurrentInfo;
            DateTime date1 = new DateTime(year, 12, 31);
            System.Globalization.Calendar cal = dfi.Calendar;
            return cal.GetWeekOfYear(date1, dfi.CalendarWeekRule, dfi.FirstDayOfWeek);
        }

        /// <summary>
        /// Produces the sheet header text as the month name in the report language, a space, and
        /// the year.
        /// </summary>
        private string HeaderPeriodString(DateTime date)
        {
            string date_str = "";
            string month = DateTimeUtils.GetMonthName(date.Month, reportLang);
            date_str = month + " " + date.Year;

            return date_str;
        }

        /// <summary>
        /// Converts a minute count to display text by delegating to DateTimeUtils.FormatTime. Both
        /// the monthly total and each day's cell use it.
        /// </summary>
        private string FormatTime(int minutes)
        {
            return DateTimeUtils.FormatTime(minutes);
        }
    }
}
