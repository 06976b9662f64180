/*
 * Builds a leave report worksheet with one row per time-attendance user: name, optional personal
 * and external IDs, department, yearly saldo and period sum, then one column per (leave setting,
 * year) pair returned by the repository. GenerateReport first writes the page header and footer,
 * then calls CreateTableHeader to write the column titles and advance currentWsRow. It then fills
 * the user rows, adding each leave period's state into per-column totals, and finally writes a
 * totals row. colOffset and currentWsRow are cursors shared between these methods, so the table
 * header must be written before any user row. For PDF output, column widths are set as fractions
 * of the printable page width.
 */
using GemBox.Spreadsheet;
using GemBox.Spreadsheet.Charts;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;

namespace Fentevo.Application.Reports.TA
{
    public class LeaveReportADV : ReportBase
    {
        const string reportName = "LeaveReport";

        /// <summary>
        /// Set from the NoPersonalIdOnReport setting in GenerateReport, before CreateTableHeader
        /// reads it; when true it adds the personal and external ID columns to both the header and
        /// every row.
        /// </summary>
        bool printPersonalId = false;

        string reportFile = string.Empty;
        /// <summary>
        /// Next worksheet row to write; CreateTableHeader and each user row advance it by one, and
        /// the totals row uses the value left after the last user.
        /// </summary>
        int currentWsRow = 0;
        /// <summary>
        /// Column cursor: reset to 0 per user and incremented for each fixed column, so after the
        /// fixed columns it is the index of the first leave column (4 without IDs, 6 with them).
        /// </summary>
        int colOffset = 0;

        /// <summary>
        /// Running sums of each written user's saldo and period sum, written in the totals row;
        /// GenerateReport adds to them and does not reset them.
        /// </summary>
        int totalSaldo = 0;
        int totalSum = 0;

        //export format
        bool isTa = false;
        /// <summary>
        /// True only for PDF export; it switches on wrap text, row styling, borders and
        /// page-fraction column widths.
        /// </summary>
        bool isPDF = false;

