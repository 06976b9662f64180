/*
 * Builds a landscape PDF overtime-order form that lists every overtime entry of each given user in
 * a period, and returns the saved file name or null on any failure. GenerateReport sets the print
 * options, a title header and a disclaimer footer. CreateTableHeader then writes the bold header
 * row at row 0, which is marked as a print title so it repeats on each printed page. Entries
 * follow one per row, sorted within each user. After every ten rows AddPageBreak inserts a
 * signature block and a page break, and a final signature block closes the table. currentWsRow and
 * colOffset are shared by all three methods.
 */
using Fentevo.Domain.TA;
using PelmeRia.FENVIRO;
using System;
using System.Collections.Generic;
using GemBox.Spreadsheet;
using System.Linq;
using Fentevo.Application.Repositories;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System.Text.Json;

namespace Fentevo.Application.Reports.TA
{
    public class OvertimeOrderReport : ReportBase
    {
        private string reportName = "OvertimeOrderReport";
        private string reportFile;

        /// <summary>
        /// Next row to write. It starts at 0, so the header lands on the row registered as the
        /// print title.
        /// </summary>
        private int currentWsRow = 0;

        /// <summary>
        /// Column cursor for WriteData. CreateTableHeader leaves it at 8, and the data loop resets
        /// it to 0 for each entry.
        /// </summary>
        private int colOffset = 0;

        /// <summary>
        /// Fractions of the printable width for the eight columns, in column order; they sum to
        /// 1.0.
        /// </summary>
        private double[] columnPercentage = { 0.15, 0.14, 0.11, 0.10, 0.14, 0.10, 0.11, 0.15 };
        private double maxTableWidth;

        private const int TABLE_HEADER_ROW_HEIGHT = 15;
        private const int TABLE_DATA_ROW_HEIGHT = 10;
        /// <summary>
        /// GemBox font sizes are in twips, a twentieth of a point, so headers are 12 pt (240) and
        /// data is 11 pt (220).
        /// </summary>
        private const int TABLE_HEADER_FONT_SIZE = 240;
        private const int TABLE_DATA_FONT_SIZE = 220;

        /// <summary>
        /// Data rows per printed block. The counter runs across users, so one block can hold
        /// entries from several users.
        /// </summary>
        private int overtimesPerPage = 10;
        private string footerDisclamer;

        public OvertimeOrderReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {

        }

        public string GenerateReport(List<Domain.User> users, DateTime from, DateTime to)
        {
            Log(Message.SERVER_OK, reportName, "Generate start");
            try
            {
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Subject] = TranslationManager.Translate("ta_overtime_order_form", "Overtime ordering form", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));

                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                workSheet.PrintOptions.Portrait = false;

                /* Common styles for cells*/
                workSheet.Cells.Style.WrapText = true;
                workSheet.Cells.Style.Font.Size = TABLE_DATA_FONT_SIZE;

                // The disclaimer comes from an extended setting. An empty value leaves the footer
                // holding only its size code.
                footerDisclamer = SettingsRepository.GetExtendedValue("taOvertimeReportDisclaimer", "");

                SheetHeaderFooter headersFooters = workSheet.HeadersFooters;
                // "&20" is the Excel header code for a 20 pt font, so the subject line under the
                // leading line break prints large, and "&7" prints the footer disclaimer at 7 pt.
                // The default page reuses the first-page header and footer, so every page looks
                // the same.
                headersFooters.FirstPage.Header.CenterSection.Content =
                System.Environment.NewLine
                + "&20"
                + workSheet.Parent.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Subject];
                headersFooters.DefaultPage.Header = headersFooters.FirstPage.Header;
                headersFooters.FirstPage.Footer.LeftSection.Content = "&7" + footerDisclamer;
                headersFooters.DefaultPage.Footer = headersFooters.FirstPage.Footer;

                // Setup margins in inches.
                workSheet.PrintOptions.TopMargin = 1.0;
                workSheet.PrintOptions.BottomMargin = 0.5;
                workSheet.PrintOptions.LeftMargin = 0.35;
                workSheet.PrintOptions.RightMargin = 0.35;
                // Change distance of header and footer from top and bottom of page in inches.
                workSheet.PrintOptions.HeaderMargin = 0.3;
                workSheet.PrintOptions.FooterMargin = 0.2;

                // Row 0 repeats at the top of every printed page. This relies on CreateTableHeader
                // writing the header while currentWsRow is still 0.
                workSheet.NamedRanges.SetPrintTitles(workSheet.Rows[0], 1);


