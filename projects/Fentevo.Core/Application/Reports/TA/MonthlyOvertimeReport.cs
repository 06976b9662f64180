/*
 * Builds a report of overtime split by calendar month. For each time-attendance user it cuts the
 * period into month chunks and asks TAUtils.GetUserAttendanceData for each chunk under the user's
 * write lock. It writes one row per chunk and adds the values to running totals, which end in a
 * bold sum row. Rows are placed with the currentWsRow cursor, and columns are auto-fitted at the
 * end. An exception while building yields null, while a failure while saving is only logged.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Reports.TA
{
    /// <summary>
    /// Monthly overtimes: for each time-attendance user one row per calendar month of the period
    /// with the month's overtime, direct overtime and stimulation, and a sum row per user.
    /// </summary>
    public class MonthlyOvertimeReport : ReportBase
    {
        const string reportName = "MonthlyOvertimeReport";
        int currentWsRow = 0;

        public MonthlyOvertimeReport(ReportCreatorInfo creatorInfo) : base(creatorInfo) { }

        /// <summary>
        /// Returns the file name, or null when the report could not be built.
        /// </summary>
        public string GenerateReport(List<User> users, DateTime start, DateTime stop, FileFormat OutputFormat)
        {
            Log(Message.DEBUG, reportName, "Generate start");
            string result = string.Empty;
            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("stat_overtime", "Overtime", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = Managers.CodeksConfigManager.CompanyName;
                CreateHeader(start, stop);
                CreateFooter();

                string[] header =
                {
                    TranslationManager.Translate("mm_user", "User", reportLang),
                    TranslationManager.Translate("blk_month", "Month", reportLang),
                    TranslationManager.Translate("stat_overtime", "Overtime", reportLang),
                    TranslationManager.Translate("ta_direct_overtime", "Direct overtime", reportLang),
                    TranslationManager.Translate("stat_stimulation", "Stimulation", reportLang),
                };
                for (int i = 0; i < header.Length; i++) WriteData(header[i], currentWsRow, i);
                SetTableHeaderStyle(workSheet.Rows[currentWsRow], header.Length);
                currentWsRow++;

                // Users without time attendance are left out and get neither month rows nor a sum
                // row.
                foreach (User user in users.Where(u => u.IsTimeAttendance))
                {
                    // The totals restart for each user.
                    int overtime = 0, directOvertime = 0, stimulation = 0;
                    // Only the first chunk can start mid-month, because the next start is always
                    // the first of the following month. For example, a start on 15 January and a
                    // stop on 10 March give 15–31 January, all of February and 1–10 March. If
                    // start is after stop the loop does not run, and the user gets only a sum row
                    // of zeros.
                    for (DateTime monthStart = start.Date; monthStart <= stop.Date; monthStart = new DateTime(monthStart.Year, monthStart.Month, 1).AddMonths(1))
                    {
                        DateTime monthEnd = monthStart.GetLastDayOfMonth();
                        // The last chunk is clipped to the stop day.
                        if (monthEnd > stop.Date) monthEnd = stop.Date;
                        UserAttendanceData data;
                        // The user's object write lock is held only for the calculation, not while
                        // cells are written.
                        using (user.Locker.ObjectWriteLock())
                        {
                            data = TAUtils.GetUserAttendanceData(user, monthStart, monthEnd);
                        }
                        WriteData(user.LastAndFirstName, currentWsRow, 0);
                        // The month column shows the chunk's month as a two-digit month and
                        // four-digit year, even when the chunk covers only part of it.
                        WriteData(monthStart.ToString("MM/yyyy"), currentWsRow, 1);
                        WriteData(DateTimeUtils.FormatTime(data.periodOvertime), currentWsRow, 2);
                        WriteData(DateTimeUtils.FormatTime(data.DirectOvertime), currentWsRow, 3);
                        WriteData(DateTimeUtils.FormatTime(data.periodStimulation), currentWsRow, 4);
                        // The three values are integers added as they are and formatted only for
                        // display, so the sum row shows FormatTime of each total.
                        overtime += data.periodOvertime;
                        directOvertime += data.DirectOvertime;
                        stimulation += data.periodStimulation;
                        currentWsRow++;
                    }
                    // The sum row leaves the user column empty and is set bold.
                    WriteData(TranslationManager.Translate("ta_sum", "Sum", reportLang), currentWsRow, 1);
                    WriteData(DateTimeUtils.FormatTime(overtime), currentWsRow, 2);
                    WriteData(DateTimeUtils.FormatTime(directOvertime), currentWsRow, 3);
                    WriteData(DateTimeUtils.FormatTime(stimulation), currentWsRow, 4);
                    workSheet.Rows[currentWsRow].Style.Font.Weight = ExcelFont.BoldWeight;
                    currentWsRow++;
                }
                for (int i = 0; i < header.Length; i++) workSheet.Columns[i].AutoFit();

                result = $"{reportName}_{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTimeUtils.GetUTCTimeInMiliseconds()}.{OutputFormat}";
                try
                {
                    Save(result, OutputFormat);
                    Log(Message.DEBUG, reportName, "Generation successfully finished");
                }
                catch (Exception ex1)
                {
                    // This catch does not return null, so the file name is still returned after a
                    // failed save.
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
    }
}
