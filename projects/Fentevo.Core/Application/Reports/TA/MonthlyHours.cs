/*
 * Builds a monthly hours worksheet that lists, for each time-attendance user, one row per
 * printable statistic sum (code, name, time, count), followed by a lunch count row and a drive
 * count row. GenerateReport stores the period and column layout and writes the page header and
 * footer. AddHeaderToReport then writes the column titles, and AddUserDataToReport appends each
 * user's block while currentWsRow moves down. The optional personal ID column shifts every other
 * column one place to the right. For PDF output, rows get data styling and column widths are reset
 * to fractions of the printable page width before saving.
 */
using GemBox.Spreadsheet;
using GemBox.Spreadsheet.Charts;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Reports.TA
{
    public class MonthlyHours : ReportBase
    {
        const string reportName = "MonthlyHours";

        string reportHeaderTitle;
        /// <summary>
        /// Base column width in centimetres; AddHeaderToReport scales it by 1.5 or 1.7 for some
        /// columns.
        /// </summary>
        const int defaultColWidth = 20;
        Style leftAlignStyle;
        Style rightAlignStyle;
        /// <summary>
        /// The period is stored here so AddUserDataToReport can read attendance data for it without
        /// extra parameters.
        /// </summary>
        DateTime reportPeriodStart;
        DateTime reportPeriodEnd;
        int currentWsRow = 0;
        /// <summary>
        /// Fractions of printable page width per column, used for PDF widths and for the width of
        /// the border range around a user's block.
        /// </summary>
        double[] columnPercentage;
        /// <summary>
        /// Style index passed to SetTableDataStyle; it grows with every styled row across all users
        /// and is not reset between users.
        /// </summary>
        int colorIndex = 0;

        bool isPDF = false;
        bool printPersonalId = false;

        public MonthlyHours(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {

        }


        /// <summary>
        /// Returns the saved file name, or null when an exception occurs before saving; a failure
        /// inside Save is only logged.
        /// </summary>
        public string GenerateReport(List<User> users, DateTime start, DateTime stop, FileFormat OutputFormat)
        {
            Log(Message.DEBUG, reportName, "Generate start");

            string result = string.Empty;

            isPDF = OutputFormat.Equals(FileFormat.PDF);

            reportPeriodStart = start;
            reportPeriodEnd = stop;
            reportHeaderTitle = TranslationManager.Translate("mm_monthly_hours_report", "Monthly Hours Report", reportLang);

            // Five fractions without the personal ID column and six with it; both sets sum to 1.0.
            columnPercentage = new double[] { 0.2, 0.3, 0.1, 0.3, 0.1 };

            if (!SettingsRepository.GetValue("NoPersonalIdOnReport", false))
            {
                printPersonalId = true;
                columnPercentage = [0.1, 0.15, 0.25, 0.10, 0.30, 0.10];
            }

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("mm_monthly_hours_report", "Monthly Hours Report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = Managers.CodeksConfigManager.CompanyName;
                // Named styles are created once per document, and AddUserDataToReport refers to
                // them by name.
                leftAlignStyle = spreadsheetDoc.Styles.Add("leftAlignStyle");
                leftAlignStyle.HorizontalAlignment = HorizontalAlignmentStyle.Left;
                rightAlignStyle = spreadsheetDoc.Styles.Add("rightAlignStyle");
                rightAlignStyle.HorizontalAlignment = HorizontalAlignmentStyle.Right;

                CreateHeader(start, stop);
                // The first worksheet row is registered as the print title row.
                workSheet.NamedRanges.SetPrintTitles(workSheet.Rows[0], 0);
                CreateFooter();
                AddHeaderToReport();

                // users must not be null; iterating a null list throws, and the outer catch then
                // returns null.
                foreach (User user in users)
                {
                    if (user.IsTimeAttendance == true)
                    {
                        // The user's write lock is held while attendance data is read and the
                        // block is written.
                        using (user.Locker.ObjectWriteLock())
                        {
                            AddUserDataToReport(user);
                        }
                    }
                }

                if (isPDF)
                {
                    // Printable width in points: the page width minus the left and right margins,
                    // converted from inches.
                    double totalWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Inch, LengthUnit.Point);
                    totalWidth -= LengthUnitConverter.Convert(workSheet.PrintOptions.LeftMargin + workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Point);

                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                        workSheet.Columns[i].SetWidth((totalWidth * columnPercentage[i]), LengthUnit.Point);
                    }
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // The name uses the year, the month and only the millisecond component of the
                // current time, with the format enum name as the extension.
                result = $"MonthlyHours_{DateTime.Now.Year}_" +
                $"{DateTime.Now.Month}_" +
                $"{DateTime.Now.Millisecond}." +
                $"{OutputFormat}";

                try
                {
                    Save(result, OutputFormat);
                    Log(Message.DEBUG, reportName, "Generation successfully finished");
                }
                catch (Exception ex1)
                {
                    Log(Message.ERROR, reportName, "Error saving report: " + ex1.Message, ex1);
                }
            }
            catch (Exception ex)
            {
                Log(Message.ERROR, reportName, ex.Message, ex);
                return null;
            }

            return result;
        }


        /// <summary>
        /// Writes one user's block starting at currentWsRow and leaves currentWsRow just below it.
        /// Personal ID, first name and last name appear only on the block's first row, and
        /// statistic cells go from col+2 to col+5, where col is 1 with a personal ID and 0 without.
        /// The block holds the printable statistic rows plus two fixed rows, so 3 printable
        /// statistics give 5 rows.
        /// </summary>
        void AddUserDataToReport(User userData)
        {
            int col = 0;

            UserAttendanceData result = TAUtils.GetUserAttendanceData(userData, reportPeriodStart, reportPeriodEnd);

            // PersonalID
            if (printPersonalId)
            {
                WriteData(userData.PersonalId, currentWsRow, col++, cStyle: leftAlignStyle.Name);
            }

            // firstname
            WriteData(userData.Firstname, currentWsRow, col, cStyle: leftAlignStyle.Name);

            // lastname
            WriteData(userData.Lastname, currentWsRow, col + 1, cStyle: leftAlignStyle.Name);


            int startD = currentWsRow;
            foreach (UserStatisticSum sum in result.StatisticSums)
            {
                Domain.Statistic? dbStatistic = StatisticsRepository.GetById(sum.StatisticId);

                // A statistic not found in the repository, or whose Print flag is not 1, gets no
                // row.
                if (dbStatistic == null || dbStatistic.Print != 1)
                    continue;

                WriteData(sum.Name, currentWsRow, col + 2, cStyle: leftAlignStyle.Name); // code
                WriteData(sum.Description, currentWsRow, col + 3, cStyle: leftAlignStyle.Name); // name
                WriteData(DateTimeUtils.FormatTime(sum.StatSum), currentWsRow, col + 4, cStyle: rightAlignStyle.Name); // time
                WriteData(sum.StatCount, currentWsRow, col + 5, cStyle: rightAlignStyle.Name); // count
                if (isPDF) SetTableDataStyle(workSheet.Rows[currentWsRow], colorIndex++);
                currentWsRow++;
            }

            // The lunch and drive rows are always written, even when no statistic row was printed;
            // the label goes in the statistic name column and the value in the count column.
            WriteData(TranslationManager.Translate("am_stat_lunchcount", "Lunch count", reportLang), currentWsRow, col + 3, cStyle: leftAlignStyle.Name);
            WriteData(result.LunchCount, currentWsRow, col + 5, cStyle: rightAlignStyle.Name);
            if (isPDF) SetTableDataStyle(workSheet.Rows[currentWsRow], colorIndex++);
            currentWsRow++;

            WriteData(TranslationManager.Translate("am_stat_drivecount", "Drive count", reportLang), currentWsRow, col + 3, cStyle: leftAlignStyle.Name);
            WriteData(result.DriveCount, currentWsRow, col + 5, cStyle: rightAlignStyle.Name);
            if (isPDF) SetTableDataStyle(workSheet.Rows[currentWsRow], colorIndex++);
            currentWsRow++;

            // Outlines the range on the block's first row, from column 0 to column
            // columnPercentage.Length.
            workSheet.Cells.GetSubrangeAbsolute(startD, 0, startD, columnPercentage.Length).Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromArgb(0, 0, 0), LineStyle.Thin);
        }


        /// <summary>
        /// Writes the column titles on currentWsRow, sets each column's width in centimetres,
        /// applies the header style and advances the row. With a personal ID, all titles shift one
        /// column right; for PDF, GenerateReport later overrides these widths.
        /// </summary>
        void AddHeaderToReport()
        {
            // write header on new sheet

            int adjustColIndex = 0;
            if (printPersonalId)
            {
                WriteData(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang), currentWsRow, adjustColIndex);
                workSheet.Columns[adjustColIndex].SetWidth(defaultColWidth * 1.5, LengthUnit.Centimeter);
                adjustColIndex = 1;
            }

            WriteData(TranslationManager.Translate("mm_name", "Name", reportLang), currentWsRow, adjustColIndex);
            workSheet.Columns[adjustColIndex].SetWidth(defaultColWidth * 1.5, LengthUnit.Centimeter);

            WriteData(TranslationManager.Translate("mm_last_name", "Last name", reportLang), currentWsRow, adjustColIndex + 1);
            workSheet.Columns[adjustColIndex + 1].SetWidth(defaultColWidth, LengthUnit.Centimeter);

            WriteData(TranslationManager.Translate("mm_code", "Code", reportLang), currentWsRow, adjustColIndex + 2);
            workSheet.Columns[adjustColIndex + 2].SetWidth(defaultColWidth * 1.7, LengthUnit.Centimeter);

            WriteData(TranslationManager.Translate("mm_statistic_name", "Statistic", reportLang), currentWsRow, adjustColIndex + 3);
            workSheet.Columns[adjustColIndex + 3].SetWidth(defaultColWidth, LengthUnit.Centimeter);

            WriteData(TranslationManager.Translate("mm_time", "Time", reportLang), currentWsRow, adjustColIndex + 4);
            workSheet.Columns[adjustColIndex + 4].SetWidth(defaultColWidth, LengthUnit.Centimeter);

            WriteData(TranslationManager.Translate("ta_count", "Count", reportLang), currentWsRow, adjustColIndex + 5);
            workSheet.Columns[adjustColIndex + 5].SetWidth(defaultColWidth, LengthUnit.Centimeter);

            SetTableHeaderStyle(workSheet.Rows[currentWsRow], columnPercentage.Length + 1);
            currentWsRow++;
        }
    }
}