                // Printable width in centimetres is computed after the margins above are set,
                // because it subtracts them from the page width.
                maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.LeftMargin - workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Centimeter);
                CreateTableHeader();

                int rowCount = 0;

                Dictionary<int, string> shifts;

                // Shift names are loaded once, under the read lock. ToDictionary throws on a
                // duplicate Id, and the outer catch turns that into a null result.
                using (LockManager.Locker.ReadLock())
                    shifts = ShiftsRepository.GetShifts().ToDictionary(s => s.Id, s => s.Name);

                foreach (User u in users)
                {
                    List<StatisticConfirmationData> currentUserOvertimes;

                    // Each user's query takes its own read lock, so the lock is not held while
                    // rows are written.
                    using (LockManager.Locker.ReadLock())
                        currentUserOvertimes = StatisticConfirmationDataRepository.GetAllOvertimesForUserInPeriod(u.Id, from, to, true);

                    // Entries are ordered by overtime date, then by order date; users keep the
                    // order of the given list.
                    currentUserOvertimes = currentUserOvertimes.OrderBy(ot => ot.DateOfStatistic).ThenBy(ot => ot.DateOfOrder).ToList();

                    foreach (StatisticConfirmationData sd in currentUserOvertimes)
                    {
                        // The check runs before writing, so a break happens only when another
                        // entry follows a full block. With 10 per page, the 11th entry triggers
                        // it, while exactly 10 entries end with the closing block and no break.
                        if (rowCount == overtimesPerPage)
                        {
                            AddPageBreak();
                            rowCount = 0;
                        }

                        string employeeName = u.LastAndFirstName;
                        // A shift Id not in the dictionary shows as an empty cell.
                        string shiftName = shifts.Keys.Contains(sd.ShiftId) ? shifts[sd.ShiftId] : "";
                        string overtimeDate = sd.DateOfStatistic.ToShortDateString();
                        string overtimeHours = DateTimeUtils.FormatTime(sd.SumTime) + "\n";
                        string overtimeReason = sd.Reason;
                        // Travel cost is rounded to two decimals and printed with the current
                        // culture. For example, 7.456 becomes 7.46, and 7.5 stays 7.5 with no
                        // trailing zero.
                        string overtimeTravelCost = Math.Round(sd.TravelCost, 2).ToString();
                        string orderDate = sd.DateOfOrder.ToShortDateString();
                        string approvedByName = sd.ApprovedByName;

                        colOffset = 0;

                        // Each data cell gets silver left and right borders before its value is
                        // written; the row style below adds the bottom border.
                        workSheet.Cells[currentWsRow, colOffset].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromName(ColorName.Silver), LineStyle.Thin);
                        WriteData(employeeName, currentWsRow, colOffset++, 0);

                        workSheet.Cells[currentWsRow, colOffset].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromName(ColorName.Silver), LineStyle.Thin);
                        WriteData(shiftName, currentWsRow, colOffset++, 0);

                        workSheet.Cells[currentWsRow, colOffset].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromName(ColorName.Silver), LineStyle.Thin);
                        WriteData(overtimeDate, currentWsRow, colOffset++, 0);

                        workSheet.Cells[currentWsRow, colOffset].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromName(ColorName.Silver), LineStyle.Thin);
                        WriteData(overtimeHours, currentWsRow, colOffset++, 0);

                        workSheet.Cells[currentWsRow, colOffset].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromName(ColorName.Silver), LineStyle.Thin);
                        WriteData(overtimeReason, currentWsRow, colOffset++, 0);

                        workSheet.Cells[currentWsRow, colOffset].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromName(ColorName.Silver), LineStyle.Thin);
                        WriteData(overtimeTravelCost, currentWsRow, colOffset++, 0);

                        workSheet.Cells[currentWsRow, colOffset].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromName(ColorName.Silver), LineStyle.Thin);
                        WriteData(orderDate, currentWsRow, colOffset++, 0);

                        workSheet.Cells[currentWsRow, colOffset].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromName(ColorName.Silver), LineStyle.Thin);
                        WriteData(approvedByName, currentWsRow, colOffset++, 0);

                        workSheet.Rows[currentWsRow].Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Silver), LineStyle.Thin);

                        workSheet.Rows[currentWsRow].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                        workSheet.Rows[currentWsRow].Style.VerticalAlignment = VerticalAlignmentStyle.Center;

                        currentWsRow++;
                        rowCount++;
                    }
                }

                // Draws the bottom line under the last written row. With no entries at all, this
                // is the header row 0.
                workSheet.Rows[currentWsRow - 1].Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Silver), LineStyle.Thin);

                // Closing signature block: three empty rows, then labels in columns 1, 3 and 5. A
                // top border across columns 1 to 6 of that row serves as the signing line.
                currentWsRow += 3;
                WriteData("Managing director", currentWsRow, 1, 2);
                WriteData("Manager", currentWsRow, 3, 2);
                WriteData("Supervisor", currentWsRow, 5, 2); ;
                workSheet.Cells.GetSubrangeRelative(currentWsRow, 1, 6, 1).Style.Borders.SetBorders(MultipleBorders.Top, SpreadsheetColor.FromArgb(200, 200, 200), LineStyle.Thin);
                workSheet.Rows[currentWsRow].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;


                /* Podesi sirine kolona */
                for (int i = 0; i < columnPercentage.Length; i++)
                {
                    // Column widths are set before the rows are autofitted, since the height of
                    // wrapped text depends on the column width.
                    workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Centimeter);
                }
                for (int i = 1; i < currentWsRow; i++)
                {
                    // Autofits rows from 1 up to the row before the final signature row; the
                    // header row 0 keeps its fixed 15 pt height.
                    workSheet.Rows[i].AutoFit();
                }

                // The name joins the report name, the year, the unpadded month and the UTC
                // millisecond count, and always ends in .pdf.
                reportFile = reportName + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + ".pdf";

                // A failed save is logged and returns null.
                try
                {
                    Save(reportFile, FileFormat.PDF);
                    Log(Message.SERVER_OK, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    Log(Message.SERVER_ERROR, reportName, "Error saving report: " + ex.Message, ex);
                    return null;
                }
            }
            catch(Exception ex)
            {
                // Any exception outside the save, including one from the shift dictionary or the
                // per-user queries, is logged and yields null.
                Log(Message.SERVER_ERROR, reportName, ex.Message, ex);
                return null;
            }

            return reportFile;
        }

        private void CreateTableHeader()
        {
            // Titles go in the same column order that the data loop writes values. colOffset must
            // be 0 on entry, which holds only for the first call on an instance.
            WriteData(TranslationManager.Translate("mm_employee_name", "Employee name", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("ta_shift", "Shift", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("ta_date_of_overtime", "Date of overtime", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("ta_overtime_hours", "Overtime hours", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("mm_reason_for_ordering", "Reason for ordering", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("ta_travel_cost_overtime", "Travel cost of overtime", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("mm_date_of_order", "Date of order", reportLang), currentWsRow, colOffset++, 0);
            WriteData(TranslationManager.Translate("ta_approved_by", "Approved by", reportLang), currentWsRow, colOffset++, 0);

            // The header row is styled as a whole: grey fill, centred both ways, 15 pt high, bold
            // at the header font size. Each of the eight cells also gets full silver borders.
            workSheet.Rows[currentWsRow].Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(230, 230, 230));
            workSheet.Rows[currentWsRow].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
            workSheet.Rows[currentWsRow].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
            workSheet.Rows[currentWsRow].SetHeight(TABLE_HEADER_ROW_HEIGHT, LengthUnit.Point);
            workSheet.Rows[currentWsRow].Style.Font.Size = TABLE_HEADER_FONT_SIZE;
            workSheet.Rows[currentWsRow].Style.Font.Weight = ExcelFont.BoldWeight;

            for (int i = 0; i < columnPercentage.Length; i++)
            {
                workSheet.Cells[currentWsRow, i].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Top | MultipleBorders.Right | MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Silver), LineStyle.Thin);
            }
            currentWsRow++;
        }

        /// <summary>
        /// Closes a block of rows: three empty rows, then the signature labels with their top
        /// border across columns 1 to 6. It then hands the row after the signatures to the
        /// overloaded AddPageBreak, and the next entry is written on that row. For example, after
        /// 10 entries on rows 1 to 10, currentWsRow is 11, the signatures land on row 14 and the
        /// 11th entry on row 15.
        /// </summary>
        private void AddPageBreak()
        {
            currentWsRow += 3;
            WriteData("Managing director", currentWsRow, 1, 2);
            WriteData("Manager", currentWsRow, 3, 2);
            WriteData("Supervisor", currentWsRow, 5, 2); ;
            workSheet.Cells.GetSubrangeRelative(currentWsRow, 1, 6, 1).Style.Borders.SetBorders(MultipleBorders.Top, SpreadsheetColor.FromArgb(200, 200, 200), LineStyle.Thin);
            workSheet.Rows[currentWsRow].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
            currentWsRow++;
            AddPageBreak(currentWsRow);
        }
    }
}
