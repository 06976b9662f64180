/*
 * Builds a spreadsheet report of presences announced by users for a manager and saves it in the
 * requested format, returning the file name or null after logging a failure. GenerateReport sets
 * up the worksheet and PDF layout flags, then writes the header, the footer and the translated
 * column-header row. After that it writes one ten-column row per presence announcement. The
 * announcements are read under a read lock that is released before rows are written, so the
 * statistic lookups and the save run outside it. The fields currentWsRow and isPDF link
 * GenerateReport and CreateColumnHeaders, so isPDF must be set before headers are written.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.TA;

namespace Fentevo.Application.Reports.TA
{
    /// <summary>
    /// Report of presences announced by users
    /// </summary>
    public class PresenceAnnounceReport : ReportBase
    {
        /// <summary>
        /// Tag passed with every log entry of this report.
        /// </summary>
        private const string reportName = "PresenceAnnounceReport";

        string reportHeaderTitle;

        IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Next worksheet row to write; the header row takes row 0, so the first announcement lands
        /// in row 1.
        /// </summary>
        int currentWsRow = 0;

        /// <summary>
        /// Share of the printable width for each of the ten columns, in write order; the values add
        /// up to 1.00, so the columns together fill the printable width.
        /// </summary>
        double[] columnPercentage = new double[] { 0.11, 0.065, 0.065, 0.065, 0.11, 0.12, 0.12, 0.155, 0.080, 0.11 };
        /// <summary>
        /// Table width in points; for PDF it is replaced by the measured printable width before
        /// column widths are set.
        /// </summary>
        double maxTableWidth = 170;

        /// <summary>
        /// Set only for PDF output; gates header styling, row styling and column widths.
        /// </summary>
        bool isPDF = false;

        public PresenceAnnounceReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {
        }

        /// <summary>
        /// Returns the generated file name, or null when building or saving fails; exceptions are
        /// logged, not rethrown.
        /// </summary>
        public string GenerateReport(
            int managerId,
            string FilterUser,
            DateTime? FilterDateRequested,
            DateTime? FilterDateFrom,
            DateTime? FilterDateTo,
            string FilterType,
            string FilterComment,
            string FilterNotes,
            string FilterRecipients,
            string FilterPUser,
            List<AnnounceStatus> FilterActions,
            FileFormat OutputFormat)
            {

            Log(Message.INFO_REPORT_GENERATE_START, reportName, "Generate start");

            var outputFile = string.Empty;

            reportHeaderTitle = TranslationManager.Translate("am_report_of_announced_presences", "Report of announced presences", reportLang);

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));

                // For PDF, text wrapping on the normal and both alternating data styles keeps long
                // text inside the fixed column widths set later, and landscape gives the ten
                // columns more room.
                if (OutputFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;

                    workSheet.DefaultRowHeight = 10;
                    spreadsheetDoc.Styles.Normal.WrapText = true;
                    tableDataStyleEven.WrapText = true;
                    tableDataStyleOdd.WrapText = true;

                    workSheet.PrintOptions.Portrait = false; // Landscape orientation
                }

                // Setup document properties / Setup report content

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("am_report_of_announced_presences", "Report of announced presences", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                // Document Creator

                CreateHeader();
                CreateFooter();
                // Must come after the isPDF assignment, since it checks isPDF to style the header
                // row.
                CreateColumnHeaders();

                int currentCol = 0;
                var presenceAnnounces = new List<PresenceAnnounce>();

                // Only the query runs under the read lock; the list is fully built before the lock
                // is released.
                using (LockManager.Locker.ReadLock())
                {
                    // FilterDateRequested fills two consecutive argument positions, and the second
                    // argument is null.
                    presenceAnnounces = PresenceAnnounceRepository.GetPendingUsersPresenceAnnounces(
                                managerId,
                                null,
                                FilterUser,
                                FilterDateRequested,
                                FilterDateRequested,
                                FilterDateFrom,
                                FilterDateTo,
                                FilterType,
                                FilterComment,
                                FilterNotes,
                                FilterPUser,
                                FilterRecipients,
                                FilterActions);
                }

                // Translated once before the loop and written for announcements whose StatisticId
                // is 0.
                string leave = TranslationManager.Translate("mm_leave", null, reportLang);

                foreach (var presence in presenceAnnounces)
                {
                    // Each announcement restarts at column 0; the post-increments fill columns 0
                    // to 9 in header order.
                    currentCol = 0;

                    WriteData($"{presence.Lastname} {presence.Firstname}", currentWsRow, currentCol++);
                    // Dates are written exactly as the short date pattern gives them, spaces
                    // included.
                    WriteData($"{presence.DateRequested.ToShortDateString()}", currentWsRow, currentCol++);
                    WriteData($"{presence.DateFrom.ToShortDateString()}", currentWsRow, currentCol++);
                    WriteData($"{presence.DateTo.ToShortDateString()}", currentWsRow, currentCol++);

                    // Statistic / Type of presence
                    Statistic statistic = StatisticsRepository.GetById(presence.StatisticId);
                    // A found statistic shows as "[Name] Description". If none is found, id 0
                    // shows the leave label and any other id is written as the bare number, so a
                    // missing statistic 17 appears as "17".
                    if (statistic != null)
                        WriteData($"[{statistic.Name}] {statistic.Description}", currentWsRow, currentCol++);
                    else
                    if (presence.StatisticId == 0)
                        WriteData($"{leave}", currentWsRow, currentCol++);
                    else
                        WriteData($"{presence.StatisticId}", currentWsRow, currentCol++);

                    WriteData($"{presence.AnnounceComment}", currentWsRow, currentCol++);
                    WriteData($"{presence.Notes}", currentWsRow, currentCol++);
                    WriteData($"{presence.Recipients}", currentWsRow, currentCol++);
                    // The status label is looked up under "am_stat_" plus the lower-cased declared
                    // name of the status, with no fallback text.
                    WriteData($"{TranslationManager.Translate($"am_stat_{presence.Status.DeclaredName().ToLowerInvariant()}", null, reportLang)}", currentWsRow, currentCol++);

                    WriteData($"{presence.PLastname} {presence.PFirstname}", currentWsRow, currentCol++);

                    // Style row data
                    if (isPDF)
                    {
                        // Row styling is applied only for PDF; other formats keep plain cells.
                        SetRowDataStyle(workSheet.Rows[currentWsRow], columnPercentage.Length - 1);
                    }

                    currentWsRow++;
                }

                if(isPDF)
                {
                    // Page width minus both margins, treated as centimetres and converted to
                    // points. For example, 25 cm of printable width becomes about 708.7 pt, so
                    // column 7 gets about 110 pt (0.155 of it).
                    maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.LeftMargin - workSheet.PrintOptions.RightMargin, LengthUnit.Centimeter, LengthUnit.Point);

                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Point);
                    }

                    // Fit to page.
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // Save report to file

                outputFile = $"PresenceAnnounceReport_{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTimeUtils.GetUTCTimeInMiliseconds()}.{OutputFormat.ToString()}";

                try
                {
                    // A save failure is caught here and logged with its own message; errors raised
                    // while building the sheet reach the outer catch.
                    Save(outputFile, OutputFormat);

                    Log(Message.INFO_REPORT_GENERATE_START, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    Log(Message.ERROR_REPORT_FILESAVING, reportName, $"Error saving report: {ex.Message}", ex);

                    return null;
                }
            }
            catch (Exception ex)
            {
                Log(Message.ERROR_REPORT_FILESAVING, reportName, ex.Message, ex);

                return null;
            }

            // Only the name built above is returned, not a path.
            return (outputFile);
        }

        /// <summary>
        /// Writes the ten translated titles into the current row, styles them for PDF and advances
        /// the row cursor; the local named currentCol holds the row index passed to each WriteData
        /// call.
        /// </summary>
        private void CreateColumnHeaders()
        {
            var currentCol = currentWsRow;

            // The first title joins the user label with the announced-by label in parentheses.
            WriteData(TranslationManager.Translate("mm_user", "User", reportLang) + " (" + TranslationManager.Translate("am_announced_by", "Announced by", reportLang) + ")", currentCol, 0);
            WriteData(TranslationManager.Translate("am_stat_date_requested", "Date requested", reportLang), currentCol, 1);
            WriteData(TranslationManager.Translate("mm_first_day", "First day", reportLang), currentCol, 2);
            WriteData(TranslationManager.Translate("mm_last_day", "Last day", reportLang), currentCol, 3);
            WriteData(TranslationManager.Translate("am_presence_reason", "Type of presence", reportLang), currentCol, 4);
            WriteData(TranslationManager.Translate("am_permit_comment", "Comment", reportLang), currentCol, 5);
            WriteData(TranslationManager.Translate("am_permit_notes", "Notes", reportLang), currentCol, 6);
            WriteData(TranslationManager.Translate("am_recipients", "Recipients", reportLang), currentCol, 7);
            WriteData(TranslationManager.Translate("am_stat_status", "Status", reportLang), currentCol, 8);
            WriteData(TranslationManager.Translate("am_processed_by", "Processed by", reportLang), currentCol, 9);

            if (isPDF)
            {
                // The header styling covers 10 columns, matching the ten titles written above.
                SetTableHeaderStyle(workSheet.Rows[currentCol], 10);
            }

            currentWsRow++;
        }
        
    }
}
