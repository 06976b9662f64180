/*
 * Builds a spreadsheet that compares, for each time-attendance user, planned work time with
 * recorded time month by month, and saves it in the requested format. GenerateReport first sets
 * the shared fields: period bounds, isPDF and styles. It then writes the header rows and calls
 * AddUserDataToReport for each qualifying user while holding that user's write lock. Both helpers
 * advance currentWsRow, so rows are laid out strictly in call order. Column 0 holds the first name
 * and column 1 the last name, month or total label; columns 3 to 5 hold planned, realised and
 * difference times, and column 2 stays empty in data rows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Reports.TA
{
    public class HoursRealisationReport : ReportBase
    {
        const string reportName = "PlanRealisation";
        private string reportHeaderTitle;

        private const int defaultColWidth = 20;


        private Style leftAlignStyle;
        private Style rightAlignStyle;
        private Style elapsedTimeStyle;
        private Style userHeaderStyle;
        private Style greyBkgLeftStyle;
        private Style greyBkgRightStyle;

        /// <summary>
        /// Fractions of the printable page width for the six columns in PDF output; they add up to
        /// 1.0. Their count also fixes how many columns the user name band and the title row span.
        /// </summary>
        private double[] columnPercentage = new double[]
        {
            0.3,
            0.3,
            0.1,
            0.1,
            0.1,
            0.1

        };
        /// <summary>
        /// Next worksheet row to write, shared by both helpers and only ever increased. colorIndex
        /// counts PDF data rows across all users, so the row index passed to SetTableDataStyle
        /// keeps rising from one user block into the next instead of restarting.
        /// </summary>
        private int currentWsRow = 0;
        private int colorIndex = 0;

        /// <summary>
        /// Set from the output format at the start of GenerateReport. It decides whether the title
        /// row is written and whether PDF column sizing and row styling are applied.
        /// </summary>
        private bool isPDF = false;

        /// <summary>
        /// Copied from GenerateReport's arguments before any helper runs, because
        /// AddUserDataToReport reads these fields instead of taking parameters.
        /// </summary>
        private DateTime reportPeriodStart;
        private DateTime reportPeriodEnd;

        public HoursRealisationReport(ReportCreatorInfo creatorInfo) : base(creatorInfo, reportName)
        {

        }

        /// <summary>
        /// Returns the saved file name, or null when building the sheet throws. A failure inside
        /// Save is only logged, and the name is still returned.
        /// </summary>
        public string GenerateReport(List<User> users, DateTime start, DateTime stop, FileFormat OutputFormat)
        {
            this.Log(Message.Information, reportName, "Generate start", null);
            string Filename = string.Empty;
            isPDF = OutputFormat.Equals(FentevoLib.Definitions.FileFormat.pdf);

            reportPeriodStart = start;
            reportPeriodEnd = stop;

            reportHeaderTitle = TranslationManager.Translate("ta_hours_realisation_report", "Hours Realisation Report", reportLang);

            try
            {
                //Report сreating
                workSheet.PrintOptions.PrintGridlines = false;


                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("ta_hours_realisation_report", "Hours Realisation Report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;


                leftAlignStyle = spreadsheetDoc.Styles.Add("leftAlignStyle");
                leftAlignStyle.HorizontalAlignment = HorizontalAlignmentStyle.Left;

                rightAlignStyle = spreadsheetDoc.Styles.Add("rightAlignStyle");
                rightAlignStyle.HorizontalAlignment = HorizontalAlignmentStyle.Right;

                elapsedTimeStyle = spreadsheetDoc.Styles.Add("elapsedTimeStyle");
                elapsedTimeStyle.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                // The bracketed hour code shows elapsed hours past 24 instead of wrapping at a
                // day, so a month with 168 hours shows as 168:00.
                elapsedTimeStyle.NumberFormat = "[HH]:MM";

                userHeaderStyle = spreadsheetDoc.Styles.Add("userHeaderStyle");
                userHeaderStyle.FillPattern.SetSolid(SpreadsheetColor.FromArgb(196, 92, 92));

                userHeaderStyle.Font.Color = SpreadsheetColor.FromName(ColorName.White);
                userHeaderStyle.Font.Size = 200;
                userHeaderStyle.HorizontalAlignment = HorizontalAlignmentStyle.Left;


                greyBkgLeftStyle = spreadsheetDoc.Styles.Add("greyBkgLeftStyle");
                greyBkgLeftStyle.FillPattern.SetSolid(SpreadsheetColor.FromArgb(128, 128, 128));
                greyBkgLeftStyle.Font.Color = SpreadsheetColor.FromName(ColorName.White);
                greyBkgLeftStyle.HorizontalAlignment = HorizontalAlignmentStyle.Left;

                greyBkgRightStyle = spreadsheetDoc.Styles.Add("greyBkgRightStyle");
                greyBkgRightStyle.FillPattern.SetSolid(SpreadsheetColor.FromArgb(128, 128, 128));
                greyBkgRightStyle.Font.Color = SpreadsheetColor.FromName(ColorName.White);
                greyBkgRightStyle.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                greyBkgRightStyle.NumberFormat = "[HH]:MM";

                CreateHeader(start, stop);
                workSheet.NamedRanges.SetPrintTitles(workSheet.Rows[0], 0);
                CreateFooter();

                // Written before any user block; it takes one row for PDF output, or two when the
                // title row is added for other formats.
                AddHeaderToReport();

                foreach (User userData in users)
                {
                    // Users without time attendance get no rows at all. The write lock is held for
                    // the whole user block, including every monthly query.
                    if (userData.IsTimeAttendance)
                    {
                        using (userData.Locker.ObjectWriteLock())
                        {
                            AddUserDataToReport(userData);
                        }
                    }
                }

                if (isPDF)
                {
                    // Usable width is the page width minus both margins, reading the print options
                    // as millimetres and converting them to centimetres. Example: a 21 cm page
                    // with 1 cm margins leaves 19 cm, so columns 0 and 1 get 5.7 cm each and
                    // columns 2 to 5 get 1.9 cm each.
                    double pageWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Millimeter, LengthUnit.Centimeter);
                    pageWidth -= LengthUnitConverter.Convert(workSheet.PrintOptions.LeftMargin + workSheet.PrintOptions.RightMargin, LengthUnit.Millimeter, LengthUnit.Centimeter);

                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                        workSheet.Columns[i].SetWidth(pageWidth * columnPercentage[i], LengthUnit.Centimeter);
                    }

                    // Scales printing so that all columns fit on one page width.
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // The name combines the current year, month and millisecond, with the format's
                // enum name as the extension.
                Filename = "PlanRealisation_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Millisecond + "." + OutputFormat.ToString();

                try
                {
                    this.Save(Filename, OutputFormat);
                    this.Log(Message.Information, reportName, "Generation successfully finished", null);
                }
                catch (Exception ex)
                {
                    this.Log(Message.Error, reportName, "Error saving report: " + ex.Message, ex);
                }
            }
            catch (Exception e)
            {
                this.Log(Message.Error, reportName, e.Message, e);
                return null;
            }

            return Filename;
        }

        private void AddUserDataToReport(User userData)
        {
            int wsCol = 0;

            // Created once per user for the whole report period and passed into each monthly query
            // below.
            TAWorktimesNavigator attendanceData = new TAWorktimesNavigator(userData.Id, reportPeriodStart, reportPeriodEnd);

            int totalPlanned = 0;
            int totalWorkHours = 0;
            WriteData(userData.Firstname, currentWsRow, wsCol);
            WriteData(userData.Lastname, currentWsRow, wsCol + 1);

            // Paints the name row across all six columns with the user header style.
            workSheet.Cells.GetSubrangeAbsolute(currentWsRow, 0, currentWsRow, columnPercentage.Length - 1).Style = userHeaderStyle;

            currentWsRow++;

            // The first month always starts on its first day, even when the report starts
            // mid-month; only the last month is cut off at reportPeriodEnd.
            DateTime startDate = DateTimeUtils.GetFirstDayOfMonth(reportPeriodStart);
            DateTime stopDate = DateTimeUtils.GetLastDayOfMonth(startDate);

            if (stopDate > reportPeriodEnd)
                stopDate = reportPeriodEnd;

            // The do-while writes at least one month row even when the period is empty. Example:
            // start 15 Jan and end 10 Mar give rows for 1 to 31 Jan, all of February and 1 to 10
            // Mar. The next startDate is 1 Apr, which is not before 10 Mar, so the loop ends. An
            // end of exactly 1 Mar 00:00 stops after February.
            do
            {
                UserAttendanceData data = TAUtils.GetUserAttendanceData(userData, startDate, stopDate, false, attendanceData);

                WriteData(DateTimeUtils.GetMonthName(startDate.Month, reportLang), currentWsRow, wsCol + 1, cStyle: leftAlignStyle.Name);
                WriteData(DateTimeUtils.MinutesToExcelTime(data.selectedPeriodWorkObligation), currentWsRow, wsCol + 3, cStyle: elapsedTimeStyle.Name);
                WriteData(DateTimeUtils.MinutesToExcelTime(data.periodSum), currentWsRow, wsCol + 4, cStyle: elapsedTimeStyle.Name);
                // Difference is realised minus planned, so it is negative when fewer minutes were
                // worked than planned.
                WriteData(DateTimeUtils.MinutesToExcelTime(data.periodSum - data.selectedPeriodWorkObligation), currentWsRow, wsCol + 5, cStyle: elapsedTimeStyle.Name);

                // Totals build up in minutes and are converted only when the total row is written.
                totalPlanned += data.selectedPeriodWorkObligation;
                totalWorkHours += data.periodSum;

                // colorIndex is incremented after use, so each PDF row receives the next index
                // regardless of which user it belongs to.
                if (isPDF)
                    SetTableDataStyle(workSheet.Rows[currentWsRow], colorIndex++);

                currentWsRow++;

                startDate = DateTimeUtils.GetFirstDayOfMonth(startDate.AddMonths(1));
                stopDate = DateTimeUtils.GetLastDayOfMonth(startDate);

                if (stopDate > reportPeriodEnd)
                    stopDate = reportPeriodEnd;

            } while (startDate < reportPeriodEnd);

            WriteData(TranslationManager.Translate("ta_total", "Total", reportLang), currentWsRow, wsCol + 1);
            WriteData(DateTimeUtils.MinutesToExcelTime(totalPlanned), currentWsRow, wsCol + 3);
            WriteData(DateTimeUtils.MinutesToExcelTime(totalWorkHours), currentWsRow, wsCol + 4);
            WriteData(DateTimeUtils.MinutesToExcelTime(totalWorkHours - totalPlanned), currentWsRow, wsCol + 5);

            // The grey right-aligned style covers columns 1 to 5 of the total row, which also
            // gives its time cells the elapsed-hours format.
            workSheet.Cells.GetSubrangeAbsolute(currentWsRow, wsCol + 1, currentWsRow, wsCol + 5).Style = greyBkgRightStyle;

            // Leaves one empty row between user blocks.
            currentWsRow += 2;
        }

        private void AddHeaderToReport()
        {
            int wsCol = 0;

            // PDF output leaves out this title row.
            if (!isPDF)
            {
                WriteData(TranslationManager.Translate("ta_hours_realisation_report", "Hours Realisation Report", reportLang), currentWsRow, wsCol, columnPercentage.Length, tableHeaderStyle.Name); ;
                currentWsRow++;
            }

            WriteData(TranslationManager.Translate("ta_planned", "Planned", reportLang), currentWsRow, wsCol + 3, cStyle: greyBkgLeftStyle.Name); ;
            // These fixed 20 mm widths last only for non-PDF output; for PDF they are replaced by
            // the percentage-based widths after all rows are written.
            workSheet.Columns[wsCol + 3].SetWidth(defaultColWidth, LengthUnit.Millimeter);
            WriteData(TranslationManager.Translate("ta_realisation", "Realisation", reportLang), currentWsRow, wsCol + 4, cStyle: greyBkgLeftStyle.Name); ;
            workSheet.Columns[wsCol + 4].SetWidth(defaultColWidth, LengthUnit.Millimeter);
            WriteData(TranslationManager.Translate("ta_difference", "Difference", reportLang), currentWsRow, wsCol + 5, cStyle: greyBkgLeftStyle.Name); ;
            workSheet.Columns[wsCol + 5].SetWidth(defaultColWidth, LengthUnit.Millimeter);

            currentWsRow++;

            wsCol = 0;
        }

    }
}
