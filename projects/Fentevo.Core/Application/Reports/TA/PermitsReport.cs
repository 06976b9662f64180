/*
 * Builds a spreadsheet report of announced permits for a manager and saves it in the requested
 * format, returning the file name or null. GenerateReport adds a worksheet and applies PDF layout
 * settings when PDF is requested. It then writes the header, the footer and the translated
 * column-header row. Finally it fetches the filtered permits under a read lock and writes one
 * ten-column row per permit. The fields currentWsRow and isPDF are shared with
 * CreateColumnHeaders, so isPDF has to be set before the headers are written for their styling to
 * apply.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Repositories;
using Fentevo.Domain.TA;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System.Collections.Generic;
using System;

namespace Fentevo.Application.Reports.TA
{
    public class PermitsReport : ReportBase
    {
        /// <summary>
        /// Tag passed with every log entry of this report so its messages can be told apart.
        /// </summary>
        private const string reportName = "PermitReport";

        string reportHeaderTitle;

        IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Next worksheet row to write; CreateColumnHeaders writes at row 0 and advances it, so the
        /// first permit lands in row 1.
        /// </summary>
        int currentWsRow = 0;

        /// <summary>
        /// Share of the printable width for each of the ten columns, in the order the cells are
        /// written; the values add up to 1.00 (0.305 for the first four, 0.695 for the other six),
        /// so together they fill the full printable width.
        /// </summary>
        double[] columnPercentage = new double[] { 0.11, 0.065, 0.065, 0.065, 0.11, 0.12, 0.12, 0.155, 0.080, 0.11 };
        /// <summary>
        /// Table width in points; for PDF it is replaced by the measured printable width before
        /// column widths are set.
        /// </summary>
        double maxTableWidth = 170;

        /// <summary>
        /// Set only when PDF output is chosen; gates header styling, row styling and the
        /// column-width pass.
        /// </summary>
        bool isPDF = false;

        public PermitsReport (ReportCreatorInfo creatorInfo) : base (creatorInfo)
        {
        }

        /// <summary>
        /// Returns the generated file name, or null when building or saving fails; failures are
        /// logged instead of thrown.
        /// </summary>
        public string GenerateReport (
            int managerId,
            string FilterUser,
            DateTime? FilterDateRequested,
            DateTime? FilterDateFrom,
            DateTime? FilterDateTo,
            int? FilterTimeFrom,
            int? FilterTimeTo,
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

            reportHeaderTitle = TranslationManager.Translate("am_report_of_announced_permits", "Report of announced permits", reportLang);

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));

                // For PDF, wrapping is enabled on the normal style and on both alternating data
                // styles so long text wraps inside the fixed column widths set later, and
                // landscape gives the ten columns more room.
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

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("am_report_of_announced_permits", "Report of announced permits", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                // Document Creator

                CreateHeader();
                CreateFooter();
                // Has to run after the isPDF assignment above, because it checks isPDF to style
                // the header row.
                CreateColumnHeaders();

                var permits = new List<Permit>();

                // The read lock is held across the query, the per-row keypad lookups and the save.
                using (LockManager.Locker.ReadLock())
                {
                    // FilterDateRequested is passed in two consecutive argument positions, and the
                    // second argument is null.
                    permits = PermitsRepository.GetPendingPermits(
                            managerId,
                            null,
                            FilterUser,
                            FilterDateRequested,
                            FilterDateRequested,
                            FilterDateFrom,
                            FilterDateTo,
                            FilterTimeFrom,
                            FilterTimeTo,
                            FilterType,
                            FilterComment,
                            FilterNotes,
                            FilterPUser,
                            FilterRecipients,
                            FilterActions);

                    var currentCol = 0;

                    foreach (var permit in permits)
                    {
                        // Each permit restarts at column 0; the post-increments walk columns 0 to
                        // 9 in the same order as the header titles.
                        currentCol = 0;

                        WriteData($"{permit.Lastname} {permit.Firstname}", currentWsRow, currentCol++);

                        // Spaces are stripped from the short date so cultures whose date pattern
                        // contains them still give a compact string.
                        WriteData($"{permit.DateRequested.ToShortDateString().Replace(" ", "")}", currentWsRow, currentCol++);

                        // The two ends are compared as short date strings, so only the calendar
                        // day counts: a permit from 08:00 to 12:00 on one day shows a single date,
                        // while one ending the next day shows "from - to".
                        if (permit.fromTime.ToShortDateString().Equals(permit.toTime.ToShortDateString()))
                        {
                            WriteData($"{permit.fromTime.ToShortDateString().Replace(" ", "")}", currentWsRow, currentCol++);
                        }
                        else
                        {
                            WriteData($"{permit.fromTime.ToShortDateString().Replace(" ", "")} - {permit.toTime.ToShortDateString().Replace(" ", "")}", currentWsRow, currentCol++);
                        }

                        // The time range uses the same fromTime and toTime values, so it can span
                        // two days when the dates differ.
                        WriteData($"{permit.fromTime.ToShortTimeString()} - {permit.toTime.ToShortTimeString()}", currentWsRow, currentCol++);

                        // A key code with no matching keypad button falls back to the raw code
                        // alone.
                        KeypadButton keypadButton = TimetablesRepository.GetKeypadButtonByKeyCode(permit.KeyCode);

                        if(keypadButton != null)
                        {
                            WriteData($"{keypadButton.KeyCode} {keypadButton.ButtonText}", currentWsRow, currentCol++); 
                        }
                        else
                        {
                            WriteData($"{permit.KeyCode}", currentWsRow, currentCol++);
                        }

                        WriteData($"{permit.PermitComment}", currentWsRow, currentCol++);

                        WriteData($"{permit.Notes}", currentWsRow, currentCol++);

                        WriteData($"{permit.Recipients}", currentWsRow, currentCol++);

                        // The status label is looked up under "am_stat_" plus the lower-cased
                        // declared name of the status, with no fallback text.
                        WriteData($"{TranslationManager.Translate($"am_stat_{permit.Status.DeclaredName().ToLowerInvariant()}", null, reportLang)}", currentWsRow, currentCol++);

                        WriteData($"{permit.PLastname} {permit.PFirstname}", currentWsRow, currentCol++);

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
                        // points. For example, 25 cm of printable width becomes about 708.7 pt,
                        // which gives column 0 about 78 pt (0.11 of it).
                        maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.LeftMargin - workSheet.PrintOptions.RightMargin, LengthUnit.Centimeter, LengthUnit.Point);

                        for (int i = 0; i < columnPercentage.Length; i++)
                        {
                            workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Point);
                        }

                        // Fit to page.
                        workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                    }

                    // Save report to file

                    outputFile = $"PermitReport_{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTimeUtils.GetUTCTimeInMiliseconds()}.{OutputFormat.ToString()}";

                    try
                    {
                        // A save failure is caught here and logged with its own message; the outer
                        // catch covers errors raised while building the sheet.
                        Save(outputFile, OutputFormat);

                        Log(Message.INFO_REPORT_GENERATE_START, reportName, "Generation successfully finished");
                    }
                    catch (Exception ex)
                    {
                        Log(Message.ERROR_REPORT_FILESAVING, reportName, $"Error saving report: {ex.Message}", ex);

                        return null;
                    }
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
        /// Writes the ten translated titles into the current row, styles them as a header for PDF
        /// and advances the row cursor; the local named currentCol holds the row index that every
        /// WriteData call below takes as its row argument.
        /// </summary>
        private void CreateColumnHeaders ()
        {
            var currentCol = currentWsRow;

            // The first title joins the user label with the announced-by label in parentheses.
            WriteData(TranslationManager.Translate("mm_user", "User", reportLang) + " (" + TranslationManager.Translate("am_announced_by", "Announced by", reportLang) + ")", currentCol, 0);
            WriteData(TranslationManager.Translate("am_permit_date_requested", "Date requested", reportLang), currentCol, 1);
            WriteData(TranslationManager.Translate("am_permit_absence_date", "Absence day", reportLang), currentCol, 2);
            WriteData(TranslationManager.Translate("am_permit_exit_hour", "Exit hour", reportLang), currentCol, 3);
            WriteData(TranslationManager.Translate("am_permit_exit_reason", "Type of absence", reportLang), currentCol, 4);
            WriteData(TranslationManager.Translate("am_permit_comment", "Comment", reportLang), currentCol, 5);
            WriteData(TranslationManager.Translate("am_permit_notes", "Notes", reportLang), currentCol, 6);
            WriteData(TranslationManager.Translate("am_recipients", "Recipients", reportLang), currentCol, 7);
            WriteData(TranslationManager.Translate("am_permit_status", "Status", reportLang), currentCol, 8);
            WriteData(TranslationManager.Translate("am_processed_by", "Processed by", reportLang), currentCol, 9);

            if(isPDF)
            {
                // The header styling covers 10 columns, matching the ten titles written above.
                SetTableHeaderStyle(workSheet.Rows[currentCol], 10);
            }

            currentWsRow++;
        }
    }
}
