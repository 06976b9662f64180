/*
 * Builds a spreadsheet or PDF report of pending absence announcements for one manager and returns
 * the saved file name, or null on any failure. GenerateReport sets up the worksheet, then writes
 * the header, footer and column headers, then one data row per announcement, and sizes the columns
 * last when the output is PDF. All helpers advance the shared row cursor currentWsRow, so the
 * column header row has to be written before the data rows. Leave-day totals come from a separate
 * user list and are copied onto each announcement before its row is written.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Repositories;

namespace Fentevo.Application.Reports.TA
{

    public class AbsenceAnnounceReport : ReportBase
    {

        private IMessageLog log = MessageLogFactory.GetMessageLogger();

        private const string reportName = "AbsenceAnnounceReport";

        private string reportHeaderTitle;

        private DateTime reportCreationTime;

        /// <summary>
        /// Next worksheet row to write to, shared by CreateColumnHeaders and the data loop; each
        /// written row increments it.
        /// </summary>
        private int currentWsRow = 0;

        /// <summary>
        /// Fractions of the printable width for each column in PDF output; the ten entries sum to
        /// 1.0.
        /// </summary>
        private double[] columnPercentage = { 0.11, 0.065, 0.065, 0.065, 0.110, 0.120, 0.120, 0.155, 0.080, 0.110 };

        /// <summary>
        /// Holds the printable width in millimetres once PDF layout starts; it is overwritten
        /// before use.
        /// </summary>
        private double maxTableWidth = 170.0;

        /// <summary>
        /// Only ever switched on in GenerateReport, and it controls wrapping, row styling and
        /// column sizing.
        /// </summary>
        private bool isPDF = false;

        public AbsenceAnnounceReport(ReportCreatorInfo creatorInfo) : base(creatorInfo) { }

        /// <summary>
        /// Returns the file name passed to Save, or null if any step throws, including saving. The
        /// filter arguments are passed through to the repository query and decide which
        /// announcements appear.
        /// </summary>
        public string GenerateReport(int managerId, string FilterUser, int FilterLeaveDays, DateTime? FilterDateRequested, DateTime? FilterDateFrom, DateTime? FilterDateTo, string FilterType, string FilterComment, string FilterNotes, string FilterRecipients, string FilterPUser, string FilterRplUser, List<AnnounceStatus> FilterActions, FileFormat OutputFormat)
        {
            Log(Message.App_ReportGenerator, reportName, "Generate start");
            string fileName = string.Empty;
            reportHeaderTitle = TranslationManager.Translate("am_report_of_announced_absences", "Report of announced absences", reportLang);
            reportCreationTime = DateTime.Now;
            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                // Wrapping has to be on in the shared styles before any cell is written, so that
                // PDF rows grow to fit long comments.
                if (OutputFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    workSheet.DefaultRowHeight = 10.0;
                    spreadsheetDoc.Styles.Normal.WrapText = true;
                    tableDataStyleEven.WrapText = true;
                    tableDataStyleOdd.WrapText = true;
                    workSheet.PrintOptions.Portrait = false;
                }
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("am_report_of_announced_absences", "Report of announced absences", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;
                CreateHeader();
                CreateFooter();
                CreateColumnHeaders();
                int index = 0;
                List<LeaveUser> leaveUsers = TADailySumRepository.GetLeaveUsers(managerId, Fentevo.Domain.AdminRight.ObjectTypeEnum.USERS, reportCreationTime);
                List<LeaveAnnounce> leaveAnnounces;
                // The announcement query runs under the shared read lock, while the leave-user
                // lookup above runs outside it.
                using (LockManager.Locker.ReadLock())
                {
                    // FilterDateRequested is passed twice, as both the lower and the upper
                    // requested-date argument.
                    leaveAnnounces = LeaveAnnouncesRepository.GetPendingLeaveAnnounces(managerId, null, FilterUser, FilterLeaveDays, FilterDateRequested, FilterDateRequested, FilterDateFrom, FilterDateTo, FilterType, FilterComment, FilterNotes, FilterPUser, FilterRecipients, FilterRplUser, FilterActions);
                }
                string leaveLabel = TranslationManager.Translate("mm_leave", null, reportLang);
                foreach (LeaveAnnounce la in leaveAnnounces)
                {
                    index = 0;
                    // If several leave users share the announcement's UserId, the last match's
                    // LeaveDays wins; with no match the announcement keeps its own value.
                    foreach (var leaveUser in leaveUsers.Where(l => l.UserId == la.UserId).ToList())
                    {
                        la.LeaveDays = leaveUser.LeaveDays;
                    }
                    WriteData((object)(la.Lastname + " " + la.Firstname), currentWsRow, index++);
                    WriteData((object)la.LeaveDays, currentWsRow, index++);
                    WriteData((object)la.DateRequested.ToShortDateString(), currentWsRow, index++);
                    WriteData((object)la.DateFrom.ToShortDateString(), currentWsRow, index++);
                    WriteData((object)la.DateTo.ToShortDateString(), currentWsRow, index++);
                    // The absence type column has three cases: a found statistic prints as "[Name]
                    // Description", id 0 prints the translated leave label, and any other unknown
                    // id prints the bare number.
                    Statistic st = StatisticsRepository.GetById(la.StatisticId);
                    if (st != null) WriteData((object)$"[{st.Name}] {st.Description}", currentWsRow, index++);
                    else if (la.StatisticId == 0) WriteData((object)(leaveLabel ?? ""), currentWsRow, index++);
                    else WriteData((object)$"{la.StatisticId}", currentWsRow, index++);
                    WriteData((object)la.PermitComment, currentWsRow, index++);
                    WriteData((object)la.Notes, currentWsRow, index++);
                    WriteData((object)la.Recipients, currentWsRow, index++);
                    // The status key is built from the status's declared name in lower case; for
                    // example, a status named Approved looks up "am_stat_approved".
                    WriteData((object)TranslationManager.Translate("am_stat_" + la.Status.DeclaredName().ToLowerInvariant(), null, reportLang), currentWsRow, index++);
                    WriteData((object)(la.PLastname + " " + la.PFirstname), currentWsRow, index++);
                    if (isPDF)
                    {
                        // After the eleven writes, index is 11, so index - 1 passes 10 to the row
                        // style.
                        SetRowDataStyle(workSheet.Rows[currentWsRow], index - 1);
                    }
                    currentWsRow++;
                }
                if (isPDF)
                {
                    // The page width minus both margins is converted from points to millimetres.
                    // For example, a printable width of 257 mm gives column 0 a width of 0.11 ×
                    // 257 ≈ 28.3 mm.
                    maxTableWidth = LengthUnitConverter.Convert(
                        workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.LeftMargin - workSheet.PrintOptions.RightMargin,
                        LengthUnit.Point,
                        LengthUnit.Millimeter);

                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Millimeter);
                    }
                    // Scales the sheet so the whole table prints one page wide.
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }
                // The month is not zero-padded, and the UTC millisecond value keeps repeated runs
                // within the same month from sharing a name.
                fileName = "AbsenceAnnounceReport_" + reportCreationTime.Year + "_" + reportCreationTime.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat.ToString();
                try
                {
                    Save(fileName, OutputFormat);
                    Log(Message.App_ReportGenerator, reportName, "Generation successfully finished");
                }
                catch (Exception inner2)
                {
                    Log(Message.App_Error, reportName, "Error saving report: " + inner2.Message, inner2);
                    return null;
                }
            }
            catch (Exception e)
            {
                Log(Message.App_Error, reportName, e.Message, e);
                return null;
            }
            return fileName;
        }

        /// <summary>
        /// Writes the eleven translated column titles at currentWsRow, in the same column order as
        /// the data loop, and then moves the cursor one row down.
        /// </summary>
        private void CreateColumnHeaders()
        {
            int index = currentWsRow;
            WriteData((object)(TranslationManager.Translate("mm_user", "User", reportLang) + " (" + TranslationManager.Translate("am_announced_by", "Announced by", reportLang) + ")"), index, 0);
            WriteData((object)TranslationManager.Translate("mm_leave_days", "Leave days", reportLang), index, 1);
            WriteData((object)TranslationManager.Translate("am_stat_date_requested", "Date requested", reportLang), index, 2);
            WriteData((object)TranslationManager.Translate("mm_first_day", "First day", reportLang), index, 3);
            WriteData((object)TranslationManager.Translate("mm_last_day", "Last day", reportLang), index, 4);
            WriteData((object)TranslationManager.Translate("am_permit_exit_reason", "Type of absence", reportLang), index, 5);
            WriteData((object)TranslationManager.Translate("am_permit_comment", "Comment", reportLang), index, 6);
            WriteData((object)TranslationManager.Translate("am_permit_notes", "Notes", reportLang), index, 7);
            WriteData((object)TranslationManager.Translate("am_recipients", "Recipients", reportLang), index, 8);
            WriteData((object)TranslationManager.Translate("am_stat_status", "Status", reportLang), index, 9);
            WriteData((object)TranslationManager.Translate("am_processed_by", "Processed by", reportLang), index, 10);
            if (isPDF)
            {
                // The header style is applied over 11 columns, matching the eleven titles written
                // above.
                SetTableHeaderStyle(workSheet.Rows[index], 11);
            }
            currentWsRow++;
        }
    }

}
