/*
 * Builds a one-sheet spreadsheet that lists, for the month of a given date, every work obligation
 * calendar that has data for that month. Each calendar gets one row, with its name followed by one
 * formatted time value per day. GenerateReport prepares the sheet and document properties, then
 * calls CreateTableHeader and AddMainTableData in that order. Those two methods share the
 * currentWsRow and colOffset cursors, so the day-number header lands on row 0 and calendar rows
 * follow directly below it. The daysInMonth field, set before either runs, limits how many day
 * columns are written. For PDF output only, the code sets column widths, row shading and a grey
 * font for "00:00" cells, then saves through the base class.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using GemBox.Spreadsheet;

namespace Fentevo.Application.Reports.TA
{
    public class AllCalendarsReport : ReportBase
    {
        private const string reportName = "AllCalendarsReport";
        /// <summary>
        /// Next worksheet row to write. CreateTableHeader advances it past the header, and
        /// AddMainTableData advances it once per calendar that has data.
        /// </summary>
        private int currentWsRow;
        private int colOffset;
        /// <summary>
        /// Set in GenerateReport before any rows are written. AddMainTableData relies on it to
        /// decide whether Wo29 to Wo31 are written and how far the grey-font loop runs.
        /// </summary>
        private int daysInMonth;

        /// <summary>
        /// Becomes true only for PDF export. It switches on the widths, fills and font colours,
        /// which are skipped for other formats.
        /// </summary>
        private bool isPDF = false;

        public AllCalendarsReport(ReportCreatorInfo creatorInfo) : base(creatorInfo) { }

        /// <summary>
        /// Returns the generated file name, or null if building the sheet throws. A failure inside
        /// Save is logged, and null is returned.
        /// </summary>
        public string GenerateReport(DateTime fromTime, FileFormat exportFormat)
        {
            Log(Message.RECRUIT, reportName, "Generate start");

            string FileName = System.String.Empty;
            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                currentWsRow = 0;
                colOffset = 0;

                // For example, a February with 29 days gives 29 here, so Wo29 is written but Wo30
                // and Wo31 are not.
                daysInMonth = DateTime.DaysInMonth(fromTime.Year, fromTime.Month);

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("mm_calendars", "Calendars", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                workSheet.PrintOptions.Portrait = false;
                workSheet.PrintOptions.PrintGridlines = true;

                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                }
                string period = HeaderPeriodString(fromTime);
                CreateHeader(period);
                CreateFooter();

                // The order matters: the header fills row 0 and moves currentWsRow to 1 before the
                // calendar rows are appended.
                CreateTableHeader(fromTime);
                AddMainTableData(fromTime);

                // The name is made from the report name, the local year and month, the UTC
                // milliseconds and the format's enum name as extension, e.g.
                // AllCalendarsReport_<year>_<month>_<ms>.PDF.
                FileName = $"{reportName}_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds().ToString() + "." + exportFormat.ToString();

                // This inner try only sets apart the log text for a save failure. Either catch
                // returns null, so a caller sees a failure only as a null result.
                try
                {
                    Save(FileName, exportFormat);
                    Log(Message.RECRUIT, reportName, $"Generation successfully finished");
                }
                catch (Exception exc)
                {
                    Log(Message.ERROR, reportName, $"Error saving report: {exc.Message}", exc);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log(Message.ERROR, reportName, ex.Message, ex);
                return null;
            }
            return FileName;
        }

        private void CreateTableHeader(DateTime fromTime)
        {
            colOffset = 0;
            // Column 0 holds the calendar names, so day d sits in column d. The grey-font loop in
            // AddMainTableData uses this same indexing.
            WriteData(TranslationManager.Translate("takit_users_calendar", "Calendar", reportLang), currentWsRow, colOffset++);
            if (isPDF)
            {
                workSheet.Columns[0].SetWidth(190, LengthUnit.Point);

                workSheet.Rows[currentWsRow].Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(170, 170, 170));
            }
            int DaysInMonth = DateTime.DaysInMonth(fromTime.Year, fromTime.Month);
            // The division is done on integers before widening to double: 810 / 31 = 26, 810 / 30
            // = 27 and 810 / 28 = 28 points per day column.
            double daysColumnWidth = 810 / DaysInMonth;


            for (int i = 1; i <= DaysInMonth; i++)
            {
                if (isPDF)
                {
                    workSheet.Columns[colOffset].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                    workSheet.Columns[colOffset].SetWidth(daysColumnWidth, LengthUnit.Point);
                    workSheet.Columns[colOffset].Style.Font.Size = 140;
                }
                // Writes the headers "1.", "2.", … up to the last day of the month.
                WriteData($"{i.ToString()}.", currentWsRow, colOffset++);
            }

            colOffset++;
            currentWsRow++;
        }

        private void AddMainTableData(DateTime fromTime)
        {
            // Every calendar is loaded. Those with no data record for the requested year and month
            // are skipped and produce no row at all.
            List<WorkObligationCalendar> calendars = WOCalendarRepository.GetAll();

            foreach (WorkObligationCalendar calendar in calendars)
            {
                WorkObligationCalendarData calendarData = WOCalendarDataRepository.GetByParentYearMonth(calendar.Id, fromTime.Year, fromTime.Month);
                if (calendarData != null)
                {
                    colOffset = 0;

                    WriteData(calendar.WoName, currentWsRow, colOffset++);
                    // Days 1 to 28 exist in every month, so their values are always written.
                    // FormatTime turns each stored minute count into text.
                    WriteData(FormatTime(calendarData.Wo01), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo02), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo03), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo04), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo05), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo06), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo07), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo08), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo09), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo10), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo11), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo12), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo13), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo14), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo15), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo16), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo17), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo18), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo19), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo20), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo21), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo22), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo23), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo24), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo25), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo26), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo27), currentWsRow, colOffset++);
                    WriteData(FormatTime(calendarData.Wo28), currentWsRow, colOffset++);

                    // Days 29 to 31 are written only if the month has them, so each row is exactly
                    // as wide as the header. A 30-day month, for instance, leaves Wo31 out.
                    if (daysInMonth >= 29)
                    {
                        WriteData(FormatTime(calendarData.Wo29), currentWsRow, colOffset++);
                    }
                    if (daysInMonth >= 30)
                    {
                        WriteData(FormatTime(calendarData.Wo30), currentWsRow, colOffset++);
                    }
                    if (daysInMonth >= 31)
                    {
                        WriteData(FormatTime(calendarData.Wo31), currentWsRow, colOffset++);
                    }

                    if (isPDF)
                    {
                        // The header takes row 0, so the first calendar row (row 1) stays white
                        // and rows 2, 4, 6, … get the light grey fill.
                        if (currentWsRow % 2 == 0)
                        {
                            workSheet.Rows[currentWsRow].Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(230, 230, 230));
                        }

                        // Since column 0 holds the name, i lines up with the day columns. Any cell
                        // whose text equals "00:00" is drawn in a lighter grey.
                        for (int i = 1; i <= daysInMonth; i++)
                        {
                            if (workSheet.Cells[currentWsRow, i].Value.Equals("00:00"))
                            {
                                workSheet.Cells[currentWsRow, i].Style.Font.Color = SpreadsheetColor.FromArgb(180, 180, 180);
                            }
                        }
                    }
                    // The row advances only for calendars that had data, so the written rows stay
                    // contiguous with no gaps.
                    currentWsRow++;
                }
            }
        }

        private string HeaderPeriodString(DateTime date)
        {
            string retVal = "";

            string month = DateTimeUtils.GetMonthName(date.Month, reportLang);
            retVal = $"{month} {date.Year}";

            return retVal;
        }

        private string FormatTime(int minutes)
        {
            // Converts a minute count to display text by delegating to DateTimeUtils.
            return DateTimeUtils.FormatTime(minutes);
        }
    }
}