        public LeaveReportADV(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {

        }

        /// <summary>
        /// Returns the saved file name, or null if an exception is thrown before saving; a failure
        /// inside Save is only logged, so the name is still returned.
        /// </summary>
        public string GenerateReport(List<User> users, DateTime dateFrom, DateTime dateTo, bool predictWorktime, FileFormat exportFormat)
        {
            Log(Message.DEBUG, reportName, "Generate start");

            try
            {
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("csm_leave_report", "Leave report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = Managers.CodeksConfigManager.CompanyName;

                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));

                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    workSheet.Cells.Style.WrapText = true;
                }

                // Each (setting id, year) pair becomes one leave column in list order; the same
                // list drives the header titles, data placement through IndexOf and the totals
                // row.
                List<(int, int)> leaveTypes = TADailySumRepository.GetLeaveSettingsAndYears(dateFrom, dateTo);
                Dictionary<(int, int), TADailySum> leaveTypeSums = new Dictionary<(int, int), TADailySum>();

                printPersonalId = !SettingsRepository.GetValue("NoPersonalIdOnReport", false);

                //init column width percentages
                List<double> columnsWidth;
                // Fractions of printable width per fixed column, with department taking what is
                // left but never less than 0.2. With IDs and 3 leave types it is max(0.5 − 0.225,
                // 0.2) = 0.275, and all columns sum to 1.0; with 5 types it clamps to 0.2 and the
                // sum becomes 1.075.
                if (printPersonalId)
                {
                    double departmentWidth = Math.Max(0.5 - 0.075 * leaveTypes.Count, 0.2);
                    columnsWidth = [0.2, 0.075, 0.075, departmentWidth, 0.075, 0.075];
                }
                else
                {
                    double departmentWidth = Math.Max(0.65 - 0.075 * leaveTypes.Count, 0.2);
                    columnsWidth = [0.2, departmentWidth, 0.075, 0.075];
                }
                // One 0.075 share per leave column, appended after the fixed columns so that
                // indexes match column positions.
                columnsWidth.AddRange(Enumerable.Repeat(0.075, leaveTypes.Count));

                CreateHeader(dateFrom, dateTo);
                CreateFooter();

                CreateTableHeader(dateFrom, dateTo, columnsWidth.Count, leaveTypes);

                // Only users whose IsTimeAttendance is true get a row.
                if (users != null)
                    foreach (User user in users.Where(u => u.IsTimeAttendance == true))
                    {
                        colOffset = 0;

                        // The user's write lock is held for the whole row, while attendance data
                        // is computed and the cells are written.
                        using (user.Locker.ObjectWriteLock())
                        {

                            TAWorktimesNavigator worktimesNavigator = new TAWorktimesNavigator(user.Id, dateFrom, dateTo);
                            UserAttendanceData userData = TAUtils.GetUserAttendanceData(user, dateFrom, dateTo, predictWorktime, worktimesNavigator);

                            string department = DepartmentsRepository.GetName(user.DepartmentId);

                            WriteData(user.LastAndFirstName, currentWsRow, colOffset++);
                            if (printPersonalId)
                            {
                                WriteData(user.PersonalId, currentWsRow, colOffset++);
                                WriteData(user.ExternalId, currentWsRow, colOffset++);
                            }
                            WriteData(department, currentWsRow, colOffset++);
                            // The raw integers go into the running totals; only the cell text is
                            // formatted by FormatTime.
                            WriteData(DateTimeUtils.FormatTime(userData.UserYearData.TotalSaldo), currentWsRow, colOffset++);
                            WriteData(DateTimeUtils.FormatTime(userData.periodSum), currentWsRow, colOffset++);

                            totalSaldo += userData.UserYearData.TotalSaldo;
                            totalSum += userData.periodSum;

                            // Only daily-sum settings of type LEAVE_TYPE produce leave cells.
                            foreach (TADailySumSetting setting in worktimesNavigator.DailySumSettings.Where(dss => dss.SumType == TADailySumType.LEAVE_TYPE))
                            {
                                // Periods are processed newest first, by start date and then by
                                // end date; a period's column is chosen by the year in which it
                                // starts.
                                foreach (var period in worktimesNavigator.GetDailySumPeriods(setting.Id, dateFrom, dateTo).OrderByDescending(dsp => dsp.DateFrom).ThenByDescending(dsp => dsp.DateTo))
                                {
                                    // The index is relative to the first leave column; a (setting,
                                    // year) pair that the repository did not return has no column
                                    // and is skipped.
                                    int leaveColIndex = leaveTypes.IndexOf((setting.Id, period.DateFrom.Year));
                                    if (leaveColIndex < 0) continue; //skip settings from other years

                                    var dsState = worktimesNavigator.GetDailySumPeriodState(period, dateFrom, dateTo);
                                    // Totals are kept per (setting, year) across all users. The
                                    // first period seen creates the entry, and each later one adds
                                    // its initial, day and closing counts and minutes; startDay
                                    // ends up as the start of the last period added.
                                    if (!leaveTypeSums.TryGetValue((setting.Id, period.DateFrom.Year), out TADailySum leaveSum))
                                    {
                                        leaveSum = new TADailySum();
                                        leaveTypeSums.Add((setting.Id, period.DateFrom.Year), leaveSum);
                                    }

                                    leaveSum.TADailySumSettingId = setting.Id;
                                    leaveSum.startDay = period.DateFrom;
                                    leaveSum.InitialCount += dsState.InitialCount;
                                    leaveSum.InitialMinutes += dsState.InitialMinutes;
                                    leaveSum.DayCount += dsState.DayCount;
                                    leaveSum.DayMinutes += dsState.DayMinutes;
                                    leaveSum.ClosingCount += dsState.ClosingCount;
                                    leaveSum.ClosingMinutes += dsState.ClosingMinutes;

                                    // The period's values go into the leave column, leaveColIndex
                                    // positions past the fixed columns.
                                    WriteData(dsState.Values, currentWsRow, leaveColIndex + colOffset);
                                }
                            }


                            if (isPDF)
                            {
                                SetTableDataStyle(workSheet.Rows[currentWsRow]);
                                workSheet.Rows[currentWsRow].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                            }
                            currentWsRow++;
                        }
                    }

                //totals
                WriteData(DateTimeUtils.FormatTime(totalSaldo), currentWsRow, colOffset - 2);
                // colOffset still holds the value from the last user row, so offsets −2 and −1 are
                // the saldo and sum columns, and the leave totals below use the same leave-column
                // positions as the user rows.
                WriteData(DateTimeUtils.FormatTime(totalSum), currentWsRow, colOffset - 1);

                foreach (var leaveSum in leaveTypeSums)
                {
                    int leaveColIndex = leaveTypes.IndexOf(leaveSum.Key);
                    if (leaveColIndex < 0) continue;
                    WriteData(leaveSum.Value.Values, currentWsRow, leaveColIndex + colOffset);
                }

                if (isPDF)
                {
                    SetTableDataStyle(workSheet.Rows[currentWsRow]);
                    workSheet.Rows[currentWsRow].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                    workSheet.Rows[currentWsRow].Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
                }

                //set column width dimensions
                if (isPDF)
                {
                    // Printable width in points: the page width minus the left and right margins,
                    // converted from inches.
                    double totalWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Inch, LengthUnit.Point);
                    totalWidth -= LengthUnitConverter.Convert(workSheet.PrintOptions.LeftMargin + workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Point);

                    for (int col = 0; col < columnsWidth.Count; col++)
                    {
                        // AutoFit runs first, but SetWidth then overrides it, so the final width
                        // is the page fraction.
                        workSheet.Columns[col].AutoFit();
                        workSheet.Columns[col].SetWidth((totalWidth * columnsWidth[col]), LengthUnit.Point);
                    }
                    // Printing is scaled to one page wide, whatever the widths add up to.
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // The name joins reportName, the current year and month, UTC milliseconds from
                // DateTimeUtils, and the export format's enum name as the extension.
                reportFile = $"{reportName}_{DateTime.Now.Year}_{DateTime.Now.Month}_" + $"{DateTimeUtils.GetUTCTimeInMiliseconds()}" + $".{exportFormat}";

                try
                {
                    Save(reportFile, exportFormat);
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

            return reportFile;
        }

        /// <summary>
        /// Writes the column titles on the current row, starting from colOffset, which is 0 at this
        /// point, and leaves colOffset after the last title; GenerateReport resets it for each
        /// user. For PDF, the row first gets the header style for the given column count.
        /// </summary>
        void CreateTableHeader(DateTime dateFrom, DateTime dateTo, int columns, List<(int, int)> leaveTypes)
        {
            if (isPDF)
                SetTableHeaderStyle(workSheet.Rows[currentWsRow], columns);

            WriteData(TranslationManager.Translate("mm_user", "Uporabnik", reportLang), currentWsRow, colOffset++);
            if (printPersonalId)
            {
                WriteData(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang), currentWsRow, colOffset++);
                WriteData(TranslationManager.Translate("takit_externalid", "External ID", reportLang), currentWsRow, colOffset++);
            }
            WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), currentWsRow, colOffset++);
            WriteData(TranslationManager.Translate("am_stat_totalsaldo", "Saldo", reportLang), currentWsRow, colOffset++);
            WriteData(TranslationManager.Translate("ta_sum", "Skupaj", reportLang), currentWsRow, colOffset++);

            // Each leave title is the period name for that setting and year within the report
            // range; a setting the repository cannot find is skipped without writing a title.
            foreach ((int settings, int year) in leaveTypes)
            {
                TADailySumSetting? dsSetting = TADailySumRepository.GetSetting(settings);
                if (dsSetting == null)
                    continue;
                string periodName = TADailySumRepository.GetPeriodName(dsSetting, year, dateFrom, dateTo, reportLang);
                WriteData(periodName, currentWsRow, colOffset++);
            }
            currentWsRow++;
        }
    }
}
