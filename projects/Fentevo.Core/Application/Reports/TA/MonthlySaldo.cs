/*
 * Builds the sums report. For each time-attendance user it calls TAUtils.GetUserAttendanceData
 * once for the whole period, under the user's write lock, and writes one row of formatted times. A
 * setting decides whether a personal ID column leads the table, and the header and rows are built
 * with the same optional first column. An exception while building yields null, while a failure
 * while saving is only logged.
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
    /// The sums report: one row for each time-attendance user with the period's worked time, work
    /// obligation, period saldo, the transfer from before and the total saldo.
    /// </summary>
    public class MonthlySaldo : ReportBase
    {
        const string reportName = "MonthlySaldo";
        int currentWsRow = 0;

        public MonthlySaldo(ReportCreatorInfo creatorInfo) : base(creatorInfo) { }

        /// <summary>
        /// Returns the file name, or null when the report could not be built.
        /// </summary>
        public string GenerateReport(List<User> users, DateTime start, DateTime stop, FileFormat OutputFormat)
        {
            Log(Message.DEBUG, reportName, "Generate start");
            string result = string.Empty;
            // The ID column is shown unless NoPersonalIdOnReport is true; when no value is stored,
            // the default false keeps the column.
            bool printPersonalId = !SettingsRepository.GetValue("NoPersonalIdOnReport", false);
            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("ta_sum", "Sum", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = Managers.CodeksConfigManager.CompanyName;
                CreateHeader(start, stop);
                CreateFooter();

                // The header cells are collected first, so their count can drive the header style
                // and the AutoFit loop; the count differs by one with and without the ID.
                var header = new List<string>();
                if (printPersonalId) header.Add(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang));
                header.Add(TranslationManager.Translate("mm_last_name", "Last name", reportLang));
                header.Add(TranslationManager.Translate("mm_name", "Name", reportLang));
                header.Add(TranslationManager.Translate("ta_total", "Total", reportLang));
                header.Add(TranslationManager.Translate("sht_WorkObligation", "Work obligation", reportLang));
                header.Add(TranslationManager.Translate("am_stat_periodSaldo", "Period saldo", reportLang));
                header.Add(TranslationManager.Translate("ta_transfer", "Transfer", reportLang));
                header.Add(TranslationManager.Translate("ta_saldo", "Saldo", reportLang));
                for (int i = 0; i < header.Count; i++) WriteData(header[i], currentWsRow, i);
                SetTableHeaderStyle(workSheet.Rows[currentWsRow], header.Count);
                currentWsRow++;

                foreach (User user in users.Where(u => u.IsTimeAttendance))
                {
                    UserAttendanceData data;
                    // The lock is held only while the attendance data is computed.
                    using (user.Locker.ObjectWriteLock())
                    {
                        data = TAUtils.GetUserAttendanceData(user, start, stop);
                    }
                    // The column counter advances after every cell, so leaving out the ID shifts
                    // all later cells one place left, matching the header.
                    int col = 0;
                    if (printPersonalId) WriteData(user.PersonalId, currentWsRow, col++);
                    WriteData(user.Lastname, currentWsRow, col++);
                    WriteData(user.Firstname, currentWsRow, col++);
                    WriteData(DateTimeUtils.FormatTime(data.periodSum), currentWsRow, col++);
                    WriteData(DateTimeUtils.FormatTime(data.periodWorkobligation), currentWsRow, col++);
                    WriteData(DateTimeUtils.FormatTime(data.periodSaldo), currentWsRow, col++);
                    // The Transfer column shows periodPlus.
                    WriteData(DateTimeUtils.FormatTime(data.periodPlus), currentWsRow, col++);
                    // TotalSaldo from the year data is used when present. Otherwise the saldo is
                    // transfer plus period saldo, so 120 and -30 give 90 before formatting.
                    WriteData(DateTimeUtils.FormatTime(data.UserYearData?.TotalSaldo ?? data.periodPlus + data.periodSaldo), currentWsRow, col++);
                    currentWsRow++;
                }
                for (int i = 0; i < header.Count; i++) workSheet.Columns[i].AutoFit();

                result = $"{reportName}_{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTimeUtils.GetUTCTimeInMiliseconds()}.{OutputFormat}";
                try
                {
                    Save(result, OutputFormat);
                    Log(Message.DEBUG, reportName, "Generation successfully finished");
                }
                catch (Exception ex1)
                {
                    // The save failure is only logged, and the file name is still returned.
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
